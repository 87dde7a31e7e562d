/*
 * Holds one boolean preference under "Explorer Options", keyed
 * "MoveOperation.FocusSourceLocation". It defaults to false when unset and is read and written
 * through the shared application preferences service.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    public class FocusSourceLocation
    {
        internal const string CATEGORY = "Explorer Options";
        internal const string PROPERTY = "MoveOperation.FocusSourceLocation";

        static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService AppPreferences
        {
            get
            {
                return ApplicationPreferences;
            }
        }

        public static bool Setting
        {
            get { return AppPreferences.Get(CATEGORY, PROPERTY, false); }
            set { AppPreferences.Set(CATEGORY, PROPERTY, value); }
        }
    }
}
