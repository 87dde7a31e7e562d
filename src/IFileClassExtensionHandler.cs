using Connectivity.Proxies.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all FileClass extension handlers
	/// </summary>
	public interface IFileClassExtensionHandler
	{
		/// <summary>
		/// Determines what is the file classification of fullFileName.
		/// </summary>
		/// <param name="fullFileName">A specific file name.</param>
		/// <returns>A Connectivity.Proxies.Document.DocumentServiceProxy.FileClassification.</returns>
		DocumentServiceProxy.FileClassification GetFileClass(string fullFileName);
	}
}
