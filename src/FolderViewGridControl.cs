/*
 * A DevExpress GridControl subclass that adds no behavior of its own; its constructor only calls
 * the base constructor.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;

namespace Connectivity.Explorer.Document
{
    public class FolderViewGridControl : DevExpress.XtraGrid.GridControl
    {
        public FolderViewGridControl()
            : base()
        {
        }
    }
}
