using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Builds the operation-node graph the move, rename and replace handlers work on: one node
    /// per file version, linked to the nodes of its parents and children as they are asked for.
    /// Nodes are kept per version until ClearProcessed, so a version reached twice is one node.
    /// </summary>
    public class GetFileVersionDependentsHelper
    {
        /// <summary>
        /// Whether a parent, reached through the dependency, takes part.
        /// </summary>
        public delegate bool FilterParentDelegate(FileVersion.Dependency dependency);

        /// <summary>
        /// Whether the parent's own extension handler filters it out (true leaves it out); applied
        /// to every parent the helper gathers.
        /// </summary>
        public delegate bool FilterParentBasedOnParentExtensionHandlerDelegate(FileVersion.Dependency dependency);

        private readonly Dictionary<long, PluginOperationNode> m_processed = new Dictionary<long, PluginOperationNode>();

        public FilterParentBasedOnParentExtensionHandlerDelegate FilterParentBasedOnParentExtensionHandler { get; set; }

        /// <summary>
        /// Forgets every node built so far.
        /// </summary>
        public void ClearProcessed()
        {
            m_processed.Clear();
        }

        /// <summary>
        /// The node of the version: the one built before, or a new one without a path.
        /// </summary>
        public PluginOperationNode BuildNode(FileVersion fileVersion)
        {
            if (fileVersion == null)
                return null;
            PluginOperationNode node;
            if (!m_processed.TryGetValue(fileVersion.Id, out node))
            {
                node = new PluginOperationNode(fileVersion, null);
                m_processed[fileVersion.Id] = node;
            }
            return node;
        }

        /// <summary>
        /// Whether a node of any version of the file was built.
        /// </summary>
        public bool ContainsNode(File file)
        {
            return file != null && m_processed.Values.Any(n => n.FileVersion.File.MasterId == file.MasterId);
        }

        /// <summary>
        /// The version's node with its children linked (and their children too when recurse).
        /// </summary>
        public PluginOperationNode GetChildDependents(FileVersion fileVersion, bool recurse, bool getLatest, File.Attributes attributes)
        {
            PluginOperationNode node = BuildNode(fileVersion);
            if (node == null)
                return null;
            HashSet<long> visited = new HashSet<long>();
            AddChildren(node, recurse, getLatest, attributes, false, visited);
            return node;
        }

        private List<PluginOperationNode> AddChildren(PluginOperationNode node, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased, HashSet<long> visited)
        {
            List<PluginOperationNode> children = new List<PluginOperationNode>();
            if (!visited.Add(node.FileVersion.Id))
                return children;

            List<FileVersion.Dependency> dependencies = RequestWrapper.GetChildDependenciesRequestWrapper(node.FileVersion, false, getLatest, attributes, releasedBiased);
            if (dependencies == null)
                return children;
            foreach (FileVersion.Dependency dependency in dependencies)
            {
                PluginOperationNode child = BuildNode(dependency.Child);
                if (child == null)
                    continue;
                Link(node, child, dependency);
                children.Add(child);
                if (recurse)
                    AddChildren(child, true, getLatest, attributes, releasedBiased, visited);
            }
            return children;
        }

        /// <summary>
        /// The parents of each node, linked to it; all looks at every version that uses the node
        /// (each file's latest of them is kept), otherwise only latest versions.
        /// </summary>
        public List<PluginOperationNode> GetImmediateParents(List<PluginOperationNode> nodes, bool all, bool releasedBiased)
        {
            return GetParents(nodes, null, all, File.Attributes.None, releasedBiased);
        }

        /// <summary>
        /// As GetImmediateParents, keeping only the parents the filter lets through.
        /// </summary>
        public List<PluginOperationNode> GetFilteredImmediateParents(List<PluginOperationNode> nodes, FilterParentDelegate filter, bool all, File.Attributes attributes, bool releasedBiased)
        {
            return GetParents(nodes, filter, all, attributes, releasedBiased);
        }

        private List<PluginOperationNode> GetParents(List<PluginOperationNode> nodes, FilterParentDelegate filter, bool all, File.Attributes attributes, bool releasedBiased)
        {
            List<PluginOperationNode> parents = new List<PluginOperationNode>();
            if (nodes == null)
                return parents;

            File.Attributes query = all ? attributes : (attributes | File.Attributes.LatestOnly);
            foreach (PluginOperationNode node in nodes.ToList())
            {
                List<FileVersion.Dependency> dependencies = RequestWrapper.GetParentDependenciesRequestWrapper(node.FileVersion, false, false, query, releasedBiased);
                if (dependencies == null)
                    continue;
                // Latest parent version first: nodes of one file count as equal, so the first is kept.
                foreach (FileVersion.Dependency dependency in dependencies.OrderByDescending(d => d.Parent == null ? 0 : d.Parent.VersionNumber))
                {
                    if (dependency.Parent == null)
                        continue;
                    if (filter != null && !filter(dependency))
                        continue;
                    if (FilterParentBasedOnParentExtensionHandler != null && FilterParentBasedOnParentExtensionHandler(dependency))
                        continue;

                    PluginOperationNode parent = BuildNode(dependency.Parent);
                    Link(parent, node, dependency);
                    if (!parents.Contains(parent) && !nodes.Contains(parent))
                        parents.Add(parent);
                }
            }
            return parents;
        }

        /// <summary>
        /// The children of each node, linked to it; all gives every child, otherwise only those
        /// the attributes select.
        /// </summary>
        public List<PluginOperationNode> GetImmediateChildren(List<PluginOperationNode> nodes, bool all, File.Attributes attributes, bool releasedBiased)
        {
            List<PluginOperationNode> children = new List<PluginOperationNode>();
            if (nodes == null)
                return children;

            File.Attributes query = all ? File.Attributes.None : attributes;
            foreach (PluginOperationNode node in nodes.ToList())
            {
                foreach (PluginOperationNode child in AddChildren(node, false, false, query, releasedBiased, new HashSet<long>()))
                {
                    if (!children.Contains(child) && !nodes.Contains(child))
                        children.Add(child);
                }
            }
            return children;
        }

        /// <summary>
        /// Links the given dependencies under node as new nodes, outside the node record, so a
        /// caller can reshape them without touching nodes built elsewhere.
        /// </summary>
        public void BuildOpNodesNoCache(PluginOperationNode node, List<FileVersion.Dependency> dependencies)
        {
            if (node == null || dependencies == null)
                return;
            foreach (FileVersion.Dependency dependency in dependencies)
            {
                if (dependency.Child == null)
                    continue;
                if (node.ChildDependencies.Any(d => d.OperationNode.FileVersion.Id == dependency.Child.Id))
                    continue;
                PluginOperationNode child = new PluginOperationNode(dependency.Child, null);
                node.AddChild(child, dependency.IsManulAdd, dependency.LinkType, dependency.RefId, dependency.PathChanged, dependency.ChildPath);
                child.AddParent(node);
            }
        }

        /// <summary>
        /// Gives each node without a vault folder the folder its file is in (the first, when the
        /// file is shared between folders).
        /// </summary>
        public void GetVirtualPaths(IEnumerable nodes)
        {
            if (nodes == null)
                return;
            List<PluginOperationNode> missing = nodes.OfType<PluginOperationNode>().Where(n => n.VirtualPath == null).Distinct().ToList();
            if (missing.Count == 0)
                return;

            List<List<Folder>> folders = RequestWrapper.GetParentFoldersByFilesRequestWrapper(missing.Select(n => n.FileVersion.File).ToList());
            for (int i = 0; i < missing.Count; i++)
            {
                if (folders == null || i >= folders.Count || folders[i] == null || folders[i].Count == 0)
                    continue;
                VirtualFolder path = VirtualFolder.FromVirtualFolderPath(folders[i][0].FullName);
                missing[i].VirtualPath = path;
                missing[i].OrigVirtualPath = path;
            }
        }

        /// <summary>
        /// Links child under parent once.
        /// </summary>
        private static void Link(PluginOperationNode parent, PluginOperationNode child, FileVersion.Dependency dependency)
        {
            if (parent.ChildDependencies.Any(d => d.OperationNode == child))
                return;
            parent.AddChild(child, dependency.IsManulAdd, dependency.LinkType, dependency.RefId, dependency.PathChanged, dependency.ChildPath);
            if (!child.ParentDependencies.Contains(parent))
                child.AddParent(parent);
        }
    }
}
