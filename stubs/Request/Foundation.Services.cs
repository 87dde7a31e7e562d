// Stand-in for the client request layer: conversion between SDK entities and request entities (Connectivity.Request.Foundation.Services).
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Stubs.Server;
using Vdf = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Foundation.Services
{
    /// <summary>Turns SDK entities into request entities (and back), reading the records from the server store.
    /// Entity classes other than FILE and FLDR use the converter registered for them.</summary>
    public class VdfEntToReqEnt
    {
        public static VdfEntToReqEnt Instance { get; } = new VdfEntToReqEnt();

        readonly Dictionary<string, Func<Vdf.IEntity, bool, IEntity>> m_converters = new Dictionary<string, Func<Vdf.IEntity, bool, IEntity>>();

        public void RegisterConverter(string entityClassId, Func<Vdf.IEntity, bool, IEntity> converter) => m_converters[entityClassId] = converter;

        /// <summary>The request entity of an SDK entity; versionBased keeps the given version, otherwise the latest is used.</summary>
        public IEntity GetRequestEntity(Vdf.IEntity entity, bool versionBased)
        {
            if (entity == null) return null;
            string cls = IdOf(entity.EntityClass);
            var store = ServerStore.Instance;
            switch (cls)
            {
                case "FILE":
                    {
                        VersionRec v = store.GetVersion(entity.EntityIterationId);
                        if (!versionBased) v = store.GetFile(v.MasterId).Latest;
                        return (IEntity)Wrap.Version(v);
                    }
                case "FLDR":
                    return (IEntity)Wrap.Folder(entity.EntityIterationId);
            }
            if (cls != null && m_converters.TryGetValue(cls, out var conv)) return conv(entity, versionBased);
            if (m_converters.TryGetValue("CUSTENT", out var custom) && store.CustomEntities.ContainsKey(entity.EntityIterationId)) return custom(entity, versionBased);
            throw new NotSupportedException("No converter is registered for entity class " + cls);
        }

        /// <summary>The SDK entity of a request entity.</summary>
        public Vdf.IEntity ToVdf(Connection connection, IEntity entity)
        {
            if (entity == null) return null;
            var store = ServerStore.Instance;
            switch (entity.EntityClassId)
            {
                case "FILE": return new Vdf.FileIteration(connection, new Autodesk.Connectivity.WebServices.File(store.GetVersion(entity.EntityIterationId)));
                case "FLDR": return new Vdf.Folder(connection, new Autodesk.Connectivity.WebServices.Folder(store.GetFolder(entity.EntityIterationId)));
                default: return new Vdf.CustomObject(connection, entity.EntityIterationId);
            }
        }

        /// <summary>The id of an SDK entity class ("FILE", "FLDR", "CUSTENT" or a custom class name).</summary>
        public static string IdOf(Vdf.EntityClass entityClass) => entityClass?.Id;

        /// <summary>The SDK entity class of an id: FILE, FLDR, CUSTENT or a custom entity class of the store.</summary>
        public static Vdf.EntityClass EntityClassOf(string id)
        {
            switch (id)
            {
                case "FILE": return new Vdf.EntityClass("FILE", "File", "FILE", "Files");
                case "FLDR": return new Vdf.EntityClass("FLDR", "Folder", "FLDR", "Folders");
                case "CUSTENT": return new Vdf.EntityClass("CUSTENT", "Custom Object", "CUSTENT", "Custom Objects");
            }
            EntityClassRec rec = ServerStore.Instance.EntityClasses.Values.FirstOrDefault(c => c.Name == id || c.Id.ToString() == id);
            return rec == null ? null : new Vdf.EntityClass(rec.Name, rec.DispName ?? rec.Name, "CUSTENT", rec.PluralName);
        }
    }
}
