/*
 * Keeps the purge file selection options as static properties, each one read from and written to
 * ExplorerApp's global preferences under its own key in a single shared category. Nothing is
 * cached: every get and every set goes straight to the preferences object, and each getter passes
 * the default it wants for its key.
 */
using Connectivity.Common;
using System;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class SelectionCriterion
    {   
        /// <summary>
        /// Looked up on every access instead of being stored, so the properties always use whatever
        /// preferences object ExplorerApp holds at the moment of the call.
        /// </summary>
        private static GlobalPreferences GlobalPreferences
        {
            get
            {
                return ExplorerApp.GlobalPreferences;
            }
        }

        /// <summary>
        /// Every key below sits in this one category; changing a key or category string moves where
        /// the value is read from, so values saved under the old string are not read back.
        /// </summary>
        private const string CATEGORY = "Purge File Selection Options";
        private const string VERSIONS_EXCEPT_LATEST = "Versions except latest";
        private const string VERSIONS_EXCEPT_LATEST_VALUE = "Versions except latest value";
        private const string VERSIONS_OLDER_THAN  = "Versions older than";
        private const string VERSIONS_OLDER_THAN_VALUE  = "Versions older than value";
        private const string EXCLUDE_VERSIONS_WITH_COMMENT_LIKE = "Exclude versions with comment like";
        private const string EXCLUDE_VERSIONS_WITH_COMMENT_LIKE_VALUE = "Exclude versions with comment like value";

        /// <summary>
        /// Paired with VersionsExceptLatestValue: the flag's default is true and the count's
        /// default is 5.
        /// </summary>
        public static bool VersionsExceptLatest
        {
            get 
            { 
                 return GlobalPreferences.Get( CATEGORY, VERSIONS_EXCEPT_LATEST, true ); 
            }
        
            set
            { 
                GlobalPreferences.Set( CATEGORY, VERSIONS_EXCEPT_LATEST, value ); 
            }
        }

        public static int VersionsExceptLatestValue
        {
            get 
            { 
                return GlobalPreferences.Get( CATEGORY, VERSIONS_EXCEPT_LATEST_VALUE, 5 ); 
            }

            set
            { 
                GlobalPreferences.Set( CATEGORY, VERSIONS_EXCEPT_LATEST_VALUE, value ); 
            }
        }

        /// <summary>
        /// Paired with VersionsOlderThanValue: the flag's default is true and the value's default
        /// is 60.
        /// </summary>
        public static bool VersionsOlderThan
        {
            get
            { 
                return GlobalPreferences.Get( CATEGORY, VERSIONS_OLDER_THAN, true ); 
            }

            set
            { 
                GlobalPreferences.Set( CATEGORY, VERSIONS_OLDER_THAN, value ); 
            }
			
        }

        public static int VersionsOlderThanValue
        {
            get
            { 
                return GlobalPreferences.Get( CATEGORY, VERSIONS_OLDER_THAN_VALUE, 60 ); 
            }

            set
            { 
                GlobalPreferences.Set( CATEGORY, VERSIONS_OLDER_THAN_VALUE, value ); 
            }
        }


        /// <summary>
        /// Stored under the "Exclude versions with comment like" key even though the property name
        /// leaves out that word; its default is false, and the text in VersionsWithCommentLikeValue
        /// defaults to empty.
        /// </summary>
        public static bool VersionsWithCommentLike
        {
            get
            { 
                return GlobalPreferences.Get( CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE, false ); 
            }

            set
            { 
                GlobalPreferences.Set( CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE, value ); 
            }
        }

        public static string VersionsWithCommentLikeValue
        {
            get
            { 
                return GlobalPreferences.Get( CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE_VALUE, String.Empty ); 
            }

            set
            { 
                GlobalPreferences.Set( CATEGORY, EXCLUDE_VERSIONS_WITH_COMMENT_LIKE_VALUE, value ); 
            }
        }    
    }
}
