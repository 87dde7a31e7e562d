// Tests: a Get/Check Out whose check-out the server refuses leaves the downloaded copy read-only.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class RefusedGetTests
    {
        [Fact]
        public void GetCheckOutDialog_RefusedCheckOutLeavesTheLocalCopyReadOnly()
        {
            FolderRec folder = Shell.NewFolder("refusedGet");
            FileRec notes = Shell.NewFile(folder, "notes.txt", "n");
            notes.Locked = true;
            Shell.Select(Shell.PathOf(folder), "notes.txt");
            Shell.Answer("AcquireFilesDialog", f => { Shell.All(f).OfType<ComboBox>().Single().SelectedIndex = 1; Shell.Accept(f); });
            Shell.Answer("*MessageBox*", f => Shell.Click(f, "OK"));
            Shell.Command("Document.GetCheckout");
            string local = Shell.LocalPath(folder, "notes.txt");
            Assert.False(notes.CheckedOut);
            Assert.True(File.Exists(local));
            Assert.True(new FileInfo(local).IsReadOnly);
        }
    }
}
