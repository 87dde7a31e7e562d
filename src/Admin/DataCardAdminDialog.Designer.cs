namespace Connectivity.Explorer.Document.Admin
{
    partial class DataCardAdminDialog
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataCardAdminDialog));
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_propertiesLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_resetButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_MoveUpButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_RemoveButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_MoveDownButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_addButton = new DevExpress.XtraEditors.SimpleButton();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.m_propertiesListBox = new DevExpress.XtraEditors.ListBoxControl();
            this.m_dataCardPropertiesTabControl = new DevExpress.XtraTab.XtraTabControl();
            this.m_dataCardPropertiesPage = new DevExpress.XtraTab.XtraTabPage();
            this.m_tabPropertiesListBox = new DevExpress.XtraEditors.ListBoxControl();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_propertiesListBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataCardPropertiesTabControl)).BeginInit();
            this.m_dataCardPropertiesTabControl.SuspendLayout();
            this.m_dataCardPropertiesPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_tabPropertiesListBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.Name = "m_cancelButton";
            // 
            // m_okButton
            // 
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Click += new System.EventHandler(this.m_OkButton_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.m_propertiesLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_dataCardPropertiesTabControl, 2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.m_helpProviderDialog.SetShowHelp(this.tableLayoutPanel1, ((bool)(resources.GetObject("tableLayoutPanel1.ShowHelp"))));
            // 
            // m_propertiesLabel
            // 
            resources.ApplyResources(this.m_propertiesLabel, "m_propertiesLabel");
            this.m_propertiesLabel.Name = "m_propertiesLabel";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.m_resetButton, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.m_MoveUpButton, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.m_RemoveButton, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.m_MoveDownButton, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.m_addButton, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.m_helpProviderDialog.SetShowHelp(this.tableLayoutPanel2, ((bool)(resources.GetObject("tableLayoutPanel2.ShowHelp"))));
            // 
            // m_resetButton
            // 
            resources.ApplyResources(this.m_resetButton, "m_resetButton");
            this.m_resetButton.Name = "m_resetButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_resetButton, ((bool)(resources.GetObject("m_resetButton.ShowHelp"))));
            this.m_resetButton.Click += new System.EventHandler(this.m_resetButton_Click);
            // 
            // m_MoveUpButton
            // 
            resources.ApplyResources(this.m_MoveUpButton, "m_MoveUpButton");
            this.m_MoveUpButton.Name = "m_MoveUpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_MoveUpButton, ((bool)(resources.GetObject("m_MoveUpButton.ShowHelp"))));
            this.m_MoveUpButton.Click += new System.EventHandler(this.m_MoveUpButton_Click);
            // 
            // m_RemoveButton
            // 
            resources.ApplyResources(this.m_RemoveButton, "m_RemoveButton");
            this.m_RemoveButton.Name = "m_RemoveButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_RemoveButton, ((bool)(resources.GetObject("m_RemoveButton.ShowHelp"))));
            this.m_RemoveButton.Click += new System.EventHandler(this.m_RemoveButton_Click);
            // 
            // m_MoveDownButton
            // 
            resources.ApplyResources(this.m_MoveDownButton, "m_MoveDownButton");
            this.m_MoveDownButton.Name = "m_MoveDownButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_MoveDownButton, ((bool)(resources.GetObject("m_MoveDownButton.ShowHelp"))));
            this.m_MoveDownButton.Click += new System.EventHandler(this.m_MoveDownButton_Click);
            // 
            // m_addButton
            // 
            resources.ApplyResources(this.m_addButton, "m_addButton");
            this.m_addButton.Name = "m_addButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_addButton, ((bool)(resources.GetObject("m_addButton.ShowHelp"))));
            this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.m_helpButton);
            this.flowLayoutPanel1.Controls.Add(this.m_cancelButton);
            this.flowLayoutPanel1.Controls.Add(this.m_okButton);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.m_helpProviderDialog.SetShowHelp(this.flowLayoutPanel1, ((bool)(resources.GetObject("flowLayoutPanel1.ShowHelp"))));
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpButton.Click += new System.EventHandler(this.m_HelpButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.MinimumSize = new System.Drawing.Size(259, 16);
            this.label2.Name = "label2";
            this.m_helpProviderDialog.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.m_propertiesListBox, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.m_helpProviderDialog.SetShowHelp(this.tableLayoutPanel3, ((bool)(resources.GetObject("tableLayoutPanel3.ShowHelp"))));
            // 
            // m_propertiesListBox
            // 
            resources.ApplyResources(this.m_propertiesListBox, "m_propertiesListBox");
            this.m_propertiesListBox.Name = "m_propertiesListBox";
            this.m_propertiesListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_helpProviderDialog.SetShowHelp(this.m_propertiesListBox, ((bool)(resources.GetObject("m_propertiesListBox.ShowHelp"))));
            this.m_propertiesListBox.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.m_propertiesListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_propertiesListBox_MouseDoubleClick);
            this.m_propertiesListBox.SelectedIndexChanged += new System.EventHandler(this.m_propertiesListBox_SelectedIndexChanged);
            // 
            // m_dataCardPropertiesTabControl
            // 
            this.m_dataCardPropertiesTabControl.AllowDrop = true;
            resources.ApplyResources(this.m_dataCardPropertiesTabControl, "m_dataCardPropertiesTabControl");
            this.m_dataCardPropertiesTabControl.Name = "m_dataCardPropertiesTabControl";
            this.m_dataCardPropertiesTabControl.SelectedTabPage = this.m_dataCardPropertiesPage;
            this.m_helpProviderDialog.SetShowHelp(this.m_dataCardPropertiesTabControl, ((bool)(resources.GetObject("m_dataCardPropertiesTabControl.ShowHelp"))));
            this.m_dataCardPropertiesTabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.m_dataCardPropertiesPage,
            this.xtraTabPage2});
            this.m_dataCardPropertiesTabControl.TabStop = false;
            this.m_dataCardPropertiesTabControl.DragOver += new System.Windows.Forms.DragEventHandler(this.m_dataCardPropertiesTabControl_DragOver);
            this.m_dataCardPropertiesTabControl.SelectedPageChanging += new DevExpress.XtraTab.TabPageChangingEventHandler(this.m_dataCardPropertiesTabControl_SelectedPageChanging);
            this.m_dataCardPropertiesTabControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_dataCardPropertiesTabControl_MouseMove);
            this.m_dataCardPropertiesTabControl.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_dataCardPropertiesTabControl_MouseDoubleClick);
            this.m_dataCardPropertiesTabControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_dataCardPropertiesTabControl_MouseDown);
            this.m_dataCardPropertiesTabControl.CloseButtonClick += new System.EventHandler(this.m_dataCardPropertiesTabControl_CloseButtonClick);
            // 
            // m_dataCardPropertiesPage
            // 
            this.m_dataCardPropertiesPage.AllowDrop = true;
            this.m_dataCardPropertiesPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_dataCardPropertiesPage.Controls.Add(this.m_tabPropertiesListBox);
            this.m_dataCardPropertiesPage.Name = "m_dataCardPropertiesPage";
            this.m_helpProviderDialog.SetShowHelp(this.m_dataCardPropertiesPage, ((bool)(resources.GetObject("m_dataCardPropertiesPage.ShowHelp"))));
            resources.ApplyResources(this.m_dataCardPropertiesPage, "m_dataCardPropertiesPage");
            // 
            // m_tabPropertiesListBox
            // 
            resources.ApplyResources(this.m_tabPropertiesListBox, "m_tabPropertiesListBox");
            this.m_tabPropertiesListBox.Name = "m_tabPropertiesListBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_tabPropertiesListBox, ((bool)(resources.GetObject("m_tabPropertiesListBox.ShowHelp"))));
            this.m_tabPropertiesListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_tabPropertiesListBox_MouseDoubleClick);
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.m_helpProviderDialog.SetShowHelp(this.xtraTabPage2, ((bool)(resources.GetObject("xtraTabPage2.ShowHelp"))));
            resources.ApplyResources(this.xtraTabPage2, "xtraTabPage2");
            // 
            // DataCardAdminDialog
            // 
            this.AcceptButton = this.m_okButton;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_DataCardAdmin.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "DataCardAdminDialog";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.DataCardAdminDialog_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataCardAdminDialog_FormClosing);
            this.Resize += new System.EventHandler(this.DataCardAdminDialog_Resize);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_propertiesListBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataCardPropertiesTabControl)).EndInit();
            this.m_dataCardPropertiesTabControl.ResumeLayout(false);
            this.m_dataCardPropertiesPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_tabPropertiesListBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton m_cancelButton;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label m_propertiesLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevExpress.XtraEditors.SimpleButton m_resetButton;
        private DevExpress.XtraEditors.SimpleButton m_MoveUpButton;
        private DevExpress.XtraEditors.SimpleButton m_RemoveButton;
        private DevExpress.XtraEditors.SimpleButton m_MoveDownButton;
        private DevExpress.XtraEditors.SimpleButton m_addButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevExpress.XtraEditors.ListBoxControl m_propertiesListBox;
        private DevExpress.XtraTab.XtraTabControl m_dataCardPropertiesTabControl;
        private DevExpress.XtraTab.XtraTabPage m_dataCardPropertiesPage;
        private DevExpress.XtraEditors.ListBoxControl m_tabPropertiesListBox;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
    }
}
