namespace Connectivity.Explorer.Document.Admin
{
    /// <summary>
    /// The directory field on the administration pages; it is the module's directory field,
    /// under the name the admin pages use.
    /// </summary>
    public class DirectoryControl : Connectivity.Explorer.Document.DirectoryControl
    {
    }
}
