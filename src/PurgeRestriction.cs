using Connectivity.Services.Document.Purge;
using Connectivity.Explorer.Framework;
using Connectivity.Utilities;
using Connectivity.Explorer.Document.Utilities;


namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Purge restriction that provides a readable description of why a file cannot be purged.
	/// </summary>
	public class PurgeRestriction : Restriction
	{
		/// <summary>
		/// Store the restriction related dependent reference values
		/// </summary>
		private string m_restrictionDependentFiles;
		/// <summary>
		/// Store the restriction related label name values
		/// </summary>
		private string m_restrictionLabel;
		/// <summary>
		/// Store the restriction related item values
		/// </summary>
		private string m_restrictionLinks;

		/// <summary>
		/// Default constructor
		/// </summary>
		public PurgeRestriction()
		{
			// Fields start empty rather than null so the Restriction text can append them without
			// a null check.
			m_restrictionDependentFiles = string.Empty;
			m_restrictionLabel = string.Empty;
			m_restrictionLinks = string.Empty;
		}
		/// <summary>
		/// return the restriction type
		/// </summary>
		public string Restriction
		{
			get
			{
				string str=null;
				// base.Code is cast to RestrictionType; any code with no matching case falls to
				// the unknown-restriction message.
				switch ((RestrictionType)(base.Code))
				{
					case RestrictionType.PurgeParentRestriction:
						str = ResourceUtil.GetString("purgeRestrictionParentDependency");
						str += m_restrictionDependentFiles;
						break;
					// The attached-item case uses the "ItemsLinked" resource and the linked-item
					// case uses "ItemsAttached"; both append the same links text.
					case RestrictionType.PurgeAttachedItemRestriction:
						str = ResourceUtil.GetString("purgeRestrictionItemsLinked");
						str += m_restrictionLinks;
						break;
					case RestrictionType.PurgeLinkedItemRestriction:
						str = ResourceUtil.GetString("purgeRestrictionItemsAttached");
						str += m_restrictionLinks;
						break;
					case RestrictionType.PurgeStateRestriction:						
						str = ResourceUtil.GetString("purgeRestrictionFileLabeled");
						str += m_restrictionLabel;
						break;
					// Check-out and latest-version restrictions carry no detail, so only the
					// resource text is returned.
					case RestrictionType.PurgeCheckOutRestriction:
						str = ResourceUtil.GetString("purgeRestrictionFileLocked");
						break;
					// No restriction yields an empty string, never null.
					case RestrictionType.NoRestriction:
					 	str = string.Empty;
						break;
					case RestrictionType.PurgeActiveVersionRestriction:
						str = ResourceUtil.GetString("purgeRestrictionLatestVersion");
						break;
					default :
						str = ResourceUtil.GetString("purgeRestrictionUnknown");
						break;

					
				}
				return str;

			}
		}
		/// <summary>
		/// return or set links detail values
		/// </summary>
		public string RestrictionLinks
		{
			get{ return m_restrictionLinks;}
			set{m_restrictionLinks=value;}
		}
		/// <summary>
		/// return or set depeendent file detail values
		/// </summary>
		public string RestrictionDependentFiles
		{
			get{ return m_restrictionDependentFiles;}
			set{m_restrictionDependentFiles=value;}
		}
		/// <summary>
		/// return or set the lebel detai values
		/// </summary>
		public string RestrictionLabels
		{
			get{ return m_restrictionLabel;}
			set{m_restrictionLabel=value;}
		}

	}
}
