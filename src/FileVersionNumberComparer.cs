using System;
using System.Windows.Forms;
using System.Collections;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{

  /// <summary>
  /// Orders file versions by their file version number
  /// </summary>
  public class FileVersionNumberComparer : IComparer  
  {
    public int Compare(object x, object y) 
    {
      // Both arguments must convert to Int64, such as version numbers; null converts to 0.
      Int64 value1 = System.Convert.ToInt64(x);
      Int64 value2 = System.Convert.ToInt64(y);
      // Throws OverflowException when the difference exceeds Int32 range.
      return System.Convert.ToInt32(value1 - value2);
    }
  }
}
