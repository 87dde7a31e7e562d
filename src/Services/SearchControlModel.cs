/*
 * Runs property searches for a document explorer search box and shows the results in a browse
 * navigation model. The constructor loads the searchable properties, builds a display-name lookup,
 * a text parser and a recent-search list, and hands its private methods to a
 * SearchControlViewModel as callbacks. ExecuteSearch parses the text, picks the folders to search,
 * builds conditions and sort definitions, then creates a SearchWorker and starts its first run.
 * Each completed run comes back through searchworker_SearchCompleted, which converts the results
 * to Vault entities, then replaces or extends the navigation content and records a recent search.
 * Filter, sort and parent-folder changes rerun the search or drop the worker.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Dialogs;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
using static Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.SelectEntitySettings; using IEntity = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
using Connectivity.ClientShared.Doc.Request.Util;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ExplorerApp = Connectivity.Explorer.Framework.ExplorerApp;

namespace Connectivity.Explorer.Document.Services
{
    public class SearchControlModel
    {
        #region Constants

        /// <summary>
        /// Passed to the text parser as its property/keyword separator; SEPARATOR_CHAR is the same
        /// character, used to trim a typed "Name:" back to a display name.
        /// </summary>
        protected const string COLON = ":";
        protected const string WILDCARD_STAR = "*";
        protected const string BACKSLASH = "\\";
        /// <summary>
        /// The double-quote character, passed as a string to the parser as its quoting mark.
        /// </summary>
        protected const char DOUBLEQUOTES = '\u0022';
        protected const char SEPARATOR_CHAR = ':';

        /// <summary>
        /// Capacity handed to RecentSearchOptionItemCollection.
        /// </summary>
        protected const int MAX_RECENT_SEARCH = 5;

        /// <summary>
        /// Value compared with the "Obsolete" property, so the added condition Obsolete = "0" keeps
        /// only entries not marked obsolete.
        /// </summary>
        protected const string FALSE_STRING = "0";

        /// <summary>
        /// Capability name checked by SupportedObsoleteState before any Obsolete condition is
        /// added.
        /// </summary>
        private const string FILE_LIFECYCLE = "File Lifecycle";

        #endregion

        private readonly ISearchService _searchService;
        /// <summary>
        /// Keyed by system name with case-insensitive comparison; the sort code looks columns up
        /// here by system name.
        /// </summary>
        private Dictionary<string, Connectivity.Request.Foundation.Currency.PropertyDefinition> _searchableProperties;

        /// <summary>
        /// Built from a static property that returns null on failure; concatenating null yields
        /// just the relative "\RecentSearch".
        /// </summary>
        private readonly string RECENTSEARCH_PATH = GetAppPreferenceLocation + @"\RecentSearch";

        private BrowseVaultNavigationModel _navigationModel;
        /// <summary>
        /// Entity that results are navigated into; when it implements ISearchResultCache, its cache
        /// is cleared before each search and filled with each run's results.
        /// </summary>
        private IEntity _basicSearchResultHolder;
        /// <summary>
        /// Main condition of the last valid search, without filter or Obsolete conditions; it stays
        /// null until then, which keeps CanSaveSearch false.
        /// </summary>
        private SearchCondition _searchCondition;
        private SearchControlViewModel _searchControlViewModel;
        /// <summary>
        /// Filled by the view model through SetSearchCompleted(ref ...) and read back through
        /// SearchCompleted.
        /// </summary>
        private Action<string> _searchCompleted;
        /// <summary>
        /// Last text passed to ExecuteSearch; ReloadSearchResults replays it.
        /// </summary>
        private string _keyword = string.Empty;
        /// <summary>
        /// Display name of the chosen search option, used as the default property when the text
        /// names none; it is cleared after each completed search.
        /// </summary>
        private string _selectedPropertyName = string.Empty;
        private SearchTextParser _searchTextParser;
        private SearchParamHelper _searchParamHelper;
        private PropertyNameLookup _propertyNameLookup;
        private RecentSearchOptionItemCollection _recentSearchList;
        private SearchWorker _searchWorker;
        /// <summary>
        /// A null service or holder throws ArgumentNullException; a null lookinFolder is allowed,
        /// but then CanSearch and CanStartSearch return false until navigation sets a folder.
        /// </summary>
        public SearchControlModel(Connectivity.Services.Document.Folder lookinFolder,
                                    ISearchService searchService,
                                    IEntity basicSearchResultHolder)
        {
            if (searchService == null)
                throw new ArgumentNullException("searchService can not be null");

            if (basicSearchResultHolder == null)
                throw new ArgumentNullException("basic search holder folder can not be null");

            _searchService = searchService;
            _basicSearchResultHolder = basicSearchResultHolder;
            LookinFolder = lookinFolder;
            _searchParamHelper = new SearchParamHelper();

            // ToDictionary throws if two properties share a system name that differs only in
            // letter case.
            _searchableProperties = _searchService.GetSearchableProperties()
                                                    .ToDictionary(l => l.SystemName,
                                                        l => l, StringComparer.OrdinalIgnoreCase);

            _propertyNameLookup = new PropertyNameLookup();
            foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition pf in _searchableProperties.Values)
            {
                _propertyNameLookup.AddDisplaySysNamePair(pf.DisplayName, pf.SystemName);
            }
            // Registers the any-property label with a null system name so the lookup also
            // recognizes that label.
            _propertyNameLookup.AddDisplaySysNamePair(Resource.AnyProperty, null);

            _recentSearchList = new RecentSearchOptionItemCollection(MAX_RECENT_SEARCH, _propertyNameLookup, _searchParamHelper);


            // The parser needs the lookup to turn typed display names into system names.
            _searchTextParser = new SearchTextParser(COLON, DOUBLEQUOTES.ToString(), _propertyNameLookup);

            // Every UI action goes through these callbacks: building options, searching, its
            // enable test, saving, its enable test, option filtering and preference saving.
            SearchControlViewModel = new SearchControlViewModel(CreateSearchOptions,
                                                        ExecuteSearch,
                                                        CanStartSearch,
                                                        ExecuteSaveSearch,
                                                        CanSaveSearch,
                                                        FilterSearchOption,
                                                        SavePreferences);

            // Picking an option in the drop-down rewrites the text box through
            // SetSelectedSearchOptionItemandKeyword.
            SearchControlViewModel.SelectedSeachOptions += SetSelectedSearchOptionItemandKeyword;

            // Passed by ref so the view model can assign the field itself.
            SearchControlViewModel.SetSearchCompleted(ref _searchCompleted);

            // Comes after the lookup, parser and recent list are built, because the
            // option-building callback reads them.
            SearchControlViewModel.PopulateSearchOptionItems();

            SearchControlViewModel.ItemVisibility = Visibility.Collapsed;

            // False in this class, so the toggle stays hidden unless a subclass overrides
            // IsRevisionSupported.
            SearchControlViewModel.IgnoreObsoleteVisibility = IsRevisionSupported ? Visibility.Visible : Visibility.Collapsed;
            // The setter is private; += on a null delegate gives a delegate holding just
            // SavePreferences.
            SaveRecentSearchPreferences += SavePreferences;
        }

        #region View Interface
        /// <summary>
        /// A null value is ignored. The handler is moved off the old model first, so the old model
        /// can't also change LookinFolder.
        /// </summary>
        public BrowseVaultNavigationModel BrowseNavigationModel
        {
            get
            {
                return _navigationModel;
            }
            set
            {
                if (value != null)
                {
                    if (_navigationModel != null)
                        _navigationModel.ParentChanged -= navigationModel_ParentChanged;

                    _navigationModel = value;
                    _navigationModel.ParentChanged += navigationModel_ParentChanged;
                }
            }
        }

        public SearchControlViewModel SearchViewModel
        {
            get
            {
                return SearchControlViewModel;
            }
            set
            {
                SearchControlViewModel = value;
            }
        }

        /// <summary>
        /// Hosts invoke this to persist the recent-search list.
        /// </summary>
        public Action SaveRecentSearchPreferences { get; private set; }

        #endregion

        #region SearchControlModel


        public bool CanSearch()
        {
            if (LookinFolder != null)
                return true;

            return false;
        }

        public List<Connectivity.Services.Document.Folder> FolderList
        {
            get;
            set;
        }

        /// <summary>
        /// Any failure, including a failed cast of the application object, gives null instead of
        /// throwing.
        /// </summary>
        private static string GetAppPreferenceLocation
        {
            get
            {
                try
                {
                    Connectivity.Application.VaultBase.ApplicationClass app = (Connectivity.Application.VaultBase.ApplicationClass)ExplorerApp.Application;
                    return app.GetPreferenceLocation(EPreferenceLocationType.eUserWPrefs);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        protected Connectivity.Services.Document.Folder LookinFolder
        {
            get;
            private set;
        }

        /// <summary>
        /// Virtual hook that controls the ignore-obsolete toggle.
        /// </summary>
        protected virtual bool IsRevisionSupported
        {
            get { return false; }
        }

        protected SearchWorker SearchWorker
        {
            get
            {
                return _searchWorker;
            }
        }

        protected SearchControlViewModel SearchControlViewModel
        {
            get { return _searchControlViewModel; }
            private set
            {
                _searchControlViewModel = value;
            }
        }

        /// <summary>
        /// Factory hook that lets subclasses supply their own worker; the arguments are passed
        /// through unchanged.
        /// </summary>
        protected virtual SearchWorker CreateSearchWorker(ISearchService searchService,
                                                            LookForTypes lookFor,
                                                            List<Connectivity.Services.Document.Folder> csdFolders,
                                                            bool searchSubFolders,
                                                            List<SearchCondition> fileSearchConditions,
                                                            List<SearchCondition> folderItemSearchConditions,
                                                            List<PropertySortDefinition> sortConditions)
        {
            return new SearchWorker(searchService, lookFor, csdFolders, searchSubFolders,
              fileSearchConditions, folderItemSearchConditions, sortConditions);
        }

        /// <summary>
        /// Hook for extra result entities appended after files and folders; null adds nothing.
        /// </summary>
        protected virtual List<IEntity> GetOtherEntities() { return null; }

        /// <summary>
        /// Called after the default LookinFolder location is added, so overrides can add or change
        /// locations.
        /// </summary>
        protected virtual void SetupSearchLocations(SearchParameters searchParams){}
        #endregion

        #region Search Events
        /// <summary>
        /// Pages in further results only while a worker exists, is not busy, has a folder and is
        /// not complete. Each extra run completes through searchworker_SearchCompleted, which
        /// appends because FirstRunComplete is set.
        /// </summary>
        public void LoadMoreContent()
        {
            if (SearchWorker != null && CanStartSearch() && !SearchWorker.IsSearchComplete())
                SearchWorker.ExecuteSearchRun();
        }

        /// <summary>
        /// A filter that isn't ISearchableEntityFilter clears both the extra conditions and the
        /// custom working folders. The search always reruns from scratch because this is a hard
        /// reload.
        /// </summary>
        public virtual void ServerFilterConditionChanged(EntityFilter entityFilter)
        {
            ISearchableEntityFilter filter = entityFilter as ISearchableEntityFilter;

            if (filter != null)
            {
                _currentFilterCriteria = filter.SearchConditions;
                _customWorkingFolders = filter.CustomWorkingFolders;
            }
            else
            {
                _currentFilterCriteria = null;
                _customWorkingFolders = null;
            }

            ReloadSearchResults(true);
        }

        /// <summary>
        /// Soft reload: if the worker has already fetched all results, the new sort is only stored
        /// and takes effect on the next search.
        /// </summary>
        public void ServerSortChanged(List<ColumnSortData> sortData)
        {
            _currentSortCriteria = sortData;
            ReloadSearchResults();
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Builds the text box content for a chosen option. For a non-recent option, typed text
        /// that is only a known display name, such as "Title:", is dropped; parsing then gives an
        /// empty keyword, so picking "Name" yields "Name:". Other text yields the parser's
        /// SearchString for the chosen property.
        /// </summary>
        private string SetSelectedSearchOptionItemandKeyword(SearchOptionItem selectedSearchOption, string enteredKeyword)
        {
            string results;
            if (selectedSearchOption is RecentSearchOptionItem)
            {
                results = selectedSearchOption.ToString();
            }
            else
            {
                enteredKeyword = (enteredKeyword == null)? string.Empty : enteredKeyword;
                results = _propertyNameLookup.ContainsPropertyDisplayName(enteredKeyword.Trim(SEPARATOR_CHAR)) ? string.Empty : enteredKeyword;
                var status =_searchTextParser.Parse(results, selectedSearchOption.DisplayName);
                if (SearchTextParser.SearchTextState.EmptyKeyword == status)
                {
                    results = selectedSearchOption.DisplayName + COLON;
                }
                else
                {
                    results = _searchTextParser.SearchString;
                }
                _selectedPropertyName = selectedSearchOption.DisplayName;
            }
    
            return results;
        }

        /// <summary>
        /// Saves only a non-empty list, so an empty list never overwrites the file.
        /// </summary>
        private void SavePreferences()
        {
            if (_recentSearchList != null && (_recentSearchList.Count > 0))
                _recentSearchList.Save(RECENTSEARCH_PATH);
        }

        /// <summary>
        /// Returns null on any exception; ExecuteSaveSearch checks for that, but AddRecentSearch
        /// stores the null as is.
        /// </summary>
        private SearchParameters FillSearchParameters(List<SearchCondition> searchConditionList)
        {
            try
            {
                SearchParameters searchParam = new SearchParameters();
                searchParam.SearchConditions = searchConditionList.ToArray();
                // LookinFolder is added as a location only when folders or files are searched.
                if (SearchControlViewModel.SearchFolders || SearchControlViewModel.SearchFiles)
                {
                    searchParam.Locations.Add(new LocationContext(new DocFolder(LookinFolder)));
                }

                SetupSearchLocations(searchParam);

                // Type name precedence is All, then Folders, Files, Items; with no box checked
                // Typename is left unset.
                if (SearchControlViewModel.SearchAll)
                {
                    searchParam.Typename = "Connectivity.Explorer.Framework.IExplorerObject";
                }
                else
                {
                    if (SearchControlViewModel.SearchFolders)
                        searchParam.Typename = "Connectivity.Explorer.Document.DocFolder";

                    else if (SearchControlViewModel.SearchFiles)
                        searchParam.Typename = "Connectivity.Explorer.Document.FileExplorerObject";

                    else if (SearchControlViewModel.SearchItems)
                        searchParam.Typename = "Connectivity.Explorer.Item.ItemRevisionExplorerObject";
                }
                // Saved and recent searches always target latest versions only.
                searchParam.LatestOnly = true;
                searchParam.SearchSubfolders = SearchControlViewModel.SearchSubFolders;

                return searchParam;
            }
            catch (Exception)
            {
               return null;
            }
        }

        /// <summary>
        /// Uses the last search's main condition, so it depends on CanSaveSearch having seen a
        /// non-null _searchCondition.
        /// </summary>
        private void ExecuteSaveSearch()
        {
            var conditions = new List<SearchCondition>();
            //keep a list of search conditions
            conditions.Add(_searchCondition);

            //for save search if Ignore Obsolete files toggle is on and the Obsolete attribute is supported 
            if (ShouldSearchIgnoreObsolete())
            {
                var obsoleteCondition = new SearchCondition("Obsolete", SearchType.Equals, FALSE_STRING);
                conditions.Add(obsoleteCondition);
            }

            // The default name uses the display name when the lookup knows the system name, and
            // the raw key otherwise.
            string exemplarSearch = _searchCondition.PropertyKey;
            string displayName;
            if (_propertyNameLookup.GetDisplayNameForSysName(_searchCondition.PropertyKey, out displayName))
            {
                exemplarSearch = displayName;
            }

            string value = _searchCondition.Value;
            // "", "*" and "*.*" become the Anything text. Otherwise each "*" is replaced, so
            // "*.ipt" on Name gives Name, the CONTAINS text, then the Anything text followed by
            // ".ipt".
            if (string.IsNullOrEmpty(value) || value == WILDCARD_STAR || value == (WILDCARD_STAR + "." + WILDCARD_STAR))
            {
                value = Resource.Anything;
            }
            value = value.Replace(WILDCARD_STAR, Resource.Anything);

            string defaultName = exemplarSearch + @" " + Resource.CONTAINS + @" " + value;

            var searchParams = FillSearchParameters(conditions);
            if (searchParams == null)
            {
                // Asks WPF to re-evaluate command CanExecute states before returning without a
                // dialog.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                return;
            }
            // Default before the dialog; on OK it is overwritten with the dialog's choice.
            searchParams.IsFolder = true;

            using (SaveSearchDialog saveSearchDialog = new SaveSearchDialog(searchParams, false))
            {
                saveSearchDialog.DisplayName = defaultName;
                if (saveSearchDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    searchParams.IsFolder = saveSearchDialog.SearchFolder;

                    // Admin saves go to the remote saved-search manager, the rest to the local
                    // one.
                    if (saveSearchDialog.SaveAsAdmin)
                        ExplorerApp.Instance.SaveSearchMgrRemote.StoreSearch(
                            saveSearchDialog.DisplayName, searchParams, false);
                    else
                        ExplorerApp.Instance.SaveSearchMgrLocal.StoreSearch(
                            saveSearchDialog.DisplayName, searchParams, false);
                }
            }
        }

        /// <summary>
        /// With no worker both lists are empty, so an invalid search navigates the holder to empty
        /// content.
        /// </summary>
        private void PopulateNavigationModelWithResults()
        {
            var vdfSearchedFiles = SearchWorker?.SearchedFiles.ConvertAll(
                csdFileVersion => VDFConverter.ToVDFFileIteration(csdFileVersion, Connectivity.Explorer.Framework.ExplorerApp.Application.GetVdfConnection())
                ) ?? new List<FileIteration>();
            var vdfSearchedFolders = SearchWorker?.SearchedFolders.ConvertAll(
                csdFolder => VDFConverter.ToVDFFolder(csdFolder, ExplorerApp.Application.GetVdfConnection())
                ) ?? new List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder>();
            //Populate a Result meta data
            ExplorerApp.Application.GetVdfConnection().FileManager.LoadParentFolders(vdfSearchedFiles);
            var resultItems = new List<IEntity>();
            resultItems.AddRange(vdfSearchedFiles);
            resultItems.AddRange(vdfSearchedFolders);

            var otherEntities = GetOtherEntities();
            if (otherEntities != null)
                resultItems.AddRange(otherEntities);

            // The holder's cache is fed only with non-empty results.
            if (resultItems.Count > 0 && _basicSearchResultHolder is ISearchResultCache)
            {
                var resultCache = _basicSearchResultHolder as ISearchResultCache;
                resultCache.AddChildSearchFolders(resultItems);
            }

            // The first run, or no worker, replaces the content with Navigate; later paging runs
            // append to it.
            if ((SearchWorker == null) || !SearchWorker.FirstRunComplete)
            {
                _navigationModel.Navigate(_basicSearchResultHolder, resultItems, NavigationContext.All);
            }
            else
            {
                _navigationModel.AddEntitiesToContent(resultItems);
            }
        }

        //This method is added to accommodate for customizing the obsolete state. in Vanilla dc, when showobsolete is on, the state obsolete is not getting attached
        protected virtual bool ShouldSearchIgnoreObsolete()
        {
            return SearchControlViewModel.SearchIgnoreObsolete && SupportedObsoleteState;
        }

        protected bool SupportedObsoleteState
        {
            get
            {
                return ExplorerApp.Application.Capabilities.IsCapabilitySupported(FILE_LIFECYCLE);
            }
        }

        /// <summary>
        /// With subfolder search on, every custom folder is added. Otherwise only the one whose
        /// full name matches LookinFolder (ignoring case) is added. Appends to FolderList, so
        /// ExecuteSearch must create the list first.
        /// </summary>
        protected virtual void LoadWorkingFolders(IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder> customWorkingFolders)
        {
            foreach (Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder folder in customWorkingFolders)
            {
                bool subFolder = _searchControlViewModel.SearchSubFolders;
                if (subFolder || folder.FullName.Equals(LookinFolder.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder vFolder = new
                        Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(
                        ConnectionManager.Instance.Connection, (Autodesk.Connectivity.WebServices.Folder)folder);
                    FolderList.Add(CSDConverter.ToCSDFolder(vFolder));
                }
            }
        }
        /// <summary>
        /// Entry point for the search command and for reloads.
        /// </summary>
        private void ExecuteSearch(string searchText)
        {
            _keyword = searchText;
            // The currently selected option overrides any property name kept from an earlier
            // selection.
            if (SearchControlViewModel.SelectedSearchOption != null && !string.IsNullOrEmpty(SearchControlViewModel.SelectedSearchOption.DisplayName))
            {
                _selectedPropertyName = SearchControlViewModel.SelectedSearchOption.DisplayName;
            }

            // ValidSearchText also leaves the parser's keyword and property set for the condition
            // builder below. On failure the worker is dropped, the cache is cleared and the view
            // shows empty content.
            if (!ValidSearchText(searchText))
            {
                _searchWorker = null;
                ClearSearchResultCache();
                if (_navigationModel != null)
                    PopulateNavigationModelWithResults();
                return;
            }

            // Rebuilt on every search so folders from earlier searches don't carry over.
            FolderList = new List<Connectivity.Services.Document.Folder>();

            // Prepare the folders to search
            if (_customWorkingFolders != null)
            {
                LoadWorkingFolders(_customWorkingFolders);
            }
            else
            {
                FolderList.Add(LookinFolder);
            }

            SearchConditionBuilder conditionBuilder = new SearchConditionBuilder();
            // Parses nothing itself; it uses the keyword and property system name that
            // ValidSearchText left in the parser.
            conditionBuilder.Build(_searchTextParser.Keyword, _searchTextParser.PropertySystemName, false, SearchType.Contains);

            if (ShouldSearchIgnoreObsolete())
            {
                var obsoleteCondition = new SearchCondition("Obsolete", SearchType.Equals, FALSE_STRING);
                conditionBuilder.SearchConditions.Add(obsoleteCondition);
            }

            // Without a server sort, default sort definitions are built from all searchable
            // properties. Otherwise a column is kept only if its property is searchable, so
            // sorting by A ascending and an unsearchable B gives one definition.
            if (_currentSortCriteria == null)
            {
                // apply the default sort
                conditionBuilder.BuildPropertySortDefinitions(_searchableProperties.Values.ToList());
            }
            else
            {
                List<PropertySortDefinition> propertySortDefinitions = new List<PropertySortDefinition>();
                foreach (ColumnSortData sortData in _currentSortCriteria)
                {
                    if (_searchableProperties.ContainsKey(sortData.PropDef.SystemName)
                        && _searchableProperties[sortData.PropDef.SystemName] != null)
                    {
                        PropertySortDefinition sortCondition = new PropertySortDefinition(_searchableProperties[sortData.PropDef.SystemName],
                            sortData.Ascending);
                        propertySortDefinitions.Add(sortCondition);
                    }
                }
                conditionBuilder.SetPropertySortDefinitions(propertySortDefinitions);
            }

            // The worker gets builder and filter conditions as file conditions, but only builder
            // conditions for folders and items.
            List<SearchCondition> combinedSearchConditions = new List<SearchCondition>();
            combinedSearchConditions.AddRange(conditionBuilder.SearchConditions);

            if (_currentFilterCriteria != null)
            {
                // Add in additional editor search conditions
                combinedSearchConditions.AddRange(_currentFilterCriteria);
            }

            // Kept without filter or Obsolete conditions; save and recent searches rebuild from
            // it.
            _searchCondition = conditionBuilder.SearchCondition;

            // Flags are cleared for each unchecked box; with only Files checked, Folders and Items
            // are removed from All.
            LookForTypes searchLookForTypes = LookForTypes.All;
            if (!SearchControlViewModel.SearchFolders)
                searchLookForTypes &= ~LookForTypes.Folders;
            if (!SearchControlViewModel.SearchFiles)
                searchLookForTypes &= ~LookForTypes.Files;
            if (!SearchControlViewModel.SearchItems)
                searchLookForTypes &= ~LookForTypes.Items; //Just flip off the Item flag
            // Execute search run
            _searchWorker = CreateSearchWorker(_searchService, searchLookForTypes, FolderList,
              SearchControlViewModel.SearchSubFolders, combinedSearchConditions,
              conditionBuilder.SearchConditions, conditionBuilder.PropertySortDefinitions);
            // The handler ignores events from any worker other than the current one.
            SearchWorker.SearchRunCompleted += searchworker_SearchCompleted;

            // Cleared before the first run so earlier results are not mixed into the new ones.
            ClearSearchResultCache();

            SearchWorker.ExecuteSearchRun();
        }

        private void ClearSearchResultCache()
        {
            if (_basicSearchResultHolder != null && _basicSearchResultHolder is ISearchResultCache)
            {
                var resultCache = _basicSearchResultHolder as ISearchResultCache;
                resultCache.ClearSearchFolderCache();
            }
        }


        /// <summary>
        /// Invalid when the text names an unknown property or has no keyword; parsing also sets the
        /// parser state used afterwards.
        /// </summary>
        private bool ValidSearchText(string searchText)
        {
            var state = _searchTextParser.Parse(searchText, _selectedPropertyName);
            if (SearchTextParser.SearchTextState.InvalidPropertyName == state ||
                SearchTextParser.SearchTextState.EmptyKeyword == state)
                return false;
            return true;
        }

        /// <summary>
        /// Fills the drop-down in order: the all-properties entry, the per-property entries, then
        /// recent searches.
        /// </summary>
        private void CreateSearchOptions(ObservableCollection<SearchOptionItem> collection, SearchControlViewModel scvm)
        {
            collection.Add(new SearchOptionItem(Connectivity.Explorer.Document.Resource.SearchAllProperties,
                                                                null, string.Empty,
                                                                SearchOptionGroupCollection.BasicSearchOptionGroup));

            var propertySearchCol = new SearchOptionItemCollection();
            var propertySearchItems = LoadPropertySearchItems(propertySearchCol);

            propertySearchItems.ForEach(collection.Add);

            LoadRecentSearchItems(ref collection);
        }

        /// <summary>
        /// Loads the saved list from RECENTSEARCH_PATH and appends its items to the given
        /// collection.
        /// </summary>
        private void LoadRecentSearchItems(ref ObservableCollection<SearchOptionItem> collection)
        {
            _recentSearchList.Load(RECENTSEARCH_PATH);
            var recentSearchItems = _recentSearchList.GetItems();
            recentSearchItems.ForEach(collection.Add);
        }

        /// <summary>
        /// Removes every recent entry from the options, then adds back the current list so the new
        /// search appears.
        /// </summary>
        private void UpdateRecentSearchOptions()
        {
            if (SearchControlViewModel.SearchOptions == null) return;

            var changeCollection = SearchControlViewModel.SearchOptions;
            var recentSearchHistoryList = SearchControlViewModel.SearchOptions.OfType<RecentSearchOptionItem>().ToList();

            if (recentSearchHistoryList == null) return;

            recentSearchHistoryList.ForEach((RecentSearchOptionItem item) => changeCollection.Remove(item));

            LoadRecentSearchItems(ref changeCollection);
        }

        /// <summary>
        /// Wraps the parsed property and keyword with parameters built from the main condition;
        /// always returns true.
        /// </summary>
        private bool AddRecentSearch()
        {
            var recentSearchItem = new RecentSearchOptionItem(_searchTextParser.PropertyDisplayName,
                                                            _searchTextParser.PropertySystemName,
                                                            _searchTextParser.Keyword,
                                                            SearchOptionGroupCollection.RecentSearchOptionGroup);
            var searchConds = new List<SearchCondition>();
            searchConds.Add(_searchCondition);
            SearchParameters searchParams = FillSearchParameters(searchConds);
            recentSearchItem.SearchParams = searchParams;

            _recentSearchList.Add(recentSearchItem);
            return true;
        }

        /// <summary>
        /// Keeps only properties that CanSearchByProperty allows, each in the by-property group.
        /// </summary>
        private List<SearchOptionItem> LoadPropertySearchItems(SearchOptionItemCollection propertySearchCol)
        {
            foreach (var pf in _searchableProperties.Values)
            {
                if (CanSearchByProperty(pf))
                {
                    var bySearchOption = SearchOptionGroupCollection.ByPropertySearchOptionGroup;
                    propertySearchCol.Add(new PropertySearchItem(pf, string.Empty, bySearchOption));
                }
            }
            return propertySearchCol.GetItems();
        }

        /// <summary>
        /// Allows properties tied to the FILE or FLDR entity class.
        /// </summary>
        protected virtual bool CanSearchByProperty(Connectivity.Request.Foundation.Currency.PropertyDefinition propertyDefinition)
        {
            return propertyDefinition.AssociatedEntityClasses.Exists(
                aec => (aec.EntityClass.Id == "FILE" || aec.EntityClass.Id == "FLDR"));
        }

        /// <summary>
        /// Non-option objects are hidden, and entries that are not per-property (all-properties,
        /// recent) are always shown. A property entry is shown only if it belongs to a checked
        /// type; a FILE-only property is hidden when Files is unchecked.
        /// </summary>
        protected virtual bool FilterSearchOption(object obj)
        {
            SearchOptionItem item = obj as SearchOptionItem;
            if (item == null)
                return false;

            PropertySearchItem mainProp = item as PropertySearchItem;
            if (mainProp == null)
                return true;

            if (SearchControlViewModel.SearchFiles)
            {
                if (mainProp.PropertyDefinition.AssociatedEntityClasses.Exists(aec => (aec.EntityClass.Id == "FILE")))
                {
                    return true;
                }
            }
            if (SearchControlViewModel.SearchFolders)
            {
                if (mainProp.PropertyDefinition.AssociatedEntityClasses.Exists(aec => (aec.EntityClass.Id == "FLDR")))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Browsing into a FLDR entity makes it the search root. Moving to any parent that is not a
        /// search result cache drops the worker, which stops paging and reloads.
        /// </summary>
        private void navigationModel_ParentChanged(object sender, EventArgs e)
        {
            if (_navigationModel.Parent.EntityClass.Id == "FLDR")
                LookinFolder = CSDConverter.ToCSDFolder((Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder)_navigationModel.Parent);

            if (!(_navigationModel.Parent is ISearchResultCache))
                _searchWorker = null;
        }

        /// <summary>
        /// The reference check drops completions from replaced or cancelled workers.
        /// </summary>
        private void searchworker_SearchCompleted(object sender, EventArgs e)
        {
            if (!Object.ReferenceEquals(sender, SearchWorker))
                return;

            if (_navigationModel != null)
                PopulateNavigationModelWithResults();

            // A recent search is recorded only for a non-empty keyword.
            if (!string.IsNullOrEmpty(_searchTextParser.Keyword) && AddRecentSearch())
            {
                UpdateRecentSearchOptions();
            }

            if (SearchCompleted != null)
            {
                // Notifies the view model's callback with the "SearchOptions" string.
                SearchCompleted("SearchOptions");
            }

            // Reset so the next search reads the current selection and parses afresh.
            _selectedPropertyName = string.Empty;
            _searchTextParser.Clear();
        }

        /// <summary>
        /// Blocks searching without a root folder or while the worker is busy.
        /// </summary>
        private bool CanStartSearch()
        {
            bool status = true;
            if (LookinFolder == null || (SearchWorker != null && SearchWorker.IsBusy))
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Does nothing without a worker. Reruns only when results are incomplete or hardReload is
        /// set, cancelling a busy worker first. The navigation content is cleared, and the last
        /// keyword is replayed through ExecuteSearch.
        /// </summary>
        private void ReloadSearchResults(bool hardReload = false)
        {
            if (SearchWorker == null) return;

            if (!SearchWorker.IsSearchComplete() || hardReload)
            {
                if (SearchWorker.IsBusy)
                {
                    SearchWorker.CancelAsync();
                }

                _searchWorker = null;

                _navigationModel.Clear();
                ExecuteSearch(_keyword);
            }
        }

        /// <summary>
        /// Save needs a completed search condition and an idle worker.
        /// </summary>
        private bool CanSaveSearch()
        {
            bool status = true;
            if (_searchCondition == null || (SearchWorker != null && SearchWorker.IsBusy))
            {
                status = false;
            }
            return status;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Read-only access to the callback that the view model filled in.
        /// </summary>
        internal Action<string> SearchCompleted { get { return _searchCompleted; } }

        #endregion

        /// <summary>
        /// Server sort columns; null means the default sort.
        /// </summary>
        private List<ColumnSortData> _currentSortCriteria;
        /// <summary>
        /// Extra conditions from the server filter, added only to file searches.
        /// </summary>
        private IEnumerable<SearchCondition> _currentFilterCriteria;
        /// <summary>
        /// When set, these replace LookinFolder as the folders to search.
        /// </summary>
        private IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder> _customWorkingFolders;
    }
}
