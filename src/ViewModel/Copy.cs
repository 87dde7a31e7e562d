/*
 * Holds the working model for a copy-design operation: a flat list of operation nodes, one for
 * each file reached from a root file version, each marked Copy, Reuse, Exclude, Replace or None,
 * together with per-node validity flags and per-master status text for the UI. PreCopy downloads
 * the root into a per-instance temporary directory and then calls PrepareForCopy, which builds the
 * node list through InitializeModelData, generates default new names and checks copy restrictions.
 * User edits enter through SetState, SetOpNodeNewFileName, SetOpNodeNewFolderPath and the
 * CopyToFolder setter. These cascade state changes down to children (ResetChildrenOperation) and
 * up to supporting-documentation parents (ResetDocParents), and recompute names from the prefix,
 * suffix and increment settings and the lazily cached vault folder listings. At commit time
 * GetCopyFiles sorts the nodes through CopyUtils, and AddFileToVault adds or checks in one node at
 * a time with its dependencies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.FileSystem;
using Autodesk.DataManagement.Client.Framework.Vault.Library;
using Connectivity.Common;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Internal.Utils;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;
using FolderPathAbsolute = Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute;
using PropertyValues = Connectivity.Request.Foundation.Currency.PropertyValues;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Copy class.
    /// This has all the data for Copy.
    /// </summary>
    public class Copy
    {
        /// <summary>
        /// Markers stored in m_invalidNewName and m_invalidFolderName. Both invalid markers equal
        /// 1, so IsDataValid only has to look for the value 1 in each table, and any other value
        /// counts as valid there.
        /// </summary>
        private const int ID_VALID = 0;
        private const int ID_INVALID_NEW_FILE_NAME = 1;
        private const int ID_INVALID_NEW_FOLDER_NAME = 1;
        /// <summary>
        /// SIZE_OF_EXTRA_CHARACTERS is the gap IncrementCopyNumber skips between the
        /// prefix+stem+suffix and the copy digits. STEP is added to the parsed copy number.
        /// STARTING_POINT seeds CheckFileName when the new name still equals the original, so the
        /// first renumbered name gets 2 rather than 3.
        /// </summary>
        private const int SIZE_OF_EXTRA_CHARACTERS = 2;
        private const int STEP = 1;
        private const int STARTING_POINT = 1;

        /// <summary>
        /// Flat node list built by InitializeModelData, with index 0 taken as the root. The
        /// documentation and attachment include/exclude methods replace the whole list, and
        /// GetCopyFiles sorts it in place, so indexes are not stable across those calls.
        /// </summary>
        private List<PluginOperationNode> m_copyFiles = new List<PluginOperationNode>();
        /// <summary>
        /// Source root of the copied design. Copy nodes are moved only when m_copyToFolder differs
        /// from it, and GetCopyToPath swaps this prefix for the target folder.
        /// </summary>
        private VirtualFolder m_rootVirtualPath;
        private VirtualFolder m_copyToFolder;
        /// <summary>
        /// Per-instance temporary directory named by a new Guid. Every node's local root is set to
        /// it, and VirtualFolder.FromLocalFolderPath maps local paths below it back to vault
        /// folders.
        /// </summary>
        private DirectoryInfo m_localRootDir;
        /// <summary>
        /// Status text is keyed by the file's MasterId, not by the node, so nodes that share a
        /// master share one status entry and the last write wins.
        /// </summary>
        private Dictionary<long, string> m_statusTextTable = new Dictionary<long, string>();
        private PluginOperationNode m_rootOpNode;
        /// <summary>
        /// Validity tables keyed by node. A missing entry reads as ID_VALID through the getters,
        /// and many methods write the dictionaries directly rather than through the setters.
        /// </summary>
        private Dictionary<PluginOperationNode, int> m_invalidNewName = new Dictionary<PluginOperationNode, int>();       
        private Dictionary<PluginOperationNode, int> m_invalidFolderName = new Dictionary<PluginOperationNode, int>();
        /// <summary>
        /// Nodes put into Replace. ResetChildrenOperation removes a child from this list when it
        /// leaves Replace, and it resets that child's documentation parents only once the list has
        /// become empty.
        /// </summary>
        private List<PluginOperationNode> m_replaceNodes = new List<PluginOperationNode>();
        private bool m_applyPrefix;
        private string m_prefixText = string.Empty;
        private bool m_applySuffix;
        private string m_suffixText = string.Empty;
        private bool m_applyIncrement;
        /// <summary>
        /// Vault file listings per folder, filled on first lookup by FindFileInVault. A null value
        /// records a folder that could not be found. Only InitializeModelData clears it, so files
        /// added to the vault afterwards are not seen by name checks.
        /// </summary>
        private Dictionary<VirtualFolder, List<File>> m_filesInFolder = new Dictionary<VirtualFolder, List<File>>();
        /// <summary>
        /// Maps a node's fully qualified local file to the vault File created for it. It is cleared
        /// at the start of each AddFileToVault call that gets past the early return.
        /// </summary>
        private Dictionary<string, File> m_addedVaultFiles = new Dictionary<string, File>();
        private CircularReferenceManager m_circularReferenceManager;
        private bool m_updatePartNumber = false;
        private bool m_hasCloakedFiles;
        /// <summary>
        /// Null until UniqueFileNameRequired is first read, then cached for the life of the
        /// instance.
        /// </summary>
        private bool? m_uniqueFileNameRequired = null;
        /// <summary>
        /// Filled by callers through RemoveILogicRuleFilePaths and passed as a whole to
        /// RemoveiLogicRules.
        /// </summary>
        private List<string> m_removeiLogicRuleFilePaths = new List<string>();

        /// <summary>
        /// Creates a copy database. 
        /// </summary>
        /// <param name="copyContext">the copy context </param>
        public Copy(CopyContext copyContext)
        {
            // The context must be set before InitializeModelData; with a null context the model is
            // never built and RootNode stays null.
            CopyContext = copyContext;
            m_localRootDir = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Gets the CopyContext.
        /// </summary>
        public CopyContext CopyContext { get; private set; }

        /// <summary>
        /// Gets the Root OperationNode
        /// </summary>
        public PluginOperationNode RootNode
        {
            get { return m_rootOpNode; }
        }

        /// <summary>
        /// Gets the list of confied files(nodes) to copy.
        /// </summary>
        public List<PluginOperationNode> FilesList
        {
            get { return m_copyFiles; }
        }

        /// <summary>
        /// Gets the list of confied files(nodes) to copy as an array
        /// This list can be sent to the copy extensions.
        /// </summary>
        public ArrayList FilesListAsArray
        {
            get
            {
                // A fresh ArrayList on every read. Adding or removing entries does not affect
                // m_copyFiles, but the node objects are the same instances.
                var outArray = new ArrayList(m_copyFiles.Count);
                foreach (var opNode in m_copyFiles)
                    outArray.Add(opNode);
                return outArray;
            }
        }

        /// <summary>
        /// Gets or sets whether or not to update the Part Number udp during copy and checkin with new values.
        /// </summary>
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
        /// Gets/Sets the folder to copy to.
        /// </summary>
        public VirtualFolder CopyToFolder
        {
            get
            {
                return m_copyToFolder;
            }

            set
            {
                // Stores the target and then re-targets every Copy node under a currency change
                // lock. origRoot is the current source root, which ApplyCopyToFolderChange uses to
                // map each node's path from that root into the new folder.
                m_copyToFolder = value;
                var origRoot = m_rootVirtualPath;
                using ((CommonRequestEventsManager.Instance.CreateCurrencyChangeLock()))
                {
                    foreach (var copyFile in m_copyFiles)
                    {
                        if (copyFile.OperationType == PluginOperationNode.FileOperationType.Copy)
                        {
                            ApplyCopyToFolderChange(copyFile, origRoot, m_copyToFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Copy From folder.
        /// </summary>
        public VirtualFolder CopyFromFolder
        {
            get
            {
                return m_rootVirtualPath;
            }

            set
            {
                // VirtualRootFolder is assigned before origRoot is read, so the Copy nodes are
                // re-mapped relative to the newly assigned source folder and the current copy-to
                // folder.
                VirtualRootFolder = value; 
                var origRoot = m_rootVirtualPath;
                using ((CommonRequestEventsManager.Instance.CreateCurrencyChangeLock()))
                {
                    foreach (var copyFile in m_copyFiles)
                    {
                        if (copyFile.OperationType == PluginOperationNode.FileOperationType.Copy)
                        {
                            ApplyCopyToFolderChange(copyFile, origRoot, m_copyToFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the root path of the copy failes from the top node
        /// </summary>
        public VirtualFolder VirtualRootFolder { get { return m_rootVirtualPath; } set { m_rootVirtualPath = value; } }

        /// <summary>
        /// Gets the list of files to remove iLogic rule from.
        /// </summary>
        public List<string> RemoveILogicRuleFilePaths => m_removeiLogicRuleFilePaths;

        /// <summary>
        /// Gets the circular reference manager.
        /// </summary>
        public CircularReferenceManager CircularReferenceManager
        {
            get
            {
                return m_circularReferenceManager;
            }
        }

        /// <summary>
        /// Reads the server setting through RequestWrapper once and caches it in
        /// m_uniqueFileNameRequired; later reads return the cached value.
        /// </summary>
        private bool UniqueFileNameRequired
        {
            get
            {
                if (m_uniqueFileNameRequired == null)
                {
                    m_uniqueFileNameRequired = RequestWrapper.GetUniqueFileNameRequiredRequestWrapper();
                }
                return (bool)(m_uniqueFileNameRequired);
            }
        }

        /// <summary>
        /// Check if the root node needs to be set to invalid folder based on the library-ness.
        /// </summary>
       public void CheckForLibraryRoot()
        {
            // An out-of-cone library root is flagged with an invalid folder, which makes
            // IsDataValid false until a later state or folder change resets the flag.
            if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, m_rootOpNode))
           {
               SetInvalidFolderName(m_rootOpNode, ID_INVALID_NEW_FOLDER_NAME);
               SetStatusText(m_rootOpNode, string.Format(CultureInfo.CurrentCulture, Resource.folderOutsideRoot, RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext)));
           }
        }

        /// <summary>
        /// isValid is a marker rather than a bool: ID_VALID (0) or 1. Any existing value for the
        /// node is overwritten.
        /// </summary>
        public void SetInvalidNewName(PluginOperationNode opNode, int isValid)
        {
            m_invalidNewName[opNode] = isValid;
        }

        /// <summary>
        /// Nodes that were never recorded report ID_VALID.
        /// </summary>
        public int GetInvalidNewName(PluginOperationNode opNode)
        {
            if (!m_invalidNewName.ContainsKey(opNode))
            {
                return ID_VALID;
            }
            return m_invalidNewName[opNode];
        }

        public void SetInvalidFolderName(PluginOperationNode opNode, int isValid)
        {
            m_invalidFolderName[opNode] = isValid;
        }

        public int GetInvalidFolderName(PluginOperationNode opNode)
        {
            if (!m_invalidFolderName.ContainsKey(opNode))
            {
                return ID_VALID;
            }
            return m_invalidFolderName[opNode];
        }

        /// <summary>
        /// True only when neither table contains the value 1 for any node. An empty model is
        /// therefore valid.
        /// </summary>
        public bool IsDataValid()
        {
            return !m_invalidNewName.ContainsValue(ID_INVALID_NEW_FILE_NAME) && !m_invalidFolderName.ContainsValue(ID_INVALID_NEW_FOLDER_NAME);
        }

        /// <summary>
        /// Validate the status message and updates the StatusText if needed.
        /// </summary>
        /// <param name="opNode">The operation node to check</param>
        /// <param name="statusMessage">The status message to check if is valid </param>
        public void SetStatusText(PluginOperationNode opNode, string statusMessage)
        {
            // Overwrites the entry for the node's master. opNode.FileVersion must be non-null.
            m_statusTextTable[opNode.FileVersion.MasterId] = statusMessage;
        }

        /// <summary>
        /// Returns an empty string for a null node or for a master with no recorded status.
        /// </summary>
        public string GetStatusText(PluginOperationNode opNode)
        {
            string statusText = string.Empty;
            if (opNode != null)
            {
                if (m_statusTextTable.ContainsKey(opNode.FileVersion.MasterId))
                {
                    statusText = m_statusTextTable[opNode.FileVersion.MasterId];
                }
            }

            return statusText;
        }

        /// <summary>
        /// Appends without checking for duplicates. SetState(Replace) also appends, so a node can
        /// appear more than once.
        /// </summary>
        public void AddReplaceNode(PluginOperationNode opNode)
        {
            m_replaceNodes.Add(opNode);
        }

        // reuse is only available for file checked in , if any file of the copy digsn is check out, we need to check out its parent
        public void CheckOutParentIfReuse()
        {
            // Lets the wrapper decide, node by node, whether the node's parent must be checked out
            // for the operation.
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                RequestWrapper.CheckOutParentIfReuseRequestWrapper(opNode);
            }
        }

        /// <summary>
        /// Runs the undo-checkout wrapper for every node whatever its operation type; the wrapper
        /// decides whether anything was checked out.
        /// </summary>
        public void UncheckoutFiles()
        {
            foreach (PluginOperationNode childNode in m_copyFiles)
            {
                RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(childNode);
            }
        }

        /// <summary>
        /// Initializes the data model for Copy Design which is used in Copy panel.
        /// </summary>
        /// <param name="fv">The file version to copy</param>
        /// <param name="getLatestRelationships">Whether the relationships of the latest version are used</param>
        /// <param name="relations">The relationships to include</param>
        public void InitializeModelData(FileVersion fv, bool getLatestRelationships, RelationshipOptions relations)
        {
            // Releases the explorer model events and drops cached folder listings so that name
            // checks in a new initialization query the vault again.
            ExplorerModelEventManager.Release();
            m_filesInFolder.Clear();

            if (CopyContext != null)
            {
                //initialze Copy data
                bool includeRD = (relations & RelationshipOptions.IncludeRelatedDocs) != RelationshipOptions.None;
                // includeRD is true when the relationship flags contain IncludeRelatedDocs. A
                // fresh circular-reference manager is created for each initialization and handed
                // to the dependency walk that produces the node list.
                m_circularReferenceManager = new CircularReferenceManager();
                m_copyFiles = RequestWrapper.GetDependentsRequestWrapper(CopyContext, fv, includeRD, getLatestRelationships, this.CircularReferenceManager);
                m_hasCloakedFiles = RequestWrapper.GetHasCloakedFilesRequestWrapper(CopyContext);
                // The first node returned is treated as the root. An empty list would throw here.
                m_rootOpNode = m_copyFiles[0];
                // The source root comes from the context, not from the root node's own folder.
                m_rootVirtualPath = RequestWrapper.GetRootFolderNameRequestWrapper(CopyContext);

                // Local roots are assigned before the copy-to folder is set, because the setter's
                // ApplyCopyToFolderChange derives folder paths from each node's LocalPath relative
                // to m_localRootDir.
                InitializeLocalPaths();

                // check if the master files is library file, if so, copy to is new target folder
                if (RequestWrapper.GetCopyToNewFolderRequestWrapper(CopyContext))
                {
                    // The field is assigned and then passed through the property setter so that
                    // every Copy node is re-targeted to the generated folder.
                    m_copyToFolder = GenerateNewFolderName(m_rootOpNode);
                    CopyToFolder = m_copyToFolder;
                }
                else
                {
                    // The target equals the source, so the Copy nodes stay in their current
                    // folders.
                    m_copyToFolder = m_rootVirtualPath;
                }

                // initialize the file table
                CopyFileVersion(fv);
            }
        }

        /// <summary>
        /// Captured once in InitializeModelData; it is not refreshed afterwards.
        /// </summary>
        public bool HasCloakedFiles
        {
            get
            {            
                return m_hasCloakedFiles;
            }
        }

        /// <summary>
        /// Does nothing before a model has been initialized.
        /// </summary>
        public void MatchName()
        {                                       
            if (RootNode == null)
            {
                return;
            }
            foreach (PluginOperationNode opNode in m_copyFiles)
            {                                    
                RequestWrapper.MatchNameRequestWrapper(CopyContext, opNode);
            }
        }

        public void InitializeLocalPaths()
        {
            // initialize local path
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                // Every node is pointed at this instance's temporary directory.
                RequestWrapper.SetLocalRootDirRequestWrapper(opNode, m_localRootDir.FullName);
            }
        }

        /// <summary>
        /// Updates the copy to folder with the new node name
        /// </summary>
        /// <param name="oldNodeName">Old file name</param>
        /// <param name="newNodeName">New file name</param>
        /// <param name="updateNames">Generate unique name</param>
        /// <param name="folderNameExists">If the new folder name exists or not.</param>
        /// <returns>true if the copy to folder has been renamed</returns> 
        public bool UpdateCopyToFolderWithNodeName(string oldNodeName, ref string newNodeName, bool updateNames, out bool folderNameExists)
        {
            // The copy-to folder is renamed only when its name equals the old node name without
            // extension, compared case-insensitively. Example: copy-to $/Designs/Pump, old
            // Pump.iam, new Valve.iam gives the candidate $/Designs/Valve. If ValidateNewFolder
            // accepts it, the setter re-targets all Copy nodes. Otherwise folderNameExists reports
            // the clash and nothing changes.
            bool folderNameUpdated = false;
            folderNameExists = false;
            // update the copy to folder if the copy to folder is not a result of the predefine rule
            string oldNodeNameWithoutExt = Path.GetFileNameWithoutExtension(oldNodeName);
            string newNodeNameWithoutExt = Path.GetFileNameWithoutExtension(newNodeName);

            String CopyToFolderName = m_copyToFolder.GetFolderName();
            if (string.Compare(CopyToFolderName, oldNodeNameWithoutExt, true) == 0)
            {
                // ReplaceFolderName substitutes the last folder segment with the new node stem.
                VirtualFolder newFolderName = m_copyToFolder.ReplaceFolderName(newNodeNameWithoutExt);
                if (ValidateNewFolder(ref newFolderName, ref newNodeName, updateNames) == true)
                {
                    // Goes through the property setter, so every Copy node is re-targeted under
                    // the currency lock before this method returns.
                    CopyToFolder = newFolderName;
                    folderNameUpdated = true;
                }
                else
                {
                    folderNameExists = true;
                }
            }
            return folderNameUpdated;
        }

        /// <summary>
        /// Either finds a free folder or reports the clash. With updateNames the loop keeps
        /// appending a copy number, starting at 2, to both the node name and the folder until no
        /// folder of that name exists, and returns the adjusted values through the ref parameters.
        /// Without updateNames an existing folder yields false and both inputs are left unchanged.
        /// </summary>
        public bool ValidateNewFolder(ref VirtualFolder newFolderName, ref string newNodeName, bool updateNames)
        {
            int i = 1;
            VirtualFolder folderPath = newFolderName.GetFolderPath();
            string copyDesignNewFileNameWithExt = newNodeName;
            // Each candidate is built from the name as passed in, not from the previous candidate,
            // so the numbers replace one another instead of stacking. When numbering is needed,
            // the name must contain a dot.
            if (updateNames)
            {
                while (RequestWrapper.FolderPathExistsRequestWrapper(newFolderName.FolderPathWithoutEndDelimeter()))
                {
                    i++;
                    int dot = copyDesignNewFileNameWithExt.LastIndexOf(".");
                    newNodeName = copyDesignNewFileNameWithExt.Substring(0, dot) + string.Format(CultureInfo.CurrentCulture, Resource.copyDesignSecondCopyNumber, i) + copyDesignNewFileNameWithExt.Substring(dot, copyDesignNewFileNameWithExt.Length - dot);
                    // The folder takes the numbered name's stem and sits beside the original
                    // candidate within the same parent path.
                    newFolderName = folderPath.AddFolderToPath(Path.GetFileNameWithoutExtension(newNodeName));
                }
            }
            else
            {
                if (RequestWrapper.FolderPathExistsRequestWrapper(newFolderName.FolderPathWithoutEndDelimeter()))
                {
                    return false;
                }
            }
            return true;
        }

        public void AddNodeToStatusTable(PluginOperationNode depNode)
        {
            // Valid entries are only added when missing, so an existing invalid marker survives
            // re-adding the node.
            if (!m_invalidNewName.ContainsKey(depNode))
            {
                m_invalidNewName.Add(depNode, ID_VALID);
            }
            if (!m_invalidFolderName.ContainsKey(depNode))
            {
                m_invalidFolderName.Add(depNode, ID_VALID);
            }
            // if the node has been added
            if (m_statusTextTable.ContainsKey(depNode.FileVersion.MasterId))
            {
                // Any earlier status for this master is dropped first, because Dictionary.Add
                // would throw on an existing key. A node of type None ends up with no status text.
                m_statusTextTable.Remove(depNode.FileVersion.MasterId);
            }

            // Picks the status text that matches the node's current operation type.
            if (depNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                m_statusTextTable.Add(depNode.FileVersion.MasterId, Resource.statusBarCopy);
            }
            else if (depNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
            {
                m_statusTextTable.Add(depNode.FileVersion.MasterId, Resource.statusBarReuse);
            }
            else if (depNode.OperationType == PluginOperationNode.FileOperationType.Exclude)
            {
                m_statusTextTable.Add(depNode.FileVersion.MasterId, Resource.statusBarExclude);
            }
            else if (depNode.OperationType == PluginOperationNode.FileOperationType.Replace)
            {
                m_statusTextTable.Add(depNode.FileVersion.MasterId, Resource.statusBarReplace);
            }
        }

        /// <summary>
        /// Set the data for prefix
        /// </summary>
        /// <param name="applyPrefix">true if the prefix should be applied</param>
        /// <param name="prefixText">the text of the prefix</param>
        public void SetPrefixData(bool applyPrefix, string prefixText)
        {
            // Only stores the setting. Names change only when ApplyPrefixSuffix runs for a node,
            // for example through SetState or SetOperationType.
            m_applyPrefix = applyPrefix;
            m_prefixText = prefixText;
        }

        /// <summary>
        /// Set the data for suffix
        /// </summary>
        /// <param name="applySuffix">true if the suffix should be applied</param>
        /// <param name="suffixText">the text of the suffix</param>
        public void SetSuffixData(bool applySuffix, string suffixText)
        {
            m_applySuffix = applySuffix;
            m_suffixText = suffixText;
        }

        /// <summary>
        /// Set the data for increment
        /// </summary>
        /// <param name="applyIncrement">true if the incremnet shoulde be applied</param> 
        public void SetIncrementData(bool applyIncrement)
        {
            m_applyIncrement = applyIncrement;
        }


        /// <summary>
        /// Apply the prefix suffix and increment number if any changes to these options
        /// </summary>
        /// <param name="opNode">The node to apply the changes to</param>         
        public void ApplyPrefixSuffix(PluginOperationNode opNode)
        {
            // Only Copy nodes are renamed, and only when the context still allows Copy for them.
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                if (!RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Copy, true))
                {
                    return;
                }

                // Nodes named after their parent keep the name GenerateDefaultNewName derived.
                // Here only their status is refreshed and any vault target is cleared.
                if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.ParentFileName)
                {
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                    {
                        SetStatusText(opNode, PluginOperationNode.FileOperationType.Copy);
                        opNode.NewFileInVault = null;
                    }
                    return;
                }

                // The calculated name is set on the node and read back from it, so the loop below
                // starts from whatever the wrapper stored.
                RequestWrapper.SetNewFileNameRequestWrapper(opNode, CalculateNewFileName(opNode));
                
                string newFileName = opNode.NewFileName;

                // An option whose text is empty counts as off. With no effective option, default
                // naming takes over; for plainly named nodes that includes vault renumbering in
                // CheckFileName.
                if ((m_prefixText == string.Empty || m_applyPrefix == false) && (m_suffixText == string.Empty || m_applySuffix == false) && m_applyIncrement == false)
                {
                    GenerateDefaultNewName(opNode);
                    return;
                }

                // Renames until no file with the candidate name exists in the node's vault folder,
                // using the cache that FindFileInVault fills. The branch depends on whether the
                // name carries the copy-design prefix, already starts with the extra-copy prefix,
                // or neither.
                while (FindFileInVault(opNode.VirtualPath, newFileName) != null)
                {
                    string colStr = Resource.copyDesignFileNamePrefix;
                    int indexOfCol = newFileName.IndexOf(colStr);

                    if (indexOfCol != -1)
                    {
                        // Drops the prefix's length from the start of the name and inserts the
                        // extra-copy prefix formatted with copy number 2.
                        newFileName = newFileName.Remove(0, colStr.Length);
                        string colStrCopyExtra = string.Format(CultureInfo.CurrentCulture, Resource.copyDesignExtraCopyFile, 2);
                        newFileName = newFileName.Insert(0, colStrCopyExtra);
                    }
                    else if (newFileName.StartsWith(Resource.copyDesignExtraCopyPrefix))
                    {
                        newFileName = IncrementCopyNumber(newFileName, opNode.OriginalFileName);
                    }
                    else
                    {
                        // IncrementCopyNumber returns an empty string when no digits sit at the
                        // expected position. Example: suffix "_A" on Bracket.ipt gives
                        // Bracket_A.ipt; beginPos is 0+7+2+2 = 11, where the character is 'p', so
                        // the fallback below appends copy number 2.
                        newFileName = IncrementCopyNumber(newFileName, opNode.OriginalFileName);

                        if (newFileName.Equals(string.Empty))
                        {
                            // The fallback starts again from the node's calculated NewFileName,
                            // inserting copy number 2 before its extension.
                            newFileName = opNode.NewFileName.Substring(0, opNode.NewFileName.LastIndexOf(".")) + string.Format(CultureInfo.CurrentCulture, Resource.copyDesignSecondCopyNumber, 2) + Path.GetExtension(opNode.NewFileName);
                        }
                    }
                }                                                

                // The name is committed only if Copy is still supported. The node is forced to
                // Copy, and its vault target is cleared because the new name no longer refers to
                // an existing vault file.
                if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Copy, true))
                {                    
                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                    RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Copy);
                    SetStatusText(opNode, PluginOperationNode.FileOperationType.Copy);    
                    opNode.NewFileInVault = null;                    
                }                
            }                       
        }

        private FileVersion FindFileInVault(VirtualFolder virtualPath, string newFileName)
        {
            // The folder is looked up once; its file list, or null when the folder does not exist,
            // is cached for every later lookup.
            if (!m_filesInFolder.ContainsKey(virtualPath))
            {
                Folder folder = RequestWrapper.GetFolderByPathRequestWrapper(virtualPath.FolderPathWithoutEndDelimeter(),false);
                m_filesInFolder[virtualPath] = folder != null ? RequestWrapper.GetFilesRequestWrapper(folder, File.Attributes.Id, false) : null;
            }

            // A missing, unknown or empty folder means the name is free.
            List<File> filesInFolder = m_filesInFolder[virtualPath];
            if (filesInFolder == null || filesInFolder.Count == 0)
            {
                return null;
            }

            foreach (File file in filesInFolder)
            {
                // Names are compared case-insensitively, so Shaft.IPT collides with shaft.ipt.
                if (string.Compare(file.Name, newFileName, true) == 0)
                {
                    return file.FileVersion;
                }
            }

            return null;
        }

        //generate the new file name based on the existing prefix, suffix and increment settings
        private string CalculateNewFileName(PluginOperationNode opNode)
        {
            // Builds the name from the prefix and suffix settings. Example with prefix "New_",
            // suffix "_v2" and original Frame.iam: both give New_Frame_v2.iam, prefix only
            // New_Frame.iam, suffix only Frame_v2.iam. With neither, the result is the original
            // name, or empty for SimilarFileName nodes.
            string newFileName = string.Empty;

            // The texts are used even when empty; an applied but empty prefix simply adds nothing.
            if (m_applyPrefix && m_applySuffix)
            {
                newFileName = m_prefixText + InsertSuffix(opNode, m_suffixText);
            }
            else if (m_applyPrefix && m_applySuffix == false)
            {
                newFileName = m_prefixText + opNode.OriginalFileName;
            }
            else if (m_applyPrefix == false && m_applySuffix)
            {
                newFileName = InsertSuffix(opNode, m_suffixText);
            }
            else
            {
                // With neither option set, SimilarFileName nodes get an empty name here and rely
                // on GenerateDefaultNewName.
                if (opNode.CopyNameType != PluginOperationNode.GenCopyFileName.SimilarFileName)
                {
                    newFileName = opNode.OriginalFileName;
                }
            }

            // The increment is applied by the wrapper to whatever name the branches above
            // produced, including an empty one.
            if (m_applyIncrement)
            {
                newFileName = RequestWrapper.IncrementFileNameRequestWrapper(newFileName);
            }

            return newFileName;
        }

        // if the current new file name is a generated file name, return true, else false. (e.g if additionId or madID is set, returns false).
        // 1. apply default prefix, subffix and increment data
        // 2. compare the new generate name with the current column smae. If the same, is generated default new name
        public bool IsGeneratedNewName(PluginOperationNode opNode)
        {
            // need to compare the new generated default name with the new name that is set.
            if (m_applySuffix == false && m_applyPrefix == false && m_applyIncrement == false && opNode.CopyNameType == PluginOperationNode.GenCopyFileName.OriginalFileName)
            {
                // Decides whether the current name was generated by trial-generating the default
                // name, reading it and restoring the old name. Only plain OriginalFileName nodes
                // with all options off can qualify; every other case returns false.
                string oldNewFileName = opNode.NewFileName;
                // GenerateDefaultNewName may renumber against the vault contents of the node's
                // current folder, so the result depends on where the node sits.
                GenerateDefaultNewName(opNode);
                string newNewFileName = opNode.NewFileName;
                RequestWrapper.SetNewFileNameRequestWrapper(opNode, oldNewFileName);
                // A case-insensitive match means the user has not typed a custom name.
                if (string.Compare(oldNewFileName, newNewFileName, true, CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
                else
                {
                    // The name may have been generated for the original folder before the node was
                    // moved. The check is repeated there, and both name and path are restored
                    // afterwards.
                    VirtualFolder oldNewPath = opNode.VirtualPath;
                    if (oldNewPath.Equals(opNode.OrigVirtualPath) == false)
                    {
                        RequestWrapper.SetVirtualPathRequestWrapper(opNode, opNode.OrigVirtualPath, false);
                        GenerateDefaultNewName(opNode);
                        newNewFileName = opNode.NewFileName;
                        RequestWrapper.SetNewFileNameRequestWrapper(opNode, oldNewFileName);
                        RequestWrapper.SetVirtualPathRequestWrapper(opNode, oldNewPath, false);
                        if (string.Compare(oldNewFileName, newNewFileName, true, CultureInfo.InvariantCulture) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //removes the document and all its documentation from the copy list
        public void RemoveDocumentation()
        {
            // Replaces the list with the wrapper's result; nodes dropped here lose their per-node
            // state only in that list.
            m_copyFiles = RequestWrapper.RemoveDocumentationRequestWrapper(CopyContext, m_copyFiles);
        }

        /// <summary>
        /// Include the documentaion in the copy list and update the operation state      
        /// </summary>         
        public void IncludeDocumentation()
        {
            // The old count marks where newly appended documentation nodes start. Example: 5 nodes
            // before and 7 after means indexes 5 and 6 are adjusted. When the list was empty
            // beforehand, nothing is adjusted.
            int countBeforeInclude = 0;
            if (m_copyFiles != null)
            {
                countBeforeInclude = m_copyFiles.Count;
            }
            m_copyFiles = RequestWrapper.IncludeDocumentationRequestWrapper(CopyContext, m_copyFiles);
            if (countBeforeInclude != 0 && m_copyFiles.Count > countBeforeInclude)
            {
                for (int i = countBeforeInclude; i < m_copyFiles.Count; i++)
                {
                    PluginOperationNode opNode = m_copyFiles[i];
                    // Each new documentation node follows its children: a Copy child makes it
                    // Copy, a Replace child makes it Exclude. With several such children, the last
                    // one in the list decides.
                    foreach (PluginVersionDependency dep in opNode.ChildDependencies)
                    {
                        if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                        {
                            SetOperationType(opNode, PluginOperationNode.FileOperationType.Copy);
                        }
                        else if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                        {
                            SetOperationType(opNode, PluginOperationNode.FileOperationType.Exclude);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list with the wrapper's result.
        /// </summary>
        public void IncludeAttachments()
        {
            m_copyFiles = RequestWrapper.IncludeAttachmentsRequestWrapper(CopyContext, m_copyFiles);
        }

        public void ExcludeAttachments()
        {
            m_copyFiles = RequestWrapper.ExcludeAttachmentsRequestWrapper(CopyContext, m_copyFiles);
        }

        /// <summary>
        /// True when no node will produce a new file, that is, each node is Reuse or Exclude. An
        /// empty list also returns true.
        /// </summary>
        public bool CheckIfAllReuse()
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.OperationType != PluginOperationNode.FileOperationType.Reuse && opNode.OperationType != PluginOperationNode.FileOperationType.Exclude)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a collection of source nodes that will be affected by a copy operation on this document.
        /// This list does NOT include the root.
        /// This list does NOT include duplicates. 
        /// </summary>
        /// <returns>The nodes</returns>
        public IEnumerable<PluginOperationNode> GetSourceNodesThatWillBeModified()
        {
            // The HashSet removes parents that are reached from several children.
            var nodesOut = new HashSet<PluginOperationNode>();
            foreach (var nodeIter in m_copyFiles)
            {
                PluginOperationNode.FileOperationType operationType = nodeIter.OperationType;
                // Only Copy and Replace change what a parent references, so only their parents are
                // collected.
                if (operationType == PluginOperationNode.FileOperationType.Copy || operationType == PluginOperationNode.FileOperationType.Replace)
                {
                    var parentNodes = RequestWrapper.GetAffectedParents(nodeIter);
                    nodesOut.UnionWith(parentNodes);
                }
            }
            return nodesOut;
        }

        public string SetOpNodeNewFolderPath(PluginOperationNode opNode, string newFolderName)
        {
            string statusMessage = string.Empty;
            // CheckNewFolder moves the node to the new path before validating, so on failure the
            // node keeps the new path together with the error status.
            CheckNewFolder(newFolderName, opNode, out statusMessage);
            if (statusMessage != string.Empty)
            {
                SetStatusText(opNode, statusMessage);
            }
            else
            {                
                // A Copy node's name is regenerated only if it was generated, so the renumbering
                // reflects the new folder while a user-typed name stays untouched.
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    if (IsGeneratedNewName(opNode))
                    {
                        GenerateDefaultNewName(opNode);
                    }

                }                                
                else if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
                {                    
                    // A reused file whose full new file path no longer equals its local path is
                    // switched to Copy.
                    if (string.Compare(opNode.LocalPath, opNode.FullyQualifiedNewFile, true) != 0)
                    {
                        SetState(opNode, PluginOperationNode.FileOperationType.Copy, false);
                    }
                }
            }
            return statusMessage;
        }
                        
        // Process the new file name input, and updates the copydesign node status accordingly
        public string SetOpNodeNewFileName(PluginOperationNode opNode, string newFileName)
        {                                    
            // Validates a typed name and moves the node between states to match it. The original
            // type is captured first because CheckNewColumnName may already call SetState and
            // change it.
            string statusMessage = string.Empty;

            PluginOperationNode.FileOperationType origOpType = opNode.OperationType;
            // CheckNewColumnName can change the node's state, name, path and vault target as a
            // side effect, even when it returns false.
            bool isValid = CheckNewColumnName(newFileName, opNode, out statusMessage);

            // removes the node from replace node list/ file with same name exist etc
            if (!isValid)
            {
                // Invalid input is flagged and its message is shown as the node's status.
                SetInvalidNewName(opNode, ID_INVALID_NEW_FILE_NAME);
                SetStatusText(opNode, statusMessage);

            }
            else
            {
                // A successful check clears the message, so the return value is empty unless
                // replace validation below fills it.
                statusMessage = string.Empty;
                SetInvalidNewName(opNode, ID_VALID);
                if (origOpType != opNode.OperationType)
                {
                    // Only moves into Reuse or Copy trigger the cascade here. The bool overload
                    // decides whether children follow; the documentation parents are re-evaluated
                    // against the original type.
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse ||
                        opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                    {
                        ResetChildrenOperation(opNode, false, origOpType);
                        ResetDocParents(opNode, origOpType);
                    }
                } 


                // go replace status
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                {                 
                    //if type is replace, but new target file is null validate the replace file
                    if (opNode.NewFileInVault != null)
                    {
                        // Checks the chosen vault file against the node's original file. A
                        // non-empty message marks the name invalid; an empty one marks both name
                        // and folder valid.
                        statusMessage = ValidateReplaceFile(opNode.OriginalFileVersion.File, opNode.NewFileInVault.File);

                        if (statusMessage.Length > 0)
                        {
                            SetInvalidNewName(opNode, ID_INVALID_NEW_FILE_NAME);
                            SetStatusText(opNode, statusMessage);
                        }
                        else
                        {
                            SetInvalidNewName(opNode, ID_VALID);
                            SetInvalidFolderName(opNode, ID_VALID);
                        }
                    }

                    // Replace nodes are recorded and their children excluded through the HashSet
                    // overload of ResetChildrenOperation. Status becomes the validation message,
                    // which is empty on success.
                    AddReplaceNode(opNode);                                       
                    ResetChildrenOperation(opNode, origOpType, null);                    
                    ResetDocParents(opNode, origOpType);
                    SetStatusText(opNode, statusMessage);

                }
                else
                {
                    // Non-replace results get the status text of their final type.
                    SetInvalidNewName(opNode, ID_VALID);
                    SetStatusText(opNode, opNode.OperationType);                    
                }
            }

            return statusMessage;
        }

        /// <summary>
        /// Valildate replace file
        /// </summary>
        /// <param name="origFile">The original file.</param>
        /// <param name="newFile">The new file to replace.</param>
        /// <returns>String is properly filled when the file is not valid for replacing.</returns>
        public string ValidateReplaceFile(File origFile, File newFile)
        {
            // Delegates to the wrapper; an empty string means the replacement is acceptable.
            return RequestWrapper.ValidateReplaceFileRequestWrapper(CopyContext, origFile, newFile);
        }

        /// <summary>
        /// Valildate replace file
        /// </summary>
        /// <param name="origFile">(not necessarily exact) The root source file.</param>
        /// <param name="newFile">This is the exact new file in vault - this is the only one that should be used.</param>
        /// <returns>String is properly filled when the file is not valid for replacing.</returns>
        public string ValidateReplaceFile(File origFile, File newFile, Folder folder)
        {
            // Delegates to the two-argument overload, so the result depends only on origFile and
            // newFile.
            return ValidateReplaceFile(origFile, newFile);
        }

        /// <summary>
        /// Changes a node's operation and cascades the consequences. Everything runs under a
        /// currency change lock. Each early return leaves the node's type as it was.
        /// </summary>
        public void SetState(PluginOperationNode opNode, PluginOperationNode.FileOperationType toState, bool includeChildren)
        {            
            using ((CommonRequestEventsManager.Instance.CreateCurrencyChangeLock()))
            {                               
                // this state is alreay set
                if (opNode.OperationType == toState)
                {
                    // Re-setting the current state is a no-op and does not refresh status or
                    // cascade.
                    return;
                }

                // if the state is not supported return
                if (!RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, toState, true))
                {
                    // Targets the context does not allow are ignored silently.
                    return;
                }

                // For an out-of-cone library node, any move other than Copy to Reuse is refused
                // while a parent that is itself an out-of-cone library node is not being copied.
                if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, opNode))
                {
                    if (!(opNode.OperationType == PluginOperationNode.FileOperationType.Copy &&
                        toState == PluginOperationNode.FileOperationType.Reuse))
                    {
                        foreach (PluginOperationNode parentOpNode in opNode.ParentDependencies)
                        {
                            // the library file came ONLY from reuse 
                            if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, parentOpNode) && parentOpNode.OperationType != PluginOperationNode.FileOperationType.Copy)
                            {
                                return;
                            }
                        }
                    }
                }

                // prevState drives the cascades below and is needed to roll back if the checkout
                // checks fail.
                PluginOperationNode.FileOperationType prevState = opNode.OperationType;

                RequestWrapper.SetOperationTypeRequestWrapper(opNode, toState);
                // The new type is set before the checkout checks because they depend on it. For
                // any target other than Reuse the parent must be checked out. For Reuse without
                // includeChildren the children's checkouts must succeed. If the check fails, the
                // previous type is restored.
                if ((toState != PluginOperationNode.FileOperationType.Reuse && !RequestWrapper.CheckOutParentIfReuseRequestWrapper(opNode)) ||
                    (toState == PluginOperationNode.FileOperationType.Reuse && !includeChildren && !RequestWrapper.CheckOutIfChildrenCheckedOutRequestWrapper(opNode)))
                {
                    RequestWrapper.SetOperationTypeRequestWrapper(opNode, prevState);
                    return;
                }

                // After the change is accepted, earlier validation errors are cleared before the
                // state-specific checks re-flag what they find.
                m_invalidNewName[opNode] = ID_VALID;
                m_invalidFolderName[opNode] = ID_VALID;
                SetStatusText(opNode, opNode.OperationType);

                switch (toState)
                {
                    // Copy creates a new file, so an operation checkout of the original is undone.
                    case PluginOperationNode.FileOperationType.Copy:

                        // undo checkout if node is checked out for the operation
                        if (opNode.CheckedOutByOperation == true)
                        {
                            RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(opNode);
                        }

                        // Copies must land inside the base folder. Out-of-cone library nodes and
                        // nodes outside it are flagged; otherwise the node is moved to the copy-to
                        // folder if that differs from the source root.
                        if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, opNode) || IsFolderChildOfRoot(opNode.VirtualPath.ToString()) == false)
                        {
                            m_invalidFolderName[opNode] = ID_INVALID_NEW_FOLDER_NAME;
                            SetStatusText(opNode, string.Format(CultureInfo.CurrentCulture, Resource.folderOutsideRoot, RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext)));
                        }
                        else if (m_rootVirtualPath != null && m_copyToFolder != m_rootVirtualPath)
                        {
                            RequestWrapper.SetVirtualPathRequestWrapper(opNode, GetCopyToPath(opNode, m_copyToFolder), true);
                        }

                        // process the prefix suffix and increment
                        ApplyPrefixSuffix(opNode);
                        // ApplyPrefixSuffix has already run after the path change, so it renames
                        // against the vault contents of the new folder. The context then says
                        // whether documentation parents must be promoted.
                        PluginStateChangeAction doc_action = RequestWrapper.GetStateChangeActionRequestWrapper(CopyContext, opNode.OperationType, opNode);

                        // Documentation parents are reset when the context asks for promotion or
                        // when the node leaves Replace, since Replace had excluded them.
                        if (doc_action == PluginStateChangeAction.PromoteDocAction || prevState == PluginOperationNode.FileOperationType.Replace)
                        {
                            ResetDocParents(opNode, prevState);
                        }
                        //need to reset children operation in case parent is null but child is set to non replace
                        ResetChildrenOperation(opNode, prevState == PluginOperationNode.FileOperationType.Replace ? true : includeChildren, prevState);
                        // Coming from Replace forces includeChildren, so children excluded by the
                        // replacement are re-processed recursively.
                        break;

                    case PluginOperationNode.FileOperationType.Reuse:

                        // Reuse keeps the original file, so name and folder return to the original
                        // values derived from the local path.
                        RequestWrapper.SetNewFileNameRequestWrapper(opNode, opNode.OriginalFileName);
                        RequestWrapper.SetVirtualPathRequestWrapper(opNode, GetOriginalVirtualPath(opNode), true);
                        ResetChildrenOperation(opNode, prevState == PluginOperationNode.FileOperationType.Replace ? true : includeChildren, prevState);
                        ResetDocParents(opNode, prevState);
                        // After children and parents are settled, any parent checkout made for
                        // this node is undone through the wrapper.
                        RequestWrapper.UndoCheckOutParentRequestWrapper(opNode);
                        break;

                    case PluginOperationNode.FileOperationType.Exclude:

                        // undo checkout if node is checked out for the operation
                        if (opNode.CheckedOutByOperation == true)
                        {
                            // Exclude produces nothing, so an operation checkout of the node is
                            // undone.
                            RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(opNode);
                        }

                        // in support file, special handling for parent, need to exclude parent too.
                        PluginStateChangeAction docActionEx = RequestWrapper.GetStateChangeActionRequestWrapper(CopyContext, PluginOperationNode.FileOperationType.Exclude, opNode);
                        // The context decides the direction: promotion re-evaluates documentation
                        // parents, demotion cascades the exclusion to children through the HashSet
                        // overload.
                        if (docActionEx == PluginStateChangeAction.PromoteDocAction)
                        {
                            ResetDocParents(opNode, prevState);
                        }
                        else if (docActionEx == PluginStateChangeAction.DemoteDocAction)
                        {
                            ResetChildrenOperation(opNode, prevState, null);
                        }

                        // Any parent checkout made for this node is undone through the wrapper.
                        RequestWrapper.UndoCheckOutParentRequestWrapper(opNode);

                        break;

                    case PluginOperationNode.FileOperationType.Replace:

                        // undo checkout if node is checked out for the operation
                        if (opNode.CheckedOutByOperation == true)
                        {
                            RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(opNode);
                        }

                        // The replacement is recorded and the children, which will no longer be
                        // referenced, are cascaded to Exclude along with the documentation
                        // parents.
                        m_replaceNodes.Add(opNode);
                        ResetChildrenOperation(opNode, prevState, null);
                        ResetDocParents(opNode, prevState);
                        break;

                    case PluginOperationNode.FileOperationType.None:
                        
                        break;
                }

                // Runs after every accepted change, because the cascade may have left a node that
                // must be copied in another state.
                ResetSubstitutesStatus();
            }
        }

        // Traverses down from opNode calling Reuse for all Links in File Repository
        public void ReuseAllLibraryNodes(PluginOperationNode opNode, HashSet<PluginOperationNode> handledNodes)
        {
            // Walks children depth-first and turns each library node into Reuse. Passing null
            // starts a new visited set; the set prevents shared children and cycles from being
            // processed twice.
            if (handledNodes == null)
            {
                handledNodes = new HashSet<PluginOperationNode>();
            }

            if (handledNodes.Contains(opNode))
            {
                return;
            }

            handledNodes.Add(opNode);

            // SetState is called without includeChildren, so the recursion here, not SetState,
            // reaches the deeper levels.
            if (opNode.OperationType != PluginOperationNode.FileOperationType.Reuse && RequestWrapper.IsLibraryFileRequestWrapper(CopyContext, opNode))
            {
                SetState(opNode, PluginOperationNode.FileOperationType.Reuse, false);
            }
            foreach (PluginVersionDependency dependent in opNode.ChildDependencies)
            {
                ReuseAllLibraryNodes(dependent.OperationNode, handledNodes);
            }
        }
        

        //checks for all nodes which are in reuse state. If the candidate derived from that node is to be copied, removes the reuse operation from that node.
        private void ResetSubstitutesStatus()
        {
            // Any non-Copy node that has a derived parent to be copied is forced to Copy. This
            // calls SetState again, which ends by calling this method once more.
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.OperationType != PluginOperationNode.FileOperationType.Copy &&
                    opNode.HaveDerivedParentToBeCopied)
                {
                    SetState(opNode, PluginOperationNode.FileOperationType.Copy, false);
                }
            }
        }

        /// <summary>
        /// True as soon as one node will be copied.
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
        /// Sets the status text for a type and the matching name flag. Replace sets the name flag
        /// to invalid, so a Replace node blocks IsDataValid until a later check marks it valid.
        /// Type None changes nothing.
        /// </summary>
        public void SetStatusText(PluginOperationNode opNode, PluginOperationNode.FileOperationType type)
        {
            switch (type)
            {
                case PluginOperationNode.FileOperationType.Copy:
                    m_invalidNewName[opNode] = ID_VALID;
                    m_statusTextTable[opNode.FileVersion.MasterId] = Resource.statusBarCopy;
                    break;

                case PluginOperationNode.FileOperationType.Reuse:
                    m_invalidNewName[opNode] = ID_VALID;
                    m_statusTextTable[opNode.FileVersion.MasterId] = Resource.statusBarReuse;
                    break;

                case PluginOperationNode.FileOperationType.Exclude:
                    m_invalidNewName[opNode] = ID_VALID;
                    m_statusTextTable[opNode.FileVersion.MasterId] = Resource.statusBarExclude;
                    break;

                case PluginOperationNode.FileOperationType.Replace:
                    m_invalidNewName[opNode] = ID_INVALID_NEW_FILE_NAME;               
                    m_statusTextTable[opNode.FileVersion.MasterId] = Resource.statusBarReplace;
                    break;
            }
        }

        /// <summary>
        /// Derives the node's folder from its local path below m_localRootDir, then replaces the
        /// source-root part with folderName. With the local tree mirroring the vault below the
        /// temporary root, Designs\Pump\Parts maps to $/Designs/Pump/Parts, and swapping root
        /// $/Designs/Pump for $/Designs/Pump2 yields $/Designs/Pump2/Parts.
        /// </summary>
        public VirtualFolder GetCopyToPath(PluginOperationNode opNode, VirtualFolder folderName)
        {
            // get copy to path absolute            
            VirtualFolder folderPath = VirtualFolder.FromLocalFolderPath(Path.GetDirectoryName(opNode.LocalPath), m_localRootDir.FullName);
            // ChangePath maps the folder from m_rootVirtualPath into folderName.
            folderPath = folderPath.ChangePath(m_rootVirtualPath, folderName);
            return folderPath;
        }
        
        //returns the original virtual path from the original local path
        public VirtualFolder GetOriginalVirtualPath(PluginOperationNode opNode)
        {            
            // Uses the same derivation as GetCopyToPath without remapping. This is valid because
            // LocalPath keeps pointing at the downloaded original while the virtual path changes.
            VirtualFolder folderPath = VirtualFolder.FromLocalFolderPath(Path.GetDirectoryName(opNode.LocalPath), m_localRootDir.FullName);                                       
            return folderPath;
        }
        
        /// <summary>
        /// Validates a typed new name and moves the node into the state it implies: Reuse when the
        /// name points at the node's own file, Replace when it points at another existing file,
        /// Copy when it is free. It returns false with a message when the name cannot be used, and
        /// true otherwise.
        /// </summary>
        public bool CheckNewColumnName(string newFileName, PluginOperationNode opNode, out string statusMessage)
        {
            // The characters that are rejected in a file name.
            const string illegalChars = @"""/?<>\:*|";
            FileVersion fileInVault = null;

            bool hasReplaceNodeWithSameName = false;
            statusMessage = string.Empty;

            // Any rejected character fails at once with the name shown in the message.
            if (newFileName.IndexOfAny(illegalChars.ToCharArray()) != -1)
            {
                string colContainsIllegalMessage = string.Format(CultureInfo.CurrentCulture, Resource.copyContainsIllegalCharacters, newFileName);
                statusMessage = colContainsIllegalMessage;
                return false;
            }

            // An empty entry is rejected before any extension handling.
            if (newFileName.Length <= 0)
            {
                string colContainsIllegalMessage = string.Format(CultureInfo.CurrentCulture, Resource.copyNoNewFileName, newFileName);
                statusMessage = colContainsIllegalMessage;
                return false;
            }

            //check if file name starts with a dot
            string fileExt = Path.GetExtension(opNode.OriginalFileName);
            // The typed extension is stripped and the original one re-appended, so the extension
            // cannot be changed. Example: original Shaft.ipt and typed "Axle .stp" gives "Axle "
            // trimmed to Axle, then Axle.ipt.
            string newFileExt = Path.GetExtension(newFileName);
            if (newFileExt.Length > 0)
            {
                // Only the final extension is removed, starting at the last dot.
                newFileName = newFileName.Remove(newFileName.LastIndexOf("."), newFileExt.Length);
            }
            newFileName = newFileName.TrimEnd();
            // A name that was only an extension or spaces, such as ".ipt", is empty at this point
            // and is rejected.
            if (newFileName.Length <= 0)
            {
                string colContainsIllegalMessage = string.Format(CultureInfo.CurrentCulture, Resource.copyNoNewFileName, newFileName);
                statusMessage = colContainsIllegalMessage;
                return false;
            }

            newFileName += fileExt;

            FileVersion newFileInVault;
            // Other rows come first: another node in the same folder already using this new name
            // takes precedence over the vault.
            fileInVault = IsInNewNameColumn(opNode, newFileName, out newFileInVault);
            if (fileInVault != null)
            {
                hasReplaceNodeWithSameName = true;
                opNode.NewFileInVault = fileInVault;
            }
            else
            {
                // The vault folder is searched second. Lowercasing does not change the outcome
                // because FindFileInVault compares case-insensitively.
                fileInVault = FindFileInVault(opNode.VirtualPath, newFileName.ToLower());
                if (fileInVault != null)
                {
                    opNode.NewFileInVault = fileInVault;
                }
            }

            // next, for a check in, just go to reuse status
            if (fileInVault != null)
            {
                // The name points at this node's own file, so the node can only be reused, placed
                // in that file's first vault folder.
                if (opNode.FileVersion.MasterId == fileInVault.MasterId)
                {                    
                    if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Reuse, true))
                    {
                        SetState(opNode, PluginOperationNode.FileOperationType.Reuse, false);
                        statusMessage = Resource.statusBarReuse;
                        // The path is set to the first parent folder reported for the vault file.
                        RequestWrapper.SetVirtualPathRequestWrapper(opNode, VirtualFolder.FromVirtualFolderPath(opNode.FileVersion.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0].FullName), true);
                        RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                    }
                    else
                    {                                               
                        statusMessage = Resource.duplicateNewFileName;
                        return false;
                    }
                }
                else
                {                    
                    // Replacing with another file is refused when CopyUtils.ValidateDependencies
                    // fails for that master, which is reported with the circular-dependency
                    // message.
                    if (CopyUtils.ValidateDependencies(opNode, fileInVault.MasterId))
                    {
                        // Replace must be allowed by the context. Otherwise the name is kept but
                        // reported as an invalid replacement.
                        if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Replace, true))
                        {
                            SetState(opNode, PluginOperationNode.FileOperationType.Replace, false);
                            RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                            // Without an attached vault version the node is in Replace but the
                            // replacement still has to be selected, so the check fails.
                            if (opNode.NewFileInVault == null)
                            {                                
                                RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                                statusMessage = Resource.copyDesignReplaceSelectedFile;
                                return false;
                            }
                            else
                            {
                                // The message tells whether the replacement came from another row
                                // in the list or from the vault.
                                if (hasReplaceNodeWithSameName)
                                {
                                    statusMessage = Resource.replaceFileFromList;
                                }
                                else
                                {
                                    statusMessage = Resource.replaceFileFromVault;
                                }
                            } 
                        }
                        else
                        {                            
                            RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                            statusMessage = Resource.copyDesignInvalidReplaceFile;                            
                            return false;
                        }
                    }
                    else
                    {
                        statusMessage = Resource.copyCircularDependencies;
                        return false;
                    }
                }
            }
            else
            {
                // A free name cannot serve a Replace node; it stays in Replace and waits for a
                // file to be selected.
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                {                                        
                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                    statusMessage = Resource.copyDesignReplaceSelectedFile;
                    return false;
                }

               // A free name means a new copy. SetState may refuse, for example through the
               // library guard or a failed checkout, so the resulting type is checked afterwards.
               if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Copy, true))
                {
                    SetState(opNode, PluginOperationNode.FileOperationType.Copy, false);
                    if (opNode.OperationType != PluginOperationNode.FileOperationType.Copy)
                    {
                        RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                        opNode.NewFileInVault = null;
                        statusMessage = Resource.copyDesignCannotChangeParentToCopyForRename;
                        return false;
                    }

                    statusMessage = Resource.statusBarCopy;

                    // if the file name has been changed, the copy to folder should be changed as well
                    if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.SimilarFileName)
                    {
                        // The stems of the current and typed names drive the folder rename and the
                        // renaming of files named after their parent.
                        string oldName = Path.GetFileNameWithoutExtension(opNode.NewFileName);
                        string newName = Path.GetFileNameWithoutExtension(newFileName);
                        bool folderNameExists = false;
                        // updateNames is false, so an existing target folder is reported instead
                        // of numbered. On success the CopyToFolder setter re-targets every Copy
                        // node, including this one, before the new name is set below.
                        UpdateCopyToFolderWithNodeName(opNode.NewFileName, ref newFileName, false, out folderNameExists);
                        if (folderNameExists)
                        {
                            // if the similar filename option is used, then the folder name will be changed as well.
                            // it is possible that the new folder name is existed, if so report to the user and do not update the color
                            RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                            // The typed name is kept on the node, but the clash is reported with
                            // the stem of the new name.
                            statusMessage = string.Format(CultureInfo.CurrentCulture, Resource.createFolderProjectsExitsError, newName);
                            return false;
                        }
                        else
                        {
                            // update the name of similar file names.
                            foreach (PluginOperationNode tempOpNode in m_copyFiles)
                            {
                                // Files named after their parent get the old stem replaced by the
                                // new one. Example: renaming Pump.iam to Valve.iam turns Pump.idw
                                // into Valve.idw.
                                if (tempOpNode.CopyNameType == PluginOperationNode.GenCopyFileName.ParentFileName)
                                {
                                    string fileName = FileSystemRequest.ReplaceString(tempOpNode.NewFileName, oldName, newName);
                                    RequestWrapper.SetNewFileNameRequestWrapper(tempOpNode, fileName);
                                }                               
                            }                          
                        }
                    }
                  
                  
                    // An out-of-cone library node outside the base folder is flagged invalid, yet
                    // the name is still accepted and true is returned.
                    if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, opNode) && !IsFolderChildOfRoot(opNode.VirtualPath.ToString()))
                    {
                        m_invalidFolderName[opNode] = ID_INVALID_NEW_FOLDER_NAME;                        
                        SetStatusText(opNode, string.Format(CultureInfo.CurrentCulture, Resource.folderOutsideRoot, RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext)));
                    }                    
                    // The name is committed last, and the vault target is cleared because a copy
                    // creates a new file.
                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, newFileName);
                    opNode.NewFileInVault = null;                                        
                }
            }

            return true;
        }     
        
        //if the folder exists in the new name column, or in vault. Return false.It does NOT check the folder name.
        public bool CheckNewFolder(string newFolderPath, PluginOperationNode opNode, out string statusMessage)
        {
            // Both flags are reset and the node is moved to the new path before any check, so a
            // failed check leaves the node at the new path with the error recorded.
            bool result = true;
            m_invalidNewName[opNode] = ID_VALID;
            m_invalidFolderName[opNode] = ID_VALID;                       
            // The typed string becomes the node's virtual path immediately.
            RequestWrapper.SetVirtualPathRequestWrapper(opNode, VirtualFolder.FromVirtualFolderPath(newFolderPath), true);

            // Syntax is checked first and the base-folder rule second. Either failure marks only
            // the folder invalid.
            if (CopyUtils.ValidateFolderPath(newFolderPath) == false)
            {
                statusMessage = Resource.invalidFolderName;
                m_invalidFolderName[opNode] = ID_INVALID_NEW_FOLDER_NAME;
                result = false;
            }
            else if (IsFolderChildOfRoot(newFolderPath) == false)
            {
                // The message names the context's base folder.
                statusMessage = string.Format(CultureInfo.CurrentCulture, Resource.folderOutsideRoot, RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext));
                m_invalidFolderName[opNode] = ID_INVALID_NEW_FOLDER_NAME;
                result = false;
            }
            else
            {
                // ValidateSelectedFolder returns true on every path shown, reporting problems
                // through the flags and the message instead. The false branch marks the name
                // invalid.
                result = ValidateSelectedFolder(opNode, out statusMessage);
                if (result == false)
                {
                    m_invalidNewName[opNode] = ID_INVALID_NEW_FILE_NAME;
                }
                else
                {
                    SetStatusText(opNode, opNode.OperationType);
                }
            }

            return result;
        }

        /// <summary>
        /// check if a folder is a nested folder of the root folder
        /// </summary>
        /// <param name="folderName">The path with the new root folder name</param>
        /// <returns>True/false if a folder is a nested folder of the root folder</returns>
        public bool IsFolderChildOfRoot(String folderName)
        {
            // The folder passes when it is equal to or below the base folder given by the context.
            VirtualFolder rootFolderName = RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext);
            VirtualFolder folder = VirtualFolder.FromVirtualFolderPath(folderName);
            return folder.IsEqualOrSubFolderOf(rootFolderName, true);            
        }

        /// <summary>
        /// Validate the process of the selected folder
        /// </summary>            
        /// <returns>True/false if the selected folder is valid</returns>
        public bool ValidateSelectedFolder(PluginOperationNode opNode, out string statusMessage)
        {                       
            // Re-checks a node's name against its new folder. Problems are reported through
            // m_invalidNewName and statusMessage, and the method returns true on every path.
            statusMessage = String.Empty;
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
            {                
                // Replace nodes are re-validated against whatever file exists under their name in
                // the new folder.
                CheckReplaceFile(opNode, out statusMessage);
            }
            else
            {                               
                FileVersion newFileInVault;
                // Another row with the same new name in this folder takes precedence; its vault
                // target is adopted.
                FileVersion fileInVault = IsInNewNameColumn(opNode, opNode.NewFileName, out newFileInVault);           
                if (fileInVault != null)
                {
                    opNode.NewFileInVault = newFileInVault;
                }
                else
                {
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                    {
                        // Copy nodes are renumbered against the vault contents of the new folder.
                        CheckFileName(opNode);        
                    }
                    else if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
                    {                        
                        // Reuse nodes keep their original name; if the new location differs from
                        // the local path, they must become copies.
                        RequestWrapper.SetNewFileNameRequestWrapper(opNode, opNode.OriginalFileName);
                        if (string.Compare(opNode.LocalPath, opNode.FullyQualifiedNewFile, true) != 0)
                        {
                            SetState(opNode, PluginOperationNode.FileOperationType.Copy, false);
                        }
                    }
                }
            }
                                                        
            return true;
        }

        public FileVersion IsInNewNameColumn(PluginOperationNode opNode, string newFileName, out FileVersion newFileInVault)
        {
            // Looks for another node in the same folder that already uses newFileName and returns
            // its FileVersion, or null. The same node's vault target comes back through
            // newFileInVault.
            newFileInVault = null;
            bool emptyNewNameCorrect;
            FileVersion firstFileWithSameName = null;

            // For Copy nodes the search also frees the node's current name. The first other node
            // found holding that name is forced to Copy and its vault target is cleared. Other
            // node types return on the first match.
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {                
                emptyNewNameCorrect = false;
            }
            else
            {                
                emptyNewNameCorrect = true;
            }


            // check if there is a duplicate new name in the column
            foreach (PluginOperationNode node in m_copyFiles)
            {                
                // Rows with the same FileVersion Id or in a different folder are ignored.
                if (node.FileVersion.Id != opNode.FileVersion.Id && node.VirtualPath.Equals(opNode.VirtualPath))
                {
                    if (!emptyNewNameCorrect && node != opNode && string.Compare(node.NewFileName, opNode.NewFileName, true) == 0)
                    {                                              
                        // Once the current name has been handed back to a node, a match remembered
                        // earlier can be returned. Example with current A.ipt renamed to B.ipt:
                        // node X holds A.ipt and node Y holds B.ipt; whichever order they come in,
                        // X becomes Copy and Y's version is returned.
                        emptyNewNameCorrect = true;                       
                        RequestWrapper.SetOperationTypeRequestWrapper(node, PluginOperationNode.FileOperationType.Copy);
                        node.NewFileInVault = null;

                        if (firstFileWithSameName != null)
                        {
                            return firstFileWithSameName;
                        } 
                    }

                    // Only the first node matching the new name is recorded, along with its vault
                    // target.
                    if (firstFileWithSameName == null && string.Compare(newFileName, node.NewFileName, true) == 0)
                    {
                        newFileInVault = node.NewFileInVault;

                        if (emptyNewNameCorrect)
                        {                               
                            return node.FileVersion;
                        }
                        else
                        {                            
                            firstFileWithSameName = node.FileVersion;
                        }
                    }                        
                }
            }
            // Reached when the current name was never found among other rows; returns the first
            // match, or null.
            return firstFileWithSameName;
        }

        /// <summary>
        /// Does all the necessary pre-copy actions.
        /// </summary>
        /// <param name="fv">FileVersion of the item to copy</param>
        /// <param name="copyContext">The context of the copy</param>
        /// <param name="restrictionText">the returned text of why the file is restricted</param>
        /// <param name="getLatestRelations">Whether the relationships of the latest version are used</param>
        /// <returns>False if the file could not be downloaded, otherwise true</returns>
        public bool PreCopy(FileVersion fv, CopyContext copyContext, out string restrictionText, bool getLatestRelations)
        {
            // Null on return means no restriction was reported.
            restrictionText = null;

            // The root file is downloaded flat into the temporary root, not into a mirrored folder
            // structure.
            string fullFileName = m_localRootDir.FullName + Path.DirectorySeparatorChar + fv.Name;
            FileResolutionSettings settings = new FileResolutionSettings();
            // IgnoreResolve is set in the download settings for this root file.
            settings.IgnoreResolve = true;

            try
            {
                RequestWrapper.DownloadFileVersionRequestWrapper(fv, fullFileName, VaultUtils.CommandMultiSiteSyncProvider, settings);
            }
            catch (MultiSyncException)
            {
                // A multi-site sync failure aborts before the model is built and returns false.
                return false;
            }

            // Builds the model and checks restrictions while the downloaded file is present. The
            // restriction text is returned to the caller even though the method itself returns
            // true.
            restrictionText = PrepareForCopy(fv, fullFileName, getLatestRelations);

            // Only the downloaded root file is removed here; the temporary directory stays until
            // DeleteLocalDirectory.
            FileInfo fi = new FileInfo(fullFileName);
            if (fi.Exists)
            {
                FileSystemRequest.DeleteLocalFile(fi);
            }

            return true;
        }

        public List<PluginOperationNode> GetCopyFiles()
        {
            // Sorts m_copyFiles in place before it is handed out.
            SortOperationNodes();
            List<PluginOperationNode> list = null;
            // In break-link mode, auto-published documentation nodes are left out of the returned
            // list and any operation checkout they hold is undone. m_copyFiles itself keeps them.
            bool isBreakLinkMode = BreakLinkCmdsCache.Instance.BreakLink(CommandId.CopyDesign);
            if (isBreakLinkMode)
            {
                list = new List<PluginOperationNode>();
                foreach (PluginOperationNode opNode in m_copyFiles)
                {
                    if (RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(opNode))
                    {
                        if (opNode.CheckedOutByOperation)
                        {
                            RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(opNode);
                        }
                    }
                    else
                    {
                        list.Add(opNode);
                    }
                }
            }
            else
            {
                // Outside break-link mode the caller receives m_copyFiles itself, not a copy.
                list = m_copyFiles;
            }
            return list;
        }

        /// <summary>
        /// Adds the operation node to the vault.
        /// If the node isn't selected and doesn't depend on something that's selected then does not add, just returns true
        /// If something goes wrong with the copy or checkin returns false.
        /// </summary>
        /// <param name="opNode">The op node to add</param>
        /// <param name="mapProjectNodeUsed">The mapping of nodes to projects if the docs is in a project</param>
        /// <returns>True on success, false on error</returns>
        public bool AddFileToVault(PluginOperationNode opNode, Dictionary<PluginOperationNode, string> mapProjectNodeUsed, CopyFileWithBehavior CopyFileWithBehavior)
        {
            // Adds one node to the vault: copies become new files, and nodes checked out by the
            // operation are checked in with updated references. It returns true in every path
            // shown, including when no folder could be obtained.
            bool copyResult = true;
            bool isBreakLinkMode = BreakLinkCmdsCache.Instance.BreakLink(CommandId.CopyDesign);

            // Nodes that are neither copied nor checked out by the operation are left untouched.
            if (opNode.OperationType != PluginOperationNode.FileOperationType.Copy && !opNode.CheckedOutByOperation)
            {
                return copyResult;
            }
            m_addedVaultFiles.Clear();


            // prepare the dependecy and file lincensing for check in/copy
            List<PluginVersionDependency> dependencies = opNode.ChildDependencies;
            // depList feeds the add path and childRefIds the check-in path; both hold one
            // dependency per child reference.
            List<FileVersion.Dependency> depList = new List<FileVersion.Dependency>();

            // Sized to every child. In the copy branch excluded children are skipped, so trailing
            // slots can stay null.
            FileVersion.Dependency[] childRefIds = new FileVersion.Dependency[opNode.ChildDependencies.Count];

            if (!opNode.CheckedOutByOperation)
            {
                int count = 0;
                foreach (PluginVersionDependency dep in dependencies)
                {
                    // Excluded children get no reference in the new copy.
                    if (dep.OperationNode.OperationType != PluginOperationNode.FileOperationType.Exclude)                    
                    {
                        FileVersion templateFile = null;                        
                        string virtualPath;
                        // A replaced child with a chosen target is referenced through the
                        // replacement file, located in that file's first vault folder.
                        if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Replace && dep.OperationNode.NewFileInVault != null)                        
                        {                                                        
                            templateFile = dep.OperationNode.NewFileInVault;
                            Folder folder = dep.OperationNode.NewFileInVault.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];
                            virtualPath = folder.FullName + "/" + dep.OperationNode.NewFileInVault;
                        }
                        else
                        {                                                        
                            // Other children are referenced at their own planned virtual path.
                            // After being added earlier, that is their new vault version and
                            // folder.
                            templateFile = dep.OperationNode.FileVersion;
                            virtualPath = dep.OperationNode.VirtualPathPlusFileVersionName;                      
                        }

                        childRefIds[count++] = new FileVersion.Dependency(opNode.FileVersion, dep.OperationNode.FileVersion, dep.ManualAdd, dep.LinkType, dep.RefId, dep.PathChanged, virtualPath);
           
                        FileVersion.Dependency pathToAdd = new FileVersion.Dependency(opNode.FileVersion, templateFile, dep.ManualAdd, dep.LinkType, dep.RefId, dep.PathChanged, virtualPath);

                        // In break-link mode, manually added dependencies on auto-published
                        // documentation are left out.
                        if (dep.ManualAdd && isBreakLinkMode)
                        {
                            if (!RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(dep.OperationNode))
                            {
                                depList.Add(pathToAdd);
                            }
                        }
                        else
                        {
                            depList.Add(pathToAdd);
                        }
                    }
                }
            }
            else
            {
                int count = 0;
                // has been sorted, gurenteed the child has been check in before the parents
                foreach (PluginVersionDependency dep in dependencies)
                {
                    // For a checked-out parent, replaced or excluded children with a vault target
                    // are redirected to it. This overwrites the child node's FileVersion for all
                    // later uses.
                    if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Replace || dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Exclude)
                    {
                        if (dep.OperationNode.NewFileInVault != null)
                        {
                            dep.OperationNode.FileVersion = dep.OperationNode.NewFileInVault;
                        }
                    }
                    childRefIds[count++] = new FileVersion.Dependency(opNode.FileVersion, dep.OperationNode.FileVersion, dep.ManualAdd, dep.LinkType, dep.RefId, dep.PathChanged, dep.OperationNode.VirtualPathPlusFileVersionName);
                }
            }

            // Creates any missing folders of the node's virtual path. If no folder is obtained,
            // nothing is added but true is still returned.
            Folder folderToSaveTo = GetAndCreateFolder(opNode.VirtualPath);

            if (folderToSaveTo != null)
            {
                // The version comment is formatted with the source file's name and version number.
                string comments = string.Format(CultureInfo.CurrentCulture, Resource.copyComment, opNode.FileVersion.Name, opNode.FileVersion.VersionNumber);
                File masterFile = null;

                // A local file already added during this call is not added a second time.
                if (m_addedVaultFiles.ContainsKey(opNode.FullyQualifiedNewFile))
                {
                    masterFile = m_addedVaultFiles[opNode.FullyQualifiedNewFile];
                }
                else
                {
                    // BOM data is prepared with the option to update part numbers from the new
                    // values.
                    BOMData bomData = RequestWrapper.UpdateBOMDataRequestWrapper(opNode, m_updatePartNumber, m_copyFiles);

                    if (opNode.CheckedOutByOperation)
                    {                       
                        // The local file is uploaded only when its checksum differs from the
                        // checked-out vault version; otherwise an empty path is passed to the
                        // check-in.
                        FileIdentity fileIdentity = FileIdentityCacheService.Cache.GetFileIdentity(new FolderPathAbsolute(opNode.FullyQualifiedNewFile), false);
                        FileIdentity.Identity correctIdentity = fileIdentity.GetCorrectIdentity(false);

                        RequestWrapper.CheckinFileVersionWithDependenciesRequestWrapper(opNode.FileVersion.File, string.Empty,
                            false,  correctIdentity.Checksum != opNode.FileVersion.Checksum ? opNode.FullyQualifiedNewFile : string.Empty, 
                            childRefIds, bomData, false, false, isBreakLinkMode);
                        
                        // After check-in the node no longer counts as checked out by the
                        // operation.
                        opNode.CheckedOutByOperation = false;
                        masterFile = opNode.FileVersion.File;
                    }
                    else
                    {                       
                        Folder folder = folderToSaveTo;
                        // When the node maps to a project, its path is appended to the comment. A
                        // path under the local root is rewritten in vault form: with LocalRootDir
                        // C:\T\x, C:\T\x\Designs\p.ipj becomes $/Designs/p.ipj.
                        if (mapProjectNodeUsed.ContainsKey(opNode))
                        {
                            string projName = mapProjectNodeUsed[opNode];
                            if (!projName.IsNullOrEmpty() && !opNode.LocalRootDir.IsNullOrEmpty())
                            {
                                if (projName.StartsWith(opNode.LocalRootDir))
                                {
                                    projName = projName.Replace(opNode.LocalRootDir, "$");
                                    projName = projName.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                                }
                            }
                            comments = comments + " (" + projName + ")";
                        }

                        // When the handler is supplied, it performs the add and must set
                        // masterFile through the ref parameter. Otherwise the wrapper adds the
                        // file with the original file class and hidden flag.
                        if (CopyFileWithBehavior != null)
                        {
                            CopyFileWithBehaviorEventArgs e = new CopyFileWithBehaviorEventArgs(opNode, folder, comments, depList.ToArray(), bomData, false);
                            CopyFileWithBehavior(null, ref masterFile, e);
                        }
                        else
                        {                            
                            masterFile = RequestWrapper.AddFileRequestWrapper(folder, opNode.FullyQualifiedNewFile, comments,
                                depList.ToArray(), bomData, opNode.FileVersion.FileClass, opNode.FileVersion.File.Hidden);
                        }

                        // Records the new file so a second request for the same local file reuses
                        // it.
                        m_addedVaultFiles[opNode.FullyQualifiedNewFile] = masterFile;
                        // Outside break-link mode the new version's visualization attachment
                        // status is set to Skip.
                        if (!isBreakLinkMode)
                        {
                            RequestWrapper.SetDesignVisualizationAttachmentStatusRequestWrapper(masterFile.FileVersion, DesignVisualizationAttachmentStatus.Skip);
                        }
                    }
                    // masterFile must be non-null here, including after a handler has run.
                    masterFile.FileVersion.BOMData(bomData);
                }

                // From now on the node refers to its new vault version and the folder it was saved
                // to, so parents processed later reference the new file.
                opNode.FileVersion = masterFile.FileVersion;
                RequestWrapper.SetVirtualPathRequestWrapper(opNode, VirtualFolder.FromVirtualFolderPath(folderToSaveTo.FullName), false);                
            }

            return copyResult;
        }

        /// <summary>
        /// Downloads each node's chosen vault target into the local mirror of every folder it lives
        /// in, skipping files already present. It returns true as soon as a download throws a
        /// multi-site sync error, leaving the rest undone, and false after everything is done.
        /// </summary>
        public bool DownloadNewFiles()
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.NewFileInVault != null)
                {                    
                    Folder[] parentFolders = opNode.NewFileInVault.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
                    foreach (Folder folder in parentFolders)
                    {
                        // The vault root "$" is mapped onto the temporary directory. Example:
                        // $/Lib/Std with local root C:\T\g gives C:\T\g\Lib\Std\ plus the node's
                        // new name.
                        string localPath = folder.FullName.Replace("$", this.m_localRootDir.FullName);
                        localPath = localPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                        localPath = localPath + Path.DirectorySeparatorChar;
                        string newLocalFile = localPath + opNode.NewFileName;

                        if (!System.IO.File.Exists(newLocalFile))
                        {
                            try
                            {
                                RequestWrapper.DownloadFileVersionRequestWrapper(opNode.NewFileInVault, newLocalFile, (VaultUtils.CommandMultiSiteSyncProvider));
                            }
                            catch (MultiSyncException)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the whole per-instance temporary tree through the wrapper.
        /// </summary>
        public void DeleteLocalDirectory()
        {
            RequestWrapper.DeleteLocalDirectoryRequestWrapper(m_localRootDir);
        }

        public List<List<FileVersion.Path>> FindDuplicates(ref ArrayList rrList)
        {
            // Only the new names of Copy nodes can collide with existing vault files.
            List<string> fileList = new List<string>();
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    fileList.Add(opNode.NewFileName);
                }
            }
            string[] fileNames = fileList.ToArray();                       
            // One path group per name, holding the latest-version vault paths that already use it.
            List<List<FileVersion.Path>> dupList = RequestWrapper.GetLatestVersionPathsByNamesRequestWrapper(fileNames);
            // rrList is created only when groups exist; otherwise the caller's value stays
            // untouched.
            if (dupList.Count > 0)
            {
                rrList = new ArrayList();
                // Walks backwards so that RemoveAt does not shift the groups still to be visited.
                // Restriction reasons are therefore added in reverse group order.
                for (int i = dupList.Count - 1; i >= 0; i--)
                {
                    List<FileVersion.Path> paths = dupList[i];
                    if (paths.Count > 0)
                    {
                        StringBuilder s = new StringBuilder();
                        s.Append(Resource.duplicateRestrictionReason);
                        s.Append(Environment.NewLine);                                                
                        foreach (FileVersion.Path path in paths)
                        {
                            s.Append(path.VirtualPath);
                            s.Append(Environment.NewLine);                            
                        }
                        // The reason lists a heading and then every clashing path on its own line,
                        // keyed by the first path.
                        rrList.Add(new RestrictionReasonPair(paths[0].VirtualPath, s.ToString()));
                    }
                    else
                    {
                        // Empty groups are dropped so that the returned list only holds real
                        // clashes.
                        dupList.RemoveAt(i);
                    }
                }
            }
            
            return dupList;
        }

        public void SetNewFileName(Dictionary<FileVersion, string> versionToNewNames)
        {
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                // Only Copy nodes whose FileVersion appears in the map are renamed.
                if (versionToNewNames.ContainsKey(opNode.FileVersion) && opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, versionToNewNames[opNode.FileVersion]);
                }
            }
        }

        /// <summary>
        /// Turns a node into a Reuse of the given project file, placed in that file's first vault
        /// folder.
        /// </summary>
        public void SetProjectNode(FileVersion projectFile, PluginOperationNode opNode)
        {       
            opNode.OriginalFileName = projectFile.Name;            
            RequestWrapper.SetNewFileNameRequestWrapper(opNode, projectFile.Name);
            RequestWrapper.SetVirtualPathRequestWrapper(opNode, VirtualFolder.FromVirtualFolderPath(projectFile.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0].FullName), true);
            opNode.NewFileInVault = projectFile;
            opNode.FileVersion = projectFile;
            RequestWrapper.SetLocalRootDirRequestWrapper(opNode, opNode.LocalRootDir);
            RequestWrapper.SetOperationTypeRequestWrapper(opNode, PluginOperationNode.FileOperationType.Reuse);

            // Other nodes' available operations may depend on this node, so they are recalculated
            // across the whole list.
            RequestWrapper.RecalculateAvailableOperationsRequestWrapper(CopyContext, m_copyFiles, opNode);

            // Re-runs default naming and status for every node, so names that were typed earlier
            // are overwritten by generated defaults.
            CopyFileVersion(m_rootOpNode.FileVersion);
            SetInvalidNewName(opNode, ID_VALID);
        }

        public void SetOpNodeNewFileName(PluginOperationNode opNode)
        {
            // Auto-published documentation children take their parent's new name plus their own
            // extension. Example: parent Pump.iam and child Pump.dwf give Pump.iam.dwf, validated
            // through the two-argument overload.
            if (opNode.OperationType != PluginOperationNode.FileOperationType.Replace)
            {
                foreach (PluginVersionDependency dependency in opNode.ChildDependencies)
                {
                    PluginOperationNode depNode = dependency.OperationNode;
                    if (RequestWrapper.IsAutoPublishingDocumentationRequestWrapper(depNode))
                    {
                        SetOpNodeNewFileName(depNode, opNode.NewFileName + Path.GetExtension(depNode.FileVersion.Name));
                    }
                }
            }
        }

        public void SetState(PluginOperationNode opNode, bool includeChildren)
        {
            // Toggles a node: Copy and Reuse swap with each other; Exclude and Replace go to Copy
            // when allowed, otherwise to Reuse; None stays.
            switch (opNode.OperationType)
            {
                case PluginOperationNode.FileOperationType.Copy:
                    SetState(opNode, PluginOperationNode.FileOperationType.Reuse, includeChildren);
                    break;

                case PluginOperationNode.FileOperationType.Reuse:                    
                    SetState(opNode, PluginOperationNode.FileOperationType.Copy, includeChildren);
                    break;

                case PluginOperationNode.FileOperationType.Exclude:
                case PluginOperationNode.FileOperationType.Replace:
                    if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Copy, true))
                    {
                        SetState(opNode, PluginOperationNode.FileOperationType.Copy, includeChildren);
                    }
                    else if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Reuse, true))
                    {
                        SetState(opNode, PluginOperationNode.FileOperationType.Reuse, includeChildren);
                    }
                    break;

                case PluginOperationNode.FileOperationType.None:                   
                    break;
            }
        }

        public string GetStateChangeRestriction(PluginOperationNode opNode)
        {
            string restriction = RequestWrapper.GetOperationStateRestrictionRequestWrapper(CopyContext, opNode.OperationType, opNode);
            // Without a restriction from the context, a node outside the base folder is checked
            // for whether its toggle target, Reuse for Copy and Copy otherwise, is allowed.
            if (restriction == null && !opNode.VirtualPath.IsEqualOrSubFolderOf(RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext), true))
            {
                PluginOperationNode.FileOperationType targetState = PluginOperationNode.FileOperationType.Copy;
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    targetState = PluginOperationNode.FileOperationType.Reuse;
                }
                // If the toggle target is not allowed, the toolTipCannotChangeCOI text becomes the
                // restriction.
                if (!RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, targetState, true))
                {
                    restriction = Connectivity.Explorer.Document.Resource.toolTipCannotChangeCOI;
                }
            }
            return restriction;
        }

        public void SetInvalidNodes(List<List<FileVersion.Path>> dupList)
        {            
            foreach (List<FileVersion.Path> paths in dupList)
            {
                if (paths.Count > 0)
                {
                    // Each group is matched by the file name of its first path against every
                    // node's new name, case-insensitively.
                    FileVersion.Path path = paths[0];
                    foreach (PluginOperationNode opNode in m_copyFiles)
                    {
                        if (string.Compare(path.File.Name, opNode.NewFileName, true) == 0)
                        {
                            // Only nodes that would write or point at that name, Copy and Replace,
                            // are flagged with the duplicate message.
                            if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy || opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                            {                                
                                m_invalidNewName[opNode] = ID_INVALID_NEW_FILE_NAME;
                                m_statusTextTable[opNode.FileVersion.MasterId] = Resource.duplicateNewFileName;
                            }
                        }
                    }
                }
            }
        }

        public string GetDataLossWarning(List<PluginOperationNode> copyList, out List<PluginStatus> warningsList)
        {
            warningsList = null;
            string restriction = null;
            
            // Only parents of replaced children can lose data. With none, null is returned and
            // warningsList stays null.
            Dictionary<File, PluginOperationNode> replacedParents = CopyUtils.GetParentsOfReplacedChildren(copyList);

            if (replacedParents.Count > 0)
            {
                restriction = RequestWrapper.GetDataLossWarningsRequestWrapper(CopyContext, new List<PluginOperationNode>(replacedParents.Values), out warningsList);
            }
            return restriction;
        }

        public List<PluginOperationNode> GetCopyNodesWithiLogic()
        {
            List<PluginOperationNode> opNodesWithiLogic = new List<PluginOperationNode>();
            // Returns the Copy nodes whose iLogicRuleStatus property reads "InUse". Every failed
            // lookup returns the empty list.
            if (m_copyFiles == null || m_copyFiles.Count <= 0)
            {
                return opNodesWithiLogic;
            }
            List<IEntity> entList = new List<IEntity>();
            Dictionary<long, PluginOperationNode> dictOpNodes = new Dictionary<long, PluginOperationNode>();
            foreach (PluginOperationNode opNode in m_copyFiles)
            {
                if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                {
                    entList.Add(opNode.FileVersion);
                    // Nodes are keyed by FileVersion Id, so two Copy nodes sharing an Id would
                    // throw here.
                    dictOpNodes.Add(opNode.FileVersion.Id, opNode);
                }
            }
            if (entList.Count <= 0)
            {
                return opNodesWithiLogic;
            }
            // Without this property definition there is nothing to check.
            PropertyDefinition propdef = CachedPropertyList.GetPropertyDefinition("iLogicRuleStatus");
            if (propdef == null)
            {
                return opNodesWithiLogic;
            }
            List<PropertyDefinition> pdList = new List<PropertyDefinition>() { propdef };
            PropertyValues pVals = RequestWrapper.GetPropertyValuesWrapper(entList, pdList);
            if (pVals == null || pVals.GetValues() == null || pVals.GetValues().Count <= 0)
            {
                return opNodesWithiLogic;
            }
            List<PropertyItem> propItems = new List<PropertyItem>();            
            foreach (PropertyValue pValue in pVals.GetValues())
            {
                // Property values are matched back to nodes through the entity iteration id, which
                // corresponds to FileVersion.Id.
                propItems.Add(new PropertyItem(pValue.Entity.EntityIterationId, pValue.PropertyDefinition, pValue.Value));
            }
            if (propItems.Count <= 0)
            {
                return opNodesWithiLogic;
            }      
            foreach (PropertyItem propItem in propItems)
            {
                // The comparison is case-sensitive, and null values are skipped.
                if (propItem.Value != null && string.Compare("InUse", propItem.Value.ToString()) == 0 && dictOpNodes.ContainsKey(propItem.ObjectID))
                {
                    opNodesWithiLogic.Add(dictOpNodes[propItem.ObjectID]);
                }
            }
            return opNodesWithiLogic;
        }

        public Dictionary<string, string> RemoveiLogicRules()
        {
            Dictionary<string, string> successFailDict = new Dictionary<string, string>();
            // With no paths, an empty result is returned without calling the wrapper.
            if (m_removeiLogicRuleFilePaths != null && m_removeiLogicRuleFilePaths.Count > 0)
            {
                successFailDict = RequestWrapper.RemoveiLogicRules(m_removeiLogicRuleFilePaths);
            }
            return successFailDict;
        }

        /// <summary>
        /// Resets the operation of the dependents previously controlled by the given operation node.
        /// </summary>
        /// <param name="opNode">The node with new ref</param>
        /// <param name="includeChildren">The include children.</param>
        /// <param name="prevState">State of the previous.</param>
        private void ResetChildrenOperation(PluginOperationNode opNode, bool includeChildren, PluginOperationNode.FileOperationType prevState)
        {
            //  When changing a node to Reuse, try to check it out so that the children can be handled
            //  separately. If the check out fails, include all children
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
            {
                // Decides whether a node's children must follow it. For a Reuse node, children are
                // forced to follow when the node cannot be checked out: it is checked out or
                // cloaked and not by this operation, or checkout is not allowed.
                if (opNode.CheckedOutByOperation == false && (opNode.FileVersion.File.IsCheckedOutOrCloaked == true || opNode.CheckoutAllowed == false))
                {
                    includeChildren = true;
                }

                // if any of the file is out of cone, it has to recursively convert to copy, then use include children
                else if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, opNode))
                {
                    // Out-of-cone library nodes always take their children with them.
                    includeChildren = true;
                }
                else if (includeChildren == false)
                {
                    //  If there is one child that is not reused, we must check out this node, since other nodes in the reuse branch will depend
                    //  on this one, but we do not implicitly use it
                    bool otherForceableChildren = false;
                    // If any child is not reused, the reused node has to be checked out so that
                    // its references can be rewritten. The checkout is attempted only in that
                    // case.
                    foreach (PluginVersionDependency dep in opNode.ChildDependencies)
                    {
                        if (dep.OperationNode.OperationType != PluginOperationNode.FileOperationType.Reuse)
                        {
                            otherForceableChildren = true;
                            break;
                        }
                    }

                    if (otherForceableChildren == true)
                    {
                        try
                        {                            
                            // A refused checkout forces the children to follow the node.
                            bool allowed =  RequestWrapper.CheckOutFileForOperationRequestWrapper(opNode, true);
                            if (allowed == false)
                            {
                                includeChildren = true;
                            }
                        }
                        catch (Exception)
                        {
                            // A failed checkout is rolled back and handled like a refusal.
                            RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(opNode);
                            includeChildren = true;
                        }
                    }
                }
            }

            //  If set to include children, reprocess all children.
            if (includeChildren)
            {
                // The HashSet overload applies the node's new type recursively to all non-cloaked
                // descendants.
                ResetChildrenOperation(opNode, prevState, null);
            }
            //  If we don't reprocess children, we need to explicitly work with them if the
            //  parent was on a reuse path.
            else if (prevState == PluginOperationNode.FileOperationType.Replace || prevState == PluginOperationNode.FileOperationType.Exclude)
            {
                // Without a cascade, only nodes leaving Replace or Exclude adjust their direct
                // children, with different rules for supporting documentation and for other files.
                bool isSupport = RequestWrapper.IsSupportingDocumentationRequestWrapper(CopyContext, opNode.FileVersion);
                foreach (PluginVersionDependency dep in opNode.ChildDependencies)
                {
                    if (isSupport)
                    {
                        //  Only promote support files with non-reuse nodes.
                        if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy && RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, dep.OperationNode, opNode.OperationType, false))
                        {
                            //if the child has been copied, and all other parents has not been copied, promot the child
                            bool allOtherParentNotCopied = true;
                            // A child of a copied documentation node is promoted only when none of
                            // its parents is supporting documentation left in Reuse.
                            foreach (PluginOperationNode opNodeChildParent in dep.OperationNode.ParentDependencies)
                            {
                                if (RequestWrapper.IsSupportingDocumentationRequestWrapper(CopyContext, opNodeChildParent.FileVersion) && opNodeChildParent.OperationType == PluginOperationNode.FileOperationType.Reuse)
                                {
                                    allOtherParentNotCopied = false;
                                    break;
                                }
                            }

                            if (allOtherParentNotCopied)
                            {
                                SetOperationType(dep.OperationNode, opNode.OperationType);
                            }
                        }
                    }
                    else
                    {
                        //  Make sure not to copy this child node..
                        if (dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Exclude && RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, dep.OperationNode, opNode.OperationType, false))
                        {
                            // Children that were excluded take the node's type, if allowed, so
                            // they are not left out of the copy.
                            SetOperationType(dep.OperationNode, opNode.OperationType);
                            SetStatusText(dep.OperationNode, dep.OperationNode.OperationType);
                        }
                    }
                }
            }
        }

        private string IncrementCopyNumber(string newFileName, string originalFileName)
        {
            string numberStr = string.Empty;
            int beginPos;
            // Finds the copy digits in newFileName and increases them by STEP. When the
            // copy-design prefix is in use, the digits follow the extra-copy prefix.
            if ((m_applyPrefix) && (m_prefixText.Equals(Resource.copyDesignFileNamePrefix)))
            {
                beginPos = Resource.copyDesignExtraCopyPrefix.Length;
            }
            else
            {
                int prefixLength = (m_applyPrefix) ? m_prefixText.Length : 0;
                int suffixLength = (m_applySuffix) ? m_suffixText.Length : 0;
                // Otherwise the digits start after prefix, original stem, suffix and two extra
                // characters. Example: prefix "P_", original Gear.ipt gives 2+4+0+2 = 8, so in a
                // name such as P_Gear-(3).ipt the 3 at index 8 becomes 4.
                beginPos = prefixLength + originalFileName.Substring(0, originalFileName.LastIndexOf(".")).Length + suffixLength + SIZE_OF_EXTRA_CHARACTERS;
            }

            int position;
            position = beginPos;
            // Collects consecutive digits; the original start position is kept for the
            // replacement.
            while (Char.IsDigit(newFileName[beginPos]))
            {
                numberStr += newFileName[beginPos++].ToString();
            }
            if (numberStr.Length > 0)
            {
                // The number is parsed and incremented, then put back in the same place; 9 becomes
                // 10 and the name grows by a character.
                int newNumber = int.Parse(numberStr) + STEP;
                newFileName = newFileName.Remove(position, numberStr.Length);
                newFileName = newFileName.Insert(position, newNumber.ToString());
                return newFileName;
            }

            // An empty string tells the caller that no digits were found.
            return string.Empty;
        }

        /// <summary>
        /// Initializes the File table. The files information is very useful during copy design script.
        /// </summary>
        /// <param name="fileVersion"></param>
        private void CopyFileVersion(FileVersion fileVersion)
        {
            // Fills in default names and status for every node. The root cannot be reused when it
            // is not the latest checked-in version or is checked out or cloaked.
            if (CopyContext != null)
            {                
                // if  the file is not checked in or file is on 0 master, the root cannot be reused
                if (m_rootOpNode.FileVersion.VersionNumber != m_rootOpNode.FileVersion.File.MaxCheckedInVersionNumber || m_rootOpNode.FileVersion.File.IsCheckedOutOrCloaked == true)
                {
                    RequestWrapper.SetOperationSupportedRequestWrapper(m_rootOpNode, PluginOperationNode.FileOperationType.Reuse, false);
                }

                foreach (PluginOperationNode opNode in m_copyFiles)
                {
                    // Default naming runs before the status entry is written, so the status
                    // reflects the node's current type.
                    GenerateDefaultNewName(opNode);
                    AddNodeToStatusTable(opNode);                    
                }
            }
        }

        private void SortOperationNodes()
        {            
            CopyUtils.SortOperationNodes(m_copyFiles);            
        }

        /// <summary>
        /// Inserts before the last dot, or appends when there is none. Example: Base.Plate.ipt with
        /// _R gives Base.Plate_R.ipt.
        /// </summary>
        private string InsertSuffix(PluginOperationNode opNode, string suffix)
        {
            string originalFileName = opNode.OriginalFileName;
            int position = originalFileName.LastIndexOf(".");
            if (position != -1)
            {
                return originalFileName.Insert(position, suffix);
            }
            return originalFileName.Insert(originalFileName.Length, suffix);
        }

        private bool IsFileCheckedOutByCopyDesign(PluginOperationNode opNode)
        {
            return  opNode.CheckedOutByOperation;
        }

        private Folder GetAndCreateFolder(VirtualFolder virtualPath)
        {
            Folder folder = null;

            // Returns the existing folder directly when the full path is already in the vault.
            folder = RequestWrapper.GetFolderByPathRequestWrapper(virtualPath.FolderPathWithoutEndDelimeter(), false);
            if (folder == null)
            {
                // find the exists folder and push the rest of the folder to the folder path
                Stack stackFolders = new Stack();
                List<VirtualFolder> folders = virtualPath.GetSubFolderPaths();
                string folderPath = string.Empty;
                // Walks the sub-folder paths from the last entry back, pushing the names of
                // missing folders until it reaches a path that exists.
                for (int i = folders.Count - 1; i >= 0; i--)
                {
                    VirtualFolder t_folder = folders[i];
                    folderPath = t_folder.FolderPathWithoutEndDelimeter();
                    if (RequestWrapper.FolderPathExistsRequestWrapper(folderPath))
                    {
                        break;
                    }

                    stackFolders.Push(t_folder.GetFolderName());
                }

                // get the exist folder and add nested folder to it
                Folder t_folder1 = RequestWrapper.GetFolderByPathRequestWrapper(folderPath);
                // Enumerating the Stack replays the names in reverse push order. Each one is
                // created inside the folder made just before, with the library flag inherited from
                // its parent.
                foreach (string tfolderName in stackFolders)
                {
                    t_folder1 = RequestWrapper.AddFolderRequestWrapper(t_folder1, tfolderName, t_folder1.IsLibrary);
                }

                folder = t_folder1;
            }

            return folder;
        }

        private void ResetChildrenOperation(PluginOperationNode opNode, PluginOperationNode.FileOperationType prevState, HashSet<PluginOperationNode> handledNodes)
        {
            // Recursively pushes a parent's new type down to its non-cloaked descendants. The
            // shared visited set stops shared children and cycles from being processed twice.
            if (handledNodes == null)
            {
                handledNodes = new HashSet<PluginOperationNode>();
            }

            if (handledNodes.Contains(opNode))
            {
                return;
            }

            handledNodes.Add(opNode);

            foreach (PluginVersionDependency dep in opNode.ChildDependencies)
            {
                if (dep.OperationNode.FileVersion.File.Cloaked == false)
                {
                    bool updateFolderAndFile = true;
                    PluginOperationNode.FileOperationType oldType = dep.OperationNode.OperationType;

                    // Under a replaced or excluded parent, a child becomes Exclude only if every
                    // parent is Replace, Exclude or supporting documentation; one parent still
                    // using it keeps it.
                    if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace || opNode.OperationType == PluginOperationNode.FileOperationType.Exclude)
                    {                        
                        bool canExclude = true;
                        foreach (PluginOperationNode parentOpNode in dep.OperationNode.ParentDependencies)
                        {
                            if (parentOpNode.OperationType != PluginOperationNode.FileOperationType.Replace && parentOpNode.OperationType != PluginOperationNode.FileOperationType.Exclude && !RequestWrapper.IsSupportingDocumentationRequestWrapper(CopyContext, parentOpNode.FileVersion))
                            {
                                canExclude = false;
                                break;
                            }
                        }
                        if (canExclude)
                        {     
                            RequestWrapper.SetOperationTypeRequestWrapper(dep.OperationNode, PluginOperationNode.FileOperationType.Exclude);
                            // Under a replaced parent, the child's status shows the Replace text,
                            // which also marks its name invalid.
                            if (opNode.OperationType == PluginOperationNode.FileOperationType.Replace)
                            {                               
                                SetStatusText(dep.OperationNode, PluginOperationNode.FileOperationType.Replace);
                            }
                        }
                    }
                    else
                    {
                        PluginOperationNode.FileOperationType newType = opNode.OperationType;
                        // Otherwise the child takes the parent's type if the context allows it. An
                        // excluded child that cannot be copied falls back to Reuse.
                        bool isSupported = RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, dep.OperationNode, newType, false);

                        // an excluded child that cannot be copied is reused instead
                        if (!isSupported && dep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Exclude && newType == PluginOperationNode.FileOperationType.Copy)
                        {
                            newType = PluginOperationNode.FileOperationType.Reuse;
                            isSupported = RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, dep.OperationNode, newType, false);
                        }

                        if (isSupported)
                        {                        
                            RequestWrapper.SetOperationTypeRequestWrapper(dep.OperationNode, newType);

                            SetStatusText(dep.OperationNode, dep.OperationNode.OperationType);


                            if (newType == PluginOperationNode.FileOperationType.Copy)
                            {
                                // A child becoming a copy gives up any operation checkout.
                                if (dep.OperationNode.CheckedOutByOperation == true)
                                {
                                    RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(dep.OperationNode);
                                }
                                // Out-of-cone library children keep their original folder, are
                                // flagged invalid and skip the flag reset below.
                                if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, dep.OperationNode))
                                {
                                    RequestWrapper.SetVirtualPathRequestWrapper(dep.OperationNode, dep.OperationNode.OrigVirtualPath, false);
                                    m_invalidFolderName[dep.OperationNode] = ID_INVALID_NEW_FOLDER_NAME;
                                    SetStatusText(dep.OperationNode, string.Format(CultureInfo.CurrentCulture, Resource.folderOutsideRoot, RequestWrapper.GetBaseFolderNameRequestWrapper(CopyContext)));
                                    updateFolderAndFile = false;
                                }
                                else
                                {
                                    // Other copied children move into the copy-to folder and are
                                    // renamed by the prefix and suffix settings.
                                    if (m_copyToFolder != m_rootVirtualPath)
                                    {
                                        RequestWrapper.SetVirtualPathRequestWrapper(dep.OperationNode, GetCopyToPath(dep.OperationNode, m_copyToFolder), true);
                                    }
                                    ApplyPrefixSuffix(dep.OperationNode);
                                }

                            }
                            else if (newType == PluginOperationNode.FileOperationType.Reuse)
                            {
                                // Reused children return to their original name and folder.
                                RequestWrapper.SetNewFileNameRequestWrapper(dep.OperationNode, dep.OperationNode.OriginalFileName);                            
                                RequestWrapper.SetVirtualPathRequestWrapper(dep.OperationNode, GetOriginalVirtualPath(dep.OperationNode), true);
                            }
                        }
                    }

                    // A child leaving Replace is taken off the replace list. Its documentation
                    // parents are reset only once no replaced nodes remain.
                    if (oldType == PluginOperationNode.FileOperationType.Replace)
                    {
                        m_replaceNodes.Remove(dep.OperationNode);
                        
                        if (m_replaceNodes.Count == 0)
                        {
                            ResetDocParents(dep.OperationNode, oldType);
                        }
                    }
                    else
                    {
                        ResetDocParents(dep.OperationNode, oldType);
                    }

                    // Flags are reset unless the out-of-cone branch has just set an invalid
                    // folder.
                    if (updateFolderAndFile)
                    {
                        m_invalidNewName[dep.OperationNode] = ID_VALID;
                        m_invalidFolderName[dep.OperationNode] = ID_VALID;
                    }

                    // The child's previous type is passed on, and the shared set guards the
                    // recursion.
                    ResetChildrenOperation(dep.OperationNode, oldType, handledNodes);
                }
            }
        }

        private void ResetDocParents(PluginOperationNode opNode, PluginOperationNode.FileOperationType oldType)
        {
            // Re-evaluates the supporting-documentation parents of a node after its type changed
            // from oldType. Other parents are not touched.
            foreach (PluginOperationNode depNodeParent in opNode.ParentDependencies)
            {
                // promote support file
                if (RequestWrapper.IsSupportingDocumentationRequestWrapper(CopyContext, depNodeParent.FileVersion))
                {
                    var depNodeParentOpType = depNodeParent.OperationType;
                    switch (opNode.OperationType)
                    {
                        // A replaced or excluded child takes its documentation parents out of the
                        // copy.
                        case PluginOperationNode.FileOperationType.Replace:
                            SetOperationType(depNodeParent, PluginOperationNode.FileOperationType.Exclude);
                            break;
                        case PluginOperationNode.FileOperationType.Exclude:
                            SetOperationType(depNodeParent, PluginOperationNode.FileOperationType.Exclude);
                            break;
                        case PluginOperationNode.FileOperationType.Copy:
                            bool canReset = false;
                            // A child becoming Copy pulls the parent to Copy when the parent was
                            // Reuse and the child came from Reuse, or the parent was Exclude and
                            // the child came from Replace or Exclude, provided Copy is allowed.
                            if (oldType == PluginOperationNode.FileOperationType.Reuse)
                            {
                                // if parent is in reuse, child is not an support/auto file, and parnet can be set to copy(for managed file , new file name is unique), copy the parent
                                if (depNodeParentOpType == PluginOperationNode.FileOperationType.Reuse && RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, depNodeParent, PluginOperationNode.FileOperationType.Copy, false))
                                {
                                    canReset = true;
                                }
                            }
                            else if (oldType == PluginOperationNode.FileOperationType.Replace || oldType == PluginOperationNode.FileOperationType.Exclude)
                            {
                                // if parent is in exclude, child is not an support/auto file, copy the parent
                                if (depNodeParentOpType == PluginOperationNode.FileOperationType.Exclude && RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, depNodeParent, PluginOperationNode.FileOperationType.Copy, false))
                                {
                                    canReset = true;
                                }
                            }

                            if (canReset)
                            {
                                if (depNodeParent.CheckedOutByOperation == true)
                                {
                                    RequestWrapper.UndoCheckoutFileForOperationRequestWrapper(depNodeParent);
                                }
                            
                                SetOperationType(depNodeParent, PluginOperationNode.FileOperationType.Copy);
                            }
                            break;

                        case PluginOperationNode.FileOperationType.Reuse:
                            bool canSetReuse = false;
                            // A child becoming Reuse lets the parent be reused under the matching
                            // pairs: parent Copy with child from Copy, or parent Exclude with
                            // child from Replace or Exclude.
                            if (oldType == PluginOperationNode.FileOperationType.Copy)
                            {
                                // if parnet is copy and can be reused, reuse it
                                if (depNodeParentOpType == PluginOperationNode.FileOperationType.Copy && RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, depNodeParent, PluginOperationNode.FileOperationType.Reuse, false))
                                {
                                    canSetReuse = true;
                                }
                            }
                            else if (oldType == PluginOperationNode.FileOperationType.Replace || oldType == PluginOperationNode.FileOperationType.Exclude)
                            {
                                // if parnet is exclude, child is support file, the parent is reuse, reuse it
                                if (depNodeParentOpType == PluginOperationNode.FileOperationType.Exclude && RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, depNodeParent, PluginOperationNode.FileOperationType.Reuse, false))
                                {
                                    canSetReuse = true;
                                }
                            }

                            if (canSetReuse)
                            {
                                // if any other child that is not a design representation is copied, the parent cannot be reused
                                foreach (PluginVersionDependency childDep in depNodeParent.ChildDependencies)
                                {
                                    // The parent cannot be reused while any
                                    // non-design-representation child is still being copied.
                                    if (childDep.OperationNode.FileVersion.FileClass != FileClassification.DesignRepresentation && childDep.OperationNode.OperationType == PluginOperationNode.FileOperationType.Copy)
                                    {
                                        canSetReuse = false;
                                        break;
                                    }
                                }
                            }

                            if (canSetReuse)
                            {
                                SetOperationType(depNodeParent, PluginOperationNode.FileOperationType.Reuse);
                            }
                            break;
                    }

                    // Status is refreshed from the parent's resulting type even when it did not
                    // change.
                    SetStatusText(depNodeParent, depNodeParent.OperationType);

                    // A parent that changed may itself have documentation parents, so the walk
                    // continues upward with its previous type.
                    if (depNodeParentOpType != depNodeParent.OperationType)
                    {
                        ResetDocParents(depNodeParent, depNodeParentOpType);
                    }
                }
            }
        }

        private void SetOperationType(PluginOperationNode opNode, PluginOperationNode.FileOperationType newType)
        {            
            // Sets a node's type along with the name and path that go with it, without touching
            // status text or validity flags. Exclude, Replace and None change only the type.
            RequestWrapper.SetOperationTypeRequestWrapper(opNode, newType);
            switch (newType)
            {
                // A copy moves into the copy-to folder when that differs from the source root, and
                // is then renamed by the prefix and suffix settings.
                case PluginOperationNode.FileOperationType.Copy:
                    if (m_copyToFolder != m_rootVirtualPath)
                    {
                        RequestWrapper.SetVirtualPathRequestWrapper(opNode, GetCopyToPath(opNode, m_copyToFolder), true);
                    }
                    ApplyPrefixSuffix(opNode);
                    break;

                // A reuse returns to its original folder and name.
                case PluginOperationNode.FileOperationType.Reuse:
                    RequestWrapper.SetVirtualPathRequestWrapper(opNode, GetOriginalVirtualPath(opNode), true);                    
                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, opNode.OriginalFileName);
                    break;
            }
        }

        /// <summary>
        /// This does all the necessary pre-copy actions.
        /// </summary>
        /// <param name="fv">Selected file.</param>
        /// <param name="fullFileName">The full path of the file.</param>
        /// <param name="getLatestRelations">Determines whether the dependecies from the latest version of the file </param>
        /// <returns>Returns a string which has the restriction text else null</returns>
        private string PrepareForCopy(FileVersion fv, string fullFileName, bool getLatestRelations)
        {
            // intialize the copy model data.  
            RelationshipOptions relations = RelationshipOptions.IncludeDependents | RelationshipOptions.IncludeAttachments | RelationshipOptions.IncludeLibraryFiles | RelationshipOptions.IncludeRelatedDocs;
            // Every relationship kind is included when the copy model is built.
            InitializeModelData(fv, getLatestRelations, relations);

            string restriction = null;

            // check the restrictions using the context
            restriction = RequestWrapper.GetCopyRestrictionsRequestWrapper(CopyContext, fullFileName, m_rootOpNode);

            //if there are no restrictions from extension dlls, CheckOutParentIfReuse().
            //if the document root will be copied to another folder (meaning it is a reuse node) and the document is checked in,
            //we need to checkout the document immediately. Otherwise, after the copy the document will be checked in again.
            if (restriction == null && fv != null)
            {
                // With no restriction, parents that must be checked out for the copy are checked
                // out at once.
                CheckOutParentIfReuse();
            }

            return restriction;
        }

        /// <summary>
        /// judegs if the current opNodePath is inside the top level root folder of the copied documents
        /// </summary>
        /// <param name="opNodePath">folder path of the opNode</param>
        /// <param name="origRoot"> folder path of the copied top level root folder</param>
        /// <returns>True if the path is inside the root folder</returns>
        private bool IsNodeInCone(VirtualFolder opNodePath, VirtualFolder origRoot)
        {
            // Tests whether opNodePath lies at or below origRoot by comparing path segments
            // case-insensitively. Example: root segments [Designs, Pump] match [Designs, Pump,
            // Parts] but not [Designs, Pumps], which a plain string prefix test would accept.
            List<string> opNodePathList = opNodePath.GetPathSegments();
            List<string> origRootList = origRoot.GetPathSegments();

            int count = 0;
            bool isInCone = true;

            // A path with fewer segments than the root cannot be inside it.
            if (opNodePathList.Count < origRootList.Count)
            {
                isInCone = false;
            }


            if (isInCone)
            {
                foreach (string orRol in origRootList)
                {
                    if (string.Compare(orRol, opNodePathList[count++], true, CultureInfo.InvariantCulture) != 0)
                    {
                        isInCone = false;
                        break;
                    }
                }
            }

            return isInCone;
        }

        private void ApplyCopyToFolderChange(PluginOperationNode opNode, VirtualFolder origRoot, VirtualFolder folderName)
        {
            // Moves one Copy node into the new target folder and re-validates it. Nodes for which
            // Copy is not allowed are skipped.
            VirtualFolder newFolderPath = folderName;
            if (RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Copy, true))
            {
                // Whether the name was generated is checked before the move, since the check
                // depends on the folder the node is in.
                bool isGenName = IsGeneratedNewName(opNode);
                VirtualFolder folderPath = null;
                // Out-of-cone libraries start from their current virtual path; other nodes start
                // from their original folder, derived from the local path.
                if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, opNode))
                {
                    folderPath = opNode.VirtualPath;
                }
                else
                {
                    folderPath = VirtualFolder.FromLocalFolderPath(Path.GetDirectoryName(opNode.LocalPath), m_localRootDir.FullName);
                }

                // when the node folder path is outside the orig root folder,
                // attach its folder name to the new folder path

                bool isInCone = IsNodeInCone(folderPath, origRoot);
                // With the context's conify-children option, a node outside the original root is
                // placed directly under the new folder, keeping only its own folder name.
                if (RequestWrapper.GetConifyChildrenRequestWrapper(CopyContext) && !isInCone)
                {
                    folderPath = newFolderPath.AddFolderToPath(folderPath.GetFolderName());
                }
                else if (RequestWrapper.IsOutOfConeLibraryRequestWrapper(CopyContext, opNode))
                {
                    // An out-of-cone library node already under the new folder is left where it
                    // is; otherwise it is remapped.
                    if (folderPath.ToString().StartsWith(newFolderPath.ToString(), StringComparison.CurrentCultureIgnoreCase) == false)
                    {
                        folderPath = folderPath.ChangePath(origRoot, newFolderPath);
                    }
                }
                else
                {
                    // In-cone nodes keep their path relative to the root, with the root part
                    // replaced by the new folder.
                    folderPath = folderPath.ChangePath(origRoot, newFolderPath);
                }
                // The path is set before validation so that the checks below look at the new
                // folder.
                RequestWrapper.SetVirtualPathRequestWrapper(opNode, folderPath, false);
                
                // load vault file data and apply the new folder path
                string statusMessage;
                // Replace targets and name clashes are re-checked in the new folder. A false
                // result marks the name invalid; otherwise status follows the type.
                bool result = ValidateSelectedFolder(opNode, out statusMessage);
                if (result == false)
                {
                    m_invalidNewName[opNode] = ID_INVALID_NEW_FILE_NAME;                    
                }
                else
                {
                    SetStatusText(opNode, opNode.OperationType);
                }  
                // A generated name is regenerated so that its number fits the new folder's
                // contents; typed names are kept.
                if (isGenName)
                {
                    GenerateDefaultNewName(opNode);
                }             
                // The path is set a second time, with the wrapper's flag set to true, after naming
                // is complete.
                RequestWrapper.SetVirtualPathRequestWrapper(opNode, folderPath, true);
            }
        }

        private VirtualFolder GenerateNewFolderName(PluginOperationNode rootNode)
        {
            VirtualFolder resultFolderPath = null;
            VirtualFolder folderPath = rootNode.VirtualPath;
            // Builds a fresh folder named after the root file's stem, placed in the folder
            // returned by GetFolderPath on the root node's path. The name must contain a dot.
            string copyDesignNewFileName = rootNode.OriginalFileVersion.Name;
            string copyDesignNewFileNameWithExt = string.Empty;
            int index = 0;
            int size = 1;

            // When unique names are required, the first candidate already carries copy number 2.
            if (UniqueFileNameRequired)
            {
                index = copyDesignNewFileName.LastIndexOf(".");
                copyDesignNewFileNameWithExt = copyDesignNewFileName.Substring(0, index) + string.Format(CultureInfo.CurrentCulture, Resource.copyDesignSecondCopyNumber, ++size) + copyDesignNewFileName.Substring(index, copyDesignNewFileName.Length - index);
            }
            else
            {
                copyDesignNewFileNameWithExt = copyDesignNewFileName;
            }
            VirtualFolder newFolderPath = folderPath.GetFolderPath();
            resultFolderPath = newFolderPath.AddFolderToPath(Path.GetFileNameWithoutExtension(copyDesignNewFileNameWithExt));
            // Numbering continues while the folder exists. Without the unique-name rule, the bare
            // stem is tried first, then copy numbers 2, 3 and so on; with it, numbering starts at
            // 2 and continues at 3.
            while (RequestWrapper.FolderPathExistsRequestWrapper(resultFolderPath.FolderPathWithoutEndDelimeter()))
            {
                size++;
                index = copyDesignNewFileName.LastIndexOf(".");
                copyDesignNewFileNameWithExt = copyDesignNewFileName.Substring(0, index) + string.Format(CultureInfo.CurrentCulture, Resource.copyDesignSecondCopyNumber, size) + copyDesignNewFileName.Substring(index, copyDesignNewFileName.Length - index);
                resultFolderPath = newFolderPath.AddFolderToPath(Path.GetFileNameWithoutExtension(copyDesignNewFileNameWithExt));
            }

            return resultFolderPath;
        }

        private void GenerateDefaultNewName(PluginOperationNode opNode)
        {            
            // Reuse keeps the original name. Exclude, Replace and None nodes are left unchanged.
            if (opNode.OperationType == PluginOperationNode.FileOperationType.Reuse)
            {
                RequestWrapper.SetNewFileNameRequestWrapper(opNode, opNode.OriginalFileName);
            }
            else if (opNode.OperationType == PluginOperationNode.FileOperationType.Copy)
            {
                if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.SimilarFileName)
                {
                    // SimilarFileName copies take the copy-to folder's name as their stem.
                    // Example: Pump.iam with copy-to folder Pump2 becomes Pump2.iam.
                    string newFileName = m_copyToFolder.GetFolderName();
                    string oldFileNameWithoutExt = Path.GetFileNameWithoutExtension(opNode.OriginalFileName);
                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, FileSystemRequest.ReplaceString(opNode.OriginalFileName, oldFileNameWithoutExt, newFileName));                    
                }
                else if (opNode.CopyNameType == PluginOperationNode.GenCopyFileName.ParentFileName)
                {
                    // ParentFileName copies replace the first parent's original stem with that
                    // parent's new stem in their own name, so the parent must already be named.
                    // The design-representation class is passed on to ReplaceString.
                    PluginOperationNode parNode = opNode.ParentDependencies[0];
                    string goodOldFileWtihoutExt = Path.GetFileNameWithoutExtension(parNode.OriginalFileName);
                    string goodNewFileWtihoutExt = Path.GetFileNameWithoutExtension(parNode.NewFileName);

                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, FileSystemRequest.ReplaceString(opNode.OriginalFileName, goodOldFileWtihoutExt, goodNewFileWtihoutExt, opNode.FileVersion.FileClass == FileClassification.DesignRepresentation));

                }
                else
                {
                    string originalFileName = opNode.OriginalFileName;
                    if (UniqueFileNameRequired)
                    {
                        // When unique names are required, copy number 2 is added before the
                        // extension.
                        originalFileName = Path.GetFileNameWithoutExtension(opNode.OriginalFileName) + string.Format(CultureInfo.CurrentCulture, Resource.copyDesignSecondCopyNumber, 2) + Path.GetExtension(opNode.OriginalFileName);
                    }

                    RequestWrapper.SetNewFileNameRequestWrapper(opNode, originalFileName);
                    // The name is then renumbered until it no longer clashes with a file in the
                    // node's vault folder.
                    CheckFileName(opNode);
                }
            }
        }
        private void CheckFileName(PluginOperationNode opNode)
        {
            int copy = 2;
            // An unchanged name starts the counter at STARTING_POINT, so the first retry is
            // numbered 2; a name that already differs starts at 2, so its first retry is 3.
            if (string.Compare(opNode.OriginalFileName, opNode.NewFileName, true, CultureInfo.InvariantCulture) == 0)
            {
                copy = STARTING_POINT;
            }

            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(opNode.OriginalFileName);
            string ext = Path.GetExtension(opNode.OriginalFileName);

            string newName = opNode.NewFileName;
            // Retry names are built from OriginalFileName, so any prefix or suffix in the current
            // new name is not carried into them. Example: Shaft.ipt taken, then copy 2 taken,
            // gives copy 3.
            while (FindFileInVault(opNode.VirtualPath, newName) != null)
            {
                newName = fileNameWithoutExt + string.Format(CultureInfo.CurrentCulture, Resource.copyDesignSecondCopyNumber, ++copy) + ext;
            }

            RequestWrapper.SetNewFileNameRequestWrapper(opNode, newName);
        }

        // is raplce file is blank, we neet to check if we can put it into that file or not.
        private void CheckReplaceFile(PluginOperationNode opNode, out string restriction)
        {            
            // Re-validates a Replace node against the file found under its name in its folder. The
            // result is recorded in m_invalidNewName, and restriction receives the message.
            using (ReplaceFile replaceFile = new ReplaceFile())
            {                
                // The dialog object validates through this class's ValidateReplaceFile. The hook
                // is cleared again before the object is disposed.
                replaceFile.ValidateReplaceFile = ValidateReplaceFile;
                VirtualFolder folderPath = opNode.VirtualPath;                
                // The file is looked up as the folder path plus the node's new name, falling back
                // to the vault target's or the node's own name.
                string fileName = GetNewFileName(opNode);
                string virtualPath = folderPath.AddFileNameToPath(fileName); // this is the form $/a/b/c/file.ext

                                                                
                File file = RequestWrapper.FindFileByPath(virtualPath);                
                if (file != null)
                {
                    opNode.NewFileInVault = file.FileVersion;
                }

                // Validates the vault file found or selected, or the node's own version when none
                // is attached.
                FileVersion fv = opNode.NewFileInVault ?? opNode.FileVersion;

                File origFile = opNode.OriginalFileVersion.File;                    
                // The result only sets the name flag; restriction carries the message to the
                // caller.
                bool isValidReplaceFile = replaceFile.ValidateSelectedFile(fv, origFile, folderPath, out restriction);

                if (isValidReplaceFile)
                {
                    m_invalidNewName[opNode] = ID_VALID;
                }
                else
                {
                    m_invalidNewName[opNode] = ID_INVALID_NEW_FILE_NAME;
                }
                replaceFile.ValidateReplaceFile = null;                                
            }
        }

        private string GetNewFileName(PluginOperationNode opNode)
        {
            // Prefers the typed name, then the node's own name when there is no vault target, and
            // otherwise the vault target's name.
            if (opNode.NewFileName != null)
            {
                return opNode.NewFileName;
            }
            else if (opNode.NewFileInVault == null)
            {
                return opNode.FileVersion.Name;
            }
            return opNode.NewFileInVault.Name;
        }
    }
}
