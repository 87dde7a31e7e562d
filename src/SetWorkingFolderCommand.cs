/*
 * Lets the user choose a local working folder for a vault folder and stores the choice in the
 * application's CurrentWorkingFolder for the current connection. In root-only mode, the default,
 * the mapping is read and written under the fixed key "$"; otherwise it uses the selected folder's
 * full name. A preset check stops the command with an error when the server enforces the working
 * folder. OnExecute and OnUpdate both depend on the navigation selection yielding a single
 * DocFolder, whose Folder is passed to OnSetWorkingFolder.
 */
using System;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Dialogs;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for SetWorkingFolderCommand.
    /// </summary>
    [NavEnvironment(Type = typeof(DocFolder))]
    public class SetWorkingFolderCommand : ExplorerCommand
    {
        /// <summary>
        /// True unless the bool constructor is called with true; it decides both the storage key
        /// and the dialog description.
        /// </summary>
        private bool m_bRootOnly = true;

        public SetWorkingFolderCommand()
        {
        }

        public SetWorkingFolderCommand(bool bAllowAllFolders)
        {
            if (bAllowAllFolders)
            {
                m_bRootOnly = false;
            }
        }

        /// <summary>
        /// Do Upper-Level preset check
        /// </summary>
        /// <returns>true to continue, false to stop</returns>
        public static bool SetWorkingFolderPreCheck()
        {
            // When enforcement is on, an error is shown and false is returned so callers stop
            // before opening any dialog.
            bool enforceWorkingFolder = RequestWrapper.GetEnforceWorkingFolderRequestWrapper();
            if (enforceWorkingFolder == true)
            {
                Library.ShowError(Resource.workingFolderPreset, Resource.setWorkingFolderError);
                return false;
            }

            return true;
        }

        public void OnSetWorkingFolder(Folder activeFolder)
        {
            // The preset check runs first, so its error appears even when activeFolder is null.
            if ( ! SetWorkingFolderPreCheck() || activeFolder == null )
            {
                return;
            }
            string strLocalPath;
            if (m_bRootOnly)
            {
                strLocalPath = "$";
            }
            else
            {
                strLocalPath = activeFolder.FullName;
            }
            using (FolderBrowserDialogEx folderBrowserDialogEx = new FolderBrowserDialogEx())
            {
                CurrentWorkingFolder currentWorkingFolder = VaultExplorerAppBase.Instance.CurrentWorkingFolder;

                // An existing mapping under the same key preselects the dialog; a null or empty
                // result leaves the dialog's default path.
                string oldDir = currentWorkingFolder.Retrieve(ConnectionManager.Instance.Connection, strLocalPath);

                if (oldDir != null && oldDir != string.Empty)
                {
                    folderBrowserDialogEx.SelectedPath = oldDir;
                }

                if (m_bRootOnly)
                {
                    folderBrowserDialogEx.Description = Resource.setRootWorkingFolderTo;
                }
                else
                {
                    folderBrowserDialogEx.Description = Resource.setWorkingFolderTo;
                }

                if (folderBrowserDialogEx.ShowDialog(null) == DialogResult.OK)
                {
                    // A chosen path is saved only if it is valid and not under Autodesk Drive
                    // control. After saving, the refresh event is raised so anything listening can
                    // reload working-folder state.
                    if (Connectivity.Common.Utilities.IsFolderValid(folderBrowserDialogEx.SelectedPath) && 
						!AutodeskDriveUtils.IsPathUnderAutodeskDriveControl(folderBrowserDialogEx.SelectedPath))
                    {
                        currentWorkingFolder.Add(ConnectionManager.Instance.Connection, strLocalPath, folderBrowserDialogEx.SelectedPath);
                        CurrentWorkingFolder.RaiseWorkingFolderRefreshed();
                    }
                    else
                    {
                        Library.ShowError(Resource.workingFolderInvalidMessage, Resource.workingFolderInvalidTitle);
                        // After an invalid choice the method calls itself, reopening the dialog
                        // until the user picks a valid path or cancels.
                        this.OnSetWorkingFolder(activeFolder);
                    }
                }
            }
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            if (context.NavSelectionSet == null)
            {
                return;
            }

            DocFolder docFolder = context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            if (docFolder == null)
            {
                return;
            }

            this.OnSetWorkingFolder(docFolder.Folder);
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // Hidden and disabled by default; both turn on only when a single DocFolder is in the
            // navigation selection.
            commandState.Visible = false;
            commandState.Enabled = false;

            if (context.NavSelectionSet == null)
            {
                return;
            }

            DocFolder docFolder = context.NavSelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            if (docFolder == null)
            {
                return;
            }

            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }
}
