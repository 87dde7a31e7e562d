using System;
using Connectivity.Explorer.Framework;
using Utilities = Connectivity.Explorer.Document.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// This clas encapsulated an object type for a file version.  The object type
	/// is used in menu enabling/disabling.
	/// </summary>
	public class FileVersionObjectType : IExplorerObjectType
	{
		#region Data Members
		/// <summary>
		/// The object type name
		/// </summary>
		private string m_name;
		#endregion 

		#region Public Methods
		public FileVersionObjectType()
		{
			// The display name is read from resources once, when the instance is built.
			m_name = Utilities.ResourceUtil.GetString("fileVersionObjectTypeName");
		}
		#endregion

		#region IExplorerObject Members
		/// <summary>
		/// Gets the type of explorer object this is.
		/// </summary>
		public override Type Type
		{
			// Explorer objects of type DocFileVersion are matched to this object type.
			get { return typeof(DocFileVersion); }
		}

		/// <summary>
		/// Returns the command menu that will be displayed for thie file version
		/// object when you right click on it.
		/// </summary>
		public override CommandMenu CommandMenu
		{
			get
			{
				// Every instance returns the same shared menu from DocumentMenu.Instance.
				return DocumentMenu.Instance.FileVersionCommandMenu;
			}
		}
		#endregion
	}
}
