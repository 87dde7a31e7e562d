using System.IO;
using System.Linq;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Pack and Go's view files and related documentation of the packed parts.</summary>
    public class PackViewTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void PackAndGo_ZipHoldsThePartsViewFileAndTheDrawingOfAPartItUses()
        {
            FolderRec folder = Shell.NewFolder("packviewdoc");
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "content-" + folder.Id)).FullName, target = local + "-package";
            foreach (string name in new[] { "top.iam", "part.ipt", "part.idw" }) File.WriteAllText(Path.Combine(local, name), name);
            File.WriteAllText(Path.Combine(local, "_relations.txt"), string.Format("{0}/top.iam uses {0}/part.ipt\n{0}/part.idw uses {0}/part.ipt", Shell.PathOf(folder).Substring(2)));
            Store.LoadTree(local, folder.Id);
            Store.LoadRelations(Path.Combine(local, "_relations.txt"));
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            Shell.Command("Document.UpdateView");
            Shell.Select(Shell.PathOf(folder), "top.iam");
            Shell.Answer("PackAndGoForm", Shell.Accept);
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, Directory.CreateDirectory(target).FullName));
            Shell.Command("Document.PackAndGo");
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(target, "top.zip")))
            {
                string[] names = zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name.Replace('\\', '/')).ToArray();
                Assert.Contains(names, n => n.EndsWith(folder.Name + "/part.ipt.dwf"));
                Assert.Contains(names, n => n.EndsWith(folder.Name + "/part.idw"));
            }
        }
    }
}
