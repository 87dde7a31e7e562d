/*
 * Visualization management panel with a header, icon, label and a button that opens the commands
 * dialog modally. Its Initialize always succeeds, so it never stops the visualization tab from
 * initializing.
 */
using System;
using System.Windows.Forms;

using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.Admin
{
    public class VisualizationManagementControl : UserControl, IAdminInitializer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Connectivity.Common.HeaderLabelControl m_headerLabelControl;
        private System.Windows.Forms.PictureBox m_pictureBox;
        private System.Windows.Forms.Label m_managementLabel;
        private DevExpress.XtraEditors.SimpleButton m_commandsButton;

        public VisualizationManagementControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set unconditionally, with no design-mode check.
            m_pictureBox.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.Settings);
        }

        #region Interface IAdminIntializer implementation

        /// <summary>
        /// Always returns true, whatever the rights type.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }

        #endregion Interface IAdminIntializer implementation

        #region Event Handling

        /// <summary>
        /// The dialog is disposed when it closes. No wait cursor or error handler wraps this call,
        /// so any exception goes to the caller.
        /// </summary>
        private void m_commandsButton_Click(object sender, System.EventArgs e)
        {
            using (CommandsDialog commandsDialog = new CommandsDialog())
                commandsDialog.ShowDialog();
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualizationManagementControl));
            this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            this.m_managementLabel = new System.Windows.Forms.Label();
            this.m_commandsButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.SuspendLayout();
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
            // m_managementLabel
            // 
            resources.ApplyResources(this.m_managementLabel, "m_managementLabel");
            this.m_managementLabel.Name = "m_managementLabel";
            // 
            // m_commandsButton
            // 
            resources.ApplyResources(this.m_commandsButton, "m_commandsButton");
            this.m_commandsButton.Name = "m_commandsButton";
            this.m_commandsButton.Click += new System.EventHandler(this.m_commandsButton_Click);
            // 
            // VisualizationManagementControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_commandsButton);
            this.Controls.Add(this.m_managementLabel);
            this.Controls.Add(this.m_pictureBox);
            this.Controls.Add(this.m_headerLabelControl);
            resources.ApplyResources(this, "$this");
            this.Name = "VisualizationManagementControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
	}
}
