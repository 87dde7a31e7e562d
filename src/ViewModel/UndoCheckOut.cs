/*
 * Prepares the data for undoing a check-out. The constructor gathers relationships using the
 * supplied configuration, collects every hierarchy item from the gatherer, moves cloaked items
 * into CloakedFiles and starts SelectedFiles as the remaining list. Changing
 * RelationshipConfiguration after construction does not gather again.
 */
using System.Collections.Generic;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document.ViewModel;

public class UndoCheckOut
{
	private RelationshipConfiguration m_relationshipConfig;

	private bool m_replaceLocalCopyState;

	private bool m_deleteLocalCopyState;

	private FileRelationshipGatherer m_gatherer;

	private List<EnhancedHierarchyItem> m_selectedFiles;

	private List<EnhancedHierarchyItem> m_cloakedFiles;

	private List<EnhancedHierarchyItem> m_ehiList;

	private string m_comment = string.Empty;

	public FileRelationshipGatherer FileRelationshipGatherer => m_gatherer;

	public bool IsLinkContainerBased => m_gatherer.IsLinkContainerBased;

	public bool SupportsLinks => ExplorerApp.Instance.Capabilities.IsCapabilitySupported(Capabilities.AdvancedLinks);

	public List<EnhancedHierarchyItem> SelectedFiles
	{
		get
		{
			return m_selectedFiles;
		}
		set
		{
			m_selectedFiles = value;
		}
	}

	public RelationshipConfiguration RelationshipConfiguration
	{
		get
		{
			return m_relationshipConfig;
		}
		set
		{
			m_relationshipConfig = value;
		}
	}

	public bool ReplaceLocalCopyState
	{
		get
		{
			return m_replaceLocalCopyState;
		}
		set
		{
			m_replaceLocalCopyState = value;
		}
	}

	public bool DeleteLocalCopyState
	{
		get
		{
			return m_deleteLocalCopyState;
		}
		set
		{
			m_deleteLocalCopyState = value;
		}
	}

	public List<EnhancedHierarchyItem> EHIList => m_ehiList;

	public List<EnhancedHierarchyItem> CloakedFiles
	{
		get
		{
			return m_cloakedFiles;
		}
		set
		{
			m_cloakedFiles = value;
		}
	}

	public UndoCheckOut(FileRelationshipGatherer gatherer, bool replaceLocalCopyState, bool deleteLocalCopyState, RelationshipConfiguration relationshipConfig)
	{
		m_gatherer = gatherer;
		m_replaceLocalCopyState = replaceLocalCopyState;
		m_deleteLocalCopyState = deleteLocalCopyState;
		m_relationshipConfig = relationshipConfig;
		// Gathering must finish before the items are read from the gatherer.
		m_gatherer.GatherRelationships(m_relationshipConfig);
		m_ehiList = GathererHelper.GetAllEnhanceHirarchyItemsFromGatherer(m_gatherer);
		// The list is passed by reference, so after this call EHIList holds only non-cloaked items
		// and the cloaked ones are returned separately.
		m_cloakedFiles = EnhancedHierarchyItem.RemoveCloakedFilesFromList(ref m_ehiList);
		// SelectedFiles and EHIList refer to the same list object until SelectedFiles is assigned
		// a new list.
		m_selectedFiles = m_ehiList;
	}
}
