/*
 * Sets up the grid layout for the rename list: only a file name column and a folder path column,
 * and neither can be moved or edited.
 */
using System.Collections;
using System.Collections.Generic;

using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.GridState;

namespace Connectivity.Explorer.Document
{
    public class RenameGridState : BaseGridState
    {
        public RenameGridState()
        {
            ColumnSetupInfo.Add("ClientFileName", new ColumnMetaData()
            {
                CanBeMoved = false,
                Editable = false
            });
            ColumnSetupInfo.Add("FolderPath", new ColumnMetaData()
            {
                CanBeMoved = false,
                Editable = false
            });
        }
        public override void Reset()
        {
            base.Reset();
            // Reset rebuilds the column list after the base reset, so only these two columns
            // remain, with the file name first.
            AutoColumnResize = false;
            ((ArrayList)Columns).Clear();
            Columns.Add("ClientFileName");
            Columns.Add("FolderPath");
        }

        public override List<GridColumnData> DefaultColumns
        {
            get
            {
                // The default order puts the folder path before the file name, which is the
                // reverse of the order Reset adds them in.
                return new List<GridColumnData>
                {                   
                    Columns.Find("FolderPath"),
                    Columns.Find("ClientFileName")
                };
            }
        }
    }
}
