/*
 * Edits how many times the job queue retries a failed job, read from and written to
 * JobQueueOptionsCache.Instance. The constructor clamps the cached value into 0..10 before showing
 * it, and OK passes the chosen number to the cache's update method. If that update returns false
 * the dialog stays open; unlike the trash bin dialog, OK writes even when the value is unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Admin.Dialogs
{
    /// <summary>
    /// Dialog that edits JobQueueOptionsCache.Instance.JobQueueRetryDisplay: how many times the
    /// job queue retries a failed job by itself. Only values from MinRetryCount to MaxRetryCount,
    /// inclusive, are saved; 0 turns automatic retry off.
    /// </summary>
    public class JobQueueAutoFailedDialog : Form
    {
        private const int MinRetryCount = 0;
        /// <summary>
        /// Bounds of the spin box; together with MinRetryCount they decide which values the user
        /// can pick.
        /// </summary>
        private const int MaxRetryCount = 10;

        private readonly NumericUpDown m_retryCount;
        private readonly Button m_okButton;
        private readonly Button m_cancelButton;

        public JobQueueAutoFailedDialog()
        {
            Text = GetText("jobQueueAutoFailedDialogTitle", "Failed Jobs");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 130);

            Label instruction = new Label();
            instruction.Text = GetText("jobQueueAutoFailedInstruction", "Number of times a failed job is retried automatically:");
            instruction.Location = new Point(12, 12);
            instruction.Size = new Size(336, 34);

            m_retryCount = new NumericUpDown();
            m_retryCount.Minimum = MinRetryCount;
            m_retryCount.Maximum = MaxRetryCount;
            m_retryCount.Location = new Point(12, 52);
            m_retryCount.Width = 80;
            int current = JobQueueOptionsCache.Instance.JobQueueRetryDisplay;
            // Clamped because NumericUpDown rejects out-of-range values; a cached 15 shows as 10,
            // a cached -1 as 0.
            m_retryCount.Value = Math.Max(MinRetryCount, Math.Min(MaxRetryCount, current));

            m_okButton = new Button();
            m_okButton.Text = Resource.Ok;
            m_okButton.Location = new Point(192, 92);
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Click += OnOkClick;

            m_cancelButton = new Button();
            m_cancelButton.Text = Resource.cancelButton;
            m_cancelButton.Location = new Point(273, 92);
            m_cancelButton.DialogResult = DialogResult.Cancel;

            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
            Controls.AddRange(new Control[] { instruction, m_retryCount, m_okButton, m_cancelButton });
        }

        /// <summary>
        /// Same lookup rule as elsewhere: a null or empty resource string yields the English
        /// fallback.
        /// </summary>
        private static string GetText(string key, string fallback)
        {
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        /// <summary>
        /// A failed save (the cache has shown the error) keeps the dialog open.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            // The spin box has no decimal places set, so its Value holds a whole number and
            // Convert.ToInt32 loses nothing.
            if (!JobQueueOptionsCache.Instance.UpdateJobQueueRetryDisplay(Convert.ToInt32(m_retryCount.Value)))
                DialogResult = DialogResult.None;
        }
    }
}
