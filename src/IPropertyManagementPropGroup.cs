using System.Collections.Generic;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface for property definition groups used by the Property Management form.
    /// </summary>
    public interface IPropertyManagementPropGroup
    {
        /// <summary>
        /// Gets the type name of the property definition group.
        /// </summary>
        string GetPropertyDefinitionTypeName();

        /// <summary>
        /// Gets or sets the display name of the group.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the column name of the group.
        /// </summary>
        string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the state of the group.
        /// </summary>
        int State { get; set; }

        /// <summary>
        /// Determines whether this grou is a new group.
        /// </summary>
        bool IsNewGroup { get; }

        /// <summary>
        /// Determines whether this group is a default/system group. 
        /// </summary>
        bool IsDefaultGroup { get; }

        /// <summary>
        /// Gets or sets the usage count for the group.
        /// </summary>
        long UsageCount { get; set; }

        /// <summary>
        /// Gets or sets the group data type.
        /// </summary>
        string DataType { get; set; }

        /// <summary>
        /// Gets the id of the property group.
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Removes all children definitions from the group.
        /// </summary>
        void RemoveAllChildren();

        /// <summary>
        /// Adds a child definition to the group.
        /// </summary>
        /// <param name="propDef">Definition to add.</param>
        void AddChild(IPropertyManagementPropDef propDef);

        /// <summary>
        /// Removes a child definition from the group.
        /// </summary>
        /// <param name="propDef">The definition to remove.</param>
        void RemoveChild(IPropertyManagementPropDef propDef);

        /// <summary>
        /// Provides a list of definition child items that are stored in this group.
        /// </summary>
        List<IPropertyManagementPropDef> Children { get; }
    }
}
