/*
 * Lists the rows the model returns for the chosen version and filter, and previews the row picked.
 * Activate stores the file and version in the shared FolderViewData, which the provider and model
 * read, sets up the slider from the model, and calls FillList. FillList rebuilds the rows and
 * selects one, and that selection runs OnRowSelected, which asks the model for a local file,
 * records the version to view and shows a preview. Moving the slider or changing the filter reruns
 * FillList. The View button and the markup file name generator both read m_viewableVersion, which
 * ClearPreview resets on every refill.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The view tab: the file and its attachments (all, the primary file or the attachments) of
    /// the version picked on the slider, and a preview of the row picked: a DWF in the markup
    /// viewer (a markup is saved into the vault), a mail message, or a picture. Any row opens in
    /// the viewer on request.
    /// </summary>
    public class FileViewTabControl : TabPageControl, IExplorerControl
    {
        /// <summary>
        /// These are lowercase and include the dot, to match the lowercased result of
        /// Path.GetExtension, so ".JPG" also matches.
        /// </summary>
        private static readonly string[] s_pictureExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>
        /// The provider, and through it the model, is built over this object, so Activate must fill
        /// it before the model is asked anything.
        /// </summary>
        private readonly FolderViewData m_folderViewData = new FolderViewData();
        private readonly FileAttachmentsPreviewProvider m_provider;
        private readonly AttachmentsPreviewDataModel m_model;
        private readonly Controls.VersionSliderControl m_versionSlider;
        private readonly ComboBox m_filterComboBox;
        private readonly ListView m_listView;
        private readonly System.Windows.Forms.Label m_nameLabel;
        private readonly Button m_viewButton;
        private readonly PictureBox m_pictureBox;
        private readonly Controls.DWFMarkupControl m_dwfControl;
        private readonly Controls.PreviewMSGFileUserControl m_msgControl;
        private readonly ExplorerSelectionSet m_selectionSet = new ExplorerSelectionSet();
        /// <summary>
        /// The version behind the previewed row, or null while nothing is previewed; the View
        /// button is enabled only while it is set.
        /// </summary>
        private FileVersion m_viewableVersion;
        /// <summary>
        /// The slider position passed to the model; it is -1 until the slider reports a version.
        /// </summary>
        private int m_version = -1;

        public FileViewTabControl()
        {
            m_provider = new FileAttachmentsPreviewProvider(m_folderViewData);
            m_model = new AttachmentsPreviewDataModel(m_provider);
            m_model.SupportVersionSlider = true;
            m_model.EnableMarkup = true;

            m_filterComboBox = new ComboBox();
            m_filterComboBox.Name = "m_filterComboBox";
            m_filterComboBox.Dock = DockStyle.Left;
            m_filterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_filterComboBox.Items.AddRange(m_model.Filters.ToArray());
            // The first filter is selected before the handler is attached, so building the control
            // does not fill the list.
            m_filterComboBox.SelectedIndex = 0;
            m_filterComboBox.SelectedIndexChanged += (s, e) => FillList();

            m_versionSlider = new Controls.VersionSliderControl();
            m_versionSlider.Dock = DockStyle.Fill;
            m_versionSlider.Visible = m_model.SupportVersionSlider;
            // The slider passes the chosen version number, which is stored before the list is
            // refilled.
            m_versionSlider.SelectedVersionChanged += (s, version) => { m_version = version; FillList(); };

            Panel sliderPanel = new Panel();
            sliderPanel.Dock = DockStyle.Top;
            sliderPanel.Height = 50;
            sliderPanel.Controls.Add(m_versionSlider);
            sliderPanel.Controls.Add(m_filterComboBox);

            m_nameLabel = new System.Windows.Forms.Label();
            m_nameLabel.Dock = DockStyle.Fill;
            m_nameLabel.TextAlign = ContentAlignment.MiddleLeft;

            m_viewButton = new Button();
            m_viewButton.Name = "m_viewButton";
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

            m_listView = new ListView();
            m_listView.View = View.Details;
            m_listView.FullRowSelect = true;
            m_listView.HideSelection = false;
            // Only one row can be selected, and OnRowSelected reads only SelectedItems[0].
            m_listView.MultiSelect = false;
            m_listView.Dock = DockStyle.Left;
            m_listView.Width = 230;
            m_listView.Columns.Add(Resource.IDS_GENERALTEB_PROPERTY_NAME, 170);
            m_listView.Columns.Add("#", 40);
            m_listView.SelectedIndexChanged += OnRowSelected;

            m_pictureBox = new PictureBox();
            m_pictureBox.Dock = DockStyle.Fill;
            m_pictureBox.SizeMode = PictureBoxSizeMode.Zoom;

            m_dwfControl = new Controls.DWFMarkupControl();
            m_dwfControl.Dock = DockStyle.Fill;
            m_dwfControl.Visible = false;
            m_dwfControl.CreateViewer(m_model.EnableMarkup);
            // Names a saved markup after the previewed version's file, inside the folder of the
            // path it is given; it reads m_viewableVersion when it is called.
            m_dwfControl.FileNameGenerator = fileName => Path.Combine(Path.GetDirectoryName(fileName), m_viewableVersion.Name);
            m_dwfControl.OnFileAddedToVault += OnMarkupAddedToVault;

            m_msgControl = new Controls.PreviewMSGFileUserControl();
            m_msgControl.Dock = DockStyle.Fill;
            m_msgControl.Visible = false;

            // Fill controls are added first and docked bars last, because WinForms docks the
            // last-added control first: the slider panel goes at the very top, the name bar below
            // it, the list on the left, and the previews take the rest.
            Controls.Add(m_pictureBox);
            Controls.Add(m_dwfControl);
            Controls.Add(m_msgControl);
            Controls.Add(m_listView);
            Controls.Add(top);
            Controls.Add(sliderPanel);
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

        /// <summary>
        /// The slider lists the file's versions and its tip stands for the version selected.
        /// </summary>
        public void Activate(IExplorerObject activatedObject)
        {
            // Earlier rows and preview are cleared first, so an object that is neither a file nor
            // a file version leaves the tab empty.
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
                // Data and cache are reset before the new file is set, so the model does not
                // answer from the previous file.
                m_folderViewData.Clear();
                m_provider.ClearCache();
                m_folderViewData.CurrentSelectedFile = fileVersion.File;
                m_folderViewData.CurrentSelectedFileVersion = fileVersion;
                int versionsCount;
                string[] versionLabels;
                bool includeTip;
                m_model.GetVersionInfo(out versionsCount, out versionLabels, out includeTip);
                // Notification is off while the slider is set up, and the list is then filled once
                // by the explicit FillList call.
                m_versionSlider.DisableNotification = true;
                m_versionSlider.DisplayTipVersion = includeTip;
                m_versionSlider.VersionLabels = versionLabels;
                m_versionSlider.Versions = versionsCount;
                m_versionSlider.DisableNotification = false;
                // Each activation starts again from -1, because a slider position chosen for the
                // previous file does not carry over.
                m_version = -1;
                FillList();
            }
            catch (Exception ex)
            {
                // A failure shows its message in the name label instead of leaving the method.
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

        /// <summary>
        /// The tab keeps no selection of its own and reports success at once; a null callback is
        /// allowed.
        /// </summary>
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
            m_listView.Items.Clear();
            ClearPreview();
        }

        private void ClearPreview()
        {
            m_viewableVersion = null;
            m_nameLabel.Text = string.Empty;
            m_viewButton.Enabled = false;
            m_dwfControl.Visible = false;
            m_msgControl.Visible = false;
            // The picture is removed from the box before it is disposed, so the box never holds a
            // disposed image.
            Image old = m_pictureBox.Image;
            m_pictureBox.Image = null;
            if (old != null)
                old.Dispose();
        }

        /// <summary>
        /// The rows of the version and filter chosen; the primary file is picked.
        /// </summary>
        private void FillList()
        {
            m_listView.Items.Clear();
            ClearPreview();
            // Nothing is listed until Activate has set a file.
            if (m_folderViewData.CurrentSelectedFile == null)
                return;
            // The filter is passed as the combo's item text; a null answer from the model gives an
            // empty list.
            List<IExplorerObject> rows = m_model.GetGridData(m_version, m_filterComboBox.SelectedItem as string) ?? new List<IExplorerObject>();
            ListViewItem primary = null;
            foreach (IExplorerObject row in rows)
            {
                FileVersion version = m_provider.GetFileFromSelection(row);
                ListViewItem item = new ListViewItem(new string[] { version.Name, version.VersionNumber.ToString() });
                item.Tag = row;
                m_listView.Items.Add(item);
                // The row whose file has the selected file's MasterId is the primary file. If
                // there is none, the first row is picked; with no rows, nothing is picked.
                if (version.MasterId == m_folderViewData.CurrentSelectedFile.MasterId)
                    primary = item;
            }
            if (primary == null && m_listView.Items.Count > 0)
                primary = m_listView.Items[0];
            // Selecting the row raises SelectedIndexChanged, so this step also loads the preview
            // through OnRowSelected.
            if (primary != null)
                primary.Selected = true;
        }

        private void OnRowSelected(object sender, EventArgs e)
        {
            // The event also fires when a row is deselected; with nothing selected, the current
            // preview stays.
            if (m_listView.SelectedItems.Count == 0)
                return;
            ClearPreview();
            try
            {
                string actualFileName, warning;
                bool openWithViewer;
                string localFile = m_model.GetViewableFileName((IExplorerObject)m_listView.SelectedItems[0].Tag, out actualFileName, out warning, out openWithViewer);
                // Any warning is appended to the file name after a dash.
                m_nameLabel.Text = string.IsNullOrEmpty(warning) ? actualFileName : actualFileName + " - " + warning;
                // The version to view is read from the model right after the call, for the row
                // just asked about.
                m_viewableVersion = m_model.FileToView;
                m_viewButton.Enabled = m_viewableVersion != null;
                // Without a local file, only the name and the View button remain.
                if (!string.IsNullOrEmpty(localFile))
                    ShowPreview(localFile);
            }
            catch (Exception ex)
            {
                m_nameLabel.Text = ex.Message;
            }
        }

        /// <summary>
        /// DWF files show in the markup viewer, mail messages in their previewer while it is on,
        /// pictures as they are; other kinds open in the viewer.
        /// </summary>
        private void ShowPreview(string localFile)
        {
            string extension = Path.GetExtension(localFile).ToLowerInvariant();
            // The manager decides whether the file is a DWF, rather than the extension alone.
            if (FilePreviewerManager.IsDWF(localFile))
            {
                m_dwfControl.SetSourceFile(localFile, m_model.FileToView);
                m_dwfControl.Visible = true;
                m_dwfControl.BringToFront();
            }
            else if (extension == ".msg")
            {
                FilePreviewer previewer = FilePreviewerManager.Instance.GetActivePreviewer(extension);
                // The mail control is shown only if a previewer is active for .msg, it is set to
                // display, and DoPreview succeeds; DoPreview is not called when an earlier test
                // fails.
                m_msgControl.Visible = previewer != null && previewer.DisplayPreviewer && m_msgControl.DoPreview(localFile);
                m_msgControl.BringToFront();
            }
            else if (Array.IndexOf(s_pictureExtensions, extension) >= 0)
            {
                // The file is read with sharing allowed, and the image is copied into a new Bitmap
                // before the stream closes, because an Image loaded from a stream needs that
                // stream to stay open.
                using (FileStream stream = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Image image = Image.FromStream(stream))
                {
                    m_pictureBox.Image = new Bitmap(image);
                }
                // Any other kind of file gets no preview and is opened with the View button.
                m_pictureBox.BringToFront();
            }
        }

        /// <summary>
        /// A markup saved from the viewer is a new file in the vault: its folder's list shows it.
        /// </summary>
        private void OnMarkupAddedToVault(Connectivity.Services.Document.File markupFile)
        {
            m_nameLabel.Text = markupFile.Name;
            ExplorerCommandContext ctx = new ExplorerCommandContext(false);
            // The new file goes into a change list as an addition, and the list is sent to the
            // explorer so its views can show the file.
            ctx.ChangeList.OnAddition(new FileExplorerObject(markupFile), null);
            ExplorerApp.Instance.OnDataChange(ctx.ChangeList);
        }

        private void OnViewClick(object sender, EventArgs e)
        {
            if (m_viewableVersion == null)
                return;
            // Opens the version of the previewed row, which need not be the primary file.
            new ViewCommand(new ViewModel.View(m_viewableVersion)).ViewFileVersion();
        }
    }
}
