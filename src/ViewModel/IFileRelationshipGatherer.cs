/*
 * Narrows IEntityRelationshipGatherer to file versions by re-declaring its members with
 * FileVersion keys, and adds GatherRelationships to fill them.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using System.Collections.Generic;
    using Connectivity.Services.Document;

    public interface IFileRelationshipGatherer : IEntityRelationshipGatherer
    {
        new bool HasRelationshipInfo { get; }

        // Relationships for gathered files
        new IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllChildRelationships { get; }

        new IDictionary<FileVersion, Dictionary<string, EntityRelationship>> AllParentRelationships { get; }

        /// <summary>
        /// Must run before the maps and gathered files hold any data.
        /// </summary>
        void GatherRelationships(RelationshipConfiguration relationshipConfiguration);

        new IDictionary<FileVersion, EntityInstance> AllGatheredFiles { get; }
    }
}
