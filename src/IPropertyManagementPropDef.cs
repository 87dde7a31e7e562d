namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Interface for property definitions used my the Property Management form.
    /// </summary>
    public interface IPropertyManagementPropDef
    {
        /// <summary>
        /// Gets the type name of the property definition.
        /// </summary>
        string GetPropertyDefinitionTypeName();

        /// <summary>
        /// Gets or sets the display name of the definition.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Gets the column name of the definition.
        /// </summary>
        string ColumnName { get; }

        /// <summary>
        /// Gets or sets the state of the definition.
        /// </summary>
        int State { get; set; }

        /// <summary>
        /// Returns the original display name assigned to the definition. Get only.
        /// </summary>
        string OriginalDisplayName { get; }

        /// <summary>
        /// Gets the data type of the definition. The data type is a vendor-based data type.
        /// </summary>
        string DataType { get; }

        /// <summary>
        /// Gets the usage count for the property.
        /// </summary>
        long UsageCount { get; }

        /// <summary>
        /// Determines whether the definition represents an out-of-the-box system property. Get only.
        /// </summary>
        bool IsDefaultProperty { get; }
    }
}
