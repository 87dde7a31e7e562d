namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This service is used by the Rename operation to invoke a provider that can process the relations commands
    /// on behalf of the calling command.  This allows commands to redirect prompt feedback to their own controls
    /// without coupling to those commands.
    /// </summary>
    public interface IRenameProviderService
    {
        /// <summary>
        /// Holds a single provider; setting it replaces the earlier one.
        /// </summary>
        IRenameProvider Provider { get; set; }
    }
}
