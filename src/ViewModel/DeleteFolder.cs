/*
 * Gathers the reasons a folder cannot be deleted, grouped by file so each affected file gets one
 * entry, and clears the folder's working-folder settings. GetRestrictions asks the wrapped folder
 * for its delete restrictions, finds or creates one DeleteRestrictionGroup per file name, and adds
 * each reason code to that group. The group turns each code into a message string. CleanupRegistry
 * is separate from the checks and clears the stored working-folder entry for the folder and for
 * the subfolders the request wrapper returns.
 */
using System;
using System.Collections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Services.Document;
using Connectivity.Application.VaultBase;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
namespace Connectivity.Explorer.Document.ViewModel
{
	/// <summary>
	/// Summary description for DeleteFolder.
	/// </summary>
	public class DeleteFolder
	{
		/// <summary>
		/// Folder given at construction; every method here works on it.
		/// </summary>
		private Folder m_folder;

		#region Constructors

		public DeleteFolder(Folder folder)
		{
			this.m_folder = folder;
		}

		#endregion

		/// <summary>
		/// Checks the restrictions for deleting a folder.
		/// </summary>
		/// <param name="vdfConn">The vault connection.</param>
		/// <param name="allowOverride">True if the folder can be deleted if a user associated with the *DeleteObject* privilege.</param>
		/// <returns>An <see cref="ArrayList"/> containing the list of objects that are restricted from being deleted.</returns>
		/// <exception cref="ServiceException">If an error occurred while executing the WebService call(s).</exception>
		public ArrayList GetRestrictions(Connection vdfConn, out bool allowOverride)
		{
			// Starts true so that a folder with no restrictions, or with only overridable ones,
			// can still be deleted with the override.
			allowOverride = true;
			ArrayList restrictionGroupList = new ArrayList();
			System.Collections.Generic.List<Folder.DeleteRestriction> restrictions = m_folder.GetDeleteRestrictions(vdfConn);
			foreach (Folder.DeleteRestriction restriction in restrictions)
			{
				// One restriction that cannot be overridden is enough to set the flag to false for
				// the whole folder, and it never goes back to true.
				if (!restriction.CanOverride)
				{
					allowOverride = false;
				}
				// Grouping is by file name, so three restrictions where two name the same file
				// give two groups, one of them holding two codes.
				RestrictionGroup restrictionGroup = DeleteRestrictionGroup.GetFileRestrictions(restrictionGroupList, restriction.File);
				if (restrictionGroup == null)
				{
					restrictionGroup = new DeleteRestrictionGroup(restriction.File);
					restrictionGroupList.Add(restrictionGroup);
				}
				// Stores the reason code with its info; GetRestrictionMessage later turns the code
				// into text.
				restrictionGroup.AddRestriction(restriction.Code, restriction.Info);
			}
			// Empty when the folder reports no restrictions.
			return restrictionGroupList;
		}

		/// <summary>
		/// Uses the application-wide connection rather than a passed-in one, and clears the
		/// folder's own entry before its subfolders'.
		/// </summary>
		public void CleanupRegistry()
		{
			CurrentWorkingFolder cwf = VaultExplorerAppBase.Instance.CurrentWorkingFolder;
            cwf.Clear(ConnectionManager.Instance.Connection, m_folder.FullName);
            System.Collections.Generic.List<Folder> subFolders = RequestWrapper.GetFoldersRequestWrapper(m_folder, false);
			foreach (Folder subFolder in subFolders)
			{
                cwf.Clear(ConnectionManager.Instance.Connection, subFolder.FullName);
			}

		}

		#region DeleteRestrictionGroup class

		/// <summary>
		/// Restriction group for a single file, built with the FILE entity type, that maps delete
		/// reason codes to resource messages.
		/// </summary>
		private class DeleteRestrictionGroup : RestrictionGroup
		{
			public DeleteRestrictionGroup(string restrictedEntity) : base(restrictedEntity, Entity.EntityType.FILE)
			{
			}

			protected override string GetRestrictionMessage(object code)
			{
				// The code must be a boxed Reason value, or the unboxing cast throws.
				switch ((Folder.DeleteRestriction.Reason)code)
				{
					case Folder.DeleteRestriction.Reason.FILE_HAS_DEPENDENTS:
						return Document.Resource.deleteFolderRestrictDependants;
					case Folder.DeleteRestriction.Reason.FILE_CHECKED_OUT:
						return Document.Resource.deleteFolderRestrictCheckedout;
					case Folder.DeleteRestriction.Reason.FILE_IS_LINKED:
						return Document.Resource.deleteFolderRestrictLinked;
					case Folder.DeleteRestriction.Reason.FILE_IS_ATTACHED:
						return Document.Resource.deleteFolderRestrictAttached;
					case Folder.DeleteRestriction.Reason.FILE_IS_LABELED:
						return Document.Resource.deleteFolderRestrictFileIsLabeled;
					case Folder.DeleteRestriction.Reason.FILE_ATTACHED_TO_CHANGEORDER:
						return Document.Resource.deleteRestrictionFileAttachedToChangeOrder;
					case Folder.DeleteRestriction.Reason.FILE_ATTACHED_TO_FORUM_MESSAGE:
						return Document.Resource.deleteRestrictionFileAttachedToForumMessage;
					case Folder.DeleteRestriction.Reason.FILE_IS_RELEASED:
						return Document.Resource.deleteFileRestrictReleased;
					// The subtree and shallow variants of a link reason share one message, for
					// file links here and for folder links below.
					case Folder.DeleteRestriction.Reason.FILE_LINK_REFERENCES_EXIST_IN_FOLDER_SUBTREE:
					case Folder.DeleteRestriction.Reason.FILE_LINK_REFERENCES_SHALLOW_DELETE_RESTRICTION:
						return Document.Resource.deleteFolderHasFileLinkRestriction;
					case Folder.DeleteRestriction.Reason.FOLDER_LINK_REFERENCES_EXIST_IN_FOLDER_SUBTREE:
					case Folder.DeleteRestriction.Reason.FOLDER_LINK_REFERENCES_SHALLOW_DELETE_RESTRICTION:
						return Document.Resource.deleteFolderHasFolderLinkRestriction;
					// Any reason not listed gets the general restriction error text.
					default:
						return Document.Resource.restrictionError;
				}
			}
			
			/// <summary>
			/// Gets the specified file restrictions.
			/// </summary>
			/// <param name="restrictionList">List of restrictions.</param>
			/// <param name="filename">Name of the file to find.</param>
			/// <returns>The restriction group for the file</returns>
			public static RestrictionGroup GetFileRestrictions(ArrayList restrictionList, string filename)
			{
				// Linear search that compares each group's restricted object to the file name with
				// Equals, so the match is exact, and null is returned when nothing matches.
				foreach (RestrictionGroup restrictionGroup in restrictionList)
				{
					if (restrictionGroup.GetRestrictedObject().Equals(filename))
					{
						return restrictionGroup;
					}
				}
				return null;
			}
		}

		#endregion
	}
}
