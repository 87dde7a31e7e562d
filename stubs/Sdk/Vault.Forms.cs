// Stand-in for the client SDK's vault dialogs on Windows Forms: acquire files (get / check out), select entities and folders, and their settings and results.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using MenuItem = Autodesk.DataManagement.Client.Framework.Forms.Currency.MenuItem;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.ViewModels;
using Autodesk.DataManagement.Client.Framework.Vault.Models;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Stubs.Server;
using WS = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings
{
    /// <summary>Hooks the caller gives the acquire dialog: may a file be checked out / downloaded.</summary>
    public class AcquireFileExtensibilityOptions
    {
        /// <summary>Asks whether a file may be checked out; a handler sets CanCheckoutFile to false to refuse.</summary>
        public class CanCheckoutFileEventArgs : EventArgs
        {
            public CanCheckoutFileEventArgs(FileIteration file) { FileIteration = file; }
            public FileIteration FileIteration { get; }
            public bool CanCheckoutFile { get; set; } = true;
        }

        public event EventHandler<CanCheckoutFileEventArgs> CanCheckoutFile;
        /// <summary>Answers whether a file may be downloaded (null: always).</summary>
        public Func<FileIteration, bool> OnCanDownload { get; set; }

        internal bool AllowsCheckout(object sender, FileIteration file)
        {
            var args = new CanCheckoutFileEventArgs(file);
            CanCheckoutFile?.Invoke(sender, args);
            return args.CanCheckoutFile;
        }
        internal bool AllowsDownload(FileIteration file) => OnCanDownload == null || OnCanDownload(file);
    }

    /// <summary>Acquire settings for the get / check-out dialog the user confirms.</summary>
    public class InteractiveAcquireFileSettings : AcquireFilesSettings
    {
        public InteractiveAcquireFileSettings(Connection connection, IntPtr parentWindow, string caption, bool allowCancel) : base(connection)
        {
            ParentWindow = parentWindow; Caption = caption; AllowCancel = allowCancel; DefaultAcquisitionOption = AcquisitionOption.DownloadAndCheckout; HistoricalMode = false;
            OptionsRelationshipGathering.FileRelationshipSettings.IncludeChildren = true;
        }
        public IntPtr ParentWindow { get; }
        public string Caption { get; }
        public bool AllowCancel { get; }
        public bool AllowLocalPathChanges { get; set; }
        public AcquireFileExtensibilityOptions OptionsExtensibility { get; } = new AcquireFileExtensibilityOptions();
    }

    /// <summary>Acquire settings run without asking (progress only).</summary>
    public class ProgressAcquireFilesSettings : AcquireFilesSettings
    {
        public ProgressAcquireFilesSettings(Connection connection, IntPtr parentWindow, string caption, bool allowCancel) : base(connection)
        {
            ParentWindow = parentWindow; Caption = caption; AllowCancel = allowCancel;
        }
        public IntPtr ParentWindow { get; }
        public string Caption { get; }
        public bool AllowCancel { get; }
        public AcquireFileExtensibilityOptions OptionsExtensibility { get; } = new AcquireFileExtensibilityOptions();
    }

    /// <summary>The entities shown at the top of the navigation path.</summary>
    public class VaultNavigationPathSettings
    {
        public List<IEntity> TopLevelEntities { get; set; }
    }

    /// <summary>Settings of the entity selection dialog.</summary>
    public class SelectEntitySettings
    {
        /// <summary>When the action (OK) button is enabled.</summary>
        public enum ActionButtonEnablementRules { None, EnableOnActionableEntity, EnableOnNonEmptyText }

        /// <summary>A filter of the entities listed.</summary>
        public class EntityFilter
        {
            public EntityFilter(string displayName) { DisplayName = displayName; }
            public string DisplayName { get; }
            /// <summary>True when the entity is listed under this filter (containers always are).</summary>
            public virtual bool Matches(IEntity entity) => true;
            public override string ToString() => DisplayName;
        }

        /// <summary>A filter on entity names by wildcard patterns ("*.dwg;*.idw") of one entity class.</summary>
        public class EntityRegularExpressionFilter : EntityFilter
        {
            readonly Regex m_regex;
            public EntityRegularExpressionFilter(string displayName, string expression, string entityClassId) : base(displayName)
            {
                Expression = expression; EntityClassId = entityClassId;
                m_regex = new Regex(expression ?? ".*", RegexOptions.IgnoreCase);
            }
            public string Expression { get; }
            public string EntityClassId { get; }
            public override bool Matches(IEntity entity) =>
                entity == null || !string.Equals(entity.EntityClassId, EntityClassId, StringComparison.OrdinalIgnoreCase) || m_regex.IsMatch(entity.EntityName ?? string.Empty);
        }

        /// <summary>Hooks of the caller: searching, validating the result, creating folders, the context menu.</summary>
        public class ExtensibilityOptions
        {
            /// <summary>Searches for entities of the classes and hands the found ones to the callback.</summary>
            public Action<IEnumerable<string>, bool, Action<IEnumerable<IEntity>>> DoSearch { get; set; }
            /// <summary>Accepts or refuses the results before the dialog closes.</summary>
            public Func<SelectEntityResults, bool> Validate { get; set; }
            /// <summary>Creates a folder in the current container and returns it.</summary>
            public Func<IEntity, IEntity> CreateFolder { get; set; }
            /// <summary>Raised before the context menu of the entity list shows; handlers add menu items.</summary>
            public event EventHandler<GetContextMenuArgs> GetContextMenu;
            internal void RaiseGetContextMenu(object sender, GetContextMenuArgs e) => GetContextMenu?.Invoke(sender, e);
        }

        public string DialogCaption { get; set; }
        public string HelpContext { get; set; }
        public string PersistenceKey { get; set; }
        public bool MultipleSelect { get; set; }
        public bool ShowFolderView { get; set; } = true;
        public bool RestrictNavigation { get; set; }
        public string InitialSelectionText { get; set; }
        public IEntity InitialBrowseLocation { get; set; }
        public List<IEntity> EntitiesToHide { get; set; }
        public List<string> ActionableEntityClassIds { get; } = new List<string>();
        public ActionButtonEnablementRules ActionButtonEnablementRule { get; set; } = ActionButtonEnablementRules.EnableOnActionableEntity;
        public bool ActionButtonNavigatesContainers { get; set; } = true;
        public bool ClearTextBoxOnNonActionableEntity { get; set; }
        public VaultNavigationPathSettings NavigationPathSettings { get; set; }
        public ExtensibilityOptions OptionsExtensibility { get; } = new ExtensibilityOptions();
        public WindowSettings OptionsWindow { get; } = new WindowSettings();
        public string ActionButtonText { get; private set; } = "OK";
        public string CancelButtonText { get; private set; } = "Cancel";
        public List<EntityFilter> Filters { get; private set; } = new List<EntityFilter>();
        public EntityFilter InitialFilter { get; private set; }
        public bool ShowRevisions { get; private set; }
        public bool ShowLatestRevision { get; private set; }
        public bool ShowReleaseBiased { get; private set; }
        public ISelectEntityExtensionControl SidebarControl { get; private set; }

        public void ConfigureActionButtons(string actionButtonText, string cancelButtonText = null)
        {
            if (!string.IsNullOrEmpty(actionButtonText)) ActionButtonText = actionButtonText;
            if (!string.IsNullOrEmpty(cancelButtonText)) CancelButtonText = cancelButtonText;
        }

        /// <summary>The filters offered; the initial one (null: the first) is selected at start.</summary>
        public void ConfigureFilters(EntityFilter initialFilter, List<EntityFilter> filters)
        {
            Filters = filters ?? new List<EntityFilter>();
            InitialFilter = initialFilter ?? Filters.FirstOrDefault();
        }

        public void ConfigureRevisions(bool showRevisions, bool showLatestRevision, bool showReleaseBiased)
        {
            ShowRevisions = showRevisions; ShowLatestRevision = showLatestRevision; ShowReleaseBiased = showReleaseBiased;
        }

        public void SetSidebarControl(ISelectEntityExtensionControl control) { SidebarControl = control; }
    }

    /// <summary>Settings of the folder selection dialog.</summary>
    public class SelectVaultFolderSettings
    {
        public SelectVaultFolderSettings(Connection connection) { Connection = connection; }
        public Connection Connection { get; }
        public bool AllowNewFolderCreation { get; set; }
        public int InitialLevelsOfTreeExpansion { get; set; } = 1;
        public bool ShowLinkedFolders { get; set; }
        public string HelpContext { get; set; }
        public string DialogCaption { get; set; } = "Select Folder";
        public Folder InitialFolder { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Results
{
    /// <summary>What the user chose in the entity selection dialog.</summary>
    public class SelectEntityResults
    {
        public SelectEntityResults(IEnumerable<IEntity> selected, IEntity parent, string selectionText, SelectEntitySettings.EntityFilter filter, bool isLatest)
        {
            SelectedEntities = (selected ?? Enumerable.Empty<IEntity>()).ToList(); ParentEntity = parent; SelectionText = selectionText; CurrentFilter = filter; IsLatest = isLatest;
        }
        public IEnumerable<IEntity> SelectedEntities { get; }
        /// <summary>The container shown when the dialog closed.</summary>
        public IEntity ParentEntity { get; }
        public string SelectionText { get; }
        public SelectEntitySettings.EntityFilter CurrentFilter { get; }
        public bool IsLatest { get; }
    }

    /// <summary>The folder the user chose.</summary>
    public class SelectVaultFolderResults
    {
        public SelectVaultFolderResults(Folder folder) { SelectedFolder = folder; }
        public Folder SelectedFolder { get; }
        public string SelectedFolderFullName => SelectedFolder?.FullName;
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency
{
    /// <summary>Why the navigation moved.</summary>
    public enum NavigationContext { Browse, Create, All, Shortcut, Search }

    /// <summary>The entity list's context menu about to show: what was clicked, what is selected, and the items to show.</summary>
    public class GetContextMenuArgs : EventArgs
    {
        public GetContextMenuArgs(IEntity clicked, IEnumerable<IEntity> selected, bool inSelection) { ClickedEntity = clicked; SelectedEntities = selected ?? Enumerable.Empty<IEntity>(); InSelection = inSelection; }
        public IEntity ClickedEntity { get; }
        /// <summary>True when the click was on empty space (no entity).</summary>
        public bool InWhiteSpace => ClickedEntity == null;
        public IEnumerable<IEntity> SelectedEntities { get; }
        /// <summary>True when the click was on a selected entity.</summary>
        public bool InSelection { get; }
        public List<MenuItem> MenuContents { get; } = new List<MenuItem>();
    }

    /// <summary>The list asked the server to sort again.</summary>
    public class ServerSortDataArgs : EventArgs
    {
        public ServerSortDataArgs(List<Dialogs.ColumnSortData> sortData) { SortData = sortData ?? new List<Dialogs.ColumnSortData>(); }
        public List<Dialogs.ColumnSortData> SortData { get; }
    }

    /// <summary>The list's filter condition changed.</summary>
    public class ServerFilterConditionArgs : EventArgs
    {
        public ServerFilterConditionArgs(SelectEntitySettings.EntityFilter filter) { EntityFilter = filter; }
        public SelectEntitySettings.EntityFilter EntityFilter { get; }
    }

    /// <summary>Request: does any of the entities support check-in (files and folders do)?</summary>
    public class SupportsCheckinEntities : global::Connectivity.Request.Foundation.IRequest
    {
        readonly IEnumerable<global::Connectivity.Request.Foundation.Currency.IEntity> m_entities;
        public SupportsCheckinEntities(Connection connection, IEnumerable<global::Connectivity.Request.Foundation.Currency.IEntity> entities) { Connection = connection; m_entities = entities; }
        public Connection Connection { get; }
        public bool Result { get; private set; }
        public void Execute() => Result = (m_entities ?? Enumerable.Empty<global::Connectivity.Request.Foundation.Currency.IEntity>())
            .Any(e => e != null && (e.EntityClassId == "FILE" || e.EntityClassId == "FLDR"));
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Dialogs
{
    /// <summary>A column and direction the server sorts on.</summary>
    public class ColumnSortData
    {
        public ColumnSortData(global::Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, bool ascending) { PropDef = propDef; Ascending = ascending; }
        public global::Connectivity.Request.Foundation.Currency.PropertyDefinition PropDef { get; }
        public bool Ascending { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Models
{
    /// <summary>Where the selection dialog is: the current container (Parent), its content, and the way back.</summary>
    public class BrowseVaultNavigationModel
    {
        readonly Connection m_connection;
        readonly List<IEntity> m_content = new List<IEntity>();

        public BrowseVaultNavigationModel(Connection connection) { m_connection = connection; }

        public IEntity Parent { get; private set; }
        public IReadOnlyList<IEntity> Content => m_content;
        public event EventHandler ParentChanged;
        public event EventHandler ContentChanged;

        /// <summary>Folders and entities that have an operation provider that lets them be browsed.</summary>
        public bool CanNavigate(IEntity entity)
        {
            if (entity == null) return false;
            if (entity is Folder) return true;
            var p = global::Autodesk.DataManagement.Client.Framework.Vault.Library.EntityOperationRegistration.GetProvider(entity.EntityClassId);
            return p != null && p.CanBrowseChildren(m_connection, entity);
        }

        public void Navigate(IEntity entity) => Navigate(entity, NavigationContext.Browse);

        public void Navigate(IEntity entity, NavigationContext context) => Navigate(entity, null, context);

        /// <summary>Makes the entity the current container; its content is the given entities, else its children.</summary>
        public void Navigate(IEntity entity, IEnumerable<IEntity> content, NavigationContext context)
        {
            if (entity == null) return;
            Parent = entity;
            m_content.Clear();
            m_content.AddRange(content ?? Children(entity));
            ParentChanged?.Invoke(this, EventArgs.Empty);
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddEntitiesToContent(IEnumerable<IEntity> entities)
        {
            m_content.AddRange((entities ?? Enumerable.Empty<IEntity>()).Where(e => !m_content.Contains(e)));
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear() { m_content.Clear(); ContentChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>The children of a container: a folder's sub folders and latest files, else what its provider lists.</summary>
        public IEnumerable<IEntity> Children(IEntity entity)
        {
            if (entity is Folder folder)
            {
                // In this stub, folder children are listed from ServerStore.Instance and wrapped
                // with the model's connection, unlike the Vault SDK, which lists them through that
                // connection's server.
                var store = ServerStore.Instance;
                var list = new List<IEntity>();
                list.AddRange(store.ChildFolders(folder.Id).Where(f => !f.Cloaked).Select(f => (IEntity)new Folder(m_connection, new WS.Folder(f))));
                list.AddRange(store.FilesInFolder(folder.Id).Where(f => !f.Cloaked && !f.Latest.Hidden).Select(f => (IEntity)new FileIteration(m_connection, new WS.File(f.Latest))));
                return list;
            }
            var p = entity == null ? null : global::Autodesk.DataManagement.Client.Framework.Vault.Library.EntityOperationRegistration.GetProvider(entity.EntityClassId);
            return p?.GetBrowseChildren(m_connection, entity) ?? Enumerable.Empty<IEntity>();
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.ViewModels
{
    /// <summary>What a sidebar of the selection dialog sees of it: its navigation model and its events.</summary>
    public class SelectEntityExtensionViewModel
    {
        public SelectEntityExtensionViewModel(BrowseVaultNavigationModel navigationModel) { NavigationModel = navigationModel; }
        public BrowseVaultNavigationModel NavigationModel { get; }
        public event EventHandler DialogClosing;
        public event EventHandler MoreContentRequested;
        public event EventHandler<ServerSortDataArgs> ServerSortChanged;
        public event EventHandler<ServerFilterConditionArgs> ServerFilterConditionChanged;
        internal void RaiseDialogClosing() => DialogClosing?.Invoke(this, EventArgs.Empty);
        internal void RaiseMoreContentRequested() => MoreContentRequested?.Invoke(this, EventArgs.Empty);
        internal void RaiseServerSortChanged(List<Dialogs.ColumnSortData> data) => ServerSortChanged?.Invoke(this, new ServerSortDataArgs(data));
        internal void RaiseServerFilterConditionChanged(SelectEntitySettings.EntityFilter f) => ServerFilterConditionChanged?.Invoke(this, new ServerFilterConditionArgs(f));
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms
{
    /// <summary>The vault dialogs: acquire files, select entities and folders, copy design.</summary>
    public static partial class Library
    {
        /// <summary>Raised when the get / check-out dialog has shown.</summary>
        public static event EventHandler GetCheckoutDialog_Shown;
        /// <summary>Raised when OK was clicked in the get / check-out dialog (the acquisition starts).</summary>
        public static event EventHandler GetCheckoutDialog_OKButtonClicked;

        /// <summary>
        /// Acquires the files of the settings. Interactive settings first show the get / check-out dialog (files, local path,
        /// download or check out); cancelling it acquires nothing. Each file is then downloaded from the store (unless a newer
        /// local copy is kept) and checked out when asked, and each result reported.
        /// </summary>
        public static AcquireFilesResults AcquireFiles(AcquireFilesSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            var model = settings.Model ?? AcquireFilesModel.AttachToSettings(settings);
            var ops = model.GetFileOperations().ToList();
            if (settings is InteractiveAcquireFileSettings interactive)
            {
                string openedPath = interactive.LocalPath?.FullPath ?? string.Empty;
                using (var dlg = new AcquireFilesDialog(interactive, ops))
                {
                    dlg.Shown += (s, e) => GetCheckoutDialog_Shown?.Invoke(dlg, EventArgs.Empty);
                    dlg.OkClicked += (s, e) => GetCheckoutDialog_OKButtonClicked?.Invoke(dlg, EventArgs.Empty);
                    var owner = interactive.ParentWindow == IntPtr.Zero ? null : Control.FromHandle(interactive.ParentWindow);
                    if (dlg.ShowDialog(owner) != DialogResult.OK) return new AcquireFilesResults(new List<FileAcquisitionResult>(), true);
                }
                if ((interactive.LocalPath?.FullPath ?? string.Empty) != openedPath)
                {
                    model.Refresh();
                    ops = model.GetFileOperations().ToList();
                }
            }
            var ext = (settings as InteractiveAcquireFileSettings)?.OptionsExtensibility ?? (settings as ProgressAcquireFilesSettings)?.OptionsExtensibility;
            var results = new List<FileAcquisitionResult>();
            Cursor old = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try { foreach (var op in ops) results.Add(Acquire(settings, ext, op)); }
            finally { Cursor.Current = old; }
            // The dialog's acquisition tells the user which files it could not get or check out, and why.
            var failed = results.Where(r => r.Status == FileAcquisitionResult.AcquisitionStatus.Failed).Select(r => r.File.EntityName + ": " + r.Message).ToList();
            if (settings is InteractiveAcquireFileSettings && failed.Count > 0)
                MessageBox.Show(string.Join(Environment.NewLine, failed), "Get/Check Out", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return new AcquireFilesResults(results, false);
        }

        static FileAcquisitionResult Acquire(AcquireFilesSettings settings, AcquireFileExtensibilityOptions ext, IFileAcquisitionOperation op)
        {
            // In this stub the file records, versions, download and check-out all come from
            // ServerStore.Instance, unlike the Vault SDK, which acquires through the Vault server
            // of settings.Connection. Here the connection only builds the returned FileIteration
            // objects.
            var store = ServerStore.Instance;
            var file = op.File;
            var conn = settings.Connection ?? file.VaultConnection;
            var option = op.AcquisitionOption;
            bool checkout = (option & AcquireFilesSettings.AcquisitionOption.Checkout) != 0 && (option & (AcquireFilesSettings.AcquisitionOption)4) == 0;
            bool download = (option & AcquireFilesSettings.AcquisitionOption.Download) != 0;
            try
            {
                if (!store.Files.TryGetValue(file.EntityMasterId, out var master) || master.Deleted || !store.Versions.ContainsKey(file.EntityIterationId))
                    return new FileAcquisitionResult(file, op.LocalPath, FileAcquisitionResult.AcquisitionStatus.NotFound, message: "The file is no longer in the vault.");
                if (checkout && ext != null && !ext.AllowsCheckout(settings, file)) checkout = false;
                if (download && ext != null && !ext.AllowsDownload(file)) download = false;
                if (!download && !checkout)
                    return new FileAcquisitionResult(file, op.LocalPath, FileAcquisitionResult.AcquisitionStatus.Skipped, message: "Neither download nor check-out is allowed.");

                // A check-out always works on the latest version; otherwise the chosen iteration is downloaded.
                var version = checkout || !settings.HistoricalMode ? master.Latest : store.GetVersion(file.EntityIterationId);
                string localPath = op.LocalPath.FullPath;
                string message = null;
                bool keptLocal = false;
                if (download)
                {
                    var fi = new FileInfo(localPath);
                    var overwrite = settings.OptionsResolution.OverwriteOption;
                    if (fi.Exists && (overwrite == AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions.NoOverwrite
                        || (overwrite == AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions.NotOverwriteFilesOlder && !fi.IsReadOnly && fi.LastWriteTimeUtc > version.CheckInDate.ToUniversalTime())))
                    {
                        keptLocal = true;
                        message = "The local copy is newer and was kept.";
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                        if (fi.Exists && fi.IsReadOnly) fi.IsReadOnly = false;
                        localPath = store.Download(version.Id, Path.GetDirectoryName(localPath), Path.GetFileName(localPath));
                        var written = new FileInfo(localPath);
                        written.LastWriteTime = version.CheckInDate == default(DateTime) ? version.CreateDate : version.CheckInDate;
                        written.IsReadOnly = true;
                        // The local copy is the version's bytes: remember that, so its identity compares equal to the version.
                        Vault.Internal.VaultLocalFileMetaDataUtils.WriteMetaData(
                            new Vault.Currency.FileSystem.VaultLocalFileMetaData(version.Checksum, version.ModDate, version.CreateDate, version.Checksum), new FilePathAbsolute(localPath));
                    }
                }
                FileIteration newIteration = null;
                if (checkout)
                {
                    var rec = store.CheckOut(master.MasterId, Environment.MachineName, localPath);
                    newIteration = new FileIteration(conn, new WS.File(rec.Latest));
                    if (File.Exists(localPath)) new FileInfo(localPath).IsReadOnly = false;
                }
                var status = checkout ? FileAcquisitionResult.AcquisitionStatus.Success : FileAcquisitionResult.AcquisitionStatus.GetSuccess;
                return new FileAcquisitionResult(file, new FilePathAbsolute(localPath), status, newIteration, null, keptLocal ? message : null);
            }
            catch (Exception ex)
            {
                return new FileAcquisitionResult(file, op.LocalPath, FileAcquisitionResult.AcquisitionStatus.Failed, null, ex, ex.Message);
            }
        }

        /// <summary>Shows the entity selection dialog; null when the user cancels.</summary>
        public static SelectEntityResults SelectEntity(Connection connection, SelectEntitySettings settings)
        {
            using (var dlg = new SelectEntityDialog(connection ?? Vault.Library.ConnectionManager.Instance.Connection, settings ?? new SelectEntitySettings()))
                return dlg.ShowDialog(settings?.OptionsWindow.Owner) == DialogResult.OK ? dlg.Results : null;
        }

        /// <summary>Shows the folder selection dialog (the folder tree); null when the user cancels.</summary>
        public static SelectVaultFolderResults SelectVaultFolder(SelectVaultFolderSettings settings)
        {
            // This stub reads only Connection, DialogCaption and InitialLevelsOfTreeExpansion from
            // the settings, and uses the last only to decide whether the root is expanded.
            // InitialFolder, AllowNewFolderCreation, ShowLinkedFolders and HelpContext are
            // ignored, so the tree always opens on the root with the root selected. The Vault SDK
            // dialog applies these settings.
            var connection = settings?.Connection ?? Vault.Library.ConnectionManager.Instance.Connection;
            using (var form = new Form { Text = settings?.DialogCaption ?? "Select Folder", ClientSize = new Size(360, 420), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(tree); form.Controls.Add(buttons);
                form.AcceptButton = ok; form.CancelButton = cancel;
                var root = connection.FolderManager.RootFolder;
                var rootNode = FolderNode(connection, root);
                tree.Nodes.Add(rootNode);
                tree.BeforeExpand += (s, e) => FillFolderNode(connection, e.Node);
                FillFolderNode(connection, rootNode);
                if ((settings?.InitialLevelsOfTreeExpansion ?? 1) > 0) rootNode.Expand();
                tree.SelectedNode = rootNode;
                // Mono forgets the tree's selection when the form closes: it is read while the form is still open.
                Folder chosen = null;
                form.FormClosing += (s, e) => chosen = tree.SelectedNode?.Tag as Folder;
                if (form.ShowDialog() != DialogResult.OK || chosen == null) return null;
                return new SelectVaultFolderResults(chosen);
            }
        }

        internal static TreeNode FolderNode(Connection connection, Folder folder)
        {
            var node = new TreeNode(folder.ParentId < 0 ? "$" : folder.EntityName) { Tag = folder };
            if (ServerStore.Instance.ChildFolders(folder.Id).Any()) node.Nodes.Add(new TreeNode("..."));
            return node;
        }

        internal static void FillFolderNode(Connection connection, TreeNode node)
        {
            if (!(node.Tag is Folder folder) || (node.Nodes.Count > 0 && node.Nodes[0].Tag != null)) return;
            node.Nodes.Clear();
            foreach (var child in connection.FolderManager.GetChildFolders(folder)) node.Nodes.Add(FolderNode(connection, child));
        }
    }

    /// <summary>The get / check-out dialog: the files, the local path and what is done with them.</summary>
    internal class AcquireFilesDialog : Form
    {
        readonly InteractiveAcquireFileSettings m_settings;
        readonly ComboBox m_option = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        readonly TextBox m_localPath = new TextBox { Width = 300 };
        public event EventHandler OkClicked;

        public AcquireFilesDialog(InteractiveAcquireFileSettings settings, IList<IFileAcquisitionOperation> ops)
        {
            m_settings = settings;
            Text = string.IsNullOrEmpty(settings.Caption) ? "Get / Check Out" : settings.Caption;
            ClientSize = new Size(620, 400); StartPosition = FormStartPosition.CenterParent; ShowInTaskbar = false; MinimizeBox = false;
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Name", 180); list.Columns.Add("Version", 60); list.Columns.Add("Local path", 340);
            foreach (var op in ops)
            {
                var item = new ListViewItem(op.File.EntityName);
                item.SubItems.Add(op.File.VersionNumber.ToString());
                item.SubItems.Add(op.LocalPath?.FullPath ?? string.Empty);
                list.Items.Add(item);
            }
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64, FlowDirection = FlowDirection.LeftToRight, WrapContents = true };
            m_option.Items.AddRange(new object[] { "Download", "Download and check out" });
            m_option.SelectedIndex = (settings.DefaultAcquisitionOption & AcquireFilesSettings.AcquisitionOption.Checkout) != 0
                && ((int)settings.DefaultAcquisitionOption & 4) == 0 ? 1 : 0;
            top.Controls.Add(new Label { Text = "Action:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(m_option);
            top.Controls.Add(new Label { Text = "Local path:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            m_localPath.Text = settings.LocalPath?.FullPath ?? string.Empty;
            m_localPath.Enabled = settings.AllowLocalPathChanges;
            top.Controls.Add(m_localPath);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Enabled = settings.AllowCancel };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(list); Controls.Add(top); Controls.Add(buttons);
            AcceptButton = ok; CancelButton = cancel;
            ok.Click += (s, e) =>
            {
                m_settings.DefaultAcquisitionOption = m_option.SelectedIndex == 1 ? AcquireFilesSettings.AcquisitionOption.DownloadAndCheckout : AcquireFilesSettings.AcquisitionOption.OnlyDownload;
                if (m_settings.AllowLocalPathChanges)
                    m_settings.LocalPath = string.IsNullOrWhiteSpace(m_localPath.Text) ? null : new FolderPathAbsolute(m_localPath.Text.Trim());
                foreach (var op in ops.OfType<FileAcquisitionOperation>()) op.AcquisitionOption = m_settings.DefaultAcquisitionOption;
                OkClicked?.Invoke(this, EventArgs.Empty);
                DialogResult = DialogResult.OK;
            };
        }
    }

    /// <summary>The entity selection dialog: folder tree, entity list of the current container, filter, name box.</summary>
    internal class SelectEntityDialog : Form
    {
        readonly Connection m_connection;
        readonly SelectEntitySettings m_settings;
        readonly BrowseVaultNavigationModel m_model;
        readonly SelectEntityExtensionViewModel m_viewModel;
        readonly TreeView m_tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
        readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        readonly ComboBox m_filter = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        readonly TextBox m_name = new TextBox { Width = 300 };
        readonly Button m_ok = new Button(), m_cancel = new Button { DialogResult = DialogResult.Cancel };

        public SelectEntityResults Results { get; private set; }

        public SelectEntityDialog(Connection connection, SelectEntitySettings settings)
        {
            m_connection = connection; m_settings = settings;
            m_model = new BrowseVaultNavigationModel(connection);
            m_viewModel = new SelectEntityExtensionViewModel(m_model);
            Text = settings.DialogCaption ?? "Select"; ClientSize = new Size(760, 480); StartPosition = FormStartPosition.CenterParent; ShowInTaskbar = false; MinimizeBox = false;
            m_list.MultiSelect = settings.MultipleSelect;
            m_list.Columns.Add("Name", 260); m_list.Columns.Add("Type", 100); m_list.Columns.Add("Path", 240);
            m_ok.Text = settings.ActionButtonText; m_cancel.Text = settings.CancelButtonText;
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64, FlowDirection = FlowDirection.LeftToRight, WrapContents = true };
            bottom.Controls.Add(new Label { Text = "Name:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            m_name.Text = settings.InitialSelectionText ?? string.Empty;
            bottom.Controls.Add(m_name);
            bottom.Controls.Add(new Label { Text = "Type:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            foreach (var f in settings.Filters) m_filter.Items.Add(f);
            if (m_filter.Items.Count > 0) m_filter.SelectedItem = settings.InitialFilter ?? settings.Filters[0];
            bottom.Controls.Add(m_filter);
            bottom.Controls.Add(m_ok); bottom.Controls.Add(m_cancel);
            if (settings.OptionsExtensibility.CreateFolder != null)
            {
                var newFolder = new Button { Text = "New Folder", AutoSize = true };
                newFolder.Click += (s, e) => { var created = settings.OptionsExtensibility.CreateFolder(m_model.Parent); if (created != null) { RefreshTree(); m_model.Navigate(m_model.Parent); } };
                bottom.Controls.Add(newFolder);
            }
            if (settings.OptionsExtensibility.DoSearch != null)
            {
                var search = new Button { Text = "Search...", AutoSize = true };
                search.Click += (s, e) => settings.OptionsExtensibility.DoSearch(settings.ActionableEntityClassIds, settings.MultipleSelect, found =>
                    m_model.Navigate(m_model.Parent, m_model.Content.Concat(found ?? Enumerable.Empty<IEntity>()).Distinct().ToList(), NavigationContext.Search));
                bottom.Controls.Add(search);
            }
            Controls.Add(m_list);
            if (settings.ShowFolderView) Controls.Add(m_tree);
            if (settings.SidebarControl != null)
            {
                settings.SidebarControl.SelectEntityViewModel = m_viewModel;
                var side = settings.SidebarControl.ExtensionControl;
                if (side != null) { side.Dock = DockStyle.Right; side.Width = Math.Max(side.Width, 180); Controls.Add(side); }
            }
            Controls.Add(bottom);
            AcceptButton = m_ok; CancelButton = m_cancel;
            // Saving (the name typed makes the action): the name box has the first focus.
            if (settings.ActionButtonEnablementRule == SelectEntitySettings.ActionButtonEnablementRules.EnableOnNonEmptyText) ActiveControl = m_name;

            RefreshTree();
            m_tree.BeforeExpand += (s, e) => Library.FillFolderNode(m_connection, e.Node);
            m_tree.AfterSelect += (s, e) => { if (e.Node?.Tag is IEntity ent && !settings.RestrictNavigation && m_model.CanNavigate(ent)) m_model.Navigate(ent); };
            m_model.ContentChanged += (s, e) => FillList();
            m_filter.SelectedIndexChanged += (s, e) => { FillList(); m_viewModel.RaiseServerFilterConditionChanged(m_filter.SelectedItem as SelectEntitySettings.EntityFilter); };
            m_list.SelectedIndexChanged += (s, e) => OnListSelection();
            m_list.DoubleClick += (s, e) => Activate(true);
            m_list.MouseUp += OnListMouseUp;
            m_name.TextChanged += (s, e) => UpdateOk();
            m_ok.Click += (s, e) => Activate(false);
            FormClosing += (s, e) => m_viewModel.RaiseDialogClosing();

            var start = settings.InitialBrowseLocation ?? settings.NavigationPathSettings?.TopLevelEntities?.FirstOrDefault() ?? connection.FolderManager.RootFolder;
            m_model.Navigate(start);
            UpdateOk();
        }

        IEnumerable<IEntity> TopLevel => m_settings.NavigationPathSettings?.TopLevelEntities ?? new List<IEntity> { m_connection.FolderManager.RootFolder };

        void RefreshTree()
        {
            m_tree.Nodes.Clear();
            foreach (var e in TopLevel)
            {
                if (e is Folder f) { var n = Library.FolderNode(m_connection, f); m_tree.Nodes.Add(n); n.Expand(); }
                else m_tree.Nodes.Add(new TreeNode(e.EntityName) { Tag = e });
            }
        }

        bool Hidden(IEntity e) => m_settings.EntitiesToHide != null && m_settings.EntitiesToHide.Any(h => h != null && h.EntityMasterId == e.EntityMasterId && h.EntityClassId == e.EntityClassId);
        bool Actionable(IEntity e) => e != null && (m_settings.ActionableEntityClassIds.Count == 0 || m_settings.ActionableEntityClassIds.Contains(e.EntityClassId));

        void FillList()
        {
            var filter = m_filter.SelectedItem as SelectEntitySettings.EntityFilter;
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (var e in m_model.Content)
            {
                if (e == null || Hidden(e) || (filter != null && !m_model.CanNavigate(e) && !filter.Matches(e))) continue;
                var item = new ListViewItem(e.EntityName) { Tag = e };
                item.SubItems.Add(e.EntityClass?.DisplayName ?? e.EntityClassId);
                item.SubItems.Add(e is Folder f ? f.FullName : e is FileIteration fi ? ServerStore.Instance.FilePath(fi.EntityMasterId) : string.Empty);
                m_list.Items.Add(item);
            }
            m_list.EndUpdate();
            UpdateOk();
        }

        List<IEntity> Selected => m_list.SelectedItems.Cast<ListViewItem>().Select(i => (IEntity)i.Tag).ToList();

        void OnListSelection()
        {
            var sel = Selected;
            var actionable = sel.Where(Actionable).ToList();
            if (actionable.Count > 0) m_name.Text = string.Join("; ", actionable.Select(e => e.EntityName));
            else if (m_settings.ClearTextBoxOnNonActionableEntity && sel.Count > 0) m_name.Text = string.Empty;
            UpdateOk();
        }

        void UpdateOk()
        {
            switch (m_settings.ActionButtonEnablementRule)
            {
                case SelectEntitySettings.ActionButtonEnablementRules.EnableOnActionableEntity: m_ok.Enabled = Selected.Any(Actionable) || Selected.Any(m_model.CanNavigate); break;
                case SelectEntitySettings.ActionButtonEnablementRules.EnableOnNonEmptyText: m_ok.Enabled = !string.IsNullOrWhiteSpace(m_name.Text); break;
                default: m_ok.Enabled = true; break;
            }
        }

        void OnListMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var hit = m_list.GetItemAt(e.X, e.Y);
            var clicked = hit?.Tag as IEntity;
            var args = new GetContextMenuArgs(clicked, Selected, hit != null && hit.Selected);
            m_settings.OptionsExtensibility.RaiseGetContextMenu(this, args);
            if (args.MenuContents.Count == 0) return;
            var menu = new ContextMenuStrip();
            foreach (var item in args.MenuContents) { if (item.BeginGroup && menu.Items.Count > 0) menu.Items.Add(new ToolStripSeparator()); menu.Items.Add(item.ToToolStripItem()); }
            menu.Show(m_list, e.Location);
        }

        /// <summary>Double-click or OK: a container is entered (when navigation is allowed), else the selection is validated and returned.</summary>
        void Activate(bool fromDoubleClick)
        {
            var sel = Selected;
            if (sel.Count == 1 && m_model.CanNavigate(sel[0]) && !Actionable(sel[0]) && (fromDoubleClick || m_settings.ActionButtonNavigatesContainers) && !m_settings.RestrictNavigation)
            {
                m_model.Navigate(sel[0]);
                return;
            }
            var chosen = sel.Where(Actionable).ToList();
            if (chosen.Count == 0 && !string.IsNullOrWhiteSpace(m_name.Text))
                chosen = m_model.Content.Where(e => Actionable(e) && string.Equals(e.EntityName, m_name.Text.Trim(), StringComparison.OrdinalIgnoreCase)).Take(1).ToList();
            if (chosen.Count == 0 && m_settings.ActionButtonEnablementRule == SelectEntitySettings.ActionButtonEnablementRules.EnableOnActionableEntity) return;
            var results = new SelectEntityResults(chosen, m_model.Parent, m_name.Text.Trim(), m_filter.SelectedItem as SelectEntitySettings.EntityFilter, true);
            if (m_settings.OptionsExtensibility.Validate != null && !m_settings.OptionsExtensibility.Validate(results)) return;
            Results = results;
            DialogResult = DialogResult.OK;
        }
    }
}
