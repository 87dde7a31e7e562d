/*
 * Represents vault files in the explorer, and one instance serves as this type's search provider
 * and object resolver. File URIs are "vaultfilepath:" followed by a folder path, "/" and the file
 * name. GetObjectURI builds these URIs and ResolveObject turns them back into files, hiding hidden
 * files unless the visibility setting shows all files. Search turns client search parameters into
 * server conditions and folder ids and calls Files.FindFileVersions. After a content-indexing
 * error it retries without full-text conditions if the user agrees. The constructor registers the
 * instance as the "File" automation handler, and its Execute navigates to a file path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Web.Services.Protocols;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.ShortcutMgr;
using static Connectivity.Explorer.Framework.AnyObjectType;
using Connectivity.Services.Document;
using Connectivity.Utilities;
using Connectivity.Common;
using System.Drawing;
using Connectivity.Explorer.Document.Utilities;
using SearchCondition = Connectivity.Request.Foundation.Currency.SearchCondition;
using SearchType = Connectivity.Request.Foundation.Currency.SearchType;


namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Explorer object type for vault files.
	/// </summary>
	public class FileObjectType : IExplorerObjectType, ISearchProvider,IObjectResolver,IAutomationHandler, IAnySearchIconMappings
	{
		/// <summary>
		/// Handler name under which the constructor registers this instance with
		/// AutomationOperations.
		/// </summary>
		public const string FILE_AUTOMATION_HANDLER = "File";
		/// <summary>
		/// Every *_ID constant here is 0L. Several *_KEY strings are identical to column keys added
		/// by the grid state Reset methods.
		/// </summary>
		public const long PROP_VAULT_STATUS_ID = 0L;
		public const string PROP_VAULT_STATUS_KEY = "VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string";

		public const long PROP_FILE_TYPE_ID = 0L;
		public const string PROP_FILE_TYPE_KEY = "FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string";

		public const long PROP_ATTACHMENTS_ID = 0L;
		public const string PROP_ATTACHMENTS_KEY = "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string";

		public const long PROP_VAULT_PATH_ID = 0L;
		public const string PROP_VAULT_PATH_KEY = "VaultPath!6c6a654f-9687-4a9e-8450-c2edbed5033e!string";

		public const long PROP_PINNED_ID = 0L;
		public const string PROP_PINNED_KEY = "Pinned!e8eaa6c3-6e37-459c-aa07-a1c9cb6b7e4d!bit";

		public const long PROP_FILE_ISONSITE_ID = 0L;
		public const string PROP_FILE_ISONSITE_KEY = "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit"; 
		/// <summary>
		/// These keys have no paired ID constant. The create user name, version number, comment,
		/// check-in date and client file name keys equal default grid columns.
		/// </summary>
		public const string PROP_CREATE_USER_NAME_KEY = "0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar";
		public const string PROP_VERSION_NUMBER_KEY = "0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int";

		public const string PROP_COMMENT_KEY = "1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar";
		public const string PROP_CHECKIN_DATE_KEY = "1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime";
		public const string PROP_CLIENT_FILE_NAME_KEY = "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar";
		public const string PROP_DOC_THUMBNAIL_KEY = "17!f29f85e0-4ff9-1068-ab91-08002b27b3d9!image";
		public const string PROP_NUM_ATTACHMENTS_KEY = "0!e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4!int";
		public const string PROP_ITEM_LINKED_KEY = "3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit";
		public const string PROP_LOCKED_KEY = "3!4b42be8a-137a-401c-b9b2-2eaf8619224a!bit";
		public const string PROP_FILE_STATUS_KEY = "5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar";
		public const string PROP_LIFE_CYCLE_KEY = "4!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar";
		public const string PROP_REVISION_NUMBER_KEY = "0!ef4a7fb8-764a-48a1-9b42-879f9b457374!nvarchar";
		
		/// <summary>
		/// Built on the first read of ViewProvider and reused after that.
		/// </summary>
		private ViewProvider m_viewProvider = null;
		/// <summary>
		/// Localized type name loaded by the constructor and returned by SearchTypeName.
		/// </summary>
		private string m_name;
		/// <summary>
		/// Prefix of every URI this type builds or resolves. URISchemes reports it with the
		/// trailing colon removed.
		/// </summary>
		private readonly string URIscheme = "vaultfilepath:";
	
		public FileObjectType() 
		{			
			this.m_name = Utilities.ResourceUtil.GetString("fileObjectTypeName");
		
			// Register ourselves for automation events
			AutomationOperations.RegisterHandler(FILE_AUTOMATION_HANDLER, this);
		}
	
		/// <summary>
		/// This property contains the type of the object.
		/// </summary>
		public override System.Type Type
		{
			get
			{
				// Files are DocFile objects; Search looks up the property cache under the same
				// type.
				return typeof(DocFile);
			}
		}

		/// <summary>
		/// Object Type should return the search provider.
		/// </summary>	
		public override ISearchProvider SearchProvider
		{
			get
			{
				// The type implements ISearchProvider itself, so the Search methods below handle
				// its searches.
				return this;
			}
		}
		/// <summary>
		/// Provides the UI View control for Files.
		/// </summary>
		public override IViewProvider ViewProvider
		{
			get
			{
				// The first access wraps a new FileViewControl in a ViewProvider, and later
				// accesses return that same provider.
				if (m_viewProvider == null)
				{
					IExplorerControl view = new FileViewControl();
					m_viewProvider = new ViewProvider(view, false);
				}
				return m_viewProvider;
			}
		}
		
		// Command Menu scheme
		public override CommandMenu CommandMenu
		{
			get{return DocumentMenu.Instance.FileCommandMenu;}
		}


		/// <summary>
		/// The object type should return an object resolver.
		/// </summary>
		public override IObjectResolver ObjectResolver
		{
			get{return this;}
		}
		/// <summary>
		/// Return the uri scheme
		/// </summary>
		public string [] URISchemes
		{
			get
			{
				// Yields the single scheme "vaultfilepath".
				return new string [] {URIscheme.TrimEnd(':')};
				
			}
		}
	
		/// <summary>
		/// uri is used by all the proper ronamed functions
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		private IExplorerObject ResolveObject_(string uri)
		{
			// A URI without the scheme prefix yields null without any lookup.
			if (uri.StartsWith(URIscheme)==false)
				return null;
			// The path after the prefix is looked up, e.g. "vaultfilepath:Root/Parts/a.txt" gives
			// "Root/Parts/a.txt".
			File file= Files.FindFilebyPath(uri.Substring(URIscheme.Length));
			// A missing file yields null, and so does a hidden file unless HiddenFilesVisibility
			// is AllFiles.
			if (file==null||(HiddenFilesVisibility.Setting!=Connectivity.Services.Document.File.Attributes.AllFiles && file.Hidden))
				return null;
			// Looks the path up again and returns that result as an IExplorerObject, or null if
			// the cast fails.
			return Files.FindFilebyPath(uri.Substring(URIscheme.Length)) as IExplorerObject;
		}
		/// <summary>
		/// Resolve a object from the uri
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		public IExplorerObject ResolveObject(string uri)
		{
			try
			{
				// Any exception, including the one a null uri raises in StartsWith, is swallowed
				// and reported as null.
				return ResolveObject_(uri);
			}
			catch
			{
			}
			return null;
		}
		/// <summary>
		/// Create the object uri
		/// </summary>
		/// <param name="current">the object whose uri needs to be generated</param>
		/// <param name="container">Folder object containing the file</param>
		/// <returns></returns>
		public string GetObjectURI(IExplorerObject current,IExplorerObject container)
		{
			// The arguments must be a File in a Folder; any other pair throws ApplicationException
			// with a localized message.
			Folder folder = container as Folder;
			File file = current as File;
			if(folder == null || file == null)
			{
				throw new ApplicationException(ResourceUtil.GetString("invalidObjectType"));
			}
			// E.g. folder FullName "Root/Parts" and file "a.txt" give
			// "vaultfilepath:Root/Parts/a.txt", a form ResolveObject_ accepts.
			return URIscheme + folder.FullName + '/' + file.Name;
		}
		/// <summary>
		/// Get the object's image meta data
		/// </summary>
		/// <param name="current"></param>
		/// <param name="container"></param>
		/// <returns></returns>
		public string GetObjectImageMetaData(IExplorerObject current, IExplorerObject container)
		{
			// The metadata is the file name, or empty for non-file objects. ResolveObjectImage
			// later uses it for an extension-based icon.
			string metaData = string.Empty;
			File file = current as File;
			if(file != null)
			{
				metaData = file.Name;
			}

			return metaData;
		}

		/// <summary>
		/// Resolve the object image
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="metaData"></param>
		/// <param name="typeEnum"></param>
		/// <returns></returns>
		public int ResolveObjectImage(string uri,string metaData, Connectivity.Explorer.Framework.ImageType typeEnum)
		{
            System.Diagnostics.Debug.Assert(ExplorerApp.ImageManager != null, "ImageManager has not been set");

			// Null or empty metadata leaves no name to take an icon from, so the method returns -1
			// without resolving the URI.
			if(metaData == null || metaData == string.Empty)
			{
				return -1;
			}	
			// A resolved file supplies its own image index. If the URI no longer resolves, the
			// stored name's extension picks an icon from the "stock16x16" set.
			IExplorerObject exObj = ResolveObject(uri);
			if (exObj!=null)
				return exObj.GetImageIndex(typeEnum);
			return ExplorerApp.ImageManager.FindExtensionIndex("stock16x16",metaData);        
		}
		#region ISearchProvider
		/// <summary>
		/// Return the file object type name
		/// </summary>
		public string SearchTypeName
		{
			get {return m_name;}
		}
		/// <summary>
		/// check the search capability
		/// </summary>
		/// <param name="capability"></param>
		/// <returns></returns>
		public bool HasCapability(ESearchCapabilities capability)
		{
			//supports all capabilities
			switch(capability)
			{
				// The switch changes nothing: every capability, listed or not, reports true.
				case ESearchCapabilities.SearchAll:
				case ESearchCapabilities.RecursiveSearch:
					break;
			}
			return true;
		}

        #region Search Method
		/// <summary>
		/// Returns the matching file versions. It returns an empty list when no location is
		/// searchable or an unknown keyed property meets a MultiPropertyProvider. It returns null
		/// when a content-indexing error is not retried.
		/// </summary>
		public ArrayList Search(SearchData srchData,Connectivity.Services.Document.File.Attributes fileAttribs)
		{            

            SearchParameters searchParameters = srchData.m_searchParameters;
			// With no server conditions, an All condition with a null property and an empty value
			// is added, so an empty query matches everything in the locations.
			ArrayList conditions = searchParameters.GetServerConditions();
			if(conditions.Count == 0)
			{
				SearchCondition all = new SearchCondition(null, SearchType.All, string.Empty);
				conditions.Add(all);
			}

			//Setup search conditions
			Connectivity.Services.Document.File.SearchCondition[] serverconditions = new Connectivity.Services.Document.File.SearchCondition[conditions.Count];
            for (int i = 0; i < conditions.Count; i++)
            {
                SearchCondition cond = conditions[i] as SearchCondition;

                serverconditions[i] = new Connectivity.Services.Document.File.SearchCondition();
                // The server operator is the numeric value of the client SearchType.
                serverconditions[i].SearchOperator = (long)(cond.Type);
                Connectivity.Request.Foundation.Currency.PropertyDefinition pd = null;
                // Looks up the condition's key in the DocFile property cache. A missing key,
                // manager, cache or definition leaves pd null.
                if (cond.PropertyKey != null && ExplorerApp.PropertyManager != null)
                {
                    // Find the provider cache for files
                    PropertyProvider propProvider = ExplorerApp.PropertyManager.GetProviderCache(typeof(Connectivity.Explorer.Document.DocFile));
                    if (propProvider != null)
                    {
                        pd = propProvider.Definitions[cond.PropertyKey];
                    }
                }

                // Without a definition, the condition searches all properties with ID 0L, or full
                // text when SearchFullContent is set.
                if (pd == null)
                {
                    // Return if not search all with propertyDefinitionID is not 0L 
                    if (cond.PropertyKey != null && cond.PropertyKey != string.Empty && searchParameters.PropertyProvider is MultiPropertyProvider)
                    {
                        return new ArrayList();
                    }

                    if (searchParameters.SearchFullContent)
                    {
                        serverconditions[i].PropSearchType = Connectivity.Services.Document.File.SearchCondition.PropertySearchType.FullTextSearch;
                    }
                    else
                    {
                        serverconditions[i].PropSearchType = Connectivity.Services.Document.File.SearchCondition.PropertySearchType.SearchAll;
                    }
                    serverconditions[i].PropertyDefinitionID = 0L;
                }
                else
                {
                    serverconditions[i].PropertyDefinitionID = pd.Id;
                }

                // A null value leaves SearchText at the server condition's default.
                if (cond.Value != null)
                {
                    serverconditions[i].SearchText = cond.Value;
                }
            }

            // Searchall becomes true once any Vault or folder location is found.
            bool Searchall = false;
            ArrayList folderIds = new ArrayList();
            // A Vault location, or the vault root with subfolders requested, clears the collected
            // ids, forces a recursive search and ends the loop. Other folders add their ids. E.g.
            // locations [folder 12, vault root with subfolders] end with no ids and
            // SearchSubfolders true.
            for (int j = 0; j < searchParameters.Locations.Count; j++)
            {
                LocationContext loc = searchParameters.Locations[j] as LocationContext;
                if (loc != null)
                {
                    IExplorerObject obj = loc.GetExplorerObject(true);
                    Connectivity.Services.Document.Folder folder = obj as Connectivity.Services.Document.Folder;
                    if ((obj is Vault) || (folder != null && folder.IsVaultRoot && searchParameters.SearchSubfolders))
                    {
                        Searchall = true;
                        folderIds.Clear();
                        searchParameters.SearchSubfolders = true;
                        break;
                    }
                    else if (folder != null)
                    {
                        Searchall = true;
                        folderIds.Add(folder.Id);
                    }
                }
            }            

            if (!Searchall)
            {
                // Without a Vault or folder location, no server call is made.
                return new ArrayList();
            }

            ArrayList files = null;

            // In the vault-wide case an empty folder id array is sent.
            try
            {
                // The last-iteration argument passes LastIterationOnly, as the retry below does.
                files = Files.FindFileVersions((long[])folderIds.ToArray(typeof(long)), searchParameters.SearchSubfolders,
                           serverconditions, searchParameters.LatestOnly, searchParameters.LastIterationOnly,
                           fileAttribs, true); //Search all the stale versions as well
            }

            catch (SoapException ex)
            {
                // Only server error codes 1105 and 1106 are handled. Each picks its message by
                // suffix, e.g. resource "contentIndexingDisabled_1105".
                string errorcode= Connectivity.Common.Utilities.GetExceptionErrorCode (ex);
                if (errorcode=="1105" || errorcode=="1106")
                {
                    string message = ResourceUtil.GetString("contentIndexingDisabled_" + errorcode);                    
                    DialogResult result = CommonMessageBox.Show(message, ExplorerApp.Application.Name, ButtonType.YesNo);
                    // On Yes, full-text conditions are changed in place to SearchAll and the query
                    // runs once more. On No, or with no full-text condition, files stays null and
                    // null is returned.
                    if (result == DialogResult.Yes)
                    {
                        bool doSearchAgain = false;
                        foreach (Connectivity.Services.Document.File.SearchCondition c in serverconditions)
                        {
                            if (c.PropSearchType == Connectivity.Services.Document.File.SearchCondition.PropertySearchType.FullTextSearch)
                            {
                                doSearchAgain = true;
                                c.PropSearchType = Connectivity.Services.Document.File.SearchCondition.PropertySearchType.SearchAll;
                            }
                        }
                        if (doSearchAgain)
                        {
                            files = Files.FindFileVersions((long[])folderIds.ToArray(typeof(long)), searchParameters.SearchSubfolders,
                            serverconditions, searchParameters.LatestOnly, searchParameters.LastIterationOnly,
                            fileAttribs, true); 
                        }
                    }
                }
                else
                {
                    // Any other SOAP error reaches the caller.
                    throw ex;
                }

            }
            return files;
		}

        public ArrayList Search(SearchData srchData)
        {
            // Filters by the current hidden-file visibility setting.
            return Search(srchData, HiddenFilesVisibility.Setting);
        }
        #endregion

		#endregion		


		#region IAutomationHandler
		/// <summary>
		/// Execute the automation operation
		/// </summary>
		/// <param name="operation"></param>
		public void Execute(AutomationOperation operation)
		{
            // Substring(1) drops ObjectID's first character, and the result is trimmed at the last
            // '/' to give the folder to navigate to. E.g. root URI R and ObjectID "/Parts/a.txt"
            // give R + "Parts". The combined string must contain a '/' or Substring throws.
            LocationContext rootFolderContext = new LocationContext(Folders.GetRootFolder() as DocFolder);
            string uri = rootFolderContext.URI + operation.ObjectID.Substring(1);
            rootFolderContext.URI = uri.Substring(0, uri.LastIndexOf('/'));
            LocationContext viewContext = new LocationContext();
            // The view target is the same ObjectID behind the file scheme, which ResolveObject can
            // resolve.
            viewContext.URI = URIscheme + operation.ObjectID;
			
			ShortcutMgr.Shortcut shortcut = new ShortcutMgr.Shortcut();
            shortcut.ViewContext = viewContext;
            shortcut.NavigationContext = rootFolderContext;

            // If the shortcut cannot be selected, the user sees a localized message with the
            // ObjectID formatted in.
            if (shortcut.Select(null) == false)
            {
                string caption = ResourceUtil.GetString("IDS_Null_File_Found_Caption");
                string message = string.Format(ResourceUtil.GetString("IDS_Null_File_Found_Message"), operation.ObjectID);
                CommonMessageBox.Show(message, caption);
            }
		}
		#endregion

		#region IAnySearchIconMappings
		/// <summary>
		/// Maps "CF" to the checked-out branching icon and "CM" to the checked-in one. Existing
		/// entries under these keys are overwritten.
		/// </summary>
		public void GetIconMappings(IDictionary<string, Image> iconMap)
		{
			iconMap["CF"] = FrameworkImages.GetImage(FrameworkImages.ImageIds16.NCheckedOutFileBranching);
			iconMap["CM"] = FrameworkImages.GetImage(FrameworkImages.ImageIds16.NCheckedInFileBranching);
		}
		#endregion
	}
}
