/*
 * Regenerates and uploads DWF visualization files, marks visualizations as verified, and opens
 * single file versions for viewing. UpdateViewManager runs its checks on the UI thread, then runs
 * creation and upload on a progress dialog's background worker. Results pass back through
 * UpdateViewThreadData and are reported only after the dialog closes. VerifyViewCommand sets a
 * file's attachment status to Verified when its current status allows it. ViewCommand hands the
 * selected version to the view model while a viewer-launch handler is attached.
 * ViewInWindowCommand instead downloads a DWF attachment into a built-in FileViewForm, falls back
 * to the base path otherwise, and records usage attributes on every exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connectivity.ClientShared.Doc.API;
using Connectivity.ClientShared.Doc.API.CommonEnums;
using Connectivity.ClientShared.Doc.API.Utilities;
using Connectivity.Common;
using Connectivity.Common.Extensions;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using static Connectivity.Explorer.Framework.RestrictionsDialog;
using Connectivity.Request.Common.Currency;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Holds the state for one file version. HasDwf stays false until PreviousDwf is assigned, and
    /// PreviousDwfVizStatus starts as IncorrectlyTagged.
    /// </summary>
    public class VersionRecord
    {
        public VersionRecord()
        {
            Version = null;
            PreviousDwf = null;
            NeedsDwf = false;
            // Created once here; the setter is private, so callers add entries to this dictionary
            // instead of replacing it.
            MapIdToDownloadedFilePath = new Dictionary<long, List<FileInfo>>();
		    DownloadedDwf = null;
            GeneratedDwf = null;
            UploadedDwf = null;
            PreviousDwfVizStatus = DesignVisualizationAttachmentStatus.IncorrectlyTagged;
            PreviousComment = String.Empty;
        }

        public FileVersion Version { get; set; }
        public FileVersion PreviousDwf { get; set; }
        public bool HasDwf { get { return (PreviousDwf != null); } }
        public bool NeedsDwf { get; set; }
        public Dictionary<long, List<System.IO.FileInfo>> MapIdToDownloadedFilePath { get; private set; }

        // Path to downloaded DWF we overWrote (or null if we didn't overwrite anything)
        public FileInfo DownloadedDwf { get; set; }

        public FileInfo GeneratedDwf { get; set; } 
        public FileVersion UploadedDwf { get; set; }
        public DesignVisualizationAttachmentStatus PreviousDwfVizStatus { get; set; }
        public DateTime PreviousModDate { get; set; }
        public string PreviousComment { get; set; }

        /// <summary>
        /// Both properties short-circuit on HasDwf, so they return false without touching
        /// PreviousDwf.File when no DWF is recorded.
        /// </summary>
        public bool IsDwfAttachmentCloaked { get { return HasDwf && PreviousDwf.File.Cloaked; } }
        public bool IsDwfAttachmentCheckedOut { get { return HasDwf && PreviousDwf.File.CheckedOut; } }
    }

    public class VersionRecordComparer : IComparer<VersionRecord>
    {
        public int Compare(VersionRecord x, VersionRecord y)
        {
            // Sorts ascending by version number: versions 3 and 5 give -2, so 3 comes first. Both
            // records need a non-null Version.
            return x.Version.VersionNumber - y.Version.VersionNumber;
        }
    }

    public class UpdateViewManager 
    {
        public enum UpdateViewResult
        {
            Success,
            Failure,
            Cancelled
        }
        /// <summary>
        /// Shared between the UI thread and the background worker. Result starts as Failure, so a
        /// run that ends without setting it reads as failure. Restrictions starts empty rather than
        /// null.
        /// </summary>
        public class UpdateViewThreadData
        {
            public ICommonProgressReporter ProgressReporter;
            public Exception Exception;
            public UpdateViewResult Result = UpdateViewResult.Failure;
            public RestrictionReasonPairs Restrictions = new RestrictionReasonPairs();
        }
 
        private UpdateView m_viewModel;

        public UpdateViewManager(UpdateView viewModel)
        {
            m_viewModel = viewModel;
        }

        /// <summary>
        /// Returns true if all Dwfs were created and uploaded properly - otherwise false.
        /// Returns false if any Warning occurred. 
        /// Meant to be executed in the background
        /// </summary>
        public bool UpdateView()
        {
            // Restrictions reported by Initialize are shown, and the method stops before any DWF
            // work starts.
            RestrictionReasonPairs restrictions = m_viewModel.Initialize();
            if (restrictions != null && restrictions.Count > 0)
            {
                ShowRestrictions(restrictions);
                return false;
            }
           
            List<IRestrictionReasonPair> propertyStrictions = CheckPropertyCompliance();
            if (propertyStrictions != null && propertyStrictions.Count > 0)
            {
                // The user decides whether to continue despite the property-compliance warnings;
                // declining returns false.
                bool canUpdateView = PropertyCheckingHelper.PromptWarningDialogWithDetailInfo(propertyStrictions);
                if (!canUpdateView)
                {
                    return false;
                }
            }

            var threadData = new UpdateViewThreadData();
            // ShowDialog blocks until the worker attached to DoWork finishes. threadData reaches
            // the worker as e.Argument and is read after the dialog is disposed.
            using (CommonProgressDlg dlg = new CommonProgressDlg(Resource.UpdateViewProgressTitle, Resource.UpdateViewProgressText, String.Empty, String.Empty, true))
            {
                threadData.ProgressReporter = dlg;
                dlg.Argument = threadData;
                dlg.AllowCancel = true;
                dlg.DoWork += UpdateViewBackgroundWork;
                dlg.ShowDialog();
            }

            // Checks run in this order: exception, then restrictions, then Failure. A Cancelled
            // result matches none of them and reaches return true.
            if (threadData.Exception != null) {
                Library.ShowError(threadData.Exception);
                return false;
            }

            if (threadData.Restrictions != null && threadData.Restrictions.Count > 0) {
                ShowRestrictions(threadData.Restrictions);
                return false; 
            }

            if (threadData.Result == UpdateViewResult.Failure) {
                Library.ShowError(Resource.updateViewError, Resource.UpdateViewErrorTitle);
                return false;
            }
            return true;
        }

        private void UpdateViewBackgroundWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Without the data object or its reporter, the worker only sets e.Cancel. UpdateView
            // always supplies both.
            UpdateViewThreadData threadData = e.Argument as UpdateViewThreadData;
            if (threadData == null || threadData.ProgressReporter == null) {
                e.Cancel = true;
                return;
            }

            try {
                // The dialog is given to the view model as its ProgressReporter before either step
                // runs.
                m_viewModel.ProgressReporter = threadData.ProgressReporter;
                bool cancelled;
                // Restrictions are checked before the cancel flag, and UploadDwfs runs only if
                // CreateDwf produced no restrictions and was not cancelled.
                RestrictionReasonPairs restrictions = m_viewModel.CreateDwf(out cancelled);
                if (restrictions != null && restrictions.Count > 0) {
                    threadData.Restrictions = restrictions;
                    threadData.Result = UpdateViewResult.Failure;
                    return;
                }
                if (cancelled) {
                    threadData.Result = UpdateViewResult.Cancelled;
                    return;
                }

                restrictions = m_viewModel.UploadDwfs(out cancelled);
                if (restrictions != null && restrictions.Count > 0) {
                    threadData.Restrictions = restrictions;
                    threadData.Result = UpdateViewResult.Failure;
                    return;
                }
                if (cancelled) {
                    threadData.Result = UpdateViewResult.Cancelled;
                    return;
                }

                threadData.Result = UpdateViewResult.Success;
                return;
            }
            catch (Exception ex) {
                threadData.Result = UpdateViewResult.Failure;
                threadData.Exception = ex;
                return;
            }
            finally {
                // Clean up any leftover folders from the download.
                if (m_viewModel != null) 
                    m_viewModel.CleanUp(true, false); 
            }
        }

        #region Helper Methods
        /// <summary>
        /// Returns an empty list when the "File Lifecycle" capability is unsupported. Otherwise it
        /// checks the selected version plus each child dependent version, and Contains keeps a
        /// version shared by several children from being added twice.
        /// </summary>
        private List<IRestrictionReasonPair> CheckPropertyCompliance()
        {
            List<IRestrictionReasonPair> reasons = new List<IRestrictionReasonPair>();
            if (!ExplorerApp.Application.Capabilities.IsCapabilitySupported("File Lifecycle")) {
                return reasons;
            }

            List<FileVersion> toPropertyCheck = new List<FileVersion>();
            toPropertyCheck.Add(m_viewModel.SelectedFileVersion);
            if (m_viewModel.ChildDependents != null) {
                foreach (FileOperationRecord child in m_viewModel.ChildDependents) {
                    if (!toPropertyCheck.Contains(child.FileVersion)) {
                        toPropertyCheck.Add(child.FileVersion);
                    }
                }
            }
            return PropertyCheckingHelper.CheckPropertyCompliance(toPropertyCheck);
        }

        private void ShowRestrictions(RestrictionReasonPairs restrictions)
        {
            // Converts each pair to the dialog's own pair type. pairs[0] needs at least one entry,
            // which both callers ensure by checking Count > 0 first.
            ArrayList pairs = new ArrayList(restrictions.Count);
            foreach (Connectivity.Request.Common.Currency.RestrictionReasonPair pair in restrictions) {
                pairs.Add( new Connectivity.Explorer.Framework.RestrictionsDialog.RestrictionReasonPair( pair.Restriction, pair.Reason ) );
            }
            string title = Resource.UpdateViewRestrictionTitle;
			Connectivity.Explorer.Framework.RestrictionsDialog.IRestrictionReasonPair first = pairs[0] as Connectivity.Explorer.Framework.RestrictionsDialog.IRestrictionReasonPair;
			string details = string.Format(Resource.UpdateViewRestrictionInfo, first.Restriction );
			string plural = Resource.UpdateViewRestrictionInfoPlural;
            string warning = Resource.UpdateViewRestrictionWarning;
            string restrictionList = Resource.UpdateViewRestrictionListing;
			Connectivity.Explorer.Framework.RestrictionsDialog restrictionDialog = RestrictionUtil.BuildRestrictionsForm(pairs, title, details, plural, warning, restrictionList);
            // The item list is shown only when there is more than one restriction; the details
            // line always names the first one.
            restrictionDialog.ItemsDisplay = restrictions.Count > 1;
            restrictionDialog.ShowDialog();
        }
        #endregion Helper Methods
    }

    /// <summary>
    /// Marks the selected or given file version's visualization attachment as Verified when its
    /// status is neither Absent, Current nor Verified.
    /// </summary>
    public class VerifyViewCommand : ExplorerCommand
    {
        #region private fields
        DesignVisualizationAttachmentStatus m_status;
        FileVersion m_specifiedFileVersion = null;
        #endregion

        public VerifyViewCommand()
            : base()
        {
            base.UsesNavContainment = true; 
        }

        public VerifyViewCommand(FileVersion specifiedFileVersion)
        {            
            m_specifiedFileVersion = specifiedFileVersion;
        }

        override public void OnExecute(ExplorerCommandContext context)
        {
            // The selected version is looked up on each run when none was given.
            FileVersion fileVersion = m_specifiedFileVersion ?? CommandUtils.GetSingleSelectedFileVersion( context, true );

            // Absent, Current and Verified each show their own error. Any other status is marked
            // Verified, and the file refresh below runs in every case.
            m_status = fileVersion.FileAttachmentStatus;
            if (m_status == DesignVisualizationAttachmentStatus.Absent)
            {
                Library.ShowError(Resource.cannotVerifyFileWithNoVisualizationFile);
            }
            else if (m_status == DesignVisualizationAttachmentStatus.Current)
            {
                Library.ShowError(Resource.cannotVerifyFileWithSyncedVisualizationFile);
            }
            else if (m_status == DesignVisualizationAttachmentStatus.Verified)
            {
                Library.ShowError(Resource.cannotVerifyFileWithVerifiedVisualizationFile);
            }
            else
                MarkVisualizationVerified(fileVersion);

            Connectivity.Common.Utilities.ForceFileRefresh(context, new FileExplorerObject(fileVersion.File));
        }

        /// <summary>
        /// Sets visualization status on the given fileversion to verified
        /// </summary>
        public static void MarkVisualizationVerified(FileVersion fv)
        {
            RequestWrapper.SetDesignVisualizationAttachmentStatusRequestWrapper(fv, DesignVisualizationAttachmentStatus.Verified);
        }

        /// <summary>
        /// Determines whether fileversion is eligible for verification
        /// </summary>
        public static bool CanMarkVisualizationVerified(FileVersion fv)
        {
            try
            {
                // Only OutOfDate and IncorrectlyTagged qualify. Any exception while reading the
                // status yields false.
                if (fv.FileAttachmentStatus == DesignVisualizationAttachmentStatus.OutOfDate ||
                    fv.FileAttachmentStatus == DesignVisualizationAttachmentStatus.IncorrectlyTagged)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                // Hitting the server to determine attachment status may throw an error
                // so just return false if any error
                return false;
            }
        }

        /// <summary>
        /// Sets the visibility and enablement
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // The command is always visible. It is enabled only for a single selected version
            // whose name does not pass the visualization-extension check.
            commandState.Visible = true;
            commandState.Enabled = false;

            FileVersion fv = CommandUtils.GetSingleSelectedFileVersion(context, true);
            if (fv == null)
                return;

            if (Connectivity.Common.Utilities.CheckForVisualizationFileExtension(fv.Name))
                return;

            commandState.Enabled = true;
        }
    }

    /// <summary>
    /// This command is used to "View" a single FileVersion.  It calls the LaunchViewer Delegate 
    /// in Explorer which to provide an appropriate Viewer. 
    /// The work of preparing the ViewerExtension and the file to be viewed are done in ViewModel.View.cs
    /// </summary>
    [AssociatedObjectType( Type = typeof( FileExplorerObject ) )]
    [AssociatedObjectType( Type = typeof( FileVersionExplorerObject ) )]
    [AssociatedObjectType( Type = typeof( CustomEntityExplorerObject ), AppliesToPreviewViewOnly = true )]
    public class ViewCommand : ExplorerCommand
    {
        /// <summary>
        /// Either passed in or created on the first execute, then reused with FileVersionToView
        /// replaced on later runs.
        /// </summary>
        protected Connectivity.Explorer.Document.ViewModel.View m_viewModel;    
            
        public ViewCommand() : base()
        {
        }

        public ViewCommand(Connectivity.Explorer.Document.ViewModel.View vm)
            : base()
        {
            if (vm == null)
                throw new NullReferenceException("ViewModel");
            m_viewModel = vm;
        }

        /// <summary>
        /// Runs only for a selection of exactly one object. Any exception is shown rather than
        /// rethrown.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // Not allowed on multiple objects
                // Take advantage of the AssociatedObject attributes to prevent multiple selections.
                if (context.CurrentSelectionSet.Objects.Count != 1)
                    return;

                FileVersion fv = CommandUtils.GetSingleSelectedFileVersion(context, true);

                // If the fileVersion has a restriction placed upon it, show a messageBox explaining the viewing restriction
                if (!Connectivity.Explorer.Document.ViewModel.View.CheckForRestrictions(fv))
                    return;

                if (m_viewModel == null)
                    m_viewModel = new Connectivity.Explorer.Document.ViewModel.View(fv);
                else 
                    m_viewModel.FileVersionToView = fv;
                    
                // Ensure multi-site sync is set for the command
                VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

                ViewFileVersion();

                VaultUtils.CommandMultiSiteSyncProvider = null;
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
        }

        /// <summary>
        /// Set the ViewFileVersion MessageBox with Strings from Resource.
        /// </summary>
        public virtual void ViewFileVersion()
        {
            ViewFileVersion(m_viewModel);
        }

        /// <summary>
        /// Visibility is set only for a navigation selection or the advanced search form; otherwise
        /// the incoming state is left as it is. Enablement is decided only when a single file
        /// version is selected.
        /// </summary>
        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            if (context.NavSelectionSet != null)
            {
                commandState.Visible = true;
            }
            else if (context.ActiveControl is AdvancedSearchForm)
            {
                commandState.Visible = true;
            }

            FileVersion fv = CommandUtils.GetSingleSelectedFileVersion(context, true);
            if (fv == null)
                return;

            UpdateCommandState(fv, ref commandState);
        }

        /// <summary>
        /// Updates the commandState as enabled or disabled, based off of its choice of viewers.
        /// </summary>
        /// <param name="fv">fileVersion to determine its viewer</param>
        /// <param name="commandState">commandState to be updated</param>
        public static void UpdateCommandState(FileVersion fv, ref CommandState commandState)
        {
            // Exceptions from the view model are shown to the user instead of propagating into
            // OnUpdate.
            try
            {
                Connectivity.Explorer.Document.ViewModel.View.UpdateCommandState(fv, ref commandState);
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
        }

        /// <summary>
        /// Returns true after showing a NullReferenceException error, so callers just return.
        /// </summary>
        protected static bool IsViewModelNull(Connectivity.Explorer.Document.ViewModel.View viewModel)
        {
            // View Models should never be null
            if (viewModel == null)
            {
                Exception ex = new NullReferenceException();
                Library.ShowError(ex);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set the ViewFileVersion MessageBox with Strings from Resource.
        /// </summary>
        protected void ViewFileVersion(Connectivity.Explorer.Document.ViewModel.View viewModel)
        {
            if (IsViewModelNull(viewModel))
                return;

            // The static event handler stays attached only for this call. The removal comes after
            // the try/catch, so it runs even when viewing throws.
            Connectivity.Explorer.Document.ViewModel.View.OnLaunchViewer += OnLaunchViewerEvent;

            try
            {
                // A non-empty returned string is treated as error text and shown under the view
                // error title.
                string viewerName = viewModel.ViewFileVersion();
                if (!String.IsNullOrEmpty(viewerName)) {
                    Library.ShowError(viewerName, Resource.viewError);
                }
            }
            catch (Exception ex) {
                Library.ShowError(ex, Resource.viewError);
            }

            Connectivity.Explorer.Document.ViewModel.View.OnLaunchViewer -= OnLaunchViewerEvent;
        }

        /// <summary>
        /// Forwards the viewer info to ViewUtils.LaunchViewer and returns its string result.
        /// </summary>
        private string OnLaunchViewerEvent(Connectivity.Request.Document.Currency.ExtensionHandler.ViewInfo viewInfo)
        {
            return ViewUtils.LaunchViewer(viewInfo);
        }
    }

    /// <summary>
    /// Subclass of ViewCommand that allows 'View' in its own built in viewer.  
    /// </summary>
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject), AppliesToPreviewViewOnly = true)]
    public class ViewInWindowCommand : ViewCommand
    {
        // Used to indicate whether we are viewing Lifecycle Information
        private bool m_showWatermark;
        /// <summary>
        /// Defaults to true, while m_showWatermark defaults to false unless a constructor sets it.
        /// </summary>
        private bool m_showWarning = true;

        public ViewInWindowCommand() : base()
        {
        }

        public ViewInWindowCommand(Connectivity.Explorer.Document.ViewModel.View viewModel)
            : base(viewModel)
        {
        }  
            
        /// <summary>
        /// Constructor allows a boolean to display warning form.
        /// </summary>
        /// <param name="viewModel">The ViewModel (MVC)</param>
        /// <param name="showWarning">A boolean to display warning form or not</param>
        public ViewInWindowCommand(Connectivity.Explorer.Document.ViewModel.View viewModel, bool showWarning)
            : base(viewModel)
        {
            m_showWarning = showWarning;
        }

        public ViewInWindowCommand(Connectivity.Explorer.Document.ViewModel.View viewModel, bool showWarning, bool showWatermark)
            : base(viewModel)
        {
            m_showWarning = showWarning;
            m_showWatermark = showWatermark;
        }

        /// <summary>
        /// Constructor allows a boolean to display warning form.
        /// </summary>
        /// <param name="showWarning">A boolean to display warning form or not</param>
        public ViewInWindowCommand(bool showWarning)
        {
            m_showWarning = showWarning;
        }
  
        /// <summary>
        /// Constructor allows a boolean to display warning form and a boolean to display watermark image in preview
        /// </summary>
        /// <param name="showWarning">A boolean to display warning form or not</param>
        /// <param name="showWatermark">A boolean to display watermark image in preview or not</param>
        public ViewInWindowCommand(bool showWarning, bool showWatermark)
        {
            m_showWarning = showWarning;
            m_showWatermark = showWatermark;
        }

        /// <summary>
        /// Unlike the base command, a null CurrentSelectionSet is allowed here. Execute's
        /// exceptions are caught and shown.
        /// </summary>
        public override void OnExecute(ExplorerCommandContext context)
        {
            try
            {
                // Not allowed on multiple objects
                // Take advantage of the AssociatedObject attributes to prevent multiple selections.
                if ( (context.CurrentSelectionSet != null) && (context.CurrentSelectionSet.Objects.Count != 1) )
                    return;

                FileVersion fv = CommandUtils.GetSingleSelectedFileVersion(context, true);
                Execute( context, fv );
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
            }
        }

        /// <summary>
        /// Follows the same sequence as the base OnExecute but has no try/catch of its own, so
        /// exceptions reach the caller.
        /// </summary>
        public void Execute( ExplorerCommandContext context, FileVersion fv )
        {
            // If the fileVersion has a restriction placed upon it, show a messageBox explaining the viewing restriction
            if (!Connectivity.Explorer.Document.ViewModel.View.CheckForRestrictions(fv))
                return;

            if (m_viewModel == null)
                m_viewModel = new Connectivity.Explorer.Document.ViewModel.View(fv);
            else 
                m_viewModel.FileVersionToView = fv;
                
            // Ensure multi-site sync is set for the command
            VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(context, true);

            ViewFileVersion();

            VaultUtils.CommandMultiSiteSyncProvider = null;
        }

        /// <summary>
        /// Override displays message with Strings from Resource.
        /// </summary>
        public override void ViewFileVersion()
        {
            // Routes to the private two-argument overload, adding the watermark flag.
            ViewFileVersion(m_viewModel, m_showWatermark );
        }

        /// <summary>
        /// This is a private method only used by this class.
        /// Overload the ViewFileVersion method.  If the the file is a Dwf, Open it with a FileViewForm (built in viewing tool) 
        /// </summary>
        private void ViewFileVersion(Connectivity.Explorer.Document.ViewModel.View viewModel, bool showWatermark)
        {
            if ( ViewCommand.IsViewModelNull(viewModel) ) 
                return;

            // Dictionary of any attributes to report to CIP
            Dictionary<string, string> attributes = new Dictionary<string, string>();

            // Always report the extension of the file that was used for launching
            attributes.Add("File Extension", Common.Utils.Path.GetFileExtensionWithoutDot(m_viewModel.FileVersionToView.EntityName));
            // The attributes are reported in the finally block, including on the early returns
            // below.
            attributes.Add("File Classification", m_viewModel.FileVersionToView.FileClass.ToString());

            try
            {
                // When the command did not set a provider (for example, when called outside
                // Execute), one is created with a null context.
                if (VaultUtils.CommandMultiSiteSyncProvider == null)
                	VaultUtils.CommandMultiSiteSyncProvider = new MultiSiteSyncProvider(null, true);

                // The built-in window path is taken only when a viewable version exists and
                // InventorViewerOption.Setting is not AlwaysInvRo.
                var fileVersionToView = RequestWrapper.GetViewableFileVersion(viewModel.FileVersionToView);
                if (fileVersionToView != null && InventorViewerOption.Setting != Connectivity.Request.Document.Shared.Utils.InventorApplicationLocations.AlwaysInvRo)
                {
                    // In case the vizualization file was attached, report the attachments file extension too
                    attributes.Add("View File Extension", Common.Utils.Path.GetFileExtensionWithoutDot(fileVersionToView.Name));
                    // Download the file to view.
                    string downloadedFilePath;
                    try
                    {
                        string directory = Connectivity.Explorer.Document.ViewModel.View.GetTempViewerDirectory();
                        // The local name is the VersionId followed by the name, so VersionId 42
                        // and "a.dwf" give "42a.dwf" in the temp directory. The file is downloaded
                        // only when that path is a DWF, and the download replaces
                        // downloadedFilePath with its out value.
                        string localFileName = fileVersionToView.VersionId + fileVersionToView.Name;
                        downloadedFilePath = Path.Combine(directory, localFileName);
                        
                        if (FilePreviewerManager.IsDWF(downloadedFilePath))
                        {
                            Connectivity.Explorer.Document.ViewModel.View.DownloadVersionToView(fileVersionToView, out downloadedFilePath);
                        } 
                    }
                    catch (MultiSyncException)
                    {
                        // A multi-site sync failure clears the provider and returns without
                        // showing an error.
                        VaultUtils.CommandMultiSiteSyncProvider = null;
                        return;
                    }
                    catch (Exception ex)
                    {
                        Library.ShowError(ex);
                        return;
                    }
                    
                    if (FilePreviewerManager.IsDWF(downloadedFilePath))
                    {
                        // The form is shown without blocking. If its DWF viewer fails, the form is
                        // disposed and the base one-argument ViewFileVersion runs instead.
                        FileViewForm fileViewForm = new FileViewForm(viewModel.FileVersionToView.Name, downloadedFilePath, viewModel.FileVersionToView, showWatermark);

                        fileViewForm.Show();

                        if (!fileViewForm.DwfViewerSucceeded)
                        {
                            fileViewForm.Dispose();
                            ViewFileVersion(viewModel);
                        }
                    }
                    else
                    {
                        ViewFileVersion(viewModel);
                    }
                }
                else // No viz file
                {
                    try
                    {
                        // The extension is lowercased before the lookup. The viewer-option
                        // attribute is added only for an extension in either list, and for ".dwg"
                        // only when the file class is DesignVisualization. Any error in this block
                        // is ignored, so viewing still proceeds.
                        string fileExtension = System.IO.Path.GetExtension(viewModel.FileVersionToView.EntityName)?.ToLower();
                        if (!String.IsNullOrEmpty(fileExtension))
                        {
                            if (ViewUtils.InventorViewViewableFileTypes.Contains(fileExtension) || ViewUtils.InvRoExtendedViewableFileTypes.Contains(fileExtension))
                            {
                                // We exclude *.DWG as a view of the DWG may actually be a Civil Viz file which behaves differently.
                                if (fileExtension != ".dwg" || viewModel.FileVersionToView.FileClass == Autodesk.Connectivity.WebServices.FileClassification.DesignVisualization)
                                {
                                    attributes.Add("Inventor Viewer Option", InventorViewerOption.Setting);
                                }
                            }
                        }
                    }
                    catch
                    {
                        
                    }

                    ViewFileVersion(viewModel);
                }

                // Clears the provider once the view has been launched normally.
                VaultUtils.CommandMultiSiteSyncProvider = null;
                return;
            }

            catch (Exception ex)
            {
                Library.ShowError(ex);
                return;
            }
            finally
            {
                // Take notice that Viewing in Window has been executed. (No guarantee that it was successful or that View had fully completed)
                Connectivity.Common.CommonApp.Instance.Services.Get<CIPService>()
                    .RecordCommandExecutedWithAttributes("VaultClient.ViewInWindowCommand", CommandContext.Default, attributes);
            }
        }

        /// <summary>
        /// Wraps the view model's directory lookup; on failure it shows the error and returns an
        /// empty string.
        /// </summary>
        public static string GetTempViewerDirectory()
        {
            string folder;
            try
            {
                folder = Connectivity.Explorer.Document.ViewModel.View.GetTempViewerDirectory();
            }
            catch (Exception ex)
            {
                Library.ShowError(ex, Resource.unableToCreateTempDirTitle);
                folder = String.Empty;
            }

            return folder;
        }

        public override void OnUpdate(ExplorerCommandContext context, ref CommandState commandState)
        {
            // Setting Visible first keeps the command visible even when the base method sets
            // nothing, and exceptions from the base are shown rather than rethrown.
            commandState.Visible = true;

            try
            {
                base.OnUpdate(context, ref commandState);
            }
            catch (Exception ex)
            {
                Library.ShowError(ex);
                return;
            }           
        }
    }
}
