namespace Connectivity.Explorer.Document
{
    partial class AccessControlList
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraGrid.GridControl m_gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit m_allowCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit m_denyCheckEdit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccessControlList));
            this.m_gridControl = new DevExpress.XtraGrid.GridControl();
            this.m_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_allowCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.m_denyCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_allowCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_denyCheckEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // m_gridControl
            // 
            resources.ApplyResources(this.m_gridControl, "m_gridControl");
            this.m_gridControl.MainView = this.m_gridView;
            this.m_gridControl.Name = "m_gridControl";
            this.m_gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_allowCheckEdit,
            this.m_denyCheckEdit});
            this.m_gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gridView});
            // 
            // m_gridView
            // 
            this.m_gridView.GridControl = this.m_gridControl;
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_gridView.OptionsCustomization.AllowFilter = false;
            this.m_gridView.OptionsCustomization.AllowGroup = false;
            this.m_gridView.OptionsCustomization.AllowSort = false;
            this.m_gridView.OptionsMenu.EnableColumnMenu = false;
            this.m_gridView.OptionsMenu.EnableFooterMenu = false;
            this.m_gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_gridView.OptionsNavigation.UseTabKey = false;
            this.m_gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.m_gridView.OptionsView.ShowGroupPanel = false;
            this.m_gridView.OptionsView.ShowIndicator = false;
            // 
            // m_allowCheckEdit
            // 
            this.m_allowCheckEdit.Name = "m_allowCheckEdit";
            // 
            // m_denyCheckEdit
            // 
            this.m_denyCheckEdit.Name = "m_denyCheckEdit";
            // 
            // AccessControlList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_gridControl);
            this.Name = "AccessControlList";
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_allowCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_denyCheckEdit)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
