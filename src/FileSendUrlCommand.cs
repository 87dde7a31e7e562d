/*
 * Builds the thin-client URL text for a selection. It takes the selected items that are
 * FileExplorerObject, collects their distinct master ids, asks FrameworkUtils for "FILE" URLs and
 * joins them with blank lines.
 */
using System.Linq;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(FileExplorerObject))]
    [AssociatedObjectType(Type = typeof(FileVersionExplorerObject))]
    public class FileSendUrlCommand : SendUrlCommand
    {
        protected override string GenerateEntitiesThinClientURLs(ExplorerSelectionSet sellectionSet)
        {
            // Items of any other type become null under as and are dropped. Distinct keeps one id
            // per master id, so two items of one file give a single URL.
            var ids =
             sellectionSet.Objects.ToArray()
                .Select(t=> t as FileExplorerObject)
                .Where(x => x != null)
                .Select(y => y.File.EntityMasterId)
                .Distinct();
            if (ids == null || !ids.Any()) return string.Empty;

            var urls = FrameworkUtils.GenerateThinClientURLs(ids.ToArray(), "FILE");

            // Every URL, the last included, is followed by a blank line; two URLs give
            // "u1\n\nu2\n\n".
            return string.Join("\n\n", urls) + "\n\n";
        }
    }
}
