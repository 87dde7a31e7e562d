using System;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Request.Foundation.Requests;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// A custom entity as the explorer lists, selects and drops onto it. Each subtype gets its
    /// own derived type at sign-in (CustomEntityTypeCache); the subtype gives the icon and the
    /// subtype name that extension tabs are registered under.
    /// </summary>
    public class CustomEntityExplorerObject : IDragDropExplorerObject
    {
        /// <summary>
        /// Builds the drop target of a custom entity; CustomEntityDropHandler.RegisterDropHandler
        /// sets it. While it is unset, custom entities take no drops.
        /// </summary>
        public static Func<CustomEntityExplorerObject, IExplorerDropHandler> GetDropHandler;

        private CustomEntity m_customEntity;
        private CustomEntitySubtype m_subtype;
        private IExplorerDropHandler m_dropHandler;

        public CustomEntityExplorerObject(CustomEntity customEntity)
        {
            if (customEntity == null)
                throw new ArgumentNullException("customEntity");
            m_customEntity = customEntity;
        }

        public CustomEntity CustomEntity
        {
            get { return m_customEntity; }
        }

        /// <summary>
        /// The subtype of the entity's class, asked of the server once and then kept.
        /// </summary>
        public CustomEntitySubtype Subtype
        {
            get
            {
                if (m_subtype == null)
                {
                    GetCustomEntitySubtypeByEntityClassId request = new GetCustomEntitySubtypeByEntityClassId(
                        ConnectionManager.Instance.Connection, m_customEntity.EntityClassId);
                    RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
                    m_subtype = request.Result;
                }
                return m_subtype;
            }
        }

        /// <summary>
        /// The system name of the entity's subtype; null when the subtype is not known.
        /// </summary>
        public string SubTypeName
        {
            get { return Subtype != null ? Subtype.SystemName : null; }
        }

        #region IExplorerObject Members

        public string Name
        {
            get
            {
                if (m_customEntity.IsCloaked)
                    return Utilities.ResourceUtil.GetString("cloaked");
                return m_customEntity.Name;
            }
        }

        public object ContainedObject
        {
            get { return m_customEntity; }
        }

        public ImageInfo GetImage()
        {
            // Keyed by the entity class, so all entities of a class share one 16x16 icon.
            CustomEntitySubtype subtype = Subtype;
            return new ImageInfo(m_customEntity.EntityClassId, subtype != null ? subtype.GetImage(16, 16) : null);
        }

        /// <summary>
        /// Fetches the entity again by its persistable id and keeps the result.
        /// </summary>
        public void RefreshState()
        {
            var found = RequestWrapper.FindCustomEntitiesByPersistableIds(new System.Collections.Generic.List<string> { m_customEntity.PersistableId });
            if (found != null && found.Count > 0 && found[0] != null)
                m_customEntity = found[0];
        }

        #endregion

        #region IDragDropExplorerObject Members

        public bool DragSource
        {
            get { return !m_customEntity.IsCloaked; }
        }

        public IExplorerDropHandler DropHandler
        {
            get
            {
                if (m_dropHandler == null && GetDropHandler != null)
                    m_dropHandler = GetDropHandler(this);
                return m_dropHandler;
            }
        }

        #endregion

        public override bool Equals(object obj)
        {
            CustomEntityExplorerObject other = obj as CustomEntityExplorerObject;
            return other != null && other.m_customEntity.Id == m_customEntity.Id;
        }

        public override int GetHashCode()
        {
            return m_customEntity.Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
