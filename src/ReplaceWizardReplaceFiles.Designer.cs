using Connectivity.Explorer.Framework;
namespace Connectivity.Explorer.Document
{
    partial class ReplaceWizardReplaceFiles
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceWizardReplaceFiles));
            this.m_welcomeLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_explainLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_gridHeaderLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_nextLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_enGridControl = new DevExpress.XtraGrid.GridControl();
            this.tool = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.m_enGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tool)).BeginInit();
            this.SuspendLayout();
            // 
            // m_welcomeLabel
            // 
            resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
            this.m_welcomeLabel.Name = "m_welcomeLabel";
            // 
            // m_explainLabel
            // 
            resources.ApplyResources(this.m_explainLabel, "m_explainLabel");
            this.m_explainLabel.Name = "m_explainLabel";
            // 
            // m_gridHeaderLabel
            // 
            resources.ApplyResources(this.m_gridHeaderLabel, "m_gridHeaderLabel");
            this.m_gridHeaderLabel.Name = "m_gridHeaderLabel";
            // 
            // m_nextLabel
            // 
            resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
            this.m_nextLabel.Name = "m_nextLabel";
            // 
            // m_enGridControl
            // 
            resources.ApplyResources(this.m_enGridControl, "m_enGridControl");
            this.m_enGridControl.MainView = this.tool;
            this.m_enGridControl.Name = "m_enGridControl";
            this.m_enGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.tool});
            // 
            // tool
            // 
            this.tool.GridControl = this.m_enGridControl;
            this.tool.Name = "tool";
            this.tool.OptionsCustomization.AllowColumnMoving = true;
            this.tool.OptionsCustomization.AllowFilter = true;
            this.tool.OptionsCustomization.AllowGroup = true;
            this.tool.OptionsView.ShowGroupPanel = false;
            this.tool.OptionsView.ShowIndicator = false;
            this.tool.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            // 
            // ReplaceWizardReplaceFiles
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_enGridControl);
            this.Controls.Add(this.m_nextLabel);
            this.Controls.Add(this.m_gridHeaderLabel);
            this.Controls.Add(this.m_explainLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "ReplaceWizardReplaceFiles";
            this.Load += new System.EventHandler(this.ReplaceWizardReplaceFiles_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_enGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tool)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion



        private DevExpress.XtraEditors.LabelControl m_welcomeLabel;
        private DevExpress.XtraEditors.LabelControl m_explainLabel;       
        private DevExpress.XtraEditors.LabelControl m_gridHeaderLabel;
        private DevExpress.XtraEditors.LabelControl m_nextLabel;
        private DevExpress.XtraGrid.Views.Grid.GridView tool;
        private DevExpress.XtraGrid.GridControl m_enGridControl;
    }
}
