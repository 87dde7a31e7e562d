/*
 * Collects files from the selected files, file versions and folders, including every file in each
 * folder's subfolders, and hands them to MigrateRefIdsManager to fill in missing reference ids.
 * OnUpdate shows and enables the command based on the kind of the first selected object. The
 * allowed kinds depend on whether the application runs as Vault Office.
 */
using System.Collections.Generic;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This command is used to update the reference ids on files that are missing them from prior to being stored in the
    /// VDF. This command is designed to be executed when a user right clicks on one or more folders in explorer.
    /// </summary>
    public class MigrateRefIdsCommand : ExplorerCommand
    {
        public MigrateRefIdsCommand()
        {
            base.UsesNavContainment = true;
        }

        /// <summary>
        /// Folders contribute their own files plus the files of each folder returned by GetFolders.
        /// A file selected both directly and through its folder is added once for each path.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            List<Connectivity.Services.Document.File> files = new List<File>();

            foreach (object obj in context.CurrentSelectionSet.Objects)
            {
                FileExplorerObject fileFolder = obj as FileExplorerObject;

                if (fileFolder != null)
                {
                    files.Add(fileFolder.File);
                }
                else if (obj is FileVersionExplorerObject)
                {
                    // A selected version contributes its owning file, so processing works on the
                    // file rather than on that single version.
                    FileVersionExplorerObject fileVersionFolder = obj as FileVersionExplorerObject;
                    files.Add(fileVersionFolder.FileVersion.File);
                }
                else if (obj is DocFolder)
                {
                    DocFolder folderObject = obj as DocFolder;

                    // add the files in the top level folder
                    files.AddRange(FolderServices.Instance.GetFiles(ConnectionManager.Instance.Connection, folderObject.Folder, File.Attributes.Hidden));

                    // recurse through the subfolders and add any files in them
                    List<Connectivity.Services.Document.Folder> subFolders = FolderServices.Instance.GetFolders(ConnectionManager.Instance.Connection, folderObject.Folder, true);

                    // A null subfolder result is skipped, so a folder with no subfolders still
                    // contributes its top-level files.
                    if (subFolders != null)
                    {
                        foreach (Connectivity.Services.Document.Folder folder in subFolders)
                        {
                            files.AddRange(FolderServices.Instance.GetFiles(ConnectionManager.Instance.Connection, folder, File.Attributes.Hidden));
                        }
                    }
                }
            }

            // The whole collected list is passed in one call, and the manager shows its own
            // progress and result dialogs.
            MigrateRefIdsManager manager = new MigrateRefIdsManager(files);
            manager.MigrateRefIds();
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // An empty or missing selection returns without changing the command state.
            if (context == null || context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects == null ||
                context.CurrentSelectionSet.Objects.Count == 0)
            {
                return;
            }

            if (ExplorerApp.IsVaultOffice)
            {
                // Only the first selected object is checked. In Vault Office, folders do not
                // enable the command.
                commandState.Visible = commandState.Enabled = ((context.CurrentSelectionSet.Objects[0] is FileExplorerObject) || (context.CurrentSelectionSet.Objects[0] is FileVersionExplorerObject));
            }
            else
            {
                commandState.Visible = commandState.Enabled = ((context.CurrentSelectionSet.Objects[0] is DocFolder) || (context.CurrentSelectionSet.Objects[0] is FileExplorerObject) || (context.CurrentSelectionSet.Objects[0] is FileVersionExplorerObject));
            }

            if (context.CurrentSelectionSet.Objects[0] is SaveSearchObject)
            {
                // For a saved search, only Visible is changed, and Enabled keeps the value set
                // above. The search is shown when its type name contains one of the listed names.
                string typeString = (((context.CurrentSelectionSet.Objects[0] as SaveSearchObject).ContainedObject as SearchParameters).Typename);
                commandState.Visible = commandState.Enabled || typeString.Contains("IExplorerObject") || typeString.Contains("FileExplorerObject") || typeString.Contains("DocFolder");
            }
        }
    }
}
