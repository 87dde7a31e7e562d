/*
 * Keeps one string preference per open-extension handler under "Explorer Options", naming each
 * entry from the handler name plus a fixed suffix. Get returns null when nothing is stored for
 * that handler.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;

namespace Connectivity.Explorer.Document
{
    public class FileOpenBehaviorPreference
    {
        internal const string CATEGORY = "Explorer Options";

        private const string PROPERTY_SUFFIX = "FileOpenBehaviorKey";

        static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService AppPreferences
        {
            get
            {
                return ApplicationPreferences;
            }
        }

        internal static string GetProperty(string openExtensionHanlderName)
        {
            // For example, a handler named "Pdf" maps to "Pdf_FileOpenBehaviorKey". A null name
            // gives "_FileOpenBehaviorKey", because string.Format renders null as empty.
            return string.Format("{0}_{1}", openExtensionHanlderName, PROPERTY_SUFFIX);
        }

        public static string Get(string openExtensionHandlerName)
        {
            return AppPreferences.Get(CATEGORY, GetProperty(openExtensionHandlerName), (string)null);
        }

        public static void Set(string openExtensionHandlerName, string value)
        {
            AppPreferences.Set(CATEGORY, GetProperty(openExtensionHandlerName), value);
        }
    }
}
