/*
 * Supplies the advanced file search dialog's default grid columns. Reset rebuilds the column list,
 * then applies the default column properties to it.
 */
namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Defines the default grid state for the advanced file search dialog.
	/// </summary>
	public class AdvancedFileSearchGridState : BaseGridState
	{
		public AdvancedFileSearchGridState()
		{
		}
		
		public override void Reset()
		{
			base.Reset ();
			// Clearing after base.Reset leaves exactly these six keys, in this order. They match
			// FileObjectType's file type, client file name, version number, create user name,
			// check-in date and comment key constants.
			this.Columns.Clear();
			
			this.Columns.Add ("FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string");
			this.Columns.Add ("0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar");
			this.Columns.Add ("0!6da2a644-4bdd-411b-aeb5-972e2ca1504c!int");
			this.Columns.Add ("0!4f7c80a7-9a91-4be9-bddb-23bb47183ad0!nvarchar");
			this.Columns.Add ("1!84f067ca-dcfb-4864-b2bd-7a5671bf553a!datetime");
			this.Columns.Add ("1!6da2a644-4bdd-411b-aeb5-972e2ca1504c!nvarchar");
			SetDefaultColumnProperties();
		}
	}
}
