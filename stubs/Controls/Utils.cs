// Stand-in for the UI control library: shared styling, menus, tool tips and data helpers on Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Imitates shared pieces of the control library on Windows Forms: appearance objects that put
    /// colours, fonts and alignment onto controls and grid cell styles, a tool tip controller that
    /// asks its subscribers on each mouse move what text to show, menu items that build ToolStrip
    /// items, and small look-and-feel, selection and filter types.
    /// </summary>
    public enum DefaultBoolean { True, False, Default }
    public enum GroupStyle { Default, Standard, Light, Title, Card }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseImage { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
        public Trimming Trimming { get; set; }
    }

    /// <summary>Look of a piece of a control: colours, font, text layout. Owners listen to Changed and apply it.</summary>
    public class AppearanceObject : IDisposable
    {
        Font font; Color foreColor, backColor, backColor2, borderColor;
        public AppearanceObject() { }
        public AppearanceObject(string name) { Name = name; }
        public string Name { get; set; }
        public event EventHandler Changed;
        void Raise() => Changed?.Invoke(this, EventArgs.Empty);
        /// <summary>The font set, else the controls' default font.</summary>
        public Font Font { get => font ?? Control.DefaultFont; set { font = value; Options.UseFont = value != null; Raise(); } }
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = !value.IsEmpty; Raise(); } }
        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = !value.IsEmpty; Raise(); } }
        public Color BackColor2 { get => backColor2; set { backColor2 = value; Raise(); } }
        public Color BorderColor { get => borderColor; set { borderColor = value; Raise(); } }
        public Image Image { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        /// <summary>
        /// Copies colours, font, image, four of the Use flags and three text options, but leaves
        /// out Trimming, UseBorderColor and UseImage, whereas the library's Assign copies every
        /// setting.
        /// </summary>
        public virtual void Assign(AppearanceObject source)
        {
            if (source == null) return;
            font = source.font; foreColor = source.foreColor; backColor = source.backColor; backColor2 = source.backColor2;
            borderColor = source.borderColor; Image = source.Image;
            Options.UseFont = source.Options.UseFont; Options.UseForeColor = source.Options.UseForeColor;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseTextOptions = source.Options.UseTextOptions;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.WordWrap = source.TextOptions.WordWrap;
            TextOptions.VAlignment = source.TextOptions.VAlignment;
            Raise();
        }
        public void Reset() { font = null; foreColor = backColor = backColor2 = borderColor = Color.Empty; Raise(); }
        public AppearanceObject Clone() { var a = new AppearanceObject(Name); a.Assign(this); return a; }
        public Font GetFont() => font ?? Control.DefaultFont;
        /// <summary>The font set, else the owner's fallback.</summary>
        internal Font FontOr(Font fallback) => font ?? fallback;
        /// <summary>
        /// These ignore the cache argument, so each call makes a new pen or brush that the caller
        /// has to dispose; the library takes them from the cache instead.
        /// </summary>
        public Pen GetBackPen(DevExpress.Utils.Drawing.GraphicsCache cache) => new Pen(backColor.IsEmpty ? SystemColors.Window : backColor);
        public Brush GetBackBrush(DevExpress.Utils.Drawing.GraphicsCache cache) => new SolidBrush(backColor.IsEmpty ? SystemColors.Window : backColor);
        public Brush GetForeBrush(DevExpress.Utils.Drawing.GraphicsCache cache) => new SolidBrush(foreColor.IsEmpty ? SystemColors.WindowText : foreColor);
        /// <summary>Fills a rectangle with the back colour (two-colour gradient when BackColor2 is set).</summary>
        public void DrawBackground(DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle r)
        {
            if (cache?.Graphics == null || r.Width <= 0 || r.Height <= 0) return;
            if (!backColor2.IsEmpty) using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(r, backColor.IsEmpty ? SystemColors.Window : backColor, backColor2, System.Drawing.Drawing2D.LinearGradientMode.Vertical)) cache.Graphics.FillRectangle(b, r);
            else using (var b = GetBackBrush(cache)) cache.Graphics.FillRectangle(b, r);
        }
        public void DrawString(DevExpress.Utils.Drawing.GraphicsCache cache, string text, Rectangle r)
        {
            if (cache?.Graphics == null) return;
            TextRenderer.DrawText(cache.Graphics, text ?? "", GetFont(), r, foreColor.IsEmpty ? SystemColors.WindowText : foreColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
        public void Dispose() { }

        /// <summary>Puts the set colours and font on a control.</summary>
        public void ApplyTo(Control c)
        {
            if (c == null) return;
            if (font != null) c.Font = font;
            if (!foreColor.IsEmpty) c.ForeColor = foreColor;
            if (!backColor.IsEmpty) try { c.BackColor = backColor; } catch (ArgumentException) { }
        }
        /// <summary>Puts the set colours and font on a grid cell style.</summary>
        public void ApplyTo(DataGridViewCellStyle s)
        {
            if (s == null) return;
            if (font != null) s.Font = font;
            if (!foreColor.IsEmpty) s.ForeColor = foreColor;
            if (!backColor.IsEmpty) s.BackColor = backColor;
            if (TextOptions.HAlignment == HorzAlignment.Center) s.Alignment = DataGridViewContentAlignment.MiddleCenter;
            else if (TextOptions.HAlignment == HorzAlignment.Far) s.Alignment = DataGridViewContentAlignment.MiddleRight;
            else if (TextOptions.HAlignment == HorzAlignment.Near) s.Alignment = DataGridViewContentAlignment.MiddleLeft;
            if (TextOptions.WordWrap == WordWrap.Wrap) s.WrapMode = DataGridViewTriState.True;
        }
    }

    public class AppearanceDefault : AppearanceObject { }

    /// <summary>A named style kept by the older style tables.</summary>
    public class ViewStyle : AppearanceObject
    {
        public ViewStyle() { }
        public ViewStyle(string name) : base(name) { }
        public AppearanceObject ToAppearance() => Clone();
    }

    public class ViewStyleEx : ViewStyle
    {
        public ViewStyleEx() { }
        public ViewStyleEx(string name) : base(name) { }
        public ViewStyleEx(string name, string parentName) : base(name) { ParentName = parentName; }
        public ViewStyleEx(string name, string parentName, Font font, Color foreColor, Color backColor)
            : base(name) { ParentName = parentName; if (font != null) Font = font; ForeColor = foreColor; BackColor = backColor; }
        public ViewStyleEx(string name, string parentName, Color backColor)
            : base(name) { ParentName = parentName; BackColor = backColor; }
        public ViewStyleEx(string name, string parentName, Color backColor, Color foreColor)
            : base(name) { ParentName = parentName; BackColor = backColor; ForeColor = foreColor; }
        public ViewStyleEx(string name, string parentName, Color backColor, Color foreColor, Color backColor2, System.Drawing.Drawing2D.LinearGradientMode gradientMode)
            : base(name) { ParentName = parentName; BackColor = backColor; ForeColor = foreColor; BackColor2 = backColor2; GradientMode = gradientMode; }
        public string ParentName { get; set; }
        public System.Drawing.Drawing2D.LinearGradientMode GradientMode { get; set; }
    }

    /// <summary>Styles by name.</summary>
    public class ViewStyleHashtable : Hashtable
    {
        public void AddReplace(string name, ViewStyle style) { this[name] = style; }
        public new ViewStyle this[object key] { get => (ViewStyle)base[key]; set => base[key] = value; }
    }

    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
        public bool Handled { get; set; }
        public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e) => e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Link { get; set; }
        public string Text { get; set; }
        public MouseEventArgs MouseArgs { get; set; }
    }
    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object obj, string text, string title) { Object = obj; Text = text; Title = title; }
        public object Object { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point pos)
        { SelectedControl = control; SelectedObject = selectedObject; Info = info; ControlMousePosition = pos; }
        public Control SelectedControl { get; }
        public object SelectedObject { get; set; }
        public ToolTipControlInfo Info { get; set; }
        public Point ControlMousePosition { get; }
    }
    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>Shows tool tips on the controls it is attached to; the text comes from GetActiveObjectInfo.</summary>
    public class ToolTipController : Component
    {
        readonly ToolTip tip = new ToolTip();
        readonly HashSet<Control> attached = new HashSet<Control>();
        string lastText;
        public ToolTipController() { }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }
        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
        public int InitialDelay { get => tip.InitialDelay; set => tip.InitialDelay = value; }
        public int AutoPopDelay { get => tip.AutoPopDelay; set => tip.AutoPopDelay = value; }
        public bool Active { get => tip.Active; set => tip.Active = value; }
        /// <summary>
        /// Both values are only stored here: the tip is always a plain Windows Forms ToolTip with
        /// no super tips, flyouts or HTML formatting, unlike the library.
        /// </summary>
        public ToolTipType ToolTipType { get; set; }
        public bool AllowHtmlText { get; set; }

        /// <summary>Starts watching the mouse over a control.</summary>
        public void Attach(Control control)
        {
            if (control == null || !attached.Add(control)) return;
            control.MouseMove += (s, e) => Update(control, e.Location);
            control.MouseLeave += (s, e) => { tip.Hide(control); lastText = null; };
        }

        /// <summary>Asks the subscribers what is under the mouse and shows its text.</summary>
        public string Update(Control control, Point pos)
        {
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, null, pos);
            GetActiveObjectInfo?.Invoke(this, args);
            var text = args.Info?.Text;
            if (text != lastText)
            {
                lastText = text;
                if (string.IsNullOrEmpty(text)) tip.Hide(control); else tip.Show(text, control, pos.X + 12, pos.Y + 18, tip.AutoPopDelay);
            }
            return text;
        }
        public void ShowHint(string text, Point screenPos) { var f = Form.ActiveForm; if (f != null) tip.Show(text, f, f.PointToClient(screenPos)); }
        public void HideHint() { foreach (var c in attached) tip.Hide(c); }
        protected override void Dispose(bool disposing) { if (disposing) tip.Dispose(); base.Dispose(disposing); }
    }
}

namespace DevExpress.Utils.Win
{
    /// <summary>An editor that opens a drop-down window.</summary>
    public interface IPopupControl
    {
        Control PopupWindow { get; }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }

    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics g) { Graphics = g; }
        public Graphics Graphics { get; }
        public void FillRectangle(Brush b, Rectangle r) => Graphics.FillRectangle(b, r);
        public void DrawString(string s, Font f, Brush b, Rectangle r, StringFormat fmt) => Graphics.DrawString(s, f, b, r, fmt);
        /// <summary>
        /// This returns a new brush on every call, and the caller has to dispose it, whereas the
        /// library hands out a brush that the cache keeps and disposes itself.
        /// </summary>
        public Brush GetSolidBrush(Color c) => new SolidBrush(c);
        public void Dispose() { }
    }

    public class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
        public GraphicsCache Cache { get; set; }
        public Graphics Graphics => Cache?.Graphics;
    }

    public class GraphicsInfoArgs : ObjectInfoArgs { }

    public class StyleObjectInfoArgs : ObjectInfoArgs
    {
        public AppearanceObject Appearance { get; set; } = new AppearanceObject();
    }

    public class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Graphics == null) return;
            ControlPaint.DrawBorder3D(e.Graphics, e.Bounds, Border3DStyle.Etched);
        }
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>An entry of a drop-down menu the grids and trees build.</summary>
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) { Caption = caption; if (click != null) Click += click; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }
        public Image Image { get; set; }
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>Builds the Windows Forms item that shows this entry.</summary>
        public virtual ToolStripItem CreateItem()
        {
            var t = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Tag = this };
            t.Click += (s, e) => PerformClick();
            return t;
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem() { }
        public DXMenuCheckItem(string caption, bool check) : base(caption) { Checked = check; }
        public bool Checked { get; set; }
        public override ToolStripItem CreateItem()
        {
            var t = (ToolStripMenuItem)base.CreateItem();
            t.Checked = Checked;
            t.Click += (s, e) => Checked = !Checked;
            return t;
        }
    }

    public class DXMenuItemCollection : List<DXMenuItem>
    {
        public new DXMenuItem Add(DXMenuItem item) { base.Add(item); return item; }
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { }
        public DXSubMenuItem(string caption) : base(caption) { }
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();
        public override ToolStripItem CreateItem()
        {
            var t = (ToolStripMenuItem)base.CreateItem();
            foreach (var i in Items) if (i.Visible) { if (i.BeginGroup && t.DropDownItems.Count > 0) t.DropDownItems.Add(new ToolStripSeparator()); t.DropDownItems.Add(i.CreateItem()); }
            return t;
        }
    }

    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu() { }
        public DXPopupMenu(string caption) : base(caption) { }

        /// <summary>Shows the visible entries as a context menu at a point of a control.</summary>
        public void Show(Control control, Point pos)
        {
            var strip = new ContextMenuStrip();
            foreach (var i in Items)
            {
                if (!i.Visible) continue;
                if (i.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                strip.Items.Add(i.CreateItem());
            }
            if (strip.Items.Count > 0 && control != null) strip.Show(control, pos);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }

    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public string SkinName { get; set; } = "";
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public bool UseWindowsXPTheme { get; set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        /// <summary>
        /// Only stores the name here; in the library, setting a skin repaints the controls that use
        /// this look and feel and raises StyleChanged.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
        public string ActiveSkinName => SkinName;
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs() { Action = CollectionChangeAction.Refresh; ControllerRow = -1; }
        public SelectionChangedEventArgs(CollectionChangeAction action, int row) { Action = action; ControllerRow = row; }
        public CollectionChangeAction Action { get; }
        public int ControllerRow { get; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.Data.Filtering
{
    /// <summary>A filter condition kept as text.</summary>
    public class CriteriaOperator
    {
        public CriteriaOperator(string text) { Text = text; }
        public string Text { get; }
        /// <summary>
        /// This keeps the text unparsed, so there is no syntax check, and it replaces every "?"
        /// with {0}, so each placeholder receives the first argument; the library builds an
        /// operator tree, throws on bad syntax and binds the "?" parameters in order.
        /// </summary>
        public static CriteriaOperator Parse(string text, params object[] args) => new CriteriaOperator(args == null || args.Length == 0 ? text : string.Format(text.Replace("?", "{0}"), args));
        public override string ToString() => Text;
    }
}
