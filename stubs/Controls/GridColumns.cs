// Stand-in for the UI control library: grid columns, their options and sort information.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        internal Action Changed;
        bool allowEdit = true, readOnly, allowSize = true, fixedWidth, showCaption = true, allowMove = true;
        DefaultBoolean allowSort = DefaultBoolean.Default;
        public bool AllowEdit { get => allowEdit; set { allowEdit = value; Changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(); } }
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get => allowMove; set { allowMove = value; Changed?.Invoke(); } }
        public bool AllowSize { get => allowSize; set { allowSize = value; Changed?.Invoke(); } }
        public bool FixedWidth { get => fixedWidth; set { fixedWidth = value; Changed?.Invoke(); } }
        /// <summary>Default means allowed.</summary>
        public DefaultBoolean AllowSort { get => allowSort; set { allowSort = value; Changed?.Invoke(); } }
        public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
        internal bool CanSort => allowSort != DefaultBoolean.False;
        public bool ShowCaption { get => showCaption; set { showCaption = value; Changed?.Invoke(); } }
        public bool TabStop { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowAutoFilter { get; set; } = true;
        public bool AllowFilterEditor { get; set; } = true;
    }

    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }
        /// <summary>
        /// FormatType is ignored here, so any non-empty FormatString is applied to formattable
        /// values. DevExpress applies the format string only when FormatType is not None.
        /// </summary>
        public string Format(object value) => value is IFormattable f && !string.IsNullOrEmpty(FormatString) ? f.ToString(FormatString, null) : value?.ToString() ?? "";
    }
    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>A column of a grid view: which field it shows, how and where.</summary>
    public class GridColumn : Component
    {
        string fieldName = "", caption;
        bool visible;
        int visibleIndex = -1, width = 75, minWidth = 20;
        RepositoryItem columnEdit;
        ColumnSortOrder sortOrder;
        int groupIndex = -1;
        public GridColumn()
        {
            OptionsColumn.Changed = () => View?.OnColumnChanged(this, true);
            AppearanceCell.Changed += (s, e) => View?.OnColumnChanged(this, false);
            AppearanceHeader.Changed += (s, e) => View?.OnColumnChanged(this, false);
        }
        public ColumnView View { get; internal set; }
        public string Name { get; set; } = "";
        public string FieldName { get => fieldName; set { fieldName = value ?? ""; View?.OnColumnChanged(this, true); } }
        public string Caption { get => caption ?? ""; set { caption = value; View?.OnColumnChanged(this, true); } }
        public string GetCaption() => string.IsNullOrEmpty(caption) ? fieldName : caption;
        public string CustomizationCaption { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public int AbsoluteIndex => View?.Columns.IndexOf(this) ?? -1;
        public int ColumnHandle => AbsoluteIndex;

        /// <summary>Shown or not; showing puts the column at the end.</summary>
        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                if (value) visibleIndex = View != null ? View.VisibleColumns.Count : (visibleIndex < 0 ? int.MaxValue : visibleIndex);
                else visibleIndex = -1;
                visible = value;
                View?.OnColumnChanged(this, true);
            }
        }
        /// <summary>Position among shown columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get => visible ? (View?.VisibleIndexOf(this) ?? visibleIndex) : -1;
            set
            {
                visible = value >= 0;
                visibleIndex = value;
                View?.MoveColumn(this, value);
            }
        }
        internal int RawVisibleIndex { get => visibleIndex; set => visibleIndex = value; }
        public int Width { get => width; set { width = value; View?.OnColumnChanged(this, false); } }
        public int MinWidth { get => minWidth; set { minWidth = value; View?.OnColumnChanged(this, false); } }
        public int MaxWidth { get; set; }
        public int VisibleWidth => View?.GetColumnWidth(this) ?? width;
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; View?.OnColumnChanged(this, true); } }
        /// <summary>
        /// This returns null when ColumnEdit is unset. In DevExpress, RealColumnEdit falls back to
        /// the default editor for the column's value type.
        /// </summary>
        public RepositoryItem RealColumnEdit => columnEdit;
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public ColumnSortMode SortMode { get; set; }
        public int SortIndex { get; set; } = -1;
        public ColumnSortOrder SortOrder { get => sortOrder; set { if (sortOrder == value) return; sortOrder = value; View?.OnSortChanged(this); } }
        internal void SortOrderQuiet(ColumnSortOrder o) => sortOrder = o;
        /// <summary>Grouping level (-1 none): grouped columns order the rows first and hide unless ShowGroupedColumns.</summary>
        public int GroupIndex { get => groupIndex; set { if (groupIndex == value) return; groupIndex = value; View?.OnGroupChanged(); } }
        public void Group() => GroupIndex = 0;
        public void UnGroup() => GroupIndex = -1;
        public int ImageIndex { get; set; } = -1;
        public StringAlignment ImageAlignment { get; set; }
        public FixedStyle Fixed { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public string UnboundExpression { get; set; }
        /// <summary>Type of the field's values (object when the field is unbound).</summary>
        public Type ColumnType => View?.GetColumnType(this) ?? typeof(object);
        public bool IsVisible => Visible;
        /// <summary>Sizes the column to fit its header and values.</summary>
        public void BestFit() => View?.BestFitColumn(this);
        public override string ToString() => GetCaption();
    }

    /// <summary>The columns of a view.</summary>
    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly ColumnView view;
        public GridColumnCollection(ColumnView view) { this.view = view; }
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public GridColumn ColumnByFieldName(string fieldName) { foreach (var c in this) if (c.FieldName == fieldName) return c; return null; }
        public GridColumn ColumnByName(string name) { foreach (var c in this) if (c.Name == name) return c; return null; }
        public void AddRange(GridColumn[] columns) { view.BeginUpdate(); try { foreach (var c in columns) Add(c); } finally { view.EndUpdate(); } }
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
        public GridColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; return c; }
        public GridColumn AddVisible(string fieldName, string caption) { var c = AddField(fieldName); c.Caption = caption; c.Visible = true; return c; }
        protected override void InsertItem(int index, GridColumn item)
        {
            base.InsertItem(index, item);
            item.View = view;
            if (item.Visible && item.RawVisibleIndex < 0) item.RawVisibleIndex = int.MaxValue;
            view.OnColumnsChanged();
        }
        protected override void RemoveItem(int index) { this[index].View = null; base.RemoveItem(index); view.OnColumnsChanged(); }
        protected override void ClearItems() { foreach (var c in this) c.View = null; base.ClearItems(); view.OnColumnsChanged(); }
        protected override void SetItem(int index, GridColumn item) { this[index].View = null; base.SetItem(index, item); item.View = view; view.OnColumnsChanged(); }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo() { }
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
    }

    /// <summary>The sort columns of a view, first is the main sort.</summary>
    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        readonly ColumnView view;
        bool quiet;
        public GridColumnSortInfoCollection(ColumnView view) { this.view = view; }
        public void AddRange(GridColumnSortInfo[] infos) { quiet = true; try { foreach (var i in infos) Add(i); } finally { quiet = false; } Apply(); }
        public void ClearAndAddRange(GridColumnSortInfo[] infos) { quiet = true; try { Clear(); foreach (var i in infos) Add(i); } finally { quiet = false; } Apply(); }
        public GridColumnSortInfo Add(GridColumn column, ColumnSortOrder order) { var i = new GridColumnSortInfo(column, order); Add(i); return i; }
        internal void SetQuiet(Action a) { quiet = true; try { a(); } finally { quiet = false; } }
        void Apply() { if (!quiet) view.OnSortInfoChanged(); }
        protected override void InsertItem(int index, GridColumnSortInfo item) { base.InsertItem(index, item); Apply(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Apply(); }
        protected override void ClearItems() { base.ClearItems(); Apply(); }
    }
}
