namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all bom builder extension handlers.
	/// </summary>
	public interface IBomBuilderExtensionHandler
	{
		/// <summary>
		/// Returns the component name of a file
		/// </summary>
		/// <param name="fileName">fileName</param>
		/// <param name="internalPart">If true, component name will reflect 
		/// the separation of the appended property from the filename</param>
		/// <returns>string value</returns>
		string GetComponentName(string fileName, bool internalPart);
	}
}
