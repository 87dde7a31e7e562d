// Stand-in for the UI control library: the table view (options, appearances, custom-draw and menu events, hit info) and other views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
    public enum GridMenuType { User, Summary, Column, Group, Row, AutoFilter }
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class GridViewAppearances : IEnumerable<AppearanceObject>
    {
        readonly List<AppearanceObject> all = new List<AppearanceObject>();
        AppearanceObject Make(string name) { var a = new AppearanceObject(name); all.Add(a); return a; }
        public GridViewAppearances()
        {
            Row = Make("Row"); EvenRow = Make("EvenRow"); OddRow = Make("OddRow"); FocusedRow = Make("FocusedRow"); FocusedCell = Make("FocusedCell");
            SelectedRow = Make("SelectedRow"); HideSelectionRow = Make("HideSelectionRow"); HeaderPanel = Make("HeaderPanel"); Empty = Make("Empty");
            GroupRow = Make("GroupRow"); GroupPanel = Make("GroupPanel"); Preview = Make("Preview"); FooterPanel = Make("FooterPanel"); ViewCaption = Make("ViewCaption");
            HorzLine = Make("HorzLine"); VertLine = Make("VertLine"); TopNewRow = Make("TopNewRow"); DetailTip = Make("DetailTip");
        }
        public AppearanceObject Row { get; } public AppearanceObject EvenRow { get; } public AppearanceObject OddRow { get; }
        public AppearanceObject FocusedRow { get; } public AppearanceObject FocusedCell { get; } public AppearanceObject SelectedRow { get; }
        public AppearanceObject HideSelectionRow { get; } public AppearanceObject HeaderPanel { get; } public AppearanceObject Empty { get; }
        public AppearanceObject GroupRow { get; } public AppearanceObject GroupPanel { get; } public AppearanceObject Preview { get; }
        public AppearanceObject FooterPanel { get; } public AppearanceObject ViewCaption { get; } public AppearanceObject HorzLine { get; }
        public AppearanceObject VertLine { get; } public AppearanceObject TopNewRow { get; } public AppearanceObject DetailTip { get; }
        public void Reset() { foreach (var a in all) a.Reset(); }
        public IEnumerator<AppearanceObject> GetEnumerator() => all.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => all.GetEnumerator();
    }

    public class GridOptionsView
    {
        internal Action Changed;
        bool showIndicator = true, showColumnHeaders = true, columnAutoWidth = true;
        DefaultBoolean horz = DefaultBoolean.Default, vert = DefaultBoolean.Default;
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get => showIndicator; set { showIndicator = value; Changed?.Invoke(); } }
        public bool ShowColumnHeaders { get => showColumnHeaders; set { showColumnHeaders = value; Changed?.Invoke(); } }
        public bool ColumnAutoWidth { get => columnAutoWidth; set { columnAutoWidth = value; Changed?.Invoke(); } }
        public DefaultBoolean ShowHorizontalLines { get => horz; set { horz = value; Changed?.Invoke(); } }
        public DefaultBoolean ShowVerticalLines { get => vert; set { vert = value; Changed?.Invoke(); } }
        public bool ShowHorzLines { get => horz != DefaultBoolean.False; set => ShowHorizontalLines = value ? DefaultBoolean.True : DefaultBoolean.False; }
        public bool ShowVertLines { get => vert != DefaultBoolean.False; set => ShowVerticalLines = value ? DefaultBoolean.True : DefaultBoolean.False; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public bool ShowGroupedColumns { get; set; }
        public bool ShowPreview { get; set; }
        public bool AutoCalcPreviewLineCount { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowDetailButtons { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool RowAutoHeight { get; set; }
        public bool ShowViewCaption { get; set; }
        public bool ShowChildrenInGroupPanel { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public bool ShowPreviewRowLines { get; set; }
        public bool ShowEmptyPriorityImage { get; set; }
    }

    public class GridOptionsCustomization
    {
        internal Action Changed;
        bool allowSort = true, allowColumnMoving = true, allowColumnResizing = true;
        public bool AllowSort { get => allowSort; set { allowSort = value; Changed?.Invoke(); } }
        public bool AllowColumnMoving { get => allowColumnMoving; set { allowColumnMoving = value; Changed?.Invoke(); } }
        public bool AllowColumnResizing { get => allowColumnResizing; set { allowColumnResizing = value; Changed?.Invoke(); } }
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowRowSizing { get; set; }
        public bool AllowChangeColumnParent { get; set; }
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
        public bool ShowAutoFilterRowItem { get; set; } = true;
        public bool ShowDateTimeGroupIntervalItems { get; set; } = true;
        public bool ShowAddNewSummaryItem { get; set; }
    }

    public class GridOptionsNavigation
    {
        public bool UseTabKey { get; set; } = true;
        public bool AutoMoveRowFocus { get; set; } = true;
        public bool AutoFocusNewRow { get; set; }
        public bool EnterMoveNextColumn { get; set; }
        public bool UseOfficePageNavigation { get; set; } = true;
    }

    public class GridOptionsHint
    {
        public bool ShowCellHints { get; set; } = true;
        public bool ShowColumnHeaderHints { get; set; } = true;
        public bool ShowFooterHints { get; set; } = true;
    }

    public class GridOptionsPrint
    {
        public bool PrintPageHeader { get; set; } = true;
        public bool PrintHeader { get; set; } = true;
        public bool AutoWidth { get; set; } = true;
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; Appearance = appearance; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
        public bool HighPriority { get; set; }
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class ColumnHeaderCustomDrawEventArgs : CustomDrawEventArgs
    {
        public ColumnHeaderCustomDrawEventArgs(Graphics g, Rectangle bounds, AppearanceObject appearance, GridColumn column, DevExpress.Utils.Drawing.ObjectPainter painter, DevExpress.Utils.Drawing.ObjectInfoArgs info)
            : base(g, bounds, appearance) { Column = column; Painter = painter; Info = info; }
        public GridColumn Column { get; }
        public DevExpress.Utils.Drawing.ObjectPainter Painter { get; }
        public DevExpress.Utils.Drawing.ObjectInfoArgs Info { get; }
        public void DefaultDraw() { Painter.DrawObject(Info); Handled = true; }
    }
    public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class GridMenuEventArgs : EventArgs
    {
        public GridMenuEventArgs(GridViewMenu menu, GridMenuType menuType, GridHitInfo hitInfo, Point point) { Menu = menu; MenuType = menuType; HitInfo = hitInfo; Point = point; }
        public GridViewMenu Menu { get; set; }
        public GridMenuType MenuType { get; }
        public GridHitInfo HitInfo { get; }
        public Point Point { get; set; }
        public bool Allow { get; set; } = true;
    }
    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class PopupMenuShowingEventArgs : GridMenuEventArgs
    {
        public PopupMenuShowingEventArgs(GridViewMenu menu, GridMenuType menuType, GridHitInfo hitInfo, Point point) : base(menu, menuType, hitInfo, point) { }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>The table view: a ColumnView with grid options, appearances, custom drawing and menus.</summary>
    public class GridView : ColumnView
    {
        public GridView()
        {
            OptionsView.Changed = OptionsCustomization.Changed = OptionsBehavior.Changed = OptionsSelection.Changed = () => GridControl?.ApplyViewOptions(this);
            foreach (var a in Appearance) a.Changed += (s, e) => GridControl?.ApplyViewOptions(this);
        }
        public GridView(GridControl grid) : this() { GridControl = grid; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsHint OptionsHint { get; } = new GridOptionsHint();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        public string GroupFormat { get; set; } = "{0}: [#image]{1} {2}";
        public string GroupPanelText { get; set; } = "";
        public string PreviewFieldName { get; set; } = "";
        public string VertScrollTipFieldName { get; set; } = "";
        public int RowHeight { get => rowHeight; set { rowHeight = value; GridControl?.ApplyViewOptions(this); } }
        int rowHeight = -1;
        public int IndicatorWidth { get; set; } = -1;
        public int GroupCount => GroupedColumns.Count;
        internal void OnCustomDrawGroupRow(RowObjectCustomDrawEventArgs e) => CustomDrawGroupRow?.Invoke(this, e);
        /// <summary>Columns with a GroupIndex, in group order.</summary>
        public List<GridColumn> GroupedColumns => Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();

        public event RowCellStyleEventHandler RowCellStyle;
        public event RowStyleEventHandler RowStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;
        public event CustomDrawEventHandler CustomDrawEmptyForeground;
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
        public event CustomColumnSortEventHandler CustomColumnGroup { add => CustomColumnGroupInternal += value; remove => CustomColumnGroupInternal -= value; }
        protected override bool ShowsGroupedColumns => OptionsView.ShowGroupedColumns;
        protected override void OnGrouping(bool starting) { if (starting) StartGrouping?.Invoke(this, EventArgs.Empty); else EndGrouping?.Invoke(this, EventArgs.Empty); }
        public event EventHandler EndGrouping;
        public event EventHandler StartGrouping;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event GridMenuEventHandler ShowGridMenu;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;

        internal void OnRowCellStyle(RowCellStyleEventArgs e) => RowCellStyle?.Invoke(this, e);
        internal void OnRowStyle(RowStyleEventArgs e) => RowStyle?.Invoke(this, e);
        internal bool HasCellStyle => RowCellStyle != null || RowStyle != null;
        internal void OnCustomDrawCell(RowCellCustomDrawEventArgs e) => CustomDrawCell?.Invoke(this, e);
        internal bool HasCustomDrawCell => CustomDrawCell != null;
        internal bool HasCustomRowCellEdit => CustomRowCellEdit != null;
        internal void OnCustomDrawColumnHeader(ColumnHeaderCustomDrawEventArgs e) => CustomDrawColumnHeader?.Invoke(this, e);
        internal bool HasCustomDrawColumnHeader => CustomDrawColumnHeader != null;
        internal void OnCustomDrawEmptyForeground(CustomDrawEventArgs e) => CustomDrawEmptyForeground?.Invoke(this, e);
        /// <summary>The editor settings for a cell: the column's, unless CustomRowCellEdit changes them.</summary>
        internal RepositoryItem GetRowCellEditor(int rowHandle, GridColumn c, bool forEditing)
        {
            var e = new CustomRowCellEditEventArgs(rowHandle, c, c.ColumnEdit);
            CustomRowCellEdit?.Invoke(this, e);
            if (forEditing) CustomRowCellEditForEditing?.Invoke(this, e);
            return e.RepositoryItem;
        }

        /// <summary>What is at a point of the grid control.</summary>
        public GridHitInfo CalcHitInfo(Point pt) => GridControl?.CalcHitInfo(this, pt) ?? new GridHitInfo { HitPoint = pt };
        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));

        /// <summary>Raises the menu events for a right click and shows the menu they leave.</summary>
        internal void ShowMenuAt(GridHitInfo hit, Point pt)
        {
            GridViewMenu menu = null;
            var type = GridMenuType.User;
            // Only column header hits get a built-in menu in this stub. The library also builds
            // its own menus for other areas, such as the footer and the group panel, which here
            // get type User and no menu.
            if (hit.InColumnPanel || hit.InColumn)
            {
                type = GridMenuType.Column;
                if (OptionsMenu.EnableColumnMenu) menu = new GridViewColumnMenu(this, hit.Column);
            }
            else if (hit.InRow) type = GridMenuType.Row;
            var args = new PopupMenuShowingEventArgs(menu, type, hit, pt);
            PopupMenuShowing?.Invoke(this, args);
            var old = new GridMenuEventArgs(args.Menu, type, hit, args.Point) { Allow = args.Allow };
            ShowGridMenu?.Invoke(this, old);
            if (args.Allow && old.Allow && old.Menu != null && GridControl != null) old.Menu.Show(GridControl, old.Point);
        }
        /// <summary>
        /// Does nothing in this stub, while the library opens the column chooser form.
        /// </summary>
        public void ShowColumnsCustomization() { }
        /// <summary>
        /// Does nothing in this stub, while the library closes the column chooser form.
        /// </summary>
        public void HideColumnsCustomization() { }
        /// <summary>
        /// Does nothing in this stub, while the library shows the find panel above the rows.
        /// </summary>
        public void ShowFindPanel() { }
    }

}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    using DevExpress.XtraGrid.Columns;
    public enum GridHitTest { None, Row, RowCell, RowIndicator, Column, ColumnPanel, ColumnEdge, EmptyRow, GroupPanel, Footer, VScrollBar, HScrollBar }

    /// <summary>What is under a point of a grid.</summary>
    public class GridHitInfo
    {
        public GridHitTest HitTest { get; set; }
        public Point HitPoint { get; set; }
        public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; set; }
        public DevExpress.XtraGrid.Views.Base.BaseView View { get; set; }
        public bool IsValid { get; set; }
        public bool InRow => HitTest == GridHitTest.Row || HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator;
        public bool InRowCell => HitTest == GridHitTest.RowCell;
        public bool InColumn => HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnEdge;
        public bool InColumnPanel => HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnPanel || HitTest == GridHitTest.ColumnEdge;
        public bool InGroupPanel => HitTest == GridHitTest.GroupPanel;
        public bool InFooter => HitTest == GridHitTest.Footer;
        public bool InGroupRow => GroupRow;
        internal bool GroupRow { get; set; }
    }

    /// <summary>Drawing information of a cell; for check columns ViewInfo is the check editor's.</summary>
    public class GridCellInfo
    {
        public GridCellInfo(int rowHandle, GridColumn column, Rectangle bounds, DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo) { RowHandle = rowHandle; Column = column; Bounds = bounds; ViewInfo = viewInfo; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public Rectangle Bounds { get; }
        public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get; }
    }

    /// <summary>Drawing information of a group row.</summary>
    public class GridGroupRowInfo : DevExpress.Utils.Drawing.StyleObjectInfoArgs
    {
        public int RowHandle { get; set; }
        public string GroupText { get; set; } = "";
        public Rectangle ButtonBounds { get; set; }
        public bool IsGroupRowExpanded { get; set; } = true;
        public GridColumn Column { get; set; }
        public object EditValue { get; set; }
    }
}

namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnClearSorting, MenuColumnGroup, MenuColumnUnGroup, MenuColumnShowGroupPanel,
        MenuColumnRemoveColumn, MenuColumnColumnCustomization, MenuColumnBestFit, MenuColumnBestFitAllColumns, MenuColumnFilterEditor,
        MenuColumnOnDemandFilterEditor, PopupFilterBuilderGroup, MenuColumnFindFilterShow, MenuColumnAutoFilterRowShow, MenuGroupPanelFullExpand,
        MenuGroupPanelFullCollapse, MenuGroupPanelClearGrouping
    }

    /// <summary>Texts of the grid's built-in menus.</summary>
    public class GridLocalizer
    {
        public static GridLocalizer Active { get; set; } = new GridLocalizer();
        public virtual string GetLocalizedString(GridStringId id) => id switch
        {
            GridStringId.MenuColumnSortAscending => "Sort Ascending",
            GridStringId.MenuColumnSortDescending => "Sort Descending",
            GridStringId.MenuColumnClearSorting => "Clear Sorting",
            GridStringId.MenuColumnGroup => "Group By This Column",
            GridStringId.MenuColumnUnGroup => "UnGroup",
            GridStringId.MenuColumnShowGroupPanel => "Show Group By Box",
            GridStringId.MenuColumnRemoveColumn => "Hide This Column",
            GridStringId.MenuColumnColumnCustomization => "Column Chooser",
            GridStringId.MenuColumnBestFit => "Best Fit",
            GridStringId.MenuColumnBestFitAllColumns => "Best Fit (all columns)",
            GridStringId.MenuColumnFilterEditor => "Filter Editor...",
            GridStringId.MenuColumnOnDemandFilterEditor => "Filter Editor...",
            GridStringId.PopupFilterBuilderGroup => "Group",
            GridStringId.MenuColumnFindFilterShow => "Show Find Panel",
            GridStringId.MenuColumnAutoFilterRowShow => "Show Auto Filter Row",
            GridStringId.MenuGroupPanelFullExpand => "Full Expand",
            GridStringId.MenuGroupPanelFullCollapse => "Full Collapse",
            GridStringId.MenuGroupPanelClearGrouping => "Clear Grouping",
            _ => id.ToString()
        };
    }
}

namespace DevExpress.XtraGrid.Menu
{
    using DevExpress.XtraGrid.Views.Grid;
    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(GridView view) { View = view; }
        public GridView View { get; }
        protected DXMenuItem AddItem(GridStringId id, EventHandler click, bool beginGroup = false)
        {
            var i = new DXMenuItem(GridLocalizer.Active.GetLocalizedString(id), click) { Tag = id, BeginGroup = beginGroup };
            Items.Add(i);
            return i;
        }
    }

    /// <summary>The column header menu: sort, group, hide, best fit and filter entries.</summary>
    public class GridViewColumnMenu : GridViewMenu
    {
        public GridViewColumnMenu(GridView view, DevExpress.XtraGrid.Columns.GridColumn column) : base(view)
        {
            Column = column;
            var canSort = column != null && view.OptionsCustomization.AllowSort && column.OptionsColumn.CanSort;
            AddItem(GridStringId.MenuColumnSortAscending, (s, e) => { view.ClearSorting(); column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending; }).Enabled = canSort;
            AddItem(GridStringId.MenuColumnSortDescending, (s, e) => { view.ClearSorting(); column.SortOrder = DevExpress.Data.ColumnSortOrder.Descending; }).Enabled = canSort;
            AddItem(GridStringId.MenuColumnClearSorting, (s, e) => view.ClearSorting()).Enabled = canSort;
            AddItem(GridStringId.MenuColumnGroup, (s, e) => column?.Group(), true).Enabled = column != null && view.OptionsCustomization.AllowGroup;
            AddItem(GridStringId.MenuColumnShowGroupPanel, (s, e) => view.OptionsView.ShowGroupPanel = !view.OptionsView.ShowGroupPanel);
            AddItem(GridStringId.MenuColumnRemoveColumn, (s, e) => { if (column != null) column.Visible = false; }, true).Enabled = column != null && column.OptionsColumn.AllowShowHide;
            AddItem(GridStringId.MenuColumnColumnCustomization, (s, e) => view.ShowColumnsCustomization());
            AddItem(GridStringId.MenuColumnBestFit, (s, e) => column?.BestFit(), true).Enabled = column != null;
            AddItem(GridStringId.MenuColumnBestFitAllColumns, (s, e) => view.BestFitColumns());
            // Disabled and empty in this stub, whereas the library's entry opens the filter editor
            // dialog.
            AddItem(GridStringId.MenuColumnFilterEditor, (s, e) => { }, true).Enabled = false;
            AddItem(GridStringId.PopupFilterBuilderGroup, (s, e) => { }).Visible = false;
            AddItem(GridStringId.MenuColumnOnDemandFilterEditor, (s, e) => { }).Visible = false;
        }
        public DevExpress.XtraGrid.Columns.GridColumn Column { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    /// <summary>Card-like layout of rows; shown as a table by this stand-in.</summary>
    public class LayoutView : DevExpress.XtraGrid.Views.Base.ColumnView
    {
        public void Refresh() => RefreshData();
        public LayoutViewOptionsView OptionsView { get; } = new LayoutViewOptionsView();
    }
    public class LayoutViewOptionsView
    {
        public bool ShowCardCaption { get; set; } = true;
        public bool ShowHeaderPanel { get; set; } = true;
    }
    public class LayoutViewColumn : DevExpress.XtraGrid.Columns.GridColumn { }
}

namespace DevExpress.XtraGrid.Views.Card
{
    /// <summary>Cards of rows; shown as a table by this stand-in.</summary>
    public class CardView : DevExpress.XtraGrid.Views.Base.ColumnView { }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    /// <summary>Table view with column bands; bands are not drawn by this stand-in.</summary>
    public class BandedGridView : DevExpress.XtraGrid.Views.Grid.GridView { }
    public class BandedGridColumn : DevExpress.XtraGrid.Columns.GridColumn { }
}
