/*
 * Reuses CopyUrlToClipboardCommand unchanged, attaching it through attributes to
 * FileExplorerObject and FileVersionExplorerObject selections.
 */
using System.Windows.Forms;
using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    public class FileCopyUrlToClipboardCommand : CopyUrlToClipboardCommand
    { }
}
