/*
 * Builds thin-client links for selected folders. It passes distinct folder ids to FrameworkUtils
 * with the FLDR type and joins the resulting URLs.
 */
using System.Linq;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(DocFolder))]
    public class FolderSendLinkCommand : SendUrlCommand
    {
        protected override string GenerateEntitiesThinClientURLs(ExplorerSelectionSet sellectionSet)
        {
            // Non-folder selections cast to null and are filtered out, and Distinct drops repeated
            // folder ids.
            var ids = sellectionSet.Objects.ToArray()
                                    .Select(t => t as DocFolder)
                                    .Where(x => x != null)
                                    .Select(y => y.Folder.Id)
                                    .Distinct(); 


            // When no folders are selected, an empty string is returned and no URL generation is
            // attempted.
            if (ids == null || !ids.Any())
            {
                return string.Empty;
            }

            string[] urls = FrameworkUtils.GenerateThinClientURLs(ids.ToArray(), "FLDR"); 
            return string.Join("\n\n", urls) + "\n\n";
        }
    }
}
