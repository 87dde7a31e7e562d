/*
 * Decides whether a dragged explorer item can be dropped onto a saved-search custom folder, and
 * moves it there when it is dropped. RegisterDropHandler installs CreateDropHandler as the folder
 * type's factory, so each folder gets its own handler bound to that folder. CanDrop reads the
 * "VaultDataFormat" payload and asks the drag-drop manager whether the source folder group or
 * saved search may move here. It also updates the drag cursor. OnDrop runs CanDrop again and moves
 * the node only when Move is both requested and allowed, then reselects the folder and refreshes
 * navigation.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Connectivity.Common.Log;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Requests.SaveSearchNodes;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.UI.Settings;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using DragDropEffects = System.Windows.DragDropEffects;
using IDataObject = System.Windows.Forms.IDataObject;
using DragDropEffects2 = System.Windows.Forms.DragDropEffects;

namespace Connectivity.Explorer.Document
{
    public class SaveSearchFolderDropHandler : IExplorerDropHandler
    {
        private SaveSearchCustomFolder m_searchFolder;
        /// <summary>
        /// Passed by reference to the enhanced-cursor helper on each drag-over, so the helper can
        /// keep cursors for this handler between events.
        /// </summary>
        private Dictionary<string, Cursor> m_cachedCursors = new Dictionary<string, Cursor>();
        private SaveSearchDragDropManager m_saveSearchDragDrop = new SaveSearchDragDropManager();
               
        public static void RegisterDropHandler()
        {
            // Assigns the static factory delegate. Any folder that asks for a drop handler after
            // this call gets one from CreateDropHandler.
            SaveSearchCustomFolder.GetDropHandler = CreateDropHandler;
        }

        public static IExplorerDropHandler CreateDropHandler(SaveSearchCustomFolder folder)
        {
            return new SaveSearchFolderDropHandler(folder);
        }

        public SaveSearchFolderDropHandler(SaveSearchCustomFolder folder)
        {
            m_searchFolder = folder;
        }

        /// <summary>
        /// Dispatches on the runtime type of the dragged object. Anything other than a folder group
        /// or a saved search, including null, yields None, so only those two kinds can ever be
        /// dropped here.
        /// </summary>
        private System.Windows.Forms.DragDropEffects getAllowedDropEffects(IExplorerObject expObj)
        {
            SaveSearchFolderGroup folder = expObj as SaveSearchFolderGroup;
            if (folder != null)
            {
                return getAllowedDropEffects(folder);
            }

            SaveSearchObject saveSearch = expObj as SaveSearchObject;
            if (saveSearch != null)
            {
                return getAllowedDropEffects(saveSearch);
            }

            return System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// A group may move here only if the manager allows the drag and this folder is not already
        /// its parent. Dropping an item back onto its current folder therefore shows no drop
        /// effect.
        /// </summary>
        private System.Windows.Forms.DragDropEffects getAllowedDropEffects(SaveSearchFolderGroup group)
        {
            if (!m_saveSearchDragDrop.CanDragDrop(m_searchFolder, group))
            {
                return System.Windows.Forms.DragDropEffects.None;
            }
            if (m_saveSearchDragDrop.IsParentForNode(m_searchFolder, group))
            {
                return System.Windows.Forms.DragDropEffects.None;
            }

            return System.Windows.Forms.DragDropEffects.Move;
        }

        /// <summary>
        /// Same two rules as for groups: the manager must allow the drag, and a saved search
        /// already inside this folder gets None.
        /// </summary>
        private System.Windows.Forms.DragDropEffects getAllowedDropEffects(SaveSearchObject saveSearch)
        {
            if (!m_saveSearchDragDrop.CanDragDrop(m_searchFolder, saveSearch))
            {
                return System.Windows.Forms.DragDropEffects.None;
            }
            if (m_saveSearchDragDrop.IsParentForNode(m_searchFolder, saveSearch))
            {
                return System.Windows.Forms.DragDropEffects.None;
            }

            return System.Windows.Forms.DragDropEffects.Move;
        }

        public System.Windows.Forms.DragDropEffects CanDrop(IDataObject data, out System.Windows.Forms.DragDropEffects availableEffects)
        {
            // Set before any check, so every early return leaves the out value defined as None.
            availableEffects = System.Windows.Forms.DragDropEffects.None;

            if (data.GetDataPresent("VaultDataFormat"))
            {
                VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;

                // A payload with no source object cannot be evaluated and is refused.
                if (format.Source == null)
                {
                    return System.Windows.Forms.DragDropEffects.None;
                }
                
                System.Windows.Forms.DragDropEffects opp = getAllowedDropEffects(format.Source);
                availableEffects = opp;

                if (opp != System.Windows.Forms.DragDropEffects.None)
                {
                    // The cursor is updated only for left-button drags; right-click drags skip it.
                    // The folder's ToString text is passed along with the allowed effect.
                    if (!format.RightClick)
                    {
                        EnhancedCursorUtil.DragOverEnhanced(format.SourceControl, opp, m_searchFolder.ToString(), ref m_cachedCursors);
                    }
                }
                return opp;
            }
            return System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// Convenience overload with no selection container. The showmenu flag it passes in is
        /// discarded after the call.
        /// </summary>
        public bool OnDrop(IDataObject data, System.Windows.Forms.DragDropEffects dropEffect)
        {
            bool showmenu = false;
            return OnDrop(data, dropEffect, null, ref showmenu);
        }

        /// <summary>
        /// Recomputes the allowed effects through CanDrop rather than relying on the caller's
        /// check, which also refreshes the cursor. It returns true on every path, including when
        /// nothing moved. The container and showmenu arguments are not read.
        /// </summary>
        public bool OnDrop(IDataObject data, System.Windows.Forms.DragDropEffects dropEffect, ExplorerSelectionContainer container, ref bool showmenu)
        {
            System.Windows.Forms.DragDropEffects opp = System.Windows.Forms.DragDropEffects.None;

            if (data.GetDataPresent("VaultDataFormat"))
            {
                VaultDataFormat format = data.GetData("VaultDataFormat") as VaultDataFormat;

                CanDrop(data, out opp);
                // Tested as a flag because effects combine bitwise. For example, Move|Copy would
                // still give canMove true, while None gives false.
                bool canMove = (opp & DragDropEffects2.Move) == DragDropEffects2.Move;

                if (dropEffect == System.Windows.Forms.DragDropEffects.Move && canMove)
                {
                    // Only tree nodes can be moved. A source that is not an IExplorerTreenode is
                    // silently ignored.
                    IExplorerTreenode node = format.Source as IExplorerTreenode;
                    
                    if (node != null)
                    {
                        m_saveSearchDragDrop.Move(m_searchFolder, node);

                        // After the move, the navigation tree selects the target folder and
                        // redraws. This step is skipped when no explorer form exists.
                        if (ExplorerApp.Application.ExplorerForm != null)
                        {
                            ExplorerApp.Application.ExplorerForm.NavigationControl.SetSelection(m_searchFolder, null);
                            ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
                        }
                    }
                }
            }
            return true;
        }
    }
}
