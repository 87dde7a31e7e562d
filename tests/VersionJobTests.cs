/*
 * Exercises purge, lock, unlock, copy design and the versions and where-used preview tabs against
 * the stub ServerStore. Each test builds its files, versions and dependencies directly in the
 * store, selects them in the shell, registers answers for the dialogs a command will show, and
 * only then runs the command, since those dialogs open during it. Results are checked on the
 * store's records or on labels in the preview tabs. ThreeVersions and PurgeRules are shared by the
 * purge tests, and Texts reads a file's remaining versions back as text. Cases run in the order
 * set by the ByName orderer.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs on a file's versions and its lock: purge (files, folders), unlock, and copy design's state.</summary>
    [TestCaseOrderer("Connectivity.Explorer.Document.Tests.ByName", "Connectivity.Explorer.Document.Tests")]
    public class VersionJobTests
    {
        static ServerStore Store => Shell.Store;

        /// <summary>A file checked in three times ("v1", "v2", "v3"), the second with the comment "keep".</summary>
        static FileRec ThreeVersions(FolderRec folder, string name)
        {
            FileRec file = Shell.NewFile(folder, name, "v1");
            // Each added version is a check-out followed by a check-in of new bytes; only v2 gets
            // the comment "keep".
            foreach (string text in new[] { "v2", "v3" })
            {
                Store.CheckOut(file.MasterId, System.Environment.MachineName, null);
                Store.CheckIn(file.MasterId, Encoding.UTF8.GetBytes(text), text == "v2" ? "keep" : "");
            }
            return file;
        }

        /// <summary>
        /// Decodes each version's bytes in the order of file.Versions, so a fresh ThreeVersions
        /// file gives "v1", "v2", "v3".
        /// </summary>
        static string[] Texts(FileRec file) => file.Versions.Select(v => Encoding.UTF8.GetString(v.Content)).ToArray();

        /// <summary>Purge wizard: on past the files page, then these version rules (all but the latest one, older than the given days when not null, sparing comments with "keep").</summary>
        static void PurgeRules(Form wizard, int? olderThanDays)
        {
            // The first Next leaves the files page, whose selection came from the shell.
            Shell.Click(wizard, "Next >");
            Shell.Find<CheckEdit>(wizard, "m_purgeUnControlledCheckBox").Checked = true;
            // Excepting the latest one keeps the newest version out of the purge.
            Shell.Find<SpinEdit>(wizard, "m_exceptLatestUpDown").Value = 1;
            Shell.Find<CheckEdit>(wizard, "m_olderThanCheckBox").Checked = olderThanDays != null;
            // For null the box is empty, since a null int? turns into "" and the age rule is off
            // anyway.
            Shell.Find<Control>(wizard, "m_olderThanComboBox").Text = olderThanDays.ToString();
            Shell.Find<CheckEdit>(wizard, "m_excludeCommentsCheckBox").Checked = true;
            // With these rules a ThreeVersions file loses only v1: v2 is spared by its comment and
            // v3 is the latest.
            Shell.Find<Control>(wizard, "m_excludeCommentsTextBox").Text = "keep";
        }

        [Fact]
        public void Purge_OldVersionsOfTheSelectedFilesAreRemovedOnTheServer()
        {
            FolderRec folder = Shell.NewFolder("purge");
            // Two files show that every selected file is purged, not just the first.
            FileRec a = ThreeVersions(folder, "a.txt"), b = ThreeVersions(folder, "b.txt");
            Shell.Select(Shell.PathOf(folder), "a.txt", "b.txt");
            // The restrictions page purges on Next; the results page's only button closes the wizard.
            Shell.Answer("ThemedWizardDialog", f => { PurgeRules(f, null); Shell.Click(f, "Next >"); Shell.Click(f, "Next >"); });
            Shell.Answer("ThemedWizardDialog", f => Shell.Click(f, Resource.simpleWizardCancelButtonClose));
            Shell.Command("Document.Purge");
            // v1 is removed; v2 stays for its "keep" comment and v3 as the latest.
            Assert.Equal(new[] { "v2", "v3" }, Texts(a));
            Assert.Equal(new[] { "v2", "v3" }, Texts(b));
            // The next version after a purge follows the highest number left.
            Store.CheckOut(a.MasterId, System.Environment.MachineName, null);
            // Only versions 2 and 3 remain, so a count of versions would give 3; numbering from
            // the highest left gives 4.
            Assert.Equal(4, Store.CheckIn(a.MasterId, Encoding.UTF8.GetBytes("v4"), "").VersionNumber);
        }

        [Fact]
        public void Purge_RulesThatLeaveNothingToPurgeKeepTheWizardOnItsPageAndEveryVersion()
        {
            FolderRec folder = Shell.NewFolder("purgenone");
            // All three versions were just made, so a 180-day age rule matches none of them.
            FileRec file = ThreeVersions(folder, "young.txt");
            Shell.Select(Shell.PathOf(folder), "young.txt");
            // Next is clicked after the answer returns, so the error it shows is answered like any dialog.
            Shell.Answer("ThemedWizardDialog", f => { PurgeRules(f, 180); f.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "Next >"); Shell.Click(f, "Cancel"); })); });
            // The OK answers the error the purge shows when nothing is left to purge.
            Shell.AnswerMessage("OK");
            Shell.Command("Document.Purge");
            // Cancel leaves every version in place.
            Assert.Equal(new[] { "v1", "v2", "v3" }, Texts(file));
        }

        [Fact]
        public void Purge_RestrictedVersionNamesItsFileAndTheFilesThatUseIt()
        {
            FolderRec folder = Shell.NewFolder("purgeused");
            FileRec part = ThreeVersions(folder, "part.txt");
            // Making top.txt's latest version use part.txt's first version restricts that version,
            // which the rules would otherwise purge.
            Store.AddDependency(Shell.NewFile(folder, "top.txt", "top").Latest.Id, part.Versions[0].Id, "", false);
            Shell.Select(Shell.PathOf(folder), "part.txt");
            string reason = null, restrictions = null;
            bool multiline = false;
            Shell.Answer("ThemedWizardDialog", f =>
            {
                PurgeRules(f, null);
                Shell.Click(f, "Next >");
                ListView list = Shell.Find<ListView>(f, "m_reasonListView");
                // Selecting the first reason fills the restrictions box with its details.
                list.Items[0].Selected = true;
                TextBox box = Shell.Find<TextBox>(f, "m_restrictionsTextBox");
                // Values are copied out because the asserts run after the command returns; Cancel
                // ensures nothing is purged.
                reason = list.Items[0].Text; restrictions = box.Text; multiline = box.Multiline;
                Shell.Click(f, "Cancel");
            });
            Shell.Command("Document.Purge");
            Assert.Equal("Version 1 of " + Shell.PathOf(folder) + "/part.txt cannot be purged.", reason);
            // The "Used by:" heading is followed by CRLF and a tab before each using file and its
            // version, so the box must be multiline to show the break.
            Assert.Equal("Used by:\r\n\t" + Shell.PathOf(folder) + "/top.txt (version 1)", restrictions);
            Assert.True(multiline);
        }

        [Fact]
        public void PurgeFolder_AllButTheLatestVersionOfItsFilesGo()
        {
            FolderRec folder = Shell.NewFolder("purgefolder");
            FileRec file = ThreeVersions(folder, "old.txt");
            Shell.SelectFolder(Shell.PathOf(folder));
            // The folder purge asks for confirmation, answered Yes.
            Shell.AnswerMessage("Yes");
            Shell.Command("Document.PurgeFolder");
            // Only v3 remains: the folder purge removes v2 as well, despite its "keep" comment,
            // since no purge rules are set for it.
            Assert.Equal(new[] { "v3" }, Texts(file));
        }

        [Fact]
        public void Unlock_SelectedLockedFilesAreUnlocked()
        {
            FolderRec folder = Shell.NewFolder("unlock");
            FileRec a = Shell.NewFile(folder, "a.txt", "x"), b = Shell.NewFile(folder, "b.txt", "y");
            // Locks are set on the records directly, with no check-out.
            a.Locked = b.Locked = true;
            Shell.Select(Shell.PathOf(folder), "a.txt", "b.txt");
            Shell.Command("Document.FileUnlock");
            Assert.False(a.Locked || b.Locked);
        }

        [Fact]
        public void Lock_SelectedFilesAreLocked()
        {
            FolderRec folder = Shell.NewFolder("lock");
            FileRec a = Shell.NewFile(folder, "a.txt", "x"), b = Shell.NewFile(folder, "b.txt", "y");
            Shell.Select(Shell.PathOf(folder), "a.txt", "b.txt");
            Shell.Command("Document.FileLock");
            Assert.True(a.Locked && b.Locked);
        }

        /// <summary>Copy design needs its component recorded as installed (README's install step): then it copies a design with its dependents.</summary>
        [Fact]
        public void CopyDesign_RecordedComponentCopiesTheDesignWithItsDependents()
        {
            FolderRec folder = Shell.NewFolder("copydesign");
            FileRec parent = Shell.NewFile(folder, "asm.iam", "a"), child = Shell.NewFile(folder, "part.ipt", "p");
            // The assembly's latest version uses the part's latest version under the reference
            // "ref1".
            Store.AddDependency(parent.Latest.Id, child.Latest.Id, "ref1", false);
            Shell.Select(Shell.PathOf(folder), "asm.iam");
            Shell.Command("Document.Copy");
            // The copy design dialog stays open beside the explorer (modeless).
            Shell.Run(() => Shell.Click(System.Windows.Forms.Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "CopyDesignDialog"), "Copy"));
            // Both sides are sorted, so the check is on the set of names and not their order.
            Assert.Equal(new[] { "Copy of asm.iam", "Copy of part.ipt", "asm.iam", "part.ipt" }.OrderBy(n => n), Store.FilesInFolder(folder.Id).Select(f => f.Name).OrderBy(n => n));
            // The copied assembly uses the copied part only.
            FileRec copy = Store.FilesInFolder(folder.Id).Single(f => f.Name == "Copy of asm.iam"), partCopy = Store.FilesInFolder(folder.Id).Single(f => f.Name == "Copy of part.ipt");
            // The copied assembly's only child is the copied part's latest version, not the
            // original part.
            Assert.Equal(new[] { partCopy.Latest.Id }, Store.ChildrenOf(copy.Latest.Id, false).Select(d => d.ChildVersionId));
        }
        [Fact]
        public void VersionsTab_LocalCopyIsNamedAsTheLatestVersionWithItsContent()
        {
            FolderRec folder = Shell.NewFolder("samever");
            FileRec file = Shell.NewFile(folder, "Part2.ipt", "same");
            Store.CheckOut(file.MasterId, System.Environment.MachineName, null);
            // The second check-in has the same content, so the local copy matches the latest
            // version, 2, and not only the first.
            Store.CheckIn(file.MasterId, Encoding.UTF8.GetBytes("same"), "unchanged");
            // WriteAllText does not create folders, so the local folder is created first.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Shell.LocalPath(folder, "Part2.ipt")));
            System.IO.File.WriteAllText(Shell.LocalPath(folder, "Part2.ipt"), "same");
            Shell.Select(Shell.PathOf(folder), "Part2.ipt");
            Assert.Equal(string.Format(Resource.previewPaneInfoControlLocalSameAsVersion, 2), Shell.Find<Label>(ResourceTests.Tab(Resource.IDS_FILEPREVIEWTAB_VERSIONS), "m_labelLocalSameAsValue").Text);
        }

        [Fact]
        public void WhereUsedTab_TotalCountsFilesAsTheDirectCountDoes()
        {
            FolderRec folder = Shell.NewFolder("whereused");
            FileRec part = Shell.NewFile(folder, "Part1.ipt", "p"), assembly = Shell.NewFile(folder, "Assembly.iam", "a"), drawing = Shell.NewFile(folder, "Part1.idw", "d");
            Store.AddDependency(assembly.Latest.Id, part.Latest.Id, "", false);
            Store.AddDependency(drawing.Latest.Id, part.Latest.Id, "", false);
            // The assembly's second version still uses the part's first.
            Store.CheckOut(assembly.MasterId, System.Environment.MachineName, null);
            // The part's parents are now three versions in two files: assembly v1, assembly v2 and
            // drawing v1.
            Store.AddDependency(Store.CheckIn(assembly.MasterId, Encoding.UTF8.GetBytes("a2"), "").Id, part.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "Part1.ipt");
            Control tab = ResourceTests.Tab(Resource.IDS_FILEPREVIEWTAB_WHEREUSED);
            Assert.Equal("2", Shell.Find<Label>(tab, "m_labelDirectParentsValue").Text);
            // Counting files, the assembly's two versions count once, so both totals are 2 and not
            // 3.
            Assert.Equal("2", Shell.Find<Label>(tab, "m_labelTotalParentsValue").Text);
        }
    }
}
