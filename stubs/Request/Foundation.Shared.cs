// Stand-in for the client request layer: relationship feature flags (Connectivity.Request.Foundation.Shared).
using System;

namespace Connectivity.Request.Foundation.Shared
{
    [Flags]
    public enum ERelationshipFeatures
    {
        None = 0,
        Parents = 1 << 0,
        Children = 1 << 1,
        Dependencies = 1 << 2,
        Attachments = 1 << 3,
        Related = 1 << 4,
        Other = 1 << 5,
        Libraries = 1 << 6,
        IncludeParents = 1 << 7,
        IncludeDependants = 1 << 8,
        ShowVisualizationFiles = 1 << 9,
        MaskSupportsCollapsingVisualizationFileLinks = 1 << 10,
        MaskCollapseVisualizationFileLinks = 1 << 11,
        RefreshView = 1 << 12,
        SupportsLinks = 1 << 13,
        All = (1 << 14) - 1
    }

    /// <summary>The relationship features a grid offers.</summary>
    public class RelationshipFeatures
    {
        public RelationshipFeatures(ERelationshipFeatures features) { Features = features; }
        public ERelationshipFeatures Features { get; }
        public bool Supports(ERelationshipFeatures feature) => (Features & feature) == feature;
    }
}
