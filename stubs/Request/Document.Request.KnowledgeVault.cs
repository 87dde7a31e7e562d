// Stand-in for the client request layer: vault-wide settings requests (Connectivity.Request.Document.Request.KnowledgeVault), kept in the server's settings.
using System;
using Connectivity.Request.Foundation;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Document.Request.KnowledgeVault
{
    internal static class Settings
    {
        public static KnowledgeVaults Kv => KnowledgeVaults.Instance;
        public static bool Bool(string key) => string.Equals(ServerStore.Instance.GetSetting(key, "false"), "true", StringComparison.OrdinalIgnoreCase);
        public static void Bool(string key, bool value) => ServerStore.Instance.SetSetting(key, value ? "true" : "false");
    }

    /// <summary>
    /// Each request and command in this stub ignores its connection and reads or writes settings in
    /// the in-process server store, whereas the real classes go through the connection to the Vault
    /// server.
    /// </summary>
    public class GetTrackFileStatus : RequestBase<bool> { public GetTrackFileStatus(Connection connection) { } protected override bool Run() => Settings.Kv.GetTrackFileStatus(); }
    public class SetTrackFileStatus : CommandBase { readonly bool m_v; public SetTrackFileStatus(Connection connection, bool value) { m_v = value; } protected override void Run() => Settings.Kv.SetTrackFileStatus(m_v); }
    public class GetBlockExplorerDesignFileCheckin : RequestBase<bool> { public GetBlockExplorerDesignFileCheckin(Connection connection) { } protected override bool Run() => Settings.Bool("BlockExplorerDesignFileCheckin"); }
    public class SetBlockExplorerDesignFileCheckin : CommandBase { readonly bool m_v; public SetBlockExplorerDesignFileCheckin(Connection connection, bool value) { m_v = value; } protected override void Run() => Settings.Bool("BlockExplorerDesignFileCheckin", m_v); }
    public class GetUniqueFileNameRequired : RequestBase<bool> { public GetUniqueFileNameRequired(Connection connection) { } protected override bool Run() => Settings.Kv.GetUniqueFileNameRequired(); }
    public class GetEnforceWorkingFolder : RequestBase<bool> { public GetEnforceWorkingFolder(Connection connection) { } protected override bool Run() => Settings.Kv.GetEnforceWorkingFolder(); }
    public class GetEnforceInventorProjectFile : RequestBase<bool> { public GetEnforceInventorProjectFile(Connection connection) { } protected override bool Run() => Settings.Bool("EnforceInventorProjectFile"); }
    public class GetInventorProjectFileLocation : RequestBase<string> { public GetInventorProjectFileLocation(Connection connection) { } protected override string Run() => ServerStore.Instance.GetSetting("InventorProjectFileLocation", ""); }
    public class GetEnableDWFAttachment : RequestBase<bool> { public GetEnableDWFAttachment(Connection connection) { } protected override bool Run() => Settings.Kv.GetEnableDWFAttachment(); }
    public class SetEnableDWFAttachment : CommandBase { readonly bool m_v; public SetEnableDWFAttachment(Connection connection, bool value) { m_v = value; } protected override void Run() => Settings.Kv.SetEnableDWFAttachment(m_v); }
    public class GetDWFPublishFolderLocation : RequestBase<string> { public GetDWFPublishFolderLocation(Connection connection) { } protected override string Run() => Settings.Kv.GetDWFPublishFolderLocation(); }
    public class SetDWFPublishFolderLocation : CommandBase { readonly string m_v; public SetDWFPublishFolderLocation(Connection connection, string value) { m_v = value; } protected override void Run() => Settings.Kv.SetDWFPublishFolderLocation(m_v); }
    public class GetDWFPublishFolderStructure : RequestBase<bool> { public GetDWFPublishFolderStructure(Connection connection) { } protected override bool Run() => Settings.Kv.GetDWFPublishFolderStructure(); }
    public class SetDWFPublishFolderStructure : CommandBase { readonly bool m_v; public SetDWFPublishFolderStructure(Connection connection, bool value) { m_v = value; } protected override void Run() => Settings.Kv.SetDWFPublishFolderStructure(m_v); }

    /// <summary>Which commands break the link to the visualization file (one server setting per command).</summary>
    public class GetBreakDesignVisualizationLinkCommandList : RequestBase<BreakVisualizationLinks>
    {
        public GetBreakDesignVisualizationLinkCommandList(Connection connection) { }
        protected override BreakVisualizationLinks Run()
        {
            var b = new BreakVisualizationLinks();
            foreach (var p in typeof(BreakVisualizationLinks).GetProperties())
                if (p.PropertyType == typeof(bool) && p.CanWrite)
                {
                    string v = ServerStore.Instance.GetSetting("BreakVisualizationLink." + p.Name, null);
                    if (v != null) p.SetValue(b, string.Equals(v, "true", StringComparison.OrdinalIgnoreCase));
                }
            return b;
        }
    }

    public class SetBreakDesignVisualizationLinkCommandList : CommandBase
    {
        readonly BreakVisualizationLinks m_links;
        public SetBreakDesignVisualizationLinkCommandList(Connection connection, BreakVisualizationLinks links) { m_links = links; }
        protected override void Run()
        {
            foreach (var p in typeof(BreakVisualizationLinks).GetProperties())
                if (p.PropertyType == typeof(bool) && p.CanRead) Settings.Bool("BreakVisualizationLink." + p.Name, (bool)p.GetValue(m_links));
        }
    }
}
