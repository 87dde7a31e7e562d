/*
 * Runs an UpdateRevisionBlock on a background worker behind a cancellable progress dialog.
 * RefreshRevisionBlock subscribes to the view model's progress event, wires the worker to the view
 * model's run and to an error handler, then blocks in ShowDialog until the work ends. Progress
 * callbacks arrive on the worker thread and are marshalled to the dialog's thread. There, a
 * pending cancel request is copied into the view model's Canceled flag.
 */
using System;
using Connectivity.Services.Document;
using Connectivity.Common;
using System.ComponentModel;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class UpdateRevisionBlockBG
    {
        #region public methods

        public UpdateRevisionBlockBG(UpdateRevisionBlock viewModel)
        {
            this.m_urbViewModel = viewModel;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Refresh Revision Block
        /// </summary>
        public bool RefreshRevisionBlock()
        {
            using (CommonProgressDlg progress = new CommonProgressDlg(Connectivity.Explorer.Document.Resource.IDS_UPDATERT_PROCESSBAR_TITLE,
                Connectivity.Explorer.Document.Resource.IDS_UPDATERT_PROCESSBAR_INITTEXT, String.Empty, String.Empty, true))
            {
                // Stored so that OnProcessUpdated, which runs on the worker thread, can reach the
                // dialog.
                this.m_processor = progress;
                this.m_urbViewModel.ProcessUpdated += new UpdateRevisionBlock.OnProcessUpdated(OnProcessUpdated);

                progress.AllowCancel = true;
                progress.DoWork += new DoWorkEventHandler(UpdateRevisionBlockBackground);
                progress.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateRevisionBlockComplete);

                // Blocks until the worker completes, and the using block disposes the dialog
                // afterwards.
                progress.ShowDialog();
            }

            // Always true; the outcome of the run must be read from the view model's restriction
            // lists.
            return true;
        }

        private void OnProcessUpdated(int percent, string Message)
        {
            if (this.m_processor != null && this.m_processor.InvokeRequired == true)
            {
                // Re-invokes itself on the dialog's thread and returns, so the report and the
                // cancel check run only there.
                this.m_processor.Invoke(new UpdateRevisionBlock.OnProcessUpdated(OnProcessUpdated), new object[] { percent, Message });
                return;
            }
            else
            {
                if (this.m_processor != null)
                {
                    this.m_processor.ReportProgress(percent, Message);
                }
            }

            // Copies a pending cancel into the view model, which stops before starting the next
            // file.
            if (this.m_processor.CancellationPending == true)
            {
                this.m_urbViewModel.Canceled = true;
            }
        }

        private void UpdateRevisionBlockComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Notify error.
            if (e.Error != null)
            {
                // Shown only for exceptions that escape the view model; its per-file errors are
                // kept in its restriction lists.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(e.Error, null);
            }
        }

        private void UpdateRevisionBlockBackground(object sender, DoWorkEventArgs e)
        {
            // The return value is discarded, so cancellation is not reported separately.
            this.m_urbViewModel.RefreshRevisionBlock();
        }
        #endregion

        #region Private Properties

        private CommonProgressDlg m_processor;
        private UpdateRevisionBlock m_urbViewModel;

        #endregion

    }
}
