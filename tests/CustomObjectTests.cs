/*
 * Drives jobs on custom objects through the shell: the tabs of the selected object, the New and
 * Rename commands, linking a file by drag and drop, and the grid's right-click menu. Each test
 * adds an entity class and its objects to the stub store, signs in again so the shell shows the
 * class, and selects it in the tree. Work that touches controls goes through Shell.Run, and
 * dialogs are answered by handlers registered before Shell.Command. NewObjectAndSelectedFile and
 * DropSelection share the drop tests' setup: the object's tree node is captured first, and a file
 * in a new folder is then selected and dropped on it.
 */
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs on custom objects as the shell shows them: the rows of a class's grid and the tabs of the selected one.</summary>
    public class CustomObjectTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void Tabs_SelectedCustomObjectShowsItsGeneralTabWithItsName()
        {
            EntityClassRec pumps = Shell.NewEntityClass("Pump", "P-1", "P-2");
            // A class the administrator added shows from the next sign-in.
            Shell.SignInAgain();
            Shell.SelectNode(pumps.PluralName);
            // Clicking the row makes P-2 the selected object, so the pages below show it.
            Shell.ClickRow("P-2");
            Shell.Run(() =>
            {
                TabPage general = Shell.All(Shell.Form).OfType<TabPage>().FirstOrDefault(t => t.Text == Resource.CustomEntityProperty_GeneralTabPage);
                // On failure the message lists the tab captions that were shown.
                Assert.True(general != null, "No general tab: " + string.Join(", ", Shell.All(Shell.Form).OfType<TabPage>().Select(t => t.Text)));
                Assert.Contains(Shell.All(general), c => c is Label && c.Text == "P-2");
            });
        }

        [Fact]
        public void NewCustomObject_ExistingNameIsRefused()
        {
            EntityClassRec valves = Shell.NewEntityClass("Valve", "V-1");
            Shell.SignInAgain();
            Shell.SelectNode(valves.PluralName);
            // "v-1" differs from the existing V-1 only in case; the form is closed after Accept so
            // it does not stay open once the name is refused.
            Shell.Answer("AddCustomEntityForm", f => f.BeginInvoke((MethodInvoker)(() => { Shell.All(f).OfType<TextBox>().Single().Text = "v-1"; Shell.Accept(f); f.Close(); })));
            Shell.AnswerMessage("OK");
            Shell.Command("CustomEntity.New");
            // Only V-1 is left in the class, so no object was made under the refused name.
            Assert.Single(Store.CustomEntities.Values, e => e.ClassId == valves.Id);
        }

        [Fact]
        public void RenameCustomObject_TakenNameIsRefused()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100");
            // M-300 is added straight to the store, next to M-100 made with the class.
            CustomEntityRec renamed = Store.AddCustomEntity(machines.Id, "M-300");
            Shell.SignInAgain();
            Shell.SelectNode(machines.PluralName);
            Shell.ClickRow("M-300");
            // M-100 is already taken, so Accept is refused and the form is closed by the handler.
            Shell.Answer("RenameCustomEntityForm", f => f.BeginInvoke((MethodInvoker)(() => { Shell.All(f).OfType<TextBox>().Single().Text = "M-100"; Shell.Accept(f); f.Close(); })));
            Shell.AnswerMessage("OK");
            Shell.Command("CustomEntity.Rename");
            Assert.Equal("M-300", renamed.Name);
        }

        /// <summary>A new class with one object V-1, and a new folder's file "sheet.txt" selected in the list; the object as its tree node hands it.</summary>
        static Connectivity.Explorer.Framework.IExplorerObject NewObjectAndSelectedFile(string prefix, out EntityClassRec valves, out CustomEntityRec valve, out FileRec file)
        {
            valves = Shell.NewEntityClass("Valve");
            valve = Store.AddCustomEntity(valves.Id, "V-1");
            FolderRec folder = Shell.NewFolder(prefix);
            file = Shell.NewFile(folder, "sheet.txt", "x");
            Shell.SignInAgain();
            Shell.SelectNode(valves.PluralName + "/V-1");
            Connectivity.Explorer.Framework.IExplorerObject target = null;
            // The object is read while its node is selected, because the Select call that follows
            // moves the tree to the file's folder.
            Shell.Run(() => target = Shell.Form.TreeSelection.GetSingleSelection());
            Shell.Select(Shell.PathOf(folder), "sheet.txt");
            return target;
        }

        /// <summary>Drops the list's selection on the target, dragged from the tree's selection as the shell drags it, by the right
        /// button or not (on the UI thread); whether the drop was taken.</summary>
        static bool DropSelection(Connectivity.Explorer.Framework.IExplorerObject target, bool rightButton)
        {
            // The drag data is built from the current tree selection, the list's selected objects,
            // the view control and the right-button flag.
            var dragged = new Connectivity.Explorer.Framework.VaultDataFormat(Shell.Form.TreeSelection.GetSingleSelection(), Shell.Form.ListSelection.Objects, Shell.Form.ViewControl, rightButton);
            // The drop is offered with the Link effect, and its return value tells whether the
            // target took it.
            return Shell.Form.Drop(target, new DataObject("VaultDataFormat", dragged), DragDropEffects.Link, false);
        }

        [Fact]
        public void Link_FileDroppedOnACustomObjectIsListedThereAsALink()
        {
            var target = NewObjectAndSelectedFile("linked", out EntityClassRec valves, out CustomEntityRec valve, out FileRec file);
            Shell.Run(() => Assert.True(DropSelection(target, false)));
            // Exactly one link leaves the valve and it points at the file's master id.
            Assert.Equal(file.MasterId, Assert.Single(Store.LinksFrom(valve.Id)).ToId);
            // The custom object's view lists the link, as the move code reads it.
            Shell.SelectNode(valves.PluralName + "/V-1");
            Shell.SelectEntries("sheet.txt");
            // The list row's object is cast down to its entity so its LinkInfo can be read.
            Shell.Run(() => Assert.NotNull(((Connectivity.Request.Foundation.Currency.IEntity)((Connectivity.Explorer.Framework.IExplorerObject)Shell.Form.ListSelection.Objects[0]).ContainedObject).LinkInfo));
        }

        [Fact]
        public void Node_CustomObjectSelectedInTheTreeShowsItsPagesAndPropertiesDialogAsItsRowDoes()
        {
            EntityClassRec pumps = Shell.NewEntityClass("Pump", "P-3");
            Shell.SignInAgain();
            // The object is selected by its tree path this time, not by its grid row.
            Shell.SelectNode(pumps.PluralName + "/P-3");
            Shell.Run(() =>
            {
                TabPage general = Shell.All(Shell.Form).OfType<TabPage>().FirstOrDefault(t => t.Text == Resource.CustomEntityProperty_GeneralTabPage);
                Assert.True(general != null, "No general tab: " + string.Join(", ", Shell.All(Shell.Form).OfType<TabPage>().Select(t => t.Text)));
                Assert.Contains(Shell.All(general), c => c is Label && c.Text == "P-3");
            });
            // The properties dialog is closed as soon as it is shown.
            Shell.Answer("CustomEntityPropertiesForm", f => f.Close());
            Shell.Command("Document.Properties");
        }

        [Fact]
        public void Link_LinkRowDroppedOnItsOwnCustomObjectIsRefusedAndStays()
        {
            EntityClassRec valves = Shell.NewEntityClass("Valve");
            CustomEntityRec valve = Store.AddCustomEntity(valves.Id, "V-2");
            FileRec file = Shell.NewFile(Shell.NewFolder("ownlink"), "sheet.txt", "x");
            // The link is made directly in the store, from the custom object to the file's master
            // id.
            Store.AddLink("CUSTENT", valve.Id, "FILE", file.MasterId);
            Shell.SignInAgain();
            Shell.SelectNode(valves.PluralName + "/V-2");
            Shell.SelectEntries("sheet.txt");
            Shell.Run(() =>
            {
                // The list's rows drag from the tree's selection, as the shell drags them.
                var self = Shell.Form.TreeSelection.GetSingleSelection();
                var dragged = new Connectivity.Explorer.Framework.VaultDataFormat(self, Shell.Form.ListSelection.Objects, Shell.Form.ViewControl, false);
                // Dropping the link row on the custom object that already holds it, with Move, is
                // refused.
                Assert.False(Shell.Form.Drop(self, new DataObject("VaultDataFormat", dragged), DragDropEffects.Move, false));
            });
            // The existing link is still the only one.
            Assert.Equal(file.MasterId, Assert.Single(Store.LinksFrom(valve.Id)).ToId);
        }

        [Fact]
        public void Link_RightButtonDragOntoACustomObjectAsksBeforeLinking()
        {
            var target = NewObjectAndSelectedFile("rightdrag", out _, out CustomEntityRec valve, out FileRec file);
            Shell.Run(() =>
            {
                // The button is up when it drops.
                Assert.True(DropSelection(target, true));
                // A right-button drop only opens a menu: no link exists yet.
                Assert.Empty(Store.LinksFrom(valve.Id));
                // Visible context menus are found through ToolStripManager's private static
                // toolstrips list of weak references, and the last visible one is taken.
                ContextMenuStrip menu = ((System.Collections.Generic.List<System.WeakReference>)typeof(ToolStripManager).GetField("toolstrips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
                    .Select(w => w.Target).OfType<ContextMenuStrip>().Last(m => m.Visible);
                // The menu holds two items: the add-link caption and cancel.
                Assert.Equal(new[] { Resource.AddLinkMenuCaption, Resource.cancelMenuItem }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                // Clicking the add-link item makes the link that is checked below.
                menu.Items[0].PerformClick();
            });
            Assert.Equal(file.MasterId, Assert.Single(Store.LinksFrom(valve.Id)).ToId);
        }

        [Fact]
        public void Grid_RightClickOnACustomObjectRowOpensNoEmptyMenu()
        {
            EntityClassRec fans = Shell.NewEntityClass("Fan", "F-1");
            Shell.SignInAgain();
            Shell.SelectNode(fans.PluralName);
            Shell.ClickRow("F-1");
            Shell.Run(() =>
            {
                // The grid is taken from the view control of the current view.
                DataGridView grid = (DataGridView)Shell.GridOf(Shell.Form.ViewControl).GridControl;
                System.Drawing.Rectangle row = grid.GetRowDisplayRectangle(grid.CurrentRow.Index, false);
                // OnMouseUp is invoked through reflection with a right button at 5, 3 pixels
                // inside the current row.
                typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, row.X + 5, row.Y + 3, 0) });
                var open = ((System.Collections.Generic.List<System.WeakReference>)typeof(ToolStripManager).GetField("toolstrips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
                    .Select(w => w.Target).OfType<ContextMenuStrip>().Where(m => m.Visible).ToList();
                // Any menu that opened is closed before the check, so a failing test leaves no
                // menu open.
                open.ForEach(m => m.Close());
                // The plug-in gives custom objects no context menu: none opens.
                Assert.Empty(open);
            });
        }
    }
}
