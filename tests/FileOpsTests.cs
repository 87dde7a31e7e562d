/*
 * Runs three commands through Shell against the stub server: Send To Mail on a part that an
 * assembly uses, two Get / Check Out runs where the second empties the path typed in the first,
 * and Quick Check Out on a part that uses another file. Each test makes files in the store,
 * selects them in the window and answers the dialog the command opens. It then checks the dialog's
 * text, the local files or the checkout flags.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Send To Mail, Get / Check Out and the quick Check Out over files that use others.</summary>
    public class FileOpsTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void SendToMail_ThePartGoesWithoutTheAssemblyThatUsesIt()
        {
            FolderRec folder = Shell.NewFolder("mailpart");
            FileRec assembly = Shell.NewFile(folder, "top.iam", "assembly");
            FileRec part = Shell.NewFile(folder, "leaf.ipt", "part");
            // The assembly's latest version now uses the part's, so the mail must not pull in the
            // parent of the selected part.
            Store.AddDependency(assembly.Latest.Id, part.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "leaf.ipt");
            // No opener on PATH: the user is told the files to attach by hand.
            string listed = null;
            Shell.Answer("MessageDialog", m => { listed = Shell.TextOf(m); Shell.Click(m, "OK"); });
            Shell.Command("Document.SendTo");
            Assert.Contains("leaf.ipt", listed);
            Assert.DoesNotContain("top.iam", listed);
        }

        [Fact]
        public void GetCheckout_AnEmptiedLocalPathGivesTheWorkingFolderAgain()
        {
            FolderRec folder = Shell.NewFolder("getpath");
            Shell.NewFile(folder, "plan.txt", "plan");
            Shell.NewFile(folder, "cherry.txt", "cherry");
            // A sibling of the working folder with an "-elsewhere" suffix, so the first file lands
            // outside the usual place.
            string elsewhere = Path.Combine(Shell.WorkingFolder + "-elsewhere", folder.Name);
            Shell.Select(Shell.PathOf(folder), "plan.txt");
            Shell.Answer("AcquireFilesDialog", f => { Shell.All(f).OfType<TextBox>().Single().Text = elsewhere; Shell.Accept(f); });
            Shell.Command("Document.GetCheckout");
            // The dialog opens with the path kept from the last time; the user empties it.
            Shell.Select(Shell.PathOf(folder), "cherry.txt");
            Shell.Answer("AcquireFilesDialog", f => { Shell.All(f).OfType<TextBox>().Single().Text = ""; Shell.Accept(f); });
            Shell.Command("Document.GetCheckout");
            // plan.txt is still where the first run put it, and cherry.txt is at the
            // working-folder path, so the emptied box did not reuse "elsewhere".
            Assert.Equal("plan", File.ReadAllText(Path.Combine(elsewhere, "plan.txt")));
            Assert.Equal("cherry", File.ReadAllText(Shell.LocalPath(folder, "cherry.txt")));
        }

        [Fact]
        public void QuickCheckOut_ChecksOutTheSelectedFileOnly()
        {
            FolderRec folder = Shell.NewFolder("quick");
            FileRec part = Shell.NewFile(folder, "Part2.ipt", "part");
            FileRec sub = Shell.NewFile(folder, "Sub.ipt", "sub");
            // Part2 uses Sub, yet only Part2 may end up checked out.
            Store.AddDependency(part.Latest.Id, sub.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "Part2.ipt");
            Shell.Command("Document.QuickCheckout");
            Assert.True(part.CheckedOut);
            Assert.False(sub.CheckedOut);
        }
    }
}
