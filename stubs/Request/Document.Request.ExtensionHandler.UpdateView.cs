// Stand-in for the client request layer: view update requests (Connectivity.Request.Document.Request.ExtensionHandler.UpdateView).
using System;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Request.Document.Request.ExtensionHandler.UpdateView
{
    public class CanUpdateView : RequestBase<bool>
    {
        readonly UpdateViewContext m_context; readonly FileVersion m_fv;
        public CanUpdateView(Connection connection, UpdateViewContext context, FileVersion fileVersion) { m_context = context; m_fv = fileVersion; }
        protected override bool Run() => m_context?.Handler != null && m_context.Handler.CanUpdateView(m_fv);
    }
}
