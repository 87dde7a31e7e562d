/*
 * Creates local working-folder directories for the selected Vault folders and for all folders
 * nested beneath them. OnUpdate makes the command visible and enabled only when there is a
 * connection, IsVaultOffice is false, IsVaultProfessional is true, and the selection contains at
 * least one folder. OnExecute converts the selected folders to framework Folder objects and passes
 * them as the argument of a progress dialog. The dialog's DoWork handler, OnGettingeFolder_DoWork,
 * expands the hierarchy, maps each folder to a physical path and creates it, recording each
 * failure as a Restriction. OnGettingeFolder_Completed then shows the error, or does nothing on
 * cancel or when there are no failures, or lists the failures in a restrictions dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Currency;

using Connectivity.Explorer.Framework;
using Connectivity.ClientShared.Doc.Request.Util;
using Autodesk.Connectivity.Extensibility.Framework;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;
using Connectivity.Common;
using Connectivity.Application.VaultBase;


namespace Connectivity.Explorer.Document
{
    public class GetFolderCommand : ExplorerCommand
    {
        public GetFolderCommand() 
            : base()
        {
        }

        /// <summary>
        /// Makes the command visible and enables it when folders are selected.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="commandState"></param>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            try
            {
                //If we are not logged in, do nothing.
                if (ConnectionManager.Instance.Connection == null)
                {
                    // Returning here, or at either edition check below, leaves commandState
                    // exactly as the caller passed it in, because nothing has been assigned yet.
                    return;
                }

                if (ExplorerApp.IsVaultOffice)
                {
                    return;
                }

                if (!ExplorerApp.IsVaultProfessional)
                {
                    return;
                }

                bool enable = false;

                ExplorerSelectionSet selection = context.CurrentSelectionSet;

                if (selection != null && selection.Objects.Count > 0)
                {
                    // If GetFolderList finds no folders in the selection, enable stays false, and
                    // the command ends up visible but disabled.
                    enable = CommandUtils.GetFolderList(selection).Count > 0;
                }

                commandState.Visible = true;
                commandState.Enabled = enable;
            }
            catch (Exception e)
            {
                Library.ShowError(e);
            }
        }

        /// <summary>
        /// Execute command
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                //Get the selected object
                ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
                
                if (selectionSet == null || selectionSet.Objects.Count == 0)
                {
                    return;
                }

                Connection connection = ConnectionManager.Instance.Connection;

                // Select is deferred, so the conversion does not run here. It runs each time the
                // sequence is enumerated inside OnGettingeFolder_DoWork, and it repeats for each
                // enumeration there: the Any check and the foreach each run it again.
                IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder> selectedFolders =
                                                                    CommandUtils.GetFolderList(selectionSet).Select(
                                                                    t => VDFConverter.ToVDFFolder(t, connection));


                // Start if worker to perform the operations async
                using (CommonProgressDlg dlg = new CommonProgressDlg(Resource.cmdGetFolderProgressTitle, Resource.cmdGetFolderProgressDesc, true))
                {
                    dlg.DoWork += new DoWorkEventHandler(OnGettingeFolder_DoWork);
                    dlg.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnGettingeFolder_Completed);

                    // OnGettingeFolder_DoWork reads this back from e.Argument with an as-cast.
                    // Anything other than an IEnumerable of framework Folder arrives as null there
                    // and cancels the work.
                    dlg.Argument = selectedFolders;

                    dlg.BringToFront();
                    dlg.ShowDialog();
                }

            }            
            catch (Exception e)
            {
                Library.ShowError(e);
            }            
        }

        /// <summary>
        /// Maps a Vault folder path to its local working-folder path through the current working
        /// folder and connection. Null or empty input returns an empty string without calling
        /// Retrieve. Callers skip empty results, whether they come from this check or from
        /// Retrieve.
        /// </summary>
        private string PhysicalFolderFromLocalFolder(string virtualFolder)
        {
            if (string.IsNullOrEmpty(virtualFolder))
                return string.Empty;

            return VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(ConnectionManager.Instance.Connection, virtualFolder);
        }


        private void OnGettingeFolder_DoWork(object sender, DoWorkEventArgs e)
        {
            IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder> folders = e.Argument as IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder>;

            // If the cast failed or the sequence is empty, the worker cancels before it touches
            // the connection or the folder manager.
            if (folders == null || folders.Any() == false)
            {
                // Cancelling leaves e.Result unset, so the completed handler returns and shows
                // nothing.
                e.Cancel = true;
                return;
            }

            Connection conn = ConnectionManager.Instance.Connection;

            //Get all the child folders including the child folders nested through folders.
            Dictionary<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder, IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder>> folderHierarchy = conn.FolderManager.GetChildFolders(folders, true, false);

            // The set removes duplicate paths. For example, if both $/A and its child $/A/B are
            // selected, B can arrive both as its own key and as a value under A, but its directory
            // is created only once.
            HashSet<string> allFolders = new HashSet<string>();

            foreach (var folder in folders)
            {
                // A selected folder that is not a key of the hierarchy dictionary is handled only
                // here. Its own path is added directly, because the loop below only visits
                // dictionary entries.
                if (folderHierarchy.ContainsKey(folder) == false)
                {
                    string physicalFolder = PhysicalFolderFromLocalFolder(folder.FullName);

                    if (string.IsNullOrEmpty(physicalFolder) == false)
                    {
                        allFolders.Add(physicalFolder);
                    }
                }
            }

            foreach (var keyValuePair in folderHierarchy)
            {
                //Add the top level folder if there are no child folders.
                //Top level folder will not be added in the below loop since 
                //it is the KEY and not the VALUE for any key value pair.
                if (keyValuePair.Value.Any() == false)
                {
                    string physicalFolder = PhysicalFolderFromLocalFolder(keyValuePair.Key.FullName);

                    if (string.IsNullOrEmpty(physicalFolder) == false)
                    {
                        allFolders.Add(physicalFolder);
                    }
                }

                // Values hold every nested descendant of the key, not just its direct children, so
                // grandchildren are added here as well.
                foreach (var folder in keyValuePair.Value)
                {
                    string physicalFolder = PhysicalFolderFromLocalFolder(folder.FullName);

                    if (string.IsNullOrEmpty(physicalFolder) == false)
                    {
                        allFolders.Add(physicalFolder);
                    }
                }
            }


            List<Restriction> result = new List<Restriction>();
            
            // Each path is created on its own. A failure is stored with its exception message, and
            // the loop moves on to the next path, so one bad path does not stop the rest from
            // being created.
            foreach (string folderPath in allFolders)
            {
                try
                {
                    FileSystemRequest.CreateLocalDirectory(folderPath);
                }
                catch(Exception ex)
                {
                    result.Add(new Restriction(folderPath, ex.Message, false));
                }
            }

            // An empty list means every directory was created. In that case the completed handler
            // returns without showing anything.
            e.Result = result;
        }

        /// <summary>
        /// The order of the checks matters. Reading e.Result throws when the worker raised an
        /// exception or was cancelled, so e.Error and e.Cancelled must be tested before the Result
        /// cast below.
        /// </summary>
        private void OnGettingeFolder_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Library.ShowError(e.Error);
                return;
            }

            if (e.Cancelled)
            {
                return;
            }

            List<Restriction> restrictionList = e.Result as List<Restriction>;

            // A null result comes from an unexpected Result type, and an empty list means there
            // were no failures; either way no dialog is shown.
            if (restrictionList == null || restrictionList.Count == 0)
            {
                return;
            }

            Settings.ShowRestrictionsSettings showErrorSettings = new Settings.ShowRestrictionsSettings(Resource.cmdGetFolderErrorTitle, Settings.ShowRestrictionsSettings.IconType.ERROR);
            showErrorSettings.SetDescription(Resource.cmdGetFolderErrorDesc, Resource.cmdGetFolderErrorDesc);

            // Each failed path becomes one entry in the restrictions dialog, keeping the order in
            // which the paths were tried.
            foreach (Restriction restriction in restrictionList)
            {
                showErrorSettings.AddRestriction(restriction);
            }

            Library.ShowRestrictions(showErrorSettings);
        }
    }
}
