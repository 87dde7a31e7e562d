using System.Collections.Generic;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Defines the interfact that property management controllers need to implement. They are called by the
    /// property manager to perform retrieval and updates of property definitions and property definition groups.
    /// </summary>
    public interface IPropertyManagementController
    {
        /// <summary>
        /// Provides the name of the Source that the controller is updating. Get only.
        /// </summary>
        string SourceName { get; }

        /// <summary>
        /// Indicates whether the controller supports merging of property definitions. 
        /// </summary>
        bool SupportsMerge { get; }

        /// <summary>
        /// Indicates whether the controller should display the property/group states.
        /// </summary>
        bool SupportsItemStates { get; }

        /// <summary>
        /// Indicates whether the controller should display the property usage count.
        /// </summary>
        bool SupportsUsageCount { get; }

        /// <summary>
        /// Applies the changes made to the property definitions and gropus and persist those changes in the backing
        /// store the controller is associated with.
        /// </summary>
        /// <param name="deletedGroups">List of IPropertyManagementPropGroup deleted groups.</param>
        /// <param name="newGroups">List of IPropertyManagementPropGroup new groups.</param>
        /// <param name="updatedGroups">List of IPropertyManagementPropGroup updated groups.</param>
        /// <param name="voidedProps">List of IPropertyManagementPropDef voided properties.</param>
        /// <param name="unvoidedProps">List of IPropertyManagementPropDef unvoided properties.</param>
        /// <param name="changedProps">List of IPropertyManagementPropDef changed properties.</param>
        /// <returns>True for success, false for failure.</returns>
        bool ProcessChanges(  
            List<IPropertyManagementPropGroup> deletedGroups,
            List<IPropertyManagementPropGroup> newGroups,
            List<IPropertyManagementPropGroup> updatedGroups,
            List<IPropertyManagementPropDef> voidedProps,
            List<IPropertyManagementPropDef> unvoidedProps,
            List<IPropertyManagementPropDef> changedProps
        );

        /// <summary>
        /// Creates an IPropertyManagementPropGroup, and sets the it's name and dataType.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <param name="dataType">The data type of the group.</param>
        /// <returns>The IPropertyManagementPropGroup</returns>
        IPropertyManagementPropGroup CreateGroup(string name, string dataType);

        /// <summary>
        /// Determines whether the supplied IPropertyManagementPropDef is marked for voiding.
        /// </summary>
        /// <param name="propDef">The IPropertyManagementPropDef to check.</param>
        /// <returns>True if the IPropertyManagementPropDef is voided.</returns>
        bool IsPropertyVoided(IPropertyManagementPropDef propDef);

        /// <summary>
        /// Determines whether the supplied state integer value represents a voided state.
        /// </summary>
        /// <param name="state">The state to test.</param>
        /// <returns>True if the supplied state value is marked for voiding.</returns>
        bool IsStateVoided(int state);

        /// <summary>
        /// Provides the value of the 'voided' state.
        /// </summary>
        int VoidedStateValue { get; }

        /// <summary>
        /// Provides the value of the 'in-use' data state.
        /// </summary>
        int InUseStateValue { get; }

        /// <summary>
        /// Provides the initial data state to the calling method.
        /// </summary>
        /// <param name="groupList">List of IPropertyManagementPropGroup</param>
        /// <param name="defList">List of IPropertyManagementPropDef</param>
        void GetInitialData(out List<IPropertyManagementPropGroup> groupList, out List<IPropertyManagementPropDef> defList);
    }
}
