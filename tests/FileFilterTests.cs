/*
 * Checks FileFilter.ScreenFile against four files made in a fresh folder of the shared ServerStore
 * and wrapped as FileVersion objects. plan.IDW has an upper-case extension, so the Drawing case
 * shows that matching ignores case. mesh.step belongs to no named group, so only Other keeps it,
 * while All returns all four.
 */
using System.Collections.Generic;
using System.Linq;
using Connectivity.Services.Document;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The attachments grid's file-type filter: each group keeps its extensions in any case, Other keeps the rest, All keeps everything.</summary>
    public class FileFilterTests
    {
        [Fact]
        public void FilterKeepsItsGroupAndOtherKeepsTheRest()
        {
            ServerStore store = ServerStore.Instance;
            // The NewId suffix gives every run its own folder under the root.
            FolderRec folder = store.AddFolder(store.Root.Id, "filter-" + store.NewId(), false);
            List<FileVersion> files = new[] { "plan.IDW", "part.ipt", "notes.pdf", "mesh.step" }
                .Select(n => Wrap.Version(store.AddFile(folder.Id, n, new byte[1], "", Autodesk.Connectivity.WebServices.FileClassification.None, false, null).Latest))
                .ToList();
            // A local function that builds a new filter for each type and returns the names that
            // ScreenFile keeps.
            string[] Screen(FileFilter.FilterType type) => new FileFilter { Type = type }.ScreenFile(files).Select(f => f.Name).ToArray();

            Assert.Equal(new[] { "plan.IDW" }, Screen(FileFilter.FilterType.Drawing));
            Assert.Equal(new[] { "part.ipt" }, Screen(FileFilter.FilterType.CAD));
            Assert.Equal(new[] { "notes.pdf" }, Screen(FileFilter.FilterType.Documents));
            Assert.Equal(new[] { "mesh.step" }, Screen(FileFilter.FilterType.Other));
            Assert.Equal(4, Screen(FileFilter.FilterType.All).Length);
        }
    }
}
