/*
 * Orders property items first by file version id, then by property definition id, so items for one
 * version sit together.
 */
using System;
using System.Collections;
using FilesProxy = Connectivity.Proxies.Document.DocumentServiceProxy;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Orders property items by file version id, then by property definition id.
	/// </summary>
	public class PropertyItemComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			Connectivity.Services.Document.File.Property.Item propItemx = x as Connectivity.Services.Document.File.Property.Item;
			Connectivity.Services.Document.File.Property.Item propItemy = y as Connectivity.Services.Document.File.Property.Item; 

			if (propItemx.FileVersionId != propItemy.FileVersionId)
			{
				// The sign of the id difference sets the order: versions 9 and 4 give 5, placing 9
				// after 4.
				return Convert.ToInt32(propItemx.FileVersionId - propItemy.FileVersionId);
			}

			if (propItemx.PropertyDefinitionId != propItemy.PropertyDefinitionId)
			{
				return Convert.ToInt32(propItemx.PropertyDefinitionId - propItemy.PropertyDefinitionId);
			}

			return 0;
		}
	}
}
