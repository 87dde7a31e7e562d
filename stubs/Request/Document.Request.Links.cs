// Stand-in for the client request layer: link requests (Connectivity.Request.Document.Request.Links) over the server's link records.
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Common.Services;
using Connectivity.Request.Foundation;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Services.Document;
using Stubs.Server;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using EntityClass = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityClass;

namespace Connectivity.Request.Document.Request.Links
{
    using Folder = global::Connectivity.Services.Document.Folder;
    using FileVersion = global::Connectivity.Services.Document.FileVersion;
    using CustomEntity = global::Connectivity.Services.Document.CustomEntity;

    internal static class LinkStore
    {
        static ServerStore Store => ServerStore.Instance;

        /// <summary>The id a link points at: the master id of files, the id of folders and custom entities.</summary>
        public static long TargetId(IEntity e) => e.EntityClassId == "FILE" ? e.EntityMasterId : e.EntityIterationId;

        public static void Link(string parentClass, long parentId, IEnumerable<IEntity> entities)
        {
            foreach (IEntity e in entities ?? new IEntity[0])
            {
                long to = TargetId(e);
                if (Store.LinksFrom(parentId).Any(l => l.ToId == to && l.ToClass == e.ServerEntityClassId)) continue;
                Store.AddLink(parentClass, parentId, e.ServerEntityClassId, to);
            }
        }

        /// <summary>The entity a link points at, with its LinkInfo set (null when the target is gone).</summary>
        public static IEntity Target(LinkRec l, IEntity parent)
        {
            IEntity e = null;
            switch (l.ToClass)
            {
                case "FILE": if (Store.Files.TryGetValue(l.ToId, out FileRec f) && !f.Deleted) e = (IEntity)Wrap.Version(f.Latest); break;
                case "FLDR": { FolderRec r = Store.FindFolder(l.ToId); if (r != null && !r.Deleted) e = (IEntity)Wrap.Folder(r); break; }
                default: if (Store.CustomEntities.ContainsKey(l.ToId)) e = (IEntity)Wrap.CustomEntity(l.ToId); break;
            }
            if (e != null) e.LinkInfo = new LinkInfo(l.Id, parent, l.ToId);
            return e;
        }

        /// <summary>Whether a link of a custom entity class is wanted (all when no classes are given).</summary>
        public static bool ClassWanted(LinkRec l, List<EntityClass> classes)
        {
            if (classes == null || classes.Count == 0 || l.ToClass != "CUSTENT") return true;
            string name = Store.CustomEntities.TryGetValue(l.ToId, out var c) && Store.EntityClasses.TryGetValue(c.ClassId, out var cls) ? cls.Name : null;
            return classes.Any(x => x.Id == name || x.Id == "CUSTENT");
        }
    }

    public class AddFolderLinks : CommandBase
    {
        readonly Folder m_folder; readonly List<IEntity> m_entities;
        /// <summary>
        /// This stub ignores the connection and keeps links in the in-process server store, whereas
        /// the real link requests go through the connection to the Vault server.
        /// </summary>
        public AddFolderLinks(Connection connection, Folder folder, List<IEntity> entities) { m_folder = folder; m_entities = entities; }
        protected override void Run()
        {
            LinkStore.Link("FLDR", m_folder.Id, m_entities);
            var changes = new RequestCurrencyChangeList(); foreach (IEntity e in m_entities ?? new List<IEntity>()) changes.OnAddition(e, m_folder); changes.Raise(this);
        }
    }

    public class AddCustomEntityLinks : CommandBase
    {
        readonly CustomEntity m_entity; readonly List<IEntity> m_entities;
        public AddCustomEntityLinks(Connection connection, CustomEntity customEntity, List<IEntity> entities) { m_entity = customEntity; m_entities = entities; }
        protected override void Run()
        {
            LinkStore.Link("CUSTENT", m_entity.Id, m_entities);
            var changes = new RequestCurrencyChangeList(); foreach (IEntity e in m_entities ?? new List<IEntity>()) changes.OnAddition(e, m_entity); changes.Raise(this);
        }
    }

    /// <summary>Deletes the links the entities were reached through (their LinkInfo).</summary>
    public class DeleteLinks : CommandBase
    {
        readonly List<IEntity> m_entities;
        public DeleteLinks(Connection connection, List<IEntity> entities) { m_entities = entities ?? new List<IEntity>(); }
        protected override void Run()
        {
            var changes = new RequestCurrencyChangeList();
            foreach (IEntity e in m_entities.Where(e => e.LinkInfo != null))
            {
                Store.DeleteLink(e.LinkInfo.Id);
                changes.OnRemoval(e, e.LinkInfo.Parent);
            }
            changes.Raise(this);
        }
    }

    /// <summary>Moves links (the entities' LinkInfo) to another folder.</summary>
    public class MoveLinks : CommandBase
    {
        readonly Folder m_target; readonly List<IEntity> m_entities;
        public MoveLinks(Connection connection, Folder targetFolder, List<IEntity> entities) { m_target = targetFolder; m_entities = entities ?? new List<IEntity>(); }
        protected override void Run()
        {
            var changes = new RequestCurrencyChangeList();
            foreach (IEntity e in m_entities.Where(e => e.LinkInfo != null))
            {
                if (!Store.Links.TryGetValue(e.LinkInfo.Id, out LinkRec l)) continue;
                IEntity oldParent = e.LinkInfo.Parent;
                l.ParentClass = "FLDR"; l.ParentId = m_target.Id;
                Store.RaiseChanged("Link", l.Id);
                changes.OnRemoval(e, oldParent); changes.OnAddition(e, m_target);
            }
            changes.Raise(this);
        }
    }

    /// <summary>The latest file versions linked from the folders and custom entities.</summary>
    public class GetFilesByFollowingParentLinks : RequestBase<List<FileVersion>>
    {
        readonly List<Folder> m_folders; readonly List<CustomEntity> m_entities; readonly List<EntityClass> m_classes;
        public GetFilesByFollowingParentLinks(Connection connection, List<Folder> folders, List<CustomEntity> customEntities, List<EntityClass> entityClasses)
        { m_folders = folders ?? new List<Folder>(); m_entities = customEntities ?? new List<CustomEntity>(); m_classes = entityClasses; }
        protected override List<FileVersion> Run()
        {
            var parents = m_folders.Cast<IEntity>().Concat(m_entities.Cast<IEntity>());
            return parents.SelectMany(p => Store.LinksFrom(p.EntityIterationId).Where(l => l.ToClass == "FILE").Select(l => LinkStore.Target(l, p)))
                .OfType<FileVersion>().Distinct().ToList();
        }
    }

    /// <summary>The folders linked from the folders (recursively when asked).</summary>
    public class GetFoldersByFollowingFolderLinks : RequestBase<List<Folder>>
    {
        readonly List<Folder> m_folders; readonly bool m_recurse;
        public GetFoldersByFollowingFolderLinks(Connection connection, List<Folder> folders, bool recurse) { m_folders = folders ?? new List<Folder>(); m_recurse = recurse; }
        protected override List<Folder> Run()
        {
            var result = new List<Folder>(); var seen = new HashSet<long>(m_folders.Select(f => f.Id));
            var pending = new Queue<Folder>(m_folders);
            while (pending.Count > 0)
            {
                Folder p = pending.Dequeue();
                foreach (LinkRec l in Store.LinksFrom(p.Id).Where(l => l.ToClass == "FLDR"))
                    if (LinkStore.Target(l, (IEntity)p) is Folder f && seen.Add(f.Id)) { result.Add(f); if (m_recurse) pending.Enqueue(f); }
            }
            return result;
        }
    }

    /// <summary>The custom entities linked from the custom entities, of the given classes.</summary>
    public class GetCustomEntitiesByFollowingCustomEntityLinks : RequestBase<List<CustomEntity>>
    {
        readonly List<CustomEntity> m_entities; readonly List<EntityClass> m_classes;
        public GetCustomEntitiesByFollowingCustomEntityLinks(Connection connection, List<CustomEntity> customEntities, List<EntityClass> entityClasses)
        { m_entities = customEntities ?? new List<CustomEntity>(); m_classes = entityClasses; }
        protected override List<CustomEntity> Run() =>
            m_entities.SelectMany(p => Store.LinksFrom(p.Id).Where(l => l.ToClass == "CUSTENT" && LinkStore.ClassWanted(l, m_classes)).Select(l => LinkStore.Target(l, (IEntity)p)))
                .OfType<CustomEntity>().Distinct().ToList();
    }
}
