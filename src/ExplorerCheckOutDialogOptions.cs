using System;
using cs = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Options are remembered on a per user basis.
	/// </summary>
	public class ExplorerCheckOutDialogOptions
	{
		/// <summary>
		/// This category keeps these keys apart from the identically named keys in the other option
		/// classes. Changing any key string drops the values already stored under it.
		/// </summary>
		private const string CATEGORY = "CheckOut Options";		
		private const string SUPPRESS_STRING = "Suppress CheckOut Dialog";
		private const string GET_LATEST_VERSION_SETTING = "Get Latest Version";
		private const string RELATIONSHIPS_SETTING = "Relationships";
		private const string RECURSE_PARENTS_SETTING = "RecurseParents";
		/// <summary>
		/// This is a preference key, not a field. Renaming the text loses the saved value.
		/// </summary>
		private const string m_isOpenFileCheckOut = "CheckOut On File Open";

		private static Common.GlobalPreferences GlobalPreferences
		{
			get
			{
				return Explorer.Framework.ExplorerApp.GlobalPreferences;
			}
		}

		/// <summary>
		/// Whether to show the check out dailog when opening a file ?[Get and Set]
		/// </summary>
		public static bool IsOpenFileCheckOut
		{
			get
			{
				return GlobalPreferences.Get( CATEGORY, m_isOpenFileCheckOut, false);
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, m_isOpenFileCheckOut, value );
			}
		}

		/// <summary>
		/// Suppress the dialog [Get and Set]
		/// </summary>
		public static bool Suppressed
		{
			get
			{
				return GlobalPreferences.Get( CATEGORY, SUPPRESS_STRING, false );
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, SUPPRESS_STRING, value );
			}
		}
		
		/// <summary>
		/// Whether to get the latest version of the primary file as default setting [Get and Set]
		/// </summary>
		public static bool GetLatestVersion
		{
			get
			{
				// This defaults to true, unlike the on-file-open options, whose get-latest default
				// is false.
				return GlobalPreferences.Get( CATEGORY, GET_LATEST_VERSION_SETTING, true );
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, GET_LATEST_VERSION_SETTING, value );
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
				// The enum is stored as an int and cast back unchecked, so renumbering the enum
				// changes the meaning of saved values. When nothing is stored, the default is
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
				// When nothing is stored, parents are recursed.
				return GlobalPreferences.Get(CATEGORY, RECURSE_PARENTS_SETTING, true);
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, RECURSE_PARENTS_SETTING, value );
			}
		}
	}
}
