using System.Collections.Generic;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using AutodeskLib = DataManagement.Common.Logging;
using Connectivity.Explorer.Foundation.Utils;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Moves folders, files and links into one target folder; any of the three lists may be null or
    /// empty and is then skipped.
    /// </summary>
    internal class MoveObjectsCommand : ExplorerCommand
    {
        public MoveObjectsCommand(Folder targetFolder, List<DocFolder> foldersToMove, List<FileExplorerObject> filesToMove, List<IEntity> linksToMove, bool bFromContextMenu)
        {
            TargetFolder = targetFolder;
            LinksToMove = linksToMove;
            FoldersToMove = foldersToMove;
            FilesToMove = filesToMove;
            FromContextMenu = bFromContextMenu;
        }
        private Folder TargetFolder { get; set; }
        private List<IEntity> LinksToMove { get; set; }
        private List<DocFolder> FoldersToMove { get; set; }
        private List<FileExplorerObject> FilesToMove { get; set; }
        private bool FromContextMenu { get; set; }

        public override void OnExecute (ExplorerCommandContext context)
        {
            bool hasFolders = FoldersToMove != null && FoldersToMove.Count > 0;
            bool hasFiles = FilesToMove != null && FilesToMove.Count > 0;
            bool hasLinks = LinksToMove != null && LinksToMove.Count > 0;
            int numCopiedEntities = 0;
            if (hasFolders) numCopiedEntities += FoldersToMove.Count;
            if (hasFiles) numCopiedEntities += FilesToMove.Count;
            if (hasLinks) numCopiedEntities += LinksToMove.Count;

            // The prompt appears only when the command is not started from the context menu and at
            // least one item is queued; cancelling ends the command before anything moves.
            if (!FromContextMenu && numCopiedEntities > 0)
            {
                // Assigned but never read; it also assumes the navigation selection holds at least
                // one object.
                DocFolder selectedFolder = context.NavSelectionSet.Objects[0] as DocFolder;

                if (Autodesk.DataManagement.Client.Framework.Forms.Library.GetAnswer(PromptIds.MoveToFolderPrompt,
                        new object[] { numCopiedEntities, TargetFolder }, null, null) == Autodesk.DataManagement.Client.Framework.Forms.Currency.PromptAnswer.Cancel)
                {
                    return;
                }
            }

            // Navigation handling for moving contents of the clipboard

            // Ternary operator for the FocusSourceLocation setting determining our focus folder,
            // or leaving it null if FocusSourceLocation is enabled.
            bool focusSource = FocusSourceLocation.Setting;

            // With FocusSourceLocation off, the navigator ends on the target folder; with it on,
            // focus starts null and is set only from a moved folder's parent.
            DocFolder focusFolder = focusSource
                ? null
                : new DocFolder(TargetFolder);

            // This part had to be moved to the beginning of the command to capture the source folder
            // before the contents of the clipboard are iterated after a MoveFolderCommand.
            //
            // Focus handling for moving folders:
            if (hasFolders)
            {
                // Will only enter this block if the FocusSourceLocationSetting is True.
                if (focusSource)
                {
                    // Get current navigator selection
                    IExplorerObject selectedObject = (context.NavSelectionSet as ExplorerSelectionContainer)?.ActiveSelection;
                    DocFolder sourceFolder = selectedObject as DocFolder;

                    // If the "Focus Source" setting is on, check to make sure the user
                    // has copied the selected folder, then grab its parent (the one
                    // currently selected).
                    if (sourceFolder != null)
                    {
                        // Null when the selected folder is not among the folders being moved,
                        // which leaves focus null and skips the later navigation.
                        DocFolder copiedFolder = FoldersToMove.Find(f => f.Id == sourceFolder.Id);

                        // The parent is read before MoveFolderCommand runs, because after the move
                        // it would point at the target folder instead of the source location.
                        focusFolder = ((IExplorerTreenode)copiedFolder)?.GetParent() as DocFolder;
                    }
                }

                MoveFolderCommand mfc = new MoveFolderCommand(TargetFolder, FoldersToMove, false);
                mfc.Execute();
            }

            // Capture a successful MoveShare executed in the context of this command.
            bool sharesMoved = true;
            // Files are moved as shares; the command does not switch folders so that this command
            // alone decides the final selection.
            if (hasFiles)
            {
                var files = new List<Connectivity.Services.Document.File>();
                foreach (FileExplorerObject feo in FilesToMove)
                {
                    files.Add(feo.File);
                }

                MoveShareCommand msc = new MoveShareCommand(TargetFolder, files, false);
                msc.SwitchFolderOnCompletion = false;
                msc.Execute();

                // A failed share move skips both the navigation update and the usage event below,
                // even if folders or links were already moved.
                sharesMoved = msc.MoveSuccess;
            }

            if (hasLinks)
            {
                // The dispatcher holds back the currency change event, so the link move does not
                // refresh the view on its own.
                using (new EntityCurrencyChangeDispatcher())
                {
                    Connectivity.Request.Document.Request.Links.MoveLinks request = new Connectivity.Request.Document.Request.Links.MoveLinks(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, TargetFolder, LinksToMove);

                    Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                }
            }

            // Updating UI and navigation:
            if (sharesMoved)
            {
                // Null when the source setting is on and no selected folder was moved, so the
                // navigator stays where it is.
                if (focusFolder != null)
                {
                    // Refresh navigator control to the focus folder
                    ExplorerApp.Application.ExplorerForm.NavigationControl.SetSelection(focusFolder, null);
                    ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                }

                // Usage event recorded only when the share move succeeds or no files were queued;
                // it reports whether FocusSourceLocation was enabled.
                string waypointCategory = CIPService.Dotify("EDM", "MoveOperation");

                CommonApp.Instance.Services.Get<CIPService>().RecordSimpleWaypoint(
                    waypointCategory,
                    string.Empty,
                    nameof(FocusSourceLocation),
                    focusSource,
                    true);
            }
        }

        /// <summary>
        /// Always visible and enabled; empty selections are handled in OnExecute.
        /// </summary>
        public override void OnUpdate (ExplorerCommandContext context, ref CommandState commandState)
        {
            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }
}
