using System;
using System.Collections;

using Connectivity.Explorer.Framework;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;
using Item = Connectivity.Services.Document.File.Property.Item;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This IExplorerDataModel class wraps the model information for the FolderView.
    /// </summary>
    public class FolderViewData : IExplorerDataModel, IXmlSnapshotProvider
    {

        private Folder m_folder;                //this is the current folder in the view
        private File m_currentSelectedFile;
        private FileVersion m_currentSelectedFileVersion;

        private Hashtable m_fileIdToFile = new Hashtable();
        private Hashtable m_fileIdToFileVersionSortedList = new Hashtable();
        private Hashtable m_fileIdToLatestVersion = new Hashtable();
        private Hashtable m_fileVersionIdToFileVersion = new Hashtable();
        private Hashtable m_fileVersionIdToAllDependencies = new Hashtable();
        private Hashtable m_fileVersionIdToAllDependenciesTips = new Hashtable();
        private Hashtable m_fileVersionIdToChildDependencies = new Hashtable();
        private Hashtable m_fileVersionIdToChildDependenciesTips = new Hashtable();
        private Hashtable m_fileVersionIdToParentDependencies = new Hashtable();
        private Hashtable m_fileVersionIdToParentDependenciesTips = new Hashtable();
        private Hashtable m_fileIdToVersionMatch = new Hashtable();
        private Hashtable m_fileIdToFilePath = new Hashtable();
        private Hashtable m_filePathToChecksum = new Hashtable();

        private Hashtable m_fileVersionIdToPropertiesHashtable = new Hashtable();
        private Hashtable m_fileVersionIdToPropertiesRequestedArrayList = new Hashtable();
        private ArrayList m_dependenciesPath = new ArrayList();

        /// <summary>
        /// Constructor
        /// </summary>
        public FolderViewData()
        {
        }

        /// <summary>
        /// Clear the hash tables
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                m_fileIdToFile.Clear();
                m_fileIdToFileVersionSortedList.Clear();
                m_fileIdToLatestVersion.Clear();
                m_fileVersionIdToFileVersion.Clear();
                m_fileVersionIdToAllDependencies.Clear();
                m_fileVersionIdToAllDependenciesTips.Clear();
                m_fileVersionIdToChildDependencies.Clear();
                m_fileVersionIdToChildDependenciesTips.Clear();
                m_fileVersionIdToParentDependencies.Clear();
                m_fileVersionIdToParentDependenciesTips.Clear();
                m_fileIdToVersionMatch.Clear();
                m_fileIdToFilePath.Clear();
                m_filePathToChecksum.Clear();
                m_fileVersionIdToPropertiesHashtable.Clear();
                m_fileVersionIdToPropertiesRequestedArrayList.Clear();
            }//lock
        }//Clear()

        /// <summary>
        /// Current displayed folder
        /// </summary>
        public Folder Folder
        {
            get
            {
                return m_folder;
            }
            set
            {
                m_folder = value;
            }
        }

        /// <summary>
        /// Current File selected
        /// </summary>
        public File CurrentSelectedFile
        {
            get
            {
                return m_currentSelectedFile;
            }
            set
            {
                m_currentSelectedFile = value;
            }
        }

        /// <summary>
        /// Current File Version selected
        /// </summary>
        public FileVersion CurrentSelectedFileVersion
        {
            get
            {
                return m_currentSelectedFileVersion;
            }
            set
            {
                m_currentSelectedFileVersion = value;
            }
        }
        
        /// <summary>
        /// Creat a collection of all the versions of a file, they are sorted.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public SortedList GetFileVersions(File file)
        {
            lock (this)
            {
                // The cached sorted list is returned as-is. New server versions appear only after
                // RefreshFiles, AddFile or RemoveFile clears this file.
                if (m_fileIdToFileVersionSortedList.Contains(file.MasterId) == true)
                {
                    return m_fileIdToFileVersionSortedList[file.MasterId] as SortedList;
                }

                ArrayList tempList = file.GetVersions();
                
                //create sorted list using the versions
                SortedList sortedList = new SortedList(new FileVersionNumberComparer());
                // The list is cached before it is filled. Every later caller gets the same
                // instance, including any changes made to it.
                m_fileIdToFileVersionSortedList[file.MasterId] = sortedList;
                foreach (FileVersion fileVersion in tempList)
                {
                    //skip cloaked files
                    if (true == fileVersion.File.Cloaked)
                        continue;
                    // SortedList.Add throws ArgumentException on a repeated version number.
                    sortedList.Add(fileVersion.VersionNumber, fileVersion);

                    //add the fileVersion if necessary
                    if (m_fileVersionIdToFileVersion.Contains(fileVersion.VersionId) == false)
                    {
                        m_fileVersionIdToFileVersion[fileVersion.VersionId] = fileVersion;
                    }
                }

                return sortedList;
            }//lock
        }//GetFileVersions
           
        /// <summary>
        /// Get a file from the file Id.
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public File GetFile(long fileId)
        {
            lock (this)
            {
                if (m_fileIdToFile.Contains(fileId) == true)
                {
                    return m_fileIdToFile[fileId] as File;
                }
                return null;
            }//lock
        }//GetFile


        /// <summary>
        /// Does the file id exist
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool ContainsFile(long fileId)
        {
            lock (this)
            { 
                return m_fileIdToFile.Contains(fileId);
            }//lock
        }//ContainsFile()

        /// <summary>
        /// Clear fileVersionId from  the dependent hashtable
        /// </summary>
        /// <param name="fileVersionId"></param>
        /// <param name="hashIdToArrayOfDependencies"></param>
        private void ClearFileVersionIdFromHashtable(long fileVersionId, Hashtable hashIdToArrayOfDependencies)
        {
            // Removes every dependency that touches the version from every list in the table, not
            // just from the version's own entry. This is a full scan of all entries.
            foreach (long key in hashIdToArrayOfDependencies.Keys)
            {
                ArrayList fileDependeciesValueArray = hashIdToArrayOfDependencies[key] as ArrayList;
                // A clone is iterated because removing from an ArrayList while enumerating it
                // would throw InvalidOperationException.
                ArrayList clonedArray = fileDependeciesValueArray.Clone() as ArrayList;
                foreach (FileVersion.Dependency dependency in clonedArray)
                {
                    if (dependency.Parent.Id == fileVersionId || dependency.Child.Id == fileVersionId)
                    {
                        fileDependeciesValueArray.Remove(dependency);
                    }//dependency.Parent.Id == fileVersionId || dependency.Child.Id == fileVersionId
                }//foreach ( FileVersion.Dependency dependency in clonedArray ) 
            }//foreach ( long key in hashIdToArrayOfDependencies.Keys ) 
        }//ClearFileVersionIdFromHashtable()

        /// <summary>
        /// Clear a file version Id from the the dependent hashtables
        /// </summary>
        /// <param name="fileVersionId"></param>
        private void ClearFileVersionId(long fileVersionId)
        {
            lock (this)
            {
                //versions
                lock (m_fileVersionIdToFileVersion.SyncRoot)
                {
                    m_fileVersionIdToFileVersion.Remove(fileVersionId);
                }

                //allDependencies tables
                lock (m_fileVersionIdToAllDependencies.SyncRoot)
                {
                    // The version's own entry is removed first, then any references to it inside
                    // other versions' lists.
                    m_fileVersionIdToAllDependencies.Remove(fileVersionId);
                    this.ClearFileVersionIdFromHashtable(fileVersionId, m_fileVersionIdToAllDependencies);
                }
                lock (m_fileVersionIdToAllDependenciesTips.SyncRoot)
                {
                    m_fileVersionIdToAllDependenciesTips.Remove(fileVersionId);
                    this.ClearFileVersionIdFromHashtable(fileVersionId, m_fileVersionIdToAllDependenciesTips);
                }


                //child dependency tables
                lock (m_fileVersionIdToChildDependencies.SyncRoot)
                {
                    m_fileVersionIdToChildDependencies.Remove(fileVersionId);
                    this.ClearFileVersionIdFromHashtable(fileVersionId, m_fileVersionIdToChildDependencies);
                }//lock
                lock (m_fileVersionIdToChildDependenciesTips.SyncRoot)
                {
                    m_fileVersionIdToChildDependenciesTips.Remove(fileVersionId);
                    this.ClearFileVersionIdFromHashtable(fileVersionId, m_fileVersionIdToChildDependenciesTips);
                }//lock


                //parent dependency tables
                lock (m_fileVersionIdToParentDependencies.SyncRoot)
                {
                    m_fileVersionIdToParentDependencies.Remove(fileVersionId);
                    this.ClearFileVersionIdFromHashtable(fileVersionId, m_fileVersionIdToParentDependencies);
                }//lock
                lock (m_fileVersionIdToParentDependenciesTips.SyncRoot)
                {
                    m_fileVersionIdToParentDependenciesTips.Remove(fileVersionId);
                    this.ClearFileVersionIdFromHashtable(fileVersionId, m_fileVersionIdToParentDependenciesTips);
                }//lock

                //property items
                lock (m_fileVersionIdToPropertiesHashtable.SyncRoot)
                {
                    m_fileVersionIdToPropertiesHashtable.Remove(fileVersionId);
                }
                lock (m_fileVersionIdToPropertiesRequestedArrayList.SyncRoot)
                {
                    m_fileVersionIdToPropertiesRequestedArrayList.Remove(fileVersionId);
                }
            }//lock
        }//ClearFileVersionId()


        /// <summary>
        /// Clear a fileId and all child files from all hash tables.
        /// </summary>
        /// <param name="fileId"></param>
        private void ClearFileId(long fileId)
        {
            lock (this)
            {
                //remove the file from the hashtable
                lock (m_fileIdToFile.SyncRoot)
                {
                    m_fileIdToFile.Remove(fileId);
                }//lock


                //remove all the file versions via their file Id
                lock (m_fileIdToFileVersionSortedList)
                {
                    if (m_fileIdToFileVersionSortedList.Contains(fileId) == true)
                    {
                        SortedList sortedList = m_fileIdToFileVersionSortedList[fileId] as SortedList;
                        // Clearing each cached version also removes its dependency and property
                        // entries, not just the sorted list.
                        foreach (FileVersion fileVersion in sortedList.Values)
                        {
                            this.ClearFileVersionId(fileVersion.VersionId);
                        }//all versions                          
                    }//m_fileIdToFileVersionSortedList.Contains ( fileId ) == true
                    m_fileIdToFileVersionSortedList.Remove(fileId);
                }//lock
                //remove all the file version dependencies via their file Id
                lock (m_fileIdToLatestVersion.SyncRoot)
                {
                    // The latest version may not be in the sorted list, since AddLatestFileVersion
                    // stores it separately. So it is cleared on its own.
                    if (m_fileIdToLatestVersion.Contains(fileId) == true)
                    {
                        FileVersion fileVersion = m_fileIdToLatestVersion[fileId] as FileVersion;
                        if (fileVersion != null)
                        {
                            this.ClearFileVersionId(fileVersion.VersionId);
                        }
                    }//m_fileIdToLatestVersion.Contains ( fileId ) == true
                    m_fileIdToLatestVersion.Remove(fileId);
                }//lock
                lock ( m_fileIdToVersionMatch.SyncRoot )
                {
                    m_fileIdToVersionMatch.Remove ( fileId );
                }
                //try to clear out the checksum
                this.ClearChecksum ( fileId ); 
            } //lock (this)
        }//ClearFileId()

        /// <summary>
        /// Update the files in the cache
        /// </summary>
        /// <param name="files"></param>
        public void RefreshFiles(ArrayList files)
        {
            lock (this)
            {
                //if no files then do nothing
                if (files.Count == 0)
                {
                    return;
                }//files.Count == 0

                ArrayList newFileIds = new ArrayList(files.Count);
                foreach (File updatedFile in files)
                {
                    //clear it out all of the file version dependencies
                    this.ClearFileId(updatedFile.MasterId);

                    //get the newly retrieved versions
                    newFileIds.Add(updatedFile.MasterId);
                }//updatedFiles

                long[] fileIds = (long[])newFileIds.ToArray(typeof(long));
                ArrayList fileVersions = null;
                try
                {
                    // Bare catch: on any failure, not only "no versions", the files are re-added
                    // and no versions are reloaded.
                    fileVersions = Files.GetFileVersionsByMasterIds(fileIds);
                }
                catch 
                {
                    //an exception was thrown in the web service probably
                    //because there are no file versions in the file
                    foreach (File updatedFile in files)
                    {
                        m_fileIdToFile[updatedFile.MasterId] = updatedFile;
                    }
                    return;
                }
            
                //just update the files, the versions are updated when they are requested if they exist
                foreach (File updatedFile in files)
                {
                    // Files are re-added here once the version fetch succeeds.
                    m_fileIdToFile[updatedFile.MasterId] = updatedFile;
                }//foreach ( File updatedFile in updatedFiles ) 


                //load the new versions into the hash tables
                foreach (FileVersion fileVersion in fileVersions)
                {
                    //Get the version list for this file
                    SortedList fileVersionSortedList = null;
                    if (m_fileIdToFileVersionSortedList.Contains(fileVersion.MasterId) == true)
                    {
                        fileVersionSortedList = m_fileIdToFileVersionSortedList[fileVersion.MasterId] as SortedList;
                    }
                    else
                    {
                        fileVersionSortedList = new SortedList(new FileVersionNumberComparer());
                        m_fileIdToFileVersionSortedList[fileVersion.MasterId] = fileVersionSortedList;
                    }//add to the sorted list


                    // A repeated version number is ignored, so the first version returned for a
                    // number wins.
                    if (fileVersionSortedList.Contains(fileVersion.VersionNumber) == false)
                    {
                        fileVersionSortedList.Add(fileVersion.VersionNumber, fileVersion);
                    }//versionSortedList.Contains ( fileVersion.VersionNumber ) == false

                    //add the fileVersion if necessary
                    if (m_fileVersionIdToFileVersion.Contains(fileVersion.VersionId) == false)
                    {
                        m_fileVersionIdToFileVersion[fileVersion.VersionId] = fileVersion;
                    }

                }//foreach ( fileVersion in fileVersions )
            } //lock
        }//end RefreshFiles()

        /// <summary>
        /// Add a file to the hash tables
        /// </summary>
        /// <param name="file"></param>
        public void AddFile(File file)
        {
            lock (this)
            {
                //lock the hash table so no other threads can access
                lock (m_fileIdToFile.SyncRoot)
                {
                    //make sure the old file stuff is cleared to date
                    this.ClearFileId(file.MasterId);

                    //Add the file to hash table
                    m_fileIdToFile[file.MasterId] = file;
                }//lock
            }//lock (this)
        }//AddFile

        /// <summary>
        /// Add the latest version of a file to the hash tables
        /// </summary>
        /// <param name="fileVersion"></param>
        public void AddLatestFileVersion(FileVersion fileVersion)
        {
            lock (this)
            {
                //make sure the old file stuff is cleared to date
                this.ClearFileVersionId(fileVersion.VersionId);
                m_fileIdToLatestVersion.Remove(fileVersion.MasterId);

                m_fileIdToLatestVersion[fileVersion.MasterId] = fileVersion;
                m_fileVersionIdToFileVersion[fileVersion.VersionId] = fileVersion;
            }//lock (this)
        }//AddLatestFileVersion

        /// <summary>
        /// Remove file from our data cache file if it exists
        /// </summary>
        /// <param name="file"></param>
        public void RemoveFile(File file)
        {
            lock (this)
            {
                this.ClearFileId(file.MasterId);
                // The file's current version is cleared separately because it may be cached
                // without being in the file's sorted list or its latest-version entry.
                this.ClearFileVersionId(file.FileVersion.VersionId);
            }//lock (this)
        }//RemoveFile

        /// <summary>
        /// Does the FileViewData contain any files?
        /// </summary>
        public bool HasFiles
        {
            get
            {
                // This reads without taking the lock.
                return m_fileIdToFile.Count > 0;
            }//get
        }//HasFiles

        /// <summary>
        /// Does the FileViewData contain any versions?
        /// </summary>
        public bool HasVersions
        {
            get
            {
                return m_fileVersionIdToFileVersion.Count > 0;
            }//get
        }//HasVersions

        /// <summary>
        /// Get the cached file masterIds
        /// </summary>
        /// <returns></returns>
        public ICollection GetFileIds()
        {
            // This returns the live Keys view. The lock covers only getting the view, not
            // enumerating it, so later changes to the cache can break an enumeration in progress.
            lock (this)
            {
                return m_fileIdToFile.Keys;
            }//lock
        }//GetFileIds

        /// <summary>
        /// Get the cached cached files
        /// </summary>
        /// <returns></returns>
        public ICollection GetFiles()
        {
            // Live Values view; the same enumeration caveat as GetFileIds applies.
            lock (this)
            {
                return m_fileIdToFile.Values;
            }//lock
        }//GetFiles()


        /// <summary>
        /// Get the cached cached fileVersionIds
        /// </summary>
        /// <returns></returns>
        public ICollection GetFileVersionIds()
        {
            // Live Keys view; the same enumeration caveat as GetFileIds applies.
            lock (this)
            {
                return m_fileVersionIdToFileVersion.Keys;
            }//lock
        }//GetFileVersionIds

        /// <summary>
        /// Add a file version to the list of available file versions
        /// </summary>
        /// <param name="fileVersion"></param>
        public void AddFileVersion(FileVersion fileVersion)
        {
            lock (this)
            {
                m_fileVersionIdToFileVersion[fileVersion.VersionId] = fileVersion;
            }//lock
        }//AddFileVersion

        /// <summary>
        /// Get an array of this version's parent dependency files
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <returns></returns>
        public ArrayList GetParentDepencies(FileVersion fileVersion)
        {
            lock (this)
            {
                ArrayList returnArray = null;
                if (m_fileVersionIdToParentDependencies.Contains(fileVersion.VersionId) == true)
                {
                    returnArray = m_fileVersionIdToParentDependencies[fileVersion.VersionId] as ArrayList;
                }
                else
                {
                    // Only the parent list is sorted on first load. The child list is sorted in
                    // place later by GetDependencies.
                    returnArray = fileVersion.GetParentDependencies( HiddenFilesVisibility.Setting );
                    returnArray.Sort(new FileVersionParentDependencyComparer());
                    // Add throws if another thread of work filled this key in between. That cannot
                    // happen under lock (this), since the Contains check and the Add are both
                    // inside it.
                    m_fileVersionIdToParentDependencies.Add(fileVersion.VersionId, returnArray);
                }//else not contains the key
                return returnArray;
            }//lock
        }//GetParentDependencies

        /// <summary>
        /// Get an array of this version's child dependency files
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <returns></returns>
        public ArrayList GetChildDepencies(FileVersion fileVersion)
        {
            lock (this)
            {
                ArrayList returnArray = null;
                if (m_fileVersionIdToChildDependencies.Contains(fileVersion.VersionId) == true)
                {
                    returnArray = m_fileVersionIdToChildDependencies[fileVersion.VersionId] as ArrayList;
                }
                else
                {
                    returnArray = fileVersion.GetChildDependencies( HiddenFilesVisibility.Setting );
                    m_fileVersionIdToChildDependencies.Add(fileVersion.VersionId, returnArray);
                }//else not contains the key
                return returnArray;
            }//lock
        }//GetChildDependencies

        /// <summary>
        /// The version's direct child dependencies as the uses view shows them: with getLatest
        /// each child is its latest version, with releaseBiased its latest released one; hidden
        /// files follow the hidden-files setting. Read fresh each time, not cached.
        /// </summary>
        public System.Collections.Generic.List<FileVersion.Dependency> GetChildDependencies(FileVersion fileVersion, bool getLatest, bool releaseBiased)
        {
            return RequestWrapper.GetChildDependenciesRequestWrapper(fileVersion, false, getLatest, HiddenFilesVisibility.Setting, releaseBiased);
        }

        /// <summary>
        /// Add the tip of the depencency versions
        /// </summary>
        /// <param name="versionWrapper"></param>
        public void AddDependenciesTipVersions ( FileVersionWrapper versionWrapper )
        {
            lock (this)
            {
                ArrayList returnArray = null;

                // Returns early if this version's tips are already cached. To reload them, the
                // version must first be cleared through ClearFileVersionId.
                if ( m_fileVersionIdToAllDependenciesTips.Contains( versionWrapper.VersionID ) == true )
                {
                    return;
                }

                // Parent and child tip dependencies are merged into one list. That list is then
                // reduced to the latest versions before it is split into the per-version child and
                // parent tables.
                returnArray = versionWrapper.FileVersion.GetParentDependencies ( true,true,HiddenFilesVisibility.Setting );
                returnArray.AddRange ( versionWrapper.FileVersion.GetChildDependencies ( true,true,HiddenFilesVisibility.Setting) );
                returnArray = FileUtils.GetLatestVersionsOfDependencies ( returnArray );

                if ( returnArray != null )
                {
                    returnArray.Sort ( new FileVersionParentDependencyComparer ( ) );
                    if ( m_fileVersionIdToAllDependenciesTips.Contains ( versionWrapper.VersionID ) == true )
                    {
                        m_fileVersionIdToAllDependenciesTips[versionWrapper.VersionID] = returnArray;
                    }
                    else
                    {
                        m_fileVersionIdToAllDependenciesTips.Add ( versionWrapper.VersionID,returnArray );
                    }

                    // An empty result still records empty child and parent entries. This lets
                    // GetDependenciesTipVersions tell "loaded, none" apart from "never loaded",
                    // which would give a null array.
                    if ( returnArray.Count == 0 )
                    {
                        m_fileVersionIdToChildDependenciesTips[versionWrapper.VersionID] = new ArrayList();
                        m_fileVersionIdToParentDependenciesTips[versionWrapper.VersionID] = new ArrayList();
                    }
                    else
                    {
                        // Each dependency is indexed twice: under its parent id in the child table
                        // and under its child id in the parent table. Contains checks stop
                        // duplicates when several versions share an edge.
                        foreach ( FileVersion.Dependency dependency in returnArray )
                        {
                            ArrayList childRelation = null;
                            ArrayList parentRelation = null;

                            if ( m_fileVersionIdToChildDependenciesTips.Contains ( dependency.Parent.Id ) == true )
                            {
                                childRelation = m_fileVersionIdToChildDependenciesTips[dependency.Parent.Id] as ArrayList;
                            }
                            else
                            {
                                childRelation = new ArrayList();
                                m_fileVersionIdToChildDependenciesTips.Add ( dependency.Parent.Id,childRelation );
                            }

                            if ( m_fileVersionIdToParentDependenciesTips.Contains ( dependency.Child.Id ) == true )
                            {
                                parentRelation = m_fileVersionIdToParentDependenciesTips[dependency.Child.Id] as ArrayList;
                            }
                            else
                            {
                                parentRelation = new ArrayList();
                                m_fileVersionIdToParentDependenciesTips.Add ( dependency.Child.Id,parentRelation );
                            }

                            if ( childRelation.Contains ( dependency ) == false )
                            {
                                childRelation.Add ( dependency );
                            }
                            if ( parentRelation.Contains ( dependency ) == false )
                            {
                                parentRelation.Add ( dependency );
                            }
                        }
                    }//else
                }//null != returnArray
            }//lock
        }//AddDependenciesTipVersions
        /// <summary>
        /// Add all the dependencies of the version
        /// </summary>
        /// <param name="versionWrapper"></param>
        public void AddDependencies ( FileVersionWrapper versionWrapper )
        {
            lock ( this )
            {
                ArrayList returnArray = null;

                // Already loaded; the first result is kept until ClearFileVersionId removes it.
                if ( m_fileVersionIdToAllDependencies.Contains ( versionWrapper.VersionID ) == true )
                {
                    return;
                }

                returnArray = versionWrapper.FileVersion.GetAllFileVersionDependencies ( HiddenFilesVisibility.Setting );
                if ( returnArray != null )
                {
                    returnArray.Sort ( new FileVersionParentDependencyComparer ( ) );
                    m_fileVersionIdToAllDependencies.Add ( versionWrapper.VersionID,returnArray );

                    // Empty entries are added only where this version's id has no entry yet.
                    if ( returnArray.Count == 0 )
                    {
                        if ( m_fileVersionIdToChildDependencies.Contains ( versionWrapper.VersionID ) == false )
                            m_fileVersionIdToChildDependencies.Add ( versionWrapper.VersionID,new ArrayList() );
                        if ( m_fileVersionIdToParentDependencies.Contains ( versionWrapper.VersionID ) == false )
                            m_fileVersionIdToParentDependencies.Add ( versionWrapper.VersionID,new ArrayList() );
                    }
                    else
                    {
                        foreach ( FileVersion.Dependency dependency in returnArray )
                        {
                            ArrayList childRelation = null;
                            ArrayList parentRelation = null;

                            // Same two-way indexing as the tip tables, but against the full child
                            // and parent tables that GetDependencies reads.
                            if ( m_fileVersionIdToChildDependencies.Contains ( dependency.Parent.Id ) == true )
                            {
                                childRelation = m_fileVersionIdToChildDependencies[dependency.Parent.Id] as ArrayList;
                            }
                            else
                            {
                                childRelation = new ArrayList();
                                m_fileVersionIdToChildDependencies.Add ( dependency.Parent.Id,childRelation );
                            }

                            if ( m_fileVersionIdToParentDependencies.Contains ( dependency.Child.Id ) == true )
                            {
                                parentRelation = m_fileVersionIdToParentDependencies[dependency.Child.Id] as ArrayList;
                            }
                            else
                            {
                                parentRelation = new ArrayList();
                                m_fileVersionIdToParentDependencies.Add ( dependency.Child.Id,parentRelation );
                            }

                            if ( childRelation.Contains ( dependency ) == false )
                            {
                                childRelation.Add ( dependency );
                            }
                            if ( parentRelation.Contains ( dependency ) == false )
                            {
                                parentRelation.Add ( dependency );
                            }
                        }
                    }//else
                }//null != returnArray
            }//lock
        }//AddDependencies


        /// <summary>
        /// Get all the tip dependencies not the each and every revision 
        /// </summary>
        /// <param name="versionWrapper"></param>
        public void GetDependenciesTipVersions(bool doParentDependencies, FileVersionWrapper versionWrapper, ArrayList addVersionWrapperList, ArrayList addDependencyWrapperList, bool includeVersions)
        {
            lock (this)
            {
                GetDependenciesTipVersions(doParentDependencies, versionWrapper, addVersionWrapperList, addDependencyWrapperList, includeVersions, null);
            }
        }//GetDependentTipFileVersions

        /// <summary>
        /// Recursive worker for the public overload. It takes no lock itself and relies on the
        /// caller already holding lock (this). Each call works on a clone of
        /// alreadyAddedDependencies, so a dependency seen in one branch is skipped further down
        /// that branch but can still appear under a sibling branch.
        /// </summary>
        private void GetDependenciesTipVersions(bool doParentDependencies, FileVersionWrapper versionWrapper, ArrayList addVersionWrapperList, ArrayList addDependencyWrapperList, bool includeVersions, ArrayList alreadyAddedDependencies)
        {
            //Don't do lock ( this ), caller should have already done it, not going to do it again
            
            //use this to copy the data so that as we iterate down we don't add similiar dependencies twice
            //but don't want to dirty up the caller with our dependencies, we did filter them there
            ArrayList addedDependencies;
            if (alreadyAddedDependencies == null)
            {
                addedDependencies = new ArrayList();
            }
            else
            {
                // The clone keeps dependencies added below this node from leaking back into the
                // caller's list.
                addedDependencies = (ArrayList)alreadyAddedDependencies.Clone () ;
            }

            // The version is added before the lookup, so a version with no cached tip dependencies
            // still appears in the output list.
            addVersionWrapperList.Add ( versionWrapper );

            ArrayList array = null;
            if ( doParentDependencies == true )
            {
                if ( m_fileVersionIdToParentDependenciesTips.Contains ( versionWrapper.VersionID ) == true )
                {
                    array = m_fileVersionIdToParentDependenciesTips[versionWrapper.VersionID] as ArrayList;
                }
            }
            else
            {
                if ( m_fileVersionIdToChildDependenciesTips.Contains ( versionWrapper.VersionID ) == true )
                {
                    array = m_fileVersionIdToChildDependenciesTips[versionWrapper.VersionID] as ArrayList;
                }
            }

            // Tip tables are filled only by AddDependenciesTipVersions. A version that was never
            // passed there, or reached only through it, ends the walk here.
            if ( array == null )
            {
                return;
            }

            if ( includeVersions == true )
            {
                ArrayList nextLevel = new ArrayList ( );
                foreach ( FileVersion.Dependency dependency in array )
                {
                    // Self-references (child and parent with the same id) are skipped, and so is
                    // any dependency already shown on this path. This stops the walk from looping
                    // on cyclic dependencies.
                    if ( dependency.Child.Id != dependency.Parent.Id && addedDependencies.Contains ( dependency ) == false )
                    {
                        FileVersionWrapper childVersion = new FileVersionWrapper ( doParentDependencies ? dependency.Parent : dependency.Child );

                        //add to the returnValue
                        addDependencyWrapperList.Add ( new FileVersionDependencyWrapper ( dependency,versionWrapper,childVersion ) );

                        //don;t want to see the dependent again
                        addedDependencies.Add ( dependency );

                        //save to possibly add its parents next
                        nextLevel.Add ( childVersion );
                    }//dependency.Child.MasterId != dependency.Parent.MasterId 
                }//foreach ( FileVersion.Dependency dependency in array )
                // Recursion runs after the whole level is collected, so every sibling is marked in
                // addedDependencies before any child branch starts.
                foreach ( FileVersionWrapper childVersion in nextLevel )
                {
                    this.GetDependenciesTipVersions ( doParentDependencies,childVersion,addVersionWrapperList,addDependencyWrapperList,includeVersions,addedDependencies );
                }
            }//includeVersions == true
            else
            {
                // Collapsed mode emits one dependency per master file. The list is sorted, so
                // entries for the same master file sit together. A dependency is emitted only when
                // the master id changes, which means the last entry of each run is the one kept.
                // Example: with master ids 5, 5, 7 the second 5 and the 7 are emitted.
                ArrayList nextLevel = new ArrayList ( );
                FileVersion.Dependency previousDependency = null;
                FileVersion.Dependency dependency;
                long dependencyId;
                long previousDependencyId;
                for ( int dependentCounter = 0; dependentCounter < array.Count; ++dependentCounter )
                {
                    dependency = array[dependentCounter] as FileVersion.Dependency;
                    if ( dependency.Child.Id != dependency.Parent.Id )
                    {
                        dependencyId = doParentDependencies ? dependency.Parent.MasterId : dependency.Child.MasterId;

                        // The -1 is only a placeholder for "no previous entry". The null check
                        // below already guards the comparison.
                        previousDependencyId = -1;
                        if ( null != previousDependency )
                        {
                            previousDependencyId = doParentDependencies ? previousDependency.Parent.MasterId : previousDependency.Child.MasterId;
                        }

                        if ( null != previousDependency && previousDependencyId != dependencyId && addedDependencies.Contains ( previousDependency ) == false )
                        {
                            FileVersionWrapper childVersion = new FileVersionWrapper ( doParentDependencies ? previousDependency.Parent : previousDependency.Child );

                            //add to the returnValue
                            addDependencyWrapperList.Add ( new FileVersionDependencyWrapper ( previousDependency,versionWrapper,childVersion ) );

                            //don't want to see the dependent again
                            addedDependencies.Add ( previousDependency );

                            //save to possibly add its parents next
                            nextLevel.Add ( childVersion );
                        }//dependencyId != previousdDependencyId 
                        previousDependency = dependency;
                    }//dependency.Child.MasterId != dependency.Parent.MasterId
                }//dependentCounter

                // The final run has no following entry with a different master id to trigger it,
                // so it is flushed here after the loop.
                if ( null != previousDependency && addedDependencies.Contains ( previousDependency ) == false )
                {
                    FileVersionWrapper childVersion = new FileVersionWrapper ( doParentDependencies ? previousDependency.Parent : previousDependency.Child );

                    //add to the returnValue
                    addDependencyWrapperList.Add ( new FileVersionDependencyWrapper ( previousDependency,versionWrapper,childVersion ) );

                    //don't want to see the dependent again
                    addedDependencies.Add ( previousDependency );

                    //save to possibly add its parents next
                    nextLevel.Add ( childVersion );
                }
                foreach ( FileVersionWrapper childVersion in nextLevel )
                {
                    this.GetDependenciesTipVersions ( doParentDependencies,childVersion,addVersionWrapperList,addDependencyWrapperList,includeVersions,addedDependencies );
                }
            }//includeVersions == false
        }//GetDependenciesTipVersions

        /// <summary>
        /// Get all the dependencies.
        /// </summary>
        /// <param name="versionWrapper"></param>
        /// <returns></returns>
        public void GetDependencies ( bool doParentDependencies, FileVersionWrapper versionWrapper,ArrayList addVersionWrapperList,ArrayList addDependencyWrapperList,bool includeVersions )
        {
            // Unlike the tip walk, this recursion tracks only the versions on the current path, so
            // a cycle in the cached parent or child tables stops where it repeats. The lock is re-entrant, so the
            // nested calls take it again without blocking.
            lock ( this )
            {
                addVersionWrapperList.Add ( versionWrapper );

                ArrayList array = null;
                if ( doParentDependencies == true )
                {
                    if ( m_fileVersionIdToParentDependencies.Contains ( versionWrapper.VersionID ) == true )
                    {
                        array = m_fileVersionIdToParentDependencies[versionWrapper.VersionID] as ArrayList;
                    }
                }
                else
                {
                    if ( m_fileVersionIdToChildDependencies.Contains ( versionWrapper.VersionID ) == true )
                    {
                        array = m_fileVersionIdToChildDependencies[versionWrapper.VersionID] as ArrayList;
                    }
                }

                if ( array == null )
                {
                    return;
                }

                if ( m_dependenciesPath.Contains ( versionWrapper.VersionID ) == true )
                {
                    return;
                }
                m_dependenciesPath.Add ( versionWrapper.VersionID );
                try
                {

                // This sorts the cached list in place. Collapsed mode below needs entries for the
                // same master id to be adjacent.
                array.Sort ( new FileVersionParentDependencyComparer ( ) );
  
                if ( includeVersions == true )
                {
                    foreach ( FileVersion.Dependency dependency in array )
                    {
                        if ( dependency.Child.Id != dependency.Parent.Id )
                        {
                            FileVersionWrapper childVersion = new FileVersionWrapper ( doParentDependencies ? dependency.Parent : dependency.Child );
                            addDependencyWrapperList.Add ( new FileVersionDependencyWrapper ( dependency,versionWrapper,childVersion ) );
                            this.GetDependencies ( doParentDependencies,childVersion,addVersionWrapperList,addDependencyWrapperList,includeVersions );
                        }//dependency.Child.MasterId != dependency.Parent.MasterId
                    }//foreach ( FileVersion.Dependency dependency in array )
                }//includeVersions == true
                else
                {
                    FileVersion.Dependency previousDependency = null;
                    FileVersion.Dependency dependency;
                    long dependencyId;
                    long previousDependencyId;
                    for ( int dependentCounter = 0; dependentCounter < array.Count; ++dependentCounter )
                    {
                        dependency = array[dependentCounter] as FileVersion.Dependency;
                        if ( dependency.Child.Id != dependency.Parent.Id )
                        {
                            dependencyId = doParentDependencies ? dependency.Parent.MasterId : dependency.Child.MasterId;

                            previousDependencyId = -1;
                            if ( null != previousDependency )
                            {
                                previousDependencyId = doParentDependencies ? previousDependency.Parent.MasterId : previousDependency.Child.MasterId;
                            }

                            // Same collapsing rule as the tip walk: the last dependency of each
                            // run of equal master ids is emitted. There is no check for
                            // dependencies already added.
                            if ( null != previousDependency && previousDependencyId != dependencyId )
                            {
                                FileVersionWrapper childVersion = new FileVersionWrapper ( doParentDependencies ? previousDependency.Parent : previousDependency.Child );
                                addDependencyWrapperList.Add ( new FileVersionDependencyWrapper ( previousDependency,versionWrapper,childVersion ) );
                                this.GetDependencies ( doParentDependencies,childVersion,addVersionWrapperList,addDependencyWrapperList,includeVersions );
                            }//dependencyId != previousdDependencyId 
                            previousDependency = dependency;
                        }//dependency.Child.MasterId != dependency.Parent.MasterId
                    }//dependentCounter

                    // Flushes the last run, which the loop never emits on its own.
                    if ( null != previousDependency )
                    {
                        FileVersionWrapper childVersion = new FileVersionWrapper ( doParentDependencies ? previousDependency.Parent : previousDependency.Child );
                        addDependencyWrapperList.Add ( new FileVersionDependencyWrapper ( previousDependency,versionWrapper,childVersion ) );
                        this.GetDependencies ( doParentDependencies,childVersion,addVersionWrapperList,addDependencyWrapperList,includeVersions );
                    }
                }//includeVersions == false
                }
                finally
                {
                    m_dependenciesPath.Remove ( versionWrapper.VersionID );
                }
            }//lock
        }//GetDependencies

        /// <summary>
        /// Get a file version from a specified file.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="versionNumber"></param>
        /// <returns>FileVersion</returns>
        public FileVersion GetFileVersion(File file, int versionNumber)
        {
            lock (this)
            {
                //Add the file to the controls
                if (m_fileIdToFile.Contains(file.MasterId) == false)
                {
                    this.AddFile(file);
                }

                SortedList sortedList = this.GetFileVersions(file);

                lock (m_fileVersionIdToFileVersion.SyncRoot)
                {
                    // Returns null when the number is not in the list, including for cloaked
                    // versions.
                    return sortedList[versionNumber] as FileVersion;
                }//lock
            }//lock
        }//GetFileVersion
        
        /// <summary>
        /// GetFileVersion from its version Id
        /// </summary>
        /// <param name="fileVersionId"></param>
        /// <returns></returns>
        public FileVersion GetFileVersion(long fileVersionId)
        {
            lock (this)
            {
                lock (m_fileVersionIdToFileVersion.SyncRoot)
                {
                    // A Hashtable indexer gives null for a missing key, so an unknown id returns
                    // null rather than throwing.
                    return m_fileVersionIdToFileVersion[fileVersionId] as FileVersion;
                }//lock
            }//lock
        }//GetFileVersion

        /// <summary>
        /// Retrieve the highest version of a file.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>The version</returns>
        public FileVersion GetLatestVersion(File file)
        {
            
            lock (this)
            {
                lock (m_fileIdToLatestVersion.SyncRoot)
                {
                    // A latest version stored by AddLatestFileVersion takes priority over the one
                    // computed from the sorted list.
                    if (m_fileIdToLatestVersion.Contains(file.MasterId) == true)
                    {
                        return m_fileIdToLatestVersion[file.MasterId] as FileVersion;
                    }//m_fileIdToLatestVersion.Contains ( version.MasterId ) == true


                    //no cached latest version, find it in the sorted list of versions
                    SortedList sortedList = this.GetFileVersions(file);
                    return FileVersion.GetLatestVersionFromList(sortedList);
                }//lock
            }//lock
        }//GetLatestVersion

        /// <summary>
        /// Get the checksum of the local file associated with the file, -1 if it cannot be read
        /// </summary>
        /// <param name="file"></param>
        /// <param name="filePath"></param>
        public int GetChecksum(File file, string filePath)
        {
            int returnValue;

            lock ( this )
            {
                string fileLocalPath;
                object syncRoot;

                syncRoot = m_filePathToChecksum.SyncRoot;
                lock ( syncRoot )
                {
                    // Paths are keyed in lower case, so checksums are matched case-insensitively.
                    // Example: C:\A.txt and c:\a.txt share one entry.
                    fileLocalPath = filePath.ToLower ( );
                    // The original path is recorded for the file even when no checksum is cached,
                    // so ClearChecksum can find it later.
                    m_fileIdToFilePath[file.MasterId] = filePath;
                    if ( true == m_filePathToChecksum.Contains ( fileLocalPath ) )
                    {
                        returnValue = Convert.ToInt32 ( m_filePathToChecksum[fileLocalPath] );
                    }
                    else
                    {
                        if ( true == new System.IO.FileInfo ( filePath ).Exists && FolderUtils.IsFileLocked ( filePath,System.IO.FileAccess.Read ) == false )
                        {
                            returnValue = LocalFileChecksumCache.Instance.GetChecksum ( filePath );
                            m_filePathToChecksum.Add ( fileLocalPath,returnValue );
                            
                        }
                        else
                        {
                            // -1 is returned but not cached. A missing or locked file is checked
                            // again on the next call.
                            returnValue = -1;
                        }
                    }
                }
            }//lock

            return returnValue;
        }//GetChecksum ( File file, string filePath )

        /// <summary>
        /// Clear the cached checksum of the local file associated with the file
        /// </summary>
        /// <param name="file"></param>
        public void ClearChecksum(File file)
        {
            lock (this)
            {
                this.ClearChecksum(file.MasterId);
            }//lock
        }//ClearChecksum()

        /// <summary>
        /// Clear a checksum for a file
        /// </summary>
        /// <param name="fileId"></param>
        private void ClearChecksum(long fileId)
        {
            lock (this)
            {
                object syncRoot = m_fileIdToFilePath.SyncRoot;
                lock (syncRoot)
                {
                    if (m_fileIdToFilePath.Contains(fileId) == true)
                    {
                        // Lower-cased to match the key format used by GetChecksum.
                        string fileLocalPath = m_fileIdToFilePath[fileId].ToString().ToLower(); ;
                        syncRoot = m_filePathToChecksum.SyncRoot;
                        lock (syncRoot)
                        {
                            if (m_filePathToChecksum.Contains(fileLocalPath) == true)
                            {
                                m_filePathToChecksum.Remove(fileLocalPath);
                            }//m_fileNameToChecksum.Contains ( fileName ) == true
                        }//lock

                        m_fileIdToFilePath.Remove(fileId);
                    }//m_fileIdToFilePath.Contains ( fileId ) == true
                }//lock
            }//lock
        }//ClearChecksum()

        /// <summary>
        /// Set the version match in this wrapper
        /// </summary>
        /// <param name="file"></param>
        /// <param name="version"></param>
        public void SetFileVersionMatch ( File file, int version )
        {
            lock ( this )
            {
                lock ( m_fileIdToVersionMatch.SyncRoot )
                {
                    m_fileIdToVersionMatch[file.MasterId] = version;
                }//lock
            }//lock
        }//SetFileVersionMatch

        /// <summary>
        /// Check to seei if a file contains a version match
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool HasFileVersionMatch ( File file )
        {
            lock ( this )
            {
                lock ( m_fileIdToVersionMatch.SyncRoot )
                {
                    return m_fileIdToVersionMatch.Contains ( file.MasterId );
                }//lock
            }//lock
        }//  HasFileVersionMatch

        /// <summary>
        /// Get the version match of a file, 0 if there is none
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public int GetFileVersionMatch ( File file )
        {
            lock ( this )
            {
                lock ( m_fileIdToVersionMatch.SyncRoot )
                {
                    long masterId = file.MasterId;
                    if ( m_fileIdToVersionMatch.Contains ( masterId ) == true )
                    {
                        return Convert.ToInt32 ( m_fileIdToVersionMatch[masterId] );
                    }
                }//lock
            }//lock
            // A missing match gives 0, so callers cannot tell "no match" from a stored 0 without
            // HasFileVersionMatch.
            return 0;
        } //GetFileVersionMatch

        /// <summary>
        /// Get the property item from the file version id and property def id.
        /// </summary>
        /// <param name="fileVersionId"></param>
        /// <param name="propDefId"></param>
        /// <returns></returns>
        public Item GetCachedProperty(long fileVersionId, long propDefId)
        { 
            lock(this)
            {
                Item item;
                // Returns null both for a version never requested and for a property the server
                // did not return.
                Hashtable hashTable = m_fileVersionIdToPropertiesHashtable[fileVersionId] as Hashtable;
                if (hashTable != null)
                {
                    item = hashTable[propDefId] as Item;
                    return item;
                }
                return null;
            }//lock
        }//GetCachedProperty()
          
        /// <summary>
        /// Has the fileVersionId, propDefId Property been requested?
        /// </summary>
        /// <param name="fileVersionId"></param>
        /// <param name="propDefId"></param>
        /// <returns></returns>
        public bool HasRequestedProperty(long fileVersionId, long propDefId)
        {
            lock(this)
            {
                // "Requested" means it was asked for once, even if the server returned no item for
                // it.
                if (m_fileVersionIdToPropertiesRequestedArrayList.Contains(fileVersionId))
                {
                    ArrayList requestedArray = m_fileVersionIdToPropertiesRequestedArrayList[fileVersionId] as ArrayList;
                    if (requestedArray.Contains(propDefId))
                        return true;
                }
                return false;
            }//lock
        }//HasRequestedProperty()
              
        /// <summary>
        /// Get out the item and return them.
        /// </summary>
        /// <param name="fileVersionIds"></param>
        /// <param name="propDefIds"></param>
        /// <returns></returns>
        public ArrayList GetProperties ( ArrayList fileVersionIds,ArrayList propDefIds )
        {
            lock ( this )
            {
            lock ( m_fileVersionIdToPropertiesHashtable.SyncRoot )
            {
                bool newVersionsFound = false;
                ArrayList fileVersionArray = new ArrayList ( );
                ArrayList newPropDefArray = new ArrayList ( );
                ArrayList returnArray = new ArrayList ( );

                foreach ( long fileVersionId in fileVersionIds )
                {
                    Hashtable propertiesHashtable = null;
                    ArrayList requestedArray = null;

                    if ( m_fileVersionIdToPropertiesHashtable.Contains ( fileVersionId ) == true )
                    {
                        propertiesHashtable = m_fileVersionIdToPropertiesHashtable[fileVersionId] as Hashtable;
                    }
                    else
                    {
                        propertiesHashtable = new Hashtable ( );
                        m_fileVersionIdToPropertiesHashtable.Add ( fileVersionId,propertiesHashtable );
                        // A version seen for the first time has no properties cached, so it is
                        // fetched for every requested property definition.
                        fileVersionArray.Add ( fileVersionId );
                        newVersionsFound = true;
                    }//else

                    if ( m_fileVersionIdToPropertiesRequestedArrayList.Contains ( fileVersionId ) == true )
                    {
                        requestedArray = m_fileVersionIdToPropertiesRequestedArrayList[fileVersionId] as ArrayList;
                    }
                    else
                    {
                        requestedArray = new ArrayList ( );
                        m_fileVersionIdToPropertiesRequestedArrayList.Add ( fileVersionId,requestedArray );
                    }//else

                    foreach ( long propDefId in propDefIds )
                    {
                        // Only property definitions not yet requested for this version are added
                        // to the fetch. This limits repeat server calls to new combinations.
                        if ( requestedArray.Contains ( propDefId ) == false )
                        {
                            if ( newPropDefArray.Contains ( propDefId ) == false )
                            {
                                newPropDefArray.Add ( propDefId );
                            }

                            if ( fileVersionArray.Contains ( fileVersionId ) == false )
                            {
                                fileVersionArray.Add ( fileVersionId );
                            }
                        }//hasProperty == false
                    }//foreach ( long propDefId in propDefIds )
                }//foreach ( long fileVersionId in fileVersionIds ) 

                ArrayList propertyItems = null;
                if ( propDefIds.Count > 0 )
                {
                    // When any version is new, all requested definitions are fetched for the whole
                    // set. Older versions in the same call may then be fetched again for
                    // definitions they already have. Otherwise only the new definitions are
                    // fetched.
                    if ( newVersionsFound == true || newPropDefArray.Count > 0 )
                    {
                        propertyItems = Files.GetProperties ( (long[])fileVersionArray.ToArray ( typeof ( long ) ),
                            newVersionsFound == true ? (long[])propDefIds.ToArray ( typeof ( long ) ) : (long[])newPropDefArray.ToArray ( typeof ( long ) ) );
                    }
                }
                
                //add to the requested
                foreach ( long fileVersionId in fileVersionIds )
                {
                    //add back to the requested array
                    ArrayList requestedArray;
                    if ( m_fileVersionIdToPropertiesRequestedArrayList.Contains ( fileVersionId ) == true )
                    {
                        requestedArray = m_fileVersionIdToPropertiesRequestedArrayList[fileVersionId] as ArrayList;
                    }
                    else
                    {
                        requestedArray = new ArrayList ( );
                        m_fileVersionIdToPropertiesRequestedArrayList.Add ( fileVersionId,requestedArray );
                    }//else
                    foreach ( long propDefId in propDefIds )
                    {
                        if ( requestedArray.Contains ( propDefId ) == false )
                        {
                            requestedArray.Add ( propDefId );
                        }
                    }
                }//foreach ( long fileVersionId in fileVersionIds ) 
                
                //now add to the hashtable
                if ( propertyItems != null )
                {
                    foreach ( Item item in propertyItems )
                    {
                        // This assumes each returned item's version id was in fileVersionIds. An
                        // item for any other version would give a null table here.
                        Hashtable hashtable = m_fileVersionIdToPropertiesHashtable[item.FileVersionId] as Hashtable;
                        hashtable[item.PropertyDefinitionId] = item;
                    }//foreach ( Item item in propertyItems ) 
                }


                foreach ( long fileVersionId in fileVersionIds )
                {
                    Hashtable hashtable = null;
                    if ( m_fileVersionIdToPropertiesHashtable.Contains ( fileVersionId ) == true )
                    {
                        hashtable = m_fileVersionIdToPropertiesHashtable[fileVersionId] as Hashtable;
                    }
                    foreach ( long propDefId in propDefIds )
                    {
                        // Every id in fileVersionIds was added to the table above, so hashtable is
                        // not null here.
                        if ( hashtable.Contains ( propDefId ) == true )
                        {
                            returnArray.Add ( hashtable[propDefId] );
                        }
                    }//foreach ( long propDefId in propDefIds )
                }//foreach ( long fileVersionId in fileVersionIds ) 
                return returnArray;
            }//lock
            }//lock
        }//GetProperties

        /// <summary>
        /// Always returns null; this class builds no XML DOM of its own.
        /// </summary>
        public string GetXmlDom ( )
        {
            return null;
        }


        #region IXmlSnapshotProvider Members

        /// <summary>
        /// This reads the tables without taking lock (this).
        /// </summary>
        public void TakeSnapshot(SnapshotBucket bucket)
        {
            bucket.AddValue("m_folder", m_folder != null ? m_folder.ToString() : null);

            if (null != m_fileIdToFile && m_fileIdToFile.Values.Count > 0)
            {
                foreach (File aFile in m_fileIdToFile.Values)
                {
                    bucket.AddValue("FileInFolder", aFile.ToString());
                }
            }
            else
            {
                bucket.AddValue("FileInFolder", "none");
            }
            bucket.AddValue("m_currentSelectedFile", this.m_currentSelectedFile != null ? this.m_currentSelectedFile.ToString() : null);
    }

        public string SnapshotVersion
        {
            get { return "1.0";  }
        }

        #endregion
    }//end FolderViewData

}//end Connectivity.Explorer.Document
