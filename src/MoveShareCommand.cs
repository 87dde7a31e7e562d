/*
 * Moves the files selected in the explorer from one vault folder to another and, where other
 * design files reference the moved files, has the file-type extension handlers rewrite those
 * references. OnExecute resolves the selection, GetFiles picks the target (by dialog) and the
 * source (from the navigation pane), ConfirmAllFilesFromSameFolder checks the source, and DoMove
 * screens the files before DoMoveFiles runs the real work inside a progress dialog. The worker
 * builds a dependency graph, gathers restrictions, and then either moves files on the server alone
 * or downloads, moves, checks out, fixes references and checks in, undoing its steps on failure.
 * The fields m_sourceFolder, m_targetFolder and m_selectedFiles are shared by every step and are
 * reset by RefreshForMoveToFolder at the end of each run. The two change-list dictionaries and
 * m_updateList collect results for PopulateChangeList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault.Interfaces;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Request;
using Connectivity.Request.Document.Request.ExtensionHandler.Move;
using Connectivity.Services.Document;
using Connectivity.Request.Common.Currency;

using File = Connectivity.Services.Document.File;
using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Holds per-run state in fields, so the methods must run in the order OnExecute sets up.
    /// RefreshForMoveToFolder clears the folders and file list after a run, so the same instance
    /// can be run again. The three-argument constructor seeds the target and files ahead of time,
    /// which changes both OnExecute and OnUpdate.
    /// </summary>
    public class MoveShareCommand : ExplorerCommand
    {
        #region Private Members

        // Error code returned by the server when a folder path does not exist
        private const int FolderPathNotFoundErrorCode = 1024;

        /// <summary>
        /// Set only by the three-argument constructor. When true, OnExecute stops after the
        /// folder-delegation checks, and GetMenuRestriction skips the cloaked-target test.
        /// </summary>
        bool m_cancel;

        // The source folder for the move operation
        Folder m_sourceFolder = null;

        // The target folder for the move operation
        Folder m_targetFolder = null;

        // The source files to be moved
        List<File> m_selectedFiles = null;

        //Disable the regular routine if user is coming from the "Move" tree menu
        private bool m_specialMoveMenu = false;

        // Move contexts keyed by extension handler type
        private Dictionary<Type, MoveContext> m_extensionHandlerToMoveContext = new Dictionary<Type, MoveContext>();

        // The result from the move operation
        private bool m_refreshNavigation = false;

        // Data used for updating the change list without another server request
        private Dictionary<File, Folder> m_changeListAdditionsHashtable = new Dictionary<File, Folder>();
        /// <summary>
        /// Maps each moved file to the folder it left. DoMove and MoveFilesBack clear it, and the
        /// move loops fill it with Dictionary.Add, which throws if the same file is added twice in
        /// one run. In MoveFiles the surrounding catch turns that exception into an error dialog
        /// and a false result.
        /// </summary>
        private Dictionary<File, Folder> m_changeListRemovalsHashtable = new Dictionary<File, Folder>();

        // Files that need to be added to the client side change list
        private List<File> m_updateList = new List<File>();

        // This member allows other commands utilizing the move command (like Edit | Check Out) to suppress
        // navigating to the target folder after the process completes
        public bool SwitchFolderOnCompletion = true;

        // Control for updating the progress bar text and graphic as each file is processed
        private CommonProgressDlg m_moveProgressDlg;

        /// <summary>
        /// Carries data between DoMoveFiles and the DoWork handler. The handler writes its results
        /// into this object, and DoMoveFiles reads them only after the progress dialog's ShowDialog
        /// has returned.
        /// </summary>
        class MoveThreadData
        {
            /// <summary>
            /// The progress dialog itself. The worker reports progress and checks for cancellation
            /// through it, and passes it to the download, fix-reference and check-in helpers.
            /// </summary>
            public ICommonProgressReporter ProgressBarReporter;
            /// <summary>
            /// Set by DoMoveFiles to the m_updateList instance itself, not a copy. Files the worker
            /// adds here are what PopulateChangeList later reports as updated.
            /// </summary>
            public List<File> UpdatedFiles;
            /// <summary>
            /// Assigned only on the worker's first restriction exit, so it stays null on every
            /// other path before it reaches MigrateRefIdsManager.
            /// </summary>
            public List<File> ParentFilesNeedingUpdateReferences;
            /// <summary>
            /// DoMoveFiles starts it at false. The worker sets it to true at entry and back to
            /// false on each failure or cancel path. This value becomes the result of DoMoveFiles
            /// and DoMove.
            /// </summary>
            public bool ReturnCode;
        }
        #endregion

        #region Construction
        /// <summary>
        /// Starts with no source, target or files, so OnExecute gets them from the current
        /// selection and a folder dialog.
        /// </summary>
        public MoveShareCommand()
        {
            RefreshForMoveToFolder();
        }

        /// <summary>
        /// Used when the target and files are already known. The destination is fetched again by
        /// path from the server. The file list is copied, so removals made by ValidateSelections do
        /// not change the caller's list. m_specialMoveMenu makes OnUpdate judge only whether the
        /// target is cloaked.
        /// </summary>
        public MoveShareCommand(Folder destination, List<File> files, bool bcancel)
            : base()
        {
            m_cancel = bcancel;
            m_targetFolder = RequestWrapper.GetFolderByPathRequestWrapper(destination.FullName);
            m_selectedFiles = new List<File>(files);
            m_specialMoveMenu = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set by OnExecute from DoMove's result, so callers can read the outcome after OnExecute
        /// returns. It keeps its last value until the next execution.
        /// </summary>
        public bool MoveSuccess
        {
            get;
            set;
        }
        #endregion

        #region ExplorerCommand implemetation
        /// <summary>
        /// Executes a move operation on the specified selected file(s).
        /// </summary>
        /// <param name="context">Encapsulates the selection change and navigation framework, and the manner in which the context was invoked.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            // Marks the start of the command for performance logging. No matching end marker is
            // written in this method.
            PerformanceLoggingUtil.LogPerformanceMessage("MoveToCommand_OnExecute_Start");
            if (context.CurrentSelectionSet != null)
            {
                // In Vault Office, a selection that contains a design document is refused at once,
                // before any server call or dialog.
                if (ExplorerApp.IsVaultOffice && ExplorerApp.HasDesignDocument(context.CurrentSelectionSet))
                {
                    Library.ShowError(Resource.moveCommonFolderVOError, Resource.moveFolderTitle);
                    return;
                }
                // A single selected folder is handed to MoveFolderCommand in full. The return
                // prevents the file-move logic below from also running on that folder.
                IExplorerObject obj = context.CurrentSelectionSet.GetSingleSelection();
                if (obj is DocFolder)
                {
                    MoveFolderCommand moveFolder = new MoveFolderCommand(null, ((DocFolder)obj).Folder, false);
                    moveFolder.SwitchFolderOnCompletion = true;
                    moveFolder.OnExecute(context);
                    return;
                }
            }

            // Instances built with bcancel set to true do nothing more here.
            if (!m_cancel)
            {
                // The current selection takes priority. The view pane's selection is used only
                // when there is no current selection and a view control exists. With neither, the
                // method returns without changing any state.
                ExplorerSelectionSet selected = null;
                if (context.CurrentSelectionSet != null)
                {
                    selected = context.CurrentSelectionSet;
                }
                else if (ExplorerApp.Application.ExplorerForm.ViewControl != null)
                {
                    selected = context.ViewSelectionSet;
                }

                if (selected == null)
                {
                    return;
                }

                // Setup a MultiSite provider instance that is aware of the Move context for this command execution
                // command specific multisite provider prior to opening / saving documents so when
                // open / save request returns, we can inspect via the iprocessors interface implementation
                // and modify move context restriction behavior as applicable
                //
                // first check for availability of an override before falling back to provide the plain default
                //
                // the move command has been known to execute under bootstrapped operations, which do not honor proper shutdown
                // scoping of multisite state that the command provides, so we have to send in true to indicate that object the 
                // factory object produces should auto scope, multi-site state to true
                VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

                // If this command was initiated from a cmenu in the navigation bar (as opposed to Tools menu),
                // then create a File list from the entire selection and immediately perform the operation

                if (m_selectedFiles == null)
                {
                    // In the default-constructor case, the files to move come from the chosen
                    // selection set.
                    m_selectedFiles = CommandUtils.RefreshFileListFromSelectionSet(selected);
                }
                else
                {
                    // In the special-constructor case, the list passed in is swapped for the
                    // latest versions from the server, so checkout state and version numbers used
                    // by later checks are current.
                    m_selectedFiles = RequestWrapper.GetLatestFilesRequestWrapper(m_selectedFiles, false);
                }

                // If the user cancels the target dialog, GetFiles resets the state,
                // m_selectedFiles becomes null, and the next check returns false, which ends the
                // command.
                GetFiles(context);

                // Stops the command when the files do not share the source folder. This check may
                // also replace m_sourceFolder with the files' common parent.
                if (!ConfirmAllFilesFromSameFolder())
                {
                    return;
                }
                // Passes true, so the restrictions dialog can offer Yes/No and the remaining files
                // can be moved after some are refused.
                this.MoveSuccess = DoMove(true);

                if (this.MoveSuccess)
                {
                    // Change-list entries are posted only after a successful move. After a
                    // failure, the navigation pane is refreshed instead, so the tree shows
                    // whatever the server now holds.
                    PopulateChangeList(context);
                }
                else if (ExplorerApp.Application.ExplorerForm.NavigationControl != null)
                {
                    ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                }

                // Clears the provider set earlier in this method. The early returns above leave it
                // unchanged.
                VaultUtils.CommandMultiSiteSyncProvider = null;
            }
        }

        /// <summary>
        /// Returns false for an empty or null list. multipleParent stays true only while every file
        /// has exactly one parent folder and it is the same folder for all files. sourceFound stays
        /// true only while every file so far lists m_sourceFolder among its parents. An error is
        /// shown only when both are false. Example: A and B both live only in /X, and the source is
        /// /Y. sourceFound becomes false on A, multipleParent stays true, and the source becomes
        /// /X. If B lived in /Z instead, both flags are false and the move is refused.
        /// m_sourceFolder must already be set.
        /// </summary>
        private bool ConfirmAllFilesFromSameFolder()
        {
            if (m_selectedFiles == null || m_selectedFiles.Count == 0)
            {
                return false;
            }
            // Collects the master ids in list order, so the server can return one list of parent
            // folders for each file.
            long[] ids = new long[m_selectedFiles.Count];
            int i = 0;
            foreach (File file in m_selectedFiles)
            {
                ids[i++] = file.MasterId;
            }
            List<List<Folder>> parentFoldersList = DocServices.Instance.GetParentFoldersByMasterIds(ConnectionManager.Instance.Connection, ids);
            bool multipleParent = true;
            Folder firstParent = null;
            bool sourceFound = true;
            foreach (List<Folder> parentFolders in parentFoldersList)
            {
                if (multipleParent)
                {
                    if (parentFolders.Count > 1)
                    {
                        multipleParent = false;
                    }
                    else if (parentFolders.Count == 1)
                    {
                        if (firstParent == null)
                        {
                            firstParent = parentFolders[0];
                        }
                        else if (firstParent.Id != parentFolders[0].Id)
                        {
                            multipleParent = false;
                        }
                    }
                    else
                    {
                        multipleParent = false;
                    }
                }
                if (sourceFound)
                {
                    sourceFound = false;
                    foreach (Folder folder in parentFolders)
                    {
                        if (folder.Id == m_sourceFolder.Id)
                        {
                            sourceFound = true;
                            break;
                        }
                    }
                }
                if (!sourceFound && !multipleParent)
                {
                    Library.ShowError(Resource.moveCommonFolderError, Resource.Move);
                    return false;
                }
            }
            // The source folder from the navigation pane did not hold every file, but all files
            // share one parent, so that parent becomes the source for the rest of the run.
            if (!sourceFound && multipleParent)
            {
                m_sourceFolder = firstParent;
            }

            return true;
        }

        /// <summary>
        /// Returns true with no work when the list is null or empty. Otherwise it runs the local
        /// checks, then the threaded move, then optionally navigates to the source or target. In
        /// every path that reaches the end or the restriction dialog, the state is reset through
        /// RefreshForMoveToFolder. allowContinue chooses whether a partial move may be offered.
        /// </summary>
        public bool DoMove(bool allowContinue)
        {
            this.m_refreshNavigation = false;
            // Verify that there are files to move
            if (m_selectedFiles == null || m_selectedFiles.Count == 0)
            {
                return true;
            }

            // The count is taken before ValidateSelections removes files, so the restriction
            // message compares refused files with the original total.
            int fileCount = m_selectedFiles.Count;

            // Restrictions are handled more rapidly from a local perspective, so take advantage
            // and get these over and done with before starting off any server requests.
            ArrayList restrictions;
            // ValidateSelections removes refused files from m_selectedFiles and returns one
            // restriction entry for each. It returns false, with no dialog shown, when source and
            // target are the same or the target is cloaked.
            bool validSelections = ValidateSelections(out restrictions);
            if (!validSelections)
            {
                return false;
            }

            if (restrictions.Count > 0)
            {
                using (RestrictionsDialog restrictionsDialog = new RestrictionsDialog(restrictions))
                {
                    restrictionsDialog.ItemsDisplay = true;

                    // Example: five files are selected and two are checked out. There are two
                    // restrictions, which is fewer than five, so the dialog reports two of five.
                    // With allowContinue set, it asks Yes/No, and Yes continues with the remaining
                    // three. Without allowContinue, only OK is offered, which is not Yes, so the
                    // move stops.
                    if (validSelections && restrictions.Count < fileCount)
                    {
                        // The remaining valid file IDs can be moved.
                        string questionMessage = string.Empty;

                        if (allowContinue)
                        {
                            restrictionsDialog.Type = RestrictionsDialog.DialogType.DoWhat;
                            restrictionsDialog.Buttons = RestrictionsDialog.ButtonConfiguration.YesNo;
                            questionMessage = Resource.moveFileRestrictionQuestion;
                        }
                        else
                        {
                            restrictionsDialog.Type = RestrictionsDialog.DialogType.Cant;
                            restrictionsDialog.Buttons = RestrictionsDialog.ButtonConfiguration.OK;
                        }

                        string titleMessage = Resource.moveFilesTitle;
                        string infoMessage = string.Format(Resource.moveFileRestrictionInfo, restrictions.Count, fileCount);

                        restrictionsDialog.SetMessagesExplicit(titleMessage, infoMessage, questionMessage, string.Empty);

                    }
                    else
                    {
                        // Here every file was refused, so only the message is shown, and the
                        // method returns false unless the dialog returns Yes.
                        string infoMessage = Resource.cannotMoveFiles;

                        restrictionsDialog.SetMessagesExplicit(Resource.moveFilesTitle, infoMessage, string.Empty, string.Empty);
                    }

                    DialogResult result = restrictionsDialog.ShowDialog();

                    // Any answer other than Yes abandons the whole move and resets state before
                    // returning false.
                    if (result != DialogResult.Yes)
                    {
                        RefreshForMoveToFolder();
                        return false;
                    }
                }
            }

            // Each run starts with empty change-list maps, because the move loops add to them with
            // Dictionary.Add.
            this.m_changeListAdditionsHashtable.Clear();
            this.m_changeListRemovalsHashtable.Clear();
            bool isSuccessful = false;

            // The list can be empty here when every file was dropped by the factory-folder prompt,
            // which adds no restriction. In that case isSuccessful stays false.
            if (m_selectedFiles.Count > 0)
            {
                isSuccessful = DoMoveFiles();
            }

            // Lastly, switch to the affected folder (source or target)
            Folder switchLocation = null;
            if (this.SwitchFolderOnCompletion)
            {
                // The user setting chooses whether the explorer moves to the source or the target
                // afterwards. When SwitchFolderOnCompletion is false, no navigation occurs.
                switchLocation = FocusSourceLocation.Setting == true ? m_sourceFolder : m_targetFolder;
            }
            if (isSuccessful && switchLocation != null)
            {
                // Navigating here also sets m_refreshNavigation, so PopulateChangeList refreshes
                // the tree later.
                ExplorerApp.Application.ExplorerForm.NavigationControl.SetSelection(new DocFolder(switchLocation), null);
                this.m_refreshNavigation = true;
            }

            // The folders and file list are cleared here, so anything that runs later can rely
            // only on the change-list maps, m_updateList and m_refreshNavigation.
            RefreshForMoveToFolder();

            return isSuccessful;
        }

        /// <summary>
        /// Runs the move inside the progress dialog and records the outcome in the MoveThreadData
        /// argument. The stages are: stop on refused files without reference ids; ask about files
        /// whose references need updating; build the dependency graph and its restrictions; then
        /// either move on the server alone or download, move, copy locally, check out, fix
        /// references and check in. Each failure after the server move calls UndoCheckoutFiles, and
        /// most also call MoveFilesBack. The finally block removes the temporary folder on every
        /// exit.
        /// </summary>
        private void m_moveProgressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            MoveThreadData threadData = e.Argument as MoveThreadData;
            // Without a reporter, the helpers that report progress cannot run, so the work is
            // marked cancelled before anything else happens.
            if (threadData == null || threadData.ProgressBarReporter == null)
            {
                e.Cancel = true;
                return;
            }

            threadData.ReturnCode = true;
            // create virtual folder
            DirectoryInfo tempDir = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
            //This must be a local downloaded file for all extensions to be able to access the design data.
            try
            {
                ArrayList restrictions = new ArrayList();

                // This empty map is only a placeholder. CheckForReferenceUpdates replaces it
                // through its out parameter.
                Dictionary<MoveContext, MoveDesignData> extHandlerToDesignData = new Dictionary<MoveContext, MoveDesignData>();

                Dictionary<File, List<PluginOperationNode>> parentToDeps = new Dictionary<File, List<PluginOperationNode>>();

                List<File> filesToUpdateReferences = new List<File>();
                List<File> filesNeedingUpdateReferences = new List<File>();
                List<RestrictionsDialog.RestrictionReasonPair> duplicateFileNames = new List<RestrictionsDialog.RestrictionReasonPair>();
                // Fills three of the lists passed in: duplicateFileNames for the warning text,
                // filesToUpdateReferences for the files whose parents' references must change, and
                // filesNeedingUpdateReferences for the parents that need reference-id migration.
                // The return value holds the files that cannot be moved at all.
                ArrayList noRefIdRestrictions = RequestWrapper.GetNoRefIdRestrictions(m_selectedFiles, FileVersion.DependencyRelationEnum.Parent, null, duplicateFileNames, filesToUpdateReferences, filesNeedingUpdateReferences);
                restrictions.AddRange(noRefIdRestrictions);
                // Any hard restriction stops the move before any server change. The list of
                // parents is handed back so DoMoveFiles can still request the reference-id
                // migration.
                if (restrictions.Count > 0)
                {
                    using (RestrictionsDialog restrictionsDialog = new RestrictionsDialog(restrictions))
                    {
                        restrictionsDialog.ItemsDisplay = true;

                        string infoMessage = Resource.cannotMoveFiles;

                        restrictionsDialog.SetMessagesExplicit(Resource.moveFilesTitle, infoMessage, string.Empty, string.Empty);

                        restrictionsDialog.ShowDialog();
                    }
                    threadData.ReturnCode = false;
                    threadData.ParentFilesNeedingUpdateReferences = filesNeedingUpdateReferences;
                    return;
                }
                // Answering No removes the affected files from m_selectedFiles and moves the rest.
                // Cancel aborts with ReturnCode false. Yes keeps all the files. The single-file
                // message reads the first entry of duplicateFileNames.
                if (filesToUpdateReferences.Count > 0)
                {

                    string title = Resource.moveFileWarningTitle;
                    string infoMessage = string.Format(Resource.renameFileWarningInfo, duplicateFileNames[0].Restriction);
                    string infoMessagePlural = string.Format(Resource.renameFileWarningInfoPlural, filesToUpdateReferences.Count, m_selectedFiles.Count);
                    string questionMessage = Resource.renameFileWarningQuestion;
                    string listingMessage = Resource.renameFileWarningListing;

                    RestrictionsDialog restrictionsDialog = RestrictionUtil.BuildRestrictionsForm(duplicateFileNames, title, infoMessage, infoMessagePlural, questionMessage, listingMessage);
                    restrictionsDialog.Buttons = RestrictionsDialog.ButtonConfiguration.YesNoCancel;
                    restrictionsDialog.Type = RestrictionsDialog.DialogType.DoWhat;
                    DialogResult dialogResult = restrictionsDialog.ShowDialog();
                    if (dialogResult == DialogResult.No)
                    {
                        foreach (File file in filesToUpdateReferences)
                        {
                            m_selectedFiles.Remove(file);
                        }
                    }
                    else if (dialogResult == DialogResult.Cancel)
                    {
                        threadData.ReturnCode = false;
                        return;
                    }
                }

                // Builds parentToDeps (each selected file mapped to its operation nodes) and the
                // per-handler design data, and adds any restrictions found. result is false when
                // the server could not supply dependencies or when any restriction was recorded.
                bool result = CheckForReferenceUpdates(tempDir.FullName, ref restrictions, out extHandlerToDesignData, out parentToDeps, threadData);

                // Computed before any restriction is shown. These are the selected files that
                // appear in no dependency list, and they are moved later without reference
                // updates.
                IList filesWithoutReferences = FilesWithoutReferences(parentToDeps);

                // The dependency checks can report the same file for the same reason more than
                // once, so duplicate pairs are removed before the list is shown.
                if (restrictions.Count > 0)
                {
                    restrictions = RemoveDuplicatedRestriction(restrictions);
                    RestrictionsDialog restrictionsDialog = new RestrictionsDialog(restrictions);
                    restrictionsDialog.ItemsDisplay = true;

                    string infoMessage = Resource.cannotMoveFiles;

                    restrictionsDialog.SetMessagesExplicit(Resource.moveFilesTitle, infoMessage, string.Empty, string.Empty);

                    restrictionsDialog.ShowDialog();
                    threadData.ReturnCode = false;
                }
                else if (result)
                {
                    // Merges the per-handler node lists into one node per file, which every later
                    // step works on.
                    List<PluginOperationNode> dependenciesList = GetCompleteFileList(extHandlerToDesignData);

                    SetOperationStates(dependenciesList, parentToDeps, tempDir.FullName);

                    // True when some parent's references must be rewritten by an extension. When
                    // false, the Move nodes are moved on the server and nothing is checked out or
                    // checked in.
                    result = CheckConeOfAllFiles(parentToDeps);

                    if (!result)
                    {
                        threadData.ReturnCode = MoveFiles(dependenciesList);
                    }
                    else
                    {
                        // The provider service may have no provider. In that case only the
                        // built-in checks below apply.
                        IMoveProvider provider = CommonApp.Instance.Services.Get<IMoveProviderService>().Provider;
                        if (provider != null)
                        {
                            provider.CheckApplicationRestrictions(parentToDeps, ref restrictions);
                        }

                        // The four checks below each add to the same restrictions list and all of
                        // them run. A single entry from any of them aborts the move before
                        // anything is downloaded or changed.
                        GetUnableToUpdateRestrictions(parentToDeps, ref restrictions);

                        GetCloakedDependencyRestrictions(dependenciesList, ref restrictions);

                        GetDuplicateNameRestrictions(dependenciesList, ref restrictions);

                        CanCheckoutFiles(parentToDeps, ref restrictions);

                        if (restrictions.Count > 0)
                        {
                            using (RestrictionsDialog restrictionsDialog = new RestrictionsDialog(restrictions))
                            {
                                restrictionsDialog.ItemsDisplay = true;

                                restrictionsDialog.SetMessagesExplicit(Resource.moveFilesTitle, Resource.cannotUpdateReferences, string.Empty, string.Empty);

                                restrictionsDialog.ShowDialog();
                            }
                            threadData.ReturnCode = false;
                            return;
                        }

                        //put on client node
                        threadData.ProgressBarReporter.ReportProgress(0, threadData.ProgressBarReporter.Text1);
                        // Downloads every node in the list into the temporary folder. A true
                        // result means the user cancelled, and then the server move and the local
                        // copy are skipped.
                        bool downloadCancelled = CopyUtils.DownloadFiles(dependenciesList, threadData.ProgressBarReporter);

                        // Update the server - move the files
                        bool moveSucess = true;
                        if (!downloadCancelled)
                        {
                            // The server move comes first. The downloaded copies are then put at
                            // their new local paths so the extensions see the files where the
                            // vault now has them.
                            if (MoveFiles(dependenciesList))
                            {

                                //first move the files on client node
                                try
                                {
                                    CopyMovedFiles(dependenciesList, tempDir.FullName);
                                    // Passing false copies each parent's move state and path onto
                                    // the merged nodes, because SetOperationStates can leave them
                                    // out of step.
                                    ReBuildParentToDepNodes(dependenciesList, parentToDeps, false);
                                }
                                catch (Exception ex)
                                {
                                    // When the local copy fails after the server move, the
                                    // checkouts are undone and the files are moved back on the
                                    // server before the worker stops.
                                    ShowErrorForException(ex);
                                    UndoCheckoutFiles(dependenciesList);
                                    MoveFilesBack(dependenciesList);
                                    threadData.ReturnCode = false;
                                    return;
                                }
                            }
                            else
                            {
                                moveSucess = false;
                            }
                        }

                        if (moveSucess)
                        {
                            //now check out all the parent files
                            try
                            {
                                // Checks out the parents whose references must change. The rebuild
                                // with true then copies their CheckedOutByOperation flags onto the
                                // merged nodes, so UndoCheckoutFiles can find exactly the files
                                // this run checked out.
                                CheckoutFiles(parentToDeps);
                                ReBuildParentToDepNodes(dependenciesList, parentToDeps, true);
                            }
                            catch (Exception ex)
                            {
                                ShowErrorForException(ex);
                                UndoCheckoutFiles(dependenciesList);
                                MoveFilesBack(dependenciesList);
                                threadData.ReturnCode = false;
                                return;
                            }


                            // Do the move and update with the associated extension plugin.
                            Dictionary<PluginOperationNode, PluginOperationNode> projectNodeMap = new Dictionary<PluginOperationNode, PluginOperationNode>();

                            // Each extension handler fixes references in its own group of files,
                            // using the first node of that group as the parent. A restriction,
                            // cancel or exception in one group stops the remaining groups.
                            foreach (KeyValuePair<MoveContext, MoveDesignData> pair in extHandlerToDesignData)
                            {
                                MoveContext extHandler = pair.Key;
                                MoveDesignData moveDesignData = pair.Value;

                                try
                                {
                                    PluginOperationNode projectNodeUsed = null;
                                    DoMoveWithUpdate(moveDesignData, moveDesignData.DependenciesList[0], tempDir.FullName, extHandler, restrictions, threadData.ProgressBarReporter, out projectNodeUsed);

                                    // For a node that appears in several groups, only the first
                                    // group's project node is kept. CheckInFiles uses it to name
                                    // the file that was actually changed.
                                    foreach (PluginOperationNode node in moveDesignData.DependenciesList)
                                    {
                                        if (!projectNodeMap.ContainsKey(node))
                                        {
                                            projectNodeMap[node] = projectNodeUsed;
                                        }
                                    }

                                    // On cancel, the checkouts are undone but the files are not
                                    // moved back here, so the files stay in the target on the
                                    // server.
                                    if (threadData.ProgressBarReporter.CancellationPending)
                                    {
                                        UndoCheckoutFiles(dependenciesList);
                                        threadData.ReturnCode = false;
                                        break;
                                    }

                                    if (restrictions.Count > 0)
                                    {
                                        using (RestrictionsDialog restrictionsDialog = new RestrictionsDialog(restrictions))
                                        {
                                            restrictionsDialog.ItemsDisplay = true;

                                            restrictionsDialog.SetMessagesExplicit(Resource.moveFilesTitle, Resource.cannotUpdateReferences, string.Empty, string.Empty);

                                            restrictionsDialog.ShowDialog();
                                        }
                                        threadData.ReturnCode = false;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ShowErrorForException(ex);
                                    threadData.ReturnCode = false;
                                    break;
                                }
                            }

                            // Checkin all the dependencies put the check in comments
                            if (threadData.ReturnCode)
                            {
                                try
                                {
                                    // Checks in every merged node with a move comment. After that,
                                    // only the non-Move nodes, which are the parents whose
                                    // references were rewritten, are added to UpdatedFiles and
                                    // become change-list updates.
                                    CheckInFiles(dependenciesList, projectNodeMap);

                                    //On success store the files that needs to be updated in the transient change list
                                    this.m_changeListAdditionsHashtable.Clear();
                                    foreach (PluginOperationNode node in dependenciesList)
                                    {
                                        if (node.OperationType != PluginOperationNode.FileOperationType.Move)
                                        {
                                            threadData.UpdatedFiles.Add(node.FileVersion.File);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ShowErrorForException(ex);
                                    // Move the file back
                                    UndoCheckoutFiles(dependenciesList);
                                    MoveFilesBack(dependenciesList);
                                    threadData.ReturnCode = false;
                                }

                                // A cancel noticed after check-in undoes any checkouts that are
                                // still open and reports failure.
                                if (threadData.ProgressBarReporter.CancellationPending)
                                {
                                    UndoCheckoutFiles(dependenciesList);
                                    threadData.ReturnCode = false;
                                }
                            }
                            else
                            {
                                // Restoe the client to its initial state 
                                UndoCheckoutFiles(dependenciesList);
                                // When any reference fix failed, both the checkouts and the server
                                // move are reversed.
                                MoveFilesBack(dependenciesList);
                            }
                        }
                    }

                    // Runs after whichever branch above completed and overwrites ReturnCode with
                    // its own result. Example: a reference update fails, but the files that had no
                    // references move correctly, so ReturnCode ends up true.
                    if (filesWithoutReferences.Count > 0)
                    {
                        threadData.ReturnCode = MoveFilesNoUpdate(filesWithoutReferences);
                    }
                }
            }
            catch (MultiSyncException)
            {
                // The multi-site sync failure ends the move with ReturnCode false and no error
                // dialog from this handler.
                threadData.ReturnCode = false;
            }
            catch (Exception ex)
            {
                ShowErrorForException(ex);
                threadData.ReturnCode = false;
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns, so the
                // downloaded copies are always removed.
                RequestWrapper.DeleteLocalDirectoryRequestWrapper(tempDir);
            }
        }

        /// <summary>
        /// Gets the source, target folders AND the File collection - there can be only one Source and one target folder. 
        /// This method builds the File collection to contain all the files that would be processed by the move operation.
        /// </summary>
        /// <param name="context"></param>
        private void GetFiles(ExplorerCommandContext context)
        {
            // When no target is preset, the user picks one from the vault root. Cancelling resets
            // all state, so OnExecute then finds no files and stops.
            if (m_targetFolder == null)
            {
                using (SelectFolderDialog targetFolder = new SelectFolderDialog(RequestWrapper.GetRootFolderRequestWrapper()))
                {
                    if (targetFolder.ShowDialog() == DialogResult.OK)
                    {
                        m_targetFolder = RequestWrapper.GetFolderByPathRequestWrapper(targetFolder.SelectedFolderPath);
                    }
                    else
                    {
                        RefreshForMoveToFolder();
                        return;
                    }
                }
            }

            // The source is the first navigation-pane object when it is a folder. OnUpdate enables
            // the command only when that object is a DocFolder.
            if (m_sourceFolder == null)
            {
                // source folder is the folder we are moving FROM.
                DocFolder sourceFolder = context.NavSelectionSet.Objects[0] as DocFolder;
                if (sourceFolder != null)
                {
                    m_sourceFolder = sourceFolder.Folder;
                }
            }

            // Filled only when OnExecute left the list null. Only FileExplorerObject entries of
            // the view selection are taken, so any folders in that selection are ignored.
            if (m_selectedFiles == null)
            {
                // get all the files in the list pane which are selected
                // handle this differently depending on if we are coming off of the list pane or a 
                // command from the navigation window.
                m_selectedFiles = new List<File>();

                // user could've clicked on a folder in the navigation pane, and both view selection set and selection set could be null
                ExplorerSelectionSet selected = ExplorerApp.Application.ExplorerForm.ViewControl != null ? context.ViewSelectionSet : null;
                if (selected != null)
                {

                    foreach (object obj in selected.Objects)
                    {
                        if (obj is FileExplorerObject)
                        {
                            m_selectedFiles.Add((((FileExplorerObject)obj).File));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns m_moveProgressDlg before showing the dialog, because MoveFiles,
        /// MoveFilesNoUpdate, CheckInFiles and ShowErrorForException all use that field while the
        /// worker runs. threadData is read only after ShowDialog returns.
        /// </summary>
        private bool DoMoveFiles()
        {
            MoveThreadData threadData = new MoveThreadData();
            threadData.ReturnCode = false;
            threadData.UpdatedFiles = m_updateList;
            using (CommonProgressDlg moveProgressDlgTemp = new CommonProgressDlg())
            {
                m_moveProgressDlg = moveProgressDlgTemp;
                threadData.ProgressBarReporter = moveProgressDlgTemp;
                // The title starts at zero progress, showing the total file count.
                moveProgressDlgTemp.Text = string.Format(string.Format(Resource.uploadProgressBarTitle, 0, 0, m_selectedFiles.Count));
                moveProgressDlgTemp.DoWork += new DoWorkEventHandler(this.m_moveProgressBar_DoWork);
                moveProgressDlgTemp.Argument = threadData;
                moveProgressDlgTemp.ShowDialog();
            }
            // The field is cleared once the dialog is disposed, so the helpers that use it only
            // work inside a run of DoMoveFiles.
            m_moveProgressDlg = null;

            // Requests reference-id migration for the parents recorded by the worker. This list is
            // null on every path other than the first restriction exit.
            MigrateRefIdsManager.RequestMigrateRefIds(threadData.ParentFilesNeedingUpdateReferences);

            return threadData.ReturnCode;
        }

        /// <summary>
        /// Groups the parents in parentToDeps by extension handler. For each parent that has
        /// operation nodes, it asks the handler whether it can update the parent's first node, and
        /// adds one restriction for each parent that cannot be updated. It returns false if any
        /// parent was refused.
        /// </summary>
        private bool GetUnableToUpdateRestrictions(Dictionary<File, List<PluginOperationNode>> parentToDeps, ref ArrayList restrictions)
        {
            bool canMove = true;

            Dictionary<MoveContext, List<File>> extHandlers = OrderFilesByExtensionHandler(parentToDeps.Keys);

            foreach (KeyValuePair<MoveContext, List<File>> pair in extHandlers)
            {
                MoveContext extHandler = pair.Key;
                List<File> files = pair.Value;

                foreach (File parent in files)
                {
                    // The key always exists, because the files were grouped from this dictionary's
                    // own keys.
                    List<PluginOperationNode> ops = parentToDeps[parent];
                    if (ops != null && ops.Count > 0)
                    {
                        PluginOperationNode parentOp = ops[0];
                        if (!RequestWrapper.CanUpdateReferencesRequestWrapper(extHandler, parentOp))
                        {
                            string errorMessage = string.Format(Resource.defaultMoveWithParent, parent.Name);
                            restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(parent.Name, errorMessage));
                            canMove = false;
                        }
                    }
                }
            }
            return canMove;
        }

        /// <summary>
        /// Returns true when at least one parent needs an extension to rewrite references. The
        /// first loop lets each handler evaluate its parents, so the UpdateChildReferences flags
        /// are set before the second loop reads them.
        /// </summary>
        private bool CheckConeOfAllFiles(Dictionary<File, List<PluginOperationNode>> parentToDeps)
        {
            string sourceFolderPath = m_sourceFolder.FullName;
            bool applicationRequired = false;

            Dictionary<MoveContext, List<File>> handlerToFiles = OrderFilesByExtensionHandler(parentToDeps);

            // make sure validate actually runs before checking output so the exension can process the selected file
            foreach (KeyValuePair<MoveContext, List<File>> pair in handlerToFiles)
            {
                MoveContext extHandler = pair.Key;
                List<File> files = pair.Value;

                foreach (File parent in files)
                {
                    List<PluginOperationNode> dependencies = parentToDeps[parent];
                    RequestWrapper.EvaluateIfChildRefencesNeedUpdatingRequestWrapper(extHandler, dependencies);
                }
            }

            foreach (KeyValuePair<File, List<PluginOperationNode>> pair in parentToDeps)
            {
                List<PluginOperationNode> opList = pair.Value;
                if (opList.Count > 0)
                {
                    PluginOperationNode parentOp = opList[0];
                    // only check children
                    if (parentOp.UpdateChildReferences)
                    {
                        // A moving parent needs an extension when any child that is not a
                        // visualization and was not added manually still needs its reference
                        // updated. It also needs one when any parent of that file is not moving,
                        // since that parent's reference to the moved file must change.
                        if (parentOp.OperationType == PluginOperationNode.FileOperationType.Move)
                        {
                            MoveContext extHandler = RequestWrapper.CreateMoveContextRequestWrapper(parentOp.FileVersion.Name);
                            foreach (PluginVersionDependency dependency in parentOp.ChildDependencies)
                            {
                                if ((dependency.OperationNode.FileVersion.FileClass != FileClassification.DesignVisualization) &&
                                    !dependency.ManualAdd &&
                                    RequestWrapper.DoesChildReferenceNeedToBeUpdatedRequestWrapper(extHandler, parentOp, dependency.OperationNode))
                                {
                                    applicationRequired = true;
                                    break;
                                }
                            }

                            //check for a parent that is not being moved.
                            if (!applicationRequired)
                            {
                                foreach (PluginOperationNode parentDep in parentOp.ParentDependencies)
                                {
                                    if (parentDep.OperationType != PluginOperationNode.FileOperationType.Move)
                                    {
                                        applicationRequired = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (parentOp.OperationType != PluginOperationNode.FileOperationType.NoChange)
                        {
                            foreach (PluginVersionDependency dependency in parentOp.ChildDependencies)
                            {
                                if (!dependency.ManualAdd)
                                {
                                    applicationRequired = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return applicationRequired;
        }

        /// <summary>
        /// Posts the change-list entries gathered during the run. Updates are posted only for files
        /// that are not also recorded as added or removed, so one file does not get two entries.
        /// The navigation pane is refreshed only when DoMove navigated or a folder was moved.
        /// </summary>
        private void PopulateChangeList(ExplorerCommandContext context)
        {
            foreach (File file in this.m_updateList)
            {
                if (!this.m_changeListAdditionsHashtable.ContainsKey(file) && !this.m_changeListRemovalsHashtable.ContainsKey(file))
                {
                    context.ChangeList.OnUpdate(new FileExplorerObject(file), true);
                }
            }

            foreach (File file in this.m_changeListAdditionsHashtable.Keys)
            {
                context.ChangeList.OnAddition(new FileExplorerObject(file), new DocFolder(this.m_changeListAdditionsHashtable[file]));
            }

            foreach (File file in this.m_changeListRemovalsHashtable.Keys)
            {
                context.ChangeList.OnRemoval(new FileExplorerObject(file), new DocFolder(this.m_changeListRemovalsHashtable[file]));
            }

            if (m_refreshNavigation)
            {
                ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
            }
        }

        /// <summary>
        /// Groups files by the MoveContext created from each file name. Files share a group only
        /// when their MoveContext objects compare equal as dictionary keys. The callers pass
        /// parentToDeps.Keys or m_selectedFiles, which both select this overload.
        /// </summary>
        private Dictionary<MoveContext, List<File>> OrderFilesByExtensionHandler(ICollection files)
        {
            Dictionary<MoveContext, List<File>> extHandlerToFile = new Dictionary<MoveContext, List<File>>();

            foreach (File file in files)
            {
                MoveContext extHandler = RequestWrapper.CreateMoveContextRequestWrapper(file.Name);
                if (extHandlerToFile.ContainsKey(extHandler))
                {
                    List<File> fileList = extHandlerToFile[extHandler];
                    fileList.Add(file);
                }
                else
                {
                    List<File> fileList = new List<File>();
                    fileList.Add(file);
                    extHandlerToFile[extHandler] = fileList;
                }
            }
            return extHandlerToFile;
        }

        /// <summary>
        /// Groups the parent files of a dependency map by handler in the same way as the other
        /// overload. It reads the first node of each list, so every value list must hold at least
        /// one node. Passing a Dictionary selects this overload.
        /// </summary>
        private Dictionary<MoveContext, List<File>> OrderFilesByExtensionHandler(Dictionary<File, List<PluginOperationNode>> parentToDeps)
        {
            Dictionary<MoveContext, List<File>> extHandlerToFile = new Dictionary<MoveContext, List<File>>();

            foreach (KeyValuePair<File, List<PluginOperationNode>> kvp in parentToDeps)
            {
                File parent = kvp.Key;
                PluginOperationNode parentOp = kvp.Value[0];
                List<string> handledLinkTypes = new List<string>();

                foreach (PluginVersionDependency vDep in parentOp.ChildDependencies)
                {
                    //Try to avoid a redundant extension load here.  Use one call to look at all files linked to this dependency type.                     
                    if ((m_selectedFiles.Contains(vDep.OperationNode.FileVersion.File)) && (!StringUtils.IsNullOrEmpty(vDep.LinkType) && (!handledLinkTypes.Contains(vDep.LinkType.ToLower()))))
                    {
                        handledLinkTypes.Add(vDep.LinkType.ToLower());
                    }
                }

                MoveContext extHandler = RequestWrapper.CreateMoveContextRequestWrapper(parent.Name);
                if (extHandlerToFile.ContainsKey(extHandler))
                {
                    List<File> fileList = extHandlerToFile[extHandler];
                    fileList.Add(parent);
                }
                else
                {
                    List<File> fileList = new List<File>();
                    fileList.Add(parent);
                    extHandlerToFile[extHandler] = fileList;
                }
            }
            return extHandlerToFile;
        }

        /// <summary>
        /// Fetches the move dependency graph into parentToDeps, sets the new virtual paths of the
        /// selected files, flags visualization files that are checked out or cloaked, runs the
        /// pre-move checks, and then creates one MoveDesignData for each handler. It returns false
        /// when the server call fails or when any restriction is present after the pre-move checks.
        /// </summary>
        private bool CheckForReferenceUpdates(string localRootDir, ref ArrayList restrictions, out Dictionary<MoveContext, MoveDesignData> extHandlerToDesignData, out Dictionary<File, List<PluginOperationNode>> parentToDeps, MoveThreadData data)
        {
            extHandlerToDesignData = new Dictionary<MoveContext, MoveDesignData>();

            // Gather a list of backward references to update that will be passed to the extension for update
            bool useRevisions = ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");
            var resultData = RequestWrapper.GetMoveDependenciesRequestWrapper(m_selectedFiles, localRootDir, m_sourceFolder, useRevisions);
            bool resultOpOde = resultData.result;
            parentToDeps = resultData.opNodeDict;
            // The grouping is computed before the loop below, but it is used only after the
            // pre-move checks pass.
            Dictionary<MoveContext, List<File>> extHandlers = OrderFilesByExtensionHandler(parentToDeps);

            foreach (List<PluginOperationNode> ops in parentToDeps.Values)
            {
                foreach (PluginOperationNode node in ops)
                {
                    if (m_selectedFiles.Contains(node.FileVersion.File))
                    {
                        // Example: a selected file "part1.dat" with target "$/Projects/New" gets
                        // "$/Projects/New/part1.dat". Path.AltDirectorySeparatorChar is '/'.
                        node.NewVirtualPath = m_targetFolder.FullName + Path.AltDirectorySeparatorChar + Path.GetFileName(node.FileVersion.Name);
                    }

                    // A checked-out or cloaked visualization file is refused. The break ends the
                    // scan of this node list at the first visualization node, whatever its state.
                    if (node.FileVersion.FileClass == FileClassification.DesignVisualization)
                    {
                        if (node.FileVersion.File.IsCheckedOutOrCloaked)
                        {
                            restrictions.Add(
                                new RestrictionsDialog.RestrictionReasonPair(Path.GetFileName(node.FileVersion.Name), Resource.moveCheckedOutFileMessage));
                        }
                        break;
                    }
                }
            }

            if (resultOpOde == false)
            {
                return false;
            }

            bool result = true;

            if (result)
            {
                // CheckPreMoveRestrictions judges the whole restrictions list, so a visualization
                // restriction added above also makes this return false.
                result = CheckPreMoveRestrictions(localRootDir, parentToDeps, ref restrictions);
            }

            if (result)
            {
                //sort the parent files by extension handler so all files for a particular extension are procesed
                //together.
                foreach (KeyValuePair<MoveContext, List<File>> pair in extHandlers)
                {

                    MoveContext extHandler = pair.Key;
                    List<File> files = pair.Value;

                    MoveDesignData moveDesignData = new MoveDesignData();
                    extHandlerToDesignData[extHandler] = moveDesignData;

                    moveDesignData.GenerateDependenciesList(extHandler, files, parentToDeps, m_targetFolder, restrictions);

                    // Only handlers that can update references load their required files. The
                    // handler's extra files (manual adds and preview files) get the temporary
                    // folder as their local root when they have none, are downloaded, and are then
                    // checked by GetRestrictions.
                    if (RequestWrapper.CanUpdateReferencesRequestWrapper(extHandler, null))
                    {

                        // get any manual adds and preview use files from the restricion list
                        List<PluginOperationNode> manualAddList = RequestWrapper.GetRestrictionsListRequiredFilesRequestWrapper(extHandler, files);

                        //download these if necessary
                        if (manualAddList != null && manualAddList.Count > 0)
                        {
                            foreach (PluginOperationNode node in manualAddList)
                            {
                                if (StringUtils.IsNullOrEmpty(node.LocalRootDir))
                                {
                                    RequestWrapper.SetLocalRootDirRequestWrapper(node, localRootDir);
                                }
                            }
                            data.ProgressBarReporter.ReportProgress(0, data.ProgressBarReporter.Text1);
                            bool downloadCancelled = CopyUtils.DownloadFiles(manualAddList, data.ProgressBarReporter);
                        }

                        moveDesignData.GetRestrictions(restrictions, m_targetFolder, extHandler, files);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the selected files that appear in no node list of parentToDeps. Example: three
        /// files are selected and two have nodes, so the third is returned. Enumerable.Except also
        /// drops any repeats from the result.
        /// </summary>
        private IList FilesWithoutReferences(Dictionary<File, List<PluginOperationNode>> parentToDeps)
        {
            List<PluginOperationNode> filesWithReferences = parentToDeps.SelectMany(pair => pair.Value).ToList();
            List<File> files = filesWithReferences.ConvertAll(dep => dep.FileVersion.File);
            return m_selectedFiles.Except(files).ToList();
        }

        /// <summary>
        /// Moves each file from the source to the target, then moves its visualization attachment
        /// when the attachment still sits in the source folder and was not selected itself. It
        /// posts the move to the file's handler and records the change-list removal and addition.
        /// Cancel stops the loop and still returns true. An exception shows an error and returns
        /// false, and the files moved before it stay moved.
        /// </summary>
        private bool MoveFilesNoUpdate(IList filesList)
        {
            int fileIndex = 0;
            int totalIndex = 0;
            int count = filesList.Count;

            m_moveProgressDlg.ReportProgress(0, m_moveProgressDlg.Text, m_moveProgressDlg.Text1, String.Format(Resource.progressBarTotalFileNumberLabel, count), Resource.moveProgressBarLabel3);

            foreach (File file in filesList)
            {
                if (m_moveProgressDlg.CancellationPending)
                {
                    break;
                }

                try
                {
                    //move the file locally and on the server
                    RequestWrapper.MoveFileRequestWrapper(file, m_sourceFolder, m_targetFolder);

                    // send a revision for this undoable action
                    List<File> sendRevisions = new List<File>(1);
                    sendRevisions.Add(file);
                    // One file is sent, so the first entry is that file's attachment. It is null
                    // when the file has none.
                    List<FileVersion> fileVersions = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(sendRevisions);
                    FileVersion thumbnailVersion = fileVersions[0];
                    //if the source folder of the design viz attachment matches the source folder of the move operation
                    if (thumbnailVersion != null && !m_selectedFiles.Contains(thumbnailVersion.File))
                    {
                        Folder[] parentFolders = thumbnailVersion.File.ParentFolders(ConnectionManager.Instance.Connection);
                        foreach (Folder fld in parentFolders)
                        {
                            if (fld.Id == m_sourceFolder.Id)
                            {
                                RequestWrapper.MoveFileRequestWrapper(thumbnailVersion.File, m_sourceFolder, m_targetFolder);
                                break;
                            }
                        }
                    }
                    MoveContext extHandler = RequestWrapper.CreateMoveContextRequestWrapper(file.Name);
                    try
                    {
                        // A server error from the post-move notification is ignored, so the move
                        // still counts as done.
                        RequestWrapper.PostVaultMoveRequestWrapper(extHandler, file.FileVersion, m_sourceFolder, m_targetFolder);
                    }
                    catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException)
                    {
                    }

                    // register a transient change list addition with the target folder and removal
                    // for the source folder
                    this.m_changeListRemovalsHashtable.Add(file, m_sourceFolder);
                    // The addition is recorded with the file fetched again by master id, so the
                    // change list shows the file as it is after the move.
                    File updateFile = DocServices.Instance.GetFileByMasterId(ConnectionManager.Instance.Connection, file.MasterId);
                    this.m_changeListAdditionsHashtable.Add(updateFile, m_targetFolder);

                    fileIndex++;
                    totalIndex++;
                    int percentComplete = 100;
                    if (count > 0)
                    {
                        // Integer percent of files done. Example: with three files, the values are
                        // 33, 66 and 100.
                        percentComplete = (totalIndex * 100 / count);
                    }
                    string title = string.Format(Resource.moveProgressBarTitle, percentComplete, fileIndex, count);
                    string text = Resource.moveProgressBarLabel;
                    string folderPath = m_targetFolder.FullName + Path.AltDirectorySeparatorChar + file.Name;

                    text = string.Format(text, folderPath);
                    text = RequestWrapper.FormatUserReadablePath(text, Path.AltDirectorySeparatorChar);
                    m_moveProgressDlg.ReportProgress(percentComplete, title, text, m_moveProgressDlg.Text2, m_moveProgressDlg.Text3);

                }
                catch (Exception e)
                {
                    ShowErrorForException(e);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Show an error even when doing work on thread other than UI thread.
        /// </summary>
        private void ShowErrorForException(Exception e)
        {
            // The worker thread cannot show dialogs on the progress form directly. The call is
            // sent to the UI thread with Invoke, which waits for it, and runs again there, where
            // InvokeRequired is false.
            if (m_moveProgressDlg.InvokeRequired)
            {
                m_moveProgressDlg.Invoke(new MethodInvoker(() => ShowErrorForException(e)));
            }
            else
            {
                Library.ShowError(e, Resource.moveFilesTitle);
            }
        }

        /// <summary>
        /// UpdateFileList contains all affected files, we need update client node for only the ones we moved. Therefore, files with NoChange write only are not copied to fileList.
        /// </summary>
        private bool MoveFiles(List<PluginOperationNode> opNodes)
        {
            // Moves only the nodes marked Move. Each one leaves its current folder (taken from
            // VirtualPath) for the folder named by NewVirtualPath. Nodes whose current folder no
            // longer exists are skipped. When the new folder does not exist, the node's whole
            // current folder is moved under the target instead, unless it is already the target.
            // Any other error shows a dialog and returns false. MoveFilesBack reuses this with the
            // folders swapped.
            int fileIndex = 0;
            int totalIndex = 0;
            int count = opNodes.Count;

            m_moveProgressDlg.ReportProgress(0, m_moveProgressDlg.Text, m_moveProgressDlg.Text1, String.Format(Resource.progressBarTotalFileNumberLabel, count), Resource.moveProgressBarLabel3);

            foreach (PluginOperationNode node in opNodes)
            {
                if (node.OperationType == PluginOperationNode.FileOperationType.Move)
                {
                    File file = node.FileVersion.File;
                    try
                    {
                        Folder folder = null;
                        try
                        {
                            folder = RequestWrapper.GetFolderByPathRequestWrapper(node.VirtualPath.FolderPathWithoutEndDelimeter());
                        }
                        catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException e)
                        {
                            if (e.ErrorCode == FolderPathNotFoundErrorCode)
                            {
                                // Skipped files add nothing to the progress counters or the
                                // change-list maps.
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }

                        Folder movePath = null;
                        try
                        {
                            movePath = RequestWrapper.GetFolderByPathRequestWrapper(node.NewVirtualPath);
                        }
                        catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException e)
                        {
                            if (e.ErrorCode == FolderPathNotFoundErrorCode)
                            {
                                if ((folder != null) && (folder != null) && folder.Id == m_targetFolder.Id)
                                {
                                    continue;
                                }
                                // A missing destination folder, such as the per-member folder that
                                // SetOperationStates names for configuration factory files, is
                                // created by moving the node's whole current folder into the
                                // target. That marks the navigation pane for refresh.
                                RequestWrapper.MoveFolderRequestWrapper(folder, m_targetFolder);
                                this.m_refreshNavigation = true;
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }

                        //move the file locally and on the server
                        RequestWrapper.MoveFileRequestWrapper(file, folder, movePath);

                        // send a revision for this undoable action
                        List<File> sendRevisions = new List<File>(1);
                        sendRevisions.Add(file);
                        List<FileVersion> fileVersions = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(sendRevisions);
                        FileVersion thumbnailVersion = fileVersions[0];
                        //if the source folder of the design viz attachment matches the source folder of the move operation
                        if (thumbnailVersion != null && !m_selectedFiles.Contains(thumbnailVersion.File))
                        {
                            Folder[] parentFolders = thumbnailVersion.File.ParentFolders(ConnectionManager.Instance.Connection);
                            foreach (Folder fld in parentFolders)
                            {
                                if (fld.Id == m_sourceFolder.Id)
                                {
                                    // The attachment is moved from m_sourceFolder to
                                    // m_targetFolder, which may differ from the folders the file
                                    // itself moved between.
                                    RequestWrapper.MoveFileRequestWrapper(thumbnailVersion.File, m_sourceFolder, m_targetFolder);
                                    break;
                                }
                            }
                        }

                        // register a transient change list addition with the target folder and removal
                        // for the source folder

                        this.m_changeListRemovalsHashtable.Add(file, m_sourceFolder);
                        // Unlike MoveFilesNoUpdate, this method also records change-list entries
                        // for an attachment it moved along with the file.
                        if (thumbnailVersion != null && !m_selectedFiles.Contains(thumbnailVersion.File))
                        {
                            this.m_changeListRemovalsHashtable.Add(thumbnailVersion.File, m_sourceFolder);
                        }

                        File updateFile = DocServices.Instance.GetFileByMasterId(ConnectionManager.Instance.Connection, file.MasterId);
                        this.m_changeListAdditionsHashtable.Add(updateFile, m_targetFolder);

                        if (thumbnailVersion != null && !m_selectedFiles.Contains(thumbnailVersion.File))
                        {
                            updateFile = DocServices.Instance.GetFileByMasterId(ConnectionManager.Instance.Connection, thumbnailVersion.File.MasterId);
                            this.m_changeListAdditionsHashtable.Add(updateFile, m_targetFolder);
                        }

                        fileIndex++;
                        totalIndex++;
                        int percentComplete = 100;
                        if (count > 0)
                        {
                            // Non-Move nodes raise only fileIndex. Example: for nodes [Update,
                            // Move, Move], after the first Move fileIndex is 2 and totalIndex is
                            // 1, so the title shows 33 percent at file 2 of 3.
                            percentComplete = (totalIndex * 100 / count);
                        }
                        string title = string.Format(Resource.moveProgressBarTitle, percentComplete, fileIndex, count);
                        string text = Resource.moveProgressBarLabel;
                        string folderPath = m_targetFolder.FullName + Path.AltDirectorySeparatorChar + file.Name;

                        text = string.Format(text, folderPath);
                        text = RequestWrapper.FormatUserReadablePath(text, Path.AltDirectorySeparatorChar);
                        m_moveProgressDlg.ReportProgress(percentComplete, title, text, m_moveProgressDlg.Text2, m_moveProgressDlg.Text3);
                    }
                    catch (Exception e)
                    {
                        ShowErrorForException(e);
                        return false;
                    }
                }
                else
                {
                    fileIndex++;
                }
            }

            return true;
        }

        private void DoMoveWithUpdate(MoveDesignData moveDesignData, PluginOperationNode parentNode, string localRootDir, MoveContext moveInterface, ArrayList restrictions, ICommonProgressReporter progressBar, out PluginOperationNode projectNodeUsed)
        {
            // MoveDesignData rewrites the references for this handler. It can add restrictions and
            // reports through projectNodeUsed which node it actually changed.
            moveDesignData.FixReferences(parentNode, restrictions, progressBar, moveInterface, out projectNodeUsed);
        }

        /// <summary>
        /// Swaps the target prefix in each moved node's path back to the source prefix, swaps
        /// m_sourceFolder with m_targetFolder, and runs MoveFiles, so the same loop moves
        /// everything back. Both change-list maps are empty afterwards, so a rollback posts
        /// nothing. The folder fields stay swapped when this method returns.
        /// </summary>
        private void MoveFilesBack(List<PluginOperationNode> filesList)
        {
            foreach (PluginOperationNode node in filesList)
            {
                if (node.OperationType == PluginOperationNode.FileOperationType.Move)
                {
                    node.NewVirtualPath = (node.VirtualPath.ChangePath(m_targetFolder.FullName, m_sourceFolder.FullName)).ToString();
                }
            }

            // since we are moving back to original place
            // Reverse the target and source folders
            Folder tempFolder = this.m_sourceFolder;
            m_sourceFolder = m_targetFolder;
            m_targetFolder = tempFolder;
            this.m_changeListAdditionsHashtable.Clear();
            this.m_changeListRemovalsHashtable.Clear();
            MoveFiles(filesList);
            this.m_changeListAdditionsHashtable.Clear();
            this.m_changeListRemovalsHashtable.Clear();
        }

        /// <summary>
        /// Builds a comment for each node and checks in all the nodes. When a handler changed a
        /// different node for this one, that node's new path is appended in parentheses to the
        /// comment. Without a new path, OrigVirtualPath and OriginalFileName are joined with no
        /// separator added. The break-link choice comes from the cache entry for the Move command.
        /// </summary>
        private void CheckInFiles(List<PluginOperationNode> filesList, Dictionary<PluginOperationNode, PluginOperationNode> projectNodeMap)
        {

            Dictionary<PluginOperationNode, string> checkInComments = new Dictionary<PluginOperationNode, string>();

            foreach (PluginOperationNode node in filesList)
            {
                checkInComments[node] = ExplorerPromptManager.MoveFileContext;
                //update the comment based on what file was actually used for modifications
                if (projectNodeMap.ContainsKey(node))
                {
                    PluginOperationNode actualFile = projectNodeMap[node];
                    string updateFilePath;
                    if (actualFile != null)
                    {
                        if (!StringUtils.IsNullOrEmpty(actualFile.NewVirtualPath))
                        {
                            updateFilePath = actualFile.NewVirtualPath;
                        }
                        else
                        {
                            updateFilePath = actualFile.OrigVirtualPath + actualFile.OriginalFileName;
                        }
                        checkInComments[node] += " (" + updateFilePath + ")";
                    }
                }
            }

            CheckInUtil checkinUtil = new CheckInUtil();
            bool breakLink = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Move);
            checkinUtil.ExecuteCheckinUsingOperationNodes(filesList, m_moveProgressDlg, checkInComments, false, breakLink);
        }

        /// <summary>
        /// Checks out each parent that must update references and has at least one child that is
        /// not a visualization. The break makes sure each parent is checked out once. A parent that
        /// is not moving is checked out with the latest version, while a moving parent is checked
        /// out without getting the latest version.
        /// </summary>
        private void CheckoutFiles(Dictionary<File, List<PluginOperationNode>> parentToDeps)
        {
            foreach (KeyValuePair<File, List<PluginOperationNode>> pair in parentToDeps)
            {
                List<PluginOperationNode> opList = pair.Value;
                if (opList.Count > 0)
                {
                    PluginOperationNode parentOp = opList[0];
                    if (parentOp.UpdateChildReferences && parentOp.ChildDependencies.Count > 0)
                    {
                        // look for a child reference to the moved file and if we find one
                        // then checkout the file
                        foreach (PluginVersionDependency dependency in parentOp.ChildDependencies)
                        {
                            if (dependency.OperationNode.FileVersion.FileClass != FileClassification.DesignVisualization)
                            {
                                bool checkoutWithLatest = (parentOp.OperationType != PluginOperationNode.FileOperationType.Move);
                                RequestWrapper.CheckOutFileForOperationRequestWrapper(parentOp, checkoutWithLatest);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first parent with children that is checked out but not by this operation.
        /// It adds one restriction naming that file and returns false, so later parents are not
        /// examined.
        /// </summary>
        private bool CanCheckoutFiles(Dictionary<File, List<PluginOperationNode>> parentToDeps, ref ArrayList moveResults)
        {
            foreach (KeyValuePair<File, List<PluginOperationNode>> pair in parentToDeps)
            {
                List<PluginOperationNode> opList = pair.Value;
                if (opList.Count > 0)
                {
                    PluginOperationNode parentOp = opList[0];
                    if (parentOp.ChildDependencies.Count > 0)
                    {
                        if (!parentOp.CheckedOutByOperation && parentOp.FileVersion.File.CheckedOut)
                        {
                            moveResults.Add(new RestrictionsDialog.RestrictionReasonPair(
                                Path.GetFileName(parentOp.FileVersion.Name),
                                string.Format(Resource.updateReferencesParentCheckedOut, Path.GetFileName(parentOp.FileVersion.Name))));
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Undoes only the checkouts this operation made and that are still open. A server error on
        /// one file is ignored, so the remaining files are still processed.
        /// </summary>
        private void UndoCheckoutFiles(List<PluginOperationNode> filesList)
        {
            foreach (PluginOperationNode node in filesList)
            {
                if (node.CheckedOutByOperation && node.FileVersion.File.CheckedOut)
                {
                    try
                    {
                        RequestWrapper.UndoCheckoutRequestWrapper(node.FileVersion.File, string.Empty);
                    }
                    catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException)
                    {
                    }

                }
            }
        }

        //Copy files to MoveFile location, and update virtual path after move
        private void CopyMovedFiles(List<PluginOperationNode> filesList, string localRootDir)
        {
            // Points each moving node at its target path by swapping the source prefix for the
            // target prefix, then copies the downloaded file to the new local path. The folder is
            // created when needed, and an existing copy is left alone, so File.Copy, which does
            // not overwrite by default, never meets an existing file here.
            foreach (PluginOperationNode node in filesList)
            {
                if (node.OperationType == PluginOperationNode.FileOperationType.Move)
                {
                    VirtualFolder virtualPath = node.VirtualPath.ChangePath(m_sourceFolder.FullName, m_targetFolder.FullName);
                    RequestWrapper.SetVirtualPathRequestWrapper(node, virtualPath, false);
                    if (!System.IO.File.Exists(node.FullyQualifiedNewFile))
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(node.FullyQualifiedNewFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(node.FullyQualifiedNewFile)); //covers moving folders.
                        }
                        System.IO.File.Copy(node.LocalPath, node.FullyQualifiedNewFile);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the per-run state, including m_specialMoveMenu, so an instance built with the
        /// special constructor behaves like the default one after its first run. m_cancel is not
        /// reset.
        /// </summary>
        private void RefreshForMoveToFolder()
        {
            m_sourceFolder = null;
            m_targetFolder = null;
            m_selectedFiles = null;
            m_specialMoveMenu = false;
        }

        /// <summary>
        /// Chooses visibility and enablement. For a single folder selection: the vault root stays
        /// visible with Enabled left as it was, and a folder without link info defers to
        /// MoveFolderCommand. Otherwise the navigation pane must hold a folder. The special mode is
        /// enabled from the cloaked-target test alone. Normal mode is enabled only when every
        /// selected object is a file that is not a link. The preview panel having focus disables
        /// the command, except in the special mode, which returns earlier.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            if (context.CurrentSelectionSet != null)
            {
                IExplorerObject obj = context.CurrentSelectionSet.GetSingleSelection();
                if (obj is DocFolder)
                {
                    if (((DocFolder)(object)obj).Folder.IsVaultRoot)
                    {
                        commandState.Visible = true;
                        return;
                    }
                    // Linked folders skip this branch and fall through, where the file-only check
                    // further down disables the command for them.
                    if (((Folder)((DocFolder)(object)obj).ContainedObject).LinkInfo == null)
                    {
                        MoveFolderCommand moveFolder = new MoveFolderCommand(null, ((DocFolder)obj).Folder, false);
                        moveFolder.OnUpdate(context, ref commandState);
                        return;
                    }
                }
            }

            commandState.Visible = true;

            ExplorerSelectionSet nSelected = context.NavSelectionSet;

            // Verify that a single folder is selected in the navigation frame
            if (nSelected == null || nSelected.Objects.Count == 0 || !(nSelected.Objects[0] is DocFolder))
            {
                commandState.Enabled = false;
                return;
            }

            // Enabled the menu selection if the target folder is available for selection
            if (m_specialMoveMenu == true)
            {
                ArrayList restrictions = new ArrayList();
                // In the special mode, m_targetFolder was set by the constructor, so only the
                // cloaked-target check is needed.
                commandState.Enabled = GetMenuRestriction(ref restrictions);
                return;
            }
            else if (context.CurrentSelectionSet != null && context.CurrentSelectionSet.Objects.Count > 0)
            {
                commandState.Enabled = true;

                foreach (object objCheckExtent in context.CurrentSelectionSet.Objects)
                {
                    bool isLinkFolder = false;
                    var iObj = objCheckExtent as IExplorerObject;
                    if (iObj != null && iObj.ContainedObject is Request.Foundation.Currency.IEntity)
                    {
                        isLinkFolder = ((Request.Foundation.Currency.IEntity)iObj.ContainedObject).LinkInfo != null;
                    }

                    if (isLinkFolder || !(objCheckExtent is FileExplorerObject))
                    {
                        commandState.Enabled = false;
                        break;
                    }
                }
            }
            else
            {
                commandState.Enabled = false;
            }

            //For Preview Display, move is disabled if the preview window is on focus
            if (context.ActiveControl == ExplorerApp.Application.ExplorerForm.ExplorerPreviewPanel)
            {
                commandState.Enabled = false;
            }


        }

        /// <summary>
        /// Refuses a cloaked target with one restriction. m_targetFolder must not be null unless
        /// m_cancel is set, because the Cloaked check reads it.
        /// </summary>
        private bool GetMenuRestriction(ref ArrayList restrictions)
        {
            if (!m_cancel && m_targetFolder.Cloaked)
            {
                restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(
                    m_targetFolder.FullName, Resource.folderIsInaccessible));

                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false, with no restrictions, when source and target are the same object or the
        /// target is refused by GetMenuRestriction. Otherwise it removes refused files from
        /// m_selectedFiles, adds one restriction per removed file, and returns true. It walks the
        /// list backwards, so RemoveAt never shifts a file that has not been visited yet.
        /// </summary>
        private bool ValidateSelections(out ArrayList restrictions)
        {
            restrictions = new ArrayList();
            //Could be also be navigating from the source to the same file in the toolbar menu

            if (m_sourceFolder == m_targetFolder)
            {
                return false;
            }

            if (!GetMenuRestriction(ref restrictions))
            {
                return false;
            }

            //Add logic to remove invalid files from the list if any of these two conditions apply:
            //1. any file that has the same name as a file in the list of move files
            //2. any file that is a config file and the move destination is the factory folder 
            List<File> files = RequestWrapper.GetFilesRequestWrapper(m_targetFolder, File.Attributes.Default, false);

            // Names are compared without regard to case. Cloaked files in the target are left out,
            // so a name clash with a cloaked file is not caught here.
            Dictionary<string, File> targetFiles = new Dictionary<string, File>(StringComparer.OrdinalIgnoreCase);

            foreach (File file in files)
            {
                if (!file.IsCloaked)
                {
                    targetFiles[file.Name] = file;
                }
            }

            bool factoryFolder = RequestWrapper.IsFactoryFolderRequestWrapper(m_targetFolder);

            PromptSyncContext moveFileSyncContext = new PromptSyncContext();

            for (int i = m_selectedFiles.Count - 1; i >= 0; i--)
            {
                File file = m_selectedFiles[i];

                if (factoryFolder)
                {
                    // Each file moving into a factory folder is asked about in turn. All the
                    // prompts share one PromptSyncContext.
                    PromptAnswer configsAnswer = Library.GetAnswer(
                        PromptIds.MoveIntoConfigFolderWarning,
                        new object[] { file.FileVersion.Name },
                        moveFileSyncContext);
                    if (configsAnswer == PromptAnswer.No)
                    {
                        m_selectedFiles.RemoveAt(i);
                        continue;
                    }
                    else if (configsAnswer == PromptAnswer.NoAll)
                    {
                        // NoAll removes the current file and every file not yet visited, which are
                        // the lower indexes. Example: with four files and NoAll at index 2,
                        // indexes 2, 1 and 0 go, file 3 (already checked) stays, and the method
                        // returns true.
                        for (int j = i; j >= 0; j--)
                        {
                            m_selectedFiles.RemoveAt(j);
                        }
                        return m_selectedFiles.Count > 0;
                    }
                }

                // The checks run in order: checked out, then visualization file, then a name
                // already in the target. The first match removes the file, so each removed file
                // gets one reason.
                if (file.CheckedOut)
                {
                    restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(Path.GetFileName(file.Name), Resource.moveCheckedOutFileMessage));
                    m_selectedFiles.RemoveAt(i);
                }
                else if (file.FileVersion.FileClass == FileClassification.DesignVisualization)
                {
                    restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(Path.GetFileName(file.Name), string.Format(Resource.defaultMoveDesignVisualization, file.Name)));
                    m_selectedFiles.RemoveAt(i);
                }
                else if (targetFiles.ContainsKey(file.Name))
                {
                    restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(Path.GetFileName(file.Name), Resource.moveDestFileExistsError));
                    m_selectedFiles.RemoveAt(i);
                }
            }

            return true;
        }

        /// <summary>
        /// Marks each node as Move or Update and sets its local root, new path and file name. aList
        /// starts with the ids of the selected files and grows as configuration factories are
        /// pulled into the move. sorted makes sure each file id is marked Move only once in the
        /// first pass. The first pass handles the list's own nodes, the second pass handles their
        /// children and the factory links, and the third pass settles any parents in parentToDeps
        /// still marked NoChange.
        /// </summary>
        private void SetOperationStates(List<PluginOperationNode> dependenciesList, Dictionary<File, List<PluginOperationNode>> parentToDeps, string localRootDir)
        {
            List<long> aList = new List<long>();

            foreach (File file in m_selectedFiles)
            {
                aList.Add(file.Id);
            }

            Dictionary<long, bool> sorted = new Dictionary<long, bool>();
            List<PluginOperationNode> folders = new List<PluginOperationNode>();

            foreach (PluginOperationNode node in dependenciesList)
            {
                if (node.OperationType == PluginOperationNode.FileOperationType.Move || aList.Contains(node.FileVersion.File.Id))
                {
                    if (!sorted.ContainsKey(node.FileVersion.File.Id))
                    {
                        sorted[node.FileVersion.File.Id] = true;
                        RequestWrapper.SetLocalRootDirRequestWrapper(node, localRootDir);
                        RequestWrapper.SetOperationTypeRequestWrapper(node, PluginOperationNode.FileOperationType.Move);
                        node.NewVirtualPath = m_targetFolder.FullName;
                        // A configuration member takes along any factory parent whose folder
                        // equals or lies under absPath, the member's original folder extended by
                        // its name without extension. Example: member "Frame.dat" from "$/Lib"
                        // with its factory in "$/Lib/Frame" gets target "$/T", and the factory
                        // gets "$/T/Frame".
                        if (node.FileVersion.FileClass == FileClassification.ConfigurationMember)
                        {
                            folders.Add(node);
                            VirtualFolder absPath = node.OrigVirtualPath.AddFolderToPath(Path.GetFileNameWithoutExtension(node.FileVersion.Name));
                            foreach (PluginOperationNode parent in node.ParentDependencies)
                            {
                                if (parent.FileVersion.FileClass == FileClassification.ConfigurationFactory)
                                {
                                    VirtualFolder path = parent.OrigVirtualPath;
                                    if (path.IsEqualOrSubFolderOf(absPath, true))
                                    {
                                        aList.Add(parent.FileVersion.File.Id);
                                        RequestWrapper.SetLocalRootDirRequestWrapper(parent, node.LocalRootDir);
                                        parent.NewVirtualPath = node.NewVirtualPath + Path.AltDirectorySeparatorChar + Path.GetFileNameWithoutExtension(node.FileVersion.Name);
                                        RequestWrapper.SetOperationTypeRequestWrapper(parent, PluginOperationNode.FileOperationType.Move);
                                    }
                                    sorted[parent.FileVersion.File.Id] = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Nodes that are neither moving nor selected become Update nodes, meaning a
                    // parent whose references will change.
                    RequestWrapper.SetLocalRootDirRequestWrapper(node, localRootDir);
                    RequestWrapper.SetOperationTypeRequestWrapper(node, PluginOperationNode.FileOperationType.Update);
                }
            }

            foreach (PluginOperationNode node in dependenciesList)
            {
                foreach (PluginVersionDependency dep in node.ChildDependencies)
                {
                    // Children still marked NoChange are settled here: selected ones move with
                    // their path rebased from source to target, and the rest become Update. Their
                    // file name stays the original one.
                    if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.NoChange)
                    {
                        RequestWrapper.SetLocalRootDirRequestWrapper(dep.OperationNode, localRootDir);
                        RequestWrapper.SetNewFileNameRequestWrapper(dep.OperationNode, dep.OperationNode.OriginalFileName);
                        if (aList.Contains(dep.OperationNode.FileVersion.File.Id))
                        {
                            RequestWrapper.SetOperationTypeRequestWrapper(dep.OperationNode, PluginOperationNode.FileOperationType.Move);
                            VirtualFolder newPath = dep.OperationNode.VirtualPath.ChangePath(m_sourceFolder.FullName, m_targetFolder.FullName);
                            RequestWrapper.SetVirtualPathRequestWrapper(dep.OperationNode, newPath, false);
                            dep.OperationNode.NewVirtualPath = m_targetFolder.FullName;
                        }
                        else
                        {
                            RequestWrapper.SetOperationTypeRequestWrapper(dep.OperationNode, PluginOperationNode.FileOperationType.Update);
                        }
                    }

                    //if we already have visited this dependency, update it to match the move op of the other dependency.
                    //only applies to dependencies in a "folder" op set  (which is already a depdendency of a parent)

                    if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Move && !(aList.Contains(node.FileVersion.Id)) &&
                        dep.OperationNode.FileVersion.FileClass == FileClassification.ConfigurationMember && node.FileVersion.FileClass == FileClassification.ConfigurationFactory)
                    {
                        VirtualFolder absPath = dep.OperationNode.OrigVirtualPath.AddFolderToPath(Path.GetFileNameWithoutExtension(dep.OperationNode.FileVersion.Name));

                        VirtualFolder path = node.OrigVirtualPath;
                        if (path.IsEqualOrSubFolderOf(absPath, true))
                        {
                            aList.Add(node.FileVersion.File.Id);
                            RequestWrapper.SetLocalRootDirRequestWrapper(node, dep.OperationNode.LocalRootDir);
                            node.NewVirtualPath = dep.OperationNode.NewVirtualPath + Path.AltDirectorySeparatorChar + Path.GetFileNameWithoutExtension(dep.OperationNode.FileVersion.Name);
                            RequestWrapper.SetOperationTypeRequestWrapper(node, PluginOperationNode.FileOperationType.Move);
                        }
                    }
                }

                // A factory that is not moving takes over the move state, local root and new path
                // from the matching parent entry of the first recorded member that lists it.
                if (node.FileVersion.FileClass == FileClassification.ConfigurationFactory)
                {
                    if (node.OperationType != PluginOperationNode.FileOperationType.Move)
                    {

                        foreach (PluginOperationNode folderNode in folders)
                        {
                            bool nextNode = false;

                            foreach (PluginOperationNode parentDep in folderNode.ParentDependencies)
                            {
                                if (parentDep.FileVersion.FileClass == FileClassification.ConfigurationFactory && parentDep.FileVersion.File.Id == node.FileVersion.File.Id)
                                {
                                    RequestWrapper.SetOperationTypeRequestWrapper(node, PluginOperationNode.FileOperationType.Move);
                                    RequestWrapper.SetLocalRootDirRequestWrapper(node, parentDep.LocalRootDir);
                                    node.NewVirtualPath = parentDep.NewVirtualPath;
                                    nextNode = true;
                                    break;
                                }
                            }

                            if (nextNode)
                            {
                                break;
                            }
                        }
                    }
                }

                // File names are never changed by a move, so each node's new name is set to its
                // original name.
                RequestWrapper.SetNewFileNameRequestWrapper(node, node.OriginalFileName);
            }

            //now loop through any files that were originally marked update references to a folder, but where really
            //valid move operations (related to a folder)
            foreach (List<PluginOperationNode> nodeList in parentToDeps.Values)
            {

                // Parents in parentToDeps that do not appear in the merged list can still be
                // NoChange here. They are marked Move when their id is in aList, and Update
                // otherwise.
                foreach (PluginOperationNode parent in nodeList)
                {
                    if (parent.OperationType == PluginOperationNode.FileOperationType.NoChange)
                    {
                        RequestWrapper.SetLocalRootDirRequestWrapper(parent, localRootDir);

                        if (aList.Contains(parent.FileVersion.File.Id))
                        {
                            RequestWrapper.SetOperationTypeRequestWrapper(parent, PluginOperationNode.FileOperationType.Move);
                            parent.NewVirtualPath = m_targetFolder.FullName;
                        }
                        else
                        {
                            RequestWrapper.SetOperationTypeRequestWrapper(parent, PluginOperationNode.FileOperationType.Update);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// This method is necessary to bring back the update references in the dependencies list, as the calculation was thrown off 
        /// originally when updating the move status before.
        /// </summary>
        /// <param name="dependenciesList"></param>
        /// <param name="parentToDeps"></param>
        /// <param name="checkedout"></param>
        private void ReBuildParentToDepNodes(List<PluginOperationNode> dependenciesList, Dictionary<File, List<PluginOperationNode>> parentToDeps, bool checkedout)
        {
            // For each merged node whose file is a key of parentToDeps, the first node of that
            // file's list is the reference. With checkedout set, only CheckedOutByOperation is
            // copied. Otherwise a moving reference passes its new path and Move state to the
            // merged node, and the reference takes the merged node's virtual path when they
            // differ. After that, the merged node's children are replaced by those of the
            // same-file entry when the counts differ.
            foreach (PluginOperationNode dep in dependenciesList)
            {
                if (parentToDeps.ContainsKey(dep.FileVersion.File))
                {
                    List<PluginOperationNode> parentList = parentToDeps[dep.FileVersion.File];
                    if (parentList.Count > 0)
                    {
                        PluginOperationNode parent = parentList[0];
                        if (checkedout)
                        {
                            dep.CheckedOutByOperation = parent.CheckedOutByOperation;
                        }
                        else
                        {
                            if (parent.OperationType == PluginOperationNode.FileOperationType.Move)
                            {
                                dep.NewVirtualPath = parent.NewVirtualPath;
                                RequestWrapper.SetOperationTypeRequestWrapper(dep, parent.OperationType);
                                // when we move folders the virtual path of all items with the folder in the file path
                                // need to be updated as well - only do this for the extension host
                                // since the minimal client node mirror is about to be updated
                                if (!parent.VirtualPath.Equals(dep.VirtualPath))
                                {
                                    RequestWrapper.SetVirtualPathRequestWrapper(parent, dep.VirtualPath, false);
                                }
                            }
                        }
                    }

                    foreach (PluginOperationNode parent in parentList)
                    {
                        if ((parent.FileVersion.File).Equals(dep.FileVersion.File) &&
                            (parent.ChildDependencies.Count != dep.ChildDependencies.Count))
                        {
                            dep.ChildDependencies.Clear();
                            dep.ChildDependencies.AddRange(parent.ChildDependencies);
                            break;
                        }
                    }
                }
            }
        }

        //detect cloaked files among the dependencies;
        // if they are cloaked we need to put a restriction on moveing them
        private bool GetCloakedDependencyRestrictions(List<PluginOperationNode> dependencyList, ref ArrayList moveResults)
        {
            // For each cloaked node, adds a restriction for every moving parent and for every
            // moving child of it, so one cloaked file can produce several entries. It returns
            // false if any were added.
            bool passed = true;

            if (dependencyList != null)
            {
                foreach (PluginOperationNode dep in dependencyList)
                {
                    if (dep.FileVersion.File.Cloaked)
                    {
                        foreach (PluginOperationNode parent in dep.ParentDependencies)
                        {
                            if (parent.OperationType == PluginOperationNode.FileOperationType.Move)
                            {
                                string errorMsg = string.Format(Resource.moveFileCloakedChildRestriction, parent.FileVersion.Name);
                                moveResults.Add(new RestrictionsDialog.RestrictionReasonPair(parent.FileVersion.Name, errorMsg));
                                passed = false;
                            }
                        }

                        foreach (PluginVersionDependency child in dep.ChildDependencies)
                        {
                            if (child.OperationNode.OperationType == PluginOperationNode.FileOperationType.Move)
                            {
                                string errorMsg = string.Format(Resource.moveFileCloakedParentRestriction, child.OperationNode.FileVersion.Name);
                                moveResults.Add(new RestrictionsDialog.RestrictionReasonPair(child.OperationNode.FileVersion.Name, errorMsg));
                                passed = false;
                            }
                        }

                    }
                }
            }

            return passed;
        }
        //detect files in the restrict dependency list that are marked as move which will
        // result in duplicate names
        private bool GetDuplicateNameRestrictions(List<PluginOperationNode> dependencyList, ref ArrayList moveResults)
        {
            // Runs only when the server requires unique file names. It collects each node that has
            // at least one child with a different operation type, looks up the latest vault paths
            // of files with those names, and adds the duplicates DuplicateFileUtil finds. Example:
            // a node at "$/A" named "x.dat" is sent with source path "$/A/x.dat".
            bool passed = true;
            if (RequestWrapper.GetUniqueFileNameRequiredRequestWrapper())
            {
                List<PluginOperationNode> opList = new List<PluginOperationNode>();
                if (dependencyList != null)
                {
                    foreach (PluginOperationNode dep in dependencyList)
                    {
                        foreach (PluginVersionDependency childDep in dep.ChildDependencies)
                        {
                            if (childDep.OperationNode.OperationType != dep.OperationType)
                            {
                                opList.Add(dep);
                                break;
                            }
                        }
                    }

                    string[] fileNames = new string[opList.Count];
                    string[] srcVaultPath = new string[opList.Count];
                    List<File> origFiles = new List<File>();
                    for (int i = 0; i < opList.Count; i++)
                    {
                        PluginOperationNode op = opList[i];
                        fileNames[i] = op.FileVersion.Name;
                        srcVaultPath[i] = op.OrigVirtualPath + Path.AltDirectorySeparatorChar + op.FileVersion.Name;
                        origFiles.Add(op.FileVersion.File);
                    }
                    List<List<FileVersion.Path>> vaultPathList =
                        RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(fileNames);
                    ArrayList duplicateFileResults = DuplicateFileUtil.GatherCheckInFilesRestrictionsList(origFiles, srcVaultPath, vaultPathList);
                    moveResults.AddRange(duplicateFileResults);
                    passed = duplicateFileResults.Count == 0;
                }
            }
            return passed;
        }

        // Checks on moving using OTHER appliations / extensions
        private bool CheckPreMoveRestrictions(string localRootDir, Dictionary<File, List<PluginOperationNode>> parentToDeps, ref ArrayList restrictions)
        {
            // Groups the selected files by handler. For each file that needs a precheck, it
            // downloads the file to localRootDir joined with Path.DirectorySeparatorChar and lets
            // the handler report a reason. A failed multi-site download is recorded as a
            // restriction rather than thrown. Each group also gets the plugins' state
            // restrictions. The result is true only when the whole list is empty, including
            // entries added by the caller before this call.
            bool result = true;
            Dictionary<MoveContext, List<File>> extHandlers = OrderFilesByExtensionHandler(m_selectedFiles);
            // Check to see if the file should be moved
            foreach (KeyValuePair<MoveContext, List<File>> pair in extHandlers)
            {
                MoveContext extHandler = pair.Key;
                List<File> files = pair.Value;

                foreach (File file in files)
                {
                    string localFile = localRootDir + Path.DirectorySeparatorChar + file.FileVersion.Name;
                    // only make the server call if in the draft state and any one of the extensions can move
                    if (RequestWrapper.IsPrecheckRequiredRequestWrapper(extHandler, file.FileVersion, localFile))
                    {
                        try
                        {
                            RequestWrapper.DownloadFileVersionRequestWrapper(file.FileVersion, localFile, VaultUtils.CommandMultiSiteSyncProvider);
                            string errorMessage = RequestWrapper.GetMoveRestrictionsRequestWrapper(extHandler, file.FileVersion, localFile);
                            if (errorMessage != string.Empty)
                            {
                                restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(Path.GetFileName(file.Name), errorMessage));
                            }
                        }
                        catch (MultiSyncException)
                        {
                            restrictions.Add(
                                new RestrictionsDialog.RestrictionReasonPair(Path.GetFileName(file.Name), Resource.requiredFileNotDownloaded));
                        }
                    }
                }

                // Get the state restrictions from the extension plugins
                List<RequestStringInformation> restrictList = RequestWrapper.GetVaultMoveRestrictionsRequestWrapper(extHandler, files, parentToDeps, m_targetFolder);

                foreach (RequestStringInformation info in restrictList)
                {
                    restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(info.ShortMsg, info.LongMsg));
                }
            }

            result = restrictions.Count == 0;
            return result;
        }

        /// <summary>
        /// Keeps the first entry for each pair of Reason and Restriction and preserves the original
        /// order. Example: for entries (a, r1), (b, r1), (a, r1), the first two are kept. Both
        /// values serve as dictionary keys, so neither may be null.
        /// </summary>
        private static ArrayList RemoveDuplicatedRestriction(ArrayList originalRestrictions)
        {
            ArrayList filteredRestrictions = new ArrayList();

            Dictionary<string, Dictionary<string, RestrictionsDialog.RestrictionReasonPair>> reasonRestrictionHashsMap =
                new Dictionary<string, Dictionary<string, RestrictionsDialog.RestrictionReasonPair>>();
            foreach (RestrictionsDialog.RestrictionReasonPair originalObj in originalRestrictions)
            {
                Dictionary<string, RestrictionsDialog.RestrictionReasonPair> restrictionReasonPairHashMap = null;
                if (reasonRestrictionHashsMap.ContainsKey(originalObj.Reason))
                {
                    restrictionReasonPairHashMap = reasonRestrictionHashsMap[originalObj.Reason];
                }
                else
                {
                    restrictionReasonPairHashMap = new Dictionary<string, RestrictionsDialog.RestrictionReasonPair>();
                    reasonRestrictionHashsMap.Add(originalObj.Reason, restrictionReasonPairHashMap);
                }

                if (!restrictionReasonPairHashMap.ContainsKey(originalObj.Restriction))
                {
                    restrictionReasonPairHashMap.Add(originalObj.Restriction, originalObj);
                    filteredRestrictions.Add(originalObj);
                }

            }
            return filteredRestrictions;
        }
        /// <summary>
        /// Reduces the handlers' node lists to one node per File. A later node replaces the stored
        /// one when it has a higher version number or is itself a Move. Example: v3 Update followed
        /// by v2 Move keeps the v2 Move, while v2 Move followed by v3 Update keeps the v3 Update.
        /// </summary>
        private List<PluginOperationNode> GetCompleteFileList(Dictionary<MoveContext, MoveDesignData> extHandlerToDesignData)
        {

            Dictionary<File, PluginOperationNode> fileToVersion = new Dictionary<File, PluginOperationNode>();
            //combine all file lists into one list
            foreach (KeyValuePair<MoveContext, MoveDesignData> pair in extHandlerToDesignData)
            {
                MoveContext extHandler = pair.Key;
                MoveDesignData moveDesignData = pair.Value;

                foreach (PluginOperationNode node in moveDesignData.DependenciesList)
                {

                    if (!fileToVersion.ContainsKey(node.FileVersion.File))
                    {
                        fileToVersion[node.FileVersion.File] = node;
                        continue;
                    }

                    PluginOperationNode currentNode = fileToVersion[node.FileVersion.File];
                    if ((currentNode.FileVersion.VersionNumber < node.FileVersion.VersionNumber) || node.OperationType == PluginOperationNode.FileOperationType.Move)
                    {
                        fileToVersion[node.FileVersion.File] = node;
                    }
                }
            }
            return new List<PluginOperationNode>(fileToVersion.Values);
        }
        #endregion
    }
}
