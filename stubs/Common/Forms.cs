// Stand-in for the shared client forms and views: option dialogs on a property grid, the select dialogs' sidebar, image lists, previous-version picker, view customizing, thumbnails, edit results, reference-id filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Server;

namespace Connectivity.ClientShared.Doc.Presentation.API.Dialogs
{
    /// <summary>The outcome of editing one property of one entity.</summary>
    public class Result
    {
        public Result(string entityName, string propertyName, bool success, object oldValue, object newValue, string message)
        { EntityName = entityName; PropertyName = propertyName; Success = success; OldValue = oldValue; NewValue = newValue; Message = message; }
        public string EntityName { get; }
        public string PropertyName { get; }
        public bool Success { get; }
        public object OldValue { get; }
        public object NewValue { get; }
        public string Message { get; }
        public override string ToString() => $"{EntityName}: {PropertyName} {Message}";
    }

    /// <summary>A dialog editing option objects on a property grid; OK keeps the changes (the caller's save runs), Cancel restores them.</summary>
    public class OptionsGridForm : Form
    {
        private readonly PropertyGrid m_grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = true };
        private readonly ComboBox m_pages = new ComboBox { Name = "m_pages", Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly List<object> m_options;
        private readonly Dictionary<object, Dictionary<System.Reflection.PropertyInfo, object>> m_saved = new Dictionary<object, Dictionary<System.Reflection.PropertyInfo, object>>();
        protected readonly Panel Buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
        private readonly Action m_save;

        public OptionsGridForm(string title, IEnumerable<object> options, Action save)
        {
            Text = title;
            m_save = save;
            m_options = options.Where(o => o != null).ToList();
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false; ShowInTaskbar = false;
            ClientSize = new Size(460, 420);
            // The bottom-right anchors count from the panel's width when the buttons are added: the form's.
            Buttons.Width = ClientSize.Width;
            var ok = new Button { Name = "m_okButton", Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26), Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Location = new Point(ClientSize.Width - 178, 7) };
            var cancel = new Button { Name = "m_cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(80, 26), Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Location = new Point(ClientSize.Width - 92, 7) };
            Buttons.Controls.Add(ok); Buttons.Controls.Add(cancel);
            AcceptButton = ok; CancelButton = cancel;
            Controls.Add(m_grid); Controls.Add(Buttons);
            if (m_options.Count > 1) { Controls.Add(m_pages); m_pages.Items.AddRange(m_options.ToArray()); m_pages.SelectedIndexChanged += (s, e) => m_grid.SelectedObject = m_pages.SelectedItem; }
            foreach (object o in m_options)
                m_saved[o] = o.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToDictionary(p => p, p => p.GetValue(o));
            if (m_options.Count > 0) { m_grid.SelectedObject = m_options[0]; if (m_options.Count > 1) m_pages.SelectedIndex = 0; }
        }

        public IList<object> Options => m_options;

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK) m_save?.Invoke();
            else foreach (var kv in m_saved) foreach (var p in kv.Value) p.Key.SetValue(kv.Key, p.Value);
            base.OnFormClosed(e);
        }
    }

    public class PdfOptionsForm : OptionsGridForm
    {
        public PdfOptionsForm() : this(Connectivity.ClientShared.Doc.API.PDF.PdfOptionsManager.Instance) { }
        private PdfOptionsForm(Connectivity.ClientShared.Doc.API.BASE.BaseOptionsManager m) : base("PDF Options", m.RetrieveOptions(), m.Save) { }
    }

    public class StepOptionsForm : OptionsGridForm
    {
        public StepOptionsForm() : this(Connectivity.ClientShared.Doc.API.STEP.StepOptionsManager.Instance) { }
        private StepOptionsForm(Connectivity.ClientShared.Doc.API.BASE.BaseOptionsManager m) : base("STEP Options", m.RetrieveOptions(), m.Save) { }
    }

    /// <summary>DXF options; "Browse..." asks the owner (OpenSelectVaultPath) for the vault path of the configuration file.</summary>
    public class DxfOptionsForm : OptionsGridForm
    {
        public DxfOptionsForm() : this(Connectivity.ClientShared.Doc.API.DXF.DxfOptionsManager.Instance) { }

        private DxfOptionsForm(Connectivity.ClientShared.Doc.API.BASE.BaseOptionsManager m) : base("DXF Options", m.RetrieveOptions(), m.Save)
        {
            var browse = new Button { Text = "Configuration file...", AutoSize = true, Location = new Point(8, 7) };
            browse.Click += (s, e) =>
            {
                string path = OpenSelectVaultPath?.Invoke();
                var general = Options.OfType<Connectivity.ClientShared.Doc.API.DXF.DxfGeneralOption>().FirstOrDefault();
                if (!string.IsNullOrEmpty(path) && general != null) { general.ConfigurationFile = path; Refresh(); }
            };
            Buttons.Controls.Add(browse);
        }

        public event Func<string> OpenSelectVaultPath;
    }

    /// <summary>Edits which vault property fills each revision block column.</summary>
    public class ConfigRevisionBlockForm : Form
    {
        private readonly Connectivity.ClientShared.Doc.API.RevisionBlock.OptionsManager m_manager;
        private readonly DataGridView m_grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public ConfigRevisionBlockForm(Connectivity.ClientShared.Doc.API.RevisionBlock.OptionsManager manager)
        {
            m_manager = manager;
            Text = "Revision Block";
            StartPosition = FormStartPosition.CenterParent; ShowInTaskbar = false; MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(480, 360);
            m_grid.Columns.Add("Header", "Column"); m_grid.Columns.Add("Property", "Property");
            foreach (var kv in manager.ColumnMap) m_grid.Rows.Add(kv.Key, kv.Value);
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26), Location = new Point(ClientSize.Width - 178, 7), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(80, 26), Location = new Point(ClientSize.Width - 92, 7), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            buttons.Controls.Add(ok); buttons.Controls.Add(cancel);
            AcceptButton = ok; CancelButton = cancel;
            Controls.Add(m_grid); Controls.Add(buttons);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                m_manager.ColumnMap.Clear();
                foreach (DataGridViewRow row in m_grid.Rows)
                {
                    string header = row.Cells[0].Value as string;
                    if (!row.IsNewRow && !string.IsNullOrWhiteSpace(header)) m_manager.ColumnMap[header.Trim()] = (row.Cells[1].Value as string ?? string.Empty).Trim();
                }
                m_manager.Save(null);
            }
            base.OnFormClosed(e);
        }
    }
}

namespace Connectivity.ClientShared.Doc.Presentation.API
{
    /// <summary>
    /// The sidebar of the select dialogs: hosts the view model it is given, drawn with plain controls: the search box with its Search and
    /// Save Search buttons. (The saved searches pane is left out: running a saved search needs the WPF dispatcher, which Mono lacks.)
    /// </summary>
    public class SelectDialogSidebarControl : UserControl
    {
        private object m_context;
        public SelectDialogSidebarControl() { Dock = DockStyle.Fill; MinimumSize = new Size(180, 0); }
        public event EventHandler CustomDataContextChanged;
        public object CustomDataContext
        {
            get { return m_context; }
            set { m_context = value; Build(value as WPF.ViewModel.SelectDialogSideBarControlViewModel); CustomDataContextChanged?.Invoke(this, EventArgs.Empty); }
        }

        private void Build(WPF.ViewModel.SelectDialogSideBarControlViewModel model)
        {
            Controls.Clear();
            if (model?.Search == null) return;
            TextBox text = new TextBox { Name = "m_searchText", Dock = DockStyle.Top };
            Button search = new Button { Name = "m_searchButton", Text = "Search", Dock = DockStyle.Top }, save = new Button { Name = "m_saveSearchButton", Text = "Save Search", Dock = DockStyle.Top };
            search.Click += (s, e) => { model.Search.SearchText = text.Text; model.Search.Search(); };
            save.Click += (s, e) => model.Search.SaveSearch();
            Controls.AddRange(new Control[] { save, search, text });
        }
    }
}

namespace Connectivity.ClientShared.Doc.Presentation.API.Utils
{
    /// <summary>Images of entity categories for the grids.</summary>
    public class CategoryImageList : Connectivity.Explorer.Framework.ExplorerImageList
    {
        private static CategoryImageList s_instance;
        public static CategoryImageList Instance() => s_instance ?? (s_instance = new CategoryImageList());
    }

    /// <summary>Images of lifecycle states for the grids.</summary>
    public class LifeCycleStateImageList : Connectivity.Explorer.Framework.ExplorerImageList
    {
        private static LifeCycleStateImageList s_instance;
        public static LifeCycleStateImageList Instance() => s_instance ?? (s_instance = new LifeCycleStateImageList());
    }
}

namespace Connectivity.Common
{
    /// <summary>A page of a paged dialog (wizard or tabbed options).</summary>
    public class Page : UserControl
    {
        public virtual bool OnLeave() => true;
        public virtual void OnEnter() { }
    }

    /// <summary>Thumbnails of file versions: the version's thumbnail property, the image itself for image files, else a drawn file icon.</summary>
    public class ThumbnailManager
    {
        private readonly Dictionary<long, Image> m_cache = new Dictionary<long, Image>();
        private static readonly string[] s_images = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>Reads the thumbnails of the versions into the cache.</summary>
        public void GetThumbnailProperties(IEnumerable<Connectivity.Services.Document.FileVersion> fileVersions)
        {
            foreach (var fv in fileVersions ?? Enumerable.Empty<Connectivity.Services.Document.FileVersion>())
                if (fv != null && !m_cache.ContainsKey(fv.Id)) m_cache[fv.Id] = Load(fv.Id);
        }

        public Image GetThumbnail(Connectivity.Services.Document.FileVersion fv)
        {
            if (fv == null) return null;
            if (!m_cache.TryGetValue(fv.Id, out Image img)) m_cache[fv.Id] = img = Load(fv.Id);
            return img;
        }

        /// <summary>Shows the version's thumbnail centred in the picture box (or clears it for null).</summary>
        public void DrawCenteredImage(PictureBox box, Connectivity.Services.Document.FileVersion fv)
        {
            if (box == null) return;
            box.SizeMode = PictureBoxSizeMode.CenterImage;
            if (fv == null) { box.Image = null; return; }
            Image img = GetThumbnail(fv) ?? Placeholder(fv.Name, box.ClientSize);
            if (img.Width > box.ClientSize.Width || img.Height > box.ClientSize.Height) box.SizeMode = PictureBoxSizeMode.Zoom;
            box.Image = img;
        }

        private static Image Load(long versionId)
        {
            lock (ServerStore.Instance.Sync)
            {
                if (!ServerStore.Instance.Versions.TryGetValue(versionId, out VersionRec v)) return null;
                PropDefRec thumb = ServerStore.Instance.FindPropDef("Thumbnail");
                byte[] bytes = thumb != null && v.Props.TryGetValue(thumb.Id, out object o) ? o as byte[] : null;
                if (bytes == null && s_images.Contains(Path.GetExtension(v.Name ?? string.Empty).ToLowerInvariant())) bytes = v.Content;
                if (bytes == null || bytes.Length == 0) return null;
                try { using (var m = new MemoryStream(bytes)) return new Bitmap(Image.FromStream(m)); }
                catch (ArgumentException) { return null; }
            }
        }

        private static Image Placeholder(string name, Size size)
        {
            int w = Math.Max(48, Math.Min(size.Width, 96)), h = Math.Max(48, Math.Min(size.Height, 96));
            var bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                var page = new Rectangle(w / 6, 2, w * 2 / 3, h - 4);
                g.FillRectangle(Brushes.White, page); g.DrawRectangle(Pens.Gray, page);
                string ext = Path.GetExtension(name ?? string.Empty).TrimStart('.').ToUpperInvariant();
                using (var f = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold))
                    TextRenderer.DrawText(g, ext, f, page, Color.DimGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            return bmp;
        }
    }
}

namespace Connectivity.Common.Windows
{
    /// <summary>Keeps the column widths of list views between uses, by key.</summary>
    public class ListViewColumnWidthManager
    {
        private static readonly Dictionary<string, int[]> s_widths = new Dictionary<string, int[]>();
        private readonly ListView m_list;
        private readonly string m_key;

        public ListViewColumnWidthManager(ListView list, string key)
        {
            m_list = list; m_key = key ?? list?.Name ?? string.Empty;
            Restore();
            if (m_list != null) m_list.ColumnWidthChanged += (s, e) => Save();
        }

        public void Restore()
        {
            if (m_list == null || !s_widths.TryGetValue(m_key, out int[] w)) return;
            for (int i = 0; i < Math.Min(w.Length, m_list.Columns.Count); i++) m_list.Columns[i].Width = w[i];
        }

        public void Save() { if (m_list != null) s_widths[m_key] = m_list.Columns.Cast<ColumnHeader>().Select(c => c.Width).ToArray(); }
    }

    /// <summary>Customizes a grid's view: shows the customizer's settings on a property grid; OK applies them.</summary>
    public class CustomizeViewForm : Form
    {
        public CustomizeViewForm(object customizer, object owner)
        {
            Customizer = customizer;
            Text = "Customize View";
            StartPosition = FormStartPosition.CenterParent; ShowInTaskbar = false; MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(420, 400);
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = customizer, ToolbarVisible = false };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26), Location = new Point(ClientSize.Width - 178, 7), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(80, 26), Location = new Point(ClientSize.Width - 92, 7), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            buttons.Controls.Add(ok); buttons.Controls.Add(cancel);
            AcceptButton = ok; CancelButton = cancel;
            Controls.Add(grid); Controls.Add(buttons);
        }

        public object Customizer { get; }
    }

    /// <summary>Lists the versions of a file; the one version ticked (ticking one unticks the others) is handed back as a download item (the plug-in's EnhancedHierarchyItem).</summary>
    public class GetPreviousVersionForm : Form
    {
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, CheckBoxes = true, FullRowSelect = true };
        private readonly Connectivity.Services.Document.FileVersion m_file;
        private readonly Connectivity.Services.Document.Folder m_folder;

        public GetPreviousVersionForm(Connectivity.Services.Document.FileVersion file, Connectivity.Services.Document.Folder parentFolder)
        {
            m_file = file; m_folder = parentFolder;
            Text = "Get Previous Version - " + file?.Name;
            StartPosition = FormStartPosition.CenterParent; ShowInTaskbar = false; MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(520, 320);
            m_list.Columns.Add("Version", 70); m_list.Columns.Add("Name", 160); m_list.Columns.Add("Checked in", 130); m_list.Columns.Add("Comment", 150);
            if (file != null)
                lock (ServerStore.Instance.Sync)
                    if (ServerStore.Instance.Files.TryGetValue(file.MasterId, out FileRec rec))
                        foreach (VersionRec v in Enumerable.Reverse(rec.Versions))
                            m_list.Items.Add(new ListViewItem(new[] { v.VersionNumber.ToString(), v.Name, v.CheckInDate.ToString("g"), v.Comment ?? string.Empty }) { Tag = v.Id, Checked = v.Id == file.Id });
            m_list.ItemChecked += (s, e) => { if (e.Item.Checked) foreach (ListViewItem other in m_list.CheckedItems.Cast<ListViewItem>().Where(i => i != e.Item).ToList()) other.Checked = false; };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(80, 26) };
            buttons.Controls.Add(cancel); buttons.Controls.Add(ok);
            AcceptButton = ok; CancelButton = cancel;
            Controls.Add(m_list); Controls.Add(buttons);
        }

        /// <summary>The ticked version as a download item (the plug-in's EnhancedHierarchyItem(string virtualPath, FileVersion)), each to its place in the working folder.</summary>
        public ArrayList SelectedFiles
        {
            get
            {
                var result = new ArrayList();
                Type itemType = Connectivity.Explorer.Framework.RegisterUtil.PluginType("EnhancedHierarchyItem");
                string folderPath = m_folder?.FullName ?? (m_file != null ? ServerStore.Instance.FolderPath(ServerStore.Instance.Files[m_file.MasterId].FolderId) : "$");
                string localFolder = Connectivity.Application.VaultBase.VaultExplorerAppBase.CurrentWorkingFolder.Retrieve(folderPath);
                foreach (ListViewItem item in m_list.CheckedItems)
                {
                    var fv = Connectivity.Services.Document.Wrap.Version((long)item.Tag);
                    object ehi = Activator.CreateInstance(itemType, folderPath.TrimEnd('/') + "/" + fv.Name, fv);
                    itemType.GetProperty("LocalPath").SetValue(ehi, System.IO.Path.Combine(localFolder, fv.Name));
                    result.Add(ehi);
                }
                return result;
            }
        }
    }
}

namespace ReferenceIdsGenerator
{
    /// <summary>Gives file references that lack one a reference id, and records failures.</summary>
    public static class FillReferences
    {
        public enum MigrateRefIdsResult { None, Succeeded, Failed, Cancelled }

        public class MigrateRefIdsThreadData
        {
            public Connectivity.Common.ICommonProgressReporter ProgressReporter { get; set; }
            public MigrateRefIdsResult Result { get; set; } = MigrateRefIdsResult.None;
            /// <summary>Per file: version number and the error met.</summary>
            public Dictionary<Connectivity.Services.Document.File, Dictionary<long, string>> FailedVersions { get; } = new Dictionary<Connectivity.Services.Document.File, Dictionary<long, string>>();
            public RestrictionList Restrictions { get; } = new RestrictionList();
            public int Processed { get; set; }
        }

        /// <summary>The restrictions met (what could not be done, and why).</summary>
        public class RestrictionList : List<Connectivity.Request.Common.Currency.RestrictionReasonPair>
        {
            public void Add(string restriction, string reason) => Add(new Connectivity.Request.Common.Currency.RestrictionReasonPair(restriction, reason));
        }

        /// <summary>Sets a reference id on each dependency that has none (or a failed one) and on its link on the server, reporting progress from start to end (fractions of 1).</summary>
        public static void FillReferenceData(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection,
            Dictionary<Connectivity.Services.Document.FileVersion, List<Connectivity.Services.Document.FileVersion.Dependency>> associations,
            double start, double end, MigrateRefIdsThreadData data)
        {
            int total = Math.Max(1, associations?.Count ?? 0), done = 0;
            foreach (var pair in associations ?? new Dictionary<Connectivity.Services.Document.FileVersion, List<Connectivity.Services.Document.FileVersion.Dependency>>())
            {
                if (data.ProgressReporter != null && data.ProgressReporter.CancellationPending) { data.Result = MigrateRefIdsResult.Cancelled; return; }
                foreach (var dep in pair.Value)
                {
                    try
                    {
                        if (dep.Child == null) throw new InvalidOperationException("The referenced file is missing.");
                        dep.RefId = Guid.NewGuid().ToString("N");
                        // The server keeps the id on the parent's link to the child's file.
                        var store = ServerStore.Instance;
                        var link = store.ChildrenOf(dep.Parent.Id, false).FirstOrDefault(d => store.FileOfVersion(d.ChildVersionId).MasterId == dep.Child.MasterId)
                            ?? throw new InvalidOperationException("The reference to " + dep.Child.Name + " is missing on the server.");
                        link.Source = dep.RefId;
                    }
                    catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException)
                    {
                        var file = pair.Key.File;
                        if (!data.FailedVersions.TryGetValue(file, out var map)) data.FailedVersions[file] = map = new Dictionary<long, string>();
                        map[pair.Key.VersionNumber] = map.TryGetValue(pair.Key.VersionNumber, out string prev) ? prev + "\n" + ex.Message : ex.Message;
                    }
                }
                done++; data.Processed++;
                int percent = (int)((start + (end - start) * done / total) * 100);
                data.ProgressReporter?.ReportProgress(percent, pair.Key.Name);
            }
            if (data.Result == MigrateRefIdsResult.None || data.Result == MigrateRefIdsResult.Succeeded)
                data.Result = data.FailedVersions.Count > 0 ? MigrateRefIdsResult.Failed : MigrateRefIdsResult.Succeeded;
        }
    }
}
