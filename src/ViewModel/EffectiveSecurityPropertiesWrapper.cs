/*
 * Holds working ACL data for an effective-security view of one entity. The constructor captures
 * the entity's cached lists, falling back to its live lists when no cache exists. ACL starts empty
 * and stays that way until SetACL fills it.
 */
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Request.Acls;
using Connectivity.Explorer.Document.Properties;
using Connectivity.Common;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// All info required for securiy properties dialog
    /// </summary>
    public class EffectiveSecurityPropertiesWrapper
    {
        public IEntitySecurityProperties m_Entity;
        public List<Ace> m_cachedACL = null;
        public List<Ace> m_cachedOverrideACL = null;
        public EffectiveSecurityPropertiesWrapper( IEntitySecurityProperties entity )
        {
            m_Entity = entity;
            // Keeps whichever list object the entity returns; for EntitySecurityProperties these
            // are its own fields, not separate lists.
            m_cachedACL = (entity.CachedACL == null ? entity.ACL : entity.CachedACL);
            m_cachedOverrideACL = (entity.CachedOverrideACL == null ? entity.OverrideACL : entity.CachedOverrideACL);
        }

        protected List<Ace> m_ACL = new List<Ace>();
        public List<Ace> ACL { get { return m_ACL; } }
        public bool SupportsSecurityMode { get { return m_Entity.SupportsSecurityMode; } }
        public bool HasAdminPermissions { get { return m_Entity.HasAdminPermissions; } }

        public void SetACL( List<Ace> ACL )
        {
            // Builds a new list, so later adds or removals on the caller's list do not change
            // m_ACL.
            m_ACL = new List<Ace>((IEnumerable<Ace>)ACL.DeepCopy());
        }
    }
}
