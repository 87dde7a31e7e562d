/*
 * Holds the state of one purge run, from selection through report. Callers add files or file
 * versions to a selection set and may widen it with parent or child dependencies. They then ask
 * the server for purge restrictions, run the purge, and turn the stored statuses and restrictions
 * into report text. The PurgeVersions flag picks the path throughout: when set, the explicit
 * version list is checked and purged; otherwise whole files are purged with the filters read from
 * SelectionCriterion. Restrictions and statuses live in fields between calls, so
 * UpdateFilePurgeRestrictions must precede AnyVersionsToPurge and SetReasonRestrictionPairs, and
 * DoPurgeOperation must precede GetPurgeResults.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Request.File;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
using Connectivity.Services.Document.Purge;
using System.Collections.Generic;
using System.Collections;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.Connectivity.WebServices;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document.ViewModel
{
    public class Purge
    {
        #region Fields

        /// <summary>
        /// Files in the selection set. AddFilesToSelectionSet keeps out entries already present by
        /// equality, and this list goes as-is to the whole-file restriction and purge requests.
        /// </summary>
        private List<File> m_selectedFiles = new List<File>();
        /// <summary>
        /// File versions to purge. It is filled only while PurgeVersions is true at the time
        /// AddFileVersionsToSelectionSet runs, and entries are never de-duplicated.
        /// </summary>
        private List<FileVersion> m_selectedFileVersions = new List<FileVersion>();
        /// <summary>
        /// Parent versions named by DirtyParentExists restrictions, keyed by file version id.
        /// SetReasonRestrictionPairs fills it and GetDependentParents reads it.
        /// </summary>
        private Dictionary<long, FileVersion> m_cachedParentFileVersions = new Dictionary<long, FileVersion>();
        /// <summary>
        /// Paths for those same parent versions, cached only when the server returned exactly one
        /// path per requested version.
        /// </summary>
        private Dictionary<long, List<FilePath>> m_cachedFileVersionPaths = new Dictionary<long, List<FilePath>>();
        /// <summary>
        /// Restrictions from the last restriction request; it is null after HasPurgePermissions
        /// returns or after a failed request.
        /// </summary>
        private ICollection<Restriction> m_purgeRestrictionList;        
        /// <summary>
        /// Statuses from the last purge; it is null when that purge threw.
        /// </summary>
        private ICollection<Status> m_purgeStatusList;
        /// <summary>
        /// Set by UpdateView at the end of DoPurgeOperation.
        /// </summary>
        private List<File> m_updateFilesList;
        private SelectionCriterion m_selectionCriterion;
        /// <summary>
        /// When true, both purge paths send the unconditional request variants instead of the
        /// restricted ones.
        /// </summary>
        private bool m_ignorePurgeRestrictions;
        private bool m_bPurgeVersions = false;

        #endregion Fields

        public bool PurgeVersions
        {
            get
            {
                return m_bPurgeVersions;
            }
            set
            {
                m_bPurgeVersions = value;
            }
        }

        public ICollection<File> SelectedFiles
        {
            get
            {
                return m_selectedFiles;
            }
        }

        internal ICollection<Restriction> PurgeRestrictions
        {
            get
            {
                return m_purgeRestrictionList;
            }
        }

        internal ICollection<Status> PurgeStatusCollection
        {
            get
            {
                return m_purgeStatusList;
            }
        }

        /// <summary>
        /// Created on first read, so this getter never returns null.
        /// </summary>
        public SelectionCriterion SelectionCriterion
        {
            get
            {
                if (m_selectionCriterion == null)
                {
                    m_selectionCriterion = new SelectionCriterion();
                }
                return m_selectionCriterion;
            }
        }

        public bool IgnorePurgeRestrictions
        {
            get
            {
                return m_ignorePurgeRestrictions;
            }
            set
            {
                m_ignorePurgeRestrictions = value;
            }
        }

        public List<File> UpdateFilesList
        {
            get
            {
                return m_updateFilesList;
            }
            set
            {
                m_updateFilesList = value;
            }
        }

        public Purge()
        {
        }

        /// <summary>
        /// Adds the owning file of each version to the file selection set. When PurgeVersions is
        /// already true, it also records the versions themselves; setting PurgeVersions later does
        /// not back-fill them. Null or empty input adds nothing.
        /// </summary>
        public void AddFileVersionsToSelectionSet(FileVersion[] fileVersionsList)
        {
            if (fileVersionsList == null || fileVersionsList.Length == 0)
            {
                return;
            }

            if (PurgeVersions)
            {
                m_selectedFileVersions.AddRange(fileVersionsList);
            }
            
            // Each version is mapped to its File so the same items also appear in the file set,
            // which the report and reason lookups search by master id.
            File[] filesList = new File[fileVersionsList.Length];
            for (int i = 0; i < fileVersionsList.Length; i++)
            {
                filesList[i] = fileVersionsList[i].File;
            }

            AddFilesToSelectionSet(filesList);
        }

        /// <summary>
        /// Returns false when no dependency was found, so the caller can tell nothing was added.
        /// Otherwise the parents or children join the selection through
        /// AddFileVersionsToSelectionSet, which also records them as versions when PurgeVersions is
        /// set.
        /// </summary>
        public bool AddDependencies(List<File> fileList, bool gatherChildDepencies)
        {
            FileVersion[] fileVersionsList = GatherDependencies(fileList, gatherChildDepencies);
            if (fileVersionsList == null || fileVersionsList.Length == 0)
                return false;

            AddFileVersionsToSelectionSet(fileVersionsList);

            return true;
        }

        /// <summary>
        /// Skips files already in the list by equality. Before adding a file that has no FilePath,
        /// it fetches that file's parent folders, which costs one server request per such file.
        /// </summary>
        public void AddFilesToSelectionSet(File[] files)
        {
            foreach (File f in files)
            {
                if (m_selectedFiles.IndexOf(f) == -1)
                {
                    if (f.FilePath == null)
                    {
                        GetParentFolders request = new GetParentFolders(ConnectionManager.Instance.Connection, f);
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                        Connectivity.Services.Document.Folder[] resultFolders = request.Result;
                        // Only the first parent folder builds the path; if the request yields
                        // null, the file is added without one.
                        if (resultFolders != null)
                            f.FilePath = new FilePath(f, resultFolders[0]);                        
                    }
                    m_selectedFiles.Add(f);
                }
            }
        }

        /// <summary>
        /// Files not in the set are ignored. Removing a file leaves any recorded versions of it in
        /// m_selectedFileVersions.
        /// </summary>
        public void RemoveFilesFromSelectionSet(File[] files)
        {
            foreach (File f in files)
            {
                m_selectedFiles.Remove(f);
            }
        }

        /// <summary>
        /// Matches by master id and returns the first match. If that file is not the tip version of
        /// the tip revision, it asks the server for the latest version and returns that version's
        /// File instead, falling back to the selected file when the request yields null. Returns
        /// null when no selected file has the id.
        /// </summary>
        public File FindFileInSelectionSet(long fileMasterId)
        {        
            File foundFile =  m_selectedFiles.Find(delegate(File file) { return file.MasterId == fileMasterId; });
            FileVersion latestFileVersion = null;
            if (foundFile != null && !foundFile.RevisionInfo.IsTipVersionOfTipRevision)
            {
                Connectivity.Request.Document.Request.File.GetLatestVersion request = new GetLatestVersion(ConnectionManager.Instance.Connection, foundFile, false);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                latestFileVersion = request.Result;
            }

            if (latestFileVersion != null)
            {
                return latestFileVersion.File;
            }
            else
            {
                return foundFile;
            }
        }

        /// <summary>
        /// Probes the server with a restriction request for one representative version: the first
        /// selected file's current version, or else the first selected file version. It returns
        /// false only when the request fails with error code 303, after showing that error. Other
        /// service errors are swallowed and yield true. On a normal return the restriction list is
        /// null, so this call leaves nothing for later steps.
        /// </summary>
        public bool HasPurgePermissions()
        {
            bool status = true;
            List<FileVersion> selectedVersions = new List<FileVersion>();

            // With nothing selected, the request is sent with an empty list.
            if (m_selectedFiles.Count > 0)
            {
                File selectedFile = m_selectedFiles[0];
                selectedVersions.Add(selectedFile.FileVersion);
            }
            else if (m_selectedFileVersions.Count > 0)
            {
                FileVersion selectedVersion = m_selectedFileVersions[0];
                selectedVersions.Add(selectedVersion);
            }

            try
            {
                Request.Document.Request.File.GetFileVersionPurgeRestrictions request = new Request.Document.Request.File.GetFileVersionPurgeRestrictions(ConnectionManager.Instance.Connection, selectedVersions);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                m_purgeRestrictionList = request.Result;
            }
            catch (VaultServiceErrorException vaultServiceErrorException)
            {
                if (vaultServiceErrorException.ErrorCode == 303)
                {
                    status = false;
                    Library.ShowError(vaultServiceErrorException, null);
                }
            }

            m_purgeRestrictionList = null;
            return status;
        }

        /// <summary>
        /// Fetches restrictions for the path chosen by PurgeVersions. That means per-version
        /// restrictions for m_selectedFileVersions, or per-file restrictions computed with the same
        /// filters DoFilesPurge will use. Any exception is shown to the user, clears the list and
        /// returns false, so PurgeRestrictions should only be read after a true result.
        /// </summary>
        public bool UpdateFilePurgeRestrictions()
        {

            if (m_bPurgeVersions)
            {
                if (m_selectedFileVersions == null)
                    return false;

                try
                {
                    Connectivity.Request.Document.Request.File.GetFileVersionPurgeRestrictions request = new Connectivity.Request.Document.Request.File.GetFileVersionPurgeRestrictions(ConnectionManager.Instance.Connection, m_selectedFileVersions);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_purgeRestrictionList = request.Result;
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex, null);
                    m_purgeRestrictionList = null;
                    return false;
                }
            }
            else
            {
                bool deleteUncontrolledVersions;
                int keepCount;
                int minAge;
                string exclude;

                // The filters come from the same CollectPurgeParms call that DoFilesPurge makes,
                // so the restriction query and the later purge see identical keep-count, age and
                // comment values.
                CollectPurgeParms(out deleteUncontrolledVersions, out keepCount, out minAge, out exclude);

                if (m_selectedFiles == null)
                    return false;

                try
                {
                    Connectivity.Request.Document.Request.File.GetFilePurgeRestrictions request = new Connectivity.Request.Document.Request.File.GetFilePurgeRestrictions(ConnectionManager.Instance.Connection, m_selectedFiles, deleteUncontrolledVersions, keepCount, minAge, exclude);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_purgeRestrictionList = request.Result;
                }
                catch (Exception ex)
                {
                    Library.ShowError(ex, null);
                    m_purgeRestrictionList = null;
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Counts selected files that have a LatestFileVersion restriction with a nonzero version
        /// id. The break counts each file at most once. If every selected file has such a
        /// restriction, it returns false. Example: three files where two carry one gives 2 of 3, so
        /// true. With no restrictions loaded the count stays 0, so it returns true unless the
        /// selection is empty, where 0 equals 0 and it returns false.
        /// </summary>
        public bool AnyVersionsToPurge()
        {
            int purgeCount = 0;

            if (PurgeRestrictions != null && m_selectedFiles != null)
            {
                foreach (File file in m_selectedFiles)
                {
                    long fileMasterId = file.MasterId;
                    foreach (Restriction pr in PurgeRestrictions)
                    {
                        if (pr.FileMasterId == fileMasterId
                            && pr.FileVersionId != 0
                                && pr.Code == Restriction.PurgeRestrictionCode.LatestFileVersion)
                        {
                            purgeCount++;
                            break;
                        }
                    }
                }
            }
           
            if (m_selectedFiles != null && purgeCount == m_selectedFiles.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the purge path chosen by PurgeVersions and then refreshes UpdateFilesList. An
        /// exception from the purge propagates and skips the refresh, leaving the status list null.
        /// </summary>
        public void DoPurgeOperation()
        {

            if (SelectionCriterion == null)
                return;
            
            if (m_bPurgeVersions)
            {
                DoFileVersionsPurge();
            }
            else
            {
                DoFilesPurge();
            }
            UpdateView();
        }

        /// <summary>
        /// Prefers the single folder selected in the explorer navigation, and asks the server for
        /// the root folder only when no folder is selected.
        /// </summary>
        public Connectivity.Services.Document.Folder GetRootFolder()
        {
            Connectivity.Services.Document.Folder folder = null;

            DocFolder selected = ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
            if (selected != null)
            {
                folder = selected.Folder;
            }

            if (folder == null)
            {
                GetRootFolder rootFolderRequest = new GetRootFolder(ConnectionManager.Instance.Connection);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(rootFolderRequest);
                folder = rootFolderRequest.Result;
            }
            return folder;
        }

        /// <summary>
        /// Appends one formatted line per path of the parent version whose id is in the
        /// restriction's Param, using the path cache when it holds that id. The fallback request
        /// reads the version from m_cachedParentFileVersions, so SetReasonRestrictionPairs must
        /// have cached it first; an uncached id throws KeyNotFoundException on the dictionary
        /// lookup.
        /// </summary>
        public void GetDependentParents(Restriction pr)
        {
            // Param carries the parent version id as text. The cache-filling code converts it the
            // same way, so the keys match.
            long fileVersionId = Convert.ToInt64(pr.Param);

            List<FilePath> filePaths = null;

            if (m_cachedFileVersionPaths.ContainsKey(fileVersionId))
            {
                // The path cache is consulted only for ids it holds; any other id falls back to
                // the server request below.
                filePaths = m_cachedFileVersionPaths[fileVersionId];
            }
            else
            {
                List<FileVersion> fileVersions = new List<FileVersion>();
                fileVersions.Add(m_cachedParentFileVersions[fileVersionId]);
                GetFilePathsByFileVersions request = new GetFilePathsByFileVersions(ConnectionManager.Instance.Connection,
                                                                                                        fileVersions);

                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                filePaths = request.Result;
            }

            // Each entry begins with a newline and tab, so several parent paths stack as indented
            // lines under the restriction.
            foreach (FilePath fp in filePaths)
            {
                pr.RestrictionDependentFiles +=
                    String.Format(Resource.purgeDependentFile, "\r\n\t", fp.FullName,
                                  fp.File.FileVersion.VersionNumber);
            }
        }

        /// <summary>
        /// Builds the report text keyed by reason. It copies and sorts the restrictions, then
        /// preloads parent versions and their paths for DirtyParentExists entries with one batched
        /// request each. Next it enriches every restriction except LatestFileVersion through
        /// SetRestrictions and groups it under a reason string naming the file and version. Finally
        /// it joins each group's RestrictionText with line breaks.
        /// </summary>
        public Dictionary<string, string> SetReasonRestrictionPairs()
        {
            //Local dictionary that will store reason-restrictions key-value pairs to be used to 
            //generate reason based partial purge report.
            var returnDict = new Dictionary<string, string>();
            //Copy the purge restriction list
            var purgeRestrictionList = new List<Restriction>();
            //A subset of purge restrictions that will only contain all "DirtyParentExists" restrictions
            var dirtyParentExistsRestrictionList = new List<Restriction>();

            if (PurgeRestrictions != null)
            {
                foreach (var pr in PurgeRestrictions)
                {
                    purgeRestrictionList.Add(pr);
                }
            }
            //Sorts all purge restrictions by file version number
            purgeRestrictionList.Sort((x, y) => x.FileVersionNumber - y.FileVersionNumber);

            if (purgeRestrictionList != null)
            {
                //If atleast one pr exists with child restriction code(DirtyParentExists)...
                var dirtyParentExistsRestrictions =
                    from pr in purgeRestrictionList
                    where pr.Code == Restriction.PurgeRestrictionCode.DirtyParentExists
                    select pr;
                if (dirtyParentExistsRestrictions.Count() > 0)
                {
                    var dependentFileVersionIds = from i in dirtyParentExistsRestrictions select i.Param;
                    var longDependentFileVersionIds = from s in dependentFileVersionIds
                                                        select Convert.ToInt64(s);

                    long[] dependentFileVersionIdsArray = longDependentFileVersionIds.Cast<long>().ToArray();
                    // Duplicates are dropped so a parent shared by several restrictions is fetched
                    // once; for example, ids 40, 40, 41 become 40, 41.
                    long[] uniqueDependentFileVersionIdsArray = dependentFileVersionIdsArray.Distinct().ToArray();
                    
                    // This is one batched call for all parent versions, so GetDependentParents can
                    // later find each one in the cache instead of asking per restriction.
                    List<FileVersion> dependentFileVersions = DocServices.Instance.GetFileVersionsByIDs
                        (ConnectionManager.Instance.Connection, uniqueDependentFileVersionIdsArray);
                    //Cache all dependent FileVersions so as to avoid multiple calls to Vault server to display the file path
                    //in purge report
                    Connectivity.Request.Document.Request.File.GetFilePathsByFileVersions request = new GetFilePathsByFileVersions(ConnectionManager.Instance.Connection,
                                                                                                       dependentFileVersions);

                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                    for (int i = 0; i < dependentFileVersions.Count; i++)
                    {
                        m_cachedParentFileVersions[dependentFileVersions[i].Id] = dependentFileVersions[i];
                        // Paths are paired with versions by index, which only lines up when the
                        // server returned one path per version. When the counts differ, only the
                        // versions are cached and GetDependentParents requests paths one version
                        // at a time.
                        if (dependentFileVersions.Count == request.Result.Count)
                        {
                            List<FilePath> paths = new List<FilePath>();
                            paths.Add(request.Result[i]);
                            m_cachedFileVersionPaths[dependentFileVersions[i].Id] = paths;
                        }
                    }                    
                }

                //Local dictionary of where group of purge restrictions are grouped by their restriction reasons
                //so as we can retrieve the appropriate file paths for each reason(key).
                var restrictionGroupDict = new Dictionary<string, HashSet<Restriction>>();
                
                foreach (Restriction pr in purgeRestrictionList)
                {
                    // Do not include any "LatestFileVersion" restrictions in reason based purge report,
                    //because LatestFileVersion is only a safeguard to enable system generated/parent/external
                    //referenced files to be potentially purged and are not to be displayed in the
                    //results report.
                    if (pr.Code != Restriction.PurgeRestrictionCode.LatestFileVersion)
                    {
                        // SetRestrictions appends dependent-file, link or label details to the
                        // restriction object itself before it is grouped. For DirtyParentExists it
                        // relies on the caches filled just above.
                        SetRestrictions(pr);
                        string reason;
                        GetReasonForRestriction(pr, out reason);
                        // Reasons are compared as strings, so restrictions on the same file path
                        // and version number share one group and produce one report entry.
                        if (!restrictionGroupDict.ContainsKey(reason))
                        {
                            restrictionGroupDict[reason] = new HashSet<Restriction>();
                        }
                        restrictionGroupDict[reason].Add(pr);
                    }
                }

                foreach (var kvp in restrictionGroupDict)
                {
                    // Line breaks go only between entries. A group of three yields text, break,
                    // text, break, text, with no trailing break.
                    string restrictionListString = string.Empty;
                    for (int i = 0; i < kvp.Value.Count; i++)
                    {
                        Restriction pr = kvp.Value.ElementAt(i);
                        restrictionListString += pr.RestrictionText;
                        if (i + 1 != kvp.Value.Count)
                        {
                            restrictionListString += "\r\n";
                        }
                    }

                    if (!returnDict.ContainsKey(kvp.Key))
                        returnDict.Add(kvp.Key, restrictionListString);

                }
            }

            return returnDict;
        }

        /// <summary>
        /// Turns one master-id entry of a results dictionary into report columns. Those are the
        /// selected file's name, the full name of its first parent folder, and the version number
        /// of every status in the list. The first number is appended as-is and the rest go through
        /// the concatenation format. All three stay empty when the id is not in the selection set.
        /// </summary>
        public void ExtractStringsFromEnumerator(
           KeyValuePair<long, ArrayList> kvp,
           out string filename, out string folderPath, out string versions)
        {
            filename = string.Empty;
            folderPath = string.Empty;
            versions = string.Empty;

            File file = FindFileInSelectionSet(kvp.Key);
            if (file == null) return;

            filename = file.Name;
            folderPath = file.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName;

            ArrayList purgeArrayList = kvp.Value;
            if (purgeArrayList != null)
            {
                var sb = new System.Text.StringBuilder(100);
                foreach (Status status in purgeArrayList)
                {
                    File f = status.File;
                    if (sb.Length == 0)
                    {
                        sb.Append(f.FileVersion.VersionNumber);
                    }
                    else
                    {
                        sb.AppendFormat(Resource.purgeVersionsConcatenation, f.FileVersion.VersionNumber);
                    }
                }
                versions = sb.ToString();
            }
        }

        /// <summary>
        /// Writes one line per master id, passing versions, filename and folder path to
        /// formatString as arguments 0, 1 and 2 in that order. A null dictionary writes nothing.
        /// </summary>
        public void WritePartialReport(StreamWriter streamWriter,
            string formatString, Dictionary<long, ArrayList> ht)
        {
            if (ht == null) return;
            foreach (KeyValuePair<long, ArrayList> kvp in ht)
            {
                string filename;
                string folderPath;
                string versions;
                ExtractStringsFromEnumerator(kvp, out filename, out folderPath, out versions);

                var strBuilder = new System.Text.StringBuilder();
                strBuilder.AppendFormat(formatString, versions, filename, folderPath);
                streamWriter.WriteLine(strBuilder);
            }
        }

        /// <summary>
        /// Splits the purge statuses into succeeded and failed groups, each keyed by file master id
        /// and keeping the statuses in their original order. A file with some versions purged and
        /// others refused therefore appears in both dictionaries. The status collection is
        /// enumerated directly, so a completed DoPurgeOperation must come first.
        /// </summary>
        public void GetPurgeResults(out Dictionary<long, ArrayList> htSuccess,
            out Dictionary<long, ArrayList> htFailed)
        {
            htSuccess = new Dictionary<long, ArrayList>();
            htFailed = new Dictionary<long, ArrayList>();

            foreach (Status purgeStatus in PurgeStatusCollection)
            {
                ArrayList purgeArrayList;
                if (purgeStatus.SuccessfullyPurged)
                {
                    if (!htSuccess.ContainsKey(purgeStatus.File.MasterId))
                    {
                        purgeArrayList = new ArrayList();
                        htSuccess[purgeStatus.File.MasterId] = purgeArrayList;
                    }
                    else
                    {
                        purgeArrayList = htSuccess[purgeStatus.File.MasterId];
                    }
                }
                else
                {
                    if (!htFailed.ContainsKey(purgeStatus.File.MasterId))
                    {
                        purgeArrayList = new ArrayList();
                        htFailed[purgeStatus.File.MasterId] = purgeArrayList;
                    }
                    else
                    {
                        purgeArrayList = htFailed[purgeStatus.File.MasterId];
                    }
                }
                purgeArrayList.Add(purgeStatus);
            }
        }

        /// <summary>
        /// Groups explorer selections by master id. File objects contribute their current version,
        /// version objects contribute themselves, and any other object is skipped. The out flag
        /// turns true for any non-file object, even one that is not a version object. Example: two
        /// versions of master 7 plus one file of master 9 give 7 mapped to both versions, 9 mapped
        /// to its current version, and the flag set.
        /// </summary>
        public Dictionary<long, List<FileVersion>> GetFileversionsToMasterID(ArrayList selectedObjects, out bool bVersionsInSelSet)
        {
            bVersionsInSelSet = false;
            Dictionary<long, List<FileVersion>> fvDictionary = new Dictionary<long, List<FileVersion>>();

            foreach (object o in selectedObjects)
            {
                FileVersion fileVersion = null;
                // The value -1 marks an object that yielded no master id, and such objects never
                // reach the dictionary.
                long fileMasterId = -1;

                FileExplorerObject feo = o as FileExplorerObject;
                if (feo != null)
                {
                    fileMasterId = feo.File.MasterId;
                    fileVersion = feo.File.FileVersion;
                }
                else
                {
                    bVersionsInSelSet = true;
                    if (o is FileVersionExplorerObject)
                    {
                        FileVersionExplorerObject fvEo = (FileVersionExplorerObject)o;
                        fileMasterId = fvEo.FileVersion.MasterId;
                        fileVersion = fvEo.FileVersion;
                    }
                }
                if (fileMasterId != -1)
                {
                    if (fvDictionary.ContainsKey(fileMasterId))
                    {
                        fvDictionary[fileMasterId].Add(fileVersion);
                    }
                    else
                    {
                        List<FileVersion> fvList = new List<FileVersion>();
                        fvList.Add(fileVersion);
                        fvDictionary[fileMasterId] = fvList;
                    }
                }
            }
            return fvDictionary;

        }

        /// <summary>
        /// Appends a labels line built from the restriction's Param, which is passed to the format
        /// unconverted.
        /// </summary>
        private void GetLabels(Restriction pr)
        {
            var fileVersionId = pr.Param;
            pr.RestrictionLabels = pr.RestrictionLabels + string.Format(
                Resource.purgeRestrictionLabels, "\r\n\t", fileVersionId);            
        }

        /// <summary>
        /// Appends a linked-item line built from Param and Param2.
        /// </summary>
        private void GetLinkedItem(Restriction pr)
        {
            var fileVersionId = pr.Param;
            pr.RestrictionLinks = pr.RestrictionLinks + string.Format(
                Resource.purgeRestrictionFileLinkedItem, "\r\n\t", fileVersionId, pr.Param2);
        }

        /// <summary>
        /// Dispatches on the restriction code. Lifecycle and project dependencies share the
        /// linked-item format, and codes without a case leave the restriction unchanged.
        /// </summary>
        public void SetRestrictions(Restriction pr)
        {
            switch (pr.Code)
            {
                case Restriction.PurgeRestrictionCode.DirtyParentExists:
                    GetDependentParents(pr);
                    break;
                case Restriction.PurgeRestrictionCode.LifecycleDependencyExists:
                    GetLinkedItem(pr);
                    break;
                case Restriction.PurgeRestrictionCode.ProjectDependencyExists:
                    GetLinkedItem(pr);
                    break;
                case Restriction.PurgeRestrictionCode.FileVersionHasLabels:
                    GetLabels(pr);
                    break;
            }
        }

        /// <summary>
        /// Builds the grouping key for the report from the selected file with the restriction's
        /// master id (which may be its latest version), that file's first parent folder and the
        /// restriction's version number. Restrictions whose file is not selected all share the
        /// unknown reason.
        /// </summary>
        private void GetReasonForRestriction(Restriction pr, out string reason)
        {
            File foundFileVersion = FindFileInSelectionSet(pr.FileMasterId);
            if (foundFileVersion != null)
            {
                string fileVersionDialogMsg = Resource.purgeReasonVersionCannotBePurged;
                var folderPath = foundFileVersion.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName;
                var altDirSeparator = System.IO.Path.AltDirectorySeparatorChar;
                // The alternate separator is added to the folder name first, so Path.Combine sees
                // a path already ending in a separator and adds none; for example, folder
                // root/Designs and file a.txt give root/Designs/a.txt.
                reason = String.Format(fileVersionDialogMsg, Path.Combine(folderPath + altDirSeparator, foundFileVersion.Name), pr.FileVersionNumber);
            }
            else
            {
                reason = Resource.purgeReasonUnknown;
            }

        }

        /// <summary>
        /// Defaults are keep one version, no minimum age, no comment exclusion and no
        /// uncontrolled-version deletion. Each criterion value replaces its default only when its
        /// toggle is on. With an empty file selection, the defaults are returned without reading
        /// SelectionCriterion. Example: except-latest toggled with value 3 and age untoggled gives
        /// keepCount 3 and minAge 0.
        /// </summary>
        private void CollectPurgeParms(out bool deleteUncontrolledVersions, out int keepCount, out int minAge, out string exclude)
        {
            keepCount = 1;
            minAge = 0;
            exclude = string.Empty;
            deleteUncontrolledVersions = false;

            if (m_selectedFiles.Count == 0)
            {
                return;
            }

            deleteUncontrolledVersions = SelectionCriterion.PurgeUnControlledVersionToggle;
            if (SelectionCriterion.VersionsExceptLatestToggle)
                keepCount = SelectionCriterion.VersionsExceptLatestValue;

            if (SelectionCriterion.VersionsOlderThanToggle)
                minAge = SelectionCriterion.VersionsOlderThanValue;

            if (SelectionCriterion.VersionsWithCommentLikeToggle)
                exclude = SelectionCriterion.VersionsWithCommentLikeValue;           
        }

        /// <summary>
        /// Sends the whole-file purge with the collected filters, choosing the unconditional
        /// request when IgnorePurgeRestrictions is set. On failure the status list is cleared and
        /// the exception is rethrown to DoPurgeOperation's caller.
        /// </summary>
        private void DoFilesPurge()
        {
            int keepCount;
            int minAge;
            string exclude;
            bool deleteUncontrolledVersions;
            CollectPurgeParms(out deleteUncontrolledVersions, out keepCount, out minAge, out exclude);

            if (m_selectedFiles == null)
            {
                return;
            }

            try
            {
                if (IgnorePurgeRestrictions)
                {
                    PurgeFilesUnconditional request = new PurgeFilesUnconditional(ConnectionManager.Instance.Connection,
                        m_selectedFiles, deleteUncontrolledVersions, keepCount, minAge, exclude);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_purgeStatusList = request.Result;
                }
                else
                {
                    PurgeFiles request = new PurgeFiles(ConnectionManager.Instance.Connection,
                        m_selectedFiles, deleteUncontrolledVersions, keepCount, minAge, exclude);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_purgeStatusList = request.Result;
                }
                
            }
            catch (Exception ex)
            {
                m_purgeStatusList = null;
                throw ex;
            }
        }

        /// <summary>
        /// Returns the VersionId of each selected file version in selection order, or null when
        /// none are selected.
        /// </summary>
        private long[] GetVersionIds()
        {
            if (m_selectedFileVersions.Count == 0)
            {
                return null;
            }

            long[] versionIds = new long[m_selectedFileVersions.Count];
            for (int i = 0; i < m_selectedFileVersions.Count; i++)
            {
                FileVersion fileVersion = m_selectedFileVersions[i];
                long fileMasterId = fileVersion.VersionId;
                versionIds[i] = fileMasterId;
            }

            return versionIds;
        }

        /// <summary>
        /// Sends the version-list purge, choosing the unconditional request when
        /// IgnorePurgeRestrictions is set. Failure clears the status list and rethrows, the same
        /// way DoFilesPurge does.
        /// </summary>
        private void DoFileVersionsPurge()
        {
            if (m_selectedFileVersions == null)
            {
                return;
            }

            try
            {
                if (IgnorePurgeRestrictions)
                {

                    Request.Document.Request.File.PurgeFileVersionsUnconditional request = new Request.Document.Request.File.PurgeFileVersionsUnconditional(ConnectionManager.Instance.Connection, m_selectedFileVersions);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_purgeStatusList = request.Result;
                }
                else
                {
                    PurgeFileVersions request = new PurgeFileVersions(ConnectionManager.Instance.Connection, m_selectedFileVersions);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_purgeStatusList = request.Result;
                }

            }
            catch (Exception ex)
            {
                m_purgeStatusList = null;
                throw ex;
            }
        }

        /// <summary>
        /// After a version purge, the selected files are replaced by the result of a latest-files
        /// request. After a file purge, the selection list itself becomes UpdateFilesList, shared
        /// rather than copied.
        /// </summary>
        private void UpdateView()
        {
            if (m_bPurgeVersions)
            {
                m_updateFilesList = RequestWrapper.GetLatestFilesRequestWrapper(m_selectedFiles);
            }
            else
            {
                m_updateFilesList = m_selectedFiles;
            }
        }

        /// <summary>
        /// For each non-null file's current version, collects either the child side or the parent
        /// side of its dependencies, flattened into one array. The array can hold repeats when
        /// files share dependencies, and null files and null dependency entries are skipped.
        /// </summary>
        private FileVersion[] GatherDependencies(List<File> files, bool gatherChildDepencies)
        {
            List<FileVersion> list = new List<FileVersion>();
            foreach (File f in files)
            {
                if (f != null)
                {
                    List<FileVersion.Dependency> dependencies = null;
                    if (gatherChildDepencies)
                    {
                        dependencies = RequestWrapper.GetChildDependenciesRequestWrapper(f.FileVersion,
                            true, true, HiddenFilesVisibility.Setting, false);
                    }
                    else
                    {
                        dependencies = RequestWrapper.GetParentDependenciesRequestWrapper(f.FileVersion,
                            true, true, HiddenFilesVisibility.Setting, false);
                    }
                    for (int i = 0; i < dependencies.Count; i++)
                    {
                        FileVersion.Dependency d = dependencies[i];
                        if (d != null)
                        {
                            if (gatherChildDepencies)
                            {
                                list.Add(d.Child);
                            }
                            else
                            {
                                list.Add(d.Parent);
                            }
                        }
                    }
                }
            }
            return list.ToArray();
        }
    }
}
