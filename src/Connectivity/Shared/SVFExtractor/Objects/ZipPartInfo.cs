/*
 * Snapshots one zip archive entry: whether it exists, its uncompressed length, file name, full
 * path inside the archive and extension. The values are stored in fields when the object is built,
 * so the properties read no entry and stay usable after the archive is disposed.
 */
namespace Connectivity.Shared.SVFExtractor.Objects
{
    using System.IO;
    using System.IO.Compression;

    public class ZipPartInfo
    {
        /// <summary>
        /// Shared instance for a missing entry: Exists is false, Length is 0 and the string
        /// properties are null.
        /// </summary>
        public static readonly ZipPartInfo PartNotFound = new ZipPartInfo(null);

        private bool m_exists;
        private long m_length;
        private string m_partName;
        private string m_relativePath;
        private string m_extension;
        
        public ZipPartInfo(ZipArchiveEntry entry)
        {
            m_exists = (entry != null);
            if (m_exists)
            {
                m_length = entry.Length;
                m_partName = entry.Name;
                m_relativePath = entry.FullName;
                m_extension = Path.GetExtension(entry.Name);
            }
        }

        public bool Exists
        {
            get { return m_exists; }
        }

        public long Length
        {
            get { return m_length; }
        }

        public string PartName
        {
            get { return m_partName; }
        }

        public string RelativePath
        {
            get { return m_relativePath; }
        }

        public string Extension
        {
            get { return m_extension; }
        }

    }
}
