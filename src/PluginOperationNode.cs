/*
 * Models one file in a copy, check-in or similar operation over a dependency tree. Each node holds
 * the version it started from and the one it ends up with, its vault folder and local paths, the
 * operation chosen for it and a bit mask of the operations it may take. Parent and child links
 * share one dictionary keyed by file, so a file joins a node's relations only once. Setting the
 * operation or the new name passes names and the operation down to children named after this node,
 * then raises NodeChanged. The checkout helpers record which checkouts the operation made itself,
 * and the undo helpers walk up through parents releasing only those.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using IO = System.IO;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Explorer.Document
{
    public class PluginOperationNode
    {
        public PluginOperationNode Factory
        {
            get { return this.m_factory; }
            set { this.m_factory = value; }
        }

        /// <summary>
        /// Values are meant as bit flags in AvailableOperations; Copy to Rename each have their
        /// own bit, so they can be told apart by masking alone.
        /// </summary>
        public enum FileOperationType
        {
            None = 0, 
            Copy =  1,
            Reuse = 2,
            Ignore = 4,
            Replace = 8, 
            Move = 0x00000010, 
            Rename = 0x00000020,
            /// <summary>
            /// Update and the names after it keep counting on from Rename (Update is 33, Checkin
            /// 34, Add 37), so unlike the values above they are not single bits.
            /// </summary>
            Update, Checkin,
            Check_Only, Delete, Add,
            // Other names for the values above: a node left as it is, and the names the copy
            // dialog, its tree and the operation lists use.
            NoChange = None,
            CopyDesign = Copy,
            Exclude = Ignore,
            PLUGIN = Copy,
            REUSE = Reuse,
            Reuse_File = Reuse,
            REPLACE = Replace,
            RELOCATE = Move
        }

        /// <summary>
        /// Sets how a copy's new name is formed; a node starts with UsingOrigName. Children marked
        /// UsingParentName are renamed from this node by SetDWFStatus, and
        /// HaveDerivedParentToBeCopied also counts ParentFileName as following a parent. Custom to
        /// SimilarFileName count on from 4.
        /// </summary>
        public enum GenCopyFileName
        {
            UsingOrigName = 1,
            UsingFolderName = 2,
            UsingParentName = 3,
            Custom, NameMatch, ParentFileName, SimilarFileName,
            OriginalFileName = UsingOrigName
        }

        /// <summary>
        /// Values of IncludeInOperation: 0 leaves the file out of the check-in, 1 checks it in
        /// fully and 2 only partially (its children are not checked out).
        /// </summary>
        public enum CheckInState
        {
            CheckInNone = 0,
            CheckInAll = 1,
            CheckInPartial = 2
        }

        /// <summary>
        /// Values of IncludeInOperation: 0 leaves the file out, 1 takes it in.
        /// </summary>
        public enum IncludeState
        {
            INCLUDE_EXCLUDED = 0,
            INCLUDE_INCLUDED = 1
        }

        /// <summary>
        /// Marks kept per node for its new name and new folder: 0 is valid, 1 holds characters
        /// a Windows file or folder name may not contain.
        /// </summary>
        public static class FolderValidationResult
        {
            public const int OK = 0;
            public const int FOLDER_CONTAIN_INVALID_WINDOWS_FILENAME_CHAR = 1;
        }

        /// <summary>
        /// Current and original version start out the same, and so do current and original virtual
        /// path when a folder is given; a null folder leaves both paths null. Checkout is allowed
        /// only when this version is at least the file's latest checked-in version: version 5 of a
        /// file whose latest is 5 allows it, version 3 does not.
        /// </summary>
        public PluginOperationNode(FileVersion fileVersion, VirtualFolder virtualPath)
        {
            m_fileVersion = fileVersion;
            if (virtualPath != null)
            {
                m_virtualPath = virtualPath;
                m_origVirtualPath = virtualPath;
            }
            m_originalFileVersion = fileVersion;
            m_isCheckoutAllowed = (m_originalFileVersion.VersionNumber >=
                                   m_originalFileVersion.File.MaxCheckedInVersionNumber);
        }

        /// <summary>
        /// Gets or sets the copy name type.
        /// </summary>
        /// <value>The copy name type.</value>
        public GenCopyFileName CopyNameType
        {
            set { m_copyNameType = value; }
            get { return m_copyNameType; }
        }

        /// <summary>
        /// Holds a CheckInState or IncludeState value as an int. It starts at 1, meaning included
        /// or checked in fully.
        /// </summary>
        public int IncludeInOperation
        {
            set { m_includeInOperation = value; }
            get { return m_includeInOperation; }
        }

        public bool CheckoutAllowed
        {
            set
            {
                // A true value holds only when the original version is still the latest checked-in
                // one, which is the constructor's rule; false is always kept.
                m_isCheckoutAllowed = value;

                if (m_isCheckoutAllowed)
                    if (m_originalFileVersion.VersionNumber < m_originalFileVersion.File.MaxCheckedInVersionNumber)
                        m_isCheckoutAllowed = false;
            }
            get { return m_isCheckoutAllowed; }
        }

        public FileVersion OriginalFileVersion { get { return m_originalFileVersion; } }
        public PluginOperationNode ProjectFile
        {
            set { m_projectFile = value; }
            get { return m_projectFile; }
        }
        public FileVersion FileVersion
        {
            set { m_fileVersion = value; }
            get { return m_fileVersion; }
        }

        public FileVersion NewFileInVault
        {
            get { return m_newFileVersion; }
            set { m_newFileVersion = value; }
        }

        public string LocalRootDir
        {
            set
            {
                // Also rebuilds both paths from the virtual folder: NewFilePath becomes the
                // folder's local path under the new root, and LocalPath becomes that path plus the
                // version's name, so the two stay in step. With no virtual folder only the root
                // changes.
                m_localRootDir = value;
                if (m_virtualPath != null)
                {
                    string pathname = m_virtualPath.FormLocalPath(m_localRootDir);
                    m_newPathName = pathname;
                    pathname += m_fileVersion.Name;
                    m_localPath = pathname;
                }
            }
            get
            {
                return m_localRootDir;
            }
        }

        /// <summary>
        /// Rebuilds the paths the way the LocalRootDir setter does, but forms the folder's local
        /// path relative to a shared vault root. It needs a virtual folder.
        /// </summary>
        public void SetLocalRootDir(String virtualPathCommonRoot, String localRootDir)
        {
            m_localRootDir = localRootDir;
            string pathname = m_virtualPath.FormLocalPath(virtualPathCommonRoot, m_localRootDir);
            m_newPathName = pathname;
            pathname += m_fileVersion.Name;
            m_localPath = pathname;
        }

        /// <summary>
        /// Bit mask of FileOperationType values, edited by SetOperationSupported and tested by
        /// IsOperationSupported.
        /// </summary>
        public uint AvailableOperations
        {
            set { m_availableOps = value; }
            get { return m_availableOps; }
        }

        public bool UpdatePartNumber
        {
            set { m_updatePartNumber = value; }
            get { return m_updatePartNumber; }

        }
        public string CheckInComment
        {
            set { m_checkInComment = value; }
            get { return m_checkInComment; }
        }

        /// <summary>
        /// Tells whether this node is a visualization file published from one of its parents. Its
        /// class must be DesignVisualization, its name must have a visualization extension, and it
        /// must be named as a parent plus its own extension. For a parent Part1.ipt and this file
        /// Part1.ipt.dwf, the parent's lowercased name plus .dwf is part1.ipt.dwf, which matches
        /// ignoring case.
        /// </summary>
        public bool IsAutoPublishingDocumentation()
        {
            if (m_fileVersion.FileClass != FileClassification.DesignVisualization)
                return false;

            System.String nameOfDWF = FileVersion.Name;
            if (!Connectivity.Common.Utilities.CheckForVisualizationFileExtension(nameOfDWF))
                return false;

            List<PluginOperationNode> parents = ParentDependencies;
            if (parents.Count > 0)
            {
                foreach (PluginOperationNode parent in parents)
                {
                    string nameOfParent = parent.FileVersion.Name.ToLower() + IO.Path.GetExtension(nameOfDWF);
                    if (System.String.Compare(nameOfDWF, nameOfParent, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Matches dependency records by node reference, not by file.
        /// </summary>
        public bool HasChild(PluginOperationNode childNode)
        {
            bool found = false;
            foreach (PluginVersionDependency dep in this.ChildDependencies)
            {
                if (dep.OperationNode == childNode)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
        /// <summary>
        /// Passes this node's state to children whose copy name follows it. For Copy or Reuse, each
        /// such child is renamed by replacing this file's original base name with its new base name
        /// inside the child's original name. Visualization children also take this node's
        /// operation. Those setters run SetDWFStatus on the child as well, so the change spreads
        /// down the tree.
        /// </summary>
        void SetDWFStatus()
        {
            List<PluginOperationNode> files = FindChildrenWithSameName();
            if (files != null)
            {
                // Give the DWF children the same operation as this file.
                foreach (PluginOperationNode file in files)
                {

                    // Rename the child file nodes
                    if (m_opType == FileOperationType.Copy || m_opType == FileOperationType.Reuse)
                    {
                        // Skipped when LocalPath is empty, because OriginalFileName is then empty.
                        if (this.OriginalFileName != System.String.Empty)
                        {
                            string origName = IO.Path.GetFileNameWithoutExtension(this.OriginalFileName);
                            string newName = IO.Path.GetFileNameWithoutExtension(this.NewFileName);
                            file.NewFileName = Connectivity.Common.FileSystemRequest.ReplaceString(file.OriginalFileName, origName, newName, file.FileVersion.FileClass == FileClassification.DesignVisualization);
                        }
                    }

                    if (file.FileVersion.FileClass == FileClassification.DesignVisualization)
                    {
                        file.OperationType = m_opType;
                    }
                }
            }
        }
        /// <summary>
        /// Finds the visualization child named as this file plus that child's own extension, such
        /// as Bolt.ipt.dwf for Bolt.ipt, ignoring case. Returns null when none matches.
        /// SetVirtualPath uses it to move that child along with this node.
        /// </summary>
        public PluginOperationNode FindAssociatedDWFFile()
        {
            foreach (PluginVersionDependency currentChild in this.m_childList)
            {
                if (currentChild.OperationNode.FileVersion.FileClass == FileClassification.DesignVisualization)
                {
                    string dwfExt = IO.Path.GetExtension(currentChild.OperationNode.OriginalFileName);
                    if (String.Compare(currentChild.OperationNode.OriginalFileName, this.OriginalFileName + dwfExt,
                        true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        return currentChild.OperationNode;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Collects the children whose copy name type is UsingParentName. The list is empty, never
        /// null, when there are none.
        /// </summary>
        List<PluginOperationNode> FindChildrenWithSameName()
        {
            List<PluginOperationNode> parents = new List<PluginOperationNode>();
            foreach (PluginVersionDependency currentChild in this.m_childList)
            {
                if (currentChild.OperationNode.CopyNameType == GenCopyFileName.UsingParentName)
                {
                    parents.Add(currentChild.OperationNode);
                }
            }
            return parents;
        }
        /// <summary>
        /// Sets or clears the operation's bit in the available-operations mask.
        /// </summary>
        public void SetOperationSupported(FileOperationType opType, bool isSupported)
        {
            // For example, a mask of 3 (Copy and Reuse) with Reuse cleared becomes 3 & ~2 = 1, and
            // setting Move on 3 gives 3 | 16 = 19.
            if (isSupported)
                m_availableOps =  m_availableOps | (UInt32)opType;
            else
                m_availableOps = m_availableOps & ~(UInt32)opType;
        }

        /// <summary>
        /// Whether the node may take the operation: it must be among the available operations and,
        /// when checkRestrictions is set, the handler must report no restriction for it.
        /// </summary>
        public bool IsOperationSupported(FileOperationType opType, bool checkRestrictions, ICopyExtensionHandler handler)
        {
            // Every bit of the operation must be set. None, being 0, always passes this test.
            if ((m_availableOps & (UInt32)opType) != (UInt32)opType)
                return false;
            if (checkRestrictions && handler != null)
                return string.IsNullOrEmpty(handler.GetOperationStateRestriction(opType, this));
            return true;
        }

        /// <summary>
        /// True when the node's copy name follows a parent (it is derived from that parent) and
        /// that parent is being copied; such a node has to be copied along with it.
        /// </summary>
        public bool HaveDerivedParentToBeCopied
        {
            get
            {
                if (m_copyNameType != GenCopyFileName.UsingParentName && m_copyNameType != GenCopyFileName.ParentFileName)
                    return false;
                foreach (PluginOperationNode parent in m_parentList)
                {
                    if (parent.OperationType == FileOperationType.Copy)
                        return true;
                }
                return false;
            }
        }

        public bool OperationProcessed
        {
            set { m_opProcessed = value; }
            get { return m_opProcessed; }
        }

        public FileOperationType OperationType
        {
            set
            {
                // Order matters: the value is stored before SetDWFStatus reads it for the
                // children, and listeners are told last, once the children are updated.
                m_opType = value;
                SetDWFStatus();
                ExplorerModelEventManager.NodeChanged(this);
            }
            get { return m_opType; }
        }

        public bool Processed
        {
            set { m_processed = value; }
            get { return m_processed; }
        }

        public bool RetrievedChildDeps
        {
            set { m_retrievedChildren = value; }
            get { return m_retrievedChildren; }
        }

        public string NewFileName
        {
            set
            {
                // Trimmed before it is stored, so surrounding spaces are dropped; a null value
                // throws here. Children named after this node are renamed from the new name at
                // once.
                m_newFileName = value.Trim();
                SetDWFStatus();
                ExplorerModelEventManager.NodeChanged(this);
            }
            get { return m_newFileName; }
        }

        public string FullyQualifiedNewFile
        {
            get
            {
                // An empty new path or new name falls back to LocalPath's folder or file name.
                // With NewFilePath empty, LocalPath C:\W\A\x.ipt and NewFileName y.ipt, the folder
                // is C:\W\A with no trailing separator, so one is added and C:\W\A\y.ipt is
                // returned.
                string filePath = (NewFilePath == string.Empty) ?
                    IO.Path.GetDirectoryName(LocalPath) : NewFilePath;
                string fileName = (NewFileName == string.Empty) ?
                    IO.Path.GetFileName(LocalPath) : NewFileName;

                return (filePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ?
                    filePath + fileName :
                    filePath + System.IO.Path.DirectorySeparatorChar + fileName);
            }
        }

        public string NewFilePath
        {
            set { m_newPathName = value; }
            get { return m_newPathName; }
        }

        public string NewVirtualPath
        {
            set { m_newVirtualPathName = value; }
            get { return m_newVirtualPathName; }
        }

        public string Revision
        {
            // Taken from the original version, not from a version the operation may set later.
            get { return m_originalFileVersion.RevisionInfo.RevisionLabel; }
        }

        public string OriginalFileName
        {
            set
            {
                // Takes the text after LocalPath's last separator as the current name and replaces
                // that text in the path with the trimmed value. It needs a non-empty LocalPath.
                string newFileName = value.Trim();
                string path = m_localPath;
                path = path.Replace(path.Substring(path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1), newFileName);
                m_localPath = path;
            }

            get
            {
                // Returns LocalPath's last segment, or the whole path when it has no separator;
                // returns empty when LocalPath is unset.
                if (!string.IsNullOrEmpty(m_localPath))
                {
                    return m_localPath.Substring(m_localPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                }
                return string.Empty;
            }

        }

        public string LocalPath
        {
            get { return m_localPath; }
            set { m_localPath = value; }
        }

        /// <summary>
        /// Sets the local root to the working folder and the local path to the working folder
        /// that holds the node's vault folder, as a download to the working folder places it.
        /// </summary>
        public void SetLocalRootDirToWorkingFolder(Connection connection)
        {
            m_localRootDir = VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(connection, "$");
            // With no virtual folder the vault root "$" is used.
            string folderPath = (m_virtualPath != null) ? m_virtualPath.FolderPathWithoutEndDelimeter() : "$";
            string pathname = VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(connection, folderPath);
            // A trailing separator is ensured so the file name can be appended directly.
            if (!pathname.EndsWith(IO.Path.DirectorySeparatorChar.ToString()))
                pathname += IO.Path.DirectorySeparatorChar;
            m_newPathName = pathname;
            m_localPath = pathname + m_fileVersion.Name;
        }

        /// <summary>
        /// The unique id of the component the file is opened for, handed on with the open request.
        /// </summary>
        public string ComponentUniqueId
        {
            get { return m_componentUniqueId; }
            set { m_componentUniqueId = value; }
        }

        /// <summary>
        /// True when the references this file holds to its children must be rewritten, e.g.
        /// because a child moves.
        /// </summary>
        public bool UpdateChildReferences
        {
            get { return m_updateChildReferences; }
            set { m_updateChildReferences = value; }
        }

        /// <summary>
        /// The vault path of the file: its virtual folder, "/" and the file version's name (the
        /// name alone when the node has no virtual folder).
        /// </summary>
        public string VirtualPathPlusFileVersionName
        {
            get
            {
                if (m_virtualPath == null)
                    return m_fileVersion.Name;
                return m_virtualPath.FolderPathWithoutEndDelimeter() + "/" + m_fileVersion.Name;
            }
        }

        /// <summary>
        /// Every vault folder the file is in (a shared file is in several), the node's own
        /// virtual path first. Read from the server the first time it is asked for.
        /// </summary>
        public List<VirtualFolder> VirtualPaths
        {
            get
            {
                // Built once and cached; later reads return the same list without asking the
                // server again.
                if (m_virtualPaths == null)
                {
                    m_virtualPaths = new List<VirtualFolder>();
                    if (m_virtualPath != null)
                        m_virtualPaths.Add(m_virtualPath);
                    var folders = RequestWrapper.GetParentFolders(m_fileVersion.File);
                    if (folders != null)
                    {
                        foreach (var folder in folders)
                        {
                            VirtualFolder path = VirtualFolder.FromVirtualFolderPath(folder.FullName);
                            // Skips folders already listed, as Contains judges them, so the node's
                            // own path is not added twice.
                            if (!m_virtualPaths.Contains(path))
                                m_virtualPaths.Add(path);
                        }
                    }
                }
                return m_virtualPaths;
            }
        }

        /// <summary>
        /// Of the file's virtual paths, makes the first one at or below the given vault folder the
        /// node's virtual path and original virtual path; nothing changes when none is.
        /// </summary>
        public void SetPrimaryVirtualPath(string folderPath)
        {
            // A path qualifies when its folder path begins with the given folder's path, ignoring
            // case. Reading VirtualPaths here builds the cached list, so m_virtualPaths is not
            // null below.
            string root = VirtualFolder.FromVirtualFolderPath(folderPath).FolderPath;
            VirtualFolder primary = VirtualPaths.Find(path =>
                path.FolderPath.StartsWith(root, StringComparison.OrdinalIgnoreCase));
            if (primary == null)
                return;

            m_virtualPaths.Remove(primary);
            m_virtualPaths.Insert(0, primary);
            m_virtualPath = primary;
            m_origVirtualPath = primary;
        }

        public List<PluginVersionDependency> ChildDependencies
        {
            get { return m_childList; }
        }

        public List<PluginOperationNode> ParentDependencies
        {
            get { return m_parentList; }
        }

        public VirtualFolder VirtualPath
        {
            set { m_virtualPath = value; }
            get { return m_virtualPath; }
        }

        public VirtualFolder OrigVirtualPath
        {
            set { m_origVirtualPath = value; }
            get { return m_origVirtualPath; }
        }

        /// <summary>
        /// Moves the node to another vault folder and keeps its local root. The part of NewFilePath
        /// that the current folder supplies is removed, and the rest is formed under the new
        /// folder. If the current folder's local part is Designs\A\ and NewFilePath is
        /// C:\W\Designs\A\, the kept root C:\W\ goes to the new folder's FormLocalPath. Needs a
        /// current VirtualPath; OrigVirtualPath and LocalPath stay unchanged.
        /// </summary>
        public void SetVirtualPath(VirtualFolder virtualPath, bool sendEvent)
        {
            string partOfPathNotInVirtualFolderPath = VirtualPath.FormLocalPath(string.Empty);
            if (partOfPathNotInVirtualFolderPath != string.Empty)
            {
                partOfPathNotInVirtualFolderPath = NewFilePath.Replace(partOfPathNotInVirtualFolderPath, string.Empty);
            }
            else
            {
                // When the current folder supplies nothing, the whole NewFilePath is kept as the
                // root.
                partOfPathNotInVirtualFolderPath = NewFilePath;
            }

            m_virtualPath = virtualPath;
            m_newPathName = virtualPath.FormLocalPath(partOfPathNotInVirtualFolderPath);

            PluginOperationNode associatedDwf = FindAssociatedDWFFile();
            if (associatedDwf != null)
            {
                // Keep the associated DWF file in the same directory
                // as this file node
                associatedDwf.SetVirtualPath(virtualPath, false);
            }

            if (sendEvent)
                ExplorerModelEventManager.NodeChanged(this);
        }

        public void AddChild(PluginOperationNode child, bool manualAdd, string linkType, string refId, bool pathChanged, string childPath)
        {
            // A file that is already a parent or a child of this node is ignored, because both
            // lists share m_allDependencies keyed by file.
            if (!m_allDependencies.ContainsKey(child.FileVersion.File))
            {
                m_allDependencies[child.FileVersion.File] = child;
                m_childList.Add(new PluginVersionDependency(child, manualAdd, linkType, refId, pathChanged, childPath));
            }
        }

        public void RemoveChildNode(PluginOperationNode nodeToRemove)
        {
            // Removes only the first record for that node and frees its file in the shared
            // dictionary, so it can be added again.
            for (int i = 0; i < m_childList.Count; ++i)
            {
                PluginVersionDependency node = m_childList[i];
                if (node.OperationNode == nodeToRemove)
                {
                    m_childList.RemoveAt(i);
                    if (m_allDependencies.ContainsKey(node.OperationNode.FileVersion.File))
                        m_allDependencies.Remove(node.OperationNode.FileVersion.File);
                    break;
                }
            }
        }

        public void AddParent(PluginOperationNode parent)
        {
            // Same rule as AddChild: a file already related to this node in either direction is
            // not added.
            if (!m_allDependencies.ContainsKey(parent.FileVersion.File))
            {
                m_allDependencies[parent.FileVersion.File] = parent;
                m_parentList.Add(parent);
            }
        }

        public void RemoveAllParents()
        {
            // Clears the parents and their entries in the shared dictionary; children are kept.
            int numParents = m_parentList.Count;
            for (int i = 0; i < numParents; ++i)
            {
                PluginOperationNode parent = m_parentList[i];
                m_allDependencies.Remove(parent.FileVersion.File);
            }
            m_parentList.Clear();
        }

        /// <summary>
        /// Walks upward from this node. Each parent the operation checked out and that may be
        /// released is undone, and then its own parents are visited. A parent that stays checked
        /// out ends the walk along that branch.
        /// </summary>
        public void UndoCheckOutParent()
        {
            foreach (PluginOperationNode parentNode in ParentDependencies)
            {
                if (parentNode.CheckedOutByOperation && parentNode.CanUndoCheckOutNode())
                {
                    parentNode.UndoCheckoutFileForOperation();
                    parentNode.UndoCheckOutParent();
                }
            }
        }

        /// <summary>
        /// Only Reuse nodes are restricted. They may be released only when no child is checked out
        /// by the operation and every child is also Reuse; any other operation always allows it.
        /// </summary>
        private bool CanUndoCheckOutNode()
        {
            bool result = true;
            if (OperationType == FileOperationType.Reuse)
            {
                foreach (PluginVersionDependency childDependency in ChildDependencies)
                {
                    if (childDependency.OperationNode.CheckedOutByOperation || (childDependency.OperationNode.OperationType != FileOperationType.Reuse))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        public bool CheckoutFileForOperation()
        {
            return CheckoutFileForOperation(true);
        }

        /// <summary>
        /// Uses the folder of the original virtual path by default, otherwise the current one.
        /// </summary>
        public bool CheckoutFileForOperation(bool useOriginalPath)
        {
            return CheckoutFileForOperation(useOriginalPath ? OrigVirtualPath.FolderPathWithoutEndDelimeter() : VirtualPath.FolderPathWithoutEndDelimeter());
        }

        private bool CheckoutFileForOperation(string virtualPath)
        {
            // Returns false only when checkout is not allowed. A file that is already checked out
            // returns true without being marked, so the undo steps leave that checkout alone.
            if (!m_isCheckoutAllowed)
                return false;

            if (!m_fileVersion.File.CheckedOut)
            {
                // Checks out the latest version to LocalPath on this machine, in the vault folder
                // found for the given path.
                RequestWrapper.CheckoutLatestFileVersionRequestWrapper(
                                          m_fileVersion.File,
                                          Connectivity.Services.Document.FolderServices.Instance.GetFolderByPath(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection, virtualPath),
                                          System.Environment.MachineName,
                                          LocalPath,
                                          System.String.Empty,
                                          null,
                                          VaultUtils.CommandMultiSiteSyncProvider);
                m_checkedOutByOperation = true;
            }
            return true;
        }

        public void UndoCheckoutFileForOperation()
        {
            // Undoes only a checkout this operation made that the file still holds. The mark is
            // cleared in every case.
            if (CheckedOutByOperation)
            {
                if (m_fileVersion.File.CheckedOut)
                    RequestWrapper.UndoCheckoutRequestWrapper(FileVersion.File, null);
            }
            m_checkedOutByOperation = false;
        }

        /// <summary>
        /// When any child was checked out by the operation, this file must be checked out too. A
        /// cloaked or already checked-out file cannot be, so an error names the operation and the
        /// file and false is returned. Otherwise returns true, including when no child is checked
        /// out.
        /// </summary>
        public bool CheckOutIfChildrenCheckedOut()
        {
            foreach (PluginVersionDependency currentChild in ChildDependencies)
            {
                PluginOperationNode childNode = currentChild.OperationNode;
                if (childNode.CheckedOutByOperation)
                {
                    // The current child is checked out, and this file has not been
                    // checked out yet, so we need to checkout.
                    if (m_fileVersion.File.Cloaked || m_fileVersion.File.CheckedOut)
                    {
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(
                                     string.Format(Resource.copyDesignFileAlreadyCheckedOut, CopyUtils.OperationTypeToString(OperationType), OriginalFileName), null);
                        return false;
                    }

                    CheckoutFileForOperation();
                    // One checkout covers every child, so the loop stops here.
                    break;
                }
            }
            return true;
        }

        public bool CheckedOutByOperation
        {
            get { return m_checkedOutByOperation; }
            set { m_checkedOutByOperation = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null || (obj.GetType() != GetType()))
                return false;

            // Two nodes are equal when their files give the same hash code. GetHashCode uses only
            // the file, so nodes whose versions belong to one file compare equal.
            return (obj.GetHashCode() == this.GetHashCode());
        }

        public override int GetHashCode()
        {
            return m_fileVersion.File.GetHashCode();
        }

        /// <summary>
        /// Every parent and child of this node, keyed by file; AddChild and AddParent check it so a
        /// file is added only once to either list.
        /// </summary>
        private Dictionary<File, PluginOperationNode> m_allDependencies = new Dictionary<File, PluginOperationNode>();

        private PluginOperationNode m_factory = null;

        private FileVersion m_fileVersion;
        private FileVersion m_originalFileVersion;
        private FileVersion m_newFileVersion;
        private VirtualFolder m_origVirtualPath;
        private VirtualFolder m_virtualPath;
        private PluginOperationNode m_projectFile = null;
        private bool m_opProcessed = false;
        private bool m_processed = false;
        private bool m_retrievedChildren = false;
        private uint m_availableOps = (uint)FileOperationType.None;

        private FileOperationType m_opType = FileOperationType.None;
        private GenCopyFileName m_copyNameType = GenCopyFileName.UsingOrigName;
        private string m_localRootDir = null;

        private String m_localPath = System.String.Empty;
        private string m_newFileName = string.Empty;

        private string m_newPathName = string.Empty;
        private string m_newVirtualPathName = string.Empty;

        /// <summary>
        /// Set by the constructor and by the CheckoutAllowed setter, both tied to the latest
        /// checked-in version; CheckoutFileForOperation reads it.
        /// </summary>
        protected bool m_isCheckoutAllowed = true;

        private List<PluginOperationNode> m_parentList = new List<PluginOperationNode>();
        private List<PluginVersionDependency> m_childList = new List<PluginVersionDependency>();
        private int m_includeInOperation = 1;
        private bool m_checkedOutByOperation = false;
        private bool m_updatePartNumber = false;
        private string m_checkInComment = string.Empty;
        private string m_componentUniqueId = string.Empty;
        private bool m_updateChildReferences = false;
        /// <summary>
        /// Stays null until VirtualPaths is first read.
        /// </summary>
        private List<VirtualFolder> m_virtualPaths = null;
    }
}
