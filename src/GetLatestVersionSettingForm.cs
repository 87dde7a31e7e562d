/*
 * Edits the dependency-relation and recurse-parents settings for getting the latest version. It
 * keeps two stores: the shared ExplorerGetLatestVersionDialogOptions and a snapshot held in this
 * form's fields. m_saveOptionsSetting decides which store Init loads the control from. Load and
 * Cancel both call Init, OK takes a new snapshot, and only SaveOptionSetting writes back to the
 * shared options.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for GetLatestVersionSettingForm.
	/// </summary>
	public class GetLatestVersionSettingForm : Connectivity.Explorer.Framework.ExplorerDialog
	{
        private RelationsSettingsControl m_relationsSettingsControl;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_helpButton;
        private Connectivity.Services.Document.FileVersion.DependencyRelationEnum m_relationSetting;
        private bool m_recurseParentsSetting;
		/// <summary>
		/// Starts true, so the first Init loads from the shared options; after any SaveFormSetting
		/// it is false, until SaveOptionSetting sets it again.
		/// </summary>
		private bool m_saveOptionsSetting = true;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GetLatestVersionSettingForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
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
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetLatestVersionSettingForm));
			this.m_relationsSettingsControl = new RelationsSettingsControl();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_helpButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_relationsSettingsControl
			// 
			resources.ApplyResources(this.m_relationsSettingsControl, "m_relationsSettingsControl");
			this.m_relationsSettingsControl.Name = "m_relationsSettingsControl";
			this.m_relationsSettingsControl.ParentSelectionEnabled = true;
			this.m_relationsSettingsControl.RecurseParents = true;
			this.m_relationsSettingsControl.Relations = Connectivity.Services.Document.FileVersion.DependencyRelationEnum.CHILDREN_DATA;
			this.m_helpProviderDialog.SetShowHelp(this.m_relationsSettingsControl, ((bool)(resources.GetObject("m_relationsSettingsControl.ShowHelp"))));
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
			// GetLatestVersionSettingForm
			// 
			this.AcceptButton = this.m_okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_cancelButton;
			this.Controls.Add(this.m_helpButton);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_relationsSettingsControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpKeyword = "ID_settings_get_latest.htm";
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "GetLatestVersionSettingForm";
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Load += new System.EventHandler(this.GetLatestVersionSettingForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		private void GetLatestVersionSettingForm_Load(object sender, System.EventArgs e)
		{
			Init();
		}

		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			SaveFormSetting();
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void m_cancelButton_Click(object sender, System.EventArgs e)
		{
			// Puts the control back to the last snapshot (or to the shared options if
			// SaveOptionSetting was the last save call), which discards the user's edits.
			Init();
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void m_helpButton_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
		#endregion

        #region Public Methods

		public void Init()
		{
			if (m_saveOptionsSetting)
			{
				// On the first Load, for example, this copies the shared values into the control
				// and then snapshots them, which clears the flag, so later calls to Init restore
				// from the snapshot instead.
				m_relationsSettingsControl.Relations = ExplorerGetLatestVersionDialogOptions.DependencyRelation;
				m_relationsSettingsControl.RecurseParents = ExplorerGetLatestVersionDialogOptions.RecurseParents;
				SaveFormSetting();
			}
			else
			{
				m_relationsSettingsControl.Relations = m_relationSetting;
				m_relationsSettingsControl.RecurseParents = m_recurseParentsSetting;
			}
		}

        public void SaveOptionSetting()
        {
            // Setting the flag makes the next Init reload from the shared options rather than from
            // the snapshot.
            m_saveOptionsSetting = true;
            ExplorerGetLatestVersionDialogOptions.DependencyRelation = m_relationsSettingsControl.Relations;
            ExplorerGetLatestVersionDialogOptions.RecurseParents = m_relationsSettingsControl.RecurseParents;
        }

        public void SaveFormSetting()
        {
            // Clearing the flag makes Init restore the control from these fields from now on.
            m_saveOptionsSetting = false;
            m_relationSetting = m_relationsSettingsControl.Relations;
            m_recurseParentsSetting = m_relationsSettingsControl.RecurseParents;
        }

        #endregion

	}
}
