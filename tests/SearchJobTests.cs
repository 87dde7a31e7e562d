/*
 * Runs host jobs end to end through the Shell helpers against the shared ServerStore. Each test
 * builds folders and files in the store, selects an entry, and registers answers for the dialogs
 * it expects. It then runs a command or menu item and checks the store afterwards. Answers are
 * registered before the command, because the dialogs open during that call. Where a dialog opens
 * further dialogs, its clicks are posted with BeginInvoke. Any exception is kept in a local and
 * the dialog closed, so the command can return and Assert.Null reports the failure.
 */
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Jobs the host starts: the entity picker's searches, saved searches, a synchronize-properties run.</summary>
    public class SearchJobTests
    {
        /// <summary>
        /// Every test in the class shares this store, so names that a search must match carry a
        /// folder id to keep them unique.
        /// </summary>
        static ServerStore Store => Shell.Store;

        [Fact]
        public void Attach_FileFoundBySearchInAnotherFolderIsAttached()
        {
            // Two folders, so the attached file lies outside the selected part's folder and only
            // the search can reach it.
            FolderRec folder = Shell.NewFolder("pick"), other = Shell.NewFolder("elsewhere");
            FileRec part = Shell.NewFile(folder, "part.txt", "part");
            // The other folder's id in the name makes the typed search text match this file alone.
            FileRec spec = Shell.NewFile(other, "spec-" + other.Id + ".txt", "spec");
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            // Types the text into the first text box and runs Find Now. Single throws unless
            // exactly one row came back; that row is then selected and OK pressed.
            Shell.Answer("AdvancedSearchForm", f =>
            {
                Shell.All(f).OfType<TextBox>().First().Text = "spec-" + other.Id;
                Shell.Click(f, "Find Now");
                Shell.All(f).OfType<ListView>().First().Items.Cast<ListViewItem>().Single().Selected = true;
                Shell.Click(f, "OK");
            });
            // Set by either posted callback; stays null when both dialogs finish without throwing.
            System.Exception error = null;
            // Search... and Attach open dialogs on top: the clicks run after the answer returns, so those dialogs get theirs.
            Shell.Answer("SelectEntityDialog", d => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Shell.Click(d, "Search...");
                    // Selects only the row whose text is the spec's name and deselects every other
                    // row, so the accept button takes just that file.
                    foreach (ListViewItem item in Shell.All(d).OfType<ListView>().First().Items) item.Selected = item.Text == spec.Name;
                    ((IButtonControl)d.AcceptButton).PerformClick();
                }
                catch (System.Exception ex) { error = ex; d.Close(); }
            })));
            // Attach opens the entity picker answered above; OK then commits the attachment.
            Shell.Answer("AttachmentsForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try { Shell.Click(f, "m_buttonAttach"); Shell.Click(f, "m_buttonOK"); }
                catch (System.Exception ex) { error = ex; f.Close(); }
            })));
            Shell.Command("Document.Attachments");
            Assert.Null(error);
            // Exactly one link must leave the part's latest version.
            DependencyRec attached = Assert.Single(Store.ChildrenOf(part.Latest.Id, true));
            // Compares masters rather than version ids, so the test passes whichever version of
            // the spec was linked.
            Assert.Equal(spec.MasterId, Store.GetVersion(attached.ChildVersionId).MasterId);
        }

        [Fact]
        public void SavedSearch_MadeInThePickerIsDroppedIntoTheSharedSearches()
        {
            FolderRec folder = Shell.NewFolder("saved");
            Shell.NewFile(folder, "part.txt", "part");
            Shell.NewFile(folder, "spec.txt", "spec");
            // The folder id keeps this name distinct from searches saved by other tests, because
            // mine.Searches is matched by name below.
            string name = "spec search " + folder.Id;
            // Set by the SaveSearchDialog answer; it ends the polling loop in the picker.
            bool saved = false;
            System.Exception error = null;
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            Shell.Answer("SaveSearchDialog", f =>
            {
                ((SaveSearchDialog)f).DisplayName = " ";
                // A name of a single space must leave OK disabled, so whitespace counts as no
                // name.
                Assert.False(Shell.All(f).OfType<Button>().Single(b => b.Text == "OK").Enabled, "A search without a name can be saved");
                ((SaveSearchDialog)f).DisplayName = name; saved = true; Shell.Click(f, "OK");
            });
            // The sidebar's search runs in the background: Save Search is clicked until the finished search can be saved.
            Shell.Answer("SelectEntityDialog", d => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    Shell.Enter(d, "m_searchText", "spec");
                    Shell.Click(d, "m_searchButton");
                    // Up to 300 tries, 50 ms apart (about 15 seconds), pumping messages between
                    // clicks. Once the dialog answer sets saved, the loop stops. If it never does,
                    // the Single assert below fails.
                    for (int i = 0; i < 300 && !saved; i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); Shell.Click(d, "m_saveSearchButton"); }
                }
                catch (System.Exception ex) { error = ex; }
                // Outside the try, so the picker closes on success and failure alike and the
                // Attachments form can go on.
                d.Close();
            })));
            // Cancel leaves nothing attached; the test only needs the picker to run.
            Shell.Answer("AttachmentsForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() => { Shell.Click(f, "m_buttonAttach"); Shell.Click(f, "m_buttonCancel"); })));
            Shell.Command("Document.Attachments");
            Assert.Null(error);
            // Two roots: the user's own saved searches and the shared ones.
            SaveSearchFolderGroup mine = ExplorerApp.Instance.SaveSearchMgrLocal.Root, shared = ExplorerApp.Instance.SaveSearchMgrRemote.Root;
            SaveSearchObject search = Assert.Single(mine.Searches, s => s.DisplayName == name);
            // The saved search shows in the navigation tree, under the user's saved searches.
            Shell.SelectNode(((Connectivity.Application.VaultBase.VaultExplorerAppBase)ExplorerApp.Application).ActiveVault.Name + "/" + mine.Name + "/" + name);
            // Dropped on the UI thread as a move onto the shared root; Drop must report true for
            // the drop to count.
            Shell.Run(() => Assert.True(Shell.Form.Drop(shared, new DataObject("VaultDataFormat", new VaultDataFormat(search, new System.Collections.ArrayList { search }, null, false)), DragDropEffects.Move, false)));
            // A move takes the search out of the user's list as well as adding it to the shared
            // one.
            Assert.DoesNotContain(search, mine.Searches);
            Assert.Contains(search, shared.Searches);
        }

        [Fact]
        public void SynchronizeProperties_DrawingsRevisionTableIsRefreshedAndCheckedIn()
        {
            FolderRec folder = Shell.NewFolder("sync");
            FileRec sheet = Shell.NewFile(folder, "sheet.idw", "sheet");
            // The first version carries revision A before the second version is checked in.
            sheet.Latest.Props[Store.FindPropDef("Revision").Id] = "A";
            Store.CheckOut(sheet.MasterId, System.Environment.MachineName, null);
            Store.CheckIn(sheet.MasterId, System.Text.Encoding.UTF8.GetBytes("sheet"), "second");
            Shell.Select(Store.FolderPath(folder.Id), "sheet.idw");
            int results = 0;
            // The results window is the form named "Form": the rows of its first grid are counted
            // before it is closed.
            Shell.Answer("Form", f => { results = Shell.All(f).OfType<DataGridView>().First().Rows.Count; Shell.Click(f, "Close"); });
            Shell.MenuItem("Actions", "Synchronize Properties");
            Assert.Equal(1, results);
            Assert.False(sheet.CheckedOut);
            // Three versions: the two made above plus the one the synchronize run checks in.
            Assert.Equal(3, sheet.Versions.Count);
            // Splits on LF, strips a trailing CR from each line and drops empty lines, so the
            // content compares the same whatever line endings it has.
            string[] lines = System.Text.Encoding.UTF8.GetString(sheet.Latest.Content).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
            Assert.Equal(new[] { "sheet", "[Revision Table]", "REV\tDESCRIPTION\tDATE\tAPPROVED" }, lines.Take(3));
            // Two versions of revision A: one row, from the later one.
            Assert.StartsWith("A\tsecond\t", Assert.Single(lines.Skip(3)));
        }
    }
}
