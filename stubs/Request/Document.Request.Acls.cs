// Stand-in for the client request layer: security requests (Connectivity.Request.Document.Request.Acls); ACLs live in the server store
// (an entity's ACL under its id, its override "system" ACL under the negated id).
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using PropagateType = Connectivity.Common.PropagateType;

namespace Connectivity.Request.Document
{
    /// <summary>An access control list: its id and entries.</summary>
    public class Acl
    {
        public Acl(long id, List<Ace> aces) { Id = id; Aces = aces ?? new List<Ace>(); }
        public long Id { get; }
        public List<Ace> Aces { get; }
    }

    /// <summary>The ACL ids of one entity: its own (or inherited) ACL and its override ACL (-1 when none).</summary>
    public class EntAcl
    {
        public long EntityId { get; set; }
        public long AclId { get; set; } = -1;
        public long SystemAclId { get; set; } = -1;
        /// <summary>True when the override ACL replaces the entity's ACL.</summary>
        public bool SysOverrideBeh { get; set; }
    }

    public class EntAclSets
    {
        public List<EntAcl> EntAcls { get; } = new List<EntAcl>();
        public List<Acl> Acls { get; } = new List<Acl>();
    }

    internal static class AclStore
    {
        static ServerStore Store => ServerStore.Instance;
        public static long IdOf(IEntity e) => e.EntityClassId == "FILE" ? e.EntityMasterId : e.EntityIterationId;
        public static List<Ace> Aces(IEnumerable<AceRec> recs) => (recs ?? new AceRec[0]).Select(Ace.FromRec).ToList();
        public static List<AceRec> Recs(IEnumerable<Ace> aces) => (aces ?? new Ace[0]).Select(a => a.ToRec()).ToList();

        public static EntAclSets Sets(IEntity e)
        {
            long id = IdOf(e);
            var sets = new EntAclSets();
            var ent = new EntAcl { EntityId = id, AclId = id };
            sets.Acls.Add(new Acl(id, Aces(Store.GetAcl(id))));
            if (Store.Acls.TryGetValue(-id, out List<AceRec> sys)) { ent.SystemAclId = -id; ent.SysOverrideBeh = true; sets.Acls.Add(new Acl(-id, Aces(sys))); }
            sets.EntAcls.Add(ent);
            return sets;
        }

        /// <summary>Sets a folder's ACL; Append/Overwrite also give it to the sub-folders (append adds missing users).</summary>
        public static void SetFolder(long folderId, List<AceRec> aces, PropagateType propagate, bool system)
        {
            long key = system ? -folderId : folderId;
            if (system && (aces == null || aces.Count == 0)) Store.Acls.Remove(key); else Store.SetAcl(key, aces);
            if (propagate == PropagateType.None) return;
            foreach (FolderRec sub in Store.DescendantFolders(folderId))
            {
                long k = system ? -sub.Id : sub.Id;
                if (propagate == PropagateType.Overwrite || !Store.Acls.ContainsKey(k)) Store.SetAcl(k, aces.Select(a => new AceRec { UserGroupId = a.UserGroupId, IsGroup = a.IsGroup, Read = a.Read, Write = a.Write, Delete = a.Delete, Download = a.Download }).ToList());
                else Store.Acls[k].AddRange(aces.Where(a => !Store.Acls[k].Any(x => x.UserGroupId == a.UserGroupId)));
            }
        }
    }
}

namespace Connectivity.Request.Document.Request.Acls
{
    using Folder = global::Connectivity.Services.Document.Folder;

    public class GetEntityAclSets : RequestBase<EntAclSets>
    {
        readonly IEntity m_entity;
        public GetEntityAclSets(Connection connection, IEntity entity) { m_entity = entity; }
        protected override EntAclSets Run() => AclStore.Sets(m_entity);
    }

    public class UpdateACL : CommandBase
    {
        readonly Folder m_folder; readonly List<Ace> m_aces; readonly PropagateType m_propagate;
        public UpdateACL(Connection connection, Folder folder, List<Ace> aces, PropagateType propagate) { m_folder = folder; m_aces = aces; m_propagate = propagate; }
        protected override void Run() => AclStore.SetFolder(m_folder.Id, AclStore.Recs(m_aces), m_propagate, false);
    }

    /// <summary>Sets (or, with no entries, removes) a folder's override ACL.</summary>
    public class UpdateSystemACL : CommandBase
    {
        readonly Folder m_folder; readonly List<Ace> m_aces; readonly PropagateType m_propagate;
        public UpdateSystemACL(Connection connection, Folder folder, List<Ace> aces, PropagateType propagate) { m_folder = folder; m_aces = aces; m_propagate = propagate; }
        protected override void Run() => AclStore.SetFolder(m_folder.Id, AclStore.Recs(m_aces), m_propagate, true);
    }

    /// <summary>An override ACL made of the entries (not yet given to an entity).</summary>
    public class CreateSystemAcl : RequestBase<Acl>
    {
        readonly Ace[] m_aces;
        public CreateSystemAcl(Connection connection, Ace[] entries) { m_aces = entries ?? new Ace[0]; }
        protected override Acl Run() => new Acl(-1, m_aces.ToList());
    }

    /// <summary>Gives an entity an override ACL (none when the ACL has no entries).</summary>
    public class SetSystemAcl : CommandBase
    {
        readonly IEntity m_entity; readonly Acl m_acl;
        public SetSystemAcl(Connection connection, IEntity entity, Acl acl) { m_entity = entity; m_acl = acl; }
        protected override void Run()
        {
            long key = -AclStore.IdOf(m_entity);
            if (m_acl == null || m_acl.Aces.Count == 0) Store.Acls.Remove(key); else Store.SetAcl(key, AclStore.Recs(m_acl.Aces));
        }
    }
}
