/*
 * Exposes the Explorer's double-click command as a static string preference in the "Explorer
 * Options" category of the shared application preferences service. Its default depends on the
 * product mode.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    public class DefaultDouble_clickForFiles
    {
        internal const string CATEGORY = "Explorer Options";
        internal const string PROPERTY = "Double Click Command";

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
                // When nothing is stored, the fallback comes from ExplorerApp.IsVaultOffice:
                // "viewInWindowCommand" when it is true, otherwise "openCommand".
                return AppPreferences.Get(CATEGORY, PROPERTY,
                    Connectivity.Explorer.Framework.ExplorerApp.IsVaultOffice
                        ? "viewInWindowCommand"
                        : "openCommand");
            }
            set { AppPreferences.Set(CATEGORY, PROPERTY, value); }
        }
    }
}
