using System.Collections;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Restores a label's files through RestoreFilesWorkflow; when files block the restore, they
    /// are listed in a restrictions dialog and nothing is restored. Each restored version keeps the
    /// children of the labelled version; a failed check-in shows its error.
    /// </summary>
    public class RestoreLabelUtil : RestoreFilesWorkflow
    {
        public RestoreLabelUtil()
        {
            RestoreErrorHandler = ShowRestrictions;
            GetCheckInWorkflowHandler = () => new CheckInWorkflow
            {
                ProcessEstablishOrderOfCheckInGetChildDepencenciesHandler = ehi => RequestWrapper.GetChildDependenciesRequestWrapper(ehi.FileVersion),
                CheckInErrorHandler = ex => Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null)
            };
        }

        private static void ShowRestrictions(ArrayList restrictions)
        {
            using (RestrictionsDialog dialog = new RestrictionsDialog(restrictions))
            {
                string info = restrictions.Count == 1 ? Resource.labelRestoreRestrictionMessage : Resource.labelRestoreRestrictionMessagePlural;
                dialog.SetMessagesExplicit(Resource.labelRestoreRestrictionCaption, info, Resource.labelRestoreRestrictionWarning, Resource.labelRestoreRestrictionListing);
                dialog.ShowDialog();
            }
        }
    }
}
