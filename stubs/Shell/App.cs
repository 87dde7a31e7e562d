// Stand-in for the host explorer shell: the application objects (explorer app, vault app base, connection manager) and their managers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Common;

namespace Connectivity.Explorer.Framework
{
    /// <summary>The running explorer: main window, command configuration, registered object types and the app services.</summary>
    public class ApplicationClass : CommonApp
    {
        private readonly List<Tuple<MethodInvoker, int>> m_delayed = new List<Tuple<MethodInvoker, int>>();

        public ApplicationClass()
        {
            ExplorerApp.SetApplication(this);
            // The host's own services, which the plug-ins look up and fill.
            Services.Add(new CIPService());
            Services.Add(new Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService());
            Services.Add(new VerticalGridManager());
            Services.Add(new Connectivity.Services.Job.ImportContentSourcePropDefService());
            Services.Add(new CustomEntityHandler());
            Services.Add<Connectivity.Explorer.Foundation.Services.IChangeStateService, string>(new Connectivity.Explorer.Foundation.Services.ChangeStateService(), "FILE");
        }

        public ExplorerForm ExplorerForm { get; set; }
        public CommandConfiguration CommandConfiguration { get; } = new CommandConfiguration();
        public ExplorerTypeManager ExplorerTypeManager { get; } = new ExplorerTypeManager();
        public Connectivity.Explorer.Foundation.Capabilities Capabilities { get; } = new Connectivity.Explorer.Foundation.Capabilities();
        public ActiveControlManager ActiveControlManager { get; } = new ActiveControlManager();
        public ExtHandlerManager ExtHandlerManager { get; } = new ExtHandlerManager();
        public SaveSearchManager SaveSearchMgrLocal { get; } = new SaveSearchManagerLocal();
        public SaveSearchManager SaveSearchMgrRemote { get; } = new SaveSearchManager();
        public string Name { get; set; } = "Explorer";
        public string ProductName { get; set; } = "Explorer";
        public string Title { get; set; } = "Explorer";
        public string ForgeViewerUri { get; set; } = "about:blank";

        public event EventHandler ShellWindowLoaded;
        public event System.ComponentModel.CancelEventHandler ApplicationExiting;
        public event EventHandler<DataChangeEventArgs> DataChange;
        /// <summary>Raised after the main window refreshed its views.</summary>
        public event EventHandler FormRefreshed;

        public override Form MainForm { get => ExplorerForm ?? base.MainForm; set { base.MainForm = value; if (value is ExplorerForm ef) ExplorerForm = ef; } }

        public void RaiseShellWindowLoaded() => ShellWindowLoaded?.Invoke(this, EventArgs.Empty);
        /// <summary>Tells listeners the explorer is closing; true when one of them cancels it.</summary>
        public bool RaiseApplicationExiting()
        {
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            ApplicationExiting?.Invoke(this, e);
            return e.Cancel;
        }

        /// <summary>Tells every listener what changed, then refreshes the main window.</summary>
        public void OnDataChange(ExplorerChangeList changeList)
        {
            DataChange?.Invoke(this, new DataChangeEventArgs(changeList ?? new ExplorerChangeList()));
            ExplorerForm?.OnDataChange(changeList);
        }

        /// <summary>Reloads the folder tree and the current folder's entries.</summary>
        public void RefreshForm()
        {
            RefreshCommand.RaisePreViewRefresh();
            ExplorerForm?.RefreshAll();
            FormRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs the method on the UI thread after the given number of message-loop turns.</summary>
        public void DelayedInvoke(Delegate method, object[] args, int delay)
        {
            Control target = ExplorerForm;
            if (target != null && target.IsHandleCreated)
                target.BeginInvoke(method, args);
            else
                method.DynamicInvoke(args);
        }

        public Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection GetVdfConnection()
            => Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection;

        /// <summary>The folder where preferences of the kind live (created on first use).</summary>
        public string GetPreferenceLocation(EPreferenceLocationType type)
        {
            string dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExplorerShell", type.ToString());
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }

        public void ShowHelp(string keyword) { }
    }

    /// <summary>Static access to the running explorer.</summary>
    public static class ExplorerApp
    {
        private static ApplicationClass s_app;
        private static readonly HashSet<string> s_designExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { ".ipt", ".iam", ".idw", ".dwg", ".ipn", ".ide", ".dwf", ".dwfx", ".sldprt", ".sldasm", ".slddrw" };

        internal static void SetApplication(ApplicationClass app) { s_app = app; }

        public static ApplicationClass Application => s_app;
        public static ApplicationClass Instance => s_app;
        public static PropertyManager PropertyManager { get; } = new PropertyManager();
        public static ImageManager ImageManager { get; } = new ImageManager();
        public static ViewStyleManager ViewStyleManager { get; } = new ViewStyleManager();
        public static ShortcutMgr ShortcutMgr { get; } = new ShortcutMgr();
        /// <summary>The user's explorer preferences, kept in the user's settings folder beside the preferences file.</summary>
        public static GlobalPreferences GlobalPreferences { get; } = new GlobalPreferences(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DocumentClient", "GlobalPreferences.txt"));

        /// <summary>The office edition flag: this shell is the full edition.</summary>
        public static bool IsVaultOffice => false;
        public static bool IsVaultProfessional => true;

        public static bool IsDesiginDocument(IExplorerObject obj) => IsDesiginDocument(obj?.Name);

        public static bool IsDesiginDocument(string name)
            => !string.IsNullOrEmpty(name) && s_designExtensions.Contains(System.IO.Path.GetExtension(name));

        public static bool HasDesignDocument(ExplorerSelectionSet selectionSet)
            => selectionSet != null && selectionSet.Objects.Cast<object>().Any(o => IsDesiginDocument((o as IExplorerObject)?.Name));

        public static void UpdateDesignDocumentExtensions(object model)
        {
            if (model is IEnumerable<string> exts)
            {
                s_designExtensions.Clear();
                foreach (string e in exts) s_designExtensions.Add(e.StartsWith(".") ? e : "." + e);
            }
        }
    }

    public class DataChangeEventArgs : EventArgs
    {
        public DataChangeEventArgs(ExplorerChangeList changeList) { ChangeList = changeList; }
        public ExplorerChangeList ChangeList { get; }
    }

    /// <summary>Holds the explorer object types the plug-ins registered.</summary>
    public class ExplorerTypeManager
    {
        private readonly List<IExplorerObjectType> m_types = new List<IExplorerObjectType>();

        public void Register(IExplorerObjectType type) { if (type != null && !m_types.Contains(type)) m_types.Add(type); }
        public void Unregister(IExplorerObjectType type) => m_types.Remove(type);
        public IList<IExplorerObjectType> GetRegisteredTypes() => m_types.ToList();

        /// <summary>The object type registered for the explorer object type (or a base of it).</summary>
        public IExplorerObjectType this[Type explorerObjectType]
        {
            get
            {
                if (explorerObjectType == null) return null;
                return m_types.FirstOrDefault(t => t.Type == explorerObjectType)
                    ?? m_types.FirstOrDefault(t => t.Type != null && t.Type.IsAssignableFrom(explorerObjectType));
            }
        }
    }

    /// <summary>Controls that take part in the active-control routing of commands.</summary>
    public class ActiveControlManager
    {
        private readonly List<object> m_controls = new List<object>();
        public void AddControl(object control) { if (!m_controls.Contains(control)) m_controls.Add(control); }
        public void RemoveControl(object control) => m_controls.Remove(control);
        public IList<object> Controls => m_controls.ToList();
    }

    /// <summary>Extension handlers by gateway id: the plug-in's defaults, and those of add-ins registered beside them. A handler registered by its type is made anew for each lookup.</summary>
    public class ExtHandlerManager
    {
        private readonly Dictionary<string, List<object>> m_handlers = new Dictionary<string, List<object>>();

        public void AddCommandHandler(string gatewayId, object handler)
        {
            if (!m_handlers.TryGetValue(gatewayId, out var list)) m_handlers[gatewayId] = list = new List<object>();
            list.Add(handler);
        }

        /// <summary>
        /// The handlers registered for the gateway (the file name and class filters are not narrowed further: the default handlers
        /// take every file). Where several edit or view a file, the plug-in's handler selection dialog picks one by its name: a
        /// choice it remembers for the file type (its preference category and name) is taken without asking; Cancel gives none.
        /// </summary>
        public object[] GetCommandHandler(string gatewayId, params object[] filters)
        {
            if (!m_handlers.TryGetValue(gatewayId ?? "", out var registered)) return new object[0];
            List<object> list = registered.Select(h => h is Type t ? Activator.CreateInstance(t, true) : h).ToList();
            string mode = gatewayId == "document.edit" ? "Edit" : gatewayId == "document.view" ? "View" : null;
            Type formType = PluginLoader.Plugins.Select(p => p.GetType().Assembly.GetType("Connectivity.Explorer.Document.ExtHandlerSelectionForm")).FirstOrDefault(t => t != null);
            if (list.Count < 2 || mode == null || formType == null) return list.ToArray();
            string[] names = list.Select(h => h.GetType().GetMethod("GetEditorName", Type.EmptyTypes)?.Invoke(h, null) as string ?? h.GetType().Name).ToArray();
            object formMode = Enum.Parse(formType.Assembly.GetType(formType.FullName + "Mode", true), mode);
            using (Form form = (Form)Activator.CreateInstance(formType, formMode, names, System.IO.Path.GetExtension(filters.OfType<string>().FirstOrDefault() ?? "")))
            {
                string Text(string property) => formType.GetProperty(property).GetValue(form) as string;
                int chosen = Array.IndexOf(names, ExplorerApp.GlobalPreferences.Get(Text("PreferenceCategory"), Text("PreferenceName"), (string)null));
                if (chosen < 0 && form.ShowDialog(ExplorerApp.Application?.ExplorerForm) != DialogResult.OK) return new object[0];
                return new[] { list[chosen < 0 ? (int)formType.GetMethod("GetSelectedRadioButtonLocation").Invoke(form, null) : chosen] };
            }
        }
    }

    /// <summary>Property providers by explorer object type.</summary>
    public class PropertyManager
    {
        private readonly List<PropertyProvider> m_providers = new List<PropertyProvider>();

        public IList<PropertyProvider> Providers => m_providers;
        public void AddProvider(PropertyProvider provider) { if (provider != null && !m_providers.Contains(provider)) m_providers.Add(provider); }
        public void RemoveProvider(PropertyProvider provider) => m_providers.Remove(provider);

        public PropertyProvider GetProviderCache(Type objectType)
            => m_providers.FirstOrDefault(p => p.ObjectType == objectType)
               ?? m_providers.FirstOrDefault(p => p.ObjectType != null && objectType != null && p.ObjectType.IsAssignableFrom(objectType));

        public PropertyProvider GetProviderCopy(Type objectType) => GetProviderCache(objectType);

        public IEnumerable<PropertyProvider> GetProvidersForSearchAny(bool includeAll)
            => m_providers.Where(p => p.SearchProvider != null || includeAll).Where(p => !(p is MultiPropertyProvider)).ToList();
    }

    /// <summary>Image lists by name ("stock16x16", "stock32x32"): images by key, plug-in images merged per category and id, file-type icons by extension.</summary>
    public class ImageManager
    {
        private readonly Dictionary<string, ImageList> m_lists = new Dictionary<string, ImageList>();

        public ImageList GetImageList(string listName)
        {
            if (listName == null) listName = "stock16x16";
            if (!m_lists.TryGetValue(listName, out var list))
            {
                int size = listName.Contains("32") ? 32 : 16;
                m_lists[listName] = list = new ImageList { ImageSize = new Size(size, size), ColorDepth = ColorDepth.Depth32Bit };
            }
            return list;
        }

        /// <summary>The index of the image under the key, a generated one added when missing.</summary>
        public int GetImageIndex(string listName, string key)
        {
            ImageList list = GetImageList(listName);
            key = key ?? "";
            if (!list.Images.ContainsKey(key)) list.Images.Add(key, FrameworkImages.MakeImage(key, list.ImageSize.Width));
            return list.Images.IndexOfKey(key);
        }

        public Image GetImage(string listName, string key) => GetImageList(listName).Images[GetImageIndex(listName, key)];

        private static string Key(string category, int id) => category + "#" + id;

        /// <summary>Adds a plug-in's images to the list, each under its category and numeric id.</summary>
        public void MergeAssemblyImages<T>(string listName, string category, Connectivity.Common.ImageManager.ResourceMap<T>[] map)
        {
            ImageList list = GetImageList(listName);
            foreach (var entry in map ?? new Connectivity.Common.ImageManager.ResourceMap<T>[0])
            {
                string key = Key(category, Convert.ToInt32(entry.Id));
                if (list.Images.ContainsKey(key)) continue;
                if (entry.Image != null) list.Images.Add(key, entry.Image);
                else list.Images.Add(key, FrameworkImages.MakeImage(key, list.ImageSize.Width));
            }
        }

        public int GetImageIndex(string listName, string category, int id) => GetImageIndex(listName, Key(category, id));
        public Image GetImage(string listName, string category, int id) => GetImage(listName, Key(category, id));

        public int FindExtensionIndex(string listName, string fileName) => GetImageIndex(listName, "ext" + System.IO.Path.GetExtension(fileName ?? "").ToLowerInvariant());
        public Image FindExtensionImage(string listName, string fileName) => GetImageList(listName).Images[FindExtensionIndex(listName, fileName)];
        public string FindExtensionType(string listName, string fileName)
        {
            string ext = System.IO.Path.GetExtension(fileName ?? "").TrimStart('.');
            return ext.Length == 0 ? "File" : ext.ToUpperInvariant() + " File";
        }
    }

    /// <summary>The explorer's refresh command; its event lets plug-ins drop caches before the views reload.</summary>
    public class RefreshCommand
    {
        public static event EventHandler PreViewRefresh;
        public static void RaisePreViewRefresh() => PreViewRefresh?.Invoke(null, EventArgs.Empty);
    }
}

namespace Connectivity.Application.VaultBase
{
    using Connectivity.Explorer.Framework;
    using VDFConnection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

    /// <summary>The vault explorer's base: the vault connection, the active vault node and the sign-in events.</summary>
    public class VaultExplorerAppBase : Connectivity.Explorer.Framework.ApplicationClass
    {
        /// <summary>The running vault explorer.</summary>
        public static new ApplicationClass Instance => CommonApp.Instance as ApplicationClass;
        /// <summary>The running explorer's service registry.</summary>
        public static new ServiceRegistry Services => ((CommonApp)Instance)?.Services;
        public static Connectivity.Common.Vault.CurrentWorkingFolder CurrentWorkingFolder => Instance?.WorkingFolder;

        public VaultManager VaultManager { get; } = new VaultManager();
        public Vault ActiveVault { get; private set; }
        public List<string> ShareViewLog { get; } = new List<string>();

        public event EventHandler AppSignin;
        public event System.ComponentModel.CancelEventHandler AppSigningOut;
        public event EventHandler AppSignout;

        /// <summary>Keeps the share-view proxy's log lines.</summary>
        public void ShareViewProxyLog(object sender, string message) { lock (ShareViewLog) ShareViewLog.Add(message); }

        /// <summary>Signs in through the SDK (one user, no password check), raises AppSignin and reads the shortcuts.</summary>
        public void SignIn(string server, string vault, string user)
        {
            VDFConnection connection = Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Instance.SignIn(server, vault, user);
            VaultManager.Connection = new VaultConnection(connection);
            ActiveVault = new Vault(VaultManager.Connection.VaultName);
            AppSignin?.Invoke(this, EventArgs.Empty);
            ExplorerApp.ShortcutMgr.Load();
        }

        public void SignOut()
        {
            System.ComponentModel.CancelEventArgs signingOut = new System.ComponentModel.CancelEventArgs();
            AppSigningOut?.Invoke(this, signingOut);
            if (signingOut.Cancel) return;
            AppSignout?.Invoke(this, EventArgs.Empty);
            Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Instance.SignOut();
            // The server's enforced working folder holds for the session; the next sign-in reads it again.
            CurrentWorkingFolder?.Enforce(null, null);
            VaultManager.Connection = null;
            ActiveVault = null;
            ExplorerApp.ShortcutMgr.Load();
        }
    }

    /// <summary>The vault explorer application.</summary>
    public class ApplicationClass : VaultExplorerAppBase
    {
        public Connectivity.Common.Vault.CurrentWorkingFolder WorkingFolder { get; } = new Connectivity.Common.Vault.CurrentWorkingFolder();
        public new Connectivity.Common.Vault.CurrentWorkingFolder CurrentWorkingFolder => WorkingFolder;
    }

    public partial class VaultManager
    {
        public VaultConnection Connection { get; set; }
    }

    /// <summary>The signed-in vault session as the explorer sees it.</summary>
    public class VaultConnection
    {
        public VaultConnection(VDFConnection connection) { Connection = connection; }
        public VDFConnection Connection { get; }
        public string VaultName => Connection?.Vault ?? Stubs.Server.ServerStore.Instance.VaultName ?? "Vault";
        public string Host => Connection?.Server ?? Stubs.Server.ServerStore.Instance.Host ?? "localhost";
        public Connectivity.Proxies.Utils.SecurityContext SecurityContext { get; } = new Connectivity.Proxies.Utils.SecurityContext();
        public bool IsSignedIn() => Connection != null && Connection.IsConnected;
        /// <summary>Whether a server proxy of the product family is present: the item/change-order proxies are not.</summary>
        public bool IsProxyDiscovered(string proxyNamespace, string className) => false;
    }

    /// <summary>The vault node at the top of the folder tree; its child is the root folder "$" (as the plug-in's folder object).</summary>
    public class Vault : IExplorerTreenode
    {
        public Vault(string name) { Name = name; }
        public string Name { get; }
        public string DisplayName => Name;
        public string HelpContext => "Vault";
        public object ContainedObject => this;
        public bool HasChildren => true;
        public bool SortChildren => false;
        public IExplorerDropHandler DropHandler => null;
        public Connectivity.Request.Foundation.Currency.ImageInfo GetImage() => FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Vault);
        public void RefreshState() { }
        public IExplorerTreenode GetParent() => null;
        /// <summary>The root folder, then the user's and the shared saved searches.</summary>
        public ArrayList GetChildren() => new ArrayList(new[] { RootFolder, ExplorerApp.Instance?.SaveSearchMgrLocal.Root, ExplorerApp.Instance?.SaveSearchMgrRemote.Root }.Where(o => o != null).ToList());
        public ArrayList GetChildHierarchy() => GetChildren();
        public ArrayList GetContainedObjects() => GetChildren();
        public object RootFolder => Connectivity.Services.Document.Wrap.Folder(Stubs.Server.ServerStore.Instance.Root);
        public override string ToString() => Name;
    }

    /// <summary>The vault as an explorer object type: its tree starts at the vault node.</summary>
    public class VaultObjectType : IExplorerObjectType, ITreenodeProvider
    {
        public override Type Type => typeof(Vault);
        public override ITreenodeProvider TreenodeProvider => this;
        public IExplorerTreenode GetRootnode() => VaultExplorerAppBase.Instance?.ActiveVault;
    }


    /// <summary>The explorer's view of the SDK connection manager: the same signed-in connection.</summary>
    public class ConnectionManager
    {
        public static ConnectionManager Instance { get; } = new ConnectionManager();
        public VDFConnection Connection => Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Instance.Connection;
        public bool IsActiveUserAdministrator => Connection != null;
    }
}
