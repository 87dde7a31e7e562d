/*
 * Shows the outcome of a property edit as a read-only grid page inside a wizard, one row per
 * result with file name, property, success, original value, new value and reason. On Load the grid
 * is bound to the PropertyEditResults of the wizard's data model and the columns are fitted to
 * their content. Load also turns the wizard's Cancel into Close and hides Next and Back. Results
 * can be copied with Ctrl+C as tab-separated text or exported through the report button. A
 * right-click menu records the clicked column as ActiveColumn for grouping.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;

using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Common;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Connectivity.Explorer.Document
{
    public class PropertyEditingViewResultsUserControl : System.Windows.Forms.UserControl, WizardDialog.IPage
    {
        #region Fields
        private Label m_viewResultsLabel;
        private Label m_viewLabel;
        private Button m_reportButton;
        private WizardDialog m_wizard;
        private EditPropertiesDataModel m_editPropertiesData;
        #endregion
        #region ResultGridControl and its columns
        private GridControl m_resultGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_resultGridView;
        private EditPropertiesDataModel m_propEditDataModel;
        private DevExpress.XtraGrid.Columns.GridColumn m_activeColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_fileNameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_propertyGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_successGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_originalValueGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_newValueGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_reasonGridColumn;
        #endregion
        private System.Drawing.Font m_boldFont;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The data model is taken from the wizard before the grid exists and is bound only later,
        /// in Load. The bold font derived from the system icon title font is applied only to the
        /// results heading.
        /// </summary>
        public PropertyEditingViewResultsUserControl(WizardDialog wizard)
        {
            m_wizard = wizard;
            m_editPropertiesData = wizard.DataModel as EditPropertiesDataModel;
            InitializeComponent();

            m_fileNameGridColumn.FieldName = "Filename";
            m_propertyGridColumn.FieldName = "PropertyName";
            m_successGridColumn.FieldName = "Success";
            m_originalValueGridColumn.FieldName = "OriginalValueString";
            m_newValueGridColumn.FieldName = "NewValueString";
            m_reasonGridColumn.FieldName = "Reason";

            // fonts for labels
            System.Drawing.Font normalFont = Connectivity.Common.SystemFonts.IconTitleFont;
            m_boldFont = new System.Drawing.Font(normalFont, normalFont.Style | System.Drawing.FontStyle.Bold);

            m_viewResultsLabel.Font = m_boldFont;
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyEditingViewResultsUserControl));
            this.m_viewResultsLabel = new System.Windows.Forms.Label();
            this.m_viewLabel = new System.Windows.Forms.Label();
            this.m_reportButton = new System.Windows.Forms.Button();
            this.m_resultGridControl = new global::DevExpress.XtraGrid.GridControl();
            this.m_resultGridView = new global::DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_fileNameGridColumn = new global::DevExpress.XtraGrid.Columns.GridColumn();
            this.m_propertyGridColumn = new global::DevExpress.XtraGrid.Columns.GridColumn();
            this.m_successGridColumn = new global::DevExpress.XtraGrid.Columns.GridColumn();
            this.m_originalValueGridColumn = new global::DevExpress.XtraGrid.Columns.GridColumn();
            this.m_newValueGridColumn = new global::DevExpress.XtraGrid.Columns.GridColumn();
            this.m_reasonGridColumn = new global::DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_resultGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_resultGridView)).BeginInit();

            this.SuspendLayout();

            #region m_viewResultLabel
            resources.ApplyResources(this.m_viewResultsLabel, "m_viewResultsLabel");
            this.m_viewResultsLabel.Name = "m_viewResultsLabel";
            #endregion

            #region m_viewLabel
            resources.ApplyResources(this.m_viewLabel, "m_viewLabel");
            this.m_viewLabel.Name = "m_viewLabel";
            #endregion

            #region m_reportButton
            resources.ApplyResources(this.m_reportButton, "m_reportButton");
            this.m_reportButton.Name = "m_reportButton";
            this.m_reportButton.Click += new System.EventHandler(this.m_reportButton_Click);
            #endregion

            #region m_resultGridControl
            resources.ApplyResources(this.m_resultGridControl, "m_resultGridControl");
            // 
            // embeddedNavigator
            // 
            this.m_resultGridControl.EmbeddedNavigator.Name = "";
            this.m_resultGridControl.MainView = this.m_resultGridView;
            this.m_resultGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_resultGridView});
            this.m_resultGridControl.Name = "m_resultGridControl";
            #endregion

            #region m_resultGridView
            this.m_resultGridView.Appearance.SelectedRow.BackColor2 = System.Drawing.SystemColors.InactiveCaption;
            this.m_resultGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_fileNameGridColumn,
            this.m_propertyGridColumn,
            this.m_successGridColumn,
            this.m_originalValueGridColumn,
            this.m_newValueGridColumn,
            this.m_reasonGridColumn});
            this.m_resultGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            this.m_resultGridView.GridControl = this.m_resultGridControl;
            resources.ApplyResources(this.m_resultGridView, "m_resultGridView");
            this.m_resultGridView.Name = "m_resultGridView";
            this.m_resultGridView.OptionsBehavior.Editable = false;
            this.m_resultGridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_resultGridView.OptionsCustomization.AllowColumnResizing = false;
            this.m_resultGridView.OptionsCustomization.AllowFilter = false;
            this.m_resultGridView.OptionsCustomization.AllowGroup = false;
            this.m_resultGridView.OptionsCustomization.AllowSort = false;
            this.m_resultGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_resultGridView.OptionsNavigation.UseTabKey = false;
            this.m_resultGridView.OptionsView.ShowGroupedColumns = true;
            this.m_resultGridView.OptionsView.ShowGroupPanel = false;
            this.m_resultGridView.OptionsView.ShowIndicator = false;
            this.m_resultGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_resultGridView_MouseUp);
            this.m_resultGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_resultGridView_KeyDown);
            #endregion

            #region m_fileNameGridColumn
            resources.ApplyResources(this.m_fileNameGridColumn, "m_fileNameGridColumn");
            this.m_fileNameGridColumn.FieldName = "Filename";
            this.m_fileNameGridColumn.Name = "m_fileNameGridColumn";
            this.m_fileNameGridColumn.OptionsColumn.AllowFocus = false;
            #endregion

            #region m_propertyGridColumn
            resources.ApplyResources(this.m_propertyGridColumn, "m_propertyGridColumn");
            this.m_propertyGridColumn.FieldName = "PropertyName";
            this.m_propertyGridColumn.Name = "m_propertyGridColumn";
            this.m_propertyGridColumn.OptionsColumn.AllowFocus = false;
            #endregion

            #region m_successGridColumn
            resources.ApplyResources(this.m_successGridColumn, "m_successGridColumn");
            this.m_successGridColumn.FieldName = "Success";
            this.m_successGridColumn.Name = "m_successGridColumn";
            this.m_successGridColumn.OptionsColumn.AllowFocus = false;
            #endregion

            #region m_originalValueGridColumn
            resources.ApplyResources(this.m_originalValueGridColumn, "m_originalValueGridColumn");
            this.m_originalValueGridColumn.FieldName = "OriginalValueString";
            this.m_originalValueGridColumn.Name = "m_originalValueGridColumn";
            this.m_originalValueGridColumn.OptionsColumn.AllowFocus = false;
            #endregion

            #region m_newValueGridColumn
            resources.ApplyResources(this.m_newValueGridColumn, "m_newValueGridColumn");
            this.m_newValueGridColumn.FieldName = "NewValueString";
            this.m_newValueGridColumn.Name = "m_newValueGridColumn";
            this.m_newValueGridColumn.OptionsColumn.AllowFocus = false;
            #endregion

            #region m_reasonGridColumn
            resources.ApplyResources(this.m_reasonGridColumn, "m_reasonGridColumn");
            this.m_reasonGridColumn.FieldName = "Reason";
            this.m_reasonGridColumn.Name = "m_reasonGridColumn";
            this.m_reasonGridColumn.OptionsColumn.AllowFocus = false;
            #endregion

            #region Misc. Controls
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_resultGridControl);
            this.Controls.Add(this.m_reportButton);
            this.Controls.Add(this.m_viewLabel);
            this.Controls.Add(this.m_viewResultsLabel);
            this.Name = "PropertyEditingViewResultsUserControl";
            this.Load += new System.EventHandler(this.PropertyEditingViewResultsUserControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_resultGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_resultGridView)).EndInit();
            #endregion
            this.ResumeLayout(false);
        }
        #endregion

        #region Helpers
        private void SetControls()
        {
            // Makes this the closing page: Cancel is relabelled Close, and Next and Back are
            // hidden.
            m_wizard.CancelButtonStyle.Text = Utilities.ResourceUtil.GetString("editPropertyCancelButtonClose");
            m_wizard.NextButtonStyle.Visible = false;
            m_wizard.BackButtonStyle.Visible = false;
        }
        #endregion

        #region Sort and Grouping
        /// <summary>
        /// Needs a prior right-click on a column. m_activeColumn is null before any right-click and
        /// after a click off a column, and then this call throws.
        /// </summary>
        public void GroupColumn()
        {
            m_activeColumn.Group();
        }

        /// <summary>
        /// Same precondition as GroupColumn.
        /// </summary>
        public void UnGroupColumn()
        {
            m_activeColumn.UnGroup();
        }

        /// <summary>
        /// Toggles the group panel, which starts hidden.
        /// </summary>
        public void GroupByBox()
        {
            m_resultGridView.OptionsView.ShowGroupPanel = !m_resultGridView.OptionsView.ShowGroupPanel;
        }

        /// <summary>
        /// Load sets this to false so the BestFit widths are kept rather than stretched to the
        /// grid's width.
        /// </summary>
        public bool AutomaticColumnSizing
        {
            get { return m_resultGridView.OptionsView.ColumnAutoWidth; }
            set { m_resultGridView.OptionsView.ColumnAutoWidth = value;}
        }

        public GridColumn ActiveColumn
        {
            get
            {
                return m_activeColumn;

            }
        }
        #endregion
        #region Copy Clipboard

        /// <summary>
        /// GetAllValue
        /// </summary>
        /// <param name="cellDelimiter">The text placed between the cells of a row</param>
        /// <returns>All rows of the grid, one line per row</returns>
        private string GetAllValue(string cellDelimiter)
        {
            StringBuilder allValues = new StringBuilder();

            // Walks the rows in display order by turning each visible index into a row handle.
            // Every column gets a slot even when its value is null, with the delimiter between
            // cells, CRLF after each row and no header line. Example with three columns holding
            // a.ipt, null and Title: a.ipt, tab, tab, Title, CRLF.
            for (int i = 0; i < m_resultGridView.RowCount; i++)
            {
                int rowHandle = m_resultGridView.GetVisibleRowHandle(i);
                for (int j = 0; j < m_resultGridView.Columns.Count; j++)
                {
                    object value = m_resultGridView.GetRowCellValue(rowHandle, m_resultGridView.Columns[j]);
                    if (value != null)
                    {
                        allValues.Append(m_resultGridView.GetRowCellValue(rowHandle, m_resultGridView.Columns[j]).ToString());
                    }

                    if (j < m_resultGridView.Columns.Count - 1)
                    {
                        allValues.Append(cellDelimiter);
                    }
                }
                allValues.Append("\r\n");
            }

            return allValues.ToString();
        }

        /// <summary>
        /// CopyToClipboard
        /// </summary>
        public void CopyToClipboard()
        {
            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(this.GetAllValue("\t"), true);
        }
        #endregion

        #region IPage Members

        public bool OnNextButtonPressed(WizardDialog wizard)
        {
            return true;
        }

        /// <summary>
        /// Re-enables Back and Next and restores the Cancel caption that Load changed to Close.
        /// </summary>
        public bool OnBackButtonPressed(WizardDialog wizard)
        {
            wizard.BackButtonStyle.Enabled = true;
            wizard.NextButtonStyle.Enabled = true;
            wizard.CancelButtonStyle.Text = Utilities.ResourceUtil.GetString("editPropertyCancelButtonCancel");
            return true;
        }

        #endregion

        /// <summary>
        /// m_reportButton_Click
        /// Export the report information to a spreadsheet or text file
        /// and open that file. 
        /// </summary>
        private void m_reportButton_Click(object sender, System.EventArgs e)
        {
            // FilterIndex is 1-based and follows the order of the resource filter: 1 exports
            // Excel, and 2 exports comma-separated text with quoted values. Cancelling the dialog
            // leaves the path empty, and nothing happens.
            System.Windows.Forms.SaveFileDialog reportFileDlg = new System.Windows.Forms.SaveFileDialog();
            reportFileDlg.Filter = Utilities.ResourceUtil.GetString("reportSaveSheetFilesFilter");
            string reportFilePath = (reportFileDlg.ShowDialog() == DialogResult.OK) ? reportFileDlg.FileName : string.Empty;

            if (reportFilePath != string.Empty)
            {
                switch (reportFileDlg.FilterIndex)
                {
                    case 1: m_resultGridView.CreateExportLink(new DevExpress.XtraExport.ExportXlsProvider(reportFilePath)).ExportTo(true); break;
                    case 2:
                        DevExpress.XtraExport.ExportTxtProvider txtProvider = new DevExpress.XtraExport.ExportTxtProvider(reportFilePath);
                        txtProvider.QuoteData = true;
                        txtProvider.Separator = ",";
                        m_resultGridView.CreateExportLink(txtProvider).ExportTo(true); break;

                }
                try
                {
                    // Opens the saved report with its associated program. A failure to launch is
                    // ignored.
                    System.Diagnostics.Process.Start(reportFileDlg.FileName);
                }
                catch { }
            }
        }

        /// <summary>
        /// PropertyEditingViewResultsUserControl_Load
        /// </summary>
        private void PropertyEditingViewResultsUserControl_Load(object sender, System.EventArgs e)
        {
            m_wizard.CancelButtonStyle.Enabled = true;
            m_propEditDataModel = m_wizard.DataModel as EditPropertiesDataModel;

            // Initial grid control column captions
            m_fileNameGridColumn.Caption = Utilities.ResourceUtil.GetString("propertyEditResultGridColumn1_FileName");
            m_propertyGridColumn.Caption = Utilities.ResourceUtil.GetString("propertyEditResultGridColumn2_Property");
            m_successGridColumn.Caption = Utilities.ResourceUtil.GetString("propertyEditResultGridColumn3_Success");
            m_originalValueGridColumn.Caption = Utilities.ResourceUtil.GetString("propertyEditResultGridColumn4_Original");
            m_newValueGridColumn.Caption = Utilities.ResourceUtil.GetString("propertyEditResultGridColumn5_New");
            m_reasonGridColumn.Caption = Utilities.ResourceUtil.GetString("propertyEditResultGridColumn6_Reason");

            // populate m_resultGridControl with the items in the DataModel
            m_resultGridControl.DataSource = m_editPropertiesData.PropertyEditResults;
            m_resultGridView.OptionsView.ColumnAutoWidth = false;

            DevExpress.XtraGrid.Columns.GridColumnCollection columnsCollection = m_resultGridView.Columns;
            // BestFit sizes each column to its content, so it has to run after the data source is
            // set.
            foreach (DevExpress.XtraGrid.Columns.GridColumn column in columnsCollection)
            {
                column.BestFit();
            }

            // set the Wizard's CancelButtonStyle.Text to Close and hide Next and Back
            SetControls();
        }

        /// <summary>
        /// m_resultGridView_KeyDown
        /// </summary>
        private void m_resultGridView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only Ctrl on its own matches, so Ctrl+Shift+C is not handled. Setting Handled keeps
            // the grid from processing the key itself.
            if (Control.ModifierKeys == Keys.Control &&
                e.KeyCode == Keys.C)
            {
                this.CopyToClipboard();
                e.Handled = true;
            }
        }

        /// <summary>
        /// m_resultGridView_MouseUp
        /// </summary>
        private void m_resultGridView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ExplorerContextMenu cm = null;
            // Only the right button opens the menu. The column under the pointer, or null off a
            // column, becomes ActiveColumn before the menu is built, for GroupColumn and
            // UnGroupColumn to use.
            if (e.Button == MouseButtons.Right)
            {
                System.Drawing.Point location = new System.Drawing.Point(e.X, e.Y);
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = m_resultGridView.CalcHitInfo(location);
                m_activeColumn = info.Column;
                // Hit testing uses grid coordinates, while the popup needs screen coordinates.
                location = m_resultGridControl.PointToScreen(location);
                cm = new PropertyEditingViewResultsMenu(this).PopupMenu();
                if (cm != null)
                {
                    cm.ShowPopup(location, null, null);
                }
            }
        }
    }
}
