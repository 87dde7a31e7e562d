/*
 * Sets up pack-and-go for one or more selected file versions and gathers the files to pack. The
 * constructor stores the selection and loads the stored relationship and visualization
 * preferences. The dialog title, the package name and the "to get" combo entries are built from
 * that selection, and OnToGetValueChanged swaps the single selected version for the one chosen in
 * the combo. GetDependents expands each selected version through RequestWrapper and merges the
 * results without repeats. It then gives the selected files their virtual paths in
 * RemoveSelectedSharedFiles and narrows the list with the static FilterList, which
 * PackAndGoLabelImpl also calls. CurrentRelationshipConfig and VisualizationFilter are shared
 * state, read and written by the settings dialog, the preference store and GetDependents.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Linq;
    using System.IO;
    using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
    using Connectivity.Request.Document.Currency.ExtensionHandler;
    using Connectivity.Services.Document;
    using Connectivity.Services.Job;
    using FileClassification = Autodesk.Connectivity.WebServices.FileClassification;
    using Connectivity.Request.Document.Currency;
    using Connectivity.Application.VaultBase;
    using Connectivity.Common.Utils;
    using Connectivity.ClientShared.Doc.API.Foundation;
    using Path = System.IO.Path;


    public class PackAndGoFileVersionImpl : CommonPackAndGo
    {
        /// <summary>
        /// Both preferences are kept under this one category, and the visualization choice is
        /// stored as an int under the key below.
        /// </summary>
        private const string PREFERENCE_CATEGORY = "PackAndGoMainCategory";
        private const string PREFERENCE_VISUALIZATION_RADIO = "PackAndGoSettingVisualization";
        public PackAndGoFileVersionImpl(List<FileVersion> fileVersionList, PackAndGoContext packAndGoContext, bool isRevisionSupported)
        {
            FileVersionList = fileVersionList;
            IsMultiSelected = fileVersionList.Count > 1;
            PackAndGoContext = packAndGoContext;
            IsRevisionSupported = isRevisionSupported;
            // The stored int is turned back into the enum with Enum.ToObject, and the current
            // VisualizationFilter is passed into the lookup.
            VisualizationFilter = (VisualizationFilterEnum)Enum.ToObject(typeof(VisualizationFilterEnum), GetPreferenceVisualization());
            // A fresh configuration has to exist first, because GetPreferenceFileOption hands
            // CurrentRelationshipConfig to the preference lookup.
            CurrentRelationshipConfig = new RelationshipConfiguration();
            CurrentRelationshipConfig = GetPreferenceFileOption();
        }
        
        /// <summary>
        /// Entry 0 is the version that the single-selection members read and that
        /// OnToGetValueChanged replaces. The list must not be empty, since several members index it
        /// directly.
        /// </summary>
        private List<FileVersion> FileVersionList { get; set; }

        public override Connectivity.Services.Document.File GetProjectForFile(Connectivity.Services.Document.File file)
        {
            return RequestWrapper.GetProjectForFileRequestWrapper(PackAndGoContext, file);
        }
        public override void PreProcess()
        {
            // The three lists are walked in step by index, so both path lists need at least as
            // many entries as ProjectFiles.
            for (int i = 0; i < ProjectFiles.Count; i++)
            {
                RequestWrapper.PreProcessRequestWrapper(PackAndGoContext, ProjectFiles[i].FileVersion, ProjectFileVirtualPaths[i], ProjectFileLocalPaths[i]);
            }
        }

        public override void GetDependents(bool getLatest, bool releasedBiased, bool isRevisionSupported, RelationshipConfiguration relationshipConfig, out List<PluginOperationNode> unfilteredList, out List<PluginOperationNode> filteredList, out List<PluginOperationNode> projectFiles)
        {
            unfilteredList = new List<PluginOperationNode>();
            filteredList = new List<PluginOperationNode>();
            projectFiles = new List<PluginOperationNode>();
            foreach (FileVersion fileVersion in FileVersionList)
            {
                // For plain file-version packing, each file's own lifecycle state replaces the
                // caller's releasedBiased value: a consumable version is expanded released-biased
                // and any other is not.
                if (this.PackedObjectType == PackedObjectType.FileVersion)
                {
                    releasedBiased = fileVersion.LifecycleInfo.IsConsumable;
                }
                List<PluginOperationNode> list = null;
                PluginOperationNode projectPluginOperationNode = null;
                RequestWrapper.GetDependentsRequestWrapper(
                    this.PackAndGoContext, 
                    fileVersion, 
                    getLatest, 
                    releasedBiased, 
                    isRevisionSupported, 
                    relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeRelatedDocs), 
                    relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeParents),
                    relationshipConfig.RelationshipOptions.Test(RelationshipOptions.RecurseParents),
                    relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeDependents),
                    relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeAttachments),
                    out list, out projectPluginOperationNode);

                foreach (PluginOperationNode node in list)
                {
                    // A dependent shared by several selected files is kept once; Contains relies
                    // on how PluginOperationNode defines equality.
                    if (!unfilteredList.Contains(node))
                    {
                        unfilteredList.Add(node);
                    }
                }
                if ((projectPluginOperationNode != null) && !projectFiles.Contains(projectPluginOperationNode))
                {
                    projectFiles.Add(projectPluginOperationNode);
                }
            }
            bool includeLibraryFiles = relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeLibraryFiles);
            // Runs before filtering so the selected files already carry their new virtual paths
            // when FilterList sees them.
            unfilteredList = RemoveSelectedSharedFiles(unfilteredList);
            filteredList = FilterList(unfilteredList, FileVersionList, VisualizationFilter, PackageType, includeLibraryFiles);
            // Keeps the options just used, so that SaveIncludeDependentsOptions changes this same
            // configuration.
            CurrentRelationshipConfig = relationshipConfig;
        }

        public bool IsRevisionSupported
        {
            get;
            private set;
        }

        protected override bool GetRevisionSupported()
        {
            return IsRevisionSupported;
        }

        public PackAndGoContext PackAndGoContext
        {
            get;
            private set;
        }

        public override string DisplayTitle
        {
            get
            {
                if (IsMultiSelected)
                {
                    return String.Format(Resource.packTitle, Resource.GetCheckoutDialog_MultipleFiles);
                }
                else
                {
                    return String.Format(Resource.packTitle, this.FileVersionList[0].Name);
                }
            }
        }

        public override string ToGetText
        {
            get
            {
                if (IsRevisionSupported)
                {
                    return Resource.packRevisionToGet;
                }
                return Resource.packVersionsToGet;
            }
        }

        public override string DefaultPackageName
        {
            get
            {
                if (IsMultiSelected)
                {
                    return base.DefaultPackageName;
                }
                else
                {
                    FileVersion fileVersion = this.FileVersionList[0];
                    string name = fileVersion.Name;
                    // A file counts as a visualization file only if it has a visualization
                    // extension and the DesignVisualization class. Such a file has its extension
                    // stripped twice, so "x.y.z" becomes "x", while any other file named "x.y.z"
                    // becomes "x.y".
                    bool isVisualizationFile = Connectivity.Common.Utilities.CheckForVisualizationFileExtension(name) && (fileVersion.FileClass == FileClassification.DesignVisualization);
                    name = Path.GetFileNameWithoutExtension(name);
                    if (isVisualizationFile)
                    {
                        name = Path.GetFileNameWithoutExtension(name);
                    }
                    return name;
                }
            }
        }

        public override List<string> ToGetContents()
        {
            List<string> contents = null;
            if (IsRevisionSupported)
            {
                contents = ToGetRevisionContents();
            }
            else
            {
                contents = ToGetFileVersionContents();
            }
            return contents;
        }

        public override bool IsSettingsButtonVisible
        {
            get
            {
                return true;
            }
        }

        public override bool IsIncludeDependentsButtonVisible
        {
            get
            {
                return true;
            }
        }

        public override SettingsButtonClickedDelegate GetSettingsButtonClickedMethod()
        {
            return SettingsButtonClicked;
        }

        public override ToGetValueChangedDelegate GetToGetValueChangedMethod()
        {
            // Revision mode offers no per-version choice, so no handler is returned.
            if (IsRevisionSupported)
            {
                return null;
            }
            return OnToGetValueChanged;
        }

        public override void ConfigureVaultFileHierarchy(PackAndGoSettings settings)
        {
            // The settings are applied first and then overwritten by the stored preferences. This
            // order matters because the preference getters pass these just-set values into their
            // lookups.
            CurrentRelationshipConfig = settings.DependencyRelationSetting;
            VisualizationFilter = settings.VisualizationFilterSetting;
            CurrentRelationshipConfig = GetPreferenceFileOption();
            VisualizationFilter = (VisualizationFilterEnum)Enum.ToObject(typeof(VisualizationFilterEnum), GetPreferenceVisualization());
        }

        public override void SaveIncludeDependentsOptions(bool includeDependentsOptions)
        {
            if (includeDependentsOptions)
            {
                // Only the IncludeDependents bit changes, but the whole configuration is persisted
                // under the dialog's category.
                CurrentRelationshipConfig.RelationshipOptions |= RelationshipOptions.IncludeDependents;
            }
            else
            {
                CurrentRelationshipConfig.RelationshipOptions &= ~RelationshipOptions.IncludeDependents;
            }
            RelationshipOptionsPreferences.Set(PREFERENCE_CATEGORY, CurrentRelationshipConfig, true);
        }

        public override int CaculateDefaultSelectedIndex()
        {
            if (IsMultiSelected)
            {
                return 0;
            }
            FileVersion fileVersion = this.FileVersionList.First();
            // The list is treated as oldest first, so its last entry is the newest version.
            List<FileVersion> versionList = RequestWrapper.GetFileVersionsRequestWrapper(fileVersion.File, false);

            FileVersion version = versionList[versionList.Count - 1];
            // A checked-out last entry is dropped so that positions match the combo built by
            // ToGetFileVersionContents.
            if ((version != null) && (version.File.CheckedOut))
            {
                versionList.Remove(version);
            }
            // The index counts down from the list length until the selected version number turns
            // up. With versions 1, 2, 3, version 3 gives 1 and version 1 gives 3, matching combo
            // entries [latest, 3, 2, 1]; if nothing matches, the result is 0, the latest entry.
            int fileVersionIndex = versionList.Count;
            foreach (var ver in versionList)
            {
                if (ver.VersionNumber == fileVersion.VersionNumber)
                    break;
                fileVersionIndex--;
            }
            return fileVersionIndex;
        }

        private void OnToGetValueChanged(int selectedIndex)
        {
            if (IsMultiSelected)
            {
                return;
            }
            FileVersion fileVersion = FileVersionList[0];
            string fileName = fileVersion.Name;
            // Combo index 0 (latest) and index 1 (newest listed version) both map to list index 0,
            // and any other index k maps to k - 1.
            fileVersion = GetNewValue(fileVersion, selectedIndex > 0 ? selectedIndex - 1 : 0);
            // Replacing entry 0 means the next GetDependents call packs the chosen version.
            FileVersionList[0] = fileVersion;
        }

        /// <summary>
        /// selectedIndex counts from the newest checked-in version. An index past the end throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static FileVersion GetNewValue(FileVersion fileVersion, int selectedIndex)
        {
            List<FileVersion> versionList = RequestWrapper.GetFileVersionsRequestWrapper(fileVersion.File, false);
            // A last version numbered above MaxCheckedInVersionNumber is dropped. For example,
            // versions 1 to 4 with a maximum of 3 leave [1, 2, 3], which reverses to [3, 2, 1], so
            // index 1 returns version 2.
            if (versionList[versionList.Count - 1].VersionNumber > fileVersion.File.MaxCheckedInVersionNumber)
            {
                versionList.Remove(versionList[versionList.Count - 1]);
            }
            versionList.Reverse();
            return versionList[selectedIndex];
        }

        private DialogResult SettingsButtonClicked()
        {
            // For DWF and DWFx packages, FilterList keeps only files of that format whatever the
            // filter says, so the visualization choice is hidden.
            bool showVisualization = (PackageType != PackageEnum.DWF && PackageType != PackageEnum.DWFx);
            // Preferences are reloaded before the dialog opens so it starts from the stored
            // values. VisualizationFilter is updated here even if the dialog is then cancelled.
            RelationshipConfiguration relationshipConfiguration = GetPreferenceFileOption();
            VisualizationFilter = (VisualizationFilterEnum)Enum.ToObject(typeof(VisualizationFilterEnum), GetPreferenceVisualization());
            using (RelationshipSettingsDialog dialog = new RelationshipSettingsDialog(relationshipConfiguration, true))
            {
                dialog.ShowVisualization (showVisualization);
                dialog.ShowIncludeParentsOptions(false);
                dialog.VisualizationFilter = VisualizationFilter;
                DialogResult result = dialog.ShowDialog();
                // Only OK persists the choices. On cancel nothing more is stored, and the result
                // is still returned to the caller.
                if (result == DialogResult.OK)
                {
                    SetSettingPreferences(dialog.RelationshipConfiguration, (int)dialog.VisualizationFilter);
                }
                return result; 
            }
        }

        private RelationshipConfiguration GetPreferenceFileOption()
        {
            // CurrentRelationshipConfig is handed to the lookup, so it has to be set before this
            // is called.
            return RelationshipOptionsPreferences.Get(PREFERENCE_CATEGORY, this.CurrentRelationshipConfig, true);
        }

        private int GetPreferenceVisualization()
        {
            return ApplicationPreferences.Get(PREFERENCE_CATEGORY, PREFERENCE_VISUALIZATION_RADIO, (int)this.VisualizationFilter);
        }

        private void SetSettingPreferences(RelationshipConfiguration fileOptions, int visualiztionOptions)
        {
            // In-memory state is updated together with the stored preferences, so later
            // GetDependents calls use the new options without another read.
            this.CurrentRelationshipConfig = fileOptions;
            this.VisualizationFilter = (VisualizationFilterEnum)Enum.ToObject(typeof(VisualizationFilterEnum), visualiztionOptions);

            RelationshipOptionsPreferences.Set(PREFERENCE_CATEGORY, fileOptions, true);
            ApplicationPreferences.Set(PREFERENCE_CATEGORY, PREFERENCE_VISUALIZATION_RADIO, visualiztionOptions);
        }

        private List<string> ToGetRevisionContents()
        {
            List<string> ToGetContents = new List<string>();
            string theResult = null;
            foreach (FileVersion fv in this.FileVersionList)
            {
                string version = String.Empty;
                // Latest packing shows a single "latest" entry and stops. theResult stays null, so
                // nothing else is added.
                if (PackedObjectType == PackedObjectType.LatestFileVersion)
                {
                    ToGetContents.Add(Resource.LatestOption);
                    break;
                }

                // Released versions and tip versions show the revision label with a bias note. Any
                // other version also shows its version number: revision B at version 7 gives "B
                // (7) (" followed by the non-released text and ")".
                if (fv.LifecycleInfo.IsConsumable)
                {
                    version = String.Format("{0} ({1})", fv.RevisionInfo.RevisionLabel, Resource.ReleasedBiasedOption);

                }
                else if (fv.RevisionInfo.IsTipVersionOfCurrentRevision)
                {
                    version = String.Format("{0} ({1})", fv.RevisionInfo.RevisionLabel, Resource.NonReleasedBiasedOption);

                }
                else
                {
                    version = String.Format("{0} ({1}) ({2})", fv.RevisionInfo.RevisionLabel, fv.VersionNumber, Resource.NonReleasedBiasedOption);
                }

                // Every selection must produce the same text, compared without regard to case. The
                // first difference returns the base class entries instead.
                if (theResult == null)
                {
                    theResult = version;
                }
                else if (String.Compare(theResult, version, true) != 0)
                {
                    return (base.ToGetContents());
                }
            }
            // An empty FileVersionList leaves theResult null, so the contents stay empty.
            if (!String.IsNullOrEmpty(theResult))
            {
                ToGetContents.Add(theResult);
            }
            return ToGetContents;
        }

        private List<string> ToGetFileVersionContents()
        {
            List<string> ToGetContents = new List<string>();

            // With several files selected, there is one shared entry if every file yields the same
            // text (compared without regard to case); otherwise the base class entries are used.
            if (IsMultiSelected)
            {
                string theResult = null;
                foreach (FileVersion fv in this.FileVersionList)
                {
                    string version = String.Empty;
                    if (PackedObjectType == PackedObjectType.LatestFileVersion)
                    {
                        version = String.Format(Resource.LatestVersionComboEntry, fv.VersionNumber);
                    }
                    else
                    {
                        version = Resource.toGetKeyword + fv.VersionNumber.ToString();
                    }

                    if (theResult == null)
                    {
                        theResult = version;
                    }
                    else if (String.Compare(theResult, version, true) != 0)
                    {
                        return (base.ToGetContents());
                    }
                }
                if (!String.IsNullOrEmpty(theResult))
                {
                    ToGetContents.Add(theResult);
                }
            }
            else
            {
                FileVersion fileVersion = FileVersionList[0];
                List<FileVersion> versionList = RequestWrapper.GetFileVersionsRequestWrapper(fileVersion.File, false);
                // A checked-out last version is dropped, so "latest" names the newest checked-in
                // version. The result is [latest, newest, ..., oldest], which is the layout
                // CaculateDefaultSelectedIndex and OnToGetValueChanged rely on.
                if (versionList[versionList.Count - 1].File.CheckedOut)
                {
                    versionList.Remove(versionList[versionList.Count - 1]);
                }
                FileVersion latest = versionList[versionList.Count - 1];

                string latestVersion = String.Format(Resource.LatestVersionComboEntry, latest.VersionNumber);
                ToGetContents.Add(latestVersion);

                versionList.Reverse();

                foreach (FileVersion version in versionList)
                {
                    ToGetContents.Add(Resource.toGetKeyword + version.VersionNumber.ToString());
                }
            }
            return ToGetContents;
        }

        /// <summary>
        /// The package type is checked before the visualization filter. Library filtering then runs
        /// on whatever survives. A null fvPrimarySelection skips the primary-file checks.
        /// </summary>
        public static List<PluginOperationNode> FilterList(List<PluginOperationNode> opNodeList, List<FileVersion> fvPrimarySelection, VisualizationFilterEnum visualizationFilter, PackageEnum visualizationPackage, bool includeLibraryFiles)
        {
            List<PluginOperationNode> fileList = new List<PluginOperationNode>();
            if (visualizationPackage == PackageEnum.DWF)
            {
                foreach (PluginOperationNode node in opNodeList)
                {
                    if (Connectivity.Common.Utils.Path.HasExtension(node.FileVersion.File.Name, ".dwf"))
                    {
                        fileList.Add(node);
                    }
                }
            }
            else if (visualizationPackage == PackageEnum.DWFx)
            {
                foreach (PluginOperationNode node in opNodeList)
                {
                    if (Connectivity.Common.Utils.Path.HasExtension(node.FileVersion.File.Name, ".dwfx"))
                    {
                        fileList.Add(node);
                    }
                }
            }
            else if (visualizationFilter == VisualizationFilterEnum.Exclude)
            {
                foreach (PluginOperationNode node in opNodeList)
                {
                    if (fvPrimarySelection != null)
                    {
                        foreach (FileVersion primary in fvPrimarySelection)
                        {
                            // Keeps a node unless it counts as a design visualization, which needs
                            // both the extension and the class. A node whose MasterId matches any
                            // primary selection is kept either way.
                            if (!Connectivity.Common.Utilities.CheckForVisualizationFileExtension(node.FileVersion.File.Name) || (node.FileVersion.FileClass != FileClassification.DesignVisualization) || (primary.File.MasterId == node.FileVersion.File.MasterId))
                            {
                                fileList.Add(node);
                                break;
                            }
                        }
                    }
                }
            }
            else if (visualizationFilter == VisualizationFilterEnum.Only)
            {
                foreach (PluginOperationNode node in opNodeList)
                {
                    // Here either the class or the extension on its own is enough to keep a node.
                    if (node.FileVersion.FileClass == FileClassification.DesignVisualization || Connectivity.Common.Utilities.CheckForVisualizationFileExtension(node.FileVersion.File.Name))
                    {
                       fileList.Add(node);
                    }
                }
            }
            else
            {
                // No copy is made at this point; the input list itself is returned when library
                // files are included.
                fileList = opNodeList;
            }

            if (!includeLibraryFiles)
            {
                Folder rootFolder = RequestWrapper.GetRootFolderRequestWrapper();
                // Library status is looked up only among the folders returned for the root folder.
                List<Folder> libraryFolders = RequestWrapper.GetFoldersRequestWrapper(rootFolder, false);

                List<PluginOperationNode> tempNodeList = new List<PluginOperationNode>();
                foreach (var node in fileList)
                {
                    // Each node is added first and removed later only if it lies in a library
                    // folder. Nodes for the primary selection, matched by version Id, always stay.
                    tempNodeList.Add(node);
                    if (fvPrimarySelection != null)
                    {
                        bool foundDuplicate = false;
                        foreach (FileVersion primary in fvPrimarySelection)
                        {
                            if (primary.Id == node.FileVersion.Id)
                            {
                                foundDuplicate = true;
                                break;
                            }
                        }
                        if (foundDuplicate)
                        {
                            continue;
                        }
                    }
                    if (node.OrigVirtualPath != null)
                    {
                        Connectivity.Request.Document.Currency.VirtualFolder virtualFolder = node.OrigVirtualPath;
                        string virtualFolderPath = virtualFolder.RootFolderPath;
                        foreach (var folder in libraryFolders)
                        {
                            // The search stops at the first folder whose FullName matches; a
                            // non-library match keeps the node.
                            if (folder.FullName == virtualFolderPath)
                            {
                                if (!(folder.IsLibrary))
                                {
                                    break;
                                }
                                tempNodeList.Remove(node);
                                break;
                            }
                        }
                    }
                }
                // Because tempNodeList is a new list, the library step never changes the caller's
                // input.
                fileList = tempNodeList;
            }
            return fileList;
        }

        private List<PluginOperationNode> RemoveSelectedSharedFiles(List<PluginOperationNode> source)
        {
            List<PluginOperationNode> results = new List<PluginOperationNode>();
            // With no context path an empty list is returned, so GetDependents then gets empty
            // unfiltered and filtered lists.
            if(String.IsNullOrEmpty(ContextPath))
            {
                return results;
            }
            // Holds the master ids already given a virtual path; later nodes for the same master
            // are dropped.
            List<long> duplicates = new List<long>();
            foreach (PluginOperationNode node in source)
            {

                bool fileIsSelectedFile = false;
                foreach (FileVersion version in this.FileVersionList)
                {
                    if (node.FileVersion.MasterId != version.MasterId)
                    {
                        continue;
                    }
                    fileIsSelectedFile = true;
                    if (duplicates.Contains(version.MasterId))
                    {
                        break;
                    }
                    // A single selection uses ContextPath. With several files selected, each file
                    // goes into its first parent folder plus "/"; First() throws if the file has
                    // no parent folder.
                    string virtaulPathString = !IsMultiSelected ? ContextPath : version.File.ParentFolders(ConnectionManager.Instance.Connection).First().FullName + Path.AltDirectorySeparatorChar;
                    VirtualFolder virtualFolderPath = VirtualFolder.FromVirtualFolderPath(virtaulPathString);
                    RequestWrapper.SetVirtualPathRequestWrapper(node, virtualFolderPath, false);
                    results.Add(node);
                    duplicates.Add(version.MasterId);
                    break;
                }
                // Nodes for files that were not selected pass through unchanged.
                if (!fileIsSelectedFile)
                {
                    results.Add(node);
                }
            }
            return results;
        }
    }
}
