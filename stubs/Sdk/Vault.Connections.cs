// Stand-in for the client SDK's connection: the signed-in session on the in-memory server, its configuration, folders and working folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Interfaces;
using Stubs.Server;
using WS = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    /// <summary>The signed-in session on the server: who, where, and the managers that read the store through it.</summary>
    public class Connection
    {
        internal Connection(string server, string vault, string userName)
        {
            Server = server; Vault = vault; UserName = userName;
            ConfigurationManager = new ConfigurationManager(this);
            FolderManager = new FolderManager(this);
            WorkingFoldersManager = new WorkingFoldersManager(this);
            FileManager = new FileManager(this);
            PropertyManager = new PropertyManager(this);
            WebServiceManager = new Autodesk.Connectivity.WebServicesTools.WebServiceManager();
            IsConnected = true;
        }

        ServerStore Store => ServerStore.Instance;
        public string Server { get; }
        public string Vault { get; }
        public string UserName { get; }
        /// <summary>The id of the signed-in user.</summary>
        public long UserID => Store.CurrentUser.Id;
        public bool IsConnected { get; internal set; }
        /// <summary>The web services of the server.</summary>
        public Autodesk.Connectivity.WebServicesTools.WebServiceManager WebServiceManager { get; }
        public ConfigurationManager ConfigurationManager { get; }
        public FolderManager FolderManager { get; }
        public WorkingFoldersManager WorkingFoldersManager { get; }
        public FileManager FileManager { get; }
        public PropertyManager PropertyManager { get; }
        public override string ToString() => UserName + "@" + Server + "/" + Vault;
    }

    /// <summary>The entity classes of the connection: the server's, plus those the client registers for itself.</summary>
    public class ConfigurationManager
    {
        readonly Connection m_connection;
        readonly Dictionary<string, EntityClass> m_internal = new Dictionary<string, EntityClass>(StringComparer.OrdinalIgnoreCase);
        internal ConfigurationManager(Connection connection) { m_connection = connection; }

        static IEnumerable<EntityClass> BuiltIn()
        {
            yield return new EntityClass("FILE", "File", "FILE", "Files");
            yield return new EntityClass("FLDR", "Folder", "FLDR", "Folders");
            yield return new EntityClass("CUSTENT", "Custom Object", "CUSTENT", "Custom Objects");
            yield return new EntityClass("LINK", "Link", "LINK", "Links");
        }

        static IEnumerable<EntityClass> Custom() =>
            ServerStore.Instance.EntityClasses.Values.Where(c => c.Active).Select(c => new EntityClass(c.Name, c.DispName, "CUSTENT", c.PluralName));

        /// <summary>The server's entity classes: the built-in ones and the active custom object classes.</summary>
        public IEnumerable<EntityClass> GetEntityClasses() => BuiltIn().Concat(Custom()).ToList();

        /// <summary>The class of that id, or null when there is none.</summary>
        public EntityClass GetEntityClass(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            lock (m_internal) if (m_internal.TryGetValue(id, out var c)) return c;
            return GetEntityClasses().FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Whether the server keeps revisions (this one keeps versions only).</summary>
        public bool SupportsRevisions => false;

        /// <summary>Registers a class known to this client only (for example saved searches).</summary>
        public EntityClass AddInternalEntityClass(string id, string displayName)
        {
            lock (m_internal)
            {
                if (!m_internal.TryGetValue(id, out var c)) m_internal[id] = c = new EntityClass(id, displayName, id) { IsInternal = true };
                return c;
            }
        }
    }

    /// <summary>Reads files of the server.</summary>
    public class FileManager
    {
        readonly Connection m_connection;
        internal FileManager(Connection connection) { m_connection = connection; }

        /// <summary>For each iteration id, its file iteration (null when there is none).</summary>
        public IDictionary<long, FileIteration> GetFilesByIterationIds(IEnumerable<long> iterationIds)
        {
            var result = new Dictionary<long, FileIteration>();
            foreach (var id in iterationIds ?? Enumerable.Empty<long>())
                result[id] = ServerStore.Instance.Versions.TryGetValue(id, out var v) ? new FileIteration(m_connection, new WS.File(v)) : null;
            return result;
        }

        /// <summary>Reads the parent folders of the files in one go (they are read live from the store, so nothing is kept).</summary>
        public IDictionary<FileIteration, Folder> LoadParentFolders(IEnumerable<FileIteration> files)
        {
            var result = new Dictionary<FileIteration, Folder>();
            foreach (var f in files ?? Enumerable.Empty<FileIteration>()) if (f != null && !result.ContainsKey(f)) result[f] = f.Parent;
            return result;
        }
    }

    /// <summary>Reads the property definitions of the server.</summary>
    public class PropertyManager
    {
        readonly Connection m_connection;
        internal PropertyManager(Connection connection) { m_connection = connection; }

        /// <summary>The property definitions of an entity class (the given ones, else all; only active ones unless IncludeAll).</summary>
        public global::Connectivity.Request.Foundation.Currency.PropertyDefinitionDictionary GetPropertyDefinitions(string entityClassId, IEnumerable<string> systemNames,
            global::Connectivity.Request.Foundation.Currency.PropertyDefinitionFilter filter)
        {
            var request = new global::Connectivity.Request.Foundation.Requests.GetPropertyDefinitions(m_connection, entityClassId)
            {
                FilterByActive = filter != global::Connectivity.Request.Foundation.Currency.PropertyDefinitionFilter.IncludeAll
            };
            request.Execute();
            if (systemNames == null) return request.Result;
            var names = new HashSet<string>(systemNames, StringComparer.OrdinalIgnoreCase);
            return new global::Connectivity.Request.Foundation.Currency.PropertyDefinitionDictionary(request.Result.Values.Where(d => names.Contains(d.SystemName)));
        }
    }

    /// <summary>Reads the folder tree of the server.</summary>
    public class FolderManager
    {
        readonly Connection m_connection;
        internal FolderManager(Connection connection) { m_connection = connection; }

        Folder Wrap(FolderRec rec) => new Folder(m_connection, new WS.Folder(rec));

        /// <summary>The root folder "$".</summary>
        public Folder RootFolder => Wrap(ServerStore.Instance.Root);

        /// <summary>The sub folders of a folder; cloaked ones only when asked for.</summary>
        public IEnumerable<Folder> GetChildFolders(Folder parent, bool includeCloaked = false) =>
            ServerStore.Instance.ChildFolders(parent.Id).Where(f => includeCloaked || !f.Cloaked).Select(Wrap).ToList();

        /// <summary>For each folder, its sub folders (with recurse, all descendants).</summary>
        public Dictionary<Folder, IEnumerable<Folder>> GetChildFolders(IEnumerable<Folder> folders, bool recurse, bool includeCloaked)
        {
            var result = new Dictionary<Folder, IEnumerable<Folder>>();
            foreach (var folder in folders ?? Enumerable.Empty<Folder>())
            {
                if (folder == null || result.ContainsKey(folder)) continue;
                IEnumerable<FolderRec> recs = recurse ? ServerStore.Instance.DescendantFolders(folder.Id) : ServerStore.Instance.ChildFolders(folder.Id);
                result[folder] = recs.Where(f => includeCloaked || !f.Cloaked).Select(Wrap).ToList();
            }
            return result;
        }
    }

    /// <summary>
    /// Where the vault's files go on this machine: the application's working folder mappings (the shell's current working
    /// folder: mapped folders, else the root working folder plus the vault path); without an application, the server's
    /// "WorkingFolder" setting or the user's documents\Vault, mirrored by the vault folder tree.
    /// </summary>
    public class WorkingFoldersManager
    {
        readonly Connection m_connection;
        internal WorkingFoldersManager(Connection connection) { m_connection = connection; }

        /// <summary>The local folder of a vault folder path ("$/A/B").</summary>
        FolderPathAbsolute GetWorkingFolder(string vaultPath)
        {
            var mappings = global::Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder;
            if (mappings != null) return new FolderPathAbsolute(mappings.Retrieve(m_connection, vaultPath));
            string root = ServerStore.Instance.GetSetting("WorkingFolder", null);
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Vault");
            string rel = (vaultPath ?? "$").Replace('\\', '/').TrimStart('$').Trim('/');
            return new FolderPathAbsolute(rel.Length == 0 ? root : Path.Combine(root, rel.Replace('/', Path.DirectorySeparatorChar)));
        }

        /// <summary>The local path of a file in the working folder of its vault folder.</summary>
        public FilePathAbsolute GetPathOfFileInWorkingFolder(FileIteration file)
        {
            var master = ServerStore.Instance.GetFile(file.EntityMasterId);
            return GetWorkingFolder(ServerStore.Instance.FolderPath(master.FolderId)).Combine(file.EntityName);
        }
    }

    /// <summary>Supplies content-source property definitions from a file the user picks in the vault.</summary>
    public class VaultImportContentSourcePropDefProvider : global::Connectivity.Request.Document.Request.File.IImportContentSourcePropDefProvider
    {
        public string MenuItemCaption => "Import from server file...";

        public bool SupportsContentSourceProvider(global::Connectivity.Request.Document.Request.File.ContentSourceProvider csProvider) => true;

        /// <summary>The user picks a vault file; it is downloaded to a temporary folder and its property definitions read.</summary>
        public bool GetContentSourcePropDefs(System.Windows.Forms.Control parent, string eclassId, global::Connectivity.Request.Document.Request.File.ContentSourceProvider initialcsProvider,
            out global::Connectivity.Request.Document.Request.File.ContentSourceProvider csProvider, out string sourceDisplayName, out string sourceFullName,
            out List<global::Connectivity.Request.Foundation.Currency.ContentSourcePropertyDefinition> results, out string errorMessage)
        {
            csProvider = initialcsProvider; sourceDisplayName = string.Empty; sourceFullName = string.Empty; errorMessage = string.Empty;
            results = new List<global::Connectivity.Request.Foundation.Currency.ContentSourcePropertyDefinition>();
            var connection = Vault.Library.ConnectionManager.Instance.Connection;
            if (connection == null) return false;
            var settings = new Vault.Forms.Settings.SelectEntitySettings { DialogCaption = MenuItemCaption, MultipleSelect = false };
            settings.ActionableEntityClassIds.Add("FILE");
            var selected = Vault.Forms.Library.SelectEntity(connection, settings)?.SelectedEntities?.OfType<FileIteration>().FirstOrDefault();
            if (selected == null) return false;
            string dir = Path.Combine(Path.GetTempPath(), "VaultImport", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string local = ServerStore.Instance.Download(selected.EntityIterationId, dir);
            var request = new global::Connectivity.Request.Foundation.Requests.GetContentSourcePropertyDefinitionsFromFile(connection, eclassId, local);
            request.Execute();
            if (!request.Result.Success) { errorMessage = request.Result.FailureMessage; return false; }
            results.AddRange(request.Result.CSPropDefs);
            if (results.Count > 0) csProvider = results[0].Provider;
            sourceDisplayName = selected.EntityName;
            sourceFullName = ServerStore.Instance.FilePath(selected.EntityMasterId);
            return true;
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Library
{
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

    /// <summary>The current connection: sign-in creates it (one user with all rights, no password check), sign-out ends it.</summary>
    public class ConnectionManager
    {
        public static ConnectionManager Instance { get; } = new ConnectionManager();

        /// <summary>The signed-in connection, or null.</summary>
        public Connection Connection { get; private set; }

        /// <summary>Raised after the connection changed (sign-in or sign-out).</summary>
        public event EventHandler ConnectionChanged;

        /// <summary>Signs in to the server as its one user; the user name given is only shown.</summary>
        public Connection SignIn(string server = null, string vault = null, string userName = null)
        {
            var store = ServerStore.Instance;
            Connection = new Connection(string.IsNullOrEmpty(server) ? store.Host : server, string.IsNullOrEmpty(vault) ? store.VaultName : vault,
                string.IsNullOrEmpty(userName) ? store.CurrentUser.Name : userName);
            ConnectionChanged?.Invoke(this, EventArgs.Empty);
            return Connection;
        }

        public void SignOut()
        {
            if (Connection != null) Connection.IsConnected = false;
            Connection = null;
            ConnectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Whether the server offers a product edition: an entitlement check, so never.</summary>
        public static bool IsProductSupported(string server, object productRequirement) => false;
    }

    /// <summary>The registered entity operation providers, by entity class id.</summary>
    public static class EntityOperationRegistration
    {
        static readonly Dictionary<string, IEntityOperationProvider> s_providers = new Dictionary<string, IEntityOperationProvider>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers the provider for each class it supports (a later one replaces an earlier one).</summary>
        public static void AddProvider(IEntityOperationProvider provider)
        {
            if (provider?.SupportedEntityClasses == null) return;
            lock (s_providers) foreach (var id in provider.SupportedEntityClasses) s_providers[id] = provider;
        }

        public static IEntityOperationProvider GetProvider(string entityClassId)
        {
            lock (s_providers) return entityClassId != null && s_providers.TryGetValue(entityClassId, out var p) ? p : null;
        }
    }

    /// <summary>Makes stable ids for client-side entities from their class and name.</summary>
    public static class EntityIDGenerator
    {
        /// <summary>A negative id (server ids are positive), the same for the same class and name.</summary>
        public static long Generate(EntityClass entityClass, string name)
        {
            string key = (entityClass?.Id ?? string.Empty) + "\u0001" + (name ?? string.Empty);
            long h = 1469598103934665603L;
            unchecked { foreach (char c in key) { h ^= c; h *= 1099511628211L; } }
            return -(Math.Abs(h % (long.MaxValue - 2)) + 2);
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods
{
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

    /// <summary>Vault-wide and system-wide options, kept in the server's settings.</summary>
    public static class KnowledgeVaultServiceMethods
    {
        public static string GetVaultOption(Connection connection, string name) => ServerStore.Instance.GetSetting("Vault." + name, null);
        public static void SetVaultOption(Connection connection, string name, string value) => ServerStore.Instance.SetSetting("Vault." + name, value);
        public static string GetSystemOption(Connection connection, string name) => ServerStore.Instance.GetSetting("System." + name, null);
        public static void SetSystemOption(Connection connection, string name, string value) => ServerStore.Instance.SetSetting("System." + name, value);
    }
}
