/*
 * Provides the folder rename command: OnUpdate hides and disables it unless the active tree node
 * is a folder other than the root, in which case the base class sets the state, and RenameObject
 * performs the rename through SimpleRenameFolderCommand.DoRename.
 */
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class RenameFolderCommand : RenameBaseCommand
    {
        public RenameFolderCommand()
        {
        }

        /// <summary>
        /// Enables the command only for a folder in the tree that is not the root.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Both flags start false, so any check below that fails leaves the command hidden and
            // disabled.
            commandState.Visible = false;
            commandState.Enabled = false;
            if (context.DynamicContext.ContainsKey("ActiveExplorerTreeViewNode"))
            {
                TreeNode node = context.DynamicContext["ActiveExplorerTreeViewNode"] as TreeNode;
                if (node != null)
                {
                    DocFolder folder = node.Tag as DocFolder;
                    // A root folder is taken to have a negative ParentId.
                    if (folder != null && folder.Folder.ParentId >= 0) // exclude root
                        base.OnUpdate(context, ref commandState);
                }
            }
        }

        protected override bool RenameObject(object obj, string name)
        {
            bool wasRenamed = false;
            DocFolder folder = obj as DocFolder;

            // A null or empty name returns false without attempting the rename.
            if (!StringUtils.IsNullOrEmpty(name))
            {
                wasRenamed = SimpleRenameFolderCommand.DoRename(folder.Folder, name, false);
            }
            else
            {
                wasRenamed = false;
            }

            return wasRenamed;
        }
    }
}
