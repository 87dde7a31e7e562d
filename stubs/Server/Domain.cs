// Stand-in for the client domain layer: folders, files and file versions over the in-memory ServerStore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;
using Connectivity.Proxies.Document;
using WS = Autodesk.Connectivity.WebServices;
using VConn = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using REntity = Connectivity.Request.Foundation.Currency.IEntity;

namespace Connectivity.Services.Document
{
    /// <summary>Base of the web-service objects (WS Folder / WS File) a domain object is built on.</summary>
    public abstract class ServerState { }

    /// <summary>Creates the domain objects; a subclass implementing Folder.IFactory, File.IFactory, FileVersion.IFactory makes its own kinds.</summary>
    public class Factory
    {
        static Factory s_current;
        static bool s_discovered;
        static Factory() { AppDomain.CurrentDomain.AssemblyLoad += (s, e) => { if (!s_discovered) s_current = null; }; }

        /// <summary>The factory every layer wraps store records with: the one of the last service built, else a loaded
        /// subclass that implements the IFactory interfaces (the plug-in's), else this base one.</summary>
        public static Factory Current
        {
            get { return s_current ?? (s_current = Discover()); }
            set { s_current = value; s_discovered = value != null && value.GetType() != typeof(Factory); }
        }
        static Factory Discover()
        {
            string stubs = typeof(Factory).Assembly.GetName().Name;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == typeof(Factory).Assembly || asm.IsDynamic || !asm.GetReferencedAssemblies().Any(n => n.Name == stubs)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); } catch { continue; }
                var t = types.FirstOrDefault(x => typeof(Factory).IsAssignableFrom(x) && x != typeof(Factory) && !x.IsAbstract && typeof(Folder.IFactory).IsAssignableFrom(x)
                    && x.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
                if (t != null) { s_discovered = true; return (Factory)Activator.CreateInstance(t, true); }
            }
            return new Factory();
        }

        public Folder CreateFolder(FolderRec rec, Folders svc = null)
        {
            var s = new WS.Folder(rec); svc = svc ?? Folders.Instance;
            return (this as Folder.IFactory)?.Create(s, svc) ?? new Folder(s, svc);
        }
        public File CreateFile(FileRec rec, Files svc = null) => CreateFile(rec.Latest, svc);
        public File CreateFile(VersionRec rec, Files svc = null)
        {
            var s = new WS.File(rec); svc = svc ?? Files.Instance;
            return (this as File.IFactory)?.Create(s, svc) ?? new File(s, svc);
        }
        public FileVersion CreateFileVersion(VersionRec rec, Files svc = null)
        {
            var s = new WS.File(rec); svc = svc ?? Files.Instance;
            return (this as FileVersion.IFactory)?.Create(s, svc) ?? new FileVersion(s, svc);
        }
    }

    /// <summary>Shortcuts that wrap store records as domain objects through Factory.Current.</summary>
    public static class Wrap
    {
        public static Folder Folder(FolderRec r) => r == null ? null : Factory.Current.CreateFolder(r);
        public static Folder Folder(long id) => Folder(ServerStore.Instance.GetFolder(id));
        public static File File(FileRec r) => r == null ? null : Factory.Current.CreateFile(r);
        public static File FileOfVersion(VersionRec r) => r == null ? null : Factory.Current.CreateFile(r);
        public static FileVersion Version(VersionRec r) => r == null ? null : Factory.Current.CreateFileVersion(r);
        public static FileVersion Version(long versionId) => Version(ServerStore.Instance.GetVersion(versionId));
        public static CustomEntity CustomEntity(CustomEntityRec r) => r == null ? null : new CustomEntity(r);
        public static CustomEntity CustomEntity(long id) => CustomEntity(ServerStore.Instance.GetCustomEntity(id));
        public static ArrayList List<T>(IEnumerable<T> items) => new ArrayList(items.ToList());
        /// <summary>Whether a file version passes an attribute filter (hidden files only when asked for).</summary>
        public static bool Passes(VersionRec v, global::Connectivity.Services.Document.File.Attributes a) =>
            !v.Hidden || (a & (global::Connectivity.Services.Document.File.Attributes.Hidden | global::Connectivity.Services.Document.File.Attributes.Visible)) != 0;
    }

    /// <summary>A file's classification, comparable and convertible with both the web-service and the proxy enum.</summary>
    public readonly struct FileClassValue : IEquatable<FileClassValue>
    {
        readonly WS.FileClassification m_value;
        public FileClassValue(WS.FileClassification value) { m_value = value; }
        public static implicit operator WS.FileClassification(FileClassValue v) => v.m_value;
        public static implicit operator DocumentServiceProxy.FileClassification(FileClassValue v) => (DocumentServiceProxy.FileClassification)(int)v.m_value;
        public static implicit operator FileClassValue(WS.FileClassification v) => new FileClassValue(v);
        public static implicit operator FileClassValue(DocumentServiceProxy.FileClassification v) => new FileClassValue((WS.FileClassification)(int)v);
        public static explicit operator int(FileClassValue v) => (int)v.m_value;
        public static bool operator ==(FileClassValue a, FileClassValue b) => a.m_value == b.m_value;
        public static bool operator !=(FileClassValue a, FileClassValue b) => a.m_value != b.m_value;
        public bool Equals(FileClassValue other) => other.m_value == m_value;
        public override bool Equals(object obj) => obj is FileClassValue v ? Equals(v) : obj is WS.FileClassification w ? w == m_value : obj is DocumentServiceProxy.FileClassification d && (int)d == (int)m_value;
        public override int GetHashCode() => (int)m_value;
        public override string ToString() => m_value.ToString();
    }

    /// <summary>Category of an entity.</summary>
    public class CategoryInfo { public long CategoryId { get; set; } public string CategoryName { get; set; } = "Base"; }
    /// <summary>Revision state of a version (one revision per file here).</summary>
    public class RevisionInfo
    {
        public string RevisionLabel { get; set; } = "";
        public bool IsTipVersionOfCurrentRevision { get; set; } = true;
        public bool IsTipReleasedOfTipRevision { get; set; }
        public bool IsTipVersionOfTipRevision { get; set; } = true;
        public bool IsNullRevision => string.IsNullOrEmpty(RevisionLabel);
    }
    /// <summary>Lifecycle state of a version: files here have no lifecycle, so every version is consumable.</summary>
    public class LifecycleInfo
    {
        public string StateName { get; set; } = "";
        public bool IsReleased { get; set; }
        public bool IsConsumable { get; set; } = true;
    }

    /// <summary>A server folder.</summary>
    public class Folder : REntity, ICloneable
    {
        public interface IFactory { Folder Create(ServerState serverState, Folders folderService); }

        /// <summary>Why a folder cannot be deleted (one entry per file and reason).</summary>
        public class DeleteRestriction
        {
            public enum Reason
            {
                None, FILE_ATTACHED_TO_CHANGEORDER, FILE_ATTACHED_TO_FORUM_MESSAGE,
                FILE_CHECKED_OUT, FILE_HAS_DEPENDENTS, FILE_IS_ATTACHED, FILE_IS_LABELED, FILE_IS_LINKED, FILE_IS_RELEASED,
                FILE_LINK_REFERENCES_EXIST_IN_FOLDER_SUBTREE, FILE_LINK_REFERENCES_SHALLOW_DELETE_RESTRICTION,
                FOLDER_LINK_REFERENCES_EXIST_IN_FOLDER_SUBTREE, FOLDER_LINK_REFERENCES_SHALLOW_DELETE_RESTRICTION,
                CheckedOut = FILE_CHECKED_OUT, IsCheckedOut = FILE_CHECKED_OUT, Dependency = FILE_HAS_DEPENDENTS, HasDependencies = FILE_HAS_DEPENDENTS
            }
            public DeleteRestriction(Reason code, string file, string info, bool canOverride) { Code = code; File = file; Info = info; CanOverride = canOverride; }
            public Reason Code { get; }
            public string File { get; }
            public string Info { get; }
            public bool CanOverride { get; }
        }

        WS.Folder m_state;
        protected Folders m_folderService;
        public Folder(ServerState serverState, Folders folderService) { m_state = (WS.Folder)serverState; m_folderService = folderService ?? Folders.Instance; }
        public Folder(WS.Folder folder) : this(folder, null) { }

        public WS.Folder ServerState => m_state;
        internal FolderRec Rec => m_state.Rec;
        public long Id => Rec.Id;
        public string Name => Rec.Name;
        public string FullName => m_state.FullName;
        public string FullUncName => m_state.FullUncName;
        public Connectivity.Explorer.Foundation.ArchiveStatus ArchiveStatus => m_state.ArchiveStatus;
        public long ParentId => Rec.ParentId;
        public bool IsLibrary => Rec.IsLibrary;
        public bool IsVaultRoot => Rec.ParentId == -1;
        public bool Cloaked => Rec.Cloaked;
        public bool IsCloaked => Rec.Cloaked;
        public DateTime CreateDate => Rec.CreateDate;
        public string CreateUserName => Rec.CreateUser;
        public CategoryInfo CategoryInfo => new CategoryInfo { CategoryName = Rec.Category ?? "Base" };
        public Connectivity.Request.Foundation.Currency.LinkInfo LinkInfo { get; set; }
        public object Security => ServerStore.Instance.GetAcl(Rec.Id);
        public int NumberOfChildren => ServerStore.Instance.ChildFolders(Rec.Id).Count;
        public Folders FolderService => m_folderService;
        public string EntityName => Rec.Name;
        public long EntityIterationId => Rec.Id;
        public long EntityMasterId => Rec.Id;
        public string EntityClassId => "FLDR";
        public string ServerEntityClassId => "FLDR";
        public string PersistableId => Rec.Id.ToString();

        Folder m_parent;
        /// <summary>Remembers the parent folder object, so GetParentFolder needs no lookup.</summary>
        public void SetParentFolder(Folder parent) => m_parent = parent;
        public Folder GetParentFolder() => Rec.ParentId < 0 ? null : m_parent != null && m_parent.Id == Rec.ParentId ? m_parent : m_folderService.GetFolder(Rec.ParentId);
        /// <summary>
        /// The connection argument is ignored in this stub, and every overload that takes one reads
        /// ServerStore.Instance instead. The real client classes reach the server through the
        /// connection they are given.
        /// </summary>
        public Folder GetParentFolder(VConn connection) => GetParentFolder();
        public Folder GetRootFolder(VConn connection) => GetRootFolder();
        public ArrayList GetFiles(VConn connection, File.Attributes attributes) => GetFiles(attributes);
        public ArrayList GetFolders(VConn connection) => GetFolders();
        public Folder AddFolder(VConn connection, string name, bool isLibrary) => AddFolder(name, isLibrary);
        public Folder CachedParentFolder => GetParentFolder();
        public Folder GetRootFolder() => m_folderService.GetRootFolder();
        public ArrayList GetFiles(File.Attributes attributes) => m_folderService.GetFiles(this, attributes);
        public ArrayList GetFolders() => m_folderService.GetFolders(this, false);
        public Folder AddFolder(string name, bool isLibrary) => m_folderService.AddFolder(this, name, isLibrary);
        public List<DeleteRestriction> GetDeleteRestrictions(VConn connection) => Folders.DeleteRestrictionsOf(Rec.Id);
        public List<DocumentRestriction> GetRenameRestrictions(VConn connection, string newName) => FolderServices.Instance.GetFolderRenameRestrictions(connection, this, newName);
        public global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity ConvertToVdfIEntity(VConn connection) =>
            new global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(connection, m_state);
        public void ResetServerState(Folder other) { if (other != null) m_state = other.m_state; }
        /// <summary>A copy with the same state and link.</summary>
        public object Clone() => MemberwiseClone();
        public override bool Equals(object obj) => obj is Folder f && f.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Name;
    }

    /// <summary>A server file (its master), seen through one of its versions (usually the latest).</summary>
    public class File : REntity, ICloneable
    {
        public interface IFactory { File Create(ServerState serverState, Files fileService); }

        /// <summary>Filters and retrieval options of file queries.</summary>
        [Flags]
        public enum Attributes
        {
            None = 0, Normal = 0, Default = 0,
            Hidden = 1, HiddenFiles = 1, Visible = 2, Hide = 4, CheckedIn = 8, Released = 16, LatestOnly = 32, IncludeLatestVersionFilesOnly = 32,
            Parent = 64, Properties = 128, ReferenceAssociations = 256, CoreAssembly = 512, Paging = 1024, Id = 2048, FileName = 4096,
            Filesize = 8192, Cloaked = 16384, AllNonCloaked = Hidden | Visible, AllFiles = Hidden | Visible | Cloaked, All = AllFiles,
            AllFilesOn = AllFiles, NoFilter = AllFiles
        }

        /// <summary>File properties: definitions, values (items) and groups.</summary>
        public class Property
        {
            public class Definition
            {
                public enum StateEnum { InUse, Voided }
                internal PropDefRec Rec;
                public Definition() { Rec = new PropDefRec(); }
                public Definition(PropDefRec rec) { Rec = rec; }
                public long Id => Rec.Id;
                public string DisplayName { get => Rec.DispName; set => Rec.DispName = value; }
                public string OriginalDisplayName => Rec.SysName;
                public string ColumnName => Rec.SysName;
                public string PropertyIdentifier => Rec.SetPropId ?? Rec.SysName;
                public string PropertySetId => Rec.SetId ?? (Rec.IsSystem ? "System" : "User");
                public string DataType => Rec.SetType ?? Rec.DataType;
                public bool IsDefaultProperty => Rec.IsSystem;
                public StateEnum State { get => Rec.Active ? StateEnum.InUse : StateEnum.Voided; set => Rec.Active = value == StateEnum.InUse; }
                public long UsageCount => ServerStore.Instance.Versions.Values.Count(v => v.Props.ContainsKey(Rec.Id));
                public ArrayList ValueList => new ArrayList(ServerStore.Instance.Versions.Values.Where(v => v.Props.ContainsKey(Rec.Id)).Select(v => v.Props[Rec.Id]).Distinct().ToList());
                public override string ToString() => DisplayName;
            }
            public class Item
            {
                public Item(long fileVersionId, long propertyDefinitionId, object value) { FileVersionId = fileVersionId; PropertyDefinitionId = propertyDefinitionId; Value = value; }
                public Item(File file, long propertyDefinitionId, object value) : this(file.Id, propertyDefinitionId, value) { }
                public long FileVersionId { get; }
                public long PropertyDefinitionId { get; }
                public object Value { get; set; }
            }
            /// <summary>A group of property definitions shown as one column.</summary>
            public class Group
            {
                static readonly List<Group> s_groups = new List<Group>();
                internal static List<Group> All => s_groups;
                public Group() { Id = ServerStore.Instance.NewId(); }
                public Group(string displayName, string columnName, string dataType) : this() { DisplayName = displayName; ColumnName = columnName; DataType = dataType; }
                public long Id { get; set; }
                public string DisplayName { get; set; }
                public string ColumnName { get; set; }
                public string DataType { get; set; } = "String";
                public bool IsDefaultGroup { get; set; }
                public bool IsNewGroup { get; set; } = true;
                public Definition.StateEnum State { get; set; }
                public ArrayList Children { get; } = new ArrayList();
                long? m_usage;
                public long UsageCount { get => m_usage ?? Children.OfType<Definition>().Sum(d => d.UsageCount); set => m_usage = value; }
                public void AddChild(Definition def) { if (!Children.Contains(def)) Children.Add(def); }
                public void RemoveChild(Definition def) => Children.Remove(def);
                public void RemoveAllChildren() => Children.Clear();
            }
        }

        /// <summary>One search condition of a file search.</summary>
        public class SearchCondition
        {
            public enum PropertySearchType { SingleProperty, SearchAll, FullTextSearch, AllProperties }
            public long PropertyDefinitionID { get; set; }
            public long SearchOperator { get; set; }
            public string SearchText { get; set; }
            public PropertySearchType PropSearchType { get; set; }
            public bool PromptForValue { get; set; }
        }

        /// <summary>Why a file cannot be deleted.</summary>
        public class DeleteRestriction
        {
            public enum Reason
            {
                None, AttachmentDependants, Dependants, FileAttachedToChangeOrder, FileAttachedToForumMessage, FileControlledByCO,
                FileLinkDependent, FileLinkDependentLocked, Label, LinkDependants, OtherCheckOut, Released
            }
            public DeleteRestriction(Reason code, string info) { Code = code; Info = info; }
            public Reason Code { get; }
            public string Info { get; }
        }

        public enum FileRenameRestrictionCode { None, CheckedOut, ReleasedRevisionsNotInEffect, NameExists }

        /// <summary>Why a file cannot be renamed.</summary>
        public class RenameRestriction
        {
            public RenameRestriction(FileRenameRestrictionCode code, string info) { Code = code; Info = info; }
            public FileRenameRestrictionCode Code { get; }
            public string Info { get; }
        }

        WS.File m_state;
        protected Files m_fileService;
        public File(ServerState serverState, Files fileService) { m_state = (WS.File)serverState; m_fileService = fileService ?? Files.Instance; }
        public File(WS.File file) : this(file, null) { }
        public File(global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration fileIteration) : this(fileIteration.WebServiceFile, null) { }

        public WS.File ServerState => m_state;
        internal VersionRec VersionRec => m_state.Rec;
        internal FileRec Master => ServerStore.Instance.Files.TryGetValue(m_state.MasterId, out var m) ? m : null;
        public long Id => m_state.Id;
        public long MasterId => m_state.MasterId;
        public string Name => m_state.Name;
        public long FolderId => m_state.FolderId;
        public bool Exists => Master != null && !Master.Deleted;
        public bool CheckedOut => m_state.CheckedOut;
        public long CheckedOutUserId => m_state.CkOutUserId;
        public string CheckedOutMachine => m_state.CkOutMach;
        public string CheckedOutSpec => m_state.CkOutSpec;
        public bool Cloaked => m_state.Cloaked;
        public bool IsCloaked => m_state.Cloaked;
        public bool IsCheckedOutOrCloaked => CheckedOut || Cloaked;
        public bool Locked => m_state.Locked;
        public bool Hidden => m_state.Hidden;
        public bool IsOnSite => true;
        public Connectivity.Explorer.Foundation.ArchiveStatus ArchiveStatus => m_state.ArchiveStatus;
        /// <summary>Whether the file is marked as needing an update (its status, or a child newer than the version it uses).</summary>
        public bool NeedsUpdating => Master != null && (Master.Status == DocumentServiceProxy.FileStatus.NeedsUpdating ||
            ServerStore.Instance.ChildrenOf(Master.Latest.Id, false).Any(d => ServerStore.Instance.Versions.TryGetValue(d.ChildVersionId, out var c) && ServerStore.Instance.Files.TryGetValue(c.MasterId, out var cm) && cm.Latest.Id != c.Id));
        public int MaxCheckedInVersionNumber => m_state.MaxCkInVerNum;
        /// <summary>The version this file is seen through; setting it moves the file to that version.</summary>
        public FileVersion FileVersion { get => Factory.Current.CreateFileVersion(m_state.Rec, m_fileService); set { if (value != null) m_state = value.ServerState; } }
        public Files FileService => m_fileService;
        Folder[] m_parentFolders;
        /// <summary>The folders the file stands in (the cached ones when set).</summary>
        public Folder[] ParentFolders(VConn connection) => m_parentFolders ?? (Master == null ? new Folder[0] : new[] { Wrap.Folder(Master.FolderId) });
        /// <summary>Caches the given parent folders (fetched in a batch by the caller); null clears the cache.</summary>
        public Folder[] ParentFolders(VConn connection, Folder folder) => ParentFolders(connection, folder == null ? null : new[] { folder });
        public Folder[] ParentFolders(VConn connection, Folder[] folders) { m_parentFolders = folders; return ParentFolders(connection); }
        public bool HasCachedParentFolders => m_parentFolders != null;
        FilePath m_filePath;
        public FilePath FilePath { get => m_filePath ?? (Master == null ? null : new FilePath(this, Wrap.Folder(Master.FolderId))); set => m_filePath = value; }
        public FileStatus FileStatus => Master == null ? FileStatus.Unknown : Master.Status == DocumentServiceProxy.FileStatus.NeedsUpdating ? FileStatus.NeedsUpdate : Master.Status == DocumentServiceProxy.FileStatus.UpToDate ? FileStatus.Latest : FileStatus.Unknown;
        public string FileStatusString => FileStatus.ToString();
        public DesignVisualizationAttachmentStatus DesignVisualizationAttachmentStatus => FileVersion.FileAttachmentStatus;
        public RevisionInfo RevisionInfo => FileVersion.RevisionInfo;
        public string EntityName => Name;
        public long EntityIterationId => Id;
        public long EntityMasterId => MasterId;
        public string EntityClassId => "FILE";
        public string ServerEntityClassId => "FILE";
        public Connectivity.Request.Foundation.Currency.LinkInfo LinkInfo { get; set; }
        public string PersistableId => MasterId.ToString();

        public FileVersion GetLatestFileVersion() => Wrap.Version(ServerStore.Instance.GetFile(MasterId).Latest);
        public FileVersion GetLatestFileVersion(VConn connection) => GetLatestFileVersion();
        public ArrayList GetVersions(VConn connection) => GetVersions();
        public FileVersion GetFileVersion(int versionNumber) => m_fileService.GetFileVersion(this, versionNumber);
        public FileVersion UndoCheckout(VConn connection, string downloadToPath) => UndoCheckout(downloadToPath);
        public FileVersion CheckoutLatestFileVersion(VConn connection, Folder folder, string machine, string localPath, string comment, string downloadToPath, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider) =>
            CheckoutLatestFileVersion(folder, machine, localPath, comment, downloadToPath, syncProvider);
        public FileVersion GetLatestUncheckedoutVersion() => GetLatestFileVersion();
        public FileVersion GetFileVersion(VConn connection, int versionNumber) => m_fileService.GetFileVersion(this, versionNumber);
        public ArrayList GetVersions() => m_fileService.GetFileVersions(this);
        /// <summary>Checks the file out to this machine (downloading the latest version to localPath when given) and returns the latest version.</summary>
        public FileVersion CheckoutLatestFileVersion(Folder folder, string machine, string localPath, string comment, string downloadToPath, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider)
        {
            var rec = ServerStore.Instance.CheckOut(MasterId, machine, localPath);
            if (!string.IsNullOrEmpty(downloadToPath)) ServerStore.Instance.DownloadTo(rec.Latest.Id, downloadToPath);
            m_state = new WS.File(rec.Latest);
            return Wrap.Version(rec.Latest);
        }
        public FileVersion UndoCheckout(string downloadToPath) => m_fileService.UndoCheckout(this, downloadToPath);
        public File Clone() => (File)MemberwiseClone();
        object ICloneable.Clone() => Clone();
        public global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity ConvertToVdfIEntity(VConn connection) =>
            new global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration(connection, m_state);
        protected void ResetServerState(File other) { if (other != null) m_state = other.m_state; }
        public override bool Equals(object obj) => obj is File f && f.MasterId == MasterId;
        public override int GetHashCode() => MasterId.GetHashCode();
        public override string ToString() => Name;
    }

    /// <summary>One version of a server file.</summary>
    public class FileVersion : REntity, ICloneable
    {
        public interface IFactory { FileVersion Create(ServerState serverState, Files fileService); }

        /// <summary>Which relations of a version to follow.</summary>
        [Flags]
        public enum DependencyRelationEnum
        {
            None = 0, NONE = 0, DependencyRelationNone = 0,
            Children = 1, Child = 1, CHILDREN = 1, DependencyRelationChildren = 1,
            Parents = 2, Parent = 2, DependencyRelationParents = 2,
            Both = 3, All = 3, DependencyRelationAll = 3,
            Dependency = 4, Attachments = 8, AllAssociations = Children | Dependency | Attachments, RequiresReferenceId = 16, CHILDREN_DATA = 32
        }

        /// <summary>A dependency (or attachment) from a parent version to a child version.</summary>
        public class Dependency
        {
            public Dependency(FileVersion parent, FileVersion child, bool manualAdd, string linkType, string refId, bool pathChanged, string childPath)
            {
                Parent = parent; Child = child; IsManulAdd = manualAdd; LinkType = linkType; RefId = refId; PathChanged = pathChanged; ChildPath = childPath;
            }
            public Dependency(FileVersion parent, FileVersion child, bool manualAdd, string linkType) : this(parent, child, manualAdd, linkType, null, false, null) { }
            internal Dependency(DependencyRec d) : this(Wrap.Version(d.ParentVersionId), Wrap.Version(d.ChildVersionId), d.IsAttachment, d.IsAttachment ? "Attachment" : "Dependency", d.Source, false, d.Source) { }
            public FileVersion Parent { get; set; }
            public FileVersion Child { get; set; }
            public bool IsManulAdd { get; set; }
            public string LinkType { get; set; }
            public string RefId { get; set; }
            public bool PathChanged { get; set; }
            public string ChildPath { get; set; }
        }

        /// <summary>A version with the path it stands at.</summary>
        public class Path
        {
            public Path(FileVersion fileVersion, string virtualPath) { FileVersion = fileVersion; VirtualPath = virtualPath; }
            public FileVersion FileVersion { get; }
            public File File => FileVersion?.File;
            public string VirtualPath { get; }
        }

        /// <summary>Why a dependency cannot be changed.</summary>
        public class DependencyRestriction
        {
            public enum Reason { None, AUTOATTACHED, AutomaticAttachment, CHECKEDOUT, IsCheckedOut, DEPENDENTS, HasDependants, ManualDependencyDefinedOnChildByAnotherParent }
            public DependencyRestriction(Reason code, string name, int version) { Code = code; Name = name; Version = version; }
            public Reason Code { get; }
            public string Name { get; }
            public int Version { get; }
        }

        WS.File m_state;
        protected Files m_fileService;
        public FileVersion(ServerState serverState, Files fileService) { m_state = (WS.File)serverState; m_fileService = fileService ?? Files.Instance; }
        public FileVersion(WS.File file) : this(file, null) { }
        public FileVersion(global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration fileIteration) : this(fileIteration.WebServiceFile, null) { }

        public WS.File ServerState => m_state;
        internal VersionRec Rec => m_state.Rec;
        public long Id => m_state.Id;
        public long VersionId => m_state.Id;
        public long EntityIterationId => m_state.Id;
        public long MasterId => m_state.MasterId;
        public long EntityMasterId => m_state.MasterId;
        public string EntityName => m_state.Name;
        public string EntityClassId => "FILE";
        public string ServerEntityClassId => "FILE";
        public bool IsCloaked => ServerStore.Instance.Files.TryGetValue(m_state.MasterId, out var m) && m.Cloaked;
        public string PersistableId => m_state.Id.ToString();
        public string Name => m_state.Name;
        public int VersionNumber => m_state.VerNum;
        public string VersionName => m_state.VerName;
        public FileClassValue FileClass => m_state.FileClass;
        public long FileSize => m_state.FileSize;
        public string Comment => m_state.Comm;
        public DateTime CreateDate => m_state.CreateDate;
        public DateTime CheckInDate => m_state.CkInDate;
        public DateTime LastModDate => m_state.ModDate;
        public string CreateUserName => m_state.CreateUserName;
        /// <summary>CRC-32 of the version's bytes (as a local copy's checksum is computed).</summary>
        public int Checksum => m_state.Cksum;
        public bool OnSite => true;
        public CategoryInfo CategoryInfo => new CategoryInfo();
        /// <summary>The revision label is the version's Revision property (empty: no revision).</summary>
        public RevisionInfo RevisionInfo => new RevisionInfo { RevisionLabel = Convert.ToString(ServerStore.Instance.GetProperty(Rec.Id, ServerStore.Instance.FindPropDef("Revision")?.Id ?? 0)),
            IsTipVersionOfCurrentRevision = Rec.VersionNumber == m_state.MaxCkInVerNum, IsTipVersionOfTipRevision = Rec.VersionNumber == m_state.MaxCkInVerNum };
        public LifecycleInfo LifecycleInfo => new LifecycleInfo();
        public Connectivity.Request.Foundation.Currency.LinkInfo LinkInfo { get; set; }
        /// <summary>The status set on the version, else: no visualization (absent), one made from an earlier version (out of date), or one made from this version (current).</summary>
        public DesignVisualizationAttachmentStatus FileAttachmentStatus => ServerStore.Instance.VizStatus.TryGetValue(Rec.Id, out var s) ? (DesignVisualizationAttachmentStatus)s
            : global::Connectivity.Request.Document.Request.File.Viz.Of(Rec.Id) is VersionRec viz ? (viz.Id < Rec.Id ? DesignVisualizationAttachmentStatus.OutOfDate : DesignVisualizationAttachmentStatus.Current)
            : DesignVisualizationAttachmentStatus.Absent;
        File m_file;
        /// <summary>The file of this version (its latest state unless a File was set; once the file is deleted, as this version holds it).</summary>
        public virtual File File { get => m_file ?? Factory.Current.CreateFile(ServerStore.Instance.Files.TryGetValue(m_state.MasterId, out var f) ? f.Latest : m_state.Rec, m_fileService); set => m_file = value; }
        public Files FileService => m_fileService;

        public BOMData BOMData(VConn connection) => Document.BOMData.Of(Rec.Id);
        /// <summary>Attaches a parts list to this version.</summary>
        public void BOMData(BOMData bom) => bom?.SaveFor(Rec.Id);
        public BOMData GetCacheBOMData() => Document.BOMData.Of(Rec.Id);
        public void DownloadFileVersion(VConn connection, string directory, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider) => DownloadFileVersion(directory, syncProvider);
        public ArrayList GetChildDependencies(VConn connection, File.Attributes attributes) => GetChildDependencies(attributes);
        public ArrayList GetParentDependencies(VConn connection, File.Attributes attributes) => GetParentDependencies(attributes);
        public ArrayList GetChildDependencies(VConn connection, bool dependencies, bool attachments, File.Attributes attributes) => GetChildDependencies(dependencies, attachments, attributes);
        public ArrayList GetParentDependencies(VConn connection, bool dependencies, bool attachments, File.Attributes attributes) => GetParentDependencies(dependencies, attachments, attributes);
        public void DownloadFileVersion(string directory, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider) => ServerStore.Instance.DownloadTo(Rec.Id, directory);
        public void DownloadFileVersion(string directory, string fileName, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider) => ServerStore.Instance.DownloadForGet(Rec.Id, directory, fileName);
        public ArrayList GetChildDependencies(File.Attributes attributes) => GetChildDependencies(true, true, attributes);
        public ArrayList GetChildDependencies(bool dependencies, bool attachments, File.Attributes attributes) =>
            Wrap.List(ServerStore.Instance.ChildrenOf(Rec.Id).Where(d => (d.IsAttachment ? attachments : dependencies) && Wrap.Passes(ServerStore.Instance.GetVersion(d.ChildVersionId), attributes)).Select(d => new Dependency(d)));
        public ArrayList GetParentDependencies(File.Attributes attributes) => GetParentDependencies(true, true, attributes);
        public ArrayList GetParentDependencies(bool dependencies, bool attachments, File.Attributes attributes) =>
            Wrap.List(ServerStore.Instance.ParentsOf(Rec.Id).Where(d => (d.IsAttachment ? attachments : dependencies) && Wrap.Passes(ServerStore.Instance.GetVersion(d.ParentVersionId), attributes)).Select(d => new Dependency(d)));
        public ArrayList GetAllFileVersionDependencies(File.Attributes attributes)
        {
            var all = GetChildDependencies(attributes); all.AddRange(GetParentDependencies(attributes)); return all;
        }
        /// <summary>The highest version in a list sorted by version number (values are FileVersion objects or wrappers with a FileVersion).</summary>
        public static FileVersion GetLatestVersionFromList(SortedList sortedList)
        {
            if (sortedList == null || sortedList.Count == 0) return null;
            object last = sortedList.GetByIndex(sortedList.Count - 1);
            return last as FileVersion ?? last?.GetType().GetProperty("FileVersion")?.GetValue(last) as FileVersion;
        }
        public global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity ConvertToVdfIEntity(VConn connection) =>
            new global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration(connection, m_state);
        public void RefreshState(FileVersion other) { if (other != null) m_state = other.m_state; }
        public FileVersion Clone() => (FileVersion)MemberwiseClone();
        object ICloneable.Clone() => Clone();
        public override bool Equals(object obj) => obj is FileVersion f && f.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Name;
    }
}
