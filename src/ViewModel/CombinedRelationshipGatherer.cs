/*
 * Combines several relationship gatherers behind the same gatherer interface, so callers can treat
 * them as one. The setters and GatherRelationships pass their input to every wrapped gatherer in
 * enumeration order. The query members flatten each gatherer's results: sequences are
 * concatenated, and dictionaries are merged into a new dictionary on every call. The only state of
 * its own is the gatherer sequence and the RelationshipOptions copied from the last
 * GatherRelationships call, so RelationshipOptions reads its default value until that call has
 * run.
 */
using System.Collections.Generic;

using System.Linq;
using System;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;



namespace Connectivity.Explorer.Document.ViewModel
{
    public class CombinedRelationshipGatherer : IEntityRelationshipGatherer
    {
        /// <summary>
        /// A null array still reaches the null check in the other constructor, because AsEnumerable
        /// returns its argument unchanged.
        /// </summary>
        public CombinedRelationshipGatherer(params IEntityRelationshipGatherer[]  gatherers) :
            this(gatherers.AsEnumerable<IEntityRelationshipGatherer>())
        {
        }

        public CombinedRelationshipGatherer(IEnumerable<IEntityRelationshipGatherer> gatherers)
        {
            if (gatherers == null)
                throw new ArgumentNullException("gatherers");

            // At least one gatherer is required, so an empty sequence is rejected here rather than
            // quietly producing empty results later.
            if (!gatherers.Any<IEntityRelationshipGatherer>())
                throw new ArgumentException("gatherers is empty");

            // The sequence is stored without being copied, and every member enumerates it again,
            // so a lazily built sequence is re-evaluated on each access.
            m_gatherers = gatherers;
        }

        /// <summary>
        /// This property is write-only: the value is pushed into each gatherer and no combined
        /// value is kept, which is why there is no getter.
        /// </summary>
        public bool GetLatest
        {
            set
            {
                foreach (var g in m_gatherers)
                    g.GetLatest = value;
            }
        }

        public bool ReleasedBiased { set 
        {
            foreach (var g in m_gatherers)
                g.ReleasedBiased = value;
        } }

        /// <summary>
        /// True as soon as any one gatherer reports relationship info; Any stops at the first such
        /// gatherer.
        /// </summary>
        public bool HasRelationshipInfo
        {
            get
            {
                return m_gatherers.Any<IEntityRelationshipGatherer>(
                    (g) => g.HasRelationshipInfo);
            }

        }

        /// <summary>
        /// Entities are concatenated lazily in gatherer order, and an entity returned by two
        /// gatherers appears twice.
        /// </summary>
        public IEnumerable<IEntity> InitialSelectedEntities
        {
            get
            {
                return m_gatherers.SelectMany<IEntityRelationshipGatherer, IEntity>(
                    (g) => g.InitialSelectedEntities);
            }
        }

        public IEnumerable<IEntity> InitialPregatheredEntities
        {
            get
            {
                return m_gatherers.SelectMany<IEntityRelationshipGatherer, IEntity>(
                    (g) => g.InitialPregatheredEntities);
            }
        }

        /// <summary>
        /// Every gatherer runs with the same configuration before the options are recorded. If one
        /// gatherer throws, the later gatherers are skipped and RelationshipOptions keeps its
        /// earlier value.
        /// </summary>
        public void GatherRelationships(RelationshipConfiguration relationshipConfiguration)
        {
            foreach (var g in m_gatherers)
                g.GatherRelationships(relationshipConfiguration);

            m_relationshipOptions = relationshipConfiguration.RelationshipOptions;
        }

        public RelationshipOptions RelationshipOptions
        {
            get
            {
                return m_relationshipOptions;
            }
        }

        /// <summary>
        /// Each gatherer's entries are merged into a fresh dictionary. ToDictionary throws
        /// ArgumentException if two gatherers return the same key, for example if both map key "A"
        /// for this entity.
        /// </summary>
        public IDictionary<string, EntityRelationship> GetChildRelationships(IEntity entity)
        {
            var dic = m_gatherers.SelectMany<IEntityRelationshipGatherer, KeyValuePair<string, EntityRelationship>>(
                (g) => g.GetChildRelationships(entity));

            return dic.ToDictionary<KeyValuePair<string, EntityRelationship>, string, EntityRelationship>(
                (pair) => pair.Key, (pair) => pair.Value);
        }

        /// <summary>
        /// This is the same merge as GetChildRelationships, keyed by entity. A new outer dictionary
        /// is built on every read, while the inner dictionaries are the objects each gatherer
        /// returned.
        /// </summary>
        public IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllChildRelationships
        {
            get
            {
                var dic = m_gatherers.SelectMany<IEntityRelationshipGatherer, KeyValuePair<IEntity, Dictionary<string, EntityRelationship>>>(
                    (g) => g.AllChildRelationships);

                return dic.ToDictionary<KeyValuePair<IEntity, Dictionary<string, EntityRelationship>>, IEntity, Dictionary<string, EntityRelationship>>(
                    (pair) => pair.Key, (pair) => pair.Value);
            }
        }

        public IDictionary<string, EntityRelationship> GetParentRelationships(IEntity entity)
        {
            var dic = m_gatherers.SelectMany<IEntityRelationshipGatherer, KeyValuePair<string, EntityRelationship>>(
                    (g) => g.GetParentRelationships(entity));

            return dic.ToDictionary<KeyValuePair<string, EntityRelationship>, string, EntityRelationship>(
                (pair) => pair.Key, (pair) => pair.Value);
        }

        public IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllParentRelationships
        {
            get
            {
                var dic = m_gatherers.SelectMany<IEntityRelationshipGatherer, KeyValuePair<IEntity, Dictionary<string, EntityRelationship>>>(
                    (g) => g.AllParentRelationships);

                return dic.ToDictionary<KeyValuePair<IEntity, Dictionary<string, EntityRelationship>>, IEntity, Dictionary<string, EntityRelationship>>(
                    (pair) => pair.Key, (pair) => pair.Value);
            }
        }

        /// <summary>
        /// The merge is rebuilt on each read, and an entity present in two gatherers makes the read
        /// throw.
        /// </summary>
        public IDictionary<IEntity, EntityInstance> AllGatheredFiles
        {
            get
            {
                var dic = m_gatherers.SelectMany<IEntityRelationshipGatherer, KeyValuePair<IEntity, EntityInstance>>(
                    (g) => g.AllGatheredFiles);

                return dic.ToDictionary<KeyValuePair<IEntity, EntityInstance>, IEntity, EntityInstance>(
                    (pair) => pair.Key, (pair) => pair.Value);
            }
        }

        public IDictionary<string, EntityRelationship> AllGatheredRelationships
        {
            get
            {
                var dic = m_gatherers.SelectMany<IEntityRelationshipGatherer, KeyValuePair<string, EntityRelationship>>(
                    (g) => g.AllGatheredRelationships);

                return dic.ToDictionary<KeyValuePair<string, EntityRelationship>, string, EntityRelationship>(
                    (pair) => pair.Key, (pair) => pair.Value);
            }
        }

        /// <summary>
        /// Non-empty once the constructor returns, and shared by every pass-through and merge
        /// member.
        /// </summary>
        private IEnumerable<IEntityRelationshipGatherer> m_gatherers;
        /// <summary>
        /// Assigned only by GatherRelationships.
        /// </summary>
        private RelationshipOptions m_relationshipOptions;
    }
}
