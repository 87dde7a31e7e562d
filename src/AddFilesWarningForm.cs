/*
 * A Yes/No confirmation dialog. It shows a message from the caller, adds a localized question
 * about continuing, and reports whether the user ticked the check box. Yes is the accept button
 * and No is the cancel button, so Enter returns DialogResult.Yes and Escape returns
 * DialogResult.No.
 */
using System.ComponentModel;
using System.Windows.Forms;
namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for AddFilesWarningForm.
	/// </summary>
	public class AddFilesWarningForm : Connectivity.Explorer.Framework.ExplorerDialog
	{
		private System.Windows.Forms.Label m_messageLabel;
		private System.Windows.Forms.Button m_yesButton;
		private System.Windows.Forms.Button m_noButton;
		private System.Windows.Forms.CheckBox m_dontShowAgainCheckBox1;
		private System.ComponentModel.Container components = null;

		public AddFilesWarningForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The title is set after InitializeComponent, so it replaces any caption that the
			// designer resources applied to the form.
			Text = Utilities.ResourceUtil.GetString("addFilesWarningDialogTitle");
		}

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
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFilesWarningForm));
			this.m_messageLabel = new System.Windows.Forms.Label();
			this.m_yesButton = new System.Windows.Forms.Button();
			this.m_noButton = new System.Windows.Forms.Button();
			this.m_dontShowAgainCheckBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_messageLabel
			// 
			resources.ApplyResources(this.m_messageLabel, "m_messageLabel");
			this.m_messageLabel.Name = "m_messageLabel";
			this.m_helpProviderDialog.SetShowHelp(this.m_messageLabel, ((bool)(resources.GetObject("m_messageLabel.ShowHelp"))));
			// 
			// m_yesButton
			// 
			resources.ApplyResources(this.m_yesButton, "m_yesButton");
			this.m_yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.m_yesButton.Name = "m_yesButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_yesButton, ((bool)(resources.GetObject("m_yesButton.ShowHelp"))));
			// 
			// m_noButton
			// 
			resources.ApplyResources(this.m_noButton, "m_noButton");
			this.m_noButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.m_noButton.Name = "m_noButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_noButton, ((bool)(resources.GetObject("m_noButton.ShowHelp"))));
			// 
			// m_dontShowAgainCheckBox1
			// 
			resources.ApplyResources(this.m_dontShowAgainCheckBox1, "m_dontShowAgainCheckBox1");
			this.m_dontShowAgainCheckBox1.Name = "m_dontShowAgainCheckBox1";
			this.m_helpProviderDialog.SetShowHelp(this.m_dontShowAgainCheckBox1, ((bool)(resources.GetObject("m_dontShowAgainCheckBox1.ShowHelp"))));
			// 
			// AddFilesWarningForm
			// 
			this.AcceptButton = this.m_yesButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_noButton;
			this.Controls.Add(this.m_dontShowAgainCheckBox1);
			this.Controls.Add(this.m_messageLabel);
			this.Controls.Add(this.m_yesButton);
			this.Controls.Add(this.m_noButton);
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "AddFilesWarningForm";
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ResumeLayout(false);
		}
		#endregion

		public string Message
		{
			get
			{
				return m_messageLabel.Text;
			}
			set
			{
				// The getter returns the combined label text. Reading Message after setting "X"
				// therefore gives "X", two line breaks and the question, not "X" alone.
				m_messageLabel.Text = value + "\r\n\r\n" + Utilities.ResourceUtil.GetString("DoYouWantToContinue");
			}
		}
		public bool DontShowAgain
		{
			get
			{
				return m_dontShowAgainCheckBox1.Checked;
			}
		}

	}
}
