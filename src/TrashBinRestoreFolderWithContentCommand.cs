namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Restores the folders together with everything inside them.
    /// </summary>
    public class TrashBinRestoreFolderWithContentCommand : TrashBinRestoreFolderBaseCommand
    {
        /// <summary>
        /// Restroe Folder with content command is restore folder with content
        /// </summary>
        protected override bool IncludeContents => true;
    }
}
