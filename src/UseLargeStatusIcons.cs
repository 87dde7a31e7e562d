namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Per-user switch for large status icons, kept under its own category and key in the global
	/// preferences.
	/// </summary>
	public class UseLargeStatusIcons
	{
		private const string CATEGORY = "Explorer Options";
		private const string PROPERTY = "Use Large Icons";
		/// <summary>
		/// The values are stored in application settings
		/// </summary>
		private static Common.GlobalPreferences GlobalPreferences
		{
			get
			{
				return Explorer.Framework.ExplorerApp.GlobalPreferences;
			}
		}
		/// <summary>
		/// Should the Explorer display large status icons 
		/// </summary>
        public static bool Setting
		{
			get
			{
				// Falls back to false when the user has never stored a value.
				return GlobalPreferences.Get( CATEGORY, PROPERTY, false );
			}
			set
			{
				GlobalPreferences.Set( CATEGORY, PROPERTY, value );
			}
		}
	}
}
