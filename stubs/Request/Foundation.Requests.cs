// Stand-in for the client request layer: property, entity-class and custom-entity requests (Connectivity.Request.Foundation.Requests).
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Services;
using Stubs.Server;
using EntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;
using EntityCategory = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityCategory;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Foundation.Requests
{
    /// <summary>The subtype (names, icon) of a custom entity class; null when the server has no such class.</summary>
    public class GetCustomEntitySubtypeByEntityClassId : RequestBase<CustomEntitySubtype>
    {
        readonly string m_entityClassId;
        /// <summary>
        /// Like the other requests in this stub, this one ignores the connection argument and
        /// answers from the shared in-process server store, whereas the client library sends its
        /// requests to the server through that connection.
        /// </summary>
        public GetCustomEntitySubtypeByEntityClassId(Connection connection, string entityClassId) { m_entityClassId = entityClassId; }
        protected override CustomEntitySubtype Run() => CustomEntitySubtype.Find(m_entityClassId);
    }

    /// <summary>The entity class of a custom entity subtype.</summary>
    public class GetEntityClassFromCustomEntitySubtype : RequestBase<EntityClass>
    {
        readonly CustomEntitySubtype m_subtype;
        public GetEntityClassFromCustomEntitySubtype(Connection connection, CustomEntitySubtype subtype) { m_subtype = subtype; }
        protected override EntityClass Run() => m_subtype == null ? null : VdfEntToReqEnt.EntityClassOf(m_subtype.SystemName);
    }

    /// <summary>The custom entity classes defined on the server (active ones).</summary>
    public class GetDynamicEntityClasses : RequestBase<List<EntityClass>>
    {
        public GetDynamicEntityClasses(Connection connection) { }
        protected override List<EntityClass> Run() =>
            Store.EntityClasses.Values.Where(c => c.Active).OrderBy(c => c.Id).Select(c => VdfEntToReqEnt.EntityClassOf(c.Name)).ToList();
    }

    /// <summary>The property definitions of an entity class, by system name.</summary>
    public class GetPropertyDefinitions : RequestBase<PropertyDefinitionDictionary>
    {
        readonly string m_entityClassId;
        public GetPropertyDefinitions(Connection connection, string entityClassId) { m_entityClassId = entityClassId; }
        public bool FilterByActive { get; set; }
        public bool OmitInternalPropdefs { get; set; }
        public List<string> OmitPropDefs { get; set; }

        protected override PropertyDefinitionDictionary Run()
        {
            var result = new PropertyDefinitionDictionary();
            foreach (PropDefRec rec in StoreEntities.PropDefRecs(m_entityClassId))
            {
                if (FilterByActive && !rec.Active) continue;
                if (OmitPropDefs != null && OmitPropDefs.Contains(rec.SysName)) continue;
                PropertyDefinition def = PropertyDefinition.FromRec(rec);
                if (OmitInternalPropdefs && def.IsInternal) continue;
                result.Add(def);
            }
            return result;
        }
    }

    /// <summary>The values of the given properties of the given entities, read from the server.</summary>
    public class GetPropertyValues : RequestBase<PropertyValues>
    {
        readonly List<IEntity> m_entities;
        readonly List<PropertyDefinition> m_definitions;
        readonly bool m_includeEmpty;
        public GetPropertyValues(Connection connection, List<IEntity> entities, List<PropertyDefinition> definitions) : this(connection, entities, definitions, false) { }
        public GetPropertyValues(Connection connection, List<IEntity> entities, List<PropertyDefinition> definitions, bool includeEmptyValues)
        {
            m_entities = entities ?? new List<IEntity>(); m_definitions = definitions ?? new List<PropertyDefinition>(); m_includeEmpty = includeEmptyValues;
        }
        protected override PropertyValues Run()
        {
            var values = new PropertyValues();
            foreach (IEntity e in m_entities)
                foreach (PropertyDefinition d in m_definitions)
                {
                    object v = StoreEntities.GetValue(e, d);
                    if (v != null || m_includeEmpty) values.SetValue(new PropertyValue(e, d, v));
                }
            return values;
        }
    }

    /// <summary>Whether a user property of an entity class can be edited for a content source (system properties cannot).</summary>
    public class IsPropertyInstanceEditable : RequestBase<bool>
    {
        readonly PropertyDefinition m_definition;
        public IsPropertyInstanceEditable(Connection connection, string entityClassId, string contentSourceSystemName, PropertyDefinition definition) { m_definition = definition; }
        protected override bool Run()
        {
            PropDefRec rec = StoreEntities.RecOf(m_definition);
            return rec != null && !rec.IsSystem && rec.Active;
        }
    }

    /// <summary>Whether undo check-out applies to all the entities (only files can be checked out).</summary>
    public class SupportsUndoCheckoutEntities : RequestBase<bool>
    {
        readonly List<IEntity> m_entities;
        public SupportsUndoCheckoutEntities(Connection connection, List<IEntity> entities) { m_entities = entities ?? new List<IEntity>(); }
        protected override bool Run() => m_entities.Count > 0 && m_entities.All(e => e.EntityClassId == "FILE");
    }

    /// <summary>The category of each entity (folders carry a category on the server; others have none).</summary>
    public class GetCategoriesAssignedToEntities : RequestBase<List<GetCategoriesAssignedToEntities.CategoryAssignment>>
    {
        public class CategoryAssignment
        {
            public CategoryAssignment(IEntity entity, EntityCategory category) { Entity = entity; Category = category; }
            public IEntity Entity { get; }
            public EntityCategory Category { get; }
        }

        readonly List<IEntity> m_entities;
        public GetCategoriesAssignedToEntities(Connection connection, List<IEntity> entities) { m_entities = entities ?? new List<IEntity>(); }
        protected override List<CategoryAssignment> Run()
        {
            var list = new List<CategoryAssignment>();
            foreach (IEntity e in m_entities)
            {
                string name = e.EntityClassId == "FLDR" ? Store.FindFolder(e.EntityIterationId)?.Category : null;
                list.Add(new CategoryAssignment(e, string.IsNullOrEmpty(name) ? EntityCategory.EmptyCategory : new EntityCategory(0, name)));
            }
            return list;
        }
    }

    /// <summary>What the server's property service supports.</summary>
    public class GetPropertyServiceSupportedFeatures : RequestBase<GetPropertyServiceSupportedFeatures.Features>
    {
        public class PropertyConfiguration
        {
            public bool SupportsCategories { get; set; }
            public bool SupportsConstraints { get; set; }
        }
        public class Features
        {
            public PropertyConfiguration PropertyConfig { get; } = new PropertyConfiguration();
        }

        public GetPropertyServiceSupportedFeatures(Connection connection) { }
        /// <summary>Read from the server settings "PropertyService.SupportsCategories" (the store keeps folder categories: default true)
        /// and "PropertyService.SupportsConstraints" (the store keeps no property constraints: default false).</summary>
        protected override Features Run()
        {
            var f = new Features();
            f.PropertyConfig.SupportsCategories = Store.GetSetting("PropertyService.SupportsCategories", "true") == "true";
            f.PropertyConfig.SupportsConstraints = Store.GetSetting("PropertyService.SupportsConstraints", "false") == "true";
            return f;
        }
    }

    /// <summary>Reads property definitions from a local file through the content source provider that handles its extension.</summary>
    public class GetContentSourcePropertyDefinitionsFromFile : RequestBase<GetContentSourcePropertyDefinitionsFromFile.ReadResult>
    {
        public class ReadResult
        {
            public bool Success { get; set; }
            public string FailureMessage { get; set; }
            public List<ContentSourcePropertyDefinition> CSPropDefs { get; } = new List<ContentSourcePropertyDefinition>();
        }

        readonly string m_entityClassId, m_fileName;
        public GetContentSourcePropertyDefinitionsFromFile(Connection connection, string entityClassId, string fileName) { m_entityClassId = entityClassId; m_fileName = fileName; }

        protected override ReadResult Run()
        {
            var r = new ReadResult();
            if (!System.IO.File.Exists(m_fileName)) { r.FailureMessage = "File not found: " + m_fileName; return r; }
            var provider = global::Connectivity.Request.Document.Request.File.ContentSourceProvider.ForFile(m_fileName);
            if (provider == null) { r.FailureMessage = "No content source provider handles " + System.IO.Path.GetExtension(m_fileName); return r; }
            foreach (var kv in provider.ReadProperties(m_fileName))
                r.CSPropDefs.Add(new ContentSourcePropertyDefinition(kv.Key, kv.Key, kv.Value is DateTime ? PropertyDefinition.EDataType.DateTime
                    : kv.Value is long || kv.Value is int || kv.Value is double ? PropertyDefinition.EDataType.Numeric
                    : kv.Value is bool ? PropertyDefinition.EDataType.Boolean : PropertyDefinition.EDataType.String, provider));
            r.Success = true;
            return r;
        }
    }
}

namespace Connectivity.Request.Foundation.Requests
{
    /// <summary>Whether the signed-in user holds a permission: the one user of the server has all rights.</summary>
    public class IsUserAllowed : RequestBase<bool>
    {
        readonly long m_permission;
        public IsUserAllowed(Connection connection, long permissionId) { m_permission = permissionId; }
        protected override bool Run() => Store.HasPermission(Store.Root.Id, m_permission.ToString());
    }
}
