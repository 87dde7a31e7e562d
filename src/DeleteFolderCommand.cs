using System;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Derived ExplorerCommand class that implements the DeleteFolder command.
    /// </summary>
    public class DeleteFolderCommand : ExplorerCommand
    {
        /// <summary>
        /// Constructor for DeleteFolderCommand.
        /// </summary>
        public DeleteFolderCommand()
        {
            // The target folder is read from CurrentSelectionSet, not from the navigation
            // containment.
            UsesNavContainment = false;
        }

        /// <summary>
        /// Provides easier access to the Application.
        /// </summary>
        internal static Connectivity.Application.VaultBase.ApplicationClass VaultExplorerAppBase
        {
            get
            {
                return Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance;
            }
        }

        /// <summary>
        /// Executes the delete folder control.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState = new CommandState();
                // Checks the selection again at execution time, since it may have changed since
                // the last OnUpdate.
                if (!ValidateSelections(context, ref commandState))
                {
                    return;
                }

                // Confirms that user indeed wants to delete the item.
                ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
                if (!DeleteUtil.IsConfirmed(selectionSet.Objects))
                {
                    return;
                }

                // Show cursor in busy state while folder delete is performed.
                using (new Connectivity.Common.Utils.ControlCursorChanger(Cursors.WaitCursor,
                                                                           Connectivity.Explorer.Framework.ExplorerApp.Application.ExplorerForm))
                {
                    // The cast is on the single selection of type DocFolder; with none, nothing is
                    // deleted.
                    DocFolder docFolder = (DocFolder)selectionSet.GetSingleSelection(typeof(DocFolder));
                    if (docFolder != null)
                    {
                        Delete(context, docFolder.Folder);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a failure inside Delete, is shown to the user and not
                // rethrown.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(exception);
            }
        }


        /// <summary>
        /// Sets the state of the command.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        /// <param name="commandState">Current state of the command(GRAYED, ENABLED or REMOVED).
        /// New state of the command is returned in this variable.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState)
        {
            ValidateSelections(context, ref commandState);
        }

        /// <summary>
        /// Validates whether the current selection iselligible.
        /// </summary>
        /// <param name="context">ExplorerCommandContext.</param>
        /// <param name="commandState">Current state of the command(GRAYED, ENABLED or REMOVED).
        /// New state of the command is returned in this variable.</param>
        /// <returns>true if the selection is valid.</returns>
        private bool ValidateSelections(ExplorerCommandContext context, ref Connectivity.Explorer.Framework.ExplorerCommand.CommandState commandState)
        {
            // Set command state to visible.
            commandState.Visible = true;

            // If nothing is selected, disable and exit the function
            ExplorerSelectionSet selections = context.CurrentSelectionSet;
            // Returns without setting Enabled, so the incoming state is kept.
            if (selections == null || selections.Objects.Count == 0)
            {
                return false;
            }

            // Check if all selections are valid to perform the delete folder operation.
            DocFolder docFolder = selections.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            if (docFolder == null)
            {
                return false;
            }

            // Since the root folder is not deletable
            // hide the delete command.
            if (docFolder.Folder.ParentId == -1L)
            {
                // A ParentId of -1 marks the root folder, which cannot be deleted, so the command
                // is removed as well as disabled.
                commandState.Enabled = false;
                commandState.Visible = false;
                return false;
            }

            // Valid selection set...
            commandState.Enabled = true;

            return true;
        }

        private void Delete(ExplorerCommandContext context, Connectivity.Services.Document.Folder folder)
        {
            bool unconditional = false;

            if (folder == null)
                return;

            DeleteFolder model = new DeleteFolder(folder);

            // Determine if there is a delete violation exists for the selected folder.
            bool restrictionsOnlyFromPinnedFiles;
            bool bIsAdmin;
            // bIsAdmin comes back from the model; when it is false, the restrictions are treated
            // as coming only from pinned files, and no override is offered for those.
            ArrayList restrictions = model.GetRestrictions(ConnectionManager.Instance.Connection, out bIsAdmin);
            restrictionsOnlyFromPinnedFiles = !bIsAdmin;

            // Some kind of restriction exists which prevent the Deletion on the selected Folder. 
            if (restrictions.Count > 0)
            {
                string headingMsg;
                string infoText;
                string warningText;
                string restrictionListing;
                string overrideField = string.Empty;
                string overrideExplanation = string.Empty;

                using (RestrictionsDialog rcd = new RestrictionsDialog(restrictions))
                {
                    rcd.ItemsDisplay = true;

                    headingMsg = Resource.deleteFolderRestrictionTitle;
                    infoText = string.Format(Resource.deleteFolderRestrictionInfo, folder.Name);
                    warningText = string.Empty;
                    restrictionListing = Resource.deleteFolderRestrictionListing;

                    // The override needs both an admin result from GetRestrictions and the
                    // delete-override permission (id 13).
                    if ((!restrictionsOnlyFromPinnedFiles) &&
                         RequestWrapper.IsUserAllowed(DeleteUtil.DELETE_OVERRIDE)) // Override capability exists for admin.
                    {
                        rcd.HasOverride = true;
                        overrideExplanation = Resource.deleteOverrideError;
                        overrideField = Resource.deleteOverride;
                    }
                    rcd.SetMessagesExplicitWithOverride(headingMsg, infoText, warningText, restrictionListing, overrideField, overrideExplanation);

                    DialogResult dr = rcd.ShowDialog();
                    // Both Cancel and No abort the delete; any other result goes ahead.
                    if (dr == DialogResult.Cancel || dr == DialogResult.No)
                    {
                        return;
                    }

                    // The delete becomes unconditional only when the user turned on the override
                    // in the dialog.
                    unconditional = rcd.OverrideEnabled;
                }
            }

            // Runs before the server delete.
            model.CleanupRegistry();

            // Get the parent before deleting it.
            Connectivity.Services.Document.Folder parentFolder = RequestWrapper.GetParentFolderRequestWrapper(folder);

            // The parent must be fetched before this call, because it can no longer be resolved
            // from a deleted folder.
            int deleteIndex = RequestWrapper.DeleteFolderRequestWrapper(folder, unconditional);
            // The returned index is recorded so the trash bin commands can refer to this delete.
            TrashBinBaseCommand.RecordCommand("TrashBin.DeleteFolder", deleteIndex);

            // Refresh the parent folder.
            parentFolder = RequestWrapper.GetFolderByPathRequestWrapper(parentFolder.FullName, true);

            // call onRemoval to remove the nodes
            context.ChangeList.OnRemoval(new DocFolder(folder), new DocFolder(parentFolder));

            // call onUpdate to change the folder icon to show/hide the + sign
            context.ChangeList.OnUpdate(new DocFolder(parentFolder), true);
        }
    }
}
