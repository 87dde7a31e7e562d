namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// The kind of folder a create-folder request makes. The upper-case names are the same
    /// values under the spelling some callers use.
    /// </summary>
    public enum FolderTypeToCreate
    {
        Folder = 0,
        Library = 1,
        FOLDER = Folder,
        LIBRARY = Library
    }
}
