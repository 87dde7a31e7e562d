/*
 * Activate stores the explorer object, clears the tab's selection, rebuilds the version slider
 * when the tab has one, and then calls Refill, which empties the tab and calls the derived class's
 * Populate for the version that ActiveFileVersion resolves. A version picked on the slider takes
 * the place of the activated object's version until the next Activate or Deactivate, and picking
 * one refills the list without reloading the slider. Each row carries an explorer object in its
 * Tag. Selecting a row copies that tag into the selection set, and SetSelection selects the rows
 * whose tag equals the given object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Common part of the file preview tabs: they follow the explorer's selection (a file or a
    /// file version), fill a list of versions or related files for it, and offer the row the
    /// user picks as their own selection.
    /// </summary>
    public abstract class FilePreviewTabControl : TabPageControl, IExplorerControl
    {
        protected readonly ListView m_listView;
        /// <summary>
        /// The object last passed to Activate; null before the first Activate and after Deactivate.
        /// </summary>
        private IExplorerObject m_activeObject;
        private readonly ExplorerSelectionSet m_selectionSet = new ExplorerSelectionSet();
        private Controls.VersionSliderControl m_versionSlider;
        /// <summary>
        /// The file's versions in ascending version-number order, as loaded by FillVersionSlider;
        /// slider positions are looked up in this list.
        /// </summary>
        private List<FileVersion> m_sliderVersions;
        /// <summary>
        /// The version picked on the slider; null means the tab follows the activated object.
        /// </summary>
        private FileVersion m_sliderVersion;

        protected FilePreviewTabControl()
        {
            m_listView = new ListView();
            m_listView.View = View.Details;
            m_listView.FullRowSelect = true;
            m_listView.HideSelection = false;
            // With single selection the selection set holds at most one object.
            m_listView.MultiSelect = false;
            m_listView.Dock = DockStyle.Fill;
            m_listView.SelectedIndexChanged += OnListSelectionChanged;
            Controls.Add(m_listView);
        }

        /// <summary>
        /// The file version the tab shows: the selected version, or the file's current version.
        /// </summary>
        protected FileVersion ActiveFileVersion
        {
            get
            {
                // Order of precedence: the slider pick, then a version object, then a file's
                // current version. Any other object gives null, and Refill then leaves the list
                // empty.
                if (m_sliderVersion != null)
                    return m_sliderVersion;
                FileVersionExplorerObject fveo = m_activeObject as FileVersionExplorerObject;
                if (fveo != null)
                    return fveo.FileVersion;
                FileExplorerObject feo = m_activeObject as FileExplorerObject;
                return feo != null ? feo.File.FileVersion : null;
            }
        }

        /// <summary>
        /// A version slider above the tab: it lists the file's versions, labelled by the first
        /// registered version slider provider, and the tab shows the version picked on it.
        /// </summary>
        protected void AddVersionSlider()
        {
            m_versionSlider = new Controls.VersionSliderControl();
            m_versionSlider.Dock = DockStyle.Top;
            m_versionSlider.SelectedVersionChanged += OnSelectedVersionChanged;
            Controls.Add(m_versionSlider);
        }

        private void FillVersionSlider()
        {
            // Cleared first so that ActiveFileVersion resolves the newly activated object, not a
            // pick made on the previous file.
            m_sliderVersion = null;
            FileVersion fileVersion = ActiveFileVersion;
            // A null result from the request becomes an empty list, so the sort and the slider
            // setup still run with zero versions.
            m_sliderVersions = fileVersion == null ? new List<FileVersion>()
                : RequestWrapper.GetFileVersionsRequestWrapper(fileVersion.File, false) ?? new List<FileVersion>();
            // For example, versions 3, 1, 2 become 1, 2, 3, so labels and positions run from
            // oldest to newest.
            m_sliderVersions.Sort((a, b) => a.VersionNumber.CompareTo(b.VersionNumber));
            IVersionSliderProviderService sliders = Common.CommonApp.Instance.Services.Get<IVersionSliderProviderService>();
            // Falls back to VaultVersionSliderProvider when the service is missing or has no
            // providers registered.
            IVersionSliderProvider provider = sliders != null && sliders.Filters.Count > 0 ? sliders.Filters[0] : new VaultVersionSliderProvider();
            m_versionSlider.VersionLabels = provider.LabelsForSlider(m_sliderVersions.ConvertAll(v => new FileVersionExplorerObject(v))).ToArray();
            m_versionSlider.Versions = m_sliderVersions.Count;
            // Notification is off while the slider is placed on the active version, so this
            // placement is not taken as a user pick and m_sliderVersion stays null.
            m_versionSlider.DisableNotification = true;
            if (fileVersion != null)
                m_versionSlider.CurrentVersion = fileVersion.VersionNumber;
            m_versionSlider.DisableNotification = false;
        }

        private void OnSelectedVersionChanged(object sender, int versionNum)
        {
            // If there is no list, or the number is not in it, the result is null and the tab
            // falls back to the activated object's version.
            m_sliderVersion = m_sliderVersions == null ? null : m_sliderVersions.Find(v => v.VersionNumber == versionNum);
            Refill();
        }

        protected void AddColumns(params string[] captions)
        {
            // Each column is 150 pixels wide, and a null caption becomes an empty header.
            foreach (string caption in captions)
                m_listView.Columns.Add(caption ?? string.Empty, 150);
        }

        /// <summary>
        /// One list row per object, with the given cell texts.
        /// </summary>
        protected void AddRow(IExplorerObject tag, params string[] cells)
        {
            // The first cell is the item text and the rest are subitems; a call with no cells
            // gives a row with empty text.
            ListViewItem item = new ListViewItem(cells.Length > 0 ? cells[0] : string.Empty);
            for (int i = 1; i < cells.Length; i++)
                item.SubItems.Add(cells[i] ?? string.Empty);
            item.Tag = tag;
            m_listView.Items.Add(item);
        }

        /// <summary>
        /// Fills the list (and any summary) for the version shown.
        /// </summary>
        protected abstract void Populate(FileVersion fileVersion);

        /// <summary>
        /// Empties the list and any summary.
        /// </summary>
        protected virtual void ClearTab()
        {
            m_listView.Items.Clear();
        }

        public void Refill()
        {
            // EndUpdate is in finally, so redrawing resumes even when Populate throws.
            m_listView.BeginUpdate();
            try
            {
                ClearTab();
                FileVersion fileVersion = ActiveFileVersion;
                if (fileVersion != null)
                    Populate(fileVersion);
            }
            finally
            {
                m_listView.EndUpdate();
            }
        }

        #region IExplorerControl Members

        public Control Control
        {
            get { return this; }
        }

        public void Activate(IExplorerObject activatedObject)
        {
            m_activeObject = activatedObject;
            m_selectionSet.Objects.Clear();
            // Any failure while loading versions or filling empties the tab and shows the message
            // as a single row. That row has no Tag, so selecting it adds nothing to the selection
            // set.
            try
            {
                if (m_versionSlider != null)
                    FillVersionSlider();
                Refill();
            }
            catch (Exception ex)
            {
                ClearTab();
                m_listView.Items.Add(new ListViewItem(ex.Message));
            }
        }

        public void Deactivate()
        {
            // The slider pick is dropped, but the slider control keeps its old labels until the
            // next Activate.
            m_activeObject = null;
            m_sliderVersion = null;
            m_selectionSet.Objects.Clear();
            ClearTab();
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
            // Matching uses the object's Equals; for FileExplorerObject that means the same file
            // master, whatever version the row holds.
            foreach (ListViewItem item in m_listView.Items)
                item.Selected = selection != null && selection.Equals(item.Tag);
            // The callback always gets true, even when no row matched.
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

        private void OnListSelectionChanged(object sender, EventArgs e)
        {
            // Rebuilt from scratch on each change; rows whose tag is not an explorer object are
            // skipped.
            m_selectionSet.Objects.Clear();
            foreach (ListViewItem item in m_listView.SelectedItems)
            {
                IExplorerObject selected = item.Tag as IExplorerObject;
                if (selected != null)
                    m_selectionSet.Objects.Add(selected);
            }
        }

        protected static string FormatDate(DateTime date)
        {
            // DateTime.MinValue counts as no date and shows empty. Other dates use the current
            // culture's general short date-and-time pattern.
            return date == DateTime.MinValue ? string.Empty : date.ToString("g");
        }
    }
}
