using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A "save report" button for the result pages of the wizards. It asks for a file of one of
    /// the kinds set with SetFilters and hands the chosen path to OnSave, which writes the report.
    /// </summary>
    public class ReportControl : UserControl
    {
        public enum FileType
        {
            TXT,
            CSV,
            HTML,
            XML,
            TextFile = TXT
        }

        /// <summary>
        /// Writes the report to the path the user chose.
        /// </summary>
        public SaveReportEvent OnSave;

        private readonly Button m_saveButton;
        private FileType[] m_filters = new FileType[] { FileType.TXT };

        public ReportControl()
        {
            m_saveButton = new Button();
            m_saveButton.Text = Utilities.ResourceUtil.GetString("saveReportButton");
            m_saveButton.AutoSize = true;
            m_saveButton.Dock = DockStyle.Fill;
            m_saveButton.Click += OnSaveButtonClick;
            Controls.Add(m_saveButton);
        }

        /// <summary>
        /// The file kinds offered, the first one preselected.
        /// </summary>
        public void SetFilters(FileType[] fileTypes)
        {
            m_filters = (fileTypes != null && fileTypes.Length > 0) ? fileTypes : new FileType[] { FileType.TXT };
        }

        private static string GetFilter(FileType type)
        {
            string extension = type.ToString().ToLowerInvariant();
            return string.Format("{0} (*.{1})|*.{1}", type.ToString(), extension);
        }

        private void OnSaveButtonClick(object sender, EventArgs e)
        {
            if (OnSave == null)
                return;

            List<string> filters = new List<string>();
            foreach (FileType type in m_filters)
                filters.Add(GetFilter(type));

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = string.Join("|", filters.ToArray());
                dlg.FilterIndex = 1;
                dlg.DefaultExt = m_filters[0].ToString().ToLowerInvariant();
                dlg.AddExtension = true;
                dlg.OverwritePrompt = true;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                try
                {
                    OnSave(dlg.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
