using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The check-in grid draws each file's tick box; the View tab's filter list reads as plain labels.</summary>
    public class tickboxTests
    {
        [Fact]
        public void CheckIn_EachFileRowDrawsItsTickBox()
        {
            FolderRec folder = Shell.NewFolder("tickbox");
            foreach (string name in new[] { "notes.txt", "plan.dwg" })
            {
                string local = Shell.LocalPath(folder, name);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                Shell.Store.CheckOut(Shell.NewFile(folder, name, name).MasterId, System.Environment.MachineName, local);
            }
            Shell.Select(Shell.PathOf(folder), "notes.txt", "plan.dwg");
            int drawn = -1;
            Shell.Answer("CheckInForm", f =>
            {
                TreeList tree = Shell.All(f).OfType<TreeList>().Single(t => t.Visible);
                using (Bitmap shot = new Bitmap(tree.Width, tree.Height))
                {
                    tree.DrawToBitmap(shot, new Rectangle(Point.Empty, tree.Size));
                    // The file rows whose tick box (the select image the user clicks) shows a dark frame or tick.
                    drawn = (from x in Enumerable.Range(0, tree.Width) from y in Enumerable.Range(0, tree.Height)
                             let hit = tree.CalcHitInfo(x, y)
                             where hit.HitInfoType == HitInfoType.SelectImage && !hit.Node.HasChildren && shot.GetPixel(x, y).GetBrightness() < 0.3f
                             select hit.Node).Distinct().Count();
                }
                Shell.Click(f, "m_cancelButton");
            });
            Shell.Command("Document.CheckIn");
            Assert.Equal(2, drawn);
        }

        [Fact]
        public void ViewTab_FilterListReadsAsLabels()
        {
            FolderRec folder = Shell.NewFolder("filters");
            Shell.NewFile(folder, "notes.txt", "notes");
            Shell.Select(Shell.PathOf(folder), "notes.txt");
            string[] filters = null;
            Shell.Run(() => filters = Shell.Find<ComboBox>(Shell.All(Shell.Form).OfType<FileViewTabControl>().Single(), "m_filterComboBox").Items.Cast<string>().ToArray());
            Assert.Equal(new[] { "All files", "Primary file", "Attached files" }, filters);
        }
    }
}
