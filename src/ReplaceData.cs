using System.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Autodesk.Connectivity.WebServices;

using Connectivity.Explorer.Fjord;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Foundation.DataGrid.Gui;
using Connectivity.Explorer.Foundation.DataGrid.Model;

using Connectivity.Request.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Runtime;
using Connectivity.Request.Common;

using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This class is utility class used by the Replace Explorer UI to execute
	/// vault query and perform other ILogic and data processing. This object is also being used
	/// as the data source for Replace related controls.
	/// </summary>
	public class ReplaceData : RenameReplaceData
    {
        #region Data Members


        //cache for extension handlers associated with this interface
        private bool m_bOperationSuccess;
        /// <summary>
        /// Handlers are cached by their concrete type, so every file whose handler has the same
        /// type shares one handler instance for the life of this object.
        /// </summary>
        private Dictionary<Type, IReplaceExtensionHandler> m_extensionHandlerToReplaceInterface = new
                                            Dictionary<Type, IReplaceExtensionHandler>();
        /// <summary>
        /// Holds one grid record per original file that has at least one included dependent. It is
        /// rebuilt by RefreshReplaceFiles and read by GetReplaceFile and GetReplaceFolder.
        /// </summary>
        private Dictionary<Connectivity.Services.Document.File, EnReplaceGridRecord> m_fileToEnGridRecord = new
                                                Dictionary<Connectivity.Services.Document.File, EnReplaceGridRecord>();
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReplaceData(List<FileVersion> fvSelectionList) : base(fvSelectionList, RenameReplaceData.OperationType.Replace, false)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Exposes the live base-class map rather than a copy, so FileRemoved and any other caller
        /// that removes entries here change the data the base class uses.
        /// </summary>
        public Dictionary<Connectivity.Services.Document.File, List<PluginOperationNode>> OpNodeDependenciesList
        {
            get
            {
                return m_opNodeDependents;
            }
        }
        /// <summary>
        /// Flag to determine if the ILogic operation of the UpdateReferences successful.
        /// </summary>
        public bool OperationSuccess
        {
            get
            {
                return m_bOperationSuccess;
            }
        }

        /// <summary>
        /// Exposes the live map, so callers that edit records here change what GetReplaceFile and
        /// GetReplaceFolder return.
        /// </summary>
        public Dictionary<Connectivity.Services.Document.File, EnReplaceGridRecord> FileToEnGridRecord
        {
            get
            {
                return m_fileToEnGridRecord;
            }
        }

        /// <summary>
        /// Updates ReplaceFiles with elements from OpNodeDep and returns a list of the rows to be displayed in UIGrid
        /// </summary>
        /// <returns></returns>
        public List<EnReplaceGridRecord> RefreshReplaceFiles()
        {
            // Rebuilds the grid rows from the current relations. A file is listed only if at least
            // one of its operation nodes is INCLUDE_INCLUDED, and a file with no included node
            // drops out of the map.
            List<EnReplaceGridRecord> gridRows = new List<EnReplaceGridRecord>();

            // we create a copy of ReplaceFiles so that we can insure that any previous choices as to what replacement to use for a file are not lost
            Dictionary<Connectivity.Services.Document.File, EnReplaceGridRecord> oldReplaceFilesDict = new Dictionary<Connectivity.Services.Document.File, EnReplaceGridRecord>(m_fileToEnGridRecord);
            // The snapshot is taken before the map is cleared, so the user's earlier NewFolder,
            // NewFile and NewName choices can be copied onto the rebuilt records.
            m_fileToEnGridRecord.Clear();

            IDictionaryEnumerator enumerator = RelationsEnumerator;
            while (enumerator.MoveNext())
            {
                bool addItem = false;
                List<PluginOperationNode> opNodeList = (List<PluginOperationNode>)enumerator.Value;
                foreach (PluginOperationNode opNode in opNodeList)
                {
                    if (opNode.IncludeInOperation == (int)PluginOperationNode.IncludeState.INCLUDE_INCLUDED)
                    {
                        addItem = true;
                        break;
                    }
                }
                if (addItem)
                {
                    Connectivity.Services.Document.File origFile = enumerator.Key as Connectivity.Services.Document.File;
                    string origName = origFile.Name;
                    string newName = string.Empty;
                    // A new record starts with an empty new name. It is overwritten below only
                    // when the file already had a record before the refresh.
                    EnReplaceGridRecord record = new EnReplaceGridRecord(origName, newName, origFile);
                    EnReplaceGridRecord oldRecord = null;
                    if (oldReplaceFilesDict.ContainsKey(origFile))
                    {
                        oldRecord = oldReplaceFilesDict[origFile];
                    }
                    if (oldRecord != null)
                    {
                        record.NewFolder = oldRecord.NewFolder;
                        record.NewFile = oldRecord.NewFile;
                        record.NewName = oldRecord.NewName;
                    }
                    gridRows.Add(record);
                    m_fileToEnGridRecord.Add(origFile, record);
                }
            }
            return gridRows;
        }

        /// <summary>
        /// Returns an empty string when no replace handler matches the file. Otherwise the
        /// handler's message is returned as it stands, which may itself be empty or null.
        /// </summary>
        public string ValidateReplaceFile(Connectivity.Services.Document.File originalFile, Connectivity.Services.Document.File newFile, Connectivity.Services.Document.Folder newFolder)
        {
            string warning = string.Empty;
            IReplaceExtensionHandler replaceInterface = GetReplaceInterface(originalFile.FileVersion, string.Empty);
            if (replaceInterface != null)
            {
                // The indexer throws KeyNotFoundException if GetDependents has not yet stored an
                // entry for this file.
                List<PluginOperationNode> opNodeDep = m_opNodeDependents[originalFile];
                warning = replaceInterface.ValidateReplaceFile(originalFile, opNodeDep, newFile, newFolder);
            }
            return warning;
        }

        /// <summary>
        /// Returns null when the file has no grid record or no replacement has been chosen yet.
        /// </summary>
        public Connectivity.Services.Document.File GetReplaceFile(Connectivity.Services.Document.File file)
        {
            EnReplaceGridRecord rec = null;
            if (m_fileToEnGridRecord.ContainsKey(file))
            {
                rec = m_fileToEnGridRecord[file];
            }
            if (rec != null) return rec.NewFile;
            return null;
        }

        public Connectivity.Services.Document.Folder GetReplaceFolder(Connectivity.Services.Document.File file)
        {
            EnReplaceGridRecord rec = null;
            if (m_fileToEnGridRecord.ContainsKey(file))
            {
                rec = m_fileToEnGridRecord[file];
            }
            if (rec != null) return rec.NewFolder;
            return null;
        }

        /// <summary>
        /// Grandparent replacement is treated as not allowed when no handler matches the file.
        /// </summary>
        public bool IsReplaceWithGrandParentAllowed(Connectivity.Services.Document.FileVersion fv)
        {
            IReplaceExtensionHandler replaceInterface = GetReplaceInterface(fv, string.Empty);
            if (replaceInterface != null)
                return replaceInterface.IsReplaceWithGrandParentAllowed();
            return false;
        }
        /// <summary>
        /// This method does all of the ILogic to replace references and set links for dependents
        /// in a parent, once all of the replacements have been identified.
        /// </summary>
        public List<PluginStatus> UpdateReferences(Connectivity.Explorer.Document.IProgressNotifier progressBar, out string projectNodeUsed)
        {
            List<PluginStatus> returnList = new List<PluginStatus>();
            projectNodeUsed = string.Empty;

            // set operation success to true here and then fail it below in
            // if a single operation fails
            bool opSucess = true;

            // parents dictionary will be built as follows:
            // key = parent OperationNode
            // value = dictn of <dependents, opnodes for replace>
            Dictionary<PluginOperationNode, Dictionary<Connectivity.Services.Document.File, PluginOperationNode>> parentToDependantDictn = OrganizeDependentsByParent();

            
            int numParents = parentToDependantDictn.Count;
            int numParentsUpdated = 0;
            foreach (KeyValuePair<PluginOperationNode, Dictionary<Connectivity.Services.Document.File, PluginOperationNode>> pair in parentToDependantDictn)
            {
                Dictionary<Connectivity.Services.Document.File, PluginOperationNode> dependents = pair.Value;
                PluginOperationNode parent = pair.Key;
                // Any state above INCLUDE_EXCLUDED counts as included here, which is looser than
                // the INCLUDE_INCLUDED test in OrganizeDependentsByParent.
                if (parent.IncludeInOperation > (int)PluginOperationNode.IncludeState.INCLUDE_EXCLUDED)
                {
                    Dictionary<IReplaceExtensionHandler,List<PluginOperationNode>> replaceExtDictn = new Dictionary<IReplaceExtensionHandler, List<PluginOperationNode>>();
                    foreach(PluginOperationNode dependent in dependents.Values)
                    {
                        // whatever the value, it's the ultimate replacement
                        string link = GetLinkType(parent, dependent);
                        // The link type can pick a different handler than the parent's file type
                        // would, so one parent may be split across several handlers.
                        IReplaceExtensionHandler replaceInterface = GetReplaceInterface(parent.FileVersion, link);
                        if (replaceInterface == null)
                        {
                            continue;
                        }
                        List<PluginOperationNode> nodeList = null;
                        if (!replaceExtDictn.ContainsKey(replaceInterface) || replaceExtDictn[replaceInterface] == null)
                        {
                            nodeList = new List<PluginOperationNode>();
                            nodeList.Add(dependent);
                            replaceExtDictn[replaceInterface] = nodeList;
                        }
                        else
                        {
                            nodeList = replaceExtDictn[replaceInterface];
                            nodeList.Add(dependent);
                        }
                    }
                    if (replaceExtDictn.Count > 0)
                    {
                        foreach (IReplaceExtensionHandler xtensionInterface in replaceExtDictn.Keys)
                        {
                            List<PluginOperationNode> nodeList = replaceExtDictn[xtensionInterface];
                            // Each handler expects its list with the parent at index 0, followed
                            // by the dependents it should update.
                            nodeList.Insert(0, parent);
                            // projectNodeUsed is overwritten by every handler call, so it ends up
                            // holding whatever the last handler reported.
                            returnList.AddRange((xtensionInterface.UpdateReferences(nodeList, progressBar, out projectNodeUsed)));
                        }
                        // check for any updates that failed. assume success
                        // a single fail will break this for loop and throw the flag
                        bool updateSuccess = true;
                        // The scan covers all statuses collected so far, not just this parent's.
                        // After one parent fails, every later parent is also counted as not
                        // updated.
                        foreach (PluginStatus status in returnList)
                        {
                            if (!status.Success)
                            {
                                updateSuccess = false;
                                break;
                            }
                        }
                        if (updateSuccess)
                        {
                            ++numParentsUpdated;
                        }
                        else
                        {
                            opSucess = false;
                        }
                    }
                }
                else
                {
                    // opNode was unchecked in the UI. We shouldn't attempt to update it
                    --numParents;
                }
            }
            // The summary goes in before duplicates are removed and is not guaranteed to stay
            // first, because HashSet does not keep insertion order.
            returnList.Insert(0, new PluginStatus(string.Empty, PluginStatus.PluginStatusCode.SUCCEED, string.Format(Resource.ReplaceUpdateSummary, numParentsUpdated.ToString(), numParents.ToString())));
            m_bOperationSuccess = opSucess;

            // returnList may contain duplicates.  Remove duplicates before 
            // returning
            HashSet<PluginStatus> set = new HashSet<PluginStatus>();
            set.UnionWith(returnList);
            returnList.Clear();
            returnList.AddRange(set);
            return returnList;
        }

        /// <summary>
        /// Returns one node per distinct vault file across all dependent lists, skipping excluded
        /// nodes. The first non-excluded node seen for each file is the one kept.
        /// </summary>
        public List<PluginOperationNode> GetDownloadList()
        {
            Dictionary<Connectivity.Services.Document.File, PluginOperationNode> downLoadCheckList = new Dictionary<Connectivity.Services.Document.File, PluginOperationNode>();
            List<PluginOperationNode> downloadOpNodeList = new List<PluginOperationNode>();
            foreach (KeyValuePair<Connectivity.Services.Document.File, List<PluginOperationNode>> pair in m_opNodeDependents)
            {
                List<PluginOperationNode> opNodeList = pair.Value;
                foreach (PluginOperationNode opNode in opNodeList)
                {
                    if (!downLoadCheckList.ContainsKey(opNode.FileVersion.File)
                        && opNode.IncludeInOperation != ((int)PluginOperationNode.IncludeState.INCLUDE_EXCLUDED))
                    {
                        downLoadCheckList[opNode.FileVersion.File] = opNode;
                        downloadOpNodeList.Add(opNode);
                    }
                }
            }

            return downloadOpNodeList;
        }

        /// <summary>
        /// The returned string is the first non-null warning text any handler gave. The out list
        /// gathers the status entries from every handler.
        /// </summary>
        public string GetDataLossWarnings(out List<PluginStatus> warningsList)
        {
            string warnings = string.Empty;
            warningsList = new List<PluginStatus>();
            foreach (PluginOperationNode parent in RelatedFilesParent)
            {
                IReplaceExtensionHandler replaceInterface = GetReplaceInterface(parent.FileVersion, string.Empty);
                if (replaceInterface != null)
                {
                    List<PluginStatus> newWarningsList;
                    string newWarnings = replaceInterface.GetDataLossWarnings(parent.FileVersion.Name, out newWarningsList);
                    // Once a non-null warning has been stored, later warnings do not replace it,
                    // unless the stored text was empty.
                    if (newWarnings != null && warnings.Length == 0)
                    {
                        warnings = newWarnings;
                    }
                    if (newWarningsList != null)
                    {
                        warningsList.AddRange(newWarningsList);
                    }
                }
            }
            return warnings;
        }

        internal void PreDownload(Connectivity.Services.Document.FileVersion fv, FileResolutionSettings resolveSettings, Dictionary<string, string> virtualToLocalPathMap)
        {
            IReplaceExtensionHandler hndlr = GetReplaceInterface(fv, string.Empty);
            // The handler is used without a null check, so a file type with no replace handler
            // throws here.
            hndlr.PreDownload(resolveSettings, virtualToLocalPathMap);
        }
        /// <summary>
        /// Removes the list of OperationNode dependents from the container if file has been
        /// removed during processing in Replace.
        /// </summary>
        /// <param name="file"></param>
        override protected void FileRemoved(Connectivity.Services.Document.File file)
        {
            // This removes the entry from the base class's dependents map, because the property
            // returns that live dictionary.
            OpNodeDependenciesList.Remove(file);
        }

        /// <summary>
        /// We need to update the local copy of our internal list if the item has been marked 
        /// for reserve.
        /// </summary>
        override protected void FileReserved(Connectivity.Services.Document.File file, Connectivity.Services.Document.Folder folder, bool isReserved)
        {
            base.FileReserved(file, folder, isReserved);
            if (isReserved)
            {
                //even though it's in RelatedFiles, don't really care about the parent since it's not
                //guaranteed to have the CheckedOut by attribute set
                foreach (KeyValuePair<Connectivity.Services.Document.File, List<PluginOperationNode>> nodePair in m_opNodeDependents)
                {
                    List<PluginOperationNode> nodeList = nodePair.Value;
                    foreach (PluginOperationNode node in nodeList)
                    {
                        if (node.FileVersion.File == file)
                        {
                            node.CheckedOutByOperation = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// virtual method for derived classes to get the parent dependents. This is needed by base method, mainly because
        /// of the plans dependents (which get their own dependents back during query..)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        override protected List<PluginOperationNode> GetDependents(Connectivity.Services.Document.File file)
        {
            List<PluginOperationNode> opDependents = null;

            // Returns null when no handler matches the file, and in that case nothing is stored
            // for it.
            IReplaceExtensionHandler hndlr = GetReplaceInterface(file.FileVersion, string.Empty);

            if (hndlr != null)
            {
                List<PluginOperationNode> results = hndlr.GetDependents(file.FileVersion);

                // we want to create a list of additional 'base' dependents to the root-selection
                List<PluginOperationNode> additionalParents = new List<PluginOperationNode>();

                // assume that the first dependency is the parent, since we set parent on 'first'
                // parent added to list...
                List<PluginOperationNode> directParents = results[0].ParentDependencies;
                // The handler is expected to return at least one node, because index 0 is read
                // without a check. The parents of that first node are asked for extra dependents.
                foreach (PluginOperationNode p in directParents)
                {

                    IReplaceExtensionHandler pHndlr = GetReplaceInterface(p.FileVersion, string.Empty);

                    if (pHndlr != null)
                    {
                        additionalParents.AddRange(pHndlr.GetAdditionalDependents(p));
                    }
                }

                results.AddRange(additionalParents);

                // store list of OperationNode parents and top-level children (2 levels) to be displayed
                m_opNodeDependents[file] = results;
                opDependents = m_opNodeDependents[file];
                
                foreach (PluginOperationNode node in opDependents)
                {
                    // Every stored node is pointed at this operation's temporary directory as its
                    // local root.
                    node.LocalRootDir = TempDir.FullName;
                }
            }

            return opDependents;
        }

        /// <summary>
        /// Returns whether the parent-to-child link can be fixed by the replace. With a link type,
        /// the matching handler decides. With no link type, only a handler other than the default
        /// ReplaceExtHandler counts as able to fix it.
        /// </summary>
        override protected bool IsFixableReference(PluginOperationNode parent, PluginOperationNode child)
        {
            string linkType = GetLinkType(parent, child);
            // An unmatched link type or file type is reported as not fixable.
            IReplaceExtensionHandler replaceHndlr = GetReplaceInterface(parent.FileVersion, linkType);
            if (replaceHndlr == null)
            {
                return false;
            }
            if (linkType != string.Empty)
            {
                return replaceHndlr.IsFixableDependent(parent, child);
            }
            else
            {
                return (replaceHndlr.GetType() != typeof(ReplaceExtHandler));
            }
        }

        /// <summary>
        /// Adds restriction entries to the list and always returns false. Callers should read the
        /// restriction list, not the return value.
        /// </summary>
        override protected bool PrecheckReserveFile(FileVersion fv, ref ArrayList restrictionList)
        {
            if (fv.FileClass == FileClassification.ConfigurationFactory)
            {
                // cannot Replace Factory components - they are required to be the 'winner'
                string restriction = string.Format(Resource.ReplaceForFactory, fv.File.Name);
                restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(fv.File.Name, restriction));
            }
            else
            {
                IReplaceExtensionHandler hndlr = GetReplaceInterface(fv, string.Empty);

                // A missing handler goes on to the null test below, which adds the restriction.
                if (hndlr == null || hndlr.IsPrecheckRequired(fv.Name))
                {
                    // The file is downloaded into the temporary directory so the handler can
                    // inspect the local copy by its full path.
                    RequestWrapper.DownloadFileVersionRequestWrapper(fv.File.FileVersion,
                        Path.Combine(TempDir.FullName, fv.Name), VaultUtils.CommandMultiSiteSyncProvider);

                    if (hndlr == null)
                    {
                        // cannot replace on unsupported plugin types
                        string restriction = string.Format(Resource.replaceErrorNoExtensionHandler, fv.File.Name);
                        restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(fv.File.Name, restriction));
                    }
                    else
                    {
                        string restriction =
                            hndlr.GetReplaceFileRestriction(TempDir.FullName + Path.DirectorySeparatorChar
                                                            + fv.Name);
                        if (restriction != null)
                        {
                            restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(fv.File.Name, restriction));
                        }
                    }

                    //delete temp directory
                    RequestWrapper.DeleteLocalDirectoryRequestWrapper(TempDir);
                }
            }
            return false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a map from each included parent to its children, keyed by vault file. When the
        /// same file shows up more than once, a node with the Replace operation type wins over one
        /// without it.
        /// </summary>
        private Dictionary<PluginOperationNode, Dictionary<Connectivity.Services.Document.File, PluginOperationNode>> OrganizeDependentsByParent()
        {
            Dictionary<PluginOperationNode, Dictionary<Connectivity.Services.Document.File, PluginOperationNode>> retDict = new Dictionary<PluginOperationNode, Dictionary<Connectivity.Services.Document.File, PluginOperationNode>>();

            foreach (KeyValuePair<Connectivity.Services.Document.File, List<PluginOperationNode>> pair in m_opNodeDependents)
            {
                List<PluginOperationNode> nodeList = pair.Value;
                // This assumes each dependents list stores the root node first, as GetDependents
                // arranges.
                PluginOperationNode rootNode = nodeList[0];
                // examine all parents, filtering the others
                foreach (PluginOperationNode parent in rootNode.ParentDependencies)
                {
                    if (parent.IncludeInOperation == (int)PluginOperationNode.IncludeState.INCLUDE_INCLUDED)
                    {
                        Dictionary<Connectivity.Services.Document.File, PluginOperationNode> replaceDictn = null;
                        // we only need to consider files that will be included in the update
                        if (retDict.ContainsKey(parent))
                        {
                            replaceDictn = retDict[parent];
                        }
                        if (replaceDictn == null)
                        {
                            replaceDictn = new Dictionary<Connectivity.Services.Document.File, PluginOperationNode>();
                            retDict[parent] = replaceDictn;
                        }
                        foreach (PluginVersionDependency dep in parent.ChildDependencies)
                        {
                            // For each dependent here we have a file that needs to be updated

                            // So, map the File to the corresponding replace FileVersion
                            // in the dictn
                            PluginOperationNode dependent = dep.OperationNode;
                            PluginOperationNode lostPluginOperationNode = null;
                            if (replaceDictn.ContainsKey(dependent.FileVersion.File))
                            {
                                lostPluginOperationNode = replaceDictn[dependent.FileVersion.File];
                            }
                            if( lostPluginOperationNode == null)
                            {
                                replaceDictn[dependent.FileVersion.File] = dependent;
                            }
                            else
                            {
                                // replace known opNodes in tree
                                if ((lostPluginOperationNode.OperationType != PluginOperationNode.FileOperationType.Replace)
                                    && (dependent.OperationType == PluginOperationNode.FileOperationType.Replace))
                                {
                                    replaceDictn[dependent.FileVersion.File] = dependent;
                                }
                            }
                        }
                    }
                }
            }
            return retDict;
        }
        #endregion
        #region Extension Point Resolution
        /// <summary>
        /// With no link type, the handler is chosen by file name and file class. With a link type,
        /// it is chosen by the link type alone. Only the first matching handler is used.
        /// </summary>
        private IReplaceExtensionHandler GetReplaceInterface(FileVersion fv, string link)
        {
            IReplaceExtensionHandler retRenameInterface = null;

            object[] handlerObjList = null;
            if (string.IsNullOrEmpty(link))
            {
                handlerObjList = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.replace",
                    fv.Name, fv.FileClass.ToString());
            }
            else
            {
                handlerObjList = ExplorerApp.Instance.ExtHandlerManager.GetCommandHandler("document.replace", link, string.Empty);
            }
            if (handlerObjList == null || handlerObjList.Length ==0)
            {
                return null;
            }
            retRenameInterface = handlerObjList[0] as IReplaceExtensionHandler;

            if (retRenameInterface == null)
            {
                return null;
            }

            Type hndlrType = retRenameInterface.GetType();

            if (m_extensionHandlerToReplaceInterface == null)
            {
                m_extensionHandlerToReplaceInterface = new Dictionary<Type, IReplaceExtensionHandler>();
            }
            else
            {
                // cache for performance, so we don't have to instance each of the handlers
                // each time we need it (if there is another file of the same type).
                if (m_extensionHandlerToReplaceInterface.ContainsKey(hndlrType))
                {
                    return m_extensionHandlerToReplaceInterface[hndlrType];
                }
            }
            m_extensionHandlerToReplaceInterface.Add(hndlrType, retRenameInterface);
            return retRenameInterface;
        }
        #endregion
    }
}
