/*
 * Builds the list of files to rename on the wizard's first page. Files are added through a vault
 * file picker that opens at the folder selected in the explorer navigation pane, or at the root
 * folder if none is selected. They are removed through the grid selection. Both paths change the
 * shared RenameData and then call RefreshPagePanel. That method fetches any missing parent folders
 * in one batch, rebinds the grid through the GridDriver, and enables Next only when at least one
 * file is listed. Each refresh sets m_reload, which Next passes to the wizard so the following
 * page is rebuilt.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The class provides controls for the first page of the rename wizard.
    /// </summary>
    public class RenameWizardSpecifyFiles : UserControl, ThemedWizardDialog.IPage
    {
        #region Private variables

        /// <summary>
        /// Shared rename state from the wizard; Load reads it again from the DataModel.
        /// </summary>
        private RenameData m_renameData = null;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The parameterized constructor replaces this field with the hosting wizard; an instance
        /// built with the default constructor keeps this separate dialog.
        /// </summary>
        private ThemedWizardDialog m_wizard = new ThemedWizardDialog();
        private System.Windows.Forms.Label m_welcomeLabel;
        private System.Windows.Forms.Label m_addFilesLabel;
        private SimpleButton m_addFilesButton;
        private GridControl m_filesGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_filesGridView;
        private System.Windows.Forms.Label m_nextLabel;

        private SimpleButton m_removeFilesButton;

        /// <summary>
        /// Created by RenameData for the files grid; used to fill the grid and to read its selected
        /// objects.
        /// </summary>
        private GridDriver m_gridDriver;

        private Font m_boldFont;
        /// <summary>
        /// Becomes true after any refresh and is passed as ForceCreateNewPage, so the next page is
        /// built again with the current file list.
        /// </summary>
        private bool m_reload;

        #endregion  // Private variables

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public RenameWizardSpecifyFiles(ThemedWizardDialog wizard)
            : this()
        {
            m_wizard = wizard;
            m_renameData = m_wizard.DataModel as RenameData;
            // The driver needs the grid control, so this runs after the default constructor has
            // called InitializeComponent.
            m_gridDriver = m_renameData.CreateDriver(m_filesGridControl, "RenameWizardSpecifyFiles");
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public RenameWizardSpecifyFiles()
        {
            InitializeComponent();

            Font systemFont = Common.SystemFonts.IconTitleFont;
            m_boldFont = Common.FontUtils.CreateDerivativeFont(systemFont, systemFont.Style | FontStyle.Bold);

            m_welcomeLabel.Font = m_boldFont;

            // These run after InitializeComponent, so RowFocus overrides the designer's focus
            // style of None.
            m_filesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            m_filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        }

        #endregion  // Constructors

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameWizardSpecifyFiles));
            this.m_welcomeLabel = new System.Windows.Forms.Label();
            this.m_addFilesLabel = new System.Windows.Forms.Label();
            this.m_nextLabel = new System.Windows.Forms.Label();
            this.m_addFilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_removeFilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.m_filesGridControl = new DevExpress.XtraGrid.GridControl();
            this.m_filesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_welcomeLabel
            // 
            resources.ApplyResources(this.m_welcomeLabel, "m_welcomeLabel");
            this.m_welcomeLabel.Name = "m_welcomeLabel";
            // 
            // m_addFilesLabel
            // 
            resources.ApplyResources(this.m_addFilesLabel, "m_addFilesLabel");
            this.m_addFilesLabel.Name = "m_addFilesLabel";
            // 
            // m_nextLabel
            // 
            resources.ApplyResources(this.m_nextLabel, "m_nextLabel");
            this.m_nextLabel.Name = "m_nextLabel";
            // 
            // m_addFilesButton
            // 
            resources.ApplyResources(this.m_addFilesButton, "m_addFilesButton");
            this.m_addFilesButton.Name = "m_addFilesButton";
            this.m_addFilesButton.Click += new System.EventHandler(this.m_addFilesButton_Click);
            // 
            // m_removeFilesButton
            // 
            resources.ApplyResources(this.m_removeFilesButton, "m_removeFilesButton");
            this.m_removeFilesButton.Name = "m_removeFilesButton";
            this.m_removeFilesButton.Click += new System.EventHandler(this.m_removeFilesButton_Click);
            // 
            // m_filesGridControl
            // 
            resources.ApplyResources(this.m_filesGridControl, "m_filesGridControl");
            this.m_filesGridControl.MainView = this.m_filesGridView;
            this.m_filesGridControl.Name = "m_filesGridControl";
            this.m_filesGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                this.m_filesGridView});
            // 
            // m_filesGridView
            // 
            this.m_filesGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.m_filesGridView.GridControl = this.m_filesGridControl;
            resources.ApplyResources(this.m_filesGridView, "m_filesGridView");
            this.m_filesGridView.Name = "m_filesGridView";
            this.m_filesGridView.OptionsBehavior.Editable = false;
            this.m_filesGridView.OptionsCustomization.AllowColumnMoving = true;
            this.m_filesGridView.OptionsFilter.AllowFilterEditor = true;
            this.m_filesGridView.OptionsNavigation.AutoMoveRowFocus = false;
            this.m_filesGridView.OptionsNavigation.UseTabKey = false;
            this.m_filesGridView.OptionsSelection.MultiSelect = true;
            this.m_filesGridView.OptionsView.ShowGroupPanel = false;
            this.m_filesGridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            this.m_filesGridView.OptionsView.ShowIndicator = false;
            this.m_filesGridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            this.m_filesGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.m_filesGridView_SelectionChanged);
            // 
            // RenameWizardSpecifyFiles
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_filesGridControl);
            this.Controls.Add(this.m_removeFilesButton);
            this.Controls.Add(this.m_addFilesButton);
            this.Controls.Add(this.m_nextLabel);
            this.Controls.Add(this.m_addFilesLabel);
            this.Controls.Add(this.m_welcomeLabel);
            this.Name = "RenameWizardSpecifyFiles";
            this.Load += new System.EventHandler(this.RenameWizardFileSelecion_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_filesGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion  // Methods

        #region ThemedWizardDialog.IPage Members

        /// <summary>
        /// Called when the next button is pressed.
        /// </summary>
        /// <param name="wizard">The ThemedWizardDialog.</param>
        /// <returns>true if it is OK to proceed to the next page...false otherwise.</returns>
        public bool OnNextButtonPressed(ThemedWizardDialog wizard)
        {
            wizard.DataModel = m_renameData;
            wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;

            wizard.BackButtonStyle.Enabled = true;
            // Tells the wizard to recreate the next page when this page's file list has been
            // refreshed.
            wizard.ForceCreateNewPage = m_reload;

            return true;
        }

        /// <summary>
        /// Called when the back button is pressed.
        /// </summary>
        /// <param name="wizard">The ThemedWizardDialog.</param>
        /// <returns>true if it is OK to proceed to the next page...false otherwise.</returns>
        public bool OnBackButtonPressed(ThemedWizardDialog wizard)
        {
            // Back is always accepted; SetControls keeps the Back button disabled on this first
            // page.
            return true;
        }

        #endregion  // ThemedWizardDialog.IPage Members

        #region ThemedWizardDialog control manipulation methods

        private void SetControls()
        {
            // Back is disabled because this is the first page; Next is enabled here, and
            // RefreshPagePanel then sets it from the file count.
            m_wizard.BackButtonStyle.Enabled = false;
            m_wizard.NextButtonStyle.Enabled = true;
            m_wizard.NextButtonStyle.Text = Resource.simpleWizardNextButtonNext;
        }

        #endregion  // ThemedWizardDialog control manipulation methods

        private void RefreshPagePanel()
        {
            // Keys of the relations enumerator are the File objects that will be renamed.
            IDictionaryEnumerator enumerator = m_renameData.RelationsEnumerator;
            List<Connectivity.Services.Document.File> filesToUpdate = new List<Connectivity.Services.Document.File>();

            //
            // Make sure all files have their parent folders set
            //
            while(enumerator.MoveNext())
            {
                Connectivity.Services.Document.File file = enumerator.Key as Connectivity.Services.Document.File;
                // Only files without cached parent folders are collected, so the request below
                // covers just those.
                if (!file.HasCachedParentFolders)
                {
                    // we can batch request these.
                    filesToUpdate.Add(file);
                }
            }

            // the whole point of this is to batch request the files.
            List<List<Folder>> batchResults = RequestWrapper.GetParentFoldersByFilesRequestWrapper(filesToUpdate);

            for (int i = 0; i < filesToUpdate.Count; ++i)
            {
                Connectivity.Services.Document.File file = filesToUpdate[i];
                List<Folder> results = batchResults[i];

                // we already have the results, so pass them in instead of requesting them again.
                file.ParentFolders(ConnectionManager.Instance.Connection, results.ToArray());
            }

            // Rebuilds the grid rows from the current RenameData.
            m_renameData.UpdateGridData<RenameReplaceBaseProvider>(m_gridDriver, new RenameReplaceBaseProvider());

            // Next stays disabled until at least one file is listed.
            m_wizard.NextButtonStyle.Enabled = m_renameData.NumFiles > 0;
            m_removeFilesButton.Enabled = m_filesGridView.SelectedRowsCount > 0;
            m_reload = true;
        }

        /// <summary>
        /// Creates and configures a RestrictionsDialog instance.
        /// </summary>
        /// <param name="restrictionList">The list of restrictions.</param>
        /// <returns>The dialog.</returns>
        protected RestrictionsDialog BuildRestrictionsForm(ArrayList restrictionList)
        {
            // Picks singular or plural texts by count. With one entry the info text is formatted
            // with that entry's Restriction; with more, the plural strings are used unformatted.
            // The caller disposes the dialog.
            RestrictionsDialog dialog = new RestrictionsDialog(restrictionList);

            string dialogTitle;
            string messageBoxInfo;

            if (restrictionList.Count == 1)
            {
                dialogTitle = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitle);
                RestrictionsDialog.IRestrictionReasonPair pair = restrictionList[0] as RestrictionsDialog.IRestrictionReasonPair;
                messageBoxInfo = String.Format(m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfo),
                    pair.Restriction);
            }
            else
            {
                dialogTitle = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionTitlePlural);
                messageBoxInfo = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionInfoPlural);
            }

            string messageBoxWarning = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionWarning);
            string messageBoxButtonsInfo = m_renameData.GetString(RenameReplaceData.StringManager.StringId.FileRestrictionListing);

            dialog.SetMessagesExplicit(dialogTitle, messageBoxInfo, messageBoxWarning, messageBoxButtonsInfo);

            return dialog;
        }

        private void RenameWizardFileSelecion_Load(object sender, System.EventArgs e)
        {
            // When the model is not a RenameData, Load returns without setting the buttons or
            // filling the grid.
            m_renameData = m_wizard.DataModel as RenameData;
            if (m_renameData == null)
                return;

            // update controls
            SetControls();

            //
            // Load the grid data
            //
            RefreshPagePanel();
        }

        private void m_addFilesButton_Click(object sender, System.EventArgs e)
        {
            ArrayList invalidFiles = new ArrayList();

            // Without a navigation control or selection set, no picker opens and the method only
            // refreshes.
            if (ExplorerApp.Application.ExplorerForm.NavigationControl != null &&
                ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet != null)
            {
                Folder curFolder = null;

                // The picker opens at the single selected DocFolder, or at the vault root if no
                // such folder is selected.
                DocFolder docFolder = ExplorerApp.Application.ExplorerForm.NavigationControl.SelectionSet.GetSingleSelection(typeof(DocFolder)) as DocFolder;
                if (docFolder != null)
                {
                    curFolder = docFolder.Folder;
                }

                if (curFolder == null)
                {
                    curFolder = RequestWrapper.GetRootFolderRequestWrapper();
                }

                if (curFolder != null)
                {
                    SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings()
                    {
                        Title = Resource.renameSelectFilesToRename,
                        CurrentFolder = curFolder,
                        UseDefaultFilters = true,
                        DisplayRestrictionsFormAction = DuplicateFileUtil.DisplayRestrictionsForm,
                        HelpContext = "ID_renamefiles.htm",
                        PersistenceKey = "RenameWizardSpecifyFiles"
                    };

                    SelectVaultEntityWrapper selectFilesWrapper = new SelectVaultEntityWrapper();
                    SelectVaultEntityWrapper.Results results = selectFilesWrapper.SelectVaultFiles(settings);

                    if (!results.Cancelled)
                    {
                        // AddFiles returns the files it rejected; these are listed in a
                        // restrictions dialog below.
                        invalidFiles = m_renameData.AddFiles(results.GetSelectedFilesAsFileVersionArray());
                    }
                }
            }

            // The dialog appears only when files were rejected; the refresh runs in every case,
            // including a cancelled picker.
            if (invalidFiles.Count > 0)
            {
                using (RestrictionsDialog dialog = BuildRestrictionsForm(invalidFiles))
                {
                    dialog.ShowDialog();
                }
            }

            RefreshPagePanel();
        }

        private void m_removeFilesButton_Click(object sender, System.EventArgs e)
        {
            // Nothing is selected, so there is nothing to remove.
            if (m_filesGridView.SelectedRowsCount == 0)
                return;

            // Selected grid objects are expected to be FileExplorerObject instances wrapping the
            // File to remove.
            IList fileList = m_gridDriver.GetSelectedObjects();

            for (int i = 0; i < fileList.Count; i++)
            {
                FileExplorerObject docFile = fileList[i] as FileExplorerObject;
                m_renameData.RemoveFile(docFile.File);
            }

            RefreshPagePanel();
        }

        private void m_filesGridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // Keeps Remove usable only while at least one row is selected.
            m_removeFilesButton.Enabled = m_filesGridView.SelectedRowsCount > 0;
        }
    }
}
