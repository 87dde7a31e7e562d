// Stand-in for the client request layer: property-definition and cache requests of Connectivity.Request.Foundation.Currency.
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Common.Services;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Foundation.Currency
{
    /// <summary>One property definition by system name (or display name); null when the server has none.</summary>
    public class GetPropertyDefinition : RequestBase<PropertyDefinition>
    {
        readonly string m_name;
        public GetPropertyDefinition(Connection connection, string systemName) { m_name = systemName; }
        protected override PropertyDefinition Run()
        {
            PropDefRec rec = Store.FindPropDef(m_name);
            return rec == null ? null : PropertyDefinition.FromRec(rec);
        }
    }

    /// <summary>Property values are read live from the server, so clearing means telling the client the
    /// entities' values changed (all entities when none are given): views then read them again.</summary>
    public class ClearPropertyCache : CommandBase
    {
        readonly List<IEntity> m_entities;
        public ClearPropertyCache(Connection connection) { }
        public ClearPropertyCache(Connection connection, List<IEntity> entities, global::Connectivity.Application.VaultBase.PropertyUtils.EClearType clearType) { m_entities = entities; }
        protected override void Run()
        {
            var changes = new RequestCurrencyChangeList();
            foreach (IEntity e in m_entities ?? new List<IEntity>()) changes.OnUpdate(e, e);
            if (m_entities == null) changes.OnUpdate(Store, null);
            changes.Raise(this);
        }
    }

    /// <summary>Holds the change events of the requests run in its scope and passes them on together when disposed.</summary>
    public sealed class EntityCurrencyChangeDispatcher : IDisposable
    {
        IDisposable m_lock = global::Connectivity.Common.CommonRequestEventsManager.Instance.CreateCurrencyChangeLock();
        public void Dispose() { m_lock?.Dispose(); m_lock = null; }
    }
}
