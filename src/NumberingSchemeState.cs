/*
 * Holds the rename dialog's scheme choice, prefix, suffix and increment flag, and stores them as
 * application preferences under the "RenameWizardGenerateName" category. Initialize reads the
 * stored values, falling back to defaults; Save writes them back. The two static helpers give
 * other code the default prefix or suffix with its check box taken into account. Reads fall back
 * to the default on any exception, but writes do not catch.
 */
using Autodesk.DataManagement.Client.Framework;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Settings;
using Connectivity.Request.Foundation;

namespace Connectivity.Explorer.Document
{
    public class NumberingSchemeState
    {
        /// <summary>
        /// Preference names; renaming one leaves values already stored under the old name unread.
        /// </summary>
        internal const string RENAME_PREFIX_TEXT = "RenamePrefixText";
        internal const string RENAME_SUFFIX_TEXT = "RenameSuffixText";
        internal const string RENAME_PREFIX_CHECKED = "RenamePrefixChecked";
        internal const string RENAME_SUFFIX_CHECKED = "RenameSuffixChecked";
        internal const string RENAME_INCREMENT_CHECKED = "RenameIncrementChecked";

        /// <summary>
        /// Holds the combo's SelectedItem exactly as the combo returns it.
        /// </summary>
        public object SchemeUsed
        {
            get;
            set;
        }

        public bool IsPrefOn
        {
            get;
            set;
        }

        public string Prefix
        {
            get;
            set;
        }

        public bool IsSufOn
        {
            get;
            set;
        }

        public string Suffix
        {
            get;
            set;
        }

        public bool IsIncrementOn
        {
            get;
            set;
        }

        /// <summary>
        /// SchemeUsed is not read from preferences; it is the passed scheme. The prefix box
        /// defaults to checked, and the prefix text is read regardless of its box, falling back to
        /// the resource default when nothing is stored.
        /// </summary>
        public void Initialize(INumberingScheme numberingScheme)
        {
            SchemeUsed = numberingScheme;
            IsPrefOn = GetPreferences(RENAME_PREFIX_CHECKED, true);
            Prefix = GetDefaultRenamePrefix(false);
            IsSufOn = GetPreferences(RENAME_SUFFIX_CHECKED, false);
            Suffix = GetPreferences(RENAME_SUFFIX_TEXT, string.Empty);
            IsIncrementOn = GetPreferences(RENAME_INCREMENT_CHECKED, false);
        }

        /// <summary>
        /// A text is written only while its box is on, so turning a box off keeps the previously
        /// stored text for next time; the three flags are always written.
        /// </summary>
        public void Save()
        {
            if (IsPrefOn)
            {
                SetPreferences(RENAME_PREFIX_TEXT, Prefix);
            }
            if (IsSufOn)
            {
                SetPreferences(RENAME_SUFFIX_TEXT, Suffix);
            }
            SetPreferences(RENAME_PREFIX_CHECKED, IsPrefOn);
            SetPreferences(RENAME_SUFFIX_CHECKED, IsSufOn);
            SetPreferences(RENAME_INCREMENT_CHECKED, IsIncrementOn);
        }

        /// <summary>
        /// With includeCheckbox true, an unchecked prefix yields an empty string; with false, or
        /// when checked, the stored text or the resource default is returned.
        /// </summary>
        internal static string GetDefaultRenamePrefix(bool includeCheckbox = true)
        {
            if (!GetPreferences(RENAME_PREFIX_CHECKED, true))
            {
                if (includeCheckbox) return string.Empty;
            }
            return GetPreferences(RENAME_PREFIX_TEXT, Resource.renameDefaultNamePrefix);
        }

        /// <summary>
        /// Works like the prefix helper, except that the box defaults to off and the text defaults
        /// to empty.
        /// </summary>
        internal static string GetDefaultRenameSuffix(bool includeCheckbox = true)
        {
            if (!GetPreferences(RENAME_SUFFIX_CHECKED, false))
            {
                if (includeCheckbox) return string.Empty;
            }
            return GetPreferences(RENAME_SUFFIX_TEXT, string.Empty);

        }

        /// <summary>
        /// Any exception from the preference store yields defValue, so a missing or unreadable
        /// entry behaves like the default.
        /// </summary>
        private static string GetPreferences(string prefName, string defValue)
        {
            try
            {
                return ApplicationPreferences.Get("RenameWizardGenerateName", prefName, defValue);
            }
            catch { }
            return defValue;
        }
        private static bool GetPreferences(string prefName, bool defValue)
        {
            try
            {
                return ApplicationPreferences.Get("RenameWizardGenerateName", prefName, defValue);
            }
            catch { }
            return defValue;
        }
        /// <summary>
        /// Exceptions from the store reach the caller, which here is Save and, through it, the
        /// Apply handler.
        /// </summary>
        private static void SetPreferences(string prefName, object newValue)
        {
            ApplicationPreferences.Set("RenameWizardGenerateName", prefName, newValue);
        }
    }
}
