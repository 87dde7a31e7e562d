namespace Connectivity.Explorer.Document
{
    partial class ReplaceWizardSpecifyFiles
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceWizardSpecifyFiles));
            this.m_welcomeLabel = new System.Windows.Forms.Label();
            this.m_explainLabel = new System.Windows.Forms.Label();
            this.m_addFilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_removeFilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_filesGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_filesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_nextLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridView)).BeginInit();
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
            // m_addFilesButton
            // 
            resources.ApplyResources(this.m_addFilesButton, "m_addFilesButton");
            this.m_addFilesButton.Name = "m_addFilesButton";
            this.m_addFilesButton.Click += new System.EventHandler(this.m_addFilesButton_Click);
            // 
            // m_removeFilesButton
            // 
            resources.ApplyResources(this.m_removeFilesButton, "m_removeFilesButton");
            this.m_removeFilesButton.Name = "m_removeFilesButton";
            this.m_removeFilesButton.Click += new System.EventHandler(this.m_removeFilesButton_Click);
            // 
            // m_filesGridControl
            // 
            resources.ApplyResources(this.m_filesGridControl, "m_filesGridControl");
            this.m_filesGridControl.MainView = this.m_filesGridView;
            this.m_filesGridControl.Name = "m_filesGridControl";
            this.m_filesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_filesGridView});
            // 
            // m_filesGridView
            // 
            this.m_filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.m_filesGridView.GridControl = this.m_filesGridControl;
            this.m_filesGridView.Name = "m_filesGridView";
            this.m_filesGridView.OptionsBehavior.Editable = false;
            this.m_filesGridView.OptionsCustomization.AllowColumnMoving = true;
            this.m_filesGridView.OptionsNavigation.AutoMoveRowFocus = false;
            this.m_filesGridView.OptionsNavigation.UseTabKey = false;
            this.m_filesGridView.OptionsSelection.MultiSelect = true;
            this.m_filesGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            this.m_filesGridView.OptionsView.ShowIndicator = false;
            this.m_filesGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.m_filesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.m_filesGridView_SelectionChanged);
            // 
            // m_nextLabel
            // 
            resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
            this.m_nextLabel.Name = "m_nextLabel";
            // 
            // ReplaceWizardSpecifyFiles
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_nextLabel);
            this.Controls.Add(this.m_filesGridControl);
            this.Controls.Add(this.m_removeFilesButton);
            this.Controls.Add(this.m_addFilesButton);
            this.Controls.Add(this.m_explainLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "ReplaceWizardSpecifyFiles";
            this.Load += new System.EventHandler(this.ReplaceWizardSpecifyFiles_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraGrid.GridControl m_filesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_filesGridView;
        private System.Windows.Forms.Label m_welcomeLabel;
        private System.Windows.Forms.Label m_explainLabel;
        private System.Windows.Forms.Label m_nextLabel;
        private DevExpress.XtraEditors.SimpleButton m_addFilesButton;
        private DevExpress.XtraEditors.SimpleButton m_removeFilesButton;

    }
}
