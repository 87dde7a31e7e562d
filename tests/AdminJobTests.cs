/*
 * Drives Tools > Administration through the Shell helpers and checks what its pages save, mostly
 * by reading settings back from the server store. OnAdminControl registers an answer for the
 * administration form, selects the tab that holds the named page control, and posts the test's
 * action to run after that answer returns. It then clicks Close, which ends the modal run started
 * by ShowAdministration. Dialogs that an action opens are answered by handlers registered before
 * OnAdminControl is called. Tests that change shared server state, such as the trash bin switch or
 * published client settings, put it back afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs behind Tools &gt; Administration: the server-wide settings its pages save, and sharing a view once shared views are on.</summary>
    public class AdminJobTests
    {
        static ServerStore Store => Shell.Store;

        /// <summary>Opens Tools &gt; Administration, does the action on the page control of this type, then closes it.
        /// The action runs after the answer returns, so the dialogs it opens are answered too.</summary>
        internal static void OnAdminControl(string controlType, System.Action<Form, Control> action)
        {
            // The action runs in a posted callback, so an exception there cannot fail the test
            // directly; it is kept here and asserted after Run returns.
            System.Exception error = null;
            Control control = null;
            Shell.Answer("Form", f =>
            {
                // The user clicks the tab of the page that holds the control.
                control = Shell.All(f).Single(c => c.GetType().Name == controlType);
                // Walks up at most nine parents and stays on the first TabPage it meets; the page
                // must lie within nine levels of the control, or the cast fails.
                TabPage page = (TabPage)Enumerable.Range(0, 9).Aggregate(control, (c, i) => c is TabPage ? c : c.Parent);
                ((TabControl)page.Parent).SelectedTab = page;
                f.BeginInvoke((MethodInvoker)(() =>
                {
                    // Close is clicked after a failing action too, so the dialog always ends and
                    // Run can return.
                    try { action(f, control); }
                    catch (System.Exception ex) { error = ex; }
                    Shell.Click(f, "Close");
                }));
            });
            Shell.Run(() => Shell.Form.ShowAdministration());
            Assert.Null(error);
        }

        static void Tick(Control owner, string box, bool on) => Shell.Field<DevExpress.XtraEditors.CheckEdit>(owner, box).Checked = on;

        [Fact]
        public void ShareView_SignedInButNotEntitledStopsAtTheSharedViewsPanel()
        {
            FolderRec folder = Shell.NewFolder("share");
            Shell.NewFile(folder, "plan.dwg", "drawing");
            OnAdminControl("SharedViewsManagementControl", (f, c) => Tick(c, "m_enableSharedViewsCheckBox", true));
            // Hiding the panel first means the visibility assertion below can only pass if
            // ShareView showed it.
            DockPanelUtils.HidePanel(Connectivity.Common.SharedViewsVisibilityCommand.DockPanelId);
            Shell.Select(Store.FolderPath(folder.Id), "plan.dwg");
            // The entitlement check refuses: no name dialog, nothing uploaded, the panel shows the refusal.
            Shell.Command("Document.ShareView");
            Assert.True(DockPanelUtils.IsPanelVisible(Connectivity.Common.SharedViewsVisibilityCommand.DockPanelId));
            // Looks up the panel on the main form by its dock id, not searching children, and
            // reads its text on the UI thread.
            Shell.Run(() => Assert.Contains("not entitled", Shell.Form.Controls.Find(Connectivity.Common.SharedViewsVisibilityCommand.DockPanelId, false).Single().Text));
        }

        [Fact]
        public void AdminTrashBin_SwitchOffAndOnIsSaved()
        {
            // Registered before the run, so the message that switching the trash bin opens is
            // answered OK.
            Shell.AnswerMessage("OK");
            OnAdminControl("TrashBinManagementControl", (f, c) => Tick(c, "m_enableTrashBinCheckBox", false));
            // Compared in lower case, so both "False" and "false" pass.
            Assert.Equal("false", Store.GetSetting("TrashBinEnabled").ToLowerInvariant());
            // Switching it back on checks the other direction and leaves the bin enabled for later
            // tests.
            OnAdminControl("TrashBinManagementControl", (f, c) => Tick(c, "m_enableTrashBinCheckBox", true));
            Assert.Equal("true", Store.GetSetting("TrashBinEnabled").ToLowerInvariant());
        }

        [Fact]
        public void AdminGlobalProperties_DateOnlyMappingIsSaved()
        {
            OnAdminControl("GlobalPropertiesControl", (f, c) => Tick(c, "m_dateOnlyCheckBox", true));
            Assert.Equal("1", Store.GetSetting("Vault.Autodesk.EDM.UpdateProperties.DateMappingOption"));
        }

        [Fact]
        public void AdminFileNaming_PickedSchemeBecomesDefault()
        {
            var files = Connectivity.Services.Document.Files.Instance;
            // A fresh id keeps the names unique, so PickCell cannot hit a scheme left by another
            // test.
            string name = "Drawings-" + Store.NewId();
            files.AddFileNamingScheme(new Connectivity.Services.Document.FileNamingScheme { Name = "Parts-" + Store.NewId(), Prefix = "P" });
            long picked = files.AddFileNamingScheme(new Connectivity.Services.Document.FileNamingScheme { Name = name, Prefix = "D" }).Id;
            // The default is reset before the dialog opens, so only its Default button can make
            // the picked scheme the single default the assertion expects.
            files.SetDefaultFileNamingScheme(-1);
            Shell.Answer("FileNamingSchemeDialog", d =>
            {
                Shell.PickCell(d, name);
                Shell.Click(d, "m_defaultButton");
                Shell.Click(d, "m_closeButton");
            });
            OnAdminControl("FileNamingControl", (f, c) => Shell.Click(c, "m_defineButton"));
            // Exactly one scheme may be default, and it must be the picked one.
            Assert.Equal(new[] { picked }, files.GetAllFileNamingSchemes().Cast<Connectivity.Services.Document.FileNamingScheme>().Where(s => s.IsDefault).Select(s => s.Id));
        }

        [Fact]
        public void AdminDataCard_AddedPropertyIsSavedOnOk()
        {
            var cards = Connectivity.ClientShared.Doc.API.DataCardOptionsManager.Instance;
            // No layout is stored yet: the user takes the default one.
            Shell.AnswerMessage("Yes");
            Shell.Answer("DataCardAdminDialog", d =>
            {
                ListBox available = Shell.Find<ListBox>(d, "m_propertiesListBox");
                available.SelectedIndex = available.FindStringExact("Author");
                Shell.Click(d, "m_addButton");
                Shell.Click(d, "m_okButton");
            });
            OnAdminControl("GlobalPropertiesControl", (f, c) => Shell.Click(c, "m_dataCardAdminButton"));
            // Flattens the property names of all tabs of the first card; Author must be among them
            // after OK.
            Assert.Contains("Author", cards.GetCardsLayoutLibrary(null, false).Cards[0].Tabs.SelectMany(t => t.Properties));
        }

        [Fact]
        public void AdminDataCard_ClosingTheTabNotShownLeavesTheShownTabsPropertiesOutOfTheList()
        {
            // The default-layout question appears only while the first card has no tabs; an
            // earlier test may already have saved a layout.
            if (Connectivity.ClientShared.Doc.API.DataCardOptionsManager.Instance.GetCardsLayoutLibrary(null, false).Cards[0].Tabs.Count == 0)
                Shell.AnswerMessage("Yes");
            string[] available = null;
            Shell.Answer("DataCardAdminDialog", d => d.BeginInvoke((MethodInvoker)(() =>
            {
                var tabs = Shell.Find<DevExpress.XtraTab.XtraTabControl>(d, "m_dataCardPropertiesTabControl");
                ListBox list = Shell.Find<ListBox>(d, "m_propertiesListBox");
                // The user opens a new tab with the add tab, shows it, puts Author on it, then closes the first tab.
                tabs.SelectedTabPage = tabs.TabPages[tabs.TabPages.Count - 1];
                tabs.SelectedTabPage = tabs.TabPages[1];
                list.SelectedIndex = list.FindStringExact("Author");
                Shell.Click(d, "m_addButton");
                // Answers the question that closing the first tab asks.
                Shell.AnswerMessage("Yes");
                // Closing is a left mouse-up 10 pixels inside the right edge of the first tab,
                // vertically centred, sent through the protected OnMouseUp; a tab at (0, 0, 80,
                // 20) gets the point (70, 10).
                System.Drawing.Rectangle first = tabs.GetTabRect(0);
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, first.Right - 10, first.Y + first.Height / 2, 0) });
                // Read before Cancel, so the assertions see the list as the tab close left it.
                available = list.Items.Cast<object>().Select(o => o.ToString()).ToArray();
                // Cancel asks before discarding the change.
                Shell.AnswerMessage("Yes");
                Shell.Click(d, "m_cancelButton");
            })));
            OnAdminControl("GlobalPropertiesControl", (f, c) => Shell.Click(c, "m_dataCardAdminButton"));
            Assert.DoesNotContain("Author", available);
            // Comparing the list with its distinct form fails if any name appears twice.
            Assert.Equal(available.Distinct(), available);
        }

        [Fact]
        public void AdminReports_ChartColorIsSaved()
        {
            Shell.Answer("ColorAssignmentDialog", d => d.BeginInvoke((MethodInvoker)(() =>
            {
                // Add asks for the colour; the new row's chart name is typed in place.
                Shell.Click(d, "Add");
                DataGridView grid = Shell.All(d).OfType<DataGridView>().Single();
                // The cell editor opened by Add takes the chart name, and EndEdit commits it to
                // the row.
                grid.EditingControl.Text = "Status";
                grid.EndEdit();
                Shell.Click(d, Resource.Ok);
            })));
            Shell.Answer("DialogForm", f => Shell.Click(f, "OK"));
            OnAdminControl("ReportManagementControl", (f, c) => Shell.Click(c, "m_commandsButton"));
            // Only the start is checked: the typed chart name followed by "||".
            Assert.StartsWith("Status||", Store.GetSetting("ReportChartColorAssignments"));
        }

        [Fact]
        public void AdminClientConfiguration_PublishedLocalSettingsReachTheServer()
        {
            Shell.Answer("ManageDistributedConfigurationsDialog", d =>
            {
                Shell.Click(d, "Publish local settings");
                Shell.Click(d, "Close");
            });
            OnAdminControl("ManageDistribOptionsControl", (f, c) => Shell.Click(c, "m_manageDistribOptionsButton"));
            var client = new VaultClientDistributedConfigurationConnector();
            // At least one local item is required, so the Assert.All below cannot pass on an empty
            // list.
            Assert.NotEmpty(client.GetLocalItems());
            // Each local value (null counted as empty) must equal the server setting "DC.<group
            // id>.<key>"; with group G and key K that is "DC.G.K".
            try { Assert.All(client.GetLocalItems(), i => Assert.Equal(i.Value ?? "", Store.GetSetting("DC." + client.GroupId + "." + i.Key))); }
            // Withdrawn again, so later sign-ins in other tests are not asked to take the server's values.
            finally { foreach (var i in client.GetLocalItems()) Store.SetSetting("DC." + client.GroupId + "." + i.Key, null); }
        }

        [Fact]
        public void AdminBreakLinks_OneClickOnTheCheckBoxTogglesIt()
        {
            object before = null, after = null;
            Shell.Answer("CommandsDialog", d =>
            {
                DevExpress.XtraGrid.GridControl grid = Shell.All(d).OfType<DevExpress.XtraGrid.GridControl>().Single();
                var view = (DevExpress.XtraGrid.Views.Base.ColumnView)grid.MainView;
                before = view.GetRowCellValue(0, "BreakLinks");
                // The user clicks the first row's Breaks links box: the window gets a press and a release there.
                var cell = grid.GetCellDisplayRectangle(grid.Columns.Cast<DataGridViewColumn>().Single(c => (c.Tag as DevExpress.XtraGrid.Columns.GridColumn)?.FieldName == "BreakLinks").Index, 0, false);
                MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                // Sends a press (with the left-button flag 1) and then a release. The point is
                // packed as y in the high 16 bits and x in the low 16 bits: a cell at (40, 20, 60,
                // 20) gives x 70 and y 30, which is (30 << 16) | 70.
                foreach (int msg in new[] { 0x201, 0x202 })
                    wndProc.Invoke(grid, new object[] { Message.Create(grid.Handle, msg, (System.IntPtr)(msg == 0x201 ? 1 : 0), (System.IntPtr)((cell.Y + cell.Height / 2) << 16 | (cell.X + cell.Width / 2))) });
                after = view.GetRowCellValue(0, "BreakLinks");
                // Cancel leaves the stored commands as they were; only the in-grid value read
                // above is asserted.
                Shell.Click(d, "Cancel");
            });
            OnAdminControl("VisualizationManagementControl", (f, c) => Shell.Click(c, "m_commandsButton"));
            // The value before must be a bool, and a single click must flip it.
            Assert.Equal(!(bool)before, after);
        }
    }
}
