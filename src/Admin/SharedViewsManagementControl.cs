/*
 * Provides an admin panel with a check box that turns shared views on or off, backed by
 * CollaborateOptionsCache. Initialize clears the cache and reloads the box from it, and each
 * toggle asks the cache to store the new value, restoring the box from the cache when the update
 * reports failure. After either step, the shared views dock panel is hidden if the option is off
 * and the panel is showing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Handler;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTab;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;

using Connectivity.Common;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
namespace Connectivity.Explorer.Document.Admin
{
    public class SharedViewsManagementControl : UserControl, IAdminInitializer
    {
        public SharedViewsManagementControl()
        {
            InitializeComponent();
            m_pictureBox.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.SharedViews);
        }

        #region IAdminInitializer Members

        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            // Clear cache before re-initializing check box with latest value
            CollaborateOptionsCache.ClearCache();
            // This assignment raises CheckedChanged when it changes the box, so the handler may
            // run during initialization.
            m_enableSharedViewsCheckBox.Checked = CollaborateOptionsCache.Instance.SharedViewsEnabled;
            HideSharedViewsIfDisabled();
            return true;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Restoring the box on failure runs this handler again with the cached value, so both
        /// calls end in HideSharedViewsIfDisabled.
        /// </summary>
        private void m_enableSharedViewsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!CollaborateOptionsCache.Instance.UpdateSharedViewsEnabledOption(m_enableSharedViewsCheckBox.Checked))
            {
                // Failed to update setting, so revert checkbox to current cached value:
                m_enableSharedViewsCheckBox.Checked = CollaborateOptionsCache.Instance.SharedViewsEnabled;
            }
            HideSharedViewsIfDisabled();
        }

        /// <summary>
        /// Reads the cached option rather than the check box, so the panel stays open when an
        /// update failed and the cache still reports shared views enabled.
        /// </summary>
        private static void HideSharedViewsIfDisabled()
        {
            if (!CollaborateOptionsCache.Instance.SharedViewsEnabled && DockPanelUtils.IsPanelVisible(SharedViewsVisibilityCommand.DockPanelId))
            {
                DockPanelUtils.HidePanel(SharedViewsVisibilityCommand.DockPanelId);
            }
        }
        #endregion

        #region Winform designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedViewsManagementControl));
            this.m_enableSharedViewsCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_enableSharedViewsCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_enableSharedViewsCheckBox
            // 
            resources.ApplyResources(this.m_enableSharedViewsCheckBox, "m_enableSharedViewsCheckBox");
            this.m_enableSharedViewsCheckBox.Name = "m_enableSharedViewsCheckBox";
            this.m_enableSharedViewsCheckBox.Properties.Appearance.Options.UseTextOptions = true;
            this.m_enableSharedViewsCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.m_enableSharedViewsCheckBox.Properties.Caption = resources.GetString("m_enableSharedViewsCheckBox.Properties.Caption");
            this.m_enableSharedViewsCheckBox.CheckedChanged += new System.EventHandler(this.m_enableSharedViewsCheckBox_CheckedChanged);
            // 
            // m_headerLabelControl
            // 
            resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
            this.m_headerLabelControl.DrawLineOnly = false;
            this.m_headerLabelControl.Name = "m_headerLabelControl";
            this.m_headerLabelControl.TabStop = false;
            // 
            // m_pictureBox
            // 
            resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.TabStop = false;
            // 
            // SharedViewsManagementControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_enableSharedViewsCheckBox);
            this.Controls.Add(this.m_pictureBox);
            this.Controls.Add(this.m_headerLabelControl);
            resources.ApplyResources(this, "$this");
            this.Name = "SharedViewsManagementControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_enableSharedViewsCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        private Common.HeaderLabelControl m_headerLabelControl;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit m_enableSharedViewsCheckBox;
        private System.Windows.Forms.PictureBox m_pictureBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
