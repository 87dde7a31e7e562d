/*
 * Static methods forward each get and set of vault-wide settings straight to the knowledge vault
 * services of Folders.DocumentService. These settings cover unique file names, file status
 * tracking, the filter configuration XML, DWF attachment and publish folder, and the enforced
 * working folder. No caching, checks or defaults are added along the way.
 */
namespace Connectivity.Explorer.Document
{
	public class KnowledgeVaults
	{
		/// <summary>
		/// Fetched anew on every call, so each method uses whatever service object
		/// Folders.DocumentService holds at that moment.
		/// </summary>
		private static Connectivity.Services.Document.KnowledgeVaults KnowledgeVaultServices
		{
			get
			{
				return Folders.DocumentService.KnowledgeVaultServices;
			}
		}
		public static bool GetUniqueFileNameRequired()
		{
			return KnowledgeVaultServices.GetUniqueFileNameRequired();
		}
		public static void SetUniqueFileNameRequired(bool required)
		{
			KnowledgeVaultServices.SetUniqueFileNameRequired(required);
		}
		public static bool GetTrackFileStatus()
		{
			return KnowledgeVaultServices.GetTrackFileStatus();
		}
		public static void SetTrackFileStatus(bool trackFileStatus)
		{
			KnowledgeVaultServices.SetTrackFileStatus(trackFileStatus);
		}
		/// <summary>
		/// The filter configuration is the only setting here with a getter and no setter.
		/// </summary>
		public static string GetFilterConfigXML()
		{
			return KnowledgeVaultServices.GetFilterConfigXML();
		}
		public static bool GetEnableDWFAttachment()
		{
			return KnowledgeVaultServices.GetEnableDWFAttachment();
		}
		public static void SetEnableDWFAttachment( bool enabled )
		{
			KnowledgeVaultServices.SetEnableDWFAttachment( enabled );
		}
		public static string GetDWFPublishFolderLocation()
		{
			return KnowledgeVaultServices.GetDWFPublishFolderLocation();
		}
		public static void SetDWFPublishFolderLocation( string location )
		{
			KnowledgeVaultServices.SetDWFPublishFolderLocation( location );
		}
		public static bool GetDWFPublishFolderStructure()
		{
			return KnowledgeVaultServices.GetDWFPublishFolderStructure();
		}
		public static void SetDWFPublishFolderStructure( bool preserve )
		{
			KnowledgeVaultServices.SetDWFPublishFolderStructure( preserve );
		}
		public static bool GetEnforceWorkingFolder()
		{
			return KnowledgeVaultServices.GetEnforceWorkingFolder();
		}
		public static void SetEnforceWorkingFolder( bool enforce )
		{
			KnowledgeVaultServices.SetEnforceWorkingFolder( enforce );
		}
		/// <summary>
		/// The location is stored separately from the enforce flag, so setting one leaves the other
		/// unchanged.
		/// </summary>
		public static string GetRequiredWorkingFolderLocation()
		{
			return KnowledgeVaultServices.GetRequiredWorkingFolderLocation();
		}
		public static void SetRequiredWorkingFolderLocation( string location )
		{
			KnowledgeVaultServices.SetRequiredWorkingFolderLocation( location );
		}
	}
}
