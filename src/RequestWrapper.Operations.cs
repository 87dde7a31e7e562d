/*
 * Exposes thin static wrappers over PluginOperationNode setters and checkout calls, plus helpers
 * that walk the node graph those nodes form. Parent and child links come from AddChild and
 * AddParent, as BuildOperationNodes does while walking a root version's dependencies breadth
 * first. GetAffectedParents, CheckOutParentIfReuseRequestWrapper and the exclude-list helper then
 * read ParentDependencies, so they see only links already added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Connectivity.Common;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using FileOperationType = Connectivity.Explorer.Document.PluginOperationNode.FileOperationType;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document
{
    public static partial class RequestWrapper
    {
        #region Operation nodes

        public static void SetNewFileNameRequestWrapper(PluginOperationNode node, string newFileName)
        {
            node.NewFileName = newFileName;
        }

        public static void SetLocalRootDirRequestWrapper(PluginOperationNode node, string localRootDir)
        {
            node.LocalRootDir = localRootDir;
        }

        public static void SetOperationTypeRequestWrapper(PluginOperationNode node, FileOperationType operationType)
        {
            node.OperationType = operationType;
        }

        public static void SetVirtualPathRequestWrapper(PluginOperationNode node, VirtualFolder virtualPath, bool sendEvent)
        {
            node.SetVirtualPath(virtualPath, sendEvent);
        }

        public static void SetOperationSupportedRequestWrapper(PluginOperationNode node, FileOperationType operationType, bool isSupported)
        {
            node.SetOperationSupported(operationType, isSupported);
        }

        public static void AddChildRequestWrapper(PluginOperationNode parent, PluginOperationNode child, bool manualAdd, string linkType,
            string refId, bool pathChanged, string childPath)
        {
            parent.AddChild(child, manualAdd, linkType, refId, pathChanged, childPath);
        }

        public static void AddParentRequestWrapper(PluginOperationNode child, PluginOperationNode parent)
        {
            child.AddParent(parent);
        }

        public static bool CheckOutFileForOperationRequestWrapper(PluginOperationNode node, bool useOriginalPath)
        {
            return node.CheckoutFileForOperation(useOriginalPath);
        }

        public static bool CheckOutIfChildrenCheckedOutRequestWrapper(PluginOperationNode node)
        {
            return node.CheckOutIfChildrenCheckedOut();
        }

        /// <summary>
        /// A file that is copied or replaced gets new references written into its parents, so
        /// parents that are reused must be checked out. False when one of them cannot be.
        /// </summary>
        public static bool CheckOutParentIfReuseRequestWrapper(PluginOperationNode node)
        {
            // Operations other than Copy and Replace write no new references into parents, so no
            // parent checkout is needed and the result is true at once.
            if (node.OperationType != FileOperationType.Copy && node.OperationType != FileOperationType.Replace)
                return true;
            foreach (PluginOperationNode parent in node.ParentDependencies)
            {
                // Parents that are not reused, or that this operation already checked out, need
                // nothing further.
                if (parent.OperationType != FileOperationType.Reuse || parent.CheckedOutByOperation)
                    continue;
                // A cloaked parent fails before any checkout is tried, because the || stops there.
                // Parents checked out earlier in this loop stay checked out when a later one
                // fails.
                if (parent.FileVersion.File.Cloaked || !parent.CheckoutFileForOperation())
                    return false;
            }
            return true;
        }

        public static void UndoCheckOutParentRequestWrapper(PluginOperationNode node)
        {
            node.UndoCheckOutParent();
        }

        public static void UndoCheckoutFileForOperationRequestWrapper(PluginOperationNode node)
        {
            node.UndoCheckoutFileForOperation();
        }

        public static bool IsAutoPublishingDocumentationRequestWrapper(PluginOperationNode node)
        {
            return node.IsAutoPublishingDocumentation();
        }

        /// <summary>
        /// Every node above the given one, parents of parents included.
        /// </summary>
        public static HashSet<PluginOperationNode> GetAffectedParents(PluginOperationNode node)
        {
            HashSet<PluginOperationNode> parents = new HashSet<PluginOperationNode>();
            // Starts from the direct parents only, so the given node enters the set only when a
            // cycle leads back to it.
            Stack<PluginOperationNode> pending = new Stack<PluginOperationNode>(node.ParentDependencies);
            while (pending.Count > 0)
            {
                PluginOperationNode parent = pending.Pop();
                // Add returns false for a node already collected, so a shared ancestor or a cycle
                // is expanded once and the loop ends. Example: parents A and B that share parent C
                // push C twice, but C is collected once.
                if (parents.Add(parent))
                {
                    foreach (PluginOperationNode grandParent in parent.ParentDependencies)
                        pending.Push(grandParent);
                }
            }
            return parents;
        }

        /// <summary>
        /// The exclude list grown by every node whose parents are all excluded: a child only
        /// reached through excluded parents keeps its references relative to them.
        /// </summary>
        public static Dictionary<File, PluginOperationNode> UpdateExcludeListByExcludingChildrenOfExcludedParentsRequestWrapper(
            Dictionary<File, PluginOperationNode> nodes, Dictionary<File, PluginOperationNode> excludeList)
        {
            // The result is a copy, so the caller's exclude list is left unchanged.
            Dictionary<File, PluginOperationNode> result = new Dictionary<File, PluginOperationNode>(excludeList);
            bool added = true;
            // Passes repeat until one adds nothing, because a node excluded in one pass can make
            // its children eligible in the next. Example: with P excluded, Q a child of P and R a
            // child of Q, a pass that visits R before Q adds only Q, and the next pass adds R.
            while (added)
            {
                added = false;
                foreach (KeyValuePair<File, PluginOperationNode> pair in nodes)
                {
                    PluginOperationNode node = pair.Value;
                    // Nodes without parents are skipped, since All over an empty list would be
                    // true and would exclude every root.
                    if (result.ContainsKey(pair.Key) || node.ParentDependencies.Count == 0)
                        continue;
                    // Parents are matched through the File of their version, the same key the
                    // dictionaries use.
                    if (node.ParentDependencies.All(parent => result.ContainsKey(parent.FileVersion.File)))
                    {
                        result[pair.Key] = node;
                        added = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the operation nodes for a version and what it uses: the root first, then each
        /// version reached once, linked to its parents and children. Each node sits in the folder
        /// its file lives in.
        /// </summary>
        private static List<PluginOperationNode> BuildOperationNodes(FileVersion root, Folder rootFolder, bool getLatest,
            bool releasedBiased, bool includeChildren, bool recurseChildren, File.Attributes childAttributes = File.Attributes.None)
        {
            Dictionary<File, PluginOperationNode> nodes = new Dictionary<File, PluginOperationNode>();
            List<PluginOperationNode> ordered = new List<PluginOperationNode>();
            // Only the root takes the caller's folder; children pass null and get a folder looked
            // up from their file.
            PluginOperationNode rootNode = CreateOperationNode(root, rootFolder);
            nodes[root.File] = rootNode;
            ordered.Add(rootNode);

            Queue<PluginOperationNode> pending = new Queue<PluginOperationNode>();
            // Without includeChildren nothing is expanded and the list holds just the root.
            if (includeChildren)
                pending.Enqueue(rootNode);
            while (pending.Count > 0)
            {
                PluginOperationNode parent = pending.Dequeue();
                foreach (FileVersion.Dependency dependency in GetChildDependenciesRequestWrapper(parent.FileVersion, false, getLatest,
                    childAttributes, releasedBiased))
                {
                    PluginOperationNode child;
                    // Keying by File gives one node per file even when several parents reach it. A
                    // later dependency on another version of that file reuses the first node and
                    // does not replace its version.
                    if (!nodes.TryGetValue(dependency.Child.File, out child))
                    {
                        child = CreateOperationNode(dependency.Child, null);
                        nodes[dependency.Child.File] = child;
                        ordered.Add(child);
                        // Without recurseChildren only the root is expanded, so the list holds the
                        // root and its direct children.
                        if (recurseChildren)
                            pending.Enqueue(child);
                    }
                    // Links are added for every dependency, new or reused node, so a child reached
                    // from two parents records both.
                    parent.AddChild(child, false, dependency.LinkType, dependency.RefId, false, null);
                    child.AddParent(parent);
                }
                // Set after the loop, so it marks a node only once all of its child dependencies
                // have been linked.
                parent.RetrievedChildDeps = true;
            }
            return ordered;
        }

        /// <summary>
        /// A node for the version in the given folder, or in the first folder its file lives in.
        /// </summary>
        private static PluginOperationNode CreateOperationNode(FileVersion fileVersion, Folder folder)
        {
            if (folder == null)
            {
                Folder[] folders = GetParentFolders(fileVersion.File);
                // Falls back to the vault root when the file has no parent folders or the lookup
                // returns null.
                folder = (folders != null && folders.Length > 0) ? folders[0] : GetRootFolderRequestWrapper();
            }
            return new PluginOperationNode(fileVersion, VirtualFolder.FromVirtualFolderPath(folder.FullName));
        }

        #endregion
    }
}
