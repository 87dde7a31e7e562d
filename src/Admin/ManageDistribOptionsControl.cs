/*
 * Provides an admin panel with one button that opens the dialog for managing distributed
 * configurations of the current vault connection. The click handler gets a manager from the
 * runtime's IDistributedConfigurationService, supplies two connectors and opens the dialog
 * modally, read-only for users who fail the permission check made through
 * FrameworkUtils.IsUserAllowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Dialogs;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.Admin
{
    public class ManageDistribOptionsControl : UserControl, IAdminInitializer
    {
        private IContainer components;
        private DevExpress.XtraEditors.SimpleButton m_manageDistribOptionsButton;
        private Label m_label;
        private Common.HeaderLabelControl m_headerLabelControl;

        public ManageDistribOptionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accepts every rights type; access is decided instead when the button is clicked.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }

        private void m_manageDistribOptionsButton_Click(object sender, EventArgs e)
        {
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                // The manager is bound to ConnectionManager.Instance.Connection, so it follows
                // whichever vault connection is current at click time.
                var managementService = Runtime.Instance.Services.Get<IDistributedConfigurationService>();
                var manager = managementService.GetManager(ConnectionManager.Instance.Connection);

                // The dialog works with just these two connectors: the Vault client one and the
                // Copy Design one.
                var config = new List<IDistributedConfigurationConnector>
                {
                    new VaultClientDistributedConfigurationConnector(),
                    new CopyDesignDistributedConfigurationConnector()
                };

                // Users who fail the check still get the dialog, but with isReadOnly set.
                var isReadOnly = !FrameworkUtils.IsUserAllowed(76L);
                using (var distributedConfigurationsDialog = new ManageDistributedConfigurationsDialog(manager, config, isReadOnly))
                {
                    distributedConfigurationsDialog.ShowDialog();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageDistribOptionsControl));
            this.m_manageDistribOptionsButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_label = new System.Windows.Forms.Label();
            this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
            this.SuspendLayout();
            // 
            // m_manageDistribOptionsButton
            // 
            resources.ApplyResources(this.m_manageDistribOptionsButton, "m_manageDistribOptionsButton");
            this.m_manageDistribOptionsButton.Name = "m_manageDistribOptionsButton";
            this.m_manageDistribOptionsButton.Click += new System.EventHandler(this.m_manageDistribOptionsButton_Click);
            // 
            // m_label
            // 
            resources.ApplyResources(this.m_label, "m_label");
            this.m_label.Name = "m_label";
            // 
            // m_headerLabelControl
            // 
            resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
            this.m_headerLabelControl.DrawLineOnly = false;
            this.m_headerLabelControl.Name = "m_headerLabelControl";
            this.m_headerLabelControl.TabStop = false;
            // 
            // ManageDistribOptionsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_manageDistribOptionsButton);
            this.Controls.Add(this.m_label);
            this.Controls.Add(this.m_headerLabelControl);
            resources.ApplyResources(this, "$this");
            this.Name = "ManageDistribOptionsControl";
            this.ResumeLayout(false);

        }
    }
}
