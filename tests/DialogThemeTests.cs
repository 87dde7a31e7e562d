// Tests: the plug-in's dialogs take the theme the user chose in Tools > Options, as the shell shows them.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class DialogThemeTests
    {
        /// <summary>Tools > Options, the theme at this index of its list, OK; whether the open dialog took it at once.</summary>
        static bool ChooseTheme(int index, bool dark)
        {
            bool followed = false;
            Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                // Setting the skin combo box's index chooses the theme while the dialog is still
                // open.
                Shell.Find<DevExpress.XtraEditors.ComboBoxEdit>(f, "m_skinsComboBox").SelectedIndex = index;
                // Read before Accept: the dialog followed when its brightness is below 0.5 for
                // dark, or at least 0.5 for light.
                followed = f.BackColor.GetBrightness() < 0.5 == dark;
                Shell.Accept(f);
            })));
            // After OK a message box appears; this registered answer clicks its OK.
            Shell.AnswerMessage("OK");
            Shell.MenuItem("Tools", "Options...");
            return followed;
        }

        /// <summary>Opens Options (and its check-in settings), Check In... and Labels... and names each dialog control whose background is not of the theme.</summary>
        static List<string> Unthemed(string folderPath, bool dark)
        {
            var wrong = new List<string>();
            // A control counts as wrong when its background brightness is on the far side of 0.5:
            // above it under the dark theme, at most 0.5 under the light one; the form itself is
            // checked too.
            void Answer(string dialog, params string[] clicks) => Shell.Answer(dialog, f =>
            {
                wrong.AddRange(Shell.All(f).Prepend(f).Where(c => c.BackColor.GetBrightness() > 0.5 == dark).Select(c => dialog + ": " + c.GetType().Name));
                // The clicks are posted so they run after the check, with the dialog fully shown.
                f.BeginInvoke((MethodInvoker)(() => { foreach (string click in clicks) Shell.Click(f, click); }));
            });
            // From Options the check-in settings button opens the settings form, answered with OK,
            // and Options is then cancelled.
            Answer("OptionsForm", "m_checkInSettingsButton", "m_cancelButton");
            Answer("CheckInOptionsSettingsForm", "OK");
            Shell.MenuItem("Tools", "Options...");
            Shell.Select(folderPath, "part.txt");
            Answer("CheckInForm", "m_cancelButton");
            Shell.Command("Document.CheckIn");
            Answer("LabelsForm", "m_closeButton");
            Shell.Command("Document.Labels");
            // Distinct names each dialog and control type once, however many controls of that type
            // failed.
            return wrong.Distinct().ToList();
        }

        [Fact]
        public void DarkTheme_DialogsAreDarkThenLightAgain()
        {
            FolderRec folder = Shell.NewFolder("darkDialogs");
            FileRec file = Shell.NewFile(folder, "part.txt", "one");
            string local = Shell.LocalPath(folder, "part.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, "two");
            // The store records the file as checked out to this machine at the local copy, which
            // Check In then shows.
            Shell.Store.CheckOut(file.MasterId, System.Environment.MachineName, local);
            try
            {
                // Index 1 is taken as dark and index 0 as light, and both must be followed at once
                // and by every dialog.
                Assert.True(ChooseTheme(1, true));
                Assert.Empty(Unthemed(Shell.PathOf(folder), true));
                Assert.True(ChooseTheme(0, false));
                Assert.Empty(Unthemed(Shell.PathOf(folder), false));
            }
            finally { Shell.Run(() => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.SetUpMainFormTheme(Shell.Form, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.LightTheme)); }
        }

        [Fact]
        public void DarkTheme_SelectedNodeReadableWithoutFocus()
        {
            FolderRec folder = Shell.NewFolder("darkNode");
            try
            {
                Assert.True(ChooseTheme(1, true));
                Shell.SelectFolder(Shell.PathOf(folder));
                float contrast = 0;
                Shell.Run(() =>
                {
                    TreeView tree = Shell.Field<TreeView>(Shell.Form, "m_tree");
                    // Focus moves to the list so the selected node is drawn as it looks without
                    // focus.
                    Shell.Field<ListView>(Shell.Form, "m_list").Focus();
                    Assert.False(tree.Focused);
                    // The node's bounds are shrunk by 2 pixels on each side so the border is left
                    // out.
                    Rectangle node = Rectangle.Inflate(tree.SelectedNode.Bounds, -2, -2);
                    using (var bmp = new Bitmap(tree.Width, tree.Height))
                    {
                        tree.DrawToBitmap(bmp, new Rectangle(Point.Empty, tree.Size));
                        // The background is sampled at the inner top-right pixel, where the text
                        // is least likely to be.
                        float back = bmp.GetPixel(node.Right - 1, node.Top).GetBrightness();
                        // Contrast is the largest brightness difference from that background over
                        // all pixels inside the node.
                        for (int x = node.Left; x < node.Right; x++)
                            for (int y = node.Top; y < node.Bottom; y++) contrast = System.Math.Max(contrast, System.Math.Abs(bmp.GetPixel(x, y).GetBrightness() - back));
                    }
                });
                // Readable needs a difference above 0.3, for instance text at 0.9 on a background
                // at 0.2 gives 0.7.
                Assert.True(contrast > 0.3, "text to background " + contrast);
            }
            finally { Shell.Run(() => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.SetUpMainFormTheme(Shell.Form, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.LightTheme)); }
        }
    }
}
