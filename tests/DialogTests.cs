/*
 * Runs document jobs end to end through the host's own dialogs and commands. Most tests create
 * folders and files in the server store, queue answers for the dialogs they expect, trigger a
 * command, menu item or drop, and then check the store, the working folder, the clipboard or the
 * window title. ByName runs the tests in method-name order, so settings one test leaves behind are
 * met in the same order on every run. Define is shared with the administration tests: callers
 * queue their dialog's answer first, then call it to open the named part's dialog. Nested dialogs
 * are handled by posting clicks with BeginInvoke, so each handler returns before the next dialog
 * opens and takes its own answer.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs that run through the host's dialogs and commands: answered as a user would, the server's or the window's result read back.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class DialogTests
    {
        static ServerStore Store => Shell.Store;
        /// <summary>
        /// Sets Checked through reflection, so it works on any control type with a public Checked
        /// property. GetProperty returns null when there is none, and the SetValue call then
        /// throws.
        /// </summary>
        internal static void Check(Control c) => c.GetType().GetProperty("Checked").SetValue(c, true);

        /// <summary>Tools &gt; Administration: Define (or the named button) in the named part of a page, then Close.</summary>
        internal static void Define(string part, string button = "m_defineButton")
        {
            // The answer returns before the nested dialog opens, so the shell answers that one too.
            Shell.Answer("Form", admin => admin.BeginInvoke((MethodInvoker)(() =>
            {
                Control page = Shell.Find<Control>(admin, part);
                // Walks up from the part and selects every tab page on the way, so a part nested
                // in tabs within tabs is on view before its button is clicked.
                for (Control c = page; c != null; c = c.Parent) if (c is TabPage tab) ((TabControl)tab.Parent).SelectedTab = tab;
                // The click opens the nested dialog, which its queued answer handles. The window
                // is closed only after that dialog returns.
                Shell.Click(page, button);
                admin.Close();
            })));
            // The answer queued above takes the window that ShowAdministration opens.
            Shell.Run(() => Shell.Form.ShowAdministration());
        }

        [Fact]
        public void AdminDwfAttachments_DefinedSettingsAreSaved()
        {
            // Enables DWF attachments, sets the publish folder to the working folder and ticks
            // folder structure; all three are read back below.
            Shell.Answer("DwfAttachmentsDialog", f =>
            {
                Check(Shell.Find<CheckBox>(f, "m_enableDWFAttachmentOptionsCheckBox"));
                Shell.Enter(f, "m_dwfPublishFolderTextBox", Shell.WorkingFolder);
                Check(Shell.Find<CheckBox>(f, "m_folderStructureCheckBox"));
                Shell.Click(f, "OK");
            });
            Define("m_dwfAttachmentsControl");
            // The settings are read from the services, not the dialog, after Administration has
            // closed.
            var settings = Connectivity.Services.Document.KnowledgeVaults.Instance;
            Assert.True(settings.GetEnableDWFAttachment());
            Assert.Equal(Shell.WorkingFolder, settings.GetDWFPublishFolderLocation());
            Assert.True(settings.GetDWFPublishFolderStructure());
        }

        [Fact]
        public void AdminWorkingFolder_DefinedFolderIsEnforcedAtSignIn()
        {
            // The tests' own working folder, so the others still find their files where they look.
            Shell.Answer("WorkingFolderDialog", f =>
            {
                // Enforces the tests' own working folder, so files keep landing where the other
                // tests look for them.
                Check(Shell.Find<CheckBox>(f, "m_enforceCheckBox"));
                Shell.Enter(f, "m_workingFolderTextBox", Shell.WorkingFolder);
                Shell.Click(f, "OK");
            });
            Define("workingFolderControl1");
            try
            {
                // The test signs in again before reading, since this test expects the defined
                // folder to take effect at sign-in.
                Shell.SignInAgain();
                var folders = Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder;
                Assert.True(folders.IsEnforced);
                Assert.Equal(Shell.WorkingFolder, folders.Retrieve("$"));
            }
            finally { Connectivity.Services.Document.KnowledgeVaults.Instance.SetEnforceWorkingFolder(false); Shell.SignInAgain(); }
        }

        [Fact]
        public void CheckIn_DialogDrawsItsFilesThenChecksIn()
        {
            FolderRec folder = Shell.NewFolder("drawn");
            FileRec file = Shell.NewFile(folder, "part.txt", "one");
            // The local path is where the host's current working folder maps the vault folder, so
            // check-in looks for the file there.
            string local = Path.Combine(Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(Shell.PathOf(folder)), "part.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            // Checked out for this machine at that path, then the local copy is changed to two, so
            // check-in has new content to upload.
            Store.CheckOut(file.MasterId, System.Environment.MachineName, local);
            File.WriteAllText(local, "two");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // Drawn as a user sees it before OK (the file grid draws its empty area with the appearance's font).
            Shell.Answer("CheckInForm", f => { f.Refresh(); Shell.Click(f, "m_okButton"); });
            Shell.Command("Document.CheckIn");
            // The latest version's bytes, decoded as UTF-8, must be the edited text.
            Assert.Equal("two", System.Text.Encoding.UTF8.GetString(file.Latest.Content));
        }

        [Fact]
        public void CheckIn_ListChecksAllAndNoneWithVisualizationFilesBoundToTheirParents()
        {
            FolderRec folder = Shell.NewFolder("boundviz");
            FileRec part = Shell.NewFile(folder, "Part1.ipt", "part");
            // The visualization file shares the part's base name and has the DesignVisualization
            // classification.
            FileRec viz = Store.AddFile(folder.Id, "Part1.dwf", System.Text.Encoding.UTF8.GetBytes("dwf"), "first", Autodesk.Connectivity.WebServices.FileClassification.DesignVisualization, false, null);
            // Both files get an edited local copy and a check-out to this machine, so both appear
            // in the check-in list.
            foreach (FileRec file in new[] { part, viz })
            {
                string local = Shell.LocalPath(folder, file.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllText(local, "edited");
                Store.CheckOut(file.MasterId, System.Environment.MachineName, local);
            }
            Shell.Select(Shell.PathOf(folder), "Part1.dwf", "Part1.ipt");
            // The three status texts are captured inside the handler and asserted after the
            // command returns.
            string none = null, all = null, selected = null;
            Shell.Answer("CheckInForm", f =>
            {
                // The grid with its visualization files bound to their parents, as a form hosting it may set it; the list view is built with it.
                FileRelationshipGrid grid = Shell.Field<FileRelationshipGrid>(f, "m_fileRelationshipGrid");
                grid.BindDesignVisualizationFilesToParent = true;
                // The list view button is found by its tooltip resource text.
                Shell.ToolButton(grid, b => b.ToolTipText == Resource.FileRelationshipControl_Tooltip_ListView).PerformClick();
                // m_view is read only after the switch, so the menu items clicked below belong to
                // the list view.
                object list = Shell.Field<object>(grid, "m_view");
                Shell.Field<DevExpress.XtraBars.BarButtonItem>(list, "m_gridUncheckAllMenuItem").PerformClick();
                // Status after Uncheck all; expected to report the counts 0 and 2.
                none = grid.StatusInfo;
                Shell.Field<DevExpress.XtraBars.BarButtonItem>(list, "m_gridCheckAllMenuItem").PerformClick();
                all = grid.StatusInfo;
                // A selection holding both the parent and its visualization file.
                Shell.GridOf(grid).SelectAll();
                // Uncheck on a selection holding both rows, starting from the checked state above.
                Shell.Field<DevExpress.XtraBars.BarButtonItem>(list, "m_gridUncheckMenuItem").PerformClick();
                selected = grid.StatusInfo;
                // Cancel leaves every file checked out; only the status texts are tested.
                Shell.Click(f, "m_cancelButton");
            });
            Shell.Command("Document.CheckIn");
            // Each expected text is the status resource format filled with the counts 0 and 2,
            // then 2 and 2, then 0 and 2.
            Assert.Equal(string.Format(Resource.FileRelationshipGrid_StatusInfo, 0, 2), none);
            Assert.Equal(string.Format(Resource.FileRelationshipGrid_StatusInfo, 2, 2), all);
            Assert.Equal(string.Format(Resource.FileRelationshipGrid_StatusInfo, 0, 2), selected);
        }

        [Fact]
        public void CopyLink_SelectedFilesLinksGoToClipboard()
        {
            FolderRec folder = Shell.NewFolder("link");
            FileRec a = Shell.NewFile(folder, "a.txt", "a"), b = Shell.NewFile(folder, "b.txt", "b");
            Shell.Select(Shell.PathOf(folder), "a.txt", "b.txt");
            Shell.Command("Document.FileCopyUrlToClipboard");
            string text = null;
            Shell.Run(() => text = Clipboard.GetText());
            // Each link is followed by a blank line, so two files give the first link, two line
            // breaks, the second link, and two more line breaks.
            Assert.Equal(string.Join("\n\n", FrameworkUtils.GenerateThinClientURLs(new[] { a.MasterId, b.MasterId }, "FILE")) + "\n\n", text);
        }

        [Fact]
        public void CustomObjects_OneIsAddedAnotherRenamedThenDeletedWithTheDeleteKey()
        {
            // A new id in the class name keeps this class's node unique, so SelectNode finds only
            // it.
            string kind = "Bolt" + Store.NewId();
            // The third argument, kind + s, is the node name selected below.
            CustomEntityRec bolt = Store.AddCustomEntity(Store.AddEntityClass(kind, kind, kind + "s").Id, "M6");
            // The host builds the class's node at sign-in.
            Shell.SignInAgain();
            Shell.SelectNode(kind + "s");
            // An empty name is warned about and the dialog stays open for the next try.
            Shell.Answer("AddCustomEntityForm", f => f.BeginInvoke((MethodInvoker)(() => Shell.Accept(f))));
            // Answering the warning queues the second AddCustomEntityForm answer, so it is in
            // place when the dialog takes the next try.
            Shell.Answer("*MessageBox*", m =>
            {
                Shell.Click(m, "OK");
                Shell.Answer("AddCustomEntityForm", f => { f.Controls.OfType<TextBox>().Single().Text = "M10"; Shell.Accept(f); });
            });
            Shell.Command("CustomEntity.New");
            // The new object must be in the store under the same class as M6.
            Assert.Contains(Store.CustomEntities.Values, c => c.Name == "M10" && c.ClassId == bolt.ClassId);
            Shell.ClickRow("M6");
            Shell.Answer("RenameCustomEntityForm", f => { f.Controls.OfType<TextBox>().Single().Text = "M8"; Shell.Accept(f); });
            Shell.Command("CustomEntity.Rename");
            // The rename is checked on the record that AddCustomEntity returned.
            Assert.Equal("M8", bolt.Name);
            // The node is selected again before M8 is picked, so the grid shows the class's
            // objects after the rename.
            Shell.SelectNode(kind + "s");
            Shell.ClickRow("M8");
            // Yes is queued for the delete confirmation before the key is sent.
            Shell.AnswerMessage("Yes");
            Shell.Run(() =>
            {
                Control grid = Shell.GridOf(Shell.Form.ViewControl).GridControl;
                // OnKeyDown is protected, so it is invoked through reflection to deliver the
                // Delete key to the grid as if it were pressed.
                typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { new KeyEventArgs(Keys.Delete) });
            });
            Assert.False(Store.CustomEntities.ContainsKey(bolt.Id));
        }

        [Fact]
        public void DropFiles_WarningAnsweredYesGoesOnWithTheAdd()
        {
            FolderRec target = Shell.NewFolder("drop");
            // The local folder name carries the target's id, so each run drops from a folder of
            // its own.
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "dropped-" + target.Id)).FullName;
            File.WriteAllText(Path.Combine(local, "gone.txt"), "moved away");
            Shell.SelectFolder(Shell.PathOf(target));
            // The file goes away before OK: the add warns, and on Yes it goes on to upload it and tells that it is missing.
            Shell.Answer("AddFilesForm", f => f.BeginInvoke((MethodInvoker)(() => { File.Delete(Path.Combine(local, "gone.txt")); Shell.Accept(f); })));
            // Yes to the warning goes on with the add; the OK answers the message that follows.
            Shell.Answer("GenericWarningForm", f => Shell.Click(f, "Yes"));
            Shell.AnswerMessage("OK");
            Shell.Run(() =>
            {
                // The drop handler comes from the selected navigation object, which is the target
                // folder selected above.
                IExplorerDropHandler drop = ((IExplorerTreenode)Shell.Form.CreateContext().NavSelectionSet.Objects[0]).DropHandler;
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(local, "gone.txt") });
                // The effect that CanDrop reports is passed on to OnDrop.
                drop.OnDrop(data, drop.CanDrop(data, out _));
            });
        }

        [Fact]
        public void DropFiles_UploadErrorAnsweredNoStopsTheAdd()
        {
            FolderRec target = Shell.NewFolder("dropstop");
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "dropstop-" + target.Id)).FullName;
            // Dup.txt and dup.txt differ only in case, and zz.txt is last in the drop list, so its
            // absence shows that the add stopped.
            string[] files = new[] { "Dup.txt", "dup.txt", "zz.txt" }.Select(n => Path.Combine(local, n)).ToArray();
            foreach (string f in files) File.WriteAllText(f, "content");
            Shell.SelectFolder(Shell.PathOf(target));
            // The second name differs from the first in case only: the server refuses it; the user answers No to stop.
            Shell.Answer("AddFilesForm", f => f.BeginInvoke((MethodInvoker)(() => Shell.Accept(f))));
            // No to the upload error must stop the add before zz.txt.
            Shell.AnswerMessage("No");
            Shell.Run(() =>
            {
                IExplorerDropHandler drop = ((IExplorerTreenode)Shell.Form.CreateContext().NavSelectionSet.Objects[0]).DropHandler;
                DataObject data = new DataObject(DataFormats.FileDrop, files);
                drop.OnDrop(data, drop.CanDrop(data, out _));
            });
            Assert.DoesNotContain("zz.txt", Store.FilesInFolder(target.Id).Select(f => f.Name));
        }

        [Fact]
        public void GetPreviousVersion_TickedOlderVersionLandsInWorkingFolder()
        {
            FolderRec folder = Shell.NewFolder("previous");
            FileRec file = Shell.NewFile(folder, "part.txt", "one");
            // Checked out elsewhere with no local path, then checked in, so version 1 holds one
            // and version 2 holds two.
            Store.CheckOut(file.MasterId, "elsewhere", null);
            Store.CheckIn(file.MasterId, System.Text.Encoding.UTF8.GetBytes("two"), "second");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Answer("GetPreviousVersionForm", f =>
            {
                // Ticks version 1 and unticks every other version.
                foreach (ListViewItem version in Shell.All(f).OfType<ListView>().Single().Items) version.Checked = version.Text == "1";
                Shell.Accept(f);
            });
            Shell.Command("Document.GetPreviousVersion");
            // The older content must be in the working folder's copy of the file.
            string local = Path.Combine(Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(Shell.PathOf(folder)), "part.txt");
            Assert.Equal("one", File.ReadAllText(local));
        }

        [Fact]
        public void GetPreviousVersion_TheVersionTickedLastIsTheOneFetched()
        {
            FolderRec folder = Shell.NewFolder("previouspick");
            FileRec file = Shell.NewFile(folder, "part.txt", "one");
            // Two more check-ins make versions 2 and 3, holding two and three.
            foreach (string text in new[] { "two", "three" })
            {
                Store.CheckOut(file.MasterId, "elsewhere", null);
                Store.CheckIn(file.MasterId, System.Text.Encoding.UTF8.GetBytes(text), text);
            }
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Answer("GetPreviousVersionForm", f =>
            {
                // The user ticks version 1, then changes to version 2.
                foreach (string pick in new[] { "1", "2" }) Shell.All(f).OfType<ListView>().Single().Items.Cast<ListViewItem>().Single(v => v.Text == pick).Checked = true;
                Shell.Accept(f);
            });
            Shell.Command("Document.GetPreviousVersion");
            // The text two, version 2's content, shows that the last tick wins over the earlier
            // one.
            Assert.Equal("two", File.ReadAllText(Path.Combine(Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(Shell.PathOf(folder)), "part.txt")));
        }

        [Fact]
        public void MoveFolder_AskedTargetGetsTheFolder()
        {
            FolderRec folder = Shell.NewFolder("moving"), target = Shell.NewFolder("target");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("SelectFolderDialog", f =>
            {
                TreeView tree = Shell.Find<TreeView>(f, "m_treeView");
                // The root node is expanded before its children are searched.
                tree.Nodes[0].Expand();
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == target.Name);
                Shell.Click(f, "m_selectButton");
            });
            Shell.Command("Document.Move");
            // The moved folder's parent is read back from the store.
            Assert.Equal(target.Id, Store.GetFolder(folder.Id).ParentId);
        }

        [Fact]
        public void RenameWizard_NumberingDialogOpensOnTheNamesPage()
        {
            FolderRec folder = Shell.NewFolder("numbering");
            Shell.NewFile(folder, "part.txt", "x");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // On to the names page (the related-files page shows only when there are some), Numbering..., then Cancel.
            Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
            {
                while (w.Controls.Find("m_numberingSchemeBtn", true).Length == 0) Shell.Click(w, "Next >");
                // Numbering opens the scheme form, which is answered with its close button; Cancel
                // then leaves the wizard.
                Shell.Click(w, "m_numberingSchemeBtn");
                Shell.Click(w, "Cancel");
            })));
            Shell.Answer("NumberingSchemeForm", f => Shell.Click(f, "m_closeBtn"));
            // There is no assert: the test passes when the wizard reaches the numbering dialog and
            // closes without error.
            Shell.Command("Document.Rename");
        }

        [Fact]
        public void NewFolder_EmptyNameIsRefusedAndTheDialogStaysForOne()
        {
            FolderRec parent = Shell.NewFolder("noname");
            Shell.SelectFolder(Shell.PathOf(parent));
            // OK with no name shows a message; the dialog stays, then takes a name (each click a user's own message).
            Shell.Answer("CreateFolderForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                // The first OK, with an empty name, brings up the message answered below.
                Shell.Click(f, "m_button_OK");
                // Posted again, so the name is typed only after the message for the empty name has
                // been answered.
                f.BeginInvoke((MethodInvoker)(() => { Shell.Enter(f, "m_textBox_Folder", "Named"); Shell.Click(f, "m_button_OK"); }));
            })));
            Shell.Answer("MessageDialog", f => Shell.Click(f, "OK"));
            Shell.Command("Document.CreateFolder");
            // The folder must now exist under the parent.
            Assert.Contains(Store.ChildFolders(parent.Id), c => c.Name == "Named");
        }

        [Fact]
        public void Options_WorkingFolderShowsInTitleBar()
        {
            FolderRec folder = Shell.NewFolder("title");
            Shell.SelectFolder(Shell.PathOf(folder));
            // (No project file: one another test set may be gone, and OK would wait for a valid one.)
            Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Enter(f, "m_textBox_ProjectFilePath", "");
                // Ticks the box that shows the working folder in the title bar.
                Check(Shell.Find<Control>(f, "m_wflInTitleCheckBox"));
                Shell.Accept(f);
            })));
            // Saving asks about the design application's viewer, which this machine lacks.
            Shell.AnswerMessage("OK");
            // The Tools menu is looked up by its text on the main menu strip.
            ToolStripMenuItem tools = (ToolStripMenuItem)Shell.Form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Tools");
            try
            {
                Shell.Run(() => tools.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Options...").PerformClick());
                string title = null;
                Shell.Run(() => title = Shell.Form.Text);
                // The title must end with a space and the selected folder's working folder in
                // parentheses.
                Assert.EndsWith(" (" + Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(Shell.PathOf(folder)) + ")", title);
            }
            finally { ShowWorkingFolderInTitleBar.Setting = false; }
        }

        [Fact]
        public void Options_DoubleClickOnAFileViewsItInAWindow()
        {
            Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Enter(f, "m_textBox_ProjectFilePath", "");
                // Selects the view-in-window command as the double-click action for files.
                Shell.Find<DevExpress.XtraEditors.ComboBoxEdit>(f, "m_openTypesComboBox").SelectedItem = Resource.viewInWindowCommand;
                Shell.Accept(f);
            })));
            Shell.AnswerMessage("OK");
            ExplorerContextMenu fileMenu = null;
            try
            {
                Shell.MenuItem("Tools", "Options...");
                // Reads the first default context menu configuration for files; its DefaultCommand
                // must now be ViewInWindow.
                Shell.Run(() => fileMenu = Connectivity.Common.CommonApp.Instance.ContextManager.GetDefaultConfiguration<ExplorerContextMenu>(typeof(FileExplorerObject)).First());
                Assert.Equal(DocumentCommands.ViewInWindow, fileMenu.DefaultCommand);
            }
            finally
            {
                // Puts back the open command setting and the file menu's default, so later tests
                // double-click to open.
                DefaultDouble_clickForFiles.Setting = OptionsForm.m_openCmdResId;
                fileMenu?.SetDefaultCommand(DocumentCommands.FileOpen);
            }
        }

        [Fact]
        public void Options_FileOpenBehaviorIsKeptOnOkNotOnCancel()
        {
            // The option key is built from the default handler's full type name.
            string option = "OpenBehavior." + typeof(Connectivity.Request.Document.Currency.ExtensionHandler.DefaultOpenExtensionHandler).FullName;
            // The user opens File Open Behavior and clicks its OK, then the options form's Cancel (then its OK).
            System.Action<string> answer = button =>
            {
                Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    Shell.Enter(f, "m_textBox_ProjectFilePath", "");
                    Shell.Click(f, "btnFileOpenBehavior");
                    Shell.Click(f, button);
                })));
                Shell.Answer("FileOpenBehaviorForm", b => Shell.Click(b, "OK"));
            };
            // Cancel first: the option must still return the none fallback afterwards.
            answer("m_cancelButton");
            Shell.MenuItem("Tools", "Options...");
            Assert.Equal("none", Connectivity.Request.Vault.UserOptions.Get(option, "none"));
            // Then OK, which shows the message answered next; the option must now hold the
            // associated key.
            answer("m_okButton");
            Shell.AnswerMessage("OK");
            Shell.MenuItem("Tools", "Options...");
            Assert.Equal(Connectivity.Request.Document.Currency.ExtensionHandler.DefaultOpenExtensionHandler.Associated.Key, Connectivity.Request.Vault.UserOptions.Get(option, "none"));
        }

        [Fact]
        public void SendToMail_TheMailLinkGoesToTheOpener()
        {
            FolderRec folder = Shell.NewFolder("mail");
            Shell.NewFile(folder, "part.txt", "mailed");
            // There is no assert: the test passes when the command finishes inside
            // Shell.WithOpener without error.
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // Without the mail library the mailto: link goes to the opener's stand-in; had it failed, the user would be told.
            Shell.WithOpener(() => Shell.Command("Document.SendTo"));
        }

        [Fact]
        public void OptionsPreview_EachPreviewerIsSwitchedOnItsOwn()
        {
            Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Enter(f, "m_textBox_ProjectFilePath", "");
                // Opens the previewer options from the options form; that dialog is answered
                // below, before the form's OK.
                Shell.Click(f, "m_documentPreviewButton");
                Shell.Accept(f);
            })));
            string[] boxes = null;
            Shell.Answer("DocumentPreviewerOptions", d =>
            {
                // Every box caption is recorded before MSG is ticked.
                boxes = Shell.All(d).OfType<CheckBox>().Select(b => b.Text).ToArray();
                Shell.All(d).OfType<CheckBox>().Single(b => b.Text == Resource.msgPreviewHandlerTitle).Checked = true;
                Shell.Click(d, "OK");
            });
            // Answers the message shown on saving.
            Shell.AnswerMessage("OK");
            var preferences = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences;
            try
            {
                Shell.MenuItem("Tools", "Options...");
                // The dialog must offer at least the DWF, MSG and ZIP previewers.
                Assert.Superset(new System.Collections.Generic.HashSet<string> { Resource.dwfPreviewHandlerTitle, Resource.msgPreviewHandlerTitle, Resource.zipPreviewHandlerTitle }, new System.Collections.Generic.HashSet<string>(boxes));
                // Read with a default of false, so true means that MSG was stored as on.
                Assert.True(preferences.Get("Display Previewer Options", "MSG", false));
                // Read with a default of true, so false means ZIP was stored as off and was not
                // switched on along with MSG.
                Assert.False(preferences.Get("Display Previewer Options", "ZIP", true));
            }
            finally { preferences.Remove("Display Previewer Options", "MSG"); }
        }
    }
}
