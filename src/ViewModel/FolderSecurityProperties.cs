/*
 * Adapts EntitySecurityProperties to a vault folder, which can also have its regular ACL written
 * back and has a parent whose ACLs are loaded. InitACLs, run from the constructor, reads the
 * folder's own ACL sets. InitParentACL then finds the parent folder and its lists. CommitChanges
 * sends UpdateACL and UpdateSystemACL requests through the request executor, each carrying the
 * propagation type. Call SetPropagationType before committing to use anything other than the
 * default.
 */
using System;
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
    public class FolderSecurityProperties : EntitySecurityProperties
    {
        Connectivity.Services.Document.Folder m_folder;
        /// <summary>
        /// Holds the enum's default value until SetPropagationType is called.
        /// </summary>
        PropagateType m_prpg;
        /// <summary>
        /// Filled by InitParentACL, and null whenever GetParentFolderRequestWrapper returns null.
        /// </summary>
        Connectivity.Services.Document.Folder m_parentFolder;
        public FolderSecurityProperties( Connectivity.Services.Document.Folder initFolder)
        {
            m_folder = initFolder;
            InitACLs();
        }

        #region override ACL Support abstract methods
        public override bool SupportsCopy
        {
            get { return true; }
        }
        public override bool SupportsOverride
        {
            get
            {
                if (m_parentFolder != null)     // subfolder
                    return true;                // supports override or sys behaviors, but only if it has a parent folder
                if (m_folder.ParentId != -1)    // subfolder, but no access to parent to obtain ACL info
                    return true;
                // must be ROOT folder
                return false;                   // root folder does not have override or sys behaviors
            }
        }
        public override bool SupportsSecurityMode
        {
            get { return true; }
        }
        /// <summary>
        /// For Override button, this is overrided
        /// </summary>
        public override bool GetCanEditAcl(bool bIsOverride)
        {
            if (bIsOverride)
            {
                return SupportsOverride;
            }
            else
            {
                return true;
            }
        }
        public override bool SupportsSecurityStatus
        {
            get { return true; }
        }
        public override string EntityTypeName
        {
            get { return "FLDR"; }
        }

        public override void CommitChanges()
        {
            if ( OverrideMode == true && CachedOverrideACL != null )
            {
                SetOverrideACL(CachedOverrideACL);
                SetCachedOverrideACL(null);
            }
            else if ( ( OverrideMode == false ) && ( SysOverrideBeh == true ) )
            {
                // If override mode is turned off or was off and sys override behavior is true then clear the list
                m_overrideACL.Clear();
            }
            // Regular and system ACLs go out as separate requests, regular first, and either one
            // can run without the other.
            if ( AclModified )  //if ACL changed
            {
                UpdateACL req = new UpdateACL( Application.VaultBase.ConnectionManager.Instance.Connection, 
                                           m_folder, m_ACL, m_prpg);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                m_bHasBeenUpdated = true;
            }
            if ( ( OverrideAclModified == true ) || ( ( OverrideMode == false ) && ( SysOverrideBeh == true ) ) )
            {
                // Sent when the override list changed, or when override mode is off with the
                // system behavior on; in that case the list was just emptied above.
                UpdateSystemACL setSysACLsReq = new UpdateSystemACL(Application.VaultBase.ConnectionManager.Instance.Connection, m_folder, m_overrideACL, m_prpg);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(setSysACLsReq);
                m_bHasBeenUpdated = true;
            }
        }

        protected override EntAclSets EntityAclSets
        {
            get { return RequestWrapper.GetEntityAclSetsRequestWrapper(m_folder); }
        }

        protected override void InitParentACL()
        {
            // Runs during construction, after the folder's own IDs and lists are set.
            m_parentFolder = RequestWrapper.GetParentFolderRequestWrapper(m_folder);
            // Check to see if this is the ROOT folder
            if ( m_parentFolder == null && m_folder.ParentId == -1 )
            {
                return;
            }
            EntAclSets entACLSets = null;
            try
            {
                entACLSets = RequestWrapper.GetEntityAclSetsRequestWrapper( m_parentFolder );
            }
            catch ( Autodesk.Connectivity.WebServices.VaultServiceErrorException ex )
            {
                // A refusal on the parent also sets HasAdminPermissions to false for this folder,
                // even when its own ACLs loaded.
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
            // When the parent ACL sets were refused or are empty, no parent data is loaded: parent
            // IDs stay -1 and parent lists stay empty.
            if ( entACLSets == null || entACLSets.EntAcls.Count == 0 )
            {
                return; 
            }
            m_parentAclId = entACLSets.EntAcls[0].AclId;
            m_parentOverrideAclId = entACLSets.EntAcls[0].SystemAclId;

            List<Acl> acls = entACLSets.Acls;

            if ( m_parentAclId != -1 )
            {
                Predicate<Acl> predIdAdminAcl = delegate( Acl acl )
                {
                    return acl.Id == m_parentAclId;
                };
                Acl acl = acls.Find( predIdAdminAcl );
                // The parent lists are stored as new lists, so adding or removing entries does not
                // touch the fetched Acl's Aces list.
                m_parentACL = new List<Ace>((IEnumerable<Ace>)acl.Aces.DeepCopy());
            }

            if ( m_parentOverrideAclId != -1 )
            {
                Predicate<Acl> predIdAdminAcl = delegate( Acl acl )
                {
                    return acl.Id == m_parentOverrideAclId;
                };
                Acl acl = acls.Find( predIdAdminAcl );
                m_parentOverrideACL = new List<Ace>((IEnumerable<Ace>)acl.Aces.DeepCopy());
            }
        }

        #endregion


        /// <summary>
        /// Call this before CommitChanges; the value is passed to both update requests.
        /// </summary>
        public void SetPropagationType( PropagateType prpg )
        {
            m_prpg = prpg;
        }
    }
}
