/*
 * Runs a bulk property edit, or a property sync, over a set of entities. Each entity class hands
 * its entities to its own IEditPropertiesProvider, which reserves, updates and releases them. In
 * edit mode, Initialize reserves the initial entities and sorts them into reserved and restricted.
 * The caller then supplies the property definitions, checks each cell with IsPropertyEditable and
 * records edits with SetPropertyValue. SaveChanges walks the entities; for each one it copies out
 * the pending values, releases the reservation, and passes both to the provider's UpdateEntity.
 * Shared caches keyed by explorer object, entity or entity id tie these steps together, and
 * RevertChanges clears them for the objects it releases.
 */
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;
using Connectivity.Common;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.PropertyProvider;
using Connectivity.Explorer.Framework.Services;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Request.Folder;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Runtime;
using System;
using System.Collections.Generic;
using static Connectivity.Request.Foundation.Currency.PropertyDefinition;
using static Connectivity.Request.Foundation.Requests.GetCategoriesAssignedToEntities;

namespace Connectivity.Explorer.Document.ViewModel
{
    using EDataType = Connectivity.Request.Foundation.Currency.PropertyDefinition.EDataType;
    using IEntity = Connectivity.Request.Foundation.Currency.IEntity;

    /// <summary>
    /// Holds the state of one edit or sync session; the reserve, edit and save steps all read and
    /// write the same private collections.
    /// </summary>
    public class EditProperties
    {
        /// <summary>
        /// The caller's list as given; Initialize reserves from it, and SaveChanges in sync mode
        /// converts every item of it to an explorer object.
        /// </summary>
        private List<IEntity> m_initialEntities;
        /// <summary>
        /// Filled only by CashEntityExplorerObject for reserved and restricted entities, so
        /// GetCashedEntity can resolve only those objects.
        /// </summary>
        private Dictionary<IExplorerObject, IEntity> m_explorerObjectToEntityMap = new Dictionary<IExplorerObject, IEntity>();
        /// <summary>
        /// Replaced wholesale by SetAvailablePropertyDefinitions; SaveChanges resolves the pending
        /// value keys through it.
        /// </summary>
        private PropertyDefinitionDictionary m_propDefCache = new PropertyDefinitionDictionary();

        /// <summary>
        /// Objects currently reserved; ReserveEntities adds to it, RevertChanges removes from it
        /// and SaveChanges clears it. The ReservedExplorerObjects property returns this same list.
        /// </summary>
        private List<IExplorerObject> m_reservedEntities = new List<IExplorerObject>();
        /// <summary>
        /// Pending edits per explorer object, keyed by property SystemName as stored by
        /// SetPropertyValue.
        /// </summary>
        private PropertyRetrievalValues m_modifiedValues = new PropertyRetrievalValues();
        /// <summary>
        /// Category per entity, keyed by EntityMasterId, filled once per ReserveEntities call.
        /// </summary>
        private Dictionary<long, EntityCategory> m_categoryAssociations = new Dictionary<long, EntityCategory>();
        /// <summary>
        /// Editability results per EntityIterationId and then per property definition Id, so the
        /// provider is asked only once per pair.
        /// </summary>
        private Dictionary<long, Dictionary<long, bool>> m_editableCache = new Dictionary<long, Dictionary<long, bool>>();
        /// <summary>
        /// Entities a provider refused to reserve, with the long message it gave; each becomes a
        /// failed Result in SaveChanges.
        /// </summary>
        private Dictionary<IEntity, string> m_restrictionMessages = new Dictionary<IEntity, string>();
        /// <summary>
        /// Appended to by SaveChanges whenever a provider returns a non-null updated entity.
        /// </summary>
        private List<IEntity> m_updatedEntities = new List<IEntity>();

        public EditProperties(List<IEntity> entities)
        {
            m_initialEntities = entities;

            // By default, we want to run the edit properties logic, not the sync properties logic
            SyncOnly = false;
        }

        /// <summary>
        /// PreselectedPropDefs is only stored and exposed here; nothing in this class reads it.
        /// </summary>
        public EditProperties(List<IEntity> entities, List<Connectivity.Request.Foundation.Currency.PropertyDefinition> preselectedPropDefs)
            : this(entities)
        {
            PreselectedPropDefs = preselectedPropDefs;
        }


        public List<IEntity> InitialEntities
        {
            get
            {
                return m_initialEntities;
            }
        }

        public List<Connectivity.Request.Foundation.Currency.PropertyDefinition> PreselectedPropDefs { get; private set; }

        public string CheckInComment { get; set; }

        public bool SyncOnly { get; set; }

        public List<IEntity> UpdatedEntities
        {
            get
            {
                return m_updatedEntities;
            }
        }

        public string ProgressCaption
        {
            get
            {
                if (!SyncOnly)
                {
                    return Resource.editPropertiesProgressCaption;
                }
                else
                {
                    return Resource.syncPropertiesProgressCaption;
                }
            }
        }

        public string ResultsCaption
        {
            get
            {
                if (!SyncOnly)
                {
                    return Resource.propertyEditResultsCaption;
                }
                else
                {
                    return Resource.syncPropetiesResultsCaption;
                }
            }
        }

        /// <summary>
        /// Stays null until SaveChanges assigns it.
        /// </summary>
        public List<Result> Results { get; private set; }

        /// <summary>
        /// In sync mode nothing is reserved and both returned lists are empty; either way
        /// restrictedEntities is set to a non-null list.
        /// </summary>
        public List<IExplorerObject> Initialize(out List<IExplorerObject> restrictedEntities)
        {
            if (!SyncOnly)
            {
                return ReserveEntities(m_initialEntities, out restrictedEntities);
            }
            else
            {
                restrictedEntities = new List<IExplorerObject>();
                return new List<IExplorerObject>();
            }
        }

        public void SetAvailablePropertyDefinitions(PropertyDefinitionDictionary availablePropDefs)
        {
            m_propDefCache = availablePropDefs;
        }

        /// <summary>
        /// A definition is offered for editing only if it is active and has a defined data type.
        /// </summary>
        public bool IsPropertyDefinitionAvailableForEditing(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef)
        {
            if (!propDef.Active)
            {
                return false;
            }

            if (propDef.DataType == EDataType.Undefined)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Groups the entities by class, lets each class's provider reserve its batch, records what
        /// was reserved or refused, then caches categories for the newly reserved entities.
        /// </summary>
        public List<IExplorerObject> ReserveEntities(List<IEntity> entities, out List<IExplorerObject> restrictedEntities)
        {
            var entityConvSvc = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();
            if (null == entityConvSvc)
            {
                // Without the conversion service no explorer objects can be built, so reservation
                // stops here.
                throw new Exception("Invalid Configuration: Entity Conversion Service missing");
            }

            // Build dictionary per entity class id
            var entityDict = new Dictionary<string, List<IEntity>>();
            foreach (var entity in entities)
            {
                IExplorerObject expObj = entityConvSvc.GetExplorerObject(entity);
                // Objects reserved by an earlier call are skipped, so calling this twice does not
                // reserve or list anything twice.
                if (m_reservedEntities.Contains(expObj))
                {
                    continue;
                }

                // Grouping by EntityClassId lets each provider receive a single batch.
                if (!entityDict.ContainsKey(entity.EntityClassId))
                {
                    entityDict[entity.EntityClassId] = new List<IEntity>();
                }

                entityDict[entity.EntityClassId].Add(entity);
            }

            List<IExplorerObject> allReservedEntities = new List<IExplorerObject>();
            var reservedVaultEntities = new List<IEntity>();

            // Create entities as required
            restrictedEntities = new List<IExplorerObject>();
            foreach (var entityClassId in entityDict.Keys)
            {
                // A class without a registered provider is silently dropped, so its entities
                // appear in neither returned list.
                var provider = CommonApp.Instance.Services.Get<IEditPropertiesProvider, string>(entityClassId);
                if (null != provider)
                {
                    Dictionary<IEntity, RequestStringInformation> restrictEntities;
                    // The provider returns the entities it reserved and reports the refused ones,
                    // each with a message.
                    var entityValues = provider.ReserveEntities(entityDict[entityClassId], out restrictEntities);

                    foreach (var entity in entityValues)
                    {
                        var expObj = entityConvSvc.GetExplorerObject(entity);
                        // The explorer object is rebuilt from the entity the provider returned,
                        // which is then cached against it.
                        CashEntityExplorerObject(entity, expObj);
                        allReservedEntities.Add(expObj);
                        m_reservedEntities.Add(expObj);
                        reservedVaultEntities.Add(entity);
                    }

                    // Restricted objects are reported to the caller but not added to
                    // m_reservedEntities, so IsPropertyEditable treats them as read-only.
                    foreach (var restrictKvp in restrictEntities)
                    {
                        var expObj = entityConvSvc.GetExplorerObject(restrictKvp.Key);
                        CashEntityExplorerObject(restrictKvp.Key, expObj);
                        restrictedEntities.Add(expObj);
                        m_restrictionMessages[restrictKvp.Key] = restrictKvp.Value.LongMsg;
                    }
                }
            }

            // Cache categories
            try
            {
                // Only entities reserved in this call are queried; results are keyed by master id.
                GetCategoriesAssignedToEntities req = new GetCategoriesAssignedToEntities(Application.VaultBase.ConnectionManager.Instance.Connection, reservedVaultEntities);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                foreach (var resultValue in req.Result)
                {
                    m_categoryAssociations[resultValue.Entity.EntityMasterId] = resultValue.Category;
                }
            }
            catch (Exception e)
            {
                // A failed category lookup shows an error but keeps the reservations;
                // GetExplorerObjectCategory then falls back to EmptyCategory.
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(e, null);
            }

            return allReservedEntities;
        }

        /// <summary>
        /// Writes every pending change and collects per-entity Results; a progress reporter may be
        /// null, and its cancellation is checked once per entity.
        /// </summary>
        public void SaveChanges(ICommonProgressReporter progressReporter)
        {
            List<Result> results = new List<Result>();

            // Block for any notifications to make it more performant, to block UpdateEditable
            using (CommonRequestEventsManager.Instance.CreateCurrencyChangeLock())
            {
                // Progress starts at zero while the list of entities is built.
                if (null != progressReporter)
                {
                    progressReporter.ReportProgress(0, Resource.editPropertiesPreparingFiles);
                }

                // Workaround the the display window might have been closed and all the object slambed.
                // Need to reacquire all the entities from the Explorer Framework as they are the only
                // thing that know about the current stateof the interface
                List<IExplorerObject> entitiesToUpdate = new List<IExplorerObject>();
                // Edit mode updates the reserved objects, copied into a new list so the loop stays
                // valid while RevertChanges removes items from m_reservedEntities. Sync mode
                // reserves nothing, so every initial entity is converted instead.
                if (!SyncOnly)
                {
                    entitiesToUpdate.AddRange(m_reservedEntities);
                }
                else
                {
                    var entityConvSvc = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();
                    foreach (var initialEntity in m_initialEntities)
                    {
                        IExplorerObject expObj = entityConvSvc.GetExplorerObject(initialEntity);
                        entitiesToUpdate.Add(expObj);
                    }
                }


                // Restricted entries count towards the total. Example: 3 reserved plus 1
                // restricted gives 4, so progress reads 25% for the restricted one, then 50, 75
                // and 100. With a total of zero neither loop runs, so no division happens.
                var entityCount = entitiesToUpdate.Count + m_restrictionMessages.Count;
                var counter = 1;

                string updatingUiFormatString = SyncOnly ? Resource.syncPropertiesFileUpdate1 : Resource.editingPropertiesFileUpdate;

                // Restricted entities are reported first, each as a failed Result carrying its
                // stored message.
                foreach (var restricted in m_restrictionMessages.Keys)
                {
                    if (null != progressReporter)
                    {
                        progressReporter.ReportProgress(counter * 100 / entityCount, ProgressCaption + string.Format(Resource.editPropertiesProgressFileCounter, counter, entityCount),
                                                        string.Format(updatingUiFormatString, restricted.EntityName), string.Empty, string.Empty);
                    }

                    results.Add(new Result(restricted.EntityName, null, false, string.Empty, string.Empty, m_restrictionMessages[restricted]));
                    ++counter;
                }


                // for each entity we are updating
                foreach (var expObj in entitiesToUpdate)
                {
                    // On cancel, all remaining reservations are released and the loop ends;
                    // entities already handled keep their update, and Results is still assigned
                    // below.
                    if (null != progressReporter && progressReporter.CancellationPending)
                    {
                        // This will kill the sequence
                        RevertChanges();
                        break;
                    }

                    if (null != progressReporter)
                    {
                        progressReporter.ReportProgress(counter * 100 / entityCount, ProgressCaption + string.Format(Resource.editPropertiesProgressFileCounter, counter, entityCount),
                                                string.Format(updatingUiFormatString, expObj.Name), string.Empty, string.Empty);
                    }

                    // Convert PropertyDefinition to object
                    var propDefs = new Dictionary<Connectivity.Request.Foundation.Currency.PropertyDefinition, object>();

                    // Only properties the user changed are sent; an entity without edits still
                    // reaches UpdateEntity with an empty dictionary, which is the usual case in
                    // sync mode.
                    if (m_modifiedValues.HasValues(expObj))
                    {
                        foreach (var propDefId in m_modifiedValues.GetValueKeys(expObj))
                        {
                            // Every key stored by SetPropertyValue must resolve in the definitions
                            // given to SetAvailablePropertyDefinitions.
                            Connectivity.Request.Foundation.Currency.PropertyDefinition propDef = m_propDefCache[propDefId];
                            var obj = m_modifiedValues.GetValue(expObj, propDefId);
                            propDefs[propDef] = obj;
                        }
                    }

                    // should return same explorer object reveted to changes
                    IExplorerObject baseObjectToUpdate = expObj;
                    // The reservation is released before the update, and the values above must be
                    // copied first because RevertChanges also discards this object's pending
                    // values. If the release gives back no object, the original one is used.
                    if (!SyncOnly)
                    {
                        IExplorerObject revertedExpObj = RevertChanges(expObj);
                        if (null != revertedExpObj)
                        {
                            // The changes were reverted, we are using thos objects
                            baseObjectToUpdate = revertedExpObj;
                        }
                    }


                    // Update the entity properties
                    var entity = baseObjectToUpdate.ContainedObject as IEntity;
                    var provider = CommonApp.Instance.Services.Get<IEditPropertiesProvider, string>(entity.EntityClassId);
                    if (null != provider)
                    {
                        // The provider receives the sync flag and the check-in comment and returns
                        // its own list of results, which is appended to the shared list.
                        var updatedVaultEntity = provider.UpdateEntity(entity, propDefs, SyncOnly, CheckInComment, out List<Result> results2);

                        if (updatedVaultEntity != null)
                        {
                            m_updatedEntities.Add(updatedVaultEntity);
                        }

                        foreach (var res in results2)
                        {
                            results.Add(res);
                        }
                    }

                    ++counter;
                }
            }

            // Clearing here leaves nothing reserved, including after a cancel.
            m_reservedEntities.Clear();

            Results = results;
        }

        /// <summary>
        /// The list is copied because the list overload removes items from m_reservedEntities while
        /// it iterates over its argument.
        /// </summary>
        public void RevertChanges()
        {
            RevertChanges(new List<IExplorerObject>(m_reservedEntities));
        }

        /// <summary>
        /// Returns the object the provider gave back after releasing it, the same object for a
        /// restricted entity, or null when its class has no provider.
        /// </summary>
        public IExplorerObject RevertChanges(IExplorerObject expObj)
        {
            List<IExplorerObject> expObjs = new List<IExplorerObject>();
            expObjs.Add(expObj);
            var result = RevertChanges(expObjs);
            if (result.ContainsKey(expObj))
            {
                return result[expObj];
            }

            return null; // unexpected
        }

        /// <summary>
        /// Restricted entities are mapped to themselves and dropped from m_restrictionMessages. The
        /// rest are released per class by their provider. Then the reserved list, the editable
        /// cache, the category cache and any pending values are cleared for every given object.
        /// </summary>
        public Dictionary<IExplorerObject, IExplorerObject> RevertChanges(List<IExplorerObject> reservedExpObjs)
        {
            var entityConvSvc = CommonApp.Instance.Services.Get<EntityToExplorerObjectService>();
            Dictionary<IExplorerObject, IExplorerObject> updatedExpObjMap = new Dictionary<IExplorerObject, IExplorerObject>();

            // Build dictionary per entity class id
            var entityDict = new Dictionary<string, List<IEntity>>();
            List<IEntity> testEnts = new List<IEntity>();

            foreach (var expObj in reservedExpObjs)
            {
                var entity = expObj.ContainedObject as IEntity;
                // A restricted entity was never reserved, so there is nothing to release; it maps
                // to itself.
                if (m_restrictionMessages.ContainsKey(entity))
                {
                    testEnts.Add(entity);
                    // Edge case, we reverted a restriction
                    updatedExpObjMap[expObj] = expObj;
                    continue;
                }

                if (!entityDict.ContainsKey(entity.EntityClassId))
                {
                    entityDict[entity.EntityClassId] = new List<IEntity>();
                }

                entityDict[entity.EntityClassId].Add(entity);
            }


            // Revert entities
            foreach (var entityClassId in entityDict.Keys)
            {
                var provider = CommonApp.Instance.Services.Get<IEditPropertiesProvider, string>(entityClassId);
                if (null != provider)
                {
                    if (entityDict[entityClassId].Count > 0)
                    {
                        var entityValues = provider.RemoveReservations(entityDict[entityClassId]);
                        // Pairs input and output by index, so the provider must return the
                        // released entities in the order it received them.
                        for (int i = 0; i < entityValues.Count; ++i)
                        {
                            updatedExpObjMap[entityConvSvc.GetExplorerObject(entityDict[entityClassId][i])] = entityConvSvc.GetExplorerObject(entityValues[i]);
                        }
                    }
                }
            }

            foreach (var expObj in reservedExpObjs)
            {
                m_reservedEntities.Remove(expObj);
                var entity = expObj.ContainedObject as IEntity;
                m_editableCache.Remove(entity.EntityIterationId);
                m_categoryAssociations.Remove(entity.EntityIterationId);
                // Pending edits of a released object are discarded, so SaveChanges must copy them
                // out before releasing.
                m_modifiedValues.RemoveValues(expObj); // Not reverted while syncing
            }

            reservedExpObjs.ForEach(a => { m_reservedEntities.Remove(a); });

            // Restriction entries are removed only after the loops, once both maps have used them.
            if (testEnts.Count > 0)
            {
                testEnts.ForEach(t => { m_restrictionMessages.Remove(t); });
            }

            return updatedExpObjMap;
        }

        /// <summary>
        /// Returns the live list, not a copy; changes by callers affect this session.
        /// </summary>
        public List<IExplorerObject> ReservedExplorerObjects
        {
            get
            {
                return m_reservedEntities;
            }
        }

        /// <summary>
        /// Returns EmptyCategory for a null object, a non-entity object, or an entity whose
        /// category was not cached.
        /// </summary>
        public EntityCategory GetExplorerObjectCategory(IExplorerObject expObject)
        {
            
            if (null != expObject && expObject.ContainedObject is IEntity entity)
            {
                if (m_categoryAssociations.ContainsKey(entity.EntityMasterId))
                {
                    return m_categoryAssociations[entity.EntityMasterId];
                }
            }

            return EntityCategory.EmptyCategory;
        }

        public Connectivity.Request.Foundation.Currency.PropertyDefinition GetPropertyDefinition(string key)
        {
            return m_propDefCache[key];
        }

        /// <summary>
        /// Only objects already present in values are merged; pending edits for other objects are
        /// left out.
        /// </summary>
        public void MergeModifiedValues(PropertyRetrievalValues values)
        {
            foreach (var expObject in values.ExplorerObjects)
            {
                values.Merge(m_modifiedValues, expObject);
            }
        }

        /// <summary>
        /// Checks, in order: system, internal and the EntityIcon and Name properties; reservation;
        /// cached result; entity class match; provider verdict. The provider's verdict is cached. A
        /// reason is set for most refusals, but it stays empty for a null definition, a non-entity
        /// object, an unreserved and unrestricted object, or a missing provider.
        /// </summary>
        public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object currentValue, out string reason)
        {
            reason = string.Empty;
            if (propDef == null)
            {
                return false;
            }

            if (propDef.IsSystem || propDef.IsInternal || propDef.SystemName == "EntityIcon" || propDef.SystemName == "Name")
            {
                reason = Resource.editPropertiesCantEditSystem;
                return false;
            }

            var expObj = explorerObject as IExplorerObject;
            var entity = expObj.ContainedObject as IEntity;
            if (null == entity)
            {
                return false;
            }

            // Unreserved objects are never editable; restricted ones explain why with the
            // provider's message.
            if(!m_reservedEntities.Contains(expObj))
            {
                if(m_restrictionMessages.ContainsKey(entity))
                {
                    reason = m_restrictionMessages[entity];
                }

                return false;
            }

            // A cached verdict avoids asking the provider again for the same iteration and
            // property.
            if (m_editableCache.ContainsKey(entity.EntityIterationId) && m_editableCache[entity.EntityIterationId].ContainsKey(propDef.Id))
            {
                bool isEditable = m_editableCache[entity.EntityIterationId][propDef.Id];
                if (!isEditable)
                {
                    reason = Resource.editPropertiesReadOnlyTooltip;
                }
                return isEditable;
            }

            // Check for entity class next
            bool anyTypeMatches = false;
            // The definition must be associated with the entity's server class, compared with
            // ServerEntityClassId rather than EntityClassId.
            foreach (var type in propDef.AssociatedEntityClasses)
            {
                if (type.EntityClass.Id.Equals(entity.ServerEntityClassId))
                {
                    anyTypeMatches = true;
                    break;
                }
            }

            if (!anyTypeMatches)
            {
                reason = Resource.editPropertiesCantEditTypeMismatchErrorMessage;
                return false;
            }

            // Check extensibility of definition
            // somewhat misnomer of function name, just asks extension if this entity display property class
            var provider = CommonApp.Instance.Services.Get<IEditPropertiesProvider, string>(entity.EntityClassId);
            // With no provider the property counts as read-only, and this result is not cached.
            if (null == provider)
            {
                // Should be considering readonly
                return false;
            }

            var isEditable2 = provider.IsPropertyEditableForEntity(entity, propDef);

            if (!m_editableCache.ContainsKey(entity.EntityIterationId))
            {
                m_editableCache[entity.EntityIterationId] = new Dictionary<long, bool>();
            }
            // Cached per iteration id, so a new iteration of the same entity is asked again.
            m_editableCache[entity.EntityIterationId][propDef.Id] = isEditable2;

            if (!isEditable2)
            {
                reason = Resource.editPropertiesReadOnlyTooltip;
            }

            return isEditable2;
        }

        /// <summary>
        /// Validates the value against the definition's data type and, if it passes, stores it as a
        /// pending edit under the property's SystemName. It returns false with a message when
        /// validation fails.
        /// </summary>
        public bool SetPropertyValue(IExplorerObject editedObject, Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, object value, out string errorMessage)
        {
            errorMessage = string.Empty;

            // DBNull is turned into null, so clearing a cell stores a null value without
            // validation.
            if (value == System.DBNull.Value)
            {
                value = null;
            }

            if (null != value)
            {
                string sVal = value.ToString();

                // Verify value
                switch (propDef.DataType)
                {
                    // The text is only checked to be a boolean; the original value object is
                    // stored unchanged.
                    case EDataType.Boolean:
                        try
                        {
                            bool.Parse(sVal);
                        }
                        catch
                        {
                            errorMessage = string.Format(Resource.editPropertiesInvalideBoolean, propDef.DisplayName);
                        }
                        break;

                    // An empty string clears the date. Otherwise only the day is kept, set at
                    // 10:00 UTC and converted to local time. An input at 23:30 becomes 10:00 UTC
                    // that day, which reads 12:00 in a UTC+2 zone. The day stays the same for
                    // offsets from UTC-10 through UTC+13.
                    case EDataType.DateTime:
                        try
                        {
                            if (string.IsNullOrEmpty(sVal))
                            {
                                value = null;
                            }
                            else
                            {
                                DateTime parsed = DateTime.Parse(sVal);
                                DateTime utcParsed = new DateTime(parsed.Year, parsed.Month, parsed.Day, 10, 0, 0, DateTimeKind.Utc);

                                value = utcParsed.ToLocalTime();
                            }
                        }
                        catch
                        {
                            errorMessage = string.Format(Resource.editPropertiesInvalideDateTime, propDef.DisplayName);
                        }
                        break;

                    // The parsed double replaces the original value, so a numeric string is stored
                    // as a number.
                    case EDataType.Numeric:
                        try
                        {
                            double d = double.Parse(sVal);
                            value = d;
                        }
                        catch (OverflowException)
                        {
                            errorMessage = string.Format(Resource.editPropertiesOutsideRangeError, double.MinValue, double.MaxValue);
                        }
                        catch
                        {
                            errorMessage = string.Format(Resource.editPropertiesNumericFieldError, propDef.DisplayName);
                        }
                        break;
                }
            }

            // Data types not listed above are stored without checks. A failed check leaves any
            // value stored earlier for this property in place.
            bool valueSet = string.IsNullOrEmpty(errorMessage);

            if (valueSet)
            {
                m_modifiedValues.SetValue(editedObject, propDef.SystemName, value);
            }

            return valueSet;
        }

        /// <summary>
        /// An empty DateTime display value becomes null, matching how SetPropertyValue stores an
        /// empty date.
        /// </summary>
        public void UpdateDisplayValue(Connectivity.Request.Foundation.Currency.PropertyDefinition propDef, ref object editValue)
        {
            if (propDef.DataType == EDataType.DateTime && string.IsNullOrEmpty(editValue.ToString()))
            {
                editValue = null;
            }
        }

        /// <summary>
        /// True if any object has a pending value stored under this key.
        /// </summary>
        public bool HaveValuesChangedForPropDef(string propDefId)
        {
            bool found = false;
            foreach (var expObj in m_modifiedValues.ExplorerObjects)
            {
                if (m_modifiedValues.GetValueKeys(expObj).Contains(propDefId))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Drops the pending values for these keys on every object.
        /// </summary>
        public void RemoveChanges(List<string> removedPropDefs)
        {
            m_modifiedValues.RemoveValues(removedPropDefs);
        }

        /// <summary>
        /// Runs the request synchronously on the current connection and returns its result.
        /// </summary>
        public Connectivity.Services.Document.Folder GetRootFolder()
        {
            GetRootFolder req = new GetRootFolder(Application.VaultBase.ConnectionManager.Instance.Connection);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(req);

            return req.Result;
        }

        /// <summary>
        /// Uses the dictionary indexer, so an object that was not reserved or restricted through
        /// ReserveEntities throws KeyNotFoundException.
        /// </summary>
        public IEntity GetCashedEntity(IExplorerObject explorerObject)
        {
            return m_explorerObjectToEntityMap[explorerObject];
        }

        /// <summary>
        /// A later call for the same explorer object overwrites the earlier entity.
        /// </summary>
        private void CashEntityExplorerObject(IEntity entity, IExplorerObject explorerObject)
        {
            m_explorerObjectToEntityMap[explorerObject] = entity;
        }
    }
}
