/*
 * Static pass-through to the document service's ACL object: each public method hands its arguments
 * unchanged to Folders.DocumentService.AclServices and returns that call's result, adding no
 * checks, caching or conversion of its own.
 */
using Connectivity.Common;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This class is mostly here to provide a bridge to the Doc Services object model.
    /// </summary>
    public class Acls
    {
        /// <summary>
        /// Looked up again on every call rather than stored, so each method uses whatever ACL
        /// service object the document service holds at that moment.
        /// </summary>
        private static Connectivity.Services.Document.Acls AclServices
        {
            get { return Folders.DocumentService.AclServices; }
        }

        public static void UpdateACL(long entityId, Acl acl)
        {
            AclServices.UpdateACL(entityId, acl);
        }

        public static Acl[] GetACLsByEntityIds(long[] entityIds)
        {
            return AclServices.GetACLsByEntityIds(entityIds);
        }

        public static Connectivity.Proxies.Security.SecurityServiceProxy.SecRestric[] GetACLUpdateRestrictions(long entityId, Acl acl)
        {
            return AclServices.GetACLUpdateRestrictions(entityId, acl);
        }
    }
}
