/*
 * Dialog that lets the user choose which files, and their related files, to get and the local
 * folder to put them in, filling a GetLatestVersionDataModel that the caller reads after an OK
 * result. On Load the title is set from the selection and SetDialogData reloads the model's
 * relationship view, hands its item list to the hierarchy view and resolves the target folder from
 * the current working folder. The hierarchy view calls back into OnGetLocalPathHandler for each
 * item's local path, and a directory change refreshes those paths. The settings button edits the
 * model's relationship options and reruns SetDialogData; OK copies the checked items and directory
 * into the model.
 */
namespace Connectivity.Explorer.Document
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	using Connectivity.Services.Document;
	using Connectivity.Common;
	using Connectivity.Common.Vault;
	using Connectivity.Application.VaultBase;
	using Connectivity.Explorer.Framework;

	public class GetLatestVersionForm : ExplorerDialog
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_helpButton;
		private System.Windows.Forms.Button m_settingsButton;
		private DirectoryControl m_directoryControl;
		private System.Windows.Forms.GroupBox m_groupBox;
		private VaultHierarchyViewControl m_vhViewControl;

		/// <summary>
		/// Shared with the command: read for the active folder, selection and relationship
		/// settings, and written with the selected files and target directory when OK is pressed.
		/// </summary>
		private GetLatestVersionCommand.GetLatestVersionDataModel m_getLvDataModel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GetLatestVersionForm(GetLatestVersionCommand.GetLatestVersionDataModel getLvDataModel)
			: base()
		{
			InitializeComponent();

			m_getLvDataModel = getLvDataModel;
			
			m_vhViewControl.ActiveFolder = getLvDataModel.ActiveFolder;
			// The view asks this form for the local path of each hierarchy item through this
			// delegate, so the paths follow whatever the directory box holds.
			m_vhViewControl.GetLocalPathDelegate = new VaultHierarchyViewControl.GetLocalPathHandler(OnGetLocalPathHandler);
			m_vhViewControl.RemoveOutOfConeLibraries = true;

			// When the directory box reports a valid directory, the view recomputes its local
			// paths against it.
			m_directoryControl.ValidDirectoryChangedNotification += new DirectoryControl.ValidDirectoryChangedNotificationHandler(OnValidDirectoryChangedNotificationHandler);

			// The message bar about files hidden by permissions is set up here but shown or hidden
			// later by SetDialogData; clicking it opens the longer explanation.
			this.PopupMessageBarControl.Image = Connectivity.Explorer.Framework.FrameworkImages.GetImage(Connectivity.Explorer.Framework.FrameworkImages.ImageIds16.SecurityFilter);
			this.PopupMessageBarControl.Message = Utilities.ResourceUtil.GetString("permissionsCloakedFilesShort");
			this.PopupMessageBarControl.Click += new EventHandler(this.PopupMessageBarControl_Click);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Released before the base disposal whatever the disposing flag is; the OK handler
			// also releases it before closing.
			ExplorerModelEventManager.Release();

			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetLatestVersionForm));
			this.label1 = new System.Windows.Forms.Label();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_helpButton = new System.Windows.Forms.Button();
			this.m_settingsButton = new System.Windows.Forms.Button();
			this.m_directoryControl = new Connectivity.Explorer.Document.DirectoryControl();
			this.m_groupBox = new System.Windows.Forms.GroupBox();
			this.m_vhViewControl = new Connectivity.Explorer.Document.VaultHierarchyViewControl();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			// 
			// m_cancelButton
			// 
			resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
			// 
			// m_okButton
			// 
			resources.ApplyResources(this.m_okButton, "m_okButton");
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Name = "m_okButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
			this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
			// 
			// m_helpButton
			// 
			resources.ApplyResources(this.m_helpButton, "m_helpButton");
			this.m_helpButton.Name = "m_helpButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
			this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
			// 
			// m_settingsButton
			// 
			resources.ApplyResources(this.m_settingsButton, "m_settingsButton");
			this.m_settingsButton.Name = "m_settingsButton";
			this.m_helpProviderDialog.SetShowHelp(this.m_settingsButton, ((bool)(resources.GetObject("m_settingsButton.ShowHelp"))));
			this.m_settingsButton.Click += new System.EventHandler(this.m_settingsButton_Click);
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
			// m_groupBox
			// 
			resources.ApplyResources(this.m_groupBox, "m_groupBox");
			this.m_groupBox.Name = "m_groupBox";
			this.m_helpProviderDialog.SetShowHelp(this.m_groupBox, ((bool)(resources.GetObject("m_groupBox.ShowHelp"))));
			this.m_groupBox.TabStop = false;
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
            // GetLatestVersionForm
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
			this.Controls.Add(this.m_directoryControl);
			this.Controls.Add(this.m_settingsButton);
			this.Controls.Add(this.m_helpButton);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_vhViewControl);
			this.Controls.Add(this.m_groupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.HelpKeyword = "ID_expgetlatestref.htm";
			this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "GetLatestVersionForm";
			this.PersistLocation = true;
			this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Load += new System.EventHandler(this.GetLatestVersionForm_Load);
			this.ResumeLayout(false);
		}

		
		/// <summary>
		/// Only a DirectoryControl sender triggers the refresh; any other sender is ignored.
		/// </summary>
		private void OnValidDirectoryChangedNotificationHandler(object sender)
		{
			DirectoryControl dc = sender as DirectoryControl;
			if (null == dc)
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
		/// Returns the local path for one hierarchy item, or an empty string when the sender or
		/// item is of another type or no directory can be found. An empty directory box is first
		/// filled from the working folder mapped to the view's virtual root, so later calls reuse
		/// it; with no virtual root the box is cleared and no path is formed.
		/// </summary>
		private string OnGetLocalPathHandler(object sender, VaultHierarchyItem vhi)
		{
			VaultHierarchyViewControl curVaultHierarchyViewControlVariable = sender as VaultHierarchyViewControl;
			EnhancedHierarchyItem ehi = vhi as EnhancedHierarchyItem;
			
			if (null == curVaultHierarchyViewControlVariable || null == ehi)
				return string.Empty;

			string curDirectory = m_directoryControl.Directory;
			
			if (null == curDirectory || curDirectory.Length == 0)
			{
				// Try to use the current working folder
				string workingFolder = m_vhViewControl.VirtualRootDirectoryName;
				if (workingFolder.Length != 0)
				{
					m_directoryControl.Directory = CurrentWorkingFolder.Retrieve(workingFolder);
					curDirectory = m_directoryControl.Directory;
				}
			    else
			    {
					m_directoryControl.Directory = string.Empty;
					return string.Empty;
			    }
			}
			// The item's virtual path, the view's virtual root and the chosen local directory
			// together give the item's path on disk.
			return VaultHierarchyItem.FormLocalPathFromVirtualPath(ehi.VirtualPath, curVaultHierarchyViewControlVariable.VirtualRootDirectoryName, curDirectory);
		}

		/// <summary>
		/// Rebuilds the dialog from the data model inside an event-manager transaction that is
		/// closed at the end. The virtual root is captured before the reload so that a root change
		/// caused by the new item list can be detected below.
		/// </summary>
		private void SetDialogData()
		{
			ExplorerModelEventManager.EventManager.BeginTransaction();

			string virtualRootDirPath = m_vhViewControl.VirtualRootDirectoryName;
			string localRootDirPath = CurrentWorkingFolder.Retrieve(virtualRootDirPath);

			m_getLvDataModel.ReloadFileVersionRelationshipView();

			// An empty item list, or one missing any selected file version, is reported and leaves
			// only Cancel and Help usable.
			if (null == m_getLvDataModel.EHIList || m_getLvDataModel.EHIList.Count == 0)
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("itemsLostFromSelectionSet"), Utilities.ResourceUtil.GetString("getLatestVersionErrorDlgTitle"));

				AllowOnlyCancelAndHelp();
			}
			else if(!EnhancedHierarchyItem.AllFileVersionsAreInHiearchyList(m_getLvDataModel.SelectionList, m_getLvDataModel.EHIList))
			{
				CommonMessageBox.Show(Utilities.ResourceUtil.GetString("itemsLostFromSelectionSet"), Utilities.ResourceUtil.GetString("getLatestVersionErrorDlgTitle"));

				AllowOnlyCancelAndHelp();
			}
			
			// The message bar appears only when the model has a CloakedFiles value.
			if (m_getLvDataModel.CloakedFiles == null)
			{
				this.PopupMessageBarControl.Hide();
			}
			else
			{
				this.PopupMessageBarControl.Show();
			}
			
			m_vhViewControl.HierarchyItemList = m_getLvDataModel.EHIList;
			m_getLvDataModel.VirtualRootDirectory = m_vhViewControl.VirtualRootDirectoryName;
			// If the new item list moved the virtual root, the target directory is reset to the
			// working folder of the new root and copied into the model.
			if (m_getLvDataModel.VirtualRootDirectory != virtualRootDirPath)
			{
				m_directoryControl.Directory = CurrentWorkingFolder.Retrieve(m_getLvDataModel.VirtualRootDirectory);
				m_getLvDataModel.TargetDirectory = m_directoryControl.Directory;
			}

			ExplorerModelEventManager.EventManager.EndTransaction();
		}
		
		/// <summary>
		/// Disables every top-level control, then re-enables Cancel and Help, so the user can only
		/// leave or read help.
		/// </summary>
		private void AllowOnlyCancelAndHelp()
		{
			foreach (Control childControl in this.Controls)
			{
				childControl.Enabled = false;
			}

			m_cancelButton.Enabled = true;
			m_helpButton.Enabled = true;
		}

		private void GetLatestVersionForm_Load(object sender, System.EventArgs e)
		{
			// With exactly one selected item its quoted name fills the title; otherwise the
			// generic multiple-files text does.
			if (m_getLvDataModel.SelectionList.Count == 1)
			{
				object firstObj = m_getLvDataModel.SelectionList[0];
				FileVersion fileVersion = firstObj as FileVersion;
				string filename = "'" + fileVersion.Name + "'";
				this.Text = string.Format(Utilities.ResourceUtil.GetString("getLatestVersionTitle"), filename);
			}
			else
			{
				string multipleFilesString = Utilities.ResourceUtil.GetString("multipleFiles");
				this.Text = string.Format(Utilities.ResourceUtil.GetString("getLatestVersionTitle"), multipleFilesString);
			}

			SetDialogData();
		}

		private void m_okButton_Click(object sender, System.EventArgs e)
		{
			if (!m_directoryControl.Validate())
			{
				// DialogResult.None keeps the form open, since the OK button's own DialogResult
				// would otherwise close it.
				this.DialogResult = DialogResult.None;
				return;
			}

			m_getLvDataModel.SelectedFiles = new ArrayList(m_vhViewControl.GetSelectedItems());
			m_getLvDataModel.TargetDirectory = m_directoryControl.Directory;

			// With nothing checked the user is asked; a Yes answer closes the dialog as cancelled,
			// any other answer keeps it open.
			if (m_getLvDataModel.SelectedFiles.Count == 0)
			{
				string errorMsg = Utilities.ResourceUtil.GetString("noSelectedFilesError");
				string errorCaption = Utilities.ResourceUtil.GetString("noSelectedFilesCaption");
				DialogResult dialogResult = CommonMessageBox.Show(errorMsg, errorCaption, ButtonType.OKCANCEL);

				if (dialogResult == DialogResult.Yes)
				{
					this.DialogResult = DialogResult.Cancel;
				}
				else
				{
					this.DialogResult = DialogResult.None;
				}
				
				return;
			}

			ExplorerModelEventManager.Release();

			this.DialogResult = DialogResult.OK;
		}

		private void m_settingsButton_Click(object sender, System.EventArgs e)
		{
			// The model's relationship settings seed the settings form; on OK the three values are
			// written back and SetDialogData rebuilds the item list with them.
			RelationshipSettingsForm frm = new RelationshipSettingsForm(m_getLvDataModel.Relations, m_getLvDataModel.RecurseParents);
            frm.Owner = this;
			if (frm.ShowDialog() == DialogResult.OK)
			{
				m_getLvDataModel.Relations = frm.Relations;
				m_getLvDataModel.RecurseChildren = frm.RecurseChildren;
				m_getLvDataModel.RecurseParents = frm.RecurseParents;

				SetDialogData();
			}
			frm.Dispose();
		}

		private void m_helpButton_Click(object sender, System.EventArgs e)
		{
			this.ShowHelp();
		}

		private void PopupMessageBarControl_Click(object sender, EventArgs e)
		{
			CommonMessageBox.Show(Utilities.ResourceUtil.GetString("permissionsCloakedFiles"), Connectivity.Explorer.Framework.ExplorerApp.Application.Title, ButtonType.CLOSE);
		}
	}
}
