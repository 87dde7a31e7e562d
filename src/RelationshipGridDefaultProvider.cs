using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This is a bare default implementation of IRelationshipGridProvider.
    /// It will always be used when there is not a specialized IRelationshipGridProvider defined
    /// </summary>
    public class RelationshipGridDefaultProvider : IRelationshipGridProvider
    {
        /// <summary>
        /// Leaves the columns exactly as passed in.
        /// </summary>
        public void CustomizeGridColumns(RelationshipGridColumns gridColumns)
        {
            //nothing to do for the default provider
        }
    }
}
