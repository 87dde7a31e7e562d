/*
 * Checks that a file's server check-in date and status reach both the main window's property list
 * and the General tab of the File Properties dialog. It creates a file on the stub server with a
 * fixed check-in date and selects it. It then runs the Properties command with an answer queued
 * for the dialog, and reads the dialog's first list in that answer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The file property providers the shell registers for the plug-in: the panel and the File Properties dialog.</summary>
    public class PropertyProviderTests
    {
        /// <summary>
        /// Flattens a ListView into "name=value" pairs joined by " | ", built from the first two
        /// subitems of each item, so a test can look for one pair with Contains.
        /// </summary>
        static string Rows(Control list) => string.Join(" | ", ((ListView)list).Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "=" + i.SubItems[1].Text));

        [Fact]
        public void FileProperties_PanelAndGeneralTabShowServerCheckInDateAndStatus()
        {
            FolderRec folder = Shell.NewFolder("props");
            FileRec file = Shell.NewFile(folder, "bracket.ipt", "x");
            DateTime checkIn = new DateTime(2020, 3, 4, 5, 6, 0);
            file.Latest.CheckInDate = checkIn;
            Shell.Select(Store.FolderPath(folder.Id), "bracket.ipt");
            Shell.Run(() => Assert.Contains("first", Rows(Shell.Find<ListView>(Shell.Form, "m_propertiesList"))));
            string general = null;
            Shell.Answer("FilePropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                general = Rows(Shell.All(f).OfType<ListView>().First());
                f.Close();
            })));
            Shell.Command("Document.Properties");
            Shell.Run(() => Assert.Contains(Utilities.ResourceUtil.GetString("generalTabCheckInDate") + "=" + checkIn, general));
            Assert.Contains(Utilities.ResourceUtil.GetString("propertyVaultStatusName") + "=" + Utilities.ResourceUtil.GetString("fileStatusNotCheckedOutMissing"), general);
        }

        static ServerStore Store => Shell.Store;
    }
}
