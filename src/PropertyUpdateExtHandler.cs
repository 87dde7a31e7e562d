/*
 * Writes property values into OLE compound files through their property set storage.
 * UpdateProperties either gives every record a fixed reason when the file is not compound, or
 * opens the storage once, writes each record's new value to each of its property definitions, and
 * releases the storage at the end. CanEditProperties limits editing to a fixed list of Office,
 * Project and Visio extensions.
 */
using System;
using System.Text;
using Connectivity.Services.Document;
using Connectivity.Services.Document.FileDocument;
using Connectivity.Services.Document.User;
using System.IO;
using Connectivity.Services.Document.PropertyDefinition;
using Connectivity.Proxies.Document;

namespace Connectivity.Explorer.Document
{
    public class PropertyUpdateExtHandler : IPropertyUpdateExtensionHandler
    {
        public PropertyUpdateExtHandler() { }

        #region IPropertyUpdateExtensionHandler Members

        public void UpdateProperties(string fullPath, PropertyUpdateExtensionHandlerRecord[] records, bool bDesignDoc)
        {
            // A file that is not compound is not opened: each record only gets the resource reason
            // text, and its Success flag is not assigned.
            if (!PropertyUpdateUtils.IsCompoundFile(fullPath))
            {
                for (int i = 0; i < records.Length; ++i)
                {
                    records[i].Reason = Utilities.ResourceUtil.GetString("propertyEditResultReason");
                }
                return;
            }

            // Get OLE property set storage
            IPropertySetStorage propSetStg = PropertyUpdateUtils.GetPropertySetStorage(fullPath);
            foreach (PropertyUpdateExtensionHandlerRecord r in records)
            {
                r.UpdateBom = false;
                bool propBeingEdited = false;
                foreach (Connectivity.Services.Document.File.Property.Definition propDef in r.PropDefs)
                {
                    try
                    {
                        PropertyStorage propStg = new PropertyStorage(propSetStg);
                        // Until one definition reports true, a false result breaks out of the
                        // record's remaining definitions before Success is assigned. After the
                        // first true, later results are stored but not checked. Example:
                        // definition A returns true and B returns false; both results are stored
                        // and Success stays true.
                        bool setBefore = propStg.UpdateProperties(propDef, r.NewValue);

                        r.SetPropValueSet(propDef, setBefore);
                        if (!propBeingEdited)
                        {
                            if (!setBefore)
                            {
                                break;
                            }
                            propBeingEdited = true;
                        }
                        // Record that at least one prop was set
                        r.Success = propBeingEdited;
                    }
                    catch (System.Exception e)
                    {
                        // An exception from one definition sets Success to false and uses the
                        // exception text as the reason, but the loop goes on, so a later
                        // definition can set Success back to true.
                        r.Success = false;
                        r.Reason = e.Message;
                    }
                }
            }
            PropertyUpdateUtils.ReleasePropertySetStorage(propSetStg);
        }
 
        public bool SupportsPropertyCreation(string extension)
        {
            return true;
        }
 
        public bool CanEditProperties(string fileName)
        {
            FileInfo thisFile = new FileInfo(fileName);
            // The extension is compared in lower case, so ".DOC" matches; a name with no extension
            // gives an empty string and returns false.
            string fileExtension = thisFile.Extension.ToLower();
            switch (fileExtension)
            {
                case ".doc":
                case ".dot":
                case ".xls":
                case ".xlt":
                case ".xla":
                case ".ppt":
                case ".pot":
                case ".ppa":
                case ".mpp"://ms project
                case ".mpt":
                case ".vsd":
                case ".vst":
                    return true;
                default:
                    return false;
            }
        }

        public bool IsEquivelanceProperty(Connectivity.Services.Document.File.Property.Definition propDef)
        {
            return false;
        }
        #endregion

    }
}
