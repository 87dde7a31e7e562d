/*
 * Modal picker that shows the folder tree under a given cone folder and returns the folder the
 * user chooses through SelectedFolder and SelectedFolderPath. On Load the whole subtree is fetched
 * in one call, grouped by parent id and built into TreeNodes, with the root selected and then, if
 * an initial path was given and found, the matching node. A choice is made with the select button
 * or a double-click on a node's label; both pass the folder to an optional validation callback,
 * which can keep the dialog open. When enabled, the new-folder button creates a folder under the
 * selected node, adds its node to the tree and sets NewFolderCreated.
 */
namespace Connectivity.Explorer.Document
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	using Connectivity.Common;
	using Connectivity.Explorer.Framework;
	using Connectivity.Explorer.User;
	using Connectivity.Explorer.Admin;

	using Connectivity.Services.Document;

	using ListViewColumnWidthManager = Connectivity.Common.Windows.ListViewColumnWidthManager;

	public class SelectFolderDialog : ExplorerDialog
	{
		private System.Windows.Forms.Button m_closeButton;
		private System.Windows.Forms.Button m_selectButton;
		/// <summary>
		/// Root of the tree shown; everything the user can pick is this folder or below it.
		/// </summary>
		private Connectivity.Services.Document.Folder m_coneFolder;
		/// <summary>
		/// Set to the root on Load, then to the initial-path node if found, and updated on each
		/// pick; read by SelectedFolder and SelectedFolderPath.
		/// </summary>
		private Connectivity.Services.Document.Folder m_selectedFolder;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button m_newFolderBtn;
        private System.Windows.Forms.TreeView m_treeView;
		/// <summary>
		/// Set by MouseDown when the press lands on a node's label, so DoubleClick acts only on
		/// clicks on a node.
		/// </summary>
		private bool m_mouseDownWithinBounds;
		private bool m_newFolderCreated;
		/// <summary>
		/// Empty means no initial selection beyond the root.
		/// </summary>
		private string m_initialPath = string.Empty;
		private string m_defaultNewFolderName = string.Empty;
		private SelectFolderDialog.ValidateFolderSelectionDelegate m_validateFolderSelectionDelegate;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SelectFolderDialog(Connectivity.Services.Document.Folder coneFolder) : base()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.Text = Utilities.ResourceUtil.GetString("selectVaultFolderDialogTitle");
            
			m_coneFolder = coneFolder;
		}

        public SelectFolderDialog(Connectivity.Services.Document.Folder coneFolder, string initialPath)
			: this(coneFolder)
		{
			// A null initial path keeps the empty default, which FindNodeByFolderPath is then
			// never asked about.
			if (null != initialPath)
				m_initialPath = initialPath;
		}

        public SelectFolderDialog(Connectivity.Services.Document.Folder coneFolder, string initialPath, string defaultNewFolderName)
			: this(coneFolder, initialPath)
		{
			m_defaultNewFolderName = defaultNewFolderName;
		}

		/// <summary>
		/// Makes the new-folder button visible; its starting visibility comes from the form
		/// resources.
		/// </summary>
		public void EnableNewFolder()
		{
			m_newFolderBtn.Visible = true;
		}

		public bool NewFolderCreated
		{
			get { return m_newFolderCreated; }
		}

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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFolderDialog));
            this.m_selectButton = new System.Windows.Forms.Button();
            this.m_closeButton = new System.Windows.Forms.Button();
            this.m_treeView = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.m_newFolderBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_selectButton
            // 
            resources.ApplyResources(this.m_selectButton, "m_selectButton");
            this.m_selectButton.Name = "m_selectButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_selectButton, ((bool)(resources.GetObject("m_selectButton.ShowHelp"))));
            this.m_selectButton.Click += new System.EventHandler(this.m_goToFolderButton_Click);
            // 
            // m_closeButton
            // 
            resources.ApplyResources(this.m_closeButton, "m_closeButton");
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_closeButton.Name = "m_closeButton";
            this.m_helpProviderDialog.SetShowHelp(this.m_closeButton, ((bool)(resources.GetObject("m_closeButton.ShowHelp"))));
            // 
            // m_treeView
            // 
            resources.ApplyResources(this.m_treeView, "m_treeView");
            this.m_treeView.HideSelection = false;
            this.m_treeView.ItemHeight = 16;
            this.m_treeView.Name = "m_treeView";
            this.m_helpProviderDialog.SetShowHelp(this.m_treeView, ((bool)(resources.GetObject("m_treeView.ShowHelp"))));
            this.m_treeView.Sorted = true;
            this.m_treeView.DoubleClick += new System.EventHandler(this.m_treeView_DoubleClick);
            this.m_treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_treeView_MouseDown);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.m_helpProviderDialog.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // m_newFolderBtn
            // 
            resources.ApplyResources(this.m_newFolderBtn, "m_newFolderBtn");
            this.m_newFolderBtn.Name = "m_newFolderBtn";
            this.m_helpProviderDialog.SetShowHelp(this.m_newFolderBtn, ((bool)(resources.GetObject("m_newFolderBtn.ShowHelp"))));
            this.m_newFolderBtn.Click += new System.EventHandler(this.m_newFolderBtn_Click);
            // 
            // SelectFolderDialog
            // 
            this.AcceptButton = this.m_selectButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_closeButton;
            this.Controls.Add(this.m_newFolderBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_treeView);
            this.Controls.Add(this.m_closeButton);
            this.Controls.Add(this.m_selectButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "";
            this.m_helpProviderDialog.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "SelectFolderDialog";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.Load += new System.EventHandler(this.SelectFolderDialog_Load);
            this.ResumeLayout(false);
		}

		private void SelectFolderDialog_Load(object sender, System.EventArgs eventArgs)
		{
			m_treeView.ImageList = ExplorerApp.ImageManager.GetImageList("stock16x16");
			m_treeView.Sorted = true;

			// A null root node, from a failed fetch or a cone folder that is not an
			// IExplorerTreenode, leaves the tree empty and nothing selected.
			TreeNode rootTreeNode = BuildEntireTreeNode(m_coneFolder);
			if (null != rootTreeNode)
			{
				m_treeView.Nodes.Add(rootTreeNode);
				m_selectedFolder = rootTreeNode.Tag as Connectivity.Services.Document.Folder;
				m_treeView.SelectedNode = rootTreeNode;
			}

			if (m_initialPath != string.Empty && null != rootTreeNode)
			{
				// Select initial path
				TreeNode initialNode = FindNodeByFolderPath(rootTreeNode, m_initialPath);
				if (null != initialNode)
				{
					m_selectedFolder = initialNode.Tag as Connectivity.Services.Document.Folder;
					m_treeView.SelectedNode = initialNode;
				}
			}
		}
		
		/// <summary>
		/// Fetches every descendant in one GetChildHierarchy call and indexes the folders by
		/// ParentId, so building the tree needs no further fetches. For example folders B and C
		/// whose parent is A end up in one list stored under A's id. Any exception is shown to the
		/// user and yields null.
		/// </summary>
		private TreeNode BuildEntireTreeNode(Connectivity.Services.Document.Folder rootFolder)
		{
			IExplorerTreenode explorerObject = rootFolder as IExplorerTreenode;
			TreeNode retObject = null;
			
			try
			{
				if (null != explorerObject)
				{
                    ArrayList folders = explorerObject.GetChildHierarchy();
                    Hashtable foldersByParentId = new Hashtable();
                    foreach (Connectivity.Services.Document.Folder folder in folders)
                    {
                        // The Hashtable indexer returns null for a missing key, so the first child
                        // seen for a parent starts a new list.
                        ArrayList childrenList = (ArrayList)foldersByParentId[folder.ParentId];
                        if (null == childrenList) childrenList = new ArrayList();
                        childrenList.Add(folder);
                        foldersByParentId[folder.ParentId] = childrenList;
                    }
                    retObject = RecursivelyBuildEntireTreeNode(rootFolder, foldersByParentId);
				}
			}
			catch(Exception ex)
			{
				CommonMessageBox.Show(ex);
				retObject = null;
			}

			return retObject;
		}

        /// <summary>
        /// Builds the node for one folder by looking up its children under its Id in the parent-id
        /// table and recursing into each; a folder with no entry gets no child nodes. The folder
        /// itself is stored in Tag, which the selection handlers and FindNodeByFolderPath read
        /// back.
        /// </summary>
        private TreeNode RecursivelyBuildEntireTreeNode(Connectivity.Services.Document.Folder currentFolder, Hashtable allChildren)
        {
            IExplorerTreenode explorerObject = currentFolder as IExplorerTreenode;
            TreeNode retObject = null;

            try
            {
                if (null != explorerObject)
                {
                    ArrayList children = (ArrayList)allChildren[currentFolder.Id];
                    if (null == children) children = new ArrayList();

                    TreeNode[] childNodes = new TreeNode[children.Count];

                    int i = 0;
                    foreach (Connectivity.Services.Document.Folder childFolder in children)
                    {
                        TreeNode node = RecursivelyBuildEntireTreeNode(childFolder, allChildren);
                        if (null != node)
                            childNodes[i++] = node;
                    }

                    retObject = new TreeNode(explorerObject.DisplayName, childNodes);

				    // The default icon shows normally and the open-folder icon while the node is
				    // selected.
				    retObject.ImageIndex = explorerObject.GetImageIndex(ImageType.Default16);
				    retObject.SelectedImageIndex = explorerObject.GetImageIndex(ImageType.Open16);
				    retObject.Tag = currentFolder;
                }
            }
            catch(Exception ex)
            {
                CommonMessageBox.Show(ex);
                retObject = null;
            }

            return retObject;
        }

		/// <summary>
		/// Builds a node and its subtree like RecursivelyBuildEntireTreeNode, but asks each folder
		/// for its children with GetChildren, one call per folder; only the new-folder handler and
		/// this method itself call it.
		/// </summary>
		private TreeNode AddNode(Connectivity.Services.Document.Folder currentFolder)
		{
			IExplorerTreenode explorerObject = currentFolder as IExplorerTreenode;
			TreeNode retObject = null;
	            
			if (null != explorerObject)
			{
				ArrayList children = explorerObject.GetChildren();
                TreeNode[] childNodes = new TreeNode[children.Count];
                        
				int i = 0;
				foreach(Connectivity.Services.Document.Folder childFolder in children)
				{
					TreeNode node = AddNode(childFolder);
					if (null != node)
                        childNodes[i++] = node;
				}

                retObject = new TreeNode(explorerObject.DisplayName, childNodes);

                retObject.ImageIndex = explorerObject.GetImageIndex(ImageType.Default16);
                retObject.SelectedImageIndex = explorerObject.GetImageIndex(ImageType.Open16);
                retObject.Tag = currentFolder;
			}
	
			return retObject;
		}

		private void m_goToFolderButton_Click(object sender, System.EventArgs e)
		{
            // With no selected node nothing happens; otherwise the node's folder becomes the
            // selection and, unless the callback rejects it, the dialog closes with OK.
            if (m_treeView.SelectedNode != null)
			{
				m_selectedFolder = m_treeView.SelectedNode.Tag as Connectivity.Services.Document.Folder;
				if (m_validateFolderSelectionDelegate != null && !m_validateFolderSelectionDelegate(m_selectedFolder))
					return;
				
				this.DialogResult = DialogResult.OK;
			}
		}

		private void m_treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			m_mouseDownWithinBounds = false;
            TreeNode node = m_treeView.GetNodeAt(p);
			if (null != node)
			{
				// Bounds covers only the node's label, so a press beside the label, such as on the
				// expand glyph, leaves the flag false.
				if (node.Bounds.Contains(p))
				{
					m_mouseDownWithinBounds = true;
				}
			}
		}

		private void m_treeView_DoubleClick(object sender, System.EventArgs e)
		{
			if (m_mouseDownWithinBounds)
			{
                // SelectedNode here is the node the preceding clicks selected, which MouseDown
                // found under the pointer.
                m_selectedFolder = m_treeView.SelectedNode.Tag as Connectivity.Services.Document.Folder;
				if (m_validateFolderSelectionDelegate != null && !m_validateFolderSelectionDelegate(m_selectedFolder))
					return;
				
				this.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Asks for a name, prefilled with the default, and creates it under the selected node's
		/// folder with the same IsLibrary value as that parent, unless a subfolder of that name
		/// already exists, which is reported instead.
		/// </summary>
		private void m_newFolderBtn_Click(object sender, System.EventArgs e)
		{
			CreateFolderForm frm = new CreateFolderForm(false);
			frm.Text = Utilities.ResourceUtil.GetString("createFolderTitleFolder");
			
			frm.Folder = m_defaultNewFolderName;

			DialogResult dRes = frm.ShowDialog();
			if (dRes == DialogResult.OK)
			{
                Connectivity.Services.Document.Folder selectedFolder = (Connectivity.Services.Document.Folder)m_treeView.SelectedNode.Tag;
				Connectivity.Services.Document.Folder existingChildFolder = FolderUtils.FindSubFolder(selectedFolder, frm.Folder, false);
				if (null == existingChildFolder)
				{
                    bool isLibrary = selectedFolder.IsLibrary;
					 Connectivity.Services.Document.Folder childFolder = selectedFolder.AddFolder(frm.Folder, isLibrary);

					TreeNode childNode = null;

					if (null != childFolder)
						childNode = AddNode(childFolder);

					if (null != childNode)
					{
						// The flag is set and the new node selected only when both the folder and
						// its node were built.
						m_newFolderCreated = true;
						m_treeView.SelectedNode.Nodes.Add(childNode);
						m_treeView.SelectedNode = childNode;
					}
					
					m_treeView.Focus();
				}
				else
				{
					CommonMessageBox.Show(string.Format(Utilities.ResourceUtil.GetString("createFolderProjectsExitsError"), frm.Folder), frm.Text);
				}
			}
		}

		public string SelectedFolderPath
		{
			get { return m_selectedFolder.FullName; }
		}

		public Connectivity.Services.Document.Folder SelectedFolder
		{
			get { return m_selectedFolder; }
		}

        public string InitialFolderPath
        {
            get { return m_initialPath; }
        }
        
		/// <summary>
		/// Depth-first search for the node whose folder FullName equals folderPath. A subtree is
		/// skipped when the path does not start with its root's FullName; for example with root A
		/// and path A/B/C, the root passes the prefix test but is not equal, so its children are
		/// searched until the node whose name is A/B/C is found.
		/// </summary>
		private TreeNode FindNodeByFolderPath(TreeNode rootNode, string folderPath)
		{
            string rootFolderPath = ((Connectivity.Services.Document.Folder)rootNode.Tag).FullName;
			if (!folderPath.StartsWith(rootFolderPath))
			{
				return null;
			}

			if (rootFolderPath == folderPath)
			{
				return rootNode;
			}

			foreach (TreeNode childNode in rootNode.Nodes)
			{
				TreeNode retTreeNode = FindNodeByFolderPath(childNode, folderPath);
				if (null != retTreeNode)
				{
					return retTreeNode;
				}
			}

			return null;
		}

		/// <summary>
		/// Optional check run on each pick; returning false keeps the dialog open, and null accepts
		/// every pick.
		/// </summary>
		public SelectFolderDialog.ValidateFolderSelectionDelegate ValidateFolderSelectionCallback
		{
			set { m_validateFolderSelectionDelegate = value; }
			get { return m_validateFolderSelectionDelegate; }
		}

		public delegate bool ValidateFolderSelectionDelegate(Connectivity.Services.Document.Folder selectedFolder);
	}
}
