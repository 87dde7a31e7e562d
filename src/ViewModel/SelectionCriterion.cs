using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Holds the purge selection options. Apart from the uncontrolled-version toggle, every option
    /// reads and writes application preferences directly, so no value is cached in this object.
    /// </summary>
    public class SelectionCriterion
    {
        /// <summary>
        /// The category and key strings are the stored preference names. If any of them is renamed,
        /// the value saved under the old name is no longer found and the default comes back.
        /// </summary>
        private const string CATEGORY = "Purge File Selection Options";
        private const string VERSIONS_EXCEPT_LATEST = "Versions except latest";
        private const string VERSIONS_EXCEPT_LATEST_VALUE = "Versions except latest value";
        private const string VERSIONS_OLDER_THAN = "Versions older than";
        private const string VERSIONS_OLDER_THAN_VALUE = "Versions older than value";
        private const string EXCLUDE_VERSIONS_WITH_COMMENT_LIKE = "Exclude versions with comment like";
        private const string EXCLUDE_VERSIONS_WITH_COMMENT_LIKE_VALUE = "Exclude versions with comment like value";

        
        #region Variables

        static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService AppPreferences
        {
            get => Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences;
        }
        /// <summary>
        /// This toggle is the one option not persisted. It starts false in every new instance.
        /// </summary>
        private bool m_purgeUnControlledVersionToggle;

        #endregion

        #region Properties

        /// <summary>
        /// Held only in memory, unlike the other options, so it resets with each new instance.
        /// </summary>
        public bool PurgeUnControlledVersionToggle
        { 
            get 
            {
                return m_purgeUnControlledVersionToggle;
            }
            set
            {
                m_purgeUnControlledVersionToggle = value;
            }
        }

        /// <summary>
        /// Stored in the application preferences so we can persist the UI settings between sessions.
        /// </summary>
        public bool VersionsExceptLatestToggle
        {
            get => AppPreferences.Get(CATEGORY, VERSIONS_EXCEPT_LATEST, true);
            set => AppPreferences.Set(CATEGORY, VERSIONS_EXCEPT_LATEST, value);
        }

        /// <summary>
        /// Stored in the application preferences so we can persist the UI settings between sessions.
        /// </summary>
        public int VersionsExceptLatestValue
        {
            set => AppPreferences.Set(CATEGORY, VERSIONS_EXCEPT_LATEST_VALUE, value);
            // The default is 5 when nothing has been stored yet. No range is enforced here, so
            // zero or negative values are stored as given.
            get => AppPreferences.Get(CATEGORY, VERSIONS_EXCEPT_LATEST_VALUE, 5);
        }

        /// <summary>
        /// Stored in the application preferences so we can persist the UI settings between sessions.
        /// </summary>
        public bool VersionsOlderThanToggle
        {
            get => AppPreferences.Get(CATEGORY, VERSIONS_OLDER_THAN, true);
            set => AppPreferences.Set(CATEGORY, VERSIONS_OLDER_THAN, value);
        }

        /// <summary>
        /// Stored in the application preferences so we can persist the UI settings between sessions.
        /// </summary>
        public int VersionsOlderThanValue
        {
            // The default is 180 when nothing has been stored yet. As with the other numeric
            // option, no range check is applied.
            get => AppPreferences.Get(CATEGORY, VERSIONS_OLDER_THAN_VALUE, 180);
            set => AppPreferences.Set(CATEGORY, VERSIONS_OLDER_THAN_VALUE, value);
        }

        /// <summary>
        /// Stored in the application preferences so we can persist the UI settings between sessions.
        /// </summary>
        public bool VersionsWithCommentLikeToggle
        {
            get => AppPreferences.Get(CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE, true);
            set => AppPreferences.Set(CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE, value);
        }

        /// <summary>
        /// Stored in the application preferences so we can persist the UI settings between sessions.
        /// </summary>
        public string VersionsWithCommentLikeValue
        {
            // This defaults to an empty pattern, while its toggle defaults to true.
            get => AppPreferences.Get(CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE_VALUE, string.Empty);
            set => AppPreferences.Set(CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE_VALUE, value);
        }
        #endregion
    }
}
