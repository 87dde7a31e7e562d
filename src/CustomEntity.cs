/*
 * Publishes one custom-entity class to the explorer as two object types.
 * CustomEntityMasterObjectType covers the class container: its tree root, search folder, content
 * view and a "vault{id}path:" URI. CustomEntityObjectType covers individual entities: it runs grid
 * searches, resolves "vault{id}instancepath:" URIs back to entities, and handles "CustomEntity"
 * automation requests. Both fetch the class's subtype from the server with a
 * GetCustomEntitySubtypeByEntityClassId request and keep it, and both get runtime types and node
 * instances from CustomEntityTypeCache. Search limits the server query to the locations in scope,
 * while ResolveObject and Execute turn an entity ID back into a node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.ServiceModel;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Connectivity.Request.Document;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
using Resource=Connectivity.Explorer.Document.Properties.Resources;

namespace Connectivity.Explorer.Document
{    
    /// <summary>
    /// Explorer type for the container node of one entity class; it acts as its own tree node
    /// provider and its own URI resolver.
    /// </summary>
    public class CustomEntityMasterObjectType : IExplorerObjectType, ITreenodeProvider, IObjectResolver
    {
        /// <summary>
        /// Created once in the constructor and returned unchanged by GetSearchFolder.
        /// </summary>
        private IExplorerTreenode m_SearchFolder;
        private readonly string URIscheme;
        private ViewProvider m_viewProvider;
        private EntityClass m_entityClass;
        private Type m_myType;
        private Type m_explorerObjectType;
     	private CustomEntitySubtype m_subType = null;
        
        public CustomEntityMasterObjectType(EntityClass entityClass)
        {
            m_entityClass = entityClass;
            // For a class with Id "ABC" this gives "vaultABCpath:", which URISchemes reports
            // without the colon as "vaultABCpath".
            URIscheme = "vault" + m_entityClass.Id + "path:";
            // Building the search node reads ExplorerObjectType, which needs m_entityClass, so the
            // assignment above has to come first.
            m_SearchFolder = Connectivity.Explorer.Framework.SaveSearchFolder.CreateSearchNode(ExplorerObjectType);
        }

        #region IObjectType

        public override Type Type
        {

            get
            {
                // The runtime type of the cached master instance is looked up on first access and
                // kept for later calls.
                if (m_myType == null)
                {
                    m_myType = CustomEntityTypeCache.Instance.GetCachedCustomEntityMaster(m_entityClass).GetType();
                }
                return m_myType;
            }
        }

        public override ITreenodeProvider TreenodeProvider => this;

        public override IViewProvider ContentViewProvider(IExplorerObject instance)
        {
            // One control and view provider is built on first request and shared by every
            // instance; the instance argument is not used.
            if (m_viewProvider == null)
            {
                IExplorerControl view = new CustomEntityMasterControl(m_entityClass);
                m_viewProvider = new ViewProvider(view, true);
            }

            return m_viewProvider;
        }

        public override bool IsDynamicType()
        {
            return true;
        }

        #endregion

        #region ITreenodeProvider Members

        public IExplorerTreenode GetRootnode()
        {
          // Each call asks the type cache for a new master instance for this class.
          return CustomEntityTypeCache.Instance.CreateCustomEntityMasterInstance(m_entityClass);

        }
        public IExplorerTreenode GetSearchFolder()
        {
            return m_SearchFolder; // returns the node in the search tree
        }


        public IExplorerObjectType GetContainedType()
        {

            // The contained type is the entry in the application's type manager keyed by this
            // class's explorer object type.
            return ExplorerApp.Application.ExplorerTypeManager[this.ExplorerObjectType];
        }

        #endregion

        #region IObjectResolver Members

        public override IObjectResolver ObjectResolver => this;

        public string[] URISchemes => new[] {this.URIscheme.TrimEnd(':')};

        public string GetObjectURI(IExplorerObject current, IExplorerObject container)
        {
            // The URI is always the scheme plus "$", whatever objects are passed. ResolveObject
            // below ignores the URI text, so any URI with this scheme resolves to a fresh master
            // node.
            return URIscheme + "$";
        }
        public IExplorerObject ResolveObject(string uri)
        {
            return CustomEntityTypeCache.Instance.CreateCustomEntityMasterInstance(m_entityClass);
        }

        public string GetObjectImageMetaData(IExplorerObject current, IExplorerObject container)
        {
            return string.Empty; //we are not in the search folder so we don't need one
        }

        public ImageInfo ResolveObjectImage(string uri, string metaData)
        {
            return new ImageInfo(m_entityClass.Id, CustomEntitySubtype.GetImage(16,16));
        }

        #endregion

        /// <summary>
        /// Two master types are equal when they wrap equal entity classes.
        /// </summary>
        public override bool Equals(object obj)
        {
            CustomEntityMasterObjectType entityMaster = obj as CustomEntityMasterObjectType;
            if (entityMaster == null)
            {
                return false;
            }

            return entityMaster.m_entityClass.Equals(m_entityClass);
        }

        // we override this to get rid off the compiler warning
        public override int GetHashCode()
        {
          return base.GetHashCode();
        }

        public CustomEntitySubtype CustomEntitySubtype
        {
            get
            {
                // Fetched from the server on first access. If the request yields null, the field
                // stays null and the next access sends the request again.
                if (m_subType == null)
                {
                    GetCustomEntitySubtypeByEntityClassId request = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, m_entityClass.Id);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_subType = request.Result;
                }
                return m_subType;
            }
        }

        private Type ExplorerObjectType
        {
            get
            {
                // Resolved through the type cache on first use and then kept.
                if (m_explorerObjectType == null)
                {
                    m_explorerObjectType = CustomEntityTypeCache.Instance.GetCachedCustomEntityExplorerObjectType(m_entityClass);
                }
                return m_explorerObjectType;
            }

        }

    }


    /// <summary>
    /// Explorer type for the entities of one class. It supplies searches, a preview view, URI
    /// resolution and automation handling.
    /// </summary>
    public class CustomEntityObjectType : IExplorerObjectType, ISearchProvider, IObjectResolver, IAutomationHandler
    {
        private EntityClass m_entityClass;
        private Type m_explorerObjectType = null;
        private IViewProvider m_viewProvider;
        private CustomEntitySubtype m_subType = null;
        public const string CUSTOM_ENTITY_AUTOMATION_HANDLER = "CustomEntity";
        readonly string URIscheme;


        /// <summary>
        /// Without an entity class, URIscheme and m_entityClass stay null. SearchTypeName is then
        /// "CustomEntityMaster", Type is null, and Search uses only the class-independent branches.
        /// </summary>
        public CustomEntityObjectType()
        {
            // Register ourselves as an automation handler
            AutomationOperations.RegisterHandler(CUSTOM_ENTITY_AUTOMATION_HANDLER, this);
        }

        public CustomEntityObjectType(EntityClass entityClass)
        {
            // Register ourselves as an automation handler
            AutomationOperations.RegisterHandler(CUSTOM_ENTITY_AUTOMATION_HANDLER, this);

            m_entityClass = entityClass;
            // For class "ABC" entity URIs take the form "vaultABCinstancepath:" followed by the
            // persistable ID.
            URIscheme = "vault" + m_entityClass.Id + "instancepath:";
        }

        private Type ExplorerObjectType
        {
            get
            {
                // With no entity class this stays null, so Type is null for the parameterless
                // instance.
                if (m_explorerObjectType == null && m_entityClass != null)
                {
                    m_explorerObjectType = CustomEntityTypeCache.Instance.GetCachedCustomEntityExplorerObjectType(m_entityClass);
                }
                return m_explorerObjectType;
            }
        }

        public CustomEntitySubtype CustomEntitySubtype
        {
            get
            {
                if (m_subType == null)
                {
                    GetCustomEntitySubtypeByEntityClassId request = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, m_entityClass.Id);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_subType = request.Result;
                }
                return m_subType;
            }
        }

        /// <summary>
        /// Grid name built from the subtype, so a plural display name of "Parts" gives "Parts
        /// Grid".
        /// </summary>
        public string ServiceName => CustomEntitySubtype.PluralDisplayName + " Grid";

        #region IObjectType overrides
        public override Type Type
        {

            get
            {
                return this.ExplorerObjectType;
            }
        }

        public override ISearchProvider SearchProvider => this;

        public override bool IsDynamicType()
        {
            return true;
        }

        #endregion

        public override IViewProvider PreviewViewProvider(IExplorerObject instance)
        {
            // Built once and shared by every instance.
            if (this.m_viewProvider == null)
            {
                IExplorerControl control = new CustomEntityPreviewControl();
                this.m_viewProvider = new ViewProvider(control, false);
            }

            return this.m_viewProvider;
        }

        #region IObjectResolver Members

        public override IObjectResolver ObjectResolver => this;

        public string SearchTypeName
        {
            get
            {
                // The search type is keyed by the class ID, or by a fixed name when no class is
                // bound.
                return m_entityClass != null? m_entityClass.Id: "CustomEntityMaster";
            }
        }

        /// <summary>
        /// Defaults the out values, checks that the class still exists and that the conditions
        /// apply, and collects the scope from the search locations. It then runs one of three
        /// server queries: for this class's subtype, for the whole vault without a subtype filter,
        /// or for the subtypes of the master nodes in scope. Each hit is wrapped in an explorer
        /// object.
        /// </summary>
        public IList<IExplorerObject> Search(SearchData searchData, GridPageController.PageContext context, out string resultBookmark, out int totalRowCount, out IndexingStatus indexingStatus, out int numRestrictedObjects)
        {
            resultBookmark = string.Empty;
            totalRowCount = 0;
            indexingStatus = IndexingStatus.Empty;
            numRestrictedObjects = 0;

            CustomEntitySubtype customEntitySubtype= null;
            Exception searchException = null;
            if (m_entityClass != null)
            {
                // The subtype is requested again instead of read from the cached property, so a
                // class removed on the server is noticed on each search. The user is told and gets
                // an empty list.
                GetCustomEntitySubtypeByEntityClassId request = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, m_entityClass.Id);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                customEntitySubtype= request.Result;
                if (customEntitySubtype == null)
                {
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(
                        string.Format(Resource.HasBeenRemoved, m_entityClass.DisplayName),
                        string.Empty,
                        ButtonConfiguration.OK);
                    IList<IExplorerObject> empty = new List<IExplorerObject>();
                    return empty;
                }
            }

            SearchParameters searchParameters = searchData.m_searchParameters;
            List<SearchCondition> searchConditions = searchParameters.GetServerConditions();

            //make sure the property is valid.
            PropertyDefinitionDictionary propDefs = ConnectionManager.Instance.Connection.PropertyManager.GetPropertyDefinitions("CUSTENT", null, PropertyDefinitionFilter.IncludeAll);
            foreach (SearchCondition searchCondition in searchConditions)
            {
                // A condition without a property key is treated as having no matching definition.
                Connectivity.Request.Foundation.Currency.PropertyDefinition propDef = (searchCondition.PropertyKey == null ? null : propDefs[searchCondition.PropertyKey]);

                // Returns empty only for a multi-property search whose non-empty key is not a
                // custom-entity property. Otherwise unknown keys are passed on to the server.
                if (propDef == null && searchParameters.PropertyProvider is MultiPropertyProvider &&
                    searchCondition.PropertyKey != null && searchCondition.PropertyKey != String.Empty)
                {
                    //We are doing multi property search, and the property is not applicable for custom entity objects.
                    return new List<IExplorerObject>();
                }
            }

            Dictionary<string, CustomEntitySubtype> entityClassIdCustomEntitySubtypeDictionary = new Dictionary<string, CustomEntitySubtype>();

            bool isSearchInVault = false;

            // Records the subtype of each master location, keyed by class ID so that repeats
            // overwrite. The loop stops at the first Vault location, so later locations are not
            // examined.
            foreach (LocationContext lc in searchParameters.Locations)
            {
                IExplorerObject expObj = lc.GetExplorerObject(true);

                CustomEntityMaster customEntityMaster;
                if ((customEntityMaster = expObj as CustomEntityMaster) != null)
                {
                    entityClassIdCustomEntitySubtypeDictionary[customEntityMaster.EntityClass.Id] = customEntityMaster.CustomEntitySubtype;
                }

                if (expObj is Vault)
                {
                    isSearchInVault = true;
                    break;
                }
            }

            IList<CustomEntity> customEntities;

            if (m_entityClass != null)
            {
                // A class-bound type searches only when the vault root or its own master node is
                // in scope, and it filters by its subtype's system name.
                if (isSearchInVault == true || entityClassIdCustomEntitySubtypeDictionary.ContainsKey(m_entityClass.Id))
                {
                    customEntities = RequestWrapper.FindCustomEntitiesBySearchConditions(
                        customEntitySubtype.SystemName,
                        searchConditions,
                        context.InitialGridSort,
                        context.Bookmark,
                        ref resultBookmark,
                        ref totalRowCount,
                        ref indexingStatus,
                        ref searchException
                        );
                    if (searchException != null)
                    {
                        // Errors from the wrapper come back through the ref argument and are
                        // rethrown here.
                        throw searchException;
                    }
                }
                else //supplied custom entity subtype does not contain in search scope.
                {
                    return new List<IExplorerObject>();
                }

            }
            else if (isSearchInVault == true)
            {
                customEntities = RequestWrapper.FindCustomEntitiesBySearchConditions(
                    searchConditions,
                            context.InitialGridSort,
                            context.Bookmark,
                            ref resultBookmark,
                            ref totalRowCount,
                            ref indexingStatus,
                            ref searchException
                            );
                if (searchException != null)
                {
                    throw searchException;
                }
            }
            else if (entityClassIdCustomEntitySubtypeDictionary != null && entityClassIdCustomEntitySubtypeDictionary.Count > 0)
            {
                // Lists the system names of every subtype collected from the master locations, so
                // the query covers just those classes.
                List<string> subTypeNames = new List<CustomEntitySubtype>(entityClassIdCustomEntitySubtypeDictionary.Values).ConvertAll<string>(x => { return x.SystemName; });

                customEntities = RequestWrapper.FindCustomEntitiesBySearchConditions(subTypeNames,
                    searchConditions,
                    context.InitialGridSort,
                    context.Bookmark,
                    ref resultBookmark,
                    ref totalRowCount,
                    ref indexingStatus,
                    ref searchException);
                if (searchException != null)
                {
                    throw searchException;
                }
            }
            else
            {
                //No search in vault, or no any valid custom entity type in search folder container.
                //So we return empty value like other explorer type.
                return new List<IExplorerObject>();
            }

            List<IExplorerObject> objList = new List<IExplorerObject>();
            // A null result from the wrapper yields an empty list.
            if (customEntities != null)
            {
                foreach (CustomEntity ent in customEntities)
                {
                    CustomEntityExplorerObject obj= null;

                    obj = CustomEntityTypeCache.Instance.CreateCustomEntityExplorerObjectInstance(ent);

                    objList.Add(obj);
                }
            }
            return objList;
        }

        public bool HasCapability(ESearchCapabilities capability)
        {
            // Reports no extra search capabilities.
            return false; // no capabilites
        }

        public List<IExplorerTreenode> GetDefaultSearchLocations()
        {
            List<IExplorerTreenode> defaultSearchLocationList = new List<IExplorerTreenode>();

            // The only default location is the master node for this type's class.
            defaultSearchLocationList.Add(CustomEntityTypeCache.Instance.CreateCustomEntityMasterInstance(m_entityClass));
            return defaultSearchLocationList;
        }

        #endregion

        #region IObjectResolver Members

        public string[] URISchemes => new[] {this.URIscheme.TrimEnd(':')};

        public string GetObjectURI(IExplorerObject current, IExplorerObject container)
        {
            CustomEntityExplorerObject cust = current as CustomEntityExplorerObject;
            if (cust == null)
                throw new ApplicationException("Invalid object type");

            // For example, "vaultABCinstancepath:" followed by persistable ID "42" gives
            // "vaultABCinstancepath:42".
            return URIscheme + cust.CustomEntity.PersistableId.ToString();
        }

        /// <summary>
        /// Removes the scheme to get a persistable ID and looks the entity up. It returns null for
        /// another scheme, no match, a cloaked entity, or any exception.
        /// </summary>
        public IExplorerObject ResolveObject(string uri)
        {
            //uri contains the custom entity's PersistableId
            try
            {
                if (uri.StartsWith(URIscheme))
                {
                    string pId = uri.Substring(URIscheme.Length);

                    List<string> persistableIds = new List<string>();
                    persistableIds.Add(pId);

                    List<CustomEntity> customEntities = RequestWrapper.FindCustomEntitiesByPersistableIds(persistableIds);

                    if (customEntities == null || customEntities.Count == 0 || customEntities[0] == null || customEntities[0].IsCloaked)
                    {
                        return null;
                    }

                    return CustomEntityTypeCache.Instance.CreateCustomEntityExplorerObjectInstance(customEntities[0]);
                }
            }
            catch
            {
            }
            return null;
        }

        public string GetObjectImageMetaData(IExplorerObject current, IExplorerObject container)
        {
            return String.Empty;
        }

        public ImageInfo ResolveObjectImage(string uri, string metaData)
        {
            return new ImageInfo(m_entityClass.Id, CustomEntitySubtype.GetImage(16, 16));
        }
        #endregion


        #region IAutomationHandler Members
        /// <summary>
        /// Called by an IAutomationOperator implementation when an Execute call 
        /// with this implementation's handlerID occurs
        /// </summary>
        /// <param name="operation"></param>
        public void Execute(AutomationOperation operation)
        {
            // The ObjectID holds the class ID before its last '/'. For "ABC/42" the class is
            // "ABC".
            EntityClass ent = ConnectionManager.Instance.Connection.ConfigurationManager.GetEntityClass(operation.ObjectID.Substring(0, operation.ObjectID.LastIndexOf(Path.AltDirectorySeparatorChar)));
            CustomEntityMaster cem = CustomEntityTypeCache.Instance.GetCachedCustomEntityMaster(ent);
            // A new master is used when the cache holds none for the class.
            if (cem == null)
                cem = new CustomEntityMaster(ent);                      // new Custom Entity Master                

            LocationContext lc = new LocationContext(cem);              // LocationContext for the Custom Entity Master

            LocationContext selection = new LocationContext();          // LocationContext to receive path

            // Replacing the '/' turns "ABC/42" into "vaultABCinstancepath:42", the same form
            // GetObjectURI produces. Every '/' is replaced, not only the last one.
            selection.URI = "vault" + operation.ObjectID.Replace(Path.AltDirectorySeparatorChar.ToString(), "instancepath:");

            // The shortcut first navigates to the master node and then selects the entity given by
            // the view URI.
            ShortcutMgr.Shortcut sc = new ShortcutMgr.Shortcut();       // Starting point - new CustomEntityMaster
            sc.ViewContext = selection;                                 // Custom Entity LocationContext with path
            sc.NavigationContext = lc;

            // If selection fails, the user gets an error naming the requested ObjectID.
            if (!sc.Select(null, false)) // true == async
            {
                string caption = Resource.IDS_Null_Custom_Entity_Found_Caption;
                string message = string.Format(Resource.IDS_Null_Custom_Entity_Found_Message, operation.ObjectID);
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(message, caption);
            }
        }
        #endregion
    }
}
