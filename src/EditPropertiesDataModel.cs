/*
 * Collects the selected files for property editing, checks each one out to reserve it, and keeps a
 * per-file model of property values against the editable property definitions. Initialize or
 * AddFile fills m_listOfTableRows and m_relationsHashtable and returns restriction reasons for
 * files that can't be edited, while LoadPropertyDefinitions supplies the columns. After editing,
 * DownloadFileToPhysicalPath replaces each dirty file's reservation with a checkout into one
 * temporary tree and downloads it. CheckinFiles writes the successful update records into BOM
 * data, checks the files back in and returns those that did not go in. Dispose undoes leftover
 * reservations, and UndoCheckoutAfterCancel undoes the checkouts made during download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Web.Services;
using System.IO;
using Connectivity.Proxies.Security.Authorization;
using Connectivity.Explorer.Admin;
using Connectivity.Services.Document;
using Connectivity.Services.Document.Extensions;
using Connectivity.Services.Document.Utilities;
using Connectivity.Common;
using Connectivity.Application.VaultBase.Synchronization;
using Connectivity.Explorer.Framework;
using Connectivity.Common.BatchPlot;
using Connectivity.Explorer.Framework.Explorer;
using Connectivity.Common.Windows;
using File = Connectivity.Services.Document.File;
using Property = Connectivity.Services.Document.File.Property;
using PropertyTypeEnum = Connectivity.Proxies.Document.DocumentServiceProxy.PropertyTypeEnum;

namespace Connectivity.Explorer.Document
{
    public class EditPropertiesDataModel: IDisposable
    {
        /// <summary>
        /// Key of the file name property, the one default property that IsEditableProperty lets
        /// through for editing; keys here share the GetKey shape of identifier, property set id and
        /// data type joined by '!'.
        /// </summary>
        public const string FILE_NAME_PROPERTY_KEY = "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar";
        public const string DOCTITLE_PROPERTY_KEY = "2!f29f85e0-4ff9-1068-ab91-08002b27b3d9!nvarchar";
        public const string DOCAUTHOR_PROPERTY_KEY = "4!f29f85e0-4ff9-1068-ab91-08002b27b3d9!nvarchar";

        //The following property definition keys will be appended to the m_nonEditableProperties dictionary,
        //so they will not be available for editing.
        private const string PROP_DATABASE_ID = "Database Id!d861fb30-3136-11d1-9e92-0060b03c1ca6!uniqueidentifier";
        private const string PROP_FILE_SIZE = "12!b725f130-47ef-101a-a5f1-02608c9eebac!bigint";
        private const string PROP_CREATE_DATE = "15!b725f130-47ef-101a-a5f1-02608c9eebac!datetime";
        private const string PROP_LAST_WRITE = "14!b725f130-47ef-101a-a5f1-02608c9eebac!datetime";

        /// <summary>
        /// Filled only by DownloadFile when a dirty file is checked out to its local path;
        /// CheckinFiles, UndoCheckoutAfterCancel and GetFilesFailedCheckin all work over this list,
        /// so a file that was never downloaded is neither checked in nor reported as failed.
        /// </summary>
        private ArrayList m_checkedOutOpNodes = new ArrayList();    // To store operation nodes when a check out has been done
        /// <summary>
        /// Assigned from outside through PropertyEditResults; CheckinFiles reads only the records
        /// whose Success is true.
        /// </summary>
        private ArrayList m_propertyEditResult = new ArrayList();   // Collection of PropertyUpdateExtensionHandlerRecord objects 

        /// <summary>
        /// Set by LoadPropertyDefinitions and null until it runs.
        /// </summary>
        private ArrayList m_listOfPropertyGroups;       // To store PropertyGroup objects
        private Hashtable m_listOfPropertyDefinitions = new Hashtable();       // Hashtable with PropertyDefinition objects as Values, GetKey(PropertyDefinition) as Keys
        /// <summary>
        /// Keyed by the File object, so a file keeps a single row; AddFile uses this to skip files
        /// already present.
        /// </summary>
        Hashtable m_listOfTableRows = new Hashtable();          // Hashtable with files as Keys, TableRow objects as Values
        /// <summary>
        /// Created on first read of the PropertyEditData property.
        /// </summary>
        PropertyEditData m_propEditData;

        // A hashtable that contains all the files that need to be downloaded to the local hard disk:
        // File is the Key. The value is the EditPropertiesPluginOperationNode of the file.
        private Hashtable m_relationsHashtable = new Hashtable();

        /// <summary>
        /// Also the directory that ReplaceVaultRoot maps virtual paths into; CheckinFiles deletes
        /// it after check-in.
        /// </summary>
        private string m_tempDir = string.Empty;        // Temporary Directory where all the files will be downloaded 
        /// <summary>
        /// File to operation node for files checked out when added, to reserve them; UnReserveFile,
        /// ClearReservedFiles and Dispose undo those checkouts.
        /// </summary>
        private Hashtable m_reservedFiles = new Hashtable();
        /// <summary>
        /// Replaced with the checked-in file versions at the end of CheckinFiles and exposed as
        /// UpdateObj.
        /// </summary>
        ArrayList m_checkedInFiles = new ArrayList();

        private ArrayList m_fvSelectionList = new ArrayList();

        /// <summary>
        /// Only the keys matter and the values are empty strings; filled in the constructor from
        /// the PROP_ constants and consulted by IsEditableProperty.
        /// </summary>
        private Dictionary<string, string> m_nonEditableProperties; // these properties will not be available for editing

        /// <summary>
        /// Keeps the FileVersion selection that Initialize later walks and picks a new temporary
        /// directory name for downloads.
        /// </summary>
        public EditPropertiesDataModel( ArrayList fvSelectionList )
        {
            m_tempDir = Connectivity.Common.Utilities.GetTemporaryDirName();
            m_fvSelectionList = fvSelectionList;
            m_nonEditableProperties = new Dictionary<string,string>();
            m_nonEditableProperties.Add(PROP_DATABASE_ID, string.Empty);
            m_nonEditableProperties.Add(PROP_FILE_SIZE, string.Empty);
            m_nonEditableProperties.Add(PROP_CREATE_DATE, string.Empty);
            m_nonEditableProperties.Add(PROP_LAST_WRITE, string.Empty);
        }

        public ArrayList PropertyGroup
        {
            get { return m_listOfPropertyGroups; }
        }

        public ArrayList PropertyEditResults
        {
            get { return m_propertyEditResult; }
            set { m_propertyEditResult = value; }
        }

        public Hashtable PropertyDefinitions
        {
            get { return m_listOfPropertyDefinitions; }
        }

        public Hashtable TableRows
        {
            get { return m_listOfTableRows; }
        }

        public ArrayList UpdateObj
        {
            get { return m_checkedInFiles; }
        }

        /// <summary>
        /// True as soon as any row holds a changed property; an empty model is not dirty.
        /// </summary>
        public bool Dirty
        {
            get
            {
                bool dirty = false;
                foreach (TableRow row in m_listOfTableRows.Values)
                {
                    if (row.Dirty)
                    {
                        dirty = true;
                        break;
                    }
                }

                return dirty;
            }
        }

        public Hashtable FileToEditPropertiesPluginOperationNodesHashtable
        {
            get { return m_relationsHashtable; }
        }

        public ICollection EditPropertiesPluginOperationNodes
        {
            get { return m_relationsHashtable.Values; }
        }

        /// <summary>
        /// Created on first access; AddFile, PrecheckReserveFile and CheckinFiles get their
        /// per-file update handlers through it.
        /// </summary>
        public PropertyEditData PropertyEditData
        {
            get
            {
                if (m_propEditData == null)
                {
                    m_propEditData = new PropertyEditData();
                }
                return m_propEditData;
            }
        }

        /// <summary>
        /// Operation node for one file; its VirtualPath is the parent folder's full name, a '/',
        /// then the file name, which FindCommonRootFromRelationships and ReplaceVaultRoot split on
        /// '/'.
        /// </summary>
        private class EditPropertiesPluginOperationNode : PluginOperationNode
        {
            private Folder m_folder;
            private bool m_checkOut = true;

            public EditPropertiesPluginOperationNode(FileVersion fileVersion, String virtualPath)
                : base(fileVersion, virtualPath)
            {
            }

            public Folder Folder
            {
                get
                {
                    if (m_folder == null)
                    {
                        // When no folder was set, cuts VirtualPath at its last '/', so '$/A/x.dwg'
                        // looks up the folder '$/A'.
                        String virtualFolderPath = VirtualPath.Substring(0, VirtualPath.LastIndexOf('/'));
                        m_folder = Folders.GetFolderByPath(virtualFolderPath);
                    }
                    return m_folder;
                }
                set
                {
                    m_folder = value;
                }
            }

            /// <summary>
            /// Chooses in DownloadFile between a checkout to the local path (true, the default) and
            /// a plain get of the latest version.
            /// </summary>
            public Boolean CheckOut
            {
                get { return m_checkOut; }
                set { m_checkOut = value; }
            }
        }

        /// <summary>
        /// One file's row: property key to PropertyItemWrapper, using the same keys as
        /// PropertyDefinitions.
        /// </summary>
        public class TableRow
        {
            private File m_file;
            private Hashtable m_listOfProperties = new Hashtable();
            private bool m_allowPropertyCreation = true;

            public TableRow(File file)
            {
                m_file = file;
            }

            public File File
            {
                get { return m_file; }
            }

            public Hashtable Properties
            {
                get { return m_listOfProperties; }
            }

            /// <summary>
            /// True when any wrapped property differs from the value it was loaded with.
            /// </summary>
            public bool Dirty
            {
                get
                {
                    bool dirty = false;
                    foreach (PropertyItemWrapper property in m_listOfProperties.Values)
                    {
                        if (property.Dirty)
                        {
                            dirty = true;
                            break;
                        }
                    }

                    return dirty;
                }
            }
            
            
            
            /// <summary>
            /// Set by AddFile from the update handler's SupportsPropertyCreation for the file's
            /// extension.
            /// </summary>
            public bool AllowPropertyCreation
            {
                get { return m_allowPropertyCreation; }
                set { m_allowPropertyCreation = value; }
            }

            /// <summary>
            /// A key already present is ignored, so the first item loaded for a key and any edit
            /// made to it are kept. The wrapper starts with the item's own value, so a newly added
            /// property is not dirty.
            /// </summary>
            public void AddProperty(string propKey, Property.Item propertyItem)
            {
                if (!m_listOfProperties.ContainsKey(propKey))
                {
                    PropertyItemWrapper propertyItemWrapper = new PropertyItemWrapper(propertyItem, propKey);
                    propertyItemWrapper.CurrentValue = propertyItem.Value;
                    m_listOfProperties.Add(propKey, propertyItemWrapper);
                }
            }

            public void RemoveProperty(string propKey)
            {
                if (m_listOfProperties.ContainsKey(propKey))
                {
                    m_listOfProperties.Remove(propKey);
                }
            }


        }

        /// <summary>
        /// Pairs the loaded Property.Item with the value being edited; the item's Value is the
        /// baseline that Dirty compares against.
        /// </summary>
        public class PropertyItemWrapper
        {
            Property.Item m_propertyItem;
            object m_currentValue;
            string m_propKey = string.Empty;

            public PropertyItemWrapper(Property.Item propertyItem, string propKey)
            {
                m_propertyItem = propertyItem;
                m_currentValue = propertyItem.Value;
                m_propKey = propKey;
            }

            public string PropertyKey
            {
                get { return m_propKey; }
            }

            public Property.Item PropertyItem
            {
                get { return m_propertyItem; }
            }

            public bool Dirty
            {
                get
                {
                    // With no loaded value, null, DBNull and an empty string all count as
                    // unchanged, so leaving an empty field blank doesn't mark it dirty.
                    if (m_propertyItem.Value == null)
                    {
                        if (m_currentValue == null ||
                            m_currentValue == DBNull.Value ||
                            (m_currentValue is string && (string)m_currentValue == System.String.Empty))
                            return false;
                        else
                            return true;
                    }
                    else
                    {
                        // Otherwise values are compared as text, so a loaded int 5 and an edited
                        // string "5" are equal, while clearing the value to null counts as a
                        // change.
                        return m_currentValue == null || !(m_currentValue.ToString() == m_propertyItem.Value.ToString());
                    }
                }
            }
            public object CurrentValue
            {
                get { return m_currentValue; }
                set { m_currentValue = value; }
            }
        }

        /// <summary>
        /// Builds the key used by every table here: identifier, property set id and data type
        /// joined by '!', e.g. identifier Title, set S and type nvarchar give "Title!S!nvarchar".
        /// Definitions with equal parts share a key.
        /// </summary>
        public static string GetKey(Connectivity.Services.Document.File.Property.Definition pd)
        {
            return pd.PropertyIdentifier + "!" + pd.PropertySetId + "!" + pd.DataType; 
        }

        /// <summary>
        /// Reloads groups and definitions from Files and keeps only editable ones; for a repeated
        /// key the first definition in the returned list wins, and a null list leaves the table
        /// empty.
        /// </summary>
        public Hashtable LoadPropertyDefinitions()
        {
            m_listOfPropertyGroups = Files.GetAllPropertyGroups();
            m_listOfPropertyDefinitions.Clear();

            ArrayList propDefArray = Files.GetAllPropertyDefinitions();
           
            if (propDefArray != null)
            {
                foreach (Property.Definition pd in propDefArray)
                {
                    string key = GetKey(pd);

                    if (IsEditableProperty(pd, key) && !m_listOfPropertyDefinitions.Contains(key))
                    {
                        m_listOfPropertyDefinitions.Add(key, pd);
                    }
                }
            }

            return m_listOfPropertyDefinitions;
        }

        /// <summary>
        /// Editable means not a default property (the file name key excepted), not of type image,
        /// and not listed in m_nonEditableProperties.
        /// </summary>
        private bool IsEditableProperty(Property.Definition pd, string key)
        {
            bool isEditable = false;
            //determine if the property edition is allowed
            if ((!pd.IsDefaultProperty || key == FILE_NAME_PROPERTY_KEY) &&
                pd.DataType != "image" && !m_nonEditableProperties.ContainsKey(key))
            {
                isEditable = true;
            }
            return isEditable;
        }

        /// <summary>
        /// Drops the column from the definitions and from every row so rows keep the same keys as
        /// PropertyDefinitions; an unknown key changes nothing.
        /// </summary>
        public void RemovePropertyDefintion(string propKey)
        {
            
            if (m_listOfPropertyDefinitions.Contains(propKey))
            {
                m_listOfPropertyDefinitions.Remove(propKey);
                foreach (TableRow row in m_listOfTableRows.Values)
                {
                    row.RemoveProperty(propKey);
                }
            }

        }

        /// <summary>
        /// Adds one file version as a row unless its File is already present. A file checked out,
        /// locked or cloaked without being reserved here gets a reason instead, tested in that
        /// order so only the first that applies is given. Otherwise the handler precheck decides,
        /// and only with no reason is the row added and the file checked out. Reasons are appended
        /// to restrictionList at the end, except checkout failures, which ReserveFile writes to it
        /// directly.
        /// </summary>
        public void AddFile(FileVersion fv, Folder currentFolder, ref ArrayList restrictionList)
        {
            ArrayList fileRestrictions = new ArrayList();
            if (!m_listOfTableRows.Contains(fv.File))
            {
                if (!IsReserved(fv.File) && fv.File.CheckedOut)
                {
                    // The message carries the file name, the version's creating user name and the
                    // machine the file is checked out on.
                    fileRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(
                               fv.File.Name,
                               string.Format(Utilities.ResourceUtil.GetString("propertyEditFileIsCheckedOut"), fv.File.Name,
                               fv.CreateUserName,
                               fv.File.CheckedOutMachine)));
                }
                else if (!IsReserved(fv.File) && fv.File.Locked)
                {
                    fileRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(
                                fv.File.Name,
                                string.Format(Utilities.ResourceUtil.GetString("propertyEditFileIsLocked"), fv.File.Name)));
                }
                else if (!IsReserved(fv.File) && fv.File.Cloaked)
                {
                    fileRestrictions.Add(new RestrictionsDialog.RestrictionReasonPair(
                          Utilities.ResourceUtil.GetString("cloakedFile"),
                          Utilities.ResourceUtil.GetString("fileIsInaccessible")));
                }
                else
                {
                    // Virtual path built from the first parent folder; that folder also becomes
                    // the node's Folder, used as the checkout folder.
                    string name = fv.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0].FullName + "/" + fv.File.Name;
                    EditPropertiesPluginOperationNode opNode = new EditPropertiesPluginOperationNode(fv, name);
                    opNode.Folder = fv.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];

                    // Adds a reason to fileRestrictions when the handler can't edit this file's
                    // properties, which keeps the block below from running.
                    bool okToReserveFile = PrecheckReserveFile(fv, ref fileRestrictions);

                    if (fileRestrictions.Count == 0)
                    {
                        // Add a record to the m_listOfTableRows hashtable
                        TableRow pdgTableRow = AddTableRow(fv.File);

                        // Check out the file and add a record to the m_relationsHashtable hashtable.
                        ReserveFile(opNode, fv, currentFolder, ref restrictionList, okToReserveFile);

                        // The row is added before the checkout; if the checkout fails, the row
                        // stays but the file has no entry in m_relationsHashtable, and this step
                        // still runs.
                        IPropertyUpdateExtensionHandler propEditInterface = PropertyEditData.GetPropertyUpdateInterface(fv);
                        // FileInfo is used only to take the extension from the name, e.g. ".dwg"
                        // from "x.dwg"; the file need not exist locally.
                        pdgTableRow.AllowPropertyCreation = propEditInterface.SupportsPropertyCreation(new FileInfo(fv.File.Name).Extension);
                    }

                }
            }

            // A file already in the model reaches here with no reasons and adds nothing.
            foreach (object fileRestr in fileRestrictions)
            {
                restrictionList.Add(fileRestr);  
            }
        }

        /// <summary>
        /// Returns the list it was given, now extended with each file's reasons.
        /// </summary>
        public ArrayList AddFiles( FileVersion[] fvs, Folder currentFolder, ref ArrayList restrictionList)
        {
            foreach (FileVersion fv in fvs)
            {
                AddFile(fv, currentFolder, ref restrictionList);
            }

            return restrictionList;
        }

        /// <summary>
        /// Null when the file has no row.
        /// </summary>
        public TableRow FindTableRow(File file)
        {
            return m_listOfTableRows[file] as TableRow;
        }

        /// <summary>
        /// Adds each selected file using its first parent folder and returns the collected reasons;
        /// the count returned is the whole selection, including files that were refused.
        /// </summary>
        public ArrayList Initialize(out int numSelectedObjects)
        {
            ArrayList restrictionList = new ArrayList();

            foreach (FileVersion fv in m_fvSelectionList)
            {
                Folder folder = fv.File.ParentFolders(Connectivity.Application.VaultBase.ConnectionManager.Instance.Connection)[0];
                EditPropertiesPluginOperationNode opNode = new EditPropertiesPluginOperationNode(fv, null);
                opNode.Folder = folder;
                AddFile(fv, folder, ref restrictionList);
            }

            numSelectedObjects = m_fvSelectionList.Count;
            
            return restrictionList;
        }

        /// <summary>
        /// Null when the file has no row or the row lacks that key.
        /// </summary>
        public PropertyItemWrapper GetPropertyItem(File file, string propKey)
        {
            TableRow row = m_listOfTableRows[file] as TableRow;
            if (row != null)
            {
                return row.Properties[propKey] as PropertyItemWrapper;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each row's File to its wrapper for the key; a row without that property maps to
        /// null, since the Hashtable indexer returns null for a missing key.
        /// </summary>
        public Hashtable GetColumn(string propKey)
        {
            Hashtable column = new Hashtable();

            foreach (TableRow row in this.TableRows.Values)
            {
                column.Add(row.File, row.Properties[propKey]);
            }

            return column;
        }

        public Property.Definition GetPropertyDefinition(string propKey)
        {
            Hashtable ht = this.PropertyDefinitions;
            if (ht.Contains(propKey))
            {
                Property.Definition pd = ht[propKey] as Property.Definition;
                return pd;
            }
            return null;
        }

        /// <summary>
        /// Linear scan for a definition with a matching Id; returns an empty string when none
        /// matches, and also stops with an empty string at the first value that is not a
        /// Property.Definition.
        /// </summary>
        public string GetPropertyDefintionKey(long propertyDefintionId)
        {
            IDictionaryEnumerator iDict = this.PropertyDefinitions.GetEnumerator();
            while (iDict.MoveNext())
            {
                Property.Definition pd = iDict.Value as Property.Definition;
                if (pd == null)
                {
                    return string.Empty;
                }

                if (pd.Id == propertyDefintionId)
                {
                    return GetKey(pd);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Removing the row also drops the file's operation node and undoes its reservation
        /// checkout.
        /// </summary>
        public void RemoveFile(File file)
        {
            RemoveTableRow(file);
        }

        /// <summary>
        /// Returns true when cancelled or when a download throws MultiSyncException; files already
        /// fetched stay on disk. Only files whose rows are dirty are fetched.
        /// </summary>
        public bool DownloadFileToPhysicalPath(ICommonProgressReporter progressBar)
        {
            bool error = false;

            // Local paths come from swapping the deepest folder shared by all virtual paths for
            // the temporary directory, keeping the folder layout below it.
            string commonRootFolder = this.FindCommonRootFromRelationships();
            this.ReplaceVaultRoot(commonRootFolder, m_tempDir);

            // count the number of edited files in order to compute total download progress
            int totalDownloads = 0;
            int totalDownloaded = 0;
            long totalSize = 0;
            // First pass totals size and count of dirty files for the progress texts; the loop
            // below walks the same entries, so each file counted here is handled there and
            // totalDownloads is at least 1 wherever it divides.
            IDictionaryEnumerator iDict = m_relationsHashtable.GetEnumerator();
            File file;
            while (iDict.MoveNext())
            {
                file = iDict.Key as File;
                if ((m_listOfTableRows[file] as TableRow).Dirty)
                {
                    totalSize += file.FileVersion.FileSize;
                    totalDownloads++;
                }
            }
 
            string text1 = string.Format(Utilities.ResourceUtil.GetString("downloadDirCreationHelperDownloadBarTitle"), "0", "1", totalDownloads.ToString());
            string text3 = Utilities.ResourceUtil.GetString("downloadDirCreationHelperDownloadBarLabel3");
            string totalSizeString = string.Format(Utilities.ResourceUtil.GetString("downAndUploadProgressBarTotalSizeLabel"), Connectivity.Common.Utilities.GenerateProgressBarTotalSizeString(totalSize));
            progressBar.ReportProgress(0, text1, progressBar.Text1, totalSizeString, text3);


            ICollection relationships = m_relationsHashtable.Values;
            foreach (EditPropertiesPluginOperationNode opNode in relationships)
            {
                if (progressBar.CancellationPending)
                {
                    error = true;
                    break;
                }

                if ((m_listOfTableRows[opNode.FileVersion.File] as TableRow).Dirty)
                {
                    string text2 = string.Format(Utilities.ResourceUtil.GetString("downloadDirCreationHelperDownloadBarLabel"), Path.GetFileName(opNode.FileVersion.Name));
                    text2 = CommonProgressDlg.FormatLabelText(text2, '\\');

                    // Progress before this file: with 4 dirty files and 1 done, (1 * 100) / 4
                    // gives 25.
                    int percentComplete = (totalDownloaded * 100) / totalDownloads;
                    progressBar.ReportProgress(percentComplete, text2);

                    try
                    {
                        DownloadFile(opNode);
                    }
                    catch (MultiSyncException)
                    {
                        error = true;
                        break;
                    }

                    // The title is set before the counter moves on, so for the first of 4 files it
                    // reads 1 of 4 with the 0 percent computed above.
                    if (totalDownloaded < totalDownloads)
                    {
                        int floatingCompleted = totalDownloaded + 1;
                        text1 = string.Format(Utilities.ResourceUtil.GetString("downloadDirCreationHelperDownloadBarTitle"), percentComplete.ToString(), floatingCompleted.ToString(), totalDownloads.ToString());
                    }
                    totalDownloaded++;

                    // After the increment the last of 4 files gives (4 * 100) / 4 = 100.
                    percentComplete = (totalDownloaded * 100) / totalDownloads;
                    progressBar.ReportProgress(percentComplete, text1, progressBar.Text1, progressBar.Text2, progressBar.Text3);
                }
            }
            return error;
        }

        /// <summary>
        /// Checks in the files checked out during download and returns the Files among them that
        /// did not go in. When unique names are required and duplicates exist, the user may stop,
        /// which reports every checked-out file as failed, or continue without the duplicates. A
        /// cancel seen at any check before the check-in call also reports every checked-out file.
        /// </summary>
        public ArrayList CheckinFiles( ICommonProgressReporter progressDlg)
        {
            ArrayList bomDataList = new ArrayList();
            ArrayList opNodeList = null;
            if (KnowledgeVaults.GetUniqueFileNameRequired())
            {
                ArrayList restrictionList = DuplicateFileUtil.GetDuplicatePluginOperationNodesRestrictions(m_checkedOutOpNodes);
                if (restrictionList.Count > 0)
                {
                    string strMessage = Utilities.ResourceUtil.GetString("duplicateFileRestrictionWarningQuestionText");
                    if (!DuplicateFileUtil.DisplayRestrictionsFormWithOption(restrictionList, strMessage))
                    {
                        return this.GetFilesFailedCheckin(new ArrayList());
                    }
                    else
                    {
                        opNodeList = new ArrayList();
                        foreach (EditPropertiesPluginOperationNode opNode in m_checkedOutOpNodes)
                        {
                            // Leaves out nodes whose virtual path equals, ignoring case, the path
                            // named in a restriction.
                            if (!DuplicateFileFound(opNode, restrictionList))
                            {
                                opNodeList.Add(opNode);
                            }
                        }

                    }
                }
            }

            // With no duplicate check, or no duplicates found, every checked-out node is used.
            if (opNodeList == null)
            {
                opNodeList = m_checkedOutOpNodes;
            }

            if (opNodeList.Count == 0)
            {
                return GetFilesFailedCheckin(new ArrayList());
            }

            // The loop below pairs bomDataList[i] with opNodeList[i], so this list is read by
            // position.
            bomDataList = BOMUtils.ExtractBOMFromFiles(opNodeList);

            if (progressDlg.CancellationPending)
            {
                return GetFilesFailedCheckin(new ArrayList());
            }

            // organize the update handler values by master id
            Hashtable updateHandlerValuesHash = new Hashtable(opNodeList.Count);
            // Groups successful records by file master id, e.g. two records for master id 7 end up
            // in one list under key 7; failed records are skipped.
            foreach (PropertyUpdateExtensionHandlerRecord updateRecord in m_propertyEditResult)
            {
                if (updateRecord.Success)
                {
                    if (updateHandlerValuesHash.Contains(updateRecord.FileMasterId))
                    {
                        ArrayList tempArray = updateHandlerValuesHash[updateRecord.FileMasterId] as ArrayList;
                        tempArray.Add(updateRecord);
                    }
                    else
                    {
                        ArrayList tempArray = new ArrayList();
                        tempArray.Add(updateRecord);
                        updateHandlerValuesHash.Add(updateRecord.FileMasterId, tempArray);
                    }
                }
            }

            if (progressDlg.CancellationPending)
            {
                return GetFilesFailedCheckin(new ArrayList());
            }

            for (int i = 0; i < opNodeList.Count; i++)
            {

                if (progressDlg.CancellationPending)
                {
                    return GetFilesFailedCheckin(new ArrayList());
                }

                EditPropertiesPluginOperationNode opNode = opNodeList[i] as EditPropertiesPluginOperationNode;
                BOMData bomData = bomDataList[i] as BOMData;

                // Nodes without BOM data or without successful records are still checked in, only
                // without BOM changes.
                if (bomData == null || !bomData.HasBomData)
                {
                    continue;
                }

                ArrayList updateRecords = updateHandlerValuesHash[opNode.FileVersion.MasterId] as ArrayList;
                if (updateRecords == null || updateRecords.Count == 0)
                {
                    continue;
                }

                IPropertyUpdateExtensionHandler extHandler = PropertyEditData.GetPropertyUpdateInterface(opNode.FileVersion);

                // here we will update the bom data ...
                foreach (PropertyUpdateExtensionHandlerRecord updateRecord in updateRecords)
                {
                    // Records not flagged for BOM update leave the BOM untouched.
                    if (!updateRecord.UpdateBom)
                    {
                        continue;
                    }

                    // Every change is written to the root component of the file's BOM.
                    int rootIndex = bomData.GetRootComponentIndex();

                    foreach (Property.Definition propDef in updateRecord.PropDefs)
                    {
                        // if unset
                        if (!updateRecord.GetPropValueSet(propDef))
                        {
                            continue;
                        }

                        // don't update images for BOM data
                        if (propDef.DataType == "image")
                        {
                            continue;
                        }

                        // The data type name and property id are turned into the BOM's type and id
                        // before the update; ids outside the mapped set pass through unchanged.
                        PropertyTypeEnum bomDataType = GetBomDataType(propDef.DataType);
                        string bomPropId = GetBomPropId(propDef.PropertySetId, propDef.PropertyIdentifier, bomDataType);

                        bomData.UpdateProperty(rootIndex, propDef.PropertySetId, bomPropId, bomDataType, propDef.ColumnName, propDef.DisplayName, updateRecord.NewValue);

                        // Properties the handler marks as equivalence properties also set
                        // EquivalenceValue, in a fixed property set, to the same new value.
                        if (extHandler != null && extHandler.IsEquivelanceProperty(propDef))
                        {
                            bomData.UpdateProperty(rootIndex, "32853F0F-3444-11D1-9E93-0060B03C1CA6", "EquivalenceValue", PropertyTypeEnum.String, string.Empty, string.Empty, updateRecord.NewValue);
                        }
                    }
                }
            }

            // Reuses the caller's progress dialog, and the check-in comment comes from a resource
            // string.
            CheckInUtil checkin = new CheckInUtil();
            checkin.ReuseProgressDialog = progressDlg;
            ArrayList checkedInFiles = checkin.ExecuteCheckinUsingOperationNodes(opNodeList, bomDataList, 
                            Utilities.ResourceUtil.GetString("propertyEditComment"),
                            false, true, false);

            // UpdateObj then reports these versions, and the temporary download tree is deleted
            // whether or not every file went in.
            m_checkedInFiles = checkedInFiles;
            Connectivity.Common.Utilities.DeleteTempDirectory(m_tempDir);

            return GetFilesFailedCheckin(checkedInFiles);
        }

        /// <summary>
        /// For the one property set compared here (ignoring case), fixed name and type pairs map to
        /// fixed numeric ids; a known name with another type, or any other set, returns propId
        /// unchanged. E.g. "Cost" as Number gives "36", but "Cost" as String gives "Cost".
        /// </summary>
        private string GetBomPropId(string propSetId, string propId, PropertyTypeEnum propType)
        {
            if (String.Compare(propSetId, "32853F0F-3444-11D1-9E93-0060B03C1CA6", true) == 0)
            {
                if (propId == "Checked By" && propType == PropertyTypeEnum.String)
                {
                    return "10";
                }
                else if (propId == "Cost" && propType == PropertyTypeEnum.Number)
                {
                    return "36";
                }
                else if (propId == "Cost Center" && propType == PropertyTypeEnum.String)
                {
                    return "9";
                }
                else if (propId == "Creation Time" && propType == PropertyTypeEnum.Datetime)
                {
                    return "4";
                }
                else if (propId == "Date Checked" && propType == PropertyTypeEnum.Datetime)
                {
                    return "11";
                }
                else if (propId == "Description" && propType == PropertyTypeEnum.String)
                {
                    return "29";
                }
                else if (propId == "Design Status" && propType == PropertyTypeEnum.Number)
                {
                    return "40";
                }
                else if (propId == "Designer" && propType == PropertyTypeEnum.String)
                {
                    return "41";
                }
                else if (propId == "Engineer" && propType == PropertyTypeEnum.String)
                {
                    return "42";
                }
                else if (propId == "Engr Approved By" && propType == PropertyTypeEnum.String)
                {
                    return "12";
                }
                else if (propId == "Engr Date Approved" && propType == PropertyTypeEnum.Datetime)
                {
                    return "13";
                }
                else if (propId == "Material" && propType == PropertyTypeEnum.String)
                {
                    return "20";
                }
                else if (propId == "Mfg Approved By" && propType == PropertyTypeEnum.String)
                {
                    return "34";
                }
                else if (propId == "Mfg Date Approved" && propType == PropertyTypeEnum.Datetime)
                {
                    return "35";
                }
                else if (propId == "Part Number" && propType == PropertyTypeEnum.String)
                {
                    return "5";
                }
                else if (propId == "Project" && propType == PropertyTypeEnum.String)
                {
                    return "7";
                }
                else if (propId == "Stock Number" && propType == PropertyTypeEnum.String)
                {
                    return "55";
                }
                else if (propId == "User Status" && propType == PropertyTypeEnum.String)
                {
                    return "17";
                }
                else if (propId == "Vendor" && propType == PropertyTypeEnum.String)
                {
                    return "30";
                }
                else if (propId == "Web Link" && propType == PropertyTypeEnum.String)
                {
                    return "23";
                }
                else if (propId == "Authority" && propType == PropertyTypeEnum.String)
                {
                    return "43";
                }
            }
            return propId;
        }

        /// <summary>
        /// Integer and float names map to Number, datetime to Datetime and bit to Boolean; text
        /// types, uniqueidentifier, image and any unknown name map to String.
        /// </summary>
        private PropertyTypeEnum GetBomDataType(string dataType)
        {

            switch (dataType)
            {
                case "tinyint":
                case "smallint":
                case "int":
                case "bigint":
                case "real":
                case "float(53)":
                case "float":
                    return PropertyTypeEnum.Number;
                case "datetime":
                    return PropertyTypeEnum.Datetime;
                case "nvarchar":
                case "string":
                case "ntext":
                case "uniqueidentifier":
                    return PropertyTypeEnum.String;
                case "bit":
                    return PropertyTypeEnum.Boolean;
                case "image":
                    return PropertyTypeEnum.String;
                default:
                    return PropertyTypeEnum.String;
            }

        }

        /// <summary>
        /// Undoes the checkouts made in DownloadFile, skipping files no longer checked out;
        /// reservation checkouts are left to Dispose.
        /// </summary>
        public void UndoCheckoutAfterCancel()
        {
            foreach (EditPropertiesPluginOperationNode opNode in m_checkedOutOpNodes)
            {
                if (opNode.FileVersion.File.CheckedOut)
                {
                    opNode.FileVersion.File.UndoCheckout(null);
                }
            }
        }

        /// <summary>
        /// Undoes each remaining reservation checkout and empties the table; files already
        /// unreserved by DownloadFile or RemoveTableRow are no longer in it.
        /// </summary>
        private void ClearReservedFiles()
        {
            IDictionaryEnumerator iDict = m_reservedFiles.GetEnumerator();
            while (iDict.MoveNext())
            {
                EditPropertiesPluginOperationNode opNode = iDict.Value as EditPropertiesPluginOperationNode;
                if (opNode != null)
                {
                    opNode.FileVersion.File.UndoCheckout(null);
                }
            }
            m_reservedFiles.Clear();
        }

        /// <summary>
        /// Does nothing when the local file already exists. Otherwise the reservation checkout is
        /// undone first and the file is checked out again with the local path as target, so that
        /// checkout is tracked in m_checkedOutOpNodes and handled later by CheckinFiles.
        /// </summary>
        private void DownloadFile(EditPropertiesPluginOperationNode opNode)
        {
            FileInfo fileInfo = new FileInfo(opNode.LocalPath);

            if (!fileInfo.Exists)
            {
                this.UnReserveFile(opNode.FileVersion.File);

                if (opNode.CheckOut)
                {
                    opNode.FileVersion.File.CheckoutLatestFileVersion(
                        opNode.Folder,
                        System.Environment.MachineName,
                        opNode.LocalPath,
                        Utilities.ResourceUtil.GetString("checkoutForPropertyEditing"),
                        opNode.LocalPath , VaultUtils.CommandMultiSiteSyncProvider);

                    // Added before the download, so a node whose download throws is still in the
                    // list that UndoCheckoutAfterCancel walks.
                    m_checkedOutOpNodes.Add(opNode);

                    opNode.FileVersion.DownloadFileVersion(opNode.LocalPath, VaultUtils.CommandMultiSiteSyncProvider);
                }
                else
                {
                    // Without a checkout, the latest version is fetched and the File's current
                    // version is downloaded rather than the node's own version.
                    opNode.FileVersion.File.GetLatestFileVersion();
                    opNode.FileVersion.File.FileVersion.DownloadFileVersion(opNode.LocalPath, VaultUtils.CommandMultiSiteSyncProvider);
                }
            }
        }

        /// <summary>
        /// Builds a tree of nested Hashtables from the '/'-separated virtual paths, then walks down
        /// while a level has exactly one child, adding a segment only when its child has children,
        /// so a lone file name is never part of the root. For "$/A/B/x.dwg" and "$/A/B/y.dwg" the
        /// result is "$/A/B/"; for the single path "$/A/x.dwg" it is "$/A/"; with no nodes it is
        /// empty.
        /// </summary>
        private string FindCommonRootFromRelationships()
        {
            Hashtable hashTable = new Hashtable();
            ICollection relationships = m_relationsHashtable.Values;

            foreach (EditPropertiesPluginOperationNode opNode in relationships)
            {
                string vaultPath = opNode.VirtualPath;

                Hashtable th = hashTable;
                foreach (string part in vaultPath.Split('/'))
                {
                    if (th.Contains(part))
                    {
                        th = th[part] as Hashtable;
                    }
                    else
                    {
                        Hashtable rt = new Hashtable();
                        th.Add(part, rt);
                        th = rt;
                    }
                }
            }

            Hashtable hash = hashTable;
            string root = string.Empty;

            while (hash != null && hash.Count == 1)
            {
                IEnumerator eKeys = hash.Keys.GetEnumerator();
                eKeys.MoveNext();
                string hashKey = eKeys.Current.ToString();
                hash = hash[hashKey] as Hashtable;

                if (hash.Count > 0)
                {
                    root += hashKey + '/';
                }
            }

            return root;
        }

        /// <summary>
        /// The directory gets a trailing '\' so the rest of the path joins it as a subpath; each
        /// node's LocalRootDir is its virtual path with oldPath replaced and '/' turned into '\',
        /// so root "$/A/" and directory "T" turn "$/A/B/x.dwg" into "T\B\x.dwg".
        /// </summary>
        private void ReplaceVaultRoot(string oldPath, string newPath)
        {
            if (!newPath.EndsWith("\\"))
            {
                newPath += "\\";
            }

            ICollection relationships = m_relationsHashtable.Values;
            foreach (EditPropertiesPluginOperationNode opNode in relationships)
            {
                opNode.LocalRootDir = opNode.VirtualPath.Replace(oldPath, newPath).Replace('/', '\\');
            }
        }

        private bool IsReserved(File file)
        {
            return m_reservedFiles.Contains(file);
        }

        /// <summary>
        /// True when the handler can edit the file's properties; otherwise adds a reason naming the
        /// file and returns false.
        /// </summary>
        private bool PrecheckReserveFile(FileVersion fv, ref ArrayList restrictionList)
        {
            IPropertyUpdateExtensionHandler propEditInterface = PropertyEditData.GetPropertyUpdateInterface(fv);
            if (propEditInterface.CanEditProperties(fv.File.Name))
            {
                return true;
            }
            restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(
                               fv.File.Name,
                               string.Format(Utilities.ResourceUtil.GetString("editPropertyNoEditableProperties"),
                               fv.File.Name)));
            return false;
        }

        /// <summary>
        /// With reserveFile true, checks out the latest version to a fresh temporary directory name
        /// and records the node in both m_reservedFiles and m_relationsHashtable. A
        /// MultiSyncException adds the required-file reason and any other exception is added with
        /// the exception itself, so nothing propagates to the caller.
        /// </summary>
        private void ReserveFile(EditPropertiesPluginOperationNode opNode, FileVersion fv, Folder folder, ref ArrayList restrictionList, bool reserveFile)
        {
            try
            {
                // Check out the file 
                if (reserveFile)
                {
                    opNode.FileVersion.File.CheckoutLatestFileVersion(
                        opNode.Folder,
                        System.Environment.MachineName,
                        Connectivity.Common.Utilities.GetTemporaryDirName(),
                        Utilities.ResourceUtil.GetString("propertyEditComment"),
                        null, VaultUtils.CommandMultiSiteSyncProvider);

                    m_reservedFiles.Add(opNode.FileVersion.File, opNode);

                    m_relationsHashtable.Add(opNode.FileVersion.File, opNode);
                }
            }
            catch (MultiSyncException)
            {
                restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(
                          fv.File.Name,
                          Utilities.ResourceUtil.GetString("requiredFileNotDownloaded")));
            }
            catch (Exception exc)
            {
                restrictionList.Add(new RestrictionsDialog.RestrictionReasonPair(fv.File.Name, exc));
            }
        }

        /// <summary>
        /// Undoes a file's reservation checkout and forgets it; a file that isn't reserved is
        /// ignored.
        /// </summary>
        private void UnReserveFile(File file)
        {
            EditPropertiesPluginOperationNode opNode = m_reservedFiles[file] as EditPropertiesPluginOperationNode;
            if (opNode != null)
            {
                opNode.FileVersion.File.UndoCheckout(null);
                m_reservedFiles.Remove(opNode.FileVersion.File);
            }
        }

        /// <summary>
        /// Removes the row, the operation node and the reservation together, keeping the three
        /// tables in step.
        /// </summary>
        private void RemoveTableRow(File file)
        {
            TableRow row = FindTableRow(file);
            if (row != null)
            {
                m_listOfTableRows.Remove(row.File);
                m_relationsHashtable.Remove(row.File);
                UnReserveFile(row.File);
            }
        }

        private TableRow AddTableRow(File file)
        {
            TableRow row = new TableRow(file);
            m_listOfTableRows.Add(row.File, row);

            return row;
        }

        /// <summary>
        /// Only reservations are released here; checkouts made in DownloadFile stay.
        /// </summary>
        public void Dispose()
        {
            ClearReservedFiles();
        }

        /// <summary>
        /// Returns the Files from m_checkedOutOpNodes whose master id isn't among the checked-in
        /// versions; given an empty list, that is every checked-out file.
        /// </summary>
        private ArrayList GetFilesFailedCheckin(ArrayList checkedInFiles)
        {
            ArrayList filesFailedCheckin = new ArrayList();
            foreach (EditPropertiesPluginOperationNode opNode in m_checkedOutOpNodes)
            {
                if (!IsFileCheckedIn(opNode.FileVersion.MasterId, checkedInFiles))
                {
                    filesFailedCheckin.Add(opNode.FileVersion.File);
                }
            }
            return filesFailedCheckin;
        }			
 
        /// <summary>
        /// Matches by master id, so any version of the file counts as checked in.
        /// </summary>
        private bool IsFileCheckedIn(long fileMasterId, ArrayList checkedInFiles)
        {
            foreach (FileVersion fv in checkedInFiles)
            {
                if (fv.MasterId == fileMasterId)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Compares the node's virtual path with each restriction's Restriction text, ignoring
        /// case.
        /// </summary>
        private bool DuplicateFileFound(EditPropertiesPluginOperationNode opNode, ArrayList rrList)
        {
            foreach (RestrictionsDialog.RestrictionReasonPair rr in rrList)
            {
                if (String.Compare(opNode.VirtualPath, rr.Restriction, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        
    }
}
