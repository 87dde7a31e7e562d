using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A slider over a file's revisions (or versions): one stop per entry of Versions, with
    /// Versions[0] the newest at the right end. Moving it reports the chosen entry through
    /// SelectedRevChanged unless DisableNotification is set.
    /// </summary>
    public class GeneralRevSliderControl : UserControl
    {
        public event SelectedRevChangedHandler SelectedRevChanged;

        private readonly TrackBar m_trackBar;
        private readonly Label m_label;
        private ArrayList m_versions = new ArrayList();
        private string[] m_revisionLabels;
        private bool m_settingValue;

        public GeneralRevSliderControl()
        {
            m_trackBar = new TrackBar();
            m_trackBar.Dock = DockStyle.Fill;
            m_trackBar.Minimum = 0;
            m_trackBar.Maximum = 0;
            m_trackBar.TickStyle = TickStyle.BottomRight;
            m_trackBar.LargeChange = 1;
            m_trackBar.ValueChanged += OnValueChanged;

            m_label = new Label();
            m_label.Dock = DockStyle.Bottom;
            m_label.TextAlign = ContentAlignment.MiddleCenter;
            m_label.Height = 18;

            Controls.Add(m_trackBar);
            Controls.Add(m_label);
        }

        /// <summary>
        /// Number of stops.
        /// </summary>
        public int NumRevisions
        {
            get { return m_trackBar.Maximum + 1; }
            set
            {
                m_settingValue = true;
                try
                {
                    m_trackBar.Maximum = Math.Max(0, value - 1);
                }
                finally
                {
                    m_settingValue = false;
                }
                UpdateLabel();
            }
        }

        /// <summary>
        /// The text shown for each entry of Versions, in the same order; the entry itself when
        /// null.
        /// </summary>
        public string[] RevisionLabels
        {
            get { return m_revisionLabels; }
            set
            {
                m_revisionLabels = value;
                UpdateLabel();
            }
        }

        /// <summary>
        /// The version names, newest first.
        /// </summary>
        public ArrayList Versions
        {
            get { return m_versions; }
            set
            {
                m_versions = value ?? new ArrayList();
                UpdateLabel();
            }
        }

        /// <summary>
        /// While set, moving the slider (by code or by hand) raises no SelectedRevChanged.
        /// </summary>
        public bool DisableNotification { get; set; }

        /// <summary>
        /// The version at the slider's position; setting a name not in Versions leaves the slider
        /// where it is.
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                int index = IndexOfPosition(m_trackBar.Value);
                return index >= 0 && index < m_versions.Count ? m_versions[index] as string : null;
            }
            set
            {
                int index = value == null ? -1 : m_versions.IndexOf(value);
                if (index < 0)
                    return;
                int position = Math.Min(m_trackBar.Maximum, Math.Max(0, m_trackBar.Maximum - index));
                m_trackBar.Value = position;
                UpdateLabel();
            }
        }

        /// <summary>
        /// Position 0 (left) is the oldest entry, the last index of Versions.
        /// </summary>
        private int IndexOfPosition(int position)
        {
            return m_trackBar.Maximum - position;
        }

        private void UpdateLabel()
        {
            int index = IndexOfPosition(m_trackBar.Value);
            if (m_revisionLabels != null && index >= 0 && index < m_revisionLabels.Length)
                m_label.Text = m_revisionLabels[index];
            else
                m_label.Text = CurrentVersion ?? string.Empty;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            UpdateLabel();
            if (m_settingValue || DisableNotification)
                return;
            if (SelectedRevChanged != null)
                SelectedRevChanged(this, CurrentVersion);
        }
    }
}
