/*
 * Holds the working state of a copy-design operation: a list of operation nodes for a file and its
 * dependents, each marked Copy, Reuse, Ignore (shown as exclude) or Replace, with its new name,
 * target vault folder, validity flags and status text. InitializeModelData fills the list from the
 * copy extension handler, sets local roots, and then either restores choices saved by
 * BackUpOpNodes or builds a default copy-to folder and default new names. User edits go through
 * SetState, SetOpNodeNewFileName and SetOpNodeNewFolderPath. These validate the change, then push
 * operation types down child dependencies with ResetChildrenOperation and up to documentation
 * parents with ResetDocParents. IsDataValid reports whether any node is still flagged invalid.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using Connectivity.Common;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{  
    /// <summary>
    /// Callers read FilesList, RootNode and the status tables for display. InitializeModelData,
    /// either directly or through PrepareForCopy, has to run before most members, because RootNode
    /// and the node list are empty until then.
    /// </summary>
    public class CopyDesignData
    {
        /// <summary>
        /// The first element of the list returned by GetDependents. It is the only node whose Reuse
        /// support is switched off when it is not the latest checked-in version or is locked.
        /// </summary>
        private PluginOperationNode m_rootOpNode;
        /// <summary>
        /// Vault path of the source root folder, taken from the handler's GetRootFolderName. Path
        /// rewrites treat it as the prefix to replace, and a Copy node is only moved when the
        /// copy-to folder differs from it.
        /// </summary>
        private string m_rootVirtualPath = string.Empty;
        /// <summary>
        /// Flags 17 to 19 are set by SetPrefixData, SetSuffixData and SetIncrementData.
        /// ApplyPrefixSuffix and IsGeneratedNewName read them to build or recognise decorated
        /// names.
        /// </summary>
        private bool m_applyPrefix;
        private bool m_applySuffix;
        private bool m_applyIncrement;
        /// <summary>
        /// Only stored and returned by UpdatePartNumber; nothing else in this class reads it.
        /// </summary>
        private bool m_updatePartNumber;
        /// <summary>
        /// Target vault folder for copied nodes. It starts as a generated sibling folder or as the
        /// root path itself, and changes through CopyToFolder or UpdateCopyToFolderWithNodeName.
        /// </summary>
        private string m_copyToFolder = string.Empty;
        /// <summary>
        /// Refreshed from the handler's HasCloakedFiles each time InitializeModelData loads
        /// dependents.
        /// </summary>
        private bool m_hasCloakedFiles = false;
        /// <summary>
        /// Only tested for null. A null array makes InitializeFromPrevNodes and CopyFileVersion do
        /// nothing, so no default names or status entries are seeded.
        /// </summary>
        private object[] m_copyInterfaces;
        /// <summary>
        /// Supplies dependents, restrictions, root and base folder names, and per-operation rules.
        /// Only InitializeModelData checks it for null; every other member calls it directly.
        /// </summary>
        private ICopyExtensionHandler m_correctCopyInterface = null;

        /// <summary>
        /// Local working directory. Node LocalPath strings become vault paths by replacing this
        /// prefix with "$" and turning backslashes into slashes.
        /// </summary>
        private string m_localRootDir = string.Empty;

        /// <summary>
        /// Node list shared by every method. InitializeModelData, RemoveDocumentation and
        /// IncludeDocumentation replace it with the handler's list, and SortOperationNodes reorders
        /// it in place.
        /// </summary>
        private ArrayList m_copyFiles = new ArrayList();

        /// <summary>
        /// Keyed by FileVersion rather than by node, so status text follows the file version entry.
        /// </summary>
        private Hashtable m_statusTextTable = new Hashtable();
        /// <summary>
        /// Keyed by node: 1 marks an invalid new name and 0 a valid one. A node with no entry reads
        /// as 0 in GetInvalidNewName.
        /// </summary>
        private Hashtable m_invalidNewName = new Hashtable();
        /// <summary>
        /// Same 0/1 convention as the new-name table, but for the node's target folder.
        /// </summary>
        private Hashtable m_invalidFolderName = new Hashtable();

        /// <summary>
        /// Nodes placed in Replace state. ResetChildrenOperation removes children as they leave
        /// Replace and only updates their doc parents once this list is empty.
        /// </summary>
        private ArrayList m_replaceNodes = new ArrayList();

        /// <summary>
        /// Backup of the previous node list, keyed by MasterId. While it is non-empty,
        /// InitializeModelData restores choices from it instead of generating defaults.
        /// </summary>
        private Hashtable m_prevCopyFiles = new Hashtable();

        private string m_prefixText = string.Empty;
        private string m_suffixText = string.Empty;

        /// <summary>
        /// Cache from a vault folder path to its latest-version files. A null value records a
        /// folder found not to exist, so IsInVault does not query it again.
        /// </summary>
        private Hashtable m_filesInFolder = new Hashtable();

        /// <summary>
        /// Only stores its arguments. No dependents are loaded until PrepareForCopy or
        /// InitializeModelData runs.
        /// </summary>
        public CopyDesignData(object[] copyInterfaces, ICopyExtensionHandler copyInterface, string localRootDir)
        {
            m_copyInterfaces = copyInterfaces;
            m_correctCopyInterface = copyInterface;
            m_localRootDir = localRootDir;
        }

        /// <summary>
        /// gets the current copy interface for this data
        /// </summary>
        public ICopyExtensionHandler CopyInterface
        {
            // The handler chosen at construction. It is passed into every IsOperationSupported
            // check.
            get
            {
                return m_correctCopyInterface;
            }
        }

        /// <summary>
        /// gets the root operation node for this data
        /// </summary>
        public PluginOperationNode RootNode
        {
            // Null until InitializeModelData takes element 0 of the dependents list.
            get
            {
                return m_rootOpNode;
            }
        }

        /// <summary>
        /// gets the files list for this data
        /// </summary>
        public ArrayList FilesList
        {
            // Returns the live list, so callers see later reorders. After a reload they hold the
            // old list, because InitializeModelData replaces the field with a new one.
            get
            {
                return m_copyFiles;
            }
        }

        public bool UpdatePartNumber
        {
            get
            {
                return m_updatePartNumber;
            }
            set
            {
                m_updatePartNumber = value;
            }
        }

        /// <summary>
        /// gets and sets the Copy To folder property
        /// </summary>
        public string CopyToFolder
        {
            get
            {
                return m_copyToFolder;
            }
            // Stores the new target, then moves every Copy node from the root path to it through
            // ApplyCopyToFolderChange. Reuse, Ignore and Replace nodes keep their paths.
            set
            {
                m_copyToFolder = value;

                string oldRoot = m_rootVirtualPath;
                foreach (PluginOperationNode opNode in m_copyFiles)
                {
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                    {
                        ApplyCopyToFolderChange(opNode, oldRoot, m_copyToFolder);
                    }
                }
            }
        }

        /// <summary>
        /// gets and sets the Copy From property
        /// </summary>
        public string CopyFromFolder
        {
            get
            {
                return m_rootVirtualPath;
            }
            // The root is assigned before oldRoot is read, so the loop passes the newly assigned
            // root as the path to replace.
            set
            {
                VirtualRootFolder = value;

                string oldRoot = m_rootVirtualPath;
                foreach (PluginOperationNode opNode in m_copyFiles)
                {
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                    {
                        ApplyCopyToFolderChange(opNode, oldRoot, m_copyToFolder);
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets the virtual root folder
        /// </summary>
        public string VirtualRootFolder
        {
            get
            {
                return m_rootVirtualPath;
            }
            // Plain assignment with no path rewriting, unlike CopyToFolder and CopyFromFolder.
            set
            {
                // set the new root folder
                m_rootVirtualPath = value;
            }
        }

        /// <summary>
        /// Used for initialization of Copy
        /// </summary>
        /// <returns></returns>
        public bool ReinitializingData()
        {
            // True only between BackUpOpNodes storing nodes and InitializeFromPrevNodes clearing
            // the backup. This is how InitializeModelData tells a reload apart from a first load.
            if (m_prevCopyFiles.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the validity flags and status text only; the node list and the backup are kept.
        /// </summary>
        public void ClearTables()
        {
            m_invalidNewName.Clear();
            m_invalidFolderName.Clear();
            m_statusTextTable.Clear();
        }

        /// <summary>
        /// A value of 1 marks the node invalid and 0 valid, despite the parameter name.
        /// </summary>
        public void SetInvalidNewName(PluginOperationNode opNode, int isValid)
        {
            m_invalidNewName[opNode] = isValid;
        }

        /// <summary>
        /// An unregistered node counts as valid (0).
        /// </summary>
        public int GetInvalidNewName(PluginOperationNode opNode)
        {
            if (!m_invalidNewName.ContainsKey(opNode))
            {
                return 0;
            }
            return (int)m_invalidNewName[opNode];
        }

        public void SetInvalidFolderName(PluginOperationNode opNode, int isValid)
        {
            m_invalidFolderName[opNode] = isValid;
        }

        /// <summary>
        /// Same default as GetInvalidNewName: a missing entry reads as 0.
        /// </summary>
        public int GetInvalidFolderName(PluginOperationNode opNode)
        {
            if (!m_invalidFolderName.ContainsKey(opNode))
            {
                return 0;
            }
            return (int)m_invalidFolderName[opNode];
        }

        /// <summary>
        /// False as soon as either table holds a 1 for any node. Nodes with no entry do not count.
        /// </summary>
        public bool IsDataValid()
        {
            if (m_invalidNewName.ContainsValue(1) ||
                m_invalidFolderName.ContainsValue(1))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites any earlier text for the same FileVersion. The overload below that takes an
        /// operation type also updates the new-name flag.
        /// </summary>
        public void SetStatusText(PluginOperationNode opNode, string statusMessage)
        {
            m_statusTextTable[opNode.FileVersion] = statusMessage;
        }

        public string GetStatusText(PluginOperationNode opNode)
        {
            string status = string.Empty;
            // A null node or a missing entry yields an empty string, not null.
            if (opNode != null && m_statusTextTable.Contains(opNode.FileVersion))
            {
                status = m_statusTextTable[opNode.FileVersion] as string;
            }
            return status;
        }

        /// <summary>
        /// add operation node to the list of replace nodes
        /// </summary>
        /// <param name="opNode"></param>
        public void AddReplaceNode(PluginOperationNode opNode)
        {
            // Appends without a duplicate check.
            m_replaceNodes.Add(opNode);
        }

        /// <summary>
        /// Loads child dependents first, because the restriction check needs the root node. The
        /// checkout of parent folders for reuse only runs when the handler returns no restriction
        /// (null) and fv is non-null. The result is the handler's message, or null when the copy
        /// may proceed.
        /// </summary>
        public string PrepareForCopy(FileVersion fv, string fullFileName, bool getLatestRelations)
        {
            // get the data for this node
            this.InitializeModelData(fv, getLatestRelations, FileVersion.DependencyRelationEnum.Children);

            // check for restrictions on the file or its dependencies
            string errorMessage = null;
            errorMessage = m_correctCopyInterface.GetCopyRestrictions(fullFileName, m_rootOpNode);
            if (errorMessage == null)
            {
                // check to see if the parent folders need to be checked out for reuse
                if (fv != null) CheckOutParentIfReuse();
            }
            return errorMessage;
        }

        /// <summary>
        /// Each node decides for itself whether its parent needs a checkout.
        /// </summary>
        public void CheckOutParentIfReuse()
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                opNode.CheckOutParentIfReuse();
            }
        }

        /// <summary>
        /// Undoes only checkouts the node records as made for this operation.
        /// </summary>
        public void UncheckoutFiles()
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                opNode.UndoCheckoutFileForOperation();
            }
        }

        /// <summary>
        /// Replaces the backup with the current nodes, keyed by MasterId. Hashtable.Add throws if
        /// two nodes share a MasterId.
        /// </summary>
        public void BackUpOpNodes()
        {
            m_prevCopyFiles.Clear();
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                m_prevCopyFiles.Add(opNode.FileVersion.MasterId, opNode);
            }
        }

        /// <summary>
        /// Releases the explorer model events and empties the folder cache before loading, so vault
        /// lookups are redone. GetDependents must return at least one node, since element 0 becomes
        /// the root. On a reload the saved choices are restored and the method returns early,
        /// skipping default folder and name generation. Otherwise the target folder is chosen and
        /// CopyFileVersion seeds default names and status.
        /// </summary>
        public void InitializeModelData(FileVersion fv, bool getLatestRelationships, FileVersion.DependencyRelationEnum relations)
        {
            ExplorerModelEventManager.Release();

            m_filesInFolder.Clear();

            if (m_correctCopyInterface != null)
            {
                // get the copy nodes
                m_copyFiles = m_correctCopyInterface.GetDependents(fv, relations, getLatestRelationships);
                m_hasCloakedFiles = m_correctCopyInterface.HasCloakedFiles;
                m_rootOpNode = m_copyFiles[0] as PluginOperationNode;
                m_rootVirtualPath = m_correctCopyInterface.GetRootFolderName();

                // initialize local paths for all the nodes
                InitializeLocalPaths();

                // check for reinitialization of copy data
                if (ReinitializingData())
                {
                    // The handler's root name is passed as the path to replace when new Copy nodes
                    // are moved.
                    string origRoot = m_correctCopyInterface.GetRootFolderName();
                    InitializeFromPrevNodes(origRoot);
                    // Restored Reuse choices can need parent folders checked out again, so this
                    // repeats the check PrepareForCopy makes.
                    CheckOutParentIfReuse();
                    return;
                }

                // generate the default in copy design for this tool
                if (m_correctCopyInterface.CopyToNewFolder())
                {
                    // Generates an unused folder beside the root's folder, named after the root
                    // file. Going through the CopyToFolder setter moves every Copy node into it.
                    m_copyToFolder = GenerateNewFolderName(m_rootOpNode);
                    this.CopyToFolder = m_copyToFolder;
                }
                else
                {
                    // The target equals the root, so later checks of the form m_copyToFolder !=
                    // m_rootVirtualPath skip path moves.
                    m_copyToFolder = m_rootVirtualPath;
                }

                // initialize the table
                this.CopyFileVersion(fv);
            }
        }

        /// <summary>
        /// Holds the value captured at the last InitializeModelData.
        /// </summary>
        public bool HasCloakedFiles
        {
            get
            {
                return m_hasCloakedFiles;
            }
        }
        public void MatchName()
        {
            // Does nothing before data is loaded, since RootNode is still null.
            if (RootNode == null)
            {
                return;
            }

            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                // The handler decides how each node's name is matched.
                m_correctCopyInterface.MatchName(opNode as PluginOperationNode);
            }
        }

        /// <summary>
        /// Used by plugins to initialize data
        /// </summary>
        public void InitializeLocalPaths()
        {
            // initialize the operation nodes
            foreach (PluginOperationNode depNode in m_copyFiles)
            {
                // Each node gets the same local root, which the path helpers then strip and
                // replace with "$".
                depNode.LocalRootDir = m_localRootDir;
            }
        }

        /// <summary>
        /// Restores user choices after a reload, matching nodes to the backup by MasterId. The
        /// root's Reuse support is checked first, as in CopyFileVersion. A node with no backup is
        /// treated as new: it is moved if it is Copy, then given a default name and decoration. The
        /// backup is cleared at the end so the next load is not treated as a reload.
        /// </summary>
        public void InitializeFromPrevNodes(string origRoot)
        {
            if (m_copyInterfaces != null)
            {
                // check for rootop permissions
                if (m_rootOpNode.FileVersion.VersionNumber != m_rootOpNode.FileVersion.File.MaxCheckedInVersionNumber ||
                    CopyUtils.IsFileLocked(m_rootOpNode.FileVersion))
                {
                    m_rootOpNode.SetOperationSupported(PluginOperationNode.FileOperationType.Reuse, false);
                }

                // initialize state of copy file
                bool originalShowed = true;
                PluginOperationNode prevNode;
                foreach (PluginOperationNode depNode in m_copyFiles)
                {
                    prevNode = null;
                    prevNode = m_prevCopyFiles[depNode.FileVersion.MasterId] as PluginOperationNode;

                    // if the node doesn't exist already
                    if (prevNode == null)
                    {
                        if (depNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                        {
                            ApplyCopyToFolderChange(depNode, origRoot, m_copyToFolder);
                        }
                        GenerateDefaultNewName(depNode);
                        ApplyPrefixSuffix(depNode);
                    }
                    else
                    {
                        if (originalShowed)
                        {
                            depNode.VirtualPaths = prevNode.VirtualPaths;
                        }

                        // try to reset the original state of the nodes
                        if (depNode.IsOperationSupported(prevNode.OperationType, false, CopyInterface))
                        {
                            depNode.OperationType = prevNode.OperationType;
                        }

                        // Same original name (case-insensitive) means the saved new name still
                        // applies. A different original name means the dependency changed, so the
                        // name is regenerated.
                        if (String.Compare(depNode.OriginalFileName, prevNode.OriginalFileName, true) == 0)
                        {
                            depNode.NewFileName = prevNode.NewFileName;
                        }
                        else
                        {
                            // reuse logic
                            if (depNode.CopyNameType == PluginOperationNode.GenCopyFileName.UsingFolderName)
                            {
                                string newFolderName = GenerateNewFolderName(depNode);
                                bool exists = false;
                                // With updateNames false, the folder is renamed only if the target
                                // does not already exist; the exists result is not used here.
                                if (UpdateCopyToFolderWithNodeName(prevNode.NewFileName, ref newFolderName, false, out exists))
                                {
                                    originalShowed = false;
                                }
                            }
                            GenerateDefaultNewName(depNode);
                            ApplyPrefixSuffix(depNode);
                        }  
                    }
                 
                    // Seeded for every node, including restored ones, so status text matches the
                    // restored operation type.
                    AddNodeToStatusTable(depNode);
                }
                m_prevCopyFiles.Clear();
            }
        }

        /// <summary>
        /// Renames the copy-to folder after a node, but only when the folder's last segment equals
        /// the old name without extension (case-insensitive). Example: copy-to "$/A/Gear/", old
        /// "Gear.txt", new "Pump.txt". The trimmed path is "$/A/Gear", its last '/' is at index 3,
        /// and the segment "Gear" matches, so the candidate becomes "$/A/" + "Pump". On success the
        /// CopyToFolder setter moves the Copy nodes and the method returns true. A failed
        /// validation sets folderNameExists; a non-matching segment leaves both outputs false.
        /// </summary>
        public bool UpdateCopyToFolderWithNodeName(string oldNodeName, ref string newNodeName, bool updateNames, out bool folderNameExists)
        {
            bool success = false;
            folderNameExists = false;
            string oldSlashNodeName = System.IO.Path.GetFileNameWithoutExtension(oldNodeName);
            string newSlashNodeName = System.IO.Path.GetFileNameWithoutExtension(newNodeName);

            string tempCopyToFolder = m_copyToFolder;
            string tempCopyToFolder2 = tempCopyToFolder.TrimEnd('/');
            int tempCopyToFolderIndexSlash = tempCopyToFolder2.LastIndexOf('/');
            tempCopyToFolder2 = tempCopyToFolder2.Substring(tempCopyToFolderIndexSlash + 1);

            if (String.Compare(tempCopyToFolder2, oldSlashNodeName, true) == 0)
            {
                string newFolderName = m_copyToFolder.Substring(0, tempCopyToFolderIndexSlash + 1) + newSlashNodeName;
                if (ValidateNewFolder(ref newFolderName, ref newNodeName, updateNames))
                {
                    CopyToFolder = newFolderName;
                    success = true;
                }
                else
                {
                    folderNameExists = true;
                }
            }
            return success;
        }

        /// <summary>
        /// With updateNames false this only reports whether newFolderName is free, and neither
        /// reference is changed. With updateNames true it keeps numbering, starting at 2, until the
        /// folder is free. Each round rebuilds newNodeName as base + formatted copy number +
        /// extension, and the folder as the parent path + the new name without extension. That mode
        /// always returns true. origNodeName needs a dot once the loop runs, because Substring with
        /// index -1 throws.
        /// </summary>
        public bool ValidateNewFolder(ref string newFolderName, ref string newNodeName, bool updateNames)
        {
            int count = 1;
            string origPath = string.Empty;
            string origNodeName = newNodeName;
            int lastIndexOf = newFolderName.LastIndexOf("/");
            if (lastIndexOf == newFolderName.Length - 1)
            {
                lastIndexOf = newFolderName.LastIndexOf("/", 0, newFolderName.Length - 1);
            }
            // With no '/' at all, the parent defaults to the vault root "$/". Otherwise it is
            // everything up to and including the last '/', so "$/A/Pump" gives "$/A/".
            if (lastIndexOf == -1)
            {
                origPath = "$/";
            }
            else
            {
                origPath = newFolderName.Substring(0, lastIndexOf + 1);
            }

            if (!updateNames)
            {
                if (!Folders.FolderPathExists(newFolderName))
                {
                    return true;
                }
                return false;
            }

            while (Folders.FolderPathExists(newFolderName))
            {
                count++;
                lastIndexOf = origNodeName.LastIndexOf(".");
                newNodeName = origNodeName.Substring(0, lastIndexOf) + string.Format(Utilities.ResourceUtil.GetString("copyDesignSecondCopyNumber"), count) + origNodeName.Substring(lastIndexOf, origNodeName.Length - lastIndexOf);
                newFolderName = origPath + System.IO.Path.GetFileNameWithoutExtension(newNodeName);
            }
            return true;
        }

        /// <summary>
        /// Used on a first load. Apart from the root permission check, it only assigns default
        /// names and seeds the status tables for every node.
        /// </summary>
        public void CopyFileVersion(FileVersion fileVersion)
        {
            if (m_copyInterfaces != null)
            {
                // check for rootop permissions
                if (m_rootOpNode.FileVersion.VersionNumber != m_rootOpNode.FileVersion.File.MaxCheckedInVersionNumber ||
                    CopyUtils.IsFileLocked(m_rootOpNode.FileVersion))
                {
                    m_rootOpNode.SetOperationSupported(PluginOperationNode.FileOperationType.Reuse, false);
                }

                // initialize state of copy file
                foreach (PluginOperationNode depNode in m_copyFiles)
                {
                    // generate the default new name
                    GenerateDefaultNewName(depNode);

                    // seed the status table
                    AddNodeToStatusTable(depNode);
                }
            }
        }

        /// <summary>
        /// The 0 flags are added only when missing, so a node already marked invalid keeps its
        /// flag. The status text is always replaced with the text for the current operation type.
        /// Any other type leaves the node with no status entry.
        /// </summary>
        public void AddNodeToStatusTable(PluginOperationNode depNode)
        {
            if (!m_invalidNewName.ContainsKey(depNode))
            {
                m_invalidNewName.Add(depNode, 0);
            }

            if (!m_invalidFolderName.ContainsKey(depNode))
            {
                m_invalidFolderName.Add(depNode, 0);
            }

            if (m_statusTextTable.ContainsKey(depNode.FileVersion))
            {
                m_statusTextTable.Remove(depNode.FileVersion);
            }

            // seed the status table
            if (depNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                m_statusTextTable.Add(depNode.FileVersion, Utilities.ResourceUtil.GetString("statusBarCopy"));
            }
            else if (depNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
            {
                m_statusTextTable.Add(depNode.FileVersion, Utilities.ResourceUtil.GetString("statusBarReuse"));
            }
            else if (depNode.OperationType == PluginOperationNode.FileOperationType.Ignore)
            {
                m_statusTextTable.Add(depNode.FileVersion, Utilities.ResourceUtil.GetString("statusBarExclude"));
            }
            else if (depNode.OperationType == PluginOperationNode.FileOperationType.Replace)
            {
                m_statusTextTable.Add(depNode.FileVersion, Utilities.ResourceUtil.GetString("statusBarReplace"));
            }
        }

        /// <summary>
        /// Rebuilds the list from a clone so the recursive walk can append to the cleared field
        /// while it iterates the copy.
        /// </summary>
        public void SortOperationNodes()
        {
            ArrayList copyArrayList = m_copyFiles.Clone() as ArrayList;
            m_copyFiles.Clear();
            SortOperationNodes(copyArrayList);
        }

        /// <summary>
        /// Walks the previous order. A node whose Processed flag is already set is neither visited
        /// nor re-added.
        /// </summary>
        private void SortOperationNodes(ArrayList depNodeList)
        {
            foreach (PluginOperationNode depNode in depNodeList)
            {
                AddOperationNode(depNode);
            }
        }

        /// <summary>
        /// Depth-first post-order: all children are added before their parent. Example: root R with
        /// children A and B, where B also depends on A, gives the order A, B, R. Processed is set
        /// before recursing, so a node reachable through several parents, or through a cycle, is
        /// added once.
        /// </summary>
        private void AddOperationNode(PluginOperationNode depNode)
        {
            if (depNode.Processed)
            {
                return;
            }
            depNode.Processed = true;

            // add the children first before the depNode
            foreach (PluginVersionDependency childDep in depNode.ChildDependencies)
            {
                AddOperationNode(childDep.OperationNode);
            }

            // then add depNode
            m_copyFiles.Add(depNode);
        }

        /// <summary>
        /// Only stores the values. Names change the next time ApplyPrefixSuffix runs on a node.
        /// </summary>
        public void SetPrefixData(bool applyPrefix, string prefixText)
        {
            m_applyPrefix = applyPrefix;
            m_prefixText = prefixText;
        }

        public void SetSuffixData(bool applySuffix, string suffixText)
        {
            m_applySuffix = applySuffix;
            m_suffixText = suffixText;
        }

        public void SetIncrementData(bool applyIncrement)
        {
            m_applyIncrement = applyIncrement;
        }

        /// <summary>
        /// Finds where the copy number starts in newFileName, bumps it by one and writes it back in
        /// place. When the applied prefix is the default copy prefix, the digits start right after
        /// the extra-copy prefix text. Otherwise they start after prefix + original base name +
        /// suffix + 2 characters. Example: no prefix or suffix and original "Gear.txt" put the scan
        /// at 4 + 2 = 6, and digits "12" found there become "13". No digits gives an empty string,
        /// which the caller treats as a signal to fall back.
        /// </summary>
        private string IncrementCopyNumber(string newFileName, string originalFileName)
        {
            // find the start of the number to increment
            string newNum = string.Empty;
            int index;
            if (m_applyPrefix &&
                m_prefixText.Equals(Utilities.ResourceUtil.GetString("copyDesignFileNamePrefix")))
            {
                index = Utilities.ResourceUtil.GetString("copyDesignExtraCopyPrefix").Length;
            }
            else
            {
                int prefixSize = m_applyPrefix ? m_prefixText.Length : 0;
                int suffixSize = m_applySuffix ? m_suffixText.Length : 0;
                index = prefixSize + originalFileName.Substring(0, originalFileName.LastIndexOf(".")).Length + suffixSize + 2;
            }
            int startIndex = index;

            // check next chars
            while (Char.IsDigit(newFileName[index]))
            {
                newNum += newFileName[index++];
            }

            // increment the number
            if (newNum.Length > 0)
            {
                int num = int.Parse(newNum) + 1;
                newFileName = newFileName.Remove(startIndex, newNum.Length);
                newFileName = newFileName.Insert(startIndex, num.ToString());
                return newFileName;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only Copy nodes are renamed. Nodes that fail the strict Copy support check, and nodes
        /// named after their parent, keep their names. Prefix and suffix are always applied to the
        /// original name, so applying them twice does not stack. If any decoration is active, the
        /// name is renumbered until IsInVault finds no file with that name in the node's target
        /// folder. Without decoration, the default name is regenerated.
        /// </summary>
        public void ApplyPrefixSuffix(PluginOperationNode opNode)
        {
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                // check if there are unique file name restriction
                // if so - do not apply prefix, suffix, or increment
                if (!opNode.IsOperationSupported(PluginOperationNode.FileOperationType.Copy, true, CopyInterface))
                {
                    return;
                }

                // find out if the file is generated by parent
                if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.UsingParentName)
                {
                    return;
                }

                // apply prefix, suffix, or increment
                if (m_applyPrefix && m_applySuffix)
                {
                    opNode.NewFileName = m_prefixText + InsertSuffix(opNode, m_suffixText);
                }
                else if (m_applyPrefix && !m_applySuffix)
                {
                    opNode.NewFileName = m_prefixText + opNode.OriginalFileName;
                }
                else if (!m_applyPrefix && m_applySuffix)
                {
                    opNode.NewFileName = InsertSuffix(opNode, m_suffixText);
                }
                else
                {
                    // get the new name from the choice
                    // only consider the first fileversion for choice
                    if (opNode.CopyNameType != PluginOperationNode.GenCopyFileName.UsingFolderName) 
                    {
                        opNode.NewFileName = opNode.OriginalFileName;
                    }
                }
                if (m_applyIncrement)
                {
                    // The increment is applied on top of the prefix or suffix result.
                    opNode.NewFileName = Connectivity.Common.Utilities.IncrementFileName(opNode.NewFileName);
                }

                string tempFileName = opNode.NewFileName;

                if ((m_prefixText != string.Empty && m_applyPrefix) ||
                    (m_suffixText != string.Empty && m_applySuffix) ||
                    m_applyIncrement)
                {
                    // Each pass rewrites tempFileName according to the form it already has: the
                    // plain copy prefix is replaced by the numbered extra-copy form at 2, an
                    // extra-copy name has its number raised, and other names are incremented where
                    // they carry a number.
                    while (IsInVault(opNode, tempFileName) != null)
                    {
                        string copyFileText = Utilities.ResourceUtil.GetString("copyDesignFileNamePrefix");
                        if (tempFileName.IndexOf(copyFileText) != -1)
                        {
                            tempFileName = tempFileName.Remove(0, copyFileText.Length);
                            string copyNumString = string.Format(Utilities.ResourceUtil.GetString("copyDesignExtraCopyFile"), 2);
                            tempFileName = tempFileName.Insert(0, copyNumString);
                        }
                        else if (tempFileName.StartsWith(Utilities.ResourceUtil.GetString("copyDesignExtraCopyPrefix")))
                        {
                            tempFileName = IncrementCopyNumber(tempFileName, opNode.OriginalFileName);
                        }
                        else
                        {
                            tempFileName = IncrementCopyNumber(tempFileName, opNode.OriginalFileName);
                            if (tempFileName.Equals(string.Empty))
                            {
                                // No number was found, so the copy number 2 is inserted before the
                                // extension of the current new name.
                                tempFileName = opNode.NewFileName.Substring(0, opNode.NewFileName.LastIndexOf(".")) + string.Format(Utilities.ResourceUtil.GetString("copyDesignSecondCopyNumber"), 2) + System.IO.Path.GetExtension(opNode.NewFileName);
                            }
                        }
                    }

                    // The rechecked Copy support decides whether the clash-free name is kept. When
                    // it is, the node is set to Copy, its Copy status text is applied, and any
                    // replacement target is dropped.
                    if (opNode.IsOperationSupported(PluginOperationNode.FileOperationType.Copy, true, CopyInterface))
                    {
                        opNode.NewFileName = tempFileName;
                        opNode.OperationType = PluginOperationNode.FileOperationType.Copy;
                        SetStatusText(opNode, PluginOperationNode.FileOperationType.Copy);
                        opNode.NewFileInVault = null;
                    }
                }
                else
                {
                    GenerateDefaultNewName(opNode);
                }
            }
        }

        /// <summary>
        /// Tells whether the current name is still the automatic default, so that
        /// ApplyCopyToFolderChange knows whether to regenerate it after a move. It applies only
        /// when no prefix, suffix or increment is active and the node uses its original name. The
        /// default is regenerated and compared case-insensitively, and the node's name is put back
        /// either way. Regeneration can query the vault through CheckFileName.
        /// </summary>
        public bool IsGeneratedNewName(PluginOperationNode opNode)
        {
            // check for the generated name of this node
            if (!m_applySuffix && !m_applyPrefix && !m_applyIncrement &&
                opNode.CopyNameType == PluginOperationNode.GenCopyFileName.UsingOrigName)
            {
                string oldNewFileName = opNode.NewFileName;
                GenerateDefaultNewName(opNode);
                string newGeneratedName = opNode.NewFileName;
                opNode.NewFileName = oldNewFileName;
                if (String.Compare(oldNewFileName, newGeneratedName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Puts the suffix before the last dot, or at the end when there is none. Example:
        /// "Gear.txt" with "_v" gives "Gear_v.txt", and "Gear" gives "Gear_v".
        /// </summary>
        private string InsertSuffix(PluginOperationNode opNode, string suffix)
        {
            string suffixApplied = opNode.OriginalFileName;
            int dotIndex = suffixApplied.LastIndexOf(".");
            if (dotIndex != -1)
            {
                suffixApplied = suffixApplied.Insert(dotIndex, suffix);
            }
            else
            {
                suffixApplied = suffixApplied.Insert(suffixApplied.Length, suffix);
            }
            return suffixApplied;
        }

        private bool IsFileCheckedOutByCopyDesign(PluginOperationNode opNode)
        {
            return opNode.CheckedOutByOperation;
        }

        public void RemoveDocumentation()
        {
            // The handler returns the list to use, which replaces the field.
            m_copyFiles = m_correctCopyInterface.RemoveDocumentation(m_copyFiles);
        }

        /// <summary>
        /// Items at positions from the old count onward are treated as newly added documentation
        /// nodes. Each one takes its state from its child dependencies: a Copy child makes it Copy
        /// and a Replace child makes it Ignore. Later children override earlier ones because the
        /// loop does not stop. If the list was empty beforehand, no states are adjusted.
        /// </summary>
        public void IncludeDocumentation()
        {
            int count = 0;
            if (m_copyFiles != null)
            {
                count = m_copyFiles.Count;
            }
            m_copyFiles = m_correctCopyInterface.IncludeDocumentation(m_copyFiles);
            if (count != 0 && m_copyFiles.Count > count)
            {
                for (int index = count; index < m_copyFiles.Count; index++)
                {
                    PluginOperationNode currentNode = m_copyFiles[index] as PluginOperationNode;
                    foreach (PluginVersionDependency childDep in currentNode.ChildDependencies)
                    {
                        if (childDep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                        {
                            SetOperationType(currentNode, PluginOperationNode.FileOperationType.Copy);
                        }
                        else if (childDep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                        {
                            SetOperationType(currentNode, PluginOperationNode.FileOperationType.Ignore);
                        }
                    }
                }
            }
        }

        private void ResetChildrenOperation(PluginOperationNode opNode, bool includeChildren, PluginOperationNode.FileOperationType prevState)
        {
            // A node that stays in Reuse while locked, and was not checked out by this operation,
            // forces full propagation to its children.
            if (!opNode.CheckedOutByOperation &&
                CopyUtils.IsFileLocked(opNode.FileVersion) &&
                opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
            {
                includeChildren = true;
            }

            // check for includeChildren attribute
            if (includeChildren)
            {
                ResetChildrenOperation(opNode, prevState);
                return;
            }

            // Without forced propagation, children are only touched when the node leaves Replace
            // or Ignore. This path does not recurse below the direct children.
            if (prevState == PluginOperationNode.FileOperationType.Replace ||
                prevState == PluginOperationNode.FileOperationType.Ignore)
            {
                // For a documentation node, children follow a change to Copy unless another
                // documentation parent of that child is in Reuse. For other nodes, only children
                // that are currently Ignore and support the new type follow it, and they get fresh
                // status text.
                bool supportsDoc = m_correctCopyInterface.IsSupportingDocumentation(opNode.FileVersion);

                foreach (PluginVersionDependency depVersion in opNode.ChildDependencies)
                {
                    if (supportsDoc)
                    {
                        if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy &&
                            depVersion.OperationNode.IsOperationSupported(opNode.OperationType, false, CopyInterface))
                        {
                            // if parent is doc, then check other doc parents
                            bool resetOp = true;
                            foreach (PluginOperationNode opParent in depVersion.OperationNode.ParentDependencies)
                            {
                                if (m_correctCopyInterface.IsSupportingDocumentation(opParent.FileVersion))
                                {
                                    if (opParent.OperationType == PluginOperationNode.FileOperationType.Reuse)
                                    {
                                        resetOp = false;
                                        break;
                                    }
                                }
                            }

                            if (resetOp)
                            {
                                SetOperationType(depVersion.OperationNode, opNode.OperationType);
                            }
                        }
                    }
                    else if (depVersion.OperationNode.OperationType == PluginOperationNode.FileOperationType.Ignore &&
                             depVersion.OperationNode.IsOperationSupported(opNode.OperationType, false, CopyInterface))
                    {
                        SetOperationType(depVersion.OperationNode, opNode.OperationType);
                        SetStatusText(depVersion.OperationNode, depVersion.OperationNode.OperationType);
                    }
                }
            }
        }

        /// <summary>
        /// True for an empty list as well.
        /// </summary>
        public bool CheckIfAllReuse()
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.OperationType != PluginOperationNode.FileOperationType.Reuse)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recursive propagation down the dependency tree. A Replace or Ignore parent sets a child
        /// to Ignore only when every parent of that child is Replace, Ignore or a documentation
        /// file. Any other parent state is copied to children that support it, with their paths and
        /// names adjusted. Each child's doc parents are then updated and its flags cleared, and the
        /// walk continues from the child even when the child did not change.
        /// </summary>
        private void ResetChildrenOperation(PluginOperationNode opNode, PluginOperationNode.FileOperationType prevState)
        {
            foreach (PluginVersionDependency depVersion in opNode.ChildDependencies)
            {
                PluginOperationNode.FileOperationType childOldState = depVersion.OperationNode.OperationType;
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace ||
                    opNode.OperationType == PluginOperationNode.FileOperationType.Ignore)
                {
                    // if no other copy parent - then reset
                    bool resetOp = true;
                    foreach (PluginOperationNode opParent in depVersion.OperationNode.ParentDependencies)
                    {
                        if (opParent.OperationType != PluginOperationNode.FileOperationType.Replace &&
                            opParent.OperationType != PluginOperationNode.FileOperationType.Ignore &&
                            !m_correctCopyInterface.IsSupportingDocumentation(opParent.FileVersion))
                        {
                            resetOp = false;
                            break;
                        }
                    }

                    if (resetOp)
                    {
                        depVersion.OperationNode.OperationType = PluginOperationNode.FileOperationType.Ignore;
                        // The Replace status text also sets the child's new-name flag to 1, but
                        // the child's flags are reset to 0 further down, so only the text stays.
                        if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                        {
                            SetStatusText(depVersion.OperationNode, PluginOperationNode.FileOperationType.Replace);
                        }
                    }
                }
                else
                {
                    // get the new state
                    PluginOperationNode.FileOperationType newState = opNode.OperationType;
                    bool supportsNewState = depVersion.OperationNode.IsOperationSupported(newState, false, CopyInterface);

                    // it is possible that a copy node was excluded because it didn't
                    // support copy because it was in a canceled state, so we must
                    // attempt to reuse it even if it doesn't support copying
                    // in this case newState will be convert to reuse  only once
                    if (!supportsNewState && depVersion.OperationNode.OperationType == PluginOperationNode.FileOperationType.Ignore &&
                        newState == PluginOperationNode.FileOperationType.Copy)
                    {
                        // The fallback is tried once. If the child cannot even be reused, it keeps
                        // its current state.
                        newState = PluginOperationNode.FileOperationType.Reuse;
                        supportsNewState = depVersion.OperationNode.IsOperationSupported(newState, false, CopyInterface);
                    }

                    if (supportsNewState)
                    {
                        depVersion.OperationNode.OperationType = newState;
                        SetStatusText(depVersion.OperationNode, depVersion.OperationNode.OperationType);

                        // check for copy operationtype
                        if (newState == PluginOperationNode.FileOperationType.Copy)
                        {
                            // apply copy to folder change
                            if (m_copyToFolder != m_rootVirtualPath)
                            {
                                depVersion.OperationNode.SetVirtualPath(GetCopyToPath(depVersion.OperationNode, m_copyToFolder), true);
                            }
                            ApplyPrefixSuffix(depVersion.OperationNode);
                        }
                        else if (newState == PluginOperationNode.FileOperationType.Reuse)
                        {
                            // reset everything to the orignal state
                            depVersion.OperationNode.NewFileName = depVersion.OperationNode.OriginalFileName;
                            depVersion.OperationNode.SetVirtualPath(GetOriginalVirtualPath(depVersion.OperationNode), true);
                        }
                    }
                }
                // A child leaving Replace is removed from the replace list, and its doc parents
                // are only updated once no Replace nodes remain. Children leaving any other state
                // always update their doc parents.
                if (childOldState == PluginOperationNode.FileOperationType.Replace)
                {
                    m_replaceNodes.Remove(depVersion.OperationNode);
                    if (m_replaceNodes.Count == 0)
                    {
                        ResetDocParents(depVersion.OperationNode, childOldState);
                    }
                }
                else
                {
                    ResetDocParents(depVersion.OperationNode, childOldState);
                }
                m_invalidNewName[depVersion.OperationNode] = 0;
                m_invalidFolderName[depVersion.OperationNode] = 0;
                // continue chain of state updates
                ResetChildrenOperation(depVersion.OperationNode, childOldState);
            }
        }

        /// <summary>
        /// update state for doc parents
        /// </summary>
        /// <param name="opNode"></param>
        private void ResetDocParents(PluginOperationNode opNode, PluginOperationNode.FileOperationType oldType)
        {
            // Updates each documentation parent from the child's new type. Ignore and Replace make
            // the parent Ignore. Copy makes it Copy when the parent was Reuse and the child was
            // Reuse, or the parent was Ignore and the child was Replace or Ignore. Reuse is the
            // mirror of that, and is also blocked while any non-library child of the parent is
            // Copy. Status text is refreshed for every documentation parent, and the walk moves up
            // only from parents whose state changed.
            foreach (PluginOperationNode parentNode in opNode.ParentDependencies)
            {
                if (m_correctCopyInterface.IsSupportingDocumentation(parentNode.FileVersion))
                {
                    // save the current operation type
                    PluginOperationNode.FileOperationType state = parentNode.OperationType;

                    switch (opNode.OperationType)
                    {
                        case PluginOperationNode.FileOperationType.Ignore:
                            SetOperationType(parentNode, PluginOperationNode.FileOperationType.Ignore);
                            break;
                        case PluginOperationNode.FileOperationType.Copy:
                            bool resetParentToCopy = false;
                            if (oldType == PluginOperationNode.FileOperationType.Reuse)
                            {
                                if (state == PluginOperationNode.FileOperationType.Reuse &&
                                    parentNode.IsOperationSupported(PluginOperationNode.FileOperationType.Copy, false, CopyInterface))
                                {
                                    resetParentToCopy = true;
                                }
                            }
                            else if (oldType == PluginOperationNode.FileOperationType.Replace ||
                                     oldType == PluginOperationNode.FileOperationType.Ignore)
                            {
                                if (state == PluginOperationNode.FileOperationType.Ignore &&
                                    parentNode.IsOperationSupported(PluginOperationNode.FileOperationType.Copy, false, CopyInterface))
                                {
                                    resetParentToCopy = true;
                                }
                            }

                            if (resetParentToCopy)
                            {
                                // do not propogate copy status to doc parent if the parent was checked out by the
                                // copy design.  If the parent was already checked out then it does not get changed
                                if (parentNode.CheckedOutByOperation)
                                {
                                    parentNode.UndoCheckoutFileForOperation();
                                }
                                SetOperationType(parentNode, PluginOperationNode.FileOperationType.Copy);
                            }
                            break;
                        case PluginOperationNode.FileOperationType.Reuse:
                            bool resetParentToReuse = false;
                            if (oldType == PluginOperationNode.FileOperationType.Copy)
                            {
                                if (state == PluginOperationNode.FileOperationType.Copy &&
                                    parentNode.IsOperationSupported(PluginOperationNode.FileOperationType.Reuse, false, CopyInterface))
                                {
                                    resetParentToReuse = true;
                                }
                            }
                            else if (oldType == PluginOperationNode.FileOperationType.Replace ||
                                     oldType == PluginOperationNode.FileOperationType.Ignore)
                            {
                                if (state == PluginOperationNode.FileOperationType.Ignore &&
                                    parentNode.IsOperationSupported(PluginOperationNode.FileOperationType.Reuse, false, CopyInterface))
                                {
                                    resetParentToReuse = true;
                                }
                            }

                            // handling special case where reuse will nt propagate to parent if any child dependency is copying
                            if (resetParentToReuse)
                            {
                                foreach (PluginVersionDependency childDepVersion in parentNode.ChildDependencies)
                                {
                                    if (childDepVersion.OperationNode.FileVersion.FileClass != Proxies.Document.DocumentServiceProxy.FileClassification.Library &&
                                        childDepVersion.OperationNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                                    {
                                        resetParentToReuse = false;
                                        break;
                                    }
                                }
                            }

                            if (resetParentToReuse)
                            {
                                SetOperationType(parentNode, PluginOperationNode.FileOperationType.Reuse);
                            }

                            break;
                        case PluginOperationNode.FileOperationType.Replace:
                            SetOperationType(parentNode, PluginOperationNode.FileOperationType.Ignore);
                            break;
                    }
                    SetStatusText(parentNode, parentNode.OperationType);

                    if (state != parentNode.OperationType)
                    {
                        ResetDocParents(parentNode, state);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the type and applies its name and path side effects. No status text, flags or
        /// propagation are touched, so callers that need those add them.
        /// </summary>
        private void SetOperationType(PluginOperationNode opNode, PluginOperationNode.FileOperationType newType)
        {
            opNode.OperationType = newType;
            switch (newType)
            {
                // Copy moves the node into the copy-to folder when it differs from the root, then
                // applies prefix, suffix and increment.
                case PluginOperationNode.FileOperationType.Copy:
                    // apply copytofolder and increment to new name if supported
                    if (m_copyToFolder != m_rootVirtualPath)
                    {
                        opNode.SetVirtualPath(GetCopyToPath(opNode, m_copyToFolder), true);
                    }
                    ApplyPrefixSuffix(opNode);
                    break;
                case PluginOperationNode.FileOperationType.Ignore:
                case PluginOperationNode.FileOperationType.Replace:
                    break;
                // Reuse puts back the original folder and file name.
                case PluginOperationNode.FileOperationType.Reuse:
                    // reset the new file name and virtual folder
                    opNode.SetVirtualPath(GetOriginalVirtualPath(opNode), true);
                    opNode.NewFileName = opNode.OriginalFileName;
                    break;
            }
        }

        /// <summary>
        /// Returns an empty string when the folder is accepted, and otherwise the validation
        /// message, which also becomes the node's status text.
        /// </summary>
        public string SetOpNodeNewFolderPath(PluginOperationNode opNode, string newFolderName)
        {
            string statusMessage = string.Empty;
            bool valid = this.CheckNewFolder(newFolderName, opNode, out statusMessage);
            // set the status message for the new folder name
            if (statusMessage != string.Empty)
            {
                SetStatusText(opNode, statusMessage);
            }

            // return result folder name
            return statusMessage;
        }

        /// <summary>
        /// CheckNewColumnName can itself switch the node to Reuse, Copy or Replace depending on
        /// where the name collides. A rejected name flags the node and shows the message. An
        /// accepted name clears the flags, propagates any change to Reuse or Copy to children and
        /// doc parents, and sets status text for the resulting type. Only a rejection or a failed
        /// replacement check returns a non-empty message.
        /// </summary>
        public string SetOpNodeNewFileName(PluginOperationNode opNode, string newFileName)
        {
            string statusMessage = string.Empty;
            // save the previous state in case operation is cancelled
            PluginOperationNode.FileOperationType oldState = opNode.OperationType;

            // user has chosen a new name
            bool valid = this.CheckNewColumnName(newFileName, opNode, out statusMessage);
            if (!valid)
            {
                // invalid - set the component display status for the operation node
                SetInvalidNewName(opNode, 1);
                SetStatusText(opNode, statusMessage);
            }
            else
            {
                // The success text from CheckNewColumnName is dropped here, so an accepted plain
                // rename returns an empty string.
                statusMessage = string.Empty;
                // valid - set the status table and reset other nodes
                SetInvalidNewName(opNode, 0);
                SetInvalidFolderName(opNode, 0);

                // reset the operation state of the children and parents based on the change
                if (oldState != opNode.OperationType)
                {
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse ||
                        opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                    {
                        ResetChildrenOperation(opNode, false, oldState);
                        ResetDocParents(opNode, oldState);
                    }
                }

                // invalid file replace
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                {
                    // Only a Replace node with a known target file is checked by the handler. A
                    // non-empty answer flags the node invalid.
                    if (opNode.NewFileInVault != null)
                    {
                        statusMessage = this.ValidateReplaceFile(opNode.OriginalFileVersion.File, opNode.NewFileInVault.File);
                        if (statusMessage.Length > 0)
                        {
                            SetInvalidNewName(opNode, 1);
                            SetStatusText(opNode, statusMessage);
                        }
                        else
                        {
                            SetInvalidNewName(opNode, 0);
                            SetInvalidFolderName(opNode, 0);
                        }
                    }

                    // add the node to the replace list
                    AddReplaceNode(opNode);

                    ResetChildrenOperation(opNode, oldState);
                    ResetDocParents(opNode, oldState);
                    // Any earlier text for the node is overwritten with the replacement message,
                    // or with an empty string when the replacement was accepted.
                    SetStatusText(opNode, statusMessage);
                }
                else
                {
                    SetInvalidNewName(opNode, 0);
                    SetInvalidFolderName(opNode, 0);
                    SetStatusText(opNode, opNode.OperationType);
                }
            }

            return statusMessage;
        }

        public string ValidateReplaceFile(File origFile, File newFile)
        {
            return m_correctCopyInterface.ValidateReplaceFile(origFile, newFile);
        }

        /// <summary>
        /// Applies a user-chosen state. Nothing happens when the state is unchanged or fails the
        /// strict support check. The new type is set first, because the checkout calls depend on
        /// it. If the checkout fails the old type is restored and nothing else changes. Otherwise
        /// the flags are cleared, status is set, and each state adjusts its name, path and
        /// checkouts before propagating.
        /// </summary>
        public void SetState(PluginOperationNode opNode, PluginOperationNode.FileOperationType toState, bool includeChildren)
        {
            // check for same state
            if (opNode.OperationType == toState)
            {
                return;
            }

            // check to see that new state is valid for this node
            if (!opNode.IsOperationSupported(toState, true, CopyInterface))
            {
                return;
            }

            PluginOperationNode.FileOperationType oldState = opNode.OperationType;

            opNode.OperationType = toState;

            // A state other than Reuse needs the parent checkout to succeed. Reuse needs the
            // checkout that applies when children are checked out.
            if ((toState != PluginOperationNode.FileOperationType.Reuse && !opNode.CheckOutParentIfReuse()) ||
                (toState == PluginOperationNode.FileOperationType.Reuse && !opNode.CheckOutIfChildrenCheckedOut()))
            {
                // if parent could not be checked out - reset to old state
                opNode.OperationType = oldState;
                return;
            }

            // rapidly set the new state
            SetInvalidNewName(opNode, 0);
            SetInvalidFolderName(opNode, 0);
            SetStatusText(opNode, opNode.OperationType);

            switch (toState)
            {
                case PluginOperationNode.FileOperationType.Copy:
                    // undo any .new checkin by the parent
                    if (opNode.CheckedOutByOperation)
                    {
                        opNode.UndoCheckoutFileForOperation();
                    }
                    // correct the local and vault path for copy
                    if (m_rootVirtualPath != null && m_copyToFolder != m_rootVirtualPath)
                    {
                        opNode.SetVirtualPath(GetCopyToPath(opNode, m_copyToFolder), true);
                    }
                    ApplyPrefixSuffix(opNode);
                    PluginStateChangeAction copyAction = m_correctCopyInterface.GetStateChangeAction(PluginOperationNode.FileOperationType.Copy, opNode);
                    // Doc parents are updated when the handler asks for it, or when the node
                    // leaves Replace. Leaving Replace also forces full propagation to the
                    // children.
                    if (copyAction == PluginStateChangeAction.ResetParents || oldState == PluginOperationNode.FileOperationType.Replace)
                    {
                        ResetDocParents(opNode, oldState);
                    }
                    ResetChildrenOperation(opNode, oldState == PluginOperationNode.FileOperationType.Replace ? true : includeChildren, oldState);
                    break;
                case PluginOperationNode.FileOperationType.Reuse:
                    // reset the new file name and virtual folder
                    opNode.NewFileName = opNode.OriginalFileName;
                    string virtualPath = GetOriginalVirtualPath(opNode);
                    opNode.SetVirtualPath(virtualPath, true);
                    // Leaving Replace forces full propagation to the children here as well;
                    // otherwise the caller's includeChildren decides.
                    ResetChildrenOperation(opNode, oldState == PluginOperationNode.FileOperationType.Replace ? true : includeChildren, oldState);
                    ResetDocParents(opNode, oldState);
                    opNode.UndoCheckOutParent();
                    break;
                case PluginOperationNode.FileOperationType.Ignore:
                    // For Ignore, the handler chooses whether to update the parents, the children
                    // or neither.
                    PluginStateChangeAction action = m_correctCopyInterface.GetStateChangeAction(PluginOperationNode.FileOperationType.Ignore, opNode);
                    if (action == PluginStateChangeAction.ResetParents)
                    {
                        ResetDocParents(opNode, oldState);
                    }
                    else if (action == PluginStateChangeAction.ResetChildren)
                    {
                        ResetChildrenOperation(opNode, oldState);
                    }
                    opNode.UndoCheckOutParent();
                    break;
                case PluginOperationNode.FileOperationType.Replace:
                    // add to replace node list
                    m_replaceNodes.Add(opNode);

                    ResetChildrenOperation(opNode, oldState);
                    ResetDocParents(opNode, oldState);
                    break;
            }
        }

        /// <summary>
        /// True as soon as one node is Copy; an empty list gives false.
        /// </summary>
        public bool CheckForCopy()
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Besides the text, this sets the new-name flag. Replace counts as invalid (1), so
        /// IsDataValid fails until the flag is cleared elsewhere, for example after the replacement
        /// file is validated. Any other type changes nothing.
        /// </summary>
        public void SetStatusText(PluginOperationNode opNode, PluginOperationNode.FileOperationType type)
        {
            switch (type)
            {
                case PluginOperationNode.FileOperationType.Copy:
                    m_invalidNewName[opNode] = 0;
                    m_statusTextTable[opNode.FileVersion] = Utilities.ResourceUtil.GetString("statusBarCopy");
                    break;
                case PluginOperationNode.FileOperationType.Reuse:
                    m_invalidNewName[opNode] = 0;
                    m_statusTextTable[opNode.FileVersion] = Utilities.ResourceUtil.GetString("statusBarReuse");
                    break;
                case PluginOperationNode.FileOperationType.Ignore:
                    m_invalidNewName[opNode] = 0;
                    m_statusTextTable[opNode.FileVersion] = Utilities.ResourceUtil.GetString("statusBarExclude");
                    break;
                case PluginOperationNode.FileOperationType.Replace:
                    m_invalidNewName[opNode] = 1;
                    m_statusTextTable[opNode.FileVersion] = Utilities.ResourceUtil.GetString("statusBarReplace");
                    break;
            }
        }

        /// <summary>
        /// Turns the node's local folder into a vault path and swaps the source root for the
        /// target. Example: local root "C:\Work", LocalPath "C:\Work\A\Sub\g.txt", root "$/A",
        /// target "$/B". The path becomes "$\A\Sub\g.txt", then "$/A/Sub/", then "$/B/Sub/", and
        /// the result is "$/B/Sub". String.Replace is case-sensitive and replaces every occurrence.
        /// </summary>
        public string GetCopyToPath(PluginOperationNode opNode, string folderName)
        {
            string origRoot = m_rootVirtualPath;
            if (!origRoot.EndsWith("/"))
            {
                origRoot += '/';
            }

            if (!folderName.EndsWith("/"))
            {
                folderName = folderName + '/';
            }

            // Only works when LocalPath starts with m_localRootDir; otherwise no "$" vault prefix
            // appears.
            string newPath = opNode.LocalPath.Replace(m_localRootDir, "$");
            newPath = newPath.Substring(0, newPath.LastIndexOf('\\') + 1);
            newPath = newPath.Replace('\\', '/');

            newPath = newPath.Replace(origRoot, folderName);
            newPath = newPath.TrimEnd('/');
            return newPath;
        }

        /// <summary>
        /// Same local-to-vault mapping with no root swap: for the example above it returns
        /// "$/A/Sub". It is used to send Reuse nodes back to their source folder.
        /// </summary>
        public string GetOriginalVirtualPath(PluginOperationNode opNode)
        {
            string origPath = opNode.LocalPath.Replace(m_localRootDir, "$");
            origPath = origPath.Substring(0, origPath.LastIndexOf('\\'));
            origPath = origPath.Replace('\\', '/');
            return origPath;
        }

        /// <summary>
        /// Case-insensitive, segment-by-segment prefix test. Example: "$/A/Sub/" lies under "$/A/",
        /// but "$/AB/" does not, because whole segments are compared. A path with fewer segments
        /// than the root is never inside it.
        /// </summary>
        private bool IsNodeInCone(string opNodePath, string origRoot)
        {
            ArrayList pathSplitArray = CopyUtils.SplitVirtualPath(opNodePath);
            ArrayList rootArray = CopyUtils.SplitVirtualPath(origRoot);
            int index = 0;
            bool isNodeInRoot = true;

            if (pathSplitArray.Count < rootArray.Count)
            {
                isNodeInRoot = false;
            }

            if (isNodeInRoot)
            {
                foreach (string rootFolderName in rootArray)
                {
                    if (String.Compare(rootFolderName, pathSplitArray[index++] as string, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    {
                        isNodeInRoot = false;
                        break;
                    }
                }
            }
            return isNodeInRoot;
        }

        /// <summary>
        /// Moves a node from origRoot to folderName when it passes the strict Copy check. Whether
        /// its name was the automatic default is recorded before the move. After the move that name
        /// is regenerated, so folder-based names and copy numbers match the new location. Both
        /// roots get a trailing '/' so prefix swaps never match part of a segment name.
        /// </summary>
        private void ApplyCopyToFolderChange(PluginOperationNode opNode, string origRoot, string folderName)
        {
            string root = folderName;

            if (!root.EndsWith("/"))
            {
                root = folderName + '/';
            }

            if (!origRoot.EndsWith("/"))
            {
                origRoot = origRoot + '/';
            }

            if (opNode.IsOperationSupported(PluginOperationNode.FileOperationType.Copy, true, CopyInterface))
            {
                string opNodePath;
                bool generatedOld = IsGeneratedNewName(opNode);
                opNodePath = opNode.LocalPath.Replace(m_localRootDir, "$");
                opNodePath = opNodePath.Substring(0, opNodePath.LastIndexOf('\\'));
                opNodePath = opNodePath.Replace('\\', '/');

                if (!opNodePath.EndsWith("/"))
                {
                    opNodePath = opNodePath + '/';
                }

                bool isNodeInRoot = IsNodeInCone(opNodePath, origRoot);
                // When the handler gathers children and the node lies outside the source root,
                // only its last folder name is kept under the target. Example: "$/Lib/Parts/" with
                // target "$/B/" becomes "$/B/Parts".
                if (m_correctCopyInterface.ConifyChildren &&
                    !isNodeInRoot)
                {
                    ArrayList pathSplitArray = CopyUtils.SplitVirtualPath(opNodePath);
                    // Root already ends in "/", so the last segment is appended directly after
                    // it.
                    opNodePath = root + (pathSplitArray[pathSplitArray.Count - 1] as string);
                }
                else
                {
                    opNodePath = opNodePath.Replace(origRoot, root);
                }
                opNodePath = opNodePath.TrimEnd('/');
                opNode.SetVirtualPath(opNodePath, true);

                string statusMessage;
                bool valid = ValidateSelectedFolder(opNode, out statusMessage);
                // An invalid result flags the name as invalid; a valid one refreshes the status
                // text for the current type.
                if (!valid)
                {
                    SetInvalidNewName(opNode, 1);
                }
                else
                {
                    SetStatusText(opNode, opNode.OperationType);
                }
                if (generatedOld)
                {
                    GenerateDefaultNewName(opNode);
                }
            }
        }

        /// <summary>
        /// Validates a typed name and settles the operation type from where it collides. Illegal
        /// characters are checked before emptiness. Any typed extension is replaced with the
        /// original's, so "Pump.doc" or "Pump" for "Gear.txt" both become "Pump.txt". A clash with
        /// another node's new name in the same folder, or with a file in the vault folder, leads to
        /// Reuse or Replace. No clash leads to Copy. A false result comes with a message.
        /// </summary>
        public bool CheckNewColumnName(string newFileName, PluginOperationNode opNode, out string statusMessage)
        {
            // check for illegal characters
            char[] illegalFileChars = {'"', '/', '?', '<', '>', '\\', ':', '*', '|'};

            ArrayList listArray = new ArrayList();
            FileVersion existingFV = null;
            bool replaceOverride = false;
            statusMessage = string.Empty;

            if (newFileName.IndexOfAny(illegalFileChars) != -1)
            {
                statusMessage = string.Format(Utilities.ResourceUtil.GetString("copyContainsIllegalCharacters"), newFileName);
                return false;
            }

            if (newFileName.Length <= 0)
            {
                statusMessage = string.Format(Utilities.ResourceUtil.GetString("copyNoNewFileName"), newFileName);
                return false;
            }

            string origFileExtension = System.IO.Path.GetExtension(opNode.OriginalFileName);
            string newFileExtension = System.IO.Path.GetExtension(newFileName);

            if (newFileExtension.Length > 0)
            {
                newFileName = newFileName.Remove(newFileName.LastIndexOf("."), newFileExtension.Length);
            }
            // An empty array makes TrimEnd strip trailing white space.
            newFileName = newFileName.TrimEnd(new char[] { });
            newFileName = newFileName + origFileExtension;

            FileVersion newNameLocation = null;

            // Clashes inside the list are looked up before vault files, so another node's planned
            // name takes priority. This lookup can also switch other nodes to Copy.
            existingFV = IsInNewNameColumn(opNode, newFileName, out newNameLocation);

            if (existingFV != null)
            {
                replaceOverride = true;
                opNode.NewFileInVault = existingFV;
            }
            else
            {
                // check if file exists in vault
                existingFV = IsInVault(opNode, newFileName.ToLower());
                // only set vault file ref if a replace operation
                if (existingFV != null)
                {
                    opNode.NewFileInVault = existingFV;
                }
            }

            // return either a valid condition or an invalid condition (file name already exists)
            // we must handle the replace case here first
            if (existingFV != null)
            {
                // if same as the original fileversion then this is a reuse
                // ex: file.dwf was renamed to temp.dwf, then back to file.dwf
                if (opNode.FileVersion.MasterId == existingFV.MasterId)
                {
                    if (opNode.IsOperationSupported(PluginOperationNode.FileOperationType.Reuse, true, CopyInterface))
                    {
                        opNode.OperationType = PluginOperationNode.FileOperationType.Reuse;
                        statusMessage = Utilities.ResourceUtil.GetString("statusBarReuse");
                        opNode.SetVirtualPath(opNode.FileVersion.File.ParentFolders[0].FullName, true);
                        opNode.NewFileName = newFileName;
                    }
                }
                // check for circular dependencies
                else if (CopyUtils.ValidateDependencies(opNode, existingFV.MasterId))
                {
                    // check to see if replace is supported
                    if (opNode.IsOperationSupported(PluginOperationNode.FileOperationType.Replace, true, CopyInterface))
                    {
                        opNode.OperationType = PluginOperationNode.FileOperationType.Replace;
                        opNode.NewFileName = newFileName;
                        // Replace is chosen, but with no target file known the user still has to
                        // pick one, so the result is false.
                        if (opNode.NewFileInVault == null)
                        {
                            opNode.NewFileName = newFileName;
                            statusMessage = Utilities.ResourceUtil.GetString("copyDesignReplaceSelectedFile");
                            return false;
                        }
                        else if (replaceOverride)
                        {
                            statusMessage = Utilities.ResourceUtil.GetString("replaceFileFromList");
                        }
                        else
                        {
                            statusMessage = Utilities.ResourceUtil.GetString("replaceFileFromVault");
                        }
                    }
                    else
                    {
                        // return that a replacefile is needed
                        // set this only so the modify from main gui window cell can check for the .name type
                        opNode.NewFileName = newFileName;
                        statusMessage = Utilities.ResourceUtil.GetString("copyDesignReplaceSelectedFile");
                        return false;
                    }
                }
                else
                {
                    statusMessage = Utilities.ResourceUtil.GetString("copyCircularDependencies");
                    return false;
                }
            }
            else // freecell
            {
                // A free name does not take a node out of Replace; it still needs a replacement
                // file selected.
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                {
                    opNode.NewFileName = newFileName;
                    statusMessage = Utilities.ResourceUtil.GetString("copyDesignReplaceSelectedFile");
                    return false;
                }
                else
                {
                    if (opNode.IsOperationSupported(PluginOperationNode.FileOperationType.Copy, true, CopyInterface))
                    {
                        opNode.OperationType = PluginOperationNode.FileOperationType.Copy;
                        statusMessage = Utilities.ResourceUtil.GetString("statusBarCopy");

                        // A folder-name node also renames the copy-to folder. If that folder
                        // already exists the name is rejected. Otherwise every parent-name node
                        // has the old base name swapped for the new one in its current new name.
                        if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.UsingFolderName)
                        {
                            string oldNodeName = System.IO.Path.GetFileNameWithoutExtension(opNode.NewFileName);
                            string newNodeName = System.IO.Path.GetFileNameWithoutExtension(newFileName);
                            bool exists = false;
                            UpdateCopyToFolderWithNodeName(opNode.NewFileName, ref newFileName, false, out exists);
                            if (exists)
                            {
                                opNode.NewFileName = newFileName;
                                statusMessage = Utilities.ResourceUtil.Format("createFolderProjectsExitsError", newNodeName);
                                return false;
                            }
                            else
                            {
                                foreach (PluginOperationNode op in m_copyFiles)
                                {
                                    if (op.CopyNameType == PluginOperationNode.GenCopyFileName.UsingParentName)
                                    {
                                        string newSubFileName = CopyUtils.ReplaceString(op.NewFileName, oldNodeName, newNodeName);
                                        op.NewFileName = newSubFileName;
                                    }
                                }
                            }
                        }

                        opNode.NewFileName = newFileName;
                        opNode.NewFileInVault = null;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Clears both flags first, then applies three checks in order: the path is well formed, it
        /// lies under the handler's base folder, and the node's name is acceptable there. Only the
        /// last check moves the node, so rejected paths leave the virtual path unchanged.
        /// </summary>
        public bool CheckNewFolder(string newFolderPath, PluginOperationNode opNode, out string statusMessage)
        {
            bool valid = true;
            SetInvalidNewName(opNode, 0);
            SetInvalidFolderName(opNode, 0);

            // make sure the directory path is valid
            if (!CopyUtils.ValidateFolderPath(newFolderPath))
            {
                statusMessage = Utilities.ResourceUtil.GetString("invalidFolderName");
                SetInvalidFolderName(opNode, 1);
                valid = false;
            }
            // make sure the directory path is in its cone
            else if (!IsFolderChildOfRoot(newFolderPath))
            {
                statusMessage = Utilities.ResourceUtil.Format("folderOutsideRoot", m_correctCopyInterface.GetBaseFolderName());
                SetInvalidFolderName(opNode, 1);
                valid = false;
            }
            else
            {
                opNode.SetVirtualPath(newFolderPath, true);
                valid = this.ValidateSelectedFolder(opNode, out statusMessage);
                if (!valid)
                {
                    SetInvalidNewName(opNode, 1);
                }
                else
                {
                    SetStatusText(opNode, opNode.OperationType);
                }
            }
            return valid;
        }

        /// <summary>
        /// Case-insensitive prefix test with trailing slashes added to both sides. Example: base
        /// "$/Base" and folder "$/Basement/x" compare as "$/base/" against "$/basement/x/", which
        /// is false, so a partial folder name never counts as inside.
        /// </summary>
        public bool IsFolderChildOfRoot(string folderName)
        {
            string tempBaseRoot = m_correctCopyInterface.GetBaseFolderName();
            folderName = folderName.ToLower();
            tempBaseRoot = tempBaseRoot.ToLower();

            if (!tempBaseRoot.EndsWith("/"))
            {
                tempBaseRoot = tempBaseRoot + '/';
            }
            if (!folderName.EndsWith("/"))
            {
                folderName = folderName + '/';
            }
            return folderName.StartsWith(tempBaseRoot);
        }

        /// <summary>
        /// Returns true on every path; its effects are on the node. A name already used by another
        /// node in the folder records that node's target. A Copy node otherwise gets a vault-unique
        /// number. A Reuse node gets its original name back, and becomes Copy when its new full
        /// path equals its local path.
        /// </summary>
        public bool ValidateSelectedFolder(PluginOperationNode opNode, out string statusMessage)
        {
            statusMessage = string.Empty;
            FileVersion newFileInVault = null;

            // check to see if file is already in the new file name column
            FileVersion existingParents = IsInNewNameColumn(opNode, opNode.NewFileName, out newFileInVault);
            if (existingParents != null)
            {
                opNode.NewFileInVault = newFileInVault;
            }
            else
            {
                // do not allow overwrites of filenames if this is a copy,
                // provide generated copy filename
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    this.CheckFileName(opNode);
                }
                else if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
                {
                    opNode.NewFileName = opNode.OriginalFileName;
                    if (string.Compare(opNode.LocalPath, opNode.FullyQualifiedNewFile, true) == 0)
                    {
                        opNode.OperationType = PluginOperationNode.FileOperationType.Copy;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Finds another node (different FileVersion Id, same virtual path, case-insensitive) whose
        /// new name equals newFileName, and returns that node's FileVersion with its replacement
        /// target in the out parameter. Nodes that are not Copy return on the first hit. For a Copy
        /// node, a node already sharing its current new name is forced to Copy with its replacement
        /// target cleared. After that the search either returns the earlier hit or returns on the
        /// next one. It returns null when nothing matches.
        /// </summary>
        public FileVersion IsInNewNameColumn(PluginOperationNode opNode, string newFileName, out FileVersion newFileInVault)
        {
            newFileInVault = null;
            bool isCopyChecked;
            FileVersion fvExists = null;
            // set copychecked to false if the opnode was not copy checked
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                isCopyChecked = false;
            }
            else
            {
                isCopyChecked = true;
            }

            // check for new name column conflicts
            foreach (PluginOperationNode originalOpNode in m_copyFiles)
            {
                // don't check against the opnode
                if (originalOpNode.FileVersion.Id != opNode.FileVersion.Id)
                {
                    // only check against same virtual path
                    if (String.Compare(originalOpNode.VirtualPath, opNode.VirtualPath, true) == 0)
                    {
                        // using old copy information
                        if (!isCopyChecked &&
                            originalOpNode != opNode &&
                            String.Compare(originalOpNode.NewFileName, opNode.NewFileName, true) == 0)
                        {
                            isCopyChecked = true;
                            originalOpNode.OperationType = PluginOperationNode.FileOperationType.Copy;
                            originalOpNode.NewFileInVault = null;

                            if (fvExists != null)
                            {
                                return fvExists;
                            }
                        }

                        // check the new name column
                        if (fvExists == null &&
                            (String.Compare(newFileName, originalOpNode.NewFileName, true) == 0))
                        {
                            newFileInVault = originalOpNode.NewFileInVault;
                            if (isCopyChecked)
                            {
                                return originalOpNode.FileVersion;
                            }
                            else
                            {
                                fvExists = originalOpNode.FileVersion;
                            }
                        }
                    }
                }
            }
            return fvExists;
        }

        // check for a file in a vault
        private FileVersion IsInVault(PluginOperationNode opNode, string newFileName)
        {
            // Looks for a file by name (case-insensitive) in the node's virtual folder, using the
            // cache. The key is added before the vault query, so a missing folder stays cached as
            // null, and a failed query leaves its entry as null. Any exception is swallowed and
            // gives null.
            try
            {
                // check for any folder parents of this file
                string origFolderName = opNode.VirtualPath;
                if (origFolderName.EndsWith("/"))
                {
                    origFolderName = origFolderName.TrimEnd('/');
                }

                // if copy was checked out, there is no folder yet
                if (!m_filesInFolder.ContainsKey(origFolderName))
                {
                    Folder folder = null;
                    m_filesInFolder.Add(origFolderName, null);
                    if (Folders.FolderPathExists(origFolderName))
                    {
                        folder = Folders.GetFolderByPath(origFolderName);
                        ArrayList fileList = folder.GetFiles(Connectivity.Services.Document.File.Attributes.IncludeLatestVersionFilesOnly);
                        m_filesInFolder[origFolderName] = fileList;
                    }
                }

                ArrayList folderFiles = m_filesInFolder[origFolderName] as ArrayList;
                if (folderFiles == null)
                {
                    return null;
                }
                foreach (File file in folderFiles)
                {
                    if (String.Compare(newFileName, file.Name, true) == 0)
                    {
                        return file.FileVersion;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Picks an unused vault folder beside the root's folder, named after the root file without
        /// extension. When unique file names are required, it starts from the copy-number-2 form.
        /// Example: VirtualPath "$/A/Gear/" has its last '/' at the end, so the one at index 3 is
        /// used, the parent becomes "$/A/", and the first candidate is "$/A/Gear". While the
        /// candidate exists, the copy number rises from the next value. The file name needs a dot
        /// once numbering is used.
        /// </summary>
        private string GenerateNewFolderName(PluginOperationNode rootNode)
        {
            string copyToFolderName = string.Empty;
            string tempSuperiorFolder = string.Empty;

            string copyToFolder = rootNode.VirtualPath;
            string fileName = rootNode.OriginalFileVersion.Name;
            string newFileName = string.Empty;
            int lastDot = 0;
            int copyIndex = 1;

            if (KnowledgeVaults.GetUniqueFileNameRequired())
            {
                lastDot = fileName.LastIndexOf(".");
                newFileName = fileName.Substring(0, lastDot) + string.Format(Utilities.ResourceUtil.GetString("copyDesignSecondCopyNumber"), 2) +
                    fileName.Substring(lastDot, fileName.Length - lastDot);
                copyIndex++;
            }
            else
            {
                newFileName = fileName;
            }

            int lastSlash = copyToFolder.LastIndexOf("/");
            if (lastSlash == copyToFolder.Length - 1)
            {
                lastSlash = copyToFolder.Substring(0, copyToFolder.Length - 1).LastIndexOf("/");
            }

            if (lastSlash == -1)
            {
                tempSuperiorFolder = "$/";
                copyToFolderName = tempSuperiorFolder + System.IO.Path.GetFileNameWithoutExtension(newFileName);
            }
            else
            {
                tempSuperiorFolder = copyToFolder.Substring(0, lastSlash + 1);
                copyToFolderName = tempSuperiorFolder + System.IO.Path.GetFileNameWithoutExtension(newFileName);
            }

            while (Folders.FolderPathExists(copyToFolderName))
            {
                copyIndex++;
                lastDot = fileName.LastIndexOf(".");
                newFileName = fileName.Substring(0, lastDot) + string.Format(Utilities.ResourceUtil.GetString("copyDesignSecondCopyNumber"), copyIndex) +
                    fileName.Substring(lastDot, fileName.Length - lastDot);
                copyToFolderName = tempSuperiorFolder + System.IO.Path.GetFileNameWithoutExtension(newFileName);
            }

            return copyToFolderName;
        }

        /// <summary>
        /// Only Reuse and Copy nodes get names; Ignore and Replace keep theirs. Reuse gets the
        /// original name back. Copy nodes are named from the copy-to folder, from their first
        /// parent's rename, or from the original name with a vault-unique copy number.
        /// </summary>
        private void GenerateDefaultNewName(PluginOperationNode opNode)
        {
            // apply default new names to file names when adding dependencies
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
            {
                opNode.NewFileName = opNode.OriginalFileName;
            }
            // only generate for copy nodes
            else if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                // applies the file name based on the folder name
                if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.UsingFolderName)
                {
                    // Folder-name nodes take the last segment of the copy-to folder as their base
                    // name. Example: copy-to "$/A/Pump/" and original "Gear.txt" give "Pump.txt".
                    string newFileName = string.Empty;
                    int lastSlash = m_copyToFolder.LastIndexOf("/");
                    string tempFolderName = m_copyToFolder;

                    // if folder name ends with slash, it should be ignored and slash before
                    // should be parsed.
                    if (lastSlash == m_copyToFolder.Length - 1)
                    {
                        tempFolderName = m_copyToFolder.Substring(0, m_copyToFolder.Length - 1);
                        lastSlash = tempFolderName.LastIndexOf("/");
                    }

                    // get the copy to folder
                    newFileName = tempFolderName.Substring(lastSlash + 1);

                    string tempFileName = System.IO.Path.GetFileNameWithoutExtension(opNode.OriginalFileName);
                    opNode.NewFileName = CopyUtils.ReplaceString(opNode.OriginalFileName, tempFileName, newFileName);
                }
                // use the root node to generate the file name in this case
                else if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.UsingParentName)
                {
                    // The first parent must already have its new name, because its old-to-new base
                    // name change is copied into this node's original name. Library files pass a
                    // flag to the replacement.
                    PluginOperationNode rootOp = opNode.ParentDependencies[0] as PluginOperationNode;
                    string rootFileOld = System.IO.Path.GetFileNameWithoutExtension(rootOp.OriginalFileName);
                    string rootFileNew = System.IO.Path.GetFileNameWithoutExtension(rootOp.NewFileName);
                    opNode.NewFileName = CopyUtils.ReplaceString(opNode.OriginalFileName, rootFileOld, rootFileNew, 
                        opNode.FileVersion.FileClass == Proxies.Document.DocumentServiceProxy.FileClassification.Library);
                }
                // just apply an increment of 2 for the first copy
                else
                {
                    string tempFileName = opNode.OriginalFileName;
                    // Requiring unique names makes the first copy start at number 2 instead of
                    // reusing the original name. The original name needs a dot in that case.
                    if (KnowledgeVaults.GetUniqueFileNameRequired())
                    {
                        int lastDot = opNode.OriginalFileName.LastIndexOf(".");
                        tempFileName = opNode.OriginalFileName.Substring(0, lastDot) + string.Format(Utilities.ResourceUtil.GetString("copyDesignSecondCopyNumber"), 2) +
                            opNode.OriginalFileName.Substring(lastDot, opNode.OriginalFileName.Length - lastDot);
                    }

                    opNode.NewFileName = tempFileName;

                    CheckFileName(opNode);
                }
            }
        }

        // create a copy name string if a filename already exists
        private void CheckFileName(PluginOperationNode opNode)
        {
            // The counter starts so that the first clash produces 2 when the name still equals the
            // original, and 3 when it already carries 2. The name is rebuilt from the original
            // each round until IsInVault finds no such file in the node's folder. Example:
            // original "Gear.txt" clashing once gives copy number 2, and clashing twice gives 3.
            int copyIndex = 2;
            if (String.Compare(opNode.OriginalFileName, opNode.NewFileName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                copyIndex = 1;
            }
            while (IsInVault(opNode, opNode.NewFileName) != null)
            {
                int lastDot = opNode.OriginalFileName.LastIndexOf(".");
                copyIndex++;
                opNode.NewFileName = opNode.OriginalFileName.Substring(0, lastDot) + string.Format(Utilities.ResourceUtil.GetString("copyDesignSecondCopyNumber"), copyIndex) +
                    opNode.OriginalFileName.Substring(lastDot, opNode.OriginalFileName.Length - lastDot);
            }
        }
    }
}
