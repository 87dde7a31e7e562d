/*
 * Asks the user to confirm saving one file version and, on OK, downloads it to a folder. A caller
 * sets FileVersion, FileName, Type and Path before showing the dialog. The OK click handler then
 * joins Path with the version's own name and calls DownloadFileVersion.
 */
using System;
using System.Windows.Forms;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	public class ViewFileForm : Connectivity.Explorer.Framework.ExplorerDialog
	{
        /// <summary>
        /// Must be set through FileVersion before OK is clicked, because the OK handler reads it.
        /// </summary>
        FileVersion m_fileVersion;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label m_filename;
        private System.Windows.Forms.Label m_filetype;
        private System.Windows.Forms.Label m_question;
        private System.Windows.Forms.Button m_cancelBtn;
        private System.Windows.Forms.Button m_okBn;
        private System.ComponentModel.Container components = null;
		/// <summary>
		/// Indicates the location path where the file will be saved.
		/// </summary>
		private string m_Path = String.Empty;

        #region Properties
        public FileVersion FileVersion
        {
            set
            {
                m_fileVersion = value;
            }
        }
        public string FileName
        {
            set
            {
                // Appends to the caption loaded from resources, so each assignment adds more text
                // and setting it twice shows the value twice.
                this.m_filename.Text = m_filename.Text + value;    
            }
        }
		public string Path
		{
			set
			{
				m_Path	=	value;
			}
		}
        public string Type
        {
            set
            {
                // Appends to the resource caption in the same way as FileName.
                m_filetype.Text = m_filetype.Text + value;
            }
        }
        #endregion
        public ViewFileForm()
		{
			// Required Windows Form Designer support
						InitializeComponent();		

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
        /// Lays out the controls from the form's resources. OK and Cancel are the accept and cancel
        /// buttons, so Enter and Escape press them, and their DialogResult values close the modal
        /// dialog after their Click handlers run.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewFileForm));
            this.label1 = new System.Windows.Forms.Label();
            this.m_filename = new System.Windows.Forms.Label();
            this.m_filetype = new System.Windows.Forms.Label();
            this.m_question = new System.Windows.Forms.Label();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.m_okBn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // m_filename
            // 
            resources.ApplyResources(this.m_filename, "m_filename");
            this.m_filename.Name = "m_filename";
            this.m_helpProviderDialog.SetShowHelp(this.m_filename, ((bool)(resources.GetObject("m_filename.ShowHelp"))));
            // 
            // m_filetype
            // 
            resources.ApplyResources(this.m_filetype, "m_filetype");
            this.m_filetype.Name = "m_filetype";
            this.m_helpProviderDialog.SetShowHelp(this.m_filetype, ((bool)(resources.GetObject("m_filetype.ShowHelp"))));
            // 
            // m_question
            // 
            resources.ApplyResources(this.m_question, "m_question");
            this.m_question.Name = "m_question";
            this.m_helpProviderDialog.SetShowHelp(this.m_question, ((bool)(resources.GetObject("m_question.ShowHelp"))));
            // 
            // m_cancelBtn
            // 
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelBtn, ((bool)(resources.GetObject("m_cancelBtn.ShowHelp"))));
            this.m_cancelBtn.Click += new System.EventHandler(this.m_cancelBtn_Click);
            // 
            // m_okBn
            // 
            this.m_okBn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_okBn, "m_okBn");
            this.m_okBn.Name = "m_okBn";
            this.m_helpProviderDialog.SetShowHelp(this.m_okBn, ((bool)(resources.GetObject("m_okBn.ShowHelp"))));
            this.m_okBn.Click += new System.EventHandler(this.m_okBn_Click);
            // 
            // ViewFileForm
            // 
            this.AcceptButton = this.m_okBn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelBtn;
            this.Controls.Add(this.m_question);
            this.Controls.Add(this.m_filetype);
            this.Controls.Add(this.m_filename);
            this.Controls.Add(this.m_cancelBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_okBn);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ViewFileForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.ViewFileForm_Load);
            this.ResumeLayout(false);

        }
        #region Event Handlers
        private void label1_Click(object sender, System.EventArgs e)
        {

        }

        private void ViewFileForm_Load(object sender, System.EventArgs e)
        {

        }
        /// <summary>
        /// Save file to the specified folder
        /// </summary>
        private void m_okBn_Click(object sender, System.EventArgs e)
        {
			// The target is Path, a backslash, then the version name. For example, Path "C:\Docs"
			// and name "a.txt" give "C:\Docs\a.txt", and an empty Path gives "\a.txt".
			m_fileVersion.DownloadFileVersion(m_Path + "\\" + m_fileVersion.Name, new MultiSiteSyncProvider((ExplorerCommandContext)null, true));
        }
        private void m_saveBtn_Click(object sender, System.EventArgs e)
        {
			m_fileVersion.DownloadFileVersion(m_Path + "\\" + m_fileVersion.Name, new MultiSiteSyncProvider((ExplorerCommandContext)null, true));
        }

        private void m_cancelBtn_Click(object sender, System.EventArgs e)
        {
        }
        private void m_infoBtn_Click(object sender, System.EventArgs e)
        {
        }
        #endregion
    }
}
