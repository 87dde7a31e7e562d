// Stand-in for the UI control library: the tree list (nodes with column values, check boxes, images, editing) on a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Rows are the visible nodes (expanded parents), the first shown column draws indent, expand button,
    /// check box and images. Nodes are added unbound (AppendNode) or built from DataSource
    /// (ChildListFieldName, or KeyFieldName/ParentFieldName).
    /// </summary>
    public class TreeList : EditorContainer, ISupportInitialize
    {
        const int Indent = 18, Glyph = 16;
        readonly List<TreeListNode> rows = new List<TreeListNode>();
        readonly List<TreeListColumn> shown = new List<TreeListColumn>();
        bool columnsDirty = true, rowsDirty = true, rebuildPosted, building;
        int locks;
        object dataSource;
        PropertyDescriptorCollection props;
        TreeListNode prevFocused;
        Point dragStart = Point.Empty; TreeListNode dragNode;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            OptionsView.Changed = OptionsSelection.Changed = OptionsBehavior.Changed = () => ApplyOptions();
            base.SelectionChanged += (s, e) => { if (!building) SelectionChangedTree?.Invoke(this, EventArgs.Empty); };
            ApplyOptions();
        }
        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        public TreeListMultiSelection Selection { get; }
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsPrint OptionsPrint { get; } = new TreeListOptionsPrint();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public ViewStyleHashtable Styles { get; } = new ViewStyleHashtable();
        public object StateImageList { get; set; }
        public object SelectImageList { get; set; }
        public string ImageIndexFieldName { get; set; } = "ImageIndex";
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public string ChildListFieldName { get; set; } = "";
        public object RootValue { get; set; } = 0;
        public bool EnableDynamicLoading { get; set; } = true;
        public LineStyle TreeLineStyle { get; set; } = LineStyle.Percent50;
        public ScrollVisibility VertScrollVisibility { get => vsv; set { vsv = value; ScrollBars = ScrollBarsFor(); } }
        public ScrollVisibility HorzScrollVisibility { get => hsv; set { hsv = value; ScrollBars = ScrollBarsFor(); } }
        ScrollVisibility vsv = ScrollVisibility.Auto, hsv = ScrollVisibility.Auto;
        System.Windows.Forms.ScrollBars ScrollBarsFor() => vsv != ScrollVisibility.Never && hsv != ScrollVisibility.Never ? System.Windows.Forms.ScrollBars.Both : vsv != ScrollVisibility.Never ? System.Windows.Forms.ScrollBars.Vertical : hsv != ScrollVisibility.Never ? System.Windows.Forms.ScrollBars.Horizontal : System.Windows.Forms.ScrollBars.None;
        public ShowButtonModeEnum ShowButtonMode { get => OptionsView.ShowButtonMode; set => OptionsView.ShowButtonMode = value; }
        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
        {
            get => borderStyle;
            set { borderStyle = value; base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : value == DevExpress.XtraEditors.Controls.BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        DevExpress.XtraEditors.Controls.BorderStyles borderStyle;
        /// <summary>
        /// Only Regular or Editing is reported here, because State looks at nothing but IsEditing.
        /// The library's TreeListState also reports other states, such as column sizing, column
        /// dragging and node dragging, which this tree never returns.
        /// </summary>
        public TreeListState State => IsEditing ? TreeListState.Editing : TreeListState.Regular;
        public DevExpress.XtraTreeList.ViewInfo.TreeListViewInfo ViewInfo
        {
            get
            {
                EnsureRows();
                var vi = new DevExpress.XtraTreeList.ViewInfo.TreeListViewInfo { BorderSize = new Size(2, 2) };
                for (int i = 0; i < rows.Count; i++) vi.RowsInfo.Add(new DevExpress.XtraTreeList.ViewInfo.RowInfo { Node = rows[i], Bounds = GetRowDisplayRectangle(i, false).IsEmpty ? new Rectangle(0, 0, Width, RowTemplate.Height) : GetRowDisplayRectangle(i, false) });
                return vi;
            }
        }

        // ---- events ----
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public new event EventHandler SelectionChanged { add => SelectionChangedTree += value; remove => SelectionChangedTree -= value; }
        event EventHandler SelectionChangedTree;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event ValidateNodeEventHandler ValidateNode;
        public event InvalidNodeExceptionEventHandler InvalidNodeException;
        public event BeforeExpandEventHandler BeforeExpand;
        public event NodeEventHandler AfterExpand;
        public event BeforeCollapseEventHandler BeforeCollapse;
        public event NodeEventHandler AfterCollapse;
        public event CheckNodeEventHandler BeforeCheckNode;
        public event NodeEventHandler AfterCheckNode;
        public event NodeChangedEventHandler NodeChanged;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event CustomDrawNodeCheckBoxEventHandler CustomDrawNodeCheckBox;
        public event CustomDrawRowEventHandler CustomDrawRow;
        public event CompareNodeValuesEventHandler CompareNodeValues;
        public event GetStateImageEventHandler GetStateImage;
        public event GetSelectImageEventHandler GetSelectImage;
        public event NodeClickEventHandler StateImageClick;
        public event NodeClickEventHandler SelectImageClick;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event TreeListMenuEventHandler ShowTreeListMenu;
        public event BeforeDragNodeEventHandler BeforeDragNode;
        public event CustomDrawColumnHeaderEventHandler CustomDrawColumnHeader;
        public event CustomDrawEmptyAreaEventHandler CustomDrawEmptyArea;

        /// <summary>Image list for column header images (TreeListColumn.ImageIndex).</summary>
        public object ColumnsImageList { get; set; }
        public DevExpress.XtraTreeList.Nodes.Operations.TreeListNodesIterator NodesIterator => new DevExpress.XtraTreeList.Nodes.Operations.TreeListNodesIterator(this);

        // ---- cell errors (shown with the grid's error icon) ----
        readonly Dictionary<(TreeListNode, TreeListColumn), string> columnErrors = new Dictionary<(TreeListNode, TreeListColumn), string>();
        /// <summary>Marks a cell of the focused node as wrong; empty text clears it.</summary>
        public void SetColumnError(TreeListColumn column, string errorText)
        {
            var n = FocusedNode;
            if (n == null) return;
            if (string.IsNullOrEmpty(errorText)) columnErrors.Remove((n, column)); else columnErrors[(n, column)] = errorText;
            InvalidateNode(n);
        }
        public string GetColumnError(TreeListColumn column) { var n = FocusedNode; return n != null && columnErrors.TryGetValue((n, column), out var t) ? t : ""; }
        public bool HasColumnErrors => columnErrors.Count > 0;
        public void ClearColumnErrors() { columnErrors.Clear(); Invalidate(); }
        protected override void OnCellErrorTextNeeded(DataGridViewCellErrorTextNeededEventArgs e)
        {
            base.OnCellErrorTextNeeded(e);
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count && e.ColumnIndex >= 0 && e.ColumnIndex < shown.Count && columnErrors.TryGetValue((rows[e.RowIndex], shown[e.ColumnIndex]), out var t)) e.ErrorText = t;
        }
        public event NodeEventHandler AfterDragNode;

        // ---- locking ----
        public void BeginUnboundLoad() => locks++;
        public void EndUnboundLoad() { Unlock(); }
        public void LockReloadNodes() => locks++;
        public void UnlockReloadNodes() => Unlock();
        public void BeginSort() => locks++;
        public void EndSort() => Unlock();
        public override void BeginUpdate() { locks++; base.BeginUpdate(); }
        public override void EndUpdate() { base.EndUpdate(); Unlock(); }
        public new void BeginInit() => locks++;
        public new void EndInit() => Unlock();
        void ISupportInitialize.BeginInit() => BeginInit();
        void ISupportInitialize.EndInit() => EndInit();
        void Unlock() { if (locks > 0) locks--; if (locks == 0) EnsureRows(); }

        // ---- structure ----
        internal void OnColumnChanged(bool structural) { if (structural) columnsDirty = true; else ApplyColumnLooks(); OnStructureChanged(); }
        internal void OnStructureChanged()
        {
            rowsDirty = true;
            if (locks > 0) return;
            if (IsHandleCreated && !rebuildPosted) { rebuildPosted = true; BeginInvoke(new Action(() => { rebuildPosted = false; EnsureRows(); })); }
            else if (!IsHandleCreated) { }
        }
        protected override void OnHandleCreated(EventArgs e) { EnsureRows(); base.OnHandleCreated(e); }
        public List<TreeListColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.RawVisibleIndex).ToList();
        internal void MoveColumn(TreeListColumn c, int index)
        {
            var list = VisibleColumns; list.Remove(c);
            if (index >= 0) list.Insert(Math.Min(index, list.Count), c);
            for (int i = 0; i < list.Count; i++) list[i].RawVisibleIndex = i;
            OnColumnChanged(true);
        }
        internal int GetColumnWidth(TreeListColumn c) { var i = shown.IndexOf(c); return i >= 0 && i < base.Columns.Count ? base.Columns[i].Width : c.Width; }
        internal Type GetColumnType(TreeListColumn c) => props?.Find(c.FieldName, false)?.PropertyType ?? typeof(object);
        internal void BestFit(TreeListColumn c) { var i = shown.IndexOf(c); if (i >= 0) { AutoResizeColumn(i, DataGridViewAutoSizeColumnMode.AllCells); c.Width = base.Columns[i].Width + (i == 0 ? 60 : 0); } }
        public void BestFitColumns() { foreach (var c in shown) BestFit(c); }

        /// <summary>Applies pending column and node changes to the rows shown.</summary>
        void EnsureRows()
        {
            if (locks > 0 || building) return;
            // A column shared with another tree (its TreeList is the other one) tells only that tree when it is shown.
            if (rowsDirty && !shown.SequenceEqual(VisibleColumns)) columnsDirty = true;
            if (!columnsDirty && !rowsDirty) return;
            building = true;
            try
            {
                var focus = prevFocused;
                var selected = SelectedNodeListRaw();
                HideEditor();
                if (columnsDirty)
                {
                    columnsDirty = false;
                    var list = VisibleColumns;
                    for (int i = 0; i < list.Count; i++) list[i].RawVisibleIndex = i;
                    Rows.Clear();
                    base.Columns.Clear();
                    shown.Clear();
                    foreach (var c in list)
                    {
                        DataGridViewColumn dc = c.ColumnEdit is RepositoryItemCheckEdit && shown.Count > 0 ? new DataGridViewCheckBoxColumn { ThreeState = true } : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                        dc.Tag = c; dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                        shown.Add(c);
                        base.Columns.Add(dc);
                    }
                    ApplyColumnLooks();
                }
                rowsDirty = false;
                rows.Clear();
                foreach (var n in Sorted(Nodes.List)) AddVisible(n);
                SetRowCount(rows.Count, -1);
                var idx = focus != null ? rows.IndexOf(focus) : -1;
                if (idx >= 0) SetCurrentRow(idx);
                else if (rows.Count > 0 && CurrentCell == null) SetCurrentRow(0);
                if (OptionsSelection.MultiSelect) { ClearSelection(); foreach (var n in selected) { var i = rows.IndexOf(n); if (i >= 0) Rows[i].Selected = true; } }
            }
            finally { building = false; }
            CheckFocusChanged();
        }
        void AddVisible(TreeListNode n)
        {
            if (!n.Visible) return;
            rows.Add(n);
            if (n.Expanded) foreach (var c in Sorted(n.Nodes.List)) AddVisible(c);
        }
        IEnumerable<TreeListNode> Sorted(List<TreeListNode> list)
        {
            var sortCol = Columns.FirstOrDefault(c => c.SortOrder != SortOrder.None);
            if (sortCol == null) return list;
            var l = list.ToList();
            var keyed = l.Select((n, i) => (n, i)).ToList();
            keyed.Sort((a, b) =>
            {
                object v1 = GetNodeValue(a.n, sortCol), v2 = GetNodeValue(b.n, sortCol);
                int r = Compare(v1, v2);
                var e = new CompareNodeValuesEventArgs(a.n, b.n, v1, v2, sortCol, sortCol.SortOrder, r);
                CompareNodeValues?.Invoke(this, e);
                r = e.Result;
                if (sortCol.SortOrder == SortOrder.Descending) r = -r;
                return r != 0 ? r : a.i.CompareTo(b.i);
            });
            return keyed.Select(k => k.n);
        }
        static int Compare(object v1, object v2)
        {
            if (v1 == null || v1 == DBNull.Value) return v2 == null || v2 == DBNull.Value ? 0 : -1;
            if (v2 == null || v2 == DBNull.Value) return 1;
            if (v1 is string s1 && v2 is string s2) return string.Compare(s1, s2, StringComparison.CurrentCultureIgnoreCase);
            if (v1 is IComparable c && v1.GetType() == v2.GetType()) return c.CompareTo(v2);
            return string.Compare(v1.ToString(), v2.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
        internal void SortChildren(TreeListNodes nodes, TreeListColumn c, SortOrder order, bool recursive)
        {
            var list = nodes.List;
            var keyed = list.Select((n, i) => (n, i)).ToList();
            keyed.Sort((a, b) => { var r = Compare(GetNodeValue(a.n, c), GetNodeValue(b.n, c)); if (order == SortOrder.Descending) r = -r; return r != 0 ? r : a.i.CompareTo(b.i); });
            list.Clear(); list.AddRange(keyed.Select(k => k.n));
            if (recursive) foreach (var n in list) SortChildren(n.Nodes, c, order, true);
            OnStructureChanged();
        }
        internal void OnSortChanged(TreeListColumn c)
        {
            // Setting a sort order on one column quietly clears it on every other column, and
            // Sorted reads only the first sorted column, so this tree sorts by a single column at
            // a time. The library's tree list can sort by several columns at once.
            if (c.SortOrder != SortOrder.None) foreach (var o in Columns) if (o != c) o.SortOrderQuiet(SortOrder.None);
            ApplyColumnLooks();
            OnStructureChanged();
        }
        void ApplyColumnLooks()
        {
            for (int i = 0; i < shown.Count && i < base.Columns.Count; i++)
            {
                var c = shown[i]; var dc = base.Columns[i];
                dc.HeaderText = c.OptionsColumn.ShowCaption ? c.GetCaption() : "";
                dc.Name = string.IsNullOrEmpty(c.Name) ? c.FieldName : c.Name;
                dc.MinimumWidth = Math.Max(2, c.MinWidth);
                var auto = OptionsView.AutoWidth && !c.OptionsColumn.FixedWidth;
                dc.AutoSizeMode = auto ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
                if (auto) dc.FillWeight = Math.Max(1, c.Width); else dc.Width = Math.Max(dc.MinimumWidth, c.Width);
                dc.Resizable = c.OptionsColumn.AllowSize && !c.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
                c.AppearanceCell.ApplyTo(dc.DefaultCellStyle);
                c.AppearanceHeader.ApplyTo(dc.HeaderCell.Style);
                dc.HeaderCell.SortGlyphDirection = c.SortOrder;
            }
        }
        void ApplyOptions()
        {
            ColumnHeadersVisible = OptionsView.ShowColumns;
            RowHeadersVisible = OptionsView.ShowIndicator;
            CellBorderStyle = OptionsView.ShowHorzLines && OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.Single : OptionsView.ShowHorzLines ? DataGridViewCellBorderStyle.SingleHorizontal : OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
            MultiSelect = OptionsSelection.MultiSelect;
            AllowDrop = AllowDrop || OptionsBehavior.DragNodes;
            ApplyColumnLooks();
            Invalidate();
        }

        // ---- nodes ----
        /// <summary>Adds an unbound node: values as object[] by column index (or one value for the first column).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);
        public TreeListNode AppendNode(object nodeData, int parentNodeId) => AppendNode(nodeData, FindNodeByID(parentNodeId));
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            var n = new TreeListNode(this, parentNode);
            n.Values = nodeData is object[] a ? (object[])a.Clone() : nodeData is System.Data.DataRow dr ? dr.ItemArray : new[] { nodeData };
            n.EnsureSize(Columns.Count);
            n.SetTagRaw(tag);
            (parentNode?.Nodes ?? Nodes).List.Add(n);
            OnStructureChanged();
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(n, NodeChangeTypeEnum.Add));
            return n;
        }
        public void DeleteNode(TreeListNode node)
        {
            if (node == null || node.TreeList != this) return;
            var owner = node.ParentNode?.Nodes ?? Nodes;
            if (!owner.List.Remove(node)) return;
            if (prevFocused == node || (prevFocused != null && prevFocused.HasAsParent(node))) prevFocused = node.ParentNode;
            OnStructureChanged();
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(node, NodeChangeTypeEnum.Remove));
        }
        public void DeleteSelectedNodes() { foreach (var n in Selection.ToList()) DeleteNode(n); }
        public void ClearNodes() { Nodes.List.Clear(); prevFocused = null; OnStructureChanged(); }
        /// <summary>Moves a node (with its children) under another parent (null = root).</summary>
        public bool MoveNode(TreeListNode node, TreeListNode newParent) => MoveNode(node, newParent, false);
        public bool MoveNode(TreeListNode node, TreeListNode newParent, bool moveToEnd)
        {
            if (node == null || node == newParent || (newParent != null && newParent.HasAsParent(node))) return false;
            (node.ParentNode?.Nodes ?? Nodes).List.Remove(node);
            node.ParentNode = newParent;
            (newParent?.Nodes ?? Nodes).List.Add(node);
            OnStructureChanged();
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(node, NodeChangeTypeEnum.MoveNode));
            return true;
        }
        /// <summary>Copies a node's values (and children when asked) under another parent.</summary>
        public TreeListNode CopyNode(TreeListNode node, TreeListNode destination, bool cloneChildren)
        {
            if (node == null) return null;
            var copy = AppendNode(node.Values.Clone(), destination, node.Tag);
            copy.ImageIndex = node.ImageIndex; copy.SelectImageIndex = node.SelectImageIndex; copy.StateImageIndex = node.StateImageIndex;
            copy.SetCheckStateRaw(node.CheckState);
            if (cloneChildren) foreach (var c in node.Nodes) CopyNode(c, copy, true);
            return copy;
        }
        public int GetNodeIndex(TreeListNode node) => node == null ? -1 : (node.ParentNode?.Nodes ?? Nodes).IndexOf(node);
        public void SetNodeIndex(TreeListNode node, int index)
        {
            var owner = (node.ParentNode?.Nodes ?? Nodes).List;
            if (!owner.Remove(node)) return;
            owner.Insert(Math.Max(0, Math.Min(index, owner.Count)), node);
            OnStructureChanged();
        }
        IEnumerable<TreeListNode> AllNodes(IEnumerable<TreeListNode> list) { foreach (var n in list) { yield return n; foreach (var c in AllNodes(n.Nodes.List)) yield return c; } }
        public int AllNodesCount => AllNodes(Nodes.List).Count();
        public TreeListNode FindNodeByID(int id) => AllNodes(Nodes.List).FirstOrDefault(n => n.Id == id);
        public TreeListNode FindNodeByFieldValue(string fieldName, object value) => AllNodes(Nodes.List).FirstOrDefault(n => Equals(GetNodeValue(n, fieldName), value));
        public TreeListNode FindNodeByKeyID(object key) => AllNodes(Nodes.List).FirstOrDefault(n => Equals(GetNodeValue(n, KeyFieldName), key));
        public TreeListNode FindNode(Predicate<TreeListNode> match) => AllNodes(Nodes.List).FirstOrDefault(n => match(n));
        public IEnumerable<TreeListNode> GetNodeList() => AllNodes(Nodes.List).ToList();
        public void ExpandAll() { BeginUnboundLoad(); try { foreach (var n in AllNodes(Nodes.List).ToList()) n.Expanded = true; } finally { EndUnboundLoad(); } }
        public void CollapseAll() { BeginUnboundLoad(); try { foreach (var n in AllNodes(Nodes.List).ToList()) n.Expanded = false; } finally { EndUnboundLoad(); } }
        public void ExpandToLevel(int level) { foreach (var n in AllNodes(Nodes.List).ToList()) if (n.Level < level) n.Expanded = true; }
        internal void SetExpanded(TreeListNode node, bool value)
        {
            if (value)
            {
                var e = new BeforeExpandEventArgs(node); BeforeExpand?.Invoke(this, e);
                if (!e.CanExpand) return;
                node.SetExpandedRaw(true); OnStructureChanged();
                AfterExpand?.Invoke(this, new NodeEventArgs(node));
            }
            else
            {
                var e = new BeforeCollapseEventArgs(node); BeforeCollapse?.Invoke(this, e);
                if (!e.CanCollapse) return;
                node.SetExpandedRaw(false); OnStructureChanged();
                AfterCollapse?.Invoke(this, new NodeEventArgs(node));
            }
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(node, value ? NodeChangeTypeEnum.Expanded : NodeChangeTypeEnum.Collapsed));
        }
        internal void RaiseNodeChanged(TreeListNode n, NodeChangeTypeEnum t) => NodeChanged?.Invoke(this, new NodeChangedEventArgs(n, t));
        internal void InvalidateNode(TreeListNode n) { var i = rows.IndexOf(n); if (i >= 0 && i < RowCount) InvalidateRow(i); }
        public void RefreshNode(TreeListNode n) => InvalidateNode(n);
        internal TreeListNode NextVisible(TreeListNode n, int step) { EnsureRows(); var i = rows.IndexOf(n) + step; return i >= 0 && i < rows.Count ? rows[i] : null; }
        public int GetVisibleIndexByNode(TreeListNode n) { EnsureRows(); return rows.IndexOf(n); }
        public TreeListNode GetNodeByVisibleIndex(int i) { EnsureRows(); return i >= 0 && i < rows.Count ? rows[i] : null; }

        // ---- values ----
        TreeListColumn ColumnOf(object column) => column switch
        {
            TreeListColumn c => c,
            int i => i >= 0 && i < Columns.Count ? Columns[i] : null,
            string s => Columns.ColumnByFieldName(s),
            _ => null
        };
        internal object GetNodeValue(TreeListNode n, object column)
        {
            var c = ColumnOf(column);
            var field = column as string ?? c?.FieldName;
            if (n.DataRow != null && !string.IsNullOrEmpty(field))
            {
                var p = TypeDescriptor.GetProperties(n.DataRow).Find(field, false);
                if (p != null) return p.GetValue(n.DataRow);
            }
            var idx = c != null ? c.AbsoluteIndex : column is int i ? i : -1;
            return idx >= 0 && idx < n.Values.Length ? n.Values[idx] : null;
        }
        /// <summary>Writes a cell value and raises CellValueChanged.</summary>
        internal void SetNodeValue(TreeListNode n, object column, object value)
        {
            var c = ColumnOf(column);
            var field = column as string ?? c?.FieldName;
            var done = false;
            if (n.DataRow != null && !string.IsNullOrEmpty(field))
            {
                var p = TypeDescriptor.GetProperties(n.DataRow).Find(field, false);
                if (p != null && !p.IsReadOnly) { try { p.SetValue(n.DataRow, value); done = true; } catch (Exception) { } }
            }
            var idx = c != null ? c.AbsoluteIndex : column is int i ? i : -1;
            if (!done && idx >= 0) { n.EnsureSize(idx + 1); n.Values[idx] = value; }
            InvalidateNode(n);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(n, c, value));
        }
        internal string GetNodeDisplayText(TreeListNode n, object column)
        {
            var c = ColumnOf(column);
            var v = GetNodeValue(n, column);
            if (v == null || v == DBNull.Value) return "";
            if (c?.ColumnEdit != null) return c.ColumnEdit.GetDisplayText(v);
            return c != null ? c.Format.Format(v) : v.ToString();
        }

        // ---- data source ----
        /// <summary>Rows for the nodes: children from ChildListFieldName, or by KeyFieldName/ParentFieldName.</summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is IBindingList old) old.ListChanged -= OnSourceListChanged;
                dataSource = value;
                if (value is IBindingList bl) bl.ListChanged += OnSourceListChanged;
                LoadDataSource();
            }
        }
        /// <summary>A binding list that changes rebuilds the nodes at once (after the current paint), so the caller finds the new ones.</summary>
        void OnSourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged) { Invalidate(); return; }
            RefreshDataSource();
        }
        bool inPaint, paintRefreshDone;
        /// <summary>Rebuilds the nodes from the data source. Asked for while painting, it runs once, after the paint.</summary>
        public void RefreshDataSource()
        {
            if (inPaint)
            {
                if (paintRefreshDone || !IsHandleCreated) return;
                paintRefreshDone = true;
                BeginInvoke(new Action(LoadDataSource));
                return;
            }
            paintRefreshDone = false;
            LoadDataSource();
        }
        void LoadDataSource()
        {
            BeginUnboundLoad();
            try
            {
                var expanded = new HashSet<object>(AllNodes(Nodes.List).Where(n => n.Expanded && n.DataRow != null).Select(n => n.DataRow));
                Nodes.List.Clear();
                props = null;
                if (!(ListBindingHelper.GetList(dataSource) is IEnumerable list)) return;
                var items = list.Cast<object>().ToList();
                props = ListBindingHelper.GetListItemProperties(list);
                if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns && props != null)
                    foreach (PropertyDescriptor p in props)
                        if (p.Name != KeyFieldName && p.Name != ParentFieldName && p.Name != ChildListFieldName && !typeof(IList).IsAssignableFrom(p.PropertyType)) { var c = Columns.AddField(p.Name); c.Caption = p.DisplayName; c.Visible = true; }
                var childProp = string.IsNullOrEmpty(ChildListFieldName) ? null : props?.Find(ChildListFieldName, false);
                var keyProp = props?.Find(KeyFieldName, false); var parentProp = props?.Find(ParentFieldName, false);
                if (childProp != null) foreach (var it in items) AddBound(it, null, expanded);
                else if (keyProp != null && parentProp != null)
                {
                    // RootValue is never read here. A record becomes a root when its parent key is
                    // null, equals its own key, or matches no record's key. In the library,
                    // RootValue is the parent field value that marks root records.
                    var byKey = new Dictionary<object, TreeListNode>();
                    var nodes = items.Select(it => { var n = NewBoundNode(it, null, expanded); var k = keyProp.GetValue(it); if (k != null && !byKey.ContainsKey(k)) byKey[k] = n; return n; }).ToList();
                    foreach (var n in nodes)
                    {
                        var pk = parentProp.GetValue(n.DataRow);
                        if (pk != null && !Equals(pk, n.DataRow == null ? null : keyProp.GetValue(n.DataRow)) && byKey.TryGetValue(pk, out var parent)) { n.ParentNode = parent; parent.Nodes.List.Add(n); }
                        else Nodes.List.Add(n);
                    }
                }
                else foreach (var it in items) Nodes.List.Add(NewBoundNode(it, null, expanded));
            }
            finally { OnStructureChanged(); EndUnboundLoad(); }
        }
        TreeListNode NewBoundNode(object row, TreeListNode parent, HashSet<object> expanded)
        {
            var n = new TreeListNode(this, parent) { DataRow = row };
            var img = TypeDescriptor.GetProperties(row).Find(ImageIndexFieldName, false);
            if (img != null && img.GetValue(row) is int ii) n.ImageIndex = ii;
            if (expanded.Contains(row)) n.SetExpandedRaw(true);
            return n;
        }
        void AddBound(object row, TreeListNode parent, HashSet<object> expanded)
        {
            var n = NewBoundNode(row, parent, expanded);
            (parent?.Nodes ?? Nodes).List.Add(n);
            var children = TypeDescriptor.GetProperties(row).Find(ChildListFieldName, false)?.GetValue(row) as IEnumerable;
            if (children != null) foreach (var c in children) AddBound(c, n, expanded);
        }
        public object GetDataRecordByNode(TreeListNode n) => n?.DataRow;
        /// <summary>Bound mode: the rows' property holding the check state (bool or CheckState).</summary>
        public string CheckBoxFieldName { get; set; } = "";
        PropertyDescriptor CheckProp(TreeListNode n) => n.DataRow == null || string.IsNullOrEmpty(CheckBoxFieldName) ? null : TypeDescriptor.GetProperties(n.DataRow).Find(CheckBoxFieldName, false);
        internal CheckState? BoundCheckState(TreeListNode n)
        {
            var p = CheckProp(n);
            if (p == null) return null;
            var v = p.GetValue(n.DataRow);
            return v is CheckState cs ? cs : v is bool b ? (b ? CheckState.Checked : CheckState.Unchecked) : v == null ? CheckState.Indeterminate : (CheckState?)null;
        }
        internal void SetBoundCheckState(TreeListNode n, CheckState state)
        {
            var p = CheckProp(n);
            if (p == null || p.IsReadOnly) return;
            var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            try
            {
                if (t == typeof(CheckState)) p.SetValue(n.DataRow, state);
                else if (t == typeof(bool)) { if (state != CheckState.Indeterminate || Nullable.GetUnderlyingType(p.PropertyType) == null) p.SetValue(n.DataRow, state == CheckState.Checked); else p.SetValue(n.DataRow, null); }
            }
            catch (Exception) { }
        }
        public void CheckAll() { foreach (var n in AllNodes(Nodes.List).ToList()) n.CheckState = CheckState.Checked; }
        public void UncheckAll() { foreach (var n in AllNodes(Nodes.List).ToList()) n.CheckState = CheckState.Unchecked; }
        public List<TreeListNode> GetAllCheckedNodes() => AllNodes(Nodes.List).Where(n => n.CheckState == CheckState.Checked).ToList();
        public IEnumerable<TreeListNode> FindNodes(Predicate<TreeListNode> match) => AllNodes(Nodes.List).Where(n => match(n)).ToList();
        /// <summary>Adds a node to the selection (focusing it when nothing else is selected).</summary>
        public void SelectNode(TreeListNode node)
        {
            if (node == null) return;
            for (var p = node.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) p.Expanded = true;
            EnsureRows();
            if (!OptionsSelection.MultiSelect) { SetFocusedNode(node); return; }
            SetNodeSelected(node, true);
        }
        public void UnselectNode(TreeListNode node) => SetNodeSelected(node, false);

        // ---- focus and selection ----
        public TreeListNode FocusedNode
        {
            get { EnsureRows(); var i = CurrentRowIndex; return i >= 0 && i < rows.Count ? rows[i] : null; }
            set => SetFocusedNode(value);
        }
        public void SetFocusedNode(TreeListNode node)
        {
            if (node == null) return;
            BeginUnboundLoad();
            for (var p = node.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) p.Expanded = true;
            EndUnboundLoad();
            EnsureRows();
            var i = rows.IndexOf(node);
            if (i < 0) return;
            // Focus set by code keeps the nodes selected so far (the grid's current-cell change would drop them).
            var kept = OptionsSelection.MultiSelect ? SelectedRows.Cast<DataGridViewRow>().ToList() : new List<DataGridViewRow>();
            SetCurrentRow(i);
            foreach (var r in kept) r.Selected = true;
            try { if (DisplayedRowCount(false) > 0 && (i < FirstDisplayedScrollingRowIndex || i >= FirstDisplayedScrollingRowIndex + DisplayedRowCount(false))) FirstDisplayedScrollingRowIndex = i; } catch (InvalidOperationException) { }
            CheckFocusChanged();
        }
        public void MakeNodeVisible(TreeListNode node) => SetFocusedNode(node);
        public TreeListColumn FocusedColumn
        {
            get => CurrentCell != null && CurrentCell.ColumnIndex < shown.Count ? shown[CurrentCell.ColumnIndex] : null;
            set { var i = shown.IndexOf(value); if (i >= 0 && CurrentCell != null) try { CurrentCell = Rows[CurrentCell.RowIndex].Cells[i]; } catch (InvalidOperationException) { } }
        }
        public void MoveFirst() { EnsureRows(); if (rows.Count > 0) SetFocusedNode(rows[0]); }
        public void MoveLast() { EnsureRows(); if (rows.Count > 0) SetFocusedNode(rows[rows.Count - 1]); }
        public void MoveNext() { var n = FocusedNode?.NextVisibleNode; if (n != null) SetFocusedNode(n); }
        public void MovePrev() { var n = FocusedNode?.PrevVisibleNode; if (n != null) SetFocusedNode(n); }
        void CheckFocusChanged()
        {
            if (building) return;
            var i = CurrentRowIndex;
            var now = i >= 0 && i < rows.Count ? rows[i] : null;
            if (now == prevFocused) return;
            var old = prevFocused; prevFocused = now;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, now));
        }
        protected override void OnCurrentCellChanged(EventArgs e) { base.OnCurrentCellChanged(e); CheckFocusChanged(); }
        List<TreeListNode> SelectedNodeListRaw() => SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).Where(i => i < rows.Count).OrderBy(i => i).Select(i => rows[i]).ToList();
        internal List<TreeListNode> SelectedNodeList() { EnsureRows(); var l = SelectedNodeListRaw(); if (l.Count == 0 && !OptionsSelection.MultiSelect && FocusedNode != null) l.Add(FocusedNode); return l; }
        internal void SetNodeSelected(TreeListNode n, bool on) { EnsureRows(); var i = rows.IndexOf(n); if (i >= 0) Rows[i].Selected = on; }
        internal void ClearNodeSelection() => ClearSelection();
        public void SelectAll() => base.SelectAll();

        // ---- hit test and menus ----
        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            EnsureRows();
            var info = new TreeListHitInfo { MousePoint = pt, HitInfoType = HitInfoType.None };
            var ht = HitTest(pt.X, pt.Y);
            if (ht.Type == DataGridViewHitTestType.Cell && ht.RowIndex < rows.Count)
            {
                info.Node = rows[ht.RowIndex];
                info.Column = ht.ColumnIndex < shown.Count ? shown[ht.ColumnIndex] : null;
                info.HitInfoType = ht.ColumnIndex == 0 ? ZoneAt(ht.RowIndex, pt) : HitInfoType.Cell;
            }
            else if (ht.Type == DataGridViewHitTestType.RowHeader && ht.RowIndex < rows.Count) { info.Node = rows[ht.RowIndex]; info.HitInfoType = HitInfoType.RowIndicator; }
            else if (ht.Type == DataGridViewHitTestType.ColumnHeader) { info.Column = ht.ColumnIndex < shown.Count ? shown[ht.ColumnIndex] : null; info.HitInfoType = HitInfoType.Column; }
            else if (ht.Type == DataGridViewHitTestType.None && ClientRectangle.Contains(pt)) info.HitInfoType = ColumnHeadersVisible && pt.Y < ColumnHeadersHeight ? HitInfoType.ColumnPanel : HitInfoType.Empty;
            return info;
        }
        public TreeListHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));

        /// <summary>Layout of the first cell: indent, button, check box, state image, select image, text.</summary>
        (Rectangle button, Rectangle check, Rectangle state, Rectangle select, Rectangle text) Layout(int row, Rectangle cell)
        {
            var n = rows[row];
            int x = cell.X + 2 + n.Level * Indent;
            int cy = cell.Y + (cell.Height - Glyph) / 2;
            Rectangle button = Rectangle.Empty, check = Rectangle.Empty, state = Rectangle.Empty, select = Rectangle.Empty;
            if (OptionsView.ShowButtons) { button = new Rectangle(x, cy, Glyph, Glyph); x += Glyph + 2; }
            if (OptionsView.ShowCheckBoxes) { check = new Rectangle(x, cy, Glyph, Glyph); x += Glyph + 2; }
            // State and select images come only from a WinForms ImageList here. Any other image
            // source the library accepts, such as its own image collections, gives neither an
            // image nor any space in the layout.
            if (StateImageList is ImageList sil && StateImageIndexOf(n) >= 0) { state = new Rectangle(x, cell.Y + (cell.Height - sil.ImageSize.Height) / 2, sil.ImageSize.Width, sil.ImageSize.Height); x += state.Width + 2; }
            if (SelectImageList is ImageList il && SelectImageIndexOf(n) >= 0) { select = new Rectangle(x, cell.Y + (cell.Height - il.ImageSize.Height) / 2, il.ImageSize.Width, il.ImageSize.Height); x += select.Width + 2; }
            return (button, check, state, select, new Rectangle(x, cell.Y, Math.Max(0, cell.Right - x), cell.Height));
        }
        HitInfoType ZoneAt(int row, Point pt)
        {
            var l = Layout(row, GetCellDisplayRectangle(0, row, false));
            if (l.button.Contains(pt) && rows[row].HasChildren) return HitInfoType.Button;
            if (l.check.Contains(pt)) return HitInfoType.NodeCheckBox;
            if (l.state.Contains(pt)) return HitInfoType.StateImage;
            if (l.select.Contains(pt)) return HitInfoType.SelectImage;
            return pt.X < l.button.X ? HitInfoType.RowIndent : HitInfoType.Cell;
        }
        int StateImageIndexOf(TreeListNode n) { var e = new GetStateImageEventArgs(n, n.StateImageIndex); GetStateImage?.Invoke(this, e); return e.NodeImageIndex; }
        int SelectImageIndexOf(TreeListNode n) { var f = n == prevFocused; var e = new GetSelectImageEventArgs(n, f && n.SelectImageIndex >= 0 ? n.SelectImageIndex : n.ImageIndex, f); GetSelectImage?.Invoke(this, e); return e.NodeImageIndex; }

        /// <summary>The user toggles a node's check box: BeforeCheckNode may refuse, AfterCheckNode follows.</summary>
        void ToggleNodeCheck(TreeListNode n)
        {
            var prev = n.CheckState;
            var next = prev == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            var e = new CheckNodeEventArgs(n, prev, next);
            BeforeCheckNode?.Invoke(this, e);
            if (!e.CanCheck) return;
            n.CheckState = e.State;
            if (OptionsBehavior.AllowRecursiveNodeChecking)
            {
                foreach (var c in AllNodes(n.Nodes.List)) c.CheckState = e.State;
                for (var p = n.ParentNode; p != null; p = p.ParentNode)
                {
                    var states = p.Nodes.List.Select(c => c.CheckState).Distinct().ToList();
                    p.CheckState = states.Count == 1 ? states[0] : CheckState.Indeterminate;
                }
            }
            AfterCheckNode?.Invoke(this, new NodeEventArgs(n));
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count && e.ColumnIndex == 0 && e.Button == MouseButtons.Left)
            {
                var r = GetCellDisplayRectangle(0, e.RowIndex, false);
                var pt = new Point(r.X + e.X, r.Y + e.Y);
                var n = rows[e.RowIndex];
                switch (ZoneAt(e.RowIndex, pt))
                {
                    case HitInfoType.Button: n.Expanded = !n.Expanded; return;
                    case HitInfoType.NodeCheckBox: ToggleNodeCheck(n); return;
                    case HitInfoType.StateImage: StateImageClick?.Invoke(this, new NodeClickEventArgs(n, pt)); break;
                    case HitInfoType.SelectImage: SelectImageClick?.Invoke(this, new NodeClickEventArgs(n, pt)); break;
                }
            }
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.RowIndex < rows.Count) { dragNode = rows[e.RowIndex]; var r = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false); dragStart = new Point(r.X + e.X, r.Y + e.Y); }
            base.OnCellMouseDown(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragNode != null && e.Button == MouseButtons.Left && OptionsBehavior.DragNodes && !IsEditing &&
                (Math.Abs(e.X - dragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - dragStart.Y) > SystemInformation.DragSize.Height))
            {
                var n = dragNode; dragNode = null;
                var args = new BeforeDragNodeEventArgs(n);
                BeforeDragNode?.Invoke(this, args);
                // Only the start of the drag is imitated. No drop handling follows, so dropping a
                // node onto the tree changes nothing, and AfterDragNode fires as soon as
                // DoDragDrop returns, whatever the effect. With DragNodes on, the library's tree
                // list moves the node itself when it is dropped inside the tree.
                if (args.CanDrag) { DoDragDrop(n, DragDropEffects.Move | DragDropEffects.Copy); AfterDragNode?.Invoke(this, new NodeEventArgs(n)); }
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragNode = null;
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right) return;
            var hit = CalcHitInfo(e.Location);
            TreeListMenu menu = null;
            var type = TreeListMenuType.User;
            if (hit.HitInfoType == HitInfoType.Column || hit.HitInfoType == HitInfoType.ColumnPanel)
            {
                type = TreeListMenuType.Column;
                if (OptionsMenu.EnableColumnMenu) menu = ColumnMenu(hit.Column);
            }
            else if (hit.Node != null)
            {
                type = TreeListMenuType.Node;
                if (OptionsMenu.EnableNodeMenu) menu = NodeMenu(hit.Node);
            }
            var args = new PopupMenuShowingEventArgs(menu, type, hit, e.Location);
            PopupMenuShowing?.Invoke(this, args);
            var old = new TreeListMenuEventArgs(args.Menu, type, hit, args.Point) { Allow = args.Allow };
            ShowTreeListMenu?.Invoke(this, old);
            if (args.Allow && old.Allow && old.Menu != null) old.Menu.Show(this, old.Point);
        }
        TreeListMenu NodeMenu(TreeListNode n)
        {
            var m = new TreeListMenu(this);
            var show = OptionsMenu.ShowExpandCollapseItems && n.HasChildren;
            m.Items.Add(new DXMenuItem("Expand", (s, e) => n.Expanded = true) { Visible = show && !n.Expanded });
            m.Items.Add(new DXMenuItem("Collapse", (s, e) => n.Expanded = false) { Visible = show && n.Expanded });
            m.Items.Add(new DXMenuItem("Full Expand", (s, e) => n.ExpandAll()) { Visible = show });
            m.Items.Add(new DXMenuItem("Full Collapse", (s, e) => n.CollapseAll()) { Visible = show });
            return m;
        }
        TreeListMenu ColumnMenu(TreeListColumn c)
        {
            var m = new TreeListMenu(this);
            var canSort = c != null && OptionsCustomization.AllowSort && c.OptionsColumn.AllowSort;
            m.Items.Add(new DXMenuItem("Sort Ascending", (s, e) => c.SortOrder = SortOrder.Ascending) { Enabled = canSort });
            m.Items.Add(new DXMenuItem("Sort Descending", (s, e) => c.SortOrder = SortOrder.Descending) { Enabled = canSort });
            m.Items.Add(new DXMenuItem("Clear Sorting", (s, e) => { foreach (var o in Columns) o.SortOrder = SortOrder.None; }) { Enabled = canSort });
            // The Column Chooser item is shown disabled and its handler does nothing. In the
            // library, this item opens the column customization form.
            m.Items.Add(new DXMenuItem("Column Chooser", (s, e) => { }) { BeginGroup = true, Enabled = false });
            m.Items.Add(new DXMenuItem("Best Fit", (s, e) => c?.BestFit()) { BeginGroup = true, Enabled = c != null });
            m.Items.Add(new DXMenuItem("Best Fit (all columns)", (s, e) => BestFitColumns()));
            m.Items.Add(new DXMenuItem("Full Expand", (s, e) => ExpandAll()) { BeginGroup = true, Visible = OptionsMenu.ShowExpandCollapseItems });
            m.Items.Add(new DXMenuItem("Full Collapse", (s, e) => CollapseAll()) { Visible = OptionsMenu.ShowExpandCollapseItems });
            return m;
        }
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count && !IsEditing && rows[e.RowIndex].HasChildren && !CanEdit(e.RowIndex, e.ColumnIndex)) rows[e.RowIndex].Expanded = !rows[e.RowIndex].Expanded;
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            var n = IsEditing ? null : FocusedNode;
            if (n != null)
            {
                if (keyData == Keys.Right && n.HasChildren && !n.Expanded) { n.Expanded = true; return true; }
                if (keyData == Keys.Left && n.Expanded) { n.Expanded = false; return true; }
                if (keyData == Keys.Left && n.ParentNode != null) { SetFocusedNode(n.ParentNode); return true; }
                if (keyData == Keys.Space && OptionsView.ShowCheckBoxes && (CurrentCell?.ColumnIndex ?? 0) == 0) { ToggleNodeCheck(n); return true; }
            }
            return base.ProcessDialogKey(keyData);
        }
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            if (e.Button != MouseButtons.Left || e.ColumnIndex >= shown.Count) return;
            var c = shown[e.ColumnIndex];
            if (!OptionsCustomization.AllowSort || !c.OptionsColumn.AllowSort) return;
            c.SortOrder = c.SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        }
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (building || e.Column.Index >= shown.Count || e.Column.AutoSizeMode != DataGridViewAutoSizeColumnMode.None) return;
            building = true; try { shown[e.Column.Index].Width = e.Column.Width; } finally { building = false; }
        }

        // ---- container hooks ----
        protected override object GetDisplayValue(int row, int col)
        {
            if (row >= rows.Count || col >= shown.Count) return null;
            var n = rows[row]; var c = shown[col];
            if (base.Columns[col] is DataGridViewCheckBoxColumn)
            {
                var v = GetNodeValue(n, c);
                var item = c.ColumnEdit as RepositoryItemCheckEdit;
                return v == null || v == DBNull.Value ? CheckState.Indeterminate : Equals(v, item?.ValueChecked ?? true) ? CheckState.Checked : CheckState.Unchecked;
            }
            return GetNodeDisplayText(n, c);
        }
        protected override object GetEditValue(int row, int col) => row < rows.Count && col < shown.Count ? GetNodeValue(rows[row], shown[col]) : null;
        protected override RepositoryItem GetEditorItem(int row, int col) => col < shown.Count ? shown[col].ColumnEdit : null;
        protected override bool CanEdit(int row, int col) => row < rows.Count && col < shown.Count && OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && shown[col].OptionsColumn.AllowEdit && !shown[col].OptionsColumn.ReadOnly;
        protected override bool RaiseShowingEditor(int row, int col) { var e = new CancelEventArgs(); ShowingEditor?.Invoke(this, e); return !e.Cancel; }
        protected override void RaiseShownEditor() => ShownEditor?.Invoke(this, EventArgs.Empty);
        protected override void RaiseHiddenEditor() => HiddenEditor?.Invoke(this, EventArgs.Empty);
        protected override void RaiseEditorValueChanging(int row, int col, object value) { if (row >= 0 && row < rows.Count && col >= 0 && col < shown.Count) CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rows[row], shown[col], value)); }
        protected override bool RaiseValidatingEditor(int row, int col, ref object value, out string error)
        {
            var e = new BaseContainerValidateEditorEventArgs(value);
            ValidatingEditor?.Invoke(this, e);
            value = e.Value; error = e.ErrorText;
            return e.Valid;
        }
        protected override void PushEditValue(int row, int col, object value)
        {
            if (row >= rows.Count || col >= shown.Count) return;
            var n = rows[row];
            SetNodeValue(n, shown[col], value);
            // ValidateNode is raised right after each committed cell value has been stored, and an
            // invalid result can neither undo nor block that value. The library raises
            // ValidateNode when the focused node is about to lose focus, and an invalid node keeps
            // the focus.
            var v = new ValidateNodeEventArgs(n);
            ValidateNode?.Invoke(this, v);
            if (!v.Valid)
            {
                var ex = new InvalidNodeExceptionEventArgs(n, v.ErrorText);
                InvalidNodeException?.Invoke(this, ex);
                if (ex.ExceptionMode == ExceptionMode.DisplayError && !string.IsNullOrEmpty(ex.ErrorText)) MessageBox.Show(this, ex.ErrorText, ex.WindowCaption);
                else if (ex.ExceptionMode == ExceptionMode.ThrowException) throw new InvalidOperationException(ex.ErrorText);
            }
        }
        protected override EditorShowMode ShowMode => OptionsBehavior.EditorShowMode;

        // ---- painting ----
        protected override void OnPaint(PaintEventArgs e)
        {
            EnsureRows();
            inPaint = true;
            try
            {
                base.OnPaint(e);
                // The empty area of a tree without rows (a list with no files to show).
                if (CustomDrawEmptyArea != null && RowCount == 0)
                {
                    var top = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
                    var r = new Rectangle(0, top, ClientSize.Width, ClientSize.Height - top);
                    // An empty-area look without its own font draws in the tree's.
                    var look = Appearance.Empty.Clone();
                    if (look.Font == null) look.Font = Font;
                    if (r.Height > 0) CustomDrawEmptyArea(this, new CustomDrawEmptyAreaEventArgs(e.Graphics, r, look));
                }
            }
            finally { inPaint = false; }
        }
        class HeaderPainter : DevExpress.Utils.Drawing.ObjectPainter
        {
            readonly Action paint;
            public HeaderPainter(Action paint) { this.paint = paint; }
            public override void DrawObject(DevExpress.Utils.Drawing.ObjectInfoArgs e) => paint();
        }
        protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
        {
            base.OnRowPrePaint(e);
            if (CustomDrawRow == null || e.RowIndex >= rows.Count) return;
            var a = new CustomDrawRowEventArgs(e.Graphics, e.RowBounds, new AppearanceObject(), rows[e.RowIndex]);
            // The handler draws before the row's cells are painted, so the cells paint over its
            // drawing, and the event's Handled flag is never read. In the library, a handler that
            // sets Handled replaces the default painting of the row.
            CustomDrawRow(this, a);
        }
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 0 || e.RowIndex >= rows.Count || e.ColumnIndex >= shown.Count) return;
            Appearance.Row.ApplyTo(e.CellStyle);
            if (!OptionsSelection.EnableAppearanceFocusedRow && !OptionsSelection.MultiSelect) { e.CellStyle.SelectionBackColor = e.CellStyle.BackColor; e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor; }
            if (NodeCellStyle == null) return;
            var look = new AppearanceObject();
            NodeCellStyle(this, new GetCustomNodeCellStyleEventArgs(rows[e.RowIndex], shown[e.ColumnIndex], look));
            look.ApplyTo(e.CellStyle);
        }
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (!e.Handled && e.RowIndex == -1 && e.ColumnIndex >= 0 && e.ColumnIndex < shown.Count)
            {
                var col = shown[e.ColumnIndex];
                var pe = e;
                if (col.ImageIndex >= 0 && ColumnsImageList is ImageList cil && col.ImageIndex < cil.Images.Count)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                    var img = cil.Images[col.ImageIndex];
                    e.Graphics.DrawImage(img, e.CellBounds.X + (e.CellBounds.Width - img.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - img.Height) / 2);
                    e.Handled = true;
                }
                if (CustomDrawColumnHeader != null)
                {
                    var info = new DevExpress.Utils.Drawing.StyleObjectInfoArgs { Bounds = e.CellBounds, Cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics) };
                    var a = new CustomDrawColumnHeaderEventArgs(e.Graphics, e.CellBounds, info.Appearance, col, new HeaderPainter(() => { if (!pe.Handled) pe.Paint(pe.ClipBounds, DataGridViewPaintParts.All); }), info);
                    CustomDrawColumnHeader(this, a);
                    if (a.Handled) e.Handled = true;
                }
                return;
            }
            if (e.Handled || e.RowIndex < 0 || e.RowIndex >= rows.Count || e.ColumnIndex < 0 || e.ColumnIndex >= shown.Count) return;
            var n = rows[e.RowIndex]; var c = shown[e.ColumnIndex];
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            var text = e.ColumnIndex == 0 || CustomDrawNodeCell != null ? GetNodeDisplayText(n, c) : null;
            var look = new AppearanceObject { ForeColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, BackColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor, Font = e.CellStyle.Font };
            if (CustomDrawNodeCell != null)
            {
                var a = new CustomDrawNodeCellEventArgs(e.Graphics, e.CellBounds, look, n, c, GetNodeValue(n, c), text) { Focused = n == prevFocused };
                CustomDrawNodeCell(this, a);
                if (a.Handled) { e.Handled = true; return; }
                text = a.CellText;
            }
            if (e.ColumnIndex != 0)
            {
                if (text != null && !(base.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn))
                {
                    PaintCellBackground(e, selected);
                    TextRenderer.DrawText(e.Graphics, text, look.FontOr(Font), e.CellBounds, look.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
                    if (!string.IsNullOrEmpty(e.ErrorText)) e.Paint(e.ClipBounds, DataGridViewPaintParts.ErrorIcon);
                    e.Handled = true;
                }
                return;
            }
            PaintCellBackground(e, selected);
            var l = Layout(e.RowIndex, e.CellBounds);
            var g = e.Graphics;
            if (!l.button.IsEmpty && n.HasChildren)
            {
                var b = Rectangle.Inflate(l.button, -3, -3);
                g.FillRectangle(SystemBrushes.Window, b);
                g.DrawRectangle(SystemPens.ControlDark, b);
                var my = b.Y + b.Height / 2; var mx = b.X + b.Width / 2;
                g.DrawLine(SystemPens.ControlText, b.X + 2, my, b.Right - 2, my);
                if (!n.Expanded) g.DrawLine(SystemPens.ControlText, mx, b.Y + 2, mx, b.Bottom - 2);
            }
            if (!l.check.IsEmpty)
            {
                var a = new CustomDrawNodeCheckBoxEventArgs(g, l.check, look, n);
                CustomDrawNodeCheckBox?.Invoke(this, a);
                if (!a.Handled)
                {
                    var st = n.CheckState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal;
                    if (OptionsBehavior.ReadOnly) st |= ButtonState.Inactive;
                    ControlPaint.DrawCheckBox(g, Rectangle.Inflate(l.check, -1, -1), st | ButtonState.Flat);
                    if (n.CheckState == CheckState.Indeterminate) g.FillRectangle(SystemBrushes.ControlDark, Rectangle.Inflate(l.check, -5, -5));
                }
            }
            if (!l.state.IsEmpty && StateImageList is ImageList sil) { var i = StateImageIndexOf(n); if (i >= 0 && i < sil.Images.Count) g.DrawImage(sil.Images[i], l.state); }
            if (!l.select.IsEmpty && SelectImageList is ImageList il) { var i = SelectImageIndexOf(n); if (i >= 0 && i < il.Images.Count) g.DrawImage(il.Images[i], l.select); }
            TextRenderer.DrawText(g, text ?? "", look.FontOr(Font), l.text, look.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
            if (!string.IsNullOrEmpty(e.ErrorText)) e.Paint(e.ClipBounds, DataGridViewPaintParts.ErrorIcon);
            e.Handled = true;
        }
        protected override void OnKeyDown(KeyEventArgs e) => base.OnKeyDown(e);
    }
}
