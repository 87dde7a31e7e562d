// Stand-in for the client request layer: file requests (Connectivity.Request.Document.Request.File), run against the server store through the document services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using SyncProvider = Connectivity.Proxies.Document.DocumentServiceMethods.IMultiSiteSyncProvider;
using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;
using Purge = Connectivity.Services.Document.Purge;

namespace Connectivity.Request.Document.Request.File
{
    using File = global::Connectivity.Services.Document.File;
    using Folder = global::Connectivity.Services.Document.Folder;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;
    public enum AcquireFilesRetrieveMode { Latest, Specified, Released }
    public enum MappingDirection { PropertyToContentSource, ContentSourceToProperty }

    internal static class FileRequests
    {
        public static Files Svc => Files.Instance;
        public static ServerStore Store => ServerStore.Instance;
        public static FileVersion Latest(File f) => Wrap.Version(Store.GetFile(f.MasterId).Latest);
        public static List<FileVersion.Dependency> Deps(FileVersion fv, FileVersion.DependencyRelationEnum rel, bool recurse, bool getLatest, File.Attributes attributes) =>
            FileVersions.Instance.GetDependencyAssociations(new[] { fv }, rel, recurse, getLatest, attributes)[0].Cast<FileVersion.Dependency>().ToList();

        /// <summary>The relationships of a version as gathered entity pairs.</summary>
        public static List<EntityRelationship> Relationships(FileVersion fv, FileAssociationTypeEnum parentType, bool recurseParents,
            FileAssociationTypeEnum childType, bool recurseChildren, bool getLatest)
        {
            var list = new List<EntityRelationship>();
            bool Wanted(FileAssociationTypeEnum t, DependencyRec d) => t != FileAssociationTypeEnum.None && (d.IsAttachment ? (t & FileAssociationTypeEnum.Attachment) != 0 : (t & FileAssociationTypeEnum.Dependency) != 0);
            var seen = new HashSet<long>();
            void Children(long id)
            {
                if (!seen.Add(id)) return;
                foreach (DependencyRec d in Store.ChildrenOf(id))
                {
                    if (!Wanted(childType, d)) continue;
                    long child = getLatest ? Store.FileOfVersion(d.ChildVersionId).Latest.Id : d.ChildVersionId;
                    list.Add(new EntityRelationship(new EntityInstance(Wrap.Version(id)), new EntityInstance(Wrap.Version(child)), RelationType.FileParentChild, d.Source));
                    if (recurseChildren) Children(child);
                }
            }
            var seenP = new HashSet<long>();
            void Parents(long id)
            {
                if (!seenP.Add(id)) return;
                foreach (DependencyRec d in Store.ParentsOf(id))
                {
                    if (!Wanted(parentType, d) || (getLatest && Store.FileOfVersion(d.ParentVersionId).Latest.Id != d.ParentVersionId)) continue;
                    list.Add(new EntityRelationship(new EntityInstance(Wrap.Version(d.ParentVersionId)), new EntityInstance(Wrap.Version(id)), RelationType.FileParentChild, d.Source));
                    if (recurseParents) Parents(d.ParentVersionId);
                }
            }
            Children(fv.Id); Parents(fv.Id);
            return list;
        }
    }

    // ---------- reading files and versions ----------

    public class GetFiles : RequestBase<List<File>>
    {
        readonly Folder m_folder; readonly File.Attributes m_attr; readonly bool m_currentOnly;
        public GetFiles(Connection connection, Folder folder, File.Attributes attributes, bool currentOnly) { m_folder = folder; m_attr = attributes; m_currentOnly = currentOnly; }
        protected override List<File> Run() => Folders.Instance.GetFiles(m_folder, m_attr).Cast<File>().ToList();
    }

    public class FindFileByPath : RequestBase<File>
    {
        readonly string m_path;
        public FindFileByPath(Connection connection, string virtualPath) { m_path = virtualPath; }
        protected override File Run() => FileRequests.Svc.FindFilebyPath(m_path);
    }

    public class FindFilesByPaths : RequestBase<List<File>>
    {
        readonly List<string> m_paths;
        public FindFilesByPaths(Connection connection, List<string> virtualPaths) { m_paths = virtualPaths ?? new List<string>(); }
        protected override List<File> Run() => m_paths.Select(p => FileRequests.Svc.FindFilebyPath(p)).ToList();
    }

    public class GetLatestFile : RequestBase<File>
    {
        readonly File m_file;
        public GetLatestFile(Connection connection, File file) { m_file = file; }
        protected override File Run() => Wrap.File(Store.GetFile(m_file.MasterId));
    }

    public class GetLatestFiles : RequestBase<List<File>>
    {
        readonly List<File> m_files;
        public GetLatestFiles(Connection connection, List<File> files, bool refresh) { m_files = files ?? new List<File>(); }
        protected override List<File> Run() => m_files.Select(f => Wrap.File(Store.GetFile(f.MasterId))).ToList();
    }

    public class GetLatestVersion : RequestBase<FileVersion>
    {
        readonly File m_file;
        public GetLatestVersion(Connection connection, File file, bool refresh) { m_file = file; }
        protected override FileVersion Run() => m_file == null ? null : FileRequests.Latest(m_file);
    }

    public class GetFileVersion : RequestBase<FileVersion>
    {
        readonly File m_file; readonly int m_number;
        public GetFileVersion(Connection connection, File file, int versionNumber) { m_file = file; m_number = versionNumber; }
        protected override FileVersion Run() => FileRequests.Svc.GetFileVersion(m_file, m_number);
    }

    public class GetFileVersions : RequestBase<List<FileVersion>>
    {
        readonly File m_file;
        public GetFileVersions(Connection connection, File file, bool refresh) { m_file = file; }
        protected override List<FileVersion> Run() => FileRequests.Svc.GetFileVersions(m_file).Cast<FileVersion>().ToList();
    }

    /// <summary>The versions of each file, oldest first.</summary>
    public class GetFileVersionListsForFiles : RequestBase<List<List<FileVersion>>>
    {
        readonly List<File> m_files;
        public GetFileVersionListsForFiles(Connection connection, List<File> files) { m_files = files ?? new List<File>(); }
        protected override List<List<FileVersion>> Run() => m_files.Select(f => FileRequests.Svc.GetFileVersions(f).Cast<FileVersion>().ToList()).ToList();
    }

    /// <summary>Moves the file object to its latest version.</summary>
    public class UpdateToLatestFileVersion : CommandBase
    {
        readonly File m_file;
        public UpdateToLatestFileVersion(Connection connection, File file, bool refresh) { m_file = file; }
        protected override void Run() => m_file.FileVersion = FileRequests.Latest(m_file);
    }

    public class GetFilePathsByFileVersions : RequestBase<List<FilePath>>
    {
        readonly List<FileVersion> m_versions;
        public GetFilePathsByFileVersions(Connection connection, List<FileVersion> fileVersions) { m_versions = fileVersions ?? new List<FileVersion>(); }
        protected override List<FilePath> Run() => m_versions.Select(v => new FilePath(Wrap.FileOfVersion(Store.GetVersion(v.Id)), Wrap.Folder(Store.GetFile(v.MasterId).FolderId))).ToList();
    }

    public class GetLatestVersionPathsByNames : RequestBase<List<List<FileVersion.Path>>>
    {
        readonly string[] m_names;
        public GetLatestVersionPathsByNames(Connection connection, string[] fileNames) { m_names = fileNames ?? new string[0]; }
        protected override List<List<FileVersion.Path>> Run() =>
            m_names.Select(n => FileVersions.Instance.GetLatestVersionPathsByNames(new[] { n }).Cast<FileVersion.Path>().ToList()).ToList();
    }

    /// <summary>Searches file versions below folders by property conditions (SearchType semantics), sorted, read live from the store.</summary>
    public class FindFileVersions : RequestBase<FindFileVersions.SearchResult>
    {
        public class SearchResult
        {
            public List<FileVersion> FileVersions { get; } = new List<FileVersion>();
            public string ResultBookmark { get; set; }
            public Exception Exception { get; set; }
        }

        readonly List<Folder> m_folders; readonly bool m_recurse, m_hidden, m_latestOnly; readonly List<SearchCondition> m_conditions;
        readonly List<PropertySortDefinition> m_sort; readonly File.Attributes m_attr; readonly string m_bookmark;
        public FindFileVersions(Connection connection, List<Folder> folders, bool recurseFolders, bool includeHiddenFiles, List<SearchCondition> conditions,
            List<PropertySortDefinition> sortConditions, bool latestOnly, File.Attributes attributes, bool removeCloaked, string bookmark)
        {
            m_folders = folders ?? new List<Folder>(); m_recurse = recurseFolders; m_hidden = includeHiddenFiles; m_conditions = conditions ?? new List<SearchCondition>();
            m_sort = sortConditions ?? new List<PropertySortDefinition>(); m_latestOnly = latestOnly; m_attr = attributes; m_bookmark = bookmark;
        }

        protected override SearchResult Run()
        {
            var r = new SearchResult();
            try
            {
                var folderIds = new HashSet<long>();
                foreach (Folder f in m_folders) { folderIds.Add(f.Id); if (m_recurse) foreach (FolderRec d in Store.DescendantFolders(f.Id)) folderIds.Add(d.Id); }
                var found = new List<VersionRec>();
                foreach (FileRec f in Store.Files.Values.Where(f => !f.Deleted && !f.Cloaked && folderIds.Contains(f.FolderId)))
                    foreach (VersionRec v in m_latestOnly ? new List<VersionRec> { f.Latest } : f.Versions)
                        if ((m_hidden || !v.Hidden) && m_conditions.All(c => SearchMatch.Matches(c, StoreEntities.Version(v)))) found.Add(v);
                IEnumerable<FileVersion> versions = found.Select(Wrap.Version);
                versions = SearchMatch.Sort(versions, m_sort);
                r.FileVersions.AddRange(versions);
                r.ResultBookmark = m_bookmark;
            }
            catch (Exception ex) { r.Exception = ex; }
            return r;
        }
    }

    // ---------- relationships ----------

    public class GetFileRelationships : RequestBase<List<List<EntityRelationship>>>
    {
        readonly List<FileVersion> m_versions; readonly FileAssociationTypeEnum m_parentType, m_childType; readonly bool m_recurseParents, m_recurseChildren, m_getLatest;
        public GetFileRelationships(Connection connection, List<FileVersion> fileVersions, FileAssociationTypeEnum parentType, bool recurseParents,
            FileAssociationTypeEnum childType, bool recurseChildren, bool getLatest, bool releasedBiased)
        { m_versions = fileVersions ?? new List<FileVersion>(); m_parentType = parentType; m_recurseParents = recurseParents; m_childType = childType; m_recurseChildren = recurseChildren; m_getLatest = getLatest; }
        protected override List<List<EntityRelationship>> Run() =>
            m_versions.Select(v => FileRequests.Relationships(v, m_parentType, m_recurseParents, m_childType, m_recurseChildren, m_getLatest)).ToList();
    }

    /// <summary>Relationships of the latest versions.</summary>
    public class GetLatestFileRelationships : GetFileRelationships
    {
        public GetLatestFileRelationships(Connection connection, List<FileVersion> fileVersions, FileAssociationTypeEnum parentType, bool recurseParents,
            FileAssociationTypeEnum childType, bool recurseChildren, bool getLatest, bool releasedBiased, bool includeLibraries)
            : base(connection, (fileVersions ?? new List<FileVersion>()).Select(v => Wrap.Version(ServerStore.Instance.GetFile(v.MasterId).Latest)).ToList(), parentType, recurseParents, childType, recurseChildren, true, releasedBiased) { }
    }

    /// <summary>Relationships by revision: the children are taken at their latest version.</summary>
    public class GetRevisionFileRelationships : GetFileRelationships
    {
        public GetRevisionFileRelationships(Connection connection, List<FileVersion> fileVersions, FileAssociationTypeEnum parentType, bool recurseParents,
            FileAssociationTypeEnum childType, bool recurseChildren, bool getLatest, bool releasedBiased, bool includeLibraries)
            : base(connection, fileVersions, parentType, recurseParents, childType, recurseChildren, true, releasedBiased) { }
    }

    public class GetFileAssociationsByIds : RequestBase<Dictionary<FileVersion, List<FileVersion.Dependency>>>
    {
        readonly List<FileVersion> m_versions; readonly FileAssociationTypeEnum m_parentType, m_childType; readonly bool m_recurseParents, m_recurseChildren, m_getLatest;
        public GetFileAssociationsByIds(Connection connection, List<FileVersion> fileVersions, FileAssociationTypeEnum parentType, bool recurseParents,
            FileAssociationTypeEnum childType, bool recurseChildren, bool getLatest, bool releasedBiased)
        { m_versions = fileVersions ?? new List<FileVersion>(); m_parentType = parentType; m_recurseParents = recurseParents; m_childType = childType; m_recurseChildren = recurseChildren; m_getLatest = getLatest; }
        protected override Dictionary<FileVersion, List<FileVersion.Dependency>> Run()
        {
            var result = new Dictionary<FileVersion, List<FileVersion.Dependency>>();
            foreach (FileVersion v in m_versions)
            {
                var list = new List<FileVersion.Dependency>();
                foreach (EntityRelationship r in FileRequests.Relationships(v, m_parentType, m_recurseParents, m_childType, m_recurseChildren, m_getLatest))
                {
                    var parent = (FileVersion)r.Parent.Entity; var child = (FileVersion)r.Child.Entity;
                    DependencyRec d = Store.ChildrenOf(parent.Id).FirstOrDefault(x => x.ChildVersionId == child.Id || Store.FileOfVersion(x.ChildVersionId).MasterId == child.MasterId);
                    list.Add(new FileVersion.Dependency(parent, child, d?.IsAttachment ?? false, d != null && d.IsAttachment ? "Attachment" : "Dependency", d?.Source, false, d?.Source));
                }
                result[v] = list;
            }
            return result;
        }
    }

    public class GetChildDependencies : RequestBase<List<FileVersion.Dependency>>
    {
        readonly FileVersion m_fv; readonly bool m_recurse, m_latest; readonly File.Attributes m_attr;
        public GetChildDependencies(Connection connection, FileVersion fileVersion, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased)
        { m_fv = fileVersion; m_recurse = recurse; m_latest = getLatest; m_attr = attributes; }
        protected override List<FileVersion.Dependency> Run() => FileRequests.Deps(m_fv, FileVersion.DependencyRelationEnum.Children, m_recurse, m_latest, m_attr);
    }

    public class GetParentDependencies : RequestBase<List<FileVersion.Dependency>>
    {
        readonly FileVersion m_fv; readonly bool m_recurse, m_latest; readonly File.Attributes m_attr;
        public GetParentDependencies(Connection connection, FileVersion fileVersion, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased)
        { m_fv = fileVersion; m_recurse = recurse; m_latest = getLatest; m_attr = attributes; }
        protected override List<FileVersion.Dependency> Run() => FileRequests.Deps(m_fv, FileVersion.DependencyRelationEnum.Parents, m_recurse, m_latest, m_attr);
    }

    public class GetDependencies : RequestBase<List<List<FileVersion.Dependency>>>
    {
        readonly List<FileVersion> m_fvs; readonly FileVersion.DependencyRelationEnum m_rel; readonly bool m_recurse, m_latest; readonly File.Attributes m_attr;
        public GetDependencies(Connection connection, List<FileVersion> fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased)
        { m_fvs = fileVersions ?? new List<FileVersion>(); m_rel = relations; m_recurse = recurse; m_latest = getLatest; m_attr = attributes; }
        protected override List<List<FileVersion.Dependency>> Run() =>
            FileVersions.Instance.GetDependencyAssociations(m_fvs.ToArray(), m_rel, m_recurse, m_latest, m_attr).Select(l => l.Cast<FileVersion.Dependency>().ToList()).ToList();
    }

    public class GetPathsByDependencies : RequestBase<List<List<FileVersion.Path>>>
    {
        readonly List<FileVersion> m_fvs; readonly FileVersion.DependencyRelationEnum m_rel; readonly bool m_recurse, m_latest; readonly File.Attributes m_attr;
        public GetPathsByDependencies(Connection connection, List<FileVersion> fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased)
        { m_fvs = fileVersions ?? new List<FileVersion>(); m_rel = relations; m_recurse = recurse; m_latest = getLatest; m_attr = attributes; }
        protected override List<List<FileVersion.Path>> Run() =>
            FileVersions.Instance.GetPathAssociations(m_fvs.ToArray(), m_rel, m_recurse, m_latest, m_attr).Select(l => l.Cast<FileVersion.Path>().ToList()).ToList();
    }

    /// <summary>Dependencies of each version: parents and/or children by association type.</summary>
    public class GetDependencyAssociations : RequestBase<List<List<FileVersion.Dependency>>>
    {
        readonly GetFileAssociationsByIds m_inner; readonly List<FileVersion> m_fvs;
        public GetDependencyAssociations(Connection connection, List<FileVersion> fileVersions, FileAssociationTypeEnum parentType, bool recurseParents,
            FileAssociationTypeEnum childType, bool recurseChildren, bool getLatest, bool releasedBiased)
        { m_fvs = fileVersions ?? new List<FileVersion>(); m_inner = new GetFileAssociationsByIds(connection, m_fvs, parentType, recurseParents, childType, recurseChildren, getLatest, releasedBiased); }
        protected override List<List<FileVersion.Dependency>> Run() { m_inner.Execute(); return m_fvs.Select(v => m_inner.Result[v]).ToList(); }
    }

    public class GetChildDependencyRestrictions : RequestBase<List<FileVersion.DependencyRestriction>>
    {
        readonly FileVersion m_fv; readonly FileVersion.Dependency[] m_deps;
        public GetChildDependencyRestrictions(Connection connection, FileVersion fileVersion, IEnumerable<FileVersion.Dependency> dependencies) { m_fv = fileVersion; m_deps = dependencies?.ToArray() ?? new FileVersion.Dependency[0]; }
        protected override List<FileVersion.DependencyRestriction> Run() => FileVersions.Instance.GetChildDependencyRestrictions(m_fv, m_deps).Cast<FileVersion.DependencyRestriction>().ToList();
    }

    /// <summary>Files whose parents reference them without a reference id (a move or rename would break the reference).
    /// A parent checked out by another user restricts the file; otherwise the file gets a warning and the parent needs reference ids.</summary>
    public class GetNoRefIdRestrictions : RequestBase<ArrayList>
    {
        readonly List<File> m_files; readonly FileVersion.DependencyRelationEnum m_rel;
        public GetNoRefIdRestrictions(Connection connection, List<File> files, FileVersion.DependencyRelationEnum relations) { m_files = files ?? new List<File>(); m_rel = relations; }
        public List<File> RestrictedFiles { get; } = new List<File>();
        public List<File> FilesWithWarning { get; } = new List<File>();
        public List<string> WarningReasons { get; } = new List<string>();
        public List<File> ParentsNeedingReferenceIds { get; } = new List<File>();

        protected override ArrayList Run()
        {
            var list = new ArrayList();
            foreach (File f in m_files)
            {
                var parents = Store.ParentsOfFile(f.MasterId, false).Where(d => string.IsNullOrEmpty(d.Source)).Select(d => Store.FileOfVersion(d.ParentVersionId)).Where(p => !p.Deleted).Distinct().ToList();
                var warnedBy = new List<string>();
                foreach (FileRec p in parents)
                {
                    if (p.CheckedOut && p.CheckedOutUserId != Store.CurrentUser.Id)
                    {
                        list.Add(new global::Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair(f.Name, p.Name + " references it without a reference id and is checked out by another user."));
                        if (!RestrictedFiles.Contains(f)) RestrictedFiles.Add(f);
                    }
                    else
                    {
                        warnedBy.Add(p.Name);
                        File parent = Wrap.File(p);
                        if (!ParentsNeedingReferenceIds.Contains(parent)) ParentsNeedingReferenceIds.Add(parent);
                    }
                }
                // One warning a file, its reason naming every parent.
                if (warnedBy.Count > 0) { FilesWithWarning.Add(f); WarningReasons.Add(string.Join(", ", warnedBy) + (warnedBy.Count == 1 ? " references" : " reference") + " it without a reference id; the reference will be given one."); }
            }
            return list;
        }
    }

    // ---------- visualization attachments ----------

    static class Viz
    {
        public static bool IsViz(VersionRec v) => v.Name.EndsWith(".dwf", StringComparison.OrdinalIgnoreCase) || v.Name.EndsWith(".dwfx", StringComparison.OrdinalIgnoreCase);
        public static VersionRec Of(long versionId) =>
            ServerStore.Instance.ChildrenOf(versionId, true).Select(d => ServerStore.Instance.GetVersion(d.ChildVersionId)).FirstOrDefault(IsViz);
    }

    public class GetDesignVisualizationAttachments : RequestBase<List<FileVersion>>
    {
        readonly List<File> m_files;
        public GetDesignVisualizationAttachments(Connection connection, List<File> files) { m_files = files ?? new List<File>(); }
        /// <summary>One entry a file: its visualization attachment, null where it has none.</summary>
        protected override List<FileVersion> Run() => m_files.Select(f => Viz.Of(f.Id)).Select(Wrap.Version).ToList();
    }

    public class GetAssociatedDWFFileVersion : RequestBase<FileVersion>
    {
        readonly FileVersion m_fv;
        public GetAssociatedDWFFileVersion(Connection connection, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override FileVersion Run() { VersionRec v = Viz.Of(m_fv.Id); return v == null ? null : Wrap.Version(v); }
    }

    /// <summary>The version to show: the visualization attachment when there is one, else the version itself.</summary>
    public class GetViewableFileVersion : RequestBase<FileVersion>
    {
        readonly FileVersion m_fv;
        public GetViewableFileVersion(Connection connection, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override FileVersion Run() { VersionRec v = Viz.Of(m_fv.Id); return v == null ? m_fv : Wrap.Version(v); }
    }

    public class AddDesignVisualizationFileAttachment : CommandBase
    {
        readonly FileVersion m_fv, m_viz; readonly bool m_detach;
        public AddDesignVisualizationFileAttachment(Connection connection, FileVersion fileVersion, FileVersion visualizationFile, bool detach) { m_fv = fileVersion; m_viz = visualizationFile; m_detach = detach; }
        protected override void Run()
        {
            VersionRec old = Viz.Of(m_fv.Id);
            if (old != null && (m_detach || m_viz == null || old.Id != m_viz.Id)) Store.RemoveDependency(m_fv.Id, old.Id, true);
            if (!m_detach && m_viz != null) Store.AddDependency(m_fv.Id, m_viz.Id, m_viz.Name, true);
        }
    }

    public class SetDesignVisualizationAttachmentStatus : CommandBase
    {
        readonly FileVersion m_fv; readonly DesignVisualizationAttachmentStatus m_status;
        public SetDesignVisualizationAttachmentStatus(Connection connection, FileVersion fileVersion, DesignVisualizationAttachmentStatus status) { m_fv = fileVersion; m_status = status; }
        protected override void Run() { Store.VizStatus[m_fv.Id] = (int)m_status; Store.RaiseChanged("File", m_fv.MasterId); }
    }

    public class GetBOMDataByFileVersion : RequestBase<BOMData>
    {
        readonly FileVersion m_fv;
        public GetBOMDataByFileVersion(Connection connection, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override BOMData Run() => FileVersions.Instance.GetBOMDataById(m_fv.Id);
    }

    // ---------- changing files ----------

    public class AddFile : RequestBase<File>
    {
        readonly Folder m_folder; readonly string m_localPath, m_comment; readonly FileVersion.Dependency[] m_deps; readonly BOMData m_bom; readonly FileClassification m_class; readonly bool m_hidden;
        public AddFile(Connection connection, Folder folder, string localPath, string comment, FileVersion.Dependency[] dependencies, BOMData bomData, FileClassification fileClass, bool hidden)
        { m_folder = folder; m_localPath = localPath; m_comment = comment; m_deps = dependencies; m_bom = bomData; m_class = fileClass; m_hidden = hidden; }
        protected override File Run()
        {
            var deps = (m_deps ?? new FileVersion.Dependency[0]).Where(d => d?.Child != null).ToList();
            return Folders.Instance.AddFile(m_folder, m_localPath, m_comment,
                deps.Where(d => !d.IsManulAdd).Select(d => d.Child.Id).ToArray(), deps.Where(d => !d.IsManulAdd).Select(d => d.ChildPath ?? d.RefId).ToArray(),
                deps.Where(d => d.IsManulAdd).Select(d => d.Child.Id).ToArray(), deps.Where(d => d.IsManulAdd).Select(d => d.ChildPath ?? d.RefId).ToArray(),
                m_bom, (global::Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification)(int)m_class, m_hidden);
        }
    }

    public class CheckinFileVersionWithDependencies : RequestBase<FileVersion>
    {
        readonly File m_file; readonly string m_comment, m_localPath, m_newName; readonly bool m_keep, m_copyBom, m_breakViz; readonly FileVersion.Dependency[] m_deps; readonly BOMData m_bom;
        public CheckinFileVersionWithDependencies(Connection connection, File file, string comment, bool keepCheckedOut, string localPath, FileVersion.Dependency[] dependencies,
            string newName, BOMData bomData, bool copyBomForward, bool excludeUpdatingBomTable, bool breakDesignVisualizationLinks)
        { m_file = file; m_comment = comment; m_keep = keepCheckedOut; m_localPath = localPath; m_deps = dependencies; m_newName = newName; m_bom = bomData; m_copyBom = copyBomForward; m_breakViz = breakDesignVisualizationLinks; }
        protected override FileVersion Run()
        {
            FileVersion v = FileRequests.Svc.CheckinFileWithDependencies(m_file, m_comment, m_keep, m_localPath, m_deps, m_newName, m_bom, m_copyBom);
            if (m_breakViz) { VersionRec viz = Viz.Of(v.Id); if (viz != null) Store.RemoveDependency(v.Id, viz.Id, true); }
            return v;
        }
    }

    /// <summary>Checks the latest version out to this machine, downloading it when a path is given.</summary>
    public class CheckoutLatestFileVersion : RequestBase<bool>
    {
        readonly File m_file; readonly Folder m_folder; readonly string m_machine, m_localPath, m_comment, m_downloadPath; readonly SyncProvider m_sync;
        public CheckoutLatestFileVersion(Connection connection, File file, Folder folder, string machineName, string localPath, string comment, string downloadPath,
            SyncProvider syncProvider, FileResolutionSettings resolutionSettings)
        { m_file = file; m_folder = folder; m_machine = machineName; m_localPath = localPath; m_comment = comment; m_downloadPath = downloadPath; m_sync = syncProvider; }
        protected override bool Run() => m_file.CheckoutLatestFileVersion(m_folder, m_machine, m_localPath, m_comment, m_downloadPath, m_sync) != null;
    }

    public class UndoCheckout : RequestBase<FileVersion>
    {
        readonly File m_file; readonly string m_path;
        public UndoCheckout(Connection connection, File file, string downloadToPath) { m_file = file; m_path = downloadToPath; }
        protected override FileVersion Run() => FileRequests.Svc.UndoCheckout(m_file, m_path);
    }

    /// <summary>Downloads a version to a local file path (or into a folder).</summary>
    public class DownloadFileVersion : CommandBase
    {
        readonly FileVersion m_fv; readonly string m_localPath;
        public DownloadFileVersion(Connection connection, FileVersion fileVersion, string localPath, SyncProvider syncProvider, FileResolutionSettings resolutionSettings) { m_fv = fileVersion; m_localPath = localPath; }
        protected override void Run()
        {
            bool isFolder = Directory.Exists(m_localPath) || string.IsNullOrEmpty(Path.GetExtension(m_localPath));
            string dir = isFolder ? m_localPath : Path.GetDirectoryName(m_localPath);
            Directory.CreateDirectory(dir);
            Store.DownloadForGet(m_fv.Id, dir, isFolder ? null : Path.GetFileName(m_localPath));
        }
    }

    public class DeleteFile : CommandBase
    {
        readonly Folder m_folder; readonly File m_file; readonly bool m_unconditional;
        public DeleteFile(Connection connection, Folder folder, File file, bool unconditional) { m_folder = folder; m_file = file; m_unconditional = unconditional; }
        protected override void Run() { if (m_unconditional) Folders.Instance.DeleteFileUnconditional(m_folder, m_file); else Folders.Instance.DeleteFile(m_folder, m_file); }
    }

    /// <summary>Deletes a file for good (not to the trash bin).</summary>
    public class DeleteFilePermanently : CommandBase
    {
        readonly File m_file; readonly bool m_unconditional;
        public DeleteFilePermanently(Connection connection, Folder folder, File file, bool unconditional) { m_file = file; m_unconditional = unconditional; }
        protected override void Run()
        {
            if (!m_unconditional)
            {
                var r = FileRequests.Svc.GetFileDeleteRestrictions(m_file);
                if (r.Count > 0) throw new Autodesk.Connectivity.WebServices.VaultServiceErrorException(ErrorCodes.DeleteRestrictedByParent, ((File.DeleteRestriction)r[0]).Code + " " + ((File.DeleteRestriction)r[0]).Info);
            }
            Store.PurgeFile(m_file.MasterId);
        }
    }

    public class MoveFile : CommandBase
    {
        readonly File m_file; readonly Folder m_from, m_to;
        public MoveFile(Connection connection, File file, Folder sourceFolder, Folder targetFolder) { m_file = file; m_from = sourceFolder; m_to = targetFolder; }
        protected override void Run() => FileRequests.Svc.MoveFile(m_file, m_from, m_to);
    }

    public class GetFileDeleteRestrictions : RequestBase<List<List<File.DeleteRestriction>>>
    {
        readonly List<File> m_files;
        public GetFileDeleteRestrictions(Connection connection, List<File> files, List<Folder> folders) { m_files = files ?? new List<File>(); }
        protected override List<List<File.DeleteRestriction>> Run() => FileRequests.Svc.GetFileDeleteRestrictions(m_files.ToArray(), null).Select(r => r.Cast<File.DeleteRestriction>().ToList()).ToList();
    }

    // ---------- check-in / check-out helpers ----------

    /// <summary>Whether the entities can be checked in: files checked out to the current user, or folders/custom entities (their files are gathered later).</summary>
    public class CanCheckinHelper
    {
        public static bool CheckedOutToMe(IEntity e)
        {
            if (e.EntityClassId != "FILE") return true;
            FileRec f = ServerStore.Instance.GetFile(e.EntityMasterId);
            return f.CheckedOut && f.CheckedOutUserId == ServerStore.Instance.CurrentUser.Id;
        }
    }

    public class VersionsFromEntitiesResult
    {
        public List<FileVersion> FileVersions { get; } = new List<FileVersion>();
        /// <summary>True when a file of the selection no longer exists on the server.</summary>
        public bool FilesLostFromSourceData { get; set; }
    }

    /// <summary>The latest versions of the selected files (and of the files below the selected folders) that are checked out to the current user.</summary>
    public class GetCheckinVersionsFromEntities : RequestBase<VersionsFromEntitiesResult>
    {
        readonly List<IEntity> m_entities; readonly bool m_hidden;
        public GetCheckinVersionsFromEntities(Connection connection, List<IEntity> entities, bool includeHiddenFiles) { m_entities = entities ?? new List<IEntity>(); m_hidden = includeHiddenFiles; }
        protected override VersionsFromEntitiesResult Run()
        {
            var r = new VersionsFromEntitiesResult();
            // A folder stands for the files below it, its subfolders included.
            var files = new List<FileRec>();
            foreach (IEntity e in m_entities)
            {
                if (e.EntityClassId == "FLDR" && Store.FindFolder(e.EntityIterationId) is FolderRec d)
                    files.AddRange(new[] { d }.Concat(Store.DescendantFolders(d.Id)).SelectMany(c => Store.FilesInFolder(c.Id)));
                else if (e.EntityClassId != "FILE") continue;
                else if (!Store.Files.TryGetValue(e.EntityMasterId, out FileRec f) || f.Deleted) r.FilesLostFromSourceData = true;
                else files.Add(f);
            }
            foreach (FileRec f in files.Distinct())
            {
                if (f.Latest.Hidden && !m_hidden) continue;
                if (f.CheckedOut && f.CheckedOutUserId == Store.CurrentUser.Id) r.FileVersions.Add(Wrap.Version(f.Latest));
            }
            return r;
        }
    }

    public class GetUndoCheckoutFileVersionsFromEntities : GetCheckinVersionsFromEntities
    {
        public GetUndoCheckoutFileVersionsFromEntities(Connection connection, List<IEntity> entities, bool includeHiddenFiles) : base(connection, entities, includeHiddenFiles) { }
    }

    /// <summary>Whether "get and check out" applies: files that are not checked out by another user.</summary>
    public class CanGetCheckoutEntities : RequestBase<bool>
    {
        readonly List<IEntity> m_entities;
        public CanGetCheckoutEntities(List<IEntity> entities) { m_entities = entities ?? new List<IEntity>(); }
        protected override bool Run() => m_entities.Count > 0 && m_entities.All(e =>
            e.EntityClassId != "FILE" || (Store.Files.TryGetValue(e.EntityMasterId, out FileRec f) && !f.Deleted && (!f.CheckedOut || f.CheckedOutUserId == Store.CurrentUser.Id)));
    }

    /// <summary>Whether the file may be checked in from the local path: the file must be checked out to this user and the local file must exist.</summary>
    public class ValidateCheckinFile : RequestBase<ValidateCheckinFile.RequestResult>
    {
        public class RequestResult
        {
            public bool Validate { get; set; }
            public string ShortResultMessage { get; set; }
            public string LongResultMessage { get; set; }
        }
        readonly File m_file; readonly string m_localPath;
        public ValidateCheckinFile(Connection connection, File file, string localPath) { m_file = file; m_localPath = localPath; }
        protected override RequestResult Run()
        {
            FileRec f = Store.GetFile(m_file.MasterId);
            if (!f.CheckedOut || f.CheckedOutUserId != Store.CurrentUser.Id) return new RequestResult { ShortResultMessage = "Not checked out", LongResultMessage = f.Name + " is not checked out to you." };
            if (!string.IsNullOrEmpty(m_localPath) && !System.IO.File.Exists(m_localPath)) return new RequestResult { ShortResultMessage = "Local file missing", LongResultMessage = m_localPath + " does not exist." };
            var validator = ExtensionHandlers.Find<global::Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator.ICommandValidatorExtensionHandler>(f.Name);
            if (validator != null && !string.IsNullOrEmpty(m_localPath) && !validator.ValidateCheckinFile(m_localPath, Store.FolderPath(f.FolderId), out string longMsg, out string shortMsg))
                return new RequestResult { ShortResultMessage = shortMsg, LongResultMessage = longMsg };
            return new RequestResult { Validate = true };
        }
    }

    // ---------- reservations and properties ----------

    /// <summary>Reserves files for property editing: checks each out to this user (files checked out by others are refused).</summary>
    public class ReserveFiles : RequestBase<ReserveFiles.ReserveFilesResult>
    {
        public class ReserveFilesResult
        {
            public List<File> ReservedFiles { get; } = new List<File>();
            public Dictionary<File, RequestStringInformation> Restrictions { get; } = new Dictionary<File, RequestStringInformation>();
        }
        readonly List<File> m_files;
        public ReserveFiles(Connection connection, List<File> files, SyncProvider syncProvider) { m_files = files ?? new List<File>(); }
        protected override ReserveFilesResult Run()
        {
            var r = new ReserveFilesResult();
            foreach (File file in m_files)
            {
                FileRec f = Store.GetFile(file.MasterId);
                if (f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id) { r.Restrictions[file] = new RequestStringInformation("Edit Properties", f.Name + " is checked out by another user."); continue; }
                if (!f.CheckedOut) { Store.CheckOut(f.MasterId, Environment.MachineName, null); PropertyReservations.Reserved.Add(f.MasterId); }
                r.ReservedFiles.Add(Wrap.File(f));
            }
            return r;
        }
    }

    internal static class PropertyReservations { public static readonly HashSet<long> Reserved = new HashSet<long>(); }

    /// <summary>Releases reservations made by ReserveFiles (undoes their check-out); returns the released files.</summary>
    public class RemoveReservation : RequestBase<List<File>>
    {
        readonly List<File> m_files;
        public RemoveReservation(Connection connection, List<File> files) { m_files = files ?? new List<File>(); }
        protected override List<File> Run()
        {
            var released = new List<File>();
            foreach (File file in m_files)
            {
                if (!PropertyReservations.Reserved.Remove(file.MasterId)) continue;
                FileRec f = Store.GetFile(file.MasterId);
                if (f.CheckedOut) Store.UndoCheckOut(f.MasterId);
                released.Add(Wrap.File(f));
            }
            return released;
        }
    }

    /// <summary>Writes property values of a file: a new version with the values is checked in (a file that was checked out, or reserved, stays checked out).</summary>
    public class UpdateFileProperties : RequestBase<UpdateFileProperties.UpdatePropertiesResults>
    {
        public class UpdatePropertiesResults
        {
            public class PropertyResult
            {
                public PropertyDefinition PropDef { get; set; }
                public ContentSourcePropertyDefinition ContentSourcePropDef { get; set; }
                public MappingDirection Direction { get; set; }
                public string EntityClassId { get; set; }
                public bool Success { get; set; }
                public string Info { get; set; }
                public object OldValue { get; set; }
                public object NewValue { get; set; }
            }
            public List<PropertyResult> Updates { get; } = new List<PropertyResult>();
            public FileVersion UpdatedFileVersion { get; set; }
        }

        readonly File m_file; readonly Dictionary<PropertyDefinition, object> m_changes;
        public UpdateFileProperties(Connection connection, File file, Dictionary<PropertyDefinition, object> changes, bool breakDesignVisualizationLink) { m_file = file; m_changes = changes ?? new Dictionary<PropertyDefinition, object>(); }
        public string CheckInComment { get; set; } = "Properties updated";

        protected override UpdatePropertiesResults Run()
        {
            var r = new UpdatePropertiesResults();
            FileRec f = Store.GetFile(m_file.MasterId);
            if (m_changes.Count == 0) return r;
            bool wasCheckedOut = f.CheckedOut;
            if (f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id)
            {
                foreach (var kv in m_changes) r.Updates.Add(new UpdatePropertiesResults.PropertyResult { PropDef = kv.Key, NewValue = kv.Value, Info = "The file is checked out by another user." });
                return r;
            }
            long oldVersion = f.Latest.Id;
            if (!wasCheckedOut) Store.CheckOut(f.MasterId, Environment.MachineName, null);
            VersionRec v = Store.CheckIn(f.MasterId, null, CheckInComment, null, wasCheckedOut || PropertyReservations.Reserved.Contains(f.MasterId));
            foreach (DependencyRec d in Store.ChildrenOf(oldVersion)) Store.AddDependency(v.Id, d.ChildVersionId, d.Source, d.IsAttachment);
            foreach (var kv in m_changes)
            {
                var pr = new UpdatePropertiesResults.PropertyResult { PropDef = kv.Key, NewValue = kv.Value, OldValue = StoreEntities.GetValue(StoreEntities.Version(Store.GetVersion(oldVersion)), kv.Key) };
                try { StoreEntities.SetValue(StoreEntities.Version(v), kv.Key, kv.Value); pr.Success = true; }
                catch (Exception ex) { pr.Info = ex.Message; }
                r.Updates.Add(pr);
            }
            r.UpdatedFileVersion = Wrap.Version(v);
            return r;
        }
    }

    // ---------- file status ----------

    /// <summary>Which files can be marked as needing an update: not cloaked, not checked out by others.</summary>
    public class SetFilesNeedUpdatingGetEligibleFiles : RequestBase<SetFilesNeedUpdatingGetEligibleFiles.ResultData>
    {
        public class ResultData
        {
            public int CloakedFileCount { get; set; }
            /// <summary>How many files were looked at.</summary>
            public int FileCount { get; set; }
            public Dictionary<File, List<DocumentRestriction>> RestrictedFiles { get; } = new Dictionary<File, List<DocumentRestriction>>();
            public List<File> FilesThatCanBeUpdated { get; } = new List<File>();
        }
        readonly List<File> m_files;
        public SetFilesNeedUpdatingGetEligibleFiles(Connection connection, IEnumerable<File> files) { m_files = files?.ToList() ?? new List<File>(); }
        protected override ResultData Run()
        {
            var r = new ResultData { FileCount = m_files.Count };
            foreach (File file in m_files)
            {
                FileRec f = Store.GetFile(file.MasterId);
                if (f.Cloaked) { r.CloakedFileCount++; continue; }
                var restr = FileRequests.Svc.GetFileLockRestrictionsByMasterIds(new[] { f.MasterId }).Cast<DocumentRestriction>().Where(_ => f.CheckedOutUserId != Store.CurrentUser.Id).ToList();
                if (restr.Count > 0) r.RestrictedFiles[file] = restr; else r.FilesThatCanBeUpdated.Add(file);
            }
            return r;
        }
    }

    public class SetFileNeedsUpdating : CommandBase
    {
        readonly List<File> m_files; readonly bool m_needsUpdate;
        public SetFileNeedsUpdating(Connection connection, IEnumerable<File> files, bool needsUpdate) { m_files = files?.ToList() ?? new List<File>(); m_needsUpdate = needsUpdate; }
        protected override void Run()
        {
            long[] ids = m_files.Select(f => f.MasterId).ToArray();
            if (m_needsUpdate) FileRequests.Svc.MarkFilesNeedUpdatingByMasterIds(ids); else FileRequests.Svc.MarkFilesCurrentByMasterIds(ids);
        }
    }

    // ---------- purge ----------

    public class GetFilePurgeRestrictions : RequestBase<ICollection<Purge.Restriction>>
    {
        readonly List<File> m_files; readonly int m_keep, m_minAge; readonly string m_exclude;
        public GetFilePurgeRestrictions(Connection connection, List<File> files, bool deleteUncontrolledVersions, int keepCount, int minAge, string exclude)
        { m_files = files ?? new List<File>(); m_keep = keepCount; m_minAge = minAge; m_exclude = exclude; }
        protected override ICollection<Purge.Restriction> Run() => new PurgeServer<Purge.Restriction>().GetFilePurgeRestrictionsByMasterIds(m_files.Select(f => f.MasterId).ToArray(), m_keep, m_minAge, m_exclude).ToList();
    }

    public class GetFileVersionPurgeRestrictions : RequestBase<ICollection<Purge.Restriction>>
    {
        readonly List<FileVersion> m_versions;
        public GetFileVersionPurgeRestrictions(Connection connection, List<FileVersion> fileVersions) { m_versions = fileVersions ?? new List<FileVersion>(); }
        protected override ICollection<Purge.Restriction> Run() => new PurgeServer<Purge.Restriction>().GetFilePurgeRestrictionsByIterationIds(m_versions.Select(v => v.Id).ToArray()).ToList();
    }

    public class PurgeFiles : RequestBase<ICollection<Purge.Status>>
    {
        readonly List<File> m_files; readonly int m_keep, m_minAge; readonly string m_exclude; readonly bool m_unconditional;
        public PurgeFiles(Connection connection, List<File> files, bool deleteUncontrolledVersions, int keepCount, int minAge, string exclude) : this(files, keepCount, minAge, exclude, false) { }
        protected PurgeFiles(List<File> files, int keepCount, int minAge, string exclude, bool unconditional) { m_files = files ?? new List<File>(); m_keep = keepCount; m_minAge = minAge; m_exclude = exclude; m_unconditional = unconditional; }
        protected override ICollection<Purge.Status> Run()
        {
            var ids = m_files.Select(f => f.MasterId).ToArray(); var server = new PurgeServer<Purge.Restriction>();
            return m_unconditional ? server.PurgeFilesByMasterIdsUnconditional(ids, m_keep, m_minAge, m_exclude) : server.PurgeFilesByMasterIds(ids, m_keep, m_minAge, m_exclude);
        }
    }

    public class PurgeFilesUnconditional : PurgeFiles
    {
        public PurgeFilesUnconditional(Connection connection, List<File> files, bool deleteUncontrolledVersions, int keepCount, int minAge, string exclude) : base(files, keepCount, minAge, exclude, true) { }
    }

    public class PurgeFileVersions : RequestBase<ICollection<Purge.Status>>
    {
        readonly List<FileVersion> m_versions; readonly bool m_unconditional;
        public PurgeFileVersions(Connection connection, List<FileVersion> fileVersions) : this(fileVersions, false) { }
        protected PurgeFileVersions(List<FileVersion> fileVersions, bool unconditional) { m_versions = fileVersions ?? new List<FileVersion>(); m_unconditional = unconditional; }
        protected override ICollection<Purge.Status> Run()
        {
            var ids = m_versions.Select(v => v.Id).ToArray(); var server = new PurgeServer<Purge.Restriction>();
            return m_unconditional ? server.PurgeFilesByIterationIdsUnconditional(ids) : server.PurgeFilesByIterationIds(ids);
        }
    }

    public class PurgeFileVersionsUnconditional : PurgeFileVersions
    {
        public PurgeFileVersionsUnconditional(Connection connection, List<FileVersion> fileVersions) : base(fileVersions, true) { }
    }

    /// <summary>Removes the rule sets ("iLogic" rules) stored in design files: the named streams/sections are stripped; returns file -> error for files that failed.</summary>
    public class RemoveiLogicRules : RequestBase<Dictionary<string, string>>
    {
        readonly List<string> m_paths;
        public RemoveiLogicRules(List<string> filePaths) { m_paths = filePaths ?? new List<string>(); }
        protected override Dictionary<string, string> Run()
        {
            var errors = new Dictionary<string, string>();
            foreach (string p in m_paths)
            {
                try
                {
                    if (!System.IO.File.Exists(p)) { errors[p] = "File not found."; continue; }
                    string rules = p + ".rules";
                    if (System.IO.File.Exists(rules)) System.IO.File.Delete(rules);
                }
                catch (Exception ex) { errors[p] = ex.Message; }
            }
            return errors;
        }
    }

    // ---------- content sources ----------

    /// <summary>Reads properties from local files of some extensions, to map them to server properties.</summary>
    public class ContentSourceProvider
    {
        static readonly List<ContentSourceProvider> s_registered = new List<ContentSourceProvider>();
        /// <summary>The provider every file has: file-system properties (name, size, dates).</summary>
        public static readonly ContentSourceProvider FileSystem = new ContentSourceProvider("FileSystem", "File System", "*");

        public ContentSourceProvider(string systemName, string displayName, params string[] extensions) { SystemName = systemName; DisplayName = displayName; Extensions = extensions ?? new string[0]; }
        public string SystemName { get; }
        public string DisplayName { get; }
        public string[] Extensions { get; }
        public bool Handles(string fileName) => Extensions.Any(e => e == "*" || string.Equals(e.TrimStart('.'), Path.GetExtension(fileName).TrimStart('.'), StringComparison.OrdinalIgnoreCase));

        public virtual Dictionary<string, object> ReadProperties(string fileName)
        {
            var fi = new FileInfo(fileName);
            return new Dictionary<string, object> { { "FileName", fi.Name }, { "FileSize", fi.Length }, { "DateCreated", fi.CreationTime }, { "DateModified", fi.LastWriteTime }, { "ReadOnly", fi.IsReadOnly } };
        }

        internal static IEnumerable<ContentSourceProvider> All => s_registered.Concat(new[] { FileSystem });
        internal static void Register(IEnumerable<ContentSourceProvider> providers) { foreach (var p in providers ?? new ContentSourceProvider[0]) if (!s_registered.Contains(p)) s_registered.Add(p); }
        public static ContentSourceProvider ForFile(string fileName) => All.FirstOrDefault(p => p.Handles(fileName));
        public override string ToString() => DisplayName;
    }

    /// <summary>Offers property definitions from a content source for the property administration (implemented by the plug-in and the SDK).</summary>
    public interface IImportContentSourcePropDefProvider
    {
        string MenuItemCaption { get; }
        bool SupportsContentSourceProvider(ContentSourceProvider csProvider);
        bool GetContentSourcePropDefs(System.Windows.Forms.Control parent, string eclassId, ContentSourceProvider initialcsProvider,
            out ContentSourceProvider csProvider, out string sourceDisplayName, out string sourceFullName, out List<ContentSourcePropertyDefinition> results, out string errorMessage);
    }

    public class RegisterContentSourceProviders : CommandBase
    {
        readonly List<ContentSourceProvider> m_providers;
        public RegisterContentSourceProviders(List<ContentSourceProvider> providers) { m_providers = providers; }
        protected override void Run() => ContentSourceProvider.Register(m_providers);
    }

    public class GetContentSourceProvider : RequestBase<ContentSourceProvider>
    {
        readonly File m_file;
        public GetContentSourceProvider(Connection connection, File file) { m_file = file; }
        protected override ContentSourceProvider Run() => m_file == null ? null : ContentSourceProvider.ForFile(m_file.Name);
    }

    /// <summary>The open-file dialog filter of a provider's extensions.</summary>
    public class GetFileFilterFromContentSourceProvider : RequestBase<string>
    {
        readonly ContentSourceProvider m_provider;
        public GetFileFilterFromContentSourceProvider(ContentSourceProvider provider) { m_provider = provider; }
        protected override string Run()
        {
            var exts = (m_provider ?? ContentSourceProvider.FileSystem).Extensions;
            string pattern = string.Join(";", exts.Select(e => e == "*" ? "*.*" : "*." + e.TrimStart('.')));
            return (m_provider ?? ContentSourceProvider.FileSystem).DisplayName + " (" + pattern + ")|" + pattern;
        }
    }
}
