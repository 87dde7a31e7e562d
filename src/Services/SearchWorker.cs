/*
 * Runs a paged search of folders and files on a BackgroundWorker, one page per run. Each run
 * fetches a page of folders first and then, once folders are exhausted or not requested, a page of
 * files. Each kind of result keeps its own bookmark, which is passed in and replaced with the one
 * the service returns. A kind is complete when the returned bookmark is empty or the same as the
 * one sent. After each successful run of the latest worker, SearchRunCompleted is raised. The
 * caller calls ExecuteSearchRun repeatedly until IsSearchComplete is true, and results build up in
 * SearchedFolders and SearchedFiles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Vault;
using Connectivity.Services.Document;
using ConnectivityServices = Autodesk.Connectivity.WebServices;
using Connectivity.Request.Document.Currency;

namespace Connectivity.Explorer.Document.Services
{
    public class SearchWorker
    {
        public List<IEntity> SearchResults { get; set; }

        public List<Folder> SearchedFolders { get; private set; }
        public List<FileVersion> SearchedFiles { get; private set; }

        protected LookForTypes LookFor { get; private set; }
        protected ISearchService SearchService { get; private set; }
        protected List<SearchCondition> FileSearchConditions { get; private set; }
        protected List<PropertySortDefinition> SortConditions { get; private set; }
        protected List<Folder> Folders { get; private set; }
        protected bool SearchSubFolders { get; private set; }
        protected List<SearchCondition> FolderItemSearchConditions { get; private set; }

        /// <summary>
        /// The first request sends the literal "startBookmark". Later requests send the bookmark
        /// the service returned last time.
        /// </summary>
        private string _fileStartBookmark = "startBookmark";
        private string _folderStartBookmark = "startBookmark";
        private BackgroundWorker _searchWorker;
        /// <summary>
        /// Counts only successful, uncancelled runs of the current worker, and is used by
        /// FirstRunComplete.
        /// </summary>
        private int _executionCount;
        private bool _isFileSearchComplete;
        private bool _isFolderSearchComplete;
        private bool _isSearchWorkerBusy;

        public EventHandler SearchRunCompleted;

        public SearchWorker(ISearchService searchService, LookForTypes lookFor, List<Folder> csdFolders,
            bool searchSubFolders, List<SearchCondition> fileSearchConditions, List<SearchCondition> folderItemSearchConditions, List<PropertySortDefinition> sortConditions)
        {
            this.SearchService = searchService;
            LookFor = lookFor;
            Folders = csdFolders;
            SearchSubFolders = searchSubFolders;
            FileSearchConditions = fileSearchConditions;
            FolderItemSearchConditions = folderItemSearchConditions;
            SortConditions = sortConditions;
            SearchedFolders = new List<Folder>();
            SearchedFiles = new List<FileVersion>();
        }

		public void ExecuteSearchRun()
        {
			// Cleared only in the completion handler, on both the abort path and the success path.
			_isSearchWorkerBusy = true;
            // Each run gets a new worker, and the completion handler ignores any worker that is
            // not the latest one.
            _searchWorker = new BackgroundWorker();
            _searchWorker.WorkerReportsProgress = false;
            _searchWorker.WorkerSupportsCancellation = true;
            _searchWorker.DoWork += new DoWorkEventHandler(searchWorker_DoWork);
            _searchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(searchWorker_RunWorkerCompleted);
            _searchWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Only cancels the latest worker, and ExecuteSearchRun must have been called first so that
        /// a worker exists.
        /// </summary>
        public void CancelAsync()
        {
            _searchWorker.CancelAsync();
        }

        /// <summary>
        /// Kinds not requested in LookFor don't count. If LookFor includes neither Files nor
        /// Folders, the result is true.
        /// </summary>
        public virtual bool IsSearchComplete()
        {
            bool retVal = true;
            if ((LookFor & LookForTypes.Files) == LookForTypes.Files)
            {
                retVal &= _isFileSearchComplete;
            }
            if ((LookFor & LookForTypes.Folders) == LookForTypes.Folders)
            {
                retVal &= _isFolderSearchComplete;
            }
            return retVal;
        }

        private void searchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The lock serializes Search calls from workers sharing this instance, so
                // bookmarks and result lists are updated one run at a time.
                lock (this)
                {
                    Search();
                }
                e.Result = SearchOperationStatus.SUCCEESS;
            }
            catch (Exception)
            {
                // Any exception from Search ends up here, and the completion handler then skips
                // raising the event.
                e.Result = SearchOperationStatus.FAILURE;
            }
        }

        private void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Early abort if the the search is been cancelled or youre not the last created worker thread
            if (e.Cancelled || _searchWorker == null || _searchWorker.CancellationPending || !_searchWorker.Equals(sender) || e.Result == null ||
                e.Result.Equals(SearchOperationStatus.FAILURE))
            {
                _isSearchWorkerBusy = false;
                return;
            }
			
            _isSearchWorkerBusy = false;
            // Fire any registered listeners
            if (this.SearchRunCompleted != null)
                this.SearchRunCompleted(this, EventArgs.Empty);

            // Incremented after the event fires, so handlers of the first run still see
            // FirstRunComplete as false.
            _executionCount++;
        }

        protected virtual void Search()
        {
            string fileResultBookmark;
            //Short circuit out if there is nothing left to do?
            if (Folders == null || IsSearchComplete())
            {
                return;
            }

            string folderResultBookmark;
            bool sortAscending = SortConditions.Any(l => l.SortAscending);

            // Search for only folders
            bool searchForFolders = (LookFor & LookForTypes.Folders) == LookForTypes.Folders && !_isFolderSearchComplete;
            if (searchForFolders)
            {
                SearchedFolders.AddRange(SearchService.SearchForFolders(this.Folders, SearchSubFolders,
                    FolderItemSearchConditions, SortConditions, _folderStartBookmark, out folderResultBookmark));

                // For example, sending "startBookmark" and getting back "" marks folders complete.
                // Getting back "b1" keeps them open for the next run.
                if (folderResultBookmark.Equals(string.Empty) || _folderStartBookmark.Equals(folderResultBookmark))
                {
                    _isFolderSearchComplete = true;
                }
                _folderStartBookmark = folderResultBookmark;
            }

            // Search for only files
            Action searchFiles = () =>
            {
                // Search for only files
                bool searchForFiles = (LookFor & LookForTypes.Files) == LookForTypes.Files && !_isFileSearchComplete;
                // Files wait until folders are finished. With both kinds requested, a run whose
                // folder page returns "b1" skips files. A later run whose folder page returns ""
                // also fetches the first file page in that same run.
                searchForFiles &= _isFolderSearchComplete || !searchForFolders;

                if (searchForFiles)
                {
                    SearchedFiles.AddRange(SearchService.SearchForFiles(this.Folders, SearchSubFolders,
                        FileSearchConditions, SortConditions, _fileStartBookmark, out fileResultBookmark));

                    if (fileResultBookmark.Equals(string.Empty) || _fileStartBookmark.Equals(fileResultBookmark))
                    {
                        _isFileSearchComplete = true;
                    }
                    _fileStartBookmark = fileResultBookmark;
                }
            };
            // The lambda is called immediately, on the same thread and still inside the caller's
            // lock.
            searchFiles();
        }

		public bool IsBusy { get { return _isSearchWorkerBusy; } }
        /// <summary>
        /// Becomes true only after the first successful run's event handlers have returned.
        /// </summary>
        public bool FirstRunComplete { get { return _executionCount > 0; } }

        // Internal enum to check the status of the search operation
        private enum SearchOperationStatus
        {
            SUCCEESS = 0,
            FAILURE = -1
        }
    }
}
