// Stand-in for the client SDK's local file system side: local file identities and metadata, reference-update results, path helpers and downloads to streams.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Stubs.Server;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.FileSystem
{
    /// <summary>What the client remembers of a local copy: the vault version's checksum and dates, and the local checksum it had then.</summary>
    public class VaultLocalFileMetaData
    {
        public VaultLocalFileMetaData(int vaultChecksum, DateTime vaultModDate, DateTime vaultCreateDate, int localChecksum)
        {
            VaultChecksum = vaultChecksum; VaultModDate = vaultModDate; VaultCreateDate = vaultCreateDate; LocalChecksum = localChecksum;
        }
        public int VaultChecksum { get; }
        public DateTime VaultModDate { get; }
        public DateTime VaultCreateDate { get; }
        public int LocalChecksum { get; }

        internal string Serialize() => string.Join("|", VaultChecksum, VaultModDate.ToBinary(), VaultCreateDate.ToBinary(), LocalChecksum);
        internal static VaultLocalFileMetaData Parse(string text)
        {
            var p = (text ?? string.Empty).Split('|');
            if (p.Length != 4) return null;
            try { return new VaultLocalFileMetaData(int.Parse(p[0]), DateTime.FromBinary(long.Parse(p[1])), DateTime.FromBinary(long.Parse(p[2])), int.Parse(p[3])); }
            catch (FormatException) { return null; }
        }
    }

    /// <summary>The identity of a local file: its checksum, corrected to the vault's when the file is unchanged since it was last synchronised.</summary>
    public class FileIdentity
    {
        /// <summary>A checksum and size of the file.</summary>
        public class Identity
        {
            public Identity(int checksum, long size, DateTime lastWrite) { Checksum = checksum; Size = size; LastWriteTime = lastWrite; }
            public int Checksum { get; }
            public long Size { get; }
            public DateTime LastWriteTime { get; }
        }

        Identity m_local;
        internal FileIdentity(FilePathAbsolute path) { Path = path; }
        public FilePathAbsolute Path { get; }

        /// <summary>The local checksum (CRC-32 of the bytes), read again when refresh is asked or the file changed.</summary>
        public Identity GetLocalIdentity(bool refresh)
        {
            var fi = new FileInfo(Path.FullPath);
            if (!fi.Exists) return m_local = new Identity(0, 0, DateTime.MinValue);
            if (refresh || m_local == null || m_local.LastWriteTime != fi.LastWriteTimeUtc || m_local.Size != fi.Length)
                m_local = new Identity(global::Connectivity.Common.Checksum.CalcCRC32(fi.FullName), fi.Length, fi.LastWriteTimeUtc);
            return m_local;
        }

        /// <summary>The identity to compare with the vault: the vault checksum from the metadata when the local bytes are unchanged, else the local one.</summary>
        public Identity GetCorrectIdentity(bool refresh)
        {
            var local = GetLocalIdentity(refresh);
            var meta = Internal.VaultLocalFileMetaDataUtils.ReadMetaData(Path);
            return meta != null && meta.LocalChecksum == local.Checksum ? new Identity(meta.VaultChecksum, local.Size, local.LastWriteTime) : local;
        }
    }

    /// <summary>Keeps one FileIdentity per local path.</summary>
    public class FileIdentityCacheService
    {
        public static FileIdentityCacheService Cache { get; } = new FileIdentityCacheService();
        readonly Dictionary<string, FileIdentity> m_cache = new Dictionary<string, FileIdentity>(StringComparer.OrdinalIgnoreCase);

        public FileIdentity GetFileIdentity(FilePathAbsolute path, bool refresh)
        {
            FileIdentity id;
            lock (m_cache)
                if (!m_cache.TryGetValue(path.FullPath, out id)) m_cache[path.FullPath] = id = new FileIdentity(path);
            if (refresh) id.GetLocalIdentity(true);
            return id;
        }
    }

    /// <summary>A reference of a file to another file.</summary>
    public class FileReference
    {
        public FileReference(FilePathAbsolute path) { Path = path; }
        public FilePathAbsolute Path { get; }
    }

    /// <summary>The outcome of updating one reference.</summary>
    public class FileReferenceUpdateStatus
    {
        public enum UpdateStatus { Success, NotChanged, Error }
        public FileReferenceUpdateStatus(FileReference reference, UpdateStatus status, string resultDescription) { Reference = reference; Status = status; ResultDescription = resultDescription; }
        public FileReference Reference { get; }
        public UpdateStatus Status { get; }
        public string ResultDescription { get; }
    }

    /// <summary>The reference updates done in one parent file.</summary>
    public class FileReferenceUpdateResultsContainer
    {
        public FileReferenceUpdateResultsContainer(string parentFilePath, IEnumerable<FileReferenceUpdateStatus> results)
        {
            ParentFilePath = parentFilePath; FileRefUpdateResults = (results ?? Enumerable.Empty<FileReferenceUpdateStatus>()).ToList();
        }
        public string ParentFilePath { get; }
        public IList<FileReferenceUpdateStatus> FileRefUpdateResults { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Internal
{
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.FileSystem;

    /// <summary>Local path helpers of the vault layer.</summary>
    public static class FileSystemUtils
    {
        /// <summary>The absolute path with its separators made uniform and no trailing separator.</summary>
        public static string GetNormalizedPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            string full = Path.GetFullPath(path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar));
            return full.Length > 3 ? full.TrimEnd(Path.DirectorySeparatorChar) : full;
        }

        public static void SetFileReadOnlyStatus(FilePathAbsolute path, bool readOnly) => Framework.Internal.FileSystemUtils.SetFileReadOnlyStatus(path, readOnly);
    }

    /// <summary>Keeps the metadata of local copies (in the user's local application data, one file per local path).</summary>
    public static class VaultLocalFileMetaDataUtils
    {
        static string MetaPath(FilePathAbsolute path)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VaultLocalFileMetaData");
            using (var sha = SHA1.Create())
            {
                var hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(path.FullPath.ToLowerInvariant()))).Replace("-", "");
                return Path.Combine(dir, hash + ".meta");
            }
        }

        public static void WriteMetaData(VaultLocalFileMetaData metadata, FilePathAbsolute path)
        {
            if (metadata == null || path?.FullPath == null) return;
            string meta = MetaPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(meta));
            File.WriteAllText(meta, metadata.Serialize());
        }

        public static VaultLocalFileMetaData ReadMetaData(FilePathAbsolute path)
        {
            if (path?.FullPath == null) return null;
            string meta = MetaPath(path);
            return File.Exists(meta) ? VaultLocalFileMetaData.Parse(File.ReadAllText(meta)) : null;
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.ExtensionMethods
{
    /// <summary>Downloads of file content into streams.</summary>
    public static class FileExtensionMethods
    {
        /// <summary>Writes the content the ticket names (else the iteration's content) into the stream; the viewer reads it as the part.</summary>
        public static void DownloadSVFFileInParts(FileIteration file, object wmParam, Stream output, Autodesk.Connectivity.WebServices.ByteArray ticket, string partName)
        {
            if (output == null) throw new ArgumentNullException(nameof(output));
            byte[] bytes = ticket?.Bytes;
            if (bytes == null || bytes.Length == 0)
                bytes = ServerStore.Instance.GetContent(ticket != null && ticket.VersionId > 0 ? ticket.VersionId : file.EntityIterationId);
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Results
{
    /// <summary>What an open request did: the file opened, how, and whether it worked.</summary>
    public class OpenResultData
    {
        public string LocalPath { get; set; }
        public string ProjectFilePath { get; set; }
        public Currency.Enums.EditAbility EditAbility { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Library
{
    /// <summary>The circular dependencies met while gathering a copy: for each node, the nodes it depends on that also depend on it.</summary>
    public class CircularReferenceManager
    {
        public Dictionary<object, List<object>> CircularDependencies { get; } = new Dictionary<object, List<object>>();

        /// <summary>Records that child (a dependency of parent) leads back to parent.</summary>
        public void AddCircularDependency(object parent, object child)
        {
            if (!CircularDependencies.TryGetValue(child, out var list)) CircularDependencies[child] = list = new List<object>();
            if (!list.Contains(parent)) list.Add(parent);
        }
    }
}
