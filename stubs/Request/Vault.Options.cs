// Stand-in for the client request layer: server option requests (Connectivity.Request.Vault.Request.Vault).
using System;
using Connectivity.Request.Foundation;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Connectivity.Request.Vault.Request.Vault
{
    /// <summary>A named server option; null when it is not set.</summary>
    public class GetVaultOption : RequestBase<string>
    {
        readonly string m_name;
        public GetVaultOption(Connection connection, string name) { m_name = name; }
        protected override string Run() => ServerStore.Instance.GetSetting(m_name, null);
    }

    public class SetVaultOption : CommandBase
    {
        readonly string m_name, m_value;
        public SetVaultOption(Connection connection, string name, string value) { m_name = name; m_value = value; }
        protected override void Run() => ServerStore.Instance.SetSetting(m_name, m_value);
    }
}
