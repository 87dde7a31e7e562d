/*
 * Holds one recent-search entry: the display name it was shown with, the time it was saved, its
 * list position and the search parameters to rerun it. Items sort by Index. Two items count as
 * equal when system name and keyword match, ignoring case.
 */
using System;
using System.Linq;
using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
using Connectivity.Explorer.Framework;
using System.Xml.Serialization;


namespace Connectivity.Explorer.Document.Services
{
    class RecentSearchOptionItem : SearchOptionItem, IComparable
    {
        #region Constants
        private const string COLON = ":";

        private string _displayName;

        /// <summary>
        /// Uses the current local time as the saved time. Entries read back from disk take their
        /// saved time from the file's write time instead.
        /// </summary>
        public RecentSearchOptionItem(string dispName, string sysName, string keyword, SearchOptionGroup group)
            : this(dispName, sysName, keyword, group, DateTime.Now)
        { }

        public RecentSearchOptionItem(string dispName, string sysName, string keyword, SearchOptionGroup group, DateTime lastSaved)
            :
                base(dispName, sysName, keyword, group)
        {
            _displayName = dispName;
            LastSavedTime = lastSaved;
        }
        #endregion
        /// <summary>
        /// Appends a colon to the stored name, so "Title" shows as "Title:". A null name shows as
        /// ":" alone.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return _displayName + COLON;
            }
        }

        #region IComparable Members

        /// <summary>
        /// Gets or sets the index
        /// </summary>
        public int Index { get; set; }

        public DateTime LastSavedTime { get; set; }

        public void Save(string filePathPrefix)
        {
        }

        public void Load(string filePathPrefix)
        {
        }
        #endregion

        #region Properties

        public SearchParameters SearchParams { get; set; }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders ascending by Index, which the collection sets from list position, so index 0 (the
        /// newest) sorts first. Any object that is not a recent item compares as equal (0).
        /// </summary>
        public override int CompareTo(object obj)
        {
            RecentSearchOptionItem anotRss = obj as RecentSearchOptionItem;
            if (anotRss == null)
                return 0;
            
            int compareResult = this.Index.CompareTo(anotRss.Index);
            return compareResult;
        }

        #endregion

        /// <summary>
        /// Compares system name and keyword case-insensitively under the current culture, and
        /// requires the exact same runtime type. Display name, saved time and search parameters are
        /// ignored. This lets the collection's Contains, Remove and IndexOf find an earlier run of
        /// the same search.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType()) 
                return false;

            if (obj == this) 
                return true;

            RecentSearchOptionItem anotRss = obj as RecentSearchOptionItem;
            return anotRss != null && 
                    string.Compare(anotRss.SystemName, this.SystemName, StringComparison.CurrentCultureIgnoreCase) == 0 && 
                    string.Compare(anotRss.Keyword, this.Keyword, StringComparison.CurrentCultureIgnoreCase) == 0;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the raw name, a colon and the keyword, e.g. "Title:abc".
            return string.Format("{0}:{1}", _displayName, this.Keyword);
        }
    }
}
