using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Document;
using Connectivity.Common;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Form for displaying the results from the replace operation.
    /// </summary>
    public class ReplaceWizardViewResults : UserControl, Connectivity.Explorer.Framework.ThemedWizardDialog.IPage, IProgressNotifier
    {

        private ThemedWizardDialog m_wizard;
        private DevExpress.XtraEditors.LabelControl m_welcomeLabel;
        private DevExpress.XtraEditors.LabelControl m_explainLabel;
        private DevExpress.XtraEditors.MemoEdit m_viewResultsTextBox;
        private System.ComponentModel.Container components = null;

        public ReplaceWizardViewResults(ThemedWizardDialog wizard):this()
        {
            m_wizard = wizard;
        }

        /// <summary>
        /// Initializes the user control.
        /// </summary>
        public ReplaceWizardViewResults()
        {

           //  Windows Form Designer Support.
           
            InitializeComponent();
            Font defaultFont = Connectivity.Common.SystemFonts.IconTitleFont;
            m_boldFont = FontUtils.CreateDerivativeFont(defaultFont, defaultFont.Style | FontStyle.Bold);
            m_welcomeLabel.Font = m_boldFont;

            // Set up the report control
            m_reportControl.OnSave = new SaveReportEvent(m_reportControl_OnSave);
            m_reportControl.SetFilters(new ReportControl.FileType[]
                {
                    ReportControl.FileType.TXT
                }
            );
        }


        /// <summary>
        /// Handles the cleanup of the page.
        /// </summary>
        /// <param name="disposing">If disposing then get rid of the extra objects.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceWizardViewResults));
            this.m_welcomeLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_explainLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_viewResultsTextBox = new DevExpress.XtraEditors.MemoEdit();
            this.m_reportControl = new Connectivity.Explorer.Document.ReportControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_viewResultsTextBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_welcomeLabel
            // 
            resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
            this.m_welcomeLabel.Name = "m_welcomeLabel";
            // 
            // m_explainLabel
            // 
            resources.ApplyResources(this.m_explainLabel, "m_explainLabel");
            this.m_explainLabel.AutoEllipsis = true;
            this.m_explainLabel.Name = "m_explainLabel";
            // 
            // m_viewResultsTextBox
            // 
            resources.ApplyResources(this.m_viewResultsTextBox, "m_viewResultsTextBox");
            this.m_viewResultsTextBox.Name = "m_viewResultsTextBox";
            this.m_viewResultsTextBox.Properties.ReadOnly = true;
            // 
            // m_reportControl
            // 
            resources.ApplyResources(this.m_reportControl, "m_reportControl");
            this.m_reportControl.Name = "m_reportControl";
            // 
            // ReplaceWizardViewResults
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_reportControl);
            this.Controls.Add(this.m_viewResultsTextBox);
            this.Controls.Add(this.m_explainLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "ReplaceWizardViewResults";
            this.Load += new System.EventHandler(this.ReplaceWizardViewResults_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_viewResultsTextBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


        #region IPage Members

        public bool OnNextButtonPressed(Connectivity.Explorer.Framework.ThemedWizardDialog wizard)
        {
            return true;
        }

        public bool OnBackButtonPressed(Connectivity.Explorer.Framework.ThemedWizardDialog wizard)
        {
            return true;
        }

        #endregion

        //  Needed for progress
        private Font                m_boldFont;
        ReplaceData                 m_replaceData;
        CommonProgressDlg           m_progressBar;
        ReportControl               m_reportControl;
        
        /// <summary>
        /// Runs the replace operation behind a progress dialog and shows the results to the user.
        /// </summary>
        private void ViewResults()
        {
            StringBuilder resultsText = new StringBuilder();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // The page stays disabled until RunWorkerCompleted enables it again.
            this.Enabled = false;

            // Download then Check In, and show a progress bar
            ReplaceFilesThreadData threadData = new ReplaceFilesThreadData();
            threadData.Data = m_replaceData;
            threadData.Results = resultsText;
            threadData.ProgressNotifier = this;

            try
            {
                this.Enabled = false;
                using (CommonProgressDlg progressBar = new CommonProgressDlg())
                {
                    // Kept in a field so the IProgressNotifier members can report to the dialog
                    // while it is shown.
                    m_progressBar = progressBar;
                    threadData.ProgressBarReporter = progressBar;

                    progressBar.Text = string.Format(Resource.performReplaceBarTitle, "0", "1", m_replaceData.NumFiles);
                    progressBar.DoWork += new DoWorkEventHandler(m_progressBar_DoWork);
                    progressBar.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_progressBar_RunWorkerCompleted);
                    progressBar.Argument = threadData;
                    progressBar.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex, null);
            }
        }

        /// <summary>
        /// Runs on the worker thread, so it reaches page state only through the argument and
        /// reports through the two progress interfaces. The order is download, then update
        /// references, then check in. Check-in runs only if the download was not cancelled and
        /// every reference update succeeded.
        /// </summary>
        private static void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            ReplaceFilesThreadData threadData = e.Argument as ReplaceFilesThreadData;
            if (threadData == null || threadData.ProgressBarReporter == null)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                // Verify some settings on the downloading nodes
                List<PluginOperationNode> filesList = threadData.Data.GetDownloadList();

                // Call PreDownload and dependency processing
                FileResolutionSettings downloadSettings = new FileResolutionSettings();
                Dictionary<string, string> virtualToLocalPaths = new Dictionary<string, string>();
                foreach (PluginOperationNode node in filesList)
                {
                    // Every node gets a download target. The virtual-path map keeps only the first
                    // local path for a repeated virtual path, since Dictionary.Add throws on a
                    // duplicate key.
                    downloadSettings.PathMap.Add(
                        new Connectivity.Services.Document.EntityInstance(node.FileVersion), node.LocalPath);
                    string virtualPath = node.VirtualPath.AddFileNameToPath(node.FileVersion.Name).ToString();
                    if (!virtualToLocalPaths.ContainsKey(virtualPath))
                    {
                        virtualToLocalPaths.Add(virtualPath, node.LocalPath);
                    }
                }
                // Uses the first node's version, so the download list must hold at least one node.
                // Any exception here is caught below and reported.
                threadData.Data.PreDownload(filesList[0].FileVersion, downloadSettings, virtualToLocalPaths);

                // Do the download.  Pass in the progress bar as an ICommonProgressReporter
                bool bCancelled = CopyUtils.DownloadFiles(filesList, downloadSettings, threadData.ProgressBarReporter);

                // Update the references to the new file(s).
                if (!bCancelled)
                {
                    string projectNodeUsed = string.Empty;
                    List<PluginStatus> results = threadData.Data.UpdateReferences(threadData.ProgressNotifier, out projectNodeUsed);

                    // A single failed status blocks check-in for all files, but every message is
                    // still appended to the report.
                    bool badUpdate = false;
                    foreach (PluginStatus status in results)
                    {
                        if (!status.Success)
                            badUpdate = true;

                        threadData.Results.Append(status.Message);
                        threadData.Results.Append("\r\n");
                    }

                    // Check In the new file(s).
                    if (!badUpdate)
                    {
                        CheckInFiles(filesList, threadData.ProgressBarReporter, projectNodeUsed);
                    }
                }
            }
            catch (Exception ex)
            {
                Library.ShowError(ex, null);
            }

            // We're done!  Let the display know.
            e.Result = threadData.Results.ToString();

            // Hack -- for some reason, the DLL isn't picking up on the cancellation.
            if (threadData.ProgressBarReporter.CancellationPending)
            {
                e.Cancel = true;
            }
        }
        private void m_progressBar_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When the run is cancelled, e.Result must not be read, because
            // RunWorkerCompletedEventArgs throws on access after cancellation. A fixed message is
            // shown instead, versions checked out for the replace are cleared, and the explorer is
            // refreshed.
            if (e.Cancelled)
            {
                m_viewResultsTextBox.Text = Resource.replaceUserCanceled;
                m_replaceData.ClearCheckedOutEvps();
                ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
            }
            else
            {
                m_viewResultsTextBox.Text = e.Result.ToString();
            }

            // Temporary downloads are deleted whether or not the run was cancelled.
            m_replaceData.DeleteTempFiles();

            this.Enabled = true;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// A holder class for threaded file transfers.
        /// </summary>
        private class ReplaceFilesThreadData
        {
            public ReplaceData Data;
            public ICommonProgressReporter ProgressBarReporter;
            public StringBuilder Results;
            public IProgressNotifier ProgressNotifier;

            public ReplaceFilesThreadData()
            {
            }
        }

        /// <summary>
        /// We are going to check-in the files we have already downloaded.  Use CheckInUtil to do
        /// the check-in.
        /// </summary>
        private static void CheckInFiles(List<PluginOperationNode> filesList, ICommonProgressReporter progressBarReporter, string projectNodeUsed)
        {
            // Remove the temporary local and virtual paths from the dependency nodes and link children,
            // as the new files will be checked in to potentially different locations from where we downloaded
            // them.

            // Note that all should have the same rootdir, so just grab it from the first one
            // We should have found one, since we have uploaded files
            if (filesList.Count > 0 &&
                !string.IsNullOrEmpty(filesList[0].LocalRootDir) &&
                projectNodeUsed.StartsWith(filesList[0].LocalRootDir))
            {
                // Turns the local project path into a vault-style path. For example, with root
                // "C:\Temp\R1", the path "C:\Temp\R1\Proj\a.ipj" becomes "$\Proj\a.ipj" and then
                // "$/Proj/a.ipj".
                projectNodeUsed = projectNodeUsed.Replace(filesList[0].LocalRootDir, "$");
                projectNodeUsed = projectNodeUsed.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }

            CheckInUtil util = new CheckInUtil();
            //Check the special setting for replace command:
            bool doBreakLink = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Replace);

            // Point moved child dependencies at their location in the vault
            foreach (PluginOperationNode node in filesList)
            {
                // Only nodes this operation checked out and that received a new file are
                // redirected. Children that are themselves being replaced keep their dependency
                // unchanged.
                if (node.CheckedOutByOperation && node.FullyQualifiedNewFile != null)
                {
                    for (int index = 0; index < node.ChildDependencies.Count; index++)
                    {
                        PluginVersionDependency dependency = node.ChildDependencies[index];
                        if (dependency.OperationNode.OperationType != PluginOperationNode.FileOperationType.Replace && dependency.PathChanged)
                        {
                            // Vault path from the file's first parent folder plus its name, for
                            // example "$/Designs" + "/" + "bolt.ipt".
                            string vaultPath = dependency.OperationNode.FileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName
                                + "/" + dependency.OperationNode.FileVersion.Name;
                            dependency = new PluginVersionDependency(dependency.OperationNode, dependency.ManualAdd, dependency.LinkType,
                                dependency.RefId, false, vaultPath);
                            // The dependency is rebuilt and stored back at the same index rather
                            // than edited in place.
                            node.ChildDependencies[index] = dependency;
                        }
                    }
                }
            }

            // Check-in command
            string comment = Resource.replaceComment;
            if (!string.IsNullOrEmpty(projectNodeUsed))
            {
                // For example, the comment becomes the replace text followed by " ($/Proj/a.ipj)".
                comment += " (" + projectNodeUsed + ")";
            }

            // Allowing users to checkin multiple drawing files in replace command
            // if user breaked link given a priority
            util.ExecuteCheckinUsingOperationNodes(filesList, progressBarReporter, comment, true, doBreakLink);
        }

        /// <summary>
        /// On the first display of this control, start the replace operation and view
        /// the results.
        /// </summary>
        /// <param name="sender">Standard Windows sender param</param>
        /// <param name="e">Standard Windows event params.</param>
        private void ReplaceWizardViewResults_Load(object sender, EventArgs e)
        {
            // Loading the page starts the replace at once, so each newly created instance of this
            // page runs it again.
            m_replaceData = m_wizard.DataModel as ReplaceData;

            ViewResults();
        }

        private void m_reportControl_OnSave(string fileName)
        {
            // StreamWriter with only a path overwrites an existing file and writes UTF-8.
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(fileName))
            {
                file.Write(m_viewResultsTextBox.Text);
            }
        }

        #region IProgressNotifier Members

        int m_maxCopyFile;
        int m_currentProgress;

        public int NumFiles
        {
            get { return m_maxCopyFile; }
            set 
            { 
                m_maxCopyFile = value;
                // Setting the total restarts the count from zero.
                m_currentProgress = 0;
            }
        }

        public bool CancellationPending
        {
            get { return m_progressBar.CancellationPending; }
        }

        public string Status
        {
            set 
            {
                // Integer percentage: 3 of 8 files gives 37.
                int percentage = m_currentProgress * 100 / m_maxCopyFile;
                m_progressBar.ReportProgress(percentage, m_progressBar.Text, m_progressBar.Text1, m_progressBar.Text2, value);
            }
        }

        public void IncrementProgress()
        {
            ++m_currentProgress;
            int percentage = m_currentProgress * 100 / m_maxCopyFile;
            // Fills the same title format as the initial text: percentage, current count, total.
            string msg = string.Format(Resource.performReplaceBarTitle, percentage.ToString(), m_currentProgress.ToString(), m_maxCopyFile.ToString());
            m_progressBar.ReportProgress(percentage, msg, m_progressBar.Text1, m_progressBar.Text2, m_progressBar.Text3);
        }
        #endregion
    }
}
