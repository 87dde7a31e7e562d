/*
 * A modal dialog for browsing folders and picking one file, with the same extension as a given
 * file, to replace that file with. The constructor stores the starting folder, the top folder and
 * the file being replaced. OnFolderChange then fills two paired list views (a plain list and a
 * details view), sets the Up and Back buttons and rebuilds the breadcrumb dropdown. Navigation
 * pushes the folder being left onto a stack so Back can return to it. Choosing a file in a view or
 * through search puts its version into the single-selection text box, and Replace validates that
 * version before closing with OK. In project mode only the subfolders on the chain from the root
 * down to rootOpNodeFolder are offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.User;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	public class ReplaceFileForm : ExplorerDialog 
    {
        /// <summary>
        /// Returns an error message for a candidate replacement in one of its parent folders; an
        /// empty string means the candidate is accepted there.
        /// </summary>
        public delegate String OnValidateReplaceFile(File origFile, File replaceFile, Folder replaceFolder);
        /// <summary>
        /// Optional; when null, ValidateSelectedFile only checks for the same file and for a
        /// matching extension.
        /// </summary>
        public OnValidateReplaceFile ValidateReplaceFile;

		/// <summary>
		/// Gets the selected file versions
		/// </summary>
		public FileVersion[] GetSelections()
		{
            // Reads straight from the text box, which the constructor switches to single
            // selection, so callers receive the version chosen there.
            return m_textFileNames.GetSelections();
		}

        #region Private Members

        /// <summary>
        /// Set only in project mode, where it is the top of navigation instead of m_coneFolder.
        /// </summary>
        private Folder m_rootFolder;
        private Folder m_folder;
        /// <summary>
        /// Top folder outside project mode: Up is disabled here and the dropdown starts here.
        /// </summary>
        private Folder m_coneFolder;
        private File m_file;

        private Folder m_rootOpNodeFolder;
        /// <summary>
        /// Folders left by NavigateTo, popped by Back; Back is enabled only while this is
        /// non-empty.
        /// </summary>
        private Stack m_navFolders = new Stack();
        /// <summary>
        /// rootOpNodeFolder and its ancestors, excluding the root; in project mode it filters which
        /// subfolders are listed.
        /// </summary>
        private ArrayList m_foldersToNavigate = new ArrayList();
        /// <summary>
        /// Pair each list item with its details item and back, so toggling views can carry the
        /// selection; cleared on every folder change.
        /// </summary>
        private Hashtable m_listViewToDetailsView = new Hashtable();
        private Hashtable m_detailsViewToListView = new Hashtable();
        /// <summary>
        /// Raised while RebuildDropdown refills the combo, so its SelectedIndexChanged handler does
        /// not treat that as a user navigation.
        /// </summary>
        private bool m_updatingDropdown;
        private bool m_projectReplaceDialog;
        /// <summary>
        /// Which of the two list views is visible; handlers read selection only from the visible
        /// one.
        /// </summary>
        private bool m_showingDetailsView = false;
        private ThumbnailManager m_thumbnailManager;

        #endregion

        #region ConstructorAndInitialization

        public ReplaceFileForm(Folder coneFolder, Folder currentfolder,
                               File currentfile, Folder rootOpNodeFolder,
                               bool projectReplaceDialog,
                               ThumbnailManager thumbnailManager)
        {
            // The designer sets SingleSelection to false; the assignment below overrides it and
            // must stay after this call.
            InitializeComponent();
            m_thumbnailManager = thumbnailManager;
            m_listView.SmallImageList = ExplorerApp.ImageManager.GetImageList("stock16x16");
            m_listView.ListViewItemSorter = new Utilities.ListviewComparer();
            m_listViewDetails.SmallImageList = ExplorerApp.ImageManager.GetImageList("stock16x16");
            m_listViewDetails.ListViewItemSorter = new Utilities.ListviewComparer();

            m_folder = currentfolder;
            m_coneFolder = coneFolder;
            m_file = currentfile;
            m_rootOpNodeFolder = rootOpNodeFolder;
            m_projectReplaceDialog = projectReplaceDialog;
            
            m_textFileNames.SingleSelection = true;

            // The folder chain must exist before the first OnFolderChange, because that call
            // filters subfolders against it.
            if (m_projectReplaceDialog)
            {
                m_rootFolder = Folders.GetRootFolder();
                ConstructFoldersToNavigate();
            }

            // Fills the views for the starting folder; the navigation stack is still empty, so
            // Back starts disabled.
            OnFolderChange();
        }

        /// <summary>
        /// Walks up from rootOpNodeFolder until the root, e.g. Root/A/B with B as start gives [B,
        /// A]; the root itself is never added.
        /// </summary>
        private void ConstructFoldersToNavigate()
        {
            Folder fld = m_rootOpNodeFolder;
            while (fld.Id != m_rootFolder.Id)
            {
                m_foldersToNavigate.Add(fld);
                fld = fld.GetParentFolder();
            }
        }

        /// <summary>
        /// Returns the new current folder
        /// </summary>
        public Folder NewFolder
        {
            // After navigation this is whichever folder the dialog showed last, not the folder
            // passed in.
            get { return m_folder; }
        }

        /// <summary>
        /// A null target, such as the parent at the top of the tree, is ignored and the stack is
        /// left unchanged.
        /// </summary>
        private void NavigateTo(Folder newfolder)
        {
            if (newfolder == null)
            {
                return;
            }

            m_navFolders.Push(m_folder);
            m_folder = (Folder)newfolder;
            OnFolderChange();
        }

        private void NavigateBack()
        {
            // Safe to pop only because OnFolderChange disables Back when the stack is empty.
            m_folder = (Folder)m_navFolders.Pop();
            OnFolderChange();
        }

        /// <summary>
        /// Builds the breadcrumb from the top folder down to the current one. Walking up pushes
        /// each folder onto a stack and then pushes the top, so popping yields top first. E.g. cone
        /// C and current C/X/Y give items C, X, Y with Y selected.
        /// </summary>
        private void RebuildDropdown()
        {
            Stack stack = new Stack();
            Folder tmp = m_folder;
            //If this is not the project Replace dialog then the cone Folder is the top folder otherwise its the root folder
            if (!m_projectReplaceDialog)
            {
                // Stops at the cone, or at a folder that has no parent.
                while ((tmp != null) && (tmp.Id != m_coneFolder.Id))
                {
                    stack.Push(tmp);
                    tmp = tmp.GetParentFolder();
                }
                stack.Push(m_coneFolder);
            }
            else
            {
                while (tmp.Id != m_rootFolder.Id)
                {
                    stack.Push(tmp);
                    tmp = tmp.GetParentFolder();
                }
                stack.Push(m_rootFolder);
            }

            m_updatingDropdown = true;
            m_comboFolders.BeginUpdate();
            m_comboFolders.Items.Clear();
            while (stack.Count > 0)
            {
                m_comboFolders.Items.Add(stack.Pop());
            }
            // Selects the last item, which is always the current folder.
            m_comboFolders.SelectedIndex = m_comboFolders.Items.Count - 1;
            m_comboFolders.EndUpdate();
            m_updatingDropdown = false;
        }

        /// <summary>
        /// Builds matching items for both views from a mixed list of folders and files. Folders are
        /// always added. Files are skipped when they are the file being replaced or lack its
        /// extension. Details items get size, type and date columns for files, and a blank size
        /// with a folder or library label for folders.
        /// </summary>
        private void AddToView(ArrayList list)
        {
            List<ListViewItem> items = new List<ListViewItem>();
            List<ListViewItem> itemsDetails = new List<ListViewItem>();

            //Only want to save file extension for comparison
            string currentFileExtension = System.IO.Path.GetExtension(m_file.Name);
            foreach (IExplorerObject obj in list)
            {
                //If its a file and the extension is the same then display in view
                if (obj is File && (obj.Equals(m_file) || !(Path.HasExtension(obj.Name,currentFileExtension))))
                {
                    continue;
                }
                
                ListViewItem item = new ListViewItem(
                   obj.Name, obj.GetImageIndex(ImageType.EXPLODER));
                
                ListViewItem itemDetails = new ListViewItem(
                    obj.Name, obj.GetImageIndex(ImageType.EXPLODER));
                
                if (obj is Connectivity.Services.Document.File)
                {
                    File fileObj = obj as File;

                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(obj.Name);
                    // Size column, formatted in whole kilobytes by ConvertFileSizeToKbDisplay.
                    itemDetails.SubItems.Add(ConvertFileSizeToKbDisplay(fileObj.FileVersion.FileSize));
                    itemDetails.SubItems.Add(
                        ExplorerApp.ImageManager.FindExtensionType(
                        "stock16x16", obj.Name));
                    itemDetails.SubItems.Add(fileObj.FileVersion.CreateDate.ToString());
                }
                else if (obj is Connectivity.Services.Document.Folder)
                {
                    Folder folderObj = obj as Connectivity.Services.Document.Folder;
                    itemDetails.SubItems.Add(String.Empty);
                    if (folderObj.IsLibrary)
                    {
                        itemDetails.SubItems.Add(Utilities.ResourceUtil.GetString("LibraryFolderText"));
                    }
                    else
                    {
                        itemDetails.SubItems.Add(Utilities.ResourceUtil.GetString("FolderText"));
                    }
                }                

                // Both maps are filled together so either view's item can find its twin when the
                // view is toggled.
                m_listViewToDetailsView.Add(item, itemDetails);
                m_detailsViewToListView.Add(itemDetails, item);

                // Event handlers read the Tag to tell folders from files and to reach the file
                // version.
                item.Tag = obj;
                itemDetails.Tag = obj;

                items.Add(item);
                itemsDetails.Add(itemDetails);
            }

            m_listView.Items.AddRange(items.ToArray());
            m_listViewDetails.Items.AddRange(itemsDetails.ToArray());
        }

        /// <summary>
        /// Clears both views and the pairing maps, then refills folders before files. It then
        /// updates Up and Back for the top folder of the current mode and rebuilds the dropdown.
        /// Every navigation path ends here.
        /// </summary>
        private void OnFolderChange()
        {
            m_listView.Clear();
            m_listViewDetails.Items.Clear();
            m_listViewToDetailsView.Clear();
            m_detailsViewToListView.Clear();

            // Only the visible view is wrapped in BeginUpdate/EndUpdate.
            if (m_showingDetailsView)
            {
                m_listViewDetails.BeginUpdate();
            }
            else
            {
                m_listView.BeginUpdate();
            }

            // Outside project mode every subfolder is shown; in project mode only subfolders on
            // the stored chain are, so the user can only descend toward rootOpNodeFolder.
            if (!m_projectReplaceDialog)
            {
                AddToView(m_folder.GetFolders());
            }
            else
            {
                ArrayList folderList = m_folder.GetFolders();
                ArrayList displayFolderList = new ArrayList();
                foreach (Folder folder in folderList)
                {
                    if (m_foldersToNavigate.Contains(folder))
                    {
                        displayFolderList.Add(folder);
                    }
                }
                AddToView(displayFolderList);
            }
            AddToView(m_folder.GetFiles(HiddenFilesVisibility.Setting));

            if (m_showingDetailsView)
            {
                m_listViewDetails.EndUpdate();
            }
            else
            {
                m_listView.EndUpdate();
            }

            // Up is disabled at the top folder, the cone or the root depending on mode; Back
            // follows the stack.
            if (!m_projectReplaceDialog)
            {
                if (m_folder.Id == m_coneFolder.Id)
                {
                    m_buttonUp.Enabled = false;
                }
                else
                {
                    m_buttonUp.Enabled = true;
                }
                if (m_navFolders.Count == 0)
                {
                    m_buttonBack.Enabled = false;
                }
                else
                {
                    m_buttonBack.Enabled = true;
                }
            }
            else
            {
                if (m_folder.Id == Folders.GetRootFolder().Id)
                {
                    m_buttonUp.Enabled = false;
                }
                else
                {
                    m_buttonUp.Enabled = true;
                }
                if (m_navFolders.Count == 0)
                {
                    m_buttonBack.Enabled = false;
                }
                else
                {
                    m_buttonBack.Enabled = true;
                }
            }
            // Runs last; its selection change also empties the file name text box through the
            // combo handler.
            RebuildDropdown();
        }

        /// <summary>
        /// Create the control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceFileForm));
            this.m_listView = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.m_buttonBack = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonUp = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonReplace = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_comboFolders = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_textFileNames = new FileVersionTextbox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_thumbnailBox = new System.Windows.Forms.PictureBox();
            this.m_buttonDetails = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonSearch = new DevExpress.XtraEditors.SimpleButton();
            this.m_listViewDetails = new System.Windows.Forms.ListView();
            this.m_columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.m_columnHeaderSize = new System.Windows.Forms.ColumnHeader();
            this.m_columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.m_columnHeaderDateModified = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_thumbnailBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_listView
            // 
            resources.ApplyResources(this.m_listView, "m_listView");
            this.m_listView.HideSelection = false;
            this.m_listView.MultiSelect = false;
            this.m_listView.Name = "m_listView";
            this.m_helpProviderDialog.SetShowHelp(this.m_listView, ((bool)(resources.GetObject("m_listView.ShowHelp"))));
            this.m_listView.UseCompatibleStateImageBehavior = false;
            this.m_listView.View = System.Windows.Forms.View.List;
            this.m_listView.ItemActivate += new System.EventHandler(this.m_listView_ItemActivate);
            this.m_listView.SelectedIndexChanged += new System.EventHandler(this.m_listView_SelectedIndexChanged);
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
            // m_buttonReplace
            // 
            resources.ApplyResources(this.m_buttonReplace, "m_buttonReplace");
            this.m_buttonReplace.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_buttonReplace.Name = "m_buttonReplace";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonReplace, ((bool)(resources.GetObject("m_buttonReplace.ShowHelp"))));
            this.m_buttonReplace.Click += new System.EventHandler(this.m_buttonReplace_Click);
            // 
            // m_buttonCancel
            // 
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonCancel, ((bool)(resources.GetObject("m_buttonCancel.ShowHelp"))));
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.m_helpProviderDialog.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
            // 
            // m_textFileNames
            // 
            resources.ApplyResources(this.m_textFileNames, "m_textFileNames");
            this.m_textFileNames.Name = "m_textFileNames";
            this.m_helpProviderDialog.SetShowHelp(this.m_textFileNames, ((bool)(resources.GetObject("m_textFileNames.ShowHelp"))));
            this.m_textFileNames.SingleSelection = false;
            this.m_textFileNames.Text = Resource.editPropertyFileRestrictionWarning;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.m_thumbnailBox);
            this.groupBox1.Name = "groupBox1";
            this.m_helpProviderDialog.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.TabStop = false;
            // 
            // m_thumbnailBox
            // 
            resources.ApplyResources(this.m_thumbnailBox, "m_thumbnailBox");
            this.m_thumbnailBox.Name = "m_thumbnailBox";
            this.m_helpProviderDialog.SetShowHelp(this.m_thumbnailBox, ((bool)(resources.GetObject("m_thumbnailBox.ShowHelp"))));
            this.m_thumbnailBox.TabStop = false;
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
            // m_buttonSearch
            // 
            resources.ApplyResources(this.m_buttonSearch, "m_buttonSearch");
            this.m_buttonSearch.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.m_buttonSearch.Image = ((System.Drawing.Image)(resources.GetObject("m_buttonSearch.Image")));
            this.m_buttonSearch.Name = "m_buttonSearch";
            this.m_helpProviderDialog.SetShowHelp(this.m_buttonSearch, ((bool)(resources.GetObject("m_buttonSearch.ShowHelp"))));
            this.m_buttonSearch.Click += new System.EventHandler(this.m_buttonSearch_Click);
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
            this.m_listViewDetails.SelectedIndexChanged += new System.EventHandler(this.m_listView_SelectedIndexChanged);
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
            // ReplaceFileForm
            // 
            this.AcceptButton = this.m_buttonReplace;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_buttonCancel;
            this.Controls.Add(this.m_listViewDetails);
            this.Controls.Add(this.m_buttonDetails);
            this.Controls.Add(this.m_buttonSearch);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_textFileNames);
            this.Controls.Add(this.m_comboFolders);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonReplace);
            this.Controls.Add(this.m_buttonUp);
            this.Controls.Add(this.m_buttonBack);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_listView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpButton = true;
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "ReplaceFileForm";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ReplaceFileForm_FormClosed);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_thumbnailBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Events
        
        /// <summary>
        /// Redraws the thumbnail on every paint from the visible view's selection: a single
        /// selected file shows its version, anything else clears the box.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ListView listView = m_showingDetailsView ? m_listViewDetails : m_listView;
            base.OnPaint(e);
            if (listView.SelectedItems.Count == 1 &&
                listView.SelectedItems[0].Tag is File)
            {
                File fileObj = listView.SelectedItems[0].Tag as File;
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, fileObj.FileVersion);
            }
            else
            {
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, null);
            }            
        }
        /// <summary>
        /// At the top, the parent is null and NavigateTo does nothing, though Up is normally
        /// disabled there.
        /// </summary>
        private void m_buttonUp_Click(object sender, System.EventArgs e)
        {
            NavigateTo(m_folder.GetParentFolder());
        }

        private void m_buttonBack_Click(object sender, System.EventArgs e)
        {
            NavigateBack();
        }

        /// <summary>
        /// A user pick navigates to that ancestor and pushes the current folder, so Back returns to
        /// it. The text box is emptied on every index change, including those fired during a
        /// rebuild.
        /// </summary>
        private void m_comboFolders_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!m_updatingDropdown)
            {
                NavigateTo((Folder)m_comboFolders.SelectedItem);
            }
            m_textFileNames.Text = String.Empty;
        }

        /// <summary>
        /// Activating a folder opens it. Activating a file runs the Replace handler directly, which
        /// closes the dialog when validation sets DialogResult to OK.
        /// </summary>
        private void m_listView_ItemActivate(object sender, System.EventArgs e)
        {
            ListView listView = m_showingDetailsView ? m_listViewDetails : m_listView;
            if (listView.SelectedItems.Count == 1 &&
                listView.SelectedItems[0].Tag is Folder)
            {
                NavigateTo((Folder)listView.SelectedItems[0].Tag);
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, null);
            }
            else if (listView.SelectedItems.Count == 1 &&
                     listView.SelectedItems[0].Tag is File)
            {
                File fileObj = listView.SelectedItems[0].Tag as File;
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, fileObj.FileVersion);
                m_buttonReplace_Click(null, null);
            }
        }

        /// <summary>
        /// Owner-draws the breadcrumb. Dropdown entries are indented 10 pixels per index to show
        /// depth, while the edit portion is not indented. The last item, the current folder, gets
        /// an open-folder icon. E.g. index 2 draws its icon at x+20 and its text at x+36.
        /// </summary>
        private void m_comboFolders_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();

            Rectangle bounds = e.Bounds;
            int y = bounds.Y;

            int x = e.Bounds.X +
                (((e.State & DrawItemState.ComboBoxEdit) == 0)
                ? (e.Index * 10)
                : 0);

            Image img = null;
            if (e.Index == (m_comboFolders.Items.Count - 1))
            {
                img = FrameworkImages.GetImage(FrameworkImages.ImageIds16.FOLDEROPENED);
            }
            else
            {
                img = FrameworkImages.GetImage(FrameworkImages.ImageIds16.FOLDERCLOSED);
            }

            string s = m_comboFolders.Items[e.Index].ToString();

            if (img != null)
            {
                e.Graphics.DrawImage(img, x, y);
            }
            x += 16;

            e.Graphics.DrawString(
                s,
                e.Font,
                new SolidBrush(e.ForeColor),
                x,
                y);
        }


        /// <summary>
        /// Returns false silently for null. Otherwise it rejects the same file, then an extension
        /// differing case-insensitively, then asks the callback for each parent folder until one
        /// returns an empty message. Any remaining message is shown and false returned. A file with
        /// no parent folders never reaches the callback and passes.
        /// </summary>
        private bool ValidateSelectedFile(FileVersion fv)
        {
            String errorMsg = String.Empty;
            bool success = true;
            if (fv != null)
            {
                if (fv.File.Equals(m_file))
                {
                    errorMsg = Utilities.ResourceUtil.GetString("replaceSameFile");
                }
                else if (String.Compare(System.IO.Path.GetExtension(m_file.Name),
                         System.IO.Path.GetExtension(fv.Name), true) != 0)
                {
                    errorMsg = Utilities.ResourceUtil.GetString("replaceDiffExtension");
                }
                else if (ValidateReplaceFile != null)
                {
                    Folder[] folders = fv.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
                    foreach (Folder folder in folders)
                    {
                        // When no folder passes, the message from the last folder tried is the one
                        // shown.
                        errorMsg = ValidateReplaceFile(m_file, fv.File, folder);
                        if (errorMsg == String.Empty) 
                            break;
                    }                    
                }
                if (errorMsg != String.Empty)
                {
                    string caption = Utilities.ResourceUtil.GetString("replaceFileCaption");
                    CommonMessageBox.Show(errorMsg, caption);
                    success = false;
                }
            }            
            else
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// The designer gives this button DialogResult OK, so every failure path resets it to None
        /// to keep the dialog open.
        /// </summary>
        private void m_buttonReplace_Click(object sender, System.EventArgs e)
        {
            FileVersion[] files = GetSelections();
            if (files != null && files.Length > 0)
            {
               // Only the first selection is validated, matching the single-selection text box.
               FileVersion fv = m_textFileNames.GetSelections()[0];
               if (ValidateSelectedFile(fv))
               {
                    this.DialogResult = DialogResult.OK;
                    return;
               } 
            }
            else
            {
                CommonMessageBox.Show(Utilities.ResourceUtil.GetString("noFileSelectedError"),
                    Utilities.ResourceUtil.GetString("noFileSelectedTitle"),
                    ButtonType.Ok, MessageBoxIcon.Hand);
            }
            this.DialogResult = DialogResult.None;
        }

        /// <summary>
        /// Accepts a FileVersion or a File and ignores any other object. With bUpdateFolder the
        /// view moves to the file's first parent folder by direct assignment, so that move is not
        /// pushed for Back. The folder change runs before the selection is added because the
        /// dropdown rebuild empties the text box.
        /// </summary>
        private void AddSelection(IExplorerObject explorerObject, bool bUpdateFolder)
        {
            if (explorerObject is Connectivity.Services.Document.FileVersion)
            {
                FileVersion selection =
                    (explorerObject as FileVersion);
                if (bUpdateFolder)
                {
                    m_folder = selection.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];
                    OnFolderChange();
                }
                m_textFileNames.AddSelection(selection);
            }
            else if (explorerObject is Connectivity.Services.Document.File)
            {
                File selection =
                    (explorerObject as File);
                if (bUpdateFolder)
                {
                    m_folder = selection.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];
                    OnFolderChange();
                }
                m_textFileNames.AddSelection(selection.FileVersion);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// A selected folder clears the thumbnail; a selected file goes into the text box without
        /// changing folder and its thumbnail is drawn.
        /// </summary>
        private void m_listView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ListView listView = m_showingDetailsView ? m_listViewDetails : m_listView;
            if (listView.SelectedItems.Count == 1 && listView.SelectedItems[0].Tag is Folder)
            {
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, null);
            }

            if (listView.SelectedItems.Count == 1 &&
                listView.SelectedItems[0].Tag is File)
            {
                DocFile fileObj = listView.SelectedItems[0].Tag as DocFile;
                AddSelection(fileObj, false);
                m_thumbnailManager.DrawCenteredImage(m_thumbnailBox, fileObj.FileVersion);
            }
        }
        /// <summary>
        /// Integer division truncates, and anything up to 1024 bytes shows as 1. E.g. 5000 bytes
        /// shows 4, and 1024 or 2047 shows 1.
        /// </summary>
        private string ConvertFileSizeToKbDisplay(long fileSize)
        {
            if (fileSize > 1024L)
            {
                return Document.Utilities.ResourceUtil.Format(
                    "kilobyteAbbrAndValue",
                    fileSize / 1024L);
            }
            else
            {
                return Document.Utilities.ResourceUtil.Format(
                "kilobyteAbbrAndValue",
                1);
            }
        }

        /// <summary>
        /// Flips the view, copies the selection to the other view through the pairing maps, then
        /// swaps visibility.
        /// </summary>
        private void m_buttonDetails_Click(object sender, System.EventArgs e)
        {
            m_showingDetailsView = !m_showingDetailsView;
            if (m_showingDetailsView)
            {
                //Transition over selected file objects.
                m_listViewDetails.SelectedItems.Clear();
                foreach (ListViewItem listViewItem in m_listView.SelectedItems)
                {
                    ListViewItem listViewItemDetails =
                        m_listViewToDetailsView[listViewItem] as ListViewItem;
                    listViewItemDetails.Selected = true;
                }
            }
            else
            {
                //Transition over selected file objects.
                m_listView.SelectedItems.Clear();
                foreach (ListViewItem listViewItemDetails in m_listViewDetails.SelectedItems)
                {
                    ListViewItem listViewItem =
                        m_detailsViewToListView[listViewItemDetails] as ListViewItem;
                    listViewItem.Selected = true;
                }
            }

            m_listView.Visible = !m_showingDetailsView;
            m_listViewDetails.Visible = m_showingDetailsView;
        }

        /// <summary>
        /// Opens advanced search for document files. A double-clicked result is added at once
        /// through SearchResultsDoubleClicked. On OK each selected object is added, each moving the
        /// view to its folder.
        /// </summary>
        private void m_buttonSearch_Click(object sender, System.EventArgs e)
        {
            AdvancedSearchForm searchForm = new
                AdvancedSearchForm(true, false);

            searchForm.SetInitialSearchProvider(
                ExplorerApp.PropertyManager.GetProviderCache(typeof(DocFile)));

            searchForm.SearchResultDblClicked +=
                new AdvancedSearchForm.SearchResultDblClickHandler(SearchResultsDoubleClicked);
            if (searchForm.ShowDialog() == DialogResult.OK)
            {
                foreach (IExplorerObject exObj in searchForm.SelectionSet.Objects)
                {
                    AddSelection(exObj, true);
                }
            }
            // ShowDialog does not dispose the form on close, so it is disposed here.
            searchForm.Dispose();
        }

        private void SearchResultsDoubleClicked(
            object sender,
            IExplorerObject explorerObject)
        {
            AddSelection(explorerObject, true);
        }

        /// <summary>
        /// Clearing the selection leaves callers of GetSelections with nothing after a cancel.
        /// </summary>
        private void m_buttonCancel_Click(object sender, System.EventArgs e)
        {
            m_textFileNames.ClearSelection();
        }

        /// <summary>
        /// Closing by the user without OK clears the selection the same way Cancel does.
        /// </summary>
        private void ReplaceFileForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (e.CloseReason.Equals(CloseReason.UserClosing) &&
                (this.DialogResult != DialogResult.OK))
            {
                m_textFileNames.ClearSelection();
            }            
        }

        #endregion

        #region ControlLayout

        #region ControlDeclarations

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView m_listView;
        private DevExpress.XtraEditors.SimpleButton m_buttonBack;
        private DevExpress.XtraEditors.SimpleButton m_buttonUp;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.ComboBox m_comboFolders;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Holds the chosen file version; GetSelections and the Replace handler read from it.
        /// </summary>
        private FileVersionTextbox m_textFileNames;
        private System.Windows.Forms.Button m_buttonReplace;

        private System.Windows.Forms.GroupBox groupBox1;
        private DevExpress.XtraEditors.SimpleButton m_buttonDetails;
        private DevExpress.XtraEditors.SimpleButton m_buttonSearch;
        private System.Windows.Forms.ListView m_listViewDetails;
        private System.Windows.Forms.ColumnHeader m_columnHeaderName;
        private System.Windows.Forms.ColumnHeader m_columnHeaderSize;
        private System.Windows.Forms.ColumnHeader m_columnHeaderType;
        private System.Windows.Forms.ColumnHeader m_columnHeaderDateModified;
        private System.Windows.Forms.PictureBox m_thumbnailBox;

        #endregion

        #endregion
    }
}
