namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface for Plug-in's that need to customize the Explorer's Relationship Grid
    /// </summary>
    public interface IRelationshipGridProvider
    {
        /// <summary>
        /// Execute Plug-in's commands to customize the Explorer's Relationship Grid
        /// </summary>
        void CustomizeGridColumns(RelationshipGridColumns gridColumns);
    }
}
