using System.Windows.Forms;

using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
	public partial class CustomEntityGeneralTabControl : TabPageControl, ICustomEntityProperty
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomEntityGeneralTabControl));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_typeNameLabel = new System.Windows.Forms.Label();
            this.headerLabelControl1 = new Connectivity.Common.HeaderLabelControl();
            this.label2 = new System.Windows.Forms.Label();
            this.m_lifecycleStateLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_nameLabel
            // 
            resources.ApplyResources(this.m_nameLabel, "m_nameLabel");
            this.m_nameLabel.Name = "m_nameLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_typeNameLabel
            // 
            resources.ApplyResources(this.m_typeNameLabel, "m_typeNameLabel");
            this.m_typeNameLabel.Name = "m_typeNameLabel";
            // 
            // headerLabelControl1
            // 
            resources.ApplyResources(this.headerLabelControl1, "headerLabelControl1");
            this.headerLabelControl1.Name = "headerLabelControl1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_lifecycleStateLabel
            // 
            resources.ApplyResources(this.m_lifecycleStateLabel, "m_lifecycleStateLabel");
            this.m_lifecycleStateLabel.Name = "m_lifecycleStateLabel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_lifecycleStateLabel, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_typeNameLabel, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // CustomEntityGeneralTabControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.headerLabelControl1);
            this.Controls.Add(this.m_nameLabel);
            this.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this, "$this");
            this.Name = "CustomEntityGeneralTabControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label m_nameLabel;
        private HeaderLabelControl headerLabelControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label m_typeNameLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label m_lifecycleStateLabel;
        private TableLayoutPanel tableLayoutPanel1;
    }
}
