/*
 * Lets the user build the list of files for a replace operation, kept in the wizard's ReplaceData
 * and shown in a grid. The constructor picks up the wizard's data model and binds the grid, and
 * Load reads the model again before setting the wizard buttons and filling the grid. Adding opens
 * a vault file picker and removing drops the selected grid rows. Every change refills the grid,
 * enables Next only when files remain, and sets m_reload. Pressing Next first runs a check-out and
 * restriction check, and any restriction keeps the wizard on this page.
 */
using System;
using Environment = System.Environment;
using StringBuilder = System.Text.StringBuilder;
using Message = System.Windows.Forms.Message;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for ReplaceWizardSpecifyFiles.
    /// </summary>
    public partial class ReplaceWizardSpecifyFiles : UserControl, ThemedWizardDialog.IPage
    {

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent creates
        /// m_filesGridControl before CreateDriver binds to it. The wizard's DataModel must already
        /// be a ReplaceData here, since CreateDriver is called on the result of the cast.
        /// </summary>
        public ReplaceWizardSpecifyFiles(ThemedWizardDialog wizard):this()
        {
            m_wizard = wizard;
            m_replaceData = m_wizard.DataModel as ReplaceData;
            m_gridDriver = m_replaceData.CreateDriver(m_filesGridControl, "ReplaceWizardSpecifyFiles");
        }

        #region IPage Members
        /// <summary>
        /// Set by every RefreshPagePanel, so it is true when the file list may have changed since
        /// the last Next, and cleared once handed to the wizard.
        /// </summary>
        bool m_reload = false;

        /// <summary>
        /// The constructor that takes a wizard replaces this instance; only a control built without
        /// arguments keeps it.
        /// </summary>
        ThemedWizardDialog m_wizard = new ThemedWizardDialog();
        ReplaceData m_replaceData;

        public bool OnNextButtonPressed(ThemedWizardDialog wizard)
        {
            // Returning false keeps the wizard on this page after the restrictions dialog has been
            // shown.
            if (!ValidateCheckoutStatus())
                return false;

            wizard.DataModel = m_replaceData;
            wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;
            wizard.BackButtonStyle.Enabled = true;


            // After an add or remove followed by Next this is true, so the wizard rebuilds the
            // following page; a second Next with no change in between passes false.
            wizard.ForceCreateNewPage = m_reload;
            m_reload = false;

            return true;
        }

        public bool OnBackButtonPressed(ThemedWizardDialog wizard)
        {
            return true;
        }


        #endregion

        GridDriver m_gridDriver;

        /// <summary>
        /// Handles the initial set up of the controls on this user control.
        /// </summary>
        public ReplaceWizardSpecifyFiles()
        {
            InitializeComponent();
            Font defaultFont = Connectivity.Common.SystemFonts.IconTitleFont;
            this.m_welcomeLabel.Font = Connectivity.Common.FontUtils.CreateDerivativeFont(defaultFont, defaultFont.Style | FontStyle.Bold);

            // Don't show the focus cell
            m_filesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            // Only draw focus rect for focused cell, not for entire row
            m_filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;

        }

        private void SetControls()
        {
            // Back stays disabled while this page is shown; OnNextButtonPressed enables it again
            // when leaving.
            m_wizard.BackButtonStyle.Enabled = false;
            m_wizard.NextButtonStyle.Enabled = true;
            m_wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;
        }

        private bool ValidateCheckoutStatus()
        {
            //Here we get a list of Objects-
            //Check to see if the selected files are checked out
            //Check the selected files for file restrictions like lifecycle/workflows
            ArrayList restrictions = m_replaceData.ValidateCheckoutStatus();
            // Any non-empty restriction list blocks the advance; the dialog is modal and its
            // result is not used.
            bool result = true;

            //If we have return values we get out of this device!
            if (restrictions.Count > 0)
            {
                using (RestrictionsDialog restrictionsForm = BuildRestrictionsForm(restrictions))
                {
                    restrictionsForm.ShowDialog();
                    result = false;
                }
            }

            return result;
        }

        private void RefreshPagePanel()
        {
            // Refills the grid from ReplaceData. Next is enabled only when at least one file
            // remains, so removing the last file disables it.
            m_replaceData.UpdateGridData<RenameReplaceBaseProvider>(m_gridDriver, new RenameReplaceBaseProvider());
            m_wizard.NextButtonStyle.Enabled = m_replaceData.NumFiles > 0;
            m_reload = true;
        }

        protected RestrictionsDialog BuildRestrictionsForm(ArrayList restrictionList)
        {
            string strHeader;
            string strWarnMsg;
            string strWarnQuestion;
            string strNoPerfomList;
            RestrictionsDialog form = new RestrictionsDialog(restrictionList);

            // With exactly one entry, the title is singular and the message names that entry's
            // Restriction; with two or more, or none, the plural title and message are used
            // without per-item detail.
            if (restrictionList.Count == 1)
            {
                strHeader = m_replaceData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitle);
                RestrictionsDialog.IRestrictionReasonPair restrictionObj = restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;
                strWarnMsg = string.Format(m_replaceData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfo), restrictionObj.Restriction);
            }
            else
            {
                strHeader = m_replaceData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
                strWarnMsg = m_replaceData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfoPlural);
            }

            strWarnQuestion = m_replaceData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionWarning);
            strNoPerfomList = m_replaceData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionListing);

            form.SetMessagesExplicit(strHeader, strWarnMsg, strWarnQuestion, strNoPerfomList);
            return form;
        }


        private void ReplaceWizardSpecifyFiles_Load(object sender, EventArgs e)
        {
            // Reads the model again because the wizard's DataModel may have changed since
            // construction; when it is null, the buttons and grid keep their current state.
            m_replaceData = m_wizard.DataModel as ReplaceData;

            //if the page is directly clicked, because datamodel is set to to null.
            if (m_replaceData == null)
                return;

            SetControls();
            RefreshPagePanel();
        }

        private void m_addFilesButton_Click(object sender, EventArgs e)
        {
            ArrayList itemsSkipped = new ArrayList();
            // The picker opens in the single DocFolder selected in the navigation control, or else
            // at the vault root. If the navigation control or its selection set is missing, no
            // picker is shown, but the grid is still refreshed below.
            if (ExplorerApp.Application.ExplorerForm.NavigationControl != null &&
                ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet != null)
            {
                Folder selectedFolder = null;
                DocFolder explorerSelectedFolder = ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
                if (explorerSelectedFolder != null)
                    selectedFolder = explorerSelectedFolder.Folder;
                if (selectedFolder == null)
                    selectedFolder = RequestWrapper.GetRootFolderRequestWrapper();

                if (selectedFolder != null)
                {
                    SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings();
                    settings.Title = Resource.renameSelectFilesToRename;
                    settings.CurrentFolder = selectedFolder;
                    settings.UseDefaultFilters = true;
                    settings.DisplayRestrictionsFormAction = new Action<ArrayList>(DuplicateFileUtil.DisplayRestrictionsForm);
                    settings.HelpContext = "ID_expfilesreplace.htm";
                    settings.PersistenceKey = "ReplaceWizardSpecifyFiles";

                    SelectVaultEntityWrapper selectVaultEntityWrapper = new SelectVaultEntityWrapper();
                    SelectVaultEntityWrapper.Results selectedResults = selectVaultEntityWrapper.SelectVaultFiles(settings);
                    if (!selectedResults.Cancelled)
                    {
                        // AddFiles returns the items it did not add; they are listed in the
                        // restrictions dialog below.
                        itemsSkipped = m_replaceData.AddFiles(selectedResults.GetSelectedFilesAsFileVersionArray());
                    }
                }
            }

            //display skipped files info if exist
            if (itemsSkipped.Count > 0)
            {
                using (RestrictionsDialog restrictionsForm = BuildRestrictionsForm(itemsSkipped))
                {
                    restrictionsForm.ShowDialog();
                }
            }

            RefreshPagePanel();
        }



        private void m_removeFilesButton_Click(object sender, EventArgs e)
        {
            // With no selected rows, the method returns without refreshing the grid or touching
            // m_reload.
            if (m_filesGridView.SelectedRowsCount == 0)
                return;

            IList<IExplorerObject> explorerObjects;
            m_gridDriver.GetSelectedObjects(out explorerObjects);

            for (int row = 0; row < explorerObjects.Count; row++)
            {
                // Selected objects that are not a FileExplorerObject, or that have no File, are
                // passed over.
                Connectivity.Services.Document.File file = ((explorerObjects[row] as FileExplorerObject)?.File);
                if (file != null)
                {
                    m_replaceData.RemoveFile(file);
                }
            }
            RefreshPagePanel();
        }

        private void m_filesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // The remove button follows the grid selection, enabled only while at least one row is
            // selected.
            m_removeFilesButton.Enabled = m_filesGridView.SelectedRowsCount > 0;
        }
    }
}
