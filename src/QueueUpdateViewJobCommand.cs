/*
 * Queues server jobs that rebuild visualization files for file versions. The versions come either
 * from the Explorer selection or from the single version given to QueueUpdate. Versions are
 * grouped by master id, and each one that needs an updated view is either queued as a DwfCreateJob
 * or recorded as a failure. The recorded failures are then shown together in one restrictions
 * dialog. Nothing is queued when the job queue setting is disabled; an error is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using Connectivity.Application.VaultBase;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.ProjectFiles;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Services.Document;
using Connectivity.Services.Job;

using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.Connectivity.JobProcessor.Extensibility;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Queues jobs that update the visualization files of the selected files.
    /// </summary>
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class QueueUpdateViewJobCommand : ExplorerCommand
    {
        // Intended to be null
        // Used when this instance is created by IExtensibilityManager hook
        private FileVersion m_fileVersion;

        /// <summary>
        /// Leaves m_fileVersion null, so OnExecute takes its versions from the current selection.
        /// </summary>
        public QueueUpdateViewJobCommand()
        {
        }

        /// <summary>
        /// Private constructor used by QueueUpdate to create instance of this command
        /// for IExtensibilityManager hook code.
        /// </summary>
        /// <param name="fv">FileVersion in context</param>
        private QueueUpdateViewJobCommand(FileVersion fv)
        {
            // An instance built here ignores the selection and queues only this version.
            m_fileVersion = fv;
        }

        public override void OnExecute(ExplorerCommandContext context)
        {
            // We can't submit job requests if this setting is disabled, and prior to JPM 22.0 the presence of the specific job type doesn't indicate 
            // that the job server is enabled
            bool isJobQueueEnabled = JobQueueOptionsCache.Instance.JobQueueEnabled;
            if (isJobQueueEnabled)
            {
                // Maps each master id to the versions selected for it, so two versions of the same
                // file end up in one list.
                Dictionary<long, List<FileVersion>> filesIdsToUpdate = new Dictionary<long, List<FileVersion>>();

                if (m_fileVersion == null)
                {
                    List<FileVersion> fvList = null;
                    ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
                    // A null or empty selection leaves the map empty, so nothing is queued and no
                    // dialog is shown.
                    if (selectionSet != null && 1 <= selectionSet.Objects.Count)
                    {
                        fvList = new List<FileVersion>();
                        foreach (object obj in selectionSet.Objects)
                        {
                            FileVersion fileVersionToUpdate = null;
                            // The value -1 marks objects that are neither files nor versions, so
                            // the check below skips them.
                            long masterId = -1;
                            FileExplorerObject feObject = obj as FileExplorerObject;

                            if (feObject != null)
                            {
                                masterId = feObject.File.MasterId;
                                // A selected file is queued through the version its File property
                                // currently holds.
                                fileVersionToUpdate = feObject.File.FileVersion;
                            }
                            else
                            {
                                FileVersionExplorerObject fvObject = obj as FileVersionExplorerObject;
                                if (fvObject != null)
                                {
                                    masterId = fvObject.FileVersion.MasterId;
                                    fileVersionToUpdate = fvObject.FileVersion;
                                }
                            }

                            if (masterId != -1)
                            {
                                // Versions are appended without a duplicate check, so the same
                                // version selected twice appears twice in its group.
                                if (filesIdsToUpdate.ContainsKey(masterId))
                                {
                                    filesIdsToUpdate[masterId].Add(fileVersionToUpdate);
                                }
                                else
                                {
                                    List<FileVersion> p = new List<FileVersion>();
                                    p.Add(fileVersionToUpdate);
                                    filesIdsToUpdate[masterId] = p;
                                }
                            }
                        }
                    }
                }
                else
                {
                    long masterId = m_fileVersion.MasterId;
                    List<FileVersion> p = new List<FileVersion>();
                    p.Add(m_fileVersion);
                    filesIdsToUpdate[masterId] = p;
                }


                var unsupportedJobsList = new ArrayList();
                foreach (List<FileVersion> fvList in filesIdsToUpdate.Values)
                {
                    foreach (FileVersion fv in fvList)
                    {
                        // Versions for which NeedUpdateView returns false are skipped without any
                        // message.
                        if (UpdateViewCommand.NeedUpdateView(fv))
                        {

                            var updateContext = UpdateViewContextExtensions.CreateContext(fv.Name, fv.FileClass.ToString()); //create context for update view so we know how to handle it

                            // A version whose update context uses the extension handler is
                            // reported as having no visualization for non-CAD files instead of
                            // being queued.
                            if (updateContext?.Handler is UpdateViewExtensionHandler)
                            {
                                unsupportedJobsList.Add(new RestrictionsDialog.RestrictionReasonPair(fv.Name, Resource.NoVisualizationForNonCadFiles));
                            }
                            else
                            {
                                DwfCreateJob job = new DwfCreateJob(ConnectionManager.Instance.Connection.Vault, fv.Id, fv.Name);

                                List<JobParamInfo> param = new List<JobParamInfo>(2);
                                // Each job parameter is copied into a JobParamInfo so it can be
                                // sent with the job.
                                foreach (string key in job.Params.Keys)
                                {
                                    param.Add(new JobParamInfo(key, job.Params[key]));
                                }

                                try
                                {
                                    JobQueueServices.Instance.AddJob(ConnectionManager.Instance.Connection, job.JobType,
                                                                     param, job.Description, 10);
                                }
                                catch (Exception ex)
                                {
                                    // An exception from AddJob is recorded against that version,
                                    // so the remaining versions are still queued.
                                    unsupportedJobsList.Add(new RestrictionsDialog.RestrictionReasonPair(fv.Name, ex));
                                }
                            }
                        }
                    }
                }

                // Show messages on failures
                if (unsupportedJobsList.Count > 0)
                {
                    string DIALOG_TITLE = Resource.QueueUpdateRestrictionTitle;
                    RestrictionsDialog.RestrictionReasonPair first = unsupportedJobsList[0] as RestrictionsDialog.RestrictionReasonPair;
                    // The single-item text names only the first failure; the plural text covers
                    // the case where more than one is listed.
                    string DIALOG_INFO = string.Format(Resource.QueueUpdateRestrictionInfo, first.Restriction);
                    string DIALOG_INFO_PLURAL = Resource.QueueUpdateRestrictionInfoPlural;
                    string DIALOG_WARNING = Resource.QueueUpdateRestrictionWarning;
                    string DIALOG_COLUMN_HEADER = Resource.QueueUpdateRestrictionListing;

                    RestrictionsDialog dlg = RestrictionUtil.BuildRestrictionsForm(unsupportedJobsList, DIALOG_TITLE, DIALOG_INFO,
                                                              DIALOG_INFO_PLURAL, DIALOG_WARNING, DIALOG_COLUMN_HEADER);
                    // The item list is shown only when there are at least two failures.
                    dlg.ItemsDisplay = (unsupportedJobsList.Count > 1);
                    dlg.Buttons = RestrictionsDialog.ButtonConfiguration.Ok;
                    dlg.ShowDialog();
                }
            }
            else
            {
                Library.ShowError(Resource.JobServerDisabledError, Resource.errorDlgTitle);
            }
        }

        public override void OnUpdate(ExplorerCommandContext context, ref ExplorerCommand.CommandState commandState)
        {
            // At the very least this should be visible. This way there is some reference to this feature which is supported.
            commandState.Visible = true;

            // By default this command cannot be used
            commandState.Enabled = false;

            ExplorerSelectionSet selectionSet = context.CurrentSelectionSet;
            // The command stays visible but disabled for an empty selection, or for one that
            // CommandUtils reports as containing invalid objects.
            if (selectionSet == null || selectionSet.Objects.Count == 0)
            {
                return;
            }

            if (CommandUtils.HasInvalidObjsInSelectionList(context))
            {
                return;
            }

            commandState.Enabled = true;
        }

        /// <summary>
        /// This method is a public interface into this command
        /// </summary>
        /// <param name="fv">File associated with source</param>
        public static void QueueUpdate(FileVersion fv)
        {
            // Queues a view update for one version by building this command around fv. The context
            // carries fv's file extension and classification as common command attributes.
            QueueUpdateViewJobCommand cmd = new QueueUpdateViewJobCommand(fv);
            Dictionary<string, string> commonAttributes = new Dictionary<string, string>();
            commonAttributes.Add("FileExtension",
                                 Connectivity.Common.Utils.Path.GetFileExtensionWithoutDot(fv.EntityName));
            commonAttributes.Add("FileClassification", fv.FileClass.ToString());
            
            // Set up context
            DynamicCommandContext cmdContext = new DynamicCommandContext();
            cmdContext.Add(CommandManager.CommonCommandAttributes, commonAttributes);
            cmd.Execute(cmdContext);
        }
    }
}
