/*
 * Shows a list of file copy operations as a DevExpress TreeList with five columns: original name,
 * revision, new name, vault folder and status. It forwards every user action to the host through
 * public events and leaves the decisions to the host. The constructor must run InitializeComponent
 * before it touches m_treeView, and OnLoad attaches the shared image list and preloads entity
 * icons before base.OnLoad raises Load. Derived code adds rows with AppendTreeNode, tags them with
 * a PluginOperationNode and registers them with AddNodeItemMap. When operations change,
 * OnModelNodeChanged uses that file-to-nodes map to rewrite the cells and arrow icons of every
 * affected row. Child rows are created lazily through the BeforeExpand handler and the
 * CreateChildNodes hook, and an Expand All counter limits how many get built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.Util;
using Connectivity.Explorer.Document;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Vault;
using Connectivity.Request.Runtime;
using Connectivity.Explorer.Document.Controls;
using IExplorerObject = Connectivity.Explorer.Framework.IExplorerObject;

namespace Connectivity.Explorer.Document.Controls
{
	/// <summary>
	/// Extends VaultActionBasePlugin by overriding OnModelNodeChanged and ActivateView, and offers
	/// CreateChildNodes as the hook that fills a node's children when it is first expanded.
	/// </summary>
	public class VaultActionTreePlugin : VaultActionBasePlugin
    {
        /// <summary>
        /// The handler types pass the raw TreeList event args, plus the focused node or column
        /// where needed, so the host can read and change the underlying PluginOperationNode.
        /// </summary>
        public delegate void CellValueChangeHandler(CellValueChangedEventArgs e);
        public delegate void SetStateHandler(TreeListNode node, PluginOperationNode.FileOperationType type);
        public delegate void SetChildLibResueHandler(TreeListNode node);
        public delegate void SetProjectFileHandler(TreeListNode node);
        public delegate void ShowingEditorEventHandler(System.ComponentModel.CancelEventArgs e, TreeListNode treeNode, TreeListColumn treeColumn);
        public delegate void FocusedNodeEventHandler(FocusedNodeChangedEventArgs e);
        public delegate void SetCellStyleEventHandler(GetCustomNodeCellStyleEventArgs e);
        public delegate void RepositoryButtonClickHandler(ButtonPressedEventArgs e, TreeListNode tn);
        public delegate void RepositoryButton1ClickHandler(ButtonPressedEventArgs e, TreeListNode tn, TreeListColumn column);
        public delegate void FindReplaceHandler(TreeList treeList, bool findNext, bool replaceDialog);
        public delegate void StateImageClickHandler(PluginOperationNode opNode);
        public event StateImageClickHandler StateImageClick;
        public event SetStateHandler SetState;
        public event SetChildLibResueHandler SetChildLibReuse;
        public event SetProjectFileHandler SetProjectFile;
        public event CellValueChangeHandler CellValueChange;
        public event ShowingEditorEventHandler ShowingEditorEvent;
        public event FocusedNodeEventHandler FocusedNodeChangedEvent;
        public event SetCellStyleEventHandler SetCellStyleEvent;
        public event RepositoryButtonClickHandler RepositoryButtonClickEvent;
        public event RepositoryButton1ClickHandler RepositoryButton1ClickEvent;
        /// <summary>
        /// Raised by the three find/replace menu items with (findNext, replaceDialog) set to
        /// (false, false) for Find, (true, false) for Find Next and (false, true) for Replace.
        /// </summary>
        public event FindReplaceHandler FindReplace;
        /// <summary>
        /// A WinForms ToolTip drives all hover text, because the constructor switches off the
        /// TreeList's own tooltip controller and ShowToolTips.
        /// </summary>
        private ToolTip  m_toolTip;       
        /// <summary>
        /// Holds the node and column the tooltip text was last set for, so MouseMove resets the tip
        /// only when the pointer enters a different node or column instead of on every pixel of
        /// movement.
        /// </summary>
        private TreeListNode m_prevToolTipNode = null;
        private TreeListColumn m_prevToolTipColumn = null;
        /// <summary>
        /// Keyed by the File rather than the FileVersion, with a list per key because the same file
        /// can be appended as a row under several parents; OnModelNodeChanged updates every row in
        /// the list at once.
        /// </summary>
        private Dictionary <Connectivity.Services.Document.File, List<TreeListNode>>  m_opNodeItemMap = new Dictionary<Connectivity.Services.Document.File, List<TreeListNode>>();
        /// <summary>
        /// Stored and exposed through CircularReference; nothing else in this class reads it.
        /// </summary>
        protected bool m_circularReference = false;
        protected TreeList m_treeView;
        /// <summary>
        /// The single image list whose indexes are used for select images, state images and
        /// bar-item icons; OnLoad assigns its ImageList to the tree and to the bar manager.
        /// </summary>
        protected ImageInfoList m_imageInfoList = new ImageInfoList (false);
        /// <summary>
        /// Set only while the Expand All command runs, so the BeforeExpand handler can tell a bulk
        /// expansion from a user clicking one node.
        /// </summary>
        protected bool m_bInExpandAll;
        /// <summary>
        /// Code in this class only resets the counter to zero; it is protected so derived
        /// node-creation code can raise it and trigger the limit in the BeforeExpand handler.
        /// </summary>
        protected int m_expandAllNodeCount = 0;
        /// <summary>
        /// A node that still has no children is refused expansion once the Expand All counter goes
        /// above this value.
        /// </summary>
        private int m_expandAllNodeThreshold = 0;
        private bool m_revisionSupported;
        // entity icon caches for preloading icon at the beginning. 
        protected Dictionary<IEntity, ImageInfo> m_entityIconCache =
            new Dictionary<Request.Foundation.Currency.IEntity, ImageInfo>();

        /// <summary>
        /// Passed to every RequestWrapper query that decides which operations, library status or
        /// project-file status apply to a node.
        /// </summary>
        public CopyContext CopyContext
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets flag indicating whether file needs CE error or not
        /// </summary>
        public bool CircularReference
        {
            get { return m_circularReference; }
            set { m_circularReference = value; }
        }

        private TreeListColumn m_fileName;
        private TreeListColumn m_newFileName;
        private TreeListColumn m_fileStatus;
        private DevExpress.XtraBars.BarManager m_barManager;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.PopupMenu m_popupMenu;
        private DevExpress.XtraBars.BarButtonItem m_findText;
        private DevExpress.XtraBars.BarButtonItem m_findNextText;
        private DevExpress.XtraBars.BarButtonItem m_replaceText;
        private DevExpress.XtraBars.BarButtonItem m_copyItem;
        private DevExpress.XtraBars.BarButtonItem m_replaceItem;
        private DevExpress.XtraBars.BarButtonItem m_reuseItem;
        private DevExpress.XtraBars.BarButtonItem m_ignoreItem;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_vaultFolder;
        private RepositoryItemButtonEdit m_repositoryItemButtonEdit;
        private RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private BarButtonItem m_setProjectItem;
        private BarButtonItem m_expandItem;
        private BarButtonItem m_collapseAllItem;
        private TreeListColumn m_revisionName;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private BarButtonItem m_reuseAllLibItem;

        /// <summary>
        /// Plugin Constructor.
        /// </summary>
        public VaultActionTreePlugin()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            // Only the controller is null-checked; the next line assumes m_treeView itself was
            // created by InitializeComponent.
            if (m_treeView != null && m_treeView.ToolTipController != null)
            {
                this.m_treeView.ToolTipController.Active = false;
            }
            this.m_treeView.OptionsBehavior.ShowToolTips = false;
            // The below line causes Expand All/Collapse All to not show up in the
            // DevExpress context windw, that's what we want
            m_treeView.OptionsMenu.ShowExpandCollapseItems = false;

            // Whether the connected server supports revisions decides, once at construction, if
            // the revision column is shown.
            m_revisionSupported = ExplorerApp.Application.Capabilities.IsCapabilitySupported("Revisions");
            if (m_revisionSupported)
            {
                m_revisionName.Visible = true;
            }
            else
            {
                m_revisionName.Visible = false;
            }

            // Reads the limit from the DesignView section of the application preferences, falling
            // back to 5000 when the preference is not set.
            m_expandAllNodeThreshold = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get(
                    "DesignView", "ExpandAllNodeThreshold", 5000);
        }
        
        protected override void OnLoad(EventArgs e)
        {
            // Required for Windows Forms Designer support
            if (!DesignMode)
            {
                ImageList imageList = m_imageInfoList.ImageList;
                m_treeView.SelectImageList = imageList;
                m_treeView.StateImageList = imageList;
                m_barManager.Images = imageList;

                CommonLookAndFeel.SetAppearanceFont(this.m_treeView.Appearance);
            }

            // The icon cache is filled before base.OnLoad raises Load, so any handler that builds
            // rows during Load already finds cached icons for GetImageIndexFromFileVersion.
            PreLoadIcons();

            base.OnLoad(e);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components holds designer-created components and may be null when none were
                // registered.
                if (components != null)
                {
                    components.Dispose();
                }

            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support.
        /// Do not modify the contents of this method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VaultActionTreePlugin));
            this.m_toolTip = new System.Windows.Forms.ToolTip();
            this.m_treeView = new DevExpress.XtraTreeList.TreeList();
            this.m_fileName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_revisionName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_newFileName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_repositoryItemButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.m_vaultFolder = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.m_fileStatus = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.m_barManager = new DevExpress.XtraBars.BarManager();
            this.m_findText = new DevExpress.XtraBars.BarButtonItem();
            this.m_findNextText = new DevExpress.XtraBars.BarButtonItem();
            this.m_replaceText = new DevExpress.XtraBars.BarButtonItem();
            this.m_copyItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_replaceItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_reuseItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_ignoreItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_setProjectItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_expandItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_collapseAllItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_reuseAllLibItem = new DevExpress.XtraBars.BarButtonItem();
            this.m_popupMenu = new DevExpress.XtraBars.PopupMenu();
            ((System.ComponentModel.ISupportInitialize)(this.m_treeView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemButtonEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // m_treeView
            // 
            this.m_treeView.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_fileName,
            this.m_revisionName,
            this.m_newFileName,
            this.m_vaultFolder,
            this.m_fileStatus});
            resources.ApplyResources(this.m_treeView, "m_treeView");
            this.m_treeView.Name = "m_treeView";
            this.m_treeView.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_repositoryItemButtonEdit,
            this.repositoryItemButtonEdit1});
            this.m_treeView.GetStateImage += m_treeView_GetStateImage;
            this.m_treeView.StateImageClick += m_treeView_StateImageClick;
            this.m_treeView.NodeCellStyle += m_treeView_GetCustomNodeCellStyle;
            this.m_treeView.BeforeExpand += m_treeView_OnBeforeExpand;
            this.m_treeView.FocusedNodeChanged += m_treeView_FocusedNodeChanged;
            this.m_treeView.PopupMenuShowing += m_treeView_PopupMenuShowing;
            this.m_treeView.CellValueChanged += m_treeView_CellValueChanged;
            this.m_treeView.ShowingEditor += m_treeView_ShowingEditor;
            this.m_treeView.MouseDown += m_treeView_MouseDown;
            this.m_treeView.MouseMove += m_treeView_MouseMove;
            // 
            // m_fileName
            // 
            resources.ApplyResources(this.m_fileName, "m_fileName");
            this.m_fileName.FieldName = "m_fileName";
            this.m_fileName.Name = "m_fileName";
            
            // m_revisionName
            // 
            this.m_revisionName.AppearanceCell.Options.UseTextOptions = true;
            this.m_revisionName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.m_revisionName, "m_revisionName");            
            this.m_revisionName.FieldName = "m_revisionName";
            this.m_revisionName.Name = "m_revisionName";
            this.m_revisionName.OptionsColumn.AllowEdit = false;
            this.m_revisionName.OptionsColumn.ReadOnly = true;

            // 
            // m_newFileName
            // 
            resources.ApplyResources(this.m_newFileName, "m_newFileName");
            this.m_newFileName.ColumnEdit = this.m_repositoryItemButtonEdit;
            this.m_newFileName.FieldName = "m_newFileName";
            this.m_newFileName.Name = "m_newFileName";
            
            // 
            // m_repositoryItemButtonEdit
            // 
            resources.ApplyResources(this.m_repositoryItemButtonEdit, "m_repositoryItemButtonEdit");
            this.m_repositoryItemButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.m_repositoryItemButtonEdit.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.m_repositoryItemButtonEdit.Name = "m_repositoryItemButtonEdit";
            this.m_repositoryItemButtonEdit.ButtonClick += m_repositoryItemButtonEdit_ButtonClick;
            // 
            // m_vaultFolder
            // 
            resources.ApplyResources(this.m_vaultFolder, "m_vaultFolder");
            this.m_vaultFolder.ColumnEdit = this.repositoryItemButtonEdit1;
            this.m_vaultFolder.FieldName = "m_vaultFolder";
            this.m_vaultFolder.Name = "m_vaultFolder";
            // 
            // repositoryItemButtonEdit1
            // 
            resources.ApplyResources(this.repositoryItemButtonEdit1, "repositoryItemButtonEdit1");
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemButtonEdit1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            this.repositoryItemButtonEdit1.ButtonClick += repositoryItemButtonEdit1_ButtonClick;
            // 
            // m_fileStatus
            // 
            resources.ApplyResources(this.m_fileStatus, "m_fileStatus");
            this.m_fileStatus.FieldName = "m_fileStatus";
            this.m_fileStatus.Name = "m_fileStatus";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            // 
            // m_barManager
            // 
            this.m_barManager.DockControls.Add(this.barDockControlTop);
            this.m_barManager.DockControls.Add(this.barDockControlBottom);
            this.m_barManager.DockControls.Add(this.barDockControlLeft);
            this.m_barManager.DockControls.Add(this.barDockControlRight);
            this.m_barManager.Form = this;
            this.m_barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.m_findText,
            this.m_findNextText,
            this.m_replaceText,
            this.m_copyItem,
            this.m_replaceItem,
            this.m_reuseItem,
            this.m_ignoreItem,
            this.m_setProjectItem,
            this.m_expandItem, 
            this.m_collapseAllItem,
            this.m_reuseAllLibItem});
            this.m_barManager.MaxItemId = 13;
            // 
            // m_findText
            // 
            resources.ApplyResources(this.m_findText, "m_findText");
            this.m_findText.Id = 0;
            this.m_findText.Name = "m_findText";
            this.m_findText.ItemClick += m_findText_ItemClick;
            // 
            // m_findNextText
            // 
            resources.ApplyResources(this.m_findNextText, "m_findNextText");
            this.m_findNextText.Id = 1;
            this.m_findNextText.Name = "m_findNextText";
            this.m_findNextText.ItemClick += m_findNextText_ItemClick;
            // 
            // m_replaceText
            // 
            resources.ApplyResources(this.m_replaceText, "m_replaceText");
            this.m_replaceText.Id = 2;
            this.m_replaceText.Name = "m_replaceText";
            this.m_replaceText.ItemClick += m_replaceText_ItemClick;
            // 
            // m_copyItem
            // 
            resources.ApplyResources(this.m_copyItem, "m_copyItem");
            this.m_copyItem.GroupIndex = 1;
            this.m_copyItem.Id = 3;
            this.m_copyItem.Name = "m_copyItem";
            this.m_copyItem.ItemClick += m_copyItem_ItemClick;
            // 
            // m_replaceItem
            // 
            resources.ApplyResources(this.m_replaceItem, "m_replaceItem");
            this.m_replaceItem.GroupIndex = 1;
            this.m_replaceItem.Id = 4;
            this.m_replaceItem.Name = "m_replaceItem";
            this.m_replaceItem.ItemClick += m_replaceItem_ItemClick;
            // 
            // m_reuseItem
            // 
            resources.ApplyResources(this.m_reuseItem, "m_reuseItem");
            this.m_reuseItem.GroupIndex = 1;
            this.m_reuseItem.Id = 5;
            this.m_reuseItem.Name = "m_reuseItem";
            this.m_reuseItem.ItemClick += m_reuseItem_ItemClick;
            // 
            // m_ignoreItem
            // 
            resources.ApplyResources(this.m_ignoreItem, "m_ignoreItem");
            this.m_ignoreItem.GroupIndex = 1;
            this.m_ignoreItem.Id = 6;
            this.m_ignoreItem.Name = "m_ignoreItem";
            this.m_ignoreItem.ItemClick += m_ignoreItem_ItemClick;
            //
            // m_setProjectItem
            //
            resources.ApplyResources(this.m_setProjectItem, "m_setProjectItem");
            this.m_setProjectItem.Id = 9;
            this.m_setProjectItem.Name = "m_setProjectItem";
            this.m_setProjectItem.ItemClick += m_setProjectItem_ItemClick;
            //
            // m_expandItem
            //
            resources.ApplyResources(this.m_expandItem, "m_expandItem");
            this.m_expandItem.Id = 10;
            this.m_expandItem.Name = "m_expandItem";
            this.m_expandItem.ItemClick += m_expandAllItem_ItemClick;
            //
            // m_collapseAllItem
            //
            resources.ApplyResources(this.m_collapseAllItem, "m_collapseAllItem");
            this.m_collapseAllItem.Id = 11;
            this.m_collapseAllItem.Name = "m_collapseAllItem";
            this.m_collapseAllItem.ItemClick += m_collapseAllItem_ItemClick;
            //
            // m_reuseAllLibItem
            //
            resources.ApplyResources(this.m_reuseAllLibItem, "m_reuseAllLibItem");
            this.m_reuseAllLibItem.Id = 12;
            this.m_reuseAllLibItem.Name = "m_reuseAllLibItem";
            this.m_reuseAllLibItem.ItemClick += m_reuseAllLibItem_ItemClick;
            // 
            // m_popupMenu
            // 
            this.m_popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new LinkPersistInfo(this.m_copyItem),
            new LinkPersistInfo(this.m_reuseItem),
            new LinkPersistInfo(this.m_ignoreItem),
            new LinkPersistInfo(this.m_replaceItem),
            new LinkPersistInfo(this.m_reuseAllLibItem),
            new LinkPersistInfo(this.m_findText, true),
            new LinkPersistInfo(this.m_findNextText),
            new LinkPersistInfo(this.m_replaceText),
            new LinkPersistInfo(this.m_setProjectItem, true),
            new LinkPersistInfo(this.m_expandItem, true),
            new LinkPersistInfo(this.m_collapseAllItem) 
            });
            this.m_popupMenu.Manager = this.m_barManager;
            this.m_popupMenu.Name = "m_popupMenu";


            // 
            // VaultActionTreePlugin
            // 
            this.Controls.Add(this.m_treeView);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "VaultActionTreePlugin";
            resources.ApplyResources(this, "$this");
            this.SystemColorsChanged += new System.EventHandler(VaultActionTreePlugin_SystemColorsChanged);
            this.m_treeView.EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_repositoryItemButtonEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_popupMenu)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Refreshes the rows of each changed operation node: its File is looked up in the map, and
        /// every row showing that file gets the node's state icon, original name, new name, status
        /// text and virtual path. A file already handled in this call is skipped by its Id, so when
        /// two nodes in opNodeList share a file, only the first one's values are written.
        /// </summary>
        protected override void OnModelNodeChanged(System.Collections.ICollection opNodeList)
        {
            // An empty map means no rows have been registered yet, so there is nothing to refresh.
            if (m_opNodeItemMap.Count == 0)
                return;
            // BeginUpdate and BeginSort hold back repainting and re-sorting until all cells are
            // written; the matching EndSort and EndUpdate at the end must always run in reverse
            // order.
            m_treeView.BeginUpdate();
            m_treeView.BeginSort();
            // CellValueChange handlers are detached so the host does not treat the values written
            // below as user edits. With no handler attached, m_treeView_CellValueChanged also
            // skips its icon reset; the same handlers are re-attached after the loop.
            List<Delegate> changeEventList = new List<Delegate>();
            if (CellValueChange != null)
            {
                changeEventList.AddRange(CellValueChange.GetInvocationList());
                foreach (CellValueChangeHandler eventHandler in changeEventList)
                    CellValueChange -= eventHandler;
            }
            // Only the keys matter here; the values are always null.
            Dictionary<long, Object> processedFiles = new Dictionary<long, Object>();
            foreach (PluginOperationNode operationNode in opNodeList)
            {
                Connectivity.Services.Document.File myFile = operationNode.FileVersion.File;

                if (m_opNodeItemMap.ContainsKey(myFile) 
                    && m_opNodeItemMap[myFile] != null
                    && !processedFiles.ContainsKey(myFile.Id))
                {
                    processedFiles.Add(myFile.Id, null);
                    List<TreeListNode> nodeItemList = m_opNodeItemMap[operationNode.FileVersion.File];
                    foreach (TreeListNode treeNode in nodeItemList)
                    {
                        SetItemStateIcon(treeNode, operationNode);
                        treeNode.SetValue(m_fileName, operationNode.OriginalFileName);
                        treeNode.SetValue(m_newFileName, operationNode.NewFileName);
                        // The status cell shows text from CopyUtils for the operation type, not
                        // the enum name.
                        treeNode.SetValue(m_fileStatus,
                            CopyUtils.OperationTypeToString(operationNode.OperationType));
                        treeNode.SetValue(m_vaultFolder, GetVirtualPath(operationNode));
                   }
                }
            }
            // Re-attaches the saved handlers in their original invocation order.
            foreach (CellValueChangeHandler eventHandler in changeEventList)
                CellValueChange += eventHandler;
            m_treeView.EndSort();
            m_treeView.EndUpdate();
        }

        /// <summary>
        /// The values array must follow the column order given to Columns.AddRange in
        /// InitializeComponent: name, revision, new name, vault folder, status. The caller still
        /// has to set the node's Tag and call AddNodeItemMap, or the row will not be refreshed by
        /// OnModelNodeChanged.
        /// </summary>
        protected TreeListNode AppendTreeNode(string originalFileName, string revision, string newFileName, string vaultFolder,
            string operationType, TreeListNode parent)
        {
            object[] dataValues = new object[] { originalFileName, revision, newFileName, vaultFolder, operationType };
            return m_treeView.AppendNode(dataValues, parent);
        }

        protected string GetVirtualPath(PluginOperationNode opNode)
        {
            return opNode.VirtualPath.ToString();
        }
        /// <summary>
        /// Hiding both items also stops the right-click handler from updating their Enabled state,
        /// because it does so only while m_expandItem is set to Always.
        /// </summary>
        protected void HideExpandCollapseCommand()
        {
            this.m_collapseAllItem.Visibility = BarItemVisibility.Never;
            this.m_expandItem.Visibility = BarItemVisibility.Never;
        }
        #region image operation
        /// <summary>
        /// Chooses the arrow colour for the operation: blue for CopyDesign, yellow for Reuse, red
        /// for Ignore, green for Replace. None leaves the current index untouched.
        /// m_treeView_GetStateImage uses the same mapping, so the two must change together.
        /// </summary>
        private void SetItemStateIcon(TreeListNode item, PluginOperationNode opNode)
        {
            switch (opNode.OperationType)
            {
                case PluginOperationNode.FileOperationType.CopyDesign:
                    item.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList, 
                        Framework.FrameworkImages.ImageIds16.BlueArrow);
                    break;
                case PluginOperationNode.FileOperationType.Reuse:
                    item.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.YellowArrow);
                    break;
                case PluginOperationNode.FileOperationType.Ignore:
                    item.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList, 
                        Framework.FrameworkImages.ImageIds16.RedArrow);
                    break;
                case PluginOperationNode.FileOperationType.Replace:
                    item.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList, Framework.FrameworkImages.ImageIds16.GreenArrow);
                    break;
                case PluginOperationNode.FileOperationType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Fetches the EntityIcon property of every model node's FileVersion in one batched
        /// GetPropertyValues request instead of one request per row. Results for any other
        /// property, or values that are not ImageInfo, are skipped, so such entities fall back to
        /// the slower path in GetImageIndexFromFileVersion.
        /// </summary>
        protected void PreLoadIcons()
        {
            // preload icons by batch
            List<IEntity> entityList = new List<IEntity>();
            foreach (PluginOperationNode opNode in ModelProvider.ModelData)
            {
                entityList.Add(opNode.FileVersion);
            }

            // Clearing first drops icons of entities that are no longer in ModelData.
            this.m_entityIconCache.Clear();

            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> propertyDefinitions = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            propertyDefinitions.Add(Framework.FoundationRequestWrapper.GetPropertyDefinition("EntityIcon"));
            
            GetPropertyValues getPropertyValueRequest = new GetPropertyValues(ConnectionManager.Instance.Connection, entityList, propertyDefinitions);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(getPropertyValueRequest);
            foreach (PropertyValue propertyValue in getPropertyValueRequest.Result.GetValues())
            {
                if (propertyValue.PropertyDefinition.SystemName.Equals("EntityIcon"))
                {
                    ImageInfo info = propertyValue.Value as ImageInfo;
                    if (info != null)
                    {
                        this.m_entityIconCache[propertyValue.Entity] = info;
                    }
                }
            }
        }

        /// <summary>
        /// A cache hit turns the preloaded ImageInfo into an index in the shared list. On a miss, a
        /// FileVersionExplorerObject is built just to ask for its image. Index 0 is only the
        /// initial value, and both branches overwrite it.
        /// </summary>
        protected int GetImageIndexFromFileVersion(Connectivity.Services.Document.FileVersion fileVersion)
        {
            int index = 0;
            if (m_entityIconCache.ContainsKey(fileVersion))
            {
                index = m_imageInfoList.GetImageIndex(m_entityIconCache[fileVersion]);
            }
            else
            {
                IExplorerObject explorerObj = new FileVersionExplorerObject(fileVersion);
                index = m_imageInfoList.GetImageIndex(explorerObj.GetImage());
            }

            return index;
        }

        #endregion

        /// <summary>
        /// Replays a focus change with the current node as both old and new, so
        /// FocusedNodeChangedEvent subscribers resync to the visible selection, then repaints the
        /// tree.
        /// </summary>
        public override void ActivateView()
        {
            FocusedNodeChangedEventArgs args = new FocusedNodeChangedEventArgs(m_treeView.FocusedNode, m_treeView.FocusedNode);
            m_treeView_FocusedNodeChanged(this, args);
            m_treeView.Refresh();
        }
        #region NodeItem map operation

        /// <summary>
        /// Creates the list the first time a file is seen, or when a null list was stored for it,
        /// and ignores a node that is already registered. For example, adding the same row twice
        /// for version 3 of a file leaves one entry, while a second row for version 4 of the same
        /// file joins the same list.
        /// </summary>
        public void AddNodeItemMap(Connectivity.Services.Document.FileVersion fileVersion, TreeListNode treeNode)
        {
            List<TreeListNode> nodeList = null;
            if (m_opNodeItemMap.ContainsKey(fileVersion.File))
            {
                nodeList = m_opNodeItemMap[fileVersion.File];
            }
            if(nodeList == null)
            {
                nodeList = new List<TreeListNode>();
                m_opNodeItemMap[fileVersion.File] = nodeList;
            }
            if (!nodeList.Contains(treeNode))
                nodeList.Add(treeNode);
        }

        /// <summary>
        /// Returns the first registered row for the file whose branch membership, as
        /// NodeInDesignDocBranch decides it, equals bDesignDocBranch. Root rows, which have no
        /// parent, are never returned, and null comes back when no row matches.
        /// </summary>
        protected TreeListNode FindTreeListNode(Connectivity.Services.Document.FileVersion fileVersion, bool bDesignDocBranch)
        {
            if (m_opNodeItemMap.ContainsKey(fileVersion.File))
            {
                foreach (TreeListNode tn in m_opNodeItemMap[fileVersion.File])
                {
                    if (tn.ParentNode != null)
                    {
                        bool designDocBranch = NodeInDesignDocBranch(tn);
                        if (designDocBranch == bDesignDocBranch)
                            return tn;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up from the parent to the root and returns true as soon as any ancestor has a null
        /// Tag. A row whose ancestors all carry tags, or a root row, returns false.
        /// </summary>
        protected bool NodeInDesignDocBranch(TreeListNode tlNode)
        {
            bool inDesignDocBranch = false;
            for (TreeListNode parent = tlNode.ParentNode; parent != null; parent = parent.ParentNode)
            {
                if (parent.Tag == null)
                {
                    inDesignDocBranch = true;
                    break;
                }
            }
            return inDesignDocBranch;
        }
        #endregion

        /// <summary>
        /// The tree and the map are cleared together so the map never keeps rows that the tree has
        /// removed; OnModelNodeChanged would otherwise write to rows that no longer exist.
        /// </summary>
        protected void ClearData()
        {
            m_treeView.ClearNodes ();
            m_opNodeItemMap.Clear();
        }

        /// <summary>
        /// Sets the text directly; the next MouseMove over a different node or column replaces it.
        /// </summary>
        public void SetToolTip(string toolTipText)
        {
            m_toolTip.SetToolTip(m_treeView, toolTipText);
        }

        #region TreeView Operation Tips
        /// <summary>
        /// The first line names the current operation. The other operations offered for the file
        /// are looked up only when its original name is not empty, and then added with a resource
        /// format picked by their count. For example, two available operations, Reuse and Ignore,
        /// use toolTipOtherActions2 with both names. More than four leaves an empty format, so
        /// nothing is added, and none at all adds toolTipNoActions.
        /// </summary>
        private string GetToolTip(PluginOperationNode opNode)
        {
            string tips = GetOperationString(opNode.OperationType) + "\r\n";
            PluginOperationNode.FileOperationType[] availOps = null;
            if (opNode.OriginalFileName.Length > 0)
            {
                CopyContext context = RequestWrapper.GetCopyContextRequestWrapper(opNode.OriginalFileName, opNode.FileVersion.FileClass.ToString());
                availOps = RequestWrapper.GetAvailableOperationsRequestWrapper(context, opNode);
            }
            if (availOps != null && availOps.Length > 0)
            {
                String[] availStrings = new String[availOps.Length];
                int i = 0;
                foreach (PluginOperationNode.FileOperationType fot in availOps )
                {
                    availStrings[i++] = GetOperationString(fot);
                }
                string formatSubStr = String.Empty;
                switch (availStrings.Length)
                {
                    case 1:
                        formatSubStr = Resource.toolTipOtherActions1;
                        break;
                    case 2:
                        formatSubStr = Resource.toolTipOtherActions2;
                        break;
                    case 3:
                        formatSubStr = Resource.toolTipOtherActions3;
                        break;
                    case 4:
                        formatSubStr = Resource.toolTipOtherActions4;
                        break;
                    default:
                        break;
                }
                tips += String.Format(formatSubStr, availStrings);
            }
            else
            {
                tips += Resource.toolTipNoActions;
            }
            return tips;
        }

        /// <summary>
        /// Maps an operation to its display text; None and any unlisted value give an empty string.
        /// </summary>
        private string GetOperationString(PluginOperationNode.FileOperationType opType)
        {
            string rstString = string.Empty;
            switch (opType)
            {
                case PluginOperationNode.FileOperationType.CopyDesign:
                    rstString = Resource.copyFile;
                    break;
                case PluginOperationNode.FileOperationType.Reuse:
                    rstString = Resource.reuseFile;
                    break;
                case PluginOperationNode.FileOperationType.Replace:
                    rstString = Resource.replaceFile;
                    break;
                case PluginOperationNode.FileOperationType.Ignore:
                    rstString = Resource.excludeFile;
                    break;
                case PluginOperationNode.FileOperationType.None:
                default:
                    break;
            }
            return rstString;
        }

        #endregion

        #region PopPup menu Operation
        /// <summary>
        /// Applies to the operation, find/replace and set-project items only; the
        /// reuse-all-libraries and expand/collapse items keep their current visibility.
        /// </summary>
        private void SetMenuItemsVisibilityByNodeType(bool isFolderNode)
        {
            if (isFolderNode)
            {
                this.m_copyItem.Visibility = BarItemVisibility.Never;
                this.m_reuseItem.Visibility = BarItemVisibility.Never;
                this.m_ignoreItem.Visibility = BarItemVisibility.Never;
                this.m_replaceItem.Visibility = BarItemVisibility.Never;
                m_findText.Visibility = BarItemVisibility.Never;
                m_findNextText.Visibility = BarItemVisibility.Never;
                m_replaceText.Visibility = BarItemVisibility.Never;
                this.m_setProjectItem.Visibility = BarItemVisibility.Never;
            }
            else
            {
                this.m_copyItem.Visibility = BarItemVisibility.Always;
                this.m_reuseItem.Visibility = BarItemVisibility.Always;
                this.m_ignoreItem.Visibility = BarItemVisibility.Always;
                this.m_replaceItem.Visibility = BarItemVisibility.Always;
                m_findText.Visibility = BarItemVisibility.Always;
                m_findNextText.Visibility = BarItemVisibility.Always;
                m_replaceText.Visibility = BarItemVisibility.Always;
                this.m_setProjectItem.Visibility = BarItemVisibility.Always;
            }
        }
        #endregion

        #region TreeView Events

        /// <summary>
        /// Picks hover text by hit area: a column header shows its caption, the state image shows
        /// the original file's extension, the node image shows the operation tooltip, and a cell
        /// shows its value as text. Any other area gives empty text.
        /// </summary>
        private void m_treeView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point mousePos = new Point(e.X, e.Y);
            TreeListHitInfo hitInfo = m_treeView.CalcHitInfo(mousePos);
            PluginOperationNode opNode;
            string toolTipText = string.Empty;
            if (hitInfo.HitInfoType == HitInfoType.Column)
            {
                toolTipText = hitInfo.Column.Caption;
            }
            else if (hitInfo.HitInfoType == HitInfoType.StateImage)
            {
                opNode = hitInfo.Node.Tag as PluginOperationNode;
                if (opNode != null)                    
                    toolTipText = Path.GetExtension (opNode.OriginalFileName);                    
            }
            else if (hitInfo.HitInfoType == HitInfoType.SelectImage)
            {
                opNode = hitInfo.Node.Tag as PluginOperationNode;
                if (opNode != null)
                {
                    toolTipText = GetToolTip(opNode);
                }
            }
            else if (hitInfo.HitInfoType == HitInfoType.Cell)
            {
                object cellValue = hitInfo.Node.GetValue(hitInfo.Column);
                if (cellValue != null)
                    toolTipText = cellValue.ToString();
            }

            // Moving to a new non-null node or any different column resets the tip. Leaving the
            // rows for blank space sets both saved values to null and shows empty text, unless the
            // column was already null. Toggling Active off and on makes the new text appear
            // without leaving and re-entering the control.
            if ((hitInfo.Node != null && hitInfo.Node != m_prevToolTipNode) ||
                hitInfo.Column != m_prevToolTipColumn)
            {
                m_prevToolTipNode = hitInfo.Node;
                m_prevToolTipColumn = hitInfo.Column;
                m_toolTip.Active = false;
                m_toolTip.SetToolTip(m_treeView, toolTipText);
                m_toolTip.Active = true;
            }
        }

        /// <summary>
        /// Recomputes the arrow from the row's Tag each time the tree asks for a state image, so
        /// the icon follows the node's current OperationType even when SetItemStateIcon was not
        /// called. Untagged folder rows get no arrow.
        /// </summary>
        private void m_treeView_GetStateImage(object sender, GetStateImageEventArgs e)
        {            
            if (e.Node.Tag == null)
                return;
            PluginOperationNode opNode = e.Node.Tag as PluginOperationNode;
            switch (opNode.OperationType)
            {
                case PluginOperationNode.FileOperationType.CopyDesign:
                    e.Node.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.BlueArrow);
                    break;
                case PluginOperationNode.FileOperationType.Reuse:
                    e.Node.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.YellowArrow);
                    break;
                case PluginOperationNode.FileOperationType.Ignore:
                    e.Node.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.RedArrow);
                    break;
                case PluginOperationNode.FileOperationType.Replace:
                    e.Node.StateImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.GreenArrow);
                    break;
                case PluginOperationNode.FileOperationType.None:
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Clicks on untagged rows are ignored; for tagged rows the host receives the
        /// PluginOperationNode, not the tree row.
        /// </summary>
        private void m_treeView_StateImageClick(object sender, NodeClickEventArgs e)
        {
            if (e.Node.Tag == null)
                return;
            PluginOperationNode opNode = e.Node.Tag as PluginOperationNode;
            if (StateImageClick != null)
                StateImageClick(opNode);
        }
 
        /// <summary>
        /// After the host handles the edit, the state icon is reset because the handler may have
        /// changed the node's operation. Both steps happen only when a handler is attached.
        /// </summary>
        private void m_treeView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Node.Tag == null)
                return;
            if (CellValueChange != null)
            {
                CellValueChange(e);
                SetItemStateIcon(e.Node, e.Node.Tag as PluginOperationNode);
            }               
        }

        /// <summary>
        /// The host may set e.Cancel to stop the in-place editor for the focused cell.
        /// </summary>
        private void m_treeView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ShowingEditorEvent != null)
            {
                ShowingEditorEvent(e, m_treeView.FocusedNode, m_treeView.FocusedColumn);
            }
        }

        
        /// <summary>
        /// Shows the custom menu only for a plain right-click, with no modifier keys and the tree
        /// not busy editing or dragging, over a data cell. The menu is rebuilt for the clicked row
        /// each time.
        /// </summary>
        private void m_treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            TreeList tv = sender as TreeList;
            if (e.Button == MouseButtons.Right && Control.ModifierKeys == 0 && tv.State == TreeListState.Regular)
            {
                TreeListHitInfo hitInfo = tv.CalcHitInfo(new Point(e.X, e.Y));
                if (hitInfo.HitInfoType == HitInfoType.Cell)
                {
                    this.m_copyItem.ImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.BlueArrow);
                    this.m_replaceItem.ImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.GreenArrow);
                    this.m_reuseItem.ImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.YellowArrow);
                    this.m_ignoreItem.ImageIndex = FrameworkImagesExtensions.GetImageIndex(m_imageInfoList,
                        Framework.FrameworkImages.ImageIds16.RedArrow);

                    // Focus moves to the clicked cell first, because every menu handler acts on
                    // FocusedNode and the replace handler also relies on FocusedColumn.
                    tv.FocusedNode = hitInfo.Node;
                    tv.FocusedColumn = hitInfo.Column;
                    PluginOperationNode opNode = hitInfo.Node.Tag as PluginOperationNode;
                    if (opNode != null)
                    {
                        SetMenuItemsVisibilityByNodeType(false);
                        // Each operation item is enabled only if RequestWrapper reports that
                        // operation as supported for this node under the current CopyContext.
                        m_copyItem.Enabled = RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode,
                            PluginOperationNode.FileOperationType.CopyDesign, true);
                        m_reuseItem.Enabled = RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode,
                            PluginOperationNode.FileOperationType.Reuse, true);
                        m_replaceItem.Enabled = RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode,
                            PluginOperationNode.FileOperationType.Replace, true);
                        m_ignoreItem.Enabled = RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode,
                            PluginOperationNode.FileOperationType.Ignore, true);
                        // A fresh visited set for each right-click means files reached on an
                        // earlier click are checked again.
                        HashSet<long> processedFiles = new HashSet<long>();
                        this.m_reuseAllLibItem.Enabled = IsNotReuseLibraryNodeExist(opNode, ref processedFiles);
                        // The set-project item is shown only for project files and uses the file's
                        // own icon.
                        if (RequestWrapper.IsProjectFileRequestWrapper(CopyContext, opNode.OriginalFileName))
                        {
                            m_setProjectItem.ImageIndex = GetImageIndexFromFileVersion(opNode.FileVersion);
                            m_setProjectItem.Visibility = BarItemVisibility.Always;
                        }
                        else
                        {
                            m_setProjectItem.Visibility = BarItemVisibility.Never;
                        }
                        // AbsoluteIndex follows the column order in InitializeComponent. Text
                        // replace is offered only for the new-name and vault-folder columns, and
                        // only if Copy or Replace is supported; on name, revision and status it is
                        // hidden.
                        switch (hitInfo.Column.AbsoluteIndex)
                        {
                            case 0: // name
                            case 1: // version
                            case 4: // status
                                this.m_replaceText.Enabled = false;
                                this.m_replaceText.Visibility = BarItemVisibility.Never;
                                break;
                            case 2: // new name
                            case 3: // vault folder
                                this.m_replaceText.Visibility = BarItemVisibility.Always;
                                if (
                                    RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.CopyDesign, true)
                                    || RequestWrapper.IsOperationSupportedRequestWrapper(CopyContext, opNode, PluginOperationNode.FileOperationType.Replace, true)
                                )
                                    this.m_replaceText.Enabled = true;
                                else
                                    this.m_replaceText.Enabled = false;
                                break;
                            default: break;
                        }
                    }
                    else
                    {
                        // An untagged row is treated as a folder, so operation, find/replace and
                        // set-project items are hidden.
                        SetMenuItemsVisibilityByNodeType(true);
                    }
                    // Expand/collapse enablement is checked only while the items are visible, that
                    // is, unless HideExpandCollapseCommand was called.
                    if (this.m_expandItem.Visibility == BarItemVisibility.Always)
                    {
                        this.m_expandItem.Enabled = TreeContextMenuUtils.ExpandAllEnable (hitInfo.Node);
                        this.m_collapseAllItem.Enabled = TreeContextMenuUtils.CollapseAllEnable (hitInfo.Node);
                    }
                    m_popupMenu.ShowPopup(Control.MousePosition);
                }
            }
        }
        /// <summary>
        /// Searches depth first through ChildDependencies and returns true if this node or any
        /// descendant is a library file, as RequestWrapper judges it, whose operation is not Reuse.
        /// The visited set is keyed by EntityIterationId, so a cycle such as A to B to A returns
        /// false on the second visit to A instead of recursing forever.
        /// </summary>
        private bool IsNotReuseLibraryNodeExist(PluginOperationNode opNode, ref HashSet<long> processedFiles)
        {
            // To avoid cyclic recursions, we keep a list of processed files.
            if(processedFiles.Contains(opNode.FileVersion.EntityIterationId))
            {
                return false;
            }
            processedFiles.Add(opNode.FileVersion.EntityIterationId);
            if (opNode.OperationType != PluginOperationNode.FileOperationType.Reuse
                && RequestWrapper.IsLibraryFileRequestWrapper(CopyContext, opNode))
            {
                return true;
            }
            else
            {
                foreach (PluginVersionDependency child in opNode.ChildDependencies)
                {
                    if (IsNotReuseLibraryNodeExist(child.OperationNode, ref processedFiles))
                        return true;
                }
            }
            return false;
        }
        #endregion

        private void m_treeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (FocusedNodeChangedEvent != null)
                FocusedNodeChangedEvent(e);
        }

        #region popupmenu Event
        private void m_findText_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            FindReplace(m_treeView, false, false);
        }

        private void m_findNextText_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            FindReplace(m_treeView, true, false);
        }

        private void m_replaceText_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            FindReplace(m_treeView, false, true);
        }

        /// <summary>
        /// SetState and the other operation items all pass the focused row, which the right-click
        /// handler set to the clicked row.
        /// </summary>
        private void m_copyItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetState(m_treeView.FocusedNode, PluginOperationNode.FileOperationType.CopyDesign);
        }

        private void m_replaceItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetState(m_treeView.FocusedNode, PluginOperationNode.FileOperationType.Replace);
        }

        private void m_reuseItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetState(m_treeView.FocusedNode, PluginOperationNode.FileOperationType.Reuse);
        }

        private void m_ignoreItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetState(m_treeView.FocusedNode, PluginOperationNode.FileOperationType.Ignore);
        }

        /// <summary>
        /// The host decides which child libraries to switch to Reuse starting from the focused row.
        /// </summary>
        private void m_reuseAllLibItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if(SetChildLibReuse != null)
            {
                SetChildLibReuse(m_treeView.FocusedNode);
            }
        }
        private void m_collapseAllItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            TreeContextMenuUtils.CollapseAll(m_treeView.FocusedNode);
        }

        /// <summary>
        /// The flag and counter are reset in finally, so a failure during expansion cannot leave
        /// the node limit active for later single-node expansions.
        /// </summary>
        private void m_expandAllItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                m_bInExpandAll = true; 
                m_expandAllNodeCount = 0;
                TreeContextMenuUtils.ExpandAll(this.m_treeView.FocusedNode);
            }
            finally
            {
                m_bInExpandAll = false; 
                m_expandAllNodeCount = 0;
            }
        }
        /// <summary>
        /// A row with no first child is treated as not yet populated and gets its children built
        /// here. During Expand All, once the counter exceeds the threshold, such rows are refused.
        /// For example, with the default of 5000, a count of 5001 stops further lazy rows, while
        /// rows that already have children still expand.
        /// </summary>
        private void m_treeView_OnBeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
        {
            if (e.Node.FirstNode == null) // Dummy node placeholder
            {
                if (m_bInExpandAll && m_expandAllNodeCount > m_expandAllNodeThreshold)
                {
                    e.CanExpand = false;
                }
                else
                {
                    CreateChildNodes(e.Node);
                }
            }
        }

        /// <summary>
        /// The default does nothing. Derived classes fill parentNode here, and it runs on every
        /// expansion of a row that still has no children.
        /// </summary>
        protected virtual void CreateChildNodes(TreeListNode parentNode)
        {
        }
        #endregion

        private void m_treeView_GetCustomNodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            SetCellStyleEvent(e);
        }

        /// <summary>
        /// Handles the button of the new-name editor. After the host reacts, the focused row's
        /// state icon is refreshed because the operation may have changed.
        /// </summary>
        private void m_repositoryItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if(RepositoryButtonClickEvent != null)
            {
                RepositoryButtonClickEvent(e, m_treeView.FocusedNode);

                SetItemStateIcon(m_treeView.FocusedNode, m_treeView.FocusedNode.Tag as PluginOperationNode);                
            }
            
        }

        /// <summary>
        /// Handles the button of the vault-folder editor and passes the focused row and column.
        /// </summary>
        private void repositoryItemButtonEdit1_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            RepositoryButton1ClickEvent(e, m_treeView.FocusedNode, m_treeView.FocusedColumn);
        }

        private void m_setProjectItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetProjectFile(m_treeView.FocusedNode);
        }

        /// <summary>
        /// Reapplies the common appearance font after a system colour change.
        /// </summary>
        private void VaultActionTreePlugin_SystemColorsChanged(object sender, System.EventArgs e)
        {
            CommonLookAndFeel.SetAppearanceFont(m_treeView.Appearance);            
        }

        /// <summary>
        /// Changes only the TreeList's built-in menu for column headers by removing the entry at
        /// position 2; built-in menus for other areas are left as they are.
        /// </summary>
        private void m_treeView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            TreeListHitInfo hitInfo = m_treeView.CalcHitInfo(e.Point);
            if (hitInfo.HitInfoType == HitInfoType.Column)
            {
                e.Menu.Items.RemoveAt(2);
            }
        }
    }
}
