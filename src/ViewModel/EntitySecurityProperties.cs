/*
 * Holds the shared state and logic for showing and editing an entity's access control lists: the
 * regular ACL, the system (override) ACL, a parent's lists and cached working copies. A subclass
 * constructor must call InitACLs. InitACLs pulls the entity's ACL sets through the abstract
 * EntityAclSets, records IDs and initial snapshots, and then calls InitParentACL. The Modified
 * flags compare current lists with those snapshots, and each subclass's CommitChanges decides what
 * to write back. The Set methods replace lists with new list instances rather than keeping the
 * caller's list.
 */
using System;
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Document;
using Connectivity.Explorer.Document.Properties;

namespace Connectivity.Explorer.Document.ViewModel
{
     /// <summary>
     /// Common ACL support properties and methods for datasets
     /// These properties required for securiy property dialog box
     /// </summary>
    public  abstract class EntitySecurityProperties : IEntitySecurityProperties, IEntitySecurityProperties_Const
    {
        /// <summary>
        /// -1 marks that no ACL ID has been loaded; InitACLs only looks up a list when the ID
        /// differs from -1.
        /// </summary>
        long m_aclId = -1;
        long m_overrideAclId = -1;
        protected long m_parentAclId = -1;
        protected long m_parentOverrideAclId = -1;
        /// <summary>
        /// These are snapshots taken in InitACLs. AclModified and OverrideAclModified compare
        /// against them, so editing them would change what counts as modified.
        /// </summary>
        protected List<Ace> m_initialACL = new List<Ace>();
        protected List<Ace> m_initialOverrideACL = new List<Ace>();
        protected List<Ace> m_parentACL = new List<Ace>();
        protected List<Ace> m_parentOverrideACL = new List<Ace>();
        protected List<Ace> m_ACL = new List<Ace>();
        protected List<Ace> m_overrideACL = new List<Ace>();

        /// <summary>
        /// The concept of copy pertains to datasets only. 
        /// This is required because one cannot call operator AS to a pollymorphic interface.
        /// </summary>
        public abstract bool SupportsCopy { get; }
        public abstract bool SupportsOverride { get; }
        public abstract bool SupportsSecurityMode { get; }
        public abstract bool SupportsSecurityStatus { get; }
        public abstract string EntityTypeName { get; }
        public abstract bool GetCanEditAcl(bool bIsOverride);

        public abstract void CommitChanges();

        protected abstract EntAclSets EntityAclSets { get; }
        protected abstract void InitParentACL();

        /// <summary>
        /// This contains flag indicating whather User has permissions to view Admin ACL info
        /// </summary>
        protected bool m_bHasAdminPersmissions = true;
        /// <summary>
        /// Set by subclasses' CommitChanges after they send a change, and exposed through Updated.
        /// </summary>
        protected bool m_bHasBeenUpdated = false;

        /// <summary>
        /// Cached lists start null, meaning no pending edit. Null is a valid value that the cached
        /// Set methods store unchanged.
        /// </summary>
        List<Ace> m_cachedACL = null;
        List<Ace> m_cachedOverrideACL = null;
        List<Ace> m_initialCachedOverrideACL = null;

        public long AclId
        {
            get { return m_aclId; }
            set { m_aclId = value; }
        }
        public List<Ace> ACL { get { return m_ACL; } }
        public List<Ace> CachedACL { get { return m_cachedACL; } }
        public long OverrideAclId
        {
            get { return m_overrideAclId; }
            set { m_overrideAclId = value; }
        }
        public List<Ace> OverrideACL { get { return m_overrideACL; } }
        public List<Ace> CachedOverrideACL { get { return m_cachedOverrideACL; } }
        public List<Ace> InitialCachedOverrideACL { get { return m_initialCachedOverrideACL; } }
        public long ParentAclId { get { return m_parentAclId; } }
        public List<Ace> ParentACL { get { return m_parentACL; } }
        public long ParentOverrideAclId { get { return m_parentOverrideAclId; } }
        public List<Ace> ParentOverrideACL { get { return m_parentOverrideACL; } }
        protected bool m_overrideMode = false;
        public bool OverrideMode { get { return m_overrideMode; } }
        protected bool m_sysOverrideBeh = false;
        public bool SysOverrideBeh { get { return m_sysOverrideBeh; } }
        public bool HasAdminPermissions {  get { return m_bHasAdminPersmissions; } }


        /// <summary>
        /// for compatibility purpose
        /// </summary>
        public bool Updated
        {
            get
            {
                return m_bHasBeenUpdated;
            }
        }
        /// <summary>
        /// True when either list differs from its snapshot, as judged by Ace.CompareTwoAceList.
        /// </summary>
        public bool Modified { get { return AclModified || OverrideAclModified; } }
        public bool AclModified { get { return !Ace.CompareTwoAceList(m_initialACL, m_ACL); } }
        public bool OverrideAclModified { get { return !Ace.CompareTwoAceList(m_initialOverrideACL, m_overrideACL); } }
        /// <summary>
        /// Compares the initial and current cached override lists, either of which may be null.
        /// </summary>
        public bool CachedOverrideAclModified { get { return !Ace.CompareTwoAceList(m_initialCachedOverrideACL, m_cachedOverrideACL); } }

        public void SetACL(List<Ace> ACL)
        {
            m_ACL = new List<Ace>((IEnumerable<Ace>)ACL.DeepCopy());
        }
        public void SetOverrideACL(List<Ace> ACL)
        {
            // Null is stored as is; any other list is replaced by a new list built from its
            // DeepCopy.
            m_overrideACL = (ACL == null ? ACL : new List<Ace>((IEnumerable<Ace>)ACL.DeepCopy()));
        }
        public void SetCachedACL(List<Ace> ACL)
        {
            m_cachedACL = (ACL == null ? ACL : new List<Ace>((IEnumerable<Ace>)ACL.DeepCopy()));
        }
        public void SetCachedOverrideACL(List<Ace> ACL)
        {
            m_cachedOverrideACL = (ACL == null ? ACL : new List<Ace>((IEnumerable<Ace>)ACL.DeepCopy()));
        }
        public void SetInitialCachedOverrideACL(List<Ace> ACL)
        {
            m_initialCachedOverrideACL = (ACL == null ? ACL : new List<Ace>((IEnumerable<Ace>)ACL.DeepCopy()));
        }

        /// <summary>
        /// Only sets the flag. CommitChanges reads it to decide whether to promote the cached
        /// override list or clear the override list.
        /// </summary>
        public void SetOverrideMode(bool bOverride)
        {
            m_overrideMode = bOverride;
        }
 
        /// <summary>
        /// This is common code to initialize ACL info.
        /// This inializes ID's and ACL's obtained via Server call.
        /// </summary>
        protected void InitACLs()
        {
            // Stays null when the server refuses with one of the two handled codes. In that case
            // all ID and list loading below is skipped, and only the admin flag changes.
            EntAclSets entACLSets = null;
            try
            {
                entACLSets = EntityAclSets;
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException ex)
            {
                if ( ( ex.ErrorCode == 303 ) || ( ex.ErrorCode == 309 ) )
                {
                    // 303: No permission to view ACL
                    // 309: Entity State do not support ACL, can not added ACE on Entity.
                    m_bHasAdminPersmissions = false;
                }
                else
                {
                    throw ex;
                }
            }

            // Only the first EntAcl entry is read; the ACLs it names by ID are then looked up in
            // the returned Acls list.
            if ( entACLSets != null && entACLSets.EntAcls.Count > 0)
            {
                List<Acl> acls = entACLSets.Acls;

                // init IDs
                m_aclId = entACLSets.EntAcls[0].AclId;
                m_overrideAclId = entACLSets.EntAcls[0].SystemAclId;
                m_sysOverrideBeh = entACLSets.EntAcls[0].SysOverrideBeh;

                // init ACL and OverrideACL
                if ( m_aclId != -1 )
                {
                    Predicate<Acl> predId = delegate( Acl acl )
                    {
                        return acl.Id == m_aclId;
                    };
                    // If no ACL with this ID is in the set, m_ACL keeps its current list, and the
                    // snapshot below copies that same content.
                    Acl acl = acls.Find( predId );
                    if ( acl != null )
                    {
                        SetACL( acl.Aces );
                    }
                    // The snapshot is a separate list, so later edits to m_ACL make AclModified
                    // true.
                    m_initialACL = new List<Ace>((IEnumerable<Ace>)m_ACL.DeepCopy());
                }

                if ( m_overrideAclId != -1 )
                {
                    Predicate<Acl> predId = delegate( Acl acl )
                    {
                        return acl.Id == m_overrideAclId;
                    };
                    Acl acl = acls.Find( predId );
                    if ( acl != null )
                    {
                        SetOverrideACL( acl.Aces );
                    }
                    m_initialOverrideACL = new List<Ace>((IEnumerable<Ace>)m_overrideACL.DeepCopy());

                    // Override mode is turned on at load only when an override ACL ID exists and
                    // the system override behavior flag is set.
                    m_overrideMode = m_sysOverrideBeh;
                }
            }

            // After above check for existence of aclId etc. go fetch the parent ACL if one exists.
            InitParentACL();
        }

    }
}
