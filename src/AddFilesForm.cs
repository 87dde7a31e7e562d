using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Document.Controls;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The add-files dialog: lists the local files and folders about to be added under their
    /// vault paths, takes the comment and the keep-checked-out and delete-local-copy choices, and
    /// on OK leaves in the view model the checked items that pass every check.
    /// </summary>
    public class AddFilesForm : Form
    {
        /// <summary>
        /// Longest vault path the server takes, and longest file name.
        /// </summary>
        private const int MaxVirtualPathLength = 248;
        private const int MaxFileNameLength = 260;

        #region AddFilesVaultHierarchyItem

        /// <summary>
        /// One local file or folder to add, with its vault path and, once known, the vault folder
        /// it goes into. It is also the base of the other dialogs' items (EnhancedHierarchyItem),
        /// since the shared list view reads every model item as this type.
        /// </summary>
        public class AddFilesVaultHierarchyItem : VaultHierarchyItem
        {
            private readonly string m_localPath;
            private DocFolder m_parentFolder;
            private bool m_fileAlreadyInFolder;

            /// <summary>
            /// parentFolder is the item's own vault folder when it exists already; null while the
            /// folder still has to be made.
            /// </summary>
            public AddFilesVaultHierarchyItem(string virtualPath, string localPath, Folder parentFolder)
                : base(virtualPath)
            {
                m_localPath = localPath ?? string.Empty;
                m_isDirectory = System.IO.Directory.Exists(m_localPath);
                if (parentFolder != null)
                    m_parentFolder = new DocFolder(parentFolder);
                if (!m_isDirectory)
                {
                    FileInfo fi = new FileInfo(m_localPath);
                    if (fi.Exists)
                        Size = fi.Length;
                }
            }

            /// <summary>
            /// For another dialog's item, its own local path (EnhancedHierarchyItem.LocalPath).
            /// </summary>
            protected AddFilesVaultHierarchyItem(string virtualPath)
                : base(virtualPath)
            {
                m_localPath = string.Empty;
            }

            public string LocalPath
            {
                get
                {
                    EnhancedHierarchyItem ehi = this as EnhancedHierarchyItem;
                    return ehi != null ? ehi.LocalPath : m_localPath;
                }
            }

            /// <summary>
            /// The vault folder the item goes into; AddFiles.AddFolders fills it in when it was not
            /// known.
            /// </summary>
            public DocFolder ParentFolder
            {
                get { return m_parentFolder; }
                set { m_parentFolder = value; }
            }

            /// <summary>
            /// A visualization file with the same name beside the local file, uploaded with it and
            /// attached to it; null when there is none.
            /// </summary>
            public string DwfLocalPath
            {
                get
                {
                    if (m_isDirectory || Connectivity.Common.Utilities.CheckForVisualizationFileExtension(m_localPath))
                        return null;
                    string dwf = Path.ChangeExtension(m_localPath, ".dwf");
                    if (System.IO.File.Exists(dwf))
                        return dwf;
                    string dwfx = Path.ChangeExtension(m_localPath, ".dwfx");
                    return System.IO.File.Exists(dwfx) ? dwfx : null;
                }
            }

            /// <summary>
            /// Bill of materials sent with the file; files added from disk carry none.
            /// </summary>
            public BOMData Bom
            {
                get { return null; }
            }

            public bool FileAlreadyInFolder
            {
                get { return m_fileAlreadyInFolder; }
            }

            public void SetFileAlreadyInFolder(bool alreadyInFolder)
            {
                m_fileAlreadyInFolder = alreadyInFolder;
            }

            public bool IsVirtualFolderPathTooLong
            {
                get
                {
                    int idx = VirtualPath.LastIndexOf('/');
                    string folderPath = IsDirectory || idx < 0 ? VirtualPath : VirtualPath.Substring(0, idx);
                    return folderPath.Length > MaxVirtualPathLength;
                }
            }

            public bool IsFileNameTooLong
            {
                get { return (Name ?? string.Empty).Length > MaxFileNameLength; }
            }

            /// <summary>
            /// Visualization files are added as such; every other file as a design document.
            /// </summary>
            public FileClassification GetFileClass()
            {
                if (Connectivity.Common.Utilities.CheckForVisualizationFileExtension(m_localPath))
                    return FileClassification.DesignVisualization;
                return FileClassification.DesignDocument;
            }

            /// <summary>
            /// Items for the given local files and folders (folders with everything below them),
            /// with vault paths under virtualRoot mapped from localRoot. Vault folders that do not
            /// exist yet are recorded in missingFolders under their path with a null folder.
            /// </summary>
            public static List<AddFilesVaultHierarchyItem> BuildHierarchyListFromFilesAndFolders(Folder rootFolder, string virtualRoot, string localRoot, string[] filesAndFolders, ref Dictionary<string, Folder> missingFolders)
            {
                List<AddFilesVaultHierarchyItem> items = new List<AddFilesVaultHierarchyItem>();
                if (filesAndFolders == null)
                    return items;

                foreach (string path in filesAndFolders)
                {
                    if (string.IsNullOrEmpty(path))
                        continue;
                    AddPath(rootFolder, virtualRoot, localRoot, path, items, missingFolders);
                }
                return items;
            }

            private static void AddPath(Folder rootFolder, string virtualRoot, string localRoot, string localPath, List<AddFilesVaultHierarchyItem> items, Dictionary<string, Folder> missingFolders)
            {
                string virtualPath = RequestWrapper.VirtualPathFromLocalPathRequestWrapper(localPath, localRoot, virtualRoot);
                int idx = virtualPath.LastIndexOf('/');
                string parentPath = idx > 0 ? virtualPath.Substring(0, idx) : virtualRoot;

                Folder parent = null;
                if (string.Equals(parentPath, virtualRoot, StringComparison.OrdinalIgnoreCase))
                {
                    parent = rootFolder;
                }
                else if (!missingFolders.ContainsKey(parentPath))
                {
                    try { parent = RequestWrapper.GetFolderByPathRequestWrapper(parentPath); }
                    catch { parent = null; }
                    if (parent == null)
                        missingFolders[parentPath] = null;
                }

                items.Add(new AddFilesVaultHierarchyItem(virtualPath, localPath, parent));

                if (System.IO.Directory.Exists(localPath))
                {
                    DirectoryInfo di = new DirectoryInfo(localPath);
                    foreach (DirectoryInfo sub in di.GetDirectories())
                        AddPath(rootFolder, virtualRoot, localRoot, sub.FullName, items, missingFolders);
                    foreach (FileInfo file in di.GetFiles())
                        AddPath(rootFolder, virtualRoot, localRoot, file.FullName, items, missingFolders);
                }
            }

            public override string ToString()
            {
                return VirtualPath;
            }
        }

        #endregion

        #region VaultHierarchyFolderView

        /// <summary>
        /// The folder view of the hierarchy: one tree node per vault folder, the files under their
        /// folders, each with a check box bound to the item's Checked.
        /// </summary>
        public class VaultHierarchyFolderView : VaultActionBasePlugin
        {
            private readonly VaultHierarchyViewControl m_owner;
            private readonly TreeView m_treeView;
            private bool m_updating;

            public VaultHierarchyFolderView(VaultHierarchyViewControl owner)
            {
                m_owner = owner;
                m_treeView = new TreeView();
                m_treeView.CheckBoxes = true;
                m_treeView.Dock = DockStyle.Fill;
                m_treeView.HideSelection = false;
                m_treeView.AfterCheck += OnAfterCheck;
                Controls.Add(m_treeView);
                Dock = DockStyle.Fill;
            }

            public SteppedProgressReporter ProgressReporter { get; set; }

            /// <summary>
            /// The ticked items of the whole tree.
            /// </summary>
            public List<VaultHierarchyItem> GetSelectedItems()
            {
                List<VaultHierarchyItem> items = new List<VaultHierarchyItem>();
                foreach (TreeNode node in m_treeView.Nodes)
                    Collect(node, items);
                return items;
            }

            private static void Collect(TreeNode node, List<VaultHierarchyItem> items)
            {
                VaultHierarchyItem item = node.Tag as VaultHierarchyItem;
                if (item != null && item.Checked)
                    items.Add(item);
                foreach (TreeNode child in node.Nodes)
                    Collect(child, items);
            }

            protected override void PopulateViewModel()
            {
                if (ModelProvider == null)
                    return;

                m_updating = true;
                m_treeView.BeginUpdate();
                try
                {
                    m_treeView.Nodes.Clear();
                    Dictionary<string, TreeNode> folderNodes = new Dictionary<string, TreeNode>(StringComparer.OrdinalIgnoreCase);
                    ArrayList data = ModelProvider.ModelData;
                    if (data == null)
                        return;

                    foreach (VaultHierarchyItem item in data)
                    {
                        string path = item.VirtualPath ?? string.Empty;
                        int idx = path.LastIndexOf('/');
                        string parentPath = idx > 0 ? path.Substring(0, idx) : string.Empty;
                        TreeNodeCollection parentNodes = GetFolderNodes(parentPath, folderNodes);

                        TreeNode node;
                        if (item.IsDirectory && folderNodes.TryGetValue(path, out node))
                        {
                            node.Tag = item;
                        }
                        else
                        {
                            node = new TreeNode(item.Name ?? path);
                            node.Tag = item;
                            parentNodes.Add(node);
                            if (item.IsDirectory)
                                folderNodes[path] = node;
                        }
                        node.Checked = item.Checked;
                        ApplyAttributes(node, item);
                    }
                    m_treeView.ExpandAll();
                }
                finally
                {
                    m_treeView.EndUpdate();
                    m_updating = false;
                }
            }

            /// <summary>
            /// Shown again, the nodes re-read their items' ticks, which the list view may have
            /// changed; each folder above is ticked while any node below it is, as OnAfterCheck does.
            /// </summary>
            public override void ActivateView()
            {
                m_updating = true;
                try
                {
                    foreach (TreeNode node in m_treeView.Nodes)
                        ReadChecked(node);
                }
                finally
                {
                    m_updating = false;
                }
                base.ActivateView();
            }

            private static bool ReadChecked(TreeNode node)
            {
                bool anyChecked = false;
                foreach (TreeNode child in node.Nodes)
                    anyChecked |= ReadChecked(child);
                VaultHierarchyItem item = node.Tag as VaultHierarchyItem;
                if (item != null && node.Nodes.Count > 0)
                    item.Checked = anyChecked;
                node.Checked = item != null ? item.Checked : anyChecked;
                return node.Checked;
            }

            /// <summary>
            /// Nodes of a vault folder that holds items but is not itself one are made as plain
            /// folder nodes, so every item shows under its path.
            /// </summary>
            private TreeNodeCollection GetFolderNodes(string folderPath, Dictionary<string, TreeNode> folderNodes)
            {
                if (string.IsNullOrEmpty(folderPath))
                    return m_treeView.Nodes;
                TreeNode node;
                if (folderNodes.TryGetValue(folderPath, out node))
                    return node.Nodes;

                int idx = folderPath.LastIndexOf('/');
                TreeNodeCollection parent = GetFolderNodes(idx > 0 ? folderPath.Substring(0, idx) : string.Empty, folderNodes);
                node = new TreeNode(idx >= 0 ? folderPath.Substring(idx + 1) : folderPath);
                node.Checked = true;
                parent.Add(node);
                folderNodes[folderPath] = node;
                return node.Nodes;
            }

            private void ApplyAttributes(TreeNode node, VaultHierarchyItem item)
            {
                if (m_owner == null || m_owner.NodeAttributeDelegate == null)
                    return;
                VaultHierarchyViewControl.NodeAttributes na = new VaultHierarchyViewControl.NodeAttributes();
                na.foreColor = m_treeView.ForeColor;
                na.backColor = m_treeView.BackColor;
                na.fontStyle = FontStyle.Regular;
                m_owner.NodeAttributeDelegate(this, item, na);
                node.ForeColor = na.foreColor;
                node.BackColor = na.backColor;
                node.ToolTipText = na.toolTip;
                if (na.fontStyle != FontStyle.Regular)
                    node.NodeFont = new Font(m_treeView.Font, na.fontStyle);
            }

            /// <summary>
            /// Checking a node checks its item and everything below it; a locked item keeps its
            /// state and the node follows it. Each folder above stays checked while any node below
            /// it is, and the owner's file totals are counted again.
            /// </summary>
            private void OnAfterCheck(object sender, TreeViewEventArgs e)
            {
                if (m_updating)
                    return;
                m_updating = true;
                try
                {
                    SetChecked(e.Node, e.Node.Checked);
                    for (TreeNode parent = e.Node.Parent; parent != null; parent = parent.Parent)
                    {
                        bool anyChecked = false;
                        foreach (TreeNode child in parent.Nodes)
                            anyChecked |= child.Checked;
                        VaultHierarchyItem item = parent.Tag as VaultHierarchyItem;
                        if (item != null)
                            item.Checked = anyChecked;
                        parent.Checked = item != null ? item.Checked : anyChecked;
                    }
                }
                finally
                {
                    m_updating = false;
                }
                m_owner.RecalculateFileTotals();
            }

            private static void SetChecked(TreeNode node, bool value)
            {
                VaultHierarchyItem item = node.Tag as VaultHierarchyItem;
                if (item != null)
                {
                    item.Checked = value;
                    node.Checked = item.Checked;
                }
                else
                {
                    node.Checked = value;
                }
                foreach (TreeNode child in node.Nodes)
                    SetChecked(child, value);
            }
        }

        #endregion

        #region Fields

        private readonly AddFiles m_viewModel;
        private readonly VaultHierarchyViewControl m_vhViewControl;
        private readonly TextBox m_commentTextBox;
        private readonly CheckBox m_keepCheckedOutCheckBox;
        private readonly CheckBox m_deleteLocalCopyCheckBox;
        private readonly Button m_okButton;
        private readonly Button m_cancelButton;
        private List<AddFilesVaultHierarchyItem> m_items = new List<AddFilesVaultHierarchyItem>();

        #endregion

        public AddFilesForm(bool topmost, AddFiles viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");
            m_viewModel = viewModel;

            Text = string.Format(Resource.addFilesDialogTitle, viewModel.AddFolder == null ? "" : viewModel.AddFolder.FullName);
            TopMost = topmost;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = true;
            ShowInTaskbar = false;
            Size = new Size(640, 520);
            MinimumSize = new Size(480, 400);

            m_vhViewControl = new VaultHierarchyViewControl();
            m_vhViewControl.Location = new Point(12, 12);
            m_vhViewControl.Size = new Size(600, 300);
            m_vhViewControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            System.Windows.Forms.Label commentLabel = new System.Windows.Forms.Label();
            commentLabel.Text = GetText("addFilesCommentLabel", "Comment:");
            commentLabel.AutoSize = true;
            commentLabel.Location = new Point(12, 322);
            commentLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            m_commentTextBox = new TextBox();
            m_commentTextBox.Multiline = true;
            m_commentTextBox.ScrollBars = ScrollBars.Vertical;
            m_commentTextBox.Location = new Point(12, 342);
            m_commentTextBox.Size = new Size(600, 60);
            m_commentTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_commentTextBox.Text = viewModel.AddFileComment ?? string.Empty;

            m_keepCheckedOutCheckBox = new CheckBox();
            m_keepCheckedOutCheckBox.Text = GetText("addFilesKeepCheckedOut", "Keep files checked out");
            m_keepCheckedOutCheckBox.AutoSize = true;
            m_keepCheckedOutCheckBox.Location = new Point(12, 410);
            m_keepCheckedOutCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_keepCheckedOutCheckBox.Checked = viewModel.KeepCheckedOut;

            m_deleteLocalCopyCheckBox = new CheckBox();
            m_deleteLocalCopyCheckBox.Text = GetText("addFilesDeleteLocalCopy", "Delete local copy");
            m_deleteLocalCopyCheckBox.AutoSize = true;
            m_deleteLocalCopyCheckBox.Location = new Point(240, 410);
            m_deleteLocalCopyCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_deleteLocalCopyCheckBox.Checked = viewModel.DeleteLocalCopy;

            // Keeping a file checked out needs its local copy, so the two choices exclude each other.
            m_keepCheckedOutCheckBox.CheckedChanged += (s, e) => { if (m_keepCheckedOutCheckBox.Checked) m_deleteLocalCopyCheckBox.Checked = false; };
            m_deleteLocalCopyCheckBox.CheckedChanged += (s, e) => { if (m_deleteLocalCopyCheckBox.Checked) m_keepCheckedOutCheckBox.Checked = false; };

            m_okButton = new Button();
            m_okButton.Text = Resource.Ok;
            m_okButton.Location = new Point(456, 445);
            m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_okButton.Click += OnOkClick;

            m_cancelButton = new Button();
            m_cancelButton.Text = Resource.cancelButton;
            m_cancelButton.Location = new Point(537, 445);
            m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_cancelButton.DialogResult = DialogResult.Cancel;

            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;

            Controls.Add(m_vhViewControl);
            Controls.Add(commentLabel);
            Controls.Add(m_commentTextBox);
            Controls.Add(m_keepCheckedOutCheckBox);
            Controls.Add(m_deleteLocalCopyCheckBox);
            Controls.Add(m_okButton);
            Controls.Add(m_cancelButton);
        }

        /// <summary>
        /// What the add reported to the explorer (new folders and files), so the caller can pass
        /// it on even when the dialog was cancelled after folders were made.
        /// </summary>
        public List<UpdateItem> UpdateList
        {
            get { return m_viewModel.UpdateList; }
        }

        private static string GetText(string key, string fallback)
        {
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                m_items = m_viewModel.BuildHierarchyListFromFilesAndFolders();

                // Items already in their vault folder are marked before the list shows.
                Dictionary<string, List<Connectivity.Services.Document.File>> files = new Dictionary<string, List<Connectivity.Services.Document.File>>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, List<Folder>> folders = new Dictionary<string, List<Folder>>(StringComparer.OrdinalIgnoreCase);
                foreach (AddFilesVaultHierarchyItem item in m_items)
                    m_viewModel.SetFileAlreadyInFolder(item, files, folders);

                m_vhViewControl.HierarchyItemList = m_items;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Resource.addFilesInitError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Hands the choices to the view model and keeps the checked items that pass the checks.
        /// Restricted items are listed; the add goes on with the rest unless a blocked design
        /// file stops it or nothing is left.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            m_viewModel.AddFileComment = m_commentTextBox.Text;
            m_viewModel.KeepCheckedOut = m_keepCheckedOutCheckBox.Checked;
            m_viewModel.DeleteLocalCopy = m_deleteLocalCopyCheckBox.Checked;

            ArrayList restrictions = new ArrayList();
            bool canContinue;
            int checkedCount = m_viewModel.GetRestrictions(new List<VaultHierarchyItem>(m_items), ref restrictions, out canContinue);

            if (checkedCount == 0)
            {
                MessageBox.Show(this, Resource.addFilesNoFilesSelectedError, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (restrictions.Count > 0)
            {
                ShowRestrictions(restrictions);
                if (!canContinue || m_viewModel.FilesToAdd.Count == 0)
                    return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void ShowRestrictions(ArrayList restrictions)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            RestrictionsDialog.IRestrictionReasonPair first = restrictions[0] as RestrictionsDialog.IRestrictionReasonPair;
            text.AppendLine(restrictions.Count == 1 ? string.Format(Resource.addFilesRestrictionInfo, first != null ? first.Restriction : restrictions[0]) : Resource.addFilesRestrictionInfoPlural);
            text.AppendLine();
            foreach (object entry in restrictions)
            {
                RestrictionsDialog.IRestrictionReasonPair pair = entry as RestrictionsDialog.IRestrictionReasonPair;
                text.AppendLine(pair != null ? pair.Restriction + ": " + pair.Reason : entry.ToString());
            }
            string title = restrictions.Count == 1 ? Resource.addFilesRestrictionTitle : Resource.addFilesRestrictionTitlePlural;
            MessageBox.Show(this, text.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
