/*
 * Exercises screens built from the plug-in's resources through the running shell: file and folder
 * preview tabs, the labels, options and admin dialogs, the check-in dialog, and a scan of the
 * resource strings. Each test seeds the stub server with folders, files, versions, labels or
 * settings, then selects something in the main window. It reads controls either inside Shell.Run
 * or from a dialog answer queued before the command or menu item that opens the dialog. Tests that
 * change a shared setting put it back in a finally block, and the ByName orderer sets the order
 * the tests run in.
 */
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs that pass the screens built from the plug-in's resources: each screen shows, lists and can be used from the shell's start.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class ResourceTests
    {
        static ServerStore Store => Shell.Store;

        /// <summary>The tab page of the main window with this title, and its control.</summary>
        internal static Control Tab(string title)
        {
            // Searches every TabControl in the main window, on the UI thread, for the first page
            // with exactly this title; Single then requires that page to hold exactly one control,
            // which is returned.
            TabPage page = null;
            Shell.Run(() => page = Shell.All(Shell.Form).OfType<TabControl>()
                .SelectMany(t => t.TabPages.Cast<TabPage>()).FirstOrDefault(p => p.Text == title));
            Assert.True(page != null, "No tab " + title);
            return page.Controls.Cast<Control>().Single();
        }

        [Fact]
        public void FileTabs_VersionsUsesAndWhereUsedShowForSelectedFile()
        {
            FolderRec folder = Shell.NewFolder("tabs");
            FileRec file = Shell.NewFile(folder, "part.txt", "one");
            // Checking out and checking in new content makes a second version, so Versions reads 2
            // while Uses and Where Used read 0 with no dependencies.
            Store.CheckOut(file.MasterId, System.Environment.MachineName, null);
            Store.CheckIn(file.MasterId, System.Text.Encoding.UTF8.GetBytes("two"), "second");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Assert.Equal("2", Shell.Find<Label>(Tab(Resource.IDS_FILEPREVIEWTAB_VERSIONS), "m_labelNumVersionsValue").Text);
            Assert.Equal("0", Shell.Find<Label>(Tab(Resource.IDS_FILEPREVIEWTAB_USES), "m_labelDirectChildrenValue").Text);
            Assert.Equal("0", Shell.Find<Label>(Tab(Resource.IDS_FILEPREVIEWTAB_WHEREUSED), "m_labelDirectParentsValue").Text);
        }

        [Fact]
        public void FileTabs_VersionsTabComparesTheLocalCopyAndListsOneVersionARevisionUntilAllAreAsked()
        {
            FolderRec folder = Shell.NewFolder("history");
            FileRec file = Shell.NewFile(folder, "part.txt", "one");
            Store.CheckOut(file.MasterId, System.Environment.MachineName, null);
            Store.CheckIn(file.MasterId, System.Text.Encoding.UTF8.GetBytes("two"), "second");
            // Both versions get the same Revision value "A", so they fall in one revision; the tab
            // lists only the latest, version 2, until Show all versions is ticked.
            foreach (VersionRec version in file.Versions)
                version.Props[Store.FindPropDef("Revision").Id] = "A";
            // The local copy holds "one", the first version's content, so the tab reports it as
            // the same as version 1.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Shell.LocalPath(folder, "part.txt")));
            System.IO.File.WriteAllText(Shell.LocalPath(folder, "part.txt"), "one");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Control tab = Tab(Resource.IDS_FILEPREVIEWTAB_VERSIONS);
            ListView list = Shell.All(tab).OfType<ListView>().Single();
            Assert.Equal("Local file: Same as version 1", Shell.Find<Label>(tab, "m_secondeLocalSameAslabel").Text);
            Assert.Equal(new[] { "2" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            Shell.Run(() => Shell.Find<CheckBox>(tab, "m_showAllVersionsCheckBox").Checked = true);
            Assert.Equal(new[] { "2", "1" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
        }

        [Fact]
        public void FileTabs_UsesTabShowsTheVersionPickedOnItsSlider()
        {
            FolderRec folder = Shell.NewFolder("slider");
            FileRec a = Shell.NewFile(folder, "a.txt", "a"), b = Shell.NewFile(folder, "b.txt", "b");
            FileRec parent = Shell.NewFile(folder, "parent.txt", "one");
            // Version 1 of the parent uses a.txt; after the check-in, the new latest version is
            // given b.txt, so the latest lists b.txt and the older version lists only a.txt.
            Store.AddDependency(parent.Latest.Id, a.Latest.Id, "", false);
            Store.CheckOut(parent.MasterId, System.Environment.MachineName, null);
            Store.CheckIn(parent.MasterId, System.Text.Encoding.UTF8.GetBytes("two"), "second");
            Store.AddDependency(parent.Latest.Id, b.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "parent.txt");
            Control tab = Tab(Resource.IDS_FILEPREVIEWTAB_USES);
            ListView list = Shell.All(tab).OfType<ListView>().Single();
            Assert.Contains("b.txt", list.Items.Cast<ListViewItem>().Select(i => i.Text));
            ComboBox versions = Shell.Find<ComboBox>(tab, "m_comboBoxVersionNum");
            // The drop-down draws a row's text only where it fits the row.
            Assert.True(TextRenderer.MeasureText((string)versions.Items[0], versions.Font).Height <= versions.ItemHeight, "Drop-down rows too low for their text");
            // Index 1 on the slider's drop-down picks the older version, whose only dependency is
            // a.txt.
            Shell.Run(() => versions.SelectedIndex = 1);
            Assert.Equal(new[] { "a.txt" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void FolderPreview_SelectedRootFolderShowsItsTabs()
        {
            // The vault's own node is selected, then the "$" entry in its list; the tab titled "$"
            // must hold the folder preview control.
            Shell.SelectNode(((Connectivity.Application.VaultBase.VaultExplorerAppBase)Connectivity.Explorer.Framework.ExplorerApp.Application).ActiveVault.Name);
            Shell.SelectEntries("$");
            Assert.Equal("FolderPreviewControl", Tab("$").GetType().Name);
        }

        [Fact]
        public void Labels_LabelPickedInTheGridIsDeleted()
        {
            FolderRec folder = Shell.NewFolder("labels");
            // The folder id in the label names keeps them apart from other labels, so the cell
            // picked by name belongs to this test's label.
            LabelRec kept = Store.AddLabel("Kept-" + folder.Id, "", new long[0]);
            LabelRec doomed = Store.AddLabel("Doomed-" + folder.Id, "", new long[0]);
            Shell.SelectFolder(Shell.PathOf(folder));
            // Clicks that open a message box run after the answer returns, so the message box gets its own answer.
            Shell.Answer("LabelsForm", f => { Shell.PickCell(f, doomed.Name); f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_deleteButton"); Shell.Click(f, "m_closeButton"); })); });
            Shell.AnswerMessage("Yes");
            Shell.Command("Document.Labels");
            // Only the picked label is gone from the server; the other one stays.
            Assert.DoesNotContain(doomed.Id, Store.Labels.Keys);
            Assert.Contains(kept.Id, Store.Labels.Keys);
        }

        [Fact]
        public void Options_ShowHiddenFilesIsSavedWithOkInView()
        {
            // The current setting is kept so the finally block can restore it, and the check box
            // is set to the opposite so a save shows as a change.
            Connectivity.Services.Document.File.Attributes setting = HiddenFilesVisibility.Setting;
            bool before = setting == Connectivity.Services.Document.File.Attributes.Hidden;
            Shell.Answer("OptionsForm", f =>
            {
                Shell.Find<DevExpress.XtraEditors.CheckEdit>(f, "m_showHiddenFilesCheckBox").Checked = !before;
                // A project file left by another job may no longer be on the server: the user clears the field.
                Control project = Shell.Find<Control>(f, "m_textBox_ProjectFilePath");
                if (project.Enabled) project.Text = "";
                f.BeginInvoke((MethodInvoker)(() => Shell.ClickInView(f, "m_okButton")));
            });
            // The message that clicking OK brings up is answered with OK.
            Shell.AnswerMessage("OK");
            Shell.Menu("Tools", "Options...");
            try { Assert.Equal(!before, HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Hidden); }
            finally { HiddenFilesVisibility.Setting = setting; }
        }

        [Fact]
        public void AdminFileOptions_CheckInBlockAndDesignFileTypesSavedWithButtonsInView()
        {
            // The admin dialog is answered by its type name: the check-in block box is ticked,
            // then the design file types button and Close are clicked after the answer returns.
            Shell.Answer("Form", f =>
            {
                Shell.Find<DevExpress.XtraEditors.CheckEdit>(f, "m_disabledCheckinCheckBox").Checked = true;
                f.BeginInvoke((MethodInvoker)(() => { Shell.ClickInView(f, "m_defineFileTypesButton"); Shell.Click(f, "Close"); }));
            });
            // The types the user adds show in the tree at once, selected, the last one focused.
            bool shown = false;
            object[] selected = null;
            object focused = null;
            Shell.Answer("DesignFilesOptionsDialog", d =>
            {
                // Two extensions go in as one comma-separated entry; the assertions below expect
                // them as "*.step2" and "*.abc", with the selection ordered "*.abc" before
                // "*.step2".
                Shell.Enter(d, "fileExtensionToolStripTextBox", "Step2, abc");
                Shell.Find<ToolStrip>(d, "m_fileExtensionToolStrip").Items["m_addFileExtensionButton"].PerformClick();
                d.BeginInvoke((MethodInvoker)(() =>
                {
                    // Reads the grid rows for a "*.step2" cell, then the tree's selection and
                    // focused node by their Name values, before OK is clicked.
                    shown = Shell.All(d).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()).Any(r => r.Cells.Cast<DataGridViewCell>().Any(c => Equals(c.FormattedValue, "*.step2")));
                    DevExpress.XtraTreeList.TreeList tree = Shell.Field<DevExpress.XtraTreeList.TreeList>(Shell.All(d).OfType<Admin.DesignFilesOptionsControl>().Single(), "m_filesExtensionTreeView");
                    selected = tree.Selection.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Select(n => n.GetValue("Name")).ToArray();
                    focused = tree.FocusedNode?.GetValue("Name");
                    Shell.ClickInView(d, "m_buttonOK");
                }));
            });
            try
            {
                Shell.Menu("Tools", "Administration...");
                Assert.Equal("true", Store.GetSetting("BlockExplorerDesignFileCheckin"));
                Assert.True(shown, "The added type is not listed");
                Assert.Equal(new object[] { "*.abc", "*.step2" }, selected);
                Assert.Equal("*.step2", focused);
                // The saved DesignFileList must contain both types, each followed by ":1", after a
                // "|".
                Assert.Contains("|*.abc:1,*.step2:1", Store.GetSetting("DesignFileList"));
            }
            finally { Store.SetSetting("BlockExplorerDesignFileCheckin", "false"); }
        }

        /// <summary>A text named for its role (a title, message, info, label...) says something other than its own name.</summary>
        [Fact]
        public void Texts_NamedForTheirRoleAreNotTheirNameInWords()
        {
            // Matches keys that end in a role word, optionally followed by digits and "plural";
            // with IgnoreCase, a key like ErrorTitle2Plural matches.
            Regex role = new Regex(@"(title|message|msg|info|error|caption|text|label|tooltip|warning|listing|prompt|hint|question)\d*(plural)?$", RegexOptions.IgnoreCase);
            // Normalises a key or a text: drops placeholders such as {0}, splits camel case, turns
            // runs of other characters into one space and lower-cases; "DeleteFileTitle" and
            // "Delete file title" both become "delete file title".
            string Words(string s) => Regex.Replace(Regex.Replace(Regex.Replace(s, @"\{\d+\}", ""), "([a-z0-9])([A-Z])", "$1 $2"), "[^A-Za-z0-9]+", " ").Trim().ToLowerInvariant();
            // Reads the invariant-culture resource set, creating it if needed and trying parent
            // cultures, and keeps the keys of string entries with a role suffix whose words equal
            // their text's.
            var named = Connectivity.Explorer.Document.Resource.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true).Cast<DictionaryEntry>()
                .Where(e => e.Value is string text && role.IsMatch((string)e.Key) && Words((string)e.Key) == Words(text)).Select(e => (string)e.Key);
            Assert.Empty(named);
        }

        [Fact]
        public void CheckIn_EachFileRowDrawsItsTickBox()
        {
            FolderRec folder = Shell.NewFolder("tickbox");
            // Each file is created and checked out to this machine with a local path in its
            // folder, so the check-in dialog has both files to list.
            foreach (string name in new[] { "notes.txt", "plan.dwg" })
            {
                string local = Shell.LocalPath(folder, name);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                Shell.Store.CheckOut(Shell.NewFile(folder, name, name).MasterId, System.Environment.MachineName, local);
            }
            Shell.Select(Shell.PathOf(folder), "notes.txt", "plan.dwg");
            int drawn = -1;
            Shell.Answer("CheckInForm", f =>
            {
                TreeList tree = Shell.All(f).OfType<TreeList>().Single(t => t.Visible);
                // The tree is drawn to a bitmap and every pixel is hit-tested; dark pixels over a
                // leaf node's select image count that node once, so two drawn tick boxes give 2.
                using (Bitmap shot = new Bitmap(tree.Width, tree.Height))
                {
                    tree.DrawToBitmap(shot, new Rectangle(Point.Empty, tree.Size));
                    // The file rows whose tick box (the select image the user clicks) shows a dark frame or tick.
                    drawn = (from x in Enumerable.Range(0, tree.Width) from y in Enumerable.Range(0, tree.Height)
                             let hit = tree.CalcHitInfo(x, y)
                             where hit.HitInfoType == HitInfoType.SelectImage && !hit.Node.HasChildren && shot.GetPixel(x, y).GetBrightness() < 0.3f
                             select hit.Node).Distinct().Count();
                }
                Shell.Click(f, "m_cancelButton");
            });
            Shell.Command("Document.CheckIn");
            Assert.Equal(2, drawn);
        }

        [Fact]
        public void ViewTab_FilterListReadsAsLabels()
        {
            FolderRec folder = Shell.NewFolder("filters");
            Shell.NewFile(folder, "notes.txt", "notes");
            Shell.Select(Shell.PathOf(folder), "notes.txt");
            string[] filters = null;
            // The View tab's filter drop-down must list exactly these three entries in this order.
            Shell.Run(() => filters = Shell.Find<ComboBox>(Shell.All(Shell.Form).OfType<FileViewTabControl>().Single(), "m_filterComboBox").Items.Cast<string>().ToArray());
            Assert.Equal(new[] { "All files", "Primary file", "Attached files" }, filters);
        }

        [Fact]
        public void ViewTab_LatestStillShowsTheLatestVersionAfterOlderVersionsWerePicked()
        {
            FolderRec folder = Shell.NewFolder("viewversions");
            FileRec file = Shell.NewFile(folder, "part.txt", "v1");
            // Two check-ins after the first version give three versions holding v1, v2 and v3.
            foreach (string text in new[] { "v2", "v3" })
            {
                Store.CheckOut(file.MasterId, System.Environment.MachineName, null);
                Store.CheckIn(file.MasterId, System.Text.Encoding.UTF8.GetBytes(text), "");
            }
            Shell.Select(Shell.PathOf(folder), "part.txt");
            string[] shown = null;
            Shell.Run(() =>
            {
                FileViewTabControl tab = Shell.All(Shell.Form).OfType<FileViewTabControl>().Single();
                ((TabControl)tab.Parent.Parent).SelectedTab = (TabPage)tab.Parent;
                ComboBox versions = Shell.Find<ComboBox>(tab, "m_comboBoxVersionNum");
                // Version 1, the latest, version 2, then the latest again (index 0 is the latest).
                foreach (object pick in new object[] { "1", 0, "2", 0 })
                {
                    // Strings pick an entry by its text and ints by its index, so the sequence
                    // also goes through the latest by index 0.
                    if (pick is int index) versions.SelectedIndex = index;
                    else versions.SelectedItem = pick;
                }
                // Subitem 1 of each row is the version number, and after the last pick only "3"
                // may be listed.
                shown = Shell.All(tab).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
            });
            Assert.Equal(new[] { "3" }, shown);
        }
    }
}
