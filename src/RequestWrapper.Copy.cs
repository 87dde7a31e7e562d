using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Library;
using Connectivity.Common;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using File = Connectivity.Services.Document.File;
using FileOperationType = Connectivity.Explorer.Document.PluginOperationNode.FileOperationType;
using FileVersion = Connectivity.Services.Document.FileVersion;
using PluginOperationNode = Connectivity.Explorer.Document.PluginOperationNode;
using PluginStatus = Connectivity.Explorer.Document.PluginStatus;
using ReqCopy = Connectivity.Request.Document.Request.ExtensionHandler.Copy;

namespace Connectivity.Explorer.Document
{
    public static partial class RequestWrapper
    {
        #region Copy design

        /// <summary>
        /// The operations a copy offers for each file; their values are single bits, so a node's
        /// AvailableOperations holds one bit for each.
        /// </summary>
        private static readonly FileOperationType[] CopyOperations =
        {
            FileOperationType.Copy, FileOperationType.Reuse, FileOperationType.Ignore, FileOperationType.Replace
        };

        /// <summary>
        /// The copy handler for files of this name and class.
        /// </summary>
        public static CopyContext GetCopyContextRequestWrapper(string fileName, string fileClass)
        {
            ReqCopy.GetCopyContext request = new ReqCopy.GetCopyContext(Connection, fileName, fileClass);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The nodes of a copy: the chosen version first, then everything it uses, each offered
        /// the operations its handler supports and set to Copy where it may be copied, to Reuse
        /// otherwise. includeRelatedDocumentation adds the drawings and other documents of the
        /// chosen version.
        /// </summary>
        public static List<PluginOperationNode> GetDependentsRequestWrapper(CopyContext context, FileVersion fileVersion,
            bool includeRelatedDocumentation, bool getLatest, CircularReferenceManager circularReferenceManager)
        {
            List<PluginOperationNode> nodes = BuildOperationNodes(fileVersion, null, getLatest, false, true, true);
            if (includeRelatedDocumentation)
                nodes = IncludeDocumentationRequestWrapper(context, nodes);
            foreach (PluginOperationNode node in nodes)
            {
                RecalculateAvailableOperations(context, node);
                node.OperationType = IsOperationSupportedRequestWrapper(context, node, FileOperationType.Copy, true)
                    ? FileOperationType.Copy : FileOperationType.Reuse;
            }
            return nodes;
        }

        /// <summary>
        /// Whether the node may take the operation; checkAvailable first asks the node's own set of
        /// available operations.
        /// </summary>
        public static bool IsOperationSupportedRequestWrapper(CopyContext context, PluginOperationNode node, FileOperationType operationType,
            bool checkAvailable)
        {
            if (checkAvailable && Array.IndexOf(CopyOperations, operationType) >= 0 &&
                (node.AvailableOperations & (uint)operationType) != (uint)operationType)
                return false;
            ReqCopy.IsOperationSupported request = new ReqCopy.IsOperationSupported(Connection, context, node.FileVersion, OperationName(operationType));
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The name the handlers know an operation by; several names of the operation type share
        /// one value, so its own ToString cannot be relied on.
        /// </summary>
        private static string OperationName(FileOperationType operationType)
        {
            switch (operationType)
            {
                case FileOperationType.None: return "None";
                case FileOperationType.Copy: return "Copy";
                case FileOperationType.Reuse: return "Reuse";
                case FileOperationType.Ignore: return "Ignore";
                case FileOperationType.Replace: return "Replace";
                case FileOperationType.Move: return "Move";
                case FileOperationType.Rename: return "Rename";
                default: return operationType.ToString();
            }
        }

        /// <summary>
        /// The copy operations the node may take.
        /// </summary>
        public static FileOperationType[] GetAvailableOperationsRequestWrapper(CopyContext context, PluginOperationNode node)
        {
            return CopyOperations.Where(type => IsOperationSupportedRequestWrapper(context, node, type, false)).ToArray();
        }

        /// <summary>
        /// Asks the handler again which operations the node and the nodes below it may take.
        /// </summary>
        public static void RecalculateAvailableOperationsRequestWrapper(CopyContext context, List<PluginOperationNode> nodes, PluginOperationNode node)
        {
            HashSet<PluginOperationNode> seen = new HashSet<PluginOperationNode>();
            Stack<PluginOperationNode> pending = new Stack<PluginOperationNode>();
            pending.Push(node);
            while (pending.Count > 0)
            {
                PluginOperationNode current = pending.Pop();
                if (!seen.Add(current) || !nodes.Contains(current))
                    continue;
                RecalculateAvailableOperations(context, current);
                foreach (PluginVersionDependency child in current.ChildDependencies)
                    pending.Push(child.OperationNode);
            }
        }

        private static void RecalculateAvailableOperations(CopyContext context, PluginOperationNode node)
        {
            foreach (FileOperationType type in CopyOperations)
            {
                node.SetOperationSupported(type, IsOperationSupportedRequestWrapper(context, node, type, false));
            }
        }

        /// <summary>
        /// The folder a copy must stay under; empty when the handler sets none.
        /// </summary>
        public static VirtualFolder GetBaseFolderNameRequestWrapper(CopyContext context)
        {
            ReqCopy.GetBaseFolderName request = new ReqCopy.GetBaseFolderName(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static VirtualFolder GetRootFolderNameRequestWrapper(CopyContext context)
        {
            ReqCopy.GetRootFolderName request = new ReqCopy.GetRootFolderName(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether the node is a library file outside the folder the copy must stay under.
        /// </summary>
        public static bool IsOutOfConeLibraryRequestWrapper(CopyContext context, PluginOperationNode node)
        {
            ReqCopy.IsOutOfConeLibrary request = new ReqCopy.IsOutOfConeLibrary(Connection, context, node.FileVersion, node.VirtualPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool IsLibraryFileRequestWrapper(CopyContext context, PluginOperationNode node)
        {
            ReqCopy.IsLibraryFile request = new ReqCopy.IsLibraryFile(Connection, context, node.FileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool IsProjectFileRequestWrapper(CopyContext context, string fileName)
        {
            ReqCopy.IsProjectFile request = new ReqCopy.IsProjectFile(Connection, context, fileName);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether the version documents another (a drawing or a visualization file).
        /// </summary>
        public static bool IsSupportingDocumentationRequestWrapper(CopyContext context, FileVersion fileVersion)
        {
            ReqCopy.IsSupportingDocumentation request = new ReqCopy.IsSupportingDocumentation(Connection, context, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool IsDocumentationAvailableRequestWrapper(CopyContext context)
        {
            ReqCopy.IsDocumentationAvailable request = new ReqCopy.IsDocumentationAvailable(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetCopyToNewFolderRequestWrapper(CopyContext context)
        {
            ReqCopy.GetCopyToNewFolder request = new ReqCopy.GetCopyToNewFolder(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetHasCloakedFilesRequestWrapper(CopyContext context)
        {
            ReqCopy.GetHasCloakedFiles request = new ReqCopy.GetHasCloakedFiles(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetConifyChildrenRequestWrapper(CopyContext context)
        {
            ReqCopy.GetConifyChildren request = new ReqCopy.GetConifyChildren(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool GetSupportsPartNumberRequestWrapper(CopyContext context)
        {
            ReqCopy.GetSupportsPartNumber request = new ReqCopy.GetSupportsPartNumber(Connection, context);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Why the copy cannot be saved under the given name; empty when it can.
        /// </summary>
        public static string GetCopyRestrictionsRequestWrapper(CopyContext context, string fullFileName, PluginOperationNode rootNode)
        {
            ReqCopy.GetCopyRestrictions request = new ReqCopy.GetCopyRestrictions(Connection, context, fullFileName, rootNode.FileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Why the node cannot take the operation; empty when it can.
        /// </summary>
        public static string GetOperationStateRestrictionRequestWrapper(CopyContext context, FileOperationType operationType, PluginOperationNode node)
        {
            ReqCopy.GetOperationStateRestriction request = new ReqCopy.GetOperationStateRestriction(Connection, context, OperationName(operationType), node.FileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Why the replacement cannot stand in for the original; empty when it can.
        /// </summary>
        public static string ValidateReplaceFileRequestWrapper(CopyContext context, File originalFile, File replacementFile)
        {
            ReqCopy.ValidateReplaceFile request = new ReqCopy.ValidateReplaceFile(Connection, context, originalFile, replacementFile);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The data the given replaced parents would lose: the summary comes back, and one failed
        /// status per affected file goes to warnings.
        /// </summary>
        public static string GetDataLossWarningsRequestWrapper(CopyContext context, List<PluginOperationNode> nodes, out List<PluginStatus> warnings)
        {
            ReqCopy.GetDataLossWarnings request = new ReqCopy.GetDataLossWarnings(Connection, context, nodes.Select(node => node.FileVersion).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            warnings = new List<PluginStatus>();
            // FileNames and Messages run in parallel, one message per file.
            for (int i = 0; i < request.FileNames.Count; i++)
            {
                warnings.Add(new PluginStatus(request.FileNames[i], PluginStatus.PluginStatusCode.FAIL, request.Messages[i]));
            }
            return request.Result;
        }

        /// <summary>
        /// What a change of the node's operation means for the nodes around it: a document
        /// promotes the change to its parents, a file with documents demotes it to its children.
        /// </summary>
        public static PluginStateChangeAction GetStateChangeActionRequestWrapper(CopyContext context, FileOperationType operationType,
            PluginOperationNode node)
        {
            if (IsSupportingDocumentationRequestWrapper(context, node.FileVersion))
                return PluginStateChangeAction.PromoteDocAction;
            foreach (PluginVersionDependency child in node.ChildDependencies)
            {
                if (IsSupportingDocumentationRequestWrapper(context, child.OperationNode.FileVersion))
                    return PluginStateChangeAction.DemoteDocAction;
            }
            return PluginStateChangeAction.None;
        }

        /// <summary>
        /// Gives the node's visualization file the node's new base name.
        /// </summary>
        public static void MatchNameRequestWrapper(CopyContext context, PluginOperationNode node)
        {
            PluginOperationNode associated = node.FindAssociatedDWFFile();
            if (associated == null || string.IsNullOrEmpty(node.NewFileName))
                return;
            associated.NewFileName = node.NewFileName + System.IO.Path.GetExtension(associated.OriginalFileName);
        }

        /// <summary>
        /// The nodes with the documents of each node added, each linked as a parent of the node it
        /// documents.
        /// </summary>
        public static List<PluginOperationNode> IncludeDocumentationRequestWrapper(CopyContext context, List<PluginOperationNode> nodes)
        {
            List<PluginOperationNode> result = new List<PluginOperationNode>(nodes);
            Dictionary<File, PluginOperationNode> byFile = nodes.ToDictionary(node => node.FileVersion.File);
            foreach (PluginOperationNode node in nodes)
            {
                foreach (FileVersion.Dependency dependency in GetParentDependenciesRequestWrapper(node.FileVersion, false, false, File.Attributes.None, false).OrderByDescending(parent => parent.Parent.VersionNumber))
                {
                    FileVersion parentVersion = dependency.Parent;
                    if (byFile.ContainsKey(parentVersion.File) || !IsSupportingDocumentationRequestWrapper(context, parentVersion))
                        continue;
                    PluginOperationNode documentNode = CreateOperationNode(parentVersion, null);
                    documentNode.AddChild(node, false, dependency.LinkType, dependency.RefId, false, null);
                    node.AddParent(documentNode);
                    byFile[parentVersion.File] = documentNode;
                    result.Add(documentNode);
                }
            }
            return result;
        }

        /// <summary>
        /// The nodes less the documents (the first node, the one chosen, always stays).
        /// </summary>
        public static List<PluginOperationNode> RemoveDocumentationRequestWrapper(CopyContext context, List<PluginOperationNode> nodes)
        {
            return nodes.Where((node, index) => index == 0 || !IsSupportingDocumentationRequestWrapper(context, node.FileVersion)).ToList();
        }

        /// <summary>
        /// The nodes with the attachments of each node added as its children.
        /// </summary>
        public static List<PluginOperationNode> IncludeAttachmentsRequestWrapper(CopyContext context, List<PluginOperationNode> nodes)
        {
            ReqCopy.GetAttachments request = new ReqCopy.GetAttachments(Connection, context, nodes.Select(node => node.FileVersion).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            List<PluginOperationNode> result = new List<PluginOperationNode>(nodes);
            Dictionary<File, PluginOperationNode> byFile = nodes.ToDictionary(node => node.FileVersion.File);
            // One attachment list per node, in the order given.
            for (int i = 0; i < nodes.Count; i++)
            {
                foreach (FileVersion attachment in request.Result[i])
                {
                    PluginOperationNode attachmentNode;
                    if (!byFile.TryGetValue(attachment.File, out attachmentNode))
                    {
                        attachmentNode = CreateOperationNode(attachment, null);
                        byFile[attachment.File] = attachmentNode;
                        result.Add(attachmentNode);
                    }
                    nodes[i].AddChild(attachmentNode, false, null, null, false, null);
                    attachmentNode.AddParent(nodes[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// The nodes less those that are only in the copy as an attachment of another node.
        /// </summary>
        public static List<PluginOperationNode> ExcludeAttachmentsRequestWrapper(CopyContext context, List<PluginOperationNode> nodes)
        {
            ReqCopy.GetAttachments request = new ReqCopy.GetAttachments(Connection, context, nodes.Select(node => node.FileVersion).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            HashSet<File> attachments = new HashSet<File>(request.Result.SelectMany(list => list).Select(version => version.File));
            return nodes.Where((node, index) => index == 0 || !attachments.Contains(node.FileVersion.File)).ToList();
        }

        #endregion
    }
}
