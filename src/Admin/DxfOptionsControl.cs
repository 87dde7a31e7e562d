/*
 * Provides an admin panel for DXF creation: a check box bound to the enable option held by
 * DxfAdministrationCache, a button that opens DxfOptionsForm and one that opens
 * DxfAttachmentsDialog. The check box is filled from the cache when the control loads, and each
 * later toggle writes the new value back through the cache, flipping the box back if the write
 * throws. DxfOptionsForm gets a callback that lets the user pick a single .ini file in the vault
 * and returns its vault path. Errors from the dialogs and the write are shown with
 * Library.ShowError.
 */
using System;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;
using System.Collections.Generic;

namespace Connectivity.Explorer.Document.Admin
{
    public class DxfOptionsControl : UserControl, IAdminInitializer
    {
        #region Winform designer generated code

        /// <summary>
        /// Sets the DXF icon once InitializeComponent has created pictureBox2, and leaves reading
        /// the cached option to the Load event.
        /// </summary>
        public DxfOptionsControl()
        {
            InitializeComponent();

            pictureBox2.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.FileDxf);

            this.Load += DxfOptionsControl_Load;
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DxfOptionsControl));
            this.m_publishOptionsButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_publishOptionsLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_defineButton = new DevExpress.XtraEditors.SimpleButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
            this.m_enableCreateDXFCheckBox = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enableCreateDXFCheckBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_publishOptionsButton
            // 
            resources.ApplyResources(this.m_publishOptionsButton, "m_publishOptionsButton");
            this.m_publishOptionsButton.Name = "m_publishOptionsButton";
            this.m_publishOptionsButton.Click += new System.EventHandler(this.m_publishOptionsButton_Click);
            // 
            // m_publishOptionsLabel
            // 
            resources.ApplyResources(this.m_publishOptionsLabel, "m_publishOptionsLabel");
            this.m_publishOptionsLabel.Name = "m_publishOptionsLabel";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_defineButton
            // 
            resources.ApplyResources(this.m_defineButton, "m_defineButton");
            this.m_defineButton.Name = "m_defineButton";
            this.m_defineButton.Click += new System.EventHandler(this.m_attachmentOptionsButton_Click);
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // m_headerLabelControl
            // 
            resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
            this.m_headerLabelControl.DrawLineOnly = false;
            this.m_headerLabelControl.Name = "m_headerLabelControl";
            this.m_headerLabelControl.TabStop = false;
            // 
            // m_enableCreateDXFCheckBox
            // 
            resources.ApplyResources(this.m_enableCreateDXFCheckBox, "m_enableCreateDXFCheckBox");
            this.m_enableCreateDXFCheckBox.Name = "m_enableCreateDXFCheckBox";
            this.m_enableCreateDXFCheckBox.Properties.AutoWidth = true;
            this.m_enableCreateDXFCheckBox.Properties.Caption = resources.GetString("m_enableCreateDXFCheckBox.Properties.Caption");
            this.m_enableCreateDXFCheckBox.CheckedChanged += new System.EventHandler(this.m_enableCreateDXFCheckBox_CheckedChanged);
            // 
            // DxfOptionsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_enableCreateDXFCheckBox);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.m_defineButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_publishOptionsButton);
            this.Controls.Add(this.m_publishOptionsLabel);
            this.Controls.Add(this.m_headerLabelControl);
            resources.ApplyResources(this, "$this");
            this.Name = "DxfOptionsControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enableCreateDXFCheckBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Common.HeaderLabelControl m_headerLabelControl;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton m_publishOptionsButton;
        private System.Windows.Forms.Label m_publishOptionsLabel;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Opens the attachments dialog; InitializeComponent wires its Click to
        /// m_attachmentOptionsButton_Click.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton m_defineButton;
        private System.Windows.Forms.PictureBox pictureBox2;
        private DevExpress.XtraEditors.CheckEdit m_enableCreateDXFCheckBox;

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

        #region IAdminInitializer Members

        /// <summary>
        /// Assigning Checked here raises CheckedChanged when the value changes; the handler writes
        /// to the cache only if IsCreateEnabled(false) then differs from the box.
        /// </summary>
        private void DxfOptionsControl_Load(object sender, EventArgs e)
        {
            m_enableCreateDXFCheckBox.Checked = DxfAdministrationCache.Instance.IsCreateEnabled(true);
        }

        /// <summary>
        /// Accepts every rights type; rightsType does not change the panel.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// The wait cursor covers building the form and its whole modal session, and any exception
        /// from either is shown rather than propagated.
        /// </summary>
        private void m_publishOptionsButton_Click(object sender, EventArgs e)
        {
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                try
                {
                    using (DxfOptionsForm optionsUI = new DxfOptionsForm())
                    {
                        // Subscribed before ShowDialog so the form can ask for a vault path while
                        // it is open; the form is disposed when the using block ends.
                        optionsUI.OpenSelectVaultPath += DxfOptionsForm_OpenSelectVaultPath;
                        optionsUI.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the chosen file's vault path, or null when the user cancels or nothing is
        /// selected. The path joins the first parent folder's FullName and the file name with '/',
        /// so file x.ini in folder A/B gives A/B/x.ini.
        /// </summary>
        private string DxfOptionsForm_OpenSelectVaultPath()
        {

            // The pattern accepts names ending in .ini, such as config.ini but not config.ini.bak.
            List<Filter> filterList = new List<Filter>() { new Filter(Resource.SelectConfigIniFile, ".*(\\.ini)$", ".ini") };

            SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings
            {
                Title = Resource.browseForConfFile,
                FilterList = filterList,
                CurrentFolder = RequestWrapper.GetRootFolderRequestWrapper(),
                DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm,
                Multiselect = false,
                PersistenceKey = "ConfigIniForm"
            };

            SelectVaultEntityWrapper envelope = new SelectVaultEntityWrapper();

            SelectVaultEntityWrapper.Results results = envelope.SelectVaultFiles(settings);
            if (!results.Cancelled)
            {
                FileVersion[] selectedFiles = results.GetSelectedFilesAsFileVersionArray();
                // Multiselect is off, so only the first selected file is used.
                if (selectedFiles.Length != 0)
                {
                    FileVersion fileVersion = selectedFiles[0];
                    File fileH = fileVersion.File;

                    Folder ffh = fileH.ParentFolders(ConnectionManager.Instance.Connection)[0];
                    string path = ffh.FullName + "/" + fileH.Name;
                    return path;
                }
            }
            return null;

        }

        private void m_attachmentOptionsButton_Click(object sender, EventArgs e)
        {
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                try
                {
                    using (DxfAttachmentsDialog dialog = new DxfAttachmentsDialog())
                        dialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Returns early when the box already matches the cache, which also keeps the re-entrant
        /// call caused by the revert below from writing again while the cache still holds the old
        /// value.
        /// </summary>
        private void m_enableCreateDXFCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (DxfAdministrationCache.Instance.IsCreateEnabled(false) == m_enableCreateDXFCheckBox.Checked)
                return;

            try
            {
                DxfAdministrationCache.Instance.UpdateCreateEnabledOption(m_enableCreateDXFCheckBox.Checked);
            }
            catch (Exception ex)
            {
                // Reverting raises CheckedChanged again, then the error is shown with
                // Library.ShowError.
                m_enableCreateDXFCheckBox.Checked = !m_enableCreateDXFCheckBox.Checked; // just to keep the existing value
                Library.ShowError(ex);
            }
        }
        #endregion
    }
}
