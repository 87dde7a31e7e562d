/*
 * Adds a batch of local files and folders to a vault folder, then leaves each local copy checked
 * out, deleted or read-only. DoAddFilesOperation runs the prechecks and has AddFolders create the
 * vault folder tree. It then opens a progress dialog whose DoWork handler, OnDoWork, calls AddFile
 * for each non-directory item and reports through UpdateProgressBar. AddFolders must run before
 * AddFile, because AddFile uploads into the ParentFolder that AddFolders fills in on each item.
 * Folders are cached in m_validParentFolders by full vault path, and the entries the caller should
 * refresh are collected as UpdateItem objects in m_updateList.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ComponentModel;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    public class AddCommandHelper
    {
        /// <summary>
        /// The folder we are adding files to
        /// </summary>
        protected Connectivity.Services.Document.Folder m_folderToAddTo;

        /// <summary>
        /// The files that are to be added
        /// </summary>
        protected ArrayList m_filesToAdd = null;

        /// <summary>
        /// Should we delete local copies
        /// </summary>
        protected bool m_deleteLocalCopy = false;

        /// <summary>
        /// A comment that is to be used on all added files
        /// </summary>
        protected string m_addFileComment = string.Empty;

        /// <summary>
        /// Should the added files stay checked out
        /// </summary>
        protected bool m_keepCheckedOut = false;

        /// <summary>
        /// To keep track of newly created folders
        /// </summary>
        private Hashtable m_validParentFolders = new Hashtable();

        /// <summary>
        /// To keep track of changes that should be refreshed
        /// </summary>
        protected ArrayList m_updateList = new ArrayList();

        #region Registry Key

        /// <summary>
        /// The registry key for the add files warning dialog
        /// </summary>
        private const string m_showAddFilesWarningRegKey = "Show Add Files Warning";

        #endregion Registry Key

        #region Constructor

        /// <summary>
        /// Only the target folder is set here. The file list stays null until FilesToAdd is
        /// assigned, and every action below iterates it, so it must be assigned first.
        /// </summary>
        public AddCommandHelper(Connectivity.Services.Document.Folder folderToAddTo)
        {
            this.m_folderToAddTo = folderToAddTo;
        }
        /// <summary>
        /// Copies the settings but shares, rather than copies, the folder cache, the update list
        /// and the file list. Folders and updates recorded through either helper are therefore
        /// visible to both.
        /// </summary>
        public AddCommandHelper(AddCommandHelper cmdHelper)
        {
            this.m_folderToAddTo = cmdHelper.m_folderToAddTo;
            
            // Because the table is shared, AddFolders can run only once across helpers built this
            // way: it adds the target folder with Hashtable.Add, which throws on a key that is
            // already present.
            this.m_validParentFolders = cmdHelper.m_validParentFolders;
            this.m_updateList = cmdHelper.m_updateList;
            this.m_filesToAdd = cmdHelper.m_filesToAdd;
            this.m_addFileComment = cmdHelper.m_addFileComment;
            this.m_deleteLocalCopy = cmdHelper.m_deleteLocalCopy;
            this.m_keepCheckedOut = cmdHelper.m_keepCheckedOut;
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Every loop in this class casts the elements to AddFilesForm.AddFilesVaultHierarchyItem,
        /// so an element of any other type throws InvalidCastException.
        /// </summary>
        public System.Collections.ArrayList FilesToAdd
        {
            get
            {
                return this.m_filesToAdd;
            }
            set
            {
                this.m_filesToAdd = value;
            }
        }

        public bool DeleteLocalCopy
        {
            get
            {
                return this.m_deleteLocalCopy;
            }
            set
            {
                this.m_deleteLocalCopy = value;
            }
        }

        /// <summary>
        /// Used as the comment of every main file and DWF added, and of the checkout when
        /// KeepCheckedOut is set.
        /// </summary>
        public string AddFileComment
        {
            get
            {
                return this.m_addFileComment;
            }
            set
            {
                this.m_addFileComment = value;
            }
        }

        /// <summary>
        /// When both this and DeleteLocalCopy are true, AddFile only keeps the file checked out; it
        /// does not delete it.
        /// </summary>
        public bool KeepCheckedOut
        {
            get
            {
                return m_keepCheckedOut;
            }
            set
            {
                m_keepCheckedOut = value;
            }
        }

        /// <summary>
        /// Read after the operation for refreshing. It holds every folder created anywhere in the
        /// tree, but holds files only when they were added directly into the target folder.
        /// </summary>
        public System.Collections.ArrayList UpdateList
        {
            get
            {
                return this.m_updateList;
            }
        }

        public Connectivity.Services.Document.Folder AddFolder
        {
            get { return this.m_folderToAddTo; }
        }

        #endregion Properties

        #region Actions

        /// <summary>
        /// Returns false when a precheck fails or the progress dialog cannot be set up. Otherwise
        /// it returns the worker's m_formResult, which only cancellation sets to false. Folders are
        /// created before the dialog exists, so they remain in the vault even when setup then
        /// fails.
        /// </summary>
        public bool DoAddFilesOperation()
        {
            bool bResult = true;

            if (!PreChecksPassed())
                return false;

            // build the resultant folder structure
            AddFolders();

            // perform the file add operation in the background
            AddCommandHelper.AddFilesProgressData dataToBePassed = new AddFilesProgressData();
            // The worker iterates a shallow clone, so the list it enumerates is its own, while the
            // item objects are shared with m_filesToAdd.
            dataToBePassed.m_filesToAdd = this.m_filesToAdd.Clone() as ArrayList;

            CommonProgressDlg progForm = null;
            try
            {
                // Throws when a listed file is missing, because InitializeProgressBar reads each
                // file's length. The error is shown and nothing is uploaded.
                progForm = InitializeProgressBar(dataToBePassed);
            }
            catch (Exception ex)
            {
                CommonMessageBox.Show(ex);
                return false;
            }
            // ShowDialog blocks, so m_formResult is read only after the dialog has closed.
            progForm.ShowDialog();
            bResult = dataToBePassed.m_formResult;
            return bResult;
        }


        /// <summary>
        /// PreChecksPassed
        /// </summary>
        public bool PreChecksPassed()
        {
            // check for duplicate files
            if (hasForDuplicateFiles())
                return false;

            // check on extension validator warnings
            if (!showRelationsWarning())
                return false;

            return true;
        }

        /// <summary>
        /// Check for duplicate files names
        /// </summary>
        private bool hasForDuplicateFiles()
        {
            // Reports duplicates, and so blocks the add, only when the vault requires unique file
            // names and the duplicate check on the batch fails. When unique names are not
            // required, no check runs.
            if (KnowledgeVaults.GetUniqueFileNameRequired())
            {
                if (!DuplicateFileUtil.DuplicateCheckAddFilesVaultHierarchyItems(this.m_filesToAdd))
                {
                    return true;
                }
            }
            return false;
        }

        private bool showRelationsWarning()
        {
            //Check command validator
            //Get the regkey from UIGlobal
            GlobalPreferences oPref = ExplorerApp.GlobalPreferences;
            // Defaults to true when the preference has never been stored, so the warning appears
            // until the user opts out.
            bool bShow = oPref.Get(VaultUtils.DialogSettingsKey(), m_showAddFilesWarningRegKey, true);

            // only if this is selected, we show the dialog 
            if (bShow)
            {
                foreach (AddFilesForm.AddFilesVaultHierarchyItem item in m_filesToAdd)
                {
                    // The validator is looked up per file by item name, and only element 0 of the
                    // returned array is used, so the array must not be empty. A null or
                    // non-validator entry simply skips that file.
                    object[] commandHandleArray = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.commandvalidator", item.Name, string.Empty);

                    ICommandValidatorExtensionHandler oValidator = commandHandleArray[0] as ICommandValidatorExtensionHandler;
                    if (oValidator != null)
                    {
                        string strFilesProblematic = string.Empty;
                        string strRootFilesProblematic = string.Empty;

                        if (!oValidator.ValidateAddFile(item.LocalPath,
                                                            item.VirtualPath,
                                                            out strFilesProblematic,
                                                            out strRootFilesProblematic))
                        {   
                            AddFilesWarningForm oAddWarningForm = new AddFilesWarningForm();
                            oAddWarningForm.Message = strFilesProblematic;    
                            
                            DialogResult eResult = oAddWarningForm.ShowDialog();

                            // The opt-out is saved right after the dialog whatever the answer, so
                            // it also applies when the user cancels.
                            oPref.Set(VaultUtils.DialogSettingsKey(), m_showAddFilesWarningRegKey, !oAddWarningForm.DontShowAgain);

                            if (eResult == DialogResult.Yes)
                            {
                                // Yes ends the loop, so files after the first flagged one are not
                                // validated in this run.
                                break;
                            }
                            else
                            {
                                // Any answer other than Yes cancels the whole add. In
                                // DoAddFilesOperation this happens before any folder is created.
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks up the virtual path recursively until it reaches a cached folder, then finds or
        /// creates each missing level on the way back. Example with a target whose FullName is
        /// Root/Designs and an item path of Root/Designs/Parts/bolt.ipt: the parent
        /// Root/Designs/Parts is not cached, so the method recurses on that path. The recursion
        /// returns Root/Designs from the cache, and Parts is then found or created under it. A path
        /// with no '/' or a failed creation yields null.
        /// </summary>
        private Connectivity.Services.Document.Folder findOrBuildParentFolder(string virtualPathOfChild)
        {
            int nIndex = virtualPathOfChild.LastIndexOf('/');
            if (nIndex == -1)
            {
                return null;
            }

            string parentFolderPath = virtualPathOfChild.Substring(0, nIndex);

            // do we have this folder in our saved subfolders
            Connectivity.Services.Document.Folder parentFolder = this.m_validParentFolders[parentFolderPath] as Connectivity.Services.Document.Folder;
            if (parentFolder != null)
            {
                return parentFolder;
            }

            Connectivity.Services.Document.Folder parent = findOrBuildParentFolder(parentFolderPath);
            if (parent == null)
            {
                return null;
            }

            // DirectoryInfo serves only to take the last segment of the virtual path as the folder
            // name.
            DirectoryInfo subFolder = new DirectoryInfo(parentFolderPath);

            // A folder found here is not added to the cache, so later items under it repeat this
            // search. Only folders created below are cached.
            parentFolder = FolderUtils.FindSubFolder(parent, subFolder.Name, false);

            if (parentFolder == null) // create a new parent folder
            {
                try
                {
                    parentFolder = parent.AddFolder(subFolder.Name, parent.IsLibrary);
                    // Later lookups must match this FullName exactly as a string, since the
                    // Hashtable uses default, case-sensitive string equality.
                    this.m_validParentFolders.Add(parentFolder.FullName, parentFolder);
                    this.m_updateList.Add(new UpdateItem(parentFolder as IExplorerObject, (parent as IExplorerObject), true, false, false));
                }
                catch (Exception exp)
                {
                    // On failure the error is shown and null is returned, which makes AddFolders
                    // stop processing the remaining items.
                    CommonMessageBox.Show(exp);
                }

            }
            return parentFolder;
        }

        /// <summary>
        /// Seeds the cache with the target folder, then processes the items in list order. Each
        /// item without a ParentFolder gets one built from its virtual path, and each item that is
        /// a directory gets its own vault folder. A folder created for an earlier item is cached
        /// and found by later items beneath it.
        /// </summary>
        public void AddFolders()
        {
            // add the first folder
            m_validParentFolders.Add(m_folderToAddTo.FullName, m_folderToAddTo);

            foreach (AddFilesForm.AddFilesVaultHierarchyItem ahi in m_filesToAdd)
            {
                Connectivity.Services.Document.Folder parentFolder = ahi.ParentFolder;
                if (parentFolder == null)
                {
                    // build the parent folder
                    parentFolder = findOrBuildParentFolder(ahi.VirtualPath);
                    if (parentFolder == null)
                    {
                        // The loop stops at the first item whose parent cannot be built, leaving
                        // later items without a ParentFolder. AddFile then throws on them, and
                        // OnDoWork reports each one.
                        break;
                    }
                    ahi.ParentFolder = parentFolder;
                }

                // DirectoryInfo.Exists is true only for an existing directory, so plain files skip
                // the folder step unless flagged IsDirectory.
                DirectoryInfo dirInfo = new DirectoryInfo(ahi.LocalPath);

                //Only file(Non dwf) and directory are needed here.
                if (dirInfo.Exists || ahi.IsDirectory)
                {
                    // check to see if this is a directory
                    // you know the parent folder so create this folder here
                    Connectivity.Services.Document.Folder newFolder = parentFolder.AddFolder(dirInfo.Name, parentFolder.IsLibrary);
                    if (newFolder != null)
                    {
                        this.m_updateList.Add(new UpdateItem(newFolder as IExplorerObject, parentFolder as IExplorerObject, true, false, false));

                        // A second item for the same directory would repeat this key, and
                        // Hashtable.Add throws on a duplicate key.
                        m_validParentFolders.Add(newFolder.FullName, newFolder);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively lists a local directory and all its subdirectories as add items, each parent
        /// before its children. The vault folder used comes from looking up the entry's own local
        /// full path, not from the argument. When that lookup fails or throws, the virtual path is
        /// formed from the local path relative to the two roots, and ParentFolder is left null for
        /// AddFolders to build.
        /// </summary>
        private void addToHierarchyList(Connectivity.Services.Document.Folder parentFolder, 
                                        string virtualFolderRoot,
                                        string fileOrFolder,
                                        string localFolderRoot, 
                                        ref ArrayList foldersToAdd)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(fileOrFolder);
            parentFolder = null;
            try
            {
                parentFolder = Folders.GetFolderByPath(dirInfo.FullName);
            }
            catch
            {
                parentFolder = null;
            }


            string virtualPath;

            if (parentFolder == null)
            {
                virtualPath = VaultHierarchyItem.FormVirtualPathFromLocalPath(
                                        fileOrFolder,
                                        localFolderRoot,
                                        virtualFolderRoot);
            }
            else
            {
                virtualPath = parentFolder.FullName + "/" + dirInfo.Name;
            }

            foldersToAdd.Add(new AddFilesForm.AddFilesVaultHierarchyItem(virtualPath, fileOrFolder, parentFolder));

            // recurse thru all the subfolders
            foreach (DirectoryInfo subDir in dirInfo.GetDirectories())
            {
                addToHierarchyList(parentFolder, virtualFolderRoot, subDir.FullName,
                                    localFolderRoot, ref foldersToAdd);
            }
        }

        /// <summary>
        /// Uploads one file into its ParentFolder, which must already be set and be a DocFolder. A
        /// given DWF is uploaded first so that its version id can be attached as the main file's
        /// only link, with an empty link type. The local copy is then kept checked out, deleted,
        /// or, with neither flag set, made read-only.
        /// </summary>
        public void AddFile(AddFilesForm.AddFilesVaultHierarchyItem ahi)
        {
            DocFolder docFolder = ahi.ParentFolder as DocFolder;

            Connectivity.Services.Document.File oDwfFile = null;
            long[] linkFileIds = null;
            string[] linkFileTypes = null;
            if (!string.IsNullOrEmpty(ahi.DwfLocalPath))
            {
                oDwfFile = docFolder.AddFile(ahi.DwfLocalPath, 
                                                this.m_addFileComment, 
                                                null, 
                                                null, 
                                                null, 
                                                null, 
                                                null, 
                                                Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.DesignVisualization, 
                                                true);
                // If the DWF add returns null, the main file is added with no links.
                if (oDwfFile != null)
                {
                    linkFileIds = new long[1];
                    linkFileIds[0] = oDwfFile.FileVersion.Id;
                    linkFileTypes = new string[1];
                    linkFileTypes[0] = string.Empty;
                }
            }

            FileInfo fileInfo = new FileInfo(ahi.LocalPath);
            // The file class comes from the extension handler registered for the item name.
            // Element 0 must be an IFileClassExtensionHandler, otherwise the GetFileClass call
            // below throws.
            object[] commandHandleArray = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.fileclass", ahi.Name, string.Empty);
            IFileClassExtensionHandler fileClassHandler = commandHandleArray[0] as IFileClassExtensionHandler;
            Connectivity.Services.Document.File rootFile =
                docFolder.AddFile(ahi.LocalPath, this.m_addFileComment, null, null, linkFileIds, linkFileTypes, 
                    ahi.Bom, fileClassHandler.GetFileClass(ahi.LocalPath), false);

            
            if (m_keepCheckedOut)
            {
                //in case of keepcheckedout, the file properties in workspace should be kept
                if (fileInfo.Exists)
                {
                    //Clear the ReadOnly attribute
                    try
                    {
                        // Read-only is cleared so the checked-out working copy is writable. A
                        // failure here is ignored and the checkout still runs.
                        fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                    }
                    catch { }
                }

                rootFile.CheckoutLatestFileVersion(
                                        ahi.ParentFolder,
                                        Environment.MachineName,
                                        ahi.LocalPath,
                                        m_addFileComment,
                                        null,
                                        VaultUtils.CommandMultiSiteSyncProvider);

                //Refresh the new added file state properly.
                ((IExplorerObject)rootFile).RefreshState();
            }
            else if (m_deleteLocalCopy)
            {
                // if the file exists delete it
                if (fileInfo.Exists)
                {
                    //Clear the ReadOnly attribute
                    try
                    {
                        // The flag is cleared first because FileInfo.Delete refuses read-only
                        // files. Any failure silently leaves the local file in place.
                        fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                        fileInfo.Delete();
                        fileInfo = null;
                    }
                    catch { }
                }
            }
            else
            {
                //Check if we should Set ReadOnly attribute of the local file.
                if (fileInfo.Exists)
                {
                    try
                    {
                        fileInfo.Attributes = fileInfo.Attributes | FileAttributes.ReadOnly;
                    }
                    catch { }
                }
            }

            // Only files placed directly in the target folder get UpdateItem entries, the DWF
            // before the main file. Files added into subfolders get none here.
            if (ahi.ParentFolder.Equals(this.m_folderToAddTo)) // this is a file added directly to the target folder
            {
                // refresh the properties of the parent folder
                if (oDwfFile != null)
                    this.m_updateList.Add(new UpdateItem(oDwfFile as IExplorerObject, ahi.ParentFolder as IExplorerObject, true, false, false));

                this.m_updateList.Add(new UpdateItem(rootFile as IExplorerObject, ahi.ParentFolder as IExplorerObject, true, false, false));

            }
        }

        #endregion Actions

        #region backgroundworker functionality

        /// <summary>
        /// Performs the uploads from the cloned list handed over as the dialog's Argument.
        /// Directories are skipped because AddFolders already created them.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            AddFilesProgressData progressData = e.Argument as AddFilesProgressData;
            foreach (AddFilesForm.AddFilesVaultHierarchyItem item in progressData.m_filesToAdd)
            {
                try
                {
                    // Once cancellation is pending, every remaining item only marks the run as
                    // cancelled, with m_formResult false and Result -1. Nothing more is uploaded.
                    if (!progressData.m_progressForm.CancellationPending)
                    {
                        // ignore directories
                        if (item.IsDirectory)
                            continue;

                        FileInfo fileInfo = new FileInfo(item.LocalPath);
                        // The size is read before AddFile because DeleteLocalCopy may remove the
                        // file. A missing file throws here and goes to the error prompt.
                        long fileSize = fileInfo.Length;
                        AddFile(item);
                        UpdateProgressBar(progressData, fileSize, item.LocalPath);
                    }
                    else
                    {
                        progressData.m_formResult = false;
                        e.Result = -1;
                    }
                }
                catch (Exception ex)
                {
                    // Continue moves on to the next file; Abort sets Result -1 and stops the loop.
                    DialogResult res = CommonMessageBox.Show(ex, ButtonType.AbortContinue);

                    if (res == DialogResult.Abort)
                    {
                        e.Result = -1;
                        break;
                    }
                }
            }
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion backgroundworker functionality

        /// <summary>
        /// Totals the count and byte size of the non-directory items into the shared data, and
        /// builds the dialog showing 0 percent and 0 files done. The data keeps a reference to the
        /// dialog so that OnDoWork can check for cancellation and UpdateProgressBar can report
        /// through it.
        /// </summary>
        public CommonProgressDlg InitializeProgressBar(AddFilesProgressData progressFormData)
        {
            // Calculate total items and bytes to add. Cache the values in progressData structure
            foreach (AddFilesForm.AddFilesVaultHierarchyItem item in progressFormData.m_filesToAdd)
            {
                // ignore directories
                if (item.IsDirectory)
                    continue;

                FileInfo fileInfo = new FileInfo(item.LocalPath);
                // Length throws FileNotFoundException for a missing file, which
                // DoAddFilesOperation catches before any upload.
                long fileSize = fileInfo.Length;

                progressFormData.m_totalFilesSize += fileSize;
                progressFormData.m_totalFilesCount++;
            }

            string strProgressTitle = string.Format(Utilities.ResourceUtil.GetString("uploadProgressBarTitle"), 0, 0, progressFormData.m_totalFilesCount);
            string strMinuteRemaining = Utilities.ResourceUtil.GetString("uploadProgressBarLabel3");
            string strFileSize = string.Format(Utilities.ResourceUtil.GetString("downAndUploadProgressBarTotalSizeLabel"), Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(progressFormData.m_totalFilesSize));

            CommonProgressDlg progForm = new CommonProgressDlg(strProgressTitle,
            			                                                 strMinuteRemaining,
                                                                         string.Empty,
                            			                                 strFileSize);

            progressFormData.m_progressForm = progForm;
            
            progForm.Argument = progressFormData;
            progForm.DoWork += new DoWorkEventHandler(OnDoWork);
            progForm.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkCompleted);

            return progForm;
        }

        /// <summary>
        /// Advances the counters by one file and its size, then reports the percent done by bytes.
        /// Example: with 4,000 bytes in total and 1,000 added, 1,000*100/4,000 gives 25. When every
        /// file is empty the total is 0, and the percent stays 100 instead of dividing by zero.
        /// </summary>
        public void UpdateProgressBar(AddFilesProgressData progressData, long fileLength, string filePath)
        {
            progressData.m_currFilesCount++;
            progressData.m_addedFilesSize += fileLength;

            int iCompleted = 100;
            if (progressData.m_totalFilesSize > 0)
            {
                iCompleted = (int)(progressData.m_addedFilesSize * 100 / progressData.m_totalFilesSize);
            }

            string strProgressTitle = string.Format(Utilities.ResourceUtil.GetString("uploadProgressBarTitle"), iCompleted, progressData.m_currFilesCount, progressData.m_totalFilesCount);
            string strMinuteRemaining = Utilities.ResourceUtil.GetString("uploadProgressBarLabel3");
            string strCurrentFileInfo = string.Format(Utilities.ResourceUtil.GetString("uploadProgressBarLabel"), filePath);
            string strFileSize = string.Format(Utilities.ResourceUtil.GetString("downAndUploadProgressBarTotalSizeLabel"), Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(progressData.m_totalFilesSize));
            progressData.m_progressForm.ReportProgress(iCompleted,
                                                        strProgressTitle,
                                                        strMinuteRemaining,
                                                        strCurrentFileInfo,
                                                        strFileSize);
        }

        #region AddFilesProgressData struct
        /// <summary>
        /// State shared by the setup code, the DoWork handler and the progress updates during one
        /// run.
        /// </summary>
        public class AddFilesProgressData
        {
            public ICommonProgressReporter m_progressForm;
            public ArrayList m_filesToAdd;

            public int m_totalFilesCount;
            public long m_totalFilesSize;
            public long m_addedFilesSize;
            public int m_currFilesCount;
            
            /// <summary>
            /// Stays true unless OnDoWork sees a cancellation; DoAddFilesOperation returns this
            /// value.
            /// </summary>
            public bool m_formResult = true; // ok

            public AddFilesProgressData()
            {
            }
        }                
        #endregion
    }
}
