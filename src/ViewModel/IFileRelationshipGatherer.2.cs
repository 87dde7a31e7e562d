/*
 * Declares a relationship gatherer keyed by file version rather than by generic entity. Unlike the
 * entity-based gatherer, GetLatest and ReleasedBiased can be read as well as set, and the initial
 * selection is a settable list of file versions. Besides GatherRelationships, which takes a
 * configuration, it offers child and parent relationships per file version or as maps from version
 * to string-keyed relationships.
 */
using System.Collections.Generic;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// This interface represents collections of relationship gathered from the items, folders and change orders that a user selects.
    /// </summary>
    public interface IFileRelationshipGatherer
    {
        bool GetLatest { get; set; }
        bool ReleasedBiased { get; set; }

        bool HasRelationshipInfo { get; }

        List<FileVersion> InitialSelectedFiles { get; set; }

        void GatherRelationships(RelationshipConfiguration relationshipConfiguration);
        RelationshipOptions RelationshipOptions { get; }

        IDictionary<string, EntityRelationship> GetChildRelationships(FileVersion fileVersion);
        IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllChildRelationships { get; }
        IDictionary<string, EntityRelationship> GetParentRelationships(FileVersion fileVersion);
        IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllParentRelationships { get; }

        IDictionary<FileVersion, EntityInstance> AllGatheredFiles { get; }
        IDictionary<string, EntityRelationship> AllGatheredRelationships { get; }
    }
}
