// Stand-in for the document server: one in-memory store that every client layer reads and writes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Autodesk.Connectivity.WebServices;

namespace Stubs.Server
{
    /// <summary>Error codes the server's refusals carry (VaultServiceErrorException.ErrorCode).</summary>
    public static class ErrorCodes
    {
        public const int NoPermission = 303;
        public const int EntityNotFound = 1003;
        public const int DuplicateFileName = 1008;
        public const int DuplicateFolderName = 1011;
        public const int DuplicateCustomEntityName = 1012;
        public const int FileCheckedOutByOther = 1013;
        public const int FolderNotEmpty = 1014;
        public const int FileNotCheckedOut = 1015;
        public const int FolderPathNotFound = 1024;
        public const int DeleteRestrictedByParent = 1050;
        public const int InvalidName = 1100;
        public const int DuplicateLabel = 1200;
        public const int NotSubscribed = 1300;
    }

    public class FolderRec
    {
        public long Id, ParentId = -1;
        public string Name, Category, UncPath;
        public bool IsLibrary, Deleted, Cloaked;
        public int ArchiveStatus;
        public DateTime CreateDate;
        public string CreateUser;
        public DateTime DeleteDate;
        public string DeleteUser;
    }

    public class VersionRec
    {
        public long Id, MasterId;
        public int VersionNumber;
        public string Name, Comment, CreateUser, LocalPath;
        public byte[] Content = new byte[0];
        public DateTime CreateDate, CheckInDate, ModDate;
        public FileClassification FileClass = FileClassification.None;
        public bool Hidden;
        public Dictionary<long, object> Props = new Dictionary<long, object>();
        /// <summary>CRC-32 of the content (IEEE polynomial), as an int.</summary>
        public int Checksum => Crc32(Content);
        static uint[] s_table;
        public static int Crc32(byte[] data)
        {
            if (s_table == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
                s_table = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data) crc = s_table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }
    }

    public class FileRec
    {
        public long MasterId, FolderId;
        public List<VersionRec> Versions = new List<VersionRec>();
        public bool CheckedOut, Locked, Deleted, Cloaked;
        public int ArchiveStatus;
        public long CheckedOutUserId;
        public string CheckedOutMachine, CheckedOutLocalPath;
        public DateTime CheckedOutDate, DeleteDate;
        public string DeleteUser;
        public Connectivity.Proxies.Document.DocumentServiceProxy.FileStatus Status = Connectivity.Proxies.Document.DocumentServiceProxy.FileStatus.Unknown;
        public VersionRec Latest => Versions[Versions.Count - 1];
        public string Name => Latest.Name;
    }

    /// <summary>A dependency (IsAttachment false) or attachment from a parent version to a child version.</summary>
    public class DependencyRec { public long ParentVersionId, ChildVersionId; public string Source; public bool IsAttachment; }

    public class PropDefRec
    {
        public long Id;
        public string SysName, DispName, DataType = "String", EntityClass = "FILE";
        /// <summary>A system property the client knows by its set: the set, its id there and its column type (else the system or user set, the system name and the data type).</summary>
        public string SetId, SetPropId, SetType;
        public bool IsSystem, Active = true, Basic;
        public object DefaultValue;
        public PropDefRec Copy() => (PropDefRec)MemberwiseClone();
    }

    public class LabelRec { public long Id; public string Name, Comment, CreateUser; public DateTime CreateDate; public List<long> VersionIds = new List<long>(); }
    public class LinkRec { public long Id; public string ParentClass, ToClass; public long ParentId, ToId; }
    public class EntityClassRec { public long Id; public string Name, DispName, PluralName; public bool Active = true; }
    public class CustomEntityRec { public long Id, ClassId; public string Name, Number, CreateUser; public DateTime CreateDate; public Dictionary<long, object> Props = new Dictionary<long, object>(); }
    /// <summary>An access control entry; each right is allowed (true), denied (false) or not set (null).</summary>
    public class AceRec { public long UserGroupId; public bool IsGroup; public bool? Read = true, Write = true, Delete = true, Download = true; }
    public class UserRec { public long Id; public string Name, FirstName, LastName, Email; public bool IsActive = true; }
    public class GroupRec { public long Id; public string Name, Email; public bool IsActive = true; public List<long> Members = new List<long>(); }
    public class JobRec { public long Id; public string JobType, Description, Status = "Ready", CreateUser; public int Priority; public DateTime CreateDate; public Dictionary<string, string> Params = new Dictionary<string, string>(); }

    /// <summary>The server's whole content, in memory. One instance: ServerStore.Instance.</summary>
    public class ServerStore
    {
        public static readonly ServerStore Instance = new ServerStore();
        /// <summary>Environment variable (or app setting) naming a local folder loaded as initial content.</summary>
        public const string ContentSetting = "DOCSERVER_CONTENT";
        /// <summary>The text file in the content folder's top that states which file uses which and the custom-object classes (see LoadRelations).</summary>
        public const string RelationsFile = "_relations.txt";

        long m_nextId = 1;
        public readonly object Sync = new object();
        public readonly Dictionary<long, FolderRec> Folders = new Dictionary<long, FolderRec>();
        public readonly Dictionary<long, FileRec> Files = new Dictionary<long, FileRec>();
        public readonly Dictionary<long, VersionRec> Versions = new Dictionary<long, VersionRec>();
        public readonly List<DependencyRec> Dependencies = new List<DependencyRec>();
        public readonly Dictionary<long, PropDefRec> PropDefs = new Dictionary<long, PropDefRec>();
        public readonly Dictionary<long, LabelRec> Labels = new Dictionary<long, LabelRec>();
        public readonly Dictionary<long, LinkRec> Links = new Dictionary<long, LinkRec>();
        public readonly Dictionary<long, EntityClassRec> EntityClasses = new Dictionary<long, EntityClassRec>();
        public readonly Dictionary<long, CustomEntityRec> CustomEntities = new Dictionary<long, CustomEntityRec>();
        public readonly Dictionary<long, List<AceRec>> Acls = new Dictionary<long, List<AceRec>>();
        public readonly Dictionary<long, UserRec> Users = new Dictionary<long, UserRec>();
        public readonly Dictionary<long, GroupRec> Groups = new Dictionary<long, GroupRec>();
        public readonly List<JobRec> Jobs = new List<JobRec>();
        /// <summary>Design-visualization attachment status per version id (DesignVisualizationAttachmentStatus as int).</summary>
        public readonly List<Markup> Markups = new List<Markup>();
        public readonly Dictionary<long, int> VizStatus = new Dictionary<long, int>();
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public FolderRec Root { get; }
        public UserRec CurrentUser { get; }
        public GroupRec AdminGroup { get; }
        public string VaultName = "Vault";
        public string Host = Environment.MachineName;

        /// <summary>Raised after every change (kind, id), so caches can refresh.</summary>
        public event Action<string, long> Changed;

        ServerStore()
        {
            // The signed-in user is simply the local account name, with no sign-in step, unlike a
            // Vault server, which authenticates the user the connection names; this one user is
            // then placed in the only group and owns every record the store creates.
            CurrentUser = new UserRec { Id = NewId(), Name = Environment.UserName ?? "Administrator", FirstName = "", LastName = "", Email = "" };
            Users[CurrentUser.Id] = CurrentUser;
            AdminGroup = new GroupRec { Id = NewId(), Name = "Administrators" };
            AdminGroup.Members.Add(CurrentUser.Id);
            Groups[AdminGroup.Id] = AdminGroup;
            Root = new FolderRec { Id = NewId(), ParentId = -1, Name = "$", CreateDate = DateTime.Now, CreateUser = CurrentUser.Name };
            Folders[Root.Id] = Root;
            foreach (var p in new[] { "Name", "Version", "Comment", "CheckedOutBy", "CheckInDate", "CreateDate", "CreateUserName", "FileSize", "State", "Revision", "Title", "Description", "Author", "Category" })
                AddPropDef(p, p, p.EndsWith("Date") ? "DateTime" : p == "Version" || p == "FileSize" ? "Numeric" : "String", p != "Title" && p != "Description" && p != "Author");
            // The version properties the client's grid layouts name by set, id and column type (its file name, version, creator, check-in date and comment).
            foreach (var k in new[] { "Name!0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar", "Version!0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int", "CreateUserName!0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar",
                "CheckInDate!1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime", "Comment!1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar" })
            { string[] part = k.Split('!'); PropDefRec d = FindPropDef(part[0]); d.SetPropId = part[1]; d.SetId = part[2]; d.SetType = part[3]; }
            // A version's number of attachments, property 0 of the set the client reads it from.
            AddPropDef("0", "AttachmentCount", "int", true).SetId = "e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4";
            // A folder's own system property; it shares Name, CreateDate, CreateUserName and Category with files.
            AddPropDef("Path", "Path", "String", true, "FLDR");
            // A custom object's system properties (its name under the key the plug-in reads).
            foreach (var p in new[] { "CustomEntityName", "Number", "State", "CreateDate", "CreateUserName" })
                AddPropDef(p, p == "CustomEntityName" ? "Name" : p, p == "CreateDate" ? "DateTime" : "String", true, "CUSTENT");
            Settings["EnforceWorkingFolder"] = "false";
            Settings["WorkingFolder"] = Path.Combine(Path.GetTempPath(), "VaultWorkspace");
            Settings["EnforceUniqueFileNames"] = "false";
            string content = Environment.GetEnvironmentVariable(ContentSetting);
            try { if (string.IsNullOrEmpty(content)) content = ConfigurationManager.AppSettings[ContentSetting]; } catch { }
            if (!string.IsNullOrEmpty(content) && Directory.Exists(content)) { LoadTree(content, Root.Id); LoadRelations(Path.Combine(content, RelationsFile)); }
        }

        public long NewId() { lock (Sync) return m_nextId++; }
        public void RaiseChanged(string kind, long id) => Changed?.Invoke(kind, id);
        public static VaultServiceErrorException Error(int code, string message) => new VaultServiceErrorException(code, message);
        /// <summary>A refusal whose restriction names the entity and gives the reason, as the client's exception parser reads it.</summary>
        public static VaultServiceErrorException Refusal(int code, string entityName, string message) => new VaultServiceErrorException(code, message) { Restrictions = new[] { entityName, message } };

        /// <summary>Loads a local folder's tree below the given folder (one version per file, with the class a design application's check-in gives it:
        /// drawings, the files the plug-in takes as drawings, are design documents; other files are unclassed).</summary>
        public void LoadTree(string localDir, long folderId)
        {
            foreach (string d in Directory.GetDirectories(localDir)) LoadTree(d, AddFolder(folderId, Path.GetFileName(d), false).Id);
            foreach (string f in Directory.GetFiles(localDir))
                if (folderId != Root.Id || Path.GetFileName(f) != RelationsFile) AddFile(folderId, Path.GetFileName(f), System.IO.File.ReadAllBytes(f), "",
                    new[] { ".idw", ".dwg" }.Contains(Path.GetExtension(f).ToLowerInvariant()) ? FileClassification.DesignDocument : FileClassification.None, false, f);
        }

        /// <summary>Reads the relations file, one statement a line ('#' starts a comment; paths below the content folder, '/' between folders):
        /// "A/assembly.iam uses A/part1.ipt, A/part2.ipt" makes the file's latest version use the others' (links without reference ids, as
        /// older data has); "class Machine: M-100, M-200" makes a custom-object class with those objects; "A/drawing.idw revision B" gives the file that revision. A line naming a missing file is reported and skipped.</summary>
        public void LoadRelations(string path)
        {
            if (!System.IO.File.Exists(path)) return;
            foreach (string raw in System.IO.File.ReadAllLines(path))
            {
                string line = raw.Split('#')[0].Trim();
                string[] uses = line.Split(new[] { " uses " }, 2, StringSplitOptions.None), revision = line.Split(new[] { " revision " }, 2, StringSplitOptions.None);
                string[] Items(string list) => list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
                if (line.StartsWith("class ") && line.Contains(":"))
                {
                    var c = AddEntityClass(line.Substring(6, line.IndexOf(':') - 6).Trim(), null, null);
                    foreach (string o in Items(line.Substring(line.IndexOf(':') + 1))) AddCustomEntity(c.Id, o);
                }
                else if (uses.Length == 2)
                {
                    var files = new[] { uses[0] }.Concat(Items(uses[1])).Select(p => FindFileByPath("$/" + p.Trim().Trim('/'))).ToList();
                    if (files.Contains(null)) Console.Error.WriteLine(RelationsFile + ": no such file in \"" + line + "\"");
                    else foreach (var child in files.Skip(1)) AddDependency(files[0].Latest.Id, child.Latest.Id, null, false);
                }
                else if (revision.Length == 2)
                {
                    FileRec revised = FindFileByPath("$/" + revision[0].Trim().Trim('/'));
                    if (revised == null) Console.Error.WriteLine(RelationsFile + ": no such file in \"" + line + "\"");
                    else revised.Latest.Props[FindPropDef("Revision").Id] = revision[1].Trim();
                }
                else if (line.Length > 0) Console.Error.WriteLine(RelationsFile + ": not understood: " + line);
            }
        }

        // ---------------- folders ----------------
        public FolderRec GetFolder(long id)
        {
            if (!Folders.TryGetValue(id, out var f)) throw Error(ErrorCodes.EntityNotFound, "Folder " + id + " not found.");
            return f;
        }
        public FolderRec FindFolder(long id) => Folders.TryGetValue(id, out var f) ? f : null;
        public string FolderPath(long id)
        {
            var f = GetFolder(id);
            return f.ParentId < 0 || !Folders.ContainsKey(f.ParentId) ? f.Name : FolderPath(f.ParentId) + "/" + f.Name;
        }
        public FolderRec FindFolderByPath(string path, bool includeDeleted = false)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var parts = path.Replace('\\', '/').Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0] != "$") return null;
            FolderRec cur = Root;
            foreach (var p in parts.Skip(1))
            {
                cur = ChildFolders(cur.Id, includeDeleted).FirstOrDefault(c => string.Equals(c.Name, p, StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            return cur;
        }
        public FolderRec GetFolderByPath(string path) => FindFolderByPath(path) ?? throw Error(ErrorCodes.FolderPathNotFound, "Folder path not found: " + path);
        public List<FolderRec> ChildFolders(long parentId, bool includeDeleted = false) { lock (Sync) return Folders.Values.Where(f => f.ParentId == parentId && f.Id != Root.Id && (includeDeleted || !f.Deleted)).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList(); }
        public List<FolderRec> DescendantFolders(long parentId)
        {
            var list = new List<FolderRec>();
            foreach (var c in ChildFolders(parentId)) { list.Add(c); list.AddRange(DescendantFolders(c.Id)); }
            return list;
        }
        public List<FileRec> FilesInFolder(long folderId, bool includeDeleted = false) { lock (Sync) return Files.Values.Where(f => f.FolderId == folderId && (includeDeleted || !f.Deleted)).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList(); }
        public List<FolderRec> LibraryFolders() { lock (Sync) return Folders.Values.Where(f => f.IsLibrary && !f.Deleted).ToList(); }
        bool NameTakenInFolder(long folderId, string name, long exceptId) =>
            ChildFolders(folderId).Any(c => c.Id != exceptId && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) ||
            FilesInFolder(folderId).Any(c => c.MasterId != exceptId && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
                throw Error(ErrorCodes.InvalidName, "Invalid name: " + name);
        }
        public FolderRec AddFolder(long parentId, string name, bool isLibrary)
        {
            CheckName(name);
            lock (Sync)
            {
                GetFolder(parentId);
                if (NameTakenInFolder(parentId, name, 0)) throw Error(ErrorCodes.DuplicateFolderName, "A folder or file named " + name + " already exists.");
                var f = new FolderRec { Id = NewId(), ParentId = parentId, Name = name, IsLibrary = isLibrary, CreateDate = DateTime.Now, CreateUser = CurrentUser.Name };
                Folders[f.Id] = f;
                RaiseChanged("Folder", f.Id);
                return f;
            }
        }
        public FolderRec RenameFolder(long id, string name)
        {
            CheckName(name);
            var f = GetFolder(id);
            if (f.Id == Root.Id) throw Error(ErrorCodes.NoPermission, "The root folder cannot be renamed.");
            if (NameTakenInFolder(f.ParentId, name, f.Id)) throw Error(ErrorCodes.DuplicateFolderName, "A folder or file named " + name + " already exists.");
            f.Name = name; RaiseChanged("Folder", id); return f;
        }
        public FolderRec MoveFolder(long id, long newParentId)
        {
            var f = GetFolder(id); GetFolder(newParentId);
            for (long p = newParentId; p >= 0 && Folders.ContainsKey(p); p = Folders[p].ParentId)
                if (p == id) throw Error(ErrorCodes.NoPermission, "A folder cannot move into itself.");
            if (NameTakenInFolder(newParentId, f.Name, f.Id)) throw Error(ErrorCodes.DuplicateFolderName, "A folder or file named " + f.Name + " already exists.");
            f.ParentId = newParentId; RaiseChanged("Folder", id); return f;
        }
        /// <summary>Moves a folder with its content into the trash bin. recursive false refuses a non-empty folder.</summary>
        public void DeleteFolder(long id, bool recursive = true)
        { lock (Sync)
        {
            var f = GetFolder(id);
            if (f.Id == Root.Id) throw Error(ErrorCodes.NoPermission, "The root folder cannot be deleted.");
            if (!recursive && (ChildFolders(id).Count > 0 || FilesInFolder(id).Count > 0)) throw Error(ErrorCodes.FolderNotEmpty, "The folder " + f.Name + " is not empty.");
            foreach (var file in FilesInFolder(id))
                if (file.CheckedOut && file.CheckedOutUserId != CurrentUser.Id) throw Error(ErrorCodes.DeleteRestrictedByParent, file.Name + " is checked out by another user.");
            foreach (var c in ChildFolders(id)) DeleteFolder(c.Id, true);
            foreach (var file in FilesInFolder(id)) DeleteFile(file.MasterId);
            f.Deleted = true; f.DeleteDate = DateTime.Now; f.DeleteUser = CurrentUser.Name;
            RaiseChanged("Folder", id);
        } }
        /// <summary>Takes a folder (and its deleted parents) out of the trash bin; its trashed subfolders and files too when withContents.</summary>
        public void RestoreFolder(long id, bool withContents = false)
        { lock (Sync)
        {
            var f = GetFolder(id);
            var parent = GetFolder(f.ParentId);
            if (parent.Deleted) RestoreFolder(parent.Id);
            if (NameTakenInFolder(parent.Id, f.Name, f.Id)) throw Error(ErrorCodes.DuplicateFolderName, "A folder or file named " + f.Name + " already exists.");
            f.Deleted = false;
            if (withContents)
            {
                foreach (var c in Folders.Values.Where(c => c.ParentId == id && c.Deleted).ToList()) RestoreFolder(c.Id, true);
                foreach (var file in Files.Values.Where(c => c.FolderId == id && c.Deleted)) file.Deleted = false;
            }
            RaiseChanged("Folder", id);
        } }
        public void PurgeFolder(long id)
        { lock (Sync)
        {
            foreach (var c in Folders.Values.Where(c => c.ParentId == id).ToList()) PurgeFolder(c.Id);
            foreach (var file in Files.Values.Where(c => c.FolderId == id).ToList()) PurgeFile(file.MasterId);
            Folders.Remove(id); Acls.Remove(id); RemoveLinksOf(id);
            RaiseChanged("Folder", id);
        } }

        // ---------------- files ----------------
        public FileRec GetFile(long masterId)
        {
            if (!Files.TryGetValue(masterId, out var f)) throw Error(ErrorCodes.EntityNotFound, "File " + masterId + " not found.");
            return f;
        }
        public VersionRec GetVersion(long versionId)
        {
            if (!Versions.TryGetValue(versionId, out var v)) throw Error(ErrorCodes.EntityNotFound, "File version " + versionId + " not found.");
            return v;
        }
        public FileRec FileOfVersion(long versionId) => GetFile(GetVersion(versionId).MasterId);
        public FileRec FindFileByPath(string fullPath)
        {
            fullPath = fullPath.Replace('\\', '/');
            int i = fullPath.LastIndexOf('/');
            if (i < 0) return null;
            var folder = FindFolderByPath(fullPath.Substring(0, i));
            return folder == null ? null : FilesInFolder(folder.Id).FirstOrDefault(f => string.Equals(f.Name, fullPath.Substring(i + 1), StringComparison.OrdinalIgnoreCase));
        }
        public string FilePath(long masterId) { var f = GetFile(masterId); return FolderPath(f.FolderId) + "/" + f.Name; }

        VersionRec NewVersion(FileRec file, string name, byte[] content, string comment, FileClassification cls, bool hidden, string localPath)
        {
            var now = DateTime.Now;
            var v = new VersionRec
            {
                Id = NewId(), MasterId = file.MasterId, VersionNumber = file.Versions.Count == 0 ? 1 : file.Versions.Max(x => x.VersionNumber) + 1, Name = name, Content = content ?? new byte[0],
                Comment = comment ?? "", CreateUser = CurrentUser.Name, CreateDate = now, CheckInDate = now, ModDate = now, FileClass = cls, Hidden = hidden, LocalPath = localPath
            };
            if (file.Versions.Count > 0) foreach (var kv in file.Latest.Props) v.Props[kv.Key] = kv.Value;
            file.Versions.Add(v); Versions[v.Id] = v;
            return v;
        }
        /// <summary>Adds a file with its first version. Refuses (1008) a name already in the folder.</summary>
        public FileRec AddFile(long folderId, string name, byte[] content, string comment, FileClassification cls, bool hidden, string localPath)
        {
            CheckName(name);
            lock (Sync)
            {
                GetFolder(folderId);
                if (NameTakenInFolder(folderId, name, 0)) throw Error(ErrorCodes.DuplicateFileName, "A file named " + name + " already exists in " + FolderPath(folderId) + ".");
                if (Settings.TryGetValue("EnforceUniqueFileNames", out var u) && u == "true" && Files.Values.Any(f => !f.Deleted && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw Error(ErrorCodes.DuplicateFileName, "A file named " + name + " already exists.");
                var file = new FileRec { MasterId = NewId(), FolderId = folderId };
                Files[file.MasterId] = file;
                NewVersion(file, name, content, comment, cls, hidden, localPath);
                RaiseChanged("File", file.MasterId);
                return file;
            }
        }
        public FileRec CheckOut(long masterId, string machine, string localPath)
        {
            var f = GetFile(masterId);
            if (f.CheckedOut && f.CheckedOutUserId != CurrentUser.Id) throw Refusal(ErrorCodes.FileCheckedOutByOther, f.Name, f.Name + " is checked out by another user.");
            if (f.Locked) throw Refusal(ErrorCodes.NoPermission, f.Name, f.Name + " is locked.");
            f.CheckedOut = true; f.CheckedOutUserId = CurrentUser.Id; f.CheckedOutMachine = machine ?? Environment.MachineName;
            f.CheckedOutLocalPath = localPath; f.CheckedOutDate = DateTime.Now;
            RaiseChanged("File", masterId); return f;
        }
        /// <summary>Checks a file in as a new version. content null keeps the last version's bytes.</summary>
        public VersionRec CheckIn(long masterId, byte[] content, string comment, string newName = null, bool keepCheckedOut = false, FileClassification? cls = null, bool? hidden = null)
        {
            var f = GetFile(masterId);
            if (!f.CheckedOut) throw Error(ErrorCodes.FileNotCheckedOut, f.Name + " is not checked out.");
            if (f.CheckedOutUserId != CurrentUser.Id) throw Error(ErrorCodes.FileCheckedOutByOther, f.Name + " is checked out by another user.");
            var last = f.Latest;
            var v = NewVersion(f, newName ?? last.Name, content ?? last.Content, comment, cls ?? last.FileClass, hidden ?? last.Hidden, f.CheckedOutLocalPath ?? last.LocalPath);
            if (!keepCheckedOut) { f.CheckedOut = false; f.CheckedOutMachine = null; f.CheckedOutLocalPath = null; }
            RaiseChanged("File", masterId); return v;
        }
        public FileRec UndoCheckOut(long masterId)
        {
            var f = GetFile(masterId);
            if (f.CheckedOut && f.CheckedOutUserId != CurrentUser.Id) throw Error(ErrorCodes.FileCheckedOutByOther, f.Name + " is checked out by another user.");
            f.CheckedOut = false; f.CheckedOutMachine = null; f.CheckedOutLocalPath = null;
            RaiseChanged("File", masterId); return f;
        }
        public byte[] GetContent(long versionId) => GetVersion(versionId).Content;
        /// <summary>Writes a version's bytes to a local file and returns its path.</summary>
        public string Download(long versionId, string directory, string fileName = null)
        {
            var v = GetVersion(versionId);
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, fileName ?? v.Name);
            if (System.IO.File.Exists(path)) System.IO.File.SetAttributes(path, FileAttributes.Normal);
            System.IO.File.WriteAllBytes(path, v.Content);
            return path;
        }
        /// <summary>Downloads as a get does: the local copy is read-only unless the file is checked out to the user.</summary>
        public string DownloadForGet(long versionId, string directory, string fileName = null)
        {
            string path = Download(versionId, directory, fileName);
            FileRec f = FileOfVersion(versionId);
            new FileInfo(path).IsReadOnly = !(f.CheckedOut && f.CheckedOutUserId == CurrentUser.Id);
            return path;
        }
        /// <summary>Writes a version's bytes to a local path that is either a folder or the full path of the file.</summary>
        public string DownloadTo(long versionId, string path)
        {
            var v = GetVersion(versionId);
            bool isFile = !Directory.Exists(path) && (string.Equals(Path.GetFileName(path), v.Name, StringComparison.OrdinalIgnoreCase) || Path.HasExtension(path));
            return isFile ? Download(versionId, Path.GetDirectoryName(path), Path.GetFileName(path)) : Download(versionId, path);
        }
        /// <summary>Renames a file by a new version carrying the new name.</summary>
        public VersionRec RenameFile(long masterId, string newName, string comment = null)
        {
            CheckName(newName);
            var f = GetFile(masterId);
            if (f.CheckedOut && f.CheckedOutUserId != CurrentUser.Id) throw Error(ErrorCodes.FileCheckedOutByOther, f.Name + " is checked out by another user.");
            if (NameTakenInFolder(f.FolderId, newName, masterId)) throw Error(ErrorCodes.DuplicateFileName, "A file named " + newName + " already exists.");
            var last = f.Latest;
            var v = NewVersion(f, newName, last.Content, comment ?? last.Comment, last.FileClass, last.Hidden, last.LocalPath);
            CopyDependencies(last.Id, v.Id);
            RaiseChanged("File", masterId); return v;
        }
        public FileRec MoveFile(long masterId, long newFolderId)
        {
            var f = GetFile(masterId); GetFolder(newFolderId);
            if (f.CheckedOut && f.CheckedOutUserId != CurrentUser.Id) throw Error(ErrorCodes.FileCheckedOutByOther, f.Name + " is checked out by another user.");
            if (NameTakenInFolder(newFolderId, f.Name, masterId)) throw Error(ErrorCodes.DuplicateFileName, "A file named " + f.Name + " already exists in " + FolderPath(newFolderId) + ".");
            f.FolderId = newFolderId; RaiseChanged("File", masterId); return f;
        }
        /// <summary>Copies a version as a new file (first version) into a folder, with its dependencies and properties.</summary>
        public FileRec CopyFile(long versionId, long folderId, string newName)
        {
            var src = GetVersion(versionId);
            var copy = AddFile(folderId, newName ?? src.Name, src.Content, src.Comment, src.FileClass, src.Hidden, null);
            foreach (var kv in src.Props) copy.Latest.Props[kv.Key] = kv.Value;
            CopyDependencies(src.Id, copy.Latest.Id);
            return copy;
        }
        void CopyDependencies(long fromVersion, long toVersion)
        {
            foreach (var d in Dependencies.Where(d => d.ParentVersionId == fromVersion).ToList())
                Dependencies.Add(new DependencyRec { ParentVersionId = toVersion, ChildVersionId = d.ChildVersionId, Source = d.Source, IsAttachment = d.IsAttachment });
        }
        /// <summary>Moves a file into the trash bin.</summary>
        public void DeleteFile(long masterId)
        {
            var f = GetFile(masterId);
            if (f.CheckedOut && f.CheckedOutUserId != CurrentUser.Id) throw Error(ErrorCodes.FileCheckedOutByOther, f.Name + " is checked out by another user.");
            f.Deleted = true; f.DeleteDate = DateTime.Now; f.DeleteUser = CurrentUser.Name;
            RaiseChanged("File", masterId);
        }
        public void RestoreFile(long masterId, long? toFolderId = null)
        {
            var f = GetFile(masterId);
            long target = toFolderId ?? f.FolderId;
            if (GetFolder(target).Deleted) RestoreFolder(target);
            if (NameTakenInFolder(target, f.Name, masterId)) throw Error(ErrorCodes.DuplicateFileName, "A file named " + f.Name + " already exists.");
            f.FolderId = target; f.Deleted = false;
            RaiseChanged("File", masterId);
        }
        /// <summary>Removes a file and all its versions for good; withViews also the hidden files attached to it that were deleted with it (its view),
        /// which Empty Trash Bin does not list (Delete Permanently gathers the view and purges it itself).</summary>
        public void PurgeFile(long masterId, bool withViews = false)
        { lock (Sync)
        {
            var f = GetFile(masterId);
            if (withViews) foreach (var hidden in f.Versions.SelectMany(v => ChildrenOf(v.Id, true)).Select(d => FileOfVersion(d.ChildVersionId)).Where(c => c.Deleted && c.Latest.Hidden).Distinct().ToList())
                PurgeFile(hidden.MasterId);
            foreach (var v in f.Versions) { Versions.Remove(v.Id); Dependencies.RemoveAll(d => d.ParentVersionId == v.Id || d.ChildVersionId == v.Id); foreach (var l in Labels.Values) l.VersionIds.Remove(v.Id); }
            Files.Remove(masterId); Acls.Remove(masterId); RemoveLinksOf(masterId);
            RaiseChanged("File", masterId);
        } }
        /// <summary>Purges old versions: keeps the latest keepCount, those in labels, those used by other versions, and those newer than olderThan.</summary>
        public List<VersionRec> PurgeVersions(long masterId, int keepCount, DateTime? olderThan = null, string commentLike = null)
        { lock (Sync)
        {
            var f = GetFile(masterId);
            var purged = new List<VersionRec>();
            foreach (var v in f.Versions.Take(Math.Max(0, f.Versions.Count - Math.Max(1, keepCount))).ToList())
            {
                if (olderThan.HasValue && v.CheckInDate >= olderThan.Value) continue;
                if (commentLike != null && (v.Comment ?? "").IndexOf(commentLike, StringComparison.OrdinalIgnoreCase) < 0) continue;
                if (Labels.Values.Any(l => l.VersionIds.Contains(v.Id)) || Dependencies.Any(d => d.ChildVersionId == v.Id)) continue;
                f.Versions.Remove(v); Versions.Remove(v.Id); Dependencies.RemoveAll(d => d.ParentVersionId == v.Id);
                purged.Add(v);
            }
            if (purged.Count > 0) RaiseChanged("File", masterId);
            return purged;
        } }
        public List<FileRec> TrashFiles() { lock (Sync) return Files.Values.Where(f => f.Deleted && !Folders[f.FolderId].Deleted).ToList(); }
        public List<FolderRec> TrashFolders() { lock (Sync) return Folders.Values.Where(f => f.Deleted && !(Folders.TryGetValue(f.ParentId, out var p) && p.Deleted)).ToList(); }

        // ---------------- dependencies, attachments ----------------
        public void AddDependency(long parentVersionId, long childVersionId, string source, bool isAttachment)
        { lock (Sync)
        {
            GetVersion(parentVersionId); GetVersion(childVersionId);
            if (Dependencies.Any(d => d.ParentVersionId == parentVersionId && d.ChildVersionId == childVersionId && d.IsAttachment == isAttachment)) return;
            Dependencies.Add(new DependencyRec { ParentVersionId = parentVersionId, ChildVersionId = childVersionId, Source = source, IsAttachment = isAttachment });
            RaiseChanged("Dependency", parentVersionId);
        } }
        public void RemoveDependency(long parentVersionId, long childVersionId, bool isAttachment)
        {
            Dependencies.RemoveAll(d => d.ParentVersionId == parentVersionId && d.ChildVersionId == childVersionId && d.IsAttachment == isAttachment);
            RaiseChanged("Dependency", parentVersionId);
        }
        public List<DependencyRec> ChildrenOf(long versionId, bool? attachments = null) { lock (Sync) return Dependencies.Where(d => d.ParentVersionId == versionId && (attachments == null || d.IsAttachment == attachments)).ToList(); }
        public List<DependencyRec> ParentsOf(long versionId, bool? attachments = null) { lock (Sync) return Dependencies.Where(d => d.ChildVersionId == versionId && (attachments == null || d.IsAttachment == attachments)).ToList(); }
        /// <summary>Parents of any version of a file (used-by), newest parent versions only.</summary>
        public List<DependencyRec> ParentsOfFile(long masterId, bool? attachments = null)
        { lock (Sync)
        {
            var ids = new HashSet<long>(GetFile(masterId).Versions.Select(v => v.Id));
            return Dependencies.Where(d => ids.Contains(d.ChildVersionId) && (attachments == null || d.IsAttachment == attachments)
                && Versions.TryGetValue(d.ParentVersionId, out var pv) && Files[pv.MasterId].Latest.Id == pv.Id).ToList();
        } }

        // ---------------- properties ----------------
        public PropDefRec AddPropDef(string sysName, string dispName, string dataType, bool isSystem, string entityClass = "FILE")
        {
            var existing = PropDefs.Values.FirstOrDefault(p => p.SysName == sysName && p.EntityClass == entityClass);
            if (existing != null) return existing;
            var d = new PropDefRec { Id = NewId(), SysName = sysName, DispName = dispName, DataType = dataType, IsSystem = isSystem, EntityClass = entityClass };
            PropDefs[d.Id] = d; return d;
        }
        public PropDefRec FindPropDef(string name) => PropDefs.Values.FirstOrDefault(p => p.SysName == name) ?? PropDefs.Values.FirstOrDefault(p => p.DispName == name);
        /// <summary>A version's property value; system properties come from the records.</summary>
        public object GetProperty(long versionId, long propDefId)
        {
            var v = GetVersion(versionId);
            var d = PropDefs.TryGetValue(propDefId, out var pd) ? pd : null;
            switch (d?.SysName)
            {
                case "Name": return v.Name;
                case "Version": return v.VersionNumber;
                case "Comment": return v.Comment;
                case "CheckInDate": return v.CheckInDate;
                case "CreateDate": return v.CreateDate;
                case "CreateUserName": return v.CreateUser;
                case "FileSize": return (long)v.Content.Length;
                case "0" when d.SetId != null: return ChildrenOf(versionId, true).Count;
                case "CheckedOutBy": var f = GetFile(v.MasterId); return f.CheckedOut && Users.TryGetValue(f.CheckedOutUserId, out var u) ? u.Name : "";
            }
            return v.Props.TryGetValue(propDefId, out var val) ? val : d?.DefaultValue;
        }
        public void SetProperty(long versionId, long propDefId, object value)
        {
            var v = GetVersion(versionId);
            if (PropDefs.TryGetValue(propDefId, out var d) && d.IsSystem && d.SysName != "Category") throw Error(ErrorCodes.NoPermission, d.DispName + " is read-only.");
            if (value == null) v.Props.Remove(propDefId); else v.Props[propDefId] = value;
            RaiseChanged("Property", versionId);
        }

        // ---------------- labels ----------------
        public LabelRec AddLabel(string name, string comment, IEnumerable<long> versionIds)
        {
            if (Labels.Values.Any(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase))) throw Error(ErrorCodes.DuplicateLabel, "A label named " + name + " already exists.");
            var l2 = new LabelRec { Id = NewId(), Name = name, Comment = comment ?? "", CreateDate = DateTime.Now, CreateUser = CurrentUser.Name };
            if (versionIds != null) l2.VersionIds.AddRange(versionIds);
            Labels[l2.Id] = l2; RaiseChanged("Label", l2.Id); return l2;
        }
        public LabelRec GetLabel(long id) => Labels.TryGetValue(id, out var l) ? l : throw Error(ErrorCodes.EntityNotFound, "Label " + id + " not found.");
        public LabelRec UpdateLabel(long id, string name, string comment)
        {
            var l = GetLabel(id);
            if (Labels.Values.Any(o => o.Id != id && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase))) throw Error(ErrorCodes.DuplicateLabel, "A label named " + name + " already exists.");
            l.Name = name; l.Comment = comment ?? ""; RaiseChanged("Label", id); return l;
        }
        public void DeleteLabel(long id) { GetLabel(id); Labels.Remove(id); RaiseChanged("Label", id); }

        // ---------------- links ----------------
        public LinkRec AddLink(string parentClass, long parentId, string toClass, long toId)
        {
            var existing = Links.Values.FirstOrDefault(l => l.ParentId == parentId && l.ToId == toId);
            if (existing != null) return existing;
            var l2 = new LinkRec { Id = NewId(), ParentClass = parentClass, ParentId = parentId, ToClass = toClass, ToId = toId };
            Links[l2.Id] = l2; RaiseChanged("Link", l2.Id); return l2;
        }
        public List<LinkRec> LinksFrom(long parentId) { lock (Sync) return Links.Values.Where(l => l.ParentId == parentId).ToList(); }
        public List<LinkRec> LinksTo(long toId) { lock (Sync) return Links.Values.Where(l => l.ToId == toId).ToList(); }
        public void DeleteLink(long id) { Links.Remove(id); RaiseChanged("Link", id); }
        void RemoveLinksOf(long id) { foreach (var l in Links.Values.Where(l => l.ParentId == id || l.ToId == id).ToList()) Links.Remove(l.Id); }

        // ---------------- custom entities ----------------
        public EntityClassRec AddEntityClass(string name, string dispName, string plural)
        {
            var c = new EntityClassRec { Id = NewId(), Name = name, DispName = dispName ?? name, PluralName = plural ?? (dispName ?? name) + "s" };
            EntityClasses[c.Id] = c; RaiseChanged("EntityClass", c.Id); return c;
        }
        public CustomEntityRec AddCustomEntity(long classId, string name)
        {
            if (!EntityClasses.ContainsKey(classId)) throw Error(ErrorCodes.EntityNotFound, "Entity class " + classId + " not found.");
            RefuseTakenEntityName(classId, name, 0);
            var e = new CustomEntityRec { Id = NewId(), ClassId = classId, Name = name, Number = name, CreateDate = DateTime.Now, CreateUser = CurrentUser.Name };
            CustomEntities[e.Id] = e; RaiseChanged("CustomEntity", e.Id); return e;
        }
        public void RenameCustomEntity(long id, string name)
        {
            var e = GetCustomEntity(id); RefuseTakenEntityName(e.ClassId, name, id);
            e.Name = name; RaiseChanged("CustomEntity", id);
        }
        void RefuseTakenEntityName(long classId, string name, long id)
        {
            if (CustomEntities.Values.Any(c => c.Id != id && c.ClassId == classId && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw Error(ErrorCodes.DuplicateCustomEntityName, "An object named " + name + " already exists.");
        }
        public CustomEntityRec GetCustomEntity(long id) => CustomEntities.TryGetValue(id, out var e) ? e : throw Error(ErrorCodes.EntityNotFound, "Entity " + id + " not found.");
        public void DeleteCustomEntity(long id) { GetCustomEntity(id); CustomEntities.Remove(id); RemoveLinksOf(id); Acls.Remove(id); RaiseChanged("CustomEntity", id); }

        // ---------------- security ----------------
        /// <summary>The entity's own ACL, or (for folders) the nearest parent's; default: everyone full rights.</summary>
        public List<AceRec> GetAcl(long entityId)
        {
            if (Acls.TryGetValue(entityId, out var acl)) return acl;
            if (Folders.TryGetValue(entityId, out var f) && f.ParentId >= 0 && Folders.ContainsKey(f.ParentId)) return GetAcl(f.ParentId);
            if (Files.TryGetValue(entityId, out var file)) return GetAcl(file.FolderId);
            return new List<AceRec> { new AceRec { UserGroupId = AdminGroup.Id, IsGroup = true } };
        }
        public void SetAcl(long entityId, List<AceRec> aces) { if (aces == null) Acls.Remove(entityId); else Acls[entityId] = aces; RaiseChanged("Acl", entityId); }
        /// <summary>The signed-in user has all rights.</summary>
        public bool HasPermission(long entityId, string permission) => true;
        public UserRec GetUser(long id) => Users.TryGetValue(id, out var u) ? u : null;
        public UserRec AddUser(string name) { var u = new UserRec { Id = NewId(), Name = name }; Users[u.Id] = u; return u; }
        public GroupRec AddGroup(string name) { var g = new GroupRec { Id = NewId(), Name = name }; Groups[g.Id] = g; return g; }

        // ---------------- licence ----------------
        /// <summary>Subscription and entitlement checks always answer no.</summary>
        public bool IsSubscriber => false;
        /// <summary>
        /// Every entitlement check answers no here, whatever feature is named, unlike a licensed
        /// Vault server. Callers gated on an entitlement, such as the archive calls, therefore
        /// always take their refusal path.
        /// </summary>
        public bool IsEntitled(string feature) => false;

        // ---------------- jobs ----------------
        public JobRec AddJob(string jobType, string description, int priority, IDictionary<string, string> parameters)
        {
            var j = new JobRec { Id = NewId(), JobType = jobType, Description = description, Priority = priority, CreateDate = DateTime.Now, CreateUser = CurrentUser.Name };
            if (parameters != null) foreach (var kv in parameters) j.Params[kv.Key] = kv.Value;
            lock (Sync) Jobs.Add(j);
            RaiseChanged("Job", j.Id); return j;
        }

        // ---------------- settings ----------------
        public string GetSetting(string key, string dflt = null) => Settings.TryGetValue(key, out var v) ? v : dflt;
        public void SetSetting(string key, string value) { Settings[key] = value; RaiseChanged("Setting", 0); }
    }
}
