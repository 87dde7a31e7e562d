// Stand-in for the UI control library: tab control and pages on TabControl/TabPage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab
{
    public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InAllTabPagesAndTabControlHeader, InTabControlHeader, InActiveTabPageHeaderAndOnMouseHover, InAllTabPagesAndOnMouseHover }
    public enum TabHeaderLocation { Top, Bottom, Left, Right }

    public interface IXtraTab
    {
        BaseTabControlViewInfo ViewInfo { get; }
    }

    /// <summary>A page of XtraTabControl.</summary>
    public class XtraTabPage : TabPage, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public XtraTabPage() { UseVisualStyleBackColor = true; }
        public XtraTabPage(string text) : this() { Text = text; }
        public DefaultBoolean ShowCloseButton { get => showClose; set { showClose = value; (Parent as XtraTabControl)?.UpdateDrawMode(); } }
        DefaultBoolean showClose = DefaultBoolean.Default;
        /// <summary>
        /// PageVisible is only stored here and nothing reads it, so setting it to false leaves the
        /// page's header in place. In the control library, false hides the page's header.
        /// </summary>
        public bool PageVisible { get; set; } = true;
        /// <summary>
        /// PageEnabled only sets the page's Enabled, which greys its header text when tabs are
        /// drawn here. OnSelecting does not check it, so a disabled page can still be selected,
        /// unlike the control library, where a disabled page cannot be selected.
        /// </summary>
        public bool PageEnabled { get => Enabled; set => Enabled = value; }
        /// <summary>
        /// Appearance and Image are only stored. The header painting here uses neither, unlike the
        /// control library, which draws a page's image and appearance in its header.
        /// </summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public Image Image { get; set; }
        public XtraTabControl TabControl => Parent as XtraTabControl;
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class TabPageChangingEventArgs : CancelEventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    /// <summary>The pages of an XtraTabControl.</summary>
    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        readonly XtraTabControl owner;
        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
        TabControl.TabPageCollection Pages => ((TabControl)owner).TabPages;
        public int Count => Pages.Count;
        public XtraTabPage this[int index] => (XtraTabPage)Pages[index];
        public XtraTabPage Add(string text) { var p = new XtraTabPage(text); Pages.Add(p); return p; }
        public XtraTabPage Add() => Add("");
        public void Add(XtraTabPage page) => Pages.Add(page);
        public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) Pages.Add(p); }
        public void Insert(int index, XtraTabPage page) => Pages.Insert(index, page);
        public void Remove(XtraTabPage page) { Pages.Remove(page); owner.SelectionMoved(); }
        public void RemoveAt(int index) { Pages.RemoveAt(index); owner.SelectionMoved(); }
        public void Clear() => Pages.Clear();
        public int IndexOf(XtraTabPage page) => Pages.IndexOf(page);
        public bool Contains(XtraTabPage page) => Pages.Contains(page);
        /// <summary>Moves a page to another position.</summary>
        public void Move(int newIndex, XtraTabPage page)
        {
            var sel = owner.SelectedTabPage;
            owner.Quiet(() =>
            {
                Pages.Remove(page);
                Pages.Insert(Math.Max(0, Math.Min(newIndex, Pages.Count)), page);
                if (sel != null) ((TabControl)owner).SelectedTab = sel;
            });
        }
        public IEnumerator<XtraTabPage> GetEnumerator() => Pages.Cast<XtraTabPage>().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Tab control on TabControl; pages may show a close button (drawn "x") that raises CloseButtonClick.</summary>
    public class XtraTabControl : TabControl, IXtraTab, ISupportInitialize
    {
        XtraTabPage current;
        bool quiet;
        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            DrawItem += (s, e) => DrawTab(e);
        }
        public new XtraTabPageCollection TabPages { get; }
        public ClosePageButtonShowMode ClosePageButtonShowMode { get => closeMode; set { closeMode = value; UpdateDrawMode(); } }
        /// <summary>Tabs are drawn here (with a close "x") when any page can show a close button.</summary>
        internal void UpdateDrawMode()
        {
            var owner = closeMode != ClosePageButtonShowMode.Default || TabPages.Any(p => p.ShowCloseButton == DefaultBoolean.True);
            DrawMode = owner ? TabDrawMode.OwnerDrawFixed : TabDrawMode.Normal;
            if (owner) Padding = new Point(16, 3);
            Invalidate();
        }
        protected override void OnControlRemoved(ControlEventArgs e) { base.OnControlRemoved(e); UpdateDrawMode(); }
        ClosePageButtonShowMode closeMode;
        public TabHeaderLocation HeaderLocation { get => (TabHeaderLocation)(int)Alignment; set => Alignment = (TabAlignment)(int)value; }
        /// <summary>
        /// ShowTabHeader is only stored, so DefaultBoolean.False leaves the headers shown. In the
        /// control library, that value hides the page headers.
        /// </summary>
        public DefaultBoolean ShowTabHeader { get; set; }
        public AppearanceObject AppearancePage { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public event TabPageChangedEventHandler SelectedPageChanged;
        public event TabPageChangingEventHandler SelectedPageChanging;
        public event EventHandler CloseButtonClick;
        internal void Quiet(Action a) { var was = quiet; quiet = true; try { a(); } finally { quiet = was; current = SelectedTabPage; } }

        // Mono shows a page only when the selected index changes: a page put in place of the selected one is shown here.
        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set { if (value != null) { SelectedTab = value; value.Show(); } } }
        public int SelectedTabPageIndex { get => SelectedIndex; set => SelectedIndex = value; }
        public void BeginUpdate() => SuspendLayout();
        public void EndUpdate() { ResumeLayout(); Invalidate(); }
        public void BeginInit() { }
        public void EndInit() { current = SelectedTabPage; }
        /// <summary>Client area of the pages.</summary>
        public Rectangle PageClientBounds => DisplayRectangle;

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (quiet || e.Cancel) return;
            var args = new TabPageChangingEventArgs(current, e.TabPage as XtraTabPage);
            SelectedPageChanging?.Invoke(this, args);
            e.Cancel = args.Cancel;
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectionMoved();
        }
        /// <summary>Shows the selected page and raises SelectedPageChanged when it is another one; also after a page's removal,
        /// which may leave another page at the selected index, where Mono neither shows it nor raises a change.</summary>
        internal void SelectionMoved()
        {
            if (quiet) return;
            var prev = current;
            current = SelectedTabPage;
            if (prev == current) return;
            current?.Show();
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, current));
        }
        protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); if (current == null) current = SelectedTabPage; UpdateDrawMode(); }

        bool ShowsClose(int i)
        {
            if (i < 0 || i >= TabPages.Count) return false;
            var p = TabPages[i];
            if (p.ShowCloseButton == DefaultBoolean.True) return true;
            if (closeMode == ClosePageButtonShowMode.Default || p.ShowCloseButton == DefaultBoolean.False) return false;
            // Every mode other than Default and InActiveTabPageHeader puts the close x on every
            // page header here, including InTabControlHeader and the mouse-hover modes. In the
            // control library, InTabControlHeader shows one button in the control's header area,
            // and the hover modes show it on the hovered header.
            return closeMode != ClosePageButtonShowMode.InActiveTabPageHeader || i == SelectedIndex;
        }
        Rectangle CloseBox(int i) { var r = GetTabRect(i); return new Rectangle(r.Right - 16, r.Y + (r.Height - 12) / 2, 12, 12); }
        void DrawTab(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= TabPages.Count) return;
            var r = GetTabRect(e.Index);
            var page = TabPages[e.Index];
            var text = new Rectangle(r.X + 2, r.Y, r.Width - (ShowsClose(e.Index) ? 18 : 4), r.Height);
            TextRenderer.DrawText(e.Graphics, page.Text, Font, text, page.Enabled ? SystemColors.ControlText : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            if (ShowsClose(e.Index)) { var c = CloseBox(e.Index); TextRenderer.DrawText(e.Graphics, "×", Font, c, SystemColors.ControlDarkDark, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter); }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var hit = CalcHitInfo(e.Location);
            if (hit.Page == null) return;
            var i = TabPages.IndexOf(hit.Page);
            if (e.Button == MouseButtons.Left && ShowsClose(i) && CloseBox(i).Contains(e.Location) || e.Button == MouseButtons.Middle && ShowsClose(i))
                CloseButtonClick?.Invoke(this, new ClosePageButtonEventArgs(hit.Page, SelectedTabPage));
        }

        /// <summary>Which page header is at a point.</summary>
        public XtraTabHitInfo CalcHitInfo(Point pt)
        {
            var info = new XtraTabHitInfo { HitPoint = pt };
            for (int i = 0; i < TabCount; i++) if (GetTabRect(i).Contains(pt)) { info.Page = TabPages[i]; info.HitTest = XtraTabHitTest.PageHeader; break; }
            if (info.Page == null && DisplayRectangle.Contains(pt)) info.HitTest = XtraTabHitTest.PageClient;
            return info;
        }
        BaseTabControlViewInfo IXtraTab.ViewInfo => new BaseTabControlViewInfo(this);
        internal Rectangle TabRect(int i) => i >= 0 && i < TabCount ? GetTabRect(i) : Rectangle.Empty;
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public enum XtraTabHitTest { None, PageHeader, PageHeaderButtons, PageClient }

    public class XtraTabHitInfo
    {
        public XtraTabHitTest HitTest { get; set; }
        public XtraTabPage Page { get; set; }
        public Point HitPoint { get; set; }
    }

    public class ClosePageButtonEventArgs : EventArgs
    {
        public ClosePageButtonEventArgs(object page, object prevPage) { Page = page; PrevPage = prevPage; }
        public object Page { get; }
        public object PrevPage { get; }
    }

    /// <summary>Header layout of a tab control.</summary>
    public class BaseTabControlViewInfo
    {
        public BaseTabControlViewInfo(XtraTabControl tab) { HeaderInfo = new BaseTabHeaderViewInfo(tab); }
        public BaseTabHeaderViewInfo HeaderInfo { get; }
    }
    public class BaseTabHeaderViewInfo
    {
        public BaseTabHeaderViewInfo(XtraTabControl tab) { AllPages = new BaseTabPageViewInfoCollection(tab); }
        public BaseTabPageViewInfoCollection AllPages { get; }
    }
    public class BaseTabPageViewInfo
    {
        public BaseTabPageViewInfo(XtraTabPage page, Rectangle bounds) { Page = page; Bounds = bounds; }
        public XtraTabPage Page { get; }
        public Rectangle Bounds { get; }
    }
    public class BaseTabPageViewInfoCollection
    {
        readonly XtraTabControl tab;
        internal BaseTabPageViewInfoCollection(XtraTabControl tab) { this.tab = tab; }
        public int Count => tab.TabPages.Count;
        public BaseTabPageViewInfo this[int index] => new BaseTabPageViewInfo(tab.TabPages[index], tab.TabRect(index));
        public BaseTabPageViewInfo this[XtraTabPage page] => this[tab.TabPages.IndexOf(page)];
    }
}
