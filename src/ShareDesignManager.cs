/*
 * Runs the share-a-view workflow for a view model. It checks restrictions, sign-in and entitlement
 * or subscription, then waits for the view model to report readiness. After that it asks for a
 * view name, generates an output file behind a cancellable progress dialog, uploads the file and
 * shows the outcome. Generation runs in SimpleShare_GenerateCollab, which writes status and reason
 * into a ShareViewThreadData that the calling code reads after the dialog closes. ShareViewResult
 * turns generator statuses, reason codes and HTTP status codes into reasons and messages through
 * lazily built static maps. Generation and upload failures are reported through separate error
 * paths, while cancellation ends quietly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using DWFGenerator;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Common.Vault;
using Connectivity.Common.Vault.Interfaces.ShareView;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Currency;
using ExtensionHandler = Connectivity.Request.Document.Currency.ExtensionHandler;

namespace Connectivity.Explorer.Document
{
    public class ShareDesignManager
    {
        #region Enums

        /// <summary>
        /// Carries the outcome of output generation: Status, a Reason that selects the message
        /// shown, and the Exception when Reason is EXCEPTION. The three static maps are shared by
        /// every instance and built on first use.
        /// </summary>
        public class ShareViewResult
        {
            public StatusCode Status { get; set; }
            public ReasonCode Reason { get; set; }
            public System.Exception Exception { get; set; }

            #region Variables

            /// <summary>
            /// Single lock guarding creation of all three maps; each init method takes it and
            /// returns at once if its map already exists.
            /// </summary>
            private static object m_lock = new object();
            private static Dictionary<DWFGeneratorStatusEnum, ReasonCode> m_dwfResultToReasonMap = null;
            private static Dictionary<ReasonCode, string> m_reasonToMessageMap = null;
            private static Dictionary<HttpStatusCode, string> m_httpCodeToMessage = null;

            #endregion

            /// <summary>
            /// Maps a failed generator status to a reason; a status with no entry, Success
            /// included, makes the indexer throw KeyNotFoundException, which is caught and turned
            /// into GENERIC.
            /// </summary>
            public void setReasonFromDWFGeneratorResult(DWFGeneratorStatusEnum dwfResult)
            {
                initDwfResultToReasonMap();

                try
                {
                    Reason = m_dwfResultToReasonMap[dwfResult];
                }
                catch
                {
                    Reason = ReasonCode.GENERIC;
                }
            }

            /// <summary>
            /// Only OK and ServiceUnavailable get their own text; every other code falls back
            /// inside HttpStatusCodeToMessage.
            /// </summary>
            private static void initHttpCodeToMessageMap()
            {
                lock (m_lock)
                {
                    if (m_httpCodeToMessage != null)
                        return;
                    m_httpCodeToMessage = new Dictionary<HttpStatusCode, string>();
                    m_httpCodeToMessage.Add(HttpStatusCode.OK, Resource.ShareViewHttpCodeUploadSuccessful);
                    m_httpCodeToMessage.Add(HttpStatusCode.ServiceUnavailable, Resource.ShareViewHttpCodeServiceUnavailable);
                }
            }
            /// <summary>
            /// Four generator failures get their own reason; for example NoInternetConnection
            /// becomes APPLICATION_UNAVAILABLE, whose message is
            /// ShareViewCollabFileGen_ApplicationUnavailable.
            /// </summary>
            private static void initDwfResultToReasonMap()
            {
                lock (m_lock)
                {
                    if (m_dwfResultToReasonMap != null)
                        return;
                    m_dwfResultToReasonMap = new Dictionary<DWFGeneratorStatusEnum, ReasonCode>();
                    m_dwfResultToReasonMap.Add(DWFGeneratorStatusEnum.NoInternetConnection, ReasonCode.APPLICATION_UNAVAILABLE);
                    m_dwfResultToReasonMap.Add(DWFGeneratorStatusEnum.NothingToPublish, ReasonCode.NOTHING_TO_PUBLISH);
                    m_dwfResultToReasonMap.Add(DWFGeneratorStatusEnum.DWFGeneratorException, ReasonCode.GENERATOR_EXCEPTION);
                    m_dwfResultToReasonMap.Add(DWFGeneratorStatusEnum.LayoutNotInitialised, ReasonCode.LAYOUT_NOT_INITIALIZED);
                }
            }

            /// <summary>
            /// Covers the four mapped reasons plus GENERIC; EXCEPTION has no entry, and
            /// ReportCollabFileCreationError shows the stored exception for it instead of a text.
            /// </summary>
            private static void initReasonCodeToMessageMap()
            {
                lock (m_lock)
                {
                    if (m_reasonToMessageMap != null)
                        return;
                    m_reasonToMessageMap = new Dictionary<ReasonCode, string>();
                    m_reasonToMessageMap.Add(ReasonCode.GENERATOR_EXCEPTION, Resource.ShareViewFileFormatUnsupportedError);
                    m_reasonToMessageMap.Add(ReasonCode.NOTHING_TO_PUBLISH, Resource.ShareViewCollabFileGen_NothingToPublish);
                    m_reasonToMessageMap.Add(ReasonCode.LAYOUT_NOT_INITIALIZED, Resource.ShareViewCollabFileGen_LayOutNotInitialized);
                    m_reasonToMessageMap.Add(ReasonCode.APPLICATION_UNAVAILABLE, Resource.ShareViewCollabFileGen_ApplicationUnavailable);
                    m_reasonToMessageMap.Add(ReasonCode.GENERIC, Resource.ShareViewCollaborationFileGenericError);
                }
            }

            /// <summary>
            /// Returns null for reasons without an entry, such as EXCEPTION, so callers must supply
            /// their own fallback text, as ReportCollabFileCreationError does.
            /// </summary>
            public static string reasonCodeToMessage(ReasonCode reasonCode)
            {
                initReasonCodeToMessageMap();
                try
                {
                    return m_reasonToMessageMap[reasonCode];
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Unlike reasonCodeToMessage, a missing code yields the unknown-error text rather than
            /// null; for example NotFound (404) gives ShareViewUploadUnknownError.
            /// </summary>
            internal static string HttpStatusCodeToMessage(HttpStatusCode httpStatus)
            {
                initHttpCodeToMessageMap();
                try
                {
                    return m_httpCodeToMessage[httpStatus];
                }
                catch
                {
                    return Resource.ShareViewUploadUnknownError;
                }
            }
        }
        #endregion

        #region CLASS - Thread Data Class
        /// <summary>
        /// Passed to the worker as the progress dialog argument; the worker fills m_result and the
        /// caller reads it after ShowDialog returns, so this one instance links both sides.
        /// </summary>
        private class ShareViewThreadData
        {
            #region Instance Variables
            /// <summary>
            /// Lets the worker poll CancellationPending; if it is missing the worker fails the run
            /// with GENERIC.
            /// </summary>
            public ICommonProgressReporter m_progressReporter;
            public ShareViewResult m_result = new ShareViewResult();
            public RestrictionReasonPairs Restrictions = new RestrictionReasonPairs();
            #endregion
        }
        #endregion

        #region Instance Variables
        private readonly ShareView m_viewModel;
        /// <summary>
        /// Holds the file ID returned by the last successful upload.
        /// </summary>
        private string m_uploadedViewerID = null;
        #endregion

        public ShareDesignManager(ShareView viewModel)
        {
            m_viewModel = viewModel;
        }

        /// <summary>
        /// Returns true only when a file was generated and uploaded and the completion dialog was
        /// shown; every refusal, cancellation or failure returns false.
        /// </summary>
        public bool ShareView()
        {
            // Any restriction stops the flow before sign-in; ShowRestrictions relies on this check
            // to receive a non-empty list.
            RestrictionReasonPairs restrictions = m_viewModel.Initialize();
            if (restrictions != null && restrictions.Count > 0)
            {
                ShowRestrictions(restrictions);
                return false;
            }

            if (!m_viewModel.SSOLogin())
            {
                return false;
            }

            // Captured before this method opens the panel; the Canceled case and the success path
            // reload the shared views only when the panel was already open.
            bool sharedViewDockPanelAlreadyActive = DockPanelUtils.IsPanelVisible(SharedViewsVisibilityCommand.DockPanelId);
            
            if (m_viewModel.UseEntitlementCheck)
            {
                ServiceEntitlement entitlementStatus = m_viewModel.GetServiceEntitlement();

                switch (entitlementStatus)
                {
                    case ServiceEntitlement.Entitled:
                        break;

                    // Canceled returns here and skips the show-panel block below, so the panel is
                    // not opened in this case.
                    case ServiceEntitlement.Canceled:
                        if (sharedViewDockPanelAlreadyActive)
                        {
                            m_viewModel.ReloadSharedViews();
                        }
                        return false;

                    // The two error cases show a message in the panel and then reach the
                    // non-entitled block, which still returns false.
                    case ServiceEntitlement.WebServiceError:
                        {
                            m_viewModel.DisplayErrorInSharedViewsPanel(SharedViewsErrorType.UnexpectedError);
                            break;
                        }

                    case ServiceEntitlement.Error:
                        {
                            m_viewModel.DisplayErrorInSharedViewsPanel(SharedViewsErrorType.Other);
                            break;
                        }

                    case ServiceEntitlement.Other:
                        // Entitlement Check was time out or got other Exception.
                        break;

                    case ServiceEntitlement.Unknown:
                        break;
                                        
                }

                // Reached by every status except Entitled and Canceled, including NotEntitled,
                // which no case names; the panel is shown and reloaded, and CIPAddAttributes
                // records whether the status was exactly NotEntitled.
                if (entitlementStatus != ServiceEntitlement.Entitled)
                {
                    if (!sharedViewDockPanelAlreadyActive)
                    {
                        DockPanelUtils.ShowPanel(SharedViewsVisibilityCommand.DockPanelId);
                    }
                    m_viewModel.ReloadSharedViews();

                    m_viewModel.CIPAddAttributes("NotEntitledOnly", (entitlementStatus == ServiceEntitlement.NotEntitled).ToString());

                    return false;
                }
            }
            else
            {
                try
                {
                    // Without the entitlement check, a subscription check gates sharing; a
                    // non-subscriber only gets the panel, and any exception from the check is
                    // shown and ends the flow.
                    if (!Autodesk.Connectivity.WebServices.LicenseManager.Instance.IsSubscriber())
                    {
                        if (!DockPanelUtils.IsPanelVisible(SharedViewsVisibilityCommand.DockPanelId))
                        {
                            DockPanelUtils.ShowPanel(SharedViewsVisibilityCommand.DockPanelId);
                        }
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    Library.ShowError(ex);
                    return false;
                }
            }

            if (!DockPanelUtils.IsPanelVisible(SharedViewsVisibilityCommand.DockPanelId))
            {
                DockPanelUtils.ShowPanel(SharedViewsVisibilityCommand.DockPanelId);
            }

            // only entitled users can upload
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                // Polls ReadyToExecute up to 100 times, 100 ms apart (about 10 seconds), pumping
                // UI messages with DoEvents so the application keeps handling events while the
                // wait cursor shows.
                for (int i = 0; i < 100; i++)
                {
                    if (m_viewModel.ReadyToExecute != null)
                    {
                        break;
                    }
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
            }
            // Both a timeout, where the value is still null, and an explicit false stop the flow.
            if (m_viewModel.ReadyToExecute == null || m_viewModel.ReadyToExecute == false)
            {
                return false;
            }

            using (ShareViewDialog dlg = new ShareViewDialog(m_viewModel))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The name must be set before CreateCollaborationFile, which puts it in the
                    // progress message.
                    m_viewModel.ShareViewName = dlg.ViewName;
                }
                else
                {
                    return false;
                }
            }

            // The finally covers only the steps after the name dialog, so CleanUp runs for
            // generation and upload but not for the earlier returns.
            try
            {
                ShareViewThreadData backgroundThreadData = new ShareViewThreadData();

                if (!CreateCollaborationFile(backgroundThreadData))
                {
                    // A cancelled generation ends without any message; other failures are
                    // explained to the user.
                    if (backgroundThreadData.m_result.Status == StatusCode.CANCELED)
                    {
                        return false;
                    }
                    else
                    {
                        ReportCollabFileCreationError(backgroundThreadData.m_result);
                        return false;
                    }
                }

                // we made it here, we must have actually created a collab file
                IUploadFileResponse serverResponse = m_viewModel.UploadOutputFile();
                // Any other status, cancellation included, goes to ReportUploadError, which shows
                // nothing for CANCELED.
                if (serverResponse.Status == StatusCode.SUCCESS)
                {
                    m_uploadedViewerID = serverResponse.UploadedFileID;

                    using (ShareDesignCompleteDialog dlg = new ShareDesignCompleteDialog(m_viewModel, serverResponse.UploadedFileURL, 
                                                            serverResponse.UploadedFileThumbnailURL))
                    {
                        dlg.ShowDialog();
                        // The completion dialog is modal; the shared views reload only after it
                        // closes, and only if the panel was open at the start.
                        if (sharedViewDockPanelAlreadyActive)
                        {
                            m_viewModel.ReloadSharedViews();
                        }

                        return true;
                    }
                }
                else
                {
                    ReportUploadError(serverResponse);
                    return false;
                }
            }
            finally
            {
                // Runs whether generation or upload succeeded, failed or was cancelled.
                m_viewModel?.CleanUp();
            }
        }

        /// <summary>
        /// Runs the collaboration file creation behind a progress dialog and returns whether it succeeded
        /// </summary>
        /// <param name="threadData"></param>
        /// <returns></returns>
        private bool CreateCollaborationFile(ShareViewThreadData threadData)
        {
            // The dialog runs SimpleShare_GenerateCollab as its DoWork handler with threadData as
            // the argument; success is judged from threadData.m_result after ShowDialog returns.
            using (CommonProgressDlg progressDlg = new CommonProgressDlg(Connectivity.Common.Vault.Resource.ShareViewProgressTitle, 
                                                String.Format(Connectivity.Common.Vault.Resource.ShareViewProcessing, m_viewModel?.ShareViewName), 
                                                string.Empty, string.Empty, true))
            {
                // The dialog itself is the progress reporter, so the worker sees a cancel request
                // made in the dialog through CancellationPending.
                threadData.m_progressReporter = progressDlg;
                progressDlg.Argument = threadData;
                progressDlg.AllowCancel = true;
                progressDlg.DoWork += new DoWorkEventHandler(SimpleShare_GenerateCollab);
                progressDlg.ShowDialog();
            }

            return (threadData.m_result.Status == StatusCode.SUCCESS);
        }

        /// <summary>
        /// Turns a generation failure into an error dialog, and in every case records the reason
        /// through CIPAddAttributes.
        /// </summary>
        private void ReportCollabFileCreationError(ShareViewResult svResponse)
        {
            // EXCEPTION carries the caught exception, which is shown in place of a reason text.
            if (svResponse.Reason == ReasonCode.EXCEPTION)
            {
                // svResponse.Exception will include info about what the exception was
                Library.ShowError(svResponse.Exception, Resource.ShareViewCollaborationFileCreationFailure);
            }
            else
            {
                // Reason texts are shown with a help topic link, and the same help ID is recorded
                // as an attribute.
                string errorMsg = ShareViewResult.reasonCodeToMessage(svResponse.Reason);
                if (errorMsg == null)
                    errorMsg = Resource.ShareViewCollaborationFileGenericError;

                Library.ShowError(errorMsg, Resource.ShareViewCollaborationFileCreationFailure,
                                  Resource.ShareViewHelpTopicToShareAView, "ID_SHAREVIEWFILETYPES");
                m_viewModel.CIPAddAttributes("helpId", "ID_SHAREVIEWFILETYPES");
            }

            m_viewModel.CIPAddAttributes("svResponse", svResponse.Reason.ToString());
        }

        /// <summary>
        /// Chooses one message for a failed upload. HTTP_ERROR uses the status-code text and
        /// GENERIC_ERROR the unknown-error text. Any other reason probes connectivity and shows the
        /// no-internet text only when no connection is found, otherwise the unknown-error text.
        /// Cancellation shows nothing.
        /// </summary>
        private void ReportUploadError(IUploadFileResponse svResponse)
        {
            if (svResponse.Status == StatusCode.CANCELED)
            {
                return;
            }

            string message = Resource.ShareViewUploadUnknownError;

            switch (svResponse.Reason)
            {
                case ReasonCode.HTTP_ERROR:
                    message = ShareViewResult.HttpStatusCodeToMessage(svResponse.HttpResponseCode);
                    if (message == null)
                        message = Resource.ShareViewUploadUnknownError;
                    break;
                case ReasonCode.GENERIC_ERROR:
                    message = Resource.ShareViewUploadUnknownError;
                    break;
                default:
                    {
                        // try and figure out what the error condition is by checking the internet connection
                        Connectivity.Common.Vault.NetworkConnectivity networkConnectivity = new Connectivity.Common.Vault.NetworkConnectivity();
                        if (!networkConnectivity.IsInternetAvailable)
                        {
                            message = Resource.ShareViewUploadNoInternetConnection;
                        }
                    }
                    break;
            }


            Library.ShowError(message, Resource.ShareViewUploadFailedTitle);
            
            return;
        }

        /// <summary>
        /// Worker for the progress dialog. Exceptions from CreateOutputFile are stored in the
        /// result instead of escaping, so the caller reports them through the EXCEPTION reason.
        /// </summary>
        void SimpleShare_GenerateCollab(object sender, DoWorkEventArgs e)
        {
            ShareViewThreadData threadData = e.Argument as ShareViewThreadData;
            if (threadData == null || threadData.m_progressReporter == null)
            {
                threadData.m_result.Status = StatusCode.FAILED;
                threadData.m_result.Reason = ReasonCode.GENERIC;
                return;
            }

            // Checked before and after the CreateOutputFile call; a cancel request that arrives
            // during generation turns even a successful file into CANCELED.
            if (threadData.m_progressReporter.CancellationPending)
            {
                threadData.m_result.Status = StatusCode.CANCELED;
                return;
            }
   
            try
            {
                ExtensionHandler.CreateDwfFileResult dwfResult = m_viewModel.CreateOutputFile();

                if (threadData.m_progressReporter.CancellationPending)
                {
                    threadData.m_result.Status = StatusCode.CANCELED;
                    return;
                }

                if (dwfResult.DwfGeneratorResult.Status == DWFGeneratorStatusEnum.Success)
                {
                    threadData.m_result.Status = StatusCode.SUCCESS;
                    return;
                }
                threadData.m_result.Status = StatusCode.FAILED;
                // Any status other than Success becomes FAILED with a mapped reason; for example
                // LayoutNotInitialised gives LAYOUT_NOT_INITIALIZED and its layout message.
                threadData.m_result.setReasonFromDWFGeneratorResult(dwfResult.DwfGeneratorResult.Status);
            }
            catch (System.Exception ex)
            {
                threadData.m_result.Status = StatusCode.FAILED;
                threadData.m_result.Reason = ReasonCode.EXCEPTION;
                threadData.m_result.Exception = ex;
            }

            return;
        }

        /// <summary>
        /// Shows all restrictions in one dialog, headed by a message naming the first one; the item
        /// list is displayed only when there is more than one.
        /// </summary>
        private static void ShowRestrictions(RestrictionReasonPairs restrictions)
        {
            ArrayList generalRestrictions = new ArrayList(restrictions.Count);

            foreach (RestrictionReasonPair restriction in restrictions)
            {
                generalRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(restriction.Restriction, restriction.Reason));
            }
            
            string title = Resource.SharedViewRestrictionTitle;
            // Index 0 exists because ShareView calls this only with a non-empty list.
            RestrictionsDialog.IRestrictionReasonPair first = generalRestrictions[0] as RestrictionsDialog.IRestrictionReasonPair;
            string message = String.Format(Resource.SharedViewRestrictionInfo, first.Restriction);

            RestrictionsDialog dialog = RestrictionUtil.BuildRestrictionsForm(
                                            generalRestrictions,
                                            title,
                                            message,
                                            string.Empty,
                                            string.Empty,
                                            string.Empty);

            dialog.ItemsDisplay = (restrictions.Count > 1);
            dialog.ShowDialog();
        }
    }
}
