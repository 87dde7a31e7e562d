/*
 * Opens a properties dialog for a DocFolder taken from the current selection. After the dialog
 * returns OK, it refreshes the working folder and, when permissions changed, clears caches and
 * redraws navigation before reporting the folder as updated. OnUpdate shows and enables the
 * command only while GetSingleSelection yields a DocFolder.
 */
using System.Windows.Forms;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using Connectivity.Foundation;
using Connectivity.Services.Document;
using AppLocalizer = Connectivity.Explorer.Document.Resource;

namespace Connectivity.Explorer.Document
{
    public class FolderPropertiesCommand : ExplorerCommand
    {
        public FolderPropertiesCommand()
        {
            
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // When GetSingleSelection gives null or something other than a DocFolder, as yields
            // null and the command does nothing.
            var folder = context.CurrentSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            if (folder != null)
            {
                
                var form = new FolderPropertiesForm(new FolderProperties(folder.Folder));
                // Any result other than OK skips every refresh and the change report, and goes
                // straight to disposing the form.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    CurrentWorkingFolder.RaiseWorkingFolderRefreshed();

                    // Caches are reloaded only when the dialog reports a permission change and a
                    // view control exists.
                    if (form.IsPermissionChanged() && ExplorerApp.Application.ExplorerForm.ViewControl != null)
                    {
                        FoundationRequestWrapper.ClearPropertyCache();
                        // Only a vault root also reloads the folder cache, before the navigation
                        // pane redraws.
                        if (folder.Folder.IsVaultRoot)
                        {
                            RequestWrapper.RefreshFolderCache();
                        }
                        ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                    }

                   
                    // Reports the folder as updated after every OK, whether or not permissions
                    // changed.
                    context.ChangeList.OnUpdate(folder, false);
                }
                form.Dispose();
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // Starts hidden and disabled, so a null selection set leaves the command unavailable.
            commandState.Visible = false;
            commandState.Enabled = false;

            if(context.CurrentSelectionSet == null) return;
            var folder = context.CurrentSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            commandState.Visible = folder != null;
            commandState.Enabled = folder != null;
        }
    }
}
