/*
 * Adds four explorer commands that archive, or cancel the archiving of, the selected files or
 * folders through DocumentServiceMethods. Each OnUpdate shows a command only when a connection
 * exists, the client is Vault Professional or Vault Office, and the session's vault has archiving
 * enabled. It then requires the selection to be all files or all folders, and enables the command
 * from their ArchiveStatus values. Each OnExecute collects ids, calls the service, then clears the
 * property cache and refreshes navigation so the changed statuses are read again. The file
 * commands add the master ids of design visualization attachments so they follow their primary
 * files, and every exception is shown through Library.ShowError instead of escaping.
 */
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Proxies.Document;
using Connectivity.Services.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;
using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Archives all selected files.
    /// </summary>
    public class ArchiveFileCommand : ExplorerCommand
    {
        public ArchiveFileCommand()
        {
        }

        /// <inheritdoc />
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // Initialize variables.
                var selectionSet = context.CurrentSelectionSet;
                // A null or empty selection returns before any dialog or server call.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count == 0) return;

                // If the selection yields no files, no prompt is shown and nothing is archived.
                List<File> fileList = CommandUtils.GetFileList(selectionSet);

                if (fileList.Any())
                {

                    // Only a Yes answer proceeds; No leaves the server and the view untouched.
                    if (Library.ShowMessage(Connectivity.Explorer.Document.Resource.ArchiveFileMessage, Connectivity.Explorer.Document.Resource.ArchiveFileTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.Generic_YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The request is keyed by master ids: those of the selected files plus
                        // those of their attachments. For example, two files with one attachment
                        // each give four ids, and duplicates are not removed here.
                        var aMasterFileId = fileList.Select(x => x.MasterId);
                        var attachemnts = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(fileList); 
                        // Null entries returned by the attachment lookup are skipped before their
                        // master ids are read.
                        var aSecondaryMasterFileId = attachemnts.Where(x => x != null)
                            .Select(x => x.File.MasterId);
                        var idsToArchive = aMasterFileId.Concat(aSecondaryMasterFileId).ToArray();
                        // The cache clear and navigation refresh below run only after this call
                        // returns; if it throws, the catch shows the error and the view keeps its
                        // old data.
                        DocumentServiceMethods.Instance.ArchiveFilesVersionsByMasterIds(ConnectionManager.Instance.Connection, idsToArchive);
                        
                        // remove properties for these files from the cache so that we'll re-get them
                        FoundationRequestWrapper.ClearPropertyCache();
                        
                        // Refresh the Vault data to reflect the caching that just happened.
                        //  Mark Navigation for rebuild on the next update.
                            ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
                    }
                }
            }
            catch (Exception exception)
            {
                // Reports failures from the attachment lookup or the archive call without letting
                // them leave the command.
                Library.ShowError(exception);
            }
        }

        
        /// <inheritdoc />
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            try
            {
                // Each early return leaves commandState as it was passed in, so this method never
                // sets Visible or Enabled for those cases.
                if (ConnectionManager.Instance.Connection == null)
                    return;
                //This feature only will work in Vault Professional and Vault Office
                if (!ExplorerApp.IsVaultProfessional && !ExplorerApp.IsVaultOffice)
                    return;
                // Archiving is supported only when the vault is enabled for it.
                if (!ConnectionManager.Instance.Connection.WebServiceManager.KnowledgeVaultService.Session.Vault
                        .IsArchiveEnabled)
                    return;
                var ExplorerObjects = context.CurrentSelectionSet?.Objects;
                // Non-file objects become null and are dropped, so comparing the counts requires
                // every selected object to be a FileExplorerObject. With three objects of which
                // two are files, 3 differs from 2 and the method returns. An empty selection gives
                // 0 and 0 and passes.
                var Explorerobject = ExplorerObjects?.ToArray().Select(x => x as FileExplorerObject).Where(y => y != null);

                if (ExplorerObjects == null || Explorerobject == null || ExplorerObjects.Count != Explorerobject.Count())
                    return;
                commandState.Visible = true;
                // The command stays visible but disabled if any selected file already has a status
                // other than NONE, for example ARCHIVE_CANDIDATE.
                if (Explorerobject.Any(x => x.File.ArchiveStatus != ArchiveStatus.NONE))
                    return;
                commandState.Enabled = true;
            }
            catch (Exception exception)
            {
                // An exception while reading the connection or selection shows an error, and the
                // state keeps whatever was set before the failure.
                Library.ShowError(exception);
            }
        }
    }



    /// <summary>
    /// Cancels archiving of all selected files.
    /// </summary>
    public class CancelArchiveFileCommand : ExplorerCommand
    {
        public CancelArchiveFileCommand()
        {
        }

        /// <inheritdoc />
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                var selectionSet = context.CurrentSelectionSet;
                // A null or empty selection returns before any server call.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count == 0) return;

                List<File> fileList = CommandUtils.GetFileList(selectionSet);

                if (fileList.Any())
                {
                    // Current records are fetched from the server by master id, so the candidate
                    // check below uses fresh statuses rather than those held by the explorer
                    // objects.
                    var aMasterFileId = fileList.Select(x => x.MasterId);
                    var filesList = Connectivity.Proxies.Document.DocumentServiceMethods.Instance.GetFilesByMasterIds(ConnectionManager.Instance.Connection, aMasterFileId.ToArray());
                    // Only files still marked ARCHIVE_CANDIDATE are kept, flattened across the
                    // returned groups and deduplicated by master id.
                    var archivedFiles = filesList.SelectMany(x => x.Files).Where(y => y.ArchiveStatus == ArchiveStatus.ARCHIVE_CANDIDATE).Select(z => z.MasterId).Distinct();
                    // When no candidate remains, the CancelArchiveNone message is shown and no
                    // restore call is made.
                    if (archivedFiles.Any())
                    {
                        // Attachments are looked up for every selected file, not only for the
                        // candidates, and their master ids are appended.
                        var attachments = RequestWrapper.GetDesignVisualizationAttachmentsRequestWrapper(fileList);
                        var aSecondaryMasterFileId = attachments.Where(x => x != null)
                           .Select(x => x.File.MasterId);
                        var idsToArchive = archivedFiles.Concat(aSecondaryMasterFileId).ToArray();
                        // Despite its variable name, this id list is passed to the restore call,
                        // which clears the candidate state.
                        DocumentServiceMethods.Instance.RestoreArchiveCandidateFilesByMasterIds(ConnectionManager.Instance.Connection, idsToArchive);
                        // The confirmation appears before the cache is cleared and the navigation
                        // refreshed.
                        Library.ShowMessage(Resource.CancelArchiveResult, Resource.CancelArchiveFileTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OKOnly);
                        FoundationRequestWrapper.ClearPropertyCache();
                        ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
                    }
                    else
                    {
                        Library.ShowMessage(Resource.CancelArchiveNone, Resource.CancelArchiveFileTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OKOnly);

                    }
                }
            }
            catch (Exception exception)
            {
                // A failure from the lookup, the restore call or the refresh is shown as an error
                // dialog.
                Library.ShowError(exception);
            }
        }

        /// <inheritdoc />
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            try
            {
                // These three checks match ArchiveFileCommand, so both file commands appear under
                // the same conditions.
                if (ConnectionManager.Instance.Connection == null)
                    return;
                //This feature only will work in Vault Professional and Vault Office
                if (!ExplorerApp.IsVaultProfessional && !ExplorerApp.IsVaultOffice)
                    return;
                // Archiving is supported only when the vault is enabled for it.
                if (!ConnectionManager.Instance.Connection.WebServiceManager.KnowledgeVaultService.Session.Vault
                        .IsArchiveEnabled)
                    return;
                var ExplorerObjects = context.CurrentSelectionSet?.Objects;
                var Explorerobject = ExplorerObjects?.ToArray().Select(x => x as FileExplorerObject).Where(y => y != null);
                // As in ArchiveFileCommand, every selected object must be a file explorer object
                // for the command to show.
                if (ExplorerObjects == null || Explorerobject == null || ExplorerObjects.Count != Explorerobject.Count())
                    return;
                commandState.Visible = true;
                // Disabled only when a selected file is already CANCEL_ARCHIVE. Files with NONE
                // still allow it, and OnExecute then filters out anything that is not a candidate.
                if (Explorerobject.Any(x => x.File.ArchiveStatus == ArchiveStatus.CANCEL_ARCHIVE))
                    return;
                commandState.Enabled = true;
            }
            catch (Exception exception)
            {
                Library.ShowError(exception);
            }
        }
    }

    /// <summary>
    /// Archives all selected folders.
    /// </summary>
    public class ArchiveFolderCommand : ExplorerCommand
    {
        public ArchiveFolderCommand()
        {
        }

        /// <inheritdoc />
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // Initialize variables.
                var selectionSet = context.CurrentSelectionSet;
                // A null or empty selection returns before the edition check.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count == 0) return;

                // In Vault Office, a selection containing a design document is rejected with an
                // error before any folder is collected.
                if (ExplorerApp.IsVaultOffice && ExplorerApp.HasDesignDocument(selectionSet))
                {
                    Library.ShowError(Resource.ArchiveMultiVOError, Resource.ArchiveFolderTitle);
                    return;
                }

                List<Folder> folderList = CommandUtils.GetFolderList(selectionSet);

                if (folderList.Any())
                {

                    if (Library.ShowMessage(Connectivity.Explorer.Document.Resource.ArchiveFolderMessage, Connectivity.Explorer.Document.Resource.ArchiveFolderTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.Generic_YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Folders are identified by Id rather than master id, and no attachment
                        // ids are added.
                        var idsToArchive = folderList.Select(x => x.Id).ToArray();
                        // If the service throws, the catch below reports it and the selected nodes
                        // are not marked for rebuild.
                        DocumentServiceMethods.Instance.ArchiveFolders(ConnectionManager.Instance.Connection, idsToArchive);

                        // Every selected object, not just the folders, is passed to the change
                        // list as updated with the flag set to true.
                        foreach (var item in selectionSet.Objects)
                        {
                            // Mark for rebuild on the next update.
                            context.ChangeList.OnUpdate(item as IExplorerObject, true);
                        }

                        // remove properties for these files from the cache so that we'll re-get them
                        FoundationRequestWrapper.ClearPropertyCache();

                        // Refresh the Vault data to reflect the caching that just happened.
                        //  Mark Navigation for rebuild on the next update.
                        ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
                    }
                }
            }
            catch (Exception exception)
            {
                // Reports failures from the archive call or the refresh.
                Library.ShowError(exception);
            }
        }

        /// <inheritdoc />
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            try
            {
                if (ConnectionManager.Instance.Connection == null)
                    return;
                //This feature only will work in Vault Professional and Vault Office
                if (!ExplorerApp.IsVaultProfessional && !ExplorerApp.IsVaultOffice)
                    return;
                // Archiving is supported only when the vault is enabled for it.
                if (!ConnectionManager.Instance.Connection.WebServiceManager.KnowledgeVaultService.Session.Vault.IsArchiveEnabled)
                    return;
                var selectionSet = context.CurrentSelectionSet;
                // Folder count must equal object count, so one non-folder in the selection hides
                // the command.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count < 1 ||
                    CommandUtils.GetFolderList(selectionSet).Count != selectionSet.Objects.Count)
                      return;

                    // Selecting the vault root hides the command even when everything else is an
                    // eligible folder.
                    bool rootSelected = selectionSet.Objects.Cast<IExplorerObject>().Any(eo => eo.ContainedObject is Folder f && f.IsVaultRoot);
                if (rootSelected) return;

                commandState.Visible = true;

                // Enabled only when every selected folder has status NONE; a single folder already
                // marked keeps it disabled.
                if (!CommandUtils.GetFolderList(selectionSet).All(file => file.ArchiveStatus == ArchiveStatus.NONE))
                    return;

                commandState.Enabled = true;
            }
            catch (Exception exception)
            {
                // An exception here shows an error and leaves whatever state was already set.
                Library.ShowError(exception);
            }
        }
    }

    /// <summary>
    /// Cancels archiving of all selected folders.
    /// </summary>
    public class CancelArchiveFolderCommand : ExplorerCommand
    {
        public CancelArchiveFolderCommand()
        {
        }

        /// <inheritdoc />
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // Initialize variables.
                var selectionSet = context.CurrentSelectionSet;
                // A null or empty selection returns before the edition check.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count == 0) return;

                // Same Vault Office design-document block as archiving, using the cancel-specific
                // error text.
                if (ExplorerApp.IsVaultOffice && ExplorerApp.HasDesignDocument(selectionSet))
                {
                    Library.ShowError(Resource.CancelArchiveMultiVOError, Resource.CancelArchiveFolderTitle);
                    return;
                }

                List<Folder> folderList = CommandUtils.GetFolderList(selectionSet);

                if (folderList.Any())
                {
                    // Unlike archiving there is no confirmation prompt. All selected folder ids
                    // are sent, because OnUpdate only enables the command when every one is a
                    // candidate.
                    var idsToRestore = folderList.Select(x => x.Id).ToArray();
                    DocumentServiceMethods.Instance.RestoreArchiveCandidateFolders(ConnectionManager.Instance.Connection, idsToRestore);

                    // The result message appears before the nodes are marked and the view
                    // refreshed.
                    Library.ShowMessage(Resource.CancelArchiveResult, Resource.CancelArchiveFolderTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.OKOnly);

                    // Each selected node is flagged for rebuild so its restored status is shown
                    // after the next update.
                    foreach (var item in selectionSet.Objects)
                    {
                        // Mark for rebuild on the next update.
                        context.ChangeList.OnUpdate(item as IExplorerObject, true);
                    }

                    // remove properties for these files from the cache so that we'll re-get them
                    FoundationRequestWrapper.ClearPropertyCache();

                    // Refresh the Vault data to reflect the caching that just happened.
                    //  Mark Navigation for rebuild on the next update.
                    ExplorerApp.Instance.ExplorerForm.NavigationControl.RefreshControl();
                }
            }
            catch (Exception exception)
            {
                // Reports failures from the restore call or the refresh.
                Library.ShowError(exception);
            }
        }

        /// <inheritdoc />
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            try
            {
                // Connection, edition and archive-enabled checks match the other commands, so all
                // four appear together.
                if (ConnectionManager.Instance.Connection == null)
                    return;
                //This feature only will work in Vault Professional and Vault Office
                if (!ExplorerApp.IsVaultProfessional && !ExplorerApp.IsVaultOffice)
                    return;
                // Cancel Archiving is supported only when the vault is enabled for it.
                if (!ConnectionManager.Instance.Connection.WebServiceManager.KnowledgeVaultService.Session.Vault
                        .IsArchiveEnabled)
                    return;

                 
                 var selectionSet = context.CurrentSelectionSet;
                // All selected objects must be folders, using the same count comparison as
                // ArchiveFolderCommand.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count < 1 || 
                    CommandUtils.GetFolderList(selectionSet).Count != selectionSet.Objects.Count)
                    return;

                // The vault root can never be a target, so selecting it hides the command.
                bool rootSelected = selectionSet.Objects.Cast<IExplorerObject>().Any(eo => eo.ContainedObject is Folder f && f.IsVaultRoot);
                if (rootSelected) return;

                commandState.Visible = true;

                // Enabled only when every selected folder is ARCHIVE_CANDIDATE. A mix of NONE and
                // candidate folders keeps it visible but disabled.
                if (CommandUtils.GetFolderList(selectionSet).Any(folder => folder.ArchiveStatus != ArchiveStatus.ARCHIVE_CANDIDATE))
                    return;

                commandState.Enabled = true;
            }
            catch (Exception exception)
            {
                // An exception here shows an error and leaves the state as set so far.
                Library.ShowError(exception);
            }
        }
    }
}
