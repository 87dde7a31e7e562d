/*
 * Exposes one file's display values for a properties view. Name, creator, size and location are
 * read from the wrapped FileExplorerObject, and a security view is built once at construction.
 * Selected property values are fetched through the supplied property provider. The provider-backed
 * methods only return values when the provider is a FileObjectTypePropertyProvider; otherwise they
 * return null or an empty string. GetPropertyDefinitions yields definitions in the list form that
 * GetProperties takes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Request.Foundation.Currency;
using Connectivity.Explorer.Document.Properties;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public class FileProperties
    {
        FileExplorerObject m_fileExplorerObject;
        FileSecurityProperties m_securityProperties;
        Explorer.Framework.PropertyProvider m_propertyProvider;

        public FileProperties(FileExplorerObject fileExplorerObject, Explorer.Framework.PropertyProvider provider)
        {
            // FileSecurityProperties runs InitACLs in its own constructor, so building
            // FileProperties already fetches the file's ACL sets.
            m_securityProperties = new FileSecurityProperties( fileExplorerObject );
            m_fileExplorerObject = fileExplorerObject;
            m_propertyProvider = provider;
        }

        /// <summary>
        /// The security properties for the file.
        /// </summary>
        public IEntitySecurityProperties EntitySecurityProperties {get{return m_securityProperties;}}

        public string FileName { get { return m_fileExplorerObject.File.Name; } }
        public string FileCreateUserName { get { return m_fileExplorerObject.File.FileVersion.CreateUserName; } }
        string m_fileLocation = null;
        /// <summary>
        /// Looks up the parent folders only on the first read and caches the full name of the first
        /// one. Later reads reuse m_fileLocation without another lookup.
        /// </summary>
        public string FileLocation { get { return ( m_fileLocation == null ) ? ( m_fileLocation = RequestWrapper.GetParentFolders( m_fileExplorerObject.File )[0].FullName ) : m_fileLocation; } }
        public string FileSize { get { return ConvertFileSizeToKbDisplay(m_fileExplorerObject.File.FileVersion.FileSize); } }


        #region Property Values retrieved from PropertyProvider

        public List<PropertyDefinition> GetPropertyDefinitions()
        {
            // Definitions are taken by key from the provider's Definitions table in this fixed
            // order: check-in date, then vault status.
            List<string> propsStrList = new List<string>();
            propsStrList.Add("CheckInDate");
            propsStrList.Add("File!VaultStatus");

            return propsStrList.ConvertAll<PropertyDefinition>((key) => m_propertyProvider.Definitions[key]);
        }

        public Dictionary<string, object> GetProperties(List<PropertyDefinition> propertyDefinitions)
        {
            Explorer.Document.FileObjectTypePropertyProvider fileObjectPropertyProvider = m_propertyProvider as Document.FileObjectTypePropertyProvider;

            // Returns null rather than an empty dictionary when the provider cannot supply file
            // object properties, so callers must check for null.
            if (fileObjectPropertyProvider == null)
            {
                return null;
            }

            List<Explorer.Framework.IExplorerObject> explorerObjects = new List<Explorer.Framework.IExplorerObject>();

            explorerObjects.Add(m_fileExplorerObject);

            Hashtable results = new Hashtable();

            // The provider fills results as a table keyed by explorer object. Each value is an
            // inner table mapping property name to value.
            fileObjectPropertyProvider.GetExplorerObjectProperties(explorerObjects, propertyDefinitions, results);

            Dictionary<string, object> objects = new Dictionary<string, object>();

            // Only one explorer object is requested, so the nested tables flatten into a single
            // name-to-value dictionary. Add would throw on a repeated property name.
            foreach (DictionaryEntry explorerObject in results)
            {
                Explorer.Framework.IExplorerObject eo = explorerObject.Key as Explorer.Framework.IExplorerObject;
                Hashtable innerResults = explorerObject.Value as Hashtable;
                foreach (DictionaryEntry prop in innerResults)
                {
                    objects.Add(prop.Key.ToString(), prop.Value);
                }
            }

            return objects;
        }

        public string GetDataTip(PropertyDefinition propDef, object currentCellValue)
        {
            FileObjectTypePropertyProvider fileObjectPropertyProvider = m_propertyProvider as FileObjectTypePropertyProvider;

            if (fileObjectPropertyProvider == null)
            {
                return string.Empty;
            }

            // currentCellValue must be non-null, because its ToString text is passed as the
            // display string.
            return fileObjectPropertyProvider.GetDataTip(m_fileExplorerObject, propDef, currentCellValue, currentCellValue.ToString());
        }

        public string GetFileVaultStatusDescription()
        {
            FileObjectTypePropertyProvider fileObjectPropertyProvider = m_propertyProvider as FileObjectTypePropertyProvider;

            if (fileObjectPropertyProvider == null)
            {
                return string.Empty;
            }

            return fileObjectPropertyProvider.GetFileVaultStatusDescription(m_fileExplorerObject);
        }

        #endregion Property Values retrieved from PropertyProvider

        #region Utility functions

        /// <summary>
        /// Rounds down to whole kilobytes with integer division and never shows less than 1. For
        /// example, 0 or 1024 bytes show 1, 1500 shows 1, and 3072 shows 3.
        /// </summary>
        private static string ConvertFileSizeToKbDisplay(Int64 fileSize)
        {
            if (fileSize > 1024)
            {
                return String.Format(Document.Resource.kilobyteAbbrAndValue, fileSize / 1024);
            }
            else
            {
                return String.Format(Document.Resource.kilobyteAbbrAndValue, 1);
            }
        }

        #endregion Utility functions

    }


}
