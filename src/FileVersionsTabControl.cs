using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The file's history: every version, newest first, with its date, author and comment, and
    /// above the list how many versions there are.
    /// </summary>
    public class FileVersionsTabControl : FilePreviewTabControl
    {
        private readonly PreviewPaneVersionsInfoControl m_infoControl;

        public FileVersionsTabControl()
        {
            m_infoControl = new PreviewPaneVersionsInfoControl();
            m_infoControl.Dock = DockStyle.Top;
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
            versions.Sort((a, b) => b.VersionNumber.CompareTo(a.VersionNumber));
            foreach (FileVersion version in versions)
            {
                AddRow(new FileVersionExplorerObject(version), version.Name, version.VersionNumber.ToString(),
                    FormatDate(version.CheckInDate), version.CreateUserName, version.Comment);
            }
            m_infoControl.NumberOfVersions = versions.Count;
        }
    }
}
