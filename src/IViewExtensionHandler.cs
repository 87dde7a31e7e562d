namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all View extension handlers
	/// </summary>
	public interface IViewExtensionHandler
	{
        /// <summary>
        /// Called when a view on click is generated.
        /// </summary>
        /// <param name="selectedFileVersion">the file version which was selected on click</param>
		/// <param name="iViewLauncherExtHandler">the interface of the class implementing IViewLauncherExtensionHandler</param>
        void View(Connectivity.Services.Document.FileVersion selectedFileVersion,
            IViewLauncherExtensionHandler iViewLauncherExtHandler);
    }
}
