/*
 * Marks the selected files as needing an update, or does the reverse when the constructor flag is
 * false. OnUpdate decides whether the command can be used by checking each selected file's current
 * status. OnExecute first asks the server which selected files are eligible. It then passes that
 * result to ProcessEligibleFileResults, which reports cloaked and restricted files in a dialog.
 * The status change is sent only for the files the server listed as updatable, and only when that
 * method returns true.
 */
using System;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Request.File;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{    
    public class MarkFileCommandHelper
    {
        #region Private variables
        /// <summary>
        /// Chooses the target status for both methods: true means NeedsUpdate, false means Latest.
        /// </summary>
        private bool m_markAsNeedsUpdate;
        #endregion

        #region Constructor
        public MarkFileCommandHelper(bool markAsNeedsUpdate)
        {
            this.m_markAsNeedsUpdate = markAsNeedsUpdate;
        }
        #endregion

        #region OnExecute method for refactoring
        public void OnExecute(ExplorerCommandContext context)
        {
            // The wait cursor lasts for the whole using block, including the server calls and any
            // restriction dialog, until disposal restores it.
            using (CurrentCursorChanger cc = new CurrentCursorChanger(System.Windows.Forms.Cursors.WaitCursor))
            {
                var selectedFiles = CommandUtils.GetFileList(context.CurrentSelectionSet);
                var getEligibleFilesRequest = new SetFilesNeedUpdatingGetEligibleFiles(ConnectionManager.Instance.Connection, selectedFiles);
                // The eligibility request must run before anything else, because both the
                // restriction report and the later mark request read its Result.
                RequestRuntimeManager.Instance.RequestExecutor.Execute(getEligibleFilesRequest);

                // A false return means the user declined or could not continue, so neither the
                // status change nor the view refresh happens.
                if (ProcessEligibleFileResults(getEligibleFilesRequest.Result))
                {
                    // Only FilesThatCanBeUpdated is sent, so restricted and cloaked files in the
                    // selection keep their status even when the user continues.
                    var markRequest = new SetFileNeedsUpdating(ConnectionManager.Instance.Connection, getEligibleFilesRequest.Result.FilesThatCanBeUpdated, m_markAsNeedsUpdate);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(markRequest);
                    // The folder view's data is cleared before the refresh below.
                    FolderViewControl.ClearData();
                    // refresh the view
                    Connectivity.Explorer.Framework.ExplorerApp.Application.ExplorerForm.ViewControl.Refresh();
                }
            }
        }
        #endregion

        #region OnUpdate method
        public void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // Without a navigation selection the command state is returned exactly as it was
            // received.
            if (context.NavSelectionSet == null)
            {
                return;
            }
            commandState.Visible = true;
            commandState.Enabled = false;

            // A selection that is empty or starts with a folder stays visible but disabled.
            if (context.CurrentSelectionSet != null && context.CurrentSelectionSet.Objects.Count > 0 && !(context.CurrentSelectionSet.Objects[0] is DocFolder))
            {
                commandState.Enabled = false;
                foreach (var obj in context.CurrentSelectionSet.Objects)
                {
                    Connectivity.Services.Document.File file = null;
                    // A file object is checked through its File, and a version object through the
                    // File that owns the version, so both are compared on the file's status.
                    if (obj is FileExplorerObject)
                    {
                        file = (obj as FileExplorerObject).File;
                    }
                    else if (obj is FileVersionExplorerObject)
                    {
                        file = (obj as FileVersionExplorerObject).FileVersion.File;
                    }
                    // dont let it execute since it can only be run on files and FileVersions
                    else
                    {
                        // Any other kind of object disables the command at once, even if earlier
                        // objects had already enabled it.
                        commandState.Enabled = false;
                        return;
                    }

                    // Enabled becomes true if any file or version in the selection does not
                    // already have the target status.
                    if (m_markAsNeedsUpdate)
                    {
                        // For example, with the flag true and statuses NeedsUpdate then Latest,
                        // Enabled goes false, then false, then true.
                        commandState.Enabled |= file.FileStatus != FileStatus.NeedsUpdate;
                    }
                    else
                    {
                        commandState.Enabled |= file.FileStatus != FileStatus.Latest;
                    }
                }
            }
            return;
        }
        #endregion

        #region ProcessEligibleFileResuts
        /// <summary>
        /// Builds one name-and-reason row per problem and returns true when there is none.
        /// Otherwise it shows the rows in a dialog and returns true only if the user answers Yes.
        /// </summary>
        private bool ProcessEligibleFileResults(SetFilesNeedUpdatingGetEligibleFiles.ResultData resultData)
        {
            System.Collections.ArrayList RestrictionList = new System.Collections.ArrayList();

            if (resultData.CloakedFileCount != 0)
            {
                // Only a count of cloaked files is available, so each one gets the same generic
                // row and no file name.
                for (int i = 0; i < resultData.CloakedFileCount; i++)
                {
                    // add to restriction list
                    RestrictionsDialog.RestrictionReasonPair reasonPair = new RestrictionsDialog.RestrictionReasonPair(Resource.cloakedFile, Resource.fileIsInaccessible);
                    RestrictionList.Add(reasonPair);
                }
            }
            if (resultData.RestrictedFiles.Count != 0)
            {
                // A file with several restrictions produces one row for each restriction, so the
                // row count can be larger than the file count.
                foreach (System.Collections.Generic.KeyValuePair<Connectivity.Services.Document.File, System.Collections.Generic.List<Connectivity.Services.Document.DocumentRestriction>> restricted in resultData.RestrictedFiles)
                {
                    var file = restricted.Key;
                    System.Collections.Generic.List<Connectivity.Services.Document.DocumentRestriction> restrictionList = restricted.Value;

                    foreach (var restriction in restrictionList)
                    {
                        var fileName = file.Name;

                        // When hidden files are not being shown, a hidden file's name is passed
                        // through the hidden-name format so the row still identifies it.
                        if (Document.HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.None && file.Hidden)
                        {
                            fileName = string.Format(Resource.hiddenFileNameFormat, fileName);
                        }
                        
                        RestrictionsDialog.RestrictionReasonPair reasonPair = new RestrictionsDialog.RestrictionReasonPair(fileName, restriction.Message);
                        RestrictionList.Add(reasonPair);
                    }
                }
            }

            //pop up a dialog containing a list of restrictions and  reasons
            if (RestrictionList.Count != 0)
            {
                // The cursor is set back to the default so the user is not shown a wait cursor
                // while the dialog waits for input.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                string title = Resource.cannotChangeStatusTitle;
                string information = string.Empty;
                string suffix = string.Empty;

                using (RestrictionsDialog dialog = new RestrictionsDialog(RestrictionList))
                {
                    int fileCount = resultData.FileCount;
                    // For example, with 3 files and 2 rows, the multiple-file text is formatted
                    // with 2 and 3; with 1 file, the text names the first row's restriction.
                    if (fileCount > 1)
                    {
                        information = string.Format(Resource.cannotChangeStatusInfoMultiple, RestrictionList.Count, fileCount);
                    }
                    else
                    {
                        RestrictionsDialog.RestrictionReasonPair pair = RestrictionList[0] as RestrictionsDialog.RestrictionReasonPair;
                        information = string.Format(Resource.cannotChangeStatusInfoSingle, pair.Restriction);
                    }

                    // The Yes/No choice is offered only when some file can still be changed;
                    // otherwise the buttons keep the dialog's default configuration.
                    if (resultData.FilesThatCanBeUpdated.Count > 0)
                    {
                        suffix = Resource.changeStatusContinueQuestion;
                        dialog.Buttons = RestrictionsDialog.ButtonConfiguration.YesNo;
                    }

                    dialog.ItemsDisplay = fileCount > 1;
                    dialog.SetMessagesExplicit(title, information, suffix, string.Empty);
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
                    {
                        return true;
                    }
                    return false;
                }
            }
            //That means everything is Still OK to be processed by the single connection.
            else
            {
                return true;
            }
        }
        #endregion
    }
}
