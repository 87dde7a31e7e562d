using System.IO;
using System.Linq;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Pack and Go packs a related drawing at its latest version, not its first.</summary>
    public class PackLatestTests
    {
        [Fact]
        public void PackAndGo_ZipHoldsTheSynchronizedDrawingsLatestVersion()
        {
            FolderRec folder = Shell.NewFolder("packlatest");
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "content-" + folder.Id)).FullName, target = local + "-package";
            foreach (string name in new[] { "top.iam", "part.ipt", "part.idw" }) File.WriteAllText(Path.Combine(local, name), name);
            File.WriteAllText(Path.Combine(local, "_relations.txt"), string.Format("{0}/top.iam uses {0}/part.ipt\n{0}/part.idw uses {0}/part.ipt\n{0}/part.idw revision B", Shell.PathOf(folder).Substring(2)));
            Shell.Store.LoadTree(local, folder.Id);
            Shell.Store.LoadRelations(Path.Combine(local, "_relations.txt"));
            Shell.Select(Shell.PathOf(folder), "part.idw");
            Shell.Answer("Form", f => Shell.Click(f, "Close"));
            Shell.MenuItem("Actions", "Synchronize Properties");
            Shell.Select(Shell.PathOf(folder), "top.iam");
            Shell.Answer("PackAndGoForm", Shell.Accept);
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, Directory.CreateDirectory(target).FullName));
            Shell.Command("Document.PackAndGo");
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(target, "top.zip")))
            using (var reader = new StreamReader(zip.GetInputStream(zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Single(e => e.Name.EndsWith("part.idw")))))
                Assert.Contains("[Revision Table]", reader.ReadToEnd());
        }
    }
}
