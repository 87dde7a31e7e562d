namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Restores only the folders themselves, leaving their contents in the bin.
    /// </summary>
    public class TrashBinRestoreFolderCommand : TrashBinRestoreFolderBaseCommand
    {
        /// <summary>
        /// Restore Folder command is a restore folder without content
        /// </summary>
        protected override bool IncludeContents => false;
    }
}
