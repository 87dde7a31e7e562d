/*
 * Drives the Tools > Administration dialogs as a user would, then reads the stored settings back
 * from the server or the options managers to check that OK saved them and Cancel left them. Each
 * test first queues answers for the dialogs it expects through Shell.Answer or
 * Shell.AnswerMessage, and only then opens the administration window, so the handlers are in place
 * before any dialog shows. A handler that opens a further dialog posts its clicks with
 * BeginInvoke, so it returns first and the nested dialog can take its own queued answer. Tests
 * that change server-wide rules put some of them back in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Connectivity.ClientShared.Doc.API.BASE;
using Connectivity.ClientShared.Doc.API.PDF;
using Connectivity.Services.Document;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    /// <summary>Define and Edit dialogs of Tools &gt; Administration: OK keeps what the user set on the server, Cancel leaves it.</summary>
    public class AdminDialogTests
    {
        /// <summary>The folder picker the next click opens: the user picks the root's subfolder of this name and clicks OK.</summary>
        static void PickFolderAfter(Form owner, string name) => owner.BeginInvoke((MethodInvoker)(() =>
        {
            // The handler is posted before the click that opens the picker, so it runs inside the
            // picker's own modal message loop; by then the picker is open and is the last form in
            // OpenForms.
            Form picker = System.Windows.Forms.Application.OpenForms.Cast<Form>().Last();
            // Single throws when the picker holds no tree view or more than one, so a changed
            // dialog fails here rather than acting on the wrong tree.
            TreeView tree = Shell.All(picker).OfType<TreeView>().Single();
            // Only the direct children of the first root node are searched. Single throws when no
            // child has the name, or when more than one does.
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == name);
            ((IButtonControl)picker.AcceptButton).PerformClick();
        }));

        /// <summary>
        /// Matches on the start of the caption, so any text after the leading words does not
        /// matter. Single throws when no box, or more than one, starts with the text.
        /// </summary>
        static CheckBox Box(Form f, string text) => Shell.All(f).OfType<CheckBox>().Single(c => c.Text.StartsWith(text));

        [Fact]
        public void AdminUniqueFileNames_OkSavesTheRuleCancelLeavesIt()
        {
            Assert.NotNull(Shell.Form); // started and signed in: the connection exists
            var server = KnowledgeVaultServices.Instance;
            // The same connection is passed to every getter and setter below, including the reset
            // in finally.
            var connection = Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Instance.Connection;
            try
            {
                // A fresh folder gives the excluded-folder list one known id to compare against at
                // the end.
                var excluded = Shell.NewFolder("excluded");
                // The clicks are posted so this handler returns first. The folder picker that the
                // + click opens is then answered by the handler that PickFolderAfter posts.
                Shell.Answer("UniqueFileNamesOptionsDialog", f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    Box(f, "Require").Checked = true;
                    Box(f, "Exclude these folders").Checked = true;
                    Box(f, "Exclude these file extensions").Checked = true;
                    // The extensions are typed with and without a leading dot and separated by a
                    // semicolon. The last assert expects both to be stored as .dwg and .txt.
                    Shell.All(f).OfType<TextBox>().Single().Text = "dwg; .txt";
                    // This must run before clicking +, so that its posted handler is waiting when
                    // the picker opens.
                    PickFolderAfter(f, excluded.Name);
                    Shell.Click(f, "+");
                    ((IButtonControl)f.AcceptButton).PerformClick();
                })));
                // Opens Administration, clicks Define in optionsControl1 and closes the window.
                // The Define click shows the options dialog answered above.
                DialogTests.Define("optionsControl1");
                // The second pass clears Require and cancels. If Cancel wrote anything back, the
                // Required assert below would fail.
                Shell.Answer("UniqueFileNamesOptionsDialog", f => { Box(f, "Require").Checked = false; ((IButtonControl)f.CancelButton).PerformClick(); });
                DialogTests.Define("optionsControl1");
                Assert.True(server.GetUniqueFileNameRequired(connection));
                Assert.Equal(new[] { excluded.Id }, server.GetUniqueFileNameExcludedFolders(connection));
                Assert.True(server.GetUniqueFileNameExcludedExtsAllowed(connection));
                // The extensions are sorted before comparing, because the order in which the
                // server returns them is not relied on.
                Assert.Equal(new[] { ".dwg", ".txt" }, server.GetUniqueFileNameExcludedExts(connection).OrderBy(e => e));
            }
            finally { server.SetUniqueFileNameRequired(connection, false); server.SetUniqueFileNameExcludedFolders(connection, null); }
        }

        /// <summary>
        /// The administration window is answered directly: the DXF box is set to the opposite of
        /// the current switch, the window is closed, and the switch read afterwards must differ.
        /// </summary>
        [Fact]
        public void AdminPublishDxf_BoxOnThePageIsTheDxfOptionsSwitch()
        {
            var dxf = Connectivity.ClientShared.Doc.API.DXF.DxfOptionsManager.Instance;
            Shell.Answer("Form", admin =>
            {
                // The control's type is not assumed, so Checked is set through reflection on
                // whatever control bears that name.
                Control box = Shell.Find<Control>(admin, "m_enableCreateDXFCheckBox");
                box.GetType().GetProperty("Checked").SetValue(box, !dxf.IsCreateEnabled);
                admin.Close();
            });
            // Read before the window opens; the handler reads the same switch when it runs, so
            // both see the value from before the change.
            bool before = dxf.IsCreateEnabled;
            Shell.Run(() => Shell.Form.ShowAdministration());
            // The manager is reset before the switch is read again. The assert then expects the
            // flipped value, so closing the window must have stored it.
            dxf.Reset(null, false);
            Assert.NotEqual(before, dxf.IsCreateEnabled);
        }

        [Fact]
        public void AdminPdfAttachments_OkSavesThePublishFolder()
        {
            // The publish folder is set to the working folder, which exists, so this OK does not
            // meet the missing-folder question that the next test answers.
            Shell.Answer("PdfAttachmentsDialog", f =>
            {
                DialogTests.Check(Shell.Find<Control>(f, "m_duplicateStructure"));
                Shell.Find<Admin.DirectoryControl>(f, "m_publisherFolderLocationDirectoryControl").Directory = Shell.WorkingFolder;
                Shell.Click(f, "m_buttonOK");
            });
            // Define in PdfOptionsControl opens the attachments dialog answered above.
            DialogTests.Define("PdfOptionsControl");
            PdfOptionsManager.Instance.Reset(null, false);
            // The publish category's NameValueMap is cast to Dictionary<string, object> so that
            // its keys can be indexed. The cast throws if the map is of another type.
            var saved = (Dictionary<string, object>)PdfOptionsManager.Instance.PublishOptions.OptionByCategory(OptionCategory.Publish).NameValueMap;
            Assert.Equal(Shell.WorkingFolder, saved["Publish_Folder_Location"]);
            // Ticking m_duplicateStructure is expected to store Publish_Folder_Structure as true.
            Assert.True((bool)saved["Publish_Folder_Structure"]);
        }

        [Fact]
        public void AdminPdfAttachments_MissingFolderAnsweredNoThenCancelLeavesTheStructure()
        {
            // Resets the manager before each read, so every call returns what is saved, not a
            // value held from an earlier read.
            System.Func<bool> stored = () =>
            {
                PdfOptionsManager.Instance.Reset(null, false);
                return (bool)((Dictionary<string, object>)PdfOptionsManager.Instance.PublishOptions.OptionByCategory(OptionCategory.Publish).NameValueMap)["Publish_Folder_Structure"];
            };
            // Read before the dialog runs, so the handler can choose the opposite structure.
            bool before = stored();
            // The user picks the other structure, names a folder that does not exist, answers No to using it, then cancels.
            Shell.AnswerMessage("No");
            // The clicks are posted so this handler returns first. The message box raised by OK
            // can then take the queued No before Cancel is clicked.
            Shell.Answer("PdfAttachmentsDialog", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                // Picks the choice opposite to the stored one: flat list when the stored flag is
                // true, duplicate structure otherwise. A wrongly saved change would then show in
                // the final assert.
                DialogTests.Check(Shell.Find<Control>(f, before ? "m_flatList" : "m_duplicateStructure"));
                Shell.Find<Admin.DirectoryControl>(f, "m_publisherFolderLocationDirectoryControl").Directory = System.IO.Path.Combine(Shell.WorkingFolder, "no-such-folder");
                // OK with a folder that does not exist asks first. The queued No keeps the dialog
                // open, so the Cancel click that follows reaches it.
                Shell.Click(f, "m_buttonOK");
                Shell.Click(f, "m_buttonCancel");
            })));
            DialogTests.Define("PdfOptionsControl");
            Assert.Equal(before, stored());
        }

        [Fact]
        public void AdminPdfOptions_OkSavesTheResolutionCancelLeavesIt()
        {
            // The user picks the General page and types a resolution in the grid.
            System.Action<Form, int, string> answer = (f, dpi, button) =>
            {
                // Finds the General entry by its text and selects its index, so the property grid
                // then holds the General options object.
                Shell.Find<ComboBox>(f, "m_pages").SelectedIndex = Shell.Find<ComboBox>(f, "m_pages").Items.Cast<object>().ToList().FindIndex(o => o.ToString() == "General");
                object general = Shell.All(f).OfType<PropertyGrid>().Single().SelectedObject;
                // Resolution is set through the TypeDescriptor property, the same path a
                // PropertyGrid uses when a value is typed into it.
                System.ComponentModel.TypeDescriptor.GetProperties(general)["Resolution"].SetValue(general, dpi);
                Shell.ClickInView(f, button);
            };
            // The first pass sets 600 and clicks OK; the second sets 150 and clicks Cancel. Only
            // 600 may be stored afterwards.
            Shell.Answer("PdfOptionsForm", f => answer(f, 600, "m_okButton"));
            // Uses PdfOptionsControl's m_publishOptionsButton instead of the default
            // m_defineButton.
            DialogTests.Define("PdfOptionsControl", "m_publishOptionsButton");
            Shell.Answer("PdfOptionsForm", f => answer(f, 150, "m_cancelButton"));
            DialogTests.Define("PdfOptionsControl", "m_publishOptionsButton");
            // A stored 150 here would mean that Cancel had saved.
            Assert.Equal(600, ((PdfGeneralOption)PdfOptionsManager.Instance.RetrieveOptions().OptionByCategory(OptionCategory.General)).Resolution);
        }

        [Fact]
        public void AdminDuplicateSearch_OkSavesTheFolders()
        {
            Assert.NotNull(Shell.Form); // started and signed in: the connection exists
            // The analytics service comes from the live connection, which exists once sign-in has
            // been checked above.
            var analytics = Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Instance.Connection.WebServiceManager.AnalyticsService;
            var searched = Shell.NewFolder("searched");
            try
            {
                // Ticks the enable box, adds the new folder through the picker that
                // PickFolderAfter answers, and clicks OK. Posting lets this handler return first.
                Shell.Answer("DuplicateSearchSettingsDailog", f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    DialogTests.Check(Shell.Find<Control>(f, "m_checkBoxEnableDuplicateSearch"));
                    PickFolderAfter(f, searched.Name);
                    // The add button is found by name among the tool strip's buttons.
                    Shell.ToolButton(f, b => b.Name == "m_addFolderButton").PerformClick();
                    Shell.Click(f, "m_buttonOK");
                })));
                DialogTests.Define("DuplicateSearchConfigrationControl", "m_duplicateSearchOptionsButton1");
                var saved = analytics.GetDuplicateSearchConfiguration();
                Assert.True(saved.Enabled);
                // Exactly one folder must be configured: the new one.
                Assert.Equal(new[] { searched.Id }, saved.DuplicateSearchFolderConfigurationArray.Select(c => c.FolderId));
            }
            finally { analytics.SetDuplicateSearchConfiguration(new Autodesk.Connectivity.WebServices.DuplicateSearchConfiguration { Enabled = false }); }
        }

        [Fact]
        public void AdminDuplicateSearch_TurnedOffAfterAnsweringNoToMergingIsSavedAtTheNextOk()
        {
            Assert.NotNull(Shell.Form); // started and signed in: the connection exists
            var analytics = Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.Instance.Connection.WebServiceManager.AnalyticsService;
            // The parent's subfolder is configured first, so adding the parent later overlaps with
            // it.
            var parent = Shell.NewFolder("searchedParent");
            var sub = Shell.Store.AddFolder(parent.Id, "sub", false);
            // The test starts with search enabled on the subfolder alone, so the final assert
            // passes only if turning it off was saved.
            analytics.SetDuplicateSearchConfiguration(new Autodesk.Connectivity.WebServices.DuplicateSearchConfiguration
            {
                Enabled = true,
                DuplicateSearchFolderConfigurationArray = new[] { new Autodesk.Connectivity.WebServices.DuplicateSearchFolderConfiguration { FolderId = sub.Id } }
            });
            try
            {
                // The user adds the parent, turns the search off and confirms, answers No to merging the folders, then OK again:
                // confirms again and merges.
                Shell.AnswerMessage("OK");
                // Answers are queued in the order the dialogs open: the confirmation, No to
                // merging, then on the second OK the confirmation again and Yes.
                Shell.Answer("RestrictionsDialog", f => Shell.Click(f, "No"));
                Shell.AnswerMessage("OK");
                Shell.Answer("RestrictionsDialog", f => Shell.Click(f, "Yes"));
                Shell.Answer("DuplicateSearchSettingsDailog", f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    PickFolderAfter(f, parent.Name);
                    Shell.ToolButton(f, b => b.Name == "m_addFolderButton").PerformClick();
                    // Here the enable box is turned off through the DevExpress CheckEdit's Checked
                    // property.
                    Shell.Find<DevExpress.XtraEditors.CheckEdit>(f, "m_checkBoxEnableDuplicateSearch").Checked = false;
                    // The first OK leads to the No and keeps the dialog open. The second OK
                    // confirms and merges, and only then is the disabled search stored.
                    Shell.Click(f, "m_buttonOK");
                    Shell.Click(f, "m_buttonOK");
                })));
                DialogTests.Define("DuplicateSearchConfigrationControl", "m_duplicateSearchOptionsButton1");
                Assert.False(analytics.GetDuplicateSearchConfiguration().Enabled);
            }
            finally { analytics.SetDuplicateSearchConfiguration(new Autodesk.Connectivity.WebServices.DuplicateSearchConfiguration { Enabled = false }); }
        }

        [Fact]
        public void AdminJobQueueCount_OutOfRangeIsNotSavedInRangeIs()
        {
            // afterBadOk is overwritten inside the handler with the count read right after the
            // out-of-range OK.
            int before = JobQueueOptionsCache.Instance.JobQueueMaximumDisplay, afterBadOk = 0;
            Shell.Answer("JobQueueCountDialog", f => f.BeginInvoke((MethodInvoker)(() =>
            {
                // 250 comes first and must not be saved: the first assert compares the count after
                // this OK with the count from before.
                Shell.Enter(f, "m_maxCount", "250");
                Shell.Click(f, "m_okButton");
                afterBadOk = JobQueueOptionsCache.Instance.JobQueueMaximumDisplay;
                // 2500 is then expected to be accepted and stored, with the dialog closing on this
                // OK.
                Shell.Enter(f, "m_maxCount", "2500");
                Shell.Click(f, "m_okButton");
            })));
            DialogTests.Define("JobQueueOptionsControl", "m_configButton");
            Assert.Equal(before, afterBadOk);
            Assert.Equal(2500, JobQueueOptionsCache.Instance.JobQueueMaximumDisplay);
        }

        [Fact]
        public void AdminDesignFileTypes_RemoveIsOfferedForAnAddedExtension()
        {
            bool removeEnabled = false;
            // Seeds the design file list with one user-defined group entry for xyz, so the dialog
            // shows an added extension to pick.
            Shell.Store.SetSetting("DesignFileList", Connectivity.Request.Document.Resource.userDefinedGroupName + "|1|xyz:1");
            // Picks the xyz cell, records whether remove is enabled, then cancels so that nothing
            // is saved.
            Shell.Answer("DesignFilesOptionsDialog", d =>
            {
                Shell.PickCell(d, "xyz");
                removeEnabled = Shell.Field<ToolStripButton>(d, "m_removeFileExtensionButton").Enabled;
                Shell.ClickInView(d, "m_buttonCancel");
            });
            // Ticks m_disabledCheckinCheckBox, then posts the m_defineFileTypesButton click and
            // the close, so this handler returns before the design files dialog opens.
            Shell.Answer("Form", f =>
            {
                Shell.Find<DevExpress.XtraEditors.CheckEdit>(f, "m_disabledCheckinCheckBox").Checked = true;
                f.BeginInvoke((MethodInvoker)(() => { Shell.ClickInView(f, "m_defineFileTypesButton"); f.Close(); }));
            });
            // The finally puts back both settings this test touches: the check-in block flag and
            // the design file list.
            try { Shell.Menu("Tools", "Administration..."); }
            finally { Shell.Store.SetSetting("BlockExplorerDesignFileCheckin", "false"); Shell.Store.SetSetting("DesignFileList", ""); }
            // Asserted only after the window has closed; the handler just records the state.
            Assert.True(removeEnabled);
        }

        [Fact]
        public void AdminFileNaming_EditedSchemeIsSaved()
        {
            var files = Connectivity.Services.Document.Files.Instance;
            // A new id in the name keeps it unique among existing schemes, so the Single lookups
            // find one row.
            string name = "Edited-" + Shell.Store.NewId();
            // E is the starting prefix that the edit must replace.
            long id = files.AddFileNamingScheme(new FileNamingScheme { Name = name, Prefix = "E" }).Id;
            // Picks the scheme's row, clicks Edit, then Close. The clicks are posted so the edit
            // dialog that Edit opens can take the answer queued below.
            Shell.Answer("FileNamingSchemeDialog", d => d.BeginInvoke((MethodInvoker)(() =>
            {
                Shell.PickCell(d, name);
                Shell.Click(d, "m_editButton");
                Shell.Click(d, "m_closeButton");
            })));
            Shell.Answer("EditFileNamingSchemeDialog", e => { Shell.Enter(e, "m_prefixTextEdit", "DRW-"); Shell.Click(e, "m_okButton"); });
            DialogTests.Define("FileNamingControl");
            // Reads all schemes back and finds this one by id. DRW- there shows that the edit
            // reached the server.
            Assert.Equal("DRW-", files.GetAllFileNamingSchemes().Cast<FileNamingScheme>().Single(s => s.Id == id).Prefix);
        }
    }
}
