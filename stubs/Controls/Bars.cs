// Stand-in for the UI control library: bar manager, bar items and popup menus on ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>Look settings shared by bar managers.</summary>
    public class BarAndDockingController : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public BarControllerProperties PropertiesBar { get; } = new BarControllerProperties();
        public BarControllerAppearances AppearancesBar { get; } = new BarControllerAppearances();
    }
    public class BarControllerProperties { public bool AllowLinkLighting { get; set; } = true; public bool ScaleIcons { get; set; } }
    public class BarControllerAppearances { public AppearanceObject ItemsFont { get; } = new AppearanceObject(); public AppearanceObject SubMenu { get; } = new AppearanceObject(); }

    /// <summary>Holds the bar items of a form and raises ItemClick for any of them.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { Items = new BarManagerItems(this); }
        public BarManager(IContainer container) : this() { container?.Add(this); }
        public Control Form { get; set; }
        public BarAndDockingController Controller { get; set; }
        public BarManagerItems Items { get; }
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public int MaxItemId { get; set; }
        public bool DockingEnabled { get; set; } = true;
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public bool AllowCustomization { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool AllowShowToolbarsPopup { get; set; } = true;
        public bool ShowScreenTipsInMenus { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(BarItem item, BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(item, link));
        internal int NextId() => MaxItemId++;
        public void BeginInit() { }
        public void EndInit() { }
        /// <summary>
        /// BeginUpdate and EndUpdate do nothing in this stub, so each change made between them
        /// takes effect at once. The library's BarManager holds back layout updates until the
        /// matching EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
        readonly Dictionary<Control, PopupMenu> contextMenus = new Dictionary<Control, PopupMenu>();
        /// <summary>Shows the popup menu when the control is right-clicked.</summary>
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            if (control == null) return;
            if (!contextMenus.ContainsKey(control)) control.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right && contextMenus.TryGetValue(control, out var m) && m != null) m.ShowPopup(control.PointToScreen(e.Location)); };
            contextMenus[control] = menu;
        }
        public PopupMenu GetPopupContextMenu(Control control) => control != null && contextMenus.TryGetValue(control, out var m) ? m : null;
    }

    public class BarManagerItems : Collection<BarItem>
    {
        readonly BarManager manager;
        internal BarManagerItems(BarManager manager) { this.manager = manager; }
        public void AddRange(BarItem[] items) { foreach (var i in items) if (!Contains(i)) Add(i); }
        protected override void InsertItem(int index, BarItem item) { base.InsertItem(index, item); item.Manager = manager; }
        public BarItem FindById(int id) => this.FirstOrDefault(i => i.Id == id);
    }

    /// <summary>Docking area of bars on a form (empty: this stand-in shows bars as menus only).</summary>
    [ToolboxItem(false)]
    public class BarDockControl : Control
    {
        public BarDockControl() { TabStop = false; }
        public BarManager Manager { get; set; }
        protected override Size DefaultSize => new Size(0, 0);
    }

    /// <summary>A command of a bar or menu.</summary>
    public class BarItem : Component
    {
        public BarItem() { }
        public string Caption { get; set; } = "";
        public string Name { get; set; } = "";
        public int Id { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public BarItemVisibility Visibility { get; set; }
        public int ImageIndex { get; set; } = -1;
        public Image Glyph { get; set; }
        public DevExpress.XtraEditors.ImageOptions ImageOptions { get; } = new DevExpress.XtraEditors.ImageOptions();
        public string Hint { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// ItemShortcut is only stored in this stub. The menu built in ShowPopup shows no shortcut
        /// text, and no key press runs the item. In the library, the bar manager runs an enabled
        /// item when its shortcut is pressed on the form.
        /// </summary>
        public Keys ItemShortcut { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public BarManager Manager { get; set; }
        public event ItemClickEventHandler ItemClick;
        /// <summary>Runs the item as a click would.</summary>
        public void PerformClick() => OnClick(null);
        internal virtual void OnClick(BarItemLink link)
        {
            if (!Enabled) return;
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(this, link);
        }
        internal Image CurrentImage()
        {
            if (ImageOptions.Image != null) return ImageOptions.Image;
            if (Glyph != null) return Glyph;
            // Only a WinForms ImageList is read here, so any other Images object, such as the
            // library's ImageCollection, gives no image in this stub. The library also draws item
            // images from its own image collections.
            var il = (ImageOptions.ImageList ?? Manager?.Images) as ImageList;
            return il != null && ImageIndex >= 0 && ImageIndex < il.Images.Count ? il.Images[ImageIndex] : null;
        }
    }

    /// <summary>A button item; with ButtonStyle Check (or a GroupIndex) it stays down, exclusive within its group.</summary>
    public class BarButtonItem : BarItem
    {
        bool down;
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Caption = caption; manager?.Items.Add(this); Id = manager?.NextId() ?? -1; }
        public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }
        public BarButtonStyle ButtonStyle { get; set; }
        public int GroupIndex { get; set; }
        public bool AllowAllUp { get; set; }
        public event ItemClickEventHandler DownChanged;
        public bool Down
        {
            get => down;
            set
            {
                if (down == value) return;
                down = value;
                if (value && GroupIndex > 0 && Manager != null)
                    foreach (var o in Manager.Items.OfType<BarButtonItem>()) if (o != this && o.GroupIndex == GroupIndex) o.Down = false;
                DownChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }
        internal override void OnClick(BarItemLink link)
        {
            if (!Enabled) return;
            if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) Down = GroupIndex > 0 && !AllowAllUp ? true : !Down;
            base.OnClick(link);
        }
    }

    /// <summary>One appearance of an item in a menu.</summary>
    public class BarItemLink
    {
        public BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; } = true;
        public string Caption => Item.Caption;
    }

    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        public BarItemLink Add(BarItem item) => Add(item, false);
        public BarItemLink Add(BarItem item, bool beginGroup) { var l = new BarItemLink(item, beginGroup); Add(l); return l; }
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
        public void Remove(BarItem item) { foreach (var l in this.Where(l => l.Item == item).ToList()) Remove(l); }
    }

    /// <summary>Designer record of a menu link.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo : Collection<LinkPersistInfo>
    {
        readonly BarLinksHolder menu;
        internal LinksInfo(BarLinksHolder menu) { this.menu = menu; }
        public void AddRange(LinkPersistInfo[] infos) { foreach (var i in infos) Add(i); }
        protected override void InsertItem(int index, LinkPersistInfo item) { base.InsertItem(index, item); menu.ItemLinks.Add(item.Item, item.BeginGroup); }
    }

    /// <summary>Something that holds links to bar items (menus).</summary>
    public class BarLinksHolder : Component
    {
        public BarLinksHolder() { LinksPersistInfo = new LinksInfo(this); }
        public BarManager Manager { get; set; }
        public string Name { get; set; } = "";
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public LinksInfo LinksPersistInfo { get; }
        public BarItemLink AddItem(BarItem item) => AddItem(item, false);
        BarItemLink AddItem(BarItem item, bool beginGroup) { if (Manager != null && item.Manager == null) Manager.Items.Add(item); return ItemLinks.Add(item, beginGroup); }
        /// <summary>Adds a link as the designer record describes it (BeginGroup).</summary>
        public BarItemLink AddItem(BarItem item, LinkPersistInfo info) => AddItem(item, info?.BeginGroup ?? false);
        public void AddItems(BarItem[] items) { foreach (var i in items) AddItem(i); }
        public void ClearLinks() => ItemLinks.Clear();
    }

    /// <summary>Context menu of bar items, shown on a ContextMenuStrip.</summary>
    public class PopupMenu : BarLinksHolder, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        ContextMenuStrip strip;
        public PopupMenu() { }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }
        public bool Visible => strip != null && strip.Visible;
        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;
        public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager ?? Manager; ShowPopup(screenPoint); }

        /// <summary>Raises BeforePopup, then shows the visible items at a screen point.</summary>
        public void ShowPopup(Point screenPoint)
        {
            var e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            HidePopup();
            strip = new ContextMenuStrip();
            foreach (var link in ItemLinks)
            {
                var item = link.Item;
                if (!link.Visible || item.Visibility == BarItemVisibility.Never || item.Visibility == BarItemVisibility.OnlyInCustomizing) continue;
                if (link.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                var t = new ToolStripMenuItem(item.Caption, item.CurrentImage()) { Enabled = item.Enabled, ToolTipText = item.Hint, Checked = item is BarButtonItem b && b.Down };
                var l = link;
                t.Click += (s, a) => item.OnClick(l);
                strip.Items.Add(t);
            }
            strip.Closed += (s, a) => CloseUp?.Invoke(this, EventArgs.Empty);
            if (strip.Items.Count == 0) return;
            strip.Show(screenPoint);
            Popup?.Invoke(this, EventArgs.Empty);
        }
        public void HidePopup() { if (strip != null) { strip.Close(); strip.Dispose(); strip = null; } }
        protected override void Dispose(bool disposing) { if (disposing) HidePopup(); base.Dispose(disposing); }
    }
}
