/*
 * Builds a dialog that lists the files under a vault folder and lets the user choose which to get
 * and the local directory to put them in. On load, a progress dialog runs m_progressBar_DoWork,
 * which gathers hierarchy items from the initial folder and passes them to SetDialogData.
 * SetDialogData strips cloaked items and loads the rest into the hierarchy view, calling through
 * the main form's Invoke when required. The directory control and the view control depend on each
 * other: a valid directory change refreshes the view's local paths, and the view asks
 * OnGetLocalPathHandler to build each path from that directory. On OK the selected items get their
 * final local paths and are exposed through SelectedFiles.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Win;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for GetEntireFolderForm.
	/// </summary>
	public class GetEntireFolderForm : ExplorerDialog
	{
		private Button m_helpButton;
		private Button m_okButton;
		private Button m_cancelButton;
		private System.Windows.Forms.Label m_label1;
		private Container components;
		/// <summary>
		/// Left null when the constructor receives null; GetEntireFolderForm_Load then reports a
		/// critical error and aborts.
		/// </summary>
		private Folder m_initFolder;
		/// <summary>
		/// Filled by the DoWork handler and trimmed of cloaked items by SetDialogDataHelper; Load
		/// checks it after the progress dialog closes.
		/// </summary>
		private ArrayList m_fvSelectionList;
		private ArrayList m_selectedFiles;
		/// <summary>
		/// Null when no cloaked items were removed, which hides the popup message bar; any other
		/// value shows it.
		/// </summary>
		private ArrayList m_cloakedFiles;
		private DirectoryControl m_directoryControl;
		private System.Windows.Forms.GroupBox groupBox1;
		private Connectivity.Explorer.Document.VaultHierarchyViewControl m_vhViewControl;
		/// <summary>
		/// Holds a value only while Load's progress dialog is running, and is reset to null once it
		/// closes.
		/// </summary>
		private SteppedProgressReporter m_progressReporter;

		public GetEntireFolderForm(Folder initFolder) 
		{
			if (initFolder != null)
			{
				m_initFolder = initFolder;
			}

			// Required for Windows Form Designer support
			InitializeComponent();

			// These settings must follow InitializeComponent, which creates the controls and sets
			// RemoveOutOfConeLibraries to false; this line and the next ones override that.
			m_vhViewControl.ActiveFolder = initFolder;
			m_vhViewControl.GetLocalPathDelegate = new VaultHierarchyViewControl.GetLocalPathHandler(OnGetLocalPathHandler);
			m_vhViewControl.RemoveOutOfConeLibraries = true;
			// A valid directory change makes the view recompute the local paths it shows against
			// the new directory.
			m_directoryControl.ValidDirectoryChangedNotification += new DirectoryControl.ValidDirectoryChangedNotificationHandler(OnValidDirectoryChangedNotificationHandler);

            PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.Permission);
            PopupMessageBarControl.Message = Utilities.ResourceUtil.GetString("permissionsCloakedFilesShort");
            PopupMessageBarControl.Click += new EventHandler(PopupMessageBarControl_Click);
		}

		private void OnValidDirectoryChangedNotificationHandler(object sender)
		{
			DirectoryControl directoryControl = sender as DirectoryControl;

			if (directoryControl == null)
				return;

			m_vhViewControl.RefreshLocalPaths();
		}

		private CurrentWorkingFolder CurrentWorkingFolder
		{
			get
			{
				return VaultExplorerAppBase.Instance.CurrentWorkingFolder;
			}
		}

		/// <summary>
		/// Returns an empty string when the sender or item has an unexpected type. If the directory
		/// box is empty, it falls back to the working folder stored for the view's virtual root
		/// name and writes that value back into the box. If there is no root name, it clears the
		/// box and returns empty.
		/// </summary>
		private string OnGetLocalPathHandler(object sender, VaultHierarchyItem vhi)
		{
			VaultHierarchyViewControl tag = sender as VaultHierarchyViewControl;
			EnhancedHierarchyItem item = vhi as EnhancedHierarchyItem;

			if (tag == null || item == null)
				return string.Empty;

			string directory = m_directoryControl.Directory;

			if (directory == null || directory.Length == 0)
			{
				string wsVirtualRootDirectoryName = m_vhViewControl.VirtualRootDirectoryName;
				if (wsVirtualRootDirectoryName.Length > 0)
				{
					m_directoryControl.Directory = CurrentWorkingFolder.Retrieve(wsVirtualRootDirectoryName);
					directory = m_directoryControl.Directory;
				}
				else
				{
					m_directoryControl.Directory = string.Empty;
					return string.Empty;
				}
			}

			return VaultHierarchyItem.FormLocalPathFromVirtualPath(item.VirtualPath, tag.VirtualRootDirectoryName, directory);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Runs before the disposing check, so the event manager is released whether the form
			// is disposed explicitly or finalized.
			ExplorerModelEventManager.Release();

			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetEntireFolderForm));
			this.m_label1 = new System.Windows.Forms.Label();
			this.m_helpButton = new System.Windows.Forms.Button();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_directoryControl = new Connectivity.Explorer.Document.DirectoryControl();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_vhViewControl = new Connectivity.Explorer.Document.VaultHierarchyViewControl();
			this.SuspendLayout();
			// 
			// m_label1
			// 
			resources.ApplyResources(this.m_label1, "m_label1");
			this.m_label1.Name = "m_label1";
			this.m_helpProviderDialog.SetShowHelp(this.m_label1, ((bool)(resources.GetObject("m_label1.ShowHelp"))));
			// 
			// m_helpButton
			// 
			resources.ApplyResources(this.m_helpButton, "m_helpButton");
			this.m_helpButton.Name = "m_helpButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
			this.m_helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// m_okButton
			// 
			resources.ApplyResources(this.m_okButton, "m_okButton");
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Name = "m_okButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
			this.m_okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// m_cancelButton
			// 
			resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
			// 
			// m_directoryControl
			// 
			resources.ApplyResources(this.m_directoryControl, "m_directoryControl");
			this.m_directoryControl.Directory = "";
			this.m_directoryControl.DirectoryMustExist = false;
			this.m_directoryControl.Name = "m_directoryControl";
			this.m_helpProviderDialog.SetShowHelp(this.m_directoryControl, ((bool)(resources.GetObject("m_directoryControl.ShowHelp"))));
			this.m_directoryControl.SupportsEnvironmentVariables = false;
			this.m_directoryControl.SupportsUNC = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.m_helpProviderDialog.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
			this.groupBox1.TabStop = false;
			// 
			// m_vhViewControl
			// 
			resources.ApplyResources(this.m_vhViewControl, "m_vhViewControl");
			this.m_vhViewControl.HierarchyItemList = ((System.Collections.ArrayList)(resources.GetObject("m_vhViewControl.HierarchyItemList")));
			this.m_vhViewControl.ModelData = ((System.Collections.ArrayList)(resources.GetObject("m_vhViewControl.ModelData")));
			this.m_vhViewControl.Name = "m_vhViewControl";
			this.m_vhViewControl.ProgressReporter = null;
			this.m_vhViewControl.RemoveOutOfConeLibraries = false;
			this.m_vhViewControl.SelectedObject = null;
			this.m_helpProviderDialog.SetShowHelp(this.m_vhViewControl, ((bool)(resources.GetObject("m_vhViewControl.ShowHelp"))));
			this.m_vhViewControl.VirtualRootDirectoryName = "";
			// 
			// GetEntireFolderForm
			// 
			this.AcceptButton = this.m_okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_cancelButton;
			this.Controls.Add(this.m_directoryControl);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_helpButton);
			this.Controls.Add(this.m_label1);
			this.Controls.Add(this.m_vhViewControl);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.HelpKeyword = "ID_expgetfolderref.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "GetEntireFolderForm";
			this.PersistLocation = true;
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Load += new System.EventHandler(this.GetEntireFolderForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Null until OK passes directory validation; after that it holds a copy of the view's
		/// selected items.
		/// </summary>
		public System.Collections.ArrayList SelectedFiles
		{
			get { return m_selectedFiles; }
		}


		#endregion

		#region Private Methods

		/// <summary>
		/// Perform validation of the dir path when the user clicks on OK.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			if (!m_directoryControl.Validate())
			{
				// Resetting DialogResult to None keeps the dialog open, even though the OK button
				// itself carries DialogResult.OK.
				DialogResult = DialogResult.None;

				return;
			}

			m_selectedFiles = new ArrayList(m_vhViewControl.GetSelectedItems());
			string sDirPath = m_directoryControl.Directory;

			// Free up the timer's handler so we don't get anymore notifications.
			ExplorerModelEventManager.Release();

			if(sDirPath != null)
			{
				foreach(EnhancedHierarchyItem item in m_selectedFiles)
				{
					// Local paths are rebuilt here against the directory confirmed on OK,
					// replacing the preview paths the view displayed.
					item.LocalPath = VaultHierarchyItem.FormLocalPathFromVirtualPath(item.VirtualPath, m_vhViewControl.VirtualRootDirectoryName, sDirPath);
				}
			}

			// With nothing selected, Yes closes the dialog as Cancel. No runs an empty transaction
			// pair and keeps the dialog open.
			if (m_selectedFiles.Count == 0)
			{
				string wsQuestionText = Utilities.ResourceUtil.GetString("noSelectedFilesError");
				string wsTitle = Utilities.ResourceUtil.GetString("noSelectedFilesCaption");
				DialogResult wdrResult = CommonMessageBox.Show(wsQuestionText, wsTitle, ButtonType.YesNo);

				if (wdrResult == DialogResult.Yes)
				{
					DialogResult = DialogResult.Cancel;
				}
				else
				{
					ExplorerModelEventManager.EventManager.BeginTransaction();
					ExplorerModelEventManager.EventManager.EndTransaction();

					DialogResult = DialogResult.None;
				}
			}
		}
		
		/// <summary>
		/// Shows the help for the dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}

		/// <summary>
		/// Setup the dialog data when the form starts.
		/// </summary>
		private void SetDialogData()
		{
			// This is reached from the progress dialog's DoWork handler, so control updates go
			// through the main form's Invoke when that form reports InvokeRequired.
			Form wMainFrm = CommonApp.Instance.MainForm;

			if (wMainFrm != null && wMainFrm.InvokeRequired)
			{
                wMainFrm.Invoke(new SetDialogDataDelegate(SetDialogDataHelper), null);
				return;
			}

			SetDialogDataHelper();
		}

		private delegate void SetDialogDataDelegate();

		private void SetDialogDataHelper()
		{
			ExplorerModelEventManager.EventManager.BeginTransaction();

			// The list is passed by ref, so the call can change which list m_fvSelectionList
			// refers to, not just its contents.
			m_cloakedFiles = EnhancedHierarchyItem.RemoveCloakedFilesFromList(ref m_fvSelectionList);

			if (m_cloakedFiles == null)
			{
				PopupMessageBarControl.Hide();
			}
			else
			{
				PopupMessageBarControl.Show();
			}

			// Set the progress bar for the dialog so all the subsequent calls (eg VHViewControl, CustomVirtualVHI) will use it.
			m_vhViewControl.ProgressReporter = m_progressReporter;
			m_vhViewControl.HierarchyItemList = m_fvSelectionList;
			m_directoryControl.Directory = CurrentWorkingFolder.Retrieve(m_vhViewControl.VirtualRootDirectoryName);
			// Clear the progress bar,  item callbacks need to know not to use the progress bar.
			m_vhViewControl.ProgressReporter = null;
			ExplorerModelEventManager.EventManager.EndTransaction();
		}
		#endregion
		
		/// <summary>
		/// Cancels when the argument is missing or has no progress reporter. Any exception is shown
		/// to the user and also cancels.
		/// </summary>
		private void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
		{
			GetEntireFolderData wData = e.Argument as GetEntireFolderData;

			if (wData == null || wData.ProgressBarReporter == null)
			{
				e.Cancel = true;
				return;
			}

			try
			{
				m_fvSelectionList = EnhancedHierarchyItem.GetEnhancedHierarchyItemsFromFolder(
					m_initFolder, true, HiddenFilesVisibility.Setting, m_progressReporter);

				// An empty list cancels here; Load then sees the empty list and tells the user
				// there is nothing to get.
				if (m_fvSelectionList != null && m_fvSelectionList.Count == 0)
				{
					e.Cancel = true;
					return;
				}

				SetDialogData();
			}
			catch (Exception ex)
			{
				CommonMessageBox.Show(ex);
				e.Cancel = true;
			}
		}
        
		/// <summary>
		/// Setup the progress bar when the form starts
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GetEntireFolderForm_Load(object sender, System.EventArgs e)
		{
			// If we don't have an initial folder path we cannot operate
			if (m_initFolder == null)
			{
				CriticalError("checkOutNoActiveFolderError");
				return;
			}
			
			GetEntireFolderData wData = new GetEntireFolderData();

			// The using block disposes the progress dialog once ShowDialog returns and the result
			// check below has run.
			using (CommonProgressDlg wDlg = new CommonProgressDlg())
			{
				Text = Utilities.ResourceUtil.Format("getEntireFolderTitle", m_initFolder.Name);

				wData.ProgressBarReporter = wDlg;
				wData.SteppedProgReporter = new SteppedProgressReporter(wDlg);
				m_progressReporter = wData.SteppedProgReporter;

				wDlg.Text1 = String.Empty;
				wDlg.Text2 = String.Empty;
				wDlg.Text3 = String.Empty;
				wDlg.AllowCancel = false;

				wDlg.DoWork += new DoWorkEventHandler(this.m_progressBar_DoWork);
				wDlg.Argument = wData;

				// The progress work is split into three steps starting at step 0, and the initial
				// percentage goes into the progress dialog's title.
				m_progressReporter.NumSteps = 3;
				m_progressReporter.CurrentStep = 0;
				m_progressReporter.SetStepProgress();
				wDlg.Text = Utilities.ResourceUtil.Format("getEntireFolderProgressBarTitle", wDlg.PercentageComplete);

				wDlg.ShowDialog();

				if (m_fvSelectionList == null || m_fvSelectionList.Count == 0)
				{
					CommonMessageBox.Show(Utilities.ResourceUtil.GetString("getEntireFolderNoFileToGet"),
						Utilities.ResourceUtil.GetString("getEntireFolderNoFileTitle"));
					// Failing from Load sets Abort and disposes the form, the same way
					// CriticalError does.
					DialogResult = DialogResult.Abort;
					Dispose();
				}
			}
            
			m_progressReporter = null;
		}

		private void CriticalError(string resString)
		{
			CommonMessageBox.Show(Utilities.ResourceUtil.GetString(resString), Utilities.ResourceUtil.GetString("getEntireErrorDlgTitle"));
			DialogResult = DialogResult.Abort;
			Dispose();
		}

		/// <summary>
		/// This gets called when you click the popup message bar.  This will display the cloak message again because the one initially might have
		/// been lost from having expanded the searches.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PopupMessageBarControl_Click(object sender, EventArgs e)
		{
			CommonMessageBox.Show(Utilities.ResourceUtil.GetString("permissionsCloakedFiles"), Utilities.ResourceUtil.GetString("inadequatePermissionsTitle"));
		}

		/// <summary>
		/// Carries the progress reporters into the DoWork handler through the progress dialog's
		/// Argument; DoWork checks only ProgressBarReporter.
		/// </summary>
		private class GetEntireFolderData
		{
			public ICommonProgressReporter	ProgressBarReporter = null;
			public SteppedProgressReporter	SteppedProgReporter = null;
		}
	}
}
