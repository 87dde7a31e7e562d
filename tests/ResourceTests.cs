using System.Linq;
using System.Windows.Forms;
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
        static Control Tab(string title)
        {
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
            Store.CheckOut(file.MasterId, System.Environment.MachineName, null);
            Store.CheckIn(file.MasterId, System.Text.Encoding.UTF8.GetBytes("two"), "second");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Assert.Equal("2", Shell.Find<Label>(Tab("File.Versions"), "m_labelNumVersionsValue").Text);
            Assert.Equal("0", Shell.Find<Label>(Tab("File.Uses"), "m_labelDirectChildrenValue").Text);
            Assert.Equal("0", Shell.Find<Label>(Tab("File.WhereUsed"), "m_labelDirectParentsValue").Text);
        }

        [Fact]
        public void FolderPreview_SelectedRootFolderShowsItsTabs()
        {
            Shell.SelectNode(((Connectivity.Application.VaultBase.VaultExplorerAppBase)Connectivity.Explorer.Framework.ExplorerApp.Application).ActiveVault.Name);
            Shell.SelectEntries("$");
            Assert.Equal("FolderPreviewControl", Tab("$").GetType().Name);
        }

        [Fact]
        public void Labels_LabelPickedInTheGridIsDeleted()
        {
            FolderRec folder = Shell.NewFolder("labels");
            LabelRec kept = Store.AddLabel("Kept-" + folder.Id, "", new long[0]);
            LabelRec doomed = Store.AddLabel("Doomed-" + folder.Id, "", new long[0]);
            Shell.SelectFolder(Shell.PathOf(folder));
            // Clicks that open a message box run after the answer returns, so the message box gets its own answer.
            Shell.Answer("LabelsForm", f => { Shell.PickCell(f, doomed.Name); f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_deleteButton"); Shell.Click(f, "m_closeButton"); })); });
            Shell.AnswerMessage("Yes");
            Shell.Command("Document.Labels");
            Assert.DoesNotContain(doomed.Id, Store.Labels.Keys);
            Assert.Contains(kept.Id, Store.Labels.Keys);
        }

        [Fact]
        public void Options_ShowHiddenFilesIsSavedWithOkInView()
        {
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
            Shell.AnswerMessage("OK");
            Shell.Menu("Tools", "Options...");
            try { Assert.Equal(!before, HiddenFilesVisibility.Setting == Connectivity.Services.Document.File.Attributes.Hidden); }
            finally { HiddenFilesVisibility.Setting = setting; }
        }

        [Fact]
        public void AdminFileOptions_CheckInBlockAndDesignFileTypesSavedWithButtonsInView()
        {
            Shell.Answer("Form", f =>
            {
                Shell.Find<DevExpress.XtraEditors.CheckEdit>(f, "m_disabledCheckinCheckBox").Checked = true;
                f.BeginInvoke((MethodInvoker)(() => { Shell.ClickInView(f, "m_defineFileTypesButton"); Shell.Click(f, "Close"); }));
            });
            // A type the user adds shows in the tree at once, without its "*." prefix.
            bool shown = false;
            Shell.Answer("DesignFilesOptionsDialog", d =>
            {
                Shell.Enter(d, "fileExtensionToolStripTextBox", "Step2");
                Shell.Find<ToolStrip>(d, "m_fileExtensionToolStrip").Items["m_addFileExtensionButton"].PerformClick();
                d.BeginInvoke((MethodInvoker)(() =>
                {
                    shown = Shell.All(d).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()).Any(r => r.Cells.Cast<DataGridViewCell>().Any(c => Equals(c.FormattedValue, "step2")));
                    Shell.ClickInView(d, "m_buttonOK");
                }));
            });
            try
            {
                Shell.Menu("Tools", "Administration...");
                Assert.Equal("true", Store.GetSetting("BlockExplorerDesignFileCheckin"));
                Assert.True(shown, "The added type is not listed");
                Assert.Contains("|step2:1", Store.GetSetting("DesignFileList"));
            }
            finally { Store.SetSetting("BlockExplorerDesignFileCheckin", "false"); }
        }
    }
}
