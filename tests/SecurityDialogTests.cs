/*
 * Opens the properties dialogs and the delete restrictions dialog through shell commands, then
 * works their security pages from posted callbacks. Override lists are set on the store under
 * negated ids: the file's master id or the custom object's id. Exceptions are kept in a local and
 * the dialog closed, so the command returns and Assert.Null can report them. The
 * AnswerAddUsersWithCurrentUser answer supplies the user that each Add button brings in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>The properties and restrictions dialogs as the shell shows them: their pages, rights and override.</summary>
    public class SecurityDialogTests
    {
        static ServerStore Store => Shell.Store;

        [Fact]
        public void EffectiveSecurity_ShowsADeniedDownload()
        {
            FolderRec folder = Shell.NewFolder("effdownload");
            FileRec file = Shell.NewFile(folder, "part.txt", "x");
            // The admin group may read but is denied Download on this file's override list.
            Store.SetAcl(-file.MasterId, new List<AceRec> { new AceRec { UserGroupId = Store.AdminGroup.Id, IsGroup = true, Read = true, Download = false } });
            Shell.Select(Store.FolderPath(folder.Id), "part.txt");
            string shown = null;
            Exception error = null;
            Shell.Answer("FilePropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    // Single requires exactly one effective-security page on the form; its parent
                    // tab is then selected as a user would click it.
                    Control tab = Shell.All(f).OfType<EntityEffectiveSecurityControl>().Single();
                    Shell.Find<TabControl>(f, "m_tabs").SelectedTab = (TabPage)tab.Parent;
                    Shell.ToolButton(tab, b => b.Name == "m_addButton").PerformClick();
                    // Row 0 is read after Add, and the denied Download must show as "Deny".
                    shown = Shell.GridOf(tab).GetRowCellDisplayText(0, "Download");
                }
                catch (Exception ex) { error = ex; }
                f.Close();
            })));
            // Answers the users dialog that Add opens, before the command opens the properties
            // form.
            Shell.AnswerAddUsersWithCurrentUser();
            Shell.Command("Document.Properties");
            Assert.Null(error);
            Assert.Equal("Deny", shown);
        }

        [Fact]
        public void CustomObjectProperties_SecurityPageKeepsADeniedDownloadOnOK()
        {
            // Makes the Machine class with one object, M-100, which is looked up in the store by
            // its class id.
            EntityClassRec machines = Shell.NewEntityClass("Machine", "M-100");
            CustomEntityRec machine = Store.CustomEntities.Values.Single(e => e.ClassId == machines.Id);
            Shell.SignInAgain();
            Shell.SelectNode(machines.PluralName);
            Shell.ClickRow("M-100");
            Exception error = null;
            Shell.Answer("CustomEntityPropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    TabControl tabs = Shell.Find<TabControl>(f, "m_tabs");
                    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Controls[0] is CustomEntitySecurityControl);
                    // Checks the page's only check box; Single throws if the page has more than
                    // one.
                    Shell.All(tabs.SelectedTab).OfType<CheckBox>().Single().Checked = true;
                    Shell.ToolButton(tabs.SelectedTab, b => b.Name == "m_addButton").PerformClick();
                    DevExpress.XtraGrid.Views.Base.ColumnView view = Shell.GridOf(tabs.SelectedTab);
                    // Finds the row added for the current user by name; Single throws if the name
                    // shows on no row or on several.
                    int row = Enumerable.Range(0, view.RowCount).Single(r => view.GetRowCellDisplayText(r, "Name") == Store.CurrentUser.Name);
                    ((Connectivity.Request.Foundation.Currency.AceWrapper)view.GetRow(row)).Download = "Deny";
                    // As the grid's permission editor reports a picked value.
                    UserAndGroupControl grid = Shell.All(tabs.SelectedTab).OfType<UserAndGroupControl>().Single(c => c.Visible);
                    // The private handler is called through reflection with a null sender.
                    typeof(UserAndGroupControl).GetMethod("OnRepositoryItemComboBox_EditValueChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { null, EventArgs.Empty });
                    Shell.Click(f, "OK");
                }
                catch (Exception ex) { error = ex; f.Close(); }
            })));
            Shell.AnswerAddUsersWithCurrentUser();
            Shell.Command("Document.Properties");
            Assert.Null(error);
            // Read back under the object's negated id: the current user's entry must keep Download
            // denied.
            Assert.Contains(Store.GetAcl(-machine.Id), a => a.UserGroupId == Store.CurrentUser.Id && a.Download == false);
        }

        [Fact]
        public void DeleteFile_EveryFileRefused_DeleteAnywayAndCloseDeletes()
        {
            FolderRec folder = Shell.NewFolder("delanyway");
            FileRec part = Shell.NewFile(folder, "part.ipt", "p");
            // asm.iam depends on part.ipt, so the part cannot simply be deleted.
            Store.AddDependency(Shell.NewFile(folder, "asm.iam", "a").Latest.Id, part.Latest.Id, "", false);
            Shell.Select(Shell.PathOf(folder), "part.ipt");
            Shell.Answer("DeleteConfirmForm", f => Shell.Click(f, "Yes"));
            string text = null;
            // Keeps the dialog's text, then checks its only check box before Close so the delete
            // goes ahead anyway.
            Shell.Answer("RestrictionsDialog", f => { text = Shell.TextOf(f); Shell.All(f).OfType<CheckBox>().Single().Checked = true; Shell.Click(f, "Close"); });
            Shell.Command("Delete");
            Assert.Contains(Resource.deleteOverrideError, text);
            // Despite the refusal listed in the dialog, the part ends up deleted.
            Assert.True(part.Deleted);
        }
    }
}
