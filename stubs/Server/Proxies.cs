// Stand-in for the client proxy layer: the services the plug-in calls, reading and writing the in-memory ServerStore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;
using Connectivity.Services.Document;
using VConn = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Proxies.Utils
{
    /// <summary>The security context of a connection (one signed-in user with all rights).</summary>
    public class SecurityContext
    {
        public SecurityContext() { UserId = ServerStore.Instance.CurrentUser.Id; UserName = ServerStore.Instance.CurrentUser.Name; }
        public long UserId { get; set; }
        public long UserID => UserId;
        public string UserName { get; set; }
        public string RemoteHost { get; set; } = ServerStore.Instance.Host;
        public string Ticket { get; set; } = Guid.NewGuid().ToString();
        public string VaultName { get; set; } = ServerStore.Instance.VaultName;
    }
    public enum TreeOperation { NEWFILE, NEWFOLDER, RENAME, DELETE }
}

namespace Connectivity.Proxies.Document
{
    public class DocumentServiceProxy
    {
        public enum FileClassification
        {
            None, ConfigurationFactory, ConfigurationMember, ContentFile, ContentMasterFile, Design, DesignDocument, DesignElement,
            DesignRepresentation, DesignSubstitute, DesignVisualization, DesignVisualizationAttachment, Drawing, Library,
            LibraryDesignVisualizationAttachment, LibraryFile, Manufacturer, Presentation, Reference, VaultFile
        }
        public enum FileStatus { Unknown, UpToDate, NeedsUpdating, Exclusive, CheckedOut, CheckedIn }
        public enum PropertyTypeEnum { String, Number, Datetime, Boolean }
    }

    /// <summary>The document service of one connection: folder, file, version, label, setting, ACL and purge services over the store.</summary>
    public class Service<T> where T : Connectivity.Services.Document.Purge.Restriction, new()
    {
        public Service(Factory factory, Connectivity.Proxies.Utils.SecurityContext securityContext)
        {
            Factory = factory ?? new Factory();
            Factory.Current = Factory;
            SecurityContext = securityContext;
        }
        public Factory Factory { get; }
        public Connectivity.Proxies.Utils.SecurityContext SecurityContext { get; }
        /// <summary>Raised before each call (the plug-in hooks it).</summary>
        public EventHandler BeginCall { get; set; }
        public Folders FolderServices => Folders.Instance;
        public Files FileServices => Files.Instance;
        public FileVersions FileVersionServices => FileVersions.Instance;
        public Labels LabelServices => Labels.Instance;
        public KnowledgeVaults KnowledgeVaultServices => KnowledgeVaults.Instance;
        public Acls AclServices => Acls.Instance;
        public PurgeServer<T> PurgeServices { get; } = new PurgeServer<T>();
    }
}

namespace Connectivity.Proxies.Document
{
    /// <summary>Document service calls reached with a connection (DocumentServiceMethods.Instance), and the interfaces of downloadable objects.</summary>
    public class DocumentServiceMethods
    {
        public static DocumentServiceMethods Instance { get; } = new DocumentServiceMethods();

        /// <summary>Decides, per file, whether a replicated file may be fetched from another site.</summary>
        public interface IMultiSiteSyncProvider : global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider { }
        /// <summary>An explorer object that can be downloaded.</summary>
        public interface IDownloadable
        {
            void Download(string directory, string filename);
            long DownloadSize { get; }
        }
        /// <summary>An explorer object that can give a URL to itself.</summary>
        public interface IUrlGenerator
        {
            Uri GenerateUrl(object tagData);
            bool IsUrlAvailable(object tagData);
        }

        static ServerStore Store => ServerStore.Instance;
        public global::Autodesk.Connectivity.WebServices.File GetFileById(VConn connection, long fileId) => new global::Autodesk.Connectivity.WebServices.File(Store.GetVersion(fileId));
        public global::Autodesk.Connectivity.WebServices.FileArray[] GetFilesByMasterIds(VConn connection, long[] masterIds) =>
            masterIds.Select(id => new global::Autodesk.Connectivity.WebServices.FileArray(Store.GetFile(id).Versions.Select(v => new global::Autodesk.Connectivity.WebServices.File(v)).ToArray())).ToArray();
        public global::Autodesk.Connectivity.WebServices.ByteArray[] GetDownloadTicketsByFileIds(VConn connection, long[] fileIds) =>
            fileIds.Select(id => new global::Autodesk.Connectivity.WebServices.ByteArray { VersionId = id, Bytes = BitConverter.GetBytes(id) }).ToArray();
        /// <summary>Archiving needs an entitlement this server never has: archiving and cancelling it mark nothing and refuse (303).</summary>
        public void ArchiveFilesVersionsByMasterIds(VConn connection, long[] masterIds) => RefuseArchive();
        public void RestoreArchiveCandidateFilesByMasterIds(VConn connection, long[] masterIds) { RefuseArchive(); foreach (var id in masterIds) { Store.GetFile(id).ArchiveStatus = 0; Store.RaiseChanged("File", id); } }
        public void ArchiveFolders(VConn connection, long[] folderIds) => RefuseArchive();
        public void RestoreArchiveCandidateFolders(VConn connection, long[] folderIds) { RefuseArchive(); foreach (var id in folderIds) { Store.GetFolder(id).ArchiveStatus = 0; Store.RaiseChanged("Folder", id); } }
        static void RefuseArchive()
        {
            if (!Store.IsEntitled("Archive")) throw ServerStore.Error(ErrorCodes.NoPermission, "Archiving is not available on this server.");
        }
        /// <summary>Purges all but the latest version of every file in the folders and below.</summary>
        public void PurgeAllFilesFromFolders(VConn connection, long[] folderIds)
        {
            foreach (var id in folderIds)
                foreach (var fid in new[] { id }.Concat(Store.DescendantFolders(id).Select(f => f.Id)))
                    foreach (var f in Store.FilesInFolder(fid)) Store.PurgeVersions(f.MasterId, 1);
        }
    }
}

namespace Connectivity.Proxies.Utils
{
    /// <summary>Compares a file's check-out location with a local path before a download.</summary>
    public static class NormalizedPath
    {
        public enum ReturnCode { Allowed, NotCheckedOut, CheckedOutHereSamePath, CheckedOutElsewhere, ExistsAndReplaceable }
        /// <summary>A download is allowed unless the file is checked out to this same local path (on this machine), where it would overwrite the edits.</summary>
        public static bool AllowFileDownload(string checkedOutSpec, string localPath, string checkedOutMachine, out ReturnCode code)
        {
            if (string.IsNullOrEmpty(checkedOutSpec)) { code = ReturnCode.NotCheckedOut; return true; }
            bool sameMachine = string.Equals(checkedOutMachine, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            bool samePath = string.Equals(Normalize(checkedOutSpec), Normalize(localPath), StringComparison.OrdinalIgnoreCase);
            if (!sameMachine || !samePath) { code = ReturnCode.CheckedOutElsewhere; return true; }
            code = System.IO.File.Exists(localPath) && (System.IO.File.GetAttributes(localPath) & System.IO.FileAttributes.ReadOnly) != 0 ? ReturnCode.ExistsAndReplaceable : ReturnCode.CheckedOutHereSamePath;
            return false;
        }
        public static string Normalize(string path) => (path ?? "").Replace('\\', '/').TrimEnd('/');
    }

    /// <summary>Limits of multi-part (MIME) service calls.</summary>
    public static class ResourcePartsUtils { public const int MaxMimeParts = 100; }
}

namespace Connectivity.Proxies.Security
{
    public class SecurityServiceProxy
    {
        /// <summary>A restriction on an ACL update.</summary>
        public class SecRestric
        {
            public SecRestric(long entityId, int code, string message) { EntityId = entityId; Code = code; Message = message; }
            public long EntityId { get; }
            public int Code { get; }
            public string Message { get; }
        }
    }
}

namespace Connectivity.Proxies.Item
{
    /// <summary>Reads an object from an XML file (a new one when the file is missing or unreadable) and writes it back.</summary>
    public static class XmlPersister
    {
        public static object Acquire(Type type, string file)
        {
            try
            {
                if (System.IO.File.Exists(file))
                    using (var s = System.IO.File.OpenRead(file)) return new System.Xml.Serialization.XmlSerializer(type).Deserialize(s);
            }
            catch (InvalidOperationException) { }
            return Activator.CreateInstance(type);
        }
        public static void Persist(object value, string file)
        {
            using (var s = System.IO.File.Create(file)) new System.Xml.Serialization.XmlSerializer(value.GetType()).Serialize(s, value);
        }
    }
}
