/*
 * Holds the Inventor viewer choice as a string preference under "Explorer Options" and supplies a
 * default on first read.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    public class InventorViewerOption
    {
        internal const string CATEGORY = "Explorer Options";
        internal const string PROPERTY = "Inventor Viewer";

        static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService AppPreferences
        {
            get
            {
                return ApplicationPreferences;
            }
        }
        public static string Setting
        {
            get {
                string option = AppPreferences.Get(CATEGORY, PROPERTY, (string)null);
                // A missing or empty stored value is replaced by "Inventor Read-only Mode" and
                // written back, so the getter has a side effect. Setting an empty string brings
                // the default back on the next read.
                if (string.IsNullOrEmpty(option))
                {
                    option = "Inventor Read-only Mode";
                    AppPreferences.Set(CATEGORY, PROPERTY, option);
                }
                return option;
            }
            set { AppPreferences.Set(CATEGORY, PROPERTY, value); }
        }
    }
}
