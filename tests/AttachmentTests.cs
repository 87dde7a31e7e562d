using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The attachments job: the file is checked out, files are attached and detached, and it is checked back in with them.</summary>
    public class AttachmentTests
    {
        static ServerStore Store => Shell.Store;

        static T First<T>(Control owner) where T : Control
            => owner.Controls.OfType<T>().FirstOrDefault() ?? owner.Controls.Cast<Control>().Select(First<T>).FirstOrDefault(c => c != null);

        /// <summary>In the select-file dialog, selects the named entries of the shown folder and clicks its action button.</summary>
        static void Pick(Form dialog, params string[] names)
        {
            foreach (ListViewItem item in First<ListView>(dialog).Items) item.Selected = names.Contains(item.Text);
            ((IButtonControl)dialog.AcceptButton).PerformClick();
        }

        /// <summary>Clicks the grid row that shows the named file in the attachments dialog.</summary>
        static void SelectRow(Form form, string name)
        {
            DataGridView grid = Shell.Find<DataGridView>(form, "m_gridAttachments");
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells.Cast<DataGridViewCell>().Any(c => c.FormattedValue as string == name)).Selected = true;
        }

        [Fact]
        public void Attachments_AttachTwoDetachOne_FileIsCheckedInWithTheOtherAttached()
        {
            FolderRec folder = Shell.NewFolder("attach");
            FileRec part = Shell.NewFile(folder, "part.txt", "part");
            Shell.NewFile(folder, "spec.txt", "spec");
            FileRec notes = Shell.NewFile(folder, "notes.txt", "notes");
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            Shell.Answer("SelectEntityDialog", d => Pick(d, "spec.txt", "notes.txt"));
            System.Exception error = null;
            // Attach opens the select dialog on top: the clicks run after this answer returns, so that dialog gets its answer.
            Shell.Answer("AttachmentsForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Shell.Click(f, "m_buttonAttach");
                    // The grid shows the plug-in's attachments layout, filled by the file version provider: each attached file's name, version, creator, check-in date and comment.
                    DataGridView grid = Shell.Find<DataGridView>(f, "m_gridAttachments");
                    Assert.Equal(new[] { "Name", "Version", "CreateUserName", "CheckInDate", "Comment" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText));
                    Assert.All(grid.Rows.Cast<DataGridViewRow>(), r => Assert.Equal(new object[] { "1", Store.CurrentUser.Name }, new[] { r.Cells[1].FormattedValue, r.Cells[2].FormattedValue }));
                    SelectRow(f, "spec.txt");
                    Shell.Click(f, "m_buttonDetach");
                    Shell.Click(f, "m_buttonOK");
                }
                catch (System.Exception ex) { error = ex; f.Close(); }
            })));
            Shell.Command("Document.Attachments");
            Assert.Null(error);
            Assert.False(part.CheckedOut);
            Assert.Equal(2, part.Versions.Count);
            DependencyRec attached = Assert.Single(Store.ChildrenOf(part.Latest.Id, true));
            Assert.Equal(notes.MasterId, Store.GetVersion(attached.ChildVersionId).MasterId);
        }

        [Fact]
        public void Attachments_DetachIsOfferedForTheRowSelectedAfterAttaching()
        {
            FolderRec folder = Shell.NewFolder("attachsel");
            Shell.NewFile(folder, "part.txt", "part");
            Shell.NewFile(folder, "spec.txt", "spec");
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            Shell.Answer("SelectEntityDialog", d => Pick(d, "spec.txt"));
            bool detachEnabled = false;
            Shell.Answer("AttachmentsForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Click(f, "m_buttonAttach");
                detachEnabled = Shell.Find<Control>(f, "m_buttonDetach").Enabled;
                Shell.Click(f, "m_buttonCancel");
            })));
            Shell.Command("Document.Attachments");
            Assert.True(detachEnabled);
        }
    }
}
