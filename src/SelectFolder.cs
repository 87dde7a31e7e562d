/*
 * Shows a dialog that lists one file under each of several candidate folders and lets the user
 * pick a folder, or several when multi-select is turned on. The constructor stores the file and
 * the folder array. The Load handler checks them and builds the tree, tagging every node with the
 * position of its folder in that array. The OK handler records the tag of the selected node, and
 * SelectedFolder and SelectedFolders turn tags back into folders. Those tags exist only after Load
 * has run, so the properties are meant to be read after the dialog has been shown.
 */
using System;
using System.IO;
using System.Resources;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Windows.Forms;

using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Util;
using Connectivity.Request.Foundation.Currency;

using File = Connectivity.Services.Document.File;
using DevExpress.XtraTreeList.Nodes;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for SelectFolder.
    /// </summary>
	public class SelectFolder : ExplorerDialog
	{
        private System.Windows.Forms.Button m_helpButton;
        /// <summary>
        /// Image list shared by the folder and file nodes; each node's icon index comes from
        /// GetImageIndex on this list.
        /// </summary>
        private ImageInfoList m_imageInfoList = new ImageInfoList(false);

        private File m_file;
        /// <summary>
        /// Integer node Tags are positions in this array, and both selection properties index back
        /// into it.
        /// </summary>
        private Folder[] m_parentFolderList;
        /// <summary>
        /// Written only by the OK handler; it stays 0 if no selected node is enumerated, so
        /// SelectedFolder then returns the first folder.
        /// </summary>
        private int m_selectedFolderIndex;
        private System.Windows.Forms.Label m_infoLabel;
        private System.Windows.Forms.Button m_okButton;
        private System.Windows.Forms.Button m_cancelButton;
        /// <summary>
        /// Set only by the three-argument constructor; the two-argument constructor leaves it false
        /// and keeps the tree's default selection options.
        /// </summary>
        private bool m_bSelectAll;
        private DevExpress.XtraTreeList.TreeList m_foldersTreeView;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_treeListColumn;
                
        // Required designer variable.
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Constructor that takes data items used to initialize the dialog.
        /// </summary>
        public SelectFolder( File file, Folder[] folderList )
		{
			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();

            m_file = file;
            m_parentFolderList = folderList;
        }

        /// <summary>
        /// Besides storing the data, this turns on multi-select from the flag, keeps the selection
        /// on click and binds the single column to the "Name" value that Load writes into each
        /// node.
        /// </summary>
        public SelectFolder(File file, Folder[] folderList, bool bAllowSelectAll)
        {
            //
            // Required for Windows Form Designer support.
            //
            InitializeComponent();

            m_file = file;
            m_parentFolderList = folderList;
            m_bSelectAll = bAllowSelectAll;
            this.m_foldersTreeView.OptionsSelection.MultiSelect = m_bSelectAll;
            this.m_foldersTreeView.OptionsBehavior.KeepSelectedOnClick = true;
            this.m_treeListColumn.FieldName = "Name";
        }
        
        /***PROPERTIES***/
        public Folder SelectedFolder
        {
            get
            {
                return m_parentFolderList[m_selectedFolderIndex];
            }
        }

        public List<Folder> SelectedFolders
        {
            get
            {
                // A folder node and its file child carry the same tag, so selecting both would
                // yield one folder twice; the Contains check drops repeats, e.g. selected tags 1,
                // 1, 0 give [folder 1, folder 0].
                IEnumerator enumerator = this.m_foldersTreeView.Selection.GetEnumerator();
                List<Folder> folderList = new List<Folder>();
                while (enumerator.MoveNext())
                {
                    TreeListNode node = enumerator.Current as TreeListNode;
                    Folder folder = m_parentFolderList[(int)node.Tag];
                    if( ! folderList.Contains(folder))
                    {
                        folderList.Add(m_parentFolderList[(int)node.Tag]);
                    }
                }
                return folderList;
            }
        }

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFolder));
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_infoLabel = new System.Windows.Forms.Label();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_foldersTreeView = new DevExpress.XtraTreeList.TreeList();
            this.m_treeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.m_foldersTreeView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_okButton, ((bool)(resources.GetObject("m_okButton.ShowHelp"))));
            this.m_okButton.Click += new System.EventHandler(this.m_okButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_helpButton, ((bool)(resources.GetObject("m_helpButton.ShowHelp"))));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_infoLabel
            // 
            resources.ApplyResources(this.m_infoLabel, "m_infoLabel");
            this.m_infoLabel.Name = "m_infoLabel";
            this.m_helpProviderDialog.SetShowHelp(this.m_infoLabel, ((bool)(resources.GetObject("m_infoLabel.ShowHelp"))));
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_cancelButton, ((bool)(resources.GetObject("m_cancelButton.ShowHelp"))));
            // 
            // m_foldersTreeView
            // 
            resources.ApplyResources(this.m_foldersTreeView, "m_foldersTreeView");
            this.m_foldersTreeView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.m_foldersTreeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_treeListColumn});
            this.m_foldersTreeView.Name = "m_foldersTreeView";
            this.m_foldersTreeView.OptionsBehavior.AutoChangeParent = false;
            this.m_foldersTreeView.OptionsBehavior.AutoSelectAllInEditor = false;
            this.m_foldersTreeView.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.m_foldersTreeView.OptionsBehavior.Editable = false;
            this.m_foldersTreeView.OptionsNavigation.MoveOnEdit = false;
            this.m_foldersTreeView.OptionsBehavior.ResizeNodes = false;
            this.m_foldersTreeView.OptionsMenu.EnableColumnMenu = false;
            this.m_foldersTreeView.OptionsMenu.EnableFooterMenu = false;
            this.m_foldersTreeView.OptionsView.AutoCalcPreviewLineCount = true;
            this.m_foldersTreeView.OptionsView.ShowColumns = false;
            this.m_foldersTreeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;
            this.m_foldersTreeView.OptionsView.ShowHorzLines = false;
            this.m_foldersTreeView.OptionsView.ShowIndentAsRowStyle = true;
            this.m_foldersTreeView.OptionsView.ShowIndicator = false;
            this.m_foldersTreeView.OptionsView.ShowVertLines = false;
            this.m_helpProviderDialog.SetShowHelp(this.m_foldersTreeView, ((bool)(resources.GetObject("m_foldersTreeView.ShowHelp"))));
            // 
            // m_treeListColumn
            // 
            resources.ApplyResources(this.m_treeListColumn, "m_treeListColumn");
            this.m_treeListColumn.Name = "m_treeListColumn";
            this.m_treeListColumn.OptionsColumn.AllowFocus = false;
            this.m_treeListColumn.OptionsColumn.AllowMove = false;
            this.m_treeListColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.m_treeListColumn.OptionsColumn.AllowSize = false;
            this.m_treeListColumn.OptionsColumn.AllowSort = false;
            this.m_treeListColumn.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // SelectFolder
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_foldersTreeView);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_infoLabel);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_SharedFileDetected.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "SelectFolder";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.SelectFolder_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_foldersTreeView)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        #region Event Handlers
        private void SelectFolder_Load(object sender, System.EventArgs e)
        {
            // The label is filled before validation, with an empty name when the file is null, so
            // it is set even on the abort path.
            string sInfoString = string.Format(Resource.fileSharedlabel, m_file != null ? m_file.Name : string.Empty);
            m_infoLabel.Text = sInfoString;

            // Validate the params
            if (m_file == null || m_parentFolderList == null || m_parentFolderList.Length == 0)
            {
                // With no file or no folders there is nothing to list: an error is shown, the
                // result is set to Abort and the form is disposed before any node is built.
                Library.ShowError(Resource.showFoldersNoInitialFileList, null);
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                this.Dispose();
                return;
            }

            // Both image lists point at the shared list so the icon indices set below resolve
            // against it.
            m_foldersTreeView.SelectImageList = m_imageInfoList.ImageList;
            m_foldersTreeView.StateImageList = m_imageInfoList.ImageList;

            // Build the tree view
            int foldersCount = 0;
            // foldersCount tracks the array position, e.g. folders [A, B] give A and its file
            // child tag 0, B and its child tag 1.
            foreach (Folder parentFolder in m_parentFolderList)
            {
                // Add the parent folder as its own root node.
                TreeListNode parentFolderNode = m_foldersTreeView.AppendNode(parentFolder.FullName, null);
                bool isFolder = false;
                
                isFolder = parentFolder.IsLibrary;
                
                parentFolderNode.ImageIndex = parentFolderNode.SelectImageIndex = m_imageInfoList.GetImageIndex(DocFolder.DetermineImageInfo(parentFolder));
                // Marking the root as having children and expanded keeps the file row visible
                // under it.
                parentFolderNode.HasChildren =  true;
                parentFolderNode.Expanded = true;
                parentFolderNode.SetValue("Name", parentFolder.FullName);

                // And then init the immediate child node (m_file) under it
                TreeListNode fileNode = m_foldersTreeView.AppendNode(m_file.Name, parentFolderNode);
                // FileInfo is used only to take the extension from the name; lower-casing it makes
                // "Part.IPT" and "part.ipt" share the ".ipt" icon entry.
                FileInfo fileInfo = new FileInfo(m_file.Name);

                ImageInfo fileImageInfo = new ImageInfo(fileInfo.Extension.ToLower(), ExplorerApp.ImageManager.FindExtensionImage("stock16x16", m_file.Name));
                fileNode.ImageIndex = fileNode.SelectImageIndex = m_imageInfoList.GetImageIndex(fileImageInfo);

                // Both nodes share the tag, so selecting either the folder row or the file row
                // selects the same folder.
                parentFolderNode.Tag = fileNode.Tag = foldersCount;
                fileNode.SetValue("Name", m_file.Name);

                foldersCount++;
            }
            this.m_foldersTreeView.ExpandAll();
        }
        
        private void m_helpButton_Click(object sender, System.EventArgs e)
        {
            this.ShowHelp();
        }

        private void m_okButton_Click(object sender, System.EventArgs e)
        {
            // Each selected node overwrites the index in turn, so only the last node enumerated is
            // kept; with several selected, SelectedFolders reads the selection directly instead.
            IEnumerator enumerator = this.m_foldersTreeView.Selection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TreeListNode node = enumerator.Current as TreeListNode;
                m_selectedFolderIndex = (int)node.Tag;
            }
        }

        private void m_foldersTreeView_DoubleClick(object sender, System.EventArgs e)
        {
            IEnumerator enumerator = this.m_foldersTreeView.Selection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                TreeListNode node = enumerator.Current as TreeListNode;
                m_selectedFolderIndex = (int)node.Tag;
                
            }
        }

        #endregion
    }
}
