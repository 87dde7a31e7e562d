/*
 * Provides searches from the saved-searches control. When the user selects a saved search, Launch
 * runs it on a BackgroundWorker, converts the returned explorer objects to file-iteration or
 * folder entities, stores them in SearchedEntities and raises SearchCompleted. Each Launch creates
 * a new worker. The completion handler ignores results from any worker that is no longer the
 * current one. An interlocked counter, raised in the worker and lowered on completion, drives
 * IsSearching.
 */
using Connectivity.ClientShared.Doc.Presentation.API;
using Connectivity.Explorer.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Threading;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;

namespace Connectivity.Explorer.Document.Services
{
    public class SavedSearchProvider : ISearchProvider, IDisposable
    {
        /// <summary>
        /// Carries the converted entities and the saved search's display name from the worker
        /// thread to the completion handler.
        /// </summary>
        private class SearchThreadResult
        {
            public SearchThreadResult(IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> searchedEntities, string searchText)
            {
                SearchedEntities = searchedEntities;
                SearchText = searchText;
            }
            public IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> SearchedEntities { get; private set; }
            public string SearchText { get; private set; }
        }


        /// <summary>
        /// Counts runs whose work has started but whose completion has not yet run. Both changes go
        /// through Interlocked because they happen on different threads.
        /// </summary>
        long _isSearching = 0;
        BackgroundWorker _searchWorker;

        IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> _searchedEntities;

        public System.Windows.Forms.Control SearchControl
        {
            get { return this._control; }
            set
            {
                // Uses an "as" cast, so assigning any other kind of control stores null.
                var cnt = value as ExplorerSavedSearchesControl;
                this._control = cnt;
            }
        }
        #region ISearchProvider Members

        public event EventHandler SearchCompleted;

        public event EventHandler SearchStarted;
        #endregion

        ExplorerSavedSearchesControl _control;
        /// <summary>
        /// Loads the saved-search list, hides the add-group button and routes selection changes to
        /// Launch. When the control loads, it is registered with the application's active control
        /// manager.
        /// </summary>
        public SavedSearchProvider()
        {
            this._control = new ExplorerSavedSearchesControl();
            this._control.OnReloadedSavedSearches(null, null);
            this._control.ShowAddGroupButton = false;
            this._control.SelectionChanged += new ExplorerSavedSearchesControl.SavedSearchEventHandler(_control_SelectionChanged);
            this._control.Load += (o, e) =>
            {
                var control = this._control;
				ExplorerApp.Application.ActiveControlManager.AddControl(control);
            };


            SearchObject = null;
        }

        void _control_SelectionChanged(object sender, SavedSearchEventArgs e)
        {
            this.Launch(e.SavedSearch);
        }

        /// <summary>
        /// Installs a dispatcher synchronization context on the calling thread before starting the
        /// worker. BackgroundWorker captures the current context at RunWorkerAsync and posts
        /// RunWorkerCompleted through it. The previous worker is not cancelled here; its result is
        /// discarded later by the sender check.
        /// </summary>
        public void Launch(SaveSearchObject searchObject)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());


            this.SearchObject = searchObject;
            this._searchWorker = new BackgroundWorker();
            this._searchWorker.WorkerReportsProgress = false;
            this._searchWorker.WorkerSupportsCancellation = true;
            this._searchWorker.DoWork += new DoWorkEventHandler(searchWorker_DoWork);
            this._searchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(searchWorker_RunWorkerCompleted);

            this._searchWorker.RunWorkerAsync(searchObject);
        }

        /// <summary>
        /// Reads _searchWorker, so it needs a prior Launch. The worker checks for cancellation only
        /// after FindEntities returns, so a running search is not interrupted.
        /// </summary>
        public void Cancel()
        {
            if (this._searchWorker.IsBusy)
            {
                this._searchWorker.CancelAsync();
            }
            this.SearchObject = null;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so SearchStarted is raised there, not on the UI thread.
        /// The counter is raised before any early return so completion can always balance it. A
        /// non-SaveSearchObject argument leaves Result null, and completion then ignores the run.
        /// </summary>
        void searchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Interlocked.Increment(ref _isSearching);
            if (SearchStarted != null)
                SearchStarted(sender, EventArgs.Empty);


            var searchObject = e.Argument as SaveSearchObject;
            if (searchObject == null)
                return;
            System.Collections.Generic.IList<IExplorerObject> entities = null;

            bool result = false;

            result = SearchProvider.FindEntities(searchObject, ref entities);

            // Both a failed search and a cancel request mark the run cancelled, so completion
            // keeps the previous entities.
            if (!result || ((BackgroundWorker)sender).CancellationPending)
            {
                e.Result = null;
                e.Cancel = true;
                return ;
            }

            List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> vdfEntites = new List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity>();


            // Explorer objects that convert to neither a file iteration nor a folder are dropped
            // from the results.
            foreach (IExplorerObject entity in entities)
            {
                var vdfEntity = ConvertToVDFEntity(entity);

                if (vdfEntity != null)
                    vdfEntites.Add(vdfEntity);
            }

			e.Result = new SearchThreadResult( vdfEntites, searchObject.DisplayName);
        }

        void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Lowers the counter before any filter, so it stays balanced even for ignored or
            // failed runs.
            Interlocked.Decrement(ref _isSearching);
            // Entities are replaced and SearchCompleted raised only for the current worker's
            // successful, uncancelled run with a result.
            if (e.Cancelled || e.Error != null || ((BackgroundWorker)sender).CancellationPending || this._searchWorker == null || !this._searchWorker.Equals(sender) || e.Result == null)
                return;

            var result = e.Result as SearchThreadResult;
            this._searchedEntities = result.SearchedEntities;

            if (SearchCompleted != null)
                SearchCompleted(this, EventArgs.Empty);
        }

        public void RefreshControl()
        {
            #region Refresh ExplorONBaseControlbas
            this._control.OnReloadedSavedSearches(this, new System.EventArgs());
            #endregion
        }

        #region ISearchProvider Members


        public bool IsSearching
        {
            get
            {
                // Reads the counter atomically. The value is above zero while any run started by
                // Launch has not completed.
                var result = Interlocked.Read(ref _isSearching);
                return result > 0;
            }

        }

        public IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> SearchedEntities
        {
            get
            {
                return this._searchedEntities;
            }
            set
            {
                this._searchedEntities = value;
            }
        }


        public SaveSearchObject SearchObject
        {
            get;
            private set;
        }

        #endregion
        /// <summary>
        /// A file-version object or a file object yields its file version, converted to a file
        /// iteration over the application's VDF connection. A folder object yields a VDF folder.
        /// Anything else returns null.
        /// </summary>
        protected virtual Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity ConvertToVDFEntity(IExplorerObject explorerObject)
        {
            Connectivity.Services.Document.FileVersion fileVersion = null;

            FileVersionExplorerObject fileVerExplorerObject = explorerObject as FileVersionExplorerObject;
            if (fileVerExplorerObject != null)
                fileVersion = fileVerExplorerObject.FileVersion;

            FileExplorerObject fileExplorerObject = explorerObject as FileExplorerObject;
            if (fileExplorerObject != null)
            {
                var file = fileExplorerObject.File;
                fileVersion = file.FileVersion;
            }
            
            if (fileVersion != null)
            {
                return Connectivity.ClientShared.Doc.Request.Util.VDFConverter.ToVDFFileIteration(fileVersion, ExplorerApp.Application.GetVdfConnection());
            }

            DocFolder explorerFolderObject = explorerObject as DocFolder;

            if (explorerFolderObject != null)
            {
                var folder = explorerFolderObject.Folder;
                return Connectivity.ClientShared.Doc.Request.Util.VDFConverter.ToVDFFolder(folder, ExplorerApp.Application.GetVdfConnection());
            }

            return null;    
        }


        #region IDisposable Members

        bool _disposedValue = false;

        /// <summary>
        /// The flag makes repeated Dispose calls harmless. Only the saved-searches control is
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    this._control.Dispose();
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
