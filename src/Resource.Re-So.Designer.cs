namespace Connectivity.Explorer.Document {
    public partial class Resource {
        
        public static string renameFolderRestrictionInfo {
            get {
                return ResourceManager.GetString("renameFolderRestrictionInfo", resourceCulture);
            }
        }
        
        public static string renameFolderRestrictionListing {
            get {
                return ResourceManager.GetString("renameFolderRestrictionListing", resourceCulture);
            }
        }
        
        public static string renameFolderRestrictionTitle {
            get {
                return ResourceManager.GetString("renameFolderRestrictionTitle", resourceCulture);
            }
        }
        
        public static string renameFolderTitle {
            get {
                return ResourceManager.GetString("renameFolderTitle", resourceCulture);
            }
        }
        
        public static string renameFolderWarningInfo {
            get {
                return ResourceManager.GetString("renameFolderWarningInfo", resourceCulture);
            }
        }
        
        public static string renameIsNotUnique {
            get {
                return ResourceManager.GetString("renameIsNotUnique", resourceCulture);
            }
        }
        
        public static string renameLibraryFolderTitle {
            get {
                return ResourceManager.GetString("renameLibraryFolderTitle", resourceCulture);
            }
        }
        
        public static string renameLibraryFolderWarning {
            get {
                return ResourceManager.GetString("renameLibraryFolderWarning", resourceCulture);
            }
        }
        
        public static string RenameMultiFilesWarningText {
            get {
                return ResourceManager.GetString("RenameMultiFilesWarningText", resourceCulture);
            }
        }
        
        public static string RenameMultiFilesWarningTitle {
            get {
                return ResourceManager.GetString("RenameMultiFilesWarningTitle", resourceCulture);
            }
        }
        
        public static string renameNextButtonLabel {
            get {
                return ResourceManager.GetString("renameNextButtonLabel", resourceCulture);
            }
        }
        
        public static string renameNoNewFilename {
            get {
                return ResourceManager.GetString("renameNoNewFilename", resourceCulture);
            }
        }
        
        public static string renameNoNewFoldername {
            get {
                return ResourceManager.GetString("renameNoNewFoldername", resourceCulture);
            }
        }
        
        public static string renameNoNewName {
            get {
                return ResourceManager.GetString("renameNoNewName", resourceCulture);
            }
        }
        
        public static string renameOKButtonLabel {
            get {
                return ResourceManager.GetString("renameOKButtonLabel", resourceCulture);
            }
        }
        
        public static string renameRelatedFilesAreCheckedOut {
            get {
                return ResourceManager.GetString("renameRelatedFilesAreCheckedOut", resourceCulture);
            }
        }
        
        public static string renameRelatedFilesAreLocked {
            get {
                return ResourceManager.GetString("renameRelatedFilesAreLocked", resourceCulture);
            }
        }
        
        public static string renameRenamed {
            get {
                return ResourceManager.GetString("renameRenamed", resourceCulture);
            }
        }
        
        public static string renameRenameError {
            get {
                return ResourceManager.GetString("renameRenameError", resourceCulture);
            }
        }
        
        public static string renameRenamingFile {
            get {
                return ResourceManager.GetString("renameRenamingFile", resourceCulture);
            }
        }
        
        public static string renameRestrictionFactoryAndMember {
            get {
                return ResourceManager.GetString("renameRestrictionFactoryAndMember", resourceCulture);
            }
        }
        
        public static string renameRestrictionInfo {
            get {
                return ResourceManager.GetString("renameRestrictionInfo", resourceCulture);
            }
        }
        
        public static string renameRestrictionMemberAndFactory {
            get {
                return ResourceManager.GetString("renameRestrictionMemberAndFactory", resourceCulture);
            }
        }
        
        public static string RenameRestrictionOneOrMoreParentRevisions {
            get {
                return ResourceManager.GetString("RenameRestrictionOneOrMoreParentRevisions", resourceCulture);
            }
        }
        
        public static string renameRestrictionQuestion {
            get {
                return ResourceManager.GetString("renameRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string renameRestrictionTitle {
            get {
                return ResourceManager.GetString("renameRestrictionTitle", resourceCulture);
            }
        }
        
        public static string RenameRestrictionVersionHasReleased {
            get {
                return ResourceManager.GetString("RenameRestrictionVersionHasReleased", resourceCulture);
            }
        }
        
        public static string renameRootError {
            get {
                return ResourceManager.GetString("renameRootError", resourceCulture);
            }
        }
        
        public static string renameSelectFilesToRename {
            get {
                return ResourceManager.GetString("renameSelectFilesToRename", resourceCulture);
            }
        }
        
        public static string renameSharedFactoryError {
            get {
                return ResourceManager.GetString("renameSharedFactoryError", resourceCulture);
            }
        }
        
        public static string renameTitle {
            get {
                return ResourceManager.GetString("renameTitle", resourceCulture);
            }
        }
        
        public static string renameUnknownError {
            get {
                return ResourceManager.GetString("renameUnknownError", resourceCulture);
            }
        }
        
        public static string RenameUnsuccessfullyBecauseOfError {
            get {
                return ResourceManager.GetString("RenameUnsuccessfullyBecauseOfError", resourceCulture);
            }
        }
        
        public static string renameUserCanceled {
            get {
                return ResourceManager.GetString("renameUserCanceled", resourceCulture);
            }
        }
        
        public static string renameWizardPhaseFour {
            get {
                return ResourceManager.GetString("renameWizardPhaseFour", resourceCulture);
            }
        }
        
        public static string renameWizardPhaseOne {
            get {
                return ResourceManager.GetString("renameWizardPhaseOne", resourceCulture);
            }
        }
        
        public static string renameWizardPhaseThree {
            get {
                return ResourceManager.GetString("renameWizardPhaseThree", resourceCulture);
            }
        }
        
        public static string renameWizardPhaseTwo {
            get {
                return ResourceManager.GetString("renameWizardPhaseTwo", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string replaceBrowseDialogTitle {
            get {
                return ResourceManager.GetString("replaceBrowseDialogTitle", resourceCulture);
            }
        }
        
        public static string replaceBrowseFileTypeFilterText {
            get {
                return ResourceManager.GetString("replaceBrowseFileTypeFilterText", resourceCulture);
            }
        }
        
        public static string replaceComment {
            get {
                return ResourceManager.GetString("replaceComment", resourceCulture);
            }
        }
        
        public static string replaceDiffExtension {
            get {
                return ResourceManager.GetString("replaceDiffExtension", resourceCulture);
            }
        }
        
        public static string replaceErrorNoExtensionHandler {
            get {
                return ResourceManager.GetString("replaceErrorNoExtensionHandler", resourceCulture);
            }
        }
        
        public static string replaceFile {
            get {
                return ResourceManager.GetString("replaceFile", resourceCulture);
            }
        }
        
        public static string replaceFileCannotSelectParent {
            get {
                return ResourceManager.GetString("replaceFileCannotSelectParent", resourceCulture);
            }
        }
        
        public static string replaceFileCaption {
            get {
                return ResourceManager.GetString("replaceFileCaption", resourceCulture);
            }
        }
        
        public static string replaceFileFromList {
            get {
                return ResourceManager.GetString("replaceFileFromList", resourceCulture);
            }
        }
        
        public static string replaceFileFromVault {
            get {
                return ResourceManager.GetString("replaceFileFromVault", resourceCulture);
            }
        }
        
        public static string replaceFileIsCheckedOut {
            get {
                return ResourceManager.GetString("replaceFileIsCheckedOut", resourceCulture);
            }
        }
        
        public static string replaceFileMultipleFilesSelectedValidationError {
            get {
                return ResourceManager.GetString("replaceFileMultipleFilesSelectedValidationError", resourceCulture);
            }
        }
        
        public static string replaceFileOutOfConeValidationError {
            get {
                return ResourceManager.GetString("replaceFileOutOfConeValidationError", resourceCulture);
            }
        }
        
        public static string replaceFileParentRestriction {
            get {
                return ResourceManager.GetString("replaceFileParentRestriction", resourceCulture);
            }
        }
        
        public static string replaceFileRestrictionInfo {
            get {
                return ResourceManager.GetString("replaceFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string replaceFileRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("replaceFileRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string replaceFileRestrictionListing {
            get {
                return ResourceManager.GetString("replaceFileRestrictionListing", resourceCulture);
            }
        }
        
        public static string replaceFileRestrictionTitle {
            get {
                return ResourceManager.GetString("replaceFileRestrictionTitle", resourceCulture);
            }
        }
        
        public static string replaceFileRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("replaceFileRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string replaceFileRestrictionWarning {
            get {
                return ResourceManager.GetString("replaceFileRestrictionWarning", resourceCulture);
            }
        }
        
        public static string replaceFilesCustomStep {
            get {
                return ResourceManager.GetString("replaceFilesCustomStep", resourceCulture);
            }
        }
        
        public static string ReplaceForFactory {
            get {
                return ResourceManager.GetString("ReplaceForFactory", resourceCulture);
            }
        }
        
        public static string replaceIdParents {
            get {
                return ResourceManager.GetString("replaceIdParents", resourceCulture);
            }
        }
        
        public static string ReplaceMultiFilesWarningTitle {
            get {
                return ResourceManager.GetString("ReplaceMultiFilesWarningTitle", resourceCulture);
            }
        }
        
        public static string replaceNoParentRestriction {
            get {
                return ResourceManager.GetString("replaceNoParentRestriction", resourceCulture);
            }
        }
        
        public static string replaceProjectFile {
            get {
                return ResourceManager.GetString("replaceProjectFile", resourceCulture);
            }
        }
        
        public static string ReplacePropertyNewFile {
            get {
                return ResourceManager.GetString("ReplacePropertyNewFile", resourceCulture);
            }
        }
        
        public static string ReplacePropertyOldFile {
            get {
                return ResourceManager.GetString("ReplacePropertyOldFile", resourceCulture);
            }
        }
        
        public static string replaceRelatedFilesInstructions {
            get {
                return ResourceManager.GetString("replaceRelatedFilesInstructions", resourceCulture);
            }
        }
        
        public static string replaceRelatedFilesWelcome {
            get {
                return ResourceManager.GetString("replaceRelatedFilesWelcome", resourceCulture);
            }
        }
        
        public static string ReplaceRequiredFieldMissing {
            get {
                return ResourceManager.GetString("ReplaceRequiredFieldMissing", resourceCulture);
            }
        }
        
        public static string ReplaceRequiredFieldMissingTitle {
            get {
                return ResourceManager.GetString("ReplaceRequiredFieldMissingTitle", resourceCulture);
            }
        }
        
        public static string replaceRestrictionInfo {
            get {
                return ResourceManager.GetString("replaceRestrictionInfo", resourceCulture);
            }
        }
        
        public static string replaceRestrictionQuestion {
            get {
                return ResourceManager.GetString("replaceRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string replaceRestrictionTitle {
            get {
                return ResourceManager.GetString("replaceRestrictionTitle", resourceCulture);
            }
        }
        
        public static string replaceSameFile {
            get {
                return ResourceManager.GetString("replaceSameFile", resourceCulture);
            }
        }
        
        public static string replaceSpecifyFilesInstructions {
            get {
                return ResourceManager.GetString("replaceSpecifyFilesInstructions", resourceCulture);
            }
        }
        
        public static string replaceSpecifyFilesWelcome {
            get {
                return ResourceManager.GetString("replaceSpecifyFilesWelcome", resourceCulture);
            }
        }
        
        public static string replaceTitle {
            get {
                return ResourceManager.GetString("replaceTitle", resourceCulture);
            }
        }
        
        public static string ReplaceUpdateSummary {
            get {
                return ResourceManager.GetString("ReplaceUpdateSummary", resourceCulture);
            }
        }
        
        public static string replaceUserCanceled {
            get {
                return ResourceManager.GetString("replaceUserCanceled", resourceCulture);
            }
        }
        
        public static string replaceViewResultsInstructions {
            get {
                return ResourceManager.GetString("replaceViewResultsInstructions", resourceCulture);
            }
        }
        
        public static string replaceViewResultsWelcome {
            get {
                return ResourceManager.GetString("replaceViewResultsWelcome", resourceCulture);
            }
        }
        
        public static string replaceWizardPhaseFour {
            get {
                return ResourceManager.GetString("replaceWizardPhaseFour", resourceCulture);
            }
        }
        
        public static string replaceWizardPhaseOne {
            get {
                return ResourceManager.GetString("replaceWizardPhaseOne", resourceCulture);
            }
        }
        
        public static string replaceWizardPhaseThree {
            get {
                return ResourceManager.GetString("replaceWizardPhaseThree", resourceCulture);
            }
        }
        
        public static string replaceWizardPhaseTwo {
            get {
                return ResourceManager.GetString("replaceWizardPhaseTwo", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Report_32 {
            get {
                object obj = ResourceManager.GetObject("Report_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReportCSVFilter {
            get {
                return ResourceManager.GetString("ReportCSVFilter", resourceCulture);
            }
        }
        
        public static string ReportCSVText {
            get {
                return ResourceManager.GetString("ReportCSVText", resourceCulture);
            }
        }
        
        public static string reportLocalLocationButtonText {
            get {
                return ResourceManager.GetString("reportLocalLocationButtonText", resourceCulture);
            }
        }
        
        public static string reportNoTemplateOnServerText {
            get {
                return ResourceManager.GetString("reportNoTemplateOnServerText", resourceCulture);
            }
        }
        
        public static string reportOpenDialogFilter {
            get {
                return ResourceManager.GetString("reportOpenDialogFilter", resourceCulture);
            }
        }
        
        public static string reportOpenDialogTitle {
            get {
                return ResourceManager.GetString("reportOpenDialogTitle", resourceCulture);
            }
        }
        
        public static string ReportRdlcFilter {
            get {
                return ResourceManager.GetString("ReportRdlcFilter", resourceCulture);
            }
        }
        
        public static string ReportRdlcText {
            get {
                return ResourceManager.GetString("ReportRdlcText", resourceCulture);
            }
        }
        
        public static string reportRemoteLocationButtonText {
            get {
                return ResourceManager.GetString("reportRemoteLocationButtonText", resourceCulture);
            }
        }
        
        public static string reportSaveFilesFilter {
            get {
                return ResourceManager.GetString("reportSaveFilesFilter", resourceCulture);
            }
        }
        
        public static string reportSaveModifiedTemplateText {
            get {
                return ResourceManager.GetString("reportSaveModifiedTemplateText", resourceCulture);
            }
        }
        
        public static string reportSaveSheetFilesFilter {
            get {
                return ResourceManager.GetString("reportSaveSheetFilesFilter", resourceCulture);
            }
        }
        
        public static string reportTemplate_Unassigned {
            get {
                return ResourceManager.GetString("reportTemplate_Unassigned", resourceCulture);
            }
        }
        
        public static string ReportTXTFilter {
            get {
                return ResourceManager.GetString("ReportTXTFilter", resourceCulture);
            }
        }
        
        public static string ReportTXTText {
            get {
                return ResourceManager.GetString("ReportTXTText", resourceCulture);
            }
        }
        
        public static string reportWarningDialogTitle {
            get {
                return ResourceManager.GetString("reportWarningDialogTitle", resourceCulture);
            }
        }
        
        public static string ReportXLSFilter {
            get {
                return ResourceManager.GetString("ReportXLSFilter", resourceCulture);
            }
        }
        
        public static string ReportXLSText {
            get {
                return ResourceManager.GetString("ReportXLSText", resourceCulture);
            }
        }
        
        public static string ReportXLSXFilter {
            get {
                return ResourceManager.GetString("ReportXLSXFilter", resourceCulture);
            }
        }
        
        public static string ReportXLSXText {
            get {
                return ResourceManager.GetString("ReportXLSXText", resourceCulture);
            }
        }
        
        public static string requiredFileNotDownloaded {
            get {
                return ResourceManager.GetString("requiredFileNotDownloaded", resourceCulture);
            }
        }
        
        public static string RequiresMapping {
            get {
                return ResourceManager.GetString("RequiresMapping", resourceCulture);
            }
        }
        
        public static string ResettingPublishOptionsFailed {
            get {
                return ResourceManager.GetString("ResettingPublishOptionsFailed", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RestoreFolderOnly_16 {
            get {
                object obj = ResourceManager.GetObject("RestoreFolderOnly_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap RestoreFolderWithContents_16 {
            get {
                object obj = ResourceManager.GetObject("RestoreFolderWithContents_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string restoreLabelErrorNoLabel {
            get {
                return ResourceManager.GetString("restoreLabelErrorNoLabel", resourceCulture);
            }
        }
        
        public static string restrictionDialogTitle_EditFile {
            get {
                return ResourceManager.GetString("restrictionDialogTitle_EditFile", resourceCulture);
            }
        }
        
        public static string restrictionDialogTitle_OpenFile {
            get {
                return ResourceManager.GetString("restrictionDialogTitle_OpenFile", resourceCulture);
            }
        }
        
        public static string restrictionError {
            get {
                return ResourceManager.GetString("restrictionError", resourceCulture);
            }
        }
        
        public static string RestrictionsDialog_promptText {
            get {
                return ResourceManager.GetString("RestrictionsDialog_promptText", resourceCulture);
            }
        }
        
        public static string restrictionsJobQueue {
            get {
                return ResourceManager.GetString("restrictionsJobQueue", resourceCulture);
            }
        }
        
        public static string Reuse {
            get {
                return ResourceManager.GetString("Reuse", resourceCulture);
            }
        }
        
        public static string reuseFile {
            get {
                return ResourceManager.GetString("reuseFile", resourceCulture);
            }
        }
        
        public static string revisionNumbers {
            get {
                return ResourceManager.GetString("revisionNumbers", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RightArrow_16 {
            get {
                object obj = ResourceManager.GetObject("RightArrow_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SavedSearchDisplayName {
            get {
                return ResourceManager.GetString("SavedSearchDisplayName", resourceCulture);
            }
        }
        
        public static string saveMarkupChangesPrompt {
            get {
                return ResourceManager.GetString("saveMarkupChangesPrompt", resourceCulture);
            }
        }
        
        public static string saveMarkupChangesTitle {
            get {
                return ResourceManager.GetString("saveMarkupChangesTitle", resourceCulture);
            }
        }
        
        public static string saveMarkupFailed {
            get {
                return ResourceManager.GetString("saveMarkupFailed", resourceCulture);
            }
        }
        
        public static string saveMarkupFailedTitle {
            get {
                return ResourceManager.GetString("saveMarkupFailedTitle", resourceCulture);
            }
        }
        
        public static string SaveReportComment {
            get {
                return ResourceManager.GetString("SaveReportComment", resourceCulture);
            }
        }
        
        public static string SaveReportIsCheckedout {
            get {
                return ResourceManager.GetString("SaveReportIsCheckedout", resourceCulture);
            }
        }
        
        public static string SaveReportRestcitionInfo {
            get {
                return ResourceManager.GetString("SaveReportRestcitionInfo", resourceCulture);
            }
        }
        
        public static string SaveReportRestrictionTitle {
            get {
                return ResourceManager.GetString("SaveReportRestrictionTitle", resourceCulture);
            }
        }
        
        public static string SearchAllProperties {
            get {
                return ResourceManager.GetString("SearchAllProperties", resourceCulture);
            }
        }
        
        public static string Searched {
            get {
                return ResourceManager.GetString("Searched", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap SearchFolder {
            get {
                object obj = ResourceManager.GetObject("SearchFolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SearchMasterEntity {
            get {
                object obj = ResourceManager.GetObject("SearchMasterEntity", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SecondColumnCaption {
            get {
                return ResourceManager.GetString("SecondColumnCaption", resourceCulture);
            }
        }
        
        public static string selectAll {
            get {
                return ResourceManager.GetString("selectAll", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap SelectColumn_16 {
            get {
                object obj = ResourceManager.GetObject("SelectColumn_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SelectConfigIniFile {
            get {
                return ResourceManager.GetString("SelectConfigIniFile", resourceCulture);
            }
        }
        
        public static string SelectDrawingDialogCaption {
            get {
                return ResourceManager.GetString("SelectDrawingDialogCaption", resourceCulture);
            }
        }
        
        public static string selectDwfPackageName {
            get {
                return ResourceManager.GetString("selectDwfPackageName", resourceCulture);
            }
        }
        
        public static string selectDwfxPackageName {
            get {
                return ResourceManager.GetString("selectDwfxPackageName", resourceCulture);
            }
        }
        
        public static string selectedFilesCountAndSizeLabel {
            get {
                return ResourceManager.GetString("selectedFilesCountAndSizeLabel", resourceCulture);
            }
        }
        
        public static string selectedFilesCountLabel {
            get {
                return ResourceManager.GetString("selectedFilesCountLabel", resourceCulture);
            }
        }
        
        public static string selectEntitySaveErrorNoFolder {
            get {
                return ResourceManager.GetString("selectEntitySaveErrorNoFolder", resourceCulture);
            }
        }
        
        public static string selectEntitySaveErrorTitle {
            get {
                return ResourceManager.GetString("selectEntitySaveErrorTitle", resourceCulture);
            }
        }
        
        public static string selectFileToReplace {
            get {
                return ResourceManager.GetString("selectFileToReplace", resourceCulture);
            }
        }
        
        public static string SelectToChangePartNumber {
            get {
                return ResourceManager.GetString("SelectToChangePartNumber", resourceCulture);
            }
        }
        
        public static string selectZipPackageName {
            get {
                return ResourceManager.GetString("selectZipPackageName", resourceCulture);
            }
        }
        
        public static string sendErrorMessage {
            get {
                return ResourceManager.GetString("sendErrorMessage", resourceCulture);
            }
        }
        
        public static string sendErrorTitle {
            get {
                return ResourceManager.GetString("sendErrorTitle", resourceCulture);
            }
        }
        
        public static string SendFileAction {
            get {
                return ResourceManager.GetString("SendFileAction", resourceCulture);
            }
        }
        
        public static string SendToDestinationFolderPlugin_DisplayName {
            get {
                return ResourceManager.GetString("SendToDestinationFolderPlugin_DisplayName", resourceCulture);
            }
        }
        
        public static string sendToDownloadProgressDialogCaption {
            get {
                return ResourceManager.GetString("sendToDownloadProgressDialogCaption", resourceCulture);
            }
        }
        
        public static string SendToMailPlugin_DisplayName {
            get {
                return ResourceManager.GetString("SendToMailPlugin_DisplayName", resourceCulture);
            }
        }
        
        public static string sendToRestrictionInfo {
            get {
                return ResourceManager.GetString("sendToRestrictionInfo", resourceCulture);
            }
        }
        
        public static string sendToRestrictionInfoComplex {
            get {
                return ResourceManager.GetString("sendToRestrictionInfoComplex", resourceCulture);
            }
        }
        
        public static string sendToRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("sendToRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string sendToRestrictionListing {
            get {
                return ResourceManager.GetString("sendToRestrictionListing", resourceCulture);
            }
        }
        
        public static string sendToRestrictionQuestion {
            get {
                return ResourceManager.GetString("sendToRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string sendToRestrictionTitle {
            get {
                return ResourceManager.GetString("sendToRestrictionTitle", resourceCulture);
            }
        }
        
        public static string sendToRestrictionWarning {
            get {
                return ResourceManager.GetString("sendToRestrictionWarning", resourceCulture);
            }
        }
        
        public static string SendToVaultContainsIllegalChar {
            get {
                return ResourceManager.GetString("SendToVaultContainsIllegalChar", resourceCulture);
            }
        }
        
        public static string SendToVaultErrorTitle {
            get {
                return ResourceManager.GetString("SendToVaultErrorTitle", resourceCulture);
            }
        }
        
        public static string serverNotSupportDuplicateSearch {
            get {
                return ResourceManager.GetString("serverNotSupportDuplicateSearch", resourceCulture);
            }
        }
        
        public static string setInventorProjectFileCommandError {
            get {
                return ResourceManager.GetString("setInventorProjectFileCommandError", resourceCulture);
            }
        }
        
        public static string setRootWorkingFolderTo {
            get {
                return ResourceManager.GetString("setRootWorkingFolderTo", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Settings_16 {
            get {
                object obj = ResourceManager.GetObject("Settings_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Settings_32 {
            get {
                object obj = ResourceManager.GetObject("Settings_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string setWorkingFolderError {
            get {
                return ResourceManager.GetString("setWorkingFolderError", resourceCulture);
            }
        }
        
        public static string setWorkingFolderTo {
            get {
                return ResourceManager.GetString("setWorkingFolderTo", resourceCulture);
            }
        }
        
        public static string sharedServerNameError {
            get {
                return ResourceManager.GetString("sharedServerNameError", resourceCulture);
            }
        }
        
        public static string SharedViewRestrictionInfo {
            get {
                return ResourceManager.GetString("SharedViewRestrictionInfo", resourceCulture);
            }
        }
        
        public static string SharedViewRestrictionTitle {
            get {
                return ResourceManager.GetString("SharedViewRestrictionTitle", resourceCulture);
            }
        }
        
        public static string SharedViewsDisabledError {
            get {
                return ResourceManager.GetString("SharedViewsDisabledError", resourceCulture);
            }
        }
        
        public static string shareFileFolderIsLibrary {
            get {
                return ResourceManager.GetString("shareFileFolderIsLibrary", resourceCulture);
            }
        }
        
        public static string ShareMenuItem {
            get {
                return ResourceManager.GetString("ShareMenuItem", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ShareView_32 {
            get {
                object obj = ResourceManager.GetObject("ShareView_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ShareViewCollabFileGen_ApplicationUnavailable {
            get {
                return ResourceManager.GetString("ShareViewCollabFileGen_ApplicationUnavailable", resourceCulture);
            }
        }
        
        public static string ShareViewCollabFileGen_LayOutNotInitialized {
            get {
                return ResourceManager.GetString("ShareViewCollabFileGen_LayOutNotInitialized", resourceCulture);
            }
        }
        
        public static string ShareViewCollabFileGen_NothingToPublish {
            get {
                return ResourceManager.GetString("ShareViewCollabFileGen_NothingToPublish", resourceCulture);
            }
        }
        
        public static string ShareViewCollabFileGen_SourceFileCorrupt {
            get {
                return ResourceManager.GetString("ShareViewCollabFileGen_SourceFileCorrupt", resourceCulture);
            }
        }
        
        public static string ShareViewCollaborationFileCreationFailure {
            get {
                return ResourceManager.GetString("ShareViewCollaborationFileCreationFailure", resourceCulture);
            }
        }
        
        public static string ShareViewCollaborationFileGenericError {
            get {
                return ResourceManager.GetString("ShareViewCollaborationFileGenericError", resourceCulture);
            }
        }
        
        public static string ShareViewFeatureName {
            get {
                return ResourceManager.GetString("ShareViewFeatureName", resourceCulture);
            }
        }
        
        public static string ShareViewFileFormatUnsupportedError {
            get {
                return ResourceManager.GetString("ShareViewFileFormatUnsupportedError", resourceCulture);
            }
        }
        
        public static string ShareViewHelpTopicToShareAView {
            get {
                return ResourceManager.GetString("ShareViewHelpTopicToShareAView", resourceCulture);
            }
        }
        
        public static string ShareViewHttpCodeNotAuthorized {
            get {
                return ResourceManager.GetString("ShareViewHttpCodeNotAuthorized", resourceCulture);
            }
        }
        
        public static string ShareViewHttpCodeRequestTimedOut {
            get {
                return ResourceManager.GetString("ShareViewHttpCodeRequestTimedOut", resourceCulture);
            }
        }
        
        public static string ShareViewHttpCodeServiceUnavailable {
            get {
                return ResourceManager.GetString("ShareViewHttpCodeServiceUnavailable", resourceCulture);
            }
        }
        
        public static string ShareViewHttpCodeUploadSuccessful {
            get {
                return ResourceManager.GetString("ShareViewHttpCodeUploadSuccessful", resourceCulture);
            }
        }
        
        public static string ShareViewInvalidNameInfoTxt {
            get {
                return ResourceManager.GetString("ShareViewInvalidNameInfoTxt", resourceCulture);
            }
        }
        
        public static string ShareViewInvalidNameRestrictionTitle {
            get {
                return ResourceManager.GetString("ShareViewInvalidNameRestrictionTitle", resourceCulture);
            }
        }
        
        public static string ShareViewNameContainsIllegalChar {
            get {
                return ResourceManager.GetString("ShareViewNameContainsIllegalChar", resourceCulture);
            }
        }
        
        public static string ShareViewNoViewName {
            get {
                return ResourceManager.GetString("ShareViewNoViewName", resourceCulture);
            }
        }
        
        public static string ShareViewUploadCompleteMsg {
            get {
                return ResourceManager.GetString("ShareViewUploadCompleteMsg", resourceCulture);
            }
        }
        
        public static string ShareViewUploadFailed {
            get {
                return ResourceManager.GetString("ShareViewUploadFailed", resourceCulture);
            }
        }
        
        public static string ShareViewUploadFailedTitle {
            get {
                return ResourceManager.GetString("ShareViewUploadFailedTitle", resourceCulture);
            }
        }
        
        public static string ShareViewUploadNoInternetConnection {
            get {
                return ResourceManager.GetString("ShareViewUploadNoInternetConnection", resourceCulture);
            }
        }
        
        public static string ShareViewUploadUnknownError {
            get {
                return ResourceManager.GetString("ShareViewUploadUnknownError", resourceCulture);
            }
        }
        
        public static string ShareViewViewNameTooLong {
            get {
                return ResourceManager.GetString("ShareViewViewNameTooLong", resourceCulture);
            }
        }
        
        public static string showFoldersDialogTitle {
            get {
                return ResourceManager.GetString("showFoldersDialogTitle", resourceCulture);
            }
        }
        
        public static string showFoldersNoInitialFileList {
            get {
                return ResourceManager.GetString("showFoldersNoInitialFileList", resourceCulture);
            }
        }
        
        public static string Shrink {
            get {
                return ResourceManager.GetString("Shrink", resourceCulture);
            }
        }
        
        public static string simpleWizardCancelButtonClose {
            get {
                return ResourceManager.GetString("simpleWizardCancelButtonClose", resourceCulture);
            }
        }
        
        public static string simpleWizardNextButtonNext {
            get {
                return ResourceManager.GetString("simpleWizardNextButtonNext", resourceCulture);
            }
        }
        
        public static string singleQuotesString {
            get {
                return ResourceManager.GetString("singleQuotesString", resourceCulture);
            }
        }
        
        public static string someFilesAreInaccessibleDueToSecurityRestrictions {
            get {
                return ResourceManager.GetString("someFilesAreInaccessibleDueToSecurityRestrictions", resourceCulture);
            }
        }
        
        public static string sourceLocationFocus {
            get {
                return ResourceManager.GetString("sourceLocationFocus", resourceCulture);
            }
        }
    }
}
