namespace Connectivity.Explorer.Document.Controls
{
    partial class FileOpenBehaviorControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && (components != null) )
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FileOpenBehaviorControl ) );
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.comboBoxFileOpenBehavior = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelHandlerName = new DevExpress.XtraEditors.LabelControl();
            this.labelFileTypes = new DevExpress.XtraEditors.LabelControl();
            this.label1 = new DevExpress.XtraEditors.LabelControl();
            this.groupBox1 = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.groupBox1 ) ).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // tableLayoutPanel1
            resources.ApplyResources( this.tableLayoutPanel1, "tableLayoutPanel1" );
            this.tableLayoutPanel1.Controls.Add( this.comboBoxFileOpenBehavior, 1, 0 );
            this.tableLayoutPanel1.Controls.Add( this.labelHandlerName, 0, 0 );
            this.tableLayoutPanel1.Controls.Add( this.labelFileTypes, 1, 1 );
            this.tableLayoutPanel1.Controls.Add( this.label1, 0, 1 );
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";

            // comboBoxFileOpenBehavior
            resources.ApplyResources( this.comboBoxFileOpenBehavior, "comboBoxFileOpenBehavior" );
            this.comboBoxFileOpenBehavior.Name = "comboBoxFileOpenBehavior";
            this.comboBoxFileOpenBehavior.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxFileOpenBehavior.SelectedIndexChanged += new System.EventHandler( this.comboBoxFileOpenBehavior_SelectedIndexChanged );

            // labelHandlerName
            this.labelHandlerName.AutoEllipsis = true;
            resources.ApplyResources( this.labelHandlerName, "labelHandlerName" );
            this.labelHandlerName.Name = "labelHandlerName";

            // labelFileTypes
            this.labelFileTypes.AutoEllipsis = true;
            resources.ApplyResources( this.labelFileTypes, "labelFileTypes" );
            this.labelFileTypes.Name = "labelFileTypes";

            // label1
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";

            // groupBox1
            resources.ApplyResources( this.groupBox1, "groupBox1" );
            this.groupBox1.Controls.Add( this.tableLayoutPanel1 );
            this.groupBox1.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            this.groupBox1.Name = "groupBox1";

            // $this
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.groupBox1 );
            this.Name = "FileOpenBehaviorControl";
            this.tableLayoutPanel1.ResumeLayout( false );
            this.tableLayoutPanel1.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.groupBox1 ) ).EndInit();
            this.groupBox1.ResumeLayout( false );
            this.groupBox1.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxFileOpenBehavior;
        private DevExpress.XtraEditors.LabelControl labelHandlerName;
        private DevExpress.XtraEditors.LabelControl labelFileTypes;
        private DevExpress.XtraEditors.LabelControl label1;
        private DevExpress.XtraEditors.GroupControl groupBox1;
    }
}
