/*
 * Runs the copy design command from the explorer. It decides when the command is enabled, turns
 * the current selection into the entities the copy design dialog starts from, and opens that
 * dialog with settings, providers and callbacks wired back into the explorer. OnExecute installs a
 * multi-site sync provider that RunNewCopyDesign clears in its finally block, so the two run in
 * that order. While a copy design dialog exists, handlers on sign-out and application exit block
 * both, and those handlers are removed when the dialog closes. The class also reports copy
 * progress as a percentage of NumFiles, and a nested sidebar control ties saved searches,
 * shortcuts and paging, sorting and filtering to a select-entity dialog.
 */
namespace Connectivity.Explorer.Document {
    using Autodesk.DataManagement.Client.Framework;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.CopyDesign;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
    using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
    using Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces;
    using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
    using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
    using Autodesk.DataManagement.Client.Framework.Vault.Forms.ViewModels;
    using Autodesk.DataManagement.Client.Framework.Vault.Interfaces;
    using Autodesk.DataManagement.Client.Framework.Vault.Results;
    using Connectivity.Application.VaultBase;
    using Connectivity.ClientShared.Doc.Presentation.API;
    using Connectivity.ClientShared.Doc.Presentation.API.Controls;
    using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
    using Connectivity.ClientShared.Doc.Request.Util;
    using Connectivity.Common;
    using Connectivity.Common.Vault;
    using Connectivity.Common.Vault.Entities;
    using Connectivity.Common.Vault.Interfaces;
    using Connectivity.Common.Vault.Util;
    using Connectivity.Explorer.Document.Services;
    using Connectivity.Explorer.Document.ViewModel;
    using Connectivity.Explorer.Framework;
    using Connectivity.Explorer.Framework.Util;
    using Connectivity.Request.Document.Currency;
    using Connectivity.Request.Foundation.Currency;
    using Connectivity.Resolve.ResolveHelper;
    using Connectivity.Services.Document;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraLayout;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using System.Windows.Forms;
    using EnvironmentCollection = System.Collections.ArrayList;
    using Folder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
    using IEntity = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity;
    using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
    using VaultLibrary = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library;

    /// <summary>
    /// Implements IProgressNotifier alongside the command; the progress members at the end work
    /// only on the counters below and the progress dialog field.
    /// </summary>
    public class CopyCommand : ExplorerCommand, IProgressNotifier {
        private CommonProgressDlg m_doCopyProgressBar;
        /// <summary>
        /// Set only by setDebug; when true, IsCopyDesignInstalled skips the registry check and
        /// reports true.
        /// </summary>
        private bool s_bDoDebugOnlyCode;
        /// <summary>
        /// Total file count used as the denominator of every progress percentage; it must be
        /// nonzero before Status or IncrementProgress run, or the integer division throws.
        /// </summary>
        private int m_maxCopyFile;
        /// <summary>
        /// Count of files reported as done; only IncrementProgress advances it, and nothing in this
        /// class resets it.
        /// </summary>
        private int m_currentProgress;

        public CopyCommand() {
            UsesNavContainment = true;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method vanish unless DEBUG is
        /// defined, so the flag can become true only in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void setDebug() {
            s_bDoDebugOnlyCode = true;
        }

        public override void OnExecute(ExplorerCommandContext context) {
            // Records the command start before the sync provider is installed or any dialog is
            // opened.
            ADPUtils.RecordCopyDesignStartCommand(context);
            // The provider is set on shared state for the duration of the setup and reset to null
            // in RunNewCopyDesign's finally block, so it does not outlive one execution.
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);
            RunNewCopyDesign(context);
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState) {
            // Always visible; Enabled is set only at the end, so every early return below leaves
            // it at the value the caller passed in.
            commandState.Visible = true;
            try {
                Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection conn = ConnectionManager.Instance.Connection;
                if (conn == null) {
                    return;
                }
                if (ExplorerApp.IsVaultOffice) {
                    return;
                }

                // Only servers supporting the Workgroup product need the local install check; on
                // other servers the command can enable without it.
                var isVault = VaultConnectionManager.IsProductSupported(conn, VaultConnectionManager.VaultProducts.Workgroup);
                var isInstalled = this.IsCopyDesignInstalled;

                if (isVault && !isInstalled) {
                    return;
                }

                // getLatest is true when nothing is selected, or when every selected object is a
                // file and the selection tag does not say false.
                var getLatest = this.GetLatestRelations(context);
                if (isVault && getLatest) {
                    // Allow vault users to invoke copy design with item selected without a file
                    // VAULT only
                }
                else {
                    // Outside the Workgroup-with-latest-relations case, exactly one file version
                    // must be selected for the command to enable.
                    FileVersion fileVersion = CommandUtils.GetSingleSelectedFileVersion(context, true);
                    if (fileVersion == null) {
                        return;
                    }
                }
                commandState.Enabled = true;
            }
            catch (Exception ex) {
                // Any failure while checking is shown to the user and leaves Enabled unchanged.
                Library.ShowError(ex, null);
            }
        }

        /// <summary>
        /// Decides whether copy design works from latest relations rather than one pinned version:
        /// true for no selection, false once any selected object is not a file, and a boolean Tag
        /// on an ExplorerSelectionContainer can veto it.
        /// </summary>
        private bool GetLatestRelations(ExplorerCommandContext context) {
            //Call Get Latest Relations for command and SSDN on file selections
            if (context.CurrentSelectionSet == null) {
                return true;
            }

            List<Connectivity.Services.Document.File> fileList = CommandUtils.GetFileList(context.CurrentSelectionSet, true);

            // Do not call Get Latest Relations when some files are online.
            // It indicates user has selected multiple item that could contain online and offline.
            bool getLatest = (context.CurrentSelectionSet.Objects.Count == fileList.Count);

            ExplorerSelectionContainer selectionContainer = context.CurrentSelectionSet as ExplorerSelectionContainer;
            if (selectionContainer != null && selectionContainer.Tag is bool) {
                // The tag is combined with and, so it can only turn true into false, never the
                // reverse.
                getLatest &= (bool)selectionContainer.Tag;
            }
            return getLatest;
        }

        /// <summary>
        /// Returns the single selected file version only when every object in the selection
        /// resolves to a file version; if some do not, an error is shown and null is returned.
        /// </summary>
        public FileVersion ValidateFileVersionSelected(ExplorerCommandContext context) {
            FileVersion fileVersion;
            fileVersion = CommandUtils.GetSingleSelectedFileVersion(context, true);
            if (fileVersion != null) {
                ExplorerSelectionSet selSet = context.CurrentSelectionSet;
                var fileEntities = CommandUtils.GetFileVersionList(selSet);
                if (selSet.Objects.Count != fileEntities.Count) {
                    Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                    fileVersion = null;
                }
            }
            return fileVersion;
        }

        /// <summary>
        /// Builds the start list for the copy design dialog from the selection, resolving link
        /// entities to the files they point at.
        /// </summary>
        protected void RunNewCopyDesign(ExplorerCommandContext context) {
            try {
                var selSet = context.CurrentSelectionSet;

                List<IEntity> copyDesignVaultEntities = null;
                List<IEntity> allFilesThatHaveParentsVaultEntities = new List<IEntity>();
                List<long> firstGenFileIds = new List<long>();
                if (selSet != null) {
                    // Duplicate selection entries are removed first so each object is converted
                    // once.
                    var driveEntities = CommandUtils.GetEntitiesFromSelectionSet(selSet, false).Distinct().ToList();
                    copyDesignVaultEntities = driveEntities.Select(crfEntity => {
                        Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity vaultEntity = crfEntity.ConvertToVdfIEntity(ConnectionManager.Instance.Connection);
                        return vaultEntity;
                    }).ToList();

                    //Get the File Master of those child entities
                    foreach ( var vaultEnt in copyDesignVaultEntities )
                    {
                        // Only links whose target class is FILE are followed; links to other
                        // classes are left out of the start list entirely.
                        if( vaultEnt.LinkInfo != null && vaultEnt.LinkInfo.TargetEntityClassId == "FILE" )
                        {
                            firstGenFileIds.Add(vaultEnt.LinkInfo.TargetId);
                        }
                    }
                    // Example: two links to iteration 10 and one to iteration 12 give ids [10,
                    // 12], so each file is fetched once.
                    firstGenFileIds = firstGenFileIds.Distinct().ToList();
                    var filesMasters = ConnectionManager.Instance.Connection.FileManager.GetFilesByIterationIds(firstGenFileIds);


                    foreach( var iterKVP in filesMasters) {
                        // Ids that come back with a null value are skipped rather than added.
                        if( iterKVP.Value != null ) {
                            allFilesThatHaveParentsVaultEntities.Add(iterKVP.Value);
                        }
                    }

                    // Unlinked entities are added after the link targets, skipping any the list
                    // already contains.
                    foreach(var vaultEnt in copyDesignVaultEntities) {
                        if(vaultEnt.LinkInfo == null && !allFilesThatHaveParentsVaultEntities.Contains(vaultEnt)) {
                            allFilesThatHaveParentsVaultEntities.Add(vaultEnt);
                        }
                    }
                }

                // With a null selection the list stays empty; revision settings are derived from
                // the same selection.
                InvokeCopyDesignV2Dialog(allFilesThatHaveParentsVaultEntities, DetermineRevisionSettings(context));
            } catch (Exception ex) {
                Library.ShowError(ex, null);
            } finally {
                // Clears the provider set in OnExecute whether the dialog opened or an error was
                // shown.
                VaultUtils.CommandMultiSiteSyncProvider = null;
            }
        }

        private void InvokeCopyDesignV2Dialog(List<IEntity> entities, CopyDesignRevisionSettings revisionSettings) {
            CopyDesignSettings csSettings = new CopyDesignSettings(ConnectionManager.Instance.Connection, revisionSettings);
            csSettings.DialogCaption = Resource.copyDesignApplicationName;
            Library.ApplicationConfiguration.ApplicationIcon = CommonApp.Instance.Icon;
            SetupSettings(csSettings);
            // The end-of-copy refresh is hooked up only when the explorer has a main form to
            // refresh.
            if (ExplorerApp.Application.MainForm != null) {
                csSettings.CopyEndAction = RefreshExplorerAfterCopyEnd;
            }

            // Handlers are attached only when no copy design dialog exists yet, so running the
            // command again while one is open does not subscribe them twice;
            // CopyDesignDialogClosed removes them.
            if (!VaultLibrary.CopyDesignDialogExists)
            {
                VaultExplorerAppBase.Instance.AppSigningOut += AppSigningOut;
                ExplorerApp.Application.ApplicationExiting += AppSigningOut;
                VaultLibrary.CopyDesignDialogClosed += CopyDesignDialogClosed;
            }

            // The go-to and export providers live on shared configuration, so they are set once,
            // kept for later invocations, and a provider set elsewhere is not replaced.
            if (VaultLibrary.VaultAppConfig.CustomGoToProvider == null) {
                VaultLibrary.VaultAppConfig.CustomGoToProvider = GetGoToProvider();
            }

            if (VaultLibrary.VaultAppConfig.CustomExportProvider == null) {
                VaultLibrary.VaultAppConfig.CustomExportProvider = new CopyDesignExportProvider();
            }

            // Callbacks the dialog invokes later, to pick more files to copy and to add the search
            // sidebar.
            csSettings.OptionsExtensibility.SelectEntitiesToCopy = fileSelectEntitiesToCopy;
            csSettings.OptionsExtensibility.CustomizeDialog = CustomizeDialog;

            VaultLibrary.CopyDesign(csSettings, entities, true, false);
        }

        /// <summary>
        /// Attaches a search sidebar to a select-entity dialog and supplies a search handler only
        /// if the settings do not already carry one.
        /// </summary>
        private void CustomizeDialog(SelectEntitySettings selectEntitySettings) {
            var searchFileDialog = new SelectVaultEntityWrapper();
            var sidebarControl = searchFileDialog.CreateSidebar(selectEntitySettings);
            selectEntitySettings.SetSidebarControl(sidebarControl);
            if (selectEntitySettings.OptionsExtensibility.DoSearch == null) {
                selectEntitySettings.OptionsExtensibility.DoSearch = searchFileDialog.DoSearchHandler;
            }
        }

        /// <summary>
        /// Lets the user pick more files to copy; returns null when the picker is cancelled and an
        /// empty list when it closes with nothing chosen.
        /// </summary>
        private IEnumerable<IEntity> fileSelectEntitiesToCopy() {
            // Customize the dialog shown when SelectEntitesToCopyAction is called.
            var localSettings = new SelectVaultEntityWrapper.Settings() {
                Title = Resource.CopyDesignSelectFilesCaption,
                ShowRevisions = false,
                ShowLatestRevision = false,
                ShowReleaseBiased = false,
                UseDefaultFilters = true,
                DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm,
                HelpContext = "ID_ADDOBJECT",
                PersistenceKey = "CopyDesignSettings-SelectEntities"
            };

            var fileDialog = new SelectVaultEntityWrapper();
            var searchResult = fileDialog.SelectVaultFiles(localSettings);
            if (!searchResult.Cancelled) {
                var fileList = new List<Connectivity.Services.Document.File>(searchResult.SelectedFiles);
                var copyDesignEntities = new List<IEntity>();
                if (fileList.Count > 0) {
                    // The request is skipped for an empty list; its result replaces the picker's
                    // list before conversion.
                    fileList = RequestWrapper.GetLatestFilesRequestWrapper(fileList, true);
                }

                foreach (var file in fileList) {
                    copyDesignEntities.Add(VdfCurrencyConverterUtil.ConvertExplorerFileToVdfFile(file));
                }
                return copyDesignEntities;
            }
            return null;
        }

        private void RefreshExplorerAfterCopyEnd(CopyDesignResult result)
        {
            // Navigation is refreshed only when the copy uploaded at least one entity, so a copy
            // that produced nothing leaves the view as it was.
            if(result.OriginalDefinitionToUploadedEntity.Any()) {
                ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
            }
        }

        private void CopyDesignDialogClosed(object sender, EventArgs e)
        {
            // Undoes all three subscriptions made in InvokeCopyDesignV2Dialog, including this
            // handler, so the next dialog can subscribe afresh.
            VaultExplorerAppBase.Instance.AppSigningOut -= AppSigningOut;
            ExplorerApp.Application.ApplicationExiting -= AppSigningOut;
            VaultLibrary.CopyDesignDialogClosed -= CopyDesignDialogClosed;
        }

        private void AppSigningOut(object sender, CancelEventArgs e)
        {
            // Serves both sign-out and application exit: while a dialog is open it shows a
            // message, cancels the event and brings the dialog forward; otherwise the event
            // proceeds.
            if (VaultLibrary.CopyDesignDialogExists)
            {
                Library.ShowError(Resource.CopyDesignIsOpenMsg, Resource.CopyDesignIsOpenTitle);
                e.Cancel = true;
                VaultLibrary.FocusCopyDesignDialog();
            }
        }

        /// <summary>
        /// Reports installation by checking that a CopyDesign value exists under a local machine
        /// registry key built from the ApplName app setting; a value with any content counts.
        /// </summary>
        protected virtual bool IsCopyDesignInstalled {
            get {
                if (s_bDoDebugOnlyCode) {
                    return true;
                }
                bool installed = false;
                string applName = System.Configuration.ConfigurationManager.AppSettings["ApplName"];
                // The setting's text is rewritten before it becomes part of the key path; if the
                // setting is absent, Replace throws and OnUpdate's catch shows the error.
                applName = applName.Replace("2026", "31.0");
                string keyPath = "SOFTWARE\\Autodesk\\PLM\\" + applName + "\\Common";
                string valueName = "CopyDesign";
                if (RegistryUtil.GetValue(RegistryUtil.Root.LocalMachine, keyPath, valueName) != null) {
                    installed = true;
                }
                return installed;
            }
        }

        /// <summary>
        /// Returns revision settings only for a single pinned file version on a server that
        /// supports revisions; otherwise null, which is passed to the dialog settings as is.
        /// </summary>
        private CopyDesignRevisionSettings DetermineRevisionSettings(ExplorerCommandContext context) {
            if (GetLatestRelations(context)) {
                return null;
            }
            FileVersion fileVersion = CommandUtils.GetSingleSelectedFileVersion(context, true);
            if (fileVersion == null) {
                return null;
            }
            if (ConnectionManager.Instance.Connection.ConfigurationManager.SupportsRevisions) {
                // Passes whether the version's lifecycle state is consumable and whether the
                // version is the tip of its current revision.
                return new CopyDesignRevisionSettings(((Connectivity.Request.Foundation.Currency.ILifecycleInfo)fileVersion.LifecycleInfo).IsConsumable, fileVersion.RevisionInfo.IsTipVersionOfCurrentRevision);
            }
            return null;
        }

        /// <summary>
        /// Called after the caption and icon are set but before CopyEndAction and the extensibility
        /// callbacks, so those later assignments win over anything set here.
        /// </summary>
        protected virtual void SetupSettings(CopyDesignSettings settings) {
        }

        /// <summary>
        /// Used only when no go-to provider is configured yet.
        /// </summary>
        protected virtual ICustomGoToProvider GetGoToProvider() {
            return new GoToProvider();
        }

        public int NumFiles {
            get { return m_maxCopyFile; }
            set { m_maxCopyFile = value; }
        }

        public bool CancellationPending {
            // Read from the progress dialog, so a cancel there is seen by whatever polls this
            // notifier.
            get { return m_doCopyProgressBar.CancellationPending; }
        }

        public string Status {
            set {
                // Replaces only the last text line of the progress dialog, recomputing the
                // percentage from the current counters and keeping the other lines.
                m_doCopyProgressBar.ReportProgress(m_currentProgress * 100 / m_maxCopyFile, m_doCopyProgressBar.Text, m_doCopyProgressBar.Text1, m_doCopyProgressBar.Text2, value);
            }
        }

        public void IncrementProgress() {
            m_currentProgress++;
            // Example: with NumFiles 8, the third call gives 3 * 100 / 8 = 37 by integer division,
            // and the title is formatted with 37, 3 and 8.
            int percent = m_currentProgress * 100 / m_maxCopyFile;
            string title = string.Format(Resource.performCopyBarTitle, percent.ToString(), m_currentProgress.ToString(), m_maxCopyFile.ToString());
            m_doCopyProgressBar.ReportProgress(m_currentProgress * 100 / m_maxCopyFile, title, m_doCopyProgressBar.Text1, m_doCopyProgressBar.Text2, m_doCopyProgressBar.Text3);
        }

        class GoToProvider : ICustomGoToProvider {
            public void GoToFileLocation(FileIteration entity) {
                ShowFoldersCommand showFolders = new ShowFoldersCommand();
                // Wraps the iteration in a FileVersion and runs the folder command with a fresh
                // context, then brings the main window forward.
                showFolders.Execute(new ExplorerCommandContext(false), new FileVersion(entity));
                CommonApp.Instance.MainForm.Focus();
            }
        }

         /// <summary>
         /// Sidebar for the select-entity dialog combining saved searches, shortcuts and a search
         /// control; saved-search results become child search folders that the dialog navigates to.
         /// </summary>
         class SelectFileDialogSideBarControl : ISelectEntityExtensionControl {
            const string PERSISTENCE_CATEGORY = "SelectEntityDlg.CopyDesign";
            const string SIDEBAR_DROPDOWN_PREF = "SidebarDropDown";

            public ShortcutControlModel ShortCutControlModel { get; private set; }
            private Control _userControl;

            /// <summary>
            /// The <see cref="SelectEntityExtensionViewModel"/> that owns this extension control
            /// </summary>
            private SelectEntityExtensionViewModel _selectFileViewModel = null;
            /// <summary>
            /// The navigation model supplied by the containing <see cref="SelectEntityExtensionViewModel"/>
            /// </summary>
            private BrowseVaultNavigationModel _navigationModel = null;
            /// <summary>
            /// Raises SearchCompleted, whose handler adds results under _parentSearchFolder;
            /// disposed in Cleanup.
            /// </summary>
            private SavedSearchProvider _searchProvider;

            /// <summary>
            /// The <see cref="SearchFolderMasterEntity"/> where the search results will be added.
            /// </summary>
            SearchFolderMasterEntity _parentSearchFolder = null;
            /// <summary>
            /// The <see cref="SearchControlModel"/> that provides functionality to execute a search and return results.
            /// </summary>
            SearchControlModel _searchControlModel = null;
            /// <summary>
            /// Root folder used by CreateSearchControlModel to scope the search control.
            /// </summary>
            Folder _rootFolder = null;

            /// <summary>
            /// Registers the two search entity providers once per type, before the first instance
            /// is built.
            /// </summary>
            static SelectFileDialogSideBarControl()
            {
                Autodesk.DataManagement.Client.Framework.Vault.Library.EntityOperationRegistration.AddProvider(new SearchEntityProvider());
                Autodesk.DataManagement.Client.Framework.Vault.Library.EntityOperationRegistration.AddProvider(new SearchMasterEntityProvider());
            }

            public SelectFileDialogSideBarControl(SearchFolderMasterEntity parentSearchFolder, Folder rootFolder) {
                this._parentSearchFolder = parentSearchFolder;
                this._rootFolder = rootFolder;
                // Empty button list handed to the sidebar view model.
                ObservableCollection<SelectDialogButtonOption> testButtons = new ObservableCollection<SelectDialogButtonOption>();
                _searchProvider = new SavedSearchProvider();
                _searchProvider.SearchCompleted += searchProvider_SearchCompleted;
                var savedSearchVm = new SavedSearchesViewModel(_searchProvider);
                var shortcutControlViewModel = new ShortcutControlViewModel();
                ShortCutControlModel = new ShortcutControlModel((shortcutControlViewModel));
                // Must run before the sidebar view model is built, because that constructor reads
                // _searchControlModel.SearchViewModel.
                CreateSearchControlModel();

                var sidebarVM = new SelectDialogSideBarControlViewModel(savedSearchVm, testButtons, _searchControlModel.SearchViewModel, shortcutControlViewModel);
                // Restores the last drop-down choice, defaulting to 0 when none is stored;
                // sidebarVM_dropDownItemChanged saves new choices under the same category and key.
                var prefs = (SelectDialogSideBarControlViewModel.DropDownItems)Preferences.Get(PERSISTENCE_CATEGORY, SIDEBAR_DROPDOWN_PREF, 0);
                sidebarVM.shortcutInitialized += ShortCutControlModel.InitContent;
                // The stored value is assigned before dropDownItemChanged is subscribed, so this
                // assignment is not saved again by this class's handler.
                sidebarVM.SelectedDropDownItem = prefs;
                sidebarVM.dropDownItemChanged += sidebarVM_dropDownItemChanged;

                _userControl = new SelectDialogSidebarControl { CustomDataContext = sidebarVM };
            }

            public void Cleanup() {
                // Releases the shortcut model and disposes the saved-search provider created in
                // the constructor.
                ShortCutControlModel.Cleanup();
                _searchProvider.Dispose();
            }

            private Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService Preferences {
                get { return Library.ApplicationPreferences; }
            }

            /// <summary>
            /// Creates a customized <see cref="SearchControlModel"/> to have the displayed search results be handled.
            /// </summary>
            private void CreateSearchControlModel() {
                Connectivity.Services.Document.Folder folder = CSDConverter.ToCSDFolder(_rootFolder);
                var searchSvc = new SearchService( ConnectionManager.Instance.Connection );
                // Results parent given to the search control, separate from the
                // _parentSearchFolder used for saved searches.
                var dummyModel = new SearchFolderMasterEntity(Resource.BasicSearchResults , SearchFolderMasterEntityImage.Default);
                _searchControlModel = new SearchControlModel( folder , searchSvc , dummyModel );
            }

            void sidebarVM_dropDownItemChanged(SelectDialogSideBarControlViewModel.DropDownItems changedItem) {
                Preferences.Set(PERSISTENCE_CATEGORY, SIDEBAR_DROPDOWN_PREF, (int)changedItem);
            }

            /// <summary>
            /// Execute this search when a search completes from the custom <see cref="SavedSearchProvider"/>.
            /// </summary>
            void searchProvider_SearchCompleted(object sender, EventArgs e) {
                // handle the search results
                IEnumerable<IEntity> searchResults = _searchProvider.SearchedEntities;
                // Wraps the saved search's results in a new folder named after the search and
                // attaches it under the parent folder.
                SearchFolderEntity newSearchResult = new SearchFolderEntity(this._parentSearchFolder, _searchProvider.SearchObject.DisplayName);
                newSearchResult.SearchedEntities = _searchProvider.SearchedEntities;
                this._parentSearchFolder.AddChildSearchFolder(newSearchResult);

                // Navigates only once a view model has supplied a navigation model that accepts
                // the folder; before that the results are stored but not shown.
                if ((null != _navigationModel) && _navigationModel.CanNavigate(newSearchResult)) {
                    _navigationModel.Navigate(newSearchResult, NavigationContext.Create);
                }
            }

            public Control ExtensionControl {
                get { return _userControl; }
            }

            /// <summary>
            /// Connects to the <see cref="SelectEntityExtensionViewModel.NavigationModel"/> to navigate on search result
            /// Updates the <see cref="_selectFileViewModel"/> property and hooks up set routines.
            /// </summary>
            public SelectEntityExtensionViewModel SelectEntityViewModel {
                set {
                    // Detaches handlers from the previous view model before attaching to the new
                    // one, so events are not handled twice; passing null only detaches and keeps
                    // the previous navigation model.
                    if (null != _selectFileViewModel) {
                        _selectFileViewModel.DialogClosing -= OnDialogClosed;
                        _selectFileViewModel.MoreContentRequested -= OnMoreContentRequested;
                        _selectFileViewModel.ServerSortChanged -= OnServerSortChanged;
                        _selectFileViewModel.ServerFilterConditionChanged -= OnServerFilterConditionChanged;
                    }
                    if (null != value) {
                        _selectFileViewModel = value;
                        _selectFileViewModel.DialogClosing += OnDialogClosed;
                        _selectFileViewModel.MoreContentRequested += OnMoreContentRequested;
                        _selectFileViewModel.ServerSortChanged += OnServerSortChanged;
                        _selectFileViewModel.ServerFilterConditionChanged += OnServerFilterConditionChanged;
                        // Supply the navigation model to navigate to the Search results folder.
                        this._navigationModel = value.NavigationModel;
                    }
                    // Both models receive the navigation model, which stays null until a view
                    // model has been supplied.
                    _searchControlModel.BrowseNavigationModel = this._navigationModel;
                    ShortCutControlModel.BrowseNavigationModel = _navigationModel;
                }
            }

            void OnMoreContentRequested(object sender, EventArgs e) {
                // Paging, sorting and filtering requests from the dialog are each forwarded to the
                // search control model by these handlers.
                this._searchControlModel.LoadMoreContent();
            }

            void OnServerSortChanged(object sender, ServerSortDataArgs e) {
                this._searchControlModel.ServerSortChanged(e.SortData);
            }

            private void OnServerFilterConditionChanged(object sender, ServerFilterConditionArgs e) {
                this._searchControlModel.ServerFilterConditionChanged(e.EntityFilter);
            }

            /// <summary>
            /// Executes when the search dialog is closing.
            /// It's used to record the recent search if save action is requested.
            /// </summary>
            void OnDialogClosed(object sender, EventArgs e) {
                //Save the recent search if save action is requested.
                if (_searchControlModel != null && null != _searchControlModel.SaveRecentSearchPreferences) {
                    // Runs only when the search control model supplied a save callback.
                    _searchControlModel.SaveRecentSearchPreferences();
                }
            }
        }
    }
}
