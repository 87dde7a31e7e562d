/*
 * Holds the dependency-relationship and visualization-filter choices for one pack-and-go dialog,
 * set through the constructor or properties. Static default properties read and write persisted
 * user preferences, which are shared across instances, under one category.
 */
using Connectivity.Explorer.Document.ViewModel;
using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Autodesk.DataManagement.Client.Framework.Forms.Settings;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Class that encapsulates UI configuration information for the PackAndGo dialog.
    /// </summary>
	public class PackAndGoSettings
    {

		/// <summary>
		/// Both persisted defaults are stored under this one category name.
		/// </summary>
		private const string CATEGORY = "PackAndGo Settings";
		private const string VISUALIZATION_FILTER_PROPERTY = "Visualization Filter";

		private RelationshipConfiguration m_relationSetting;
        private VisualizationFilterEnum m_visualizationFilterSetting;

        public PackAndGoSettings(RelationshipConfiguration depRelation, VisualizationFilterEnum visualFilter)
        {
            m_relationSetting = depRelation;
            m_visualizationFilterSetting = visualFilter;
        }

		#region Properties

		/// <summary>
		/// Fetched from the framework library on every access rather than kept in a field.
		/// </summary>
		private static IApplicationPreferencesService AppPreferences
		{
			get { return Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences; }
		}

		public RelationshipConfiguration DependencyRelationSetting
		{
			get { return m_relationSetting; }
			set { m_relationSetting = value; }
		}

		public VisualizationFilterEnum VisualizationFilterSetting
		{
			get { return m_visualizationFilterSetting; }
			set { m_visualizationFilterSetting = value; }
		}

		public static RelationshipConfiguration DefaultDependencyRelationSetting
		{
			get
			{
				// Fallback passed to the preference read: dependents, attachments, library files
				// and related documents combined with bitwise OR.
				RelationshipConfiguration defaultSetting = new RelationshipConfiguration();
				defaultSetting.RelationshipOptions = RelationshipOptions.IncludeDependents
												   | RelationshipOptions.IncludeAttachments
												   | RelationshipOptions.IncludeLibraryFiles
												   | RelationshipOptions.IncludeRelatedDocs;

				return RelationshipOptionsPreferences.Get(CATEGORY, defaultSetting, true);
			}
			set
			{
				RelationshipOptionsPreferences.Set(CATEGORY, value, true);
			}
		}

		public static VisualizationFilterEnum DefaultVisualizationFilterSetting
		{
			get
			{
				// The filter is saved as its integer value and cast back to the enum on read, with
				// Standard passed as the fallback value.
				return (VisualizationFilterEnum)AppPreferences.Get(
					CATEGORY,
					VISUALIZATION_FILTER_PROPERTY,
					(int)VisualizationFilterEnum.Standard);
			}
			set
			{
				AppPreferences.Set(
					CATEGORY,
					VISUALIZATION_FILTER_PROPERTY,
					(int)value);
			}
		}

		#endregion Properties

	}
}
