using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Lets an extension name the command whose results the attachment views show.
    /// </summary>
    public interface IAttachmentProviderService
    {
        /// <summary>
        /// Holds a single command; setting it replaces any earlier one.
        /// </summary>
        ExplorerCommand Provider { get; set; }
    }
}
