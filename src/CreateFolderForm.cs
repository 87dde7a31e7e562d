/*
 * Dialog that asks for a new folder name and rejects bad names before it closes. The OK handler
 * writes the trimmed name back into the text box with trailing dots removed, then keeps the dialog
 * open with a message when that name is empty or holds a path separator, volume separator or one
 * of * ? < > | $ ". Callers read the accepted name through Folder after an OK result.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.Services.Document;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
	public partial class CreateFolderForm : ExplorerDialog
	{
		private TextBox m_textBox_Folder;
		private System.Windows.Forms.Label m_label_Folder;
		private Button m_button_Cancel;
		private Button m_button_OK;
		private Button m_button_Help;
		private Container components = null;
		
		/// <summary>
		/// Only used by the constructor to switch the help topic to the library page.
		/// </summary>
		bool m_creatingLibrary;

		public CreateFolderForm(bool creatingLibrary)
		{
			InitializeComponent();			
			m_creatingLibrary = creatingLibrary;
			if (m_creatingLibrary)
				HelpKeyword = "ID_exp_folder_lib_create_ref.htm";

		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code	

		#endregion
				
		private void m_button_Help_Click(object sender, System.EventArgs e)
		{
            ShowHelp();
		}

		private void m_button_OK_Click(object sender, System.EventArgs e)
		{
			// Folder trims whitespace first and then trailing dots go, so " docs.. " becomes
			// "docs"; a name made only of dots becomes empty and fails the next check.
			m_textBox_Folder.Text = Folder.TrimEnd(new char[]{'.'});
			//disallow creating an empty named subfolder
			if (Folder == string.Empty)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("createFolderEmptyNameError"), this.Text);
				// None overrides the OK button's DialogResult, so the form stays open for the user
				// to correct the name.
				this.DialogResult = DialogResult.None;
				return;
			}

			//disallow forbidden characters
			char[] forbiddenChars = {System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar, 
										System.IO.Path.VolumeSeparatorChar, '*', '?', '<', '>', '|', '$', '"'};

			if (Folder.IndexOfAny(forbiddenChars) != -1)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("createFolderBadCharInNameError"), this.Text);
				this.DialogResult = DialogResult.None;
				return;
			}

			this.DialogResult = DialogResult.OK;
		}

		public string Folder
		{
			get
			{
				// Trimmed on every read, so the returned name has no leading or trailing spaces
				// even when the text box still does.
				return m_textBox_Folder.Text.Trim();
			}
			set
			{
				m_textBox_Folder.Text = value;
			}
		}
	}
}
