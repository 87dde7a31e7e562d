/*
 * Runs find and replace over one column of a rename grid. The grid driver supplies the rows, the
 * explorer object behind each row and the property editor that writes new values. The constructor
 * records the focused row as the starting point. FindNext then walks rows in the chosen direction,
 * wrapping at either end, until it comes back to that row, focusing and selecting the first cell
 * that matches. Replace edits one object's cell through a literal regex substitution and
 * validation, and both the Replace and Replace All buttons go through it. FindColumn, an index
 * into the grid's visible columns, is shared by searching and replacing.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;

using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Framework;
using Connectivity.Common;

using Connectivity.Explorer.Document;

using Drawing = System.Drawing;

namespace Connectivity.Explorer.Document
{
    #region Rename File Find and Replace

    public class RenameFindAndReplace : ThemedFindAndReplaceDialog
    {
        private System.ComponentModel.Container components = null;

        // Class variables
        private int m_initialFocusedIndex;
        /// <summary>
        /// Supplies the grid view, the mapping between rows and explorer objects, and the
        /// customizer whose property editor performs the edits.
        /// </summary>
        private RenameWizardGenerateName.GenerateNameGridDriver m_gridDriver;
        private GridView m_gridView;
        /// <summary>
        /// Object of the last matched row; the Replace button edits it, and it stays null if the
        /// grid had no rows at construction.
        /// </summary>
        private IExplorerObject m_currentNode;
        /// <summary>
        /// Index into the grid's visible columns, starting at 1 and exposed as FindColumn.
        /// </summary>
        private int m_currentColumn = 1;

        #region Constructor and Dispose
        public RenameFindAndReplace()
        {
            InitializeComponent();
        }

        public RenameFindAndReplace(RenameWizardGenerateName.GenerateNameGridDriver gridDriver, 
            bool isReplace, 
            string searchText, 
            bool matchCase, 
            bool searchDirDown)
            : base(isReplace, searchText, matchCase, searchDirDown)
        {
            InitializeComponent();

            m_gridDriver = gridDriver;
            m_gridView = m_gridDriver.GetGridView();

            //Selected node
            if (m_gridView.RowCount > 0)
            {
                // m_initialFocusedIndex is the row where every FindNext loop stops; with an empty
                // grid it keeps its default of 0.
                m_currentNode = m_gridDriver.GetRowExplorerObject(m_gridView.FocusedRowHandle);
                m_initialFocusedIndex = m_gridView.FocusedRowHandle;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameFindAndReplace));
            this.SuspendLayout();
            // 
            // m_findButton
            // 
            this.m_findButton.LookAndFeel.SkinName = "DevExpress Style";
            this.m_findButton.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.m_findButton.LookAndFeel.UseWindowsXPTheme = true;
            this.m_helpProviderDialog.SetShowHelp(this.m_findButton, ((bool)(resources.GetObject("m_findButton.ShowHelp"))));
            this.Appearance.Options.UseFont = true;
            // 
            // RenameFindAndReplace
            // 
            resources.ApplyResources(this, "$this");
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.LookAndFeel.SkinName = "DevExpress Style";
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.LookAndFeel.UseWindowsXPTheme = true;
            this.MatchPanelVisible = true;
            this.Name = "RenameFindAndReplace";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.StatusComboSearchVisible = true;
            this.ResumeLayout(false);
        }
        #endregion

        #region Overrides
        protected override void OnFindButtonClick()
        {
            base.OnFindButtonClick();

            FindNext();
        }

        protected override void OnReplaceAllButtonClick()
        {
            base.OnReplaceAllButtonClick();

            // Uses each index from 0 to RowCount - 1 as a row handle and tries a replace on every
            // row; rows that fail a check inside Replace are skipped without a message.
            for (int i = 0; i < m_gridView.RowCount; i++)
            {
                IExplorerObject node = m_gridDriver.GetRowExplorerObject(i);
                this.Replace(node);
            }
        }

        protected override void OnReplaceButtonClick()
        {
            base.OnReplaceButtonClick();

            // Replaces in the last matched object, then moves to the next match, so repeated
            // clicks step through the matches.
            this.Replace(m_currentNode);
            FindNext();
        }

        #endregion

        #region Public Methods
        public override void FindNext()
        {
            base.FindNext();

            // Cleared before each search so that a pass ending without a match can set it again
            // below.
            base.ReachedEnd = false;

            // Get the currently selected grid row
            int gridRow = m_gridView.FocusedRowHandle;

            // Search down?
            if (this.SearchDirectionDown)
            {
                gridRow++;
            }
            else
            {
                gridRow--;
            }

            // Go back to top if it's sarching down and get to the end of grid
            if (gridRow > m_gridView.RowCount - 1 && this.SearchDirectionDown)
            {
                gridRow = 0;
            }
            else if (gridRow < 0 && !this.SearchDirectionDown)
            {
                gridRow = m_gridView.RowCount - 1;
            }

            bool bFound = false;
            // The stop row is the one focused at construction, not the current focus, so later
            // searches keep going until they come back to it. Example with 5 rows, start row 2,
            // searching down: the first step gives 3, then 4, wraps to 0 and 1, and stops on
            // reaching 2, so the start row itself is never tested. Searching up from row 0 begins
            // at 4.
            while (gridRow != m_initialFocusedIndex)
            {
                // Search text
                bFound = this.FindTextInCell(gridRow, m_currentColumn, this.SearchText, this.MatchCase);
                if (bFound == true)
                {
                    this.SearchTextFound = true;

                    // Select Explorer Object data grid row
                    m_currentNode = m_gridDriver.GetRowExplorerObject(gridRow);
                    // Moves focus to the matched cell, using FindColumn as the visible column
                    // index, and leaves only that row selected.
                    m_gridView.FocusedColumn = m_gridView.VisibleColumns[this.FindColumn];
                    m_gridView.FocusedRowHandle = gridRow;
                    m_gridView.ClearSelection();
                    m_gridView.SelectRow(gridRow);

                    break;
                }

                // Move up or down a row and start from top if it reached the end
                if (gridRow == m_gridView.RowCount - 1 && this.SearchDirectionDown)
                {
                    gridRow = 0;
                }
                else if (gridRow == 0 && !this.SearchDirectionDown)
                {
                    gridRow = m_gridView.RowCount - 1;
                } 
                else if (this.SearchDirectionDown)
                {
                    gridRow++;
                }
                else
                {
                    gridRow--;
                }
            }

            // Show search end message
            if (bFound == false)
            {
                // SearchTextFound stays set after a match made in this dialog, so a miss after at
                // least one hit reports the end of the list, while a miss with no hit reports not
                // found.
                if (this.SearchTextFound)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.messageEndOfList,
                        Resource.findCompleteCaption, ButtonConfiguration.OK);
                }
                else
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(Resource.messageNotFoundInList,
                        Resource.findCompleteCaption, ButtonConfiguration.OK);
                }

                this.ReachedEnd = true;
            }
        }

        /// <summary>
        /// Tests the display text of one cell. When bMatchCase is false both sides are upper-cased
        /// first, so searching "ab" matches the cell "xAbc" as "AB" inside "XABC".
        /// </summary>
        private bool FindTextInCell(int gridRow, int gridColumn, string searchText, bool bMatchCase)
        {
            // Get the cell text
            string cellText = m_gridView.GetRowCellDisplayText(gridRow, m_gridView.VisibleColumns[gridColumn]);

            // Convert to uppercase for case-insensitive string comparisons
            if (bMatchCase == false)
            {
                searchText = searchText.ToUpper();
                cellText = cellText.ToUpper();
            }

            // Skip empty cells
            if (String.IsNullOrEmpty(searchText) && (String.IsNullOrEmpty(cellText) == false))
            {
                // An empty search text never matches a non-empty cell. With an empty cell it falls
                // through, and in text and date columns IndexOf of an empty string returns 0, so
                // the cell counts as found.
                return false;
            }

            bool bFound = false;
            if (m_gridView.VisibleColumns[gridColumn].ColumnType == typeof(bool))
            {
                // Support the boolean value "true" and "false"
                bool checkBoolean = (String.Compare(searchText, "TRUE", true) == 0) || 
                    (String.Compare(searchText, "FALSE", true) == 0);
                if (checkBoolean && String.Compare(cellText, searchText, true) == 0)
                {
                    // Exact match for boolean values
                    bFound = true;
                }

            }
            else if (m_gridView.VisibleColumns[gridColumn].ColumnType == typeof(DateTime))
            {
                // Always search in displayed date/time format, regardless of actual value
                string dateTimeText = m_gridView.GetRowCellDisplayText(gridRow, 
                    m_gridView.VisibleColumns[gridColumn]).ToString();

                // Reads the same display text again; searchText was already upper-cased above when
                // needed, so both sides compare in the same case.
                if (bMatchCase == false)
                {
                    dateTimeText = dateTimeText.ToUpper();
                }

                if (dateTimeText.IndexOf(searchText) != -1)
                {
                    bFound = true;
                }
            }
            else if (cellText.IndexOf(searchText) != -1)
            {
                bFound = true;
            }

            return bFound;
        }

        private void Replace(IExplorerObject explorerObject)
        {
            // Edits one object's value in the FindColumn column. It returns silently when the
            // column has no property definition, the property is not editable, the search text is
            // not in the cell, or an exception is thrown.
            GridColumn fullNameColumn = (GridColumn)m_gridView.VisibleColumns[FindColumn];
            if (fullNameColumn == null)
            {
                return;
            }

            if (!m_gridDriver.Customizer.PropertyProvider.Definitions.ContainsKey(fullNameColumn.FieldName))
            {
                return;
            }

            IPropertyEditor propEditor = m_gridDriver.Customizer.PropertyProvider.ValueProvider.PropertyEditor;
            Connectivity.Request.Foundation.Currency.PropertyDefinition fullNameDef = (Connectivity.Request.Foundation.Currency.PropertyDefinition)
                m_gridDriver.Customizer.PropertyProvider.Definitions[fullNameColumn.FieldName];

            // Cannot make edit; ignore the action and return
            if (!propEditor.IsPropertyEditable(explorerObject, fullNameDef))
            {
                return;
            }

            // Get the gridrow to get the text from
            int gridRow = m_gridDriver.GetExplorerObjectRow(explorerObject);

            // Re-tests the cell so that an object whose text does not match is left unchanged,
            // which is what lets Replace All pass every row.
            bool bFound = this.FindTextInCell(gridRow, m_currentColumn, this.SearchText, this.MatchCase);

            // do nothing if the text is not found
            if (!bFound)
            {
                return;
            }

            string cellText = m_gridView.GetRowCellDisplayText(gridRow, fullNameColumn);

            String findText = FindText;

            // For boolean columns the whole display text becomes the pattern, so a match replaces
            // the entire value.
            if (fullNameColumn.ColumnType == typeof(bool))
            {
                findText = cellText;
            }

            try
            {
                RegexOptions option = MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
                // Regex.Escape makes the find text literal and every occurrence is replaced, so
                // finding "a.b" in "a.b_a.b" with "x" gives "x_x".
                cellText = Regex.Replace(cellText, Regex.Escape(findText), ReplaceText, option);

                string errorMessage = string.Empty;
                // The new text is written only after the editor validates it; a rejected value
                // leaves the property as it was, and errorMessage is not shown.
                if (propEditor.ValidatePropertyEdit(explorerObject, fullNameDef, cellText, ref errorMessage))
                {
                    // Set the property edit value
                    ReflectionHelper.SetPropertyValue(propEditor, fullNameDef.SystemName, cellText);
                }
            }
            catch 
            {
                // Just skip it and move to the next one
                return;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Changing this moves both the column searched by FindNext and the column edited by
        /// Replace.
        /// </summary>
        public int FindColumn
        {
            get { return m_currentColumn; }
            set { m_currentColumn = value; }
        }
        #endregion

    }

    #endregion
}
