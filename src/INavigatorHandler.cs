/*
 * Handler contract told to navigate from a source explorer object to another.
 */
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public interface INavigatorHandler
    {
        void Navigate(IExplorerObject sourceObject, IExplorerObject navigatedObject);
    }
}
