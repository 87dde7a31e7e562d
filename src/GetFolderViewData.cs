/*
 * Builds two request results from the same gathered entity instances: a folder tree and a flat
 * list. The tree run starts from a "$" root and, for each instance with an entity, resolves its
 * folder path. GetFolderNode then creates any missing ancestor folder nodes, keyed by full path,
 * so each folder appears once and its files share one node.
 */
using System;
using System.Collections.Generic;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Lays gathered files out as a folder tree: a "$" root, a node per vault folder on the way
    /// to each file, and the files under their folders.
    /// </summary>
    public class GetFolderViewData : RequestBase<VaultHierarchyTreeNode>
    {
        private readonly IEnumerable<EntityInstance> m_files;

        public GetFolderViewData(IEnumerable<EntityInstance> files)
        {
            m_files = files ?? new EntityInstance[0];
        }

        protected override VaultHierarchyTreeNode Run()
        {
            VaultHierarchyTreeNode root = new VaultHierarchyTreeNode("$", "$", null, FolderType.None);
            // Keys ignore case, so "$/Parts" and "$/parts" resolve to a single folder node.
            Dictionary<string, VaultHierarchyTreeNode> folders = new Dictionary<string, VaultHierarchyTreeNode>(StringComparer.OrdinalIgnoreCase);
            folders["$"] = root;

            foreach (EntityInstance instance in m_files)
            {
                if (instance == null || instance.Entity == null)
                    continue;
                VaultHierarchyTreeNode parent = GetFolderNode(FolderPathOf(instance), folders);
                parent.Children.Add(new VaultHierarchyTreeNode(instance, parent));
            }
            return root;
        }

        internal static string FolderPathOf(EntityInstance instance)
        {
            try
            {
                Folder folder = instance.Folder();
                if (folder != null && !string.IsNullOrEmpty(folder.FullName))
                    return folder.FullName;
            }
            catch (Exception)
            {
            }
            // A folder that throws, is null or has an empty name puts the file directly under the
            // root.
            return "$";
        }

        private static VaultHierarchyTreeNode GetFolderNode(string path, Dictionary<string, VaultHierarchyTreeNode> folders)
        {
            VaultHierarchyTreeNode node;
            if (folders.TryGetValue(path, out node))
                return node;
            int idx = path.LastIndexOf('/');
            // For "$/Designs/Parts", the index is that of the last slash, so the parent path is
            // "$/Designs". Its own lookup recurses to "$", which is always present, and the node
            // is named "Parts". A path with no slash, or only a leading one, gets the root as
            // parent, which ends the recursion.
            VaultHierarchyTreeNode parent = GetFolderNode(idx > 0 ? path.Substring(0, idx) : "$", folders);
            node = new VaultHierarchyTreeNode(idx >= 0 ? path.Substring(idx + 1) : path, path, parent, FolderType.None);
            parent.Children.Add(node);
            folders[path] = node;
            return node;
        }
    }

    /// <summary>
    /// Lays gathered files out as a flat list, one node per file in gathering order.
    /// </summary>
    public class GetListViewData : RequestBase<List<VaultHierarchyTreeNode>>
    {
        private readonly IEnumerable<EntityInstance> m_files;

        public GetListViewData(IEnumerable<EntityInstance> files)
        {
            m_files = files ?? new EntityInstance[0];
        }

        protected override List<VaultHierarchyTreeNode> Run()
        {
            List<VaultHierarchyTreeNode> nodes = new List<VaultHierarchyTreeNode>();
            foreach (EntityInstance instance in m_files)
            {
                if (instance != null && instance.Entity != null)
                    nodes.Add(new VaultHierarchyTreeNode(instance, null));
            }
            return nodes;
        }
    }
}
