/*
 * Provides an admin panel for STEP creation, built like the DXF panel: a check box bound to the
 * enable option in StepAdministrationCache, a button opening StepOptionsForm and one opening
 * StepAttachmentsDialog. The check box is filled from the cache on Load, and each toggle writes
 * the value back, flipping the box back if the write throws. Exceptions from the dialogs and the
 * write are shown with Library.ShowError.
 */
using System;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.Admin
{

    public class StepOptionsControl : UserControl, IAdminInitializer
    {
        #region Winform designer generated code - StepOptionsControl

        /// <summary>
        /// Sets the STEP icon once InitializeComponent has created pictureBox2, and reads the
        /// cached option only when the control loads.
        /// </summary>
        public StepOptionsControl()
        {
            InitializeComponent();

            pictureBox2.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.FileStepWithArrow);

            this.Load += StepOptionsControl_Load;
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepOptionsControl));
            this.m_publishOptionsButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_publishOptionsLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_defineButton = new DevExpress.XtraEditors.SimpleButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
            this.m_enableCreateSTEPCheckBox = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enableCreateSTEPCheckBox.Properties)).BeginInit();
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
            // m_enableCreateSTEPCheckBox
            // 
            resources.ApplyResources(this.m_enableCreateSTEPCheckBox, "m_enableCreateSTEPCheckBox");
            this.m_enableCreateSTEPCheckBox.Name = "m_enableCreateSTEPCheckBox";
            this.m_enableCreateSTEPCheckBox.Properties.AutoWidth = true;
            this.m_enableCreateSTEPCheckBox.Properties.Caption = resources.GetString("m_enableCreateSTEPCheckBox.Properties.Caption");
            this.m_enableCreateSTEPCheckBox.CheckedChanged += new System.EventHandler(this.m_enableCreateSTEPCheckBox_CheckedChanged);
            // 
            // StepOptionsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_enableCreateSTEPCheckBox);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.m_defineButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_publishOptionsButton);
            this.Controls.Add(this.m_publishOptionsLabel);
            this.Controls.Add(this.m_headerLabelControl);
            resources.ApplyResources(this, "$this");
            this.Name = "StepOptionsControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_enableCreateSTEPCheckBox.Properties)).EndInit();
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
        /// Opens the attachments dialog through m_attachmentOptionsButton_Click, as wired in
        /// InitializeComponent.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton m_defineButton;
        private System.Windows.Forms.PictureBox pictureBox2;
        private DevExpress.XtraEditors.CheckEdit m_enableCreateSTEPCheckBox;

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
        #endregion
        #region IAdminInitializer Members

        /// <summary>
        /// Assigning Checked raises CheckedChanged when the value changes; the handler writes to
        /// the cache only if IsCreateEnabled(false) then differs from the box.
        /// </summary>
        private void StepOptionsControl_Load(object sender, EventArgs e)
        {
            m_enableCreateSTEPCheckBox.Checked = StepAdministrationCache.Instance.IsCreateEnabled(true);
        }

        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// No vault path callback is attached here, unlike the DXF options form; the wait cursor
        /// spans the whole modal session.
        /// </summary>
        private void m_publishOptionsButton_Click(object sender, EventArgs e)
        {
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                try
                {
                    using (StepOptionsForm optionsUI = new StepOptionsForm())
                        optionsUI.ShowDialog();
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                }
            }
        }

        private void m_attachmentOptionsButton_Click(object sender, EventArgs e)
        {
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                try
                {
                    using (StepAttachmentsDialog dialog = new StepAttachmentsDialog())
                        dialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// The guard skips writes when the box already matches the cache, so the re-entrant call
        /// from the revert does not write again while the cache keeps the old value.
        /// </summary>
        private void m_enableCreateSTEPCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (StepAdministrationCache.Instance.IsCreateEnabled(false) == m_enableCreateSTEPCheckBox.Checked)
                return;

            try
            {
                StepAdministrationCache.Instance.UpdateCreateEnabledOption(m_enableCreateSTEPCheckBox.Checked);
            }
            catch (Exception ex)
            {
                // Flipping back raises CheckedChanged again before the error is reported.
                m_enableCreateSTEPCheckBox.Checked = !m_enableCreateSTEPCheckBox.Checked; // just to keep the existing value
                // As in the button handlers, the error is reported through Library.ShowError.
                Library.ShowError(ex);
            }
        }
        #endregion
    }
}
