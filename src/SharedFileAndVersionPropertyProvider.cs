/*
 * Base provider shared by the file and file-version providers. It builds the column definitions,
 * supplies header images and data tips for well-known keys, and holds the resource texts and
 * definition lists that derived providers use when they compute values. InitPropertyList fills two
 * lists from the cached definitions. For each datetime property it adds a date-only and a
 * time-only special column, whose key is the source key plus a nine-character suffix, and then it
 * appends the file type, attachments and on-site specials. Derived classes index
 * m_internalPropertyList by key, so InitPropertyList or LoadDefinitions must have run first.
 * Changing user-defined definitions or constraints throws NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Proxies.Document;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for SharedFileAndVersionPropertyProvider.
    /// </summary>
    public class SharedFileAndVersionPropertyProvider 
        : PropertyProvider
    {
        #region Attributes

        /// <summary>
        /// Suffix added to a datetime key for its time-only column. It is nine characters long,
        /// which the value code relies on when stripping it.
        /// </summary>
        public const string TIME_ONLY_EXTENSION = "!timeonly";
        /// <summary>
        /// Same length as the time suffix, so one strip length serves both.
        /// </summary>
        public const string DATE_ONLY_EXTENSION = "!dateonly";
        /// <summary>
        /// Every definition, including the special ones, used as a key lookup when values are
        /// computed. Replaced on each InitPropertyList call.
        /// </summary>
        protected PropertyDefinitions m_internalPropertyList;
        /// <summary>
        /// Definitions returned to callers as the grid's columns; filled with the same entries as
        /// the internal list.
        /// </summary>
        protected PropertyDefinitions m_propertyList;
        /// <summary>
        /// Optional cached folder data; null means values are fetched through Files.GetProperties.
        /// Set by derived constructors.
        /// </summary>
        protected FolderViewData m_folderViewData;

        #region Grid column data tips.

        /// <summary>
        /// Resource texts read once per instance. The attachments pair becomes the cell value, and
        /// the linked and locked pairs become data tips.
        /// </summary>
        protected string m_hasAttachments = Utilities.ResourceUtil.GetString("gridHasAttachmentsToolTip");
        protected string m_noAttachments = Utilities.ResourceUtil.GetString("gridNoAttachmentsToolTip");
        protected string m_isLinked = Utilities.ResourceUtil.GetString("gridIsLinkedToolTip");
        protected string m_notLinked = Utilities.ResourceUtil.GetString("gridNotLinkedToolTip");
        protected string m_isLocked = Utilities.ResourceUtil.GetString("propertyLockedTooltip");
        protected string m_notLocked = Utilities.ResourceUtil.GetString("propertyNotLockedTooltip");
        protected string m_isLocal = Utilities.ResourceUtil.GetString("isLocalToolTip");
        protected string m_isRemote = Utilities.ResourceUtil.GetString("isRemoteToolTip");

        #endregion
        
        #endregion

        #region Constructors

        /// <summary>
        /// Lets a derived provider name its object type; the parameterless form uses DocFile.
        /// </summary>
        public SharedFileAndVersionPropertyProvider(Type objectType)
            :base(objectType)
        {}

        public SharedFileAndVersionPropertyProvider()
            : base(typeof(DocFile))
        {
        }

        #endregion

        #region IPropertyDefinitionProvider impl

        /// <summary>
        /// Rebuilds both lists from scratch, so calling it again discards earlier definitions,
        /// including those added since.
        /// </summary>
        public virtual PropertyDefinitions InitPropertyList()
        {
            m_propertyList = new PropertyDefinitions();
            m_internalPropertyList = new PropertyDefinitions();

            // Bulk load all the user defined and built in definitions.
            ArrayList propList = CachedPropertyList.GetPropertyArrayList();

            // Custom properties fist.
            if (propList != null)
            {
                // Each cached definition object is shared by both lists and is changed in place
                // when it is a datetime.
                foreach (PropertyDefinition propDef in propList)
                {

                    m_internalPropertyList.Add(propDef);
                    m_propertyList.Add(propDef);


                    // Break date times into two columns.
                    if (propDef.DataType.ToLower() == "datetime")
                    {
                        // The "g" format shows the date with a short time in the combined column.
                        propDef.FormatString = "g";

                        // The date column has id 0 and Special source because it is computed, not
                        // stored. Its name is a formatted resource that includes the source name,
                        // and "d" shows the date only.
                        PropertyDefinition dateTimeDate = new PropertyDefinition(0, propDef.Key + DATE_ONLY_EXTENSION,
                            Utilities.ResourceUtil.Format("dateOnlyCustomProperty", propDef.Name), "DateTime");
                        dateTimeDate.Source = PropertyDefinition.PropertyDefinitionSource.Special;
                        dateTimeDate.FormatString = "d";
                        m_propertyList.Add(dateTimeDate);
                        m_internalPropertyList.Add(dateTimeDate);

                        // The time column follows the same pattern with the "t" format; for
                        // example, key "X" yields "X!dateonly" and "X!timeonly".
                        PropertyDefinition dateTimeTime = new PropertyDefinition(0, propDef.Key + TIME_ONLY_EXTENSION,
                            Utilities.ResourceUtil.Format("timeOnlyCustomProperty", propDef.Name), "DateTime");

                        dateTimeTime.Source = PropertyDefinition.PropertyDefinitionSource.Special;
                        dateTimeTime.FormatString = "t";
                        m_propertyList.Add(dateTimeTime);
                        m_internalPropertyList.Add(dateTimeTime);
                    }

                }
            }

            // File type property.
            PropertyDefinition fileTypeDef = 
                new PropertyDefinition(0, "FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string",
                    Utilities.ResourceUtil.GetString("propertyFileTypeName"), "string");
                // Special source sends these definitions to the per-object computation instead of
                // the server query.
                fileTypeDef.Source = PropertyDefinition.PropertyDefinitionSource.Special;
                m_propertyList.Add(fileTypeDef);
                m_internalPropertyList.Add(fileTypeDef);

            // Attachments property.
            PropertyDefinition attachmentsDef =
                new PropertyDefinition(0, "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string",
                    Utilities.ResourceUtil.GetString("propertyAttachmentsName"), "string");
                attachmentsDef.Source = PropertyDefinition.PropertyDefinitionSource.Special;
                m_propertyList.Add(attachmentsDef);
                m_internalPropertyList.Add(attachmentsDef);

            // Local/Remote
            PropertyDefinition onSiteDef = 
                new PropertyDefinition(0, "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit", 
                    Utilities.ResourceUtil.GetString("propertyOnSite"), "string", Utilities.ResourceUtil.GetString("propertyOnSiteTooltip"));
                // Unlike the other specials, the on-site definition also carries a tooltip
                // argument.
                onSiteDef.Source = PropertyDefinition.PropertyDefinitionSource.Special;
                m_propertyList.Add(onSiteDef);
                m_internalPropertyList.Add(onSiteDef);

            // Only the public list is returned; the internal list stays for lookups by key.
            return m_propertyList;
        }

        public virtual PropertyDefinitions LoadDefinitions()
        {
            // Invalidates the cached list before rebuilding, so InitPropertyList does not reuse
            // the earlier cached definitions.
            CachedPropertyList.Invalidate();
            return InitPropertyList();
        }

        /// <summary>
        /// This and every definition and constraint method below throw NotImplementedException, so
        /// callers must not use them on this provider.
        /// </summary>
        public PropertyDefinitions LoadDefinitions(PropertyDefinition.PropertyDefinitionSource source)
        {
            throw new NotImplementedException("LoadDefinitions by Source is not yet implemented for this provider");
        }

        public IList<PropertyDefinition> AddUserDefinedDefinitions(IList<PropertyDefinition> defs)
        {
            throw new NotImplementedException("AddUserDefinedDefinitions not yet implemented for this provider");
        }

        public void UpdateUserDefinedDefinition(PropertyDefinition def)
        {
            throw new NotImplementedException("UpdateUserDefinedDefinition not yet implemented for this provider");
        }

        public void DeleteUserDefinedDefinitions(IEnumerable<PropertyDefinition> defs)
        {
            throw new NotImplementedException("DeleteUserDefinedDefinitions not yet implemented for this provider");
        }

        public IEnumerable<PropertyConstraint> LoadConstraints()
        {
            throw new NotImplementedException("LoadConstraints not yet implemented for this provider");
        }

        public PropertyConstraint AddConstraint(PropertyDefinition def, PropertyConstraint constraint)
        {
            throw new NotImplementedException("AddConstraint not yet implemented for this provider");
        }

        public void UpdateConstraint(PropertyDefinition def, PropertyConstraint constraint)
        {
            throw new NotImplementedException("UpdateConstraint not yet implemented for this provider");
        }

        public void DeleteConstraint(PropertyDefinition def, PropertyConstraint constraint)
        {
            throw new NotImplementedException("DeleteConstraint not yet implemented for this provider");
        }

        #endregion

        #region IPropertyValueProviderExtension

        /// <summary>
        /// Header icons exist only for known keys; any other column gets null, meaning no image.
        /// </summary>
        public virtual System.Drawing.Image GetPropertyHeaderImage(PropertyDefinition propDef)
        {
            System.Drawing.Image headerImage = null;
            if (propDef.Key == "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string")
            {
                headerImage = FrameworkImages.GetImage(FrameworkImages.ImageIds16.Links);
            }
            else if (propDef.Key == "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit")
            {
                headerImage = FrameworkImages.GetImage(FrameworkImages.ImageIds16.DocumentNetworkLocation);
            }
            else if (propDef.Key == "FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string")
            {
                headerImage = FrameworkImages.GetImage(FrameworkImages.ImageIds16.Document);
            }
            else if (propDef.Key == "3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit")
            {
                headerImage = VaultImages.GetImage(VaultImages.ImageIds16.To);
            }
            else if (propDef.Key == "VaultStatus!569272ec-20e3-4fb1-8c29-a980eae7966a!string")
            {
            	headerImage = DocumentImages.GetImage(DocumentImages.ImageIds16.VaultStatusNotCheckedOutCurrent);
            }
            else if (propDef.Key == "3!4b42be8a-137a-401c-b9b2-2eaf8619224a!bit")
            {
                headerImage = FrameworkImages.GetImage(FrameworkImages.ImageIds16.ObjectLocked);
            }
            else if (propDef.Key == "5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar")
            {
                headerImage = FrameworkImages.GetImage(FrameworkImages.ImageIds16.FileStatus);
            }

            return headerImage;
        }

        /// <summary>
        /// Returns the data tip specific to the cell. The property and the object that the row represents
        /// are guarenteed to not be null.
        /// </summary>
        /// <param name="explorerObject">The object that the row represents.</param>
        /// <param name="propDef">The property being requested.</param>
        /// <param name="currentCellValue">The object that is stored in the cell.</param>
        /// <param name="strCurrentValue">The "display" value of the cell using the property formatter</param>
        public virtual string GetDataTip(IExplorerObject explorerObject, PropertyDefinition propDef, 
            object currentCellValue, string strCurrentValue)
        {
            // Null means there is no specific tip for this cell.
            string dataTip = null;
            // Linked Property
            if (propDef.Key == "3!84f067ca-dcfb-4864-b2bd-7a5671bf553a!bit")
            {
                // Compares the display text with "True", so the result depends on the formatter's
                // exact output.
                dataTip = (strCurrentValue == "True") ? m_isLinked : m_notLinked;
            }

            // Locked Property
            else if (propDef.Key == "3!4b42be8a-137a-401c-b9b2-2eaf8619224a!bit")
            {
                dataTip = (strCurrentValue == "True") ? m_isLocked : m_notLocked;
            }

            // File Status Property
            else if (propDef.Key == "5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar")
            {
                string valueString = string.Empty;

                // The status comes from the file for both File and FileVersion rows, not from the
                // cell value.
                if (explorerObject is File)
                {
                    File curFile = explorerObject as File;
                    valueString = curFile.FileStatus.ToString();
                }
                else if (explorerObject is FileVersion)
                {
                    FileVersion curFileVersion = explorerObject as FileVersion;
                    valueString = curFileVersion.File.FileStatus.ToString();
                }

                // Only three statuses have tips; any other status leaves the tip null.
                if (valueString == DocumentServiceProxy.FileStatus.NeedsUpdating.ToString())
                {
                    dataTip = Utilities.ResourceUtil.GetString("propFileStatusNeedsUpdating");
                }
                else if (valueString == DocumentServiceProxy.FileStatus.Unknown.ToString())
                {
                    dataTip = Utilities.ResourceUtil.GetString("propFileStatusUnknown");
                }
                else if (valueString == DocumentServiceProxy.FileStatus.UpToDate.ToString())
                {
                    dataTip = Utilities.ResourceUtil.GetString("propFileStatusUpToDate");
                }
            }

            return dataTip;
        }

        /// <summary>
        /// Alows the provider to override the text to output for the cell.
        /// </summary>
        /// <param name="explorerObject">The object that owns the cell.</param>
        /// <param name="propDef">The property being output.</param>
        /// <param name="strCurrentValue">The current display value of the cell.</param>
        /// <param name="currentValue">The currenet value of the cell.</param>
        /// <returns>The new display value of the cell, null if the provider does not override the return value.</returns>
        public virtual string GetCellTextOverride(IExplorerObject explorerObject, PropertyDefinition propDef, string strCurrentValue,
            object currentValue)
        {
            // The base class never overrides cell text; derived classes may return a replacement.
            return null;
        }

        #endregion

    }
}
