// Stand-in for the server's web-service API: data objects and services that read and write the in-memory ServerStore.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server;

namespace Autodesk.Connectivity.WebServices
{
    public enum FileClassification
    {
        None, ConfigurationFactory, ConfigurationMember, ContentFile, ContentMasterFile, Design, DesignDocument, DesignElement,
        DesignRepresentation, DesignSubstitute, DesignVisualization, DesignVisualizationAttachment, Drawing, Library,
        LibraryDesignVisualizationAttachment, LibraryFile, Manufacturer, Presentation, Reference, VaultFile
    }

    public enum CheckoutFileOptions { None = 0, Master = 1 }

    /// <summary>A refusal of the server, with the error code callers check.</summary>
    [Serializable]
    public class VaultServiceErrorException : Exception
    {
        public VaultServiceErrorException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public VaultServiceErrorException(int errorCode) : this(errorCode, new VaultServiceErrorExceptionParser().GetMessage(errorCode)) { }
        public int ErrorCode { get; }
        public string[] Restrictions { get; set; } = new string[0];
    }

    [Serializable]
    public class VaultServiceCommunicationException : Exception
    {
        public VaultServiceCommunicationException(string message) : base(message) { }
        public VaultServiceCommunicationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Turns error codes into messages.</summary>
    public class VaultServiceErrorExceptionParser
    {
        public string GetMessage(int errorCode)
        {
            switch (errorCode)
            {
                case ErrorCodes.NoPermission: return "You do not have permission for this operation.";
                case ErrorCodes.EntityNotFound: return "The object no longer exists on the server.";
                case ErrorCodes.DuplicateFileName: return "A file with this name already exists.";
                case ErrorCodes.DuplicateFolderName: return "A folder with this name already exists.";
                case ErrorCodes.FileCheckedOutByOther: return "The file is checked out by another user.";
                case ErrorCodes.FolderNotEmpty: return "The folder is not empty.";
                case ErrorCodes.FolderPathNotFound: return "The folder path was not found.";
                case ErrorCodes.DeleteRestrictedByParent: return "The delete is restricted by the parent folder.";
                case 241: return "File names must be unique in the vault.";
                default: return "Server error " + errorCode + ".";
            }
        }
        public string GetMessage(Exception ex) => ex is VaultServiceErrorException v ? GetMessage(v.ErrorCode) : ex?.Message;
    }

    /// <summary>A download ticket: the id of the version whose bytes it gives.</summary>
    public class ByteArray
    {
        public byte[] Bytes { get; set; }
        public long VersionId { get; set; }
    }

    /// <summary>Folder as the web service returns it; reads its store record live.</summary>
    public class Folder : global::Connectivity.Services.Document.ServerState
    {
        public Folder() : this(new FolderRec()) { }
        public Folder(FolderRec rec) { Rec = rec; }
        public FolderRec Rec { get; }
        public long Id { get => Rec.Id; set => Rec.Id = value; }
        public long ParId { get => Rec.ParentId; set => Rec.ParentId = value; }
        public string Name { get => Rec.Name; set => Rec.Name = value; }
        string m_fullName;
        /// <summary>The folder's path ("$/A/B"); settable for folders that are not on the server (placeholders).</summary>
        public string FullName { get => m_fullName ?? (ServerStore.Instance.Folders.ContainsKey(Rec.Id) ? ServerStore.Instance.FolderPath(Rec.Id) : Rec.Name); set => m_fullName = value; }
        public string FullUncName { get => Rec.UncPath ?? ""; set => Rec.UncPath = value; }
        public global::Connectivity.Explorer.Foundation.ArchiveStatus ArchiveStatus => (global::Connectivity.Explorer.Foundation.ArchiveStatus)Rec.ArchiveStatus;
        public bool IsLib { get => Rec.IsLibrary; set => Rec.IsLibrary = value; }
        public bool Cloaked => Rec.Cloaked;
        public DateTime CreateDate => Rec.CreateDate;
        public string CreateUserName => Rec.CreateUser;
        public DateTime DeleteDate => Rec.DeleteDate;
        public string DeleteUserName => Rec.DeleteUser;
        public int NumClds => ServerStore.Instance.ChildFolders(Rec.Id).Count;
        public override bool Equals(object obj) => obj is Folder f && f.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Name;
    }

    /// <summary>A file version as the web service returns it; reads its store records live.</summary>
    public class File : global::Connectivity.Services.Document.ServerState
    {
        /// <summary>
        /// The properties read the VersionRec, and the master FileRec it points to in ServerStore,
        /// each time they are used, so a File taken earlier still shows later check-outs and
        /// deletes. The library's File is a data object filled from the server's reply and keeps
        /// the values it arrived with.
        /// </summary>
        public File(VersionRec rec) { Rec = rec; }
        public VersionRec Rec { get; }
        FileRec Master => ServerStore.Instance.Files.TryGetValue(Rec.MasterId, out var m) ? m : null;
        public long Id => Rec.Id;
        public long MasterId => Rec.MasterId;
        public string Name => Rec.Name;
        public int VerNum => Rec.VersionNumber;
        public string VerName => Rec.Name;
        public int MaxCkInVerNum => Master?.Latest.VersionNumber ?? Rec.VersionNumber;
        public FileClassification FileClass => Rec.FileClass;
        public long FileSize => Rec.Content.LongLength;
        public string Comm => Rec.Comment;
        public DateTime CreateDate => Rec.CreateDate;
        public DateTime CkInDate => Rec.CheckInDate;
        public DateTime ModDate => Rec.ModDate;
        public string CreateUserName => Rec.CreateUser;
        public bool CheckedOut => Master?.CheckedOut ?? false;
        public long CkOutUserId => Master?.CheckedOut == true ? Master.CheckedOutUserId : -1;
        public string CkOutMach => Master?.CheckedOutMachine;
        public string CkOutSpec => Master?.CheckedOutLocalPath;
        public bool Hidden => Rec.Hidden;
        public bool Cloaked => Master?.Cloaked ?? false;
        public bool Locked => Master?.Locked ?? false;
        public bool IsOnSite => true;
        public global::Connectivity.Explorer.Foundation.ArchiveStatus ArchiveStatus => (global::Connectivity.Explorer.Foundation.ArchiveStatus)(Master?.ArchiveStatus ?? 0);
        public long FolderId => Master?.FolderId ?? -1;
        public int Cksum => Rec.Checksum;
        public DateTime DeleteDate => Master?.DeleteDate ?? DateTime.MinValue;
        public string DeleteUserName => Master?.DeleteUser;
        public override bool Equals(object obj) => obj is File f && f.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => Name;
    }

    /// <summary>The files of one master, as a web service returns them per master id.</summary>
    public class FileArray
    {
        public FileArray(File[] files) { Files = files; }
        public File[] Files { get; }
    }

    public class User
    {
        public User() { }
        public User(UserRec rec) { Id = rec.Id; Name = rec.Name; FirstName = rec.FirstName; LastName = rec.LastName; Email = rec.Email; IsActive = rec.IsActive; }
        public long Id { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool IsActive { get; set; } = true;
    }

    /// <summary>Access control entry types.</summary>
    public enum ACET { Allow, Deny, Unset }

    /// <summary>Licence checks: this server has no subscription and no entitlement.</summary>
    public class LicenseManager
    {
        public static LicenseManager Instance { get; } = new LicenseManager();
        public bool IsSubscriber() => ServerStore.Instance.IsSubscriber;
        public bool IsEntitled(string feature) => ServerStore.Instance.IsEntitled(feature);
    }
}
