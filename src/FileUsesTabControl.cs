/*
 * Fills the uses tab with the version's direct child dependencies, one row per child version, and
 * sets the info control's direct and total counts. Populate asks for the children once to build
 * the rows. CountAll then walks the whole dependency graph with its own requests, counting each
 * distinct version below the start. The same walk goes upward when children is false, and it can
 * count distinct files instead of versions.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The files the version uses (its children), with how many it uses directly and in all.
    /// </summary>
    public class FileUsesTabControl : FilePreviewTabControl
    {
        private readonly PreviewPaneUsesInfoControl m_infoControl;

        public FileUsesTabControl()
        {
            m_infoControl = new PreviewPaneUsesInfoControl();
            m_infoControl.Dock = DockStyle.Top;
            Controls.Add(m_infoControl);
            AddVersionSlider();
            AddColumns(Resource.IDS_GENERALTEB_PROPERTY_NAME, "#", Utilities.ResourceUtil.GetString("versionDateColumn"));
        }

        public override string Label
        {
            get { return Resource.IDS_FILEPREVIEWTAB_USES; }
        }

        protected override void ClearTab()
        {
            base.ClearTab();
            m_infoControl.Clear();
        }

        protected override void Populate(FileVersion fileVersion)
        {
            // A null answer from the request counts as no children, so no rows are added and
            // DirectChildren becomes 0.
            List<FileVersion.Dependency> direct = RequestWrapper.GetChildDependenciesRequestWrapper(fileVersion) ?? new List<FileVersion.Dependency>();
            foreach (FileVersion.Dependency dependency in direct)
            {
                FileVersion child = dependency.Child;
                // Dependencies without a child version get no row, but they still count in
                // DirectChildren, which uses direct.Count.
                if (child != null)
                    AddRow(new FileVersionExplorerObject(child), child.Name, child.VersionNumber.ToString(), FormatDate(child.CheckInDate));
            }
            m_infoControl.DirectChildren = direct.Count;
            // The total comes from a separate walk that repeats the direct request. For example,
            // if A uses B and C and B uses C, DirectChildren is 2 and TotalChildren is 2, since C
            // is counted once.
            m_infoControl.TotalChildren = CountAll(fileVersion, true);
        }

        /// <summary>
        /// Distinct versions below (children) or above (parents) the version, at any depth; with
        /// countFiles, the distinct files those versions belong to.
        /// </summary>
        internal static int CountAll(FileVersion fileVersion, bool children, bool countFiles = false)
        {
            // Holds the Ids of versions already queued, so a version reachable by several paths,
            // or through a cycle, is counted and walked once.
            HashSet<long> seen = new HashSet<long>();
            HashSet<long> files = new HashSet<long>();
            // An explicit stack gives a depth-first walk without recursion, so a long dependency
            // chain does not deepen the call stack.
            Stack<FileVersion> pending = new Stack<FileVersion>();
            pending.Push(fileVersion);
            while (pending.Count > 0)
            {
                FileVersion current = pending.Pop();
                List<FileVersion.Dependency> next = children
                    ? RequestWrapper.GetChildDependenciesRequestWrapper(current)
                    : RequestWrapper.GetParentDependenciesRequestWrapper(current, File.Attributes.AllFiles);
                // A null request result for one node skips only that branch.
                if (next == null)
                    continue;
                foreach (FileVersion.Dependency dependency in next)
                {
                    FileVersion other = children ? dependency.Child : dependency.Parent;
                    // The starting version is never counted, even when a cycle leads back to it.
                    if (other != null && other.Id != fileVersion.Id && seen.Add(other.Id))
                    {
                        // Records the MasterId of each counted version, so two versions of one
                        // file give one entry here.
                        files.Add(other.MasterId);
                        pending.Push(other);
                    }
                }
            }
            // For example, if versions 3 and 4 of one file are both below the start, seen counts 2
            // and files counts 1.
            return countFiles ? files.Count : seen.Count;
        }
    }
}
