/*
 * Hosts a DwfWrapperControl that shows a visualization file, tracks unsaved changes and passes the
 * wrapper's save events on through its own events. The constructor builds the child viewer and a
 * hidden popup message bar. CreateViewer must run before saving can be observed, because it
 * attaches the save handlers only when editing is enabled. Construction or viewer creation that
 * throws clears the installed flag instead of propagating. Reading Dirty and calling SaveFile both
 * update m_fileSaved, and clicking the warning bar hands its message to a view tab provider.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


using Connectivity.Services.Document;

using Connectivity.EDMDwfWrapper;
using Connectivity.Common;

using Autodesk.DataManagement.Client.Framework.Forms;

namespace Connectivity.Explorer.Document.Controls
{
    public class DWFControl : UserControl
    {
        #region Members

        /// <summary>
        /// The hosted viewer; nearly every member below forwards to it inside a try/catch.
        /// </summary>
        DwfWrapperControl dwfWrapperControl1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Created hidden in the constructor; ShowVisualizationWarning sets its icon and text and
        /// shows or hides it.
        /// </summary>
        protected Connectivity.Common.PopupMessageBar m_popupMessageBar = null;

        /// <summary>
        /// Starts true and is only ever set to false, by a failing constructor or CreateViewer;
        /// nothing sets it back.
        /// </summary>
        private bool m_dwfViewerInstalled = true;
        /// <summary>
        /// True while no unsaved change has been seen; the Dirty getter clears it and SaveFile or
        /// the IsFileSaved setter sets it.
        /// </summary>
        private bool m_fileSaved = true;
        /// <summary>
        /// Remembered from CreateViewer; while false, the Dirty getter forces the wrapper's flag
        /// off.
        /// </summary>
        private bool m_enableEdit = false;

        /// <summary>
        /// A handler may rewrite fileName through the ref parameter, and its return value becomes
        /// the wrapper's Continue flag.
        /// </summary>
        public delegate bool BeginSaveFile(ref string fileName);
        public event BeginSaveFile OnBeginSaveFile;

        public delegate void SaveFileComplete(string fileName);
        public event SaveFileComplete OnSaveFileComplete;

        public delegate void SaveFileFailed(string fileName, int reasonCode);
        public event SaveFileFailed OnSaveFileFailed;


        /// <summary>
        /// Raised from ProcessCmdKey whenever Escape is pressed and a listener is attached.
        /// </summary>
        public event ESCInViewer escInViewer;

        #endregion

        #region Delegates

        public delegate void ESCInViewer();

        #endregion

        #region Constructor

        public DWFControl()
        {
            try
            {
                InitializeComponent();

                // Make sure the viewer does not stay on screen after the application closes
                this.HandleDestroyed += new EventHandler(DWFControl_HandleDestroyed);

                m_popupMessageBar = new Connectivity.Common.PopupMessageBar(this);
                m_popupMessageBar.Image = global::Connectivity.Explorer.Framework.FrameworkImages.GetImage(global::Connectivity.Explorer.Framework.FrameworkImages.ImageIds16.Information);
                m_popupMessageBar.Click += m_popupMessageBar_Click;
                m_popupMessageBar.Hide();
            }
            catch
            {
                // Any failure while building the control is swallowed here, so
                // IsDWFViewerInstalled then reports false.
                m_dwfViewerInstalled = false;
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }

                // The child viewer is disposed explicitly along with the designer components.
                if (dwfWrapperControl1 != null)
                    dwfWrapperControl1.Dispose();

                base.Dispose( disposing );
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWFControl));
            this.dwfWrapperControl1 = new Connectivity.EDMDwfWrapper.DwfWrapperControl();
            this.SuspendLayout();
            // 
            // dwfWrapperControl1
            // 
            dwfWrapperControl1.Dirty = false;
            resources.ApplyResources(this.dwfWrapperControl1, "dwfWrapperControl1");
            this.dwfWrapperControl1.Name = "dwfWrapperControl1";
            this.dwfWrapperControl1.SourceFile = Resource.editPropertyFileRestrictionWarning;
            this.Controls.Add(this.dwfWrapperControl1);
            // 
            // DWFControl
            // 
            this.Name = "DWFControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion

        #region Public Methods

        public void CreateViewer(bool enableEdit)
        {
            if (!this.DesignMode)
            {
                try
                {
                    m_enableEdit = enableEdit;
                    dwfWrapperControl1.CreateViewer(enableEdit);
                    // Only an editable viewer gets these handlers, so a read-only viewer never
                    // raises OnBeginSaveFile, OnSaveFileComplete or OnSaveFileFailed.
                    if (enableEdit)
                    {
                        dwfWrapperControl1.BeginSaveFile += dwfWrapperControl1_BeginSaveFile;
                        dwfWrapperControl1.SaveFileComplete += dwfWrapperControl1_SaveFileComplete;
                        dwfWrapperControl1.SaveFileFailed += dwfWrapperControl1_SaveFileFailed;
                    }
                }
                catch (Exception)
                {
                    // m_enableEdit keeps the value set above even when creating the viewer fails.
                    this.m_dwfViewerInstalled = false;
                }
            }
        }

        public bool IsDWFViewerInstalled
        {
            get
            {
                return this.m_dwfViewerInstalled;
            }
        }

        public bool Dirty
        {
            get
            {
                try
                {
                    // A read-only viewer has its wrapper flag cleared on every read, so it never
                    // reports changes.
                    if (!m_enableEdit)
                    {
                        dwfWrapperControl1.Dirty = false;
                    }
                    // set the boolean indicating whether there are unsaved changes
                    if (dwfWrapperControl1.Dirty)
                        m_fileSaved = false;

                    // Once a read sees changes, m_fileSaved stays false until SaveFile succeeds or
                    // IsFileSaved is set.
                    return dwfWrapperControl1.Dirty;
                }
                catch (Exception)
                {
                    // A wrapper that throws is reported as having no changes.
                    return false;
                }
            }
            set
            {
                try
                {
                    // Failures while setting the flag are ignored.
                    dwfWrapperControl1.Dirty = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsFileSaved
        {
            get
            {
                return m_fileSaved;
            }
            set
            {
                m_fileSaved = value;
            }
        }
        public void SaveFile()
        {
            try
            {
                // Dirty is read again after the save: if the wrapper still reports changes, the
                // getter leaves m_fileSaved false, so a silent failure is not recorded as saved.
                dwfWrapperControl1.Save(false, "");

                // check if file was really saved instead of failing silently
                if (!Dirty)
                    m_fileSaved = true;
            }
            catch (System.Exception)
            {
            }
        }

        public void SetSourceFile(string visualizationFilePath, FileVersion vizFileParentVersionForWarningChecks)
        {
            // Returns early only when both the new path and the current source are null or empty;
            // an empty new path with a current source still reaches the assignment below.
            try
            {

                // if we do not have a visualization file selected & no visualizer attached to this document
                // then return.
                if (StringUtils.IsNullOrEmpty(visualizationFilePath) && StringUtils.IsNullOrEmpty(this.dwfWrapperControl1.SourceFile))
                    return;

                // A null version skips the warning check and leaves any bar that is already shown
                // as it is.
                if (vizFileParentVersionForWarningChecks != null)
                {
                    bool bIsMessage = false;
                    // CheckFileForWarnings supplies the text and whether it is a plain message;
                    // empty text hides the bar.
                    ShowVisualizationWarning(ViewModel.View.CheckFileForWarnings(vizFileParentVersionForWarningChecks, out bIsMessage), bIsMessage);
                }
                dwfWrapperControl1.SourceFile = visualizationFilePath;
            }
            catch (Exception)
            {
            }
        }

        public string SourceFile
        {
            get
            {
                // Returns an empty string when the wrapper throws.
                string sourceFile = string.Empty;
                try
                {
                    sourceFile = this.dwfWrapperControl1.SourceFile;
                }
                catch (Exception)
                {
                }
                return sourceFile;
            }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Bridges the wrapper's event arguments to the ref-based delegate: copies FileName out,
        /// lets the subscriber rewrite it, then writes it back and sets Continue. With no
        /// subscriber, e is left unchanged.
        /// </summary>
        private void dwfWrapperControl1_BeginSaveFile(object sender, BeginSaveFileEventArgs e)
        {
            string fileName = e.FileName;
            if (OnBeginSaveFile != null)
            {
                e.Continue = OnBeginSaveFile(ref fileName);
                e.FileName = fileName;
            }
        }

        private void dwfWrapperControl1_SaveFileComplete(object sender, SaveFileCompleteEventArgs e)
        {
            if (OnSaveFileComplete != null)
            {
                OnSaveFileComplete(e.FileName);
            }
        }

        private void dwfWrapperControl1_SaveFileFailed(object sender, SaveFileFailedEventArgs e)
        {
            if (OnSaveFileFailed != null)
            {
                // The wrapper's reason code is passed through unchanged.
                OnSaveFileFailed(e.FileName, e.ReasonCode);
            }
        }

        #endregion

        #region visualization warnings

        /// <summary>
        /// Used only to marshal ShowVisualizationWarning onto the control's thread.
        /// </summary>
        delegate void ShowVisualizationWarningDelete(string warningMessage, bool bIsMessage);


        /// <summary>
        /// Shows visualization warning if it cannot launch the visualization file
        /// </summary>
        public void ShowVisualizationWarning(string warningMessage, bool bIsMessage)
        {
            // Called from another thread, the method re-enters itself through Invoke and returns,
            // so the bar is only touched on the UI thread.
            if (InvokeRequired)
            {
                Invoke(new ShowVisualizationWarningDelete(ShowVisualizationWarning), new object[] { warningMessage, bIsMessage });
                return;
            }

            // if the warning is not null or empty, show the warning dialog
            if (!StringUtils.IsNullOrEmpty(warningMessage))
            {
                // hide the restriction icon for messages
                if (bIsMessage)
                {
                    // Plain messages show no icon, while warnings get the Information icon.
                    m_popupMessageBar.Image = null;
                }
                else
                {
                    m_popupMessageBar.Image = global::Connectivity.Explorer.Framework.FrameworkImages.GetImage(global::Connectivity.Explorer.Framework.FrameworkImages.ImageIds16.Information);
                }
                m_popupMessageBar.Message = warningMessage;
                m_popupMessageBar.Visible = true;
                m_popupMessageBar.Show();
            }
            else
            {
                // Empty text hides the bar if it is showing; the null check covers a constructor
                // that failed before the bar was created.
                if (m_popupMessageBar != null && m_popupMessageBar.Visible)
                {
                    m_popupMessageBar.Hide();
                }
            }
        }

        #endregion

        // Process the ESC key and notify the listeners of the viewer.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Listeners are notified, but the key still goes to the base class for normal
            // processing.
            if (keyData == Keys.Escape && escInViewer != null)
            {
                escInViewer();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Occurs when user clicks the FileRestriction message.
        /// </summary>
        private void m_popupMessageBar_Click(object sender, EventArgs e)
        {
            // The provider is looked up on every click, and a null provider makes the click do
            // nothing.
            var service = CommonApp.Instance.Services.Get<Explorer.Document.IViewTabProviderService>();
            var provider = service.Provider;
            if (provider != null)
            {
                provider.ShowNewRelationsDialog(m_popupMessageBar.Message);
            }
        }
        /// <summary>
        /// Clears the wrapper's Dirty flag as the handle is destroyed and ignores any error from
        /// it.
        /// </summary>
        void DWFControl_HandleDestroyed(object sender, EventArgs e)
        {
            try
            {
                dwfWrapperControl1.Dirty = false;
            }
            catch
            {

            }
        }
    }
}
