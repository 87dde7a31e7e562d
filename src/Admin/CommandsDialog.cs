/*
 * A dialog that lists the commands from BreakLinkCmdsCache in a grid, with an editable check box
 * for each row's BreakLinks flag. Load binds the grid to the list returned by AvailableCommands.
 * Left clicks on the check column flip the clicked row and copy the new value to the other
 * selected rows. OK compares each row with the value the cache reports for that command, sends one
 * BreakVisualizationLinks object through RequestWrapper only if something differs, and then
 * updates the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Explorer.Framework;
using DevExpress.XtraGrid.Columns;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework.Helpers;

namespace Connectivity.Explorer.Document.Admin
{
    /// <summary>
    /// Cancel closes through the button's DialogResult without running any of the OK logic, so
    /// edits made in the grid are not sent to the server by this dialog.
    /// </summary>
    public class CommandsDialog : XtraExplorerDialog
    {
        /// <summary>
        /// The same list instance is bound to the grid, so grid edits land in its CommandInfo
        /// objects; it is set on Load and read back from the view's DataSource on OK.
        /// </summary>
        private List<BreakLinkCmdsCache.CommandInfo> m_availableCmds;

        public CommandsDialog()
        {
            InitializeComponent();
        }

        private void m_okButton_Click(object sender, EventArgs e)
        {
            // The cast assumes the view's DataSource is still the List bound in
            // CommandsDialog_Load; any other source type throws here.
            m_availableCmds = (List<BreakLinkCmdsCache.CommandInfo>)m_cmdsGridView.DataSource;
            // With no rows there is nothing to compare, so the dialog closes with OK and sends no
            // request.
            if (m_availableCmds.Count == 0)
            {
                this.DialogResult = DialogResult.OK;
                return;
            }
            // Every one of the fifteen fields is seeded from the cache first, so a command missing
            // from the grid list keeps its current value in the request instead of a default.
            BreakVisualizationLinks linksInfo = new BreakVisualizationLinks();
            linksInfo.CategoryChange = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ChangeCategory);
            linksInfo.Checkin = BreakLinkCmdsCache.Instance.BreakLink(CommandId.CheckIn);
            linksInfo.CopyDesign = BreakLinkCmdsCache.Instance.BreakLink(CommandId.CopyDesign);
            linksInfo.EditProperties = BreakLinkCmdsCache.Instance.BreakLink(CommandId.EditProperties);
            linksInfo.SyncronizeProperties = BreakLinkCmdsCache.Instance.BreakLink(CommandId.SynchronizeProperties);
            linksInfo.LifeCycleDefinitionChange = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ChangeLifeCycleDef);
            linksInfo.LifeCycleStateChange = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ChangeLifeCycleState);
            linksInfo.ModifyAttachments = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ModifyAttachments);
            linksInfo.MoveFile = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Move);
            linksInfo.MoveFolder = BreakLinkCmdsCache.Instance.BreakLink(CommandId.MoveFolder);
            linksInfo.RenameFile = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Rename);
            linksInfo.RenameFolder = BreakLinkCmdsCache.Instance.BreakLink(CommandId.RenameFolder);
            linksInfo.Replace = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Replace);
            linksInfo.RevisionChange = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ReviseRevision);
            linksInfo.RevisionSchemeChange = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ChangeRevisionScheme);

            // Set only when a row differs from its seeded value. For example, if the cache gives
            // false for CheckIn and that row is checked, Checkin becomes true and the flag is
            // raised; if every row matches, no request is made.
            bool bModified = false;
            foreach (BreakLinkCmdsCache.CommandInfo cmd in this.m_availableCmds)
            {
                // Each case maps a CommandId to its own BreakVisualizationLinks field; an Id not
                // listed here is ignored and its field keeps the cached value.
                switch (cmd.Id)
                {
                    case CommandId.ChangeCategory:
                        if (cmd.BreakLinks != linksInfo.CategoryChange)
                        {
                            linksInfo.CategoryChange = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.CheckIn:
                        if (cmd.BreakLinks != linksInfo.Checkin)
                        {
                            linksInfo.Checkin = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.CopyDesign:
                        if (cmd.BreakLinks != linksInfo.CopyDesign)
                        {
                            linksInfo.CopyDesign = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.EditProperties:
                        if (cmd.BreakLinks != linksInfo.EditProperties)
                        {
                            linksInfo.EditProperties = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.SynchronizeProperties:
                        if (cmd.BreakLinks != linksInfo.SyncronizeProperties)
                        {
                            linksInfo.SyncronizeProperties = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.ChangeLifeCycleDef:
                        if (cmd.BreakLinks != linksInfo.LifeCycleDefinitionChange)
                        {
                            linksInfo.LifeCycleDefinitionChange = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.ChangeLifeCycleState:
                        if (cmd.BreakLinks != linksInfo.LifeCycleStateChange)
                        {
                            linksInfo.LifeCycleStateChange = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.ModifyAttachments:
                        if (cmd.BreakLinks != linksInfo.ModifyAttachments)
                        {
                            linksInfo.ModifyAttachments = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.Move:
                        if (cmd.BreakLinks != linksInfo.MoveFile)
                        {
                            linksInfo.MoveFile = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.MoveFolder:
                        if (cmd.BreakLinks != linksInfo.MoveFolder)
                        {
                            linksInfo.MoveFolder = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.Rename:
                        if (cmd.BreakLinks != linksInfo.RenameFile)
                        {
                            linksInfo.RenameFile = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.RenameFolder:
                        if (cmd.BreakLinks != linksInfo.RenameFolder)
                        {
                            linksInfo.RenameFolder = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.Replace:
                        if (cmd.BreakLinks != linksInfo.Replace)
                        {
                            linksInfo.Replace = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.ReviseRevision:
                        if (cmd.BreakLinks != linksInfo.RevisionChange)
                        {
                            linksInfo.RevisionChange = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                    case CommandId.ChangeRevisionScheme:
                        if (cmd.BreakLinks != linksInfo.RevisionSchemeChange)
                        {
                            linksInfo.RevisionSchemeChange = cmd.BreakLinks;
                            bModified = true;
                        }
                        break;
                }
            }
            // Even when a request is made, the full object is sent, not just the changed fields.
            if (bModified)
            {
                try
                {
                        // The server request runs before the cache update, so if it throws,
                        // UpdateBreakLinks is skipped and the cache keeps its old values.
                        RequestWrapper.SetBreakDesignVisualizationLinkCommandListRequestWrapper(linksInfo);
                        
                        BreakLinkCmdsCache.Instance.UpdateBreakLinks(this.m_availableCmds);
                }
                catch (Exception ex)
                {
                    // The error is only shown; execution continues and the dialog still closes
                    // with OK.
                    Library.ShowError(ex, null);
                }
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Binds the cache's command list to the grid each time the form loads; RefreshDataSource
        /// makes the grid redraw from the new list.
        /// </summary>
        private void CommandsDialog_Load(object sender, EventArgs e)
        {
            m_availableCmds = BreakLinkCmdsCache.Instance.AvailableCommands(); 
            m_cmdsGridControl.DataSource = m_availableCmds;
            m_cmdsGridControl.RefreshDataSource();
        }

        /// <summary>
        /// Handles toggling of the BreakLinks check box from a mouse click so the change can be
        /// copied to several selected rows at once.
        /// </summary>
        private void m_cmdsGridControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left button toggles values; other buttons fall through to the grid's
            // default behaviour.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = this.m_cmdsGridView.CalcHitInfo(e.Location);
            // The toggle applies only to a cell in the BreakLinks column and only when Ctrl is not
            // held, so Ctrl+click still adds or removes rows from the multi-row selection.
            if (hitInfo.InRowCell && hitInfo.Column.FieldName == m_breakLinkColumn.FieldName && !((Control.ModifierKeys & Keys.Control) == Keys.Control))
            {
                // The new value is the inverse of the clicked cell, and the cast assumes the cell
                // holds a bool. With three rows selected and the clicked one unchecked, all three
                // become checked.
                bool boolVal = !((bool)m_cmdsGridView.GetRowCellValue(hitInfo.RowHandle, hitInfo.Column));
                m_cmdsGridView.SetRowCellValue(hitInfo.RowHandle, hitInfo.Column, boolVal);
                int[] selectedRows = m_cmdsGridView.GetSelectedRows();
                foreach (int row in selectedRows)
                {
                    // The clicked row was already set above, so it is skipped here even when it is
                    // part of the selection.
                    if (row != hitInfo.RowHandle)
                    {
                        m_cmdsGridView.SetRowCellValue(row, hitInfo.Column, boolVal);
                    }
                }
                // Redraws the grid so that every row changed in the loop shows its new check
                // state.
                this.m_cmdsGridControl.RefreshDataSource();
            }
        }

        /// <summary>
        /// Opens help through the inherited ShowHelp method.
        /// </summary>
        private void m_helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// The components container is disposed only when it is non-null, along with the base
        /// dialog.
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
        /// Builds a multi-select grid with a check-box column bound to BreakLinks and a read-only
        /// column bound to DisplayName, where the editor opens on mouse down. It also wires the
        /// Load, MouseClick, OK and Help handlers. OK is the accept button and Cancel is the cancel
        /// button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(CommandsDialog));
            this.m_cmdsGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_cmdsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_breakLinkColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_repositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.m_gridCmdColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmdsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmdsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemCheckEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cmdsGridControl
            // 
            resources.ApplyResources(this.m_cmdsGridControl, "m_cmdsGridControl");
            this.m_cmdsGridControl.MainView = this.m_cmdsGridView;
            this.m_cmdsGridControl.Name = "m_cmdsGridControl";
            this.m_cmdsGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_repositoryItemCheckEdit});
            this.m_helpProviderDialog.SetShowHelp(this.m_cmdsGridControl, ((bool)(resources.GetObject("m_cmdsGridControl.ShowHelp"))));
            this.m_cmdsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_cmdsGridView});
            this.m_cmdsGridControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_cmdsGridControl_MouseClick);
            // 
            // m_cmdsGridView
            // 
            this.m_cmdsGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_breakLinkColumn,
            this.m_gridCmdColumn});
            this.m_cmdsGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.m_cmdsGridView.GridControl = this.m_cmdsGridControl;
            this.m_cmdsGridView.Name = "m_cmdsGridView";
            this.m_cmdsGridView.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            this.m_cmdsGridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_cmdsGridView.OptionsCustomization.AllowFilter = false;
            this.m_cmdsGridView.OptionsCustomization.AllowGroup = false;
            this.m_cmdsGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_cmdsGridView.OptionsMenu.EnableFooterMenu = false;
            this.m_cmdsGridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_cmdsGridView.OptionsNavigation.UseTabKey = false;
            this.m_cmdsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_cmdsGridView.OptionsSelection.MultiSelect = true;
            this.m_cmdsGridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.m_cmdsGridView.OptionsView.ShowGroupPanel = false;
            // 
            // m_breakLinkColumn
            // 
            this.m_breakLinkColumn.ColumnEdit = this.m_repositoryItemCheckEdit;
            this.m_breakLinkColumn.FieldName = "BreakLinks";
            this.m_breakLinkColumn.Name = "m_breakLinkColumn";
            this.m_breakLinkColumn.OptionsColumn.AllowMove = false;
            this.m_breakLinkColumn.OptionsColumn.AllowSize = false;
            this.m_breakLinkColumn.OptionsColumn.FixedWidth = true;
            resources.ApplyResources(this.m_breakLinkColumn, "m_breakLinkColumn");
            // 
            // m_repositoryItemCheckEdit
            // 
            resources.ApplyResources(this.m_repositoryItemCheckEdit, "m_repositoryItemCheckEdit");
            this.m_repositoryItemCheckEdit.Name = "m_repositoryItemCheckEdit";
            // 
            // m_gridCmdColumn
            // 
            resources.ApplyResources(this.m_gridCmdColumn, "m_gridCmdColumn");
            this.m_gridCmdColumn.FieldName = "DisplayName";
            this.m_gridCmdColumn.Name = "m_gridCmdColumn";
            this.m_gridCmdColumn.OptionsColumn.AllowEdit = false;
            this.m_gridCmdColumn.OptionsColumn.AllowMove = false;
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // CommandsDialog
            // 
            this.AcceptButton = this.m_okButton;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cmdsGridControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_BreakLinksCmds.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "CommandsDialog";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.CommandsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_cmdsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cmdsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemCheckEdit)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraGrid.GridControl m_cmdsGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_cmdsGridView;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private DevExpress.XtraEditors.SimpleButton m_cancelButton;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraGrid.Columns.GridColumn m_gridCmdColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit m_repositoryItemCheckEdit;
        /// <summary>
        /// Its FieldName, BreakLinks, is what the click handler compares with the clicked column to
        /// decide whether to toggle.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn m_breakLinkColumn;
        /// <summary>
        /// Never assigned in InitializeComponent, so it stays null unless set elsewhere, which is
        /// why Dispose checks for null.
        /// </summary>
        private IContainer components;
    }
}
