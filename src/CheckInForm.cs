/*
 * Runs the check-in dialog, where the user picks which files to check in and sets the
 * keep-checked-out, delete-local-copy and comment options. The view-model constructor creates a
 * restriction manager, a message bar and a control disabler, then starts the relationship grid
 * from the view model's gatherer. The grid's events add, remove or suppress restrictions and lock
 * the dialog's controls while the grid refreshes. On OK, the checked entities are turned into
 * hierarchy items and written back to the view model with the option states and comment. The
 * nested customizer classes decide, for each file in the grid, its text colour, tooltip, initial
 * check state and whether that check can change, based on cloaking, checkout owner and checkout
 * machine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DevExpress.XtraEditors;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraGrid.Layout;
using DevExpress.XtraLayout;
using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework.Internal;
using Connectivity.Request.Foundation.Shared;

using Connectivity.Request.Foundation.Currency;
using Connectivity.Common.Utils;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document
{
	public class CheckInForm : XtraExplorerDialog
	{
		private System.ComponentModel.IContainer components;

        private SimpleButton m_helpButton;
        private SimpleButton m_okButton;
        private SimpleButton m_cancelButton;
		private LabelControl m_label2;
        private CheckEdit m_keepCheckedOutCheckBox;
        private GroupControl m_groupBox;

        private FileRelationshipGrid m_fileRelationshipGrid;
        /// <summary>
        /// Supplies the relations, gatherer and selection counts the dialog starts from, and
        /// receives the user's choices in okButton_Click.
        /// </summary>
        private Connectivity.Explorer.Document.ViewModel.CheckIn m_viewModel;
        /// <summary>
        /// Shared by the message bar controller and the grid customizer, so a restriction added or
        /// suppressed here changes both the message bar and the grid's red text and tooltips.
        /// </summary>
        private EntityRestrictionManager m_restrictionManager;
		private MessageBarController m_messageBarController;
        private DevExpress.XtraBars.BarManager m_barManager;
        private CheckEdit m_deleteLocalCopyCheckBox;
        private MemoEdit m_commentTextBox;

        /// <summary>
        /// Created before the grid starts, because the grid's update events use it to lock and
        /// restore the option controls.
        /// </summary>
        private Common.Utils.ControlsEnabledChanger m_controlDisabler;
	
		/// <summary>
		/// The components container also owns the bar manager, because the bar manager was built
		/// with it, so both are released before the base form is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Builds the controls from the form's resources. The OK button carries DialogResult.OK, so
        /// a click closes the dialog unless okButton_Click changes DialogResult. Enter and Escape
        /// map to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckInForm));
            this.m_keepCheckedOutCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_label2 = new DevExpress.XtraEditors.LabelControl();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_groupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_fileRelationshipGrid = new Connectivity.Explorer.Document.FileRelationshipGrid();
            this.m_barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.m_deleteLocalCopyCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_commentTextBox = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_keepCheckedOutCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_groupBox)).BeginInit();
            this.m_groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_deleteLocalCopyCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_commentTextBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_keepCheckedOutCheckBox
            // 
            resources.ApplyResources(this.m_keepCheckedOutCheckBox, "m_keepCheckedOutCheckBox");
            this.m_keepCheckedOutCheckBox.Name = "m_keepCheckedOutCheckBox";
            this.m_keepCheckedOutCheckBox.Properties.Caption = resources.GetString("m_keepCheckedOutCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_keepCheckedOutCheckBox, ((bool)(resources.GetObject("m_keepCheckedOutCheckBox.ShowHelp"))));
            this.m_keepCheckedOutCheckBox.CheckedChanged += new System.EventHandler(this.KeepCheckedOutCheckBox_CheckedChanged);
            // 
            // m_label2
            // 
            resources.ApplyResources(this.m_label2, "m_label2");
            this.m_label2.Name = "m_label2";
            this.m_helpProviderDialog.SetShowHelp(this.m_label2, ((bool)(resources.GetObject("m_label2.ShowHelp"))));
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
            // m_groupBox
            // 
            resources.ApplyResources(this.m_groupBox, "m_groupBox");
            this.m_groupBox.Controls.Add(this.m_fileRelationshipGrid);
            this.m_groupBox.GroupStyle = DevExpress.Utils.GroupStyle.Card;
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
            // m_barManager
            // 
            this.m_barManager.DockingEnabled = false;
            this.m_barManager.Form = this;
            // 
            // m_deleteLocalCopyCheckBox
            // 
            resources.ApplyResources(this.m_deleteLocalCopyCheckBox, "m_deleteLocalCopyCheckBox");
            this.m_deleteLocalCopyCheckBox.Name = "m_deleteLocalCopyCheckBox";
            this.m_deleteLocalCopyCheckBox.Properties.Caption = resources.GetString("m_deleteLocalCopyCheckBox.Properties.Caption");
            this.m_helpProviderDialog.SetShowHelp(this.m_deleteLocalCopyCheckBox, ((bool)(resources.GetObject("m_deleteLocalCopyCheckBox.ShowHelp"))));
            this.m_deleteLocalCopyCheckBox.CheckedChanged += new System.EventHandler(this.DeleteLocalCopyCheckBox_CheckedChanged);
            // 
            // m_commentTextBox
            // 
            resources.ApplyResources(this.m_commentTextBox, "m_commentTextBox");
            this.m_commentTextBox.Name = "m_commentTextBox";
            this.m_commentTextBox.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            // 
            // CheckInForm
            // 
            this.AcceptButton = this.m_okButton;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_deleteLocalCopyCheckBox);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_label2);
            this.Controls.Add(this.m_keepCheckedOutCheckBox);
            this.Controls.Add(this.m_groupBox);
            this.Controls.Add(this.m_commentTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.HelpKeyword = "ID_expcheckinfilesref.htm";
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "CheckInForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.CheckInForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_keepCheckedOutCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_groupBox)).EndInit();
            this.m_groupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_deleteLocalCopyCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_commentTextBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		/// <summary>
		/// Builds only the controls and theme. It sets no view model, restriction manager, control
		/// disabler or grid startup, so CheckInForm_Load returns at once and no grid events are
		/// subscribed.
		/// </summary>
		public CheckInForm()
		{
			InitializeComponent();

           // The Shown handler only writes a performance log entry.
           this.Shown += new EventHandler(CheckInForm_Shown);
           SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
		}

        void CheckInForm_Shown(object sender, EventArgs e)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("CheckInForm_Shown");
        }

        /// <summary>
        /// Order matters here: the view model and restriction manager must exist before the message
        /// bar and grid use them, and the control disabler must exist before the grid starts and
        /// can raise its update events.
        /// </summary>
        public CheckInForm( Connectivity.Explorer.Document.ViewModel.CheckIn viewModel)
        {
            InitializeComponent();

            m_viewModel = viewModel;
            m_restrictionManager = new EntityRestrictionManager();
            m_messageBarController = new MessageBarController(this.PopupMessageBarControl, m_restrictionManager, Resource.checkInErrorWarningText);
            InitializeControlDisabler();
            InitializeRelationshipGrid(); 

            SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }

        private void InitializeRelationshipGrid()
        {
            // Adds two extra list columns to the default set.
            RelationshipGridColumns columns = new RelationshipGridColumns();
            RelationshipGridColumn virtualFolder = new VirtualFolderColumn();
            RelationshipGridColumn localPathIsCheckoutSpecFolder = new LocalPathIsCheckoutSpecFolderColumn();
            columns.ListViewColumns.Add(virtualFolder);
            columns.ListViewColumns.Add(localPathIsCheckoutSpecFolder);

            IRelationshipGridProviderService relationshipGridProviderService = CommonApp.Instance.Services.Get<IRelationshipGridProviderService>();
            // Without the service, or without a provider registered for CheckInCommand, the grid
            // keeps just these columns.
            if (relationshipGridProviderService != null && relationshipGridProviderService.HasProvider(typeof(CheckInCommand)))
            {
                IRelationshipGridProvider relationshipGridProvider = relationshipGridProviderService.GetProvider(typeof(CheckInCommand));
                relationshipGridProvider.CustomizeGridColumns(columns);
            }

            // Relationship settings come from the view model, and the grid opens in folder view.
            m_fileRelationshipGrid.SetDefaultSettings(m_viewModel.Relations);
            m_fileRelationshipGrid.SetDefaultView(ViewOption.FolderView);

            m_fileRelationshipGrid.EntityCheckStateChanged += new FileRelationshipGrid.EntityCheckStateChangedDelegate(m_fileRelationshipGrid_EntityCheckStateChanged);
            m_fileRelationshipGrid.EntityCollectionChanged += new FileRelationshipGrid.EntityCollectionChangedDelegate(m_fileRelationshipGrid_FileCollectionChanged);

            m_fileRelationshipGrid.UpdateViewStarted += new EventHandler(m_fileRelationshipGrid_UpdateViewStarted);
            m_fileRelationshipGrid.UpdateViewCompleted += new EventHandler(m_fileRelationshipGrid_UpdateViewCompleted);

            // subscribe to populate/sync Relationships Options preferences
            m_fileRelationshipGrid.RelationshipOptionsChangedEvent += new EventHandler(this.m_fileRelationshipGrid_RelationshipOptionsChangedEvent);

            // The customizer gets the same restriction manager the grid event handlers update, so
            // restriction changes appear in its colours and tooltips.
            CheckInFileLookAndFeelCustomizer customizer = new CheckInForm.CheckInFileLookAndFeelCustomizer(this.m_viewModel, m_restrictionManager);

            customizer.IsThemed = true;
            m_fileRelationshipGrid.Context = "CustomizableDialogCheckIn";
            // Starts the grid last, after every handler is attached, so the first collection and
            // update events are handled.
            m_fileRelationshipGrid.StartUp(m_viewModel.FileRelationshipGatherer, columns, customizer, null);
        }

        private void m_fileRelationshipGrid_RelationshipOptionsChangedEvent(object sender, EventArgs e)
        {
            // Stores the grid's current relationship configuration under the check-in dialog
            // category each time the user changes it.
            RelationshipOptionsPreferences.Set(RelationshipOptionsPerferenceCategory.CheckInDialog, m_fileRelationshipGrid.CurrentRelationshipConfiguration, false);
        }

        /// <summary>
        /// Clears restrictions for files that left the grid and checks files that entered it.
        /// BeginUpdate and EndUpdate bracket the whole batch.
        /// </summary>
        void m_fileRelationshipGrid_FileCollectionChanged(object sender, FileRelationshipGrid.EntityCollectionChangedEventArgs args)
        {
            m_restrictionManager.BeginUpdate();
            foreach (IEntity entity in args.RemovedEntities)
            {
                m_restrictionManager.RemoveRestriction(entity as FileVersion);
            }
            foreach (IEntity entity in args.AddedEntities)
            {
                CheckErrorMessage(entity as FileVersion);
            }
            m_restrictionManager.EndUpdate();
        }

        /// <summary>
        /// Only cloaked files get a restriction, and it is of Information type. Null, and any
        /// entity that is not a FileVersion, is ignored.
        /// </summary>
        private void CheckErrorMessage(FileVersion fileVersion)
        {
            if (fileVersion == null)
            {
                return;
            }
            string errorMessageString = String.Empty;

            if (fileVersion.File.Cloaked) // Cloaked by parent folder permission.
            {
                errorMessageString = Resource.fileIsInaccessible;
                m_restrictionManager.AddOrUpdateRestriction(fileVersion, errorMessageString, RestrictionType.Information);
            }
        }

        /// <summary>
        /// Keys are entity ids. A checked file has its restriction shown and an unchecked one has
        /// it suppressed; for example, id 42 becoming checked calls UpdateSuppression(42, false).
        /// </summary>
        void m_fileRelationshipGrid_EntityCheckStateChanged(object sender, FileRelationshipGrid.EntityCheckStateChangedEventArgs e)
        {
            foreach (long id in e.EntityCheckStates.Keys)
            {
                bool checkState = e.EntityCheckStates[id];
                // if it IsChecked disable the suppression
                m_restrictionManager.UpdateSuppression(id, !checkState);
            }
        }

        /// <summary>
        /// Sets the title from the selection. With one selection and no link container, the first
        /// initially selected file's name appears in quotes. Several selections, or a link
        /// container, use the multiple-files text. Zero selections without a link container keep
        /// the designer title.
        /// </summary>
        private void CheckInForm_Load( object sender, System.EventArgs e )
        {
            if (m_viewModel == null)
            {
                return;
            }

			if (m_viewModel.NumSelections != 0 || m_viewModel.IsLinkContainerBased)
            {
                if (m_viewModel.IsLinkContainerBased == false && m_viewModel.NumSelections == 1)
                {
                    string quotedName = Resource.singleQuotesString + m_viewModel.FileRelationshipGatherer.InitialSelectedFiles.First()?.ToString() + Resource.singleQuotesString;
                    this.Text = string.Format(Resource.checkInDialogTitle, quotedName);
                }
                else
                {
                    this.Text = string.Format(Resource.checkInDialogTitle, Resource.multipleFiles);
                }
            }
        }

        /// <summary>
        /// The two options exclude each other. Clearing the other box re-enters its handler, but
        /// that box is now unchecked, so the change stops there.
        /// </summary>
        private void KeepCheckedOutCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_keepCheckedOutCheckBox.Checked)
            {
                m_deleteLocalCopyCheckBox.Checked = false;
            }
        }

        private void DeleteLocalCopyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_deleteLocalCopyCheckBox.Checked)
            {
                m_keepCheckedOutCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// When nothing is checked, the user is asked what to do. Yes turns the close into Cancel,
        /// ending the command with no action. No or Cancel sets None, so the dialog stays open for
        /// another choice.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            if (m_fileRelationshipGrid.CheckedEntities == null || m_fileRelationshipGrid.CheckedEntities.Count <= 0)
            {
                string noselectContent = Resource.noSelectedFilesError;
                string noselectTitle = Resource.noSelectedFilesCaption;
                DialogResult result = Library.ShowMessage(noselectContent, noselectTitle, ButtonConfiguration.YesNoCancel);
                if (result == DialogResult.Yes) // Cancel the command for taking non-action.
                { 
                    this.DialogResult = DialogResult.Cancel;
                }
                else
                {
                    this.DialogResult = DialogResult.None;
                }

                return;
            }

            // Maps the checked file versions back to the gatherer's hierarchy items, which then
            // become the view model's selection.
            List<EnhancedHierarchyItem> selectedFiles = GathererHelper.GetEnhanceHirarchyItemsByFileVersionsFromGatherer(m_viewModel.FileRelationshipGatherer, m_fileRelationshipGrid.CheckedEntities);
            m_viewModel.SelectedFiles = selectedFiles;
            m_viewModel.KeepCheckedOutState = m_keepCheckedOutCheckBox.Checked;
            m_viewModel.DeleteLocalCopyState = m_deleteLocalCopyCheckBox.Checked;
            m_viewModel.Comment = m_commentTextBox.Text;

            PerformanceLoggingUtil.LogPerformanceMessage("CheckInForm_OKButtonClicked");
        }

        private void helpButton_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Disables the option controls, comment and OK and Help buttons while the grid rebuilds
        /// its view.
        /// </summary>
        void m_fileRelationshipGrid_UpdateViewStarted(object sender, EventArgs e)
        {
            m_controlDisabler.SetControlsEnabledProperty(false);
        }

        /// <summary>
        /// Restores the enabled states the disabler saved. Focus then moves to OK only if another
        /// button currently has it; focus in a non-button control such as the comment box is left
        /// alone.
        /// </summary>
        void m_fileRelationshipGrid_UpdateViewCompleted(object sender, EventArgs e)
        {
            m_controlDisabler.ResetControlsEnabledProperty();

            System.Windows.Forms.IButtonControl activeControl = this.ActiveControl as System.Windows.Forms.IButtonControl;
            if (activeControl != null && activeControl != m_okButton)
            {
                this.m_okButton.Focus();
            }
        }

        private void InitializeControlDisabler()
        {
            // Cancel and the grid are left out, so the user can still cancel during a refresh.
            Control[] controlToDisable = new Control[]
            {
                m_deleteLocalCopyCheckBox,
                m_keepCheckedOutCheckBox,
                m_commentTextBox,
                m_okButton,
                m_helpButton
            };

            m_controlDisabler = new ControlsEnabledChanger(controlToDisable);
        }

        /// <summary>
        /// Offers every relationship feature except Related, which is kept only when the view model
        /// is link-container based and also supports links. For example, a link-container view
        /// model without link support drops Related.
        /// </summary>
        public class CheckInFileLookAndFeelCustomizer : FileLookAndFeelCustomizer
        {
            private Connectivity.Explorer.Document.ViewModel.CheckIn m_viewModel;
            public CheckInFileLookAndFeelCustomizer(Connectivity.Explorer.Document.ViewModel.CheckIn viewModel, EntityRestrictionManager restrictionManager) 
                : base(restrictionManager)
            {
                m_viewModel = viewModel;
            }

            public override RelationshipFeatures GetSupportedRelationshipFeatures()
            {
                ERelationshipFeatures supportedFeatures = ERelationshipFeatures.Parents 
                                                        | ERelationshipFeatures.Children 
                                                        | ERelationshipFeatures.Dependencies 
                                                        | ERelationshipFeatures.Attachments 
                                                        | ERelationshipFeatures.Related 
                                                        | ERelationshipFeatures.Other
                                                        | ERelationshipFeatures.Libraries ;
                bool isLinkContainerBased = m_viewModel.IsLinkContainerBased && m_viewModel.SupportsLinks;
                if (!isLinkContainerBased)
                {
                    supportedFeatures &= ~ERelationshipFeatures.Related;
                }

                return new RelationshipFeatures(supportedFeatures);
            }
        }

        /// <summary>
        /// Per-entity callbacks the relationship grid uses for colouring, tooltips, check
        /// behaviour, image codes and view options. Colouring and tooltips read the restriction
        /// manager passed in.
        /// </summary>
        public abstract class FileLookAndFeelCustomizer : IEntityLookAndFeelCustomizer
        {
            protected EntityRestrictionManager m_restrictionManager;
            public abstract RelationshipFeatures GetSupportedRelationshipFeatures();

            public bool IsThemed { get; set; }

            public FileLookAndFeelCustomizer(EntityRestrictionManager restrictionManager)
            {
                m_restrictionManager = restrictionManager;
            }

            /// <summary>
            /// An unsuppressed restriction turns the text red and wins over everything else.
            /// Otherwise an unfocused row turns gray when the file is not checked out to the
            /// current user or is checked out on another machine, and a focused row keeps its
            /// default colour.
            /// </summary>
            public void CustomizeAppearance(IEntity entity, bool isFileFocused, AppearanceObject appearance, RelationshipGridColumn column)
            {
                // show the text in red if restricted
                FileVersion fileVersion = entity as FileVersion;
                EntityRestrictionManager.EntityRestriction restriction = m_restrictionManager.GetRestriction(fileVersion);
                if (restriction != null && restriction.Suppressed == false)
                {
                    appearance.ForeColor = Color.Red;
                    return;
                }

                // gray out the text if file isn't checked out to me.
                if (isFileFocused == false)
                {
                    if (IsFileCheckedOutToMe(fileVersion) == false ||
                        IsFileCheckedOutOnAnotherMachine(fileVersion) == true)
                    {
                        appearance.ForeColor = Color.Gray;
                    }
                }
            }

            /// <summary>
            /// Returns an empty string when the file has no restriction or its restriction is
            /// suppressed.
            /// </summary>
            public string GetToolTip(IEntity entity)
            {
                FileVersion fileVersion = entity as FileVersion;
                EntityRestrictionManager.EntityRestriction restriction = m_restrictionManager.GetRestriction(fileVersion);
                if (restriction != null && restriction.Suppressed == false)
                {
                    return restriction.RestrictionMessage;
                }

                return string.Empty;
            }

            /// <summary>
            /// Mirrors GetInitialCheckState: cloaked files, files not checked out to the current
            /// user, and design documents under Vault Office are locked, and these same files start
            /// unchecked.
            /// </summary>
            public bool IsCheckStateLocked(IEntity entity)
            {
                FileVersion fileVersion = entity as FileVersion;
                if (fileVersion.File.Cloaked || IsFileCheckedOutToMe(fileVersion) == false)
                {
                    return true;
                }

                if (ExplorerApp.IsVaultOffice && ExplorerApp.IsDesiginDocument(fileVersion.Name))
                {
                    return true;
                }

                return false;
            }

            public bool GetInitialCheckState(IEntity entity)
            {
                FileVersion fileVersion = entity as FileVersion;
                if (fileVersion.File.Cloaked || IsFileCheckedOutToMe(fileVersion) == false)
                {
                    return false;
                }

                if (ExplorerApp.IsVaultOffice && ExplorerApp.IsDesiginDocument(fileVersion.Name))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Compares the checkout owner with the user id of the current connection.
            /// </summary>
            private bool IsFileCheckedOutToMe(IEntity entity)
            {
                FileVersion fileVersion = entity as FileVersion;
                long myId = ConnectionManager.Instance.Connection.UserID;
                if (fileVersion.File.CheckedOut && fileVersion.File.CheckedOutUserId == myId)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Only files checked out to the current user are tested. Setting
            /// IgnoreCheckInMachineNameValidation to true, in any case, turns the test off.
            /// Otherwise machine names are compared ignoring case, so a checkout on WS1 seen from
            /// ws1 counts as the same machine.
            /// </summary>
            private bool IsFileCheckedOutOnAnotherMachine(IEntity entity)
            {
                FileVersion fileVersion = entity as FileVersion;
                if (IsFileCheckedOutToMe(fileVersion))
                {
                    if (0 != String.Compare(AppConfigurationManager.GetString("IgnoreCheckInMachineNameValidation"), "true", true) &&
                        0 != String.Compare(fileVersion.File.CheckedOutMachine, Environment.MachineName, true))
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool IsDesignVisualization(IEntity entity)
            {
                FileVersion fileVersion = entity as FileVersion;
                return (fileVersion.FileClass == FileClassification.DesignVisualization);
            }

            /// <summary>
            /// Configuration factories and members get an assembly or part code depending on the
            /// file name; design substitutes get DS. Every other file, and every entity that is not
            /// a FileVersion, gets null.
            /// </summary>
            public string GetImageCode(IEntity entity)
            {
                string sImageCode = null;
                FileVersion fileVersion = entity as FileVersion;
                if (fileVersion != null)
                {
                    bool fileIsAssembly = Common.Utils.Path.IsAssembly(fileVersion.Name);
                    if (fileVersion.FileClass == FileClassification.ConfigurationFactory)
                    {
                        sImageCode = fileIsAssembly ? "CFA" : "CFP";
                    }
                    else if (fileVersion.FileClass == FileClassification.ConfigurationMember)
                    {
                        sImageCode = fileIsAssembly ? "CMA" : "CMP";
                    }
                    else if (fileVersion.FileClass == FileClassification.DesignSubstitute)
                    {
                        sImageCode = "DS";
                    }
                }

                return sImageCode;
            }

            /// <summary>
            /// Virtual, so a subclass can narrow the four views offered here.
            /// </summary>
            public virtual EViewOptions GetSupportedViewOptions()
            {
                return EViewOptions.FileView | EViewOptions.FolderView | EViewOptions.TeamView | EViewOptions.TeamFolderView;
            }
        }
	}
}
