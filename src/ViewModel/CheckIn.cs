using System.Collections.Generic;
using System.IO;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common.Currency;

namespace Connectivity.Explorer.Document.ViewModel;

/// <summary>
/// Holds the options and file lists for checking files in.
/// </summary>
public class CheckIn
{
	private RelationshipConfiguration m_relationshipConfig;

	private bool m_keepCheckedOutState;

	private bool m_deleteLocalCopyState;

	private FileRelationshipGatherer m_gatherer;

	private List<EnhancedHierarchyItem> m_selectedFiles;

	private List<EnhancedHierarchyItem> m_cloakedFiles;

	private List<EnhancedHierarchyItem> m_ehiList;

	private string m_comment = string.Empty;

	public FileRelationshipGatherer FileRelationshipGatherer => m_gatherer;

	public bool IsLinkContainerBased => m_gatherer.IsLinkContainerBased;

	public bool SupportsLinks => ExplorerApp.Instance.Capabilities.IsCapabilitySupported(Capabilities.AdvancedLinks);

	/// <summary>
	/// How many files the user picked for the check-in (before relationships were added).
	/// </summary>
	public int NumSelections => m_gatherer.InitialSelectedFiles == null ? 0 : m_gatherer.InitialSelectedFiles.Count;

	/// <summary>
	/// The files that will be checked in; the dialog replaces it with the checked rows.
	/// </summary>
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

	/// <summary>
	/// Every file the gathering found, cloaked files left out.
	/// </summary>
	public List<EnhancedHierarchyItem> CheckInList => m_ehiList;

	public List<EnhancedHierarchyItem> CloakedFiles => m_cloakedFiles;

	public RelationshipConfiguration Relations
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

	public bool KeepCheckedOutState
	{
		get
		{
			return m_keepCheckedOutState;
		}
		set
		{
			m_keepCheckedOutState = value;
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

	public string Comment
	{
		get
		{
			return m_comment;
		}
		set
		{
			m_comment = value ?? string.Empty;
		}
	}

	/// <summary>
	/// Whether the check-in makes a new revision; the explorer's check-in does not.
	/// </summary>
	public bool CreateRevision { get; set; }

	/// <summary>
	/// Read from the server each time, so a change by the administrator applies at once.
	/// </summary>
	public bool UniqueFileNameRequired => RequestWrapper.GetUniqueFileNameRequiredRequestWrapper();

	public CheckIn(FileRelationshipGatherer gatherer, bool keepCheckedOutState, bool deleteLocalCopyState, RelationshipConfiguration relationshipConfig)
	{
		m_gatherer = gatherer;
		m_keepCheckedOutState = keepCheckedOutState;
		m_deleteLocalCopyState = deleteLocalCopyState;
		m_relationshipConfig = relationshipConfig;
		// Relationships are gathered when the object is built, so a null gatherer throws here.
		m_gatherer.GatherRelationships(m_relationshipConfig);
		m_ehiList = GathererHelper.GetAllEnhanceHirarchyItemsFromGatherer(m_gatherer);
		m_cloakedFiles = EnhancedHierarchyItem.RemoveCloakedFilesFromList(ref m_ehiList);
		m_selectedFiles = m_ehiList;
	}

	/// <summary>
	/// False when a file the user picked did not make it into the check-in list (it was lost
	/// to cloaking or is no longer on the server).
	/// </summary>
	public bool CheckForLostItems()
	{
		if (m_gatherer.InitialSelectedFiles == null)
			return true;
		foreach (Connectivity.Services.Document.FileVersion fv in m_gatherer.InitialSelectedFiles)
		{
			if (fv != null && !EnhancedHierarchyItem.FileVersionIsInHiearchyList(fv, m_ehiList))
				return false;
		}
		return true;
	}

	/// <summary>
	/// One entry per selected file that cannot be checked in: not checked out to this user,
	/// checked out to another folder or machine, or missing on disk.
	/// </summary>
	public List<RestrictionReasonPair> CheckForRestrictions()
	{
		List<RestrictionReasonPair> restrictions = new List<RestrictionReasonPair>();
		if (m_selectedFiles == null)
			return restrictions;

		foreach (EnhancedHierarchyItem item in m_selectedFiles)
		{
			string reason = null;
			switch (item.QueryFileCheckedOutTo())
			{
				case EnhancedHierarchyItem.CheckedOutToEnum.NO_ONE:
				case EnhancedHierarchyItem.CheckedOutToEnum.SOMEONE_ELSE:
					reason = Resource.fileCannotBeCheckedOut;
					break;
				case EnhancedHierarchyItem.CheckedOutToEnum.SELF_WRONG_DIR:
					reason = Resource.fileCheckedOutInAnotherDir;
					break;
				case EnhancedHierarchyItem.CheckedOutToEnum.SELF_WRONG_MACHINE:
					reason = Resource.fileCheckedOutOnAnotherMachine;
					break;
				default:
					if (string.IsNullOrEmpty(item.LocalPath) || !File.Exists(item.LocalPath))
						reason = string.Format(Resource.checkInFileNotFoundMessage, item.LocalPath);
					break;
			}
			if (reason != null)
				restrictions.Add(new RestrictionReasonPair(item.Name, reason));
		}
		return restrictions;
	}
}
