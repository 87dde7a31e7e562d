/*
 * Shows a warning dialog for each failed file reference update carried in request currency change
 * notifications. Register subscribes a static handler unless the "ResultsReporter" setting is
 * "off", and that handler passes each FileReferenceUpdateResultsContainer in a change list to
 * ReportResult. A static flag and stack hold back containers that arrive while a modal dialog is
 * open, and the outer loop handles them later. The user's "don't show again" choice is kept as an
 * application property, which is reset to show before each explorer command runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Connectivity.Resolve.ResolveHelper;
using System.Windows.Forms;
using System.IO;
using Connectivity.Common;
using Autodesk.DataManagement.Client.Framework.Internal;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.FileSystem;
using Connectivity.Request.Common.Services;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class ResolverResultReporter
    {
        #region Globals

        /// <summary>
        /// Application property key for the show-results flag; when it is absent,
        /// GetShowResolverResults treats it as true.
        /// </summary>
        private const string m_showResultsDialogKeyName = "ShowResolverResults";
        /// <summary>
        /// Static because the event handler creates a new reporter for every notification, so only
        /// static state can detect a call made while a dialog is open.
        /// </summary>
        private static bool m_dialogShown = false;
        /// <summary>
        /// Pending containers; last in is reported first.
        /// </summary>
        private static Stack<FileReferenceUpdateResultsContainer> m_stack = new Stack<FileReferenceUpdateResultsContainer>();

        #endregion

        public void ReportResult(FileReferenceUpdateResultsContainer resolveInfo)
        {
            // A nested call made while the modal dialog is showing only queues its container; the
            // outer while loop below pops it.
            if (m_dialogShown)
            {
                // This is a self recursing function, so since the dialog is modal a call might come through while it is being displayed - so push it off to be handled
                m_stack.Push(resolveInfo);
            }
            else
            {
                // With the setting off, the container is neither queued nor reported.
                if (GetShowResolverResults())
                {
                    // Set before anything is shown so that calls arriving during ShowDialog take
                    // the queuing branch.
                    m_dialogShown = true;

                    m_stack.Push(resolveInfo);

                    // Runs until the stack is empty, including entries pushed during a dialog.
                    // Example: while A's dialog is open, B and then C arrive; after A, C is popped
                    // before B.
                    while (m_stack.Count > 0)
                    {
                        FileReferenceUpdateResultsContainer js = m_stack.Pop();

                        // Only Error statuses produce a dialog; the setting is checked again for
                        // each item, so ticking "don't show again" silences the remaining errors
                        // here and in queued containers, which are still popped.
                        foreach (FileReferenceUpdateStatus updateResult in js.FileRefUpdateResults)
                        {
                            // only report errors
                            if (GetShowResolverResults() &&
                                updateResult.Status == FileReferenceUpdateStatus.UpdateStatus.Error)
                            {
                                using (GenericWarningForm warning = new GenericWarningForm())
                                {
                                    // Consolidate the warning message.
                                    warning.Type = GenericWarningForm.GenericWarningFormType.OK;

                                    // Only file names, not full paths, go into the message, in the
                                    // order referenced file, parent file, description.
                                    string resolvedFileName = Path.GetFileName(updateResult.Reference.Path.FullPath);
                                    string parentFileName = Path.GetFileName(js.ParentFilePath);

                                    string msg = string.Format(Resource.fileResolutionReporterErrorText, resolvedFileName, parentFileName, updateResult.ResultDescription);

                                    warning.Message = msg;
                                    warning.DontShowAgainText = Resource.fileResolutionReporterDontShowAgain;
                                    warning.QuestionText = string.Empty;
                                    // Modal call; further change notifications can reach
                                    // ReportResult while it waits.
                                    DialogResult dr = warning.ThreadSafeShowDialog();

                                    // A ticked "don't show again" box stores false; the next
                                    // explorer command restores true.
                                    SetShowResolverResults(!warning.DontShowAgain);
                                }
                            }
                        }
                    }

                    // Cleared only after the stack is drained, so later calls report directly
                    // again.
                    m_dialogShown = false;
                }
            }
        }

        #region Event Registration / Management

        /// <summary>
        /// The comparison ignores case; any other value, including a missing setting, leads to
        /// subscription.
        /// </summary>
        public static void Register()
        {
            string resultsReporter = AppConfigurationManager.GetString("ResultsReporter");
            if (string.Compare(resultsReporter, "off", true) != 0)
            {
                CommonRequestEventsManager.RequestCurrencyChanges += new EventHandler<RequestCurrencyChangeListEventArgs>(CommonRequestEventsManager_RequestCurrencyChanges);
                ExplorerCommand.PreCommandExecute += new ExplorerCommand.ExplorerCommandExecuteEventHandler(ExplorerCommand_PreCommandExecute);
            }
        }

        /// <summary>
        /// Uses the same check as Register so it removes only what Register added; a new delegate
        /// for the same static method equals the subscribed one, so removal works.
        /// </summary>
        public static void Unregister()
        {
            string resultsReporter = AppConfigurationManager.GetString("ResultsReporter");
            if (string.Compare(resultsReporter, "off", true) != 0)
            {
                CommonRequestEventsManager.RequestCurrencyChanges -= new EventHandler<RequestCurrencyChangeListEventArgs>(CommonRequestEventsManager_RequestCurrencyChanges);
                ExplorerCommand.PreCommandExecute -= new ExplorerCommand.ExplorerCommandExecuteEventHandler(ExplorerCommand_PreCommandExecute);
            }
        }

        static void CommonRequestEventsManager_RequestCurrencyChanges(object sender, RequestCurrencyChangeListEventArgs e)
        {
            ResolverResultReporter rt = new ResolverResultReporter();

            foreach (Connectivity.Request.Common.Services.RequestCurrencyChangeList.UpdateContext context in e.RequestCurrencyChangeList.Updates)
            {
                // Updates whose object is not a resolve results container are ignored.
                FileReferenceUpdateResultsContainer resolveInfo = context.Object as FileReferenceUpdateResultsContainer;
                if (resolveInfo != null)
                {
                    rt.ReportResult(resolveInfo);
                }
            }
        }

        /// <summary>
        /// Set the show resolver results flag back to true if the user selected a new explorer command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="commandName"></param>
        public static void ExplorerCommand_PreCommandExecute(object sender, string commandName)
        {
            // Reset the setting "Don't show results"
            SetShowResolverResults(true);
        }

        #endregion

        #region Methods / Props

        /// <summary>
        /// Gets the state of the show resolver results setting
        /// </summary>
        /// <returns>The show resolver results setting</returns>
        public static bool GetShowResolverResults()
        {
            bool showResultsDialog;

            // Falls through to true when the property has never been set.
            if (CommonApp.Instance.TryGetProperty(m_showResultsDialogKeyName, out showResultsDialog))
            {
                return showResultsDialog;
            }
            return true;
        }

        /// <summary>
        /// Sets the state of the show resolver results setting
        /// </summary>
        /// <param name="show">The flag with which to set the setting</param>
        public static void SetShowResolverResults(bool show)
        {
            // Shared by the dialog's "don't show again" handling and the pre-command reset.
            CommonApp.Instance.SetProperty(m_showResultsDialogKeyName, show);
        }

        #endregion
    }
}
