/*
 * Dialog that asks for a new property group name and shows a validation error beside the text box.
 * The name is checked on every text change and again on OK. Duplicate detection is delegated to
 * the caller's delegate, and OK keeps the dialog open while an error is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for NewPropertyGroupForm.
	/// </summary>
	public class NewPropertyGroupForm : ExplorerDialog
	{
        /// <summary>
        /// Returns true when the name is already taken; the second argument is the group being
        /// modified, and it is null for a new group.
        /// </summary>
        public delegate bool IsDuplicateGroupNameDelegate(string newGroupName, IPropertyManagementPropGroup modifiedGroup);

		private IsDuplicateGroupNameDelegate m_isDuplicateGroupNameHandler;
        private Color m_normalColor;		

		private System.Windows.Forms.TextBox m_groupName;
		private System.Windows.Forms.Button m_okBtn;
		private System.Windows.Forms.Button m_cancelBtn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button m_helpBtn;
		private Connectivity.Common.ExtendedErrorProvider m_errorProvider;
        private System.ComponentModel.Container components;
        private System.Drawing.Color m_errorColor = System.Drawing.Color.Red;

        public NewPropertyGroupForm(IsDuplicateGroupNameDelegate isDuplicateGroupNameHandler)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            m_isDuplicateGroupNameHandler = isDuplicateGroupNameHandler;
            // Stores the text box's starting text color.
            m_normalColor = m_groupName.ForeColor;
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

		#region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewPropertyGroupForm));
            this.m_groupName = new System.Windows.Forms.TextBox();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.m_helpBtn = new System.Windows.Forms.Button();
            this.m_errorProvider = new Connectivity.Common.ExtendedErrorProvider();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_groupName
            // 
            resources.ApplyResources(this.m_groupName, "m_groupName");
            this.m_groupName.Name = "m_groupName";
            this.m_helpProviderDialog.SetShowHelp(this.m_groupName, ((bool)(resources.GetObject("m_groupName.ShowHelp"))));
            this.m_groupName.TextChanged += new System.EventHandler(this.m_groupName_TextChanged);
            // 
            // m_okBtn
            // 
            resources.ApplyResources(this.m_okBtn, "m_okBtn");
            this.m_okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okBtn.Name = "m_okBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_okBtn, ((bool)(resources.GetObject("m_okBtn.ShowHelp"))));
            this.m_okBtn.Click += new System.EventHandler(this.m_okBtn_Click);
            // 
            // m_cancelBtn
            // 
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelBtn, ((bool)(resources.GetObject("m_cancelBtn.ShowHelp"))));
            this.m_cancelBtn.Click += new System.EventHandler(this.m_cancelBtn_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // m_helpBtn
            // 
            resources.ApplyResources(this.m_helpBtn, "m_helpBtn");
            this.m_helpBtn.Name = "m_helpBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpBtn, ((bool)(resources.GetObject("m_helpBtn.ShowHelp"))));
            this.m_helpBtn.Click += new System.EventHandler(this.m_helpBtn_Click);
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            resources.ApplyResources(this.m_errorProvider, "m_errorProvider");
            // 
            // NewPropertyGroupForm
            // 
            this.AcceptButton = this.m_okBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelBtn;
            this.Controls.Add(this.m_helpBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_cancelBtn);
            this.Controls.Add(this.m_okBtn);
            this.Controls.Add(this.m_groupName);
            this.HelpKeyword = "ID_propmgmnt.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "NewPropertyGroupForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		private void m_okBtn_Click(object sender, System.EventArgs e)
		{
			// Runs the validation again, so an untouched empty box is flagged before the check.
			// The handler ignores its arguments, so null is accepted.
			m_groupName_TextChanged(this, null);
			
			if ( m_errorProvider.CheckForErrors(true) )
			{
				// Setting None cancels the close that m_okBtn's DialogResult of OK would otherwise
				// cause.
				DialogResult = DialogResult.None;			
			}
		}

		private void m_cancelBtn_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		public string GroupName
		{
			// Returns the raw text, so any surrounding spaces are kept.
			get { return m_groupName.Text; }
		}

		/// <summary>
		/// Checks run in a fixed order: empty, then invalid, then duplicate. The first failure sets
		/// its message and returns, and the error is cleared only when all three pass. A name of
		/// only spaces counts as empty, but the later checks see the untrimmed text.
		/// </summary>
		private void m_groupName_TextChanged(object sender, System.EventArgs e)
		{
			// trim it
			
			if ( m_groupName.Text.Trim().Length == 0 )
			{
				m_errorProvider.SetError(m_groupName, Utilities.ResourceUtil.GetString("emptyPropertyName"));
				return;
			}
			
			if ( !PropertyUpdateUtils.ValidPropertyName(m_groupName.Text) )
			{
				m_errorProvider.SetError(m_groupName, Utilities.ResourceUtil.GetString("invalidPropertyName") );
				return;
			}
	 	
			// Passes null as the modified group because this dialog only creates new groups.
			if ( m_isDuplicateGroupNameHandler(m_groupName.Text, null) )
			{
				m_errorProvider.SetError(m_groupName, Utilities.ResourceUtil.GetString("duplicateGroupName"));
			}
			else
			{
				m_errorProvider.SetError(m_groupName, null);
			}
		}

		private void m_helpBtn_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
	}
}
