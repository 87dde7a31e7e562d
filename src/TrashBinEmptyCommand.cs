/*
 * Empties the trash bin after confirmation. When ExplorerApp.IsVaultOffice is set and the trash
 * holds design documents, it refuses. Otherwise a cancellable progress dialog runs
 * OnEmptyBinDoWork, which deletes trashed folders one at a time and then trashed files grouped by
 * folder in batches. An exception from the work is stored in EmptyTrashBinThreadData and rethrown
 * on the calling side so it reaches the error dialog. The trash bin node is refreshed on every
 * exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using System.ComponentModel;
using Connectivity.Services.Document;
using Connectivity.Common;
using System.Diagnostics;

namespace Connectivity.Explorer.Document
{
    public class TrashBinEmptyCommand : TrashBinBaseCommand
    {
        /// <summary>
        /// Hands the progress reporter to the worker and carries an exception back from it.
        /// </summary>
        internal class EmptyTrashBinThreadData
        {
            public Exception Exception { get; set; }

            public ICommonProgressReporter ProgressBarReporter { get; set; }
        }
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                DialogResult result = Library.ShowWarning(
                    Resource.TrashBinEmptyConfirmMessage,
                    Resource.TrashBinEmptyConfirmTitle,
                    ButtonConfiguration.YesNo);

                if (result != DialogResult.Yes)
                    return;

                // This check comes after the confirmation, so the user is asked first and only
                // then told deletion is unavailable.
                if (ExplorerApp.IsVaultOffice && ContainsDesignFiles())
                {
                    Library.ShowError(Resource.deleteFileRestrictionInfoPlural, Resource.TrashBinDisabled_DeleteUnavailable_Title);
                    return;
                }

                EmptyTrashBinThreadData threadData = new EmptyTrashBinThreadData();
                using (CommonProgressDlg progressDlg = new CommonProgressDlg(
                    Resource.TrashBinEmptyProgressTitle,
                    Resource.TrashBinEmptyProgressMessage,
                    true))
                {
                    threadData.ProgressBarReporter = progressDlg;
                    progressDlg.Argument = threadData;
                    progressDlg.DoWork += OnEmptyBinDoWork;
                    progressDlg.ShowDialog();
                }

                // Rethrowing sends the worker's failure to the catch below; without it a failed
                // empty would look successful.
                if (threadData.Exception != null)
                    throw threadData.Exception;

                // Recorded whenever the work ended without an exception, including after a cancel.
                RecordCommand(ADP_Empty);
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
            finally
            {
                // Runs on every exit, including a No answer or the design-file refusal, so the
                // node is refreshed even when nothing was deleted.
                OnNotifyRefreshNode(context);
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Visible and enabled whatever the selection or location.
            commandState.Visible = true;
            commandState.Enabled = true;
        }

        private void OnEmptyBinDoWork(object sender, DoWorkEventArgs e)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            var threadData = e.Argument as EmptyTrashBinThreadData;
            try
            {
                // Folders are deleted first, one service call each; a cancel request is seen only
                // after the current folder is already deleted.
                List<Folder> folders = RequestWrapper.GetTrashedFoldersRequestWrapper(false);
                int doneItems = 0;

                foreach (Folder folder in folders)
                {
                    doneItems++;
                    RequestWrapper.TrashBinDeleteFolderRequestWrapper(folder);

                    if (threadData.ProgressBarReporter.CancellationPending)
                        return;

                    ReportProgress(threadData.ProgressBarReporter, stopWatch.ElapsedMilliseconds, doneItems, folders.Count);
                }

                if (threadData.ProgressBarReporter.CancellationPending)
                    return;

                Connection cn = ConnectionManager.Instance.Connection;
                List<Connectivity.Services.Document.File> files = RequestWrapper.GetTrashedFilesRequestWrapper(true, true);
                // Groups trashed files by folder into a set of master IDs, so repeated entries of
                // one master in the same folder are sent once.
                var filesByFolder = new Dictionary<long, HashSet<long>>(); //this dictionary contains the list of n masters by their folder Id.
                // The timer restarts so the time estimate for files rests only on the speed of the
                // file phase.
                stopWatch.Reset();
                stopWatch.Start();
                doneItems = 0;

                foreach (Connectivity.Services.Document.File file in files)
                {
                    HashSet<long> trashedFiles;
                    if (!filesByFolder.TryGetValue(file.FolderId, out trashedFiles))
                    {
                        trashedFiles = new HashSet<long>();
                        filesByFolder[file.FolderId] = trashedFiles;
                    }

                    trashedFiles.Add(file.MasterId);
                }

                if (threadData.ProgressBarReporter.CancellationPending)
                    return;

                // doneItems counts folders, not chunks, so every chunk of one folder reports the
                // same progress point.
                foreach (var folderFiles in filesByFolder)
                {
                    doneItems++;
                    long folderId = folderFiles.Key;
                    var remainingFiles = folderFiles.Value.ToList();
                    while (remainingFiles.Count > 0) //split the files into chunks of 1000 to try to minimize service timeouts.
                    {
                        // For example 2500 masters in one folder become calls of 1000, 1000 and
                        // 500, each taken from the front of remainingFiles.
                        int takeCount = Math.Min(1000, remainingFiles.Count);
                        var filesToDelete = remainingFiles.GetRange(0, takeCount).ToArray();
                        remainingFiles.RemoveRange(0, takeCount);
                        cn.WebServiceManager.DocumentService.DeleteTrashedFilesFromFolder(filesToDelete, folderId);

                        if (threadData.ProgressBarReporter.CancellationPending)
                            return;

                        ReportProgress(threadData.ProgressBarReporter, stopWatch.ElapsedMilliseconds, doneItems, filesByFolder.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                // The first failure stops all further deletions; items already deleted stay
                // deleted.
                threadData.Exception = ex;
            }
            finally
            {
                stopWatch.Stop();
            }
        }

        /// <summary>
        /// Estimates the remaining time from the average speed so far and shows it as text; the
        /// progress value passed is 0 on every call.
        /// </summary>
        private void ReportProgress(ICommonProgressReporter progress, long elapsedMilliseconds, int doneItems, int totalItems)
        {
            // elapsedMilliseconds is a long, so the division yields whole seconds before
            // conversion: 2999 ms gives 2.
            double seconds = elapsedMilliseconds / 1000;
            double secondsPerItem = seconds / doneItems;
            double timeRemaining = secondsPerItem * (totalItems - doneItems);
            string message = string.Empty;
            // Example: 90 s for 3 of 10 items gives 30 s per item and 210 s remaining, so (210 +
            // 30) / 60 = 4 minutes; 60 s or less shows the short message instead.
            if (timeRemaining <= 60)
            {
                message = Resource.TrashBinEmptyProgressMessage3;
            }
            else
            {
                // Adding 30 before dividing by 60 shifts the rounding up; Math.Round rounds halves
                // to even, so 120 s gives 150 / 60 = 2.5 and then 2.
                double minutes = Math.Round((timeRemaining + 30) / 60);
                minutes = Math.Truncate(minutes);
                message = string.Format(Resource.TrashBinEmptyProgressMessage2, Convert.ToInt32(minutes));
            }
            progress.ReportProgress(0, Resource.TrashBinEmptyProgressTitle, Resource.TrashBinEmptyProgressMessage, message, string.Empty);
        }

    }
}
