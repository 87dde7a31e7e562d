namespace Connectivity.Explorer.Document
{
	using DocumentProxy = Connectivity.Proxies.Document.DocumentServiceProxy;
	
	using Connectivity.Common;

	/// <summary>
	/// A extension handler for determining the DocumentProxy.FileClassification of a file.
	/// </summary>
	public class FileClassExtHandler : IFileClassExtensionHandler
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public FileClassExtHandler()
		{
		}
	
		/// <summary>
		/// Gets the DocumentProxy.FileClassification of a file as specified by its filename.
		/// </summary>
		/// <param name="fullFileName">The full client file name.</param>
		/// <returns>The DocumentProxy.FileClassification of the file specified by the filename.</returns>
		public DocumentProxy.FileClassification GetFileClass(string fullFileName)
		{
			// Always returns None. The name is never read, so a null or empty name also gives
			// None.
			return DocumentProxy.FileClassification.None;
		}
	}
}
