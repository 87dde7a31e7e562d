/*
 * Handler contract for viewing an explorer object's file, with activate and deactivate hooks and a
 * per-object visibility check.
 */
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public interface IViewFileHandler
    {
        void ViewFile(IExplorerObject explorerObj);
        void Activate();
        void Deactivate();
        bool Visible(IExplorerObject explorerObj);
    }
}
