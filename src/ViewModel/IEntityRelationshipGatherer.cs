/*
 * Declares a gatherer that collects relationships for selected entities and exposes them keyed by
 * entity and by string. GetLatest and ReleasedBiased are write-only settings, GatherRelationships
 * takes a relationship configuration, and the relationship lookups and gathered-file maps are read
 * from the same object. Child and parent relationships are available per entity or as whole maps
 * from entity to a string-keyed relationship dictionary.
 */
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// This interface represents collections of relationship gathered from the items, folders and change orders that a user selects.
    /// </summary>
    public interface IEntityRelationshipGatherer
    {
        bool GetLatest { set; }
        bool ReleasedBiased { set; }

        bool HasRelationshipInfo { get; }

        IEnumerable<IEntity> InitialSelectedEntities { get; }
        IEnumerable<IEntity> InitialPregatheredEntities { get; }

        void GatherRelationships(RelationshipConfiguration relationshipConfiguration);
        RelationshipOptions RelationshipOptions { get; }

        IDictionary<string, EntityRelationship> GetChildRelationships(IEntity entity);
        IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllChildRelationships { get; }
        IDictionary<string, EntityRelationship> GetParentRelationships(IEntity entity);
        IDictionary<IEntity, Dictionary<string, EntityRelationship>> AllParentRelationships { get; }

        IDictionary<IEntity, EntityInstance> AllGatheredFiles { get; }
        IDictionary<string, EntityRelationship> AllGatheredRelationships { get; }
    }
}
