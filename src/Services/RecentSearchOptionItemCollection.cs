/*
 * Keeps recent searches newest first, capped at MaxRecentSearch, and stores each one's parameters
 * in a numbered XML file inside a folder through the search-parameter helper. Add and file loading
 * both run Cleanup before placing an item, so an equal item is replaced rather than duplicated and
 * the list never grows past the cap. Every change ends with OrderItems, which copies each item's
 * list position into its Index for sorting. Load reads from disk only while the list is empty, so
 * calling it again does not duplicate entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
using System.IO;
using Connectivity.Explorer.Framework;
using Connectivity.ClientShared.Doc.Request.Query;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document.Services
{
    /// <summary>
    /// Collection class of RecentSearchOptionItem
    /// </summary>
    internal class RecentSearchOptionItemCollection : SearchOptionItemCollection
    {
        #region Constants

        private const string BACKSLASH = "\\";
        /// <summary>
        /// File names are the prefix, a number and the extension, e.g. "__vaultSearchHistory3.xml".
        /// Save and the loader build names the same way, so the numbering must stay matched.
        /// </summary>
        private const string RECENTSEARCH_FILENAME_PREFIX = "__vaultSearchHistory";
        private const string RECENTSEARCH_FILEEXT = ".xml";

        #endregion

        #region Fields

        private string _recentSearchsavePathPrefix = string.Empty;
        private PropertyNameLookup _propDisplaySysNameLookup;
        private SearchParamHelper _searchParamHelper;

        #endregion

        #region Constructors 

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="maxRecentSearch"></param>
        /// <param name="propDisplaysysNameLookup"></param>
        public RecentSearchOptionItemCollection(uint maxRecentSearch, PropertyNameLookup propDisplaysysNameLookup, SearchParamHelper searchParamHelper)
        {
            // Limits how many entries are kept and how many numbered files the loader probes.
            MaxRecentSearch = maxRecentSearch;
            this._propDisplaySysNameLookup = propDisplaysysNameLookup;
            this._searchParamHelper = searchParamHelper;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or Sets the maximum number of recent search pair 
        /// </summary>
        public uint MaxRecentSearch { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// With a cap of 3 and list [A,B,C], adding D drops C and gives [D,A,B]. Adding B again
        /// removes the old B and gives [B,A,C]. Indexes are then renumbered 0..n-1.
        /// </summary>
        public override void Add(SearchOptionItem item)
        {
            // Remove the last item
            Cleanup(item);

            _searchOptionItems.Insert(0, item);
            OrderItems();
        }

        /// <summary>
        /// Returns without writing anything if the folder cannot be created. Any failure while
        /// writing ends the loop silently, so the files written before it stay.
        /// </summary>
        public override void Save(string filePathPrefix)
        {
            try
            {
                if (!Directory.Exists(filePathPrefix))
                {
                    Directory.CreateDirectory(filePathPrefix);
                }
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                // The counter advances only after a file is written. Items that are not recent
                // items, or that have no parameters, leave no gap, so the files are numbered 1, 2,
                // 3... in list order and file 1 holds the newest.
                int i = 1;
                foreach (SearchOptionItem item in _searchOptionItems)
                {
                    string filePath = string.Format("{0}{1}{2}", RECENTSEARCH_FILENAME_PREFIX, i, RECENTSEARCH_FILEEXT);
                    filePath = Path.Combine(filePathPrefix, filePath);

                    RecentSearchOptionItem recentSearchItem = item as RecentSearchOptionItem;
                    if (recentSearchItem == null)
                    {
                        continue;
                    }                    

                    SearchParameters searchParams = recentSearchItem.SearchParams;
                    if (searchParams == null)
                    {
                        continue;
                    }

                    _searchParamHelper.SaveSearch(filePath, searchParams);
                    
                    i++;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// IndexOf uses Equals, so this finds the first item equal to this one. Cleanup keeps equal
        /// items out of the list, so that is the item's own position.
        /// </summary>
        private void IndexSearchOptionItems(SearchOptionItem item)
        {
            RecentSearchOptionItem recSearchOptionItem = item as RecentSearchOptionItem;
            if (recSearchOptionItem == null)
                return;

            recSearchOptionItem.Index = _searchOptionItems.IndexOf(item);
        }

        private void OrderItems()
        {
            _searchOptionItems.ForEach(IndexSearchOptionItems);
        }

        private bool SaveRecentSearch()
        {
            return false;
        }

        /// <summary>
        /// A list already filled by Add is never merged with the files on disk.
        /// </summary>
        public override void Load(string filePathPrefix)
        { 
            // check if the recent search records are loaded aready
            if (_searchOptionItems.Count > 0)
            {
                return;
            }

            LoadRecentSearchesFromFile(filePathPrefix);
        }

        private void LoadRecentSearchesFromFile(string filePathPrefix)
        {
            List<FileInfo> searchFileInfoList = new List<FileInfo>();
            // Probes the numbers 1 to MaxRecentSearch. Missing numbers are skipped, so gaps in the
            // files are tolerated.
            for (uint i = 1; i <= MaxRecentSearch; i++)
            {
                string filePath = string.Format("{0}{1}{2}", RECENTSEARCH_FILENAME_PREFIX, i, RECENTSEARCH_FILEEXT);
                filePath = Path.Combine(filePathPrefix, filePath);

                FileInfo searchFileInfo = new FileInfo(filePath);
                if (searchFileInfo.Exists)
                {
                    searchFileInfoList.Add(searchFileInfo);
                }
            }

            if (searchFileInfoList.Count() <= 0)
            {
                return;
            }

            foreach (FileInfo fileInfo in searchFileInfoList)
            {
                string filePath = fileInfo.FullName;
              
                SearchOptionGroup group = SearchOptionGroupCollection.RecentSearchOptionGroup;
                Connectivity.Explorer.Framework.SearchParameters searchParams = this._searchParamHelper.ReadAllRecentSearchFromFile(filePath);                
                // Reads only the first search condition. Its property key becomes the system name
                // and its value the keyword. A file where both are null is skipped.
                if (searchParams != null && (searchParams.SearchConditions[0].PropertyKey != null || searchParams.SearchConditions[0].Value != null))
                {
                    //Display
                    string dispName = null;
                    string displayName = null;
                    // If the lookup finds no display name, dispName stays null and the item
                    // displays as ":".
                    if (_propDisplaySysNameLookup.GetDisplayNameForSysName(searchParams.SearchConditions[0].PropertyKey, out displayName))
                    {
                        dispName = displayName;
                    }

                    RecentSearchOptionItem item = new RecentSearchOptionItem(dispName, searchParams.SearchConditions[0].PropertyKey, searchParams.SearchConditions[0].Value, group, fileInfo.LastWriteTime);
                    item.SearchParams = searchParams;
                    // Remove the last item
                    Cleanup(item);

                    _searchOptionItems.Add(item);               
                }
            }

            OrderItems();
        }

        /// <summary>
        /// Makes at most one removal per call. If an equal item is present, it is removed and the
        /// count drops, so no trim is needed. Otherwise, when the list is at the cap, the last
        /// (oldest) item is dropped to make room.
        /// </summary>
        private void Cleanup(SearchOptionItem item)
        {
            if (_searchOptionItems.Contains(item))
            {
                _searchOptionItems.Remove(item);
                return;
            }

            if (_searchOptionItems.Count >= MaxRecentSearch)
            {
                _searchOptionItems.RemoveAt(_searchOptionItems.Count - 1);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of search options
        /// </summary>
        public int Count
        {
            get { return _searchOptionItems.Count; }
        }
        #endregion
    }
}
