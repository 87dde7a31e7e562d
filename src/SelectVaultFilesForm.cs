/*
 * Runs a dialog for picking files from a vault folder tree and collecting their file versions in a
 * FileVersionTextbox. Navigation through the up and back buttons, the folder dropdown, item
 * activation and the Open button changes m_folder and calls OnFolderChange, which refills both
 * list views through AddToView, updates the up and back buttons and rebuilds the dropdown. The
 * simple and details list views are filled side by side, and two hashtables pair each item with
 * its twin so the selection carries over when the details button swaps the visible view. The Open
 * button either enters a single selected folder or adds the selected files' versions and closes
 * with OK. ListViewSorter orders the details view when a column header is clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Text;

using Connectivity.Services.Document;
using Connectivity.Common.Vault;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Admin;
using Connectivity.Common.Windows;
using Connectivity.Application.VaultBase;
using ICSharpCode.SharpZipLib.Zip;

namespace Connectivity.Explorer.Document
{
    public class SelectVaultFilesForm : ExplorerDialog
    {
        /// <summary>
        /// The setter pushes the mode to both list views and sets the text box's SingleSelection to
        /// the opposite value.
        /// </summary>
        public bool MultiSelect
        {
            set
            {
                m_multiSelect = value;
                m_listViewDetails.MultiSelect = value;
                m_listView.MultiSelect = value;
                m_listViewDetails.MultiSelect = value; 
                m_textFileNames.SingleSelection = !value;
            }
            get { return m_multiSelect; }
        }

        /// <summary>
        /// Returns what the text box has collected, so callers read it after the dialog returns OK.
        /// </summary>
        public FileVersion[] GetSelections()
        {
            return m_textFileNames.GetSelections();
        }

        /// <summary>
        /// In single-select mode the earlier selection is cleared first, so only the newest object
        /// remains. A File is stored as its FileVersion. Any other object type adds nothing,
        /// although the clear has already happened.
        /// </summary>
        public void AddSelection(IExplorerObject explorerObject)
        {
            if (!MultiSelect)
            {
                m_textFileNames.ClearSelection();
            }
            //If the user selects a FileVersion file then add it to the m_textfiles collection that was selected
            if (explorerObject is FileVersion)
            {
                FileVersion fileVersion = explorerObject as FileVersion;
                m_textFileNames.AddSelection(fileVersion);
            }
            else if (explorerObject is File)
            {
                File file = explorerObject as File;
                m_textFileNames.AddSelection(file.FileVersion);
            }
        }
        #region Private Data

        /// <summary>
        /// File left out of every listing; AddToView skips any file equal to it.
        /// </summary>
        private File m_file;
        private Folder m_folder;
        /// <summary>
        /// History of previously shown folders, pushed by NavigateTo and popped by NavigateBack.
        /// </summary>
        private Stack m_navFolders = new Stack();
        /// <summary>
        /// Set while RebuildDropdown fills the combo, so the SelectedIndexChanged handler does not
        /// treat the programmatic selection as a user navigation and re-enter NavigateTo.
        /// </summary>
        private bool m_updatingDropdown = false;
        /// <summary>
        /// Maps each simple-view item to its details-view twin, and the next map does the reverse;
        /// both are cleared and refilled on every folder change.
        /// </summary>
        private Hashtable m_listViewToDetailsView = new Hashtable();
        private Hashtable m_detailsViewToListView = new Hashtable();
        /// <summary>
        /// Chooses which list view the Open button reads and which one gets BeginUpdate and
        /// EndUpdate during a refill.
        /// </summary>
        private bool m_showingDetailsView = false;
        private bool m_multiSelect = true;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView m_listView;
        private DevExpress.XtraEditors.SimpleButton m_buttonBack;
        private DevExpress.XtraEditors.SimpleButton m_buttonUp;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.ComboBox m_comboFolders;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox m_comboFilters;
        private System.Windows.Forms.Label label3;
        private DevExpress.XtraEditors.SimpleButton m_buttonSearch;
        private FileVersionTextbox m_textFileNames;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_openButton;
        private DevExpress.XtraEditors.SimpleButton m_buttonDetails;
        private System.Windows.Forms.ListView m_listViewDetails;
        private System.Windows.Forms.ColumnHeader m_columnHeaderName;
        private System.Windows.Forms.ColumnHeader m_columnHeaderSize;
        private System.Windows.Forms.ColumnHeader m_columnHeaderType;
        private System.Windows.Forms.ColumnHeader m_columnHeaderDateModified;

        #endregion

        #region Initialization

        /// <summary>
        /// The filter list must have at least one entry, or setting SelectedIndex to 0 throws. The
        /// filter change event fires while m_folder is still null, so its handler does not refill
        /// the view; only the explicit OnFolderChange call does. currentfolder must not be null
        /// because OnFolderChange dereferences it.
        /// </summary>
        public SelectVaultFilesForm(string title, ArrayList filterList, Folder currentfolder, File currentfile)
        {
            InitializeComponent();

            // The folders combo is owner-drawn with fixed-height items, so the item height is
            // matched to the control height.
            m_comboFolders.ItemHeight = m_comboFolders.Height;
            m_listView.SmallImageList = ExplorerApp.ImageManager.GetImageList("stock16x16");
            m_listView.ListViewItemSorter = new Utilities.ListviewComparer();
            foreach (Filter filter in filterList)
                m_comboFilters.Items.Add(filter);
            m_comboFilters.SelectedIndex = 0;
            m_folder = currentfolder;
            m_file = currentfile;
            OnFolderChange();
            this.Text = title;
        }

        /// <summary>
        /// Same setup as the other constructor, but with three fixed filters read from resources,
        /// the first being the default.
        /// </summary>
        public SelectVaultFilesForm(string title,Folder currentfolder, File currentfile)
        {
            InitializeComponent();

            m_comboFolders.ItemHeight = m_comboFolders.Height;
            m_listView.SmallImageList = ExplorerApp.ImageManager.GetImageList("stock16x16");
            m_listViewDetails.SmallImageList = ExplorerApp.ImageManager.GetImageList("stock16x16");
            m_listView.ListViewItemSorter = new Utilities.ListviewComparer();
        
            m_comboFilters.Items.Add(new Filter(Utilities.ResourceUtil.GetString("attachAllText"), Utilities.ResourceUtil.GetString("attachAllFilter")));
            m_comboFilters.Items.Add(new Filter(Utilities.ResourceUtil.GetString("attachDrawingText"), Utilities.ResourceUtil.GetString("attachDrawingFilter")));
            m_comboFilters.Items.Add(new Filter(Utilities.ResourceUtil.GetString("attachInventorText"), Utilities.ResourceUtil.GetString("attachInventorFilter")));
            m_comboFilters.SelectedIndex = 0;
            m_folder = currentfolder;
            m_file = currentfile;
            OnFolderChange();
            this.Text = title;
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectVaultFilesForm));
            this.m_listView = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.m_buttonBack = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonUp = new DevExpress.XtraEditors.SimpleButton();
            this.m_openButton = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_comboFolders = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_comboFilters = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_buttonSearch = new DevExpress.XtraEditors.SimpleButton();
            this.m_textFileNames = new Connectivity.Explorer.Document.FileVersionTextbox();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_buttonDetails = new DevExpress.XtraEditors.SimpleButton();
            this.m_listViewDetails = new System.Windows.Forms.ListView();
            this.m_columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.m_columnHeaderSize = new System.Windows.Forms.ColumnHeader();
            this.m_columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.m_columnHeaderDateModified = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_listView
            // 
            resources.ApplyResources(this.m_listView, "m_listView");
            this.m_listView.HideSelection = false;
            this.m_listView.Name = "m_listView";
            this.m_helpProviderDialog.SetShowHelp(this.m_listView, ((bool)(resources.GetObject("m_listView.ShowHelp"))));
            this.m_listView.UseCompatibleStateImageBehavior = false;
            this.m_listView.View = System.Windows.Forms.View.List;
            this.m_listView.ItemActivate += new System.EventHandler(this.m_listView_ItemActivate);
            this.m_listView.Click += new System.EventHandler(this.m_listView_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // m_buttonBack
            // 
            resources.ApplyResources(this.m_buttonBack, "m_buttonBack");
            this.m_buttonBack.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.m_buttonBack.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonBack.Image")));
            this.m_buttonBack.Name = "m_buttonBack";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonBack, ((bool)(resources.GetObject("m_buttonBack.ShowHelp"))));
            this.m_buttonBack.Click += new System.EventHandler(this.m_buttonBack_Click);
            // 
            // m_buttonUp
            // 
            resources.ApplyResources(this.m_buttonUp, "m_buttonUp");
            this.m_buttonUp.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.m_buttonUp.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonUp.Image")));
            this.m_buttonUp.Name = "m_buttonUp";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonUp, ((bool)(resources.GetObject("m_buttonUp.ShowHelp"))));
            this.m_buttonUp.Click += new System.EventHandler(this.m_buttonUp_Click);
            // 
            // m_openButton
            // 
            resources.ApplyResources(this.m_openButton, "m_openButton");
            this.m_openButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_openButton.Name = "m_openButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_openButton, ((bool)(resources.GetObject("m_openButton.ShowHelp"))));
            this.m_openButton.Click += new System.EventHandler(this.m_openButton_Click);
            // 
            // m_buttonCancel
            // 
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonCancel, ((bool)(resources.GetObject("m_buttonCancel.ShowHelp"))));
            // 
            // m_comboFolders
            // 
            resources.ApplyResources(this.m_comboFolders, "m_comboFolders");
            this.m_comboFolders.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_comboFolders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboFolders.Name = "m_comboFolders";
            this.m_helpProviderDialog.SetShowHelp(this.m_comboFolders, ((bool)(resources.GetObject("m_comboFolders.ShowHelp"))));
            this.m_comboFolders.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.m_comboFolders_DrawItem);
            this.m_comboFolders.SelectedIndexChanged += new System.EventHandler(this.m_comboFolders_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.m_helpProviderDialog.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // m_comboFilters
            // 
            resources.ApplyResources(this.m_comboFilters, "m_comboFilters");
            this.m_comboFilters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboFilters.DropDownWidth = 270;
            this.m_comboFilters.Name = "m_comboFilters";
            this.m_helpProviderDialog.SetShowHelp(this.m_comboFilters, ((bool)(resources.GetObject("m_comboFilters.ShowHelp"))));
            this.m_comboFilters.SelectedIndexChanged += new System.EventHandler(this.m_comboFilters_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.m_helpProviderDialog.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
            // 
            // m_buttonSearch
            // 
            resources.ApplyResources(this.m_buttonSearch, "m_buttonSearch");
            this.m_buttonSearch.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.m_buttonSearch.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonSearch.Image")));
            this.m_buttonSearch.Name = "m_buttonSearch";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonSearch, ((bool)(resources.GetObject("m_buttonSearch.ShowHelp"))));
            this.m_buttonSearch.Click += new System.EventHandler(this.m_buttonSearch_Click);
            // 
            // m_textFileNames
            // 
            resources.ApplyResources(this.m_textFileNames, "m_textFileNames");
            this.m_textFileNames.Name = "m_textFileNames";
            this.m_helpProviderDialog.SetShowHelp(this.m_textFileNames, ((bool)(resources.GetObject("m_textFileNames.ShowHelp"))));
            this.m_textFileNames.SingleSelection = false;
            this.m_textFileNames.Text = global::Connectivity.Explorer.Document.Resource.sendToRestrictionWarning;
            // 
            // m_buttonDetails
            // 
            resources.ApplyResources(this.m_buttonDetails, "m_buttonDetails");
            this.m_buttonDetails.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.m_buttonDetails.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonDetails.Image")));
            this.m_buttonDetails.Name = "m_buttonDetails";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonDetails, ((bool)(resources.GetObject("m_buttonDetails.ShowHelp"))));
            this.m_buttonDetails.Click += new System.EventHandler(this.m_buttonDetails_Click);
            // 
            // m_listViewDetails
            // 
            this.m_listViewDetails.AllowColumnReorder = true;
            resources.ApplyResources(this.m_listViewDetails, "m_listViewDetails");
            this.m_listViewDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_columnHeaderName,
            this.m_columnHeaderSize,
            this.m_columnHeaderType,
            this.m_columnHeaderDateModified});
            this.m_listViewDetails.HideSelection = false;
            this.m_listViewDetails.Name = "m_listViewDetails";
            this.m_helpProviderDialog.SetShowHelp(this.m_listViewDetails, ((bool)(resources.GetObject("m_listViewDetails.ShowHelp"))));
            this.m_listViewDetails.UseCompatibleStateImageBehavior = false;
            this.m_listViewDetails.View = System.Windows.Forms.View.Details;
            this.m_listViewDetails.ItemActivate += new System.EventHandler(this.m_listView_ItemActivate);
            this.m_listViewDetails.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_listViewDetails_ColumnClick);
            this.m_listViewDetails.Click += new System.EventHandler(this.m_listView_Click);
            // 
            // m_columnHeaderName
            // 
            resources.ApplyResources(this.m_columnHeaderName, "m_columnHeaderName");
            // 
            // m_columnHeaderSize
            // 
            resources.ApplyResources(this.m_columnHeaderSize, "m_columnHeaderSize");
            // 
            // m_columnHeaderType
            // 
            resources.ApplyResources(this.m_columnHeaderType, "m_columnHeaderType");
            // 
            // m_columnHeaderDateModified
            // 
            resources.ApplyResources(this.m_columnHeaderDateModified, "m_columnHeaderDateModified");
            // 
            // SelectVaultFilesForm
            // 
            this.AcceptButton = this.m_openButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_buttonCancel;
            this.Controls.Add(this.m_listViewDetails);
            this.Controls.Add(this.m_buttonDetails);
            this.Controls.Add(this.m_textFileNames);
            this.Controls.Add(this.m_buttonSearch);
            this.Controls.Add(this.m_comboFolders);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_comboFilters);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_openButton);
            this.Controls.Add(this.m_buttonUp);
            this.Controls.Add(this.m_buttonBack);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_listView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpButton = true;
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "SelectVaultFilesForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ResumeLayout(false);

        }

        #region Event Handlers

        /// <summary>
        /// At the root GetParentFolder can return null, which NavigateTo ignores; OnFolderChange
        /// also disables this button when ParentId is -1.
        /// </summary>
        private void m_buttonUp_Click(object sender, System.EventArgs e)
        {
            NavigateTo(m_folder.GetParentFolder());
        }

        /// <summary>
        /// OnFolderChange disables the back button while the history is empty, so Pop is reached
        /// only with an entry to take.
        /// </summary>
        private void m_buttonBack_Click(object sender, System.EventArgs e)
        {
            NavigateBack();
        }

        /// <summary>
        /// The file name text is cleared on every selection change, including the one
        /// RebuildDropdown makes after each folder change.
        /// </summary>
        private void m_comboFolders_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!m_updatingDropdown)
                NavigateTo((Folder)m_comboFolders.SelectedItem);
            
            m_textFileNames.Text = String.Empty;
        }

        /// <summary>
        /// Shared by both list views. Activating exactly one folder opens it; any other activation
        /// behaves like pressing Open.
        /// </summary>
        private void m_listView_ItemActivate(object sender, System.EventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView.SelectedItems.Count == 1 && listView.SelectedItems[0].Tag is Folder)
                NavigateTo((Folder)listView.SelectedItems[0].Tag);
            else
                m_openButton_Click(null, null);
        }

        /// <summary>
        /// Draws each dropdown entry as a 16-pixel icon followed by text.
        /// </summary>
        private void m_comboFolders_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();

            int y = e.Bounds.Y;
            // The ComboBoxEdit flag is nonzero when drawing the closed box, so this sum is zero
            // only for list rows starting at X 0. Those rows are indented by depth, so index 2
            // starts at 2 * 10 + 3 = 23 pixels, while the closed box always starts at 5.
            int x = (e.Bounds.X + ((int)e.State & (int)DrawItemState.ComboBoxEdit)) == 0
                ? e.Index * 10 + 3 : 5;
            int imageIndex;
            String displayName;

            if (e.Index == 0)
            {
                // First item is really the vault
                VaultConnection connection = VaultExplorerAppBase.Instance.VaultManager.Connection;
                imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Vault);
                displayName = string.Format(
                    Utilities.ResourceUtil.GetString("attachVaultDesignation"),
                    connection.SecurityContext.RemoteHost,
                    connection.VaultName);
            }
            else
            {
                // RebuildDropdown puts the root first and the current folder last, which is why
                // index 0 shows the vault and the last index gets the open-folder icon.
                if (e.Index == m_comboFolders.Items.Count - 1) // Last item (folder the file is in)
                {
                    imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.FolderOpen);
                }
                else // Not last folder
                {
                    imageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.FolderClosed);
                }
                displayName = m_comboFolders.Items[e.Index].ToString();
            }

            // Draw the image
            if (imageIndex >= 0)
                e.Graphics.DrawImage(ExplorerApp.ImageManager.GetImageList("stock16x16").Images[imageIndex], x, y);
            // The icon's width is reserved even when no image index is found, so the text stays
            // aligned.
            x += 16;

            // Draw the text
            e.Graphics.DrawString(displayName, e.Font, new SolidBrush(e.ForeColor), x, y);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Re-lists the current folder under the new filter; the null check covers the constructor,
        /// where the filter is set before m_folder.
        /// </summary>
        private void m_comboFilters_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_folder != null)
            {
                OnFolderChange();
            }
        }

        /// <summary>
        /// Validates and applies the list selection when Open is pressed or an item that is not a
        /// lone folder is activated.
        /// </summary>
        private void m_openButton_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult is OK, so it is reset here to keep the form open unless
            // the end of this method is reached.
            DialogResult = DialogResult.None;

            // Must have single folder or one or more page     
            // Check for selection of folder
            ListView listView = m_showingDetailsView ? m_listViewDetails : m_listView;
            // Counts files and folders in the visible view's selection to decide between
            // navigating and accepting.
            int folders = 0, pages = 0;
            Folder selectedFolder = null;
            foreach (ListViewItem item in listView.SelectedItems)
            {
                if (item.Tag is File)
                    pages++;
                if (item.Tag is Folder)
                {
                    selectedFolder = (Folder)item.Tag;
                    folders++;
                }
            }

            // If folder selected, navigate to that folder
            if (folders == 1 && pages == 0)
            {
                NavigateTo(selectedFolder);
                return;
            }

            // With mixed selections the folders are ignored. Files are added as their latest
            // unchecked-out version, not as the FileVersion that AddSelection uses.
            foreach (ListViewItem item in listView.SelectedItems)
            {
                File file = item.Tag as File;
                if (file != null)
                    m_textFileNames.AddSelection(file.GetLatestUncheckedoutVersion());
            }

            // With nothing collected, from this click or from earlier search additions, a message
            // is shown and the dialog stays open.
            if (m_textFileNames.GetSelections().Length == 0)
            {
                string message = Utilities.ResourceUtil.GetString("noFileSelectedError");
                string title = Utilities.ResourceUtil.GetString("noFileSelectedTitle");
                CommonMessageBox.Show(message, title);
                return;
            }
                        
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Results double-clicked in the search dialog are added at once through
        /// SearchResultsDoubleClicked, and on OK its whole selection set is added as well. The
        /// dialog is disposed explicitly because ShowDialog does not dispose it.
        /// </summary>
        private void m_buttonSearch_Click(object sender, System.EventArgs e)
        {
            AdvancedSearchForm searchDialog = new AdvancedSearchForm(true, false);
            searchDialog.SetInitialSearchProvider(ExplorerApp.PropertyManager.GetProviderCache(typeof(DocFile)));
            searchDialog.SearchResultDblClicked += new AdvancedSearchForm.SearchResultDblClickHandler(SearchResultsDoubleClicked);
            searchDialog.MultiSelect = MultiSelect;
            if (searchDialog.ShowDialog() == DialogResult.OK)
            {
                foreach (IExplorerObject explorerObject in searchDialog.SelectionSet.Objects)
                {
                    AddSelection(explorerObject);
                }
            }
            searchDialog.Dispose();
        }

        private void SearchResultsDoubleClicked(object sender, IExplorerObject explorerObject)
        {
            AddSelection(explorerObject);
        }

        /// <summary>
        /// Enter list of names for all selected file(s).
        /// </summary>
        private void m_listView_Click(object sender, EventArgs e)
        {
            // Shared by both list views. The text box's collected selections are cleared here, so
            // the Open button rebuilds them from the list selection.
            ListView listView = sender as ListView;
            String listViewItems = String.Empty;
            int numItems = listView.SelectedItems.Count;            
            m_textFileNames.Text = String.Empty;
            m_textFileNames.ClearSelection();
            // Items whose text equals the name of a subfolder of the current folder count as
            // folders and are left out of the name text.
            ArrayList folderlist = m_folder.GetFolders();
            bool isFolder = false;
            
            foreach (ListViewItem item in listView.SelectedItems)
            {
                isFolder = false;
                foreach (Folder folder in folderlist)
                {
                    if (item.Text == folder.Name)
                    {
                        isFolder = true;
                        break;
                    }
                }
                if(isFolder == false)
                { 
                    // numItems counts folders too. With two files a.dwg and b.ipt the text becomes
                    // "a.dwg" "b.ipt" in quotes with a trailing space, while a single selection
                    // gives the bare name.
                    if (numItems > 1)
                    {
                        listViewItems = listViewItems + "\"" + item.Text + "\" ";
                    }
                    else
                    {
                        listViewItems = item.Text;
                    }
                }
            }
            m_textFileNames.Text = listViewItems;
        }

        #endregion

        /// <summary>
        /// Toggles which list view is visible and copies the selection across through the item
        /// maps, which hold an entry for every item in the current folder.
        /// </summary>
        private void m_buttonDetails_Click(object sender, System.EventArgs e)
        {
            m_showingDetailsView = !m_showingDetailsView;
            if (m_showingDetailsView)
            {
                // Changing to details view, copy the selection
                m_listViewDetails.SelectedItems.Clear();
                foreach (ListViewItem item in m_listView.SelectedItems)
                {
                    ListViewItem detailsViewItem = m_listViewToDetailsView[item] as ListViewItem;
                    detailsViewItem.Selected = true;
                }
            }
            else
            {
                // Changing to simple view, copy the selection
                m_listView.SelectedItems.Clear();
                foreach (ListViewItem item in m_listViewDetails.SelectedItems)
                {
                    ListViewItem listViewItem = m_detailsViewToListView[item] as ListViewItem;
                    listViewItem.Selected = true;
                }
            }
            m_listView.Visible = !m_showingDetailsView;
            m_listViewDetails.Visible = m_showingDetailsView;
        }

        /// <summary>
        /// Starts with column -1, so the first header click is always treated as a new column and
        /// sorts ascending.
        /// </summary>
        private ListViewSorter m_listViewSorter = new ListViewSorter();
        private void m_listViewDetails_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            // The new sorter starts from the previous column and order, then its ColumnToSort
            // setter flips the order if the same column was clicked. Clicking column 1 twice gives
            // ascending, then descending. Assigning the sorter makes the list view sort again.
            m_listViewDetails.ListViewItemSorter = new ListViewSorter(e.Column, m_listViewSorter.ColumnToSort, m_listViewSorter.ReverseOrder);
            m_listViewSorter = m_listViewDetails.ListViewItemSorter as ListViewSorter;
        }

        #region Navigation
        /// <summary>
        /// A null target is ignored; otherwise the current folder goes onto the history before
        /// switching.
        /// </summary>
        private void NavigateTo(Folder newfolder)
        {
            if (newfolder == null)
                return;
            m_navFolders.Push(m_folder);
            m_folder = newfolder;
            OnFolderChange();
        }

        private void NavigateBack()
        {
            // Restores the previous folder without pushing, so repeated back presses walk down the
            // history.
            m_folder = ((Folder)m_navFolders.Pop());
            OnFolderChange();
        }

        public Folder CurrentFolder
        {
            get { return m_folder; }
        }

        #endregion

        /// <summary>
        /// Walking up to the root and pushing each folder means popping yields the root first, so
        /// index 0 is the root and the last index is the current folder.
        /// </summary>
        private void RebuildDropdown()
        {
            Stack folders = new Stack();
            for (Folder temp = m_folder;
                temp != null;
                temp = temp.GetParentFolder())
            {
                folders.Push(temp);
            }
            m_updatingDropdown = true;
            m_comboFolders.BeginUpdate();
            m_comboFolders.Items.Clear();
            while (folders.Count > 0)
            {
                m_comboFolders.Items.Add(folders.Pop());
            }
            // Selects the current folder. m_updatingDropdown stops this from navigating, but the
            // selection change handler still clears the file name text.
            m_comboFolders.SelectedIndex = m_comboFolders.Items.Count - 1;
            m_comboFolders.EndUpdate();
            m_updatingDropdown = false;
        }

        /// <summary>
        /// Sizes up to and including 1024 bytes, even 0, show as 1 KB; larger ones are
        /// integer-divided, so 5000 bytes shows as 4 KB.
        /// </summary>
        private string ConvertFileSizeToKbDisplay(long fileSize)
        {
            if (fileSize > 1024)
                return Utilities.ResourceUtil.Format("kilobyteAbbrAndValue", fileSize / 1024);
            return Utilities.ResourceUtil.Format("kilobyteAbbrAndValue", 1);
        }

        /// <summary>
        /// Builds a matching pair of items for each object: one for the simple view and one for the
        /// details view.
        /// </summary>
        private void AddToView(ArrayList list)
        {
            List<ListViewItem> lvItemList = new List<ListViewItem>();
            List<ListViewItem> lvItemListDetails = new List<ListViewItem>();

            foreach (IExplorerObject temp in list)
            {
                // Only files are checked against the excluded file and the current filter; folders
                // are always listed.
                File file = temp as File;
                if (file != null)
                {
                    if (file.Equals(m_file))
                        continue;

                    Filter filter = (Filter)m_comboFilters.SelectedItem;
                    if (!filter.Matches(file.Name))
                        continue;
                }

                ListViewItem item1 = new ListViewItem(temp.Name, temp.GetImageIndex(ImageType.Small));
                ListViewItem item2 = new ListViewItem(temp.Name, temp.GetImageIndex(ImageType.Small));

                // Details subitems for a file are size, type and date, so the type lands at
                // subitem index 2, which ListViewSorter reads. Folders get an empty size and a
                // folder or library type text at the same index.
                if (file != null)
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(temp.Name);
                    item2.SubItems.Add(ConvertFileSizeToKbDisplay(file.FileVersion.FileSize));
                    item2.SubItems.Add(ExplorerApp.ImageManager.FindExtensionType("stock16x16", temp.Name));
                    item2.SubItems.Add(file.FileVersion.CreateDate.ToString());
                }
                else
                {
                    Folder subfolder = temp as Folder;
                    if (subfolder != null)
                    {
                        item2.SubItems.Add(string.Empty);
                        if (subfolder.IsLibrary)
                            item2.SubItems.Add(Utilities.ResourceUtil.GetString("LibraryFolderText"));
                        else
                            item2.SubItems.Add(Utilities.ResourceUtil.GetString("FolderText"));
                    }
                }

                // These maps will be used so that when the folder is changed, the selection can still
                // be synchronized for when the folder view is switched
                m_listViewToDetailsView.Add(item1, item2);
                // Hashtable.Add throws on a duplicate key, but each pair is new and OnFolderChange
                // clears both maps first.
                m_detailsViewToListView.Add(item2, item1);

                item1.Tag = temp;
                item2.Tag = temp;
                lvItemList.Add(item1);
                lvItemListDetails.Add(item2);
            }

            // Adding in one range call per view avoids refreshing the view for each item.
            m_listView.Items.AddRange(lvItemList.ToArray());
            m_listViewDetails.Items.AddRange(lvItemListDetails.ToArray());
        }

        /// <summary>
        /// Refills both views for m_folder, then updates the buttons and the dropdown. Folders are
        /// added before files, so the unsorted order lists folders first.
        /// </summary>
        private void OnFolderChange()
        {
            m_listView.Clear();
            m_listViewDetails.Items.Clear();
            m_listViewToDetailsView.Clear();
            m_detailsViewToListView.Clear();

            // Only the visible view is held in BeginUpdate during the refill.
            if (m_showingDetailsView)
                m_listViewDetails.BeginUpdate();
            else
                m_listView.BeginUpdate();

            // Add folders
            AddToView(m_folder.GetFolders());

            // Add the files
            AddToView(m_folder.GetFiles(HiddenFilesVisibility.Setting));

            if (m_showingDetailsView)
                m_listViewDetails.EndUpdate();
            else
                m_listView.EndUpdate();

            //Set up the Up button
            if (m_folder.ParentId == -1)
            {
                m_buttonUp.Enabled = false;
            }
            else
            {
                m_buttonUp.Enabled = true;
            }

            // Set up the Back button
            if (m_navFolders.Count == 0)
            {
                m_buttonBack.Enabled = false;
            }
            else
            {
                m_buttonBack.Enabled = true;
            }
            RebuildDropdown();
        }

        /// <summary>
        /// Compares details-view items for sorting. Folders and libraries are recognised by their
        /// image index, not by their Tag. The two icon indexes are looked up once for the class.
        /// </summary>
        internal class ListViewSorter : IComparer
        {
            private static int FOLDER_CLOSED_INDEX = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.FolderClosed);
            private static int LIBRARY_INDEX = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Library);

            #region Public Data
            /// <remarks>Folders will always be listed before files. If sorting on "Type", then sorting will occur within the folders and the files
            ///          since folders always have type "File Folder". If sorting by size, then it will be ignored for folders (for now, could
            ///          be changed in the future)
            ///          Also deals with cases where *only* one of the objects in the comparison are folders, returning a correct result in such
            ///          a case
            /// </remarks>
            /// <returns>result of comparing two list view items</returns>
            public int Compare(object x, object y)
            {
                ListViewItem lvix = x as ListViewItem;
                ListViewItem lviy = y as ListViewItem;
                // Swapping the operands reverses every result below, including which side of the
                // folder-and-file split comes first.
                if (m_reverseOrder)
                {
                    lvix = y as ListViewItem;
                    lviy = x as ListViewItem;
                }
                else
                {
                    lvix = x as ListViewItem;
                    lviy = y as ListViewItem;
                }
                bool libraryX = lvix.ImageIndex == ListViewSorter.FOLDER_CLOSED_INDEX ||
                        lvix.ImageIndex == ListViewSorter.LIBRARY_INDEX;
                bool libraryY = lviy.ImageIndex == ListViewSorter.FOLDER_CLOSED_INDEX ||
                        lviy.ImageIndex == ListViewSorter.LIBRARY_INDEX;
                // When exactly one side is a folder, that side sorts first without looking at the
                // column.
                if (libraryX != libraryY)
                {
                    if (lvix.ImageIndex == ListViewSorter.FOLDER_CLOSED_INDEX ||
                        lvix.ImageIndex == ListViewSorter.LIBRARY_INDEX)
                        return -1;
                    if (lviy.ImageIndex == ListViewSorter.FOLDER_CLOSED_INDEX ||
                        lviy.ImageIndex == ListViewSorter.LIBRARY_INDEX)
                        return 1;
                }

                // Two folders compare by type text when sorting on column 2 and by name for every
                // other column, including size and date.
                if (libraryX && libraryY)
                {
                    if (m_columnToSortOn == 2)
                        return String.Compare(lvix.SubItems[2].Text, lviy.SubItems[2].Text);
                    else
                        return String.Compare(lvix.Text, lviy.Text);
                }
                // With no column chosen yet, two files compare equal.
                if (m_columnToSortOn < 0)
                    return 0;

                File x_File = lvix.Tag as File;
                File y_File = lviy.Tag as File;

                switch (m_columnToSortOn)
                {
                    // Name
                    case 0:
                        return String.Compare(x_File.Name, y_File.Name);
                    // Size
                    case 1:
                        // The size difference is turned into a sign here rather than cast to int,
                        // which could overflow for large files.
                        long nSizeCompare = x_File.FileVersion.FileSize - y_File.FileVersion.FileSize;
                        if (nSizeCompare < 0)
                            return -1;
                        if (nSizeCompare > 0)
                            return 1;
                        return 0;
                    // Type
                    case 2:
                        return String.Compare(lvix.SubItems[2].Text, lviy.SubItems[2].Text);
                    // Date Modified
                    case 3:
                        return x_File.FileVersion.CreateDate.CompareTo(y_File.FileVersion.CreateDate);
                    default:
                        return 0;
                }
            }

            public ListViewSorter()
            {

            }

            /// <summary>
            /// m_columnToSortOn is set to the previous column first, so the ColumnToSort setter can
            /// tell whether the same header was clicked again.
            /// </summary>
            public ListViewSorter(int columnToSort, int prevCol, bool reverseOrder)
            {
                m_columnToSortOn = prevCol;
                m_reverseOrder = reverseOrder;
                ColumnToSort = columnToSort;
            }

            public int ColumnToSort
            {
                get { return m_columnToSortOn; }
                set
                {
                    // Clicking the same column again flips the order, while a new column always
                    // starts ascending.
                    if (m_columnToSortOn == value)
                        m_reverseOrder = !m_reverseOrder;
                    else
                        m_reverseOrder = false;
                    m_columnToSortOn = value;
                }
            }

            public bool ReverseOrder
            {
                get { return m_reverseOrder; }
                set { m_reverseOrder = value; }
            }
            #endregion

            #region Private Data
            private bool m_reverseOrder = false;
            /// <summary>
            /// -1 means no column chosen; Compare then still orders folders before files but leaves
            /// files unordered.
            /// </summary>
            private int m_columnToSortOn = -1;
            #endregion
        }
    }
}
