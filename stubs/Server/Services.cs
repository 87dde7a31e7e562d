// Stand-in for the client domain services (folder, file, version, label, setting, purge services) over the in-memory ServerStore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;
using Connectivity.Proxies.Document;
using VConn = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Services.Document
{
    /// <summary>Folder services (the FolderServices of a Service).</summary>
    public class Folders
    {
        public static Folders Instance { get; } = new Folders();
        static ServerStore Store => ServerStore.Instance;

        public Folder GetRootFolder() => Wrap.Folder(Store.Root);
        public Folder GetFolder(long folderId) => Wrap.Folder(folderId);
        public Folder GetFolderByPath(string folderPath) => Wrap.Folder(Store.GetFolderByPath(folderPath));
        public bool FolderPathExists(string folderPath) => Store.FindFolderByPath(folderPath) != null;
        /// <summary>Static forms (over the default services); includeDeleted also finds folders in the trash bin.</summary>
        public static bool FolderPathExists(string folderPath, bool includeDeleted = false) => Store.FindFolderByPath(folderPath, includeDeleted) != null;
        public static Folder GetFolderByPath(string folderPath, bool includeDeleted = false) =>
            Wrap.Folder(Store.FindFolderByPath(folderPath, includeDeleted) ?? throw ServerStore.Error(ErrorCodes.FolderPathNotFound, "Folder path not found: " + folderPath));
        public ArrayList GetFolders(Folder parentFolder, bool recurse) =>
            Wrap.List((recurse ? Store.DescendantFolders(parentFolder.Id) : Store.ChildFolders(parentFolder.Id)).Select(Wrap.Folder));
        /// <summary>The folder's files (as File objects on their latest versions) that pass the filter.</summary>
        public ArrayList GetFiles(Folder parentFolder, File.Attributes fileAttribs) =>
            Wrap.List(Store.FilesInFolder(parentFolder.Id).Where(f => Wrap.Passes(f.Latest, fileAttribs)).Select(Wrap.File));
        public ArrayList GetLatestFileVersions(Folder parentFolder, File.Attributes fileAttribs) =>
            Wrap.List(Store.FilesInFolder(parentFolder.Id).Where(f => Wrap.Passes(f.Latest, fileAttribs)).Select(f => Wrap.Version(f.Latest)));
        public ArrayList[] GetLatestFileVersions(Folder[] folders, File.Attributes fileAttribs) => folders.Select(f => GetLatestFileVersions(f, fileAttribs)).ToArray();
        public Folder AddFolder(Folder parentFolder, string name, bool isLib) => Wrap.Folder(Store.AddFolder(parentFolder.Id, name, isLib));
        public Folder UpdateFolderName(Folder currentFolder, string folderName) => Wrap.Folder(Store.RenameFolder(currentFolder.Id, folderName));
        public void MoveFolder(Folder childFolder, Folder newParentFolder) => Store.MoveFolder(childFolder.Id, newParentFolder.Id);
        public bool UpdateFolderUNCPath(Folder current, string uncPath) { Store.GetFolder(current.Id).UncPath = uncPath; Store.RaiseChanged("Folder", current.Id); return true; }
        public bool IsFactoryFolder(Folder folder) => false;
        /// <summary>Deletes into the trash bin; refuses when a delete restriction stands (a file below checked out by another user, used from outside, labeled).</summary>
        public void DeleteFolder(Folder current)
        {
            var r = DeleteRestrictionsOf(current.Id).FirstOrDefault();
            if (r != null) throw DeleteRefused(r.File, r.Code == Folder.DeleteRestriction.Reason.FILE_CHECKED_OUT, r.Code == Folder.DeleteRestriction.Reason.FILE_IS_ATTACHED,
                r.Code == Folder.DeleteRestriction.Reason.FILE_IS_LABELED, r.Info);
            Store.DeleteFolder(current.Id, true);
        }
        public void DeleteFolderUnconditional(Folder current) => Store.DeleteFolder(current.Id, true);
        public void DeleteFile(Folder folder, File current)
        {
            var r = Files.DeleteRestrictionsOf(current.MasterId).FirstOrDefault();
            if (r != null) throw DeleteRefused(current.Name, r.Code == File.DeleteRestriction.Reason.OtherCheckOut, r.Code == File.DeleteRestriction.Reason.AttachmentDependants,
                r.Code == File.DeleteRestriction.Reason.Label, r.Info);
            Store.DeleteFile(current.MasterId);
        }
        /// <summary>The server's refusal of a delete, as a sentence: the file is checked out by a user, attached to, in a label, or used by another file.</summary>
        static Exception DeleteRefused(string file, bool checkedOut, bool attached, bool labeled, string info)
            => ServerStore.Error(ErrorCodes.DeleteRestrictedByParent, file + (checkedOut ? " is checked out by " : attached ? " is attached to " : labeled ? " is in the label " : " is used by ") + info + ".");
        public void DeleteFileUnconditional(Folder folder, File current) => Store.DeleteFile(current.MasterId);
        public ArrayList GetFolderDeleteRestrictions(Folder current) => new ArrayList(DeleteRestrictionsOf(current.Id));
        public ArrayList GetFolderRenameRestrictions(Folder current, string newName) => new ArrayList(FolderServices.Instance.GetFolderRenameRestrictions(null, current, newName));
        public ArrayList GetFolderMoveRestrictions(Folder current, Folder newParentFolder) => new ArrayList(FolderServices.Instance.GetFolderMoveRestrictions(null, current, newParentFolder));
        /// <summary>Adds a local file to the folder as a new file with one version (dependencies and attachments to the given versions).</summary>
        public File AddFile(Folder current, string fullPathFileName, string comment, long[] dependFileIds, string[] dependSources, long[] attachFileIds, string[] attachSources,
            BOMData bomData, DocumentServiceProxy.FileClassification fileClass, bool hidden)
        {
            byte[] bytes = System.IO.File.Exists(fullPathFileName) ? System.IO.File.ReadAllBytes(fullPathFileName) : new byte[0];
            var rec = Store.AddFile(current.Id, System.IO.Path.GetFileName(fullPathFileName), bytes, comment, (global::Autodesk.Connectivity.WebServices.FileClassification)(int)fileClass, hidden, fullPathFileName);
            Files.AddRelations(rec.Latest.Id, dependFileIds, dependSources, attachFileIds, attachSources);
            bomData?.SaveFor(rec.Latest.Id);
            return Wrap.File(rec);
        }

        /// <summary>Files below a folder that stop its deletion: checked out by another user, used by files outside it, labeled.</summary>
        internal static List<Folder.DeleteRestriction> DeleteRestrictionsOf(long folderId)
        {
            var list = new List<Folder.DeleteRestriction>();
            var ids = new HashSet<long>(Store.DescendantFolders(folderId).Select(f => f.Id)) { folderId };
            foreach (var f in Store.Files.Values.Where(f => ids.Contains(f.FolderId) && !f.Deleted))
            {
                if (f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id)
                    list.Add(new Folder.DeleteRestriction(Folder.DeleteRestriction.Reason.FILE_CHECKED_OUT, f.Name, Store.Users[f.CheckedOutUserId].Name, false));
                foreach (var d in Store.ParentsOfFile(f.MasterId))
                {
                    var parent = Store.FileOfVersion(d.ParentVersionId);
                    if (ids.Contains(parent.FolderId) || parent.Deleted) continue;
                    list.Add(new Folder.DeleteRestriction(d.IsAttachment ? Folder.DeleteRestriction.Reason.FILE_IS_ATTACHED : Folder.DeleteRestriction.Reason.FILE_HAS_DEPENDENTS, f.Name, parent.Name, true));
                }
                foreach (var l in Store.Labels.Values.Where(l => f.Versions.Any(v => l.VersionIds.Contains(v.Id))))
                    list.Add(new Folder.DeleteRestriction(Folder.DeleteRestriction.Reason.FILE_IS_LABELED, f.Name, l.Name, true));
            }
            return list;
        }
    }

    /// <summary>Folder services reached with a connection (FolderServices.Instance).</summary>
    public class FolderServices
    {
        public static FolderServices Instance { get; } = new FolderServices();
        static ServerStore Store => ServerStore.Instance;
        /// <summary>
        /// Each method here ignores its connection argument and works on the single in-memory
        /// store, whereas the real connection-based services act on the server that the given
        /// connection is logged in to.
        /// </summary>
        public Folder GetFolderByPath(VConn connection, string path) => Folders.Instance.GetFolderByPath(path);
        public List<Folder> GetFolders(VConn connection, long[] folderIds) => folderIds.Select(id => Store.FindFolder(id)).Where(f => f != null).Select(Wrap.Folder).ToList();
        public List<Folder> GetFolders(VConn connection, Folder parent, bool recurse) => Folders.Instance.GetFolders(parent, recurse).Cast<Folder>().ToList();
        public List<List<FileVersion>> GetLatestFileVersions(VConn connection, Folder[] folders, File.Attributes attributes) =>
            folders.Select(f => Folders.Instance.GetLatestFileVersions(f, attributes).Cast<FileVersion>().ToList()).ToList();
        public List<File> GetFiles(VConn connection, Folder folder, File.Attributes attributes) => Folders.Instance.GetFiles(folder, attributes).Cast<File>().ToList();
        public List<DocumentRestriction> GetFolderRenameRestrictions(VConn connection, Folder folder, string newName)
        {
            var list = new List<DocumentRestriction>();
            var rec = Store.GetFolder(folder.Id);
            if (Store.ChildFolders(rec.ParentId).Any(c => c.Id != rec.Id && string.Equals(c.Name, newName, StringComparison.OrdinalIgnoreCase)))
                list.Add(new DocumentRestriction(newName, DocumentRestriction.Reason.NameExists));
            list.AddRange(CheckedOutBelow(folder.Id));
            return list;
        }
        public List<DocumentRestriction> GetFolderMoveRestrictions(VConn connection, Folder folder, Folder newParent)
        {
            var list = new List<DocumentRestriction>();
            for (long p = newParent.Id; p >= 0 && Store.Folders.ContainsKey(p); p = Store.Folders[p].ParentId)
                if (p == folder.Id) { list.Add(new DocumentRestriction(folder.Name, DocumentRestriction.Reason.FileSubFolderDependency)); break; }
            if (newParent.IsLibrary != folder.IsLibrary) list.Add(new DocumentRestriction(folder.Name, DocumentRestriction.Reason.Library));
            list.AddRange(CheckedOutBelow(folder.Id));
            return list;
        }
        static IEnumerable<DocumentRestriction> CheckedOutBelow(long folderId)
        {
            var ids = new HashSet<long>(Store.DescendantFolders(folderId).Select(f => f.Id)) { folderId };
            return Store.Files.Values.Where(f => ids.Contains(f.FolderId) && !f.Deleted && f.CheckedOut)
                .Select(f => new DocumentRestriction(f.Name, DocumentRestriction.Reason.CheckedOut)).ToList();
        }
    }

    /// <summary>File services (the FileServices of a Service).</summary>
    public class Files
    {
        public static Files Instance { get; } = new Files();
        static ServerStore Store => ServerStore.Instance;

        public File GetFileByMasterId(long masterId) => Wrap.File(Store.GetFile(masterId));
        public File GetFileByVersionId(long versionId) => Wrap.FileOfVersion(Store.GetVersion(versionId));
        public FileVersion GetLatestFileVersion(File file) => Wrap.Version(Store.GetFile(file.MasterId).Latest);
        public ArrayList GetFileVersions(File file) => Wrap.List(Store.GetFile(file.MasterId).Versions.Select(Wrap.Version));
        public ArrayList GetFileVersionsByMasterIds(long[] masterIds) => Wrap.List(masterIds.Select(id => GetFileVersions(GetFileByMasterId(id))));
        public FileVersion GetFileVersion(File file, int versionNumber)
        {
            var v = Store.GetFile(file.MasterId).Versions.FirstOrDefault(x => x.VersionNumber == versionNumber);
            if (v == null) throw ServerStore.Error(ErrorCodes.EntityNotFound, file.Name + " has no version " + versionNumber + ".");
            return Wrap.Version(v);
        }
        public ArrayList GetLatestFilesByMasterIds(long[] masterIds) => Wrap.List(masterIds.Select(GetFileByMasterId));
        public File FindFilebyPath(string filepath) => Wrap.File(Store.FindFileByPath(filepath));
        public ArrayList FindFilesByPathsAndChecksums(ArrayList paths, ArrayList checksums)
        {
            var list = new ArrayList();
            for (int i = 0; i < paths.Count; i++)
            {
                var f = Store.FindFileByPath(paths[i] as string);
                var v = f?.Versions.LastOrDefault(x => checksums == null || i >= checksums.Count || checksums[i] == null || x.Checksum.ToString() == checksums[i].ToString());
                list.Add(v == null ? null : Wrap.FileOfVersion(v));
            }
            return list;
        }
        public ArrayList GetFilePathsByFileIds(long[] fileIds) => Wrap.List(fileIds.Select(id => Store.FilePath(Store.GetVersion(id).MasterId)));
        public Folder[] GetParentFolders(File file) => new[] { Wrap.Folder(Store.GetFile(file.MasterId).FolderId) };
        public ArrayList[] GetParentFoldersByMasterIds(long[] ids) => ids.Select(id => new ArrayList { Wrap.Folder(Store.GetFile(id).FolderId) }).ToArray();

        public ArrayList GetFileDeleteRestrictions(File current) => new ArrayList(DeleteRestrictionsOf(current.MasterId));
        /// <summary>Each file's restrictions; a parent among the files is deleted with them and restricts none.</summary>
        public ArrayList[] GetFileDeleteRestrictions(File[] files, Folder[] folders)
        {
            var batch = new HashSet<long>(files.Select(f => f.MasterId));
            return files.Select(f => new ArrayList(DeleteRestrictionsOf(f.MasterId, batch))).ToArray();
        }
        internal static List<File.DeleteRestriction> DeleteRestrictionsOf(long masterId, ICollection<long> deletedWith = null)
        {
            var f = Store.GetFile(masterId);
            var list = new List<File.DeleteRestriction>();
            if (f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id) list.Add(new File.DeleteRestriction(File.DeleteRestriction.Reason.OtherCheckOut, Store.Users[f.CheckedOutUserId].Name));
            foreach (var d in Store.ParentsOfFile(masterId))
            {
                var p = Store.FileOfVersion(d.ParentVersionId);
                if (!p.Deleted && (deletedWith == null || !deletedWith.Contains(p.MasterId))) list.Add(new File.DeleteRestriction(d.IsAttachment ? File.DeleteRestriction.Reason.AttachmentDependants : File.DeleteRestriction.Reason.Dependants, p.Name));
            }
            foreach (var l in Store.Labels.Values.Where(l => f.Versions.Any(v => l.VersionIds.Contains(v.Id))))
                list.Add(new File.DeleteRestriction(File.DeleteRestriction.Reason.Label, l.Name));
            return list;
        }
        public ArrayList GetFileLockRestrictions(File current) => GetFileLockRestrictionsByMasterIds(new[] { current.MasterId });
        public ArrayList GetFileLockRestrictionsByMasterIds(long[] masterIds) =>
            new ArrayList(masterIds.Select(Store.GetFile).Where(f => f.CheckedOut).Select(f => new DocumentRestriction(f.Name, DocumentRestriction.Reason.CheckedOut)).ToList());
        public ArrayList[] GetMarkCurrentFileStatusRestrictionsByMasterIds(long[] masterIds) => masterIds.Select(id => GetFileLockRestrictionsByMasterIds(new[] { id })).ToArray();
        public ArrayList[] GetMarkOutOfDateFileStatusRestrictionsByMasterIds(long[] masterIds) => GetMarkCurrentFileStatusRestrictionsByMasterIds(masterIds);
        public ArrayList LockFilesByMasterIds(long[] masterIds, bool locked) => Wrap.List(masterIds.Select(id => LockFileByMasterId(id, locked)));
        public File LockFileByMasterId(long masterId, bool locked) { var f = Store.GetFile(masterId); f.Locked = locked; Store.RaiseChanged("File", masterId); return Wrap.File(f); }
        void Mark(long[] ids, DocumentServiceProxy.FileStatus s) { foreach (var id in ids) { Store.GetFile(id).Status = s; Store.RaiseChanged("File", id); } }
        public void MarkFilesCurrentByMasterIds(long[] masterIds) => Mark(masterIds, DocumentServiceProxy.FileStatus.UpToDate);
        public void MarkFilesNeedUpdatingByMasterIds(long[] masterIds) => Mark(masterIds, DocumentServiceProxy.FileStatus.NeedsUpdating);
        public void MarkFilesUnknownByMasterIds(long[] masterIds) => Mark(masterIds, DocumentServiceProxy.FileStatus.Unknown);

        /// <summary>Undoes a check-out; downloads the latest version to downloadToPath when given.</summary>
        public FileVersion UndoCheckout(File file, string downloadToPath)
        {
            var f = Store.UndoCheckOut(file.MasterId);
            if (!string.IsNullOrEmpty(downloadToPath)) new System.IO.FileInfo(Store.DownloadTo(f.Latest.Id, downloadToPath)).IsReadOnly = true;
            return Wrap.Version(f.Latest);
        }
        public void MoveFile(File file, Folder sourceFolder, Folder destinationFolder) => Store.MoveFile(file.MasterId, destinationFolder.Id);
        /// <summary>Sharing puts a copy of the file's latest version into the destination folder.</summary>
        public void ShareFile(File file, Folder destinationFolder) => Store.CopyFile(Store.GetFile(file.MasterId).Latest.Id, destinationFolder.Id, file.Name);
        /// <summary>Checks in a new version from a local file, with the given dependencies (their parents are replaced by the new version); the file is left at the new version.</summary>
        public FileVersion CheckinFileWithDependencies(File file, string comment, bool keepCheckedOut, string fullPathFileName, FileVersion.Dependency[] fileVersionDependencies,
            string newName, BOMData bomData, bool copyBOMForward)
        {
            byte[] bytes = !string.IsNullOrEmpty(fullPathFileName) && System.IO.File.Exists(fullPathFileName) ? System.IO.File.ReadAllBytes(fullPathFileName) : null;
            var old = Store.GetFile(file.MasterId).Latest;
            var v = Store.CheckIn(file.MasterId, bytes, comment, string.IsNullOrEmpty(newName) ? null : newName, keepCheckedOut);
            if (fileVersionDependencies != null)
                foreach (var d in fileVersionDependencies.Where(d => d?.Child != null))
                    Store.AddDependency(v.Id, d.Child.Id, d.ChildPath ?? d.RefId, d.IsManulAdd);
            else
                foreach (var d in Store.ChildrenOf(old.Id)) Store.AddDependency(v.Id, d.ChildVersionId, d.Source, d.IsAttachment);
            if (bomData != null) bomData.SaveFor(v.Id); else if (copyBOMForward) BOMData.Of(old.Id)?.SaveFor(v.Id);
            var fv = Wrap.Version(v);
            file.FileVersion = fv;
            return fv;
        }
        internal static void AddRelations(long versionId, long[] dependIds, string[] dependSources, long[] attachIds, string[] attachSources)
        {
            for (int i = 0; dependIds != null && i < dependIds.Length; i++) Store.AddDependency(versionId, dependIds[i], dependSources != null && i < dependSources.Length ? dependSources[i] : null, false);
            for (int i = 0; attachIds != null && i < attachIds.Length; i++) Store.AddDependency(versionId, attachIds[i], attachSources != null && i < attachSources.Length ? attachSources[i] : null, true);
        }

        // ---- properties ----
        public ArrayList GetProperties(long[] fileVersionIds, long[] propertyIds) =>
            Wrap.List(fileVersionIds.SelectMany(v => propertyIds.Select(p => new File.Property.Item(v, p, Store.GetProperty(v, p)))));
        public File.Property.Definition FindPropertyDefinition(string propSetId, string propId, string dataType)
        {
            var d = Store.PropDefs.Values.FirstOrDefault(p => p.SysName == propId && (dataType == null || p.DataType == dataType));
            return d == null ? null : new File.Property.Definition(d);
        }
        public ArrayList FindPropertyDefinitions(string[] propSetIds, string[] propIds, string[] dataTypes) =>
            Wrap.List(propIds.Select((p, i) => FindPropertyDefinition(propSetIds?[i], p, dataTypes?[i])));
        public ArrayList GetAllPropertyDefinitions() => Wrap.List(Store.PropDefs.Values.Where(p => p.EntityClass == "FILE").Select(p => new File.Property.Definition(p)));
        public ArrayList GetAllPropertyDefinitionsExtended() => GetAllPropertyDefinitions();
        public void UpdatePropertyDisplayNames(ArrayList propDefs) { foreach (File.Property.Definition d in propDefs) if (Store.PropDefs.ContainsKey(d.Id)) Store.PropDefs[d.Id].DispName = d.DisplayName; Store.RaiseChanged("PropertyDefinition", 0); }
        public void VoidPropertyDefinitions(ArrayList propDefs) { foreach (File.Property.Definition d in propDefs) Store.PropDefs[d.Id].Active = false; Store.RaiseChanged("PropertyDefinition", 0); }
        public void UnvoidPropertyDefinitions(ArrayList propDefs) { foreach (File.Property.Definition d in propDefs) Store.PropDefs[d.Id].Active = true; Store.RaiseChanged("PropertyDefinition", 0); }
        /// <summary>The groups, then a default group of the file definitions in none, as copies: the caller's edits reach the server only through the update calls.</summary>
        public ArrayList GetAllPropertyGroups()
        {
            File.Property.Group rest = new File.Property.Group { IsDefaultGroup = true, IsNewGroup = false };
            foreach (PropDefRec p in Store.PropDefs.Values.Where(p => p.EntityClass == "FILE" && !File.Property.Group.All.Any(g => g.Children.OfType<File.Property.Definition>().Any(d => d.Id == p.Id))))
                rest.AddChild(new File.Property.Definition(p.Copy()));
            return new ArrayList(File.Property.Group.All.Append(rest).ToList());
        }
        public void AddPropertyGroups(ArrayList propGroups) { foreach (File.Property.Group g in propGroups) { g.IsNewGroup = false; if (!File.Property.Group.All.Contains(g)) File.Property.Group.All.Add(g); } }
        public void UpdatePropertyGroups(ArrayList propGroups) { foreach (File.Property.Group g in propGroups) { int i = File.Property.Group.All.FindIndex(x => x.Id == g.Id); if (i >= 0) File.Property.Group.All[i] = g; else File.Property.Group.All.Add(g); } }
        public void DeletePropertyGroups(ArrayList propGroups) { foreach (File.Property.Group g in propGroups) File.Property.Group.All.RemoveAll(x => x.Id == g.Id); }

        // ---- search ----
        /// <summary>Versions in the folders (recursively when asked) whose properties match all conditions (operator: contains).</summary>
        public ArrayList FindFileVersions(long[] folderIds, bool recurseFolders, File.SearchCondition[] searchConditions, bool latestOnly, bool lastIterationOnly, File.Attributes fileAttribs, bool removedCloakedFiles) =>
            Wrap.List(Search(folderIds, recurseFolders, searchConditions, latestOnly, fileAttribs).Select(Wrap.Version));
        public ArrayList FindFilePathsBySearchConditions(long[] folderIds, bool recurseFolders, File.SearchCondition[] searchConditions, bool latestOnly, File.Attributes fileAttribs) =>
            Wrap.List(Search(folderIds, recurseFolders, searchConditions, latestOnly, fileAttribs).Select(v => new FileVersion.Path(Wrap.Version(v), Store.FilePath(v.MasterId))));
        internal static IEnumerable<VersionRec> Search(long[] folderIds, bool recurse, File.SearchCondition[] conds, bool latestOnly, File.Attributes attribs)
        {
            var ids = new HashSet<long>();
            foreach (var id in folderIds ?? new[] { Store.Root.Id }) { ids.Add(id); if (recurse) foreach (var d in Store.DescendantFolders(id)) ids.Add(d.Id); }
            foreach (var f in Store.Files.Values.Where(f => !f.Deleted && ids.Contains(f.FolderId)).ToList())
                foreach (var v in latestOnly ? new List<VersionRec> { f.Latest } : f.Versions)
                    if (Wrap.Passes(v, attribs) && (conds == null || conds.All(c => Matches(v, c)))) yield return v;
        }
        static bool Matches(VersionRec v, File.SearchCondition c)
        {
            string text = c.SearchText ?? "";
            if (text.Length == 0) return true;
            IEnumerable<object> values = c.PropertyDefinitionID != 0 ? new[] { Store.GetProperty(v.Id, c.PropertyDefinitionID) } : Store.PropDefs.Keys.Select(p => Store.GetProperty(v.Id, p));
            if (c.PropSearchType == File.SearchCondition.PropertySearchType.FullTextSearch)
                values = values.Concat(new object[] { System.Text.Encoding.UTF8.GetString(v.Content) });
            return values.Any(x => x != null && x.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // ---- naming schemes ----
        public ArrayList GetAllFileNamingSchemes() => new ArrayList(FileNamingScheme.All);
        public FileNamingScheme AddFileNamingScheme(FileNamingScheme scheme)
        {
            var s = (FileNamingScheme)scheme.Clone(); s.Id = Store.NewId(); s.Next = s.StartNumber;
            if (FileNamingScheme.All.Count == 0) s.IsDefault = true;
            FileNamingScheme.All.Add(s); return s;
        }
        public FileNamingScheme UpdateFileNamingScheme(FileNamingScheme scheme)
        {
            int i = FileNamingScheme.All.FindIndex(x => x.Id == scheme.Id);
            if (i < 0) throw ServerStore.Error(ErrorCodes.EntityNotFound, "Naming scheme not found.");
            var s = (FileNamingScheme)scheme.Clone(); FileNamingScheme.All[i] = s; return s;
        }
        public void DeleteFileNamingScheme(long schemeId) => FileNamingScheme.All.RemoveAll(x => x.Id == schemeId);
        public void SetDefaultFileNamingScheme(long schemeId) { foreach (var s in FileNamingScheme.All) s.IsDefault = s.Id == schemeId; }
        /// <summary>Reserves the next size numbers of a scheme (prefix + zero-padded number + suffix).</summary>
        public ArrayList ReserveFileNamingDescriptions(long schemeId, int size)
        {
            var s = FileNamingScheme.All.FirstOrDefault(x => x.Id == schemeId) ?? throw ServerStore.Error(ErrorCodes.EntityNotFound, "Naming scheme not found.");
            var list = new ArrayList();
            for (int i = 0; i < size; i++)
            {
                long n = s.Next++;
                list.Add(new FileNamingDescription { SchemeId = schemeId, Number = n, Value = s.Prefix + n.ToString().PadLeft(s.FieldLength, '0') + s.Suffix });
            }
            return list;
        }
        /// <summary>Gives back reserved numbers when they were the last ones handed out.</summary>
        public void RollbackFileNamingDescriptions(ArrayList schemeDescrs)
        {
            foreach (var d in schemeDescrs.OfType<FileNamingDescription>().OrderByDescending(d => d.Number))
            {
                var s = FileNamingScheme.All.FirstOrDefault(x => x.Id == d.SchemeId);
                if (s != null && s.Next == d.Number + 1) s.Next = d.Number;
            }
        }
    }

    /// <summary>File version services (the FileVersionServices of a Service).</summary>
    public class FileVersions
    {
        public static FileVersions Instance { get; } = new FileVersions();
        static ServerStore Store => ServerStore.Instance;
        public void DownloadFileVersion(FileVersion fileVer, string downloadToPath, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider) => Store.DownloadTo(fileVer.Id, downloadToPath);
        public void DownloadFileVersion(FileVersion fileVer, string downloadToPath, string fileName, global::Connectivity.Common.Vault.Interfaces.IMultiSiteSyncProvider syncProvider) => Store.Download(fileVer.Id, downloadToPath, fileName);
        public ArrayList GetFileVersionsByIDs(long[] fileVersionIds) => Wrap.List(fileVersionIds.Select(Wrap.Version));
        public BOMData GetBOMDataById(long fileVersionId) => BOMData.Of(fileVersionId);
        public ArrayList GetBOMDataByIds(long[] fileVersionIds) => Wrap.List(fileVersionIds.Select(BOMData.Of));
        /// <summary>For each version, the paths of the version itself (first) and of its related versions (children and/or parents, recursively when asked).</summary>
        public ArrayList[] GetPathAssociations(FileVersion[] fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes fileAttribs) =>
            GetDependencyAssociations(fileVersions, relations, recurse, getLatest, fileAttribs).Select((l, i) =>
            {
                // Each dependency is met from an end already reached; its other end is the related version.
                var reached = new List<FileVersion> { fileVersions[i] };
                foreach (FileVersion.Dependency d in l) reached.Add(reached.Any(v => v.Id == d.Parent.Id) ? d.Child : d.Parent);
                return Wrap.List(reached.GroupBy(v => v.Id).Select(g => new FileVersion.Path(g.First(), Store.FilePath(g.First().MasterId))));
            }).ToArray();
        public ArrayList[] GetDependencyAssociations(FileVersion[] fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes fileAttribs)
        {
            return fileVersions.Select(fv =>
            {
                var result = new ArrayList(); var seen = new HashSet<long>();
                void Walk(long id)
                {
                    if (!seen.Add(id)) return;
                    if ((relations & FileVersion.DependencyRelationEnum.Children) != 0)
                        foreach (var d in Store.ChildrenOf(id))
                        {
                            long child = getLatest ? Store.FileOfVersion(d.ChildVersionId).Latest.Id : d.ChildVersionId;
                            if (!Wrap.Passes(Store.GetVersion(child), fileAttribs)) continue;
                            result.Add(new FileVersion.Dependency(Wrap.Version(id), Wrap.Version(child), d.IsAttachment, d.IsAttachment ? "Attachment" : "Dependency", d.Source, false, d.Source));
                            if (recurse) Walk(child);
                        }
                    if ((relations & FileVersion.DependencyRelationEnum.Parents) != 0)
                        foreach (var d in Store.ParentsOf(id))
                        {
                            if (!Wrap.Passes(Store.GetVersion(d.ParentVersionId), fileAttribs)) continue;
                            result.Add(new FileVersion.Dependency(d));
                            if (recurse) Walk(d.ParentVersionId);
                        }
                }
                Walk(fv.Id);
                return result;
            }).ToArray();
        }
        /// <summary>Children that cannot be detached: checked out, or attached automatically.</summary>
        public ArrayList GetChildDependencyRestrictions(FileVersion current, FileVersion.Dependency[] dependencies)
        {
            var list = new ArrayList();
            foreach (var d in dependencies ?? new FileVersion.Dependency[0])
            {
                if (d?.Child == null) continue;
                var f = Store.FileOfVersion(d.Child.Id);
                if (f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id) list.Add(new FileVersion.DependencyRestriction(FileVersion.DependencyRestriction.Reason.IsCheckedOut, f.Name, d.Child.VersionNumber));
                if (!d.IsManulAdd && d.LinkType == "Attachment") list.Add(new FileVersion.DependencyRestriction(FileVersion.DependencyRestriction.Reason.AutomaticAttachment, f.Name, d.Child.VersionNumber));
            }
            return list;
        }
        /// <summary>Latest versions whose names stand in more than one folder.</summary>
        public ArrayList GetLatestDuplicateVersionPaths() =>
            Wrap.List(Store.Files.Values.Where(f => !f.Deleted).GroupBy(f => f.Name, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1)
                .SelectMany(g => g).Select(f => new FileVersion.Path(Wrap.Version(f.Latest), Store.FilePath(f.MasterId))));
        public ArrayList GetLatestVersionPathsByNames(string[] fileNames) =>
            Wrap.List(Store.Files.Values.Where(f => !f.Deleted && fileNames.Contains(f.Name, StringComparer.OrdinalIgnoreCase))
                .Select(f => new FileVersion.Path(Wrap.Version(f.Latest), Store.FilePath(f.MasterId))));
    }

    /// <summary>Label services (the LabelServices of a Service).</summary>
    public class Labels
    {
        public static Labels Instance { get; } = new Labels();
        static ServerStore Store => ServerStore.Instance;
        /// <summary>The labeled versions as FilePath objects.</summary>
        public ArrayList GetFiles(long labelId) => Wrap.List(Store.GetLabel(labelId).VersionIds.Where(Store.Versions.ContainsKey).Select(id => FilePath.OfVersion(Store.GetVersion(id))));
        public void DeleteLabel(long labelId) => Store.DeleteLabel(labelId);
        public ArrayList GetAllLabels() => Wrap.List(Store.Labels.Values.Select(l => new Label(l)));
        /// <summary>Labels the latest versions of all files below the folder.</summary>
        public Label AddLabel(Folder folder, string labelName, string labelComment)
        {
            var ids = new HashSet<long>(Store.DescendantFolders(folder.Id).Select(f => f.Id)) { folder.Id };
            return new Label(Store.AddLabel(labelName, labelComment, Store.Files.Values.Where(f => !f.Deleted && ids.Contains(f.FolderId)).Select(f => f.Latest.Id)));
        }
        public Label GetLabelByName(string labelName)
        {
            var l = Store.Labels.Values.FirstOrDefault(x => string.Equals(x.Name, labelName, StringComparison.OrdinalIgnoreCase));
            return l == null ? null : new Label(l);
        }
        public Label UpdateLabel(Label label, string newName, string newComment) => new Label(Store.UpdateLabel(label.Id, newName, newComment));
    }

    /// <summary>Vault-wide settings (the KnowledgeVaultServices of a Service).</summary>
    public class KnowledgeVaults
    {
        public static KnowledgeVaults Instance { get; } = new KnowledgeVaults();
        static ServerStore Store => ServerStore.Instance;
        static bool B(string key, bool dflt = false) => bool.TryParse(Store.GetSetting(key), out var b) ? b : dflt;
        public bool GetUniqueFileNameRequired() => B("EnforceUniqueFileNames");
        public void SetUniqueFileNameRequired(bool required) => Store.SetSetting("EnforceUniqueFileNames", required.ToString().ToLowerInvariant());
        public bool GetTrackFileStatus() => B("TrackFileStatus");
        public void SetTrackFileStatus(bool trackFileStatus) => Store.SetSetting("TrackFileStatus", trackFileStatus.ToString().ToLowerInvariant());
        public string GetFilterConfigXML() => Store.GetSetting("FilterConfigXML", "");
        public bool GetEnableDWFAttachment() => B("EnableDWFAttachment");
        public void SetEnableDWFAttachment(bool enabled) => Store.SetSetting("EnableDWFAttachment", enabled.ToString().ToLowerInvariant());
        public string GetDWFPublishFolderLocation() => Store.GetSetting("DWFPublishFolderLocation", "");
        public void SetDWFPublishFolderLocation(string location) => Store.SetSetting("DWFPublishFolderLocation", location);
        public bool GetDWFPublishFolderStructure() => B("DWFPublishFolderStructure");
        public void SetDWFPublishFolderStructure(bool preserve) => Store.SetSetting("DWFPublishFolderStructure", preserve.ToString().ToLowerInvariant());
        public bool GetEnforceWorkingFolder() => B("EnforceWorkingFolder");
        public void SetEnforceWorkingFolder(bool enforce) => Store.SetSetting("EnforceWorkingFolder", enforce.ToString().ToLowerInvariant());
        public string GetRequiredWorkingFolderLocation() => Store.GetSetting("WorkingFolder", "");
        public void SetRequiredWorkingFolderLocation(string location) => Store.SetSetting("WorkingFolder", location);
    }

    /// <summary>Vault-wide settings reached with a connection (KnowledgeVaultServices.Instance).</summary>
    public class KnowledgeVaultServices
    {
        public static KnowledgeVaultServices Instance { get; } = new KnowledgeVaultServices();
        static ServerStore Store => ServerStore.Instance;
        static bool B(string key) => bool.TryParse(Store.GetSetting(key), out var b) && b;
        static void S(string key, bool v) => Store.SetSetting(key, v.ToString().ToLowerInvariant());
        /// <summary>
        /// As in FolderServices, the connection argument is ignored here and every setting is read
        /// from or written to the one in-memory store, unlike the real services, which use the
        /// vault of the given connection.
        /// </summary>
        public bool GetUniqueFileNameRequired(VConn connection) => B("EnforceUniqueFileNames");
        public void SetUniqueFileNameRequired(VConn connection, bool required) => S("EnforceUniqueFileNames", required);
        public bool GetUniqueFileNameExcludedExtsAllowed(VConn connection) => B("UniqueFileNameExcludedExtsAllowed");
        public void SetUniqueFileNameExcludedExtsAllowed(VConn connection, bool allowed) => S("UniqueFileNameExcludedExtsAllowed", allowed);
        public bool GetUniqueFileNameExcludedFoldersAllowed(VConn connection) => B("UniqueFileNameExcludedFoldersAllowed");
        public void SetUniqueFileNameExcludedFoldersAllowed(VConn connection, bool allowed) => S("UniqueFileNameExcludedFoldersAllowed", allowed);
        public string[] GetUniqueFileNameExcludedExts(VConn connection) => (Store.GetSetting("UniqueFileNameExcludedExts", "")).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        public void SetUniqueFileNameExcludedExts(VConn connection, string[] exts) => Store.SetSetting("UniqueFileNameExcludedExts", string.Join(";", exts ?? new string[0]));
        public long[] GetUniqueFileNameExcludedFolders(VConn connection) =>
            Store.GetSetting("UniqueFileNameExcludedFolders", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
        public void SetUniqueFileNameExcludedFolders(VConn connection, long[] folderIds) => Store.SetSetting("UniqueFileNameExcludedFolders", string.Join(";", folderIds ?? new long[0]));
    }

    /// <summary>Document services reached with a connection (DocServices.Instance).</summary>
    public class DocServices
    {
        public static DocServices Instance { get; } = new DocServices();
        static ServerStore Store => ServerStore.Instance;
        /// <summary>
        /// The connection argument is ignored throughout this class and each call goes to the
        /// in-memory store, unlike the real services, which act on the server of the given
        /// connection.
        /// </summary>
        public File GetFileByMasterId(VConn connection, long masterId) => Files.Instance.GetFileByMasterId(masterId);
        public File GetFileByVersionId(VConn connection, long versionId) => Files.Instance.GetFileByVersionId(versionId);
        public FileVersion GetLatestFileVersion(VConn connection, File file) => Files.Instance.GetLatestFileVersion(file);
        public File FindFilebyPath(VConn connection, string path) => Files.Instance.FindFilebyPath(path);
        public List<FileVersion> GetFileVersionsByIDs(VConn connection, long[] ids) => ids.Select(Wrap.Version).ToList();
        public List<List<Folder>> GetParentFoldersByMasterIds(VConn connection, long[] masterIds) =>
            masterIds.Select(id => new List<Folder> { Wrap.Folder(Store.GetFile(id).FolderId) }).ToList();
        public List<List<FileVersion.Path>> GetPathAssociations(VConn connection, FileVersion[] fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes attributes, bool removeCloaked) =>
            FileVersions.Instance.GetPathAssociations(fileVersions, relations, recurse, getLatest, attributes).Select(l => l.Cast<FileVersion.Path>().ToList()).ToList();
        public List<List<FileVersion.Dependency>> GetDependencyAssociations(VConn connection, FileVersion[] fileVersions, FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes attributes, bool removeCloaked) =>
            FileVersions.Instance.GetDependencyAssociations(fileVersions, relations, recurse, getLatest, attributes).Select(l => l.Cast<FileVersion.Dependency>().ToList()).ToList();
        public List<File.RenameRestriction> GetFileRenameRestrictionsByMasterId(VConn connection, long masterId, string newName)
        {
            var f = Store.GetFile(masterId);
            var list = new List<File.RenameRestriction>();
            if (f.CheckedOut && f.CheckedOutUserId != Store.CurrentUser.Id) list.Add(new File.RenameRestriction(File.FileRenameRestrictionCode.CheckedOut, f.Name));
            if (Store.FilesInFolder(f.FolderId).Any(o => o.MasterId != masterId && string.Equals(o.Name, newName, StringComparison.OrdinalIgnoreCase)))
                list.Add(new File.RenameRestriction(File.FileRenameRestrictionCode.NameExists, newName));
            return list;
        }
    }

    /// <summary>Purge services of a Service: restrictions first, then the purge itself.</summary>
    public class PurgeServer<T> where T : Purge.Restriction, new()
    {
        static ServerStore Store => ServerStore.Instance;
        /// <summary>Versions that would go, and why some of them must stay (labels, parents); a file with nothing to purge reports only its latest version's safeguard, which tells the client so.</summary>
        public T[] GetFilePurgeRestrictionsByMasterIds(long[] fileMasterIds, int keepCount, int minAge, string exclude) => fileMasterIds.SelectMany(id =>
        {
            var versions = Candidates(id, keepCount, minAge, exclude).ToList();
            return versions.Count > 0 ? versions.SelectMany(RestrictionsOf) : RestrictionsOf(Store.GetFile(id).Latest).Take(1);
        }).ToArray();
        public T[] GetFilePurgeRestrictionsByIterationIds(long[] fileVersionIds) => fileVersionIds.Select(Store.GetVersion).SelectMany(RestrictionsOf).ToArray();
        public ICollection<Purge.Status> PurgeFilesByMasterIds(long[] fileMasterIds, int keepCount, int minAge, string comment) => PurgeByMaster(fileMasterIds, keepCount, minAge, comment, false);
        public ICollection<Purge.Status> PurgeFilesByMasterIdsUnconditional(long[] fileMasterIds, int keepCount, int minAge, string comment) => PurgeByMaster(fileMasterIds, keepCount, minAge, comment, true);
        public ICollection<Purge.Status> PurgeFilesByIterationIds(long[] fileVersionIds) => PurgeVersions(fileVersionIds.Select(Store.GetVersion).ToList(), false);
        public ICollection<Purge.Status> PurgeFilesByIterationIdsUnconditional(long[] fileVersionIds) => PurgeVersions(fileVersionIds.Select(Store.GetVersion).ToList(), true);

        static IEnumerable<VersionRec> Candidates(long masterId, int keepCount, int minAge, string exclude)
        {
            var f = Store.GetFile(masterId);
            return f.Versions.Take(Math.Max(0, f.Versions.Count - Math.Max(1, keepCount)))
                .Where(v => minAge <= 0 || v.CheckInDate < DateTime.Now.AddDays(-minAge))
                .Where(v => string.IsNullOrEmpty(exclude) || (v.Comment ?? "").IndexOf(exclude, StringComparison.OrdinalIgnoreCase) < 0).ToList();
        }
        static IEnumerable<T> RestrictionsOf(VersionRec v)
        {
            var f = Store.GetFile(v.MasterId);
            T R(Purge.Restriction.PurgeRestrictionCode code, string param, string param2, bool canOverride)
            {
                var r = new T(); r.Set(code, v, param, param2, canOverride); return r;
            }
            if (f.Latest.Id == v.Id) yield return R(Purge.Restriction.PurgeRestrictionCode.LatestFileVersion, v.Id.ToString(), null, false);
            foreach (var d in Store.ParentsOf(v.Id)) yield return R(Purge.Restriction.PurgeRestrictionCode.DirtyParentExists, d.ParentVersionId.ToString(), Store.GetVersion(d.ParentVersionId).Name, false);
            foreach (var l in Store.Labels.Values.Where(l => l.VersionIds.Contains(v.Id))) yield return R(Purge.Restriction.PurgeRestrictionCode.FileVersionHasLabels, l.Name, l.Id.ToString(), false);
            foreach (var l in Store.LinksTo(v.MasterId)) yield return R(Purge.Restriction.PurgeRestrictionCode.LinkExists, v.Id.ToString(), l.ParentId.ToString(), true);
        }
        static ICollection<Purge.Status> PurgeByMaster(long[] ids, int keepCount, int minAge, string comment, bool unconditional) =>
            PurgeVersions(ids.SelectMany(id => Candidates(id, keepCount, minAge, comment)).ToList(), unconditional);
        static ICollection<Purge.Status> PurgeVersions(List<VersionRec> versions, bool unconditional)
        {
            var result = new List<Purge.Status>();
            foreach (var v in versions)
            {
                var f = Store.GetFile(v.MasterId);
                bool blocked = RestrictionsOf(v).Any(r => !unconditional || r.Code == Purge.Restriction.PurgeRestrictionCode.LatestFileVersion);
                var file = Wrap.FileOfVersion(v);
                if (!blocked)
                {
                    f.Versions.Remove(v); Store.Versions.Remove(v.Id);
                    Store.Dependencies.RemoveAll(d => d.ParentVersionId == v.Id || d.ChildVersionId == v.Id);
                    foreach (var l in Store.Labels.Values) l.VersionIds.Remove(v.Id);
                    Store.RaiseChanged("File", v.MasterId);
                }
                result.Add(new Purge.Status(file, !blocked));
            }
            return result;
        }
    }
}

namespace Connectivity.Services.Document
{
    /// <summary>An access control list: the entries of one entity.</summary>
    public class Acl
    {
        public Acl() { }
        public Acl(long entityId, List<AceRec> entries) { EntityId = entityId; Entries = entries; }
        public long EntityId { get; set; }
        public List<AceRec> Entries { get; set; } = new List<AceRec>();
    }

    /// <summary>Access control services (the AclServices of a Service).</summary>
    public class Acls
    {
        public static Acls Instance { get; } = new Acls();
        static ServerStore Store => ServerStore.Instance;
        public void UpdateACL(long entityId, Acl acl) => Store.SetAcl(entityId, acl?.Entries);
        public Acl[] GetACLsByEntityIds(long[] entityIds) => entityIds.Select(id => new Acl(id, Store.GetAcl(id))).ToArray();
        /// <summary>An ACL that leaves nobody with rights is refused.</summary>
        public Connectivity.Proxies.Security.SecurityServiceProxy.SecRestric[] GetACLUpdateRestrictions(long entityId, Acl acl) =>
            acl != null && acl.Entries.Count > 0 && !acl.Entries.Any(e => e.Read == true)
                ? new[] { new Connectivity.Proxies.Security.SecurityServiceProxy.SecRestric(entityId, ErrorCodes.NoPermission, "Nobody would have access.") }
                : new Connectivity.Proxies.Security.SecurityServiceProxy.SecRestric[0];
    }
}
