/*
 * Exercises navigation in the explorer's main window: the shortcuts pane, going to a file's
 * folder, F2 rename in the tree, and drops of local files, vault files and custom objects. Each
 * test creates records in the shared ServerStore and drives the form inside Shell.Run, calling
 * protected Control methods through reflection where needed. It then checks either the tree and
 * list selection or the store. Test order is set by the ByName orderer named on the class.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The main window's navigation: shortcuts pane, going to a file's folder, in-place folder rename, drag and drop.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class NavigationTests
    {
        static ServerStore Store => Shell.Store;
        static ExplorerForm Form => Shell.Form;
        /// <summary>
        /// The tree's single selected object, read fresh on each use.
        /// </summary>
        static IExplorerObject TreeSelected => Form.TreeSelection.GetSingleSelection();
        /// <summary>
        /// Control.OnClick is protected, so it is called through reflection to raise the list's
        /// Click as a user's click would.
        /// </summary>
        static readonly MethodInfo OnClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Wraps a store record in the explorer object type the UI uses, so a command can take it
        /// as its selection.
        /// </summary>
        static FileExplorerObject FileObject(FileRec file) => new FileExplorerObject(Connectivity.Services.Document.Wrap.File(file));

        [Fact]
        public void Shortcuts_FileShortcutShowsInNavigationPaneAndGoesToTheFile()
        {
            FolderRec folder = Shell.NewFolder("shortcut");
            Shell.NewFile(folder, "part.txt", "x");
            Shell.Select(Shell.PathOf(folder), "part.txt");
            Shell.Command("Document.CreateShortcut");
            // Moving to another folder first means any later change of folder can only come from
            // the shortcut.
            Shell.SelectFolder(Shell.PathOf(Shell.NewFolder("elsewhere")));
            Shell.Run(() =>
            {
                ListBox shortcuts = Form.Controls.Find("VaultExplorerShortcutPanel", true).Single().Controls.OfType<ExplorerShortcutControl>().Single().Controls.OfType<ListBox>().Single();
                // The new shortcut is expected as the last list item.
                shortcuts.SelectedIndex = shortcuts.Items.Count - 1;
                Assert.Equal("part.txt", shortcuts.SelectedItem.ToString());
                OnClick.Invoke(shortcuts, new object[] { EventArgs.Empty });
            });
            // After the click, the tree shows the file's folder and the list selects that file
            // alone.
            Assert.Equal(folder.Id, ((DocFolder)TreeSelected).Id);
            Assert.Equal("part.txt", Assert.Single(Form.ListSelection.Objects.Cast<IExplorerObject>()).Name);
        }

        [Fact]
        public void Shortcuts_FolderSelectedInTheTreeGetsAShortcut()
        {
            FolderRec folder = Shell.NewFolder("folderShortcut");
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Command("Document.CreateShortcut");
            Shell.Run(() => Assert.Contains(ExplorerApp.ShortcutMgr.Root.Children, s => s.Name == folder.Name));
        }

        [Fact]
        public void GoToFolder_FileFoundElsewhereShowsItsFolderWithTheFileSelected()
        {
            FolderRec folder = Shell.NewFolder("goto");
            FileRec file = Shell.NewFile(folder, "found.txt", "x");
            Shell.SelectFolder(Shell.PathOf(Shell.NewFolder("search")));
            // As from a search result: the file is the selection while another folder is shown.
            Shell.Run(() =>
            {
                // A context taken from the form, with its selection replaced by the file, so the
                // command sees a file outside the shown folder.
                ExplorerCommandContext context = Form.CreateContext();
                context.CurrentSelectionSet = new ExplorerSelectionContainer(new[] { FileObject(file) });
                // The handler found for that selection must report success from Run.
                Assert.True(ExplorerApp.Application.CommandConfiguration.FindCommand("Document.GoToFolder").GetHandler(context.CurrentSelectionSet).Run(context));
            });
            Assert.Equal(folder.Id, ((DocFolder)TreeSelected).Id);
            Assert.Equal("found.txt", Assert.Single(Form.ListSelection.Objects.Cast<IExplorerObject>()).Name);
        }

        [Fact]
        public void RenameFolderInPlace_EditedTreeNodeRenamesTheFolder()
        {
            FolderRec folder = Shell.NewFolder("inplace");
            Shell.SelectFolder(Shell.PathOf(folder));
            TreeNode node = null;
            Shell.Run(() =>
            {
                // The tree node is read from the context before F2, so the same node can be
                // checked for edit mode afterwards.
                node = (TreeNode)Form.CreateContext().DynamicContext["ActiveExplorerTreeViewNode"];
                // F2 goes through the form's protected OnKeyDown, as a key press on the form
                // would.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { new KeyEventArgs(Keys.F2) });
            });
            // Checked in a second Run, after the one that pressed F2 has returned.
            Shell.Run(() =>
            {
                Assert.True(node.IsEditing);
                // The edit box is the tree view's single TextBox; EndEdit(false) commits the edit
                // rather than cancelling it.
                node.TreeView.Controls.OfType<TextBox>().Single().Text = "Edited-" + folder.Id;
                node.EndEdit(false);
            });
            Assert.Equal("Edited-" + folder.Id, Store.GetFolder(folder.Id).Name);
        }

        [Fact]
        public void DropLocalFile_DroppedFileIsUploadedIntoTargetFolder()
        {
            FolderRec folder = Shell.NewFolder("drop");
            string local = Path.Combine(Shell.WorkingFolder, "dropped-" + folder.Id + ".txt");
            File.WriteAllText(local, "dropped content");
            Shell.SelectFolder(Shell.PathOf(folder));
            // The add-files form is accepted with its own accept button.
            Shell.Answer("AddFilesForm", f => ((IButtonControl)f.AcceptButton).PerformClick());
            // A FileDrop data object listing one local path, dropped with Copy onto the selected
            // tree folder; Drop must return true.
            Shell.Run(() => Assert.True(Form.Drop(TreeSelected, new DataObject(DataFormats.FileDrop, new[] { local }), DragDropEffects.Copy, false)));
            FileRec added = Assert.Single(Store.FilesInFolder(folder.Id));
            // The stored content, read as UTF-8, must match what was written locally.
            Assert.Equal("dropped content", System.Text.Encoding.UTF8.GetString(added.Latest.Content));
        }

        [Fact]
        public void DragFileOntoFolder_FileMovesThere()
        {
            FolderRec source = Shell.NewFolder("dragfrom"), target = Shell.NewFolder("dragto");
            FileRec file = Shell.NewFile(source, "moved.txt", "x");
            Shell.SelectFolder(Shell.PathOf(target));
            IExplorerObject targetFolder = null;
            // Captured while it is the tree selection, before the source folder replaces it.
            Shell.Run(() => targetFolder = TreeSelected);
            Shell.Select(Shell.PathOf(source), "moved.txt");
            // Answers the message box the move raises with OK.
            Shell.AnswerMessage("OK");
            Shell.Run(() =>
            {
                // Built from the source folder and the list's selected objects, as a drag from the
                // list would carry them.
                VaultDataFormat dragged = new VaultDataFormat(TreeSelected, Form.ListSelection.Objects, Form.ViewControl, false);
                // Dropped with Move onto the target captured earlier; the file must leave the
                // source and keep its master id in the target.
                Assert.True(Form.Drop(targetFolder, new DataObject("VaultDataFormat", dragged), DragDropEffects.Move, false));
            });
            Assert.Empty(Store.FilesInFolder(source.Id));
            Assert.Equal(file.MasterId, Assert.Single(Store.FilesInFolder(target.Id)).MasterId);
        }

        [Fact]
        public void DragCustomObjectOntoFolder_ItIsLinkedThere()
        {
            FolderRec target = Shell.NewFolder("linkto");
            // The entity class name carries the folder id so it is unique in the shared store; the
            // entity is named P-7.
            CustomEntityRec pump = Store.AddCustomEntity(Store.AddEntityClass("Pump-" + target.Id, "Pump", "Pumps").Id, "P-7");
            Shell.SelectFolder(Shell.PathOf(target));
            Shell.Run(() =>
            {
                IExplorerObject dragged = new CustomEntityExplorerObject(Connectivity.Services.Document.Wrap.CustomEntity(pump));
                DataObject data = new DataObject("VaultDataFormat", new VaultDataFormat(dragged, new System.Collections.ArrayList { dragged }, null, false));
                // Move and Link are both allowed; the assertion checks that a link from the folder
                // to the entity was stored.
                Assert.True(Form.Drop(TreeSelected, data, DragDropEffects.Move | DragDropEffects.Link, false));
            });
            Assert.Contains(Store.LinksFrom(target.Id), l => l.ToId == pump.Id);
        }
    }
}
