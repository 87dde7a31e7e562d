namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all Command Validator extension handlers
	/// Command Validator plug-in is used to modify the default behavor of the Explorer's context menu items.
	/// </summary>
	public interface ICommandValidatorExtensionHandler
	{
		/// <summary>
		/// During file add to vault, this method will be called to validate whether the file has xref problems;
		/// All the component files (.idw, drw) that are driven by this xref file will be returned with this file.
		/// </summary>
		/// <param name="localFilePath">Source file(assembly) that violates the rule</param>
        /// <param name="virtualRoot">Root that the user has navigated into</param>
        /// <param name="longResultMessage">Message to be displayed when file has xref problem</param>
        /// <param name="shortResultMessage">Short message to be displayed when file has xref problem</param>
        /// <returns>True if file passes validation, otherwise, the add file process will fail for this file</returns>
        bool ValidateAddFile(string localFilePath, string virtualRoot, out string longResultMessage, out string shortResultMessage);

        /// <summary>
        /// During file check-in, this method will be called to validate whether the file has xref problems;
        /// All the component files (.idw, drw) that are driven by this xref file will be returned with this file.
        /// </summary>
        /// <param name="localFilePath">Source file(assembly) that violates the rule</param>
        /// <param name="virtualRoot">Root that the user has navigated into</param>
        /// <param name="longResultMessage">Message to be displayed when file has xref problem</param>
        /// <param name="shortResultMessage">Short message to be displayed when file has xref problem</param>
        /// <returns>True if file passes validation, otherwise, the check-in process will fail for this file</returns>
        bool ValidateCheckinFile(string localFilePath, string virtualRoot, out string longResultMessage, out string shortResultMessage);

        /// <summary>
        /// Called when new design file(s) are checked in from the Vault Explorer and you want to perform translation
        /// to DWF files immediately after check-in. This method is called after everything else about the new checked in
        /// file(s) has been successfully completed.
        /// </summary>
        /// <param name="files">
        /// Arraylist of EnhancedHierarchyItems for each checked-in file to generate .dwf
        /// </param>
        /// <param name="tempDir">Temp Directory location for files</param>
        /// <returns>true is generation succeded.</returns>
        bool GenerateDwfs(System.Collections.ArrayList files, out string tempDir);

        /// <summary>
        /// Called when new design file(s) are checked in from the Vault Explorer and you want to perform  
        /// .bom generataion with parts list
        /// This method is called after everything else about the new checked in
        /// file(s) has been successfully completed.
        /// </summary>
        /// <param name="files">
        /// Arraylist of EnhancedHierarchyItems for each checked-in file to generate .bom
        /// </param>
        /// <param name="templateName">
        /// Excel Template name to be used.
        /// </param>
        /// <returns>true is generation succeded.</returns>
        bool GenerateBom(System.Collections.ArrayList files, string templateName);
	}
}
