/*
 * Visualization publish options panel: a header, icon, label and a button that opens the publish
 * options form modally under a wait cursor. Exceptions from the form are shown to the user, not
 * propagated. Initialize always returns true.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Connectivity.Explorer.Admin;
using Connectivity.Common.Utils;

namespace Connectivity.Explorer.Document.Admin
{
	public class VisualizationPublishOptionsControl : UserControl, IAdminInitializer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Connectivity.Common.HeaderLabelControl m_headerLabelControl;
		private DevExpress.XtraEditors.SimpleButton m_publishOptionsButton;
		private System.Windows.Forms.Label m_publishOptionsLabel;
		private System.Windows.Forms.PictureBox m_pictureBox;

		public VisualizationPublishOptionsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            m_pictureBox.Image = DocImages.GetImage(DocImages.ImageIds32.Settings);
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
		/// The wait cursor is restored when the using block ends, even if showing the form throws.
		/// </summary>
		private void m_publishOptionsButton_Click(object sender, EventArgs e)
		{
			using (new CurrentCursorChanger(System.Windows.Forms.Cursors.WaitCursor))
			{
				try
				{
					using (PublishOptionsForm publishOptions = new PublishOptionsForm())
						publishOptions.ShowDialog();
				}
				catch (Exception ex)
				{
					// Shows the error to the user, so the exception does not leave the click
					// handler.
					Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
				}
			}
		}

		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualizationPublishOptionsControl));
			this.m_publishOptionsButton = new DevExpress.XtraEditors.SimpleButton();
			this.m_publishOptionsLabel = new System.Windows.Forms.Label();
			this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
			this.m_pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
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
			// VisualizationPublishOptionsControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.m_pictureBox);
			this.Controls.Add(this.m_publishOptionsButton);
			this.Controls.Add(this.m_publishOptionsLabel);
			this.Controls.Add(this.m_headerLabelControl);
			resources.ApplyResources(this, "$this");
			this.Name = "VisualizationPublishOptionsControl";
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
