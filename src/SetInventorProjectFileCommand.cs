/*
 * Lets the user make a selected Inventor project file (.ipj) their chosen project file for the
 * current server and vault. OnUpdate shows the command only for a single selected file whose name
 * ends in .ipj. OnExecute resolves the file and its parent folder and refuses cloaked items. It
 * also refuses when project-file enforcement is on, and shows the enforced location. Otherwise it
 * builds the file's vault path, sets it as the user choice, saves it to a per-server-and-vault
 * storage path, and clears the cached project-file value.
 */
using System;
using System.Windows.Forms;
using System.IO;

using Connectivity.Explorer.Framework;
using IEntity = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity;
using Connectivity.Services.Document;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Common.Vault;
using Connectivity.Request.Vault.Request.InventorProjectFile;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for SetInventorProjectFile.
    /// </summary>
    /// 
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    public class SetInventorProjectFileCommand : ExplorerCommand
    {
        public SetInventorProjectFileCommand()
        {
            // Set in the constructor so the command takes part in navigation containment from its
            // first use.
            UsesNavContainment = true;
        }

        /// <summary>
        /// OnUpdate.
        /// </summary>
        /// <param name="context">Represents the Command Context for current OnUpdate command.</param>
        /// <param name="commandState">Represents the Command Selection Context for current OnUpdate command.</param>
        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // Hidden by default; only a single .ipj file selection makes it visible and enabled.
            commandState.Visible = false;
            
            if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.Objects.Count != 1)
            {
                return;
            }

            IExplorerObject wrappedEntity = context.CurrentSelectionSet.GetSingleSelection();
            if (wrappedEntity is FileExplorerObject)
            {
                FileExplorerObject fileExplorerObject = wrappedEntity as FileExplorerObject;
                // make sure it's inventor project file.
                FileInfo fileinfo = new FileInfo(fileExplorerObject.File.Name);
                // The extension comparison ignores case, so "Design.IPJ" and "design.ipj" both
                // qualify.
                if (string.Compare(fileinfo.Extension, ".ipj", true) == 0)
                {
                    commandState.Visible = true;
                    commandState.Enabled = true;
                }                
            }
        }

        /// <summary>OnExecute implementation.</summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            Folder folder = null;
            Connectivity.Services.Document.File nextFile = null;
            if (context.CurrentSelectionSet == null || context.CurrentSelectionSet.GetSingleSelection() == null)
                return;
            IExplorerObject selected = context.CurrentSelectionSet.GetSingleSelection();
            // File nodes and file version nodes are both resolved to a file and its parent folder;
            // any other selection ends the command.
            if (selected is FileExplorerObject || selected is FileVersionExplorerObject)
            {
                // Get the single selected file and parentFolder file.
                Connectivity.Common.Utilities.GetSingleSelectedFileAndParentFolder(context, true, out nextFile, out folder);
            } 
            else
            {
                return;
            }

            if (nextFile != null)
            {
                // If file is cloaked, throw an error about it being inaccessible
                if (nextFile.Cloaked)
                {
                    Library.ShowError(Resource.fileIsInaccessible, Resource.errorDlgTitle);
                    return;
                }
            }

            // If folder is cloaked, throw an error also
            if (folder.Cloaked)
            {
                Library.ShowError(Resource.folderIsInaccessible, Resource.errorDlgTitle);
                return;
            }

            // When the server enforces a project file, the user cannot pick their own, and the
            // error shows the enforced location instead.
            bool enforceIpjEnabled = RequestWrapper.GetEnforceInventorProjectFileRequestWrapper();
            if (enforceIpjEnabled)
            {
                string ipjLocation =  RequestWrapper.GetInventorProjectFileLocationRequestWrapper();
                Library.ShowError(string.Format(Resource.setInventorProjectFileCommandError, ipjLocation), null);
                return;
            }

            Connectivity.Services.Document.Folder[] parentFolders = nextFile.ParentFolders(ConnectionManager.Instance.Connection);
            // Uses the first parent folder only; for example, "$/Designs" plus "A.ipj" gives
            // "$/Designs/A.ipj".
            string selectedFileName = parentFolders[0].FullName + "/" + nextFile.Name;
            string serverName = ConnectionManager.Instance.Connection.Server;
            string vaultName = ConnectionManager.Instance.Connection.Vault;

            //for Inventor, we use this file path for storing user specified Ipj file location
            string filePath = VaultPreferences.GetUserProjectStorageFilePath(VaultPreferences.StorageAppType.Inventor,
                VaultPreferences.StorageServerType.ServerAndVault, serverName, vaultName);

            // The path is set first and then saved, so the save request writes the value that was
            // just set to filePath.
            SetUserSpecifiedInventorProjectFile setUserSpecifiedIpjLoc = new SetUserSpecifiedInventorProjectFile(selectedFileName);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(setUserSpecifiedIpjLoc);

            SaveUserSpecifiedInventorProjectFile saveUserSpecifiedIpjLoc = new SaveUserSpecifiedInventorProjectFile(
                filePath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(saveUserSpecifiedIpjLoc);

            //clear the cache to avoid wrong value when call this value after.
            RequestWrapper.ClearInventorProjectFileCacheWrapper();
  
        }
    }
}
