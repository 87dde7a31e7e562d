using System.Collections.Generic;
using System.Linq;
using Connectivity.Services.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Document.Currency.ExtensionHandler;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Application plug-in that takes part in renaming a file and updating the files that reference
    /// it.
    /// </summary>
    public interface IRenameExtensionHandler
    {
        /// <summary>
        /// Retrieve a list of PluginOperationNode representing all the potential dependents of the FileVersion.
        /// This is only meant to be called on top level (parent) file only.
        /// </summary>
        List<PluginOperationNode> GetDependents(FileVersion fileVersion, bool includeDwf, ref GetFileVersionDependentsHelper fvdHelper);

        /// <summary>
        /// Retrieving additional dependents of the parent.  This API is called when the Parent and/or
        /// the child file is moved.
        /// Vaulting flow calls this just before rename starts; ACP flow calls this just before move starts.
        /// This API can be ignored if there is no additional dependent in the parent to be renamed.
        /// </summary>
        List<PluginOperationNode> GetAdditionalDependents(PluginOperationNode parentOpNode);

        /// <summary>
        /// This API will be called to determine if a dependent or a leaf dependent of the parent
        /// is fixable or not by this plugin.  If a particular dependent of a parent is not deemed
        /// as fixable, it's child dependents will be not checked any further.
        /// </summary>
        bool IsFixableDependent(PluginOperationNode parent, PluginOperationNode child);

        /// <summary>
        /// Indicate to the the Plugin that this OperationNode will be involved in the rename;
        /// It allows the extension to prepare for rename if necessary.  Server acquires locks on the child
        /// file  and all its parents/ancestors.
        /// </summary>
        void AcquireRename(File childFile, string newName, bool updatePartNumber, List<PluginOperationNode> operationNodes);

        /// <summary>
        /// Main loop to process rename on each operation node added.
        /// All errors should be captured in the OpearionNode and returned in the PluginError Collection.
        /// If hard fail (such as exceptions), a exception can be thrown and will be handled by the caller.
        /// The PluginStatus enum can be set to following values:
        /// 1) Succeeded: Top level File is renamed, propagation is appropriate.
        /// 2) PartiallySucceeded: Top level File is renamed, but propagation is inappropriate.  In this
        ///    case, there must be warning stored in the ErrorMessage of the OperationNode.  There can be one or more
        ///    errors also sotred in the PluginError collection of the OperationNode.
        /// 3) Failed:  All moves failed and no Save or Update occurred in the underlying App.  There can be one or more
        /// +  errors also sotred in the PluginError collection of the OperationNode.
        /// </summary>
        bool DoRename(IProgressNotifier progressNotifier, out List<RenameResult> renameResults, out Dictionary<string, string> mapProjectNodeUsed);

        /// <summary>
        /// Perform post processing, if desired.
        /// This API is called after DoRename() is called and all operations have been committed to the data store.
        /// Plugins can perform additional operations as needed, such as Saving after rename, book keeping.
        /// If necessary this method is responsible for obtaining a write lock on the underlying data store
        /// to persist the application in the data store.  If the write lock was aquired in this method then
        /// the plugin must release the lock.
        /// </summary>
        bool PostProcess(IProgressNotifier progressNotifier, out List<RenameResult> renameResults);

        /// <summary>
        /// This API gets called after the rename of a FileVersion was committed to the data store.
        /// This allows the plugin to perform any actions necessary to update the cache with any changes
        /// or remove associations made previously.  Each option on the stack is inspected and the 
        /// pluginStates allow the plugin to inspect what actions were performed (PostProcess returned false or true)
        /// </summary>
        void OnRenameSucceeded(ref List<RenameResult> renameResults);

        /// <summary>
        /// Retrieves the restriction message for the application type for the file given at a particular 
        /// level.  If null or empty string is returned then no resrictions exist for the Plugin for the operation.
        /// </summary>
        string GetRenameFileRestriction(string fullFileName);

        /// <summary>
        /// This API is called to determine if pre-check is required for the file.
        /// </summary>
        bool IsPrecheckRequired(FileVersion fileVersion);

        /// <summary>
        /// This API allows the application to opt out if the target file can be renamed without the part number.
        /// In most plugin, this will return true, however, in special case like ACP AutoCAD files the 
        /// function returns false to prevent the user to uncheck the "Update Part Number".
        /// </summary>
        bool SupportsPartNumber(string fileName);

        /// <summary>
        /// Indicates whether this is a project file or not.  If so then new name should contain all '_' as no space is allowed,
        /// and the new name is subject to project file name validations.
        /// </summary>
        bool IsProjectFile(string fileName);

        /// <summary>
        /// This API gives the opportunity of to filter the top-level parent (for query All) or direct parent (for query Where)
        /// from being included in the query from the extension's point of view, if necessary.  
        /// </summary>
        bool FilterParent(FileVersion.Dependency fvd);
    }
}
