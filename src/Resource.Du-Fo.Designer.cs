namespace Connectivity.Explorer.Document {
    public partial class Resource {
        
        public static string duplicateFileInfoPlural {
            get {
                return ResourceManager.GetString("duplicateFileInfoPlural", resourceCulture);
            }
        }
        
        public static string duplicateFileNoDuplicatesCaption {
            get {
                return ResourceManager.GetString("duplicateFileNoDuplicatesCaption", resourceCulture);
            }
        }
        
        public static string duplicateFileNoDuplicatesMessage {
            get {
                return ResourceManager.GetString("duplicateFileNoDuplicatesMessage", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionInfo {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionListing {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionListing", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionSingleInfo {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionSingleInfo", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionWarning {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionWarning", resourceCulture);
            }
        }
        
        public static string duplicateFileRestrictionWarningQuestionText {
            get {
                return ResourceManager.GetString("duplicateFileRestrictionWarningQuestionText", resourceCulture);
            }
        }
        
        public static string duplicateGroupName {
            get {
                return ResourceManager.GetString("duplicateGroupName", resourceCulture);
            }
        }
        
        public static string duplicateGroupNameTitle {
            get {
                return ResourceManager.GetString("duplicateGroupNameTitle", resourceCulture);
            }
        }
        
        public static string duplicateNewFileName {
            get {
                return ResourceManager.GetString("duplicateNewFileName", resourceCulture);
            }
        }

        public static string DuplicatePropertyDisplayName_ErrorText {
            get {
                return ResourceManager.GetString("DuplicatePropertyDisplayName_ErrorText", resourceCulture);
            }
        }
        
        public static string duplicateRestrictionReason {
            get {
                return ResourceManager.GetString("duplicateRestrictionReason", resourceCulture);
            }
        }
        
        public static string dupSearchSettingsApplyingConfigurationText {
            get {
                return ResourceManager.GetString("dupSearchSettingsApplyingConfigurationText", resourceCulture);
            }
        }
        
        public static string dupSearchSettingsConfigurationChangesSuccessfulText {
            get {
                return ResourceManager.GetString("dupSearchSettingsConfigurationChangesSuccessfulText", resourceCulture);
            }
        }
        
        public static string DwfAlreadyExists {
            get {
                return ResourceManager.GetString("DwfAlreadyExists", resourceCulture);
            }
        }
        
        public static string dwfAutodeskThumbnailPreviewHandlerTitle {
            get {
                return ResourceManager.GetString("dwfAutodeskThumbnailPreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string dwfCreatFolderError {
            get {
                return ResourceManager.GetString("dwfCreatFolderError", resourceCulture);
            }
        }
        
        public static string dwfExtention {
            get {
                return ResourceManager.GetString("dwfExtention", resourceCulture);
            }
        }
        
        public static string dwfFilter {
            get {
                return ResourceManager.GetString("dwfFilter", resourceCulture);
            }
        }
        
        public static string dwfMergeError {
            get {
                return ResourceManager.GetString("dwfMergeError", resourceCulture);
            }
        }
        
        public static string dwfPreviewHandlerTitle {
            get {
                return ResourceManager.GetString("dwfPreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string DWFViewerNotInstalled {
            get {
                return ResourceManager.GetString("DWFViewerNotInstalled", resourceCulture);
            }
        }
        
        public static string dwfWarning {
            get {
                return ResourceManager.GetString("dwfWarning", resourceCulture);
            }
        }
        
        public static string dwfWatermarkError {
            get {
                return ResourceManager.GetString("dwfWatermarkError", resourceCulture);
            }
        }
        
        public static string dwfxFilter {
            get {
                return ResourceManager.GetString("dwfxFilter", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Edit_16 {
            get {
                object obj = ResourceManager.GetObject("Edit_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string editCheckoutComment {
            get {
                return ResourceManager.GetString("editCheckoutComment", resourceCulture);
            }
        }
        
        public static string editCommand {
            get {
                return ResourceManager.GetString("editCommand", resourceCulture);
            }
        }
        
        public static string editError {
            get {
                return ResourceManager.GetString("editError", resourceCulture);
            }
        }
        
        public static string editFileAlreadyCheckedOut {
            get {
                return ResourceManager.GetString("editFileAlreadyCheckedOut", resourceCulture);
            }
        }
        
        public static string editInAccessibleFile {
            get {
                return ResourceManager.GetString("editInAccessibleFile", resourceCulture);
            }
        }
        
        public static string editingPropertiesFileUpdate {
            get {
                return ResourceManager.GetString("editingPropertiesFileUpdate", resourceCulture);
            }
        }
        
        public static string editLabelDialogTitle {
            get {
                return ResourceManager.GetString("editLabelDialogTitle", resourceCulture);
            }
        }
        
        public static string editPropDefPolicyComputationWarning {
            get {
                return ResourceManager.GetString("editPropDefPolicyComputationWarning", resourceCulture);
            }
        }
        
        public static string EditProperties {
            get {
                return ResourceManager.GetString("EditProperties", resourceCulture);
            }
        }
        
        public static string editPropertiesAddFileMenuText {
            get {
                return ResourceManager.GetString("editPropertiesAddFileMenuText", resourceCulture);
            }
        }
        
        public static string editPropertiesAddFilesLabelForSync {
            get {
                return ResourceManager.GetString("editPropertiesAddFilesLabelForSync", resourceCulture);
            }
        }
        
        public static string editPropertiesCantEditIterationErrorMessage {
            get {
                return ResourceManager.GetString("editPropertiesCantEditIterationErrorMessage", resourceCulture);
            }
        }
        
        public static string editPropertiesCantEditSystem {
            get {
                return ResourceManager.GetString("editPropertiesCantEditSystem", resourceCulture);
            }
        }
        
        public static string editPropertiesCantEditTypeMismatchErrorMessage {
            get {
                return ResourceManager.GetString("editPropertiesCantEditTypeMismatchErrorMessage", resourceCulture);
            }
        }
        
        public static string editPropertiesEditCellsLabelForSync {
            get {
                return ResourceManager.GetString("editPropertiesEditCellsLabelForSync", resourceCulture);
            }
        }
        
        public static string editPropertiesFailure {
            get {
                return ResourceManager.GetString("editPropertiesFailure", resourceCulture);
            }
        }
        
        public static string editPropertiesFilePropertyDisplay {
            get {
                return ResourceManager.GetString("editPropertiesFilePropertyDisplay", resourceCulture);
            }
        }
        
        public static string editPropertiesHelpKey {
            get {
                return ResourceManager.GetString("editPropertiesHelpKey", resourceCulture);
            }
        }
        
        public static string editPropertiesInvalideBoolean {
            get {
                return ResourceManager.GetString("editPropertiesInvalideBoolean", resourceCulture);
            }
        }
        
        public static string editPropertiesInvalideDateTime {
            get {
                return ResourceManager.GetString("editPropertiesInvalideDateTime", resourceCulture);
            }
        }
        
        public static string editPropertiesNoUpdateNeeded {
            get {
                return ResourceManager.GetString("editPropertiesNoUpdateNeeded", resourceCulture);
            }
        }
        
        public static string editPropertiesNumericFieldError {
            get {
                return ResourceManager.GetString("editPropertiesNumericFieldError", resourceCulture);
            }
        }
        
        public static string editPropertiesOutsideRangeError {
            get {
                return ResourceManager.GetString("editPropertiesOutsideRangeError", resourceCulture);
            }
        }
        
        public static string editPropertiesPreparingFiles {
            get {
                return ResourceManager.GetString("editPropertiesPreparingFiles", resourceCulture);
            }
        }
        
        public static string editPropertiesProgressCaption {
            get {
                return ResourceManager.GetString("editPropertiesProgressCaption", resourceCulture);
            }
        }
        
        public static string editPropertiesProgressFileCounter {
            get {
                return ResourceManager.GetString("editPropertiesProgressFileCounter", resourceCulture);
            }
        }
        
        public static string editPropertiesPropertyProviderName {
            get {
                return ResourceManager.GetString("editPropertiesPropertyProviderName", resourceCulture);
            }
        }
        
        public static string editPropertiesReadFailure {
            get {
                return ResourceManager.GetString("editPropertiesReadFailure", resourceCulture);
            }
        }
        
        public static string editPropertiesReadOnlyTooltip {
            get {
                return ResourceManager.GetString("editPropertiesReadOnlyTooltip", resourceCulture);
            }
        }
        
        public static string editPropertiesReadSuccess {
            get {
                return ResourceManager.GetString("editPropertiesReadSuccess", resourceCulture);
            }
        }
        
        public static string editPropertiesResultNoChanges {
            get {
                return ResourceManager.GetString("editPropertiesResultNoChanges", resourceCulture);
            }
        }
        
        public static string editPropertiesSuccess {
            get {
                return ResourceManager.GetString("editPropertiesSuccess", resourceCulture);
            }
        }
        
        public static string editPropertiesSyncOccurred {
            get {
                return ResourceManager.GetString("editPropertiesSyncOccurred", resourceCulture);
            }
        }
        
        public static string editPropertiesWithEntityClassWriteFailure {
            get {
                return ResourceManager.GetString("editPropertiesWithEntityClassWriteFailure", resourceCulture);
            }
        }
        
        public static string editPropertiesWithEntityClassWriteSuccess {
            get {
                return ResourceManager.GetString("editPropertiesWithEntityClassWriteSuccess", resourceCulture);
            }
        }
        
        public static string editPropertiesWriteFailure {
            get {
                return ResourceManager.GetString("editPropertiesWriteFailure", resourceCulture);
            }
        }
        
        public static string editPropertiesWriteSuccess {
            get {
                return ResourceManager.GetString("editPropertiesWriteSuccess", resourceCulture);
            }
        }
        
        public static string editPropertyBackWarningContent {
            get {
                return ResourceManager.GetString("editPropertyBackWarningContent", resourceCulture);
            }
        }
        
        public static string editPropertyCancelButtonCancel {
            get {
                return ResourceManager.GetString("editPropertyCancelButtonCancel", resourceCulture);
            }
        }
        
        public static string editPropertyCancelButtonClose {
            get {
                return ResourceManager.GetString("editPropertyCancelButtonClose", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnListing {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnListing", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionInfo {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionInfo", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionModifiedInfo {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionModifiedInfo", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionNonremovableInfo {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionNonremovableInfo", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionQuestion {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionSysInfo {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionSysInfo", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionTitle {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionTitle", resourceCulture);
            }
        }
        
        public static string editPropertyCustomizeColumnRestrictionWarning {
            get {
                return ResourceManager.GetString("editPropertyCustomizeColumnRestrictionWarning", resourceCulture);
            }
        }
        
        public static string EditPropertyDialog_FormText_EditProperty {
            get {
                return ResourceManager.GetString("EditPropertyDialog_FormText_EditProperty", resourceCulture);
            }
        }
        
        public static string EditPropertyErrorCheckinFiles {
            get {
                return ResourceManager.GetString("EditPropertyErrorCheckinFiles", resourceCulture);
            }
        }
        
        public static string EditPropertyErrorGettingFiles {
            get {
                return ResourceManager.GetString("EditPropertyErrorGettingFiles", resourceCulture);
            }
        }
        
        public static string editPropertyFileRelatedFilesAreCheckedOut {
            get {
                return ResourceManager.GetString("editPropertyFileRelatedFilesAreCheckedOut", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionInfo {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionListing {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionListing", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionQuestion {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionTitle {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionTitle", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string editPropertyFileRestrictionWarning {
            get {
                return ResourceManager.GetString("editPropertyFileRestrictionWarning", resourceCulture);
            }
        }
        
        public static string editPropertyNextButtonFinish {
            get {
                return ResourceManager.GetString("editPropertyNextButtonFinish", resourceCulture);
            }
        }
        
        public static string editPropertyNextButtonNext {
            get {
                return ResourceManager.GetString("editPropertyNextButtonNext", resourceCulture);
            }
        }
        
        public static string editPropertyNoEditableProperties {
            get {
                return ResourceManager.GetString("editPropertyNoEditableProperties", resourceCulture);
            }
        }
        
        public static string editPropertyPhaseOne {
            get {
                return ResourceManager.GetString("editPropertyPhaseOne", resourceCulture);
            }
        }
        
        public static string editPropertyPhaseThree {
            get {
                return ResourceManager.GetString("editPropertyPhaseThree", resourceCulture);
            }
        }
        
        public static string editPropertyPhaseTwo {
            get {
                return ResourceManager.GetString("editPropertyPhaseTwo", resourceCulture);
            }
        }
        
        public static string editPropertyRemoveColumnWarningContent {
            get {
                return ResourceManager.GetString("editPropertyRemoveColumnWarningContent", resourceCulture);
            }
        }
        
        public static string editPropertyRestrictionInfo {
            get {
                return ResourceManager.GetString("editPropertyRestrictionInfo", resourceCulture);
            }
        }
        
        public static string editPropertyWarningTitle {
            get {
                return ResourceManager.GetString("editPropertyWarningTitle", resourceCulture);
            }
        }
        
        public static string editRestrictionDetail {
            get {
                return ResourceManager.GetString("editRestrictionDetail", resourceCulture);
            }
        }
        
        public static string EmailRecipentText {
            get {
                return ResourceManager.GetString("EmailRecipentText", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap EmptyBin_16 {
            get {
                object obj = ResourceManager.GetObject("EmptyBin_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string emptyGridMessage {
            get {
                return ResourceManager.GetString("emptyGridMessage", resourceCulture);
            }
        }
        
        public static string EmptyPropertyDisplayName_ErrorText {
            get {
                return ResourceManager.GetString("EmptyPropertyDisplayName_ErrorText", resourceCulture);
            }
        }
        
        public static string emptyPropertyName {
            get {
                return ResourceManager.GetString("emptyPropertyName", resourceCulture);
            }
        }
        
        public static string EmptySearchTextFormatString {
            get {
                return ResourceManager.GetString("EmptySearchTextFormatString", resourceCulture);
            }
        }
        
        public static string EntityProperty_EffectiveSecurityTabPage {
            get {
                return ResourceManager.GetString("EntityProperty_EffectiveSecurityTabPage", resourceCulture);
            }
        }
        
        public static string errorDataCardTitle {
            get {
                return ResourceManager.GetString("errorDataCardTitle", resourceCulture);
            }
        }
        
        public static string errorDlgTitle {
            get {
                return ResourceManager.GetString("errorDlgTitle", resourceCulture);
            }
        }

        public static string errorFindingDWFPreviewHandlerDll {
            get {
                return ResourceManager.GetString("errorFindingDWFPreviewHandlerDll", resourceCulture);
            }
        }
        
        public static string errorFindingDWFPreviewHandlerDll_Fix {
            get {
                return ResourceManager.GetString("errorFindingDWFPreviewHandlerDll_Fix", resourceCulture);
            }
        }
        
        public static string errorPopulatingFolderView {
            get {
                return ResourceManager.GetString("errorPopulatingFolderView", resourceCulture);
            }
        }
        
        public static string errorRetrievingAcadBlockAttrSettings {
            get {
                return ResourceManager.GetString("errorRetrievingAcadBlockAttrSettings", resourceCulture);
            }
        }
        
        public static string errorRetrievingBreakLinksCommandCache {
            get {
                return ResourceManager.GetString("errorRetrievingBreakLinksCommandCache", resourceCulture);
            }
        }
        
        public static string errorRetrievingItem {
            get {
                return ResourceManager.GetString("errorRetrievingItem", resourceCulture);
            }
        }
        
        public static string errorRetrievingWorkingFolderSettings {
            get {
                return ResourceManager.GetString("errorRetrievingWorkingFolderSettings", resourceCulture);
            }
        }
        
        public static string excel2003PreviewHandlerTitle {
            get {
                return ResourceManager.GetString("excel2003PreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string excel2007PreviewHandlerTitle {
            get {
                return ResourceManager.GetString("excel2007PreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string excludeFile {
            get {
                return ResourceManager.GetString("excludeFile", resourceCulture);
            }
        }
        
        public static string Expand {
            get {
                return ResourceManager.GetString("Expand", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ExpandArrow_16 {
            get {
                object obj = ResourceManager.GetObject("ExpandArrow_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string extHandlerEditDefaultDisplay {
            get {
                return ResourceManager.GetString("extHandlerEditDefaultDisplay", resourceCulture);
            }
        }
        
        public static string extHandlerSelectEditMessage {
            get {
                return ResourceManager.GetString("extHandlerSelectEditMessage", resourceCulture);
            }
        }
        
        public static string extHandlerSelectEditRecallPref {
            get {
                return ResourceManager.GetString("extHandlerSelectEditRecallPref", resourceCulture);
            }
        }
        
        public static string extHandlerSelectEditTitle {
            get {
                return ResourceManager.GetString("extHandlerSelectEditTitle", resourceCulture);
            }
        }
        
        public static string extHandlerSelectUnknown {
            get {
                return ResourceManager.GetString("extHandlerSelectUnknown", resourceCulture);
            }
        }
        
        public static string extHandlerSelectViewMessage {
            get {
                return ResourceManager.GetString("extHandlerSelectViewMessage", resourceCulture);
            }
        }
        
        public static string extHandlerSelectViewRecallPref {
            get {
                return ResourceManager.GetString("extHandlerSelectViewRecallPref", resourceCulture);
            }
        }
        
        public static string extHandlerSelectViewTitle {
            get {
                return ResourceManager.GetString("extHandlerSelectViewTitle", resourceCulture);
            }
        }
        
        public static string fileAlreadyExistsInFolder {
            get {
                return ResourceManager.GetString("fileAlreadyExistsInFolder", resourceCulture);
            }
        }
        
        public static string fileCannotBeCheckedOut {
            get {
                return ResourceManager.GetString("fileCannotBeCheckedOut", resourceCulture);
            }
        }
        
        public static string fileCheckedOutCannotModify {
            get {
                return ResourceManager.GetString("fileCheckedOutCannotModify", resourceCulture);
            }
        }
        
        public static string fileCheckedOutCannotModifyCaption {
            get {
                return ResourceManager.GetString("fileCheckedOutCannotModifyCaption", resourceCulture);
            }
        }
        
        public static string fileCheckedOutInAnotherDir {
            get {
                return ResourceManager.GetString("fileCheckedOutInAnotherDir", resourceCulture);
            }
        }
        
        public static string fileCheckedOutOnAnotherMachine {
            get {
                return ResourceManager.GetString("fileCheckedOutOnAnotherMachine", resourceCulture);
            }
        }
        
        public static string fileCheckedOutTo {
            get {
                return ResourceManager.GetString("fileCheckedOutTo", resourceCulture);
            }
        }
        
        public static string FileExt {
            get {
                return ResourceManager.GetString("FileExt", resourceCulture);
            }
        }
        
        public static string fileIsInaccessible {
            get {
                return ResourceManager.GetString("fileIsInaccessible", resourceCulture);
            }
        }
        
        public static string FileNameColumnName {
            get {
                return ResourceManager.GetString("FileNameColumnName", resourceCulture);
            }
        }
        
        public static string fileNotFoundOnServer {
            get {
                return ResourceManager.GetString("fileNotFoundOnServer", resourceCulture);
            }
        }
        
        public static string fileNotModifiedPrompt {
            get {
                return ResourceManager.GetString("fileNotModifiedPrompt", resourceCulture);
            }
        }
        
        public static string fileNotModifiedTitle {
            get {
                return ResourceManager.GetString("fileNotModifiedTitle", resourceCulture);
            }
        }
        
        public static string fileOpenBehaviorLatest {
            get {
                return ResourceManager.GetString("fileOpenBehaviorLatest", resourceCulture);
            }
        }
        
        public static string fileOpenBehaviorSavedBy {
            get {
                return ResourceManager.GetString("fileOpenBehaviorSavedBy", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FilePermanentlyDelete_16 {
            get {
                object obj = ResourceManager.GetObject("FilePermanentlyDelete_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string FileProperty_formText {
            get {
                return ResourceManager.GetString("FileProperty_formText", resourceCulture);
            }
        }
        
        public static string FileProperty_GeneralTabPage {
            get {
                return ResourceManager.GetString("FileProperty_GeneralTabPage", resourceCulture);
            }
        }
        
        public static string FileProperty_SecurityTabPage {
            get {
                return ResourceManager.GetString("FileProperty_SecurityTabPage", resourceCulture);
            }
        }
        
        public static string filePropertyDefinitionProviderName {
            get {
                return ResourceManager.GetString("filePropertyDefinitionProviderName", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_DesignView {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_DesignView", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_FolderView {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_FolderView", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_IncludeDependents {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_IncludeDependents", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_IncludeLinks {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_IncludeLinks", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_IncludeParents {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_IncludeParents", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_ListView {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_ListView", resourceCulture);
            }
        }
        
        public static string FileRelationshipControl_Tooltip_Settings {
            get {
                return ResourceManager.GetString("FileRelationshipControl_Tooltip_Settings", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_AttachmentsFolder {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_AttachmentsFolder", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ConcurrencyDetectedWarningMessage {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ConcurrencyDetectedWarningMessage", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_Check {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_Check", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_CheckAll {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_CheckAll", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_CollapseAll {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_CollapseAll", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_Expand {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_Expand", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_SelectAll {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_SelectAll", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_ShowGridLines {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_ShowGridLines", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_SortAscend {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_SortAscend", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_SortDescend {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_SortDescend", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_Uncheck {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_Uncheck", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ContextMenu_UncheckAll {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ContextMenu_UncheckAll", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_DesignViewNotAvailable {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_DesignViewNotAvailable", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_Inaccessible {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_Inaccessible", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_NameColumn {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_NameColumn", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_ParentsFolder {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_ParentsFolder", resourceCulture);
            }
        }
        
        public static string FileRelationshipGrid_StatusInfo {
            get {
                return ResourceManager.GetString("FileRelationshipGrid_StatusInfo", resourceCulture);
            }
        }
        
        public static string fileResolutionReporterDontShowAgain {
            get {
                return ResourceManager.GetString("fileResolutionReporterDontShowAgain", resourceCulture);
            }
        }
        
        public static string fileResolutionReporterErrorText {
            get {
                return ResourceManager.GetString("fileResolutionReporterErrorText", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap FileRestore_16 {
            get {
                object obj = ResourceManager.GetObject("FileRestore_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string FileRestrictParentCannotBeFixed {
            get {
                return ResourceManager.GetString("FileRestrictParentCannotBeFixed", resourceCulture);
            }
        }
        
        public static string filesAdminPageTabName {
            get {
                return ResourceManager.GetString("filesAdminPageTabName", resourceCulture);
            }
        }
        
        public static string filesCountAndSizeLabel {
            get {
                return ResourceManager.GetString("filesCountAndSizeLabel", resourceCulture);
            }
        }
        
        public static string filesCountAndSizeLabelOneFile {
            get {
                return ResourceManager.GetString("filesCountAndSizeLabelOneFile", resourceCulture);
            }
        }
        
        public static string filesCountLabel {
            get {
                return ResourceManager.GetString("filesCountLabel", resourceCulture);
            }
        }
        
        public static string filesCountLabelOneFile {
            get {
                return ResourceManager.GetString("filesCountLabelOneFile", resourceCulture);
            }
        }
        
        public static string fileSharedlabel {
            get {
                return ResourceManager.GetString("fileSharedlabel", resourceCulture);
            }
        }
        
        public static string fileStatusOverridden {
            get {
                return ResourceManager.GetString("fileStatusOverridden", resourceCulture);
            }
        }
        
        public static string fileVersionchanged {
            get {
                return ResourceManager.GetString("fileVersionchanged", resourceCulture);
            }
        }
        
        public static string fileVersionsProperty {
            get {
                return ResourceManager.GetString("fileVersionsProperty", resourceCulture);
            }
        }
        
        public static string fileVersionsReadOnlyProperty {
            get {
                return ResourceManager.GetString("fileVersionsReadOnlyProperty", resourceCulture);
            }
        }
        
        public static string FileViewControl {
            get {
                return ResourceManager.GetString("FileViewControl", resourceCulture);
            }
        }
        
        public static string fileViewControlFileVersionNotFound {
            get {
                return ResourceManager.GetString("fileViewControlFileVersionNotFound", resourceCulture);
            }
        }
        
        public static string fileViewInADR {
            get {
                return ResourceManager.GetString("fileViewInADR", resourceCulture);
            }
        }
        
        public static string fileViewInLMV {
            get {
                return ResourceManager.GetString("fileViewInLMV", resourceCulture);
            }
        }
        
        public static string fileViewMarkupTabTitle {
            get {
                return ResourceManager.GetString("fileViewMarkupTabTitle", resourceCulture);
            }
        }
        
        public static string findCompleteCaption {
            get {
                return ResourceManager.GetString("findCompleteCaption", resourceCulture);
            }
        }
        
        public static string findTitle {
            get {
                return ResourceManager.GetString("findTitle", resourceCulture);
            }
        }
        
        public static string FirstColumnCaption {
            get {
                return ResourceManager.GetString("FirstColumnCaption", resourceCulture);
            }
        }
        
        public static string folderAlreadyInFolder {
            get {
                return ResourceManager.GetString("folderAlreadyInFolder", resourceCulture);
            }
        }
        
        public static string folderErrorCaption {
            get {
                return ResourceManager.GetString("folderErrorCaption", resourceCulture);
            }
        }
        
        public static string folderErrorMessage {
            get {
                return ResourceManager.GetString("folderErrorMessage", resourceCulture);
            }
        }
    }
}
