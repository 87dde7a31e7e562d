/*
 * Permanently deletes the selected trash bin files together with their design visualization
 * attachments. OnExecute blocks non-administrators while the trash bin is disabled, validates the
 * selection and asks for confirmation before calling Delete. Delete builds a file list without
 * duplicates and a map from each file's master id to its parent folder, then hands both to
 * m_progressBar_DoWork through a DeleteFilesData passed to a CommonProgressDlg. The worker deletes
 * the files one at a time and reports progress. If it catches a service error, it stores it in the
 * data, and Delete rethrows it after the dialog closes so that OnExecute shows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Specifies permanently deleting content in trash bin
    /// </summary>
    public class TrashBinPermanentlyDeleteFileCommand : TrashBinEntityBaseCommand
    {
        /// <summary>
        /// On Execution, confirms the permanent deletion of the selected file(s) and deletes them
        /// together with their design visualization attachments
        /// </summary>
        /// <param name="context">Explorer command context</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // The enabled status is refreshed before it is read, so the permission check and
                // the final navigation refresh both use the state seen at the start of the
                // command.
                TrashBinType.TrashBinNode.RefreshEnabledStatus();
                var isTrashBinEnabled = TrashBinType.TrashBinNode.IsEnabled;

                // NOTE: Administrators can always delete. If the trash bin is disabled, it can still have files in it that we can delete 
                //       except the require an unhide operation.
                if (!isTrashBinEnabled && !ConnectionManager.Instance.IsActiveUserAdministrator)
                {
                    // Only non-administrators stop here; an administrator goes on even when the
                    // trash bin is disabled.
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.TrashBinDisabled_DeleteUnavailable_Message, Resource.TrashBinDisabled_DeleteUnavailable_Title);
                    return;
                }

                // Define the properties of the commmand
                ExplorerCommand.CommandState commandState = new ExplorerCommand.CommandState();
                // Only the boolean result decides whether deletion proceeds; the command state
                // filled in here is not used afterwards.
                bool isValidSelection = ValidateSelections(context, ref commandState);

                if (isValidSelection)
                {
                    IEnumerable<IExplorerObject> delObjs = context.CurrentSelectionSet.Objects;
                    // Declining the confirmation skips deletion, but execution still reaches the
                    // navigation refresh below.
                    bool result = DeleteUtil.ConfirmPermanentDelete(context.CurrentSelectionSet.Objects);
                    if (result)
                    {
                        // Delete throws when the worker caught a service error, so the command is
                        // not recorded then and the catch below shows the error instead.
                        bool delSucceed = Delete(context);
                        TrashBinBaseCommand.RecordCommand(TrashBinBaseCommand.ADP_PermanentlyDeleteFile);

                    }
                }

                // Refresh the NavigationControl if TrashBin is still disabled for Admins
                if (!isTrashBinEnabled)
                {
                    // isTrashBinEnabled is the value read at the start, so this runs whether or
                    // not anything was deleted.
                    ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
                }
            }
            catch (Exception exception)
            {
                // Errors from validation, from the attachment and folder lookups, and the worker's
                // rethrown error all end here as an error dialog.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(exception);
            }
        }

        bool Delete(ExplorerCommandContext context)
        {
            Connection connection = ConnectionManager.Instance.Connection;
            // The cast assumes every selected object is a TrashBinFile.
            List<File> files = new List<File>(GetSelectedObjects(context.CurrentSelectionSet).Cast<TrashBinFile>().Select(t => t.File));
            List<FileVersion> designVisFileVersions = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(files);
            // Attachments are appended after the selected files, and null entries in the returned
            // list are skipped.
            files.AddRange(designVisFileVersions.Where(t => t != null).Select(t => t.File));
            // A file that is both selected and returned as an attachment appears once, so it is
            // deleted only once.
            List<File> orderedFiles = new List<File>(files.Distinct());

            // Each file's parent folder is resolved here, before the dialog opens, so the worker
            // only has to look it up.
            Dictionary<long, Folder> mapMasterIdToParentFolder = new Dictionary<long, Folder>();
            Dictionary<long, Folder> mapFolderIdToFolder = new Dictionary<long, Folder>();
            foreach (File file in orderedFiles)
            {
                Folder currentFolder;
                // When a file's FolderId is already a key, the ParentFolders server call is
                // skipped; for example, three files in one cached folder need one call.
                if (!mapFolderIdToFolder.TryGetValue(file.FolderId, out currentFolder))
                {
                    Folder[] foldersFileParentLinkList = file.ParentFolders(connection);
                    // If no parent is returned, currentFolder stays null because TryGetValue sets
                    // it to null, and null is stored for that master id.
                    if (foldersFileParentLinkList.Length >= 1)
                    {
                        currentFolder = foldersFileParentLinkList[0];
                        mapFolderIdToFolder[currentFolder.Id] = currentFolder;
                    }
                }

                // The map is keyed by master id, so a later file with the same master id replaces
                // the earlier entry.
                mapMasterIdToParentFolder[file.MasterId] = currentFolder;
            }

            DeleteFilesData data = new DeleteFilesData();
            data.OrderedFiles = orderedFiles;
            data.MapMasterIdToParentFolder = mapMasterIdToParentFolder;
            // With CurrentFolder null, the worker's progress label shows only the file name.
            data.CurrentFolder = null;
            data.Context = context;
            data.Exception = null;
            using (CommonProgressDlg progressBarReporter = new CommonProgressDlg())
            {
                data.ProgressBarReporter = progressBarReporter;
                // The initial title shows 0 percent for item 1 of the total.
                progressBarReporter.Text = String.Format(Resource.deleteFilesProgressTitle, 0, 1, files.Count);
                progressBarReporter.Text3 = Resource.deleteFilesProgressLabel3;
                // The handler is attached before ShowDialog, and Argument is what the handler
                // receives as e.Argument.
                progressBarReporter.DoWork += m_progressBar_DoWork;
                progressBarReporter.Argument = data;

                // Display the progress bar dialog
                progressBarReporter.ShowDialog();
            }

            // The worker cannot throw to this caller, so its captured error is rethrown here after
            // the dialog closes; the node is refreshed only when there was no error.
            if (data.Exception != null)
            {
                throw data.Exception;
            }
            else
            {
                OnNotifyRefreshNode(context);
            }

            return true;
        }

        private void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            // Make sure we have data that we need
            DeleteFilesData data = e.Argument as DeleteFilesData;
            // Without data or a reporter, the work is cancelled before any file is deleted.
            if (data == null || data.ProgressBarReporter == null)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                int done = 0;
                int nbFiles = data.OrderedFiles.Count;
                int percentage = 0;
                foreach (File file in data.OrderedFiles)
                {
                    // Check for a cancellation request from the user
                    if (data.ProgressBarReporter.CancellationPending == true)
                    {
                        // Cancellation is checked before each file, so files already deleted stay
                        // deleted and the loop stops before the next one.
                        return;
                    }

                    // Update the Progress...
                    percentage = done * 100 / nbFiles;
                    // The percentage uses done before the increment, so it counts finished files:
                    // with 4 files, the first shows 0% as item 1 and the last shows 75% as item 4,
                    // and 100% is reported after the loop.
                    done++;

                    // Update the Progress Form
                    string lbl1 = String.Format(Resource.deleteFilesProgressTitle, percentage, done, nbFiles);
                    // The folder prefix, when present, is joined with the alternate separator '/'
                    // and passed to FormatUserReadablePath with that same character.
                    string fileFullName = data.CurrentFolder == null ? file.Name : String.Format("{0}{1}{2}", data.CurrentFolder.FullName, System.IO.Path.AltDirectorySeparatorChar, file.Name);
                    string lbl2 = String.Format(Resource.deleteFilesProgressLabel, RequestWrapper.FormatUserReadablePath(fileFullName, System.IO.Path.AltDirectorySeparatorChar));
                    // Text2 and Text3 are passed back unchanged, so only the first two lines
                    // change per file.
                    data.ProgressBarReporter.ReportProgress(percentage, lbl1, lbl2, data.ProgressBarReporter.Text2, data.ProgressBarReporter.Text3);

                    // Deleting the file
                    Folder foldersFileParentFiled = data.MapMasterIdToParentFolder[file.MasterId];
                    // Delete added a map entry for every file in OrderedFiles, so the lookup above
                    // finds one, though its folder may be null.
                    RequestWrapper.TrashBinDeleteFileRequestWrapper(file, foldersFileParentFiled);
                    data.DeletedList.Add(new DeletedFileInfo
                    {
                        removedFile = new FileExplorerObject(file),
                        parentFolder = new DocFolder(foldersFileParentFiled)
                    });

                }

                // A cancel that arrives after the last file skips only the final 100% report.
                if (data.ProgressBarReporter.CancellationPending == true)
                {
                    return;
                }

                data.ProgressBarReporter.ReportProgress(100, Resource.deleteFilesFinalProgressLabel);
            }
            catch (VaultServiceErrorException ex)
            {
                // Only this exception type is stored for Delete to rethrow, and files after the
                // failing one are not attempted.
                data.Exception = ex;
            }

        }

        protected override IExplorerObject ConvertToExplorerObject(object entity)
        {
            // Anything that is not a TrashBinFile becomes null.
            return entity as TrashBinFile;
        }

    }
}
