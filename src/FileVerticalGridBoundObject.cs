using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A file or file version as the properties grid shows it. For a file the bound version is
    /// its current one.
    /// </summary>
    public class FileVerticalGridBoundObject : VerticalGridBoundObject
    {
        private readonly FileVersion m_fileVersion;

        public FileVerticalGridBoundObject(FileExplorerObject fileExplorerObject)
            : base(fileExplorerObject)
        {
            m_fileVersion = fileExplorerObject.File.FileVersion;
        }

        public FileVerticalGridBoundObject(FileVersionExplorerObject fileVersionExplorerObject)
            : base(fileVersionExplorerObject)
        {
            m_fileVersion = fileVersionExplorerObject.FileVersion;
        }

        internal FileVersion FileVersion
        {
            get { return m_fileVersion; }
        }

        /// <summary>
        /// The grid lists the row by the file name.
        /// </summary>
        public override string ToString()
        {
            return m_fileVersion.Name;
        }
    }
}
