using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Drop target for a vault folder. Windows files and folders dropped on it are added to the
    /// vault under it through the add-files dialog; vault files and folders dragged onto it are
    /// moved into it.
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
            if (data == null || TargetFolder == null || TargetFolder.Cloaked)
                return DragDropEffects.None;

            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                allAvailableEffects = DragDropEffects.Copy;
                return DragDropEffects.Copy;
            }

            VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;
            if (format != null && format.Selections != null && CanMoveAll(format.Selections))
            {
                allAvailableEffects = DragDropEffects.Move;
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        public bool OnDrop(IDataObject data, DragDropEffects dropEffect)
        {
            bool showMenu = false;
            return OnDrop(data, dropEffect, null, ref showMenu);
        }

        public bool OnDrop(IDataObject data, DragDropEffects dropEffect, ExplorerSelectionContainer container, ref bool showmenu)
        {
            showmenu = false;
            DragDropEffects allowed;
            if (CanDrop(data, out allowed) == DragDropEffects.None)
                return false;

            ExplorerCommandContext context = new ExplorerCommandContext(false);

            string[] localPaths = data.GetData(DataFormats.FileDrop) as string[];
            if (localPaths != null && localPaths.Length > 0)
            {
                new DropFilesAndFoldersCommand(m_targetFolder, localPaths).OnExecute(context);
            }
            else
            {
                VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;
                MoveIntoTarget(format.Selections, context);
            }

            ExplorerApp.Instance.OnDataChange(context.ChangeList);
            return true;
        }

        #endregion IExplorerDropHandler Members

        /// <summary>
        /// Only files and folders move, and a folder never into itself or below itself.
        /// </summary>
        private bool CanMoveAll(IList selections)
        {
            if (selections.Count == 0)
                return false;
            foreach (object selection in selections)
            {
                FileExplorerObject file = selection as FileExplorerObject;
                if (file != null)
                {
                    if (file.File.Cloaked || file.File.CheckedOut)
                        return false;
                    continue;
                }
                DocFolder folder = selection as DocFolder;
                if (folder == null || folder.Folder == null)
                    return false;
                string source = folder.Folder.FullName + "/";
                if (folder.Folder.Id == TargetFolder.Id || (TargetFolder.FullName + "/").StartsWith(source, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        private void MoveIntoTarget(IList selections, ExplorerCommandContext context)
        {
            List<File> files = new List<File>();
            foreach (object selection in selections)
            {
                FileExplorerObject fileObject = selection as FileExplorerObject;
                if (fileObject != null)
                {
                    files.Add(fileObject.File);
                    continue;
                }

                DocFolder folder = selection as DocFolder;
                if (folder != null)
                {
                    Folder parent = RequestWrapper.GetParentFolderRequestWrapper(folder.Folder);
                    RequestWrapper.MoveFolderRequestWrapper(folder.Folder, TargetFolder);
                    if (parent != null)
                        context.ChangeList.OnRemoval(folder, new DocFolder(parent));
                    context.ChangeList.OnAddition(folder, m_targetFolder);
                }
            }

            if (files.Count == 0)
                return;

            // A file is moved out of the first folder it sits in.
            List<List<Folder>> parents = RequestWrapper.GetParentFoldersByFilesRequestWrapper(files);
            for (int i = 0; i < files.Count; i++)
            {
                Folder source = (parents != null && i < parents.Count && parents[i].Count > 0) ? parents[i][0] : null;
                if (source == null || source.Id == TargetFolder.Id)
                    continue;
                RequestWrapper.MoveFileRequestWrapper(files[i], source, TargetFolder);
                context.ChangeList.OnRemoval(new FileExplorerObject(files[i]), new DocFolder(source));
                context.ChangeList.OnAddition(new FileExplorerObject(files[i]), m_targetFolder);
            }
        }
    }
}
