// Stand-in for the shared client progress dialog and reporters: a Windows Forms dialog that runs the work it is handed on a background worker and shows its progress.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Common
{
    /// <summary>What a running job reports to: a percentage, a title and three lines of text, and whether the user cancelled.</summary>
    public interface ICommonProgressReporter
    {
        bool CancellationPending { get; }
        string Text { get; set; }
        string DialogTitle { get; set; }
        string Text1 { get; set; }
        string Text2 { get; set; }
        string Text3 { get; set; }
        int PercentageComplete { get; }
        void ReportProgress(int percent);
        void ReportProgress(int percent, string text1);
        void ReportProgress(int percent, string title, string text1, string text2, string text3);
    }

    /// <summary>Progress dialog: ShowDialog starts DoWork with Argument on a background worker, shows what it reports, closes when it ends.</summary>
    public class CommonProgressDlg : Form, ICommonProgressReporter
    {
        private readonly BackgroundWorker m_worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private readonly Label m_label1 = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 20, AutoEllipsis = true };
        private readonly Label m_label2 = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 20, AutoEllipsis = true };
        private readonly Label m_label3 = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 20, AutoEllipsis = true };
        private readonly ProgressBar m_bar = new ProgressBar { Dock = DockStyle.Top, Height = 20, Minimum = 0, Maximum = 100 };
        private readonly Button m_cancel = new Button { Text = "Cancel", Width = 88, Height = 26, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
        private volatile string m_text, m_text1 = string.Empty, m_text2 = string.Empty, m_text3 = string.Empty;
        private volatile int m_percent;
        private bool m_allowCancel = true;

        public CommonProgressDlg() : this(string.Empty, string.Empty, string.Empty, string.Empty, true) { }
        public CommonProgressDlg(string title, string text1, bool allowCancel) : this(title, text1, string.Empty, string.Empty, allowCancel) { }
        public CommonProgressDlg(string title, string text1, string text2, string text3) : this(title, text1, text2, text3, true) { }

        public CommonProgressDlg(string title, string text1, string text2, string text3, bool allowCancel)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 150);
            var top = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12, 10, 12, 0) };
            top.Controls.Add(m_label3); top.Controls.Add(m_label2); top.Controls.Add(m_bar); top.Controls.Add(m_label1);
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            m_cancel.Location = new Point(ClientSize.Width - m_cancel.Width - 12, 7);
            bottom.Controls.Add(m_cancel);
            Controls.Add(top); Controls.Add(bottom);
            m_cancel.Click += (s, e) => Cancel();
            CancelButton = m_cancel;
            Text = title; Text1 = text1; Text2 = text2; Text3 = text3; AllowCancel = allowCancel;

            m_worker.DoWork += (s, e) => DoWork?.Invoke(this, e);
            m_worker.ProgressChanged += (s, e) => { ProgressChanged?.Invoke(this, e); Refresh(null, null); };
            m_worker.RunWorkerCompleted += OnCompleted;
        }

        public event DoWorkEventHandler DoWork;
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>Handed to DoWork as e.Argument.</summary>
        public object Argument { get; set; }

        /// <summary>The work's e.Result once it has ended.</summary>
        public object Result { get; private set; }

        /// <summary>The exception the work ended with, if any.</summary>
        public Exception Error { get; private set; }

        public bool AllowCancel
        {
            get { return m_allowCancel; }
            set { m_allowCancel = value; if (!IsDisposed) m_cancel.Enabled = value && !m_worker.CancellationPending; }
        }

        public bool CancellationPending => m_worker.CancellationPending;
        public bool IsBusy => m_worker.IsBusy;
        public int PercentageComplete => m_percent;

        public override string Text
        {
            get { return m_text ?? base.Text; }
            set { m_text = value ?? string.Empty; if (!InvokeRequired) base.Text = m_text; }
        }

        public string DialogTitle { get { return Text; } set { Text = value; } }
        public string Text1 { get { return m_text1; } set { m_text1 = value ?? string.Empty; Refresh(null, null); } }
        public string Text2 { get { return m_text2; } set { m_text2 = value ?? string.Empty; Refresh(null, null); } }
        public string Text3 { get { return m_text3; } set { m_text3 = value ?? string.Empty; Refresh(null, null); } }

        public void ReportProgress(int percent) => Report(percent, null, null, null, null);
        public void ReportProgress(int percent, string text1) => Report(percent, null, text1, null, null);
        public void ReportProgress(int percent, string title, string text1, string text2, string text3) => Report(percent, title, text1, text2, text3);

        private void Report(int percent, string title, string text1, string text2, string text3)
        {
            m_percent = Math.Max(0, Math.Min(100, percent));
            if (title != null) m_text = title;
            if (text1 != null) m_text1 = text1;
            if (text2 != null) m_text2 = text2;
            if (text3 != null) m_text3 = text3;
            if (m_worker.IsBusy) m_worker.ReportProgress(m_percent);
            else Refresh(null, null);
        }

        public void Cancel()
        {
            if (!m_allowCancel) return;
            if (m_worker.IsBusy) { m_worker.CancelAsync(); m_cancel.Enabled = false; }
            else { DialogResult = DialogResult.Cancel; }
        }

        private void Refresh(object sender, EventArgs e)
        {
            if (IsDisposed || !IsHandleCreated || InvokeRequired) return;
            base.Text = m_text ?? string.Empty;
            m_label1.Text = m_text1; m_label2.Text = m_text2; m_label3.Text = m_text3;
            m_bar.Value = m_percent;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Refresh(null, null);
            if (!m_worker.IsBusy) m_worker.RunWorkerAsync(Argument);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The dialog stays until the work has ended; closing it asks the work to stop.
            if (m_worker.IsBusy) { e.Cancel = true; if (m_allowCancel) m_worker.CancelAsync(); }
            base.OnFormClosing(e);
        }

        private void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Error = e.Error;
            if (e.Error == null && !e.Cancelled) Result = e.Result;
            if (RunWorkerCompleted != null) RunWorkerCompleted(this, e);
            else if (e.Error != null) CommonMessageBox.Show(e.Error, Text);
            DialogResult = e.Cancelled || m_worker.CancellationPending ? DialogResult.Cancel : e.Error != null ? DialogResult.Abort : DialogResult.OK;
            Close();
        }

        /// <summary>Shortens a long label that holds a path, keeping its first and last parts split at the separator.</summary>
        public static string FormatLabelText(string text, char separator)
        {
            const int max = 70;
            if (string.IsNullOrEmpty(text) || text.Length <= max) return text;
            int first = text.IndexOf(separator);
            int last = text.LastIndexOf(separator);
            if (first < 0 || last <= first) return text.Substring(0, max - 3) + "...";
            string head = text.Substring(0, first + 1), tail = text.Substring(last);
            while (head.Length + tail.Length + 3 < max)
            {
                int next = text.LastIndexOf(separator, last - 1);
                if (next <= first || head.Length + (text.Length - next) + 3 > max) break;
                last = next; tail = text.Substring(last);
            }
            return head + "..." + tail;
        }
    }

    /// <summary>Reports a job made of several steps to a progress reporter: each step takes an equal share of the bar.</summary>
    public class SteppedProgressReporter : ICommonProgressReporter
    {
        private readonly ICommonProgressReporter m_reporter;

        public SteppedProgressReporter(ICommonProgressReporter reporter) { m_reporter = reporter; }

        public int NumSteps { get; set; } = 1;
        public int CurrentStep { get; set; }

        /// <summary>Shows the start of the current step.</summary>
        public void SetStepProgress() => SetStepProgress(0);

        /// <summary>Shows the given percentage of the current step.</summary>
        public void SetStepProgress(int percentOfStep) => m_reporter?.ReportProgress(ToOverall(percentOfStep));

        public void NextStep() { if (CurrentStep < NumSteps - 1) CurrentStep++; SetStepProgress(); }

        /// <summary>Moves on to the next step (same as NextStep).</summary>
        public void Step() => NextStep();

        private int ToOverall(int percent)
        {
            int steps = Math.Max(1, NumSteps);
            int step = Math.Max(0, Math.Min(CurrentStep, steps - 1));
            return (step * 100 + Math.Max(0, Math.Min(100, percent))) / steps;
        }

        public bool CancellationPending => m_reporter != null && m_reporter.CancellationPending;
        public string Text { get { return m_reporter?.Text; } set { if (m_reporter != null) m_reporter.Text = value; } }
        public string DialogTitle { get { return m_reporter?.DialogTitle; } set { if (m_reporter != null) m_reporter.DialogTitle = value; } }
        public string Text1 { get { return m_reporter?.Text1; } set { if (m_reporter != null) m_reporter.Text1 = value; } }
        public string Text2 { get { return m_reporter?.Text2; } set { if (m_reporter != null) m_reporter.Text2 = value; } }
        public string Text3 { get { return m_reporter?.Text3; } set { if (m_reporter != null) m_reporter.Text3 = value; } }
        public int PercentageComplete => m_reporter?.PercentageComplete ?? 0;
        public void ReportProgress(int percent) => m_reporter?.ReportProgress(ToOverall(percent));
        public void ReportProgress(int percent, string text1) => m_reporter?.ReportProgress(ToOverall(percent), text1);
        public void ReportProgress(int percent, string title, string text1, string text2, string text3) => m_reporter?.ReportProgress(ToOverall(percent), title, text1, text2, text3);
    }
}
