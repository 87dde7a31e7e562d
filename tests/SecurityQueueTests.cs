/*
 * Checks two cases. A custom object whose override list is set on the server shows a read-only
 * security tab in the main pane. Queue Update View on a project file alone queues no job, and its
 * box leaves out the sentence about the other files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>A custom object's security tab in the main pane, and the box of Queue Update View when no job was queued.</summary>
    public class SecurityQueueTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void CustomObjectPreview_SecurityTabWithAnOverrideIsShownReadOnly()
        {
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100");
            CustomEntityRec machine = Store.CustomEntities.Values.Single(e => e.ClassId == machines.Id);
            // As Edit > Properties... commits an override.
            Store.SetAcl(-machine.Id, new List<AceRec> { new AceRec { UserGroupId = Store.CurrentUser.Id, IsGroup = false, Read = true, Download = false } });
            Shell.SignInAgain();
            Shell.SelectNode(machines.PluralName);
            Shell.ClickRow("M-100");
            bool[] usable = null;
            Shell.Run(() =>
            {
                // The security tab is matched by its title and by the control type on it, as other
                // tabs may share the title.
                TabPage page = Shell.All(Shell.Form).OfType<TabPage>().First(t => t.Text == Resource.CustomEntityProperty_SecurityTabPage && t.Controls[0] is CustomEntitySecurityControl);
                // The tab itself and every page that contains it; selecting each in turn brings
                // the nested page into view.
                var pages = Shell.All(Shell.Form).OfType<TabPage>().Where(p => p.Contains(page) || p == page).ToList();
                pages.ForEach(p => ((TabControl)p.Parent).SelectedTab = p);
                // Add, the rights' grid and the override box, as a user finds them on the page.
                usable = new[] { Shell.ToolButton(page, b => b.Name == "m_addButton").Enabled,
                    Shell.All(page).OfType<DevExpress.XtraGrid.GridControl>().Single().Enabled, Shell.All(page).OfType<CheckBox>().Single().Enabled };
                // Every tab control on the way is set back to its first page.
                pages.ForEach(p => ((TabControl)p.Parent).SelectedIndex = 0);
            });
            // All three must be disabled: Add, the grid and the override box.
            Assert.Equal(new[] { false, false, false }, usable);
        }

        [Fact]
        public void QueueUpdateView_ProjectFileAloneQueuesNothingAndTheBoxDoesNotSayOthersWereQueued()
        {
            FolderRec folder = Shell.NewFolder("queuenone");
            FileRec project = Shell.NewFile(folder, "Project.ipj", "project");
            Shell.Select(Shell.PathOf(folder), "Project.ipj");
            string shown = null;
            // Keeps the box's text before OK, so the asserts can check what it listed.
            Shell.Answer("RestrictionsForm", f => { shown = Shell.TextOf(f); Shell.Click(f, "OK"); });
            Shell.Command("Document.QueueUpdateViewJob");
            Assert.Contains("Project.ipj", shown);
            Assert.DoesNotContain("The jobs for the other files were queued.", shown);
            // No queued job carries the project's version id as a parameter.
            Assert.DoesNotContain(Store.Jobs, j => j.Params.Values.Contains(project.Latest.Id.ToString()));
        }
    }
}
