using System.Collections;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Delegate used to retrieve a custom property of a file version.
	/// </summary>
	public delegate bool GetFileVersionCustomPropertyDelegate(FileVersion fileVersion, PropertyDefinition propDef, Hashtable explorerProperties);
}
