using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Send To Mail, Get / Check Out and the quick Check Out over files that use others.</summary>
    public class FileOpsTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void SendToMail_ThePartGoesWithoutTheAssemblyThatUsesIt()
        {
            FolderRec folder = Shell.NewFolder("mailpart");
            FileRec assembly = Shell.NewFile(folder, "top.iam", "assembly");
            FileRec part = Shell.NewFile(folder, "leaf.ipt", "part");
            Store.AddDependency(assembly.Latest.Id, part.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "leaf.ipt");
            // No opener on PATH: the user is told the files to attach by hand.
            string listed = null;
            Shell.Answer("MessageDialog", m => { listed = Shell.TextOf(m); Shell.Click(m, "OK"); });
            Shell.Command("Document.SendTo");
            Assert.Contains("leaf.ipt", listed);
            Assert.DoesNotContain("top.iam", listed);
        }
    }
}
