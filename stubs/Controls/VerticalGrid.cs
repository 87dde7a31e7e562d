// Stand-in for the UI control library: vertical grid (a caption column and a value column per editor row) on a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid.Rows
{
    /// <summary>
    /// Imitates the vertical grid on a two-column DataGridView: each visible row becomes one grid
    /// line, with its caption in the first column and its value in the second. Changes to rows or
    /// row properties call RefreshRows, which rebuilds the visible list and keeps the focused row.
    /// Display, editing and painting go through overrides of the editor container's hooks.
    /// </summary>
    public class RowProperties
    {
        internal Action Changed;
        object value; string caption = "";
        public string Caption { get => caption; set { caption = value ?? ""; Changed?.Invoke(); } }
        public string FieldName { get; set; } = "";
        public object Value { get => value; set { this.value = value; Changed?.Invoke(); } }
        public RepositoryItem RowEdit { get; set; }
        public bool ReadOnly { get; set; }
        public string ToolTip { get; set; }
        public int ImageIndex { get; set; } = -1;
    }

    /// <summary>A row of a vertical grid.</summary>
    public class BaseRow
    {
        bool visible = true, enabled = true;
        public BaseRow() { Properties.Changed = () => Grid?.RefreshRows(); }
        internal VGridControl Grid { get; set; }
        public RowProperties Properties { get; } = new RowProperties();
        public string Name { get; set; } = "";
        public object Tag { get; set; }
        /// <summary>
        /// Only top-level rows are in the grid's list, so a row held in another row's ChildRows
        /// gets -1 here.
        /// </summary>
        public int Index => Grid?.Rows.IndexOf(this) ?? -1;
        public bool Visible { get => visible; set { visible = value; Grid?.RefreshRows(); } }
        public bool Enabled { get => enabled; set { enabled = value; Grid?.Invalidate(); } }
        public int Height { get; set; } = -1;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public List<BaseRow> ChildRows { get; } = new List<BaseRow>();
    }

    public class EditorRow : BaseRow
    {
        public EditorRow() { }
        public EditorRow(string fieldName) { Properties.FieldName = fieldName; }
    }
    public class CategoryRow : BaseRow
    {
        public CategoryRow() { }
        public CategoryRow(string caption) { Properties.Caption = caption; }
    }

    public class VGridRows : IEnumerable<BaseRow>
    {
        readonly List<BaseRow> list = new List<BaseRow>();
        readonly VGridControl grid;
        internal VGridRows(VGridControl grid) { this.grid = grid; }
        public int Count => list.Count;
        public BaseRow this[int index] => list[index];
        public BaseRow this[string name] => list.FirstOrDefault(r => r.Name == name);
        /// <summary>Adds a row and returns its index.</summary>
        public int Add(BaseRow row) { row.Grid = grid; list.Add(row); grid.RefreshRows(); return list.Count - 1; }
        public void AddRange(BaseRow[] rows) { foreach (var r in rows) Add(r); }
        public void Remove(BaseRow row) { if (list.Remove(row)) { row.Grid = null; grid.RefreshRows(); } }
        public void Clear() { foreach (var r in list) r.Grid = null; list.Clear(); grid.RefreshRows(); }
        public int IndexOf(BaseRow row) => list.IndexOf(row);
        public IEnumerator<BaseRow> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public class CustomDrawRowHeaderCellEventArgs : EventArgs
    {
        public CustomDrawRowHeaderCellEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, BaseRow row) { Graphics = g; Bounds = bounds; Appearance = appearance; Row = row; Caption = row.Properties.Caption; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public BaseRow Row { get; }
        public string Caption { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawRowHeaderCellEventHandler(object sender, CustomDrawRowHeaderCellEventArgs e);

    public class CustomDrawRowValueCellEventArgs : EventArgs
    {
        public CustomDrawRowValueCellEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, BaseRow row, object value, string text) { Graphics = g; Bounds = bounds; Appearance = appearance; Row = row; CellValue = value; CellText = text; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public BaseRow Row { get; }
        public object CellValue { get; }
        public string CellText { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawRowValueCellEventHandler(object sender, CustomDrawRowValueCellEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, object value) { Row = row; Value = value; }
        public BaseRow Row { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}

namespace DevExpress.XtraVerticalGrid
{
    public class VGridOptionsBehavior
    {
        public bool ResizeRowHeaders { get; set; } = true;
        public bool UseTabKey { get; set; } = true;
        public bool Editable { get; set; } = true;
        public bool ResizeHeaderPanel { get; set; } = true;
    }

    public class VGridHitInfo
    {
        public BaseRow Row { get; set; }
        public Point PtMouse { get; set; }
        public bool InValue { get; set; }
        public bool InHeader { get; set; }
    }

    /// <summary>Rows of caption and value; values are edited with the row's RowEdit (text by default).</summary>
    public class VGridControl : EditorContainer, ISupportInitialize
    {
        readonly List<BaseRow> visible = new List<BaseRow>();
        public VGridControl()
        {
            Rows = new VGridRows(this);
            ColumnHeadersVisible = false;
            Columns.Add(new DataGridViewTextBoxColumn { Name = "Caption", AutoSizeMode = DataGridViewAutoSizeColumnMode.None, Width = 150, SortMode = DataGridViewColumnSortMode.NotSortable });
            Columns.Add(new DataGridViewTextBoxColumn { Name = "Value", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, SortMode = DataGridViewColumnSortMode.NotSortable });
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            Columns[0].DefaultCellStyle.BackColor = SystemColors.Control;
        }
        public VGridRows Rows { get; }
        public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();
        public int RowHeaderWidth { get => Columns[0].Width; set => Columns[0].Width = Math.Max(10, value); }
        /// <summary>
        /// This is only stored: the value column always fills the width left after the caption
        /// column, unlike the library, where this sets the width of the value column.
        /// </summary>
        public int RecordWidth { get; set; } = 100;
        public event CustomDrawRowHeaderCellEventHandler CustomDrawRowHeaderCell;
        public event CustomDrawRowValueCellEventHandler CustomDrawRowValueCell;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler FocusedRowChanged;
        /// <summary>
        /// Both forms do nothing on begin, and each Add or property change refreshes the rows at
        /// once, even between BeginInit and EndInit; the library defers those updates until
        /// EndInit.
        /// </summary>
        public new void BeginInit() { }
        public new void EndInit() => RefreshRows();
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => RefreshRows();

        internal void RefreshRows()
        {
            var focus = FocusedRow;
            visible.Clear();
            // Only top-level rows are listed, so ChildRows are never shown; the library displays
            // child rows nested under their parent row.
            visible.AddRange(Rows.Where(r => r.Visible));
            SetRowCount(visible.Count, focus != null ? visible.IndexOf(focus) : -1);
        }
        public BaseRow FocusedRow
        {
            get => CurrentRowIndex >= 0 && CurrentRowIndex < visible.Count ? visible[CurrentRowIndex] : null;
            set { var i = visible.IndexOf(value); if (i >= 0) SetCurrentRow(i); }
        }
        protected override void OnCurrentCellChanged(EventArgs e) { base.OnCurrentCellChanged(e); FocusedRowChanged?.Invoke(this, EventArgs.Empty); }
        public VGridHitInfo CalcHitInfo(Point pt)
        {
            var ht = HitTest(pt.X, pt.Y);
            var info = new VGridHitInfo { PtMouse = pt };
            if (ht.Type == DataGridViewHitTestType.Cell && ht.RowIndex < visible.Count) { info.Row = visible[ht.RowIndex]; info.InHeader = ht.ColumnIndex == 0; info.InValue = ht.ColumnIndex == 1; }
            return info;
        }

        protected override object GetDisplayValue(int row, int col)
        {
            if (row >= visible.Count) return null;
            var r = visible[row];
            if (col == 0) return r.Properties.Caption;
            var v = r.Properties.Value;
            if (r.Properties.RowEdit is RepositoryItemCheckEdit) return Convert.ToBoolean(v ?? false) ? "☑" : "☐";
            if (v is Color c) return c.IsNamedColor ? c.Name : $"{c.R}, {c.G}, {c.B}";
            return r.Properties.RowEdit != null ? r.Properties.RowEdit.GetDisplayText(v) : Convert.ToString(v);
        }
        protected override object GetEditValue(int row, int col) => row < visible.Count ? visible[row].Properties.Value : null;
        protected override RepositoryItem GetEditorItem(int row, int col) => row < visible.Count ? visible[row].Properties.RowEdit : null;
        protected override bool CanEdit(int row, int col) => col == 1 && row < visible.Count && visible[row].Enabled && !visible[row].Properties.ReadOnly && OptionsBehavior.Editable && !(visible[row] is CategoryRow);
        protected override bool IsCheckCell(int row, int col) => col == 1 && row < visible.Count && visible[row].Properties.RowEdit is RepositoryItemCheckEdit;
        protected override bool RaiseShowingEditor(int row, int col) { var e = new CancelEventArgs(); ShowingEditor?.Invoke(this, e); return !e.Cancel; }
        protected override void RaiseEditorValueChanging(int row, int col, object value) { if (row >= 0 && row < visible.Count) CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(visible[row], value)); }
        protected override void PushEditValue(int row, int col, object value)
        {
            if (row >= visible.Count) return;
            var r = visible[row];
            r.Properties.Value = value;
            InvalidateRow(row);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(r, value));
        }
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 0 || e.RowIndex >= visible.Count) return;
            var r = visible[e.RowIndex];
            r.Appearance.ApplyTo(e.CellStyle);
            if (!r.Enabled) e.CellStyle.ForeColor = SystemColors.GrayText;
            if (r is CategoryRow) { e.CellStyle.BackColor = SystemColors.ControlLight; e.CellStyle.Font = new Font(Font, FontStyle.Bold); }
        }
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.Handled || e.RowIndex < 0 || e.RowIndex >= visible.Count || e.ColumnIndex < 0) return;
            var r = visible[e.RowIndex];
            var look = new AppearanceObject { Font = e.CellStyle.Font, ForeColor = e.CellStyle.ForeColor, BackColor = e.CellStyle.BackColor };
            string text = Convert.ToString(e.FormattedValue);
            bool handled;
            if (e.ColumnIndex == 0)
            {
                var a = new CustomDrawRowHeaderCellEventArgs(e.Graphics, e.CellBounds, look, r);
                CustomDrawRowHeaderCell?.Invoke(this, a);
                handled = a.Handled; text = a.Caption;
            }
            else
            {
                var a = new CustomDrawRowValueCellEventArgs(e.Graphics, e.CellBounds, look, r, r.Properties.Value, text);
                CustomDrawRowValueCell?.Invoke(this, a);
                handled = a.Handled; text = a.CellText;
            }
            if (handled) { e.Handled = true; return; }
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            PaintCellBackground(e, selected);
            if (e.ColumnIndex == 1 && r.Properties.Value is Color c)
            {
                var sw = new Rectangle(e.CellBounds.X + 3, e.CellBounds.Y + 3, 14, e.CellBounds.Height - 7);
                using (var b = new SolidBrush(c)) e.Graphics.FillRectangle(b, sw);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, sw);
                text = "     " + text;
            }
            TextRenderer.DrawText(e.Graphics, text ?? "", look.FontOr(Font), e.CellBounds, selected ? e.CellStyle.SelectionForeColor : look.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
            e.Handled = true;
        }
    }
}
