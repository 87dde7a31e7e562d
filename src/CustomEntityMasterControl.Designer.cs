namespace Connectivity.Explorer.Document
{
    partial class CustomEntityMasterControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_titleBar = new Connectivity.Explorer.Framework.TitleBar();
            this.m_messageBar = new Connectivity.Common.PopupMessageBarThemed();
            this.m_gridPagerControl = new Connectivity.Explorer.Framework.GridPagerControl();
            this.m_customEntityMasterGrid = new DevExpress.XtraGrid.GridControl();
            this.m_customEntityMasterGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_customEntityMasterGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_customEntityMasterGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleBar
            // 
            this.m_titleBar.Active = false;
            this.m_titleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_titleBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.m_titleBar.ImageFunc = null;
            this.m_titleBar.Location = new System.Drawing.Point(0, 0);
            this.m_titleBar.Margin = new System.Windows.Forms.Padding(0);
            this.m_titleBar.Name = "m_titleBar";
            this.m_titleBar.Size = new System.Drawing.Size(720, 33);
            this.m_titleBar.TabIndex = 4;
            this.m_titleBar.Title = "";
            this.m_titleBar.ToolTip = Resource.checkInRestrictionWarning;
            // 
            // m_messageBar
            // 
            this.m_messageBar.AllowCloseButton = true;
            this.m_messageBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_messageBar.Image = null;
            this.m_messageBar.Location = new System.Drawing.Point(0, 33);
            this.m_messageBar.Message = "message goes here...";
            this.m_messageBar.Name = "m_messageBar";
            this.m_messageBar.ResizeParent = true;
            this.m_messageBar.Size = new System.Drawing.Size(720, 20);
            this.m_messageBar.TabIndex = 8;
            this.m_messageBar.ToolTip = null;
            this.m_messageBar.Visible = false;
            // 
            // m_gridPagerControl
            // 
            this.m_gridPagerControl.BackColor = System.Drawing.SystemColors.Info;
            this.m_gridPagerControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_gridPagerControl.Location = new System.Drawing.Point(0, 383);
            this.m_gridPagerControl.Name = "m_gridPagerControl";
            this.m_gridPagerControl.Size = new System.Drawing.Size(720, 27);
            this.m_gridPagerControl.TabIndex = 9;
            this.m_gridPagerControl.Visible = false;
            // 
            // m_customEntityMasterGrid
            // 
            this.m_customEntityMasterGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_customEntityMasterGrid.Location = new System.Drawing.Point(0, 53);
            this.m_customEntityMasterGrid.MainView = this.m_customEntityMasterGridView;
            this.m_customEntityMasterGrid.Name = "m_customEntityMasterGrid";
            this.m_customEntityMasterGrid.Size = new System.Drawing.Size(720, 330);
            this.m_customEntityMasterGrid.TabIndex = 10;
            this.m_customEntityMasterGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_customEntityMasterGridView});
            // 
            // m_customEntityMasterGridView
            // 
            this.m_customEntityMasterGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.m_customEntityMasterGridView.GridControl = this.m_customEntityMasterGrid;
            this.m_customEntityMasterGridView.GroupFormat = "{0}: {1} {2}";
            this.m_customEntityMasterGridView.Name = "m_customEntityMasterGridView";
            this.m_customEntityMasterGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_customEntityMasterGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_customEntityMasterGridView.OptionsSelection.MultiSelect = true;
            this.m_customEntityMasterGridView.OptionsView.ShowGroupPanel = false;
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.m_ImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // CustomEntityMasterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_customEntityMasterGrid);
            this.Controls.Add(this.m_gridPagerControl);
            this.Controls.Add(this.m_messageBar);
            this.Controls.Add(this.m_titleBar);
            this.Name = "UserDefinedObjectMasterControl";
            this.Size = new System.Drawing.Size(720, 410);
            ((System.ComponentModel.ISupportInitialize)(this.m_customEntityMasterGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_customEntityMasterGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Connectivity.Explorer.Framework.TitleBar m_titleBar;
        private Connectivity.Common.PopupMessageBarThemed m_messageBar;
        private Connectivity.Explorer.Framework.GridPagerControl m_gridPagerControl;
        private DevExpress.XtraGrid.GridControl m_customEntityMasterGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView m_customEntityMasterGridView;
        private System.Windows.Forms.ImageList m_ImageList;
    }
}
