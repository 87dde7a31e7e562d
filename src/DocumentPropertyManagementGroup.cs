/*
 * Wraps a file property service group behind IPropertyManagementPropGroup so the generic
 * property-management code can read and edit it. Most members forward straight to the wrapped
 * group. State is converted between int and the definition StateEnum. Child definitions are
 * wrapped in DocumentPropertyManagementDefinition on the way out and unwrapped on the way in. The
 * wrapped child list is built on the first read of Children and then cached.
 */
using System;
using System.Collections.Generic;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class DocumentPropertyManagementGroup : IPropertyManagementPropGroup
    {
        /// <summary>
        /// The wrapped group; edits made through this wrapper change it directly, and the
        /// controller hands this same object to Files when saving.
        /// </summary>
        private Connectivity.Services.Document.File.Property.Group m_propGroup;
		/// <summary>
		/// Cache of wrapped children, null until Children is first read.
		/// </summary>
		private List<IPropertyManagementPropDef> m_childList;

        public DocumentPropertyManagementGroup(Connectivity.Services.Document.File.Property.Group propGroup)
        {
            this.m_propGroup = propGroup;
        }

        /// <summary>
        /// Lets the controller pull out the service group when it sends group batches to Files.
        /// </summary>
        public Connectivity.Services.Document.File.Property.Group Group
        {
            get { return this.m_propGroup; }
        }

        #region IPropertyManagementPropGroup Members

        string IPropertyManagementPropGroup.GetPropertyDefinitionTypeName()
        {
            return PropertyUtils.GetPropertyDefinitionTypeName(this.m_propGroup.DataType);
        }

        string IPropertyManagementPropGroup.DisplayName
        {
            get
            {
                return this.m_propGroup.DisplayName;
            }
            set
            {
                this.m_propGroup.DisplayName = value;
            }
        }

        string IPropertyManagementPropGroup.ColumnName
        {
            get
            {
                return this.m_propGroup.ColumnName;
            }
            set
            {
                this.m_propGroup.ColumnName = value;
            }
        }

        /// <summary>
        /// The integer values match the controller's VoidedStateValue and InUseStateValue, since
        /// both cast the same definition StateEnum.
        /// </summary>
        int IPropertyManagementPropGroup.State
        {
            get
            {
                return (int)this.m_propGroup.State;
            }
            set
            {
                this.m_propGroup.State = (Connectivity.Services.Document.File.Property.Definition.StateEnum)value;
            }
        }

        bool IPropertyManagementPropGroup.IsNewGroup
        {
            get
            {
                return this.m_propGroup.IsNewGroup;
            }
        }

        bool IPropertyManagementPropGroup.IsDefaultGroup
        {
            get
            {
                return this.m_propGroup.IsDefaultGroup;
            }
        }

        long IPropertyManagementPropGroup.UsageCount
        {
            get
            {
                return this.m_propGroup.UsageCount;
            }
            set
            {
                this.m_propGroup.UsageCount = value;
            }
        }

        string IPropertyManagementPropGroup.DataType
        {
            get
            {
                return this.m_propGroup.DataType;
            }
            set
            {
                this.m_propGroup.DataType = value;
            }
        }

        long IPropertyManagementPropGroup.Id
        {
            get
            {
                return this.m_propGroup.Id;
            }
        }

        void IPropertyManagementPropGroup.RemoveAllChildren()
        {
            this.m_propGroup.RemoveAllChildren();
        }

        /// <summary>
        /// Expects a DocumentPropertyManagementDefinition; its PropDef, not the wrapper, is what is
        /// added to the wrapped group.
        /// </summary>
        void IPropertyManagementPropGroup.AddChild(IPropertyManagementPropDef propDef)
        {
            DocumentPropertyManagementDefinition propertyDef = propDef as DocumentPropertyManagementDefinition;
            this.m_propGroup.AddChild(propertyDef.PropDef);
        }

        /// <summary>
        /// Same unwrapping as AddChild: the underlying PropDef is removed from the wrapped group.
        /// </summary>
        void IPropertyManagementPropGroup.RemoveChild(IPropertyManagementPropDef propDef)
        {
            DocumentPropertyManagementDefinition propertyDef = propDef as DocumentPropertyManagementDefinition;
            this.m_propGroup.RemoveChild(propertyDef.PropDef);
        }

		/// <summary>
		/// Built once, sized to the wrapped group's child count, with a new wrapper for each
		/// definition. Later reads return the same list, so changes a caller makes to it stay on
		/// this wrapper.
		/// </summary>
		List<IPropertyManagementPropDef> IPropertyManagementPropGroup.Children
        {
            get
            {
                if (this.m_childList == null)
                {
					this.m_childList = new List<IPropertyManagementPropDef>(this.m_propGroup.Children.Count);

                    foreach (Connectivity.Services.Document.File.Property.Definition propDef in this.m_propGroup.Children)
						this.m_childList.Add(new DocumentPropertyManagementDefinition(propDef));
                }
                return this.m_childList;
            }
        }

        #endregion
    }
}
