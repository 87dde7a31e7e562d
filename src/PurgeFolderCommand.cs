/*
 * Purges files from the selected folders after a Yes/No confirmation. The command is shown only on
 * Vault Professional or Vault Office with an open connection, and only when every selected object
 * resolves to a folder. Errors in either method are reported in an error dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Services.Document;
using Connectivity.Proxies.Document;

namespace Connectivity.Explorer.Document
{
    public class PurgeFolderCommand : ExplorerCommand
    {
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                var selectionSet = context.CurrentSelectionSet;
                if (selectionSet?.Objects == null || selectionSet.Objects.Count == 0)
                    return;

                var folders = CommandUtils.GetFolderList(selectionSet);
                // Nothing is purged when no folders resolve or the user answers No; all folders go
                // in one call by id.
                if (folders.Any() && Library.ShowMessage(Resource.PurgeFolderMessage, Resource.PurgeFolderTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.YesNo) == DialogResult.Yes)
                {
                    DocumentServiceMethods.Instance.PurgeAllFilesFromFolders(ConnectionManager.Instance.Connection, folders.Select(x => x.Id).ToArray());
                }
            }
            catch (Exception e)
            {
                Library.ShowError(e);
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            try
            {
                if (ConnectionManager.Instance.Connection == null) return;
                // An early return leaves commandState as it came in, so the item is neither made
                // visible nor enabled here.
                if (!ExplorerApp.IsVaultProfessional && !ExplorerApp.IsVaultOffice) return;

                var selectionSet = context.CurrentSelectionSet;
                // For example, three selected objects of which only two resolve to folders gives 2
                // != 3, so the item is not shown.
                if (selectionSet?.Objects == null || selectionSet.Objects.Count < 1 || 
                    CommandUtils.GetFolderList(selectionSet).Count != selectionSet.Objects.Count)
                    return;

                commandState.Visible = true;
                commandState.Enabled = true;
            }
            catch (Exception e)
            {
                Library.ShowError(e);
            }
        }
    }
}
