/*
 * A two-way map between property display names and system names, each side compared
 * case-insensitively under the current culture. A null system name is stored as an empty string
 * and returned to callers as null. The wildcards "*", "**" and "***" are looked up as if they were
 * a null system name.
 */
using System;
using System.Collections.Generic;

namespace Connectivity.Explorer.Document.Services
{
    public class PropertyNameLookup
    {
        /// <summary>
        /// Because of this comparer, "Title" and "TITLE" are the same key.
        /// </summary>
        Dictionary<string, string> _propDefDisplayToSysNameMap = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, string> _propDefSysToDisplayNameMap = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        const string WILDCARD_STAR = "*";
        const string WILDCARD_STAR_STAR = "**";
        const string WILDCARD_STAR_STAR_STAR = "***";

        /// <summary>
        /// The first pair wins in each direction. For example, Add("Title", "A") then Add("Name",
        /// "A") maps both display names to "A", while "A" still maps back only to "Title".
        /// </summary>
        public void AddDisplaySysNamePair(string displayName, string sysName)
        {
            string normalizedSysName = NormalizeSysNameForMap(sysName);

            if (!_propDefDisplayToSysNameMap.ContainsKey(displayName))
                _propDefDisplayToSysNameMap.Add(displayName, normalizedSysName);

            if (!_propDefSysToDisplayNameMap.ContainsKey(normalizedSysName))
                _propDefSysToDisplayNameMap.Add(normalizedSysName, displayName);
        }

        public bool GetSysNameForDisplayName(string displayName, out string sysName)
        {
            string tmpSysName = null;
            bool wasFound = _propDefDisplayToSysNameMap.TryGetValue(displayName, out tmpSysName);
            // A stored empty name and a failed lookup both give null, so the returned bool is the
            // only way to tell the two apart.
            sysName = NormalizeSysNameForCaller(tmpSysName);
            return wasFound;
        }

        public bool GetDisplayNameForSysName(string sysName, out string dispName)
        {
            // A wildcard becomes null and then empty, so "*" finds the display name that was
            // registered with a null system name.
            return _propDefSysToDisplayNameMap.TryGetValue(NormalizeSysNameForMap(NormalizeSysNameForStar(sysName)), out dispName);
        }

        public KeyValuePair<string, string> GetDisplaySysNamePairForDisplayName(string displayName)
        {
            string sysName;
            if (GetSysNameForDisplayName(displayName, out sysName))
                return new KeyValuePair<string, string>(displayName, sysName);

            // A failed lookup returns a pair of nulls rather than throwing.
            return new KeyValuePair<string, string>(null, null);
        }

        public KeyValuePair<string, string> GetDisplaySysNamePairForSysName(string sysName)
        {
            string dispName;
            if (GetDisplayNameForSysName(sysName, out dispName))
                return new KeyValuePair<string, string>(sysName, dispName);

            return new KeyValuePair<string, string>(null, null);
        }

        public bool ContainsPropertyDisplayName(string dispName)
        {
            return _propDefDisplayToSysNameMap.ContainsKey(dispName);
        }

        public bool ContainsPropertySysName(string sysName)
        {
            // Applies the same wildcard and null normalization as GetDisplayNameForSysName.
            return _propDefSysToDisplayNameMap.ContainsKey(NormalizeSysNameForMap(NormalizeSysNameForStar(sysName)));
        }

        /// <summary>
        /// Handles wildcards
        /// </summary>
        private string NormalizeSysNameForStar(string name)
        {
            return name == WILDCARD_STAR
                || name == WILDCARD_STAR_STAR
                || name == WILDCARD_STAR_STAR_STAR ? null : name;
        }

        /// <summary>
        /// Internally null is stored as Empty, so convert Empty back to null
        /// </summary>
        private string NormalizeSysNameForCaller(string name)
        {
            return string.IsNullOrEmpty(name) ? null : name;
        }

        /// <summary>
        /// Internally we don't support null so convert it to Empty
        /// </summary>
        private string NormalizeSysNameForMap(string name)
        {
            return name == null ? System.String.Empty : name;
        }
    }
}
