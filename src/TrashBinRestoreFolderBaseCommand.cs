using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Forms;
using Folder = Connectivity.Services.Document.Folder;
using User = Autodesk.Connectivity.WebServices.User;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Specifies the restore folder for both with and without content
    /// </summary>
    public abstract class TrashBinRestoreFolderBaseCommand : TrashBinEntityBaseCommand
    {
        /// <summary>
        /// Abstrat property to consider content while restoring
        /// </summary>
        protected abstract bool IncludeContents { get; }

        /// <summary>
        /// On executing restore command, restores or optionally restores the folder's content. 
        /// In Vault Office, restoring with content is refused with an error message when the folders contain design files
        /// </summary>
        /// <param name="context">The explorer command context</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet currentSelectionSet = context.CurrentSelectionSet;
            // An empty or missing selection does nothing and triggers no refresh.
            if (currentSelectionSet == null || !currentSelectionSet.Objects.Any()) return;

            List<IExplorerObject> selectedObjects = this.GetSelectedObjects(currentSelectionSet);
            if (selectedObjects == null || selectedObjects.Count == 0) return;

            // Convert the selected IExplorebj's to TrashBinFolder objects
            Folder[] folders = selectedObjects.Cast<TrashBinFolder>().Select(t => t.Folder).ToArray();
            // This check applies only to Vault Office when contents are included; a restore
            // without contents skips it.
            if (Explorer.Framework.ExplorerApp.IsVaultOffice && IncludeContents)
            {
                if (FolderContainsDsgnFiles(folders))
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.moveCommonFolderVOError, Resource.TrashBinDisabled_RestoreUnavailable_Title);
                    return;
                }

            }
            try
            {
                // IncludeContents decides whether folder contents come back with the folders, and
                // it also picks which analytics command name is recorded.
                List<Folder> restoredFolders = RequestWrapper.TrashBinRestoreFoldersRequestWrapper(folders, IncludeContents);
                string command = IncludeContents ? TrashBinBaseCommand.ADP_RestoreFolderWithContent : TrashBinBaseCommand.ADP_RestoreFolder;
                RecordCommand(command, restoredFolders.Count);
            }
            catch (Exception e)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(e);
            }
            finally
            {
                // The node is refreshed whether the restore succeeded or failed, so a partial
                // server-side restore still shows up.
                OnNotifyRefreshNode(context);
            }
        }

        protected override IExplorerObject ConvertToExplorerObject(object entity)
        {
            // Non-folder entities map to null and so drop out of the selection.
            return entity as TrashBinFolder;
        }

    }
}
