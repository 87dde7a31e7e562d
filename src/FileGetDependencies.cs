using System;
using System.Collections;
using cs = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Get dependencies for a list of file versions.
	/// </summary>
	public class FileGetDependencies : IGetDependencies
	{
		//
		// Member fields.
		//
		private ArrayList m_fvSelectionList;
			

		/// <summary>
		/// The list is held as given, not copied. GetDependencyList needs it non-null and made only
		/// of FileVersion items.
		/// </summary>
		public FileGetDependencies(ArrayList fvSelectionList)
		{
			m_fvSelectionList = fvSelectionList;
		}

		#region IGetDependencies Members

		// Checks whether all of the selections are files and the files are in the hierarchy list
		bool IGetDependencies.AllSelectionsInList(ArrayList ehiList)
		{
			return EnhancedHierarchyItem.AllFileVersionsAreInHiearchyList( m_fvSelectionList, ehiList );
		}

		/// <summary>
		/// Get the selection name from the list
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		string IGetDependencies.GetSelectionName(int index)
		{
			// A null list, an out-of-range index or a non-FileVersion entry all give an empty
			// name.
			if (m_fvSelectionList == null)
				return "";
			if (index >=0 && index<m_fvSelectionList.Count)
			{
				cs.FileVersion fv = m_fvSelectionList[index] as cs.FileVersion;
				if (fv != null)
				  return(fv.Name);
			}
			return  (System.String.Empty);
		}
		/// <summary>
		/// Returns the number of selections
		/// </summary>
		int IGetDependencies.NumSelections
		{
			get
			{
				int count = 0;
				if (m_fvSelectionList != null)
					count = m_fvSelectionList.Count;
				return count;
			}
		}
		/// <summary>
		/// Return list of selections
		/// </summary>
		/// <returns></returns>
		ArrayList IGetDependencies.GetSelectionList()
		{
			return m_fvSelectionList;
		}
		/// <summary>
		/// Get the Dependency list given the relations. 
		/// Use the getlate, recurseChildren and recurseParents to guide you.
		/// </summary>
		/// <param name="relation"></param>
		/// <param name="getlatest"></param>
		/// <param name="recurseChildren"></param>
		/// <param name="recurseParents"></param>
		/// <param name="fileAttribs"></param>
		/// <returns></returns>
		ArrayList IGetDependencies.GetDependencyList( cs.FileVersion.DependencyRelationEnum relations, bool getlatest, bool recurseChildren, bool recurseParents, cs.File.Attributes fileAttribs )
		{
			ArrayList totalList = new ArrayList();

			// ToArray(Type) throws InvalidCastException if any selection is not a FileVersion.
			cs.FileVersion [] fvList =(cs.FileVersion [])m_fvSelectionList.ToArray(typeof(cs.FileVersion));
			ArrayList [] pathList = null;

			// Directions are split only when exactly one recursion flag is set. With relations
			// None, or with both flags equal, a single query runs and recurseChildren stands for
			// both directions.
			if (relations != cs.FileVersion.DependencyRelationEnum.DependencyRelationNone
				 && recurseChildren != recurseParents)
			{
				if (relations == cs.FileVersion.DependencyRelationEnum.DependencyRelationChildren)
				{
					pathList = FileVersions.GetPathAssociations(fvList, relations, recurseChildren, getlatest, fileAttribs );
				}
				else if ( relations == cs.FileVersion.DependencyRelationEnum.DependencyRelationParents )
				{
					pathList = FileVersions.GetPathAssociations(fvList, relations, recurseParents, getlatest, fileAttribs );
				}
				else if ( relations == cs.FileVersion.DependencyRelationEnum.DependencyRelationAll )
				{
					// Children and parents are queried separately so each can use its own
					// recursion flag. Parent paths are appended to each selection's child paths,
					// so both results must have one entry per selection in the same order.
					pathList = FileVersions.GetPathAssociations(fvList, cs.FileVersion.DependencyRelationEnum.DependencyRelationChildren, recurseChildren, getlatest, fileAttribs );
					ArrayList[] plist = FileVersions.GetPathAssociations(fvList, cs.FileVersion.DependencyRelationEnum.DependencyRelationParents, recurseParents, getlatest, fileAttribs );					
					for (int i=0; i<pathList.Length; i++)
					{
						ArrayList pList = pathList[i] as ArrayList;						
						pList.AddRange(plist[i]);
					}
				}
			}
			else
			{
                pathList = FileVersions.GetPathAssociations(fvList, relations, recurseChildren, getlatest, fileAttribs);
			}

			// the following is to complete the tree structure, ie. to print the primary item
			ArrayList masterIdList = new ArrayList();
			// These are the distinct master ids of the selection. Any path whose version shares
			// one is marked primaryFile, so selecting versions 2 and 5 of one file yields a single
			// id.
			foreach (cs.FileVersion itemFv in fvList)
			{
				if ( !masterIdList.Contains( itemFv.MasterId ) )
					masterIdList.Add( itemFv.MasterId );
			}

			// pathList must hold one path list per selection index.
			for (int aIndex=0; aIndex < m_fvSelectionList.Count; aIndex++)
			{
				ArrayList paths = pathList[aIndex] as ArrayList;

				foreach (cs.FileVersion.Path path in paths)
				{					
					EnhancedHierarchyItem ehi=null;
					EnhancedHierarchyItem newEhi;
					// Duplicates across selections collapse per virtual path and file. If version
					// 3 is found first and version 5 later, 5 replaces it; an equal or lower
					// version keeps the first item.
					int existingIndex = EnhancedHierarchyItem.FindMatchingFileInList(totalList,path.VirtualPath, path.File, out ehi);
					if (existingIndex != -1)
					{
						// is it a newer version? if so, replace
						if (ehi.FileVersion.VersionNumber < path.FileVersion.VersionNumber)
						{
							newEhi = new EnhancedHierarchyItem( path.VirtualPath, path.FileVersion );
							newEhi.Source = masterIdList.Contains( path.FileVersion.MasterId )?
								EnhancedHierarchyItem.EnhancedHierarchyItemSource.primaryFile:
								EnhancedHierarchyItem.EnhancedHierarchyItemSource.childFile;
							totalList[existingIndex] = newEhi;
						}
					}
					else 
					{
						EnhancedHierarchyItem newItem = new EnhancedHierarchyItem( path.VirtualPath, path.FileVersion );
						newItem.Source = masterIdList.Contains( path.FileVersion.MasterId )?
							EnhancedHierarchyItem.EnhancedHierarchyItemSource.primaryFile:
							EnhancedHierarchyItem.EnhancedHierarchyItemSource.childFile;
						totalList.Add( newItem );
					}
				}
				
			}
			// Sizes are filled in on the final, deduplicated list.
			EnhancedHierarchyItem.GetEnhancedHierarchyItemSizes( ref totalList );
			return totalList;
		}

		#endregion
	}
}
