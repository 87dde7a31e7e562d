namespace Connectivity.Explorer.Document
{
    partial class EntityEffectiveSecurityControl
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
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityEffectiveSecurityControl));
            this.m_securityModeLabel = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_securityModeComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_userEffectiveControl = new UserAndGroupControl();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_securityModeComboBox.Properties)).BeginInit();
            this.SuspendLayout();
            //
            // m_securityModeLabel
            //
            resources.ApplyResources(this.m_securityModeLabel, "m_securityModeLabel");
            this.m_securityModeLabel.Name = "m_securityModeLabel";
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.m_securityModeLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_securityModeComboBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_userEffectiveControl, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // m_securityModeComboBox
            //
            this.m_securityModeComboBox.AllowDrop = true;
            resources.ApplyResources(this.m_securityModeComboBox, "m_securityModeComboBox");
            this.m_securityModeComboBox.Name = "m_securityModeComboBox";
            this.m_securityModeComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_securityModeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            //
            // m_userEffectiveControl
            //
            resources.ApplyResources(this.m_userEffectiveControl, "m_userEffectiveControl");
            this.m_userEffectiveControl.Name = "m_userEffectiveControl";
            this.m_userEffectiveControl.SusspendEmptyString = false;
            //
            // EntityEffectiveSecurityControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "EntityEffectiveSecurityControl";
            this.VisibleChanged += new System.EventHandler(OnVisibleChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_securityModeComboBox.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private DevExpress.XtraEditors.LabelControl m_securityModeLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.ComboBoxEdit m_securityModeComboBox;
        private UserAndGroupControl m_userEffectiveControl;
    }
}
