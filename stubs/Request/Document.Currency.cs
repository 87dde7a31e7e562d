// Stand-in for the client request layer: vault paths, resolution settings, records of file operations (Connectivity.Request.Document.Currency).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Document.Currency
{
    /// <summary>A server path: a folder ("$/A/B/", always ending with '/') or a file ("$/A/B/x.dwg").</summary>
    public class VirtualFolder : IEquatable<VirtualFolder>
    {
        public const char Delimiter = '/';
        public const string Root = "$/";
        readonly string m_path;

        VirtualFolder(string path) { m_path = Normalize(path); }

        static string Normalize(string path)
        {
            path = (path ?? string.Empty).Replace('\\', '/');
            if (path == "$") return Root;
            return path;
        }

        /// <summary>A folder path; a missing end delimiter is added.</summary>
        public static VirtualFolder FromVirtualFolderPath(string folderPath)
        {
            folderPath = Normalize(folderPath);
            if (folderPath.Length > 0 && !folderPath.EndsWith("/")) folderPath += "/";
            return new VirtualFolder(folderPath);
        }

        /// <summary>A file path; the file name is kept.</summary>
        public static VirtualFolder FromVirtualFilePath(string filePath) => new VirtualFolder(filePath);

        /// <summary>The server folder matching a local folder below a local root (the root stands for "$/").</summary>
        public static VirtualFolder FromLocalFolderPath(string localFolder, string localRoot)
        {
            string full = Path.GetFullPath(localFolder ?? string.Empty).TrimEnd('\\', '/');
            string root = Path.GetFullPath(localRoot ?? string.Empty).TrimEnd('\\', '/');
            string rel = full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
            rel = rel.Replace('\\', '/').Trim('/');
            return FromVirtualFolderPath(Root + rel);
        }

        public static implicit operator string(VirtualFolder v) => v?.m_path;
        public static implicit operator VirtualFolder(string s) => s == null ? null : new VirtualFolder(s);

        bool IsFolderPath => m_path.EndsWith("/");

        /// <summary>The folder part, ending with '/'.</summary>
        public string FolderPath => IsFolderPath ? m_path : m_path.Substring(0, m_path.LastIndexOf('/') + 1);
        public string FolderPathWithoutEndDelimeter()
        {
            string f = FolderPath;
            return f.Length > 1 && f.EndsWith("/") ? f.Substring(0, f.Length - 1) : f;
        }

        /// <summary>The first-level folder under the root ("$/A" for "$/A/B/x"), or "$" for the root itself.</summary>
        public string RootFolderPath
        {
            get
            {
                var segs = GetPathSegments();
                return segs.Count == 0 ? "$" : "$/" + segs[0];
            }
        }

        /// <summary>The folder names below "$" (a file name is not included).</summary>
        public List<string> GetPathSegments() => FolderPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToList();

        /// <summary>The name of the (last) folder.</summary>
        public string GetFolderName()
        {
            var segs = GetPathSegments();
            return segs.Count == 0 ? "$" : segs[segs.Count - 1];
        }

        /// <summary>The parent folder of this folder (for a file path: its folder).</summary>
        public VirtualFolder GetFolderPath()
        {
            if (!IsFolderPath) return FromVirtualFolderPath(FolderPath);
            var segs = GetPathSegments();
            if (segs.Count == 0) return FromVirtualFolderPath(Root);
            return FromVirtualFolderPath(Root + string.Join("/", segs.Take(segs.Count - 1)));
        }

        /// <summary>Every folder from the first level down to this one ("$/A/", "$/A/B/").</summary>
        public List<VirtualFolder> GetSubFolderPaths()
        {
            var segs = GetPathSegments();
            var list = new List<VirtualFolder>();
            for (int i = 1; i <= segs.Count; i++) list.Add(FromVirtualFolderPath(Root + string.Join("/", segs.Take(i))));
            return list;
        }

        public string AddFileNameToPath(string fileName) => FolderPath + fileName;
        public VirtualFolder AddFolderToPath(string folderName) => FromVirtualFolderPath(FolderPath + folderName);

        /// <summary>This folder with its last name replaced.</summary>
        public VirtualFolder ReplaceFolderName(string newName) => GetFolderPath().AddFolderToPath(newName);

        /// <summary>The same path under another root: the oldRoot prefix is replaced by newRoot.</summary>
        public VirtualFolder ChangePath(VirtualFolder oldRoot, VirtualFolder newRoot) => ChangePath((string)oldRoot, (string)newRoot);
        public VirtualFolder ChangePath(string oldRoot, string newRoot)
        {
            string o = FromVirtualFolderPath(oldRoot).FolderPath, n = FromVirtualFolderPath(newRoot).FolderPath;
            string p = IsFolderPath ? m_path : m_path;
            if (!p.StartsWith(o, StringComparison.OrdinalIgnoreCase)) return this;
            return new VirtualFolder(n + p.Substring(o.Length));
        }

        public bool IsEqualOrSubFolderOf(VirtualFolder other, bool ignoreCase)
        {
            if (other == null) return false;
            return FolderPath.StartsWith(other.FolderPath, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public bool IsParentFolderOf(VirtualFolder other) =>
            other != null && !string.Equals(FolderPath, other.FolderPath, StringComparison.OrdinalIgnoreCase) && other.IsEqualOrSubFolderOf(this, true);

        /// <summary>The local path of this server path below localRoot ("$/A/x" -> localRoot\A\x).</summary>
        public string FormLocalPath(string localRoot) => FormLocalPath(Root, localRoot);

        /// <summary>As FormLocalPath(localRoot), with commonRoot (a server folder) standing for localRoot.</summary>
        public string FormLocalPath(string commonRoot, string localRoot)
        {
            string root = FromVirtualFolderPath(string.IsNullOrEmpty(commonRoot) ? Root : commonRoot).FolderPath;
            string rel = m_path.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? m_path.Substring(root.Length)
                : m_path.StartsWith(Root) ? m_path.Substring(Root.Length) : m_path;
            rel = rel.Replace('/', Path.DirectorySeparatorChar);
            return string.IsNullOrEmpty(localRoot) ? rel : Path.Combine(localRoot, rel);
        }

        // The path read as text.
        public int Length => m_path.Length;
        public string Substring(int start, int length) => m_path.Substring(start, length);
        public string Substring(int start) => m_path.Substring(start);
        public int LastIndexOf(char c) => m_path.LastIndexOf(c);
        public string Replace(string oldValue, string newValue) => m_path.Replace(oldValue, newValue);

        public bool Equals(VirtualFolder other) => other != null && string.Equals(m_path, other.m_path, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => Equals(obj as VirtualFolder);
        public override int GetHashCode() => m_path.ToLowerInvariant().GetHashCode();
        public override string ToString() => m_path;
    }

    /// <summary>How references are resolved when files are downloaded or updated.</summary>
    public class FileResolutionSettings
    {
        public bool IgnoreResolve { get; set; }
        public bool CreateResolveCache { get; set; } = true;
        public string InventorProjectFilePath { get; set; }
        /// <summary>Local paths chosen for file versions.</summary>
        public Dictionary<EntityInstance, string> PathMap { get; } = new Dictionary<EntityInstance, string>();
        /// <summary>Dependencies already read, by parent version id.</summary>
        public Dictionary<long, List<FileVersion.Dependency>> DependencyMap { get; } = new Dictionary<long, List<FileVersion.Dependency>>();
    }

    /// <summary>A file taking part in a view update: the version and the visualization version it had.</summary>
    public class FileOperationRecord
    {
        public FileOperationRecord(FileVersion fileVersion) { FileVersion = fileVersion; }
        public FileVersion FileVersion { get; }
        public FileVersion PreviousDwf { get; set; }
        public string LocalPath { get; set; }
    }

    /// <summary>Icons of the compliance states.</summary>
    public static class ComplianceImages
    {
        static Image Dot(Color c)
        {
            var b = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(b)) using (var br = new SolidBrush(c)) g.FillEllipse(br, 2, 2, 12, 12);
            return b;
        }
        public static readonly Image Compliant = Dot(Color.ForestGreen);
        public static readonly Image NonCompliantFormat = Dot(Color.Orange);
        public static readonly Image NonCompliantWriteBack = Dot(Color.DarkOrange);
        public static readonly Image NonCompliantWriteBackAndFormat = Dot(Color.OrangeRed);
        public static readonly Image Pending = Dot(Color.Gold);
        public static readonly Image Error = Dot(Color.Red);
        public static readonly Image NotCalculated = Dot(Color.Gray);
    }

    /// <summary>Values of the compliance property.</summary>
    public static class PropertyValues
    {
        public static class ComplianceStrings
        {
            public const string Compliant = "Compliant";
            public const string NonCompliantFormat = "NonCompliantFormat";
            public const string NonCompliantWriteBack = "NonCompliantWriteBack";
            public const string NonCompliantWriteBackAndFormat = "NonCompliantWriteBackAndFormat";
            public const string CompliancePending = "Pending";
            public const string ComplianceError = "Error";
            public const string NotCalculated = "NotCalculated";
        }
    }

    /// <summary>Writes a line to the client's file resolution log (%TEMP%\FileResolution.log).</summary>
    public class LogFileResolutionMessage : CommandBase
    {
        readonly string m_message;
        public LogFileResolutionMessage(string message) { m_message = message; }
        public static string LogPath => Path.Combine(Path.GetTempPath(), "FileResolution.log");
        protected override void Run() => System.IO.File.AppendAllText(LogPath, DateTime.Now.ToString("s") + " " + m_message + Environment.NewLine);
    }

    /// <summary>Creates the visualization file of a record's version through the update-view handler of the context.</summary>
    public class CreateDwfFile : RequestBase<global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult>
    {
        readonly UpdateViewContext m_context; readonly FileOperationRecord m_record; readonly string m_folder, m_options;
        public CreateDwfFile(Connection connection, UpdateViewContext context, FileOperationRecord record, string workingFolder, string publishOptionsXml)
        { m_context = context; m_record = record; m_folder = workingFolder; m_options = publishOptionsXml; }
        protected override global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult Run() => m_context.Handler.CreateDwfFile(m_context, m_record, m_folder, m_options);
    }
}
