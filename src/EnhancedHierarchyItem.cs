using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Autodesk.DataManagement.Client.Framework.Internal;

using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Hierarchy item specific to the Docs model. EhiHierarchyItems are these 
    /// nodes in the hierarchy (in the right Post) that represent some of the files
    /// from a particular Vault Search result.
    ///    Acting as a mapping between the VirtualPath (unique in the Vault),
    /// and the LocalPath (unique on the client machine), it encapsulates the FileVersion
    /// that is the root of the Vault Search that related to the Root folder that this
    /// node lives under. (This allows view, folder comparison, etc., which are by 
    /// FileVersion, to get to that FileVersion.)
    /// </summary>
    public class EnhancedHierarchyItem : AddFilesForm.AddFilesVaultHierarchyItem
    {
        /// <summary>
        /// This is a Vault DataSet item, but we're saving an instance of it here
        /// for efficiency reasons.
        /// </summary>		
        private Connectivity.Services.Document.FileVersion m_fileVersion;

        /// <summary>
        /// Virtual Vaults allow files to show up at various places in the hierarchy,
        /// so this member tells us where a file is physically located on the disk.
        /// (All files and their parents in the Vault are both representable locally
        /// on the user's machine and by this node in the Explorer.)
        /// </summary>
        private string m_localPath = string.Empty;

        /// <summary>
        /// The ForceCheckin process requires a separate Name and Comment, which are
        /// stored in the CheckinProperties of the virtual hierarchy.  User's can
        /// separately modify this.  If this member is NOT the empty string, it should be
        /// used when Force CheckIn occurs, instead of the standard reason member.
        /// </summary>
        private string m_forceCheckInName = string.Empty;

        /// <summary>
        /// Records a comment for any ForceCheckIn.  If this  member is NOT the empty string, 
        /// it should be used when Force CheckIn occurs, instead of the standard resaon member.
        /// </summary>
        private string m_forceCheckInComment = string.Empty;

        /// <summary>
        /// Any normal CheckIn can be modified with a new CheckIn Name.  If this
        /// member is not the empty string, it should be used for the CheckIn name
        /// instead of the name of the file being checked in.
        /// </summary>
        private string m_checkInName = string.Empty;

        /// <summary>
        /// Starts as Unknown and is only changed through LocalFileStatus; nothing in this class
        /// derives it from LocalPath or the file on disk.
        /// </summary>
        private LocalFileState m_localFileState = LocalFileState.Unknown;

        public enum EnhancedHierarchyItemSource
        {
            Unknown,
            Selection,
            Relationship,
            // The names the dependency lists use: the selected file and the files related to it.
            primaryFile = Selection,
            childFile = Relationship,
        }
        /// <summary>
        /// Left at the default value, Unknown, until a caller sets Source.
        /// </summary>
        private EnhancedHierarchyItemSource m_source;

        public EnhancedHierarchyItem(string virtualPath, FileVersion fileVersion)
            : base(virtualPath)
        {
            // The version is kept as given and may be null; File, CheckInName and the list helpers
            // dereference it without a check.
            m_fileVersion = fileVersion;

        }
        public FileVersion FileVersion
        {
            get { return m_fileVersion; }
            set { m_fileVersion = value; }
        }

        public Connectivity.Services.Document.File File
        {
            // Throws NullReferenceException when FileVersion is null, so callers need a version
            // attached before asking for the File.
            get { return FileVersion.File; }
        }

        public string LocalPath
        {
            get { return m_localPath; }
            set
            {
                // Only a real change raises NodeChanged, so assigning the same path again does not
                // refresh the tree; FormLocalPathsFromVirtualPaths writes the field directly and
                // raises no event either.
                if (m_localPath != value)
                {
                    m_localPath = value;
                    ExplorerModelEventManager.NodeChanged(this);
                }
            }
        }

        public LocalFileState LocalFileStatus
        {
            get { return m_localFileState; }
            set { m_localFileState = value; }
        }

        /// <summary>
        /// This getter method provides the name that will be used for a standard CheckIn; either
        /// the standard Vault-provided name or a specific name if the user changes it.
        /// </summary>
        public string CheckInName
        {
            get
            {
                // An empty string means the name was not overridden, so the version's own name is
                // used. A null value is returned as null, because null is not equal to
                // string.Empty.
                if (m_checkInName == string.Empty)
                    return m_fileVersion.Name;
                else
                    return m_checkInName;
            }
            set { m_checkInName = value; }
        }

        /// <summary>
        /// This getter method provides the name that will be used for a ForceCheckIn; either
        /// the standard Vault-provided name or a specific name if the user changes it.
        /// </summary>
        public string ForceCheckinName
        {
            get { return m_forceCheckInName; }
            set { m_forceCheckInName = value; }
        }

        /// <summary>
        /// This getter method provides the comment that will be used for a ForceCheckIn; either
        /// the standard Vault-provided comment or a specific comment if the user changes it.
        /// </summary>
        public string ForceCheckinComment
        {
            get { return m_forceCheckInComment; }
            set { m_forceCheckInComment = value; }
        }

        public EnhancedHierarchyItemSource Source
        {
            get { return m_source; }
            set { m_source = value; }
        }


        #region Static Methods
        /// <summary>
        /// Searches the given list of EnhancedHierarchyItems (typically all objects in the post hierarchy) to find 
        /// one whose VirtualPath and File matches the given file/virtualPath.  This is NOT a search for FileVersions.
        /// </summary>
        /// <param name="ehiList"></param>
        /// <param name="File"></param>
        /// <param name="match"></param>
        /// <returns>Index of match if found, -1 otherwise.</returns>
        public static int FindMatchingFileInList(List<EnhancedHierarchyItem> ehiList, string virtualPath, Connectivity.Services.Document.File @file, out EnhancedHierarchyItem match)
        {
            match = null;
            // The match is by MasterId and VirtualPath, not by version, so any version of the same
            // file at that path counts. When nothing matches, match is still left holding the last
            // item examined, so callers must check the returned index rather than match.
            for (int i = 0; i < ehiList.Count; i++)
            {
                match = ehiList[i];
                if (match != null
                    && match.File.MasterId == @file.MasterId
                    && match.VirtualPath == virtualPath)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// This function scans the given ehiList for EHIs that pertain to the same file (MasterID) but
        /// with smaller versions.  This will modify the given list.
        /// </summary>
        public static List<EnhancedHierarchyItem> RemoveLesserFileVersionsInList(List<EnhancedHierarchyItem> ehiList)
        {
            List<EnhancedHierarchyItem> removedFiles = new List<EnhancedHierarchyItem>(ehiList.Count);
            // Sorting puts each MasterId in one group with the highest VersionNumber first, so
            // keeping the first item of each group keeps the newest version. For example, master 7
            // at versions 3 and 1 keeps only version 3. This reorders the caller's list in place.
            ehiList.Sort(new EhiFileIdComparer());

            // This relies on real MasterIds never being -1, so the first item always starts a new
            // group.
            long lastMasterID = -1;
            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                if (lastMasterID != ehi.File.MasterId)
                {
                    // This list collects the items that are kept, despite its name; the caller's
                    // list is sorted but no items are removed from it.
                    removedFiles.Add(ehi);
                    lastMasterID = ehi.File.MasterId;
                }
            }
            return removedFiles;
        }

        public static int FindMatchingFileVersionInList(List<EnhancedHierarchyItem> ehiList,
            FileVersion fv, out EnhancedHierarchyItem match)
        {
            match = null;
            // Like FindMatchingFileInList, match ends as the last item examined when there is no
            // hit.
            for (int i = 0; i < ehiList.Count; i++)
            {
                match = ehiList[i];
                if (match != null && match.FileVersion.VersionId == fv.VersionId)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string GetRootVirtualPath(List<EnhancedHierarchyItem> ehiList)
        {
            // protect against null
            if (ehiList == null)
                return string.Empty;

            string commonPath = string.Empty;

            foreach (EnhancedHierarchyItem item in ehiList)
            {
                if (item.VirtualPath != null && item.VirtualPath.Length > 0)
                {
                    // only want to look with respect to the parent folder
                    string folder = item.VirtualPath.Substring(0, item.VirtualPath.LastIndexOf(Path.AltDirectorySeparatorChar) + 1);

                    // chop folder from the left, so that the path will resolve to the deepest level
                    commonPath = FolderUtils.FindCommonPath(folder, commonPath);
                    // Once the paths share no prefix, or share only the vault root "$", scanning
                    // more items cannot change the result.
                    if (commonPath.Length == 0)
                        break;

                    // exit now if there is nothing else to find
                    if (commonPath == "$")
                        break;
                }
            }

            return commonPath;
        }

        /// <summary>
        /// This function goes through the given ehiList and
        /// 1. Removes file versions that are cloaked from list
        ///         (FYI: placement of this removal does not allow cloaked files to be set as file versions)
        /// 2. Saves cloaked EhiItems in a new list
        /// 3. Returns resulting list
        /// </summary>
        /// <param name="ehiList">May be null, or change to null</param>
        /// <returns>Resulting list of removed items.  May be null.</returns>
        public static List<EnhancedHierarchyItem> RemoveCloakedFilesFromList(ref List<EnhancedHierarchyItem> ehiList)
        {
            // A null or empty input returns null and leaves the reference unchanged.
            if (ehiList == null || ehiList.Count == 0)
                return null;

            List<EnhancedHierarchyItem> removedFilesList = new List<EnhancedHierarchyItem>(ehiList.Count);
            List<EnhancedHierarchyItem> list = new List<EnhancedHierarchyItem>(ehiList.Count);

            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                if (ehi.File.Cloaked == true)
                {
                    removedFilesList.Add(ehi);
                }
                else
                {
                    list.Add(ehi);
                }
            }

            if (removedFilesList.Count > 0)
            {
                // The caller's reference is only replaced when something was cloaked. When nothing
                // was cloaked, the original list object is kept and null is returned rather than
                // an empty list.
                ehiList = list;
            }
            else
            {
                removedFilesList = null;
            }

            return removedFilesList;
        }

        public static bool FileVersionIsInHiearchyList(FileVersion fv, List<EnhancedHierarchyItem> ehiList)
        {
            if (fv == null || ehiList == null)
                return false;

            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                // Throws if any item has a null FileVersion; null items in the list are not
                // skipped here.
                if (ehi.FileVersion.VersionId == fv.VersionId)
                    return true;
            }
            return false;
        }

        public static bool AllFileVersionsAreInHiearchyList(List<FileVersion> fvSelectionList, List<EnhancedHierarchyItem> ehiList)
        {
            // A null selection returns false, while an empty selection returns true because no
            // version is missing.
            if (fvSelectionList == null || ehiList == null)
                return false;

            foreach (FileVersion fv in fvSelectionList)
            {
                if (FileVersionIsInHiearchyList(fv, ehiList) == false)
                    return false;
            }
            return true;
        }

        public static void GetEnhancedHierarchyItemSizes(ref List<EnhancedHierarchyItem> ehiList)
        {
            // Throws on a null list or on an item with no FileVersion.
            foreach (EnhancedHierarchyItem ehi in ehiList)
                ehi.Size = ehi.FileVersion.FileSize;
        }

        public static bool FormLocalPathsFromVirtualPaths(List<EnhancedHierarchyItem> ehItems, string virtualRoot, string localRoot)
        {
            if (ehItems == null || virtualRoot == null || localRoot == null)
                return false;

            // Items that are not EnhancedHierarchyItem are skipped. The field is written directly,
            // so no NodeChanged events are raised during the bulk update.
            IEnumerator enumerator = ehItems.GetEnumerator();
            while (enumerator.MoveNext())
            {
                EnhancedHierarchyItem ehItem = enumerator.Current as EnhancedHierarchyItem;
                if (ehItem != null)
                    ehItem.m_localPath = RequestWrapper.LocalPathFromVirtualPathRequestWrapper(ehItem.VirtualPath, virtualRoot, localRoot);
            }

            return true;
        }

        #region ArrayList forms of the helpers above, for the callers that hold ArrayLists

        /// <summary>
        /// Same as the List form: index of the item with the file's MasterId at virtualPath, or -1.
        /// </summary>
        public static int FindMatchingFileInList(ArrayList ehiList, string virtualPath, Connectivity.Services.Document.File @file, out EnhancedHierarchyItem match)
        {
            match = null;
            for (int i = 0; i < ehiList.Count; i++)
            {
                match = ehiList[i] as EnhancedHierarchyItem;
                if (match != null
                    && match.File.MasterId == @file.MasterId
                    && match.VirtualPath == virtualPath)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string GetRootVirtualPath(ArrayList ehiList)
        {
            if (ehiList == null)
                return string.Empty;
            return GetRootVirtualPath(ToList(ehiList));
        }

        /// <summary>
        /// Same as the List form: the list is replaced (as an ArrayList) only when cloaked items
        /// were removed, which are returned; null otherwise.
        /// </summary>
        public static ArrayList RemoveCloakedFilesFromList(ref ArrayList ehiList)
        {
            if (ehiList == null || ehiList.Count == 0)
                return null;

            List<EnhancedHierarchyItem> list = ToList(ehiList);
            List<EnhancedHierarchyItem> removed = RemoveCloakedFilesFromList(ref list);
            if (removed == null)
                return null;

            ehiList = new ArrayList(list);
            return new ArrayList(removed);
        }

        public static bool AllFileVersionsAreInHiearchyList(ArrayList fvSelectionList, ArrayList ehiList)
        {
            if (fvSelectionList == null || ehiList == null)
                return false;

            List<FileVersion> fvList = new List<FileVersion>(fvSelectionList.Count);
            foreach (FileVersion fv in fvSelectionList)
                fvList.Add(fv);
            return AllFileVersionsAreInHiearchyList(fvList, ToList(ehiList));
        }

        public static void GetEnhancedHierarchyItemSizes(ref ArrayList ehiList)
        {
            foreach (EnhancedHierarchyItem ehi in ehiList)
                ehi.Size = ehi.FileVersion.FileSize;
        }

        public static bool FormLocalPathsFromVirtualPaths(ArrayList ehItems, string virtualRoot, string localRoot)
        {
            if (ehItems == null)
                return false;

            // Items that are not EnhancedHierarchyItem are skipped, as in the List form.
            List<EnhancedHierarchyItem> list = new List<EnhancedHierarchyItem>(ehItems.Count);
            foreach (object item in ehItems)
            {
                EnhancedHierarchyItem ehItem = item as EnhancedHierarchyItem;
                if (ehItem != null)
                    list.Add(ehItem);
            }
            return FormLocalPathsFromVirtualPaths(list, virtualRoot, localRoot);
        }

        private static List<EnhancedHierarchyItem> ToList(ArrayList ehiList)
        {
            List<EnhancedHierarchyItem> list = new List<EnhancedHierarchyItem>(ehiList.Count);
            foreach (EnhancedHierarchyItem ehi in ehiList)
                list.Add(ehi);
            return list;
        }

        #endregion

        /// <summary>
        /// The items for the given file versions and the files related to them, as
        /// FileGetDependencies gathers them (one item per vault path, newest version kept).
        /// </summary>
        public static ArrayList GetDependencyList(ArrayList fvSelectionList, FileVersion.DependencyRelationEnum relations,
            bool getlatest, bool recurseChildren, bool recurseParents, Connectivity.Services.Document.File.Attributes fileAttribs)
        {
            IGetDependencies getDependencies = new FileGetDependencies(fvSelectionList);
            return getDependencies.GetDependencyList(relations, getlatest, recurseChildren, recurseParents, fileAttribs);
        }

        /// <summary>
        /// Same as above for one file version.
        /// </summary>
        public static ArrayList GetDependencyList(FileVersion fileVersion, FileVersion.DependencyRelationEnum relations,
            bool getlatest, bool recurseChildren, bool recurseParents, Connectivity.Services.Document.File.Attributes fileAttribs)
        {
            ArrayList fvSelectionList = new ArrayList();
            fvSelectionList.Add(fileVersion);
            return GetDependencyList(fvSelectionList, relations, getlatest, recurseChildren, recurseParents, fileAttribs);
        }

        /// <summary>
        /// One item for the latest version of every file in the folder (and, with recurse, in
        /// all folders below it), its vault path being the folder's path and the file name.
        /// Returns null when the user cancels through the progress reporter.
        /// </summary>
        public static ArrayList GetEnhancedHierarchyItemsFromFolder(Folder folder, bool recurse,
            Connectivity.Services.Document.File.Attributes fileAttribs, Connectivity.Common.SteppedProgressReporter progressReporter)
        {
            ArrayList folderList = new ArrayList();
            folderList.Add(folder);
            if (recurse)
            {
                ArrayList subFolders = Folders.GetFolders(folder, true);
                if (subFolders != null)
                    folderList.AddRange(subFolders);
            }

            Folder[] folders = (Folder[])folderList.ToArray(typeof(Folder));
            ArrayList[] fileVersions = Folders.GetLatestFileVersions(folders, fileAttribs);

            ArrayList ehiList = new ArrayList();
            for (int i = 0; i < folders.Length; i++)
            {
                if (progressReporter != null)
                {
                    if (progressReporter.CancellationPending)
                        return null;
                    progressReporter.SetStepProgress((i * 100) / folders.Length);
                }
                if (fileVersions == null || i >= fileVersions.Length || fileVersions[i] == null)
                    continue;

                string folderPath = folders[i].FullName.TrimEnd(Path.AltDirectorySeparatorChar);
                foreach (FileVersion fv in fileVersions[i])
                {
                    EnhancedHierarchyItem ehi = new EnhancedHierarchyItem(folderPath + Path.AltDirectorySeparatorChar + fv.Name, fv);
                    ehi.Size = fv.FileSize;
                    ehi.Source = EnhancedHierarchyItemSource.Selection;
                    ehiList.Add(ehi);
                }
            }
            return ehiList;
        }

        /// <summary>
        /// Files that appear in the list more than once at different vault paths (a file shared
        /// between folders): keyed by the file's MasterId, each value the ArrayList of its items.
        /// Files that appear at one path only are left out.
        /// </summary>
        public static Hashtable FindSharedFilesInList(ArrayList ehiList)
        {
            Hashtable byMaster = new Hashtable();
            if (ehiList != null)
            {
                foreach (EnhancedHierarchyItem ehi in ehiList)
                {
                    if (ehi == null || ehi.FileVersion == null)
                        continue;
                    ArrayList group = byMaster[ehi.File.MasterId] as ArrayList;
                    if (group == null)
                    {
                        group = new ArrayList();
                        byMaster[ehi.File.MasterId] = group;
                    }
                    group.Add(ehi);
                }
            }

            Hashtable shared = new Hashtable();
            foreach (DictionaryEntry entry in byMaster)
            {
                ArrayList group = (ArrayList)entry.Value;
                for (int i = 1; i < group.Count; i++)
                {
                    if (string.Compare(((EnhancedHierarchyItem)group[i]).VirtualPath, ((EnhancedHierarchyItem)group[0]).VirtualPath, true) != 0)
                    {
                        shared[entry.Key] = group;
                        break;
                    }
                }
            }
            return shared;
        }

        /// <summary>
        /// Sets LocalFileStatus of each item by comparing the file at its LocalPath with its
        /// version: Absent when there is no local file, Same when the checksums match, Older or
        /// Newer when the local file matches an earlier or a later version of the file, Newer when
        /// it matches none (a local edit), Unknown when the file cannot be read.
        /// </summary>
        public static void FillInLocalFileStatus(ArrayList ehiList)
        {
            if (ehiList == null)
                return;
            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                if (ehi != null)
                    ehi.LocalFileStatus = ehi.GetLocalFileState();
            }
        }

        private LocalFileState GetLocalFileState()
        {
            if (m_fileVersion == null || string.IsNullOrEmpty(m_localPath))
                return LocalFileState.Unknown;
            try
            {
                if (!System.IO.File.Exists(m_localPath))
                    return LocalFileState.Absent;
                if (!LocalFileChecksumCache.Instance.CanCalcChecksum(m_localPath))
                    return LocalFileState.Unknown;

                int checksum = LocalFileChecksumCache.Instance.GetChecksum(m_localPath);
                if (checksum == m_fileVersion.Checksum)
                    return LocalFileState.Same;

                List<FileVersion> versions = RequestWrapper.GetFileVersionsRequestWrapper(m_fileVersion.File, false);
                if (versions != null)
                {
                    foreach (FileVersion version in versions)
                    {
                        if (version.Checksum == checksum)
                            return (version.VersionNumber < m_fileVersion.VersionNumber) ? LocalFileState.Older : LocalFileState.Newer;
                    }
                }
                return LocalFileState.Newer;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return LocalFileState.Unknown;
            }
        }

        /// <summary>
        /// Creates the local folder of each item where it is missing and runs the download for
        /// the item. Stops and returns false when a folder cannot be created (after telling the
        /// user) or the download returns false (cancelled); folders created here that stayed empty
        /// are then removed again. Returns true when every item was handled.
        /// </summary>
        public static bool DownloadDirCreationHelper(ArrayList ehiList, EnhancedHierarchyItemDownloadDelegate downloadDelegate)
        {
            if (ehiList == null)
                return true;

            List<string> createdDirs = new List<string>();
            bool success = true;
            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                try
                {
                    string dir = Path.GetDirectoryName(ehi.LocalPath);
                    // Every missing folder from the deepest up to the first existing one is
                    // noted, deepest first, so a cleanup can remove them in that order.
                    for (string missing = dir; !string.IsNullOrEmpty(missing) && !Directory.Exists(missing); missing = Path.GetDirectoryName(missing))
                    {
                        createdDirs.Add(missing);
                    }
                    if (!string.IsNullOrEmpty(dir))
                        Directory.CreateDirectory(dir);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    Connectivity.Common.CommonMessageBox.Show(ex);
                    success = false;
                    break;
                }

                if (downloadDelegate != null && !downloadDelegate(ehi))
                {
                    success = false;
                    break;
                }
            }

            if (!success)
            {
                foreach (string dir in createdDirs)
                {
                    try
                    {
                        if (Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
                            Directory.Delete(dir);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Downloads the item's version to its LocalPath. Unless the settings force overwriting,
        /// a local copy that is the same is kept, and the user is asked (with the settings' prompt
        /// keys, answers "to all" kept in the settings) before replacing a local file checked out
        /// to the user, a newer local file or an older one. Returns false only when the user
        /// cancels; a failed download is reported and counts as handled.
        /// </summary>
        public static bool DownloadFileVersion(EnhancedHierarchyItem ehi, Connectivity.Common.DownloadSettings settings,
            Connectivity.Proxies.Document.DocumentServiceMethods.IMultiSiteSyncProvider syncProvider)
        {
            FileInfo fileInfo = new FileInfo(ehi.LocalPath);
            if (fileInfo.Exists && settings != null && !settings.ForceOverwrite)
            {
                if (ehi.LocalFileStatus == LocalFileState.Same || ehi.LocalFileStatus == LocalFileState.SameCheckSum)
                    return true;

                Connectivity.Common.EPromptResponse response = Connectivity.Common.EPromptResponse.Yes;
                if (FileUtils.IsFileCheckedOutToCurrentUser(ehi.File) && !string.IsNullOrEmpty(settings.CheckedOutFilePromptKey))
                {
                    response = AskToReplace(settings.CheckedOutFilePromptKey, settings.CheckedOutFileResponse, fileInfo.Name);
                    settings.CheckedOutFileResponse = response;
                }
                else if (ehi.LocalFileStatus == LocalFileState.Newer && !string.IsNullOrEmpty(settings.NewerFilePromptKey))
                {
                    response = AskToReplace(settings.NewerFilePromptKey, settings.NewerFileResponse, fileInfo.Name);
                    settings.NewerFileResponse = response;
                }
                else if (ehi.LocalFileStatus == LocalFileState.Older && !string.IsNullOrEmpty(settings.OlderFilePromptKey))
                {
                    response = AskToReplace(settings.OlderFilePromptKey, settings.OlderFileResponse, fileInfo.Name);
                    settings.OlderFileResponse = response;
                }

                if (response == Connectivity.Common.EPromptResponse.Cancel || response == Connectivity.Common.EPromptResponse.EscapePressed)
                    return false;
                if (response == Connectivity.Common.EPromptResponse.No || response == Connectivity.Common.EPromptResponse.NoToAll)
                    return true;
            }

            try
            {
                if (fileInfo.Exists && (fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                ehi.FileVersion.DownloadFileVersion(Path.GetDirectoryName(ehi.LocalPath), Path.GetFileName(ehi.LocalPath), syncProvider);
                ehi.LocalFileStatus = LocalFileState.Same;
            }
            catch (Exception ex)
            {
                Connectivity.Common.CommonMessageBox.Show(ex);
            }
            return true;
        }

        /// <summary>
        /// An answer "to all" given before is reused; otherwise the prompt is shown.
        /// </summary>
        private static Connectivity.Common.EPromptResponse AskToReplace(string promptKey, Connectivity.Common.EPromptResponse previous, string fileName)
        {
            if (previous == Connectivity.Common.EPromptResponse.YesToAll || previous == Connectivity.Common.EPromptResponse.NoToAll)
                return previous;
            return ExplorerPromptManager.PromptManager.GetAnswer(promptKey, fileName);
        }

        public static EnhancedHierarchyItem SearchEhiListByFileID(List<EnhancedHierarchyItem> ehiList, long id)
        {
            foreach (EnhancedHierarchyItem ehi in ehiList)
            {
                // Matches File.Id, not MasterId, and returns the first hit or null.
                if (ehi.File.Id == id)
                    return ehi;
            }

            return null;
        }

        #endregion

        public enum CheckedOutToEnum
        {
            NO_ONE,
            SELF,
            SELF_WRONG_DIR,
            SELF_WRONG_MACHINE,
            SOMEONE_ELSE,
        }

        /// <summary>
        /// This function is used in specific places.  For example, choosing whether to check a file out.
        /// Primarily, this function is used when determining if the user has the right to undo the checkout
        /// of a file.
        /// </summary>
        public EnhancedHierarchyItem.CheckedOutToEnum QueryFileCheckedOutTo()
        {
            // The order of checks matters: owner first, then the local path, then the machine. The
            // first mismatch decides the result.
            if (File != null && File.CheckedOut == true)
            {
                FileVersion checkedOutFileVersion = File.FileVersion;

                Connectivity.Application.VaultBase.ConnectionManager cmInstance = ConnectionManager.Instance;
                if (cmInstance.Connection.UserID == checkedOutFileVersion.File.CheckedOutUserId)
                {
                    string checkedOutSpec = File.CheckedOutSpec;
                    // The comparison ignores case, which matches Windows paths, but it is
                    // otherwise exact, so a trailing separator or a relative form counts as a
                    // different directory.
                    if (string.Compare(checkedOutSpec, LocalPath, true) == 0)
                    {
                        //Ignore machine validation if client want so
                        string bIgnoreMachineNameValidation = Autodesk.DataManagement.Client.Framework.Internal.AppConfigurationManager
                            .GetString("IgnoreCheckInMachineNameValidation");
                        // Setting the config value IgnoreCheckInMachineNameValidation to "true",
                        // in any case, skips the machine check. Any other value, or a missing one,
                        // keeps the check.
                        if (string.Compare(bIgnoreMachineNameValidation, "true", true) == 0)
                        {
                            return CheckedOutToEnum.SELF;
                        }
                        if (string.Compare(File.CheckedOutMachine, Environment.MachineName, true) == 0)
                        {
                            return CheckedOutToEnum.SELF;
                        }
                        else  // checked out to local machine, but parent machine name does not match computer name
                        {
                            return CheckedOutToEnum.SELF_WRONG_MACHINE;
                        }
                    }
                    else
                    {
                        return CheckedOutToEnum.SELF_WRONG_DIR;
                    }
                }
                else
                {
                    return CheckedOutToEnum.SOMEONE_ELSE;
                }
            }
            else
            {
                return CheckedOutToEnum.NO_ONE;
            }
        }

        public void UndoCheckoutRequest(string downloadToPath)

        {
            // The ownership result is not used; the undo is requested whatever
            // QueryFileCheckedOutTo returns.
            CheckedOutToEnum coto = QueryFileCheckedOutTo();


            RequestWrapper.UndoCheckoutRequestWrapper(File, downloadToPath);
        }

        internal class EhiFileIdComparer : IComparer<EnhancedHierarchyItem>
        {
            public int Compare(EnhancedHierarchyItem ehiX, EnhancedHierarchyItem ehiY)
            {
                // A null on either side compares as equal, so null items end up in no defined
                // order.
                if (ehiX == null || ehiY == null)
                    return 0;
                /* sorting in descending order of Vault File Object ID.  This ensures that
                 * for any particular file, versions are in descending order.
                 */
                long diff;
                if (ehiX.FileVersion.MasterId != ehiY.FileVersion.MasterId)
                {   // different files?  compare master IDs
                    // The subtraction is reversed to sort in descending order. It cannot overflow
                    // for non-negative IDs, and the sign is then reduced to -1, 0 or 1.
                    diff = (ehiY.FileVersion.MasterId) - (ehiX.FileVersion.MasterId);
                }
                else
                {   // same file?  compare version IDs
                    diff = (ehiY.FileVersion.VersionNumber) - (ehiX.FileVersion.VersionNumber);
                }

                if (diff == 0)
                    return 0;
                else if (diff < 0)
                    return -1;
                else return 1;
            }
        }
    } // end of EnhancedHiearchyItem class
} // end of Connectivity.Explorer.Document namespace
