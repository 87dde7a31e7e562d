using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// The common typed struct to be used for passing lists of files via commands
	/// </summary>
	public struct ChecksumItem
	{
		/// <summary>
		/// Local file 
		/// </summary>
		public Connectivity.Services.Document.File file;
		/// <summary>
		/// Server file
		/// </summary>
		public IExplorerObject explorerObject;
		/// <summary>
		/// server file path
		/// </summary>
		public string filePath;
		/// <summary>
		/// matched or not
		/// </summary>
		public string state;

		/// <summary>
		/// Constructor accepting all member values
		/// </summary>
		public ChecksumItem(Connectivity.Services.Document.File f, IExplorerObject expObj , string p, string s)
		{
			// A struct constructor must assign every field before returning, so all four are set
			// here.
			file = f;
			explorerObject = expObj;
			filePath = p;
			state = s;
		}
	}
}
