using System;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Resolve.ResolveHelper;
namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Menu command that jumps to the folder holding a selected file or file version.
    /// </summary>
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    public class GoToFolderCommand : ExplorerCommand
    {
        public GoToFolderCommand() : base() { }

        /// <summary>
        /// Command to go to the folder that contains the selected file
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            PerformanceLoggingUtil.LogPerformanceMessage("GoToFolderCommand_OnExecute_Start");
            try
            {
                if (context == null || context.CurrentSelectionSet == null)
                {
                    return;
                }
                            
                //First update all Explorer Objects in the selection set for the upto date info
                ExplorerSelectionSet selset = context.CurrentSelectionSet;
                // Refreshed from the server; objects no longer present in the vault are left out
                // of the returned list.
                List<FileVersion> selectedFileVersions = CommandUtils.RefreshFileVersionListFromSelectionSet(selset);

                // A shorter list means some selected items were deleted elsewhere, so the command
                // stops rather than navigate with stale data.
                if (selset.Objects.Count != selectedFileVersions.Count)
                {
                    //Some items are removed permanently from the vault from other client
                    Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);                    
                    return;
                }

                // Only the first file is used; with the count check above the list is non-empty
                // here.
                Execute(context, selectedFileVersions[0]);

                // Recorded only after navigation returns without throwing.
                CIPService.GetInstance().RecordCommandExecuted("Vault.GoTo.Folder", CommandContext.ShortcutObjectMenu);
            }
            catch (Exception e)
            {
                Library.ShowError(e);
            }
        }

        public void Execute(ExplorerCommandContext context, FileVersion selectedFileVersion)
        {
            if (selectedFileVersion == null)
            {
                return;
            }

            //This should not happen since this command would not be enabled if the VDF file object is cloaked
            //However, if that happened somehow, the user would be notified with this message
            if (selectedFileVersion.File.Cloaked)
            {
                Library.ShowError(Resource.fileIsInaccessible, Resource.errorDlgTitle);
                return;
            }

            // Navigating to the file object opens its parent folder with the file selected.
            FileExplorerObject obj = new FileExplorerObject(selectedFileVersion.File);

            FrameworkUtils.GoToUrlObject(obj);



        }


        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;

            // Enabled is never reset to false here, so it keeps whatever state the caller passed
            // in when no single file is selected.
            if (CommandUtils.GetSingleSelectedFile(context, true) != null)
            {
                commandState.Enabled = true;
            }
        }
    }
}
