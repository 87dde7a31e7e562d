/*
 * Collects a fixed set of selected custom entities, plus optionally the entities reached by
 * following their links, into a cache that callers read through the IEntityRelationshipGatherer
 * members. GatherRelationships fills the cache by calling LoadRelationships. LoadRelationships
 * first empties every map with Reset, then adds entities through AddGatheredEntity, which keeps
 * each entity once. Relationship lookups fall back to one shared empty dictionary when an entity
 * has no entry. The cached result is reused until GatherRelationships is called with different
 * RelationshipOptions.
 */
using System.Collections.Generic;
using System.Linq;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Request.Document.Request.Links;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Shared;
using Connectivity.Request.Runtime;
using Connectivity.Services.Document;
namespace Connectivity.Explorer.Document.ViewModel
{
    public class CustomEntityRelationshipGatherer : IEntityRelationshipGatherer
    {
        #region methods

        /// <summary>
        /// Stores the entities returned by
        /// EntityRelationshipGathererUtil.CloneAndRemoveLinkInfoForEntities rather than the
        /// caller's objects. They are turned into a list so LoadRelationships can test Count and
        /// index the first element.
        /// </summary>
        public CustomEntityRelationshipGatherer(IEnumerable<Connectivity.Services.Document.CustomEntity> initialSelectedCustomEntities)
        {
            var customEntitiesOnly = EntityRelationshipGathererUtil.CloneAndRemoveLinkInfoForEntities<Connectivity.Services.Document.CustomEntity>(initialSelectedCustomEntities);
            m_initialSelectedCustomEntities= customEntitiesOnly.ToList();
        }

        /// <summary>
        /// Always reads false, and the setter discards any value, so setting it does not change
        /// gathering.
        /// </summary>
        public bool GetLatest
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Like GetLatest, fixed at false and writes are ignored.
        /// </summary>
        public bool ReleasedBiased
        {
            get { return false; }
            set { }
        }

        //This value indicates if this instance has relationship info
        //The interface implementation must set this to true in order for the framework to use this IRelationshipGatherer implementation
        public bool HasRelationshipInfo
        {
            get { return true; }
        }

        //All initial selected entities
        public IEnumerable<IEntity> InitialSelectedEntities
        {
            get { return m_initialSelectedCustomEntities; }
        }

        //All initial pregathered entities
        public IEnumerable<IEntity> InitialPregatheredEntities
        {
            get { return Enumerable.Empty<IEntity>(); }
        }

        /// <summary>
        /// Reloads only when no load has completed or the options differ from the last load.
        /// EntityClassesToRetrieveLinksFor is not part of that check, so a repeat call with equal
        /// options but another class list returns the earlier result. The flag and options are
        /// recorded after LoadRelationships returns, so if it throws, Reset has left the flag false
        /// and the next call loads again.
        /// </summary>
        public void GatherRelationships(RelationshipConfiguration relationshipConfiguration)
        {
            if (!IsRelationshipsLoaded(relationshipConfiguration.RelationshipOptions))
            {
                LoadRelationships(relationshipConfiguration);
                m_relationshipsLoaded = true;
                m_relationshipOptions = relationshipConfiguration.RelationshipOptions;
            }
        }

        //The RelationshipOptions that was used to gather the relationships.
        public RelationshipOptions RelationshipOptions
        {
            get { return m_relationshipOptions; }
        }

        /// <summary>
        /// HasRelationshipInfo is always true, so this returns the stored map when the entity is a
        /// key, else the shared s_emptyRelationships instance.
        /// </summary>
        public IDictionary<string, EntityRelationship> GetChildRelationships(IEntity entity)
        {
            if (HasRelationshipInfo && m_allChildRelationships.ContainsKey(entity))
            {
                return m_allChildRelationships[entity];
            }
            return s_emptyRelationships;
        }

        //Key is the parent entity, value is a dictionary of child relationships associated with this parent
        public IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllChildRelationships
        {
            get { return m_allChildRelationships; }
        }

        public IDictionary<string, EntityRelationship> GetParentRelationships(IEntity entity)
        {
            if (HasRelationshipInfo && m_allParentRelationships.ContainsKey(entity))
            {
                return m_allParentRelationships[entity];
            }
            return s_emptyRelationships;
        }

        //Key is the child entity, value is a dictionary of parent relationships associated with this child
        public IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllParentRelationships
        {
            get { return m_allParentRelationships; }
        }

        /// <summary>
        /// Despite the name, this holds the gathered custom entities, each with one EntityInstance.
        /// </summary>
        public IDictionary<IEntity, EntityInstance> AllGatheredFiles
        {
            get { return m_allGatheredEntities; }
        }

        public IDictionary<string, EntityRelationship> AllGatheredRelationships
        {
            get
            {
                return HasRelationshipInfo ? m_allGatheredRelationships : s_emptyRelationships;
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// True only when a load has completed and the given options equal the ones recorded for
        /// it.
        /// </summary>
        private bool IsRelationshipsLoaded(RelationshipOptions relationshipOptions)
        {
            return relationshipOptions == m_relationshipOptions && m_relationshipsLoaded;
        }

        private void AddGatheredRelationship(string strRelationshipKey, EntityRelationship relationship)
        {
            if (!m_allGatheredRelationships.ContainsKey(strRelationshipKey))
            {
                m_allGatheredRelationships.Add(strRelationshipKey, relationship);
            }
        }


        /// <summary>
        /// Returns the existing EntityInstance for an entity that is already a key, so an entity
        /// that is both selected and returned by the link request is stored once.
        /// </summary>
        private EntityInstance AddGatheredEntity(Connectivity.Services.Document.CustomEntity customEntity)
        {
            if (m_allGatheredEntities.ContainsKey(customEntity))
            {
                return m_allGatheredEntities[customEntity];
            }
            var entityInstance = new EntityInstance(customEntity);
            m_allGatheredEntities.Add(customEntity, entityInstance);
            return entityInstance;
        }

        private void Reset()
        {
            m_allChildRelationships.Clear();
            m_allParentRelationships.Clear();
            m_allGatheredEntities.Clear();
            m_allGatheredRelationships.Clear();
            m_relationshipsLoaded = false;
        }

        private void LoadRelationships(RelationshipConfiguration relationshipConfig)
        {
            Reset();

            // With an empty selection the maps stay empty after Reset, and GatherRelationships
            // still marks the load complete.
            if (0 == m_initialSelectedCustomEntities.Count)
            {
                return;
            }

            foreach (var parentCustomEntity in m_initialSelectedCustomEntities)
            {
                AddGatheredEntity(parentCustomEntity);
            }
            
            // Links are followed only when IncludeLinks is set, a class list is given and it holds
            // the class of the first selected entity; the other entities' classes are not checked.
            // Example: for selection [A of class X, B of class Y], a list [Y] skips the request,
            // while a list [X] sends it for both A and B.
            if (relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeLinks) && relationshipConfig.EntityClassesToRetrieveLinksFor != null && relationshipConfig.EntityClassesToRetrieveLinksFor.Find(e => e.Id == m_initialSelectedCustomEntities[0].EntityClassId) != null)
            {
                var linkRequest = new GetCustomEntitiesByFollowingCustomEntityLinks(ConnectionManager.Instance.Connection, m_initialSelectedCustomEntities, relationshipConfig.EntityClassesToRetrieveLinksFor);
                // Execute runs the request through the shared executor before Result is read
                // below.
                RequestRuntimeManager.Instance.RequestExecutor.Execute(linkRequest);

                // Linked entities are only added as gathered entities; no relationship entries are
                // made for them.
                foreach (var customEntity in linkRequest.Result)
                { 
                    AddGatheredEntity(customEntity);
                }
            }
        }
        /// <summary>
        /// This one instance is returned for every lookup miss by every instance of this class, so
        /// a caller that writes to a returned map changes it for all of them.
        /// </summary>
        private static readonly Dictionary<string, EntityRelationship> s_emptyRelationships =
            new Dictionary<string, EntityRelationship>();

        #endregion helpers

        #region fields
        /// <summary>
        /// Set once in the constructor and reused by every reload.
        /// </summary>
        private List<Connectivity.Services.Document.CustomEntity> m_initialSelectedCustomEntities;

        private readonly Dictionary<IEntity, Dictionary<string, EntityRelationship>> m_allChildRelationships =
            new Dictionary<IEntity, Dictionary<string, EntityRelationship>>();
        private readonly Dictionary<IEntity, Dictionary<string, EntityRelationship>> m_allParentRelationships =
            new Dictionary<IEntity, Dictionary<string, EntityRelationship>>();
        private readonly Dictionary<IEntity, EntityInstance> m_allGatheredEntities = new Dictionary<IEntity, EntityInstance>();
        private readonly Dictionary<string, EntityRelationship> m_allGatheredRelationships = new Dictionary<string, EntityRelationship>();

        /// <summary>
        /// Options of the last completed load, compared by IsRelationshipsLoaded.
        /// </summary>
        private RelationshipOptions m_relationshipOptions;
        private bool m_relationshipsLoaded;

        #endregion fields
    }
}
