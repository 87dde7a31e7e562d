/*
 * Persists a RelationshipConfiguration as separate entries inside a caller-chosen category: one
 * boolean per relationship flag, and a comma-separated list of entity class ids for links. Get
 * rebuilds a configuration from those entries, taking each missing entry from a caller default. It
 * resolves stored ids back to EntityClass objects by requesting all link-capable classes from the
 * connection. Set writes the same entries back, and the three-argument overloads can leave the two
 * parent flags untouched.
 */
using System.Collections.Generic;
using static Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Foundation.Requests.Links;

namespace Connectivity.Explorer.Document
{
    public static class RelationshipOptionsPreferences
    {
        /// <summary>
        /// The service is captured once, when the class is initialised, and reused by every call.
        /// The dialog option classes instead fetch it on each access.
        /// </summary>
        private static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService AppPrefs = ApplicationPreferences;

        /// <summary>
        /// These strings are the property names inside the category. Changing one makes previously
        /// saved values unreachable, and Get would then fall back to the default.
        /// </summary>
        internal const string PrefName_IncludeAttachments = "IncludeAttachments";
        internal const string PrefName_IncludeDependents = "IncludeDependents";
        internal const string PrefName_IncludeLibraryFiles = "IncludeLibraryFiles";
        internal const string PrefName_IncludeParents = "InculdeParents";
        internal const string PrefName_IncludeRelatedDocs = "IncludeRelatedDocs";
        internal const string PrefName_RecurseParents = "RecurseParents";
        internal const string PrefName_IncludeLinks = "IncludeLinks";
        internal const string PrefName_LinkTypes = "LinkTypes";

        /// <summary>
        /// Return a RelationshipConfiguration instance that is the value stored in settings
        /// or the default value provided by the caller. 
        /// </summary>
        public static RelationshipConfiguration Get(string categoryName, RelationshipConfiguration defaultValue)
        {
            // Delegates with withoutParent false, so the parent flags are read as well.
            return Get(categoryName, defaultValue, false);
        }

        /// <summary>
        /// Return a RelationshipConfiguration instance that is the value stored in settings
        /// or the default value provided by the caller. 
        /// </summary>
        public static RelationshipConfiguration Get(string categoryName, RelationshipConfiguration defaultValue, bool withoutParent)
        {
            // Each flag is read as a boolean whose fallback is that flag's state in defaultValue.
            // For example, with a default of IncludeDependents | IncludeAttachments and nothing
            // stored, option ends with exactly those two flags. defaultValue must be non-null,
            // since its RelationshipOptions is read.
            bool defaultBool;

            // load the relationship options
            RelationshipOptions option = RelationshipOptions.None;

            defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.IncludeAttachments) != 0;
            if (AppPrefs.Get(categoryName, PrefName_IncludeAttachments, defaultBool))
            {
                option |= RelationshipOptions.IncludeAttachments;
            }

            defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.IncludeDependents) != 0;
            if (AppPrefs.Get(categoryName, PrefName_IncludeDependents, defaultBool))
            {
                option |= RelationshipOptions.IncludeDependents;
            }

            defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.IncludeLibraryFiles) != 0;
            if (AppPrefs.Get(categoryName, PrefName_IncludeLibraryFiles, defaultBool))
            {
                option |= RelationshipOptions.IncludeLibraryFiles;
            }

            defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.IncludeRelatedDocs) != 0;
            if (AppPrefs.Get(categoryName, PrefName_IncludeRelatedDocs, defaultBool))
            {
                option |= RelationshipOptions.IncludeRelatedDocs;
            }

            defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.IncludeLinks) != 0;
            if (AppPrefs.Get(categoryName, PrefName_IncludeLinks, defaultBool))
            {
                option |= RelationshipOptions.IncludeLinks;
            }

            // With withoutParent true, IncludeParents and RecurseParents are neither read nor
            // taken from the default, so both are clear in the result even if stored or default
            // values have them set.
            if (!withoutParent)
            {
                defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.IncludeParents) != 0;
                if (AppPrefs.Get(categoryName, PrefName_IncludeParents, defaultBool))
                {
                    option |= RelationshipOptions.IncludeParents;
                }

                defaultBool = (defaultValue.RelationshipOptions & RelationshipOptions.RecurseParents) != 0;
                if (AppPrefs.Get(categoryName, PrefName_RecurseParents, defaultBool))
                {
                    option |= RelationshipOptions.RecurseParents;
                }
            }

            RelationshipConfiguration config = new RelationshipConfiguration();
            config.RelationshipOptions = option;

            // The fallback link-type string is the default's class ids joined by commas: ids A and
            // B give "A,B", and a null or empty class list gives an empty string.
            List<string> defaultLinkTypes = new List<string>();
            if (defaultValue.EntityClassesToRetrieveLinksFor != null)
            {
                foreach (EntityClass cls in defaultValue.EntityClassesToRetrieveLinksFor)
                {
                    defaultLinkTypes.Add(cls.Id);
                }
            }

            string linkTypes = AppPrefs.Get(categoryName, PrefName_LinkTypes, string.Join(",", defaultLinkTypes.ToArray()));
            // An empty string skips the request entirely, and no link classes are added to the
            // result.
            if (!string.IsNullOrEmpty(linkTypes))
            {
                List<string> linkTypesToGet = new List<string>(linkTypes.Split(','));

                // Stored ids become EntityClass objects by listing every link-capable class and
                // keeping those whose Id appears in the split list; ids are compared exactly,
                // without trimming. Ids with no matching class are dropped silently, and the added
                // classes follow the request's order, not the stored order.
                GetDerivedEntityClassesThatSupportLinks request = new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection, false);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);

                foreach (EntityClass cls in request.Result)
                {
                    if (linkTypesToGet.Contains(cls.Id))
                    {
                        config.EntityClassesToRetrieveLinksFor.Add(cls);
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Save the given relationship options to settings.
        /// </summary>
        public static void Set(string categoryName, RelationshipConfiguration config)
        {
            // Writes all seven flags, each as true or false, so a later Get finds every flag
            // stored and ignores the caller's defaults for them.
            RelationshipOptions options = config.RelationshipOptions;

            AppPrefs.Set(categoryName, PrefName_IncludeAttachments, (options & RelationshipOptions.IncludeAttachments) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeDependents, (options & RelationshipOptions.IncludeDependents) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeLibraryFiles, (options & RelationshipOptions.IncludeLibraryFiles) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeParents, (options & RelationshipOptions.IncludeParents) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeRelatedDocs, (options & RelationshipOptions.IncludeRelatedDocs) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeLinks, (options & RelationshipOptions.IncludeLinks) != 0);
            AppPrefs.Set(categoryName, PrefName_RecurseParents, (options & RelationshipOptions.RecurseParents) != 0);

            List<string> linkTypes = new List<string>();
            if (config.EntityClassesToRetrieveLinksFor != null)
            {
                foreach (EntityClass cls in config.EntityClassesToRetrieveLinksFor)
                {
                    linkTypes.Add(cls.Id);
                }
            }
            // Link classes are stored as comma-joined ids. A null or empty list stores an empty
            // string, which, if read back as such, makes Get add no link classes.
            AppPrefs.Set(categoryName, PrefName_LinkTypes, string.Join(",", linkTypes.ToArray()));
        }

        /// <summary>
        /// Save the given relationship options to settings.
        /// </summary>
        public static void Set(string categoryName, RelationshipConfiguration config, bool withoutParent)
        {
            // Writes the same entries as the two-argument Set, except that the parent flags are
            // written only when withoutParent is false. When it is true, previously stored parent
            // values are kept.
            RelationshipOptions options = config.RelationshipOptions;

            AppPrefs.Set(categoryName, PrefName_IncludeAttachments, (options & RelationshipOptions.IncludeAttachments) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeDependents, (options & RelationshipOptions.IncludeDependents) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeLibraryFiles, (options & RelationshipOptions.IncludeLibraryFiles) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeLinks, (options & RelationshipOptions.IncludeLinks) != 0);
            AppPrefs.Set(categoryName, PrefName_IncludeRelatedDocs, (options & RelationshipOptions.IncludeRelatedDocs) != 0);
            
            if (!withoutParent)
            {
                AppPrefs.Set(categoryName, PrefName_IncludeParents, (options & RelationshipOptions.IncludeParents) != 0);
                AppPrefs.Set(categoryName, PrefName_RecurseParents, (options & RelationshipOptions.RecurseParents) != 0);
            }

            List<string> linkTypes = new List<string>();
            if (config.EntityClassesToRetrieveLinksFor != null)
            {
                foreach (EntityClass cls in config.EntityClassesToRetrieveLinksFor)
                {
                    linkTypes.Add(cls.Id);
                }
            }
            // The link-type list is written whatever withoutParent is.
            AppPrefs.Set(categoryName, PrefName_LinkTypes, string.Join(",", linkTypes.ToArray()));
        }
    }
}
