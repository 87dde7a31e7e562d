using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Connectivity.Explorer.Document;
using DevExpress.Utils;
using Connectivity.Common;
using Connectivity.Request.Foundation.Requests;
using Autodesk.Connectivity.WebServices;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Application.VaultBase;
using IEntity = Connectivity.Request.Foundation.Currency.IEntity;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Property provider for all custom entities
    /// </summary>
    public class CustomEntityObjectTypePropertyProvider : PropertyProvider, PropertyProvider.IPropertyDefinitionProvider, PropertyProvider.IPropertyValueProvider
    {
        /// <summary>
        /// Null when the generic custom entity folder constructor was used; members that
        /// dereference it (CustomEntitySubtype, the EntityIcon header image) then throw.
        /// </summary>
        private EntityClass m_entityClass;
        private CustomEntitySubtype m_subType;
        /// <summary>
        /// Stays null until LoadDefinitions runs, so GetDataTip's index lookups depend on
        /// definitions having been loaded first.
        /// </summary>
        private PropertyDefinitionDictionary m_propertyList;	// entityClass property definitions
        /// <summary>
        /// Filled by GetPropertyValues and read by GetDataTip, so category tips for a row are empty
        /// until its values have been fetched once.
        /// </summary>
        private PropertyValues m_categoryToolTipCache = new PropertyValues();
        private PropertyValues m_stateToolTipCache = new PropertyValues();

        // Constructor for generic custom entity folder
        public CustomEntityObjectTypePropertyProvider(Type explorerObjectBaseType)
                : base(explorerObjectBaseType)
        {
            Name = "CustomEntityMaster";	// generic custom entity folder does not get translated.
            DefinitionProvider = this;
            ValueProvider = this;
            CustomEntityProviderType = CustomEntityType.ProviderForAllCustomEntityExplorerObjects;
        }

        // constructor for the specific entityClass folder
        public CustomEntityObjectTypePropertyProvider(EntityClass entityClass, Type explorerObjectBaseType)
                : base(explorerObjectBaseType)
        {
            m_entityClass = entityClass;
            // Reading the subtype here sends a server request during construction, so building
            // this provider needs a live connection.
            Name = CustomEntitySubtype.PluralDisplayName;
            DefinitionProvider = this;
            ValueProvider = this;
            CustomEntityProviderType = CustomEntityType.ProviderForParticularCustomEntityExplorerObject;
        }

        /// <summary>
        /// Return PropertyDefinitionDictionary.
        /// </summary>
        public PropertyDefinitionDictionary PropertyList
        {
            get { return m_propertyList; }
        }

        /// <summary>
        /// retrieves the custom entity subtype object
        /// </summary>
        private CustomEntitySubtype CustomEntitySubtype
        {
            get
            {
                // Fetched once and cached; a null result is not cached, so every later access asks
                // the server again.
                if (m_subType == null)
                {
                    var request = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, m_entityClass.Id);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_subType = request.Result;
                }
                return m_subType;
            }
        }

        /// <summary>
        /// Return PropertyDefinitions for this entityclass folder.
        /// </summary>
        /// <remarks>
        /// This method is required by the PropertyProvider.IPropertyDefinitionProvider interface, and is how the property provider returns the defined properties for a given entityClass.
        /// </remarks>
        public PropertyDefinitionDictionary LoadDefinitions()
        {
            // A fresh dictionary is built on each call, replacing the one GetDataTip reads from,
            // even when no entity class is set and it stays empty.
            m_propertyList = new PropertyDefinitionDictionary();
            if (m_entityClass != null)
            {
                var request = new GetPropertyDefinitions(ConnectionManager.Instance.Connection, m_entityClass.ServerId);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                foreach (var deff in request.Result.Values)
                {
                    m_propertyList.Add(deff);
                }
            }
            return m_propertyList;
        }


        /// <summary>
        /// This method handles the retrieving the set of definitions for the provider and retrieving the values
        /// for those definitions on each of the explorer objects that need it. This is executed on a background thread
        /// </summary>
        /// <remarks>
        /// The thread that does this should NOT modify any of the explorer object values.
        /// </remarks>
        /// <param name="worker">the background worker object</param>
        /// <param name="args">the property retrieval arguments which defines the definitions to be retrieved and the explorer objects to have them</param>
        public void GetPropertyValues(BackgroundWorker worker, PropertyRetrievalArguments args)
        {
            // The whole result is reported as a single progress step of 100, so the grid gets no
            // partial updates.
            PropertyRetrievalIncrementalResults results = new PropertyRetrievalIncrementalResults(GetPropertyValues(args), args.Definitions);
            worker.ReportProgress(100, results);
        }

        public PropertyRetrievalValues GetPropertyValues(PropertyRetrievalArguments args)
        {
            Dictionary<IEntity, CustomEntityExplorerObject> customEntityExplorerDictionary = new Dictionary<IEntity, CustomEntityExplorerObject>();
            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> propertyDefinitionsList = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>(args.Definitions);
            List<IEntity> customEntityList = new List<IEntity>();

            // create dictionary of custom entity/CustomEntityExplorerObject pairs
            foreach (IExplorerObject exObj in args.RetrievalObjects)
            {
                if (exObj is CustomEntityExplorerObject)
                {
                    CustomEntityExplorerObject CustomEntityExplorerObject = exObj as CustomEntityExplorerObject;
                    customEntityList.Add(CustomEntityExplorerObject.CustomEntity); // create a list of custom entities to be passed to the GetPropertyValues request
                    // Indexer assignment rather than Add, so a repeated entity keeps the last
                    // explorer object without throwing, while the request list still holds both
                    // entries.
                    customEntityExplorerDictionary[CustomEntityExplorerObject.CustomEntity] = CustomEntityExplorerObject;
                }
            }

            PropertyRetrievalValues propertyValues = new PropertyRetrievalValues();

            //Ask the server for the properties of the custom entities
            var request = new GetPropertyValues(ConnectionManager.Instance.Connection, customEntityList, propertyDefinitionsList);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

            //Loop through the results of the custom entities
            foreach (PropertyValue propValue in request.Result.GetValues())
            {
                // Values for entities not in this batch are skipped for the grid but still reach
                // the tooltip caches below.
                if (customEntityExplorerDictionary.ContainsKey(propValue.Entity))
                {
                    //Gets the custom entity explorer object so you can set the property value
                    propertyValues.SetValue(customEntityExplorerDictionary[propValue.Entity], propValue.PropertyDefinition.SystemName, propValue.Value);
                }

                switch (propValue.PropertyDefinition.SystemName)
                {
                    // These two caches back the glyph column tooltips in GetDataTip, so only these
                    // system names are kept.
                    case "CategoryName":
                        m_categoryToolTipCache.SetValue(propValue);
                        break;
                    case "State":
                        m_stateToolTipCache.SetValue(propValue);
                        break;
                }
            }

            return propertyValues;
        }

        /// <summary>
        /// This method is called on the main UI thread to retrieve values for the given set of explorer objects.  It is expected that this will only
        /// be called for simple properties which can can be retrieved quickly.
        /// 
        /// The data retrieved by the provider is set on the given explorer objects, via the IExplorerObject.SetPropertyValue.
        /// </summary>
        public virtual void GetExplorerObjectProperties(IEnumerable explorerObjects, IEnumerable properties, Hashtable results)
        {
            List<long> customEntityIdsNeeded = new List<long>();
            Dictionary<long, List<IExplorerObject>> customEntityIdToExplorerObjects = new Dictionary<long, List<IExplorerObject>>();

            foreach (IExplorerObject explorerObject in explorerObjects)
            {
                if (explorerObject is CustomEntityExplorerObject)
                {
                    CustomEntityExplorerObject customEntityExplorerObject = explorerObject as CustomEntityExplorerObject;
                    customEntityIdsNeeded.Add(customEntityExplorerObject.CustomEntity.Id);

                    // Several explorer objects can share one entity id, so each id maps to a list
                    // and every object gets the value.
                    if (!customEntityIdToExplorerObjects.ContainsKey(customEntityExplorerObject.CustomEntity.Id))
                    {
                        customEntityIdToExplorerObjects[customEntityExplorerObject.CustomEntity.Id] = new List<IExplorerObject>();
                    }

                    customEntityIdToExplorerObjects[customEntityExplorerObject.CustomEntity.Id].Add(customEntityExplorerObject);
                }
            }
            
            // nothing to retrieve without custom entities
            if (customEntityIdsNeeded.Count == 0) return;

            // collect up the details on which attributes are to be retrieved
            List<long> propertiesNeeded = new List<long>();
            // Internal definitions are not sent by id; they only get an empty per-object table
            // below.
            List<Connectivity.Request.Foundation.Currency.PropertyDefinition> internalPropertiesNeeded = new List<Connectivity.Request.Foundation.Currency.PropertyDefinition>();
            Dictionary<long, string> profileName = new Dictionary<long, string>();

            foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition propDef in properties)
            {
                if (!propDef.IsInternal)
                {
                    propertiesNeeded.Add(propDef.Id);
                    profileName[propDef.Id] = propDef.SystemName;
                }
                else
                {
                    internalPropertiesNeeded.Add(propDef);
                }
            }

            // retrieve the attributes, and assign them the the proper explorer objects
            if (propertiesNeeded.Count > 0)
            {
                List<PropertyItem> propItemsRetrieved = null;

                // The list stays empty, so the loop below never runs and non-internal properties
                // get no values on this path.
                propItemsRetrieved = new List<PropertyItem>();

                foreach (PropertyItem propItem in propItemsRetrieved)
                {
                    if (propItem.Value != null)
                    {
                        foreach (IExplorerObject explorerObject in customEntityIdToExplorerObjects[propItem.ObjectID])
                        {
                            Hashtable retrievedValues = results[explorerObject] as Hashtable;
                            if (retrievedValues == null)
                            {
                                retrievedValues = new Hashtable();
                                results[explorerObject] = retrievedValues;
                            }

                            // The dictionary indexer throws KeyNotFoundException for an unknown id
                            // rather than returning null.
                            string pConverted = profileName[propItem.PropertyDefinitionID];

                            if (pConverted != null)
                            {
                                retrievedValues[pConverted] = propItem.Value;
                            }
                        }
                    }
                }
            }

            // handle (largely through no-op) egregiously unusual internal property definitions
            foreach (Connectivity.Request.Foundation.Currency.PropertyDefinition propDef in internalPropertiesNeeded)
            {
                // Only ensures each custom entity row has a result table; no value is stored for
                // internal properties.
                foreach (IExplorerObject explorerObject in explorerObjects)
                {
                    if (explorerObject is CustomEntityExplorerObject)
                    {
                        Hashtable retrievedValues = results[explorerObject] as Hashtable;
                        if (retrievedValues == null)
                        {
                            retrievedValues = new Hashtable();
                            results[explorerObject] = retrievedValues;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return only data tips for category and state.
        /// Normal property tips (name, value) come from somewhere else...
        /// </summary>
        public string GetDataTip(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object currentCellValue, string strDisplayValue)
        {
            string toolTip = null;

            // Null, not an empty string, for other object types; the glyph cases below return an
            // empty string when nothing is cached.
            if (!(explorerObject is CustomEntityExplorerObject))
            {
                return toolTip;
            }

            string sysName = propDef.SystemName;
            switch (sysName)
            {
                case "CategoryGlyph":
                    toolTip = string.Empty;
                    // Throws if LoadDefinitions has not run or returned no CategoryName
                    // definition.
                    Connectivity.Request.Foundation.Currency.PropertyDefinition catPropDef = m_propertyList["CategoryName"];
                    object cat = m_categoryToolTipCache.GetValue((explorerObject as CustomEntityExplorerObject).CustomEntity, catPropDef);
                    if (cat == null)
                        break;
                    toolTip = cat.ToString();
                    break;
                case "StateGlyph":
                    toolTip = string.Empty;
                    Connectivity.Request.Foundation.Currency.PropertyDefinition statePropDef = m_propertyList["State"];
                    object state = m_stateToolTipCache.GetValue((explorerObject as CustomEntityExplorerObject).CustomEntity, statePropDef);
                    if (state != null)
                    {
                        toolTip = state.ToString();
                    }
                    break;
            }
            return toolTip;
        }

        /// <summary>
        /// Null leaves the grid's own cell text unchanged.
        /// </summary>
        public string GetCellTextOverride(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, string strCurrentValue, object currentValue)
        {
            return null;
        }

        /// <summary>
        /// Get the images for the column headers.
        /// </summary>
        public Image GetPropertyHeaderImage(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
        {
            Image image = null;

            if (propDef.SystemName == "CategoryGlyph")
            {
                image = ImageResources.GetImage(ImageResources.ImageIds16.Image_Category);
            }

            if (propDef.SystemName == "StateGlyph")
            {
                image = ImageResources.GetImage(ImageResources.ImageIds16.Image_State);
            }

            if (propDef.SystemName == "EntityIcon")
            {
                // Needs the entity class, so the EntityIcon header only works on the per-class
                // provider.
                var imageInfo = new ImageInfo(m_entityClass.Id, CustomEntitySubtype.GetImage(16, 16));
                image = imageInfo.Image;
            }

            if (propDef.SystemName == "Compliance")
            {
                image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.Image_ContentHeader);
            }

            // The lock image marks the vault status column, the same key the grid state sets up
            // with its status image list.
            if (propDef.SystemName == "File!VaultStatus")
            {
                image = DocumentImages.GetImage(DocumentImages.ImageIds16.Image_Lock);
            }

            return image;
        }

        public void ModifyCellStyle(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object cellValue, AppearanceObject appearance)
        {
            return;
        }

        public Type GetPersistentGridStateType(string context)
        {
            // Substring match, so any context name containing CustomizableDialog gets the
            // customizable state without automatic column resizing.
            if (context.Contains("CustomizableDialog"))
            {
                return typeof(CustomEntityCustomizableGridState);
            }
            return typeof(BaseCustomEntityGridState);
        }

        /// <summary>
        /// Nothing yet...
        /// </summary>
        public IPropertyEditor PropertyEditor
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Clears the dynamic property values of the custom entities
        /// </summary>
        /// <param name="explorerObjects"></param>
        public void ClearDynamicPropertyValues(IList<IExplorerObject> explorerObjects)
        {
            List<IEntity> customEntities = new List<IEntity>();

            foreach (IExplorerObject exObject in explorerObjects)
            {
                CustomEntity customEntity = exObject.ContainedObject as CustomEntity;
                if (customEntity != null)
                {
                    customEntities.Add(customEntity);
                }
            }

            // Backendrequest to call webservice method
            if (customEntities.Count > 0)
            {
                ClearPropertyCache request = new ClearPropertyCache(ConnectionManager.Instance.Connection, customEntities, Connectivity.Application.VaultBase.PropertyUtils.EClearType.DynamicVirtual);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            }
        }

        /// <summary>
        /// Gets the EntityClass object for this provider, if there is one
        /// </summary>
        public EntityClass EntityClass
        {
            get { return m_entityClass; }
        }
    }
}
