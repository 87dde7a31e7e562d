using System;
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using EntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The types the plug-in builds for each custom entity subtype at sign-in (master object type,
    /// master node, object type, explorer object type), kept per entity class, and the factory
    /// that makes explorer objects and master nodes of the right type from them.
    /// </summary>
    public class CustomEntityTypeCache
    {
        private class Entry
        {
            public Type MasterObjectType;
            public CustomEntityMaster Master;
            public Type ObjectType;
            public Type ExplorerObjectType;
        }

        private static readonly CustomEntityTypeCache s_instance = new CustomEntityTypeCache();

        private readonly Dictionary<string, Entry> m_entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        public static CustomEntityTypeCache Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Registers the types of one entity class; a second registration replaces the first.
        /// </summary>
        public void Add(EntityClass entityClass, Type masterObjectType, CustomEntityMaster masterInstance, Type objectType, Type explorerObjectType)
        {
            if (entityClass == null)
                throw new ArgumentNullException("entityClass");
            lock (m_entries)
            {
                m_entries[entityClass.Id] = new Entry
                {
                    MasterObjectType = masterObjectType,
                    Master = masterInstance,
                    ObjectType = objectType,
                    ExplorerObjectType = explorerObjectType
                };
            }
        }

        public void Clear()
        {
            lock (m_entries)
                m_entries.Clear();
        }

        private Entry Find(string entityClassId)
        {
            if (entityClassId == null)
                return null;
            lock (m_entries)
            {
                Entry entry;
                return m_entries.TryGetValue(entityClassId, out entry) ? entry : null;
            }
        }

        /// <summary>
        /// The explorer object type registered for the class; the common base type when none is.
        /// </summary>
        public Type GetCachedCustomEntityExplorerObjectType(EntityClass entityClass)
        {
            Entry entry = entityClass == null ? null : Find(entityClass.Id);
            return (entry != null && entry.ExplorerObjectType != null) ? entry.ExplorerObjectType : typeof(CustomEntityExplorerObject);
        }

        /// <summary>
        /// The explorer object of the entity, of the type registered for its class.
        /// </summary>
        public CustomEntityExplorerObject CreateCustomEntityExplorerObjectInstance(CustomEntity customEntity)
        {
            if (customEntity == null)
                return null;
            Entry entry = Find(customEntity.EntityClassId);
            if (entry == null || entry.ExplorerObjectType == null)
                return new CustomEntityExplorerObject(customEntity);
            return (CustomEntityExplorerObject)Activator.CreateInstance(entry.ExplorerObjectType, customEntity);
        }

        /// <summary>
        /// The master node registered for the class, or a plain one when none is.
        /// </summary>
        public CustomEntityMaster GetCachedCustomEntityMaster(EntityClass entityClass)
        {
            Entry entry = entityClass == null ? null : Find(entityClass.Id);
            return (entry != null && entry.Master != null) ? entry.Master : new CustomEntityMaster(entityClass);
        }

        /// <summary>
        /// A new master node of the type registered for the class.
        /// </summary>
        public CustomEntityMaster CreateCustomEntityMasterInstance(EntityClass entityClass)
        {
            Entry entry = entityClass == null ? null : Find(entityClass.Id);
            if (entry == null || entry.Master == null)
                return new CustomEntityMaster(entityClass);
            return (CustomEntityMaster)Activator.CreateInstance(entry.Master.GetType(), entityClass);
        }
    }
}
