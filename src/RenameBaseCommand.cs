using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Rename in place: the command opens the label of the active explorer tree node for editing
    /// and hands the typed name to RenameObject. A refused rename puts the old label back.
    /// </summary>
    public abstract class RenameBaseCommand : ExplorerCommand
    {
        private const string ActiveTreeNodeKey = "ActiveExplorerTreeViewNode";

        /// <summary>
        /// Renames obj (the node's tag) to name; false when it was not renamed.
        /// </summary>
        protected abstract bool RenameObject(object obj, string name);

        /// <summary>
        /// Shown and enabled for a single tree node that has an object behind it.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            TreeNode node = GetActiveNode(context);
            commandState.Visible = true;
            commandState.Enabled = node != null && node.Tag != null && node.TreeView != null;
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            TreeNode node = GetActiveNode(context);
            if (node == null || node.TreeView == null)
                return;

            TreeView tree = node.TreeView;
            bool oldLabelEdit = tree.LabelEdit;
            NodeLabelEditEventHandler handler = null;
            handler = (sender, e) =>
            {
                if (e.Node != node)
                    return;
                tree.AfterLabelEdit -= handler;
                tree.LabelEdit = oldLabelEdit;

                // A null label means the edit was cancelled.
                if (e.Label == null || e.Label == node.Text)
                    return;
                if (!RenameObject(node.Tag, e.Label.Trim()))
                    e.CancelEdit = true;
            };
            tree.AfterLabelEdit += handler;
            tree.LabelEdit = true;
            node.BeginEdit();
        }

        private static TreeNode GetActiveNode(ExplorerCommandContext context)
        {
            if (context == null || context.DynamicContext == null || !context.DynamicContext.ContainsKey(ActiveTreeNodeKey))
                return null;
            return context.DynamicContext[ActiveTreeNodeKey] as TreeNode;
        }
    }
}
