using System;
using cs = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Options are remembered on a per user basis.
	/// </summary>
	public class ExplorerGetLatestVersionDialogOptions
	{
		/// <summary>
		/// This is the category for the get-latest dialog. The relation and recurse keys are shared
		/// by name with the check-out classes but stored separately.
		/// </summary>
		private const string CATEGORY = "GetLatestVersion Options";
		private const string RELATIONSHIPS_SETTING = "Relationships";
		private const string RECURSE_PARENTS_SETTING = "RecurseParents";
		private const string SUPPRESS_SETTING = "Suppress Get Latest Version Dialog";

		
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
		/// Whether to select links or Uses rel [Get and Set]
		/// The default is selected relations is 0 - Links
		/// </summary>
		public static Connectivity.Services.Document.FileVersion.DependencyRelationEnum DependencyRelation
		{
			get
			{
				// The value is stored as an int and cast back unchecked. Unset means
				// DependencyRelationChildren.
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
				// Unset means parents are recursed.
				return GlobalPreferences.Get(CATEGORY, RECURSE_PARENTS_SETTING, true);
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, RECURSE_PARENTS_SETTING, value );
			}
		}
	}
}
