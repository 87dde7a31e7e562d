namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// API for updates to the Command's states based on a filtered query.
    /// <remarks>Custom plug-ins delegate Replace Dependent and Parent-child relationship
    /// considerations to individual application plug-ins.  This interface
    /// API will be called for each Data Adapter that was registered through
    /// the data adapter registry
    /// </remarks>
    /// Vault uses default handlers and are not required to call this API.
    /// Default behavior: Revision is not necessary to display in Replace
    /// </summary>
    public interface IUpdateViewProvider
    {
        /// <summary>
        /// True when the Replace view should show revisions; the default handlers leave them out.
        /// </summary>
        bool SupportsRevision { get; }
    }

    public interface IUpdateViewProviderService
    {
        /// <summary>
        /// Holds a single provider; setting it replaces the earlier one.
        /// </summary>
        IUpdateViewProvider Provider { get; set; }
    }
}
