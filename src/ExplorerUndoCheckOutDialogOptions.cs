/*
 * Keeps undo-check-out dialog choices as static preferences under the "UndoCheckOut Options"
 * category: three booleans defaulting to false, and a relationship configuration stored through
 * RelationshipOptionsPreferences. Nothing is cached here; each access reads or writes the
 * preferences service.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Foundation.Requests.Links;

namespace Connectivity.Explorer.Document
{
    public class ExplorerUndoCheckOutDialogOptions
    {
        internal const string CATEGORY = "UndoCheckOut Options";
        internal const string REPLACE_WORKING_COPY_SETTING = "Replace Working Copy";
        internal const string DELETE_WORKING_COPY_SETTING = "Delete Working Copy";
        internal const string SUPPRESS_SETTING = "Suppress Undo Check Out";

        static Autodesk.DataManagement.Client.Framework.Forms.Services.IApplicationPreferencesService AppPreferences
        {
            get
            {
                return ApplicationPreferences;
            }
        }

        public static bool Suppressed
        {
            get { return AppPreferences.Get(CATEGORY, SUPPRESS_SETTING, false); }
            set { AppPreferences.Set(CATEGORY, SUPPRESS_SETTING, value); }
        }

        public static bool ReplaceWorkingCopy
        {
            get { return AppPreferences.Get(CATEGORY, REPLACE_WORKING_COPY_SETTING, false); }
            set { AppPreferences.Set(CATEGORY, REPLACE_WORKING_COPY_SETTING, value); }
        }

        public static bool DeleteWorkingCopy
        {
            get { return AppPreferences.Get(CATEGORY, DELETE_WORKING_COPY_SETTING, false); }
            set { AppPreferences.Set(CATEGORY, DELETE_WORKING_COPY_SETTING, value); }
        }

        public static RelationshipConfiguration RelationshipConfiguration
        {
            get
            {
                // The fallback includes dependents and attachments, plus every entity class the
                // connection reports as supporting links.
                RelationshipConfiguration defaultValue = new RelationshipConfiguration();
                defaultValue.RelationshipOptions = RelationshipOptions.IncludeDependents | RelationshipOptions.IncludeAttachments;
                // This request runs on every read of the property. The Get call below repeats it
                // when the resulting link-type string is non-empty.
                GetDerivedEntityClassesThatSupportLinks request = new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection, false);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                foreach (EntityClass cls in request.Result)
                {
                    defaultValue.EntityClassesToRetrieveLinksFor.Add(cls);
                }
                // Each flag and the link-type list fall back to the matching part of defaultValue
                // only when that entry is absent from this category. Parent flags are included in
                // the read.
                return RelationshipOptionsPreferences.Get(CATEGORY, defaultValue);
            }
            set
            {
                // Persists every relationship flag, parents included, and the link class ids,
                // replacing any earlier values in this category.
                RelationshipOptionsPreferences.Set(CATEGORY, value);
            }
        }
    }
}
