// Tests: a custom-object class's tree in the navigation pane follows new and deleted objects (job 48), as the shell runs them.
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class NavTreeTests
    {
        /// <summary>The objects the class's node shows in its tab's tree (none when it is collapsed); expand: its tab is clicked and the node expanded first, as a user does.</summary>
        static string[] ObjectsInGroupTree(EntityClassRec c, bool expand = false)
        {
            string[] names = null;
            Shell.Run(() =>
            {
                TabPage group = Shell.All(Shell.Form).OfType<ExplorerNavBarControl>().Single().Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Single(p => p.Text == c.PluralName);
                if (expand) ((TabControl)group.Parent).SelectedTab = group;
                TreeNode root = Shell.All(group).OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Single();
                if (expand) root.Expand();
                names = root.IsExpanded ? root.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray() : new string[0];
            });
            return names;
        }

        [Fact]
        public void CustomObjectGroupTree_ShowsNewObjectsAndDropsDeletedOnes()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100");
            Shell.SignInAgain();
            Assert.Equal(new[] { "M-100" }, ObjectsInGroupTree(machines, true));
            Shell.SelectNode(machines.PluralName);
            Shell.Answer("AddCustomEntityForm", f => { f.Controls.OfType<TextBox>().Single().Text = "M-300"; Shell.Accept(f); });
            Shell.Command("CustomEntity.New");
            Assert.Equal(new[] { "M-100", "M-300" }, ObjectsInGroupTree(machines));
            Shell.ClickRow("M-300");
            Shell.AnswerMessage("Yes");
            Shell.Command("CustomEntity.Delete");
            Assert.Equal(new[] { "M-100" }, ObjectsInGroupTree(machines));
        }
    }
}
