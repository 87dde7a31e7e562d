/*
 * Lets users pick, vet and update custom entities of one entity class when editing properties.
 * GetEntitiesToAdd opens a multi-select search scoped to the class and returns the chosen
 * entities. ReserveEntities then splits a selection into editable custom entities and a
 * restriction message for each cloaked or locked one. UpdateEntity sends the property changes
 * through the shared request executor and turns the outcome, including any exception, into Result
 * rows instead of throwing. The entity class given at construction is the only state, and it
 * scopes both the menu text and the search.
 */
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;
using Connectivity.Common;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Document.Request.CustomEntity;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Services.Document;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IEntity = Connectivity.Request.Foundation.Currency.IEntity;

namespace Connectivity.Explorer.Document
{
    public class CustomEntityEditPropertyProvider : IEditPropertiesProvider
    {
        /// <summary>
        /// Entity class this provider serves; set once in the constructor and used for the add-menu
        /// label and to scope the search dialog.
        /// </summary>
        private EntityClass m_entityClass;

        public CustomEntityEditPropertyProvider(EntityClass entityClass)
        {
            this.m_entityClass = entityClass;
        }

        public string GetAddMenuText()
        {
            return m_entityClass.DisplayName;
        }

        public List<IEntity> GetEntitiesToAdd()
        {
            List<IEntity> entities = new List<IEntity>();

            // The form is disposed when the using block exits, after the selection has already
            // been copied into the list.
            using (AdvancedSearchForm search = new AdvancedSearchForm(true, true))
            {
                search.MultiSelect = true;
                search.CloseOnDoubleClick = true;
                // The property provider and its search provider are both built from the same
                // entity class, so the dialog searches only that class's custom entities.
                CustomEntityObjectTypePropertyProvider propertyProvider = new CustomEntityObjectTypePropertyProvider(m_entityClass, typeof(CustomEntityExplorerObject));
                propertyProvider.SearchProvider = new CustomEntityObjectType(m_entityClass);
                search.SetInitialSearchProvider(propertyProvider);

                // Any result other than OK, such as cancel, leaves the returned list empty.
                if (search.ShowDialog() == DialogResult.OK)
                {
                    foreach (IExplorerObject explorerObject in search.SelectionSet.Objects)
                    {
                        // Selected objects whose contained object is not an IEntity are skipped.
                        if (explorerObject.ContainedObject is IEntity)
                        {
                            entities.Add(explorerObject.ContainedObject as IEntity);
                        }
                    }
                }

                return entities;
            }

        }

        /// <summary>
        /// Returns the custom entities that may be edited, and through restrictions a message for
        /// each one that may not. Entries that are not CustomEntity appear in neither. Example:
        /// given one unlocked, one locked and one cloaked entity, the result holds one entity and
        /// restrictions holds two.
        /// </summary>
        public List<IEntity> ReserveEntities(List<IEntity> entitiesToReserve, out Dictionary<IEntity, Connectivity.Request.Common.Currency.RequestStringInformation> restrictions)
        {
            restrictions = new Dictionary<IEntity, Connectivity.Request.Common.Currency.RequestStringInformation>();
            List<CustomEntity> customEntities = new List<CustomEntity>();
            foreach (IEntity entity in entitiesToReserve)
            {
                CustomEntity customEntity = entity as CustomEntity;

                if (customEntity != null)
                {
                    // Cloaked is checked first, so a cloaked entity that is also locked is
                    // reported as inaccessible, not as locked.
                    if (customEntity.IsCloaked)
                    {
                        // The subtype is looked up by the entity's class id only to get a display
                        // name for the message; the request runs synchronously through the shared
                        // executor.
                        GetCustomEntitySubtypeByEntityClassId getCustomEntitySubtypeByEntityClassId = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, customEntity.EntityClassId);
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(getCustomEntitySubtypeByEntityClassId);
                        CustomEntitySubtype customEntitySubtype = getCustomEntitySubtypeByEntityClassId.Result;

                        string message = string.Format(Resource.customEntityIsInaccessible, customEntitySubtype.DisplayName);
                        // Dictionary.Add throws if the same restricted entity appears twice in the
                        // input.
                        restrictions.Add(customEntity, new Connectivity.Request.Common.Currency.RequestStringInformation(Resource.EditProperties, message));
                        continue;
                    }
                    else if (customEntity.Locked)
                    {
                        GetCustomEntitySubtypeByEntityClassId getCustomEntitySubtypeByEntityClassId = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, customEntity.EntityClassId);
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(getCustomEntitySubtypeByEntityClassId);
                        CustomEntitySubtype customEntitySubtype = getCustomEntitySubtypeByEntityClassId.Result;

                        string reason = string.Format(Resource.customEntityLocked, customEntitySubtype.DisplayName);
                        restrictions.Add(customEntity, new Connectivity.Request.Common.Currency.RequestStringInformation(Resource.EditProperties, reason));
                        continue;
                    }
                    customEntities.Add(customEntity);
                }
            }

            // Copying widens the list from CustomEntity to IEntity to match the return type.
            List<IEntity> reservedEntities = new List<IEntity>();
            foreach (CustomEntity customEntity in customEntities)
            {
                reservedEntities.Add(customEntity);
            }
            return reservedEntities;
        }

        /// <summary>
        /// Keeps only the CustomEntity entries, in their input order; no request is sent to the
        /// server.
        /// </summary>
        public List<IEntity> RemoveReservations(List<IEntity> entities)
        {
            List<IEntity> entitiesToReserve = new List<IEntity>();
            foreach (IEntity entity in entities)
            {
                if (entity is CustomEntity)
                {
                    entitiesToReserve.Add(entity as CustomEntity);
                }
            }

            return entitiesToReserve;
        }

        /// <summary>
        /// Every property is reported as editable for every entity.
        /// </summary>
        public bool IsPropertyEditableForEntity(IEntity entity, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
        {
            return true;
        }

        /// <summary>
        /// Request failures do not escape: they become Result rows in results, and the same entity
        /// instance is returned either way.
        /// </summary>
        public IEntity UpdateEntity(IEntity entity, Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, object> changes, bool syncOnly, string newIterationCommant, out List<Result> results)
        {
            results = new List<Result>();
            CustomEntity customEntity = entity as CustomEntity;
            try
            {
                UpdateCustomEntityProperties request = new UpdateCustomEntityProperties(ConnectionManager.Instance.Connection, customEntity, changes);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                // The request has already run by this point, even with no changes; in that case a
                // single successful no-change row is added instead of per-property rows.
                if (changes != null && changes.Count > 0)
                {
                    foreach (UpdateCustomEntityProperties.PropertyResult propResult in request.Result)
                    {
                        // A successful property with no info gets the generic success text;
                        // otherwise the returned info is shown as is, for failures and for
                        // successes that carry notes.
                        string message = (propResult.Success && string.IsNullOrEmpty(propResult.Info)) ? Resource.editPropertiesSuccess : propResult.Info;
                        results.Add(new Result(customEntity.EntityName, propResult.PropDef.DisplayName, propResult.Success, propResult.OldValue, propResult.NewValue, message));
                    }
                }
                else
                {
                    results.Add(new Result(customEntity.EntityName, null, true, null, null, Connectivity.Request.Document.Resource.editPropertyNoChangesNecessaryMessage));
                }
            }
            catch (Exception ex)
            {
                // The exception is turned into a readable message and reported as one failed row
                // with no property or values.
                string message = string.Format(Resource.customEntityPropertyUpdateExceptionMessage, Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex));
                results.Add(new Result(customEntity.EntityName, null, false, null, null, message));
            }

            return customEntity;
        }
    }
}
