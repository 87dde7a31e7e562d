/*
 * Lists the files whose versions reference the shown version and counts them. Populate fetches the
 * direct parent dependencies, keeps one parent per file or one per version depending on the
 * "include parent versions" check, adds a row for each kept parent, then sets the direct and total
 * counts on the info control. Toggling that check calls Refill, which runs Populate again.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The files that use the version (its parents), with how many use it directly and in all.
    /// </summary>
    public class FileWhereUsedControl : FilePreviewTabControl
    {
        private readonly PreviewPaneWhereUsedInfoControl m_infoControl;

        public FileWhereUsedControl()
        {
            m_infoControl = new PreviewPaneWhereUsedInfoControl();
            m_infoControl.Dock = DockStyle.Top;
            m_infoControl.AddIncludeParentVersionsCheckChanged((s, e) => Refill());
            Controls.Add(m_infoControl);
            AddVersionSlider();
            AddColumns(Resource.IDS_GENERALTEB_PROPERTY_NAME, "#", Utilities.ResourceUtil.GetString("versionDateColumn"));
        }

        public override string Label
        {
            get { return Resource.IDS_FILEPREVIEWTAB_WHEREUSED; }
        }

        protected override void ClearTab()
        {
            base.ClearTab();
            m_infoControl.Clear();
        }

        /// <summary>
        /// Older versions of a parent are listed only when "include parent versions" is on.
        /// </summary>
        protected override void Populate(FileVersion fileVersion)
        {
            List<FileVersion.Dependency> direct = RequestWrapper.GetParentDependenciesRequestWrapper(fileVersion, File.Attributes.AllFiles) ?? new List<FileVersion.Dependency>();
            Dictionary<long, FileVersion> shown = new Dictionary<long, FileVersion>();
            foreach (FileVersion.Dependency dependency in direct)
            {
                FileVersion parent = dependency.Parent;
                if (parent == null)
                    continue;
                if (!m_infoControl.IncludeParentVersions)
                {
                    FileVersion kept;
                    // Without parent versions the key is the file's MasterId and the highest
                    // version wins in any order: if v5 and v2 of one file both use this version,
                    // v5 is kept, and an equal version number found later is skipped.
                    if (shown.TryGetValue(parent.MasterId, out kept) && kept.VersionNumber >= parent.VersionNumber)
                        continue;
                    shown[parent.MasterId] = parent;
                }
                else
                {
                    // Keyed by version Id, so each distinct parent version gets one row and
                    // repeated dependencies on the same version collapse.
                    shown[parent.Id] = parent;
                }
            }
            foreach (FileVersion parent in shown.Values)
                AddRow(new FileVersionExplorerObject(parent), parent.Name, parent.VersionNumber.ToString(), FormatDate(parent.CheckInDate));

            // Counts the rows after duplicates are merged, not the raw dependency list.
            m_infoControl.DirectParents = shown.Count;
            // Counted as the direct parents are: files, or versions when parent versions are included.
            m_infoControl.TotalParents = FileUsesTabControl.CountAll(fileVersion, false, !m_infoControl.IncludeParentVersions);
        }
    }
}
