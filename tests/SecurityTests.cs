/*
 * Checks the security grids, reading them through DevExpress column views by column caption. On
 * the file properties form, the stored rights must show and an added user must be stored. The
 * effective tab must show the rights an added user gets. In the main pane, the preview's security
 * tab must list the entries held on the server, including changes made after it was first shown.
 */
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
            Store.SetAcl(-file.MasterId, new List<AceRec> { new AceRec { UserGroupId = Store.AdminGroup.Id, IsGroup = true, Read = true, Write = false, Delete = null, Download = false } });
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            string[] shown = null;
            Exception error = null;
            Shell.Answer("FilePropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    TabControl tabs = Shell.Find<TabControl>(f, "m_tabs");
                    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Controls[0] is FileSecurityControl);
                    DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.GridOf(tabs.SelectedTab);
                    // Row 0 is the admin group's entry, read before Add puts more rows in the
                    // grid.
                    shown = new[] { "Read", "Modify", "Delete", "Download" }.Select(c => view.GetRowCellDisplayText(0, c)).ToArray();
                    Shell.ToolButton(tabs.SelectedTab, b => b.Name == "m_addButton").PerformClick();
                    // The added user is given Modify and denied Download in the grid before OK.
                    int row = Enumerable.Range(0, view.RowCount).Single(r => view.GetRowCellDisplayText(r, "Name") == Store.CurrentUser.Name);
                    ((Connectivity.Request.Foundation.Currency.AceWrapper)view.GetRow(row)).Modify = "Allow";
                    ((Connectivity.Request.Foundation.Currency.AceWrapper)view.GetRow(row)).Download = "Deny";
                    // As the grid's permission editor reports a picked value.
                    UserAndGroupControl grid = Shell.All(tabs.SelectedTab).OfType<UserAndGroupControl>().Single(c => c.Visible);
                    // The private handler is called through reflection with a null sender.
                    typeof(UserAndGroupControl).GetMethod("OnRepositoryItemComboBox_EditValueChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { null, EventArgs.Empty });
                    Shell.Click(f, "OK");
                }
                catch (Exception ex) { error = ex; f.Close(); }
            })));
            Shell.AnswerAddUsersWithCurrentUser();
            Shell.Command("Document.Properties");
            Assert.Null(error);
            Assert.Equal(new[] { "Allow", "Deny", "", "Deny" }, shown); // delete not set
            // The stored entry is for the user itself, not a group; Modify set in the grid arrives
            // as Write on the server entry.
            Assert.Contains(Store.GetAcl(-file.MasterId), a => a.UserGroupId == Store.CurrentUser.Id && !a.IsGroup && a.Read == true && a.Write == true && a.Download == false);
        }

        [Fact]
        public void FileSecurity_EffectiveTabShowsTheRightsAnAddedUserHasThroughTheFilesList()
        {
            FolderRec folder = Shell.NewFolder("effective");
            FileRec file = Shell.NewFile(folder, "part.txt", "x");
            // With Read and Delete allowed and Write denied, the effective row reads Allow, Deny,
            // Allow.
            Store.SetAcl(-file.MasterId, new List<AceRec> { new AceRec { UserGroupId = Store.AdminGroup.Id, IsGroup = true, Read = true, Write = false, Delete = true } });
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            string[] shown = null;
            Exception error = null;
            Shell.Answer("FilePropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Control tab = Shell.All(f).OfType<EntityEffectiveSecurityControl>().Single();
                    Shell.Find<TabControl>(f, "m_tabs").SelectedTab = (TabPage)tab.Parent;
                    Shell.ToolButton(tab, b => b.Name == "m_addButton").PerformClick();
                    DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.GridOf(tab);
                    // Row 0 is read after Add.
                    shown = new[] { "Read", "Modify", "Delete" }.Select(c => view.GetRowCellDisplayText(0, c)).ToArray();
                }
                catch (Exception ex) { error = ex; }
                f.Close();
            })));
            Shell.AnswerAddUsersWithCurrentUser();
            Shell.Command("Document.Properties");
            Assert.Null(error);
            Assert.Equal(new[] { "Allow", "Deny", "Allow" }, shown);
        }
        /// <summary>The names in the security grid of the main pane's preview tab with this title, the tab selected as a user clicks it.</summary>
        static string[] PreviewSecurityNames(string title)
        {
            string[] names = null;
            Shell.Run(() =>
            {
                // Matched by title and by an EntitySecurityControl on the tab, as other tabs may
                // share the title.
                TabPage page = Shell.All(Shell.Form).OfType<TabPage>().First(t => t.Text == title && t.Controls[0] is EntitySecurityControl);
                // The preview's own tab first, then its security page; then back to the first pages, which the next selection opens on.
                List<TabPage> pages = Shell.All(Shell.Form).OfType<TabPage>().Where(p => p.Contains(page) || p == page).ToList();
                pages.ForEach(p => ((TabControl)p.Parent).SelectedTab = p);
                // The grid's main view is cast to a column view so cells can be read by column
                // name.
                DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.All(page).OfType<DevExpress.XtraGrid.GridControl>().Single().MainView as DevExpress.XtraGrid.Views.Base.ColumnView;
                // One name per grid row, in grid order.
                names = Enumerable.Range(0, view.RowCount).Select(r => view.GetRowCellDisplayText(r, "Name")).ToArray();
                pages.ForEach(p => ((TabControl)p.Parent).SelectedIndex = 0);
            });
            return names;
        }

        [Fact]
        public void CustomObjectPreview_SecurityTabShowsTheServersList()
        {
            EntityClassRec pumps = Shell.NewEntityClass("Pump", "P-1");
            Shell.SignInAgain();
            Shell.SelectNode(pumps.PluralName);
            Shell.ClickRow("P-1");
            // A new custom object's list holds the admin group alone.
            Assert.Equal(new[] { Store.AdminGroup.Name }, PreviewSecurityNames(Resource.CustomEntityProperty_SecurityTabPage));
        }

        [Fact]
        public void FolderPreview_SecurityTabShowsTheListChangedSinceItWasShown()
        {
            FolderRec folder = Shell.NewFolder("secured");
            Shell.SelectFolder(Shell.PathOf(folder));
            Assert.Equal(new[] { Store.AdminGroup.Name }, PreviewSecurityNames(Resource.FileProperty_SecurityTabPage));
            // As the Properties dialog commits a changed list.
            Store.SetAcl(folder.Id, new List<AceRec> { new AceRec { UserGroupId = Store.CurrentUser.Id, IsGroup = false, Read = true } });
            // Selecting the folder again, after the list has changed, makes the preview show it
            // anew.
            Shell.SelectFolder(Shell.PathOf(folder));
            Assert.Equal(new[] { Store.CurrentUser.Name }, PreviewSecurityNames(Resource.FileProperty_SecurityTabPage));
        }
    }
}
