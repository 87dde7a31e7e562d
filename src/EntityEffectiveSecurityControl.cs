/*
 * Shows, on a properties tab, the effective permissions that each listed user or group has on an
 * entity. The permissions are computed from the entity's ACL and override ACL. InitializeControl
 * must run before Load or VisibleChanged fire, because every handler reads the wrapped view model.
 * The mode combo box chooses which ACLs feed the calculation. Each mode change or user-list change
 * sends the listed user ids and the chosen ACLs through a GetEffectivePermissions request, then
 * writes the result into the view model and the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Common;
using Connectivity.Common.Vault;
using ADSK = Autodesk.DataManagement.Client.Framework;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Request.Acls;
using Connectivity.Request.Runtime;
using Connectivity.Request.Document;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    public partial class EntityEffectiveSecurityControl : TabPageControl, IEntityProperty
    {
        #region MemberVariables
        /// <summary>
        /// Null until InitializeControl runs; every handler below dereferences it.
        /// </summary>
        protected Connectivity.Explorer.Document.ViewModel.EffectiveSecurityPropertiesWrapper m_viewModel;
        /// <summary>
        /// Created once so that OnVisibleChanged can detach and reattach the same delegate around
        /// rebuilding the combo items.
        /// </summary>
        private EventHandler m_securityComboBox_SelectedIndexChangedHandler;

        #endregion

        public override string Label
        {
            get
            {
                return Explorer.Document.Resource.EntityProperty_EffectiveSecurityTabPage;
            }
        }

        public override string HelpContext
        {
            get { return "ID_PropertiesCommandFileSecurity.htm"; }
        }

        public EntityEffectiveSecurityControl()
        {
            InitializeComponent();

            Load += new EventHandler(EntityEffectiveSecurityControl_Load);
        }

        #region IEntityProperty Members

        bool IEntityProperty.Visible
        {
            get
            {
                return HasAdminPermissions;
            }
        }

        public bool ValidateToDismiss
        {
            get
            {
                return true;
            }
        }

        public void InitializeControl(Connectivity.Explorer.Document.ViewModel.IEntitySecurityProperties propertiesViewModel)
        {
            m_viewModel = new Connectivity.Explorer.Document.ViewModel.EffectiveSecurityPropertiesWrapper(propertiesViewModel);
        }

        /// <summary>
        /// Each ACL comes from the entity's cached copy when present, else from the stored ACL when
        /// its id is not -1, else an empty array. The selected mode then blanks one of the two ACLs
        /// before the server request.
        /// </summary>
        public void UpdateEffectiveSecurity()
        {
            // With no users or groups in the grid there is nothing to evaluate, so the grid and
            // view model are left unchanged.
            if (this.m_userEffectiveControl.DataSource.Count == 0)
            {
                return;
            }

            Ace[] acl = null;
            Ace[] overrideACL = null;

            // Get the current ACL
            if (m_viewModel.m_Entity.CachedACL != null)
            {
                acl = m_viewModel.m_Entity.CachedACL.ToArray();
            }
            else if (m_viewModel.m_Entity.AclId != -1L)
            {
                acl = m_viewModel.m_Entity.ACL.ToArray();
            }
            else
            {
                acl = new Ace[0];
            }

            // Get the current Override ACL
            if (m_viewModel.m_Entity.OverrideMode && m_viewModel.m_Entity.CachedOverrideACL != null)
            {
                // A cached override list is used only in override mode; otherwise the stored
                // override ACL is read when OverrideAclId is not -1.
                overrideACL = m_viewModel.m_Entity.CachedOverrideACL.ToArray();
            }
            else if (m_viewModel.m_Entity.OverrideAclId != -1L)
            {
                overrideACL = m_viewModel.m_Entity.OverrideACL.ToArray();
            }
            else
            {
                overrideACL = new Ace[0];
            }

            // Modify ACL based on ACL Mode or Effective Entry Selected
            if (IsEffective())
            {
                // Index 0 keeps both lists, except in override mode, where only the override
                // entries count.
                if (m_viewModel.m_Entity.OverrideMode)
                {
                    acl = new Ace[0];
                }
            }
            else if (IsUser())
            {
                // Index 1 evaluates the regular ACL alone.
                overrideACL = new Ace[0];
            }
            else if (IsSystem())
            {
                // Index 2 is the optional third item, the OVS or SBS entry, and evaluates the
                // override ACL alone.
                acl = new Ace[0];
            }

            // Two grid rows give a two-element array, one GroupUserId per row, in grid order.
            long[] userIds = new long[this.m_userEffectiveControl.DataSource.Count];
            for (int ii = 0; ii < this.m_userEffectiveControl.DataSource.Count; ++ii)
            {
                userIds[ii] = this.m_userEffectiveControl.DataSource[ii].GroupUserId;
            }
            List<Ace> effectiveAceList = GetEffectivePermissions(userIds, acl, overrideACL);
            m_viewModel.SetACL(effectiveAceList);
            // The grid is rebound after SetACL, so its rows now show the computed effective
            // entries.
            this.m_userEffectiveControl.DataSource = m_viewModel.ACL;         
            this.m_userEffectiveControl.Populate();
        }

        /// <summary>
        /// These index checks rely on the item order added in Load and OnVisibleChanged: effective
        /// access first, then detailStatusOBS, then the optional third entry.
        /// </summary>
        private bool IsEffective()
        {
            return m_securityModeComboBox.SelectedIndex == 0;
        }

        private bool IsUser()
        {
            return m_securityModeComboBox.SelectedIndex == 1;
        }

        private bool IsSystem()
        {
            return m_securityModeComboBox.SelectedIndex == 2;
        }

        /// <summary>
        /// True when an override ACL id exists but SysOverrideBeh is false; this selects the SBS
        /// entry as the third combo item.
        /// </summary>
        private bool isStateBaseEntity()
        {
            return (!m_viewModel.m_Entity.SysOverrideBeh && m_viewModel.m_Entity.OverrideAclId != -1L);
        }

        /// <summary>
        /// Executes the request through the shared executor, reads Result immediately after, and
        /// casts it to a list of Ace.
        /// </summary>
        private List<Ace> GetEffectivePermissions(long[] Ids, Ace[] acl, Ace[] overrideACL)
        {
            GetEffectivePermissions request = new GetEffectivePermissions(ConnectionManager.Instance.Connection, Ids, acl, overrideACL);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            object result = request.Result;
            return (List<Ace>)result;
        }

        public bool HasAdminPermissions
        {
            get
            {
                return (m_viewModel.HasAdminPermissions);
            }
        }
        #endregion

        /// <summary>
        /// Remove is enabled only while at least one ACE wrapper is selected.
        /// </summary>
        private void UpdateButtons()
        {
            m_userEffectiveControl.SetupButton("Add", true, true, null);
            m_userEffectiveControl.SetupButton("Remove", true, (m_userEffectiveControl.SelectedAceWrappers.Count > 0), null);
        }

        /// <summary>
        /// Setting SelectedIndex to 0 here recomputes only if OnVisibleChanged has already attached
        /// the index handler.
        /// </summary>
        private void EntityEffectiveSecurityControl_Load(object sender, EventArgs e)
        {
            if (CommonApp.DesignMode)
            {
                return;
            }

            // Hide security mode controls when the security mode is not supported
            m_securityModeLabel.Visible = m_viewModel.SupportsSecurityMode;
            m_securityModeComboBox.Visible = m_viewModel.SupportsSecurityMode;

            m_userEffectiveControl.InitializeControl();
            m_userEffectiveControl.OnACEListChanged += new UserAndGroupControl.ACEListChangedEventHandler(ACEListChanged);

            if (m_securityModeComboBox.Visible)
            {
                m_securityModeComboBox.Properties.Items.Clear();
                m_securityModeComboBox.Properties.Items.Add(Resource.PropertySecurity_EffectiveAccessText);
                m_securityModeComboBox.Properties.Items.Add(Resource.detailStatusOBS);
                
                // At most one third item is added. The OVS entry is added when the entity supports
                // and uses override mode, otherwise the SBS entry for a state-based entity. With
                // neither, only two items exist and IsSystem can never be true.
                if (m_viewModel.m_Entity.SupportsOverride && m_viewModel.m_Entity.OverrideMode)
                {
                    m_securityModeComboBox.Properties.Items.Add(Resource.detailStatusOVS);
                }
                else if (isStateBaseEntity())
                {
                    m_securityModeComboBox.Properties.Items.Add(Resource.detailStatusSBS);
                }
            }

            this.m_userEffectiveControl.DataSource = m_viewModel.ACL;
            this.m_userEffectiveControl.Populate();

            if (m_securityModeComboBox.Visible)
            {
                m_securityModeComboBox.SelectedIndex = 0;
            }

            // Needed to get Effective Security items to fill out control
            this.tableLayoutPanel1.Width = this.Width;
            // The panel runs from its top to the control's bottom; for example, Height 400 and Top
            // 10 give 390.
            this.tableLayoutPanel1.Height = this.Height - this.tableLayoutPanel1.Top;
            // The combo keeps its left offset as a margin on both sides; for example, width 300
            // and Left 8 give 284.
            m_securityModeComboBox.Width = this.Width - m_securityModeComboBox.Left * 2;
        }

        private void UpdateViewModelACL()
        {
            m_viewModel.SetACL(this.m_userEffectiveControl.DataSource);
            UpdateButtons();
        }

        private void ACEListChanged(object sender, EventArgs e)
        {
            UpdateEffectiveSecurity();
            UpdateButtons();
        }

        private void m_securityComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores other senders and any index outside 0 to 2, including -1 when nothing is
            // selected.
            if (sender == m_securityModeComboBox && 
                (m_securityModeComboBox.SelectedIndex >= 0 && m_securityModeComboBox.SelectedIndex <= 2))
            {
                UpdateEffectiveSecurity();
                m_userEffectiveControl.Populate();

                // The combo stays enabled only when there is more than one mode to choose.
                m_securityModeComboBox.Enabled = m_securityModeComboBox.Properties.Items.Count > 1;

                m_userEffectiveControl.SetGridEnable(false, false);
                UpdateButtons();
            }
        }

        /// <summary>
        /// Each time the control becomes visible, it rebuilds the mode items, resets to the
        /// effective mode and recomputes. The handler is detached while the items are cleared and
        /// the index is set, so those steps trigger no recompute of their own.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // calculate the user effective security items based on the ACLs
                if (m_securityComboBox_SelectedIndexChangedHandler == null)
                {
                    m_securityComboBox_SelectedIndexChangedHandler = new System.EventHandler(this.m_securityComboBox_SelectedIndexChanged);
                    m_securityModeComboBox.SelectedIndexChanged += m_securityComboBox_SelectedIndexChangedHandler;
                }
                m_securityModeComboBox.SelectedIndexChanged -= m_securityComboBox_SelectedIndexChangedHandler;
                m_securityModeComboBox.Properties.Items.Clear();
                m_securityModeComboBox.Properties.Items.Add(Resource.PropertySecurity_EffectiveAccessText);
                m_securityModeComboBox.Properties.Items.Add(Resource.detailStatusOBS);

                if (m_viewModel.m_Entity.SupportsOverride && m_viewModel.m_Entity.OverrideMode)
                {
                    m_securityModeComboBox.Properties.Items.Add(Resource.detailStatusOVS);
                }
                else if (isStateBaseEntity())
                {
                    m_securityModeComboBox.Properties.Items.Add(Resource.detailStatusSBS);
                }

                m_securityModeComboBox.SelectedIndex = 0;
                m_securityModeComboBox.SelectedIndexChanged += m_securityComboBox_SelectedIndexChangedHandler;

                UpdateEffectiveSecurity();
                UpdateButtons();
                m_userEffectiveControl.SetGridEnable(false, false);
            }
        }
    }
}
