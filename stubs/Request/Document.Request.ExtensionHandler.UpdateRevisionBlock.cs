// Stand-in for the client request layer: revision table requests (Connectivity.Request.Document.Request.ExtensionHandler.UpdateRevisionBlock).
using System;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Request.Document.Request.ExtensionHandler.UpdateRevisionBlock
{
    /// <summary>The revision-block context of the file's type: null when no handler is registered (not supported).</summary>
    public class GetUpdateRevisionBlockContext : RequestBase<UpdateRevisionBlockContext>
    {
        readonly FileVersion m_fv;
        public GetUpdateRevisionBlockContext(Connection connection, FileVersion fileVersion) { m_fv = fileVersion; }
        protected override UpdateRevisionBlockContext Run()
        {
            var handler = ExtensionHandlers.Find<IUpdateRevisionBlockExtensionHandler>(m_fv?.Name);
            return handler == null ? null : new UpdateRevisionBlockContext(handler);
        }
    }

    public class CanUpdateRevisionBlock : RequestBase<bool>
    {
        readonly UpdateRevisionBlockContext m_context; readonly FileVersion m_fv;
        public CanUpdateRevisionBlock(Connection connection, UpdateRevisionBlockContext context, FileVersion fileVersion) { m_context = context; m_fv = fileVersion; }
        protected override bool Run() => m_context?.Handler != null && m_context.Handler.CanUpdateRevisionBlock(m_fv);
    }

    public class UpdateRevisionBlock : RequestBase<bool>
    {
        readonly UpdateRevisionBlockContext m_context; readonly IUpdateRTParameterProvider m_parameters;
        public UpdateRevisionBlock(Connection connection, UpdateRevisionBlockContext context, IUpdateRTParameterProvider parameterProvider) { m_context = context; m_parameters = parameterProvider; }
        protected override bool Run()
        {
            if (m_context?.Handler == null) throw UpdateRTInnerException.CreateNotSupportedException();
            return m_context.Handler.UpdateRevisionBlock(m_parameters);
        }
    }
}
