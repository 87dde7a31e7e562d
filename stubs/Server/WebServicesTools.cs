// Stand-in for the web-service client tools: a service manager whose services read and write the in-memory ServerStore.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.Connectivity.WebServicesTools
{
    /// <summary>The web services of one signed-in connection.</summary>
    public class WebServiceManager
    {
        /// <summary>
        /// Each service here is a plain object that works on the shared ServerStore.Instance, so
        /// every manager reaches the same data and no credentials or server address are involved.
        /// The library's WebServiceManager is built from credentials and sends its calls to a
        /// server.
        /// </summary>
        public DocumentService DocumentService { get; } = new DocumentService();
        public AnalyticsService AnalyticsService { get; } = new AnalyticsService();
        public FilestoreService FilestoreService { get; } = new FilestoreService();
        public KnowledgeVaultService KnowledgeVaultService { get; } = new KnowledgeVaultService();
        public DocumentServiceExtensions DocumentServiceExtensions { get; } = new DocumentServiceExtensions();
    }
}

namespace Autodesk.Connectivity.WebServices
{
    /// <summary>Document web service.</summary>
    public class DocumentService
    {
        static ServerStore Store => ServerStore.Instance;
        public Folder GetFolderById(long folderId) => new Folder(Store.GetFolder(folderId));
        public Folder GetFolderByPath(string path) => new Folder(Store.GetFolderByPath(path));
        public Folder GetFolderRoot() => new Folder(Store.Root);
        public File GetFileById(long fileId) => new File(Store.GetVersion(fileId));
        public File GetLatestFileByMasterId(long masterId) => new File(Store.GetFile(masterId).Latest);
        /// <summary>Checks out the file of a version; the ticket downloads the latest version's bytes.</summary>
        public File CheckoutFile(long fileId, CheckoutFileOptions option, string machine, string localPath, string comment, out ByteArray downloadTicket)
        {
            var f = Store.CheckOut(Store.GetVersion(fileId).MasterId, machine, localPath);
            // The ticket here is only the latest version's id as eight BitConverter bytes.
            // FilestoreService.DownloadFile and QueueSVFGenerateJob read that id back from the
            // first eight bytes. The library's tickets are issued by the server and do not carry
            // the id this way.
            downloadTicket = new ByteArray { VersionId = f.Latest.Id, Bytes = BitConverter.GetBytes(f.Latest.Id) };
            return new File(f.Latest);
        }
        public bool GetTrashBinEnabled() => !bool.TryParse(Store.GetSetting("TrashBinEnabled"), out var b) || b;
        public void SetTrashBinEnabled(bool enabled) => Store.SetSetting("TrashBinEnabled", enabled.ToString().ToLowerInvariant());
        /// <summary>Deletes trashed files (by master id) of one folder for good, with their trashed views.</summary>
        public void DeleteTrashedFilesFromFolder(long[] fileMasterIds, long folderId)
        {
            foreach (var id in fileMasterIds)
                if (Store.Files.TryGetValue(id, out var f) && f.Deleted && f.FolderId == folderId) Store.PurgeFile(id, true);
        }
    }

    public class DuplicateSearchFolderConfiguration { public long FolderId { get; set; } }
    public class DuplicateSearchConfiguration
    {
        public bool Enabled { get; set; }
        public DuplicateSearchFolderConfiguration[] DuplicateSearchFolderConfigurationArray { get; set; } = new DuplicateSearchFolderConfiguration[0];
    }

    /// <summary>Analytics web service (duplicate search configuration).</summary>
    public class AnalyticsService
    {
        static ServerStore Store => ServerStore.Instance;
        public DuplicateSearchConfiguration GetDuplicateSearchConfiguration() => new DuplicateSearchConfiguration
        {
            Enabled = Store.GetSetting("DuplicateSearchEnabled") == "true",
            DuplicateSearchFolderConfigurationArray = Store.GetSetting("DuplicateSearchFolders", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => new DuplicateSearchFolderConfiguration { FolderId = long.Parse(s) }).ToArray()
        };
        public void SetDuplicateSearchConfiguration(DuplicateSearchConfiguration configuration)
        {
            Store.SetSetting("DuplicateSearchEnabled", configuration.Enabled ? "true" : "false");
            Store.SetSetting("DuplicateSearchFolders", string.Join(";", (configuration.DuplicateSearchFolderConfigurationArray ?? new DuplicateSearchFolderConfiguration[0]).Select(f => f.FolderId)));
        }
    }

    /// <summary>File store web service: content by download ticket. The server makes no viewer (SVF) parts.</summary>
    public class FilestoreService
    {
        static ServerStore Store => ServerStore.Instance;
        public byte[] DownloadFile(byte[] ticket) => Store.GetContent(BitConverter.ToInt64(ticket, 0));
        public bool GetSvfPartFileSize(byte[] ticket, global::Connectivity.Shared.SVFExtractor.WmParam wmParam, string partName, out long fileLength) { fileLength = 0; return false; }
        /// <summary>Queues a viewer-translation job; there is no job processor, so the job stays queued.</summary>
        public bool QueueSVFGenerateJob(byte[] ticket, global::Connectivity.Shared.SVFExtractor.WmParam wmParam, bool asChild, bool isCoreAssembly)
        {
            Store.AddJob("SVF.Create", "Create viewer parts", 10, new Dictionary<string, string> { { "FileVersionId", BitConverter.ToInt64(ticket, 0).ToString() } });
            return true;
        }
    }

    /// <summary>Knowledge vault web service: the session's vault.</summary>
    public class KnowledgeVaultService
    {
        public KnowledgeVaultSession Session { get; } = new KnowledgeVaultSession();
    }
    public class KnowledgeVaultSession { public KnowledgeVault Vault { get; } = new KnowledgeVault(); }
    public class KnowledgeVault
    {
        public string Name => ServerStore.Instance.VaultName;
        /// <summary>Archiving needs a subscription; never enabled.</summary>
        public bool IsArchiveEnabled => ServerStore.Instance.IsEntitled("Archive");
    }
}

namespace Autodesk.Connectivity.WebServices
{
    /// <summary>A markup stored on a file version.</summary>
    public class Markup
    {
        public string Id { get; set; }
        public long FileId { get; set; }
        public string Data { get; set; }
        public string Thumbnail { get; set; }
        public DateTime CreateDateTime { get; set; }
        public DateTime UpdateDateTime { get; set; }
        public long CreatedByUserId { get; set; }
        public string CreatedByUserName { get; set; }
        public long UpdatedByUserId { get; set; }
        public string UpdatedByUserName { get; set; }
    }

    /// <summary>Document service extensions: markups of file versions, kept in the store.</summary>
    public class DocumentServiceExtensions
    {
        static ServerStore Store => ServerStore.Instance;
        public Markup[] GetMarkupsByFileId(long fileId) => Store.Markups.Where(m => m.FileId == fileId).ToArray();
        public Markup[] CreateMarkupsForFile(long fileId, global::Connectivity.Services.Job.MarkupRow[] rows)
        {
            Store.GetVersion(fileId);
            var now = DateTime.Now; var u = Store.CurrentUser;
            var created = (rows ?? new global::Connectivity.Services.Job.MarkupRow[0]).Select(r => new Markup
            {
                Id = Guid.NewGuid().ToString(), FileId = fileId, Data = r.Data, Thumbnail = r.Thumbnail, CreateDateTime = now, UpdateDateTime = now,
                CreatedByUserId = u.Id, CreatedByUserName = u.Name, UpdatedByUserId = u.Id, UpdatedByUserName = u.Name
            }).ToArray();
            Store.Markups.AddRange(created); Store.RaiseChanged("Markup", fileId);
            return created;
        }
        public Markup[] UpdateMarkups(long fileId, string[] markupIds, global::Connectivity.Services.Job.MarkupRow[] rows)
        {
            var result = new List<Markup>();
            for (int i = 0; i < markupIds.Length && i < rows.Length; i++)
            {
                var m = Store.Markups.FirstOrDefault(x => x.Id == markupIds[i] && x.FileId == fileId) ?? throw ServerStore.Error(ErrorCodes.EntityNotFound, "Markup not found.");
                m.Data = rows[i].Data; m.Thumbnail = rows[i].Thumbnail; m.UpdateDateTime = DateTime.Now; m.UpdatedByUserId = Store.CurrentUser.Id; m.UpdatedByUserName = Store.CurrentUser.Name;
                result.Add(m);
            }
            Store.RaiseChanged("Markup", fileId);
            return result.ToArray();
        }
        public void DeleteMarkups(long fileId, string[] markupIds) { Store.Markups.RemoveAll(m => m.FileId == fileId && markupIds.Contains(m.Id)); Store.RaiseChanged("Markup", fileId); }
    }
}
