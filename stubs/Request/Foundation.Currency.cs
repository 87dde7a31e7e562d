// Stand-in for the client request layer: entities, property definitions/values, ACEs, images, custom entity subtypes (Connectivity.Request.Foundation.Currency).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Request.Foundation.Shared;
using Stubs.Server;
using VdfEntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;

namespace Connectivity.Request.Foundation.Currency
{
    /// <summary>A server entity (folder, file version, custom entity) as the request layer sees it.
    /// The domain classes of Connectivity.Services.Document implement it.</summary>
    public interface IEntity
    {
        long EntityIterationId { get; }
        long EntityMasterId { get; }
        string EntityName { get; }
        /// <summary>"FILE", "FLDR", or the custom entity class name of a custom entity.</summary>
        string EntityClassId { get; }
        /// <summary>The class the server files the entity under and services are keyed by: "FILE", "FLDR" or "CUSTENT".</summary>
        string ServerEntityClassId { get; }
        bool IsCloaked { get; }
        /// <summary>The link the entity was reached through, or null.</summary>
        LinkInfo LinkInfo { get; set; }
    }

    /// <summary>The link through which an entity shows under a parent.</summary>
    public class LinkInfo
    {
        public LinkInfo(long id, IEntity parent) { Id = id; Parent = parent; }
        public LinkInfo(long id, IEntity parent, long targetId) : this(id, parent) { TargetId = targetId; }
        public long Id { get; }
        /// <summary>The id of the linked entity (master id of a file).</summary>
        public long TargetId { get; }
        public IEntity Parent { get; }
    }

    public static class EntityExtensions
    {
        /// <summary>The SDK entity of the same server object.</summary>
        public static Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity ConvertToVdfIEntity(this IEntity entity,
            Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection)
            => global::Connectivity.Request.Foundation.Services.VdfEntToReqEnt.Instance.ToVdf(connection, entity);
    }

    public interface ILifecycleInfo
    {
        bool IsConsumable { get; }
    }

    /// <summary>One permission bit of an ACE: Id 1 read, 2 modify, 3 delete.</summary>
    public class AccessPermission
    {
        public AccessPermission() { }
        public AccessPermission(long id, bool value) { Id = id; Value = value; }
        public long Id { get; set; }
        public bool Value { get; set; }
    }

    /// <summary>An access control entry: a user or group and its permissions.</summary>
    public class Ace
    {
        public long GroupUserId { get; set; }
        public List<AccessPermission> AccessPermissions { get; set; } = new List<AccessPermission>();

        public bool Has(long permissionId) => AccessPermissions.Any(p => p.Id == permissionId && p.Value);

        /// <summary>True when both lists hold the same users with the same permissions.</summary>
        public static bool CompareTwoAceList(List<Ace> first, List<Ace> second)
        {
            first = first ?? new List<Ace>(); second = second ?? new List<Ace>();
            if (first.Count != second.Count) return false;
            foreach (Ace a in first)
            {
                Ace b = second.FirstOrDefault(x => x.GroupUserId == a.GroupUserId);
                if (b == null) return false;
                var pa = a.AccessPermissions.OrderBy(p => p.Id).Select(p => p.Id + ":" + p.Value);
                var pb = b.AccessPermissions.OrderBy(p => p.Id).Select(p => p.Id + ":" + p.Value);
                if (!pa.SequenceEqual(pb)) return false;
            }
            return true;
        }

        internal static Ace FromRec(AceRec r) => new Ace
        {
            GroupUserId = r.UserGroupId,
            AccessPermissions = new[] { r.Read, r.Write, r.Delete, r.Download }.Select((v, i) => v == null ? null : new AccessPermission(i + 1, v.Value)).Where(p => p != null).ToList()
        };

        /// <summary>The right's value; null when the entry does not set it.</summary>
        bool? Value(long permissionId) => AccessPermissions.FirstOrDefault(p => p.Id == permissionId)?.Value;

        internal AceRec ToRec() => new AceRec
        {
            UserGroupId = GroupUserId,
            IsGroup = ServerStore.Instance.Groups.ContainsKey(GroupUserId),
            Read = Value(1), Write = Value(2), Delete = Value(3), Download = Value(4)
        };
    }

    public static class AceExtensions
    {
        /// <summary>A copy of the list with each entry and its permissions copied (edits to the copy leave the original as it was).</summary>
        public static List<Ace> DeepCopy(this List<Ace> aces) =>
            aces?.Select(a => a == null ? null : new Ace { GroupUserId = a.GroupUserId, AccessPermissions = (a.AccessPermissions ?? new List<AccessPermission>()).Select(p => new AccessPermission(p.Id, p.Value)).ToList() }).ToList();
    }

    /// <summary>An ACE with the user or group it names, for the security grids.</summary>
    public class AceWrapper
    {
        public AceWrapper(Ace ace, global::Connectivity.Explorer.User.IAccessObject groupUser) { AceValue = ace; GroupUserValue = groupUser; }
        public Ace AceValue { get; set; }
        public global::Connectivity.Explorer.User.IAccessObject GroupUserValue { get; set; }
        /// <summary>The user's or group's name (the security grid's Name column).</summary>
        public string Name => GroupUserValue?.Name;
        /// <summary>The grid's icon: one for a group, another for a user.</summary>
        public Image ImageToUse => m_image ?? (m_image = global::Connectivity.Explorer.Framework.FrameworkImages.MakeImage(GroupUserValue?.IsGroup == true ? "Group" : "User", 16));
        Image m_image;
        /// <summary>The entry's read, modify, delete and download rights (the grid's columns): "Allow", "Deny", or null when not set; another value unsets it.</summary>
        public string Read { get => Right(1); set => SetRight(1, value); }
        public string Modify { get => Right(2); set => SetRight(2, value); }
        public string Delete { get => Right(3); set => SetRight(3, value); }
        public string Download { get => Right(4); set => SetRight(4, value); }

        string Right(long id) => AceValue?.AccessPermissions.LastOrDefault(p => p.Id == id) is AccessPermission p ? (p.Value ? "Allow" : "Deny") : null;

        void SetRight(long id, string value)
        {
            AceValue.AccessPermissions.RemoveAll(p => p.Id == id);
            if (value == "Allow" || value == "Deny") AceValue.AccessPermissions.Add(new AccessPermission(id, value == "Allow"));
        }

        /// <summary>The permissions a newly added user or group starts with: read allowed, modify and delete not set.</summary>
        public static List<AccessPermission> GetDefaultAccessPermission() => new List<AccessPermission> { new AccessPermission(1, true) };
    }

    /// <summary>An image with the key it is listed under.</summary>
    public class ImageInfo
    {
        readonly Func<Image> m_factory;
        Image m_image;
        public ImageInfo(object tag, Image image) { Tag = tag; m_image = image; }
        public ImageInfo(object tag, Func<Image> imageFactory) { Tag = tag; m_factory = imageFactory; }
        public ImageInfo(object tag, Image image, string description) : this(tag, image) { Description = description; }
        public object Tag { get; }
        public string Description { get; set; }
        public Image Image => m_image ?? (m_image = m_factory?.Invoke());
    }

    /// <summary>An ImageList that adds each image once, keyed by its tag.</summary>
    public class ImageInfoList
    {
        readonly Dictionary<object, int> m_indexes = new Dictionary<object, int>();
        public ImageInfoList(bool largeImages)
        {
            ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = largeImages ? new Size(32, 32) : new Size(16, 16) };
        }
        public ImageList ImageList { get; }

        public int GetImageIndex(ImageInfo info)
        {
            if (info == null) return -1;
            object key = info.Tag ?? info;
            if (m_indexes.TryGetValue(key, out int index)) return index;
            Image image = info.Image;
            if (image == null) return -1;
            ImageList.Images.Add(image);
            index = ImageList.Images.Count - 1;
            m_indexes[key] = index;
            return index;
        }

        /// <summary>The image at an index (null when out of range).</summary>
        public Image GetImageByIndex(int index) => index >= 0 && index < ImageList.Images.Count ? ImageList.Images[index] : null;

        /// <summary>An image of the shell's image catalogue, by its id.</summary>
        public int GetImageIndex(global::Connectivity.Explorer.Framework.FrameworkImages.ImageIds16 imageId) => GetImageIndex(global::Connectivity.Explorer.Framework.FrameworkImages.GetImageInfo(imageId));
    }

    public enum IndexingStatus { Empty, All, Partial }

    public enum PropertyDefinitionFilter { IncludeAll, OnlyActive, OnlyVisible }

    /// <summary>A property definition (system or user defined).</summary>
    public class PropertyDefinition
    {
        public enum EDataType { Undefined, String, Text, Numeric, DateTime, Boolean, Enum, Image, Label, Link }
        public enum EBasicSearch { None, VaultWildCard, Contains }

        /// <summary>One value of a list property, shown by its text.</summary>
        public class EnumeratedValue
        {
            public EnumeratedValue(object value) { Value = value; }
            public EnumeratedValue(object value, string displayName) { Value = value; DisplayName = displayName; }
            public object Value { get; }
            public string DisplayName { get; }
            public string Display => ToString();
            public override string ToString() => DisplayName ?? Value?.ToString() ?? string.Empty;
            public override bool Equals(object obj) => obj is EnumeratedValue e && Equals(e.Value, Value);
            public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        }

        /// <summary>The values of a list property; a plain list of values converts to it (each value wrapped).</summary>
        public class EnumeratedValueList : List<EnumeratedValue>
        {
            public static implicit operator EnumeratedValueList(System.Collections.ArrayList values)
            {
                var list = new EnumeratedValueList();
                if (values != null) foreach (object v in values) list.Add(v as EnumeratedValue ?? new EnumeratedValue(v));
                return list;
            }
        }

        public class AssociatedEntityClass
        {
            public AssociatedEntityClass(VdfEntityClass entityClass) { EntityClass = entityClass; }
            public VdfEntityClass EntityClass { get; }
        }

        public PropertyDefinition(long id, string moniker, string systemName, string displayName, EDataType dataType)
        {
            Id = id; Moniker = moniker; SystemName = systemName; DisplayName = displayName; DataType = dataType;
        }

        public PropertyDefinition(long id, string moniker, string systemName, string displayName, EDataType dataType, bool isSystem,
            object defaultValue, IEnumerable<EnumeratedValue> valueList, bool isEditable, EBasicSearch basicSearch)
            : this(id, moniker, systemName, displayName, dataType)
        {
            IsSystem = isSystem; DefaultValue = defaultValue; IsEditable = isEditable; BasicSearch = basicSearch;
            if (valueList != null) ValueList.AddRange(valueList);
        }

        public long Id { get; }
        public string Moniker { get; }
        public string SystemName { get; }
        public string DisplayName { get; set; }
        public EDataType DataType { get; }
        public bool IsSystem { get; set; }
        public bool IsInternal => SystemName != null && SystemName.EndsWith("{Internal}");
        public bool IsEditable { get; set; } = true;
        public bool IsActive { get; set; } = true;
        public bool Active => IsActive;
        public bool IsSearchable => IsActive && !IsInternal && DataType != EDataType.Image;
        public object DefaultValue { get; set; }
        public EBasicSearch BasicSearch { get; set; }
        public EnumeratedValueList ValueList { get; set; } = new EnumeratedValueList();
        public List<AssociatedEntityClass> AssociatedEntityClasses { get; } = new List<AssociatedEntityClass>();

        public override string ToString() => DisplayName;
        public override bool Equals(object obj) => obj is PropertyDefinition p && p.Id == Id && p.SystemName == SystemName;
        public override int GetHashCode() => (SystemName ?? string.Empty).GetHashCode() ^ Id.GetHashCode();

        internal static EDataType DataTypeOf(string storeType)
        {
            switch (storeType)
            {
                case "Numeric": return EDataType.Numeric;
                case "DateTime": return EDataType.DateTime;
                case "Bool": return EDataType.Boolean;
                case "String": return EDataType.String;
                default: return EDataType.Undefined;
            }
        }

        /// <summary>The definition of a store record; its entity class is listed as associated.</summary>
        internal static PropertyDefinition FromRec(PropDefRec r)
        {
            var d = new PropertyDefinition(r.Id, r.SysName, r.SysName, r.DispName, DataTypeOf(r.DataType)) { IsSystem = r.IsSystem, IsActive = r.Active, IsEditable = !r.IsSystem };
            d.AssociatedEntityClasses.Add(new AssociatedEntityClass(global::Connectivity.Request.Foundation.Services.VdfEntToReqEnt.EntityClassOf(r.EntityClass)));
            return d;
        }
    }

    /// <summary>Property definitions by system name.</summary>
    public class PropertyDefinitionDictionary : Dictionary<string, PropertyDefinition>
    {
        public PropertyDefinitionDictionary() { }
        public PropertyDefinitionDictionary(IEnumerable<PropertyDefinition> defs) { foreach (var d in defs) Add(d); }
        public void Add(PropertyDefinition def) => this[def.SystemName] = def;
        /// <summary>
        /// The definition under the key, else the one whose bang-separated key ("CheckInDate!system!DateTime") has the key as its
        /// system name: the first part, or "File!" and the first part for a client-computed file property (id 0, "File!VaultStatus"),
        /// or the server's system name of its definition for a key by property set ("1!84f067ca-...!datetime", CheckInDate).
        /// </summary>
        public new PropertyDefinition this[string key]
        {
            get => TryGetValue(key, out PropertyDefinition def) ? def : Values.FirstOrDefault(d => d.SystemName != null && d.SystemName.Contains("!")
                && ((d.Id == 0 ? "File!" : "") + d.SystemName.Split('!')[0] == key || d.Id != 0 && ServerStore.Instance.PropDefs.TryGetValue(d.Id, out PropDefRec rec) && rec.SysName == key)) ?? base[key];
            set => base[key] = value;
        }
    }

    /// <summary>One property value of one entity, by ids.</summary>
    public class PropertyItem
    {
        public PropertyItem(long objectId, PropertyDefinition definition, object value)
        {
            ObjectID = objectId; PropertyDefinition = definition; PropertyDefinitionID = definition?.Id ?? 0; Value = value;
        }
        public long ObjectID { get; }
        public long PropertyDefinitionID { get; }
        public PropertyDefinition PropertyDefinition { get; }
        public object Value { get; set; }
    }

    public class PropertySortDefinition
    {
        public PropertySortDefinition(PropertyDefinition definition, bool sortAscending) { PropertyDefinition = definition; SortAscending = sortAscending; }
        public PropertyDefinition PropertyDefinition { get; }
        public bool SortAscending { get; }
    }

    public class PropertyValue
    {
        public PropertyValue(IEntity entity, PropertyDefinition definition, object value) { Entity = entity; PropertyDefinition = definition; Value = value; }
        public IEntity Entity { get; }
        public PropertyDefinition PropertyDefinition { get; }
        public object Value { get; }
    }

    /// <summary>Property values by entity and definition.</summary>
    public class PropertyValues
    {
        readonly Dictionary<(string cls, long id), Dictionary<string, PropertyValue>> m_values = new Dictionary<(string, long), Dictionary<string, PropertyValue>>();
        readonly List<PropertyValue> m_all = new List<PropertyValue>();

        static (string, long) Key(IEntity e) => (e.EntityClassId, e.EntityIterationId);

        public void SetValue(PropertyValue value)
        {
            if (value?.Entity == null || value.PropertyDefinition == null) return;
            var key = Key(value.Entity);
            if (!m_values.TryGetValue(key, out var map)) m_values[key] = map = new Dictionary<string, PropertyValue>();
            if (map.TryGetValue(value.PropertyDefinition.SystemName, out var old)) m_all.Remove(old);
            map[value.PropertyDefinition.SystemName] = value;
            m_all.Add(value);
        }

        public object GetValue(IEntity entity, PropertyDefinition definition)
        {
            if (entity == null || definition == null) return null;
            return m_values.TryGetValue(Key(entity), out var map) && map.TryGetValue(definition.SystemName, out var v) ? v.Value : null;
        }

        public List<PropertyValue> GetValues() => new List<PropertyValue>(m_all);
    }

    /// <summary>A definition read from a file by a content source provider.</summary>
    public class ContentSourcePropertyDefinition
    {
        public ContentSourcePropertyDefinition(string moniker, string displayName, PropertyDefinition.EDataType dataType,
            global::Connectivity.Request.Document.Request.File.ContentSourceProvider provider)
        { Moniker = moniker; DisplayName = displayName; DataType = dataType; Provider = provider; }
        public string Moniker { get; }
        public string DisplayName { get; }
        public PropertyDefinition.EDataType DataType { get; }
        public global::Connectivity.Request.Document.Request.File.ContentSourceProvider Provider { get; }
    }

    /// <summary>A custom entity class as a subtype (names and icon).</summary>
    public class CustomEntitySubtype
    {
        internal CustomEntitySubtype(EntityClassRec rec) { Rec = rec; }
        internal EntityClassRec Rec { get; }
        public long SubtypeId => Rec.Id;
        public string SystemName => Rec.Name;
        public string DisplayName => Rec.DispName ?? Rec.Name;
        public string PluralDisplayName => Rec.PluralName ?? DisplayName;

        /// <summary>The subtype's icon: a square in a colour derived from its name, with its initial.</summary>
        public Image GetImage(int width, int height)
        {
            var bmp = new Bitmap(width, height);
            int h = (SystemName ?? "").GetHashCode();
            using (var g = Graphics.FromImage(bmp))
            using (var b = new SolidBrush(Color.FromArgb(255, 64 + (h & 127), 64 + ((h >> 8) & 127), 64 + ((h >> 16) & 127))))
            using (var f = new Font(FontFamily.GenericSansSerif, Math.Max(6, height / 2f), GraphicsUnit.Pixel))
            {
                g.FillRectangle(b, 0, 0, width, height);
                string initial = string.IsNullOrEmpty(DisplayName) ? "" : DisplayName.Substring(0, 1).ToUpperInvariant();
                g.DrawString(initial, f, Brushes.White, 1, 1);
            }
            return bmp;
        }

        public override bool Equals(object obj) => obj is CustomEntitySubtype s && s.SubtypeId == SubtypeId;
        public override int GetHashCode() => SubtypeId.GetHashCode();
        public override string ToString() => DisplayName;

        /// <summary>The subtype of an entity class id (the class name or its number); null if the server has none.</summary>
        internal static CustomEntitySubtype Find(string entityClassId)
        {
            var rec = ServerStore.Instance.EntityClasses.Values.FirstOrDefault(c => c.Name == entityClassId || c.Id.ToString() == entityClassId);
            return rec == null ? null : new CustomEntitySubtype(rec);
        }
    }

    /// <summary>The master folder of one custom entity class (the tree node listing its entities).</summary>
    public class CustomEntityMaster : global::Connectivity.Explorer.Framework.IExplorerTreenode
    {
        public CustomEntityMaster(VdfEntityClass entityClass) { EntityClass = entityClass; }
        public VdfEntityClass EntityClass { get; }
        public CustomEntitySubtype CustomEntitySubtype => CustomEntitySubtype.Find(global::Connectivity.Request.Foundation.Services.VdfEntToReqEnt.IdOf(EntityClass));
        public string DisplayName => CustomEntitySubtype?.PluralDisplayName ?? EntityClass?.DisplayName;
        public string Name => DisplayName;
        public object ContainedObject => EntityClass;
        public string HelpContext => "CustomObjects";
        public bool HasChildren => GetContainedObjects().Count > 0;
        public bool SortChildren => true;
        public virtual global::Connectivity.Explorer.Framework.IExplorerDropHandler DropHandler => null;
        public global::Connectivity.Explorer.Framework.IExplorerTreenode GetParent() => null;
        /// <summary>Its custom entities, each a node that takes drops through the plug-in's handler.</summary>
        public System.Collections.ArrayList GetChildren()
            => new System.Collections.ArrayList(GetContainedObjects().OfType<global::Connectivity.Services.Document.CustomEntity>().Select(c => new CustomEntityNode(this, c)).ToList());
        public System.Collections.ArrayList GetChildHierarchy() => new System.Collections.ArrayList { this };
        /// <summary>The custom entities of the class, read from the server.</summary>
        public System.Collections.ArrayList GetContainedObjects()
        {
            var sub = CustomEntitySubtype;
            if (sub == null) return new System.Collections.ArrayList();
            return new System.Collections.ArrayList(ServerStore.Instance.CustomEntities.Values.Where(c => c.ClassId == sub.SubtypeId).OrderBy(c => c.Name)
                .Select(c => (object)global::Connectivity.Services.Document.Wrap.CustomEntity(c)).ToList());
        }
        public ImageInfo GetImage() => new ImageInfo(EntityClass?.Id, () => CustomEntitySubtype?.GetImage(16, 16));
        /// <summary>The subtype is read from the server each time, so there is no state to refresh.</summary>
        public void RefreshState() { }
        public override string ToString() => DisplayName;
        public override bool Equals(object obj) => obj is CustomEntityMaster m && m.EntityClass?.Id == EntityClass?.Id;
        public override int GetHashCode() => (EntityClass?.Id ?? "").GetHashCode();
    }

    /// <summary>
    /// A custom entity as a node under its class: named, dropped on and dragged as the plug-in's explorer object of it (whose drop
    /// handler the plug-in registers here), listing the entity's links (each its target with its LinkInfo).
    /// </summary>
    public class CustomEntityNode : global::Connectivity.Explorer.Framework.IExplorerTreenode, global::Connectivity.Explorer.Framework.IDragDropExplorerObject
    {
        readonly CustomEntityMaster m_master;
        public CustomEntityNode(CustomEntityMaster master, global::Connectivity.Services.Document.CustomEntity entity)
        {
            m_master = master;
            Entity = entity;
            Object = global::Connectivity.Common.CommonApp.Instance?.Services.Get<global::Connectivity.Explorer.Framework.Services.EntityToExplorerObjectService>()?.GetExplorerObject(entity);
            // The plug-in's custom entity drop handler, registered once (the plug-in itself never asks for it).
            if (Object != null && Object.GetType().GetField("GetDropHandler")?.GetValue(null) == null)
                Object.GetType().Assembly.GetType(Object.GetType().Namespace + ".CustomEntityDropHandler", false)?.GetMethod("RegisterDropHandler")?.Invoke(null, null);
        }
        public global::Connectivity.Services.Document.CustomEntity Entity { get; }
        /// <summary>The plug-in's explorer object of the entity.</summary>
        public global::Connectivity.Explorer.Framework.IExplorerObject Object { get; }
        public string Name => Object?.Name ?? Entity.Name;
        public string DisplayName => Name;
        public object ContainedObject => Entity;
        public string HelpContext => m_master.HelpContext;
        public bool HasChildren => false;
        public bool SortChildren => true;
        public bool DragSource => (Object as global::Connectivity.Explorer.Framework.IDragDropExplorerObject)?.DragSource ?? false;
        public global::Connectivity.Explorer.Framework.IExplorerDropHandler DropHandler => (Object as global::Connectivity.Explorer.Framework.IDragDropExplorerObject)?.DropHandler;
        public global::Connectivity.Explorer.Framework.IExplorerTreenode GetParent() => m_master;
        public System.Collections.ArrayList GetChildren() => new System.Collections.ArrayList();
        public System.Collections.ArrayList GetChildHierarchy() => new System.Collections.ArrayList { m_master, this };
        public System.Collections.ArrayList GetContainedObjects()
            => new System.Collections.ArrayList(ServerStore.Instance.LinksFrom(Entity.Id).Select(l => global::Connectivity.Request.Document.Request.Links.LinkStore.Target(l, Entity)).Where(e => e != null).ToList());
        public ImageInfo GetImage() => Object?.GetImage();
        public void RefreshState() => Object?.RefreshState();
        public override string ToString() => Name;
        public override bool Equals(object obj) => obj is CustomEntityNode n && n.Entity.Id == Entity.Id;
        public override int GetHashCode() => Entity.Id.GetHashCode();
    }

    /// <summary>Handles add/delete of custom entities for an application that registers it in the services.</summary>
    public interface ICustomEntityHandler
    {
        bool AddCustomEntityCommand(string subtypeSystemName, global::Connectivity.Explorer.Framework.ExplorerCommandContext context);
        bool DeleteCustomEntityCommand(string subtypeSystemName, global::Connectivity.Explorer.Framework.ExplorerCommandContext context);
    }

    /// <summary>Custom entity data of the master view; one shared instance.</summary>
    public class CustomEntityDataModel : global::Connectivity.Explorer.Framework.IExplorerDataModel
    {
        static CustomEntityDataModel s_instance;
        public static CustomEntityDataModel Instance => s_instance ?? (s_instance = new CustomEntityDataModel());
        public static void ClearInstance() { s_instance?.Clear(); s_instance = null; }

        readonly Dictionary<long, List<IEntity>> m_entitiesByClass = new Dictionary<long, List<IEntity>>();
        public List<IEntity> GetEntities(long classId) => m_entitiesByClass.TryGetValue(classId, out var l) ? l : new List<IEntity>();
        public void SetEntities(long classId, List<IEntity> entities) => m_entitiesByClass[classId] = entities;
        public void Clear() => m_entitiesByClass.Clear();
    }

    /// <summary>A property page of an entity's dialog.</summary>
    public interface IEntityProperty
    {
        bool ValidateToDismiss { get; }
        bool Visible { get; }
    }

    /// <summary>The children of a node of an EntityTree: header groups and plain entities.</summary>
    public interface IChildrenInfo
    {
        IEnumerable<global::Connectivity.Explorer.Foundation.Controls.IHeader> Headers { get; }
        IEnumerable<IEntity> Entities { get; }
    }

    public class ChildrenInfo : IChildrenInfo
    {
        public ChildrenInfo(IEnumerable<global::Connectivity.Explorer.Foundation.Controls.IHeader> headers, IEnumerable<IEntity> entities)
        {
            Headers = headers?.ToList() ?? new List<global::Connectivity.Explorer.Foundation.Controls.IHeader>();
            Entities = entities?.ToList() ?? new List<IEntity>();
        }
        public IEnumerable<global::Connectivity.Explorer.Foundation.Controls.IHeader> Headers { get; }
        public IEnumerable<IEntity> Entities { get; }
    }

    /// <summary>A tree of an entity and the children a subclass supplies, expanded on demand.</summary>
    public abstract class EntityTree : UserControl
    {
        public delegate IChildrenInfo GetDirectChildrenInfoDelegate(IEntity entity);

        readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        public event EventHandler ExpandNodesCompleted;

        protected EntityTree(string contextName)
        {
            ContextName = contextName;
            Controls.Add(m_tree);
            m_tree.BeforeExpand += (s, e) => { Fill(e.Node); ExpandNodesCompleted?.Invoke(this, EventArgs.Empty); };
        }

        public string ContextName { get; }
        public IEntity RootEntity { get; private set; }
        public global::Connectivity.Explorer.Framework.PropertyProvider PropertyProvider { get; private set; }
        protected abstract GetDirectChildrenInfoDelegate GetDirectChildrenInfoFunc();

        public void LoadEntity(IEntity entity, global::Connectivity.Explorer.Framework.PropertyProvider provider)
        {
            RootEntity = entity; PropertyProvider = provider;
            m_tree.Nodes.Clear();
            if (entity == null) return;
            TreeNode root = NewNode(entity);
            m_tree.Nodes.Add(root);
        }

        static TreeNode NewNode(IEntity entity)
        {
            var n = new TreeNode(entity.EntityName) { Tag = entity };
            n.Nodes.Add(new TreeNode()); // placeholder until expanded
            return n;
        }

        void Fill(TreeNode node)
        {
            if (!(node.Tag is IEntity entity) || node.Nodes.Count != 1 || node.Nodes[0].Tag != null || node.Nodes[0].Text.Length != 0) return;
            node.Nodes.Clear();
            IChildrenInfo info = GetDirectChildrenInfoFunc()?.Invoke(entity);
            if (info == null) return;
            foreach (var header in info.Headers)
            {
                var hn = new TreeNode(header.ToString()) { Tag = header };
                node.Nodes.Add(hn);
            }
            foreach (IEntity child in info.Entities) node.Nodes.Add(NewNode(child));
        }

        protected int countDirectChildrenOfRoot() => m_tree.Nodes.Count == 0 ? 0 : m_tree.Nodes[0].Nodes.Cast<TreeNode>().Count(n => n.Tag != null);
        protected int countDescendantsOfRoot() => m_tree.Nodes.Count == 0 ? 0 : Count(m_tree.Nodes[0]);
        static int Count(TreeNode n) => n.Nodes.Cast<TreeNode>().Where(c => c.Tag != null).Sum(c => 1 + Count(c));
    }
}

namespace Connectivity.Request.Foundation.Currency
{
    public enum SearchType { Contains, DoesNotContain, Equals, NotEquals, Like, All, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual, IsEmpty, IsNotEmpty }

    /// <summary>One condition of a search: a property (null for any property), how to compare, and the value.</summary>
    public class SearchCondition
    {
        public SearchCondition() { }
        public SearchCondition(string propertyKey, SearchType type, string value) { PropertyKey = propertyKey; Type = type; Value = value; }
        public SearchCondition(string propertyKey, global::Connectivity.Explorer.Foundation.SearchComparer comparer, string value) : this(propertyKey, comparer?.Type ?? SearchType.Contains, value) { }
        public string PropertyKey { get; set; }
        public SearchType Type { get; set; }
        public string Value { get; set; }
        public bool PromptForValue { get; set; }
        public override string ToString() => (PropertyKey ?? "*") + " " + Type + " " + Value;
    }

    /// <summary>Evaluates search conditions against the values the server holds.</summary>
    public static class SearchMatch
    {
        public static bool Matches(SearchCondition c, IEntity entity)
        {
            if (c == null || c.Type == SearchType.All) return true;
            IEnumerable<object> values;
            if (string.IsNullOrEmpty(c.PropertyKey))
                values = StoreEntities.PropDefRecs(entity.EntityClassId).Select(p => StoreEntities.GetValue(entity, PropertyDefinition.FromRec(p))).Concat(new object[] { entity.EntityName });
            else
            {
                var rec = ServerStore.Instance.FindPropDef(c.PropertyKey);
                var def = rec != null ? PropertyDefinition.FromRec(rec) : new PropertyDefinition(0, c.PropertyKey, c.PropertyKey, c.PropertyKey, PropertyDefinition.EDataType.String);
                values = new[] { StoreEntities.GetValue(entity, def) ?? (c.PropertyKey == "Name" || c.PropertyKey == "ClientFileName" ? entity.EntityName : null) };
            }
            return values.Any(v => Compare(v, c.Type, c.Value)) || (c.Type == SearchType.DoesNotContain || c.Type == SearchType.NotEquals || c.Type == SearchType.IsEmpty) && values.All(v => Compare(v, c.Type, c.Value));
        }

        static bool Compare(object v, SearchType type, object value)
        {
            string a = v == null ? string.Empty : Convert.ToString(v, System.Globalization.CultureInfo.CurrentCulture);
            string b = value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture);
            int Cmp()
            {
                if (double.TryParse(a, out double x) && double.TryParse(b, out double y)) return x.CompareTo(y);
                if (DateTime.TryParse(a, out DateTime d1) && DateTime.TryParse(b, out DateTime d2)) return d1.CompareTo(d2);
                return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
            }
            switch (type)
            {
                case SearchType.Contains: return a.IndexOf(b, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case SearchType.DoesNotContain: return a.IndexOf(b, StringComparison.CurrentCultureIgnoreCase) < 0;
                case SearchType.Equals: return Cmp() == 0;
                case SearchType.NotEquals: return Cmp() != 0;
                case SearchType.Like:
                    string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(b).Replace("\\*", ".*").Replace("\\?", ".") + "$";
                    return b.Length == 0 || System.Text.RegularExpressions.Regex.IsMatch(a, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                case SearchType.GreaterThan: return Cmp() > 0;
                case SearchType.GreaterThanOrEqual: return Cmp() >= 0;
                case SearchType.LessThan: return Cmp() < 0;
                case SearchType.LessThanOrEqual: return Cmp() <= 0;
                case SearchType.IsEmpty: return a.Length == 0;
                case SearchType.IsNotEmpty: return a.Length > 0;
                default: return true;
            }
        }

        /// <summary>Sorts entities by the given property definitions (by name when none are given).</summary>
        public static IEnumerable<T> Sort<T>(IEnumerable<T> entities, List<PropertySortDefinition> sort) where T : class
        {
            var list = entities.ToList();
            if (sort == null || sort.Count == 0) return list.OrderBy(e => (e as IEntity)?.EntityName, StringComparer.CurrentCultureIgnoreCase);
            IOrderedEnumerable<T> ordered = null;
            foreach (var s in sort)
            {
                Func<T, string> key = e => Convert.ToString(StoreEntities.GetValue(e as IEntity, s.PropertyDefinition));
                ordered = ordered == null ? (s.SortAscending ? list.OrderBy(key) : list.OrderByDescending(key)) : (s.SortAscending ? ordered.ThenBy(key) : ordered.ThenByDescending(key));
            }
            return ordered;
        }
    }
}
