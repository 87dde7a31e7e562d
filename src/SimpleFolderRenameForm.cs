/*
 * A modal dialog for renaming one folder. On load it fills the text box with the folder's current
 * name wrapped in the default prefix and suffix from NumberingSchemeState. On OK it first checks
 * the typed name locally: it must be non-empty, free of reserved characters and not clash with a
 * sibling folder. It then asks the folder for its delete restrictions; if any survive filtering
 * they are listed in a RestrictionsDialog instead of renaming. Only when both checks pass is
 * SimpleRenameFolderCommand.DoRename called, and the form closes with OK only if that call
 * succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{ 
	/// <summary>
	/// Rename dialog bound to the folder passed to its constructor; every handler reads that
	/// folder, so it must not be null.
	/// </summary>
	public class SimpleFolderRenameForm : ExplorerDialog
	{
		private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label m_NewNameLabel;
        private TextBox m_NewNameTextBox;
        private Button m_Ok;
        private Button m_Cancel;
        /// <summary>
        /// Set once in the constructor and never replaced; the Load handler, validation, the
        /// restriction lookup and DoRename all use it.
        /// </summary>
        private Folder m_selectedFolder;

        public SimpleFolderRenameForm(Folder selectedFolder)
		{
            InitializeComponent();
            // Assigning after InitializeComponent is enough because the Load handler, the first
            // reader of this field, runs only when the form is shown.
            m_selectedFolder = selectedFolder;
		}

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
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
		/// Designer supported code
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleFolderRenameForm));
            this.m_NewNameLabel = new System.Windows.Forms.Label();
            this.m_NewNameTextBox = new System.Windows.Forms.TextBox();
            this.m_Ok = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_NewNameLabel
            // 
            resources.ApplyResources(this.m_NewNameLabel, "m_NewNameLabel");
            this.m_NewNameLabel.Name = "m_NewNameLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_NewNameLabel, ((bool)(resources.GetObject("m_NewNameLabel.ShowHelp"))));
            // 
            // m_NewNameTextBox
            // 
            resources.ApplyResources(this.m_NewNameTextBox, "m_NewNameTextBox");
            this.m_NewNameTextBox.Name = "m_NewNameTextBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_NewNameTextBox, ((bool)(resources.GetObject("m_NewNameTextBox.ShowHelp"))));
            // 
            // m_Ok
            // 
            resources.ApplyResources(this.m_Ok, "m_Ok");
            this.m_Ok.Name = "m_Ok";
            this.m_helpProviderDialog.SetShowHelp(this.m_Ok, ((bool)(resources.GetObject("m_Ok.ShowHelp"))));
            this.m_Ok.Click += new System.EventHandler(this.m_Ok_Click);
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            this.m_helpProviderDialog.SetShowHelp(this.m_Cancel, ((bool)(resources.GetObject("m_Cancel.ShowHelp"))));
            this.m_Cancel.Click += new System.EventHandler(this.m_Cancel_Click);
            // 
            // SimpleFolderRenameForm
            // 
            this.AcceptButton = this.m_Ok;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Ok);
            this.Controls.Add(this.m_NewNameTextBox);
            this.Controls.Add(this.m_NewNameLabel);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "SimpleFolderRenameForm";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.SimpleFolderRenameForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        #region Event Handling
        private void SimpleFolderRenameForm_Load(object sender, System.EventArgs e)
        {
            // Runs once when the form is first shown, so the suggestion is built from the folder's
            // name at that moment.
            string currName = m_selectedFolder.Name;

            // default new name is prefix + currName + suffix
            string newName = NumberingSchemeState.GetDefaultRenamePrefix(true) + currName + NumberingSchemeState.GetDefaultRenameSuffix(true);

            // With prefix "Copy of " and an empty suffix, folder "Specs" would be suggested as
            // "Copy of Specs".
            m_NewNameTextBox.Text = newName;
            m_NewNameTextBox.Update();

        }
        #endregion

        #region ValidationOfInputs
        private bool ValidateFolderName()
        {
            // The trimmed text is written back to the box, so the user sees the normalized name
            // and DoRename later receives it.
            m_NewNameTextBox.Text = m_NewNameTextBox.Text.Trim();
            // Trailing dots are stripped after spaces: "  Specs.. " becomes "Specs", and "..."
            // becomes empty and fails the length check below.
            m_NewNameTextBox.Text = m_NewNameTextBox.Text.TrimEnd(new char[] { '.' });

            bool isValidName = true;

            // Each failing branch adds exactly one reason pair for the new name; the list is shown
            // only if the name is rejected.
            ArrayList noRenameFileRestrictions = new ArrayList();
            // Check the length 
            if (m_NewNameTextBox.Text.Length <= 0) //0 means no characters
            {
                string newRestrictionReason = string.Format(Resource.renameNoNewFoldername, m_NewNameTextBox.Text);
                noRenameFileRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(m_NewNameTextBox.Text, newRestrictionReason));
                isValidName = false;
            }
            else
            {
                // The siblings come from the server on every OK click, so the duplicate check
                // reflects the current contents of the parent folder.
                Folder parentFolder = RequestWrapper.GetParentFolderRequestWrapper(m_selectedFolder);
                List<Folder> foldersInFolder = RequestWrapper.GetFoldersRequestWrapper(parentFolder, false);
                bool folderNameExist = false;
                char[] illegalChar = { (char)34, (char)47, (char)63, (char)60, (char)62, (char)92, (char)58, (char)42, (char)124 };//34= ", 47= /, 63= ?, 60= <, 62= >, 92= \, 58= :, 42= *, 124= |
                // Check that the name does not contain Windows reserved characters
                if (m_NewNameTextBox.Text.IndexOfAny(illegalChar) != -1)
                {
                    string newRestrictionReason = string.Format(Resource.renameFolderContainsIllegalCharacters, m_NewNameTextBox.Text);
                    noRenameFileRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(m_NewNameTextBox.Text, newRestrictionReason));
                    isValidName = false;
                }
                else
                {
                    //check if folder already exists in the current folder
                    foreach (Folder currentFolder in foldersInFolder)
                    {
                        //rename does not allow any conflict folder name
                        if (currentFolder.Name.ToLower().Equals(m_NewNameTextBox.Text.ToLower()))
                        {
                            // The match ignores case, so "docs" clashes with "Docs". The folder
                            // being renamed is among the siblings, so entering its unchanged name
                            // is reported as a clash too.
                            folderNameExist = true;
                            break;
                        }
                    }
                    if (folderNameExist)
                    {
                        string newRestrictionReason = string.Format(Resource.renameFolderAlreadyExistInVault, m_NewNameTextBox.Text);
                        noRenameFileRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(m_NewNameTextBox.Text, newRestrictionReason));
                        isValidName = false;
                    }
                }
            }
            if (!isValidName)
            {
                using (RestrictionsDialog dlg = new RestrictionsDialog(noRenameFileRestrictions))
                {
                    // The item list is shown only when more than one reason was collected.
                    dlg.ItemsDisplay = (noRenameFileRestrictions.Count > 1);
                    dlg.SetMessagesExplicit(Resource.renameFolderRestrictionTitle, string.Format(Resource.renameFolderRestrictionInfo, m_selectedFolder.Name), string.Empty, Resource.renameFolderRestrictionListing);
                    dlg.ShowDialog();
                }
            }
            // The caller relies on false meaning the user has already been shown why.
            return isValidName;
        }
        #endregion
        #region Button Click Events

        private void m_Ok_Click(object sender, System.EventArgs e)
        {
            // Validation shows its own message, so returning here simply keeps the dialog open for
            // another try.
            if (ValidateFolderName() == false)
                return;

            // Any remaining delete restriction on the folder, for example a checked-out file,
            // blocks the rename; the reasons are shown and the dialog stays open.
            ArrayList deleteRestrictions = GetRestrictions(m_selectedFolder);
            if (deleteRestrictions.Count > 0)
            {
                using (RestrictionsDialog dlg = new RestrictionsDialog(deleteRestrictions))
                {
                    dlg.ItemsDisplay = true;
                    dlg.SetMessagesExplicit(Resource.renameFolderRestrictionTitle, string.Format(Resource.renameFolderRestrictionInfo, m_selectedFolder.Name), string.Empty, Resource.renameFolderRestrictionListing);
                    dlg.ShowDialog();
                }
            }
            else
            {
                
                    // On failure DialogResult stays unset, so the form remains open with the
                    // entered name.
                    bool isSuccessful = SimpleRenameFolderCommand.DoRename(m_selectedFolder, m_NewNameTextBox.Text, false);

                    if (isSuccessful)
                        DialogResult = DialogResult.OK;
            }

        }

        private void m_Cancel_Click(object sender, System.EventArgs e)
        {
            // Cancel also closes through the button's DialogResult and the form's CancelButton;
            // this handler sets the same value.
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region Rename restrictions management

        /// <summary>
        /// Builds RenameRestrictionGroup entries from the folder's delete restrictions, one group
        /// per restricted file name. For a library, a HasDependencies restriction is kept only if a
        /// matching file name exists higher in the tree; every other restriction is kept as is.
        /// </summary>
        private static ArrayList GetRestrictions(Folder currentfolder)
        {
            ArrayList restrictionList = new ArrayList();

            List<Folder.DeleteRestriction> restrictions = currentfolder.GetDeleteRestrictions(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);

            foreach (Folder.DeleteRestriction restriction in restrictions)
            {
                //Case 1: if the currentfolder is library
                if (currentfolder.IsLibrary && (restriction.Code.Equals(Folder.DeleteRestriction.Reason.HasDependencies))) //server restriction
                {
                    //rename of a library is possible only if there is no other file in the entire hierarchy tree having the same name as the library
                    bool checkCFilenameinLibraries = false;

                    // Walks from the parent upward and stops before the root, or at the first
                    // match. For Root/A/B/Lib it scans B, then A, and never the root itself; a
                    // library directly under the root scans nothing and drops the restriction.
                    for (Folder parent = RequestWrapper.GetParentFolderRequestWrapper(currentfolder); parent.Id != RequestWrapper.GetRootFolderRequestWrapper().Id && !checkCFilenameinLibraries; parent = RequestWrapper.GetParentFolderRequestWrapper(parent))
                    {
                        List<File> files = new List<File>();
                        // Only the latest version of each file is compared, and the name match
                        // with restriction.Info is case-sensitive.
                        files = RequestWrapper.GetFilesRequestWrapper(parent, File.Attributes.LatestOnly, false);

                        foreach (File file in files)
                        {
                            if (file.Name.Equals(restriction.Info))
                            {
                                checkCFilenameinLibraries = true;
                                break;
                            }
                        }
                    }

                    //if found, then store in renamefolderrestrictionlist
                    if (checkCFilenameinLibraries)
                    {
                        // Reuses an existing group for the same file so several reasons for one
                        // file appear together.
                        RestrictionGroup renameRestrictionGroup = RenameRestrictionGroup.GetFileRestrictions(restrictionList, restriction.File);
                        if (renameRestrictionGroup == null)
                        {
                            renameRestrictionGroup = new RenameRestrictionGroup(restriction.File);
                            restrictionList.Add(renameRestrictionGroup);
                        }
                        renameRestrictionGroup.AddRestriction(restriction.Code, restriction.Info);
                    }
                }
                else
                {
                    // Non-library folders and non-dependency reasons on libraries take this path,
                    // so they are kept without any name check.
                    RestrictionGroup restrictionGroup = RenameRestrictionGroup.GetFileRestrictions(restrictionList, restriction.File);
                    if (restrictionGroup == null)
                    {
                        restrictionGroup = new RenameRestrictionGroup(restriction.File);
                        restrictionList.Add(restrictionGroup);
                    }
                    restrictionGroup.AddRestriction(restriction.Code, restriction.Info);
                }

            }
            return restrictionList;
        }


        /// <summary>
        /// Ties restrictions to the failed-folder icon and turns delete-restriction codes into
        /// display text.
        /// </summary>
        private class RenameRestrictionGroup : RestrictionGroup
        {
            public RenameRestrictionGroup(string restrictedEntity)
                : base(restrictedEntity, RestrictionsDialog.RestrictionForIcon.FolderFailed)
            {
            }

            protected override string GetRestrictionMessage(Object code)
            {
                // The code is cast straight to a delete-restriction reason; any reason other than
                // the two below shows the generic error text.
                switch ((Folder.DeleteRestriction.Reason)code)
                {
                    case Folder.DeleteRestriction.Reason.HasDependencies: return Resource.deleteFolderRestrictDependants;
                    case Folder.DeleteRestriction.Reason.IsCheckedOut: return Resource.deleteFolderRestrictCheckedout;
                    default: return Resource.restrictionError;
                }
            }



            /// <summary>
            /// Linear search returning the first group whose restricted object equals the name, or
            /// null so the caller creates and adds a new group.
            /// </summary>
            public static RestrictionGroup GetFileRestrictions(ArrayList restrictionList, String filename)
            {
                foreach (RestrictionGroup restrictionGroup in restrictionList)
                {
                    if (restrictionGroup.GetRestrictedObject().Equals(filename))
                    {
                        return restrictionGroup;
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
