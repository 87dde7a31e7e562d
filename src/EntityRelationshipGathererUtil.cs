using System.Collections.Generic;
using System.Linq;
using Connectivity.Explorer.User;
using Connectivity.Request.Document;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Runtime;
using Connectivity.Common;
using Connectivity.Explorer.Document.Properties;

using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    public static  class EntityRelationshipGathererUtil
    {

        /// <summary>
        /// Returns a single instance of a clone of the provided clonable entity with its LinkInfo removed.
        /// </summary>
        /// <typeparam name="T">Cloneable entity type</typeparam>
        /// <param name="clonableEntity">clonable entity to return the LinkInfo removed copy for.</param>
        public static T CloneAndRemoveLinkInfoForEntity<T>(T clonableEntity) where T:IEntity, System.ICloneable 
        {
            // Clones first so LinkInfo is cleared on the copy and the caller's entity keeps it.
            var childFileMinusLinkInfo = (T)clonableEntity.Clone();
            childFileMinusLinkInfo.LinkInfo = null;
            return childFileMinusLinkInfo;
        }

        /// <summary>
        /// Returns a list of non-composited clones from the passed in clonable enumerable.
        /// </summary>
        /// <typeparam name="T">Cloneable entity type</typeparam>
        /// <param name="cloneableEntities">clonable entities to return the LinkInfo removed clones for.</param>
        public static IEnumerable<T> CloneAndRemoveLinkInfoForEntities<T>(IEnumerable<T> cloneableEntities) where T :IEntity, System.ICloneable
        {
            // Evaluated lazily. Each enumeration makes fresh clones, so changes to one pass's
            // results are not seen by the next.
            var entitiesWithoutLinkInfo = cloneableEntities.Select(e => CloneAndRemoveLinkInfoForEntity(e));
            return entitiesWithoutLinkInfo;
        }
    }
}
