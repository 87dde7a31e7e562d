using Connectivity.Common;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Provides encapsulation for the all the Pack And Go settings stored in PreferenceManager.
	/// </summary>
	public class PackAndGoSettings
	{
		#region Constants
		private const string CATEGORY = "PackAndGo Settings";
		private const string DEPENDENCY_RELATIONS_PROPERTY = "Dependency Relations";
		private const string DWF_FILTER_PROPERTY = "Dwf Filter";

		#endregion

		#region Properties
		private static GlobalPreferences GlobalPreferences
		{
			get { return ExplorerApp.GlobalPreferences; }
		}
		/// <summary>
		/// This is static property that persists the dependency relation setting to
		/// the PreferenceManager.
		/// </summary>
		public static Connectivity.Services.Document.FileVersion.DependencyRelationEnum 
			DependencyRelationSetting
		{
			get
			{
				// Stored as an int. When nothing is saved yet, the relation is NONE.
				return (Connectivity.Services.Document.FileVersion.DependencyRelationEnum)
				GlobalPreferences.Get(CATEGORY,
					DEPENDENCY_RELATIONS_PROPERTY, 
					(int)Connectivity.Services.Document.FileVersion.DependencyRelationEnum.NONE);
			}
			set
			{
				GlobalPreferences.Set(CATEGORY,	DEPENDENCY_RELATIONS_PROPERTY, 
					(int)value);
			}
		}

		/// <summary>
		/// This is static property that persists the Dwf filter setting to
		/// the PreferenceManager.
		/// </summary>
		public static DwfFilterEnum DwfFilterSetting
		{
			get
			{
				// When nothing is saved yet the filter is Include, which FilterList passes through
				// unchanged.
				return (DwfFilterEnum)GlobalPreferences.Get(CATEGORY,
					DWF_FILTER_PROPERTY, 
					(int)DwfFilterEnum.Include);
			}
			set
			{
				GlobalPreferences.Set(CATEGORY,	DWF_FILTER_PROPERTY, 
					(int)value);
			}
		}
		#endregion
	}
}
