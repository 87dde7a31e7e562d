// Stand-in for the client request layer: publish requests (Connectivity.Request.Document.Request.ExtensionHandler.Publish).
using System;
using System.Collections.Generic;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Foundation;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FileVersion = Connectivity.Services.Document.FileVersion;

namespace Connectivity.Request.Document.Request.ExtensionHandler.Publish
{
    public enum PublishFormatType { ExportDWF, ExportCollaboration, ExportLMV }

    public class CanPublish : RequestBase<bool>
    {
        readonly PublishContext m_context; readonly FileVersion m_fv; readonly PublishFormatType m_format;
        public CanPublish(Connection connection, PublishContext context, FileVersion fileVersion, PublishFormatType formatType) { m_context = context; m_fv = fileVersion; m_format = formatType; }
        protected override bool Run() => m_context?.Handler != null && m_context.Handler.CanPublish(m_fv, m_format);
    }

    public class PublishFormat : RequestBase<global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult>
    {
        readonly PublishContext m_context; readonly FileVersion m_fv; readonly string m_folder; readonly PublishFormatType m_format; readonly bool m_revision, m_hidden;
        public PublishFormat(Connection connection, PublishContext context, FileVersion fileVersion, string workingFolder, PublishFormatType formatType, bool supportsRevision, bool includeHidden)
        { m_context = context; m_fv = fileVersion; m_folder = workingFolder; m_format = formatType; m_revision = supportsRevision; m_hidden = includeHidden; }
        protected override global::Connectivity.Request.Document.Currency.ExtensionHandler.CreateDwfFileResult Run() => m_context.Handler.Publish(m_fv, m_folder, m_format, m_revision, m_hidden);
    }
}
