// Stand-in for the host explorer shell: its views and view parts (folder view, navigation bar and tree, view styles, images).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Framework
{
    /// <summary>A view control in the shell (a grid of objects, a preview pane, ...).</summary>
    public interface IExplorerControlEx { }

    /// <summary>The panel that hosts the current view; commands see it as the active control.</summary>
    public class ExplorerPanel : ActiveControlObject
    {
        public ExplorerPanel(IExplorerControl explorerControl, Control control) { ExplorerControl = explorerControl; Control = control; }
        public IExplorerControl ExplorerControl { get; }
        public Control Control { get; }
        public ICustomizer Customizer => (ExplorerControl as IExplorerControlWithGrid)?.Customizer;
        public ExplorerSelectionSet SelectionSet => ExplorerControl?.SelectionSet;
        public CommandProviderSet CommandProviders => (ExplorerControl as IExplorerControlWithGrid)?.CommandProviders;
    }

    public interface IExplorerControlWithGrid
    {
        ICustomizer Customizer { get; }
        CommandProviderSet CommandProviders { get; }
    }

    /// <summary>
    /// A grid view of the objects of a location (a folder, the trash bin). Subclasses say which properties,
    /// grid state and driver they use and how a page is loaded.
    /// </summary>
    public class FolderViewControl : UserControl, IExplorerControl, IExplorerControlWithGrid, GridPageController.IGridPageLoader
    {
        private static readonly List<FolderViewControl> s_instances = new List<FolderViewControl>();
        protected readonly DevExpress.XtraGrid.GridControl m_gridControlFileList = new DevExpress.XtraGrid.GridControl { Dock = DockStyle.Fill };
        protected readonly DevExpress.XtraGrid.Views.Grid.GridView m_gridViewFiles = new DevExpress.XtraGrid.Views.Grid.GridView();
        protected readonly TitleBar m_titleBar = new TitleBar();
        protected readonly Label m_labelControl = new Label { Dock = DockStyle.Bottom, Height = 18 };
        protected readonly FolderViewDataModel m_folderViewData = new FolderViewDataModel();
        protected readonly ExplorerSelectionContainer m_fileSelectionSet = new ExplorerSelectionContainer();
        protected readonly GridPageController m_pagerController = new GridPageController();
        protected GridDriver m_gridDriver;
        protected MultiPropertyProvider m_propertyProvider;
        protected ObjectCountStatusBarManager m_objectCountStatusManager;
        private bool m_initialized;

        public FolderViewControl()
        {
            m_gridControlFileList.MainView = m_gridViewFiles;
            Controls.Add(m_gridControlFileList);
            Controls.Add(m_labelControl);
            Controls.Add(m_titleBar);
            s_instances.Add(this);
        }

        public IExplorerObject Activator { get; private set; }
        public GridDriver GridDriver => EnsureDriver();
        public ExplorerSelectionSet SelectionSet => EnsureDriver().SelectionSet;
        public ICustomizer Customizer => EnsureDriver().Customizer;
        public CommandProviderSet CommandProviders => EnsureDriver().DefaultProviderSet;
        public ISelectionProvider SelectionProvider => null;
        public Control Control => this;

        private GridDriver EnsureDriver()
        {
            if (m_gridDriver == null)
            {
                m_gridDriver = CreateGridDriver();
                m_pagerController.Initialize(m_gridDriver, this);
            }
            return m_gridDriver;
        }

        /// <summary>Drops the cached data of every folder view so they reload.</summary>
        public static void ClearData()
        {
            foreach (FolderViewControl v in s_instances.ToList()) { v.m_folderViewData.Clear(); v.m_gridDriver?.ClearObjects(); }
            ExplorerApp.Application?.ExplorerForm?.RefreshView();
        }

        public void Activate(IExplorerObject activator)
        {
            Activator = activator;
            EnsureDriver();
            if (!m_initialized)
            {
                m_initialized = true;
                SetupCustomizer();
                OnInitQuickFindManager();
            }
            m_fileSelectionSet.Clear();
            ExplorerControl_Activate(activator);
            RefreshCurrentWorkingFolder(this, EventArgs.Empty);
            if (m_gridDriver.GetObjects().Count == 0) Populate(true);
        }

        public void Deactivate()
        {
            ExplorerControl_Deactivate();
            if (ExplorerApp.Application != null)
            {
                ExplorerApp.Application.DataChange -= OnDataChange;
                if (ExplorerApp.Application.ExplorerForm != null) ExplorerApp.Application.ExplorerForm.ViewStyleChanged -= OnViewStyleChanged;
            }
            if (m_gridDriver != null) m_gridDriver.Customizer.ServerFilterChanged -= OnServerFilterChanged;
            m_objectCountStatusManager?.Deactivate();
        }

        public void SetSelection(IExplorerObject selection, SetSelectionCallback callback)
        {
            EnsureDriver().SetSelection(selection, null);
            callback?.Invoke(selection != null && EnsureDriver().ContainsObject(selection));
        }

        /// <summary>Reloads the view's first page through the page controller.</summary>
        protected void Populate(bool clear)
        {
            EnsureDriver();
            if (m_propertyProvider == null) m_propertyProvider = CreatePropertyProvider();
            if (m_gridDriver.Provider == null) m_gridDriver.SetContext(m_propertyProvider);
            m_pagerController.LoadFirstPage(m_propertyProvider, null, clear);
        }

        public void ExplorerControl_Refresh() => Populate(true);

        protected virtual GridDriver CreateGridDriver() => new GridDriver(m_gridControlFileList, GetServiceName());
        protected virtual MultiPropertyProvider CreatePropertyProvider() => new MultiPropertyProvider(typeof(IExplorerObject));
        protected virtual string GetServiceName() => GetType().Name;
        protected virtual Type GetGridStateType() => typeof(GridState);
        protected virtual LocationContext GetLocationContext() => null;
        protected virtual bool CanDragAndDrop() => false;
        protected virtual void SetupCustomizer() { }
        protected virtual void OnInitQuickFindManager() { }
        protected virtual void ExplorerControl_Activate(IExplorerObject activator) { }
        protected virtual void ExplorerControl_Deactivate() { }
        protected virtual void RefreshCurrentWorkingFolder(object sender, EventArgs e) { m_titleBar.Title = Activator?.Name; }

        /// <summary>Reloads when a command changed data while the view shows.</summary>
        protected virtual void OnDataChange(object sender, DataChangeEventArgs args)
        {
            if (args?.ChangeList != null && !args.ChangeList.IsEmpty && Visible) Populate(true);
        }

        protected void OnViewStyleChanged(object sender, ViewStyleChangedEventArgs e) => Populate(true);

        /// <summary>A server-side filter of the grid changed: reload.</summary>
        protected void OnServerFilterChanged(GridState grid) => Populate(true);

        /// <summary>The objects of the location: the tree node's contained objects.</summary>
        public virtual IList<IExplorerObject> LoadPage(GridPageController.PageContext context, out string resultBookmark, out int totalRowCount,
            out Connectivity.Request.Foundation.Currency.IndexingStatus indexingStatus, out int numRestrictedObjects)
        {
            resultBookmark = null; numRestrictedObjects = 0; indexingStatus = default(Connectivity.Request.Foundation.Currency.IndexingStatus);
            List<IExplorerObject> list = (Activator as IExplorerTreenode)?.GetContainedObjects()?.OfType<IExplorerObject>().ToList() ?? new List<IExplorerObject>();
            totalRowCount = list.Count;
            return list;
        }

        protected override void Dispose(bool disposing) { s_instances.Remove(this); base.Dispose(disposing); }
    }

    /// <summary>What a folder view shows: the location and the files (with their latest versions) loaded for it.</summary>
    public class FolderViewDataModel : IExplorerDataModel
    {
        private readonly Dictionary<long, Connectivity.Services.Document.File> m_files = new Dictionary<long, Connectivity.Services.Document.File>();
        private readonly Dictionary<long, Connectivity.Services.Document.FileVersion> m_versions = new Dictionary<long, Connectivity.Services.Document.FileVersion>();

        public IExplorerTreenode ExplorerFolderObject { get; set; }
        public void Clear() { m_files.Clear(); m_versions.Clear(); ExplorerFolderObject = null; }
        public void AddFile(Connectivity.Services.Document.File file) { if (file != null) m_files[file.MasterId] = file; }
        public void AddLatestFileVersion(Connectivity.Services.Document.FileVersion version) { if (version != null) m_versions[version.MasterId] = version; }
        public ICollection<Connectivity.Services.Document.File> Files => m_files.Values;
        public Connectivity.Services.Document.FileVersion GetLatestVersion(long masterId) => m_versions.TryGetValue(masterId, out var v) ? v : null;
    }

    /// <summary>The file grid view; holds the active explorer control of a file's preview.</summary>
    public class FileViewControl : FolderViewControl
    {
        public IExplorerControl ActiveExplorerControl { get; set; }
    }

    /// <summary>Named view layouts per explorer object type.</summary>
    public class ViewStyleManager
    {
        public class ViewStyleDefinition
        {
            public string ContextName { get; set; }
            public string DisplayName { get; set; }
            public string LocationUri { get; set; }
        }

        public class ViewStyleGroup
        {
            public ViewStyleGroup(Type type, Type subType) { Type = type; SubType = subType; }
            public Type Type { get; }
            public Type SubType { get; }
            public string TypeName => Type?.FullName;
            public string SubTypeName => SubType?.FullName;
            public List<ViewStyleDefinition> StockStyles { get; } = new List<ViewStyleDefinition>();
            public List<ViewStyleDefinition> UserStyles { get; } = new List<ViewStyleDefinition>();
            public IEnumerable<ViewStyleDefinition> Styles => StockStyles.Concat(UserStyles);
            public ViewStyleDefinition DefaultStyle { get; set; }
        }

        private readonly List<ViewStyleGroup> m_groups = new List<ViewStyleGroup>();
        private readonly Dictionary<string, ViewStyleDefinition> m_locationStyles = new Dictionary<string, ViewStyleDefinition>();

        public ViewStyleGroup ActiveGroup { get; set; }

        public ViewStyleGroup GetGroup(Type type, bool create, Type subType)
        {
            ViewStyleGroup g = m_groups.FirstOrDefault(x => x.Type == type && x.SubType == subType);
            if (g == null && create) m_groups.Add(g = new ViewStyleGroup(type, subType));
            return g;
        }

        public IList<ViewStyleGroup> GetGroupsByType(Type type) => m_groups.Where(g => g.Type == type).ToList();
        public void RemoveGroup(ViewStyleGroup group) => m_groups.Remove(group);

        public void ClearLocationStyle(ViewStyleDefinition def)
        {
            foreach (var k in m_locationStyles.Where(kv => kv.Value == def).Select(kv => kv.Key).ToList()) m_locationStyles.Remove(k);
        }

        public void SetLocationStyle(string uri, ViewStyleDefinition def) { if (uri != null) m_locationStyles[uri] = def; }
        public ViewStyleDefinition GetLocationStyle(string uri) => uri != null && m_locationStyles.TryGetValue(uri, out var d) ? d : null;
    }

    public class ViewStyleChangedEventArgs : EventArgs
    {
        public ViewStyleChangedEventArgs(IEnumerable<ViewStyleManager.ViewStyleDefinition> changedViews) { ChangedViews = new List<ViewStyleManager.ViewStyleDefinition>(changedViews ?? new ViewStyleManager.ViewStyleDefinition[0]); }
        public List<ViewStyleManager.ViewStyleDefinition> ChangedViews { get; }
    }

    /// <summary>The navigation bar: one page per group, its panels (a tree, shortcuts) stacked with their captions.</summary>
    public class ExplorerNavBarControl : UserControl
    {
        private readonly TabControl m_pages = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };

        public ExplorerNavBarControl() { Controls.Add(m_pages); }

        public class Group
        {
            public Group(string id, string caption, Func<Image> image) { Id = id; Caption = caption; Image = image; Page = new TabPage(caption) { Name = id }; }
            public string Id { get; }
            public string Caption { get; }
            public Func<Image> Image { get; }
            public TabPage Page { get; }
            public List<Tuple<string, Control, string>> Panels { get; } = new List<Tuple<string, Control, string>>();

            /// <summary>A panel of all the height (int.MaxValue) fills what the fixed-height ones below it leave.</summary>
            public void AddPanel(string id, Control control, string caption, int height, int minHeight)
            {
                Panels.Add(Tuple.Create(id, control, caption));
                Panel panel = new Panel { Name = id, Dock = height == int.MaxValue ? DockStyle.Fill : DockStyle.Bottom, Height = Math.Max(height == int.MaxValue ? 0 : height, minHeight) };
                control.Dock = DockStyle.Fill;
                panel.Controls.Add(control);
                if (!string.IsNullOrEmpty(caption)) panel.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft });
                Page.Controls.Add(panel);
                if (panel.Dock == DockStyle.Fill) panel.BringToFront();
            }
        }

        public List<Group> Groups { get; } = new List<Group>();

        public Group AddGroup(string id, string caption, Func<Image> image)
        {
            Group g = new Group(id, caption, image);
            Groups.Add(g);
            m_pages.TabPages.Add(g.Page);
            return g;
        }

        /// <summary>Removes the group; its page and controls are disposed.</summary>
        public void RemoveGroup(Group g)
        {
            Groups.Remove(g);
            // Mono keeps a removed selected page's index, and paints a tab that is gone: the first page is selected before.
            if (m_pages.SelectedTab == g.Page) m_pages.SelectedIndex = 0;
            m_pages.TabPages.Remove(g.Page);
            g.Page.Dispose();
        }
    }

    /// <summary>A tree of explorer tree nodes from a tree node provider.</summary>
    public class ExplorerTreeView : UserControl
    {
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

        public ExplorerTreeView(ITreenodeProvider provider)
        {
            Provider = provider;
            Controls.Add(m_tree);
            m_tree.BeforeExpand += (s, e) => ExplorerTreeViewHelper.FillChildren(e.Node);
            // A tree the main window already filled keeps its nodes.
            Load += (s, e) => { if (m_tree.Nodes.Count == 0) RefreshControl(); };
        }

        public ITreenodeProvider Provider { get; }
        public bool ShowPropertiesForSelection { get; set; }
        public TreeView Tree => m_tree;
        public IExplorerTreenode SelectedTreenode => m_tree.SelectedNode?.Tag as IExplorerTreenode;

        public void RefreshControl()
        {
            m_tree.Nodes.Clear();
            IExplorerTreenode root = Provider?.GetRootnode();
            if (root != null) m_tree.Nodes.Add(ExplorerTreeViewHelper.MakeNode(root));
        }
    }

    public static class ExplorerTreeViewHelper
    {
        public static TreeNode MakeNode(IExplorerTreenode node)
        {
            TreeNode tn = new TreeNode(node.DisplayName ?? node.Name) { Tag = node };
            bool hasChildren;
            try { hasChildren = node.HasChildren; } catch (Exception) { hasChildren = false; }
            if (hasChildren) tn.Nodes.Add(new TreeNode("...") { Tag = null });
            return tn;
        }

        /// <summary>Replaces the placeholder child with the node's real children.</summary>
        public static void FillChildren(TreeNode tn)
        {
            if (!(tn.Tag is IExplorerTreenode node) || !(tn.Nodes.Count == 1 && tn.Nodes[0].Tag == null)) return;
            tn.Nodes.Clear();
            ArrayList children;
            try { children = node.GetChildren(); } catch (Exception) { children = null; }
            if (children == null) return;
            IEnumerable<IExplorerTreenode> ordered = children.OfType<IExplorerTreenode>();
            if (SafeSort(node)) ordered = ordered.OrderBy(c => c.DisplayName ?? c.Name, StringComparer.CurrentCultureIgnoreCase);
            foreach (IExplorerTreenode child in ordered) tn.Nodes.Add(MakeNode(child));
        }

        private static bool SafeSort(IExplorerTreenode node) { try { return node.SortChildren; } catch (Exception) { return true; } }
    }

    /// <summary>The navigation pane of an object type (its tree).</summary>
    public class ExplorerNavPane : ExplorerTreeView
    {
        public ExplorerNavPane(IExplorerObjectType objectType) : base(objectType?.TreenodeProvider) { ObjectType = objectType; }
        public IExplorerObjectType ObjectType { get; }
    }

    public class NavigationItem
    {
        public Guid Guid { get; set; }
        public string Caption { get; set; }
        public string MenuCaption { get; set; }
        public int ImageIndex { get; set; }
        public ExplorerNavPane ExplorerControl { get; set; }
    }

    public class NavigationEventArges : EventArgs
    {
        public NavigationEventArges(IExplorerObject sourceObject, IExplorerObject navigatedObject) { SourceObject = sourceObject; NavigatedObject = navigatedObject; }
        public IExplorerObject SourceObject { get; }
        public IExplorerObject NavigatedObject { get; }
    }

    /// <summary>Stock images of the shell: plain generated icons, one per id.</summary>
    public static class FrameworkImages
    {
        public enum ImageIds16
        {
            Alert16x16, Attachment, AttachmentIcon, BlueArrow, Check16, CheckBoxUnchecked16x16, CheckedFalse, CheckedTrue, CheckInactive16, Connectivity_Image,
            Copy, CustomEntity, DesignVisualization, Document, DocumentNetworkLocation, Drawing, EntityRevisionRel, Error, exp_ErrorCriticalSmall, FILE_ENTER_16,
            FILE_QUOTE_16, FileOperation, FileStatus, folder, Folder, FolderClosed, FOLDERCLOSED, FolderOpen, FOLDEROPENED, GreenArrow, HistoryPanel, iFolderClosed,
            Image_113, Image_114, Image_ContentHeader, ImageError, Information, INFORMATION_16, Information16, InformationIcon, Inventor263Try, Inventor264Normal,
            Inventor265Increment, InventorFile, InventorModel, Library, LibraryFolderClosed, Links, LockWarning, NCheckedInFileBranching, NCheckedOutFileBranching,
            ObjectLocked, OnSite, OpenFolder, Permission, PinHorizontal, RedArrow, RoughWorkItem, SecurityFilter, SecurityInfoWarning, Tick, Vault, VaultFolder, Void,
            Warning16, WarningIcon16, YellowArrow, SaveSearchGroup, SaveSearch
        }

        public enum ImageIds32 { FileDxf, FileStepWithArrow, Folder, GroupAndUsers, PngImageid24_32, Settings, SharedViews, Warning, TrashBin, JobServer }

        private static readonly Dictionary<string, Image> s_cache = new Dictionary<string, Image>();

        public static Image GetImage(ImageIds16 id) => Get(id.ToString(), 16);
        public static Image GetImage(ImageIds32 id) => Get(id.ToString(), 32);
        public static int GetImageIndex(ImageIds16 id) => ExplorerApp.ImageManager.GetImageIndex("stock16x16", id.ToString());
        public static Connectivity.Request.Foundation.Currency.ImageInfo GetImageInfo(ImageIds16 id)
            => new Connectivity.Request.Foundation.Currency.ImageInfo(id.ToString(), GetImage(id));

        private static Image Get(string key, int size)
        {
            lock (s_cache)
            {
                if (!s_cache.TryGetValue(key + size, out Image img)) s_cache[key + size] = img = MakeImage(key, size);
                return img;
            }
        }

        /// <summary>A small square icon in a colour taken from the name.</summary>
        public static Image MakeImage(string key, int size)
        {
            Bitmap b = new Bitmap(size, size);
            int h = (key ?? "").Aggregate(17, (a, c) => a * 31 + c);
            using (Graphics g = Graphics.FromImage(b))
            using (Brush br = new SolidBrush(Color.FromArgb(255, 60 + (h & 0x7F), 60 + ((h >> 7) & 0x7F), 60 + ((h >> 14) & 0x7F))))
            {
                g.Clear(Color.Transparent);
                g.FillRectangle(br, 2, 2, size - 4, size - 4);
            }
            return b;
        }
    }
}

namespace Connectivity.Explorer.Framework
{
    public static class FrameworkImagesExtensions
    {
        /// <summary>The index of the image in the list, added when missing.</summary>
        public static int GetImageIndex(Connectivity.Request.Foundation.Currency.ImageInfoList list, FrameworkImages.ImageIds16 id)
            => list.GetImageIndex(FrameworkImages.GetImageInfo(id));
    }
}
