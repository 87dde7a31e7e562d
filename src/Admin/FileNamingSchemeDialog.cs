/*
 * Shows the file naming schemes supplied by an IFileNamingController in a two-column grid (a
 * default flag and a name) and lets the user add, edit, delete or mark a scheme as default.
 * Schemes are fetched into m_schemes, copied row by row into the DataTable m_dataSource, and that
 * table is bound to the grid, so a row index matches a list index right after each rebuild. Every
 * action calls the controller, reloads the list, rebuilds the table inside a grid data update, and
 * then calls setButtonState so the buttons match the focused row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document.Utilities;
using Connectivity.Explorer.Document.Admin;

namespace Connectivity.Explorer.Document.Admin 
{
    public class FileNamingSchemeDialog : ExplorerDialog
    {
        #region Fields (16) 

        private System.Windows.Forms.Label m_schemeLabel;
        private System.Windows.Forms.Button m_addButton;
        private System.Windows.Forms.Button m_closeButton;
        private System.Windows.Forms.Button m_defaultButton;
        private System.Windows.Forms.Button m_deleteButton;
        private System.Windows.Forms.Button m_editButton;
        private System.Windows.Forms.Button m_helpButton;
        private DevExpress.XtraGrid.GridControl m_fileNamingSchemeGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView m_fileNamingSchemeGridView;
        private System.Windows.Forms.ImageList m_iconImageList;
        /// <summary>
        /// Field names shared by the DataTable columns and the grid column lookups, so both must
        /// use these constants.
        /// </summary>
        private const string IsDefault_Column = "IsDefault";
        private const string SchemeName_Column = "SchemeName";
        private System.ComponentModel.IContainer components;
        private IFileNamingController m_controller;
        /// <summary>
        /// Schemes in controller order. UpdateDataSource writes one table row per entry in this
        /// same order.
        /// </summary>
        private ArrayList m_schemes;
        /// <summary>
        /// Holds the flag and name for each scheme. The same instance is cleared and refilled on
        /// every refresh rather than replaced.
        /// </summary>
        private DataTable m_dataSource;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Only for visual studio designer
        /// </summary>
        public FileNamingSchemeDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order matters: the icons and table columns must exist before Init binds the table
        /// and sizes the flag column.
        /// </summary>
        public FileNamingSchemeDialog(IFileNamingController controller)
        {
            InitializeComponent();
            m_controller = controller;
            // Index 0 (the check) marks the default scheme and index 1 marks the others.
            // CustomDrawCell picks the icon by this position.
            m_iconImageList.Images.Add(FrameworkImages.GetImage(FrameworkImages.ImageIds16.Check16));
            m_iconImageList.Images.Add(FrameworkImages.GetImage(FrameworkImages.ImageIds16.CheckInactive16));
            // Leaves a 4-pixel margin, so a 16-pixel icon gives 20-pixel rows.
            m_fileNamingSchemeGridView.RowHeight = m_iconImageList.ImageSize.Height + 4;
            m_dataSource = new DataTable();
            DataColumn colId = new DataColumn(IsDefault_Column, typeof(bool));
            m_dataSource.Columns.Add(colId);
            colId = new DataColumn(SchemeName_Column, typeof(string));
            m_dataSource.Columns.Add(colId);
            Init();
        }

        #endregion Constructors 

        #region Protected Methods (1) 

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) 
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Protected Methods 

        #region Methods (14) 

        // Private Methods (14) 

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNamingSchemeDialog));
            this.m_schemeLabel = new System.Windows.Forms.Label();
            this.m_deleteButton = new System.Windows.Forms.Button();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_fileNamingSchemeGrid = new DevExpress.XtraGrid.GridControl();
            this.m_fileNamingSchemeGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_iconImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_defaultButton = new System.Windows.Forms.Button();
            this.m_editButton = new System.Windows.Forms.Button();
            this.m_closeButton = new System.Windows.Forms.Button();
            this.m_addButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_fileNamingSchemeGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_fileNamingSchemeGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_schemeLabel
            // 
            resources.ApplyResources(this.m_schemeLabel, "m_schemeLabel");
            this.m_schemeLabel.Name = "m_schemeLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_schemeLabel, ((bool)(resources.GetObject("m_schemeLabel.ShowHelp"))));
            // 
            // m_deleteButton
            // 
            resources.ApplyResources(this.m_deleteButton, "m_deleteButton");
            this.m_deleteButton.Name = "m_deleteButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_deleteButton, ((bool)(resources.GetObject("m_deleteButton.ShowHelp"))));
            this.m_deleteButton.Click += new System.EventHandler(this.m_deleteButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpProviderDialog.SetHelpKeyword(this.m_helpButton, resources.GetString("m_helpButton.HelpKeyword"));
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_fileNamingSchemeGrid
            // 
            resources.ApplyResources(this.m_fileNamingSchemeGrid, "m_fileNamingSchemeGrid");
            this.m_fileNamingSchemeGrid.EmbeddedNavigator.Name = "";
            this.m_fileNamingSchemeGrid.MainView = this.m_fileNamingSchemeGridView;
            this.m_fileNamingSchemeGrid.Name = "m_fileNamingSchemeGrid";
            this.m_helpProviderDialog.SetShowHelp(this.m_fileNamingSchemeGrid, ((bool)(resources.GetObject("m_fileNamingSchemeGrid.ShowHelp"))));
            this.m_fileNamingSchemeGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_fileNamingSchemeGridView});
            this.m_fileNamingSchemeGrid.DoubleClick += new System.EventHandler(this.m_fileNamingSchemeGrid_DoubleClick);
            // 
            // m_fileNamingSchemeGridView
            // 
            this.m_fileNamingSchemeGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.m_fileNamingSchemeGridView.GridControl = this.m_fileNamingSchemeGrid;
            this.m_fileNamingSchemeGridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleIfExpanded;
            resources.ApplyResources(this.m_fileNamingSchemeGridView, "m_fileNamingSchemeGridView");
            this.m_fileNamingSchemeGridView.Name = "m_fileNamingSchemeGridView";
            this.m_fileNamingSchemeGridView.OptionsBehavior.Editable = false;
            this.m_fileNamingSchemeGridView.OptionsCustomization.AllowFilter = false;
            this.m_fileNamingSchemeGridView.OptionsCustomization.AllowGroup = false;
            this.m_fileNamingSchemeGridView.OptionsCustomization.AllowSort = false;
            this.m_fileNamingSchemeGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_fileNamingSchemeGridView.OptionsMenu.EnableFooterMenu = false;
            this.m_fileNamingSchemeGridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_fileNamingSchemeGridView.OptionsNavigation.UseTabKey = false;
            this.m_fileNamingSchemeGridView.OptionsView.ShowGroupedColumns = true;
            this.m_fileNamingSchemeGridView.OptionsView.ShowGroupPanel = false;
            this.m_fileNamingSchemeGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.m_fileNamingSchemeGridView_FocusedRowChanged);
            this.m_fileNamingSchemeGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.m_fileNamingSchemeGridView_CustomDrawCell);
            // 
            // m_iconImageList
            // 
            this.m_iconImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_iconImageList, "m_iconImageList");
            this.m_iconImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_defaultButton
            // 
            resources.ApplyResources(this.m_defaultButton, "m_defaultButton");
            this.m_defaultButton.Name = "m_defaultButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_defaultButton, ((bool)(resources.GetObject("m_defaultButton.ShowHelp"))));
            this.m_defaultButton.Click += new System.EventHandler(this.m_defaultButton_Click);
            // 
            // m_editButton
            // 
            resources.ApplyResources(this.m_editButton, "m_editButton");
            this.m_editButton.Name = "m_editButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_editButton, ((bool)(resources.GetObject("m_editButton.ShowHelp"))));
            this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
            // 
            // m_closeButton
            // 
            resources.ApplyResources(this.m_closeButton, "m_closeButton");
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_closeButton.Name = "m_closeButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_closeButton, ((bool)(resources.GetObject("m_closeButton.ShowHelp"))));
            this.m_closeButton.Click += new System.EventHandler(this.m_closeButton_Click);
            // 
            // m_addButton
            // 
            resources.ApplyResources(this.m_addButton, "m_addButton");
            this.m_addButton.Name = "m_addButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_addButton, ((bool)(resources.GetObject("m_addButton.ShowHelp"))));
            this.m_addButton.Click += new System.EventHandler(this.m_addButton_Click);
            // 
            // FileNamingSchemeDialog
            // 
            this.AcceptButton = this.m_closeButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_closeButton;
            this.Controls.Add(this.m_addButton);
            this.Controls.Add(this.m_closeButton);
            this.Controls.Add(this.m_editButton);
            this.Controls.Add(this.m_defaultButton);
            this.Controls.Add(this.m_fileNamingSchemeGrid);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_deleteButton);
            this.Controls.Add(this.m_schemeLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_filenamingschemes.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "FileNamingSchemeDialog";
            this.PersistKey = "FileNamingSchemesDialog [Connectivity.Explorer.Framework.ExplorerDialog]";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.m_fileNamingSchemeGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_fileNamingSchemeGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Loads the schemes, binds them, and then styles the columns. The column lookups by field
        /// name depend on the grid having built its columns from the table bound in
        /// UpdateDataSource.
        /// </summary>
        private void Init()
        {
            try
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                m_schemes = m_controller.GetSchemes(true);
                int defaultSchemeRowNum;
                UpdateDataSource(out defaultSchemeRowNum);
                m_fileNamingSchemeGridView.Columns[IsDefault_Column].Caption = string.Empty;
                // Setting the flag column's width to the row height, and fixing it, keeps that
                // column just wide enough for the icon.
                m_fileNamingSchemeGridView.Columns[IsDefault_Column].Width = m_fileNamingSchemeGridView.RowHeight;
                m_fileNamingSchemeGridView.Columns[IsDefault_Column].OptionsColumn.FixedWidth = true;
                m_fileNamingSchemeGridView.Columns[IsDefault_Column].OptionsColumn.AllowSize = false;
                m_fileNamingSchemeGridView.Columns[IsDefault_Column].OptionsColumn.AllowMove = false;
                m_fileNamingSchemeGridView.Columns[SchemeName_Column].Caption = ResourceUtil.GetString("IDS_FILENAMING_DIALOG_COLUMN_NAME");
                m_fileNamingSchemeGridView.Columns[SchemeName_Column].OptionsColumn.AllowMove = false;
                m_fileNamingSchemeGrid.Focus();
                // Starts focus on the default scheme's row, or on row 0 when no scheme is flagged
                // default.
                m_fileNamingSchemeGridView.FocusedRowHandle = defaultSchemeRowNum;
                setButtonState();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Restores the cursor even when loading throws.
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Rebuilds the table from m_schemes and reports the index of the default row. If several
        /// schemes are flagged, the last one wins; if none are, the result is 0. For example,
        /// schemes A, B (default) and C give rows 0 to 2 and an output of 1.
        /// </summary>
        private void UpdateDataSource(out int defaultSchemeRowNum)
        {
            defaultSchemeRowNum = 0;
            m_dataSource.Rows.Clear();

            DataRow dr = null;
            for (int loop = 0; loop < m_schemes.Count; loop++)
            {
                FileNamingScheme scheme = m_schemes[loop] as FileNamingScheme;
                if (scheme.IsDefault)
                    defaultSchemeRowNum = loop;
                dr = m_dataSource.NewRow();
                dr[IsDefault_Column] = scheme.IsDefault;
                dr[SchemeName_Column] = scheme.Name;
                m_dataSource.Rows.Add(dr);
            }
            m_fileNamingSchemeGrid.DataSource = m_dataSource;
        }

        private FileNamingScheme GetFocusedScheme(int focusedRow)
        {
            FileNamingScheme scheme = null;
            // Returns null for a negative row handle (no focused row), an index past the last row,
            // or an empty list.
            if (focusedRow < 0 || focusedRow > m_dataSource.Rows.Count - 1 || m_schemes.Count == 0)
                return scheme;
            // Matches the row to a scheme by comparing its name with the row's name cell, not by
            // index. The first scheme with an equal name wins, and null is returned if none
            // matches.
            for (int loop = 0; loop < m_schemes.Count; loop++)
            {
                FileNamingScheme tempScheme = m_schemes[loop] as FileNamingScheme;
                if (tempScheme.Name.Equals((string)m_dataSource.Rows[focusedRow][SchemeName_Column]))
                {
                    scheme = tempScheme;
                    break;
                }
            }
            return scheme;
        }

        private void m_closeButton_Click(object sender, System.EventArgs e)
        {
            // Setting the form's result closes the modal dialog with OK, even though the designer
            // gives this button a Cancel result.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Opens the edit dialog in add mode on a new, empty scheme, passing the current list along
        /// with it.
        /// </summary>
        private void m_addButton_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                FileNamingScheme newScheme = new FileNamingScheme();
                IEditFileNamingController controller = new EditFileNamingController();
                controller.SelectedScheme = newScheme;
                controller.SchemeList = m_schemes;
                EditFileNamingSchemeDialog dialog = new EditFileNamingSchemeDialog(controller);
                dialog.OperationType = EditFileNamingSchemeDialog.OpType.AddScheme;
                dialog.ShowDialog();
                if (dialog.DialogResult == DialogResult.OK)
                {
                    // Reloads from the controller rather than using the edited object, so the grid
                    // shows what the controller now holds.
                    m_schemes = m_controller.GetSchemes(true);
                    int defaultSchemeRowNum;
                    // Wrapping the rebuild in Begin and End data update lets the view apply the
                    // cleared and refilled table as a single change.
                    m_fileNamingSchemeGridView.BeginDataUpdate();
                    UpdateDataSource(out defaultSchemeRowNum);
                    m_fileNamingSchemeGrid.RefreshDataSource();
                    m_fileNamingSchemeGridView.FocusedRowHandle = defaultSchemeRowNum;
                    m_fileNamingSchemeGridView.EndDataUpdate();
                }
                m_fileNamingSchemeGrid.Focus();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                // Runs even when the user cancels, so the buttons always match the final focus.
                setButtonState();
            }
        }

        private void m_defaultButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                int focusedRowHandle = m_fileNamingSchemeGridView.FocusedRowHandle;
                // Guards against a click when no valid row is focused, and turns the button off in
                // that case.
                if (focusedRowHandle < 0 || focusedRowHandle > m_dataSource.Rows.Count - 1 || m_dataSource.Rows.Count == 0)
                {
                    m_defaultButton.Enabled = false;
                    return;
                }
                FileNamingScheme scheme = GetFocusedScheme(focusedRowHandle);
                if (scheme == null)
                    return;
                // The controller changes the default by Id. The grid is then rebuilt from
                // m_schemes, so the flags shown come from those objects.
                m_controller.SetDefaultScheme(scheme.Id);
                int defaultSchemeRowNum = 0;
                m_fileNamingSchemeGridView.BeginDataUpdate();
                UpdateDataSource(out defaultSchemeRowNum);
                m_fileNamingSchemeGrid.RefreshDataSource();
                // Keeps focus on the clicked row, which is now the default row. setButtonState in
                // the finally block therefore disables this button.
                m_fileNamingSchemeGridView.FocusedRowHandle = focusedRowHandle;
                m_fileNamingSchemeGridView.EndDataUpdate();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                setButtonState();
            }
        }

        /// <summary>
        /// Opens the edit dialog on the focused scheme. It does nothing if no scheme matches the
        /// focused row.
        /// </summary>
        private void m_editButton_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                int focusedRowHandle = m_fileNamingSchemeGridView.FocusedRowHandle;
                FileNamingScheme scheme = GetFocusedScheme(focusedRowHandle);
                if (scheme == null)
                    return;
                IEditFileNamingController controller = new EditFileNamingController();
                controller.SelectedScheme = scheme;
                controller.SchemeList = m_schemes;
                EditFileNamingSchemeDialog dialog = new EditFileNamingSchemeDialog(controller);
                dialog.OperationType = EditFileNamingSchemeDialog.OpType.EditScheme;
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    scheme = controller.SelectedScheme;
                    m_schemes = m_controller.GetSchemes(true);
                    int defaultSchemeRowNum;
                    m_fileNamingSchemeGridView.BeginDataUpdate();
                    UpdateDataSource(out defaultSchemeRowNum);
                    m_fileNamingSchemeGrid.RefreshDataSource();
                    // After the reload, restores focus to the same row index that was focused
                    // before editing.
                    m_fileNamingSchemeGridView.FocusedRowHandle = focusedRowHandle;
                    m_fileNamingSchemeGridView.EndDataUpdate();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                setButtonState();
            }
        }

        /// <summary>
        /// Asks for confirmation first. Any answer other than Yes leaves the schemes untouched.
        /// </summary>
        private void m_deleteButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                string message = ResourceUtil.GetString("IDS_DELETE_FILENAMINGSCHEME_MESSAGE");
                DialogResult result = CommonMessageBox.Show(message, ResourceUtil.GetString("IDS_DELETE_FILENAMINGSCHEME_TITLE"),
                                        ButtonType.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (result != DialogResult.Yes)
                {
                    return;
                }
                int focusedRowHandle = m_fileNamingSchemeGridView.FocusedRowHandle;
                FileNamingScheme scheme = GetFocusedScheme(focusedRowHandle);
                if (scheme != null)
                {
                    // Deletes by Id through the controller, then reloads the list and moves focus
                    // to the default row. The deleted row's index may no longer exist at that
                    // point.
                    m_controller.DeleteScheme(scheme.Id);
                    m_schemes.Remove(scheme);
                    m_schemes = m_controller.GetSchemes(true);
                    int defaultSchemeRowNum;
                    m_fileNamingSchemeGridView.BeginDataUpdate();
                    UpdateDataSource(out defaultSchemeRowNum);
                    m_fileNamingSchemeGrid.RefreshDataSource();
                    m_fileNamingSchemeGridView.FocusedRowHandle = defaultSchemeRowNum;
                    m_fileNamingSchemeGridView.EndDataUpdate();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                setButtonState();
            }
        }

        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Keeps the button states in step with keyboard and mouse navigation in the grid.
        /// </summary>
        private void m_fileNamingSchemeGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            setButtonState();
        }

        /// <summary>
        /// Replaces the flag column's default rendering of the boolean with an icon.
        /// </summary>
        private void m_fileNamingSchemeGridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            try
            {
                // Only the flag column is drawn here, and only for row handles that lie within the
                // table; all other cells are left to the grid's own drawing.
                if (e.Column.FieldName != IsDefault_Column || e.RowHandle >= m_dataSource.Rows.Count)
                    return;

                Image image = 
                   (bool)m_dataSource.Rows[e.RowHandle][IsDefault_Column] ?
                    m_iconImageList.Images[0] : m_iconImageList.Images[1];
                // Draws the icon at its own size, anchored at the cell's top-left corner. Setting
                // Handled stops the grid from also drawing the cell's value.
                e.Graphics.DrawImage(image, new Rectangle(e.Bounds.Left, e.Bounds.Top,
                    image.Size.Width, image.Size.Height));
                e.Handled = true;
            }
            catch(Exception ex)
            {
                // Failures while painting are shown in a message box rather than thrown out of the
                // draw event.
                CommonMessageBox.Show(ex);
            }
        }

        private void m_fileNamingSchemeGrid_DoubleClick(object sender, EventArgs e)
        {
            DevExpress.Utils.DXMouseEventArgs ex = e as DevExpress.Utils.DXMouseEventArgs;
            // Tests where the double click landed, so that clicks on headers or empty space are
            // ignored.
            var hi = this.m_fileNamingSchemeGridView.CalcHitInfo(new Point(ex.X, ex.Y));
            if (hi.InRow)
            {
                // Double-clicking a row acts the same as pressing the Default button for that row.
                this.m_defaultButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Sets the button rules. With no valid focused row, Default, Edit and Delete are all
        /// disabled. Otherwise Edit and Delete are enabled, and Default is enabled only when the
        /// focused scheme is not already the default.
        /// </summary>
        private void setButtonState()
        {
            int focusedRowHandle = m_fileNamingSchemeGridView.FocusedRowHandle;
            if (focusedRowHandle < 0 || focusedRowHandle > m_dataSource.Rows.Count - 1 || m_dataSource.Rows.Count == 0)
            {
                m_defaultButton.Enabled = m_deleteButton.Enabled = m_editButton.Enabled = false;
                return;
            }
            bool isDefault = (bool)m_dataSource.Rows[focusedRowHandle][IsDefault_Column];
            m_defaultButton.Enabled = !isDefault;
            m_editButton.Enabled = m_deleteButton.Enabled = true;
        }

        #endregion Methods 
    }
} 
