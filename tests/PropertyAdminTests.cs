using System.Linq;
using DevExpress.XtraTreeList;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Tools &gt; Administration, Integrations, File properties: the property manager's edits reach the server on OK.</summary>
    public class PropertyAdminTests
    {
        [Fact]
        public void FileProperties_RenamedDisplayNameIsSavedOnOk()
        {
            PropDefRec category = Shell.Store.PropDefs.Values.Single(p => p.SysName == "Category" && p.EntityClass == "FILE");
            string before = category.DispName;
            Shell.Answer("PropertyManagementForm", d =>
            {
                // The user types the new display name in the Category row's display name cell, then OK.
                TreeList tree = Shell.Find<TreeList>(d, "m_treeList");
                tree.FindNode(n => (string)n.GetValue(1) == "Category").SetValue(2, "Kind");
                Shell.Click(d, "m_okButton");
            });
            try
            {
                AdminJobTests.OnAdminControl("GlobalPropertiesControl", (f, c) => Shell.Click(c, "m_filePropertiesButton"));
                Assert.Equal("Kind", category.DispName);
            }
            finally { category.DispName = before; }
        }

        [Fact]
        public void FileProperties_StateColumnShowsInUse()
        {
            string state = null;
            Shell.Answer("PropertyManagementForm", d =>
            {
                // The user reads the Category row's State cell, then closes the dialog.
                state = Shell.Find<TreeList>(d, "m_treeList").FindNode(n => (string)n.GetValue(1) == "Category").GetDisplayText(5);
                Shell.Click(d, "m_cancelButton");
            });
            AdminJobTests.OnAdminControl("GlobalPropertiesControl", (f, c) => Shell.Click(c, "m_filePropertiesButton"));
            Assert.Equal("In use", state);
        }
    }
}
