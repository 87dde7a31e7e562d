/*
 * A user control that shows the server's trash bin enabled setting as a checkbox and lets the user
 * change it. The constructor reads the current value from the document service, and the Load
 * handler puts it on the checkbox. Each later change goes through SaveSettings, which writes the
 * value to the server and updates the trash bin node, and a failed save cancels the change. The
 * configure button is enabled only while the trash bin is enabled, and it opens the auto-empty
 * dialog.
 */
using System;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using DevExpress.XtraEditors.Controls;

namespace Connectivity.Explorer.Document.Admin.Controls
{
    /// <summary>
    /// Represents a Trash Bin Management control class to manage the Trash bin setting.
    /// </summary>
    public class TrashBinManagementControl : System.Windows.Forms.UserControl
    {
        #region Declarations         
        /// <summary>
        /// Holds the last value known to be on the server: it is read in the constructor and
        /// overwritten only after SaveSettings succeeds.
        /// </summary>
        private bool m_isTrashBinEnabled = false;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Connectivity.Common.HeaderLabelControl headerLabelControl1;
        private System.Windows.Forms.PictureBox m_pictureBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevExpress.XtraEditors.CheckEdit m_enableTrashBinCheckBox;
        private DevExpress.XtraEditors.SimpleButton m_configureButton;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TrashBinManagementControl"/> class.
        /// </summary>
        public TrashBinManagementControl()
        {
            InitializeComponent();

            // The connection is used right away, so the control can only be constructed while a
            // connection exists; the server is asked once here, not on each Load.
            Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection = Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection;
            m_isTrashBinEnabled = connection.WebServiceManager.DocumentService.GetTrashBinEnabled();

            if (!Connectivity.Common.CommonApp.DesignMode)
            {
                // Outside design mode, the image assigned in InitializeComponent is replaced with
                // the TrashBin entry from DocImages.
                m_pictureBox.Image = Connectivity.Explorer.Document.DocImages.GetImage(DocImages.ImageIds32.TrashBin);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Load event of the TrashBinManagementControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TrashBinManagementControl_Load(object sender, System.EventArgs e)
        {
            // In the designer nothing is loaded and no handler is attached, so toggling the box
            // there never reaches the server.
            if (Connectivity.Common.CommonApp.DesignMode)
            {
                return;
            }

            LoadSettings();
            // The handler is attached only after LoadSettings has put the server value on the box,
            // so that first assignment does not go through SaveSettings.
            m_enableTrashBinCheckBox.EditValueChanging += new ChangingEventHandler(EnableTrashBinCheckBox_EditValueChanging);
            m_enableTrashBinCheckBox.Checked = m_isTrashBinEnabled;
            m_configureButton.Enabled = m_isTrashBinEnabled;
        }

        /// <summary>
        /// Handles the EditValueChanging event of the EnableTrashBinCheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ChangingEventArgs"/> instance containing the event data.</param>
        private void EnableTrashBinCheckBox_EditValueChanging(object sender, ChangingEventArgs e)
        {
            if (Connectivity.Common.CommonApp.DesignMode)
            {
                return;
            }

            bool trashBinEnabled = (bool)e.NewValue;
            // SaveSettings returns false on any exception, and that false becomes Cancel.
            e.Cancel = !SaveSettings(trashBinEnabled);

            // When the save fails, the edit is cancelled and the box goes back to its old value,
            // while the cached flag, the configure button and the navigation control keep their
            // state.
            if (e.Cancel)
            {
                m_enableTrashBinCheckBox.Checked = (bool)e.OldValue;
                return;
            }

            m_configureButton.Enabled = trashBinEnabled;
            m_isTrashBinEnabled = trashBinEnabled;
            Connectivity.Explorer.Framework.ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
        }

        #endregion

        /// <summary>
        /// Loads the Settings.
        /// </summary>
        private void LoadSettings()
        {
            // An error while copying the cached value onto the box is shown to the user rather
            // than thrown out of the Load handler.
            try
            {
                m_enableTrashBinCheckBox.Checked = m_isTrashBinEnabled;
            }
            catch (System.Exception ex)
            {
                Library.ShowError(ex, null);
            }
        }

        /// <summary>
        /// Saves the Trash Bin enabled setting on the server.
        /// </summary>
        /// <returns>Bool value whether the operation is successful or not.</returns>
        private bool SaveSettings(bool enabled)
        {
            try
            {
                Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection = Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection;
                // The server is written first, so if this call throws, the node update, warning
                // and waypoint are all skipped and false is returned.
                connection.WebServiceManager.DocumentService.SetTrashBinEnabled(enabled);
                TrashBinType.TrashBinNode.SetEnabledStatus(enabled);

                // The warning appears only when the bin is being turned off, and only after the
                // server call has succeeded.
                if (!enabled)
                {
                    Library.ShowWarning(Resource.TrashBinDisableWarningDLG_Message, Resource.TrashBinDisableWarningDLG_Title, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OK);
                }

                Connectivity.Explorer.Framework.CIPService cip = Connectivity.Explorer.Framework.ExplorerApp.Application.Services.Get<Connectivity.Explorer.Framework.CIPService>();
                // If no CIPService is registered, nothing is recorded and the save still counts as
                // a success. For example, disabling records TrashBin.Enabled with the value
                // Disabled.
                if (cip != null)
                {
                    System.Collections.Generic.Dictionary<string, string> customParameters = new System.Collections.Generic.Dictionary<string, string>();
                    customParameters.Add("TrashBin.Enabled", (enabled ? "Enabled" : "Disabled"));
                    cip.RecordCustomWaypoint("TrashBin", customParameters, "EDM.CommandState", false);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception from the steps above is shown to the user and turned into false,
                // which the checkbox handler uses to cancel the change.
                Library.ShowError(ex, null);
            }

            return false;
        }

        /// <summary>
        /// Handles the Click event of the m_configureButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void m_configureButton_Click(object sender, System.EventArgs e)
        {
            // The dialog is modal, its result is not read, and it is disposed once it closes.
            using (Connectivity.Explorer.Document.Admin.Dialogs.ConfigureAutoEmptyTrashBinDialog dlg = new Connectivity.Explorer.Document.Admin.Dialogs.ConfigureAutoEmptyTrashBinDialog())
            {
                dlg.ShowDialog();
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

        /// <summary>
        /// Builds a two-column table in which the header spans the first row, and the picture box
        /// plus a nested table holding the checkbox and configure button share the second row; it
        /// also wires the Click and Load handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrashBinManagementControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            headerLabelControl1 = new Connectivity.Common.HeaderLabelControl();
            m_pictureBox = new System.Windows.Forms.PictureBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            m_enableTrashBinCheckBox = new DevExpress.XtraEditors.CheckEdit();
            m_configureButton = new DevExpress.XtraEditors.SimpleButton();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_pictureBox).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_enableTrashBinCheckBox.Properties).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(headerLabelControl1, 0, 0);
            tableLayoutPanel1.Controls.Add(m_pictureBox, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 1, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // headerLabelControl1
            // 
            tableLayoutPanel1.SetColumnSpan(headerLabelControl1, 2);
            resources.ApplyResources(headerLabelControl1, "headerLabelControl1");
            headerLabelControl1.DrawLineOnly = false;
            headerLabelControl1.Name = "headerLabelControl1";
            // 
            // m_pictureBox
            // 
            resources.ApplyResources(m_pictureBox, "m_pictureBox");
            m_pictureBox.Image = LightResource.Trash_settings_32;
            m_pictureBox.Name = "m_pictureBox";
            m_pictureBox.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(m_enableTrashBinCheckBox, 0, 1);
            tableLayoutPanel2.Controls.Add(m_configureButton, 1, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // m_enableTrashBinCheckBox
            // 
            resources.ApplyResources(m_enableTrashBinCheckBox, "m_enableTrashBinCheckBox");
            m_enableTrashBinCheckBox.Name = "m_enableTrashBinCheckBox";
            m_enableTrashBinCheckBox.Properties.Caption = resources.GetString("m_enableTrashBinCheckBox.Properties.Caption");
            // 
            // m_configureButton
            // 
            resources.ApplyResources(m_configureButton, "m_configureButton");
            m_configureButton.Name = "m_configureButton";
            m_configureButton.Click += new System.EventHandler(m_configureButton_Click);
            // 
            // TrashBinManagementControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            Controls.Add(tableLayoutPanel1);
            resources.ApplyResources(this, "$this");
            Name = "TrashBinManagementControl";
            Load += new System.EventHandler(TrashBinManagementControl_Load);
            tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)m_pictureBox).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)m_enableTrashBinCheckBox.Properties).EndInit();
            ResumeLayout(false);
        }
    }
}
