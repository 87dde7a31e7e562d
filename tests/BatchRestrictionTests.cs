/*
 * Drives the shell's Delete and Rename commands on files joined by dependencies in the stub store,
 * then checks what the restriction dialogs listed and what the store holds afterwards. Every
 * dialog is answered by a handler registered before the command runs, because the dialogs open
 * inside that call. The class's tests share one shell and store and run in method-name order
 * through the ByName orderer, so each test builds its own folder under a name no other test uses.
 */
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Restrictions of a batch: a delete of files together with the files that use them, a rename of a file that several files use.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class BatchRestrictionTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void DeleteFiles_FilesUsedOnlyByFilesDeletedWithThemGoAndAFileUsedFromOutsideStays()
        {
            FolderRec folder = Shell.NewFolder("delbatch");
            // asm.iam is given part.ipt as its only user, so part.ipt goes with asm.iam;
            // viewed.ipt gets a view below.
            FileRec asm = Shell.NewFile(folder, "asm.iam", "a"), part = Shell.NewFile(folder, "part.ipt", "p"), viewed = Shell.NewFile(folder, "viewed.ipt", "v");
            FileRec kept = Shell.NewFile(folder, "kept.ipt", "k");
            Store.AddDependency(asm.Latest.Id, part.Latest.Id, "", false);
            // kept.ipt is used by kept.idw, which is never selected, so kept.ipt is the one file
            // used from outside the batch.
            Store.AddDependency(Shell.NewFile(folder, "kept.idw", "d").Latest.Id, kept.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "viewed.ipt");
            Shell.Command("Document.UpdateView");
            // The view made by UpdateView is found as the single child version of viewed.ipt's
            // latest version.
            FileRec view = Store.FileOfVersion(Store.ChildrenOf(viewed.Latest.Id, true).Single().ChildVersionId);
            // The hidden view goes with its file; only kept.ipt, which the drawing left standing uses, is listed.
            Shell.Select(Shell.PathOf(folder), "asm.iam", "part.ipt", "viewed.ipt", "kept.ipt");
            // The delete confirmation comes first and is answered Yes, so the restriction check
            // runs.
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            string listed = null;
            // The restrictions text is captured before Yes is clicked, and the delete then goes on
            // without the restricted file.
            Shell.Answer("RestrictionsDialog", f => { listed = Shell.TextOf(f); Shell.Click(f, "Yes"); });
            Shell.Command("Delete");
            Assert.Contains("kept.ipt", listed);
            Assert.All(new[] { asm, part, viewed, view }, f => Assert.True(f.Deleted, f.Name));
            Assert.False(kept.Deleted);
            // Emptying the trash bin, which lists no hidden file, purges the view with its file.
            Shell.SelectNode("Trash Bin");
            // Emptying the trash asks for confirmation; this registered answer says Yes to it.
            Shell.AnswerMessage("Yes");
            Shell.Command("TrashBin.Empty");
            // Store.Files is keyed by master id, so a missing key means the view was purged, not
            // just marked deleted.
            Assert.False(Store.Files.ContainsKey(view.MasterId));
        }

        [Fact]
        public void DeleteFiles_ViewGoesWithItsFileWhenAFileBeforeItWithoutViewStays()
        {
            FolderRec folder = Shell.NewFolder("delview");
            FileRec stays = Shell.NewFile(folder, "a.ipt", "a"), viewed = Shell.NewFile(folder, "b.ipt", "b");
            // a.ipt is used by a.idw, which stays unselected, so a.ipt is refused while b.ipt,
            // after it in the selection, goes with its view.
            Store.AddDependency(Shell.NewFile(folder, "a.idw", "d").Latest.Id, stays.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "b.ipt");
            Shell.Command("Document.UpdateView");
            FileRec view = Store.FileOfVersion(Store.ChildrenOf(viewed.Latest.Id, true).Single().ChildVersionId);
            Shell.Select(Shell.PathOf(folder), "a.ipt", "b.ipt");
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Answer("RestrictionsDialog", f => Shell.Click(f, "Yes"));
            Shell.Command("Delete");
            Assert.False(stays.Deleted);
            Assert.True(viewed.Deleted);
            Assert.True(view.Deleted);
        }

        [Fact]
        public void RenameWizard_FileUsedByTwoFilesIsCountedOnce()
        {
            FolderRec folder = Shell.NewFolder("renwarn");
            FileRec part = Shell.NewFile(folder, "part.ipt", "p");
            foreach (string parent in new[] { "asm.iam", "part.idw" })
                Store.AddDependency(Shell.NewFile(folder, parent, "x").Latest.Id, part.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            string warning = null, rows = null;
            Shell.Answer("RestrictionsForm", f =>
            {
                warning = Shell.TextOf(f);
                // Each list item's cell texts are joined by ": " and the items by " / ", so one
                // file gives one row with no separator.
                rows = string.Join(" / ", Shell.All(f).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => string.Join(": ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))));
                Shell.Click(f, "No");
            });
            Shell.AnswerMessage("No");
            // The clicks are posted with BeginInvoke so they run after the handler returns and the
            // wizard is showing.
            Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() => { Shell.Click(w, "Next >"); Shell.Click(w, "Cancel"); })));
            Shell.Command("Document.Rename");
            Assert.Contains(string.Format(Resource.renameFileWarningInfo, "part.ipt"), warning);
            // One row naming both users shows the shared file counted once rather than once per
            // user.
            Assert.Equal("part.ipt: asm.iam, part.idw reference it without a reference id; the reference will be given one.", rows);
        }
    }
}
