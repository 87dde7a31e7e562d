/*
 * Lets a user pick local files for a vault folder and uploads them behind a progress dialog.
 * OnExecute shows a file picker and passes the chosen paths to DoAddFilesOperation. That method
 * shows AddFilesForm over an AddFiles view model and, on OK, runs AddFiles. AddFiles creates
 * folders first, then builds an AddFilesProgressData record that InitializeProgressBar fills with
 * totals and hands to the progress dialog. OnDoWork uploads each file on the dialog's background
 * worker, and UpdateProgressBar advances the counters in that same record after each file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Library;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.Connectivity.Extensibility.Framework;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.ViewModel;
using ExtensionException = Connectivity.Request.Document.Currency.ExtensionHandler.ExtensionException;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The command belongs to the document folder environment; the string constructor can restrict
    /// it to the navigation tree.
    /// </summary>
    [NavEnvironment(Type = typeof(DocFolder))]
    public class AddFilesCommand : ExplorerCommand
    {
        /// <summary>
        /// State for one upload run, shared by the progress dialog, the worker handler and the
        /// progress updater; AddFiles creates a new instance on each call.
        /// </summary>
        private class AddFilesProgressData
        {
            /// <summary>
            /// Set by InitializeProgressBar so the worker can check CancellationPending and report
            /// progress.
            /// </summary>
            public ICommonProgressReporter m_progressForm;
            public List<AddFilesForm.AddFilesVaultHierarchyItem> m_filesToAdd;
            /// <summary>
            /// Totals cover non-directory items only and are computed once before the dialog opens;
            /// they are the denominators for the percentage and the "n of total" title.
            /// </summary>
            public int m_totalFilesCount;
            public long m_totalFilesSize;
            /// <summary>
            /// Running size and count grow once per successfully added file; skipped or failed
            /// files do not advance them, so the bar can finish below 100.
            /// </summary>
            public long m_addedFilesSize;
            public int m_currFilesCount;
            public AddFiles m_viewModel;
            /// <summary>
            /// Stays true unless the worker sees a pending cancellation; AddFiles returns this
            /// value.
            /// </summary>
            public bool m_formResult = true;
        }

        /// <summary>
        /// When true, OnUpdate hides the command unless the dynamic context carries an active tree
        /// view node.
        /// </summary>
        protected bool m_operateOnNavTreeOnly;

        public AddFilesCommand() { }
        public AddFilesCommand(string param)
        {
            // Only a parsable boolean string changes the mode; Boolean.TryParse ignores case and
            // surrounding whitespace, while null or other text leaves the default false.
            bool bTmp = false;
            if (Boolean.TryParse(param, out bTmp))
            {
                m_operateOnNavTreeOnly = bTmp;
            }
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            ExplorerSelectionSet navSelectionSet = context.NavSelectionSet;
            // Acts only on a navigation selection of exactly one object, and only when that object
            // is a DocFolder; anything else does nothing.
            if (navSelectionSet != null && navSelectionSet.Objects.Count == 1)
            {
                if (!(navSelectionSet.Objects[0] is DocFolder))
                {
                    return;
                }

                DocFolder nodeFolder = navSelectionSet.Objects[0] as DocFolder;

                using (OpenFileDialog openDialog = new OpenFileDialog())
                {
                    openDialog.Title = Resource.addFilesOpenDialogTitle;
                    openDialog.Multiselect = true;
                    openDialog.Filter = Resource.addFilesOpenDialogFilter;
                    openDialog.FilterIndex = 1;
                    // FileOk fires when the user confirms a selection, and here it only logs a
                    // performance marker.
                    openDialog.FileOk += openDialog_FileOk;

                    // The picker starts in the local working folder that matches the selected
                    // vault folder's full path.
                    openDialog.InitialDirectory = VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(ConnectionManager.Instance.Connection, nodeFolder.Folder.FullName);

                    bool bExceptionCaught = true;
                    // The picker is shown again each time ShowDialog throws
                    // InvalidOperationException and the user chooses Retry; Cancel, or any non-OK
                    // result, ends the command without adding anything.
                    while (bExceptionCaught)
                    {
                        bExceptionCaught = false;
                        try
                        {
                            if (openDialog.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            var dlgResult = Library.ShowMessage(
                                Resource.addFilesErrorDlgMessage,
                                Resource.addFilesErrorDlgTitle,
                                ButtonConfiguration.RetryCancel);
                            if (dlgResult == DialogResult.Cancel)
                                return;
                            bExceptionCaught = true;
                        }
                    }

                    DocFolder selectedFolder = navSelectionSet.Objects[0] as DocFolder;

                    // Passes the picker's chosen paths and false for topmost.
                    DoAddFilesOperation(context, selectedFolder.Folder, openDialog.FileNames, false);
                }
            }
        }

		void openDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			PerformanceLoggingUtil.LogPerformanceMessage("AddFilesDialog_Finished");
		}

        /// <summary>
        /// Update the command state
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Without a navigation selection the incoming command state is left unchanged.
            if (context.NavSelectionSet == null)
                return;

            if (m_operateOnNavTreeOnly && !context.DynamicContext.ContainsKey("ActiveExplorerTreeViewNode")) {
                commandState.Visible = false;
                return;
            }
            commandState.Visible = true;

            ExplorerSelectionSet navSelectionSet = context.NavSelectionSet;
            // Enabled is only ever set to true here; zero, several or non-folder selections keep
            // whatever value the state arrived with.
            if (navSelectionSet != null && navSelectionSet.Objects.Count == 1)
            {
                DocFolder fldr = navSelectionSet.Objects[0] as DocFolder;
                if (fldr == null)
                    return;

                commandState.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the add-files form for the given paths and uploads on OK. The form's UpdateList is
        /// then reported to the change list whether or not OK was pressed.
        /// </summary>
        public static void DoAddFilesOperation(ExplorerCommandContext context, Connectivity.Services.Document.Folder rootFolderToAddTo, string[] filesAndFoldersToAdd, bool topmost)
        {
            var viewModel = new AddFiles(
                new DocFolder(rootFolderToAddTo),
                filesAndFoldersToAdd);

            var addFilesForm = new AddFilesForm(topmost, viewModel);

            DialogResult dlgResult = addFilesForm.ShowDialog();

            if (dlgResult == DialogResult.OK)
            {
                AddFiles(viewModel);
            }

            var updates = addFilesForm.UpdateList;

            foreach (UpdateItem update in updates)
            {
                context.ChangeList.OnAddition(update.Child, update.Parent);
            }

            // The root folder is refreshed once, and only if at least one addition was reported.
            if (updates.Count != 0)
            {
                context.ChangeList.OnUpdate(new DocFolder(rootFolderToAddTo), false);
            }

            addFilesForm.Dispose();
        }

        /// <summary>
        /// Returns false when the view model's prechecks fail or the progress dialog cannot be
        /// built, for example when a listed local file no longer exists and FileInfo.Length throws.
        /// </summary>
        private static bool AddFiles(AddFiles viewModel)
        {
            bool bSuccess = true;

            if (!viewModel.PreChecksPassed())
                return false;

            // Folders are created before the progress dialog starts, which is why the worker skips
            // directory items.
            viewModel.AddFolders();

            AddFilesProgressData progressData = new AddFilesProgressData();
            // The worker iterates this list, built from FilesToAdd at this point.
            progressData.m_filesToAdd = new List<AddFilesForm.AddFilesVaultHierarchyItem> (viewModel.FilesToAdd);
            progressData.m_viewModel = viewModel;

            CommonProgressDlg progressBarForm = null;
            try
            {
                progressBarForm = InitializeProgressBar(progressData);
            }
            catch (Exception e)
            {
                Library.ShowError(e, null);
                return false;
            }

            // Blocks until the background work ends; the result comes from the shared record, not
            // from the dialog's return value.
            progressBarForm.ShowDialog();
            bSuccess = progressData.m_formResult;

            return bSuccess;
        }

        #region BackGroundWorkerThread

        /// <summary>
        /// Runs as the progress dialog's DoWork handler and receives the shared record through
        /// e.Argument.
        /// </summary>
        private static void OnDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            AddFilesProgressData progressData = e.Argument as AddFilesProgressData;

            // Loop thru the file/folder list.
            foreach (AddFilesForm.AddFilesVaultHierarchyItem item in progressData.m_filesToAdd)
            {
                try
                {
                    // Once cancellation is pending, each remaining item is not added; it marks the
                    // run as failed and sets the result to -1.
                    if (!progressData.m_progressForm.CancellationPending)
                    {
                        if (item.IsDirectory) // There is nothing to add for folders
                        {
                            continue;
                        }

                        FileInfo fileInfoObj = new FileInfo(item.LocalPath);
                        // The length is read before uploading so that progress can advance by the
                        // file's size.
                        long lFileLength = fileInfoObj.Length;

                        progressData.m_viewModel.AddFile(item);
                        UpdateProgressBar(progressData, lFileLength, item.VirtualPath);
                    }
                    else
                    {
                        progressData.m_formResult = false;
                        e.Result = -1;
                    }
                }
                catch (Exception ex)
                {
                    DialogResult buttonPressed;

                    // Extension errors are shown with ShowError, and other errors ask Yes/No
                    // whether to continue. Abort or No stops the loop with result -1. Any other
                    // answer moves on to the next item, and the failed file stays out of the
                    // progress counters.
                    if (ex is ExtensionException)
                    {
                        buttonPressed = Library.ShowError(ex,
                            Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetTitle(ex));
                    }
                    else
                    {
                        buttonPressed = Library.ShowMessage(
                            Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex),
                            Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetTitle(ex),
                            ButtonConfiguration.YesNo);
                    }

                    if (buttonPressed == DialogResult.Abort || buttonPressed == DialogResult.No)
                    {
                        e.Result = -1;
                        return;
                    }
                }
            }

        }

        #endregion // BackGroundWorkerThread

        #region ProgressBar

        private static CommonProgressDlg InitializeProgressBar(AddFilesProgressData progressFormData)
        {
            // Create progress bar

            ////////////////////////////////////////////////////////////////////
            // Calculate the total file size and file count

            foreach (AddFilesForm.AddFilesVaultHierarchyItem item in progressFormData.m_filesToAdd)
            {
                // Directories add nothing to the size or the count, matching the worker, which
                // skips them.
                if (item.IsDirectory != true)
                {
                    FileInfo fileInfoObj = new FileInfo(item.LocalPath);
                    long lFileLength = fileInfoObj.Length;
                    progressFormData.m_totalFilesSize += lFileLength;

                    progressFormData.m_totalFilesCount++;
                }
            }

            // The first title shows 0 percent and 0 of the total count.
            string title = string.Format(Resource.uploadProgressBarTitle, 0, 0, progressFormData.m_totalFilesCount);
            string label3 = Resource.uploadProgressBarLabel3;
            string labelForSize = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(progressFormData.m_totalFilesSize));

            var progressdlg = new CommonProgressDlg(title,    //bar
                                                       label3,           //1st label
                                                       "",         //  empty label
                                                       labelForSize    //3rd label
                                                       );

            progressFormData.m_progressForm = progressdlg;
            // Argument is how OnDoWork receives this record.
            progressdlg.Argument = progressFormData;

            // Hook up events
            progressdlg.DoWork += OnDoWork;

            return progressdlg;
        }

        /// <summary>
        /// Called on the worker thread after each successfully added file.
        /// </summary>
        private static void UpdateProgressBar(AddFilesProgressData progressData, long fileLength, string filePath)
        {
            /////////////////////////////////////////////////////////////////
            // Update progress bar

            progressData.m_currFilesCount++;
            progressData.m_addedFilesSize += fileLength;

            int percentage = 100;

            // Guards against dividing by zero when every file is empty; percentage then stays at
            // 100.
            if (progressData.m_totalFilesSize > 0)
            {
                // Multiplying before dividing keeps integer precision: 30 MB added of 120 MB gives
                // 3000 / 120 = 25.
                percentage = (int)((progressData.m_addedFilesSize * 100) / progressData.m_totalFilesSize); ;
            }

            string titleBar = string.Format(Resource.uploadProgressBarTitle,
                percentage, progressData.m_currFilesCount, progressData.m_totalFilesCount);

            string label3 = Resource.uploadProgressBarLabel3;

            // The actual path of file being uploaded
            // The file path should be with no vault path related info and in user readable format
            string labelOfCurrentFile = string.Format(Resource.uploadProgressBarLabel, RequestWrapper.FormatUserReadablePath(filePath, Path.AltDirectorySeparatorChar));

            // Size label
            string labelForSize = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(progressData.m_totalFilesSize));

            // Backgroud worker report progress
            progressData.m_progressForm.ReportProgress(percentage, titleBar, label3, labelOfCurrentFile, labelForSize);
        }
        #endregion // ProgressBar
    }
}
