/*
 * Holds one markup as a display row: its id, creator and updater, timestamps, data and thumbnail,
 * plus permission flags that MarkupUtils sets for the current user.
 */
using System;

namespace Connectivity.Explorer.Document
{
	public class MarkupRowData
	{
		public string Id { get; set; }

		public bool AllowModify { get; set; }
		public bool AllowDelete { get; set; }

		public long CreatedByUserId { get; set; }
		public string CreatedByUserName { get; set; }

		public long UpdatedByUserId { get; set; }
		public string UpdatedByUserName { get; set; }

		public DateTime UpdateDate { get; set; }
		public DateTime CreateDate { get; set; }

		public string Data { get; set; }
		public string Thumbnail { get; set; }
	}
}
