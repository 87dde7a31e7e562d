using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs the host starts: the entity picker's search, a synchronize-properties run.</summary>
    public class SearchJobTests
    {
        static ServerStore Store => Shell.Store;

        static T First<T>(Control owner) where T : Control
            => owner.Controls.OfType<T>().FirstOrDefault() ?? owner.Controls.Cast<Control>().Select(First<T>).FirstOrDefault(c => c != null);

        [Fact]
        public void Attach_FileFoundBySearchInAnotherFolderIsAttached()
        {
            FolderRec folder = Shell.NewFolder("pick"), other = Shell.NewFolder("elsewhere");
            FileRec part = Shell.NewFile(folder, "part.txt", "part");
            FileRec spec = Shell.NewFile(other, "spec-" + other.Id + ".txt", "spec");
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            Shell.Answer("AdvancedSearchForm", f =>
            {
                First<TextBox>(f).Text = "spec-" + other.Id;
                Shell.Click(f, "Find Now");
                First<ListView>(f).Items.Cast<ListViewItem>().Single().Selected = true;
                Shell.Click(f, "OK");
            });
            System.Exception error = null;
            // Search... and Attach open dialogs on top: the clicks run after the answer returns, so those dialogs get theirs.
            Shell.Answer("SelectEntityDialog", d => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Shell.Click(d, "Search...");
                    foreach (ListViewItem item in First<ListView>(d).Items) item.Selected = item.Text == spec.Name;
                    ((IButtonControl)d.AcceptButton).PerformClick();
                }
                catch (System.Exception ex) { error = ex; d.Close(); }
            })));
            Shell.Answer("AttachmentsForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try { Shell.Click(f, "m_buttonAttach"); Shell.Click(f, "m_buttonOK"); }
                catch (System.Exception ex) { error = ex; f.Close(); }
            })));
            Shell.Command("Document.Attachments");
            Assert.Null(error);
            DependencyRec attached = Assert.Single(Store.ChildrenOf(part.Latest.Id, true));
            Assert.Equal(spec.MasterId, Store.GetVersion(attached.ChildVersionId).MasterId);
        }

        [Fact]
        public void SynchronizeProperties_DrawingsRevisionTableIsRefreshedAndCheckedIn()
        {
            FolderRec folder = Shell.NewFolder("sync");
            FileRec sheet = Shell.NewFile(folder, "sheet.idw", "sheet");
            sheet.Latest.Props[Store.FindPropDef("Revision").Id] = "A";
            Shell.Select(Store.FolderPath(folder.Id), "sheet.idw");
            int results = 0;
            Shell.Answer("Form", f => { results = First<DataGridView>(f).Rows.Count; Shell.Click(f, "Close"); });
            Shell.MenuItem("Actions", "Synchronize Properties");
            Assert.Equal(1, results);
            Assert.False(sheet.CheckedOut);
            Assert.Equal(2, sheet.Versions.Count);
            string[] lines = System.Text.Encoding.UTF8.GetString(sheet.Latest.Content).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Equal(new[] { "sheet", "[Revision Table]", "REV\tDESCRIPTION\tDATE\tAPPROVED" }, lines.Take(3));
            Assert.StartsWith("1\t", lines[3]);
        }
    }
}
