using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using System.ComponentModel;
using System.Windows.Forms;

using Connectivity.Services.Document;

using Autodesk.DataManagement.Client.Framework.Forms;

using Connectivity.Explorer.Document;


namespace Connectivity.Explorer.Document.Controls
{
    /// <summary>
    /// Before the viewer saves, asks the user for a name, and a folder when none is set. After the
    /// local save, it adds the file to that vault folder.
    /// </summary>
    public class DWFMarkupControl : DWFControl
    {
        #region members

        private Container components = null;

        /// <summary>
        /// Destination for the next completed save. It is set in OnBeginSaveFile to the markup
        /// folder, the root, or the folder chosen in the dialog.
        /// </summary>
        private Folder m_vaultFolder = null;

        /// <summary>
        /// Receives the viewer's proposed full path and returns the path to propose instead. The
        /// result should contain a dot, because the dialog's initial text is cut at the last one.
        /// </summary>
        public delegate string GenerateFileName(string fileName);
        GenerateFileName m_fileNameGenerator = null;

        /// <summary>
        /// Sent as the comment when the markup is added to the vault.
        /// </summary>
        private string m_comment = string.Empty;

        /// <summary>
        /// Set Vault folder where the markup should be added.
        /// </summary>
        private Folder m_markupFolder = null;

        #endregion

        #region delegates, events

        /// <summary>
        /// Raised only after the vault add succeeds, with the file it returned.
        /// </summary>
        public delegate void FileAddedToVault(Connectivity.Services.Document.File vaultFile);
        public event FileAddedToVault OnFileAddedToVault;

        #endregion

        #region constructor / disposer

        public DWFMarkupControl()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null ) {
                components.Dispose();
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DWFMarkupControl));
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "DWFMarkupControl";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));

            // Hook-in to the stuff
            base.OnBeginSaveFile += DWFMarkupControl_OnBeginSaveFile;
            base.OnSaveFileComplete += DWFMarkupControl_OnSaveFileComplete;
            base.OnSaveFileFailed += DWFMarkupControl_OnSaveFileFailed;
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Returning false cancels the viewer's save. On acceptance, fullFileName keeps its
        /// directory and its last segment becomes the name the user chose.
        /// </summary>
        private bool DWFMarkupControl_OnBeginSaveFile(ref string fullFileName)
        {
            bool saveable = false;

            // if the file contents are not dirty, don't perform save
            if (this.Dirty)
            {
                List<Filter> filters = new List<Filter>();
                Filter cFilterDWF = new Filter(Resource.IDS_AttachDWFText, Resource.IDS_AttachDWFFilter, ".dwf");
                Filter cFilterDWFX = new Filter(Resource.IDS_AttachDWFxText, Resource.IDS_AttachDWFxFilter, ".dwfx");

                // if the markup is currently dwf... default to the dwf extension
                if (Connectivity.Common.Utils.Path.HasExtension(fullFileName, ".dwf"))
                {
                    // The first filter is the dialog's default, so the current extension comes
                    // first. A .dwf path lists DWF then DWFx; anything else lists DWFx first.
                    filters.Add(cFilterDWF);
                    filters.Add(cFilterDWFX);
                }
                else
                {
                    filters.Add(cFilterDWFX);
                    filters.Add(cFilterDWF);
                }


                // if we we did not receive a folder for the markup, we prompt user for the folder location
                if (m_markupFolder != null)
                {
                    // A set markup folder fixes the destination: navigation is disabled, and a
                    // cloaked folder stops the save with an error instead of falling back to root.
                    m_vaultFolder = m_markupFolder;
                    if (!m_vaultFolder.Cloaked)
                    {
                        // the generator generates a file name like:
                        //     Pump Drawing.dwf
                        if (m_fileNameGenerator != null)
                        {
                            fullFileName = m_fileNameGenerator(fullFileName);
                        }

                        // Get the initial file name from full file name.
                        string initialText = fullFileName;
                        // Example: "C:\Temp\Pump Drawing.dwf" gives "Pump Drawing.dwf", then "Pump
                        // Drawing" as initial text. A path without a separator yields index -1 + 1
                        // = 0, so the whole string is kept.
                        string filename = initialText.Substring(initialText.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        filename = filename.Remove(filename.LastIndexOf("."));

                        // Create the dialog settings and open the Select Vault Folders Dialog.
                        SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings()
                        {
                            DialogMode = SelectVaultEntityWrapper.Settings.Mode.Save,
                            Title = Resource.IDS_SAVEASDIALOGTITLE,
                            FilterList = filters,
                            CurrentFolder = m_vaultFolder,
                            InitialText = filename,
                            CanNavigate = false,
                            DisplayRestrictionsFormAction = new System.Action<ArrayList>(DuplicateFileUtil.DisplayRestrictionsForm),
                            Multiselect = false,
                            PersistenceKey = "DWFMarkupControl"
                        };
                        SelectVaultEntityWrapper wrapper = new SelectVaultEntityWrapper();
                        SelectVaultEntityWrapper.Results results = wrapper.SelectVaultFiles(settings);

                        // if the user did not cancel the dialog, continue onto the save process!
                        if (!results.Cancelled)
                        {
                            // store full file name
                            fullFileName = fullFileName.Replace(fullFileName.Substring(fullFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1), results.SelectedFileName);
                            // The markup folder stays the destination; only the chosen name is
                            // taken from the dialog.
                            saveable = true;
                        }
                    }
                    else
                    {
                        Library.ShowError(Resource.MarkupFolderIsInaccessible, Resource.cloakedFolder);
                    }
                }
                else
                {
                    // we assume that the parent folder is root since we do not have a user selected binding folder.
                    m_vaultFolder = RequestWrapper.GetRootFolderRequestWrapper();

                    // the generator generates a file name like:
                    //     Pump Drawing.dwf
                    if (m_fileNameGenerator != null)
                    {
                        fullFileName = m_fileNameGenerator(fullFileName);
                    }

                    // Get the initial file name from full file name.
                    string initialText = fullFileName;
                    string filename = initialText.Substring(initialText.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    filename = filename.Remove(filename.LastIndexOf("."));

                    // Create the dialog settings and open the Select Vault Folders Dialog.
                    SelectVaultEntityWrapper.Settings settings = new SelectVaultEntityWrapper.Settings()
                    {
                        DialogMode = SelectVaultEntityWrapper.Settings.Mode.Save,
                        Title = Resource.IDS_SAVEASDIALOGTITLE,
                        FilterList = filters,
                        CurrentFolder = m_vaultFolder,
                        DisplayRestrictionsFormAction = new System.Action<ArrayList>(DuplicateFileUtil.DisplayRestrictionsForm),
                        InitialText = filename,
                        Multiselect = false,
                        PersistenceKey = "DWFMarkupControl"
                    };
                    // Without a markup folder the dialog starts at root and may navigate; the
                    // folder it ends in becomes the destination.
                    SelectVaultEntityWrapper wrapper = new SelectVaultEntityWrapper();
                    SelectVaultEntityWrapper.Results results = wrapper.SelectVaultFiles(settings);

                    // if the user did not cancel the dialog, continue onto the save process!
                    if (!results.Cancelled)
                    {
                        // save in vault folder the user-selected vault folder
                        m_vaultFolder = results.CurrentFolder;

                        // store full file name
                        fullFileName = fullFileName.Replace(fullFileName.Substring(fullFileName.LastIndexOf(Path.DirectorySeparatorChar) + 1), results.SelectedFileName);
                        saveable = true;
                    }
                }
            }
            else
            {
                // Nothing changed, so the viewer's save is cancelled after the prompt.
                System.Windows.Forms.MessageBox.Show(Resource.fileNotModifiedPrompt, Resource.fileNotModifiedTitle);
            }
            return (saveable);
        }


        /// <summary>
        /// Runs after the viewer has written the file locally. With no destination folder nothing
        /// is added and IsFileSaved is untouched.
        /// </summary>
        private void DWFMarkupControl_OnSaveFileComplete(string fileName)
        {
            try
            {
                if (m_vaultFolder != null)
                {
                    // Uploads the local file with the check-in comment; the returned file is what
                    // OnFileAddedToVault receives.
                    Connectivity.Services.Document.File mktFile = RequestWrapper.AddFileRequestWrapper(m_vaultFolder, fileName, m_comment, null, null, Autodesk.Connectivity.WebServices.FileClassification.None, false);
                    // Set before raising the event so handlers already see the saved state.
                    IsFileSaved = true;

                    if (OnFileAddedToVault != null)
                    {
                        OnFileAddedToVault(mktFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // handle duplicate file restriction errors
                if (Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetErrorCode(ex).Equals("1008"))
                {
                    // Only the last path segment is shown, e.g. "Pump Drawing.dwf".
                    string filename = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);

                    ArrayList restrictionPairs = new ArrayList();
                    string message = string.Format(Resource.addFilesDuplicateFileFound, filename);
                    restrictionPairs.Add(new Explorer.Framework.RestrictionsDialog.RestrictionReasonPair(filename, message));

                    using (Explorer.Framework.RestrictionsDialog dlg = new Explorer.Framework.RestrictionsDialog(restrictionPairs) { ItemsDisplay = false })
                    {
                        string mainMessage = Resource.addFilesRestrictionTitle;
                        string subMessage = string.Format(Resource.addFilesRestrictionInfo, filename);
                        string listingHeaderText = Resource.addFilesRestrictionListing;
                        dlg.SetMessagesExplicit(mainMessage, subMessage, string.Empty, listingHeaderText);
                        dlg.ShowDialog();
                    }
                }
                else
                {
                    Library.ShowError(ex, null);
                }
                // TFS 6477707: Make sure the 'Dirty' flag is kept
                Dirty = true;
                // Both flags are restored on any failure, so a later close or save still treats
                // the markup as unsaved.
                IsFileSaved = false;
            }
        }

        /// <summary>
        /// An error is shown only while changes are pending; the reason code is not used. Read-only
        /// viewers never show it, because Dirty reads false there.
        /// </summary>
        private void DWFMarkupControl_OnSaveFileFailed(string fileName, int reasonCode)
        {
            if (Dirty)
            {
                Library.ShowError(Resource.saveMarkupFailed, Resource.saveMarkupFailedTitle);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Sets the internal file naming generator to combined provided custom file name with
        /// the name of the visualization file decorated with _showing
        /// </summary>
        public DWFMarkupControl.GenerateFileName FileNameGenerator
        {
            // Write-only. Without a generator the viewer's proposed name is used as is.
            set
            {
                m_fileNameGenerator = value;
            }
        }

        /// <summary>
        /// Read when the vault add runs, so a change made before the save completes still applies.
        /// </summary>
        public string CheckInComment
        {
            get
            {
                return m_comment;
            }
            set
            {
                m_comment = value;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Sets the Vault folder where the markup will be saved to.
        /// </summary>
        public void SetMarkupFolder(Folder markupFolder)
        {
            // Null sends the next save to root with a navigable dialog. The folder applies from
            // the next OnBeginSaveFile.
            m_markupFolder = markupFolder;
        }

        #endregion

    }
}
