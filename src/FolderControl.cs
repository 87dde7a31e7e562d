using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// helper control for packandgoform.
	/// </summary>
	public class FolderControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button m_browseButton;
		private Connectivity.Common.ExtendedErrorProvider m_errorProvider;
		
		private Connectivity.Explorer.Framework.ExplorerCommandContext m_context;

		public Connectivity.Explorer.Framework.ExplorerCommandContext Context
		{
			get
			{
				return m_context;
			}
			set
			{
				m_context = value;
			}
		}

		public Connectivity.Services.Document.Folder Folder
		{
			// Returns null for a missing path or for any exception thrown during the lookup, and
			// never throws itself.
			get
			{
				Connectivity.Services.Document.Folder retFolder = null;
				try
				{
					if(Connectivity.Services.Document.Folders.FolderPathExists(this.FolderPath))
					{
						retFolder = Connectivity.Services.Document.Folders.GetFolderByPath(this.FolderPath);
					}
				}
				catch(System.Exception)
				{
				}
				return retFolder;
			}
		}

		/// <summary>
		/// folder path validation; checks that the folder exists and holds files
		/// </summary>
		/// <returns>bool if validation OK</returns>
		public bool Validate(bool showMessage)
		{
			// Trim the text before validation, since we can't
			// make the textbox modify user input
			m_folderText.Text = m_folderText.Text.Trim();
			string errorMsg = null;
			// Folder reads the text box, so the trim above must happen before this line.
			Connectivity.Services.Document.Folder folder = this.Folder;

			if (m_folderText.Text.Length == 0 || folder == null)
			{
				errorMsg = Utilities.ResourceUtil.GetString("folderErrorMessage");
			}
			else if (!folderHasAnyFiles(folder))
			{
				errorMsg = Utilities.ResourceUtil.GetString("labelsEmptyFolderShortError");
			}

			if (errorMsg != null)
			{
				if (showMessage)
				{
					CommonMessageBox.Show(errorMsg, Utilities.ResourceUtil.GetString("folderErrorCaption"), ButtonType.OK);
				}
				// A failure sets the error on the control itself. Success clears both the control
				// and the text box.
				m_errorProvider.SetError(this,errorMsg);
				return false;
			}
			else
			{
				m_errorProvider.SetError(this,null);
				m_errorProvider.SetError(m_folderText,null);
				return true;
			}
		}

		/// <summary>
		/// Depth-first, returning at the first non-cloaked file found. A tree without such files
		/// returns false only after every subfolder has been visited.
		/// </summary>
		private bool folderHasAnyFiles(Connectivity.Services.Document.Folder folder)
		{
			if (folder.GetFiles(File.Attributes.AllNonCloaked).Count > 0)
				return true;
			foreach (Connectivity.Services.Document.Folder f in folder.GetFolders())
			{
				if (folderHasAnyFiles(f))
					return true;
			}
			return false;
		}

		/// <summary>
		/// property folder path
		/// </summary>
		public string FolderPath
		{
			get
			{
				return m_folderText.Text;
			}
			set
			{
				m_folderText.Text = value;
			}
		}

		private System.Windows.Forms.TextBox m_folderText;
		private System.ComponentModel.Container components;
		/// <summary>
		/// constructor
		/// </summary>
		public FolderControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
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
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderControl));
            this.m_folderText = new System.Windows.Forms.TextBox();
            this.m_browseButton = new System.Windows.Forms.Button();
            this.m_errorProvider = new Connectivity.Common.ExtendedErrorProvider();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_folderText
            // 
            resources.ApplyResources(this.m_folderText, "m_folderText");
            this.m_errorProvider.SetIconPadding(this.m_folderText, ((int)(resources.GetObject("m_folderText.IconPadding"))));
            this.m_folderText.Name = "m_folderText";
            this.m_folderText.Leave += new System.EventHandler(this.m_folderText_Leave);
            // 
            // m_browseButton
            // 
            resources.ApplyResources(this.m_browseButton, "m_browseButton");
            this.m_browseButton.Click += new System.EventHandler(this.m_browseButton_Click);
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            resources.ApplyResources(this.m_errorProvider, "m_errorProvider");
            // 
            // FolderControl
            // 
            this.Controls.Add(this.m_browseButton);
            this.Controls.Add(this.m_folderText);
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
		/// <summary>
		/// folder browse button click handler; show folder select dialog rooted at the top level folder
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_browseButton_Click(object sender, System.EventArgs e)
		{
			// Get the rootfolder

			Folder folder = Folders.GetRootFolder();
			// No dialog is shown when there is no root folder.
			if(null != folder)
			{
				SelectFolderDialog dialog = new SelectFolderDialog(folder, FolderPath);
				// Errors are cleared before the dialog, so cancelling leaves no error shown even
				// when the old path is invalid.
				m_errorProvider.SetError(this,null);
				m_errorProvider.SetError(m_folderText,null);
				if (DialogResult.OK== dialog.ShowDialog())
				{
					m_folderText.Text = dialog.SelectedFolderPath;
					// Passing false sets only the error icon and shows no message box. Leaving the
					// text box does the same.
					this.Validate(false);
				}
			}
		}
		/// <summary>
		/// folder text box leave event handler; validate folder path
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_folderText_Leave(object sender, System.EventArgs e)
		{	
			this.Validate(false);
		}
	}
}
