/*
 * Shows a dialog listing the child file versions of one file version that are behind the latest
 * checked-in version or flagged as needing an update, each with a reason text. The constructor
 * builds the controls, connects a shared image list to the grid and the cloaked-objects message
 * bar, then fills the grid through LoadData. Each row is a GridViewData bound to the grid, and the
 * icon column is painted by hand from the same image list. The go-to-folder button opens a folders
 * dialog for the focused row's file version.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Connectivity.Explorer.Framework.Util;
using ImageInfoList = Connectivity.Request.Foundation.Currency.ImageInfoList;

namespace Connectivity.Explorer.Document
{
    public class NeedsUpdateReasonForm : ExplorerDialog
    {
        /// <summary>
        /// Shared by the grid view and the custom draw handler, so an index from GetImageIndex
        /// resolves to the same image in GetImageByIndex.
        /// </summary>
        ImageInfoList m_imageInfoList = new ImageInfoList(false);

        #region Class Data

        /// <summary>
        /// Row object for the grid. Columns bind to its properties by the names set in their
        /// FieldName.
        /// </summary>
        public class GridViewData
        {
            private FileVersion m_fileVersion;
            private string m_restriction;

            public GridViewData(FileVersion fileVersion, string restriction)
            {
                m_fileVersion = fileVersion;
                m_restriction = restriction;
            }

            public Request.Foundation.Currency.ImageInfo ImageInfo
            {
                get
                {
                    // Builds a new explorer object on every read rather than caching the image.
                    return new FileVersionExplorerObject(m_fileVersion).GetImage();
                }
            }

            public string FileName
            {
                get
                {
                    return m_fileVersion.Name;
                }
            }

            public string Restriction
            {
                get
                {
                    return m_restriction;
                }
            }

            public FileVersion FileVersion
            {
                get
                {
                    return m_fileVersion;
                }
            }
        }

        #endregion // Class Data

        #region Class Methods

        /// <summary>
        /// Creates the dialog that lists why the given file version needs updating.
        /// </summary>
        public NeedsUpdateReasonForm(FileVersion fv)
        {
            InitializeComponent();

            // Load the file icons
            this.m_gridView.Images = m_imageInfoList;

            // The icon column gets the entity-revision icon's index in the shared list.
            m_iconColumn.ImageIndex = m_imageInfoList.GetImageIndex(FrameworkImages.ImageIds16.EntityRevisionRel);

            // State that cloaked objects are involved
            PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.SecurityInfoWarning);
            PopupMessageBarControl.Message = Resource.permissionsCloakedObjectsShort;
            // Clicking the bar opens the full permissions explanation.
            PopupMessageBarControl.Click += PopupMessageBarControl_Click;

            // Load the data.
            LoadData(fv);
        }

        /// <summary>
        /// Load all the file information.
        /// </summary>
        private void LoadData(FileVersion fv)
        {
            // Used directly as the grid's DataSource, and holds only GridViewData items.
            ArrayList rows = new ArrayList();

            // First collect all the children of the current fileversion
            List<FileVersion.Dependency> childrenOfFileVersion = RequestWrapper.GetChildDependenciesRequestWrapper(fv, false, false, File.Attributes.None, false);

            // Cloaked children get no row. Only this flag records that they exist.
            bool anyCloakedFiles = false;
            // For Each child file version... add it's details to the list.
            foreach (FileVersion.Dependency fvc in childrenOfFileVersion)
            {
                // Branch order matters. A cloaked child is skipped even when it is outdated, and
                // an outdated child gets the latest-version text whether or not it also needs
                // updating. For example, version 3 of 5 with NeedsUpdating gets
                // LatestVersionRestriction, version 5 of 5 with NeedsUpdating gets
                // NeedsUpdatingRestriction, and version 5 of 5 without it gets no row.
                if (fvc.Child.File.Cloaked)
                {
                    anyCloakedFiles = true;
                }
                else if ((fvc.Child.VersionNumber < fvc.Child.File.MaxCheckedInVersionNumber)
                && fvc.Child.File.NeedsUpdating)
                {
                    // Add a row to the datasource
                    rows.Add(new GridViewData(fvc.Child, Resource.LatestVersionRestriction));
                }
                else if (fvc.Child.VersionNumber < fvc.Child.File.MaxCheckedInVersionNumber)
                {
                    // Add a row to the datasource
                    rows.Add(new GridViewData(fvc.Child, Resource.LatestVersionRestriction));
                }
                else if (fvc.Child.File.NeedsUpdating)
                {
                    // Add a row to the datasource
                    rows.Add(new GridViewData(fvc.Child, Resource.NeedsUpdatingRestriction));
                }
            }

            // The message bar appears only when at least one child was cloaked.
            if (anyCloakedFiles)
            {
                PopupMessageBarControl.Show();
            }
            // With no cloaked child and no rows, the parent itself is listed as overridden. After
            // this step, rows can be empty only when cloaked children exist, and only then is the
            // go-to-folder button disabled.
            if (!anyCloakedFiles && rows.Count == 0)
            {
                // We shouldn't be here unless either a child needs updating to the maxcheckedin
                // or a child needs updating.
                rows.Add(new GridViewData(fv, Resource.fileStatusOverridden));
            }

            // There are no children files that are not up to date
            // so disable the button that goes to these "folders".
            if (rows.Count == 0)
                m_goToFolderBtn.Enabled = false;

            // Bind the grid to our data
            this.m_gridControl.DataSource = rows;
        }

        #endregion

        #region Code generated by Windows Forms Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The go-to-folder button is the accept button with result OK, so the dialog closes with
        /// OK after its Click handler unless the handler resets DialogResult. The close button
        /// cancels.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NeedsUpdateReasonForm));
            this.m_goToFolderBtn = new System.Windows.Forms.Button();
            this.m_closeBtn = new System.Windows.Forms.Button();
            this.m_gridControl = new DevExpress.XtraGrid.GridControl();
            this.m_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_iconColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_fileNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_restrictionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.m_goToFolderBtn, "m_goToFolderBtn");
            this.m_goToFolderBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_goToFolderBtn.Name = "m_goToFolderBtn";
            this.m_goToFolderBtn.Click += new System.EventHandler(this.m_goToFolderBtn_Click);
            resources.ApplyResources(this.m_closeBtn, "m_closeBtn");
            this.m_closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_closeBtn.Name = "m_closeBtn";
            // 
            // m_gridControl
            // 
            resources.ApplyResources(this.m_gridControl, "m_gridControl");
            this.m_gridControl.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_gridControl.EmbeddedNavigator.Anchor")));
            this.m_gridControl.EmbeddedNavigator.Enabled = ((bool)(resources.GetObject("m_gridControl.EmbeddedNavigator.Enabled")));
            this.m_gridControl.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_gridControl.EmbeddedNavigator.ImeMode")));
            this.m_gridControl.MainView = this.m_gridView;
            this.m_gridControl.Name = "m_gridControl";
            this.m_gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gridView});
            // 
            // m_gridView
            // 
            this.m_gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_iconColumn,
            this.m_fileNameColumn,
            this.m_restrictionColumn});
            this.m_gridView.GridControl = this.m_gridControl;
            this.m_gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            resources.ApplyResources(this.m_gridView, "m_gridView");
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.m_gridView.OptionsBehavior.Editable = false;
            this.m_gridView.OptionsCustomization.AllowFilter = false;
            this.m_gridView.OptionsCustomization.AllowGroup = false;
            this.m_gridView.OptionsMenu.EnableColumnMenu = false;
            this.m_gridView.OptionsMenu.EnableFooterMenu = false;
            this.m_gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_gridView.OptionsNavigation.UseTabKey = false;
            this.m_gridView.OptionsView.ShowGroupPanel = false;
            this.m_gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.m_gridView_CustomDrawCell);
            // 
            // m_iconColumn
            // 
            this.m_iconColumn.FieldName = "ImageIndex";
            this.m_iconColumn.Name = "m_iconColumn";
            this.m_iconColumn.OptionsColumn.AllowEdit = false;
            this.m_iconColumn.OptionsColumn.AllowFocus = false;
            this.m_iconColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
            this.m_iconColumn.OptionsColumn.AllowMove = false;
            this.m_iconColumn.OptionsColumn.AllowSize = false;
            this.m_iconColumn.OptionsColumn.FixedWidth = true;
            this.m_iconColumn.OptionsColumn.ReadOnly = true;
            this.m_iconColumn.OptionsColumn.ShowInCustomizationForm = false;
            this.m_iconColumn.OptionsFilter.AllowFilter = false;
            resources.ApplyResources(this.m_iconColumn, "m_iconColumn");
            // 
            // m_fileNameColumn
            // 
            resources.ApplyResources(this.m_fileNameColumn, "m_fileNameColumn");
            this.m_fileNameColumn.FieldName = "FileName";
            this.m_fileNameColumn.Name = "m_fileNameColumn";
            this.m_fileNameColumn.OptionsColumn.AllowMove = false;
            // 
            // m_restrictionColumn
            // 
            resources.ApplyResources(this.m_restrictionColumn, "m_restrictionColumn");
            this.m_restrictionColumn.FieldName = "Restriction";
            this.m_restrictionColumn.Name = "m_restrictionColumn";
            this.m_restrictionColumn.OptionsColumn.AllowMove = false;
            // 
            // NeedsUpdateReasonForm
            // 
            this.AcceptButton = this.m_goToFolderBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_closeBtn;
            this.Controls.Add(this.m_gridControl);
            this.Controls.Add(this.m_closeBtn);
            this.Controls.Add(this.m_goToFolderBtn);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "NeedsUpdateReasonForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraGrid.GridControl m_gridControl;
        private DevExpress.XtraGrid.Columns.GridColumn m_iconColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_fileNameColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_restrictionColumn;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        private System.Windows.Forms.Button m_goToFolderBtn;
        private System.Windows.Forms.Button m_closeBtn;
        private System.ComponentModel.Container components;
        #endregion // Code generated by Windows Forms Designer

        /// <summary>
        /// Centres the image in the cell. For a 40x20 cell at (10,5) and a 16x16 image, x = 10 +
        /// (40-16)/2 = 22 and y = 5 + (20-16)/2 = 7. Setting Handled stops the grid's default
        /// painting.
        /// </summary>
        private void m_gridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Catch the Drawing of the Icons...
            if (e.Column == m_iconColumn)
            {
                try
                {
                    Image img = (Image)this.m_imageInfoList.GetImageByIndex((int)e.CellValue);
                    int x = e.Bounds.X + (e.Bounds.Width - img.Width) / 2;
                    int y = e.Bounds.Y + (e.Bounds.Height - img.Height) / 2;
                    e.Graphics.DrawImage(img, x, y, img.Width, img.Height);
                    e.Handled = true;
                }
                catch (Exception) { }
            }
        }

        private void m_goToFolderBtn_Click(object sender, EventArgs e)
        {
            // Returns null when no row is focused, for example on an empty grid. Nothing opens
            // then, and the button's OK result still closes this dialog.
            var selectedobj = this.m_gridView.GetRow(this.m_gridView.FocusedRowHandle) as GridViewData;

            if (selectedobj != null)
            {
                using (ShowFoldersDialog dlg = new ShowFoldersDialog(selectedobj.FileVersion))
                {
                    DialogResult dr = dlg.ShowDialog();
                    // Cancelling the folders dialog resets the result to None so this dialog stays
                    // open. Any other result lets it close with OK.
                    if (dr == DialogResult.Cancel)
                        this.DialogResult = DialogResult.None;
                }
            }
        }


        private void PopupMessageBarControl_Click(object sender, EventArgs e)
        {
            // Inform user of why files may not be shown.
            Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.permissionsCloakedObjects, Resource.inadequatePermissionsTitle);
        }
    }
}
