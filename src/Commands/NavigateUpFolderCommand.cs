/*
 * A navigation command that moves the explorer's navigation selection from the single selected
 * folder to its parent. OnUpdate shows the command and enables it only when a single folder is
 * selected and it is not the "$" folder.
 */
using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation;
using ConnectivityApp = Connectivity.Application.VaultBase;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.Commands
{
    /// <summary>
    /// NavigateUpFolder command moves the explorer form to open 
    /// the parent folder of the current folder.
    /// </summary>
    public class NavigateUpFolderCommand : ExplorerCommand
    {
        public override void OnExecute(ExplorerCommandContext context)
        {
            // Anything other than exactly one selected DocFolder gives null, and the command then
            // does nothing.
            DocFolder curFolder = context.NavSelectionSet.GetSingleSelection() as DocFolder;
            if (curFolder != null)
            {
                DocFolder parentFolder = null;
                // When the folder was reached through a link whose parent is a Folder, that parent
                // is used. Otherwise the parent is requested for the folder over the current
                // connection.
                if (curFolder.Folder.LinkInfo != null && curFolder.Folder.LinkInfo.Parent is Folder)
                    parentFolder = new DocFolder(curFolder.Folder.LinkInfo.Parent as Folder);
                else
                    parentFolder = new DocFolder(curFolder.Folder.GetParentFolder(ConnectivityApp.ConnectionManager.Instance.Connection));
                
                // Navigating is done purely by changing the navigation control's selection to the
                // parent, with null as the second argument.
                ExplorerApp.Instance.ExplorerForm.NavigationControl.SetSelection(parentFolder, null);
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // If the form, the navigation control or its active group is not available yet, it
            // returns without touching commandState, so the state keeps whatever values the caller
            // passed in.
            if (ExplorerApp.Instance.ExplorerForm == null || ExplorerApp.Instance.ExplorerForm.NavigationControl == null || 
                ExplorerApp.Instance.ExplorerForm.NavigationControl.ActiveGroup == null)
                return;

            if (context == null || context.NavSelectionSet == null)
                return;
            
            DocFolder curFolder = context.NavSelectionSet.GetSingleSelection() as DocFolder;

            commandState.Visible = true;
            // A folder whose full name is "$" is treated as having no parent, so the command stays
            // visible but disabled there.
            commandState.Enabled = curFolder != null && curFolder.Folder.FullName != "$";
        }
    }
}
