using System.Collections;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface to be implemented by all View Helper extension handlers
    /// </summary>
    public interface IViewLauncherExtensionHandler
    {
        /// <summary>
        /// This method is used when the user right clicks and opens an
        /// individual file with a non-native viewing tool.
        /// </summary>
        /// <param name="fileToView">Local file to view.</param>
        /// <param name="args">Hashtable to maintain information while 
        /// controlling the view.</param>
        void LaunchViewer(string fileToView, Hashtable args);

        /// <summary>
        /// Gets the viewing restriction description for the specified file.
        /// </summary>
        /// <param name="fileName">
        /// Local name of the file to be viewed.
        /// </param>
        /// <returns>
        /// string value if there is a restriction else returns an
        /// empty string.
        /// </returns>
        string GetViewFileRestriction(string fileName);
    }
}
