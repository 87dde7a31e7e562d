// Stand-in for the UI control library: editor settings ("repository items") shared by stand-alone editors and grid cells.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public enum ExportMode { Default, Value, DisplayText }

    /// <summary>Settings of an editor. A stand-alone editor owns one; a grid column may use one as its cell editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        int inits;
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnPropertiesChanged(); } }
        bool readOnly;
        public bool AutoHeight { get; set; } = true;
        public bool AllowFocused { get; set; } = true;
        public BorderStyles BorderStyle { get; set; }
        public ExportMode ExportMode { get; set; }
        public string NullText { get; set; } = "";
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject Style => Appearance;
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public string DisplayFormatString { get; set; }
        /// <summary>The stand-alone editor these settings belong to, if any.</summary>
        public BaseEdit OwnerEdit { get; internal set; }
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler EditValueChanged;
        public event EventHandler PropertiesChanged;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;
        public event ButtonPressedEventHandler ButtonClick;
        internal bool RaiseEditValueChanging(object sender, ChangingEventArgs e) { EditValueChanging?.Invoke(sender, e); return !e.Cancel; }
        internal void RaiseEditValueChanged(object sender, EventArgs e) => EditValueChanged?.Invoke(sender, e);
        internal void RaiseKeyDown(object sender, KeyEventArgs e) => KeyDown?.Invoke(sender, e);
        internal void RaiseKeyUp(object sender, KeyEventArgs e) => KeyUp?.Invoke(sender, e);
        internal void RaiseKeyPress(object sender, KeyPressEventArgs e) => KeyPress?.Invoke(sender, e);
        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);
        protected void OnPropertiesChanged() { if (inits == 0) PropertiesChanged?.Invoke(this, EventArgs.Empty); }
        public void BeginInit() => inits++;
        public void EndInit() { if (--inits <= 0) { inits = 0; OnPropertiesChanged(); } }
        public void BeginUpdate() => BeginInit();
        public void EndUpdate() => EndInit();
        /// <summary>
        /// Copies only ReadOnly, NullText and Appearance in this stub, whereas the library's Assign
        /// copies all of the source item's settings.
        /// </summary>
        public virtual void Assign(RepositoryItem item) { if (item == null) return; ReadOnly = item.ReadOnly; NullText = item.NullText; Appearance.Assign(item.Appearance); }
        /// <summary>Text shown for a value.</summary>
        public virtual string GetDisplayText(object value) => value == null || value == DBNull.Value ? NullText ?? "" :
            (!string.IsNullOrEmpty(DisplayFormatString) && value is IFormattable f ? f.ToString(DisplayFormatString, null) : value.ToString());
        /// <summary>The editor type these settings make.</summary>
        public virtual BaseEdit CreateEditor() => null;
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        int maxLength; char passwordChar;
        public int MaxLength { get => maxLength; set { maxLength = value; OnPropertiesChanged(); } }
        public char PasswordChar { get => passwordChar; set { passwordChar = value; OnPropertiesChanged(); } }
        public bool UseSystemPasswordChar { get; set; }
        public MaskProperties Mask { get; } = new MaskProperties();
        public MaskSettings MaskSettings { get; } = new MaskSettings();
        public CharacterCasing CharacterCasing { get; set; }
        public HorizontalAlignment TextAlignment { get; set; }
        public override BaseEdit CreateEditor() => new TextEdit();
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles textEditStyle;
        public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis)); Buttons.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnPropertiesChanged(); } }
        public override BaseEdit CreateEditor() => new ButtonEdit();
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public RepositoryItemPopupBase() { Buttons.Clear(); Buttons.Add(new EditorButton(ButtonPredefines.Combo)); }
        public Size PopupFormMinSize { get; set; }
        public Size PopupFormSize { get; set; }
        public bool CloseOnLostFocus { get; set; } = true;
        public bool CloseOnOuterMouseClick { get; set; } = true;
        public bool ShowPopupCloseButton { get; set; } = true;
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        readonly ComboBoxItemCollection items;
        public RepositoryItemComboBox() { items = CreateItemCollection(); }
        protected virtual ComboBoxItemCollection CreateItemCollection() => new ComboBoxItemCollection();
        public ComboBoxItemCollection Items => items;
        public int DropDownRows { get; set; } = 7;
        public bool HotTrackItems { get; set; } = true;
        public bool Sorted { get; set; }
        public bool ImmediatePopup { get; set; }
        public event ListBoxDrawItemEventHandler DrawItem;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        internal void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e) => DrawItem?.Invoke(sender, e);
        internal bool HasDrawItem => DrawItem != null;
        internal void RaiseSelectedIndexChanged(object sender) { SelectedIndexChanged?.Invoke(sender, EventArgs.Empty); SelectedValueChanged?.Invoke(sender, EventArgs.Empty); }
        public override BaseEdit CreateEditor() => new ComboBoxEdit();
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        protected override ComboBoxItemCollection CreateItemCollection() => new ImageComboBoxItemCollection();
        public new ImageComboBoxItemCollection Items => (ImageComboBoxItemCollection)base.Items;
        public object SmallImages { get; set; }
        public object LargeImages { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public override string GetDisplayText(object value) => Items.GetItem(value)?.Description ?? base.GetDisplayText(value);
        public override BaseEdit CreateEditor() => new ImageComboBoxEdit();
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption = "";
        public string Caption { get => caption; set { caption = value ?? ""; OnPropertiesChanged(); } }
        public bool AutoWidth { get; set; }
        public int RadioGroupIndex { get; set; } = -1;
        public bool AllowGrayed { get; set; }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public object ValueGrayed { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
        public CheckStyles CheckStyle { get; set; }
        public override BaseEdit CreateEditor() => new CheckEdit();
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        /// <summary>
        /// Clearing the buttons leaves this stub's spin editor without a spin button, where the
        /// library's spin editor shows one.
        /// </summary>
        public RepositoryItemSpinEdit() { Buttons.Clear(); }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; } = 100;
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
        public override BaseEdit CreateEditor() => new SpinEdit();
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        public bool WordWrap { get; set; } = true;
        public bool AcceptsReturn { get; set; } = true;
        public bool AcceptsTab { get; set; }
        public override BaseEdit CreateEditor() => new MemoEdit();
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public bool ShowMenu { get; set; } = true;
        public double ZoomAccelerationFactor { get; set; } = 1;
        public PictureSizeMode SizeMode { get; set; }
        public override string GetDisplayText(object value) => "";
        /// <summary>
        /// Gives null in this stub, unlike the library, which makes a picture editor for these
        /// settings.
        /// </summary>
        public override BaseEdit CreateEditor() => null;
    }

    public class RepositoryItemColorEdit : RepositoryItemPopupBase
    {
        public bool StoreColorAsInteger { get; set; }
        public bool ShowColorDialog { get; set; } = true;
        public override string GetDisplayText(object value) => value is Color c ? (c.IsNamedColor ? c.Name : $"{c.R}, {c.G}, {c.B}") : base.GetDisplayText(value);
        public override BaseEdit CreateEditor() => new ColorEdit();
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        int min, max = 10;
        public int Minimum { get => min; set { min = value; OnPropertiesChanged(); } }
        public int Maximum { get => max; set { max = value; OnPropertiesChanged(); } }
        public int TickFrequency { get; set; } = 1;
        public int SmallChange { get; set; } = 1;
        public int LargeChange { get; set; } = 5;
        public Orientation Orientation { get; set; }
        public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;
        public override BaseEdit CreateEditor() => new TrackBarControl();
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
    {
        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
        public bool SelectAllItemVisible { get; set; } = true;
        public char SeparatorChar { get; set; } = ',';
        public override BaseEdit CreateEditor() => new CheckedComboBoxEdit();
        /// <summary>
        /// Ignores the value passed in and joins the texts of the items checked right now, whereas
        /// the library builds the text from the given edit value.
        /// </summary>
        public override string GetDisplayText(object value)
        {
            var names = new List<string>();
            foreach (var i in Items) if (i.CheckState == CheckState.Checked) names.Add(i.ToString());
            return string.Join(SeparatorChar + " ", names);
        }
    }

    public class RepositoryItemGridLookUpEdit : RepositoryItemPopupBase
    {
        public object DataSource { get; set; }
        public string DisplayMember { get; set; } = "";
        public string ValueMember { get; set; } = "";
        public DevExpress.XtraGrid.Views.Grid.GridView View { get; } = new DevExpress.XtraGrid.Views.Grid.GridView();
        public override BaseEdit CreateEditor() => new GridLookUpEdit();
        /// <summary>
        /// Reads DisplayMember from the value itself in this stub, whereas the library finds the
        /// DataSource row whose ValueMember matches the value and shows that row's DisplayMember.
        /// </summary>
        public override string GetDisplayText(object value)
        {
            if (value == null) return NullText ?? "";
            if (!string.IsNullOrEmpty(DisplayMember)) { var p = TypeDescriptor.GetProperties(value)[DisplayMember]; if (p != null) return p.GetValue(value)?.ToString() ?? ""; }
            return value.ToString();
        }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
        public RepositoryItem this[string name] { get { foreach (var i in this) if (i.Name == name) return i; return null; } }
    }

    /// <summary>Holder of repository items for a grid or tree.</summary>
    public class PersistentRepository : Component
    {
        public PersistentRepository() { }
        public PersistentRepository(IContainer container) { container?.Add(this); }
        public RepositoryItemCollection Items { get; } = new RepositoryItemCollection();
    }
}
