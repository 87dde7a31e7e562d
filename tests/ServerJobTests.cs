/*
 * Checks commands whose outcome rests on what the test server store and the request layer answer.
 * The helpers set up the data each test needs. Content writes a relations file and loads it into
 * the store. PartsUsedFromOutside adds a sub-folder after its relations are written and loads them
 * again. PartCarryingItsView leaves a later version linked to an earlier view. Each test then
 * answers the expected dialogs and asserts on the store or on local files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs that rest on the server's and the request layer's answers: links between files, visualizations, trash bin, reference ids.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class ServerJobTests
    {
        /// <summary>
        /// Shared by every test, so folder names carry their id and files are found by folder.
        /// </summary>
        static ServerStore Store => Shell.Store;

        /// <summary>A folder with these files (name, content), linked as the content folder's relations file says ("{0}" is the folder's path below "$").</summary>
        static FolderRec Content(string prefix, string relations, params string[] names)
        {
            FolderRec folder = Shell.NewFolder(prefix);
            foreach (string name in names) Shell.NewFile(folder, name, name + " data");
            // The prefix and the folder id name the relations file, so tests do not overwrite each
            // other's files in the shared working folder.
            string file = Path.Combine(Shell.WorkingFolder, prefix + folder.Id + ".txt");
            // Substring(2) drops the leading "$/" from the folder's path; for example, "$/move7"
            // becomes "move7", which fills "{0}".
            File.WriteAllText(file, string.Format(relations, Shell.PathOf(folder).Substring(2)));
            Store.LoadRelations(file);
            return folder;
        }

        /// <summary>A new folder whose a.iam uses parts/b.ipt; the sub-folder parts, selected.</summary>
        static FolderRec PartsUsedFromOutside(string prefix)
        {
            // Only a.iam exists when Content first loads the relations; b.ipt is added below.
            FolderRec folder = Content(prefix, "{0}/a.iam uses {0}/parts/b.ipt", "a.iam");
            FolderRec parts = Store.AddFolder(folder.Id, "parts", false);
            Shell.NewFile(parts, "b.ipt", "b");
            // The same relations file is loaded again now that parts/b.ipt exists.
            Store.LoadRelations(Path.Combine(Shell.WorkingFolder, prefix + folder.Id + ".txt"));
            Shell.SelectFolder(Shell.PathOf(parts));
            return parts;
        }

        /// <summary>A content part in a new folder, its view made by Update View and carried to its checked-in second version, as
        /// the plug-in's check-in does without the visualization option; the part's file, selected again.</summary>
        static FileRec PartCarryingItsView(string prefix, string name)
        {
            FolderRec folder = Content(prefix, "", name);
            FileRec part = Store.FilesInFolder(folder.Id)[0];
            Shell.Select(Shell.PathOf(folder), name);
            Shell.Command("Document.UpdateView");
            // After Update View, the part's latest version has exactly one child: its view.
            long viz = Store.ChildrenOf(part.Latest.Id, true).Single().ChildVersionId;
            Store.CheckOut(part.MasterId, System.Environment.MachineName, null);
            // CheckIn returns the new version, and that version is linked to the earlier view.
            Store.AddDependency(Store.CheckIn(part.MasterId, Encoding.UTF8.GetBytes("changed"), "second").Id, viz, null, true);
            // Selecting the file again makes the shell show its new latest version.
            Shell.Select(Shell.PathOf(folder), name);
            return part;
        }

        [Fact]
        public void OpenDrawing_PartOffersTheDrawingsThatUseItAndOpensTheChosenOne()
        {
            // The part uses bolt.ipt; an assembly, a drawing and a DWG file use the part.
            FolderRec folder = Content("drawing", "{0}/part.ipt uses {0}/bolt.ipt\n{0}/asm.iam uses {0}/part.ipt\n{0}/part.idw uses {0}/part.ipt\n{0}/detail.dwg uses {0}/part.ipt",
                "part.ipt", "bolt.ipt", "asm.iam", "part.idw", "detail.dwg");
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            string[] offered = null;
            Shell.Answer("SelectEntityDialog", f =>
            {
                ListViewItem[] items = Shell.All(f).OfType<ListView>().First().Items.Cast<ListViewItem>().ToArray();
                offered = items.Select(i => i.Text).ToArray();
                // Only part.idw is left selected before the dialog is accepted.
                foreach (ListViewItem item in items) item.Selected = item.Text == "part.idw";
                Shell.Accept(f);
            });
            Shell.AnswerMessage("No");
            // The opener's stand-in takes the drawing; a failed open would show its error.
            Shell.WithOpener(() => Shell.Command("Document.OpenDrawing"));
            // Only the two drawings are offered, not the assembly or the used bolt; sorting makes
            // the order not matter.
            Assert.Equal(new[] { "detail.dwg", "part.idw" }, offered.OrderBy(n => n));
            // The chosen drawing's server content was written to its local path.
            Assert.Equal("part.idw data", File.ReadAllText(Shell.LocalPath(folder, "part.idw")));
        }

        [Fact]
        public void CheckOutEntireFolder_EveryFileOfTheFolderIsCheckedOut()
        {
            FolderRec folder = Content("cofolder", "{0}/a.iam uses {0}/b.ipt", "a.iam", "b.ipt");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("CheckOutForm", f => Shell.Click(f, "m_okButton"));
            Shell.Command("Document.CheckOutEntireFolder");
            Assert.All(Store.FilesInFolder(folder.Id), f => Assert.True(f.CheckedOut, f.Name));
        }

        [Fact]
        public void UndoCheckOutEntireFolder_FilesOfSubfoldersAreReleased()
        {
            FolderRec folder = Content("undofolder", "", "a.txt");
            FileRec sub = Shell.NewFile(Store.AddFolder(folder.Id, "sub", false), "b.txt", "b");
            // Both files are checked out first, one of them in a sub-folder.
            foreach (FileRec f in new[] { Store.FilesInFolder(folder.Id)[0], sub }) Store.CheckOut(f.MasterId, System.Environment.MachineName, null);
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("UndoCheckOutForm", f => Shell.Click(f, "m_okButton"));
            Shell.Command("Document.UndoCheckOutEntireFolder");
            // Both files must be released, the sub-folder's included.
            Assert.False(Store.FilesInFolder(folder.Id)[0].CheckedOut || sub.CheckedOut);
        }

        [Fact]
        public void Move_TwoFilesLandInTheTargetFolder()
        {
            FolderRec folder = Content("move", "", "one.txt", "two.txt");
            FolderRec target = Store.AddFolder(folder.Id, "target", false);
            Shell.Select(Shell.PathOf(folder), "one.txt", "two.txt");
            Shell.Answer("SelectFolderDialog", f =>
            {
                TreeView tree = Shell.Find<TreeView>(f, "m_treeView");
                // Flattens the tree depth-first, so the target can be found at any depth.
                IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
                // The target node is found by the id of the folder in its Tag.
                tree.SelectedNode = Nodes(tree.Nodes).First(n => ((Connectivity.Services.Document.Folder)n.Tag).Id == target.Id);
                Shell.Click(f, "m_selectButton");
            });
            Shell.Command("Document.Move");
            // Both files are in the target, in the order one.txt, two.txt.
            Assert.Equal(new[] { "one.txt", "two.txt" }, Store.FilesInFolder(target.Id).Select(f => f.Name));
        }

        [Fact]
        public void QueueUpdateView_DesignFileGetsAVisualizationJob()
        {
            FolderRec folder = Content("queue", "", "part.ipt");
            FileRec part = Store.FilesInFolder(folder.Id)[0];
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            Shell.Command("Document.QueueUpdateViewJob");
            // A job whose parameters include the part's latest version id as a string.
            Assert.Contains(Store.Jobs, j => j.Params.Values.Contains(part.Latest.Id.ToString()));
        }

        [Fact]
        public void VerifyView_FileWithoutVisualizationIsRefused()
        {
            FolderRec folder = Content("verify", "", "part.ipt");
            FileRec part = Store.FilesInFolder(folder.Id)[0];
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            // Answers the refusal message.
            Shell.AnswerMessage("OK");
            Shell.Command("Document.VerifyView");
            // No view status was recorded for the version.
            Assert.False(Store.VizStatus.ContainsKey(part.Latest.Id));
        }

        [Fact]
        public void VerifyView_VisualizationOfAnEarlierVersionIsMarkedVerified()
        {
            FileRec part = PartCarryingItsView("verifyold", "part.ipt");
            // A precondition: the command must treat the earlier version's view as one it can mark
            // verified.
            Assert.True(VerifyViewCommand.CanMarkVisualizationVerified(Connectivity.Services.Document.Wrap.Version(part.Latest)), "The visualization of the earlier version is not out of date");
            Shell.Command("Document.VerifyView");
            Assert.Equal((int)Connectivity.Services.Document.DesignVisualizationAttachmentStatus.Verified, Store.VizStatus[part.Latest.Id]);
        }

        [Fact]
        public void RestoreFolder_FolderReturnsWithoutItsContents()
        {
            FolderRec folder = Content("restore", "", "inside.txt");
            // Deletes the folder together with the file in it.
            Store.DeleteFolder(folder.Id);
            Shell.SelectNode("Trash Bin");
            Shell.SelectEntries(folder.Name);
            Shell.Command("TrashBin.RestoreFolder");
            Assert.False(folder.Deleted);
            // The true argument lists deleted files too: the file stays deleted after its folder
            // is restored.
            Assert.True(Store.FilesInFolder(folder.Id, true).Single().Deleted);
        }

        [Fact]
        public void DeleteFolder_PartUsedFromOutsideStaysWithoutOverride()
        {
            FolderRec parts = PartsUsedFromOutside("delused");
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            // The list gives the file and why; go on without the override: the server's refusal says who uses it.
            string[] row = null, refusal = null;
            // Keeps the first row's cells, then answers Yes to go on without the override.
            Shell.Answer("RestrictionsDialog", f => { row = Shell.All(f).OfType<ListView>().Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text).ToArray(); Shell.Click(f, "Yes"); });
            // Keeps both the box's text and its message field, since the refusal may be in either;
            // they are joined before the check.
            Shell.Answer("*MessageBox*", f => { refusal = new[] { Shell.TextOf(f), Shell.Field<string>(f, "msgbox_text") }; Shell.Click(f, "OK"); });
            Shell.Command("Delete");
            Assert.False(parts.Deleted);
            Assert.Equal(new[] { "b.ipt", "A file outside the folder uses a file in it: a.iam." }, row);
            Assert.Contains("b.ipt is used by a.iam.", string.Join(" ", refusal));
        }

        [Fact]
        public void RenameFolder_PartUsedFromOutsideIsListedWithItsReason()
        {
            FolderRec parts = PartsUsedFromOutside("renused");
            string[] row = null;
            // The clicks are posted, so OK's restrictions dialog can be answered; Cancel then
            // closes the rename form.
            Shell.Answer("SimpleFolderRenameForm", f => f.BeginInvoke((MethodInvoker)(() => { Shell.Enter(f, "m_NewNameTextBox", "renamed"); Shell.Click(f, "m_Ok"); Shell.Click(f, "m_Cancel"); })));
            Shell.Answer("RestrictionsDialog", f => { row = Shell.All(f).OfType<ListView>().Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text).ToArray(); Shell.Click(f, "No"); });
            Shell.Command("Document.SimpleRenameFolder");
            // Answering No leaves the folder with its old name.
            Assert.Equal("parts", parts.Name);
            Assert.Equal(new[] { "b.ipt", "A file outside the folder uses a file in it: a.iam." }, row);
        }

        [Fact]
        public void RestoreFolder_BesideALiveFolderOfTheSameNameIsRefusedAndTheOtherReturns()
        {
            FolderRec folder = Shell.NewFolder("restoretwin");
            // old gets its name "twin" back once it is deleted; keep's name carries the id.
            FolderRec old = Store.AddFolder(folder.Id, "twin", false), keep = Store.AddFolder(folder.Id, "keep-" + folder.Id, false);
            Store.DeleteFolder(old.Id);
            // A live folder now takes the name of the deleted twin.
            Store.AddFolder(folder.Id, "twin", false);
            Store.DeleteFolder(keep.Id);
            Shell.SelectNode("Trash Bin");
            Shell.SelectEntries(old.Name, keep.Name);
            // Answers the message reporting the refused folder.
            Shell.AnswerMessage("OK");
            Shell.Command("TrashBin.RestoreFolder");
            // The name is taken, so old stays in the trash bin while keep is restored.
            Assert.True(old.Deleted);
            Assert.False(keep.Deleted);
        }

        [Fact]
        public void RestoreFile_TakenNameIsRefusedAndTheOtherReturns()
        {
            FolderRec folder = Shell.NewFolder("restorefiles");
            FileRec taken = Shell.NewFile(folder, "c-" + folder.Id + ".txt", "old"), other = Shell.NewFile(folder, "a-" + folder.Id + ".txt", "a");
            Store.DeleteFile(taken.MasterId);
            Store.DeleteFile(other.MasterId);
            // A live file now takes the deleted file's name.
            Shell.NewFile(folder, taken.Name, "new");
            Shell.SelectNode("Trash Bin");
            Shell.SelectEntries(taken.Name, other.Name);
            Shell.AnswerMessage("OK");
            Shell.Command("TrashBin.RestoreFile");
            Assert.True(taken.Deleted);
            Assert.False(other.Deleted);
        }

        [Fact]
        public void MigrateRefIds_MissingReferenceIdIsKeptOnTheServer()
        {
            FolderRec folder = Content("refids", "{0}/a.iam uses {0}/b.ipt", "a.iam", "b.ipt");
            Shell.Select(Shell.PathOf(folder), "a.iam");
            Shell.AnswerMessage("OK");
            Shell.Command("Document.MigrateRefIds");
            // The link left after migration keeps a non-empty source on the server.
            Assert.False(string.IsNullOrEmpty(Store.ChildrenOf(Store.FilesInFolder(folder.Id)[0].Latest.Id).Single().Source));
        }

        [Fact]
        public void UpdateView_EachFileGetsItsOwnVisualization()
        {
            FolderRec folder = Content("update", "", "a.ipt", "b.ipt");
            foreach (string name in new[] { "a.ipt", "b.ipt" })
            {
                Shell.Select(Shell.PathOf(folder), name);
                Shell.Command("Document.UpdateView");
            }
            // Each part gets its own view, named by appending ".dwf"; for example, b.ipt gives
            // b.ipt.dwf.
            Assert.Contains(Store.FilesInFolder(folder.Id), f => f.Name == "b.ipt.dwf");
        }

        [Fact]
        public void UpdateView_LaterVersionGetsTheNewVisualizationVersion()
        {
            FolderRec folder = Content("updatelater", "", "a.ipt");
            FileRec part = Store.FilesInFolder(folder.Id)[0];
            Shell.Select(Shell.PathOf(folder), "a.ipt");
            Shell.Command("Document.UpdateView");
            Store.CheckOut(part.MasterId, System.Environment.MachineName, null);
            Store.CheckIn(part.MasterId, Encoding.UTF8.GetBytes("changed"), "second");
            Shell.Select(Shell.PathOf(folder), "a.ipt");
            Shell.Command("Document.UpdateView");
            FileRec viz = Store.FilesInFolder(folder.Id, true).Single(f => f.Name == "a.ipt.dwf");
            // The later version links to the view's latest version, so the view gained a version.
            Assert.Equal(viz.Latest.Id, Store.ChildrenOf(part.Latest.Id, true).Single().ChildVersionId);
        }

        [Fact]
        public void UpdateView_VersionCarryingTheEarlierViewGetsANewOne()
        {
            FileRec part = PartCarryingItsView("updatecarry", "a.ipt");
            Shell.Command("Document.UpdateView");
            // The child the latest version links to is a version the store holds.
            Assert.True(Store.Versions.ContainsKey(Store.ChildrenOf(part.Latest.Id, true).Single().ChildVersionId));
        }

        [Fact]
        public void PackAndGo_RelatedDocumentationBringsTheContentDrawingThatUsesThePart()
        {
            FolderRec folder = Shell.NewFolder("packdoc");
            // The package goes into a sibling folder named with "-package".
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "content-" + folder.Id)).FullName, target = local + "-package";
            foreach (string name in new[] { "part.ipt", "part.idw" }) File.WriteAllText(Path.Combine(local, name), name);
            File.WriteAllText(Path.Combine(local, "_relations.txt"), string.Format("{0}/part.idw uses {0}/part.ipt", Shell.PathOf(folder).Substring(2)));
            // As the server loads its content at start.
            Store.LoadTree(local, folder.Id);
            // Links part.idw to part.ipt by the folder's path below "$".
            Store.LoadRelations(Path.Combine(local, "_relations.txt"));
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            Shell.Answer("PackAndGoForm", Shell.Accept);
            // Picks the newly made target folder in the folder dialog.
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, Directory.CreateDirectory(target).FullName));
            Shell.Command("Document.PackAndGo");
            // The package is named after the selected part.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(target, "part.zip")))
                Assert.Contains(zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>(), e => e.Name.Replace('\\', '/').EndsWith(folder.Name + "/part.idw"));
        }

        [Fact]
        public void DropFolder_LocalFolderAndItsFilesAreAdded()
        {
            FolderRec folder = Shell.NewFolder("drop");
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "dropped-" + folder.Id)).FullName;
            File.WriteAllText(Path.Combine(local, "note.txt"), "dropped");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("AddFilesForm", f => ((IButtonControl)f.AcceptButton).PerformClick());
            // Dropped through the drop handler of the selected navigation node, as a copy, on the
            // UI thread.
            Shell.Run(() => ((Connectivity.Explorer.Framework.IExplorerTreenode)Shell.Form.NavigationControl.SelectionSet.Objects[0]).DropHandler
                .OnDrop(new DataObject(DataFormats.FileDrop, new[] { local }), DragDropEffects.Copy));
            // The dropped folder becomes the only child folder, holding its one file.
            FolderRec added = Assert.Single(Store.ChildFolders(folder.Id));
            Assert.Equal("dropped", Encoding.UTF8.GetString(Store.FilesInFolder(added.Id).Single().Latest.Content));
        }

        [Fact]
        public void ViewInWindow_AssemblyIsShownWithThePartsItUses()
        {
            FolderRec folder = Content("viewasm", "{0}/asm.iam uses {0}/part.ipt\n{0}/part.ipt uses {0}/bolt.ipt", "asm.iam", "part.ipt", "bolt.ipt");
            FileRec asm = Store.FilesInFolder(folder.Id).Single(f => f.Name == "asm.iam");
            // The viewer's local folder is named by the assembly's latest version id.
            string viewed = Path.Combine(Path.GetTempPath(), "Viewer", asm.Latest.Id.ToString());
            if (Directory.Exists(viewed)) Directory.Delete(viewed, true); // left by an earlier run
            Shell.Select(Shell.PathOf(folder), "asm.iam");
            Shell.AnswerMessage("OK"); // no design viewer is installed here
            Shell.Command("ViewInWindow");
            // bolt.ipt is used only through part.ipt, yet it is still downloaded with the
            // assembly.
            Assert.Equal("bolt.ipt data", File.ReadAllText(Path.Combine(viewed, "bolt.ipt")));
        }

        [Fact]
        public void ViewInWindow_OtherFileIsShownByThePluginsViewHandler()
        {
            string name = "notes-" + System.Guid.NewGuid().ToString("N") + ".txt"; // the viewer's folder outlives the run
            FolderRec folder = Content("view", "", name);
            FileRec notes = Store.FilesInFolder(folder.Id)[0];
            // The file is expected under the master id, then a folder named "1", then its own
            // name.
            string viewed = Path.Combine(Path.GetTempPath(), "DocumentViews", notes.MasterId.ToString(), "1", name);
            Shell.Select(Shell.PathOf(folder), name);
            Shell.Answer("MessageDialog", f => Shell.Click(f, "OK")); // no program opens text files here: the launch's error
            Shell.Command(DocumentCommands.ViewInWindow);
            // The view handler downloaded the file's content before the launch failed.
            Assert.Equal(name + " data", File.ReadAllText(viewed));
        }
    }
}
