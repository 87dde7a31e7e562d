/*
 * Drives the explorer's settings commands through the shared test shell, and checks that each
 * choice is stored where a later command or the next start reads it. Each test makes its own
 * server folder under the root, selects it, queues answers for the dialogs it expects, and runs
 * the command by name on the UI thread. Later steps then read the stored result back. Tests that
 * change a shared setting restore it in a finally block, because every test runs against the same
 * explorer and server stub.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Stubs.Server;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Settings jobs: working folder, project file, properties and ACL propagation, relationship settings, handler choice.</summary>
    public class SettingsJobTests
    {
        /// <summary>
        /// Alias for the server stub that all tests share, so data made here is seen by the running
        /// explorer.
        /// </summary>
        static ServerStore Store => Shell.Store;

        [Fact]
        public void SetWorkingFolder_RootIsMappedThereAndGetDownloadsThere()
        {
            FolderRec folder = Shell.NewFolder("workfolder");
            Shell.NewFile(folder, "part.txt", "mapped");
            // The folder's id keeps the target apart from other tests' targets; CreateDirectory
            // returns the existing folder if it is already there.
            string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "explorer-wf-" + folder.Id)).FullName;
            Shell.SelectFolder(Shell.PathOf(folder));
            Shell.Answer("DialogForm", f => Shell.PickFolder(f, target));
            // Setting the working folder from a folder directly under the root maps the root
            // itself to the picked target.
            Shell.Command("Document.SetWorkingFolder");
            try
            {
                Shell.Select(Shell.PathOf(folder), "part.txt");
                Shell.Answer("GetLatestVersionForm", f => Shell.Click(f, "m_okButton"));
                Shell.Command("Document.GetLatestVersion");
                // The folder sits directly under the root, so its file lands one level down:
                // target, then the folder's name, then part.txt.
                Assert.Equal("mapped", File.ReadAllText(Path.Combine(target, folder.Name, "part.txt")));
            }
            finally
            {
                Shell.SelectFolder(Shell.PathOf(folder));
                // Puts the root mapping back on the shell's working folder, since later tests
                // write their local copies there by LocalPath.
                Shell.Answer("DialogForm", f => Shell.PickFolder(f, Shell.WorkingFolder));
                Shell.Command("Document.SetWorkingFolder");
            }
        }

        [Fact]
        public void SetDesignProjectFile_SelectedProjectFileIsSavedAsUsers()
        {
            FolderRec folder = Shell.NewFolder("project");
            Shell.NewFile(folder, "site.ipj", "project");
            Shell.Select(Shell.PathOf(folder), "site.ipj");
            Shell.Command("Document.SetInventorProjectFile");
            var connection = ConnectionManager.Instance.Connection;
            // The per-user storage file is keyed by application, server and vault of the current
            // connection.
            string storage = Connectivity.Common.Vault.VaultPreferences.GetUserProjectStorageFilePath(Connectivity.Common.Vault.VaultPreferences.StorageAppType.Inventor,
                Connectivity.Common.Vault.VaultPreferences.StorageServerType.ServerAndVault, connection.Server, connection.Vault);
            // The first stored line is the project file's server path, such as the folder path
            // followed by /site.ipj.
            Assert.Equal(Shell.PathOf(folder) + "/site.ipj", File.ReadAllLines(storage).First());
        }

        [Fact]
        public void RelationshipSettings_ChildrenLeftOutStayOutOfNextCheckIn()
        {
            FolderRec folder = Shell.NewFolder("relations");
            FileRec top = Shell.NewFile(folder, "top.iam", "assembly"), leaf = Shell.NewFile(folder, "leaf.ipt", "part");
            // Makes leaf a dependent of top, so a check-in of top offers leaf as a child.
            Store.AddDependency(top.Latest.Id, leaf.Latest.Id, "", false);
            foreach (FileRec f in new[] { top, leaf })
            {
                // The folder sits directly under the root, so its local copies go under the
                // working folder and the folder's name.
                string local = Path.Combine(Shell.WorkingFolder, folder.Name, f.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllText(local, "edited");
                // Both files are checked out to this machine with an edited local copy, so both
                // can be checked in.
                Store.CheckOut(f.MasterId, System.Environment.MachineName, local);
            }
            Shell.Select(Shell.PathOf(folder), "top.iam");
            // The delayed clicks run outside Run's try block, so any failure there is kept here
            // and the check-in dialog is closed to let the command end.
            System.Exception error = null;
            // The settings dialog opens over the check-in dialog: the clicks run after this answer returns, so it gets its answer.
            Shell.Answer("CheckInForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    // The settings button is found by its tooltip, because its name is not used.
                    Shell.ToolButton(f, b => b.ToolTipText == Resource.FileRelationshipControl_Tooltip_Settings).PerformClick();
                    // Cancelling the check-in keeps only the setting saved by the settings dialog,
                    // which the assert below confirms.
                    Shell.Click(f, "m_cancelButton");
                }
                catch (System.Exception ex) { error = ex; f.Close(); }
            })));
            Shell.Answer("RelationshipSettingsDialog", d => { Shell.Find<DevExpress.XtraEditors.CheckEdit>(d, "m_includeDependentsCheckBox").Checked = false; Shell.Click(d, "m_okButton"); });
            Shell.Command("Document.CheckIn");
            Assert.Null(error);
            // After the cancel nothing was checked in, so both files are still out.
            Assert.True(top.CheckedOut && leaf.CheckedOut);
            try
            {
                Shell.Answer("CheckInForm", f => Shell.Click(f, "m_okButton"));
                // This plain OK check-in reads the stored setting, so top goes in without its
                // dependent.
                Shell.Command("Document.CheckIn");
                Assert.False(top.CheckedOut);
                Assert.True(leaf.CheckedOut);
            }
            finally { Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Remove("CheckIn Dialog RelationshipOptions", "IncludeDependents"); }
        }

        [Fact]
        public void RelationshipSettings_OkWithoutChangesKeepsTheLinkedFileInTheCheckIn()
        {
            FolderRec holder = Shell.NewFolder("holder"), other = Shell.NewFolder("other");
            FileRec own = Shell.NewFile(holder, "own.ipt", "part"), linked = Shell.NewFile(other, "linked.ipt", "part");
            // Links the file in the other folder to the holder folder, so a check-in of holder can
            // take the linked file along.
            Store.AddLink("FLDR", holder.Id, "FILE", linked.MasterId);
            foreach (var pair in new[] { System.Tuple.Create(holder, own), System.Tuple.Create(other, linked) })
            {
                string local = Shell.LocalPath(pair.Item1, pair.Item2.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllText(local, "edited");
                Store.CheckOut(pair.Item2.MasterId, System.Environment.MachineName, local);
            }
            var preferences = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences;
            // Links are switched on before the dialog opens, so the settings dialog starts from
            // that state.
            preferences.Set("CheckIn Dialog RelationshipOptions", "IncludeLinks", true);
            try
            {
                Shell.SelectFolder(Shell.PathOf(holder));
                System.Exception error = null;
                Shell.Answer("CheckInForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
                {
                    try
                    {
                        Shell.ToolButton(f, b => b.ToolTipText == Resource.FileRelationshipControl_Tooltip_Settings).PerformClick();
                        Shell.Click(f, "m_okButton");
                    }
                    catch (System.Exception ex) { error = ex; f.Close(); }
                })));
                // OK with nothing changed must leave the link setting as it was.
                Shell.Answer("RelationshipSettingsDialog", d => Shell.Click(d, "m_okButton"));
                Shell.Command("Document.CheckIn");
                Assert.Null(error);
                Assert.False(own.CheckedOut);
                // The linked file was checked in together with the holder's own file.
                Assert.False(linked.CheckedOut);
            }
            finally
            {
                preferences.Remove("CheckIn Dialog RelationshipOptions", "IncludeLinks");
                // Both link entries are cleared so no stored choice reaches later tests.
                preferences.Remove("CheckIn Dialog RelationshipOptions", "LinkTypes");
            }
        }

        /// <summary>Adds the current user on the folder's Security tab (with Override ticked first, or to a sub-folder
        /// with an ACL of its own), OK, and answers the propagate form with Replace; the sub-folder's ACL afterwards.</summary>
        static List<AceRec> AddUserAndPropagate(string name, bool tickOverride)
        {
            FolderRec folder = Shell.NewFolder(name);
            FolderRec sub = Store.AddFolder(folder.Id, "sub", false);
            // Without the override, the sub-folder gets an ACL of its own (the admin group), so
            // propagation has an existing ACL to replace.
            if (!tickOverride) Store.SetAcl(sub.Id, new List<AceRec> { new AceRec { UserGroupId = Store.AdminGroup.Id, IsGroup = true } });
            Shell.SelectFolder(Shell.PathOf(folder));
            System.Exception error = null;
            Shell.Answer("FolderPropertiesForm", f => Shell.Form.BeginInvoke((MethodInvoker)(() =>
            {
                try
                {
                    TabControl tabs = Shell.Find<TabControl>(f, "m_tabs");
                    // Index 1 is the Security tab.
                    tabs.SelectedIndex = 1;
                    // The Security tab has exactly one checkbox; Single fails the answer if there
                    // are more.
                    if (tickOverride) Shell.All(tabs.SelectedTab).OfType<CheckBox>().Single().Checked = true;
                    Shell.ToolButton(tabs.SelectedTab, b => b.Name == "m_addButton").PerformClick();
                    Shell.Click(f, "OK");
                }
                catch (System.Exception ex) { error = ex; f.Close(); }
            })));
            // Answers are matched by form type, so the Add Users and Propagate answers can be
            // queued in any order before the command runs.
            Shell.AnswerAddUsersWithCurrentUser();
            Shell.Answer("PropagateForm", f => { Shell.Click(f, "m_replaceButton"); Shell.Click(f, "m_OK"); });
            Shell.Command("Document.Properties");
            Assert.Null(error);
            return Store.GetAcl(tickOverride ? -sub.Id : sub.Id);
        }

        [Fact]
        public void FolderProperties_AddedUserIsPropagatedToSubFolders()
        {
            Assert.Contains(AddUserAndPropagate("acl", false), a => a.UserGroupId == Store.CurrentUser.Id && !a.IsGroup);
        }

        [Fact]
        public void FolderProperties_OverrideIsPropagatedToSubFolders()
        {
            Assert.Contains(AddUserAndPropagate("aclover", true), a => a.UserGroupId == Store.CurrentUser.Id && !a.IsGroup);
        }

        /// <summary>An add-in's editor, registered beside the plug-in's own.</summary>
        class OtherEditor : IEditExtensionHandler
        {
            /// <summary>
            /// Holds the name of the last file version this editor was run on, or null.
            /// </summary>
            public string Edited;
            public string GetEditorName() => "Other editor";
            public void OnExecute(EditCommandHelper helper) => Edited = helper.EditFileVersion.Name;
        }

        [Fact]
        public void ChooseHandler_ChosenEditorIsRememberedForTheFileType()
        {
            FolderRec folder = Shell.NewFolder("handler");
            Shell.NewFile(folder, "sketch.xyz", "x");
            Shell.Select(Shell.PathOf(folder), "sketch.xyz");
            OtherEditor other = new OtherEditor();
            Connectivity.Explorer.Framework.ExtHandlerManager handlers = Connectivity.Explorer.Framework.ExplorerApp.Application.ExtHandlerManager;
            // With this second handler for the edit command, Edit offers a choice of editor.
            handlers.AddCommandHandler("document.edit", other);
            try
            {
                Shell.Answer("ExtHandlerSelectionForm", f =>
                {
                    Shell.All(f).OfType<RadioButton>().Single(r => r.Text == "Other editor").Checked = true;
                    // The ticked box makes the choice stick, so the second Edit below must run
                    // this editor with no dialog; a dialog would go unanswered and fail the run
                    // after 5 s.
                    Shell.Find<CheckBox>(f, "m_dontShowAgainCheckBox1").Checked = true;
                    Shell.Click(f, "m_btnOk");
                });
                Shell.Command("Document.Edit");
                Assert.Equal("sketch.xyz", other.Edited);
                // Cleared so the next assert proves the second Edit ran this editor again.
                other.Edited = null;
                Shell.Command("Document.Edit");
                Assert.Equal("sketch.xyz", other.Edited);
            }
            finally { ((Dictionary<string, List<object>>)typeof(Connectivity.Explorer.Framework.ExtHandlerManager).GetField("m_handlers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(handlers))["document.edit"].Remove(other); }
        }

        [Fact]
        public void Options_LargeIconsThemeAndShortcutsAreKeptForTheNextStart()
        {
            FolderRec folder = Shell.NewFolder("kept");
            Shell.SelectFolder(Shell.PathOf(folder));
            // Makes a shortcut to the folder, which the reload below must bring back.
            Shell.Command("Document.CreateShortcut");
            // The answer is delayed on the dialog itself so the edits happen after the dialog has
            // loaded its current values.
            Shell.Answer("OptionsForm", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                // Clears the project file path so the dialog does not reject the stored one.
                Shell.Enter(f, "m_textBox_ProjectFilePath", "");
                Shell.Find<DevExpress.XtraEditors.CheckEdit>(f, "m_largeIconsCheckBox").Checked = true;
                // Skin index 1 is stored as the dark theme, as the assert below checks.
                Shell.Find<DevExpress.XtraEditors.ComboBoxEdit>(f, "m_skinsComboBox").SelectedIndex = 1;
                Shell.Accept(f);
            })));
            // Accepting the options shows a message box, answered with OK.
            Shell.AnswerMessage("OK");
            try
            {
                Shell.MenuItem("Tools", "Options...");
                // What the next start reads: the user's settings folder, and the shortcuts loaded again.
                string kept = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "DocumentClient");
                // The preferences file sits in the user's settings folder, which the shell's start
                // points at this run's own folder.
                Assert.True(new Connectivity.Common.GlobalPreferences(Path.Combine(kept, "GlobalPreferences.txt")).Get("Explorer Options", "Use Large Icons", false));
                // The skin is stored as a number with 0 as the default, and is cast back to the
                // theme type.
                Assert.Equal(Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.DarkTheme,
                    (Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme)new Autodesk.DataManagement.Client.Framework.Forms.Services.ApplicationPreferencesService().Get("Explorer Options", "CurrentSkin", 0));
                // Reset and then Load drop the in-memory shortcuts and read the saved ones again,
                // as a new start would.
                Shell.Run(() => { ExplorerApp.ShortcutMgr.Reset(SaveType.App); ExplorerApp.ShortcutMgr.Load(); });
                Assert.Contains(ExplorerApp.ShortcutMgr.Root.Children, s => s.Name == folder.Name);
            }
            finally
            {
                // Turns large icons off and puts the light theme back, so later tests see the
                // default look.
                UseLargeStatusIcons.Setting = false;
                Shell.Run(() => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.SetUpMainFormTheme(Shell.Form, Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.Theme.LightTheme));
            }
        }
    }
}
