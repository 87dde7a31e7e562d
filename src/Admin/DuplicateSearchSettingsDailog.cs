/*
 * A settings dialog for turning duplicate search on or off and choosing the Vault folders it
 * covers. On load it reads the stored settings into m_dsSettings, binds that object's Folders list
 * to the grid, and registers every cloaked folder as a restriction. Any restriction locks the
 * dialog so it can only be cancelled. OK confirms a switch-off, offers to merge overlapping
 * folders, then saves on a background task. During the save, the controls listed in
 * m_disabledControlsDuringThread are disabled and their earlier Enabled states are put back
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Controls.Utils;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency.CreateFile;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Util;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using GridHitInfo = DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo;
using PopupMenuShowingEventArgs = DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs;
using Autodesk.DataManagement.Client.Framework.Forms.Controls.Settings;
using Connectivity.Common.Utils;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.Admin
{
    internal class DuplicateSearchSettingsDailog : XtraExplorerDialog
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.GroupControl groupBox1;
        private System.Windows.Forms.Label m_subfolderLabel;
        private MessageBarController m_messageBarController;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel loginStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private EntityRestrictionManager m_restrictionManager;
        private DevExpress.XtraEditors.SimpleButton m_buttonHelp;
        private DevExpress.XtraEditors.SimpleButton m_buttonCancel;
        private DevExpress.XtraEditors.SimpleButton m_buttonOK;
        private System.Windows.Forms.ToolStrip m_folderSelectionToolStrip;
        private System.Windows.Forms.ToolStripButton m_addFolderButton;
        private System.Windows.Forms.ToolStripButton m_removeFolderButton;
        private DevExpress.XtraGrid.GridControl m_foldersGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_fieldsGridView;
        private DevExpress.XtraEditors.CheckEdit m_checkBoxEnableDuplicateSearch;

        /// <summary>
        /// Single settings instance for the dialog. Its Folders list is the grid's data source, so
        /// adding or removing a row edits exactly what Save later writes.
        /// </summary>
        private DuplicateSearchSettings m_dsSettings = new DuplicateSearchSettings();
        /// <summary>
        /// Maps each control to its Enabled state captured just before the save. Entries are read
        /// and written through reflection on a property named "Enabled", so every key needs a
        /// public bool Enabled property. The false values set in Load are placeholders that the
        /// capture step overwrites.
        /// </summary>
        private readonly IDictionary<object, bool> m_disabledControlsDuringThread = new Dictionary<object, bool>();

        public DuplicateSearchSettingsDailog()
        {
            // Must run first, because InitImages and the renderer assignment below use controls
            // this call creates.
            InitializeComponent();

            m_restrictionManager = new EntityRestrictionManager();
            // The message bar takes the restriction manager, so the manager has to exist before
            // this line.
            m_messageBarController = new MessageBarController(base.PopupMessageBarControl, m_restrictionManager, string.Empty, Resource.dupConfigCloakedRestriction);

            InitImages();

            m_folderSelectionToolStrip.Renderer = new ThemedToolStripRendererWithoutBorder();
        }

        private void InitImages()
        {
            // The progress circle stays as the image of loginStatusLabel, so it shows beside
            // whatever status text SetStatusLabel puts there.
            var progressCircle = ImageResources.GetProgressCircle();
            loginStatusLabel.Image = progressCircle;

            m_addFolderButton.Image = DocImages.GetImage(DocImages.ImageIds16.Create);
            m_removeFolderButton.Image = DocImages.GetImage(DocImages.ImageIds16.Delete);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout. Most sizes, texts and positions come from the form's resource
        /// file through ApplyResources. The checkbox starts Checked here before its CheckedChanged
        /// handler is attached, so that initial value raises no handler call.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateSearchSettingsDailog));
            this.m_buttonHelp = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.m_checkBoxEnableDuplicateSearch = new DevExpress.XtraEditors.CheckEdit();
            this.m_folderSelectionToolStrip = new System.Windows.Forms.ToolStrip();
            this.m_addFolderButton = new System.Windows.Forms.ToolStripButton();
            this.m_removeFolderButton = new System.Windows.Forms.ToolStripButton();
            this.m_foldersGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_fieldsGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.groupBox1 = new DevExpress.XtraEditors.GroupControl();
            this.m_subfolderLabel = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.loginStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.m_checkBoxEnableDuplicateSearch.Properties)).BeginInit();
            this.m_folderSelectionToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_foldersGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_fieldsGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_buttonHelp
            // 
            resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
            this.m_buttonHelp.Name = "m_buttonHelp";
            this.m_buttonHelp.Click += new System.EventHandler(this.m_buttonHelp_Click);
            // 
            // m_buttonCancel
            // 
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
            // 
            // m_buttonOK
            // 
            resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonOK, ((bool)(resources.GetObject("m_buttonOK.ShowHelp"))));
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // m_checkBoxEnableDuplicateSearch
            // 
            resources.ApplyResources(this.m_checkBoxEnableDuplicateSearch, "m_checkBoxEnableDuplicateSearch");
            this.m_checkBoxEnableDuplicateSearch.Checked = true;
            this.m_checkBoxEnableDuplicateSearch.Properties.AutoWidth = true;
            this.m_checkBoxEnableDuplicateSearch.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_checkBoxEnableDuplicateSearch.Name = "m_checkBoxEnableDuplicateSearch";
            this.m_checkBoxEnableDuplicateSearch.Properties.Caption = resources.GetString("m_checkBoxEnableDuplicateSearch.Properties.Caption");
            this.m_checkBoxEnableDuplicateSearch.CheckedChanged += new System.EventHandler(this.m_checkBoxEnableDuplicateSearch_CheckedChanged);
            // 
            // m_folderSelectionToolStrip
            // 
            resources.ApplyResources(this.m_folderSelectionToolStrip, "m_folderSelectionToolStrip");
            this.m_folderSelectionToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_folderSelectionToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.m_addFolderButton,
                this.m_removeFolderButton});
            this.m_folderSelectionToolStrip.Name = "m_folderSelectionToolStrip";
            this.m_folderSelectionToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.m_folderSelectionToolStrip.Stretch = true;
            // 
            // m_addFolderButton
            // 
            this.m_addFolderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_addFolderButton, "m_addFolderButton");
            this.m_addFolderButton.Name = "m_addFolderButton";
            this.m_addFolderButton.Click += new System.EventHandler(this.m_addFolderButton_Click);
            // 
            // m_removeFolderButton
            // 
            this.m_removeFolderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_removeFolderButton, "m_removeFolderButton");
            this.m_removeFolderButton.Name = "m_removeFolderButton";
            this.m_removeFolderButton.Click += new System.EventHandler(this.m_removeFolderButton_Click);
            // 
            // m_foldersGridControl
            // 
            resources.ApplyResources(this.m_foldersGridControl, "m_foldersGridControl");
            this.m_foldersGridControl.MainView = this.m_fieldsGridView;
            this.m_foldersGridControl.Name = "m_foldersGridControl";
            this.m_helpProviderDialog.SetShowHelp(this.m_foldersGridControl, ((bool)(resources.GetObject("m_foldersGridControl.ShowHelp"))));
            this.m_foldersGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                this.m_fieldsGridView});
            // 
            // m_fieldsGridView
            // 
            this.m_fieldsGridView.GridControl = this.m_foldersGridControl;
            this.m_fieldsGridView.Name = "m_fieldsGridView";
            this.m_fieldsGridView.OptionsBehavior.AutoSelectAllInEditor = false;
            this.m_fieldsGridView.OptionsBehavior.Editable = false;
            this.m_fieldsGridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_fieldsGridView.OptionsCustomization.AllowFilter = false;
            this.m_fieldsGridView.OptionsCustomization.AllowGroup = false;
            this.m_fieldsGridView.OptionsMenu.EnableColumnMenu = false;
            this.m_fieldsGridView.OptionsMenu.EnableFooterMenu = false;
            this.m_fieldsGridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_fieldsGridView.OptionsNavigation.UseTabKey = false;
            this.m_fieldsGridView.OptionsView.ShowGroupPanel = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.m_subfolderLabel);
            this.groupBox1.Controls.Add(this.m_foldersGridControl);
            this.groupBox1.Controls.Add(this.m_folderSelectionToolStrip);
            this.groupBox1.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.groupBox1.Name = "groupBox1";
            this.m_helpProviderDialog.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.TabStop = false;
            // 
            // m_subfolderLabel
            // 
            resources.ApplyResources(this.m_subfolderLabel, "m_subfolderLabel");
            this.m_subfolderLabel.Name = "m_subfolderLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_subfolderLabel, ((bool)(resources.GetObject("m_subfolderLabel.ShowHelp"))));
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.loginStatusLabel,
                this.statusLabel});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // loginStatusLabel
            // 
            this.loginStatusLabel.Name = "loginStatusLabel";
            resources.ApplyResources(this.loginStatusLabel, "loginStatusLabel");
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            resources.ApplyResources(this.statusLabel, "statusLabel");
            // 
            // DuplicateSearchSettingsDailog
            // 
            this.AcceptButton = this.m_buttonOK;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_buttonCancel;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.m_checkBoxEnableDuplicateSearch);
            this.Controls.Add(this.m_buttonHelp);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.HelpKeyword = "ID_duplicatesearch_settings.htm";
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "DuplicateSearchSettingsDailog";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.DuplicateSearchSettingsDailog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_checkBoxEnableDuplicateSearch.Properties)).EndInit();
            this.m_folderSelectionToolStrip.ResumeLayout(false);
            this.m_folderSelectionToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_foldersGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_fieldsGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region GridControl Actions

        /// <summary>
        /// Changes only how a cloaked folder's cell is shown: bold red text reading the cloaked
        /// resource string instead of the path. The row object in Folders is left as it is.
        /// </summary>
        private void M_fieldsGridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // The as-cast with a null check skips any row that isn't a GridControlFolder, such as
            // an invalid row handle.
            var gridControlFolder = m_fieldsGridView.GetRow(e.RowHandle) as GridControlFolder;
            if (gridControlFolder != null && gridControlFolder.GetFolder().Cloaked)
            {
                e.Appearance.ForeColor = Color.Red;
                e.Appearance.Font = FontUtils.CreateDerivativeFont(e.Appearance.Font, FontStyle.Bold);
                e.DisplayText = Resource.cloaked;
            }
        }

        #endregion GridControl Actions

        /// <summary>
        /// Binds the settings' folder list and locks column 0, the first column the data source
        /// produces, against editing, focus, moving and resizing. Load is the only caller, which
        /// matters because the CustomDrawCell handler is attached again on each call.
        /// </summary>
        private void InitFolderSelectionGridControl()
        {
            m_foldersGridControl.DataSource = m_dsSettings.Folders;
            this.m_fieldsGridView.Columns[0].Caption = Resource.FolderPath;

            this.m_fieldsGridView.Columns[0].SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;

            this.m_fieldsGridView.Columns[0].OptionsColumn.ReadOnly = true;
            this.m_fieldsGridView.Columns[0].OptionsColumn.AllowEdit = false;
            this.m_fieldsGridView.Columns[0].OptionsColumn.AllowFocus = false;
            this.m_fieldsGridView.Columns[0].OptionsColumn.AllowMove = false;
            this.m_fieldsGridView.Columns[0].OptionsColumn.AllowSize = false;
            this.m_fieldsGridView.Columns[0].OptionsColumn.FixedWidth = true;

            int FocusedRowHandle = m_fieldsGridView.FocusedRowHandle;
            // Clamps the focused row to the last row. For example, focus 5 with 3 rows becomes 2.
            // With an empty list the result is -1, meaning no row.
            m_fieldsGridView.FocusedRowHandle = (FocusedRowHandle > this.m_fieldsGridView.RowCount - 1) ? this.m_fieldsGridView.RowCount - 1 : FocusedRowHandle;

            this.m_fieldsGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(M_fieldsGridView_CustomDrawCell);
            m_foldersGridControl.RefreshDataSource();
        }

        /// <summary>
        /// Order matters: Read must fill Folders before the grid is bound and before
        /// PopulateRestrictions inspects the folders.
        /// </summary>
        private void DuplicateSearchSettingsDailog_Load(object sender, EventArgs e)
        {
            loginStatusLabel.Visible = false;

            m_dsSettings.Read();

            InitFolderSelectionGridControl();

            PopulateRestrictions();

            // Stored-disabled settings and restrictions both lock the folder controls. A
            // restriction also locks OK and the checkbox, so a dialog showing a cloaked folder can
            // only be cancelled.
            if (!m_dsSettings.Enabled || m_restrictionManager.Restrictions.Any())
            {
                if (!m_dsSettings.Enabled)
                {
                    // Unchecking also fires CheckedChanged, which disables the same three folder
                    // controls set below.
                    m_checkBoxEnableDuplicateSearch.Checked = false;
                }

                if (m_restrictionManager.Restrictions.Any())
                {
                    m_buttonOK.Enabled = false;
                    m_checkBoxEnableDuplicateSearch.Enabled = false;
                }


                m_foldersGridControl.Enabled = false;
                m_addFolderButton.Enabled = false;
                m_removeFolderButton.Enabled = false;
            }

            // Registers the seven controls that are switched off during the save. Their real
            // Enabled states are captured later, in AdjustControlsBeforeBackgroundOperation.
            m_disabledControlsDuringThread[m_foldersGridControl] = false;
            m_disabledControlsDuringThread[m_addFolderButton] = false;
            m_disabledControlsDuringThread[m_removeFolderButton] = false;
            m_disabledControlsDuringThread[m_checkBoxEnableDuplicateSearch] = false;
            m_disabledControlsDuringThread[m_buttonOK] = false;
            m_disabledControlsDuringThread[m_buttonCancel] = false;
            m_disabledControlsDuringThread[m_buttonHelp] = false;
        }

        /// <summary>
        /// Carries the result of the background save back to the UI thread. A null Exception means
        /// Save completed without throwing.
        /// </summary>
        private class DuplicateSearchSettingsThreadData
        {
            public Exception Exception { get; set; }
        }

        /// <summary>
        /// Flow: confirm a switch-off, handle overlapping folders, store the new Enabled flag,
        /// disable controls, await the save, report the outcome, restore controls and close with
        /// OK.
        /// </summary>
        private async void m_buttonOK_Click(object sender, EventArgs e)
        {
            // Only a change from the stored state can prompt. Going from enabled to disabled asks
            // for confirmation, and anything but OK leaves the dialog open.
            if (m_dsSettings.Enabled != m_checkBoxEnableDuplicateSearch.Checked)
            {
                if (!m_checkBoxEnableDuplicateSearch.Checked)
                {
                    // Display message about disabling duplicate search
                    var result = MessageBox.Show(Resource.DisableDuplicateSearchMessage,
                                                    Resource.DisableDuplicateSearchTitle,
                                                    MessageBoxButtons.OKCancel,
                                                    MessageBoxIcon.Asterisk,
                                                    MessageBoxDefaultButton.Button1,
                                                    (MessageBoxOptions)0,
                                                    true);

                    if (result != DialogResult.OK)
                    {
                        return; // Don't close the form
                    }
                }
            }
            else
            {
                // The state is unchanged and disabled, so there is nothing to save. The dialog
                // closes at once without writing settings.
                if (!m_checkBoxEnableDuplicateSearch.Checked)
                {
                    this.DialogResult = DialogResult.OK;
                    return;
                }
            }

            // Overlap means one listed folder lies inside another. The user must answer Yes to go
            // on; No or Cancel keeps the dialog open with the list untouched.
            string[] overlappingFolders = GridControlFolder.GetOverlappingFolders(m_dsSettings.Folders);
            if (overlappingFolders.Any())
            {
                var result = ShowAutoCombineDuplicateFolder(overlappingFolders);
                if (result == DialogResult.Cancel || result == DialogResult.No)
                {
                    return;
                }

                // The list is replaced only after the user agreed, and before Save writes it.
                m_dsSettings.Folders = GridControlFolder.DiscardSubFolders(m_dsSettings.Folders);
            }

            // The new state is written only once the save goes ahead, so a prompt answered No or
            // Cancel leaves the stored state to compare against at the next OK. Turning the search
            // off takes effect only after the user confirms.
            m_dsSettings.Enabled = m_checkBoxEnableDuplicateSearch.Checked;

            // Controls are disabled before the await so nothing can change m_dsSettings while Save
            // runs on another thread. The await resumes on the UI thread, so the label and control
            // updates below run there.
            AdjustControlsBeforeBackgroundOperation();
            DuplicateSearchSettingsThreadData retVal = await SaveSettingsAsync();

            // A failure clears the progress text and shows the exception. Success leaves the
            // confirmation text in place instead.
            if (retVal.Exception != null)
            {
                RemoveStatusLabel();
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(retVal.Exception, null);
            }
            else
            {
                SetStatusLabel(Resource.dupSearchSettingsConfigurationChangesSuccessfulText);
                // Keeps the success message visible for 600 ms before closing. Task.Delay yields,
                // so the UI keeps painting meanwhile.
                await Task.Delay(new TimeSpan(0, 0, 0, 0, 600)); // Wait 600 milliseconds.
            }

            RestoreDisabledControlsAfterBackgroundOperation(); // restore the controls
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Reverses AdjustControlsBeforeBackgroundOperation. It hides the status text, writes back
        /// each captured Enabled value, and re-enables the form's close button.
        /// </summary>
        private void RestoreDisabledControlsAfterBackgroundOperation()
        {
            RemoveStatusLabel();

            // enabled the original controls, that were disabled before the thread was started
            foreach (object o in m_disabledControlsDuringThread.Keys)
            {
                o.GetType().GetProperty("Enabled").SetValue(o, m_disabledControlsDuringThread[o]);
            }

            FormExtension.EnableCloseButton(this);
        }

        /// <summary>
        /// Shows the applying text, then captures each registered control's Enabled value and sets
        /// it to false. For example, a folder grid already disabled by an unchecked checkbox is
        /// captured as false and stays disabled after the restore.
        /// </summary>
        private void AdjustControlsBeforeBackgroundOperation()
        {
            SetStatusLabel(Resource.dupSearchSettingsApplyingConfigurationText);
            // The keys are copied to a new list so the dictionary values can be overwritten
            // without changing the collection being enumerated.
            foreach (object o in new List<Object>(m_disabledControlsDuringThread.Keys))
            {
                m_disabledControlsDuringThread[o] = (bool)o.GetType().GetProperty("Enabled").GetValue(o);
                o.GetType().GetProperty("Enabled").SetValue(o, false);
            }

            FormExtension.DisableCloseButton(this);
        }

        /// <summary>
        /// Runs Save on a thread-pool task. Every exception is caught inside the task and returned
        /// in the result object, so awaiting this method does not throw for a failed save.
        /// </summary>
        private async Task<DuplicateSearchSettingsThreadData> SaveSettingsAsync()
        {
            DuplicateSearchSettingsThreadData retVal = await Task.Factory.StartNew(() =>
            {
                DuplicateSearchSettingsThreadData threadData = new DuplicateSearchSettingsThreadData();
                try
                {
                    m_dsSettings.Save();
                    threadData.Exception = null;
                }
                catch (System.Exception ex)
                {
                    threadData.Exception = ex;
                }
                return threadData;
            });
            return retVal;
        }

        /// <summary>
        /// Closing comes from the button's DialogResult of Cancel set in InitializeComponent, so no
        /// work is needed here.
        /// </summary>
        private void m_buttonCancel_Click(object sender, EventArgs e)
        {
        }

        private void m_buttonHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Opens the Vault folder picker under a wait cursor. The picker cannot create folders,
        /// expands one tree level and lists linked folders.
        /// </summary>
        private void m_addFolderButton_Click(object sender, EventArgs e)
        {
            using (CurrentCursorChanger changer = new CurrentCursorChanger(Cursors.WaitCursor))
            {
                SelectVaultFolderSettings FolderDialogSettings = new SelectVaultFolderSettings(ExplorerApp.Application.GetVdfConnection());
                FolderDialogSettings.AllowNewFolderCreation = false;
                FolderDialogSettings.InitialLevelsOfTreeExpansion = 1;
                FolderDialogSettings.ShowLinkedFolders = true;
                FolderDialogSettings.HelpContext = "ID_DUPLICATESEARCH_SETTINGS";

                SelectVaultFolderResults results = Autodesk.DataManagement.Client.Framework.Vault.Forms.Library.SelectVaultFolder(FolderDialogSettings);
                if (results != null)
                {
                    // Duplicates are found by exact, case-sensitive string equality between the
                    // stored FolderPath and the picked folder's full name.
                    GridControlFolder existingFolder = m_dsSettings.Folders.Find((GridControlFolder item) => { return item.FolderPath == results.SelectedFolderFullName; });

                    if (existingFolder != null)
                    {
                        // A folder already in the list is not added again. Its list index is used
                        // as the row handle to focus it.
                        this.m_fieldsGridView.FocusedRowHandle = m_dsSettings.Folders.IndexOf(existingFolder); // focus on existing row
                        return;
                    }

                    // The picked folder is cast to the web-service Folder type that
                    // GridControlFolder wraps. RefreshDataSource is needed because adding to the
                    // list does not update the grid by itself.
                    m_dsSettings.Folders.Add(new GridControlFolder((Autodesk.Connectivity.WebServices.Folder)results.SelectedFolder));
                    m_foldersGridControl.RefreshDataSource();

                    // The new folder was appended, so it is the last row.
                    this.m_fieldsGridView.FocusedRowHandle = m_dsSettings.Folders.Count - 1; // focus on newly added row
                }
            }
        }

        private void m_removeFolderButton_Click(object sender, EventArgs e)
        {
            int selectedRowHandle = m_fieldsGridView.FocusedRowHandle;
            // A negative handle means no data row is focused, for example in an empty grid. In
            // that case nothing is prompted or removed.
            if (selectedRowHandle >= 0)
            {
                PromptAnswer promptAnswer = Autodesk.DataManagement.Client.Framework.Forms.Library.GetAnswer(PromptIds.DuplicateSearchRemoveFolderPrompt, null, null, null);
                if (promptAnswer.Equals(PromptAnswer.Ok))
                {
                    // The row object is taken from the focused handle, so the same instance is
                    // removed from Folders.
                    var gridControlFolder = (GridControlFolder)m_fieldsGridView.GetRow(selectedRowHandle);

                    m_dsSettings.Folders.Remove(gridControlFolder);
                    m_foldersGridControl.RefreshDataSource();
                }
            }
        }

        /// <summary>
        /// Keeps the folder grid and its add and remove buttons usable only while the checkbox is
        /// checked. This also runs when Load unchecks the box.
        /// </summary>
        private void m_checkBoxEnableDuplicateSearch_CheckedChanged(object sender, EventArgs e)
        {
            if (m_checkBoxEnableDuplicateSearch.Checked)
            {
                m_foldersGridControl.Enabled = true;
                m_addFolderButton.Enabled = true;
                m_removeFolderButton.Enabled = true;
            }
            else
            {
                m_foldersGridControl.Enabled = false;
                m_addFolderButton.Enabled = false;
                m_removeFolderButton.Enabled = false;
            }
        }

        /// <summary>
        /// Lists each overlapping path, used as both item and reason, in a Yes/No/Cancel
        /// restrictions dialog with Cancel as the default. The raw result goes back to the caller,
        /// which continues on any result except No or Cancel.
        /// </summary>
        private DialogResult ShowAutoCombineDuplicateFolder(string[] overlappingFolders)
        {
            RestrictionsDialog.RestrictionReasonPair[] list = overlappingFolders.Select(folder => new RestrictionsDialog.RestrictionReasonPair(folder, folder)).ToArray();

            using (RestrictionsDialog restrictionsDialog = new RestrictionsDialog(new ArrayList(list)))
            {
                restrictionsDialog.ItemsDisplay = false;
                restrictionsDialog.HasOverride = false;
                restrictionsDialog.ShowRestrictionTableLabel = true;
                restrictionsDialog.Buttons = RestrictionsDialog.ButtonConfiguration.YesNoCancel_CancelDefault;
                restrictionsDialog.Type = RestrictionsDialog.DialogType.Information;

                string title = Resource.subfolderDSConfigurationRestrictionTitle;
                string info = Resource.subfolderDSConfigurationRestrictionInfo;
                string warning = string.Empty;
                string listings = Resource.subfolderDSConfigurationRestrictionListings;

                restrictionsDialog.SetMessagesExplicit(title, info, warning, listings);
                restrictionsDialog.SetColumnHeadersExplicit(string.Empty, Resource.FolderPath);

                return restrictionsDialog.ShowDialog();
            }
        }

        /// <summary>
        /// loginStatusLabel is reused to show progress and result text during the save.
        /// </summary>
        private void SetStatusLabel(string txt)
        {
            loginStatusLabel.Visible = true;
            loginStatusLabel.Text = txt;
        }

        private void RemoveStatusLabel()
        {
            loginStatusLabel.Visible = false;
            loginStatusLabel.Text = string.Empty;
        }

        /// <summary>
        /// BeginUpdate and EndUpdate bracket the additions so the manager gets them as one batch. A
        /// null Folders list, null entries and entries without a folder are skipped.
        /// </summary>
        private void PopulateRestrictions()
        {
            m_restrictionManager.BeginUpdate();

            m_dsSettings.Folders?.ForEach(dupSrchFolder =>
            {
                Autodesk.Connectivity.WebServices.Folder folder = dupSrchFolder?.GetFolder();

                if (folder == null)
                {
                    return;
                }

                string restrictionText = string.Empty;

                // Only cloaked folders become restrictions, each of type Information. Load treats
                // any restriction as a reason to lock the dialog.
                if (folder.Cloaked)
                {
                    restrictionText = Resource.folderIsInaccessible;
                    m_restrictionManager.AddOrUpdateRestriction(new Connectivity.Services.Document.Folder(folder), restrictionText, RestrictionType.Information);
                }
            });
            m_restrictionManager.EndUpdate();
        }
    }
}
