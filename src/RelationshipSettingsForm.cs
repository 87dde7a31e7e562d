/*
 * An OK/Cancel dialog that wraps a relations settings control. The constructor seeds the control
 * with the caller's relation choice and parent-recursion flag. The properties read the control's
 * current values back and pass writes through to it, so callers read the user's choices after the
 * dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static Connectivity.Services.Document.FileVersion;
namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for RelationshipSettingsForm.
	/// </summary>
	public class RelationshipSettingsForm : Connectivity.Explorer.Framework.ExplorerDialog
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private RelationsSettingsControl m_relationsSettingsControl;
		private System.Windows.Forms.Button m_helpButton;

		/// <summary>
		/// The arguments are applied after InitializeComponent, so they override the designer
		/// defaults of Dependency and RecurseParents = true.
		/// </summary>
		public RelationshipSettingsForm(DependencyRelationEnum relations, bool recurseParents)
		{
			InitializeComponent();
			Text = Utilities.ResourceUtil.GetString ("relationshipSettingsTitle");

			m_relationsSettingsControl.Relations = relations;
			m_relationsSettingsControl.RecurseParents = recurseParents;
		}

		public DependencyRelationEnum Relations
		{
			get
			{
				return m_relationsSettingsControl.Relations;
			}
			set
			{
				m_relationsSettingsControl.Relations = value;
			}
		}
		
		/// <summary>The readonly property to access the recurseChildren member in the settings form.</summary>
		public bool RecurseChildren
		{
			// There is no setter, so callers cannot seed this value. It comes from the control
			// alone.
			get { return m_relationsSettingsControl.RecurseChildren; }
		}

		public bool RecurseParents
		{
			get
			{
				return m_relationsSettingsControl.RecurseParents;
			}
			set
			{
				m_relationsSettingsControl.RecurseParents = value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>Initializes the controls on the relationship settings form.</summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelationshipSettingsForm));
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_helpButton = new System.Windows.Forms.Button();
			this.m_relationsSettingsControl = new Connectivity.Explorer.Document.RelationsSettingsControl();
			this.SuspendLayout();
			// 
			// m_okButton
			// 
			resources.ApplyResources(this.m_okButton, "m_okButton");
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Name = "m_okButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
			// 
			// m_cancelButton
			// 
			resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
			// 
			// m_helpButton
			// 
			resources.ApplyResources(this.m_helpButton, "m_helpButton");
			this.m_helpButton.Name = "m_helpButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
			this.m_helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// m_relationsSettingsControl
			// 
			resources.ApplyResources(this.m_relationsSettingsControl, "m_relationsSettingsControl");
			this.m_relationsSettingsControl.Name = "m_relationsSettingsControl";
			this.m_relationsSettingsControl.ParentSelectionEnabled = true;
			this.m_relationsSettingsControl.RecurseParents = true;
			this.m_relationsSettingsControl.Relations = Connectivity.Services.Document.FileVersion.DependencyRelationEnum.Dependency;
			this.m_helpProviderDialog.SetShowHelp(this.m_relationsSettingsControl, ((bool)(resources.GetObject("m_relationsSettingsControl.ShowHelp"))));
			// 
			// RelationshipSettingsForm
			// 
			this.AcceptButton = this.m_okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_cancelButton;
			this.Controls.Add(this.m_relationsSettingsControl);
			this.Controls.Add(this.m_helpButton);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.HelpKeyword = "ID_expsettingsref.htm";
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "RelationshipSettingsForm";
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ResumeLayout(false);

		}


		/// <summary>
		/// The help button has no DialogResult, so clicking it opens help through the
		/// ExplorerDialog base's ShowHelp and leaves the dialog open.
		/// </summary>
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			this.ShowHelp();		
		}
	}
}
