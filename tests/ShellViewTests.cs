/*
 * Drives the running shell window the way a user would, then checks both what its views show and
 * what reached the store behind it. Each test creates folders and files through Shell and Store,
 * selects a node or entry, and then either inspects controls inside Shell.Run or answers a dialog.
 * Dialog handlers are registered with Shell.Answer before the command or click that opens the
 * dialog. All tests share one form and one store, and the named orderer fixes the order they run
 * in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs that go through the shell's views: the grids the plug-in fills, the selection in them, the tabs of the selection.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class ShellViewTests
    {
        static ServerStore Store => Shell.Store;
        /// <summary>
        /// Searches every TabControl on the form and returns the first page whose Text matches
        /// exactly, or null when none does; if two pages share a title, the earlier one found wins.
        /// </summary>
        static TabPage Tab(string text) => Shell.All(Shell.Form).OfType<TabControl>().SelectMany(t => t.TabPages.Cast<TabPage>()).FirstOrDefault(t => t.Text == text);

        [Fact]
        public void FolderPreview_TheFolderTabShowsItsSecurityPage()
        {
            FolderRec folder = Shell.NewFolder("preview");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Run(() =>
            {
                // The folder's preview page is titled with the folder's own name, so a missing
                // page fails the NotNull check before the cast that follows.
                TabPage preview = Tab(folder.Name);
                Assert.NotNull(preview);
                ((TabControl)preview.Parent).SelectedTab = preview;
                // Passes if the security control holds either a control labelled "Administrators"
                // or a DataGridView anywhere beneath it, so either rendering of the access list is
                // accepted.
                Assert.Contains(Shell.All(preview), c => c is FolderSecurityControl && Shell.All(c).Any(g => g.Text == "Administrators" || g is DataGridView));
            });
        }

        [Fact]
        public void FolderPreview_SelectedTabNoLongerRegisteredLeavesTheNextTabShowingEachFolder()
        {
            // All three folders share a prefix; only the third gets its own ACL, with a single
            // read entry for the current user.
            FolderRec first = Shell.NewFolder("tabgone"), second = Shell.NewFolder("tabgone"), third = Shell.NewFolder("tabgone");
            Store.SetAcl(third.Id, new List<AceRec> { new AceRec { UserGroupId = Store.CurrentUser.Id, IsGroup = false, Read = true } });
            // A tab registered in front of the folder's security tab, as another plug-in may, picked and then taken off again.
            TabPageDescription extra = new TabPageDescription("Folder.Extra", typeof(FolderSecurityControl));
            // Index 0 puts the extra page ahead of the security page, which is why the folder's
            // inner tab control is expected to hold 2 pages.
            TabManager.InsertPage(typeof(Connectivity.Services.Document.Folder), extra, 0);
            try
            {
                Shell.SelectFolder(Shell.PathOf(first));
                Shell.Run(() =>
                {
                    DevExpress.XtraTab.XtraTabControl tabs = Shell.All(Tab(first.Name)).OfType<DevExpress.XtraTab.XtraTabControl>().Single();
                    Assert.Equal(2, tabs.TabPages.Count);
                    // Selects the extra page, so that after the RemovePage call below, the
                    // selected inner tab is one that is no longer registered.
                    tabs.SelectedTabPageIndex = 0;
                });
                TabManager.RemovePage(typeof(Connectivity.Services.Document.Folder), extra);
                // Moving through the second folder and then the third rebuilds the preview after
                // the removal. The third folder must then show 1 page, with the security grid
                // selected.
                Shell.SelectFolder(Shell.PathOf(second));
                Shell.SelectFolder(Shell.PathOf(third));
                Shell.Run(() =>
                {
                    TabPage preview = Tab(third.Name);
                    ((TabControl)preview.Parent).SelectedTab = preview;
                    DevExpress.XtraTab.XtraTabControl tabs = Shell.All(preview).OfType<DevExpress.XtraTab.XtraTabControl>().Single();
                    Assert.Equal(1, tabs.TabPages.Count);
                    DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.All(tabs.SelectedTabPage).OfType<DevExpress.XtraGrid.GridControl>().Single().MainView as DevExpress.XtraGrid.Views.Base.ColumnView;
                    // Compares the grid's Name column to a one-element array, so it must hold
                    // exactly one row: the current user from the ACL set above.
                    Assert.Equal(new[] { Store.CurrentUser.Name }, Enumerable.Range(0, view.RowCount).Select(r => view.GetRowCellDisplayText(r, "Name")));
                });
            }
            finally { TabManager.RemovePage(typeof(Connectivity.Services.Document.Folder), extra); }
        }

        [Fact]
        public void TrashBin_ClickedRowOfItsGridIsRestored()
        {
            FolderRec folder = Shell.NewFolder("trashgrid");
            // The folder id in the name keeps this file's row distinct from others left in the
            // shared trash bin.
            FileRec file = Shell.NewFile(folder, "listed-" + folder.Id + ".txt", "x");
            Store.DeleteFile(file.MasterId);
            Shell.SelectNode("Trash Bin");
            Shell.Run(() =>
            {
                var view = Shell.GridOf(Shell.Form.ViewControl);
                // First throws if no row has the file's name, so this line also checks that the
                // deleted file is listed.
                int row = Enumerable.Range(0, view.RowCount).First(h => view.GetRowCellDisplayText(h, "Name") == file.Name);
                Assert.Equal(Store.CurrentUser.Name, view.GetRowCellDisplayText(row, "DeletedBy"));
            });
            // The click happens outside Run. Restore then acts on the row that click selected, and
            // the test ends by reading the file's Deleted flag.
            Shell.ClickRow(file.Name);
            Shell.Command("TrashBin.RestoreFile");
            Assert.False(file.Deleted);
        }

        [Fact]
        public void TrashBin_RightPressOnASelectedRowKeepsBothRowsForRestore()
        {
            FolderRec folder = Shell.NewFolder("trashtwo");
            FileRec one = Shell.NewFile(folder, "one-" + folder.Id + ".txt", "x"), two = Shell.NewFile(folder, "two-" + folder.Id + ".txt", "x");
            Store.DeleteFile(one.MasterId);
            Store.DeleteFile(two.MasterId);
            Shell.SelectNode("Trash Bin");
            Shell.ClickRow(one.Name);
            Shell.Run(() =>
            {
                var view = Shell.GridOf(Shell.Form.ViewControl);
                // Adds the second file's row to a selection that already holds the row clicked
                // above.
                view.SelectRow(Enumerable.Range(0, view.RowCount).First(h => view.GetRowCellDisplayText(h, "Name") == two.Name));
                DataGridView grid = (DataGridView)view.GridControl;
                // Takes the rectangle of column 1 in a selected row; the +2 offsets below keep the
                // press point inside that cell.
                System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(1, grid.SelectedRows[0].Index, false);
                // OnMouseDown is protected, so reflection raises a right press directly. After it,
                // both rows must still be selected for restore to return both files.
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 2, cell.Y + 2, 0) });
            });
            Shell.Command("TrashBin.RestoreFile");
            Assert.False(one.Deleted);
            Assert.False(two.Deleted);
        }

        [Fact]
        public void RenameWizard_NameTypedInTheNamesGridIsGivenToTheFile()
        {
            FolderRec folder = Shell.NewFolder("renamegrid");
            FileRec file = Shell.NewFile(folder, "old.txt", "x");
            Shell.Select(Shell.PathOf(folder), "old.txt");
            Shell.Answer("ThemedWizardDialog", f =>
            {
                // Presses Next until the current page's type name is RenameWizardGenerateName, at
                // most 3 times, so a page that never appears cannot loop forever.
                for (int i = 0; i < 3 && f.GetType().GetProperty("CurrentPage").GetValue(f).GetType().Name != "RenameWizardGenerateName"; i++) Shell.Click(f, "Next >");
                Shell.TypeInCell(Shell.GridOf(f), 0, "NewName", "fresh");
                Shell.Click(f, "Next >");
            });
            // The results page renames; its only button left closes the wizard.
            Shell.Answer("ThemedWizardDialog", f => Shell.Click(f, Resource.renameOKButtonLabel));
            Shell.Command("Document.Rename");
            // Only "fresh" was typed, yet "fresh.txt" is expected, so the wizard must keep the
            // original extension.
            Assert.Equal("fresh.txt", Store.GetFile(file.MasterId).Name);
        }

        [Fact]
        public void Tabs_FileShowsItsPropertiesAndSecurity_FolderItsSecurity()
        {
            FolderRec folder = Shell.NewFolder("tabs");
            Shell.NewFile(folder, "shown.txt", "x");
            Shell.SelectFolder(Shell.PathOf(folder));
            // Even with only a folder selected, the pane shows a security tab.
            Shell.Run(() => Assert.NotNull(Tab(Resource.FileProperty_SecurityTabPage)));
            Shell.SelectEntries("shown.txt");
            Shell.Run(() =>
            {
                Assert.False(Tab(Resource.FileProperty_SecurityTabPage).Controls[0].Enabled, "The pane's security tab takes edits it never commits");
                TabPage general = Tab(Resource.FileProperty_GeneralTabPage);
                ((TabControl)general.Parent).SelectedTab = general;
                // Single fails unless the general tab holds exactly one ListView.
                ListView values = Shell.All(general).OfType<ListView>().Single();
                // SubItems[1] is the value column; both the file name and its folder path must
                // appear among the values.
                Assert.Contains(values.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "shown.txt");
                Assert.Contains(values.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == Shell.PathOf(folder));
            });
        }

        [Fact]
        public void EditProperties_ValueTypedFromThePropertiesPanelReachesTheServer()
        {
            FolderRec folder = Shell.NewFolder("editprops");
            FileRec file = Shell.NewFile(folder, "plate.txt", "x");
            Shell.Select(Shell.PathOf(folder), "plate.txt");
            Shell.Answer("Form", f =>
            {
                DataGridView grid = Shell.Find<DataGridView>(f, "m_propertyGrid");
                grid.CurrentCell = grid.Rows[0].Cells["Title"];
                // BeginEdit, setting the editor text and EndEdit together commit the cell; EndEdit
                // returning true means the grid accepted the value.
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Plate";
                Assert.True(grid.EndEdit());
                Shell.Click(f, "m_okButton");
            });
            // The second Form answered is the results window; row 0 must report Success as the
            // boxed value true before Close.
            Shell.Answer("Form", f =>
            {
                DataGridView results = Shell.Find<DataGridView>(f, "m_resultsGrid");
                Assert.Equal(true, results.Rows[0].Cells["Success"].Value);
                Shell.Click(f, "Close");
            });
            // Clicking the pane's edit button opens both forms answered above, in that order.
            Shell.Run(() => Shell.Click(Tab("Properties"), "m_editPropertiesButton"));
            // Looks up the property definition's id by its system name, then reads that property
            // on the file's latest version.
            long title = Store.PropDefs.Values.First(p => p.SysName == "Title").Id;
            Assert.Equal("Plate", Store.GetProperty(Store.GetFile(file.MasterId).Latest.Id, title));
        }

        [Fact]
        public void SignOut_TheWindowShowsNothingAndOffersNoNewFolder()
        {
            FolderRec folder = Shell.NewFolder("signedout");
            Shell.NewFile(folder, "part.txt", "x");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            try
            {
                Shell.MenuItem("File", "Sign Out");
                Shell.Run(() =>
                {
                    Assert.Empty(((ListView)Shell.Form.ViewControl).Items);
                    // Only tab pages whose grandparent is the navigation bar may remain once
                    // signed out.
                    Assert.Empty(Shell.All(Shell.Form).OfType<TabPage>().Where(t => !(t.Parent.Parent is Connectivity.Explorer.Framework.ExplorerNavBarControl)));
                    Assert.Equal(Connectivity.Explorer.Framework.ExplorerApp.Application.Title, Shell.Form.Text);
                });
                // Signed out, the create-folder command must be disabled.
                Assert.False(Shell.State("Document.CreateFolder").Enabled, "New Folder is offered while signed out");
            }
            finally { Shell.MenuItem("File", "Sign In"); }
        }

        [Fact]
        public void DeletePermanently_FileWhoseViewIsInTheBinGoesWithItsViewAndLeavesTheList()
        {
            FolderRec folder = Shell.NewFolder("purgeview");
            FileRec part = Shell.NewFile(folder, "part-" + folder.Id + ".ipt", "p");
            Shell.Select(Shell.PathOf(folder), part.Name);
            // Creating the view adds one child under the part's latest version; Single below
            // requires exactly one.
            Shell.Command("Document.UpdateView");
            FileRec view = Store.FileOfVersion(Store.ChildrenOf(part.Latest.Id, true).Single().ChildVersionId);
            Shell.Select(Shell.PathOf(folder), part.Name);
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Command("Delete");
            // A second file deleted straight through the store stays in the bin, so the list can
            // be checked for what remains after the purge.
            Store.DeleteFile(Shell.NewFile(folder, "kept-" + folder.Id + ".txt", "k").MasterId);
            Shell.SelectNode("Trash Bin");
            Shell.ClickRow(part.Name);
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Command("TrashBin.PermanentlyDeleteFile");
            // Both master ids must be gone from the store: the part and its view.
            Assert.False(Store.Files.ContainsKey(part.MasterId) || Store.Files.ContainsKey(view.MasterId));
            Shell.Run(() =>
            {
                var grid = Shell.GridOf(Shell.Form.ViewControl);
                var names = Enumerable.Range(0, grid.RowCount).Select(h => grid.GetRowCellDisplayText(h, "Name")).ToList();
                // The failure message lists every name, to show what the bin displayed instead.
                Assert.True(names.Contains("kept-" + folder.Id + ".txt") && !names.Contains(part.Name), string.Join(", ", names));
            });
        }
    }
}
