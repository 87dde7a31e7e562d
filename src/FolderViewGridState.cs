/*
 * Supplies the folder view's default grid columns and announces each reset. Reset clears the
 * inherited columns, adds eight keys and applies the default column properties. It then raises the
 * static GridStateInitialized event.
 */
using System;
using Connectivity.Services.Document;
using Connectivity.Utilities;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Defines the default grid state for the folder view.
	/// </summary>
	public class FolderViewGridState : BaseGridState
	{
		//Notifies that Grid state is reset / changed
        public static event EventHandler GridStateInitialized;

		public FolderViewGridState()
		{
		}

		public override void Reset()
		{
			base.Reset ();
			// Clearing after base.Reset means only the eight keys below remain, in this order. The
			// last five are the same as the advanced search columns.
			this.Columns.Clear();
			this.Columns.Add ("VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string");
			this.Columns.Add ("FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string");
			this.Columns.Add ("Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string");
			this.Columns.Add ("0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar");
			this.Columns.Add ("0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int");
			this.Columns.Add ("0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar");
			this.Columns.Add ("1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime");
			this.Columns.Add ("1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar");
			SetDefaultColumnProperties();

            // The event is static, so it fires after a Reset on any instance, with null event
            // arguments. When no handler is subscribed, the null check skips it.
            if (GridStateInitialized != null)
            {
                GridStateInitialized(this, null);
            }
		}

	}
}
