/*
 * Working folder panel of the admin tool: a header, folder icon, label and a define button that
 * opens the working folder dialog modally. The wait cursor is restored when the dialog closes or
 * fails, and any exception is shown to the user instead of propagating. Initialize always returns
 * true, so this panel never blocks its tab from initializing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Common.Utils;

namespace Connectivity.Explorer.Document.Admin
{
    public class WorkingFolderControl : UserControl, IAdminInitializer
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label3;
        private SimpleButton m_defineButton;
        private Connectivity.Common.HeaderLabelControl m_headerLabelControl;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public WorkingFolderControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set unconditionally, with no design-mode check.
            pictureBox1.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.Folder);
        }

        #region Interface IAdminInitializer implementation
        /// <summary>
        /// Always returns true, whatever the rights type.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing is true. The base class always
            // runs.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkingFolderControl));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_defineButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_defineButton
            // 
            resources.ApplyResources(this.m_defineButton, "m_defineButton");
            this.m_defineButton.Name = "m_defineButton";
            this.m_defineButton.Click += new System.EventHandler(this.m_defineButton_Click);
            // 
            // m_headerLabelControl
            // 
            resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
            this.m_headerLabelControl.DrawLineOnly = false;
            this.m_headerLabelControl.Name = "m_headerLabelControl";
            this.m_headerLabelControl.TabStop = false;
            // 
            // WorkingFolderControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_headerLabelControl);
            this.Controls.Add(this.m_defineButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this, "$this");
            this.Name = "WorkingFolderControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        /// <summary>
        /// Builds and disposes the dialog inside the wait cursor block. Any failure while creating
        /// or showing it goes to ShowError instead of propagating.
        /// </summary>
        private void m_defineButton_Click(object sender, System.EventArgs e)
        {
            using (new CurrentCursorChanger(System.Windows.Forms.Cursors.WaitCursor))
            {
                try
                {
                    using (WorkingFolderDialog workingFolderDialog = new WorkingFolderDialog())
                        workingFolderDialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
                }
            }
        }
    }
}
