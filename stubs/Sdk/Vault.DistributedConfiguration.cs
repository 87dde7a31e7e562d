// Stand-in for the client SDK's distributed configurations: settings groups an administrator publishes on the server and clients apply to their session preferences.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Helpers;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces;
using Stubs.Server;

namespace Autodesk.DataManagement.Client.Framework.Forms.Currency
{
    /// <summary>The distributed configurations on the server: reads, publishes and applies groups.</summary>
    public interface IDistributedConfigurationManager
    {
        /// <summary>The value the server holds for an item of a group, or null.</summary>
        string GetServerValue(string groupId, string key);
        /// <summary>Publishes the connector's local values to the server.</summary>
        void Publish(IDistributedConfigurationConnector connector);
        /// <summary>Applies the server's values of the connector's group to the local preferences; true when anything changed.</summary>
        bool ApplyToLocal(IDistributedConfigurationConnector connector);
        /// <summary>Removes the group from the server.</summary>
        void Remove(string groupId);
        /// <summary>
        /// Brings a connector in line with the server at sign-in: when the server holds values of its group that differ from
        /// the local ones, its sync prompt (if any) is asked and, unless cancelled, the server values are applied.
        /// </summary>
        bool ProcessConnector(IDistributedConfigurationConnector connector);
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Helpers
{
    /// <summary>One setting: preference category and name, and its value as text.</summary>
    public class DistributedConfigurationItem
    {
        public DistributedConfigurationItem(string category, string name, string value) { Category = category; Name = name; Value = value; }
        public string Category { get; }
        public string Name { get; }
        public string Key => Category + "." + Name;
        public string Value { get; set; }
        public override string ToString() => Key + "=" + Value;
    }

    /// <summary>The settings of one group by key ("category.name").</summary>
    public class DistributedConfigurationGroup
    {
        readonly Dictionary<string, DistributedConfigurationItem> m_items = new Dictionary<string, DistributedConfigurationItem>(StringComparer.OrdinalIgnoreCase);
        public DistributedConfigurationGroup(string groupId) { GroupId = groupId; }
        public string GroupId { get; }
        public DistributedConfigurationItem this[string key] => m_items.TryGetValue(key, out var i) ? i : null;
        public IEnumerable<DistributedConfigurationItem> Items => m_items.Values;
        public void Add(DistributedConfigurationItem item) { if (item != null) m_items[item.Key] = item; }
    }

    /// <summary>A line of the configurations dialog.</summary>
    public abstract class DistributedConfigurationDataToDisplayBase
    {
        protected DistributedConfigurationDataToDisplayBase(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    /// <summary>A setting shown in the dialog.</summary>
    public class DistributedConfigurationItemDisplayData : DistributedConfigurationDataToDisplayBase
    {
        public DistributedConfigurationItemDisplayData(DistributedConfigurationItem item, string displayName) : base(string.IsNullOrEmpty(displayName) ? item.Name : displayName) { Item = item; }
        public DistributedConfigurationItem Item { get; }
    }

    /// <summary>A titled group of settings shown in the dialog.</summary>
    public class DistributedConfigurationGroupDisplayData : DistributedConfigurationDataToDisplayBase
    {
        public DistributedConfigurationGroupDisplayData(string groupId, string groupName, string displayName, List<DistributedConfigurationItemDisplayData> nodes) : base(displayName)
        {
            GroupId = groupId; GroupName = groupName; Nodes = nodes ?? new List<DistributedConfigurationItemDisplayData>();
        }
        public string GroupId { get; }
        public string GroupName { get; }
        public List<DistributedConfigurationItemDisplayData> Nodes { get; }
    }

    /// <summary>
    /// Base of the connectors: builds the group from the session preferences (each item's value is the local value, else its
    /// default) and writes applied values back to the preferences.
    /// </summary>
    public abstract class DistributedConfigurationConnectorBase : IDistributedConfigurationConnector
    {
        protected string m_groupId;
        protected DistributedConfigurationGroup m_group;
        protected string m_GroupDisplayName;
        protected List<DistributedConfigurationDataToDisplayBase> m_displayDataList;

        public string GroupId => m_groupId;
        public string GroupDisplayName => m_GroupDisplayName;
        public DistributedConfigurationGroup Group => m_group;
        public IEnumerable<DistributedConfigurationDataToDisplayBase> DisplayData => m_displayDataList ?? new List<DistributedConfigurationDataToDisplayBase>();
        /// <summary>The prompt asked before server values replace local ones (null: none).</summary>
        public virtual PromptDefinition SyncPrompt => null;

        static string ToText(object value) => value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>An item of the category and name, valued from the preferences (else the default).</summary>
        protected DistributedConfigurationItem GenerateDistributedConfigurationItem(string category, string name, object defaultValue)
            => new DistributedConfigurationItem(category, name, Framework.Forms.Library.ApplicationPreferences.Get(category, name, ToText(defaultValue)));

        /// <summary>Adds a setting to the group and as its own line of the dialog.</summary>
        protected void AddDistributedConfiguration(string category, string name, string displayName, object defaultValue)
        {
            var item = GenerateDistributedConfigurationItem(category, name, defaultValue);
            m_group.Add(item);
            (m_displayDataList ?? (m_displayDataList = new List<DistributedConfigurationDataToDisplayBase>())).Add(new DistributedConfigurationItemDisplayData(item, displayName));
        }

        /// <summary>Adds settings to the group and as one titled line group of the dialog.</summary>
        protected void AddListOfDistributedConfigurations(List<DistributedConfigurationItem> items, string displayName)
        {
            var nodes = new List<DistributedConfigurationItemDisplayData>();
            AddDistributedConfigurationListToDisplayList(nodes, items);
            (m_displayDataList ?? (m_displayDataList = new List<DistributedConfigurationDataToDisplayBase>())).Add(new DistributedConfigurationGroupDisplayData(m_groupId, m_GroupDisplayName, displayName, nodes));
        }

        /// <summary>Adds settings to the group and to the given display lines.</summary>
        protected void AddDistributedConfigurationListToDisplayList(List<DistributedConfigurationItemDisplayData> nodes, List<DistributedConfigurationItem> items)
        {
            foreach (var item in items ?? new List<DistributedConfigurationItem>())
            {
                m_group.Add(item);
                nodes.Add(new DistributedConfigurationItemDisplayData(item, null));
            }
        }

        /// <summary>Adds one setting to the group and to the given display lines.</summary>
        protected void AddDistributedConfigurationToDisplayList(List<DistributedConfigurationItemDisplayData> nodes, string category, string name, string displayName, object defaultValue)
        {
            var item = GenerateDistributedConfigurationItem(category, name, defaultValue);
            m_group.Add(item);
            nodes.Add(new DistributedConfigurationItemDisplayData(item, displayName));
        }

        /// <summary>The current local values of the group's items.</summary>
        public IEnumerable<DistributedConfigurationItem> GetLocalItems() =>
            m_group.Items.Select(i => new DistributedConfigurationItem(i.Category, i.Name, Framework.Forms.Library.ApplicationPreferences.Get(i.Category, i.Name, i.Value))).ToList();

        /// <summary>Takes the server values into the group and applies the changed ones to the preferences.</summary>
        public bool ApplyServerValues(IDictionary<string, string> serverValues)
        {
            var changed = new List<DistributedConfigurationItem>();
            foreach (var item in m_group.Items)
            {
                if (!serverValues.TryGetValue(item.Key, out var v) || v == null) continue;
                string local = Framework.Forms.Library.ApplicationPreferences.Get(item.Category, item.Name, item.Value);
                item.Value = v;
                if (local != v) changed.Add(item);
            }
            if (changed.Count > 0) ApplyDistributedConfigurationItemsToLocal(changed);
            return changed.Count > 0;
        }

        /// <summary>Writes the items to the session preferences.</summary>
        protected virtual void ApplyDistributedConfigurationItemsToLocal(List<DistributedConfigurationItem> dcItems)
        {
            foreach (var item in dcItems ?? new List<DistributedConfigurationItem>())
                Framework.Forms.Library.ApplicationPreferences.Set(item.Category, item.Name, item.Value);
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Interfaces
{
    /// <summary>A group of settings that can be published to and applied from the server.</summary>
    public interface IDistributedConfigurationConnector
    {
        string GroupId { get; }
        string GroupDisplayName { get; }
        PromptDefinition SyncPrompt { get; }
        IEnumerable<DistributedConfigurationDataToDisplayBase> DisplayData { get; }
        IEnumerable<DistributedConfigurationItem> GetLocalItems();
        bool ApplyServerValues(IDictionary<string, string> serverValues);
    }

    /// <summary>The copy-design settings group (the copy dialog's remembered choices).</summary>
    public class CopyDesignDistributedConfigurationConnector : DistributedConfigurationConnectorBase
    {
        public CopyDesignDistributedConfigurationConnector()
        {
            m_groupId = "CopyDesign";
            m_group = new DistributedConfigurationGroup(m_groupId);
            m_GroupDisplayName = "Copy Design";
            m_displayDataList = new List<DistributedConfigurationDataToDisplayBase>();
            AddDistributedConfiguration(Library.CopyDesignPreferenceCategory, Library.CopyDesignNamePrefixPreference, "Name prefix of copies", "Copy of ");
            AddDistributedConfiguration(Library.CopyDesignPreferenceCategory, Library.CopyDesignCopyDependenciesPreference, "Copy dependencies", true);
        }
    }

    /// <summary>Request: downloads the drawings' block attribute configuration the server holds into the local settings folder.</summary>
    public class DownloadAcadBlockAttributeConfiguration : global::Connectivity.Request.Foundation.IRequest
    {
        public const string SettingKey = "AcadBlockAttributeConfiguration";
        public DownloadAcadBlockAttributeConfiguration(Connection connection) { Connection = connection; }
        public Connection Connection { get; }
        /// <summary>The local file written, or null when the server holds none.</summary>
        public string Result { get; private set; }

        public void Execute()
        {
            string xml = ServerStore.Instance.GetSetting(SettingKey, null);
            if (string.IsNullOrEmpty(xml)) { Result = null; return; }
            string dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Vault", "Settings");
            System.IO.Directory.CreateDirectory(dir);
            Result = System.IO.Path.Combine(dir, "AcadBlockAttributeConfiguration.xml");
            System.IO.File.WriteAllText(Result, xml);
        }
    }

    /// <summary>Keeps each group's values in the server settings ("DC.group.category.name").</summary>
    internal class DistributedConfigurationManager : IDistributedConfigurationManager
    {
        static string SettingKey(string groupId, string key) => "DC." + groupId + "." + key;

        public string GetServerValue(string groupId, string key) => ServerStore.Instance.GetSetting(SettingKey(groupId, key), null);

        public void Publish(IDistributedConfigurationConnector connector)
        {
            foreach (var item in connector.GetLocalItems()) ServerStore.Instance.SetSetting(SettingKey(connector.GroupId, item.Key), item.Value ?? string.Empty);
        }

        public bool ApplyToLocal(IDistributedConfigurationConnector connector)
        {
            var values = connector.GetLocalItems().ToDictionary(i => i.Key, i => GetServerValue(connector.GroupId, i.Key), StringComparer.OrdinalIgnoreCase);
            return connector.ApplyServerValues(values);
        }

        public bool ProcessConnector(IDistributedConfigurationConnector connector)
        {
            if (connector == null) return false;
            var local = connector.GetLocalItems().ToList();
            bool differs = local.Any(i => { var v = GetServerValue(connector.GroupId, i.Key); return v != null && v != i.Value; });
            if (!differs) return false;
            var prompt = connector.SyncPrompt;
            if (prompt != null)
            {
                var answer = Framework.Forms.Library.GetAnswer(prompt.PromptId);
                if (answer == PromptAnswer.Cancel || answer == PromptAnswer.No || answer == PromptAnswer.NoAll) return false;
            }
            return ApplyToLocal(connector);
        }

        public void Remove(string groupId)
        {
            string prefix = "DC." + groupId + ".";
            foreach (var key in ServerStore.Instance.Settings.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList())
                ServerStore.Instance.Settings.Remove(key);
        }
    }

    internal class DistributedConfigurationService : Services.IDistributedConfigurationService
    {
        readonly IDistributedConfigurationManager m_manager = new DistributedConfigurationManager();
        public IDistributedConfigurationManager GetManager(Connection connection) => m_manager;
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Services
{
    /// <summary>Gives the configuration manager of a connection.</summary>
    public interface IDistributedConfigurationService
    {
        IDistributedConfigurationManager GetManager(Connection connection);
    }

    /// <summary>The forms layer's services by type.</summary>
    public class Runtime
    {
        public static Runtime Instance { get; } = new Runtime();
        Runtime() { Services.Add<IDistributedConfigurationService>(new DistributedConfigurationService()); }
        public ServiceRegistry Services { get; } = new ServiceRegistry();
    }

    /// <summary>Services registered by type.</summary>
    public class ServiceRegistry
    {
        readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();
        public void Add<T>(T service) where T : class { lock (m_services) m_services[typeof(T)] = service; }
        public T Get<T>() where T : class { lock (m_services) return m_services.TryGetValue(typeof(T), out var s) ? (T)s : null; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Dialogs
{
    /// <summary>Shows each group's settings with the local and the server value; publishes local values or resets local ones to the server's.</summary>
    public class ManageDistributedConfigurationsDialog : Form
    {
        readonly IDistributedConfigurationManager m_manager;
        readonly List<IDistributedConfigurationConnector> m_connectors;
        readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        /// <summary>Raised after local values were reset to the server's.</summary>
        public event EventHandler OnResetDistributedValues;

        public ManageDistributedConfigurationsDialog(IDistributedConfigurationManager manager, List<IDistributedConfigurationConnector> connectors, bool isReadOnly)
        {
            m_manager = manager; m_connectors = connectors ?? new List<IDistributedConfigurationConnector>();
            Text = "Manage Distributed Configurations"; ClientSize = new Size(700, 460); StartPosition = FormStartPosition.CenterParent; ShowInTaskbar = false; MinimizeBox = false;
            m_list.Columns.Add("Setting", 300); m_list.Columns.Add("Local value", 170); m_list.Columns.Add("Server value", 170);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            var publish = new Button { Text = "Publish local settings", AutoSize = true, Enabled = !isReadOnly };
            var reset = new Button { Text = "Reset to server settings", AutoSize = true };
            buttons.Controls.AddRange(new Control[] { close, publish, reset });
            Controls.Add(m_list); Controls.Add(buttons);
            CancelButton = close;
            publish.Click += (s, e) => { foreach (var c in m_connectors) m_manager.Publish(c); Fill(); };
            reset.Click += (s, e) =>
            {
                bool changed = false;
                foreach (var c in m_connectors) changed |= m_manager.ApplyToLocal(c);
                Fill();
                OnResetDistributedValues?.Invoke(this, EventArgs.Empty);
            };
            Fill();
        }

        void Fill()
        {
            m_list.BeginUpdate();
            m_list.Items.Clear();
            m_list.Groups.Clear();
            foreach (var c in m_connectors)
            {
                var local = c.GetLocalItems().ToDictionary(i => i.Key, i => i.Value, StringComparer.OrdinalIgnoreCase);
                foreach (var data in c.DisplayData)
                {
                    var group = new ListViewGroup(c.GroupDisplayName + (data is DistributedConfigurationGroupDisplayData g ? " - " + g.DisplayName : string.Empty));
                    m_list.Groups.Add(group);
                    var items = data is DistributedConfigurationGroupDisplayData gd ? gd.Nodes : new List<DistributedConfigurationItemDisplayData> { data as DistributedConfigurationItemDisplayData };
                    foreach (var node in items.Where(n => n != null))
                    {
                        var li = new ListViewItem(node.DisplayName, group);
                        li.SubItems.Add(local.TryGetValue(node.Item.Key, out var lv) ? lv : node.Item.Value);
                        li.SubItems.Add(m_manager.GetServerValue(c.GroupId, node.Item.Key) ?? string.Empty);
                        m_list.Items.Add(li);
                    }
                }
            }
            m_list.EndUpdate();
        }
    }
}
