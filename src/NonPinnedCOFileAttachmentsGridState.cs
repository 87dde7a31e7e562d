/*
 * Extends the non-pinned attachments grid state so that every reset runs the base reset, raises a
 * static GridStateReset event, and then turns automatic column resizing off.
 */
using System;

using Connectivity.Services.Document;
using static Connectivity.Explorer.Framework.GridState;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;

namespace Connectivity.Explorer.Document
{
   public class NonPinnedCOFileAttachmentsGridState : NonPinnedFileAttachmentsGridState
   {
      /// <summary>
      /// Static, so one handler list is shared by every instance; handlers get the instance that
      /// reset as sender and null event args.
      /// </summary>
      public static event EventHandler GridStateReset;

      /// <summary>
      /// Resets all grid state structures
      /// </summary>
      /// 
      public override void Reset()
      {
         base.Reset();
         if (GridStateReset != null)
            GridStateReset(this, null);

         // Set after the handlers run, so any handler still sees the AutoColumnResize value left
         // by base.Reset.
         this.AutoColumnResize = false;
      }
   }
}
