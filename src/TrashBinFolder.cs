/*
 * Wraps a document folder as a trash bin entry that can also act as a tree node. Each
 * IExplorerTreenode member forwards to the wrapped folder except GetContainedObjects, which
 * returns null. Name, image, drag and equality behavior come from TrashBinObject, which holds the
 * same folder.
 */
using System.Collections;

using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;

using Files = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    class TrashBinFolder : TrashBinObject, IExplorerTreenode
    {
        readonly Connectivity.Explorer.Document.DocFolder m_folder;

        internal TrashBinFolder(DocFolder folder)
            : base(folder)
        {
            m_folder = folder;
        }

        internal Connectivity.Services.Document.Folder Folder
        {
            get { return m_folder.Folder; }
        }

        /// <summary>
        /// Exposes the stored DocFolder through its IExplorerTreenode interface, so the members
        /// below can forward calls without casting.
        /// </summary>
        private IExplorerTreenode Node
        {
            get { return m_folder; }
        }

        #region IExplorerTreenode Members

        public string DisplayName
        {
            get { return Node.DisplayName; }
        }

        public bool HasChildren
        {
            get { return Node.HasChildren; }
        }

        public bool SortChildren
        {
            get { return Node.SortChildren; }
        }

        public string HelpContext
        {
            get { return Node.HelpContext; }
        }

        public ArrayList GetChildHierarchy()
        {
            return Node.GetChildHierarchy();
        }

        public ArrayList GetChildren()
        {
            return Node.GetChildren();
        }

        public ArrayList GetContainedObjects()
        {
            // Yields null rather than delegating to the folder. The folder's contained objects are
            // not exposed through a trash bin entry.
            return null;
        }

        public IExplorerTreenode GetParent()
        {
            return Node.GetParent();
        }
        #endregion
    }
}
