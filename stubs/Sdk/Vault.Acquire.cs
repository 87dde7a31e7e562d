// Stand-in for the client SDK's file acquisition: gathers the files of the chosen entities, downloads them from the server store into the working folder, checks them out, and reports each result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Models;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Stubs.Server;
using WS = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Settings
{
    /// <summary>What to acquire (entities, or files with their own option), where to, and how to resolve conflicts.</summary>
    public class AcquireFilesSettings
    {
        /// <summary>What is done with a file.</summary>
        [Flags]
        public enum AcquisitionOption { None = 0, Download = 1, Checkout = 2, DownloadAndCheckout = Download | Checkout, OnlyDownload = 4 | Download }

        /// <summary>Whether files are first synchronised with a remote site (one site here, so nothing to do).</summary>
        public enum SyncWithRemoteSite { Active, Never }

        /// <summary>How conflicts with local files are resolved.</summary>
        public class AcquireFileResolutionOptions
        {
            /// <summary>What happens to a local copy that already exists.</summary>
            public enum OverwriteOptions { NotOverwriteFilesOlder, ForceOverwriteAll, NoOverwrite }

            /// <summary>Whether references in the acquired files are updated, and the vault status with them.</summary>
            public class UpdateReferences { public bool UpdateVaultStatus { get; set; } }

            public OverwriteOptions OverwriteOption { get; set; } = OverwriteOptions.NotOverwriteFilesOlder;
            public SyncWithRemoteSite SyncWithRemoteSiteSetting { get; set; } = SyncWithRemoteSite.Active;
            public UpdateReferences UpdateReferencesModel { get; } = new UpdateReferences();
        }

        /// <summary>Which related files are gathered with the chosen ones.</summary>
        public class RelationshipGatheringOptions
        {
            /// <summary>Relationship options for files.</summary>
            public class FileRelationships
            {
                public bool IncludeChildren { get; set; }
                public bool RecurseChildren { get; set; } = true;
                public bool IncludeAttachments { get; set; }
                public bool IncludeParents { get; set; }
                public bool IncludeHiddenEntities { get; set; }
            }
            public FileRelationships FileRelationshipSettings { get; } = new FileRelationships();
        }

        internal readonly List<IEntity> Entities = new List<IEntity>();
        internal readonly List<KeyValuePair<FileIteration, AcquisitionOption>> Files = new List<KeyValuePair<FileIteration, AcquisitionOption>>();

        public AcquireFilesSettings(Connection connection) { Connection = connection; }

        public Connection Connection { get; }
        /// <summary>When set, the files go under this folder (keeping their vault layout below the folder they share) instead of the working folder.</summary>
        public FolderPathAbsolute LocalPath { get; set; }
        public AcquisitionOption DefaultAcquisitionOption { get; set; } = AcquisitionOption.Download;
        public AcquireFileResolutionOptions OptionsResolution { get; } = new AcquireFileResolutionOptions();
        public RelationshipGatheringOptions OptionsRelationshipGathering { get; } = new RelationshipGatheringOptions();
        /// <summary>When true the chosen iterations are acquired as they are, not their latest versions.</summary>
        public bool HistoricalMode { get; set; } = true;
        /// <summary>The model that turned the selection into file operations (set by AcquireFilesModel.AttachToSettings).</summary>
        public AcquireFilesModel Model { get; internal set; }

        public void AddEntityToAcquire(IEntity entity) { if (entity != null) Entities.Add(entity); }
        public void AddEntityToAcquire(IEnumerable<IEntity> entities) { foreach (var e in entities ?? Enumerable.Empty<IEntity>()) AddEntityToAcquire(e); }
        public void AddFileToAcquire(FileIteration file, AcquisitionOption option) { if (file != null) Files.Add(new KeyValuePair<FileIteration, AcquisitionOption>(file, option)); }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency
{
    using Autodesk.DataManagement.Client.Framework.Vault.Settings;

    /// <summary>One file to acquire: the iteration, where it goes and what is done with it.</summary>
    public interface IFileAcquisitionOperation
    {
        FileIteration File { get; }
        FilePathAbsolute LocalPath { get; }
        AcquireFilesSettings.AcquisitionOption AcquisitionOption { get; }
    }

    internal class FileAcquisitionOperation : IFileAcquisitionOperation
    {
        public FileAcquisitionOperation(FileIteration file, FilePathAbsolute localPath, AcquireFilesSettings.AcquisitionOption option) { File = file; LocalPath = localPath; AcquisitionOption = option; }
        public FileIteration File { get; }
        public FilePathAbsolute LocalPath { get; }
        public AcquireFilesSettings.AcquisitionOption AcquisitionOption { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Models
{
    using Autodesk.DataManagement.Client.Framework.Vault.Settings;

    /// <summary>Turns the entities of the settings into explicit file operations (folders give their files, files the dependencies asked for).</summary>
    public class AcquireFilesModel
    {
        readonly AcquireFilesSettings m_settings;
        List<IFileAcquisitionOperation> m_operations;

        AcquireFilesModel(AcquireFilesSettings settings) { m_settings = settings; }

        /// <summary>Builds the model of the settings and sets it as their Model.</summary>
        public static AcquireFilesModel AttachToSettings(AcquireFilesSettings settings)
        {
            var model = new AcquireFilesModel(settings);
            settings.Model = model;
            return model;
        }

        /// <summary>The file operations, one per file (the first option given for a file wins, an explicit file option over the default).</summary>
        public IEnumerable<IFileAcquisitionOperation> GetFileOperations() => m_operations ?? (m_operations = Build());

        /// <summary>Forgets the operations so they are gathered again.</summary>
        public void Refresh() { m_operations = null; }

        List<IFileAcquisitionOperation> Build()
        {
            var store = ServerStore.Instance;
            var conn = m_settings.Connection ?? Library.ConnectionManager.Instance.Connection;
            var rel = m_settings.OptionsRelationshipGathering.FileRelationshipSettings;
            var byMaster = new Dictionary<long, FileAcquisitionOperation>();
            var order = new List<FileAcquisitionOperation>();
            var files = new List<KeyValuePair<FileIteration, AcquireFilesSettings.AcquisitionOption>>(m_settings.Files);
            var seenEntities = new HashSet<IEntity>();

            void AddVersion(VersionRec v, AcquireFilesSettings.AcquisitionOption option)
                => files.Add(new KeyValuePair<FileIteration, AcquireFilesSettings.AcquisitionOption>(new FileIteration(conn, new WS.File(v)), option));

            void AddEntity(IEntity entity)
            {
                if (entity == null || !seenEntities.Add(entity)) return;
                if (entity is FileIteration fi) { files.Add(new KeyValuePair<FileIteration, AcquireFilesSettings.AcquisitionOption>(fi, m_settings.DefaultAcquisitionOption)); return; }
                if (entity is Folder folder)
                {
                    foreach (var fr in new[] { store.GetFolder(folder.Id) }.Concat(store.DescendantFolders(folder.Id)))
                        foreach (var f in store.FilesInFolder(fr.Id))
                            if (rel.IncludeHiddenEntities || !f.Latest.Hidden) AddVersion(f.Latest, m_settings.DefaultAcquisitionOption);
                    return;
                }
                var link = entity.LinkInfo;
                if (link != null && !ReferenceEquals(link, entity)) { AddLinkTarget(link); return; }
                if (entity is Link l) { AddLinkTarget(l); return; }
                // A custom object gives the files it links to.
                foreach (var lr in store.LinksFrom(entity.EntityIterationId))
                    if (lr.ToClass == "FILE" && store.Files.TryGetValue(lr.ToId, out var linked)) AddVersion(linked.Latest, m_settings.DefaultAcquisitionOption);
            }

            void AddLinkTarget(Link link)
            {
                if (link.TargetEntityClassId == "FILE")
                {
                    if (store.Versions.TryGetValue(link.TargetId, out var v)) AddVersion(v, m_settings.DefaultAcquisitionOption);
                    else if (store.Files.TryGetValue(link.TargetId, out var f)) AddVersion(f.Latest, m_settings.DefaultAcquisitionOption);
                }
                else if (link.TargetEntityClassId == "FLDR" && store.FindFolder(link.TargetId) != null)
                    AddEntity(new Folder(conn, new WS.Folder(store.GetFolder(link.TargetId))));
            }

            foreach (var e in m_settings.Entities) AddEntity(e);
            int requested = files.Count;

            for (int i = 0; i < files.Count; i++)
            {
                var file = files[i].Key;
                if (byMaster.ContainsKey(file.EntityMasterId)) continue;
                FileIteration target = file;
                if (!m_settings.HistoricalMode || (files[i].Value & AcquireFilesSettings.AcquisitionOption.Checkout) != 0)
                {
                    var latest = store.GetFile(file.EntityMasterId).Latest;
                    if (latest.Id != file.EntityIterationId) target = new FileIteration(conn, new WS.File(latest));
                }
                var op = new FileAcquisitionOperation(file, LocalPathOf(conn, target), files[i].Value);
                byMaster[file.EntityMasterId] = op;
                order.Add(op);
                // Dependencies and attachments, when asked for, of the version that is acquired.
                if (rel.IncludeChildren || rel.IncludeAttachments)
                    if (rel.RecurseChildren || i < requested)
                        foreach (var dep in store.ChildrenOf(target.EntityIterationId, rel.IncludeChildren && rel.IncludeAttachments ? (bool?)null : rel.IncludeAttachments))
                            if (store.Versions.TryGetValue(dep.ChildVersionId, out var child) && (rel.IncludeHiddenEntities || !child.Hidden))
                                AddVersion(child, AcquireFilesSettings.AcquisitionOption.Download);
                if (rel.IncludeParents && i < requested)
                    foreach (var dep in store.ParentsOf(target.EntityIterationId, false))
                        if (store.Versions.TryGetValue(dep.ParentVersionId, out var parent) && (rel.IncludeHiddenEntities || !parent.Hidden)) AddVersion(parent, files[i].Value);
            }
            return order.Cast<IFileAcquisitionOperation>().ToList();
        }

        /// <summary>Where a file goes: under the settings' local path (keeping the vault layout below the shared folder), else in its working folder.</summary>
        FilePathAbsolute LocalPathOf(Connection conn, FileIteration file)
        {
            if (m_settings.LocalPath == null || string.IsNullOrEmpty(m_settings.LocalPath.FullPath))
                return conn.WorkingFoldersManager.GetPathOfFileInWorkingFolder(file);
            string common = CommonVaultFolder();
            string folder = ServerStore.Instance.FolderPath(ServerStore.Instance.GetFile(file.EntityMasterId).FolderId);
            string rel = folder.Length > common.Length ? folder.Substring(common.Length).Trim('/') : string.Empty;
            string dir = string.IsNullOrEmpty(rel) ? m_settings.LocalPath.FullPath : Path.Combine(m_settings.LocalPath.FullPath, rel.Replace('/', Path.DirectorySeparatorChar));
            return new FilePathAbsolute(Path.Combine(dir, file.EntityName));
        }

        string m_common;
        string CommonVaultFolder()
        {
            if (m_common != null) return m_common;
            var store = ServerStore.Instance;
            var paths = m_settings.Entities.OfType<FileIteration>().Select(f => store.FolderPath(store.GetFile(f.EntityMasterId).FolderId))
                .Concat(m_settings.Files.Select(f => store.FolderPath(store.GetFile(f.Key.EntityMasterId).FolderId)))
                .Concat(m_settings.Entities.OfType<Folder>().Select(f => f.FullName)).ToList();
            if (paths.Count == 0) return m_common = "$";
            var parts = paths[0].Split('/').ToList();
            foreach (var p in paths.Skip(1))
            {
                var q = p.Split('/');
                int n = 0;
                while (n < parts.Count && n < q.Length && string.Equals(parts[n], q[n], StringComparison.OrdinalIgnoreCase)) n++;
                parts = parts.Take(n).ToList();
            }
            return m_common = parts.Count == 0 ? "$" : string.Join("/", parts);
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Results
{
    /// <summary>What happened to one file.</summary>
    public class FileAcquisitionResult
    {
        /// <summary>Success: checked out (and downloaded when asked); GetSuccess: downloaded only; Skipped: kept as it was.</summary>
        public enum AcquisitionStatus { Success, GetSuccess, Skipped, Failed, NotFound, Cancelled }

        public FileAcquisitionResult(FileIteration file, FilePathAbsolute localPath, AcquisitionStatus status, FileIteration newFileIteration = null, Exception exception = null, string message = null)
        {
            File = file; LocalPath = localPath; Status = status; NewFileIteration = newFileIteration; Exception = exception; Message = message;
        }
        /// <summary>The iteration that was asked for.</summary>
        public FileIteration File { get; }
        public FilePathAbsolute LocalPath { get; }
        public AcquisitionStatus Status { get; }
        /// <summary>The iteration after a check-out, or null.</summary>
        public FileIteration NewFileIteration { get; }
        public Exception Exception { get; }
        public string Message { get; }
        public override string ToString() => File?.EntityName + ": " + Status + (Message == null ? string.Empty : " (" + Message + ")");
    }

    /// <summary>The results of an acquisition.</summary>
    public class AcquireFilesResults
    {
        public AcquireFilesResults(IList<FileAcquisitionResult> results, bool cancelled) { FileResults = results; IsCancelled = cancelled; }
        public IList<FileAcquisitionResult> FileResults { get; }
        public bool IsCancelled { get; }
    }
}
