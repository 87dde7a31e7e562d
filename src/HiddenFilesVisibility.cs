/*
 * Keeps the hidden-file visibility setting as an integer in the application's global preferences,
 * under a fixed category and property name. The Setting property casts it to and from the file
 * Attributes enum, so every reader and writer shares that single stored value.
 */
using Autodesk.Connectivity.Explorer.ExtensibilityTools;
using Autodesk.Connectivity.Proxies.Cryptography;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Explorer.Framework;
using Connectivity.Proxies.AutodeskCAD;
using Connectivity.Proxies.Document;
using Connectivity.Proxies.Item;
using Connectivity.Proxies.Job;
using Connectivity.Services.Document;
using Connectivity.Services.Item;
using Connectivity.Services.Job;
using Connectivity.Services.Security;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using System.Windows.Forms;
using System.IO;



namespace Connectivity.Explorer.Document
{
	public class HiddenFilesVisibility
	{
		private const string CATEGORY = "File Settings";
		private const string PROPERTY = "Hidden File Visibility";

		private static Connectivity.Common.GlobalPreferences GlobalPreferences
		{
			get
			{
				return ExplorerApp.GlobalPreferences;
			}
		}

		public static Connectivity.Services.Document.File.Attributes Setting
		{
			get
			{
				// Yields 0 cast to Attributes when nothing has been stored; the setter stores the
				// enum's integer value under the same keys.
				return (Connectivity.Services.Document.File.Attributes)GlobalPreferences.Get(CATEGORY, PROPERTY, 0);
			}
			set
			{
				GlobalPreferences.Set(CATEGORY, PROPERTY, (int)value);
			}
		}
	}
}
