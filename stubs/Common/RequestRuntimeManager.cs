// Stand-in for the shared request runtime: runs the requests the client layer builds.
using Connectivity.Request.Foundation;

namespace Connectivity.Common
{
    public class RequestRuntimeManager
    {
        public static RequestRuntimeManager Instance { get; } = new RequestRuntimeManager();
        public RequestExecutor RequestExecutor { get; } = new RequestExecutor();
    }

    public class RequestExecutor
    {
        /// <summary>Runs the request on the calling thread; its own Execute reads and writes the server store.</summary>
        public void Execute(IRequest request) => request?.Execute();
    }
}
