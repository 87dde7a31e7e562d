/*
 * Edits the attachments of one selected file by checking it out, showing AttachmentsForm and
 * checking it back in with the new dependencies on OK. On Cancel, or after an error, the checkout
 * is undone. A static multi-site sync provider is set at the start for the checkout call and
 * cleared in the finally block. The order matters: refetch the file, reject it if checked out,
 * check out, edit, then check in or undo.
 */
using System;
using System.Windows.Forms;

using Autodesk.DataManagement.Client.Framework.Library;
using Autodesk.DataManagement.Client.Framework.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Services.Document;
using Connectivity.Common.Vault.Interfaces;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject),
      AppliesToPreviewViewOnly=true)]
    
    public class AttachmentsCommand : ExplorerCommand
    {
        public AttachmentsCommand() { }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // This static provider is passed to the checkout call; the finally block clears it
            // when the command ends.
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

            Folder selectedFolder = null;
            File selectedFile = null;
            AttachmentsForm attachmentsForm = null;
            Connectivity.Explorer.Document.ViewModel.Attachments viewModel = null;
            DialogResult dlgResult = DialogResult.None;

            // Set on the Cancel path before undoing, so the catch block does not undo the checkout
            // a second time if that path throws.
            bool bUndoAlreadyDone = false;

            try
            {
                // This API is guaranteed to have one selected file due to Update()
                if (!Connectivity.Common.Utilities.GetSingleSelectedFileAndParentFolder(context, true, out selectedFile, out selectedFolder))
                {
                    return;
                }

                // File attributes from selectedFile are up-to-date but may not be checked out
                // because double-clicking the file before command didn't check-out the file.
                // We need to refetch the file.
                File file = RequestWrapper.GetLatestFileRequestWrapper(selectedFile);

                // The refetched file, not the selection, decides this, because the selected file's
                // checkout state may be stale.
                if (file.CheckedOut)
                {
                    Library.ShowError(string.Format(Resource.attachFileIsCheckedOut, selectedFile.Name), Resource.errorDlgTitle);
                    return;
                }

                viewModel = new Connectivity.Explorer.Document.ViewModel.Attachments(selectedFolder, (File)selectedFile.Clone());

                try
                {
                    RequestWrapper.CheckoutLatestFileVersionRequestWrapper(viewModel.File,
                        viewModel.Folder,
                        System.Environment.MachineName, // machine
                        string.Empty,               // d_machine
                        Resource.checkoutForAttachments, // comment
                        null,
                         VaultUtils.CommandMultiSiteSyncProvider);
                }
                catch (MultiSyncException)
                {
                    return;
                }

                attachmentsForm = new AttachmentsForm(viewModel);

                if (attachmentsForm.ShowDialog() == DialogResult.OK)
                {
                    // The pre-checkin version supplies the BOM data that is carried into the new
                    // version.
                    FileVersion initialVersion = viewModel.File.FileVersion;
                    // Whether links are broken on checkin is looked up per command from the cache.
                    bool bBreakLink = BreakLinkCmdsCache.Instance.BreakLink(CommandId.ModifyAttachments);
                    RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(
                        viewModel.File,
                        Resource.attachComment,
                        false,
                        null,
                        viewModel.GetDependencies(),
                        initialVersion.BOMData(ConnectionManager.Instance.Connection),
                        false,
                        false,
                        bBreakLink);

                    // This ensures RefreshView() gets the latest values including attachment icons on File.
                    Connectivity.Common.Utilities.ForceFileRefresh(context, new FileExplorerObject(viewModel.File));
                }
                else
                {
                    // Marking Cancel suppresses the error dialog in the catch block if undoing the
                    // checkout throws.
                    dlgResult = System.Windows.Forms.DialogResult.Cancel;
                    bUndoAlreadyDone = true; // flag to stop second undo from occurring

                    if (viewModel.File.CheckedOut)
					{
						RequestWrapper.UndoCheckoutRequestWrapper(viewModel.File, null);
					}
                    new FileExplorerObject(viewModel.File).RefreshState();
                }
            }
            catch (Exception ex)
            {
                if (dlgResult != DialogResult.Cancel)
                { // no error if user clicked Cancel.
                    Autodesk.Connectivity.WebServices.VaultServiceErrorException vse = ex as Autodesk.Connectivity.WebServices.VaultServiceErrorException;
                    // Error code 1003 shows the lost-from-selection message and returns before the
                    // checkout cleanup below.
                    if (vse != null && vse.ErrorCode == 1003)
                    {
                        Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                        return;
                    }
                    else
                    {
                        Library.ShowError(ex, null);
                    }
                }

                // Cleanup runs only when a checkout actually exists and the Cancel path has not
                // already undone it.
                if (viewModel != null && viewModel.File != null && viewModel.File.CheckedOut && !bUndoAlreadyDone)
                {
					RequestWrapper.UndoCheckoutRequestWrapper(viewModel.File, null);
					new FileExplorerObject(viewModel.File).RefreshState();
                }
            }
            finally
            {
                if (attachmentsForm != null)
                {
                    attachmentsForm.Dispose();
                }
                // Clearing the static provider keeps it from reaching later commands.
                VaultUtils.CommandMultiSiteSyncProvider = null;
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {

            // The command stays visible; it is enabled only for a single selected file version
            // whose file is not checked out.
            FileVersion selectedFileVersion = CommandUtils.GetSingleSelectedFileVersion(context, true);

            commandState.Visible = true;
            
            commandState.Enabled = false;
            if (selectedFileVersion != null)
            {
                commandState.Enabled = !selectedFileVersion.File.CheckedOut;
            }
        }
    }
}
