// Tests: the shell's state across sign-out and theme changes, as the shell runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class ShellStateTests
    {
        /// <summary>
        /// Walks from the shortcut panel, found by name anywhere under the main form, to its one
        /// shortcut control and that control's one list box; each Single throws on none or several.
        /// </summary>
        static ListBox Shortcuts => Shell.Form.Controls.Find("VaultExplorerShortcutPanel", true).Single().Controls.OfType<ExplorerShortcutControl>().Single().Controls.OfType<ListBox>().Single();

        [Fact]
        public void SignOut_ShortcutsSelectNothingUntilSignIn()
        {
            FolderRec folder = Shell.NewFolder("signedOutShortcut");
            Shell.SelectFolder(Shell.PathOf(folder));
            // Creating a shortcut to the new folder gives the list at least one item to click
            // while signed out.
            Shell.Command("Document.CreateShortcut");
            try
            {
                // Signing out inside the try lets the finally sign back in even if the assertion
                // fails, so later tests start signed in.
                Shell.MenuItem("File", "Sign Out");
                Shell.Run(() =>
                {
                    for (int i = 0; i < Shortcuts.Items.Count; i++)
                    {
                        Shortcuts.SelectedIndex = i;
                        // ListBox has no public click, so the protected OnClick is invoked through
                        // reflection to raise Click on the selected item.
                        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Shortcuts, new object[] { EventArgs.Empty });
                    }
                    Assert.Equal(ExplorerApp.Application.Title, Shell.Form.Text);
                });
            }
            finally { Shell.MenuItem("File", "Sign In"); }
            // The shortcut made before sign-out is listed again once signed in.
            Shell.Run(() => Assert.Contains(folder.Name, Shortcuts.Items.Cast<object>().Select(i => i.ToString())));
        }

        [Fact]
        public void DarkTheme_TabsShownAfterwardsTakeIt()
        {
            FolderRec folder = Shell.NewFolder("darkTabs");
            Shell.NewFile(folder, "part.txt", "x");
            // BeginInvoke runs the change after the handler returns, once the dialog pumps
            // messages; it picks the second skin entry and accepts.
            Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Find<DevExpress.XtraEditors.ComboBoxEdit>(f, "m_skinsComboBox").SelectedIndex = 1;
                Shell.Accept(f);
            })));
            Shell.AnswerMessage("OK");
            // Visible controls under every tab page except the navigation pane's pages, whose
            // grandparent is the ExplorerNavBarControl.
            IEnumerable<Control> Tabs() => Shell.All(Shell.Form).OfType<TabPage>().Where(t => !(t.Parent.Parent is ExplorerNavBarControl)).SelectMany(Shell.All).Where(c => c.Visible);
            try
            {
                Shell.MenuItem("Tools", "Options...");
                Shell.Select(Shell.PathOf(folder), "part.txt");
                // Fails on any control drawn light on light, with both brightnesses above 0.8.
                Shell.Run(() => Assert.DoesNotContain(Tabs(), c => c.ForeColor.GetBrightness() > 0.8 && c.BackColor.GetBrightness() > 0.8));
            }
            finally { Shell.Run(() => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.SetUpMainFormTheme(Shell.Form, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.LightTheme)); }
            // Back to Light, they are light again.
            Shell.Run(() => Assert.DoesNotContain(Tabs(), c => c.BackColor.GetBrightness() < 0.5));
        }
    }
}
