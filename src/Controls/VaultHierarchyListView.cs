/*
 * Shows the file entries of the model provider as rows in a checkable grid. Directory entries are
 * skipped. Each row wraps its model item with an extension icon and a text color, and the owner's
 * node-attribute delegate may change that color. Ticking a cell, or using the right-click
 * Check/Uncheck menu on the selected rows, writes straight through to the model items and asks the
 * owner to recalculate its file totals. Custom draw handlers put icons in two column headers and
 * color each row's text.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Document.AddFilesForm;

namespace Connectivity.Explorer.Document.Controls
{
    public class VaultHierarchyListView : VaultActionBasePlugin
    {
        #region Attribute

        /// <summary>
        /// Owner control: it supplies the node-attribute delegate, hosts the context menu's bar
        /// manager, and recalculates totals after any check change.
        /// </summary>
        private VaultHierarchyViewControl m_owner;

        // Add Files Vault Item to manage the extra attributes
        private class AddFilesVaultItem
        {
            /// <summary>
            /// The property names match the grid columns' FieldName strings ("Name", "VirtualPath",
            /// "LocalPath", "Checked", "Image"), which is how each column finds its value; renaming
            /// one blanks its column.
            /// </summary>
            public string Name
            {
                get { return m_vhItem.Name; }
            }

            public string VirtualPath
            {
                get { return m_vhItem.VirtualPath; }
            }

            public string LocalPath
            {
                get { return m_vhItem.LocalPath; }
            }

            /// <summary>
            /// Reads and writes the wrapped model item, so a checkbox edit in the grid changes the
            /// model itself rather than a copy held by the row.
            /// </summary>
            public bool Checked
            {
                get { return m_vhItem.Checked; }
                set { m_vhItem.Checked = value; }
            }

            /// <summary>
            /// Image and ForeColor are fixed when the wrapper is built, so new colors or icons only
            /// appear after PopulateViewModel rebuilds the list.
            /// </summary>
            public Image Image { get; private set; }

            public System.Drawing.Color ForeColor { get; private set; }

            private AddFilesVaultHierarchyItem AddFileItem
            {
                get { return m_vhItem; }
            }

            private AddFilesVaultHierarchyItem m_vhItem;

            public AddFilesVaultItem(AddFilesVaultHierarchyItem vhItem, Image image, System.Drawing.Color foreColor)
            {
                m_vhItem = vhItem;
                this.Image = image;
                this.ForeColor = foreColor;
            }
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public VaultHierarchyListView(VaultHierarchyViewControl owner)
        {
            m_owner = owner;

            // Must run before InitializeContextMenu, which hooks MouseUp on m_gridView and would
            // find it unset otherwise.
            InitializeComponent();

            // Initialize the context menu
            InitializeContextMenu(owner);
        }

        #region Controller Methods

        /// <summary>
        /// Activates this tab.
        /// </summary>
        public override void ActivateView()
        {
            // Re-reads the properties of the rows already bound, so checks changed elsewhere on
            // the same model items show up without rebuilding the wrappers.
            m_gridView.RefreshData();

            base.ActivateView();
        }

        #endregion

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

        /// <summary>
        /// With no provider the grid keeps its previous data source; otherwise every call binds a
        /// freshly built list, recomputing icons and colors.
        /// </summary>
        protected override void PopulateViewModel()
        {
            if (ModelProvider == null)
                return;

            // Just assign the list to the grid
            m_gridControl.DataSource = RebuildListModel();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VaultHierarchyListView));
            this.m_gridControl = new DevExpress.XtraGrid.GridControl();
            this.m_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.checkedColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.fileNameColumnHeader = new DevExpress.XtraGrid.Columns.GridColumn();
            this.vaultFolderColumnHeader = new DevExpress.XtraGrid.Columns.GridColumn();
            this.workingFolderColumnHeader = new DevExpress.XtraGrid.Columns.GridColumn();
            this.imageColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_gridControl
            // 
            resources.ApplyResources(this.m_gridControl, "m_gridControl");
            this.m_gridControl.MainView = this.m_gridView;
            this.m_gridControl.Name = "m_gridControl";
            this.m_gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gridView});
            // 
            // m_gridView
            // 
            this.m_gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.checkedColumn,
            this.fileNameColumnHeader,
            this.vaultFolderColumnHeader,
            this.workingFolderColumnHeader,
            this.imageColumn});
            this.m_gridView.GridControl = this.m_gridControl;
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.m_gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.m_gridView.OptionsMenu.EnableColumnMenu = false;
            this.m_gridView.OptionsSelection.MultiSelect = true;
            this.m_gridView.OptionsView.ShowGroupPanel = false;
            this.m_gridView.OptionsView.ShowIndicator = false;
            this.m_gridView.CustomDrawColumnHeader += new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(m_gridView_CustomDrawColumnHeader);
            this.m_gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(m_gridView_CustomDrawCell);
            this.m_gridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(m_gridView_CellValueChanging);
            // 
            // checkedColumn
            // 
            this.checkedColumn.FieldName = "Checked";
            this.checkedColumn.Name = "checkedColumn";
            this.checkedColumn.OptionsColumn.AllowMove = false;
            this.checkedColumn.OptionsColumn.FixedWidth = true;
            this.checkedColumn.OptionsColumn.ShowCaption = false;
            resources.ApplyResources(this.checkedColumn, "checkedColumn");
            // 
            // fileNameColumnHeader
            // 
            resources.ApplyResources(this.fileNameColumnHeader, "fileNameColumnHeader");
            this.fileNameColumnHeader.FieldName = "Name";
            this.fileNameColumnHeader.Name = "fileNameColumnHeader";
            this.fileNameColumnHeader.OptionsColumn.AllowEdit = false;
            this.fileNameColumnHeader.OptionsColumn.AllowFocus = false;
            this.fileNameColumnHeader.OptionsColumn.AllowMove = false;
            this.fileNameColumnHeader.OptionsColumn.AllowShowHide = false;
            this.fileNameColumnHeader.OptionsColumn.ReadOnly = true;
            // 
            // vaultFolderColumnHeader
            // 
            resources.ApplyResources(this.vaultFolderColumnHeader, "vaultFolderColumnHeader");
            this.vaultFolderColumnHeader.FieldName = "VirtualPath";
            this.vaultFolderColumnHeader.Name = "vaultFolderColumnHeader";
            this.vaultFolderColumnHeader.OptionsColumn.AllowEdit = false;
            this.vaultFolderColumnHeader.OptionsColumn.AllowFocus = false;
            this.vaultFolderColumnHeader.OptionsColumn.AllowMove = false;
            this.vaultFolderColumnHeader.OptionsColumn.AllowShowHide = false;
            this.vaultFolderColumnHeader.OptionsColumn.ReadOnly = true;
            // 
            // workingFolderColumnHeader
            // 
            resources.ApplyResources(this.workingFolderColumnHeader, "workingFolderColumnHeader");
            this.workingFolderColumnHeader.FieldName = "LocalPath";
            this.workingFolderColumnHeader.Name = "workingFolderColumnHeader";
            this.workingFolderColumnHeader.OptionsColumn.AllowEdit = false;
            this.workingFolderColumnHeader.OptionsColumn.AllowFocus = false;
            this.workingFolderColumnHeader.OptionsColumn.AllowMove = false;
            this.workingFolderColumnHeader.OptionsColumn.AllowShowHide = false;
            this.workingFolderColumnHeader.OptionsColumn.ReadOnly = true;
            // 
            // imageColumn
            // 
            resources.ApplyResources(this.imageColumn, "imageColumn");
            this.imageColumn.FieldName = "Image";
            this.imageColumn.Name = "imageColumn";
            this.imageColumn.OptionsColumn.AllowEdit = false;
            this.imageColumn.OptionsColumn.AllowFocus = false;
            this.imageColumn.OptionsColumn.AllowMove = false;
            this.imageColumn.OptionsColumn.FixedWidth = true;
            this.imageColumn.OptionsColumn.ReadOnly = true;
            this.imageColumn.OptionsColumn.ShowCaption = false;
            // 
            // VaultHierarchyListView
            // 
            this.Controls.Add(this.m_gridControl);
            this.Name = "VaultHierarchyListView";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraGrid.GridControl m_gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        private DevExpress.XtraGrid.Columns.GridColumn fileNameColumnHeader;
        private DevExpress.XtraGrid.Columns.GridColumn vaultFolderColumnHeader;
        private DevExpress.XtraGrid.Columns.GridColumn workingFolderColumnHeader;
        private DevExpress.XtraGrid.Columns.GridColumn checkedColumn;
        private DevExpress.XtraGrid.Columns.GridColumn imageColumn;

        #endregion

        #region Context Menu

        private PopupMenu m_listViewPopupMenu;
        private BarAndDockingController m_controller;
        private BarManager m_barManager;

        private BarButtonItem m_gridCheckMenuItem;
        private BarButtonItem m_gridUncheckMenuItem;


        /// <summary>
        /// The bar manager is attached to the owner control (not this one), and the popup menu and
        /// both items are created on it, so they share its controller and theme.
        /// </summary>
        private void InitializeContextMenu(VaultHierarchyViewControl owner)
        {
            // Create a BarManager component and host it on the owner
            m_controller = new BarAndDockingController();
            m_barManager = new BarManager();
            m_barManager.Controller = m_controller;
            m_barManager.Form = owner;

            // Popup menu
            m_listViewPopupMenu = new PopupMenu(m_barManager);

            #region Menu "Check" Item

            // Item captions come from the resource table; both items act on the current
            // multi-selection, not just the clicked row.
            m_gridCheckMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Check);
            m_gridUncheckMenuItem = new BarButtonItem(m_barManager, Resource.FileRelationshipGrid_ContextMenu_Uncheck);

            m_listViewPopupMenu.AddItems(new BarItem[] { m_gridCheckMenuItem, m_gridUncheckMenuItem });

            #endregion

            // Add context menu event handlers
            m_gridCheckMenuItem.ItemClick += new ItemClickEventHandler(m_gridCheckMenuItem_Click);
            m_gridUncheckMenuItem.ItemClick += new ItemClickEventHandler(m_gridUncheckMenuItem_Click);

            // Add mouse up event handler to the grid so that we can determine when/where
            // the context menu should show.
            m_gridView.MouseUp +=new MouseEventHandler(OnGridViewMouseUp);

            // theme the bar controller for custom ui theme
            WinFormsTheme.Instance.ApplyThemeToLookAndFeel(m_controller);
        }

        private void m_gridCheckMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            CheckGridSelectedRows(true);
        }

        private void m_gridUncheckMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            CheckGridSelectedRows(false);
        }

        /// <summary>
        /// Sets Checked on every selected row, e.g. selecting three rows and choosing Check makes
        /// all three true. BeginDataUpdate/EndDataUpdate batch the edits into one grid refresh. The
        /// finally block ends the update and recalculates totals once even if a row cast throws
        /// partway, leaving earlier rows changed.
        /// </summary>
        private void CheckGridSelectedRows(bool checkState)
        {
            // Returns row handles, possibly several since MultiSelect is on; each handle maps back
            // to a wrapper through GetRow.
            int[] selectedRows = m_gridView.GetSelectedRows();
            if (selectedRows == null)
                return;

            m_gridView.BeginDataUpdate();

            try
            {
                // Set checked state for all selected rows
                foreach (int rowIndex in selectedRows)
                {
                    // Get the row
                    AddFilesVaultItem row = (AddFilesVaultItem)m_gridView.GetRow(rowIndex);

                    // Set checked state
                    row.Checked = checkState;
                }
            }
            finally
            {
                m_gridView.EndDataUpdate();

                // Recalculate totals
                m_owner.RecalculateFileTotals();
            }
        }

        #endregion

        #region List Util

        /// <summary>
        /// Builds one wrapper per non-directory item of ModelData, in model order; a null ModelData
        /// yields an empty list, so the grid shows no rows rather than failing.
        /// </summary>
        private List<AddFilesVaultItem> RebuildListModel()
        {
            // Convert the file list into a hierarchy list
            var listModel = new List<AddFilesVaultItem>();

            // Model may be null, some checks are the caller responsible for
            if (ModelProvider.ModelData != null)
            {
                foreach (AddFilesVaultHierarchyItem item in ModelProvider.ModelData)
                {
                    if (item.IsDirectory)
                        continue;

                    // FileInfo is used only to take the extension, lower-cased so "Part.IPT" and
                    // "part.ipt" both give ".ipt".
                    var fi = new System.IO.FileInfo(item.Name);
                    var ii = new Connectivity.Request.Foundation.Currency.ImageInfo(fi.Extension.ToLower(), ExplorerApp.ImageManager.FindExtensionImage("stock16x16", item.Name));
                    // Default text color is the theme's window text color, used unless the
                    // delegate below changes it.
                    var na = new VaultHierarchyViewControl.NodeAttributes { foreColor = ThemeState.WindowTextColor };

                    // Check if there's an active node delegate
                    if (m_owner.NodeAttributeDelegate != null)
                    {
                        // The row takes whatever foreColor na holds after this call returns, so
                        // the delegate decides per item how the row is colored.
                        this.m_owner.NodeAttributeDelegate(this, item, na);
                    }

                    AddFilesVaultItem adItem = new AddFilesVaultItem(item, ii.Image, na.foreColor);

                    // Add it to the list
                    listModel.Add(adItem);
                }
            }

            return listModel;
        }

        /// <summary>
        /// Only a right mouse-up over a data cell opens the menu; clicks on headers or empty space
        /// do nothing.
        /// </summary>
        private void OnGridViewMouseUp(object sender, MouseEventArgs e)
        {
            // If this was a right-mouse-up and it was in one of the cells, display the
            // context menu
            if (e.Button == MouseButtons.Right)
            {
                // Get the hit-test info
                GridHitInfo ghi = m_gridView.CalcHitInfo(e.X, e.Y);
                // Focuses the clicked row, refreshes the items' enabled state, then shows the
                // popup at the click point converted from grid to screen coordinates.
                if (ghi.InRowCell)
                {
                    // Select focus on the grid row that was clicked on
                    m_gridView.FocusedRowHandle = ghi.RowHandle;

                    // Update the context menu before we display it
                    UpdateContextMenu();

                    // Display the popup menu
                    m_listViewPopupMenu.ShowPopup(m_barManager, m_gridControl.PointToScreen(new Point(e.X, e.Y)));
                }
            }
        }

        /// <summary>
        /// Check is enabled only if some selected row is unchecked, and Uncheck only if some is
        /// checked. With no selection both stay disabled.
        /// </summary>
        private void UpdateContextMenu()
        {
            int[] selectedRows = m_gridView.GetSelectedRows();

            // If there are no rows selected already, disable the context menu items
            // there is nothing they will do.
            m_gridCheckMenuItem.Enabled = false;
            m_gridUncheckMenuItem.Enabled = false;

            if (selectedRows.Length > 0)
            {
                bool upChecked = false;
                bool downChecked = false;

                // Find out if we have any checked/unchecked files
                foreach (int rowIndex in selectedRows)
                {
                    // Get the row
                    AddFilesVaultItem row = (AddFilesVaultItem)m_gridView.GetRow(rowIndex);
                    if (row.Checked)
                        upChecked = true;
                    else
                        downChecked = true;

                    // Once both kinds have been seen the answer cannot change, so scanning stops;
                    // e.g. for selected rows [checked, unchecked, …] it stops after the second.
                    if (upChecked && downChecked)
                        break;
                }

                // Enable them if there are any selected
                m_gridCheckMenuItem.Enabled = downChecked;
                m_gridUncheckMenuItem.Enabled = upChecked;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// The Checked and Image columns hide their captions, so an icon is drawn in their headers
        /// instead; other columns get no image and are left to default drawing.
        /// </summary>
        private void m_gridView_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            if (e.Column == null)
                return;

            try
            {
                Image img = null;

                switch (e.Column.FieldName)
                {
                    case "Checked":
                        img = FrameworkImages.GetImage(FrameworkImages.ImageIds16.FILE_ENTER_16);
                        break;
                    case "Image":
                        img = FrameworkImages.GetImage(FrameworkImages.ImageIds16.FILE_QUOTE_16);
                        break;
                }

                if (img != null)
                {
                    // If we are going to custom draw the column headers, then we should fill them to avoid
                    // a bit of an ugly appearance.

                    // Fill the custom draw area
                    e.Painter.DrawObject(e.Info);

                    FrameworkUtils.DrawCenteredImage(e.Graphics, e.Bounds, img, false);

                    // Marks the header as drawn so the grid does not paint its default header over
                    // the icon.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
                // On any drawing error the header is still marked handled, leaving whatever was
                // painted so far instead of falling back to default drawing.
                e.Handled = true;
            }
        }

        private void m_gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Retrieve the row object
            AddFilesVaultItem row = m_gridView.GetRow(e.RowHandle) as AddFilesVaultItem;
            // Each row's text uses the color chosen when its wrapper was built.
            if (row != null)
            {
                // Apply the row's fore color
                e.Appearance.ForeColor = row.ForeColor;
            }
        }

        /// <summary>
        /// Only the checkbox column allows editing, so the value always belongs to checkedColumn.
        /// It is written at once, before the edit commits, so the totals follow each click. Nothing
        /// happens while the control is hidden.
        /// </summary>
        private void m_gridView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            if (Visible)
            {
                // Apply the new value to the checked column
                m_gridView.SetRowCellValue(e.RowHandle, checkedColumn, e.Value);

                // Recalculate totals
                m_owner.RecalculateFileTotals();
            }
        }

        #endregion
    }
}
