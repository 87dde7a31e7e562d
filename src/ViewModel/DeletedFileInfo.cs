/*
 * Pairs a removed explorer object with its parent folder object.
 */
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.ViewModel
{
    public struct DeletedFileInfo
    {
        public IExplorerObject removedFile;
        public IExplorerObject parentFolder;
    }
}
