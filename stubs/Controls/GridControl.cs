// Stand-in for the UI control library: the grid control that shows its main view on a DataGridView.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraEditors
{
    /// <summary>Record navigator settings of a grid (the stand-in shows no navigator).</summary>
    public class ControlNavigator
    {
        public string Name { get; set; } = "";
        public AnchorStyles Anchor { get; set; }
        public bool Enabled { get; set; } = true;
        public ImeMode ImeMode { get; set; }
        public bool Visible { get; set; }
        public bool ShowToolTips { get; set; }
        public string TextStringFormat { get; set; } = "";
    }
}

namespace DevExpress.XtraGrid
{
    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (var v in views) if (!Contains(v)) Add(v); }
    }

    public class GridLevelNode
    {
        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public List<GridLevelNode> Nodes { get; } = new List<GridLevelNode>();
    }

    /// <summary>Shows its MainView's rows and columns; editing, styles and events go to the view.</summary>
    public class GridControl : EditorContainer
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int AutoFilterRowHandle = int.MinValue + 2;
        BaseView mainView;
        object dataSource;
        readonly List<GridColumn> shown = new List<GridColumn>();
        bool building;
        object[] selectionTold = new object[0];
        int gridUpdates;
        DataGridViewCellPaintingEventArgs painting;

        public GridControl()
        {
            SelectionChanged += (s, e) => { if (!building) { selectionTold = SelectedRowObjects(); View?.RaiseSelectionChanged(); } };
        }
        ColumnView View => mainView as ColumnView;
        GridView GView => mainView as GridView;

        public BaseView MainView
        {
            get => mainView;
            set
            {
                if (mainView == value) return;
                mainView = value;
                if (value != null)
                {
                    value.SetGrid(this);
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    if (value is GridView gv) ApplyViewOptions(gv);
                    (value as ColumnView)?.OnDataSourceChanged();
                }
                else ShowNothing();
            }
        }
        public BaseView DefaultView => mainView;
        /// <summary>
        /// In this stub the getter always gives the main view and the setter does nothing. In
        /// DevExpress, FocusedView reports, and setting it moves focus to, the view that has focus,
        /// which can be a detail view.
        /// </summary>
        public BaseView FocusedView { get => mainView; set { } }
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        public GridLevelNode LevelTree { get; } = new GridLevelNode();
        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
        public bool UseEmbeddedNavigator { get; set; }
        public ViewStyleHashtable Styles { get; } = new ViewStyleHashtable();
        public bool ShowOnlyPredefinedDetails { get; set; }

        /// <summary>The rows' source: IList or IListSource (DataTable, DataSet with DataMember).</summary>
        public new object DataSource
        {
            get => dataSource;
            set { dataSource = value; View?.OnDataSourceChanged(); }
        }
        public new string DataMember { get => dm; set { dm = value ?? ""; View?.OnDataSourceChanged(); } }
        string dm = "";
        /// <summary>Re-reads the data source after rows were added or removed.</summary>
        public void RefreshDataSource() => View?.RefreshData();
        public void ForceInitialize() { View?.OnGridShown(); View?.RefreshData(); }
        internal bool IsUpdating => gridUpdates > 0;
        public override void BeginUpdate() { gridUpdates++; base.BeginUpdate(); }
        public override void EndUpdate() { if (gridUpdates > 0) gridUpdates--; base.EndUpdate(); if (gridUpdates == 0) View?.RefreshData(); }

        // ---- columns and rows (called by the view) ----
        internal void BuildColumns(ColumnView view)
        {
            building = true;
            try
            {
                HideEditor();
                Rows.Clear();
                Columns.Clear();
                shown.Clear();
                foreach (var c in view.VisibleColumns)
                {
                    var item = c.ColumnEdit;
                    var t = view.GetColumnType(c);
                    DataGridViewColumn dc;
                    if (item is RepositoryItemCheckEdit || item == null && (t == typeof(bool) || t == typeof(bool?))) dc = new DataGridViewCheckBoxColumn { ThreeState = true };
                    else if (item is RepositoryItemPictureEdit || typeof(Image).IsAssignableFrom(t)) { dc = new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Zoom }; dc.DefaultCellStyle.NullValue = null; }
                    else dc = new DataGridViewTextBoxColumn();
                    dc.Tag = c;
                    dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                    shown.Add(c);
                    Columns.Add(dc);
                    ApplyColumnLook(c);
                }
                if (view is GridView gv) ApplyViewOptions(gv);
            }
            finally { building = false; }
        }
        internal void ApplyColumnLook(GridColumn c)
        {
            var i = shown.IndexOf(c);
            if (i < 0 || i >= Columns.Count) return;
            var dc = Columns[i];
            var auto = (GView?.OptionsView.ColumnAutoWidth ?? false) && !c.OptionsColumn.FixedWidth;
            dc.HeaderText = c.OptionsColumn.ShowCaption ? c.GetCaption() : "";
            dc.Name = string.IsNullOrEmpty(c.Name) ? c.FieldName : c.Name;
            dc.MinimumWidth = Math.Max(2, c.MinWidth);
            dc.AutoSizeMode = auto ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
            if (auto) dc.FillWeight = Math.Max(1, c.Width); else dc.Width = Math.Max(dc.MinimumWidth, c.Width);
            dc.Resizable = c.OptionsColumn.AllowSize && !c.OptionsColumn.FixedWidth ? DataGridViewTriState.True : DataGridViewTriState.False;
            dc.ToolTipText = c.ToolTip ?? "";
            c.AppearanceCell.ApplyTo(dc.DefaultCellStyle);
            c.AppearanceHeader.ApplyTo(dc.HeaderCell.Style);
            dc.HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : c.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
        }
        internal void ApplyViewOptions(GridView v)
        {
            if (v != mainView) return;
            RowHeadersVisible = v.OptionsView.ShowIndicator;
            ColumnHeadersVisible = v.OptionsView.ShowColumnHeaders;
            var h = v.OptionsView.ShowHorizontalLines != DefaultBoolean.False; var vv = v.OptionsView.ShowVerticalLines != DefaultBoolean.False;
            CellBorderStyle = h && vv ? DataGridViewCellBorderStyle.Single : h ? DataGridViewCellBorderStyle.SingleHorizontal : vv ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None;
            AllowUserToOrderColumns = v.OptionsCustomization.AllowColumnMoving;
            AllowUserToResizeColumns = v.OptionsCustomization.AllowColumnResizing;
            MultiSelect = v.OptionsSelection.MultiSelect;
            if (v.RowHeight > 0) { RowTemplate.Height = v.RowHeight; foreach (DataGridViewRow r in Rows) r.Height = v.RowHeight; }
            var a = v.Appearance;
            ColumnHeadersDefaultCellStyle.ForeColor = a.HeaderPanel.ForeColor.IsEmpty ? SystemColors.ControlText : a.HeaderPanel.ForeColor;
            ColumnHeadersDefaultCellStyle.Font = a.HeaderPanel.FontOr(Font);
            DefaultCellStyle.ForeColor = a.Row.ForeColor.IsEmpty ? SystemColors.ControlText : a.Row.ForeColor;
            DefaultCellStyle.BackColor = a.Row.BackColor.IsEmpty ? SystemColors.Window : a.Row.BackColor;
            DefaultCellStyle.Font = a.Row.FontOr(Font);
            // Rows grow to hold the row font (a larger appearance font otherwise leaves the cells blank).
            if (v.RowHeight <= 0 && RowTemplate.Height < DefaultCellStyle.Font.Height + 6) { RowTemplate.Height = DefaultCellStyle.Font.Height + 6; foreach (DataGridViewRow r in Rows) r.Height = RowTemplate.Height; }
            BackgroundColor = a.Empty.BackColor.IsEmpty ? SystemColors.Window : a.Empty.BackColor;
            DefaultCellStyle.SelectionBackColor = !a.SelectedRow.BackColor.IsEmpty ? a.SelectedRow.BackColor : !a.FocusedRow.BackColor.IsEmpty ? a.FocusedRow.BackColor : SystemColors.Highlight;
            DefaultCellStyle.SelectionForeColor = !a.SelectedRow.ForeColor.IsEmpty ? a.SelectedRow.ForeColor : !a.FocusedRow.ForeColor.IsEmpty ? a.FocusedRow.ForeColor : SystemColors.HighlightText;
            foreach (var c in shown) ApplyColumnLook(c);
        }
        internal void ShowRows(ColumnView view, int count, int focus)
        {
            building = true;
            try { SetRowCount(count, focus); }
            finally { building = false; }
            // A rebuild that leaves other rows selected than the view last heard of tells it once.
            var now = SelectedRowObjects();
            if (now.Length > 0 && !now.SequenceEqual(selectionTold)) { selectionTold = now; View?.RaiseSelectionChanged(); }
        }
        object[] SelectedRowObjects() => View == null ? new object[0] : SelectedRowHandles().Select(View.GetRow).ToArray();
        void ShowNothing() { building = true; try { HideEditor(); Rows.Clear(); Columns.Clear(); shown.Clear(); } finally { building = false; } }
        GridColumn ColumnAt(int col) => col >= 0 && col < shown.Count ? shown[col] : null;
        /// <summary>Row handle shown on a grid row (group rows have negative handles).</summary>
        int H(int row) => View?.HandleAt(row) ?? row;
        int Idx(int handle) => View?.IndexOfHandle(handle) ?? handle;
        bool IsGroup(int row) => H(row) < 0 && row >= 0;
        internal int CurrentRowHandle => CurrentRowIndex >= 0 ? H(CurrentRowIndex) : InvalidRowHandle;
        internal GridColumn CurrentColumn => CurrentCell == null ? null : ColumnAt(CurrentCell.ColumnIndex);
        internal void FocusRowHandle(int handle)
        {
            var h = Idx(handle);
            if (h < 0 || h >= RowCount) return;
            SetCurrentRow(h);
            ScrollToRow(h);
        }
        internal void FocusColumn(GridColumn c)
        {
            var i = shown.IndexOf(c);
            if (i < 0 || CurrentCell == null) return;
            try { CurrentCell = Rows[CurrentCell.RowIndex].Cells[i]; } catch (InvalidOperationException) { }
        }
        internal int[] SelectedRowHandles() => SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).Select(H).ToArray();
        internal void SetRowSelected(int handle, bool selected) { var h = Idx(handle); if (h >= 0 && h < RowCount) Rows[h].Selected = selected; }
        internal void ClearRowSelection() => ClearSelection();
        internal void ScrollToHandle(int handle) => ScrollToRow(Idx(handle));
        internal void ScrollToRow(int h)
        {
            if (h < 0 || h >= RowCount || DisplayedRowCount(false) == 0) return;
            var first = FirstDisplayedScrollingRowIndex;
            var shownRows = DisplayedRowCount(false);
            try { if (h < first) FirstDisplayedScrollingRowIndex = h; else if (h >= first + shownRows) FirstDisplayedScrollingRowIndex = Math.Max(0, h - shownRows + 1); } catch (InvalidOperationException) { }
        }
        internal void InvalidateRowHandle(int handle) { var h = Idx(handle); if (h >= 0 && h < RowCount) InvalidateRow(h); }
        internal int GetColumnWidth(GridColumn c) { var i = shown.IndexOf(c); return i >= 0 && i < Columns.Count ? Columns[i].Width : c.Width; }
        internal void BestFit(GridColumn c) { var i = shown.IndexOf(c); if (i >= 0 && i < Columns.Count) { AutoResizeColumn(i, DataGridViewAutoSizeColumnMode.AllCells); c.Width = Columns[i].Width; } }

        internal GridHitInfo CalcHitInfo(BaseView view, Point pt)
        {
            var info = new GridHitInfo { HitPoint = pt, View = view, IsValid = true };
            if (view != mainView) { info.IsValid = false; return info; }
            var ht = HitTest(pt.X, pt.Y);
            switch (ht.Type)
            {
                case DataGridViewHitTestType.Cell:
                    info.RowHandle = H(ht.RowIndex);
                    if (info.RowHandle < 0) { info.HitTest = GridHitTest.Row; info.GroupRow = true; break; }
                    info.HitTest = GridHitTest.RowCell; info.Column = ColumnAt(ht.ColumnIndex); break;
                case DataGridViewHitTestType.ColumnHeader: info.HitTest = GridHitTest.Column; info.Column = ColumnAt(ht.ColumnIndex); break;
                case DataGridViewHitTestType.RowHeader: info.HitTest = GridHitTest.RowIndicator; info.RowHandle = H(ht.RowIndex); info.GroupRow = info.RowHandle < 0; break;
                case DataGridViewHitTestType.TopLeftHeader: info.HitTest = GridHitTest.ColumnPanel; break;
                case DataGridViewHitTestType.VerticalScrollBar: info.HitTest = GridHitTest.VScrollBar; break;
                case DataGridViewHitTestType.HorizontalScrollBar: info.HitTest = GridHitTest.HScrollBar; break;
                default:
                    if (ColumnHeadersVisible && pt.Y >= 0 && pt.Y < ColumnHeadersHeight) info.HitTest = GridHitTest.ColumnPanel;
                    else if (ClientRectangle.Contains(pt)) info.HitTest = GridHitTest.EmptyRow;
                    break;
            }
            return info;
        }

        // ---- container hooks ----
        protected override object GetDisplayValue(int row, int col)
        {
            var c = ColumnAt(col); var v = View;
            if (c == null || v == null || IsGroup(row)) return null;
            row = H(row);
            var value = v.GetRowCellValue(row, c);
            if (Columns[col] is DataGridViewCheckBoxColumn)
            {
                var item = c.ColumnEdit as RepositoryItemCheckEdit;
                if (value == null || value == DBNull.Value) return CheckState.Indeterminate;
                return Equals(value, item?.ValueChecked ?? true) ? CheckState.Checked : CheckState.Unchecked;
            }
            if (Columns[col] is DataGridViewImageColumn) return value as Image;
            if (GView is GridView gv && gv.HasCustomRowCellEdit)
            {
                var item = gv.GetRowCellEditor(row, c, false);
                if (item != null && item != c.ColumnEdit) return value == null || value == DBNull.Value ? item.NullText : item.GetDisplayText(value);
            }
            return v.DisplayText(c, value);
        }
        protected override object GetEditValue(int row, int col) { var c = ColumnAt(col); return c == null ? null : View?.GetRowCellValue(H(row), c); }
        protected override RepositoryItem GetEditorItem(int row, int col) { var c = ColumnAt(col); return c == null ? null : GView?.GetRowCellEditor(H(row), c, true) ?? c.ColumnEdit; }
        protected override bool CanEdit(int row, int col)
        {
            var c = ColumnAt(col); var v = View;
            if (c == null || v == null || IsGroup(row) || !v.OptionsBehavior.Editable || v.OptionsBehavior.ReadOnly || !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly) return false;
            if (GetEditorItem(row, col) is RepositoryItemPictureEdit || Columns[col] is DataGridViewImageColumn) return false;
            var row0 = v.GetRow(H(row));
            if (row0 != null && !string.IsNullOrEmpty(c.FieldName))
            {
                var p = ListBindingHelper.GetListItemProperties(new[] { row0 }).Find(c.FieldName, false);
                if (row0 is System.Data.DataRowView drv) p = TypeDescriptor.GetProperties(drv).Find(c.FieldName, false);
                if (p != null && p.IsReadOnly) return false;
            }
            return true;
        }
        protected override bool IsCheckCell(int row, int col) => col >= 0 && col < Columns.Count && Columns[col] is DataGridViewCheckBoxColumn && !IsGroup(row);
        protected override bool RaiseShowingEditor(int row, int col) => View?.RaiseShowingEditor() ?? false;
        protected override void RaiseShownEditor() => View?.RaiseShownEditor();
        protected override void RaiseHiddenEditor() => View?.RaiseHiddenEditor();
        protected override void RaiseEditorValueChanging(int row, int col, object value) => View?.RaiseCellValueChanging(H(row), ColumnAt(col), value);
        protected override bool RaiseValidatingEditor(int row, int col, ref object value, out string error)
        {
            if (View == null) { error = null; return true; }
            return View.RaiseValidatingEditor(ref value, out error);
        }
        protected override void PushEditValue(int row, int col, object value) => View?.SetRowCellValue(H(row), ColumnAt(col), value);
        protected override EditorShowMode ShowMode => View?.OptionsBehavior.EditorShowMode ?? EditorShowMode.Default;

        // ---- look ----
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            var gv = GView;
            if (gv == null || e.RowIndex < 0 || e.ColumnIndex < 0 || IsGroup(e.RowIndex)) return;
            var c = ColumnAt(e.ColumnIndex);
            var handle = H(e.RowIndex);
            if (gv.OptionsView.EnableAppearanceEvenRow && e.RowIndex % 2 == 0) gv.Appearance.EvenRow.ApplyTo(e.CellStyle);
            if (gv.OptionsView.EnableAppearanceOddRow && e.RowIndex % 2 == 1) gv.Appearance.OddRow.ApplyTo(e.CellStyle);
            if (!gv.OptionsSelection.EnableAppearanceFocusedRow && !gv.OptionsSelection.MultiSelect) { e.CellStyle.SelectionBackColor = e.CellStyle.BackColor; e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor; }
            if (!gv.HasCellStyle) return;
            var rowLook = new AppearanceObject();
            gv.OnRowStyle(new RowStyleEventArgs(handle, rowLook));
            var look = rowLook.Clone();
            gv.OnRowCellStyle(new RowCellStyleEventArgs(handle, c, look));
            look.ApplyTo(e.CellStyle);
            if (!look.BackColor.IsEmpty) e.CellStyle.SelectionBackColor = ControlPaint.Dark(look.BackColor, 0.1f);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            var gv = GView;
            if (gv == null || e.Handled || e.ColumnIndex < 0) return;
            var c = ColumnAt(e.ColumnIndex);
            if (e.RowIndex == -1)
            {
                if (c != null && c.ImageIndex >= 0 && gv.Images is ImageList il && c.ImageIndex < il.Images.Count)
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                    var img = il.Images[c.ImageIndex];
                    e.Graphics.DrawImage(img, e.CellBounds.X + (e.CellBounds.Width - img.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - img.Height) / 2);
                    e.Handled = true;
                }
                if (!gv.HasCustomDrawColumnHeader || c == null) return;
                var args = e;
                var info = new DevExpress.Utils.Drawing.StyleObjectInfoArgs { Bounds = e.CellBounds, Cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics) };
                var painter = new HeaderPainter(() => { if (!args.Handled) { args.Paint(args.ClipBounds, DataGridViewPaintParts.All); } });
                var he = new ColumnHeaderCustomDrawEventArgs(e.Graphics, e.CellBounds, info.Appearance, c, painter, info);
                gv.OnCustomDrawColumnHeader(he);
                if (he.Handled) e.Handled = true;
                return;
            }
            if (e.RowIndex >= 0 && IsGroup(e.RowIndex)) { e.Handled = true; return; }
            if (e.RowIndex < 0 || !gv.HasCustomDrawCell || c == null) return;
            var rh = H(e.RowIndex);
            var look = new AppearanceObject();
            look.ForeColor = e.CellStyle.ForeColor; look.BackColor = e.CellStyle.BackColor; look.Font = e.CellStyle.Font;
            var value = gv.GetRowCellValue(rh, c);
            var isCheck = Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn;
            var vi = isCheck ? new DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo() : new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo();
            vi.Bounds = e.CellBounds; vi.EditValue = value; vi.DisplayText = gv.DisplayText(c, value);
            if (vi is DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo cvi) cvi.CheckInfo.CheckState = e.Value is CheckState cs ? cs : CheckState.Unchecked;
            var cell = new GridCellInfo(rh, c, e.CellBounds, vi);
            var a = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, look, rh, c, value, vi.DisplayText, cell);
            var pe = e;
            a.DefaultPaint = () => pe.Paint(pe.ClipBounds, DataGridViewPaintParts.All);
            gv.OnCustomDrawCell(a);
            if (a.Handled) { e.Handled = true; return; }
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            if (!look.BackColor.IsEmpty && !selected) e.CellStyle.BackColor = look.BackColor;
            if (!look.ForeColor.IsEmpty && !selected) e.CellStyle.ForeColor = look.ForeColor;
            e.CellStyle.Font = look.FontOr(e.CellStyle.Font);
            if (isCheck && ((DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo)vi).CheckInfo.State == DevExpress.Utils.Drawing.ObjectState.Disabled)
            {
                PaintCellBackground(e, selected);
                var box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - 13) / 2, e.CellBounds.Y + (e.CellBounds.Height - 13) / 2, 13, 13);
                var st = ButtonState.Inactive | (e.Value is CheckState s2 && s2 == CheckState.Checked ? ButtonState.Checked : 0);
                ControlPaint.DrawCheckBox(e.Graphics, box, st);
                e.Handled = true;
            }
            else if (a.DisplayText != vi.DisplayText && !isCheck)
            {
                PaintCellBackground(e, selected);
                TextRenderer.DrawText(e.Graphics, a.DisplayText ?? "", e.CellStyle.Font, e.CellBounds, selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.Left);
                e.Handled = true;
            }
        }

        /// <summary>Group rows: expand button and "Column: value" across the row; CustomDrawGroupRow may draw it instead.</summary>
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            if (!(GView is GridView gv) || !IsGroup(e.RowIndex)) return;
            var g = gv.GetGroup(H(e.RowIndex));
            if (g == null) return;
            var left = RowHeadersVisible ? RowHeadersWidth : 0;
            var r = new Rectangle(e.RowBounds.X + left, e.RowBounds.Y, e.RowBounds.Width - left, e.RowBounds.Height);
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            var button = new Rectangle(r.X + 4 + g.Level * 16, r.Y + (r.Height - 11) / 2, 11, 11);
            var caption = g.Column.GetCaption();
            var format = (gv.GroupFormat ?? "{0}: {1}").Replace("[#image]", "");
            string text;
            // DevExpress fills the third format argument with the group's summary text. Here it is
            // always empty, so group rows never show summaries.
            try { text = string.Format(format, caption, gv.DisplayText(g.Column, g.Value), ""); } catch (FormatException) { text = caption + ": " + gv.DisplayText(g.Column, g.Value); }
            var info = new GridGroupRowInfo { RowHandle = g.Handle, GroupText = text.Trim(), ButtonBounds = button, Bounds = r, Column = g.Column, EditValue = g.Value, IsGroupRowExpanded = gv.GetRowExpanded(g.Handle), Cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics) };
            info.Appearance.Assign(gv.Appearance.GroupRow);
            void Default()
            {
                using (var b = new SolidBrush(selected ? DefaultCellStyle.SelectionBackColor : info.Appearance.BackColor.IsEmpty ? SystemColors.Control : info.Appearance.BackColor)) e.Graphics.FillRectangle(b, r);
                e.Graphics.FillRectangle(SystemBrushes.Window, button);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, button);
                var my = button.Y + button.Height / 2; var mx = button.X + button.Width / 2;
                e.Graphics.DrawLine(SystemPens.ControlText, button.X + 2, my, button.Right - 2, my);
                if (!info.IsGroupRowExpanded) e.Graphics.DrawLine(SystemPens.ControlText, mx, button.Y + 2, mx, button.Bottom - 2);
                var tr = new Rectangle(button.Right + 6, r.Y, Math.Max(0, r.Right - button.Right - 6), r.Height);
                TextRenderer.DrawText(e.Graphics, info.GroupText, info.Appearance.FontOr(new Font(Font, FontStyle.Bold)), tr, selected ? DefaultCellStyle.SelectionForeColor : info.Appearance.ForeColor.IsEmpty ? SystemColors.ControlText : info.Appearance.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            var args = new RowObjectCustomDrawEventArgs(e.Graphics, r, info.Appearance, g.Handle, info) { DefaultPaint = Default };
            gv.OnCustomDrawGroupRow(args);
            if (!args.Handled) Default();
        }
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            if (e.Button == MouseButtons.Left && e.RowIndex >= 0 && IsGroup(e.RowIndex) && e.Clicks == 1 && GView is GridView gv)
            {
                var g = gv.GetGroup(H(e.RowIndex));
                var cell = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                var x = cell.X + e.X - (RowHeadersVisible ? RowHeadersWidth : 0);
                if (g != null && x <= 4 + g.Level * 16 + 14) gv.SetRowExpanded(g.Handle, !gv.GetRowExpanded(g.Handle));
            }
        }
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && IsGroup(e.RowIndex) && GView is GridView gv) { var h = H(e.RowIndex); gv.SetRowExpanded(h, !gv.GetRowExpanded(h)); }
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (CurrentCell != null && IsGroup(CurrentCell.RowIndex) && GView is GridView gv && (keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Enter))
            {
                var h = H(CurrentCell.RowIndex);
                gv.SetRowExpanded(h, keyData == Keys.Enter ? !gv.GetRowExpanded(h) : keyData == Keys.Right);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        class HeaderPainter : DevExpress.Utils.Drawing.ObjectPainter
        {
            readonly Action paint;
            public HeaderPainter(Action paint) { this.paint = paint; }
            public override void DrawObject(DevExpress.Utils.Drawing.ObjectInfoArgs e) => paint();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // This stub raises CustomDrawEmptyForeground only while the view has no rows.
            // DevExpress raises it on every paint, and handlers there check RowCount themselves.
            if (GView is GridView gv && gv.RowCount == 0)
            {
                var top = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
                var r = new Rectangle(0, top, ClientSize.Width, Math.Max(0, ClientSize.Height - top));
                gv.OnCustomDrawEmptyForeground(new CustomDrawEventArgs(e.Graphics, r, gv.Appearance.Empty));
            }
        }

        // ---- events to the view ----
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            var prevCol = View?.FocusedColumn;
            base.OnCurrentCellChanged(e);
            if (building || View == null) return;
            View.CheckFocusChanged();
            var now = CurrentColumn;
            if (now != null && now != prevCol) View.RaiseFocusedColumnChanged(prevCol, now);
        }
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            var c = ColumnAt(e.ColumnIndex);
            if (e.Button != MouseButtons.Left || c == null || !(GView?.OptionsCustomization.AllowSort ?? true) || !c.OptionsColumn.CanSort) return;
            var next = c.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            // In this stub, Ctrl+click keeps the other columns' sort and adds this one, and a
            // click never clears a sort. In DevExpress grids, Shift+click adds a column to the
            // sort and Ctrl+click clears that column's sort.
            if ((ModifierKeys & Keys.Control) == 0) { foreach (var o in View.Columns) if (o != c) o.SortOrderQuiet(ColumnSortOrder.None); }
            c.SortOrder = next;
            foreach (var o in shown) ApplyColumnLook(o);
        }
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            var c = ColumnAt(e.Column.Index);
            if (!building && c != null && e.Column.AutoSizeMode == DataGridViewAutoSizeColumnMode.None && c.Width != e.Column.Width) { building = true; try { c.Width = e.Column.Width; } finally { building = false; } }
        }
        protected override void OnColumnDisplayIndexChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnDisplayIndexChanged(e);
            if (building) return;
            foreach (DataGridViewColumn dc in Columns) if (dc.Tag is GridColumn gc) gc.RawVisibleIndex = dc.DisplayIndex;
        }
        protected override void OnHandleCreated(EventArgs e) { View?.OnGridShown(); base.OnHandleCreated(e); }
        /// <summary>Whether a form or user control holds the grid (data binding can start).</summary>
        internal bool HasBindingContext { get { for (Control c = Parent; c != null; c = c.Parent) if (c is ContainerControl) return true; return false; } }
        protected override void OnParentChanged(EventArgs e) { base.OnParentChanged(e); if (HasBindingContext) View?.OnGridShown(); }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            var a = MouseArgs(e);
            // A right press on a selected row keeps the selection (the context menu acts on every selected row).
            var row = HitTest(e.X, e.Y).RowIndex;
            var keep = e.Button == MouseButtons.Right && row >= 0 && Rows[row].Selected ? SelectedRows.Cast<DataGridViewRow>().ToList() : null;
            base.OnMouseDown(a);
            if (keep != null) foreach (var r in keep) r.Selected = true;
            mainView?.RaiseMouseDown(a);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            var a = MouseArgs(e);
            base.OnMouseUp(a);
            mainView?.RaiseMouseUp(a);
            if (e.Button == MouseButtons.Right && GView is GridView gv) gv.ShowMenuAt(gv.CalcHitInfo(e.Location), e.Location);
        }
        protected override void OnMouseMove(MouseEventArgs e) { var a = MouseArgs(e); base.OnMouseMove(a); mainView?.RaiseMouseMove(a); }
        protected override void OnClick(EventArgs e) { var a = MouseArgs(e); base.OnClick(a); mainView?.RaiseClick(a); }
        protected override void OnDoubleClick(EventArgs e) { var a = MouseArgs(e); base.OnDoubleClick(a); mainView?.RaiseDoubleClick(a); }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            mainView?.RaiseKeyDown(e);
            if (e.Handled) return;
            if (e.Control && !IsEditing && View is ColumnView v)
            {
                if (e.KeyCode == Keys.C) { v.CopyToClipboard(); e.Handled = true; return; }
                if (e.KeyCode == Keys.V && v.OptionsBehavior.Editable && !v.OptionsBehavior.ReadOnly) { v.PasteFromClipboard(); e.Handled = true; return; }
            }
            base.OnKeyDown(e);
        }
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); mainView?.RaiseKeyUp(e); }
        protected override void OnKeyPress(KeyPressEventArgs e) { mainView?.RaiseKeyPress(e); base.OnKeyPress(e); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); mainView?.RaiseGotFocus(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); mainView?.RaiseLostFocus(); }
    }
}
