/*
 * Lists the server's labels in a grid, shows the focused label's details in a side panel, and lets
 * the user create, edit, delete, restore or pack-and-go a label. Labels come from RequestWrapper
 * through the nested ViewModel and are bound as the grid's DataSource. RefreshLabelsList rereads
 * the list, then SetButtonsStatus and RefreshLabelProperties update the buttons and the details
 * from the grid's row count and focused row. The delete, edit, restore and pack-and-go handlers
 * first copy the focused row into ViewModel.SelectedLabel. That label is the state passed on to
 * server calls or to event subscribers. Restore and pack-and-go only check that the label has
 * files, then raise their events for the host to handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Connectivity.Services.Document;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Localization;
using Connectivity.Common;
using Label = Connectivity.Services.Document.Label;
using Folder = Connectivity.Services.Document.Folder;
using FilePath = Connectivity.Services.Document.FilePath;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Dialog whose server work goes through the ViewModel, RequestWrapper and the label commands,
    /// while restore and pack-and-go are handed to subscribers of its two events.
    /// </summary>
    public class LabelsForm : Connectivity.Explorer.Framework.XtraExplorerDialog
    {
        /// <summary>
        /// Also used as the form's Name in InitializeComponent.
        /// </summary>
        public const string SERVICE_NAME = "LabelsForm";
        /// <summary>
        /// Created in the constructor before the first RefreshLabelsList, which reads labels
        /// through it. It holds the label the last handler acted on.
        /// </summary>
        private ViewModel m_viewModel;
        #region delegates
        /// <summary>
        /// Delegate to restore labels, to be implemented on client side
        /// </summary>
        /// <param name="selectedLabel"></param>
        public delegate void RestoreLabels(Label selectedLabel);

        /// <summary>
        /// Delegate to pack and go labels, to be implemented on client side
        /// </summary>
        /// <param name="selectedLabel"></param>
        public delegate void PackAndGoLabels(Label selectedLabel);
        #endregion

        #region events
        /// <summary>
        /// Event raised when Restore buttoin is clicked
        /// </summary>
        public event RestoreLabels RestoreLabelsEventHandler;

        /// <summary>
        /// Event raised when Pack and Go button is clicked
        /// </summary>
        public event PackAndGoLabels PackAndGoLabelsEventHandler;
        #endregion

        public LabelsForm()
        {
            // Must run first, because every grid, button and label used below is created here.
            InitializeComponent();
            m_viewModel = new ViewModel();
            // Use the same font as in control panel
            System.Drawing.Font iconTitleFont = Connectivity.Common.SystemFonts.IconTitleFont;
            // When no system font is available, the fonts from the resources stay in place.
            if (iconTitleFont != null)
            {
                // Applies the font to every appearance of the grid view, such as rows, headers and
                // focused rows, so they all match.
                foreach (AppearanceObject apperance in m_gridView.Appearance)
                {
                    apperance.Font = iconTitleFont;
                }
            }

            // The caption set by ApplyResources is replaced with the localized title.
            this.Text = Resource.labelsDialogTitle;
            //clear properties panel
            ClearLabelProperties();
            //populate the label list
            RefreshLabelsList();
            //set sorting on list grid column 
            m_gridView.Columns[1].SortIndex = 0;
            // Columns were added as Name, User, CreateDate, so index 1 sorts by the User column,
            // newest-last by letter. Sorting after binding can move the focused row, which is why
            // the properties are refreshed again below.
            m_gridView.Columns[1].SortOrder = ColumnSortOrder.Descending;
            // Now it's time to refresh the properties
            RefreshLabelProperties();
        }

        #region overrided methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only disposes owned components on an explicit Dispose, not from the finalizer path.
            // Components stays null unless something assigns it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region windows generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelsForm));
            this.m_closeButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.label13 = new System.Windows.Forms.Label();
            this.m_deleteButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_newButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_RestoreBttn = new DevExpress.XtraEditors.SimpleButton();
            this.m_PackAndGoButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_propertiesGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_labelCommentTextBox = new DevExpress.XtraEditors.MemoEdit();
            this.m_labelFilesNumber = new System.Windows.Forms.Label();
            this.m_labelTime = new System.Windows.Forms.Label();
            this.m_labelCreator = new System.Windows.Forms.Label();
            this.m_labelName = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_labelsGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_labelNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_userGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_dateGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_totalLabel = new System.Windows.Forms.Label();
            this.m_editButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_propertiesGroupBox)).BeginInit();
            this.m_propertiesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_labelCommentTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_labelsGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_closeButton
            // 
            resources.ApplyResources(this.m_closeButton, "m_closeButton");
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_closeButton.Name = "m_closeButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_closeButton, ((bool)(resources.GetObject("m_closeButton.ShowHelp"))));
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(m_helpButton_Click);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.m_helpProviderDialog.SetShowHelp(this.label13, ((bool)(resources.GetObject("label13.ShowHelp"))));
            // 
            // m_deleteButton
            // 
            resources.ApplyResources(this.m_deleteButton, "m_deleteButton");
            this.m_deleteButton.Name = "m_deleteButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_deleteButton, ((bool)(resources.GetObject("m_deleteButton.ShowHelp"))));
            this.m_deleteButton.Click += new System.EventHandler(m_deleteButton_Click);
            // 
            // m_newButton
            // 
            resources.ApplyResources(this.m_newButton, "m_newButton");
            this.m_newButton.Name = "m_newButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_newButton, ((bool)(resources.GetObject("m_newButton.ShowHelp"))));
            this.m_newButton.Click += new System.EventHandler(m_newButton_Click);
            // 
            // m_RestoreBttn
            // 
            resources.ApplyResources(this.m_RestoreBttn, "m_RestoreBttn");
            this.m_RestoreBttn.Name = "m_RestoreBttn";
            this.m_helpProviderDialog.SetShowHelp(this.m_RestoreBttn, ((bool)(resources.GetObject("m_RestoreBttn.ShowHelp"))));
            this.m_RestoreBttn.Click += new System.EventHandler(m_RestoreBttn_Click);
            // 
            // m_PackAndGoButton
            // 
            resources.ApplyResources(this.m_PackAndGoButton, "m_PackAndGoButton");
            this.m_PackAndGoButton.Name = "m_PackAndGoButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_PackAndGoButton, ((bool)(resources.GetObject("m_PackAndGoButton.ShowHelp"))));
            this.m_PackAndGoButton.Click += new System.EventHandler(m_PackAndGoButton_Click);
            // 
            // m_propertiesGroupBox
            // 
            resources.ApplyResources(this.m_propertiesGroupBox, "m_propertiesGroupBox");
            this.m_propertiesGroupBox.Controls.Add(this.m_labelCommentTextBox);
            this.m_propertiesGroupBox.Controls.Add(this.m_labelFilesNumber);
            this.m_propertiesGroupBox.Controls.Add(this.m_labelTime);
            this.m_propertiesGroupBox.Controls.Add(this.m_labelCreator);
            this.m_propertiesGroupBox.Controls.Add(this.m_labelName);
            this.m_propertiesGroupBox.Controls.Add(this.label12);
            this.m_propertiesGroupBox.Controls.Add(this.label11);
            this.m_propertiesGroupBox.Controls.Add(this.label10);
            this.m_propertiesGroupBox.Controls.Add(this.label9);
            this.m_propertiesGroupBox.Controls.Add(this.label4);
            this.m_propertiesGroupBox.Controls.Add(this.m_RestoreBttn);
            this.m_propertiesGroupBox.Controls.Add(this.m_PackAndGoButton);
            this.m_propertiesGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_propertiesGroupBox.Name = "m_propertiesGroupBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_propertiesGroupBox, ((bool)(resources.GetObject("m_propertiesGroupBox.ShowHelp"))));
            // 
            // m_labelCommentTextBox
            // 
            resources.ApplyResources(this.m_labelCommentTextBox, "m_labelCommentTextBox");
            this.m_labelCommentTextBox.Name = "m_labelCommentTextBox";
            this.m_labelCommentTextBox.Properties.ReadOnly = true;
            this.m_helpProviderDialog.SetShowHelp(this.m_labelCommentTextBox, ((bool)(resources.GetObject("m_labelCommentTextBox.ShowHelp"))));
            // 
            // m_labelFilesNumber
            // 
            resources.ApplyResources(this.m_labelFilesNumber, "m_labelFilesNumber");
            this.m_labelFilesNumber.Name = "m_labelFilesNumber";
            this.m_helpProviderDialog.SetShowHelp(this.m_labelFilesNumber, ((bool)(resources.GetObject("m_labelFilesNumber.ShowHelp"))));
            // 
            // m_labelTime
            // 
            resources.ApplyResources(this.m_labelTime, "m_labelTime");
            this.m_labelTime.Name = "m_labelTime";
            this.m_helpProviderDialog.SetShowHelp(this.m_labelTime, ((bool)(resources.GetObject("m_labelTime.ShowHelp"))));
            // 
            // m_labelCreator
            // 
            resources.ApplyResources(this.m_labelCreator, "m_labelCreator");
            this.m_labelCreator.Name = "m_labelCreator";
            this.m_helpProviderDialog.SetShowHelp(this.m_labelCreator, ((bool)(resources.GetObject("m_labelCreator.ShowHelp"))));
            // 
            // m_labelName
            // 
            resources.ApplyResources(this.m_labelName, "m_labelName");
            this.m_labelName.Name = "m_labelName";
            this.m_helpProviderDialog.SetShowHelp(this.m_labelName, ((bool)(resources.GetObject("m_labelName.ShowHelp"))));
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.m_helpProviderDialog.SetShowHelp(this.label12, ((bool)(resources.GetObject("label12.ShowHelp"))));
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.m_helpProviderDialog.SetShowHelp(this.label11, ((bool)(resources.GetObject("label11.ShowHelp"))));
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.m_helpProviderDialog.SetShowHelp(this.label10, ((bool)(resources.GetObject("label10.ShowHelp"))));
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.m_helpProviderDialog.SetShowHelp(this.label9, ((bool)(resources.GetObject("label9.ShowHelp"))));
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.m_helpProviderDialog.SetShowHelp(this.label4, ((bool)(resources.GetObject("label4.ShowHelp"))));
            // 
            // m_labelsGridControl
            // 
            resources.ApplyResources(this.m_labelsGridControl, "m_labelsGridControl");
            this.m_labelsGridControl.MainView = this.m_gridView;
            this.m_labelsGridControl.Name = "m_labelsGridControl";
            this.m_helpProviderDialog.SetShowHelp(this.m_labelsGridControl, ((bool)(resources.GetObject("m_labelsGridControl.ShowHelp"))));
            this.m_labelsGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gridView});
            // 
            // m_gridView
            // 
            this.m_gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_labelNameGridColumn,
            this.m_userGridColumn,
            this.m_dateGridColumn});
            this.m_gridView.GridControl = this.m_labelsGridControl;
            resources.ApplyResources(this.m_gridView, "m_gridView");
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.OptionsCustomization.AllowFilter = false;
            this.m_gridView.OptionsCustomization.AllowGroup = false;
            this.m_gridView.OptionsNavigation.UseTabKey = false;
            this.m_gridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.m_gridView.OptionsView.ShowGroupPanel = false;
            this.m_gridView.OptionsView.ShowIndicator = false;
            this.m_gridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.m_gridView_PopupMenuShowing);
            this.m_gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.m_gridView_FocusedRowChanged);
            // 
            // m_labelNameGridColumn
            // 
            resources.ApplyResources(this.m_labelNameGridColumn, "m_labelNameGridColumn");
            this.m_labelNameGridColumn.FieldName = "Name";
            this.m_labelNameGridColumn.Name = "m_labelNameGridColumn";
            this.m_labelNameGridColumn.OptionsColumn.AllowEdit = false;
            this.m_labelNameGridColumn.OptionsColumn.AllowFocus = false;
            this.m_labelNameGridColumn.OptionsColumn.AllowMove = false;
            // 
            // m_userGridColumn
            // 
            resources.ApplyResources(this.m_userGridColumn, "m_userGridColumn");
            this.m_userGridColumn.FieldName = "User";
            this.m_userGridColumn.Name = "m_userGridColumn";
            this.m_userGridColumn.OptionsColumn.AllowEdit = false;
            this.m_userGridColumn.OptionsColumn.AllowFocus = false;
            this.m_userGridColumn.OptionsColumn.AllowMove = false;
            // 
            // m_dateGridColumn
            // 
            resources.ApplyResources(this.m_dateGridColumn, "m_dateGridColumn");
            this.m_dateGridColumn.FieldName = "CreateDate";
            this.m_dateGridColumn.Name = "m_dateGridColumn";
            this.m_dateGridColumn.OptionsColumn.AllowEdit = false;
            this.m_dateGridColumn.OptionsColumn.AllowFocus = false;
            this.m_dateGridColumn.OptionsColumn.AllowMove = false;
            // 
            // m_totalLabel
            // 
            resources.ApplyResources(this.m_totalLabel, "m_totalLabel");
            this.m_totalLabel.Name = "m_totalLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_totalLabel, ((bool)(resources.GetObject("m_totalLabel.ShowHelp"))));
            // 
            // m_editButton
            // 
            resources.ApplyResources(this.m_editButton, "m_editButton");
            this.m_editButton.Name = "m_editButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_editButton, ((bool)(resources.GetObject("m_editButton.ShowHelp"))));
            this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
            // 
            // LabelsForm
            // 
            this.AcceptButton = this.m_closeButton;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_closeButton;
            this.Controls.Add(this.m_editButton);
            this.Controls.Add(this.m_totalLabel);
            this.Controls.Add(this.m_labelsGridControl);
            this.Controls.Add(this.m_propertiesGroupBox);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.m_deleteButton);
            this.Controls.Add(this.m_newButton);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_label_view.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = SERVICE_NAME;
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            ((System.ComponentModel.ISupportInitialize)(this.m_propertiesGroupBox)).EndInit();
            this.m_propertiesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_labelCommentTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_labelsGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region events handlers
        /// <summary>
        /// Event handler for New label button click
        /// </summary>
        private void m_newButton_Click(object sender, System.EventArgs e)
        {
            // RootFolder makes a fresh server request on each read. The list is reloaded
            // afterwards, whether or not a label was actually added.
            AddLabelCommand.AddLabel(m_viewModel.RootFolder);
            //populate the label list
            RefreshLabelsList();
        }

        /// <summary>
        /// Event handler for delete button click
        /// </summary>
        private void m_deleteButton_Click(object sender, System.EventArgs e)
        {
            //get the selected label from the grid
            int selectedRow = m_gridView.FocusedRowHandle;
            // No focused row (for example, an empty grid) means there is nothing to delete, so the
            // dialog is skipped.
            if (selectedRow == GridControl.InvalidRowHandle)
                return;
            else
                m_viewModel.SelectedLabel = (Label)m_gridView.GetRow(selectedRow);
            
            //warm the user
            DialogResult dlgResult = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(string.Format(Resource.labelDeleteWarning, m_viewModel.SelectedLabel.Name), Resource.labelDeleteWarningCaption, ButtonConfiguration.YesNo);
            
            // Any answer other than Yes leaves the label and the grid untouched, though
            // SelectedLabel has already been updated.
            if (dlgResult == DialogResult.Yes)
            {
                // Now that we've got the user's approval, delete teh label.
                try
                {
                    // The bool result is ignored; it is false only for a null label, and server
                    // failures arrive as exceptions instead.
                    m_viewModel.DeleteLabel(m_viewModel.SelectedLabel);
                    // RefreshLabelsList calls SetButtonsStatus again after rebinding, so the final
                    // button state reflects the new row count.
                    SetButtonsStatus();
                    //populate the label list
                    RefreshLabelsList();
                }
                catch (VaultServiceErrorException ex)
                {
                    // The grid is reloaded even on failure, so it shows what the server holds
                    // before the exception leaves the click handler.
                    SetButtonsStatus();
                    //populate the label list
                    RefreshLabelsList();
                    throw ex;
                }
               
            }
        }

        /// <summary>
        /// Event handler for Restore button click
        /// </summary>
        private void m_RestoreBttn_Click(object sender, System.EventArgs e)
        {
            //warn the user
            DialogResult dlgResult = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(string.Format(Resource.labelRestoreWarning), Resource.labelRestoreWarningCaption, ButtonConfiguration.YesNo);
            // Confirmation is asked before the selection is checked, so with no focused row the
            // user confirms and then nothing happens.
            if (dlgResult == DialogResult.Yes)
            {
                //get the selected label from the grid
                int selectedRow = m_gridView.FocusedRowHandle;
                if (selectedRow == GridControl.InvalidRowHandle)
                    return;
                else
                    m_viewModel.SelectedLabel = (Label)m_gridView.GetRow(selectedRow);
                // Null (no label) and an empty list are both treated as "nothing to restore".
                List<FilePath> filePathList = m_viewModel.GetFilePathsForLabel(m_viewModel.SelectedLabel);
                if (filePathList == null || filePathList.Count == 0)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.labelEmptyRestoreError, Resource.labelRestoreErrorCaption);
                }
                else
                {
                    try
                    {
                        // Disabling the form blocks further clicks while subscribers work. The
                        // finally block re-enables it even if a subscriber throws.
                        this.Enabled = false;
                        // With no subscriber the click does nothing beyond the checks, but the
                        // form is still re-enabled and activated.
                        if (RestoreLabelsEventHandler != null)
                        {
                            RestoreLabelsEventHandler(m_viewModel.SelectedLabel);
                        }
                    }
                    finally
                    {
                        this.Enabled = true;
                    }
                }

                // Runs after either the error message or the restore, bringing this dialog back to
                // the front.
                this.Activate(); // Set Focus to the Label form
            }
        }

        /// <summary>
        /// Event handler for pack and go button
        /// </summary>
        private void m_PackAndGoButton_Click(object sender, System.EventArgs e)
        {
            //get the selected label from the grid
            int selectedRow = m_gridView.FocusedRowHandle;
            if (selectedRow == GridControl.InvalidRowHandle)
                return;
            else
                m_viewModel.SelectedLabel = (Label)m_gridView.GetRow(selectedRow);
            // Same empty check as restore, but without a confirmation prompt and without disabling
            // the form around the event.
            List<FilePath> filePathList = m_viewModel.GetFilePathsForLabel(m_viewModel.SelectedLabel);
            if (filePathList == null || filePathList.Count == 0)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.labelEmptyPackAndGoError, Resource.labelPackAndGoErrorCaption);
                return;
            }
            // Subscribers do the work. If none are attached, a label with files produces no
            // visible result.
            if (PackAndGoLabelsEventHandler != null)
            {
                PackAndGoLabelsEventHandler(m_viewModel.SelectedLabel);
            }
        }

        /// <summary>
        /// Sets the enable/disable status of Delete, PAG and Restore buttons
        /// </summary>
        private void SetButtonsStatus()
        {
            //check if the label grid is empty
            if (m_gridView.RowCount > 0)
            {
                // Depends only on whether rows exist, not on which row is focused. The edit button
                // is handled separately in RefreshLabelProperties.
                m_deleteButton.Enabled = true;
                m_PackAndGoButton.Enabled = true;
                m_RestoreBttn.Enabled = true;
            }
            else
            {
                m_deleteButton.Enabled = false;
                m_PackAndGoButton.Enabled = false;
                m_RestoreBttn.Enabled = false;
            }  
        }

        /// <summary>
        /// Event delegate called when the 
        /// focused view changed in the list grid
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argumengs</param>
        private void m_gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Keeps the details panel and SelectedLabel in step with each row change, including
            // changes caused by sorting or rebinding.
            RefreshLabelProperties();
        }

        /// <summary>
        /// Refreshes the properties of the selected grid value
        /// </summary>
        private void RefreshLabelProperties()
        {
            //check if the label grid is empty
            if (m_gridView.RowCount > 0)
            {
                // Edit is enabled whenever rows exist, even if no data row ends up focused.
                m_editButton.Enabled = true;
                int selectedRow = m_gridView.FocusedRowHandle;
                // Returns without clearing, so the panel keeps whatever it showed before.
                if (selectedRow == GridControl.InvalidRowHandle)
                {
                    return;
                }
                else
                    if (selectedRow > -1)
                    {
                        // check if the selected object is really a label object
                        m_viewModel.SelectedLabel = (Label)m_gridView.GetRow(selectedRow);
                        // Only a real data row fills the panel. A null row falls through to
                        // ClearLabelProperties.
                        if (m_viewModel.SelectedLabel != null)
                        {
                            m_labelName.Text = m_viewModel.SelectedLabel.Name;
                            m_labelCreator.Text = m_viewModel.SelectedLabel.User;
                            // Formatted with the current culture's default date and time pattern.
                            m_labelTime.Text = m_viewModel.SelectedLabel.CreateDate.ToString();
                            m_labelFilesNumber.Text = m_viewModel.SelectedLabel.FileCount.ToString();
                            // Converts bare line feeds to CRLF so the memo control shows the
                            // comment's line breaks.
                            m_labelCommentTextBox.Text = m_viewModel.SelectedLabel.Comment.Replace("\n", "\r\n");
                            // Returning here skips the clearing at the end, which runs only when
                            // no label could be shown.
                            return;
                        }
                    }
            }
            else
            {
                m_editButton.Enabled = false;
            }
            // Reached for an empty grid, a negative (non-data) row handle, or a null row.
            ClearLabelProperties();
        }

        /// <summary>
        /// Clears the label properies fields
        /// </summary>
        private void ClearLabelProperties()
        {
            // Empties the detail fields without touching the buttons or SelectedLabel.
            m_labelName.Text = string.Empty;
            m_labelCreator.Text = string.Empty;
            m_labelTime.Text = string.Empty;
            m_labelFilesNumber.Text = string.Empty;
            m_labelCommentTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Takes all Lables and refreshes the grid with them.
        /// </summary>
        private void RefreshLabelsList()
        {
            // AllLabels calls the server on each read, so the result is kept locally for both
            // binding and the count.
            List<Label> labels = m_viewModel.AllLabels;
            //display them in the list
            m_labelsGridControl.BeginUpdate();
            // Each refresh binds a new list, replacing the previous one. BeginUpdate/EndUpdate
            // batch the change into one repaint.
            m_labelsGridControl.DataSource = labels;
            m_labelsGridControl.EndUpdate();
            // Force this list refresh
            m_labelsGridControl.RefreshDataSource();
            // set the status of the buttons
            SetButtonsStatus();
            // Refresh the properties fields
            RefreshLabelProperties();
            //update the text in the total lables label
            m_totalLabel.Text = string.Format(Resource.totalLabels, labels.Count.ToString());
        }

        /// <summary>
        /// Event handler for Help button click
        /// </summary>
        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            // Help for the dialog itself; the keyword and navigator are set in
            // InitializeComponent.
            ShowHelp();
        }

        /// <summary>
        /// Event handler for Edit button click
        /// </summary>
        private void m_editButton_Click(object sender, System.EventArgs e)
        {
            //get the selected label from the grid
            int selectedRow = m_gridView.FocusedRowHandle;
            if (selectedRow == GridControl.InvalidRowHandle)
                return;
            else
                m_viewModel.SelectedLabel = (Label)m_gridView.GetRow(selectedRow);

            // Edit failures are handled like delete failures: the list is reloaded and focus
            // restored, then the exception propagates.
            try
            {
                EditLabelCommand.EditLabel(m_viewModel.SelectedLabel);
                //populate the label list and keep the selection
                RefreshLabelsList();
                // Focus is restored by row position, not by label. If the edit moves the label in
                // the sorted order, a different label at that position gets focus.
                m_gridView.FocusedRowHandle = selectedRow;
            }
            catch (VaultServiceErrorException ex)
            {
                RefreshLabelsList();
                m_gridView.FocusedRowHandle = selectedRow;
                throw ex;
            }
        }
        #endregion

        #region data model
        /// <summary>
        /// Represents the model members and functions
        /// </summary>
        public class ViewModel
        {
            #region members
            /// <summary>
            /// Currently selected label
            /// </summary>
            Label m_selectedLabel;
            #endregion

            #region constructor
            public ViewModel()
            {
            }
            #endregion
            #region properties

            /// <summary>
            /// Returns a list of all labels
            /// </summary>
            public List<Label> AllLabels
            {
                // Not cached; each read issues a new request and returns a new list.
                get
                {
                    return RequestWrapper.GetAllLabelsRequestWrapper();
                }
            }

            /// <summary>
            /// Returns and sets the selected label
            /// </summary>
            public Label SelectedLabel
            {
                get
                {
                    return m_selectedLabel;
                }
                set
                {
                    m_selectedLabel = value;
                }
            }

            /// <summary>
            /// Returns the root folder
            /// </summary>
            public Folder RootFolder
            {
                get
                {
                    // Also fetched anew on each read.
                    return RequestWrapper.GetRootFolderRequestWrapper();
                }
            }
            #endregion
            #region methods
            /// <summary>
            /// Returns the list of file paths for the given label
            /// </summary>
            /// <param name="label">the label to get the file paths for</param>
            /// <returns>list of file paths</returns>
            public List<FilePath> GetFilePathsForLabel(Label label)
            {
                // Null input gives null rather than an empty list; the form's handlers treat both
                // the same.
                if (label == null)
                    return null;

                return RequestWrapper.GetFilePathsForLabelRequestWrapper(label);
            }

            /// <summary>
            /// Deletes the given label
            /// </summary>
            /// <param name="label">the label to delete</param>
            /// <returns>true if succeded
            /// false otherwise</returns>
            public bool DeleteLabel (Label label)
            {
                // A null label returns false without contacting the server.
                if (label == null)
                    return false;

                RequestWrapper.DeleteLabelRequestWrapper(label);
                
                // True means only that the request returned without throwing.
                return true;
            }
            #endregion
        }
        #endregion

        #region helper method
        /// <summary>
        /// Obtains the context menu item (DevExpress component) with given id
        /// </summary>
        /// <param name="menu">DevExpress menu component</param>
        /// <param name="id">the object name to find</param>
        /// <returns>the menu item</returns>
        private DevExpress.Utils.Menu.DXMenuItem GetItemByStringId(DevExpress.Utils.Menu.DXPopupMenu menu,
            DevExpress.XtraGrid.Localization.GridStringId id) 
        {
            // The popup menu is treated as a submenu so its items can be listed. Items are matched
            // by caption against the active localizer's text for the id, so the match works in any
            // UI language.
            foreach (DevExpress.Utils.Menu.DXMenuItem item in ((DevExpress.Utils.Menu.DXSubMenuItem)menu).Items)
            {
                if (item.Caption == DevExpress.XtraGrid.Localization.GridLocalizer.Active.GetLocalizedString(id))
                {
                    return item;
                }
            }
            // Null when no caption matches, for example when that item is absent from the menu, so
            // callers must check.
            return null;
        }
        #endregion

        #region control template handlers
        /// <summary>
        /// Event handler for the PopupMenuShowing event, which hids content menu items (Group By, etc.).
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void m_gridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            // Only the column-header menu is changed; other grid menus show as they are.
            if (e.MenuType == GridMenuType.Column)
            {
                // Hiding these items matches the AllowGroup and ShowGroupPanel settings, which
                // disable grouping on the view.
                DevExpress.Utils.Menu.DXMenuItem groupByThisColumn = GetItemByStringId(e.Menu, GridStringId.MenuColumnGroup);
                if (groupByThisColumn != null)
                    groupByThisColumn.Visible = false;
                DevExpress.Utils.Menu.DXMenuItem showGroupBox = GetItemByStringId(e.Menu, GridStringId.MenuColumnShowGroupPanel);
                if (showGroupBox != null)
                    showGroupBox.Visible = false;
                
                DevExpress.Utils.Menu.DXMenuItem groupBy = GetItemByStringId(e.Menu, GridStringId.PopupFilterBuilderGroup);
                if (groupBy != null)
                    groupBy.Visible = false;

                // Filtering is disabled by AllowFilter, so its editor entry is hidden as well.
                DevExpress.Utils.Menu.DXMenuItem onDemandFilterEditor = GetItemByStringId(e.Menu, GridStringId.MenuColumnOnDemandFilterEditor);
                if (onDemandFilterEditor != null)
                    onDemandFilterEditor.Visible = false;
            }
        }
        #endregion

        #region private members
        /// <summary>
        /// Disposed in Dispose only when non-null.
        /// </summary>
        private System.ComponentModel.Container components;
        private DevExpress.XtraEditors.SimpleButton m_closeButton;
        private System.Windows.Forms.Label label13;
        private DevExpress.XtraEditors.SimpleButton m_deleteButton;
        private DevExpress.XtraEditors.SimpleButton m_newButton;
        private DevExpress.XtraEditors.SimpleButton m_RestoreBttn;
        private DevExpress.XtraEditors.SimpleButton m_PackAndGoButton;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraEditors.GroupControl m_propertiesGroupBox;
        private DevExpress.XtraEditors.MemoEdit m_labelCommentTextBox;
        private System.Windows.Forms.Label m_labelFilesNumber;
        private System.Windows.Forms.Label m_labelTime;
        private System.Windows.Forms.Label m_labelCreator;
        private System.Windows.Forms.Label m_labelName;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label4;
        private DevExpress.XtraGrid.GridControl m_labelsGridControl;
        private DevExpress.XtraGrid.Columns.GridColumn m_labelNameGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn m_dateGridColumn;
        /// <summary>
        /// Main view of m_labelsGridControl; its column order Name, User, CreateDate is what the
        /// constructor's index 1 refers to.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        private DevExpress.XtraGrid.Columns.GridColumn m_userGridColumn;
        /// <summary>
        /// Shows the count of labels from the last RefreshLabelsList, formatted with the
        /// totalLabels resource.
        /// </summary>
        private System.Windows.Forms.Label m_totalLabel;
        /// <summary>
        /// Its enabled state is set by RefreshLabelProperties, not SetButtonsStatus.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton m_editButton;
        #endregion
    }
}
