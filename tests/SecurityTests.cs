using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Security tabs: the rights an entry has on the server, and entries added there.</summary>
    public class SecurityTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void FileSecurity_GridShowsServerRightsAndAddedUserReachesServer()
        {
            FolderRec folder = Shell.NewFolder("security");
            FileRec file = Shell.NewFile(folder, "part.txt", "x");
            // The file's override list (the server keeps it under the negated master id).
            Store.SetAcl(-file.MasterId, new List<AceRec> { new AceRec { UserGroupId = Store.AdminGroup.Id, IsGroup = true, Read = true, Write = false, Delete = true } });
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            string[] shown = null;
            Exception error = null;
            Shell.Answer("FilePropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    TabControl tabs = Shell.Find<TabControl>(f, "m_tabs");
                    tabs.SelectedIndex = tabs.TabPages.Count - 1;
                    DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.GridOf(f);
                    shown = new[] { "Read", "Modify", "Delete" }.Select(c => view.GetRowCellDisplayText(0, c)).ToArray();
                    Shell.All(f).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Name == "m_addButton").PerformClick();
                    // The added user is given Modify in the grid before OK.
                    int row = Enumerable.Range(0, view.RowCount).Single(r => view.GetRowCellDisplayText(r, "Name") == Store.CurrentUser.Name);
                    ((Connectivity.Request.Foundation.Currency.AceWrapper)view.GetRow(row)).Modify = "Allow";
                    // As the grid's permission editor reports a picked value.
                    UserAndGroupControl grid = Shell.All(f).OfType<UserAndGroupControl>().Single(c => c.Visible);
                    typeof(UserAndGroupControl).GetMethod("OnRepositoryItemComboBox_EditValueChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { null, EventArgs.Empty });
                    Shell.Click(f, "OK");
                }
                catch (Exception ex) { error = ex; f.Close(); }
            })));
            Shell.Answer("AddUsersForm", f =>
            {
                CheckedListBox list = Shell.All(f).OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.Cast<User.IAccessObject>().ToList().FindIndex(o => o.Id == Store.CurrentUser.Id && !o.IsGroup), true);
                Shell.Click(f, "OK");
            });
            Shell.Command("Document.Properties");
            Assert.Null(error);
            Assert.Equal(new[] { "Allow", "Deny", "Allow" }, shown);
            Assert.Contains(Store.GetAcl(-file.MasterId), a => a.UserGroupId == Store.CurrentUser.Id && !a.IsGroup && a.Read && a.Write);
        }
    }
}
