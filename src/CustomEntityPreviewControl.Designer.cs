using Connectivity.Common;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	partial class CustomEntityPreviewControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomEntityPreviewControl));
			this.m_tabControl = new DevExpress.XtraTab.XtraTabControl();
			this.SuspendLayout();
			// 
			// m_tabControl
			// 
			resources.ApplyResources(this.m_tabControl, "m_tabControl");
			this.m_tabControl.Name = "m_tabControl";
			this.m_tabControl.SelectedTabPageIndex = 0;
			// 
			// CustomEntityPreviewControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_tabControl);
			this.Name = "CustomEntityPreviewControl";
			this.ResumeLayout(false);
        }

		#endregion

		private DevExpress.XtraTab.XtraTabControl m_tabControl;

	}
}
