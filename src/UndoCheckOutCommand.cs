using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Connectivity.Request.Document.Request;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Foundation.Requests.Links;
using Connectivity.Request.Runtime;
using Autodesk.DataManagement.Client.Framework.Internal;
using AcquireFilesRetrieveMode = Connectivity.Request.Document.Request.File.AcquireFilesRetrieveMode;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Class that contains information to use during the undo checkout process.
    /// </summary>
    public class UndoCheckOutCommand : ExplorerCommand
    {
        #region Public Fields
        public UndoCheckOutCommand() : base(){}

        /// <summary>
        /// When true the command works on the folder selected in the navigation pane (its
        /// checked-out files) instead of the current selection.
        /// </summary>
        public bool LoadFolder { get; set; }
        #endregion Public Fields

        #region Public Methods

        /// <summary>
        /// Executes the undo checkout command
        /// </summary>
        /// <param name="context">Context for the current command</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("UndoCheckOutCommand_OnExecute_Start");

            // The entire-folder form takes the navigation pane's folder as the selection.
            if (LoadFolder && context.NavSelectionSet != null && context.NavSelectionSet.Objects.Count > 0)
            {
                context.CurrentSelectionSet = context.NavSelectionSet;
            }

            //sort through the selection set from the server and remove any duplicates of file masters
            CommandUtils.RemoveDuplicateFileMastersFromFileVersionSelectionSet(context.CurrentSelectionSet);

            // Both lists stay null when the selection set is null; CheckForBadData and the
            // relationship gatherer receive them that way, so every later check treats null and
            // empty alike.
            List<Connectivity.Services.Document.Folder> initialWfolders = null;
            List<CustomEntity> initialCustomEntities = null;

            if (context.CurrentSelectionSet != null)
            {
                //Get the folder list
                initialWfolders = CommandUtils.GetFolderList(context.CurrentSelectionSet);

                //Get the custom entity list
                initialCustomEntities = CommandUtils.GetCustomEntityList(context.CurrentSelectionSet);
            }

            //pop the fileversions out of the selection set
            List<FileVersion> fvSelectionList;

            //check for bad data and do initial cleanup
            if (!this.CheckForBadData(context, initialWfolders, initialCustomEntities, out fvSelectionList))
                return;

            // Runs only after CheckForBadData returns true, so fvSelectionList is never null here,
            // though it may be empty when folders or custom entities were selected instead.
            Execute(context, initialWfolders, fvSelectionList, initialCustomEntities);
        }

        /// <summary>
        /// Executes the undo checkout command with a given set of folders and files.
        /// </summary>
        /// <param name="context">Context for the current command</param>
        /// <param name="initialFolders">A set of folders to undo check out</param>
        /// <param name="fvSelectionList">A set of File Versions to undo check out</param>
        /// <param name="initialCustomEntities">A set of Custom Entity Files to undo check out</param>
        public void Execute(ExplorerCommandContext context, List<Connectivity.Services.Document.Folder> initialFolders,
            List<FileVersion> fvSelectionList, List<CustomEntity> initialCustomEntities)
        {
            // Guards the public entry point, which other callers can reach without going through
            // CheckForBadData.
            if (fvSelectionList == null)
                return;

            // Gather all of the relationships of the selected File Versions into EnhancedHierarchyItems
            // The File Versions are used to determine the working folders of the relationships

            FileRelationshipGatherer gatherer = new VersionRelationshipGatherer(initialFolders, fvSelectionList, initialCustomEntities);

            List<EnhancedHierarchyItem> selectedFiles;
            DoUndoCheckOut(gatherer, out selectedFiles);

            //update the views -- we have to do this in a try/catch because a stale reference may have occurred
            //  and there's know way to know for sure outside of taking over the undo check out
            try
            {
                // selectedFiles stays null when the dialog was cancelled, so nothing is refreshed
                // in that case.
                if (selectedFiles != null)
                    foreach (EnhancedHierarchyItem ehi in selectedFiles)
                        context.ChangeList.OnUpdate(new FileExplorerObject(ehi.File), true);
            }
            catch
            {
                // Any failure while updating single items falls back to a full form refresh, so
                // the view is rebuilt even if one reference has gone stale.
                ExplorerApp.Application.RefreshForm();
            }
        }

        /// <summary>
        /// Perform undo check out on the given gatherer object.
        /// </summary>
        /// <param name="iGatherer">The gatherer object to process.</param>
        /// <param name="selectedFiles">[out] The specified files to be processed.</param>
        public static void DoUndoCheckOut(FileRelationshipGatherer iGatherer, out List<EnhancedHierarchyItem> selectedFiles)
        {
            // Assigned first so that every early return, including a cancelled dialog, leaves the
            // caller with null rather than an unassigned out value.
            selectedFiles = null;
            bool replaceLocalCopyState;
            bool deleteLocalCopyState;

            RelationshipConfiguration relationshipConfiguration = new RelationshipConfiguration();

            // With the dialog suppressed, the stored options are used as they stand and the user
            // is never asked.
            if (ExplorerUndoCheckOutDialogOptions.Suppressed)
            {
                relationshipConfiguration = ExplorerUndoCheckOutDialogOptions.RelationshipConfiguration;
                replaceLocalCopyState = ExplorerUndoCheckOutDialogOptions.ReplaceWorkingCopy;
                deleteLocalCopyState = ExplorerUndoCheckOutDialogOptions.DeleteWorkingCopy;
            }
            else
            {
                // With the dialog shown, both local-copy options start unchecked, and the form is
                // what sets them.
                replaceLocalCopyState = false;
                deleteLocalCopyState = false;


                // Default relationship set used when no saved preference exists; the preference
                // read below can replace it wholesale.
                relationshipConfiguration.RelationshipOptions
                    = RelationshipOptions.IncludeDependents
                    | RelationshipOptions.IncludeAttachments;

                GetDerivedEntityClassesThatSupportLinks getDerivedEntityClassesThatSupportLinks =
                    new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection, false);
                // Runs synchronously, so the entity classes are known before the defaults are
                // passed to the preference lookup.
                RequestRuntimeManager.Instance.RequestExecutor.Execute(
                    getDerivedEntityClassesThatSupportLinks);

                foreach (Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass entityClass
                    in getDerivedEntityClassesThatSupportLinks.Result)
                {
                    relationshipConfiguration.EntityClassesToRetrieveLinksFor.Add(entityClass);
                }

                // The key string must stay the same, or saved user choices for this dialog are no
                // longer found.
                relationshipConfiguration =
                    RelationshipOptionsPreferences.Get(RelationshipOptionsPerferenceCategory.UndoCheckOutDialog,
                    relationshipConfiguration, false);
            }

            Connectivity.Explorer.Document.ViewModel.UndoCheckOut iUndoCheckOut =
                new Connectivity.Explorer.Document.ViewModel.UndoCheckOut(
                iGatherer,
                replaceLocalCopyState,
                deleteLocalCopyState,
                relationshipConfiguration);

            UndoCheckOutForm dlgUndoCheckOut = null;

            try
            {
                // Created only when shown, so dlgUndoCheckOut remains null on the suppressed path
                // and the finally block skips disposal.
                if (!ExplorerUndoCheckOutDialogOptions.Suppressed)
                {
                    dlgUndoCheckOut = new UndoCheckOutForm(iUndoCheckOut);

                    if (dlgUndoCheckOut.ShowDialog() != DialogResult.OK)
                    {
                        // Cancelling the dialog leaves selectedFiles null, which tells Execute to
                        // skip the view update.
                        return;
                    }

                    selectedFiles = iUndoCheckOut.SelectedFiles;
                }
                else
                {
                    selectedFiles = iUndoCheckOut.SelectedFiles;
                    // With no dialog to confirm the choice, files checked out by another user are
                    // dropped here so they are never silently undone.
                    selectedFiles.RemoveAll(delegate(EnhancedHierarchyItem ehi)
                    {
                        //if the current user is not the one who checked out the file
                        return ehi.File.CheckedOutUserId != CurrentUserId;
                    });

                    //Hydrate the ehi's locals paths out of the working folder
                    string workingFolderPath = EnhancedHierarchyItem.GetRootVirtualPath(iUndoCheckOut.EHIList);
                    // A null result means no working folder is mapped for the root path; local
                    // paths are then left as they are and the per-file null or blank checks in the
                    // worker apply.
                    string returnedWorkingFolder = VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(
                        ConnectionManager.Instance.Connection, workingFolderPath);

                    //do we have a working folder for this
                    if (returnedWorkingFolder != null)
                    {
                        //assign all the local paths to the working folder
                        foreach (EnhancedHierarchyItem ehi in selectedFiles)
                            ehi.LocalPath = RequestWrapper.LocalPathFromVirtualPathRequestWrapper(ehi.VirtualPath,
                                workingFolderPath, returnedWorkingFolder);
                    }
                }

                using (new Connectivity.Common.Utils.CurrentCursorChanger(Cursors.WaitCursor))
                {
                    // Also covers a dialog that was confirmed with nothing ticked, and the
                    // suppressed case after the user filter removed every file.
                    if (selectedFiles == null || selectedFiles.Count == 0)
                        return;

                    UndoCheckOutData data = new UndoCheckOutData();

                    data.Files = selectedFiles;
                    // Reset again inside the worker; this one only guarantees a non-null list if
                    // the worker exits early.
                    data.Restrictions = new ArrayList();
                    data.ReplaceLocalCopyState = iUndoCheckOut.ReplaceLocalCopyState;
                    data.DeleteLocalCopyState = iUndoCheckOut.DeleteLocalCopyState;
                    data.TotalCount = selectedFiles.Count; //initial files to undo check out
                    data.TotalSize = 0;

                    foreach (EnhancedHierarchyItem item in selectedFiles)
                    {
                        // Sum of FileSize for every file, in the same units that
                        // GenerateProgressBarTotalSizeString expects; used only for the size
                        // label.
                        data.TotalSize += item.FileVersion.FileSize;
                    }

                    using (CommonProgressDlg progressBar = new CommonProgressDlg())
                    {
                        data.ProgressBarReporter = progressBar;

                        // Initialize static progress bar elements:
                        progressBar.Text = string.Format(Resource.undocheckoutBarTitle,
                            "0",
                            "1",
                            data.Files.Count
                            );

                        progressBar.Text3 = Resource.undocheckoutBarLabel3;
                        progressBar.Text2 =
                            string.Format(Resource.undocheckoutProgressBarTotalSizeLabel,
                            Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(data.TotalSize)
                            );

                        progressBar.DoWork += new DoWorkEventHandler(m_progressBar_DoWork);
                        progressBar.Argument = data;
                        // ShowDialog blocks until DoWork finishes, so data.Restrictions is
                        // complete when it is read below.
                        progressBar.ShowDialog();
                    }

                    // Restrictions only collect files that were checked out on another machine
                    // while replace or delete was requested; exceptions are reported through the
                    // message box instead.
                    if (data.Restrictions.Count != 0)
                    {
                        //Set up Summary Title.
                        string sumTitle, sumPrefix;
                        string sumDetail = string.Empty;
                        string detailListTitle;

                        // Check to see if there is only 1 restriction. If there is use singular description messages.
                        if (data.Restrictions.Count == 1)
                        {
                            sumTitle = Resource.undoIssueRestrictionTitle;
                            // Entries are added as RestrictionReasonPair, which this cast relies
                            // on; a different entry type would make restReasonHolder null.
                            RestrictionsDialog.IRestrictionReasonPair restReasonHolder =
                                data.Restrictions[0] as RestrictionsDialog.IRestrictionReasonPair;

                            sumPrefix = string.Format(Resource.undoIssueRestrictionInfo, restReasonHolder.Restriction);
                        }
                        else
                        {
                            sumTitle = Resource.undoIssueRestrictionTitlePlural;
                            sumPrefix = Resource.undoIssueRestrictionInfoPlural;
                        }

                        detailListTitle = Resource.undoIssueRestrictionListing;

                        using (RestrictionsDialog restrictionDlg = new RestrictionsDialog(data.Restrictions))
                        {
                            //Set up summary title.
                            restrictionDlg.ItemsDisplay = (data.Restrictions.Count > 1);
                            restrictionDlg.SetMessagesExplicit(sumTitle, sumPrefix, sumDetail, detailListTitle);
                            restrictionDlg.ShowDialog();
                        }
                    }
                }
            }
            finally
            {
                // Disposed here rather than with a using block, because the form is created only
                // on one branch of the try.
                if (dlgUndoCheckOut != null)
                {
                    dlgUndoCheckOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Does the work for each file undocheckout
        /// </summary>
        /// <param name="sender">Calling Object</param>
        /// <param name="e">Event being handled</param>
        static void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            UndoCheckOutData data = e.Argument as UndoCheckOutData;

            // Without data or a reporter there is nothing to process or report to, so the run ends
            // as cancelled.
            if (data == null || data.ProgressBarReporter == null)
            {
                e.Cancel = true;
                return;
            }
            int filesProcessed = 0;
            int percentComplete = 0;

            // Replaced here rather than reused, so a new list is in place before any file is
            // processed.
            data.Restrictions = new ArrayList();
            bool bAbortUndoCheckOut = false;

            foreach (EnhancedHierarchyItem fv in data.Files)
            {
                // Cancellation is checked once per file, so the file currently in progress always
                // runs to the end.
                if (data.ProgressBarReporter.CancellationPending)
                    break;

                ++filesProcessed;

                // Set up dynamic Progress Bar elements and update:
                string message = string.Format(Resource.undocheckoutBarLabel, fv.VirtualPath);
                message = RequestWrapper.FormatUserReadablePath(message, System.IO.Path.AltDirectorySeparatorChar);
                // Integer division rounds down, for example 1 of 3 gives 33; this value goes with
                // the per-file message.
                percentComplete = (filesProcessed * 100) / data.Files.Count;

                data.ProgressBarReporter.ReportProgress(percentComplete, data.ProgressBarReporter.DialogTitle, message,
                    data.ProgressBarReporter.Text2, data.ProgressBarReporter.Text3);

                try
                {
                    // If the file was checked-out on another machine, we need to recopy from the Vault to be sure we sync
                    // any changes made on that machine and checked-in to our local machine first
                    if (!string.Equals(fv.File.CheckedOutMachine, Environment.MachineName,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // The local copy cannot be replaced or deleted on this path, so a
                        // requested replace or delete is recorded as a restriction and the file is
                        // only unlocked.
                        if (data.ReplaceLocalCopyState || data.DeleteLocalCopyState)
                        {
                            string restrictionReason = string.Format(Resource.undoIssueWasCheckedOutOnAnotherMachine,
                                fv.File.Name, fv.File.CheckedOutMachine);

                            data.Restrictions.Add(new RestrictionsDialog.RestrictionReasonPair(fv.File.Name, restrictionReason));
                        }

                        // Undo checkout and retain original file content.
                        fv.UndoCheckoutRequest(null);

                        // Now ensure the working file is readonly so we don't have issues when trying
                        // to overwrite it in the future.
                        if (!string.IsNullOrWhiteSpace(fv.LocalPath))
                        {
                            // Keeps the local copy read-only so that a later download is able to
                            // overwrite it.
                            FileSystemUtils.SetFileReadOnlyStatus(new FilePathAbsolute(fv.LocalPath), true);
                        }
                    }
                    else if (data.ReplaceLocalCopyState)
                    {
                        // Undo checkout but replace local working file with 
                        // checked in file from vault.
                        fv.UndoCheckoutRequest(fv.LocalPath);
                    }
                    else
                    {
                        // Undo checkout but preserve local working file as-is.
                        fv.UndoCheckoutRequest(null);

                        if (!string.IsNullOrWhiteSpace(fv.LocalPath))
                        {
                            if (data.DeleteLocalCopyState)
                            {
                                // Delete local file.
                                FileSystemRequest.DeleteLocalFile(fv.LocalPath);
                            }
                            else
                            {
                                // Ensure the working file is readonly
                                FileSystemUtils.SetFileReadOnlyStatus(new FilePathAbsolute(fv.LocalPath), true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Once Abort is chosen, the loop stops and the remaining files are not
                    // processed.
                    if (!bAbortUndoCheckOut) // Only show the dialog once
                    {
                        DialogResult diaResult = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(
                            Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex),
                            Resource.undoCheckOutErrorDlgTitle,
                            Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.AbortRetryIgnore);

                        if (diaResult == DialogResult.Abort)
                        {
                            bAbortUndoCheckOut = true;
                            break;
                        }
                        // Cancel ends the worker right away without setting e.Cancel; Retry and
                        // Ignore both carry on with the next file, and the failed file is not
                        // tried again.
                        if (diaResult == DialogResult.Cancel)
                        {
                            return;
                        }
                    }
                }

                // Update Upper Progress bar
                percentComplete = (filesProcessed * 100) / data.Files.Count;

                // Before each next file the title is advanced to show that file's index, for
                // example after file 2 of 5 it reads 40% and file 3; no update is made after the
                // last file.
                if (filesProcessed < data.Files.Count)
                {
                    int newFilesProcessed = filesProcessed + 1;
                    string titleText = string.Format(Resource.undocheckoutBarTitle,
                        percentComplete.ToString(),
                        newFilesProcessed.ToString(),
                        data.Files.Count.ToString()
                        );

                    data.ProgressBarReporter.ReportProgress(percentComplete, titleText,
                        data.ProgressBarReporter.Text1, data.ProgressBarReporter.Text2, data.ProgressBarReporter.Text3);
                }
            }

            // Sets Cancel so the progress dialog can tell a user cancel apart from a normal
            // finish.
            if (data.ProgressBarReporter.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// Updates the passed in command state object
        /// </summary>
        /// <param name="context">Context of the current command</param>
        /// <param name="commandState">State of the current command</param>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            //By default, set the state as disabled
            commandState.Enabled = false;

            //Get the current selection set to use
            if (context == null || context.CurrentSelectionSet == null
                || context.CurrentSelectionSet.Objects == null || context.CurrentSelectionSet.Objects.Count == 0)
                return;

            // Passing true here differs from CheckForBadData, which passes false for the same
            // selection set.
            List<IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(context.CurrentSelectionSet, true);

            // Can this type even have a checkout?
            SupportsUndoCheckoutEntities supportsCheckoutRequest = 
                new SupportsUndoCheckoutEntities(ConnectionManager.Instance.Connection, entities);

            RequestRuntimeManager.Instance.RequestExecutor.Execute(supportsCheckoutRequest);

            // The command is hidden, not just disabled, when no selected entity type supports undo
            // check-out at all.
            if (!supportsCheckoutRequest.Result)
            {
                commandState.Visible = false;
                return;
            }
            else
                commandState.Visible = true;


            // Can this type be checked-out?
            CanUndoCheckoutEntities canCheckoutRequest =
                new CanUndoCheckoutEntities(ConnectionManager.Instance.Connection, entities);

            RequestRuntimeManager.Instance.RequestExecutor.Execute(canCheckoutRequest);

            // Enabled state depends on a second request that runs on every update, so it reflects
            // the current check-out state on the server.
            commandState.Enabled = canCheckoutRequest.Result;
        }
        #endregion Public Methods

        #region Private Methods
        private static long CurrentUserId
        {
            get
            {
                return ConnectionManager.Instance.Connection.UserID;
            }
        }

        /// <summary>
        /// Checks the given context for any files that might have been lost or not found and
        /// strips out any invalid data.
        /// </summary>
        /// <param name="context">The context we're checking for bad data</param>
        /// <param name="initialFolders">List of initially selected folders</param>
        /// <param name="initialCustomEntities">List of initially selected custom entities</param>
        /// <param name="fvSelectionList">Out list of resulting file versions</param>
        /// <returns>True if the checking works out okay, false if the command needs to be aborted.</returns>
        public bool CheckForBadData(ExplorerCommandContext context, List<Connectivity.Services.Document.Folder> initialFolders, List<CustomEntity> initialCustomEntities, out List<FileVersion> fvSelectionList)
        {
            fvSelectionList = new List<FileVersion>();

            // The Entities from the selection set are used to determine what the current working folder is,
            // in the case of the contextual versions tab we need to separate the entities from the FileVersion objects.
            List<IEntity> entities = CommandUtils.GetEntitiesFromSelectionSet(context.CurrentSelectionSet, false);

            if (entities != null && entities.Count > 0)
            {
                // Determine whether hidden files are currently visible.
                bool areHiddenFilesVisible =
                    HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Visible;

                //get the file versions that we have to undo check out
                GetUndoCheckoutFileVersionsFromEntities getFileVersions =
                    new GetUndoCheckoutFileVersionsFromEntities(ConnectionManager.Instance.Connection, entities,
                    areHiddenFilesVisible);

                RequestRuntimeManager.Instance.RequestExecutor.Execute(getFileVersions);

                // A null Result skips this step and the FilesLostFromSourceData check below.
                if (getFileVersions.Result != null && getFileVersions.Result.FileVersions.Count > 0)
                    fvSelectionList.AddRange(getFileVersions.Result.FileVersions);

                //if any of the files we had at refresh time were lost during the refresh, we need to kill
                //then entire operation because the user may be deleting a file by mistake
                if (getFileVersions.Result != null && getFileVersions.Result.FilesLostFromSourceData)
                {
                    CriticalError(Resource.itemsLostFromSelectionSet);
                    return false;
                }

                // Fails only when folders, custom entities and file versions are all empty; any
                // one of them is enough to go on.
                if (
                        (initialFolders == null || initialFolders.Count == 0) &&
                        (initialCustomEntities == null || initialCustomEntities.Count == 0) &&
                        fvSelectionList.Count == 0
                    )
                {
                    CriticalError(Resource.undoCheckOutNoFileToUndo);
                    return false;
                }
            }
            else
            {
                CriticalError(Resource.undoCheckOutNoItemsSelectedError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Displays and logs a "critical" error, this is any error that doesn't cause the application to crash,
        /// but would cause the current command to abort because of bad state.
        /// </summary>
        /// <param name="msg">Message to display to customer</param>
        public static void CriticalError(string msg)
        {
            Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(msg, Resource.undoCheckOutErrorDlgTitle);
        }
        #endregion Private Methods

        /// <summary>
        /// Class used to pass information to the thread doing the undo check out to allow
        /// it to do its work, and return state which was selected by the user.
        /// </summary>
        private class UndoCheckOutData
        {
            public List<EnhancedHierarchyItem> Files = null;
            public ArrayList Restrictions = null;
            public long TotalSize = 0;
            public int TotalCount;
            public bool ReplaceLocalCopyState;
            public bool DeleteLocalCopyState;
            public ICommonProgressReporter ProgressBarReporter;
        }
    }
}
