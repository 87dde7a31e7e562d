using System.Collections.Generic;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;
using File = Connectivity.Services.Document.File;
using FileVersion = Connectivity.Services.Document.FileVersion;
using Folder = Connectivity.Services.Document.Folder;
using ReqFile = Connectivity.Request.Document.Request.File;

namespace Connectivity.Explorer.Document
{
    public static partial class RequestWrapper
    {
        #region Dependencies

        public static List<FileVersion.Dependency> GetChildDependenciesRequestWrapper(FileVersion fileVersion)
        {
            return GetChildDependenciesRequestWrapper(fileVersion, false, false, File.Attributes.None, false);
        }

        public static List<FileVersion.Dependency> GetChildDependenciesRequestWrapper(FileVersion fileVersion, File.Attributes attributes)
        {
            return GetChildDependenciesRequestWrapper(fileVersion, false, false, attributes, false);
        }

        /// <summary>
        /// The dependencies the version uses; getLatest follows the children's latest versions.
        /// </summary>
        public static List<FileVersion.Dependency> GetChildDependenciesRequestWrapper(FileVersion fileVersion, bool recurse, bool getLatest,
            File.Attributes attributes, bool releasedBiased)
        {
            ReqFile.GetChildDependencies request = new ReqFile.GetChildDependencies(Connection, fileVersion, recurse, getLatest, attributes, releasedBiased);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        public static List<FileVersion.Dependency> GetParentDependenciesRequestWrapper(FileVersion fileVersion, File.Attributes attributes)
        {
            return GetParentDependenciesRequestWrapper(fileVersion, false, false, attributes, false);
        }

        /// <summary>
        /// The dependencies through which other versions use this one (where used).
        /// </summary>
        public static List<FileVersion.Dependency> GetParentDependenciesRequestWrapper(FileVersion fileVersion, bool recurse, bool getLatest,
            File.Attributes attributes, bool releasedBiased)
        {
            ReqFile.GetParentDependencies request = new ReqFile.GetParentDependencies(Connection, fileVersion, recurse, getLatest, attributes, releasedBiased);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// What would keep the version from taking the given child dependencies.
        /// </summary>
        public static List<FileVersion.DependencyRestriction> GetChildDependencyRestrictionsRequestWrapper(FileVersion fileVersion,
            FileVersion.Dependency[] dependencies)
        {
            ReqFile.GetChildDependencyRestrictions request = new ReqFile.GetChildDependencyRestrictions(Connection, fileVersion, dependencies);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// One dependency list per version, in the order given.
        /// </summary>
        public static List<List<FileVersion.Dependency>> GetDependenciesRequestWrapper(List<FileVersion> fileVersions,
            FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased)
        {
            ReqFile.GetDependencies request = new ReqFile.GetDependencies(Connection, fileVersions, relations, recurse, getLatest, attributes, releasedBiased);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Like GetDependenciesRequestWrapper, but one list of paths (version and folder) per
        /// version given.
        /// </summary>
        public static List<List<FileVersion.Path>> GetPathsByDependenciesRequestWrapper(List<FileVersion> fileVersions,
            FileVersion.DependencyRelationEnum relations, bool recurse, bool getLatest, File.Attributes attributes, bool releasedBiased)
        {
            ReqFile.GetPathsByDependencies request = new ReqFile.GetPathsByDependencies(Connection, fileVersions, relations, recurse, getLatest, attributes, releasedBiased);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// One list per version holding its parent associations of parentType and its child
        /// associations of childType.
        /// </summary>
        public static List<List<FileVersion.Dependency>> GetDependencyAssociations(List<FileVersion> fileVersions,
            FileAssociationTypeEnum parentType, bool recurseParents, FileAssociationTypeEnum childType, bool recurseChildren,
            bool getLatest, bool releasedBiased)
        {
            ReqFile.GetDependencyAssociations request = new ReqFile.GetDependencyAssociations(Connection, fileVersions,
                parentType, recurseParents, childType, recurseChildren, getLatest, releasedBiased);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// One list per version of the latest versions that use it.
        /// </summary>
        public static List<List<FileVersion.Dependency>> GetLatestParentDependencyAssociations(List<FileVersion> fileVersions, bool recurse)
        {
            return GetDependencyAssociations(fileVersions, FileAssociationTypeEnum.All, recurse, FileAssociationTypeEnum.None, false, true, false);
        }

        /// <summary>
        /// Files whose parents would lose their references because the parents lack reference
        /// ids. Restricted files go to restrictedFiles (when given), warnings and their files to
        /// warnings and filesWithWarning, and parents that need reference ids to
        /// parentsNeedingReferenceIds. The returned list holds the restrictions.
        /// </summary>
        public static System.Collections.ArrayList GetNoRefIdRestrictions(List<File> files, FileVersion.DependencyRelationEnum relations,
            List<File> restrictedFiles, List<RestrictionsDialog.RestrictionReasonPair> warnings, List<File> filesWithWarning,
            List<File> parentsNeedingReferenceIds)
        {
            ReqFile.GetNoRefIdRestrictions request = new ReqFile.GetNoRefIdRestrictions(Connection, files, relations);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            if (restrictedFiles != null)
                restrictedFiles.AddRange(request.RestrictedFiles);
            if (filesWithWarning != null)
                filesWithWarning.AddRange(request.FilesWithWarning);
            if (parentsNeedingReferenceIds != null)
                parentsNeedingReferenceIds.AddRange(request.ParentsNeedingReferenceIds);
            if (warnings != null)
            {
                // FilesWithWarning and WarningReasons run in parallel, one reason per file.
                for (int i = 0; i < request.FilesWithWarning.Count; i++)
                {
                    warnings.Add(new RestrictionsDialog.RestrictionReasonPair(request.FilesWithWarning[i].Name, request.WarningReasons[i]));
                }
            }
            return request.Result;
        }

        #endregion

        #region Design visualization attachments and BOM

        /// <summary>
        /// The visualization files attached to the given files, one entry per attachment.
        /// </summary>
        public static List<FileVersion> GetDesignVisualizationAttachmentsRequestWrapper(List<File> files)
        {
            ReqFile.GetDesignVisualizationAttachments request = new ReqFile.GetDesignVisualizationAttachments(Connection, files);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The visualization file attached to the version; null when there is none.
        /// </summary>
        public static FileVersion GetAssociatedDWFFileVersionRequestWrapper(FileVersion fileVersion)
        {
            ReqFile.GetAssociatedDWFFileVersion request = new ReqFile.GetAssociatedDWFFileVersion(Connection, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// The version to show in a viewer: the version itself when it can be viewed, otherwise its
        /// visualization attachment; null when neither exists.
        /// </summary>
        public static FileVersion GetViewableFileVersion(FileVersion fileVersion)
        {
            ReqFile.GetViewableFileVersion request = new ReqFile.GetViewableFileVersion(Connection, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        /// <summary>
        /// Attaches the visualization file to the version, or detaches it when detach is true.
        /// </summary>
        public static void AddDesignVisualizationFileAttachment(FileVersion fileVersion, FileVersion visualizationFile, bool detach)
        {
            ReqFile.AddDesignVisualizationFileAttachment request = new ReqFile.AddDesignVisualizationFileAttachment(Connection, fileVersion, visualizationFile, detach);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static void SetDesignVisualizationAttachmentStatus(FileVersion fileVersion, DesignVisualizationAttachmentStatus status)
        {
            SetDesignVisualizationAttachmentStatusRequestWrapper(fileVersion, status);
        }

        public static void SetDesignVisualizationAttachmentStatusRequestWrapper(FileVersion fileVersion, DesignVisualizationAttachmentStatus status)
        {
            ReqFile.SetDesignVisualizationAttachmentStatus request = new ReqFile.SetDesignVisualizationAttachmentStatus(Connection, fileVersion, status);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
        }

        public static BOMData GetBOMDataByFileVersionRequestWrapper(FileVersion fileVersion)
        {
            ReqFile.GetBOMDataByFileVersion request = new ReqFile.GetBOMDataByFileVersion(Connection, fileVersion);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            return request.Result;
        }

        #endregion
    }
}
