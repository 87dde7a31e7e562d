/*
 * Backs a dialog for the default check-out options: a "get latest version" check box and a
 * relations control. The flag m_saveOptionsSettings decides where Init reads from. While it is
 * true, Init loads the values stored in ExplorerCheckOutDialogOptions and copies them into the
 * session fields. Once SaveFormSetting has cleared it, Init restores the controls from those
 * fields instead. SaveOptionSetting writes the controls back to the stored preferences and sets
 * the flag again, so the next Init rereads them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using cs= Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Dialog for the default check out options.
	/// </summary>
	public class CheckOutOptionsSettingsForm : Explorer.Framework.ExplorerDialog
	{
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_helpButton;
		private System.Windows.Forms.GroupBox m_workingFoldergroupBox;
		private System.Windows.Forms.CheckBox m_getLatestVersionCheckBox;
		/// <summary>
		/// Starts true, is cleared by every SaveFormSetting and is set again by SaveOptionSetting;
		/// while it is true, Init reads the stored preferences rather than the session fields
		/// below.
		/// </summary>
		private bool m_saveOptionsSettings = true;
		
		private RelationsSettingsControl m_relationsSettingsCotrol;
		/// <summary>
		/// Session copy of the three control values, written by SaveFormSetting and read back by
		/// Init once m_saveOptionsSettings is false.
		/// </summary>
		private bool m_getLatestVersionCheckBoxChecked;
		private cs.FileVersion.DependencyRelationEnum m_relationSetting;
		private bool m_recurseParentsSetting;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Constructor
		/// </summary>
		public CheckOutOptionsSettingsForm()
		{
			InitializeComponent();
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Creates and lays out the dialog's controls
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckOutOptionsSettingsForm));
			this.m_workingFoldergroupBox = new System.Windows.Forms.GroupBox();
			this.m_getLatestVersionCheckBox = new System.Windows.Forms.CheckBox();
			this.m_relationsSettingsCotrol = new Connectivity.Explorer.Document.RelationsSettingsControl();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_helpButton = new System.Windows.Forms.Button();
			this.m_workingFoldergroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_workingFoldergroupBox
			// 
			this.m_workingFoldergroupBox.Controls.Add(this.m_getLatestVersionCheckBox);
			this.m_workingFoldergroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.m_workingFoldergroupBox, "m_workingFoldergroupBox");
			this.m_workingFoldergroupBox.Name = "m_workingFoldergroupBox";
			this.m_helpProviderDialog.SetShowHelp(this.m_workingFoldergroupBox, ((bool)(resources.GetObject("m_workingFoldergroupBox.ShowHelp"))));
			this.m_workingFoldergroupBox.TabStop = false;
			// 
			// m_getLatestVersionCheckBox
			// 
			resources.ApplyResources(this.m_getLatestVersionCheckBox, "m_getLatestVersionCheckBox");
			this.m_getLatestVersionCheckBox.Name = "m_getLatestVersionCheckBox";
			this.m_helpProviderDialog.SetShowHelp(this.m_getLatestVersionCheckBox, ((bool)(resources.GetObject("m_getLatestVersionCheckBox.ShowHelp"))));
			// 
			// m_relationsSettingsCotrol
			// 
			resources.ApplyResources(this.m_relationsSettingsCotrol, "m_relationsSettingsCotrol");
			this.m_relationsSettingsCotrol.Name = "m_relationsSettingsCotrol";
            this.m_relationsSettingsCotrol.ParentSelectionEnabled = true;
			this.m_relationsSettingsCotrol.RecurseParents = true;
			this.m_relationsSettingsCotrol.Relations = Connectivity.Services.Document.FileVersion.DependencyRelationEnum.DependencyRelationParents;
			this.m_helpProviderDialog.SetShowHelp(this.m_relationsSettingsCotrol, ((bool)(resources.GetObject("m_relationsSettingsCotrol.ShowHelp"))));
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
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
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
			// CheckOutOptionsSettingsForm
			// 
			this.AcceptButton = this.m_okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_cancelButton;
			this.Controls.Add(this.m_helpButton);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_workingFoldergroupBox);
			this.Controls.Add(this.m_relationsSettingsCotrol);
			this.HelpKeyword = "ID_settings_check_out.htm";
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "CheckOutOptionsSettingsForm";
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Load += new System.EventHandler(this.CheckOutOptionsSettingsForm_Load);
			this.m_workingFoldergroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Ok button Handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			// The values are copied first so that a later Init, on the next Load or on Cancel,
			// shows these values and not the stored preferences.
			SaveFormSetting();
			this.DialogResult = DialogResult.OK;
		}
		/// <summary>
		/// Cancel button handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_cancelButton_Click(object sender, System.EventArgs e)
		{
			// Resets the controls to the last session copy, or to the stored preferences if
			// SaveOptionSetting ran since then, so edits made before Cancel are discarded.
			Init();
			this.DialogResult = DialogResult.Cancel;
		}
		private void m_helpButton_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
		private void CheckOutOptionsSettingsForm_Load(object sender, System.EventArgs e)
		{
			Init();
		}
		/// <summary>
		/// Initialize the settings
		/// </summary>
		public void Init()
		{
			if( m_saveOptionsSettings )
			{
				m_getLatestVersionCheckBox.Checked=ExplorerCheckOutDialogOptions.GetLatestVersion;
				m_relationsSettingsCotrol.Relations = ExplorerCheckOutDialogOptions.DependencyRelation;
				m_relationsSettingsCotrol.RecurseParents = ExplorerCheckOutDialogOptions.RecurseParents;
				// Making the copy also clears the flag, so later Init calls keep the session
				// values instead of rereading preferences on each Load.
				SaveFormSetting();
			}
			else
			{
				m_getLatestVersionCheckBox.Checked=m_getLatestVersionCheckBoxChecked;
                m_relationsSettingsCotrol.Relations = m_relationSetting;
                m_relationsSettingsCotrol.RecurseParents = m_recurseParentsSetting;
			}
		}
		/// <summary>
		/// Save the setting on the Ui to the user preferences
		/// </summary>
		public void SaveOptionSetting()
		{
			// Setting the flag makes the next Init reload from preferences, which the lines below
			// leave equal to the current control values.
			m_saveOptionsSettings = true;
			ExplorerCheckOutDialogOptions.GetLatestVersion = m_getLatestVersionCheckBox.Checked;
			ExplorerCheckOutDialogOptions.DependencyRelation = m_relationsSettingsCotrol.Relations;
			ExplorerCheckOutDialogOptions.RecurseParents = m_relationsSettingsCotrol.RecurseParents;
		}
		/// <summary>
		/// Save the setting on the Ui to the local variables for permanent session storage
		/// </summary>
		public void SaveFormSetting()
		{
			m_saveOptionsSettings = false;
			m_getLatestVersionCheckBoxChecked = m_getLatestVersionCheckBox.Checked;
			m_relationSetting = m_relationsSettingsCotrol.Relations;
			m_recurseParentsSetting=m_relationsSettingsCotrol.RecurseParents;
		}
	}
}
