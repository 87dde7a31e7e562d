/*
 * Wraps publish requests as extension methods on PublishContext. Each method builds one request
 * with the connection from ConnectionManager, runs it through the shared RequestRuntimeManager
 * executor, and returns that request's Result. CreateContext supplies the PublishContext that the
 * other three methods take as their receiver.
 */
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Request.ExtensionHandler.Publish;
using Connectivity.Request.Common.Currency;
using System.Collections.Generic;

namespace Connectivity.Explorer.Document.ViewModel
{
    public static class PublishContextExtensions
    {
        public static PublishContext CreateContext(string fileName, string fileClass)
        {
            // The extension is passed without its leading dot, e.g. "part.ipt" becomes "ipt"; a
            // name with no extension gives an empty string.
            var request = new GetPublishContext(ConnectionManager.Instance.Connection, System.IO.Path.GetExtension(fileName).TrimStart(new[] { '.' }), fileClass);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            // Result is read straight after Execute, so the method relies on Execute having filled
            // it in by the time it returns.
            return request.Result ;
        }

        public static IEnumerable<RestrictionReasonPair> GetRestrictions(this PublishContext context, Connectivity.Services.Document.FileVersion fileVersion)
        {
            // Returns the reasons that block publishing this version under the given context;
            // ShareView merges them into its own restriction list.
            var request = new GetRestrictions(ConnectionManager.Instance.Connection, context, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static bool CanPublish(this PublishContext context, Connectivity.Services.Document.FileVersion fileVersion, PublishFormatType formatType)
        {
            // ShareView calls this with ExportCollaboration to decide whether the direct export
            // route is available.
            var request = new CanPublish(ConnectionManager.Instance.Connection, context, fileVersion, formatType);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static CreateDwfFileResult Publish(this PublishContext context, Connection vdfConn, Connectivity.Services.Document.FileVersion fileVersion, string workingFolder, PublishFormatType formatType, bool supportsRevision, bool includeHidden) 
        {
            // The request uses ConnectionManager's connection; ShareView passes its per-run
            // temporary folder as workingFolder.
            var request = new PublishFormat(ConnectionManager.Instance.Connection, context, fileVersion, workingFolder, formatType, supportsRevision, includeHidden);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }
    }
}
