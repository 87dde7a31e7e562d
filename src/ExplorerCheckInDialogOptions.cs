/*
 * Keeps check-in dialog choices as static preferences under the "Checkin Options" category: three
 * booleans that default to false, and a relationship configuration persisted through
 * RelationshipOptionsPreferences. Every property goes back to the preferences service on each
 * access, so this class caches nothing.
 */
using static Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Foundation.Requests.Links;

namespace Connectivity.Explorer.Document
{
    public class ExplorerCheckInDialogOptions
    {
        internal const string CATEGORY = "Checkin Options";
        internal const string SUPPRESS_SETTING = "Suppress CheckIn Dialog";
        internal const string KEEP_CHECKED_OUT_SETTING = "Keep Files Checked Out";
        internal const string DELETE_WORKING_COPY_SETTING = "Delete Working Copy";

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

        public static bool KeepFilesCheckedOut
        {
            get { return AppPreferences.Get(CATEGORY, KEEP_CHECKED_OUT_SETTING, false); }
            set { AppPreferences.Set(CATEGORY, KEEP_CHECKED_OUT_SETTING, value); }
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
                // Builds the fallback used for any entry not yet stored: dependents and
                // attachments included, and every link-capable entity class selected.
                RelationshipConfiguration defaultValue = new RelationshipConfiguration();
                defaultValue.RelationshipOptions = RelationshipOptions.IncludeDependents | RelationshipOptions.IncludeAttachments;
                // Each read of this getter executes a request over the current connection to list
                // entity classes that support links. RelationshipOptionsPreferences.Get executes
                // the same request again when the link-type string is non-empty, so one read can
                // cost two requests.
                GetDerivedEntityClassesThatSupportLinks request = new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection, false);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                foreach (EntityClass cls in request.Result)
                {
                    defaultValue.EntityClassesToRetrieveLinksFor.Add(cls);
                }
                // Stored entries override each part of the fallback independently. The parent
                // flags are read too, because the two-argument Get passes withoutParent as false.
                return RelationshipOptionsPreferences.Get(CATEGORY, defaultValue);
            }
            set
            {
                
                // The two-argument Set writes all seven flags, including the parent ones, plus the
                // comma-joined link-type ids.
                RelationshipOptionsPreferences.Set(CATEGORY, value);
            }
        }
    }
}
