/*
 * Grid state for the edit-properties view: Reset fixes a three-column layout without automatic
 * resizing, and OnGridAttached rebuilds the per-column setup each time the grid opens, so the
 * column rules follow the current property provider's definitions.
 */
using Connectivity.Explorer.Framework;
using DevExpress.XtraGrid;

namespace Connectivity.Explorer.Document
{
    public class EditPropertiesGridState : Connectivity.Explorer.Framework.GridState
    {
        public EditPropertiesGridState()
        {
        }

        override public void Reset()
        {
            base.Reset();

            base.AutoColumnResize = false;

            base.Columns.Clear();
            // Reset clears the base column list first, so these three keys make up the full
            // default set, in this display order.
            base.Columns.Add("0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar"); //NAME
            base.Columns.Add("2!f29f85e0-4ff9-1068-ab91-08002b27b3d9!nvarchar");
            base.Columns.Add("4!f29f85e0-4ff9-1068-ab91-08002b27b3d9!nvarchar");
        }

        override public object CreateUIElement(string propertyKey)
        {
            return base.CreateUIElement(propertyKey);
        }

        //This is called any time the grid is opened using this state.  It allows
        //it to apply specialized settings based on the current state of the app or grid
        public override void OnGridAttached(ICustomizer customizer)
        {
            base.OnGridAttached(customizer);
            EditPropertiesGridState state = customizer.State as EditPropertiesGridState;

            // Clearing first keeps entries from an earlier attach from piling up. The pinned key
            // can be neither edited nor moved, and every other definition the provider currently
            // lists becomes an editable column.
            state.ColumnSetupInfo.Clear();
            ColumnMetaData metadata = new ColumnMetaData();
            //Name not editable.
            metadata.Editable = false;
            metadata.CanBeMoved = false;
            base.ColumnSetupInfo.Add("0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar", metadata);

            PropertyDefinitions propDefs = customizer.PropertyProvider.Definitions;
            foreach (PropertyDefinition def in propDefs.Values)
            {
                // Skipped here so the pinned key is not registered a second time as editable.
                if (def.Key != "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar")
                {
                    metadata = new ColumnMetaData();
                    metadata.Editable = true;
                    base.ColumnSetupInfo.Add(def.Key, metadata);
                }
            }
        }
    }
}
