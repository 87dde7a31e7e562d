using System.Collections;
using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface to be implemented by all extension handlers that provide special
    /// support for copy operations for particular file types.  Copy E/H plug-in
    /// is used to analyze the operation tree of the copy and to adjust the 
    /// recommended operations.
    /// </summary>
    public interface ICopyExtensionHandler
    {
        /// <summary>
        /// Set to true to update/nullify part number field, false to not.
        /// </summary>
        bool UpdatePartNumber
        {
            // Callers read this flag during the copy to decide whether part numbers on the copies
            // are updated or cleared; it matters only when SupportsPartNumber returns true, since
            // the option is hidden otherwise.
            get; set;
        }


        /// <summary>
        /// Called when a right-click on vault copy is handled.
        /// </summary>
        /// <returns>a value indicating whether the handler handled the event</returns>
        ExplorerExtensionHandlerResult OnExecute();

        /// <summary>
        /// Called when an update is needed for the copy vault menu item
        /// </summary>
        /// <param name="fv">the file version for which to update the command</param>
        /// <param name="commandState">an object containing the state of the update</param>
        /// <returns>a value indicating whether the handler handled the event</returns>
        ExplorerExtensionHandlerResult OnUpdate(FileVersion fv, ref ExplorerCommand.CommandState commandState);

        /// <summary>
        /// Called when the copy function needs to display documentation files for removal
        /// </summary>
        /// <param name="copyList">the list of files for copy</param>
        /// <returns>an array list of items to exclude from the copy</returns>
        ArrayList RemoveDocumentation(ArrayList copyList);

        /// <summary>
        /// Called when the copy function needs to display documentation files for inclusion
        /// </summary>
        /// <param name="copyList">the list of files for copy</param>
        /// <returns>an array list of items to include from the copy</returns>
        ArrayList IncludeDocumentation(ArrayList copyList);

        /// <summary>
        /// Called to get a list of dependents of a file version for copy
        /// </summary>
        /// <param name="fileVersion">the file version for which to get the dependents</param>
        /// <param name="relation">the dependency relationship to return</param>
        /// <param name="getLatest">whether to show the latest dependents</param>
        /// <returns>an array list of EHI's representing the dependents</returns>
        ArrayList GetDependents(FileVersion fileVersion, FileVersion.DependencyRelationEnum relation, bool getLatest);

        /// <summary>
        /// Called to do the copies of files after the operation tree has been 
        /// constructed and validated.
        /// </summary>
        /// <param name="depNodes">explorer util Nodes that have already been 
        /// interrogated for needed properties by PreCopyCheck().</param>
        /// <param name="progressNotifier">an IProgressNotifier interface for
        /// the calling function so that it can display the current copy progress</param>
        /// <param name="copyResults">an array list containing the results of any 
        /// necessary post copy actions</param>
        /// <returns>a boolean indicating whether the copy process needs a post copy method</returns>
        bool DoCopy(ArrayList depNodes, IProgressNotifier progressNotifier, out ArrayList copyResults);

        /// <summary>
        /// Called after the copy to perform any necessary clean up or associate copies to their new paths.
        /// </summary>
        /// <param name="copyResults">an array list containing the results of any 
        /// necessary post copy actions</param>
        /// <returns>a boolean indicating whether the copy process needs a post copy method</returns>
        bool PostCopy(out ArrayList copyResults);

        /// <summary>
        /// Called to determine restrictions for selected state and applicable operation
        /// </summary>
        /// <param name="newOpType">new operation to be applied</param>
        /// <param name="opNode">plugin operation node being evaluated</param>
        /// <returns>restriction message, or blank if no restrictions</returns>
        string GetOperationStateRestriction(PluginOperationNode.FileOperationType newOpType, PluginOperationNode opNode);

        /// <summary>
        /// Restriction checking for each selected file.
        /// Called once to compare every file against all selected states.
        /// </summary>
        /// <param name="copyFilesList">List of restricted file names</param>
        /// <param name="coneNode">Root operation node</param>
        void RecalculateAvailableOperations(ArrayList copyFilesList, PluginOperationNode coneNode);

        /// <summary>
        /// Returns the string representing copy restrictions for the downldNames file.
        /// </summary>
        /// <param name="fullFileName">The fully qualified file name.</param>
        /// <param name="rootOpNode">The root operation node of the operation tree that contains the file.</param>
        /// <returns>A single character string representing the copy restrictions.</returns>
        string GetCopyRestrictions(string fullFileName, PluginOperationNode rootOpNode);

        /// <summary>
        /// Returns an array of FileOperationType containing the list of operations
        /// available in the current environment for an operational graph node.
        /// </summary>
        /// <param name="opNode">The operational graph node for which to return 
        /// the available operations.</param>
        /// <returns>A FileOperationType array containing the list of operations 
        /// available.</returns>
        PluginOperationNode.FileOperationType[] GetAvailableOperations(PluginOperationNode opNode);

        /// <summary>
        /// Used by the Copy *Name Operation State methods to return the base file
        /// name to use as the prefix of the new copy base file name.
        /// </summary>
        /// <param name="opNode">The copy root operation node.</param>
        void MatchName(PluginOperationNode opNode);

        /// <summary>
        /// Take a file which has associated child data whose selection state has
        /// been reprised and determine whether it should be considered affected.
        /// </summary>
        /// <param name="fileName">The fully qualified file name of the file to be
        /// reviewed for affectation.</param>
        /// <returns>True to mark the file as affected, false otherwise.</returns>
        bool IsFileAffectedByChildDeps(string fileName);

        /// <summary>
        /// Indicates the action to be taken, as a result of the new operation selected
        /// </summary>
        /// <param name="newOp">The operation selected</param>
        /// <param name="opNode">the operation node which is affected by the new operation selected</param>
        /// <returns>The indicated action</returns>
        PluginStateChangeAction GetStateChangeAction(PluginOperationNode.FileOperationType newOp, PluginOperationNode opNode);

        /// <summary>
        /// Tells you whether documentation files are available for the file to copy
        /// </summary>
        /// <returns>whether documentation files are available to include or exclude</returns>
        bool IsDocumentationAvailable();

        /// <summary>
        /// Tells you whether the specified file version is a supporting documentation file
        /// </summary>
        /// <param name="fv">the file version to inspect</param>
        /// <returns>whether the file version is supporting documentation</returns>
        bool IsSupportingDocumentation(FileVersion fv);

        /// <summary>
        /// Indicates whether this file is a project file.
        /// </summary>
        /// <param name="fileName">File to evaluate.</param>
        /// <returns>True if the file is a project file and false otherwise.</returns>
        bool IsProjectFile(string fileName);

        /// <summary>
        /// Read-only to callers; an implementation reports through it whether the copy set contains
        /// cloaked files, and nothing in this contract lets the caller change it.
        /// </summary>
        bool HasCloakedFiles { get; }

        /// <summary>
        /// Gets the root folder name to use on a copy.
        /// </summary>
        /// <returns>The root folder name.</returns>
        string GetRootFolderName();

        /// <summary>
        /// Indicates whether the copy should place files in a new folder.
        /// </summary>
        /// <returns>True to copy files in a new folder (i.e. <root folder> is used) and false to copy files in the
        /// root folder itself.</returns>
        bool CopyToNewFolder();

        /// <summary>
        /// Returns base folder name for copy.
        /// </summary>
        /// <returns>The base folder name.</returns>
        string GetBaseFolderName();

        /// <summary>
        /// indicates whether "Conify all children" is to be used
        /// in ctp-to-cad copy: i.e., do not modify anything in child idw to make it suitable for use in CAD,
        /// but just do conify.
        /// </summary>
        bool ConifyChildren { get; }

        /// <summary>
        /// Tells if part numbering is supported during a copy operation. If false, hide the UpdatePartNumbers checkbox.
        /// </summary>
        bool SupportsPartNumber();

        /// <summary>
        /// Gets a comma delimited list of data loss warnings for this copy. Empty string should be returned
        /// to disable data loss warning dialogue.
        /// </summary>
        /// <param name="parentsList">The list of parent to be copied.</param>
        /// <param name="warningsList">The list of warning type integer codes corresponding to the warnings
        /// returned as the method result. This parameter is also used to communicate the used data loss
        /// warnings to the caller of this method so that they can be processed within the method call.
        /// </param>
        /// <returns>The comma-delimited string of data loss warnings that will be prompted to the user.</returns>
        string GetDataLossWarnings(ArrayList parentsList, out ArrayList warningsList);

        /// <summary>
        /// Perform a modified file replacement check.
        /// </summary>
        /// <param name="originalFile"> The selected file in Explorer.</param>
        /// <param name="newFile">The new file to replace the selected file with.</param>
        /// <returns>Null, if no restrictions apply, otherwise a restriction string.</returns>
        string ValidateReplaceFile(Connectivity.Services.Document.File originalFile, Connectivity.Services.Document.File newFile);
    }
}
