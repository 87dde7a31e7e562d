using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Internal;
using static Connectivity.Explorer.Document.AddFilesForm;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Common;
using Connectivity.Request.Document.Request.ExtensionHandler.CommandValidator;
using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;
using Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document.ViewModel
{
    #region AddFiles
    
    /// <summary>
    /// Holds the state of one add operation into a single target folder: which items pass the
    /// checks, which server folders are known, and which explorer objects need refreshing
    /// afterwards.
    /// </summary>
    public class AddFiles
    {
        public delegate void SetTextDelegate(string text);
        public SetTextDelegate SetText;

        #region Member Variables
        private DocFolder m_folderToAddTo;
        List<AddFilesVaultHierarchyItem> m_ahiList;
        Dictionary<string, Folder> m_validParentFolders = new Dictionary<string, Folder>();
        private string[] m_filesAndFoldersToAdd;
        List<UpdateItem> m_updateList = new List<UpdateItem>();
        private string m_addFileComment = string.Empty;
        List<AddFilesVaultHierarchyItem> m_filesToAdd;
        private bool m_deleteLocalCopy;
        private bool m_keepCheckedOut;
        private string m_localRootFolder = string.Empty;
        private bool m_cadFileAddsBlocked = true;
        #endregion

        #region AddFiles Constructor
        
        public AddFiles(DocFolder folderToAddTo, string[] filesAndFoldersToAdd)
        {
            m_folderToAddTo = folderToAddTo;
            m_filesAndFoldersToAdd = filesAndFoldersToAdd;
            m_localRootFolder = RequestWrapper.FindRootFolderRequestWrapper(filesAndFoldersToAdd);
            m_cadFileAddsBlocked = RequestWrapper.GetBlockExplorerDesignFileCheckinRequestWrapper();
        }   
        #endregion

        #region Properties

        public bool CadFileAddsBlocked
        { 
            get
            {
                return m_cadFileAddsBlocked;
            }
        }

        public bool DeleteLocalCopy
        {
            get { return m_deleteLocalCopy; }
            set { m_deleteLocalCopy = value; }
        }

        public string AddFileComment 
        {
            get { return m_addFileComment; }
            set { m_addFileComment = value; }
        }

        public bool KeepCheckedOut 
        {
            get { return m_keepCheckedOut; }
            set { m_keepCheckedOut = value; }
        }

        public List<UpdateItem> UpdateList
        {
            get { return m_updateList; }
        }

        public DocFolder AddFolder
        {
            get { return m_folderToAddTo; }
        }

        public string[] FilesAndFoldersToAdd
        {
            get { return m_filesAndFoldersToAdd; }
        }

        public string LocalRootPath
        {
            get { return m_localRootFolder; }
        }

        public List<AddFilesVaultHierarchyItem> FilesToAdd
        {
            get { return m_filesToAdd; }
            set { m_filesToAdd = value; }
        }
        #endregion Properties

        #region Functions

        #region CachedGetFolderByPath
        
        /// <summary>
        /// Caches server folder lookups by virtual path. A failed lookup is stored as null, so the
        /// next call for that path returns null straight from the cache and the server is not
        /// queried again.
        /// </summary>
        public Folder CachedGetFolderByPath(string virtualPath)
        {
            if (m_validParentFolders.ContainsKey(virtualPath))
            {
                return m_validParentFolders[virtualPath];
            }
            else
            {
                Folder folder = null;
                try
                {
                    folder = RequestWrapper.GetFolderByPathRequestWrapper(virtualPath);
                    // If the same path is requested twice, the first call has already stored it,
                    // so this Add never meets a duplicate key.
                    m_validParentFolders.Add(virtualPath, folder);
                }
                catch
                {
                    //Add the path as a bad path anyway as to not try again.
                    m_validParentFolders.Add(virtualPath, null);
                }
                return folder;
            }
        }
        #endregion

        #region PreChecksPassed
        
        /// <summary>
        /// Returns false when there is nothing to add, when the unique-name check restricts files
        /// or the user cancels, or when the user declines the relations warning. The steps run in
        /// this order so that no dialog appears for an empty list.
        /// </summary>
        public bool PreChecksPassed()
        {
            //FilesToAdd should have been created from PopulateListAndValidate before calling this, if it doesn't exist no need to perform the rest of this function.
            if (FilesToAdd == null || (FilesToAdd.Count == 0))
            {
                return false;
            }
            //Unique File Name Check
            if (UniqueFileNamePreCheck())
            {
                return false;
            }
            //Relations Enabled Check
            if (!RelationsPreCheck())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region BuildHierarchyListFromFilesAndFolders
         
        //Take the list of files and folders being added to FolderToAddTo and turn them into AddFilesVaultHierarchyItems.
        //Calls BuildVaultHierarchyItemFromPath for every file/folder in the list, all of which call themselves recursively down the line to add items to the AddFilesVaultHierarchyItem list representing all the sub files/folders.
        public List<AddFilesVaultHierarchyItem> BuildHierarchyListFromFilesAndFolders()
        {
            //This will determine whether to build virtual paths based on the sub folders or the files/folders selected.
            //Passing it in by reference to any sub folders will make the sub folder's call use the full path to the file/folder and not turncate the beginning of the path. 
            Dictionary<string, Folder> invalidFolders = new Dictionary<string,Folder>(StringComparer.InvariantCultureIgnoreCase);
            // The dictionary ignores case, so folder paths that differ only in letter case count
            // as one entry.
            m_ahiList = AddFilesVaultHierarchyItem.BuildHierarchyListFromFilesAndFolders(m_folderToAddTo.Folder, m_folderToAddTo.Folder.FullName, m_localRootFolder, m_filesAndFoldersToAdd, ref invalidFolders);

            //Copy the invalid folders created from the addition by the VirtualPath to the local m_validParentFolders
            foreach (KeyValuePair<string, Folder> pair in invalidFolders)
            {
                // Uses the indexer, not Add, so paths already in the cache are overwritten and no
                // duplicate-key exception is thrown.
                m_validParentFolders[pair.Key] = pair.Value;
            }
            return m_ahiList;
        } 
        #endregion

        #region AddFile
        
        /// <summary>
        /// ParentFolder must already be resolved, which AddFolders does, before this is called. A
        /// viewable copy is uploaded first so that the main file can be added with a dependency on
        /// it.
        /// </summary>
        public void AddFile(AddFilesVaultHierarchyItem ahi)
        {
            Folder folder = ahi.ParentFolder.Folder;
            Connectivity.Services.Document.File dwfFile = null;
            // Auto attach DWF files
            List<FileVersion.Dependency> deps = new List<FileVersion.Dependency>();
            FileVersion.Dependency dep = null;
            if (ahi.DwfLocalPath != null && ahi.DwfLocalPath != string.Empty)
            {
                dwfFile = RequestWrapper.AddFileRequestWrapper(folder, ahi.DwfLocalPath, m_addFileComment, null, null, FileClassification.DesignVisualization, true);
                if (dwfFile != null)
                {
                    // The true flag marks the copy as an attachment of the main file's version.
                    // The main file is added after this, with deps, which may be empty.
                    dep = new FileVersion.Dependency(null, dwfFile.FileVersion, true, string.Empty, string.Empty, false, string.Empty);
                    deps.Add(dep);
                }
            }

            // If the viewable copy failed to upload or no copy path was given, deps is empty and
            // the file is added without an attachment.
            Connectivity.Services.Document.File file = RequestWrapper.AddFileRequestWrapper(folder, ahi.LocalPath, m_addFileComment, deps.ToArray(), ahi.Bom, ahi.GetFileClass(), false);

            // Keeping the file checked out and deleting the local copy are exclusive here.
            // Deletion only happens when the file is not kept checked out.
            if (m_keepCheckedOut)
            {
                // 'Keep checked out' checkbox was checked
                bool success = RequestWrapper.CheckoutLatestFileVersionRequestWrapper(file, ahi.ParentFolder.Folder, System.Environment.MachineName, ahi.LocalPath, this.m_addFileComment, null, null);
                if (success)
                {
                    // After a successful checkout, the local file gets the server version's create
                    // date and is made writable, so it matches the checked-out state.
                    FilePathAbsolute fpa = new FilePathAbsolute(ahi.LocalPath);
                    FileSystemUtils.ApplyDateTimeToFile(fpa, file.FileVersion.CreateDate);
                    FileSystemUtils.SetFileReadOnlyStatus(fpa, false);
                }
                // Refresh state for added file.
                ((IExplorerObject)new FileExplorerObject(file)).RefreshState();
            }
            else
            {
                if (m_deleteLocalCopy)
                {
                    // 'Delete local file copy' checkbox was checked
                    Connectivity.Common.FileSystemRequest.DeleteLocalFile(ahi.LocalPath);
                }
            }
            // Only items placed directly in the target folder are queued for refresh. Files in
            // subfolders show up through their folder's own update entry.
            if (ahi.ParentFolder.Equals(m_folderToAddTo))
            {
                if (dwfFile != null)
                {
                    // Dwf version added to array of refreshable objects
                    m_updateList.Add(new UpdateItem(new FileExplorerObject(dwfFile), ahi.ParentFolder, true, false, false));
                }
                // Original added to array of refreshable objects
                m_updateList.Add(new UpdateItem(new FileExplorerObject(file), ahi.ParentFolder, true, false, false));
            }
        }
        #endregion

        #region AddFolders
        
        /// <summary>
        /// Rebuilds the folder cache so that it starts from the target folder only. This drops the
        /// null entries left by the earlier path lookups, so those folders can now be created.
        /// </summary>
        public void AddFolders()
        {
            //First folder is virtualFolderRoot (folder we're adding stuff to)
            m_validParentFolders.Clear();
            m_validParentFolders.Add(m_folderToAddTo.Folder.FullName, m_folderToAddTo.Folder);

            foreach (AddFilesVaultHierarchyItem ahi in m_filesToAdd)
            {
                DocFolder parentFolder = ahi.ParentFolder;
                if (parentFolder == null || parentFolder.Folder == null)
                {
                    parentFolder = this.findOrBuildParentFolder(ahi.VirtualPath);
                    if (parentFolder == null)
                    {
                        // If any parent cannot be resolved or created, the whole loop stops and
                        // the remaining items are left unprocessed.
                        return;
                    }
                    ahi.ParentFolder = parentFolder;
                }
                DirectoryInfo di = new DirectoryInfo(ahi.LocalPath);
                // IsDirectory is checked too, so an item marked as a directory still gets a server
                // folder when the local path no longer exists.
                if (di.Exists || ahi.IsDirectory)
                {
                    Connectivity.Services.Document.Folder newFolder = RequestWrapper.AddFolderRequestWrapper(parentFolder.Folder, di.Name, parentFolder.Folder.IsLibrary);
                    if (newFolder != null)
                    {
                        DocFolder documentFolder = new DocFolder(newFolder);
                        m_updateList.Add(new UpdateItem(documentFolder, parentFolder, true, false, false));
                        // Later items whose parent is this new folder find it in the cache. Items
                        // must be ordered parents-first for this to help.
                        m_validParentFolders.Add(newFolder.FullName, documentFolder.Folder);
                    }
                }
            }
        }
        #endregion

        #region GetRestrictions
        
        /// <summary>
        /// Returns the number of checked items, including restricted ones. FilesToAdd is rebuilt to
        /// hold only the checked items that pass every check. canContinue turns false only when a
        /// design file is blocked, not on duplicates or long names.
        /// </summary>
        public int GetRestrictions(List<VaultHierarchyItem> selectedItems, ref ArrayList rrList, out bool canContinue)
        {
            this.m_filesToAdd = new List<AddFilesVaultHierarchyItem>(selectedItems.Count);
            int checkedItemCount = 0;
            canContinue = true;
            // Drag & Drop sends invalid filenames after the file selection, loop through the selection list and check restrictions
            IEnumerator<VaultHierarchyItem> itor = selectedItems.GetEnumerator();
            while (itor.MoveNext())
            {
                var item = itor.Current;
                // The cast assumes every entry is an AddFilesVaultHierarchyItem. Any other type
                // gives null and fails on the next line.
                AddFilesVaultHierarchyItem ahi = item as AddFilesVaultHierarchyItem;
                bool doNotAdd = false;
                if (ahi.Checked)
                {
                    checkedItemCount++;
                    if (ahi.FileAlreadyInFolder == true)
                    {
                        string restrictionMessage;
                        restrictionMessage = string.Format(Resource.addFilesDuplicateFileFound, ahi.Name);
                        rrList.Add(new RestrictionReasonPair(ahi.Name, restrictionMessage));
                        // Do not add to files to add list.
                        doNotAdd = true;
                    }

                    // Every check runs even after one has failed, so one item can add several
                    // restriction reasons to rrList.
                    if (ahi.IsVirtualFolderPathTooLong == true)
                    {
                        rrList.Add(new RestrictionReasonPair(ahi.Name, Resource.addFilesFullPathOfTheFolderTooLongError));
                        // Do not add to files to add list.
                        doNotAdd = true;
                    }

                    if (ahi.IsFileNameTooLong == true)
                    {
                        rrList.Add(new RestrictionReasonPair(ahi.Name, Resource.addFilesNameTooLongError));
                        // Do not add to files to add list.
                        doNotAdd = true;
                    }

                    if (CadFileAddsBlocked == true)
                    {
                        ValidateAddFile.RequestResult rs = RequestWrapper.ValidateAddFileRequestWrapper(ahi.GetFileClass(), ahi.LocalPath, ahi.VirtualPath);
                        if (rs.Validate == false && rs.IsBlocked == true)
                        {
                            rrList.Add(new RestrictionReasonPair(ahi.Name, Resource.blockedAddOfDesignFilesMessage));
                            // Do not add to files to add list, a dialog indicating which files were restricted will be shown.
                            doNotAdd = true;
                            canContinue = false;
                        }
                    }

                    if (doNotAdd == false)
                    {
                        this.m_filesToAdd.Add(ahi);
                    }
                }
            }
            return checkedItemCount;
        }
        #endregion

        #region SetFileAlreadyInFolder
        
        /// <summary>
        /// Marks ahi as a duplicate if a file or folder with the same name, ignoring case, already
        /// exists in its server parent. Child lists are cached per parent path in the two
        /// dictionaries, so each folder is fetched once. Any failure counts as not a duplicate.
        /// </summary>
        public void SetFileAlreadyInFolder(AddFilesVaultHierarchyItem ahi, Dictionary<string, List<Connectivity.Services.Document.File>> folderNameToFilesArray, Dictionary<string, List<Folder>> folderNameToFoldersArray)
        {
            Folder virtualFolder;
            bool duplicate;
            // VirtualPath must contain '/'. For example, "$/A/B/x.txt" gives the parent path
            // "$/A/B".
            string virtualFolderPath = ahi.VirtualPath.Substring(0, ahi.VirtualPath.LastIndexOf("/"));
            try
            {
                if (ahi.IsDirectory)
                {
                    if (folderNameToFoldersArray.ContainsKey(virtualFolderPath))
                    {
                        duplicate = this.FolderAlreadyInFolder(folderNameToFoldersArray[virtualFolderPath], ahi);
                    }
                    else
                    {
                        virtualFolder = this.CachedGetFolderByPath(virtualFolderPath);
                        if (virtualFolder != null)
                        {
                            folderNameToFoldersArray.Add(virtualFolderPath, RequestWrapper.GetFoldersRequestWrapper(virtualFolder, false));
                            duplicate = this.FolderAlreadyInFolder(folderNameToFoldersArray[virtualFolderPath], ahi);
                        }
                        else
                        {
                            duplicate = false;
                        }
                    }
                }
                else if (folderNameToFilesArray.ContainsKey(virtualFolderPath))
                {
                    duplicate = this.FileAlreadyInFolder(folderNameToFilesArray[virtualFolderPath], ahi);
                }
                else
                {
                    virtualFolder = this.CachedGetFolderByPath(virtualFolderPath);
                    if (virtualFolder != null)
                    {
                        List<Connectivity.Services.Document.File> filesInFolderList = RequestWrapper.GetFilesRequestWrapper(virtualFolder, Connectivity.Services.Document.File.Attributes.Normal, false);
                        folderNameToFilesArray.Add(virtualFolderPath, filesInFolderList);
                        duplicate = this.FileAlreadyInFolder(filesInFolderList, ahi);
                    }
                    else
                    {
                        duplicate = false;
                    }
                }
            }
            catch
            {
                duplicate = false;
            }
            ahi.SetFileAlreadyInFolder(duplicate);
        }
        #endregion

        #endregion

        #region PreChecks
        
        /// <summary>
        /// Returns true when the add must stop. Returns false when unique names are not required or
        /// no restricted duplicates are found.
        /// </summary>
        private bool UniqueFileNamePreCheck()
        {
            if (RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
            {
                if (!DuplicateCheckAddFilesVaultHierarchyItems())
                {
                    //User canceled out or restricted files due to filename duplication
                    return true;
                }
            }
            //Uniques names not required of the folders are excluded from unique file name requirement
            //Or no filenames were duplicates
            return false;
        }
        
        #region FileAlreadyInFolder
        
        private bool FileAlreadyInFolder(List<Connectivity.Services.Document.File> filesInVirtualFolder, AddFilesVaultHierarchyItem newAhi)
        {
            try
            {
                bool doesExist = false;
                //Check for same file names in the folder
                if (null != filesInVirtualFolder && filesInVirtualFolder.Count > 0)
                {
                    foreach (Connectivity.Services.Document.File fileInFolder in filesInVirtualFolder)
                    {
                        //If file exist, make adjustments to the column header text and settings label
                        if (String.Compare(fileInFolder.Name, newAhi.Name, true) == 0)
                        {
                            doesExist = true;
                            // Only set df text if one file is being attempted to Add, do not set the text for Drag and Drop or multiple files.
                            if (this.m_filesAndFoldersToAdd.Length == 1)
                            {
                                AddFilesVaultHierarchyItem ahi = this.m_ahiList[0];
                                FileInfo fi = new FileInfo(ahi.LocalPath);
                                if (fi.Exists)
                                {
                                    if (this.SetText != null)
                                    {
                                        this.SetText(string.Format(Resource.addFilesDialogTitle, fileInFolder.Name));
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                return doesExist;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region FolderAlreadyInFolder
        
        private bool FolderAlreadyInFolder(List<Folder> foldersInVirtualFolder, AddFilesVaultHierarchyItem newAhi)
        {
            try
            {
                bool doesExist = false;
                //Check for same file names in the folder
                if (null != foldersInVirtualFolder && foldersInVirtualFolder.Count > 0)
                {
                    foreach (Folder folderInFolder in foldersInVirtualFolder)
                    {
                        //If folder exist, make adjustments to the column header text and settings label
                        if (String.Compare(folderInFolder.Name, newAhi.Name, true) == 0)
                        {
                            doesExist = true;
                            // Only set df text if one file is being attempted to Add, do not set the text for Drag and Drop or multiple files.
                            if (this.m_filesAndFoldersToAdd.Length == 1)
                            {
                                AddFilesVaultHierarchyItem ahi = this.m_ahiList[0];
                                // The folder name is quoted with SingleQuote before it goes into
                                // the title format.
                                string escapedParentFolderName = ResourceUtil.SingleQuote(ahi.ParentFolder.Folder.Name);
                                if (SetText != null)
                                {
                                    SetText(string.Format(Resource.addFilesDialogTitle, escapedParentFolderName));
                                }
                            }
                            break;
                        }
                    }
                }
                return doesExist;
            }
            catch
            {
                return false;
            }
        } 
        #endregion

        #region DuplicateCheckAddFilesVaultHierarchyItems
        
        //Returns true if the user doesn't cancel
        private bool DuplicateCheckAddFilesVaultHierarchyItems()
        {
            List<Folder> ignoredFolders = DuplicateFileUtil.GetUniqueFileNameExcludedFolders();
            string[] ignoredExtensions = DuplicateFileUtil.GetUniqueFileNameExcludedExts();
            List<string> fileNamesToCheck = new List<string>();
            List<string> fileFullPathsToCheck = new List<string>();

            //Add duplicate files to the file names that will be checked
            foreach (AddFilesVaultHierarchyItem ahi in m_filesToAdd)
            {
                if (!Connectivity.Common.Utilities.DoesFileExtensionExistInGivenExtList(ahi.Name, ignoredExtensions))
                {
                    if (!Connectivity.Common.Utilities.DoesPathExistInGivenVaultFolders(ahi?.ParentFolder?.Folder?.FullName, ignoredFolders))
                    {
                        fileNamesToCheck.Add(ahi.Name);
                        fileFullPathsToCheck.Add(ahi.LocalPath);
                    }
                }
            }

            if (fileNamesToCheck.Count > 0)
            {
                //Check current vault for filename duplicates
                List<List<FileVersion.Path>> filePathLists = DuplicateFileUtil.GetRealDuplicateFilePathLists(fileNamesToCheck.ToArray(), ignoredFolders);

                if (filePathLists.Count > 0)
                {
                    //Get the list of restricted files
                    ArrayList restrictions = DuplicateFileUtil.GatherAddFilesRestrictionsList(fileFullPathsToCheck.ToArray(), filePathLists);
                    
                    //Show dialog if restrictions came up
                    if (restrictions != null && restrictions.Count > 0)
                    {
                        DuplicateFileUtil.DisplayRestrictionsForm(restrictions);
                        // The restrictions form is only informational here. Any restriction stops
                        // the add, whatever the user clicks.
                        return false;
                    }
                }
            }
            return true;
        }   
        #endregion

        #region RelationsPreCheck
        
        /// <summary>
        /// Shows a warning for the first item that fails validation. If the user answers Yes, the
        /// remaining items are not checked and the add goes ahead. Any other answer cancels it.
        /// </summary>
        private bool RelationsPreCheck()
        {
            foreach (AddFilesVaultHierarchyItem ahi in m_filesToAdd)
            {
                //Check if Should Relations Load value is true then make sure the file is not incorrectly being added
                ValidateAddFile.RequestResult rs = RequestWrapper.ValidateAddFileRequestWrapper(ahi.GetFileClass(), ahi.LocalPath, ahi.VirtualPath);
                if (rs.Validate == false)
                {
                    using (GenericWarningForm warningForm = new GenericWarningForm())
                    {
                        warningForm.Message = rs.LongResultMessage;
                        warningForm.ShowDontShowAgainOption = false;
                        DialogResult ok = warningForm.ShowDialog();
                        if (ok != DialogResult.Yes)
                        {
                            return false;
                        }
                        else
                        {
                            //Dialog was ok'd once then as soon as one file fails all of them fail.
                            break;
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #region FindOrBuildParentFolder
        
        /// <summary>
        /// Walks up the virtual path, finding or creating each missing ancestor on the way. Returns
        /// null when the path has no '/' or an ancestor cannot be created. For example, "$/A/B/x"
        /// resolves "$/A/B", which in turn resolves "$/A".
        /// </summary>
        private DocFolder findOrBuildParentFolder(string virtualPathOfChild)
        {
            #region Get Parent Folder Path
            int index = virtualPathOfChild.LastIndexOf(Path.AltDirectorySeparatorChar);
            if (index == -1)
            {
                return null;
            }
            string virtualPathOfParent = virtualPathOfChild.Substring(0, index);
            #endregion

            #region If your parent exists in our local dictionary, you don't need to do anything, we've already made you
            // A cached null means an earlier lookup failed. The code then falls through and tries
            // to find or create the folder again.
            if (m_validParentFolders.ContainsKey(virtualPathOfParent))
            {
                Folder existingParentFolder = m_validParentFolders[virtualPathOfParent];
                if (existingParentFolder != null)
                {
                    //If the stored object is null, then the folder couldn't be created for some reason.
                    return new DocFolder(existingParentFolder);
                }
            }
            #endregion

            #region Otherwise Check Folder's Parent (make my parents if my parent doesn't exist)
            DocFolder grandParentFolder = findOrBuildParentFolder(virtualPathOfParent);
            if (grandParentFolder == null)
            {
                return null;
            }

            // DirectoryInfo is only used here to take the last segment of the path. It does not
            // touch the local disk.
            DirectoryInfo di = new DirectoryInfo(virtualPathOfParent);
            #endregion

            #region Add/Find Folder
            // This is my parent
            DocFolder parentFolder = FolderUtils.FindSubFolder(grandParentFolder, di.Name, false) as DocFolder;
            if (parentFolder == null)
            {
                try
                {
                    // create the parent folder and update the explorer window accordingly
                    parentFolder = new DocFolder(RequestWrapper.AddFolderRequestWrapper(grandParentFolder.Folder, di.Name, grandParentFolder.Folder.IsLibrary));
                    //If it didn't blow up, then store it locally so it won't be created later, I'll be needing a parent at some point.
                    m_validParentFolders.Add(parentFolder.Folder.FullName, parentFolder.Folder);
                    // Add it to the updatelist so an added folder will show up on the update currenty list
                    m_updateList.Add(new UpdateItem(parentFolder, grandParentFolder, true, false, false));
                }
                catch (Exception e)
                {
                    // After the error is shown, parentFolder may still be null, and callers treat
                    // null as failure.
                    Library.ShowError(e, null);
                }
            }
            #endregion

            return parentFolder;
        } 
        #endregion

        #region addToHierarchyList
        
        private void addToHierarchyList(Folder parentFolder, string virtualFolderRoot, string fileOrFolder, string localFolderRoot, ref List<AddFilesVaultHierarchyItem> foldersToAdd)
        {
            #region Get Needed Folder references
            DirectoryInfo di = new DirectoryInfo(fileOrFolder);
            // The incoming parentFolder argument is always overwritten, so its value is ignored.
            parentFolder = null;
            //Check if the folder exists in vault yet, if it does we'll need a reference so we can store all of its sub folders/files.
            try
            {
                parentFolder = RequestWrapper.GetFolderByPathRequestWrapper(di.FullName);
            }
            catch
            {
                parentFolder = null;
            }
            #endregion

            #region Get the folder's virtual path
            //If the folder exists from the vault but isn't listed in the vault, we're going to need to get the full virtual path by hand.
            string localVirtualPath;
            if(parentFolder == null)
            {
                localVirtualPath = RequestWrapper.VirtualPathFromLocalPathRequestWrapper(fileOrFolder, localFolderRoot, virtualFolderRoot);
            }
            else
            {
                // If the folder already exists on the server, the virtual path is built from its
                // full name rather than mapped from the local root.
                localVirtualPath = parentFolder.FullName + Path.AltDirectorySeparatorChar + di.Name;
            } 
            #endregion

            #region Add the folder to the hierarchy list
            foldersToAdd.Add(new AddFilesVaultHierarchyItem(localVirtualPath, fileOrFolder, parentFolder));

            //Check all of the subfolders in the current folder for files/folders.
            foreach(DirectoryInfo subFolder in di.GetDirectories())
            {
                addToHierarchyList(parentFolder, virtualFolderRoot, subFolder.FullName, localFolderRoot, ref foldersToAdd);
            }
            #endregion
        }
        #endregion

        #endregion
    }
    #endregion
}
