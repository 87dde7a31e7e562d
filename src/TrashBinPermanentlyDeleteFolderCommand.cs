/*
 * Permanently deletes a trash bin folder after the selection passes validation and the user
 * confirms. In Vault Office, the command refuses when any selected folder contains design files.
 * The delete request runs under a wait cursor and only for a single TrashBinFolder selection,
 * after which the trash bin node is refreshed and usage is recorded. Any exception is shown as an
 * error dialog.
 */
#region "Imports"

using System;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Common.Utils;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Forms;
using Folder = Connectivity.Services.Document.Folder;

#endregion

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Specifies Premanent folder deletion command
    /// </summary>
    public class TrashBinPermanentlyDeleteFolderCommand : TrashBinEntityBaseCommand
    {
        /// <summary>
        /// On Execution, confirms the permanent deletion of the selected folder and deletes it.
        /// In Vault Office, folders containing design files are not deleted
        /// </summary>
        /// <param name="context">Explorer command context</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                ExplorerCommand.CommandState commandState = new ExplorerCommand.CommandState();
                // The command state is filled in but not used; only the boolean gates the command.
                bool isValidSelection = ValidateSelections(context, ref commandState);
                if (!isValidSelection)
                {
                    return;
                }

                ExplorerSelectionSet currentSelectionSet = context.CurrentSelectionSet;
                // Declining returns before anything is recorded.
                if (!DeleteUtil.ConfirmPermanentDelete(currentSelectionSet.Objects))
                {
                    return;
                }
                if(ExplorerApp.IsVaultOffice)
                {
                    // Every selected object is cast to TrashBinFolder, and all of them are checked
                    // even though only a single selection is deleted below.
                    if (FolderContainsDsgnFiles(currentSelectionSet.Objects.Cast<TrashBinFolder>().Select(t => t.Folder).ToArray()))
                    {
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.deleteFileRestrictionInfoPlural, Resource.TrashBinDisabled_DeleteUnavailable_Title);
                        return;
                    }
                }

                // Disposing the changer at the end of the using block restores the cursor,
                // including when the delete throws.
                using (new ControlCursorChanger(Cursors.WaitCursor, ExplorerApp.Application.ExplorerForm))
                {
                    // Make sure we have a single selection
                    TrashBinFolder trashBinFolder = currentSelectionSet.GetSingleSelection(typeof(TrashBinFolder)) as TrashBinFolder;
                    if (trashBinFolder != null)
                    {
                        Delete(context, trashBinFolder.Folder);
                    }
                }

                TrashBinBaseCommand.RecordCommand(TrashBinBaseCommand.ADP_PermanentlyDeleteFolder);
            }
            catch (Exception e)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(e);
            }
        }

        void Delete(ExplorerCommandContext context, Folder folder)
        {
            // A null folder is ignored, so the node is not refreshed.
            if (folder == null)
            {
                return;
            }

            RequestWrapper.TrashBinDeleteFolderRequestWrapper(folder);
            // The refresh runs only if the request returned without throwing; otherwise the
            // exception reaches OnExecute's catch.
            OnNotifyRefreshNode(context);
        }

        protected override IExplorerObject ConvertToExplorerObject(object entity)
        {
            return entity as TrashBinFolder;
        }
    }
}
