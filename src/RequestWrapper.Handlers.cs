using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Connectivity.Common;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;
using PluginOperationNode = Connectivity.Explorer.Document.PluginOperationNode;
using PluginStatus = Connectivity.Explorer.Document.PluginStatus;
using ReqBom = Connectivity.Request.Document.Request.ExtensionHandler.BomBuilder;
using ReqMove = Connectivity.Request.Document.Request.ExtensionHandler.Move;
using ReqOpen = Connectivity.Request.Document.Request.ExtensionHandler.Open;
using ReqPackAndGo = Connectivity.Request.Document.Request.ExtensionHandler.PackAndGo;
using ReqView = Connectivity.Request.Document.Request.ExtensionHandler.View;
using ZipFile = Connectivity.Request.Common.Request.ZipFile;

namespace Connectivity.Explorer.Document
{
    public static partial class RequestWrapper
    {
        #region Move

        /// <summary>
        /// The move handler for files of this name.
        /// </summary>
        public static MoveContext CreateMoveContextRequestWrapper(string fileName)
        {
            ReqMove.CreateMoveContext request = new ReqMove.CreateMoveContext(Connection, fileName);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether the handler can rewrite the node's references; a null node asks about the
        /// handler in general.
        /// </summary>
        public static bool CanUpdateReferencesRequestWrapper(MoveContext context, PluginOperationNode node)
        {
            ReqMove.CanUpdateReferences request = new ReqMove.CanUpdateReferences(Connection, context, node == null ? null : node.FileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether the parent's reference to the child breaks when both go from their original
        /// folders to their new ones.
        /// </summary>
        public static bool DoesChildReferenceNeedToBeUpdatedRequestWrapper(MoveContext context, PluginOperationNode parent, PluginOperationNode child)
        {
            ReqMove.DoesChildReferenceNeedToBeUpdated request = new ReqMove.DoesChildReferenceNeedToBeUpdated(Connection, context,
                parent.FileVersion, parent.OrigVirtualPath, parent.VirtualPath, child.FileVersion, child.OrigVirtualPath, child.VirtualPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Marks each node whose references to its children break in the move as one whose child
        /// references must be updated.
        /// </summary>
        public static void EvaluateIfChildRefencesNeedUpdatingRequestWrapper(MoveContext context, List<PluginOperationNode> nodes)
        {
            foreach (PluginOperationNode node in nodes)
            {
                bool needsUpdate = false;
                foreach (PluginVersionDependency dependency in node.ChildDependencies)
                {
                    if (!dependency.ManualAdd && DoesChildReferenceNeedToBeUpdatedRequestWrapper(context, node, dependency.OperationNode))
                    {
                        needsUpdate = true;
                        break;
                    }
                }
                node.UpdateChildReferences = needsUpdate;
            }
        }

        /// <summary>
        /// The problems the handler sees with moving these nodes; empty when there are none.
        /// </summary>
        public static List<string> CheckMoveValidityRequestWrapper(MoveContext context, List<PluginOperationNode> nodes)
        {
            ReqMove.CheckMoveValidity request = new ReqMove.CheckMoveValidity(Connection, context,
                nodes.Select(node => node.FileVersion).ToList(), nodes.Select(node => node.VirtualPath).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The nodes whose references really need rewriting, as the handler judges them.
        /// </summary>
        public static List<PluginOperationNode> OptimizeFilesToBeUpdatedRequestWrapper(MoveContext context, List<PluginOperationNode> nodes)
        {
            ReqMove.OptimizeFilesToBeUpdated request = new ReqMove.OptimizeFilesToBeUpdated(Connection, context, nodes.Select(node => node.FileVersion).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            HashSet<File> kept = new HashSet<File>(request.Result.Select(version => version.File));
            return nodes.Where(node => kept.Contains(node.FileVersion.File)).ToList();
        }

        /// <summary>
        /// Nodes for the files the handler needs beside the moved ones (files added by hand and
        /// preview files), each in the folder it lives in.
        /// </summary>
        public static List<PluginOperationNode> GetRestrictionsListRequiredFilesRequestWrapper(MoveContext context, List<File> files)
        {
            ReqMove.GetRestrictionsListRequiredFiles request = new ReqMove.GetRestrictionsListRequiredFiles(Connection, context, files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result.Select(version => CreateOperationNode(version, null)).ToList();
        }

        /// <summary>
        /// What keeps the files, with the nodes that depend on them, from moving to the target
        /// folder.
        /// </summary>
        public static List<RequestStringInformation> GetVaultMoveRestrictionsRequestWrapper(MoveContext context, List<File> files,
            Dictionary<File, List<PluginOperationNode>> parentToDependencies, Folder targetFolder)
        {
            Dictionary<File, List<FileVersion>> dependencies = new Dictionary<File, List<FileVersion>>();
            foreach (KeyValuePair<File, List<PluginOperationNode>> pair in parentToDependencies)
            {
                dependencies[pair.Key] = pair.Value.Select(node => node.FileVersion).ToList();
            }
            ReqMove.GetVaultMoveRestrictions request = new ReqMove.GetVaultMoveRestrictions(Connection, context, files, dependencies, targetFolder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether the handler must look at the downloaded file before the move.
        /// </summary>
        public static bool IsPrecheckRequiredRequestWrapper(MoveContext context, FileVersion fileVersion, string localPath)
        {
            ReqMove.IsPrecheckRequired request = new ReqMove.IsPrecheckRequired(Connection, context, fileVersion, localPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Why the downloaded file cannot move; empty when it can.
        /// </summary>
        public static string GetMoveRestrictionsRequestWrapper(MoveContext context, FileVersion fileVersion, string localPath)
        {
            ReqMove.GetMoveRestrictions request = new ReqMove.GetMoveRestrictions(Connection, context, fileVersion, localPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static void PostVaultMoveRequestWrapper(MoveContext context, FileVersion fileVersion, Folder sourceFolder, Folder targetFolder)
        {
            ReqMove.PostVaultMove request = new ReqMove.PostVaultMove(Connection, context, fileVersion, sourceFolder, targetFolder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Whether the file's own references must be rewritten when it moves.
        /// </summary>
        public static bool FileNeedsUpdateReferencesRequestWrapper(MoveContext context, FileVersion.Path filePath)
        {
            ReqMove.FileNeedsUpdateReferences request = new ReqMove.FileNeedsUpdateReferences(Connection, context, filePath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether a parent must rewrite its references when the folder is renamed or moved.
        /// </summary>
        public static bool ParentNeedsUpdateReferencesRequestWrapper(MoveContext context, FileVersion.Path parentPath, VirtualFolder folder)
        {
            ReqMove.ParentNeedsUpdateReferences request = new ReqMove.ParentNeedsUpdateReferences(Connection, context, parentPath, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether the version's references are relative to its parent's location.
        /// </summary>
        public static bool ReferencesAreRelativeToParentRequestWrapper(MoveContext context, FileVersion fileVersion)
        {
            ReqMove.ReferencesAreRelativeToParent request = new ReqMove.ReferencesAreRelativeToParent(Connection, context, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Why the files cannot go to the target folder; empty when they can.
        /// </summary>
        public static List<string> IsTargetLocationValidRequestWrapper(MoveContext context, Folder targetFolder, List<File> files)
        {
            ReqMove.IsTargetLocationValid request = new ReqMove.IsTargetLocationValid(Connection, context, targetFolder, files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// What GetMoveDependenciesRequestWrapper hands back: per file, its node first and then the
        /// nodes of the versions whose references it must update.
        /// </summary>
        public class MoveDependenciesResult
        {
            public bool result;
            public Dictionary<File, List<PluginOperationNode>> opNodeDict = new Dictionary<File, List<PluginOperationNode>>();
        }

        /// <summary>
        /// The parents a moved node pulls in, and why the move cannot go on (empty when it can).
        /// </summary>
        public class AdditionalDependenciesResult
        {
            public List<PluginOperationNode> additionalDependencies = new List<PluginOperationNode>();
            public string restriction = string.Empty;
        }

        /// <summary>
        /// One status per dependency whose reference was read; result is false when one failed.
        /// </summary>
        public class GatherReferencesResult
        {
            public bool result;
            public List<PluginStatus> references = new List<PluginStatus>();
        }

        /// <summary>
        /// One status per dependency whose reference was rewritten, and the node of the project
        /// file used for it (null when none).
        /// </summary>
        public class UpdateReferencesResult
        {
            public bool result;
            public List<PluginStatus> statusList = new List<PluginStatus>();
            public PluginOperationNode projectNode;
        }

        /// <summary>
        /// The nodes of a move: for each file the server links to the moved files, its node first
        /// and then the nodes of what it references. Moved files sit in the source folder and take
        /// the Move operation; every node gets localRootDir.
        /// </summary>
        public static MoveDependenciesResult GetMoveDependenciesRequestWrapper(List<File> files, string localRootDir,
            Folder sourceFolder, bool useRevisions)
        {
            ReqMove.GetMoveDependencies request = new ReqMove.GetMoveDependencies(Connection, files, localRootDir, sourceFolder, useRevisions);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            HashSet<File> moved = new HashSet<File>(files);
            Dictionary<File, PluginOperationNode> nodes = new Dictionary<File, PluginOperationNode>();
            Func<FileVersion, PluginOperationNode> nodeOf = version =>
            {
                PluginOperationNode node;
                if (!nodes.TryGetValue(version.File, out node))
                {
                    bool isMoved = moved.Contains(version.File);
                    node = CreateOperationNode(version, isMoved ? sourceFolder : null);
                    node.LocalRootDir = localRootDir;
                    if (isMoved)
                        node.OperationType = PluginOperationNode.FileOperationType.Move;
                    nodes[version.File] = node;
                }
                return node;
            };

            MoveDependenciesResult result = new MoveDependenciesResult();
            result.result = request.Result.result;
            foreach (KeyValuePair<File, List<FileVersion>> pair in request.Result.opNodeDict)
            {
                PluginOperationNode parent = nodeOf(pair.Key.FileVersion);
                List<PluginOperationNode> list = new List<PluginOperationNode>();
                list.Add(parent);
                foreach (FileVersion version in pair.Value)
                {
                    PluginOperationNode child = nodeOf(version);
                    parent.AddChild(child, false, null, null, false, null);
                    child.AddParent(parent);
                    list.Add(child);
                }
                result.opNodeDict[pair.Key] = list;
            }
            return result;
        }

        /// <summary>
        /// The parents the handler wants moved or updated with the node, linked to it and rooted
        /// where it is.
        /// </summary>
        public static AdditionalDependenciesResult GatherAdditionalDependenciesRequestWrapper(MoveContext context, PluginOperationNode node)
        {
            ReqMove.GatherAdditionalDependencies request = new ReqMove.GatherAdditionalDependencies(Connection, context, node.FileVersion, node.LocalPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            AdditionalDependenciesResult result = new AdditionalDependenciesResult();
            result.restriction = request.Result.restriction ?? string.Empty;
            foreach (FileVersion version in request.Result.additionalDependencies)
            {
                PluginOperationNode parent = CreateOperationNode(version, null);
                if (node.LocalRootDir != null)
                    parent.LocalRootDir = node.LocalRootDir;
                parent.AddChild(node, false, null, null, false, null);
                node.AddParent(parent);
                result.additionalDependencies.Add(parent);
            }
            return result;
        }

        /// <summary>
        /// Lets the handler read the references the parent holds to the given dependencies; the
        /// notifier moves on once per dependency.
        /// </summary>
        public static GatherReferencesResult GatherReferencesRequestWrapper(MoveContext context, PluginOperationNode parent,
            List<PluginOperationNode> dependencies, IProgressNotifier progressNotifier)
        {
            ReqMove.GatherReferences request = new ReqMove.GatherReferences(Connection, context, parent.FileVersion, parent.LocalPath,
                dependencies.Select(node => node.FileVersion).ToList(), dependencies.Select(node => node.LocalPath).ToList(),
                progressNotifier == null ? (Action)null : progressNotifier.IncrementProgress);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            GatherReferencesResult result = new GatherReferencesResult();
            result.result = request.Result.result;
            result.references = request.Result.references.Select(ToPluginStatus).ToList();
            return result;
        }

        /// <summary>
        /// Lets the handler rewrite the parent's references to the dependencies' new locations;
        /// the notifier moves on once per dependency.
        /// </summary>
        public static UpdateReferencesResult UpdateReferencesRequestWrapper(MoveContext context, PluginOperationNode parent,
            List<PluginOperationNode> dependencies, IProgressNotifier progressNotifier)
        {
            ReqMove.UpdateReferences request = new ReqMove.UpdateReferences(Connection, context, parent.FileVersion, parent.LocalPath,
                dependencies.Select(node => node.FileVersion).ToList(), dependencies.Select(node => node.NewFilePath).ToList(),
                progressNotifier == null ? (Action)null : progressNotifier.IncrementProgress);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            UpdateReferencesResult result = new UpdateReferencesResult();
            result.result = request.Result.result;
            result.statusList = request.Result.statusList.Select(ToPluginStatus).ToList();
            result.projectNode = request.Result.projectNode == null ? null : CreateOperationNode(request.Result.projectNode, null);
            return result;
        }

        private static PluginStatus ToPluginStatus(ReferenceStatus status)
        {
            return new PluginStatus(status.FileVersion.Name,
                status.Success ? PluginStatus.PluginStatusCode.SUCCEED : PluginStatus.PluginStatusCode.FAIL,
                status.Message ?? string.Empty);
        }

        #endregion

        #region Open and view

        /// <summary>
        /// The open handler for files of this name and class (a general one when no handler
        /// claims them).
        /// </summary>
        public static OpenContext GetOpenContextRequestWrapper(string fileName, string fileClass)
        {
            ReqOpen.GetOpenContext request = new ReqOpen.GetOpenContext(Connection, fileName, fileClass);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The node of the version to open first, then the nodes of everything it uses.
        /// </summary>
        public static List<PluginOperationNode> GetOpenDependentsRequestWrapper(OpenContext context, FileVersion fileVersion, bool getLatest,
            bool useRevisions, Folder folder)
        {
            return BuildOperationNodes(fileVersion, folder, getLatest, false, true, true);
        }

        /// <summary>
        /// Nodes for the project files the handler opens the version with; null when it uses
        /// none.
        /// </summary>
        public static List<PluginOperationNode> GetProjectFilesRequestWrapper(OpenContext context, FileVersion fileVersion, Folder folder)
        {
            ReqOpen.GetProjectFiles request = new ReqOpen.GetProjectFiles(Connection, context, fileVersion, folder);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            if (request.Result == null)
                return null;
            return request.Result.Select(version => CreateOperationNode(version, null)).ToList();
        }

        /// <summary>
        /// The nodes whose files the handler needs on disk to open the file.
        /// </summary>
        public static List<PluginOperationNode> GetDownloadListRequestWrapper(OpenContext context, List<PluginOperationNode> nodes)
        {
            ReqOpen.GetDownloadList request = new ReqOpen.GetDownloadList(Connection, context, nodes.Select(node => node.FileVersion).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            HashSet<File> needed = new HashSet<File>(request.Result.Select(version => version.File));
            return nodes.Where(node => needed.Contains(node.FileVersion.File)).ToList();
        }

        /// <summary>
        /// Opens the node's local file in its application, with the project file when one is
        /// given.
        /// </summary>
        public static OpenResultData OpenRequestWrapper(OpenContext context, EditAbility editAbility, string fileOpenBehaviorKey,
            PluginOperationNode node, PluginOperationNode projectNode)
        {
            ReqOpen.Open request = new ReqOpen.Open(Connection, context, editAbility, fileOpenBehaviorKey, node.FileVersion, node.LocalPath,
                projectNode == null ? null : projectNode.FileVersion, projectNode == null ? null : projectNode.LocalPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The view handler for files of this name and class.
        /// </summary>
        public static ViewContext GetViewContextRequestWrapper(string fileName, string fileClass)
        {
            ReqView.GetViewContext request = new ReqView.GetViewContext(Connection, fileName, fileClass);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// How to show the version from the given directory: which viewer, and what to tell the
        /// user.
        /// </summary>
        public static ViewInfo GetViewInfoRequestWrapper(ViewContext context, FileVersion fileVersion, string directory)
        {
            ReqView.GetViewInfo request = new ReqView.GetViewInfo(Connection, context, fileVersion, directory);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Whether every link of the version points at the latest version of its target.
        /// </summary>
        public static bool AreLinksLatestRequestWrapper(FileVersion fileVersion, bool recurse)
        {
            foreach (FileVersion.Dependency dependency in GetChildDependenciesRequestWrapper(fileVersion, recurse, false, File.Attributes.None, false))
            {
                FileVersion latest = GetLatestFileVersionRequestWrapper(dependency.Child.File, false);
                if (latest != null && latest.Id != dependency.Child.Id)
                    return false;
            }
            return true;
        }

        #endregion

        #region Pack and go

        /// <summary>
        /// The nodes to pack for the version (out list, the version first) and the node of the
        /// project file it is packed with (null when there is none).
        /// </summary>
        public static void GetDependentsRequestWrapper(PackAndGoContext context, FileVersion fileVersion, bool getLatest, bool releasedBiased,
            bool isRevisionSupported, bool includeRelatedDocuments, bool includeParents, bool recurseParents, bool includeDependents,
            bool includeAttachments, out List<PluginOperationNode> nodes, out PluginOperationNode projectNode)
        {
            // Hidden children too: the view files FilterList keeps for DWF packages.
            nodes = BuildOperationNodes(fileVersion, null, getLatest, isRevisionSupported && releasedBiased, includeDependents || includeAttachments, true, File.Attributes.Hidden);
            Dictionary<File, PluginOperationNode> byFile = nodes.ToDictionary(node => node.FileVersion.File);
            if (includeParents || includeRelatedDocuments)
            {
                // Documents are looked for from each packed file, other parents from the version only.
                HashSet<PluginOperationNode> dependents = new HashSet<PluginOperationNode>(nodes.Skip(1));
                Queue<PluginOperationNode> pending = new Queue<PluginOperationNode>(nodes);
                while (pending.Count > 0)
                {
                    PluginOperationNode child = pending.Dequeue();
                    foreach (FileVersion.Dependency dependency in GetParentDependenciesRequestWrapper(child.FileVersion, false, getLatest, File.Attributes.None, releasedBiased).OrderByDescending(parent => parent.Parent.VersionNumber))
                    {
                        FileVersion parentVersion = dependency.Parent;
                        bool isDocument = (int)parentVersion.FileClass == (int)Autodesk.Connectivity.WebServices.FileClassification.DesignDocument;
                        if (byFile.ContainsKey(parentVersion.File) || !(includeParents && !dependents.Contains(child) || isDocument))
                            continue;
                        PluginOperationNode parentNode = CreateOperationNode(parentVersion, null);
                        parentNode.AddChild(child, false, dependency.LinkType, dependency.RefId, false, null);
                        child.AddParent(parentNode);
                        byFile[parentVersion.File] = parentNode;
                        nodes.Add(parentNode);
                        if (recurseParents)
                            pending.Enqueue(parentNode);
                    }
                }
            }

            projectNode = null;
            File projectFile = GetProjectForFileRequestWrapper(context, fileVersion.File);
            if (projectFile != null)
                projectNode = CreateOperationNode(projectFile.FileVersion, null);
        }

        /// <summary>
        /// The project file the handler packs with the file; null when there is none.
        /// </summary>
        public static File GetProjectForFileRequestWrapper(PackAndGoContext context, File file)
        {
            ReqPackAndGo.GetProjectForFile request = new ReqPackAndGo.GetProjectForFile(Connection, context, file);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Lets the handler adjust a packed project file before the package is written.
        /// </summary>
        public static void PreProcessRequestWrapper(PackAndGoContext context, FileVersion projectFileVersion, string virtualPath, string localPath)
        {
            ReqPackAndGo.PreProcess request = new ReqPackAndGo.PreProcess(Connection, context, projectFileVersion, virtualPath, localPath);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        /// <summary>
        /// Writes the entries into a new zip file at the path and returns it.
        /// </summary>
        public static FileInfo CreateZipFileRequestWrapper(string zipFilePath, List<ZipFile.CreateZipFile.ZipFileEntry> entries)
        {
            ZipFile.CreateZipFile request = new ZipFile.CreateZipFile(zipFilePath, entries);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Merges the visualization files into one file at outputFileName.
        /// </summary>
        public static void MergeDWFFilesRequestWrapper(List<DWFInputFile> inputFiles, string outputFileName, bool overwrite)
        {
            Connectivity.Request.Common.Request.Dwf.MergeDWFFiles request = new Connectivity.Request.Common.Request.Dwf.MergeDWFFiles(inputFiles, outputFileName, overwrite);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        #endregion

        #region Bill of materials and rules

        /// <summary>
        /// The BOM builder for files of this name.
        /// </summary>
        public static BomBuilderContext GetBomBuildContextRequestWrapper(string fileName)
        {
            ReqBom.GetBomBuildContext request = new ReqBom.GetBomBuildContext(Connection, fileName);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static string GetComponentNameRequestWrapper(string fileName, bool isInternal)
        {
            return GetComponentNameRequestWrapper(GetBomBuildContextRequestWrapper(fileName), fileName, isInternal);
        }

        /// <summary>
        /// The component name the BOM shows for the file; null when the builder gives none.
        /// </summary>
        public static string GetComponentNameRequestWrapper(BomBuilderContext context, string fileName, bool isInternal)
        {
            ReqBom.GetComponentName request = new ReqBom.GetComponentName(Connection, context, fileName, isInternal);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The node's BOM with its components renamed as the nodes of the operation are;
        /// updatePartNumber renames part numbers too.
        /// </summary>
        public static BOMData UpdateBOMDataRequestWrapper(PluginOperationNode node, bool updatePartNumber, List<PluginOperationNode> nodes)
        {
            ReqBom.UpdateBOMData request = new ReqBom.UpdateBOMData(Connection, node.FileVersion, node.NewFileName, updatePartNumber,
                nodes.Select(other => other.FileVersion).ToList(), nodes.Select(other => other.NewFileName).ToList());
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Takes the rules out of each local file; the result tells, per path, what went wrong
        /// (empty when nothing did).
        /// </summary>
        public static Dictionary<string, string> RemoveiLogicRules(List<string> filePaths)
        {
            Connectivity.Request.Document.Request.File.RemoveiLogicRules request = new Connectivity.Request.Document.Request.File.RemoveiLogicRules(filePaths);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        #endregion
    }
}
