using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Foundation.Services;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The file's history: every version, newest first, with its date, author and comment, and
    /// above the list how many versions there are and which of them the local copy is. For a
    /// file with revisions only the last version of each revision is listed until "Show all
    /// versions" is checked.
    /// </summary>
    public class FileVersionsTabControl : FilePreviewTabControl
    {
        private readonly PreviewPaneVersionsInfoControl m_infoControl;

        public FileVersionsTabControl()
        {
            m_infoControl = new PreviewPaneVersionsInfoControl();
            m_infoControl.Dock = DockStyle.Top;
            m_infoControl.ShowAllVersions.CheckedChanged += (s, e) => Refill();
            Controls.Add(m_infoControl);
            AddColumns(Resource.IDS_GENERALTEB_PROPERTY_NAME, "#", Utilities.ResourceUtil.GetString("versionDateColumn"),
                Utilities.ResourceUtil.GetString("versionUserColumn"), Utilities.ResourceUtil.GetString("versionCommentColumn"));
        }

        public override string Label
        {
            get { return Resource.IDS_FILEPREVIEWTAB_VERSIONS; }
        }

        protected override void ClearTab()
        {
            base.ClearTab();
            m_infoControl.Clear();
        }

        protected override void Populate(FileVersion fileVersion)
        {
            List<FileVersion> versions = RequestWrapper.GetFileVersionsRequestWrapper(fileVersion.File, false) ?? new List<FileVersion>();
            List<FileVersionExplorerObject> rows = versions.ConvertAll(v => new FileVersionExplorerObject(v));
            // The registered history filters order the versions (newest first).
            HistoryPanelProviderService history = Common.CommonApp.Instance.Services.Get<IHistoryPanelProviderService>() as HistoryPanelProviderService;
            if (history != null)
                foreach (VaultHistoryFilterProvider filter in history.Filters.FindAll(f => f is VaultHistoryFilterProvider))
                    rows = filter.FilterFileVersions(rows);

            HashSet<string> revisions = new HashSet<string>();
            foreach (FileVersion version in versions)
                if (!version.RevisionInfo.IsNullRevision)
                    revisions.Add(version.RevisionInfo.RevisionLabel);
            m_infoControl.ShowRevisionInfo(revisions.Count > 0);
            m_infoControl.ShowAllVersions.Enabled = revisions.Count > 0;

            HashSet<string> listed = new HashSet<string>();
            foreach (FileVersionExplorerObject row in rows)
            {
                FileVersion version = row.FileVersion;
                if (revisions.Count > 0 && !m_infoControl.ShowAllVersions.Checked && !listed.Add(version.RevisionInfo.RevisionLabel))
                    continue;
                AddRow(row, version.Name, version.VersionNumber.ToString(),
                    FormatDate(version.CheckInDate), version.CreateUserName, version.Comment);
            }
            m_infoControl.NumberOfVersions = versions.Count;
            m_infoControl.NumberOfRevisions = revisions.Count;
            SetLocalSameAs(fileVersion.File, versions);
        }

        /// <summary>
        /// The copy in the file's working folder: missing, the same as a version (by checksum), or
        /// changed since the latest version.
        /// </summary>
        private void SetLocalSameAs(File file, List<FileVersion> versions)
        {
            Folder[] folders = file.ParentFolders(ConnectionManager.Instance.Connection);
            string workingFolder = folders.Length == 0 ? null
                : VaultExplorerAppBase.Instance.CurrentWorkingFolder.Retrieve(ConnectionManager.Instance.Connection, folders[0].FullName);
            string localPath = string.IsNullOrEmpty(workingFolder) ? null : System.IO.Path.Combine(workingFolder, file.Name);
            if (localPath == null || !System.IO.File.Exists(localPath))
            {
                m_infoControl.SetLocalSameAs(false, 0, false);
                return;
            }
            int checksum = Connectivity.Common.Checksum.CalcCRC32(localPath);
            // The list runs oldest first: the latest version with the same content is named.
            FileVersion same = versions.FindLast(v => v.Checksum == checksum);
            if (same != null)
                m_infoControl.SetLocalSameAs(true, same.VersionNumber, false);
            else
                m_infoControl.SetLocalSameAs(true, versions.Count == 0 ? 0 : versions.Max(v => v.VersionNumber), true);
        }
    }
}
