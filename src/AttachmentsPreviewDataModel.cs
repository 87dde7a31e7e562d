/*
 * Turns an explorer selection into a local file the preview pane can show, and passes grid,
 * filter, version and property queries through to an IAttachmentsPreviewProvider.
 * GetViewableFileName asks the provider for the selected FileVersion and resolves its viewable
 * version. It downloads that version into a temporary directory and keeps a per-version map of
 * local paths, so later selections reuse the file. The temporary directory name and the property
 * provider are resolved lazily on first use. Clear empties the provider cache, deletes the
 * temporary directory and resets the path map, so the next call starts fresh.
 */
using System;
using System.Collections.Generic;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework;
using System.IO;

namespace Connectivity.Explorer.Document
{
    public class AttachmentsPreviewDataModel
    {
        /// <summary>
        /// Empty until the first GetViewableFileName call fills it with the temporary directory
        /// name plus a trailing separator; Clear sets it back to empty.
        /// </summary>
        private string m_tempFilesDir = string.Empty;

        // Object providing preview-related data
        private PropertyProvider m_propertyProvider;
        private bool m_bEnableExplorerMenus = false;
        private bool m_bExecuteDefaultCmdOnDblClk = false;
        private bool m_bSupportVersionSlider = false;
        private bool m_bEnableMarkup = false;

        // Temporary files cache, key= the FileVersion, value= List<string> filenames
        private Dictionary<FileVersion, List<string>> m_tempFiles;

        /// <summary>
        /// Last FileVersion resolved from a selection, recorded even when that file is cloaked or
        /// cannot be shown locally.
        /// </summary>
        private FileVersion m_fileToView;

        // The data provider to manage
        private IAttachmentsPreviewProvider m_dataProvider;


        public AttachmentsPreviewDataModel(IAttachmentsPreviewProvider dataProvider)
        {
            m_dataProvider = dataProvider;
            m_tempFiles = new Dictionary<FileVersion, List<string>>();
        }

        #region Properties

        public PropertyProvider PropertyProvider
        {
            get
            {
                // Built once on first read and kept for the life of this model; Clear does not
                // reset it.
                if (m_propertyProvider == null)
                {
                    m_propertyProvider = m_dataProvider.GetPropertyProvider();
                }

                return m_propertyProvider;
            }
        }

        public List<IExplorerObject> GridData
        {
            get
            {
                return m_dataProvider.GridData;
            }
        }

        public List<IExplorerObject> GetGridData(int version, string filter)
        {
            return m_dataProvider.GetGridData(version, filter);
        }

        public List<string> Filters
        {
            get
            {
                return m_dataProvider.GetFilters();
            }
        }

        public string ServiceName
        {
            get
            {
                return m_dataProvider.ServiceName;
            }
        }

        public bool EnableExplorerMenus
        {
            get
            {
                return m_bEnableExplorerMenus;
            }
            set
            {
                m_bEnableExplorerMenus = value;
            }
        }

        public bool EnableMarkup
        {
            get
            {
                return m_bEnableMarkup;
            }
            set
            {
                m_bEnableMarkup = value;
            }
        }

        public bool ExecuteDefaultCmdOnDblClk
        {
            get
            {
                return m_bExecuteDefaultCmdOnDblClk;
            }
            set
            {
                m_bExecuteDefaultCmdOnDblClk = value;
            }
        }

        public bool SupportVersionSlider
        {
            get
            {
                return m_bSupportVersionSlider;
            }
            set
            {
                m_bSupportVersionSlider = value;
            }
        }

        public FileVersion FileToView
        {
            get
            {
                return m_fileToView;
            }
        }
        #endregion

        #region Methods

        public bool IsGridDataCloaked(int version)
        {
            return m_dataProvider.IsGridDataCloaked(version);
        }

        /// <summary>
        /// Returns the local path of a viewable copy of the selection, or an empty string when
        /// nothing can be shown locally. actualFileName receives the selected version's name and
        /// warning any warning text. bOpenWithViewer is set true when the file must go to the
        /// viewer instead of being shown from a local copy.
        /// </summary>
        public string GetViewableFileName(IExplorerObject selection, out string actualFileName,
            out string warning, out bool bOpenWithViewer)
        {
            // make sure the temporary files directory is known
            if(m_tempFilesDir == string.Empty)
            {
                // The trailing separator lets file names be appended directly when building local
                // paths.
                m_tempFilesDir = Connectivity.Common.Utilities.GetTemporaryDirName()+System.IO.Path.DirectorySeparatorChar;
            }

            string rc = string.Empty;
            actualFileName = string.Empty;
            warning = string.Empty;
            bOpenWithViewer = false;

            FileVersion fileToView = m_dataProvider.GetFileFromSelection(selection);

            // Recorded before the cloaked check, so FileToView follows every selection.
            m_fileToView = fileToView;

            // A cloaked file returns empty with bOpenWithViewer left false and actualFileName
            // still empty.
            if (fileToView.File.Cloaked)
            {
                return string.Empty;
            }

            try
            {
                FileVersion viewableVersion = null;
                actualFileName = fileToView.Name;

                if (fileToView.File.CheckedOut)
                {
                    // Example: with highest checked-in version 3, selecting version 4 gives
                    // bOpenWithViewer true and an empty result, while version 3 is resolved
                    // normally.
                    if (fileToView.VersionNumber > fileToView.File.MaxCheckedInVersionNumber)
                    {
                        bOpenWithViewer = true;
                        return string.Empty;
                    }
                    else
                    {
                        viewableVersion = RequestWrapper.GetViewableFileVersion(fileToView);
                    }
                }
                else
                {
                    viewableVersion = RequestWrapper.GetViewableFileVersion(fileToView);
                }

                // A null viewable version skips the download and only sets bOpenWithViewer in the
                // else branch below.
                if (viewableVersion != null)
                {
                    // check for warnings
                    bool isWarningAvoidable = false;
                    warning = Connectivity.Explorer.Document.ViewModel.View.CheckFileForWarnings(fileToView, out isWarningAvoidable);

                    // Example: VersionId 42 and Name "bracket.ipt" give "42bracket.ipt", so
                    // different versions of one file never share a local path.
                    string fullVersionFilename = viewableVersion.VersionId.ToString() + viewableVersion.Name;

                    string localFileUrl = string.Empty;

                    // check in local m_tempFiles
                    if (m_tempFiles.ContainsKey(viewableVersion))
                    {
                        List<string> execs = m_tempFiles[viewableVersion];
                        if (execs != null && execs.Count > 0)
                        {
                            localFileUrl = execs[0];
                        }
                    }

                    // not cached yet: remember the local path
                    else
                    {
                        // The path is recorded before any download, so if the download fails the
                        // entry stays and the next call finds the file missing on disk and tries
                        // again.
                        List<string> execs = new List<string>();
                        localFileUrl = m_tempFilesDir + fullVersionFilename;
                        execs.Add(localFileUrl);
                        m_tempFiles[viewableVersion]= execs;
                    }

                    // Downloads only when the file is absent, so a copy left on disk by an earlier
                    // call is reused without another request.
                    if (!System.IO.File.Exists(localFileUrl))
                    {
                        try
                        {
                            RequestWrapper.DownloadFileVersionRequestWrapper(viewableVersion, localFileUrl, 
                                new MultiSiteSyncProvider(null, true));
                        }
                        catch (MultiSyncException)
                        {
                            // A failed multi-site sync gives an empty result without setting
                            // bOpenWithViewer.
                            return string.Empty;
                        }
                    }

                    rc = localFileUrl;
                }
                else
                {
                    bOpenWithViewer = true;
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }

            return rc;
        }

        public void GetVersionInfo(out int versionsCount, out string[] versionLabels, 
            out bool includeCurrentSliderVersion)
        {
                m_dataProvider.GetVersionInfo(out versionsCount, out versionLabels, out includeCurrentSliderVersion);

        }

        /// <summary>
        /// The directory is deleted only if a GetViewableFileName call has resolved it. Resetting
        /// m_tempFilesDir makes the next call look up the temporary directory again.
        /// </summary>
        public void Clear()
        {
            m_dataProvider.ClearCache();
            if (m_tempFilesDir != string.Empty)
            {
                RequestWrapper.DeleteLocalDirectoryRequestWrapper(new DirectoryInfo(m_tempFilesDir));
            }
            m_tempFiles.Clear();
            m_tempFilesDir = string.Empty;
        }
        #endregion
    }
}
