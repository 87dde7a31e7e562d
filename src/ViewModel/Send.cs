/*
 * Prepares selected vault file versions to be emailed as attachments. The calls share state and
 * must run in order. GetAllDependencies stores the versions to send, each swapped for its matching
 * DWF or DWFX visualization when one exists, together with the parent-to-visualization map.
 * CheckVisualizationCompliance reads both to add restriction entries. GetEnhancedHierarchyItemList
 * turns the associated paths of the stored versions into items with local paths under a fresh
 * temporary folder. SendFiles then collects those paths, adds a transmittal report when a provider
 * is registered, and passes the list to the mail helper.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Connectivity.Common;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using Vds = Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    class Send
    {
        #region -- Members --

        /// <summary>
        /// Temporary folder for the items' local paths; it is null until
        /// GetEnhancedHierarchyItemList runs, and GetFileNames passes it to the transmittal export.
        /// </summary>
        private DirectoryInfo m_localCommonRoot;
        /// <summary>
        /// Versions stored by GetAllDependencies; later steps read this list instead of taking it
        /// as a parameter.
        /// </summary>
        private List<Connectivity.Services.Document.FileVersion> m_fileversions = new List<Connectivity.Services.Document.FileVersion>();
        /// <summary>
        /// Maps a drawing version to its visualization version, as filled in by GetAllDependencies.
        /// </summary>
        private Dictionary<Connectivity.Services.Document.FileVersion, Connectivity.Services.Document.FileVersion> m_vizFileParentDict = new Dictionary<Connectivity.Services.Document.FileVersion, Connectivity.Services.Document.FileVersion>();

        #endregion

        #region -- Properties --

        internal DirectoryInfo LocalCommonRoot
        {
            get
            {
                return m_localCommonRoot;
            }
        }

        #endregion

        #region -- Methods --

        /// <summary>
        /// Groups the selected objects by master id. A whole-file object resolves to the version in
        /// latestFileVersionList with the same master id, taking the last match if there are
        /// several. A version object uses its own version. Each master id's File is added to
        /// selectedFiles once, when first seen; for example, two versions of one file give one key
        /// holding two versions and one selectedFiles entry.
        /// </summary>
        internal Dictionary<long, List<Connectivity.Services.Document.FileVersion>> MapMasterIdToVersions(ArrayList objects, List<Connectivity.Services.Document.FileVersion> latestFileVersionList, List<Connectivity.Services.Document.File> selectedFiles)
        {
            Dictionary<long, List<Connectivity.Services.Document.FileVersion>> masterIdVersionsMapping = new Dictionary<long, List<Connectivity.Services.Document.FileVersion>>();

            foreach (Explorer.Framework.IExplorerObject ehi in objects)
            {
                Connectivity.Services.Document.FileVersion file = null;
                if (ehi is FileExplorerObject)
                {
                    FileExplorerObject fileExplorerObj = ehi as FileExplorerObject;
                    foreach (Connectivity.Services.Document.FileVersion fileVersion in latestFileVersionList)
                    {
                        if (fileVersion.MasterId == fileExplorerObj.File.MasterId)
                            file = fileVersion;
                    }
                }
                else if (ehi is FileVersionExplorerObject)
                {
                    file = ((FileVersionExplorerObject)ehi).FileVersion;
                }
                if (!masterIdVersionsMapping.ContainsKey(file.MasterId))
                {
                    masterIdVersionsMapping.Add(file.MasterId, new List<Connectivity.Services.Document.FileVersion>());
                    selectedFiles.Add(file.File);
                }
                masterIdVersionsMapping[file.MasterId].Add(file);
            }
            return masterIdVersionsMapping;
        }

        internal List<Connectivity.Services.Document.File> GetLatestFiles(List<Connectivity.Services.Document.File> fileList)
        {
            //Call webservice
            List<Connectivity.Services.Document.File> latestFiles = Connectivity.Explorer.Document.RequestWrapper.GetLatestFilesRequestWrapper(fileList);
            return latestFiles;
        }

        /// <summary>
        /// Requests each version's child dependencies with properties, and relies on the result
        /// being in the same order as fileVersions, because index pairs each dependency list with
        /// the version that asked for it.
        /// </summary>
        internal List<Connectivity.Services.Document.FileVersion> GetAllDependencies(List<Connectivity.Services.Document.FileVersion> fileVersions, Dictionary<Connectivity.Services.Document.FileVersion, Connectivity.Services.Document.FileVersion> vizFileParentDict)
        {
            List<List<Connectivity.Services.Document.FileVersion.Dependency>> dependencies = Connectivity.Explorer.Document.RequestWrapper.GetDependenciesRequestWrapper(fileVersions, Connectivity.Services.Document.FileVersion.DependencyRelationEnum.Children, false, false, Connectivity.Services.Document.File.Attributes.Properties, false);
            List<Connectivity.Services.Document.FileVersion> fileVersionList = new List<Connectivity.Services.Document.FileVersion>();
            
            int index = 0;
            foreach (List<Connectivity.Services.Document.FileVersion.Dependency> depList in dependencies)
            {
                Connectivity.Services.Document.FileVersion FV = null;
                // A visualization counts only if its name is the parent's version name plus .dwf
                // or .dwfx, compared ignoring case; for Part1.idw only Part1.idw.dwf or
                // Part1.idw.dwfx match.
                string dwfName = fileVersions[index].VersionName + ".dwf";
                string dwfxName = fileVersions[index].VersionName + ".dwfx";
                foreach (Connectivity.Services.Document.FileVersion.Dependency dependency in depList)
                {
                    if (dependency.Child.FileClass == Vds.FileClassification.DesignVisualization)
                    {
                        if (String.Compare(dependency.Child.VersionName, dwfName, true) == 0 || String.Compare(dependency.Child.VersionName, dwfxName, true) == 0)
                        {
                            FV = dependency.Child;
                            // Dictionary.Add throws on a duplicate key, so a parent already in the
                            // map is skipped here while FV is still used.
                            if (vizFileParentDict.ContainsKey(dependency.Parent))
                            {
                                //This will handle the case where two drawings have the same visualizaion attachment.
                                break;
                            }

                            vizFileParentDict.Add(dependency.Parent, dependency.Child);
                            break;
                        }
                    }
                }

                // A matched visualization replaces its parent in the output, and with no match the
                // parent itself is kept; Contains drops duplicates, so two inputs sharing one
                // visualization give one entry.
                Connectivity.Services.Document.FileVersion tmpVersion = FV != null ? FV : fileVersions[index];
                if (!fileVersionList.Contains(tmpVersion))
                    fileVersionList.Add(tmpVersion);

                index++;
            }

            // Save the data
            m_fileversions = fileVersionList;
            // Both fields are read by the later steps rather than passed to them.
            m_vizFileParentDict = vizFileParentDict;
            return fileVersionList;
        }

        /// <summary>
        /// Checks for the visualization file which has different extension rather than .dwf
        /// E.g.: .dwfx
        /// Add this visualization file to the restriction list later to show on UI.
        /// </summary>
        /// <param name="restrictionList"></param>
        internal void CheckVisualizationCompliance(List<Explorer.Framework.RestrictionsDialog.IRestrictionReasonPair> restrictionList)
        {
            // Copy of the stored versions that is handed to the property check.
            List<Connectivity.Services.Document.FileVersion> allFileVersionList = new List<Connectivity.Services.Document.FileVersion>();

            foreach (Connectivity.Services.Document.FileVersion fileVersion in m_fileversions)
            {
                allFileVersionList.Add(fileVersion);
            }

            // Property restrictions are appended first, then the visualization check adds its
            // entries for the parent map to the same list.
            restrictionList.AddRange(PropertyCheckingHelper.CheckPropertyCompliance(allFileVersionList));
            Dictionary<Connectivity.Services.Document.FileVersion, Connectivity.Services.Document.FileVersion> vfvp_cv = new Dictionary<Connectivity.Services.Document.FileVersion, Connectivity.Services.Document.FileVersion>();
            PropertyCheckingHelper.CheckVisualizationCompliance(m_vizFileParentDict, restrictionList, out vfvp_cv);
        }

        /// <summary>
        /// GetEnhancedHierarchyItemList must have run first, since the local paths and the common
        /// root come from it.
        /// </summary>
        internal void SendFiles(List<EnhancedHierarchyItem> ehiList)
        {
            List<string> copiedFileNames = GetFileNames(ehiList);

            Connectivity.Common.Mapi.SendFiles(copiedFileNames);
        }

        /// <summary>
        /// Creates one item for each associated path of each stored version, then gives every item
        /// a local path; calling it again creates a new temporary folder and replaces
        /// m_localCommonRoot.
        /// </summary>
        public List<EnhancedHierarchyItem> GetEnhancedHierarchyItemList()
        {
            List<EnhancedHierarchyItem> ehiList = new List<EnhancedHierarchyItem>();
            List<List<Connectivity.Services.Document.FileVersion.Path>> paths = GetPathAssociations(ehiList);

            SetTempLocation(ehiList);
            return ehiList;
        }

        #endregion

        #region -- Private Methods --

        private List<String> GetFileNames(List<EnhancedHierarchyItem> ehiList)
        {
            List<String> copiedFileNames = new List<String>();

            foreach (EnhancedHierarchyItem ehi in ehiList)
            {

                copiedFileNames.Add(ehi.LocalPath);
            }

            // The transmittal report is optional: if no service exists, or no provider is
            // registered under the SendToCommand type name, only the file paths are sent.
            ITransmittalReportService transService = CommonApp.Instance.Services.Get<ITransmittalReportService>();
            ITransmittalReportProvider prov = null;

            if (transService != null)
            {
                prov = transService.GetProvider(typeof(SendToCommand).ToString());
            }

            if (prov != null)
            {
                List<Connectivity.Explorer.Framework.IExplorerObject> exporerObjects = new List<Connectivity.Explorer.Framework.IExplorerObject>();
                long totalSize = 0;
                int count = 0;
                foreach (EnhancedHierarchyItem ehi in ehiList)
                {
                    exporerObjects.Add(new FileExplorerObject(ehi.File));
                    count++;
                    // Sizes are summed in whole kilobytes per file using integer division, so a
                    // 3000-byte file adds 2 and any file under 1024 bytes adds 0.
                    totalSize += ehi.File.FileVersion.FileSize / 1024;
                }

                string fileDetail = GetFileCountAndSize(totalSize, count);

                //Get initial files to be sent
                List<string> initFilesName = new List<string>();
                // Provider paths for the stored versions, skipping any for which the provider
                // returns null.
                for (int i = 0; i < m_fileversions.Count; i++)
                {
                    string path = prov.GetFilePath(m_fileversions[i].File);
                    if (path != null) initFilesName.Add(path);
                }
                // Any export exception is swallowed so that the files are still sent without a
                // report; a non-empty result is added as one more attachment.
                try
                {
                    string transmittal = prov.Export(exporerObjects, initFilesName, Resource.SendFileAction, Resource.EmailRecipentText, fileDetail, m_localCommonRoot.FullName);
                    if (!string.IsNullOrEmpty(transmittal))
                    {
                        copiedFileNames.Add(transmittal);
                    }
                }
                catch
                {
                }
            }

            return copiedFileNames;
        }

        private List<List<Connectivity.Services.Document.FileVersion.Path>> GetPathAssociations(List<EnhancedHierarchyItem> ehiList)
        {
            // paths[i] belongs to m_fileversions[i], and every path in it becomes an item carrying
            // that path's virtual location and version.
            List<List<Connectivity.Services.Document.FileVersion.Path>> paths = RequestWrapper.GetPathsByDependenciesRequestWrapper(m_fileversions, Connectivity.Services.Document.FileVersion.DependencyRelationEnum.AllAssociations, false, true, Connectivity.Services.Document.File.Attributes.None, false);
            for (int i = 0; i < m_fileversions.Count; i++)
            {
                List<Connectivity.Services.Document.FileVersion.Path> pathList = paths[i];
                foreach (Connectivity.Services.Document.FileVersion.Path path in pathList)
                {
                    ehiList.Add(new EnhancedHierarchyItem(path.VirtualPath, path.FileVersion));
                }
            }
            return paths;
        }

        private void SetTempLocation(List<EnhancedHierarchyItem> ehiList)
        {
            // A new GUID is passed as the folder name, giving a distinct temporary folder on each
            // call.
            m_localCommonRoot = Connectivity.Explorer.Document.RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
            // Copied into a VaultHierarchyItem list because FindCommonRootPath takes that element
            // type.
            List<VaultHierarchyItem> vhiList = new List<VaultHierarchyItem>(ehiList.Count);
            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                vhiList.Add(ehi);
            }
            // The common root of all the items' virtual paths and the temporary folder go to
            // FormLocalPathsFromVirtualPaths, which forms the local paths that GetFileNames later
            // reads.
            string fromVirtualFolder = VaultHierarchyItem.FindCommonRootPath(vhiList);

            EnhancedHierarchyItem.FormLocalPathsFromVirtualPaths(ehiList, fromVirtualFolder, m_localCommonRoot.FullName);

        }
        /// <summary>
        /// Picks one of four labels: a total size of 0 gives count-only text, and a count of 1
        /// picks the singular form; for example, 3 files totalling 250 KB use
        /// filesCountAndSizeLabel with 3 and 250.
        /// </summary>
        private string GetFileCountAndSize(long fileSize, int fileCount)
        {
            string fileCountAndSize = string.Empty;
            if (fileSize == 0)
            {
                if (fileCount == 1)
                {
                    fileCountAndSize = string.Format(Resource.filesCountLabelOneFile, fileCount);
                }
                else
                {
                    fileCountAndSize = string.Format(Resource.filesCountLabel, fileCount);
                }
            }
            else
            {
                if (fileCount == 1)
                {
                    fileCountAndSize = string.Format(Resource.filesCountAndSizeLabelOneFile, fileCount, fileSize);
                }
                else
                {
                    fileCountAndSize = string.Format(Resource.filesCountAndSizeLabel, fileCount, fileSize);
                }
            }
            return fileCountAndSize;
        }
        #endregion
    }
}
