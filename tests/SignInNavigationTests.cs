// Tests: the navigation pane's custom-object groups across File > Sign Out and Sign In, as the shell runs them.
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class SignInNavigationTests
    {
        /// <summary>
        /// The navigation pane's one tab control, and the page titled with the class's plural name;
        /// Single throws if the pane, the tab control or that page is missing or repeated.
        /// </summary>
        static TabPage Group(EntityClassRec c) => Shell.All(Shell.Form).OfType<ExplorerNavBarControl>().Single().Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Single(p => p.Text == c.PluralName);
        static TreeView TreeOf(EntityClassRec c) => Shell.All(Group(c)).OfType<TreeView>().Single();
        /// <summary>
        /// Shortcut names as the group's one list box shows them, in list order.
        /// </summary>
        static string[] ShortcutsOf(EntityClassRec c) => Shell.All(Group(c)).OfType<ListBox>().Single().Items.Cast<object>().Select(i => i.ToString()).ToArray();

        /// <summary>Clicks the class's tab in the navigation pane, expands its tree and clicks the object there, as a user does.</summary>
        static void ClickInGroup(EntityClassRec c, string name) => Shell.Run(() =>
        {
            ((TabControl)Group(c).Parent).SelectedTab = Group(c);
            // The tree must have exactly one root, whose children are the class's objects.
            TreeNode root = TreeOf(c).Nodes.Cast<TreeNode>().Single();
            // Expanding first makes sure the children are shown before one is looked up by its
            // text.
            root.Expand();
            TreeOf(c).SelectedNode = root.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
        });

        /// <summary>A new class with M-100 and M-200, read at a sign-in, and a personal shortcut to M-200.</summary>
        static EntityClassRec MachinesWithShortcutToM200()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100", "M-200");
            // Signing in again makes the shell read the class created in the store.
            Shell.SignInAgain();
            // The node path is the class's plural name, then the object's name.
            Shell.SelectNode(machines.PluralName + "/M-200");
            Shell.Command("CustomEntity.CreateShortcut");
            return machines;
        }

        [Fact]
        public void SignOut_CustomObjectTreeIsEmptyAndSignInFillsItAgain()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100", "M-200");
            Shell.SignInAgain();
            // Clicking an object fills the group's tree before sign-out, so the emptiness checked
            // next is not just a tree that was never loaded.
            ClickInGroup(machines, "M-200");
            Shell.MenuItem("File", "Sign Out");
            // Every tree view in the navigation pane must be empty while signed out; the finally
            // signs back in even if this fails.
            try { Shell.Run(() => Assert.DoesNotContain(Shell.All(Shell.Form).OfType<ExplorerNavBarControl>().SelectMany(Shell.All).OfType<TreeView>(), t => t.Nodes.Count > 0)); }
            finally { Shell.MenuItem("File", "Sign In"); }
            // Finding and clicking M-100 only succeeds if sign-in filled the tree again.
            ClickInGroup(machines, "M-100");
            // The object's General tab shows its name as a label.
            Shell.Run(() => Assert.Contains(Shell.All(Shell.Form).OfType<TabPage>().Where(t => t.Text == Resource.CustomEntityProperty_GeneralTabPage).SelectMany(Shell.All), c => c is Label && c.Text == "M-100"));
        }

        [Fact]
        public void SignInAgain_CustomObjectShortcutsShowAndANewOneShowsAtOnce()
        {
            EntityClassRec machines = MachinesWithShortcutToM200();
            Shell.SignInAgain();
            // After a second sign-in the one shortcut is listed once.
            Shell.Run(() => Assert.Equal(new[] { "M-200" }, ShortcutsOf(machines)));
            Shell.SelectNode(machines.PluralName + "/M-100");
            Shell.Command("CustomEntity.CreateAdminShortcut");
            // The shared shortcut shows with the suffix " (shared)" after the personal one,
            // without another sign-in.
            Shell.Run(() => Assert.Equal(new[] { "M-200", "M-100 (shared)" }, ShortcutsOf(machines)));
        }

        [Fact]
        public void CustomObjectShortcut_ShowsItsClassWithItsRowCurrent()
        {
            EntityClassRec machines = MachinesWithShortcutToM200();
            Shell.Run(() =>
            {
                ListBox shortcuts = Shell.All(Group(machines)).OfType<ListBox>().Single();
                shortcuts.SelectedIndex = System.Array.IndexOf(ShortcutsOf(machines), "M-200");
                // ListBox has no public click, so the protected OnClick is invoked through
                // reflection.
                typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(shortcuts, new object[] { System.EventArgs.Empty });
            });
            // The null-conditional turns a missing or non-object focused row into a mismatch with
            // "M-200" rather than an exception.
            Shell.Run(() => Assert.Equal("M-200", (Shell.GridOf(Shell.Form.ViewControl).GetFocusedRow() as IExplorerObject)?.Name));
        }

        [Fact]
        public void CustomObjectTree_ShowsNewObjectsAndDropsDeletedOnes()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100");
            Shell.SignInAgain();
            ClickInGroup(machines, "M-100");
            // Reads the child names of the tree's first root on the shell's thread and returns
            // them through a captured local.
            string[] Objects() { string[] names = null; Shell.Run(() => names = TreeOf(machines).Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()); return names; }
            Shell.SelectNode(machines.PluralName);
            // The answer is registered before the command so it is ready when the command shows
            // the add dialog, which has one text box.
            Shell.Answer("AddCustomEntityForm", f => { f.Controls.OfType<TextBox>().Single().Text = "M-300"; Shell.Accept(f); });
            Shell.Command("CustomEntity.New");
            // The new object is in the tree at once, without another sign-in.
            Assert.Equal(new[] { "M-100", "M-300" }, Objects());
            Shell.ClickRow("M-300");
            // The delete asks for confirmation, answered Yes.
            Shell.AnswerMessage("Yes");
            Shell.Command("CustomEntity.Delete");
            // The deleted object is gone from the tree.
            Assert.Equal(new[] { "M-100" }, Objects());
        }
    }
}
