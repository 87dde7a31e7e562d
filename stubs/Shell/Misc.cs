// Stand-in for the host explorer shell: its smaller services (selection helpers, searches and saved searches, shortcuts, trash bin node, drag data, caches, usage log, utilities).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Services.Document;
using ReqCurrency = Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Framework
{
    /// <summary>Helpers that turn a selection into the plug-in's domain objects.</summary>
    public static class CommandUtils
    {
        private static IEnumerable<object> Objs(ExplorerSelectionSet s) => s == null ? Enumerable.Empty<object>() : s.Objects.Cast<object>();

        private static object Contained(object o) => o is IExplorerObject eo && !(o is Folder) && !(o is File) && !(o is FileVersion) ? eo.ContainedObject ?? o : o;

        public static List<File> GetFileList(ExplorerSelectionSet s) => GetFileList(s, false);

        public static List<File> GetFileList(ExplorerSelectionSet s, bool includeVersions)
            => Objs(s).Select(Contained).Select(o => o as File ?? (includeVersions || true ? (o as FileVersion)?.File : null)).Where(f => f != null).ToList();

        public static List<FileVersion> GetFileVersionList(ExplorerSelectionSet s)
            => Objs(s).Select(Contained).Select(o => o as FileVersion ?? (o as File)?.FileVersion).Where(v => v != null).ToList();

        public static List<Folder> GetFolderList(ExplorerSelectionSet s) => Objs(s).Select(Contained).OfType<Folder>().ToList();

        public static List<CustomEntity> GetCustomEntityList(ExplorerSelectionSet s) => Objs(s).Select(Contained).OfType<CustomEntity>().ToList();

        public static List<ReqCurrency.IEntity> GetEntitiesFromSelectionSet(ExplorerSelectionSet s) => GetEntitiesFromSelectionSet(s, false);

        /// <summary>The selected files, versions, folders and custom objects as entities (folders included whatever the flag: callers expand them).</summary>
        public static List<ReqCurrency.IEntity> GetEntitiesFromSelectionSet(ExplorerSelectionSet s, bool includeFolders)
            => Objs(s).Select(o => (o as ReqCurrency.IEntity) ?? (Contained(o) as ReqCurrency.IEntity)).Where(e => e != null).ToList();

        /// <summary>Files as they are now on the server (the selection may hold stale copies).</summary>
        public static List<File> RefreshFileListFromSelectionSet(ExplorerSelectionSet s)
            => GetFileList(s).Select(f => RefreshFile(f)).Where(f => f != null).ToList();

        public static List<FileVersion> RefreshFileVersionListFromSelectionSet(ExplorerSelectionSet s) => GetFileVersionList(s);

        public static List<ReqCurrency.IEntity> RefreshFileVersions(List<ReqCurrency.IEntity> entities, bool latest) =>
            (entities ?? new List<ReqCurrency.IEntity>()).Select(e => latest && e is Connectivity.Services.Document.FileVersion v ? (ReqCurrency.IEntity)v.File.GetLatestFileVersion() : e).ToList();

        private static File RefreshFile(File f)
        {
            try
            {
                Stubs.Server.FileRec rec = Stubs.Server.ServerStore.Instance.GetFile(f.MasterId);
                return Wrap.File(rec) ?? f;
            }
            catch (Exception) { return f; }
        }

        public static FileVersion GetSingleSelectedFileVersion(ExplorerCommandContext context, bool useNav)
        {
            List<FileVersion> list = GetFileVersionList(context?.CurrentSelectionSet);
            if (list.Count == 1) return list[0];
            if (useNav && list.Count == 0) { list = GetFileVersionList(context?.NavSelectionSet); if (list.Count == 1) return list[0]; }
            return null;
        }

        public static File GetSingleSelectedFile(ExplorerCommandContext context, bool useNav)
        {
            List<File> list = GetFileList(context?.CurrentSelectionSet);
            if (list.Count == 1) return list[0];
            if (useNav && list.Count == 0) { list = GetFileList(context?.NavSelectionSet); if (list.Count == 1) return list[0]; }
            return null;
        }

        /// <summary>True when the selection holds something that is neither a file, a version nor a folder.</summary>
        public static bool HasInvalidObjsInSelectionList(ExplorerCommandContext context)
            => Objs(context?.CurrentSelectionSet).Select(Contained).Any(o => !(o is File) && !(o is FileVersion) && !(o is Folder));

        /// <summary>Keeps one entry per file master when several versions of a file are selected.</summary>
        public static void RemoveDuplicateFileMastersFromFileVersionSelectionSet(ExplorerSelectionSet s)
        {
            if (s == null) return;
            HashSet<long> seen = new HashSet<long>();
            foreach (object o in s.Objects.Cast<object>().ToList())
            {
                object c = Contained(o);
                long master = (c as FileVersion)?.MasterId ?? (c as File)?.MasterId ?? -1;
                if (master >= 0 && !seen.Add(master)) s.Objects.Remove(o);
            }
        }
    }

    /// <summary>
    /// The host's handler of the custom object commands. No other application in this host claims a subtype, so it hands
    /// each back (false) and the plug-in's own dialogs create and delete the objects on the server.
    /// </summary>
    public class CustomEntityHandler : ReqCurrency.ICustomEntityHandler
    {
        public bool AddCustomEntityCommand(string subtypeSystemName, ExplorerCommandContext context) => false;
        public bool DeleteCustomEntityCommand(string subtypeSystemName, ExplorerCommandContext context) => false;
    }

    /// <summary>Usage reporting: the shell keeps the records in memory only.</summary>
    public class CIPService
    {
        public enum ValueType { String, Number, Bool, ConnectivityLibraryVersion }

        public class AttributeWithValue
        {
            public AttributeWithValue(string name, object value, ValueType type) { Name = name; Value = value; Type = type; }
            public string Name { get; }
            public object Value { get; }
            public ValueType Type { get; }
        }

        private static readonly CIPService s_instance = new CIPService();
        public static CIPService GetInstance() => s_instance;

        public bool IsEnabled => false;
        public List<string> Records { get; } = new List<string>();

        public static string Dotify(params string[] parts) => string.Join(".", parts.Where(p => !string.IsNullOrEmpty(p)));

        public void RecordCommandExecuted(string commandName, CommandContext context) => Add(commandName + " " + context);
        public void RecordCommandExecutedWithAttributes(string commandName, CommandContext context, Dictionary<string, string> attributes) => Add(commandName + " " + context);
        public void RecordCustomWaypoint(string name, Dictionary<string, string> data, string category, bool focus) => Add(name);
        public void RecordSimpleWaypoint(string category, string name, string detail, bool focus, bool extra) => Add(category + "." + name);
        public void RecordWaypoint(string name) => Add(name);
        public void RecordWaypoint(string name, string detail, List<AttributeWithValue> attributes) => Add(name + (attributes == null ? "" : " " + string.Join(",", attributes.Select(a => a.Name + "=" + a.Value))));
        private void Add(string s) { lock (Records) Records.Add(s); }
    }

    public enum CommandContext { Default, ShortcutObjectMenu, TOOLBAR, RibbonContext, EditMenuContext, ProjectExplorerContext, ContextMenu }

    public static class PerformanceLoggingUtil
    {
        public static void LogPerformanceMessage(string message) => System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
    }

    /// <summary>Docked panels by id: a shown one is a strip along the main window's bottom; the shared views panel tells the shared views service's answer.</summary>
    public static class DockPanelUtils
    {
        private static readonly HashSet<string> s_visible = new HashSet<string>();
        public static bool IsPanelVisible(string id) => id != null && s_visible.Contains(id);
        public static void ShowPanel(string id)
        {
            if (id == null) return;
            s_visible.Add(id);
            var proxy = Connectivity.Common.CommonApp.Instance?.Services.Get<Connectivity.Common.Vault.Interfaces.ShareView.IShareViewProxy>()
                ?? Connectivity.Common.Vault.Interfaces.ShareView.ShareViewProxyFactory.CreateInstance(IntPtr.Zero);
            var answer = id == Connectivity.Common.SharedViewsVisibilityCommand.DockPanelId ? proxy.GetServiceEntitlement() : (Connectivity.Common.Vault.Interfaces.ShareView.ServiceEntitlement?)null;
            ExplorerApp.Application?.ExplorerForm?.ShowDockPanel(id, answer == null ? id : "Shared Views: " + (answer == Connectivity.Common.Vault.Interfaces.ShareView.ServiceEntitlement.NotEntitled
                ? "you are not entitled to share views; nothing is uploaded." : "the shared views service answered " + answer + "."));
        }
        public static void HidePanel(string id) { if (id != null) { s_visible.Remove(id); ExplorerApp.Application?.ExplorerForm?.HideDockPanel(id); } }
    }

    public static class FrameworkUtils
    {
        /// <summary>The user has every right (one user with all rights).</summary>
        public static bool IsUserAllowed(long permissionId) => true;

        public static int MeasureDisplayStringWidth(Graphics graphics, string text, Font font, int padding)
            => (int)Math.Ceiling(graphics.MeasureString(text ?? "", font).Width) + padding;

        public static void DrawCenteredImage(Graphics graphics, Rectangle bounds, Image image, bool grayed)
        {
            if (image == null) return;
            int x = bounds.X + (bounds.Width - image.Width) / 2, y = bounds.Y + (bounds.Height - image.Height) / 2;
            if (grayed) ControlPaint.DrawImageDisabled(graphics, image, x, y, Color.Transparent);
            else graphics.DrawImage(image, x, y, image.Width, image.Height);
        }

        /// <summary>Thin-client addresses of the entities (by id) on the signed-in server.</summary>
        public static string[] GenerateThinClientURLs(long[] ids, string entityClassId)
        {
            string host = Stubs.Server.ServerStore.Instance.Host ?? "localhost";
            string vault = Stubs.Server.ServerStore.Instance.VaultName ?? "Vault";
            return (ids ?? new long[0]).Select(id => "http://" + host + "/AutodeskDM/Services/EntityDataCommandRequest.aspx?Vault=" + vault + "&ObjectId=" + id + "&ObjectType=" + entityClassId + "&Command=Select").ToArray();
        }

        public static void GoToUrlObject(IExplorerObject obj) => ExplorerApp.Application?.ExplorerForm?.NavigationControl.SetSelection(obj, null);
    }

    public static class EnhancedCursorUtil
    {
        public static void DragOverEnhanced(Control source, DragDropEffects effect, string text, ref Dictionary<string, Cursor> cache)
        {
            if (cache == null) cache = new Dictionary<string, Cursor>();
            Cursor.Current = effect == DragDropEffects.None ? Cursors.No : Cursors.Default;
        }
    }

    /// <summary>Registrations the plug-in asks the shell for; the shell keeps them.</summary>
    public static class RegisterUtil
    {
        public static List<object> Registered { get; } = new List<object>();
        /// <summary>The plug-in's file property provider, named and searched by its file object type, and its file version provider
        /// (searched by none, so search-any lists the file properties once) go to the PropertyManager.</summary>
        public static void RegisterFileAndFolderPropertyProviders(object fileObjectType)
        {
            Registered.Add(fileObjectType);
            string name = fileObjectType?.GetType().GetProperty("SearchTypeName")?.GetValue(fileObjectType) as string;
            if (PluginType("FileObjectTypePropertyProvider") is Type t && Activator.CreateInstance(t, name) is PropertyProvider p)
            {
                p.SearchProvider = fileObjectType as ISearchProvider;
                ExplorerApp.PropertyManager.AddProvider(p);
            }
            if (PluginType("FileVersionObjectTypePropertyProvider") is Type vt) ExplorerApp.PropertyManager.AddProvider(Activator.CreateInstance(vt, name) as PropertyProvider);
        }
        /// <summary>Files and file versions show as the plug-in's file and file version explorer objects; folders show as themselves.</summary>
        public static void RegisterFileAndFolderEntityToExplorerObjectConverter()
        {
            Registered.Add("FileAndFolderEntityToExplorerObject");
            Type fileObjectType = PluginType("FileExplorerObject"), versionObjectType = PluginType("FileVersionExplorerObject");
            Services.EntityToExplorerObjectService service = Connectivity.Common.CommonApp.Instance?.Services.Get<Services.EntityToExplorerObjectService>();
            if (fileObjectType == null || versionObjectType == null || service == null) return;
            service.RegisterConverter("FILE", e => e is File f ? (IExplorerObject)Activator.CreateInstance(fileObjectType, f)
                : e is FileVersion v ? (IExplorerObject)Activator.CreateInstance(versionObjectType, v) : null);
        }
        public static void RegisterFileAndFolderVdfEntityToRequestEntityConverter() => Registered.Add("FileAndFolderVdfEntityToRequestEntity");
        /// <summary>The loaded plug-in's class of this name (Connectivity.Explorer.Document.name), or null.</summary>
        internal static Type PluginType(string name) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Connectivity.Explorer.Document." + name, false)).FirstOrDefault(t => t != null);
    }

    /// <summary>The DXF export's enable switch: the DXF options' Create_Enabled.</summary>
    public class DxfAdministrationCache : BaseAdministrationCache
    {
        public static DxfAdministrationCache Instance { get; } = new DxfAdministrationCache();

        /// <summary>Reads the DXF options manager, as the PDF and STEP caches read theirs.</summary>
        protected override void Reload()
        {
            m_publishOptionsMgr = Connectivity.ClientShared.Doc.API.DXF.DxfOptionsManager.Instance;
            base.Reload();
        }
    }

    /// <summary>Base of the export commands (PDF, DXF, STEP): enabled when the export is on and the selected files have a supported extension.</summary>
    public abstract class BaseCreateCommand<T> : ExplorerCommand
    {
        protected BaseCreateCommand()
        {
            if (Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance != null)
                Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance.AppSignin += Application_VaultSignin;
        }

        protected virtual string[] SupportedExtensions => new string[0];
        protected virtual string Extension => "";
        protected virtual bool IsEnabled(bool refresh) => false;
        protected virtual void Application_VaultSignin(object sender, EventArgs e) { }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            List<File> files = CommandUtils.GetFileList(context.CurrentSelectionSet);
            commandState.Visible = true;
            commandState.Enabled = files.Count > 0 && IsEnabled(false)
                && files.All(f => SupportedExtensions.Contains(System.IO.Path.GetExtension(f.Name ?? ""), StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>Queues one export job per selected file.</summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            foreach (File f in CommandUtils.GetFileList(context.CurrentSelectionSet))
                Stubs.Server.ServerStore.Instance.AddJob(typeof(T).Name, "Create " + Extension + " for " + f.Name, 10,
                    new Dictionary<string, string> { { "FileVersionId", f.Id.ToString() }, { "Extension", Extension } });
        }
    }

    /// <summary>Copies or mails thin-client links of the selection.</summary>
    public abstract class SendUrlCommand : ExplorerCommand
    {
        /// <summary>As the plug-in's Send Link commands: one link a selected entity (a version stands for its file), each followed by a blank line; "" for none.</summary>
        protected virtual string GenerateEntitiesThinClientURLs(ExplorerSelectionSet selectionSet)
            => string.Concat(selectionSet.Objects.Cast<object>().Select(o => (o as IExplorerObject)?.ContainedObject ?? o).OfType<ReqCurrency.IEntity>()
                .GroupBy(e => e.ServerEntityClassId).SelectMany(g => FrameworkUtils.GenerateThinClientURLs(g.Select(e => e.EntityMasterId).Distinct().ToArray(), g.Key))
                .Select(url => url + "\n\n"));
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState) { commandState.Visible = true; commandState.Enabled = context.CurrentSelectionSet.Objects.Count > 0; }
        public override void OnExecute(ExplorerCommandContext context)
        {
            string body = GenerateEntitiesThinClientURLs(context.CurrentSelectionSet);
            // No links (a class node selected): nothing to send, as the copy command beside it.
            if (string.IsNullOrEmpty(body)) return;
            try { Connectivity.Common.DesktopOpener.Open("mailto:?body=" + Uri.EscapeDataString(body)); }
            catch (Exception) { Clipboard.SetText(body); }
        }
    }

    public abstract class CopyUrlToClipboardCommand : SendUrlCommand
    {
        /// <summary>Puts the selection's links on the clipboard; no links leave it as it is.</summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            string urls = GenerateEntitiesThinClientURLs(context.CurrentSelectionSet);
            if (!string.IsNullOrEmpty(urls)) Clipboard.SetText(urls);
        }
    }

    /// <summary>
    /// Edits properties of the objects as the host's edit dialog does: the plug-in's edit-properties view model (its
    /// ViewModel.EditProperties) reserves them, takes the values typed in a grid of objects by properties (the given ones,
    /// else the active properties of their classes), saves them through each class's edit provider, and the results list.
    /// </summary>
    public class EditPropertiesCommand
    {
        public EditPropertiesCommand(IList<IExplorerObject> objects, List<ReqCurrency.PropertyDefinition> properties) { Objects = objects; Properties = properties; }
        public IList<IExplorerObject> Objects { get; }
        public List<ReqCurrency.PropertyDefinition> Properties { get; }
        /// <summary>A synchronize-properties run: nothing is typed or reserved, the properties are synchronized and the results list.</summary>
        public bool SyncOnly { get; set; }

        public void Execute()
        {
            List<ReqCurrency.IEntity> entities = Objects.Select(o => o.ContainedObject as ReqCurrency.IEntity).Where(e => e != null).ToList();
            Type modelType = RegisterUtil.PluginType("ViewModel.EditProperties");
            if (entities.Count == 0 || modelType == null) return;
            object model = Activator.CreateInstance(modelType, entities, Properties);
            object Call(string method, params object[] args) => modelType.GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(model, args);
            List<object> Results() => ((IEnumerable)modelType.GetProperty("Results").GetValue(model)).Cast<object>().ToList();
            modelType.GetProperty("SyncOnly").SetValue(model, SyncOnly);
            List<IExplorerObject> rows = (List<IExplorerObject>)Call("Initialize", new object[] { null });
            if (SyncOnly)
            {
                Call("SaveChanges", new object[] { null });
                using (Form results = new Form { Text = (string)modelType.GetProperty("ResultsCaption").GetValue(model), Size = new Size(760, 420), StartPosition = FormStartPosition.CenterParent })
                {
                    Button close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                    results.Controls.Add(ShowResults(new DataGridView { Dock = DockStyle.Fill, Name = "m_resultsGrid", ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false }, Results()));
                    results.Controls.Add(close);
                    results.CancelButton = close;
                    results.ShowDialog();
                }
                return;
            }
            List<ReqCurrency.PropertyDefinition> defs = Properties ?? entities.Select(e => e.EntityClassId).Distinct().SelectMany(c =>
            {
                var request = new Connectivity.Request.Foundation.Requests.GetPropertyDefinitions(null, c) { FilterByActive = true, OmitInternalPropdefs = true };
                Connectivity.Common.RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                return request.Result.Values;
            }).Where(d => !d.IsSystem).GroupBy(d => d.SystemName).Select(g => g.First()).ToList();
            Call("SetAvailablePropertyDefinitions", new ReqCurrency.PropertyDefinitionDictionary(defs));

            using (Form form = new Form { Text = "Edit Properties", Size = new Size(760, 420), StartPosition = FormStartPosition.CenterParent })
            {
                DataGridView grid = new DataGridView { Dock = DockStyle.Fill, Name = "m_propertyGrid", AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
                grid.Columns.Add("Name", "Name");
                grid.Columns[0].ReadOnly = true;
                foreach (ReqCurrency.PropertyDefinition d in defs) grid.Columns.Add(d.SystemName, d.DisplayName ?? d.SystemName);
                foreach (IExplorerObject row in rows)
                {
                    DataGridViewRow r = grid.Rows[grid.Rows.Add()];
                    r.Tag = row;
                    r.Cells[0].Value = row.Name;
                    for (int i = 0; i < defs.Count; i++)
                    {
                        r.Cells[i + 1].Value = Connectivity.Request.Foundation.StoreEntities.GetValue(row.ContainedObject as ReqCurrency.IEntity, defs[i]);
                        object[] editable = { row, defs[i], r.Cells[i + 1].Value, null };
                        r.Cells[i + 1].ReadOnly = !(bool)Call("IsPropertyEditable", editable);
                        r.Cells[i + 1].ToolTipText = editable[3] as string;
                    }
                }
                // A typed value goes to the view model, which refuses what its property's type can't hold.
                grid.CellValidating += (s, e) =>
                {
                    if (e.ColumnIndex < 1 || grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly || Equals(e.FormattedValue, Convert.ToString(grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value))) return;
                    object[] set = { grid.Rows[e.RowIndex].Tag, defs[e.ColumnIndex - 1], e.FormattedValue, null };
                    if ((bool)Call("SetPropertyValue", set)) return;
                    e.Cancel = true;
                    MessageBox.Show(form, set[3] as string, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel }, ok = new Button { Text = "OK", Name = "m_okButton" };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.CancelButton = cancel;
                // OK saves, then the same window lists the results, one row per property written or refused.
                ok.Click += (s, e) =>
                {
                    if (!grid.EndEdit()) return;
                    Call("SaveChanges", new object[] { null });
                    grid.Name = "m_resultsGrid";
                    grid.ReadOnly = true;
                    ShowResults(grid, Results());
                    ok.Visible = false;
                    cancel.Text = "Close";
                    cancel.DialogResult = DialogResult.OK;
                };
                if (form.ShowDialog() == DialogResult.Cancel) Call("RevertChanges");
            }
        }

        /// <summary>The grid lists the results under the plug-in's result headers, the reason filling the rest of its width.</summary>
        private static DataGridView ShowResults(DataGridView grid, List<object> results)
        {
            string[][] columns = { new[] { "EntityName", "1_FileName" }, new[] { "PropertyName", "2_Property" }, new[] { "Success", "3_Success" }, new[] { "OldValue", "4_Original" }, new[] { "NewValue", "5_New" }, new[] { "Message", "6_Reason" } };
            grid.AutoGenerateColumns = false;
            grid.Columns.Clear();
            foreach (string[] c in columns)
                grid.Columns.Add(new DataGridViewColumn(c[0] == "Success" ? new DataGridViewCheckBoxCell() : (DataGridViewCell)new DataGridViewTextBoxCell())
                { Name = c[0], DataPropertyName = c[0], HeaderText = (string)RegisterUtil.PluginType("Resource").GetProperty("propertyEditResultGridColumn" + c[1]).GetValue(null) });
            grid.Columns["Message"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            grid.DataSource = results;
            return grid;
        }
    }

    /// <summary>Moves folders into a target folder on the server.</summary>
    public class MoveFolderCommand : ExplorerCommand
    {
        public MoveFolderCommand(Folder targetFolder, object foldersToMove, bool prompt)
        {
            TargetFolder = targetFolder;
            FoldersToMove = foldersToMove is IEnumerable e && !(foldersToMove is string) ? e.Cast<object>().OfType<Folder>().ToList() : new List<Folder> { foldersToMove as Folder }.Where(f => f != null).ToList();
        }

        public Folder TargetFolder { get; set; }
        public List<Folder> FoldersToMove { get; }
        public bool SwitchFolderOnCompletion { get; set; }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState) { commandState.Visible = true; commandState.Enabled = FoldersToMove.Count > 0; }

        public override void OnExecute(ExplorerCommandContext context)
        {
            Folder target = TargetFolder ?? AskTarget();
            if (target == null) return;
            foreach (Folder f in FoldersToMove) Stubs.Server.ServerStore.Instance.MoveFolder(f.Id, target.Id);
            if (SwitchFolderOnCompletion && target is IExplorerObject eo) ExplorerApp.Application?.ExplorerForm?.NavigationControl.SetSelection(eo, null);
            ExplorerApp.Application?.RefreshForm();
        }

        /// <summary>Asks for the target as a move does: the plug-in's folder picker from the root; null when cancelled.</summary>
        private static Folder AskTarget()
        {
            Type picker = RegisterUtil.PluginType("SelectFolderDialog");
            using (Form dialog = (Form)Activator.CreateInstance(picker, Wrap.Folder(Stubs.Server.ServerStore.Instance.Root)))
                return dialog.ShowDialog() == DialogResult.OK ? (Folder)picker.GetProperty("SelectedFolder").GetValue(dialog) : null;
        }
    }

    /// <summary>Runs a command outside a menu (with an empty context).</summary>
    public static class ManualExecuteManager
    {
        public static void Execute(ExplorerCommand command) => ShellCommandRunner.Execute(command, ExplorerApp.Application?.ExplorerForm?.CreateContext() ?? new ExplorerCommandContext());
    }

    public static class TreeContextMenuUtils
    {
        public static void ShowGenericTreeContextMenu(object sender, MouseEventArgs e) { }
        public static bool ExpandAllEnable(DevExpress.XtraTreeList.Nodes.TreeListNode node) => node != null && node.HasChildren && !node.Expanded;
        public static bool CollapseAllEnable(DevExpress.XtraTreeList.Nodes.TreeListNode node) => node != null && node.HasChildren && node.Expanded;
        public static void ExpandAll(DevExpress.XtraTreeList.Nodes.TreeListNode node) => node?.ExpandAll();
        public static void CollapseAll(DevExpress.XtraTreeList.Nodes.TreeListNode node) { if (node != null) node.Expanded = false; }
    }

    /// <summary>The trash bin node in the tree; enabled per the server setting.</summary>
    public class TrashBin : IExplorerTreenode
    {
        public static TrashBin Instance { get; } = new TrashBin();
        private bool? m_enabled;

        public string Name => "Trash Bin";
        public string DisplayName => Name;
        public string HelpContext => "TrashBin";
        public object ContainedObject => this;
        public bool HasChildren => false;
        public bool SortChildren => true;
        public IExplorerDropHandler DropHandler => null;
        public bool IsEnabled => m_enabled ?? (m_enabled = Stubs.Server.ServerStore.Instance.GetSetting("TrashBinEnabled", "True") == "True").Value;

        public void RefreshEnabledStatus() => m_enabled = null;
        public void SetEnabledStatus(bool enabled) { Stubs.Server.ServerStore.Instance.SetSetting("TrashBinEnabled", enabled.ToString()); m_enabled = enabled; }
        public ReqCurrency.ImageInfo GetImage() => FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Folder);
        public void RefreshState() { }
        public IExplorerTreenode GetParent() => null;
        public ArrayList GetChildren() => new ArrayList();
        public ArrayList GetChildHierarchy() => new ArrayList();
        public ArrayList GetContainedObjects() => new ArrayList();
        public override string ToString() => Name;
    }

    /// <summary>The duplicate-search dashboard node.</summary>
    public class DupSearchDashboard
    {
        public string DisplayName => "Duplicate Search";
    }

    /// <summary>Data of a drag started in the shell.</summary>
    public class VaultDataFormat
    {
        public VaultDataFormat(IExplorerObject source, IList selections, Control sourceControl, bool rightClick)
        {
            Source = source; Selections = selections ?? new ArrayList(); SourceControl = sourceControl; RightClick = rightClick;
        }

        public IExplorerObject Source { get; }
        public IList Selections { get; }
        public Control SourceControl { get; }
        public bool RightClick { get; }

        /// <summary>Drags the objects that allow it from the control (the tree's node is its own source, a view's is the location it shows); false when none does.</summary>
        public static bool DoDragDrop(Control source, IExplorerObject location, IEnumerable selections, MouseButtons button)
        {
            ArrayList dragged = new ArrayList(selections.OfType<IDragDropExplorerObject>().Where(d => d.DragSource).ToList());
            if (dragged.Count == 0) return false;
            source.DoDragDrop(new DataObject("VaultDataFormat", new VaultDataFormat(location ?? (IExplorerObject)dragged[0], dragged, source, button == MouseButtons.Right)),
                DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            return true;
        }
    }

    /// <summary>A drop handler that shows its own menu over the control the host gives it.</summary>
    public interface IXtraExplorerDropHandler : IExplorerDropHandler
    {
        Control HostControl { get; set; }
    }

    /// <summary>Where a view shows: a folder, a custom object master, the trash bin, ...</summary>
    public class LocationContext
    {
        public LocationContext() { }
        public LocationContext(IExplorerObject location) { Location = location; URI = location?.GetType().Name + ":" + location?.Name; }
        public LocationContext(object location) { Location = location as IExplorerObject; URI = location?.GetType().Name + ":" + location; }

        public IExplorerObject Location { get; }
        public string URI { get; set; }
        public IExplorerObject GetExplorerObject(bool byShortoutOpen) => Location;
        public override string ToString() => URI;
    }


    /// <summary>A search: conditions, locations and options.</summary>
    public class SearchParameters
    {
        public SearchParameters() { }
        public SearchParameters(SearchParameters other)
        {
            if (other == null) return;
            Typename = other.Typename; LatestOnly = other.LatestOnly; SearchSubfolders = other.SearchSubfolders; IsFolder = other.IsFolder;
            Locations.AddRange(other.Locations); Conditions.AddRange(other.Conditions); PropertyProvider = other.PropertyProvider;
        }

        public string Typename { get; set; }
        public bool LatestOnly { get; set; } = true;
        public bool LastIterationOnly { get; set; }
        public bool SearchSubfolders { get; set; } = true;
        public bool SearchFullContent { get; set; }
        public bool IsFolder { get; set; }
        public bool IncludeLinks { get; set; }
        public ReqCurrency.SearchCondition[] SearchConditions { get => Conditions.OfType<ReqCurrency.SearchCondition>().ToArray(); set { Conditions.Clear(); if (value != null) Conditions.AddRange(value); } }
        public List<LocationContext> Locations { get; } = new List<LocationContext>();
        public List<object> Conditions { get; } = new List<object>();
        public PropertyProvider PropertyProvider { get; set; }

        public void AddConditions(IEnumerable conditions, bool replace)
        {
            if (replace) Conditions.Clear();
            if (conditions != null) Conditions.AddRange(conditions.Cast<object>());
        }

        /// <summary>The conditions the server evaluates (a list of search conditions; also usable as an ArrayList).</summary>
        public ServerConditionList GetServerConditions() => new ServerConditionList(Conditions.OfType<ReqCurrency.SearchCondition>());

        /// <summary>Its conditions, as the list's Details column shows a saved search.</summary>
        public override string ToString() => string.Join("; ", Conditions);
    }

    /// <summary>Search conditions for the server; converts to an ArrayList for callers that take one.</summary>
    public class ServerConditionList : List<ReqCurrency.SearchCondition>
    {
        public ServerConditionList(IEnumerable<ReqCurrency.SearchCondition> conditions) : base(conditions) { }
        public static implicit operator ArrayList(ServerConditionList list) => list == null ? null : new ArrayList(list);
    }

    public class SearchData
    {
        public SearchData(SearchParameters parameters, object options) { m_searchParameters = parameters; Options = options; }
        public SearchParameters m_searchParameters { get; }
        public object Options { get; }
    }

    public enum ESearchCapabilities { RecursiveSearch, SearchAll, SearchSubfolders, SearchContent }

    /// <summary>An object type that can search its objects (paged, or all at once).</summary>
    public interface ISearchProvider { }

    public static class SearchProviderExtensions
    {
        /// <summary>Runs the provider's paged Search if it has one, else its Search(SearchData) as one page.</summary>
        public static IList<IExplorerObject> Search(this ISearchProvider provider, SearchData searchData, GridPageController.PageContext context, out string resultBookmark,
            out int totalRowCount, out ReqCurrency.IndexingStatus indexingStatus, out int numRestrictedObjects)
        {
            resultBookmark = null; totalRowCount = 0; indexingStatus = default(ReqCurrency.IndexingStatus); numRestrictedObjects = 0;
            if (provider == null) return new List<IExplorerObject>();
            var methods = provider.GetType().GetMethods().Where(m => m.Name == "Search").ToList();
            var paged = methods.FirstOrDefault(m => m.GetParameters().Length == 6);
            if (paged != null)
            {
                object[] args = { searchData, context, null, 0, default(ReqCurrency.IndexingStatus), 0 };
                var result = paged.Invoke(provider, args) as IEnumerable;
                resultBookmark = args[2] as string; totalRowCount = (int)args[3]; indexingStatus = (ReqCurrency.IndexingStatus)args[4]; numRestrictedObjects = (int)args[5];
                return result?.OfType<IExplorerObject>().ToList() ?? new List<IExplorerObject>();
            }
            var simple = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
            List<IExplorerObject> all = (simple?.Invoke(provider, new object[] { searchData }) as IEnumerable)?.OfType<IExplorerObject>().ToList() ?? new List<IExplorerObject>();
            totalRowCount = all.Count;
            return all;
        }
    }

    /// <summary>Searches the objects of one custom object class through its object type.</summary>
    public class LinkSearchProvider : ISearchProvider
    {
        public LinkSearchProvider(ISearchProvider objectType, string entityClassId) { ObjectType = objectType; EntityClassId = entityClassId; }
        public ISearchProvider ObjectType { get; }
        public string EntityClassId { get; }

        public IList<IExplorerObject> Search(SearchData searchData, GridPageController.PageContext context, out string resultBookmark, out int totalRowCount,
            out ReqCurrency.IndexingStatus indexingStatus, out int numRestrictedObjects)
            => ObjectType.Search(searchData, context, out resultBookmark, out totalRowCount, out indexingStatus, out numRestrictedObjects);
    }

    public enum SaveType { App, User }

    /// <summary>A saved search (a leaf node of the saved-search tree, dragged to move it).</summary>
    public class SaveSearchObject : IExplorerTreenode, IDragDropExplorerObject
    {
        public SaveSearchFolderGroup Parent { get; set; }
        string IExplorerTreenode.DisplayName => DisplayName;
        public string HelpContext => "SavedSearch";
        public bool HasChildren => false;
        public bool SortChildren => false;
        public IExplorerDropHandler DropHandler => null;
        public bool DragSource => true;
        public IExplorerTreenode GetParent() => Parent;
        public ArrayList GetChildren() => new ArrayList();
        public ArrayList GetChildHierarchy() => new ArrayList();
        public ArrayList GetContainedObjects() => new ArrayList();

        public const string DefaultViewNameValue = "Default View";
        public static string DefaultViewName => DefaultViewNameValue;

        public SaveSearchObject() { }
        public SaveSearchObject(string displayName, SearchParameters parameters) { DisplayName = displayName; SearchParameters = parameters; }

        public string DisplayName { get; set; }
        public SearchParameters SearchParameters { get; set; }
        public string Name => DisplayName;
        public object ContainedObject => SearchParameters;
        public ReqCurrency.ImageInfo GetImage() => FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Document);
        public void RefreshState() { }
        public override string ToString() => DisplayName;
    }

    public class SaveSearchObjectLocal : SaveSearchObject { }
    public class SaveSearchObjectRemote : SaveSearchObject { }

    /// <summary>A group (folder) of saved searches: its groups and searches are its nodes; the plug-in gives its drop handler.</summary>
    public class SaveSearchFolderGroup : IExplorerTreenode
    {
        public static Func<SaveSearchFolderGroup, IExplorerDropHandler> GetDropHandler;

        public SaveSearchFolderGroup(string name, SaveSearchFolderGroup parent) { Name = name; Parent = parent; }
        public long Id { get; set; }
        public string Name { get; set; }
        public SaveSearchFolderGroup Parent { get; set; }
        public List<SaveSearchFolderGroup> Groups { get; } = new List<SaveSearchFolderGroup>();
        public List<SaveSearchObject> Searches { get; } = new List<SaveSearchObject>();
        public string DisplayName => Name;
        public string HelpContext => "SavedSearch";
        public object ContainedObject => this;
        public bool HasChildren => Groups.Count + Searches.Count > 0;
        public bool SortChildren => true;
        public IExplorerDropHandler DropHandler => GetDropHandler?.Invoke(this);
        public ReqCurrency.ImageInfo GetImage() => FrameworkImages.GetImageInfo(FrameworkImages.ImageIds16.Folder);
        public void RefreshState() { }
        public IExplorerTreenode GetParent() => Parent;
        public ArrayList GetChildren() => new ArrayList(Groups.Cast<object>().Concat(Searches).ToList());
        public ArrayList GetChildHierarchy() => GetChildren();
        public ArrayList GetContainedObjects() => new ArrayList(Searches);
        public override string ToString() => Name;
    }

    public class SaveSearchFolder : SaveSearchFolderGroup
    {
        public SaveSearchFolder(string name, Type explorerObjectType) : base(name, null) { ExplorerObjectType = explorerObjectType; }
        public Type ExplorerObjectType { get; }
        public static IExplorerTreenode CreateSearchNode(Type explorerObjectType) => new SaveSearchFolder("Saved Searches", explorerObjectType);
    }

    /// <summary>Saved searches: a tree of groups and searches (the user's own, or those shared with all users), kept in memory.</summary>
    public class SaveSearchManager
    {
        public SaveSearchManager() : this("Shared Saved Searches") { }
        protected SaveSearchManager(string rootName) { Root = new SaveSearchFolderGroup(rootName, null); }
        public SaveSearchFolderGroup Root { get; }
        public static bool IsActiveUserAdministrator => true;

        public static string GetSavedSearhCntxtName(string subTypeName) => "SavedSearch " + subTypeName;
        public static bool IsLocalBrunch(IExplorerTreenode node) => TopOf(node) == ExplorerApp.Instance?.SaveSearchMgrLocal?.Root;
        public static bool IsRemoteBrunch(IExplorerTreenode node) => TopOf(node) == ExplorerApp.Instance?.SaveSearchMgrRemote?.Root;
        public static bool PromptToReplace(string title)
            => MessageBox.Show(ExplorerApp.Application?.ExplorerForm, "Replace the existing item?", title, MessageBoxButtons.YesNo) == DialogResult.Yes;

        private static IExplorerTreenode TopOf(IExplorerTreenode n) { while (n?.GetParent() != null) n = n.GetParent(); return n; }

        public virtual void Load() { }

        public void StoreSearch(string displayName, SearchParameters parameters, bool replace)
        {
            SaveSearchObject existing = Root.Searches.FirstOrDefault(s => s.DisplayName == displayName);
            if (existing != null) { if (!replace) return; Root.Searches.Remove(existing); }
            Root.Searches.Add(this is SaveSearchManagerLocal ? new SaveSearchObjectLocal { DisplayName = displayName, SearchParameters = parameters, Parent = Root }
                                                          : (SaveSearchObject)new SaveSearchObjectRemote { DisplayName = displayName, SearchParameters = parameters, Parent = Root });
        }

        public bool CheckDuplicates(IExplorerObject source)
            => source is SaveSearchFolderGroup g && Root.Groups.Count(x => x.Name == g.Name) > 1;

        public bool IsParentForNode(IExplorerObject parent, IExplorerObject child) => (child as IExplorerTreenode)?.GetParent() == parent || (parent as SaveSearchFolderGroup)?.Searches.Contains(child as SaveSearchObject) == true;

        public bool IsChildInParentTree(IExplorerTreenode parent, SaveSearchFolderGroup child)
        {
            for (IExplorerTreenode p = parent; p != null; p = p.GetParent()) if (p == child) return true;
            return false;
        }

        public void Delete(IExplorerObject source)
        {
            if (source is SaveSearchFolderGroup g) g.Parent?.Groups.Remove(g);
            if (source is SaveSearchObject s) RemoveSearch(Root, s);
        }

        public void Move(IExplorerObject target, IExplorerObject source)
        {
            if (target is SaveSearchFolderGroup tg && source is SaveSearchObject so) { RemoveSearch(Root, so); tg.Searches.Add(so); so.Parent = tg; return; }
            if (target is SaveSearchFolderGroup t && source is SaveSearchFolderGroup s && !IsChildInParentTree(t, s))
            {
                s.Parent?.Groups.Remove(s);
                s.Parent = t;
                t.Groups.Add(s);
            }
        }

        public void DropNodeTo(IExplorerObject target, IExplorerObject source) => Move(target, source);

        private static bool RemoveSearch(SaveSearchFolderGroup g, SaveSearchObject s) => g.Searches.Remove(s) || g.Groups.Any(c => RemoveSearch(c, s));
    }

    public class SaveSearchManagerLocal : SaveSearchManager
    {
        public SaveSearchManagerLocal() : base("My Saved Searches") { }
        public void Load(bool refresh) => Load();
    }

    public class SavedSearchEventArgs : EventArgs
    {
        public SavedSearchEventArgs(SaveSearchObject savedSearch) { SavedSearch = savedSearch; }
        public SaveSearchObject SavedSearch { get; }
    }

    /// <summary>The saved searches list control.</summary>
    public class ExplorerSavedSearchesControl : UserControl
    {
        public delegate void SavedSearchEventHandler(object sender, SavedSearchEventArgs e);
        private readonly ListBox m_list = new ListBox { Dock = DockStyle.Fill };

        public ExplorerSavedSearchesControl()
        {
            Controls.Add(m_list);
            m_list.SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, new SavedSearchEventArgs(m_list.SelectedItem as SaveSearchObject));
        }

        public bool ShowAddGroupButton { get; set; }
        public event SavedSearchEventHandler SelectionChanged;

        public void OnReloadedSavedSearches(object sender, EventArgs e)
        {
            m_list.Items.Clear();
            foreach (SaveSearchObject s in ExplorerApp.Instance?.SaveSearchMgrLocal?.Root.Searches ?? new List<SaveSearchObject>()) m_list.Items.Add(s);
        }
    }

    /// <summary>Shortcuts (favourites) to folders and objects.</summary>
    public class ShortcutMgr
    {
        public class Shortcut : ShortcutNode
        {
            public Shortcut() : base(null) { }
            public Shortcut(object container, object target) : base(null)
            {
                Container = container; Target = target;
                NavigationContext = new LocationContext(container as IExplorerObject);
                if (target is IExplorerObject t) ViewContext = new LocationContext(t);
            }

            public object Container { get; }
            public object Target { get; }
            public new string Name => (Target as IExplorerObject)?.Name ?? (Container as IExplorerObject)?.Name ?? Container?.ToString();
            public bool IsDistributed { get; set; }
            public bool IsBroken => Container == null && Target == null;
            public LocationContext NavigationContext { get; set; }
            public LocationContext ViewContext { get; set; }
            public void RefreshState() { (Container as IExplorerObject)?.RefreshState(); }

            /// <summary>Shows the shortcut's folder in the main window and selects its target there; false when neither could be shown.</summary>
            public bool Select(SetSelectionCallback callback, bool openTarget = false)
            {
                ExplorerForm form = ExplorerApp.Application?.ExplorerForm;
                if (Container is IExplorerObject c) form?.NavigationControl.SetSelection(c, null);
                IExplorerObject t = Target as IExplorerObject;
                if (t != null && !(form?.SelectInFolder(t) ?? false)) (form?.ViewControl as IExplorerControl)?.SetSelection(t, null);
                bool ok = t != null || Container != null;
                callback?.Invoke(ok);
                return ok;
            }
            public override string ToString() => Name;
        }

        public class ShortcutNode
        {
            private readonly Shortcut m_shortcut;
            public ShortcutNode(Shortcut shortcut) { m_shortcut = shortcut; }
            /// <summary>The shortcut the node holds (a shortcut is its own node).</summary>
            public Shortcut Shortcut => m_shortcut ?? this as Shortcut;
            public string Name => Shortcut?.Name;
        }

        public class ShortcutGroup : ShortcutNode
        {
            public ShortcutGroup(string name) : base(null) { GroupName = name; }
            public string GroupName { get; }
            public List<ShortcutNode> Children { get; } = new List<ShortcutNode>();
        }

        public ShortcutGroup Root { get; } = new ShortcutGroup("Shortcuts");
        public bool HasAdminPermission => true;
        public bool RaiseFileWatcherEvent { get; set; }
        public event EventHandler Changed;

        public void AddShortcutNode(ShortcutNode node) { Root.Children.Add(node); Save(); Changed?.Invoke(this, EventArgs.Empty); }
        public void RemoveShortcutNode(ShortcutGroup parent, ShortcutNode node) { (parent ?? Root).Children.Remove(node); Save(); Changed?.Invoke(this, EventArgs.Empty); }
        public void UpdateShortcutNode(ShortcutGroup parent, ShortcutNode node) { Save(); Changed?.Invoke(this, EventArgs.Empty); }
        public void Reset(SaveType type) => Root.Children.Clear();

        /// <summary>The personal shortcuts are kept in the user's settings folder beside the preferences file; the shared ones the server keeps.</summary>
        static string FilePath => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DocumentClient", "Shortcuts.txt");
        const string SharedSetting = "Explorer.SharedShortcuts";
        static Stubs.Server.ServerStore Store => Stubs.Server.ServerStore.Instance;

        /// <summary>Reads the kept shortcuts again (those whose folder, file or object is gone are left out); signed out, there are none until Sign In reads them.</summary>
        public void Load()
        {
            Root.Children.Clear();
            if (Connectivity.Application.VaultBase.VaultExplorerAppBase.Instance?.ActiveVault == null) { Changed?.Invoke(this, EventArgs.Empty); return; }
            string personal = System.IO.File.Exists(FilePath) ? System.IO.File.ReadAllText(FilePath) : "";
            foreach (var (text, shared) in new[] { (personal, false), (Store.GetSetting(SharedSetting, ""), true) })
                foreach (string[] line in text.Split('\n').Select(l => l.Split('\t')).Where(l => l.Length == 2))
                {
                    object container = Resolve(line[0]), target = Resolve(line[1]);
                    if (container != null && (target != null || line[1] == "")) Root.Children.Add(new Shortcut(container, target) { IsDistributed = shared });
                }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        void Save()
        {
            string Lines(bool shared) => string.Join("\n", Root.Children.Select(n => n.Shortcut).Where(sc => sc != null && sc.IsDistributed == shared).Select(sc => Ref(sc.Container) + "\t" + Ref(sc.Target)));
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath));
            System.IO.File.WriteAllText(FilePath, Lines(false));
            Store.SetSetting(SharedSetting, Lines(true));
        }

        /// <summary>A shortcut's folder, file or custom object (or its class) as kind and server path.</summary>
        static string Ref(object o)
        {
            switch ((o as IExplorerObject)?.ContainedObject ?? o)
            {
                case File f: return "file:" + Store.FilePath(f.MasterId);
                case Folder d: return "folder:" + Store.FolderPath(d.Id);
                case CustomEntity c: return "object:" + Store.EntityClasses[c.Rec.ClassId].Name + "/" + c.Name;
                case Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass ec: return "class:" + ec.Id;
                default: return "";
            }
        }

        /// <summary>The explorer object a kept reference names now, as the plug-in shows it; null when it is gone.</summary>
        static object Resolve(string text)
        {
            string kind = text.Split(':')[0], path = text.Substring(kind.Length + (text.Length > kind.Length ? 1 : 0));
            Services.EntityToExplorerObjectService converter = Connectivity.Common.CommonApp.Instance?.Services.Get<Services.EntityToExplorerObjectService>();
            switch (kind)
            {
                case "folder": return Store.FindFolderByPath(path) is Stubs.Server.FolderRec d ? Wrap.Folder(d) : null;
                case "file": return Store.FindFileByPath(path) is Stubs.Server.FileRec f ? converter?.GetExplorerObject(Wrap.File(f)) : null;
                case "object":
                    Stubs.Server.CustomEntityRec c = Store.CustomEntities.Values.FirstOrDefault(e => Store.EntityClasses[e.ClassId].Name + "/" + e.Name == path);
                    return c == null ? null : converter?.GetExplorerObject(Wrap.CustomEntity(c));
                case "class":
                    // The class's node as the plug-in makes it (its cache knows the node type registered for the class).
                    var entityClass = Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection?.ConfigurationManager.GetEntityClass(path);
                    object cache = RegisterUtil.PluginType("CustomEntityTypeCache")?.GetProperty("Instance").GetValue(null);
                    return entityClass == null ? null : cache?.GetType().GetMethod("CreateCustomEntityMasterInstance").Invoke(cache, new object[] { entityClass });
                default: return null;
            }
        }
    }

    public class ShortcutData
    {
        public ShortcutData(ShortcutMgr.ShortcutGroup parent, ShortcutMgr.ShortcutNode node) { ShortcutParent = parent; ShortcutNode = node; }
        public ShortcutMgr.ShortcutGroup ShortcutParent { get; }
        public ShortcutMgr.ShortcutNode ShortcutNode { get; }
        public ShortcutMgr.Shortcut Shortcut => ShortcutNode?.Shortcut;
        public bool IsShortcut => ShortcutNode?.Shortcut != null;
    }

    /// <summary>The shortcuts panel for some object types.</summary>
    public class ExplorerShortcutControl : UserControl
    {
        private readonly ListBox m_list = new ListBox { Dock = DockStyle.Fill };

        public ExplorerShortcutControl(Type type) : this(new[] { type }) { }
        public ExplorerShortcutControl(Type[] types)
        {
            Types = types;
            Controls.Add(m_list);
            m_list.Click += OnClick;
            EventHandler reload = (s, e) => Reload();
            ExplorerApp.ShortcutMgr.Changed += reload;
            Disposed += (s, e) => ExplorerApp.ShortcutMgr.Changed -= reload;
            Reload();
        }

        public Type[] Types { get; }
        public bool ShowAddGroupButton { get; set; }
        public object SelectShortcut { get; set; }

        public static DialogResult DisplayShortcutDeletedPrompt()
            => MessageBox.Show(ExplorerApp.Application?.ExplorerForm, "The shortcut's target no longer exists. Delete the shortcut?", "Shortcut", MessageBoxButtons.YesNo);

        /// <summary>The shortcuts to objects of the control's types, shared ones marked.</summary>
        private void Reload()
        {
            m_list.Items.Clear();
            foreach (ShortcutMgr.Shortcut sc in ExplorerApp.ShortcutMgr.Root.Children.Select(n => n.Shortcut).Where(sc => sc != null && Types.Any(t => t.IsInstanceOfType(sc.Container))))
                m_list.Items.Add(new ListItem(sc, sc.IsDistributed ? sc.Name + " (shared)" : sc.Name));
        }

        /// <summary>Clicking a shortcut shows its folder and selects its target.</summary>
        private void OnClick(object sender, EventArgs e)
        {
            if (!(m_list.SelectedItem is ListItem item)) return;
            ShortcutData data = new ShortcutData(ExplorerApp.ShortcutMgr.Root, item.Shortcut);
            if (SelectShortcut is Action<ShortcutData> select) select(data);
            else item.Shortcut.Select(null);
        }

        private class ListItem
        {
            public ListItem(ShortcutMgr.Shortcut shortcut, string text) { Shortcut = shortcut; Text = text; }
            public ShortcutMgr.Shortcut Shortcut { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }
    }

    public class ExplorerShortcutControlStandAlone : ExplorerShortcutControl
    {
        public ExplorerShortcutControlStandAlone(Type[] types) : base(types) { }
    }

    /// <summary>A snapshot of a data model's values (for diagnostics).</summary>
    public class SnapshotBucket
    {
        public List<KeyValuePair<string, string>> Values { get; } = new List<KeyValuePair<string, string>>();
        public void AddValue(string name, string value) => Values.Add(new KeyValuePair<string, string>(name, value));
    }

    public interface IXmlSnapshotProvider
    {
        void TakeSnapshot(SnapshotBucket bucket);
    }

    public interface IExplorerDataModel { }

    /// <summary>Performs a tree operation (rename, new folder) on a tree node.</summary>
    public interface IExplorerTreeViewCommands
    {
        bool ExecuteCommand(Connectivity.Proxies.Utils.TreeOperation operation, object[] paramList);
        bool HasCommand(Connectivity.Proxies.Utils.TreeOperation operation, ref int location, ref bool beginGroup);
    }

    /// <summary>The object of the vertical (property) grid.</summary>
    public class VerticalGridBoundObject
    {
        public VerticalGridBoundObject(IExplorerObject boundObject) { BoundObject = boundObject; }
        public IExplorerObject BoundObject { get; }
        public List<ReqCurrency.PropertyValue> PropertyValues { get; } = new List<ReqCurrency.PropertyValue>();
        public ReqCurrency.PropertyValue ThumbnailProperty { get; set; }
        public Dictionary<ReqCurrency.PropertyDefinition, Connectivity.Explorer.Foundation.ComplianceFailures> Failures { get; set; }
    }

    /// <summary>The docked property grid: shows the bound objects of the selection.</summary>
    public class VerticalGridManager
    {
        public enum ReasonForUpdate { SelectionChanged, DataChanged, Refresh }
        public bool IsReadOnly { get; set; }
        public List<object> Selections { get; } = new List<object>();
        public void LoadSelections(object source, List<object> selections, ReasonForUpdate reason)
        {
            Selections.Clear();
            if (selections != null) Selections.AddRange(selections);
        }
    }

    /// <summary>Gives the properties panel the bound object of a selected object, loads its values, and edits them.</summary>
    public interface IVerticalGridProvider
    {
        VerticalGridBoundObject GetBoundObject(object explorerObject);
        void BulkLoadPropertyValues(IList<VerticalGridBoundObject> boundObjects, List<string> propertiesToIgnore, int maxObjectsPerRequest);
        bool CanEditProperties(IList<VerticalGridBoundObject> boundObjects);
        void EditProperties(IList<VerticalGridBoundObject> boundObjects, List<ReqCurrency.PropertyDefinition> specificProperties);
    }

    /// <summary>Converts request-layer entities to explorer objects, by entity class id.</summary>
    public class EntityToExplorerObjectServiceBase { }

    /// <summary>Resolves object addresses (URIs) of an object type.</summary>
    public interface IObjectResolver { }
    public interface IAnySearchIconMappings { }

    /// <summary>The object type that searches across every type.</summary>
    public class AnyObjectType : IExplorerObjectType
    {
        public AnyObjectType() : this(false) { }
        public AnyObjectType(bool allProperties) { AllProperties = allProperties; MultiPropertyProvider = new MultiPropertyProvider(typeof(IExplorerObject)); }

        public bool AllProperties { get; }
        public MultiPropertyProvider MultiPropertyProvider { get; set; }
        public override Type Type => typeof(IExplorerObject);

        /// <summary>Fills the multi provider with the registered providers.</summary>
        public void LoadProviders(bool all)
        {
            MultiPropertyProvider.Providers.Clear();
            foreach (PropertyProvider p in ExplorerApp.PropertyManager.GetProvidersForSearchAny(all)) MultiPropertyProvider.Providers.Add(p);
        }
    }

    /// <summary>A constraint on a property (required, length, range).</summary>
    public class PropertyConstraint
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public object Argument { get; set; }
    }

    /// <summary>Base of the export option caches (PDF, STEP): the "create enabled" switch, read and written through the options manager the subclass picks in Reload.</summary>
    public class BaseAdministrationCache
    {
        protected Connectivity.ClientShared.Doc.API.BASE.BaseOptionsManager m_publishOptionsMgr;
        private bool m_loaded;

        /// <summary>Re-reads the options; subclasses choose m_publishOptionsMgr first, then call this.</summary>
        protected virtual void Reload()
        {
            m_publishOptionsMgr?.Reset(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection);
            m_publishOptionsMgr?.RetrieveOptions();
            m_loaded = true;
        }

        public void Initialize() => Reload();

        public bool IsCreateEnabled(bool refresh)
        {
            if (refresh || !m_loaded) Reload();
            return m_publishOptionsMgr?.IsCreateEnabled ?? false;
        }

        public bool UpdateCreateEnabledOption(bool enabled)
        {
            if (!m_loaded) Reload();
            if (m_publishOptionsMgr == null) return false;
            m_publishOptionsMgr.SetCreateEnabled(enabled);
            m_publishOptionsMgr.Save();
            return true;
        }
    }


    /// <summary>Orders file versions so parents come before their children.</summary>
    public class FileVersionParentDependencyComparer : IComparer, IComparer<FileVersion>
    {
        public int Compare(object x, object y) => Compare(x as FileVersion, y as FileVersion);
        public int Compare(FileVersion x, FileVersion y)
        {
            if (x == null || y == null) return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            var store = Stubs.Server.ServerStore.Instance;
            if (store.ChildrenOf(x.Id).Any(d => d.ChildVersionId == y.Id)) return -1;
            if (store.ChildrenOf(y.Id).Any(d => d.ChildVersionId == x.Id)) return 1;
            return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>An automation request to a handler (open an object by id).</summary>
    public class AutomationOperation
    {
        public AutomationOperation(string handlerName, string objectId) { HandlerName = handlerName; ObjectID = objectId; }
        public string HandlerName { get; }
        public string ObjectID { get; }
    }

    public interface IAutomationHandler
    {
        void Execute(AutomationOperation operation);
    }

    /// <summary>Automation handlers by name.</summary>
    public static class AutomationOperations
    {
        private static readonly Dictionary<string, IAutomationHandler> s_handlers = new Dictionary<string, IAutomationHandler>();
        public static void RegisterHandler(string name, IAutomationHandler handler) { lock (s_handlers) s_handlers[name] = handler; }
        public static bool Execute(AutomationOperation op)
        {
            IAutomationHandler h;
            lock (s_handlers) s_handlers.TryGetValue(op.HandlerName, out h);
            h?.Execute(op);
            return h != null;
        }
    }

    /// <summary>Setting: edit the item after assigning it.</summary>
    public static class ExplorerEditItemAfterAssignItemDialogOptions
    {
        public static bool Setting { get => ExplorerApp.GlobalPreferences.Get("Explorer Options", "EditItemAfterAssign", false); set => ExplorerApp.GlobalPreferences.Set("Explorer Options", "EditItemAfterAssign", value); }
    }

    public static class ExplorerEditItemAfterUpdateItemDialogOptions
    {
        public static bool Setting { get => ExplorerApp.GlobalPreferences.Get("Explorer Options", "EditItemAfterUpdate", false); set => ExplorerApp.GlobalPreferences.Set("Explorer Options", "EditItemAfterUpdate", value); }
    }

    public static class ExplorerFileViewerDialogOptions
    {
        public static Connectivity.Request.Vault.Request.InventorProjectFile.ExplorerFileViewerTypes Setting
        {
            get => ExplorerApp.GlobalPreferences.Get("Explorer Options", "FileViewer", default(Connectivity.Request.Vault.Request.InventorProjectFile.ExplorerFileViewerTypes));
            set => ExplorerApp.GlobalPreferences.Set("Explorer Options", "FileViewer", value);
        }
    }
}

namespace Connectivity.Explorer.Framework.Utils
{
    /// <summary>A tree list without node images.</summary>
    public class TreeListViewWithoutImages : DevExpress.XtraTreeList.TreeList
    {
        /// <summary>The checked nodes, depth first.</summary>
        public new List<DevExpress.XtraTreeList.Nodes.TreeListNode> GetAllCheckedNodes()
        {
            List<DevExpress.XtraTreeList.Nodes.TreeListNode> result = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>();
            void Walk(IEnumerable nodes) { foreach (DevExpress.XtraTreeList.Nodes.TreeListNode n in nodes) { if (n.Checked) result.Add(n); Walk(n.Nodes); } }
            Walk(Nodes);
            return result;
        }
    }
}

namespace Connectivity.Explorer.Framework.Services
{
    using Connectivity.Explorer.Framework;

    /// <summary>Turns request-layer entities into explorer objects with converters registered per entity class id.</summary>
    public class EntityToExplorerObjectService
    {
        private readonly Dictionary<string, Func<ReqCurrency.IEntity, IExplorerObject>> m_converters = new Dictionary<string, Func<ReqCurrency.IEntity, IExplorerObject>>();

        public void RegisterConverter(string entityClassId, Func<ReqCurrency.IEntity, IExplorerObject> converter) => m_converters[entityClassId] = converter;

        public IExplorerObject GetExplorerObject(ReqCurrency.IEntity entity)
        {
            if (entity == null) return null;
            string cls = entity is File || entity is FileVersion ? "FILE" : entity is Folder ? "FLDR" : "CUSTENT";
            if (m_converters.TryGetValue(cls, out var converter)) { IExplorerObject r = converter(entity); if (r != null) return r; }
            if (entity is IExplorerObject eo) return eo;
            foreach (var c in m_converters.Values) { IExplorerObject r = c(entity); if (r != null) return r; }
            return null;
        }
    }

    /// <summary>Operations on custom objects, registered per entity class.</summary>
    public class CustomEntityEntityOperationService { }

    /// <summary>Request: add the operation service for an entity class.</summary>
    public class AddEntityOperationServiceExtension : Connectivity.Request.Foundation.IRequest
    {
        public static Dictionary<string, CustomEntityEntityOperationService> Registered { get; } = new Dictionary<string, CustomEntityEntityOperationService>();
        public AddEntityOperationServiceExtension(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, string entityClassId, CustomEntityEntityOperationService service)
        { EntityClassId = entityClassId; Service = service; }
        public string EntityClassId { get; }
        public CustomEntityEntityOperationService Service { get; }
        public void Execute() { lock (Registered) Registered[EntityClassId] = Service; }
    }

    public class RemoveEntityOperationServiceExtension : Connectivity.Request.Foundation.IRequest
    {
        public RemoveEntityOperationServiceExtension(string entityClassId) { EntityClassId = entityClassId; }
        public string EntityClassId { get; }
        public void Execute() { lock (AddEntityOperationServiceExtension.Registered) AddEntityOperationServiceExtension.Registered.Remove(EntityClassId); }
    }
}
