using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The properties and restrictions dialogs as the shell shows them: their pages, rights and override.</summary>
    public class SecurityDialogTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void EffectiveSecurity_ShowsADeniedDownload()
        {
            FolderRec folder = Shell.NewFolder("effdownload");
            FileRec file = Shell.NewFile(folder, "part.txt", "x");
            Store.SetAcl(-file.MasterId, new List<AceRec> { new AceRec { UserGroupId = Store.AdminGroup.Id, IsGroup = true, Read = true, Download = false } });
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            string shown = null;
            Exception error = null;
            Shell.Answer("FilePropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Control tab = Shell.All(f).OfType<EntityEffectiveSecurityControl>().Single();
                    Shell.Find<TabControl>(f, "m_tabs").SelectedTab = (TabPage)tab.Parent;
                    Shell.All(tab).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Name == "m_addButton").PerformClick();
                    shown = Shell.GridOf(tab).GetRowCellDisplayText(0, "Download");
                }
                catch (Exception ex) { error = ex; }
                f.Close();
            })));
            Shell.AnswerAddUsersWithCurrentUser();
            Shell.Command("Document.Properties");
            Assert.Null(error);
            Assert.Equal("Deny", shown);
        }
    }
}
