namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Asks the user for a folder name and creates that folder under a parent. The plug-in
    /// registers one with the application's services; others may replace it.
    /// </summary>
    public interface ICreateFolderService
    {
        /// <summary>
        /// The new folder, or null when the user cancelled or the context takes no such folder.
        /// </summary>
        DocFolder CreateFolder(DocFolder parentFolder, FolderTypeToCreate folderType, string title, string defaultName);
    }
}
