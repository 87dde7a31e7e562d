/*
 * Runs the check-out dialog, which shows the files to check out in a hierarchy tree and collects
 * the target directory, a comment and the get-latest choice into a shared CheckOutDataModel. On
 * load, the title is set from the selection count and SetDialogData refreshes the model and fills
 * the tree. The tree calls back into the form for each node's colour, tooltip and relative local
 * path. Changing the relationship settings refreshes the data again. The OK handler writes the
 * user's choices back into the model and keeps the dialog open when the directory is invalid or
 * nothing is selected.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Data;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Admin;
using Connectivity.Application.VaultBase;
using Connectivity.Proxies.Security;

namespace Connectivity.Explorer.Document
{
	public class CheckOutForm : ExplorerDialog
	{
		private DirectoryControl m_directoryControl;
		private System.Windows.Forms.TextBox m_commentTextBox;
		private System.Windows.Forms.GroupBox m_groupBox;
		private System.Windows.Forms.Button m_helpButton;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Button m_settingsButton;
		private System.Windows.Forms.Label m_label1;
		private System.Windows.Forms.Label m_label2;
		private VaultHierarchyViewControl m_vhViewControl;
		private System.Windows.Forms.CheckBox m_getLatestCheckBox;


		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Supplied by the caller and shared with it: the form reads the selection and settings
        /// from it and writes the user's choices back into it.
        /// </summary>
        private CheckOutCommand.CheckOutDataModel m_coDataModel;

        public CheckOutForm(CheckOutCommand.CheckOutDataModel dataModel)
  		{
            m_coDataModel = dataModel;
			// Must run before any control is touched below, because the controls are only created
			// here.
			InitializeComponent();
			// Initialize the files tree view
			m_vhViewControl.ActiveFolder = dataModel.InitialFolder;
			// register the node attribute delegate
			m_vhViewControl.NodeAttributeDelegate = new VaultHierarchyViewControl.NodeAttributeHandler(NodeAttributeHandler);
            m_vhViewControl.GetLocalPathDelegate = new VaultHierarchyViewControl.GetLocalPathHandler(GetLocalPathHandler);
			// Set after InitializeComponent, which assigns false; setting it earlier would be
			// overwritten.
			m_vhViewControl.RemoveOutOfConeLibraries = true;

            // When the model does not let the user choose a directory, the control stays visible
            // but cannot be edited; its value is still read on OK.
            if (dataModel.SpecifyCheckoutDirectory == false)
            {
                m_directoryControl.Enabled = false;
            }
            
			// listen for notification that a valid directory has been entered
			m_directoryControl.ValidDirectoryChangedNotification += new DirectoryControl.ValidDirectoryChangedNotificationHandler(OnValidDirectoryChangedNotificationHandler);

            // The message bar is only configured here; SetDialogData shows or hides it depending
            // on whether the model reports cloaked files.
            this.PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.exp_ErrorCriticalSmall);
            this.PopupMessageBarControl.Message = Utilities.ResourceUtil.GetString("permissionsCloakedFilesShort");
            this.PopupMessageBarControl.Click +=new EventHandler(PopupMessageBarControl_Click);
        }

        private void OnValidDirectoryChangedNotificationHandler(object sender)
		{
            DirectoryControl directoryCtrl = sender as DirectoryControl;
			// Ignores notifications from any sender that is not a DirectoryControl.
			if (directoryCtrl == null)
			{
				return;
			}

			// directory text box validated new directory, redraw file tree, lengthen the dir delta columns
			m_vhViewControl.RefreshLocalPaths();
		}


        private CurrentWorkingFolder CurrentWorkingFolder
		{
			get
			{
				// Reads the working-folder store from the application instance on each access, so
				// it is never cached in the form.
				return VaultExplorerAppBase.Instance.CurrentWorkingFolder;
			}
		}		

		// Handles requests from the VaultHierarchyViewControl that needs a full local path
		// for a physical file, folder item, etc.
		private string GetLocalPathHandler(object sender, VaultHierarchyItem vhi)
		{
			VaultHierarchyViewControl vhViewControl = sender as VaultHierarchyViewControl;
			EnhancedHierarchyItem ehi = vhi as EnhancedHierarchyItem;
			// Items that are not EnhancedHierarchyItem, or calls from another sender type, get an
			// empty path.
			if (vhViewControl == null || ehi == null)
			{
				return string.Empty;
			}
			string dirName = m_directoryControl.Directory;
			if (dirName == null || dirName.Length == 0)
			{

				// With no directory entered, the tree's virtual root name is used to look up a
				// remembered working folder.
				string virtName = m_vhViewControl.VirtualRootDirectoryName;
				if (virtName.Length != 0)
				{
					// Set fixes BR 1306
					m_directoryControl.Directory = CurrentWorkingFolder.Retrieve(virtName);
					dirName = m_directoryControl.Directory;
				}
				else
				{
					// VxW currently does not work in a virtual root dir situation.
					m_directoryControl.Directory = string.Empty;
					// Without a virtual root name there is no default, so the directory is cleared
					// and no path is shown.
					return string.Empty;
				}
			}
			
			dirName  = VaultHierarchyItem.FormLocalPathFromVirtualPath(ehi.VirtualPath, vhViewControl.VirtualRootDirectoryName, dirName);
			// Displays the path relative to the chosen directory by replacing that directory's
			// text with ".\".
			return dirName.Replace(m_directoryControl.Directory, ".\\");
		}

		// This function is used by VaultHierarchyTreeControl when creating nodes.
		// VaultHierarchyTreeControl uses the callback function to customize the appearance of
		// the nodes.
		private void NodeAttributeHandler(object sender, VaultHierarchyItem vhi, VaultHierarchyViewControl.NodeAttributes nodeAttributes)
		{
			EnhancedHierarchyItem ehi = vhi as EnhancedHierarchyItem;
            // Files listed in the model's shared set under their master id are drawn in blue with
            // a shared tooltip.
            if (m_coDataModel.SharedFiles != null && m_coDataModel.SharedFiles[ehi.File.MasterId] != null)
            {
                nodeAttributes.foreColor = Color.Blue;
                nodeAttributes.toolTip = Utilities.ResourceUtil.GetString("fileIsShared");
            }

            EnhancedHierarchyItem.CheckedOutToEnum checkedOutToResult;
            checkedOutToResult = ehi.QueryFileCheckedOutTo();
            // Runs after the shared check, so a checked-out file's gray colour and tooltip replace
            // the blue shared ones.
            switch (checkedOutToResult)
			{
				case EnhancedHierarchyItem.CheckedOutToEnum.NO_ONE:
				case EnhancedHierarchyItem.CheckedOutToEnum.SELF_WRONG_MACHINE:
					// Unchecked files and files checked out by the same user on another machine
					// keep their current look.
					break;
				case EnhancedHierarchyItem.CheckedOutToEnum.SELF:
				case EnhancedHierarchyItem.CheckedOutToEnum.SELF_WRONG_DIR:
				case EnhancedHierarchyItem.CheckedOutToEnum.SOMEONE_ELSE:
					// Checked out to this user, to this user in another directory, or to someone
					// else; each is grayed, and the tooltip names the version's creating user.
					nodeAttributes.foreColor = SystemColors.GrayText;
					nodeAttributes.toolTip = Utilities.ResourceUtil.Format("fileCheckedOutTo", ehi.FileVersion.CreateUserName);
					break;
				default:
					// Any other state returns and leaves the node attributes as they are.
					return;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckOutForm));
            this.m_label1 = new System.Windows.Forms.Label();
            this.m_getLatestCheckBox = new System.Windows.Forms.CheckBox();
            this.m_commentTextBox = new System.Windows.Forms.TextBox();
            this.m_label2 = new System.Windows.Forms.Label();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_settingsButton = new System.Windows.Forms.Button();
            this.m_directoryControl = new Connectivity.Explorer.Document.DirectoryControl();
            this.m_groupBox = new System.Windows.Forms.GroupBox();
            this.m_vhViewControl = new Connectivity.Explorer.Document.VaultHierarchyViewControl();
            this.SuspendLayout();
            // 
            // m_label1
            // 
            resources.ApplyResources(this.m_label1, "m_label1");
            this.m_label1.Name = "m_label1";
            this.m_helpProviderDialog.SetShowHelp(this.m_label1, ((bool)(resources.GetObject("m_label1.ShowHelp"))));
            // 
            // m_getLatestCheckBox
            // 
            this.m_getLatestCheckBox.Checked = true;
            this.m_getLatestCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.m_getLatestCheckBox, "m_getLatestCheckBox");
            this.m_getLatestCheckBox.Name = "m_getLatestCheckBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_getLatestCheckBox, ((bool)(resources.GetObject("m_getLatestCheckBox.ShowHelp"))));
            // 
            // m_commentTextBox
            // 
            this.m_commentTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.m_commentTextBox, "m_commentTextBox");
            this.m_commentTextBox.Name = "m_commentTextBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_commentTextBox, ((bool)(resources.GetObject("m_commentTextBox.ShowHelp"))));
            // 
            // m_label2
            // 
            resources.ApplyResources(this.m_label2, "m_label2");
            this.m_label2.Name = "m_label2";
            this.m_helpProviderDialog.SetShowHelp(this.m_label2, ((bool)(resources.GetObject("m_label2.ShowHelp"))));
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
            // m_settingsButton
            // 
            resources.ApplyResources(this.m_settingsButton, "m_settingsButton");
            this.m_settingsButton.Name = "m_settingsButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_settingsButton, ((bool)(resources.GetObject("m_settingsButton.ShowHelp"))));
            this.m_settingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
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
            // CheckOutForm
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_directoryControl);
            this.Controls.Add(this.m_settingsButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_commentTextBox);
            this.Controls.Add(this.m_getLatestCheckBox);
            this.Controls.Add(this.m_label2);
            this.Controls.Add(this.m_label1);
            this.Controls.Add(this.m_vhViewControl);
            this.Controls.Add(this.m_groupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_expcheckoutfilesref.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "CheckOutForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.CheckOutForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The OK button carries DialogResult.OK, so the form closes after this handler unless
		/// DialogResult is set back to None.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// if directory control says directory is not valid, don't process
			if (!m_directoryControl.Validate())
			{
				// None cancels the close, so the user can correct the directory.
				this.DialogResult = DialogResult.None;
				return;
			}
			
            // The choices are copied into the model before the empty check below, so the model is
            // updated even if the dialog then stays open.
            m_coDataModel.SelectedFiles = new ArrayList(m_vhViewControl.GetSelectedItems());
            m_coDataModel.Comment = m_commentTextBox.Text;
            // The model stores the opposite of the checkbox: checked means get the latest copy, so
            // DontGetLocalCopyState is false.
            m_coDataModel.DontGetLocalCopyState = !m_getLatestCheckBox.Checked;
            m_coDataModel.CheckOutDirectory = m_directoryControl.Directory;

            if (m_coDataModel.SelectedFiles.Count == 0)
			{
				DialogResult result;
				string question = Utilities.ResourceUtil.GetString("noSelectedFilesError");
				string caption = Utilities.ResourceUtil.GetString("noSelectedFilesCaption");
				
				result = CommonMessageBox.Show(question, caption, ButtonType.OKCancelBox);
				if (result == DialogResult.Yes) 
				{
					this.DialogResult = DialogResult.Abort;
					return;
				}
				
				// When no file is selected, None keeps the dialog open.
				this.DialogResult = DialogResult.None;
			}
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			ShowHelp();			
		}

		/// <summary>
		/// Refreshes the model and tree inside one model-event transaction so the listeners see a
		/// single batch of changes. The transaction is ended even when the refresh throws.
		/// </summary>
		private void SetDialogData()
		{
			// begin transaction of model data changes.  End transaction happens at bottom
			// of this function
			ExplorerModelEventManager.EventManager.BeginTransaction();
			// Everything in the try runs inside the transaction begun above, so listeners get one
			// batch of changes.
			try
			{
			
			ArrayList list = null;

			String oldVirtName = m_vhViewControl.VirtualRootDirectoryName;

			// This will refetch on recurse and relation setting changes etc.
			m_coDataModel.RefreshData();

			list = m_coDataModel.EHIList;
			// An empty result means the selection was lost: the user is told, and only Cancel and
			// Help stay usable.
			if (list == null || list.Count == 0)
			{
                CommonMessageBox.Show(Utilities.ResourceUtil.GetString("itemsLostFromSelectionSet"), Utilities.ResourceUtil.GetString("checkOutErrorDlgTitle"));
				AllowOnlyCancelAndHelp();
			}
			else if (!m_coDataModel.GetDependencies.AllSelectionsInList(list))
			{
                CommonMessageBox.Show(Utilities.ResourceUtil.GetString("itemsLostFromSelectionSet"), Utilities.ResourceUtil.GetString("checkOutErrorDlgTitle"));
				AllowOnlyCancelAndHelp();
				// The list is cleared so the tree is emptied rather than filled with a list that
				// does not contain all the selected files.
				list = null;
			}

            if ((m_coDataModel.CloakedFiles == null) || (m_coDataModel.CloakedFiles.Count == 0))
            {
                this.PopupMessageBarControl.Hide();
            }
            else
            {
                this.PopupMessageBarControl.Show();
            }

            // Assigning the list can change the tree's virtual root name, which is compared with
            // the saved name below.
            m_vhViewControl.HierarchyItemList = list;

			String newVirtName = m_vhViewControl.VirtualRootDirectoryName;
            m_coDataModel.VirtualRootDirectory = newVirtName;
			
			// on a virtual directory name change, set the dir control field to the new default directory.
			if (newVirtName != oldVirtName)
			{
				m_directoryControl.Directory = CurrentWorkingFolder.Retrieve(newVirtName);
                m_coDataModel.CheckOutDirectory = m_directoryControl.Directory;
            }

			}
			finally
			{
				// Runs even when the refresh throws, so the transaction is never left open.
				ExplorerModelEventManager.EventManager.EndTransaction();
			}
		}

		private void AllowOnlyCancelAndHelp()
		{
			// If we have a problem with the data, only allow the cancel button and the
			// help button
			foreach (System.Windows.Forms.Control cncl in this.Controls)
			{
				cncl.Enabled = false;
			}

			m_cancelButton.Enabled = true;
			m_helpButton.Enabled = true;
		}

		private void CheckOutForm_Load(object sender, System.EventArgs e)
		{
			// The title is set first; SetDialogData then refreshes and fills the tree.
			LoadFileAndRelations();
			SetDialogData();
		}

		private void LoadFileAndRelations()
		{
			// With one selection the title shows its name in quotes; with several it says multiple
			// files; with none it keeps the designer title.
			if (m_coDataModel.GetDependencies.NumSelections == 1)
			{
				String file = "'" + m_coDataModel.GetDependencies.GetSelectionName(0) + "'";
				Text = Utilities.ResourceUtil.Format("checkOutDialogTitle", file);
			}
			else if (m_coDataModel.GetDependencies.NumSelections > 1)
			{
				Text = Utilities.ResourceUtil.Format("checkOutDialogTitle", Utilities.ResourceUtil.GetString("multipleFiles"));
			}
		}

		private void SettingsButton_Click(object sender, System.EventArgs e)
		{
			// We need to run the relationship settings dialog again which could reperform the get
			// which is dangerous and expensive, but optimize on input changes as to not reget anything
			// from the database to save performance.

            RelationshipSettingsForm dlog = new RelationshipSettingsForm(m_coDataModel.Relations, m_coDataModel.RecurseParents);
			dlog.Owner = this;
			// Settings are copied and data is refreshed only when the settings dialog returns OK.
			if (dlog.ShowDialog() == DialogResult.OK)
			{
                m_coDataModel.Relations = dlog.Relations;
                m_coDataModel.RecurseChildren = dlog.RecurseChildren;
                m_coDataModel.RecurseParents = dlog.RecurseParents;
				// SetDialogData does database stuff if it has to.
				SetDialogData();

				//	BR2185, but note, we don't need to refetch the state of the actual file again as it does not change,
				//	we just do an array prune.
				if (m_directoryControl.Directory != string.Empty)
				{
					m_vhViewControl.RefreshLocalPaths();		// do this after relations setting updated
				}
			}
			dlog.Dispose();
		}

        private void PopupMessageBarControl_Click(object sender, EventArgs e)
        {
            // Shows the full cloaked-files message that the short bar text stands for.
            CommonMessageBox.Show(Utilities.ResourceUtil.GetString("permissionsCloakedFiles"), Connectivity.Explorer.Framework.ExplorerApp.Application.Title, ButtonType.OKBox);
        }
	}
}
