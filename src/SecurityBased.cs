using System;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Indicates whether it is Object or System ACL based.
    /// </summary>
    public enum SecurityBased
    {
        /// <summary>
        /// Object ACLs are used; the other value covers system or override ACLs.
        /// </summary>
        ObjectBased,
        SystemOrOverride,
    }
}
