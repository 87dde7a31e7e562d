namespace Connectivity.Explorer.Document {
    using System;
    
    
    public partial class Resource {

        public static string folderIsInaccessible {
            get {
                return ResourceManager.GetString("folderIsInaccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path is restricted due to the cloaked folder.
        /// </summary>
        public static string FolderMoveCloakedRestriction {
            get {
                return ResourceManager.GetString("FolderMoveCloakedRestriction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot open because the folder is outside the root folder..
        /// </summary>
        public static string folderOutsideRoot {
            get {
                return ResourceManager.GetString("folderOutsideRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder Path.
        /// </summary>
        public static string FolderPath {
            get {
                return ResourceManager.GetString("FolderPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap FolderPermanentlyDelete_16 {
            get {
                object obj = ResourceManager.GetObject("FolderPermanentlyDelete_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vault Professional.
        /// </summary>
        public static string folderPropertiesErrorDlgTitle {
            get {
                return ResourceManager.GetString("folderPropertiesErrorDlgTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No folder specified. .
        /// </summary>
        public static string folderPropertiesNoFolderSpecified {
            get {
                return ResourceManager.GetString("folderPropertiesNoFolderSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder Properties.
        /// </summary>
        public static string folderPropertiesTitle {
            get {
                return ResourceManager.GetString("folderPropertiesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string FolderPropertiesViewControl {
            get {
                return ResourceManager.GetString("FolderPropertiesViewControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected item is cloaked and is restricted from being renamed.
        /// </summary>
        public static string FolderRenameCloakedRestriction {
            get {
                return ResourceManager.GetString("FolderRenameCloakedRestriction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder.
        /// </summary>
        public static string FolderText {
            get {
                return ResourceManager.GetString("FolderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap FolderView_16 {
            get {
                object obj = ResourceManager.GetObject("FolderView_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Working Folder.
        /// </summary>
        public static string folderViewControlWorkingFolder {
            get {
                return ResourceManager.GetString("folderViewControlWorkingFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Working Folder is not set.
        /// </summary>
        public static string folderViewControlWorkingFolderNotSet {
            get {
                return ResourceManager.GetString("folderViewControlWorkingFolderNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generation of BOM job added to queue.
        /// </summary>
        public static string generateBOMAdded {
            get {
                return ResourceManager.GetString("generateBOMAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BOM Generation Restriction.
        /// </summary>
        public static string generateBOMRestrictionTitle {
            get {
                return ResourceManager.GetString("generateBOMRestrictionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generation of BOM job was skipped because a similar job exists in the job queue already..
        /// </summary>
        public static string generateBOMSkipped {
            get {
                return ResourceManager.GetString("generateBOMSkipped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check All.
        /// </summary>
        public static string GenerateNameCheckAllCommandText {
            get {
                return ResourceManager.GetString("GenerateNameCheckAllCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find....
        /// </summary>
        public static string GenerateNameFindCommandText {
            get {
                return ResourceManager.GetString("GenerateNameFindCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find Next.
        /// </summary>
        public static string GenerateNameFindNextCommandText {
            get {
                return ResourceManager.GetString("GenerateNameFindNextCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace....
        /// </summary>
        public static string GenerateNameReplaceCommandText {
            get {
                return ResourceManager.GetString("GenerateNameReplaceCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uncheck All.
        /// </summary>
        public static string GenerateNameUncheckAllCommandText {
            get {
                return ResourceManager.GetString("GenerateNameUncheckAllCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object.
        /// </summary>
        public static string GenericObjectTypeForStatusBar {
            get {
                return ResourceManager.GetString("GenericObjectTypeForStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You are about to check out {0} and its dependents from Vault.  Do you want to check out the selected files?.
        /// </summary>
        public static string GetCheckoutDialog_MultipleFiles {
            get {
                return ResourceManager.GetString("GetCheckoutDialog_MultipleFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {HostName} - Check Out.
        /// </summary>
        public static string GetCheckoutDialog_Title {
            get {
                return ResourceManager.GetString("GetCheckoutDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to It is recommended that you make a copy of your entire working folder so that you do not lose any files.
        ///OK to continue?.
        /// </summary>
        public static string getEntireFolderProgressBarStep3Label1 {
            get {
                return ResourceManager.GetString("getEntireFolderProgressBarStep3Label1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Some files are copied from the server.  Then, missing and out of date files are copied to your working folder.
        ///
        ///Continue?.
        /// </summary>
        public static string getEntireFolderProgressBarStep3Label2 {
            get {
                return ResourceManager.GetString("getEntireFolderProgressBarStep3Label2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected item is cloaked and is restricted from Get Entire Folder operation.
        /// </summary>
        public static string getEntireFolderProgressBarStep3Label3 {
            get {
                return ResourceManager.GetString("getEntireFolderProgressBarStep3Label3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected item is cloaked and is restricted from Get Previous Parent operation.
        /// </summary>
        public static string getPreviousParentGatheringRestriction {
            get {
                return ResourceManager.GetString("getPreviousParentGatheringRestriction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected tabs cannot be merged..
        /// </summary>
        public static string groupNodesCannotMerge {
            get {
                return ResourceManager.GetString("groupNodesCannotMerge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot merge selected tabs.
        /// </summary>
        public static string groupNodesCannotMergeTitle {
            get {
                return ResourceManager.GetString("groupNodesCannotMergeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following items have been removed from search results. Their attached files are also removed by default from list of files to be added.
        ///
        ///No new files will be added..
        /// </summary>
        public static string HasBeenRemoved {
            get {
                return ResourceManager.GetString("HasBeenRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following file(s) are attached manually.
        ///
        ///Do you want to override and automatically update the attached files?.
        /// </summary>
        public static string hasManualAttachments {
            get {
                return ResourceManager.GetString("hasManualAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ▸ File: {0}.
        /// </summary>
        public static string hiddenFileNameFormat {
            get {
                return ResourceManager.GetString("hiddenFileNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DWF Files (*.dwf)|*.dwf.
        /// </summary>
        public static string IDS_AttachDWFFilter {
            get {
                return ResourceManager.GetString("IDS_AttachDWFFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attach All DWF Files.
        /// </summary>
        public static string IDS_AttachDWFText {
            get {
                return ResourceManager.GetString("IDS_AttachDWFText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DWFX Files (*.dwfx)|*.dwfx.
        /// </summary>
        public static string IDS_AttachDWFxFilter {
            get {
                return ResourceManager.GetString("IDS_AttachDWFxFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attach All DWFX Files.
        /// </summary>
        public static string IDS_AttachDWFxText {
            get {
                return ResourceManager.GetString("IDS_AttachDWFxText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attach File(s).
        /// </summary>
        public static string IDS_ATTACHFILESDIALOGTITLE {
            get {
                return ResourceManager.GetString("IDS_ATTACHFILESDIALOGTITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data has been copied to your clipboard. Please clear or close other applications.
        /// </summary>
        public static string IDS_CSV_SAVE_ERROR_MSG {
            get {
                return ResourceManager.GetString("IDS_CSV_SAVE_ERROR_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft Excel is not installed on your system. Please install Microsoft Excel.
        /// </summary>
        public static string IDS_EXCEL_NOT_INSTALLED_ERROR_MSG {
            get {
                return ResourceManager.GetString("IDS_EXCEL_NOT_INSTALLED_ERROR_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Another instance of Excel is open. Please close the application. You may lose the data if you do not close.
        /// </summary>
        public static string IDS_EXCEL_SAVE_ERROR_MSG {
            get {
                return ResourceManager.GetString("IDS_EXCEL_SAVE_ERROR_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        public static string IDS_FILE {
            get {
                return ResourceManager.GetString("IDS_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to create a file name.
        /// </summary>
        public static string IDS_FILENAME_CREATE_FAILED {
            get {
                return ResourceManager.GetString("IDS_FILENAME_CREATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file naming scheme contains a character that cannot be used in a file name..
        /// </summary>
        public static string IDS_FILENAMINGSCHEME_ILLEGAL {
            get {
                return ResourceManager.GetString("IDS_FILENAMINGSCHEME_ILLEGAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files.
        /// </summary>
        public static string IDS_FILEPREVIEWTAB_FILES {
            get {
                return ResourceManager.GetString("IDS_FILEPREVIEWTAB_FILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Tailored.
        /// </summary>
        public static string IDS_FILEPREVIEWTAB_USERTAILORED {
            get {
                return ResourceManager.GetString("IDS_FILEPREVIEWTAB_USERTAILORED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uses.
        /// </summary>
        public static string IDS_FILEPREVIEWTAB_USES {
            get {
                return ResourceManager.GetString("IDS_FILEPREVIEWTAB_USES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Versions.
        /// </summary>
        public static string IDS_FILEPREVIEWTAB_VERSIONS {
            get {
                return ResourceManager.GetString("IDS_FILEPREVIEWTAB_VERSIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        public static string IDS_FILEPREVIEWTAB_VIEW {
            get {
                return ResourceManager.GetString("IDS_FILEPREVIEWTAB_VIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Where Used.
        /// </summary>
        public static string IDS_FILEPREVIEWTAB_WHEREUSED {
            get {
                return ResourceManager.GetString("IDS_FILEPREVIEWTAB_WHEREUSED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folders.
        /// </summary>
        public static string IDS_FOLDERS {
            get {
                return ResourceManager.GetString("IDS_FOLDERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search in current folder....
        /// </summary>
        public static string IDS_FOLDERVIEW_QUICKSEARCH_EMPTY {
            get {
                return ResourceManager.GetString("IDS_FOLDERVIEW_QUICKSEARCH_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bill of materials cannot be generated, because Job Service is not installed or not running. 
        ///
        ///Please install Job Service and restart services or configure Connectivity.JobProcessor.exe.config file..
        /// </summary>
        public static string IDS_GENBOM_ERRORDLG_JOBSERVERDISABLE_TEXT {
            get {
                return ResourceManager.GetString("IDS_GENBOM_ERRORDLG_JOBSERVERDISABLE_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property.
        /// </summary>
        public static string IDS_GENERALTEB_PROPERTY_NAME {
            get {
                return ResourceManager.GetString("IDS_GENERALTEB_PROPERTY_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        public static string IDS_GENERALTEB_PROPERTY_VALUE {
            get {
                return ResourceManager.GetString("IDS_GENERALTEB_PROPERTY_VALUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Items.
        /// </summary>
        public static string IDS_ITEMS {
            get {
                return ResourceManager.GetString("IDS_ITEMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markup.
        /// </summary>
        public static string IDS_MARKUP {
            get {
                return ResourceManager.GetString("IDS_MARKUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The markup {0} has been {1}. Refresh the folder to see the updated DWF... where {0} is file name and {1} indicates the file state..
        /// </summary>
        public static string IDS_MARKUPFILEADDED_MESSAGE {
            get {
                return ResourceManager.GetString("IDS_MARKUPFILEADDED_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Markup files.
        /// </summary>
        public static string IDS_MARKUPFILEADDED_TITLE {
            get {
                return ResourceManager.GetString("IDS_MARKUPFILEADDED_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No files selected.
        /// </summary>
        public static string IDS_NOSELECTEDFILE_TITLE {
            get {
                return ResourceManager.GetString("IDS_NOSELECTEDFILE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select one or more files to update..
        /// </summary>
        public static string IDS_NOSELECTEDFILE_UPDATE {
            get {
                return ResourceManager.GetString("IDS_NOSELECTEDFILE_UPDATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select a file to view..
        /// </summary>
        public static string IDS_NOSELECTEDFILE_VIEW {
            get {
                return ResourceManager.GetString("IDS_NOSELECTEDFILE_VIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string IDS_Null_Custom_Entity_Found_Caption {
            get {
                return ResourceManager.GetString("IDS_Null_Custom_Entity_Found_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The custom object of type {0} is invalid. Check whether the corresponding behavior assembly is deployed and contains a valid class that corresponds to the custom object type..
        /// </summary>
        public static string IDS_Null_Custom_Entity_Found_Message {
            get {
                return ResourceManager.GetString("IDS_Null_Custom_Entity_Found_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You do not have privilege to remove logic rule..
        /// </summary>
        public static string IDS_REMOVEILOGICRULE_RESTRICTIONDLG_INFOTEXT {
            get {
                return ResourceManager.GetString("IDS_REMOVEILOGICRULE_RESTRICTIONDLG_INFOTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Some of the selected files cannot be renamed..
        /// </summary>
        public static string IDS_REMOVEILOGICRULE_RESTRICTIONDLG_QUESTIONTEXT {
            get {
                return ResourceManager.GetString("IDS_REMOVEILOGICRULE_RESTRICTIONDLG_QUESTIONTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check All.
        /// </summary>
        public static string IDS_REMOVEILOGICRULEDLG_CONTEXTMENU_CHECKALL {
            get {
                return ResourceManager.GetString("IDS_REMOVEILOGICRULEDLG_CONTEXTMENU_CHECKALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uncheck All.
        /// </summary>
        public static string IDS_REMOVEILOGICRULEDLG_CONTEXTMENU_UNCHECKALL {
            get {
                return ResourceManager.GetString("IDS_REMOVEILOGICRULEDLG_CONTEXTMENU_UNCHECKALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New FileName.
        /// </summary>
        public static string IDS_REMOVEILOGICRULEDLG_NEWFILENAMECOLUMNNAME {
            get {
                return ResourceManager.GetString("IDS_REMOVEILOGICRULEDLG_NEWFILENAMECOLUMNNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vault Path.
        /// </summary>
        public static string IDS_REMOVEILOGICRULEDLG_VAULTPATHCOLUMNNAME {
            get {
                return ResourceManager.GetString("IDS_REMOVEILOGICRULEDLG_VAULTPATHCOLUMNNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No eligible files to remove reservation for. Please select an EditFile.
        /// </summary>
        public static string IDS_REMOVERESERVATION_MULTIFILES_NOELIGIBLEFILES {
            get {
                return ResourceManager.GetString("IDS_REMOVERESERVATION_MULTIFILES_NOELIGIBLEFILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No eligible files to remove reservation for. Please select in an Editor rooted folder..
        /// </summary>
        public static string IDS_REMOVERESERVATION_NOEILIGIBLEFILES {
            get {
                return ResourceManager.GetString("IDS_REMOVERESERVATION_NOEILIGIBLEFILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected file is not eligible to remove reservation for..
        /// </summary>
        public static string IDS_REMOVERESERVATION_ONEFILE_NOELIGIBLEFILES {
            get {
                return ResourceManager.GetString("IDS_REMOVERESERVATION_ONEFILE_NOELIGIBLEFILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}
        ///Do you want to promote the selected file to a more constrained lifecycle state?.
        /// </summary>
        public static string IDS_REMOVERESERVATION_PROMOTEMESSAGE {
            get {
                return ResourceManager.GetString("IDS_REMOVERESERVATION_PROMOTEMESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (None).
        /// </summary>
        public static string IDS_RENAME_NUMBERING_SCHEME_NONE {
            get {
                return ResourceManager.GetString("IDS_RENAME_NUMBERING_SCHEME_NONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Preserve Scheme).
        /// </summary>
        public static string IDS_RENAME_NUMBERING_SCHEME_PRESERVE_SCHEME {
            get {
                return ResourceManager.GetString("IDS_RENAME_NUMBERING_SCHEME_PRESERVE_SCHEME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string IDS_RENAME_UPDATE_PARTNUMBER_NO {
            get {
                return ResourceManager.GetString("IDS_RENAME_UPDATE_PARTNUMBER_NO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to update the part number to match the name?.
        /// </summary>
        public static string IDS_RENAME_UPDATE_PARTNUMBER_TEXT {
            get {
                return ResourceManager.GetString("IDS_RENAME_UPDATE_PARTNUMBER_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string IDS_RENAME_UPDATE_PARTNUMBER_YES {
            get {
                return ResourceManager.GetString("IDS_RENAME_UPDATE_PARTNUMBER_YES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save a Copy.
        /// </summary>
        public static string IDS_SAVEASDIALOGTITLE {
            get {
                return ResourceManager.GetString("IDS_SAVEASDIALOGTITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a file.
        /// </summary>
        public static string IDS_SelectFile {
            get {
                return ResourceManager.GetString("IDS_SelectFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot view selected file..
        /// </summary>
        public static string IDS_UnableToViewSelectedFile {
            get {
                return ResourceManager.GetString("IDS_UnableToViewSelectedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Synchronized properties.
        /// </summary>
        public static string IDS_UPDATERT_CHECKIN_COMMENT {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_CHECKIN_COMMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating the model to synchronize the properties.
        /// </summary>
        public static string IDS_UPDATERT_CHECKOUT_COMMENT {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_CHECKOUT_COMMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred during synchronization.
        /// </summary>
        public static string IDS_UPDATERT_ERROR {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The properties are being synchronized and the model is going to be modified.
        ///Processing will proceed after the model has been updated.
        ///Do you wish to continue?.
        /// </summary>
        public static string IDS_UPDATERT_PROCESSBAR_INITTEXT {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_PROCESSBAR_INITTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating Resource Triggers for
        ///{0}.
        /// </summary>
        public static string IDS_UPDATERT_PROCESSBAR_TEXT {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_PROCESSBAR_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property Synchronization.
        /// </summary>
        public static string IDS_UPDATERT_PROCESSBAR_TITLE {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_PROCESSBAR_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to synchronize the properties..
        /// </summary>
        public static string IDS_UPDATERT_SYNCPROP_FAILED {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_SYNCPROP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties have been synchronized..
        /// </summary>
        public static string IDS_UPDATERT_SYNCPROP_SUCCESS {
            get {
                return ResourceManager.GetString("IDS_UPDATERT_SYNCPROP_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ignore.
        /// </summary>
        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following field is invalid due to one of the four restrictions that are imposed on filename or path:
        ///[1] : The path length exceeds 255 characters.
        ///[2] : The following characters are not allowed: &quot;\/:*?&lt;&gt;|&quot;
        ///[3] : The filename cannot end with &apos; &apos; or &apos;.&apos;.
        ///[4] : The filename or path cannot be a reserved word.
        ///Specify an acceptable path, and try the command again..
        /// </summary>
        public static string illegalCharInPath {
            get {
                return ResourceManager.GetString("illegalCharInPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import From File.
        /// </summary>
        public static string importFromFile {
            get {
                return ResourceManager.GetString("importFromFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import From Vault.
        /// </summary>
        public static string importFromVault {
            get {
                return ResourceManager.GetString("importFromVault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select import file.
        /// </summary>
        public static string ImportPropertySelectFileTitle {
            get {
                return ResourceManager.GetString("ImportPropertySelectFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Privileges.
        /// </summary>
        public static string inadequatePermissionsTitle {
            get {
                return ResourceManager.GetString("inadequatePermissionsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap IncludeDependents_16 {
            get {
                object obj = ResourceManager.GetObject("IncludeDependents_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include In {0}.
        /// </summary>
        public static string IncludeInOperationTooltip {
            get {
                return ResourceManager.GetString("IncludeInOperationTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap IncludeParents_16 {
            get {
                object obj = ResourceManager.GetObject("IncludeParents_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Including Related Documents.
        /// </summary>
        public static string includeRelatedDoc {
            get {
                return ResourceManager.GetString("includeRelatedDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrations.
        /// </summary>
        public static string integrationsAdminPageTabName {
            get {
                return ResourceManager.GetString("integrationsAdminPageTabName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Name.
        /// </summary>
        public static string invalidCharactersLabelNameCaption {
            get {
                return ResourceManager.GetString("invalidCharactersLabelNameCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The new name contains invalid characters..
        /// </summary>
        public static string invalidChars {
            get {
                return ResourceManager.GetString("invalidChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid file extension [Scrubbed].
        /// </summary>
        public static string invalidFileExtensionName {
            get {
                return ResourceManager.GetString("invalidFileExtensionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The folder path is invalid. Specify a valid folder path and try the command again..
        /// </summary>
        public static string invalidFolderError {
            get {
                return ResourceManager.GetString("invalidFolderError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot add or update this folder, because folder name or prefix or suffix contains invalid characters. Specify a valid path..
        /// </summary>
        public static string invalidFolderName {
            get {
                return ResourceManager.GetString("invalidFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jobs Per Queue must be a number between 1 and 1000..
        /// </summary>
        public static string invalidJobQueueMaxCount {
            get {
                return ResourceManager.GetString("invalidJobQueueMaxCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Name.
        /// </summary>
        public static string invalidLabelNameCaption {
            get {
                return ResourceManager.GetString("invalidLabelNameCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified file path is invalid..
        /// </summary>
        public static string InvalidLogFilePath {
            get {
                return ResourceManager.GetString("InvalidLogFilePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot delete, because this file type is required for internal use..
        /// </summary>
        public static string invalidObjectType {
            get {
                return ResourceManager.GetString("invalidObjectType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vault search settings have been deleted already. Current Vault search settings are listed..
        /// </summary>
        public static string invalidPreferenceRemoved {
            get {
                return ResourceManager.GetString("invalidPreferenceRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid characters: \/:*?&lt;&gt;|.
        /// </summary>
        public static string invalidPrefixSuffixCharacters {
            get {
                return ResourceManager.GetString("invalidPrefixSuffixCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condition Property must be chosen..
        /// </summary>
        public static string invalidPropertyName {
            get {
                return ResourceManager.GetString("invalidPropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Property.
        /// </summary>
        public static string invalidPropertyNameTitle {
            get {
                return ResourceManager.GetString("invalidPropertyNameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The saved search contains column sorting.
        ///Column sorting cannot be remamed. This search is saved without sorting applied..
        /// </summary>
        public static string invalidSortFound {
            get {
                return ResourceManager.GetString("invalidSortFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file path includes an invalid value to the file naming scheme..
        /// </summary>
        public static string invalidValue {
            get {
                return ResourceManager.GetString("invalidValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid value of style method..
        /// </summary>
        public static string invalidValueError {
            get {
                return ResourceManager.GetString("invalidValueError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Autodesk Inventor View does not appear to be installed and setup properly. Please install Autodesk Inventor View with the &quot;RealDWG&quot; option. Run the Inventor View 2012 installer and select Modify from the Maintenance Mode in the installer. Select the Display DWG Data Files option.
        /// </summary>
        public static string InventorViewNotInstalledMessage {
            get {
                return ResourceManager.GetString("InventorViewNotInstalledMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Autodesk Inventor View does not appear to be installed and setup properly. Please install Autodesk Inventor View with the &quot;RealDWG&quot; option. Run the Inventor View 2012 installer and select Modify from the Maintenance Mode in the installer. Select the Display DWG Data Files option..
        /// </summary>
        public static string InvRoNotInstalledError {
            get {
                return ResourceManager.GetString("InvRoNotInstalledError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Not Found on Server.
        /// </summary>
        public static string itemNotFoundOnServer {
            get {
                return ResourceManager.GetString("itemNotFoundOnServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Some items are removed from the selection in accordance with the operation restrictions.
        ///Proceed with the operation?.
        /// </summary>
        public static string itemsLostFromSelectionSet {
            get {
                return ResourceManager.GetString("itemsLostFromSelectionSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap Job_server_32 {
            get {
                object obj = ResourceManager.GetObject("Job_server_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job Service may be disabled on the vault server. Some operations will not complete without a healthy Job Service.
        ///
        ///Contact your administrator for details..
        /// </summary>
        public static string JobServerDisabledError {
            get {
                return ResourceManager.GetString("JobServerDisabledError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to kb.
        /// </summary>
        public static string kilobyteAbbr {
            get {
                return ResourceManager.GetString("kilobyteAbbr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} kb.
        /// </summary>
        public static string kilobyteAbbrAndValue {
            get {
                return ResourceManager.GetString("kilobyteAbbrAndValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming file: {0}.
        /// </summary>
        public static string labelAccessBarLabel3 {
            get {
                return ResourceManager.GetString("labelAccessBarLabel3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected items will be removed permanently from the server. They cannot be restored..
        /// </summary>
        public static string labelDeleteWarning {
            get {
                return ResourceManager.GetString("labelDeleteWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string labelDeleteWarningCaption {
            get {
                return ResourceManager.GetString("labelDeleteWarningCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File name already exists in current folder..
        /// </summary>
        public static string labelDuplicateNameError {
            get {
                return ResourceManager.GetString("labelDuplicateNameError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The target folder is empty..
        /// </summary>
        public static string labelEmptyPackAndGoError {
            get {
                return ResourceManager.GetString("labelEmptyPackAndGoError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The target folder is empty..
        /// </summary>
        public static string labelEmptyRestoreError {
            get {
                return ResourceManager.GetString("labelEmptyRestoreError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name is empty..
        /// </summary>
        public static string labelNameEmptyError {
            get {
                return ResourceManager.GetString("labelNameEmptyError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New name is not correct..
        /// </summary>
        public static string labelNameError {
            get {
                return ResourceManager.GetString("labelNameError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Name.
        /// </summary>
        public static string labelNameExistsCaption {
            get {
                return ResourceManager.GetString("labelNameExistsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archive.
        /// </summary>
        public static string labelPackAndGoErrorCaption {
            get {
                return ResourceManager.GetString("labelPackAndGoErrorCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I&amp;ncoming File: {0}.
        /// </summary>
        public static string labelPreprocessBarLabel3 {
            get {
                return ResourceManager.GetString("labelPreprocessBarLabel3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        public static string labelRestoreBarLabel {
            get {
                return ResourceManager.GetString("labelRestoreBarLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I&amp;ncoming File: Ready.
        /// </summary>
        public static string labelRestoreBarLabel3 {
            get {
                return ResourceManager.GetString("labelRestoreBarLabel3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore File.
        /// </summary>
        public static string labelRestoreBarTitle {
            get {
                return ResourceManager.GetString("labelRestoreBarTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore File ({0} selected files).
        /// </summary>
        public static string labelRestoreBarTitleWithFileCount {
            get {
                return ResourceManager.GetString("labelRestoreBarTitleWithFileCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} must be checked out before the operation is performed.
        ///
        ///Check out the file and continue?
        ///
        ///(Select &quot;Yes&quot; to proceed or &quot;No&quot; to cancel the operation).
        /// </summary>
        public static string labelRestoreCheckedoutRestrictionReason {
            get {
                return ResourceManager.GetString("labelRestoreCheckedoutRestrictionReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checkout Comment.
        /// </summary>
        public static string labelRestoreCheckoutComment {
            get {
                return ResourceManager.GetString("labelRestoreCheckoutComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Comment.
        /// </summary>
        public static string labelRestoreComment {
            get {
                return ResourceManager.GetString("labelRestoreComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore File.
        /// </summary>
        public static string labelRestoreErrorCaption {
            get {
                return ResourceManager.GetString("labelRestoreErrorCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Status: {0} file(s) of {1}.
        /// </summary>
        public static string labelRestoreProgressBarTotalFilesLabel {
            get {
                return ResourceManager.GetString("labelRestoreProgressBarTotalFilesLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check In.
        /// </summary>
        public static string labelRestoreRestrictionCaption {
            get {
                return ResourceManager.GetString("labelRestoreRestrictionCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The restore operation failed..
        /// </summary>
        public static string labelRestoreRestrictionListing {
            get {
                return ResourceManager.GetString("labelRestoreRestrictionListing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The restore operation failed..
        /// </summary>
        public static string labelRestoreRestrictionMessage {
            get {
                return ResourceManager.GetString("labelRestoreRestrictionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The restore operation failed..
        /// </summary>
        public static string labelRestoreRestrictionMessagePlural {
            get {
                return ResourceManager.GetString("labelRestoreRestrictionMessagePlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please note the following tips about restore:
        ///
        ///Some of the restricted licenses do not exist, and the related files are not added to restore process..
        /// </summary>
        public static string labelRestoreRestrictionWarning {
            get {
                return ResourceManager.GetString("labelRestoreRestrictionWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string labelRestoreWarning {
            get {
                return ResourceManager.GetString("labelRestoreWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string labelRestoreWarningCaption {
            get {
                return ResourceManager.GetString("labelRestoreWarningCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restriction.
        /// </summary>
        public static string LabelRestrictionCaption {
            get {
                return ResourceManager.GetString("LabelRestrictionCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Labels.
        /// </summary>
        public static string labelsDialogTitle {
            get {
                return ResourceManager.GetString("labelsDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected folder is empty..
        /// </summary>
        public static string labelsEmptyFolderError {
            get {
                return ResourceManager.GetString("labelsEmptyFolderError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty Folder.
        /// </summary>
        public static string labelsEmptyFolderShortError {
            get {
                return ResourceManager.GetString("labelsEmptyFolderShortError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path is too long..
        /// </summary>
        public static string labelsNameTooLongError {
            get {
                return ResourceManager.GetString("labelsNameTooLongError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap LargeEntityLink {
            get {
                object obj = ResourceManager.GetObject("LargeEntityLink", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Latest).
        /// </summary>
        public static string LatestOption {
            get {
                return ResourceManager.GetString("LatestOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latest.
        /// </summary>
        public static string LatestVersionComboEntry {
            get {
                return ResourceManager.GetString("LatestVersionComboEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected file cannot be updated to the Latest State.
        /// </summary>
        public static string LatestVersionRestriction {
            get {
                return ResourceManager.GetString("LatestVersionRestriction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Learn more.
        /// </summary>
        public static string learnDetailsHelpLink {
            get {
                return ResourceManager.GetString("learnDetailsHelpLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap LeftArrow_16 {
            get {
                object obj = ResourceManager.GetObject("LeftArrow_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt; 1 kb.
        /// </summary>
        public static string lessThan1KBSize {
            get {
                return ResourceManager.GetString("lessThan1KBSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the folder on Vault.
        /// </summary>
        public static string LibraryCannotFindFolderError {
            get {
                return ResourceManager.GetString("LibraryCannotFindFolderError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library.
        /// </summary>
        public static string LibraryFolderText {
            get {
                return ResourceManager.GetString("LibraryFolderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap Light_PB_Preload {
            get {
                object obj = ResourceManager.GetObject("Light_PB_Preload", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Light Color.
        /// </summary>
        public static string LightSkinName {
            get {
                return ResourceManager.GetString("LightSkinName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Items Affected.
        /// </summary>
        public static string listTitleItemsAffected {
            get {
                return ResourceManager.GetString("listTitleItemsAffected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List.
        /// </summary>
        public static string ListValuesConstraint_DisplayName {
            get {
                return ResourceManager.GetString("ListValuesConstraint_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap ListView_16 {
            get {
                object obj = ResourceManager.GetObject("ListView_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual Linked Part(s) will not be updated..
        /// </summary>
        public static string manualAttachments {
            get {
                return ResourceManager.GetString("manualAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Property.
        /// </summary>
        public static string MappingControl_FileProperty_ColumnName {
            get {
                return ResourceManager.GetString("MappingControl_FileProperty_ColumnName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Priority.
        /// </summary>
        public static string MappingControl_Priority_ColumnName {
            get {
                return ResourceManager.GetString("MappingControl_Priority_ColumnName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property Type.
        /// </summary>
        public static string MappingControl_PropertyType_ColumnName {
            get {
                return ResourceManager.GetString("MappingControl_PropertyType_ColumnName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Master Property.
        /// </summary>
        public static string MappingStatusMaster {
            get {
                return ResourceManager.GetString("MappingStatusMaster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap MappingStatusMaster_16 {
            get {
                object obj = ResourceManager.GetObject("MappingStatusMaster_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Master Property to Slave Property.
        /// </summary>
        public static string MappingStatusMasterAndSlave {
            get {
                return ResourceManager.GetString("MappingStatusMasterAndSlave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap MappingStatusMasterAndSlave_16 {
            get {
                object obj = ResourceManager.GetObject("MappingStatusMasterAndSlave_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Mapped.
        /// </summary>
        public static string MappingStatusNotMapped {
            get {
                return ResourceManager.GetString("MappingStatusNotMapped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap MappingStatusNotMapped_16 {
            get {
                object obj = ResourceManager.GetObject("MappingStatusNotMapped_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slave Property to Master Property.
        /// </summary>
        public static string MappingStatusSlave {
            get {
                return ResourceManager.GetString("MappingStatusSlave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized System.Drawing.Bitmap similar to (Bitmap).
        /// </summary>
        public static System.Drawing.Bitmap MappingStatusSlave_16 {
            get {
                object obj = ResourceManager.GetObject("MappingStatusSlave_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Property.
        /// </summary>
        public static string MappingTabText {
            get {
                return ResourceManager.GetString("MappingTabText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You do not have Read permission to one or more folders. Content for these folders cannot be displayed on the DWF..
        /// </summary>
        public static string MarkupFolderIsInaccessible {
            get {
                return ResourceManager.GetString("MarkupFolderIsInaccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File size is bigger than the maximum allowed size..
        /// </summary>
        public static string MaxFileSizeExceededMessage {
            get {
                return ResourceManager.GetString("MaxFileSizeExceededMessage", resourceCulture);
            }
        }
    }
}
