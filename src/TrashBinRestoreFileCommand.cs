/*
 * Restores the selected trash bin files together with their design visualization attachments.
 * Non-administrators are stopped while the trash bin is disabled. The selected files and their
 * attachments are sent, without duplicates, in one restore request, and the count of restored
 * files is recorded. The trash bin node is refreshed whether or not the request succeeds.
 * ConvertToExplorerObject rejects design visualization files, which otherwise come back only as
 * attachments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    public class TrashBinRestoreFileCommand : TrashBinEntityBaseCommand
    {
        public override void OnExecute(ExplorerCommandContext context)
        {
            // The status is refreshed before it is read, so both the permission check and the
            // final navigation refresh use this value.
            TrashBinType.TrashBinNode.RefreshEnabledStatus();
            var isTrashBinEnabled = TrashBinType.TrashBinNode.IsEnabled;

            // NOTE: Administrators can always restore. If the trash bin is disabled, it can still have files in it that we can restore
            //       except the require an unhide operation.
            if (!isTrashBinEnabled && !ConnectionManager.Instance.IsActiveUserAdministrator)
            {
                // Administrators pass this check and can restore even when the trash bin is
                // disabled.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.TrashBinDisabled_DeleteUnavailable_Message, Resource.TrashBinDisabled_DeleteUnavailable_Title);
                return;
            }

            ExplorerSelectionSet currentSelectionSet = context.CurrentSelectionSet;
            // An empty or null selection skips the restore but still reaches the navigation
            // refresh at the end.
            if (currentSelectionSet != null && currentSelectionSet.Objects.Any())
            {
                List<IExplorerObject> selectedObjects = this.GetSelectedObjects(currentSelectionSet);
                // Objects for which ConvertToExplorerObject returns null are expected to be
                // missing here.
                if (selectedObjects != null && selectedObjects.Count != 0)
                {
                    // Convert the selected IExplorebj's to TrashBinFile objects
                    List<File> files = new List<File>(selectedObjects.Cast<TrashBinFile>().Select(t => t.File));
                    // With designvislization attachments
                    List<FileVersion> designVisFileVersions = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(files);
                    // Attachments of the selected files are added, and null entries in the
                    // returned list are skipped.
                    files.AddRange(designVisFileVersions.Where(t => t != null).Select(t => t.File));

                    List<File> restoredFiles = null;
                    try
                    {
                        // Distinct keeps a file that is both selected and an attachment from being
                        // sent twice; the count recorded is the number the server reports as
                        // restored.
                        restoredFiles = RequestWrapper.TrashBinRestoreFilesRequestWrapper(files.Distinct().ToArray());

                        // Record command usage into analytics
                        RecordCommand(TrashBinBaseCommand.ADP_RestoreFile, restoredFiles.Count);
                    }
                    catch (Exception ex)
                    {
                        // Handle any errors
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex);
                    }
                    finally
                    {
                        // Refresh the trash bin view
                        OnNotifyRefreshNode(context);
                    }
                }
            }

            // Refresh the NavigationControl if TrashBin is still disabled for Admins
            if (!isTrashBinEnabled)
            {
                // This runs for administrators who restored while the bin was disabled, based on
                // the status read at the start.
                ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
            }
        }

        protected override IExplorerObject ConvertToExplorerObject(object entity)
        {
            var trashBinFile = entity as TrashBinFile;
            // Design visualization files are rejected even when selected directly, so they are
            // restored only as attachments of other files.
            if (trashBinFile == null || trashBinFile.File.ServerState.FileClass == Autodesk.Connectivity.WebServices.FileClassification.DesignVisualization)
            {
                return null;
            }

            return trashBinFile;
        }
    }
}
