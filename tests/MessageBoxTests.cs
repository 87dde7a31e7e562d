/*
 * Drives explorer commands through the shared Shell harness and checks the text of the box each
 * command raises, plus the enabled state of the folder security page. Each test creates its own
 * folder and files in the shared ServerStore and selects them. It then sets up answers for the
 * forms the command will open, runs the command, and asserts on both the captured text and the
 * store. AnswerRestrictionsOk returns a one-slot array that its answer fills later, so the text is
 * read only after Shell.Command returns.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Boxes that tell what a command did (OK only), and the main pane's folder security page shown read-only.</summary>
    public class MessageBoxTests
    {
        /// <summary>
        /// The same store instance Shell holds, so records made here are the ones the commands act
        /// on.
        /// </summary>
        static ServerStore Store => Shell.Store;

        /// <summary>The next restrictions box: its texts kept, then OK clicked (the answer fails when it offers no OK).</summary>
        static string[] AnswerRestrictionsOk(string formType = "RestrictionsDialog")
        {
            // A one-element array rather than a string, because the answer runs later, when the
            // box appears; a returned string would still hold null.
            string[] shown = new string[1];
            Shell.Answer(formType, f => { shown[0] = Shell.TextOf(f); Shell.Click(f, "OK"); });
            return shown;
        }

        [Fact]
        public void CheckIn_FileWithoutLocalCopyStopsAllAndTheBoxSaysSo()
        {
            FolderRec folder = Shell.NewFolder("nolocal");
            FileRec notes = Shell.NewFile(folder, "notes.txt", "one"), plan = Shell.NewFile(folder, "plan.dwg", "one");
            // notes is checked out to this machine with a local path, but nothing is written
            // there, so it has no local copy.
            Store.CheckOut(notes.MasterId, System.Environment.MachineName, Shell.LocalPath(folder, "notes.txt"));
            string local = Shell.LocalPath(folder, "plan.dwg");
            // Only plan's folder is created and its file written, so plan alone has a local copy
            // with changed content.
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            Store.CheckOut(plan.MasterId, System.Environment.MachineName, local);
            File.WriteAllText(local, "two");
            Shell.Select(Shell.PathOf(folder), "notes.txt", "plan.dwg");
            // OK on the check-in form lets the command go on to the checks that produce the
            // restrictions box.
            Shell.Answer("CheckInForm", f => Shell.Click(f, "m_okButton"));
            string[] shown = AnswerRestrictionsOk();
            Shell.Command("Document.CheckIn");
            Assert.Contains("No file was checked in.", shown[0]);
            // plan had a valid local copy, yet it stays checked out: one file without a copy
            // blocks the whole check-in.
            Assert.True(plan.CheckedOut);
        }

        [Fact]
        public void QueueUpdateView_ProjectFileIsListedAndTheBoxSaysTheOthersWereQueued()
        {
            FolderRec folder = Shell.NewFolder("queuebox");
            FileRec part = Shell.NewFile(folder, "Part1.ipt", "part");
            Shell.NewFile(folder, "Project.ipj", "project");
            Shell.Select(Shell.PathOf(folder), "Part1.ipt", "Project.ipj");
            // This command raises its box as RestrictionsForm rather than the default
            // RestrictionsDialog.
            string[] shown = AnswerRestrictionsOk("RestrictionsForm");
            Shell.Command("Document.QueueUpdateViewJob");
            Assert.Contains("Any jobs for the other files were queued.", shown[0]);
            // The part was still queued: some job carries its latest version id among its
            // parameter values.
            Assert.Contains(Store.Jobs, j => j.Params.Values.Contains(part.Latest.Id.ToString()));
        }

        [Fact]
        public void AddFiles_NameTakenElsewhereWithUniqueNamesAddsNothingAndTheBoxSaysSo()
        {
            FolderRec other = Shell.NewFolder("taken"), folder = Shell.NewFolder("adduniq");
            // The folder id in the name keeps it from clashing with files from other tests in the
            // shared store.
            string name = "same-" + folder.Id + ".ipt";
            Shell.NewFile(other, name, "there");
            string local = Path.Combine(Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "uniq-" + folder.Id)).FullName, name);
            File.WriteAllText(local, "here");
            // Reset in finally, so later tests sharing the store can add files even if an
            // assertion here fails.
            Store.SetSetting("EnforceUniqueFileNames", "true");
            try
            {
                Shell.SelectFolder(Shell.PathOf(folder));
                Shell.Answer("DialogForm", f => Shell.PickFile(f, local));
                // BeginInvoke queues Accept to run after this answer returns, rather than inside
                // it.
                Shell.Answer("AddFilesForm", f => f.BeginInvoke((MethodInvoker)(() => Shell.Accept(f))));
                string[] shown = AnswerRestrictionsOk();
                Shell.Command("Document.AddFiles");
                Assert.Contains("nothing was done", shown[0]);
                Assert.Empty(Store.FilesInFolder(folder.Id));
            }
            finally { Store.SetSetting("EnforceUniqueFileNames", "false"); }
        }

        [Fact]
        public void FolderPreview_SecurityPageIsShownReadOnly()
        {
            FolderRec folder = Shell.NewFolder("roacl");
            Shell.SelectFolder(Shell.PathOf(folder));
            // Filled inside Run and read after it returns.
            bool[] usable = null;
            Shell.Run(() =>
            {
                // Matches both the tab text and a FolderSecurityControl as first child, since
                // other tab pages may carry the same text.
                TabPage page = Shell.All(Shell.Form).OfType<TabPage>().First(t => t.Text == Resource.FileProperty_SecurityTabPage && t.Controls[0] is FolderSecurityControl);
                // The page itself plus every tab page that contains it; each must be selected in
                // turn for the nested page to show.
                var pages = Shell.All(Shell.Form).OfType<TabPage>().Where(p => p.Contains(page) || p == page).ToList();
                pages.ForEach(p => ((TabControl)p.Parent).SelectedTab = p);
                // Add and the permission grid, as a user finds them on the page.
                usable = new[] { Shell.ToolButton(page, b => b.Name == "m_addButton").Enabled,
                    Shell.All(page).OfType<DevExpress.XtraGrid.GridControl>().Single().Enabled };
                // Sets every tab control touched back to its first tab, so later tests start from
                // the default view.
                pages.ForEach(p => ((TabControl)p.Parent).SelectedIndex = 0);
            });
            // Both false: neither the Add button nor the permission grid can be used on this page.
            Assert.Equal(new[] { false, false }, usable);
        }
    }
}
