// Stand-in for the client request layer: folder requests (Connectivity.Request.Document.Request.Folder), run against the server store through the folder services.
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Common.Services;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using Sdk = Autodesk.DataManagement.Client.Framework.Forms.Currency;

namespace Connectivity.Request.Document.Request.Folder
{
    using Folder = global::Connectivity.Services.Document.Folder;
    using File = global::Connectivity.Services.Document.File;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;

    /// <summary>Prompt ids of folder commands (registered with the prompt service on first use).</summary>
    public static class Prompts
    {
        public static string GetRootFolderWarning
        {
            get
            {
                const string id = "Document.CheckInRootFolderWarning";
                Sdk.PromptService.RegisterPrompt(new Sdk.PromptDefinition(id, "You selected the root folder: the operation runs on every file of the vault. Continue?",
                    "Continue", Sdk.PromptStyle.MessageBox, Sdk.PromptAnswer.YES, "Root Folder", Sdk.PromptAnswer.No, Sdk.PromptInstruction.Always), false);
                return id;
            }
        }
    }

    public class GetRootFolder : RequestBase<Folder>
    {
        public GetRootFolder(Connection connection) { }
        protected override Folder Run() => Folders.Instance.GetRootFolder();
    }

    public class GetFolderByPath : RequestBase<Folder>
    {
        readonly string m_path;
        public GetFolderByPath(Connection connection, string folderPath, bool refresh) { m_path = folderPath; }
        /// <summary>Null when no folder has that path.</summary>
        protected override Folder Run() { FolderRec f = Store.FindFolderByPath(m_path); return f == null || f.Deleted ? null : Wrap.Folder(f); }
    }

    public class GetParentFolder : RequestBase<Folder>
    {
        readonly Folder m_folder;
        public GetParentFolder(Connection connection, Folder folder) { m_folder = folder; }
        protected override Folder Run() => m_folder.ParentId < 0 ? null : Wrap.Folder(m_folder.ParentId);
    }

    public class GetFolders : RequestBase<List<Folder>>
    {
        readonly Folder m_folder; readonly bool m_recurse;
        public GetFolders(Connection connection, Folder folder, bool recurse) { m_folder = folder; m_recurse = recurse; }
        protected override List<Folder> Run() => Folders.Instance.GetFolders(m_folder, m_recurse).Cast<Folder>().ToList();
    }

    public class GetParentFolders : RequestBase<Folder[]>
    {
        readonly File m_file;
        public GetParentFolders(Connection connection, File file) { m_file = file; }
        protected override Folder[] Run() => Files.Instance.GetParentFolders(m_file);
    }

    public class GetParentFoldersByFiles : RequestBase<List<List<Folder>>>
    {
        readonly List<File> m_files;
        public GetParentFoldersByFiles(Connection connection, List<File> files) { m_files = files ?? new List<File>(); }
        protected override List<List<Folder>> Run() => m_files.Select(f => Files.Instance.GetParentFolders(f).ToList()).ToList();
    }

    public class FolderPathExists : RequestBase<bool>
    {
        readonly string m_path;
        public FolderPathExists(Connection connection, string folderPath) { m_path = folderPath; }
        protected override bool Run() { FolderRec f = Store.FindFolderByPath(m_path); return f != null && !f.Deleted; }
    }

    /// <summary>Every folder on a path, by its path ("$", "$/A", "$/A/B").</summary>
    public class GetAllFoldersFromFolderPath : RequestBase<Dictionary<string, Folder>>
    {
        readonly string m_path;
        public GetAllFoldersFromFolderPath(Connection connection, string folderPath) { m_path = folderPath; }
        protected override Dictionary<string, Folder> Run()
        {
            var result = new Dictionary<string, Folder>(StringComparer.OrdinalIgnoreCase);
            string[] parts = (m_path ?? "$").Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string path = "";
            foreach (string part in parts)
            {
                path = path.Length == 0 ? part : path + "/" + part;
                FolderRec f = Store.FindFolderByPath(path);
                result[path] = f == null || f.Deleted ? null : Wrap.Folder(f);
            }
            return result;
        }
    }

    public class AddFolder : RequestBase<Folder>
    {
        readonly Folder m_parent; readonly string m_name; readonly bool m_isLibrary;
        public AddFolder(Connection connection, Folder parentFolder, string folderName, bool isLibrary) { m_parent = parentFolder; m_name = folderName; m_isLibrary = isLibrary; }
        protected override Folder Run()
        {
            Folder f = Folders.Instance.AddFolder(m_parent, m_name, m_isLibrary);
            var changes = new RequestCurrencyChangeList(); changes.OnAddition(f, m_parent); changes.Raise(this);
            return f;
        }
    }

    /// <summary>Moves a folder to the trash bin; the result numbers the delete for the trash bin commands.</summary>
    public class DeleteFolder : RequestBase<int>
    {
        static int s_deletes;
        readonly Folder m_folder; readonly bool m_unconditional;
        public DeleteFolder(Connection connection, Folder folder, bool unconditional) { m_folder = folder; m_unconditional = unconditional; }
        protected override int Run()
        {
            Folder parent = m_folder.GetParentFolder();
            if (m_unconditional) Folders.Instance.DeleteFolderUnconditional(m_folder); else Folders.Instance.DeleteFolder(m_folder);
            var changes = new RequestCurrencyChangeList(); changes.OnRemoval(m_folder, parent); changes.Raise(this);
            return ++s_deletes;
        }
    }

    public class MoveFolder : CommandBase
    {
        readonly Folder m_folder, m_target;
        public MoveFolder(Connection connection, Folder folder, Folder targetFolder) { m_folder = folder; m_target = targetFolder; }
        protected override void Run()
        {
            Folder oldParent = m_folder.GetParentFolder();
            Folders.Instance.MoveFolder(m_folder, m_target);
            var changes = new RequestCurrencyChangeList(); changes.OnRemoval(m_folder, oldParent); changes.OnAddition(Wrap.Folder(m_folder.Id), m_target); changes.Raise(this);
        }
    }

    /// <summary>Renames a folder. With validate, names that are empty, contain '/' or '\' or exist beside it are refused (Executed false).</summary>
    public class UpdateFolderName : RequestBase<UpdateFolderName.UpdateResult>
    {
        public class UpdateResult
        {
            public bool Executed { get; set; }
            public Folder UpdatedFolder { get; set; }
            public string Restriction { get; set; }
        }
        readonly Folder m_folder; readonly string m_name; readonly bool m_validate;
        public UpdateFolderName(Connection connection, Folder folder, string newName, bool validate) { m_folder = folder; m_name = newName; m_validate = validate; }
        protected override UpdateResult Run()
        {
            var r = new UpdateResult();
            if (m_validate)
            {
                if (string.IsNullOrWhiteSpace(m_name) || m_name.IndexOfAny(new[] { '/', '\\' }) >= 0) { r.Restriction = "The name is not valid."; return r; }
                if (Store.ChildFolders(m_folder.ParentId).Any(f => f.Id != m_folder.Id && string.Equals(f.Name, m_name, StringComparison.OrdinalIgnoreCase))) { r.Restriction = "A folder of that name exists."; return r; }
            }
            Folder old = Wrap.Folder(m_folder.Id);
            r.UpdatedFolder = Folders.Instance.UpdateFolderName(m_folder, m_name);
            r.Executed = true;
            var changes = new RequestCurrencyChangeList(); changes.OnUpdate(r.UpdatedFolder, old); changes.Raise(this);
            return r;
        }
    }

    public class UpdateFolderUNCPath : RequestBase<UpdateFolderUNCPath.UpdateResult>
    {
        public class UpdateResult { public bool Success { get; set; } public string Error { get; set; } }
        readonly Folder m_folder; readonly string m_unc;
        public UpdateFolderUNCPath(Connection connection, Folder folder, string uncPath) { m_folder = folder; m_unc = uncPath; }
        protected override UpdateResult Run()
        {
            try { return new UpdateResult { Success = Folders.Instance.UpdateFolderUNCPath(m_folder, m_unc) }; }
            catch (Exception ex) { return new UpdateResult { Error = ex.Message }; }
        }
    }

    public class IsFactoryFolder : RequestBase<bool>
    {
        readonly Folder m_folder;
        public IsFactoryFolder(Connection connection, Folder folder) { m_folder = folder; }
        protected override bool Run() => Folders.Instance.IsFactoryFolder(m_folder);
    }

    /// <summary>Folders are read live from the server, so a refresh tells the client that the folder tree changed.</summary>
    public class RefreshFolderCache : CommandBase
    {
        public RefreshFolderCache(Connection connection) { }
        protected override void Run() { var changes = new RequestCurrencyChangeList(); changes.OnUpdate(Folders.Instance.GetRootFolder(), null); changes.Raise(this); }
    }

    /// <summary>The tree of the gathered relationships for the design view: each main entity with its children (parents first when asked).</summary>
    public class GetDesignViewData : RequestBase<List<FileRelationshipTreeNode>>
    {
        readonly bool m_includeParents, m_includeDependents, m_includeAttachments;
        readonly List<IEntity> m_main; readonly IDictionary<IEntity, Dictionary<string, EntityRelationship>> m_children;
        public GetDesignViewData(bool hasRelationshipInfo, bool includeRelatedDocs, bool includeParents, bool recurseParents, bool includeDependents, bool includeAttachments,
            List<IEntity> mainInstances, IDictionary<string, EntityRelationship> allRelationships, IDictionary<IEntity, Dictionary<string, EntityRelationship>> childRelationships,
            IDictionary<IEntity, Dictionary<string, EntityRelationship>> parentRelationships)
        { m_main = mainInstances ?? new List<IEntity>(); m_children = childRelationships; m_includeParents = includeParents; m_includeDependents = includeDependents; m_includeAttachments = includeAttachments; }

        protected override List<FileRelationshipTreeNode> Run()
        {
            var roots = new List<FileRelationshipTreeNode>();
            foreach (FileVersion fv in m_main.OfType<FileVersion>())
                roots.Add(Build(fv, new HashSet<long>()));
            return roots;
        }

        FileRelationshipTreeNode Build(FileVersion fv, HashSet<long> path)
        {
            var node = new FileRelationshipTreeNode(fv);
            if (!path.Add(fv.Id)) return node;
            if (m_children != null && m_children.TryGetValue(fv, out var rels))
                foreach (EntityRelationship r in rels.Values)
                    if (r.Child?.Entity is FileVersion child) node.Children.Add(Build(child, path));
            path.Remove(fv.Id);
            return node;
        }
    }
}
