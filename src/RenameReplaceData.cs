/*
 * Prepares a rename or replace operation on a set of selected vault file versions and carries it
 * through checkout, download and check-in. Initialize and AddFiles reserve each acceptable file by
 * checking it out to a per-instance temp folder, then register it in m_relationsHashTable.
 * GetRelatedFiles fills each entry with dependents from the subclass, builds a parent-to-child
 * map, and queues files that cannot be handled for RemoveNonFixableFiles. GetFilesToPhysicalPath
 * downloads every node, checking out those allowed, and CheckinFiles checks those back in.
 * ClearReservedFiles (also run by Dispose) and ClearCheckedOutEvps undo these checkouts, and
 * problems come back as RestrictionReasonPair lists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Internal;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Explorer.User;
using Connectivity.Request.Document.Currency;
using FileAttributes = Connectivity.Services.Document.File.Attributes;
using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;
using FileVersion = Connectivity.Services.Document.FileVersion;

using Path = Connectivity.Common.Utils.Path;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Subclasses supply GetDependents and IsFixableReference. This class keeps the reservation,
    /// download and check-in bookkeeping that both operation kinds share.
    /// </summary>
    public abstract class RenameReplaceData : IDisposable
    {
        /// <summary>
        /// Picks the operation-specific resource text for each message kind, so one call site
        /// yields rename or replace wording depending on the operation type passed in.
        /// </summary>
        public class StringManager
        {
            #region *** StringId Enumeration ***

            public enum StringId
            {
                FileRestrictionTitle,           // Operation cannot be performed
                FileRestrictionTitlePlural,     // Operation cannot be performed
                FileRestrictionInfo,            // 1 file is restricted
                FileRestrictionInfoPlural,      // "X" files are restricted
                FileRestrictionWarning,         // To proceed, restrict files or cancel...
                FileRestrictionListing,         // Based on permissions, the server will not allow...
                FileIsCheckedOut,               // "(file)" is checked out by "(user)"
                Comment                         // Comment for checking in documents
            }

            #endregion

            #region *** GetString ***
            /// <summary>
            /// Looks up by operation first, then by id. Any combination not matched by a case,
            /// including an operation value outside both branches, falls through to an empty
            /// string, so callers that format the result get an empty message rather than an
            /// exception.
            /// </summary>
            public static string GetString(OperationType opType, StringId stringId)
            {
                if (opType == OperationType.Rename)
                {
                    switch (stringId)
                    {
                        case StringId.FileRestrictionTitle:
                            return Resource.renameFileRestrictionTitle;
                        case StringId.FileRestrictionTitlePlural:
                            return Resource.renameFileRestrictionTitlePlural;
                        case StringId.FileRestrictionInfo:
                            return Resource.renameFileRestrictionInfo;
                        case StringId.FileRestrictionInfoPlural:
                            return Resource.renameFileRestrictionInfoPlural;
                        case StringId.FileRestrictionWarning:
                            return Resource.renameFileRestrictionWarning;
                        case StringId.FileRestrictionListing:
                            return Resource.renameFileRestrictionListing;
                        case StringId.FileIsCheckedOut:
                            return Resource.renameFileIsCheckedOut;
                        case StringId.Comment:
                            return Resource.renameComment;
                    }
                }
                else if (opType == OperationType.Replace)
                {
                    switch (stringId)
                    {
                        case StringId.FileRestrictionTitle:
                            return Resource.replaceFileRestrictionTitle;
                        case StringId.FileRestrictionTitlePlural:
                            return Resource.replaceFileRestrictionTitlePlural;
                        case StringId.FileRestrictionInfo:
                            return Resource.replaceFileRestrictionInfo;
                        case StringId.FileRestrictionInfoPlural:
                            return Resource.replaceFileRestrictionInfoPlural;
                        case StringId.FileRestrictionWarning:
                            return Resource.replaceFileRestrictionWarning;
                        case StringId.FileRestrictionListing:
                            return Resource.replaceFileRestrictionListing;
                        case StringId.FileIsCheckedOut:
                            return Resource.replaceFileIsCheckedOut;
                        case StringId.Comment:
                            return Resource.replaceComment;
                    }
                }

                return string.Empty;
            }
            #endregion
        }

        #region *** Enumerations ***

        public enum OperationType
        {
            Rename,
            Replace,
        }

        #endregion

        #region *** Fields ***

        /// <summary>
        /// Per-instance local folder, named from a new GUID, where reservation checkouts are
        /// written. DeleteTempFiles removes it.
        /// </summary>
        private System.IO.DirectoryInfo m_tempDir;
        /// <summary>
        /// Selection passed to the constructor and read only by Initialize.
        /// </summary>
        private List<FileVersion> m_fvSelectionList;

        /// <summary>
        /// Set by GetRelatedFiles when any dependent node's file is cloaked, and reset to false at
        /// the start of each GetRelatedFiles call.
        /// </summary>
        protected bool m_hasCloakedFiles;
        /// <summary>
        /// Keyed by each registered selected file. FileReserved adds an empty list, and
        /// GetRelatedFiles fills it; the first element is treated throughout as the file's own root
        /// node (see ResetOperationType and CreateParentToChildHashTable). Its key count is
        /// NumFiles.
        /// </summary>
        protected Dictionary<File, List<PluginOperationNode>> m_relationsHashTable = new Dictionary<File, List<PluginOperationNode>>();
        protected Dictionary<File, List<PluginOperationNode>> m_opNodeDependents = new Dictionary<File, List<PluginOperationNode>>();
        /// <summary>
        /// Nodes checked out by DownloadFile. These are the nodes that CheckinFiles checks in and
        /// that ClearCheckedOutEvps undoes.
        /// </summary>
        private List<PluginOperationNode> m_checkedOutOpNodes = new List<PluginOperationNode>();
        /// <summary>
        /// Files already checked out by DownloadFile, so a file reached through several nodes is
        /// checked out at most once there.
        /// </summary>
        private List<File> m_checkedOutFiles = new List<File>();
        /// <summary>
        /// Files checked out ahead of the operation by ReserveFile or CheckoutParentFiles, mapped
        /// to their node. UnreserveFile or ClearReservedFiles releases the entries.
        /// </summary>
        private Dictionary<File, PluginOperationNode> m_reservedFiles = new Dictionary<File, PluginOperationNode>();
        /// <summary>
        /// Parent node to child nodes map that GetRelatedFiles rebuilds and
        /// FilterNonFixableReferences then narrows. Its keys are exposed as RelatedFilesParent.
        /// </summary>
        private Dictionary<PluginOperationNode, List<PluginOperationNode>> m_relatedFiles = new Dictionary<PluginOperationNode, List<PluginOperationNode>>();
        /// <summary>
        /// Parent files of configuration-factory members found by AdjustForFactoryFiles, mapped to
        /// the Reuse node created for each. ValidateCheckoutStatus checks these nodes as well as
        /// the registered files.
        /// </summary>
        private Dictionary<File, PluginOperationNode> m_factoryMoveRelatedFiles = new Dictionary<File, PluginOperationNode>();
        /// <summary>
        /// When true, Initialize and AddFiles refuse a checked-out selection and selected nodes may
        /// be checked out. When false, AddFiles disallows checkout and GetRelatedFiles marks each
        /// root node for partial check-in.
        /// </summary>
        private bool m_checkoutChildren = true;

        /// <summary>
        /// Files queued for removal during analysis. Nothing is removed until RemoveNonFixableFiles
        /// runs, and because this is a set, repeats are ignored.
        /// </summary>
        protected HashSet<File> m_filesToBeRemoved = new HashSet<File>();

        #endregion

        #region *** Abstract Members ***

        /// <summary>
        /// Decides whether the reference from parent to child can be repaired by the operation.
        /// FilterNonFixableReferences drops a registered child when this returns false.
        /// </summary>
        protected abstract bool IsFixableReference(PluginOperationNode parent, PluginOperationNode child);

        /// <summary>
        /// Returns the node tree for a selected file with the file's own node first.
        /// GetRelatedFiles stores the list under that file and records any exception as a
        /// restriction.
        /// </summary>
        protected abstract List<PluginOperationNode> GetDependents(File file);

        #endregion

        #region *** RenameReplaceData ***

        /// <summary>
        /// Stores settings and creates the temp folder only. Nothing is registered or reserved
        /// until Initialize runs.
        /// </summary>
        public RenameReplaceData(List<FileVersion> fvSelectionList, OperationType opType, bool checkoutChildren)
        {
            m_checkoutChildren = checkoutChildren;
            m_fvSelectionList = fvSelectionList;
            // A fresh GUID name keeps two operations from sharing, or deleting, each other's temp
            // folder.
            m_tempDir = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
            OpType = opType;
        }

        public OperationType OpType { get; private set; }

        #endregion

        #region *** Data Access Properties ***

        /// <summary>
        /// Counts registered selected files, including any still queued in m_filesToBeRemoved until
        /// RemoveNonFixableFiles runs.
        /// </summary>
        public int NumFiles { get { return m_relationsHashTable.Count; } }

        public int NumFilesToBeRemoved { get { return m_filesToBeRemoved.Count; } }

        public DirectoryInfo TempDir { get { return m_tempDir; } }

        /// <summary>
        /// Each value is the List&lt;PluginOperationNode&gt; of one registered file.
        /// </summary>
        public ICollection Relations { get { return m_relationsHashTable.Values; } }

        /// <summary>
        /// Each entry has the File as its key and that file's node list as its value.
        /// </summary>
        public IDictionaryEnumerator RelationsEnumerator { get { return m_relationsHashTable.GetEnumerator(); } }

        protected ICollection RelatedFilesParent { get { return m_relatedFiles.Keys; } }

        public bool HasCloakedFiles { get { return m_hasCloakedFiles; } }

        #endregion

        #region *** Initialize/AddFiles/RemoveFile/ClearReservedFiles ***

        /// <summary>
        /// Registers the constructor's selection. It refreshes parent folders for all files in one
        /// request, then, for each distinct master, checks checkout and cloak state, runs
        /// PrecheckReserveFile and reserves the file. It returns every RestrictionReasonPair found.
        /// numRestrictedObjects counts files with at least one reason, so a file with two reasons
        /// adds two pairs but only one to the count.
        /// </summary>
        public virtual ArrayList Initialize(out int numSelectedObjects, out int numRestrictedObjects)
        {
            numSelectedObjects = 0;
            numRestrictedObjects = 0;

            ArrayList restrictionReasonPairList = new ArrayList();
            // Keyed by MasterId, so two versions of the same file collapse into one entry and the
            // one later in the selection wins. numSelectedObjects is this distinct count.
            Dictionary<long, FileVersion> filesFvLookup = new Dictionary<long, FileVersion>();

            //collect all the hash keys into a list for parallel iteration and parent folder hot-set
            List<File> fileList = new List<File>();
            foreach (FileVersion fv in m_fvSelectionList)
            {
                // Ensure we have all the information about files we're applying the operation on
                filesFvLookup[fv.MasterId] = fv;
                // fileList keeps every selected version, duplicates included, so it stays
                // index-aligned with the parent-folder request below.
                fileList.Add(fv.File);
            }
            // Get parent folder for all the files again since we don't know what
            // properties that we got from VDF search request. This will avoid:
            // 1) VDF search request without property filter will time out in
            //    large number of files
            // 2) Using VDF search request with with large number of request
            //    property filters will profoundly slow down the request
            List<List<Folder>> parentFolders = RequestWrapper.GetParentFoldersByFilesRequestWrapper(fileList);
            // Use the newly fetched parent folders to set the required parent
            // folders cached in memory.
            for (int i = 0; i < fileList.Count; ++i)
            {
                // Results are read by position, so parentFolders[i] belongs to fileList[i]. The
                // call caches the folders on the File for the ParentFolders lookups that follow.
                File vdfFile = fileList[i];
                List<Folder> folders = parentFolders[i];
                vdfFile.ParentFolders(ConnectionManager.Instance.Connection, folders.ToArray());
            }

            // Get the related files. Each file is the beginning of a dependency linkage tree. The first object
            // is the source node of the tree (the parent of all the dependents).
            foreach (FileVersion fv in filesFvLookup.Values)
            {
                Folder parentFolder = fv.File.ParentFolders(ConnectionManager.Instance.Connection)[0];

                ArrayList restrictionList = new ArrayList();

                // With children checkout enabled, a selected file that is already checked out is
                // refused outright. The message gives its name, the version's creator and the
                // checkout machine.
                if (m_checkoutChildren && fv.File.CheckedOut)
                {
                    restrictionList.Add(new RestrictionReasonPair(fv.File.Name,
                        string.Format(GetString(StringManager.StringId.FileIsCheckedOut), fv.File.Name, fv.CreateUserName, fv.File.CheckedOutMachine)));
                }
                else if (!IsReserved(fv.File) && fv.File.Cloaked)
                {
                    // A cloaked file is refused unless this object has already reserved it.
                    restrictionList.Add(new RestrictionReasonPair(Resource.cloakedFile, Resource.fileIsInaccessible));
                }
                else
                {
                    bool reserveFile = false;
                    // precheck the selected file for potential resolve issues
                    reserveFile = PrecheckReserveFile(fv, ref restrictionList);
                    // if no issues, then continue with checkout and create the selected
                    // file's PluginOperationNode object
                    if (restrictionList.Count == 0)
                    {
                        PluginOperationNode opNode = new PluginOperationNode(fv, null);
                        // The loop assigns on each pass, so a file in several folders ends with
                        // the last folder's path as OrigVirtualPath.
                        foreach (Folder folder in fv.File.ParentFolders(ConnectionManager.Instance.Connection))
                        {
                            opNode.OrigVirtualPath = VirtualFolder.FromVirtualFolderPath(folder.FullName);
                        }
                        // Selected files here may always be checked out; AddFiles instead follows
                        // m_checkoutChildren.
                        opNode.CheckoutAllowed = true;
                        // Reserves against the first parent folder. A failure becomes an entry in
                        // restrictionList rather than an exception, and a file whose checkout
                        // failed is not registered.
                        ReserveFile(opNode, opNode.FileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0], ref restrictionList, reserveFile);
                    }
                }
                if (restrictionList.Count > 0)
                {
                    restrictionReasonPairList.AddRange(restrictionList);
                    ++numRestrictedObjects;
                }
            }

            numSelectedObjects = filesFvLookup.Count;

            return restrictionReasonPairList;
        }

        /// <summary>
        /// Registers extra files after Initialize and skips files already registered without
        /// reporting them. Unlike Initialize, a checked-out file is accepted if this object
        /// reserved it, and each node gets the temp folder as LocalRootDir. It returns the
        /// restrictions found, with no per-file count.
        /// </summary>
        public ArrayList AddFiles(FileVersion[] fvs)
        {
            ArrayList restrictionReasonPairList = new ArrayList();
            foreach (FileVersion fv in fvs)
            {
                if (!m_relationsHashTable.ContainsKey(fv.File))
                {
                    // A checked-out file already in m_reservedFiles is this object's own checkout,
                    // so it is not refused.
                    if (m_checkoutChildren && !IsReserved(fv.File) && fv.File.CheckedOut)
                    {
                        restrictionReasonPairList.Add(new RestrictionReasonPair(fv.File.Name,
                            string.Format(GetString(StringManager.StringId.FileIsCheckedOut), fv.File.Name, fv.CreateUserName, fv.File.CheckedOutMachine)));
                    }
                    else if (!IsReserved(fv.File) && fv.File.Cloaked)
                    {
                        restrictionReasonPairList.Add(new RestrictionReasonPair(Resource.cloakedFile, Resource.fileIsInaccessible));
                    }
                    else
                    {
                        bool reserveFile = false;
                        ArrayList restrictionList = new ArrayList();
                        reserveFile = PrecheckReserveFile(fv, ref restrictionList);
                        if (restrictionList.Count > 0)
                        {
                            restrictionReasonPairList.AddRange(restrictionList);
                        }
                        else
                        {
                            PluginOperationNode opNode = new PluginOperationNode(fv, null);
                            // Checkout follows m_checkoutChildren here, whereas Initialize always
                            // allows it for its selection.
                            opNode.CheckoutAllowed = m_checkoutChildren;
                            // CheckinFiles later strips this root from project paths in check-in
                            // comments.
                            opNode.LocalRootDir = TempDir.FullName;
                            foreach (Folder folder in fv.File.ParentFolders(ConnectionManager.Instance.Connection))
                            {
                                opNode.OrigVirtualPath = VirtualFolder.FromVirtualFolderPath(folder.FullName);
                            }
                            ReserveFile(opNode, opNode.FileVersion.File.ParentFolders(ConnectionManager.Instance.Connection)[0], ref restrictionList, reserveFile);
                            restrictionReasonPairList.AddRange(restrictionList);
                        }
                    }
                }
            }
            return restrictionReasonPairList;
        }

        /// <summary>
        /// Drops the file from the registered set, undoes its reservation checkout if it has one,
        /// then calls the FileRemoved hook. For a file that is not registered, only the hook has
        /// any effect.
        /// </summary>
        public void RemoveFile(File file)
        {
            m_relationsHashTable.Remove(file);
            UnreserveFile(file);
            FileRemoved(file);
        }

        protected virtual void FileRemoved(File file)
        {
            //overide to perform any operations after a file has been removed
        }

        /// <summary>
        /// Undoes every reservation checkout still held and ignores failures, so one error does not
        /// stop the rest. It then forgets all reservations. Nodes whose File does not report
        /// CheckedOut are skipped. Dispose runs this method.
        /// </summary>
        public void ClearReservedFiles()
        {
            foreach (KeyValuePair<File, PluginOperationNode> kvp in m_reservedFiles)
            {
                PluginOperationNode opNode = kvp.Value;
                if (opNode != null)
                {
                    if (opNode.FileVersion.File.CheckedOut)
                    {
                        try
                        {
                            RequestWrapper.UndoCheckoutRequestWrapper(opNode.FileVersion.File, null);
                        }
                        catch { }
                    }
                }
            }
            m_reservedFiles.Clear();
        }

        #endregion

        #region *** IsReserved/UnreserveFile/ReserveFile ***

        private bool IsReserved(File file)
        {
            return m_reservedFiles.ContainsKey(file);
        }

        /// <summary>
        /// Undoes the reservation checkout and forgets the entry. Unlike ClearReservedFiles, a
        /// failing undo propagates here and leaves the entry in place.
        /// </summary>
        private void UnreserveFile(File file)
        {
            if (m_reservedFiles.ContainsKey(file))
            {
                PluginOperationNode opNode = m_reservedFiles[file];
                if (opNode != null)
                {
                    RequestWrapper.UndoCheckoutRequestWrapper(opNode.FileVersion.File, null);
                    m_reservedFiles.Remove(opNode.FileVersion.File);
                }
            }
        }

        /// <summary>
        /// When reserveFile is true, checks the file out into TempDir and records the reservation;
        /// FileReserved is called either way, and in the base class it registers the file. A
        /// multi-site sync failure becomes the required-file-not-downloaded restriction. Any other
        /// exception becomes a restriction that carries the exception.
        /// </summary>
        private void ReserveFile(PluginOperationNode opNode, Folder folder, ref ArrayList restrictionList, bool reserveFile)
        {
            try
            {
                if (reserveFile)
                {
                    RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                        opNode.FileVersion.File, 
                        folder, 
                        Environment.MachineName, 
                        TempDir.FullName, 
                        Resource.renameComment, 
                        null,
                        VaultUtils.CommandMultiSiteSyncProvider);
                    // Runs only after the server checkout succeeds, so a failed checkout leaves
                    // the node unmarked and unreserved.
                    opNode.CheckoutFileForOperation();
                    m_reservedFiles.Add(opNode.FileVersion.File, opNode);
                }

                FileReserved(opNode.FileVersion.File, folder, reserveFile);
            }
            catch (Connectivity.Explorer.Document.MultiSyncException)
            {
                restrictionList.Add(new RestrictionReasonPair(opNode.FileVersion.File.Name, Resource.requiredFileNotDownloaded));
            }
            catch (Exception e)
            {
                restrictionList.Add(new RestrictionReasonPair(opNode.FileVersion.File.Name, e));
            }
        }

        /// <summary>
        /// Overrides must call the base, because the base is what adds the file with an empty node
        /// list to m_relationsHashTable. Dictionary.Add throws if the file is already a key.
        /// </summary>
        protected virtual void FileReserved(File file, Folder folder, bool isReserved)
        {
            //overide to perform any operations after a file has been reserved
            m_relationsHashTable.Add(file, new List<PluginOperationNode>());
        }

        /// <summary>
        /// The return value tells ReserveFile whether to check the file out. Adding any entry to
        /// restrictionList refuses the file instead. The base always asks for a reservation.
        /// </summary>
        protected virtual bool PrecheckReserveFile(FileVersion fv, ref ArrayList restrictionList)
        {
            // Add any necessary pre-checks prior to file reserve
            return true;
        }
        #endregion

        #region *** GetLinkType ***

        /// <summary>
        /// Finds the link type of the direct dependency from parent to child by comparing each
        /// child dependency's node with ==. Returns an empty string when child is not a direct
        /// child of parent.
        /// </summary>
        protected string GetLinkType(PluginOperationNode parent, PluginOperationNode child)
        {
            foreach (PluginVersionDependency dependency in parent.ChildDependencies)
            {
                if (dependency.OperationNode == child)
                {
                    return dependency.LinkType;
                }
            }
            return string.Empty;
        }

        #endregion

        #region *** CreateDriver ***
        public GridDriver CreateDriver(DevExpress.XtraGrid.GridControl gridControl, string contextName)
        {
            GridDriver gridDriver = new GridDriver(gridControl, contextName);
            SetupGridDriver(gridDriver);
            return gridDriver;
        }

        public TreeListDriver CreateDriver(DevExpress.XtraTreeList.TreeList treeList, string contextName)
        {
            TreeListDriver treeListDriver = new TreeListDriver(treeList, contextName);
            SetupGridDriver(treeListDriver);
            return treeListDriver;
        }

        /// <summary>
        /// Turns off default commands on double-click and explorer object menus, and disables
        /// threading, so the driver runs on the calling thread.
        /// </summary>
        public void SetupGridDriver(BaseDriver baseDriver)
        {
            baseDriver.ExecuteDefaultCommandOnDblClk = false;
            baseDriver.EnableExplorerObjectMenus = false;
            baseDriver.UseThreading = false;
        }
        #endregion

        #region *** UpdateGridData ***
        /// <summary>
        /// Binds the provider as the context, adds one FileExplorerObject per registered selected
        /// file, then applies. Only the keys are shown, not their dependents.
        /// </summary>
        public void UpdateGridData<TProvider>(GridDriver gridDriver, TProvider provider) where TProvider : RenameReplaceBaseProvider
        {
            // Bind the grid to our object.
            gridDriver.SetContext(provider);
            gridDriver.AddObjects(m_relationsHashTable.Keys.Select(t => new FileExplorerObject(t)).ToList());
            gridDriver.Apply();
        }
        #endregion

        #region *** GetFileRelations ***

        /// <summary>
        /// The indexer throws KeyNotFoundException when the file is not registered.
        /// </summary>
        protected List<PluginOperationNode> GetFileRelations(File file)
        {
            return m_relationsHashTable[file];
        }

        #endregion

        #region *** ResetOperationType ***

        /// <summary>
        /// Makes every Reuse node that stands for a selected file inside another selected file's
        /// tree take the operation type of that file's root node. For example, suppose A and B are
        /// both selected, B's list holds a Reuse node for A, and A's root node is Rename; that node
        /// becomes Rename, so both trees agree on A. Files with empty lists are never used as
        /// sources.
        /// </summary>
        public void ResetOperationType()
        {
            foreach (KeyValuePair<File, List<PluginOperationNode>> kvp in m_relationsHashTable)
            {
                File createFile = kvp.Key;
                List<PluginOperationNode> relatedFiles = kvp.Value;
                if (relatedFiles.Count > 0)
                {
                    PluginOperationNode createFileOpNode = relatedFiles[0];
                    foreach (KeyValuePair<File, List<PluginOperationNode>> rfi in m_relationsHashTable)
                    {
                        if (createFile.MasterId != rfi.Key.MasterId)
                        {
                            List<PluginOperationNode> rfi_opNodes = rfi.Value;
                            foreach (PluginOperationNode rfi_opNode in rfi_opNodes)
                            {
                                if (createFile.MasterId == rfi_opNode.FileVersion.MasterId && rfi_opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
                                {
                                    rfi_opNode.OperationType = createFileOpNode.OperationType;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region *** GetRelatedFiles ***

        /// <summary>
        /// Rebuilds all relation data in order. It refills each registered file's list from
        /// GetDependents, aligns operation types, builds the parent-to-child map, adds factory
        /// member parents, drops non-fixable children, and reports factory and member pairs. Each
        /// problem is appended to restrictionReasonPairList and its file is queued in
        /// m_filesToBeRemoved. Returns the filtered map, which is also kept in m_relatedFiles.
        /// </summary>
        public Dictionary<PluginOperationNode, List<PluginOperationNode>> GetRelatedFiles(ref ArrayList restrictionReasonPairList)
        {
            // Retrive all the related files that are related to selection or file in the current Operation object tree.
            // This will return recursive iteration of all the relations in Operation object tree.

            m_hasCloakedFiles = false;

            foreach (KeyValuePair<File, List<PluginOperationNode>> kvp in m_relationsHashTable)
            {
                File vdfFile = kvp.Key;
                List<PluginOperationNode> relatedOpNodes = kvp.Value;

                // Cleared first so that a repeated call replaces earlier results instead of
                // appending to them.
                relatedOpNodes.Clear();
                try
                {
                    List<PluginOperationNode> dependents = GetDependents(vdfFile);
                    relatedOpNodes.AddRange(dependents);
                    // Without children checkout, the root node (the first element) is set to
                    // partial check-in.
                    if (!m_checkoutChildren && dependents.Count > 0)
                    {
                        PluginOperationNode parent = dependents[0];
                        if (parent != null)
                        {
                            parent.IncludeInOperation = (int)PluginOperationNode.CheckInState.CheckInPartial;
                        }
                    }

                    foreach (PluginOperationNode opNode in dependents)
                    {
                        if (opNode.FileVersion.File.Cloaked)
                        {
                            m_hasCloakedFiles = true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The failing file keeps its now-empty list and stays registered until
                    // RemoveNonFixableFiles runs.
                    restrictionReasonPairList.Add(new RestrictionReasonPair(vdfFile.Name, exception));
                    m_filesToBeRemoved.Add(vdfFile);
                }
            }

            // Runs before FilterFactoryAndMemberPairs, which tests operation types that this step
            // may change.
            ResetOperationType();

            m_relatedFiles = CreateParentToChildHashTable();

            // Adds parents of factory member files to the map just built, so it must come after
            // the rebuild and before the filtering steps.
            AdjustForFactoryFiles(restrictionReasonPairList);

            // Filter unpublishable parent dependencies
            List<File> nonFixableFiles = FilterNonFixableReferences();
            // Each file whose parent reference cannot be fixed gets the same generic restriction
            // text.
            foreach (File f in nonFixableFiles)
            {
                restrictionReasonPairList.Add(new RestrictionReasonPair(f.Name, Resource.FileRestrictParentCannotBeFixed));
            }

            // Filter all factory and member pair
            Dictionary<PluginOperationNode, PluginOperationNode> factoryMembers = FilterFactoryAndMemberPairs();
            Dictionary<PluginOperationNode, bool> tmpDictionary = new Dictionary<PluginOperationNode, bool>();
            // Each member gets its own restriction naming its factory, and tmpDictionary makes
            // each factory reported once however many members it has. Example: members M1 and M2
            // of factory F yield three pairs, for M1, M2 and F.
            foreach (PluginOperationNode opNode in factoryMembers.Keys)
            {
                PluginOperationNode opNodeParent = factoryMembers[opNode];
                string restrict1 = string.Format(Resource.renameRestrictionMemberAndFactory, opNode.FileVersion.Name, opNodeParent.FileVersion.Name);
                restrictionReasonPairList.Add(new RestrictionReasonPair(opNode.FileVersion.Name, restrict1));
                if (!tmpDictionary.ContainsKey(opNodeParent))
                {
                    string restrict2 = string.Format(Resource.renameRestrictionFactoryAndMember, opNodeParent.FileVersion.Name);
                    restrictionReasonPairList.Add(new RestrictionReasonPair(opNodeParent.FileVersion.Name, restrict2));
                    tmpDictionary.Add(opNodeParent, true);
                }
            }

            // Queues the non-fixable files here. Factory and member files were already queued
            // inside FilterFactoryAndMemberPairs.
            m_filesToBeRemoved.UnionWith(nonFixableFiles);

            return m_relatedFiles;
        }

        /// <summary>
        /// Applies the removals queued during GetRelatedFiles. Each goes through RemoveFile, so
        /// reservations are undone and FileRemoved runs for every file.
        /// </summary>
        public void RemoveNonFixableFiles()
        {
            // remove files flagged to be removed
            foreach (File fileToBeRemoved in m_filesToBeRemoved)
            {
                RemoveFile(fileToBeRemoved);
            }
        }

        /// <summary>
        /// For each registered configuration factory, looks for the folder named after it beside
        /// it: factory "F.ext" in "$/A" gives "$/A/F". For every file there that is not a
        /// visualization, each of that file's parent versions is added to m_relatedFiles as a Reuse
        /// node with full check-in and checkout allowed, with the member listed under it. Factories
        /// that sit in more than one folder are refused and queued for removal.
        /// </summary>
        private void AdjustForFactoryFiles(ArrayList restrictionReasonPairList)
        {
            m_factoryMoveRelatedFiles = new Dictionary<File, PluginOperationNode>();
            List<File> factoriesCopy = new List<File>(m_relationsHashTable.Keys);
            foreach (File vdfFile in factoriesCopy)
            {
                if (vdfFile.FileVersion.FileClass == FileClassification.ConfigurationFactory)
                {
                    if (vdfFile.ParentFolders(ConnectionManager.Instance.Connection).Length > 1)
                    {
                        restrictionReasonPairList.Add(new RestrictionReasonPair(vdfFile.FileVersion.Name, Resource.renameSharedFactoryError));
                        m_filesToBeRemoved.Add(vdfFile);
                        continue;
                    }
                    Folder parentFolder = vdfFile.ParentFolders(ConnectionManager.Instance.Connection)[0];
                    string factoryName = System.IO.Path.GetFileNameWithoutExtension(vdfFile.FileVersion.Name);
                    Folder partsFolder = null;
                    try
                    {
                        partsFolder = RequestWrapper.GetFolderByPathRequestWrapper(parentFolder.FullName + System.IO.Path.AltDirectorySeparatorChar + factoryName);
                    }
                    catch (VaultServiceErrorException) 
                    {
                        //folder not found
                    }
                    // Without that folder there are no members to handle for this factory, so it
                    // is skipped.
                    if (partsFolder != null)
                    {
                        List<File> partsFiles = RequestWrapper.GetFilesRequestWrapper(partsFolder, FileAttributes.None, false);
                        foreach (File partsFile in partsFiles)
                        {
                            if (partsFile.FileVersion.FileClass != FileClassification.DesignVisualization)
                            {
                                PluginOperationNode opNode = new PluginOperationNode(partsFile.FileVersion, VirtualFolder.FromVirtualFolderPath(partsFolder.FullName));
                                // Member nodes are listed but neither checked out nor operated on;
                                // only their parents take part, as Reuse nodes.
                                opNode.CheckoutAllowed = false;
                                opNode.OperationType = PluginOperationNode.FileOperationType.None;
                                List<FileVersion.Dependency> depList = RequestWrapper.GetParentDependenciesRequestWrapper(partsFile.FileVersion, FileAttributes.None);
                                foreach (FileVersion.Dependency dep in depList)
                                {
                                    // Each parent node is placed at the parent file's first
                                    // folder.
                                    PluginOperationNode moveOpNode = new PluginOperationNode(dep.Parent, VirtualFolder.FromVirtualFolderPath(dep.Parent.File.ParentFolders(ConnectionManager.Instance.Connection)[0].FullName));
                                    moveOpNode.CheckoutAllowed = true;
                                    moveOpNode.IncludeInOperation = (int)PluginOperationNode.CheckInState.CheckInAll;
                                    moveOpNode.OperationType = PluginOperationNode.FileOperationType.Reuse;
                                    List<PluginOperationNode> opNodeList = null;
                                    m_relatedFiles.TryGetValue(moveOpNode, out opNodeList);
                                    if (opNodeList == null)
                                    {
                                        opNodeList = new List<PluginOperationNode>();
                                        m_relatedFiles[moveOpNode] = opNodeList;
                                    }
                                    // Recorded by parent File so ValidateCheckoutStatus can check
                                    // these nodes even though they are not registered selections.
                                    // A parent reached from several members keeps the last node
                                    // created for it.
                                    m_factoryMoveRelatedFiles[dep.Parent.File] = moveOpNode;
                                    // Keeps the same member from being listed twice under one
                                    // parent list.
                                    if (!opNodeList.Contains(opNode))
                                    {
                                        opNodeList.Add(opNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds every node to be renamed whose factory node is also to be renamed. It returns the
        /// member-to-factory pairs and queues both files for removal. It reads m_relatedFiles as
        /// left by AdjustForFactoryFiles and FilterNonFixableReferences.
        /// </summary>
        private Dictionary<PluginOperationNode, PluginOperationNode> FilterFactoryAndMemberPairs()
        {
            // Filter pair operation nodes that are Create Factory and Create Member
            Dictionary<PluginOperationNode, PluginOperationNode> createFactoryMembers = new Dictionary<PluginOperationNode, PluginOperationNode>();

            foreach (KeyValuePair<PluginOperationNode, List<PluginOperationNode>> kvp in m_relatedFiles)
            {
                foreach (PluginOperationNode opNode in kvp.Value)
                {
                    if (opNode.Factory != null && opNode.Factory.OperationType == PluginOperationNode.FileOperationType.Rename && opNode.OperationType == PluginOperationNode.FileOperationType.Rename)
                    {
                        createFactoryMembers.Add(opNode, opNode.Factory);
                        if (!m_filesToBeRemoved.Contains(opNode.FileVersion.File))
                        {
                            m_filesToBeRemoved.Add(opNode.FileVersion.File);
                        }
                        if (!m_filesToBeRemoved.Contains(opNode.Factory.FileVersion.File))
                        {
                            m_filesToBeRemoved.Add(opNode.Factory.FileVersion.File);
                        }
                    }
                }
            }

            return createFactoryMembers;
        }

        /// <summary>
        /// Sorts each child of each parent. A child that is itself a registered selection is
        /// unfixable if it is auto-publishing documentation or if IsFixableReference rejects it;
        /// every other child is kept. A parent keeps its fixable subset and is dropped when every
        /// child is unfixable, and the result replaces m_relatedFiles. Returns each unfixable file
        /// once.
        /// </summary>
        private List<File> FilterNonFixableReferences()
        {
            List<File> filesToRemove = new List<File>();
            Dictionary<PluginOperationNode, List<PluginOperationNode>> fixableFiles = new Dictionary<PluginOperationNode, List<PluginOperationNode>>();
            foreach (KeyValuePair<PluginOperationNode, List<PluginOperationNode>> kvp in m_relatedFiles)
            {
                PluginOperationNode parentOpNode = kvp.Key;
                List<PluginOperationNode> relatedOpNodes = kvp.Value;
                List<PluginOperationNode> fixableChildFiles = new List<PluginOperationNode>();
                foreach (PluginOperationNode childOpNode in relatedOpNodes)
                {
                    //check if the files is referenced by any file that we are not going to handle and it is not already handled in either recipe
                    if (!childOpNode.IsAutoPublishingDocumentation() && m_relationsHashTable.ContainsKey(childOpNode.FileVersion.File) && !IsFixableReference(parentOpNode, childOpNode))
                    {
                        if (!filesToRemove.Contains(childOpNode.FileVersion.File))
                        {
                            filesToRemove.Add(childOpNode.FileVersion.File);
                        }
                    }
                    else if (childOpNode.IsAutoPublishingDocumentation() && m_relationsHashTable.ContainsKey(childOpNode.FileVersion.File))
                    {
                        if (!filesToRemove.Contains(childOpNode.FileVersion.File))
                        {
                            filesToRemove.Add(childOpNode.FileVersion.File);
                        }
                    }
                    else
                    {
                        fixableChildFiles.Add(childOpNode);
                    }
                }
                // Example: a parent with children C1 and C2, where C2 is unfixable, keeps [C1]. If
                // both are unfixable the fixable count is 0 and the parent is dropped. If neither
                // is, the original list is kept as it is.
                if (fixableChildFiles.Count < relatedOpNodes.Count)
                {
                    if (fixableChildFiles.Count > 0)
                    {
                        fixableFiles.Add(parentOpNode, fixableChildFiles);
                    }
                }
                else
                {
                    fixableFiles.Add(parentOpNode, relatedOpNodes);
                }
            }

            // This second pass also catches registered files whose own root node is
            // auto-publishing documentation, even when no parent references them.
            foreach (List<PluginOperationNode> opNodes in m_relationsHashTable.Values)
            {
                if (opNodes != null && opNodes.Count > 0)
                {
                    PluginOperationNode opNode = opNodes[0];
                    if (opNode.IsAutoPublishingDocumentation() && !filesToRemove.Contains(opNode.FileVersion.File))
                    {
                        filesToRemove.Add(opNode.FileVersion.File);
                    }
                }
            }

            m_relatedFiles = fixableFiles;

            return filesToRemove;
        }

        /// <summary>
        /// Builds the parent-to-children map from each registered file's root node, with edges from
        /// three sources. The first is parent dependency nodes that may be checked out and list the
        /// root as a child. The second is the root's factory node, and the third is the root's
        /// children whose copy name is generated from the parent's name. Lists are shared across
        /// files, so a parent reached from several roots gathers all of them.
        /// </summary>
        private Dictionary<PluginOperationNode, List<PluginOperationNode>> CreateParentToChildHashTable()
        {
            // Construct new hashtable using dependents as key values
            Dictionary<PluginOperationNode, List<PluginOperationNode>> hashtable = new Dictionary<PluginOperationNode, List<PluginOperationNode>>();
            foreach (KeyValuePair<File, List<PluginOperationNode>> kvp in m_relationsHashTable)
            {
                List<PluginOperationNode> relationsHashTableEntries = kvp.Value;
                if (relationsHashTableEntries != null && relationsHashTableEntries.Count > 0)
                {
                    PluginOperationNode opNode = relationsHashTableEntries[0];
                    //the value is the list of operation nodes which behave as parents for the dependents

                    List<PluginOperationNode> vpList = opNode.ParentDependencies;
                    if (vpList != null)
                    {
                        foreach (PluginOperationNode parentDependent in vpList)
                        {
                            // Parents whose CheckoutAllowed is false get no entry from this
                            // source.
                            if (parentDependent.CheckoutAllowed)
                            {
                                List<PluginOperationNode> dependentOpNodes = null;
                                if (hashtable.ContainsKey(parentDependent))
                                {
                                    dependentOpNodes = hashtable[parentDependent];
                                }
                                else
                                {
                                    dependentOpNodes = new List<PluginOperationNode>();
                                }

                                if (parentDependent.ChildDependencies != null)
                                {
                                    foreach (PluginVersionDependency childDependent in parentDependent.ChildDependencies)
                                    {
                                        if (opNode == childDependent.OperationNode && !dependentOpNodes.Contains(childDependent.OperationNode))
                                        {
                                            dependentOpNodes.Add(childDependent.OperationNode);
                                        }
                                    }
                                }
                                // An existing list was already changed in place above, so only a
                                // new, non-empty list needs adding; an empty new list is dropped.
                                if (!hashtable.ContainsKey(parentDependent) &&
                                    dependentOpNodes != null && dependentOpNodes.Count > 0)
                                {
                                    hashtable.Add(parentDependent, dependentOpNodes);
                                }
                            }
                        }
                    }

                    // Factory edges are added whenever a root has a factory, and the list is
                    // created when needed.
                    if (opNode.Factory != null)
                    {
                        PluginOperationNode opNodeFactory = opNode.Factory;
                        List<PluginOperationNode> dependentOpNodes = null;
                        if (hashtable.ContainsKey(opNodeFactory))
                        {
                            dependentOpNodes = hashtable[opNodeFactory];
                        }
                        else
                        {
                            dependentOpNodes = new List<PluginOperationNode>();
                            hashtable.Add(opNodeFactory, dependentOpNodes);
                        }
                        dependentOpNodes.Add(opNode);
                    }

                    List<PluginVersionDependency> dependencies = opNode.ChildDependencies;
                    if (dependencies.Count > 0)
                    {
                        List<PluginOperationNode> dependentOpNodes = null;
                        if (hashtable.ContainsKey(opNode))
                        {
                            dependentOpNodes = hashtable[opNode];
                        }
                        foreach (PluginVersionDependency dependency in dependencies)
                        {
                            PluginOperationNode child = dependency.OperationNode;
                            // Only children whose copy name is generated from the parent's name
                            // are linked from the root here.
                            if (child.CopyNameType == PluginOperationNode.GenCopyFileName.UsingParentName)
                            {
                                if (dependentOpNodes == null)
                                {
                                    dependentOpNodes = new List<PluginOperationNode>();
                                    hashtable.Add(opNode, dependentOpNodes);
                                }
                                dependentOpNodes.Add(child);
                            }
                        }
                    }
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Makes all lists share one node per File. The first node met for a file is kept and later
        /// slots are replaced by it; if a replaced duplicate was CheckInNone, the kept node becomes
        /// CheckInNone too. Example: B appears as B1 in A's list with CheckInAll and as B2 in C's
        /// list with CheckInNone. C's slot then holds B1, now set to CheckInNone.
        /// </summary>
        private void RemoveDuplicateOpNodes()
        {
            Dictionary<File, PluginOperationNode> checkedOutFiles = new Dictionary<File, PluginOperationNode>();
            ICollection vpList = m_relationsHashTable.Values;
            IEnumerator vpListEnum = vpList.GetEnumerator();
            while (vpListEnum.MoveNext())
            {
                List<PluginOperationNode> dependents = vpListEnum.Current as List<PluginOperationNode>;
                for (int i = 0; i < dependents.Count; i++)
                {
                    PluginOperationNode dependent = dependents[i];
                    if (!checkedOutFiles.ContainsKey(dependent.FileVersion.File))
                    {
                        checkedOutFiles.Add(dependent.FileVersion.File, dependent);
                    }
                    else
                    {
                        dependents[i] = checkedOutFiles[dependent.FileVersion.File];
                        if (dependent.IncludeInOperation == (int)PluginOperationNode.CheckInState.CheckInNone)
                        {
                            PluginOperationNode dependent2 = checkedOutFiles[dependent.FileVersion.File];
                            if (dependent2 != null)
                            {
                                dependent2.IncludeInOperation = dependent.IncludeInOperation;
                            }
                        }
                    }
                }
            }
            // The kept nodes' children are pointed at the node kept for each child file as well.
            foreach (PluginOperationNode node in checkedOutFiles.Values)
            {
                for (int i = 0; i < node.ChildDependencies.Count; i++)
                {
                    PluginVersionDependency dep = node.ChildDependencies[i];
                    PluginOperationNode kept;
                    // A new dependency is built because the node it points to changes, and every
                    // other field is copied across unchanged.
                    if (checkedOutFiles.TryGetValue(dep.OperationNode.FileVersion.File, out kept) && kept != dep.OperationNode)
                        node.ChildDependencies[i] = new PluginVersionDependency(kept, dep.ManualAdd, dep.LinkType, dep.RefId, dep.PathChanged, dep.ChildPath);
                }
            }
        }

        #endregion

        #region *** DownloadFile ***

        /// <summary>
        /// Does nothing when the node's local file already exists, which is how a file shared by
        /// several nodes is fetched once. Otherwise it drops any reservation for the file. It then
        /// checks out the latest version into LocalPath, once per file, and records the node for
        /// check-in. If checkout is not allowed or was already done, it downloads the latest
        /// version instead and clears the read-only flag.
        /// </summary>
        public void DownloadFile(PluginOperationNode opNode, FileResolutionSettings resolveSettings)
        {
            FileInfo fileInfo = new FileInfo(opNode.LocalPath);
            if (!fileInfo.Exists)
            {
                // Releasing the reservation first frees the file so it can be checked out again,
                // this time to the node's local path instead of TempDir.
                UnreserveFile(opNode.FileVersion.File);
                if (opNode.CheckoutAllowed && !m_checkedOutFiles.Contains(opNode.FileVersion.File))
                {
                    if (!m_checkedOutFiles.Contains(opNode.FileVersion.File))
                    {
                        RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                            opNode.FileVersion.File,
                            RequestWrapper.GetFolderByPathRequestWrapper(opNode.VirtualPath.FolderPathWithoutEndDelimeter()),
                            Environment.MachineName,
                            opNode.LocalPath,
                            Resource.checkoutForRename,
                            opNode.LocalPath,
                            VaultUtils.CommandMultiSiteSyncProvider,
                            resolveSettings);
                        // Recorded so that CheckinFiles and ClearCheckedOutEvps can find this node
                        // later.
                        opNode.CheckedOutByOperation = true;
                        m_checkedOutOpNodes.Add(opNode);
                        m_checkedOutFiles.Add(opNode.FileVersion.File);
                    }
                    else
                    {
                        RequestWrapper.UpdateToLatestFileVersionRequestWrapper(opNode.FileVersion.File, false);
                        RequestWrapper.DownloadFileVersionRequestWrapper(opNode.FileVersion, opNode.LocalPath, VaultUtils.CommandMultiSiteSyncProvider, resolveSettings);
                    }
                }
                else
                {
                    RequestWrapper.UpdateToLatestFileVersionRequestWrapper(opNode.FileVersion.File, false);
                    RequestWrapper.DownloadFileVersionRequestWrapper(opNode.FileVersion, opNode.LocalPath, VaultUtils.CommandMultiSiteSyncProvider, resolveSettings);
                    // The downloaded copy is made writable so that the operation can modify it.
                    FileSystemUtils.SetFileReadOnlyStatus(new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(opNode.LocalPath), false);
                }
            }
        }

        #endregion

        #region *** DeleteTempFiles ***

        /// <summary>
        /// Deletes the whole per-instance temp folder.
        /// </summary>
        public void DeleteTempFiles()
        {
            RequestWrapper.DeleteLocalDirectoryRequestWrapper(m_tempDir);
        }

        #endregion

        #region *** GetFilesToPhysicalPath ***

        /// <summary>
        /// Downloads every node of every registered file and reports progress per file. Returns
        /// true if the user cancelled or a multi-site sync failure stopped a file group. Duplicate
        /// nodes are merged first so that a shared file is handled through one node.
        /// </summary>
        public bool GetFilesToPhysicalPath(ICommonProgressReporter progressReporter)
        {
            bool bCanceled = false;

            // Remove any duplicate relations between parents and children
            RemoveDuplicateOpNodes();

            // track progress
            int totalFileCount = 0;
            int currentFileCount = 0;
            long totalSize = 0;

            // This first pass only totals file counts and sizes for the progress display.
            ICollection vpList = Relations;

            IEnumerator vpListEnum = vpList.GetEnumerator();
            while (vpListEnum.MoveNext())
            {
                List<PluginOperationNode> dependents = vpListEnum.Current as List<PluginOperationNode>;
                foreach (PluginOperationNode dependent in dependents)
                {
                    totalSize += dependent.FileVersion.FileSize;
                }
                // Counts nodes, so a file present in several lists is counted once per list.
                totalFileCount += dependents.Count;
            }

            int progressBarValue = 0;
            string progressDlgBoxTitle = string.Format(Resource.downloadProgressReporterTitle, 0, 1, totalFileCount);
            string progressDlgBoxText = Resource.downloadInProgressPleaseWait;
            string progressDlgBoxTotalSize = string.Format(Resource.progressReporterTotalSizeLabel, Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(totalSize));
            string progressDlgBoxDownloadLabel = string.Empty;

            vpListEnum = vpList.GetEnumerator();
            while (vpListEnum.MoveNext())
            {
                // Cancellation is checked once per file group, not once per file.
                if (progressReporter.CancellationPending)
                {
                    bCanceled = true;
                    break;
                }
                List<PluginOperationNode> dependents = vpListEnum.Current as List<PluginOperationNode>;

                FileResolutionSettings resolveSettings = new FileResolutionSettings();
                // Set the project first since if it needs updating the locations will change
                PluginOperationNode projectNode = null;
                foreach (PluginOperationNode dependent in dependents)
                {
                    // The first .ipj in the group is downloaded at once and set as the project
                    // path. Every node's local path is also added to the path map used by the
                    // downloads below.
                    if (resolveSettings.InventorProjectFilePath == null && Path.HasExtension(dependent.FileVersion.Name, ".ipj"))
                    {
                        resolveSettings.InventorProjectFilePath = dependent.LocalPath;
                        DownloadFile(dependent, resolveSettings);
                        projectNode = dependent;
                    }
                    resolveSettings.PathMap.Add(new Connectivity.Services.Document.EntityInstance(dependent.FileVersion), dependent.LocalPath);
                }
                resolveSettings.IgnoreResolve = true;

                foreach (PluginOperationNode dependent in dependents)
                {
                    string dlMsg = string.Format(Resource.downloadDestinationLabel, System.IO.Path.GetFileName(dependent.LocalPath));
                    dlMsg = RequestWrapper.FormatUserReadablePath(dlMsg, System.IO.Path.DirectorySeparatorChar);
                    progressDlgBoxDownloadLabel = dlMsg;
                    try
                    {
                        // The project file was already downloaded in the loop above.
                        if (dependent != projectNode)
                        {
                            DownloadFile(dependent, resolveSettings);
                        }
                    }
                    catch (Connectivity.Explorer.Document.MultiSyncException)
                    {
                        // A sync failure ends this group's loop and marks the result as cancelled.
                        // Later groups are still visited unless cancellation is pending.
                        bCanceled = true;
                        break;
                    }
                    // The percentage counts the files finished before this one. With 4 files the
                    // reports are 0, 25, 50 and 75, titled files 1 to 4 of 4. With no files this
                    // loop never runs, so there is no division by zero.
                    int tempVal = (currentFileCount * 100) / totalFileCount;
                    progressBarValue = (tempVal);
                    if (currentFileCount < totalFileCount)
                    {
                        int tempFileCount = currentFileCount + 1;
                        progressDlgBoxTitle = string.Format(Resource.downloadProgressReporterTitle, progressBarValue, tempFileCount, totalFileCount);
                    }
                    currentFileCount++;
                    progressReporter.ReportProgress(progressBarValue, progressDlgBoxTitle, progressDlgBoxDownloadLabel, progressDlgBoxTotalSize, progressDlgBoxText);
                }
            }

            return bCanceled;
        }

        #endregion

        #region *** ClearCheckedOutEvps ***

        /// <summary>
        /// Undoes every checkout made by DownloadFile, ignoring individual failures, then forgets
        /// those nodes.
        /// </summary>
        public void ClearCheckedOutEvps()
        {
            foreach (PluginOperationNode opNode in m_checkedOutOpNodes)
            {
                try
                {
                    RequestWrapper.UndoCheckoutRequestWrapper(opNode.FileVersion.File, null);
                }
                catch { }
            }
            m_checkedOutOpNodes.Clear();
        }

        #endregion

        #region *** CheckoutParentFiles ***

        /// <summary>
        /// Reserves each node that may be checked out, is set to full check-in, is not already
        /// checked out and is not yet reserved. The m_reservedFiles check keeps a file that appears
        /// in several lists from being checked out twice. A failure in CheckoutFileForOperation
        /// propagates to the caller.
        /// </summary>
        public ArrayList CheckoutParentFiles()
        {
            ArrayList restrictionReasonPairList = new ArrayList();
            foreach (KeyValuePair<File, List<PluginOperationNode>> kvp in m_relationsHashTable)
            {
                List<PluginOperationNode> opNodes = kvp.Value;
                foreach (PluginOperationNode opNode in opNodes)
                {
                    if (opNode.CheckoutAllowed && !opNode.FileVersion.File.CheckedOut && opNode.IncludeInOperation == (int)PluginOperationNode.CheckInState.CheckInAll && !m_reservedFiles.ContainsKey(opNode.FileVersion.File))
                    {
                        opNode.CheckoutFileForOperation();
                        m_reservedFiles.Add(opNode.FileVersion.File, opNode);
                    }
                }
            }
            return restrictionReasonPairList;
        }

        #endregion

        #region *** PerformCheckin ***

        /// <summary>
        /// Checks in every node checked out by DownloadFile with the operation's comment. Nodes
        /// whose local path is in mapProjectNodeUsed get the mapped project file appended. Example
        /// on Windows: with LocalRootDir C:\T and mapped name C:\T\P\a.ipj, the comment ends in "
        /// ($/P/a.ipj)". BreakLinkCmdsCache decides whether commands are suppressed, and the
        /// check-in runs in reverse dependency order.
        /// </summary>
        public void CheckinFiles(ICommonProgressReporter progressReporter, Dictionary<string, string> mapProjectNodeUsed)	// check-in all the changes that you made to the Vault
        {
            CheckInUtil checkinUtil = new CheckInUtil();

            bool supressCommand = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Rename);

            Dictionary<PluginOperationNode, string> commentLookup = new Dictionary<PluginOperationNode, string>();
            foreach (PluginOperationNode opNode in m_checkedOutOpNodes)
            {
                commentLookup[opNode] = GetString(StringManager.StringId.Comment);
                if (mapProjectNodeUsed.ContainsKey(opNode.LocalPath))
                {
                    string fileName = mapProjectNodeUsed[opNode.LocalPath];
                    if (!StringUtils.IsNullOrEmpty(fileName) && !StringUtils.IsNullOrEmpty(opNode.LocalRootDir) && fileName.StartsWith(opNode.LocalRootDir))
                    {
                        fileName = fileName.Replace(opNode.LocalRootDir, "$");
                        fileName = fileName.Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                    }
                    commentLookup[opNode] += " (" + fileName + ")";
                }
            }

            checkinUtil.ExecuteCheckinUsingOperationNodes(
                m_checkedOutOpNodes,
                progressReporter,
                commentLookup,
                true, // reverse dependent hierarchy
                supressCommand);

        }
        #endregion

        #region *** ValidateCheckoutStatus ***

        /// <summary>
        /// Adds a restriction for each factory parent node and each registered node that
        /// ValidateCheckoutStatus(opNode) rejects, saying whether it is checked out, cloaked or
        /// locked. Restrictions for registered nodes are reported under the selected file's name,
        /// not the dependent's. The per-node calls can also undo reservations or enable checkout as
        /// side effects.
        /// </summary>
        public ArrayList ValidateCheckoutStatus()
        {
            ArrayList restrictionReasonPairList = new ArrayList();

            string lockReason = string.Empty;
            bool isReplaceOp = this is ReplaceData;

            foreach (PluginOperationNode factoryOpNode in m_factoryMoveRelatedFiles.Values)
            {
                if (!ValidateCheckoutStatus(factoryOpNode))
                {
                    string message = string.Empty;
                    if (factoryOpNode.FileVersion.File.CheckedOut)
                    {
                        message = string.Format(Resource.renameRelatedFilesAreCheckedOut, factoryOpNode.FileVersion.File.Name, factoryOpNode.FileVersion.CreateUserName, factoryOpNode.FileVersion.File.CheckedOutMachine);
                    }
                    else if (factoryOpNode.FileVersion.File.Cloaked)
                    {
                        message = Resource.permissionsCloakedObjectsShort;
                    }
                    else if (factoryOpNode.FileVersion.File.Locked)
                    {
                        message = string.Format(Resource.renameRelatedFilesAreLocked, factoryOpNode.FileVersion.File.Name);
                    }
                    restrictionReasonPairList.Add(new RestrictionReasonPair(factoryOpNode.FileVersion.File.Name, message));
                }
            }

            //add an error message for cloaked and checked-out files
            foreach (KeyValuePair<File, List<PluginOperationNode>> kvp in m_relationsHashTable)
            {
                List<PluginOperationNode> dependents = kvp.Value;
                foreach (PluginOperationNode dependent in dependents)
                {
                    File parentFile = kvp.Key;
                    if (!ValidateCheckoutStatus(dependent))
                    {
                        string message = string.Empty;
                        if (dependent.FileVersion.File.CheckedOut)
                        {
                            // The latest version is fetched to supply the user and machine named
                            // in the message.
                            FileVersion fv = RequestWrapper.GetLatestFileVersionRequestWrapper(dependent.FileVersion.File, false);
                            message = string.Format(Resource.renameRelatedFilesAreCheckedOut, fv.File.Name, fv.CreateUserName, fv.File.CheckedOutMachine);
                        }
                        else if (dependent.FileVersion.File.Cloaked)
                        {
                            message = Resource.permissionsCloakedObjectsShort;
                        }
                        else if (dependent.FileVersion.File.Locked)
                        {
                            message = string.Format(Resource.renameRelatedFilesAreLocked, dependent.FileVersion.File.Name);
                        }
                        restrictionReasonPairList.Add(new RestrictionReasonPair(parentFile.FileVersion.File.Name, message));

                    }
                }
            }

            return restrictionReasonPairList;
        }

        /// <summary>
        /// Returns false only when the node may be checked out, is set to full check-in, is not
        /// reserved by this object, and its file is checked out, cloaked or locked. For
        /// ReplaceData, a fully included node that was not allowed checkout is switched to allowed
        /// and still passes.
        /// </summary>
        public bool ValidateCheckoutStatus(PluginOperationNode opNode)
        {
            bool noCheckoutRestriction = true;
            if (opNode.CheckoutAllowed)
            {
                if (opNode.IncludeInOperation == (int)PluginOperationNode.CheckInState.CheckInNone)
                {
                    // Sync with opNode.IncludeInOperation on:
                    // "Checkout All Related PDM Objects" setting. This
                    // option controls the opNode.IncludeInOperation in
                    // and out of Initialize() method so no especial
                    // handling is needed in ReplaceData.
                    if (IsReserved(opNode.FileVersion.File))
                    {
                        UnreserveFile(opNode.FileVersion.File);
                    }
                }
                else if (opNode.IncludeInOperation == (int)PluginOperationNode.CheckInState.CheckInAll && !IsReserved(opNode.FileVersion.File))
                {
                    if (opNode.FileVersion.File.CheckedOut || opNode.FileVersion.File.Cloaked || opNode.FileVersion.File.Locked)
                    {
                        noCheckoutRestriction = false;
                    }
                }
            }
            else if (this is ReplaceData && opNode.IncludeInOperation == (int)PluginOperationNode.CheckInState.CheckInAll)
            {
                opNode.CheckoutAllowed = true;
            }
            return noCheckoutRestriction;
        }

        #endregion

        #region *** GetString ***
        /// <summary>
        /// Resolves the text through this instance's OpType.
        /// </summary>
        public string GetString(StringManager.StringId stringId)
        {
            return StringManager.GetString(OpType, stringId);
        }
        #endregion

        #region *** IDisposable ***
        /// <summary>
        /// Explicit implementation, so disposal goes through IDisposable. It releases reservation
        /// checkouts only; DownloadFile checkouts are handled by CheckinFiles or
        /// ClearCheckedOutEvps, and the temp folder by DeleteTempFiles.
        /// </summary>
        void IDisposable.Dispose()
        {
            ClearReservedFiles();
        }
        #endregion
    }
}
