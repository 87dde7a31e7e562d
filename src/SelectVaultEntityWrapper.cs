/*
 * Wraps the Vault Data Framework entity-selection dialog so callers can open or save Vault files
 * with a simple Settings object and get a simple Results object back. SelectVaultFiles stores the
 * caller's settings and converts them into SelectEntitySettings: filters, initial folder, hidden
 * file, revision options, button text and enablement, and callbacks for search, validation and
 * folder creation. _ShowDialog then attaches a sidebar built by CreateSidebar, runs the dialog,
 * and converts the chosen entities back into explorer File and Folder objects. The stored
 * m_settings is read by the default validator and by _ShowDialog, so SelectVaultFiles must run
 * before either of them. In save mode, validation requires a folder, appends the filter's
 * extension, rejects same-named files elsewhere when the server requires unique names, and lets
 * the caller's save handler keep the dialog open.
 */
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.ViewModels;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.Presentation.API;
using Connectivity.ClientShared.Doc.Presentation.API.Controls;
using Connectivity.ClientShared.Doc.Presentation.WPF.ViewModel;
using Connectivity.Common;
using Connectivity.Explorer.Document.Services;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Services.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Folder = Connectivity.Services.Document.Folder;
using File = Connectivity.Services.Document.File;
using VaultFolder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
using ButtonConfiguration = Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Simple class to wrap VDF UI code for inclusion in customer code. Dumbing down the interface prevents users from having to 
    /// know too many details around VDF forms.
    /// </summary>
    public class SelectVaultEntityWrapper
    {
        /// <summary>
        /// Caller-facing options, converted once by _ConvertExplorerSettingsToVdfSettings;
        /// DialogMode, DisplayRestrictionsFormAction and SaveHandler are also read later through
        /// m_settings while the dialog validates and when results are built.
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// Persistence key used by VDF to maintain shortcut bar selections.
            /// </summary>
            public string PersistenceKey;

            /// <summary>
            /// Execution mode of the form.
            /// </summary>
            public enum Mode
            {
                /// <summary>
                /// Open enables the action button on an actionable FILE entity and lets it navigate
                /// into containers; Save enables it on non-empty text, clears the text when a
                /// non-file is picked, allows folder creation, and appends the filter extension to
                /// the returned name.
                /// </summary>
                Open,
                Save
            };

            /// <summary>
            /// Mode dialog should execute in.
            /// </summary>
            public Mode DialogMode;

            /// <summary>
            /// List of file filter strings (filter name, filter string).
            /// </summary>
            public List<Filter> FilterList = new List<Filter>();

            /// <summary>
            /// Use default form filters
            /// </summary>
            public bool UseDefaultFilters;

            /// <summary>
            /// Title of the dialog.
            /// </summary>
            public string Title;

            /// <summary>
            /// Initial folder to start the dialog. If nothing is set, the dialog will default to having the root folder selected.
            /// </summary>
            public Folder CurrentFolder;

            /// <summary>
            /// The file that the dialog is currentlly interested in. This file will be hidden in the results list for a save dialog.
            /// </summary>
            public File CurrentFile;

            /// <summary>
            /// The starting text of the dialog. This will occupy the file name box in the browser.
            /// </summary>
            public string InitialText;

            /// <summary>
            /// Include file revisions in dialog.
            /// </summary>
            public bool ShowRevisions;

            /// <summary>
            /// (required if ShowRevisions=True) Initial state of ShowRevisions.
            /// </summary>
            public bool ShowLatestRevision = true;

            /// <summary>
            /// (required if ShowRevisions=True) Initial state of ShowReleased.
            /// </summary>
            public bool ShowReleaseBiased = true;

            /// <summary>
            /// HelpContext for this dialog.
            /// </summary>
            public string HelpContext = "NoHelpId";

            /// <summary>
            /// Display the 'Load multiselecting check box'
            /// </summary>
            public bool Multiselect = true;

            /// <summary>
            /// Make sidebar controls unavailable during file selection
            /// </summary>
            public bool CanNavigate = true;

            /// <summary>
            /// Action to display when a file restriction occurs (global rename, resubmit). Required in save mode.
            /// </summary>
            public Action<System.Collections.ArrayList> DisplayRestrictionsFormAction;

            /// <summary>
            /// Handler to invoke when mode is Save and the user clicks the open/save button. Required in save mode.
            /// </summary>
            public Action<SaveFileEventArgs> SaveHandler;

            /// <summary>
            /// Handler to invoke when the form is validating results. Optional. If unset, use the default handler in the wrapper class
            /// </summary>
            public Func<SelectEntityResults, bool> ValidateHandler;

            /// <summary>
            /// If set, implicitly parents dialog.
            /// </summary>
            public IWin32Window Parent;
        }

        /// <summary>
        /// Results of the file selection.
        /// </summary>
        public class Results
        {
            /// <summary>
            /// True when the dialog returned null results; the other fields then keep their
            /// defaults (empty SelectedFiles, null name and folder, Latest false).
            /// </summary>
            public bool Cancelled;
            /// <summary>
            /// Holds only the selected entities that were FileIteration instances; other entity
            /// kinds are dropped during conversion.
            /// </summary>
            public List<File> SelectedFiles = new List<File>();
            /// <summary>
            /// In Save mode this is the typed text with the selected filter's extension appended
            /// when needed, so it matches the name that validation passed to SaveHandler.
            /// </summary>
            public string SelectedFileName;
            public Folder CurrentFolder;
            public bool Latest;

            /// <summary>
            /// Projects each selected file to its FileVersion; an empty selection yields an empty
            /// array.
            /// </summary>
            public FileVersion[] GetSelectedFilesAsFileVersionArray()
            {
                return SelectedFiles.ConvertAll(x => x.FileVersion).ToArray();
            }
        }

        /// <summary>
        /// Callback supplied by the dialog's search hook; kept in a field so
        /// SearchResultsDoubleClicked can deliver entities while the search form is still open, and
        /// cleared after an OK result.
        /// </summary>
        Action<IEnumerable<IEntity>> m_addEntitiesCallback;
        /// <summary>
        /// Settings from the latest SelectVaultFiles call; the default ValidateHandler and
        /// _ShowDialog read DialogMode and the save actions from here.
        /// </summary>
        Settings m_settings;


        /// <summary>
        /// Stores the settings before converting and showing, because the validation callback reads
        /// m_settings while the dialog is still open.
        /// </summary>
        public SelectVaultEntityWrapper.Results SelectVaultFiles(SelectVaultEntityWrapper.Settings settings)
        {
            m_settings = settings;

            SelectEntitySettings vdfSelectEntitySettings = _ConvertExplorerSettingsToVdfSettings(settings);

            return _ShowDialog(vdfSelectEntitySettings);
        }

        /// <summary>
        /// Assigned as the dialog's DoSearch hook. It opens an advanced search form limited to file
        /// objects; a double-click delivers that one result at once, and OK delivers the whole
        /// selection set. Cancel delivers nothing.
        /// </summary>
        [Browsable(false)]
        public void DoSearchHandler(IEnumerable<string> entityClassIds, bool multiSelect, Action<IEnumerable<IEntity>> addEntitiesCallback)
        {
            m_addEntitiesCallback = addEntitiesCallback;

            using (AdvancedSearchForm frmAdvancedSearch = new AdvancedSearchForm(true, false))
            {
                frmAdvancedSearch.SetInitialSearchProvider(ExplorerApp.PropertyManager.GetProviderCache(typeof(FileExplorerObject)));
                // The double-click handler relies on m_addEntitiesCallback, which is assigned
                // above before the form can raise this event.
                frmAdvancedSearch.SearchResultDblClicked += new AdvancedSearchForm.SearchResultDblClickHandler(SearchResultsDoubleClicked);
                frmAdvancedSearch.MultiSelect = multiSelect;
                frmAdvancedSearch.AllowParameterizedSearches = true;

                List<IEntity> selectedEntities = new List<IEntity>();

                if (frmAdvancedSearch.ShowDialog() == DialogResult.OK)
                {
                    // File objects and file-version objects both reduce to their file entity, so a
                    // chosen version is returned as its file; any other object type is skipped.
                    foreach (IExplorerObject explorerObject in frmAdvancedSearch.SelectionSet.Objects)
                    {
                        FileExplorerObject fileEO = explorerObject as FileExplorerObject;

                        if (fileEO != null)
                        {
                            selectedEntities.Add(VdfCurrencyConverterUtil.ConvertExplorerFileToVdfFile(fileEO.File));
                        }
                        else
                        {
                            FileVersionExplorerObject fileVersionEO = explorerObject as FileVersionExplorerObject;
                            if (fileVersionEO != null)
                            {
                                selectedEntities.Add(VdfCurrencyConverterUtil.ConvertExplorerFileToVdfFile(fileVersionEO.FileVersion.File));
                            }
                        }
                    }
                    // The callback may receive an empty list when nothing in the selection set was
                    // a file or file version.
                    m_addEntitiesCallback(selectedEntities);
                    m_addEntitiesCallback = null;
                }
            }
        }

        /// <summary>
        /// Same conversion as the OK path in DoSearchHandler, but for a single double-clicked
        /// object; the callback gets a one-element list, or an empty list if the object is neither
        /// kind.
        /// </summary>
        private void SearchResultsDoubleClicked(object sender, IExplorerObject explorerObject)
        {
            List<IEntity> selectedEntities = new List<IEntity>();

            FileExplorerObject fileEO = explorerObject as FileExplorerObject;

            if (fileEO != null)
            {
                selectedEntities.Add(VdfCurrencyConverterUtil.ConvertExplorerFileToVdfFile(fileEO.File));
            }
            else
            {
                FileVersionExplorerObject fileVersionEO = explorerObject as FileVersionExplorerObject;
                if (fileVersionEO != null)
                {
                    selectedEntities.Add(VdfCurrencyConverterUtil.ConvertExplorerFileToVdfFile(fileVersionEO.FileVersion.File));
                }
            }
            m_addEntitiesCallback(selectedEntities);
        }

        /// <summary>
        /// Localized handler for creating subfolders in the browser dialog.
        /// </summary>
        /// <param name="currentContext"></param>
        /// <returns></returns>
        private IEntity CreateFolderHandler(IEntity currentContext)
        {
            // Subfolder creation callback. Call explorer code to do this.
            Folder currentExpFolder = VdfCurrencyConverterUtil.ConvertVdfFolderToExplorerFolder(currentContext as VaultFolder);

            // When the context is not a Vault folder or cannot be converted, no folder is created
            // and the dialog receives null.
            if (currentExpFolder == null) return null;

            DocFolder parentFolder = new DocFolder(currentExpFolder);
            // Uses the registered create-folder service when one exists and otherwise falls back
            // to a new CreateFolderService.
            ICreateFolderService createService = CommonApp.Instance.Services.Get<ICreateFolderService>();

            if (createService == null)
            {
                createService = new CreateFolderService();
            }

            // A library parent gets a library-type child and any other parent gets a normal
            // folder; the title comes from resources.
            DocFolder newFolder = createService.CreateFolder(parentFolder, parentFolder.Folder.IsLibrary ? ViewModel.FolderTypeToCreate.LIBRARY : ViewModel.FolderTypeToCreate.FOLDER, Resource.createFolderTitleFolder, System.String.Empty);
            if (newFolder != null)
            {
                // The addition is recorded in a change list and broadcast to ExplorerApp so other
                // explorer views learn of the new folder, then it is returned in VDF form so the
                // dialog can show it.
                ExplorerCommandContext ctx = new ExplorerCommandContext(false);
                ctx.ChangeList.OnAddition(newFolder, parentFolder);
                ExplorerApp.Instance.OnDataChange(ctx.ChangeList);
                return VdfCurrencyConverterUtil.ConvertExplorerFolderToVdfFolder(newFolder.Folder);
            }
            // Reached when the service returns no folder; nothing is broadcast.
            return null;
        }

        /// <summary>
        /// Default handler for validating the results of the wrapper. This will validate all dialog restrictions. Overriden by callers
        /// to  change this behavior.
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        private bool ValidateHandler(SelectEntityResults results)
        {
            // Open mode accepts any selection without further checks.
            if (m_settings.DialogMode == Settings.Mode.Open)
            {
                return true;
            }
            Filter selectedFilter = null;
            if (results.CurrentFilter != null)
            {
                // Maps the dialog's filter back through m_mapVdfFilterToExplorerFilter; a filter
                // not created by this wrapper maps to null, which turns off extension handling.
                selectedFilter = _ConvertVdfFilterToExplorerFilter(results.CurrentFilter);
            }

            List<File> currentFiles = new List<File>();

            if (results.SelectedEntities != null)
            {
                foreach (IEntity entity in results.SelectedEntities)
                {
                    if (entity is FileIteration)
                    {
                        currentFiles.Add(VdfCurrencyConverterUtil.ConvertVdfFileToExplorerFile(entity as FileIteration));
                    }
                }
            }

            // SelectionText is the name typed in the file name box.
            string inputFileName = results.SelectionText;

            // A ParentEntity that is not a VaultFolder reaches the converter as null; a null
            // folder then makes ValidateSaveResults show an error and keep the dialog open.
            return ValidateSaveResults(
                   selectedFilter,
                   VdfCurrencyConverterUtil.ConvertVdfFolderToExplorerFolder(results.ParentEntity as VaultFolder),
                   inputFileName,
                   m_settings.DisplayRestrictionsFormAction,
                   m_settings.SaveHandler);
        }

        /// <summary>
        /// Helper method to append proper filters to the file name on save.
        /// </summary>
        /// <param name="selectedFilter"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string AddExtesionToFilename(Filter selectedFilter, string fileName)
        {
            // Appends the extension only when a filter exists, the name does not already match it,
            // and the extension is non-empty. For example, with an extension ".dwg", "plan" that
            // fails Matches becomes "plan.dwg", while "plan.dwg" that matches stays unchanged.
            string extension = selectedFilter == null ? null : selectedFilter.Extention;

            if (selectedFilter != null && !selectedFilter.Matches(fileName) && !StringUtils.IsNullOrEmpty(extension))
            {
                fileName += extension;
            }

            return fileName;
        }

        /// <summary>
        /// Validate the explorer-remade results of the file prior to return.
        /// </summary>
        /// <param name="selectedFilter"></param>
        /// <param name="currentFolder"></param>
        /// <param name="fileName"></param>
        /// <param name="m_displayRestrictionsFormAction"></param>
        /// <param name="DoSave"></param>
        /// <returns></returns>
        private bool ValidateSaveResults(Filter selectedFilter, Folder currentFolder, string fileName, Action<System.Collections.ArrayList> m_displayRestrictionsFormAction, Action<SaveFileEventArgs> DoSave)
        {
            // Checks run in order (folder chosen, name not just the extension, no duplicate-name
            // restriction, save handler not restricting), and the first failure returns false so
            // the dialog stays open.
            string extension = selectedFilter == null ? null : selectedFilter.Extention;

            // Without a target folder an error box is shown and the save is refused.
            if (currentFolder == null)
            {
                DialogResult dialogResult = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(
                    Resource.selectEntitySaveErrorNoFolder,
                    Resource.selectEntitySaveErrorTitle,
                    ButtonConfiguration.Error);
                return false;
            }

            //just the extension, that's no good
            if (!StringUtils.IsNullOrEmpty(extension) && string.Compare(fileName, extension, true) == 0)
            {
                return false;
            }

            // The extension is appended before the duplicate lookup, so the server is queried with
            // the final file name.
            fileName = AddExtesionToFilename(selectedFilter, fileName);
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            // The duplicate-name check runs only when the server reports that file names must be
            // unique.
            if (RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
            {
                string[] fileNames = { fileName };
                // Queries the latest version paths for the single candidate name; the result is a
                // list of path lists.
                List<List<FileVersion.Path>> latestPathList = RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(fileNames);
                if (latestPathList.Count > 0)
                {
                    // Walks backwards so RemoveAt on an empty entry does not shift the indices
                    // still to be visited.
                    for (int i = latestPathList.Count - 1; i >= 0; i--)
                    {
                        bool valid = false;
                        List<FileVersion.Path> pathList = latestPathList[i];
                        if (pathList.Count > 0)
                        {
                            StringBuilder strBuilder = new StringBuilder();
                            strBuilder.Append(Resource.duplicateRestrictionReason);
                            strBuilder.Append(System.Environment.NewLine);
                            foreach (FileVersion.Path path in pathList)
                            {
                                // The target path is the folder's FullName, a '/' separator and
                                // the file name, such as "$/Designs/A.ipt".
                                string virtualPath = currentFolder.FullName + System.IO.Path.AltDirectorySeparatorChar.ToString() + fileName;

                                // A path equal to the target, ignoring case, is not a conflict, so
                                // saving over the same file passes; any other path with that name
                                // counts. Saving "A.ipt" to "$/X" while "$/Y/A.ipt" exists adds
                                // "$/Y/A.ipt" to the message.
                                if (string.Compare(path.VirtualPath, virtualPath, true) != 0)
                                {
                                    valid = true;
                                    strBuilder.Append(path.VirtualPath);
                                    strBuilder.Append(System.Environment.NewLine);
                                }
                            }
                            if (valid)
                            {
                                // One restriction per path list, keyed by its first path, with a
                                // message that lists every conflicting path after the reason text.
                                list.Add(new RestrictionReasonPair(pathList[0].VirtualPath, strBuilder.ToString()));
                            }
                        }
                        else
                        {
                            latestPathList.RemoveAt(i);
                        }
                    }
                }
            }
            // Any restriction blocks the save; the restrictions form is shown only if the caller
            // supplied an action, otherwise the dialog stays open silently.
            if (list.Count > 0)
            {
                if (m_displayRestrictionsFormAction != null)
                {
                    m_displayRestrictionsFormAction(list);
                }
                return false;
            }

            // The save handler receives the folder and final file name and can set Restricted to
            // keep the dialog open; with no handler the save is accepted.
            SaveFileEventArgs saveFileEventArgs = new SaveFileEventArgs(currentFolder, fileName);
            if (DoSave != null)
            {
                DoSave(saveFileEventArgs);
                if (saveFileEventArgs.Restricted)
                {
                    // do not finish dialog
                    return false;
                }
            }
            return true;
        }

        private SelectVaultEntityWrapper.Results _ShowDialog(SelectEntitySettings selectEntitySettings)
        {
            // Marks the start of dialog preparation in the performance log.
            PerformanceLoggingUtil.LogPerformanceMessage("SelectVaultEntityWrapper_PreShowDialog_Start");

            // CreateSidebar returns the interface type, so the result is cast to the concrete
            // sidebar to reach Cleanup afterwards.
            SelectFileDialogSideBarControl sideBarControl = (SelectFileDialogSideBarControl)(object)CreateSidebar(selectEntitySettings);

            selectEntitySettings.SetSidebarControl(sideBarControl);
            // Blocks until the dialog closes, using the current connection; a null result is
            // treated as a cancel.
            SelectEntityResults vdfResults = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.SelectEntity(ConnectionManager.Instance.Connection, selectEntitySettings);

            if (sideBarControl != null)
            {
                // Releases the shortcut model and disposes the saved-search provider once the
                // dialog is gone; the sidebar is built fresh for each dialog.
                sideBarControl.Cleanup();
            }

            Results results = new Results();
            results.Cancelled = vdfResults == null;

            if (vdfResults != null)
            {
                // Only FileIteration entities are converted into explorer files; folders or other
                // entities in the selection are dropped.
                foreach (IEntity entity in vdfResults.SelectedEntities)
                {
                    if (entity is FileIteration)
                    {
                        results.SelectedFiles.Add(VdfCurrencyConverterUtil.ConvertVdfFileToExplorerFile(entity as FileIteration));
                    }
                }


                // Save mode appends the extension the same way validation did, so the returned
                // name is the one that was checked.
                if (m_settings.DialogMode == Settings.Mode.Save)
                {
                    Filter selectedFilter = null;
                    if (vdfResults.CurrentFilter != null)
                        selectedFilter = _ConvertVdfFilterToExplorerFilter(vdfResults.CurrentFilter);

                    results.SelectedFileName = AddExtesionToFilename(selectedFilter, vdfResults.SelectionText);
                }
                else
                {
                    results.SelectedFileName = vdfResults.SelectionText;
                }
                results.Latest = vdfResults.IsLatest;
                // As in validation, a parent that is not a VaultFolder reaches the converter as
                // null.
                results.CurrentFolder = VdfCurrencyConverterUtil.ConvertVdfFolderToExplorerFolder(vdfResults.ParentEntity as VaultFolder);
            }

            return results;
        }

        /// <summary>
        /// Creates a sidebar and saved search mechanism.
        /// </summary>
        /// <param name="selectEntitySettings">settings of the dialog the sidebar belongs to</param>
        /// <returns></returns>
        [Browsable(false)]
        public ISelectEntityExtensionControl CreateSidebar(SelectEntitySettings selectEntitySettings)
        {
            Connection connection = ConnectionManager.Instance.Connection;
            // Search entities are initialized before any search folder entity is created below.
            SearchEntity.InitializeSearchEntities();

            Autodesk.Connectivity.WebServicesTools.WebServiceManager webServices = connection.WebServiceManager;

            SearchFolderMasterEntity parentSearchFolder = new SearchFolderMasterEntity(Resource.MySavedSearchDisplayName, SearchFolderMasterEntityImage.Default);

            VaultFolder rootFolder = connection.FolderManager.RootFolder;
            List<IEntity> topLevelEntities = null;

            if (selectEntitySettings.NavigationPathSettings != null && selectEntitySettings.NavigationPathSettings.TopLevelEntities != null)
            {
                // Copies the caller's top-level entities into a new list and writes the copy back,
                // so the additions below reach the dialog without altering the original
                // collection.
                topLevelEntities = new List<IEntity>(selectEntitySettings.NavigationPathSettings.TopLevelEntities);

                // Now set the Settings to the newly create List
                selectEntitySettings.NavigationPathSettings.TopLevelEntities = topLevelEntities;

                // The root is matched by EntityMasterId; when present, that entry becomes the root
                // handed to the sidebar instead of the connection's root instance.
                IEntity actual = topLevelEntities.FirstOrDefault((t) => t.EntityMasterId == rootFolder.EntityMasterId);

                if (actual == null)
                {
                    topLevelEntities.Add(rootFolder);
                }
                else
                {
                    rootFolder = actual as VaultFolder;
                }
            }
            else
            {
                topLevelEntities = new List<IEntity>();
                topLevelEntities.Add(rootFolder);

                VaultNavigationPathSettings navSettings = new VaultNavigationPathSettings();
                navSettings.TopLevelEntities = topLevelEntities;
                selectEntitySettings.NavigationPathSettings = navSettings;
            }

            // The saved-search parent is appended last in both branches, so it follows the root
            // and any caller entries.
            topLevelEntities.Add(parentSearchFolder);

            SelectFileDialogSideBarControl sidebarControl = new SelectFileDialogSideBarControl(selectEntitySettings.PersistenceKey, parentSearchFolder, rootFolder);
            selectEntitySettings.OptionsExtensibility.GetContextMenu += sidebarControl.ShortCutControlModel.vaultBrowserGrid_ShowContextMenu;
            selectEntitySettings.SetSidebarControl(sidebarControl);

            return sidebarControl;
        }
        /// <summary>
        /// Filled by _ConvertFilterStringsToVdf and keyed by the VDF filter objects created there;
        /// entries persist across SelectVaultFiles calls on the same wrapper.
        /// </summary>
        Dictionary<SelectEntitySettings.EntityFilter, Filter> m_mapVdfFilterToExplorerFilter
            = new Dictionary<SelectEntitySettings.EntityFilter, Filter>();

        private List<SelectEntitySettings.EntityFilter> _ConvertFilterStringsToVdf(List<Filter> filterList)
        {
            List<SelectEntitySettings.EntityFilter> vdfFilterList = new List<SelectEntitySettings.EntityFilter>();

            foreach (Filter filter in filterList)
            {
                // Each explorer filter becomes a regular-expression filter built from its
                // Expression, applied to the FILE entity class.
                SelectEntitySettings.EntityRegularExpressionFilter vdfExp = new SelectEntitySettings.EntityRegularExpressionFilter(filter.Name, filter.Expression, "FILE");
                vdfFilterList.Add(vdfExp);
                // Indexer assignment overwrites an existing key instead of throwing.
                m_mapVdfFilterToExplorerFilter[vdfExp] = filter;
            }
            return vdfFilterList;
        }

        private Filter _ConvertVdfFilterToExplorerFilter(SelectEntitySettings.EntityFilter filter)
        {
            // A filter absent from the map returns null.
            if (m_mapVdfFilterToExplorerFilter.ContainsKey(filter))
            {
                return m_mapVdfFilterToExplorerFilter[filter];
            }

            return null;
        }

        private SelectEntitySettings _ConvertExplorerSettingsToVdfSettings(Settings settings)
        {
            SelectEntitySettings selectEntitySettings = new SelectEntitySettings();

            // A null or empty key leaves the VDF default persistence key in place.
            if (!String.IsNullOrEmpty(settings.PersistenceKey))
            {
                selectEntitySettings.PersistenceKey = settings.PersistenceKey;
            }

            if (settings.Title != null)
            {
                selectEntitySettings.DialogCaption = settings.Title;
            }

            // An explicit filter list takes precedence over UseDefaultFilters; the default list is
            // written back into the caller's Settings object.
            if (settings.FilterList != null && settings.FilterList.Count > 0)
            {
                selectEntitySettings.ConfigureFilters(null, _ConvertFilterStringsToVdf(settings.FilterList));

            }
            else if (settings.UseDefaultFilters)
            {
                settings.FilterList = new List<Filter>();
                settings.FilterList.Add(new Filter(Resource.attachAllText, Resource.attachAllFilter));
                settings.FilterList.Add(new Filter(Resource.attachDrawingText, Resource.attachDrawingFilter));
                settings.FilterList.Add(new Filter(Resource.attachInventorText, Resource.attachInventorFilter));

                selectEntitySettings.ConfigureFilters(null, _ConvertFilterStringsToVdf(settings.FilterList));
            }

            if (settings.CurrentFolder != null)
            {
                selectEntitySettings.InitialBrowseLocation = VdfCurrencyConverterUtil.ConvertExplorerFolderToVdfFolder(settings.CurrentFolder);
            }

            // The current file is hidden from the browser list so a save dialog does not show the
            // file being saved.
            if (settings.CurrentFile != null)
            {
                List<IEntity> hideEntities = new List<IEntity>();
                hideEntities.Add(VdfCurrencyConverterUtil.ConvertExplorerFileToVdfFile(settings.CurrentFile));
                selectEntitySettings.EntitiesToHide = hideEntities;
            }

            if (settings.HelpContext != null)
            {
                selectEntitySettings.HelpContext = settings.HelpContext;
            }

            // Passes the revision flags straight through; the latest and released values are used
            // only together with ShowRevisions.
            selectEntitySettings.ConfigureRevisions(settings.ShowRevisions, settings.ShowLatestRevision, settings.ShowReleaseBiased);

            selectEntitySettings.MultipleSelect = settings.Multiselect;
            // Search requests from the dialog are routed to DoSearchHandler on this wrapper.
            selectEntitySettings.OptionsExtensibility.DoSearch = DoSearchHandler;

            // A custom validator replaces the default entirely, so the save-mode checks and
            // SaveHandler run only if that validator invokes them.
            if (settings.ValidateHandler != null)
            {
                selectEntitySettings.OptionsExtensibility.Validate = settings.ValidateHandler;
            }
            else
            {
                // Use the default if not set.
                selectEntitySettings.OptionsExtensibility.Validate = ValidateHandler;
            }

            // Folder creation is offered only in save mode.
            if (settings.DialogMode == Settings.Mode.Save)
            {
                selectEntitySettings.OptionsExtensibility.CreateFolder = CreateFolderHandler;
            }
            selectEntitySettings.ConfigureActionButtons(settings.DialogMode == Settings.Mode.Save ? Resource.browseVaultVdfWrapperSaveButtonText : Resource.browseVaultVdfWrapperOpenButtonText);
            // Open requires an actionable FILE entity to enable the button; Save only needs
            // non-empty text in the name box.
            selectEntitySettings.ActionButtonEnablementRule = settings.DialogMode == Settings.Mode.Open ?
                SelectEntitySettings.ActionButtonEnablementRules.EnableOnActionableEntity :
                SelectEntitySettings.ActionButtonEnablementRules.EnableOnNonEmptyText;
            selectEntitySettings.ActionButtonNavigatesContainers = settings.DialogMode == Settings.Mode.Open;
            selectEntitySettings.ActionableEntityClassIds.Add("FILE");
            // CanNavigate false turns on navigation restriction.
            selectEntitySettings.RestrictNavigation = !settings.CanNavigate;
            selectEntitySettings.InitialSelectionText = settings.InitialText;
            selectEntitySettings.ClearTextBoxOnNonActionableEntity = settings.DialogMode == Settings.Mode.Save;

            // The parent window handle is passed so the dialog is owned by the caller's window.
            if (settings.Parent != null)
            {
                selectEntitySettings.OptionsWindow.SetParent(Autodesk.DataManagement.Client.Framework.Forms.Settings.WindowSettings.ParentType.Window, settings.Parent.Handle);
            }

            return selectEntitySettings;
        }

        /// <summary>
        /// SelectFileDialogSideBarControl
        /// </summary>
        private class SelectFileDialogSideBarControl : ISelectEntityExtensionControl
        {
            System.Windows.Forms.Control _userControl;
            SelectEntityExtensionViewModel _selectFileViewModel;
            BrowseVaultNavigationModel _navigationModel;
            /// <summary>
            /// Preference name combined with the persistence key to store the sidebar dropdown
            /// choice.
            /// </summary>
            const string SIDEBAR_DROPDOWN_PREF = "SidebarDropDown";
            SavedSearchProvider _searchProvider;
            SearchFolderMasterEntity _parentSearchFolder;
            SearchControlModel _searchControlModel;
            VaultFolder _rootFolder;
            string _persistenceKey;

            /// <summary>
            /// Registers the search entity providers once per application domain, before the first
            /// sidebar is constructed.
            /// </summary>
            static SelectFileDialogSideBarControl()
            {
                Autodesk.DataManagement.Client.Framework.Vault.Library.EntityOperationRegistration.AddProvider(new SearchEntityProvider());
                Autodesk.DataManagement.Client.Framework.Vault.Library.EntityOperationRegistration.AddProvider(new SearchMasterEntityProvider());
            }

            public SelectFileDialogSideBarControl(string persistenceKey, SearchFolderMasterEntity parentSearchFolder, VaultFolder rootFolder)
            {
                _persistenceKey = persistenceKey;
                _parentSearchFolder = parentSearchFolder;
                _rootFolder = rootFolder;

                ObservableCollection<SelectDialogButtonOption> sideBarActionButtonOptions = new ObservableCollection<SelectDialogButtonOption>();

                _searchProvider = new SavedSearchProvider();
                // Each completed saved search adds a child folder under the saved-search parent.
                _searchProvider.SearchCompleted += searchProvider_SearchCompleted;

                SavedSearchesViewModel savedSearchViewModel = new SavedSearchesViewModel(_searchProvider);
                ShortcutControlViewModel shortcutControlViewModel = new ShortcutControlViewModel();
                ShortCutControlModel = new ShortcutControlModel(shortcutControlViewModel);

                // Must run before the sidebar view model is built, because that model takes
                // _searchControlModel.SearchViewModel.
                CreateSearchControlModel();

                SelectDialogSideBarControlViewModel sidebarVM = new SelectDialogSideBarControlViewModel(savedSearchViewModel, sideBarActionButtonOptions, _searchControlModel.SearchViewModel, shortcutControlViewModel);
                // Restores the stored dropdown item, falling back to 0 when no preference exists.
                SelectDialogSideBarControlViewModel.DropDownItems dropDownItem = (SelectDialogSideBarControlViewModel.DropDownItems)Preferences.Get(_persistenceKey, SIDEBAR_DROPDOWN_PREF, 0);

                sidebarVM.shortcutInitialized += new SelectDialogSideBarControlViewModel.ShortcutInitialized(ShortCutControlModel.InitContent);
                sidebarVM.SelectedDropDownItem = dropDownItem;

                // Later dropdown changes are written back to preferences under the same key.
                sidebarVM.dropDownItemChanged += new SelectDialogSideBarControlViewModel.DropDownItemChanged(sidebarVM_dropDownItemChanged);
                _userControl = new SelectDialogSidebarControl
                {
                    CustomDataContext = sidebarVM
                };
            }

            /// <summary>
            /// Called by _ShowDialog after the dialog returns; the search provider is not usable
            /// afterwards.
            /// </summary>
            public void Cleanup()
            {
                ShortCutControlModel.Cleanup();
                _searchProvider.Dispose();
            }

            public ShortcutControlModel ShortCutControlModel { get; private set; }

            /// <summary>
            /// Wrapper around VDF preferences services
            /// </summary>
            IApplicationPreferencesService Preferences
            {
                get
                {
                    // Reads the VDF application-wide preferences service on each access.
                    return Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences;
                }
            }

            private void CreateSearchControlModel()
            {
                // The basic search has its own results parent, separate from the saved-search
                // parent that CreateSidebar placed among the top-level entities.
                Folder explorerRoot = ClientShared.Doc.Request.Util.CSDConverter.ToCSDFolder(_rootFolder);
                ISearchService searchService = new SearchService(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
                SearchFolderMasterEntity parentSearchFolder = new SearchFolderMasterEntity(Resource.BasicSearchResults, SearchFolderMasterEntityImage.Default);
                _searchControlModel = new SearchControlModel(explorerRoot, searchService, parentSearchFolder);
            }

            private void sidebarVM_dropDownItemChanged(SelectDialogSideBarControlViewModel.DropDownItems changedItem)
            {
                Preferences.Set(_persistenceKey, SIDEBAR_DROPDOWN_PREF, (int)changedItem);
            }

            /// <summary>
            /// Creates a search folder named after the completed search and holding its results,
            /// and opens it when a navigation model is attached and accepts it.
            /// </summary>
            private void searchProvider_SearchCompleted(object sender, EventArgs e)
            {
                IEnumerable<IEntity> results = _searchProvider.SearchedEntities;
                SearchFolderEntity searchFolder = new SearchFolderEntity(_parentSearchFolder, _searchProvider.SearchObject.DisplayName);
                searchFolder.SearchedEntities = _searchProvider.SearchedEntities;
                _parentSearchFolder.AddChildSearchFolder(searchFolder);

                if (_navigationModel != null && _navigationModel.CanNavigate(searchFolder))
                    _navigationModel.Navigate(searchFolder);
            }

            public Control ExtensionControl
            {
                get { return _userControl; }
            }

            public SelectEntityExtensionViewModel SelectEntityViewModel
            {
                // Detaches the handlers from the previous view model before attaching to the new
                // one, so events are not handled twice. A null value only detaches and keeps the
                // earlier navigation model.
                set
                {
                    if (_selectFileViewModel != null)
                    {
                        _selectFileViewModel.DialogClosing -= OnDialogClosed;
                        _selectFileViewModel.MoreContentRequested -= OnMoreContentRequested;
                        _selectFileViewModel.ServerSortChanged -= OnServerSortChanged;
                        _selectFileViewModel.ServerFilterConditionChanged -= OnServerFilterConditionChanged;
                    }

                    if (value != null)
                    {
                        _selectFileViewModel = value;
                        _selectFileViewModel.DialogClosing += OnDialogClosed;
                        _selectFileViewModel.MoreContentRequested += OnMoreContentRequested;
                        _selectFileViewModel.ServerSortChanged += OnServerSortChanged;
                        _selectFileViewModel.ServerFilterConditionChanged += OnServerFilterConditionChanged;

                        _navigationModel = value.NavigationModel; // of type BrowseVaultNavigationModel
                    }

                    // Shares the dialog's navigation model with the search and shortcut models so
                    // their items open in the main browser.
                    _searchControlModel.BrowseNavigationModel = _navigationModel;

                    ShortCutControlModel.BrowseNavigationModel = _navigationModel;
                }
            }

            /// <summary>
            /// Paging requests from the dialog load the next batch of basic search results.
            /// </summary>
            private void OnMoreContentRequested(object sender, EventArgs e)
            {
                _searchControlModel.LoadMoreContent();
            }

            /// <summary>
            /// Server-side sort changes are forwarded to the search control model so results are
            /// fetched again in the new order.
            /// </summary>
            private void OnServerSortChanged(object sender, ServerSortDataArgs e)
            {
                _searchControlModel.ServerSortChanged(e.SortData);
            }

            /// <summary>
            /// Server-side filter changes are forwarded to the search control model in the same
            /// way.
            /// </summary>
            private void OnServerFilterConditionChanged(object sender, ServerFilterConditionArgs e)
            {
                _searchControlModel.ServerFilterConditionChanged(e.EntityFilter);
            }

            /// <summary>
            /// Saves recent search preferences on dialog closing, only when the search model
            /// provides that delegate.
            /// </summary>
            private void OnDialogClosed(object sender, EventArgs e)
            {
                if (_searchControlModel != null && _searchControlModel.SaveRecentSearchPreferences != null)
                {
                    _searchControlModel.SaveRecentSearchPreferences();
                }
            }

        }
    }
}
