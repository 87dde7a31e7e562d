/*
 * Runs commands that reach the plug-in's registrations: administration pages, Pack and Go and its
 * settings, links, show folders, verify view, the View tab, get and check in entire folder, and
 * labels. Each test sets up store records and registers answers for every form or message the
 * command will show. Only then does it run the command, since the answers must be in place when
 * the command opens them. It then asserts on the store, the local working folder or a written
 * package. RestoreFromLabelsDialog and Focus drive the Labels dialog for the label tests; Nodes
 * flattens a tree for searching.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs reached through the plug-in's own registrations: admin pages, Pack and Go, links, show folders, verify, view tab, get entire folder, label restore.</summary>
    public class PluginJobTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void AdminExportOptions_CreatePdfSwitchedOnQueuesPdfJob()
        {
            FolderRec folder = Shell.NewFolder("pdf");
            Shell.NewFile(folder, "sheet.dwg", "drawing");
            // The administration form is answered by ticking its PDF option and closing it.
            Shell.Answer("Form", f =>
            {
                // The options control is found by its type name.
                Control pdf = Shell.All(f).Single(c => c.GetType().Name == "PdfOptionsControl");
                Shell.Field<DevExpress.XtraEditors.CheckEdit>(pdf, "m_enableCreatePDFCheckBox").Checked = true;
                Shell.Click(f, "Close");
            });
            Shell.Run(() => Shell.Form.ShowAdministration());
            // Counted before the command, so exactly one added job is checked.
            int jobs = Store.Jobs.Count;
            Shell.Select(Shell.PathOf(folder), "sheet.dwg");
            Shell.Command("Document.CreatePDF");
            Assert.Equal(jobs + 1, Store.Jobs.Count);
        }

        [Fact]
        public void AdminOtherSettings_SharedViewsSwitchIsSaved()
        {
            Shell.Answer("Form", f =>
            {
                Assert.Contains(Shell.All(f), c => c.GetType().Name == "GlobalPropertiesControl");
                Control shared = Shell.All(f).Single(c => c.GetType().Name == "SharedViewsManagementControl");
                Shell.Field<DevExpress.XtraEditors.CheckEdit>(shared, "m_enableSharedViewsCheckBox").Checked = true;
                Shell.Click(f, "Close");
            });
            Shell.Run(() => Shell.Form.ShowAdministration());
            // The switch is stored as the string "True".
            Assert.Equal("True", Store.GetSetting("SharedViewsEnabled"));
        }

        [Fact]
        public void PackAndGo_ZipHoldsFileAndTheFileItUses()
        {
            FolderRec folder = Shell.NewFolder("pack");
            FileRec assembly = Shell.NewFile(folder, "top.iam", "assembly");
            FileRec part = Shell.NewFile(folder, "leaf.ipt", "part");
            // A dependency from the assembly's latest version to the part's latest version, so
            // packing top.iam also pulls leaf.ipt.
            Store.AddDependency(assembly.Latest.Id, part.Latest.Id, "", false);
            string target = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "package-" + folder.Id)).FullName;
            Shell.Select(Shell.PathOf(folder), "top.iam");
            Shell.Answer("PackAndGoForm", Shell.Accept);
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, target));
            Shell.Command("Document.PackAndGo");
            // The zip is named after the selected top.iam.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(target, "top.zip")))
            {
                string[] names = zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name.Replace('\\', '/')).ToArray();
                Assert.Contains(names, n => n.EndsWith(folder.Name + "/top.iam"));
                Assert.Contains(names, n => n.EndsWith(folder.Name + "/leaf.ipt"));
            }
        }

        [Fact]
        public void PackAndGo_SettingsStartFromTheDestinationsDefaults()
        {
            FolderRec folder = Shell.NewFolder("packset");
            Shell.NewFile(folder, "top.iam", "assembly");
            Shell.Select(Shell.PathOf(folder), "top.iam");
            // Overwritten only when the settings dialog shows.
            ViewModel.RelationshipOptions shown = ViewModel.RelationshipOptions.None;
            // Queued to run after the answer returns: the settings dialog opens inside the click
            // and is answered below, then Cancel closes Pack and Go.
            Shell.Answer("PackAndGoForm", f => f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_settingsButton"); Shell.Click(f, "m_cancelButton"); })));
            Shell.Answer("RelationshipSettingsDialog", f => { shown = ((RelationshipSettingsDialog)f).RelationshipConfiguration.RelationshipOptions; Shell.Click(f, "m_cancelButton"); });
            Shell.Command("Document.PackAndGo");
            Assert.Equal(PackAndGoSettings.DefaultDependencyRelationSetting.RelationshipOptions, shown);
        }

        [Fact]
        public void PackAndGo_SettingsOfferNoFollowLinksOption()
        {
            FolderRec folder = Shell.NewFolder("packlinks");
            Shell.NewFile(folder, "top.iam", "assembly");
            Shell.Select(Shell.PathOf(folder), "top.iam");
            // Starts true, so the assertion passes only once the dialog was seen with both
            // controls hidden.
            bool followLinksShown = true;
            Shell.Answer("PackAndGoForm", f => f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_settingsButton"); Shell.Click(f, "m_cancelButton"); })));
            // Either control being visible counts as the option being offered.
            Shell.Answer("RelationshipSettingsDialog", f => { followLinksShown = Shell.Find<Control>(f, "m_followLinksCheckBox").Visible || Shell.Find<Control>(f, "m_entityClassCombo").Visible; Shell.Click(f, "m_cancelButton"); });
            Shell.Command("Document.PackAndGo");
            // Pack and Go never fills the link classes, so neither the box nor its drop-down is shown.
            Assert.False(followLinksShown);
        }

        [Fact]
        public void Links_FileDroppedOnCustomObjectIsLinkedToIt()
        {
            FolderRec folder = Shell.NewFolder("link");
            FileRec file = Shell.NewFile(folder, "spec.txt", "linked");
            EntityClassRec cls = Store.AddEntityClass("Task-" + folder.Id, "Task", "Tasks");
            CustomEntityRec task = Store.AddCustomEntity(cls.Id, "Review");
            Shell.Select(Shell.PathOf(folder), "spec.txt");
            Shell.Run(() =>
            {
                IExplorerObject source = Shell.Form.CreateContext().CurrentSelectionSet.Objects.Cast<IExplorerObject>().Single();
                // The custom entity's own drop handler, the same one a drop on it in the UI would
                // use.
                IExplorerDropHandler target = new CustomEntityExplorerObject(Connectivity.Services.Document.Wrap.CustomEntity(task)).DropHandler;
                DataObject data = new DataObject("VaultDataFormat", new VaultDataFormat(source, new System.Collections.ArrayList { source }, null, false));
                // The effect CanDrop returns is passed straight to OnDrop; the second output is
                // discarded.
                target.OnDrop(data, target.CanDrop(data, out _));
            });
            Assert.Contains(Store.LinksFrom(task.Id), l => l.ToId == file.MasterId);
        }

        [Fact]
        public void ShowFolders_SingleFolderIsSelectedAndDialogCloses()
        {
            FolderRec folder = Shell.NewFolder("show");
            Shell.NewFile(folder, "only.txt", "here");
            Shell.Select(Shell.PathOf(folder), "only.txt");
            Shell.Command("Document.ShowFolders");
            // A modal dialog disables its owner while open, so an enabled main form shows the
            // dialog has closed.
            Shell.Run(() => Assert.True(Shell.Form.Enabled));
        }

        [Fact]
        public void VerifyView_EachRunMarksItsOwnSelection()
        {
            FolderRec folder = Shell.NewFolder("verify");
            FileRec first = Shell.NewFile(folder, "first.txt", "1");
            FileRec second = Shell.NewFile(folder, "second.txt", "2");
            // Both versions start out of date, so each run must verify its own selection.
            Store.VizStatus[first.Latest.Id] = Store.VizStatus[second.Latest.Id] = (int)Connectivity.Services.Document.DesignVisualizationAttachmentStatus.OutOfDate;
            Shell.Select(Shell.PathOf(folder), "first.txt");
            Shell.Command("Document.VerifyView");
            Shell.Select(Shell.PathOf(folder), "second.txt");
            Shell.Command("Document.VerifyView");
            // The second run, with only second.txt selected, must mark that file's version as
            // verified.
            Assert.Equal((int)Connectivity.Services.Document.DesignVisualizationAttachmentStatus.Verified, Store.VizStatus[second.Latest.Id]);
        }

        [Fact]
        public void ViewTab_MarkupOfADwfIsSavedIntoTheVault()
        {
            FolderRec folder = Shell.NewFolder("markup");
            string name = "sheet" + folder.Id;
            Shell.NewFile(folder, name + ".dwf", "drawing");
            Shell.Select(Shell.PathOf(folder), name + ".dwf");
            Shell.Answer("SelectEntityDialog", d =>
            {
                // The name box is the text box whose text ends with the file's base name; the
                // first button in its container is then clicked.
                TextBox box = Shell.All(d).OfType<TextBox>().Single(t => t.Text.EndsWith(name));
                box.Text = name + "-markup";
                box.Parent.Controls.OfType<Button>().First().PerformClick();
            });
            Shell.Run(() =>
            {
                FileViewTabControl tab = Shell.All(Shell.Form).OfType<FileViewTabControl>().Single();
                ((TabControl)tab.Parent.Parent).SelectedTab = (TabPage)tab.Parent;
                Connectivity.EDMDwfWrapper.DwfWrapperControl viewer = Shell.All(tab).OfType<Connectivity.EDMDwfWrapper.DwfWrapperControl>().Single();
                // The viewer has loaded the selected file.
                Assert.EndsWith(name + ".dwf", viewer.SourceFile);
                ToolStripItemCollection tools = Shell.All(viewer).OfType<Label>().Single().ContextMenuStrip.Items;
                tools[0].PerformClick();
                tools[1].PerformClick();
            });
            // Searched across all files in the store, not just this folder.
            Assert.Contains(Store.Files.Values, f => f.Name == name + "-markup.dwf");
        }

        [Fact]
        public void ViewTab_ViewButtonOpensTheVersionInTheViewer()
        {
            FolderRec folder = Shell.NewFolder("viewtab");
            Shell.NewFile(folder, "part.ipt", "part");
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            // The design viewer's stand-in (README's start names it): a failed launch would show its error.
            System.Environment.SetEnvironmentVariable("DESIGN_VIEWER_PATH", Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/design-viewer.sh")));
            try
            {
                Shell.Run(() =>
                {
                    FileViewTabControl tab = Shell.All(Shell.Form).OfType<FileViewTabControl>().Single();
                    ((TabControl)tab.Parent.Parent).SelectedTab = (TabPage)tab.Parent;
                    // A failed launch would surface as an error, so a click that returns quietly
                    // passes.
                    Shell.Find<Button>(tab, "m_viewButton").PerformClick();
                });
            }
            finally { System.Environment.SetEnvironmentVariable("DESIGN_VIEWER_PATH", null); }
        }

        [Fact]
        public void GetEntireFolder_OnlyTickedFilesAreDownloaded()
        {
            FolderRec folder = Shell.NewFolder("ticked");
            Shell.NewFile(folder, "keep.txt", "keep");
            Shell.NewFile(folder, "skip.txt", "skip");
            Shell.SelectFolder(Shell.PathOf(folder));
            // The tree fills after the form shows: the user unticks the file once it is listed and OK is offered.
            Shell.Answer("GetEntireFolderForm", f =>
            {
                // A WinForms Timer ticks on the UI thread every 100 ms until the skip node is
                // listed and OK is enabled.
                Timer timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // Nodes searches every level of every tree view on the form.
                    TreeNode skip = Shell.All(f).OfType<TreeView>().SelectMany(t => Nodes(t.Nodes)).FirstOrDefault(n => n.Text == "skip.txt");
                    if (skip == null || !Shell.Find<Button>(f, "m_okButton").Enabled) return;
                    // Disposing the timer stops further ticks once the conditions are met.
                    timer.Dispose();
                    skip.Checked = false;
                    Shell.Click(f, "m_okButton");
                };
                timer.Start();
            });
            Shell.Command("Document.GetEntireFolder");
            Assert.Equal("keep", System.IO.File.ReadAllText(Shell.LocalPath(folder, "keep.txt")));
            // skip.txt, unticked, must not be written locally.
            Assert.False(System.IO.File.Exists(Shell.LocalPath(folder, "skip.txt")));
        }

        [Fact]
        public void GetEntireFolder_RootAsksFirstAndNoStops()
        {
            // "$" selects the root folder.
            Shell.SelectFolder("$");
            // No on the warning; the test passes if the command returns without adding anything.
            Shell.Answer("AddFilesWarningForm", f => Shell.Click(f, "m_noButton"));
            Shell.Command("Document.GetEntireFolder");
        }

        [Fact]
        public void CheckInEntireFolder_RootAsksFirstAndNoStops()
        {
            Shell.SelectFolder("$");
            Shell.Answer("AddFilesWarningForm", f => Shell.Click(f, "m_noButton"));
            Shell.Command("Document.CheckInEntireFolder");
        }

        [Fact]
        public void RestoreLabel_LabelledFirstVersionComesBackAsLatest()
        {
            FolderRec folder = Shell.NewFolder("restore");
            FileRec a = Shell.NewFile(folder, "a.txt", "a one");
            FileRec b = Shell.NewFile(folder, "b.txt", "b one");
            // The label covers the first version of each file.
            LabelRec label = Store.AddLabel("Baseline-" + folder.Id, "", new[] { a.Latest.Id, b.Latest.Id });
            foreach (FileRec f in new[] { a, b })
            {
                Store.CheckOut(f.MasterId, "elsewhere", null);
                // Each file gets a second version with content "two", checked out and in from
                // another machine.
                Store.CheckIn(f.MasterId, Encoding.UTF8.GetBytes("two"), "second");
            }
            RestoreFromLabelsDialog(folder, label);
            Assert.Equal("a one", Encoding.UTF8.GetString(a.Latest.Content));
            Assert.Equal("b one", Encoding.UTF8.GetString(b.Latest.Content));
            // Restoring adds a version rather than dropping one: original, second, then the
            // restored copy makes 3.
            Assert.Equal(3, b.Versions.Count);
        }

        [Fact]
        public void RestoreLabel_CheckedOutFileBlocksTheRestore()
        {
            FolderRec folder = Shell.NewFolder("restoreco");
            FileRec a = Shell.NewFile(folder, "a.txt", "a one");
            LabelRec label = Store.AddLabel("Blocked-" + folder.Id, "", new[] { a.Latest.Id });
            Store.CheckOut(a.MasterId, "elsewhere", null);
            Store.CheckIn(a.MasterId, Encoding.UTF8.GetBytes("two"), "second");
            // Checked out again and left so, which blocks the restore.
            Store.CheckOut(a.MasterId, "elsewhere", null);
            string listed = null;
            // The restrictions dialog lists the blocked file; its first row's text is kept before
            // the dialog closes.
            RestoreFromLabelsDialog(folder, label, f => { listed = Shell.All(f).OfType<ListView>().Single().Items[0].Text; f.Close(); });
            Assert.EndsWith("/a.txt", listed);
            Assert.Equal("two", Encoding.UTF8.GetString(a.Latest.Content));
            // Still two versions and content "two": nothing was restored.
            Assert.Equal(2, a.Versions.Count);
        }

        [Fact]
        public void PackAndGoLabel_ZipHoldsTheLabelledVersions()
        {
            FolderRec folder = Shell.NewFolder("packlabel");
            FileRec a = Shell.NewFile(folder, "a.txt", "a one");
            LabelRec label = Store.AddLabel("Pack-" + folder.Id, "", new[] { a.Latest.Id });
            Store.CheckOut(a.MasterId, "elsewhere", null);
            // A newer version "two", so the package must show it took the labelled version.
            Store.CheckIn(a.MasterId, Encoding.UTF8.GetBytes("two"), "second");
            string target = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "labelpack-" + folder.Id)).FullName;
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("LabelsForm", f =>
            {
                Focus(f, label);
                // Queued after the answer returns, so the Pack and Go form opened by the click is
                // answered too.
                f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_PackAndGoButton"); Shell.Click(f, "m_closeButton"); }));
            });
            // The user picks an unzipped package: the labelled version lands below the folder picked.
            Shell.Answer("PackAndGoForm", f => { Shell.Find<ComboBox>(f, "m_packageTypeComboBox").SelectedItem = ViewModel.PackageEnum.Unzipped; Shell.Accept(f); });
            // The package goes into the new labelpack folder.
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, target));
            Shell.Command("Document.Labels");
            // Unzipped, the labelled file lands at target/folder name/a.txt with its first
            // content.
            Assert.Equal("a one", System.IO.File.ReadAllText(Path.Combine(target, folder.Name, "a.txt")));
        }

        /// <summary>Restores the label from the folder's Labels dialog, answering its warning with Yes (and the restrictions dialog, when given).</summary>
        static void RestoreFromLabelsDialog(FolderRec folder, LabelRec label, System.Action<Form> restrictions = null)
        {
            Shell.SelectFolder(Shell.PathOf(folder));
            // Without restrictions, no answer is set up for that dialog.
            if (restrictions != null)
                Shell.Answer("RestrictionsDialog", restrictions);
            Shell.Answer("LabelsForm", f =>
            {
                Focus(f, label);
                // Clicked after the answer returns, so the confirmation it asks is answered too.
                f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_RestoreBttn"); Shell.Click(f, "m_closeButton"); }));
            });
            // Yes answers the warning the restore raises.
            Shell.AnswerMessage("Yes");
            Shell.Command("Document.Labels");
        }

        /// <summary>Clicks the label's row in the Labels dialog.</summary>
        static void Focus(Form labelsForm, LabelRec label)
        {
            var grid = Shell.Field<DevExpress.XtraGrid.Views.Grid.GridView>(labelsForm, "m_gridView");
            // Single throws unless exactly one row's Label has the label's id; that row becomes
            // the focused one.
            grid.FocusedRowHandle = Enumerable.Range(0, grid.RowCount).Single(i => ((Connectivity.Services.Document.Label)grid.GetRow(i)).Id == label.Id);
        }

        /// <summary>
        /// Flattens the tree depth-first: each node, then all its descendants, at every level.
        /// </summary>
        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
    }
}
