// Stand-in for the UI control library: editors (text, combo, check, spin, memo, look-up) hosted on Windows Forms controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    /// <summary>
    /// Base of every editor: a container control hosting the Windows Forms control that does the work,
    /// with an edit value, its Changing/Changed events and a settings object (Properties).
    /// </summary>
    [ToolboxItem(false)]
    public partial class BaseEdit : Control, ISupportInitialize
    {
        readonly RepositoryItem properties;
        object editValue;
        protected bool Syncing;
        ToolTipController toolTipController;
        protected Control Inner { get; private set; }

        public BaseEdit()
        {
            var pending = PendingProperties;
            PendingProperties = null;
            properties = pending ?? CreateRepositoryItem();
            if (pending == null) properties.OwnerEdit = this;
            EventHandler changed = (s, e) => { if (!IsDisposed) OnPropertiesChanged(); };
            EventHandler look = (s, e) => { if (!IsDisposed) { properties.Appearance.ApplyTo(this); properties.Appearance.ApplyTo(Inner); } };
            properties.PropertiesChanged += changed;
            properties.Appearance.Changed += look;
            Disposed += (s, e) => { properties.PropertiesChanged -= changed; properties.Appearance.Changed -= look; };
            if (pending != null) properties.Appearance.ApplyTo(this);
            SetStyle(ControlStyles.Selectable | ControlStyles.ContainerControl, true);
            Size = DefaultSize;
        }
        protected override Size DefaultSize => new Size(100, 20);
        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItem();
        public RepositoryItem Properties => properties;
        public virtual string EditorTypeName => GetType().Name;
        public ToolTipController ToolTipController { get => toolTipController; set { toolTipController = value; value?.Attach(this); if (Inner != null) value?.Attach(Inner); } }
        /// <summary>
        /// Settings made through this object are never applied to the hosted Windows Forms control
        /// in this stub. In the library, they choose the skin the editor is painted with.
        /// </summary>
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel => properties.LookAndFeel;
        public BorderStyles BorderStyle { get => properties.BorderStyle; set => properties.BorderStyle = value; }
        public bool EnterMoveNextControl { get; set; }
        public bool IsModified { get; set; }
        public bool AutoSizeInLayoutControl { get; set; }
        public bool ReadOnly { get => properties.ReadOnly; set => properties.ReadOnly = value; }

        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;

        /// <summary>Puts the working Windows Forms control inside and forwards its user events.</summary>
        protected void SetInner(Control c)
        {
            if (Inner != null) { Controls.Remove(Inner); Inner.Dispose(); }
            Inner = c;
            c.Dock = DockStyle.Fill;
            Controls.Add(c);
            c.BringToFront();
            c.Click += (s, e) => OnClick(e);
            c.DoubleClick += (s, e) => OnDoubleClick(e);
            c.MouseDown += (s, e) => OnMouseDown(e);
            c.MouseUp += (s, e) => OnMouseUp(e);
            c.MouseClick += (s, e) => OnMouseClick(e);
            c.MouseMove += (s, e) => OnMouseMove(e);
            c.KeyDown += (s, e) => { OnKeyDown(e); if (!e.Handled) properties.RaiseKeyDown(this, e); if (!e.Handled && EnterMoveNextControl && e.KeyCode == Keys.Enter) { Parent?.SelectNextControl(this, true, true, true, true); e.Handled = true; } };
            c.KeyUp += (s, e) => { OnKeyUp(e); properties.RaiseKeyUp(this, e); };
            c.KeyPress += (s, e) => { OnKeyPress(e); properties.RaiseKeyPress(this, e); };
            toolTipController?.Attach(c);
            properties.Appearance.ApplyTo(c);
        }
        /// <summary>Lays the hosted control out again once made: Mono gives a docked multi-line box its single-line height as its window is made.</summary>
        protected override void OnCreateControl() { OnPropertiesChanged(); base.OnCreateControl(); PerformLayout(); }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); if (Inner != null && Inner.CanFocus) Inner.Focus(); }
        public new bool Focus() => Inner != null && Inner.CanFocus ? Inner.Focus() : base.Focus();
        public new bool Focused => Inner?.Focused ?? base.Focused;
        public void SelectAll() { if (Inner is TextBoxBase t) t.SelectAll(); else if (Inner is ComboBox c) c.SelectAll(); }

        public virtual object EditValue { get => editValue; set => SetEditValue(value, true); }
        public object OldEditValue { get; private set; }

        /// <summary>Changes the value through EditValueChanging (which may cancel) and then EditValueChanged.</summary>
        protected bool SetEditValue(object value, bool updateInner)
        {
            if (Equals(value, editValue)) return true;
            var args = new ChangingEventArgs(editValue, value);
            EditValueChanging?.Invoke(this, args);
            if (!args.Cancel) properties.RaiseEditValueChanging(this, args);
            if (args.Cancel) { if (!updateInner) UpdateInner(); return false; }
            OldEditValue = editValue;
            editValue = args.NewValue;
            IsModified = true;
            if (updateInner) UpdateInner();
            OnEditValueChanged();
            return true;
        }
        /// <summary>Shows the current value in the hosted control.</summary>
        protected virtual void UpdateInner() { }
        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            properties.RaiseEditValueChanged(this, EventArgs.Empty);
        }
        protected virtual void OnPropertiesChanged() { }
        /// <summary>Runs an action on the hosted control without feeding its change events back.</summary>
        protected void Quiet(Action a) { var was = Syncing; Syncing = true; try { a(); } finally { Syncing = was; } }

        public virtual void BeginInit() => properties.BeginInit();
        public virtual void EndInit() { properties.EndInit(); OnPropertiesChanged(); }
        public virtual void Reset() => EditValue = null;
        public virtual bool DoValidate() { var e = new CancelEventArgs(); OnValidating(e); if (!e.Cancel) OnValidated(EventArgs.Empty); return !e.Cancel; }
        public virtual void ClosePopup() { }
        public virtual void ShowPopup() { }
    }

    /// <summary>Single-line text editor on a TextBox.</summary>
    public class TextEdit : BaseEdit
    {
        public TextEdit() { SetInner(CreateInner()); OnPropertiesChanged(); }
        protected virtual Control CreateInner()
        {
            var t = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            t.TextChanged += (s, e) => InnerTextChanged();
            return t;
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
        protected TextBoxBase Box => Inner as TextBoxBase;

        /// <summary>The user typed: the text becomes the edit value unless a handler cancels, then the old text comes back.</summary>
        protected void InnerTextChanged()
        {
            if (Syncing) return;
            var text = Inner.Text;
            if (!Properties.Mask.IsMatch(text)) { Quiet(() => Inner.Text = Convert.ToString(EditValue)); return; }
            if (SetEditValue(ParseText(text), false)) base.OnTextChanged(EventArgs.Empty);
        }
        protected virtual object ParseText(string text) => text;
        protected override void UpdateInner() => Quiet(() => { Inner.Text = Properties.GetDisplayText(EditValue); base.OnTextChanged(EventArgs.Empty); });
        public override string Text { get => Inner?.Text ?? ""; set => EditValue = value; }
        protected override void OnPropertiesChanged()
        {
            if (Box is TextBoxBase b)
            {
                b.ReadOnly = Properties.ReadOnly;
                if (b is TextBox tb)
                {
                    tb.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
                    tb.PasswordChar = Properties.PasswordChar;
                    tb.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
                    tb.CharacterCasing = Properties.CharacterCasing;
                }
            }
        }
        public string SelectedText
        {
            get => Inner is TextBoxBase t ? t.SelectedText : Inner is ComboBox c ? c.SelectedText : "";
            set { if (Inner is TextBoxBase t) t.SelectedText = value; else if (Inner is ComboBox c) c.SelectedText = value; }
        }
        public int SelectionStart
        {
            get => Inner is TextBoxBase t ? t.SelectionStart : Inner is ComboBox c ? c.SelectionStart : 0;
            set { if (Inner is TextBoxBase t) t.SelectionStart = value; else if (Inner is ComboBox c) c.SelectionStart = value; }
        }
        public int SelectionLength
        {
            get => Inner is TextBoxBase t ? t.SelectionLength : Inner is ComboBox c ? c.SelectionLength : 0;
            set { if (Inner is TextBoxBase t) t.SelectionLength = value; else if (Inner is ComboBox c) c.SelectionLength = value; }
        }
        public void DeselectAll() { if (Inner is TextBoxBase t) t.DeselectAll(); else if (Inner is ComboBox c) c.SelectionLength = 0; }
        public void Select(int start, int length) { SelectionStart = start; SelectionLength = length; }
        public void ScrollToCaret() { if (Inner is TextBoxBase t) t.ScrollToCaret(); }
        public void Copy() { if (Inner is TextBoxBase t) t.Copy(); }
        public void Paste() { if (Inner is TextBoxBase t) t.Paste(); }
        public void Cut() { if (Inner is TextBoxBase t) t.Cut(); }
    }

    /// <summary>Multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        protected override Control CreateInner()
        {
            var t = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            t.TextChanged += (s, e) => InnerTextChanged();
            return t;
        }
        protected override Size DefaultSize => new Size(100, 96);
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (Box is TextBox t && Properties != null) { t.ScrollBars = Properties.ScrollBars; t.WordWrap = Properties.WordWrap; t.AcceptsTab = Properties.AcceptsTab; }
        }
        public string[] Lines { get => Box.Lines; set => EditValue = string.Join(Environment.NewLine, value ?? new string[0]); }
    }

    /// <summary>Text editor with side buttons (Properties.Buttons) raising ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        readonly List<Button> sideButtons = new List<Button>();
        public ButtonEdit() { Properties.Buttons.CollectionChanged += (s, e) => BuildButtons(); BuildButtons(); }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        /// <summary>Whether this editor draws the side buttons itself (a drop-down list brings its own).</summary>
        protected virtual bool ShowsSideButtons => true;

        void BuildButtons()
        {
            foreach (var b in sideButtons) { Controls.Remove(b); b.Dispose(); }
            sideButtons.Clear();
            if (!ShowsSideButtons || Properties == null) return;
            foreach (var eb in Properties.Buttons)
            {
                if (!eb.Visible) continue;
                // Each side button is a plain flat Windows Forms button showing only DisplayText
                // or Image, and the button's Kind draws nothing. The library paints a glyph, such
                // as an arrow or ellipsis, for the predefined kinds.
                var b = new Button { Text = eb.DisplayText, Image = eb.Image, Enabled = eb.Enabled, Dock = eb.IsLeft ? DockStyle.Left : DockStyle.Right, Width = eb.Width > 0 ? eb.Width : 22, TabStop = false, Tag = eb, Padding = Padding.Empty, FlatStyle = FlatStyle.Flat };
                b.Click += (s, e) => PerformClick(eb);
                sideButtons.Add(b);
                Controls.Add(b);
            }
            Inner?.BringToFront();
        }
        /// <summary>Presses a side button as the user would.</summary>
        public void PerformClick(EditorButton button)
        {
            var args = new ButtonPressedEventArgs(button);
            ButtonPressed?.Invoke(this, args);
            ButtonClick?.Invoke(this, args);
            Properties.RaiseButtonClick(this, args);
        }
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (Box != null && Properties != null && Properties.TextEditStyle != TextEditStyles.Standard) Box.ReadOnly = true;
            if (Properties != null) foreach (var b in sideButtons) if (b.Tag is EditorButton eb) { b.Enabled = eb.Enabled; b.Visible = eb.Visible; }
        }
    }

    /// <summary>Editor that opens a drop-down (popup) window.</summary>
    public class PopupBaseEdit : ButtonEdit, DevExpress.Utils.Win.IPopupControl
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupBase();
        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;
        public event EventHandler Popup;
        public event CancelEventHandler QueryPopUp;
        public event CloseUpEventHandler CloseUp;
        public event EventHandler Closed;
        protected PopupBaseEdit()
        {
            ButtonClick += (s, e) => { if (e.Button.Kind == ButtonPredefines.Combo || e.Button.Kind == ButtonPredefines.DropDown) ShowPopup(); };
        }
        /// <summary>The open drop-down window, null when closed.</summary>
        public Form PopupForm { get; private set; }
        Control DevExpress.Utils.Win.IPopupControl.PopupWindow => PopupForm;
        public bool IsPopupOpen => PopupForm != null && PopupForm.Visible;

        /// <summary>Fills the drop-down window.</summary>
        protected virtual void FillPopup(Form form) { }
        /// <summary>The value the drop-down chose.</summary>
        protected virtual object GetPopupValue() => EditValue;
        protected virtual Size CalcPopupFormSize()
        {
            var min = Properties.PopupFormMinSize;
            return new Size(Math.Max(Width, min.Width), Math.Max(200, min.Height));
        }

        public override void ShowPopup()
        {
            if (IsPopupOpen || !Enabled || ReadOnly) return;
            var q = new CancelEventArgs();
            QueryPopUp?.Invoke(this, q);
            if (q.Cancel) return;
            var f = new Form { FormBorderStyle = FormBorderStyle.SizableToolWindow, ControlBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Text = "" };
            PopupForm = f;
            FillPopup(f);
            f.Size = CalcPopupFormSize();
            f.Location = PointToScreen(new Point(0, Height));
            f.Deactivate += (s, e) => { if (Properties.CloseOnLostFocus && PopupForm == f) ClosePopup(PopupCloseMode.Normal, false); };
            f.FormClosed += (s, e) => { if (PopupForm == f) PopupForm = null; };
            f.Show(FindForm());
            Popup?.Invoke(this, EventArgs.Empty);
            OnPopupShown();
        }
        public override void ClosePopup() => ClosePopup(PopupCloseMode.Normal, true);

        /// <summary>Closes the drop-down; CloseUp may refuse the value, otherwise it becomes the edit value.</summary>
        protected void ClosePopup(PopupCloseMode mode, bool accept)
        {
            var f = PopupForm;
            if (f == null) return;
            var args = new CloseUpEventArgs(accept ? GetPopupValue() : EditValue, accept, mode);
            CloseUp?.Invoke(this, args);
            PopupForm = null;
            if (args.AcceptValue && accept) AcceptPopupValue(args.Value);
            f.Close();
            Closed?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void AcceptPopupValue(object value) => EditValue = value;
        protected void RaisePopup() { Popup?.Invoke(this, EventArgs.Empty); OnPopupShown(); }
        protected void RaiseCloseUp(CloseUpEventArgs e) { CloseUp?.Invoke(this, e); Closed?.Invoke(this, EventArgs.Empty); }
        /// <summary>Called after the drop-down window has opened.</summary>
        protected virtual void OnPopupShown() { }
        public void CancelPopup() => ClosePopup(PopupCloseMode.Cancel, false);
        protected override void Dispose(bool disposing) { if (disposing && PopupForm != null) { var f = PopupForm; PopupForm = null; f.Close(); } base.Dispose(disposing); }
    }

    /// <summary>Drop-down list editor on a ComboBox; items come from Properties.Items.</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        public ComboBoxEdit()
        {
            Properties.Items.CollectionChanged += (s, e) => { if (!IsDisposed) SyncItems(); };
            SyncItems();
        }
        protected ComboBox Combo => (ComboBox)Inner;
        protected override bool ShowsSideButtons => false;
        protected override Control CreateInner()
        {
            var c = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, IntegralHeight = false };
            c.TextChanged += (s, e) => { if (!Syncing && c.DropDownStyle != ComboBoxStyle.DropDownList && c.SelectedIndex < 0) InnerTextChanged(); };
            c.SelectedIndexChanged += (s, e) => InnerSelectedIndexChanged();
            c.DropDown += (s, e) => RaisePopupEvents(true);
            c.DropDownClosed += (s, e) => RaisePopupEvents(false);
            c.DrawItem += (s, e) => DrawComboItem(e);
            return c;
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemComboBox();
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        /// <summary>
        /// This only drops down the native ComboBox list, so QueryPopUp is never raised and a
        /// handler cannot cancel the opening. In the library, QueryPopUp is raised before the list
        /// opens and can cancel it.
        /// </summary>
        public override void ShowPopup() { if (Inner != null) Combo.DroppedDown = true; }
        public override void ClosePopup() { if (Inner != null) Combo.DroppedDown = false; }
        /// <summary>The list's own drop-down raises Popup when it opens and CloseUp/Closed when it closes.</summary>
        void RaisePopupEvents(bool open)
        {
            if (open) RaisePopup();
            else RaiseCloseUp(new CloseUpEventArgs(EditValue));
        }

        void DrawComboItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0) return;
            var item = Combo.Items[e.Index];
            var args = new ListBoxDrawItemEventArgs(e.Graphics, e.Bounds, e.Index, item, e.State);
            Properties.RaiseDrawItem(this, args);
            if (!args.Handled)
            {
                using (var b = new SolidBrush(args.Appearance.ForeColor.IsEmpty ? e.ForeColor : args.Appearance.ForeColor))
                    e.Graphics.DrawString(GetItemText(item), args.Appearance.FontOr(e.Font), b, e.Bounds);
            }
            e.DrawFocusRectangle();
        }
        protected virtual string GetItemText(object item) => item?.ToString() ?? "";

        /// <summary>Copies Properties.Items into the list, keeping the value.</summary>
        protected void SyncItems()
        {
            if (Inner == null || Properties == null) return;
            Quiet(() =>
            {
                Combo.BeginUpdate();
                Combo.Items.Clear();
                foreach (var i in ItemsForList()) Combo.Items.Add(i);
                Combo.EndUpdate();
                Combo.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
            });
            UpdateInner();
        }
        protected virtual IEnumerable ItemsForList() => Properties.Items;
        protected override void OnPropertiesChanged()
        {
            if (Inner == null || Properties == null) return;
            var style = Properties.TextEditStyle == TextEditStyles.Standard && !Properties.ReadOnly ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            if (Combo.DropDownStyle != style) Quiet(() => Combo.DropDownStyle = style);
            Combo.DrawMode = Properties.HasDrawItem ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
        }
        void InnerSelectedIndexChanged()
        {
            if (Syncing) return;
            var idx = Combo.SelectedIndex;
            if (SetEditValue(ValueOfIndex(idx), false))
            {
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                SelectedValueChanged?.Invoke(this, EventArgs.Empty);
                Properties.RaiseSelectedIndexChanged(this);
                base.OnTextChanged(EventArgs.Empty);
            }
        }
        protected virtual object ValueOfIndex(int idx) => idx >= 0 && idx < Properties.Items.Count ? Properties.Items[idx] : null;
        protected virtual int IndexOfValue(object value)
        {
            for (int i = 0; i < Properties.Items.Count; i++) if (Equals(Properties.Items[i], value)) return i;
            if (value is string s) for (int i = 0; i < Properties.Items.Count; i++) if (Properties.Items[i]?.ToString() == s) return i;
            return -1;
        }
        protected override void UpdateInner()
        {
            if (Inner == null) return;
            Quiet(() =>
            {
                var idx = IndexOfValue(EditValue);
                if (idx >= 0 && idx < Combo.Items.Count) Combo.SelectedIndex = idx;
                else { Combo.SelectedIndex = -1; if (Combo.DropDownStyle != ComboBoxStyle.DropDownList) Combo.Text = Properties.GetDisplayText(EditValue); }
            });
            base.OnTextChanged(EventArgs.Empty);
        }
        public override string Text
        {
            get => Inner == null ? "" : Combo.SelectedIndex >= 0 ? GetItemText(Combo.SelectedItem) : Combo.DropDownStyle == ComboBoxStyle.DropDownList ? Properties.GetDisplayText(EditValue) : Combo.Text;
            set => EditValue = value;
        }
        public int SelectedIndex
        {
            get => IndexOfValue(EditValue);
            set
            {
                var old = SelectedIndex;
                if (value == old) return;
                if (SetEditValue(ValueOfIndex(value), true))
                {
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                    SelectedValueChanged?.Invoke(this, EventArgs.Empty);
                    Properties.RaiseSelectedIndexChanged(this);
                }
            }
        }
        public object SelectedItem
        {
            get { var i = SelectedIndex; return i >= 0 ? Properties.Items[i] : null; }
            set { var i = IndexOfValue(value); SelectedIndex = i; }
        }
    }

    /// <summary>Combo box whose items carry a value, a description and an image index.</summary>
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemImageComboBox();
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
        protected override IEnumerable ItemsForList() => Properties.Items;
        protected override object ValueOfIndex(int idx) => idx >= 0 && idx < Properties.Items.Count ? Properties.Items[idx].Value : null;
        protected override int IndexOfValue(object value)
        {
            for (int i = 0; i < Properties.Items.Count; i++) if (Equals(Properties.Items[i].Value, value)) return i;
            return -1;
        }
        public new ImageComboBoxItem SelectedItem { get { var i = SelectedIndex; return i >= 0 ? Properties.Items[i] : null; } set => SelectedIndex = value == null ? -1 : Properties.Items.IndexOf(value); }
    }

    /// <summary>Drop-down of check boxes; the value is the checked items' values joined by the separator.</summary>
    public class CheckedComboBoxEdit : PopupBaseEdit
    {
        CheckedListBoxControl list;
        public CheckedComboBoxEdit() { Properties.Items.CollectionChanged += (s, e) => { if (!IsDisposed) RefreshText(); }; }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckedComboBoxEdit();
        public new RepositoryItemCheckedComboBoxEdit Properties => (RepositoryItemCheckedComboBoxEdit)base.Properties;
        protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); if (Box != null) Box.ReadOnly = true; }

        /// <summary>Window layout: [0] OK, [1] Cancel, [2] Select All, [3] container holding the list.</summary>
        protected override void FillPopup(Form form)
        {
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.None, Size = new Size(70, 24) };
            var cancel = new SimpleButton { Text = "Cancel", Size = new Size(70, 24) };
            var all = new CheckEdit { Text = "(Select All)", Visible = Properties.SelectAllItemVisible, Height = 20 };
            var container = new PopupContainerControl();
            list = new CheckedListBoxControl { Dock = DockStyle.Fill };
            foreach (var i in Properties.Items) list.Items.Add(new CheckedListBoxItem(i.Value, i.Description, i.CheckState) { Enabled = i.Enabled });
            container.Controls.Add(list);
            form.Controls.Add(ok); form.Controls.Add(cancel); form.Controls.Add(all); form.Controls.Add(container);
            container.Dock = DockStyle.None;
            void Arrange()
            {
                var w = form.ClientSize.Width; var h = form.ClientSize.Height; var top = all.Visible ? 22 : 0;
                all.SetBounds(2, 1, w - 4, 20);
                container.SetBounds(0, top, w, Math.Max(10, h - top - 32));
                ok.Location = new Point(Math.Max(2, w - 152), h - 28); cancel.Location = new Point(Math.Max(76, w - 76), h - 28);
            }
            form.Resize += (s, e) => Arrange();
            form.Shown += (s, e) => Arrange();
            Arrange();
            all.CheckedChanged += (s, e) => { for (int i = 0; i < list.Items.Count; i++) if (list.Items[i].Enabled) list.SetItemCheckState(i, all.Checked ? CheckState.Checked : CheckState.Unchecked); };
            ok.Click += (s, e) => ClosePopup(PopupCloseMode.ButtonClick, true);
            cancel.Click += (s, e) => ClosePopup(PopupCloseMode.Cancel, false);
        }
        protected override object GetPopupValue()
        {
            if (list == null) return EditValue;
            return string.Join(Properties.SeparatorChar + " ", list.Items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value?.ToString()));
        }
        protected override void AcceptPopupValue(object value)
        {
            if (list != null) for (int i = 0; i < list.Items.Count && i < Properties.Items.Count; i++) Properties.Items[i].CheckState = list.Items[i].CheckState;
            list = null;
            RefreshText();
        }
        /// <summary>Recomputes the value from the items' check states.</summary>
        public void RefreshText()
        {
            var v = string.Join(Properties.SeparatorChar + " ", Properties.Items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value?.ToString()));
            EditValue = v;
        }
        public void RefreshEditValue() => RefreshText();
        public void CheckAll() { foreach (var i in Properties.Items) i.CheckState = CheckState.Checked; RefreshText(); }
        public void SetEditValue(object value)
        {
            var parts = new HashSet<string>((value?.ToString() ?? "").Split(Properties.SeparatorChar).Select(p => p.Trim()));
            foreach (var i in Properties.Items) i.CheckState = parts.Contains(i.Value?.ToString()) ? CheckState.Checked : CheckState.Unchecked;
            RefreshText();
        }
    }

    /// <summary>Drop-down that shows a grid of Properties.DataSource rows; the chosen row (or its ValueMember) is the value.</summary>
    public class GridLookUpEdit : PopupBaseEdit
    {
        DevExpress.XtraGrid.GridControl popupGrid;
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemGridLookUpEdit();
        public new RepositoryItemGridLookUpEdit Properties => (RepositoryItemGridLookUpEdit)base.Properties;
        protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); if (Box != null) Box.ReadOnly = true; }
        protected override void FillPopup(Form form)
        {
            popupGrid = new DevExpress.XtraGrid.GridControl { Dock = DockStyle.Fill };
            popupGrid.MainView = Properties.View;
            popupGrid.DataSource = Properties.DataSource;
            form.Controls.Add(popupGrid);
            popupGrid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) ClosePopup(PopupCloseMode.Normal, true); };
            popupGrid.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) ClosePopup(PopupCloseMode.Normal, true); else if (e.KeyCode == Keys.Escape) CancelPopup(); };
            var idx = RowIndexOf(EditValue);
            if (idx >= 0) Properties.View.FocusedRowHandle = idx;
        }
        int RowIndexOf(object value)
        {
            if (!(Properties.DataSource is IList l)) return -1;
            for (int i = 0; i < l.Count; i++) if (Equals(ValueOf(l[i]), value)) return i;
            return -1;
        }
        object ValueOf(object row)
        {
            if (row == null || string.IsNullOrEmpty(Properties.ValueMember)) return row;
            return TypeDescriptor.GetProperties(row)[Properties.ValueMember]?.GetValue(row);
        }
        protected override object GetPopupValue()
        {
            var row = Properties.View.GetFocusedRow();
            return row == null ? EditValue : ValueOf(row);
        }
        protected override void UpdateInner()
        {
            object shown = EditValue;
            if (!string.IsNullOrEmpty(Properties.ValueMember) && Properties.DataSource is IList l) { var i = RowIndexOf(EditValue); shown = i >= 0 ? l[i] : null; }
            Quiet(() => Inner.Text = Properties.GetDisplayText(shown));
        }
        public object GetSelectedDataRow() { if (Properties.DataSource is IList l) { var i = RowIndexOf(EditValue); return i >= 0 ? l[i] : null; } return null; }
    }

    /// <summary>Colour editor: the drop-down button opens the colour dialog.</summary>
    public class ColorEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemColorEdit();
        public new RepositoryItemColorEdit Properties => (RepositoryItemColorEdit)base.Properties;
        protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); if (Box != null) Box.ReadOnly = true; }
        public Color Color { get => EditValue is Color c ? c : EditValue is int i ? Color.FromArgb(i) : Color.Empty; set => EditValue = Properties.StoreColorAsInteger ? (object)value.ToArgb() : value; }
        /// <summary>
        /// This opens the standard modal ColorDialog rather than the library's drop-down colour
        /// palette. As a result, Popup, QueryPopUp, CloseUp and Closed are never raised for this
        /// editor.
        /// </summary>
        public override void ShowPopup()
        {
            using (var d = new ColorDialog { Color = Color })
                if (d.ShowDialog(FindForm()) == DialogResult.OK) Color = d.Color;
        }
    }

    /// <summary>Container placed inside a drop-down window.</summary>
    public class PopupContainerControl : Panel { }

    /// <summary>Number editor on a NumericUpDown.</summary>
    public class SpinEdit : ButtonEdit
    {
        protected override bool ShowsSideButtons => false;
        protected NumericUpDown Spin => (NumericUpDown)Inner;
        protected override Control CreateInner()
        {
            var n = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue };
            n.ValueChanged += (s, e) => { if (!Syncing && SetEditValue(n.Value, false)) { ValueChanged?.Invoke(this, EventArgs.Empty); base.OnTextChanged(EventArgs.Empty); } };
            n.TextChanged += (s, e) => { if (!Syncing) base.OnTextChanged(EventArgs.Empty); };
            n.Validating += (s, e) => OnValidating(e);
            return n;
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;
        public event EventHandler ValueChanged;
        protected override void OnPropertiesChanged()
        {
            if (!(Inner is NumericUpDown n) || Properties == null) return;
            ApplyLimits();
            n.ReadOnly = Properties.ReadOnly;
        }
        void ApplyLimits()
        {
            var n = Spin; var p = Properties;
            Quiet(() =>
            {
                if (p.MaxValue > p.MinValue) { n.Minimum = p.MinValue; n.Maximum = p.MaxValue; }
                else { n.Minimum = decimal.MinValue; n.Maximum = decimal.MaxValue; }
                n.Increment = p.Increment;
                n.DecimalPlaces = p.IsFloatValue ? Math.Max(Decimals(p.Increment), Decimals(EditValue == null ? 0 : Convert.ToDecimal(EditValue))) : 0;
            });
        }
        static int Decimals(decimal d) => Math.Min(6, (decimal.GetBits(d)[3] >> 16) & 0xFF);
        public decimal Value
        {
            get => EditValue == null ? 0 : Convert.ToDecimal(EditValue);
            set { if (SetEditValue(value, true)) ValueChanged?.Invoke(this, EventArgs.Empty); }
        }
        protected override void UpdateInner()
        {
            var v = EditValue == null ? 0 : Convert.ToDecimal(EditValue);
            Quiet(() => { ApplyLimits(); Spin.Value = Math.Max(Spin.Minimum, Math.Min(Spin.Maximum, v)); });
            base.OnTextChanged(EventArgs.Empty);
        }
        public override string Text { get => Inner?.Text ?? ""; set { if (decimal.TryParse(value, out var d)) Value = d; else Inner.Text = value; } }
    }

    /// <summary>Check box editor; radio look and radio groups (same RadioGroupIndex in one parent) are kept exclusive.</summary>
    public class CheckEdit : BaseEdit
    {
        bool radio;
        public CheckEdit()
        {
            SetInner(MakeBox(false));
            base.EditValue = false;
            Quiet(() => ((CheckBox)Inner).Checked = false);
        }
        protected override Size DefaultSize => new Size(75, 19);
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;

        ButtonBase MakeBox(bool asRadio)
        {
            ButtonBase b = asRadio ? new RadioButton { AutoCheck = false } : new CheckBox { AutoCheck = false, ThreeState = false };
            b.Text = Properties.Caption;
            b.UseVisualStyleBackColor = true;
            b.Click += (s, e) => Toggle();
            return b;
        }
        bool IsRadio => Properties.RadioGroupIndex >= 0 || Properties.CheckBoxOptions.Style == CheckBoxStyle.Radio || Properties.CheckBoxOptions.Style == CheckBoxStyle.SvgRadio1 || Properties.CheckBoxOptions.Style == CheckBoxStyle.SvgRadio2 || Properties.CheckBoxOptions.Style == CheckBoxStyle.SvgRadioItem1;
        void EnsureBoxKind()
        {
            if (IsRadio == radio) return;
            radio = IsRadio;
            SetInner(MakeBox(radio));
            UpdateInner();
        }
        /// <summary>The user clicked the box.</summary>
        void Toggle()
        {
            if (Properties.ReadOnly || !Enabled) return;
            if (radio) { if (!Checked) CheckState = CheckState.Checked; }
            else if (Properties.AllowGrayed) CheckState = CheckState == CheckState.Unchecked ? CheckState.Checked : CheckState == CheckState.Checked ? CheckState.Indeterminate : CheckState.Unchecked;
            else CheckState = Checked ? CheckState.Unchecked : CheckState.Checked;
        }
        protected override void OnPropertiesChanged() { if (Inner != null) { Inner.Text = Properties.Caption; EnsureBoxKind(); } }
        public CheckState CheckState
        {
            get
            {
                var v = EditValue;
                if (Equals(v, Properties.ValueChecked)) return CheckState.Checked;
                if (Properties.AllowGrayed && !Equals(v, Properties.ValueUnchecked) && (v == null || Equals(v, Properties.ValueGrayed))) return CheckState.Indeterminate;
                return CheckState.Unchecked;
            }
            set
            {
                var old = CheckState;
                if (old == value) return;
                var v = value == CheckState.Checked ? Properties.ValueChecked : value == CheckState.Unchecked ? Properties.ValueUnchecked : Properties.ValueGrayed;
                if (!SetEditValue(v, true)) return;
            }
        }
        public bool Checked { get => CheckState == CheckState.Checked; set => CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        protected override void OnEditValueChanged()
        {
            if (Checked && IsRadio) UncheckGroup();
            base.OnEditValueChanged();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            CheckStateChanged?.Invoke(this, EventArgs.Empty);
        }
        void UncheckGroup()
        {
            if (Parent == null) return;
            foreach (Control c in Parent.Controls)
                if (c != this && c is CheckEdit ce && ce.Properties.RadioGroupIndex == Properties.RadioGroupIndex && ce.Checked) ce.Checked = false;
        }
        protected override void UpdateInner()
        {
            var st = CheckState;
            Quiet(() => { if (Inner is CheckBox cb) { cb.ThreeState = Properties.AllowGrayed; cb.CheckState = st; } else if (Inner is RadioButton rb) rb.Checked = st == CheckState.Checked; });
        }
        public override string Text { get => Properties.Caption; set => Properties.Caption = value; }
    }

    /// <summary>Slider editor on a TrackBar.</summary>
    public class TrackBarControl : BaseEdit
    {
        public TrackBarControl()
        {
            var t = new TrackBar { AutoSize = false };
            t.ValueChanged += (s, e) => { if (!Syncing && SetEditValue(t.Value, false)) ValueChanged?.Invoke(this, EventArgs.Empty); };
            SetInner(t);
            base.EditValue = 0;
            OnPropertiesChanged();
        }
        protected override Size DefaultSize => new Size(104, 45);
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTrackBar();
        public new RepositoryItemTrackBar Properties => (RepositoryItemTrackBar)base.Properties;
        TrackBar Bar => (TrackBar)Inner;
        public event EventHandler ValueChanged;
        protected override void OnPropertiesChanged()
        {
            if (!(Inner is TrackBar t)) return;
            var p = Properties;
            Quiet(() =>
            {
                t.Minimum = Math.Min(p.Minimum, p.Maximum); t.Maximum = Math.Max(p.Minimum, p.Maximum);
                t.TickFrequency = Math.Max(1, p.TickFrequency); t.SmallChange = p.SmallChange; t.LargeChange = p.LargeChange;
                t.Orientation = p.Orientation; t.TickStyle = p.TickStyle;
            });
            UpdateInner();
        }
        public int Value { get => EditValue == null ? 0 : Convert.ToInt32(EditValue); set { if (SetEditValue(value, true)) ValueChanged?.Invoke(this, EventArgs.Empty); } }
        protected override void UpdateInner() { if (Inner is TrackBar t) Quiet(() => t.Value = Math.Max(t.Minimum, Math.Min(t.Maximum, Value))); }
    }
}
