// Stand-in for the UI control library: grid views (rows of a data source, columns, focus, selection, editing events) shown by GridControl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn prev, GridColumn focused) { PrevFocusedColumn = prev; FocusedColumn = focused; }
        public GridColumn PrevFocusedColumn { get; }
        public GridColumn FocusedColumn { get; }
    }
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance) { Graphics = graphics; Bounds = bounds; Appearance = appearance; }
        public Graphics Graphics { get; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache => new DevExpress.Utils.Drawing.GraphicsCache(Graphics);
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);

    public class RowCellCustomDrawEventArgs : CustomDrawEventArgs
    {
        internal Action DefaultPaint;
        public RowCellCustomDrawEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText, object cell)
            : base(g, bounds, appearance) { RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText; Cell = cell; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public object Cell { get; }
        public void DefaultDraw() { DefaultPaint?.Invoke(); Handled = true; }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : CustomDrawEventArgs
    {
        internal Action DefaultPaint;
        public RowObjectCustomDrawEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, int rowHandle, object info) : base(g, bounds, appearance) { RowHandle = rowHandle; Info = info; }
        public int RowHandle { get; }
        public object Info { get; }
        public void DefaultDraw() { DefaultPaint?.Invoke(); Handled = true; }
    }
    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, object value1, object value2, object row1, object row2, int listIndex1, int listIndex2, ColumnSortOrder order)
        { Column = column; Value1 = value1; Value2 = value2; RowObject1 = row1; RowObject2 = row2; ListSourceRowIndex1 = listIndex1; ListSourceRowIndex2 = listIndex2; SortOrder = order; }
        public GridColumn Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public object RowObject1 { get; }
        public object RowObject2 { get; }
        public int ListSourceRowIndex1 { get; }
        public int ListSourceRowIndex2 { get; }
        public ColumnSortOrder SortOrder { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRow) { ListSourceRow = listSourceRow; Visible = true; }
        public int ListSourceRow { get; }
        public bool Visible { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object row, object value, bool isGetData) { Column = column; ListSourceRowIndex = listSourceRowIndex; Row = row; Value = value; IsGetData = isGetData; }
        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Row { get; }
        public object Value { get; set; }
        public bool IsGetData { get; }
        public bool IsSetData => !IsGetData;
    }
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    /// <summary>A view a GridControl shows.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        GridControl grid;
        int updates;
        public string Name { get; set; } = "";
        public object Tag { get; set; }
        public string ViewCaption { get; set; }
        public string ChildGridLevelName { get; set; }
        public bool IsDisposing { get; private set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        /// <summary>The grid that shows this view; setting it makes the view the grid's main view when it has none.</summary>
        public GridControl GridControl
        {
            get => grid;
            set
            {
                if (grid == value) return;
                grid = value;
                if (value != null && value.MainView == null) value.MainView = this;
            }
        }
        internal void SetGrid(GridControl g) => grid = g;
        public object DataSource => grid?.DataSource;
        public bool IsFocusedView => grid != null && grid.MainView == this;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;
        internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void RaiseMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseKeyUp(KeyEventArgs e) => KeyUp?.Invoke(this, e);
        internal void RaiseKeyPress(KeyPressEventArgs e) => KeyPress?.Invoke(this, e);
        internal void RaiseGotFocus() => GotFocus?.Invoke(this, EventArgs.Empty);
        internal void RaiseLostFocus() => LostFocus?.Invoke(this, EventArgs.Empty);

        public virtual void BeginUpdate() => updates++;
        public virtual void EndUpdate() { if (updates > 0 && --updates == 0) OnEndUpdate(); }
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();
        public virtual void BeginDataUpdate() => BeginUpdate();
        public virtual void EndDataUpdate() => EndUpdate();
        protected bool IsLocked => updates > 0;
        protected virtual void OnEndUpdate() { }
        public virtual void RefreshData() { }
        public virtual void LayoutChanged() => grid?.Invalidate();
        public void Invalidate() => grid?.Invalidate();
        public void Focus() => grid?.Focus();
        protected override void Dispose(bool disposing) { IsDisposing = true; base.Dispose(disposing); }
    }

    /// <summary>
    /// A view of rows and columns over a data source (IList, IListSource such as DataTable). Row handles are
    /// positions in the shown (filtered, sorted) order.
    /// </summary>
    public class ColumnView : BaseView
    {
        IList source;
        PropertyDescriptorCollection props;
        readonly List<int> order = new List<int>();
        readonly Dictionary<(object, string), object> unbound = new Dictionary<(object, string), object>();
        bool columnsDirty = true, dataDirty = true;
        int prevFocused = GridControl.InvalidRowHandle;
        int selectionLocks; bool selectionChangedPending;
        GridColumn focusedColumn;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo = new GridColumnSortInfoCollection(this);
        }
        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; }
        public object Images { get; set; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        public ColumnViewOptionsSelection OptionsSelection { get; } = new ColumnViewOptionsSelection();
        public ColumnViewOptionsFilter OptionsFilter { get; } = new ColumnViewOptionsFilter();
        /// <summary>
        /// ActiveFilterString and ActiveFilterEnabled are only stored in this stub, and
        /// ClearColumnsFilter just empties the string. BuildRows filters rows through
        /// CustomRowFilter alone, whereas the library hides rows that do not match the active
        /// filter criteria.
        /// </summary>
        public string ActiveFilterString { get; set; } = "";
        public bool ActiveFilterEnabled { get; set; } = true;

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event RowFilterEventHandler CustomRowFilter;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event EventHandler StartSorting;
        public event EventHandler EndSorting;
        public event EventHandler ColumnFilterChanged;
        public event ClipboardRowPastingEventHandler ClipboardRowPasting;
        public event EventHandler DataSourceChanged;

        // ---- structure ----
        internal void OnColumnsChanged() { columnsDirty = true; Refresh(); }
        internal void OnColumnChanged(GridColumn c, bool structural) { if (structural) columnsDirty = true; else GridControl?.ApplyColumnLook(c); Refresh(); }
        /// <summary>Columns shown, in their visible order.</summary>
        public List<GridColumn> VisibleColumns => Columns.Where(c => c.Visible && (c.GroupIndex < 0 || ShowsGroupedColumns)).OrderBy(c => c.RawVisibleIndex).ToList();
        protected virtual bool ShowsGroupedColumns => true;
        internal void OnGroupChanged() { OnGrouping(true); columnsDirty = true; dataDirty = true; Refresh(); OnGrouping(false); }
        protected virtual void OnGrouping(bool starting) { }
        internal int VisibleIndexOf(GridColumn c) => VisibleColumns.IndexOf(c);
        internal void MoveColumn(GridColumn c, int index)
        {
            var list = VisibleColumns;
            list.Remove(c);
            if (index >= 0) list.Insert(Math.Min(index, list.Count), c);
            for (int i = 0; i < list.Count; i++) list[i].RawVisibleIndex = i;
            columnsDirty = true;
            Refresh();
        }
        internal void Normalize() { var list = VisibleColumns; for (int i = 0; i < list.Count; i++) list[i].RawVisibleIndex = i; }
        internal int GetColumnWidth(GridColumn c) => GridControl?.GetColumnWidth(c) ?? c.Width;
        internal Type GetColumnType(GridColumn c) => Prop(c.FieldName)?.PropertyType ?? typeof(object);
        public GridColumn GetVisibleColumn(int index) { var v = VisibleColumns; return index >= 0 && index < v.Count ? v[index] : null; }

        /// <summary>Applies pending column and data changes to the grid.</summary>
        protected void Refresh()
        {
            if (IsLocked || GridControl == null || GridControl.MainView != this || GridControl.IsUpdating) return;
            if (columnsDirty) { columnsDirty = false; Normalize(); GridControl.BuildColumns(this); dataDirty = true; }
            if (dataDirty) { dataDirty = false; BuildRows(); }
            GridControl.Invalidate();
        }
        protected override void OnEndUpdate() => Refresh();
        internal void Attach() { columnsDirty = true; dataDirty = true; Refresh(); }

        /// <summary>Called when the grid's data source changed.</summary>
        internal void OnDataSourceChanged()
        {
            if (source is IBindingList old) old.ListChanged -= OnListChanged;
            source = null; props = null; unbound.Clear();
            var ds = GridControl?.DataSource;
            if (ds != null)
            {
                var list = ListBindingHelper.GetList(ds, GridControl.DataMember);
                source = list as IList ?? (list is IEnumerable en ? en.Cast<object>().ToList() : null);
                props = source != null ? ListBindingHelper.GetListItemProperties(source) : null;
                if (source is IBindingList bl) bl.ListChanged += OnListChanged;
                populatePending = Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns && props != null;
                columnsDirty = true;
                if (GridControl.IsHandleCreated || GridControl.HasBindingContext) OnGridShown();
            }
            dataDirty = true;
            Refresh();
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }
        bool populatePending;
        /// <summary>Columns for every field are made once the grid can bind (it sits in a form or user control, or is shown) and has no columns of its own.</summary>
        internal void OnGridShown()
        {
            if (!populatePending) return;
            populatePending = false;
            if (Columns.Count == 0 && props != null) PopulateColumns();
        }
        /// <summary>Rows added, removed or changed in a binding list (DataView, BindingList) show at once.</summary>
        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0)
            {
                var h = order.IndexOf(e.NewIndex);
                if (h >= 0) { GridControl?.InvalidateRowHandle(h); return; }
            }
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted || e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
                props = ListBindingHelper.GetListItemProperties(source);
            dataDirty = true;
            Refresh();
        }
        /// <summary>Re-reads the data source (rows added or removed).</summary>
        public override void RefreshData()
        {
            if (GridControl != null && source == null && GridControl.DataSource != null) { OnDataSourceChanged(); return; }
            dataDirty = true; Refresh();
        }
        public void PopulateColumns()
        {
            if (props == null) return;
            BeginUpdate();
            try { Columns.Clear(); foreach (PropertyDescriptor p in props) { var c = new GridColumn { FieldName = p.Name, Caption = p.DisplayName }; Columns.Add(c); c.Visible = true; } }
            finally { EndUpdate(); }
        }
        PropertyDescriptor Prop(string field)
        {
            if (props == null || string.IsNullOrEmpty(field)) return null;
            var p = props.Find(field, false);
            if (p == null && source is ITypedList) { props = ListBindingHelper.GetListItemProperties(source); p = props.Find(field, false); }
            return p;
        }

        /// <summary>Builds the shown row order: rows passing CustomRowFilter, sorted by the sort columns.</summary>
        void BuildRows()
        {
            var focusedRow = GetFocusedRow();
            order.Clear();
            if (source != null)
                for (int i = 0; i < source.Count; i++)
                {
                    var f = new RowFilterEventArgs(i);
                    CustomRowFilter?.Invoke(this, f);
                    if (!f.Handled || f.Visible) order.Add(i);
                }
            SortRows();
            BuildGroups();
            var handle = focusedRow != null ? order.FindIndex(i => Equals(source[i], focusedRow)) : -1;
            if (handle < 0 && order.Count > 0) handle = Math.Min(Math.Max(0, prevFocused), order.Count - 1);
            var index = IndexOfHandle(handle);
            if (index < 0 && DisplayCount > 0) index = 0;
            GridControl.ShowRows(this, DisplayCount, index);
            CheckFocusChanged();
        }

        /// <summary>Grouped columns first (rows of one group come together), then the sort columns.</summary>
        IEnumerable<GridColumnSortInfo> SortColumns()
        {
            var groups = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            var sorts = SortInfo.Count > 0 ? SortInfo.Where(s => s.Column != null && s.SortOrder != ColumnSortOrder.None).ToList()
                : Columns.Where(c => c.SortOrder != ColumnSortOrder.None).Select(c => new GridColumnSortInfo(c, c.SortOrder)).ToList();
            return groups.Select(c => new GridColumnSortInfo(c, c.SortOrder == ColumnSortOrder.Descending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending))
                .Concat(sorts.Where(s => !groups.Contains(s.Column)));
        }
        internal event CustomColumnSortEventHandler CustomColumnGroupInternal;
        void SortRows()
        {
            var sorts = SortColumns().ToList();
            if (sorts.Count == 0 || source == null) return;
            StartSorting?.Invoke(this, EventArgs.Empty);
            var keyed = order.Select((src, pos) => (src, pos)).ToList();
            keyed.Sort((a, b) =>
            {
                foreach (var s in sorts)
                {
                    var c = s.Column;
                    object v1 = GetListSourceValue(a.src, c), v2 = GetListSourceValue(b.src, c);
                    int r;
                    if (c.GroupIndex >= 0 && CustomColumnGroupInternal != null)
                    {
                        var e = new CustomColumnSortEventArgs(c, v1, v2, source[a.src], source[b.src], a.src, b.src, s.SortOrder);
                        CustomColumnGroupInternal(this, e);
                        r = e.Handled ? e.Result : CompareValues(c, v1, v2);
                    }
                    else if (c.SortMode == ColumnSortMode.Custom || CustomColumnSort != null)
                    {
                        var e = new CustomColumnSortEventArgs(c, v1, v2, source[a.src], source[b.src], a.src, b.src, s.SortOrder);
                        CustomColumnSort?.Invoke(this, e);
                        r = e.Handled ? e.Result : CompareValues(c, v1, v2);
                    }
                    else r = CompareValues(c, v1, v2);
                    if (r != 0) return s.SortOrder == ColumnSortOrder.Descending ? -r : r;
                }
                return a.pos.CompareTo(b.pos);
            });
            order.Clear();
            order.AddRange(keyed.Select(k => k.src));
            EndSorting?.Invoke(this, EventArgs.Empty);
        }
        int CompareValues(GridColumn c, object v1, object v2)
        {
            if (c.SortMode == ColumnSortMode.DisplayText) return string.Compare(DisplayText(c, v1), DisplayText(c, v2), StringComparison.CurrentCultureIgnoreCase);
            if (v1 == null || v1 == DBNull.Value) return v2 == null || v2 == DBNull.Value ? 0 : -1;
            if (v2 == null || v2 == DBNull.Value) return 1;
            if (v1 is string s1 && v2 is string s2) return string.Compare(s1, s2, StringComparison.CurrentCultureIgnoreCase);
            if (v1 is IComparable cmp && v1.GetType() == v2.GetType()) return cmp.CompareTo(v2);
            return string.Compare(v1.ToString(), v2.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
        internal void OnSortChanged(GridColumn c)
        {
            SortInfo.SetQuiet(() =>
            {
                for (int i = SortInfo.Count - 1; i >= 0; i--) if (SortInfo[i].Column == c) SortInfo.RemoveAt(i);
                if (c.SortOrder != ColumnSortOrder.None) SortInfo.Insert(0, new GridColumnSortInfo(c, c.SortOrder));
            });
            foreach (var col in Columns) GridControl?.ApplyColumnLook(col);
            dataDirty = true; Refresh();
        }
        internal void OnSortInfoChanged()
        {
            foreach (var c in Columns) c.SortOrderQuiet(ColumnSortOrder.None);
            foreach (var s in SortInfo) s.Column?.SortOrderQuiet(s.SortOrder);
            foreach (var col in Columns) GridControl?.ApplyColumnLook(col);
            dataDirty = true; Refresh();
        }
        public void ClearSorting() { SortInfo.Clear(); }
        public void BeginSort() => BeginUpdate();
        public void EndSort() => EndUpdate();

        // ---- rows and values ----
        public int RowCount => order.Count;
        public int DataRowCount => order.Count;
        bool IsData(int rowHandle) => rowHandle >= 0 && rowHandle < order.Count;
        public bool IsValidRowHandle(int rowHandle) => IsData(rowHandle) || groups.ContainsKey(rowHandle);
        public bool IsDataRow(int rowHandle) => IsData(rowHandle);
        public bool IsGroupRow(int rowHandle) => groups.ContainsKey(rowHandle);
        public bool IsNewItemRow(int rowHandle) => rowHandle == GridControl.NewItemRowHandle;
        public int GetRowLevel(int rowHandle) => groups.TryGetValue(rowHandle, out var g) ? g.Level : GroupLevels;
        public int GetVisibleIndex(int rowHandle) => IndexOfHandle(rowHandle);
        public int GetVisibleRowHandle(int visibleIndex) => visibleIndex >= 0 && visibleIndex < DisplayCount ? HandleAt(visibleIndex) : GridControl.InvalidRowHandle;
        /// <summary>The row handle of the row at a data source index.</summary>
        public int GetRowHandle(int listSourceIndex) { var h = order.IndexOf(listSourceIndex); return h >= 0 ? h : GridControl.InvalidRowHandle; }
        public int GetDataSourceRowIndex(int rowHandle) => IsData(rowHandle) ? order[rowHandle] : -1;
        /// <summary>The data source object of a row.</summary>
        /// <summary>The row's list item; null for a row the list no longer holds (removed before the rows were rebuilt).</summary>
        public object GetRow(int rowHandle) => IsData(rowHandle) && order[rowHandle] < source.Count ? source[order[rowHandle]] : null;
        public System.Data.DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as System.Data.DataRowView)?.Row;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public System.Data.DataRow GetFocusedDataRow() => GetDataRow(FocusedRowHandle);
        public int FindRow(object row) { if (source == null) return GridControl.InvalidRowHandle; var i = source.IndexOf(row); return i < 0 ? GridControl.InvalidRowHandle : GetRowHandle(i); }
        public int LocateByValue(string fieldName, object value)
        {
            var c = Columns.ColumnByFieldName(fieldName);
            for (int h = 0; h < order.Count; h++) if (Equals(c != null ? GetRowCellValue(h, c) : GetListSourceValue(order[h], fieldName), value)) return h;
            return GridControl.InvalidRowHandle;
        }

        object GetListSourceValue(int listIndex, GridColumn c) => GetListSourceValue(listIndex, c.FieldName, c);
        object GetListSourceValue(int listIndex, string field, GridColumn c = null)
        {
            var row = source[listIndex];
            var p = Prop(field);
            if (p != null) return p.GetValue(row);
            unbound.TryGetValue((row, field), out var v);
            if (c != null && CustomUnboundColumnData != null)
            {
                var e = new CustomColumnDataEventArgs(c, listIndex, row, v, true);
                CustomUnboundColumnData(this, e);
                v = e.Value;
            }
            return v;
        }
        public object GetRowCellValue(int rowHandle, GridColumn column) => IsData(rowHandle) && column != null ? GetListSourceValue(order[rowHandle], column) : null;
        public object GetRowCellValue(int rowHandle, string fieldName) => IsData(rowHandle) ? GetListSourceValue(order[rowHandle], fieldName, Columns.ColumnByFieldName(fieldName)) : null;
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public object GetListSourceRowCellValue(int listSourceRowIndex, string fieldName) => source != null && listSourceRowIndex >= 0 && listSourceRowIndex < source.Count ? GetListSourceValue(listSourceRowIndex, fieldName) : null;
        internal string DisplayText(GridColumn c, object value)
        {
            if (value == null || value == DBNull.Value) return c.ColumnEdit?.NullText ?? "";
            if (c.ColumnEdit != null) return c.ColumnEdit.GetDisplayText(value);
            if (value is Image) return "";
            return c.DisplayFormat.Format(value);
        }
        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => column == null ? "" : DisplayText(column, GetRowCellValue(rowHandle, column));
        public string GetRowCellDisplayText(int rowHandle, string fieldName) { var c = Columns.ColumnByFieldName(fieldName); return c == null ? Convert.ToString(GetRowCellValue(rowHandle, fieldName)) : GetRowCellDisplayText(rowHandle, c); }
        public string GetFocusedDisplayText() => GetRowCellDisplayText(FocusedRowHandle, FocusedColumn);

        /// <summary>Writes a cell (the row object's property, or the unbound store) and raises CellValueChanged.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (!IsData(rowHandle) || column == null) return;
            var row = source[order[rowHandle]];
            var p = Prop(column.FieldName);
            if (p != null && !p.IsReadOnly)
            {
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                object v = value;
                if (v != null && v != DBNull.Value && !t.IsInstanceOfType(v)) { try { v = Convert.ChangeType(v, t); } catch (Exception) { } }
                if (row is System.Data.DataRowView drv) { drv.BeginEdit(); p.SetValue(row, v ?? DBNull.Value); drv.EndEdit(); }
                else p.SetValue(row, v);
            }
            else
            {
                unbound[(row, column.FieldName)] = value;
                if (CustomUnboundColumnData != null) CustomUnboundColumnData(this, new CustomColumnDataEventArgs(column, order[rowHandle], row, value, false));
            }
            GridControl?.InvalidateRowHandle(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }
        public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName }, value);
        public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(FocusedRowHandle, column, value);
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(FocusedRowHandle, fieldName, value);
        internal void RaiseCellValueChanging(int rowHandle, GridColumn column, object value) => CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        public void DeleteRow(int rowHandle) { if (IsData(rowHandle) && !source.IsReadOnly && !source.IsFixedSize) { source.RemoveAt(order[rowHandle]); RefreshData(); } }
        public void DeleteSelectedRows() { foreach (var i in GetSelectedRows().Where(IsValidRowHandle).Select(h => order[h]).OrderByDescending(i => i).ToList()) if (!source.IsFixedSize) source.RemoveAt(i); RefreshData(); }
        public void RefreshRow(int rowHandle) => GridControl?.InvalidateRowHandle(rowHandle);
        /// <summary>
        /// RefreshRowCell and InvalidateRowCell repaint the whole row in this stub, where the
        /// library repaints just the one cell.
        /// </summary>
        public void RefreshRowCell(int rowHandle, GridColumn column) => GridControl?.InvalidateRowHandle(rowHandle);
        public void InvalidateRow(int rowHandle) => GridControl?.InvalidateRowHandle(rowHandle);
        public void InvalidateRowCell(int rowHandle, GridColumn column) => GridControl?.InvalidateRowHandle(rowHandle);
        public void UpdateCurrentRow() => CloseEditor();

        // ---- focus and selection ----
        public int FocusedRowHandle
        {
            get => GridControl?.MainView == this ? GridControl.CurrentRowHandle : GridControl.InvalidRowHandle;
            set
            {
                if (GridControl?.MainView != this || !IsValidRowHandle(value)) return;
                if (display != null && IndexOfHandle(value) < 0)
                {
                    for (var p = GetParentRowHandle(value); groups.ContainsKey(p); p = groups[p].Parent) expanded[groups[p].Key] = true;
                    ShowDisplay();
                }
                GridControl.FocusRowHandle(value); CheckFocusChanged();
            }
        }
        internal void CheckFocusChanged()
        {
            var now = FocusedRowHandle;
            if (now == prevFocused) return;
            var prev = prevFocused;
            prevFocused = now;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, now));
        }
        public GridColumn FocusedColumn
        {
            get => GridControl?.MainView == this ? GridControl.CurrentColumn ?? focusedColumn : focusedColumn;
            set
            {
                var prev = FocusedColumn;
                focusedColumn = value;
                if (GridControl?.MainView == this) GridControl.FocusColumn(value);
                if (prev != value) FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, value));
            }
        }
        internal void RaiseFocusedColumnChanged(GridColumn prev, GridColumn now) { focusedColumn = now; FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, now)); }
        public void MoveFirst() => FocusedRowHandle = 0;
        public void MoveLast() => FocusedRowHandle = RowCount - 1;
        public void MoveNext() { if (FocusedRowHandle + 1 < RowCount) FocusedRowHandle = FocusedRowHandle + 1; }
        public void MovePrev() { if (FocusedRowHandle > 0) FocusedRowHandle = FocusedRowHandle - 1; }
        public void MakeRowVisible(int rowHandle) => MakeRowVisible(rowHandle, false);
        public void MakeRowVisible(int rowHandle, bool invalidate) => GridControl?.ScrollToHandle(rowHandle);
        public int TopRowIndex { get => GridControl?.FirstDisplayedScrollingRowIndex ?? 0; set { if (GridControl != null && value >= 0 && value < GridControl.RowCount) GridControl.FirstDisplayedScrollingRowIndex = value; } }

        /// <summary>Selected row handles, ascending; in single selection, the focused row.</summary>
        public int[] GetSelectedRows()
        {
            if (GridControl == null || GridControl.MainView != this) return new int[0];
            var rows = GridControl.SelectedRowHandles();
            if (rows.Length == 0 && !OptionsSelection.MultiSelect && IsValidRowHandle(FocusedRowHandle)) rows = new[] { FocusedRowHandle };
            return rows;
        }
        public int SelectedRowsCount => GetSelectedRows().Length;
        public bool IsRowSelected(int rowHandle) => GetSelectedRows().Contains(rowHandle);
        public void SelectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) { GridControl?.SetRowSelected(rowHandle, true); } }
        public void UnselectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) GridControl?.SetRowSelected(rowHandle, false); }
        public void SelectRange(int start, int end) { BeginSelection(); try { for (int h = Math.Min(start, end); h <= Math.Max(start, end); h++) SelectRow(h); } finally { EndSelection(); } }
        public void SelectAll() { BeginSelection(); try { for (int h = 0; h < RowCount; h++) SelectRow(h); } finally { EndSelection(); } }
        public void ClearSelection() => GridControl?.ClearRowSelection();
        public void InvertRowSelection(int rowHandle) { if (IsRowSelected(rowHandle)) UnselectRow(rowHandle); else SelectRow(rowHandle); }
        public void BeginSelection() => selectionLocks++;
        public void EndSelection() { if (selectionLocks > 0 && --selectionLocks == 0 && selectionChangedPending) { selectionChangedPending = false; SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs()); } }
        internal void RaiseSelectionChanged()
        {
            if (selectionLocks > 0) { selectionChangedPending = true; return; }
            SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs());
        }

        // ---- editing ----
        public DevExpress.XtraEditors.BaseEdit ActiveEditor => GridControl?.MainView == this ? GridControl.ActiveEditor : null;
        public bool IsEditing => ActiveEditor != null;
        public object EditingValue { get => ActiveEditor?.EditValue; set { if (ActiveEditor != null) ActiveEditor.EditValue = value; } }
        public void ShowEditor() => GridControl?.ShowEditor();
        public void HideEditor() => GridControl?.HideEditor();
        public void CloseEditor() => GridControl?.CloseEditor();
        public bool PostEditor() => GridControl?.PostEditor() ?? true;
        internal bool RaiseShowingEditor() { var e = new CancelEventArgs(); ShowingEditor?.Invoke(this, e); return !e.Cancel; }
        internal void RaiseShownEditor() => ShownEditor?.Invoke(this, EventArgs.Empty);
        internal void RaiseHiddenEditor() => HiddenEditor?.Invoke(this, EventArgs.Empty);
        internal bool RaiseValidatingEditor(ref object value, out string error)
        {
            var e = new BaseContainerValidateEditorEventArgs(value);
            ValidatingEditor?.Invoke(this, e);
            value = e.Value; error = e.ErrorText;
            return e.Valid;
        }
        /// <summary>Pastes tab-separated clipboard rows into the shown columns from the focused row on.</summary>
        public void PasteFromClipboard()
        {
            var text = Clipboard.ContainsText() ? Clipboard.GetText() : "";
            var lines = text.Replace("\r\n", "\n").Split('\n').Where(l => l.Length > 0).ToArray();
            var cols = VisibleColumns;
            int h = Math.Max(0, FocusedRowHandle);
            foreach (var line in lines)
            {
                if (!IsData(h)) break;
                var cells = line.Split('\t');
                var values = new Dictionary<GridColumn, object>();
                var start = Math.Max(0, cols.IndexOf(FocusedColumn));
                for (int i = 0; i < cells.Length && start + i < cols.Count; i++) values[cols[start + i]] = cells[i];
                var e = new ClipboardRowPastingEventArgs(h, lines.Length, values);
                ClipboardRowPasting?.Invoke(this, e);
                if (!e.Cancel) foreach (var kv in values) if (kv.Key.OptionsColumn.AllowEdit && !kv.Key.OptionsColumn.ReadOnly) SetRowCellValue(h, kv.Key, kv.Value);
                h++;
            }
        }
        /// <summary>Copies the selected rows' shown texts, tab separated.</summary>
        public void CopyToClipboard()
        {
            // OptionsBehavior.CopyToClipboardWithColumnHeaders is not read here, so no header line
            // is ever copied. The library puts the column captions first when that option is on,
            // which is its default.
            var cols = VisibleColumns;
            var lines = GetSelectedRows().Where(IsValidRowHandle).Select(h => string.Join("\t", cols.Select(c => GetRowCellDisplayText(h, c))));
            var text = string.Join(Environment.NewLine, lines);
            if (text.Length > 0) Clipboard.SetText(text);
        }
        internal void BestFitColumn(GridColumn c) => GridControl?.BestFit(c);
        public void BestFitColumns() { foreach (var c in VisibleColumns) BestFitColumn(c); }
        public void ExpandAllGroups() { foreach (var g in groups.Values) expanded[g.Key] = true; ShowDisplay(); }
        public void CollapseAllGroups() { foreach (var g in groups.Values) expanded[g.Key] = false; ShowDisplay(); }

        // ---- grouping: group rows have negative handles, data rows keep their handles ----
        internal class GroupRow
        {
            public int Handle, Level, Parent, FirstData, LastData;
            public GridColumn Column;
            public object Value;
            public string Key;
            public readonly List<int> Children = new List<int>();
        }
        readonly Dictionary<int, GroupRow> groups = new Dictionary<int, GroupRow>();
        readonly Dictionary<string, bool> expanded = new Dictionary<string, bool>();
        List<int> display;
        Dictionary<int, int> displayIndex;
        int GroupLevels => Columns.Count(c => c.GroupIndex >= 0);
        internal int DisplayCount => display?.Count ?? order.Count;
        /// <summary>Row handle shown at a grid row.</summary>
        internal int HandleAt(int rowIndex) => display == null ? rowIndex : rowIndex >= 0 && rowIndex < display.Count ? display[rowIndex] : GridControl.InvalidRowHandle;
        /// <summary>Grid row showing a row handle, -1 when hidden in a collapsed group.</summary>
        internal int IndexOfHandle(int handle) => display == null ? (IsData(handle) ? handle : -1) : displayIndex.TryGetValue(handle, out var i) ? i : -1;
        internal GroupRow GetGroup(int handle) => groups.TryGetValue(handle, out var g) ? g : null;

        void BuildGroups()
        {
            groups.Clear();
            var cols = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            if (cols.Count == 0 || source == null) { display = null; displayIndex = null; return; }
            int next = -1;
            void Build(int level, int from, int to, int parent, List<int> into, string keyPrefix)
            {
                if (level >= cols.Count) { for (int i = from; i < to; i++) into.Add(i); return; }
                var c = cols[level];
                int start = from;
                while (start < to)
                {
                    var v = GetListSourceValue(order[start], c);
                    int end = start + 1;
                    while (end < to && SameGroup(c, v, GetListSourceValue(order[end], c), start, end)) end++;
                    var g = new GroupRow { Handle = next--, Level = level, Parent = parent, Column = c, Value = v, FirstData = start, LastData = end - 1 };
                    g.Key = keyPrefix + "|" + c.FieldName + "=" + Convert.ToString(v);
                    groups[g.Handle] = g;
                    into.Add(g.Handle);
                    Build(level + 1, start, end, g.Handle, g.Children, g.Key);
                    start = end;
                }
            }
            var roots = new List<int>();
            Build(0, 0, order.Count, GridControl.InvalidRowHandle, roots, "");
            rootGroups = roots;
            Flatten();
        }
        List<int> rootGroups = new List<int>();
        bool SameGroup(GridColumn c, object v1, object v2, int i1, int i2)
        {
            if (CustomColumnGroupInternal != null)
            {
                var e = new CustomColumnSortEventArgs(c, v1, v2, source[order[i1]], source[order[i2]], order[i1], order[i2], ColumnSortOrder.Ascending);
                CustomColumnGroupInternal(this, e);
                if (e.Handled) return e.Result == 0;
            }
            return CompareValues(c, v1, v2) == 0;
        }
        void Flatten()
        {
            display = new List<int>();
            void Add(List<int> handles)
            {
                foreach (var h in handles)
                {
                    display.Add(h);
                    if (h < 0 && GetRowExpanded(h)) Add(groups[h].Children);
                }
            }
            Add(rootGroups);
            displayIndex = new Dictionary<int, int>();
            for (int i = 0; i < display.Count; i++) displayIndex[display[i]] = i;
        }
        /// <summary>Re-shows the rows after a group was expanded or collapsed.</summary>
        void ShowDisplay()
        {
            if (display == null || GridControl == null || GridControl.MainView != this) return;
            var focus = FocusedRowHandle;
            Flatten();
            var idx = IndexOfHandle(focus);
            if (idx < 0 && focus >= 0) { var g = groups.Values.Where(x => x.FirstData <= focus && focus <= x.LastData).OrderByDescending(x => x.Level).FirstOrDefault(); idx = g != null ? IndexOfHandle(g.Handle) : -1; }
            GridControl.ShowRows(this, display.Count, idx);
            CheckFocusChanged();
        }
        public bool GetRowExpanded(int rowHandle) => groups.TryGetValue(rowHandle, out var g) && (expanded.TryGetValue(g.Key, out var e) ? e : OptionsBehavior.AutoExpandAllGroups);
        public void SetRowExpanded(int rowHandle, bool value) { if (groups.TryGetValue(rowHandle, out var g)) { expanded[g.Key] = value; ShowDisplay(); } }
        public void SetRowExpanded(int rowHandle, bool value, bool recursive)
        {
            if (!groups.TryGetValue(rowHandle, out var g)) return;
            expanded[g.Key] = value;
            if (recursive) foreach (var c in groups.Values.Where(x => x.Key.StartsWith(g.Key + "|"))) expanded[c.Key] = value;
            ShowDisplay();
        }
        public void ExpandGroupRow(int rowHandle) => SetRowExpanded(rowHandle, true);
        public void CollapseGroupRow(int rowHandle) => SetRowExpanded(rowHandle, false);
        public int GetChildRowCount(int rowHandle) => groups.TryGetValue(rowHandle, out var g) ? g.Children.Count : 0;
        public int GetChildRowHandle(int rowHandle, int childIndex) => groups.TryGetValue(rowHandle, out var g) && childIndex >= 0 && childIndex < g.Children.Count ? g.Children[childIndex] : GridControl.InvalidRowHandle;
        public int GetParentRowHandle(int rowHandle)
        {
            if (groups.TryGetValue(rowHandle, out var g)) return g.Parent;
            var p = groups.Values.Where(x => x.FirstData <= rowHandle && rowHandle <= x.LastData).OrderByDescending(x => x.Level).FirstOrDefault();
            return p?.Handle ?? GridControl.InvalidRowHandle;
        }
        public object GetGroupRowValue(int rowHandle) => groups.TryGetValue(rowHandle, out var g) ? g.Value : null;
        public string GetGroupRowDisplayText(int rowHandle) => groups.TryGetValue(rowHandle, out var g) ? DisplayText(g.Column, g.Value) : "";
        public void ClearGrouping() { foreach (var c in Columns) c.UnGroup(); }
        public void ClearColumnsFilter() { ActiveFilterString = ""; ColumnFilterChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>An export of the shown rows to a file.</summary>
        public DevExpress.XtraExport.ExportLink CreateExportLink(DevExpress.XtraExport.IExportProvider provider) => new DevExpress.XtraExport.ExportLink(this, provider);
        /// <summary>Header texts and display texts of the shown rows and columns.</summary>
        internal IEnumerable<string[]> ExportRows()
        {
            var cols = VisibleColumns;
            yield return cols.Select(c => c.GetCaption()).ToArray();
            for (int h = 0; h < RowCount; h++) yield return cols.Select(c => GetRowCellDisplayText(h, c)).ToArray();
        }
    }

    public class ColumnViewOptionsBehavior
    {
        internal Action Changed;
        bool editable = true, readOnly;
        public bool Editable { get => editable; set { editable = value; Changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(); } }
        public bool AutoPopulateColumns { get; set; } = true;
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public bool ImmediateUpdateRowPosition { get; set; } = true;
        public EditorShowMode EditorShowMode { get; set; }
        public bool FocusLeaveOnTab { get; set; }
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool AutoUpdateTotalSummary { get; set; } = true;
        public bool KeepSelectedOnClick { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool CacheValuesOnRowUpdating { get; set; }
        public bool AutoExpandAllGroups { get; set; }
        public bool AllowPartialRedrawOnScrolling { get; set; } = true;
        public bool SmartVertScrollBar { get; set; } = true;
        public bool CopyToClipboardWithColumnHeaders { get; set; } = true;
    }

    public class ColumnViewOptionsSelection
    {
        internal Action Changed;
        bool multiSelect;
        public bool MultiSelect { get => multiSelect; set { multiSelect = value; Changed?.Invoke(); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public bool InvertSelection { get; set; }
        public bool UseIndicatorForSelection { get; set; } = true;
        public GridMultiSelectMode MultiSelectMode { get; set; }
        public DefaultBoolean ShowCheckBoxSelectorInColumnHeader { get; set; }
        public bool CheckBoxSelectorColumnWidth { get; set; }
    }

    public class ColumnViewOptionsFilter
    {
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowColumnMRUFilterList { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
        public bool AllowFilterIncrementalSearch { get; set; } = true;
        public DefaultBoolean ShowAllTableValuesInFilterPopup { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

    public class ClipboardRowPastingEventArgs : CancelEventArgs
    {
        public ClipboardRowPastingEventArgs(int rowHandle, int rowCount, Dictionary<GridColumn, object> values) { RowHandle = rowHandle; RowCount = rowCount; Values = values; }
        public int RowHandle { get; }
        public int RowCount { get; }
        public Dictionary<GridColumn, object> Values { get; }
    }
    public delegate void ClipboardRowPastingEventHandler(object sender, ClipboardRowPastingEventArgs e);
}
