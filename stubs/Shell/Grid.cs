// Stand-in for the host explorer shell: grid state, grid drivers and customizers over the UI control library's grid, property providers and definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ReqCurrency = Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Framework
{
    /// <summary>Column layout and per-column display data of a grid.</summary>
    public class GridState
    {
        public delegate void ServerFilterChangedEventHandler(GridState grid);

        public class ColumnMetaData
        {
            public object Caption { get; set; }
            public ExplorerImageList ExplorerImageList { get; set; }
            public object HeaderImageInfo { get; set; }
            public bool CanBeFiltered { get; set; } = true;
            public bool CanBeGrouped { get; set; } = true;
            public bool CanBeMoved { get; set; } = true;
            public bool CanBeSorted { get; set; } = true;
            public bool Editable { get; set; }
            public bool IsSortCustom { get; set; }
            public bool UseNaturalSort { get; set; }
            public int AspectHeightToWidthRatio { get; set; }
            public int FixedWidth { get; set; }
            public int InitialWidth { get; set; }
        }

        public class GridColumnData
        {
            public enum ColumnAlignment { Near, Center, Far }
            public GridColumnData() { }
            public GridColumnData(string propertyKey, int width) { PropertyKey = propertyKey; Width = width; }
            public string PropertyKey { get; set; }
            public int Index { get; set; }
            public int Width { get; set; } = 100;
            public ColumnAlignment Alignment { get; set; }
        }

        /// <summary>The grid's columns in order (an ArrayList of GridColumnData, as callers cast it).</summary>
        public class GridColumns : ArrayList, IEnumerable<GridColumnData>
        {
            IEnumerator<GridColumnData> IEnumerable<GridColumnData>.GetEnumerator() => this.OfType<GridColumnData>().GetEnumerator();
            public GridColumnData Add(string propertyKey) { GridColumnData c = new GridColumnData(propertyKey, 100); Add(c); return c; }
            public GridColumnData Find(string propertyKey) => this.OfType<GridColumnData>().FirstOrDefault(c => c.PropertyKey == propertyKey);
        }

        public Hashtable ColumnSetupInfo { get; } = new Hashtable();
        public static Hashtable StockMetaData { get; } = new Hashtable();
        public GridColumns Columns { get; } = new GridColumns();
        public virtual List<GridColumnData> DefaultColumns => new List<GridColumnData>();

        /// <summary>True until the state was saved once (a fresh layout).</summary>
        public bool IsNewInstance() => !m_saved;
        private bool m_saved;
        public void Save(string context) { Context = context; m_saved = true; }
        public List<object> ServerFilters { get; } = new List<object>();
        /// <summary>Grouping columns: property key and whether ascending.</summary>
        public GroupingList Groupings { get; } = new GroupingList();

        public class GroupingList : List<KeyValuePair<string, bool>>
        {
            public void Add(string propertyKey, bool ascending) => Add(new KeyValuePair<string, bool>(propertyKey, ascending));
        }
        public bool AutoColumnResize { get; set; }
        /// <summary>Whether the grid's columns are managed by the state (not by the user's layout).</summary>
        public bool ManagedUpdate { get; set; }
        /// <summary>Lines of preview text shown under each row.</summary>
        public int PreviewLineCount { get; set; }
        /// <summary>The property shown as preview text under each row (none when empty).</summary>
        public string PreviewColumn { get; set; }
        public string Context { get; set; }

        public virtual void Reset() { }
        public virtual void ResetMetaData() { }
        public virtual void OnGridAttached(ICustomizer customizer) { }
        public virtual object CreateUIElement(string propertyKey) => null;
    }


    public class AdvancedAnySearchGridState : GridState { }

    /// <summary>Images a grid column shows for cell values (by tag).</summary>
    public class ExplorerImageList
    {
        private readonly List<Tuple<Image, string, string>> m_images = new List<Tuple<Image, string, string>>();

        public int Count => m_images.Count;
        public void AddImage(Image image, string tag) => AddImage(image, tag, null);
        public void AddImage(Image image, string tag, string description) => m_images.Add(Tuple.Create(image, tag, description));
        public void AddImageIfMissing(Image image, object tag, string description) { if (!CheckTag(tag)) AddImage(image, tag?.ToString(), description); }
        public bool CheckTag(object tag) => m_images.Any(t => t.Item2 == tag?.ToString());
        public Image GetImage(string tag) => m_images.FirstOrDefault(t => t.Item2 == tag)?.Item1;
        public string GetDescription(string tag) => m_images.FirstOrDefault(t => t.Item2 == tag)?.Item3;
        public void Clear() => m_images.Clear();
    }

    public class FileTypeImageList : ExplorerImageList { }
    public class VaultStatusImageList : ExplorerImageList { }

    /// <summary>Customizes a grid: its state (columns), property provider and capabilities.</summary>
    public interface ICustomizer
    {
        GridState State { get; }
        PropertyProvider PropertyProvider { get; }
        string Context { get; }
        bool CanApply();
    }

    public class BaseDevExpressCustomizer : ICustomizer
    {
        public delegate void VisibleColumnsChangedEventHandler(BaseDevExpressCustomizer sender, ArrayList addedColumns, ArrayList removedColumns);

        public BaseDevExpressCustomizer() { }
        public BaseDevExpressCustomizer(object control, string contextName) { Control = control; Context = contextName; }

        public object Control { get; }
        public string Context { get; set; }
        protected GridState m_gridState => State;
        protected string m_contextName => Context;
        protected DevExpress.XtraGrid.Views.Grid.GridView m_gridView => (Control as DevExpress.XtraGrid.GridControl)?.MainView as DevExpress.XtraGrid.Views.Grid.GridView;
        public GridState State { get; set; } = new GridState();
        public PropertyProvider PropertyProvider { get; set; }
        public Capability DefaultCapabilities { get; set; }
        public ELayouts CurrentLayout { get; set; } = ELayouts.Details;
        public event VisibleColumnsChangedEventHandler VisibleColumnsChanged;
        public event GridState.ServerFilterChangedEventHandler ServerFilterChanged;

        public virtual bool CanApply() => true;
        public void RaiseVisibleColumnsChanged(ArrayList added, ArrayList removed) => VisibleColumnsChanged?.Invoke(this, added ?? new ArrayList(), removed ?? new ArrayList());
        public void RaiseServerFilterChanged() => ServerFilterChanged?.Invoke(State);
    }

    public class GridDevExpressCustomizer : BaseDevExpressCustomizer
    {
        public class ViewLayoutChangedEventArgs : EventArgs
        {
            public object OldView { get; set; }
            public object NewView { get; set; }
            public IList<IExplorerObject> InitialSelections { get; set; }
        }

        public GridDevExpressCustomizer(DevExpress.XtraGrid.GridControl gridControl, string contextName) : base(gridControl, contextName) { }

        public event EventHandler<ViewLayoutChangedEventArgs> ViewLayoutChanged;
        public event EventHandler<ViewLayoutChangedEventArgs> PreViewLayoutChanged;

        protected virtual void CustomizeHeaderMenu(ExplorerContextMenu explorerContextMenu, DevExpress.XtraGrid.Columns.GridColumn currentColumn) { }

        public void RaiseViewLayoutChanged()
        {
            PreViewLayoutChanged?.Invoke(this, new ViewLayoutChangedEventArgs());
            ViewLayoutChanged?.Invoke(this, new ViewLayoutChangedEventArgs());
        }
    }

    public class GridBlockSelectorCustomizer : GridDevExpressCustomizer
    {
        public GridBlockSelectorCustomizer(DevExpress.XtraGrid.GridControl gridControl, string contextName) : base(gridControl, contextName) { }
        public virtual bool CanRemoveColumn(string propertyKey) => true;
        protected virtual void DoApply(Connectivity.Explorer.Admin.UpdateType updateType) { }
        public void Apply(Connectivity.Explorer.Admin.UpdateType updateType) => DoApply(updateType);
    }

    /// <summary>Holds the rows (explorer objects) of a grid or tree and its selection.</summary>
    public class BaseDriver : IDisposable
    {
        protected readonly List<IExplorerObject> m_objects = new List<IExplorerObject>();
        protected readonly List<IExplorerObject> m_selected = new List<IExplorerObject>();

        public bool EnableExplorerObjectMenus { get; set; }
        public bool ExecuteDefaultCommandOnDblClk { get; set; }
        public bool UseThreading { get; set; }
        public bool UpdateDockedPropertiesGrid { get; set; }
        public bool TypeAheadEnabled { get; set; }
        public bool UseModernUI { get; set; }
        public string ContextName { get; protected set; }
        public PropertyProvider Provider { get; protected set; }
        public ExplorerSelectionContainer SelectionSet { get; set; } = new ExplorerSelectionContainer();
        public CommandProviderSet DefaultProviderSet { get; } = new CommandProviderSet();
        public object HotCellHandler { get; set; }

        public event EventHandler PopulateComplete;
        public event EventHandler DeleteRequested;

        public ICollection GetObjects() => m_objects.ToList();
        protected bool m_updateDockedPropertiesGrid => UpdateDockedPropertiesGrid;
        public IList GetSelectedObjects() => m_selected.ToList();
        public void GetSelectedObjects(out IList<IExplorerObject> explorerObjects) => explorerObjects = m_selected.ToList();
        public void GetSelectedObjects(out IList<IExplorerObject> explorerObjects, object view) => explorerObjects = m_selected.ToList();
        public bool ContainsObject(IExplorerObject o) => m_objects.Contains(o);
        /// <summary>The row index of the object (-1 when not shown).</summary>
        public int GetExplorerObjectRow(IExplorerObject o) => m_objects.IndexOf(o);
        /// <summary>Closes the grid's find-and-replace dialog when one is open.</summary>
        public void CloseFindAndReplaceDialog() { FindAndReplaceDialog?.Close(); FindAndReplaceDialog = null; }
        public Form FindAndReplaceDialog { get; set; }
        public virtual void Dispose() { CloseFindAndReplaceDialog(); m_objects.Clear(); m_selected.Clear(); }

        public void AddObjects(IEnumerable objects)
        {
            if (objects != null) foreach (object o in objects) if (o is IExplorerObject eo) m_objects.Add(eo);
            OnObjectsChanged();
        }

        public void AddObject(IExplorerObject o) { m_objects.Add(o); OnObjectsChanged(); }
        public void DeleteObject(IExplorerObject o) { m_objects.Remove(o); m_selected.Remove(o); OnObjectsChanged(); }
        public void UpdateObject(IExplorerObject o) { int i = m_objects.IndexOf(o); if (i >= 0) m_objects[i] = o; OnObjectsChanged(); }

        public void ReplaceObject(IExplorerObject oldObject, IExplorerObject newObject, bool select)
        {
            int i = m_objects.IndexOf(oldObject);
            if (i >= 0) m_objects[i] = newObject; else m_objects.Add(newObject);
            if (select) SetSelection(newObject, null);
            OnObjectsChanged();
        }

        public void ClearObjects() { m_objects.Clear(); m_selected.Clear(); OnObjectsChanged(); }

        public void SetContext(PropertyProvider provider) => SetContext(provider, null, false);
        /// <summary>A new context: the provider's grid starts empty, the caller then adds its objects.</summary>
        public void SetContext(PropertyProvider provider, object data, bool populate) { Provider = provider; m_objects.Clear(); m_selected.Clear(); }

        public void SetSelection(IEnumerable<IExplorerObject> objects, object callback)
        {
            m_selected.Clear();
            if (objects != null) m_selected.AddRange(objects.Where(o => o != null));
            SelectionSet.ProcessChanges(new ArrayList(m_selected));
        }

        public virtual void SetSelection(IExplorerObject o, object callback)
        {
            m_selected.Clear();
            if (o != null) m_selected.Add(o);
            SelectionSet.ProcessChanges(new ArrayList(m_selected));
        }

        public IExplorerObject GetFocusedObject() => m_selected.FirstOrDefault();
        public IExplorerObject GetRowExplorerObject(int rowHandle) => rowHandle >= 0 && rowHandle < m_objects.Count ? m_objects[rowHandle] : null;

        public virtual void Apply() => OnObjectsChanged();
        public void CancelPopulate() { }
        public void ForceColumnRefresh(string propertyKey) => OnObjectsChanged();
        public void LockSelection() { }
        public void UnlockSelection() { }
        public void SetOverrideSelection(int rowHandle) { }
        public void ResetOverrideSelection() { }
        public virtual void EnableDragDrop(object target, object handler) { }

        protected void RaisePopulateComplete() => PopulateComplete?.Invoke(this, EventArgs.Empty);
        public void RequestDelete() => DeleteRequested?.Invoke(this, EventArgs.Empty);
        protected virtual void OnObjectsChanged() => RaisePopulateComplete();

        public static void SetAppearanceFont(object appearance) { }
        public static void SetStyleFont(object styles) { }
    }

    /// <summary>Drives a grid control: fills it with the explorer objects and tracks its selection.</summary>
    public class GridDriver : BaseDriver
    {
        public delegate void FocusChangedHandler(GridDriver sender, object focusedObject);

        public class SelectionChangedEventArgs : EventArgs
        {
            public SelectionChangedEventArgs(IList selection) { Selection = selection; }
            public IList Selection { get; }
        }

        private BaseDevExpressCustomizer m_customizer;

        public GridDriver(DevExpress.XtraGrid.GridControl gridControl, string contextName)
        {
            GridControl = gridControl;
            ContextName = contextName;
        }

        public DevExpress.XtraGrid.GridControl GridControl { get; }
        public BaseDevExpressCustomizer Customizer => m_customizer ?? (m_customizer = CreateCustomizer(ContextName));

        public event FocusChangedHandler FocusChanged;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public virtual BaseDevExpressCustomizer CreateCustomizer(string contextName) => new GridDevExpressCustomizer(GridControl, contextName);
        protected DevExpress.XtraGrid.GridControl m_gridControl => GridControl;
        protected virtual void OnUpdateDockedPropertiesGrid(VerticalGridManager.ReasonForUpdate reasonForUpdate) { }
        protected virtual ExplorerContextMenu GetContextMenu(int rowHandle, DevExpress.XtraGrid.Columns.GridColumn column, IExplorerObject explorerObject)
            => explorerObject == null ? null : ExplorerContextMenu.GetMenu(explorerObject.GetType());

        /// <summary>Selects the object, and the grid's focused row follows it (a shortcut's target shown in its class's grid).</summary>
        public override void SetSelection(IExplorerObject o, object callback)
        {
            base.SetSelection(o, callback);
            if (o != null && GridControl?.MainView is DevExpress.XtraGrid.Views.Base.ColumnView view) view.FocusedRowHandle = view.FindRow(o);
        }

        private DevExpress.XtraGrid.Views.Base.ColumnView m_hookedView;

        protected override void OnObjectsChanged()
        {
            if (GridControl != null)
            {
                ShowProviderColumns();
                GridControl.DataSource = new BindingList<IExplorerObject>(m_objects.ToList());
            }
            HookView();
            base.OnObjectsChanged();
        }

        private PropertyProvider m_columnsProvider;
        private bool m_providerColumns;
        private Dictionary<string, ReqCurrency.PropertyDefinition> m_columnDefs = new Dictionary<string, ReqCurrency.PropertyDefinition>();
        private PropertyProvider.PropertyRetrievalValues m_values = new PropertyProvider.PropertyRetrievalValues();

        /// <summary>
        /// With a property provider (SetContext) the grid shows its columns: those of the provider's grid state (after Reset),
        /// else the state's defaults, else every definition; the cells hold the provider's values and an edit goes to its editor.
        /// </summary>
        private void ShowProviderColumns()
        {
            if (Provider == null || !(GridControl.MainView is DevExpress.XtraGrid.Views.Base.ColumnView view)) return;
            if (m_columnsProvider != Provider)
            {
                m_columnsProvider = Provider;
                ReqCurrency.PropertyDefinitionDictionary defs = Safe(() => Provider.LoadDefinitions()) ?? new ReqCurrency.PropertyDefinitionDictionary();
                GridState state = Customizer.State;
                if (state.GetType() == typeof(GridState) && Safe(() => Activator.CreateInstance(Provider.DefinitionProvider.GetPersistentGridStateType(ContextName))) is GridState own) Customizer.State = state = own;
                try { if (state.IsNewInstance()) state.Reset(); state.OnGridAttached(Customizer); } catch (Exception) { }
                List<string> keys = state.Columns.OfType<GridState.GridColumnData>().Select(c => c.PropertyKey).ToList();
                if (keys.Count == 0) keys = state.DefaultColumns.Where(c => c != null).Select(c => c.PropertyKey).ToList();
                if (keys.Count == 0) keys = defs.Keys.ToList();
                // Columns the provider can fill: its definitions, the members of its object type and, for files (or a provider over a file provider), the shell's file fields.
                bool files = new[] { Provider }.Concat((Provider as MultiPropertyProvider)?.Providers ?? new List<PropertyProvider>()).Any(p => typeof(Connectivity.Services.Document.File).IsAssignableFrom(p.ObjectType ?? typeof(object)));
                keys = keys.Where(k => k != null && (defs.ContainsKey(k) || Provider.ObjectType?.GetProperty(k) != null || files && s_fileFields.ContainsKey(k))).Distinct().ToList();
                if (!(m_providerColumns = keys.Count > 0)) return;
                m_columnDefs = keys.Where(defs.ContainsKey).ToDictionary(k => k, k => defs[k]);
                view.OptionsBehavior.AutoPopulateColumns = false;
                view.Columns.Clear();
                foreach (string key in keys)
                {
                    defs.TryGetValue(key, out ReqCurrency.PropertyDefinition def);
                    var column = new DevExpress.XtraGrid.Columns.GridColumn { FieldName = key, Caption = def?.DisplayName ?? (s_fileFields.TryGetValue(key, out string caption) ? caption : key), UnboundType = DevExpress.Data.UnboundColumnType.Object };
                    column.OptionsColumn.AllowEdit = (state.ColumnSetupInfo[key] as GridState.ColumnMetaData)?.Editable == true;
                    column.DisplayFormat.FormatString = (def as PropertyDefinition)?.FormatString ?? "";
                    column.ColumnEdit = Safe(() => state.CreateUIElement(key)) as DevExpress.XtraEditors.Repository.RepositoryItem;
                    view.Columns.Add(column);
                    column.Visible = true;
                }
                view.CustomUnboundColumnData -= OnProviderCell;
                view.CustomUnboundColumnData += OnProviderCell;
            }
            if (m_providerColumns) m_values = Safe(() => Provider.ValueProvider.GetPropertyValues(new PropertyProvider.PropertyRetrievalArguments(m_objects, m_columnDefs.Values))) ?? new PropertyProvider.PropertyRetrievalValues();
        }

        /// <summary>A cell of a provider's column: its value (or the row's own member of that name); an edit is validated by the provider's editor, then the row's values are read again.</summary>
        private void OnProviderCell(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            if (!(e.Row is IExplorerObject row)) return;
            string key = e.Column.FieldName;
            if (e.IsSetData && m_columnDefs.TryGetValue(key, out ReqCurrency.PropertyDefinition def) && Provider?.ValueProvider.PropertyEditor != null)
            {
                string error = null;
                Provider.ValueProvider.PropertyEditor.ValidatePropertyEdit(row, def, e.Value, ref error);
                m_values.Merge(Safe(() => Provider.ValueProvider.GetPropertyValues(new PropertyProvider.PropertyRetrievalArguments(new[] { row }, m_columnDefs.Values))), row);
            }
            if (e.IsGetData) e.Value = m_values.HasValues(row) && m_values.GetObjectsValues(row).ContainsKey(key) ? m_values.GetValue(row, key)
                : row is Connectivity.Services.Document.File file && s_fileFields.ContainsKey(key) ? FileField(file, key) : row.GetType().GetProperty(key)?.GetValue(row);
        }

        /// <summary>The fields the shell itself gives a file row (grid states name them), with their captions: its file name and its folder's path.</summary>
        private static readonly Dictionary<string, string> s_fileFields = new Dictionary<string, string> { ["ClientFileName"] = "File Name", ["FolderPath"] = "Folder Path" };
        private static object FileField(Connectivity.Services.Document.File f, string key) => key == "ClientFileName" ? f.Name : f.FilePath?.Folder?.FullName;

        private static T Safe<T>(Func<T> get) where T : class { try { return get(); } catch (Exception) { return null; } }

        /// <summary>Follows the grid's selection, asks its owner to delete the rows on the Delete key, runs the default command on double-click and shows the row's context menu on right-click.</summary>
        private void HookView()
        {
            if (!(GridControl?.MainView is DevExpress.XtraGrid.Views.Base.ColumnView view) || view == m_hookedView) return;
            m_hookedView = view;
            void Sync() => Select(view.GetSelectedRows().Select(h => view.GetRow(h)).Where(o => o != null).ToList());
            view.SelectionChanged += (s, e) => Sync();
            view.FocusedRowChanged += (s, e) => Sync();
            // A click on the row the grid selected as it filled (which raised no selection change) selects it too.
            view.Click += (s, e) => { if (!view.GetSelectedRows().Select(h => view.GetRow(h)).SequenceEqual(m_selected)) Sync(); };
            GridControl.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) RequestDelete(); };
            view.DoubleClick += (s, e) => { if (ExecuteDefaultCommandOnDblClk || EnableExplorerObjectMenus) ExplorerApp.Application?.ExplorerForm?.RunDefaultCommand(); };
            view.MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right) return;
                IExplorerObject focused = GetFocusedObject();
                ExplorerContextMenu menu = GetContextMenu(m_objects.IndexOf(focused), null, focused);
                if (menu == null) return;
                ExplorerCommandContext ctx = ExplorerApp.Application?.ExplorerForm?.CreateContext() ?? new ExplorerCommandContext();
                ctx.CurrentSelectionSet = new ExplorerSelectionContainer(GetSelectedObjects());
                // A menu without items opens nowhere (custom objects' rows have no menu).
                ContextMenuStrip strip = menu.BuildMenu(ctx);
                if (strip.Items.Count > 0) strip.Show(GridControl, e.Location);
            };
        }

        /// <summary>The grid takes drops (its owner handles them) and its selected rows drag from the target location in the shell's data format.</summary>
        public override void EnableDragDrop(object target, object handler)
        {
            if (GridControl == null || GridControl.AllowDrop) return;
            GridControl.AllowDrop = true;
            Point down = Point.Empty;
            GridControl.MouseDown += (s, e) => down = e.Location;
            GridControl.MouseMove += (s, e) =>
            {
                if (e.Button == MouseButtons.None || down == Point.Empty || Math.Abs(e.X - down.X) + Math.Abs(e.Y - down.Y) < SystemInformation.DragSize.Width) return;
                down = Point.Empty;
                // The rows selected in the grid (a row selected as the grid filled raised no selection change).
                IList rows = GridControl.MainView is DevExpress.XtraGrid.Views.Base.ColumnView view ? view.GetSelectedRows().Select(h => view.GetRow(h)).ToList() : GetSelectedObjects();
                VaultDataFormat.DoDragDrop(GridControl, target as IExplorerObject, rows, e.Button);
            };
        }

        /// <summary>Selects the rows (as the grid's selection event would) and tells the listeners.</summary>
        public void Select(IList objects)
        {
            m_selected.Clear();
            foreach (object o in objects) if (o is IExplorerObject eo) m_selected.Add(eo);
            SelectionSet.ProcessChanges(new ArrayList(m_selected));
            FocusChanged?.Invoke(this, m_selected.FirstOrDefault());
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(m_selected.ToList()));
        }
    }

    public class GridBlockSelectorDriver : GridDriver
    {
        public GridBlockSelectorDriver(DevExpress.XtraGrid.GridControl gridControl, string contextName) : base(gridControl, contextName) { }
    }

    /// <summary>Drives a tree list: objects with parent ids.</summary>
    public class TreeListDriver : BaseDriver
    {
        private readonly Dictionary<long, IExplorerObject> m_byId = new Dictionary<long, IExplorerObject>();
        private readonly Dictionary<IExplorerObject, long> m_parents = new Dictionary<IExplorerObject, long>();
        private long m_nextId = 1;

        public TreeListDriver(DevExpress.XtraTreeList.TreeList treeList, string contextName) { TreeList = treeList; ContextName = contextName; }

        public DevExpress.XtraTreeList.TreeList TreeList { get; }
        public BaseDevExpressCustomizer Customizer { get; } = new BaseDevExpressCustomizer();

        public long AddObject(IExplorerObject o, long parentId)
        {
            long id = m_nextId++;
            m_byId[id] = o;
            m_parents[o] = parentId;
            m_objects.Add(o);
            return id;
        }

        public void SetContext(PropertyProvider provider, object data, bool populate, bool unused = false) => base.SetContext(provider, data, populate);
        public long GetParentId(IExplorerObject o) => m_parents.TryGetValue(o, out long p) ? p : -1;
    }

    [Flags]
    public enum Capability
    {
        None = 0, ColumnChooser = 1, ColumnFilter = 2, ColumnHeader = 4, ExportExcel = 8, AllowFilter = 16, AllowSort = 32,
        Copy = 64, Load = 128, Pages = 256, PropertiesGrid = 512, GroupBy = 1024, All = 0xFFFF
    }

    /// <summary>Loads a grid page by page from a loader.</summary>
    public class GridPageController
    {
        public enum PageCancelledReason { UserCancelled, LoadPageFailed }

        public interface IGridPageLoader
        {
            IList<IExplorerObject> LoadPage(PageContext context, out string resultBookmark, out int totalRowCount, out ReqCurrency.IndexingStatus indexingStatus, out int numRestrictedObjects);
        }

        public class PageContext
        {
            public string Bookmark { get; set; }
            public int PageSize { get; set; } = 500;
            public List<ReqCurrency.PropertySortDefinition> InitialGridSort { get; set; } = new List<ReqCurrency.PropertySortDefinition>();
            public PropertyProvider PropertyProvider { get; set; }
        }

        public class PageLoadedEventArgs : EventArgs
        {
            public PageLoadedEventArgs(IList<IExplorerObject> objects, int totalRowCount) { Objects = objects; TotalRowCount = totalRowCount; }
            public IList<IExplorerObject> Objects { get; }
            public int TotalRowCount { get; }
        }

        public class PageCancelledEventArgs : EventArgs
        {
            public PageCancelledEventArgs(PageCancelledReason reason, Exception exception) { Reason = reason; Exception = exception; }
            public PageCancelledReason Reason { get; }
            public Exception Exception { get; }
            public bool Handled { get; set; }
        }

        private GridDriver m_driver;
        private IGridPageLoader m_loader;

        public event EventHandler<PageLoadedEventArgs> FirstPageLoaded;
        public event EventHandler<PageCancelledEventArgs> PageLoadCancelled;

        public int TotalRowCount { get; private set; }

        public void Initialize(GridDriver driver, IGridPageLoader loader, object statusBar = null) { m_driver = driver; m_loader = loader; }

        /// <summary>Loads the first page through the loader and puts it in the grid.</summary>
        public void LoadFirstPage(PropertyProvider provider, List<ReqCurrency.PropertySortDefinition> sort, bool clear)
        {
            try
            {
                PageContext ctx = new PageContext { PropertyProvider = provider, InitialGridSort = sort ?? new List<ReqCurrency.PropertySortDefinition>() };
                IList<IExplorerObject> page = m_loader.LoadPage(ctx, out string bookmark, out int total, out _, out _);
                TotalRowCount = total;
                // The page's provider gives the grid its columns and values.
                if (m_driver != null && provider != null && m_driver.Provider != provider) m_driver.SetContext(provider);
                if (clear) m_driver?.ClearObjects();
                m_driver?.AddObjects(page?.ToList());
                FirstPageLoaded?.Invoke(this, new PageLoadedEventArgs(page, total));
            }
            catch (Exception ex)
            {
                PageCancelledEventArgs e = new PageCancelledEventArgs(PageCancelledReason.LoadPageFailed, ex);
                PageLoadCancelled?.Invoke(this, e);
                if (!e.Handled) throw;
            }
        }
    }

    public class GridPagerControl : UserControl
    {
        public GridPageController Controller { get; private set; }
        public void Initialize(GridPageController controller) => Controller = controller;
    }

    /// <summary>Shows the grid's object count in the explorer status bar.</summary>
    public class ObjectCountStatusBarManager
    {
        private readonly object m_statusBar;
        private readonly BaseDriver m_driver;

        public ObjectCountStatusBarManager(object statusBar, BaseDriver driver, GridPageController pager)
        {
            m_statusBar = statusBar;
            m_driver = driver;
        }

        public string ObjectTypeName { get; set; }

        /// <summary>Shows the count now and again each time the grid is filled.</summary>
        public void Activate()
        {
            if (m_driver != null) { m_driver.PopulateComplete -= OnPopulated; m_driver.PopulateComplete += OnPopulated; }
            OnPopulated(this, EventArgs.Empty);
        }

        private void OnPopulated(object sender, EventArgs e) { if (m_statusBar is ToolStripItem item) item.Text = (m_driver?.GetObjects().Count ?? 0) + " " + ObjectTypeName; }

        public void Deactivate()
        {
            if (m_driver != null) m_driver.PopulateComplete -= OnPopulated;
            if (m_statusBar is ToolStripItem item) item.Text = "";
        }
    }

    public class SearchEventArgs : EventArgs
    {
        public SearchEventArgs() { }
        public SearchEventArgs(SearchParameters parameters) { SearchParameters = parameters; }
        public SearchParameters SearchParameters { get; }
    }

    /// <summary>The quick-find box over a grid: raises search start/cancel.</summary>
    public class QuickFindManager
    {
        public class QuickFindOptions
        {
            public LocationContext LocationContext { get; set; }
            public string AllowedPropDefEntityClass { get; set; }
        }

        public bool Initialized { get; private set; }
        public QuickFindOptions Options { get; } = new QuickFindOptions();
        public string SearchText { get; private set; }

        public event EventHandler<SearchEventArgs> SearchStarted;
        public event EventHandler<EventArgs> SearchCancelled;

        public void Initialize(TitleBar titleBar, object messageBar, string context, Type explorerObjectType, PropertyProvider provider) => Initialize(titleBar, messageBar, context, explorerObjectType, provider, null);

        /// <summary>Sets up the quick find over the properties (the simple ones searched by default).</summary>
        public void Initialize(TitleBar titleBar, object messageBar, string context, Type explorerObjectType, PropertyProvider provider, IEnumerable simpleProperties)
        {
            Context = context; ExplorerObjectType = explorerObjectType; Provider = provider;
            SimpleProperties = simpleProperties?.Cast<object>().ToList() ?? new List<object>();
            Initialized = true;
        }

        public string Context { get; private set; }
        public Type ExplorerObjectType { get; private set; }
        public PropertyProvider Provider { get; private set; }
        public List<object> SimpleProperties { get; private set; } = new List<object>();
        public void StartSearch(string text) { SearchText = text; SearchStarted?.Invoke(this, new SearchEventArgs()); }
        public void ClearSearchCriteria() { SearchText = null; SearchCancelled?.Invoke(this, EventArgs.Empty); }
        public void SearchCompleted() { }
        public void ResetViewProperties(PropertyProvider provider) { }
    }

    /// <summary>The title strip above a view.</summary>
    public class TitleBar : UserControl
    {
        public enum EControlLocation { Left, Center, Right }
        private readonly Label m_title = new Label { Dock = DockStyle.Left, AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };

        public TitleBar() { Height = 24; Dock = DockStyle.Top; Controls.Add(m_title); }

        public string Title { get => m_title.Text; set => m_title.Text = value; }
        public string ToolTip { get; set; }
        public bool Active { get; set; }
        public Func<Image> ImageFunc { get; set; }

        public void InsertControl(Control control, EControlLocation location)
        {
            control.Dock = location == EControlLocation.Right ? DockStyle.Right : location == EControlLocation.Left ? DockStyle.Left : DockStyle.Fill;
            Controls.Add(control);
            control.BringToFront();
        }
    }

    public class TitleBarFilterControl : UserControl
    {
        public object FilterState { get; private set; }
        public void SetFilter(object state) => FilterState = state;
    }

    /// <summary>A property (column) the explorer shows: a request-layer definition with the grid's key, source and format.</summary>
    public class PropertyDefinition : ReqCurrency.PropertyDefinition
    {
        public enum PropertyDefinitionSource { Unknown, DataProvider, Special, Server }

        public PropertyDefinition(object id, string key, string displayName, object dataType)
            : base(ToLong(id), key, key, displayName, ToDataType(dataType))
        {
            Key = key; Name = displayName; DataType = dataType?.ToString() ?? "String";
        }

        public PropertyDefinition(object id, string key, string displayName, object dataType, string formatString) : this(id, key, displayName, dataType) { FormatString = formatString; }

        public string Key { get; }
        public string Name { get; }
        public new string DataType { get; }
        public string FormatString { get; set; }
        public PropertyDefinitionSource Source { get; set; }

        private static long ToLong(object id) { try { return id == null ? 0 : Convert.ToInt64(id); } catch (Exception) { return (id?.GetHashCode() ?? 0); } }

        private static EDataType ToDataType(object dataType)
        {
            if (dataType is EDataType e) return e;
            switch ((dataType?.ToString() ?? "").ToLowerInvariant())
            {
                case "bool": case "bit": case "boolean": return EDataType.Boolean;
                case "datetime": case "date": return EDataType.DateTime;
                case "int": case "long": case "bigint": case "numeric": case "double": case "float": return EDataType.Numeric;
                case "image": return EDataType.Image;
                default: return EDataType.String;
            }
        }

        public static Type GetPropertyDefinitionType(object dataType)
        {
            switch (ToDataType(dataType))
            {
                case EDataType.Boolean: return typeof(bool);
                case EDataType.DateTime: return typeof(DateTime);
                case EDataType.Numeric: return typeof(double);
                default: return typeof(string);
            }
        }

        public override string ToString() => DisplayName ?? Key;
    }

    /// <summary>Property definitions by key.</summary>
    public class PropertyDefinitions : Hashtable
    {
        public void Add(ReqCurrency.PropertyDefinition def) => base[(def as PropertyDefinition)?.Key ?? def.SystemName] = def;

        /// <summary>The definition under the key (null when missing).</summary>
        public PropertyDefinition this[string key] { get => base[key] as PropertyDefinition; set => base[key] = value; }

        /// <summary>The request layer's dictionary of the same definitions (by key).</summary>
        public static implicit operator ReqCurrency.PropertyDefinitionDictionary(PropertyDefinitions defs)
        {
            if (defs == null) return null;
            ReqCurrency.PropertyDefinitionDictionary d = new ReqCurrency.PropertyDefinitionDictionary();
            foreach (DictionaryEntry e in defs) if (e.Value is ReqCurrency.PropertyDefinition p) d[e.Key.ToString()] = p;
            return d;
        }

        public static implicit operator PropertyDefinitions(ReqCurrency.PropertyDefinitionDictionary dict)
        {
            if (dict == null) return null;
            PropertyDefinitions defs = new PropertyDefinitions();
            foreach (var kv in dict)
                defs.Add(kv.Value as PropertyDefinition ?? new PropertyDefinition(kv.Value.Id, kv.Key, kv.Value.DisplayName, kv.Value.DataType));
            return defs;
        }
    }

    /// <summary>Gives the properties (columns) and values of a kind of explorer object.</summary>
    public class PropertyProvider : PropertyProvider.IPropertyDefinitionProvider, PropertyProvider.IPropertyValueProvider
    {
        /// <summary>What a definition provider gives the grid: the grid state type of a grid context (a provider that declares this interface answers with its own method).</summary>
        public interface IPropertyDefinitionProvider { Type GetPersistentGridStateType(string context); }
        public interface IPropertyValueProvider
        {
            IPropertyEditor PropertyEditor { get; set; }
            PropertyRetrievalValues GetPropertyValues(PropertyRetrievalArguments args);
            Image GetPropertyHeaderImage(ReqCurrency.PropertyDefinition propDef);
        }

        /// <summary>Values by object and property key.</summary>
        public class PropertyRetrievalValues
        {
            private readonly Dictionary<IExplorerObject, Dictionary<string, object>> m_values = new Dictionary<IExplorerObject, Dictionary<string, object>>();

            public static PropertyRetrievalValues FromHashtable(Hashtable results)
            {
                PropertyRetrievalValues v = new PropertyRetrievalValues();
                if (results != null)
                    foreach (DictionaryEntry e in results)
                        if (e.Key is IExplorerObject o && e.Value is IDictionary d)
                            foreach (DictionaryEntry pe in d) v.SetValue(o, pe.Key?.ToString(), pe.Value);
                return v;
            }

            public void SetValue(IExplorerObject obj, string key, object value)
            {
                if (!m_values.TryGetValue(obj, out var d)) m_values[obj] = d = new Dictionary<string, object>();
                d[key ?? ""] = value;
            }

            public void SetObjectsValues(IExplorerObject obj, IDictionary<string, object> values)
            {
                foreach (var kv in values ?? new Dictionary<string, object>()) SetValue(obj, kv.Key, kv.Value);
            }

            public object GetValue(IExplorerObject obj, string key) => obj != null && m_values.TryGetValue(obj, out var d) && d.TryGetValue(key ?? "", out object v) ? v : null;
            public IDictionary<string, object> GetObjectsValues(IExplorerObject obj) => obj != null && m_values.TryGetValue(obj, out var d) ? d : new Dictionary<string, object>();
            public bool HasValues(IExplorerObject obj) => obj != null && m_values.ContainsKey(obj);
            /// <summary>Drops every value held for the object.</summary>
            public void RemoveValues(IExplorerObject obj) { if (obj != null) m_values.Remove(obj); }
            /// <summary>Drops the values of these keys (property definitions) from every object.</summary>
            public void RemoveValues(IEnumerable<string> keys) { foreach (var d in m_values.Values) foreach (string k in keys ?? new string[0]) d.Remove(k ?? ""); }
            public ICollection<string> GetValueKeys(IExplorerObject obj) => obj != null && m_values.TryGetValue(obj, out var d) ? d.Keys : (ICollection<string>)new string[0];
            public IEnumerable<IExplorerObject> Objects => m_values.Keys;
            public IEnumerable<IExplorerObject> ExplorerObjects => m_values.Keys;

            public void Merge(PropertyRetrievalValues other)
            {
                if (other == null) return;
                foreach (var o in other.m_values) foreach (var kv in o.Value) SetValue(o.Key, kv.Key, kv.Value);
            }

            /// <summary>Takes the other set's values of one object over this set's.</summary>
            public void Merge(PropertyRetrievalValues other, IExplorerObject obj)
            {
                if (other == null || obj == null || !other.m_values.TryGetValue(obj, out var d)) return;
                foreach (var kv in d.ToList()) SetValue(obj, kv.Key, kv.Value);
            }
        }

        public class PropertyRetrievalArguments
        {
            public PropertyRetrievalArguments(IEnumerable retrievalObjects, IEnumerable definitions)
            {
                RetrievalObjects = retrievalObjects?.Cast<object>().OfType<IExplorerObject>().ToArray() ?? new IExplorerObject[0];
                Definitions = definitions?.Cast<object>().OfType<ReqCurrency.PropertyDefinition>().ToArray() ?? new ReqCurrency.PropertyDefinition[0];
            }
            public IExplorerObject[] RetrievalObjects { get; }
            public ReqCurrency.PropertyDefinition[] Definitions { get; }
        }

        public class PropertyRetrievalIncrementalResults
        {
            public PropertyRetrievalIncrementalResults() { }
            public PropertyRetrievalIncrementalResults(PropertyRetrievalValues values, ICollection definitions) { Values = values; Definitions = definitions; }
            public PropertyRetrievalValues Values { get; set; }
            public ICollection Definitions { get; set; }
        }

        public PropertyProvider() { }
        public PropertyProvider(Type objectType) { ObjectType = objectType; }

        public Type ObjectType { get; protected set; }
        public string Name { get; set; }
        public ISearchProvider SearchProvider { get; set; }
        /// <summary>For custom object providers: all custom objects or one class.</summary>
        public Connectivity.Services.Document.CustomEntityType CustomEntityProviderType { get; set; }
        private IPropertyDefinitionProvider m_definitionProvider;
        private IPropertyValueProvider m_valueProvider;

        /// <summary>Who gives the definitions and values: the provider itself unless set.</summary>
        public IPropertyDefinitionProvider DefinitionProvider { get => m_definitionProvider ?? this; set => m_definitionProvider = value; }
        public IPropertyValueProvider ValueProvider { get => m_valueProvider ?? this; set => m_valueProvider = value; }
        /// <summary>The editor the grid asks before a cell is edited.</summary>
        public virtual IPropertyEditor PropertyEditor { get; set; }
        private ReqCurrency.PropertyDefinitionDictionary m_definitions;
        private bool m_loadingDefinitions;
        /// <summary>The definitions set, else those the plug-in's definition provider loads (its LoadDefinitions, which may ask for these), kept once loaded.</summary>
        public virtual ReqCurrency.PropertyDefinitionDictionary Definitions
        {
            get
            {
                if (m_definitions == null && !m_loadingDefinitions)
                    try { m_loadingDefinitions = true; m_definitions = LoadedDefinitions(); } finally { m_loadingDefinitions = false; }
                return m_definitions;
            }
            set => m_definitions = value;
        }

        private ReqCurrency.PropertyDefinitionDictionary LoadedDefinitions()
        {
            int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }
            System.Reflection.MethodInfo load = DefinitionProvider.GetType().GetMethods()
                .Where(m => m.Name == "LoadDefinitions" && m.GetParameters().Length == 0 && m.DeclaringType.Assembly != typeof(PropertyProvider).Assembly)
                .OrderByDescending(m => Depth(m.DeclaringType)).FirstOrDefault();
            object defs = load?.Invoke(DefinitionProvider, null);
            return defs as ReqCurrency.PropertyDefinitionDictionary ?? (defs is PropertyDefinitions list ? (ReqCurrency.PropertyDefinitionDictionary)list : null);
        }

        public virtual ReqCurrency.PropertyDefinitionDictionary LoadDefinitions() => Definitions;
        public virtual PropertyRetrievalValues GetPropertyValues(PropertyRetrievalArguments args) => new PropertyRetrievalValues();
        /// <summary>The column header image of the property (none by default).</summary>
        public virtual Image GetPropertyHeaderImage(ReqCurrency.PropertyDefinition propDef) => null;
        public virtual void GetPropertyValues(BackgroundWorker worker, PropertyRetrievalArguments args) { }
        public virtual Type GetPersistentGridStateType(string context) => typeof(GridState);
        public virtual string GetDataTip(IExplorerObject explorerObject, ReqCurrency.PropertyDefinition propDef, object currentCellValue, string strCurrentValue) => strCurrentValue;
        public virtual PropertyDefinitions InitPropertyList() => new PropertyDefinitions();
        public virtual void ModifyCellStyle(IExplorerObject explorerObject, ReqCurrency.PropertyDefinition propDef, object cellValue, DevExpress.Utils.AppearanceObject appearance) { }
    }

    /// <summary>A provider made of several providers (one per object type).</summary>
    public class MultiPropertyProvider : PropertyProvider
    {
        public MultiPropertyProvider() { }
        public MultiPropertyProvider(Type type) : base(type) { }

        public List<PropertyProvider> Providers { get; } = new List<PropertyProvider>();
        public Type GridStateType { get; set; } = typeof(GridState);

        public override PropertyRetrievalValues GetPropertyValues(PropertyRetrievalArguments args)
        {
            PropertyRetrievalValues all = new PropertyRetrievalValues();
            foreach (PropertyProvider p in Providers) try { all.Merge(p.GetPropertyValues(args)); } catch (Exception) { }
            // The shell's folder path of each file (its folder) and folder (its parent), kept with the row's values for owners that show other rows in their stead.
            foreach (IExplorerObject o in args.RetrievalObjects)
                if (o is Connectivity.Services.Document.File f) all.SetValue(o, "FolderPath", f.FilePath?.Folder?.FullName);
                else if (o is Connectivity.Services.Document.Folder d) all.SetValue(o, "FolderPath", d.GetParentFolder()?.FullName);
            return all;
        }

        /// <summary>The set definitions, else those of every provider (the first of a key wins).</summary>
        public override ReqCurrency.PropertyDefinitionDictionary LoadDefinitions()
        {
            if (Definitions != null) return Definitions;
            ReqCurrency.PropertyDefinitionDictionary all = new ReqCurrency.PropertyDefinitionDictionary();
            foreach (PropertyProvider p in Providers)
                try { foreach (var kv in p.LoadDefinitions() ?? new ReqCurrency.PropertyDefinitionDictionary()) if (!all.ContainsKey(kv.Key)) all[kv.Key] = kv.Value; }
                catch (Exception) { }
            return all;
        }
    }


    public interface IPropertyEditor
    {
        bool IsPropertyEditable(IExplorerObject explorerObject, ReqCurrency.PropertyDefinition propDef);
        bool ValidatePropertyEdit(IExplorerObject explorerObject, ReqCurrency.PropertyDefinition propDef, object editValue, ref string errorText);
    }

    public interface IHotCellHandler
    {
        bool IsHotCell(IExplorerObject row, ReqCurrency.PropertyDefinition propDef, object currentValue);
        string GetHotCellToolTip(IExplorerObject row, ReqCurrency.PropertyDefinition propDef, object currentValue, string currentText);
        void OnHotCellClicked(IExplorerObject row, ReqCurrency.PropertyDefinition propDef, object currentValue, bool shiftKeyDown);
    }

    public interface IHotCellNavigatorHandler
    {
        void Navigate(object sender, IExplorerObject row, ReqCurrency.PropertyDefinition propDef, object currentValue);
    }

    public interface IHotCellHandlerRegister { }

    public class GridDataModel
    {
        public List<IExplorerObject> Objects { get; } = new List<IExplorerObject>();
    }
}
