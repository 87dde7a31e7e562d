using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Web.Services.Protocols;
using Connectivity.Proxies.Utils;
using Connectivity.Common;
using Connectivity.Common.Windows;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Application.VaultBase.Command;
using Connectivity.Services.Document;
using Connectivity.Explorer.Document.Services;

namespace Connectivity.Explorer.Document
{

    /// <summary>
    /// Downloads the latest versions of the selection and its dependents into the working folder.
    /// </summary>
    public class GetLatestVersionCommand : Explorer.Framework.ExplorerCommand
    {
        private DownloadSettings m_settings = new DownloadSettings(false, "downloadFileVersionCheckedOutFile", "getLatestConfirmReplaceNewer");

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GetLatestVersionCommand()
        {
        }

        /// <summary>
        /// function: Executes the get latest version command when triggered from the given context.
        ///
        /// Steps:
        /// 1) Get the selectionset from the context. The select set is a list of the selected objects.
        /// 2) Make sure we have the file versions for the selected objects.
        /// 3) Get the active folder from the Context, or use the first version's top-most parent folder.
        /// 4) Create a Download Data Model for the operation and load the file version list, folder etc.
        /// 5) Build the GetLatestVersionForm.
        /// 6) Show the form and when the user clicks OK perform the download operation on the ehi list.
        /// 7) Clean up the form.
        ///
        /// Step 6 is where the download happens, hence the severe code in step @ 5 and 6.
        /// </summary>
        /// <param name="context">the context from which this command was executed</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            // Duplicates are removed before the counts are compared in CheckForBadData, so two
            // versions of one master do not cause a mismatch.
            VaultUtils.RemoveDuplicateFileMastersFromFileVersionSelectionSet(context.CurrentSelectionSet);

            m_context = context;
            ExplorerSelectionSet selectionSet = new ExplorerSelectionContainer();
            selectionSet = context.CurrentSelectionSet;
            ArrayList fvSelectionSet = VaultUtils.RefreshFileVersionListFromSelectionSet(selectionSet);
            Folder activeFolder = FolderUtils.GetActiveFolder(context);
            // When the selection comes from elsewhere than the main view, or no folder is active,
            // the first version's first parent folder is used instead.
            if (activeFolder == null || selectionSet != context.ViewSelectionSet)
            {
                if (fvSelectionSet.Count > 0)
                {
                    FileVersion fv = fvSelectionSet[0] as FileVersion;
                    activeFolder = fv.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];
                }
            }

            if (!CheckForBadData(selectionSet, fvSelectionSet, activeFolder))
            {
                return;
            }

            GetLatestVersionDataModel downloadData = new GetLatestVersionDataModel(fvSelectionSet, activeFolder);
            GetLatestVersionForm form = null;

            // When the dialog is suppressed, form stays null and the download runs as if OK had
            // been pressed, using the saved options.
            if (!ExplorerGetLatestVersionDialogOptions.Suppressed)
            {
                form = new GetLatestVersionForm(downloadData);
                form.ShowDialog();
            }

            if (form == null || form.DialogResult == DialogResult.OK)
            {
                ArrayList fileList = downloadData.SelectedFiles;
                if (fileList == null || fileList.Count == 0)
                {
                    return;
                }

                // Now we have to load the local path for each of the selected items,
                downloadData.LoadSelectedFiles();

                // Now fill in status for all selected items, to improve performance when displaying list
                EnhancedHierarchyItem.FillInLocalFileStatus(fileList);

                // Clears remembered prompt answers so an earlier run's "replace all" does not
                // carry over.
                m_settings.ResetResponses();

                ArrayList includedFileMastersList = VaultUtils.FileListFromSelectionSet(selectionSet);
                // Any blocked file cancels the whole download, not just that file.
                if (SharedSandboxGetRestrictions(includedFileMastersList, fileList))
                {
                    if (form != null)
                    {
                        form.Dispose();
                        form = null;
                    }
                }
                else
                {
                    // The sync provider is held in a static field only for the duration of the
                    // download, where DoFileDownload reads it.
                    VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, false);
                    EnhancedHierarchyItem.DownloadDirCreationHelper(fileList, new EnhancedHierarchyItemDownloadDelegate(DoFileDownload));
                    VaultUtils.CommandMultiSiteSyncProvider = null;
                }

                // Cleanup:
                try
                {
                    foreach (EnhancedHierarchyItem ehItem in fileList)
                    {
                        context.ChangeList.OnUpdate(ehItem.File as IExplorerObject, true);
                    }
                }
                catch
                {
                    Explorer.Framework.ExplorerApp.Application.RefreshForm();
                }
            }

            if (form != null)
            {
                form.Dispose();
            }
        }
 
        /// <summary>
        /// function: Sets up the command state for this command
        /// </summary>
        /// <param name="context">the context from which this command was executed</param>
        /// <param name="commandState">a reference to the command state of this command</param>
        public override void OnUpdate(ExplorerCommandContext context,
            ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = true;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;

            // Use build in functions to search and verify if command can be enabled
            if (selectionSet == null || selectionSet.Objects.Count == 0)
            {
                commandState.Enabled = false;
                return;
            }

            if (Connectivity.Common.Utilities.HasInvalidObjsInSelectionList(context))
            {
                commandState.Enabled = false;
                return;
            }
        }
        #region sharedSandbox functions

        /// <summary>
        /// Shows one dialog listing selected files that are checked out by another user to a
        /// location this download cannot use. Returns true if anything was listed, and the caller
        /// then downloads nothing.
        /// </summary>
        public static bool SharedSandboxGetRestrictions(ArrayList selectedFiles, ArrayList enhancedHierarchyItems)
        {
            ArrayList restrictionList = new ArrayList();

            foreach (EnhancedHierarchyItem ehi in enhancedHierarchyItems)
            {
                if (selectedFiles.Contains(ehi.File)       // EHI list contains child files
                    && ehi.File.CheckedOut                 // file is checked out
                    && !FileUtils.IsFileCheckedOutToCurrentUser(ehi.File))     // not checked out to user using this machine
                {
                    NormalizedPath.ReturnCode rCode;

                    if (!NormalizedPath.AllowFileDownload(ehi.File.CheckedOutSpec, ehi.LocalPath, ehi.File.CheckedOutMachine, out rCode))
                    {
                        // A local copy that exists and can be replaced does not block the
                        // download.
                        if (rCode != NormalizedPath.ReturnCode.ExistsAndReplaceable)
                        {
                            Connectivity.Explorer.User.User user = new Connectivity.Explorer.User.Users().GetUserByUserId(ehi.File.CheckedOutUserId);
                            restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(
                                                    ehi.File.Name,
                                                    Utilities.ResourceUtil.Format("sharedSandboxGetFileError", ehi.File.Name, user.Name)
                                                    ));
                        }
                    }
                }
            }

            if (restrictionList.Count > 0)
            {
                RestrictionsDialog form = new RestrictionsDialog(restrictionList);

                form.ItemsDisplay = restrictionList.Count > 1;  //are there multiple files or just one?

                string title = Utilities.ResourceUtil.GetString("sharedSandboxGetFileErrorTitle");
                string summaryMsg;
                // A single restriction goes directly into the summary; several are shown as a
                // list.
                if (restrictionList.Count == 1)
                {
                    RestrictionsDialog.IRestrictionReasonPair pair = restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;
                    summaryMsg = string.Format(Utilities.ResourceUtil.GetString("sharedSandboxGetFileErrorInfo"), pair.Restriction);
                }
                else
                {
                    summaryMsg = Utilities.ResourceUtil.GetString("sharedSandboxGetFileErrorInfoPlural");
                }

                string caption = string.Empty;  //nothing
                string display = Utilities.ResourceUtil.GetString("sharedSandboxGetFileErrorListing");

                form.SetMessagesExplicit(title, summaryMsg, caption, display);
                form.ShowDialog();
                form.Dispose();

                return true;
            }
            return false;
        }
        #endregion
        #region Private Data Members

        private ExplorerCommandContext m_context;
        #endregion

        #region helper methods
        private bool DoFileDownload(EnhancedHierarchyItem ehi)
        {
            return EnhancedHierarchyItem.DownloadFileVersion(ehi, m_settings, VaultUtils.CommandMultiSiteSyncProvider);
        }

        /// <summary>
        /// Shows the first failing check as an error; a count mismatch means some selected objects
        /// had no file version.
        /// </summary>
        private bool CheckForBadData(ExplorerSelectionSet selectionSet, ArrayList fvSelectionList, Folder activeFolder)
        {
            if (selectionSet == null)
            {
                CriticalError("getLatestVersionInitError");
                return false;
            }
            if (selectionSet.Objects.Count == 0)
            {
                CriticalError("getLatestVersionNoItemsSelectedError");
                return false;
            }

            if (fvSelectionList == null || fvSelectionList.Count == 0)
            {
                CriticalError("itemsLostFromSelectionSet");
                return false;
            }

            if (selectionSet.Objects.Count != fvSelectionList.Count)
            {
                CriticalError("itemsLostFromSelectionSet");
                return false;
            }

            if (activeFolder == null)
            {
                CriticalError("getLatestVersionNoActiveFolderError");
                return false;
            }

            return true;
        }

        private void CriticalError(string resString)
        {
            string msg = Utilities.ResourceUtil.GetString(resString);
            string title = Utilities.ResourceUtil.GetString("getLatestVersionErrorDlgTitle");

            CommonMessageBox.Show(msg, title);
        }
        #endregion 

        #region GetLatestVersionDataModel

        /// <summary>
        /// Holds the dependency list built from the selection, the chosen subset, and where it
        /// downloads.
        /// </summary>
        public class GetLatestVersionDataModel
        {
            #region Ctors

            public GetLatestVersionDataModel(ArrayList fvSelectionSet, Folder activeFolder)
            {
                m_fvSelectionList = fvSelectionSet;
                m_activeFolder = activeFolder;
                m_virtualRootDir = activeFolder.FullName;

                // Suppressed dialogs reuse the saved relation and parent recursion; otherwise only
                // the selection itself is loaded. RecurseChildren keeps its default value of true.
                if (ExplorerGetLatestVersionDialogOptions.Suppressed)
                {
                    m_relations = ExplorerGetLatestVersionDialogOptions.DependencyRelation;
                    m_recurseParents = ExplorerGetLatestVersionDialogOptions.RecurseParents;
                }
                else
                {
                    m_relations = FileVersion.DependencyRelationEnum.None;
                }

                ReloadFileVersionRelationshipView();
                // The virtual root is recomputed as the common root of the loaded items, replacing
                // the active folder path set above.
                m_virtualRootDir = EnhancedHierarchyItem.GetRootVirtualPath(m_ehiList);

                // The target is the local working folder mapped to that virtual root.
                m_targetDirectory = Application.VaultBase.VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(m_virtualRootDir);
 
                // Initially ALL files are selected
                m_selectedFiles = EHIList;
            }

            #endregion

            #region Public Properties

            public ArrayList SelectedFiles
            {
                get
                {
                    return m_selectedFiles;
                }
                set
                {
                    m_selectedFiles = value;
                }
            }

            public Folder ActiveFolder
            {
                get
                {
                    return m_activeFolder;
                }
            }

            public ArrayList SelectionList
            {
                get
                {
                    return m_fvSelectionList;
                }
            }

            /// <summary>
            /// This property controls the direciton of the link.
            /// </summary>
            public FileVersion.DependencyRelationEnum Relations
            {
                get
                {
                    return m_relations;
                }
                set
                {
                    m_relations = value;
                }
            }

            public bool RecurseChildren
            {
                get
                {
                    return m_recurseChildren;
                }
                set
                {
                    m_recurseChildren = value;
                }
            }

            public bool RecurseParents
            {
                get
                {
                    return m_recurseParents;
                }
                set
                {
                    m_recurseParents = value;
                }
            }

            public string TargetDirectory
            {
                get
                {
                    return m_targetDirectory;
                }
                set
                {
                    m_targetDirectory = value;
                }
            }

            public string VirtualRootDirectory
            {
                get
                {
                    return m_virtualRootDir;
                }
                set
                {
                    m_virtualRootDir = value;
                }
            }

            public ArrayList EHIList
            {
                get
                {
                    return m_ehiList;
                }
            }

            /// <summary>
            /// List of files that were removed from the queue of files to download, for info pringting about
            /// why they were removed, if it was the case.
            /// </summary>
            public ArrayList CloakedFiles
            {
                get
                {
                    return m_cloakedFiles;
                }
            }

            #endregion

            #region Internal Methods
            internal void ReloadFileVersionRelationshipView()
            {
                // Get full list
                if (m_fvSelectionList != null && m_fvSelectionList.Count > 0)
                {
                    // With an empty selection m_ehiList keeps its previous value, which is null on
                    // first load.
                    m_ehiList = EnhancedHierarchyItem.GetDependencyList(m_fvSelectionList, m_relations,
                        true, m_recurseChildren, m_recurseParents, HiddenFilesVisibility.Setting);
                }

                // Remove any *cloaked* files
                m_cloakedFiles = EnhancedHierarchyItem.RemoveCloakedFilesFromList(ref m_ehiList);
            }

            /// <summary>
            /// Helper function to load the virtual and local paths for the selected files
            /// </summary>
            internal void LoadSelectedFiles()
            {
                string targetLocalDir;
                targetLocalDir = m_targetDirectory;
                if (targetLocalDir != null)
                {
                    foreach (EnhancedHierarchyItem ehi in SelectedFiles)
                    {
                        // Maps each virtual path under the root into the target folder, so
                        // "$/A/B/x.dwg" with root "$/A" goes to target\B\x.dwg.
                        ehi.LocalPath = VaultHierarchyItem.FormLocalPathFromVirtualPath(ehi.VirtualPath, m_virtualRootDir, targetLocalDir);
                    }
                }
            }
            #endregion

            #region Private Members
            FileVersion.DependencyRelationEnum m_relations;
            ArrayList m_fvSelectionList;		// The file versions initially selected to download
            ArrayList m_selectedFiles;			// The files selected to download, as EHIs
            ArrayList m_cloakedFiles;

            Folder m_activeFolder;				// The active folder, as the operation started
            ArrayList m_ehiList;				// The list of files based on the relationship rules
            bool m_recurseChildren = true;
            bool m_recurseParents = true;
            string m_virtualRootDir = string.Empty;
            string m_targetDirectory = string.Empty;
            string m_comment = string.Empty;
            #endregion
        }
        #endregion
    }
}
