/*
 * Prepares a move of design files and drives its progress display. GenerateDependenciesList merges
 * each parent file's dependency nodes into DependenciesList and adds additional dependencies.
 * GetRestrictions asks whether the target folder may hold the files. FixReferences gathers and
 * then updates child references before the move, passing this object as the IProgressNotifier so
 * the request wrappers can report progress and poll for cancellation. FixReferences must run
 * before the IProgressNotifier members are used, because it stores the progress dialog they read.
 * Failures and restrictions go into ArrayLists supplied by the caller, as RestrictionReasonPair
 * entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Connectivity.Explorer.Document.Properties;
using Connectivity.Explorer.Window;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;


using Connectivity.Application.VaultBase;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Common;


using Connectivity.Services.Document;
using Connectivity.Services.Job;

using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;

using ExtensionHandler = Connectivity.Request.Document.Currency.ExtensionHandler;
using Request = Connectivity.Request.Document.Request;
using RequestPlugin = Connectivity.Request.Document.Request.ExtensionHandler;
using VDF = Autodesk.DataManagement.Client.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Services;
using VDFV = Autodesk.DataManagement.Client.Framework.Vault;


using Connectivity.Request.Document.Currency;


namespace Connectivity.Explorer.Document
{
   public class MoveDesignData : IProgressNotifier
    {
        /// <summary>
        /// Rebuilt from scratch on each GenerateDependenciesList call and read by FixReferences,
        /// which passes it to the gather and update reference requests.
        /// </summary>
        public  List<PluginOperationNode> m_dependenciesList;
        private CommonProgressDlg m_progressBar;
        /// <summary>
        /// Total file count for percentages, set through NumFiles.
        /// </summary>
        private int m_maxCopyFile = 0;
        /// <summary>
        /// Files processed in the current batch; FixReferences resets it before each request phase.
        /// </summary>
        private int m_currentProgress = 0;

        public List<PluginOperationNode> DependenciesList
        {
            get { return m_dependenciesList; }
        }

        public MoveDesignData()
        {
        }
        /// <summary>
        /// The return value is true on every path, so restrictions reach the caller only through
        /// the restrictions list.
        /// </summary>
        public bool GenerateDependenciesList(Connectivity.Request.Document.Currency.ExtensionHandler.MoveContext moveContext, List<Connectivity.Services.Document.File> parentFiles, Dictionary<Connectivity.Services.Document.File, List<PluginOperationNode>> parentToDeps, Connectivity.Services.Document.Folder targetFolder, ArrayList restrictions)
        {
            bool result = true;
            m_dependenciesList = new List<PluginOperationNode>();

            foreach (Connectivity.Services.Document.File parentFile in parentFiles)
            {
                if (parentToDeps.ContainsKey(parentFile))
                {
                    List<PluginOperationNode> currentDepsList = parentToDeps[parentFile];

                    if (currentDepsList != null && currentDepsList.Count > 0)
                    {
                        foreach (PluginOperationNode node in currentDepsList)
                        {
                            // Skips a node that is already present, so if parents A and B both
                            // list node N, N is added once; matching uses the node type's Equals.
                            if (!m_dependenciesList.Contains(node))
                            {
                                m_dependenciesList.Add(node);
                            }
                        }
                    }
                }
            }

            if (m_dependenciesList.Count > 0)
            {
                string restriction = string.Empty;

                foreach (Connectivity.Services.Document.File file in parentFiles)
                {
                    // A parent with no entry in parentToDeps, or an empty list, is skipped, as
                    // in the loop above.
                    List<PluginOperationNode> currentList;
                    if (!parentToDeps.TryGetValue(file, out currentList) || currentList == null || currentList.Count == 0)
                    {
                        continue;
                    }
                    // Only each parent's first node is checked, and additional dependencies are
                    // gathered only when that node has no parent dependencies; the nodes returned
                    // are appended with AddRange, not through the duplicate check above.
                    if (currentList[0].ParentDependencies.Count == 0)
                    {
                        var adr = RequestWrapper.GatherAdditionalDependenciesRequestWrapper(moveContext, currentList[0]);
                        List<PluginOperationNode> result2 = adr.additionalDependencies;
                        restriction = adr.restriction;
                        if (restriction.Length > 0)
                        {
                                                  // Restrictions found here are labelled with the
                                                  // target folder's Name, whereas GetRestrictions uses
                                                  // its FullName.
                                                  restrictions.Add(new RestrictionReasonPair(targetFolder.Name, restriction));
                        }
                        m_dependenciesList.AddRange(result2);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true only when the wrapper gives back null or an empty list; a non-empty list
        /// returns false even if every entry is empty and nothing is added to moveResults.
        /// </summary>
        public bool GetRestrictions(ArrayList moveResults,
                              Connectivity.Services.Document.Folder targetFolder, Connectivity.Request.Document.Currency.ExtensionHandler.MoveContext moveContext, List<Connectivity.Services.Document.File> fileList)
        {
            List<String> restrictionList = RequestWrapper.IsTargetLocationValidRequestWrapper(moveContext, targetFolder, fileList);
            if (restrictionList != null && restrictionList.Count > 0)
            {
                foreach (string restriction in restrictionList)
                {
                    if (!string.IsNullOrEmpty(restriction))
                    {
                        RestrictionReasonPair rrp = new RestrictionReasonPair(targetFolder.FullName, restriction);
                        // The duplicate test depends on how RestrictionReasonPair defines
                        // equality; when no equal pair is found, a new pair with the same values
                        // is added.
                        if (!moveResults.Contains(rrp))
                        {
                            moveResults.Add(new RestrictionReasonPair(targetFolder.FullName, restriction));
                        }
                    }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns false on cancellation or on any failure status, and true when the parent needs
        /// no reference update or both phases finish with no failure status. progressBar must be a
        /// CommonProgressDlg, because the result of the as-cast is used without a null check.
        /// </summary>
        public bool FixReferences(PluginOperationNode parentNode, ArrayList results, ICommonProgressReporter progressBar, Connectivity.Request.Document.Currency.ExtensionHandler.MoveContext moveContext, out PluginOperationNode projectNodeUsed)
        {
            projectNodeUsed = null;
            m_progressBar = progressBar as CommonProgressDlg;
            m_currentProgress = 0;
            m_progressBar.ReportProgress(0, m_progressBar.Text1);

            // if you cancel from the first prog bar , then never Move 
            if (m_progressBar.CancellationPending)
            {
                return false;
            }


            // Determine if any of the peripheral files need to update their child references.  If so, we need to update the references before the move.
            if (parentNode.UpdateChildReferences)
            {
                //gather current references prior to move 


                var gatherReferencesResult = RequestWrapper.GatherReferencesRequestWrapper(
                    moveContext, parentNode, m_dependenciesList, this);

                List<PluginStatus> statusResults = gatherReferencesResult.references;

                // if gatherReferences returned non-exception results, continue processing.
                if (gatherReferencesResult.result == false)
                {
                    // Process gather reference status messages.
                    bool gatherFailed = false;
                    foreach (PluginStatus status in statusResults)
                    {
                        // if you cancel, then never move 
                        if (m_progressBar.CancellationPending)
                        {
                            return false;
                        }

                        // Every status is scanned before returning, so all failing files are
                        // listed in results, not only the first one.
                        if (status.StatusCode == PluginStatus.PluginStatusCode.Failure)
                        {
                            gatherFailed = true;
                            results.Add(new RestrictionReasonPair(status.FileName, status.Message));
                        }
                    }

                    if (gatherFailed) { m_progressBar.ReportProgress(0, m_progressBar.Text1); return false; }
                }
                else
                {
                    m_progressBar.ReportProgress(0, m_progressBar.Text1);
                    return false;
                }
                // The bar is set back to zero before the update phase, so its percentage starts
                // over for the new batch.
                m_progressBar.ReportProgress(0, m_progressBar.Text1);

                // reset the number of designs processed since we're processing a new batch of files.
                m_currentProgress = 0;



                var updateReferencesResult = RequestWrapper.UpdateReferencesRequestWrapper(
                moveContext, parentNode, m_dependenciesList, this);
                // Captured before the statuses are checked, so projectNodeUsed can be set even
                // when the method then returns false.
                projectNodeUsed = updateReferencesResult.projectNode;
                statusResults = updateReferencesResult.statusList;

                // if updateReferences returned non-exception results, continue processing.
                if (updateReferencesResult.result == false)
                {
                    // Process update reference status messages.
                    bool updateFailed = false;
                    foreach (PluginStatus status in statusResults)
                    {
                        // if you cancel, then never move
                        if (m_progressBar.CancellationPending)
                        {
                            return false;
                        }

                        if (status.StatusCode == PluginStatus.PluginStatusCode.Failure)
                        {
                            updateFailed = true;
                            results.Add(new RestrictionReasonPair(status.FileName, status.Message));
                        }
                    }

                    if (updateFailed) { m_progressBar.ReportProgress(0, m_progressBar.Text1); return false; }
                }
            }

            return true;
        }

        #region IProgressNotifier Implementation
        /// <summary>
        /// Divisor for the percentages in Status and IncrementProgress; it must be set above zero
        /// before either is used.
        /// </summary>
        public int NumFiles
        {
            get
            {
                return m_maxCopyFile;
            }
            set
            {
                m_maxCopyFile = value;
            }
        }

        /// <summary>
        /// Allows calling code to poll the event asynchronously to see if the user wants to abort the move
        /// </summary>
        public bool CancellationPending
        {
            get
            {
                // Reads the dialog stored by FixReferences, so it is only valid after
                // FixReferences has run.
                return m_progressBar.CancellationPending;
            }
        }

        /// <summary>
        /// Sets the status message for the move operation
        /// </summary>
        public string Status
        {
            set
            {

                // Keeps the current percentage and the title and first two text lines, and puts
                // the message in the last text line.
                m_progressBar.ReportProgress(m_currentProgress * 100 / m_maxCopyFile, m_progressBar.Text,
                                                     m_progressBar.Text1, m_progressBar.Text2, value);
            }
        }

        /// <summary>
        /// Increments the number of design files that have been processed thus far.
        /// </summary>
        public void IncrementProgress()
        {
            // The pre-increment makes the first call report one file done. Integer division
            // truncates: with NumFiles set to 3, three calls report 33, 66 and 100.
            ++m_currentProgress;
            int percentCopied = (m_currentProgress * 100 / m_maxCopyFile);
            // The resource format receives the percentage, the processed count and the total, in
            // that order.
            string title = string.Format(Resource.performMoveBarTitle, percentCopied.ToString(),
                                            m_currentProgress.ToString(), m_maxCopyFile.ToString());
            m_progressBar.ReportProgress(percentCopied, title, m_progressBar.Text1, m_progressBar.Text2,
                                                    m_progressBar.Text3);
        }
        #endregion
    }
}
