/*
 * Adapts file property groups and definitions to the explorer's generic property-management
 * interfaces. GetInitialData loads all groups through Files and wraps each in a
 * DocumentPropertyManagementGroup, dropping one fixed property from a group when the item service
 * proxy is not discovered on the connection. ProcessChanges unwraps the edited groups and
 * definitions and sends them to Files in batches, then raises the static DocumentPropertiesChanged
 * event if any batch was sent. Definitions are held only inside groups, so callers reach them
 * through each group's Children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Connectivity.Explorer.Framework;
using Utilities;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document
{
    public class DocumentPropertyManagementController : IPropertyManagementController
    {
        /// <summary>
        /// Display name of this property source, read once from resources in the constructor and
        /// returned by SourceName.
        /// </summary>
        string m_sourceName;

        public delegate void DocumentPropertiesChangedDelegate(object sender);
        /// <summary>
        /// Static, so handlers attached here hear from every controller instance; it is raised only
        /// by ProcessChanges after at least one batch was sent.
        /// </summary>
        public static event DocumentPropertiesChangedDelegate DocumentPropertiesChanged;

        public DocumentPropertyManagementController()
        {
            this.m_sourceName = Utilities.ResourceUtil.GetString("fileSource");
        }

        #region IPropertyManagementController Members

        string IPropertyManagementController.SourceName
        {
            get
            {
                return this.m_sourceName;
            }
        }

        bool IPropertyManagementController.SupportsMerge
        {
            get
            {
                return true;
            }
        }

        bool IPropertyManagementController.SupportsItemStates
        {
            get
            {
                return true;
            }
        }

        bool IPropertyManagementController.SupportsUsageCount
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Passes name as both of the first two group constructor arguments, then wraps the new
        /// group so the framework sees only the interface.
        /// </summary>
        IPropertyManagementPropGroup IPropertyManagementController.CreateGroup(string name, string dataType)
        {
            Connectivity.Services.Document.File.Property.Group propGroup = new Connectivity.Services.Document.File.Property.Group(name, name, dataType);
            DocumentPropertyManagementGroup propMgtGroup = new DocumentPropertyManagementGroup(propGroup);
            return propMgtGroup;
        }

        /// <summary>
        /// Expects a DocumentPropertyManagementDefinition; for any other implementation the as cast
        /// yields null and reading PropDef would throw.
        /// </summary>
        bool IPropertyManagementController.IsPropertyVoided(IPropertyManagementPropDef propDef)
        {
            DocumentPropertyManagementDefinition docPropDef = (propDef as DocumentPropertyManagementDefinition);
            return (docPropDef.PropDef.State == Connectivity.Services.Document.File.Property.Definition.StateEnum.Voided);
        }

        /// <summary>
        /// Compares a raw integer against the Voided enum value, the same integer that
        /// VoidedStateValue returns and that a group's State property uses.
        /// </summary>
        bool IPropertyManagementController.IsStateVoided(int state)
        {
            return (state == (int)Connectivity.Services.Document.File.Property.Definition.StateEnum.Voided);
        }

        int IPropertyManagementController.VoidedStateValue
        {
            get
            {
                return (int)Connectivity.Services.Document.File.Property.Definition.StateEnum.Voided;
            }
        }

        int IPropertyManagementController.InUseStateValue
        {
            get
            {
                return (int)Connectivity.Services.Document.File.Property.Definition.StateEnum.InUse;
            }
        }

        /// <summary>
        /// defList is always null here, because every definition is reached through the Children of
        /// the returned groups.
        /// </summary>
        void IPropertyManagementController.GetInitialData(out List<IPropertyManagementPropGroup> groupList, out List<IPropertyManagementPropDef> defList)
        {
            ArrayList propGroups = Files.GetAllPropertyGroups();
            
            // Create an empty list bacause this implementation stores all of its definitions inside of the groups.
            groupList = new List<IPropertyManagementPropGroup>();
            defList = null;
            DocumentPropertyManagementGroup group;

            foreach (Connectivity.Services.Document.File.Property.Group propGroup in propGroups)
            {
                group = new DocumentPropertyManagementGroup(propGroup);
                // The fixed property below is removed only when the item service proxy has not
                // been discovered on the current connection.
                if (!VaultExplorerAppBase.Instance.VaultManager.Connection.IsProxyDiscovered("Connectivity.Proxies.Item", "Connectivity.Proxies.Item.ItemServiceMethods"))
				{
                    // Stays -1 when no child matches, so nothing is removed; the break means at
                    // most the first match is removed.
                    int propIndexToBeRemoved = -1;
                    for(int i=0; i < propGroup.Children.Count; i++)
                    {
                        Connectivity.Services.Document.File.Property.Definition child = propGroup.Children[i] as Connectivity.Services.Document.File.Property.Definition;
                        // The key joins identifier, lowercased property set id and data type with
                        // '!', so the set id match ignores case while identifier and data type
                        // must match exactly.
                        string propFullName = child.PropertyIdentifier + '!' + child.PropertySetId.ToLower() + '!' + child.DataType;
						if (propFullName.CompareTo("3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit") == 0)
						{
                            propIndexToBeRemoved = i;
							break;
						}
                    }
                    if (propIndexToBeRemoved >= 0)
                    {
                        // The wrapper above was created before this removal, but it builds its
                        // child list lazily from Children on first read, so the removed definition
                        // does not appear in it.
                        propGroup.Children.RemoveAt(propIndexToBeRemoved);
                    }
               	}
                groupList.Add(group);
            }
        }

        /// <summary>
        /// All six lists must be non-null, since each Count is read. Batches go out in a fixed
        /// order: deleted, new and updated groups, then voided, unvoided and renamed definitions,
        /// and an empty list skips its call. For example, with only two changed definitions, one
        /// UpdatePropertyDisplayNames batch holding both is sent and true is returned.
        /// </summary>
        bool IPropertyManagementController.ProcessChanges(List<IPropertyManagementPropGroup> deletedGroups, List<IPropertyManagementPropGroup> newGroups, List<IPropertyManagementPropGroup> updatedGroups, List<IPropertyManagementPropDef> voidedProps, List<IPropertyManagementPropDef> unvoidedProps, List<IPropertyManagementPropDef> changedProps)
        {
            bool processed = false;

            if (deletedGroups.Count > 0)
            {
                ArrayList deleteGroups = new ArrayList();

                // The foreach cast requires each entry to be a DocumentPropertyManagementGroup;
                // the wrapped service groups are gathered into an untyped ArrayList for Files.
                foreach (DocumentPropertyManagementGroup docPropGroup in deletedGroups)
                {
                    deleteGroups.Add(docPropGroup.Group);
                }
                Files.DeletePropertyGroups(deleteGroups);
                processed = true;               
            }

            if (newGroups.Count > 0)
            {
                ArrayList addGroups = new ArrayList();

                foreach (DocumentPropertyManagementGroup docPropGroup in newGroups)
                {
                    addGroups.Add(docPropGroup.Group);
                }
                Files.AddPropertyGroups(addGroups);
                processed = true;
            }

            if (updatedGroups.Count > 0)
            {
                ArrayList updGroups = new ArrayList();

                foreach (DocumentPropertyManagementGroup docPropGroup in updatedGroups)
                {
                    updGroups.Add(docPropGroup.Group);
                }
                Files.UpdatePropertyGroups(updGroups);
                processed = true;
            }

            if (voidedProps.Count > 0)
            {
                ArrayList voidProps = new ArrayList();
                
                // Definitions are unwrapped the same way: each entry must be a
                // DocumentPropertyManagementDefinition, and its PropDef is what Files receives.
                foreach (DocumentPropertyManagementDefinition propDef in voidedProps)
                {
                    voidProps.Add(propDef.PropDef);
                }
                Files.VoidPropertyDefinitions(voidProps);
                processed = true;                
            }

            if (unvoidedProps.Count > 0)
            {
                ArrayList unvoidProps = new ArrayList();

                foreach (DocumentPropertyManagementDefinition propDef in unvoidedProps)
                {
                    unvoidProps.Add(propDef.PropDef);
                }
                Files.UnvoidPropertyDefinitions(unvoidProps);
                processed = true;
            }

            if (changedProps.Count > 0)
            {
                ArrayList changeProps = new ArrayList();

                foreach (DocumentPropertyManagementDefinition propDef in changedProps)
                {
                    changeProps.Add(propDef.PropDef);
                }
                Files.UpdatePropertyDisplayNames(changeProps);
                processed = true;
            }

            // Fired once per call, however many batches were sent, and only when at least one was.
            if (processed) 
			{
				if(DocumentPropertyManagementController.DocumentPropertiesChanged != null)
					DocumentPropertyManagementController.DocumentPropertiesChanged(this);
			}

            return processed;          
        }

        #endregion
    }
}
