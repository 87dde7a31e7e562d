/*
 * Drives the main window's own drag and drop code instead of real mouse input. The first test
 * builds a drag payload from the tree and list selection and drops it on another folder with a
 * Move effect while the move question is answered Cancel. It then checks that the file is still
 * alone in its source folder. The second test presses on a row and moves far enough to begin a
 * drag, then switches folders. It then presses and releases below the new folder's only row, and
 * passes if none of this throws. Both tests share the stub server through Shell.
 */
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
        /// <summary>
        /// Reaches the protected and private instance members of the Forms controls: OnMouseDown,
        /// OnMouseMove, OnMouseUp and the ListView's inner field.
        /// </summary>
        static readonly BindingFlags Inner = BindingFlags.NonPublic | BindingFlags.Instance;

        [Fact]
        public void DragFileOntoFolder_CancelOnTheMoveQuestionLeavesTheFile()
        {
            FolderRec source = Shell.NewFolder("dragkeep"), target = Shell.NewFolder("dragnot");
            FileRec file = Shell.NewFile(source, "kept.txt", "x");
            Shell.SelectFolder(Shell.PathOf(target));
            // Filled inside Shell.Run, so the target folder is read where the window's calls run;
            // the same object is passed to the drop.
            IExplorerObject targetFolder = null;
            Shell.Run(() => targetFolder = Shell.Form.TreeSelection.GetSingleSelection());
            Shell.Select(Shell.PathOf(source), "kept.txt");
            Shell.AnswerMessage("Cancel");
            // The payload pairs the "VaultDataFormat" name with the tree's folder, the listed
            // files and the view; the Move effect is what makes the drop ask the move question
            // that Cancel answers.
            Shell.Run(() => Shell.Form.Drop(targetFolder, new DataObject("VaultDataFormat",
                new VaultDataFormat(Shell.Form.TreeSelection.GetSingleSelection(), Shell.Form.ListSelection.Objects, Shell.Form.ViewControl, false)), DragDropEffects.Move, false));
            // Assert.Single also fails if the folder was emptied or gained a second file, and the
            // MasterId match shows it is the same file.
            Assert.Equal(file.MasterId, Assert.Single(Store.FilesInFolder(source.Id)).MasterId);
        }

        [Fact]
        public void DragFromList_PressBelowTheRowsOfTheNextFolderIsNoError()
        {
            FolderRec four = Shell.NewFolder("dragrows"), one = Shell.NewFolder("dragrow");
            foreach (string name in new[] { "a.txt", "b.txt", "c.txt", "d.txt" }) Shell.NewFile(four, name, "x");
            Shell.NewFile(one, "only.txt", "x");
            Shell.Select(Shell.PathOf(four), "d.txt");
            ListView list = null;
            Control rows = null;
            // OnMouseDown is protected on Control, so it is invoked by reflection on the list's
            // inner row control, where a real press would arrive.
            MethodInfo press = typeof(Control).GetMethod("OnMouseDown", Inner);
            Shell.Run(() =>
            {
                list = Shell.Field<ListView>(Shell.Form, "m_list");
                // item_control is the ListView's private inner control that takes the mouse events
                // over the rows.
                rows = (Control)typeof(ListView).GetField("item_control", Inner).GetValue(list);
                // Escape is waiting when the drag begins: Mono's drag loop takes it and ends the drag where it began.
                Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI"), msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
                xplat.GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null).Invoke(null, new object[] { list.Handle, Enum.ToObject(msg, 0x100), (IntPtr)Keys.Escape, IntPtr.Zero });
                // Row 3 is the fourth of the four rows. The press lands 5 by 3 pixels inside it,
                // and the move goes from there to 80 by 60, which is 75 pixels right and 57 down:
                // far enough to start the drag.
                System.Drawing.Rectangle row = list.Items[3].Bounds;
                press.Invoke(rows, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Y + 3, 0) });
                typeof(Control).GetMethod("OnMouseMove", Inner).Invoke(rows, new object[] { new MouseEventArgs(MouseButtons.Left, 0, row.X + 80, row.Y + 60, 0) });
            });
            // After the drag ends, the list is refilled with the one-file folder, so only index 0
            // is left.
            Shell.SelectFolder(Shell.PathOf(one));
            Shell.Run(() =>
            {
                // 40 pixels below the only row's bottom is blank space; the press and release
                // there must raise nothing even though a drag began in the old list.
                MouseEventArgs blank = new MouseEventArgs(MouseButtons.Left, 1, 5, list.Items[0].Bounds.Bottom + 40, 0);
                press.Invoke(rows, new object[] { blank });
                typeof(Control).GetMethod("OnMouseUp", Inner).Invoke(rows, new object[] { blank });
            });
        }
    }
}
