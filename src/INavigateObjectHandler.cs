/*
 * Handler contract that receives one explorer object to navigate to.
 */
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public interface INavigateObjectHandler
    {
        void NavigateObject(IExplorerObject explorerObj);
    }
}
