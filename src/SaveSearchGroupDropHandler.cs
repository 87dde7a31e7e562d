using System.Windows.Forms;
using System.Collections.Generic;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Drop target logic for one saved-search folder group; each instance is bound to a single
	/// target group passed at construction.
	/// </summary>
	public class SaveSearchGroupDropHandler : IExplorerDropHandler
		{
		public static void RegisterDropHandler()
		{
			// Installs the factory so the group type can build a handler per target without
			// referencing this class directly.
			SaveSearchFolderGroup.GetDropHandler = CreateDropHandler;
		}

		private SaveSearchFolderGroup m_targetSearchGroup;
		private Dictionary<string, Cursor> m_cachedCursors = new Dictionary<string, Cursor>();
		private SaveSearchDragDropManager m_saveSearchDragDrop = new SaveSearchDragDropManager();
		public static IExplorerDropHandler CreateDropHandler(SaveSearchFolderGroup ssGroup)
			{
			return new SaveSearchGroupDropHandler(ssGroup);
			}
		public SaveSearchGroupDropHandler(SaveSearchFolderGroup targetGroup)
		{
			this.m_targetSearchGroup = targetGroup;
		}

		private DragDropEffects getAllowedDropEffects(IExplorerObject expObj)
		{
			if(expObj is SaveSearchFolderGroup grp)
			{
				return getAllowedDropEffects(grp);
			}

			if (expObj is SaveSearchObject ss)
			{
				return getAllowedDropEffects(ss);
			}

			//all other nodes not supported
			return DragDropEffects.None;
		}

		private DragDropEffects getAllowedDropEffects(SaveSearchFolderGroup group)
		{
			// Dropping a folder onto itself is refused by comparing ids rather than references.
			if (m_targetSearchGroup != null && group.Id == m_targetSearchGroup.Id)
			{
				return DragDropEffects.None;
			}

			// Non-administrators are stopped here before any tree walk when either node sits in
			// the remote tree.
			if (!m_saveSearchDragDrop.CanDragDrop(m_targetSearchGroup, group))
			{
				return DragDropEffects.None;
			}

			//if target is already the parent of the group there is nothing to move
			if (m_saveSearchDragDrop.IsParentForNode(m_targetSearchGroup, group))
			{
				return DragDropEffects.None;
			}

			//if target exists inside group's tree refuse - no recursion
			if (m_saveSearchDragDrop.IsChildInParentTree(group, m_targetSearchGroup))
			{
				return DragDropEffects.None;
			}

			return DragDropEffects.Move;
		}

		/// <summary>
		/// Saved searches cannot contain children, so only the boundary and same-parent checks
		/// apply.
		/// </summary>
		private DragDropEffects getAllowedDropEffects(SaveSearchObject saveSearch)
		{
			if (!m_saveSearchDragDrop.CanDragDrop(m_targetSearchGroup, saveSearch))
			{
				return DragDropEffects.None;
			}

			if (m_saveSearchDragDrop.IsParentForNode(m_targetSearchGroup, saveSearch))
			{
				return DragDropEffects.None;
			}

			return DragDropEffects.Move;
		}

		/// <summary>
		/// Determines whether the source of the drag operation can be dropped on to the target. The
		/// function does NOT actually perform the move and instead only returns a drop effect.
		/// </summary>
		/// <param name="data">Expecting a VaultDataFormat object.</param>
		/// <param name="availableEffects">The available drop effects (either DragDropEffects.Move or DragDropEffects.None).</param>
		/// <returns>The drop effect</returns>
		public DragDropEffects CanDrop(IDataObject data, out DragDropEffects availableEffects)
		{
			availableEffects = DragDropEffects.None;

			// Any other clipboard format yields None, leaving availableEffects at None as set
			// above.
			if (data.GetDataPresent("VaultDataFormat")) // Make sure the data in the clip board is a vault object
			{
				VaultDataFormat vdf = data.GetData("VaultDataFormat") as VaultDataFormat;

				if (vdf.Source == null)
				{
					return DragDropEffects.None;
				}

				DragDropEffects availDragEffect = this.getAllowedDropEffects(vdf.Source);
				availableEffects = availDragEffect;

				// Right-click drags skip the custom cursor, presumably leaving the choice to a
				// menu; the cursor cache is reused across drag-over calls.
				if (availDragEffect != DragDropEffects.None && vdf.RightClick == false)
				{
					Connectivity.Explorer.Framework.EnhancedCursorUtil.DragOverEnhanced(vdf.SourceControl,
						availDragEffect, m_targetSearchGroup.ToString(), ref m_cachedCursors);
				}
				return availDragEffect;
			}
			return DragDropEffects.None;
		}

		/// <summary>
		/// The drag source is dropped on the target. A permitted move relocates the saved search
		/// or saved search folder under the target group.
		/// </summary>
		/// <param name="data">Expecting a VaultDataFormat object.</param>
		/// <param name="dropEffect">The requested drop effect.</param>
		public bool OnDrop(IDataObject data, DragDropEffects dropEffect)
		{
			bool temp = false;
			return OnDrop(data, dropEffect, null, ref temp);
		}
		public bool OnDrop(IDataObject data, DragDropEffects dropEffect, Connectivity.Explorer.Framework.ExplorerSelectionContainer container, ref bool showmenu)
			{
			DragDropEffects cando = DragDropEffects.None;
			if (data.GetDataPresent("VaultDataFormat")) // Make sure the data in the clip board is a vault object
			{
				VaultDataFormat vdf = data.GetData("VaultDataFormat") as VaultDataFormat;
				// Rechecks permission at drop time so a move is never performed on data that would
				// have been refused while dragging.
				this.CanDrop(data, out cando);
				bool moveAllowed = (cando & DragDropEffects.Move) == DragDropEffects.Move;
				// Both the requested effect and the allowed effect must include Move; anything
				// else is a no-op.
				if (dropEffect == DragDropEffects.Move && moveAllowed)
				{
					//perform the drop operation
					IExplorerTreenode node = vdf.Source as IExplorerTreenode;
					if(node != null)
					{
						// Tree selection is set to the target before the refresh so the view lands
						// on the destination.
						m_saveSearchDragDrop.Move(m_targetSearchGroup, node);

						//select the target node BEFORE refresh of the tree
						if (ExplorerApp.Application.ExplorerForm != null)
						{
							ExplorerApp.Application.ExplorerForm.NavigationControl.SetSelection
								(m_targetSearchGroup, null);
							ExplorerApp.Application.ExplorerForm.NavigationControl.RefreshControl();
						}
					}
				}
			}
			// Returns true even when nothing was moved, so callers cannot use the result to detect
			// a move.
			return true;
		}
		}

	internal class SaveSearchDragDropManager
	{
		/// <summary>
		/// Administrators may move across the local and remote trees; everyone else only within one
		/// tree.
		/// </summary>
		public bool CanDragDrop(IExplorerTreenode parent, IExplorerTreenode child)
		{
			//if the current user is not an administrator
			//don't allow cross boundary drag drop
			if (!SaveSearchManager.IsActiveUserAdministrator)
			{
				//if any of the nodes are remote
				if (SaveSearchManager.IsRemoteBrunch(parent) || SaveSearchManager.IsRemoteBrunch(child))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Picks the manager from the child's tree, so the parent is looked up in whichever tree
		/// holds the child.
		/// </summary>
		public bool IsParentForNode(IExplorerTreenode parent, IExplorerTreenode child)
		{
			if (SaveSearchManager.IsLocalBrunch(child))
			{
				return SaveSearchMgrLocal.IsParentForNode(parent, child);
			}
			return SaveSearchMgrRemote.IsParentForNode(parent, child);
		}

		public bool IsChildInParentTree(IExplorerTreenode parent,
			SaveSearchFolderGroup child)
		{
			if (SaveSearchManager.IsLocalBrunch(child))
			{
				return SaveSearchMgrLocal.IsChildInParentTree(parent, child);
			}
			return SaveSearchMgrRemote.IsChildInParentTree(parent, child);
		}

		/// <summary>
		/// Cross-tree moves copy to the destination first and delete from the source afterwards, so
		/// a failed copy does not lose the original.
		/// </summary>
		public void Move(IExplorerTreenode target, IExplorerTreenode source)
		{
			//local to local move
			if ((SaveSearchManager.IsLocalBrunch(target)) &&
				(SaveSearchManager.IsLocalBrunch(source)))
			{
				SaveSearchMgrLocal.Move(target, source);
				return;
			}

			//remote to remote move
			if ((SaveSearchManager.IsRemoteBrunch(target)) &&
				(SaveSearchManager.IsRemoteBrunch(source)))
			{
				SaveSearchMgrRemote.Move(target, source);
				return;
			}

			if ((SaveSearchManager.IsLocalBrunch(target)) &&
				(SaveSearchManager.IsRemoteBrunch(source)))
			{
				//check for duplicates
				if (SaveSearchMgrLocal.CheckDuplicates(source))
				{
					// Declining the replace prompt aborts the whole move and leaves both trees
					// unchanged.
					if (!SaveSearchManager.PromptToReplace(
						ExplorerApp.Instance.Title))
					{
						return;
					}
					// The existing duplicate is removed before the copy so the destination ends
					// with exactly one entry.
					SaveSearchMgrLocal.Delete(source);
				}
				SaveSearchMgrLocal.DropNodeTo(target, source);

				//delete from remote
				SaveSearchMgrRemote.Delete(source);
				return;
			}

			if ((SaveSearchManager.IsRemoteBrunch(target)) &&
				(SaveSearchManager.IsLocalBrunch(source))
				)
			{
				//check for duplicates
				if (SaveSearchMgrRemote.CheckDuplicates(source))
				{
					if (!SaveSearchManager.PromptToReplace(
						ExplorerApp.Instance.Title))
					{
						return;
					}
					SaveSearchMgrRemote.Delete(source);
				}
				SaveSearchMgrRemote.DropNodeTo(target, source);
				SaveSearchMgrLocal.Delete(source);
				return;
			}
		}

		private SaveSearchManager SaveSearchMgrLocal
		{
			get
			{
				return ExplorerApp.Instance.SaveSearchMgrLocal;
			}
		}

		private SaveSearchManager SaveSearchMgrRemote
		{
			get
			{
				return ExplorerApp.Instance.SaveSearchMgrRemote;
			}
		}
	}
}
