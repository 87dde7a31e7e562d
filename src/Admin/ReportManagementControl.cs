/*
 * Admin page for report settings with a header, a label, an image and one button that opens the
 * ColorAssignmentDialog modally. Initialize needs no setup, ignores rightsType and reports
 * success.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Admin;
using DevExpress.XtraEditors;
using Autodesk.Connectivity.Extensibility.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document.Admin
{
	public class ReportManagementControl : UserControl, IAdminInitializer
	{
		private IContainer components;
		private HeaderLabelControl m_headerLabelControl;
		private SimpleButton m_commandsButton;
		private Label m_managementLabel;
		private PictureBox m_pictureBox;

		#region Construction

		public ReportManagementControl()
		{
			InitializeComponent();
			m_pictureBox.Image = DocImages.GetImage(DocImages.ImageIds32.Report);
        }

        #endregion Construction

        #region IAdminInitializer Members

        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            // No further initialization
            return true;
        }

        #endregion IAdminInitializer Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Event Handlers

        /// <summary>
        /// The form is shown modally and disposed by the using block once it closes, and nothing
        /// from it is read back here.
        /// </summary>
        private void m_commandsButton_Click(object sender, EventArgs e)
        {
            using (var form = new ColorAssignmentDialog())
            {
                form.ShowDialog();
            }
		}

		#endregion Event Handlers

		/// <summary>
		/// Layout is suspended before the child controls are configured and resumed at the end, so
		/// the sizes and positions applied from resources are laid out once.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportManagementControl));
			m_commandsButton = new SimpleButton();
			m_managementLabel = new Label();
			m_pictureBox = new PictureBox();
			m_headerLabelControl = new HeaderLabelControl();
			((ISupportInitialize)m_pictureBox).BeginInit();
			SuspendLayout();
			// 
			// m_commandsButton
			// 
			resources.ApplyResources(m_commandsButton, "m_commandsButton");
			m_commandsButton.Name = "m_commandsButton";
			m_commandsButton.Click += m_commandsButton_Click;
			// 
			// m_managementLabel
			// 
			resources.ApplyResources(m_managementLabel, "m_managementLabel");
			m_managementLabel.Name = "m_managementLabel";
			// 
			// m_pictureBox
			// 
			resources.ApplyResources(m_pictureBox, "m_pictureBox");
			m_pictureBox.Name = "m_pictureBox";
			m_pictureBox.TabStop = false;
			// 
			// m_headerLabelControl
			// 
			resources.ApplyResources(m_headerLabelControl, "m_headerLabelControl");
			m_headerLabelControl.DrawLineOnly = false;
			m_headerLabelControl.Name = "m_headerLabelControl";
			m_headerLabelControl.TabStop = false;
			// 
			// ReportManagementControl
			// 
			AutoScaleMode = AutoScaleMode.Inherit;
			Controls.Add(m_commandsButton);
			Controls.Add(m_managementLabel);
			Controls.Add(m_pictureBox);
			Controls.Add(m_headerLabelControl);
			resources.ApplyResources(this, "$this");
			Name = "ReportManagementControl";
			((ISupportInitialize)m_pictureBox).EndInit();
			ResumeLayout(false);
		}
	}
}
