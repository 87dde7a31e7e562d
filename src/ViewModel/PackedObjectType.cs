namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// The kind of object that is being packed.
    /// </summary>
    public enum PackedObjectType
    {
        File,
        FileVersion,
        Item,
        Label,
        // The latest versions of the selected files, whatever version was selected.
        LatestFileVersion,
    }
}
