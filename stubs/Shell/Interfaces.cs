// Stand-in for the host explorer shell: the small interfaces and enums of the framework, its advanced search dialog and property helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ReqCurrency = Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Framework
{
    /// <summary>A control that can be the active one for commands (a grid, a preview).</summary>
    public interface ActiveControlObject
    {
        Control Control { get; }
        ICustomizer Customizer { get; }
        ExplorerSelectionSet SelectionSet { get; }
        CommandProviderSet CommandProviders { get; }
    }

    /// <summary>A host of extension tabs for one object type.</summary>
    public interface ICommandExtensionTabHost
    {
        string HostName { get; }
        string[] HiddenEntityTypes { get; set; }
        string[] ExistingTabNames { get; }
        void AddTabPage(string id, string label, Type userControlType, string subType, ICommandExtensionTabEventDispatcher dispatcher);
        void ReplaceTabPage(string oldPageId, string newPageId, string label, Type userControlType, ICommandExtensionTabEventDispatcher dispatcher);
    }

    public interface ICommandExtensionTabEventDispatcher
    {
        void SelectionChanged(string tabId, Control userControl, IExplorerObject selection);
    }

    /// <summary>Gives the attachments preview its rows.</summary>
    public interface IAttachmentsPreviewProvider
    {
        string ServiceName { get; }
        List<IExplorerObject> GridData { get; }
        PropertyProvider GetPropertyProvider();
        Connectivity.Services.Document.FileVersion GetFileFromSelection(IExplorerObject selection);
        List<IExplorerObject> GetGridData(int version, string filter);
        List<string> GetFilters();
        bool IsGridDataCloaked(int version);
        void ClearCache();
        void GetVersionInfo(out int versionsCount, out string[] versionLabels, out bool includeCurrentSliderVersion);
    }

    public interface IExplorerChild { }
    public interface IExplorerControlHelpContextProvider { }
    public interface IExplorerDataProvider { }
    /// <summary>Something that holds a selection (a selection container).</summary>
    public interface ISelectionProvider { }
    public interface IEntityImageProvider { }
    /// <summary>A tab of the file properties dialog (File.Properties, File.Security): the dialog asks whether it shows and may close, and has it commit on OK.</summary>
    public interface IFileProperty
    {
        bool Visible { get; }
        bool ValidateToDismiss { get; }
        void UpdateInformation(ref bool isOk);
    }
    public interface IHistoryPanelProviderService { }

    [Flags] public enum EViewOptions { None = 0, Details = 1, LargeIcon = 2, SmallIcon = 4, Icon = 8, SelectedByDefault = 16, FileView = 32, FolderView = 64, TeamView = 128, TeamFolderView = 256 }
    public enum EPreferenceLocationType { User, eUserWPrefs, Machine }
    public enum ELayouts { Icon, Details, List }

    /// <summary>Finds files by name on the server and lets the user pick some.</summary>
    public class AdvancedSearchForm : Form
    {
        public delegate void SearchResultDblClickHandler(object sender, IExplorerObject explorerObject);

        /// <summary>The search dialog's own command configuration (its grid's context commands).</summary>
        public static CommandConfiguration CommandConfiguration { get; } = new CommandConfiguration();

        private readonly TextBox m_text = new TextBox { Dock = DockStyle.Top };
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public AdvancedSearchForm(bool selectionMode, bool showLocations)
        {
            Text = "Find";
            Size = new Size(620, 460);
            StartPosition = FormStartPosition.CenterParent;
            m_list.Columns.Add("Name", 240);
            m_list.Columns.Add("Folder", 320);
            Button find = new Button { Text = "Find Now", Dock = DockStyle.Top };
            find.Click += (s, e) => Search(m_text.Text);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            Controls.Add(m_list);
            Controls.Add(find);
            Controls.Add(m_text);
            Controls.Add(buttons);
            m_list.SelectedIndexChanged += (s, e) => SelectionSet.ProcessChanges(new ArrayList(m_list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToList()));
            m_list.DoubleClick += (s, e) =>
            {
                if (!(m_list.SelectedItems.Count > 0 && m_list.SelectedItems[0].Tag is IExplorerObject o)) return;
                SearchResultDblClicked?.Invoke(this, o);
                if (CloseOnDoubleClick) { DialogResult = DialogResult.OK; Close(); }
            };
        }

        public ExplorerSelectionContainer SelectionSet { get; } = new ExplorerSelectionContainer();
        public bool MultiSelect { get => m_list.MultiSelect; set => m_list.MultiSelect = value; }
        public bool CloseOnDoubleClick { get; set; }
        public bool AllowParameterizedSearches { get; set; }
        public object InitialSearchProvider { get; private set; }
        public event SearchResultDblClickHandler SearchResultDblClicked;

        public void SetInitialSearchProvider(object provider) => InitialSearchProvider = provider;

        /// <summary>Lists the files whose name contains the text, as the explorer objects the plug-in converts them to.</summary>
        public void Search(string text)
        {
            m_list.Items.Clear();
            var store = Stubs.Server.ServerStore.Instance;
            var converter = Connectivity.Common.CommonApp.Instance?.Services.Get<Services.EntityToExplorerObjectService>();
            foreach (Stubs.Server.FileRec f in store.Files.Values.Where(f => !f.Deleted && (f.Name ?? "").IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToList())
            {
                var file = Connectivity.Services.Document.Wrap.File(f);
                object obj = (object)converter?.GetExplorerObject(file) ?? file;
                m_list.Items.Add(new ListViewItem(new[] { f.Name, store.FolderPath(f.FolderId) }) { Tag = obj });
            }
        }
    }

    public static class PropertyUtils
    {
        public static string GetPropertyDefinitionTypeName(object dataType)
        {
            switch (dataType?.ToString())
            {
                case "Numeric": return "Number";
                case "DateTime": return "Date";
                case "Boolean": case "Bool": return "Boolean";
                default: return "Text";
            }
        }

        public static bool IsCompatiblePropertyType(object from, object to)
            => GetPropertyDefinitionTypeName(from) == GetPropertyDefinitionTypeName(to) || GetPropertyDefinitionTypeName(to) == "Text";
    }

    /// <summary>Property and entity-class look-ups through the request layer and the SDK.</summary>
    public static class FoundationRequestWrapper
    {
        public static void ClearPropertyCache() => ExplorerApp.Application?.RefreshForm();

        public static Type ConvertPropertyDefinitionDataTypeToManaged(ReqCurrency.PropertyDefinition.EDataType dataType)
        {
            switch (dataType)
            {
                case ReqCurrency.PropertyDefinition.EDataType.Numeric: return typeof(double);
                case ReqCurrency.PropertyDefinition.EDataType.DateTime: return typeof(DateTime);
                case ReqCurrency.PropertyDefinition.EDataType.Boolean: return typeof(bool);
                case ReqCurrency.PropertyDefinition.EDataType.Image: return typeof(byte[]);
                default: return typeof(string);
            }
        }

        public static Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass GetEntityClass(string entityClassId)
            => Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection?.ConfigurationManager.GetEntityClass(entityClassId);

        /// <summary>The property definition with the system name, from the server's definitions.</summary>
        public static ReqCurrency.PropertyDefinition GetPropertyDefinition(string systemName)
        {
            Stubs.Server.PropDefRec rec = Stubs.Server.ServerStore.Instance.FindPropDef(systemName);
            return rec == null ? null : new ReqCurrency.PropertyDefinition(rec.Id, rec.SysName, rec.SysName, rec.DispName,
                Enum.TryParse(rec.DataType, out ReqCurrency.PropertyDefinition.EDataType t) ? t : ReqCurrency.PropertyDefinition.EDataType.String);
        }

        /// <summary>No property policies are set on the in-memory server, so nothing fails.</summary>
        public static Dictionary<ReqCurrency.PropertyDefinition, Connectivity.Explorer.Foundation.ComplianceFailures> GetPropertyComplianceFailures(object entity)
            => new Dictionary<ReqCurrency.PropertyDefinition, Connectivity.Explorer.Foundation.ComplianceFailures>();

        public static List<Connectivity.Request.Document.Request.File.ContentSourceProvider> GetContentSourceProviders()
            => new List<Connectivity.Request.Document.Request.File.ContentSourceProvider>();
    }
}

namespace Connectivity.Explorer.Foundation
{
    public enum ArchiveStatus { NONE, ARCHIVE_CANDIDATE, CANCEL_ARCHIVE, ARCHIVED }
}
