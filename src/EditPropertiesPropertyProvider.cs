/*
 * Feeds the edit-properties grid with property definitions and values for document files, using
 * EditPropertiesDataModel both as the source of definitions and as the store of retrieved items.
 * The constructor builds the shared EditPropertiesEditor and registers the object as both value
 * provider and definition provider. Value retrieval batches all requested versions and definitions
 * into one Files.GetProperties call and records each returned item on the matching data-model
 * table row. It returns a per-object table of property key to value. Definitions are built from
 * the data model once and cached until LoadDefinitions rebuilds them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Connectivity.Services.Document;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    public class EditPropertiesPropertyProvider : PropertyProvider, PropertyProvider.IPropertyValueProvider, PropertyProvider.IPropertyDefinitionProvider
    {
        private EditPropertiesEditor m_editPropertiesEditor;
        EditPropertiesDataModel m_dataModel;

        public EditPropertiesPropertyProvider(EditPropertiesDataModel dataModel) : base(typeof(DocFile))
        {
            m_dataModel = dataModel;

            //Create the property editor
            m_editPropertiesEditor = new EditPropertiesEditor(m_dataModel);

            //The base class has written the constructor in a way such that we need to do the following
            base.ValueProvider = this;
            base.DefinitionProvider = this;

            Name = Resource.editPropertiesPropertyProviderName;
        }

        #region PropertyProvider.IPropertyValueProvider Members

        public Image GetPropertyHeaderImage(PropertyDefinition propDef)
        {
            return null;
        }

        public string GetCellTextOverride(IExplorerObject explorerObject, PropertyDefinition propDef, string strCurrentValue, object currentValue)
        {
            return null;
        }

        /// <summary>
        /// Every context gets the same grid state, so the grid always opens with the
        /// EditPropertiesGridState column layout.
        /// </summary>
        public Type GetPersistentGridStateType(string context)
        {
            return typeof(EditPropertiesGridState);
        }

        /// <summary>
        /// Background variant that does the whole retrieval in one step and reports once, at 100
        /// percent, with the requested definitions passed back alongside the values.
        /// </summary>
        public void GetPropertyValues(BackgroundWorker worker, PropertyRetrievalArguments args)
        {
            PropertyRetrievalIncrementalResults results = new PropertyRetrievalIncrementalResults();

            results.Values = GetPropertyValues(args);
            results.Definitions = args.Definitions;

            worker.ReportProgress(100, results);
        }

        public PropertyRetrievalValues GetPropertyValues(PropertyRetrievalArguments args)
        {
            Hashtable results = new Hashtable();

            GetExplorerObjectProperties(args.RetrievalObjects, args.Definitions, results);

            return PropertyRetrievalValues.FromHashtable(results);
        }

        /// <summary>
        /// results maps each explorer object to a Hashtable of property key to value, and objects
        /// for which the call returns no items get no entry. For two files with version ids 10 and
        /// 11 and definitions with ids 5 and 7, one call is made with [10, 11] and [5, 7]. An item
        /// for version 10 and definition 5 then lands in results[file10][keyTable[5]].
        /// </summary>
        public void GetExplorerObjectProperties(IEnumerable explorerObjects, IEnumerable properties, Hashtable results)
        {

            //Get a list of file version ids
            ArrayList versionIds = new ArrayList();
            Hashtable tmpTable = new Hashtable();

            //Make a first pass collecting file version ids
            foreach (IExplorerObject explorerObject in explorerObjects)
            {
                // Files are looked up by their current FileVersion. If the same version id appears
                // twice, it is listed twice and the later object replaces the earlier one in
                // tmpTable; objects of other types are ignored.
                if (explorerObject is Connectivity.Services.Document.File)
                {
                    Connectivity.Services.Document.File f = explorerObject as Connectivity.Services.Document.File;
                    Connectivity.Services.Document.FileVersion fver = f.FileVersion;
                    versionIds.Add(fver.VersionId);
                    tmpTable[fver.VersionId] = f;

                }
                else if (explorerObject is Connectivity.Services.Document.FileVersion)
                {
                    Connectivity.Services.Document.FileVersion fver = explorerObject as Connectivity.Services.Document.FileVersion;
                    versionIds.Add(fver.VersionId);
                    tmpTable[fver.VersionId] = fver;
                }
            }

            //Collect a list of the requested keys
            ArrayList keys = new ArrayList();
            Hashtable keyTable = new Hashtable();
            foreach (PropertyDefinition def in properties)
            {
                // Ids are kept distinct for the query, while keyTable maps each id to the key it
                // was requested under. Both version ids and definition ids must be boxed long
                // values, since ToArray(typeof(long)) requires that.
                if (!keys.Contains(def.Id))
                {
                    keys.Add(def.Id);
                }
                keyTable[def.Id] = def.Key;
            }

            //Retrieve properties
            ArrayList items = Files.GetProperties((long[])versionIds.ToArray(typeof(long)), (long[])keys.ToArray(typeof(long)));

            //Get the hashtable of tablerows
            Hashtable tableRows = m_dataModel.TableRows;

            //Append properties to the tablerows
            foreach (Connectivity.Services.Document.File.Property.Item itm in items)
            {
                IExplorerObject o = tmpTable[itm.FileVersionId] as IExplorerObject;
                EditPropertiesDataModel.TableRow r;
                // Every returned item must belong to an object with a table row in the data model,
                // otherwise retrieval stops with an exception. The row stores the item under the
                // data model's key for the definition id, while the result uses the key from
                // keyTable.
                if (tableRows.Contains(o))
                {
                    r = tableRows[o] as EditPropertiesDataModel.TableRow;

                    string key = m_dataModel.GetPropertyDefintionKey(itm.PropertyDefinitionId);

                    r.AddProperty(key, itm);
                }
                else
                {
                    throw new Exception("No TableRow object matches " + o.Name);
                }

                Hashtable h = results[o] as Hashtable;
                if (h == null)
                {
                    h = new Hashtable();
                    results[o] = h;
                }
                string propertyKey = keyTable[itm.PropertyDefinitionId] as string;

                h[propertyKey] = itm.Value;
            }
        }

        #endregion

        #region PropertyProvider.IPropertyDefinitionProdiver Members

        /// <summary>
        /// The setter stores nothing, so the getter always returns the editor built in the
        /// constructor, which shares this provider's data model.
        /// </summary>
        public IPropertyEditor PropertyEditor
        {
            get
            {
                return m_editPropertiesEditor;
            }
            set
            {
            }
        }

        /// <summary>
        /// Built on first read and cached in m_propDefList; later reads return the same collection
        /// until LoadDefinitions replaces it.
        /// </summary>
        public PropertyDefinitions PropertyList
        {
            get
            {
                if (null == m_propDefList)
                {
                    m_propDefList = LoadPropertyListUsingDataModel();
                }
                return m_propDefList;
            }
        }

        public string GetDataTip(IExplorerObject explorerObject, PropertyDefinition propDef, object currentCellValue, string strCurrentValue)
        {
            return null;
        }

        PropertyDefinitions m_propDefList;
        /// <summary>
        /// Always rebuilds from the data model and overwrites the cache that PropertyList serves.
        /// </summary>
        public PropertyDefinitions LoadDefinitions()
        {
            m_propDefList = LoadPropertyListUsingDataModel();
            return m_propDefList;
        }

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

        /// <summary>
        /// Converts each data-model definition into a grid PropertyDefinition keyed by
        /// EditPropertiesDataModel.GetKey, keeping its id, display name and data type. The order
        /// follows Hashtable enumeration, so it is not guaranteed to be stable.
        /// </summary>
        public PropertyDefinitions LoadPropertyListUsingDataModel()
        {
            PropertyDefinitions dstPropDefs = new PropertyDefinitions();
            Hashtable propDefs = m_dataModel.LoadPropertyDefinitions();
            IDictionaryEnumerator ide = propDefs.GetEnumerator();
            while (ide.MoveNext())
            {
                Connectivity.Services.Document.File.Property.Definition def = ide.Value as Connectivity.Services.Document.File.Property.Definition;

                string key = EditPropertiesDataModel.GetKey(def);
                PropertyDefinition dstDef = new PropertyDefinition(def.Id, key, def.DisplayName, def.DataType);
                dstPropDefs.Add(dstDef);
            }
            return dstPropDefs;
        }
    }
}
