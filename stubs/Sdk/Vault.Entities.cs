// Stand-in for the client SDK's vault entities: files, folders, custom objects and links read live from the server store.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Stubs.Server;
using WS = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    /// <summary>Anything the vault holds: its class, ids, name, cloaking and, for links, what it links to.</summary>
    public interface IEntity
    {
        EntityClass EntityClass { get; }
        string EntityClassId { get; }
        long EntityIterationId { get; }
        long EntityMasterId { get; }
        string EntityName { get; }
        bool IsCloaked { get; }
        Link LinkInfo { get; set; }
    }

    /// <summary>A class of entities (FILE, FLDR, CUSTENT, a custom object class, or one the client registered).</summary>
    public class EntityClass
    {
        public EntityClass(string id, string displayName, string serverId = null, string pluralDisplayName = null)
        {
            Id = id; DisplayName = displayName ?? id; ServerId = serverId ?? id; PluralDisplayName = pluralDisplayName ?? DisplayName;
        }
        /// <summary>The class id the client uses ("FILE", "FLDR", a custom object class name...).</summary>
        public string Id { get; }
        public string DisplayName { get; }
        public string PluralDisplayName { get; }
        /// <summary>The class the server files the entities under ("CUSTENT" for custom object classes).</summary>
        public string ServerId { get; }
        /// <summary>True when the class was registered by the client only (it has no server entities).</summary>
        public bool IsInternal { get; internal set; }
        /// <summary>True for a custom object class defined on the server (a subtype of CUSTENT).</summary>
        public bool IsCustomEntitySubtype() => ServerId == "CUSTENT" && Id != "CUSTENT";
        public override bool Equals(object obj) => obj is EntityClass c && c.Id == Id;
        public override int GetHashCode() => (Id ?? string.Empty).GetHashCode();
        public override string ToString() => DisplayName;
    }

    /// <summary>A category an entity is assigned to.</summary>
    public class EntityCategory
    {
        public EntityCategory(long id, string name) { Id = id; Name = name; }
        public long Id { get; }
        public string Name { get; }
        /// <summary>The category of entities that have none.</summary>
        public static EntityCategory EmptyCategory { get; } = new EntityCategory(-1, string.Empty);
        public override string ToString() => Name;
    }

    /// <summary>Base of the entities read from the server: connection and live store record.</summary>
    public abstract class VaultEntity : IEntity
    {
        protected VaultEntity(Connection connection) { VaultConnection = connection; }
        public Connection VaultConnection { get; }
        public abstract EntityClass EntityClass { get; }
        public string EntityClassId => EntityClass?.Id;
        public abstract long EntityIterationId { get; }
        public abstract long EntityMasterId { get; }
        public abstract string EntityName { get; }
        public virtual bool IsCloaked => false;
        public Link LinkInfo { get; set; }
        public override bool Equals(object obj) => obj is VaultEntity e && e.GetType() == GetType() && e.EntityIterationId == EntityIterationId && Equals(e.LinkInfo, LinkInfo);
        public override int GetHashCode() => EntityIterationId.GetHashCode();
        public override string ToString() => EntityName;
        protected static EntityClass ClassOf(Connection c, string id) => (c ?? Library.ConnectionManager.Instance.Connection)?.ConfigurationManager.GetEntityClass(id) ?? new EntityClass(id, id, id);
    }

    /// <summary>One version (iteration) of a file.</summary>
    public class FileIteration : VaultEntity
    {
        public FileIteration(Connection connection, WS.File file) : base(connection)
        {
            WebServiceFile = file ?? throw new ArgumentNullException(nameof(file));
        }

        /// <summary>The web-service file (a live view of the version record).</summary>
        public WS.File WebServiceFile { get; }
        VersionRec Rec => WebServiceFile.Rec;
        FileRec Master => ServerStore.Instance.Files.TryGetValue(Rec.MasterId, out var m) ? m : null;

        public override EntityClass EntityClass => ClassOf(VaultConnection, "FILE");
        public override long EntityIterationId => Rec.Id;
        public override long EntityMasterId => Rec.MasterId;
        public override string EntityName => Rec.Name;
        public override bool IsCloaked => WebServiceFile.Cloaked;
        public int VersionNumber => Rec.VersionNumber;
        public string Comment => Rec.Comment;
        public long FileSize => WebServiceFile.FileSize;
        public DateTime CheckInDate => Rec.CheckInDate;
        public DateTime CreateDate => Rec.CreateDate;
        public DateTime ModDate => Rec.ModDate;
        public bool IsHidden => Rec.Hidden;
        public bool IsCheckedOut => WebServiceFile.CheckedOut;
        public bool IsCheckedOutToCurrentUser => IsCheckedOut && Master?.CheckedOutUserId == ServerStore.Instance.CurrentUser.Id;
        public string CheckedOutMachine => IsCheckedOut ? WebServiceFile.CkOutMach : null;
        public string CheckedOutSpec => IsCheckedOut ? WebServiceFile.CkOutSpec : null;
        /// <summary>True when no newer version of the file exists.</summary>
        public bool IsLatestVersion => Master == null || Master.Latest.Id == Rec.Id;
        /// <summary>The folder holding the file.</summary>
        public Folder Parent => Master == null ? null : new Folder(VaultConnection, new WS.Folder(ServerStore.Instance.GetFolder(Master.FolderId)));

        public static explicit operator WS.File(FileIteration f) => f?.WebServiceFile;
    }

    /// <summary>A vault folder.</summary>
    public class Folder : VaultEntity
    {
        public Folder(Connection connection, WS.Folder folder) : base(connection)
        {
            WebServiceFolder = folder ?? throw new ArgumentNullException(nameof(folder));
        }

        /// <summary>The web-service folder (a live view of the folder record).</summary>
        public WS.Folder WebServiceFolder { get; }
        public long Id => WebServiceFolder.Id;
        public override EntityClass EntityClass => ClassOf(VaultConnection, "FLDR");
        public override long EntityIterationId => WebServiceFolder.Id;
        public override long EntityMasterId => WebServiceFolder.Id;
        public override string EntityName => WebServiceFolder.Name;
        public override bool IsCloaked => WebServiceFolder.Cloaked;
        /// <summary>The vault path ("$/A/B").</summary>
        public string FullName => WebServiceFolder.FullName;
        public bool IsLibraryFolder => WebServiceFolder.IsLib;
        public long ParentId => WebServiceFolder.ParId;
        public Folder Parent => ParentId < 0 ? null : new Folder(VaultConnection, new WS.Folder(ServerStore.Instance.GetFolder(ParentId)));

        public static explicit operator WS.Folder(Folder f) => f?.WebServiceFolder;
    }

    /// <summary>A custom object (entity of a custom object class).</summary>
    public class CustomObject : VaultEntity
    {
        public CustomObject(Connection connection, long id) : base(connection) { Id = id; }
        public long Id { get; }
        CustomEntityRec Rec => ServerStore.Instance.GetCustomEntity(Id);
        EntityClassRec ClassRec => ServerStore.Instance.EntityClasses.TryGetValue(Rec.ClassId, out var c) ? c : null;
        public override EntityClass EntityClass => ClassOf(VaultConnection, ClassRec?.Name ?? "CUSTENT");
        public override long EntityIterationId => Id;
        public override long EntityMasterId => Id;
        public override string EntityName => Rec.Name;
        public string Number => Rec.Number;
    }

    /// <summary>A link: the entity that holds it (folder or custom object) pointing at a target entity.</summary>
    public class Link : IEntity
    {
        public Link(long id, string parentEntityClassId, long parentId, string targetEntityClassId, long targetId)
        {
            Id = id; ParentEntityClassId = parentEntityClassId; ParentId = parentId; TargetEntityClassId = targetEntityClassId; TargetId = targetId;
        }
        public long Id { get; }
        public string ParentEntityClassId { get; }
        public long ParentId { get; }
        public string TargetEntityClassId { get; }
        public long TargetId { get; }
        public EntityClass EntityClass => Library.ConnectionManager.Instance.Connection?.ConfigurationManager.GetEntityClass("LINK") ?? new EntityClass("LINK", "Link", "LINK");
        public string EntityClassId => "LINK";
        public long EntityIterationId => Id;
        public long EntityMasterId => Id;
        public string EntityName => "Link " + Id;
        public bool IsCloaked => false;
        /// <summary>A link is its own link information.</summary>
        public Link LinkInfo { get => this; set { } }
        public override bool Equals(object obj) => obj is Link l && l.Id == Id && l.TargetId == TargetId && l.TargetEntityClassId == TargetEntityClassId;
        public override int GetHashCode() => Id.GetHashCode() ^ TargetId.GetHashCode();
    }

    /// <summary>A revision of an entity offered for selection.</summary>
    public class EntityRevision
    {
        public EntityRevision(IEntity entity, string label) { Entity = entity; Label = label; }
        public IEntity Entity { get; }
        public string Label { get; }
    }

    /// <summary>A control added beside the entity selection dialog (a sidebar).</summary>
    public interface ISelectEntityExtensionControl
    {
        /// <summary>The control shown beside the dialog.</summary>
        System.Windows.Forms.Control ExtensionControl { get; }
        /// <summary>Given by the dialog when it opens: its navigation model and events.</summary>
        Autodesk.DataManagement.Client.Framework.Vault.Forms.ViewModels.SelectEntityExtensionViewModel SelectEntityViewModel { set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums
{
    /// <summary>Whether a file is opened for reading or editing.</summary>
    public enum EditAbility { ReadOnly, ReadWrite }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties
{
    /// <summary>Sizes of the shell icons entities show.</summary>
    public enum ShellIconSize { Small, Large, ExtraLarge }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.PersistentId
{
    /// <summary>A persisted reference to an entity: its class and persistent id.</summary>
    public class PersistableIdEntInfo
    {
        public PersistableIdEntInfo(string entityClassId, string persistableId) { EntityClassId = entityClassId; PersistableId = persistableId; }
        public string EntityClassId { get; }
        public string PersistableId { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Interfaces
{
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.PersistentId;

    /// <summary>Operations on entities of the classes a provider supports (browsing, parents, links, downloads).</summary>
    public interface IEntityOperationProvider
    {
        string[] SupportedEntityClasses { get; }
        IEnumerable<IEntity> GetBrowseChildren(Connection vltConn, IEntity entity, bool showHidden = false);
        bool CanBrowseChildren(Connection vltConn, IEntity entity);
        IDictionary<Link, IEntity> ConvertLinksToEntities(Connection vltConn, IEnumerable<Link> links);
        IEntity GetParent(Connection vltConn, IEntity entity);
        IEnumerable<EntityRevision> GetSelectableRevisions(Connection vltConn, IEntity entity);
        bool CanDownloadOrCheckoutEntities(Connection vltConn, IEnumerable<IEntity> entities);
        IEnumerable<FileIteration> GetInitialFilesToDownloadOrCheckout(Connection vltConn, IEnumerable<IEntity> entities, bool getLatest, bool includeHiddenFiles, out bool filesLostFromDataSource);
        IDictionary<PersistableIdEntInfo, IEntity> ConvertEntInfosToEntities(Connection vltConn, IEnumerable<PersistableIdEntInfo> entInfos);
        ICopyDesignEntityOperationProvider CopyDesign { get; }
    }

    /// <summary>Copy-design operations of a provider (none of the code's providers has any).</summary>
    public interface ICopyDesignEntityOperationProvider { }
}
