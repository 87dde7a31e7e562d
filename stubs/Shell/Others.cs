// Stand-in for the host explorer shell: the vault app base's caches and helpers, and the foundation, user, connected-drive and base parts the plug-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using ReqCurrency = Connectivity.Request.Foundation.Currency;

namespace Connectivity.Application.VaultBase
{
    /// <summary>Collaboration options (shared views), kept in the server's settings.</summary>
    public class CollaborateOptionsCache
    {
        private static CollaborateOptionsCache s_instance;
        public static CollaborateOptionsCache Instance => s_instance ?? (s_instance = new CollaborateOptionsCache());
        public static void ClearCache() => s_instance = null;

        /// <summary>Shared views need the cloud service: off unless the administrator turned them on.</summary>
        public bool SharedViewsEnabled => Stubs.Server.ServerStore.Instance.GetSetting("SharedViewsEnabled", "False") == "True";
        public bool UpdateSharedViewsEnabledOption(bool enabled) { Stubs.Server.ServerStore.Instance.SetSetting("SharedViewsEnabled", enabled.ToString()); return true; }
    }

    public static class PropertyUtils
    {
        public enum EClearType { All, Dynamic, DynamicVirtual, Virtual }

        /// <summary>How many progress parts the image properties take (one per batch of objects).</summary>
        public static int CalculateMimePasses(int definitionCount, int objectCount) => definitionCount == 0 ? 0 : Math.Max(1, (objectCount + 99) / 100);

        /// <summary>Reads the image properties through the provider and reports them as progress parts; returns the parts used.</summary>
        public static int ProcessMimeProperties(PropertyProvider provider, PropertyDefinitions mimeDefs, BackgroundWorker worker, IExplorerObject[] objects, int partCount, int curPart)
        {
            if (mimeDefs == null || mimeDefs.Count == 0 || objects == null) return 0;
            int parts = CalculateMimePasses(mimeDefs.Count, objects.Length);
            for (int i = 0; i < parts; i++)
            {
                if (worker != null && worker.CancellationPending) return i;
                IExplorerObject[] batch = objects.Skip(i * 100).Take(100).ToArray();
                PropertyProvider.PropertyRetrievalArguments args = new PropertyProvider.PropertyRetrievalArguments(batch, mimeDefs.Values);
                PropertyProvider.PropertyRetrievalIncrementalResults inc = new PropertyProvider.PropertyRetrievalIncrementalResults(provider.GetPropertyValues(args), mimeDefs.Values);
                worker?.ReportProgress(partCount == 0 ? 100 : (int)((100 / partCount) * (curPart + i)), inc);
            }
            return parts;
        }
    }

    public static class VaultImages
    {
        public enum ImageIds16 { CheckedOut, To, From, Vault }
        public static Image GetImage(ImageIds16 id) => FrameworkImages.MakeImage("Vault." + id, 16);
    }

    /// <summary>The product requirement the plug-in checks (the full edition).</summary>
    public class VaultProductRequirements
    {
        public object Professional => "Professional";
        public object Workgroup => "Workgroup";
    }

    public static class VaultConnectionManager
    {
        public enum VaultProducts { Workgroup, Manufacturing }

        public static class ServerFacilities
        {
            public static bool IsMultiSiteSupported(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection) => false;
        }

        /// <summary>The in-memory server offers every product level except the item/change-order family.</summary>
        public static bool IsProductSupported(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection connection, VaultProducts product)
            => connection != null && product != VaultProducts.Manufacturing;
    }

    public static class EntityClassUtils
    {
        public static bool IsFolder(string entityClassId) => entityClassId == "FLDR";
        public static bool IsFile(string entityClassId) => entityClassId == "FILE";
    }

    public partial class VaultManager
    {
        /// <summary>Where the sign-in preferences live.</summary>
        public string LoginPreferences => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExplorerShell");
    }
}

namespace Connectivity.Explorer.Foundation
{
    /// <summary>Features of the server edition; the in-memory server has the document ones.</summary>
    public class Capabilities
    {
        public const string AdvancedLinks = "Advanced Links";
        public const string DataCard = "Data Card";
        public const string MappingFromFilesOutsideVault = "Mapping From Files Outside Vault";
        public const string Projects = "Projects";
        public const string SyncProperties = "Sync Properties";
        public const string UpdateRevisionBlock = "Update Revision Block";

        private static readonly HashSet<string> s_supported = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { AdvancedLinks, DataCard, MappingFromFilesOutsideVault, SyncProperties, "Auto File Numbering", "Revisions" };

        public bool IsCapabilitySupported(string capability) => capability != null && s_supported.Contains(capability);
    }

    /// <summary>A value shown for several selected objects with different values.</summary>
    public class WildcardListItem
    {
        public WildcardListItem(string text, IList<VerticalGridBoundObject> objects) { Text = text; Objects = objects; }
        public string Text { get; }
        public IList<VerticalGridBoundObject> Objects { get; }
        public override string ToString() => Text;
    }

    /// <summary>Why a property value does not comply with its policy.</summary>
    public class ComplianceFailures
    {
        public List<string> Reasons { get; } = new List<string>();
        public Connectivity.Explorer.Admin.ComplianceEnum Compliance { get; set; }
        public override string ToString() => string.Join("; ", Reasons);
    }

    /// <summary>Compares a property value with a search value.</summary>
    public class SearchComparer
    {
        public SearchComparer(ReqCurrency.SearchType type, string context) { Type = type; Context = context; }
        public ReqCurrency.SearchType Type { get; }
        public string Context { get; }

        public bool Matches(object value, string searchValue)
        {
            string v = value?.ToString() ?? "";
            switch (Type)
            {
                case ReqCurrency.SearchType.All: return true;
                case ReqCurrency.SearchType.Equals: return string.Equals(v, searchValue, StringComparison.OrdinalIgnoreCase);
                case ReqCurrency.SearchType.DoesNotContain: return v.IndexOf(searchValue ?? "", StringComparison.OrdinalIgnoreCase) < 0;
                case ReqCurrency.SearchType.IsEmpty: return v.Length == 0;
                case ReqCurrency.SearchType.IsNotEmpty: return v.Length > 0;
                default: return v.IndexOf(searchValue ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}

namespace Connectivity.Explorer.Foundation.Controls
{
    public interface IHeader
    {
        string Caption { get; }
        ReqCurrency.ImageInfo Image { get; }
        IEnumerable<ReqCurrency.IEntity> Entities { get; }
    }

    /// <summary>A heading row (with its entities) in a relationship tree.</summary>
    public class Header : IHeader
    {
        public Header(string caption, ReqCurrency.ImageInfo image, IEnumerable<ReqCurrency.IEntity> entities) { Caption = caption; Image = image; Entities = entities; }
        public string Caption { get; }
        public ReqCurrency.ImageInfo Image { get; }
        public IEnumerable<ReqCurrency.IEntity> Entities { get; }
    }

    public delegate IDictionary GetDirectChildrenInfoDelegate(IEnumerable entities);
}

namespace Connectivity.Explorer.Foundation.Services
{
    /// <summary>The filters the history panel offers.</summary>
    public class HistoryPanelProviderService : IHistoryPanelProviderService
    {
        public List<Connectivity.Request.Document.IHistoryFilterProvider> Filters { get; } = new List<Connectivity.Request.Document.IHistoryFilterProvider>();
        public void AddFilter(Connectivity.Request.Document.IHistoryFilterProvider filter) => Filters.Add(filter);
    }

    /// <summary>Explains why a state change is restricted.</summary>
    public interface IChangeStateService
    {
        void BuildRestrictionAndReason(Autodesk.DataManagement.Client.Framework.Currency.ExceptionRestriction restriction, ref string fileName, ref string reason);
    }

    /// <summary>Explains a server refusal as its restriction gives it: the entity the server named and the server's reason.</summary>
    public class ChangeStateService : IChangeStateService
    {
        public void BuildRestrictionAndReason(Autodesk.DataManagement.Client.Framework.Currency.ExceptionRestriction restriction, ref string fileName, ref string reason)
        {
            fileName = restriction.EntityName;
            reason = restriction.Reason;
        }
    }
}

namespace Connectivity.Explorer.Foundation.ExtensionMethods
{
    public enum SchemeCategory { File, Folder, CustomEntity }

    public static class NumberSchemeExtension
    {
        /// <summary>A new scheme without fields of the context, for an entry such as "None" that the caller names.</summary>
        public static Connectivity.Request.Foundation.INumberingScheme CreateNumberScheme(ReqCurrency.Context.NumberSchemeContext context)
            => context?.CreateNumberScheme() ?? new Connectivity.Request.Foundation.NumberingScheme();
    }
}

namespace Connectivity.Explorer.Foundation.ViewModel
{
    /// <summary>Generates a file number from the chosen scheme.</summary>
    public class GenerateFileNumberViewModel
    {
        public GenerateFileNumberViewModel(List<Connectivity.Request.Foundation.INumberingScheme> schemes, Connectivity.Request.Foundation.INumberingScheme current)
        {
            Schemes = schemes ?? new List<Connectivity.Request.Foundation.INumberingScheme>();
            CurrentNumberScheme = current ?? Schemes.FirstOrDefault();
        }

        public List<Connectivity.Request.Foundation.INumberingScheme> Schemes { get; }
        public Connectivity.Request.Foundation.INumberingScheme CurrentNumberScheme { get; set; }
        public Connectivity.Request.Foundation.GeneratedFileNumber GeneratedFileNumber { get; set; }
    }
}

namespace Connectivity.Explorer.Foundation.Admin
{
    /// <summary>The shell's property manager: shows the loaded plug-in's property management form over its file property controller.</summary>
    public class PropertyManagementDialog : Form
    {
        public new DialogResult ShowDialog()
        {
            using (Form form = (Form)Activator.CreateInstance(Connectivity.Explorer.Framework.RegisterUtil.PluginType("PropertyManagementForm"), Activator.CreateInstance(Connectivity.Explorer.Framework.RegisterUtil.PluginType("DocumentPropertyManagementController"))))
                return form.ShowDialog();
        }
    }
}

namespace Connectivity.Explorer.User
{
    public interface IAccessObject
    {
        long Id { get; }
        string Name { get; }
        bool IsGroup { get; }
    }

    /// <summary>A user as an access-control entry target.</summary>
    public class UserAccessObject : IAccessObject
    {
        public UserAccessObject(Stubs.Server.UserRec rec) { Id = rec.Id; Name = rec.Name; }
        public long Id { get; }
        public string Name { get; }
        public bool IsGroup => false;
        public override string ToString() => Name;
        public static List<IAccessObject> ToAccessObjects(IEnumerable<Stubs.Server.UserRec> users) => (users ?? Enumerable.Empty<Stubs.Server.UserRec>()).Select(u => (IAccessObject)new UserAccessObject(u)).ToList();
    }

    public class GroupAccessObject : IAccessObject
    {
        public GroupAccessObject(Stubs.Server.GroupRec rec) { Id = rec.Id; Name = rec.Name; }
        public long Id { get; }
        public string Name { get; }
        public bool IsGroup => true;
        public override string ToString() => Name;
        public static IEnumerable<IAccessObject> ToAccessObjects(IEnumerable<Stubs.Server.GroupRec> groups) => (groups ?? Enumerable.Empty<Stubs.Server.GroupRec>()).Select(g => (IAccessObject)new GroupAccessObject(g)).ToList();
    }

    /// <summary>A server user.</summary>
    public class User
    {
        public User(Stubs.Server.UserRec rec) { Id = rec.Id; Name = rec.Name; }
        public long Id { get; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class Users
    {
        public User GetUserByUserId(long id)
        {
            Stubs.Server.UserRec rec = Stubs.Server.ServerStore.Instance.Users.TryGetValue(id, out var r) ? r : null;
            return rec == null ? null : new User(rec);
        }
    }
}

namespace Connectivity.Explorer.User.ViewModel
{
    /// <summary>Users and groups of the server for the security pages.</summary>
    public class AdminViewModel
    {
        public IEnumerable<Stubs.Server.UserRec> GetAllUsers() => Stubs.Server.ServerStore.Instance.Users.Values.Where(u => u.IsActive).ToList();
        public IEnumerable<Stubs.Server.GroupRec> GetAllGroups(bool activeOnly) => Stubs.Server.ServerStore.Instance.Groups.Values.Where(g => !activeOnly || g.IsActive).ToList();
    }
}

namespace Connectivity.Explorer.User.Admin
{
    /// <summary>Picks users and groups to add to an access list.</summary>
    public class AddUsersForm : Form
    {
        private readonly CheckedListBox m_list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public AddUsersForm(Connectivity.Explorer.User.ViewModel.AdminViewModel model)
        {
            Text = "Add Users and Groups";
            Size = new Size(320, 400);
            StartPosition = FormStartPosition.CenterParent;
            foreach (IAccessObject o in UserAccessObject.ToAccessObjects(model.GetAllUsers()).Concat(GroupAccessObject.ToAccessObjects(model.GetAllGroups(true)))) m_list.Items.Add(o);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            Controls.Add(m_list);
            Controls.Add(buttons);
        }

        /// <summary>The checked users and groups; setting it checks those with the same ids.</summary>
        public List<IAccessObject> SelectedGroupUsers
        {
            get => m_list.CheckedItems.Cast<IAccessObject>().ToList();
            set
            {
                HashSet<long> ids = new HashSet<long>((value ?? new List<IAccessObject>()).Select(o => o.Id));
                for (int i = 0; i < m_list.Items.Count; i++) m_list.SetItemChecked(i, ids.Contains(((IAccessObject)m_list.Items[i]).Id));
            }
        }
    }
}

namespace Connectivity.Explorer.ConnectedDrive
{
    public enum WhiteListType { KNOWN_VAULT_POINTS, ALL }

    /// <summary>A folder of the cloud drive.</summary>
    public class Item
    {
        public Item(string name, string fullPath) { Name = name; FullPath = fullPath; }
        public string Name { get; }
        public string FullPath { get; }
        public override string ToString() => Name;
    }

    /// <summary>The cloud drive is not installed on this machine: no roots, no workspace.</summary>
    public static class ConnectedDriveUtils
    {
        public static Item[] GetDriveRoots(WhiteListType type) => new Item[0];
        public static bool IsPathInWorkspace(string path) => false;
    }

    /// <summary>Picks a folder of the cloud drive (from the given roots).</summary>
    public class AutodeskDriveBrowserDialog : Form
    {
        private readonly ListBox m_list = new ListBox { Dock = DockStyle.Fill };

        public AutodeskDriveBrowserDialog(string[] roots, WhiteListType type)
        {
            Text = "Select Folder";
            Size = new Size(360, 300);
            foreach (string r in roots ?? new string[0]) m_list.Items.Add(new Item(System.IO.Path.GetFileName(r.TrimEnd('\\', '/')), r));
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            Controls.Add(m_list);
            Controls.Add(buttons);
        }

        public Item SelectedItem => m_list.SelectedItem as Item;
    }
}

namespace Connectivity.Explorer.Base
{
    /// <summary>A custom-object tab that may hide cloaked entities.</summary>
    public interface ICustomEntityCloakedControl
    {
        bool HasCloakedEntities { get; }
    }
}
