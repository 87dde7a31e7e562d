using System;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Creates one new folder, or library folder, under a parent vault folder.
    /// </summary>
    public class AddFolder
    {
        private readonly DocFolder m_parentFolder;
        private readonly FolderTypeToCreate m_folderType;
        private DocFolder m_createdFolder;

        public AddFolder(DocFolder parentFolder, FolderTypeToCreate folderType)
        {
            if (parentFolder == null)
                throw new ArgumentNullException("parentFolder");
            m_parentFolder = parentFolder;
            m_folderType = folderType;
        }

        public DocFolder ParentFolder
        {
            get { return m_parentFolder; }
        }

        public FolderTypeToCreate FolderType
        {
            get { return m_folderType; }
        }

        public bool CreatingLibrary
        {
            get { return m_folderType == FolderTypeToCreate.Library; }
        }

        /// <summary>
        /// The folder the last Create made; null until then.
        /// </summary>
        public DocFolder CreatedFolder
        {
            get { return m_createdFolder; }
        }

        /// <summary>
        /// Creates the folder named name under the parent on the server and reports it to the
        /// explorer, so the views showing the parent refresh.
        /// </summary>
        public DocFolder Create(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name");

            Folder newFolder = RequestWrapper.AddFolderRequestWrapper(m_parentFolder.Folder, name, CreatingLibrary);
            if (newFolder == null)
                return null;

            m_createdFolder = new DocFolder(newFolder);

            ExplorerCommandContext context = new ExplorerCommandContext(false);
            context.ChangeList.OnAddition(m_createdFolder, m_parentFolder);
            ExplorerApp.Instance.OnDataChange(context.ChangeList);
            return m_createdFolder;
        }

        /// <summary>
        /// The single vault folder selected; null when the selection is empty, holds more than
        /// one object, or is not a vault folder.
        /// </summary>
        public static DocFolder GetSelectedDocFolder(ExplorerSelectionSet selectionSet)
        {
            if (selectionSet == null || selectionSet.Objects == null || selectionSet.Objects.Count != 1)
                return null;
            return selectionSet.Objects[0] as DocFolder;
        }

        /// <summary>
        /// A library folder goes into the root or another library folder; a normal folder goes
        /// into any folder that is not a library folder. Cloaked folders take no new folders.
        /// </summary>
        public static bool IsValidCreationContext(DocFolder parentFolder, FolderTypeToCreate folderType)
        {
            if (parentFolder == null || parentFolder.Folder == null)
                return false;

            Folder folder = parentFolder.Folder;
            if (folder.Cloaked)
                return false;

            if (folderType == FolderTypeToCreate.Library)
                return folder.IsLibrary || folder.ParentId == -1;
            return !folder.IsLibrary;
        }
    }
}
