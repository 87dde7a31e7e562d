// Tests: a check-out the server refuses, as the shell runs the plug-in's Check Out.
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class CheckOutRefusalTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void QuickCheckOut_LockedFileIsListedWithTheServersReason()
        {
            FolderRec folder = Shell.NewFolder("lockedCheckOut");
            FileRec cherry = Shell.NewFile(folder, "cherry.ipt", "c");
            Shell.Select(Shell.PathOf(folder), "cherry.ipt");
            // The lock is set through the plug-in's own lock command, not on the record.
            Shell.Command("Document.FileLock");
            Shell.SelectEntries("cherry.ipt");
            string[] row = null;
            // Only the first row is read: its cells are the file name and the reason the server
            // gave.
            Shell.Answer("RestrictionsDialog", f => { row = Shell.All(f).OfType<ListView>().Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text).ToArray(); Shell.Click(f, "Yes"); });
            Shell.Command("Document.QuickCheckout");
            Assert.Equal(new[] { "cherry.ipt", "cherry.ipt is locked." }, row);
            Assert.False(cherry.CheckedOut);
        }

        [Fact]
        public void GetCheckOutDialog_LockedFileIsReportedWithTheServersReason()
        {
            FolderRec folder = Shell.NewFolder("lockedGetCheckOut");
            FileRec cherry = Shell.NewFile(folder, "cherry.ipt", "c");
            // Here the lock is set straight on the store record before the command runs.
            cherry.Locked = true;
            Shell.Select(Shell.PathOf(folder), "cherry.ipt");
            string text = null;
            // The dialog's single combo box is set to its second entry before the dialog is
            // accepted.
            Shell.Answer("AcquireFilesDialog", f => { Shell.All(f).OfType<ComboBox>().Single().SelectedIndex = 1; Shell.Accept(f); });
            // The dialog is matched by a wildcard name and its text is read from the private field
            // msgbox_text.
            Shell.Answer("*MessageBox*", f => { text = Shell.Field<string>(f, "msgbox_text"); Shell.Click(f, "OK"); });
            Shell.Command("Document.GetCheckout");
            // The message pairs the file name with the server's reason, as in "cherry.ipt:
            // cherry.ipt is locked.".
            Assert.Contains("cherry.ipt: cherry.ipt is locked.", text);
            Assert.False(cherry.CheckedOut);
            // The downloaded copy stays read-only: the file was not checked out.
            Assert.True(new System.IO.FileInfo(Shell.LocalPath(folder, "cherry.ipt")).IsReadOnly);
        }
    }
}
