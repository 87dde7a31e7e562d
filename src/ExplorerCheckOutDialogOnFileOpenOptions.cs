using System;
using cs = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Options are remembered on a per user basis.
	/// </summary>
	public class ExplorerCheckOutDialogOnFileOpenOptions
	{
		/// <summary>
		/// This is a separate category from ExplorerCheckOutDialogOptions, so the same key names
		/// below hold independent values.
		/// </summary>
		private const string CATEGORY = "Check Out On File Open Options";
		private const string SUPPRESS_SETTING = "Suppress Check Out Dialog On File Open";		
		private const string GET_LATEST_VERSION_SETTING = "Get Latest Version";
		private const string RELATIONSHIPS_SETTING = "Relationships";
		private const string RECURSE_PARENTS_SETTING = "RecurseParents";

		private static Common.GlobalPreferences GlobalPreferences
		{
			get
			{
				return Explorer.Framework.ExplorerApp.GlobalPreferences;
			}
		}

		/// <summary>
		/// Suppress the dialog [Get and Set]
		/// </summary>
		public static bool Suppressed
		{
			get
			{
				return GlobalPreferences.Get( CATEGORY, SUPPRESS_SETTING, false );
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, SUPPRESS_SETTING, value );
			}
		}
		
		/// <summary>
		/// Whether to get the latest version of the primary file as default setting [Get and Set]
		/// </summary>
		public static bool GetLatestVersion
		{
			get
			{
				// This defaults to false, whereas the ordinary check-out options default to true.
				return GlobalPreferences.Get( CATEGORY, GET_LATEST_VERSION_SETTING, false );
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, GET_LATEST_VERSION_SETTING, value );
			}
		}

		/// <summary>
		/// Whether to get the links or uses or none [Get and Set]
		/// The default is selected relations is 0 - Links
		/// </summary>
		public static Connectivity.Services.Document.FileVersion.DependencyRelationEnum DependencyRelation
		{
			get
			{
				// The value round-trips as an int with an unchecked cast back.
				// DependencyRelationChildren is returned when nothing is stored.
				return (cs.FileVersion.DependencyRelationEnum)GlobalPreferences.Get( CATEGORY, RELATIONSHIPS_SETTING, 
					(int)Connectivity.Services.Document.FileVersion.DependencyRelationEnum.DependencyRelationChildren );
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, RELATIONSHIPS_SETTING, (int)value );
			}
		}

		/// <summary>
		/// Recurse parents or not [Get and Set]
		/// </summary>
		public static bool RecurseParents
		{
			get
			{
				// This defaults to true when unset, matching the other option classes.
				return GlobalPreferences.Get(CATEGORY, RECURSE_PARENTS_SETTING, true);
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, RECURSE_PARENTS_SETTING, value );
			}
		}
	}
}
