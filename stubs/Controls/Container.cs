// Stand-in for the UI control library: the cell container shared by the grid, tree list and vertical grid (DataGridView in virtual mode with in-place editors).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public partial class BaseEdit
    {
        [ThreadStatic] internal static RepositoryItem PendingProperties;
        /// <summary>Sets the value shown without raising change events (used when an in-place editor opens).</summary>
        internal void InitEditValue(object value) { Quiet(() => { editValue = value; UpdateInner(); }); }
    }
}

namespace DevExpress.XtraEditors.Container
{
    /// <summary>
    /// A DataGridView in virtual mode: the owner supplies cell values; editing happens in an editor of the
    /// control library placed over the cell (so the editor's and repository item's events fire as usual).
    /// </summary>
    public class EditorContainer : DataGridView
    {
        BaseEdit activeEditor;
        int editRow = -1, editCol = -1;
        int updates;
        bool closing;
        ToolTipController toolTipController;

        public EditorContainer()
        {
            VirtualMode = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            ReadOnly = true;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            RowHeadersVisible = false;
            RowHeadersWidth = 22;
            BackgroundColor = SystemColors.Window;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            StandardTab = true;
            AutoGenerateColumns = false;
            ShowCellToolTips = true;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            RowTemplate.Height = 20;
            DataError += (s, e) => { e.ThrowException = false; };
        }

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        /// <summary>
        /// LookAndFeel is a new object that nothing here reads, so skin or style settings made on
        /// it do not change how this grid paints. In the control library, these settings decide the
        /// control's painting.
        /// </summary>
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public ToolTipController ToolTipController { get => toolTipController; set { toolTipController = value; value?.Attach(this); } }
        public BaseEdit ActiveEditor => activeEditor;
        public bool IsEditing => activeEditor != null;

        public virtual void BeginUpdate() { if (updates++ == 0) SuspendLayout(); }
        public virtual void EndUpdate() { if (updates > 0 && --updates == 0) { ResumeLayout(); OnEndUpdate(); Invalidate(); } }
        protected bool IsUpdateLocked => updates > 0;
        protected virtual void OnEndUpdate() { }

        /// <summary>Sets the number of rows shown (virtual mode) keeping the current row where possible.</summary>
        protected void SetRowCount(int count, int focusRow)
        {
            HideEditor();
            if (ColumnCount == 0) { if (RowCount > 0) Rows.Clear(); return; }
            if (RowCount != count) { Rows.Clear(); if (count > 0) RowCount = count; }
            if (focusRow >= 0 && focusRow < count) SetCurrentRow(focusRow);
            Invalidate();
        }

        int pendingRow = -1;
        /// <summary>Makes a row current (first visible column) without opening an editor; before the handle exists it is kept and applied later.</summary>
        protected void SetCurrentRow(int row)
        {
            if (row < 0 || row >= RowCount) return;
            pendingRow = row;
            var col = CurrentCell != null && Columns[CurrentCell.ColumnIndex].Visible ? CurrentCell.ColumnIndex : FirstVisibleColumn();
            if (col < 0) return;
            try { CurrentCell = Rows[row].Cells[col]; }
            catch (InvalidOperationException)
            {
                // Refused while the grid is inside another current-cell change: try again right after it.
                if (IsHandleCreated) BeginInvoke(new Action(() => { if (pendingRow == row && row < RowCount && (CurrentCell == null || CurrentCell.RowIndex != row)) try { CurrentCell = Rows[row].Cells[col]; pendingRow = -1; } catch (InvalidOperationException) { } }));
            }
            catch (ArgumentException) { }
            if (CurrentCell != null && CurrentCell.RowIndex == row) pendingRow = -1;
            if (!MultiSelect) { ClearSelection(); Rows[row].Selected = true; }
        }
        /// <summary>The current row (or the one waiting for the handle), -1 when none.</summary>
        protected int CurrentRowIndex => CurrentCell != null ? CurrentCell.RowIndex : pendingRow >= 0 && pendingRow < RowCount ? pendingRow : -1;
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (pendingRow >= 0) BeginInvoke(new Action(() => { if (pendingRow >= 0 && pendingRow < RowCount) SetCurrentRow(pendingRow); }));
        }
        protected int FirstVisibleColumn() { var c = Columns.GetFirstColumn(DataGridViewElementStates.Visible); return c?.Index ?? -1; }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValueNeeded(e);
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0) e.Value = GetDisplayValue(e.RowIndex, e.ColumnIndex);
        }

        // ---- what an owner supplies ----
        /// <summary>The value a cell shows (text for text columns, bool/CheckState for check columns, Image for picture columns).</summary>
        protected virtual object GetDisplayValue(int row, int col) => null;
        /// <summary>The cell's value as the editor gets it.</summary>
        protected virtual object GetEditValue(int row, int col) => null;
        /// <summary>The editor settings of a cell; null when it cannot be edited.</summary>
        protected virtual RepositoryItem GetEditorItem(int row, int col) => null;
        protected virtual bool CanEdit(int row, int col) => false;
        protected virtual bool IsCheckCell(int row, int col) => Columns[col] is DataGridViewCheckBoxColumn;
        protected virtual bool RaiseShowingEditor(int row, int col) => true;
        protected virtual void RaiseShownEditor() { }
        protected virtual void RaiseHiddenEditor() { }
        protected virtual void RaiseEditorValueChanging(int row, int col, object value) { }
        /// <summary>Validation of the edited value; false keeps the editor open.</summary>
        protected virtual bool RaiseValidatingEditor(int row, int col, ref object value, out string error) { error = null; return true; }
        /// <summary>Writes an edited value back (and raises the owner's value-changed event).</summary>
        protected virtual void PushEditValue(int row, int col, object value) { }
        protected virtual EditorShowMode ShowMode => EditorShowMode.Default;

        // ---- editing ----
        /// <summary>Opens the in-place editor on the current cell.</summary>
        public virtual void ShowEditor()
        {
            if (CurrentCell != null) ShowEditorAt(CurrentCell.RowIndex, CurrentCell.ColumnIndex);
        }
        protected bool ShowEditorAt(int row, int col)
        {
            if (row < 0 || col < 0 || row >= RowCount || !CanEdit(row, col)) return false;
            if (activeEditor != null && (editRow != row || editCol != col) && !CloseEditor()) return false;
            if (activeEditor != null) return true;
            var item = GetEditorItem(row, col) ?? new RepositoryItemTextEdit();
            if (item is RepositoryItemCheckEdit) { ToggleCheck(row, col); return false; }
            if (!RaiseShowingEditor(row, col)) return false;
            BaseEdit ed;
            BaseEdit.PendingProperties = item;
            try { ed = item.CreateEditor(); } finally { BaseEdit.PendingProperties = null; }
            if (ed == null) return false;
            editRow = row; editCol = col;
            ed.InitEditValue(GetEditValue(row, col));
            var r = GetCellDisplayRectangle(col, row, false);
            ed.Bounds = r;
            ed.Font = Font;
            activeEditor = ed;
            ed.EditValueChanged += (s, e) => { if (activeEditor == ed) RaiseEditorValueChanging(editRow, editCol, ed.EditValue); };
            ed.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { e.Handled = true; CloseEditor(); Focus(); }
                else if (e.KeyCode == Keys.Escape) { e.Handled = true; HideEditor(); Focus(); }
            };
            ed.Leave += (s, e) => { if (activeEditor == ed && !closing) CloseEditor(); };
            Controls.Add(ed);
            ed.BringToFront();
            ed.Focus();
            if (ed is TextEdit te && !(ed is ComboBoxEdit)) te.SelectAll();
            RaiseShownEditor();
            return true;
        }

        /// <summary>Check cells toggle on click: the check editor's Changing event may change or cancel the new value.</summary>
        protected void ToggleCheck(int row, int col)
        {
            if (!CanEdit(row, col)) return;
            var item = GetEditorItem(row, col) as RepositoryItemCheckEdit;
            var old = GetEditValue(row, col);
            var isChecked = item != null ? Equals(old, item.ValueChecked) : old is bool b && b;
            object next = item != null ? (isChecked ? item.ValueUnchecked : item.ValueChecked) : (object)!isChecked;
            var args = new ChangingEventArgs(old, next);
            if (item != null && !item.RaiseEditValueChanging(this, args)) return;
            RaiseEditorValueChanging(row, col, args.NewValue);
            PushEditValue(row, col, args.NewValue);
            item?.RaiseEditValueChanged(this, EventArgs.Empty);
            InvalidateCell(col, row);
        }

        /// <summary>Validates and writes the editor's value, then closes it. False when validation keeps it open.</summary>
        public bool CloseEditor()
        {
            if (activeEditor == null || closing) return true;
            object value = activeEditor.EditValue;
            if (!RaiseValidatingEditor(editRow, editCol, ref value, out var error))
            {
                if (!string.IsNullOrEmpty(error)) new ToolTip().Show(error, activeEditor, 0, activeEditor.Height, 2500);
                return false;
            }
            var (r, c) = (editRow, editCol);
            var old = GetEditValue(r, c);
            HideEditor();
            if (!Equals(old, value)) PushEditValue(r, c, value);
            return true;
        }
        public bool PostEditor() { if (activeEditor == null) return true; var r = editRow; var c = editCol; var ok = CloseEditor(); return ok; }
        public void CancelUpdateCurrentRow() => HideEditor();

        /// <summary>Closes the editor without writing its value.</summary>
        public void HideEditor()
        {
            var ed = activeEditor;
            if (ed == null) return;
            closing = true;
            try
            {
                activeEditor = null;
                var refocus = ed.ContainsFocus;
                Controls.Remove(ed);
                ed.Dispose();
                if (refocus) Focus();
                if (editRow >= 0 && editRow < RowCount) InvalidateRow(editRow);
                editRow = editCol = -1;
                RaiseHiddenEditor();
            }
            finally { closing = false; }
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            var wasCurrent = CurrentCell != null && CurrentCell.RowIndex == e.RowIndex && CurrentCell.ColumnIndex == e.ColumnIndex;
            base.OnCellMouseClick(e);
            if (e.Button != MouseButtons.Left || e.RowIndex < 0 || e.ColumnIndex < 0 || ModifierKeys != Keys.None) return;
            if (IsCheckCell(e.RowIndex, e.ColumnIndex)) { ToggleCheck(e.RowIndex, e.ColumnIndex); return; }
            if (wasCurrent || ShowMode == EditorShowMode.MouseDown || ShowMode == EditorShowMode.MouseUp) ShowEditorAt(e.RowIndex, e.ColumnIndex);
        }
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (activeEditor == null && keyData == Keys.F2 && CurrentCell != null) { ShowEditorAt(CurrentCell.RowIndex, CurrentCell.ColumnIndex); return true; }
            if (activeEditor == null && keyData == Keys.Space && CurrentCell != null && IsCheckCell(CurrentCell.RowIndex, CurrentCell.ColumnIndex)) { ToggleCheck(CurrentCell.RowIndex, CurrentCell.ColumnIndex); return true; }
            return base.ProcessDialogKey(keyData);
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || activeEditor != null || CurrentCell == null || char.IsControl(e.KeyChar)) return;
            if (IsCheckCell(CurrentCell.RowIndex, CurrentCell.ColumnIndex)) return;
            if (ShowEditorAt(CurrentCell.RowIndex, CurrentCell.ColumnIndex) && activeEditor is TextEdit te && !te.Properties.ReadOnly && !(te is ComboBoxEdit))
            { te.SelectedText = e.KeyChar.ToString(); e.Handled = true; }
        }
        protected override void OnScroll(ScrollEventArgs e) { CloseEditor(); base.OnScroll(e); }
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e) { base.OnColumnWidthChanged(e); CloseEditor(); }
        protected override void OnCurrentCellChanged(EventArgs e) { if (activeEditor != null && CurrentCell != null && (CurrentCell.RowIndex != editRow || CurrentCell.ColumnIndex != editCol)) CloseEditor(); base.OnCurrentCellChanged(e); }
        protected override void Dispose(bool disposing) { if (disposing) HideEditor(); base.Dispose(disposing); }

        /// <summary>Mouse event arguments of the control library (DXMouseEventArgs), also for Click and DoubleClick.</summary>
        protected DXMouseEventArgs MouseArgs(EventArgs e)
        {
            if (e is DXMouseEventArgs dx) return dx;
            if (e is MouseEventArgs me) return DXMouseEventArgs.GetMouseArgs(me);
            var p = IsHandleCreated ? PointToClient(MousePosition) : Point.Empty;
            return new DXMouseEventArgs(MouseButtons, 1, p.X, p.Y, 0);
        }
        protected override void OnClick(EventArgs e) => base.OnClick(MouseArgs(e));
        protected override void OnDoubleClick(EventArgs e) => base.OnDoubleClick(MouseArgs(e));
        protected override void OnMouseDown(MouseEventArgs e) => base.OnMouseDown(MouseArgs(e));
        protected override void OnMouseUp(MouseEventArgs e) => base.OnMouseUp(MouseArgs(e));
        /// <summary>A plain left click on an editable check cell goes to its editor (OnCellMouseClick toggles it), not to MouseClick handlers.</summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            var h = HitTest(e.X, e.Y);
            var r = GetCellBounds(h.RowIndex, h.ColumnIndex);
            if (e.Button == MouseButtons.Left && ModifierKeys == Keys.None && h.RowIndex >= 0 && h.ColumnIndex >= 0 && IsCheckCell(h.RowIndex, h.ColumnIndex) && CanEdit(h.RowIndex, h.ColumnIndex))
                OnCellMouseClick(new DataGridViewCellMouseEventArgs(h.ColumnIndex, h.RowIndex, e.X - r.X, e.Y - r.Y, e));
            else base.OnMouseClick(MouseArgs(e));
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e) => base.OnMouseDoubleClick(MouseArgs(e));

        /// <summary>Fills a cell's background (selection colour when selected) and draws its border.</summary>
        protected static void PaintCellBackground(DataGridViewCellPaintingEventArgs e, bool selected)
        {
            using (var b = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor)) e.Graphics.FillRectangle(b, e.CellBounds);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
        }

        /// <summary>Grid-relative bounds of a cell.</summary>
        public Rectangle GetCellBounds(int row, int col) => row < 0 || col < 0 ? Rectangle.Empty : GetCellDisplayRectangle(col, row, false);
    }
}
