/*
 * Drags a saved search from the list of the user's own saved searches onto the shared searches'
 * node in the tree, and checks it moved from the local root to the remote root. The search gets a
 * unique name so it can be found again. Inside Shell.Run, a call is first posted with BeginInvoke;
 * then the list's OnItemDrag is invoked through reflection, which starts the drag loop. The posted
 * call runs inside that loop, drops the drag's data on the tree and posts Escape to end it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>A saved search dragged from the list of the user's saved searches onto the shared ones in the tree.</summary>
    public class SavedSearchDragTests
    {
        /// <summary>
        /// Flags for the non-public instance methods invoked through reflection below.
        /// </summary>
        static readonly BindingFlags Inner = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void SavedSearchRow_DraggedOntoSharedSearchesMovesThere()
        {
            ExplorerForm started = Shell.Form;
            SaveSearchFolderGroup mine = ExplorerApp.Instance.SaveSearchMgrLocal.Root, shared = ExplorerApp.Instance.SaveSearchMgrRemote.Root;
            // A random six-character suffix keeps the name unique, so Single finds just this
            // search.
            string name = "dragged search " + Guid.NewGuid().ToString("N").Substring(0, 6);
            ExplorerApp.Instance.SaveSearchMgrLocal.StoreSearch(name, new SearchParameters(), false);
            SaveSearchObject search = mine.Searches.Single(s => s.DisplayName == name);
            Shell.SelectNode(((Connectivity.Application.VaultBase.VaultExplorerAppBase)ExplorerApp.Application).ActiveVault.Name + "/" + mine.Name);
            Shell.SelectEntries(name);
            Exception error = null;
            Shell.Run(() =>
            {
                ListView list = Shell.Field<ListView>(Shell.Form, "m_list");
                TreeView tree = Shell.Field<TreeView>(Shell.Form, "m_tree");
                // The shared root's node sits one level below a top-level node and is found by its
                // Tag being that root.
                TreeNode target = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Tag == shared);
                // A screen point just inside the target node's bounds, used as the drop position.
                System.Drawing.Point at = tree.PointToScreen(new System.Drawing.Point(target.Bounds.X + 5, target.Bounds.Y + 3));
                // Inside Mono's drag loop: the drag's data is dropped on the shared searches' node, then Escape ends the drag.
                list.BeginInvoke((MethodInvoker)(() =>
                {
                    try
                    {
                        Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11"), msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
                        // Takes the data of the drag in progress from the X11 backend's private
                        // static Dnd field and its drag_data.
                        object dnd = xplat.GetField("Dnd", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), drag = Shell.Field<object>(dnd, "drag_data");
                        IDataObject data = (IDataObject)drag.GetType().GetField("Data").GetValue(drag);
                        // Calls the tree's OnDragDrop directly with that data at the target point,
                        // allowing all effects and asking for Move.
                        typeof(Control).GetMethod("OnDragDrop", Inner).Invoke(tree, new object[] { new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Move) });
                        typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                            .Invoke(null, new object[] { list.Handle, Enum.ToObject(msg, 0x100), (IntPtr)Keys.Escape, IntPtr.Zero });
                    }
                    catch (Exception ex) { error = ex; }
                }));
                // Runs last because the posted call above can only reach the drag data once the
                // drag loop started here is running.
                typeof(ListView).GetMethod("OnItemDrag", Inner).Invoke(list, new object[] { new ItemDragEventArgs(MouseButtons.Left, list.SelectedItems[0]) });
            });
            // Any failure in the posted call was stored in error rather than thrown inside the
            // drag loop, and fails the test here.
            Assert.Null(error);
            Assert.DoesNotContain(search, mine.Searches);
            Assert.Contains(search, shared.Searches);
        }
    }
}
