/*
 * Holds two enums: an internal recipient type, and public allow, deny and unknown permission
 * statuses.
 */
namespace Connectivity.Explorer.Document
{
    internal enum RecipType
    {
        To,
        Cc,
        Unknown
    }

    public enum AccessPermissionStatus
    {
        Deny,
        Allow,
        Na,
        AllowUnknown,
        DenyUnknown,
        BothUnKnown
    }
}
