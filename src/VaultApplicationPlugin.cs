/*
 * Registers the document plugin's tabs, services, commands and entity types with the explorer
 * host, and keeps per-connection state in step with sign-in and sign-out. The constructor adds tab
 * pages and tab hosts to TabManager. Initialize then wires application events, adds provider
 * services to CommonApp.Instance.Services, registers drop handlers and delete commands, and builds
 * a number scheme context; the shell-loaded handler does the work that needs the explorer form. On
 * each sign-in, OnVaultSignIn reads server settings, clears option caches, adds stock view styles
 * and calls RegisterCustomObjectEntity, which emits a set of subclasses for each custom entity
 * subtype at run time and registers instances of them; OnVaultSignOut clears those caches and
 * removes the types and providers again. Static helpers fill a navigation bar from the registered
 * object types, and the nested TabHost lets command extensions add or replace tab pages for one
 * entity type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.NativeCommands;
using Autodesk.DataManagement.Client.Framework.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Services;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Document.Admin;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Document.Services;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Services;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Foundation.Admin.Services;
using Connectivity.Explorer.Foundation.Services;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Document.Request.KnowledgeVault;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Currency.Context;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Foundation.Services;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
using Connectivity.Services.Job;
using ItemCOUIEnablementCache = Connectivity.Request.Vault.Request.OffLine.Cache.ItemCOUIEnablementCache;

namespace Connectivity.Explorer.Document
{
    //--------------------------------------------------------------------------------------
    public class VaultApplicationPlugin : IVaultApplicationBasePlugin
    {
        #region Fields

        /// <summary>
        /// Names given to the File and Folder tab hosts in the constructor; the custom entity host
        /// is given a literal name instead.
        /// </summary>
        public const string FILE_TAB_HOST_NAME = "File";
        public const string FOLDER_TAB_HOST_NAME = "Folder";

        /// <summary>
        /// The object types are built once per plugin instance; ExplorerObjectTypes returns these
        /// same instances on every read, and m_fileObjectType is also handed to RegisterUtil in
        /// Initialize.
        /// </summary>
        protected FolderObjectType m_folderObjectType = new FolderObjectType();
        protected VaultFileObjectType m_fileObjectType = new VaultFileObjectType();
        protected VaultFileVersionObjectType m_fileVersionObjectType = new VaultFileVersionObjectType();

        #endregion

        #region Constructor
        /// <summary>
        /// Registers tab pages keyed by a CLR type, and TabManager looks pages up by that type.
        /// That is why a page such as Folder.Security is registered under both the property
        /// interface and the entity type, so that it appears in both lookups. The three hosts added
        /// at the end read and write pages under their type argument, which lets extensions add
        /// pages for files, folders and custom entities.
        /// </summary>
        public VaultApplicationPlugin()
        {
            // File gets four pages here (versions, uses, where used, view); the property-based
            // file pages are keyed by IFileProperty instead.
            TabManager.AddPage(typeof(Connectivity.Services.Document.File), new TabPageDescription("File.Versions", typeof(FileVersionsTabControl)));
            TabManager.AddPage(typeof(Connectivity.Services.Document.File), new TabPageDescription("File.Uses", typeof(FileUsesTabControl)));
            TabManager.AddPage(typeof(Connectivity.Services.Document.File), new TabPageDescription("File.WhereUsed", typeof(FileWhereUsedControl)));
            TabManager.AddPage(typeof(Connectivity.Services.Document.File), new TabPageDescription("File.View", typeof(FileViewTabControl)));
            TabManager.AddPage(typeof(IFileProperty), new TabPageDescription("File.Properties", typeof(FileGeneralTabControl)));
            TabManager.AddPage(typeof(IFileProperty), new TabPageDescription("File.Security", typeof(FileSecurityControl)));
            TabManager.AddPage(typeof(IFolderProperty), new TabPageDescription("Folder.Security", typeof(FolderSecurityControl)));
            TabManager.AddPage(typeof(Connectivity.Request.Foundation.Currency.IEntityProperty), new TabPageDescription("Entity.EffectiveSecurity", typeof(EntityEffectiveSecurityControl)));
            TabManager.AddPage(typeof(ICustomEntityProperty), new TabPageDescription("CustomEntity.General", typeof(CustomEntityGeneralTabControl)));
            TabManager.AddPage(typeof(ICustomEntityProperty), new TabPageDescription("CustomEntity.Security", typeof(CustomEntitySecurityControl)));
            // The folder and custom-object preview panes ask for their pages by the entity type.
            TabManager.AddPage(typeof(Connectivity.Services.Document.Folder), new TabPageDescription("Folder.Security", typeof(FolderSecurityControl)));
            TabManager.AddPage(typeof(Connectivity.Services.Document.CustomEntity), new TabPageDescription("CustomEntity.General", typeof(CustomEntityGeneralTabControl)));
            TabManager.AddPage(typeof(Connectivity.Services.Document.CustomEntity), new TabPageDescription("CustomEntity.Security", typeof(CustomEntitySecurityControl)));
            // The host name strings are what extensions see as HostName; the pages they add go
            // under the generic type argument, not under the name.
            TabManager.AddHost(new TabHost<Connectivity.Services.Document.File>(FILE_TAB_HOST_NAME));
            TabManager.AddHost(new TabHost<Connectivity.Services.Document.Folder>(FOLDER_TAB_HOST_NAME));
            TabManager.AddHost(new TabHost<Connectivity.Services.Document.CustomEntity>("Custom Entity"));
        }

        #endregion

        #region IVaultApplicationBasePlugin Members

        /// <summary>
        /// Reads the shared application instance on every access instead of caching it, so the
        /// event subscriptions and the working folder call go to whatever Instance returns at that
        /// moment.
        /// </summary>
        private Connectivity.Application.VaultBase.ApplicationClass VaultExplorerAppBase
        {
            get
            {
                return Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance;
            }
        }

        #region Initialize

        /// <summary>
        /// Runs once when the plugin starts, before any sign-in: it wires events, registers
        /// services and command handlers, and builds the default number scheme context. Work that
        /// needs the explorer form waits for ShellWindowLoaded.
        /// </summary>
        public void Initialize()
        {
            // The sign-in and sign-out handlers rebuild and tear down per-connection state;
            // Uninitialize removes only the refresh and working folder handlers and the resolver
            // reporter.
            VaultExplorerAppBase.AppSignin += OnVaultSignIn;
            VaultExplorerAppBase.AppSignout += OnVaultSignOut;
            CurrentWorkingFolder.WorkingFolderRefreshed += CurrentWorkingFolder_WorkingFolderRefreshed;

            // Before each view refresh the folder cache is refreshed, so the refreshed view reads
            // current folder data.
            Framework.RefreshCommand.PreViewRefresh += RefreshCommand_PreViewRefresh;
            FolderDropHandler.RegisterDropHandler();
            FileDropHandler.RegisterDropHandler();
            CustomEntityDropHandler.RegisterDropHandler();
            SaveSearchGroupDropHandler.RegisterDropHandler();
            SaveSearchFolderDropHandler.RegisterDropHandler();

            // Each provider service is fully set up (filters, plugins, providers) before it is
            // added, so any lookup through CommonApp.Instance.Services gets it ready to use.
            HistoryPanelProviderService historyPanelProviderService = new HistoryPanelProviderService();
            historyPanelProviderService.AddFilter(new VaultHistoryFilterProvider());
            CommonApp.Instance.Services.Add<IHistoryPanelProviderService>(historyPanelProviderService);

            VersionSliderProviderService versionSliderProviderService = new VersionSliderProviderService();
            versionSliderProviderService.AddFilter(new VaultVersionSliderProvider());
            CommonApp.Instance.Services.Add<IVersionSliderProviderService>(versionSliderProviderService);

            RenameProviderService renameProviderService = new RenameProviderService();
            CommonApp.Instance.Services.Add<IRenameProviderService>(renameProviderService);

            MoveProviderService moveProviderService = new MoveProviderService();
            CommonApp.Instance.Services.Add<IMoveProviderService>(moveProviderService);

            UpdateViewProviderService updateViewProviderService = new UpdateViewProviderService();
            CommonApp.Instance.Services.Add<IUpdateViewProviderService>(updateViewProviderService);

            ViewTabProviderService viewTabProviderService = new ViewTabProviderService();
            CommonApp.Instance.Services.Add<IViewTabProviderService>(viewTabProviderService);

            PackAndGoSendToService packAndGoSendToService = new PackAndGoSendToService();
            packAndGoSendToService.AddPlugin(new PackAndGoSendToDestinationFolderPlugin());
            packAndGoSendToService.AddPlugin(new PackAndGoSendToMailPlugin());
            // The drive plugins are added after the destination folder and mail plugins.
            packAndGoSendToService.AddPlugins(AutodeskDriveUtils.GetDrivePlugins());
            CommonApp.Instance.Services.Add<IPackAndGoSendToService>(packAndGoSendToService);

            RelationshipGridProviderService relationshipGridProviderService = new RelationshipGridProviderService();
            // One default provider instance is shared by the check-in, undo check-out and
            // pack-and-go commands; the service keys providers by command type.
            RelationshipGridDefaultProvider relationshipGridDefaultProvider = new RelationshipGridDefaultProvider();
            relationshipGridProviderService.SetProvider(typeof(CheckInCommand), relationshipGridDefaultProvider);
            relationshipGridProviderService.SetProvider(typeof(UndoCheckOutCommand), relationshipGridDefaultProvider);
            relationshipGridProviderService.SetProvider(typeof(PackAndGoCommand), relationshipGridDefaultProvider);
            CommonApp.Instance.Services.Add<IRelationshipGridProviderService>(relationshipGridProviderService);

            CommonApp.Instance.Services.Add<ICreateFolderService>(new CreateFolderService());

            AttachmentProviderService attachmentProviderService = new AttachmentProviderService();
            // The attachments command itself serves as the attachment provider.
            attachmentProviderService.Provider = new AttachmentsCommand();
            CommonApp.Instance.Services.Add<IAttachmentProviderService>(attachmentProviderService);

            // Property providers are registered against the same file object type instance that
            // ExplorerObjectTypes hands out.
            RegisterUtil.RegisterFileAndFolderPropertyProviders(m_fileObjectType);

            // These commands are used in multiple contexts, so we must register their command definitions in each context
            ExplorerApp.Application.CommandConfiguration.RegisterMultiCommandHandler("Delete", typeof(FileExplorerObject), new DeleteFileCommand());
            ExplorerApp.Application.CommandConfiguration.RegisterMultiCommandHandler("Delete", typeof(FileVersionExplorerObject), new DeleteFileCommand());
            ExplorerApp.Application.CommandConfiguration.RegisterMultiCommandHandler("Delete", typeof(DocFolder), new DeleteFolderCommand());

            // The advanced search form has its own command configuration, so the same three delete
            // handlers are registered there as well, each with a new command instance.
            AdvancedSearchForm.CommandConfiguration.RegisterMultiCommandHandler("Delete", typeof(FileExplorerObject), new DeleteFileCommand());
            AdvancedSearchForm.CommandConfiguration.RegisterMultiCommandHandler("Delete", typeof(FileVersionExplorerObject), new DeleteFileCommand());
            AdvancedSearchForm.CommandConfiguration.RegisterMultiCommandHandler("Delete", typeof(DocFolder), new DeleteFolderCommand());

            // Context menus are created against the explorer form, so their setup waits for this
            // event.
            ExplorerApp.Application.ShellWindowLoaded += Application_ShellWindowLoaded;

            //create the default Setting Manager nunmber scheme context
            CreateFileNumberSchemeContext numSchemeFileContext = new CreateFileNumberSchemeContext();
            // The request runs through the executor before its Result is read. That one context is
            // registered and then set as the default for both the rename wizard and the numbering
            // scheme form.
            RequestRuntimeManager.Instance.RequestExecutor.Execute(numSchemeFileContext);
            NumberSchemeContextManager.Instance.RegisterNumberSchemeContext(numSchemeFileContext.Result);

            //register the context to the rename dialog
            NumberSchemeContextManager.Instance.SetDefaultContext(typeof(RenameWizardGenerateName), numSchemeFileContext.Result);

            //register the context to the number scheme dialog
            NumberSchemeContextManager.Instance.SetDefaultContext(typeof(NumberingSchemeForm), numSchemeFileContext.Result);

            FolderHeirarchy folderHeirarchy = FolderHeirarchy.Instance;  // Ensure we come after the registration of custom entites

            // Paired with Unregister in Uninitialize.
            ResolverResultReporter.Register();

            // Register command extension service for Files and Folders
            CommonApp.Instance.Services.Add<IPropertiesCommandService, string>(new FilePropertiesCommandService(), "FILE");
            // The string key picks the properties command service per entity class id; the FILE
            // key is reused for the edit-properties provider and CUSTENT for the entity converter
            // in Application_ShellWindowLoaded.
            CommonApp.Instance.Services.Add<IPropertiesCommandService, string>(new FolderPropertiesCommandService(), "FLDR");
            CommonApp.Instance.Services.Add<IPropertiesCommandService, string>(new CustomEntityPropertiesCommandService(), "CUSTENT");
        }

        /// <summary>
        /// Handles the WorkingFolderRefreshed event of the CurrentWorkingFolder control.
        /// </summary>
        void CurrentWorkingFolder_WorkingFolderRefreshed(object sender, EventArgs e)
        {
            // Clears the project file cache held by RequestWrapper, so later reads rebuild it
            // after the working folder is refreshed.
            RequestWrapper.ClearInventorProjectFileCacheWrapper();
        }
        /// <summary>
        /// Handles the PreViewRefresh event of the RefreshCommand.
        /// </summary>
        void RefreshCommand_PreViewRefresh(object sender, EventArgs e)
        {
            // Called before each view refresh through PreViewRefresh; removed again in
            // Uninitialize.
            RequestWrapper.RefreshFolderCache();
        }

        /// <summary>
        /// Builds one context menu per entry type from the named command configuration and sets it
        /// as that type's default configuration. File and file version objects share the same menu
        /// instance, so the default command set later applies to both.
        /// </summary>
        void Application_ShellWindowLoaded(object sender, EventArgs e)
        {
            ExplorerContextMenu contextMenu;

            // file context menu
            contextMenu = CommandManager.CreateContextMenu(ExplorerApp.Application.ExplorerForm, ExplorerApp.Application.CommandConfiguration, "FileContextMenu");
            CommonApp.Instance.ContextManager.CreateDefaultConfiguration(typeof(FileExplorerObject), new ExplorerContextMenu[] { contextMenu });
            CommonApp.Instance.ContextManager.CreateDefaultConfiguration(typeof(FileVersionExplorerObject), new ExplorerContextMenu[] { contextMenu });

            // folder context menu
            contextMenu = CommandManager.CreateContextMenu(ExplorerApp.Application.ExplorerForm, ExplorerApp.Application.CommandConfiguration, "FolderContextMenu");
            CommonApp.Instance.ContextManager.CreateDefaultConfiguration(typeof(DocFolder), new ExplorerContextMenu[] { contextMenu });

            // trash bin context menu
            contextMenu = CommandManager.CreateContextMenu(ExplorerApp.Application.ExplorerForm, ExplorerApp.Application.CommandConfiguration, "TrashBin.ContextMenu");
            CommonApp.Instance.ContextManager.CreateDefaultConfiguration(typeof(Connectivity.Explorer.Framework.TrashBin), new ExplorerContextMenu[] { contextMenu });

            // Re-applies the default file command whenever the user changes it in the options; the
            // direct call below sets it for the setting current at load.
            OptionsForm.DefaultDoubleClickCommandChanged += OptionsForm_DefaultDoubleClickCommandChanged;

            // Ensure that the correct file command cache the right containing file type command for double-click and enter
            setDefaultFileCommand();

            // Grid providers and entity converters are registered after the menus, once the shell
            // window exists.
            FileVerticalGridProvider.Register();
            FolderVerticalGridProvider.Register();

            RegisterUtil.RegisterFileAndFolderEntityToExplorerObjectConverter();
            RegisterUtil.RegisterFileAndFolderVdfEntityToRequestEntityConverter();

            // Framework custom objects are turned into request entities by
            // customObjectVdfEntToReqEnt under the CUSTENT class id.
            VdfEntToReqEnt.Instance.RegisterConverter("CUSTENT", customObjectVdfEntToReqEnt);

            // Only the file edit-properties provider is registered here; custom entity edit
            // providers are added per subtype at sign-in, keyed by entity class id.
            CommonApp.Instance.Services.Add<IEditPropertiesProvider, string>(new FileEditPropertyProvider(), "FILE");
        }

        #endregion

        #region ExplorerObjectTypes Property

        /// <summary>
        /// Builds a new list on every read that holds the three type instances from the fields, in
        /// folder, file, file version order.
        /// </summary>
        public ArrayList ExplorerObjectTypes
        {
            get
            {
                ArrayList objectTypes = new ArrayList();

                objectTypes.Add(m_folderObjectType);
                objectTypes.Add(m_fileObjectType);
                objectTypes.Add(m_fileVersionObjectType);

                return objectTypes;
            }
        }

        #endregion

        #region AdministrationTabs Property

        /// <summary>
        /// Each read first gives the admin pages their extra control types and then returns the
        /// page types, not instances; the caller creates the pages. ClientConfigurationAdminPage is
        /// returned without extra controls.
        /// </summary>
        public ArrayList AdministrationTabs
        {
            get
            {
                ArrayList tabs = new ArrayList();

                // The pages take their extra controls before any page is made: file naming on the
                // file settings page, the export and job queue options on the visualization page,
                // shared views on the collaboration page, the vault-wide settings on the server page.
                Admin.FileAdminPage.AddControlTypes(new List<Type> { typeof(Admin.FileNamingControl) });
                Admin.VisualizationAdminTab.AddControlTypes(new List<Type> { typeof(Admin.PdfOptionsControl), typeof(Admin.DxfOptionsControl), typeof(Admin.StepOptionsControl), typeof(Admin.JobQueueOptionsControl) });
                Admin.CollaborationAdminPage.AddControlTypes(new List<Type> { typeof(Admin.SharedViewsManagementControl) });
                Admin.IntegrationsAdminPage.AddControlTypes(new List<Type> { typeof(Admin.GlobalPropertiesControl), typeof(Admin.DuplicateSearchConfigrationControl), typeof(Admin.Controls.TrashBinManagementControl), typeof(Admin.ReportManagementControl) });

                tabs.Add(typeof(Admin.FileAdminPage));
                tabs.Add(typeof(Admin.VisualizationAdminTab));
                tabs.Add(typeof(Admin.CollaborationAdminPage));
                tabs.Add(typeof(Admin.ClientConfigurationAdminPage));
                tabs.Add(typeof(Admin.IntegrationsAdminPage));

                return tabs;
            }
        }

        #endregion

        #region LoadComplete

        /// <summary>
        /// Called after loading finishes; PromptIds also has MultiSiteEnabled set on each sign-in.
        /// </summary>
        public void LoadComplete()
        {
            PromptIds.Initialize();
        }

        #endregion

        #region Uninitialize

        /// <summary>
        /// Undoes the folder hierarchy setup, the refresh and working folder subscriptions, and the
        /// resolver reporter registration from Initialize.
        /// </summary>
        public void Uninitialize()
        {
            // This only affects the search folder so no need to save and restore any existing folder hierarchy.
            FolderHeirarchy.Instance.Uninitialize();

            Framework.RefreshCommand.PreViewRefresh -= RefreshCommand_PreViewRefresh;
            CurrentWorkingFolder.WorkingFolderRefreshed -= CurrentWorkingFolder_WorkingFolderRefreshed;

            ResolverResultReporter.Unregister();
        }

        #endregion

        #endregion

        #region Implementation

        /// <summary>
        /// Looks up the file context menus set as defaults in Application_ShellWindowLoaded and
        /// sets the default command on the first one. The setting openCommand selects FileOpen, and
        /// any other value selects ViewInWindow. If no menu is configured yet, nothing changes.
        /// </summary>
        void setDefaultFileCommand()
        {
            IList<ExplorerContextMenu> menuList = CommonApp.Instance.ContextManager.GetDefaultConfiguration<ExplorerContextMenu>(typeof(FileExplorerObject));

            if (menuList != null && menuList.Count > 0)
            {
                menuList[0].SetDefaultCommand((DefaultDouble_clickForFiles.Setting == "openCommand") ? DocumentCommands.FileOpen : DocumentCommands.ViewInWindow);
            }
        }

        #region vault sign in

        /// <summary>
        /// Runs on each sign-in and rebuilds connection-dependent state: working folder
        /// enforcement, option caches, stock view styles, content source label providers, block
        /// attribute settings, multi-site state, custom entity types and saved search view styles.
        /// The two reads of optional server settings catch their own errors, so a failed read shows
        /// a message and sign-in goes on.
        /// </summary>
        private void OnVaultSignIn(object sender, EventArgs e)
        {
            // Status image size follows the user setting at each sign-in.
            Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationConfiguration.UseLargeStatusImages = UseLargeStatusIcons.Setting;

            GridUtilities.AddDefaultColumnSetupInfoToAdvancedAnySearchGridStateStockMetaData();
            GridUtilities.AddAdditionalColumnsToAdvancedAnySearchGridState_BaseVault();

            // Starts false, so any failure while reading the setting leaves the working folder
            // unenforced.
            bool enforceWorkingFolder = false;
            try
            {
                GetEnforceWorkingFolder req = new GetEnforceWorkingFolder(ConnectionManager.Instance.Connection);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                enforceWorkingFolder = req.Result;
            }
            catch (VaultServiceErrorException ex)
            {
                // A service error with code 303 is passed over silently; any other service error,
                // and any other exception, shows the working folder settings error instead.
                if (ex.ErrorCode != 303)
                { Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.errorRetrievingWorkingFolderSettings); }
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.errorRetrievingWorkingFolderSettings);
            }

            if (enforceWorkingFolder)
            {
                // Runs only when the server setting is on; errors from this request are not caught
                // in this method.
                GetRequiredWorkingFolderLocation req = new GetRequiredWorkingFolderLocation(ConnectionManager.Instance.Connection);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                string workingFolder = req.Result;
                VaultExplorerAppBase.CurrentWorkingFolder.Enforce(ConnectionManager.Instance.Connection, workingFolder);
            }

            // Emptied so that no options from an earlier connection survive; sign-out clears the
            // same five caches.
            BreakLinkCmdsCache.ClearCache();
            PublishOptionsCache.ClearCache();
            JobQueueOptionsCache.ClearCache();
            ItemCOUIEnablementCache.ClearCache();
            CollaborateOptionsCache.ClearCache();

            // The file group gets two stock styles, the all-files style (set as default) and a
            // paged style; the trash bin group gets one style that is also its default.
            ViewStyleManager.ViewStyleGroup fileViewStyleGroup = ExplorerApp.ViewStyleManager.GetGroup(typeof(FileExplorerObject), true, null);
            ViewStyleManager.ViewStyleDefinition styleDef = new ViewStyleManager.ViewStyleDefinition();
            styleDef.ContextName = "Files Grid";
            styleDef.DisplayName = Resource.AllFilesStyleName;
            fileViewStyleGroup.StockStyles.Add(styleDef);
            fileViewStyleGroup.DefaultStyle = styleDef;

            styleDef = new ViewStyleManager.ViewStyleDefinition();
            styleDef.ContextName = "Files Grid(Paged)";
            styleDef.DisplayName = Resource.PagedFilesStyleName;
            fileViewStyleGroup.StockStyles.Add(styleDef);

            ViewStyleManager.ViewStyleGroup TrashbinViewStyleGroup = ExplorerApp.ViewStyleManager.GetGroup(typeof(Connectivity.Explorer.Framework.TrashBin), true, null);
            styleDef = new ViewStyleManager.ViewStyleDefinition();
            styleDef.ContextName = "TrashBin Grid";
            styleDef.DisplayName = Resource.AllFilesStyleName;
            TrashbinViewStyleGroup.StockStyles.Add(styleDef);
            TrashbinViewStyleGroup.DefaultStyle = styleDef;

            // register default contentsource obj def label providers the result of overwritting the existing defaults.
            ImportContentSourcePropDefService cSPropDefService =
                CommonApp.Instance.Services.Get<ImportContentSourcePropDefService>();
            // The generic provider becomes the default for all entity classes. The FILE class gets
            // its own list with the generic provider followed by the file provider.
            List<IImportContentSourcePropDefProvider> defaultProviders = new List<IImportContentSourcePropDefProvider>();
            defaultProviders.Add(new VaultImportContentSourcePropDefProvider());
            cSPropDefService.RegisterDefaultProviders(defaultProviders);

            // get the file entity class and register the same comprehesive set of label provides
            EntityClass fileEntityClass = ConnectionManager.Instance.Connection.ConfigurationManager.GetEntityClass("FILE");
            defaultProviders = new List<IImportContentSourcePropDefProvider>();
            defaultProviders.Add(new VaultImportContentSourcePropDefProvider());
            defaultProviders.Add(new FileImportContentSourcePropDefProvider());
            cSPropDefService.RegisterProviders(fileEntityClass, defaultProviders);

            // get and register the discovered custom content source providers
            List<ContentSourceProvider> contentSourceProviders =
                FoundationRequestWrapper.GetContentSourceProviders();
            // The discovered providers reach the request runtime by running a registration request
            // through the executor.
            RegisterContentSourceProviders registerCReq =
                new RegisterContentSourceProviders(contentSourceProviders);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(registerCReq);

            //Print AcadBlock Attribute
            try
            {
                // Downloads the block attribute configuration; errors are handled like the working
                // folder read, with their own message and the same silent 303 case.
                DownloadAcadBlockAttributeConfiguration req = new DownloadAcadBlockAttributeConfiguration(ConnectionManager.Instance.Connection);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
            }
            catch (VaultServiceErrorException ex)
            {
                if (ex.ErrorCode != 303)
                { Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.errorRetrievingAcadBlockAttrSettings); }
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.errorRetrievingAcadBlockAttrSettings);
            }

            // cache the vault multi-site state
            PromptIds.MultiSiteEnabled = VaultConnectionManager.ServerFacilities.IsMultiSiteSupported(ConnectionManager.Instance.Connection);

            // Called with the default argument false, so custom entity subtypes get the full set
            // of grid, edit and view style registrations.
            RegisterCustomObjectEntity();

            // The any-object provider is added before the saved search loop reads the providers
            // for search.
            AnyObjectType basicAnyObjectType = new AnyObjectType();
            ExplorerApp.PropertyManager.AddProvider(basicAnyObjectType.MultiPropertyProvider);

            //For Saved Search Views
            foreach (var propertyProvider in ExplorerApp.PropertyManager.GetProvidersForSearchAny(true))
            {
                //For Local
                var styleGroup = ExplorerApp.ViewStyleManager.GetGroup(typeof(SaveSearchObjectLocal), true, propertyProvider.ObjectType);
                // For each search provider, the local and remote saved search groups keyed by its
                // object type each get one stock style, named from the group's subtype name, that
                // is also the group default.
                var styleDefSearch = new ViewStyleManager.ViewStyleDefinition();
                styleDefSearch.ContextName = SaveSearchManager.GetSavedSearhCntxtName(styleGroup.SubTypeName);
                styleDefSearch.DisplayName = SaveSearchObject.DefaultViewName;
                styleGroup.StockStyles.Add(styleDefSearch);
                styleGroup.DefaultStyle = styleDefSearch;

                //For Remote
                var styleGroupRemote = ExplorerApp.ViewStyleManager.GetGroup(typeof(SaveSearchObjectRemote), true, propertyProvider.ObjectType);
                var styleDefSearchRemote = new ViewStyleManager.ViewStyleDefinition();
                styleDefSearchRemote.ContextName = SaveSearchManager.GetSavedSearhCntxtName(styleGroupRemote.SubTypeName);
                styleDefSearchRemote.DisplayName = SaveSearchObject.DefaultViewName;
                styleGroupRemote.StockStyles.Add(styleDefSearchRemote);
                styleGroupRemote.DefaultStyle = styleDefSearchRemote;
            }

            (Runtime.Instance.Services.Get<IDistributedConfigurationService>()
                .GetManager(ConnectionManager.Instance.Connection)
                ).ProcessConnector(new VaultClientDistributedConfigurationConnector());
        }

        /// <summary>
        /// Registers Custom Object  entities with in Vault Explorer
        /// </summary>
        /// <param name="onlyCustomObjectRegistration">
        /// If true, only registers it with Explorer Object Model
        /// If false, performs the rest of the registrations like Tabs, Status dialog etc,.
        /// defaulted to False.
        /// </param> 
        public static void RegisterCustomObjectEntity(bool onlyCustomObjectRegistration = false)
        {
            // Without a connection there is nothing to read, so it returns without registering
            // anything.
            if (ConnectionManager.Instance.Connection is null)
                return;

            // All entity classes are read; only those for which IsCustomEntitySubtype is true are
            // processed below.
            List<EntityClass> customEntities = ConnectionManager.Instance.Connection.ConfigurationManager.GetEntityClasses().ToList();
            if (customEntities.Count > 0)
            {
                //Create a temporary dynamic assembly and a module to build our new classes
                AssemblyName asmName = new AssemblyName();
                asmName.Name = "tmpAssembly";
                // Each call defines a new run-only assembly in the current domain, and all classes
                // generated during this call go into its single module. Class names are built from
                // the subtype system name, so distinct system names give distinct class names in
                // the module.
                AssemblyBuilder dynamicAsm = Thread.GetDomain().DefineDynamicAssembly(asmName, AssemblyBuilderAccess.Run);
                ModuleBuilder dynamicMod = dynamicAsm.DefineDynamicModule("tmpModule");

                // One operation service instance is attached to every subtype as its extension.
                CustomEntityEntityOperationService operationService = new CustomEntityEntityOperationService();
                // Records whether any subtype was found; the generic provider after the loop is
                // added only in that case.
                Boolean bCustomEntitySubtypes = false;

                foreach (EntityClass entityClass in customEntities)
                {
                    if (entityClass.IsCustomEntitySubtype())
                    {
                        bCustomEntitySubtypes = true;
                        //Fetch subtype info and get the systemname, this will be the same as what we register into the containing cache
                        //Vault Explorer doens't like space in the cotninaing types (it will run through additional message loop to pump when the window is created, which 
                        //we don't want to deal with)
                        GetCustomEntitySubtypeByEntityClassId getSubTypeReq = new GetCustomEntitySubtypeByEntityClassId(
                                ConnectionManager.Instance.Connection, entityClass.Id);
                        // One request per subtype class. Its SystemName goes into the generated
                        // class names; for example, a system name Part gives
                        // CustomEntityPartMaster and CustomEntityPartObjectType.
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(getSubTypeReq);
                        CustomEntitySubtype subtype = getSubTypeReq.Result;

                        // Matches the single EntityClass parameter of the base constructors that
                        // these generated classes forward to.
                        Type[] typeArguments = { typeof(EntityClass) };

                        //Build the appropriate Classes
                        Type customEntityContainingMasterObjectType = CreateDynamicClass(dynamicMod, typeof(CustomEntityMasterObjectType), "CustomEntity" + subtype.SystemName + "MasterObjectType", typeArguments);

                        Type customEntityMaster = CreateDynamicClass(dynamicMod, typeof(CustomEntityMaster), "CustomEntity" + subtype.SystemName + "Master", typeArguments);
                        Type customEntityContainingObjectType = CreateDynamicClass(dynamicMod, typeof(CustomEntityObjectType), "CustomEntity" + subtype.SystemName + "ObjectType", typeArguments);
                        // The explorer object class forwards a CustomEntity, and the property
                        // provider forwards an EntityClass and a Type.
                        Type customEntityExplorerObject = CreateDynamicClass(dynamicMod, typeof(CustomEntityExplorerObject), "CustomEntity" + subtype.SystemName + "ExplorerObject", new[] { typeof(Connectivity.Services.Document.CustomEntity) });
                        Type customEntityObjectPropProvider =
                                         CreateDynamicClass(dynamicMod, typeof(CustomEntityObjectTypePropertyProvider), "CustomEntity" + subtype.SystemName + "ObjectTypePropertyProvider",
                                         new[] { typeof(EntityClass), typeof(Type) });

                        //register newly generated custom entity type
                        CustomEntityMaster customEntityMasterInstance = Activator.CreateInstance(customEntityMaster, new object[] { entityClass }) as CustomEntityMaster;
                        CustomEntityTypeCache.Instance.Add(entityClass, customEntityContainingMasterObjectType, customEntityMasterInstance, customEntityContainingObjectType, customEntityExplorerObject);

                        CustomEntityMasterObjectType customEntityMasterObjectTypeInstance = Activator.CreateInstance(customEntityContainingMasterObjectType, new object[] { entityClass }) as CustomEntityMasterObjectType;
                        CustomEntityObjectType customEntityObjectTypeInstance = Activator.CreateInstance(customEntityContainingObjectType, new object[] { entityClass }) as CustomEntityObjectType;

                        // Instances are registered here; sign-out unregisters every registered
                        // instance of these two base types.
                        ExplorerApp.Application.ExplorerTypeManager.Register(customEntityObjectTypeInstance);
                        ExplorerApp.Application.ExplorerTypeManager.Register(customEntityMasterObjectTypeInstance);

                        // The provider receives the generated explorer object type as its Type
                        // argument.
                        CustomEntityObjectTypePropertyProvider customEntityObjectPropertyProvider =
                            Activator.CreateInstance(customEntityObjectPropProvider, new object[] { entityClass, customEntityExplorerObject }) as CustomEntityObjectTypePropertyProvider;

                        // Makes entities with this class id convert to explorer objects through
                        // CustomEntityTypeCache.
                        RegisterCustomEntitySubtypeEntityToExplorerObjectConverter(entityClass.Id);

                        PropertyProvider propertyProvider = customEntityObjectPropertyProvider;
                        // The search provider is set before the provider is added to the property
                        // manager.
                        propertyProvider.SearchProvider = new LinkSearchProvider(customEntityObjectTypeInstance, entityClass.Id);
                        ExplorerApp.PropertyManager.AddProvider(propertyProvider);

                        // Sign-out removes this extension again for each subtype class id, but
                        // only while the connection is open.
                        AddEntityOperationServiceExtension req = new AddEntityOperationServiceExtension(
                            ConnectionManager.Instance.Connection, entityClass.Id, operationService);
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(req);

                        // When onlyCustomObjectRegistration is true, the grid provider, the edit
                        // provider and the view style group are skipped; the type, property
                        // provider and operation service registrations above still happen.
                        if (!onlyCustomObjectRegistration)
                        {
                            Type customEntityVerticalGridProvider =
                                CreateDynamicClass(dynamicMod, typeof(CustomEntityVerticalGridProvider), "CustomEntity" + subtype.SystemName + "VerticalGridProvider"
                                , new[] { typeof(EntityClass) });


                            //Build the appropriate Classes
                            Type customEntityEditPropertyProvider
                                = CreateDynamicClass(dynamicMod, typeof(CustomEntityEditPropertyProvider), "CustomEntity" + subtype.SystemName + "EditPropertyProvider", new[] { typeof(EntityClass) });

                            CustomEntityVerticalGridProvider customEntityVerticalGridProviderInstance = Activator.CreateInstance(customEntityVerticalGridProvider, new object[] { entityClass }) as CustomEntityVerticalGridProvider;
                            // The vertical grid provider is keyed by the generated explorer object
                            // type, and the edit provider by the entity class id.
                            CommonApp.Instance.Services.Add<IVerticalGridProvider, Type>(customEntityVerticalGridProviderInstance, customEntityExplorerObject);

                            CustomEntityEditPropertyProvider customEntityEditPropertyProviderInstance = Activator.CreateInstance(customEntityEditPropertyProvider, new object[] { entityClass }) as CustomEntityEditPropertyProvider;
                            CommonApp.Instance.Services.Add<IEditPropertiesProvider, string>(customEntityEditPropertyProviderInstance, entityClass.Id);

                            // The group for the generated explorer object type gets one stock
                            // style, named by the object type's ServiceName, that is also its
                            // default.
                            ViewStyleManager.ViewStyleGroup customEntityViewStyleGroup = ExplorerApp.ViewStyleManager.GetGroup(customEntityExplorerObject, true, null);

                            ViewStyleManager.ViewStyleDefinition customEntityLocationStyle = new ViewStyleManager.ViewStyleDefinition
                            {
                                ContextName = customEntityObjectTypeInstance.ServiceName,
                                DisplayName = Resource.allCustomEntitiesDefaultViewString
                            };

                            customEntityViewStyleGroup.StockStyles.Add(customEntityLocationStyle);
                            customEntityViewStyleGroup.DefaultStyle = customEntityLocationStyle;
                        }
                    }
                }
                // After the loop, one generic provider over the CustomEntityExplorerObject base
                // type is added, with a plain CustomEntityObjectType as its search provider.
                if (bCustomEntitySubtypes)
                {
                    CustomEntityObjectTypePropertyProvider customEntityObjectPropertyProvider = new CustomEntityObjectTypePropertyProvider(typeof(CustomEntityExplorerObject));
                    customEntityObjectPropertyProvider.SearchProvider = new CustomEntityObjectType();
                    ExplorerApp.PropertyManager.AddProvider(customEntityObjectPropertyProvider);
                }
            }
        }

        #endregion

        #region vault sign out

        /// <summary>
        /// Runs on sign-out. It clears the same caches as sign-in, unregisters the custom entity
        /// object types, and removes each CustomEntityObjectTypePropertyProvider from the property
        /// manager and from every multi-property provider. It then removes the server extensions
        /// while still connected and drops the saved search view style groups that have no subtype.
        /// </summary>
        private void OnVaultSignOut(object sender, EventArgs e)
        {
            BreakLinkCmdsCache.ClearCache();
            PublishOptionsCache.ClearCache();
            JobQueueOptionsCache.ClearCache();
            ItemCOUIEnablementCache.ClearCache();
            CollaborateOptionsCache.ClearCache();

            // Matches on the base types, so the generated subclasses from every subtype are
            // covered.
            IList<IExplorerObjectType> registeredTypesList = ExplorerApp.Application.ExplorerTypeManager.GetRegisteredTypes();
            foreach (IExplorerObjectType registeredType in registeredTypesList)
            {
                if ((registeredType is CustomEntityMasterObjectType) || (registeredType is CustomEntityObjectType))
                {
                    ExplorerApp.Application.ExplorerTypeManager.Unregister(registeredType);
                }
            }

            // remove the custom entities property object providers
            List<PropertyProvider> providerList = new List<PropertyProvider>(ExplorerApp.PropertyManager.Providers);

            // Multi-property providers are gathered first, so each removed provider can also be
            // taken out of their inner provider lists.
            List<MultiPropertyProvider> multiPropProviders = new List<MultiPropertyProvider>();
            foreach (PropertyProvider provider in providerList)
            {
                if (provider is MultiPropertyProvider)
                {
                    multiPropProviders.Add(provider as MultiPropertyProvider);
                }
            }

            // Walks the copy made above, so calling RemoveProvider does not change the sequence
            // being enumerated. This also removes the generic provider added after the
            // registration loop, since it has the same type.
            foreach (PropertyProvider propertyProvider in providerList)
            {
                if (propertyProvider is CustomEntityObjectTypePropertyProvider)
                {
                    ExplorerApp.PropertyManager.RemoveProvider(propertyProvider);
                    multiPropProviders.ForEach(x => x.Providers.Remove(propertyProvider));
                }
            }

            // Removing the extensions needs the server's entity class list, so it runs only while
            // the connection is open; otherwise only the local cleanup above is done.
            if (ConnectionManager.Instance.Connection.IsConnected)
            {
                List<EntityClass> customEntities = ConnectionManager.Instance.Connection.ConfigurationManager.GetEntityClasses().ToList();
                if (customEntities.Count > 0)
                {
                    foreach (EntityClass entityClass in customEntities)
                    {
                        if (entityClass.IsCustomEntitySubtype())
                        {
                            RemoveEntityOperationServiceExtension req = new RemoveEntityOperationServiceExtension(entityClass.Id);
                            RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                        }
                    }
                }
            }

            // we want to remove all the saved search stuff set above.

            // since the saved search view style group does not have a sub type its not
            // removed by the cleanup and by then the connection is closed and get empty results causing crash by
            // not removing things in right order
            var groups = ExplorerApp.ViewStyleManager.GetGroupsByType(typeof(SaveSearchObject));
            // Only groups with an empty subtype name are removed. For each one, every style is
            // first cleared as a location style and then the group itself is removed.
            foreach (ViewStyleManager.ViewStyleGroup group in groups)
            {
                if(string.IsNullOrEmpty(group.SubTypeName))
                {
                    foreach (ViewStyleManager.ViewStyleDefinition def in group.Styles)
                    {
                        ExplorerApp.ViewStyleManager.ClearLocationStyle(def);
                    }
                    ExplorerApp.ViewStyleManager.RemoveGroup(group);
                }
            }
        }

        #endregion

        #region user changed default double-click command

        /// <summary>
        /// Subscribed in Application_ShellWindowLoaded.
        /// </summary>
        private void OptionsForm_DefaultDoubleClickCommandChanged()
        {
            setDefaultFileCommand();
        }
        #endregion

        #region VaultExplorerGroup

        /// <summary>
        /// Adds the folder group to a navigation bar. Its caption depends on whether the Projects
        /// capability is supported, its tree comes from the DocFolder object type's tree node
        /// provider, and a DocFolder shortcut panel follows. showAllFoldersCaption chooses between
        /// the tree panel text and an empty caption.
        /// </summary>
        public static void AddVaultGroup(ExplorerNavBarControl navBarControl, Boolean showAllFoldersCaption)
        {
            string caption = ExplorerApp.Instance.Capabilities.IsCapabilitySupported(Foundation.Capabilities.Projects) ? Resource.projectExplorerGroupText : Resource.VaultExplorerGroupText;

            ExplorerNavBarControl.Group vaultGroup = navBarControl.AddGroup("VaultExplorerGroup", caption, () => { return FrameworkImages.GetImage(FrameworkImages.ImageIds16.VaultFolder); }
);

            IExplorerObjectType explorerObjectType = ExplorerApp.Application.ExplorerTypeManager[typeof(DocFolder)];

            ExplorerTreeView treeView = new ExplorerTreeView(explorerObjectType.TreenodeProvider);
            treeView.ShowPropertiesForSelection = true;

            vaultGroup.AddPanel("VaultExplorerTreePanel", treeView, showAllFoldersCaption ? Resource.VaultExplorerTreePanelText : String.Empty, int.MaxValue, 75);

            ExplorerShortcutControl shortcutControl = new ExplorerShortcutControl(new Type[] { typeof(DocFolder) });
            vaultGroup.AddPanel("VaultExplorerShortcutPanel", shortcutControl, Resource.VaultExplorerShortcutPanelText, 150, 80);
        }

        /// <summary>
        /// Adds one navigation group per dynamic entity class, ordered by the subtype's plural
        /// display name. It reads the master instance that RegisterCustomObjectEntity cached, and
        /// the object type registered for that instance's runtime type, so it depends on that
        /// registration having run for the connection.
        /// </summary>
        public static void AddCustomEntitiesToNavBar(ExplorerNavBarControl navBarControl)
        {
            GetDynamicEntityClasses dQuery = new GetDynamicEntityClasses(ConnectionManager.Instance.Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(dQuery);
            List<EntityClass> entityClasses = dQuery.Result;

            Dictionary<EntityClass, CustomEntitySubtype> mapEntityClassToSubtype = new Dictionary<EntityClass, CustomEntitySubtype>();
            foreach (EntityClass entClass in entityClasses)
            {
                GetCustomEntitySubtypeByEntityClassId req = new GetCustomEntitySubtypeByEntityClassId(
                    ConnectionManager.Instance.Connection, entClass.Id);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                CustomEntitySubtype subType = req.Result;

                // Dictionary.Add throws on a duplicate key, so each entity class may appear only
                // once in the query result.
                mapEntityClassToSubtype.Add(entClass, subType);
            }

            // alphabetically sort the custom entity group names
            var entityClassesSorted = mapEntityClassToSubtype.Keys.OrderBy(
                entclass => mapEntityClassToSubtype[entclass].PluralDisplayName);

            // OrderBy uses the default string comparison on the plural names; for example, plural
            // names Tools and Parts produce the Parts group first.
            foreach (EntityClass entityClass in entityClassesSorted)
            {
                CustomEntitySubtype customEntitySubtype = mapEntityClassToSubtype[entityClass];

                // The group id is the entity class id, and the panel ids append TreePanel and
                // ShortcutPanel to it, so ids stay distinct per class.
                ExplorerNavBarControl.Group entitiesGroup = navBarControl.AddGroup(entityClass.Id, customEntitySubtype.PluralDisplayName, () => { return customEntitySubtype.GetImage(16, 16); });
                Type customEntityMaster = CustomEntityTypeCache.Instance.GetCachedCustomEntityMaster(entityClass).GetType();

                IExplorerObjectType customEntityMasterObjectType = ExplorerApp.Application.ExplorerTypeManager[customEntityMaster];

                ExplorerTreeView treeView = new ExplorerTreeView(customEntityMasterObjectType.TreenodeProvider);
                treeView.ShowPropertiesForSelection = true;

                entitiesGroup.AddPanel(entityClass.Id + "TreePanel", treeView, Resource.VaultExplorerTreePanelText, int.MaxValue, 75);

                ExplorerShortcutControl shortcutControl = new ExplorerShortcutControl(new Type[] { customEntityMaster });
                entitiesGroup.AddPanel(entityClass.Id + "ShortcutPanel", shortcutControl, Resource.VaultExplorerShortcutPanelText, 150, 80);
            }
        }

        /// <summary>
        /// Works like AddVaultGroup, but the tree starts from the Vault object type's provider and
        /// the tree panel always has an empty caption.
        /// </summary>
        public static void InitializeNavBar(ExplorerNavBarControl navBarControl)
        {
            string caption = ExplorerApp.Instance.Capabilities.IsCapabilitySupported(Foundation.Capabilities.Projects) ? Resource.projectExplorerGroupText : Resource.VaultExplorerGroupText;

            ExplorerNavBarControl.Group vaultGroup = navBarControl.AddGroup("VaultExplorerGroup", caption, () => { return FrameworkImages.GetImage(FrameworkImages.ImageIds16.VaultFolder); });
            IExplorerObjectType explorerObjectType = ExplorerApp.Application.ExplorerTypeManager[typeof(Connectivity.Application.VaultBase.Vault)];

            ExplorerTreeView treeView = new ExplorerTreeView(explorerObjectType.TreenodeProvider);
            treeView.ShowPropertiesForSelection = true;

            vaultGroup.AddPanel("VaultExplorerTreePanel", treeView, String.Empty, int.MaxValue, 75);

            ExplorerShortcutControl shortcutControl = new ExplorerShortcutControl(new Type[] { typeof(DocFolder) });
            vaultGroup.AddPanel("VaultExplorerShortcutPanel", shortcutControl, Resource.VaultExplorerShortcutPanelText, 150, 80);
        }

        /// <summary>
        /// Adds the duplicate search group only when the server check passes. The group is added
        /// before the object type lookup, so if that type is not registered the group stays without
        /// panels.
        /// </summary>
        public static void AddDupSearchDashboardGroup(ExplorerNavBarControl navBarControl)
        {
            if (ShouldDisplayDupSearchDashboardGroup())
            {
                string caption = new Connectivity.Explorer.Framework.DupSearchDashboard().DisplayName;

                ExplorerNavBarControl.Group dupSearchDashboardGroup = navBarControl.AddGroup("DupSearchDashboardGroup", caption, () => { return FrameworkImages.GetImage(FrameworkImages.ImageIds16.HistoryPanel); }
    );

                IExplorerObjectType explorerObjectType = ExplorerApp.Application.ExplorerTypeManager[typeof(Connectivity.Explorer.Framework.DupSearchDashboard)];
                if (explorerObjectType == null)
                {
                    return;
                }

                ExplorerTreeView treeView = new ExplorerTreeView(explorerObjectType.TreenodeProvider);
                treeView.ShowPropertiesForSelection = true;

                dupSearchDashboardGroup.AddPanel("DupSearchDashboardTreePanel", treeView, String.Empty, int.MaxValue, 75);

                ExplorerShortcutControl shortcutControl = new ExplorerShortcutControl(typeof(Connectivity.Explorer.Framework.DupSearchDashboard));
                dupSearchDashboardGroup.AddPanel("DupSearchDashboardShortcutPanel", shortcutControl, Resource.VaultExplorerShortcutPanelText, 150, 80);
            }
        }

        /// <summary>
        /// Returns true when the server meets the Professional product requirements and the
        /// duplicate search configuration is enabled. A server below Professional gives false
        /// without asking. Any exception while reading the configuration is swallowed and leaves
        /// the result true.
        /// </summary>
        private static bool ShouldDisplayDupSearchDashboardGroup()
        {
            bool shouldDisplay = false;

            VaultProductRequirements productRequirements = new VaultProductRequirements();
            string server = ConnectionManager.Instance.Connection.Server;

            bool isProfessionalSupportedOnServer = Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.IsProductSupported(server, productRequirements.Professional);

            // Is the server Vault Professional or better?
            if (isProfessionalSupportedOnServer)
            {
                shouldDisplay = true;

                // Now check if the analytics option is on
                try
                {
                    if (!ConnectionManager.Instance.Connection.WebServiceManager.AnalyticsService.GetDuplicateSearchConfiguration().Enabled)
                    {
                        shouldDisplay = false;
                    }
                }
                catch
                {
                }
            }

            return shouldDisplay;
        }

        #endregion

        /// <summary>
        /// Emits a public class named className that derives from baseType, with one public
        /// constructor taking constructorArgs. The constructor body loads this and each argument in
        /// order, calls the base constructor with the same parameter types, and returns. CreateType
        /// completes the type, so the caller can instantiate it right away with Activator.
        /// </summary>
        private static Type CreateDynamicClass(ModuleBuilder module, Type baseType, String className, Type[] constructorArgs)
        {
            TypeBuilder dynamicType = module.DefineType(className, TypeAttributes.Public, baseType);
            ConstructorBuilder constructor = dynamicType.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, constructorArgs);

            ILGenerator il = constructor.GetILGenerator();
            // Argument 0 is the instance under construction, which the base constructor call takes
            // first.
            il.Emit(OpCodes.Ldarg_0);

            //Load the rest of arugments
            for (int i = 0; i < constructorArgs.Length; ++i)
            {
                if (i == 0)
                {
                    // The first three parameters have short load opcodes; for example, two
                    // constructor parameters emit Ldarg_1 then Ldarg_2.
                    il.Emit(OpCodes.Ldarg_1);
                }
                else if (i == 1)
                {
                    il.Emit(OpCodes.Ldarg_2);
                }
                else if (i == 2)
                {
                    il.Emit(OpCodes.Ldarg_3);
                }
                else
                {
                    il.Emit(OpCodes.Ldarg_S, i + 1);
                }
            }

            //Get hold of the constructor from Base Object Type that takes the same number of arguments that we define here
            ConstructorInfo superConstructor = baseType.GetConstructor(constructorArgs);
            //Call the constructor in Base Object Type that takes the same number of argument that we defined here
            il.Emit(OpCodes.Call, superConstructor);
            il.Emit(OpCodes.Ret);
            Type dynamicClass = dynamicType.CreateType();

            return dynamicClass;
        }

        /// <summary>
        /// Returns a DocFolder for a Folder entity and null for any other entity.
        /// </summary>
        private IExplorerObject folderEntityToExplorerObject(Connectivity.Request.Foundation.Currency.IEntity entity)
        {
            IExplorerObject result = null;
            if (entity is Connectivity.Services.Document.Folder)
            {
                result = new DocFolder((Connectivity.Services.Document.Folder)entity);
            }
            return result;
        }

        /// <summary>
        /// The FileVersion test comes first, so an entity matching both tests becomes a
        /// FileVersionExplorerObject; any other entity gives null.
        /// </summary>
        private IExplorerObject fileEntityToExplorerObject(Connectivity.Request.Foundation.Currency.IEntity entity)
        {
            IExplorerObject result = null;
            if (entity is Connectivity.Services.Document.FileVersion)
            {
                result = new FileVersionExplorerObject((Connectivity.Services.Document.FileVersion)entity);
            }
            else if (entity is Connectivity.Services.Document.File)
            {
                result = new FileExplorerObject((Connectivity.Services.Document.File)entity);
            }
            return result;
        }
        /// <summary>
        /// Registered per subtype class id. The cache builds the explorer object for the custom
        /// entity, and any non-custom entity gives null.
        /// </summary>
        private static IExplorerObject CustomEntityEntityToExplorerObject(Connectivity.Request.Foundation.Currency.IEntity entity)
        {
            IExplorerObject result = null;
            if (entity is Connectivity.Services.Document.CustomEntity)
            {
                Connectivity.Services.Document.CustomEntity customEntity = (Connectivity.Services.Document.CustomEntity)entity;
                result = CustomEntityTypeCache.Instance.CreateCustomEntityExplorerObjectInstance(customEntity);
            }
            return result;
        }

        /// <summary>
        /// If the conversion service is not registered, nothing is registered and no error is
        /// raised.
        /// </summary>
        private static void RegisterCustomEntitySubtypeEntityToExplorerObjectConverter(string subtypeEntityClassId)
        {
            EntityToExplorerObjectService entityToExplorerObjectService = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();
            if (entityToExplorerObjectService != null)
                entityToExplorerObjectService.RegisterConverter(subtypeEntityClassId, CustomEntityEntityToExplorerObject);
        }

        /// <summary>
        /// Wraps a framework CustomObject in a request-layer CustomEntity; any other entity gives
        /// null.
        /// </summary>
        private static Connectivity.Request.Foundation.Currency.IEntity customObjectVdfEntToReqEnt(Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity entity, bool bVersionBased)
        {
            Connectivity.Request.Foundation.Currency.IEntity result = null;
            if (entity is Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.CustomObject)
                result = new Connectivity.Services.Document.CustomEntity(entity as Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.CustomObject);
            return result;
        }

        // Tab host implementation
        public class TabHost<T> : ICommandExtensionTabHost
        {
            /// <summary>
            /// The host keeps only its name and hidden entity types. Tab pages live in TabManager
            /// under typeof(T), so hosts with the same type argument see the same pages.
            /// </summary>
            private string mHostName;
            private string[] m_hiddenEntityTypes;

            public TabHost(string hostName)
            {
                mHostName = hostName;
            }

            public string HostName
            {
                get { return mHostName; }
            }

            /// <summary>
            /// Stored and returned as given; null until set.
            /// </summary>
            public string[] HiddenEntityTypes
            {
                get
                {
                    return m_hiddenEntityTypes;
                }
                set
                {
                    m_hiddenEntityTypes = value;
                }
            }

            /// <summary>
            /// Builds a new array on every read from TabManager's pages for T, skipping pages whose
            /// Id is null or empty; with no pages it returns an empty array.
            /// </summary>
            public string[] ExistingTabNames
            {
                get
                {
                    List<TabPageDescription> extensionTabs = TabManager.GetTabPages(typeof(T));
                    List<string> tabIdsList = new List<string>();

                    // Only return the custom tab names
                    if (extensionTabs != null)
                    {
                        foreach (TabPageDescription desc in extensionTabs)
                        {
                            if (desc.Id != null && !desc.Id.Equals(string.Empty))
                            {
                                tabIdsList.Add(desc.Id);
                            }
                        }
                    }
                    return tabIdsList.ToArray();
                }
            }

            /// <summary>
            /// Wraps the extension's user control type in a CommandExtensionFileTabPageControl
            /// page. The id, label, control type and dispatcher are passed as that page's
            /// constructor arguments, and subType is set on the description before the page is
            /// added under T.
            /// </summary>
            public void AddTabPage(string id, string label, Type userControlType,
                                    string subType, ICommandExtensionTabEventDispatcher dispatcher)
            {
                TabPageDescription newTabPage = new TabPageDescription(id, typeof(CommandExtensionFileTabPageControl), new object[] { id, label, userControlType, dispatcher });
                newTabPage.SubType = subType;
                TabManager.AddPage(typeof(T), newTabPage);
            }

            /// <summary>
            /// Finds the first page under T whose Id equals oldPageId and swaps in a new wrapper
            /// page with newPageId; if no page matches, nothing changes. Unlike AddTabPage, no
            /// SubType is set on the new page.
            /// </summary>
            public void ReplaceTabPage(string oldPageId, string newPageId, string label, Type userControlType, ICommandExtensionTabEventDispatcher dispatcher)
            {
                TabPageDescription newTabPage = new TabPageDescription(newPageId, typeof(CommandExtensionFileTabPageControl), new object[] { newPageId, label, userControlType, dispatcher });
                List<TabPageDescription> extensionTabs = TabManager.GetTabPages(typeof(T));
                TabPageDescription replacedTabPage = null;
                foreach (TabPageDescription desc in extensionTabs)
                {
                    if (desc.Id != null && desc.Id.Equals(oldPageId))
                    {
                        replacedTabPage = desc;
                        break;
                    }
                }
                if (replacedTabPage != null)
                {
                    TabManager.ReplacePage(typeof(T), replacedTabPage, newTabPage);
                }
            }
        }


        #endregion
    }
}
