using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The view tab: names the version's visualization (or the version itself when it has none),
    /// shows it when it is a picture, and opens it in the viewer on request.
    /// </summary>
    public class FileViewTabControl : TabPageControl, IExplorerControl
    {
        private static readonly string[] s_pictureExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        private readonly System.Windows.Forms.Label m_nameLabel;
        private readonly Button m_viewButton;
        private readonly PictureBox m_pictureBox;
        private readonly ExplorerSelectionSet m_selectionSet = new ExplorerSelectionSet();
        private FileVersion m_viewableVersion;

        public FileViewTabControl()
        {
            m_nameLabel = new System.Windows.Forms.Label();
            m_nameLabel.Dock = DockStyle.Fill;
            m_nameLabel.TextAlign = ContentAlignment.MiddleLeft;

            m_viewButton = new Button();
            m_viewButton.Dock = DockStyle.Right;
            m_viewButton.AutoSize = true;
            m_viewButton.Text = Resource.IDS_FILEPREVIEWTAB_VIEW;
            m_viewButton.Enabled = false;
            m_viewButton.Click += OnViewClick;

            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 30;
            top.Controls.Add(m_nameLabel);
            top.Controls.Add(m_viewButton);

            m_pictureBox = new PictureBox();
            m_pictureBox.Dock = DockStyle.Fill;
            m_pictureBox.SizeMode = PictureBoxSizeMode.Zoom;

            Controls.Add(m_pictureBox);
            Controls.Add(top);
        }

        public override string Label
        {
            get { return Resource.IDS_FILEPREVIEWTAB_VIEW; }
        }

        #region IExplorerControl Members

        public Control Control
        {
            get { return this; }
        }

        public void Activate(IExplorerObject activatedObject)
        {
            Clear();
            FileVersion fileVersion = null;
            if (activatedObject is FileVersionExplorerObject)
                fileVersion = ((FileVersionExplorerObject)activatedObject).FileVersion;
            else if (activatedObject is FileExplorerObject)
                fileVersion = ((FileExplorerObject)activatedObject).File.FileVersion;
            if (fileVersion == null)
                return;

            try
            {
                m_viewableVersion = RequestWrapper.GetViewableFileVersion(fileVersion) ?? fileVersion;
                m_nameLabel.Text = m_viewableVersion.Name;
                m_viewButton.Enabled = true;
                ShowPicture(m_viewableVersion);
            }
            catch (Exception ex)
            {
                m_nameLabel.Text = ex.Message;
            }
        }

        public void Deactivate()
        {
            Clear();
        }

        public ExplorerSelectionSet SelectionSet
        {
            get { return m_selectionSet; }
        }

        public ISelectionProvider SelectionProvider
        {
            get { return null; }
        }

        public void SetSelection(IExplorerObject selection, SetSelectionCallback callback)
        {
            if (callback != null)
                callback(true);
        }

        public ICustomizer Customizer
        {
            get { return null; }
        }

        public CommandProviderSet CommandProviders
        {
            get { return null; }
        }

        #endregion

        private void Clear()
        {
            m_viewableVersion = null;
            m_nameLabel.Text = string.Empty;
            m_viewButton.Enabled = false;
            Image old = m_pictureBox.Image;
            m_pictureBox.Image = null;
            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// Pictures are downloaded to the viewer folder and shown; other kinds open in the viewer.
        /// </summary>
        private void ShowPicture(FileVersion version)
        {
            string extension = Path.GetExtension(version.Name ?? string.Empty).ToLowerInvariant();
            if (Array.IndexOf(s_pictureExtensions, extension) < 0)
                return;

            string localFile;
            ViewModel.View.DownloadVersionToView(version, out localFile);
            using (FileStream stream = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Image image = Image.FromStream(stream))
            {
                m_pictureBox.Image = new Bitmap(image);
            }
        }

        private void OnViewClick(object sender, EventArgs e)
        {
            if (m_viewableVersion == null)
                return;
            new ViewCommand(new ViewModel.View(m_viewableVersion)).ViewFileVersion();
        }
    }
}
