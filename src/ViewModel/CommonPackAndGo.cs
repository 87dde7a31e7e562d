using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Enums;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.LinkHelpers;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;

using Connectivity.Explorer.Document;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Document.ViewModel;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Controls;
using System.Collections.Concurrent;

using Autodesk.Connectivity.JobProcessor.Extensibility;
using Connectivity.Services.Document;
using Connectivity.Request.Document.Currency.ExtensionHandler;

using File = Connectivity.Services.Document.File;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// For PackAndGo base class which contains all common methods used by PackAndGo dialog and other tools.
    /// </summary>
    public abstract class CommonPackAndGo : IPackAndGo
    {


        // the specified folder path where we need to perform pack and go 
        private string m_folderPath = string.Empty;

		/// <summary>
		/// To get the IsRevisionSupported is got from the NavFolder.
		/// </summary>
		public bool IsRevisionSupported
		{
			// This is read from the subclass on every access and is never cached.
			get { return GetRevisionSupported(); }
		}

		/// <summary>
		/// Gets and sets the ContextPath for PackAndGo
		/// </summary>
        public string ContextPath
		{
			get { return m_folderPath; }
			set { m_folderPath = value; }
		}

        /// <summary>
        /// Name of the package being viewed in the package contents, the display is templatized by package type. 
        /// </summary>
        public abstract string DisplayTitle
        {
            get;
        }

        /// <summary>
        /// Name of affected file in the To Get section of the dialog.  The display is templatized by package Type.
        /// </summary>
        public abstract string ToGetText
        {
            get;
        }

        /// <summary>
        /// Returns true if the Settings button is visible on the GUI
        /// </summary>
        public abstract bool IsSettingsButtonVisible
        {
            get;
        }

        /// <summary>
        /// Shows or hides the Include Parents checkbox.
        /// </summary>
        public bool IsIncludeParentsButtonVisible
        {
            get
            {
                // The Include Parents option is always hidden for every pack-and-go type built on
                // this class.
                return false;
            }
        }

        /// <summary>
        /// Determines the visibility of the Include Dependents checkbox.
        /// </summary>
        public abstract bool IsIncludeDependentsButtonVisible
        {
            get;
        }

        /// <summary>
        /// Returns if revisions are supported for a command.
        /// </summary>
        /// <returns></returns>
        protected abstract bool GetRevisionSupported();

        /// <summary>
        /// Get the dependents for a particular command
        /// </summary>
        public abstract void GetDependents(  bool getLatest,
                                             bool releasedBiased,
                                             bool isRevisionSupported,
                                             RelationshipConfiguration relationshipConfig,
                                             out List<PluginOperationNode> unfilteredList,
                                             out List<PluginOperationNode> filteredList,
                                             out List<PluginOperationNode> projectFile);

        /// <summary>
        /// Defines the headers before the To Get list for the given command.
        /// By default the multiple package name is returned when several items are selected,
        /// otherwise the list is empty.
        /// </summary>
        public virtual List<string> ToGetContents()
        {
            // Only the multiple-package header is added, and only when several items are selected.
            List<string> contents = new List<string>();
            if (IsMultiSelected)
            {
                contents.Add(Resource.MultiplePackageName);
            }
            return contents;
        }

        /// <summary>
        /// Returns the SettingsButtonClicked method associated with this command for
        /// adding to a Settings button click event.
        /// </summary>
        public abstract SettingsButtonClickedDelegate GetSettingsButtonClickedMethod();

        /// <summary>
        /// Returns the ToGetValueChanged delegate for adding to the ValueChanged event
        /// of the ToGet Dropdown.
        /// </summary>
        public abstract ToGetValueChangedDelegate GetToGetValueChangedMethod();

        /// <summary>
        /// Get the project file for the given file.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public abstract File GetProjectForFile(File file);

        /// <summary>
        /// Return the values as per defaults
        /// </summary>
		public virtual string DefaultPackageName
		{
			get { return Resource.MultiplePackageName; }
		}

        /// <summary>
        /// The settings selected by the user on settings/options button of the dialog.
        /// </summary>
		public RelationshipConfiguration CurrentRelationshipConfig
        {
			get;
			set;
		}

        /// <summary>
        /// Keeps track of the package type
        /// </summary>
		public PackageEnum PackageType
        {
			get;
			set;
		}

        /// <summary>
        /// To check whether the selection is multi selection
        /// </summary>
        public bool IsMultiSelected
        {
            get;
            set;
        }

        /// <summary>
        /// List of context paths
        /// </summary>
        public List<string> ContextPaths
        {
            get;
            set;
        }

        /// <summary>
        /// To get the project files
        /// </summary>
        public List<PluginOperationNode> ProjectFiles
        {
            get;
            set;
        }

        /// <summary>
        /// To get the virtual path of the project files
        /// </summary>
        public List<string> ProjectFileVirtualPaths
        {
            get;
            set;
        }

        /// <summary>
        /// To get the local paths of the project files
        /// </summary>
        public List<string> ProjectFileLocalPaths
        {
            get;
            set;
        }

        /// <summary>
        /// The list of files that need to be PackAndGo'd before filtering based on options or preferences.
        /// </summary>
        public List<PluginOperationNode> UnFilteredOpNodes
        {
            get;
            set;
        }

        /// <summary>
        /// This enum can have one of three values standard, alternatebackground or DerivativesOnly.
        /// </summary>
        public VisualizationFilterEnum VisualizationFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Depending on the PackAndGo GUI the packed object can be PackAndGoDependencies (file with dependencies) or a View Representation (just the file).
        /// </summary>
        public PackedObjectType PackedObjectType
        {
            get;
            set;
        }

        /// <summary>
        /// defile the number used as the default of "To Get" drop-down box.
        /// </summary>
        /// <returns>0: select pdf if not empty; 1:nothing selected; 2:select all content/</returns>
        public virtual int CaculateDefaultSelectedIndex()
        {
            // The value -1 means no default is chosen here; subclasses override this to pick an
            // index.
            return -1;
        }

        /// <summary>
        /// Hook function called prior to showing the pack and go dialog.  Handlers implementing this function can do whatever is needed
        /// before the dialog is displayed to the user.
        /// </summary>
        public virtual void PreProcess()
        {

        }

        /// <summary>
        /// This function creates a single vdf file entity for the selected documents and passes it off to the PackAndGo dialog.
        /// </summary>
        /// <param name="settings">This arguments describe the settings to be used in order to create/control the PackAndGo dialog</param>
		public virtual void ConfigureVaultFileHierarchy(PackAndGoSettings settings)
        {
		}

        /// <summary> 
        /// Performs the logic of saving the include part dependents option  
        /// </summary>
        /// <param name="includeDependentsOptions"> defines whether the includedependents must present or not</param>
        public virtual void SaveIncludeDependentsOptions(bool includeDependentsOptions)
        {

        }

        /// <summary>
        /// This function will do the merge of all the selectedFileRecords(which should be derivative files) into a single file(OutputFileName).
        /// </summary>
        /// <param name="ehiList"></param>
        /// <param name="outputFileName"></param>
        /// <param name="noVisualizationFilesSelectedForPackAndGo"></param>
        /// <param name="mergeDWFFilesException"></param>
        /// <returns>bool success/failure of the operation</returns>
        public bool MergeVisualizationFiles(List<EnhancedHierarchyItem> ehiList, string outputFileName, out bool noVisualizationFilesSelectedForPackAndGo, out Exception mergeDWFFilesException)
        {
            // Both out flags are reset first, so a caller can read them on every return path,
            // including the early false return.
            noVisualizationFilesSelectedForPackAndGo = false;
            mergeDWFFilesException = null;
			// A null or empty list returns false without setting
			// noVisualizationFilesSelectedForPackAndGo and without deleting any local copies.
			if (ehiList == null || ehiList.Count <= 0)
                return false;

			// Every input file shares the one watermark object, whose text is empty and whose
			// position and size are fixed.
			List<DWFInputFile> dwfInputFileList = new List<DWFInputFile>();
            // Setup the watermark input
            WMParameters watermarkParameters = new WMParameters();
            watermarkParameters.m_waterMarkText = string.Empty;
            watermarkParameters.m_position = DWFMerger.DWFWatermark.Location.LocationMiddleCenter;
            watermarkParameters.m_size = DWFMerger.DWFWatermark.Size.SizeSmall;

            bool successfullyMerged = true;
            foreach (EnhancedHierarchyItem item in ehiList)
            {
                // An item counts as a visualization file if either its file class or its name's
                // extension says so; all other items are left out of the merge.
                if (item.FileVersion.FileClass == FileClassification.DesignVisualization || Connectivity.Common.Utilities.CheckForVisualizationFileExtension(item.File.Name))
                {
                    string localFilename = item.LocalPath;
                    dwfInputFileList.Add(new DWFInputFile(localFilename, watermarkParameters));
                }
            }
            // With no visualization inputs the merge is never attempted, and the out flag tells
            // the caller why the result is false.
            if (dwfInputFileList.Count > 0)
            {
                try
                {
                    // Any exception from the merge is caught and handed back through the out
                    // parameter instead of being rethrown, so the cleanup below still runs.
                    RequestWrapper.MergeDWFFilesRequestWrapper(dwfInputFileList, outputFileName, false);
                }
                catch (Exception ex)
                {
                    successfullyMerged = false;
                    mergeDWFFilesException = ex;
                }
            }
            else
            {
                successfullyMerged = false;
                noVisualizationFilesSelectedForPackAndGo = true;
            }

            //cleaning up intermediate files
            foreach (EnhancedHierarchyItem item in ehiList)
            {
                // Cleanup covers every item, including those left out of the merge. A failed
                // delete is ignored so that one locked file does not stop the others or change the
                // result.
                try
                {
                    RequestWrapper.DeleteLocalFileRequestWrapper(new FileInfo(item.LocalPath));
                }
                catch
                {
                }
            }

            // True only when at least one visualization file was found and the merge call did not
            // throw.
            return successfullyMerged;
        }

        /// <summary>
        /// This function creates a zip file and deposits it at into the zipFileFullPath.
        /// </summary>
        /// <param name="selectedFileRecords"></param>
        /// <param name="zipFileFullPath"></param>
        /// <param name="transmitReportPath"></param>
        /// <param name="tempDir">can be null</param>
        /// <returns>FileInfo (Obj) FileInfo of the newly created zip file or null if failed</returns>
        public FileInfo CreateZipFile(List<EnhancedHierarchyItem> selectedFileRecords, string zipFileFullPath, string transmitReportPath, DirectoryInfo tempDir)
        {
            // A null path, a null list or an empty list returns null, and no temporary directory
            // is created.
            if ((zipFileFullPath == null) || (selectedFileRecords == null) || (0 >= selectedFileRecords.Count))
                return null;

            // The capacity leaves room for one extra entry, the optional transmit report.
            List<Connectivity.Request.Common.Request.ZipFile.CreateZipFile.ZipFileEntry> zipFileEntries = new List<Connectivity.Request.Common.Request.ZipFile.CreateZipFile.ZipFileEntry>(selectedFileRecords.Count + 1);

            // With no temporary directory given, a fresh uniquely named one is requested. Item
            // paths outside it then keep their full local path as the entry name.
            if (tempDir == null)
            {
                tempDir = RequestWrapper.GetTemporaryDirectoryRequestWrapper(Guid.NewGuid().ToString());
            }

            foreach (EnhancedHierarchyItem file in selectedFileRecords)
            {
                //add file to the zip with exact copy of the virtual path
                string zipEntryName = file.LocalPath.Replace(tempDir.FullName, String.Empty);
                // Removing the temporary root and the leading separator keeps the folder layout
                // relative to that root. For example, a root of C:\t and a file at C:\t\A\b.ipt
                // give the entry name A\b.ipt.
                zipEntryName = zipEntryName.TrimStart(Path.DirectorySeparatorChar);
                Connectivity.Request.Common.Request.ZipFile.CreateZipFile.ZipFileEntry zipEntry = new Connectivity.Request.Common.Request.ZipFile.CreateZipFile.ZipFileEntry(file.LocalPath, zipEntryName);
                zipFileEntries.Add(zipEntry);
            }

            // The report is added only when a non-empty path is given, and its entry name is built
            // the same way as the file entries.
            if ((transmitReportPath != null) && (transmitReportPath.Length > 0))
            {
                //add transmit report to the zip file
                string zipEntryName = transmitReportPath.Replace(tempDir.FullName, String.Empty);
                zipEntryName = zipEntryName.TrimStart(Path.DirectorySeparatorChar);
                Connectivity.Request.Common.Request.ZipFile.CreateZipFile.ZipFileEntry zipEntryTxt = new Connectivity.Request.Common.Request.ZipFile.CreateZipFile.ZipFileEntry(transmitReportPath, zipEntryName);
                zipFileEntries.Add(zipEntryTxt);
            }

            return RequestWrapper.CreateZipFileRequestWrapper(zipFileFullPath, zipFileEntries);
        }

        /// <summary>
        /// This function deletes local copies of files and transmit report after PackAndGo.
        /// </summary>
        /// <param name="selectedFileRecords"></param>
        /// <param name="transmitReportPath"></param>
        public void DeleteLocalFiles(List<EnhancedHierarchyItem> selectedFileRecords, string transmitReportPath)
        {
            // Deletes are not wrapped here, so a failure on one file stops the rest, including the
            // report delete.
            if (selectedFileRecords != null && selectedFileRecords.Count > 0)
            {
                foreach (EnhancedHierarchyItem file in selectedFileRecords)
                {
                    RequestWrapper.DeleteLocalFileRequestWrapper(new FileInfo(file.LocalPath));
                }
            }
            if (transmitReportPath != null && transmitReportPath.Length > 0)
            {
                RequestWrapper.DeleteLocalFileRequestWrapper(new FileInfo(transmitReportPath));
            }
        }

    }//end-of-class CommonPackAndGo

}
