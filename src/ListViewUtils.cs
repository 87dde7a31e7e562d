/*
 * Sorts ListView rows by the text of a single column, using a culture-sensitive, case-sensitive
 * string comparison.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
  public class ListViewUtils
  {
    public ListViewUtils()
    {
    }

    public class ListViewItemTextComparer : IComparer
    {
      private int col;

      public ListViewItemTextComparer() 
      {
        // Column 0 is the item's own text, because SubItems[0] holds it.
        col = 0;
      }

      public ListViewItemTextComparer(int column)
      {
        col = column;
      }

      public int Compare(object x, object y)
      {
        ListViewItem listViewItemX = x as ListViewItem;
        ListViewItem listViewItemY = y as ListViewItem;

        return String.Compare(listViewItemX.SubItems[col].Text, listViewItemY.SubItems[col].Text);
      }
    }
  }
}
