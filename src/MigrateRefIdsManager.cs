using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;

using Connectivity.Common;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Request.File;
using Resource = Connectivity.Explorer.Document.Resource;
using File = Connectivity.Services.Document.File;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Job;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using ReferenceIdsGenerator;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Forms.Services;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This class contains all the code for migrating the missing reference ids to the VDF.
    /// </summary>
    public class MigrateRefIdsManager
    {
        #region Fields

        /// <summary>
        /// List of files that need to reference ids
        /// </summary>
        List<Connectivity.Services.Document.File> m_files;

        /// <summary>
        /// Size of chunk to process the files in. Choose a size that works for processing all the links for this many files.
        /// </summary>
        int m_processChunkSize;

        #endregion

        #region CTORS

        public MigrateRefIdsManager(List<Connectivity.Services.Document.File> files)
        {
            m_files = files;
            // Sets the maximum number of file versions gathered before one association request is
            // made, read from preferences with a default of 20000.
            m_processChunkSize = Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Get("UpdateFileReference", "ProcessChunkSize", 20000);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This is the method that starts and manages the entire process.
        /// </summary>
        public void MigrateRefIds()
        {
            // The thread data carries progress, the result, failures and restrictions between the
            // worker and this method after the dialog closes.
            ReferenceIdsGenerator.FillReferences.MigrateRefIdsThreadData threadData = new ReferenceIdsGenerator.FillReferences.MigrateRefIdsThreadData();

            using (CommonProgressDlg dlg = new CommonProgressDlg(Resource.MigrateRefIdsProgressTitle, Resource.MigrateRefIdsProgressText, string.Empty, string.Empty, false))
            {
                threadData.ProgressReporter = dlg;

                dlg.Argument = threadData;
                dlg.AllowCancel = true;
                dlg.DoWork += MigrateRefIdsBackgroundWork;
                dlg.ShowDialog();
            }

            // The result is read only after the progress dialog has closed. Cancelled and any
            // other results show no message.
            if (threadData.Result == ReferenceIdsGenerator.FillReferences.MigrateRefIdsResult.Failed)
            {
                using (RestrictionsDialog dialogBox = new RestrictionsDialog())
                {
                    dialogBox.Type = RestrictionsDialog.DialogType.Error;
                    dialogBox.Buttons = RestrictionsDialog.ButtonConfiguration.OK;
                    dialogBox.SetMessagesExplicit(Resource.MigrateRefIdsErrorTitle, Resource.MigrateRefIdsError, string.Empty, string.Empty);
                    dialogBox.Restrictions = new System.Collections.ArrayList(threadData.Restrictions);
                    dialogBox.ShowDialog();
                }
            }
            else if (threadData.Result == ReferenceIdsGenerator.FillReferences.MigrateRefIdsResult.Succeeded)
            {
                Library.ShowMessage(Resource.UpdateFileReferenceSuccessMessage, Resource.UpdateFileReferenceDialogTitle, ButtonConfiguration.OK);
            }
        }

        #endregion

        #region Processing
        /// <summary>
        /// This is the actual processing of the files. It happens on a different thread than the GUI.
        /// </summary>
        /// <param name="sender">Caller object</param>
        /// <param name="e">Event argument</param>
        private void MigrateRefIdsBackgroundWork(object sender, DoWorkEventArgs e)
        {
            // Without the thread data or a progress reporter there is nowhere to report, so the
            // work is marked cancelled.
            ReferenceIdsGenerator.FillReferences.MigrateRefIdsThreadData threadData = e.Argument as ReferenceIdsGenerator.FillReferences.MigrateRefIdsThreadData;
            if (threadData == null || threadData.ProgressReporter == null)
            {
                e.Cancel = true;
                return;
            }

            double nonProcessedProgress = 0;
            double processedProgress = 0.0;

            int numberOfFiles = m_files.Count;
            // This is the number of files that will be run through the loop of getting tons of links and processing each. The goal is to have it be big
            // enough to not loop too often, but small enough for it to not be a memory hog.
            int filesToProcessPerLoop = 1000;

            int lastIndex = 0;
            while (numberOfFiles > 0)
            {
                // Progress for this chunk runs from the fraction already done to
                // processedProgress. For example, after 2000 of 2500 files the chunk starts at
                // 0.8.
                nonProcessedProgress = processedProgress;
                List<FileVersion> allFileVersions = new List<Connectivity.Services.Document.FileVersion>();

                // Groups are added until the version count reaches m_processChunkSize, so one
                // chunk can go past that limit by up to one group's versions.
                while (numberOfFiles > 0 && allFileVersions.Count < m_processChunkSize)
                {
                    List<File> subList;
                    if (numberOfFiles < filesToProcessPerLoop)
                    {
                        // The last partial group brings progress to exactly 1.0.
                        subList = m_files.GetRange(filesToProcessPerLoop * lastIndex, numberOfFiles);
                        numberOfFiles = 0;
                        processedProgress = 1.0;
                    }
                    else
                    {
                        subList = m_files.GetRange(filesToProcessPerLoop * lastIndex, filesToProcessPerLoop);
                        numberOfFiles -= filesToProcessPerLoop;
                        processedProgress = (m_files.Count - numberOfFiles) / Convert.ToDouble(m_files.Count);
                    }
                    GetFileVersionListsForFiles getFileVersionRequest = new GetFileVersionListsForFiles(ConnectionManager.Instance.Connection, subList);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(getFileVersionRequest);
                    var filesResult = getFileVersionRequest.Result;

                    foreach (List<FileVersion> list in filesResult)
                    {
                        allFileVersions.AddRange(list);
                    }

                    lastIndex++;
                }

                // Only dependency associations are requested, because those are the links whose
                // reference ids get filled.
                GetFileAssociationsByIds getFileAssociationsRequest = new GetFileAssociationsByIds(ConnectionManager.Instance.Connection, allFileVersions, FileAssociationTypeEnum.None, false, FileAssociationTypeEnum.Dependency, true, false, false);
                RequestRuntimeManager.Instance.RequestExecutor.Execute(getFileAssociationsRequest);

                Dictionary<FileVersion, List<FileVersion.Dependency>> fileAssociations = getFileAssociationsRequest.Result;

                //for all versions with no dependencies (ipart members and such)
                //we need to remove them so the fill reference items step has 
                //a list of real ones that actually need work.
                var noDependencies = new List<FileVersion>();


                foreach (var pair in fileAssociations)
                {
                    // The list is walked backwards so that RemoveAt does not skip entries. A
                    // dependency is kept only when it has a link type and its RefId is empty or
                    // equals "Failure".
                    for (int i = pair.Value.Count - 1; i >= 0; --i)
                    {
                        //if its not a ref type dependency or the refid isnt empty, dont take action
                        if ((!string.IsNullOrEmpty(pair.Value[i].RefId)) && !pair.Value[i].RefId.Equals("Failure") ||
                            (string.IsNullOrEmpty(pair.Value[i].LinkType)))
                        {
                            pair.Value.RemoveAt(i);
                        }
                    }

                    //if there were no ref_id missing dependenceis, then we should remove this file version from the lists.
                    if (pair.Value.Count == 0)
                    {
                        noDependencies.Add(pair.Key);
                    }
                }


                //now remove any file versions that had nothing to do.
                foreach (var fileVersion in noDependencies)
                {
                    // Removal happens after the loop, because a dictionary cannot be changed while
                    // it is being enumerated.
                    fileAssociations.Remove(fileVersion);
                }

                ReferenceIdsGenerator.FillReferences.FillReferenceData(ConnectionManager.Instance.Connection, fileAssociations, nonProcessedProgress, processedProgress, threadData);

                // A cancel stops any further chunks, but failures collected so far are still
                // reported below.
                if (threadData.Result == ReferenceIdsGenerator.FillReferences.MigrateRefIdsResult.Cancelled)
                {
                    e.Cancel = true;
                    break;
                }
            }

            // Any failed version makes the whole result Failed, even if the user cancelled.
            if (threadData.FailedVersions.Count > 0)
            {
                threadData.Result = ReferenceIdsGenerator.FillReferences.MigrateRefIdsResult.Failed;
                foreach (File file in threadData.FailedVersions.Keys)
                {
                    foreach (KeyValuePair<long, string> pair in threadData.FailedVersions[file])
                    {
                        string fileVersionName = string.Format("{0}(v{1})", file.Name, pair.Key);
                        string errorMessage = string.Format("Update file references failed with error(s):\n{0}", pair.Value);

                        var msgRequest = new LogFileResolutionMessage(fileVersionName + ": " + errorMessage);
                        RequestRuntimeManager.Instance.RequestExecutor.Execute(msgRequest);

                        bool add = false;
                        foreach (RestrictionReasonPair current in threadData.Restrictions)
                        {
                            // A version already listed has its new error appended to the existing
                            // reason instead of getting a second row.
                            if (current.Restriction.Equals(fileVersionName))
                            {
                                add = true;
                                current.Reason = current.Reason + "\n" + pair.Value;
                            }
                        }

                        if (!add)
                        {
                            string reason = string.Format("Update file references failed with error(s):\n{0}", pair.Value);
                            threadData.Restrictions.Add(fileVersionName, reason);
                        }
                    }
                }
            }
            
            // The final report of 100 percent lets the progress dialog finish.
            threadData.ProgressReporter.ReportProgress(100, string.Empty);
        }
        #endregion

        #region Checkin hook
        /// <summary>
        /// Asks the user before migrating; a null or empty list does nothing.
        /// </summary>
        public static void RequestMigrateRefIds(List<File> parentsMissingRefIds)
        {
            if (parentsMissingRefIds != null && parentsMissingRefIds.Count > 0)
            {
                string message = string.Format(Resource.missingRefIdsText, parentsMissingRefIds.Count);
                DialogResult result = Autodesk.DataManagement.Client.Framework.Forms.Library.ShowMessage(message, Resource.missingRefIdsTitle, ButtonConfiguration.YesNo);

                if (result == DialogResult.Yes)
                {
                    MigrateRefIdsManager manager = new MigrateRefIdsManager(parentsMissingRefIds);
                    manager.MigrateRefIds();
                }
            }
        }
        #endregion
    }
}
