using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>A renamed custom object as the navigation tree shows it: its node under its class.</summary>
    public class RenameNodeTests
    {
        static IEnumerable<string> NodeTexts(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(NodeTexts(n.Nodes)));

        static List<string> TreeTexts()
        {
            List<string> texts = null;
            Shell.Run(() => texts = Shell.All(Shell.Form).OfType<TreeView>().SelectMany(t => NodeTexts(t.Nodes)).ToList());
            return texts;
        }

        static void Rename(string name)
        {
            Shell.Answer("RenameCustomEntityForm", f => { f.Controls.OfType<TextBox>().Single().Text = name; Shell.Accept(f); });
            Shell.Command("CustomEntity.Rename");
        }

        [Fact]
        public void RenamedCustomObject_ItsTreeNodeReadsTheNewName()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100", "M-300");
            Shell.SignInAgain();
            // Renamed from its row of the class's list: the node under the class reads the new name at once.
            Shell.SelectNode(machines.PluralName);
            Shell.ClickRow("M-300");
            Rename("M-350");
            Assert.Contains("M-350", TreeTexts());
            Assert.DoesNotContain("M-300", TreeTexts());
            // Renamed from its node: the node reads the new name, and stays selected after View > Refresh.
            Shell.SelectNode(machines.PluralName + "/M-350");
            Rename("M-400");
            Assert.Contains("M-400", TreeTexts());
            Shell.MenuItem("View", "Refresh");
            Shell.Run(() => Assert.Equal("M-400", Shell.Form.TreeSelection.GetSingleSelection()?.Name));
        }
    }
}
