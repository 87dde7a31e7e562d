using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.Admin
{
	/// <summary>
	/// This user control appears in the administration page for file settings.
	/// This user control displays information about file naming scheme and 
	/// allows the user to launch the Naming Scheme Manager.
	/// </summary>
	public class FileNamingControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label m_label;
		private System.Windows.Forms.Button m_defineButton;
		private Connectivity.Common.HeaderLabelControl m_headerLabelControl;
		private System.Windows.Forms.PictureBox m_pictureBox;
		private System.ComponentModel.Container components = null;

		#region Public Methods
		public FileNamingControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Protected Methods
		protected override void Dispose( bool disposing )
		{
			// components is only non-null when the designer adds non-visual components, hence the
			// null check.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
		#region Private Methods
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNamingControl));
			this.m_label = new System.Windows.Forms.Label();
			this.m_defineButton = new System.Windows.Forms.Button();
			this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
			this.m_pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// m_label
			// 
			resources.ApplyResources(this.m_label, "m_label");
			this.m_label.Name = "m_label";
			// 
			// m_defineButton
			// 
			resources.ApplyResources(this.m_defineButton, "m_defineButton");
			this.m_defineButton.BackColor = System.Drawing.SystemColors.Control;
			this.m_defineButton.Name = "m_defineButton";
			this.m_defineButton.UseVisualStyleBackColor = false;
			this.m_defineButton.Click += new System.EventHandler(this.m_defineButton_Click);
			// 
			// m_headerLabelControl
			// 
			resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
			this.m_headerLabelControl.Name = "m_headerLabelControl";
			this.m_headerLabelControl.TabStop = false;
			// 
			// m_pictureBox
			// 
			resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
			this.m_pictureBox.Name = "m_pictureBox";
			this.m_pictureBox.TabStop = false;
			// 
			// FileNamingControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.m_pictureBox);
			this.Controls.Add(this.m_headerLabelControl);
			this.Controls.Add(this.m_defineButton);
			this.Controls.Add(this.m_label);
			this.Name = "FileNamingControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Event handler for the "Define..." button on click event.
		/// Launches the Naming Scheme Manager.
		/// </summary>
		private void m_defineButton_Click(object sender, System.EventArgs e)
		{
			// Any failure while creating the controller or showing the dialog is shown in a
			// message box, so it never escapes the click handler.
			try
			{
				// A new controller and dialog are built on every click; nothing is kept between
				// launches.
				FileNamingController ctrl = new FileNamingController();
				FileNamingSchemeDialog schemeDialog = new FileNamingSchemeDialog(ctrl);
				schemeDialog.ShowDialog();
			}
			catch(Exception ex)
			{
				Connectivity.Common.CommonMessageBox.Show(ex);
			}
		}
		
		#endregion
		#endregion
	}
}
