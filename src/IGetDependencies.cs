using System.Collections;
using Connectivity.Services.Document;
using Connectivity.Proxies.Utils;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface that needs to be implemented by GetDependencies extension handlers
	/// </summary>
	public interface IGetDependencies
	{
		/// <summary>
		/// Gets a list of files that are dependencies of the selected file.
		/// </summary>
		/// <param name="relations">The enumerated dependency types.</param>
		/// <param name="getlatest">Whether to get the latest file versions, or the versions that are the dependents.</param>
		/// <param name="recurseChildren">Should recurse the selected file children.</param>
		/// <param name="recurseParents">Should recurse the selected file parents.</param>
		/// <param name="fileAttribs">Attributes of the files selected for filtering purposes.</param>
		/// <returns>An array list containing the retrieved files.</returns>
		ArrayList GetDependencyList(FileVersion.DependencyRelationEnum relations, bool getlatest, bool recurseChildren, bool recurseParents, File.Attributes fileAttribs);
	
		/// <summary>
		/// Generates a unique list of files that will be used in the GetDeps process.
		/// </summary>
		/// <returns>the unique list of files</returns>
		ArrayList GetSelectionList();

		/// <summary>
		/// Gets the number of unique files in the Selection List.
		/// </summary>
		int NumSelections { get; }

		/// <summary>
		/// Gets the full name of the file at an indicated location in the unique file list, or
		/// an empty string if the index is out of range.
		/// </summary>
		/// <param name="index">The target index</param>
		/// <returns>The file full name or an empty string if the index is out of range.</returns>
		string GetSelectionName(int index);

		/// <summary>
		/// Tests the supplied list against the unique file list to determine if the unique file
		/// list is a subset of the supplied list.
		/// </summary>
		/// <param name="ehiList">The list to be tested</param>
		/// <returns>True if the unique file list in a subset of the supplied list.</returns>
		bool AllSelectionsInList(ArrayList ehiList);
	}
}
