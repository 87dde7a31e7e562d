using System.Collections.Generic;
using Connectivity.Services.Document;
using Connectivity.Request.Document.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// API for custom plug-ins (not required for default Vault Rename Extension Handlers)
    /// <remarks>Custom plug-ins delegate Replace Dependent and Parent-child relationship
    /// considerations to individual application plug-ins.  This interface
    /// API will be called for each Data Adapter that was registered through
    /// the data adapter registry
    /// </remarks>
    /// Vault uses default handlers and are not required to call this API.
    /// Default behavior: Adds datafiles (.ibN) and XRef (.dwg) Info file (.xrfN)
    /// if and only if the parent matches the extension for the custom plug-in.
    // Does  not resolve Assemblies
    /// </summary>
    public interface IReplaceExtensionHandler
    {
        /// <summary>
        /// Retrieve a list of PluginOperationNode representing all the potential dependents of the FileVersion.
        /// This is only meant to be called on top level (parent) file only.
        /// </summary>
        List<PluginOperationNode> GetDependents(FileVersion fileVersion);

        /// <summary>
        /// This API will be called to determine if a dependent or a leaf dependent of the parent
        /// is fixable or not by this plugin.  If a particular dependent of a parent is not deemed
        /// as fixable, it's child dependents will be not checked any further.
        /// </summary>
        bool IsFixableDependent(PluginOperationNode parent, PluginOperationNode child);

        /// <summary>
        /// Retrieving additional dependents of the parent.  This API is called when the new file is selected and when
        /// updating the Data Adapter nodes with the cache.  This API is only meant to be added to dummy child nodes.
        /// </summary>
        List<PluginOperationNode> GetAdditionalDependents(PluginOperationNode parentOpNode);

        /// <summary>
        /// Main loop to process replacement on each operation node added.
        /// All errors should be captured in the OpearionNode and returned in the PluginError Collection.
        /// If hard fail (such as exceptions), a exception can be thrown and will be handled by the caller.
        /// The PluginStatus enum can be set to following values:
        /// 1) Succeeded: Top level File is replaced, propagation is appropriate.
        /// 2) PartiallySucceeded: Top level File is replaced, but propagation is inappropriate.  In this
        ///    case, there must be warning stored in the ErrorMessage of the OperationNode.  There can be one or more
        ///    errors also sotred in the PluginError collection of the OperationNode.
        /// 3) Failed:  All moves failed and no Save or Update occurred in the underlying App.  There can be one or more
        /// +  errors also sotred in the PluginError collection of the OperationNode.
        /// </summary>
        List<PluginStatus> UpdateReferences(List<PluginOperationNode> opNodes, IProgressNotifier progressNofifier, out string projectNodeUsed);

        /// <summary>
        /// API to validate the process of replacing a file.  This API is called after the replace file was spawned and
        /// the replace file is resolved.  Entire lifetime of Replace command is spent in the Replace Dialog so the user
        /// will wait until either if this method returns a non-empty string or the command completes/cancels.  Methods
        /// can return a message if necessary, such as the replace file could not be validated at all.
        /// </summary>
        /// <returns>string - current error message if any, otherwise string.Empty if validation is successful</returns>
        string ValidateReplaceFile(File originalFile, List<PluginOperationNode> dependents, File newFile, Folder newFolder);

        /// <summary>
        /// Retrieves the restriction message for the application type for the file given at a particular 
        /// level.  If null or empty string is returned then no resrictions exist for the Plugin for the operation.
        /// </summary>
        string GetReplaceFileRestriction(string fullFileName);

        /// <summary>
        /// This API is called to determine if pre-check is required for the file.
        /// </summary>
        bool IsPrecheckRequired(string fileName);

        /// <summary>
        /// API to validate the process of replacing a file.  This API is called when the user clicks the OK button
        /// on the Replace dialog.  Dialog will hide itself prior to calling this method allowing operations such
        /// dependent update display to kick in.
        /// </summary>
        string GetDataLossWarnings(string parentFileName, out List<PluginStatus> warningsList);

        /// <summary>
        /// This API determines if the Wizard can display the grandparent in the update view in the Assembly page.
        /// </summary>
        bool IsReplaceWithGrandParentAllowed();

        /// <summary>
        /// This API allows the application to perform check validation flow similar to Dependent Update.
        /// BIM 360 has a set of reference replacement algorithms that need to be run in context with the
        /// Replace command.
        /// </summary>
        void PreDownload(FileResolutionSettings resolveSettings, Dictionary<string, string> virtualToLocalPathMap);
    }
}
