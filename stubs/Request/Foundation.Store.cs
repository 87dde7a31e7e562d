// Stand-in for the client request layer: how requests read entities and properties from the one server store.
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Stubs.Server;

namespace Connectivity.Request.Foundation
{
    /// <summary>Reads entities and their properties from ServerStore.Instance (no copies kept).</summary>
    internal static class StoreEntities
    {
        static ServerStore Store => ServerStore.Instance;

        /// <summary>The file properties that folders have too (one definition for both).</summary>
        static readonly string[] FolderSharedProps = { "Name", "CreateDate", "CreateUserName", "Category" };

        /// <summary>The store's entity-class name of a request entity class id (file versions are "FILE").</summary>
        public static string StoreClass(string entityClassId)
        {
            if (entityClassId == "FILE" || entityClassId == "FLDR" || entityClassId == "CUSTENT") return entityClassId;
            return Store.EntityClasses.Values.Any(c => c.Name == entityClassId || c.Id.ToString() == entityClassId) ? "CUSTENT" : entityClassId;
        }

        public static IEnumerable<PropDefRec> PropDefRecs(string entityClassId)
        {
            string cls = StoreClass(entityClassId);
            return Store.PropDefs.Values.Where(p => cls == null || p.EntityClass == cls || cls == "FLDR" && p.EntityClass == "FILE" && FolderSharedProps.Contains(p.SysName)).OrderBy(p => p.Id);
        }

        public static PropDefRec RecOf(PropertyDefinition def)
        {
            if (def == null) return null;
            if (def.Id != 0 && Store.PropDefs.TryGetValue(def.Id, out var r)) return r;
            return Store.PropDefs.Values.FirstOrDefault(p => p.SysName == def.SystemName);
        }

        /// <summary>The value of a property of an entity as the server holds it, or null.</summary>
        public static object GetValue(IEntity entity, PropertyDefinition def)
        {
            if (entity == null || def == null) return null;
            PropDefRec rec = RecOf(def);
            switch (entity.EntityClassId)
            {
                case "FILE":
                    return rec == null ? null : Store.GetProperty(entity.EntityIterationId, rec.Id);
                case "FLDR":
                    {
                        FolderRec f = Store.FindFolder(entity.EntityIterationId);
                        if (f == null) return null;
                        switch (def.SystemName)
                        {
                            case "Name": return f.Name;
                            case "CreateDate": return f.CreateDate;
                            case "CreateUserName": return f.CreateUser;
                            case "CategoryName": case "Category": return f.Category;
                            case "FullPath": case "Path": return Store.FolderPath(f.Id);
                        }
                        return null;
                    }
                default:
                    {
                        if (!Store.CustomEntities.TryGetValue(entity.EntityIterationId, out CustomEntityRec c)) return null;
                        switch (def.SystemName)
                        {
                            case "Name": case "CustomEntityName": return c.Name;
                            case "Number": return c.Number;
                            case "CreateDate": return c.CreateDate;
                            case "CreateUserName": return c.CreateUser;
                        }
                        return rec != null && c.Props.TryGetValue(rec.Id, out object v) ? v : null;
                    }
            }
        }

        /// <summary>Writes a property value of an entity to the store.</summary>
        public static void SetValue(IEntity entity, PropertyDefinition def, object value)
        {
            PropDefRec rec = RecOf(def) ?? throw new Autodesk.Connectivity.WebServices.VaultServiceErrorException(ErrorCodes.EntityNotFound, "Unknown property " + def?.SystemName);
            if (entity.EntityClassId == "FILE") Store.SetProperty(entity.EntityIterationId, rec.Id, value);
            else if (Store.CustomEntities.TryGetValue(entity.EntityIterationId, out CustomEntityRec c)) { c.Props[rec.Id] = value; }
            else throw new Autodesk.Connectivity.WebServices.VaultServiceErrorException(ErrorCodes.EntityNotFound, "Properties of " + entity.EntityName + " cannot be written");
        }

        /// <summary>The request entity of a file version / folder / custom entity record.</summary>
        public static IEntity Version(VersionRec v) => (IEntity)Wrap.Version(v);
        public static IEntity Folder(FolderRec f) => (IEntity)Wrap.Folder(f);
    }
}
