using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document;
using Connectivity.Request.Runtime;
using Connectivity.Request.Common;
using Connectivity.Request.Vault.Request.Vault;
using Connectivity.Common;
using Connectivity.Application.VaultBase;

using Autodesk.Connectivity.WebServices;

using Connectivity.Services.Document.Currency;
using Connectivity.Request.Foundation.Services;
using Connectivity.Services.Currency;

using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Default handler for Rename command, which handles the rename behavior for
    /// generic files (like DWG).
    /// </summary>
    public class RenameExtHandler : IRenameExtensionHandler
    {

        #region Data Members

        /// <summary>
        /// Maps each old local path to its new local path. It is filled by AcquireRename and read
        /// by DoRename, and stays null until the first AcquireRename call.
        /// </summary>
        private Dictionary<string, string> m_fileNameMap = null;
        #endregion
        #region Methods

        public RenameExtHandler()
        {
        }


        /// <summary>
        /// Returns the list of parents that refer to the specified file. If file is of type DWF
        /// the valid parents would also include drawing files that refers to this DWF. This way drawing
        /// files will also be affected by the rename. When renaming DWGs the other users 
        /// shouldn't be allowed to rename DWFs that refer to the DWG.
        /// </summary>
        public List<PluginOperationNode> GetDependents(Connectivity.Services.Document.FileVersion fileVersion, bool includeDwf, ref GetFileVersionDependentsHelper fvdHelper)
        {
            List<PluginOperationNode> fileNodeList = null;
            List<PluginOperationNode> childDependents;

            List<PluginOperationNode> result = GetDependentOperationNodes(fileVersion, includeDwf, null, ref fvdHelper, out fileNodeList, out childDependents);
            fvdHelper.GetVirtualPaths(result);
            return result;
        }

        /// <summary>
        /// Generic files have no additional dependents, so an empty list is returned.
        /// </summary>
        public List<PluginOperationNode> GetAdditionalDependents(PluginOperationNode parentOpNode)
        {
            return new List<PluginOperationNode>();
        }


        /// <summary>
        /// Changes the validity of an existing file link. Return values will determine if a dependents should
        /// be included in the ops tree when we run the autofix job.
        /// true: fix the link (include in ops tree for autofix)
        /// false: do NOT fix the link (not included in ops tree for autofix).
        /// </summary>
        public bool IsFixableDependent(PluginOperationNode parent, PluginOperationNode child)
        {
            // Replace/Upgrade extension handlers overried this API, so this Rename implementation specific
            string linkType = string.Empty;

            foreach (PluginVersionDependency dep in parent.ChildDependencies)
            {
                if (dep.OperationNode == child)
                {
                    // filter out links to Inventor files
                    // BUT EXCLUDE manually added dependency

                    IsMoveRenameForExtensionAllowed op = new IsMoveRenameForExtensionAllowed(ConnectionManager.Instance.Connection, Path.GetExtension(parent.FileVersion.Name));
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(op);
                    //dep.ManualAdd == false:   DO fix the link if ..
                    //IsMoveRenameForExtensionAllowed == false:     DO NOT fix the link (not included in ops tree for autofix)
                    if (!dep.ManualAdd && !op.Result)
                    {
                        return false;
                    }

                    linkType = dep.LinkType; break;
                }
            }

            // If the child is not linked from this parent, the link type stays empty and the
            // method returns true.
            if (string.Compare(linkType, "INVENTOR", true)
                 == 0)
            {
                return false;
            }
            if (string.Compare(linkType, "AutoCAD", true)
                 == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes a user specified filevision/name combo and process the entry such that the
        /// parent file child dependency data is updated with the new child dependency if it
        /// was provided.
        /// </summary>
        public void AcquireRename(Connectivity.Services.Document.File childFile, string newName,
                bool updatePartNumber, List<PluginOperationNode> opNodes)
        {
            if (m_fileNameMap == null)
            {
                m_fileNameMap = new Dictionary<string, string>();
            }

            // go through the opNodes and for each one that has the same master as childFile,
            // add it to the m_fileNameMap (will be used later in DoRename)

            foreach (PluginOperationNode opNode in opNodes)
            {
                // Every node for the same master, in any version, gets the new name. Only the
                // first local path is recorded in the map.
                if (opNode.FileVersion.File.MasterId == childFile.MasterId)
                {
                    opNode.NewFileName = newName;
                    if (!m_fileNameMap.ContainsKey(opNode.LocalPath))
                    {
                        // The new path keeps everything before the last occurrence of the old file
                        // name. For example, "C:\t\a\x.dwg" renamed to "y.dwg" becomes
                        // "C:\t\a\y.dwg".
                        string fullPath = opNode.LocalPath.Substring(0,
                            opNode.LocalPath.LastIndexOf(opNode.FileVersion.File.Name));
                        fullPath += newName;
                        m_fileNameMap.Add(opNode.LocalPath, fullPath);
                    }
                }
            }
        }

        /// <summary>
        /// Called from RenameData - goes through m_fileNameMap and does the rename (file system
        /// only - hasn't checked in to Vault yet)
        /// 
        /// Renames the child file (according to m_fileNameMap info) with the results returned in
        /// renameResults.
        /// </summary>
        public bool DoRename(IProgressNotifier progressNotifier, out List<RenameResult> renameResults, out Dictionary<string, string> mapProjectNodeUsed)
        {
            mapProjectNodeUsed = new Dictionary<string, string>();
            if (m_fileNameMap == null)
            {
                renameResults = null;
                return false;
            }

            bool cancelled = false;
            renameResults = new List<RenameResult>();

            progressNotifier.NumFiles = m_fileNameMap.Count;

            foreach (KeyValuePair<string, string> pair in m_fileNameMap)
            {
                if (progressNotifier.CancellationPending)
                {
                    cancelled = true;
                    break;
                }

                string oldPath = pair.Key;
                string newPath = pair.Value;

                progressNotifier.Status = string.Format(Resource.renameRenamingFile,
                         Path.GetFileName(oldPath), Path.GetFileName(newPath));

                // A missing source or an existing target gives a failed result, which the
                // results page reports and which stops the rename.
                RenameResult renameResult = RenameFile(oldPath, newPath);
                if (renameResult != null)
                {
                    renameResults.Add(renameResult);
                }
                progressNotifier.IncrementProgress();
            }
            return cancelled;
        }

        /// <summary>
        /// In this step, the Rename should be able to implement special result processing.
        /// For example, the Move and Rename module should be able to handle the
        /// remaining rename work even when the rename file operation is failed.
        /// </summary>
        public bool PostProcess(IProgressNotifier progressNotifier, out List<RenameResult> renameResults)
        {
            renameResults = new List<RenameResult>();

            return false;//not cancelled
        }

        /// <summary>
        /// Indicates whether or not the given file may be renamed. Returning null means the
        /// no restriction is found for this file. Returns a string explaining why the file
        /// can't be renamed otherwise
        /// </summary>
        public string GetRenameFileRestriction(string fullFileName)
        {
            return null;
        }

        /// <summary>
        /// Indicates if the specified file requires the precheck mechanism to identify restriction to rename.
        /// </summary>
        /// <returns></returns>
        public bool IsPrecheckRequired(FileVersion fileVersion)
        {
            return false;
        }

        /// <summary>
        /// Verifies if the selected file supports part number as a result of rename or not.
        /// </summary>
        public bool SupportsPartNumber(string fileName)
        {
            return false;
        }

        public bool IsProjectFile(string fileName)
        {
            return false;
        }

        /// <summary>
        /// Called when rename succeeded; for example, we may call something here
        /// to update Links_v for P&ID files.
        /// </summary>
        public void OnRenameSucceeded(ref List<RenameResult> renameResults)
        {
        }

        /// <summary>
        /// Returns true to filter out a parent. A parent is kept only when it exists and the server
        /// allows move or rename for its extension.
        /// </summary>
        public bool FilterParent(FileVersion.Dependency fvd)
        {
            FileVersion fv = fvd.Parent;
            if (fv != null)
            {
                IsMoveRenameForExtensionAllowed op = new IsMoveRenameForExtensionAllowed(ConnectionManager.Instance.Connection, Path.GetExtension(fv.Name));
                RequestRuntimeManager.Instance.RequestExecutor.Execute(op);
                if (op.Result)
                {
                    return false;
                }
            }

            return true;
        }
        #region static methods to provide general functionality for the rename extension handler

        /// <summary>
        /// Iterate through the children of file/fileversion that are not CheckedOut by item and return the ones that
        /// match the filter - also includes the file 'itself' in the parent filter for items w/o parents. Last but not least,
        /// while we're querying for dependencies, we also query if dwf - as either children or parent. This allows us to remove
        /// the DWF-parents (derived from the non-dwf related parents) and add in the new dwf parents.
        /// </summary>
        /// <param name="fileVersion">the focus of all activity</param>
        /// <param name="filterParentDelegate">the extension handler implemented filter delegate, to filter out irrelevant parent changes</param>
        /// <param name="fvd_helper">helper object to insure consistency in structures across multiply called members of GetFileVersionDependents</param>
        /// <param name="childDependents">if the delegate uses these - the children dependents.</param>
        /// <returns></returns>

        public static List<PluginOperationNode> GetDependentOperationNodes(FileVersion fileVersion,
            bool includeDwf,  GetFileVersionDependentsHelper.FilterParentDelegate filterParentDelegate,
            ref GetFileVersionDependentsHelper fvd_helper,out List<PluginOperationNode> childDependents, out List<PluginOperationNode> fileNodes)
        {
            // we want to start cross referencing our nodes at the 'started' node, so we can
            // do a simplistic view of what the full tree looks like, to include top level selected node
            fvd_helper.ClearProcessed();

            List<PluginOperationNode> rootNodes = new List<PluginOperationNode>();
            List<PluginOperationNode> parentDependents = null;
            childDependents = new List<PluginOperationNode>();

            fileNodes = new List<PluginOperationNode>();
            PluginOperationNode root = fvd_helper.BuildNode(fileVersion);
            if(root != null)
            {
                rootNodes.Add(root);
                fileNodes.Add(root);
            }

            // because top level wouldn't have paths & names from this query, we need to
            // do it manually.
            fvd_helper.GetVirtualPaths(rootNodes);

            // do the initial query
            List<FileVersion.Dependency> dependencyList = RequestWrapper.GetChildDependenciesRequestWrapper(fileVersion, false, false, Connectivity.Services.Document.File.Attributes.Hidden, false);

            // optimization. We query for children later (in the extension handlers) and don't want N+1 scenario. Remove calls to GetChildDependency
            fvd_helper.BuildOpNodesNoCache(root, dependencyList);

            // Step through the child dependencies. Detect links to files with more recent latest versions.
            // Replace child link with ChildFileVersion for latest version of the child file.
            if (root.ChildDependencies != null)
            {
                // Break the user requested dwf links if there is permission.
                BreakDWFLinks(root);

                foreach (PluginVersionDependency pvd in root.ChildDependencies)
                {
                    // A design document that uses an older factory version is relinked to the
                    // factory's latest version.
                    if (fileVersion.FileClass == FileClassification.DesignDocument
                        && pvd.OperationNode.FileVersion.FileClass == FileClassification.ConfigurationFactory
                        && pvd.OperationNode.FileVersion.VersionNumber < pvd.OperationNode.FileVersion.File.MaxCheckedInVersionNumber)
                    {
                        FileVersion latestChild = RequestWrapper.GetLatestFileVersionRequestWrapper(pvd.OperationNode.FileVersion.File, false);
                    
                        PluginOperationNode replacementNode = new PluginOperationNode(latestChild,null);

                        // The new child is added while root.ChildDependencies is being enumerated.
                        // This is only sound if AddChild does not change that same list.
                        root.AddChild(replacementNode, pvd.ManualAdd, pvd.LinkType, pvd.RefId, pvd.PathChanged, pvd.ChildPath);
                        replacementNode.AddParent(root);
                        childDependents.Add(replacementNode);
                    }
                    else
                    {
                        childDependents.Add(pvd.OperationNode);
                    }
                }
            }


            // get the list of our immediate dependencies, filtered as needed.
            if (filterParentDelegate != null)
            {
                parentDependents = fvd_helper.GetFilteredImmediateParents(rootNodes, filterParentDelegate, true, Connectivity.Services.Document.File.Attributes.None, false);
            }
            else
            {
                parentDependents = fvd_helper.GetImmediateParents(rootNodes, true, false);
            }

            // if we are explicitly a dwf, need to make sure that the file removed is also present
            if (includeDwf)
            {
                PluginOperationNode assocFile = GetAssociatedDwfFile(root);
                if (assocFile != null)
                {
                    // haven't seen before? we need to add it here.
                    if (!rootNodes.Contains(assocFile))
                    {
                        rootNodes.Add(assocFile);
                    }
                }
            }

            IRenameProviderService renameProviderSvc = (CommonApp.Instance.Services.Get<IRenameProviderService>());
            IRenameProvider renameProvider = renameProviderSvc.Provider;
            if (renameProvider != null)
            {
                renameProvider.PrepareToProcessParent(root);
            }
            
            // Each parent whose child link is to the root's master is relinked from its old child
            // node to the root. If the link was added by hand, the parent is dropped, except when
            // the root is a visualization file.
            foreach (PluginOperationNode parent in root.ParentDependencies)
            {
                foreach (PluginVersionDependency version in parent.ChildDependencies)
                {
                    if (version.OperationNode.FileVersion.File.MasterId == root.FileVersion.File.MasterId)
                    {
                        // if the filter delegate didn't filter this parent out (due to no link type)
                        // and this parent is NOT manually explicitly added, associate existing link with 
                        // the rename node instead of the original (old version number) opNode
                        // Also children of top node should NOT be manually added dependencies.
                        // (manually added dependency with 0 version number indicates manually added)
                        if (!version.ManualAdd || root.FileVersion.FileClass == FileClassification.DesignVisualization)
                        {
                            if(!rootNodes.Contains(parent))
                            {
                                bool processParent = true;
                                List<FileVersion.Dependency> childDependencyList = RequestWrapper.GetChildDependenciesRequestWrapper(parent.FileVersion, false, false, Connectivity.Services.Document.File.Attributes.Hidden, false);
                                if(renameProvider != null)
                                {
                                    processParent = renameProvider.ProcessParentChildren(parent,childDependencyList);
                                }
                                if(processParent)
                                {
                                    fvd_helper.BuildOpNodesNoCache(parent, childDependencyList);

                                    // we have a new parent - add it in the rootNode collection
                                    rootNodes.Add(parent);
                                    // The old node is removed before the root is added, so the
                                    // parent is not left holding two links to the same master.
                                    parent.RemoveChildNode(version.OperationNode);
                                    parent.AddChild(root, version.ManualAdd, version.LinkType, version.RefId,
                                        version.PathChanged, version.ChildPath);
                                }
                                else
                                    parentDependents.Remove(parent);
                            }
                            break;
                        }
                        else
                        {
                            // we want to unhook the manually added child from any parent lists
                            parentDependents.Remove(parent);
                            break;
                        }
                    }
                }
            }

            // The root's parents are reset to the filtered list, so parents dropped above are no
            // longer attached to it.
            root.RemoveAllParents();
            foreach (PluginOperationNode po in parentDependents)
            {
                root.AddParent(po);
            }

            return rootNodes;
        }
        /// <summary>
        /// simple implementation. Removes checked-in DWF links from the root node.
        /// </summary>
        /// <param name="rootNode"></param>
        private static void BreakDWFLinks(PluginOperationNode rootNode)
        {
            // are we allowed?
            bool break_link = BreakLinkCmdsCache.Instance.BreakLink(CommandId.Rename);

            if (break_link)
            {
                // Only the first auto-publishing child is removed. The loop then stops, so it
                // never keeps enumerating after changing the list.
                foreach (PluginVersionDependency pvd in rootNode.ChildDependencies)
                {
                    // a darn good attempt at identifying whether or not this is one of our dwf'ees
                    if (pvd.OperationNode.IsAutoPublishingDocumentation())

                    {
                        rootNode.ChildDependencies.Remove(pvd);
                        break;
                    }
                }
            }
        }
        private static PluginOperationNode GetAssociatedDwfFile(PluginOperationNode opNode)
        {
            // just going to find a DWF with the name of the top level node, and no
            // other information about
            string dwfName = opNode.FileVersion.VersionName + ".dwf";
            string oldDwfx = opNode.FileVersion.VersionName + ".dwfx";
            List<PluginVersionDependency> childDependents = opNode.ChildDependencies;
            foreach (PluginVersionDependency vDepend in childDependents)
            {
                if (vDepend.OperationNode.FileVersion.FileClass == FileClassification.DesignVisualization)
                {
                    // DWFs names are usually of <drawingName>.dwf - do a simple search for <filename>
                    // to get the associated dwf
                    if (string.Compare(dwfName, vDepend.OperationNode.FileVersion.VersionName, true) == 0)
                    {
                        return vDepend.OperationNode;
                    }
                    else if (string.Compare(oldDwfx, vDepend.OperationNode.FileVersion.VersionName, true) == 0)
                    {
                        return vDepend.OperationNode;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A default implementation of file rename - assumes that if the file has been renamed (in-vault),
        /// its file system representation MUST be renamed first.
        /// </summary>
        /// <param name="fileNameOld">the original file path</param>
        /// <param name="fileNameNew">the new file path</param>
        public static RenameResult RenameFile(string fileNameOld, string fileNameNew)
        {
            FileInfo fInfo = new FileInfo(fileNameOld);

            //if file not exist, we should return directly to prevent index outof bound exception in GetLabelAndLabelInfo()
            if (!fInfo.Exists)
                return new RenameResult(fileNameOld, fileNameNew, false);

            //	don't rename if a the new name already exist. 
            //	It is important to insure new name doesn't exist. The check for old name was returning
            //  invalid results on case-insensitive filesystems.
            FileInfo tempFileInfo = new FileInfo(fileNameNew);
            if (!tempFileInfo.Exists)
            {
                // The file is copied, not moved, so the old file stays on disk next to the new
                // one.
                System.IO.File.Copy(fileNameOld, fileNameNew);
                return new RenameResult(fileNameOld, fileNameNew, true);
            }

            return new RenameResult(fileNameOld, fileNameNew, false);
        }
        #endregion
        #endregion
    }
}
