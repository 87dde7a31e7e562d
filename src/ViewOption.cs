/*
 * Lists three named view modes plus a None value.
 */
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public enum ViewOption
    {
        FolderView,
        ListView,
        DesignView,
        None
    }
}
