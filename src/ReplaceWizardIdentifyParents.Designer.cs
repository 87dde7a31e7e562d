namespace Connectivity.Explorer.Document
{
    partial class ReplaceWizardIdentifyParents
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Connectivity.Explorer.Framework.Utils.TreeListViewWithoutImages m_relatedFilesTreeList;
        private System.Windows.Forms.Label m_welcomeLabel;
        private System.Windows.Forms.Label m_instructionsLabel;
        private System.Windows.Forms.Label m_parentRepairLabel;
        private System.Windows.Forms.Label m_nextLabel;
        private System.Windows.Forms.ToolTip m_enGridToolTip;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceWizardIdentifyParents));
            this.m_welcomeLabel = new System.Windows.Forms.Label();
            this.m_instructionsLabel = new System.Windows.Forms.Label();
            this.m_parentRepairLabel = new System.Windows.Forms.Label();
            this.m_relatedFilesTreeList = new Connectivity.Explorer.Framework.Utils.TreeListViewWithoutImages();
            this.m_nextLabel = new System.Windows.Forms.Label();
            this.m_enGridToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_relatedFilesTreeList)).BeginInit();
            this.SuspendLayout();
            // 
            // m_welcomeLabel
            // 
            resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
            this.m_welcomeLabel.Name = "m_welcomeLabel";
            // 
            // m_instructionsLabel
            // 
            resources.ApplyResources(this.m_instructionsLabel, "m_instructionsLabel");
            this.m_instructionsLabel.Name = "m_instructionsLabel";
            // 
            // m_parentRepairLabel
            // 
            resources.ApplyResources(this.m_parentRepairLabel, "m_parentRepairLabel");
            this.m_parentRepairLabel.Name = "m_parentRepairLabel";
            // 
            // m_relatedFilesTreeList
            // 
            resources.ApplyResources(this.m_relatedFilesTreeList, "m_relatedFilesTreeList");
            this.m_relatedFilesTreeList.Name = "m_relatedFilesTreeList";
            this.m_relatedFilesTreeList.OptionsBehavior.ResizeNodes = false;
            this.m_relatedFilesTreeList.OptionsBehavior.ShowToolTips = false;
            this.m_relatedFilesTreeList.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            // 
            // m_nextLabel
            // 
            resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
            this.m_nextLabel.Name = "m_nextLabel";
            // 
            // ReplaceWizardIdentifyParents
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_nextLabel);
            this.Controls.Add(this.m_relatedFilesTreeList);
            this.Controls.Add(this.m_parentRepairLabel);
            this.Controls.Add(this.m_instructionsLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "ReplaceWizardIdentifyParents";
            this.Load += new System.EventHandler(this.ReplaceWizardIdentifyParents_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_relatedFilesTreeList)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
