/*
 * Shared base for trash bin commands. It notifies the explorer change list after entities are
 * removed or the trash bin node changes, refreshing the folder cache each time. It also records
 * command usage, optionally with an entity count, through CIPService. Finally, it decides whether
 * trashed design documents are affected, either inside given folders or anywhere in the trash bin.
 */
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Services.Job;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Connectivity.Explorer.Framework.ExplorerCommand;

namespace Connectivity.Explorer.Document
{
    public abstract class TrashBinBaseCommand : ExplorerCommand
    {
        #region ADP constants

        /// <summary>
        /// Command names and attribute keys passed to RecordCommand.
        /// </summary>
        protected const string ADP_PermanentlyDeleteFile = "TrashBin.PermanentlyDeleteFile";
        protected const string ADP_PermanentlyDeleteFolder = "TrashBin.PermanentlyDeleteFolder";
        protected const string ADP_RestoreFile = "TrashBin.RestoreFile";
        protected const string ADP_RestoreFolder = "TrashBin.RestoreFolder";
        protected const string ADP_RestoreFolderWithContent = "TrashBin.RestoreFolderWithContent";
        protected const string ADP_Empty = "TrashBin.Empty";
        protected const string ADP_TrashBinEntityCount = "TrashBin.EntityCount";
        internal const string ADP_TrashBinDeleteFolder = "TrashBin.DeleteFolder";
        internal const string ADP_TrashBinDeleteFile = "TrashBin.DeleteFile";

        #endregion

        /// <summary>
        /// Notify EAGL that the data has changed.
        /// Invoked by Delete, Restore
        /// </summary>
        /// <param name="context"></param>
        protected void OnNotifyDataChange(ExplorerCommandContext context, List<IExplorerObject> entities)
        {
            // A null list returns before the cache refresh, so nothing is refreshed in that case.
            if (entities == null)
                return;

            // Each entity is reported as removed from under the trash bin node.
            foreach (IExplorerObject node in entities)
                context.ChangeList.OnRemoval(node, TrashBinType.TrashBinNode);

            //cache could be polluted, so we need to clear it.
            RequestWrapper.RefreshFolderCache();
        }

        /// <summary>
        /// Notify EAGL that the TrashBin node has been modified.
        /// Invoked by Empty
        /// </summary>
        /// <param name="context"></param>
        protected void OnNotifyRefreshNode(ExplorerCommandContext context)
        {
            context.ChangeList.OnUpdate(TrashBinType.TrashBinNode, true);

            //cache could be polluted, so we need to clear it.
            RequestWrapper.RefreshFolderCache();
        }

        /// <summary>
        /// The count is written in invariant culture, so 1234 is recorded as "1234" with no group
        /// separator, whatever the user's locale.
        /// </summary>
        internal static void RecordCommand(string commandName, int countFiles)
        {
            Dictionary<string, string> attribs = new Dictionary<string, string>();
            attribs[ADP_TrashBinEntityCount] = countFiles.ToString(System.Globalization.CultureInfo.InvariantCulture);
            RecordCommand(commandName, attribs);
        }

        internal static void RecordCommand(string commandName)
        {
            Dictionary<string, string> attribs = new Dictionary<string, string>();
            RecordCommand(commandName, attribs);
        }

        private static void RecordCommand(string commandName, Dictionary<string, string> attributes)
        {
            // If no CIPService is registered, nothing is recorded and no error is raised.
            CIPService cSvc = ExplorerApp.Application.Services.Get<CIPService>();
            cSvc?.RecordCommandExecutedWithAttributes(commandName, CommandContext.TOOLBAR, attributes);
        }

        /// <summary>
        /// True when a trashed file whose parent folders include one of the given folders, by Id or
        /// by path, is a design document.
        /// </summary>
        protected bool FolderContainsDsgnFiles(Folder[] folders)
        {
            List<Connectivity.Services.Document.File> filesToConsider = RequestWrapper.GetTrashedFilesRequestWrapper(true, true);

            if (filesToConsider == null || filesToConsider.Count == 0)
                return false;

            // The file at index i is paired with parentFolders[i], so this call must return one
            // parent-folder list per file, in the same order.
            List<List<Folder>> parentFolders = RequestWrapper.GetParentFoldersByFilesRequestWrapper(filesToConsider);

            if (parentFolders == null || parentFolders.Count == 0)
                return false;

            List<Connectivity.Services.Document.File> nestedDsgnFiles = new List<Connectivity.Services.Document.File>();

            for (int i = 0; i < parentFolders.Count; i++)
            {
                List<Folder> parentFolder = parentFolders[i];
                // A file counts when any folder in its parent list has the Id of a given folder,
                // or a path that DoesPathExistInGivenVaultFolders finds among them; for example a
                // file with folder Id 5 among its parents counts when folder 5 is in folders.
                if (parentFolder.Any(fldr => folders.Any(folder => folder.Id == fldr.Id) || Connectivity.Common.Utilities.DoesPathExistInGivenVaultFolders(fldr.FullName, folders.ToList())))
                    nestedDsgnFiles.Add(filesToConsider[i]);
            }

            if (nestedDsgnFiles.Count == 0)
                return false;

            if (ContainsDesignFiles(nestedDsgnFiles))
                return true;

            return false;
        }

        /// <summary>
        /// With no list, every trashed file is checked; an empty list gives false because Any finds
        /// nothing.
        /// </summary>
        protected bool ContainsDesignFiles(List<Connectivity.Services.Document.File> filesToDelete = null)
        {
            if(filesToDelete == null)
                filesToDelete = RequestWrapper.GetTrashedFilesRequestWrapper(true, true);

            if (filesToDelete == null)
                return false;

            return filesToDelete.Any(file => ExplorerApp.IsDesiginDocument(file.Name));
        }

    }
}
