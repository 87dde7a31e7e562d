/*
 * Supplies the security-dialog behavior for a custom entity on top of EntitySecurityProperties.
 * The constructor stores the entity and then runs the base InitACLs, which reads the entity's ACL
 * sets through EntityAclSets and has no parent step to perform. Only the system (override) ACL is
 * ever written back, in CommitChanges.
 */
using System.Linq;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Document;
using Connectivity.Explorer.Document.Properties;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// All info required for securiy properties dialog
    /// </summary>
    public class CustomEntitySecurityProperties : EntitySecurityProperties
    {
        CustomEntityExplorerObject m_customEntity;
        public CustomEntitySecurityProperties(CustomEntityExplorerObject customEntity)
        {
            // This must be set before InitACLs, since InitACLs reads EntityAclSets, which
            // dereferences m_customEntity.
            m_customEntity = customEntity;
            InitACLs();
        }

        #region override ACL Support abstract methods
        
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
        public override bool GetCanEditAcl( bool bIsOverride )
        {
            return bIsOverride; //View has no Admin right, ACL should be non-editable
        }
        public override bool SupportsSecurityStatus
        {
            get { return true; }
        }
        public override string EntityTypeName
        {
            get { return "CO"; }
        }

        /// <summary>
        /// A pending cached override list is promoted to the live override list and the cache is
        /// cleared. When override mode is off but the system override behavior is on, the live list
        /// is emptied instead. For example, OverrideMode false with SysOverrideBeh true sends an
        /// empty Ace array below.
        /// </summary>
        public override void CommitChanges()
        {
            if ( OverrideMode == true && CachedOverrideACL != null )
            {
                SetOverrideACL( CachedOverrideACL );
                SetCachedOverrideACL( null );
            }
            else if ( ( OverrideMode == false ) && ( SysOverrideBeh == true ) )
            {
                // If override mode is turned off or was off and sys override behavior is true then clear the list
                m_overrideACL.Clear();
            }

            // Sends when the override list differs from the snapshot taken in InitACLs. It also
            // sends in the off-mode/system-behavior case, even if the list was already empty.
            if ((OverrideAclModified == true) || ( ( OverrideMode == false) && ( SysOverrideBeh == true ) ))
            {
                Ace[] sa = OverrideACL.ToArray();
                Acl acl = RequestWrapper.CreateSystemAclRequestWrapper(sa);
                RequestWrapper.SetSystemAclRequestWrapper(m_customEntity.CustomEntity, acl);
            }
        }


        protected override EntAclSets EntityAclSets
        {
            get { return RequestWrapper.GetEntityAclSetsRequestWrapper(m_customEntity.CustomEntity); }
        }

        protected override void InitParentACL()
        {
            // For Custom Entities there is no parent
        }
        #endregion
    }
}
