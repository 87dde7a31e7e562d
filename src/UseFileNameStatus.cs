namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The values of UseFileNamingScheme.UseFileNameScheme: whether new names come from the
    /// naming scheme (1) or not (0).
    /// </summary>
    public enum UseFileNameStatus
    {
        DISABLED = 0,
        ENABLED = 1
    }
}
