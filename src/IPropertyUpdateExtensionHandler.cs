using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all Property Update extension handlers
	/// </summary>
	public interface IPropertyUpdateExtensionHandler
	{
		/// <summary>
		/// Determines whether this plugin supports the serialization of a new property collection for the extension.
		/// </summary>
		/// <param name="extension">The extension in which properties are to be added.</param>
		/// <returns>true if supported, false otherwise.</returns>
		bool SupportsPropertyCreation(string extension);

		/// <summary>
		/// This method updates the custom properties of an individual CAD file, based on
		/// the local filename representation and the property data from Vault
		/// </summary>
		/// <param name="fullPath">A fully qualified path and file name for the file which will
		/// receive its updated properties.</param>
		/// <param name="records">Custom property information to update the file with</param>
		/// <param name="bDesignDoc">Whether the file is a design document or a carbon copy.</param>
		void UpdateProperties(string fullPath, PropertyUpdateExtensionHandlerRecord[] records, bool bDesignDoc);

		/// <summary>
		/// Can the Edit Properties feature be used on the specific file.
		/// </summary>
		/// <param name="filename">The fully qualified filename.</param>
		/// <returns>If the Edit Properties feature can instantiate on the specific file.</returns>
		bool CanEditProperties(string filename);

		/// <summary>
		/// Determines if the specified propDef is an Equivelant Property of the actual property from the serialization context.
		/// </summary>
		/// <param name="propDef">File.Property.Definition object to check for an EquivelantProperty attribute.</param>
		/// <returns>true is EquivelantProperty, false if it is not.</returns>
		bool IsEquivelanceProperty(File.Property.Definition propDef);
	}
}
