/*
 * Tests that run Document.Rename on a selection and check the result in the stub server's store.
 * Each test builds its own folder of files, links parent and child versions with AddDependency and
 * selects files in the explorer. It then queues an answer that clicks through the
 * ThemedWizardDialog and checks names, versions and dependencies afterwards. The answers are
 * posted with BeginInvoke so the wizard's own message boxes and forms can still be answered by
 * Shell's timer while a click waits. New names carry the folder id, so no run renames two files to
 * the same name.
 */
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The rename wizard on files that others use.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class RenameJobTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void RenameWizard_UsedFileIsRenamedAndItsParentUsesTheRenamedVersion()
        {
            // NewFolder appends a fresh store id to the prefix, so each run gets a folder of its
            // own.
            FolderRec folder = Shell.NewFolder("renameused");
            FileRec parent = Shell.NewFile(folder, "asm.iam", "a"), child = Shell.NewFile(folder, "part.ipt", "p");
            // The parent's latest version uses the child's latest version under reference id
            // "ref1", so the rename must give the parent a version that uses the renamed child.
            Store.AddDependency(parent.Latest.Id, child.Latest.Id, "ref1", false);
            Shell.Select(Store.FolderPath(folder.Id), "part.ipt");
            string pages = "";
            // Pages that show dialogs of their own are driven from the message loop, so those dialogs get answered.
            Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Click(w, "Next >");
                // Read after the first Next: because the child has a parent, that page is expected
                // to be the related files page.
                pages = w.GetType().GetProperty("CurrentPage").GetValue(w).GetType().Name;
                Shell.Click(w, "Next >");
                // The name is typed without its extension; the assertion below expects ".ipt" to
                // be kept, giving "bolt<id>.ipt".
                Shell.TypeInCell(Shell.GridOf(w), 0, "NewName", "bolt" + folder.Id);
                Shell.Click(w, "Next >");
                Shell.Click(w, Resource.renameOKButtonLabel);
            })));
            Shell.Command("Document.Rename");
            Assert.Equal("RenameWizardRelatedFiles", pages);
            Assert.Equal("bolt" + folder.Id + ".ipt", Store.GetFile(child.MasterId).Name);
            // Single also fails if the parent's latest version keeps a link to the old child
            // version as well as the new one.
            Assert.Equal(Store.GetFile(child.MasterId).Latest.Id, Store.ChildrenOf(Store.GetFile(parent.MasterId).Latest.Id).Single().ChildVersionId);
        }

        /// <summary>The next Rename wizard: past its first two pages, the new names typed in its rows, then renamed and closed.</summary>
        static void AnswerRenameWizard(params string[] newNames) => Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
        {
            Shell.Click(w, "Next >");
            Shell.Click(w, "Next >");
            for (int i = 0; i < newNames.Length; i++) Shell.TypeInCell(Shell.GridOf(w), i, "NewName", newNames[i]);
            Shell.Click(w, "Next >");
            Shell.Click(w, Resource.renameOKButtonLabel);
        })));

        [Fact]
        public void RenameWizard_ParentWithALaterVersionUsesTheRenamedVersion()
        {
            FolderRec folder = Shell.NewFolder("renamelater");
            FileRec asm = Shell.NewFile(folder, "asm.iam", "a"), parent = Shell.NewFile(folder, "draw.idw", "d"), child = Shell.NewFile(folder, "part.ipt", "p");
            Store.AddDependency(asm.Latest.Id, child.Latest.Id, "ref1", false);
            Store.AddDependency(parent.Latest.Id, child.Latest.Id, "ref1", false);
            // A later version of the parent (as Synchronize Properties checks in) still uses the child's version.
            Store.CheckOut(parent.MasterId, null, null);
            Store.AddDependency(Store.CheckIn(parent.MasterId, null, "synced").Id, child.Latest.Id, "ref1", false);
            Shell.Select(Store.FolderPath(folder.Id), "part.ipt");
            AnswerRenameWizard("gear" + folder.Id);
            Shell.Command("Document.Rename");
            // Three versions: the first, the "synced" one and the one the rename checks in.
            Assert.Equal(3, Store.GetFile(parent.MasterId).Versions.Count);
            Assert.Equal(Store.GetFile(child.MasterId).Latest.Id, Store.ChildrenOf(Store.GetFile(parent.MasterId).Latest.Id).Single().ChildVersionId);
        }

        [Fact]
        public void RenameWizard_TwoRenamedChildrenOfOneParentAreBothUsedByItsNewVersion()
        {
            FolderRec folder = Shell.NewFolder("renametwo");
            FileRec parent = Shell.NewFile(folder, "asm.iam", "a"), one = Shell.NewFile(folder, "p1.ipt", "1"), two = Shell.NewFile(folder, "p2.ipt", "2");
            Store.AddDependency(parent.Latest.Id, one.Latest.Id, "ref1", false);
            Store.AddDependency(parent.Latest.Id, two.Latest.Id, "ref2", false);
            Shell.Select(Store.FolderPath(folder.Id), "p1.ipt", "p2.ipt");
            AnswerRenameWizard("n1-" + folder.Id, "n2-" + folder.Id);
            Shell.Command("Document.Rename");
            // Both sides are sorted by id, so the test does not depend on the order of
            // dependencies or of the wizard's rows.
            var used = Store.ChildrenOf(Store.GetFile(parent.MasterId).Latest.Id).Select(d => d.ChildVersionId).OrderBy(i => i);
            Assert.Equal(new[] { Store.GetFile(one.MasterId).Latest.Id, Store.GetFile(two.MasterId).Latest.Id }.OrderBy(i => i), used);
        }
        [Fact]
        public void RenameWizard_FileLeftOutAfterTheWarningIsNoLongerListed()
        {
            FolderRec folder = Shell.NewFolder("renamewarn");
            FileRec parent = Shell.NewFile(folder, "asm.iam", "a"), warned = Shell.NewFile(folder, "p1.ipt", "1"), kept = Shell.NewFile(folder, "p2.ipt", "2");
            // A null reference id is what makes the wizard ask about reference ids and then warn
            // about this file.
            Store.AddDependency(parent.Latest.Id, warned.Latest.Id, null, false);
            Shell.Select(Store.FolderPath(folder.Id), "p1.ipt", "p2.ipt");
            // No to the reference ids and No to the warning: p1.ipt, whose parent has no reference id for it, is left out.
            Shell.AnswerMessage("No");
            Shell.Answer("RestrictionsForm", f => Shell.Click(f, "No"));
            string listed = null;
            Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Click(w, "Next >");
                // The related files page, passed over when it has nothing to list.
                listed = string.Join(",", Shell.All(w).OfType<DevExpress.XtraTreeList.TreeList>().SelectMany(t => ((System.Collections.IList)t.DataSource).Cast<RenameWizardRelatedFiles.RelatedFilesData>()).Select(r => r.ParentName));
                Shell.Click(w, "Cancel");
            })));
            Shell.Command("Document.Rename");
            Assert.DoesNotContain("p1.ipt", listed);
        }

        [Fact]
        public void RenameWizard_SavedSuffixGoesBeforeTheExtensionOfTheOfferedName()
        {
            FolderRec folder = Shell.NewFolder("renamesuffix");
            Shell.NewFile(folder, "part.ipt", "p");
            Shell.Select(Store.FolderPath(folder.Id), "part.ipt");
            // A suffix kept from an earlier rename, without a prefix.
            var preferences = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences;
            // These three values stand in for a suffix saved by an earlier rename, with no prefix
            // saved.
            preferences.Set("RenameWizardGenerateName", "RenamePrefixChecked", false);
            preferences.Set("RenameWizardGenerateName", "RenameSuffixChecked", true);
            preferences.Set("RenameWizardGenerateName", "RenameSuffixText", "-b");
            string offered = null;
            try
            {
                Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
                {
                    // No file uses it, so the related files page is passed over.
                    Shell.Click(w, "Next >");
                    // Read from row 0 after one Next: "part" plus the suffix "-b" gives "part-b",
                    // with no extension in the offered name.
                    offered = (string)Shell.GridOf(w).GetRowCellValue(0, "NewName");
                    Shell.Click(w, "Cancel");
                })));
                Shell.Command("Document.Rename");
            }
            finally
            {
                // The keys are removed even if the command fails, so later tests get the default
                // generated names again.
                foreach (string name in new[] { "RenamePrefixChecked", "RenameSuffixChecked", "RenameSuffixText" }) preferences.Remove("RenameWizardGenerateName", name);
            }
            Assert.Equal("part-b", offered);
        }

        [Fact]
        public void RenameWizard_RenameToItsOwnNameIsReportedAsFailedAndNothingIsCheckedIn()
        {
            FolderRec folder = Shell.NewFolder("renameexists");
            FileRec file = Shell.NewFile(folder, "part.ipt", "p");
            Shell.Select(Store.FolderPath(folder.Id), "part.ipt");
            // The new name is the file's own, so the target of the local rename already exists.
            string report = null;
            Shell.Answer("ThemedWizardDialog", w => w.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.Click(w, "Next >");
                // "part" becomes "part.ipt", the file's own name, so the local rename's target
                // already exists.
                Shell.TypeInCell(Shell.GridOf(w), 0, "NewName", "part");
                Shell.Click(w, "Next >");
                // The results page's text is read before OK, while the report is still shown.
                report = Shell.Find<Control>(w, "m_viewResultsTextBox").Text;
                Shell.Click(w, Resource.renameOKButtonLabel);
            })));
            Shell.Command("Document.Rename");
            // The error text is formatted with the same old and new name, "part.ipt" twice.
            Assert.Contains(string.Format(Resource.renameRenameError, "part.ipt", "part.ipt"), report);
            // A failed rename must leave one version and the file checked in.
            Assert.Single(Store.GetFile(file.MasterId).Versions);
            Assert.False(Store.GetFile(file.MasterId).CheckedOut);
        }
    }
}
