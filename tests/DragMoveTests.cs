using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Dragging in the main window: the move question's answer and the list after a drag from it.</summary>
    public class DragMoveTests
    {
        static ServerStore Store => Shell.Store;
        static readonly BindingFlags Inner = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void DragFileOntoFolder_CancelOnTheMoveQuestionLeavesTheFile()
        {
            FolderRec source = Shell.NewFolder("dragkeep"), target = Shell.NewFolder("dragnot");
            FileRec file = Shell.NewFile(source, "kept.txt", "x");
            Shell.SelectFolder(Shell.PathOf(target));
            IExplorerObject targetFolder = null;
            Shell.Run(() => targetFolder = Shell.Form.TreeSelection.GetSingleSelection());
            Shell.Select(Shell.PathOf(source), "kept.txt");
            Shell.AnswerMessage("Cancel");
            Shell.Run(() => Shell.Form.Drop(targetFolder, new DataObject("VaultDataFormat",
                new VaultDataFormat(Shell.Form.TreeSelection.GetSingleSelection(), Shell.Form.ListSelection.Objects, Shell.Form.ViewControl, false)), DragDropEffects.Move, false));
            Assert.Equal(file.MasterId, Assert.Single(Store.FilesInFolder(source.Id)).MasterId);
        }
    }
}
