/*
 * Shows the outcome of a rename as the results page of a themed wizard. When the page loads, it
 * takes the RenameData from the wizard's data model and runs the whole rename at once: the
 * progress dialog's work handler and then its completion handler are called directly, in that
 * order, on the loading thread. The work handler resolves files to physical paths, and
 * ProcessRename then acquires, renames, checks in and post-processes the files while building a
 * text report. The completion handler shows that report or the cancel text, releases checked-out
 * items on cancel or failure, and deletes temporary files. The page also serves as RenameData's
 * progress notifier, reporting through the dialog held in m_progressBar while the rename runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;

using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Framework;
using Connectivity.Common;
using Connectivity.Request.Foundation;
using Connectivity.Request.Document.Currency;

namespace Connectivity.Explorer.Document
{
    public class RenameWizardViewResults : System.Windows.Forms.UserControl, ThemedWizardDialog.IPage, IProgressNotifier
    {
		/// <summary>
		/// Wizard whose DataModel supplies the RenameData when the page loads.
		/// </summary>
		private ThemedWizardDialog m_wizard;
        private LabelControl m_welcomeLabel;
        private LabelControl m_explainLabel;
        private DevExpress.XtraEditors.MemoEdit m_viewResultsTextBox;
        private Font m_boldFont;
        /// <summary>
        /// Rename state shared by every step; it is set in the Load handler before ViewResults
        /// runs.
        /// </summary>
        private RenameData m_renameData=null;
        /// <summary>
        /// Progress dialog in use during ViewResults; the notifier members read it, and it is reset
        /// to null once the dialog is disposed.
        /// </summary>
        private CommonProgressDlg m_progressBar = null;
        /// <summary>
        /// Total count used as the divisor for percentages; it is set through NumFiles.
        /// </summary>
        private int m_maxCopyFile;
        /// <summary>
        /// Number of steps completed so far; IncrementProgress advances it, and setting NumFiles
        /// resets it to zero.
        /// </summary>
        private int m_currentProgress;
        private ReportControl m_reportControl;
        private BarManager m_barManager;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Chains to the designer constructor first, then keeps the wizard that the Load handler
        /// reads its data model from.
        /// </summary>
        public RenameWizardViewResults(ThemedWizardDialog wizard):this()
        {
			m_wizard = wizard;
        }

		public RenameWizardViewResults()
		{
            InitializeComponent();
            // The welcome label is bold, derived from the system icon-title font with its existing
            // style kept.
            Font defaultFont = Connectivity.Common.SystemFonts.IconTitleFont;
            m_boldFont = FontUtils.CreateDerivativeFont(defaultFont, defaultFont.Style | FontStyle.Bold);
            m_welcomeLabel.Font = m_boldFont;
            // Saving the report writes the results text box through m_reportControl_OnSave, and
            // only the TXT filter is offered.
            m_reportControl.OnSave = m_reportControl_OnSave;
            m_reportControl.SetFilters(new ReportControl.FileType[] { ReportControl.FileType.TXT });
        }

		protected override void Dispose( bool disposing )
		{
            if (disposing && (components != null))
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameWizardViewResults));
            this.m_welcomeLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_explainLabel = new DevExpress.XtraEditors.LabelControl();
            this.m_viewResultsTextBox = new DevExpress.XtraEditors.MemoEdit();
            this.m_reportControl = new ReportControl();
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
            // RenameWizardViewResults
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_reportControl);
            this.Controls.Add(this.m_viewResultsTextBox);
            this.Controls.Add(this.m_explainLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "RenameWizardViewResults";
            this.Load += new System.EventHandler(this.RenameWizardViewResults_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_viewResultsTextBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        #region IPage Members
        /// <summary>
        /// No checks are made on this page, so the wizard may move forward or back freely.
        /// </summary>
        public bool OnNextButtonPressed(ThemedWizardDialog wizard)
        {
            return true;
        }

        public bool OnBackButtonPressed(ThemedWizardDialog wizard)
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Build restriction form.
        /// </summary>
        /// <param name="restrictionList">Restriction list</param>
        /// <returns>Restriction dialog</returns>
        protected RestrictionsDialog BuildRestrictionsForm(ArrayList restrictionList)
        {
            string title, info, warning, listing;
            RestrictionsDialog dlg = new RestrictionsDialog(restrictionList);
            if (restrictionList.Count == 1)
            {
                title = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitle);

                // The first entry must implement IRestrictionReasonPair for its Restriction to be
                // read.
                RestrictionsDialog.IRestrictionReasonPair pair = restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;
                info = string.Format(m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfo), pair.Restriction);
            }
            else
            {
                title = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
                info = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfoPlural);
            }
            warning = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionWarning);
            listing = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionListing);
            dlg.SetMessagesExplicit(title, info, warning, listing);

            return dlg;
        }

       

       

        /// <summary>
        /// Runs the rename synchronously with the page disabled and a wait cursor shown; the
        /// completion handler re-enables the page and restores the cursor.
        /// </summary>
        private void ViewResults()
        {
            Cursor.Current = Cursors.WaitCursor;

            RenameFilesThreadData data = new RenameFilesThreadData();
            data.Data = m_renameData;
            data.ProgressNotifier = this;

            try
            {
                this.Enabled = false;

                using (var progressBar = new CommonProgressDlg())
                {
                    m_progressBar = progressBar;
                    data.ProgressBarReporter = progressBar;
                    // Initial title shows 0 percent, file 1 of NumFiles.
                    progressBar.Text = string.Format(Resource.performRenameBarTitle, "0", "1", m_renameData.NumFiles);
                    progressBar.DoWork += m_progressBar_DoWork;
                    progressBar.RunWorkerCompleted += progressBar_RunWorkerCompleted;
                    progressBar.Argument = data;

                    var args = new DoWorkEventArgs(data);
                    // The work handler is called directly rather than started on a worker, so the
                    // rename runs on this thread before the dialog is disposed.
                    m_progressBar_DoWork(null, args);

                    // Rebuilds completion arguments from the work result and cancel flag with no
                    // error, so the completion handler sees the same outcome a background worker
                    // would report.
                    progressBar_RunWorkerCompleted(null, new RunWorkerCompletedEventArgs(args.Result, null, args.Cancel));
                }

                // Cleared so that the notifier members no longer reach a disposed dialog.
                m_progressBar = null;
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, (string)null);
            }
        }

        private void RenameWizardViewResults_Load(object sender, System.EventArgs e)
        {
            // The data model must be a RenameData; the rename runs immediately on load.
            m_renameData = m_wizard.DataModel as RenameData;
            ViewResults();
            m_barManager = new BarManager();
            m_barManager.Form = this;
            m_barManager.Controller = new DevExpress.XtraBars.BarAndDockingController(this.components);
            Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToLookAndFeel(m_barManager.Controller);
            PerformanceLoggingUtil.LogPerformanceMessage("RenameWizard_ResultsLoaded");
        }

        /// <summary>
        /// Writes the current report text to the chosen file, replacing any existing contents.
        /// </summary>
        private void m_reportControl_OnSave(string fileName)
        {
            using (StreamWriter file = new StreamWriter(fileName))
            {
                file.Write(m_viewResultsTextBox.Text);
            }
        }

        #region IProgressNotifier Members
        /// <summary>
        /// Setting the total also restarts the step count, so each new phase starts at 0 percent.
        /// </summary>
        public int NumFiles
        {
            get
            {
                return m_maxCopyFile;
            }
            set
            {
                m_maxCopyFile = value;
                m_currentProgress = 0;
            }
        }
        public bool CancellationPending
        {
            get
            {
                // Valid only while ViewResults holds the dialog.
                return m_progressBar.CancellationPending;
            }
        }

        public string Status
        {
            set
            {
                // Integer percentage; with 3 of 4 steps done it gives 3*100/4 = 75. The dialog's
                // current texts are kept, and the new status goes in the last text slot.
                int progress = m_currentProgress * 100 / m_maxCopyFile;

                m_progressBar.ReportProgress(progress, m_progressBar.Text, m_progressBar.Text1, m_progressBar.Text2, value);
            }
        }

        /// <summary>
        /// Advances one step and retitles the dialog; for example, step 2 of 3 gives 2*100/3 = 66
        /// percent.
        /// </summary>
        public void IncrementProgress()
        {
            m_currentProgress++;
            int progress = m_currentProgress * 100 / m_maxCopyFile;

            string title = string.Format(Resource.performRenameBarTitle,
                progress.ToString(), m_currentProgress.ToString(), m_maxCopyFile.ToString());
            m_progressBar.ReportProgress(progress, title, m_progressBar.Text1, m_progressBar.Text2, m_progressBar.Text3);
        }
        #endregion

        /// <summary>
        /// Bundles what the work handler needs into one object passed as the DoWork argument.
        /// </summary>
        private class RenameFilesThreadData
        {
            public RenameData Data;
            public ICommonProgressReporter ProgressBarReporter;
            public IProgressNotifier ProgressNotifier;
        }

        void m_progressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            var data = e.Argument as RenameFilesThreadData;

            bool isFailed = false;
            try
            {
                // A true return means that resolving physical paths failed; marking the run
                // cancelled makes the completion handler show the cancel text and release
                // checkouts.
                isFailed = m_renameData.GetFilesToPhysicalPath(data.ProgressBarReporter);
                if (isFailed)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, Resource.renameErrorGettingFiles);
                isFailed = true;
                e.Cancel = true;
            }

            try
            {
                // The rename runs only when the files were obtained.
                if (!isFailed)
                    e.Result = ProcessRename(data);

                // A cancel requested in the dialog overrides a finished result, so the cancel text
                // is shown and checkouts are cleared.
                if (data.ProgressBarReporter.CancellationPending == true)
                    e.Cancel = true;
            }
            catch (Exception ex)
            {
                m_renameData.RenameFailureOccured = true;

                // On an exception, this text is the result, but the run is marked cancelled below,
                // so the report shows the cancel text and the checkouts are released.
                e.Result = Resource.renameError + Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex) + "\r\n" + Resource.RenameUnsuccessfullyBecauseOfError;

                string message = Resource.renameUnknownError;

                VaultServiceErrorException serviceException = ex as VaultServiceErrorException;
                // For service error code 303 no custom message is passed to ShowError, while every
                // other exception gets the generic unknown-error text.
                if (serviceException != null && serviceException.ErrorCode == 303)
                    message = null;

                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, message);
                e.Cancel = true;
            }
        }

        void progressBar_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run always shows the cancel text; otherwise the report string from
            // ProcessRename is shown.
            m_viewResultsTextBox.Text = e.Cancelled ? Resource.renameUserCanceled : e.Result?.ToString();

            // Checked-out items are released, and the navigation view refreshed, when the run was
            // cancelled or a rename failure was recorded.
            if (e.Cancelled || m_renameData.RenameFailureOccured)
            {
                //For user selected cancel, or the title updating failed, clear all the checked out evps
                m_renameData.ClearCheckedOutEvps();
                ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
            }

            // Temporary files are deleted whether the rename succeeded, failed or was cancelled.
            m_renameData.DeleteTempFiles();

            this.Enabled = true;
            Cursor.Current = Cursors.Default;

        }


        /// <summary>
        /// Builds the report text in phases: acquire each source file, rename, then either release
        /// checkouts or check in and post-process, and finally append every result message.
        /// </summary>
        private string ProcessRename(RenameFilesThreadData data)
        {
            List<RenameResult> results = new List<RenameResult>();

            StringBuilder message = new StringBuilder();

            //download files
            bool errorOccured = false;
            int totalFileCount = m_renameData.NumFiles;
            int currentFile = 0;

            string title = string.Format(Resource.renameAcquireFilesBarTitle, "0", "1", totalFileCount);
            string label3 = Resource.renameAcquireFilesBarLabel3;
            string totalSizeLabel = string.Format(Resource.renameAcquireFilesBarTotalSizeLabel, totalFileCount);
            string label = string.Empty;
            IDictionaryEnumerator iter = m_renameData.RelationsEnumerator;
            // One pass per source file in the relations map; after the first acquire failure,
            // later files are not acquired, and each gets a note about the earlier failure
            // instead.
            while (iter.MoveNext())
            {
                Connectivity.Services.Document.File fileSource = iter.Key as Connectivity.Services.Document.File;
                string actionLabel = string.Format(Resource.renameAcquireFilesBarLabel, Path.GetFileName(fileSource.Name));
                actionLabel = RequestWrapper.FormatUserReadablePath(actionLabel, Path.DirectorySeparatorChar);
                label = actionLabel;

                //If checkout failed for last file, do not proceed
                if (errorOccured == true)
                {
                    message.Append(string.Format(Resource.prevRenameFailureOccurred, fileSource.Name));
                    message.Append("\r\n");
                }
                else
                {
                    try
                    {
                        results.AddRange(m_renameData.AcquireRename(fileSource));
                    }
                    catch (Exception ex)
                    {
                        message.Append(Resource.renameError + ex.Message + "\r\n");
                        errorOccured = true;
                    }
                }

                //update progress
                currentFile++;
                // Progress still advances for skipped files, so the bar reaches 100; with 4 files
                // the third gives 75.
                int progress = (currentFile) * 100 / totalFileCount;
                title = string.Format(Resource.renameAcquireFilesBarTitle, progress.ToString(), currentFile.ToString(), totalFileCount.ToString());
                data.ProgressBarReporter.ReportProgress(progress, title, label, totalSizeLabel, label3);
            }

            Dictionary<string, string> mappedEVPaths = null;
            //process files
            if (!errorOccured)
            {
                label = string.Empty;
                totalSizeLabel = string.Empty;
                label3 = Resource.performRenameBarLabel3;
                // Enters the rename phase at 100 percent, keeping the last acquire title and
                // clearing the per-file labels.
                data.ProgressBarReporter.ReportProgress(100, title, label, totalSizeLabel, label3);
                try
                {
                    List<RenameResult> otherResults = null;
                    // A true return is treated as a user cancel: the results gathered while
                    // acquiring are dropped, so nothing is checked in and temporary cleanup
                    // removes the tentative files.
                    errorOccured = m_renameData.DoRename(this, out otherResults, out mappedEVPaths);
                    if (errorOccured)
                    {
                        //user canceled, reset the list as if not results were given., then delete temp files will clean up all putative files, and no items will be checked in
                        results.Clear();
                        message.Append(Resource.renameUserCanceled);
                    }
                    else
                    {
                        results.AddRange(otherResults);
                    }
                }
                catch (Exception ex)
                {
                    errorOccured = true;
                    message.Append(Resource.renameError + ex.Message + "\r\n");
                }
            }


            //On error, aborts with no changes commited to vault
            foreach (RenameResult result in results)
            {
                if (!result.Success)
                {
                    errorOccured = true;
                    break;
                }
            }

            if (errorOccured)
            {
                m_renameData.ClearCheckedOutEvps();
            }
            else
            {
                // Check-in uses the paths mapped by DoRename before post-processing runs.
                m_renameData.CheckinFiles(data.ProgressBarReporter, mappedEVPaths);

                //perform next steps of the rename and update the result message
                List<RenameResult> postProcessResults = null;
                errorOccured = m_renameData.PostProcess(this, out postProcessResults);

                //PW does not refresh the expanded node, nor does it send an update.
                if (!errorOccured && postProcessResults != null && postProcessResults.Count > 0)
                {
                    // The refresh is posted to the message loop, so it runs after the current
                    // synchronous rename returns and only when post-processing produced results.
                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        //PW Requires a full refresh, reexpanding the search does not get the state right in certain scenarios, for example if "Non-referenced files in my workspace" is being searched over, hitting save in PW, performing a rename, then doing refresh will 
                        if (ExplorerApp.Application.ExplorerForm != null)
                        {
                            ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                        }
                    });
                }

                // Recorded so that the completion handler releases checkouts if post-processing
                // failed.
                m_renameData.RenameFailureOccured = errorOccured;
            }

            //results
            bool anyFailures = false;
            // Every result message is appended in order, successes and failures alike; the flag
            // only decides whether the closing failure line is added.
            foreach (RenameResult result in results)
            {
                if (!result.Success && !anyFailures)
                {
                    anyFailures = true;
                }
                message.Append(result.Message);
            }

            if (anyFailures)
            {
                message.Append(Environment.NewLine + Resource.RenameUnsuccessfullyBecauseOfError);
            }

            return message.ToString();
        }
    }
}
