/*
 * Splits an entity's security properties into a read-only interface and a derived one that adds
 * changes. The read-only side exposes access control lists as ID and entry-list pairs for the
 * entity's own list, its override list and its parent's lists, together with cached copies,
 * capability flags and modification flags. The derived interface adds a setter for each list and
 * for the override mode, plus CommitChanges.
 */
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;
using ServiceData = Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    public interface IEntitySecurityProperties_Const
    {
        long AclId { get; }
        List<Ace> ACL { get; }
        List<Ace> CachedACL { get; }
        long OverrideAclId { get; }
        List<Ace> OverrideACL { get; }
        List<Ace> CachedOverrideACL { get; }
        List<Ace> InitialCachedOverrideACL { get; }
        long ParentAclId { get; }
        List<Ace> ParentACL { get; }
        long ParentOverrideAclId { get; }
        List<Ace> ParentOverrideACL { get; }

        bool SupportsCopy { get; }
        bool SupportsOverride { get; }
        bool SupportsSecurityMode { get; }
        bool SupportsSecurityStatus { get; }
        bool OverrideMode { get; }
        string EntityTypeName { get; }

        /// <summary>
        /// The flag chooses whether editing is asked about for the override list or for the regular
        /// list.
        /// </summary>
        bool GetCanEditAcl(bool bIsOverride);

        bool SysOverrideBeh { get; }
        bool HasAdminPermissions { get; }
        bool Updated { get; }

        bool Modified { get; }
        bool AclModified { get; }
        bool OverrideAclModified { get; }
        bool CachedOverrideAclModified { get; }
    }

    public interface IEntitySecurityProperties : IEntitySecurityProperties_Const
    {
        void SetACL(List<Ace> aces);
        void SetOverrideACL(List<Ace> aces);
        void SetCachedACL(List<Ace> aces);
        void SetCachedOverrideACL(List<Ace> aces);
        void SetInitialCachedOverrideACL(List<Ace> aces);
        void SetOverrideMode(bool bOverride);
        void CommitChanges();
    }
}
