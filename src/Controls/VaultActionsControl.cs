/*
 * Hosts three views of the same operation data, a folder tree, a list and a uses view, each
 * switched in by its own radio button. OnLoad creates each view once outside design mode. It hands
 * each view the current CopyContext, pairs it with its button through AddView, and subscribes to
 * its events through AttachEvents. Each view event is then raised again through the matching
 * public event of this control, so a subscriber here hears from whichever view raised it.
 * OnModelDataChanged points every view already created back at this control as its ModelProvider,
 * and the view properties return null until OnLoad has run.
 */
using Connectivity.Request.Document.Currency.ExtensionHandler;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Controls
{
    public class VaultActionsControl : ExplorerViewControl
    {
        #region Private Member Variables

        private VaultActionFolderView m_folderView;
        private VaultActionListView m_listView;
        private VaultActionUsesView m_usesView;
        /// <summary>
        /// Created with the components container, so disposing that container in Dispose also
        /// disposes the tooltip.
        /// </summary>
        private System.Windows.Forms.ToolTip m_toolTip;

        private IContainer components;
        private RadioButton m_displayListButton;
        private RadioButton m_displayFolderButton;
        private RadioButton m_displayUsesButton;

        #endregion //Private Member Variables

        #region Public Event

        /// <summary>
        /// The delegate types below take the same parameters as the forwarding methods subscribed
        /// to the views' events, so arguments pass from a view to subscribers unchanged.
        /// </summary>
        public delegate void StateImageClickHandler(PluginOperationNode opNode);

        public event StateImageClickHandler StateImageClick;

        public delegate void SetStateHandler(TreeListNode node, PluginOperationNode.FileOperationType type);

        public event SetStateHandler SetState;

        public delegate void SetChildLibReuseHandler(TreeListNode node);

        public event SetChildLibReuseHandler SetChildLibReuse;

        public delegate void SetProjectFileHandler(TreeListNode node);

        public event SetProjectFileHandler SetProjectFile;

        public delegate void CellValueChangeHandler(CellValueChangedEventArgs e);

        public event CellValueChangeHandler CellValueChange;

        /// <summary>
        /// Subscribers get the very CancelEventArgs instance the view raised, so setting Cancel
        /// there is seen by that view.
        /// </summary>
        public delegate void ShowingEditorEventHandler(CancelEventArgs e, TreeListNode treeNode, TreeListColumn treeColumn);

        public event ShowingEditorEventHandler ShowingEditor;

        public delegate void FocusedNodeEventHandler(FocusedNodeChangedEventArgs e);

        public event FocusedNodeEventHandler FocusedNodeChanged;

        /// <summary>
        /// Subscribers get the same GetCustomNodeCellStyleEventArgs object the view raised, so
        /// changes made to it reach the view.
        /// </summary>
        public delegate void SetCellStyleEventHandler(GetCustomNodeCellStyleEventArgs e);

        public event SetCellStyleEventHandler SetCellStyle;

        public delegate void RepositoryButtonClickHandler(ButtonPressedEventArgs e, TreeListNode tn);

        public event RepositoryButtonClickHandler RepositoryButtonClick;

        public delegate void RepositoryButton1ClickHandler(ButtonPressedEventArgs e, TreeListNode tn, TreeListColumn column);

        public event RepositoryButton1ClickHandler RepositoryButton1Click;

        public delegate void FindReplaceHandler(TreeList treeList, bool findNext, bool replaceDialog);

        public event FindReplaceHandler FindReplace;

        #endregion //Public Event

        #region Constructors

        public VaultActionsControl()
        {
            InitializeComponent();
        }
        #endregion //Constructors

        #region Public Properties

        /// <summary>
        /// Copied into each view only when OnLoad creates it. Setting it after load does not reach
        /// views that already exist.
        /// </summary>
        public CopyContext CopyContext { get; set; }

        #endregion //Public Properties

        /// <summary>
        /// Reads the uses view, which exists only after OnLoad, so this property needs the control
        /// to have loaded first.
        /// </summary>
        public bool CircularReference
        {
            get
            {
                return m_usesView.CircularReference;

            }
        }

        #region Protected Methods
        protected override void OnLoad(EventArgs e)
        {
            // In the designer no views are created and the tooltip settings below are not applied;
            // only base.OnLoad runs.
            if (!this.DesignMode)
            {
                // The null checks make creating each view a one-time step even if OnLoad runs
                // again.
                if (m_folderView == null)
                {
                    this.m_displayFolderButton.Image = Document.Resource.FolderView_16;
                    this.m_toolTip.SetToolTip(this.m_displayFolderButton, Document.Resource.FileRelationshipControl_Tooltip_FolderView);

                    m_folderView = new VaultActionFolderView();
                    m_folderView.CopyContext = CopyContext;
                    // AddView, from the base class, pairs the view with its radio button.
                    AddView(this.m_displayFolderButton, m_folderView);
                    
                    AttachEvents(m_folderView);
                }

                if (m_listView == null)
                {
                    this.m_displayListButton.Image = Document.Resource.ListView_16;
                    this.m_toolTip.SetToolTip(this.m_displayListButton, Document.Resource.FileRelationshipControl_Tooltip_ListView);

                    m_listView = new VaultActionListView();
                    m_listView.CopyContext = CopyContext;
                    AddView(this.m_displayListButton, m_listView);
                    AttachEvents(m_listView);
                }

                if (m_usesView == null)
                {
                    this.m_displayUsesButton.Image = Document.Resource.UsesView_16;
                    this.m_toolTip.SetToolTip(this.m_displayUsesButton, Document.Resource.FileRelationshipControl_Tooltip_DesignView);

                    m_usesView = new VaultActionUsesView();
                    m_usesView.CopyContext = CopyContext;
                    AddView(this.m_displayUsesButton, m_usesView);
                    AttachEvents(m_usesView);
                }

                // ShowAlways lets the button tooltips appear even when the form is not active.
                // InitialDelay is in milliseconds, here 100.
                m_toolTip.ShowAlways = true;
                m_toolTip.InitialDelay = 100;
            }

            // The base OnLoad runs last, after all three views exist.
            base.OnLoad(e);
        }

        /// <summary>
        /// Subscribes this control to eleven events of one view. It is called once for each view,
        /// so every forwarding method below may receive events from any of the three.
        /// </summary>
        private void AttachEvents(VaultActionTreePlugin eventSource)
        {
            eventSource.StateImageClick += new VaultActionTreePlugin.StateImageClickHandler(StateImageClickEvent);
            eventSource.CellValueChange += new VaultActionTreePlugin.CellValueChangeHandler(CellValueChangeEvent);
            eventSource.ShowingEditorEvent += new VaultActionTreePlugin.ShowingEditorEventHandler(ShowingEditorEvent);
            eventSource.FocusedNodeChangedEvent += new VaultActionTreePlugin.FocusedNodeEventHandler(FocusedNodeChangedEvent);
            eventSource.SetState += new VaultActionTreePlugin.SetStateHandler(SetStateEvent);
            eventSource.SetChildLibReuse += new VaultActionTreePlugin.SetChildLibResueHandler(SetChildLibReuseEvent);
            eventSource.SetCellStyleEvent += new VaultActionTreePlugin.SetCellStyleEventHandler(SetCellStyleEvent);
            eventSource.RepositoryButtonClickEvent += eventSource_RepositoryButtonClickEvent;
            eventSource.RepositoryButton1ClickEvent += eventSource_RepositoryButton1ClickEvent;
            eventSource.FindReplace += eventSource_FindReplace;
            eventSource.SetProjectFile += eventSource_SetProjectFile;
        }

        /// <summary>
        /// Each forwarding method raises the matching public event only when it has subscribers;
        /// with none, the view's event goes no further.
        /// </summary>
        private void StateImageClickEvent(PluginOperationNode opNode)
        {
            if (StateImageClick != null)
            {
                StateImageClick(opNode);
            }
        }

        private void CellValueChangeEvent(CellValueChangedEventArgs e)
        {
            if (CellValueChange != null)
            {
                CellValueChange(e);
            }
        }

        private void ShowingEditorEvent(CancelEventArgs e, TreeListNode treeNode, TreeListColumn treeColumn)
        {
            if (ShowingEditor != null)
            {
                ShowingEditor(e, treeNode, treeColumn);
            }
        }

        private void FocusedNodeChangedEvent(FocusedNodeChangedEventArgs e)
        {
            if (FocusedNodeChanged != null)
            {
                FocusedNodeChanged(e);
            }
        }

        private void SetStateEvent(TreeListNode node, PluginOperationNode.FileOperationType type)
        {
            if (SetState != null)
            {
                SetState(node, type);
            }
        }

        private void SetChildLibReuseEvent(TreeListNode node)
        {
            if (SetChildLibReuse != null)
            {
                SetChildLibReuse(node);
            }
        }

        private void SetCellStyleEvent(GetCustomNodeCellStyleEventArgs e)
        {
            if (SetCellStyle != null)
            {
                SetCellStyle(e);
            }
        }

        private void eventSource_RepositoryButtonClickEvent(ButtonPressedEventArgs e, TreeListNode tn)
        {
            if (RepositoryButtonClick != null)
            {
                RepositoryButtonClick(e, tn);
            }
        }

        private void eventSource_RepositoryButton1ClickEvent(ButtonPressedEventArgs e, TreeListNode tn, TreeListColumn column)
        {
            if (RepositoryButton1Click != null)
            {
                RepositoryButton1Click(e, tn, column);
            }
        }

        private void eventSource_FindReplace(TreeList treeList, bool findNext, bool replaceDialog)
        {
            if (FindReplace != null)
            {
                FindReplace(treeList, findNext, replaceDialog);
            }
        }

        private void eventSource_SetProjectFile(TreeListNode node)
        {
            if (SetProjectFile != null)
            {
                SetProjectFile(node);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion //Protected Methods

        #region Private methods
        /// <summary>
        /// Designer-generated: creates the tooltip and the three view buttons, applies their layout
        /// from resources and adds them to Controls. The closing SetChildIndex calls each move a
        /// control to index 0, which leaves the uses button first, then the list button, the folder
        /// button and the status bar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VaultActionsControl));
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_displayFolderButton = new System.Windows.Forms.RadioButton();
            this.m_displayListButton = new System.Windows.Forms.RadioButton();
            this.m_displayUsesButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // m_viewStatusBar
            // 
            this.m_viewStatusBar.AutoEllipsis = true;
            resources.ApplyResources(this.m_viewStatusBar, "m_viewStatusBar");
            // 
            // m_displayFolderButton
            // 
            resources.ApplyResources(this.m_displayFolderButton, "m_displayFolderButton");
            this.m_displayFolderButton.Name = "m_displayFolderButton";
            // 
            // m_displayListButton
            // 
            resources.ApplyResources(this.m_displayListButton, "m_displayListButton");
            this.m_displayListButton.Name = "m_displayListButton";
            // 
            // m_displayUsesButton
            // 
            resources.ApplyResources(this.m_displayUsesButton, "m_displayUsesButton");
            this.m_displayUsesButton.Name = "m_displayUsesButton";
            // 
            // Control
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_displayUsesButton);
            this.Controls.Add(this.m_displayListButton);
            this.Controls.Add(this.m_displayFolderButton);
            resources.ApplyResources(this, "$this");
            this.Name = "VaultActionsControl";
            this.Controls.SetChildIndex(this.m_viewStatusBar, 0);
            this.Controls.SetChildIndex(this.m_displayFolderButton, 0);
            this.Controls.SetChildIndex(this.m_displayListButton, 0);
            this.Controls.SetChildIndex(this.m_displayUsesButton, 0);
            this.ResumeLayout(false);

        }
        #endregion //Private methods

        /// <summary>
        /// Null when nothing is selected or when the selected object is not a PluginOperationNode;
        /// setting it passes the value straight to the base SelectedObject.
        /// </summary>
        public PluginOperationNode SelectedNode 
        { 
            get 
            { 
                return base.SelectedObject as PluginOperationNode; 
            }
            set
            {
                base.SelectedObject = value; 
            }
        }

        /// <summary>
        /// The folder view; null until OnLoad creates it.
        /// </summary>
        public VaultActionTreePlugin TreeView
        {
            get
            {
                return m_folderView;
            }
        }

        public VaultActionTreePlugin ListView
        {
            get
            {
                return m_listView;
            }
        }

        public VaultActionTreePlugin UsesView
        {
            get
            {
                return m_usesView;
            }
        }

        /// <summary>
        /// The view whose button is checked: the folder, list or uses view (the uses view by
        /// default). Null until OnLoad has run.
        /// </summary>
        public VaultActionTreePlugin CurrentView
        {
            get
            {
                if (m_displayFolderButton.Checked)
                    return m_folderView;
                if (m_displayListButton.Checked)
                    return m_listView;
                return m_usesView;
            }
        }

        /// <summary>
        /// Passes the uses button and the given EventArgs to the base class's ViewButtonClick, then
        /// checks that button so CurrentView returns the uses view.
        /// </summary>
        public void LoadDefaultView(System.EventArgs e)
        {
            this.ViewButtonClick(this.m_displayUsesButton, e);
            this.m_displayUsesButton.Checked = true;
        }

        /// <summary>
        /// Views not yet created are skipped, and in design mode base.OnModelDataChanged is not
        /// called either. The folder view reads ModelProvider.ModelData in PopulateViewModel, so
        /// pointing it at this control gives it this control's data.
        /// </summary>
        protected override void OnModelDataChanged()
        {
            if (!this.DesignMode)
            {
                if (m_folderView != null)
                {
                    m_folderView.ModelProvider = this; //update the model to the latest version.
                }
                if (m_listView != null)
                {
                    m_listView.ModelProvider = this; //update the model to the latest version.
                }
                if (m_usesView != null)
                {
                    m_usesView.ModelProvider = this; //update the model to the latest version.
                }

                base.OnModelDataChanged();
            }
        }
    }
}
