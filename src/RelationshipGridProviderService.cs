/*
 * Keeps one grid provider per command type, which callers register and then look up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class RelationshipGridProviderService : IRelationshipGridProviderService
    {
        public RelationshipGridProviderService()
        {
        }

        public void SetProvider(Type command, IRelationshipGridProvider provider)
        {
            // Indexer assignment, so registering again for the same type replaces the earlier
            // provider.
            m_providers[command] = provider;
        }
 
        public bool HasProvider(Type command)
        {
            return m_providers.ContainsKey(command);
        }

        /// <summary>
        /// Returns null, not an exception, when no provider is registered for the type.
        /// </summary>
        public IRelationshipGridProvider GetProvider(Type command)
        {
            if (m_providers.ContainsKey(command))
                return m_providers[command];
            
            return null;
        }

        private Dictionary<Type, IRelationshipGridProvider> m_providers = new Dictionary<Type, IRelationshipGridProvider>();
    }
    
}
