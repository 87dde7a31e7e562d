/*
 * Supplies bill-of-materials component names by removing any directory part from the given file
 * name, whatever internalPart is.
 */
using System.IO;

// project includes
using Connectivity.Services.Document.BOM;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	public class BomBuilderExtHandler:IBomBuilderExtensionHandler
	{
		public BomBuilderExtHandler()
		{
		}

		public string GetComponentName(string fileName, bool internalPart)
		{
			return Path.GetFileName(fileName);
		}
	}
}
