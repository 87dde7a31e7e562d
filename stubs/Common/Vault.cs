// Stand-in for the shared client vault helpers (Connectivity.Common.Vault*, .BatchPlot): working folders, download settings, preferences storage, share-view contracts (never entitled).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Connectivity.Common.Vault
{
    /// <summary>Maps vault folders ("$/A/B") to local folders. A folder without its own mapping lies under its nearest mapped parent; the root defaults to a folder in the user's documents.</summary>
    public class CurrentWorkingFolder
    {
        private readonly Dictionary<string, string> m_map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string m_enforced;

        /// <summary>Raised after a working folder has been set.</summary>
        public static event EventHandler WorkingFolderRefreshed;

        public static void RaiseWorkingFolderRefreshed() => WorkingFolderRefreshed?.Invoke(null, EventArgs.Empty);

        /// <summary>The local root used when none is set: the WORKING_FOLDER environment variable, else Documents\Workspace.</summary>
        public string DefaultRoot { get; set; } = InitialRoot();

        private static string InitialRoot()
        {
            string env = Environment.GetEnvironmentVariable("WORKING_FOLDER");
            return !string.IsNullOrEmpty(env) ? env : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Workspace");
        }

        /// <summary>Whether the server prescribes the root working folder (then it cannot be changed).</summary>
        public bool IsEnforced => m_enforced != null;

        public string Retrieve(object connection, string virtualFolder) => Retrieve(virtualFolder);

        public string Retrieve(string virtualFolder)
        {
            string path = Normalize(virtualFolder);
            lock (m_map)
            {
                if (m_map.TryGetValue(path, out string local)) return local;
                string rest = string.Empty;
                string cur = path;
                while (cur != "$")
                {
                    int cut = cur.LastIndexOf('/');
                    string name = cur.Substring(cut + 1);
                    rest = rest.Length == 0 ? name : name + System.IO.Path.DirectorySeparatorChar + rest;
                    cur = cut > 0 ? cur.Substring(0, cut) : "$";
                    if (m_map.TryGetValue(cur, out local)) return System.IO.Path.Combine(local, rest);
                }
                string root = m_enforced ?? DefaultRoot;
                return rest.Length == 0 ? root : System.IO.Path.Combine(root, rest);
            }
        }

        public void Add(object connection, string virtualFolder, string localFolder) => Add(virtualFolder, localFolder);

        public void Add(string virtualFolder, string localFolder)
        {
            string path = Normalize(virtualFolder);
            if (path == "$" && m_enforced != null) return;
            lock (m_map)
            {
                if (string.IsNullOrEmpty(localFolder)) m_map.Remove(path);
                else m_map[path] = localFolder.TrimEnd('\\', '/');
            }
        }

        public void Remove(object connection, string virtualFolder) { lock (m_map) m_map.Remove(Normalize(virtualFolder)); }

        /// <summary>Drops the folder's own mapping, so it lies under its parent's again.</summary>
        public void Clear(object connection, string virtualFolder) => Remove(connection, virtualFolder);

        /// <summary>Whether the text is a usable local folder path (rooted, no invalid characters).</summary>
        public static bool ValidateDirectoryName(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0) return false;
            try { return System.IO.Path.IsPathRooted(path) && System.IO.Path.GetFullPath(path).Length > 0; }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is System.Security.SecurityException || ex is PathTooLongException) { return false; }
        }

        /// <summary>Fixes the root working folder to the server's location and drops the other mappings; none (at sign-out) lifts it.</summary>
        public void Enforce(object connection, string localRoot)
        {
            if (string.IsNullOrEmpty(localRoot)) { lock (m_map) m_enforced = null; return; }
            lock (m_map) { m_map.Clear(); m_enforced = localRoot.TrimEnd('\\', '/'); }
            RaiseWorkingFolderRefreshed();
        }

        public IDictionary<string, string> Mappings { get { lock (m_map) return new Dictionary<string, string>(m_map); } }

        private static string Normalize(string virtualFolder)
        {
            string p = (virtualFolder ?? "$").Replace('\\', '/').TrimEnd('/');
            return p.Length == 0 ? "$" : p;
        }
    }

    /// <summary>Where per-user settings files of the client and of companion applications are kept.</summary>
    public static class VaultPreferences
    {
        public enum StorageAppType { Vdf, Inventor, Utility, Explorer }
        public enum StorageServerType { ServerSpecific, VaultServers, ServerAndVault, Info, Common }

        private static string Root => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DocumentClient");

        public static string GetStorageRoot(StorageAppType app, StorageServerType type, string server, string vault)
        {
            string dir = System.IO.Path.Combine(Root, app.ToString());
            switch (type)
            {
                case StorageServerType.ServerSpecific: dir = System.IO.Path.Combine(dir, "Servers", Safe(server)); break;
                case StorageServerType.VaultServers:
                case StorageServerType.ServerAndVault: dir = System.IO.Path.Combine(dir, "Servers", Safe(server), "Vaults", Safe(vault)); break;
                default: dir = System.IO.Path.Combine(dir, type.ToString()); break;
            }
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The storage root for the signed-in server; loginPreferences may carry Server and Vault properties.</summary>
        public static string GetStorageRoot(StorageAppType app, StorageServerType type, object loginPreferences)
        {
            string server = loginPreferences?.GetType().GetProperty("Server")?.GetValue(loginPreferences) as string;
            string vault = loginPreferences?.GetType().GetProperty("VaultName")?.GetValue(loginPreferences) as string
                ?? loginPreferences?.GetType().GetProperty("Vault")?.GetValue(loginPreferences) as string;
            return GetStorageRoot(app, type, server, vault);
        }

        /// <summary>The file holding the user's project-file choice for the server and vault.</summary>
        public static string GetUserProjectStorageFilePath(StorageAppType app, StorageServerType type, string server, string vault) =>
            System.IO.Path.Combine(GetStorageRoot(app, type, server, vault), "UserProjects.xml");

        private static string Safe(string s)
        {
            s = string.IsNullOrEmpty(s) ? "default" : s;
            foreach (char c in System.IO.Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
            return s;
        }
    }

    /// <summary>Whether the internet can be reached.</summary>
    public class NetworkConnectivity
    {
        public bool IsInternetAvailable
        {
            get
            {
                try { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); }
                catch (Exception) { return false; }
            }
        }
    }

    public static class VaultCommon
    {
        /// <summary>Runs the action; a refusal for lack of permission (server error 303) is ignored.</summary>
        public static void ExecuteActionIgnorePermissionException(Action action)
        {
            try { action(); }
            catch (Exception ex) when (IsPermissionError(ex)) { }
        }

        private static bool IsPermissionError(Exception ex)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                object code = e.GetType().GetProperty("ErrorCode")?.GetValue(e);
                if (code != null && Convert.ToInt32(code) == 303) return true;
                if (e is UnauthorizedAccessException) return true;
            }
            return false;
        }
    }

    /// <summary>Texts of the shared vault views.</summary>
    public static class Resource
    {
        public static string ShareViewProgressTitle => "Share View";
        public static string ShareViewProcessing => "Processing {0}...";
    }
}

namespace Connectivity.Common
{
    /// <summary>How a download treats local files: overwrite without asking, or ask with the named prompts (answers kept until ResetResponses).</summary>
    public class DownloadSettings
    {
        public DownloadSettings(bool forceOverwrite, string checkedOutFilePromptKey, string newerFilePromptKey)
            : this(forceOverwrite, checkedOutFilePromptKey, newerFilePromptKey, null) { }

        public DownloadSettings(bool forceOverwrite, string checkedOutFilePromptKey, string newerFilePromptKey, string olderFilePromptKey)
        {
            ForceOverwrite = forceOverwrite;
            CheckedOutFilePromptKey = checkedOutFilePromptKey;
            NewerFilePromptKey = newerFilePromptKey;
            OlderFilePromptKey = olderFilePromptKey;
        }

        public bool ForceOverwrite { get; set; }
        public string CheckedOutFilePromptKey { get; }
        public string NewerFilePromptKey { get; }
        public string OlderFilePromptKey { get; }
        /// <summary>The answer kept for checked-out local files (YesToAll/NoToAll are reused).</summary>
        public EPromptResponse CheckedOutFileResponse { get; set; } = EPromptResponse.None;
        /// <summary>The answer kept for newer local files.</summary>
        public EPromptResponse NewerFileResponse { get; set; } = EPromptResponse.None;
        /// <summary>The answer kept for older local files.</summary>
        public EPromptResponse OlderFileResponse { get; set; } = EPromptResponse.None;

        public void ResetResponses() { CheckedOutFileResponse = NewerFileResponse = OlderFileResponse = EPromptResponse.None; }
    }

}

namespace Connectivity.Common.Vault.Util
{
    public static class RegistryUtil
    {
        public enum Root { LocalMachine, CurrentUser, ClassesRoot, Users }

        /// <summary>The value from the registry, or null where it (or the registry) is missing.</summary>
        public static object GetValue(Root root, string keyPath, string valueName)
        {
            try
            {
                RegistryKey hive = root == Root.CurrentUser ? Registry.CurrentUser : root == Root.ClassesRoot ? Registry.ClassesRoot : root == Root.Users ? Registry.Users : Registry.LocalMachine;
                using (RegistryKey key = hive.OpenSubKey(keyPath ?? string.Empty)) return key?.GetValue(valueName);
            }
            catch (Exception) { return null; }
        }
    }
}

namespace Connectivity.Common.Vault.Interfaces
{
    /// <summary>Asks whether a file held at a remote site may be synchronized before use.</summary>
    public interface IMultiSiteSyncProvider
    {
        /// <summary>True when the file may be synchronized with the remote site (the user may be asked).</summary>
        bool AskToAllowSynchWithRemoteSite(object contextObject, string fileName);
    }
}

namespace Connectivity.Common.Vault.Interfaces.ShareView
{
    public enum ReasonCode { GENERIC, GENERIC_ERROR, EXCEPTION, HTTP_ERROR, GENERATOR_EXCEPTION, NOTHING_TO_PUBLISH, LAYOUT_NOT_INITIALIZED, APPLICATION_UNAVAILABLE }
    public enum StatusCode { SUCCESS, FAILED, CANCELED, Success = SUCCESS }
    public enum ServiceEntitlement { Unknown, Entitled, NotEntitled, Canceled, WebServiceError, Error, Other }
    public enum SharedViewsErrorType { UnexpectedError, Other }
    public enum ShareViewsOptionMode { ImmediatelyShare, Inventor, InventorOptions, AutoCADOptions, ListOfOption }

    public interface IUploadFileResponse
    {
        StatusCode Status { get; }
        ReasonCode Reason { get; }
        string UploadedFileID { get; }
        string UploadedFileURL { get; }
        string UploadedFileThumbnailURL { get; }
        System.Net.HttpStatusCode HttpResponseCode { get; }
        Exception Exception { get; }
    }

    /// <summary>The client of the cloud shared-views service.</summary>
    public interface IShareViewProxy
    {
        event EventHandler<string> OnLog;
        bool UseEntitlementCheck { get; }
        bool? ReadyToExecute { get; }
        bool SSOLogin();
        ServiceEntitlement GetServiceEntitlement();
        IUploadFileResponse UploadFile(string filePath);
        void ReloadSharedViews();
        void DisplayErrorInSharedViewsPanel(SharedViewsErrorType errorType);
    }

    public static class ShareViewProxyFactory
    {
        public static IShareViewProxy CreateInstance(IntPtr ownerWindow) => new OfflineShareViewProxy();

        /// <summary>Sign-in is a plain stand-in (the one user is signed in); the entitlement check refuses, so nothing is uploaded.</summary>
        private class OfflineShareViewProxy : IShareViewProxy
        {
            public event EventHandler<string> OnLog;
            public bool UseEntitlementCheck => true;
            public bool? ReadyToExecute => false;
            public bool SSOLogin() { OnLog?.Invoke(this, "Signed in to the shared views service."); return true; }
            public ServiceEntitlement GetServiceEntitlement() => ServiceEntitlement.NotEntitled;
            public IUploadFileResponse UploadFile(string filePath)
            {
                OnLog?.Invoke(this, "Upload refused: not entitled.");
                return new Response();
            }
            public void ReloadSharedViews() { }
            public void DisplayErrorInSharedViewsPanel(SharedViewsErrorType errorType) => OnLog?.Invoke(this, "Shared views error: " + errorType);
        }

        private class Response : IUploadFileResponse
        {
            public StatusCode Status => StatusCode.FAILED;
            public ReasonCode Reason => ReasonCode.APPLICATION_UNAVAILABLE;
            public string UploadedFileID => null;
            public string UploadedFileURL => null;
            public string UploadedFileThumbnailURL => null;
            public System.Net.HttpStatusCode HttpResponseCode => System.Net.HttpStatusCode.Forbidden;
            public Exception Exception => null;
        }
    }
}

namespace Connectivity.Common.BatchPlot
{
    /// <summary>An object that can be plotted with the versions that go with it.</summary>
    public interface IPlotable
    {
        List<Connectivity.Services.Document.FileVersion> GetReleatedFileVersions();
        List<Connectivity.Services.Document.FileVersion> GetFileVersions();
        string LifeCycleState { get; }
    }

    /// <summary>A print handler: finds the versions to print along with the given ones.</summary>
    public interface IPrintHandler
    {
        Dictionary<Connectivity.Services.Document.FileVersion, List<Connectivity.Services.Document.FileVersion>> GetRelatedFiles(List<Connectivity.Services.Document.FileVersion> files, bool includeChildren);
    }
}
