/*
 * Shows a FileAttachmentControl in a dialog for one explorer object and passes file lists in and
 * out of it. The constructor builds the controls, adds the object's name to the caption, then
 * passes the mode and feature flags on to the control. Callers load files with one of the SetFiles
 * overloads before showing the dialog and read the result back with GetFiles. OK closes with
 * DialogResult.OK, and Cancel closes without setting a result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for FileAttachmentForm.
	/// </summary>
	public class FileAttachmentForm : Connectivity.Explorer.Framework.ExplorerDialog
	{
		#region Data Members
		private const string SERVICE_NAME = "Document FileAttachmentForm";
		private FileAttachmentControl m_fileAttachmentControl;
		private System.Windows.Forms.Button m_btnOk;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnHelp;
		private Connectivity.Explorer.Framework.IExplorerObject m_baseObject;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Public Methods

		public FileAttachmentForm(IExplorerObject baseObject, 
								  FileAttachmentControl.ControlMode mode, 
								  ExplorerCommandContext context,
								  bool supportPinning, 
								  bool supportSlider, 
								  bool supportAuxFiles)
		{
			m_baseObject = baseObject;
			// This must run before SetParameters, because InitializeComponent creates
			// m_fileAttachmentControl.
			InitializeComponent();
			// Runs after InitializeComponent, so the object's name is appended to the caption that
			// the designer resources set; baseObject must not be null.
			this.Text += " " + m_baseObject.Name;

			m_fileAttachmentControl.SetParameters(mode, supportPinning, 
				supportSlider, supportAuxFiles);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public void SetFiles(ArrayList fileNumbersAndPins)
		{
			// Converts the list of file-version and pin entries into a hashtable before handing it
			// on, because the control's single-argument SetFiles takes that hashtable form.
			var filesHash = Connectivity.Common.Utilities.TransformArrayListFVPtoHashFVP(fileNumbersAndPins);
			m_fileAttachmentControl.SetFiles(filesHash);
		}

		public void SetFiles(ArrayList versions, Hashtable files)
		{
			m_fileAttachmentControl.SetFiles(versions, files);
		}

		public ArrayList GetFiles()
		{
			// Wraps the control's result in a new ArrayList, so callers that add or remove entries
			// do not change the control's own collection.
			return new ArrayList(m_fileAttachmentControl.GetFiles());
		}
		#endregion

		#region Private Methods

		private void m_btnOk_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();			
		}		

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			// Closes without setting DialogResult, so callers never see OK from this path.
			Close();
		}

		private void m_btnHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileAttachmentForm));
			this.m_fileAttachmentControl = new FileAttachmentControl();
			this.m_btnOk = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_fileAttachmentControl
			// 
			this.m_fileAttachmentControl.Context = null;
			this.m_fileAttachmentControl.EnableExplorerObjectMenus = true;
			this.m_fileAttachmentControl.FileCloaked = false;
			resources.ApplyResources(this.m_fileAttachmentControl, "m_fileAttachmentControl");
			this.m_fileAttachmentControl.Name = "m_fileAttachmentControl";
			this.m_fileAttachmentControl.PropertyProvider = null;
			this.m_fileAttachmentControl.ServiceName = null;
			this.m_helpProviderDialog.SetShowHelp(this.m_fileAttachmentControl, ((bool)(resources.GetObject("m_fileAttachmentControl.ShowHelp"))));
			// 
			// m_btnOk
			// 
			resources.ApplyResources(this.m_btnOk, "m_btnOk");
			this.m_btnOk.Name = "m_btnOk";
			this.m_helpProviderDialog.SetShowHelp(this.m_btnOk, ((bool)(resources.GetObject("m_btnOk.ShowHelp"))));
			this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_helpProviderDialog.SetShowHelp(this.m_btnCancel, ((bool)(resources.GetObject("m_btnCancel.ShowHelp"))));
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_btnHelp
			// 
			resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
			this.m_btnHelp.Name = "m_btnHelp";
			this.m_helpProviderDialog.SetShowHelp(this.m_btnHelp, ((bool)(resources.GetObject("m_btnHelp.ShowHelp"))));
			this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
			// 
			// FileAttachmentForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_btnHelp);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOk);
			this.Controls.Add(this.m_fileAttachmentControl);
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "FileAttachmentForm";
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
