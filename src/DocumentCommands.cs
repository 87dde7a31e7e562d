using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Provides command ID/names referenced in XML and dynamically.
    /// </summary>
    public class DocumentCommands
    {
        /// <summary>
        /// These names must match the command ids used in XML and in code lookups.
        /// </summary>
        public const string FileOpen = "FileOpen";
        public const string ViewInWindow = "ViewInWindow";
    }
}
