using Autodesk.DataManagement.Client.Framework.Vault.Currency.File;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Services.Document;
using System.Collections.Generic;
using IEntity = Connectivity.Request.Foundation.Currency.IEntity;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Connects custom entities of one entity class to the vertical property grid: it binds, loads
    /// and edits their values there.
    /// </summary>
    public class CustomEntityVerticalGridProvider : IVerticalGridProvider
    {
        private EntityClass m_entityClass;

        public CustomEntityVerticalGridProvider(EntityClass entityClass)
        {
            m_entityClass = entityClass;
        }

        // Based upon the type of object passed to it, will return the the appropriate bound object or null if not handled.
        public virtual VerticalGridBoundObject GetBoundObject(object explorerObject)
        {
            // Only custom entity explorer objects are handled. Null goes back to let another
            // provider bind other types.
            if (explorerObject is CustomEntityExplorerObject)
            {
                CustomEntityExplorerObject entityExplorerObject = explorerObject as CustomEntityExplorerObject;
                return new CustomEntityVerticalGridBoundObject(entityExplorerObject);
            }

            return null;
        }

        // Returns the wild card items the user can use to mark items that retain their values in multi edit.
        // Custom entities provide none.
        public IList<WildcardListItem> GetWildcards(IList<VerticalGridBoundObject> typeConverters)
        {
            List<WildcardListItem> items = new List<WildcardListItem>();
            return items;
        }

        // Properties can be edited when at least one bound object is given.
        public bool CanEditProperties(IList<VerticalGridBoundObject> boundObjects)
        {
            bool canEdit = boundObjects != null && boundObjects.Count > 0;
            return canEdit;
        }

        public bool SupportsSelectedPropertyEditing
        {
            get { return true; }
        }

        /// <summary>
        /// Vertical Grid supports heterogeneous edits
        /// </summary>
        public bool SupportsHeterogeneousEdits
        {
            get { return true; }
        }

        /// <summary>
        /// Instantiates edit properties command, passing the bound objects explorer object.
        /// </summary>
        public void EditProperties(IList<VerticalGridBoundObject> boundObjects, List<Connectivity.Request.Foundation.Currency.PropertyDefinition> specificProperties)
        {
            // convert boundObjects
            IList<IExplorerObject> explorerObjects = new List<IExplorerObject>();
            // The first branch is also covered by the IExplorerObject branch. Bound objects of any
            // other type are left out of the edit.
            foreach (VerticalGridBoundObject boundObject in boundObjects)
            {
                if (boundObject.BoundObject is CustomEntityExplorerObject)
                {
                    explorerObjects.Add(boundObject.BoundObject as CustomEntityExplorerObject);
                }
                else if (boundObject.BoundObject is IExplorerObject)
                {
                    explorerObjects.Add(boundObject.BoundObject as IExplorerObject);
                }
            }

            EditPropertiesCommand command = new EditPropertiesCommand(explorerObjects, specificProperties);
            command.Execute();
        }

        /// <summary>
        /// Does bulk load of property values for a collection of custom entities.
        /// </summary>
        /// <param name="boundObjects">Bound objects to load values for</param>
        public void BulkLoadPropertyValues(IList<VerticalGridBoundObject> boundObjects, List<string> propertiesToIgnore, int maxObjectsPerRequest)
        {
            // Values are loaded in batches of at most maxObjectsPerRequest. Objects that are not
            // custom entity bound objects map to null.
            VerticalGridLoadingUtilities.BulkLoadPropertyValues("CUSTENT", GetEntityFromObjectFunc, boundObjects, propertiesToIgnore, maxObjectsPerRequest);

            //Also load compliance info
            if (boundObjects.Count == 1)
            {
                CustomEntityVerticalGridBoundObject boundObject = boundObjects[0] as CustomEntityVerticalGridBoundObject;
                if (boundObject != null)
                {
                    Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, ComplianceFailures> failures = FoundationRequestWrapper.GetPropertyComplianceFailures(boundObject.CustomEntity);
                    boundObjects[0].Failures = failures;
                }
            }
        }

        private IEntity GetEntityFromObjectFunc(VerticalGridBoundObject boundObject)
        {
            CustomEntityVerticalGridBoundObject entityVerticalGridBoundObject = boundObject as CustomEntityVerticalGridBoundObject;
            if (entityVerticalGridBoundObject != null)
            {
                return entityVerticalGridBoundObject.CustomEntity;
            }

            return null;
        }
    }

    /// <summary>
    /// Grid row for one custom entity. It keeps the entity taken from the explorer object at
    /// construction.
    /// </summary>
    public class CustomEntityVerticalGridBoundObject : VerticalGridBoundObject
    {
        private CustomEntity m_customEntity;

        public CustomEntityVerticalGridBoundObject(CustomEntityExplorerObject customEntityExplorerObject)
            : base(customEntityExplorerObject)
        {
            m_customEntity = customEntityExplorerObject.CustomEntity;
        }

        /// <summary>
        /// The grid lists the row by the entity name.
        /// </summary>
        public override string ToString()
        {
            return m_customEntity.EntityName;
        }

        internal CustomEntity CustomEntity
        {
            get { return m_customEntity; }
        }

    }
}
