#pragma warning disable 1591

namespace Connectivity.Explorer.Document
{
	partial class CreateFolderForm
	{
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(CreateFolderForm));
         this.m_label_Folder = new global::System.Windows.Forms.Label();
         this.m_textBox_Folder = new global::System.Windows.Forms.TextBox();
         this.m_button_Cancel = new global::System.Windows.Forms.Button();
         this.m_button_OK = new global::System.Windows.Forms.Button();
         this.m_button_Help = new global::System.Windows.Forms.Button();
         this.SuspendLayout();
         // 
         // m_label_Folder
         // 
         resources.ApplyResources(this.m_label_Folder, "m_label_Folder");
         this.m_label_Folder.Name = "m_label_Folder";
         // 
         // m_textBox_Folder
         // 
         resources.ApplyResources(this.m_textBox_Folder, "m_textBox_Folder");
         this.m_textBox_Folder.Name = "m_textBox_Folder";
         // 
         // m_button_Cancel
         // 
         resources.ApplyResources(this.m_button_Cancel, "m_button_Cancel");
         this.m_button_Cancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
         this.m_button_Cancel.Name = "m_button_Cancel";
         // 
         // m_button_OK
         // 
         resources.ApplyResources(this.m_button_OK, "m_button_OK");
         this.m_button_OK.DialogResult = global::System.Windows.Forms.DialogResult.OK;
         this.m_button_OK.Name = "m_button_OK";
         this.m_button_OK.Click += new global::System.EventHandler(this.m_button_OK_Click);
         // 
         // m_button_Help
         // 
         resources.ApplyResources(this.m_button_Help, "m_button_Help");
         this.m_button_Help.Name = "m_button_Help";
         this.m_button_Help.Click += new global::System.EventHandler(this.m_button_Help_Click);
         // 
         // CreateFolderForm
         // 
         this.AcceptButton = this.m_button_OK;
         resources.ApplyResources(this, "$this");
         this.CancelButton = this.m_button_Cancel;
         this.Controls.Add(this.m_button_Help);
         this.Controls.Add(this.m_button_OK);
         this.Controls.Add(this.m_button_Cancel);
         this.Controls.Add(this.m_textBox_Folder);
         this.Controls.Add(this.m_label_Folder);
         this.HelpKeyword = "ID_expfoldercreateref.htm";
         this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
         this.m_helpProviderDialog.SetHelpNavigator(this, ((global::System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
         this.Name = "CreateFolderForm";
         this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
         this.ResumeLayout(false);
         this.PerformLayout();

		}
	}
}
#pragma warning restore 1591
