/*
 * Packs the files attached to a label rather than a file selection. There is no project lookup, no
 * preprocessing, no settings or include-dependents button and no combo handler, and the only "to
 * get" entry is the label's name. GetDependents fetches the label's file paths, turns each into a
 * node placed at its folder path, collects the .ipj files as project files and runs the shared
 * FilterList.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    using System;
    using System.Collections.Generic;
    using Connectivity.Request.Document.Currency.ExtensionHandler;
    using Connectivity.Services.Document;
    using Connectivity.Request.Document.Currency;
    using Connectivity.Common.Utils;
    using Path = System.IO.Path;

    public class PackAndGoLabelImpl : CommonPackAndGo
    {
        /// <summary>
        /// The label being packed; its Name feeds the title, the package name and the single "to
        /// get" entry.
        /// </summary>
        public Label m_label;

        public PackAndGoLabelImpl(Label label, bool isRevisionSupported)
        {
            m_label = label;
            this.ContextPath = String.Empty;
            // No relationship options: the labelled files alone are packed.
            CurrentRelationshipConfig = new RelationshipConfiguration();
            IsRevisionSupported = isRevisionSupported;
        }

        public override Connectivity.Services.Document.File GetProjectForFile(Connectivity.Services.Document.File file)
        {
            return null;
        }

        public override void PreProcess()
        {
        }

        public override string DisplayTitle
        {
            get { return String.Format(Resource.packLabelTitle, m_label.Name); }
        }
        public override string ToGetText
        {
            get { return Resource.packLabelsToGet; }
        }

        public override string DefaultPackageName
        {
            get { return Path.GetFileNameWithoutExtension(m_label.Name); }
        }

        public override bool IsSettingsButtonVisible
        {
            get { return false; }
        }

        public override bool IsIncludeDependentsButtonVisible
        {
            get { return false; }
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

        public override List<string> ToGetContents()
        {
            List<string> ToGetContents = new List<string>();
            ToGetContents.Add(m_label.Name);
            return ToGetContents;
        }

        public override void GetDependents(bool getLatest, bool releasedBiased, bool isRevisionSupported, RelationshipConfiguration relationshipConfig, out List<PluginOperationNode> unfilteredList, out List<PluginOperationNode> filteredList, out List<PluginOperationNode> projectFiles)
        {
            projectFiles = new List<PluginOperationNode>();
            unfilteredList = new List<PluginOperationNode>();
            // getLatest, releasedBiased and isRevisionSupported play no part here; from
            // relationshipConfig, only IncludeLibraryFiles is used.
            List<FilePath> labeledFilePaths = RequestWrapper.GetFilePathsForLabelRequestWrapper(m_label);
            if (labeledFilePaths.Count > 0)
            {
                foreach (FilePath filePath in labeledFilePaths)
                {
                    File file = filePath.File;
                    // The folder path plus "/" plus the file name forms the node's virtual file
                    // path.
                    string folder = filePath.Folder.FullName + Path.AltDirectorySeparatorChar + filePath.File.Name;
                    VirtualFolder virtualFolder = VirtualFolder.FromVirtualFilePath(folder);
                    PluginOperationNode node = new PluginOperationNode(file.FileVersion, virtualFolder);
                    unfilteredList.Add(node);
                    // Nodes with the .ipj extension are also listed as project files.
                    if (Connectivity.Common.Utils.Path.HasExtension(file.Name, ".ipj"))
                    {
                        projectFiles.Add(node);
                    }
                }
            }
            bool includeLibraryFiles = relationshipConfig.RelationshipOptions.Test(RelationshipOptions.IncludeLibraryFiles);
            // No primary selection is passed, so during library filtering every node can be
            // removed if it lies in a library folder.
            filteredList = PackAndGoFileVersionImpl.FilterList(unfilteredList, null, VisualizationFilter, PackageType, includeLibraryFiles);
            CurrentRelationshipConfig = relationshipConfig;
        }

        public override SettingsButtonClickedDelegate GetSettingsButtonClickedMethod()
        {
            return null;
        }

        public override ToGetValueChangedDelegate GetToGetValueChangedMethod()
        {
            return null;
        }
    }
}
