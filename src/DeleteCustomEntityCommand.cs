using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices.EntityCategorization;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Library;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.Properties;
using Connectivity.ClientShared.Doc.Presentation.API;
using Connectivity.Explorer.Document.UI;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Job;
using Connectivity.Request.Foundation.Requests;

namespace Connectivity.Explorer.Document
{
    public class DeleteCustomEntityCommand : ExplorerCommand
    {
        /// <summary>
        /// Permission id that is checked to decide whether a user may override delete restrictions.
        /// </summary>
        private const long OverrideDeletePermissionId = 230L;

        public override void OnExecute(ExplorerCommandContext context)
        {
            base.OnExecute(context);
            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;

            //verify that we have at least one selected node
            if (selectionSet?.Objects == null || selectionSet.Objects.Count < 1)
            {
                return;
            }

            // Only custom objects are kept; if the selection holds none, there is nothing to delete.
            List<CustomEntityExplorerObject> deletableCustomEnts = new List<CustomEntityExplorerObject>(selectionSet.Objects.OfType<CustomEntityExplorerObject>());
            if (deletableCustomEnts.Count == 0)
            {
                return;
            }
           
                //using the first custom entity, aquire the subtype. All entities should be of the same subtype.
                CustomEntityExplorerObject firstCustomObj = deletableCustomEnts[0];  
            
                string deleteQuestionMsg = null;
                
                // The subtype is read from the first object only and then used for the whole
                // selection.
                GetCustomEntitySubtypeByEntityClassId req = new GetCustomEntitySubtypeByEntityClassId(ConnectionManager.Instance.Connection, firstCustomObj.CustomEntity.EntityClassId);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(req);
                CustomEntitySubtype subType = req.Result;

                // A registered handler can take over the delete for this subtype; when it returns
                // true, nothing else here runs.
                if (CommonApp.Instance.Services.Get<ICustomEntityHandler>().DeleteCustomEntityCommand(subType.SystemName, context))
                    return;


                //set up dialog strings for deleting one or more custom objects
                if (selectionSet.Objects.Count == 1)
                {
                    // The single-object wording depends on the total selection count, even though
                    // deletion only uses the filtered list.
                    deleteQuestionMsg = string.Format(Resource.deleteCustomEntityMessage, firstCustomObj.Name);
                }
                else
                {
                    //you're talking over a group of differently named objects if you're in DeleteMultiple. Set Up the group name strings
                    deleteQuestionMsg = String.Format(Resource.deleteMultipleCustomEntityMessage, deletableCustomEnts.Count, subType.PluralDisplayName);
                }
           
            //confirm all deletions with the user.  Cancel at this point if they click no
            string msgTitle = Resource.confirmDeleteCustomEntityTitle;
            // Anything other than Yes ends the command before any request is sent.
            DialogResult deleteRes = Library.ShowMessage(deleteQuestionMsg, msgTitle, Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.YesNo);
            if (deleteRes != DialogResult.Yes)
            {
                return;
            }

            bool deletingSomething = false;
            //delete the selected custom entities without overriding restrictions
            try
            {
                // The first attempt never overrides, so restrictions come back as an exception and
                // the user sees them.
                RequestWrapper.DeleteCustomEntities(deletableCustomEnts.Select(e => e.CustomEntity.Id).ToArray(), false);

                deletingSomething = true;
            }
            catch (Exception ex)
            {
                //check for restrictions
                IList<ExceptionRestriction> exceptionRestrictions = ExceptionParser.GetRestrictions(ex);

                // An exception that carries no restriction is shown as an error and nothing is
                // deleted.
                if (exceptionRestrictions.Count == 0)
                {
                    // No restrictions found. Display error message.
                    Library.ShowError(ex, null);
                }
                else
                {
                    System.Collections.ArrayList restrictionReasonList = new System.Collections.ArrayList();

                    foreach (ExceptionRestriction restriction in exceptionRestrictions)
                    {
                        string folderString;
                        string reasonString;
                       
                        // One object can produce several restriction rows, so the row count can be
                        // larger than the object count.
                        Document.UI.RestrictionUtil.GenerateRestrictionAndReason(restriction, out folderString, out reasonString);
                        restrictionReasonList.Add(new RestrictionsDialog.RestrictionReasonPair(folderString, reasonString));
                    }

                    //if there is a restriction, let the user decide whether to delete anyway
                    String questionTitle;
                    String questionMsg;

                    //use the count of the restrictionReasonList because there can be more than one restriction per object
                    if (restrictionReasonList.Count == 1)
                    {

                        questionTitle = Resource.deleteCustomEntityRestrictionTitle;
                        // The singular message names the first object, even when the selection
                        // held more than one.
                        questionMsg = string.Format(Resource.deleteFileRestrictionInfo, firstCustomObj.Name);
                    }
                    else
                    {
                        questionTitle = Resource.deleteCustomEntityRestrictionTitlePlural;
                        questionMsg = Resource.deleteCustomEntityRestrictionInfoPlural;
                    }

                    RestrictionsDialog restrictionDlg = new RestrictionsDialog(restrictionReasonList);
                    string optionYesLabel = string.Empty;
                    string overrideErrorText = string.Empty;
                    //get whether the user was allowed to override the restrictions                    
                    bool isOverrideAvailable = RequestWrapper.IsUserAllowed(OverrideDeletePermissionId);
                    if(isOverrideAvailable)
                    {
                        restrictionDlg.HasOverride = true;
                        overrideErrorText = Resource.deleteOverrideError;
                        optionYesLabel = Resource.deleteOverride;
                    }
                    restrictionDlg.SetMessagesExplicitWithOverride(questionTitle, questionMsg, String.Empty, string.Empty, optionYesLabel, overrideErrorText);

                    if (restrictionDlg.ShowDialog() == DialogResult.Yes)
                    {
                        //user clicked yes. delete the entities overriding the restrictions
                        RequestWrapper.DeleteCustomEntities(deletableCustomEnts.Select(e => e.CustomEntity.Id).ToArray(), true);
                        deletingSomething = true;
                    }
                }
            }
            //finally remove any deleted items from the UI
            if (deletingSomething && ExplorerApp.Application.ExplorerForm.ViewControl != null)
            {
                foreach(CustomEntityExplorerObject customEnt in deletableCustomEnts)
                {
                    context.ChangeList.OnRemoval(customEnt, null);
                }
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            base.OnUpdate(context, ref commandState);
            // The command is always shown and enabled; checking the selection is left to
            // OnExecute.
            commandState.Visible = true;
            commandState.Enabled = true;
        }
    }
}
