// Stand-in for the client request layer: extension-handler requests (Connectivity.Request.Document.Request.ExtensionHandler.Move/Copy/Open/View/PackAndGo/BomBuilder).
// Each calls the handler registered for the file type (ExtensionHandlers), else does the default work against the server store.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Document.Currency.ExtensionHandler
{
    /// <summary>How updating one reference went.</summary>
    public class ReferenceStatus
    {
        public ReferenceStatus(global::Connectivity.Services.Document.FileVersion fileVersion, string path, bool success, string message) { FileVersion = fileVersion; Path = path; Success = success; Message = message; }
        public global::Connectivity.Services.Document.FileVersion FileVersion { get; }
        public string Path { get; }
        public bool Success { get; }
        public string Message { get; }
    }

    internal static class HandlerStore
    {
        public static ServerStore Store => ServerStore.Instance;
        public static bool CheckedOutByOther(long masterId) { FileRec f = Store.GetFile(masterId); return f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id; }
        public static bool InLibrary(long folderId)
        {
            for (FolderRec f = Store.FindFolder(folderId); f != null; f = Store.FindFolder(f.ParentId)) if (f.IsLibrary) return true;
            return false;
        }
        /// <summary>The project files (.ipj) of a folder or its nearest ancestor that has any (latest versions).</summary>
        public static List<VersionRec> ProjectFiles(long folderId)
        {
            for (FolderRec f = Store.FindFolder(folderId); f != null; f = Store.FindFolder(f.ParentId))
            {
                var found = Store.FilesInFolder(f.Id).Where(x => x.Name.EndsWith(".ipj", StringComparison.OrdinalIgnoreCase)).Select(x => x.Latest).ToList();
                if (found.Count > 0) return found;
            }
            return new List<VersionRec>();
        }
        public static string Relative(VirtualFolder from, VirtualFolder to)
        {
            var a = from.GetPathSegments(); var b = to.GetPathSegments();
            int common = 0; while (common < a.Count && common < b.Count && string.Equals(a[common], b[common], StringComparison.OrdinalIgnoreCase)) common++;
            return string.Join("/", Enumerable.Repeat("..", a.Count - common).Concat(b.Skip(common)));
        }
    }
}

namespace Connectivity.Request.Document.Request.ExtensionHandler.Move
{
    using File = global::Connectivity.Services.Document.File;
    using Folder = global::Connectivity.Services.Document.Folder;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;

    public class CreateMoveContext : RequestBase<MoveContext>
    {
        readonly string m_name;
        public CreateMoveContext(Connection connection, string fileName) { m_name = fileName; }
        protected override MoveContext Run() => new MoveContext(m_name, ExtensionHandlers.Find<IMoveExtensionHandler>(m_name));
    }

    /// <summary>Whether the handler can rewrite references (of the version, or in general); without a handler the server's reference paths are updated.</summary>
    public class CanUpdateReferences : RequestBase<bool>
    {
        readonly MoveContext m_ctx; readonly FileVersion m_fv;
        public CanUpdateReferences(Connection connection, MoveContext context, FileVersion fileVersion) { m_ctx = context; m_fv = fileVersion; }
        protected override bool Run() => m_ctx?.Handler == null || m_ctx.Handler.CanUpdateReferences(m_fv);
    }

    /// <summary>A parent's reference to a child breaks when the relative path between their folders changes.</summary>
    public class DoesChildReferenceNeedToBeUpdated : RequestBase<bool>
    {
        readonly VirtualFolder m_pOld, m_pNew, m_cOld, m_cNew;
        public DoesChildReferenceNeedToBeUpdated(Connection connection, MoveContext context, FileVersion parent, VirtualFolder parentOld, VirtualFolder parentNew,
            FileVersion child, VirtualFolder childOld, VirtualFolder childNew) { m_pOld = parentOld; m_pNew = parentNew ?? parentOld; m_cOld = childOld; m_cNew = childNew ?? childOld; }
        protected override bool Run() => m_pOld != null && m_cOld != null &&
            !string.Equals(HandlerStore.Relative(m_pOld, m_cOld), HandlerStore.Relative(m_pNew, m_cNew), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Problems of moving the versions to their new paths: a different file of the same name exists there.</summary>
    public class CheckMoveValidity : RequestBase<List<string>>
    {
        readonly List<FileVersion> m_fvs; readonly List<VirtualFolder> m_paths;
        public CheckMoveValidity(Connection connection, MoveContext context, List<FileVersion> fileVersions, List<VirtualFolder> newPaths) { m_fvs = fileVersions ?? new List<FileVersion>(); m_paths = newPaths ?? new List<VirtualFolder>(); }
        protected override List<string> Run()
        {
            var problems = new List<string>();
            for (int i = 0; i < m_fvs.Count && i < m_paths.Count; i++)
            {
                if (m_paths[i] == null) continue;
                FileRec existing = Store.FindFileByPath(m_paths[i].AddFileNameToPath(m_fvs[i].Name));
                if (existing != null && existing.MasterId != m_fvs[i].MasterId) problems.Add(m_fvs[i].Name + ": a file of that name exists in " + m_paths[i].FolderPathWithoutEndDelimeter());
            }
            return problems;
        }
    }

    /// <summary>Of the versions, those that reference other files (only they have references to update).</summary>
    public class OptimizeFilesToBeUpdated : RequestBase<List<FileVersion>>
    {
        readonly List<FileVersion> m_fvs;
        public OptimizeFilesToBeUpdated(Connection connection, MoveContext context, List<FileVersion> fileVersions) { m_fvs = fileVersions ?? new List<FileVersion>(); }
        protected override List<FileVersion> Run() => m_fvs.Where(v => Store.ChildrenOf(v.Id, false).Count > 0).ToList();
    }

    /// <summary>The versions whose state decides the move restrictions: the latest parents of the files.</summary>
    public class GetRestrictionsListRequiredFiles : RequestBase<List<FileVersion>>
    {
        readonly List<File> m_files;
        public GetRestrictionsListRequiredFiles(Connection connection, MoveContext context, List<File> files) { m_files = files ?? new List<File>(); }
        protected override List<FileVersion> Run() =>
            m_files.SelectMany(f => Store.ParentsOfFile(f.MasterId, false)).Select(d => Store.FileOfVersion(d.ParentVersionId)).Where(p => !p.Deleted).Distinct()
                .Select(p => Wrap.Version(p.Latest)).ToList();
    }

    /// <summary>Why files cannot move: checked out by another user, a name taken in the target, a dependent checked out by another user.</summary>
    public class GetVaultMoveRestrictions : RequestBase<List<RequestStringInformation>>
    {
        readonly List<File> m_files; readonly Dictionary<File, List<FileVersion>> m_dependents; readonly Folder m_target;
        public GetVaultMoveRestrictions(Connection connection, MoveContext context, List<File> files, Dictionary<File, List<FileVersion>> dependents, Folder target)
        { m_files = files ?? new List<File>(); m_dependents = dependents; m_target = target; }
        protected override List<RequestStringInformation> Run()
        {
            var list = new List<RequestStringInformation>();
            foreach (File f in m_files)
            {
                if (HandlerStore.CheckedOutByOther(f.MasterId)) list.Add(new RequestStringInformation(f.Name, f.Name + " is checked out by another user."));
                if (m_target != null && Store.FilesInFolder(m_target.Id).Any(x => x.MasterId != f.MasterId && string.Equals(x.Name, f.Name, StringComparison.OrdinalIgnoreCase)))
                    list.Add(new RequestStringInformation(f.Name, "A file named " + f.Name + " exists in " + m_target.FullName + "."));
                if (m_dependents != null && m_dependents.TryGetValue(f, out var deps))
                    foreach (FileVersion d in deps.Where(d => HandlerStore.CheckedOutByOther(d.MasterId)))
                        list.Add(new RequestStringInformation(f.Name, d.Name + " references it and is checked out by another user."));
            }
            return list;
        }
    }

    public class IsPrecheckRequired : RequestBase<bool>
    {
        readonly MoveContext m_ctx;
        public IsPrecheckRequired(Connection connection, MoveContext context, FileVersion fileVersion, string localPath) { m_ctx = context; }
        protected override bool Run() => m_ctx?.Handler != null;
    }

    /// <summary>Why the version cannot move (empty when it can).</summary>
    public class GetMoveRestrictions : RequestBase<string>
    {
        readonly FileVersion m_fv;
        public GetMoveRestrictions(Connection connection, MoveContext context, FileVersion fileVersion, string localPath) { m_fv = fileVersion; }
        protected override string Run() => HandlerStore.CheckedOutByOther(m_fv.MasterId) ? m_fv.Name + " is checked out by another user." : string.Empty;
    }

    /// <summary>After the server moved a file: references to it from other files are given the new path.</summary>
    public class PostVaultMove : CommandBase
    {
        readonly FileVersion m_fv; readonly Folder m_target;
        public PostVaultMove(Connection connection, MoveContext context, FileVersion fileVersion, Folder sourceFolder, Folder targetFolder) { m_fv = fileVersion; m_target = targetFolder; }
        protected override void Run()
        {
            string newPath = Store.FilePath(m_fv.MasterId);
            foreach (DependencyRec d in Store.ParentsOfFile(m_fv.MasterId, false)) if (!string.IsNullOrEmpty(d.Source)) d.Source = newPath;
        }
    }

    public class FileNeedsUpdateReferences : RequestBase<bool>
    {
        readonly FileVersion.Path m_path;
        public FileNeedsUpdateReferences(Connection connection, MoveContext context, FileVersion.Path filePath) { m_path = filePath; }
        protected override bool Run() => m_path?.FileVersion != null && Store.ChildrenOf(m_path.FileVersion.Id, false).Count > 0;
    }

    /// <summary>Whether the parent references files inside the folder (whose path changes).</summary>
    public class ParentNeedsUpdateReferences : RequestBase<bool>
    {
        readonly FileVersion.Path m_parent; readonly VirtualFolder m_folder;
        public ParentNeedsUpdateReferences(Connection connection, MoveContext context, FileVersion.Path parentPath, VirtualFolder folder) { m_parent = parentPath; m_folder = folder; }
        protected override bool Run() => m_parent?.FileVersion != null && m_folder != null &&
            Store.ChildrenOf(m_parent.FileVersion.Id, false).Any(d => VirtualFolder.FromVirtualFilePath(Store.FilePath(Store.GetVersion(d.ChildVersionId).MasterId)).IsEqualOrSubFolderOf(m_folder, true));
    }

    /// <summary>Whether the version's references are relative paths (not rooted).</summary>
    public class ReferencesAreRelativeToParent : RequestBase<bool>
    {
        readonly FileVersion m_fv;
        public ReferencesAreRelativeToParent(Connection connection, MoveContext context, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override bool Run() => Store.ChildrenOf(m_fv.Id, false).All(d => string.IsNullOrEmpty(d.Source) || !(d.Source.StartsWith("$") || Path.IsPathRooted(d.Source)));
    }

    public class IsTargetLocationValid : RequestBase<List<string>>
    {
        readonly Folder m_target; readonly List<File> m_files;
        public IsTargetLocationValid(Connection connection, MoveContext context, Folder targetFolder, List<File> files) { m_target = targetFolder; m_files = files ?? new List<File>(); }
        protected override List<string> Run()
        {
            var problems = new List<string>();
            if (m_target == null) { problems.Add("No target folder."); return problems; }
            foreach (File f in m_files)
                if (Store.FilesInFolder(m_target.Id).Any(x => x.MasterId != f.MasterId && string.Equals(x.Name, f.Name, StringComparison.OrdinalIgnoreCase)))
                    problems.Add("A file named " + f.Name + " exists in " + m_target.FullName + ".");
            return problems;
        }
    }

    /// <summary>For each file that references a moving file (and each moving file), the versions whose references it has to update.</summary>
    public class GetMoveDependencies : RequestBase<GetMoveDependencies.ResultData>
    {
        public class ResultData
        {
            public bool result;
            public Dictionary<File, List<FileVersion>> opNodeDict = new Dictionary<File, List<FileVersion>>();
        }
        readonly List<File> m_files;
        public GetMoveDependencies(Connection connection, List<File> files, string localRootDir, Folder sourceFolder, bool useRevisions) { m_files = files ?? new List<File>(); }
        protected override ResultData Run()
        {
            var r = new ResultData();
            void Add(File key, FileVersion v) { if (!r.opNodeDict.TryGetValue(key, out var l)) r.opNodeDict[key] = l = new List<FileVersion>(); if (!l.Contains(v)) l.Add(v); }
            foreach (File f in m_files)
            {
                FileRec rec = Store.GetFile(f.MasterId);
                FileVersion latest = Wrap.Version(rec.Latest);
                foreach (DependencyRec d in Store.ChildrenOf(rec.Latest.Id, false)) Add(f, Wrap.Version(d.ChildVersionId));
                foreach (DependencyRec d in Store.ParentsOfFile(f.MasterId, false)) Add(Wrap.FileOfVersion(Store.GetVersion(d.ParentVersionId)), latest);
                if (!r.opNodeDict.ContainsKey(f)) r.opNodeDict[f] = new List<FileVersion>();
            }
            r.result = true;
            return r;
        }
    }

    /// <summary>The files whose references change too when the version moves: its latest parents.</summary>
    public class GatherAdditionalDependencies : RequestBase<GatherAdditionalDependencies.ResultData>
    {
        public class ResultData
        {
            public List<FileVersion> additionalDependencies = new List<FileVersion>();
            public string restriction;
        }
        readonly FileVersion m_fv;
        public GatherAdditionalDependencies(Connection connection, MoveContext context, FileVersion fileVersion, string localPath) { m_fv = fileVersion; }
        protected override ResultData Run()
        {
            var r = new ResultData();
            foreach (FileRec p in Store.ParentsOfFile(m_fv.MasterId, false).Select(d => Store.FileOfVersion(d.ParentVersionId)).Where(p => !p.Deleted).Distinct())
            {
                if (p.CheckedOut && p.CheckedOutUserId != Store.CurrentUser.Id) r.restriction = p.Name + " references " + m_fv.Name + " and is checked out by another user.";
                r.additionalDependencies.Add(Wrap.Version(p.Latest));
            }
            return r;
        }
    }

    /// <summary>The references of a parent to its dependencies, as the server records them.</summary>
    public class GatherReferences : RequestBase<GatherReferences.ResultData>
    {
        public class ResultData
        {
            public bool result;
            public List<ReferenceStatus> references = new List<ReferenceStatus>();
        }
        readonly FileVersion m_parent; readonly List<FileVersion> m_deps; readonly Action m_progress;
        public GatherReferences(Connection connection, MoveContext context, FileVersion parent, string parentLocalPath, List<FileVersion> dependencies, List<string> dependencyLocalPaths, Action incrementProgress)
        { m_parent = parent; m_deps = dependencies ?? new List<FileVersion>(); m_progress = incrementProgress; }
        protected override ResultData Run()
        {
            var r = new ResultData { result = true };
            var children = Store.ChildrenOf(m_parent.Id, false);
            foreach (FileVersion d in m_deps)
            {
                DependencyRec rec = children.FirstOrDefault(c => Store.GetVersion(c.ChildVersionId).MasterId == d.MasterId);
                r.references.Add(new ReferenceStatus(d, rec?.Source, rec != null, rec == null ? m_parent.Name + " does not reference " + d.Name : null));
                if (rec == null) r.result = false;
                m_progress?.Invoke();
            }
            return r;
        }
    }

    /// <summary>Gives the parent's references to the dependencies their new paths: through the handler when one is registered, else in the server's records.</summary>
    public class UpdateReferences : RequestBase<UpdateReferences.ResultData>
    {
        public class ResultData
        {
            public bool result;
            public List<ReferenceStatus> statusList = new List<ReferenceStatus>();
            /// <summary>The project file used to resolve the references (null when none).</summary>
            public FileVersion projectNode;
        }
        readonly MoveContext m_ctx; readonly FileVersion m_parent; readonly string m_parentPath; readonly List<FileVersion> m_deps; readonly List<string> m_newPaths; readonly Action m_progress;
        public UpdateReferences(Connection connection, MoveContext context, FileVersion parent, string parentLocalPath, List<FileVersion> dependencies, List<string> newPaths, Action incrementProgress)
        { m_ctx = context; m_parent = parent; m_parentPath = parentLocalPath; m_deps = dependencies ?? new List<FileVersion>(); m_newPaths = newPaths ?? new List<string>(); m_progress = incrementProgress; }
        protected override ResultData Run()
        {
            var r = new ResultData { result = true };
            VersionRec project = HandlerStore.ProjectFiles(Store.GetFile(m_parent.MasterId).FolderId).FirstOrDefault();
            if (project != null) r.projectNode = Wrap.Version(project);
            if (m_ctx?.Handler != null)
            {
                r.result = m_ctx.Handler.UpdateReferences(m_parent, m_parentPath, m_deps, m_newPaths);
                foreach (FileVersion d in m_deps) { r.statusList.Add(new ReferenceStatus(d, null, r.result, null)); m_progress?.Invoke(); }
                return r;
            }
            var children = Store.ChildrenOf(m_parent.Id, false);
            for (int i = 0; i < m_deps.Count; i++)
            {
                DependencyRec rec = children.FirstOrDefault(c => Store.GetVersion(c.ChildVersionId).MasterId == m_deps[i].MasterId);
                string newPath = i < m_newPaths.Count ? m_newPaths[i] : null;
                if (rec != null && newPath != null) { rec.Source = newPath; Store.RaiseChanged("File", m_parent.MasterId); }
                bool ok = rec != null;
                r.statusList.Add(new ReferenceStatus(m_deps[i], newPath, ok, ok ? null : m_parent.Name + " does not reference " + m_deps[i].Name));
                r.result &= ok;
                m_progress?.Invoke();
            }
            return r;
        }
    }
}

namespace Connectivity.Request.Document.Request.ExtensionHandler.Copy
{
    using File = global::Connectivity.Services.Document.File;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;

    public class GetCopyContext : RequestBase<CopyContext>
    {
        readonly string m_name, m_class;
        public GetCopyContext(Connection connection, string fileName, string fileClass) { m_name = fileName; m_class = fileClass; }
        protected override CopyContext Run() => new CopyContext(m_name, m_class, ExtensionHandlers.Find<ICopyExtensionHandler>(m_name))
        { BaseFolder = VirtualFolder.FromVirtualFolderPath(VirtualFolder.Root), RootFolder = VirtualFolder.FromVirtualFolderPath(VirtualFolder.Root) };
    }

    /// <summary>Whether an operation (the plug-in's operation name) applies to the version: the handler decides, else Copy/Reuse/Ignore/Replace/None do (not for cloaked files).</summary>
    public class IsOperationSupported : RequestBase<bool>
    {
        readonly CopyContext m_ctx; readonly FileVersion m_fv; readonly string m_op;
        public IsOperationSupported(Connection connection, CopyContext context, FileVersion fileVersion, string operation) { m_ctx = context; m_fv = fileVersion; m_op = operation; }
        protected override bool Run()
        {
            if (m_fv != null && m_fv.IsCloaked) { if (m_ctx != null) m_ctx.HasCloakedFiles = true; return m_op == "Ignore" || m_op == "Reuse"; }
            if (m_ctx?.Handler != null) return m_ctx.Handler.IsOperationSupported(m_fv, m_op);
            return m_op == "None" || m_op == "Copy" || m_op == "Reuse" || m_op == "Ignore" || m_op == "Replace";
        }
    }

    public class GetBaseFolderName : RequestBase<VirtualFolder> { readonly CopyContext m_ctx; public GetBaseFolderName(Connection connection, CopyContext context) { m_ctx = context; } protected override VirtualFolder Run() => m_ctx?.BaseFolder ?? VirtualFolder.FromVirtualFolderPath(VirtualFolder.Root); }
    public class GetRootFolderName : RequestBase<VirtualFolder> { readonly CopyContext m_ctx; public GetRootFolderName(Connection connection, CopyContext context) { m_ctx = context; } protected override VirtualFolder Run() => m_ctx?.RootFolder ?? VirtualFolder.FromVirtualFolderPath(VirtualFolder.Root); }

    public class IsLibraryFile : RequestBase<bool>
    {
        readonly FileVersion m_fv;
        public IsLibraryFile(Connection connection, CopyContext context, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override bool Run() => HandlerStore.InLibrary(Store.GetFile(m_fv.MasterId).FolderId);
    }

    /// <summary>A library file outside the copied folder tree (the base folder).</summary>
    public class IsOutOfConeLibrary : RequestBase<bool>
    {
        readonly CopyContext m_ctx; readonly FileVersion m_fv; readonly VirtualFolder m_path;
        public IsOutOfConeLibrary(Connection connection, CopyContext context, FileVersion fileVersion, VirtualFolder virtualPath) { m_ctx = context; m_fv = fileVersion; m_path = virtualPath; }
        protected override bool Run() => HandlerStore.InLibrary(Store.GetFile(m_fv.MasterId).FolderId) &&
            !(m_path ?? VirtualFolder.FromVirtualFilePath(Store.FilePath(m_fv.MasterId))).IsEqualOrSubFolderOf(m_ctx?.BaseFolder ?? VirtualFolder.FromVirtualFolderPath(VirtualFolder.Root), true);
    }

    public class IsProjectFile : RequestBase<bool>
    {
        readonly CopyContext m_ctx; readonly string m_name;
        public IsProjectFile(Connection connection, CopyContext context, string fileName) { m_ctx = context; m_name = fileName; }
        protected override bool Run() => m_ctx?.Handler != null ? m_ctx.Handler.IsProjectFile(m_name) : string.Equals(Path.GetExtension(m_name), ".ipj", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Drawings and documents (dwg, idw, dxf, pdf) that reference the copied files are their supporting documentation.</summary>
    public class IsSupportingDocumentation : RequestBase<bool>
    {
        internal static readonly string[] Documents = { ".idw", ".dwg", ".dxf", ".pdf" };
        readonly FileVersion m_fv;
        public IsSupportingDocumentation(Connection connection, CopyContext context, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override bool Run() => m_fv != null && Documents.Contains(Path.GetExtension(m_fv.Name).ToLowerInvariant()) && Store.ChildrenOf(m_fv.Id, false).Count > 0;
    }

    public class IsDocumentationAvailable : RequestBase<bool> { readonly CopyContext m_ctx; public IsDocumentationAvailable(Connection connection, CopyContext context) { m_ctx = context; } protected override bool Run() => m_ctx?.DocumentationAvailable ?? false; }
    public class GetCopyToNewFolder : RequestBase<bool> { readonly CopyContext m_ctx; public GetCopyToNewFolder(Connection connection, CopyContext context) { m_ctx = context; } protected override bool Run() => m_ctx?.CopyToNewFolder ?? false; }
    public class GetHasCloakedFiles : RequestBase<bool> { readonly CopyContext m_ctx; public GetHasCloakedFiles(Connection connection, CopyContext context) { m_ctx = context; } protected override bool Run() => m_ctx?.HasCloakedFiles ?? false; }
    public class GetConifyChildren : RequestBase<bool> { readonly CopyContext m_ctx; public GetConifyChildren(Connection connection, CopyContext context) { m_ctx = context; } protected override bool Run() => m_ctx?.ConifyChildren ?? false; }
    /// <summary>Part numbers are updated only by a handler that knows the file format.</summary>
    public class GetSupportsPartNumber : RequestBase<bool> { readonly CopyContext m_ctx; public GetSupportsPartNumber(Connection connection, CopyContext context) { m_ctx = context; } protected override bool Run() => m_ctx?.Handler != null; }

    /// <summary>Why a copy cannot be made under the full name (a file exists there); empty when it can.</summary>
    public class GetCopyRestrictions : RequestBase<string>
    {
        readonly string m_fullName;
        public GetCopyRestrictions(Connection connection, CopyContext context, string fullFileName, FileVersion root) { m_fullName = fullFileName; }
        protected override string Run() => !string.IsNullOrEmpty(m_fullName) && Store.FindFileByPath(m_fullName.Replace('\\', '/')) != null ? m_fullName + " already exists." : string.Empty;
    }

    public class GetOperationStateRestriction : RequestBase<string>
    {
        readonly string m_op; readonly FileVersion m_fv;
        public GetOperationStateRestriction(Connection connection, CopyContext context, string operation, FileVersion fileVersion) { m_op = operation; m_fv = fileVersion; }
        protected override string Run()
        {
            if (m_fv == null) return string.Empty;
            if (m_fv.IsCloaked && (m_op == "Copy" || m_op == "Replace")) return "You have no access to " + m_fv.Name + ".";
            if (m_op == "Replace" && HandlerStore.CheckedOutByOther(m_fv.MasterId)) return m_fv.Name + " is checked out by another user.";
            return string.Empty;
        }
    }

    /// <summary>A replacement must be another file of the same type.</summary>
    public class ValidateReplaceFile : RequestBase<string>
    {
        readonly File m_original, m_replacement;
        public ValidateReplaceFile(Connection connection, CopyContext context, File original, File replacement) { m_original = original; m_replacement = replacement; }
        protected override string Run()
        {
            if (m_replacement == null) return "No replacement file.";
            if (m_original != null && m_original.MasterId == m_replacement.MasterId) return "A file cannot replace itself.";
            if (m_original != null && !string.Equals(Path.GetExtension(m_original.Name), Path.GetExtension(m_replacement.Name), StringComparison.OrdinalIgnoreCase))
                return "The replacement must be a " + Path.GetExtension(m_original.Name) + " file.";
            return string.Empty;
        }
    }

    /// <summary>Warnings of data the copy would lose: references that resolve to no file on the server.</summary>
    public class GetDataLossWarnings : RequestBase<string>
    {
        readonly List<FileVersion> m_fvs;
        public GetDataLossWarnings(Connection connection, CopyContext context, List<FileVersion> fileVersions) { m_fvs = fileVersions ?? new List<FileVersion>(); }
        public List<string> FileNames { get; } = new List<string>();
        public List<string> Messages { get; } = new List<string>();
        protected override string Run()
        {
            foreach (FileVersion v in m_fvs)
                foreach (DependencyRec d in Store.ChildrenOf(v.Id, false))
                    if (!Store.Versions.ContainsKey(d.ChildVersionId) || Store.FileOfVersion(d.ChildVersionId).Deleted)
                    { FileNames.Add(v.Name); Messages.Add("A referenced file of " + v.Name + " is missing on the server."); }
            return string.Join(Environment.NewLine, Messages);
        }
    }

    public class GetAttachments : RequestBase<List<List<FileVersion>>>
    {
        readonly List<FileVersion> m_fvs;
        public GetAttachments(Connection connection, CopyContext context, List<FileVersion> fileVersions) { m_fvs = fileVersions ?? new List<FileVersion>(); }
        protected override List<List<FileVersion>> Run() => m_fvs.Select(v => Store.ChildrenOf(v.Id, true).Select(d => Wrap.Version(d.ChildVersionId)).ToList()).ToList();
    }
}

namespace Connectivity.Request.Document.Request.ExtensionHandler.Open
{
    using Folder = global::Connectivity.Services.Document.Folder;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;
    using OpenResultData = Autodesk.DataManagement.Client.Framework.Vault.Results.OpenResultData;
    using EditAbility = Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums.EditAbility;

    public class GetOpenContext : RequestBase<OpenContext>
    {
        readonly string m_name, m_class;
        public GetOpenContext(Connection connection, string fileName, string fileClass) { m_name = fileName; m_class = fileClass; }
        protected override OpenContext Run() => new OpenContext(m_name, m_class, ExtensionHandlers.Find<IOpenExtensionHandler>(m_name) ?? new DefaultOpenExtensionHandler());
    }

    /// <summary>The project files of the folder (or nearest ancestor with any); null when none.</summary>
    public class GetProjectFiles : RequestBase<List<FileVersion>>
    {
        readonly Folder m_folder; readonly FileVersion m_fv;
        public GetProjectFiles(Connection connection, OpenContext context, FileVersion fileVersion, Folder folder) { m_fv = fileVersion; m_folder = folder; }
        protected override List<FileVersion> Run()
        {
            long folderId = m_folder?.Id ?? Store.GetFile(m_fv.MasterId).FolderId;
            var list = HandlerStore.ProjectFiles(folderId).Select(Wrap.Version).ToList();
            return list.Count == 0 ? null : list;
        }
    }

    /// <summary>The versions and everything they reference (recursively), each once.</summary>
    public class GetDownloadList : RequestBase<List<FileVersion>>
    {
        readonly List<FileVersion> m_fvs;
        public GetDownloadList(Connection connection, OpenContext context, List<FileVersion> fileVersions) { m_fvs = fileVersions ?? new List<FileVersion>(); }
        protected override List<FileVersion> Run()
        {
            var seen = new HashSet<long>(); var result = new List<FileVersion>(); var pending = new Queue<long>(m_fvs.Select(v => v.Id));
            while (pending.Count > 0)
            {
                long id = pending.Dequeue();
                if (!seen.Add(id)) continue;
                result.Add(Wrap.Version(id));
                foreach (DependencyRec d in Store.ChildrenOf(id)) pending.Enqueue(d.ChildVersionId);
            }
            return result;
        }
    }

    /// <summary>Opens the downloaded file with the program the system associates with it.</summary>
    public class Open : RequestBase<OpenResultData>
    {
        readonly EditAbility m_edit; readonly string m_localPath, m_projectPath;
        public Open(Connection connection, OpenContext context, EditAbility editAbility, string fileOpenBehaviorKey, FileVersion fileVersion, string localPath, FileVersion project, string projectLocalPath)
        { m_edit = editAbility; m_localPath = localPath; m_projectPath = projectLocalPath; }
        protected override OpenResultData Run()
        {
            var r = new OpenResultData { LocalPath = m_localPath, ProjectFilePath = m_projectPath, EditAbility = m_edit };
            if (string.IsNullOrEmpty(m_localPath) || !System.IO.File.Exists(m_localPath)) { r.ErrorMessage = m_localPath + " does not exist."; return r; }
            try { Connectivity.Common.DesktopOpener.Open(m_localPath); r.Success = true; }
            catch (Exception ex) { r.ErrorMessage = ex.Message; }
            return r;
        }
    }
}

namespace Connectivity.Request.Document.Request.ExtensionHandler.View
{
    using FileVersion = global::Connectivity.Services.Document.FileVersion;

    public class GetViewContext : RequestBase<ViewContext>
    {
        readonly string m_name, m_class;
        public GetViewContext(Connection connection, string fileName, string fileClass) { m_name = fileName; m_class = fileClass; }
        protected override ViewContext Run() => new ViewContext(m_name, m_class, ExtensionHandlers.Find<ViewExtensionHandler>(m_name) ?? new ViewExtensionHandler(m_name));
    }

    public class GetViewInfo : RequestBase<ViewInfo>
    {
        readonly ViewContext m_ctx; readonly FileVersion m_fv; readonly string m_dir;
        public GetViewInfo(Connection connection, ViewContext context, FileVersion fileVersion, string directory) { m_ctx = context; m_fv = fileVersion; m_dir = directory; }
        protected override ViewInfo Run() => m_ctx.Handler.GetViewInfo(m_fv, m_dir);
    }
}

namespace Connectivity.Request.Document.Request.ExtensionHandler.PackAndGo
{
    using File = global::Connectivity.Services.Document.File;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;

    /// <summary>The project file a file is packed with: the handler's, else the nearest project file of its folders (null when none).</summary>
    public class GetProjectForFile : RequestBase<File>
    {
        readonly PackAndGoContext m_ctx; readonly File m_file;
        public GetProjectForFile(Connection connection, PackAndGoContext context, File file) { m_ctx = context; m_file = file; }
        protected override File Run()
        {
            if (m_ctx?.Handler != null) return m_ctx.Handler.GetProjectForFile(m_file);
            VersionRec p = HandlerStore.ProjectFiles(Store.GetFile(m_file.MasterId).FolderId).FirstOrDefault();
            return p == null ? null : Wrap.FileOfVersion(p);
        }
    }

    /// <summary>Puts the project file at its local path in the package (downloads it when missing).</summary>
    public class PreProcess : CommandBase
    {
        readonly FileVersion m_project; readonly string m_localPath;
        public PreProcess(Connection connection, PackAndGoContext context, FileVersion projectFileVersion, string vaultPath, string localPath) { m_project = projectFileVersion; m_localPath = localPath; }
        protected override void Run()
        {
            if (m_project == null || string.IsNullOrEmpty(m_localPath) || System.IO.File.Exists(m_localPath)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(m_localPath));
            Store.Download(m_project.Id, Path.GetDirectoryName(m_localPath), Path.GetFileName(m_localPath));
        }
    }
}

namespace Connectivity.Request.Document.Request.ExtensionHandler.BomBuilder
{
    using FileVersion = global::Connectivity.Services.Document.FileVersion;

    public class GetBomBuildContext : RequestBase<BomBuilderContext>
    {
        readonly string m_name;
        public GetBomBuildContext(Connection connection, string fileName) { m_name = fileName; }
        protected override BomBuilderContext Run() => new BomBuilderContext(m_name, ExtensionHandlers.Find<IBomBuilderExtensionHandler>(m_name));
    }

    /// <summary>The name a file has as a BOM component: the handler's, else the file name without extension.</summary>
    public class GetComponentName : RequestBase<string>
    {
        readonly BomBuilderContext m_ctx; readonly string m_name; readonly bool m_internal;
        public GetComponentName(Connection connection, BomBuilderContext context, string fileName, bool isInternal) { m_ctx = context; m_name = fileName; m_internal = isInternal; }
        protected override string Run() => m_ctx?.Handler != null ? m_ctx.Handler.GetComponentName(m_name, m_internal) : Path.GetFileNameWithoutExtension(m_name);
    }

    /// <summary>The version's BOM with the renamed files' components renamed (and their part numbers when asked).</summary>
    public class UpdateBOMData : RequestBase<BOMData>
    {
        readonly FileVersion m_fv; readonly string m_newName; readonly bool m_partNumber; readonly List<FileVersion> m_all; readonly List<string> m_newNames;
        public UpdateBOMData(Connection connection, FileVersion fileVersion, string newFileName, bool updatePartNumber, List<FileVersion> allFileVersions, List<string> newFileNames)
        { m_fv = fileVersion; m_newName = newFileName; m_partNumber = updatePartNumber; m_all = allFileVersions ?? new List<FileVersion>(); m_newNames = newFileNames ?? new List<string>(); }
        protected override BOMData Run()
        {
            BOMData source = FileVersions.Instance.GetBOMDataById(m_fv.Id);
            if (source == null) return null;
            var bom = new BOMData();
            foreach (BOMData.Component c in source.Components) bom.Components.Add(c.Copy());
            void Rename(BOMData.Component c, string name)
            {
                if (string.IsNullOrEmpty(name)) return;
                c.Name = Path.GetFileNameWithoutExtension(name);
                if (m_partNumber) c.Properties["PartNumber"] = c.Name;
            }
            if (bom.Components.Count > 0) Rename(bom.Components[0], m_newName);
            for (int i = 0; i < m_all.Count && i < m_newNames.Count; i++)
                foreach (BOMData.Component c in bom.Components.Where(c => c.MasterId == m_all[i].MasterId)) Rename(c, m_newNames[i]);
            return bom;
        }
    }
}
