// Stand-in for the UI control library: buttons, labels, group boxes, list boxes, forms and message box on Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class ImageOptions
    {
        internal Action<Image> ImageSet;
        Image image;
        public Image Image { get => image; set { image = value; ImageSet?.Invoke(value); } }
        public ImageLocation Location { get; set; }
        public object ImageList { get; set; }
        public int ImageIndex { get; set; } = -1;
        public object SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    /// <summary>Push button on Button.</summary>
    public class SimpleButton : Button, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public SimpleButton()
        {
            UseVisualStyleBackColor = true;
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            ImageOptions.ImageSet = img => base.Image = img;
        }
        public new AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public BorderStyles ButtonStyle { get => buttonStyle; set { buttonStyle = value; FlatStyle = value == BorderStyles.UltraFlat || value == BorderStyles.Flat || value == BorderStyles.NoBorder ? FlatStyle.Flat : FlatStyle.Standard; if (value == BorderStyles.NoBorder) FlatAppearance.BorderSize = 0; } }
        BorderStyles buttonStyle;
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public new Image Image { get => base.Image; set { base.Image = value; } }
        public ImageLocation ImageLocation
        {
            get => ImageOptions.Location;
            set
            {
                ImageOptions.Location = value;
                ImageAlign = value switch { ImageLocation.MiddleLeft => ContentAlignment.MiddleLeft, ImageLocation.MiddleRight => ContentAlignment.MiddleRight, ImageLocation.TopCenter => ContentAlignment.TopCenter, ImageLocation.BottomCenter => ContentAlignment.BottomCenter, _ => ContentAlignment.MiddleCenter };
                if (value == ImageLocation.MiddleLeft) TextImageRelation = TextImageRelation.ImageBeforeText;
            }
        }
        public bool AllowFocus { get => GetStyle(ControlStyles.Selectable); set { SetStyle(ControlStyles.Selectable, value); TabStop = value; } }
        /// <summary>
        /// Only stored in this stub; the caption is drawn as plain text. The library's button
        /// renders HTML-style tags in its caption when this is true.
        /// </summary>
        public bool AllowHtmlDraw { get; set; }
        /// <summary>
        /// This look-and-feel object is never read here, so the button keeps the native Windows
        /// Forms look. In the library, these settings choose the skin the button is painted with.
        /// </summary>
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public ToolTipController ToolTipController { get; set; }
        /// <summary>
        /// Only stored in this stub, and nothing shows this text when the mouse rests on the
        /// button. The library shows it as the button's tooltip.
        /// </summary>
        public string ToolTip { get; set; }
        protected override void OnCreateControl() { base.OnCreateControl(); if (ImageOptions.Location != ImageLocation.Default) ImageLocation = ImageOptions.Location; }
        /// <summary>Raised before the Click handlers (the dialog hands them the button's result).</summary>
        internal event EventHandler Clicking;
        protected override void OnClick(EventArgs e) { Clicking?.Invoke(this, e); base.OnClick(e); }
    }

    /// <summary>Button that stays pressed; buttons with the same GroupIndex (>0) in one parent are exclusive.</summary>
    public class CheckButton : SimpleButton
    {
        bool isChecked;
        public int GroupIndex { get; set; } = -1;
        public bool AllowAllUnchecked { get; set; }
        public event EventHandler CheckedChanged;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
                BackColor = value ? SystemColors.ControlDark : SystemColors.Control;
                UseVisualStyleBackColor = !value;
                if (value && GroupIndex > 0 && Parent != null)
                    foreach (Control c in Parent.Controls) if (c != this && c is CheckButton cb && cb.GroupIndex == GroupIndex) cb.Checked = false;
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        protected override void OnClick(EventArgs e)
        {
            if (GroupIndex > 0) { if (!Checked) Checked = true; else if (AllowAllUnchecked) Checked = false; }
            else Checked = !Checked;
            base.OnClick(e);
        }
    }

    /// <summary>Text label on Label.</summary>
    public class LabelControl : Label, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
        readonly AppearanceObject appearance;
        public LabelControl()
        {
            AutoSize = true;
            appearance = CreateAppearance();
            appearance.Changed += (s, e) => ApplyAppearance();
        }
        protected virtual AppearanceObject CreateAppearance() => new AppearanceObject();
        public AppearanceObject Appearance => appearance;
        protected virtual void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            if (Appearance.Options.UseTextOptions || Appearance.TextOptions.HAlignment != HorzAlignment.Default)
                TextAlign = Appearance.TextOptions.HAlignment == HorzAlignment.Center ? ContentAlignment.MiddleCenter : Appearance.TextOptions.HAlignment == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            if (Appearance.TextOptions.WordWrap == WordWrap.Wrap && autoSizeMode == LabelAutoSizeMode.Default) AutoSize = false;
        }
        public new LabelAutoSizeMode AutoSizeMode { get => autoSizeMode; set { autoSizeMode = value; AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal; } }
        /// <summary>
        /// Only stored here, so the label shows its text as written, tags included. The library
        /// renders HTML-style tags in the text when this is true.
        /// </summary>
        public bool AllowHtmlString { get; set; }
        /// <summary>
        /// LineVisible and ShowLineShadow are only stored here and draw nothing. The library draws
        /// a line beside the label text when LineVisible is true.
        /// </summary>
        public bool LineVisible { get; set; }
        public bool ShowLineShadow { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public ToolTipController ToolTipController { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        /// <summary>
        /// This hides the native label border property but is never applied, so the label's border
        /// does not change. The library draws the chosen border around the label.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }
        /// <summary>Raised when the label's link is clicked (hyperlink labels raise it on any click).</summary>
        public event HyperlinkClickEventHandler HyperlinkClick;
        protected void OnHyperlinkClick(HyperlinkClickEventArgs e) => HyperlinkClick?.Invoke(this, e);
    }

    public class HyperlinkAppearance : AppearanceObject
    {
        Color linkColor;
        public Color LinkColor { get => linkColor; set { linkColor = value; ForeColor = value; } }
    }

    /// <summary>A label that behaves as a link.</summary>
    public class HyperlinkLabelControl : LabelControl
    {
        public HyperlinkLabelControl()
        {
            Cursor = Cursors.Hand;
            ForeColor = SystemColors.HotTrack;
        }
        protected override AppearanceObject CreateAppearance() => new HyperlinkAppearance();
        public new HyperlinkAppearance Appearance => (HyperlinkAppearance)base.Appearance;
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public LinkBehavior LinkBehavior
        {
            get => linkBehavior;
            set { linkBehavior = value; Font = new Font(Font, value == LinkBehavior.NeverUnderline ? Font.Style & ~FontStyle.Underline : Font.Style | FontStyle.Underline); }
        }
        LinkBehavior linkBehavior;
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            OnHyperlinkClick(new HyperlinkClickEventArgs { Text = Text, Link = Text, MouseArgs = e as MouseEventArgs });
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space) OnHyperlinkClick(new HyperlinkClickEventArgs { Text = Text, Link = Text });
        }
    }

    /// <summary>Captioned group box on GroupBox.</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        public GroupControl()
        {
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            AppearanceCaption.Changed += (s, e) => { Font = AppearanceCaption.FontOr(Font); };
        }
        public GroupStyle GroupStyle { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
        /// <summary>
        /// Setting this to false only repaints the control, and the underlying GroupBox still draws
        /// Text as its caption. The library hides the caption.
        /// </summary>
        public bool ShowCaption { get => showCaption; set { showCaption = value; Invalidate(); } }
        bool showCaption = true;
        public string CaptionText => Text;
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public new bool TabStop { get => base.TabStop; set => base.TabStop = value; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Plain panel with a border style.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        public PanelControl() { Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// Every style other than NoBorder becomes the same single-line border here. The library
        /// draws the distinct styles, such as 3D, flat or skinned borders, differently.
        /// </summary>
        public new BorderStyles BorderStyle { get => bs; set { bs = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; } }
        BorderStyles bs;
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(Graphics g, Rectangle bounds, int index, object item, DrawItemState state)
        { Graphics = g; Bounds = bounds; Index = index; Item = item; State = state; }
        public Graphics Graphics { get; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache => new DevExpress.Utils.Drawing.GraphicsCache(Graphics);
        public Rectangle Bounds { get; }
        public int Index { get; }
        public object Item { get; }
        public DrawItemState State { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool Handled { get; set; }
    }
    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    /// <summary>List box on ListBox.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();
        SortOrder sortOrder;
        public ListBoxControl() { IntegralHeight = false; Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public SortOrder SortOrder { get => sortOrder; set { sortOrder = value; Sorted = value != SortOrder.None; } }
        public void UnSelectAll() => ClearSelected();
        /// <summary>The selected items (a live view of the selection).</summary>
        public new SelectedItemCollection SelectedItems => new SelectedItemCollection(this);

        public class SelectedItemCollection : IList, IEnumerable<object>
        {
            readonly ListBoxControl owner;
            internal SelectedItemCollection(ListBoxControl owner) { this.owner = owner; }
            ListBox.SelectedObjectCollection Base => ((ListBox)owner).SelectedItems;
            public int Count => Base.Count;
            public object this[int index] { get => Base[index]; set { } }
            public bool Contains(object item) => Base.Contains(item);
            public int IndexOf(object item) => Base.IndexOf(item);
            public int Add(object item) { var i = owner.Items.IndexOf(item); if (i >= 0) owner.SetSelected(i, true); return IndexOf(item); }
            public void Remove(object item) { var i = owner.Items.IndexOf(item); if (i >= 0) owner.SetSelected(i, false); }
            public void Clear() => owner.ClearSelected();
            public void Insert(int index, object item) => Add(item);
            public void RemoveAt(int index) => Remove(this[index]);
            public bool IsReadOnly => false;
            public bool IsFixedSize => false;
            public bool IsSynchronized => false;
            public object SyncRoot => this;
            public void CopyTo(Array array, int index) => ((ICollection)Base).CopyTo(array, index);
            public IEnumerator<object> GetEnumerator() => Base.Cast<object>().ToList().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
        public BorderStyles BorderStyle2 { get; set; }
        /// <summary>
        /// Only stored in this stub, so items are not highlighted under the mouse. The library's
        /// list highlights the item under the pointer when this is true.
        /// </summary>
        public bool HotTrackItems { get; set; }
        public int ItemCount => Items.Count;
        public object GetItem(int index) => Items[index];
        public string GetItemText(int index) => GetItemText(Items[index]);
    }

    /// <summary>List of check boxes on CheckedListBox; its items are CheckedListBoxItem entries.</summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        readonly CheckedListBoxItemCollection items = new CheckedListBoxItemCollection();
        bool syncing;
        public CheckedListBoxControl()
        {
            CheckOnClick = true;
            IntegralHeight = false;
            items.CollectionChanged += (s, e) => RefreshItems();
            base.ItemCheck += (s, e) =>
            {
                if (syncing || e.Index < 0 || e.Index >= items.Count) return;
                if (!items[e.Index].Enabled) { e.NewValue = e.CurrentValue; return; }
                items[e.Index].CheckState = e.NewValue;
                ItemCheck?.Invoke(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(e.Index, e.NewValue));
            };
        }
        public new CheckedListBoxItemCollection Items => items;
        /// <summary>The checked items' values.</summary>
        public new List<object> CheckedItems => items.Where(i => i.CheckState == CheckState.Checked).Select(i => i.Value).Cast<object>().ToList();
        public new event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;
        /// <summary>Shows the items' current texts and check states.</summary>
        public new void RefreshItems()
        {
            syncing = true;
            try
            {
                BeginUpdate();
                base.Items.Clear();
                foreach (var i in items) base.Items.Add(i, i.CheckState);
                EndUpdate();
            }
            finally { syncing = false; }
        }
        public void SetItemChecked(int index, bool value) { items[index].CheckState = value ? CheckState.Checked : CheckState.Unchecked; syncing = true; try { base.SetItemCheckState(index, items[index].CheckState); } finally { syncing = false; } }
        public void CheckAll() { foreach (var i in items) i.CheckState = CheckState.Checked; RefreshItems(); }
        public void UnCheckAll() { foreach (var i in items) i.CheckState = CheckState.Unchecked; RefreshItems(); }
    }

    /// <summary>Form of the control library on Form.</summary>
    public class XtraForm : Form, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public XtraForm() { Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool AllowFormSkin { get; set; }
        public bool ShowMdiChildCaptionInParentTitle { get; set; }
        public object IconOptions { get; set; }
    }

    /// <summary>User control of the control library on UserControl.</summary>
    public class XtraUserControl : UserControl, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public XtraUserControl() { Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>Message box of the control library on MessageBox.</summary>
    public static class XtraMessageBox
    {
        /// <summary>
        /// Every overload hands its arguments straight to the standard Windows Forms MessageBox, so
        /// the dialog has the system look. The library shows its own skinned message dialog
        /// instead.
        /// </summary>
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def) => MessageBox.Show(text, caption, buttons, icon, def);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def) => MessageBox.Show(owner, text, caption, buttons, icon, def);
    }
}
