using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Connectivity.Explorer.Framework;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    ///  The form that is used to undo checkout on selected files and related files (if any).
    /// </summary>
    public class UndoCheckOutForm : XtraExplorerDialog
    {
        #region Controls
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private DevExpress.XtraEditors.SimpleButton m_cancelButton;

        // Container for all of the contained controls
        private System.ComponentModel.Container components = null;
        
        // A check box that handles user action on local copy replacing
        private DevExpress.XtraEditors.CheckEdit m_replaceLocalCopyCheckBox;
        // A check box that handles user action on Local Copy deletion
        private DevExpress.XtraEditors.CheckEdit m_deleteLocalCopyCheckBox;

        private EntityRestrictionManager m_restrictionManager;


        // Manages the popup messages
        private MessageBarController m_messageBarController;

        // Used to disable controls: fileView and buttons when the file view is updating
        private Connectivity.Common.Utils.ControlsEnabledChanger m_controlDisabler;

        private DevExpress.XtraEditors.GroupControl m_groupBox;

        private FileRelationshipGrid m_fileRelationshipGrid;
        #endregion

        #region Members
        // The view model of the form
        private Connectivity.Explorer.Document.ViewModel.UndoCheckOut m_viewModel;

        #endregion

        #region Constructor and Initialize
        /// <summary>
        /// Initializes a new instance of the <see cref="UndoCheckOutForm"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public UndoCheckOutForm(ViewModel.UndoCheckOut viewModel)
        {
            // The view model must be assigned before InitializeRelationshipGrid runs, because the
            // grid setup reads its relationship configuration and gatherer.
            this.m_viewModel = viewModel;
            InitializeComponent();

            Shown += new EventHandler(UndoCheckOutForm_Shown);

            // initialize the restriction manager
            m_restrictionManager = new EntityRestrictionManager();

            // initialize messageBarController
            m_messageBarController = new MessageBarController(PopupMessageBarControl, m_restrictionManager, Resource.checkInErrorWarningText);

            // Prepare the controls disabler
            InitializeControlDisabler();

            // Set values and parameters to fileRelationship grid
            InitializeRelationshipGrid();

            // The theme is applied last so it reaches every control created and configured above.
            SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }     

        private void UndoCheckOutForm_Shown(object sender, System.EventArgs e)
        {
            Connectivity.Explorer.Framework.PerformanceLoggingUtil.LogPerformanceMessage("UndoCheckOutForm_Shown");
        }
       
        #region InitializeRelationshipGrid methods
        // apply defined values such as settings of grid view
        private void InitializeRelationshipGrid()
        {
            // UndoCheckOut dialog has local path column and virtual folder column by default
            RelationshipGridColumns availableColumns = new RelationshipGridColumns();
            RelationshipGridColumn virtualFolderColumn = new VirtualFolderColumn();
            RelationshipGridColumn localPathColumn = new LocalPathIsCheckoutSpecFolderColumn();

            availableColumns.ListViewColumns.Add(virtualFolderColumn);
            availableColumns.ListViewColumns.Add(localPathColumn);

            // The provider service and a provider for this command are both optional. Without them
            // the grid keeps the two default columns added above.
            var providerService = Common.CommonApp.Instance.Services.Get<IRelationshipGridProviderService>();
            if (providerService != null && providerService.HasProvider(typeof(UndoCheckOutCommand)))
            {
                IRelationshipGridProvider provider = providerService.GetProvider(typeof(UndoCheckOutCommand));
                // Providers may add, remove or reorder columns, so this has to happen before
                // StartUp consumes the column set.
                provider.CustomizeGridColumns(availableColumns);
            }

            // Sets the default settings in the relationship file grid
            m_fileRelationshipGrid.SetDefaultSettings(m_viewModel.RelationshipConfiguration);

            // Sets the default view in the relationship file grid
            m_fileRelationshipGrid.SetDefaultView(ViewOption.FolderView);

            // Subscribe to the events for the fileRelationship grid
            m_fileRelationshipGrid.EntityCheckStateChanged += new FileRelationshipGrid.EntityCheckStateChangedDelegate(m_fileRelationshipGrid_EntityCheckStateChanged);
            // Added and removed entities drive the restriction manager, so files brought in by
            // relationship changes also get their inaccessible marking.
            m_fileRelationshipGrid.EntityCollectionChanged += m_fileRelationshipGrid_FileCollectionChanged;
            m_fileRelationshipGrid.UpdateViewStarted += new EventHandler(m_fileRelationshipGrid_UpdateViewStarted);
            m_fileRelationshipGrid.UpdateViewCompleted += new EventHandler(m_fileRelationshipGrid_UpdateViewCompleted);

            m_fileRelationshipGrid.RelationshipOptionsChangedEvent += new EventHandler(m_fileRelationshipGrid_RelationshipOptionsChangedEvent);

            UndoCheckOutFileLookAndFeelCustomizer lookAnfFeelCustomizer = new UndoCheckOutFileLookAndFeelCustomizer(this.m_viewModel, m_restrictionManager);
            lookAnfFeelCustomizer.IsThemed = true;
            // The context string identifies this dialog's grid customization and must stay stable
            // across releases.
            m_fileRelationshipGrid.Context = "CustomizableDialogUndoCheckOut";
            // StartUp comes after all event subscriptions so that the first population raises the
            // handlers above.
            m_fileRelationshipGrid.StartUp(m_viewModel.FileRelationshipGatherer, availableColumns, lookAnfFeelCustomizer, null);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of the container if it exists
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UndoCheckOutForm));
            this.m_replaceLocalCopyCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_deleteLocalCopyCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_groupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_fileRelationshipGrid = new Connectivity.Explorer.Document.FileRelationshipGrid();
            ((System.ComponentModel.ISupportInitialize)(this.m_replaceLocalCopyCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_deleteLocalCopyCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_groupBox)).BeginInit();
            this.m_groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_replaceLocalCopyCheckBox
            // 
            resources.ApplyResources(this.m_replaceLocalCopyCheckBox, "m_replaceLocalCopyCheckBox");
            this.m_replaceLocalCopyCheckBox.Name = "m_replaceLocalCopyCheckBox";
            this.m_replaceLocalCopyCheckBox.Properties.Caption = resources.GetString("m_replaceLocalCopyCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_replaceLocalCopyCheckBox, ((bool)(resources.GetObject("m_replaceLocalCopyCheckBox.ShowHelp"))));
            this.m_replaceLocalCopyCheckBox.CheckedChanged += new System.EventHandler(this.ReplaceLocalCopyCheckBox_CheckedChanged);
           
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            this.m_okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // m_deleteLocalCopyCheckBox
            // 
            resources.ApplyResources(this.m_deleteLocalCopyCheckBox, "m_deleteLocalCopyCheckBox");
            this.m_deleteLocalCopyCheckBox.Name = "m_deleteLocalCopyCheckBox";
            this.m_deleteLocalCopyCheckBox.Properties.Caption = resources.GetString("m_deleteLocalCopyCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_deleteLocalCopyCheckBox, ((bool)(resources.GetObject("m_deleteLocalCopyCheckBox.ShowHelp"))));
            this.m_deleteLocalCopyCheckBox.CheckedChanged += new System.EventHandler(this.DeleteLocalCopyCheckBox_CheckedChanged);
            // 
            // m_groupBox
            // 
            resources.ApplyResources(this.m_groupBox, "m_groupBox");
            this.m_groupBox.Controls.Add(this.m_fileRelationshipGrid);
            this.m_groupBox.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_groupBox.Name = "m_groupBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_groupBox, ((bool)(resources.GetObject("m_groupBox.ShowHelp"))));
            // 
            // m_fileRelationshipGrid
            // 
            this.m_fileRelationshipGrid.BindDesignVisualizationFilesToParent = false;
            resources.ApplyResources(this.m_fileRelationshipGrid, "m_fileRelationshipGrid");
            this.m_fileRelationshipGrid.IsIncludeAttachmentsOptionEnabled = false;
            this.m_fileRelationshipGrid.IsIncludeDependentsButtonVisible = true;
            this.m_fileRelationshipGrid.IsIncludeLibraryFilesSettingEnabled = false;
            this.m_fileRelationshipGrid.IsIncludeParentsButtonVisible = true;
            this.m_fileRelationshipGrid.IsIncludeRelatedDocsSettingEnabled = false;
            this.m_fileRelationshipGrid.IsSettingsButtonVisible = true;
            this.m_fileRelationshipGrid.IsStatusInfoVisible = true;
            this.m_fileRelationshipGrid.Name = "m_fileRelationshipGrid";
            this.m_fileRelationshipGrid.ShowCheckboxes = true;
            this.m_fileRelationshipGrid.ShowElementsContextMenu = true;
            this.m_helpProviderDialog.SetShowHelp(this.m_fileRelationshipGrid, ((bool)(resources.GetObject("m_fileRelationshipGrid.ShowHelp"))));
            this.m_fileRelationshipGrid.StatusInfo = "";
            this.m_fileRelationshipGrid.ViewControl = null;
            // 
            // UndoCheckOutForm
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_groupBox);
            this.Controls.Add(this.m_deleteLocalCopyCheckBox);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_replaceLocalCopyCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_expundocheckoutref.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "UndoCheckOutForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.UndoCheckOutForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_replaceLocalCopyCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_deleteLocalCopyCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_groupBox)).EndInit();
            this.m_groupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion


        #region private members
        // load a selected file and it's relations
        private void LoadFileAndRelations()
        {
            // Count() enumerates the gatherer's selection each time it is called, so it is read
            // once here and reused.
            int numSelectedFiles = m_viewModel.FileRelationshipGatherer.InitialSelectedFiles.Count();
            bool isFileSelected = numSelectedFiles != 0;
            // A link-container based selection proceeds even with zero selected files and falls
            // through to the multiple-files title.
            if (!isFileSelected && !m_viewModel.IsLinkContainerBased)
            {
                return;
            }

            // Set the title bar of the dialog
            if (!m_viewModel.IsLinkContainerBased && numSelectedFiles == 1)
            {
                // The name is wrapped in quotes. If the first item is null, the title shows an
                // empty pair of quotes rather than failing.
                string formName = Resource.singleQuotesString + m_viewModel.FileRelationshipGatherer.InitialSelectedFiles.First()?.ToString() + Resource.singleQuotesString;
                Text = String.Format(Resource.undoCheckOutDialogTitle, formName);
            }
            else
            {
                Text = String.Format(Resource.undoCheckOutDialogTitle, Resource.multipleFiles);
            }
        }

        // Make sure you can disable all controls when form is busy
        private void InitializeControlDisabler()
        { // Changes the control's behavior to 'Enabled' when the form is not busy and 
            // changes control's behavior to 'Disabled' whenever the form is busy.
            Control[] controlArray = new Control[]{ m_okButton, m_helpButton, 
                                                      m_deleteLocalCopyCheckBox, m_replaceLocalCopyCheckBox };

            // The cancel button is left out, so the user can still close the dialog while the grid
            // is updating.
            m_controlDisabler = new Common.Utils.ControlsEnabledChanger(controlArray);
        }

       

        // Persist the new relationship configuration to the preference file. 
        // This ensures that the new relationship configuration will be 
        // maintained the next time the dialog starts up.
        private void m_fileRelationshipGrid_RelationshipOptionsChangedEvent(object sender, EventArgs e)
        {
            // This key must match the one the dialog's saved relationship options are read back
            // from. Renaming it drops the user's stored options.
            RelationshipOptionsPreferences.Set(RelationshipOptionsPerferenceCategory.UndoCheckOutDialog,
                                                m_fileRelationshipGrid.CurrentRelationshipConfiguration, false);
        }

        private void m_fileRelationshipGrid_FileCollectionChanged(object sender, FileRelationshipGrid.EntityCollectionChangedEventArgs args)
        {
            // Batching the updates means the message bar's summary text and tooltip are recomputed
            // once, after all removals and additions.
            m_restrictionManager.BeginUpdate();

            // Remove the deleted files from the restriction manager
            foreach (var removedFile in args.RemovedEntities)
            {
                // The cast assumes the grid only reports file versions; any other entity type
                // throws InvalidCastException.
                m_restrictionManager.RemoveRestriction((Connectivity.Services.Document.FileVersion) removedFile);
            }

            // add restriction for the manually added file
            foreach (var addedFile in args.AddedEntities)
            {
                // Only added files are checked, because files already present were evaluated when
                // they were added.
                CheckErrorMessage((Connectivity.Services.Document.FileVersion)addedFile);
            }

            // need to end update last so if one file has errors and the other have not
            // the generic text and the tool tip should be updated
            m_restrictionManager.EndUpdate();
        }

        /// <summary>
        /// The only restriction recorded is for cloaked files. Null input and accessible files
        /// leave the manager unchanged.
        /// </summary>
        private void CheckErrorMessage(Connectivity.Services.Document.FileVersion fileVersion)
        {
            if (fileVersion == null)
            {
                return;
            }

            string error = string.Empty;

            //file is inaccessible
            bool fileIsInaccessible = fileVersion.File.Cloaked;
            if (fileIsInaccessible)
            {
                error = Resource.fileIsInaccessible;
                // Information type marks the file without blocking OK; the lock check in
                // okButton_Click is the only blocker.
                m_restrictionManager.AddOrUpdateRestriction(fileVersion, error, RestrictionType.Information);
            }
        }

        #region FileRelationship grid event handling methods
        // make changes in the restriction manager based on the file relationship grid's checkbox states
        private void m_fileRelationshipGrid_EntityCheckStateChanged(object sender, FileRelationshipGrid.EntityCheckStateChangedEventArgs e)
        {
            // update restriction manager
            foreach (long fileId in e.EntityCheckStates.Keys)
            {
                // Checked files keep their restriction visible and unchecked ones are suppressed,
                // so messages only cover files that will actually be processed.
                bool checkState = e.EntityCheckStates[fileId];
                // suppress error if checked
                m_restrictionManager.UpdateSuppression(fileId, !checkState);

            }
        }

        // disable controls when relationship grid is updating
        private void m_fileRelationshipGrid_UpdateViewStarted(object sender, EventArgs e)
        {
            // OK and the local-copy options stay disabled until the view completes, so OK cannot
            // act on a partly built checked set.
            m_controlDisabler.SetControlsEnabledProperty(false);
        }

        // enable controls after the relationship grid is done updating
        private void m_fileRelationshipGrid_UpdateViewCompleted(object sender, EventArgs e)
        {
            m_controlDisabler.ResetControlsEnabledProperty();

            // if a button other than the OK button has the focus, move the focus to the OK button
            IButtonControl activeButton = ActiveControl as IButtonControl;

            // Focus returns to OK only when another button holds it, so focus left in the grid is
            // not taken away.
            if (activeButton != null && activeButton != this.m_okButton)
            {
                // Set the OK button as the focused button
                m_okButton.Focus();
            }
        }
        #endregion
        #endregion

        #region Dialog event handling methods
        // Action when 'OK' button is clicked
        private void okButton_Click(object sender, EventArgs e)
        {
            // make sure user has selected some files
            if (m_fileRelationshipGrid.CheckedEntities == null
                || m_fileRelationshipGrid.CheckedEntities.Count <= 0)
            {
                string text = Resource.noSelectedFilesError;
                string caption = Resource.noSelectedFilesCaption;

                // Yes abandons the operation by closing as cancelled. No or Cancel keep the dialog
                // open so the user can check files.
                DialogResult result = Library.ShowMessage(text, caption, ButtonConfiguration.YesNoCancel);

                if (result == DialogResult.Yes)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
                else
                {
                    // The OK button's designer DialogResult is OK, so resetting it to None is what
                    // stops the form from closing.
                    this.DialogResult = DialogResult.None;
                }

                return;
            }

            // find the corresponding EnhancedHierarchyItem that the user selected
            List<EnhancedHierarchyItem> selectedFilesToUndoCheckOut = GathererHelper.GetEnhanceHirarchyItemsByFileVersionsFromGatherer(m_viewModel.FileRelationshipGatherer,
                                                                                               m_fileRelationshipGrid.CheckedEntities);
            // The selection is stored before the lock check and stays set even when the dialog is
            // kept open below.
            m_viewModel.SelectedFiles = selectedFilesToUndoCheckOut;

            //check for file lock before we delete our local copy
            List<EnhancedHierarchyItem> openFilesToDelete = new List<EnhancedHierarchyItem>();
            foreach (EnhancedHierarchyItem item in m_viewModel.SelectedFiles)
            {
                // Locks only matter when the local copy will be replaced or deleted. Otherwise no
                // file is probed and OK always succeeds.
                if (m_viewModel.ReplaceLocalCopyState || m_viewModel.DeleteLocalCopyState)
                {
                    // A file that cannot be opened for write, for example because an application
                    // has it open, would make replacing or deleting the local copy fail.
                    if (Common.FileSystemRequest.IsFileLocked(item.LocalPath, System.IO.FileAccess.Write))
                    {
                        openFilesToDelete.Add(item);
                    }
                }
            }

            if (openFilesToDelete.Count > 0)
            {
                ArrayList errors = new ArrayList(openFilesToDelete.Count);
                foreach (var item in openFilesToDelete)
                {
                    string error = string.Format(Resource.noFilePermission, item.File.Name);
                    errors.Add(new RestrictionsDialog.RestrictionReasonPair(item.File.Name, error));
                }

                RestrictionsDialog restrictionsDialog = new RestrictionsDialog(errors);
                // The item list appears only for two or more files. A single file's reason is
                // placed in the message instead.
                restrictionsDialog.ItemsDisplay = errors.Count > 1;

                string formTitle;
                string message;
                if (errors.Count == 1)
                {
                    formTitle = Resource.undoCheckoutRestrictionTitle;
                    // With exactly one error, the reason text is formatted straight into the
                    // message, so that file's name appears in the body.
                    var temp = errors[0] as RestrictionsDialog.IRestrictionReasonPair;
                    message = String.Format(Resource.undoCheckoutRestrictionInfo, temp.Restriction);
                }
                else
                {
                    formTitle = Resource.undoCheckoutRestrictionTitlePlural;
                    message = Resource.undoCheckoutRestrictionInfoPlural;
                }

                var messageHeader = Resource.undoCheckoutRestrictionWarning;
                var listHeader = Resource.undoCheckoutRestrictionListing;
                restrictionsDialog.SetMessagesExplicit(formTitle, message, messageHeader, listHeader);
                restrictionsDialog.ShowDialog();
                restrictionsDialog.Dispose();
                // Any locked file keeps the dialog open and nothing proceeds. Unlocked files in
                // the same selection are not processed separately.
                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
            // This runs for both the blocked and the accepted outcome, but not for the early
            // return on an empty selection.
            Explorer.Framework.PerformanceLoggingUtil.LogPerformanceMessage("UndoCheckOutForm_OKButtonClicked");
        }

        // Action when 'Help' button is clicked
        private void helpButton_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        // Action when the form is loaded
        private void UndoCheckOutForm_Load(object sender, System.EventArgs e)
        {
            // Load the files into the warning grid
            LoadFileAndRelations();
        }

        // set the undoCheckOut dialog's states and the relationship configuration
        private void ReplaceLocalCopyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Replace and delete are mutually exclusive. Clearing the other box fires its own
            // handler, which writes the same states again.
            if (m_replaceLocalCopyCheckBox.Checked)
            {
                m_deleteLocalCopyCheckBox.Checked = false;
            }
            // Both states are written from the boxes so the view model matches the UI whichever
            // box changed; both may end up false.
            m_viewModel.ReplaceLocalCopyState = m_replaceLocalCopyCheckBox.Checked;
            m_viewModel.DeleteLocalCopyState = m_deleteLocalCopyCheckBox.Checked;

        }

        // set the undoCheckOut dialog's states and the relationship configuration
        private void DeleteLocalCopyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the replace handler so that at most one of the two local-copy options is
            // ever checked.
            if (m_deleteLocalCopyCheckBox.Checked)
            {
                m_replaceLocalCopyCheckBox.Checked = false;
            }
            m_viewModel.ReplaceLocalCopyState = m_replaceLocalCopyCheckBox.Checked;
            m_viewModel.DeleteLocalCopyState = m_deleteLocalCopyCheckBox.Checked;
        }

        #endregion
    }
}
