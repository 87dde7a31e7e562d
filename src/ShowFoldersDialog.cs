/*
 * Lists the folders that contain the given file versions and moves the explorer to a chosen folder
 * with the file selected. The constructor copies the versions. Load reduces them to distinct
 * files, asks the server for all their parent folders in one request, and counts the results. With
 * zero folders it shows an error and aborts. With exactly one it navigates at once and aborts.
 * Otherwise it builds a tree with each folder as a root and the file beneath it, and tags both
 * nodes with the pair [folder, file]. The Go To button and a double-click read that pair and
 * navigate. FileSelectionHandler is the navigation callback that explains to the user why a file
 * could not be selected.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using Autodesk.DataManagement.Client.Framework.Forms;

using File = Connectivity.Services.Document.File;
using Connectivity.Explorer.Framework.Util;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for ShowFoldersDialog.
	/// </summary>
	public class ShowFoldersDialog : ExplorerDialog
	{        
		/// <summary>
		/// Plain WinForms tree; the constructor adds a generic context menu on mouse-up, and every
		/// node's Tag holds a [folder, file] ArrayList.
		/// </summary>
		private System.Windows.Forms.TreeView m_foldersTreeView;

		#region Variables
        private ImageInfoList m_imageInfoList = new ImageInfoList(false);
        /// <summary>
        /// Copied once in the constructor; Load reads it, and the not-found message names element
        /// 0.
        /// </summary>
        private List<FileVersion> m_fileVersions;
        // Required designer variable.
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button m_goToFolderButton;
        private System.Windows.Forms.Button m_closeButton;
        #endregion

        #region Constructors
        /// <summary>
		/// Constructor that takes data items used to initialize the dialog.
		/// </summary>
		/// <param name="fileVersions">File versions whose folders are shown</param>
        public ShowFoldersDialog(IEnumerable<FileVersion> fileVersions)
        {
			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();

            m_foldersTreeView.MouseUp += new MouseEventHandler(TreeContextMenuUtils.ShowGenericTreeContextMenu);
            Text = Resource.showFoldersDialogTitle;
            // Copying into a list lets Load enumerate the versions and index the first one later.
            m_fileVersions = new List<FileVersion>(fileVersions);
        }

        /// <summary>
        /// Single-version form wraps the version in a one-element array and reuses the main
        /// constructor.
        /// </summary>
        public ShowFoldersDialog(FileVersion fileVersion) : this(new FileVersion[] { fileVersion })
        {
        }
        #endregion
		
		#region Dispose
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowFoldersDialog));
            this.m_foldersTreeView = new System.Windows.Forms.TreeView();
            this.m_goToFolderButton = new System.Windows.Forms.Button();
            this.m_closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_foldersTreeView
            // 
            resources.ApplyResources(this.m_foldersTreeView, "m_foldersTreeView");
            this.m_foldersTreeView.ItemHeight = 16;
            this.m_foldersTreeView.Name = "m_foldersTreeView";
            this.m_foldersTreeView.DoubleClick += new System.EventHandler(this.m_foldersTreeView_DoubleClick);
            // 
            // m_goToFolderButton
            // 
            resources.ApplyResources(this.m_goToFolderButton, "m_goToFolderButton");
            this.m_goToFolderButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_goToFolderButton.Name = "m_goToFolderButton";
            this.m_goToFolderButton.Click += new System.EventHandler(this.m_goToFolderButton_Click);
            // 
            // m_closeButton
            // 
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_closeButton, "m_closeButton");
            this.m_closeButton.Name = "m_closeButton";
            // 
            // ShowFoldersDialog
            // 
            this.AcceptButton = this.m_goToFolderButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_closeButton;
            this.Controls.Add(this.m_closeButton);
            this.Controls.Add(this.m_goToFolderButton);
            this.Controls.Add(this.m_foldersTreeView);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ShowFoldersDialog";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.ShowFoldersDialog_Load);
            this.ResumeLayout(false);

        }
		#endregion
		
        private void ShowFoldersDialog_Load(object sender, System.EventArgs e)
        {
            m_foldersTreeView.ImageList = m_imageInfoList .ImageList;
            
            // Get the list of folders a file is in
            int fileFolderCount;
            // Returns each distinct file mapped to its parent folders, plus the total folder count
            // across all files, which decides the branch taken below.
            Dictionary<File, List<Folder>> fileFolders=GetParentFoldersByFiles(m_fileVersions, out fileFolderCount);

            // If no folders are obtained
            if (fileFolderCount == 0)
            {
                // No folders at all for any file: the error names the first version and the dialog
                // ends with Abort.
                Library.ShowError(string.Format(Resource.fileNotFoundOnServer, m_fileVersions[0].Name), null);
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                return;
            }

            // Iterate through the list and create a couple of treenodes for folders that contains the file
            foreach (File file in fileFolders.Keys)
            {
                // Skip cloaked files.
                if (file.Cloaked)
                    continue;

                // A file's list may be null when the server returned none for it, so it is checked
                // before iterating.
                List<Folder> parentFolders = fileFolders[file];
                if (parentFolders != null)
                {
                    foreach (Folder parentFolder in parentFolders)
                    {
                        if (parentFolder != null)
                        {
                            // If only one folder is obtained for this file, navigate to it.
                            if (fileFolderCount == 1)
                            { 
                                // With exactly one folder in total, the tree is skipped: the
                                // explorer navigates straight there and the dialog returns Abort
                                // without showing a list.
                                NavigateToItem(parentFolder, new FileExplorerObject(file));
                                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                                return;
                            }

                            // This folder contains the file, so create tree node for it.
                            TreeNode parentFolderNode = new TreeNode(parentFolder.FullName);

                            TreeNode fileNode = new TreeNode(file.Name);

                            bool isFolder = false;
                            
                            isFolder = parentFolder.IsLibrary;
                            
                            // The folder icon comes from DocFolder's image info, mapped into the
                            // shared image list.
                            parentFolderNode.ImageIndex = parentFolderNode.SelectedImageIndex = m_imageInfoList.GetImageIndex(DocFolder.DetermineImageInfo(parentFolder));

                            FileInfo fileInfo = new FileInfo(file.Name);

                            // Lower-cased extension keys the file icon, with the stock 16x16 image
                            // looked up from the file name.
                            ImageInfo fileImageInfo = new ImageInfo(fileInfo.Extension.ToLower(), ExplorerApp.ImageManager.FindExtensionImage("stock16x16", file.Name));
                            fileNode.ImageIndex = fileNode.SelectedImageIndex = m_imageInfoList.GetImageIndex(fileImageInfo);

                            // We'll keep the folder and file in an arraylist and we'll use it both for displaying and navigation.
                            ArrayList arrayList = new ArrayList();
                            arrayList.Add(parentFolder);
                            arrayList.Add(file);

                            // One shared [folder, file] list on both nodes lets
                            // NavigateToSelectedNode work whichever row is selected.
                            parentFolderNode.Tag = fileNode.Tag = arrayList;

                            // Every folder becomes its own root, so a folder holding two of the
                            // files appears twice, once per file.
                            this.m_foldersTreeView.Nodes.Add(parentFolderNode);

                            parentFolderNode.Nodes.Add(fileNode);
                        }
                    }
                }
            }
            this.m_foldersTreeView.ExpandAll();
        }

        private void m_goToFolderButton_Click(object sender, System.EventArgs e)
        {
            NavigateToSelectedNode();
        }
        
        private void m_foldersTreeView_DoubleClick(object sender, System.EventArgs e)
        {
            NavigateToSelectedNode();
        }
        
        private void NavigateToItem(Folder folder, FileExplorerObject fileVersion)
        {            
            try
            {
                // The folder and file become a shortcut; a broken shortcut skips selection without
                // a message, and any exception is shown to the user.
                DocFolder docFolder = new DocFolder(folder);
                ShortcutMgr.Shortcut shortcut = new ShortcutMgr.Shortcut(docFolder, fileVersion);
                
                if (!shortcut.IsBroken)
                {
                    FileSelectionHandler handler = new FileSelectionHandler(docFolder, fileVersion);
                    // Selection completes through the handler's OnFileObjectSelection, which
                    // receives whether the file could be selected.
                    shortcut.Select(new SetSelectionCallback(handler.OnFileObjectSelection), false);
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex, null);
            }
        }

        private void NavigateToSelectedNode()
        {
            Folder folder = null;
            File file = null;

            TreeNode selectedNode = this.m_foldersTreeView.SelectedNode;
            if (selectedNode != null)
            {
                // Load sets this list on every node, so index 0 is the folder and index 1 the
                // file.
                ArrayList arrayList = selectedNode.Tag as ArrayList;

                folder = arrayList[0] as Folder;
                file = arrayList[1] as File;

                // Failsafe for entries which cannot be navigated to.
                if ((folder != null) && (file != null))
                {
                    NavigateToItem(folder, new FileExplorerObject(file));
                    // The dialog closes with OK only after navigation has been started for a
                    // complete [folder, file] pair.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
            }
        }

        public Dictionary<File, List<Folder>> GetParentFoldersByFiles(List<FileVersion> fileVersions, out int fileFolderCount)
        {
            fileFolderCount = 0;
            List<File> files = new List<File>();
            foreach (FileVersion fileVersion in fileVersions)
            {
                // Several versions can share one File, so files are reduced to distinct ones, e.g.
                // X v1, X v2 and Y v1 give [X, Y].
                if (!files.Contains(fileVersion.File))
                {
                    files.Add(fileVersion.File);
                }
            }

            // One batched request returns a list parallel to files: entry i holds the folders of
            // files[i].
            List<List<Folder>> fileFolders = RequestWrapper.GetParentFoldersByFilesRequestWrapper(files);
            Dictionary<File, List<Folder>> ret = new Dictionary<File, List<Folder>>();
            for (int i = 0; i < files.Count; i++)
            {
                List<Folder> folders = fileFolders[i];
                ret.Add(files[i], folders);
                // A null entry counts as zero, e.g. X in 2 folders and Y null give a count of 2.
                fileFolderCount += (folders == null) ? 0 : folders.Count;
            }
            return ret;
        }

        /// <summary>
        /// Reports why a file could not be selected after navigating to its folder.
        /// </summary>
        public class FileSelectionHandler
        {
            private DocFolder m_docFolder;
            private FileExplorerObject m_fileObject;

            public FileSelectionHandler(DocFolder folder, FileExplorerObject fileObject)
            {
                m_docFolder = folder;
                m_fileObject = fileObject;
            }

            /// <summary>
            /// On success nothing is shown; on failure the cause is looked up. Both fields are
            /// cleared at the end, so any later call returns at the null check.
            /// </summary>
            public void OnFileObjectSelection(bool success)
            {
                if (m_docFolder == null || m_fileObject == null)
                    return;

                if (!success)
                {
                    try
                    {
                        bool isCloaked = false;
                        bool isInvalidFolder = false;

                        // The latest server copy of the file is fetched, because a cloaked file
                        // takes priority over any folder check.
                        File latestFile = RequestWrapper.GetLatestFileRequestWrapper(m_fileObject.File);
                        if (latestFile.Cloaked)
                        {
                            isCloaked = true;
                        }
                        else
                        {
                            // Check every folder along the path for one that is missing or cloaked.
                            Dictionary<string, Folder> pathFolders = RequestWrapper.GetAllFoldersFromFolderPath(m_docFolder.Folder.FullName);
                            // A null value marks a folder on the path that no longer exists, and a
                            // cloaked one marks an inaccessible folder; the first such folder ends
                            // the loop.
                            foreach (Folder pathFolder in pathFolders.Values)
                            {
                                if (pathFolder == null)
                                {
                                    isInvalidFolder = true;
                                    break;
                                }
                                if (pathFolder.Cloaked)
                                {
                                    isCloaked = true;
                                    break;
                                }
                            }
                        }

                        // The cloaked case is reported ahead of the missing-folder case; if
                        // neither was found, no message is shown.
                        if (isCloaked)
                        {
                            Library.ShowError(Resource.fileIsInaccessible, Resource.errorDlgTitle);
                        }
                        else if (isInvalidFolder)
                        {
                            Library.ShowError(Resource.invalidFolderError, Resource.errorDlgTitle);
                        }
                    }
                    catch (Exception ex)
                    {
                        Library.ShowError(ex, null);
                    }
                }

                // Releasing the folder and file makes the handler a one-shot callback.
                m_docFolder = null;
                m_fileObject = null;
            }
        }
    }
}
