/*
 * Decides which files take part in replacing a file version and how each is handled. The given
 * version becomes the Replace node. Its parents, and the released children of those parents,
 * gathered through a dependents helper, become Reuse nodes. The helper is reset first, then
 * parents and children are collected, and virtual paths are filled in before operation types are
 * assigned. A static variant can filter parents, depends on the Revisions capability, and drops
 * parents older than their file's latest checked-in version.
 */
using System.Collections.Generic;
using System.Linq;
using Connectivity.ClientShared.Doc.API;
using Connectivity.ClientShared.Doc.Request;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.PluginFactories.Extensions;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This handler class is used to determines which children of the file being replaced should be replaces
    /// and which ones should be reused. 
    /// </summary>
    public class ReplaceExtHandler : IReplaceExtensionHandler
    {
        /// <summary>
        /// One helper instance serves every GetDependents call on this handler, so what it records
        /// carries over between calls unless cleared.
        /// </summary>
        GetFileVersionDependentsHelper m_fvdh = new GetFileVersionDependentsHelper();

        #region IReplaceExtensionHandler Members

        /// <summary>
        /// Gets the list of the files which are involved in the Replace operation.
        /// The method also returns the dependents which need to be replace and one which should be reused in the replace process.
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <returns></returns>
        public List<PluginOperationNode> GetDependents(FileVersion fileVersion)
        {
            // Clear what the shared helper recorded in an earlier call before collecting again.
            m_fvdh.ClearProcessed();

            // create parent node to be returned
            PluginOperationNode parentNode = m_fvdh.BuildNode(fileVersion);
            List<PluginOperationNode> nodes = new List<PluginOperationNode>();
            // A null node is skipped, so the first entry would then be a parent, and that parent
            // gets marked Replace.
            if (parentNode != null)
            {
                nodes.Add(parentNode);
            }
            List<PluginOperationNode> parentFileVersions = m_fvdh.GetImmediateParents(nodes, true, false);
            nodes.AddRange(parentFileVersions);

            // second level
            List<PluginOperationNode> childFileVersions = m_fvdh.GetImmediateChildren(parentFileVersions, true, File.Attributes.Released, false);
            nodes.AddRange(childFileVersions);

            // Children come from the parents, not from the replaced version, and are kept for
            // reference only, with checkout disabled and IncludeInOperation set to 2.
            foreach (PluginOperationNode node in childFileVersions)
            {
                node.CheckoutAllowed = false;
                node.IncludeInOperation = 2;
            }

            // Paths are resolved for the whole list (target, parents and children) before
            // operation types are set.
            m_fvdh.GetVirtualPaths(nodes);

            // only the parent should be replaced
            SetDefaultOpTypes(nodes);

            return nodes;
        }

        public List<PluginOperationNode> GetAdditionalDependents(PluginOperationNode parentOpNode)
        {
            // No dependents are added beyond those from GetDependents.
            return new List<PluginOperationNode>();
        }

        public bool IsFixableDependent(PluginOperationNode parent, PluginOperationNode child)
        {
            // No child is ever treated as fixable.
            return false;
        }

        /// <summary>
        /// Completes the replace operation
        /// </summary>
        /// <param name="opNodes"></param>
        /// <param name="progressNofifier"></param>
        /// <returns></returns>
        public List<PluginStatus> UpdateReferences(List<PluginOperationNode> opNodes, IProgressNotifier progressNofifier,
            out string projectNodeUsed)
        { 
            // Nothing is updated, so an empty project node and an empty status list are returned.
            projectNodeUsed = string.Empty;
            return new List<PluginStatus>();
        }

        /// <summary>
        /// Validates the Replace action
        /// </summary>
        /// <returns></returns>
        public string ValidateReplaceFile(File originalFile, List<PluginOperationNode> dependents, File newFile,
                                          Folder newFolder)
        {
            // Always returns an empty string, so no validation message is produced here.
            return string.Empty;
        }


        public string GetReplaceFileRestriction(string fullFileName)
        {
            return string.Empty;
        }

        public bool IsPrecheckRequired(string fileName)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Marks index 0 as Replace and every later entry as Reuse, so it relies on the build order
        /// placing the replaced version first and needs at least one entry.
        /// </summary>
        private void SetDefaultOpTypes(List<PluginOperationNode> dependents)
        {
            // the first one is the replace parent
            PluginOperationNode replaceNode = dependents[0];
            replaceNode.OperationType = PluginOperationNode.FileOperationType.Replace;

            for (int i = 1; i < dependents.Count; i++)
            {
                PluginOperationNode depNode = dependents[i];
                depNode.OperationType = PluginOperationNode.FileOperationType.Reuse; 
            }
        }

        public string GetDataLossWarnings(string parentsList, out List<PluginStatus> warningsList)
        {
            // Both the warning list and the returned text are null, not empty.
            warningsList = null;
            return null;
        }

        public bool IsReplaceWithGrandParentAllowed()
        {
            return false;
        }

        public void PreDownload(FileResolutionSettings resolveSettings, Dictionary<string, string> virtualToLocalPathMap)
        {
        }

        /// <summary>
        /// Works on a caller-supplied helper, which is reset before use, and collects parents
        /// through filterParentDelegate when one is given.
        /// </summary>
        public static List<PluginOperationNode> GetDependentOperationNodes(FileVersion fileVersion, GetFileVersionDependentsHelper.FilterParentDelegate filterParentDelegate, GetFileVersionDependentsHelper fvd_helper)
        {
            fvd_helper.ClearProcessed();

            // create parent node to be returned
            PluginOperationNode parentNode = fvd_helper.BuildNode(fileVersion);
            List<PluginOperationNode> nodes = new List<PluginOperationNode>();
            if (parentNode != null)
            {
                nodes.Add(parentNode);
            }

            // first level
            bool all = !ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");
            // all is true only when the application lacks the Revisions capability, and it is
            // passed to whichever parent lookup runs.
            List<PluginOperationNode> parentFileVersions;
            if (filterParentDelegate != null)
            {
                parentFileVersions = fvd_helper.GetFilteredImmediateParents(nodes, filterParentDelegate, all,
                                                                            File.Attributes.Released, false);
            }
            else
            {
                parentFileVersions = fvd_helper.GetImmediateParents(nodes, all, false);
            }

            List<PluginOperationNode> parentsToPrune = new List<PluginOperationNode>();
            // A parent older than its file's latest checked-in version is pruned; for example,
            // version 3 of a file checked in up to 5 is pruned, while version 5 stays.
            for (int i = parentFileVersions.Count - 1; i >= 0; i--)
            {
                PluginOperationNode opNode = parentFileVersions[i];
                if (opNode.FileVersion.VersionNumber < opNode.FileVersion.File.MaxCheckedInVersionNumber)
                {
                    parentsToPrune.Add(opNode);
                }
            }

            // Pruned parents never enter nodes, so their virtual paths are fetched here, because
            // the final call covers only nodes.
            fvd_helper.GetVirtualPaths(parentsToPrune);
            // Except keeps the remaining parents in their original order.
            nodes.AddRange(System.Linq.Enumerable.Except(parentFileVersions, parentsToPrune));

            // add second level
            List<PluginOperationNode> childFileVersions = fvd_helper.GetImmediateChildren(parentFileVersions, true, File.Attributes.Released, false);
            // parentFileVersions still holds the pruned parents, so their children are included
            // too.
            nodes.AddRange(childFileVersions);

            // we cannot checkout released files. Set the node for reference only
            foreach (PluginOperationNode node in childFileVersions)
            {
                // Only children the helper already marked Reuse lose checkout, and the others keep
                // their settings.
                if (node.OperationType == PluginOperationNode.FileOperationType.Reuse)
                {
                    node.CheckoutAllowed = false;
                    node.IncludeInOperation = 2;
                }
            }

            fvd_helper.GetVirtualPaths(nodes);

            // Unlike GetDependents, no operation types are assigned here.
            return nodes;
        }
    }
}
