/*
 * Supplies the grid's property definitions and values for file versions, building on the shared
 * file/version provider and registering itself as both definition and value provider.
 * GetExplorerObjectProperties does the work: it maps each File (through its latest version) or
 * FileVersion to a version id, fetches stored values from FolderViewData's cache or from
 * Files.GetProperties, and then computes the special columns (file type, attachments, on-site,
 * vault path, date-only and time-only splits) and image values. The BackgroundWorker overload
 * splits definitions into string and image groups and reports each part as progress. It sets
 * m_useThreading so the inner method leaves images to PropertyUtils.ProcessMimeProperties. Results
 * are a Hashtable keyed by row object, and each entry is a Hashtable from property key to value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Connectivity.Application.VaultBase;
using Connectivity.Explorer.Framework;
using Connectivity.Proxies.Document;
using Connectivity.Proxies.Utils;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Summary description for FileVersionObjectTypePropertyProvider.
    /// </summary>
    public class FileVersionObjectTypePropertyProvider :
        SharedFileAndVersionPropertyProvider,
        PropertyProvider.IPropertyDefinitionProvider,
        PropertyProvider.IPropertyValueProvider
    {

        #region Attributes
        /// <summary>
        /// Editor exposed through the PropertyEditor property; this class only stores it and hands
        /// it back.
        /// </summary>
        private IPropertyEditor m_editor;
        /// <summary>
        /// True while the BackgroundWorker overload runs; it tells GetExplorerObjectProperties to
        /// skip image properties, because the separate MIME passes load those. It is set only when
        /// a worker is passed.
        /// </summary>
        private bool m_useThreading;
        #endregion

        #region Events

        /// <summary>
        /// Raised for each special, non-date definition of each FileVersion row; a handler that
        /// returns true has supplied the value itself, so the built-in switch below is skipped.
        /// </summary>
        public event GetFileVersionCustomPropertyDelegate GetFileVersionCustomPropertyEvent;
        #endregion

        #region Constructors

        public FileVersionObjectTypePropertyProvider()
            : base(typeof(DocFileVersion))
        {
            // The display name is read from resources, and both provider roles point back to this
            // same instance.
            Name = Utilities.ResourceUtil.GetString("fileVersionObjectTypeName"); ;
            DefinitionProvider = this;
            ValueProvider = this;
        }

        public FileVersionObjectTypePropertyProvider(string name)
            : this()
        {
        }

        /// <summary>
        /// With folder view data, latest versions and property values come from its cache instead
        /// of Files.GetProperties.
        /// </summary>
        public FileVersionObjectTypePropertyProvider(string name, FolderViewData folderViewData)
            : this(name)
        {
            m_folderViewData = folderViewData;
        }

        #endregion

        #region IPropertyDefinitionProvider impl
        /// <summary>
        /// Starts from the base tip (linked, locked, file status) and replaces it only for the
        /// OnSite column on FileVersion rows.
        /// </summary>
        public override string GetDataTip(IExplorerObject explorerObject, PropertyDefinition propDef, object currentCellValue, string strCurrentValue)
        {
            string dataTip = base.GetDataTip(explorerObject, propDef, currentCellValue, strCurrentValue);
            FileVersion curFileVersion = explorerObject as FileVersion;

            switch (propDef.Key)
            {
                case "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit":
                    {
                        // A row that is not a FileVersion keeps whatever tip the base class chose.
                        if (curFileVersion == null)
                        {
                            break;
                        }
                        if (curFileVersion.OnSite)
                        {
                            dataTip = Utilities.ResourceUtil.GetString("isLocalToolTip");
                        }
                        else
                        {
                            dataTip = Utilities.ResourceUtil.GetString("isRemoteToolTip");
                        }
                    }
                    break;

                default:
                    break;
            }




            return dataTip;
        }




        /// <summary>
        /// Retrieves the property values in parts, reporting each part through the background worker.
        /// </summary>
        public void GetPropertyValues(BackgroundWorker worker, PropertyProvider.PropertyRetrievalArguments args)
        {
            // An empty selection returns at once, with no progress reported and m_useThreading
            // unchanged.
            if (args.RetrievalObjects.Length == 0) return;

            // This must be set before the string pass, so images are not also fetched inside
            // GetExplorerObjectProperties.
            if (worker != null) m_useThreading = true;

            // Break the definitions list into two
            // 1.) custom ones that will multithread and will be stored quickly as strings.
            // 2.) special file related ones that will need to be multithreaded because MIMEs have
            //      part limitations.
            PropertyDefinitions stringDefs = new PropertyDefinitions();
            PropertyDefinitions mimeDefs = new PropertyDefinitions();
            foreach (PropertyDefinition propDef in args.Definitions)
            {
                // The data type comparison ignores case, so "Image" and "IMAGE" also go to the
                // MIME group.
                if (string.Compare(propDef.DataType, "image", true) == 0)
                {
                    mimeDefs.Add(propDef);
                }
                else
                {
                    stringDefs.Add(propDef);
                }
            }


            // figure out part count.
            int partCount = 0;
            int curPart = 1;
            // One part covers all string definitions together, plus however many MIME passes the
            // image count needs for this many objects. For example, string definitions plus 2
            // passes give 3 parts.
            partCount = (stringDefs.Count > 0 ? 1 : 0) +
                Connectivity.Application.VaultBase.PropertyUtils.CalculateMimePasses(mimeDefs.Count, args.RetrievalObjects.Length);



            // Cancellation is checked between parts only; a part already started runs to
            // completion.
            if (worker != null && worker.CancellationPending) return;

            // The string pass reuses the full object list but only the non-image definitions.
            PropertyProvider.PropertyRetrievalArguments stringArgs = new PropertyProvider.PropertyRetrievalArguments(args.RetrievalObjects, stringDefs.Values);

            PropertyProvider.PropertyRetrievalIncrementalResults incResults =
                new PropertyProvider.PropertyRetrievalIncrementalResults();

            if (stringDefs.Count > 0)
            {
                incResults.Values = GetPropertyValues(stringArgs);
                incResults.Definitions = stringDefs.Values;

                // The percentage uses integer division before multiplying: with 3 parts, the first
                // report is (100/3)*1 = 33. The reported values carry only the string definitions.
                worker?.ReportProgress((int)((100 / partCount) * curPart), incResults);
                curPart++;
            }
            if (worker != null && worker.CancellationPending) return;


            // Image definitions go to the shared MIME helper, which gets this provider, the
            // worker, the total part count and the next part number so its reports continue the
            // sequence.
            curPart +=
                Connectivity.Application.VaultBase.PropertyUtils.ProcessMimeProperties(
                    this, mimeDefs, worker, args.RetrievalObjects, partCount, curPart);

            // Reset so that later direct calls to the synchronous overload gather images
            // themselves again.
            m_useThreading = false;
        }
        
        /// <summary>
        /// Synchronous form. It fills a Hashtable of per-object Hashtables and converts it; images
        /// are included only while m_useThreading is false.
        /// </summary>
        public PropertyProvider.PropertyRetrievalValues GetPropertyValues(Connectivity.Explorer.Framework.PropertyProvider.PropertyRetrievalArguments args)
        {
            Hashtable results = new Hashtable();
            GetExplorerObjectProperties(args.RetrievalObjects, args.Definitions, results);
            return PropertyProvider.PropertyRetrievalValues.FromHashtable(results);
        }



        #endregion

        #region Public Methods

        // Useful for retrieving the properties of file versions.
        public void GetExplorerObjectProperties(IEnumerable explorerObjects, IEnumerable properties, Hashtable results)
        {
            // results = <explorerObject(file version), Hash Table<PropertyKey,results>
            Hashtable versionObjectMap = new Hashtable();
            // Version ids in input order; used for the bulk query and as the list that image
            // batching slices.
            ArrayList objIds = new ArrayList();

            // Any exception while resolving versions ends this loop, but the objects collected so
            // far are still queried below.
            try
            {
                foreach (IExplorerObject curObject in explorerObjects)
                {
                    // A File row is queried by its latest version's id, while its results are
                    // stored under the File itself through versionObjectMap.
                    if (curObject is File)
                    {
                        if (m_folderViewData != null)
                        {
                            File file = curObject as File;
                            // Cached folder data supplies the latest version without the file
                            // loading it.
                            FileVersion curVersion = m_folderViewData.GetLatestVersion(file);
                            objIds.Add(curVersion.VersionId);
                            versionObjectMap[curVersion.VersionId] = file;
                        }
                        else
                        {
                            File file = curObject as File;
                            // Without folder data, the file first loads its latest version and
                            // then exposes it through FileVersion.
                            file.GetLatestFileVersion();
                            FileVersion curVersion = file.FileVersion;
                            objIds.Add(curVersion.VersionId);
                            versionObjectMap[curVersion.VersionId] = file;
                        }

                    }
                    else if (curObject is FileVersion)
                    {
                        FileVersion curVersion = curObject as FileVersion;
                        objIds.Add(curVersion.VersionId);
                        // If two rows share a version id, the map keeps only the last object,
                        // although objIds lists the id twice.
                        versionObjectMap[curVersion.VersionId] = curVersion;

                    }
                }

            }
            catch (Exception)
            {

            }

            // ids holds stored property ids to query, nonBuiltInIds holds special definitions
            // computed locally, and mimeIds holds image ids fetched in batches. idKeys maps each
            // queried id back to its definition key.
            ArrayList ids = new ArrayList();
            ArrayList nonBuiltInIds = new ArrayList();
            ArrayList mimeIds = new ArrayList();
            Hashtable idKeys = new Hashtable();

            foreach (PropertyDefinition prop in properties)
            {
                // Without a background worker, images are gathered separately because MIMEs have part limitations.
                if (!m_useThreading && string.Compare(prop.DataType, "image", true) == 0)
                {
                    mimeIds.Add(prop.Id);
                    idKeys[prop.Id] = prop.Key;
                }
                else if (prop.Source != PropertyDefinition.PropertyDefinitionSource.Special)
                {
                    // Ids are de-duplicated because several definitions can need one stored id,
                    // such as a datetime and its split columns.
                    if (!ids.Contains(prop.Id) )
                    {
                        ids.Add(prop.Id);
                    }
                    idKeys[prop.Id] = prop.Key;
                }
                else
                {
                    // Special definitions have no stored value of their own; they are computed per
                    // object after the query.
                    nonBuiltInIds.Add(prop);
                    // The attachments text is derived from another stored property, so that
                    // property's definition is looked up and added to the query.
                    if (prop.Key == "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string" &&
                        !ids.Contains("0!e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4!int"))
                    {
                        // Lookup by key in the internal list built by InitPropertyList.
                        PropertyDefinition dateProp = m_internalPropertyList["0!e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4!int"];
                        if ( !ids.Contains(dateProp.Id))
                        {
                            ids.Add(dateProp.Id);
                        }
                        idKeys[dateProp.Id] = dateProp.Key;
                    }
                }

                // A date-only or time-only column needs its source datetime, so the source
                // definition is added to the query as well.
                if (prop.Key.EndsWith(TIME_ONLY_EXTENSION) || prop.Key.EndsWith(DATE_ONLY_EXTENSION))
                {
                    // Both suffixes are nine characters long, so dropping 9 characters gives the
                    // source key; for example "X!dateonly" becomes "X".
                    PropertyDefinition dateProp = m_internalPropertyList[prop.Key.Substring(0, prop.Key.Length - 9)];
                    if (!ids.Contains(dateProp.Id))
                    {
                        ids.Add(dateProp.Id);
                    }
                    idKeys[dateProp.Id] = dateProp.Key;
                }

            }

            ArrayList props = null;

            // Without folder data, the server is queried only when there are ids. With folder
            // data, the cache is asked even for an empty id list.
            if (m_folderViewData == null)
            {
                if (ids.Count > 0)
                {
                    // The ArrayLists hold boxed longs; ToArray(typeof(long)) needs every element
                    // to be a long.
                    props = Files.GetProperties(
                        (long[])objIds.ToArray(typeof(long)),
                        (long[])ids.ToArray(typeof(long)));
                }
            }
            else
            {
                // get our cached props.
                props = m_folderViewData.GetProperties(objIds, ids);
            }
            if (props != null)
            {
                // Each item is one value for one version and one property; the row object that
                // owns it comes from versionObjectMap.
                foreach (File.Property.Item fp in props)
                {
                    // Get our object.
                    IExplorerObject propObj = versionObjectMap[fp.FileVersionId] as IExplorerObject;
                    Hashtable propResults = results[propObj] as Hashtable;

                    if (propResults == null)
                    {
                        propResults = new Hashtable();
                        results[propObj] = propResults;
                    }

                    string key = idKeys[fp.PropertyDefinitionId] as string;
                    // The file status column shows the file's status string instead of the stored
                    // value.
                    if (key == "5!4b42be8a-137a-401c-b9b2-2eaf8619224a!nvarchar")
                    {
                        string strStatus = string.Empty;

                        if (propObj is File)
                        {
                            File curFile = propObj as File;
                            strStatus = curFile.FileStatusString;
                        }
                        else if (propObj is FileVersion)
                        {
                            FileVersion curFileVersion = propObj as FileVersion;
                            strStatus = curFileVersion.File.FileStatusString;
                        }
                    
                        // A row that is neither File nor FileVersion gets an empty string here.
                        propResults[key] = strStatus;
                    }
                    else
                    {
                        // All other keys take the raw stored value.
                        propResults[key] = fp.Value;
                    }
                }

            }

            // store nonbuilt in props and the custom time only and date only props that were not precached because of MIME restrictions
            if (nonBuiltInIds.Count > 0)
            {
                // Only FileVersion rows receive special values; File rows fail the check below and
                // are skipped.
                foreach (IExplorerObject curObj in explorerObjects)
                {
                    FileVersion curFileVersion = null;
                    File curFile = null;

                    if (curObj is FileVersion)
                    {
                        curFileVersion = curObj as FileVersion;
                        curFile = curFileVersion.File;
                    }

                    if (curFileVersion != null && curFile != null)
                    {
                        Hashtable propResults = results[curObj] as Hashtable;

                        if (propResults == null)
                        {
                            propResults = new Hashtable();
                            results[curObj] = propResults;
                        }

                        foreach (PropertyDefinition propDef in nonBuiltInIds)
                        {


                            // Split date columns reuse the source value. With folder data, it is
                            // read from the cache; otherwise it is read from the results already
                            // filled for this object by the query above.
                            if (propDef.Key.EndsWith(TIME_ONLY_EXTENSION) || propDef.Key.EndsWith(DATE_ONLY_EXTENSION))
                            {
                                PropertyDefinition dateProp = m_internalPropertyList[propDef.Key.Substring(0, propDef.Key.Length - 9)];

                                File.Property.Item curProp = null;
                                DateTime curPropDate = System.DateTime.MinValue;
                                if (m_folderViewData != null)
                                {
                                    curProp = m_folderViewData.GetCachedProperty(curFileVersion.Id, dateProp.Id);
                                    if (curProp != null)
                                    {
                                        curPropDate = Convert.ToDateTime(curProp.Value);
                                    }
                                }
                                else
                                {
                                    // A missing entry is null, and Convert.ToDateTime(null) gives
                                    // DateTime.MinValue, which leads to DBNull below.
                                    curPropDate = Convert.ToDateTime(propResults[dateProp.Key]);
                                }

                                // DateTime.MinValue stands for no value and is stored as DBNull.
                                if (curPropDate != DateTime.MinValue)
                                {
                                    if (propDef.Key.EndsWith(DATE_ONLY_EXTENSION))
                                    {
                                        // Keeps only the date part, with the time set to midnight.
                                        propResults[propDef.Key] = curPropDate.Date;
                                    }
                                    else if (propDef.Key.EndsWith(TIME_ONLY_EXTENSION))
                                    {
                                        // Time-only values sit on the first day of year 1 with
                                        // seconds dropped; for example, 14:37:52 becomes 14:37:00.
                                        DateTime date = new DateTime(1, 1, 1, curPropDate.Hour, curPropDate.Minute, 0);
                                        propResults[propDef.Key] = date;
                                    }
                                }
                                else
                                {
                                    propResults[propDef.Key] = DBNull.Value;
                                }
                            }
                            else
                            {
                                bool isCustom = false;
                                if (GetFileVersionCustomPropertyEvent != null)
                                {
                                    // Handlers may write into propResults directly.
                                    isCustom = GetFileVersionCustomPropertyEvent(curFileVersion, propDef, propResults);
                                }
                                if (!isCustom)
                                {
                                    switch (propDef.Key)
                                    {
                                        case "FileType!e28f7c85-91c3-4646-8f3f-08872ac58004!string":
                                            {
                                                string fileType = string.Empty;

                                                // Reference and Manufacturer classes get fixed
                                                // codes. Other files show the lower-cased extension
                                                // of the file name, or "." when there is none.
                                                if (curFile.FileVersion.FileClass == DocumentServiceProxy.FileClassification.Reference)
                                                {
                                                    fileType = "CF";
                                                }
                                                else if (curFile.FileVersion.FileClass == DocumentServiceProxy.FileClassification.Manufacturer)
                                                {
                                                    fileType = "CM";
                                                }
                                                else
                                                {
                                                    // For example, the name "Part.IPT" gives the
                                                    // extension ".IPT", stored as ".ipt".
                                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(curFile.Name);
                                                    string extension = fileInfo.Extension;
                                                    if (extension == string.Empty)
                                                    {
                                                        extension = ".";
                                                    }
                                                    fileType = extension.ToLower();
                                                }
                                                propResults[propDef.Key] = fileType;
                                            }
                                            break;

                                        case "Attachments!a2afed65-8561-481f-a783-4e2e79ea54e9!string":
                                            {
                                                // A stored count above zero gives the
                                                // has-attachments text, and anything else gives the
                                                // no-attachments text. A missing entry converts to
                                                // 0.
                                                PropertyDefinition attachProp = m_internalPropertyList["0!e5fe04ec-9ff6-49c8-a8e2-dd06bbdfcec4!int"];
                                                if (attachProp != null)
                                                {
                                                    propResults[propDef.Key] =
                                                        (Convert.ToInt32(propResults[attachProp.Key]) > 0) ? m_hasAttachments :
                                                        m_noAttachments;
                                                }
                                                else
                                                {
                                                    propResults[propDef.Key] = DBNull.Value;
                                                }

                                            }
                                            break;

                                        case "OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit":
                                            {
                                                // DBNull is stored when the internal list lacks the
                                                // OnSite definition.
                                                PropertyDefinition onSiteProp = m_internalPropertyList["OnSite!688FF500-D1DC-4e9f-8CD6-5DF55D15F696!bit"];
                                                if (onSiteProp != null)
                                                {
                                                    propResults[propDef.Key] = (curFileVersion.OnSite == true) ? false : true;
                                                }
                                                else
                                                {
                                                    propResults[propDef.Key] = DBNull.Value;
                                                }

                                            }
                                            break;

                                        case "VaultPath!6c6a654f-9687-4a9e-8450-c2edbed5033e!string":
                                            {
                                                // Without a file path, the column is left unset
                                                // rather than set to DBNull.
                                                if (curFile.FilePath != null)
                                                {
                                                    propResults[propDef.Key] = curFile.FilePath.Folder.FullName;
                                                }
                                                break;
                                            }

                                        default:
                                            {
                                                break;
                                            }
                                    }
                                }
                            }

                        }
                    }


                }
            }

            // Without a background worker the images are loaded here, in batches limited by the MIME part count.
            // With a background worker they are loaded by the separate MIME passes instead.
            if (!m_useThreading && mimeIds.Count > 0)
            {
                // Objects are processed in consecutive slices, so each call stays within the MIME
                // part limit.
                int startObjIndex = 0;
                int maxPartsPerCall = ResourcePartsUtils.MaxMimeParts - 1; // -1 for object id
                // Each object costs one part per image id: with 99 usable parts and 3 image ids,
                // each call handles 33 objects.
                int incrementObjCount = maxPartsPerCall / mimeIds.Count;
                while (startObjIndex < objIds.Count)
                {

                    int balance = 0;
                    // The last slice takes whatever remains: 70 objects at 33 per call give slices
                    // of 33, 33 and 4.
                    if (startObjIndex + incrementObjCount > objIds.Count)
                    {
                        balance = objIds.Count - startObjIndex;
                    }
                    else
                    {
                        balance = incrementObjCount;
                    }

                    // The slice holds version ids, taken in the same order as the rows were read.
                    ArrayList propIdsSub = objIds.GetRange(startObjIndex, balance);

                    ArrayList mimeProps = null;
                    if (m_folderViewData == null)
                    {
                        mimeProps = Files.GetProperties(
                            (long[])propIdsSub.ToArray(typeof(long)),
                            (long[])mimeIds.ToArray(typeof(long)));
                    }
                    else
                    {
                        mimeProps = m_folderViewData.GetProperties(propIdsSub, mimeIds);
                    }
                    foreach (File.Property.Item fp in mimeProps)
                    {
                        // Get our object.
                        IExplorerObject propObj = versionObjectMap[fp.FileVersionId] as IExplorerObject;
                        Hashtable propResults = results[propObj] as Hashtable;

                        if (propResults == null)
                        {
                            propResults = new Hashtable();
                            results[propObj] = propResults;
                        }

                        string key = idKeys[fp.PropertyDefinitionId] as string;
                        // Items whose property id has no key in idKeys are ignored.
                        if (key != null)
                        {
                            propResults[key] = fp.Value;
                        }
                    }

                    // Advances by the full slice size; after the short final slice, the index
                    // passes objIds.Count and the loop ends.
                    startObjIndex += incrementObjCount;
                }
            }
        }
        #endregion


        /// <summary>
        /// Chooses the saved grid layout type by context name; any unknown context falls back to
        /// the file view layout.
        /// </summary>
        public virtual Type GetPersistentGridStateType(string context)
        {
            switch (context)
            {
                case "File Versions Grid":
                    return typeof(FileViewGridState);
                case "AttachmentsForm":
                    return typeof(AttachmentsGridState);
            }

            return typeof(FileViewGridState);
        }
        #region IPropertyValueProvider impl

        /// <summary>
        /// The editor is stored as given and returned unchanged.
        /// </summary>
        public Connectivity.Explorer.Framework.IPropertyEditor PropertyEditor
        {
            get
            {
                return m_editor;
            }
            set
            {
                m_editor = value;
            }
        }

        #endregion
    }
}
