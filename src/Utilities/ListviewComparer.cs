using System;
using System.Collections;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Utilities
{
    /// <summary>
    /// Sorts list view items by the text of one column, ascending or descending; the list
    /// view's own Sorting decides the direction when no order is set here.
    /// </summary>
    public class ListviewComparer : IComparer
    {
        public ListviewComparer()
            : this(0, SortOrder.None)
        {
        }

        public ListviewComparer(int column, SortOrder order)
        {
            Column = column;
            Order = order;
        }

        /// <summary>
        /// Index of the sub-item compared; 0 is the item's own text.
        /// </summary>
        public int Column { get; set; }

        public SortOrder Order { get; set; }

        public int Compare(object x, object y)
        {
            ListViewItem itemX = x as ListViewItem;
            ListViewItem itemY = y as ListViewItem;
            if (itemX == null || itemY == null)
                return 0;

            int result = string.Compare(GetText(itemX), GetText(itemY), StringComparison.CurrentCultureIgnoreCase);

            SortOrder order = Order;
            if (order == SortOrder.None && itemX.ListView != null)
                order = itemX.ListView.Sorting;
            return order == SortOrder.Descending ? -result : result;
        }

        private string GetText(ListViewItem item)
        {
            if (Column <= 0 || Column >= item.SubItems.Count)
                return item.Text;
            return item.SubItems[Column].Text;
        }
    }
}
