using System.Collections.Generic;

using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This object provides information on the options controlling the ability to queue
    /// AutoDWF, DWf and PDF updates.
    /// </summary>
    public class UpdateOptions
    {
        #region Private Attributes

        // The category in the Application preferences.
        private const string CATEGORY = "Update View Options";
        /// <summary>
        /// Preference key names; changing them makes previously stored preferences unreadable.
        /// </summary>
        private const string UPDATE_LOCALLY = "Update Locally";
        private const string QUEUE_UPDATE = "Queue Update";

        #endregion

        #region Private Properties
        
        private static IApplicationPreferencesService AppPreferences
        {
            get { return Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// This property is used to query the cache for the Update Locally for Update View commands.
        /// </summary>
        public static bool UpdateLocally
        {
            // When unset, this defaults to true, so view updates run locally.
            get { return AppPreferences.Get(CATEGORY, UPDATE_LOCALLY, true); }
            set { AppPreferences.Set(CATEGORY, UPDATE_LOCALLY, value); }
        }

        /// <summary>
        /// This property is used to query the cache for the Queue Update for Update View commands.
        /// </summary>
        public static bool QueueUpdate
        {
            // When unset, this defaults to false, so queuing is off.
            get { return AppPreferences.Get(CATEGORY, QUEUE_UPDATE, false); }
            set { AppPreferences.Set(CATEGORY, QUEUE_UPDATE, value); }
        }
        #endregion
    }
}
