/*
 * Creates a three-file folder from a local tree and a relations file, then checks what Pack and Go
 * writes into its zip and how the View tab's markup save names and stores its file. TopPartDrawing
 * loads the files and relations into the store. PackTop selects top.iam, answers the Pack and Go
 * and folder dialogs, and opens the resulting top.zip. The markup tests open the File View tab,
 * find its DWF viewer and click the first two items of its context menu, with the save dialog
 * answered beforehand.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Pack and Go's view files and related documentation of the packed parts; the name the View tab offers for a markup, and the folder's list showing the saved markup.</summary>
    public class PackViewTests
    {
        static ServerStore Store => Shell.Store;

        /// <summary>A new folder loaded as content: top.iam uses part.ipt, part.idw documents it, with the further relation lines.</summary>
        static FolderRec TopPartDrawing(string name, string moreRelations = "")
        {
            FolderRec folder = Shell.NewFolder(name);
            string local = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "content-" + folder.Id)).FullName;
            // Each file's content is its own name.
            foreach (string file in new[] { "top.iam", "part.ipt", "part.idw" }) File.WriteAllText(Path.Combine(local, file), file);
            // {0} is the folder's path with its first two characters dropped; moreRelations is
            // appended after the second line, so callers start it with a newline.
            File.WriteAllText(Path.Combine(local, "_relations.txt"), string.Format("{0}/top.iam uses {0}/part.ipt\n{0}/part.idw uses {0}/part.ipt" + moreRelations, Shell.PathOf(folder).Substring(2)));
            // The tree is loaded first; the relation lines then refer to files it added.
            Store.LoadTree(local, folder.Id);
            Store.LoadRelations(Path.Combine(local, "_relations.txt"));
            return folder;
        }

        /// <summary>Pack and Go of the folder's top.iam to a zip in a new local folder; the zip.</summary>
        static ICSharpCode.SharpZipLib.Zip.ZipFile PackTop(FolderRec folder)
        {
            // The package folder name carries the folder id, so each test writes to its own
            // folder.
            string target = Directory.CreateDirectory(Path.Combine(Shell.WorkingFolder, "package-" + folder.Id)).FullName;
            Shell.Select(Shell.PathOf(folder), "top.iam");
            Shell.Answer("PackAndGoForm", Shell.Accept);
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, target));
            Shell.Command("Document.PackAndGo");
            // The zip is named after the packed top.iam; the caller must dispose it.
            return new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(target, "top.zip"));
        }

        [Fact]
        public void PackAndGo_ZipHoldsThePartsViewFileAndTheDrawingOfAPartItUses()
        {
            FolderRec folder = TopPartDrawing("packviewdoc");
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            // Update View on the part first, so a part.ipt.dwf view file exists to be packed.
            Shell.Command("Document.UpdateView");
            using (var zip = PackTop(folder))
            {
                // Separators are normalised to '/' before matching, since entry names may use
                // backslashes.
                string[] names = zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name.Replace('\\', '/')).ToArray();
                Assert.Contains(names, n => n.EndsWith(folder.Name + "/part.ipt.dwf"));
                Assert.Contains(names, n => n.EndsWith(folder.Name + "/part.idw"));
            }
        }

        [Fact]
        public void ViewTab_MarkupSaveOffersTheFilesOwnName()
        {
            FolderRec folder = Shell.NewFolder("markupname");
            string name = "sheet" + folder.Id, offered = null;
            Shell.NewFile(folder, name + ".dwf", "drawing");
            Shell.Select(Shell.PathOf(folder), name + ".dwf");
            // Records the name the save dialog offers, then cancels, so nothing is saved.
            Shell.Answer("SelectEntityDialog", d => { offered = Shell.Field<TextBox>(d, "m_name").Text; Shell.Click(d, "Cancel"); });
            Shell.Run(() =>
            {
                FileViewTabControl tab = Shell.All(Shell.Form).OfType<FileViewTabControl>().Single();
                ((TabControl)tab.Parent.Parent).SelectedTab = (TabPage)tab.Parent;
                Connectivity.EDMDwfWrapper.DwfWrapperControl viewer = Shell.All(tab).OfType<Connectivity.EDMDwfWrapper.DwfWrapperControl>().Single();
                // The tools are the context menu of the viewer's single Label; clicking the first
                // two in turn leads to the save dialog answered above.
                ToolStripItemCollection tools = Shell.All(viewer).OfType<Label>().Single().ContextMenuStrip.Items;
                tools[0].PerformClick();
                tools[1].PerformClick();
            });
            // The offered name is the file's name without its .dwf extension.
            Assert.Equal(name, offered);
        }

        [Fact]
        public void ViewTab_SavedMarkupShowsInTheFoldersList()
        {
            // The save dialog starts at the root folder: the markup goes beside its file there.
            string name = "sheet" + Store.NewId();
            Shell.NewFile(Store.Root, name + ".dwf", "drawing");
            Shell.Select(Shell.PathOf(Store.Root), name + ".dwf");
            // Types the markup name with an -mk suffix and accepts.
            Shell.Answer("SelectEntityDialog", d => { Shell.Field<TextBox>(d, "m_name").Text = name + "-mk"; Shell.Accept(d); });
            Shell.Run(() =>
            {
                FileViewTabControl tab = Shell.All(Shell.Form).OfType<FileViewTabControl>().Single();
                ((TabControl)tab.Parent.Parent).SelectedTab = (TabPage)tab.Parent;
                Control viewer = Shell.All(tab).OfType<Connectivity.EDMDwfWrapper.DwfWrapperControl>().Single();
                ToolStripItemCollection tools = Shell.All(viewer).OfType<Label>().Single().ContextMenuStrip.Items;
                tools[0].PerformClick();
                tools[1].PerformClick();
            });
            // Looks up the saved markup in the list by its name with .dwf added.
            Shell.SelectEntries(name + "-mk.dwf");
        }

        [Fact]
        public void PackAndGo_ZipHoldsTheSynchronizedDrawingsLatestVersion()
        {
            // The extra relation line marks part.idw with revision B, using the same folder path
            // as the others.
            FolderRec folder = TopPartDrawing("packlatest", "\n{0}/part.idw revision B");
            Shell.Select(Shell.PathOf(folder), "part.idw");
            // The form the synchronize action opens is closed.
            Shell.Answer("Form", f => Shell.Click(f, "Close"));
            Shell.MenuItem("Actions", "Synchronize Properties");
            using (var zip = PackTop(folder))
            using (var reader = new StreamReader(zip.GetInputStream(zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Single(e => e.Name.EndsWith("part.idw")))))
                Assert.Contains("[Revision Table]", reader.ReadToEnd());
        }
    }
}
