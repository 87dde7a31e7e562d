// Stand-in for the client request layer: client-side options and caches of Connectivity.Request.Vault.* (user options file, project file, item/change-order enablement, option dialogs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Connectivity.Request.Foundation;
using Stubs.Server;

namespace Connectivity.Request.Vault
{
    /// <summary>The user's client options, kept between runs in %LOCALAPPDATA%\DocumentClient\RequestOptions.txt.</summary>
    public static class UserOptions
    {
        const string Category = "RequestLayer";
        static global::Connectivity.Common.GlobalPreferences s_prefs;
        static global::Connectivity.Common.GlobalPreferences Prefs
        {
            get
            {
                if (s_prefs == null)
                {
                    string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DocumentClient");
                    Directory.CreateDirectory(dir);
                    s_prefs = new global::Connectivity.Common.GlobalPreferences(Path.Combine(dir, "RequestOptions.txt"));
                }
                return s_prefs;
            }
        }
        public static T Get<T>(string name, T defaultValue) => Prefs.Get(Category, name, defaultValue);
        public static void Set<T>(string name, T value) => Prefs.Set(Category, name, value);
    }
}

namespace Connectivity.Request.Vault.Exceptions.Document
{
    /// <summary>Whether the "select category" dialog of new items is suppressed (a user option).</summary>
    public static class ExplorerSelectNewItemCategoryDialogSuppressionOption
    {
        public static bool Setting { get => UserOptions.Get("SelectNewItemCategoryDialogSuppression", false); set => UserOptions.Set("SelectNewItemCategoryDialogSuppression", value); }
    }
}

namespace Connectivity.Request.Vault.Request.Files
{
    /// <summary>Item administration settings of the server.</summary>
    public class ItemAdminSettings
    {
        public static ItemAdminSettings Instance { get; } = new ItemAdminSettings();
        /// <summary>Whether users may choose the category of new items (server setting "Items.AllowAssignCategory").</summary>
        public bool GetAllowAssignCategory() => ServerStore.Instance.GetSetting("Items.AllowAssignCategory", "false") == "true";
    }
}

namespace Connectivity.Request.Vault.Request.OffLine.Cache
{
    /// <summary>What the server allows for items and change orders, and the user's overrides.</summary>
    public class ItemCOUIEnablement
    {
        public bool ItemEnabled { get; set; }
        public bool COEnabled { get; set; }
        public bool ItemAssignDuplicatesEnabled { get; set; }
        public bool AllowItemOverride { get; set; }
        public bool AllowCOOverride { get; set; }
        public bool AllowItemAssignDuplicatesOverride { get; set; }
    }

    /// <summary>Item and change-order enablement read from the server settings ("Items.*"); the overrides are user options.</summary>
    public class ItemCOUIEnablementCache
    {
        static ItemCOUIEnablementCache s_instance;
        public static ItemCOUIEnablementCache Instance => s_instance ?? (s_instance = new ItemCOUIEnablementCache());
        public static void ClearCache() => s_instance = null;

        ItemCOUIEnablementCache() { RefreshCache = Refresh; Refresh(false); }

        static bool S(string key) => ServerStore.Instance.GetSetting(key, "false") == "true";

        void Refresh(bool force)
        {
            ItemCOUIEnablement = new ItemCOUIEnablement
            {
                ItemEnabled = S("Items.Enabled"), COEnabled = S("Items.ChangeOrdersEnabled"), ItemAssignDuplicatesEnabled = S("Items.AssignDuplicates"),
                AllowItemOverride = S("Items.AllowItemOverride"), AllowCOOverride = S("Items.AllowChangeOrderOverride"), AllowItemAssignDuplicatesOverride = S("Items.AllowAssignDuplicatesOverride")
            };
        }

        /// <summary>Reads the server's settings again (bool: force).</summary>
        public Action<bool> RefreshCache { get; }
        public ItemCOUIEnablement ItemCOUIEnablement { get; private set; }
        /// <summary>Items and change orders are server features; the store supports them when "Items.Supported" is set.</summary>
        public bool SupportsItem => S("Items.Supported");
        public bool SupportsCO => S("Items.Supported");
        public bool ItemEnabled => ItemCOUIEnablement.AllowItemOverride ? ItemOverrideEnabled : ItemCOUIEnablement.ItemEnabled;
        public bool ItemOverrideEnabled { get => UserOptions.Get("ItemOverrideEnabled", ItemCOUIEnablement.ItemEnabled); set => UserOptions.Set("ItemOverrideEnabled", value); }
        public bool COOverrideEnabled { get => UserOptions.Get("COOverrideEnabled", ItemCOUIEnablement.COEnabled); set => UserOptions.Set("COOverrideEnabled", value); }
        public bool ItemAssignDuplicatesOverrideEnabled { get => UserOptions.Get("ItemAssignDuplicatesOverrideEnabled", ItemCOUIEnablement.ItemAssignDuplicatesEnabled); set => UserOptions.Set("ItemAssignDuplicatesOverrideEnabled", value); }
    }
}

namespace Connectivity.Request.Vault.Internal.Cache
{
    /// <summary>The project file the user chose, in memory and in a per-server storage file (its first line).</summary>
    public static class UserSpecifiedInventorProjectFile
    {
        internal static string Current { get; set; }
        internal static string LastUsed { get; set; }

        /// <summary>The project file path saved in the storage file; empty when none is saved.</summary>
        public static string GetInventorProjectFileVaultPath(string storageFilePath) =>
            !string.IsNullOrEmpty(storageFilePath) && File.Exists(storageFilePath) ? (File.ReadAllLines(storageFilePath).FirstOrDefault() ?? string.Empty).Trim() : string.Empty;
    }
}

namespace Connectivity.Request.Vault.Request.InventorProjectFile
{
    using Cache = global::Connectivity.Request.Vault.Internal.Cache.UserSpecifiedInventorProjectFile;

    public enum ExplorerFileViewerTypes { ADR, LMV }

    public class SetUserSpecifiedInventorProjectFile : CommandBase
    {
        readonly string m_path;
        public SetUserSpecifiedInventorProjectFile(string projectFilePath) { m_path = projectFilePath; }
        protected override void Run() => Cache.Current = m_path;
    }

    /// <summary>Writes the chosen project file into the storage file.</summary>
    public class SaveUserSpecifiedInventorProjectFile : CommandBase
    {
        readonly string m_storage;
        public SaveUserSpecifiedInventorProjectFile(string storageFilePath) { m_storage = storageFilePath; }
        protected override void Run()
        {
            string dir = Path.GetDirectoryName(m_storage);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(m_storage, (Cache.Current ?? string.Empty) + Environment.NewLine);
        }
    }

    public class ClearLastUsedInventorProjectFile : CommandBase { protected override void Run() => Cache.LastUsed = null; }

    public class LoadLastUsedInventorProjectFile : CommandBase
    {
        readonly string m_storage;
        public LoadLastUsedInventorProjectFile(string storageFilePath) { m_storage = storageFilePath; }
        protected override void Run() => Cache.LastUsed = Cache.GetInventorProjectFileVaultPath(m_storage);
    }

    public class GetLastUsedInventorProjectFile : RequestBase<string> { protected override string Run() => Cache.LastUsed ?? Cache.Current; }

    public class ClearInventorProjectFileCache : CommandBase { protected override void Run() { Cache.Current = null; Cache.LastUsed = null; } }

    /// <summary>Lets the user pick, per registered open handler, how its files are opened (saved as user options by handler type when the Options dialog saves).</summary>
    public class FileOpenBehaviorForm : Form
    {
        readonly List<(global::Connectivity.Request.Document.Currency.ExtensionHandler.IOpenExtensionHandler handler, ComboBox combo)> m_rows = new List<(global::Connectivity.Request.Document.Currency.ExtensionHandler.IOpenExtensionHandler, ComboBox)>();
        public FileOpenBehaviorForm()
        {
            Text = "File Open Behavior"; Width = 420; Height = 300; StartPosition = FormStartPosition.CenterParent;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            var handlers = new List<global::Connectivity.Request.Document.Currency.ExtensionHandler.IOpenExtensionHandler> { new global::Connectivity.Request.Document.Currency.ExtensionHandler.DefaultOpenExtensionHandler() };
            foreach (var entry in global::Connectivity.Request.Document.Currency.ExtensionHandler.ExtensionHandlerServiceConfig.Instance.ExtensionHandlers)
            {
                Type t = entry.Type == null ? null : Type.GetType(entry.Type);
                if (t != null && typeof(global::Connectivity.Request.Document.Currency.ExtensionHandler.IOpenExtensionHandler).IsAssignableFrom(t))
                    handlers.Add((global::Connectivity.Request.Document.Currency.ExtensionHandler.IOpenExtensionHandler)Activator.CreateInstance(t));
            }
            foreach (var h in handlers)
            {
                var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
                foreach (var b in h.GetSupportedFileOpenBehaviors()) combo.Items.Add(b);
                string saved = UserOptions.Get("OpenBehavior." + h.GetType().FullName, h.GetDefaultFileOpenBehavior().Key);
                combo.SelectedItem = combo.Items.Cast<global::Connectivity.Request.Document.Currency.ExtensionHandler.FileOpenBehaviorDefinition>().FirstOrDefault(b => b.Key == saved);
                table.Controls.Add(new Label { Text = h.GetFriendlyName(), AutoSize = true });
                table.Controls.Add(combo);
                m_rows.Add((h, combo));
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(table); Controls.Add(ok); AcceptButton = ok;
            ApplyTheme();
        }
        public void SaveOptionSettings()
        {
            foreach (var r in m_rows) if (r.combo.SelectedItem is global::Connectivity.Request.Document.Currency.ExtensionHandler.FileOpenBehaviorDefinition b) UserOptions.Set("OpenBehavior." + r.handler.GetType().FullName, b.Key);
        }
        public void ApplyTheme() => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
    }
}

namespace Connectivity.Request.Document.Exceptions
{
    /// <summary>Check-in options of the user: keep files checked out, delete the working copies after check-in.</summary>
    public class CheckInOptionsSettingsForm : Form
    {
        readonly CheckBox m_keepCheckedOut = new CheckBox { Text = "Keep files checked out", AutoSize = true, Dock = DockStyle.Top };
        readonly CheckBox m_deleteWorkingCopies = new CheckBox { Text = "Delete working copies", AutoSize = true, Dock = DockStyle.Top };
        public CheckInOptionsSettingsForm()
        {
            Text = "Check In Settings"; Width = 320; Height = 160; StartPosition = FormStartPosition.CenterParent;
            m_keepCheckedOut.Checked = global::Connectivity.Request.Vault.UserOptions.Get("CheckIn.KeepCheckedOut", false);
            m_deleteWorkingCopies.Checked = global::Connectivity.Request.Vault.UserOptions.Get("CheckIn.DeleteWorkingCopies", false);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(m_deleteWorkingCopies); Controls.Add(m_keepCheckedOut); Controls.Add(ok); AcceptButton = ok;
            ApplyTheme();
        }
        public void SaveOptionSettings()
        {
            global::Connectivity.Request.Vault.UserOptions.Set("CheckIn.KeepCheckedOut", m_keepCheckedOut.Checked);
            global::Connectivity.Request.Vault.UserOptions.Set("CheckIn.DeleteWorkingCopies", m_deleteWorkingCopies.Checked);
        }
        public void ApplyTheme() => Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
    }
}
