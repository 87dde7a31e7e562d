/*
 * Wraps three revision block requests as extension methods. Each method builds its request over
 * the shared connection, runs it synchronously through the request runtime's executor and returns
 * the request's Result. The view model calls them in order: first to get a context, then to ask
 * whether the context accepts the version, then to apply the update with a parameter provider.
 */
using Connectivity.Services.Document;
using ServiceDocument = Connectivity.Services.Document;
using RequestRevisionBlock = Connectivity.Request.Document;
using RequestFramenwork = Connectivity.Request.Runtime;
using RTExtension = Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Request.ExtensionHandler.UpdateRevisionBlock;
using Connectivity.Common;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document.ViewModel
{
    public static class UpdateRevisionBlockExtensions
    {
        public static RTExtension.UpdateRevisionBlockContext CreateContext(this FileVersion fileVersion)
        {
            GetUpdateRevisionBlockContext context = new GetUpdateRevisionBlockContext(ConnectionManager.Instance.Connection, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(context);
            // The context can be null, and the view model treats a null context as an unsupported
            // file.
            return context.Result;
        }

        public static bool CanUpdateRevisionBlock(this RTExtension.UpdateRevisionBlockContext context, FileVersion fileVersion)
        {
            CanUpdateRevisionBlock request = new CanUpdateRevisionBlock(ConnectionManager.Instance.Connection, context, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            // A false result is turned into a not-supported error by the view model.
            return request.Result;
        }

        public static bool UpdateRevisionBlock(this RTExtension.UpdateRevisionBlockContext context, RTExtension.IUpdateRTParameterProvider urbParameter)
        {
            // The fully qualified name is needed because this method shares its name with the
            // request type.
            RequestRevisionBlock.Request.ExtensionHandler.UpdateRevisionBlock.UpdateRevisionBlock request = new RequestRevisionBlock.Request.ExtensionHandler.UpdateRevisionBlock.UpdateRevisionBlock(ConnectionManager.Instance.Connection, context, urbParameter);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }
    }
}
