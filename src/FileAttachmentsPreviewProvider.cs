/*
 * Supplies attachment preview data for the file currently selected in a FolderViewData. For a
 * chosen version, or -1 for the latest, it builds a grid list of the manually attached child files
 * followed by the file itself. That list is narrowed by an All, Primary or Attached filter. Each
 * built list is cached by version number, and copies move between the cache and the current grid
 * list, so clearing one leaves the other intact. The version slider is fed from the folder data's
 * version list, and a new file-version property provider is built on each request.
 */
using System.Collections.Generic;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Provides File Attachments Preview data to the preview Pane
    /// </summary>
    public class FileAttachmentsPreviewProvider : IAttachmentsPreviewProvider
    {
        private FolderViewData m_folderViewData;
        private List<string> m_filters;
        private const string SERVICE_NAME = "File Preview";
        private List<IExplorerObject> m_gridData;
        /// <summary>
        /// Keys are version numbers plus -1 for the latest; the selected file is not part of the
        /// key, and ClearCache is the only place that empties the map.
        /// </summary>
        private Dictionary<int, List<IExplorerObject>> m_gridDataCache = new Dictionary<int, List<IExplorerObject>>();
        /// <summary>
        /// Set from localized resources in the constructor and then compared against incoming
        /// filter strings.
        /// </summary>
        private string ALL_FILTER = string.Empty;
        private string PRIMARY_FILTER = string.Empty;
        private string ATTACHED_FILTER = string.Empty;

        public FileAttachmentsPreviewProvider(FolderViewData folderViewData)
        {
            m_folderViewData = folderViewData;

            // store localized filter strings
            m_filters = new List<string>(3);
            ALL_FILTER = Resource.AttachmentsPreviewAllFilter;
            m_filters.Add(ALL_FILTER);
            PRIMARY_FILTER = Resource.AttachmentsPreviewPrimaryFilter;
            m_filters.Add(PRIMARY_FILTER);
            ATTACHED_FILTER = Resource.AttachmentsPreviewAttachedFilter;
            m_filters.Add(ATTACHED_FILTER);
        }

        #region IAttachmentsPreviewProvider Members

        public FolderViewData FolderViewData
        {
            get
            {
                return m_folderViewData;
            }
        }

        public string ServiceName
        {
            get
            {
                return SERVICE_NAME;
            }
        }

        public List<IExplorerObject> GridData
        {
            get
            {
                return m_gridData;
            }
        }

        public List<string> GetFilters()
        {
            return m_filters;
        }

        /// <summary>
        /// The grid list ends with the selected file and starts with its attachments, and
        /// comparisons ignore case. Example: [A1, A2, F] gives the list itself for empty or All,
        /// [F] for Primary, and [A1, A2] for any other string.
        /// </summary>
        private List<IExplorerObject> GetGridDataByFilter(string filter)
        {
            if (filter == string.Empty || 
                string.Compare(filter, ALL_FILTER, true)==0)
            {
                return m_gridData;
            }

            if (string.Compare(filter, PRIMARY_FILTER, true)==0)
            {
                List<IExplorerObject> primary = new List<IExplorerObject>(1);
                primary.Add(m_gridData[m_gridData.Count - 1]);
                return primary;
            }
            List<IExplorerObject> attached = new List<IExplorerObject>(m_gridData.Count-1);
            for (int i = 0; i < m_gridData.Count - 1; i++)
            {
                attached.Add(m_gridData[i]);
            }
            return attached;
        }

        /// <summary>
        /// On a cache hit the grid becomes a copy of the cached list and no server request is made.
        /// </summary>
        private void GetGridDataForFileVersion(FileVersionExplorerObject fv, bool latest, bool releasedBiased)
        {
            List<Connectivity.Services.Document.FileVersion.Dependency> dependencies = null;
            if ((latest && m_gridDataCache.ContainsKey(-1)) ||
                (!latest && m_gridDataCache.ContainsKey(fv.FileVersion.VersionNumber)))
            {
                if (latest)
                    m_gridData = new List<IExplorerObject>(m_gridDataCache[-1]);
                else
                    m_gridData = new List<IExplorerObject>(m_gridDataCache[fv.FileVersion.VersionNumber]);
                return;
            }

            // The latest grid uses the longer overload that also passes releasedBiased; a specific
            // version uses the plain one.
            if (latest)
            {
                dependencies = RequestWrapper.GetChildDependenciesRequestWrapper(fv.FileVersion, false, true, Connectivity.Services.Document.File.Attributes.None, releasedBiased); 
            }
            else
            {
                dependencies = RequestWrapper.GetChildDependenciesRequestWrapper(fv.FileVersion); 
            }

            if (m_gridData == null)
            {
                m_gridData = new List<IExplorerObject>();
            }
            else
            {
                m_gridData.Clear();
            }

            foreach (Connectivity.Services.Document.FileVersion.Dependency dependency in dependencies)
            {
                // Only manually added dependencies become grid rows; other children are left out.
                if(dependency.IsManulAdd)
                {
                    m_gridData.Add(new FileVersionExplorerObject(dependency.Child));
                }
            }

            // Added last, which is what the Primary and Attached filters rely on.
            m_gridData.Add(fv);

            // Stored as a copy so the next in-place Clear of m_gridData cannot empty the cached
            // entry.
            if (latest)
            {
                m_gridDataCache.Add(-1, new List<IExplorerObject>(m_gridData));
            }
            else
            {
                m_gridDataCache.Add(fv.FileVersion.VersionNumber, new List<IExplorerObject>(m_gridData));
            }
        }

        /// <summary>
        /// Returns null when no file is selected. Otherwise it replaces the current grid list: -1
        /// loads the latest grid, and other values are used as keys into the selected file's
        /// version list.
        /// </summary>
        public List<IExplorerObject> GetGridData(int version, string filter)
        {
            if (m_folderViewData.CurrentSelectedFile != null)
            {
                if (version == -1)
                {
                    // Defaults the selected version to the file's own version when none has been
                    // chosen.
                    if (m_folderViewData.CurrentSelectedFileVersion == null)
                    {
                        m_folderViewData.CurrentSelectedFileVersion = m_folderViewData.CurrentSelectedFile.FileVersion;
                    }

                    GetGridDataForFileVersion(new FileVersionExplorerObject(m_folderViewData.CurrentSelectedFileVersion), true, false);
                }
                else
                {
                    System.Collections.SortedList versions = this.FolderViewData.GetFileVersions(m_folderViewData.CurrentSelectedFile);
                    FileVersionExplorerObject fv = new FileVersionExplorerObject((Connectivity.Services.Document.FileVersion)versions[version]);
                    GetGridDataForFileVersion(fv, false, false);
                }

                return GetGridDataByFilter(filter);

            }

            return null;
        }

        /// <summary>
        /// True as soon as any row in the full grid for that version is cloaked; as a side effect
        /// this also rebuilds the current grid list.
        /// </summary>
        public bool IsGridDataCloaked(int version)
        {
            bool cloaked = false;
            List<IExplorerObject> gridData = GetGridData(version, ALL_FILTER);
            foreach (FileVersionExplorerObject fv in gridData)
            {
                if (fv.FileVersion.File.Cloaked)
                {
                    cloaked = true;
                    break;
                }
            }

            return cloaked;
        }

        public void ClearCache()
        {
            if (m_gridDataCache != null)
            {
                m_gridDataCache.Clear();
            }
        }

        /// <summary>
        /// Labels are the version-number keys in SortedList order. Example: keys 1, 2 and 5 give
        /// ["1","2","5"] and a count of 3.
        /// </summary>
        public void GetVersionInfo(out int versionsCount, out string[] versionLabels,
            out bool includeCurrentSliderVersion)
        {
            includeCurrentSliderVersion = true;

            System.Collections.SortedList  versions =   this.FolderViewData.GetFileVersions(m_folderViewData.CurrentSelectedFile);
            versionLabels = new string[versions.Count];
            int count = 0;
            foreach (int versionNum in versions.Keys)
            {
                versionLabels[count++] = versionNum.ToString();
            }

            versionsCount = versions.Count;
           
        }

        /// <summary>
        /// A null selection yields null.
        /// </summary>
        public Connectivity.Services.Document.FileVersion GetFileFromSelection(IExplorerObject selection)
        {
            if (selection == null)
            {
                return null;
            }

            FileVersionExplorerObject feo = selection as FileVersionExplorerObject;

            return feo.FileVersion;
        }


        /// <summary>
        /// A new provider is created on each call; AttachmentsPreviewDataModel keeps the first one
        /// it receives.
        /// </summary>
        public Connectivity.Explorer.Framework.PropertyProvider GetPropertyProvider()
        {
            // All the properties specified in resource file need to be returned, since preview pane fields are handled as file extensions
            // The refresh utility will retrieve these extensions when needed
            string fields = Resource.allFileVersionFields;

            Connectivity.Explorer.Framework.PropertyProvider pp = new FileVersionObjectTypePropertyProvider(
                fields, this.FolderViewData);

            return pp;
        }

        #endregion
    }
}
