// Stand-in for the host explorer shell: its main window (folder tree, the selected location's entries, tabs, menus built from the command definitions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Connectivity.Explorer.Framework
{
    /// <summary>The navigation (tree) side of the main window as commands see it.</summary>
    public class NavigationControl
    {
        private readonly ExplorerForm m_form;
        public NavigationControl(ExplorerForm form) { m_form = form; }

        public ExplorerSelectionSet SelectionSet => m_form.TreeSelection;
        public object ActiveGroup => m_form.TreeSelection.Objects.Count > 0 ? (object)m_form.TreeSelection : null;

        /// <summary>Selects the object in the tree (by name path when it is a tree node) and shows its view.</summary>
        public void SetSelection(IExplorerObject selection, SetSelectionCallback callback)
        {
            bool ok = m_form.SelectInTree(selection);
            callback?.Invoke(ok);
        }

        public void RefreshControl() => m_form.RefreshAll();
    }

    /// <summary>
    /// The explorer's main window: the navigation tree of every registered object type's roots on the left, the selected
    /// location's entries on the right, the tabs registered for the selected entry below, and menus built from the
    /// command configuration (main menu entries "Menu/Item") with the context menus the plug-in registered.
    /// </summary>
    public partial class ExplorerForm : DevExpress.XtraEditors.XtraForm
    {
        private readonly MenuStrip m_menu = new MenuStrip();
        private readonly TreeView m_tree;
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Panel m_viewHost = new Panel { Dock = DockStyle.Fill };
        private readonly StatusStrip m_status = new StatusStrip();
        private readonly ToolStripStatusLabel m_statusLabel = new ToolStripStatusLabel();
        private readonly Dictionary<string, ToolStripMenuItem> m_commandItems = new Dictionary<string, ToolStripMenuItem>();
        private IExplorerControl m_activeView;
        private string m_selectedPath;
        private bool m_listFocused;

        public ExplorerForm()
        {
            Text = ExplorerApp.Application?.Title ?? "Explorer";
            Size = new Size(1100, 720);
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
            NavigationControl = new NavigationControl(this);
            CommandManager = new CommandManager();

            m_list.Columns.Add("Name", 260);
            m_list.Columns.Add("Type", 160);
            m_list.Columns.Add("Details", 300);
            m_status.Items.Add(m_statusLabel);

            SplitContainer main = new SplitContainer { Dock = DockStyle.Fill };
            SplitContainer right = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            // Splitter positions are set once the window has its size (a distance beyond the control's size throws).
            Load += (s, e) =>
            {
                try { main.SplitterDistance = Math.Min(260, Math.Max(50, main.Width / 4)); right.SplitterDistance = Math.Max(50, right.Height * 3 / 5); }
                catch (InvalidOperationException) { }
            };
            main.Panel1.Controls.Add(BuildNavigationPane(out m_tree));
            m_viewHost.Controls.Add(m_list);
            right.Panel1.Controls.Add(m_viewHost);
            right.Panel2.Controls.Add(m_tabs);
            main.Panel2.Controls.Add(right);
            Controls.Add(main);
            Controls.Add(m_status);
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;

            m_tree.BeforeExpand += (s, e) => ExplorerTreeViewHelper.FillChildren(e.Node);
            m_tree.AfterSelect += (s, e) => { m_listFocused = false; m_selectedPath = e.Node?.FullPath; ShowLocation(e.Node?.Tag as IExplorerObject); };
            m_tree.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) { m_tree.SelectedNode = e.Node; m_listFocused = false; ShowContextMenu(m_tree, e.Location, TreeSelection); } };
            m_tree.Enter += (s, e) => m_listFocused = false;
            m_list.Enter += (s, e) => m_listFocused = true;
            m_list.SelectedIndexChanged += (s, e) => { m_listFocused = true; ShowTabs(ListSelection.GetSingleSelection()); };
            m_list.MouseClick += (s, e) => { if (e.Button == MouseButtons.Right && m_list.SelectedItems.Count > 0) ShowContextMenu(m_list, e.Location, ListSelection); };
            m_list.DoubleClick += (s, e) => RunDefaultCommand();
            m_tabs.SelectedIndexChanged += (s, e) => { if (!m_rebuildingTabs) m_tabChoice = m_tabs.SelectedIndex; };
            KeyDown += OnKeyDownShell;
            // The options raise it when "Show Working Folder" changes: the title follows.
            Connectivity.Common.Vault.CurrentWorkingFolder.WorkingFolderRefreshed += (s, e) => { if (IsHandleCreated) BeginInvoke((MethodInvoker)(() => SetTitle(m_tree.SelectedNode?.Tag as IExplorerObject))); };
            HookNavigation();
        }

        public NavigationControl NavigationControl { get; }
        public CommandManager CommandManager { get; }
        public ToolStripStatusLabel ExplorerStatusBar => m_statusLabel;
        public object ExplorerPreviewPanel { get; private set; }
        public Control ViewControl => (m_activeView as Control) ?? m_list;
        public event EventHandler<ViewStyleChangedEventArgs> ViewStyleChanged;

        /// <summary>The tree's selected object.</summary>
        public ExplorerSelectionContainer TreeSelection
            => new ExplorerSelectionContainer(PluginObject(m_tree.SelectedNode?.Tag) is IExplorerObject o ? new object[] { o } : new object[0]);

        /// <summary>The object a tree node's tag stands for: a custom object's node is the plug-in's object of it, as its list row is.</summary>
        private static IExplorerObject PluginObject(object tag) => (tag as Connectivity.Request.Foundation.Currency.CustomEntityNode)?.Object ?? tag as IExplorerObject;

        /// <summary>The selected entries of the current view.</summary>
        public ExplorerSelectionContainer ListSelection
        {
            get
            {
                if (m_activeView != null) return new ExplorerSelectionContainer(m_activeView.SelectionSet?.Objects ?? new ArrayList());
                return new ExplorerSelectionContainer(m_list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList());
            }
        }

        /// <summary>Context for a command: the current selection is the focused side's (list or tree).</summary>
        public ExplorerCommandContext CreateContext()
        {
            ExplorerSelectionContainer nav = TreeSelection, view = ListSelection;
            ExplorerCommandContext ctx = new ExplorerCommandContext
            {
                NavSelectionSet = nav,
                ViewSelectionSet = view,
                CurrentSelectionSet = m_listFocused && view.Objects.Count > 0 ? view : nav,
                // The panel that hosts the view: its first child is the view control (commands look there).
                ActiveControl = new ExplorerPanel(m_activeView, m_viewHost),
            };
            ctx.DynamicContext["ActiveExplorerTreeViewNode"] = m_tree.SelectedNode;
            ctx.DynamicContext[CommandManager.CommonCommandContext] = CommandContext.Default;
            return ctx;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            BuildMenus();
            RefreshAll();
        }

        /// <summary>The main menu: each command whose Menus name "Menu/Item" goes under that top menu; Tools gets Administration.</summary>
        public void BuildMenus()
        {
            m_menu.Items.Clear();
            m_commandItems.Clear();
            var app = ExplorerApp.Application;
            ToolStripMenuItem file = TopMenu("File");
            foreach (CommandConfiguration.Command c in app.CommandConfiguration.Commands)
                foreach (string m in c.Menus.Where(x => x.StartsWith("MainMenu/")))
                {
                    ToolStripMenuItem top = TopMenu(m.Substring("MainMenu/".Length));
                    ToolStripMenuItem item = new ToolStripMenuItem(c.Text ?? c.Name) { Tag = c };
                    item.Click += (s, e) => RunCommand(c);
                    top.DropDownItems.Add(item);
                    m_commandItems[c.Name] = item;
                    top.DropDownOpening -= OnTopMenuOpening;
                    top.DropDownOpening += OnTopMenuOpening;
                }
            file.DropDownItems.Add(new ToolStripSeparator());
            ToolStripMenuItem exit = new ToolStripMenuItem("Exit");
            exit.Click += (s, e) => Close();
            file.DropDownItems.Add(exit);
            ToolStripMenuItem view = TopMenu("View");
            ToolStripMenuItem refresh = new ToolStripMenuItem("Refresh") { ShortcutKeys = Keys.F5 };
            refresh.Click += (s, e) => app.RefreshForm();
            view.DropDownItems.Add(refresh);
            ToolStripMenuItem tools = TopMenu("Tools");
            ToolStripMenuItem admin = new ToolStripMenuItem("Administration...");
            admin.Click += (s, e) => ShowAdministration();
            tools.DropDownItems.Add(admin);
            foreach (var extra in m_extraItems)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(extra.Item2);
                Action action = extra.Item3;
                item.Click += (s, e) =>
                {
                    try { action(); }
                    catch (Exception ex) { MessageBox.Show(this, (ex.InnerException ?? ex).Message, extra.Item2, MessageBoxButtons.OK, MessageBoxIcon.Error); }
                };
                TopMenu(extra.Item1).DropDownItems.Add(item);
            }
        }

        private readonly List<Tuple<string, string, Action>> m_extraItems = new List<Tuple<string, string, Action>>();

        /// <summary>Adds a main-menu item the host itself provides (such as Tools &gt; Options).</summary>
        public void AddMenuItem(string menu, string text, Action action) => m_extraItems.Add(Tuple.Create(menu, text, action));

        private ToolStripMenuItem TopMenu(string name)
        {
            ToolStripMenuItem top = m_menu.Items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == name);
            if (top == null) { top = new ToolStripMenuItem(name); m_menu.Items.Add(top); }
            return top;
        }

        /// <summary>Before a menu opens, each command's OnUpdate decides whether its item is enabled, visible and checked.</summary>
        private void OnTopMenuOpening(object sender, EventArgs e)
        {
            ExplorerCommandContext ctx = CreateContext();
            foreach (ToolStripItem i in ((ToolStripMenuItem)sender).DropDownItems)
            {
                if (!(i is ToolStripMenuItem mi) || !(mi.Tag is CommandConfiguration.Command c)) continue;
                ExplorerCommand h = c.GetHandler(ctx.CurrentSelectionSet);
                ExplorerCommand.CommandState st = new ExplorerCommand.CommandState();
                if (h != null && h.Applies(ctx))
                    try { h.OnUpdate(ctx, ref st); } catch (Exception) { st.Enabled = false; }
                mi.Visible = st.Visible;
                mi.Enabled = st.Enabled;
                mi.Checked = st.Checked;
            }
        }

        /// <summary>Runs the command's handler for the current selection; false when it has none.</summary>
        public bool RunCommand(CommandConfiguration.Command command)
        {
            ExplorerCommandContext ctx = CreateContext();
            ExplorerCommand handler = command.GetHandler(ctx.CurrentSelectionSet);
            if (handler == null) return false;
            ShellCommandRunner.Execute(handler, ctx);
            return true;
        }

        /// <summary>Runs the named command if it is defined and has a handler.</summary>
        public bool RunCommand(string name)
        {
            CommandConfiguration.Command c = ExplorerApp.Application.CommandConfiguration.FindCommand(name);
            return c != null && RunCommand(c);
        }

        private void OnKeyDownShell(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && (m_list.Focused || m_tree.Focused)) { e.Handled = RunCommand("Delete"); }
            else if (e.KeyCode == Keys.Enter && m_list.Focused) { RunDefaultCommand(); e.Handled = true; }
        }

        /// <summary>Double-click: the default command of the entry's context menu (SetDefaultCommand), else open the entry as a location.</summary>
        public void RunDefaultCommand()
        {
            object o = ListSelection.GetSingleSelection();
            if (o == null) return;
            ExplorerContextMenu menu = Connectivity.Common.CommonApp.Instance.ContextManager.GetDefaultConfiguration<ExplorerContextMenu>(o.GetType()).FirstOrDefault();
            if (menu?.DefaultCommand != null && RunCommand(menu.DefaultCommand)) return;
            if (o is IExplorerTreenode node) SelectInTree(node);
        }

        private void ShowContextMenu(Control owner, Point location, ExplorerSelectionSet selection)
        {
            object first = selection.Objects.Count > 0 ? selection.Objects[0] : null;
            if (first == null) return;
            ExplorerContextMenu menu = Connectivity.Common.CommonApp.Instance.ContextManager.GetDefaultConfiguration<ExplorerContextMenu>(first.GetType()).FirstOrDefault();
            if (menu == null) return;
            ExplorerCommandContext ctx = CreateContext();
            // The tree's menu hands the navigation selection itself, so commands see that the tree has the focus.
            ctx.CurrentSelectionSet = owner == m_tree ? ctx.NavSelectionSet : selection;
            menu.BuildMenu(ctx).Show(owner, location);
        }

        /// <summary>Tools &gt; Administration: one tab per administration page type the plug-ins gave.</summary>
        public void ShowAdministration()
        {
            using (Form f = new Form { Text = "Administration", Size = new Size(800, 600), StartPosition = FormStartPosition.CenterParent })
            {
                TabControl tabs = new TabControl { Dock = DockStyle.Fill };
                foreach (Type t in PluginLoader.AdministrationTabs)
                {
                    try
                    {
                        Control page = (Control)Activator.CreateInstance(t);
                        page.Dock = DockStyle.Fill;
                        string label = (page as Connectivity.Explorer.Admin.AdminTab)?.Label ?? t.Name;
                        if (page is Connectivity.Explorer.Admin.IAdminInitializer init)
                            init.Initialize((page as Connectivity.Explorer.Admin.AdminTab)?.AdminTabType ?? Connectivity.Explorer.Admin.AdminToolRightsTypeEnum.Server);
                        TabPage tp = new TabPage(label);
                        tp.Controls.Add(page);
                        tabs.TabPages.Add(tp);
                    }
                    catch (Exception ex)
                    {
                        TabPage tp = new TabPage(t.Name);
                        tp.Controls.Add(new Label { Dock = DockStyle.Fill, Text = (ex.InnerException ?? ex).Message });
                        tabs.TabPages.Add(tp);
                    }
                }
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
                Button close = new Button { Text = "Close", DialogResult = DialogResult.OK };
                buttons.Controls.Add(close);
                f.CancelButton = close;
                f.Controls.Add(tabs);
                f.Controls.Add(buttons);
                f.ShowDialog(this);
            }
        }

        /// <summary>Rebuilds the tree from every registered object type's root node, keeping the selection path, and the navigation groups' other trees.</summary>
        public void RefreshAll()
        {
            // The path of the last selection (a cleared tree may still name its old, detached node).
            string path = m_selectedPath;
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            // Signed out (File > Sign Out): no roots until the next sign-in.
            bool signedOut = ExplorerApp.Application is Connectivity.Application.VaultBase.VaultExplorerAppBase vault && vault.ActiveVault == null;
            foreach (IExplorerObjectType t in signedOut ? new IExplorerObjectType[0] : ExplorerApp.Application.ExplorerTypeManager.GetRegisteredTypes())
            {
                IExplorerTreenode root;
                try { root = t.TreenodeProvider?.GetRootnode(); } catch (Exception) { root = null; }
                if (root != null) m_tree.Nodes.Add(ExplorerTreeViewHelper.MakeNode(root));
            }
            m_tree.EndUpdate();
            // The navigation groups' other trees fill a node once: they are built again too.
            RenewGroupTrees();
            // Selecting a node shows its location (AfterSelect).
            // A location gone (a deleted folder): its nearest remaining parent.
            while (path != null && !SelectPath(path)) path = path.Contains(m_tree.PathSeparator) ? path.Substring(0, path.LastIndexOf(m_tree.PathSeparator)) : null;
            if (m_tree.SelectedNode?.TreeView == null && m_tree.Nodes.Count > 0) m_tree.SelectedNode = m_tree.Nodes[0];
            // Mono keeps a cleared tree's node selected: none is selected, and nothing shows.
            if (m_tree.SelectedNode?.TreeView == null) { m_tree.SelectedNode = null; ShowLocation(null); }
        }

        /// <summary>Updates the views after a command changed data.</summary>
        public void OnDataChange(ExplorerChangeList changes)
        {
            if (changes == null || changes.IsEmpty) return;
            // An updated object that a tree shows (a custom object's node is the shell's own) renews its node's name, in every group's tree.
            foreach (ExplorerChangeList.UpdateContext u in changes.Updates)
                foreach (TreeNode n in TreesOf(m_navBar.Groups).Append(m_tree).Distinct().SelectMany(t => NodesShowing(t.Nodes, u.Object)))
                {
                    n.Text = ((IExplorerTreenode)n.Tag).DisplayName ?? ((IExplorerTreenode)n.Tag).Name;
                    if (n == m_tree.SelectedNode) m_selectedPath = n.FullPath;
                }
            // Added or removed objects, or a tree node to refresh (the trash bin after a restore), change the tree.
            if (changes.Additions.Count + changes.Removals.Count > 0 || changes.Updates.Cast<ExplorerChangeList.UpdateContext>().Any(u => u.Refresh && u.Object is IExplorerTreenode)) RefreshAll();
            else ShowLocation(m_tree.SelectedNode?.Tag as IExplorerObject);
        }

        /// <summary>The loaded tree nodes that show the object (a custom object's node stands for the plug-in's object of it).</summary>
        private static IEnumerable<TreeNode> NodesShowing(TreeNodeCollection nodes, IExplorerObject obj)
            => nodes.Cast<TreeNode>().SelectMany(n => (n.Tag is IExplorerTreenode && Equals(PluginObject(n.Tag), obj) ? new[] { n } : new TreeNode[0]).Concat(NodesShowing(n.Nodes, obj)));

        /// <summary>A docked panel: a strip along the window's bottom with its text (shown again, it is replaced).</summary>
        public void ShowDockPanel(string id, string text)
        {
            HideDockPanel(id);
            Controls.Add(new Label { Name = id, Text = text, Dock = DockStyle.Bottom, Height = 28, BorderStyle = BorderStyle.FixedSingle, TextAlign = ContentAlignment.MiddleLeft });
        }

        public void HideDockPanel(string id) { foreach (Control c in Controls.Find(id, false)) { Controls.Remove(c); c.Dispose(); } }

        /// <summary>Shows the selected location again (its rows re-read).</summary>
        public void RefreshView() => ShowLocation(m_tree.SelectedNode?.Tag as IExplorerObject);

        /// <summary>Selects the tree node at the path of node texts or object names (e.g. "Vault\\$\\Designs"), expanding on the way; false when a part is missing.</summary>
        public bool SelectPath(string path)
        {
            TreeNodeCollection nodes = m_tree.Nodes;
            TreeNode found = null;
            foreach (string part in path.Split(new[] { m_tree.PathSeparator }, StringSplitOptions.None))
            {
                found = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == part) ?? nodes.Cast<TreeNode>().FirstOrDefault(n => (n.Tag as IExplorerObject)?.Name == part);
                if (found == null) break;
                ExplorerTreeViewHelper.FillChildren(found);
                nodes = found.Nodes;
            }
            if (found == null) return false;
            if (m_tree.SelectedNode == found) ShowLocation(found.Tag as IExplorerObject);
            else m_tree.SelectedNode = found;
            return true;
        }

        /// <summary>Selects the object in the tree: by equality among loaded nodes, else by walking its parents.</summary>
        public bool SelectInTree(IExplorerObject obj)
        {
            if (obj == null) return false;
            if (!(obj is IExplorerTreenode) && SelectInFolder(obj)) return true;
            TreeNode n = FindNode(m_tree.Nodes, obj);
            if (n == null && obj is IExplorerTreenode tn)
            {
                List<IExplorerTreenode> chain = new List<IExplorerTreenode>();
                for (IExplorerTreenode p = tn; p != null && chain.Count < 64; p = SafeParent(p)) chain.Insert(0, p);
                TreeNodeCollection nodes = m_tree.Nodes;
                foreach (IExplorerTreenode p in chain)
                {
                    TreeNode match = nodes.Cast<TreeNode>().FirstOrDefault(x => Equals(x.Tag, p) || (x.Tag as IExplorerObject)?.Name == p.Name);
                    if (match == null) continue;
                    ExplorerTreeViewHelper.FillChildren(match);
                    match.Expand();
                    n = match;
                    nodes = match.Nodes;
                }
            }
            if (n != null) m_tree.SelectedNode = n;
            else ShowLocation(obj);
            return n != null;
        }

        private static IExplorerTreenode SafeParent(IExplorerTreenode n) { try { return n.GetParent(); } catch (Exception) { return null; } }

        private static TreeNode FindNode(TreeNodeCollection nodes, IExplorerObject obj)
        {
            foreach (TreeNode n in nodes)
            {
                if (Equals(n.Tag, obj)) return n;
                TreeNode c = FindNode(n.Nodes, obj);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>Shows the location's view: its object type's content view if it has one, else a list of its contained objects.</summary>
        public void ShowLocation(IExplorerObject location)
        {
            m_activeView?.Deactivate();
            m_activeView = null;
            m_viewHost.Controls.Clear();
            if (location == null) { m_list.Items.Clear(); m_viewHost.Controls.Add(m_list); ShowTabs(null); SetTitle(null); return; }

            IExplorerObjectType type = ExplorerApp.Application.ExplorerTypeManager[location.GetType()];
            IViewProvider vp = null;
            try { vp = type?.ContentViewProvider(location); } catch (Exception) { vp = null; }
            if (vp?.Control is Control c)
            {
                m_activeView = vp.Control;
                c.Dock = DockStyle.Fill;
                m_viewHost.Controls.Add(c);
                try { m_activeView.Activate(location); } catch (Exception ex) { m_statusLabel.Text = ex.Message; }
                // A click in the view makes its rows the selection commands get, as the list's does.
                c.Enter -= OnViewEnter;
                c.Enter += OnViewEnter;
                if (SafeSelection(m_activeView) is ExplorerSelectionContainer rows) { rows.ActiveSelectionChanged -= OnViewSelectionChanged; rows.ActiveSelectionChanged += OnViewSelectionChanged; }
            }
            else
            {
                m_viewHost.Controls.Add(m_list);
                FillList(location as IExplorerTreenode);
            }
            ShowTabs(PluginObject(location));
            SetTitle(location);
        }

        /// <summary>The title names the location and, when the user's option (Explorer Options, Show Working Folder) is on, a folder's local working folder.</summary>
        private void SetTitle(IExplorerObject location)
        {
            bool showFolder = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get("Explorer Options", "Show Working Folder", false);
            Text = (ExplorerApp.Application?.Title ?? "Explorer") + (location == null ? "" : " - " + location.Name)
                + (showFolder && location is Connectivity.Services.Document.Folder folder ? " (" + Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder?.Retrieve(folder.FullName) + ")" : "");
        }

        private void OnViewEnter(object sender, EventArgs e) => m_listFocused = true;

        private void OnViewSelectionChanged(object sender, EventArgs e)
        {
            if (!(sender is ExplorerSelectionSet rows) || m_activeView == null || !ReferenceEquals(SafeSelection(m_activeView), rows)) return;
            m_listFocused = true;
            ShowTabs(rows.GetSingleSelection());
        }

        private static ExplorerSelectionSet SafeSelection(IExplorerControl view) { try { return view.SelectionSet; } catch (Exception) { return null; } }

        private void FillList(IExplorerTreenode node)
        {
            m_list.BeginUpdate();
            m_list.Items.Clear();
            ArrayList items = null;
            try { items = node?.GetContainedObjects(); } catch (Exception ex) { m_statusLabel.Text = ex.Message; }
            // A folder's links too: each its target with its LinkInfo, as the plug-in's drop and move code reads them.
            if (items != null && node is Connectivity.Services.Document.Folder linking)
                items.AddRange(Stubs.Server.ServerStore.Instance.LinksFrom(linking.Id).Select(l => Connectivity.Request.Document.Request.Links.LinkStore.Target(l, linking)).Where(t => t != null).ToList());
            Services.EntityToExplorerObjectService converter = Connectivity.Common.CommonApp.Instance?.Services.Get<Services.EntityToExplorerObjectService>();
            foreach (object item in items ?? new ArrayList())
            {
                // A folder lists its files (a latest version stands for its file).
                object entity = item is Connectivity.Services.Document.FileVersion version ? version.File : item;
                if (item is Connectivity.Services.Document.FileVersion linked && linked.LinkInfo != null) ((Connectivity.Services.Document.File)entity).LinkInfo = linked.LinkInfo;
                object o = entity is Connectivity.Request.Foundation.Currency.IEntity e && converter != null ? converter.GetExplorerObject(e) ?? item : item;
                IExplorerObject eo = o as IExplorerObject;
                string name = eo?.Name ?? o?.ToString();
                bool isLink = (entity as Connectivity.Request.Foundation.Currency.IEntity)?.LinkInfo != null;
                m_list.Items.Add(new ListViewItem(new[] { name, o?.GetType().Name, (isLink ? "Link: " : "") + (eo?.ContainedObject ?? "").ToString() }) { Tag = o });
            }
            m_list.EndUpdate();
            m_statusLabel.Text = m_list.Items.Count + " object(s)";
        }

        /// <summary>
        /// The lower pane for the selected object: its object type's preview view when it gives one (that view builds its
        /// own tabs), else one tab per page the plug-in registered with its tab manager for the object's types; then the
        /// properties tabs the object makes a model for.
        /// </summary>
        public void ShowTabs(IExplorerObject obj)
        {
            // The views shown for the previous selection are deactivated first, as the host does.
            foreach (TabPage shown in m_tabs.TabPages)
                foreach (IExplorerControl view in shown.Controls.OfType<IExplorerControl>()) { try { view.Deactivate(); } catch (Exception) { } }
            // The rebuild keeps the chosen tab where it can and gives focus back (Mono paints a cleared control's old index and throws).
            int selected = m_tabChoice;
            Control focused = FocusedIn(this) ?? ActiveIn(this);
            m_rebuildingTabs = true;
            if (m_tabs.TabCount > 0) m_tabs.SelectedIndex = 0;
            List<TabPage> shownPages = m_tabs.TabPages.Cast<TabPage>().ToList();
            m_tabs.TabPages.Clear();
            // Then given back: the pages and the views the shell built go; the preview view its provider keeps is only taken off.
            m_preview?.Parent?.Controls.Remove(m_preview);
            shownPages.ForEach(p => p.Dispose());
            try { AddTabs(obj); }
            finally
            {
                if (selected > 0 && m_tabs.TabCount > 0) m_tabs.SelectedIndex = Math.Min(selected, m_tabs.TabCount - 1);
                m_rebuildingTabs = false;
                bool listFocused = m_listFocused;
                if (focused != null && !focused.IsDisposed && !m_tabs.Contains(focused) && !focused.Focused && focused.CanFocus) focused.Focus();
                m_listFocused = listFocused;
            }
        }

        private int m_tabChoice;
        private bool m_rebuildingTabs;
        private Control m_preview;

        private static Control FocusedIn(Control c) => c.Focused ? c : c.Controls.Cast<Control>().Select(FocusedIn).FirstOrDefault(f => f != null);

        /// <summary>The control the window last gave the focus to (Mono, back from a dialog, may leave the clicked control with the window's focus but not Focused).</summary>
        private static Control ActiveIn(ContainerControl c) => c.ActiveControl is ContainerControl inner ? ActiveIn(inner) ?? inner : c.ActiveControl;

        private void AddTabs(IExplorerObject obj)
        {
            // Several entries selected: the properties panel of them all.
            if (obj == null && ListSelection.Objects.Count > 1 && PropertiesPanel(ListSelection.Objects.OfType<IExplorerObject>().ToList()) is Tuple<string, Control> several)
                m_tabs.TabPages.Add(new TabPage(several.Item1) { Controls = { several.Item2 } });
            if (obj == null) return;
            IViewProvider preview = null;
            try { preview = ExplorerApp.Application.ExplorerTypeManager[obj.GetType()]?.PreviewViewProvider(obj); }
            catch (Exception ex) { preview = null; m_statusLabel.Text = (ex.InnerException ?? ex).Message; }
            m_preview = preview?.Control as Control;
            IEnumerable<Tuple<string, Control>> tabs = preview?.Control is Control pc
                ? new[] { Tuple.Create(obj.Name ?? "", pc) }
                : RegisteredTabs(obj);
            if (PropertiesPanel(new List<IExplorerObject> { obj }) is Tuple<string, Control> panel) tabs = new[] { panel }.Concat(tabs);
            foreach (Tuple<string, Control> tab in tabs)
            {
                TabPage tp = new TabPage(tab.Item1);
                tab.Item2.Dock = DockStyle.Fill;
                tp.Controls.Add(tab.Item2);
                m_tabs.TabPages.Add(tp);
                // A tab that fails to show its object says why in the status bar.
                if (tab.Item2 is IExplorerControl ec) { try { ec.Activate(obj); } catch (Exception ex) { m_statusLabel.Text = (ex.InnerException ?? ex).Message; } }
            }
        }

        /// <summary>
        /// The properties panel: the values the objects' properties provider loads for them (several values of a property
        /// joined), and Edit Properties where the provider allows it.
        /// </summary>
        private Tuple<string, Control> PropertiesPanel(List<IExplorerObject> objects)
        {
            IVerticalGridProvider provider = Connectivity.Common.CommonApp.Instance?.Services.Get<IVerticalGridProvider, Type>(objects[0].GetType());
            if (provider == null || objects.Any(o => o.GetType() != objects[0].GetType())) return null;
            List<VerticalGridBoundObject> bound = new List<VerticalGridBoundObject>();
            try { bound.AddRange(objects.Select(provider.GetBoundObject).Where(b => b != null)); provider.BulkLoadPropertyValues(bound, new List<string>(), 100); }
            catch (Exception ex) { m_statusLabel.Text = ex.Message; }
            if (bound.Count == 0) return null;
            ListView values = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, Name = "m_propertiesList" };
            values.Columns.Add("Property", 220);
            values.Columns.Add("Value", 400);
            foreach (var property in bound.SelectMany(b => b.PropertyValues).GroupBy(v => v.PropertyDefinition?.DisplayName))
                values.Items.Add(new ListViewItem(new[] { property.Key, string.Join("; ", property.Select(v => Convert.ToString(v.Value)).Distinct()) }));
            // A label taking clicks: it takes no focus, so the tab it sits on can go with the refresh (a focused control there fails under Mono).
            Label edit = new Label { Text = "Edit Properties...", Name = "m_editPropertiesButton", Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleCenter, BorderStyle = BorderStyle.Fixed3D, Enabled = provider.CanEditProperties(bound) };
            edit.Click += (s, e) =>
            {
                try { provider.EditProperties(bound, null); }
                catch (Exception ex) { MessageBox.Show(this, (ex.InnerException ?? ex).Message, edit.Text, MessageBoxButtons.OK, MessageBoxIcon.Error); }
                RefreshAll();
            };
            Panel panel = new Panel { Dock = DockStyle.Fill };
            panel.Controls.Add(values);
            panel.Controls.Add(edit);
            return Tuple.Create("Properties", (Control)panel);
        }

        /// <summary>
        /// The tab pages a loaded plug-in's TabManager (static GetTabPages(Type)) holds for the object's type, base types
        /// and interfaces, and those of the domain object it contains, and the pages registered under other
        /// interfaces that the object makes a model for; each description (Id, ControlType, CreateInstance()) builds its control, named by its Label.
        /// </summary>
        private static IEnumerable<Tuple<string, Control>> RegisteredTabs(IExplorerObject obj)
        {
            List<Type> types = TypesOf(obj.GetType()).ToList();
            if (obj.ContainedObject != null && !ReferenceEquals(obj.ContainedObject, obj)) types.AddRange(TypesOf(obj.ContainedObject.GetType()));
            List<Tuple<string, Control>> tabs = new List<Tuple<string, Control>>();
            HashSet<string> seen = new HashSet<string>();
            List<MethodInfo> getters = TabGetters();
            foreach (MethodInfo getPages in getters)
                foreach (Type t in types)
                    foreach (object d in (getPages.Invoke(null, new object[] { t }) as IEnumerable) ?? new object[0])
                    {
                        Type dt = d.GetType();
                        string id = dt.GetProperty("Id")?.GetValue(d) as string ?? (dt.GetProperty("ControlType")?.GetValue(d) as Type)?.Name ?? d.ToString();
                        if (!seen.Add(id)) continue;
                        Control c;
                        string label = id;
                        try { c = dt.GetMethod("CreateInstance", Type.EmptyTypes)?.Invoke(d, null) as Control; label = c?.GetType().GetProperty("Label")?.GetValue(c) as string ?? id; }
                        catch (Exception ex) { c = new Label { Text = (ex.InnerException ?? ex).Message }; }
                        if (c != null) tabs.Add(Tuple.Create(label, c));
                    }
            foreach (MethodInfo getPages in getters)
                foreach (Type key in PageKeys.Value.Except(types))
                    foreach (object d in (getPages.Invoke(null, new object[] { key }) as IEnumerable) ?? new object[0])
                        if (PropertyTab(key, d, t => ModelFor(t, obj)) is Tuple<string, Control> tab && seen.Add(tab.Item1))
                        {
                            // Shown read-only here: only the Properties dialog commits a properties tab's edits.
                            tab.Item2.Enabled = false;
                            tabs.Add(tab);
                        }
            return tabs;
        }

        private static List<MethodInfo> TabGetters() => PluginLoader.Plugins.Select(p => p.GetType().Assembly).Distinct()
            .SelectMany(a => a.GetTypes().Where(t => t.Name == "TabManager"))
            .Select(t => t.GetMethod("GetTabPages", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(Type) }, null)).Where(m => m != null).ToList();

        /// <summary>The tabs registered under an interface whose InitializeControl takes this model (or its security properties): a properties dialog's own tabs.</summary>
        public static List<Tuple<string, Control>> PropertyPages(object model) => new[] { model, model.GetType().GetProperty("EntitySecurityProperties")?.GetValue(model) }
            .Where(m => m != null).SelectMany(m => TabGetters()
            .SelectMany(g => PageKeys.Value.SelectMany(key => ((g.Invoke(null, new object[] { key }) as IEnumerable) ?? new object[0]).Cast<object>()
                .Select(d => PropertyTab(key, d, t => t.IsInstanceOfType(m) ? m : null))))).Where(t => t != null).ToList();

        /// <summary>The interfaces a plug-in may register tab pages under (a properties tab's interface), from the plug-ins and the shell.</summary>
        private static readonly Lazy<List<Type>> PageKeys = new Lazy<List<Type>>(() => PluginLoader.Plugins.Select(p => p.GetType().Assembly).Concat(new[] { typeof(ExplorerForm).Assembly }).Distinct()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } }).Where(t => t.IsInterface).ToList());

        /// <summary>
        /// A tab registered under an interface: its control when its InitializeControl takes a model the selected object makes
        /// (a constructor taking the object, its domain object and its type's property provider) and the tab says it shows.
        /// </summary>
        private static Tuple<string, Control> PropertyTab(Type key, object description, Func<Type, object> modelFor)
        {
            Type dt = description.GetType();
            Type controlType = dt.GetProperty("ControlType")?.GetValue(description) as Type;
            MethodInfo init = controlType?.GetMethods().FirstOrDefault(m => m.Name == "InitializeControl" && m.GetParameters().Length == 1);
            object model = init == null ? null : modelFor(init.GetParameters()[0].ParameterType);
            if (model == null) return null;
            Control c;
            try
            {
                c = (Control)dt.GetMethod("CreateInstance", Type.EmptyTypes).Invoke(description, null);
                init.Invoke(c, new[] { model });
                object shows = key.GetProperty("Visible")?.GetValue(c) ?? controlType.GetProperty("Visible", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.GetValue(c)
                    ?? controlType.GetMethod("IsVisible", Type.EmptyTypes)?.Invoke(c, null);
                if (shows is bool b && !b) { c.Dispose(); return null; }
            }
            catch (Exception ex) { c = new Label { Text = (ex.InnerException ?? ex).Message }; }
            return Tuple.Create((controlType.IsInstanceOfType(c) ? controlType.GetProperty("Label")?.GetValue(c) as string : null) ?? dt.GetProperty("Id")?.GetValue(description) as string ?? controlType.Name, c);
        }

        private static object ModelFor(Type modelType, IExplorerObject obj)
        {
            object[] known = { obj, obj.ContainedObject, ExplorerApp.PropertyManager?.GetProviderCache(obj.GetType()) };
            foreach (System.Reflection.ConstructorInfo ctor in modelType.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                object[] args = ps.Select(p => known.FirstOrDefault(k => k != null && p.ParameterType.IsInstanceOfType(k))).ToArray();
                // Each argument found; only the property provider may be missing.
                if (ps.Length > 0 && args[0] != null && ps.Select((p, i) => args[i] != null || typeof(PropertyProvider).IsAssignableFrom(p.ParameterType)).All(x => x))
                    try { return ctor.Invoke(args); } catch (Exception) { return null; }
            }
            return null;
        }

        private static IEnumerable<Type> TypesOf(Type t)
        {
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType) yield return b;
            foreach (Type i in t.GetInterfaces()) yield return i;
        }

        /// <summary>Selects, as a user clicks them, the current location's entries with these names; the view gets the focus.</summary>
        public ExplorerSelectionContainer SelectEntries(params string[] names)
        {
            if (m_activeView is FolderViewControl grid)
            {
                // A grid view: its loaded rows, selected as a user picks them.
                grid.GridDriver.SetSelection(grid.GridDriver.GetObjects().OfType<IExplorerObject>().Where(o => names.Contains(o.Name)).ToList(), null);
            }
            else if (m_activeView != null)
            {
                ArrayList contained = null;
                try { contained = (m_tree.SelectedNode?.Tag as IExplorerTreenode)?.GetContainedObjects(); } catch (Exception) { contained = null; }
                foreach (IExplorerObject o in (contained ?? new ArrayList()).OfType<IExplorerObject>().Where(o => names.Contains(o.Name)))
                    m_activeView.SetSelection(o, null);
            }
            else
            {
                m_list.SelectedItems.Clear();
                foreach (ListViewItem i in m_list.Items)
                    i.Selected = i.Tag is IExplorerObject o && names.Contains(o.Name);
            }
            m_listFocused = true;
            return ListSelection;
        }

        public void UpdateMenuItem(string commandName, string toolTip, string caption, Image image)
        {
            if (!m_commandItems.TryGetValue(commandName, out ToolStripMenuItem i)) return;
            if (caption != null) i.Text = caption;
            if (toolTip != null) i.ToolTipText = toolTip;
            if (image != null) i.Image = image;
        }

        public void RaiseViewStyleChanged(IEnumerable<ViewStyleManager.ViewStyleDefinition> views) => ViewStyleChanged?.Invoke(this, new ViewStyleChangedEventArgs(views));
    }

    /// <summary>Loads a plug-in as the host does and keeps what it registers.</summary>
    public static class PluginLoader
    {
        public static List<Type> AdministrationTabs { get; } = new List<Type>();
        public static List<Connectivity.Application.VaultBase.IVaultApplicationBasePlugin> Plugins { get; } = new List<Connectivity.Application.VaultBase.IVaultApplicationBasePlugin>();

        /// <summary>Creates the plug-in, calls Initialize, registers its object types, takes its administration tabs, reads its command definitions, calls LoadComplete.</summary>
        public static Connectivity.Application.VaultBase.IVaultApplicationBasePlugin Load(Type pluginType)
        {
            var app = ExplorerApp.Application;
            var plugin = (Connectivity.Application.VaultBase.IVaultApplicationBasePlugin)Activator.CreateInstance(pluginType);
            app.CommandConfiguration.Load(pluginType.Assembly);
            plugin.Initialize();
            foreach (object t in plugin.ExplorerObjectTypes ?? new ArrayList())
                if (t is IExplorerObjectType ot) app.ExplorerTypeManager.Register(ot);
            foreach (object t in plugin.AdministrationTabs ?? new ArrayList())
                if (t is Type tt) AdministrationTabs.Add(tt);
            plugin.LoadComplete();
            Plugins.Add(plugin);
            return plugin;
        }
    }
}

namespace Connectivity.Explorer.Framework
{
    /// <summary>The host's start up to the main window: what the program does before it shows the window and runs the message loop.</summary>
    public static class ShellStart
    {
        /// <summary>
        /// Starts the in-memory server, creates the explorer with its own object types (vault node, trash bin when the plug-in
        /// has one, "any object"), loads the plug-in, signs in (one user, no password), creates the main window and raises ShellWindowLoaded.
        /// </summary>
        public static (Connectivity.Application.VaultBase.ApplicationClass App, ExplorerForm Form) Start(Type pluginType)
        {
            Stubs.Server.ServerStore store = Stubs.Server.ServerStore.Instance;

            var app = new Connectivity.Application.VaultBase.ApplicationClass { Title = "Explorer" };
            app.ExplorerTypeManager.Register(new Connectivity.Application.VaultBase.VaultObjectType());
            Type trashBin = pluginType.Assembly.GetType(pluginType.Namespace + ".TrashBinType", false);
            if (trashBin != null) app.ExplorerTypeManager.Register((IExplorerObjectType)Activator.CreateInstance(trashBin));
            app.ExplorerTypeManager.Register(new AnyObjectType());

            PluginLoader.Load(pluginType);
            app.SignIn(store.Host, store.VaultName, store.CurrentUser?.Name);

            ExplorerForm form = new ExplorerForm { Text = app.Title };
            app.MainForm = form;
            // The window takes the theme the user chose last (Tools > Options).
            form.Load += (s, e) => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(form);
            Type options = pluginType.Assembly.GetType(pluginType.Namespace + ".OptionsForm", false);
            if (options != null)
                form.AddMenuItem("Tools", "Options...", () => { using (Form f = (Form)Activator.CreateInstance(options)) f.ShowDialog(form); });
            // File > Sign Out / Sign In during the session (the server keeps its state); the tree is built again.
            form.AddMenuItem("File", "Sign Out", () => { if (app.ActiveVault != null) app.SignOut(); app.RefreshForm(); });
            form.AddMenuItem("File", "Sign In", () => { if (app.ActiveVault == null) app.SignIn(store.Host, store.VaultName, store.CurrentUser?.Name); app.RefreshForm(); });
            // Synchronize Properties: a sync-only run of the edit-properties view model over the selection.
            if (app.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.SyncProperties))
                form.AddMenuItem("Actions", "Synchronize Properties", () =>
                {
                    new EditPropertiesCommand(form.CreateContext().CurrentSelectionSet.Objects.OfType<IExplorerObject>().ToList(), null) { SyncOnly = true }.Execute();
                    app.RefreshForm();
                });
            // The drawing application's handler that updates revision tables.
            Connectivity.Request.Document.Currency.ExtensionHandler.ExtensionHandlers.Register(typeof(Connectivity.Request.Document.Currency.ExtensionHandler.IUpdateRevisionBlockExtensionHandler),
                new Connectivity.Request.Document.Currency.ExtensionHandler.DrawingRevisionTableHandler(), 0, "dwg", "idw");
            app.RaiseShellWindowLoaded();

            foreach (string error in app.CommandConfiguration.LoadErrors) System.Diagnostics.Trace.WriteLine("Command definitions: " + error);
            form.FormClosing += (s, e) => { if (app.RaiseApplicationExiting()) e.Cancel = true; };
            form.FormClosed += (s, e) => { if (app.ActiveVault != null) app.SignOut(); };
            return (app, form);
        }
    }
}
