/*
 * Shows deleted folders and files from the server in an explorer grid view. Activating the control
 * with a TrashBin object does the setup: it builds a TrashBinProvider, resets the shared folder
 * view data, applies the saved layout and populates the grid. LoadPage returns every trashed
 * folder and file as wrapper objects in a single page. The provider and the grid driver both hand
 * each wrapper's Proxy to the shared property machinery. The provider then adds DeletedBy and
 * DateDeleted values taken from the server state. The driver sets the docked property grid
 * read-only, and deactivation sets it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using DevPropertyDefinition = Connectivity.Request.Foundation.Currency.PropertyDefinition;
using WebServiceFolder = Autodesk.Connectivity.WebServices.Folder;
using WebServiceFile = Autodesk.Connectivity.WebServices.File;

namespace Connectivity.Explorer.Document
{
    public class TrashBinMasterControl : FolderViewControl
    {
        /// <summary>
        /// The constructor registers the context menu under this key and
        /// TrashBinGridDriver.GetContextMenu looks it up by the same key, so both must keep using
        /// this constant.
        /// </summary>
        private const string ContextMenuID = "TrashBinContextMenu";
        /// <summary>
        /// Category and key of the stored layout preference that ExplorerControl_Activate reads,
        /// with ELayouts.Icon as the default.
        /// </summary>
        private const string TrashBinViewPreferenceCategory = "TrashBinView";
        private const string TrashBinViewLayoutPreference = "Layout";
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One static folder shared by every instance, with Id -1 and empty path names. Each
        /// activation wraps it in a new DocFolder and makes it the view's current folder object.
        /// </summary>
        private readonly static Folder TrashBinFolder =
            new Folder(new WebServiceFolder()
            {
                  Id = -1
                , Name = "TrashBin"
                , FullName = String.Empty
                , FullUncName = String.Empty
            });

        /// <summary>
        /// Grid driver for the trash bin grid: it swaps wrappers for their proxies before filling
        /// the property grid and picks the trash bin context menu.
        /// </summary>
        public class TrashBinGridDriver : GridDriver
        {
            public TrashBinGridDriver(GridControl gridControl, string contextName) : base(gridControl, contextName) {}

            protected override void OnUpdateDockedPropertiesGrid(VerticalGridManager.ReasonForUpdate reasonForUpdate)
            {
                // The service lookup can return null, in which case the property grid is left
                // untouched.
                VerticalGridManager verticalGrid = CommonApp.Instance.Services.Get<VerticalGridManager>();

                // We can't proceed if we don't have a valid verticalGrid.
                if (m_updateDockedPropertiesGrid && verticalGrid != null)
                {
                    IList<IExplorerObject> dualSelectionSet;
                    GetSelectedObjects(out dualSelectionSet);

                    var selectionProxySelectionSet = new List<object>();

                    foreach (var trashBinObject in dualSelectionSet)
                    {
                        // The cast assumes every selected grid object is a TrashBinObject; any
                        // other type throws InvalidCastException here.
                        var obj = (TrashBinObject)trashBinObject;
                        // The property grid gets the wrapped FileExplorerObject or DocFolder
                        // rather than the wrapper, so it shows that object's ordinary properties.
                        selectionProxySelectionSet.Add(obj.Proxy);
                    }

                    verticalGrid.LoadSelections(this, selectionProxySelectionSet, reasonForUpdate);
                    // Set after every load; ExplorerControl_Deactivate sets it back to false when
                    // the view is left.
                    verticalGrid.IsReadOnly = true;
                }
            }

            protected override ExplorerContextMenu GetContextMenu(int rowHandle, GridColumn column, IExplorerObject explorerObject)
            {
                if (explorerObject == null)
                {
                    return null;
                }

                // Looks up configurations for the object's runtime type under ContextMenuID. Only
                // the first match is used; an empty or null result means no menu.
                var menus = CommonApp.Instance.ContextManager.GetConfiguration<ExplorerContextMenu>(explorerObject.GetType(), ContextMenuID, false);
                if (menus != null && menus.Count > 0)
                {
                    return menus[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Property provider whose inner providers are those of FileExplorerObject and DocFolder,
        /// plus two extra columns built from deletion data.
        /// </summary>
        public class TrashBinProvider : MultiPropertyProvider
        {
            public const string PropertyDeletedBy = "DeletedBy";
            public const string PropertyDateDeleted = "DateDeleted";

            private List<DevPropertyDefinition> m_properties = new List<DevPropertyDefinition>();

            public TrashBinProvider(Type type) : base(type)
            {
                Initialize();

                // Drops whatever providers the base constructor set up, so only the file and
                // folder providers below feed the columns.
                Providers.Clear();
                AddPropertyProvider(typeof(FileExplorerObject));
                AddPropertyProvider(typeof(DocFolder));
            }

            private void AddPropertyProvider(Type entityType)
            {
                // Adds nothing when the cached provider or its SearchProvider is null, or when the
                // provider's ObjectType is plain IExplorerObject. Otherwise it adds the result of
                // GetProviderCopy, or the cached provider when that call returns null.
                PropertyProvider defaultProvider = ExplorerApp.PropertyManager.GetProviderCache(entityType);

                if (defaultProvider?.SearchProvider == null)
                {
                    return;
                }

                if (defaultProvider.ObjectType.Equals(typeof(IExplorerObject)))
                {
                    return;
                }

                PropertyProvider providerCopy = ExplorerApp.PropertyManager.GetProviderCopy(defaultProvider.ObjectType);

                Providers.Add(providerCopy ?? defaultProvider);
            }

            public override PropertyDefinitionDictionary Definitions
            {
                get
                {
                    return base.Definitions;
                }

                set
                {
                    base.Definitions = value;
                }
            }

            /// <summary>
            /// Builds the two extra definitions, both with id 0 and a null second argument. Their
            /// names equal the constants that GetPropertyValues and TrashBinGridState use as keys,
            /// so the three places must stay in step.
            /// </summary>
            private void Initialize()
            {
                var propDef = new DevPropertyDefinition(0
                    , null
                    , PropertyDeletedBy
                    , Resource.TrashBinColumn_DeletedBy
                    , DevPropertyDefinition.EDataType.String
                );
                m_properties.Add(propDef);

                propDef = new DevPropertyDefinition(0
                    , null
                    , PropertyDateDeleted
                    , Resource.TrashBinColumn_DateDeleted
                    , DevPropertyDefinition.EDataType.DateTime
                );
                m_properties.Add(propDef);
            }

            public override void GetPropertyValues(System.ComponentModel.BackgroundWorker worker, PropertyProvider.PropertyRetrievalArguments args)
            {
                // The values are computed in one synchronous call and reported once at 100
                // percent, as a single batch rather than in steps.
                var incResults = new PropertyProvider.PropertyRetrievalIncrementalResults(
                    GetPropertyValues(args),
                    args.Definitions);
                worker.ReportProgress(100, incResults);
            }

            /// <summary>
            /// Works in three steps. It queries the base with the proxies, copies each proxy's
            /// values back onto its wrapper, then sets the two deletion values. For example,
            /// wrappers [F, D] give proxies [F', D']. The base returns values keyed by F' and D',
            /// and these are stored under F and D.
            /// </summary>
            public override PropertyProvider.PropertyRetrievalValues GetPropertyValues(PropertyProvider.PropertyRetrievalArguments args)
            {
                List<IExplorerObject> proxies = new List<IExplorerObject>(
                    args.RetrievalObjects
                        .OfType<TrashBinObject>()
                        .Select(t => t.Proxy));
                
                // The original Definitions are passed on unchanged, so the base sees the two extra
                // names as well as the standard ones.
                var retVals = base.GetPropertyValues(new PropertyProvider.PropertyRetrievalArguments(proxies, args.Definitions));

                var ret = new PropertyProvider.PropertyRetrievalValues();

                // Each element is cast to TrashBinObject, so the result is keyed by the wrappers
                // the grid holds rather than by the proxies.
                foreach (TrashBinObject nativeExplorerObject in args.RetrievalObjects)
                {
                    ret.SetObjectsValues(nativeExplorerObject, retVals.GetObjectsValues(nativeExplorerObject.Proxy));
                }

                // Deletion user and date come from the ServerState of the file or folder. An
                // object that is neither a TrashBinFile nor a TrashBinFolder gets no value for
                // these two columns.
                foreach (IExplorerObject explorerObject in args.RetrievalObjects)
                {
                    TrashBinFile trashBinFile = explorerObject as TrashBinFile;
                    if (trashBinFile != null)
                    {
                        WebServiceFile file = trashBinFile.File.ServerState;
                        ret.SetValue(explorerObject, PropertyDeletedBy, file.DeleteUserName);
                        ret.SetValue(explorerObject, PropertyDateDeleted, file.DeleteDate);
                    }
                    else
                    {
                        TrashBinFolder trashBinFolder = explorerObject as TrashBinFolder;
                        if (trashBinFolder != null)
                        {
                            WebServiceFolder folder = trashBinFolder.Folder.ServerState;
                            ret.SetValue(explorerObject, PropertyDeletedBy, folder.DeleteUserName);
                            ret.SetValue(explorerObject, PropertyDateDeleted, folder.DeleteDate);
                        }
                    }
                }
                return ret;
            }

            public override Type GetPersistentGridStateType(string context)
            {
                // Every context uses TrashBinGridState for its saved grid state.
                return typeof(TrashBinGridState);
            }

            /// <summary>
            /// Puts the two extra definitions first, then appends every definition loaded by the
            /// base. That order is the order of the dictionary's values.
            /// </summary>
            public override PropertyDefinitionDictionary LoadDefinitions()
            {
                // init custom cols
                var propDefDictionary = new PropertyDefinitionDictionary();
                for (int i = 0; i < m_properties.Count; ++i)
                {
                    propDefDictionary.Add(m_properties[i]);
                }
                var allProps = base.LoadDefinitions();
                foreach (DevPropertyDefinition propDef in allProps.Values)
                {
                    propDefDictionary.Add(propDef);
                }
                return propDefDictionary;
            }

            /// <summary>
            /// Empty override, so no per-cell appearance is applied here.
            /// </summary>
            public override void ModifyCellStyle(
                IExplorerObject explorerObject,
                DevPropertyDefinition propDef,
                Object cellValue,
                DevExpress.Utils.AppearanceObject appearance)
            {
            }
        }

        /// <summary>
        /// Grid state that fixes column settings and gives the default column set and order for the
        /// trash bin grid.
        /// </summary>
        public class TrashBinGridState : BaseGridState
        {
            /// <summary>
            /// Each of the five columns follows one pattern: reuse the existing ColumnSetupInfo
            /// entry or add a new one, then assign its settings. Settings assigned here replace
            /// stored values on every attach, while fields not assigned keep what was stored.
            /// </summary>
            public override void OnGridAttached(ICustomizer customizer)
            {
                base.OnGridAttached(customizer);

                GridState.ColumnMetaData metaData = null;
                if (!ColumnSetupInfo.ContainsKey("EntityIcon"))
                {
                    metaData = new GridState.ColumnMetaData();
                    ColumnSetupInfo.Add("EntityIcon", metaData);
                }
                else
                {
                    metaData = ColumnSetupInfo["EntityIcon"] as GridState.ColumnMetaData;
                }

                // The icon column is fixed at 20 wide with no caption, and can't be grouped,
                // filtered, moved or edited.
                metaData.FixedWidth = 20;
                metaData.Caption = null;
                metaData.CanBeGrouped = false;
                metaData.CanBeFiltered = false;
                metaData.HeaderImageInfo = FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Connectivity_Image);
                metaData.ExplorerImageList = new ExplorerImageList();
                metaData.Editable = false;
                metaData.CanBeMoved = false;

                GridState.ColumnMetaData metadataName = null;
                if (!ColumnSetupInfo.ContainsKey("Name"))
                {
                    metadataName = new GridState.ColumnMetaData();
                    ColumnSetupInfo.Add("Name", metadataName);
                }
                else
                {
                    metadataName = ColumnSetupInfo["Name"] as GridState.ColumnMetaData;
                }
                // Only the Name column's width, editability and movability are set; the other
                // columns get just an initial width.
                metadataName.InitialWidth = 120;
                metadataName.Editable = false;
                metadataName.CanBeMoved = true;

                GridState.ColumnMetaData metaDataFolder = null;
                if (!ColumnSetupInfo.ContainsKey("FolderPath"))
                {
                    metaDataFolder = new GridState.ColumnMetaData();
                    ColumnSetupInfo.Add("FolderPath", metaDataFolder);
                }
                else
                {
                    metaDataFolder = ColumnSetupInfo["FolderPath"] as GridState.ColumnMetaData;
                }
                // FolderPath starts at 140, DeletedBy at 100 and DateDeleted at 60.
                metaDataFolder.InitialWidth = 140;

                GridState.ColumnMetaData metaDataDeletedBy = null;
                if (!ColumnSetupInfo.ContainsKey(TrashBinProvider.PropertyDeletedBy))
                {
                    metaDataDeletedBy = new GridState.ColumnMetaData();
                    ColumnSetupInfo.Add(TrashBinProvider.PropertyDeletedBy, metaDataDeletedBy);
                }
                else
                {
                    metaDataDeletedBy = ColumnSetupInfo[TrashBinProvider.PropertyDeletedBy] as GridState.ColumnMetaData;
                }
                metaDataDeletedBy.InitialWidth = 100;

                GridState.ColumnMetaData metaDataDateDeleted = null;
                if (!ColumnSetupInfo.ContainsKey(TrashBinProvider.PropertyDateDeleted))
                {
                    metaDataDateDeleted = new GridState.ColumnMetaData();
                    ColumnSetupInfo.Add(TrashBinProvider.PropertyDateDeleted, metaDataDateDeleted);
                }
                else
                {
                    metaDataDateDeleted = ColumnSetupInfo[TrashBinProvider.PropertyDateDeleted] as GridState.ColumnMetaData;
                }
               metaDataDateDeleted.InitialWidth = 60;
            }

            /// <summary>
            /// After the base reset, the column list is rebuilt from scratch, so the default view
            /// is exactly these five columns in this order, with automatic resizing.
            /// </summary>
            public override void Reset()
            {
                base.Reset();
                AutoColumnResize = true;
                Columns.Clear();
                Columns.Add("EntityIcon");
                Columns.Add("Name");
                Columns.Add("FolderPath");
                Columns.Add(TrashBinProvider.PropertyDeletedBy);
                Columns.Add(TrashBinProvider.PropertyDateDeleted);
            }
        }

        public TrashBinMasterControl()
        {
            InitializeComponent();

            // Automatic column creation is turned off, so the grid's columns come from the grid
            // state rather than from the data's fields.
            m_gridViewFiles.OptionsBehavior.AutoPopulateColumns = false;

            // A managed way to load the ability to Add selections via the control.
            var appCommand = ExplorerApp.Application.CommandConfiguration;
            // The menu is built from the application's command configuration and registered for
            // IExplorerObject under ContextMenuID, which is where the grid driver looks it up.
            ExplorerContextMenu contextMenu = CommandManager.CreateContextMenu(this, appCommand, ContextMenuID);
            CommonApp.Instance.ContextManager.CreateConfiguration(typeof(IExplorerObject), ContextMenuID, contextMenu);
        }

        protected override bool CanDragAndDrop()
        {
            // Dragging and dropping is turned off for this view.
            return false;
        }
        protected override GridDriver CreateGridDriver()
        {
            // The driver's context name is the same string that GetServiceName returns.
            return new TrashBinGridDriver(m_gridControlFileList, "TrashBin Grid");
        }

        protected override string GetServiceName()
        {
            return "TrashBin Grid";
        }
        protected override MultiPropertyProvider CreatePropertyProvider()
        {
            // typeof(IExplorerObject) is passed as the provider's type; the constructor then
            // replaces the inner providers with the file and folder ones.
            return new TrashBinProvider(typeof(IExplorerObject));
        }
        protected override Type GetGridStateType()
        {
            return typeof(TrashBinGridState);
        }
        protected override void OnInitQuickFindManager()
        {
            // No quick find for Trash Bin
        }

        protected override LocationContext GetLocationContext()
        {
            return new LocationContext(TrashBinType.TrashBinNode);
        }

        protected override void SetupCustomizer()
        {
            BaseDevExpressCustomizer customizer = this.m_gridDriver.Customizer;
            // Sets the grid's default capabilities to the flags combined here.
            customizer.DefaultCapabilities = Capability.Copy |
                                             Capability.PropertiesGrid |
                                             Capability.Pages |
                                             Capability.ExportExcel |
                                             Capability.ColumnHeader |
                                             Capability.ColumnChooser |
                                             Capability.ColumnFilter |
                                             Capability.Load; //1771 // all those, without capability.OpenInPlace | Selection.MultiSelect | Capability.OpenToEdit | Capability.OpenWithApp
        }

        #region Overrides for the FolderViewControl
        /// <summary>
        /// Ignores the page context and returns the whole trash bin at once. Trashed folders come
        /// first and trashed files after them, with a null bookmark and a total equal to the row
        /// count. For example, 3 folders and 5 files give 8 rows and a total of 8; rows 0 to 2 are
        /// the folders.
        /// </summary>
        public override IList<IExplorerObject> LoadPage(
            GridPageController.PageContext context,
            out string resultBookmark, out int totalRowCount,
            out IndexingStatus indexingStatus,
            out int numRestrictedObjects)
        {
            IList<IExplorerObject> results = new List<IExplorerObject>();
            indexingStatus = IndexingStatus.All;
            numRestrictedObjects = 0;
            resultBookmark = null;
            totalRowCount = 0;
            // If there is no folder view data, or the trash bin isn't available to the user, the
            // result is an empty page with zero counts.
            if (m_folderViewData == null || !TrashBinType.IsAvailableForUser())
            {
                return results; // controlling will no longer exist to handle this
            }

            // True only when the hidden-files setting equals Attributes.Visible; it is passed as
            // the second argument of the trashed-files request.
            bool hideHiddenFiles = HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Visible;

            List<Folder> foldersTrashed = RequestWrapper.GetTrashedFoldersRequestWrapper(true);
            foreach (Folder folder in foldersTrashed)
            {
                results.Add(new TrashBinFolder(new DocFolder(folder)));
            }

            List<Connectivity.Services.Document.File> filesTrashed = RequestWrapper.GetTrashedFilesRequestWrapper(true, hideHiddenFiles);
            foreach (Connectivity.Services.Document.File file in filesTrashed)
            {
                results.Add(new TrashBinFile(new FileExplorerObject(file)));
            }

            totalRowCount = results.Count;

            resultBookmark = null;

            // Load the Files.
            if (m_folderViewData != null)
            {
                // Only the trashed files and their FileVersion are registered in the folder view
                // data; trashed folders are not added.
                foreach (IExplorerObject explorerObject in results)
                {
                    TrashBinFile trashFile = explorerObject as TrashBinFile;
                    if (trashFile != null)
                    {
                        m_folderViewData.AddFile(trashFile.File);
                        m_folderViewData.AddLatestFileVersion(trashFile.File.FileVersion);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Runs only when the activator is a TrashBin; any other activator is ignored.
        /// </summary>
        protected override void ExplorerControl_Activate(IExplorerObject activator)
        {
            TrashBin activatorTrashBin = activator as TrashBin;
            if (activatorTrashBin == null)
            {
                return;
            }

            AnyObjectType anyObjectType = new AnyObjectType(true /*all properties*/);
            // A new provider is built on every activation and given TrashBinGridState before its
            // providers are loaded.
            m_propertyProvider = CreatePropertyProvider();
            m_propertyProvider.GridStateType = GetGridStateType();
            anyObjectType.MultiPropertyProvider = m_propertyProvider;
            anyObjectType.LoadProviders(false);

            CachedPropertyList.Refresh();

            // Cleared before the placeholder folder is set, so file records from an earlier
            // activation are gone before Populate refills them through LoadPage.
            m_folderViewData.Clear();
            m_folderViewData.ExplorerFolderObject = new DocFolder(TrashBinFolder);

            IExplorerTreenode dragDropObject = m_folderViewData.ExplorerFolderObject;
            m_gridDriver.EnableDragDrop(dragDropObject, null);

            // The stored preference is an int that is cast to ELayouts; the Icon layout is used
            // when nothing is stored.
            ELayouts iLayout = (ELayouts)ApplicationPreferences.Get(TrashBinViewPreferenceCategory, TrashBinViewLayoutPreference, (int)ELayouts.Icon);
            m_gridDriver.Customizer.CurrentLayout = iLayout;
            m_gridViewFiles.TopRowIndex = 0;

            // Populate runs between LockSelection and UnlockSelection, with the activator added to
            // the selection set beforehand.
            m_gridDriver.LockSelection();

            m_fileSelectionSet.Add(activator, false);

            // The status bar manager is created on the first activation only and activated again
            // on each later one.
            if (m_objectCountStatusManager == null)
            {
                m_objectCountStatusManager = new ObjectCountStatusBarManager(
                  ExplorerApp.Application.ExplorerForm.ExplorerStatusBar, m_gridDriver, m_pagerController);
                m_objectCountStatusManager.ObjectTypeName = Resource.GenericObjectTypeForStatusBar;
            }
            m_objectCountStatusManager.Activate();

            Populate(true);

            m_gridDriver.UnlockSelection();

            // These handlers are attached after the grid has been populated.
            ExplorerApp.Application.DataChange += OnDataChange;
            ExplorerApp.Application.ExplorerForm.ViewStyleChanged += OnViewStyleChanged;
            m_gridDriver.Customizer.ServerFilterChanged += OnServerFilterChanged;
        }
        /// <summary>
        /// After the base deactivation, the read-only flag set by TrashBinGridDriver is cleared.
        /// Nothing happens if no VerticalGridManager service is registered.
        /// </summary>
        protected override void ExplorerControl_Deactivate()
        {
            base.ExplorerControl_Deactivate();

            VerticalGridManager localGrid = CommonApp.Instance.Services.Get<VerticalGridManager>();
            if (localGrid == null)
            {
                return;
            }
            localGrid.IsReadOnly = false;    //By doing this, we release the flag such that it will never effect the world.
        }

        protected override void RefreshCurrentWorkingFolder(Object sender, EventArgs e)
        {
            if (m_titleBar != null)
            {
                // The title bar always shows the trash bin node's image and name. The label shows
                // the name only when ShowWorkingFolderInTitleBar is on, and is blank otherwise.
                m_titleBar.ImageFunc = () => TrashBinType.TrashBinNode.GetImage().Image;
                m_titleBar.Title = TrashBinType.TrashBinNode.DisplayName;

                if (ShowWorkingFolderInTitleBar.Setting)
                {
                    m_labelControl.Text = TrashBinType.TrashBinNode.DisplayName;
                }
                else
                {
                    m_labelControl.Text = String.Empty;
                }
            }
        }

        protected override void OnDataChange(Object sender, DataChangeEventArgs args)
        {
            // Matches by reference: any update whose Object is the TrashBinNode triggers a
            // refresh.
            bool requestUpdate = args.ChangeList.Updates.Cast<ExplorerChangeList.UpdateContext>()
                .Any(t => t.Object == TrashBinType.TrashBinNode);

            if (requestUpdate)
            {
                // A full refresh handles the change, and the base handler is skipped in that case.
                ExplorerControl_Refresh();
                return;
            }
            base.OnDataChange(sender, args);
        }

        #endregion

        /// <summary>
        /// Disposes the designer container when disposing, then defers to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the control's resources and sets its name and font-based scaling.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrashBinMasterControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TrashBinMasterControl";
            this.ResumeLayout(false);
        }
    }
}
