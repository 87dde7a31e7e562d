/*
 * Dialog for undo check-out settings: two mutually exclusive working-copy choices plus
 * relationship options. A flag decides where Init reads its values: from the shared
 * ExplorerUndoCheckOutDialogOptions on first show or after saveOptionSettings, otherwise from a
 * snapshot the form keeps of its last accepted state. OK takes a new snapshot; Cancel calls Init
 * to restore the snapshot, discarding edits. The shared options change only through
 * saveOptionSettings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;
using Connectivity.Explorer.Foundation;

namespace Connectivity.Explorer.Document
{
    public class UndoCheckOutOptionsSettingsForm : XtraExplorerDialog
    {
        private DevExpress.XtraEditors.GroupControl m_workingFolderGroupBox;
        private DevExpress.XtraEditors.CheckEdit m_replaceCopyCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_deleteCopyCheckBox;
        private DevExpress.XtraEditors.SimpleButton m_okButton;
        private DevExpress.XtraEditors.SimpleButton m_cancelButton;
        private DevExpress.XtraEditors.SimpleButton m_helpButton;
        /// <summary>
        /// Snapshot of the checkbox states as of the last OK or shared-options load, used when
        /// Cancel restores the form.
        /// </summary>
        bool m_deleteCopyCheckBoxChecked;
        bool m_replaceCopyCheckBoxChecked;
        private RelationshipSettingsControl m_relationsSettingsControl;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelButtons;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelWorkingFolderOptions;
        private System.ComponentModel.Container components;
        /// <summary>
        /// True means the next Init loads from the shared options; it starts true so the first Init
        /// does.
        /// </summary>
        private bool m_isSaveOptionsSettings = true;
        private RelationshipConfiguration m_relationshipConfig = new RelationshipConfiguration();

        public UndoCheckOutOptionsSettingsForm()
           : base()
        {
            // The controls must exist before Init sets their state.
            InitializeComponent();

            this.Init();
            ApplyTheme();
        }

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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Connectivity.Explorer.Document.UndoCheckOutOptionsSettingsForm));
            this.m_workingFolderGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_tableLayoutPanelWorkingFolderOptions = new System.Windows.Forms.TableLayoutPanel();
            this.m_replaceCopyCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_deleteCopyCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.m_okButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_helpButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_relationsSettingsControl = new Connectivity.Explorer.Document.RelationshipSettingsControl();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_workingFolderGroupBox)).BeginInit();
            this.m_workingFolderGroupBox.SuspendLayout();
            this.m_tableLayoutPanelWorkingFolderOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_replaceCopyCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_deleteCopyCheckBox.Properties)).BeginInit();
            this.m_tableLayoutPanel.SuspendLayout();
            this.m_tableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_workingFolderGroupBox
            // 
            resources.ApplyResources(this.m_workingFolderGroupBox, "m_workingFolderGroupBox");
            this.m_workingFolderGroupBox.Controls.Add(this.m_tableLayoutPanelWorkingFolderOptions);
            this.m_workingFolderGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.m_workingFolderGroupBox.Name = "m_workingFolderGroupBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_workingFolderGroupBox, ((bool)(resources.GetObject("m_workingFolderGroupBox.ShowHelp"))));
            // 
            // m_tableLayoutPanelWorkingFolderOptions
            // 
            resources.ApplyResources(this.m_tableLayoutPanelWorkingFolderOptions, "m_tableLayoutPanelWorkingFolderOptions");
            this.m_tableLayoutPanelWorkingFolderOptions.Controls.Add(this.m_replaceCopyCheckBox, 0, 0);
            this.m_tableLayoutPanelWorkingFolderOptions.Controls.Add(this.m_deleteCopyCheckBox, 0, 1);
            this.m_tableLayoutPanelWorkingFolderOptions.Name = "m_tableLayoutPanelWorkingFolderOptions";
            // 
            // m_replaceCopyCheckBox
            // 
            resources.ApplyResources(this.m_replaceCopyCheckBox, "m_replaceCopyCheckBox");
            this.m_replaceCopyCheckBox.Name = "m_replaceCopyCheckBox";
            this.m_replaceCopyCheckBox.Properties.Caption = resources.GetString("m_replaceCopyCheckBox.Properties.Caption");
            this.m_replaceCopyCheckBox.Properties.AutoWidth = true;
            this.m_helpProviderDialog.SetShowHelp(this.m_replaceCopyCheckBox, ((bool)(resources.GetObject("m_replaceCopyCheckBox.ShowHelp"))));
            this.m_replaceCopyCheckBox.CheckedChanged += new System.EventHandler(this.m_replaceCopyCheckBox_CheckedChanged);
            // 
            // m_deleteCopyCheckBox
            // 
            resources.ApplyResources(this.m_deleteCopyCheckBox, "m_deleteCopyCheckBox");
            this.m_deleteCopyCheckBox.Name = "m_deleteCopyCheckBox";
            this.m_deleteCopyCheckBox.Properties.Caption = resources.GetString("m_deleteCopyCheckBox.Properties.Caption");
            this.m_deleteCopyCheckBox.Properties.AutoWidth = true;
            this.m_helpProviderDialog.SetShowHelp(this.m_deleteCopyCheckBox, ((bool)(resources.GetObject("m_deleteCopyCheckBox.ShowHelp"))));
            this.m_deleteCopyCheckBox.CheckedChanged += new System.EventHandler(this.m_deleteCopyCheckBox_CheckedChanged);
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.Name = "m_okButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_relationsSettingsControl
            // 
            resources.ApplyResources(this.m_relationsSettingsControl, "m_relationsSettingsControl");
            this.m_relationsSettingsControl.Name = "m_relationsSettingsControl";
            this.m_helpProviderDialog.SetShowHelp(this.m_relationsSettingsControl, ((bool)(resources.GetObject("m_relationsSettingsControl.ShowHelp"))));
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_workingFolderGroupBox, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_relationsSettingsControl, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_tableLayoutPanelButtons, 0, 2);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // m_tableLayoutPanelButtons
            // 
            resources.ApplyResources(this.m_tableLayoutPanelButtons, "m_tableLayoutPanelButtons");
            this.m_tableLayoutPanelButtons.Controls.Add(this.m_helpButton, 2, 0);
            this.m_tableLayoutPanelButtons.Controls.Add(this.m_okButton, 0, 0);
            this.m_tableLayoutPanelButtons.Controls.Add(this.m_cancelButton, 1, 0);
            this.m_tableLayoutPanelButtons.Name = "m_tableLayoutPanelButtons";
            // 
            // UndoCheckOutOptionsSettingsForm
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.HelpKeyword = "ID_settings_undo_check_out.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "UndoCheckOutOptionsSettingsForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.m_workingFolderGroupBox)).EndInit();
            this.m_workingFolderGroupBox.ResumeLayout(false);
            this.m_tableLayoutPanelWorkingFolderOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_replaceCopyCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_deleteCopyCheckBox.Properties)).EndInit();
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.m_tableLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        #region Events
        private void m_okButton_Click(object sender, System.EventArgs e)
        {
            saveFormSetting();
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// After any Init or OK the flag is false, so this Init restores the snapshot; if
        /// saveOptionSettings ran since then, it reloads the shared options instead.
        /// </summary>
        private void m_cancelButton_Click(object sender, System.EventArgs e)
        {
            Init();//resets
            DialogResult = DialogResult.Cancel;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Sets the initial state of the UndoCheckOutOptions dialog.
        /// </summary>
        public void Init()
        {
            if (m_isSaveOptionsSettings)
            {
                m_replaceCopyCheckBox.Checked = ExplorerUndoCheckOutDialogOptions.ReplaceWorkingCopy;
                m_deleteCopyCheckBox.Checked = ExplorerUndoCheckOutDialogOptions.DeleteWorkingCopy;
                m_relationsSettingsControl.Initialize(ExplorerUndoCheckOutDialogOptions.RelationshipConfiguration);
               // The links option is shown only when the AdvancedLinks capability is supported,
               // and is set only on a shared-options load.
               bool showTopLinks = ExplorerApp.Instance.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.AdvancedLinks);
                m_relationsSettingsControl.ShowLinksOption(showTopLinks);
                // Snapshotting right after loading makes a first Cancel restore these loaded
                // values; it also clears the flag.
                saveFormSetting();
            }
            else
            {
                m_replaceCopyCheckBox.Checked = m_replaceCopyCheckBoxChecked;
                m_deleteCopyCheckBox.Checked = m_deleteCopyCheckBoxChecked;
                m_relationsSettingsControl.Initialize(m_relationshipConfig);
            }
            m_isSaveOptionsSettings = false;
        }
        /// <summary>
        /// Writes the current controls, not the snapshot, to the shared options and sets the flag
        /// so the next Init reloads them.
        /// </summary>
        public void saveOptionSettings()
        {
            m_isSaveOptionsSettings = true;
            ExplorerUndoCheckOutDialogOptions.ReplaceWorkingCopy = m_replaceCopyCheckBox.Checked;
            ExplorerUndoCheckOutDialogOptions.DeleteWorkingCopy = m_deleteCopyCheckBox.Checked;
            ExplorerUndoCheckOutDialogOptions.RelationshipConfiguration = m_relationsSettingsControl.RelationshipConfiguration;

        }

        public void saveFormSetting()
        {
            m_isSaveOptionsSettings = false;
            m_deleteCopyCheckBoxChecked = m_deleteCopyCheckBox.Checked;
            m_replaceCopyCheckBoxChecked = m_replaceCopyCheckBox.Checked;

            m_relationshipConfig = m_relationsSettingsControl.RelationshipConfiguration;

        }


        #endregion

        /// <summary>
        /// Checking one box clears the other; unchecking leaves the other alone. The cascaded event
        /// this triggers sees Checked false and does nothing, so the two handlers never loop.
        /// </summary>
        private void m_replaceCopyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_replaceCopyCheckBox.Checked)
            {
                m_deleteCopyCheckBox.Checked = false;
            }

        }

        private void m_deleteCopyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_deleteCopyCheckBox.Checked)
            {
                m_replaceCopyCheckBox.Checked = false;
            }

        }

        private void m_helpButton_Click(object sender, EventArgs e)
        {

            ShowHelp();
        }

        public void ApplyTheme()
        {
            Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }
    }
}
