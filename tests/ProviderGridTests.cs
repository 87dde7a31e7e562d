/*
 * Checks which columns plug-in grids show, with what values, and whether they can be edited, for
 * the rename wizard, a custom object class's list and the trash bin. Each test seeds the stub
 * server, drives the shell to the grid, and reads it inside Shell.Run or inside a queued dialog
 * answer.
 */
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Plug-in grids as the shell shows them from their property providers: the columns of the provider's grid state, filled and edited as the provider allows.</summary>
    public class ProviderGridTests
    {
        /// <summary>The visible columns of the grid: caption and the first row's text.</summary>
        static string[] Columns(DevExpress.XtraGrid.Views.Base.ColumnView view)
            => view.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().Where(c => c.Visible).Select(c => c.Caption + ": " + view.GetRowCellDisplayText(0, c)).ToArray();

        [Fact]
        public void RenameWizard_SelectFilesShowsFileNameAndFolderAndResultsShowEveryLine()
        {
            FolderRec folder = Shell.NewFolder("renamegrid");
            Shell.NewFile(folder, "p1.ipt", "1");
            Shell.NewFile(folder, "p2.ipt", "2");
            Shell.Select(Shell.PathOf(folder), "p1.ipt", "p2.ipt");
            string[] columns = null;
            TextBox results = null;
            // Posted with BeginInvoke, so the grid is read and the clicks run after the answer
            // callback returns, from the wizard's message loop.
            Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
            {
                columns = Columns(Shell.GridOf(w));
                // The names page keeps the generated names; its Next renames and shows the results.
                Shell.Click(w, "Next >");
                Shell.Click(w, "Next >");
                results = Shell.All(Shell.Find<Control>(w, "m_viewResultsTextBox")).OfType<TextBox>().Single();
                w.Close();
            })));
            Shell.Command("Document.Rename");
            Assert.Equal(new[] { "File Name: p1.ipt", "Folder Path: " + Shell.PathOf(folder) }, columns);
            // Two renamed files give two non-empty result lines, and the box must be at least two
            // lines of its font tall to show them.
            Assert.Equal(2, results.Lines.Count(l => l.Length > 0));
            Assert.True(results.Height >= 2 * results.Font.Height, "The results box is " + results.Height + " high");
        }

        [Fact]
        public void CustomObjectClassGrid_ShowsTheProvidersReadOnlyColumns()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100", "M-200");
            Shell.SignInAgain();
            Shell.SelectNode(machines.PluralName);
            Shell.ClickRow("M-100");
            Shell.Run(() =>
            {
                DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.GridOf(Shell.Form.ViewControl);
                // Only Name and State are visible, and State is empty for a new object; ShowEditor
                // on Name must leave no active editor because the provider's columns are
                // read-only.
                Assert.Equal(new[] { "Name: M-100", "State: " }, Columns(view));
                view.FocusedColumn = view.Columns.ColumnByFieldName("Name");
                view.ShowEditor();
                Assert.Null(view.ActiveEditor);
            });
        }

        [Fact]
        public void TrashBin_ShowsTheFolderEachItemWasDeletedFrom()
        {
            FolderRec folder = Shell.NewFolder("trashgrid");
            // The folder id in both names keeps them distinct in the trash bin, so Single in
            // PathOf finds exactly one row for each.
            FileRec file = Shell.NewFile(folder, "gone-" + folder.Id + ".txt", "x");
            FolderRec sub = Shell.Store.AddFolder(folder.Id, "sub-" + folder.Id, false);
            Shell.Store.DeleteFile(file.MasterId);
            Shell.Store.DeleteFolder(sub.Id);
            Shell.SelectNode("Trash Bin");
            Shell.Run(() =>
            {
                DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.GridOf(Shell.Form.ViewControl);
                // Finds the only row whose Name cell matches and returns its FolderPath text;
                // Single throws if the name is on no row or on several.
                string PathOf(string name) => view.GetRowCellDisplayText(Enumerable.Range(0, view.RowCount).Single(h => view.GetRowCellDisplayText(h, "Name") == name), "FolderPath");
                // The file and the subfolder were both deleted from the same folder, so both rows
                // must read that folder's path.
                Assert.Equal(Shell.PathOf(folder), PathOf(file.Name));
                Assert.Equal(Shell.PathOf(folder), PathOf(sub.Name));
            });
        }
    }
}
