/*
 * Decides what happens when something is dragged onto a vault folder and carries it out. CanDrop
 * works out the allowed effects from the dragged data and picks one; OnDrop repeats that check and
 * then adds Windows files, moves vault objects or links entities. Both read the same
 * VaultDataFormat selections, and EntityOf turns each selection into the entity the move and link
 * rules test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Drop target for a vault folder. Windows files and folders dropped on it are added to the
    /// vault under it through the add-files dialog; vault folders, files and links dragged onto it
    /// are moved into it, other entities (and any with the link effect) are linked into it.
    /// </summary>
    public class FolderDropHandler : IExplorerDropHandler
    {
        private readonly DocFolder m_targetFolder;

        public FolderDropHandler(DocFolder targetFolder)
        {
            if (targetFolder == null)
                throw new ArgumentNullException("targetFolder");
            m_targetFolder = targetFolder;
        }

        /// <summary>
        /// Folders build their handler themselves (DocFolder.DropHandler); nothing needs hooking
        /// up. Kept so the plug-in sets up every drop target the same way.
        /// </summary>
        public static void RegisterDropHandler()
        {
        }

        private Folder TargetFolder
        {
            get { return m_targetFolder.Folder; }
        }

        #region IExplorerDropHandler Members

        public DragDropEffects CanDrop(IDataObject data, out DragDropEffects allAvailableEffects)
        {
            allAvailableEffects = DragDropEffects.None;
            // A missing or cloaked target refuses every drop, whatever the data holds.
            if (data == null || TargetFolder == null || TargetFolder.Cloaked)
                return DragDropEffects.None;

            // Windows file paths are checked first, so data carrying both formats counts as a
            // local file drop.
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                allAvailableEffects = DragDropEffects.Copy;
                return DragDropEffects.Copy;
            }

            VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;
            if (format == null || format.Selections == null || format.Selections.Count == 0)
                return DragDropEffects.None;

            // Folders, files and links move; any entity links. A folder never goes into itself or below itself.
            allAvailableEffects = DragDropEffects.Move | DragDropEffects.Link;
            // Each selection can only narrow the set: a selection without an entity clears Link,
            // one that is not a link, folder or file object clears Move, and once the set is None
            // it stays None.
            foreach (object selection in format.Selections)
            {
                IEntity entity = EntityOf(selection);
                DocFolder folder = selection as DocFolder;
                if (entity == null)
                    allAvailableEffects &= ~DragDropEffects.Link;
                if ((entity == null || entity.LinkInfo == null) && folder == null && !(selection is FileExplorerObject))
                    allAvailableEffects &= ~DragDropEffects.Move;
                // The trailing slashes stop sibling names from matching: target "$/AB/" does not
                // start with "$/A/", but target "$/A/B/", or "$/A/" itself, does, so the drop is
                // refused.
                if (folder != null && folder.Folder != null && (TargetFolder.FullName + "/").StartsWith(folder.Folder.FullName + "/", StringComparison.OrdinalIgnoreCase))
                    allAvailableEffects = DragDropEffects.None;
            }
            // Move is the default when allowed; holding Alt asks for Link, which may also come
            // back as None.
            if ((allAvailableEffects & DragDropEffects.Move) == DragDropEffects.Move && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
                return DragDropEffects.Move;
            return allAvailableEffects & DragDropEffects.Link;
        }

        public bool OnDrop(IDataObject data, DragDropEffects dropEffect)
        {
            bool showMenu = false;
            return OnDrop(data, dropEffect, null, ref showMenu);
        }

        /// <summary>
        /// Local files go to the add dialog; a move goes to MoveObjectsCommand and a link to
        /// CreateLinkCommand.
        /// </summary>
        public bool OnDrop(IDataObject data, DragDropEffects dropEffect, ExplorerSelectionContainer container, ref bool showmenu)
        {
            showmenu = false;
            DragDropEffects allowed;
            // Reruns CanDrop to refuse here any drop it refuses and to get the allowed set used
            // below.
            if (CanDrop(data, out allowed) == DragDropEffects.None)
                return false;

            string[] localPaths = data.GetData(DataFormats.FileDrop) as string[];
            // The requested effect is not checked for local files. The command's change list goes
            // to OnDataChange so open views refresh.
            if (localPaths != null && localPaths.Length > 0)
            {
                ExplorerCommandContext context = new ExplorerCommandContext(false);
                new DropFilesAndFoldersCommand(m_targetFolder, localPaths).OnExecute(context);
                ExplorerApp.Instance.OnDataChange(context.ChangeList);
                return true;
            }

            IList selections = ((VaultDataFormat)data.GetData("VaultDataFormat")).Selections;
            // A move needs the effect both requested by the drag and allowed by CanDrop.
            if ((dropEffect & allowed & DragDropEffects.Move) == DragDropEffects.Move)
            {
                List<DocFolder> folders = new List<DocFolder>();
                List<FileExplorerObject> files = new List<FileExplorerObject>();
                List<IEntity> links = new List<IEntity>();
                foreach (object selection in selections)
                {
                    IEntity entity = EntityOf(selection);
                    // Links are sorted out first. The cast below holds because Move stays allowed
                    // only when each selection is a link, a folder or a FileExplorerObject.
                    if (entity != null && entity.LinkInfo != null)
                        links.Add(entity);
                    else if (selection is DocFolder)
                        folders.Add((DocFolder)selection);
                    else
                        files.Add((FileExplorerObject)selection);
                }
                new MoveObjectsCommand(TargetFolder, folders, files, links, false).Execute();
            }
            else if ((allowed & DragDropEffects.Link) == DragDropEffects.Link)
            {
                // Link is allowed only when every selection has an entity, so no null is added
                // here.
                List<IEntity> entities = new List<IEntity>();
                foreach (object selection in selections)
                    entities.Add(EntityOf(selection));
                new CreateLinkCommand(TargetFolder, entities).Execute();
            }
            return true;
        }

        #endregion IExplorerDropHandler Members

        /// <summary>
        /// A folder node gives its vault Folder; any other explorer object gives its contained
        /// object if that is an entity, otherwise null.
        /// </summary>
        private static IEntity EntityOf(object selection)
        {
            DocFolder folder = selection as DocFolder;
            if (folder != null)
                return folder.Folder;
            IExplorerObject obj = selection as IExplorerObject;
            return obj == null ? null : obj.ContainedObject as IEntity;
        }
    }
}
