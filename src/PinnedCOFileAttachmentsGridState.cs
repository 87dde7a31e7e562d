using System;

using Connectivity.Services.Document;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;


using static Connectivity.Explorer.Framework.GridState;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Grid state class for Pinned CO File Attachments. 
    /// </summary>
    public class PinnedCOFileAttachmentsGridState : PinnedFileAttachmentsGridState
    {
        #region Event
        /// <summary>
        /// Event fired when the grid state has been restored/reset.
        /// </summary>
        public static event EventHandler GridStateReset;
        #endregion

        #region Reset

        /// <summary>
        /// Resets all grid state structures
        /// </summary>
        /// 
        public override void Reset()
        {
            // Handlers run after the pinned columns have been rebuilt by the base reset.
            base.Reset();
            // This static event is separate from the one on the non-pinned class, so subscribers
            // pick which grid type they hear about.
            if (GridStateReset != null)
                GridStateReset(this, null);

            // Assigned last, so it overrides any AutoColumnResize value a handler sets.
            this.AutoColumnResize = false;
        }
        #endregion
    }
}
