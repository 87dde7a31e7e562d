/*
 * Adapts EntitySecurityProperties to a single file. ACL sets are read for, and the system ACL is
 * written to, the file's current FileVersion. Construction loads ACL data at once through
 * InitACLs, with no parent ACL step. Only the system (override) ACL is sent by CommitChanges; the
 * regular ACL is never written back.
 */
using System.Linq;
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
    public class FileSecurityProperties : EntitySecurityProperties
    {
        FileExplorerObject m_fileExplorerObject;
        public FileSecurityProperties( FileExplorerObject fileExplorerObject)
        {
            // This must precede InitACLs, since EntityAclSets reads m_fileExplorerObject.
            m_fileExplorerObject = fileExplorerObject;
            InitACLs();
        }

        #region override ACL support abstract functions
        
        public override bool SupportsCopy
        {
            get { return false; }
        }
        public override bool SupportsOverride
        {
            get { return true; }
        }
        public override bool SupportsSecurityMode
        {
            get {return true;}
        }
        public override bool GetCanEditAcl(bool bIsOverride)
        {
            return bIsOverride; //View has no Admin right, ACL should be non-editable
        }
        public override bool SupportsSecurityStatus
        {
            get    { return true;   }
        }
        public override string EntityTypeName
        {
            get { return "FILE"; }
        }

        /// <summary>
        /// First promotes a pending cached override list, or clears the override list when override
        /// mode is off and the system behavior is on. It then sends the list if needed.
        /// </summary>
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

            if ( ( OverrideAclModified == true ) || ( ( OverrideMode == false ) && ( SysOverrideBeh == true ) ) )
            {
                // The whole override list is sent as a new system ACL; after the clear above, this
                // is an empty array. The Updated flag is set only after a send.
                Ace[] sa = m_overrideACL.ToArray();
                Acl acl = RequestWrapper.CreateSystemAclRequestWrapper(sa);
                RequestWrapper.SetSystemAclRequestWrapper( m_fileExplorerObject.File.FileVersion, acl);
                m_bHasBeenUpdated = true;
            }
        }

        protected override EntAclSets EntityAclSets
        {
            get { return RequestWrapper.GetEntityAclSetsRequestWrapper(m_fileExplorerObject.File.FileVersion); }
        }

        protected override void InitParentACL()
        {
            // For files there is no parent
        }
        #endregion
    }
}
