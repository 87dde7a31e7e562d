/*
 * Declares a download callback over EnhancedHierarchyItem and a three-way DWF filter.
 */
using System.Windows.Forms;

using Connectivity.Common;

namespace Connectivity.Explorer.Document
{
    public delegate bool EnhancedHierarchyItemDownloadDelegate(EnhancedHierarchyItem ehi);
    public enum DwfFilterEnum
    {
        Include,
        Exclude,
        Only
    }
}
