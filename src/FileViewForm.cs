using System;
using System.Drawing;
using System.Windows.Forms;
using Connectivity.Explorer.Document.Controls;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The built-in viewer window for a DWF visualization file: the DWF control showing the
    /// downloaded file, titled with the file's name, with an optional watermark line. When the
    /// viewer cannot be created DwfViewerSucceeded is false and the caller opens the file
    /// another way.
    /// </summary>
    public class FileViewForm : Form
    {
        private readonly DWFControl m_dwfControl;
        private bool m_dwfViewerSucceeded;

        public FileViewForm(string fileName, string localFilePath, FileVersion fileVersion, bool showWatermark)
        {
            Text = fileName;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(900, 700);
            ShowInTaskbar = true;

            m_dwfControl = new DWFControl();
            m_dwfControl.Dock = DockStyle.Fill;
            Controls.Add(m_dwfControl);

            if (showWatermark && fileVersion != null)
            {
                System.Windows.Forms.Label watermark = new System.Windows.Forms.Label();
                watermark.Dock = DockStyle.Bottom;
                watermark.TextAlign = ContentAlignment.MiddleCenter;
                watermark.ForeColor = SystemColors.GrayText;
                watermark.Text = string.Format("{0} ({1})", fileVersion.Name, fileVersion.VersionNumber);
                Controls.Add(watermark);
            }

            try
            {
                // Read-only: the window only views the file.
                m_dwfControl.CreateViewer(false);
                m_dwfControl.SetSourceFile(localFilePath, fileVersion);
                m_dwfViewerSucceeded = m_dwfControl.IsDWFViewerInstalled;
            }
            catch (Exception)
            {
                m_dwfViewerSucceeded = false;
            }
        }

        /// <summary>
        /// Whether the DWF viewer could be created and loaded the file.
        /// </summary>
        public bool DwfViewerSucceeded
        {
            get { return m_dwfViewerSucceeded; }
        }
    }
}
