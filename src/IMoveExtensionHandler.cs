using System.Collections;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
	/// Interface to be implemented by all extension handlers that provide special
	/// support for move operations for particular file types.  Move E/H plug-in
	/// is used to analyze the operation tree of the move and to adjust the 
	/// recommended operations.
	/// </summary>
    public interface IMoveExtensionHandler
    {
        /// <summary>
        /// This method will be called as the plugin steps through the list of children for each
        /// parent in the operation graph. If this method returns false, the step is skipped.
        /// </summary>
        /// <param name="vp">The file version path relationship being inspected by the manager.</param>
        /// <returns>true to allow further processing, false to skip over the child.</returns>
        bool FileNeedsUpdateReferences(FileVersion.Path vp);

        /// <summary>
        /// This method is called for each object in the operation graph. If this method returns false,
        /// no further processing is done for this parent.
        /// </summary>
        /// <param name="parentVp">The file version path relationship being inspected by the manager.</param>
        /// <param name="selectFolder">The possibly new target folder for the selected file.</param>
        /// <returns>true to allow further processing, false to abort the step.</returns>
        bool ParentNeedsUpdateReferences(FileVersion.Path parentVp, string selectFolder);

        /// <summary>
        /// This method provides an opportunity for the move manager to do any final adjustments
        /// to the operation tree prior to it being serialized back into the UI.
        /// </summary>
        /// <param name="moveDependencies">The array list of fully tagged EnhancedHierarchyItems.</param>
        /// <param name="targetFolder">The desired destination folder for the file.</param>
        /// <param name="restriction">A string that contains any restriction on the move operation. Populated
        /// from plugin. An empty string indicates no restriction.</param>
        ArrayList GatherAdditionalDependencies(ArrayList moveDependencies, string targetFolder, out string restriction);

        /// <summary>
        /// This method provides the Move Manager with the set of EnhancedHierarchyItems to
        /// be moved by the TDMS Utility.
        /// </summary>
        /// <param name="opNodes">Array list of PluginOperationNode items which make up the selection list</param>
        /// <param name="issues">A string of any problems encountered while validating the selection</param>
        void CheckMoveValidity(ArrayList opNodes, ArrayList issues);

        /// <summary>
        /// This method is called when the plugin is expected to perform a pre-move gather of
        /// all references in the affected files.
        /// </summary>
        /// <param name="filesList">The fully qualified files that are to be refed.</param>
        /// <param name="progressNotifier">An IProgressNotifier object to receive current progress.</param>
        /// <param name="results">An array list containing status for each reference update.</param>
        /// <returns>true to indicate that the updates were done or no updates are needed.</returns>
        bool GatherReferences(ArrayList filesList, IProgressNotifier progressNotifier, out ArrayList results);

        /// <summary>
        /// This method is called when the plugin is expected to perform a reference update.
        /// </summary>
        /// <param name="filesList">The fully qualified files that are to be updated.</param>
        /// <param name="progressNotifier">An IProgressNotifier object to receive current progress.</param>
        /// <param name="results">An array list containing status for each reference update.</param>
        /// <returns>true to indicate that the updates were done or no updates are needed.</returns>
        bool UpdateReferences(ArrayList filesList, IProgressNotifier progressNotifier, out ArrayList results);

        /// <summary>
        /// Indicates whether a pre-move reference check on this file is necessary.
        /// </summary>
        /// <param name="fileName">The file that was moved.</param>
        /// <returns>True if a pre-move reference check on this file is necessary and fale otherwise.</returns>
        bool IsPrecheckRequired(string fileName);

        /// <summary>
        /// Gets the move restrictions on the file version.
        /// </summary>
        /// <param name="fv">The file version representing the file.</param>
        /// <param name="fileName">The file name to be moved.</param>
        /// <returns>What are the move restrictions on the file version?</returns>
        string GetMoveRestrictions(FileVersion fv, string fileName);

        /// <summary>
        /// Gets the vault move restrictions.
        /// </summary>
        /// <param name="fileList">List of file(s) to be moved.</param>
        /// <param name="targetFolder">The Vault Folder the file(s) will be moved.</param>
        /// <param name="shareFile">If this is a share, or a move.</param>
        /// <param name="restrictions">An array list of restrictions to be set.</param>
        void GetVaultMoveRestrictions(ArrayList fileList, Folder targetFolder, bool shareFile, ArrayList restrictions);

        /// <summary>
        /// Gets whether the targetFolder is a valid target folder.
        /// </summary>
        /// <param name="targetFolder">The folder to validate for restrictions</param>
        /// <returns>null if no restrictions, or restriction string.</returns>
        string IsTargetLocationValid(Folder targetFolder);

        /// <summary>
        /// Called after a vault move or share has occurred.
        /// </summary>
        /// <param name="fv">The FileVersion that was moved.</param>
        /// <param name="sourceFolder">The Folder the file was moved from.</param>
        /// <param name="destFolder">The vault folder the file moved to.</param>
        bool PostVaultMove(FileVersion fv, Folder sourceFolder, Folder destFolder);

        /// <summary>
        /// Indicates whether this plugin is capable of updating references.  This is dependent upon the local environment 
        /// environment tools being installed and licensed.  For instance of an SolidWorks plugin being used with a client machine
        /// without BOM Manger available, then this method should return false.
        /// </summary>
        /// <returns>True if this plugin can support updating references and false otherwise.</returns>
        bool CanUpdateReferences();

        /// <summary>
        /// Indicates whether this plugin is capable of updating references.  This is dependent upon the local environment 
        /// environment tools being installed and licensed.  For instance of an SolidWorks plugin being used with a client machine
        /// without BOM Manger available, then this method should return false.
        /// Opnode information can be use to determine true if can update 
        /// </summary>
        /// <returns>True if this plugin can support updating references and false otherwise.</returns>
        bool CanUpdateReferences(PluginOperationNode opNode);
    }
}
