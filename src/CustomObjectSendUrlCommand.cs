/*
 * Builds thin-client links for selected custom entities. It collects their distinct master ids,
 * asks FrameworkUtils for URLs of type CUSTENT, and joins them into one string.
 */
using System;
using System.Linq;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    [AssociatedObjectType(Type = typeof(CustomEntityExplorerObject))]
    public class CustomObjectSendUrlCommand : SendUrlCommand
    {
        protected override string GenerateEntitiesThinClientURLs(ExplorerSelectionSet sellectionSet)
        {
            // Selected items that are not custom entities cast to null and are dropped, and
            // entries that share a master id produce a single id.
            var ids = sellectionSet.Objects.ToArray()
                                    .Select(t => t as CustomEntityExplorerObject)
                                    .Where(x => x != null)
                                    .Select(y => y.CustomEntity.EntityMasterId)
                                    .Distinct(); 


            if (ids == null || !ids.Any())
            {
                return string.Empty;
            }

            string[] urls = FrameworkUtils.GenerateThinClientURLs(ids.ToArray(), "CUSTENT"); 
            // Each URL is followed by a blank line; for example, URLs a and b give "a\n\nb\n\n".
            return string.Join("\n\n", urls) + "\n\n";
        }
    }
}
