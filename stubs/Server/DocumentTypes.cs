// Stand-in for the client domain layer: the smaller document types (restrictions, labels, entities, naming schemes, BOM, purge, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;
using REntity = Connectivity.Request.Foundation.Currency.IEntity;
using VConn = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Services.Document
{
    public enum FileAssociationTypeEnum { None = 0, Dependency = 1, FileToFile = 1, Attachment = 2, FileToLink = 4, All = 7 }
    public enum DesignVisualizationAttachmentStatus { None, Absent, Current, IncorrectlyTagged, MissingDependencies, NotSynchronized, OutOfDate, Published, Skip, StaleAttachment, Unpublished, Verified }
    public enum FileColumnKeyEnum { FileName, FolderName, Restriction }
    public enum FolderType { None, Folder, Library, Root }
    public enum RelationType { FileParentChild, FolderChild, Link }
    public enum CustomEntityType { ProviderForAllCustomEntityExplorerObjects, ProviderForParticularCustomEntityExplorerObject }

    /// <summary>Kinds of entities a restriction can name.</summary>
    public class Entity { public enum EntityType { FILE, FOLDER, CUSTOMENTITY, ITEM, CHANGEORDER } }

    /// <summary>Status of a file as a file-status column shows it.</summary>
    public class FileStatus
    {
        public enum VersionStateEnum { Unknown, LatestVersion, OlderVersion, UnlinkedDownloadedNewestVersion, NotDownloaded }
        public FileStatus(string name, VersionStateEnum state) { Name = name; VersionState = state; }
        public string Name { get; }
        public VersionStateEnum VersionState { get; }
        public static readonly FileStatus Unknown = new FileStatus("Unknown", VersionStateEnum.Unknown);
        public static readonly FileStatus Latest = new FileStatus("Latest", VersionStateEnum.LatestVersion);
        public static readonly FileStatus NeedsUpdate = new FileStatus("NeedsUpdate", VersionStateEnum.OlderVersion);
        public override string ToString() => Name;
    }

    /// <summary>An entity (file version, folder, custom entity) gathered with the folder it stands in.</summary>
    public class EntityInstance
    {
        Folder m_folder;
        public EntityInstance(REntity entity) { Entity = entity; }
        public EntityInstance(REntity entity, Folder folder) { Entity = entity; m_folder = folder; }
        public REntity Entity { get; }
        /// <summary>Sets the folder the entity stands in.</summary>
        public void Folder(VConn connection, Folder folder) => m_folder = folder;
        public Folder Folder()
        {
            if (m_folder != null) return m_folder;
            if (Entity is FileVersion fv) return Wrap.Folder(ServerStore.Instance.GetFile(fv.MasterId).FolderId);
            if (Entity is File f) return Wrap.Folder(ServerStore.Instance.GetFile(f.MasterId).FolderId);
            return null;
        }
        public override bool Equals(object obj) => obj is EntityInstance o && Equals(o.Entity, Entity) && Equals(o.m_folder, m_folder);
        public override int GetHashCode() => Entity?.GetHashCode() ?? 0;
    }

    /// <summary>A parent-child relation between two gathered entities.</summary>
    public class EntityRelationship
    {
        public EntityRelationship(EntityInstance parent, EntityInstance child, RelationType type, string source) { Parent = parent; Child = child; RelationType = type; Source = source; }
        public EntityInstance Parent { get; }
        public EntityInstance Child { get; }
        public RelationType RelationType { get; }
        public string Source { get; }
        public string Key => Id(Parent) + "->" + Id(Child) + ":" + RelationType;
        static string Id(EntityInstance i) => i?.Entity is FileVersion fv ? "V" + fv.Id : i?.Entity is Folder f ? "F" + f.Id : i?.Entity is CustomEntity c ? "C" + c.Id : i?.Entity?.GetHashCode().ToString();
    }

    /// <summary>A custom entity (an instance of a custom entity class).</summary>
    public class CustomEntity : REntity, ICloneable
    {
        public CustomEntity(CustomEntityRec rec) { Rec = rec; }
        public CustomEntity(global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.CustomObject customObject) : this(ServerStore.Instance.GetCustomEntity(customObject.Id)) { }
        public CustomEntityRec Rec { get; }
        public long Id => Rec.Id;
        public string Name => Rec.Name;
        public string Number => Rec.Number;
        public string EntityName => Rec.Name;
        public long EntityIterationId => Rec.Id;
        public long EntityMasterId => Rec.Id;
        /// <summary>The custom entity class (its name) this entity belongs to.</summary>
        public string EntityClassId => ServerStore.Instance.EntityClasses.TryGetValue(Rec.ClassId, out var c) ? c.Name : "CUSTENT";
        public string ServerEntityClassId => "CUSTENT";
        public string PersistableId => Rec.Id.ToString();
        public bool IsCloaked => false;
        public bool Locked => false;
        public Connectivity.Request.Foundation.Currency.LinkInfo LinkInfo { get; set; }
        /// <summary>Reports this entity as changed to a command's change list, as the explorer object the shell makes of it.</summary>
        public void AddToUpdateList(object changeList, bool refresh)
            => (changeList as global::Connectivity.Explorer.Framework.ExplorerChangeList)?.OnUpdate(global::Connectivity.Common.CommonApp.Instance?.Services
                .Get<global::Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService>()?.GetExplorerObject(this), refresh);
        public object Clone() => MemberwiseClone();
        public override bool Equals(object obj) => obj is CustomEntity c && c.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Name;
    }

    /// <summary>A label: a named set of file versions.</summary>
    public class Label
    {
        public Label() { Rec = new LabelRec(); }
        public Label(LabelRec rec) { Rec = rec; }
        public LabelRec Rec { get; }
        public long Id => Rec.Id;
        public string Name { get => Rec.Name; set => Rec.Name = value; }
        public string Comment { get => Rec.Comment ?? ""; set => Rec.Comment = value; }
        public DateTime CreateDate => Rec.CreateDate;
        public string User => Rec.CreateUser;
        public int FileCount => Rec.VersionIds.Count;
        public ArrayList GetFiles() => Labels.Instance.GetFiles(Rec.Id);
        public override bool Equals(object obj) => obj is Label l && l.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Name;
    }

    /// <summary>A file with the folder it stands in.</summary>
    public class FilePath
    {
        public FilePath(File file, Folder folder) { File = file; Folder = folder; }
        internal static FilePath OfVersion(VersionRec v) => new FilePath(Wrap.FileOfVersion(v), Wrap.Folder(ServerStore.Instance.GetFile(v.MasterId).FolderId));
        public File File { get; }
        public Folder Folder { get; }
        public string FullName => Folder.FullName + "/" + File.Name;
        public override string ToString() => FullName;
    }

    /// <summary>A version and whether the attachment pins it.</summary>
    public class FileVersionAndPin
    {
        public FileVersionAndPin(FileVersion file, bool pin) { File = file; Pin = pin; }
        public FileVersion File { get; set; }
        public bool Pin { get; set; }
    }

    /// <summary>A restriction on an operation, with the file it concerns.</summary>
    public class DocumentRestriction
    {
        public enum Reason { None, CheckedOut, Cloaked, FileSubFolderDependency, Library, NameExists }
        public DocumentRestriction(string fileName, Reason code) { FileName = fileName; Code = code; }
        public string FileName { get; }
        public Reason Code { get; }
        public string Message
        {
            get
            {
                switch (Code)
                {
                    case Reason.CheckedOut: return "The file is checked out.";
                    case Reason.Cloaked: return "You do not have access to this object.";
                    case Reason.FileSubFolderDependency: return "A folder cannot be moved below itself.";
                    case Reason.Library: return "Library and non-library folders cannot be mixed.";
                    case Reason.NameExists: return "The name is already used in the folder.";
                    default: return Code.ToString();
                }
            }
        }
    }

    /// <summary>Restrictions of one object (file, version or folder) collected for a restrictions dialog.</summary>
    public abstract class RestrictionGroup
    {
        readonly object m_restricted;
        readonly List<KeyValuePair<object, string>> m_restrictions = new List<KeyValuePair<object, string>>();
        protected RestrictionGroup(object restrictedObject, object category) { m_restricted = restrictedObject; Category = category; }
        public object Category { get; }
        public object GetRestrictedObject() => m_restricted;
        public void AddRestriction(object code, string info) => m_restrictions.Add(new KeyValuePair<object, string>(code, info));
        public IList<KeyValuePair<object, string>> Restrictions => m_restrictions;
        protected abstract string GetRestrictionMessage(object code);
        /// <summary>One message per reason: the reason's message, followed by its restrictions' details ("Other files use this file: A.iam, B.idw.").</summary>
        public IEnumerable<string> GetMessages() => m_restrictions.GroupBy(r => r.Key).Select(g => g.All(r => string.IsNullOrEmpty(r.Value)) ? GetRestrictionMessage(g.Key)
            : GetRestrictionMessage(g.Key).TrimEnd('.') + ": " + string.Join(", ", g.Select(r => r.Value).Where(v => !string.IsNullOrEmpty(v)).Distinct()) + ".");
        public override string ToString() => m_restricted?.ToString();
    }

    /// <summary>A file naming scheme: prefix, zero-padded counter, suffix.</summary>
    public class FileNamingScheme : ICloneable
    {
        internal static readonly List<FileNamingScheme> All = new List<FileNamingScheme>();
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";
        public int FieldLength { get; set; } = 6;
        public long StartNumber { get; set; } = 1;
        internal long Next = 1;
        public object Clone() => MemberwiseClone();
        public override string ToString() => Name;
    }

    /// <summary>A name reserved from a naming scheme.</summary>
    public class FileNamingDescription
    {
        public long SchemeId { get; set; }
        public long Number { get; set; }
        public string Value { get; set; }
        public override string ToString() => Value;
    }

    public class NamingSchemeOptions
    {
        public bool UseScheme { get; set; }
        public long SelectedSchemeId { get; set; } = -1;
        public bool PrefixChecked { get; set; }
        public bool SuffixChecked { get; set; }
        public bool IncrementChecked { get; set; }
    }

    public delegate void ApplyDelegate(INamingSchemeController controller);
    public delegate void RevertDelegate(INamingSchemeController controller);

    public interface INamingSchemeController
    {
        NamingSchemeOptions Options { get; set; }
        FileNamingScheme SelectedScheme { get; set; }
        string DefaultPrefixText { get; set; }
        string DefaultSuffixText { get; set; }
        ApplyDelegate Apply { get; set; }
        RevertDelegate Revert { get; set; }
        ArrayList GetSchemes(bool includeDefault);
        ArrayList ReserveFileNamingDescriptions(long schemeId, int size);
        void RollbackFileNamingDescriptions(ArrayList descriptions);
    }

    public interface IFileNamingController
    {
        ArrayList GetSchemes(bool refresh);
        void DeleteScheme(long schemeId);
        void SetDefaultScheme(long schemeId);
    }

    public interface IEditFileNamingController
    {
        FileNamingScheme SelectedScheme { get; set; }
        ArrayList SchemeList { get; set; }
        FileNamingScheme AddScheme(FileNamingScheme scheme);
        FileNamingScheme UpdateScheme(FileNamingScheme scheme);
    }

    /// <summary>Component data (bill of materials) of a version, kept per version id.</summary>
    public class BOMData
    {
        public delegate int FindPhantomComponentHelper(BOMData bomData, long phantomXRef, string phantomName);
        static readonly Dictionary<long, BOMData> s_byVersion = new Dictionary<long, BOMData>();

        /// <summary>One component: a reference to a file (by version id) with its name and properties.</summary>
        public class Component
        {
            public long XRefId = -1, MasterId, DefId;
            public string Name;
            public bool Internal, Phantom;
            public int ParentIndex = -1;
            public Dictionary<string, object> Properties = new Dictionary<string, object>();
            public Component Copy() { var c = (Component)MemberwiseClone(); c.Properties = new Dictionary<string, object>(Properties); return c; }
        }

        public List<Component> Components { get; } = new List<Component>();
        public FindPhantomComponentHelper FindPhantomComponentDelegate { get; set; }
        public bool HasBomData => Components.Count > 0;
        public int NumComponents => Components.Count;

        /// <summary>The version's BOM; built from the version and its dependencies when none was saved.</summary>
        public static BOMData Of(long versionId)
        {
            if (s_byVersion.TryGetValue(versionId, out var b)) return b;
            var v = ServerStore.Instance.GetVersion(versionId);
            b = new BOMData();
            b.Components.Add(new Component { XRefId = v.Id, MasterId = v.MasterId, DefId = v.MasterId, Name = v.Name });
            foreach (var d in ServerStore.Instance.ChildrenOf(versionId, false))
            {
                var c = ServerStore.Instance.GetVersion(d.ChildVersionId);
                b.Components.Add(new Component { XRefId = c.Id, MasterId = c.MasterId, DefId = c.MasterId, Name = c.Name, ParentIndex = 0 });
            }
            return b;
        }
        public void SaveFor(long versionId) => s_byVersion[versionId] = this;

        bool Valid(int i) => i >= 0 && i < Components.Count;
        public int GetRootComponentIndex() => Components.Count > 0 ? 0 : -1;
        public int FindComponentIndex(long versionId, long masterId, string name)
        {
            int i = Components.FindIndex(c => c.XRefId == versionId);
            if (i < 0) i = Components.FindIndex(c => c.MasterId == masterId && masterId != 0);
            if (i < 0) i = Components.FindIndex(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            return i;
        }
        public long GetComponentDefId(int index) => Valid(index) ? Components[index].DefId : 0;
        public long GetComponentXRefID(int index) => Valid(index) ? Components[index].XRefId : -1;
        public void SetComponentXRefID(int index, long versionId) { if (Valid(index)) { Components[index].XRefId = versionId; Components[index].MasterId = ServerStore.Instance.Versions.TryGetValue(versionId, out var v) ? v.MasterId : 0; } }
        public void SetComponentName(int index, string name) { if (Valid(index)) Components[index].Name = name; }
        public bool IsComponentInternal(int index) => Valid(index) && Components[index].Internal;
        public bool IsPhantom(int index) => Valid(index) && Components[index].Phantom;
        public void RemoveComponentInstance(int index) { if (Valid(index)) Components.RemoveAt(index); }
        public void ReplaceInstance(int index, int otherIndex) { if (Valid(index) && Valid(otherIndex)) Components[index] = Components[otherIndex].Copy(); }
        public void ReplaceComponent(int index, BOMData source, int sourceIndex, long newVersionId)
        {
            if (!Valid(index) || source == null || !source.Valid(sourceIndex)) return;
            var c = source.Components[sourceIndex].Copy(); c.ParentIndex = Components[index].ParentIndex; Components[index] = c;
            SetComponentXRefID(index, newVersionId);
        }
        public void CopyBOMNode(int index, string newName, long newVersionId, bool updatePartNumber)
        {
            if (!Valid(index)) return;
            SetComponentName(index, newName); SetComponentXRefID(index, newVersionId);
            if (updatePartNumber) Components[index].Properties["Part Number"] = System.IO.Path.GetFileNameWithoutExtension(newName);
        }
        /// <summary>Replaces a phantom component's children with those of its own BOM.</summary>
        public void RefreshPhantom(int index, BOMData phantomData, long versionId)
        {
            if (!Valid(index) || phantomData == null) return;
            Components.RemoveAll(c => c.ParentIndex == index);
            foreach (var c in phantomData.Components.Where(c => c.ParentIndex == phantomData.GetRootComponentIndex()))
            { var copy = c.Copy(); copy.ParentIndex = index; Components.Add(copy); }
        }
        public void UpdatePartNumber(long defId, string partNumber) { foreach (var c in Components.Where(c => c.DefId == defId)) c.Properties["Part Number"] = partNumber; }
        public void UpdateProperty(int index, string propSetId, string propId, Connectivity.Proxies.Document.DocumentServiceProxy.PropertyTypeEnum type, string columnName, string displayName, object value)
        { if (Valid(index)) Components[index].Properties[propSetId + "!" + propId] = value; }
    }

    /// <summary>Commands after which design visualization links break.</summary>
    public class BreakVisualizationLinks
    {
        public bool CategoryChange { get; set; } = true;
        public bool Checkin { get; set; } = true;
        public bool CopyDesign { get; set; } = true;
        public bool EditProperties { get; set; } = true;
        public bool LifeCycleDefinitionChange { get; set; } = true;
        public bool LifeCycleStateChange { get; set; } = true;
        public bool ModifyAttachments { get; set; } = true;
        public bool MoveFile { get; set; }
        public bool MoveFolder { get; set; }
        public bool RenameFile { get; set; } = true;
        public bool RenameFolder { get; set; }
        public bool Replace { get; set; } = true;
        public bool RevisionChange { get; set; } = true;
        public bool RevisionSchemeChange { get; set; } = true;
        public bool SyncronizeProperties { get; set; } = true;
    }

    /// <summary>Watermark parameters of a visualization download.</summary>
    public class WMParameters
    {
        public string m_waterMarkText = "";
        public string m_fontName = "Arial";
        public DWFMerger.DWFWatermark.Size m_size;
        public DWFMerger.DWFWatermark.Location m_position;
        public int m_colorRed, m_colorGreen, m_colorBlue, m_colorAlpha = 128;
    }

    /// <summary>A local DWF file to merge, with the watermark to put on it.</summary>
    public class DWFInputFile
    {
        public DWFInputFile(string fileName, WMParameters watermark) { FileName = fileName; Watermark = watermark; }
        public string FileName { get; }
        public WMParameters Watermark { get; }
        public override string ToString() => FileName;
    }

    public class FileRelationshipTreeNode
    {
        public FileRelationshipTreeNode(FileVersion fileVersion) { FileVersion = fileVersion; }
        public FileVersion FileVersion { get; }
        public List<FileRelationshipTreeNode> Children { get; } = new List<FileRelationshipTreeNode>();
    }


    /// <summary>The document previewer options dialog: a box for each previewer the plug-in installed (its FilePreviewerManager), ticked when it is on.</summary>
    public class DocumentPreviewerOptions : System.Windows.Forms.Form
    {
        readonly System.Windows.Forms.FlowLayoutPanel m_boxes = new System.Windows.Forms.FlowLayoutPanel { Dock = System.Windows.Forms.DockStyle.Fill, FlowDirection = System.Windows.Forms.FlowDirection.TopDown, AutoScroll = true };
        public DocumentPreviewerOptions()
        {
            Text = "Document Previewer Options";
            var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = System.Windows.Forms.DialogResult.OK, Dock = System.Windows.Forms.DockStyle.Bottom };
            Controls.Add(m_boxes); Controls.Add(ok); AcceptButton = ok;
            object manager = global::Connectivity.Explorer.Framework.RegisterUtil.PluginType("FilePreviewerManager")?.GetProperty("Instance").GetValue(null);
            foreach (object previewer in manager?.GetType().GetProperty("InstalledPreviewers").GetValue(manager) as IEnumerable ?? new object[0])
            {
                var box = new System.Windows.Forms.CheckBox { Text = (string)previewer.GetType().GetProperty("Title").GetValue(previewer), AutoSize = true, Tag = previewer,
                    Checked = (bool)previewer.GetType().GetProperty("Checked").GetValue(previewer) };
                box.CheckedChanged += (s, e) => HasChanged = m_boxes.Controls.Cast<System.Windows.Forms.CheckBox>().Any(b => b.Checked != (bool)b.Tag.GetType().GetProperty("Checked").GetValue(b.Tag));
                m_boxes.Controls.Add(box);
            }
            // OK sets each previewer's working state; the options dialog saves it on its own OK.
            ok.Click += (s, e) => { foreach (System.Windows.Forms.CheckBox b in m_boxes.Controls) b.Tag.GetType().GetProperty("Checked").SetValue(b.Tag, b.Checked); };
            Width = 320; Height = 110 + 26 * m_boxes.Controls.Count;
        }
        public bool HasChanged { get; private set; }
    }

    public class PRSPEC { public const int PRSPEC_LPWSTR = 0, PRSPEC_PROPID = 1; }
}

namespace Connectivity.Services.Document.Purge
{
    /// <summary>Why a version cannot be purged.</summary>
    public class Restriction
    {
        public enum PurgeRestrictionCode { None, LatestFileVersion, DirtyParentExists, LifecycleDependencyExists, ProjectDependencyExists, FileVersionHasLabels, LabelExists = FileVersionHasLabels, LinkExists }
        public PurgeRestrictionCode Code { get; set; }
        public long FileVersionId { get; set; }
        public int FileVersionNumber { get; set; }
        public long FileMasterId { get; set; }
        public string Param { get; set; }
        public string Param2 { get; set; }
        public bool CanOverride { get; set; }
        public string RestrictionLabels { get; set; } = "";
        public string RestrictionLinks { get; set; } = "";
        public string RestrictionDependentFiles { get; set; } = "";
        /// <summary>What keeps the version, then the details the client added (each starts its own line).</summary>
        public virtual string RestrictionText => (Code == PurgeRestrictionCode.LatestFileVersion ? "It is the latest version."
            : Code == PurgeRestrictionCode.DirtyParentExists ? "Used by:"
            : Code == PurgeRestrictionCode.FileVersionHasLabels ? "In labels:"
            : "Linked to other items:") + RestrictionDependentFiles + RestrictionLabels + RestrictionLinks;
        internal void Set(PurgeRestrictionCode code, VersionRec v, string param, string param2, bool canOverride)
        {
            Code = code; FileVersionId = v.Id; FileVersionNumber = v.VersionNumber; FileMasterId = v.MasterId; Param = param; Param2 = param2; CanOverride = canOverride;
        }
    }

    /// <summary>The outcome of purging one version.</summary>
    public class Status
    {
        public Status(File file, bool success) { File = file; SuccessfullyPurged = success; }
        public File File { get; }
        public bool SuccessfullyPurged { get; }
    }

}

