using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A vault folder as the properties grid shows it.
    /// </summary>
    public class FolderVerticalGridBoundObject : VerticalGridBoundObject
    {
        private readonly Folder m_folder;

        public FolderVerticalGridBoundObject(DocFolder docFolder)
            : base(docFolder)
        {
            m_folder = docFolder.Folder;
        }

        internal Folder Folder
        {
            get { return m_folder; }
        }

        /// <summary>
        /// The grid lists the row by the folder name.
        /// </summary>
        public override string ToString()
        {
            return m_folder.Name;
        }
    }
}
