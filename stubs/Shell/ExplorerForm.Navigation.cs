// Stand-in for the host explorer shell: the main window's navigation pane (the plug-in's navigation bar), in-place rename of tree nodes, drag and drop, and going to an object's folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Connectivity.Explorer.Framework
{
    public partial class ExplorerForm
    {
        private TreeNode m_commandRenameNode;
        private DateTime m_dragEnded;
        private TreeNode m_pressedNode;
        private ExplorerNavBarControl m_navBar;
        private int m_sessionGroupsFrom;

        /// <summary>
        /// The navigation pane: the loaded plug-ins fill a navigation bar through their static InitializeNavBar and AddCustomEntitiesToNavBar
        /// (ExplorerNavBarControl): groups of a tree and shortcuts. The bar's first tree is the window's navigation tree; a node picked
        /// in another group's tree is selected there. Without a bar the pane is a plain tree.
        /// </summary>
        private Control BuildNavigationPane(out TreeView tree)
        {
            m_navBar = new ExplorerNavBarControl { Dock = DockStyle.Fill };
            tree = AddNavigationGroups("InitializeNavBar").FirstOrDefault();
            m_sessionGroupsFrom = m_navBar.Groups.Count;
            AddNavigationGroups("AddCustomEntitiesToNavBar");
            // The custom-object groups are the session's (its classes and object types): sign-out removes them, each sign-in builds them again as the start does.
            if (ExplorerApp.Application is Connectivity.Application.VaultBase.VaultExplorerAppBase vault)
            {
                vault.AppSignout += (s, e) => BuildSessionGroups(false);
                vault.AppSignin += (s, e) => BuildSessionGroups(true);
            }
            if (tree != null) return m_navBar;
            tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            return tree;
        }

        /// <summary>Adds the groups the loaded plug-ins' static method of that name gives the navigation bar; their trees (a node picked in one but the window's tree is selected there).</summary>
        private TreeView[] AddNavigationGroups(string name)
        {
            int first = m_navBar.Groups.Count;
            foreach (System.Reflection.MethodInfo init in PluginLoader.Plugins.Select(p => p.GetType().GetMethod(name, new[] { typeof(ExplorerNavBarControl) })).Where(m => m != null && m.IsStatic))
                try { init.Invoke(null, new object[] { m_navBar }); }
                catch (System.Reflection.TargetInvocationException ex) { System.Diagnostics.Trace.WriteLine(name + ": " + ex.InnerException?.Message); }
            TreeView[] trees = TreesOf(m_navBar.Groups.Skip(first)).ToArray();
            foreach (TreeView t in trees) t.AfterSelect += (s, e) => { if (t != m_tree) SelectInTree(e.Node?.Tag as IExplorerObject); };
            return trees;
        }

        /// <summary>The object trees of the navigation groups.</summary>
        private static IEnumerable<TreeView> TreesOf(IEnumerable<ExplorerNavBarControl.Group> groups) => groups.SelectMany(g => g.Panels).Select(p => p.Item2).OfType<ExplorerTreeView>().Select(t => t.Tree);

        /// <summary>Builds the groups' other trees (a custom-object class's) again from their providers, the expanded nodes expanded again.</summary>
        private void RenewGroupTrees()
        {
            foreach (TreeView t in TreesOf(m_navBar.Groups).Where(t => t != m_tree))
            {
                string[] expanded = ExpandedPaths(t.Nodes).ToArray();
                ((ExplorerTreeView)t.Parent).RefreshControl();
                Expand(t.Nodes, expanded);
            }
        }

        private static IEnumerable<string> ExpandedPaths(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Where(n => n.IsExpanded).SelectMany(n => new[] { n.FullPath }.Concat(ExpandedPaths(n.Nodes)));

        private static void Expand(TreeNodeCollection nodes, string[] paths)
        {
            foreach (TreeNode n in nodes.Cast<TreeNode>().Where(n => paths.Contains(n.FullPath))) { n.Expand(); Expand(n.Nodes, paths); }
        }

        /// <summary>Removes the custom-object groups; signed in, builds them again for the session.</summary>
        private void BuildSessionGroups(bool signedIn)
        {
            while (m_navBar.Groups.Count > m_sessionGroupsFrom) m_navBar.RemoveGroup(m_navBar.Groups.Last());
            if (signedIn) AddNavigationGroups("AddCustomEntitiesToNavBar");
        }

        /// <summary>The tree's in-place rename (F2 or a second click) and dragging and dropping on the tree and the list.</summary>
        private void HookNavigation()
        {
            m_tree.LabelEdit = true;
            // F2 renames the tree's node unless the entries' view has the focus (a tab page may take it after a click in the tree).
            KeyDown += (s, e) => { if (e.KeyCode == Keys.F2 && m_tree.SelectedNode != null && !m_viewHost.ContainsFocus) { e.Handled = true; BeginRename(m_tree.SelectedNode); } };
            // A drag that starts on the selected node is no second click.
            m_tree.BeforeLabelEdit += (s, e) => e.CancelEdit = e.Node != m_commandRenameNode && (RenameTarget(e.Node) == null || (DateTime.Now - m_dragEnded).TotalSeconds < 2);
            m_tree.AfterLabelEdit += OnTreeLabelEdited;

            m_tree.AllowDrop = m_list.AllowDrop = true;
            // The node pressed drags (Mono's drag item is the node under the pointer when the drag begins), as its plug-in object; the list's rows drag as the tree's node does, the first row the drag's source.
            m_tree.MouseDown += (s, e) => m_pressedNode = m_tree.GetNodeAt(e.Location);
            m_tree.ItemDrag += (s, e) => StartDrag(m_tree, null, new ArrayList { PluginObject((m_pressedNode ?? e.Item as TreeNode)?.Tag) }, e.Button);
            m_list.ItemDrag += (s, e) => StartDrag(m_list, null, m_list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList(), e.Button);
            m_tree.DragOver += (s, e) => e.Effect = CanDrop(DropTargetAt(m_tree, e.X, e.Y), e);
            m_list.DragOver += (s, e) => e.Effect = CanDrop(DropTargetAt(m_list, e.X, e.Y), e);
            m_tree.DragDrop += (s, e) => Drop(DropTargetAt(m_tree, e.X, e.Y), e.Data, e.Effect, (e.KeyState & 2) != 0);
            m_list.DragDrop += (s, e) => Drop(DropTargetAt(m_list, e.X, e.Y), e.Data, e.Effect, (e.KeyState & 2) != 0);
        }

        private static IExplorerTreeViewCommands RenameTarget(TreeNode node)
        {
            int location = 0;
            bool beginGroup = false;
            return node?.Tag is IExplorerTreeViewCommands c && c.HasCommand(Connectivity.Proxies.Utils.TreeOperation.RENAME, ref location, ref beginGroup) ? c : null;
        }

        /// <summary>F2 on a tree node: the rename command of the command definitions edits it in place when it is enabled for the node, else the node edits as on a second click.</summary>
        public void BeginRename(TreeNode node)
        {
            m_tree.SelectedNode = node;
            m_commandRenameNode = node;
            if (RunCommand("Document.RenameFolder") && node.IsEditing) return;
            m_commandRenameNode = null;
            if (RenameTarget(node) != null) node.BeginEdit();
        }

        /// <summary>A finished edit the rename command did not start goes to the node's tree commands (RENAME); the tree then shows the server's names.</summary>
        private void OnTreeLabelEdited(object sender, NodeLabelEditEventArgs e)
        {
            BeginInvoke((MethodInvoker)ReleaseAfterEdit);
            bool byCommand = e.Node == m_commandRenameNode;
            m_commandRenameNode = null;
            if (e.Label == null || e.Label == e.Node.Text) return;
            if (!byCommand) e.CancelEdit = !(RenameTarget(e.Node)?.ExecuteCommand(Connectivity.Proxies.Utils.TreeOperation.RENAME, new object[] { e.Label.Trim() }) ?? false);
            TreeNode node = e.Node;
            BeginInvoke((MethodInvoker)(() => { if (node.TreeView != null) m_selectedPath = node.FullPath; RefreshAll(); }));
        }

        /// <summary>A press that ends an edit: Mono's EndEdit takes its release before the pressed control captures the mouse, so the control gets it now (else it keeps the mouse, the next click goes to it and a node pressed is highlighted but not selected).</summary>
        private void ReleaseAfterEdit()
        {
            object[] grab = { IntPtr.Zero, false, System.Drawing.Rectangle.Empty };
            typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("GrabInfo", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, grab);
            if (!(Control.FromHandle((IntPtr)grab[0]) is Control pressed) || (MouseButtons & MouseButtons.Left) != 0) return;
            System.Drawing.Point p = pressed.PointToClient(MousePosition);
            GiveMouseUp(pressed, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            pressed.Capture = false;
        }

        private void StartDrag(Control source, IExplorerObject location, IList selections, MouseButtons button)
        {
            if (!VaultDataFormat.DoDragDrop(source, location, selections, button)) return;
            m_dragEnded = DateTime.Now;
            // Mono's drag loop takes the button release: the list's rows get it now (off the rows, as no button's click), or they keep the pressed row for the next press.
            if (source == m_list) GiveMouseUp((Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_list), new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
        }

        /// <summary>Gives a control a button release that Mono took elsewhere.</summary>
        private static void GiveMouseUp(Control c, MouseEventArgs e) => typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });

        /// <summary>The object under the point (screen coordinates): a tree node's, a list entry's, else the location the list shows.</summary>
        private IExplorerObject DropTargetAt(Control target, int x, int y)
        {
            System.Drawing.Point p = target.PointToClient(new System.Drawing.Point(x, y));
            if (target == m_tree) return m_tree.GetNodeAt(p)?.Tag as IExplorerObject;
            return (m_list.GetItemAt(p.X, p.Y)?.Tag ?? m_tree.SelectedNode?.Tag) as IExplorerObject;
        }

        private static IExplorerDropHandler DropHandlerOf(IExplorerObject target)
            => (target as IDragDropExplorerObject)?.DropHandler ?? (target as IExplorerTreenode)?.DropHandler;

        private static DragDropEffects CanDrop(IExplorerObject target, DragEventArgs e)
        {
            IExplorerDropHandler handler = DropHandlerOf(target);
            if (handler == null) return DragDropEffects.None;
            return handler.CanDrop(e.Data, out DragDropEffects allowed) & e.AllowedEffect;
        }

        /// <summary>Hands the dropped data to the target object's drop handler (a right-button drag, as its data records, asks it for its menu); false when it takes none.</summary>
        public bool Drop(IExplorerObject target, IDataObject data, DragDropEffects effect, bool showMenu)
        {
            // The button is released at the drop: the drag's data says which one began it.
            showMenu |= (data.GetData("VaultDataFormat") as VaultDataFormat)?.RightClick == true;
            IExplorerDropHandler handler = DropHandlerOf(target);
            if (handler == null || handler.CanDrop(data, out DragDropEffects allowed) == DragDropEffects.None) return false;
            if (handler is IXtraExplorerDropHandler x) x.HostControl = this;
            try { return handler.OnDrop(data, effect, new ExplorerSelectionContainer(new[] { target }), ref showMenu); }
            catch (Exception ex) { Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex); return false; }
        }

        /// <summary>Go to a file (or its version): its folder is selected in the tree and the file in the folder's entries.</summary>
        internal bool SelectInFolder(IExplorerObject obj)
        {
            if (!(obj.ContainedObject is Connectivity.Services.Document.File file) || !(file.ParentFolders(null).FirstOrDefault() is IExplorerTreenode folder)) return false;
            return SelectInTree(folder) && SelectEntries(obj.Name).Objects.Count > 0;
        }
    }
}
