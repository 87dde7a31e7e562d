// Stand-in for the UI control library: editor helper types (buttons, item collections, event arguments).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Redo, Undo, Combo, Ellipsis, Delete, Search, Clear, DropDown, SpinUp, SpinDown, SpinRight, SpinLeft }
    public enum CheckBoxStyle { Default, Standard, Radio, CheckBox, SvgCheckBox1, SvgRadio1, SvgRadio2, SvgRadioItem1, SvgToggle1, UserDefined }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ExceptionMode { DisplayError, ThrowException, NoAction, Ignore }
    public enum PopupCloseMode { Normal, Cancel, Immediate, CloseUpKey, ButtonClick }
    public enum CheckStyles { Standard, Radio, Style1, Style2, UserDefined }
    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }

    /// <summary>A button shown at the side of a button editor (resources may hold one as its kind's name).</summary>
    [Serializable, TypeConverter(typeof(EditorButtonConverter))]
    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption) : this(kind) { Caption = caption; }
        /// <summary>
        /// The imageLocation argument is dropped in this stub. DevExpress keeps it as the button's
        /// ImageLocation, which places the image relative to the caption.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, object imageLocation, Image image)
            : this(kind, caption) { Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; Image = image; }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public int Width { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool IsLeft { get; set; }
        public bool IsDefaultButton { get; set; }
        public Image Image { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public int Index { get; internal set; }
        /// <summary>Text shown on the side button.</summary>
        public string DisplayText => !string.IsNullOrEmpty(Caption) ? Caption :
            Kind switch { ButtonPredefines.Close or ButtonPredefines.Delete or ButtonPredefines.Clear => "x", ButtonPredefines.Plus => "+", ButtonPredefines.Minus => "-", ButtonPredefines.OK => "OK", ButtonPredefines.Combo or ButtonPredefines.DropDown or ButtonPredefines.Down => "v", ButtonPredefines.Up => "^", _ => "..." };
    }

    /// <summary>Reads an editor button from text: the kind, optionally followed by ",caption".</summary>
    public class EditorButtonConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (!(value is string s)) return base.ConvertFrom(context, culture, value);
            var parts = s.Split(new[] { ',' }, 2);
            var kind = Enum.TryParse(parts[0].Trim(), true, out ButtonPredefines k) ? k : ButtonPredefines.Ellipsis;
            return new EditorButton(kind, parts.Length > 1 ? parts[1].Trim() : "");
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            => destinationType == typeof(string) && value is EditorButton b ? (string.IsNullOrEmpty(b.Caption) ? b.Kind.ToString() : b.Kind + "," + b.Caption) : base.ConvertTo(context, culture, value, destinationType);
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public event EventHandler CollectionChanged;
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Renumber(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Renumber(); }
        protected override void ClearItems() { base.ClearItems(); Renumber(); }
        protected override void SetItem(int index, EditorButton item) { base.SetItem(index, item); Renumber(); }
        void Renumber() { for (int i = 0; i < Count; i++) this[i].Index = i; CollectionChanged?.Invoke(this, EventArgs.Empty); }
        public int VisibleCount { get { int n = 0; foreach (var b in this) if (b.Visible) n++; return n; } }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public ChangingEventArgs(object oldValue, object newValue, bool cancel) : base(cancel) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value, bool acceptValue = true, PopupCloseMode closeMode = PopupCloseMode.Normal) { Value = value; AcceptValue = acceptValue; CloseMode = closeMode; }
        public object Value { get; set; }
        public bool AcceptValue { get; set; }
        public PopupCloseMode CloseMode { get; }
    }
    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; }
        public CheckState State { get; }
    }
    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }
    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

    /// <summary>Items of a drop-down list; owners listen to CollectionChanged.</summary>
    public class ComboBoxItemCollection : Collection<object>
    {
        int updates;
        public event EventHandler CollectionChanged;
        public void AddRange(object[] items) { BeginUpdate(); try { foreach (var i in items) Add(i); } finally { EndUpdate(); } }
        public void AddRange(ICollection items) { BeginUpdate(); try { foreach (var i in items) Add(i); } finally { EndUpdate(); } }
        public void BeginUpdate() => updates++;
        public void EndUpdate() { if (--updates <= 0) { updates = 0; Raise(); } }
        public void Assign(ComboBoxItemCollection other) { BeginUpdate(); try { Clear(); foreach (var i in other) Add(i); } finally { EndUpdate(); } }
        void Raise() { if (updates == 0) CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Raise(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Raise(); }
        protected override void ClearItems() { base.ClearItems(); Raise(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); Raise(); }
    }

    /// <summary>An entry of an image combo box: text, value and image.</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(object value) { Value = value; }
        public ImageComboBoxItem(string description) : this(description, -1) { }
        public ImageComboBoxItem(string description, object value) { Description = description; Value = value; }
        public ImageComboBoxItem(string description, object value, int imageIndex) : this(description, value) { ImageIndex = imageIndex; }
        public ImageComboBoxItem(string description, int imageIndex) { Description = description; ImageIndex = imageIndex; Value = description; }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
        public override string ToString() => Description ?? Value?.ToString() ?? "";
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
        public new ImageComboBoxItem this[int index] { get => (ImageComboBoxItem)base[index]; set => base[index] = value; }
        public void Add(ImageComboBoxItem item) => base.Add(item);
        public void AddRange(ImageComboBoxItem[] items) => base.AddRange(items);
        public ImageComboBoxItem GetItem(object value) { foreach (var o in this) if (o is ImageComboBoxItem i && Equals(i.Value, value)) return i; return null; }
    }

    /// <summary>An entry of a checked list: value, text, check state.</summary>
    public class CheckedListBoxItem
    {
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value) { Value = value; }
        public CheckedListBoxItem(object value, bool isChecked) { Value = value; CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
        public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public CheckedListBoxItem(object value, string description, CheckState state) : this(value, description) { CheckState = state; }
        public CheckedListBoxItem(object value, CheckState state, bool enabled) { Value = value; CheckState = state; Enabled = enabled; }
        public object Value { get; set; }
        public string Description { get; set; }
        public CheckState CheckState { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public override string ToString() => Description ?? Value?.ToString() ?? "";
    }

    public class CheckedListBoxItemCollection : Collection<CheckedListBoxItem>
    {
        public event EventHandler CollectionChanged;
        public CheckedListBoxItem Add(object value, CheckState state, bool enabled) { var i = new CheckedListBoxItem(value, state, enabled); base.Add(i); return i; }
        public CheckedListBoxItem Add(object value, bool isChecked) { var i = new CheckedListBoxItem(value, isChecked); base.Add(i); return i; }
        public CheckedListBoxItem Add(object value, string description) { var i = new CheckedListBoxItem(value, description); base.Add(i); return i; }
        public CheckedListBoxItem Add(object value) { var i = value as CheckedListBoxItem ?? new CheckedListBoxItem(value); base.Add(i); return i; }
        public void AddRange(CheckedListBoxItem[] items) { foreach (var i in items) base.Add(i); }
        public IEnumerable<CheckedListBoxItem> GetCheckedItems() { foreach (var i in this) if (i.CheckState == CheckState.Checked) yield return i; }
        protected override void InsertItem(int index, CheckedListBoxItem item) { base.InsertItem(index, item); CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); CollectionChanged?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); CollectionChanged?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Check box look of a check editor.</summary>
    public class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    /// <summary>Input mask of a text editor; Numeric lets only numbers in.</summary>
    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = "";
        public bool UseMaskAsDisplayFormat { get; set; }
        public bool IgnoreMaskBlank { get; set; } = true;
        /// <summary>Whether a text fits the mask (only numeric masks are checked).</summary>
        public bool IsMatch(string text)
        {
            // Only Numeric masks are checked here, and every other mask type accepts any text.
            // DevExpress editors also enforce DateTime, RegEx, Simple and Regular masks.
            if (MaskType != MaskType.Numeric || string.IsNullOrEmpty(text)) return true;
            return decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out _);
        }
    }

    /// <summary>Newer mask settings: name/value pairs; "mask" is the edit mask.</summary>
    public class MaskSettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Set(string name, object value) => values[name] = value;
        public object Get(string name) => values.TryGetValue(name, out var v) ? v : null;
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    using DevExpress.Utils.Drawing;
    public class BaseEditViewInfo
    {
        public Rectangle Bounds { get; set; }
        public object EditValue { get; set; }
        public string DisplayText { get; set; }
        public ObjectState State { get; set; }
    }
    public class CheckObjectInfoArgs : ObjectInfoArgs
    {
        public CheckState CheckState { get; set; }
    }
    public class CheckEditViewInfo : BaseEditViewInfo
    {
        public CheckObjectInfoArgs CheckInfo { get; } = new CheckObjectInfoArgs();
    }
}
