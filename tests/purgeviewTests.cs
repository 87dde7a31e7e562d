using System.Linq;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Delete Permanently in the trash bin of a file whose view went to the bin with it (job 25).</summary>
    public class PurgeViewTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void DeletePermanently_FileWhoseViewIsInTheBinGoesWithItsViewAndLeavesTheList()
        {
            FolderRec folder = Shell.NewFolder("purgeview");
            FileRec part = Shell.NewFile(folder, "part-" + folder.Id + ".ipt", "p");
            Shell.Select(Shell.PathOf(folder), part.Name);
            Shell.Command("Document.UpdateView");
            FileRec view = Store.FileOfVersion(Store.ChildrenOf(part.Latest.Id, true).Single().ChildVersionId);
            Shell.Select(Shell.PathOf(folder), part.Name);
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Command("Delete");
            Store.DeleteFile(Shell.NewFile(folder, "kept-" + folder.Id + ".txt", "k").MasterId);
            Shell.SelectNode("Trash Bin");
            Shell.ClickRow(part.Name);
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Command("TrashBin.PermanentlyDeleteFile");
            Assert.False(Store.Files.ContainsKey(part.MasterId) || Store.Files.ContainsKey(view.MasterId));
            Shell.Run(() =>
            {
                var grid = Shell.GridOf(Shell.Form.ViewControl);
                var names = Enumerable.Range(0, grid.RowCount).Select(h => grid.GetRowCellDisplayText(h, "Name")).ToList();
                Assert.True(names.Contains("kept-" + folder.Id + ".txt") && !names.Contains(part.Name), string.Join(", ", names));
            });
        }
    }
}
