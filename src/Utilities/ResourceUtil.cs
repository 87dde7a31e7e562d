using System;
using System.Globalization;

namespace Connectivity.Explorer.Document.Utilities
{
    /// <summary>
    /// Reads this module's strings by resource name.
    /// </summary>
    public static class ResourceUtil
    {
        /// <summary>
        /// The string named name in the module's resources.
        /// </summary>
        public static string GetString(string name)
        {
            return Resource.ResourceManager.GetString(name, Resource.Culture);
        }

        /// <summary>
        /// The string named name, used as a format string for args.
        /// </summary>
        public static string Format(string name, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
        }
    
        /// <summary>
        /// text between the module's single quote marks, as messages quote names.
        /// </summary>
        public static string SingleQuote(string text)
        {
            return Resource.singleQuotesString + text + Resource.singleQuotesString;
        }
    }
}
