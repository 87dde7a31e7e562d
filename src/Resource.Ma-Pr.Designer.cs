namespace Connectivity.Explorer.Document {
    public partial class Resource {
        
        public static string MaximumDateConstraint_DisplayName {
            get {
                return ResourceManager.GetString("MaximumDateConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string MaximumLengthConstraint_DisplayName {
            get {
                return ResourceManager.GetString("MaximumLengthConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string MaximumValueConstraint_DisplayName {
            get {
                return ResourceManager.GetString("MaximumValueConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string messageEndOfList {
            get {
                return ResourceManager.GetString("messageEndOfList", resourceCulture);
            }
        }
        
        public static string messageNotFoundInList {
            get {
                return ResourceManager.GetString("messageNotFoundInList", resourceCulture);
            }
        }
        
        public static string MigrateRefIdsError {
            get {
                return ResourceManager.GetString("MigrateRefIdsError", resourceCulture);
            }
        }
        
        public static string MigrateRefIdsErrorTitle {
            get {
                return ResourceManager.GetString("MigrateRefIdsErrorTitle", resourceCulture);
            }
        }
        
        public static string MigrateRefIdsProgressText {
            get {
                return ResourceManager.GetString("MigrateRefIdsProgressText", resourceCulture);
            }
        }
        
        public static string MigrateRefIdsProgressTitle {
            get {
                return ResourceManager.GetString("MigrateRefIdsProgressTitle", resourceCulture);
            }
        }
        
        public static string MinimumDateConstraint_DisplayName {
            get {
                return ResourceManager.GetString("MinimumDateConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string MinimumLengthConstraint_DisplayName {
            get {
                return ResourceManager.GetString("MinimumLengthConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string MinimumValueConstraint_DisplayName {
            get {
                return ResourceManager.GetString("MinimumValueConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string missingRefIdsText {
            get {
                return ResourceManager.GetString("missingRefIdsText", resourceCulture);
            }
        }
        
        public static string missingRefIdsTitle {
            get {
                return ResourceManager.GetString("missingRefIdsTitle", resourceCulture);
            }
        }
        
        public static string missingRequiredDefaultValueError {
            get {
                return ResourceManager.GetString("missingRequiredDefaultValueError", resourceCulture);
            }
        }
        
        public static string mixedDataTypes {
            get {
                return ResourceManager.GetString("mixedDataTypes", resourceCulture);
            }
        }
        
        public static string mixedDataTypesTitle {
            get {
                return ResourceManager.GetString("mixedDataTypesTitle", resourceCulture);
            }
        }
        
        public static string ModifyAttachments {
            get {
                return ResourceManager.GetString("ModifyAttachments", resourceCulture);
            }
        }
        
        public static string Move {
            get {
                return ResourceManager.GetString("Move", resourceCulture);
            }
        }
        
        public static string moveCheckedOutFileMessage {
            get {
                return ResourceManager.GetString("moveCheckedOutFileMessage", resourceCulture);
            }
        }
        
        public static string moveCommonFolderError {
            get {
                return ResourceManager.GetString("moveCommonFolderError", resourceCulture);
            }
        }
        
        public static string moveCommonFolderVOError {
            get {
                return ResourceManager.GetString("moveCommonFolderVOError", resourceCulture);
            }
        }
        
        public static string moveConfigurationFile {
            get {
                return ResourceManager.GetString("moveConfigurationFile", resourceCulture);
            }
        }
        
        public static string moveDestFileExistsError {
            get {
                return ResourceManager.GetString("moveDestFileExistsError", resourceCulture);
            }
        }
        
        public static string moveFileCloakedChildRestriction {
            get {
                return ResourceManager.GetString("moveFileCloakedChildRestriction", resourceCulture);
            }
        }
        
        public static string moveFileCloakedParentRestriction {
            get {
                return ResourceManager.GetString("moveFileCloakedParentRestriction", resourceCulture);
            }
        }
        
        public static string moveFileDuplicateFilenameRestrictionReasonPrefix {
            get {
                return ResourceManager.GetString("moveFileDuplicateFilenameRestrictionReasonPrefix", resourceCulture);
            }
        }
        
        public static string moveFileRestrictionInfo {
            get {
                return ResourceManager.GetString("moveFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string moveFileRestrictionQuestion {
            get {
                return ResourceManager.GetString("moveFileRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string moveFilesTitle {
            get {
                return ResourceManager.GetString("moveFilesTitle", resourceCulture);
            }
        }
        
        public static string moveFileUpdateReferenceFailed {
            get {
                return ResourceManager.GetString("moveFileUpdateReferenceFailed", resourceCulture);
            }
        }
        
        public static string moveFileUpdateReferenceFailedTitle {
            get {
                return ResourceManager.GetString("moveFileUpdateReferenceFailedTitle", resourceCulture);
            }
        }
        
        public static string moveFileWarningTitle {
            get {
                return ResourceManager.GetString("moveFileWarningTitle", resourceCulture);
            }
        }
        
        public static string MoveFolder {
            get {
                return ResourceManager.GetString("MoveFolder", resourceCulture);
            }
        }
        
        public static string moveFolderComment {
            get {
                return ResourceManager.GetString("moveFolderComment", resourceCulture);
            }
        }
        
        public static string moveFolderContext {
            get {
                return ResourceManager.GetString("moveFolderContext", resourceCulture);
            }
        }
        
        public static string moveFolderIssuesHeader {
            get {
                return ResourceManager.GetString("moveFolderIssuesHeader", resourceCulture);
            }
        }
        
        public static string MoveFolderProgressText {
            get {
                return ResourceManager.GetString("MoveFolderProgressText", resourceCulture);
            }
        }
        
        public static string MoveFolderProgressTitle {
            get {
                return ResourceManager.GetString("MoveFolderProgressTitle", resourceCulture);
            }
        }
        
        public static string moveFolderRestrictionInfo {
            get {
                return ResourceManager.GetString("moveFolderRestrictionInfo", resourceCulture);
            }
        }
        
        public static string moveFolderRestrictionListing {
            get {
                return ResourceManager.GetString("moveFolderRestrictionListing", resourceCulture);
            }
        }
        
        public static string moveFolderRestrictionTitle {
            get {
                return ResourceManager.GetString("moveFolderRestrictionTitle", resourceCulture);
            }
        }
        
        public static string moveFolderTitle {
            get {
                return ResourceManager.GetString("moveFolderTitle", resourceCulture);
            }
        }
        
        public static string moveFolderUpdateReferenceFailed {
            get {
                return ResourceManager.GetString("moveFolderUpdateReferenceFailed", resourceCulture);
            }
        }
        
        public static string moveFolderUpdateReferenceFailedTitle {
            get {
                return ResourceManager.GetString("moveFolderUpdateReferenceFailedTitle", resourceCulture);
            }
        }
        
        public static string moveFolderValidateSelectionCurrentLocation {
            get {
                return ResourceManager.GetString("moveFolderValidateSelectionCurrentLocation", resourceCulture);
            }
        }
        
        public static string moveFolderValidateSelectionDescendantChildFolder {
            get {
                return ResourceManager.GetString("moveFolderValidateSelectionDescendantChildFolder", resourceCulture);
            }
        }
        
        public static string moveFolderValidateSelectionNoFolder {
            get {
                return ResourceManager.GetString("moveFolderValidateSelectionNoFolder", resourceCulture);
            }
        }
        
        public static string moveFolderValidateSelectionNoLibraries {
            get {
                return ResourceManager.GetString("moveFolderValidateSelectionNoLibraries", resourceCulture);
            }
        }
        
        public static string moveFolderValidateSelectionSameFolder {
            get {
                return ResourceManager.GetString("moveFolderValidateSelectionSameFolder", resourceCulture);
            }
        }
        
        public static string MoveMenuItem {
            get {
                return ResourceManager.GetString("MoveMenuItem", resourceCulture);
            }
        }
        
        public static string moveProgressBarLabel {
            get {
                return ResourceManager.GetString("moveProgressBarLabel", resourceCulture);
            }
        }
        
        public static string moveProgressBarLabel3 {
            get {
                return ResourceManager.GetString("moveProgressBarLabel3", resourceCulture);
            }
        }
        
        public static string moveProgressBarTitle {
            get {
                return ResourceManager.GetString("moveProgressBarTitle", resourceCulture);
            }
        }
        
        public static string MoveShareError {
            get {
                return ResourceManager.GetString("MoveShareError", resourceCulture);
            }
        }
        
        public static string moveShareErrorDlgTitle {
            get {
                return ResourceManager.GetString("moveShareErrorDlgTitle", resourceCulture);
            }
        }
        
        public static string msgPreviewHandlerTitle {
            get {
                return ResourceManager.GetString("msgPreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string multipleFiles {
            get {
                return ResourceManager.GetString("multipleFiles", resourceCulture);
            }
        }
        
        public static string MultipleFilesSelectedForPropertyControl {
            get {
                return ResourceManager.GetString("MultipleFilesSelectedForPropertyControl", resourceCulture);
            }
        }
        
        public static string MultipleFoldersSelectedForPropertyControl {
            get {
                return ResourceManager.GetString("MultipleFoldersSelectedForPropertyControl", resourceCulture);
            }
        }
        
        public static string MultiplePackageName {
            get {
                return ResourceManager.GetString("MultiplePackageName", resourceCulture);
            }
        }
        
        public static string MySavedSearchDisplayName {
            get {
                return ResourceManager.GetString("MySavedSearchDisplayName", resourceCulture);
            }
        }
        
        public static string NeedsUpdatingRestriction {
            get {
                return ResourceManager.GetString("NeedsUpdatingRestriction", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap New_16 {
            get {
                object obj = ResourceManager.GetObject("New_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string newCustomEntityCaption {
            get {
                return ResourceManager.GetString("newCustomEntityCaption", resourceCulture);
            }
        }
        
        public static string newCustomEntityHint {
            get {
                return ResourceManager.GetString("newCustomEntityHint", resourceCulture);
            }
        }
        
        public static string newPageTitle {
            get {
                return ResourceManager.GetString("newPageTitle", resourceCulture);
            }
        }
        
        public static string NewPropDefNameDuplicate_Error {
            get {
                return ResourceManager.GetString("NewPropDefNameDuplicate_Error", resourceCulture);
            }
        }
        
        public static string NewPropDefNameNull_Error {
            get {
                return ResourceManager.GetString("NewPropDefNameNull_Error", resourceCulture);
            }
        }
        
        public static string NewPropertyDialog_Title_Text {
            get {
                return ResourceManager.GetString("NewPropertyDialog_Title_Text", resourceCulture);
            }
        }
        
        public static string NextButtonTextFinish {
            get {
                return ResourceManager.GetString("NextButtonTextFinish", resourceCulture);
            }
        }
        
        public static string NextButtonTextNext {
            get {
                return ResourceManager.GetString("NextButtonTextNext", resourceCulture);
            }
        }
        
        public static string NextButtonTextOK {
            get {
                return ResourceManager.GetString("NextButtonTextOK", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoChange {
            get {
                return ResourceManager.GetString("NoChange", resourceCulture);
            }
        }
        
        public static string noDependencyInfoAvailable {
            get {
                return ResourceManager.GetString("noDependencyInfoAvailable", resourceCulture);
            }
        }
        
        public static string noFilePermission {
            get {
                return ResourceManager.GetString("noFilePermission", resourceCulture);
            }
        }
        
        public static string noFileSelectedError {
            get {
                return ResourceManager.GetString("noFileSelectedError", resourceCulture);
            }
        }
        
        public static string noFileSelectedTitle {
            get {
                return ResourceManager.GetString("noFileSelectedTitle", resourceCulture);
            }
        }
        
        public static string noFilesInSelectedFolder {
            get {
                return ResourceManager.GetString("noFilesInSelectedFolder", resourceCulture);
            }
        }
        
        public static string noFilesSelectedForPackAndGo {
            get {
                return ResourceManager.GetString("noFilesSelectedForPackAndGo", resourceCulture);
            }
        }
        
        public static string noFilesToGetCheckoutDialogTitle {
            get {
                return ResourceManager.GetString("noFilesToGetCheckoutDialogTitle", resourceCulture);
            }
        }
        
        public static string noManualAttachments {
            get {
                return ResourceManager.GetString("noManualAttachments", resourceCulture);
            }
        }
        
        public static string NoMappableProperties {
            get {
                return ResourceManager.GetString("NoMappableProperties", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Non_Released_16 {
            get {
                object obj = ResourceManager.GetObject("Non_Released_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NonReleasedBiasedOption {
            get {
                return ResourceManager.GetString("NonReleasedBiasedOption", resourceCulture);
            }
        }
        
        public static string NonUniqueVisualizationError {
            get {
                return ResourceManager.GetString("NonUniqueVisualizationError", resourceCulture);
            }
        }
        
        public static string noSelectedFilesCaption {
            get {
                return ResourceManager.GetString("noSelectedFilesCaption", resourceCulture);
            }
        }
        
        public static string noSelectedFilesError {
            get {
                return ResourceManager.GetString("noSelectedFilesError", resourceCulture);
            }
        }
        
        public static string NotAllowed {
            get {
                return ResourceManager.GetString("NotAllowed", resourceCulture);
            }
        }
        
        public static string NotSearched {
            get {
                return ResourceManager.GetString("NotSearched", resourceCulture);
            }
        }
        
        public static string noViewerError {
            get {
                return ResourceManager.GetString("noViewerError", resourceCulture);
            }
        }
        
        public static string noVisualizationFilesSelectedForPackAndGo {
            get {
                return ResourceManager.GetString("noVisualizationFilesSelectedForPackAndGo", resourceCulture);
            }
        }
        
        public static string NoVisualizationForNonCadFiles {
            get {
                return ResourceManager.GetString("NoVisualizationForNonCadFiles", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string openCommand {
            get {
                return ResourceManager.GetString("openCommand", resourceCulture);
            }
        }
        
        public static string OpenDrawingDisplayName {
            get {
                return ResourceManager.GetString("OpenDrawingDisplayName", resourceCulture);
            }
        }
        
        public static string openDrawingError {
            get {
                return ResourceManager.GetString("openDrawingError", resourceCulture);
            }
        }
        
        public static string OpenDrawingNoFiles {
            get {
                return ResourceManager.GetString("OpenDrawingNoFiles", resourceCulture);
            }
        }
        
        public static string openError {
            get {
                return ResourceManager.GetString("openError", resourceCulture);
            }
        }
        
        public static string openFileCommand {
            get {
                return ResourceManager.GetString("openFileCommand", resourceCulture);
            }
        }
        
        public static string OpenNewerVersionsExist {
            get {
                return ResourceManager.GetString("OpenNewerVersionsExist", resourceCulture);
            }
        }
        
        public static string openWithViewerBtnText {
            get {
                return ResourceManager.GetString("openWithViewerBtnText", resourceCulture);
            }
        }
        
        public static string openWithViewerBtnTooltip {
            get {
                return ResourceManager.GetString("openWithViewerBtnTooltip", resourceCulture);
            }
        }
        
        public static string optimizeFileDownloadLocalStatus {
            get {
                return ResourceManager.GetString("optimizeFileDownloadLocalStatus", resourceCulture);
            }
        }
        
        public static string optimizeFileDownloadProcessingFile {
            get {
                return ResourceManager.GetString("optimizeFileDownloadProcessingFile", resourceCulture);
            }
        }
        
        public static string optimizeFileDownloadRetrieveData {
            get {
                return ResourceManager.GetString("optimizeFileDownloadRetrieveData", resourceCulture);
            }
        }
        
        public static string optimizeFileDownloadTitle {
            get {
                return ResourceManager.GetString("optimizeFileDownloadTitle", resourceCulture);
            }
        }
        
        public static string optionsInventorProjectFileFromAdmin {
            get {
                return ResourceManager.GetString("optionsInventorProjectFileFromAdmin", resourceCulture);
            }
        }
        
        public static string optionsInventorProjectFileFromInventor {
            get {
                return ResourceManager.GetString("optionsInventorProjectFileFromInventor", resourceCulture);
            }
        }
        
        public static string optionsInventorProjectFileLocked {
            get {
                return ResourceManager.GetString("optionsInventorProjectFileLocked", resourceCulture);
            }
        }
        
        public static string optionsInventorProjectFileUnlocked {
            get {
                return ResourceManager.GetString("optionsInventorProjectFileUnlocked", resourceCulture);
            }
        }
        
        public static string PackAndGoAction {
            get {
                return ResourceManager.GetString("PackAndGoAction", resourceCulture);
            }
        }
        
        public static string packAndGoCreateDirCaption {
            get {
                return ResourceManager.GetString("packAndGoCreateDirCaption", resourceCulture);
            }
        }
        
        public static string packAndGoCreateDirMessage {
            get {
                return ResourceManager.GetString("packAndGoCreateDirMessage", resourceCulture);
            }
        }
        
        public static string packAndGoOverwriteCaption {
            get {
                return ResourceManager.GetString("packAndGoOverwriteCaption", resourceCulture);
            }
        }
        
        public static string packAndGoOverwriteMessage {
            get {
                return ResourceManager.GetString("packAndGoOverwriteMessage", resourceCulture);
            }
        }
        
        public static string packAndGoZipfileErrorCaption {
            get {
                return ResourceManager.GetString("packAndGoZipfileErrorCaption", resourceCulture);
            }
        }
        
        public static string packAndGoZipfileErrorMessage {
            get {
                return ResourceManager.GetString("packAndGoZipfileErrorMessage", resourceCulture);
            }
        }
        
        public static string packAndGoZipfileExistsCaption {
            get {
                return ResourceManager.GetString("packAndGoZipfileExistsCaption", resourceCulture);
            }
        }
        
        public static string packAndGoZipfileExistsMessage {
            get {
                return ResourceManager.GetString("packAndGoZipfileExistsMessage", resourceCulture);
            }
        }
        
        public static string packExceptionReport {
            get {
                return ResourceManager.GetString("packExceptionReport", resourceCulture);
            }
        }
        
        public static string packExceptionTitle {
            get {
                return ResourceManager.GetString("packExceptionTitle", resourceCulture);
            }
        }
        
        public static string packLabelsToGet {
            get {
                return ResourceManager.GetString("packLabelsToGet", resourceCulture);
            }
        }
        
        public static string packLabelTitle {
            get {
                return ResourceManager.GetString("packLabelTitle", resourceCulture);
            }
        }
        
        public static string packLatestComboEntry {
            get {
                return ResourceManager.GetString("packLatestComboEntry", resourceCulture);
            }
        }
        
        public static string packReasonForRestrictionCaption {
            get {
                return ResourceManager.GetString("packReasonForRestrictionCaption", resourceCulture);
            }
        }
        
        public static string packRenameCaption {
            get {
                return ResourceManager.GetString("packRenameCaption", resourceCulture);
            }
        }
        
        public static string packRenameMessage {
            get {
                return ResourceManager.GetString("packRenameMessage", resourceCulture);
            }
        }
        
        public static string packRestrictionListing {
            get {
                return ResourceManager.GetString("packRestrictionListing", resourceCulture);
            }
        }
        
        public static string packRestrictionWarning {
            get {
                return ResourceManager.GetString("packRestrictionWarning", resourceCulture);
            }
        }
        
        public static string packRevisionToGet {
            get {
                return ResourceManager.GetString("packRevisionToGet", resourceCulture);
            }
        }
        
        public static string packSettingsTitle {
            get {
                return ResourceManager.GetString("packSettingsTitle", resourceCulture);
            }
        }
        
        public static string packTitle {
            get {
                return ResourceManager.GetString("packTitle", resourceCulture);
            }
        }
        
        public static string packVersionComboEntry {
            get {
                return ResourceManager.GetString("packVersionComboEntry", resourceCulture);
            }
        }
        
        public static string packVersionsToGet {
            get {
                return ResourceManager.GetString("packVersionsToGet", resourceCulture);
            }
        }
        
        public static string PagedFilesStyleName {
            get {
                return ResourceManager.GetString("PagedFilesStyleName", resourceCulture);
            }
        }
        
        public static string PartNumberNotSupported {
            get {
                return ResourceManager.GetString("PartNumberNotSupported", resourceCulture);
            }
        }
        
        public static string PasteFilePrefix {
            get {
                return ResourceManager.GetString("PasteFilePrefix", resourceCulture);
            }
        }
        
        public static string PasteFilePrefix2 {
            get {
                return ResourceManager.GetString("PasteFilePrefix2", resourceCulture);
            }
        }
        
        public static string PasteFileRestrictionInformation {
            get {
                return ResourceManager.GetString("PasteFileRestrictionInformation", resourceCulture);
            }
        }
        
        public static string PasteFileRestrictionListText {
            get {
                return ResourceManager.GetString("PasteFileRestrictionListText", resourceCulture);
            }
        }
        
        public static string PasteFileRestrictionTitle {
            get {
                return ResourceManager.GetString("PasteFileRestrictionTitle", resourceCulture);
            }
        }
        
        public static string PasteVaultFileComment {
            get {
                return ResourceManager.GetString("PasteVaultFileComment", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarFinishForAdd {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarFinishForAdd", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarFinishForDownload {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarFinishForDownload", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarFinishForMove {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarFinishForMove", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel1ForAdd {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel1ForAdd", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel1ForDownload {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel1ForDownload", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel1ForMove {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel1ForMove", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel2ForAdd {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel2ForAdd", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel2ForDownload {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel2ForDownload", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel2ForMove {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel2ForMove", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel3ForAdd {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel3ForAdd", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel3ForDownload {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel3ForDownload", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarLabel3ForMove {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarLabel3ForMove", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarTitleForAdd {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarTitleForAdd", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarTitleForDownload {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarTitleForDownload", resourceCulture);
            }
        }
        
        public static string PasteVaultFileProgressBarTitleForMove {
            get {
                return ResourceManager.GetString("PasteVaultFileProgressBarTitleForMove", resourceCulture);
            }
        }
        
        public static string PasteVaultFileRestictionForEmptySourceFolder {
            get {
                return ResourceManager.GetString("PasteVaultFileRestictionForEmptySourceFolder", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileComment {
            get {
                return ResourceManager.GetString("PasteWindowsFileComment", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarFinishForAdd {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarFinishForAdd", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarFinishForRename {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarFinishForRename", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarLabel1ForAdd {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarLabel1ForAdd", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarLabel1ForRename {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarLabel1ForRename", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarLabel2ForAdd {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarLabel2ForAdd", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarLabel2ForRename {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarLabel2ForRename", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarLabel3ForAdd {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarLabel3ForAdd", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarLabel3ForRename {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarLabel3ForRename", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarTitleForAdd {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarTitleForAdd", resourceCulture);
            }
        }
        
        public static string PasteWindowsFileProgressBarTitleForRename {
            get {
                return ResourceManager.GetString("PasteWindowsFileProgressBarTitleForRename", resourceCulture);
            }
        }
        
        public static string pdfPreviewHandlerTitle {
            get {
                return ResourceManager.GetString("pdfPreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string performCopyBarLabel3 {
            get {
                return ResourceManager.GetString("performCopyBarLabel3", resourceCulture);
            }
        }
        
        public static string performCopyBarTitle {
            get {
                return ResourceManager.GetString("performCopyBarTitle", resourceCulture);
            }
        }
        
        public static string performEditPropertyBarTitle {
            get {
                return ResourceManager.GetString("performEditPropertyBarTitle", resourceCulture);
            }
        }
        
        public static string performEditPropertyProgressBarlabel {
            get {
                return ResourceManager.GetString("performEditPropertyProgressBarlabel", resourceCulture);
            }
        }
        
        public static string performEditPropertyProgressBarlabel3 {
            get {
                return ResourceManager.GetString("performEditPropertyProgressBarlabel3", resourceCulture);
            }
        }
        
        public static string performEditPropertyProgressBarTitle {
            get {
                return ResourceManager.GetString("performEditPropertyProgressBarTitle", resourceCulture);
            }
        }
        
        public static string performMoveBarTitle {
            get {
                return ResourceManager.GetString("performMoveBarTitle", resourceCulture);
            }
        }
        
        public static string performRenameBarLabel3 {
            get {
                return ResourceManager.GetString("performRenameBarLabel3", resourceCulture);
            }
        }
        
        public static string performRenameBarTitle {
            get {
                return ResourceManager.GetString("performRenameBarTitle", resourceCulture);
            }
        }
        
        public static string performReplaceBarTitle {
            get {
                return ResourceManager.GetString("performReplaceBarTitle", resourceCulture);
            }
        }
        
        public static string permission_Delete {
            get {
                return ResourceManager.GetString("permission_Delete", resourceCulture);
            }
        }
        
        public static string permission_Modify {
            get {
                return ResourceManager.GetString("permission_Modify", resourceCulture);
            }
        }
        
        public static string permission_Read {
            get {
                return ResourceManager.GetString("permission_Read", resourceCulture);
            }
        }
        
        public static string permissionsCloakedObjects {
            get {
                return ResourceManager.GetString("permissionsCloakedObjects", resourceCulture);
            }
        }
        
        public static string permissionsCloakedObjectsShort {
            get {
                return ResourceManager.GetString("permissionsCloakedObjectsShort", resourceCulture);
            }
        }
        
        public static string permissionsSharedServerNameError {
            get {
                return ResourceManager.GetString("permissionsSharedServerNameError", resourceCulture);
            }
        }
        
        public static string pinnedFileVersions {
            get {
                return ResourceManager.GetString("pinnedFileVersions", resourceCulture);
            }
        }
        
        public static string pinnedFileVersionsReadOnly {
            get {
                return ResourceManager.GetString("pinnedFileVersionsReadOnly", resourceCulture);
            }
        }
        
        public static string PolicyEditorControl_Category_ColumnHeader {
            get {
                return ResourceManager.GetString("PolicyEditorControl_Category_ColumnHeader", resourceCulture);
            }
        }
        
        public static string PolicyEditorControl_Name_ColumnHeader {
            get {
                return ResourceManager.GetString("PolicyEditorControl_Name_ColumnHeader", resourceCulture);
            }
        }
        
        public static string PolicyEditorControl_Override_ColumnHeader {
            get {
                return ResourceManager.GetString("PolicyEditorControl_Override_ColumnHeader", resourceCulture);
            }
        }
        
        public static string PolicyEditorControl_Value_ColumnHeader {
            get {
                return ResourceManager.GetString("PolicyEditorControl_Value_ColumnHeader", resourceCulture);
            }
        }
        
        public static string ppt2003PreviewHandlerTitle {
            get {
                return ResourceManager.GetString("ppt2003PreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string ppt2007PreviewHandlerTitle {
            get {
                return ResourceManager.GetString("ppt2007PreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string previewPaneInfoControlLocalEquals {
            get {
                return ResourceManager.GetString("previewPaneInfoControlLocalEquals", resourceCulture);
            }
        }
        
        public static string previewPaneInfoControlLocalSameAsUnknown {
            get {
                return ResourceManager.GetString("previewPaneInfoControlLocalSameAsUnknown", resourceCulture);
            }
        }
        
        public static string previewPaneInfoControlLocalSameAsVersion {
            get {
                return ResourceManager.GetString("previewPaneInfoControlLocalSameAsVersion", resourceCulture);
            }
        }
        
        public static string previewPaneInfoControlLocalSameAsVersionModified {
            get {
                return ResourceManager.GetString("previewPaneInfoControlLocalSameAsVersionModified", resourceCulture);
            }
        }
        
        public static string previewPaneInfoControlNoMatch {
            get {
                return ResourceManager.GetString("previewPaneInfoControlNoMatch", resourceCulture);
            }
        }
        
        public static string prevRenameFailureOccurred {
            get {
                return ResourceManager.GetString("prevRenameFailureOccurred", resourceCulture);
            }
        }
        
        public static string progressBarTotalFileNumberLabel {
            get {
                return ResourceManager.GetString("progressBarTotalFileNumberLabel", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap progressCircle {
            get {
                object obj = ResourceManager.GetObject("progressCircle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
