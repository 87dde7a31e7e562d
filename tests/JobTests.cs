/*
 * Runs document commands by name as the shell issues them, answers the dialogs each one opens
 * through Shell.Answer, and reads results back from the ServerStore stub or the working folder on
 * disk. Each test makes its own folder with a distinct name, so tests that share the store and the
 * working folder see only their own files. Answers are registered before Shell.Command. Where an
 * answer clicks a button that opens a further dialog, the click is deferred with BeginInvoke. The
 * named ByName orderer sets the order in which the cases run.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>One test a job: the command as the shell runs it from the command definitions, the user's answers, the server's or the working folder's result.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class JobTests
    {
        /// <summary>
        /// The stub server shared by the shell and every test; setups that skip the window, such as
        /// CheckOut, DeleteFile or AddDependency, go straight to it.
        /// </summary>
        static ServerStore Store => Shell.Store;
        /// <summary>
        /// Decodes a version's stored bytes as UTF-8, so they compare with the strings the files
        /// were made from.
        /// </summary>
        static string Text(VersionRec v) => Encoding.UTF8.GetString(v.Content);

        [Fact]
        public void CreateFolder_NewFolderAppearsUnderSelectedFolder()
        {
            FolderRec parent = Shell.NewFolder("create");
            Shell.SelectFolder(Shell.PathOf(parent));
            Shell.Answer("CreateFolderForm", f => { Shell.Enter(f, "m_textBox_Folder", "Drawings"); Shell.Click(f, "m_button_OK"); });
            Shell.Command("Document.CreateFolder");
            // The predicate also requires a plain folder: a new folder made this way must not be a
            // library.
            Assert.Contains(Store.ChildFolders(parent.Id), c => c.Name == "Drawings" && !c.IsLibrary);
        }

        [Fact]
        public void CreateFolder_NameTypedAsTheDialogOpensNamesTheFolder()
        {
            FolderRec parent = Shell.NewFolder("typed");
            Shell.SelectFolder(Shell.PathOf(parent));
            // Typed into the control that has the focus when the dialog opens, then Enter (OK).
            Shell.Answer("CreateFolderForm", f => { f.ActiveControl.Text = "Typed"; Shell.Accept(f); });
            Shell.Command("Document.CreateFolder");
            Assert.Contains(Store.ChildFolders(parent.Id), c => c.Name == "Typed");
        }

        [Fact]
        public void CheckOut_TextTypedAsTheDialogOpensLeavesTheLocalFolder()
        {
            FolderRec folder = Shell.NewFolder("checkouttyped");
            Shell.NewFile(folder, "part.txt", "server copy");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // Typed into the control that has the focus when the dialog opens, then Enter (OK).
            Shell.Answer("CheckOutForm", f =>
            {
                // Starts at the form and follows each container's ActiveControl down to the
                // innermost focused control, because the form's own ActiveControl can be a
                // container that does not hold the typed text.
                Control focused = f;
                while (focused is ContainerControl c && c.ActiveControl != null) focused = c.ActiveControl;
                focused.Text = "first part";
                Shell.Accept(f);
            });
            Shell.Command("Document.CheckOut");
            // The copy still lands at the usual local path with the server's content, so the text
            // typed into the focused control did not change where the file goes.
            Assert.Equal("server copy", File.ReadAllText(Shell.LocalPath(folder, "part.txt")));
        }

        [Fact]
        public void AddFiles_PickedLocalFileIsUploadedIntoSelectedFolder()
        {
            FolderRec folder = Shell.NewFolder("add");
            // The folder id in the picked file's name keeps it apart from other tests' files in
            // the shared working folder.
            string local = Path.Combine(Shell.WorkingFolder, "picked-" + folder.Id + ".txt");
            File.WriteAllText(local, "added content");
            Shell.SelectFolder(Shell.PathOf(folder));
            // DialogForm is the file picker that AddFiles opens first; AddFilesForm then lists the
            // picked file and is accepted as shown.
            Shell.Answer("DialogForm", f => Shell.PickFile(f, local));
            Shell.Answer("AddFilesForm", Shell.Accept);
            Shell.Command("Document.AddFiles");
            FileRec added = Assert.Single(Store.FilesInFolder(folder.Id));
            Assert.Equal(Path.GetFileName(local), added.Name);
            // Name and bytes both reached the server, and Single also shows that no other file was
            // added.
            Assert.Equal("added content", Text(added.Latest));
        }

        [Fact]
        public void AddFiles_FileAlreadyInTheFolderIsNamedInTheWarning()
        {
            FolderRec folder = Shell.NewFolder("adddup");
            Shell.NewFile(folder, "dup.txt", "server copy");
            // The local file sits in its own subdirectory, so it can carry exactly the name of the
            // server's dup.txt.
            string local = Path.Combine(Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "dup-" + folder.Id)).FullName, "dup.txt");
            File.WriteAllText(local, "local copy");
            Shell.SelectFolder(Shell.PathOf(folder));
            string message = null;
            Shell.Answer("DialogForm", f => Shell.PickFile(f, local));
            // Accept is deferred with BeginInvoke, so this answer returns before the warning box
            // opens and the next answer can handle it.
            Shell.Answer("AddFilesForm", f => f.BeginInvoke((MethodInvoker)(() => Shell.Accept(f))));
            Shell.Answer("*MessageBox*", m =>
            {
                // msgbox_text is read by reflection; if the box type has no such field, message
                // stays null and the StartsWith check fails.
                message = m.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(m) as string;
                Shell.Click(m, "OK");
                // Nothing is left to add: the dialog stays open and the user cancels it.
                Shell.Answer("AddFilesForm", f => ((IButtonControl)f.CancelButton).PerformClick());
            });
            Shell.Command("Document.AddFiles");
            // The warning must begin with the restriction text formatted with the duplicate's
            // name; anything after it is not checked.
            Assert.StartsWith(string.Format(Resource.addFilesRestrictionInfo, "dup.txt"), message);
        }

        [Fact]
        public void CheckOut_FileBecomesCheckedOutToUserWithLocalCopy()
        {
            FolderRec folder = Shell.NewFolder("checkout");
            FileRec file = Shell.NewFile(folder, "part.txt", "server copy");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Answer("CheckOutForm", f => Shell.Click(f, "m_okButton"));
            Shell.Command("Document.CheckOut");
            Assert.True(file.CheckedOut);
            // The file is checked out to the stub's current user, not merely checked out.
            Assert.Equal(Store.CurrentUser.Id, file.CheckedOutUserId);
            Assert.Equal("server copy", File.ReadAllText(Shell.LocalPath(folder, "part.txt")));
        }

        [Fact]
        public void CheckOut_ListViewShowsTheFile()
        {
            FolderRec folder = Shell.NewFolder("checkoutlist");
            Shell.NewFile(folder, "part.txt", "server copy");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            string row = null;
            Shell.Answer("CheckOutForm", f =>
            {
                Shell.Click(f, "m_displayListButton");
                // GridOf gives the grid view shown after the list button; row 0 is the only file.
                var view = Shell.GridOf(f);
                row = view.GetRowCellValue(0, "Name") + " | " + view.GetRowCellValue(0, "VirtualPath");
                Shell.Click(f, "m_cancelButton");
            });
            Shell.Command("Document.CheckOut");
            // VirtualPath is the folder's path, a "/" and the file name, for example "<folder
            // path>/part.txt".
            Assert.Equal("part.txt | " + Shell.PathOf(folder) + "/part.txt", row);
        }

        [Fact]
        public void CheckOut_UntickingTheFileInTheFolderViewUpdatesTheCountAndItsFolder()
        {
            FolderRec folder = Shell.NewFolder("checkouttick");
            Shell.NewFile(folder, "part.txt", "server copy");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            string label = null;
            bool folderTicked = true;
            Shell.Answer("CheckOutForm", f =>
            {
                // Follows first children down from the first root node until reaching part.txt, so
                // the file must lie on that first-child chain.
                TreeNode file = Shell.All(f).OfType<TreeView>().Single().Nodes[0];
                while (file.Text != "part.txt") file = file.Nodes[0];
                file.Checked = false;
                // Read right after unticking: with its only file unticked, the parent folder must
                // show unticked too.
                folderTicked = file.Parent.Checked;
                label = Shell.TextOf(f);
                Shell.Click(f, "m_cancelButton");
            });
            Shell.Command("Document.CheckOut");
            // The label uses the same resource format the dialog uses; 0 of 1 means the one file
            // is no longer counted.
            Assert.Contains(string.Format(Resource.selectedFilesCountLabel, 0, 1), label);
            Assert.False(folderTicked);
        }

        [Fact]
        public void CheckOut_FileUntickedInTheListViewShowsUntickedInTheFolderView()
        {
            FolderRec folder = Shell.NewFolder("checkoutviews");
            FileRec notes = Shell.NewFile(folder, "notes.txt", "notes"), photo = Shell.NewFile(folder, "photo.png", "photo");
            Shell.Select(Shell.PathOf(folder), "notes.txt", "photo.png");
            bool photoTicked = true, folderTicked = false;
            string label = null;
            Shell.Answer("CheckOutForm", f =>
            {
                Shell.Click(f, "m_displayListButton");
                var view = Shell.GridOf(f);
                // Finds photo.png's row by name, so the test does not depend on the grid's row
                // order.
                view.FocusedRowHandle = Enumerable.Range(0, view.RowCount).First(h => (string)view.GetRowCellValue(h, "Name") == "photo.png");
                view.FocusedColumn = view.Columns.ColumnByFieldName("Checked");
                // Focusing the row and column moves the DataGridView's current cell, and its
                // indices feed the click below.
                DataGridViewCell cell = ((DataGridView)view.GridControl).CurrentCell;
                // Calls the protected OnCellMouseClick as a left click in the Checked cell, which
                // unticks photo.png the way a user's click would.
                typeof(DataGridView).GetMethod("OnCellMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(view.GridControl, new object[] { new DataGridViewCellMouseEventArgs(cell.ColumnIndex, cell.RowIndex, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                Shell.Click(f, "m_displayTreeButton");
                // Follows first children down until the node whose first child has no children,
                // which is the folder holding both files.
                TreeNode dir = Shell.All(f).OfType<TreeView>().Single().Nodes[0];
                while (dir.Nodes[0].Nodes.Count > 0) dir = dir.Nodes[0];
                photoTicked = dir.Nodes.Cast<TreeNode>().Single(n => n.Text == "photo.png").Checked;
                // The folder stays ticked because notes.txt is still ticked.
                folderTicked = dir.Checked;
                label = Shell.TextOf(f);
                Shell.Click(f, "m_okButton");
            });
            Shell.Command("Document.CheckOut");
            Assert.False(photoTicked);
            Assert.True(folderTicked);
            // 1 of 2 selected: notes.txt counts and photo.png does not.
            Assert.Contains(string.Format(Resource.selectedFilesCountLabel, 1, 2), label);
            Assert.True(notes.CheckedOut);
            // OK checks out only the files still ticked, so photo.png stays checked in.
            Assert.False(photo.CheckedOut);
        }

        [Fact]
        public void CheckOut_UncheckingTheSelectedRowsFromTheListMenuUpdatesTheCount()
        {
            FolderRec folder = Shell.NewFolder("checkoutuncheck");
            Shell.NewFile(folder, "notes.txt", "notes");
            Shell.NewFile(folder, "photo.png", "photo");
            Shell.Select(Shell.PathOf(folder), "notes.txt", "photo.png");
            string label = null;
            Shell.Answer("CheckOutForm", f =>
            {
                Shell.Click(f, "m_displayListButton");
                Shell.GridOf(f).SelectAll();
                // The list control is found by its type name, and its private uncheck menu item is
                // clicked as if chosen from the list's right-click menu.
                Control list = Shell.All(f).Single(c => c.GetType().Name == "VaultHierarchyListView");
                Shell.Field<DevExpress.XtraBars.BarButtonItem>(list, "m_gridUncheckMenuItem").PerformClick();
                label = Shell.TextOf(f);
                Shell.Click(f, "m_cancelButton");
            });
            Shell.Command("Document.CheckOut");
            // After selecting all rows and unchecking them, 0 of 2 files are counted.
            Assert.Contains(string.Format(Resource.selectedFilesCountLabel, 0, 2), label);
        }

        [Fact]
        public void CheckIn_LocalEditsBecomeNewVersionAndFileIsCheckedIn()
        {
            FolderRec folder = Shell.NewFolder("checkin");
            FileRec file = Shell.NewFile(folder, "part.txt", "version one");
            string local = Shell.LocalPath(folder, "part.txt");
            // The local folder must exist before the edited text can be written there.
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            // Checked out on this machine to that path, so CheckIn finds the edited copy there.
            Store.CheckOut(file.MasterId, System.Environment.MachineName, local);
            File.WriteAllText(local, "version two");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Answer("CheckInForm", f => { Shell.Enter(f, "m_commentTextBox", "edited"); Shell.Click(f, "m_okButton"); });
            Shell.Command("Document.CheckIn");
            Assert.False(file.CheckedOut);
            // Two versions: the original plus the checked-in edit.
            Assert.Equal(2, file.Versions.Count);
            Assert.Equal("version two", Text(file.Latest));
            Assert.Equal("edited", file.Latest.Comment);
        }

        [Fact]
        public void GetCheckout_FolderFilesAreDownloadedAndCheckedOut()
        {
            FolderRec folder = Shell.NewFolder("getcheckout");
            FolderRec sub = Store.AddFolder(folder.Id, "sub", false);
            FileRec top = Shell.NewFile(folder, "top.txt", "top"), part = Shell.NewFile(sub, "part.txt", "part");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("AcquireFilesDialog", f =>
            {
                // Chooses index 1 in the dialog's only combo box; the checks below expect this
                // choice to reach the subfolder's file and check out both files.
                Shell.All(f).OfType<ComboBox>().Single().SelectedIndex = 1;
                Shell.Accept(f);
            });
            Shell.Command("Document.GetCheckout");
            Assert.True(top.CheckedOut && part.CheckedOut);
            Assert.Equal("part", File.ReadAllText(Shell.LocalPath(sub, "part.txt")));
        }

        [Fact]
        public void UndoCheckOut_CheckoutIsReleasedWithoutNewVersion()
        {
            FolderRec folder = Shell.NewFolder("undo");
            FileRec file = Shell.NewFile(folder, "part.txt", "kept");
            // The checkout is set up in the store directly, and no local file is written.
            Store.CheckOut(file.MasterId, System.Environment.MachineName, Shell.LocalPath(folder, "part.txt"));
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Answer("UndoCheckOutForm", f => Shell.Click(f, "m_okButton"));
            Shell.Command("Document.UndoCheckOut");
            Assert.False(file.CheckedOut);
            // One version only: undo released the checkout without adding a version.
            Assert.Single(file.Versions);
        }

        [Fact]
        public void UndoCheckOut_ReplacedLocalCopyIsReadOnlyAgain()
        {
            FolderRec folder = Shell.NewFolder("undoreplace");
            FileRec file = Shell.NewFile(folder, "part.txt", "kept");
            string local = Shell.LocalPath(folder, "part.txt");
            Store.CheckOut(file.MasterId, System.Environment.MachineName, local);
            // The folder is created after the checkout so the edited copy can sit at the recorded
            // path.
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, "edited");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // With the replace box ticked, the local "edited" text should be overwritten with the
            // server's "kept".
            Shell.Answer("UndoCheckOutForm", f => { Shell.Field<DevExpress.XtraEditors.CheckEdit>(f, "m_replaceLocalCopyCheckBox").Checked = true; Shell.Click(f, "m_okButton"); });
            Shell.Command("Document.UndoCheckOut");
            Assert.Equal("kept", File.ReadAllText(local));
            // The replaced copy is read-only again, since the file is no longer checked out here.
            Assert.True(new FileInfo(local).IsReadOnly);
        }

        [Fact]
        public void UndoCheckOut_AbortInTheErrorStopsBeforeTheNextFile()
        {
            FolderRec folder = Shell.NewFolder("undoabort");
            FileRec first = Shell.NewFile(folder, "a.txt", "a"), second = Shell.NewFile(folder, "b.txt", "b");
            // Both files are checked out on this machine to their usual local paths.
            foreach (FileRec f in new[] { first, second }) Store.CheckOut(f.MasterId, System.Environment.MachineName, Shell.LocalPath(folder, f.Name));
            // A folder stands where a.txt's replaced local copy is written, so replacing it fails.
            Directory.CreateDirectory(Path.Combine(Shell.LocalPath(folder, "a.txt"), "a.txt"));
            Shell.Select(Shell.PathOf(folder), "a.txt", "b.txt");
            Shell.Answer("UndoCheckOutForm", f => { Shell.Field<DevExpress.XtraEditors.CheckEdit>(f, "m_replaceLocalCopyCheckBox").Checked = true; Shell.Click(f, "m_okButton"); });
            // Abort answers the error message raised when a.txt cannot be replaced.
            Shell.AnswerMessage("Abort");
            Shell.Command("Document.UndoCheckOut");
            // b.txt is still checked out, so Abort ended the run before b.txt was undone.
            Assert.True(second.CheckedOut);
        }

        [Fact]
        public void DeleteFile_ConfirmedFileGoesToTrashBin()
        {
            FolderRec folder = Shell.NewFolder("delete");
            FileRec doomed = Shell.NewFile(folder, "old.txt", "x");
            FileRec kept = Shell.NewFile(folder, "keep.txt", "y");
            Shell.Select(Shell.PathOf(folder), "old.txt");
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Command("Delete");
            Assert.True(doomed.Deleted);
            // The file is flagged deleted and also listed in the trash, while keep.txt is
            // untouched.
            Assert.Contains(Store.TrashFiles(), t => t.MasterId == doomed.MasterId);
            Assert.False(kept.Deleted);
        }

        [Fact]
        public void DeleteFile_ReturnInTheConfirmationDeletes()
        {
            FolderRec folder = Shell.NewFolder("deletekey");
            FileRec doomed = Shell.NewFile(folder, "old.txt", "x");
            Shell.Select(Shell.PathOf(folder), "old.txt");
            // Return presses the default button, Escape the cancel one.
            Shell.Answer("DeleteConfirmForm", f => { Assert.Equal(DialogResult.Cancel, f.CancelButton.DialogResult); Shell.Accept(f); });
            Shell.Command("Delete");
            // Accepting through Return confirmed the delete, just as Yes does in the test above.
            Assert.True(doomed.Deleted);
        }

        [Fact]
        public void RenameFolder_FolderGetsNewName()
        {
            FolderRec folder = Shell.NewFolder("rename");
            Shell.SelectFolder(Shell.PathOf(folder));
            // The folder id in the new name keeps it distinct in the shared store.
            Shell.Answer("SimpleFolderRenameForm", f => { Shell.Enter(f, "m_NewNameTextBox", "Renamed-" + folder.Id); Shell.Click(f, "m_Ok"); });
            Shell.Command("Document.SimpleRenameFolder");
            Assert.Equal("Renamed-" + folder.Id, Store.GetFolder(folder.Id).Name);
        }

        [Fact]
        public void RenameFolder_RootIsNotOfferedOnTheTreesMenu()
        {
            // "$" is the path of the root folder.
            Shell.SelectFolder("$");
            Shell.Run(() =>
            {
                // m_tree is the window's private tree control, reached by name.
                TreeView tree = Shell.Field<TreeView>(Shell.Form, "m_tree");
                // Right-click on the root's node, as a user opens its menu.
                typeof(TreeView).GetMethod("OnNodeMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(tree.SelectedNode, MouseButtons.Right, 1, 5, 5) });
                // Open menus are found through ToolStripManager's private static list of weak
                // references to toolstrips; the last visible ContextMenuStrip is the one just
                // opened.
                ContextMenuStrip menu = ((System.Collections.Generic.List<System.WeakReference>)typeof(ToolStripManager).GetField("toolstrips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
                    .Select(w => w.Target).OfType<ContextMenuStrip>().Last(m => m.Visible);
                // Closed before the assertion, so a failing check does not leave the menu open for
                // later tests.
                menu.Close();
                // The message shows only when the item is enabled.
                Assert.False(menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Rename Folder...").Enabled, "The root can be renamed");
            });
        }

        [Fact]
        public void Labels_NewLabelHoldsLatestVersionsUnderRoot()
        {
            FolderRec folder = Shell.NewFolder("label");
            FileRec file = Shell.NewFile(folder, "part.txt", "labelled");
            string name = "Release-" + folder.Id;
            Shell.SelectFolder(Shell.PathOf(folder));
            // Clicked after the answer returns, so the nested label dialog is answered too.
            Shell.Answer("LabelsForm", f => f.BeginInvoke((System.Windows.Forms.MethodInvoker)(() => { Shell.Click(f, "m_newButton"); Shell.Click(f, "m_closeButton"); })));
            // EditLabelForm is the dialog that m_newButton opens; it names the new label.
            Shell.Answer("EditLabelForm", f => { Shell.Enter(f, "m_labelNameTextBox", name); Shell.Click(f, "OK"); });
            Shell.Command("Document.Labels");
            LabelRec label = Assert.Single(Store.Labels.Values, l => l.Name == name);
            // The new label holds part.txt's latest version, so it took versions from the selected
            // folder's contents.
            Assert.Contains(file.Latest.Id, label.VersionIds);
        }

        [Fact]
        public void GetLatestVersion_LatestContentLandsInWorkingFolder()
        {
            FolderRec folder = Shell.NewFolder("getlatest");
            FileRec file = Shell.NewFile(folder, "part.txt", "v1");
            // Checked out to another machine with no local path and then checked in, which makes
            // v2 the latest without touching the working folder.
            Store.CheckOut(file.MasterId, "elsewhere", null);
            Store.CheckIn(file.MasterId, Encoding.UTF8.GetBytes("v2"), "second");
            // A child in another folder lands at its own working-folder place.
            FolderRec other = Shell.NewFolder("getlatest-child");
            // part.txt's latest version, v2, now uses child.txt, which lives in the other folder.
            Store.AddDependency(file.Latest.Id, Shell.NewFile(other, "child.txt", "c").Latest.Id, null, false);
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // Settings is clicked before OK, and both clicks are deferred so the nested
            // RelationshipSettingsForm gets its answer.
            Shell.Answer("GetLatestVersionForm", f => f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_settingsButton"); Shell.Click(f, "m_okButton"); })));
            // Setting Relations to Dependency makes the command fetch child.txt along with the
            // selected file.
            Shell.Answer("RelationshipSettingsForm", f => { ((RelationshipSettingsForm)f).Relations = Connectivity.Services.Document.FileVersion.DependencyRelationEnum.Dependency; Shell.Click(f, "m_okButton"); });
            Shell.Command("Document.GetLatestVersion");
            Assert.Equal("v2", File.ReadAllText(Shell.LocalPath(folder, "part.txt")));
            // Read-only because the file was fetched, not checked out here.
            Assert.True(new FileInfo(Shell.LocalPath(folder, "part.txt")).IsReadOnly);
            Assert.Equal("c", File.ReadAllText(Shell.LocalPath(other, "child.txt")));
        }

        [Fact]
        public void GetLatestVersion_EmptiedLocalFolderKeepsTheDialogOpenAndGetsNothing()
        {
            FolderRec folder = Shell.NewFolder("getlatest-nofolder");
            Shell.NewFile(folder, "part.txt", "v1");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            bool stayed = false;
            Shell.Answer("GetLatestVersionForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                // With the DirectoryControl cleared, OK must refuse to close the dialog.
                Shell.All(f).OfType<DirectoryControl>().Single().Directory = "";
                Shell.Click(f, "m_okButton");
                // Still visible with DialogResult None means OK left the dialog open.
                stayed = f.Visible && f.DialogResult == DialogResult.None;
                Shell.Click(f, "m_cancelButton");
            })));
            Shell.Command("Document.GetLatestVersion");
            Assert.True(stayed);
            // After the cancel, nothing was downloaded to the usual local path.
            Assert.False(File.Exists(Shell.LocalPath(folder, "part.txt")));
        }

        [Fact]
        public void RestoreFromTrashBin_DeletedFileReappearsInItsFolder()
        {
            FolderRec folder = Shell.NewFolder("restore");
            // The folder id in the name lets SelectEntries pick just this file in the shared trash
            // bin.
            FileRec file = Shell.NewFile(folder, "back-" + folder.Id + ".txt", "x");
            // Deleted in the store directly, so the file is waiting in the trash before the window
            // is used.
            Store.DeleteFile(file.MasterId);
            Shell.SelectNode("Trash Bin");
            Shell.SelectEntries(file.Name);
            // No answer is registered, so restoring is expected to ask nothing.
            Shell.Command("TrashBin.RestoreFile");
            Assert.False(file.Deleted);
            Assert.Contains(Store.FilesInFolder(folder.Id), f => f.MasterId == file.MasterId);
        }

        [Fact]
        public void DeleteFolder_ConfirmedFolderGoesToTrashBin()
        {
            FolderRec folder = Shell.NewFolder("delfolder");
            Shell.NewFile(folder, "inside.txt", "x");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            Shell.Command("Delete");
            Assert.True(Store.GetFolder(folder.Id).Deleted);
            // Deleting a child must leave its parent, the root, undeleted.
            Assert.False(Store.Root.Deleted);
            // The window shows the parent, no longer the deleted folder's files.
            Shell.Run(() => Assert.Equal(Store.Root.Id, ((DocFolder)Shell.Form.TreeSelection.GetSingleSelection()).Id));
        }

        [Fact]
        public void CreateLocalFolders_ServerTreeIsMirroredInWorkingFolder()
        {
            FolderRec folder = Shell.NewFolder("local");
            FolderRec sub = Store.AddFolder(folder.Id, "sub", false);
            // Two levels down, so the local mirror has to recurse below the first subfolder.
            Store.AddFolder(sub.Id, "deeper", false);
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Command("Document.GetFolder");
            Assert.True(Directory.Exists(Path.Combine(Shell.LocalPath(folder, "sub"), "deeper")));
        }

        [Fact]
        public void ShowHiddenFiles_HiddenFileShowsOnlyWhenSwitchedOn()
        {
            FolderRec folder = Shell.NewFolder("hidden");
            // The true argument makes secret.txt hidden; plain.txt is made visible.
            Store.AddFile(folder.Id, "secret.txt", new byte[1], "", Autodesk.Connectivity.WebServices.FileClassification.None, true, null);
            Shell.NewFile(folder, "plain.txt", "x");
            Shell.SelectFolder(Shell.PathOf(folder));
            // While the switch is off, the hidden file is not listed and selecting it throws.
            Assert.ThrowsAny<System.Exception>(() => Shell.SelectEntries("secret.txt"));
            // The finally block reselects the folder and switches the setting back off, so later
            // tests start with hidden files unlisted.
            Shell.Command("Document.ShowHiddenFiles");
            // The list follows the switch without a refresh.
            try { Shell.SelectEntries("secret.txt"); }
            finally { Shell.SelectFolder(Shell.PathOf(folder)); Shell.Command("Document.ShowHiddenFiles"); }
        }

        [Fact]
        public void MarkNeedsUpdateThenCurrent_FlagFlips()
        {
            FolderRec folder = Shell.NewFolder("mark");
            FileRec file = Shell.NewFile(folder, "part.txt", "x");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Command("Document.MarkFileOutOfDate");
            // After the first command the file's status is NeedsUpdating; the second command must
            // clear it.
            Assert.Equal(Connectivity.Proxies.Document.DocumentServiceProxy.FileStatus.NeedsUpdating, file.Status);
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Command("Document.MarkFileCurrent");
            Assert.NotEqual(Connectivity.Proxies.Document.DocumentServiceProxy.FileStatus.NeedsUpdating, file.Status);
        }

        [Fact]
        public void MarkNeedsUpdate_OfferedWhileAnySelectedFileIsNotMarked()
        {
            FolderRec folder = Shell.NewFolder("markmixed");
            Shell.NewFile(folder, "a.txt", "a");
            // b.txt is already marked and a.txt is not.
            Shell.NewFile(folder, "b.txt", "b").Status = Connectivity.Proxies.Document.DocumentServiceProxy.FileStatus.NeedsUpdating;
            Shell.Select(Shell.PathOf(folder), "a.txt", "b.txt");
            // The command stays enabled while at least one selected file, here a.txt, is unmarked.
            Assert.True(Shell.State("Document.MarkFileOutOfDate").Enabled);
        }

        [Fact]
        public void Archive_IsHiddenWhileTheServerRefusesArchiving()
        {
            FolderRec folder = Shell.NewFolder("archive");
            Shell.NewFile(folder, "part.txt", "x");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            // Check Out stays visible for the same selection, so the selection itself is not what
            // hides Archive.
            Assert.False(Shell.State("Document.ArchiveFile").Visible);
            Assert.True(Shell.State("Document.CheckOut").Visible);
        }

        [Fact]
        public void EmptyTrashBin_ConfirmedItemsArePurged()
        {
            FolderRec folder = Shell.NewFolder("empty");
            FileRec file = Shell.NewFile(folder, "gone.txt", "x");
            Store.DeleteFile(file.MasterId);
            Shell.SelectNode("Trash Bin");
            // Yes answers the confirmation that emptying the trash asks.
            Shell.AnswerMessage("Yes");
            Shell.Command("TrashBin.Empty");
            // Purged means gone from the store's Files entirely, and the trash list is empty too.
            Assert.False(Store.Files.ContainsKey(file.MasterId));
            Assert.Empty(Store.TrashFiles());
        }
        [Fact]
        public void PackAndGo_DwfxOfAFileWithoutViewFileSaysSo()
        {
            FolderRec folder = Shell.NewFolder("packview");
            Shell.NewFile(folder, "notes.txt", "notes");
            string target = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "viewpack-" + folder.Id)).FullName;
            Shell.Select(Shell.PathOf(folder), "notes.txt");
            // Asks for a DWFx package of a plain text file, which has no view file.
            Shell.Answer("PackAndGoForm", f => { Shell.Find<ComboBox>(f, "m_packageTypeComboBox").SelectedItem = ViewModel.PackageEnum.DWFx; Shell.Accept(f); });
            // Here DialogForm is the folder picker for the package's target.
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, target));
            string message = null;
            Shell.Answer("*MessageBox*", m => { message = Shell.Field<string>(m, "msgbox_text"); Shell.Click(m, "OK"); });
            Shell.Command("Document.PackAndGo");
            // The message must equal the resource text exactly.
            Assert.Equal(Resource.noVisualizationFilesSelectedForPackAndGo, message);
        }
        [Fact]
        public void CreateLocalFolders_AFolderThatCannotBeCreatedIsReportedAsSuch()
        {
            FolderRec folder = Shell.NewFolder("blocked");
            Store.AddFolder(folder.Id, "sub", false);
            // A local file stands where the subfolder would be made.
            Directory.CreateDirectory(Path.GetDirectoryName(Shell.LocalPath(folder, "sub")));
            File.WriteAllText(Shell.LocalPath(folder, "sub"), "in the way");
            Shell.SelectFolder(Shell.PathOf(folder));
            string shown = null;
            Shell.Answer("*MessageBox*", m => { shown = Shell.Field<string>(m, "msgbox_text"); Shell.Click(m, "OK"); });
            Shell.Command("Document.GetFolder");
            // The report starts with this text and must also name the local path that could not be
            // made.
            Assert.StartsWith("Some local folders could not be created", shown);
            Assert.Contains(Shell.LocalPath(folder, "sub"), shown);
        }
    }
}
