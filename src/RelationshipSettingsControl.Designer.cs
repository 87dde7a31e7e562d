namespace Connectivity.Explorer.Document
{
    partial class RelationshipSettingsControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelationshipSettingsControl));
            this.m_childrenGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_tableLayoutPanelChildren = new System.Windows.Forms.TableLayoutPanel();
            this.m_includeLibraryFilesCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_includeDependentsCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_includeAttachmentCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_relatDocGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_tableLayoutPanelOtherRelationships = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanelIncludeLinks = new System.Windows.Forms.TableLayoutPanel();
            this.m_entityClassCombo = new LinksEntityClassCombo();
            this.tooltipController = new DevExpress.Utils.ToolTipController(this.components);
            this.m_followLinksCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_includeRelatDocCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_tableLayoutPanelGroupBoxes = new System.Windows.Forms.TableLayoutPanel();
            this.m_parentGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_tableLayoutPanelParents = new System.Windows.Forms.TableLayoutPanel();
            this.m_direcParentRadioButton = new DevExpress.XtraEditors.CheckEdit();
            this.m_includeParentCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_allParentsRadioButton = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_childrenGroupBox)).BeginInit();
            this.m_childrenGroupBox.SuspendLayout();
            this.m_tableLayoutPanelChildren.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeLibraryFilesCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeDependentsCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeAttachmentCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_relatDocGroupBox)).BeginInit();
            this.m_relatDocGroupBox.SuspendLayout();
            this.m_tableLayoutPanelOtherRelationships.SuspendLayout();
            this.m_tableLayoutPanelIncludeLinks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_entityClassCombo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_followLinksCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeRelatDocCheckBox.Properties)).BeginInit();
            this.m_tableLayoutPanelGroupBoxes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_parentGroupBox)).BeginInit();
            this.m_parentGroupBox.SuspendLayout();
            this.m_tableLayoutPanelParents.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_direcParentRadioButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeParentCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_allParentsRadioButton.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_childrenGroupBox
            // 
            resources.ApplyResources(this.m_childrenGroupBox, "m_childrenGroupBox");
            this.m_childrenGroupBox.Controls.Add(this.m_tableLayoutPanelChildren);
            this.m_childrenGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Card;
            this.m_childrenGroupBox.Name = "m_childrenGroupBox";
            // 
            // m_tableLayoutPanelChildren
            // 
            resources.ApplyResources(this.m_tableLayoutPanelChildren, "m_tableLayoutPanelChildren");
            this.m_tableLayoutPanelChildren.Controls.Add(this.m_includeLibraryFilesCheckBox, 0, 2);
            this.m_tableLayoutPanelChildren.Controls.Add(this.m_includeDependentsCheckBox, 0, 0);
            this.m_tableLayoutPanelChildren.Controls.Add(this.m_includeAttachmentCheckBox, 0, 1);
            this.m_tableLayoutPanelChildren.Name = "m_tableLayoutPanelChildren";
            // 
            // m_includeLibraryFilesCheckBox
            // 
            resources.ApplyResources(this.m_includeLibraryFilesCheckBox, "m_includeLibraryFilesCheckBox");
            this.m_includeLibraryFilesCheckBox.Name = "m_includeLibraryFilesCheckBox";
            this.m_includeLibraryFilesCheckBox.Properties.AutoWidth = true;
            this.m_includeLibraryFilesCheckBox.Properties.Caption = resources.GetString("m_includeLibraryFilesCheckBox.Properties.Caption");
            // 
            // m_includeDependentsCheckBox
            // 
            resources.ApplyResources(this.m_includeDependentsCheckBox, "m_includeDependentsCheckBox");
            this.m_includeDependentsCheckBox.Name = "m_includeDependentsCheckBox";
            this.m_includeDependentsCheckBox.Properties.AutoWidth = true;
            this.m_includeDependentsCheckBox.Properties.Caption = resources.GetString("m_includeDependentsCheckBox.Properties.Caption");
            // 
            // m_includeAttachmentCheckBox
            // 
            resources.ApplyResources(this.m_includeAttachmentCheckBox, "m_includeAttachmentCheckBox");
            this.m_includeAttachmentCheckBox.Name = "m_includeAttachmentCheckBox";
            this.m_includeAttachmentCheckBox.Properties.AutoWidth = true;
            this.m_includeAttachmentCheckBox.Properties.Caption = resources.GetString("m_includeAttachmentCheckBox.Properties.Caption");
            // 
            // m_relatDocGroupBox
            // 
            resources.ApplyResources(this.m_relatDocGroupBox, "m_relatDocGroupBox");
            this.m_relatDocGroupBox.Controls.Add(this.m_tableLayoutPanelOtherRelationships);
            this.m_relatDocGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Card;
            this.m_relatDocGroupBox.Name = "m_relatDocGroupBox";
            // 
            // m_tableLayoutPanelOtherRelationships
            // 
            resources.ApplyResources(this.m_tableLayoutPanelOtherRelationships, "m_tableLayoutPanelOtherRelationships");
            this.m_tableLayoutPanelOtherRelationships.Controls.Add(this.m_tableLayoutPanelIncludeLinks, 0, 1);
            this.m_tableLayoutPanelOtherRelationships.Controls.Add(this.m_includeRelatDocCheckBox, 0, 0);
            this.m_tableLayoutPanelOtherRelationships.Name = "m_tableLayoutPanelOtherRelationships";
            // 
            // m_tableLayoutPanelIncludeLinks
            // 
            resources.ApplyResources(this.m_tableLayoutPanelIncludeLinks, "m_tableLayoutPanelIncludeLinks");
            this.m_tableLayoutPanelIncludeLinks.Controls.Add(this.m_entityClassCombo, 1, 0);
            this.m_tableLayoutPanelIncludeLinks.Controls.Add(this.m_followLinksCheckBox, 0, 0);
            this.m_tableLayoutPanelIncludeLinks.Name = "m_tableLayoutPanelIncludeLinks";
            // 
            // m_entityClassCombo
            // 
            resources.ApplyResources(this.m_entityClassCombo, "m_entityClassCombo");
            this.m_entityClassCombo.Name = "m_entityClassCombo";
            this.m_entityClassCombo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("m_entityClassCombo.Properties.Buttons")))),});
            this.m_entityClassCombo.ToolTipController = this.tooltipController;
            this.tooltipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.tooltipController_GetActiveObjectInfo);
            // 
            // m_followLinksCheckBox
            // 
            resources.ApplyResources(this.m_followLinksCheckBox, "m_followLinksCheckBox");
            this.m_followLinksCheckBox.Name = "m_followLinksCheckBox";
            this.m_followLinksCheckBox.Properties.AutoWidth = true;
            this.m_followLinksCheckBox.Properties.Caption = resources.GetString("m_followLinksCheckBox.Properties.Caption");
            this.m_followLinksCheckBox.CheckedChanged += new System.EventHandler(this.m_followLinksCheckBox_CheckedChanged);
            // 
            // m_includeRelatDocCheckBox
            // 
            resources.ApplyResources(this.m_includeRelatDocCheckBox, "m_includeRelatDocCheckBox");
            this.m_includeRelatDocCheckBox.Name = "m_includeRelatDocCheckBox";
            this.m_includeRelatDocCheckBox.Properties.AutoWidth = true;
            this.m_includeRelatDocCheckBox.Properties.Caption = resources.GetString("m_includeRelatDocCheckBox.Properties.Caption");
            // 
            // m_tableLayoutPanelGroupBoxes
            // 
            resources.ApplyResources(this.m_tableLayoutPanelGroupBoxes, "m_tableLayoutPanelGroupBoxes");
            this.m_tableLayoutPanelGroupBoxes.Controls.Add(this.m_childrenGroupBox, 0, 0);
            this.m_tableLayoutPanelGroupBoxes.Controls.Add(this.m_relatDocGroupBox, 0, 2);
            this.m_tableLayoutPanelGroupBoxes.Controls.Add(this.m_parentGroupBox, 0, 1);
            this.m_tableLayoutPanelGroupBoxes.Name = "m_tableLayoutPanelGroupBoxes";
            // 
            // m_parentGroupBox
            // 
            resources.ApplyResources(this.m_parentGroupBox, "m_parentGroupBox");
            this.m_parentGroupBox.Controls.Add(this.m_tableLayoutPanelParents);
            this.m_parentGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Card;
            this.m_parentGroupBox.Name = "m_parentGroupBox";
            // 
            // m_tableLayoutPanelParents
            // 
            resources.ApplyResources(this.m_tableLayoutPanelParents, "m_tableLayoutPanelParents");
            this.m_tableLayoutPanelParents.Controls.Add(this.m_direcParentRadioButton, 1, 2);
            this.m_tableLayoutPanelParents.Controls.Add(this.m_includeParentCheckBox, 0, 0);
            this.m_tableLayoutPanelParents.Controls.Add(this.m_allParentsRadioButton, 1, 1);
            this.m_tableLayoutPanelParents.Name = "m_tableLayoutPanelParents";
            // 
            // m_direcParentRadioButton
            // 
            resources.ApplyResources(this.m_direcParentRadioButton, "m_direcParentRadioButton");
            this.m_direcParentRadioButton.Name = "m_direcParentRadioButton";
            this.m_direcParentRadioButton.Properties.AutoWidth = true;
            this.m_direcParentRadioButton.Properties.Caption = resources.GetString("m_direcParentRadioButton.Properties.Caption");
            this.m_direcParentRadioButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_direcParentRadioButton.Properties.RadioGroupIndex = 1;
            // 
            // m_includeParentCheckBox
            // 
            resources.ApplyResources(this.m_includeParentCheckBox, "m_includeParentCheckBox");
            this.m_tableLayoutPanelParents.SetColumnSpan(this.m_includeParentCheckBox, 2);
            this.m_includeParentCheckBox.Name = "m_includeParentCheckBox";
            this.m_includeParentCheckBox.Properties.AutoWidth = true;
            this.m_includeParentCheckBox.Properties.Caption = resources.GetString("m_includeParentCheckBox.Properties.Caption");
            this.m_includeParentCheckBox.CheckedChanged += new System.EventHandler(this.m_includeParentCheckBox_CheckedChanged);
            // 
            // m_allParentsRadioButton
            // 
            resources.ApplyResources(this.m_allParentsRadioButton, "m_allParentsRadioButton");
            this.m_allParentsRadioButton.Name = "m_allParentsRadioButton";
            this.m_allParentsRadioButton.Properties.AutoWidth = true;
            this.m_allParentsRadioButton.Properties.Caption = resources.GetString("m_allParentsRadioButton.Properties.Caption");
            this.m_allParentsRadioButton.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.m_allParentsRadioButton.Properties.RadioGroupIndex = 1;
            this.m_allParentsRadioButton.TabStop = false;
            // 
            // RelationshipSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanelGroupBoxes);
            this.Name = "RelationshipSettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_childrenGroupBox)).EndInit();
            this.m_childrenGroupBox.ResumeLayout(false);
            this.m_childrenGroupBox.PerformLayout();
            this.m_tableLayoutPanelChildren.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_includeLibraryFilesCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeDependentsCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeAttachmentCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_relatDocGroupBox)).EndInit();
            this.m_relatDocGroupBox.ResumeLayout(false);
            this.m_relatDocGroupBox.PerformLayout();
            this.m_tableLayoutPanelOtherRelationships.ResumeLayout(false);
            this.m_tableLayoutPanelOtherRelationships.PerformLayout();
            this.m_tableLayoutPanelIncludeLinks.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_entityClassCombo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_followLinksCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeRelatDocCheckBox.Properties)).EndInit();
            this.m_tableLayoutPanelGroupBoxes.ResumeLayout(false);
            this.m_tableLayoutPanelGroupBoxes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_parentGroupBox)).EndInit();
            this.m_parentGroupBox.ResumeLayout(false);
            this.m_parentGroupBox.PerformLayout();
            this.m_tableLayoutPanelParents.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_direcParentRadioButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_includeParentCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_allParentsRadioButton.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl m_childrenGroupBox;
        private DevExpress.XtraEditors.CheckEdit m_includeAttachmentCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_includeDependentsCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_includeLibraryFilesCheckBox;
        private DevExpress.XtraEditors.GroupControl m_relatDocGroupBox;
        private DevExpress.XtraEditors.CheckEdit m_includeRelatDocCheckBox;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelGroupBoxes;
        private DevExpress.XtraEditors.GroupControl m_parentGroupBox;
        private DevExpress.XtraEditors.CheckEdit m_direcParentRadioButton;
        private DevExpress.XtraEditors.CheckEdit m_allParentsRadioButton;
        private DevExpress.XtraEditors.CheckEdit m_includeParentCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_followLinksCheckBox;
        private LinksEntityClassCombo m_entityClassCombo;
        private DevExpress.Utils.ToolTipController tooltipController;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelIncludeLinks;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelChildren;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelParents;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelOtherRelationships;
    }
}
