// Stand-in for the UI control library: tree list nodes, columns, options, hit info and event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Empty, Cell, Column, ColumnEdge, ColumnPanel, Button, StateImage, SelectImage, NodeCheckBox, RowIndicator, Row, RowIndent, VScrollBar, HScrollBar, Check = NodeCheckBox }
    public enum ScrollVisibility { Never, Always, Auto }
    public enum LineStyle { None, Percent50, Dark, Solid, Light, Wide, Large }
    public enum TreeListState { Regular, Editing, NodePressed, ColumnDragging, ColumnSizing, NodeDragging, Design }
    public enum NodeChangeTypeEnum { Add, Remove, Expanded, Collapsed, ImageIndex, SelectImageIndex, StateImageIndex, Tag, CheckedState, HasChildren, Visible, MoveNode, Data, User1 }
    public enum DefaultNodeCheckBoxStyle { Default, Check, Radio }
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
    public enum TreeListMenuType { User, Column, Node, Summary }

    public class TreeListOptionsView
    {
        internal Action Changed;
        bool showColumns = true, showIndicator = true, showHorz = true, showVert = true, autoWidth = true, showCheckBoxes, showButtons = true;
        public bool ShowColumns { get => showColumns; set { showColumns = value; Changed?.Invoke(); } }
        public bool ShowIndicator { get => showIndicator; set { showIndicator = value; Changed?.Invoke(); } }
        public bool ShowHorzLines { get => showHorz; set { showHorz = value; Changed?.Invoke(); } }
        public bool ShowVertLines { get => showVert; set { showVert = value; Changed?.Invoke(); } }
        public bool AutoWidth { get => autoWidth; set { autoWidth = value; Changed?.Invoke(); } }
        /// <summary>Check boxes show when switched on or when a check box style is chosen.</summary>
        public bool ShowCheckBoxes { get => showCheckBoxes || checkBoxStyle != DefaultNodeCheckBoxStyle.Default; set { showCheckBoxes = value; Changed?.Invoke(); } }
        public bool ShowButtons { get => showButtons; set { showButtons = value; Changed?.Invoke(); } }
        /// <summary>
        /// Changing this option raises no Changed in this stub, so the tree is not told, unlike the
        /// library, where a change to an option makes the control update; the same holds for every
        /// option here that is a plain auto-property.
        /// </summary>
        public bool ShowRoot { get; set; } = true;
        public bool ShowIndentAsRowStyle { get; set; }
        public bool AutoCalcPreviewLineCount { get; set; }
        public bool ShowPreview { get; set; }
        public bool ShowSummaryFooter { get; set; }
        public bool ShowFocusedFrame { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        DefaultNodeCheckBoxStyle checkBoxStyle;
        public DefaultNodeCheckBoxStyle CheckBoxStyle { get => checkBoxStyle; set { checkBoxStyle = value; Changed?.Invoke(); } }
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
        public ShowButtonModeEnum ShowButtonMode { get; set; }
    }

    public class TreeListOptionsBehavior
    {
        internal Action Changed;
        bool editable = true, readOnly;
        public bool Editable { get => editable; set { editable = value; Changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(); } }
        public bool DragNodes { get; set; }
        public bool ResizeNodes { get; set; } = true;
        public bool ShowToolTips { get; set; } = true;
        public bool AutoChangeParent { get; set; } = true;
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool CloseEditorOnLostFocus { get; set; } = true;
        public bool KeepSelectedOnClick { get; set; } = true;
        public bool ImmediateEditor { get; set; } = true;
        public bool AllowRecursiveNodeChecking { get; set; }
        public bool AllowIndeterminateCheckState { get; set; }
        public bool EnableFiltering { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool PopulateServiceColumns { get; set; }
        public bool ExpandNodesOnIncrementalSearch { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool UseTabKey { get; set; }
        public bool ResizeRowHeaders { get; set; }
        public bool SmartMouseHover { get; set; } = true;
        public EditorShowMode EditorShowMode { get; set; }
    }

    public class TreeListOptionsSelection
    {
        internal Action Changed;
        bool multi;
        public bool MultiSelect { get => multi; set { multi = value; Changed?.Invoke(); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool InvertSelection { get; set; }
        public bool UseIndicatorForSelection { get; set; }
        public bool SelectNodesOnRightClick { get; set; }
    }

    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableNodeMenu { get; set; } = true;
        public bool ShowExpandCollapseItems { get; set; } = true;
        public bool ShowAutoFilterRowItem { get; set; } = true;
    }

    public class TreeListOptionsNavigation
    {
        public bool UseTabKey { get; set; }
        public bool MoveOnEdit { get; set; } = true;
        public bool AutoMoveRowFocus { get; set; }
        public bool AutoFocusNewNode { get; set; }
        public bool EnterMovesNextColumn { get; set; }
    }

    public class TreeListOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
    }

    public class TreeListOptionsPrint
    {
        public bool PrintPageHeader { get; set; } = true;
        public bool PrintTree { get; set; } = true;
    }

    public class TreeListAppearanceCollection : IEnumerable<AppearanceObject>
    {
        readonly List<AppearanceObject> all = new List<AppearanceObject>();
        AppearanceObject Make(string n) { var a = new AppearanceObject(n); all.Add(a); return a; }
        public TreeListAppearanceCollection()
        {
            Row = Make("Row"); FocusedRow = Make("FocusedRow"); FocusedCell = Make("FocusedCell"); SelectedRow = Make("SelectedRow");
            HeaderPanel = Make("HeaderPanel"); Empty = Make("Empty"); EvenRow = Make("EvenRow"); OddRow = Make("OddRow");
            TreeLine = Make("TreeLine"); HideSelectionRow = Make("HideSelectionRow"); Preview = Make("Preview");
        }
        public AppearanceObject Row { get; } public AppearanceObject FocusedRow { get; } public AppearanceObject FocusedCell { get; }
        public AppearanceObject SelectedRow { get; } public AppearanceObject HeaderPanel { get; } public AppearanceObject Empty { get; }
        public AppearanceObject EvenRow { get; } public AppearanceObject OddRow { get; } public AppearanceObject TreeLine { get; }
        public AppearanceObject HideSelectionRow { get; } public AppearanceObject Preview { get; }
        public void Reset() { foreach (var a in all) a.Reset(); }
        public IEnumerator<AppearanceObject> GetEnumerator() => all.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => all.GetEnumerator();
    }

    /// <summary>What is under a point of a tree list.</summary>
    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; set; }
        public TreeListNode Node { get; set; }
        public TreeListColumn Column { get; set; }
        public Point MousePoint { get; set; }
        public bool InRow => Node != null;
        public bool InRowCell => HitInfoType == HitInfoType.Cell;
        public bool InColumn => HitInfoType == HitInfoType.Column;
    }

    /// <summary>The selected nodes of a tree list.</summary>
    public class TreeListMultiSelection : IList, IEnumerable<TreeListNode>
    {
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        object IList.this[int index] { get => this[index]; set { } }
        int IList.Add(object value) { if (value is TreeListNode n) Add(n); return Count - 1; }
        bool IList.Contains(object value) => value is TreeListNode n && Contains(n);
        int IList.IndexOf(object value) => value is TreeListNode n ? Items.IndexOf(n) : -1;
        void IList.Insert(int index, object value) { if (value is TreeListNode n) Add(n); }
        void IList.Remove(object value) { if (value is TreeListNode n) Remove(n); }
        void IList.RemoveAt(int index) => Remove(this[index]);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        readonly TreeList tree;
        internal TreeListMultiSelection(TreeList tree) { this.tree = tree; }
        List<TreeListNode> Items => tree.SelectedNodeList();
        public int Count => Items.Count;
        public TreeListNode this[int index] => Items[index];
        public void Add(TreeListNode node) => tree.SetNodeSelected(node, true);
        public void Add(IEnumerable<TreeListNode> nodes) { foreach (var n in nodes) Add(n); }
        public void Remove(TreeListNode node) => tree.SetNodeSelected(node, false);
        public void Clear() => tree.ClearNodeSelection();
        /// <summary>Makes exactly these nodes selected.</summary>
        public void Set(IEnumerable<TreeListNode> nodes) { Clear(); foreach (var n in nodes) Add(n); }
        public void Set(TreeListNode node) { Clear(); Add(node); }
        public bool Contains(TreeListNode node) => Items.Contains(node);
        public IEnumerator<TreeListNode> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; }
        public TreeListColumn Column { get; }
        public object Value { get; }
        public bool ChangedByUser { get; set; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
        public bool CanExpand { get; set; } = true;
    }
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public class BeforeCollapseEventArgs : NodeEventArgs
    {
        public BeforeCollapseEventArgs(TreeListNode node) : base(node) { }
        public bool CanCollapse { get; set; } = true;
    }
    public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

    public class CheckNodeEventArgs : NodeEventArgs
    {
        public CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) { PrevState = prevState; State = state; }
        public CheckState PrevState { get; }
        public CheckState State { get; set; }
        public bool CanCheck { get; set; } = true;
    }
    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

    public class NodeChangedEventArgs : NodeEventArgs
    {
        public NodeChangedEventArgs(TreeListNode node, NodeChangeTypeEnum changeType) : base(node) { ChangeType = changeType; }
        public NodeChangeTypeEnum ChangeType { get; }
    }
    public delegate void NodeChangedEventHandler(object sender, NodeChangedEventArgs e);

    public class NodeClickEventArgs : NodeEventArgs
    {
        public NodeClickEventArgs(TreeListNode node, Point point) : base(node) { Point = point; }
        public Point Point { get; }
    }
    public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);

    public class GetStateImageEventArgs : NodeEventArgs
    {
        public GetStateImageEventArgs(TreeListNode node, int imageIndex) : base(node) { NodeImageIndex = imageIndex; }
        public int NodeImageIndex { get; set; }
    }
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class GetSelectImageEventArgs : GetStateImageEventArgs
    {
        public GetSelectImageEventArgs(TreeListNode node, int imageIndex, bool focused) : base(node, imageIndex) { FocusedNode = focused; }
        public bool FocusedNode { get; }
    }
    public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public class CustomDrawEventArgsBase : EventArgs
    {
        public CustomDrawEventArgsBase(Graphics g, Rectangle bounds, AppearanceObject appearance) { Graphics = g; Bounds = bounds; Appearance = appearance; }
        public Graphics Graphics { get; }
        /// <summary>
        /// In this stub each read wraps Graphics in a new GraphicsCache, unlike the library, where
        /// Cache gives the cache the control is drawing with.
        /// </summary>
        public DevExpress.Utils.Drawing.GraphicsCache Cache => new DevExpress.Utils.Drawing.GraphicsCache(Graphics);
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }

    public class CustomDrawColumnHeaderEventArgs : CustomDrawEventArgsBase
    {
        public CustomDrawColumnHeaderEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, TreeListColumn column, DevExpress.Utils.Drawing.ObjectPainter painter, DevExpress.Utils.Drawing.ObjectInfoArgs info)
            : base(g, bounds, appearance) { Column = column; Painter = painter; Info = info; }
        public TreeListColumn Column { get; }
        public DevExpress.Utils.Drawing.ObjectPainter Painter { get; }
        public DevExpress.Utils.Drawing.ObjectInfoArgs Info { get; }
        public void DefaultDraw() { Painter.DrawObject(Info); Handled = true; }
    }
    public delegate void CustomDrawColumnHeaderEventHandler(object sender, CustomDrawColumnHeaderEventArgs e);

    public class CustomDrawEmptyAreaEventArgs : CustomDrawEventArgsBase
    {
        public CustomDrawEmptyAreaEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance) : base(g, bounds, appearance) { }
    }
    public delegate void CustomDrawEmptyAreaEventHandler(object sender, CustomDrawEmptyAreaEventArgs e);

    public class CustomDrawNodeCellEventArgs : CustomDrawEventArgsBase
    {
        public CustomDrawNodeCellEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column, object cellValue, string cellText)
            : base(g, bounds, appearance) { Node = node; Column = column; CellValue = cellValue; CellText = cellText; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public object CellValue { get; }
        public string CellText { get; set; }
        public bool Focused { get; set; }
    }
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class CustomDrawNodeCheckBoxEventArgs : CustomDrawEventArgsBase
    {
        public CustomDrawNodeCheckBoxEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, TreeListNode node) : base(g, bounds, appearance) { Node = node; }
        public TreeListNode Node { get; }
    }
    public delegate void CustomDrawNodeCheckBoxEventHandler(object sender, CustomDrawNodeCheckBoxEventArgs e);

    public class CustomDrawRowEventArgs : CustomDrawEventArgsBase
    {
        public CustomDrawRowEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, TreeListNode node) : base(g, bounds, appearance) { Node = node; }
        public TreeListNode Node { get; }
    }
    public delegate void CustomDrawRowEventHandler(object sender, CustomDrawRowEventArgs e);

    public class CompareNodeValuesEventArgs : EventArgs
    {
        public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, object value1, object value2, TreeListColumn column, SortOrder order, int result)
        { Node1 = node1; Node2 = node2; NodeValue1 = value1; NodeValue2 = value2; Column = column; SortOrder = order; Result = result; }
        public TreeListNode Node1 { get; }
        public TreeListNode Node2 { get; }
        public object NodeValue1 { get; }
        public object NodeValue2 { get; }
        public TreeListColumn Column { get; }
        public SortOrder SortOrder { get; }
        public int Result { get; set; }
    }
    public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

    public class ValidateNodeEventArgs : NodeEventArgs
    {
        public ValidateNodeEventArgs(TreeListNode node) : base(node) { }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }
    public delegate void ValidateNodeEventHandler(object sender, ValidateNodeEventArgs e);

    public class InvalidNodeExceptionEventArgs : EventArgs
    {
        public InvalidNodeExceptionEventArgs(TreeListNode node, string errorText) { Node = node; ErrorText = errorText; }
        public TreeListNode Node { get; }
        public string ErrorText { get; set; }
        public ExceptionMode ExceptionMode { get; set; } = ExceptionMode.DisplayError;
        public string WindowCaption { get; set; } = "";
    }
    public delegate void InvalidNodeExceptionEventHandler(object sender, InvalidNodeExceptionEventArgs e);

    public class BeforeDragNodeEventArgs : NodeEventArgs
    {
        public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { }
        public bool CanDrag { get; set; } = true;
    }
    public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);

    /// <summary>A tree list's built-in menu.</summary>
    public class TreeListMenu : DXPopupMenu
    {
        public TreeListMenu(TreeList tree) { TreeList = tree; }
        public TreeList TreeList { get; }
    }

    public class TreeListMenuEventArgs : EventArgs
    {
        public TreeListMenuEventArgs(TreeListMenu menu, TreeListMenuType menuType, TreeListHitInfo hitInfo, Point point) { Menu = menu; MenuType = menuType; HitInfo = hitInfo; Point = point; }
        public TreeListMenu Menu { get; set; }
        public TreeListMenuType MenuType { get; }
        public TreeListHitInfo HitInfo { get; }
        public Point Point { get; set; }
        public bool Allow { get; set; } = true;
    }
    public delegate void TreeListMenuEventHandler(object sender, TreeListMenuEventArgs e);

    public class PopupMenuShowingEventArgs : TreeListMenuEventArgs
    {
        public PopupMenuShowingEventArgs(TreeListMenu menu, TreeListMenuType menuType, TreeListHitInfo hitInfo, Point point) : base(menu, menuType, hitInfo, point) { }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    /// <summary>An action run on nodes by TreeListNodesIterator.</summary>
    public abstract class TreeListOperation
    {
        public abstract void Execute(DevExpress.XtraTreeList.Nodes.TreeListNode node);
        public virtual bool NeedsVisitChildren(DevExpress.XtraTreeList.Nodes.TreeListNode node) => true;
    }

    /// <summary>Walks all nodes of a tree list, parents before children.</summary>
    public class TreeListNodesIterator
    {
        readonly DevExpress.XtraTreeList.TreeList tree;
        public TreeListNodesIterator(DevExpress.XtraTreeList.TreeList tree) { this.tree = tree; }
        public IEnumerable<DevExpress.XtraTreeList.Nodes.TreeListNode> All => tree.GetNodeList();
        public void DoOperation(TreeListOperation op) { Walk(tree.Nodes, op); }
        void Walk(DevExpress.XtraTreeList.Nodes.TreeListNodes nodes, TreeListOperation op) { foreach (var n in nodes) { op.Execute(n); if (op.NeedsVisitChildren(n)) Walk(n.Nodes, op); } }
        public void DoOperation(Action<DevExpress.XtraTreeList.Nodes.TreeListNode> action) { foreach (var n in tree.GetNodeList()) action(n); }
    }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>Row layout of a tree list as drawn.</summary>
    public class TreeListViewInfo
    {
        public List<RowInfo> RowsInfo { get; } = new List<RowInfo>();
        public Size BorderSize { get; set; }
    }
    public class RowInfo : DevExpress.Utils.Drawing.GraphicsInfoArgs
    {
        public DevExpress.XtraTreeList.Nodes.TreeListNode Node { get; set; }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        internal Action Changed;
        bool allowEdit = true, readOnly, showCaption = true, allowSize = true, fixedWidth, allowSort = true;
        public bool AllowEdit { get => allowEdit; set { allowEdit = value; Changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(); } }
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get => allowSize; set { allowSize = value; Changed?.Invoke(); } }
        public bool FixedWidth { get => fixedWidth; set { fixedWidth = value; Changed?.Invoke(); } }
        public bool AllowSort { get => allowSort; set { allowSort = value; Changed?.Invoke(); } }
        public bool ShowCaption { get => showCaption; set { showCaption = value; Changed?.Invoke(); } }
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool TabStop { get; set; } = true;
    }

    /// <summary>A column of a tree list.</summary>
    public class TreeListColumn : Component
    {
        string fieldName = "", caption;
        bool visible;
        int visibleIndex = -1, width = 75, minWidth = 20;
        RepositoryItem columnEdit;
        SortOrder sortOrder;
        public TreeListColumn()
        {
            OptionsColumn.Changed = () => TreeList?.OnColumnChanged(true);
            AppearanceCell.Changed += (s, e) => TreeList?.OnColumnChanged(false);
            AppearanceHeader.Changed += (s, e) => TreeList?.OnColumnChanged(false);
        }
        public TreeList TreeList { get; internal set; }
        public string Name { get; set; } = "";
        public string FieldName { get => fieldName; set { fieldName = value ?? ""; TreeList?.OnColumnChanged(true); } }
        public string Caption { get => caption ?? ""; set { caption = value; TreeList?.OnColumnChanged(true); } }
        public string GetCaption() => string.IsNullOrEmpty(caption) ? fieldName : caption;
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public int AbsoluteIndex => TreeList?.Columns.IndexOf(this) ?? -1;
        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                if (value) visibleIndex = TreeList != null ? TreeList.VisibleColumns.Count : (visibleIndex < 0 ? int.MaxValue : visibleIndex);
                else visibleIndex = -1;
                visible = value;
                TreeList?.OnColumnChanged(true);
            }
        }
        public int VisibleIndex
        {
            get => visible ? (TreeList?.VisibleColumns.IndexOf(this) ?? visibleIndex) : -1;
            set { visible = value >= 0; visibleIndex = value; TreeList?.MoveColumn(this, value); }
        }
        internal int RawVisibleIndex { get => visibleIndex; set => visibleIndex = value; }
        public int Width { get => width; set { width = value; TreeList?.OnColumnChanged(false); } }
        public int MinWidth { get => minWidth; set { minWidth = value; TreeList?.OnColumnChanged(false); } }
        public int VisibleWidth => TreeList?.GetColumnWidth(this) ?? width;
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; TreeList?.OnColumnChanged(true); } }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public DevExpress.XtraGrid.Columns.OptionsColumnFilter OptionsFilter { get; } = new DevExpress.XtraGrid.Columns.OptionsColumnFilter();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public DevExpress.XtraGrid.Columns.FormatInfo Format { get; } = new DevExpress.XtraGrid.Columns.FormatInfo();
        public SortOrder SortOrder { get => sortOrder; set { if (sortOrder == value) return; sortOrder = value; TreeList?.OnSortChanged(this); } }
        internal void SortOrderQuiet(SortOrder o) => sortOrder = o;
        public int SortIndex { get; set; } = -1;
        public int ImageIndex { get; set; } = -1;
        public StringAlignment ImageAlignment { get; set; }
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public Type ColumnType => TreeList?.GetColumnType(this) ?? typeof(object);
        public void BestFit() => TreeList?.BestFit(this);
        public override string ToString() => GetCaption();
    }

    public class TreeListColumnCollection : System.Collections.ObjectModel.Collection<TreeListColumn>
    {
        readonly TreeList tree;
        public TreeListColumnCollection(TreeList tree) { this.tree = tree; }
        public TreeListColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public TreeListColumn ColumnByFieldName(string fieldName) { foreach (var c in this) if (c.FieldName == fieldName) return c; return null; }
        public TreeListColumn ColumnByName(string name) { foreach (var c in this) if (c.Name == name) return c; return null; }
        public void AddRange(TreeListColumn[] columns) { tree.BeginUpdate(); try { foreach (var c in columns) Add(c); } finally { tree.EndUpdate(); } }
        public TreeListColumn Add() { var c = new TreeListColumn(); Add(c); return c; }
        public TreeListColumn AddField(string fieldName) { var c = new TreeListColumn { FieldName = fieldName }; Add(c); return c; }
        public TreeListColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; return c; }
        protected override void InsertItem(int index, TreeListColumn item) { base.InsertItem(index, item); item.TreeList = tree; if (item.Visible && item.RawVisibleIndex < 0) item.RawVisibleIndex = int.MaxValue; tree.OnColumnChanged(true); }
        protected override void RemoveItem(int index) { this[index].TreeList = null; base.RemoveItem(index); tree.OnColumnChanged(true); }
        protected override void ClearItems() { foreach (var c in this) c.TreeList = null; base.ClearItems(); tree.OnColumnChanged(true); }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node of a tree list: values per column (or a bound row), children, check and image state.</summary>
    public class TreeListNode
    {
        static int nextId;
        object[] values = new object[0];
        bool expanded, isChecked;
        CheckState checkState;
        object tag;
        int imageIndex = -1, selectImageIndex = -1, stateImageIndex = -1;
        internal TreeListNode(TreeList tree, TreeListNode parent) { TreeList = tree; ParentNode = parent; Nodes = new TreeListNodes(tree, this); Id = nextId++; }
        public TreeList TreeList { get; internal set; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; }
        public TreeListNodes Owner => ParentNode?.Nodes ?? TreeList?.Nodes;
        public int Id { get; }
        /// <summary>The data source row in bound mode.</summary>
        internal object DataRow { get; set; }
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
        public TreeListNode RootNode => ParentNode == null ? this : ParentNode.RootNode;
        public bool HasChildren { get => Nodes.Count > 0 || hasChildrenFlag; set { hasChildrenFlag = value; TreeList?.OnStructureChanged(); } }
        bool hasChildrenFlag;
        public bool HasAsParent(TreeListNode node) { for (var p = ParentNode; p != null; p = p.ParentNode) if (p == node) return true; return false; }
        public object Tag { get => tag; set { tag = value; TreeList?.RaiseNodeChanged(this, DevExpress.XtraTreeList.NodeChangeTypeEnum.Tag); } }
        /// <summary>
        /// Setting this calls nothing on the tree in this stub, unlike the library, where hiding a
        /// node makes the tree list stop showing it.
        /// </summary>
        public bool Visible { get; set; } = true;
        public bool Selected { get => TreeList?.Selection.Contains(this) ?? false; set => TreeList?.SetNodeSelected(this, value); }
        public bool Focused => TreeList?.FocusedNode == this;
        public int ImageIndex { get => imageIndex; set { imageIndex = value; TreeList?.InvalidateNode(this); } }
        public int SelectImageIndex { get => selectImageIndex; set { selectImageIndex = value; TreeList?.InvalidateNode(this); } }
        public int StateImageIndex { get => stateImageIndex; set { stateImageIndex = value; TreeList?.InvalidateNode(this); } }

        /// <summary>Expanded state; changing it goes through BeforeExpand/BeforeCollapse.</summary>
        public bool Expanded
        {
            get => expanded;
            set { if (expanded != value) { if (TreeList != null) TreeList.SetExpanded(this, value); else expanded = value; } }
        }
        internal void SetExpandedRaw(bool v) => expanded = v;
        internal void SetTagRaw(object t) => tag = t;
        public void ExpandAll() { Expanded = true; foreach (var n in Nodes) n.ExpandAll(); }
        public void Expand() => Expanded = true;
        public void Collapse() => Expanded = false;
        /// <summary>Sorts the children by a column's values (and their children when recursive).</summary>
        public void Sort(TreeListColumn column, SortOrder order, bool recursive) => TreeList?.SortChildren(Nodes, column, order, recursive);
        public void CollapseAll() { foreach (var n in Nodes) n.CollapseAll(); Expanded = false; }
        public bool Checked { get => CheckState == CheckState.Checked; set => CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        public CheckState CheckState
        {
            get => TreeList?.BoundCheckState(this) ?? checkState;
            set
            {
                if (CheckState == value) return;
                checkState = value; isChecked = value == CheckState.Checked;
                TreeList?.SetBoundCheckState(this, value);
                TreeList?.InvalidateNode(this);
                TreeList?.RaiseNodeChanged(this, DevExpress.XtraTreeList.NodeChangeTypeEnum.CheckedState);
            }
        }
        internal void SetCheckStateRaw(CheckState s) { checkState = s; isChecked = s == CheckState.Checked; }

        internal object[] Values { get => values; set => values = value ?? new object[0]; }
        /// <summary>A cell value by column, absolute column index or field name.</summary>
        public object GetValue(object column) => TreeList?.GetNodeValue(this, column) ?? LocalValue(column);
        object LocalValue(object column) => column is int i && i >= 0 && i < values.Length ? values[i] : null;
        public void SetValue(object column, object value) { if (TreeList != null) TreeList.SetNodeValue(this, column, value); else if (column is int i) { EnsureSize(i + 1); values[i] = value; } }
        internal void EnsureSize(int n) { if (values.Length < n) Array.Resize(ref values, n); }
        public string GetDisplayText(object column) => TreeList?.GetNodeDisplayText(this, column) ?? Convert.ToString(GetValue(column));
        public object this[object column] { get => GetValue(column); set => SetValue(column, value); }

        public TreeListNode NextNode => Owner == null ? null : Owner.IndexOf(this) + 1 < Owner.Count ? Owner[Owner.IndexOf(this) + 1] : null;
        public TreeListNode PrevNode => Owner == null ? null : Owner.IndexOf(this) > 0 ? Owner[Owner.IndexOf(this) - 1] : null;
        public TreeListNode FirstNode => Nodes.FirstNode;
        public TreeListNode LastNode => Nodes.LastNode;
        public TreeListNode NextVisibleNode => TreeList?.NextVisible(this, 1);
        public TreeListNode PrevVisibleNode => TreeList?.NextVisible(this, -1);
        public int Index => Owner?.IndexOf(this) ?? -1;
        public void Remove() => TreeList?.DeleteNode(this);
        public override string ToString() => Convert.ToString(GetValue(0));
    }

    /// <summary>The children of a node (or the roots of a tree list).</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly List<TreeListNode> list = new List<TreeListNode>();
        internal TreeListNodes(TreeList tree, TreeListNode parent) { TreeList = tree; ParentNode = parent; }
        public TreeList TreeList { get; internal set; }
        public TreeListNode ParentNode { get; }
        public int Count => list.Count;
        public TreeListNode this[int index] => index >= 0 && index < list.Count ? list[index] : null;
        public TreeListNode FirstNode => list.Count > 0 ? list[0] : null;
        public TreeListNode LastNode => list.Count > 0 ? list[list.Count - 1] : null;
        public int IndexOf(TreeListNode node) => list.IndexOf(node);
        public bool Contains(TreeListNode node) => list.Contains(node);
        /// <summary>Appends a node with these values (object[] by column, or one value for the first column).</summary>
        public TreeListNode Add(object nodeData) => TreeList.AppendNode(nodeData, ParentNode);
        public void Remove(TreeListNode node) => TreeList?.DeleteNode(node);
        public void Clear() { foreach (var n in list.ToList()) TreeList?.DeleteNode(n); list.Clear(); }
        internal List<TreeListNode> List => list;
        public IEnumerator<TreeListNode> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}


