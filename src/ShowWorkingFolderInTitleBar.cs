/*
 * Holds a single boolean preference under "Explorer Options", keyed "Show Working Folder". It
 * defaults to false and is read and written through the shared application preferences service.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    public class ShowWorkingFolderInTitleBar
    {
        internal const string CATEGORY = "Explorer Options";
        internal const string PROPERTY = "Show Working Folder";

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
