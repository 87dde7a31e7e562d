/*
 * Wraps a document-service folder so the explorer can use it as a tree node, a list object, a drag
 * source and a command target. The instance is itself the server folder, so Folder and
 * ContainedObject return it unchanged. A ParentId of -1 marks the vault root, which changes its
 * display name, parent, help context, images, draggability and whether rename is offered. Child
 * folders and file versions are fetched through Folders on each request, while the root display
 * name and each folder's drop handler are created on first use and reused after that.
 */
using System.Collections;
using System.Text;

using Connectivity.Explorer.Framework;
using Connectivity.Proxies.Utils;

namespace Connectivity.Explorer.Document
{
	public class DocFolder : Connectivity.Services.Document.Folder, IExplorerTreenode, IExplorerObject, IExplorerTreeViewCommands, IDragDropExplorerObject
	{
		internal DocFolder(Connectivity.Services.Document.ServerState serverState, Connectivity.Services.Document.Folders folderService) :
			base(serverState, folderService)
		{
		}

		/// <summary>
		/// Only the server state of the given folder reaches the base, and the folder service is
		/// passed as null.
		/// </summary>
		public DocFolder(Connectivity.Services.Document.Folder folder) : base(folder.ServerState, null)
		{
		}

		/// <summary>
		/// The server folder this node shows, for the calls that take a plain folder.
		/// </summary>
		public Connectivity.Services.Document.Folder Folder
		{
			get { return this; }
		}

        #region IExplorerTreenode Members

        /// <summary>
        /// Static, so one cached root name is shared by every DocFolder; it is loaded from
        /// resources the first time any root is asked for its display name.
        /// </summary>
        private static string s_displayName;

        string IExplorerTreenode.DisplayName
        {
            get
            {
                if (this.ParentId == -1)
                {
                    if (s_displayName == null)
                    {
                        s_displayName = Utilities.ResourceUtil.GetString("fileStoreDisplayName");
                    }
                    return s_displayName;
                }
                else
                {
                    return base.Name;
                }
            }
        }

        IExplorerTreenode IExplorerTreenode.GetParent()
        {
            if (this.ParentId == -1)
            {
                // The root folder has no parent folder, so the tree climbs from it to the active
                // vault node.
                return Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.ActiveVault;
            }
            else
            {
                // Yields null if the parent folder is not an IExplorerTreenode.
                return this.GetParentFolder() as IExplorerTreenode;
            }
        }

        bool IExplorerTreenode.HasChildren
        {
            get { return this.NumberOfChildren > 0; }
        }

        bool IExplorerTreenode.SortChildren
        {
            get { return true; }
        }

        ArrayList /* of IExplorerTreenode */ IExplorerTreenode.GetChildHierarchy()
        {
            // With true, Folders.GetFolders returns a flat list of folders, and every element must
            // be a DocFolder or the foreach cast throws.
            ArrayList /* of Folder */ childFolders = Folders.GetFolders(this, true);

            Hashtable h = new Hashtable();
            // Each folder is indexed by Id, then linked to its parent if that parent was already
            // seen; a parent listed after its child is not linked. For example, folders with Id 5
            // (parent 2) and then Id 8 (parent 5) link 8 to 5, but 5 stays unlinked unless Id 2
            // came before it.
            foreach (DocFolder folder in childFolders)
            {
                h[folder.Id] = folder;
                DocFolder p = h[folder.ParentId] as DocFolder;
                if (p != null)
                {
                    folder.SetParentFolder(p);
                }
            }

            // The list stays flat; the hierarchy exists only through the parent links set above.
            return childFolders;
        }

        ArrayList /* of IExplorerTreenode */ IExplorerTreenode.GetChildren()
        {
            return Folders.GetFolders(this, false);
        }

        string IExplorerTreenode.HelpContext
        {
            get
            {
                if (this.ParentId == -1)
                {
                    return "Vault Explorer";
                }
                else
                {
                    return "Folder";
                }
            }
        }

        ArrayList /* of IExplorerObject */ IExplorerTreenode.GetContainedObjects()
        {
            // File versions are filtered by the current hidden-files setting each time this is
            // called.
            return Folders.GetLatestFileVersions(this, HiddenFilesVisibility.Setting);
        }

        /// <summary>
        /// Built lazily and shared by both DropHandler properties, so one folder never has two
        /// handlers.
        /// </summary>
        private FolderDropHandler m_dropHandler = null;

        IExplorerDropHandler IExplorerTreenode.DropHandler
        {
            get
            {
                if (m_dropHandler == null)
                {
                    m_dropHandler = new FolderDropHandler(this);
                }
                return m_dropHandler;
            }
        }

        #endregion

        #region IDragDropExplorerObject Members

        /// <summary>
        /// Any folder but the vault root can be dragged (to move it).
        /// </summary>
        bool IDragDropExplorerObject.DragSource
        {
            get { return this.ParentId != -1; }
        }

        /// <summary>
        /// The same drop handler the tree node uses.
        /// </summary>
        IExplorerDropHandler IDragDropExplorerObject.DropHandler
        {
            get { return ((IExplorerTreenode)this).DropHandler; }
        }

        #endregion

        #region IExplorerObject Members

        void IExplorerObject.RefreshState()
        {
            // Refetches the folder by Id and replaces this instance's server state with it.
            Connectivity.Services.Document.Folder folder = Folders.GetFolder(this.Id);
            this.ResetServerState(folder);
        }

        public object ContainedObject { get { return this; } }

        /// <summary>
        /// Always the plain folder image, unlike DetermineImageInfo, which also picks library and
        /// vault images.
        /// </summary>
        Connectivity.Request.Foundation.Currency.ImageInfo IExplorerObject.GetImage() { return FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Folder); }

        /// <summary>
        /// The image of a folder in lists and trees: the library image for a library, the vault
        /// image for the root (ParentId -1), the folder image otherwise, the same order as
        /// GetImageIndex.
        /// </summary>
        public static Connectivity.Request.Foundation.Currency.ImageInfo DetermineImageInfo(Connectivity.Services.Document.Folder folder)
        {
            if (folder.IsLibrary)
            {
                return FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Library);
            }
            if (folder.ParentId == -1)
            {
                return FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Vault);
            }
            return FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Folder);
        }

        /// <summary>
        /// A library wins over the root, and the root wins over the image type; for other folders,
        /// image types other than NORMAL and OPEN_FOLDER leave the index at 0.
        /// </summary>
        public int GetImageIndex(ImageType typeEnum)
        {
            int imageIndex = 0;

            if (this.IsLibrary)
            {
                imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Library);
            }
            else if (this.ParentId == -1)
            {
                imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Vault);
            }
            else if (typeEnum == ImageType.NORMAL)
            {
                imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.folder);
            }
            else if (typeEnum == ImageType.OPEN_FOLDER)
            {
                imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.OpenFolder);
            }

            return imageIndex;
        }

        string IExplorerObject.Name
        {
            get
            {
                return base.Name;
            }
        }

        #endregion

        #region IExplorerTreeViewCommands Members

        /// <summary>
        /// Only RENAME does anything; any other operation returns true without acting.
        /// </summary>
        bool IExplorerTreeViewCommands.ExecuteCommand(TreeOperation operation, object[] paramlist)
        {
            bool commandCompleteOK = true;
            switch (operation)
            {
                case TreeOperation.RENAME:
                    // The new name must be the first parameter and a string, as in { "Plans" },
                    // which renames to "Plans"; a null, empty or non-string list fails the
                    // command.
                    if (paramlist != null && paramlist.Length > 0 && paramlist[0] is string)
                    {
                        string newName = paramlist[0] as string;
                        commandCompleteOK = SimpleRenameFolderCommand.DoRename(this, newName, false);
                    }
                    else
                    {
                        commandCompleteOK = false;
                    }
                    break;

                default:
                    break;
            }
            return commandCompleteOK;
        }

        bool IExplorerTreeViewCommands.HasCommand(
            TreeOperation operation,
            ref int location,
            ref bool beginGroup)
        {
            bool bHasOperation = false;

            // The incoming position is read before location is overwritten.
            int localLocation = location;

            switch (operation)
            {
                case TreeOperation.NEWFOLDER:
                    // Places the command one slot before the proposed position, so 5 becomes 4,
                    // and starts a new menu group.
                    location = localLocation - 1;
                    beginGroup = true;
                    bHasOperation = true;
                    break;

                case TreeOperation.NEWFILE:
                    location = localLocation - 1;
                    beginGroup = false;
                    bHasOperation = true;
                    break;

                case TreeOperation.RENAME:
                    // Rename is offered only for non-root folders, always at position 9; for the
                    // root, and for operations not listed, location and beginGroup keep their
                    // incoming values and false is returned.
                    if (this.ParentId >= 0)
                    {
                        location = 9;
                        beginGroup = false;
                        bHasOperation = true;
                    }
                    break;

                default:
                    break;
            }

            return bHasOperation;
        }

        #endregion
    }
}
