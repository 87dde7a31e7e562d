/*
 * Shows where the selected item lives. When the selection resolves to exactly one folder,
 * OnExecute opens that folder in the explorer through a shortcut, unless it is cloaked. Otherwise
 * it re-reads the selection as file versions and passes the first one to Execute. Execute opens a
 * ShowFoldersDialog for that version unless the file is cloaked. Exceptions during execution are
 * shown to the user rather than thrown on. OnUpdate enables the command for a single selected
 * file, or for one folder selected outside the navigation selection.
 */
using System;
using System.Collections.Generic;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This command allows the user to view the folders and fileversions given the current selection.
    /// </summary>
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectType(Type = typeof(DocFolder))]
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class ShowFoldersCommand : ExplorerCommand
    {
        public ShowFoldersCommand()
        {
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // Start logging.
            PerformanceLoggingUtil.LogPerformanceMessage("ShowFoldersCommand_OnExecute_Start");

            try
            {
                // A null context or selection ends the command silently; the check sits inside the
                // try, so it is covered by the same error handling.
                if (null == context || null == context.CurrentSelectionSet)
                {
                    return;
                }

                ExplorerSelectionSet selectedSelectSet = context.CurrentSelectionSet;
                // This is to compensate for the lack of re-draw of the highlighted nodes in the folder view
                // in case the user clicks the "Show Folders" command from the tool bar.
                CommonApp.Instance.MainForm.Focus();

                List<Folder> folderList = CommandUtils.GetFolderList(selectedSelectSet);
                if (folderList.Count == 1)
                {
                    if (folderList[0].IsCloaked)
                    {
                        Library.ShowError(Resource.folderIsInaccessible, Resource.errorDlgTitle);
                        return;
                    }

                    // Create a shortcut of the selected folder and set item focus on it
                    DocFolder docFolder = new DocFolder(folderList[0]);
                    // Selecting the shortcut moves the explorer to the folder, so no dialog is
                    // used for the folder case.
                    Shortcut shortcut = new Shortcut(docFolder, null);
                    shortcut.Select(null, false);
                }
                else
                {
                    List<FileVersion> fileVersions = CommandUtils.RefreshFileVersionListFromSelectionSet(selectedSelectSet);
                    // A mismatch means some selected objects could not be re-read, so the command
                    // stops instead of showing a partial result.
                    if (selectedSelectSet.Objects.Count != fileVersions.Count)
                    {
                        Library.ShowError(Resource.itemsLostFromSelectionSet, Resource.errorDlgTitle);
                        return;
                    }

                    // Only the first file version is shown, even when several files are selected.
                    Execute(context, fileVersions[0]);
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
        }

        public void Execute(ExplorerCommandContext context, FileVersion selectedFileVersion)
        {
            // Execute is public, so a null version is tolerated and simply returns without any UI.
            if ( null == selectedFileVersion )
            {
                return;
            }

            if ( selectedFileVersion.File.Cloaked )
            {
                Library.ShowError(Resource.fileIsInaccessible, Resource.errorDlgTitle);
                return;
            }

            using ( ShowFoldersDialog dlg = new ShowFoldersDialog(selectedFileVersion) )
            {
                dlg.ShowDialog();
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            commandState.Visible = true;

            List<Folder> folderList = CommandUtils.GetFolderList(context.CurrentSelectionSet);

            // We want to allow the menu item to be enabled if clicked on from the folder view.
            if (null != CommandUtils.GetSingleSelectedFile(context, true))
            {
                commandState.Enabled = true;
            }
            else if (folderList.Count == 1)
            {
                // When the current selection is the navigation selection itself, the folder case
                // hides the item rather than enabling it.
                if (context.CurrentSelectionSet != context.NavSelectionSet)
                {
                    commandState.Enabled = true;
                }
                else
                {
                    commandState.Visible = false;
                }
            }
        }
    }
}
