/*
 * Deletes the selected files or file versions. OnExecute refreshes and validates the selection,
 * asks for confirmation, and notes whether a uses tree in the file view should be reactivated;
 * then it calls Delete. Delete picks a parent folder for each pruned file, shows any restrictions,
 * orders the files and runs the deletion in a progress dialog. The dialog's DoWork handler deletes
 * the files, groups them by parent folder, deletes each batch and reports removals to the change
 * list. The view model field is shared by Delete and the handler. Worker exceptions travel back in
 * DeleteFilesData and are rethrown after the dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Document.Controls;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Common;
using RestrictionGroup = Connectivity.Services.Document.RestrictionGroup;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Derived ExplorerCommand class that implements the DeleteFile command.
    /// </summary>
    public class DeleteFileCommand : Connectivity.Explorer.Framework.ExplorerCommand
    {
        /// <summary>
        /// OnExecute replaces this on each run. Delete and m_progressBar_DoWork read the pruned
        /// files from it, so they depend on OnExecute having set it first.
        /// </summary>
        DeleteFile m_deleteFileViewModel;

        /// <summary>
        /// Constructor for DeleteFileCommand.
        /// </summary>
        public DeleteFileCommand()
        {
            UsesNavContainment = true;
        }
        
        /// <summary>
        /// Executes the delete file control.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            Connectivity.Explorer.Framework.IExplorerControl control = null;
            Connectivity.Explorer.Framework.IExplorerObject fileVersionToActivate = null;
            try
            {
                // A fresh view model means pruned files and other state from an earlier delete are
                // not reused.
                m_deleteFileViewModel = new DeleteFile();
                // Duplicate masters are removed first so the count check below compares like with
                // like.
                CommandUtils.RemoveDuplicateFileMastersFromFileVersionSelectionSet(context.CurrentSelectionSet);
                List<Connectivity.Services.Document.File> files =
                    CommandUtils.RefreshFileListFromSelectionSet(context.CurrentSelectionSet);
                // If the refresh returns fewer files than there are selected objects, some items
                // no longer resolve. For example, 3 selected and 2 refreshed shows the error and
                // deletes nothing.
                if (context.CurrentSelectionSet.Objects.Count != files.Count)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                    return;
                }

                Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState = new CommandState();
                // The same validation as OnUpdate runs again here with a throwaway state, because
                // the selection may have changed since the menu was updated.
                if (!ValidateSelections(context, ref commandState))
                {
                    return;
                }

                // if user deletes one item from history tab go back to the latest version.
                if (context.CurrentSelectionSet.Objects.Count == 1)
                {
                    m_deleteFileViewModel.UpdateOnlySelectionToLatestFileVersion(context.CurrentSelectionSet.Objects[0]);
                }

                // Confirms that user indeed wants to delete the item.
                if (!DeleteUtil.IsConfirmed(context.CurrentSelectionSet.Objects))
                {
                    return;
                }

                // Only the first child of the active control is checked. If it is not a
                // FileViewControl, no version is reactivated after the delete.
                FileViewControl fvc = context.ActiveControl.Control.Controls[0] as FileViewControl;
                if (fvc != null)
                {
                    // The view selection and control are saved before the delete, and only when
                    // the uses tree is the active child.
                    if (fvc.ActiveControl.Controls[0] is Controls.FileUsesTree)
                    {
                        fileVersionToActivate = context.ViewSelectionSet.GetSingleSelection();
                        control = fvc.ActiveExplorerControl;
                    }
                    fvc = null;
                }

                // Delete returns false when the user cancels the parent-folder choice or the
                // restriction dialog. In that case no reactivation takes place.
                bool bActivateOtherVersion = Delete(context);

                // Check whether deleted file was shown in file-version preview control.
                FileExplorerObject fvObject = fileVersionToActivate as FileExplorerObject;
                // The files are compared by master id, so any version of a deleted file counts as
                // viewed. That object no longer exists, so it is not reactivated.
                bool deletedFileWasViewed = (fvObject != null && files.Any(x => x.MasterId.Equals(fvObject.File.MasterId)));
                if (!deletedFileWasViewed)
                {
                    if (bActivateOtherVersion && control != null && fileVersionToActivate != null)
                    {
                        // Update selection to the master (which tracks disk files..)
                        control.Activate(fileVersionToActivate);
                    }
                }

                return;
            }
            catch (Exception exception)
            {
                // This also shows the worker's VaultServiceErrorException, which Delete rethrows
                // after the progress dialog closes.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(exception);
                return;
            }
            finally
            {
                fileVersionToActivate = null;
                control = null;
            }
        }

        /// <summary>
        /// Sets the state of the command.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        /// <param name="commandState">Current state of the command(GRAYED, ENABLED or REMOVED).
        /// New state of the command is returned in this variable.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState)
        {
            // validate selections will updat ethe state
            ValidateSelections(context, ref commandState);
        }

        /// <summary>
        /// Validates whether the current selection is eligible.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        /// <param name="commandState">Current state of the command(GRAYED, ENABLED or REMOVED).
        /// New state of the command is returned in this variable.</param>
        /// <returns>true if the selection is valid</returns>
        private bool ValidateSelections(ExplorerCommandContext context, ref Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState)
        {
            ExplorerSelectionSet selections = context.CurrentSelectionSet;

            // Set command state to visible.
            commandState.Visible = true;

            // If nothing is selected, disable and exit the function
            if (selections == null || selections.Objects.Count == 0)
            {
                commandState.Enabled = false;
                return false;
            }

            // A single invalid object in a mixed selection disables the command for the whole
            // selection.
            if (CommandUtils.HasInvalidObjsInSelectionList(context))
            {
                commandState.Enabled = false;
                return false;
            }

            commandState.Enabled = true;
            return true;
        }

        /// <summary>
        /// Delete the current file or versions of files.
        /// </summary>
        /// <param name="context">ExplorerCommandContext</param>
        /// <returns>true if operation succeeded without error.</returns>
        private bool Delete(ExplorerCommandContext context)
        {
            // This stays null unless the navigation pane has a DocFolder selected. When set, it
            // settles files with several parents, adds the folder to the progress path and is
            // refreshed at the end.
            Connectivity.Services.Document.Folder parentFolder = null;

            if (context.NavSelectionSet != null)
            {
                DocFolder docFolder = context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
                if (docFolder != null)
                {
                    parentFolder = docFolder.Folder;
                }
            }

            // Later steps iterate GetPrunedFiles, not the raw selection, so this call must come
            // first.
            m_deleteFileViewModel.PruneFiles(context.CurrentSelectionSet.Objects);

            // Determine if there are delete restrictions for the files to be deleted.
            // Build a list of restrictions for the files.
            Dictionary<long, Connectivity.Services.Document.Folder> mapMasterIdToParentFolder = new Dictionary<long, Connectivity.Services.Document.Folder>();
            List<Connectivity.Services.Document.File> restrictionFiles = new List<Connectivity.Services.Document.File>();
            List<Connectivity.Services.Document.File> forcedVirtualViewFiles = new List<Connectivity.Services.Document.File>();
            List<Connectivity.Services.Document.Folder> forcedParentViewFolders = new List<Connectivity.Services.Document.Folder>();

            foreach (Connectivity.Services.Document.File file in m_deleteFileViewModel.GetPrunedFiles())
            {
                // Check that the file has only one Parent, otherwise ask the user 
                // which Parent for which the file should be deleted.
                Connectivity.Services.Document.Folder[] parentFolders = file.ParentFolders(ConnectionManager.Instance.Connection);

                // For a file with several parents, the folder being browsed is used if it is one
                // of them. Otherwise the user is asked to choose.
                if (parentFolders.Length > 1)
                {
                    bool foundDeleteParent = false;
                    if (parentFolder != null)
                    {
                        foreach (Connectivity.Services.Document.Folder folder in parentFolders)
                        {
                            if (folder.Equals(parentFolder))
                            {
                                m_deleteFileViewModel.PreForRestrictions(file, new Connectivity.Services.Document.Folder[] { folder }, ref mapMasterIdToParentFolder, ref restrictionFiles, ref forcedParentViewFolders);
                                foundDeleteParent = true;
                                break;
                            }
                        }
                    }

                    if (foundDeleteParent)
                    {
                        continue;
                    }

                    // Cancelling this dialog aborts the whole operation. Only the restriction
                    // lists have been filled by then, and nothing has been deleted.
                    SelectFolder selectFolder = new SelectFolder(file, parentFolders, true);
                    if (selectFolder.ShowDialog() == DialogResult.OK)
                    {
                        m_deleteFileViewModel.PreForRestrictions(file, selectFolder.SelectedFolders.ToArray(), ref mapMasterIdToParentFolder, ref restrictionFiles, ref forcedParentViewFolders);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // A file with zero or one parent passes its parent array through unchanged.
                    m_deleteFileViewModel.PreForRestrictions(file, parentFolders, ref mapMasterIdToParentFolder, ref restrictionFiles, ref forcedParentViewFolders);
                }
            }

            // Check for restriction on the files and files around, to decide to show restriction or not.
            bool unconditional = false;
            // Restrictions cover the collected files and the forced parent folders. The dialog is
            // shown only when there is at least one restriction.
            ArrayList restrictions = m_deleteFileViewModel.GetRestrictions(restrictionFiles, forcedParentViewFolders);
            if (restrictions.Count > 0)
            {
                // Cancel or No stops the delete. Otherwise unconditional holds the user's override
                // choice for the delete itself.
                DialogResult ret = ShowRestrictions(restrictions, restrictionFiles, out unconditional);
                if (ret == DialogResult.Cancel || ret == DialogResult.No)
                    return false;
            }

            // Order the files so that attachments are deleted first.
            List<Connectivity.Services.Document.File> files = m_deleteFileViewModel.ReorderFileArrayList(new List<Connectivity.Services.Document.File>(m_deleteFileViewModel.GetPrunedFiles()), true);
            // DoWork receives only the Argument object, so every input, and the deleted list and
            // exception coming back, go through this one object.
            DeleteFilesData data = new DeleteFilesData();
            data.OrderedFiles = files;
            data.MapMasterIdToParentFolder = mapMasterIdToParentFolder;
            data.CurrentFolder = parentFolder;
            data.Unconditional = unconditional;
            data.DesignVisualizationParent = m_deleteFileViewModel.GetDesignVisualizationParent();
            data.Context = context;
            data.Restrictions = restrictions;
            data.Exception = null;
            using (CommonProgressDlg progressBar = new CommonProgressDlg())
            {
                data.ProgressBarReporter = progressBar;
                // The title starts with the same pattern as the worker's updates: percentage "0",
                // item "1" and the total count.
                progressBar.Text = string.Format(Resource.deleteFilesProgressTitle, "0", "1", files.Count);
                progressBar.Text3 = Resource.deleteFilesProgressLabel3;
                // The handler is attached before ShowDialog, which runs it as the dialog's work.
                progressBar.DoWork += m_progressBar_DoWork;
                progressBar.Argument = data;

                // Show progress bar.
                progressBar.ShowDialog();
            }

            // Handle exceptions.
            if (data.Exception != null)
            {
                // The service error caught in the worker is rethrown here on the calling thread,
                // where OnExecute shows it.
                throw data.Exception;
            }

            // The count is passed only when something was deleted. An empty list records the
            // command without a count.
            if (data.DeletedList.Count == 0)
            {
                TrashBinBaseCommand.RecordCommand("TrashBin.DeleteFile");
            }
            else
            {
                TrashBinBaseCommand.RecordCommand("TrashBin.DeleteFile", data.DeletedList.Count);
            }

            // onUpdate the last parent
            if (parentFolder != null)
            {
                // The navigated parent is updated so its view reflects the removed files.
                context.ChangeList.OnUpdate(new DocFolder(parentFolder), false);
            }

            return true;
        }

        /// <summary>
        /// This builds the warning or error text for the restriction dialog. It returns the dialog
        /// result and whether the override was ticked.
        /// </summary>
        private DialogResult ShowRestrictions(ArrayList restrictions, List<Connectivity.Services.Document.File> restrictFiles, out bool bunconditional)
        {
            bunconditional = false;

            string headingMsg;
            string infoText;
            string warningText;
            string restrictionListing;
            string overrideText = string.Empty;
            string overrideExplanation = string.Empty;

            using (RestrictionsDialog rcd = new RestrictionsDialog(restrictions))
            {
                rcd.ItemsDisplay = true;
                rcd.HasOverride = false;
                rcd.Buttons = RestrictionsDialog.ButtonConfiguration.YesNo;
                rcd.Type = RestrictionsDialog.DialogType.Warning;

                // The item list is shown only when there are several restrictions. A single
                // restriction is named in the info text instead.
                rcd.ItemsDisplay = (restrictions.Count > 1);
                if (restrictions.Count == 1)
                {
                    headingMsg = Resource.deleteFileRestrictionTitle;
                    // This assumes the only entry is a RestrictionGroup whose restricted object is
                    // a File, because its Name is read without a null check.
                    RestrictionGroup rg = restrictions[0] as RestrictionGroup;
                    Connectivity.Services.Document.File restrictFile = rg.GetRestrictedObject() as Connectivity.Services.Document.File;
                    infoText = string.Format(Resource.deleteFileRestrictionInfo, restrictFile.Name);
                }
                else
                {
                    headingMsg = Resource.deleteFileRestrictionTitlePlural;
                    infoText = Resource.deleteFileRestrictionInfoPlural;
                }
                restrictionListing = Resource.deleteFileRestrictionListing;

                // If all the selected files are restricted, the operation is an error only.
                if (restrictions.Count == restrictFiles.Count)
                {
                    warningText = string.Empty;
                    // override only the buttons in the Dialog required
                    rcd.Type = RestrictionsDialog.DialogType.Error;
                    rcd.Buttons = RestrictionsDialog.ButtonConfiguration.Close;
                }
                else
                {
                    warningText = Resource.deleteFileRestrictionWarning;
                }

                // Permanent delete User and Admin can delete a file even though someone else has it checked out.
                if (RequestWrapper.IsUserAllowed(DeleteUtil.DELETE_OVERRIDE))
                {
                    rcd.HasOverride = true;
                    overrideText = Resource.deleteOverride;
                    if (restrictions.Count == restrictFiles.Count)
                    {
                        overrideExplanation = Resource.deleteOverrideError;
                    }
                    else
                    {
                        overrideExplanation = Resource.deleteOverrideWarning;
                    }
                }

                rcd.SetMessagesExplicitWithOverride(headingMsg, infoText, warningText, restrictionListing, overrideText, overrideExplanation);

                DialogResult ret = rcd.ShowDialog();
                // The override checkbox is read after the dialog closes and becomes the caller's
                // unconditional flag.
                bunconditional = rcd.OverrideEnabled;
                return ret;
            }
        }

        /// <summary>
        /// This runs as the progress dialog's work. It deletes each file in order, collects
        /// per-folder batches, deletes those batches and reports removals.
        /// </summary>
        private void m_progressBar_DoWork(System.Object sender, DoWorkEventArgs e)
        {
            DeleteFilesData data = e.Argument as DeleteFilesData;
            Dictionary<Connectivity.Services.Document.Folder, List<Connectivity.Services.Document.File>> deleteBatches =
                new Dictionary<Connectivity.Services.Document.Folder, List<Connectivity.Services.Document.File>>();

            // Without data or a reporter there is nothing to report progress to, so the work is
            // marked cancelled.
            if (data == null || data.ProgressBarReporter == null)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                int i = 0;
                int numFiles = data.OrderedFiles.Count;
                int percentage = 0;

                // Loop through the file ids.
                foreach (Connectivity.Services.Document.File file in data.OrderedFiles)
                {
                    if (data.ProgressBarReporter.CancellationPending)
                    {
                        return;
                    }

                    // The percentage is taken before the increment. With 4 files the updates read
                    // 0/1, 25/2, 50/3 and 75/4, and the final report below sends 100. With zero
                    // files the loop never runs, so there is no division by zero.
                    percentage = i * 100 / numFiles;
                    i++;

                    string headerInfo = string.Format(Resource.deleteFilesProgressTitle, percentage, i, numFiles);

                    string currentPath;
                    if (data.CurrentFolder == null)
                    {
                        currentPath = file.Name;
                    }
                    else
                    {
                        // The path is built with the alternate separator and only feeds the
                        // progress message.
                        currentPath = data.CurrentFolder.FullName + System.IO.Path.AltDirectorySeparatorChar + file.Name;
                    }

                    string progressMessage = string.Format(Resource.deleteFilesProgressLabel, RequestWrapper.FormatUserReadablePath(currentPath, System.IO.Path.AltDirectorySeparatorChar));
                    data.ProgressBarReporter.ReportProgress(percentage, headerInfo, progressMessage, data.ProgressBarReporter.Text2, data.ProgressBarReporter.Text3);

                    // Each file is deleted here or added to deleteBatches by its parent folder,
                    // and completed deletions go into data.DeletedList.
                    m_deleteFileViewModel.DeleteCurrentFile(file, ref data, ref deleteBatches);
                }

                if (data.ProgressBarReporter.CancellationPending)
                {
                    return;
                }

                data.ProgressBarReporter.ReportProgress(100, Resource.deleteFilesFinalProgressLabel);
                foreach (Connectivity.Services.Document.Folder keyParentFolder in deleteBatches.Keys)
                {
                    if (data.ProgressBarReporter.CancellationPending)
                    {
                        return;
                    }

                    List<Connectivity.Services.Document.File> deleteFiles = deleteBatches[keyParentFolder];

                    // Batch deletes always run unconditionally, whatever the user chose in the
                    // restriction dialog.
                    data.Unconditional = true;  // set unconditional to override certain restrictions.
                    m_deleteFileViewModel.DeleteFiles(deleteFiles, keyParentFolder, ref data);
                }
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException ex)
            {
                // handle exception in ShowProgressBar
                data.Exception = ex;
            }
            finally
            {
                // handle the call pushing the updated nodes
                foreach (DeletedFileInfo deleteCompeted in data.DeletedList)
                {
                    // This also runs after cancellation or an error, so every file already deleted
                    // is removed from the views.
                    data.Context.ChangeList.OnRemoval(deleteCompeted.removedFile, deleteCompeted.parentFolder);
                }
            }
        }
    }
}
