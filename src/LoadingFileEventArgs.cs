using System;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Event Args
    /// </summary>
    public class LoadingFileEventArgs : EventArgs
    {
        /// <summary>
        /// Specialized Constructor
        /// </summary>
        /// <param name="isLoading">Is this file viewer loading a file</param>
        public LoadingFileEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        /// <summary>
        /// Is the file loading
        /// </summary>
        public bool IsLoading
        {
            get;
            // Set only by the constructor, so every handler sees the same loading state the event
            // was raised with.
            private set;
        }
    }
}
