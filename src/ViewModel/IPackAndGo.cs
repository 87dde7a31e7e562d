/*
 * Declares the contract for a pack-and-go operation that collects files and their related files
 * into a package. It covers display text and button visibility, dependent gathering that yields
 * unfiltered, filtered and project-file node lists, and package settings such as type and
 * visualization filter. Output steps merge visualization files, build a zip file and delete local
 * copies. RelationshipOptions is a bit-flag set describing which kinds of related files to
 * include.
 */
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;
using Connectivity.Explorer.Document.Dialogs;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Settings;
using System.IO;
using PluginOperationNode = Connectivity.Explorer.Document.PluginOperationNode;

namespace Connectivity.Explorer.Document.ViewModel
{
    public interface IPackAndGo
    {
        string ContextPath { get; set; }
        Connectivity.Services.Document.File GetProjectForFile(Connectivity.Services.Document.File file);
        void PreProcess();

        string DisplayTitle { get; }
        string ToGetText { get; }
        string DefaultPackageName { get; }
        bool IsSettingsButtonVisible { get; }
        bool IsIncludeDependentsButtonVisible { get; }
        bool IsIncludeParentsButtonVisible { get; }
        bool IsRevisionSupported { get; }
        bool IsMultiSelected { get; set; }

        void ConfigureVaultFileHierarchy(PackAndGoSettings settings);
        void SaveIncludeDependentsOptions(bool includeDependentsOptions);
        int CaculateDefaultSelectedIndex();
        List<string> ToGetContents();

        List<PluginOperationNode> ProjectFiles { get; set; }
        List<string> ProjectFileVirtualPaths { get; set; }
        List<string> ProjectFileLocalPaths { get; set; }

        /// <summary>
        /// Returns three node lists through out parameters: the unfiltered dependents, the filtered
        /// ones and the project files.
        /// </summary>
        void GetDependents(bool getLatest, bool releasedBiased, bool isRevisionSupported, RelationshipConfiguration relationshipConfig, out List<PluginOperationNode> unfilteredList, out List<PluginOperationNode> filteredList, out List<PluginOperationNode> projectFiles);
        List<PluginOperationNode> UnFilteredOpNodes { get; set; }

        VisualizationFilterEnum VisualizationFilter { get; set; }
        RelationshipConfiguration CurrentRelationshipConfig { get; set; }
        PackageEnum PackageType { get; set; }
        PackedObjectType PackedObjectType { get; set; }

        SettingsButtonClickedDelegate GetSettingsButtonClickedMethod();
        ToGetValueChangedDelegate GetToGetValueChangedMethod();

        /// <summary>
        /// Besides the bool result, reports through out parameters whether no visualization files
        /// were selected and an exception object for the merge.
        /// </summary>
        bool MergeVisualizationFiles(List<EnhancedHierarchyItem> ehiList, string outputFileName, out bool noVisualizationFilesSelectedForPackAndGo, out Exception mergeDWFFilesException);
        FileInfo CreateZipFile(List<EnhancedHierarchyItem> selectedFileRecords, string zipFileFullPath, string transmitReportPath, DirectoryInfo tempDir);
        void DeleteLocalFiles(List<EnhancedHierarchyItem> selectedFileRecords, string transmitReportPath);
    }

    /// <summary>
    /// Each value is a distinct power of two so options combine with bitwise OR; for example
    /// IncludeDependents | IncludeAttachments is 3, and None is 0.
    /// </summary>
    [Flags]
    public enum RelationshipOptions
    {
        None = 0,
        IncludeDependents = 1,
        IncludeAttachments = 2,
        IncludeLibraryFiles = 4,
        IncludeParents = 8,
        RecurseParents = 16,
        IncludeRelatedDocs = 32,
        IncludeHiddenFiles = 64,
        IncludeLinks = 128,
    }
}
