using System;
using Connectivity.Explorer.Framework;


namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// ExplorerObject Event Args
    /// </summary>
    public class ViewExplorerObjectArgs : EventArgs
    {
        /// <summary>
        /// Specialized Constructor
        /// </summary>
        /// <param name="explorerObj">Explorer Object</param>
        public ViewExplorerObjectArgs(IExplorerObject explorerObj)
        {
            // Stored as passed, null included. The private setter keeps it the same for every
            // handler of the event.
            ExplorerObject = explorerObj;
        }

        /// <summary>
        /// Explorer Object Associated with this file
        /// </summary>
        public IExplorerObject ExplorerObject
        {
            get;
            private set;
        }
    }
}
