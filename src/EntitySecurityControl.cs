using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Security tab of an entity (folder, file, custom entity): lists the users and groups of
    /// its access control list with their permissions and, where the entity supports it, turns
    /// an override list on or off. Changes go into the view model's cached lists and reach the
    /// server when the dialog commits the view model.
    /// </summary>
    public class EntitySecurityControl : TabPageControl
    {
        /// <summary>
        /// Set by the derived tab's InitializeControl, before the tab loads or, in a preview, after it:
        /// a loaded tab shows the list of the model it is handed.
        /// </summary>
        protected IEntitySecurityProperties m_viewModel
        {
            get { return m_model; }
            set { m_model = value; if (m_loaded) ShowModel(); }
        }

        private IEntitySecurityProperties m_model;
        private bool m_loaded;

        private readonly CheckBox m_overrideCheckBox;
        private readonly UserAndGroupControl m_userAndGroupControl;
        private bool m_loading;

        public EntitySecurityControl()
        {
            m_overrideCheckBox = new CheckBox();
            m_overrideCheckBox.Dock = DockStyle.Top;
            m_overrideCheckBox.Text = Utilities.ResourceUtil.GetString("overrideSecurityLabel");
            m_overrideCheckBox.Visible = false;
            m_overrideCheckBox.CheckedChanged += OnOverrideCheckedChanged;

            m_userAndGroupControl = new UserAndGroupControl();
            m_userAndGroupControl.Dock = DockStyle.Fill;

            Controls.Add(m_userAndGroupControl);
            Controls.Add(m_overrideCheckBox);

            Load += OnLoad;
        }

        public override string Label
        {
            get { return Resource.FileProperty_SecurityTabPage; }
        }

        /// <summary>
        /// Only administrators see and change security.
        /// </summary>
        public bool HasAdminPermissions
        {
            get { return m_viewModel != null && m_viewModel.HasAdminPermissions; }
        }

        /// <summary>
        /// An override list must name at least one user or group; without one the entity would
        /// lock everybody out.
        /// </summary>
        public bool ValidOverride
        {
            get
            {
                if (m_viewModel == null || !m_viewModel.OverrideMode)
                    return true;
                List<Ace> overrideAcl = m_viewModel.CachedOverrideACL;
                return overrideAcl != null && overrideAcl.Count > 0;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            if (CommonApp.DesignMode)
                return;

            m_userAndGroupControl.InitializeControl();
            m_userAndGroupControl.OnACEListChanged += OnAceListChanged;
            // A permission changed in the grid is handed on as an add or remove is.
            m_userAndGroupControl.OnPermissionChanged += (s, args) => OnAceListChanged(s, null);
            m_loaded = true;
            ShowModel();
        }

        private void ShowModel()
        {
            if (m_viewModel == null)
                return;

            m_loading = true;
            try
            {
                m_overrideCheckBox.Visible = m_viewModel.SupportsOverride;
                m_overrideCheckBox.Checked = m_viewModel.OverrideMode;
                m_overrideCheckBox.Enabled = HasAdminPermissions;

                m_userAndGroupControl.SetupButton("Copy", m_viewModel.SupportsCopy, false);
                ShowCurrentList();
            }
            finally
            {
                m_loading = false;
            }
        }

        /// <summary>
        /// Shows the list that is in force: the override list in override mode, else the normal one.
        /// </summary>
        private void ShowCurrentList()
        {
            bool isOverride = m_viewModel.OverrideMode;
            List<Ace> acl = isOverride ? m_viewModel.CachedOverrideACL ?? m_viewModel.OverrideACL : m_viewModel.ACL;
            m_userAndGroupControl.DataSource = acl ?? new List<Ace>();
            m_userAndGroupControl.Populate();
            bool canEdit = m_viewModel.GetCanEditAcl(isOverride);
            m_userAndGroupControl.SetGridEnable(canEdit, true);
            // Add and Remove change the list only where it can be edited; Remove takes the grid's selected rows.
            m_userAndGroupControl.SetupButton("Add", true, canEdit);
            m_userAndGroupControl.SetupButton("Remove", true, canEdit);
        }

        private void OnOverrideCheckedChanged(object sender, EventArgs e)
        {
            if (m_loading || m_viewModel == null)
                return;
            m_viewModel.SetOverrideMode(m_overrideCheckBox.Checked);
            ShowCurrentList();
        }

        /// <summary>
        /// The grid's list after the change becomes the override list to commit, or the entity's own list.
        /// </summary>
        private void OnAceListChanged(object sender, AceListChangedEventArgs args)
        {
            if (m_viewModel == null)
                return;
            List<Ace> aces = m_userAndGroupControl.DataSource;
            if (m_viewModel.OverrideMode)
                m_viewModel.SetCachedOverrideACL(aces);
            else
                m_viewModel.SetACL(aces);
        }
    }
}
