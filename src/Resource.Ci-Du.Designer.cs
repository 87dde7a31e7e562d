namespace Connectivity.Explorer.Document {
    public partial class Resource {
        
        public static string circularReferenceInCopyData {
            get {
                return ResourceManager.GetString("circularReferenceInCopyData", resourceCulture);
            }
        }
        
        public static string ClassicSkinName {
            get {
                return ResourceManager.GetString("ClassicSkinName", resourceCulture);
            }
        }
        
        public static string cloaked {
            get {
                return ResourceManager.GetString("cloaked", resourceCulture);
            }
        }
        
        public static string cloakedFile {
            get {
                return ResourceManager.GetString("cloakedFile", resourceCulture);
            }
        }
        
        public static string cloakedFiles {
            get {
                return ResourceManager.GetString("cloakedFiles", resourceCulture);
            }
        }
        
        public static string cloakedFolder {
            get {
                return ResourceManager.GetString("cloakedFolder", resourceCulture);
            }
        }
        
        public static string closeButtonText {
            get {
                return ResourceManager.GetString("closeButtonText", resourceCulture);
            }
        }
        
        public static string cmdFileGetCheckoutHint {
            get {
                return ResourceManager.GetString("cmdFileGetCheckoutHint", resourceCulture);
            }
        }
        
        public static string cmdFileGetCheckoutShortCut {
            get {
                return ResourceManager.GetString("cmdFileGetCheckoutShortCut", resourceCulture);
            }
        }
        
        public static string cmdFileGetCheckoutText {
            get {
                return ResourceManager.GetString("cmdFileGetCheckoutText", resourceCulture);
            }
        }
        
        public static string cmdFileQuickCheckoutHint {
            get {
                return ResourceManager.GetString("cmdFileQuickCheckoutHint", resourceCulture);
            }
        }
        
        public static string cmdFileQuickCheckoutText {
            get {
                return ResourceManager.GetString("cmdFileQuickCheckoutText", resourceCulture);
            }
        }
        
        public static string cmdGenerateBOMHint {
            get {
                return ResourceManager.GetString("cmdGenerateBOMHint", resourceCulture);
            }
        }
        
        public static string cmdGenerateBOMText {
            get {
                return ResourceManager.GetString("cmdGenerateBOMText", resourceCulture);
            }
        }
        
        public static string cmdGetFolderErrorDesc {
            get {
                return ResourceManager.GetString("cmdGetFolderErrorDesc", resourceCulture);
            }
        }
        
        public static string cmdGetFolderErrorTitle {
            get {
                return ResourceManager.GetString("cmdGetFolderErrorTitle", resourceCulture);
            }
        }
        
        public static string cmdGetFolderHint {
            get {
                return ResourceManager.GetString("cmdGetFolderHint", resourceCulture);
            }
        }
        
        public static string cmdGetFolderProgressDesc {
            get {
                return ResourceManager.GetString("cmdGetFolderProgressDesc", resourceCulture);
            }
        }
        
        public static string cmdGetFolderProgressTitle {
            get {
                return ResourceManager.GetString("cmdGetFolderProgressTitle", resourceCulture);
            }
        }
        
        public static string cmdGetFolderText {
            get {
                return ResourceManager.GetString("cmdGetFolderText", resourceCulture);
            }
        }
        
        public static string cmdGoToCustomEntity {
            get {
                return ResourceManager.GetString("cmdGoToCustomEntity", resourceCulture);
            }
        }
        
        public static string collaborateAdminPageTabName {
            get {
                return ResourceManager.GetString("collaborateAdminPageTabName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap CollapseArrow_16 {
            get {
                object obj = ResourceManager.GetObject("CollapseArrow_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string columnFilterAll {
            get {
                return ResourceManager.GetString("columnFilterAll", resourceCulture);
            }
        }
        
        public static string columnFilterBlanks {
            get {
                return ResourceManager.GetString("columnFilterBlanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ComboArrow {
            get {
                object obj = ResourceManager.GetObject("ComboArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ComboArrow_16 {
            get {
                object obj = ResourceManager.GetObject("ComboArrow_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string confirmDeleteCustomEntityTitle {
            get {
                return ResourceManager.GetString("confirmDeleteCustomEntityTitle", resourceCulture);
            }
        }
        
        public static string confirmDeleteTab {
            get {
                return ResourceManager.GetString("confirmDeleteTab", resourceCulture);
            }
        }
        
        public static string CONTAINS {
            get {
                return ResourceManager.GetString("CONTAINS", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Copy_16 {
            get {
                object obj = ResourceManager.GetObject("Copy_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string copyCircularDependencies {
            get {
                return ResourceManager.GetString("copyCircularDependencies", resourceCulture);
            }
        }
        
        public static string copyCommandCaption {
            get {
                return ResourceManager.GetString("copyCommandCaption", resourceCulture);
            }
        }
        
        public static string copyComment {
            get {
                return ResourceManager.GetString("copyComment", resourceCulture);
            }
        }
        
        public static string copyContainsIllegalCharacters {
            get {
                return ResourceManager.GetString("copyContainsIllegalCharacters", resourceCulture);
            }
        }
        
        public static string CopyDesign {
            get {
                return ResourceManager.GetString("CopyDesign", resourceCulture);
            }
        }
        
        public static string copyDesign_Proceed {
            get {
                return ResourceManager.GetString("copyDesign_Proceed", resourceCulture);
            }
        }
        
        public static string copyDesign_SourceFilesModified_InfoText {
            get {
                return ResourceManager.GetString("copyDesign_SourceFilesModified_InfoText", resourceCulture);
            }
        }
        
        public static string copyDesign_SourceFilesModified_ListText {
            get {
                return ResourceManager.GetString("copyDesign_SourceFilesModified_ListText", resourceCulture);
            }
        }
        
        public static string copyDesign_SourceFilesModified_Reason {
            get {
                return ResourceManager.GetString("copyDesign_SourceFilesModified_Reason", resourceCulture);
            }
        }
        
        public static string copyDesignApplicationName {
            get {
                return ResourceManager.GetString("copyDesignApplicationName", resourceCulture);
            }
        }
        
        public static string copyDesignBrowseInventorProjectFileFilterText {
            get {
                return ResourceManager.GetString("copyDesignBrowseInventorProjectFileFilterText", resourceCulture);
            }
        }
        
        public static string copyDesignBrowseInventorProjectFileTitle {
            get {
                return ResourceManager.GetString("copyDesignBrowseInventorProjectFileTitle", resourceCulture);
            }
        }
        
        public static string copyDesignCannotChangeParentToCopyForRename {
            get {
                return ResourceManager.GetString("copyDesignCannotChangeParentToCopyForRename", resourceCulture);
            }
        }
        
        public static string copyDesignDocFolderName {
            get {
                return ResourceManager.GetString("copyDesignDocFolderName", resourceCulture);
            }
        }
        
        public static string copyDesignExtraCopyFile {
            get {
                return ResourceManager.GetString("copyDesignExtraCopyFile", resourceCulture);
            }
        }
        
        public static string copyDesignExtraCopyPrefix {
            get {
                return ResourceManager.GetString("copyDesignExtraCopyPrefix", resourceCulture);
            }
        }
        
        public static string copyDesignFileAlreadyCheckedOut {
            get {
                return ResourceManager.GetString("copyDesignFileAlreadyCheckedOut", resourceCulture);
            }
        }
        
        public static string copyDesignFileNamePrefix {
            get {
                return ResourceManager.GetString("copyDesignFileNamePrefix", resourceCulture);
            }
        }
        
        public static string copyDesignFileNameSuffix {
            get {
                return ResourceManager.GetString("copyDesignFileNameSuffix", resourceCulture);
            }
        }
        
        public static string copyDesignInfo {
            get {
                return ResourceManager.GetString("copyDesignInfo", resourceCulture);
            }
        }
        
        public static string copyDesignInvalidReplaceFile {
            get {
                return ResourceManager.GetString("copyDesignInvalidReplaceFile", resourceCulture);
            }
        }
        
        public static string CopyDesignIsOpenMsg {
            get {
                return ResourceManager.GetString("CopyDesignIsOpenMsg", resourceCulture);
            }
        }
        
        public static string CopyDesignIsOpenTitle {
            get {
                return ResourceManager.GetString("CopyDesignIsOpenTitle", resourceCulture);
            }
        }
        
        public static string copyDesignNewFileRestrictionInfo {
            get {
                return ResourceManager.GetString("copyDesignNewFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string CopyDesignNonReleasedBiased {
            get {
                return ResourceManager.GetString("CopyDesignNonReleasedBiased", resourceCulture);
            }
        }
        
        public static string CopyDesignNonReleasedVersion {
            get {
                return ResourceManager.GetString("CopyDesignNonReleasedVersion", resourceCulture);
            }
        }
        
        public static string copyDesignNoOperation {
            get {
                return ResourceManager.GetString("copyDesignNoOperation", resourceCulture);
            }
        }
        
        public static string copyDesignNothingChanged {
            get {
                return ResourceManager.GetString("copyDesignNothingChanged", resourceCulture);
            }
        }
        
        public static string CopyDesignReleasedBiased {
            get {
                return ResourceManager.GetString("CopyDesignReleasedBiased", resourceCulture);
            }
        }
        
        public static string copyDesignReplaceSelectedFile {
            get {
                return ResourceManager.GetString("copyDesignReplaceSelectedFile", resourceCulture);
            }
        }
        
        public static string copyDesignRestrictionInfo {
            get {
                return ResourceManager.GetString("copyDesignRestrictionInfo", resourceCulture);
            }
        }
        
        public static string copyDesignRestrictionTitle {
            get {
                return ResourceManager.GetString("copyDesignRestrictionTitle", resourceCulture);
            }
        }
        
        public static string CopyDesignRevisionToCopy {
            get {
                return ResourceManager.GetString("CopyDesignRevisionToCopy", resourceCulture);
            }
        }
        
        public static string copyDesignSecondCopyNumber {
            get {
                return ResourceManager.GetString("copyDesignSecondCopyNumber", resourceCulture);
            }
        }
        
        public static string CopyDesignSelectFilesCaption {
            get {
                return ResourceManager.GetString("CopyDesignSelectFilesCaption", resourceCulture);
            }
        }
        
        public static string CopyDesignSharedTitle {
            get {
                return ResourceManager.GetString("CopyDesignSharedTitle", resourceCulture);
            }
        }
        
        public static string copyDesignTitle {
            get {
                return ResourceManager.GetString("copyDesignTitle", resourceCulture);
            }
        }
        
        public static string CopyDesignVersionToCopy {
            get {
                return ResourceManager.GetString("CopyDesignVersionToCopy", resourceCulture);
            }
        }
        
        public static string copyExpandButtonText {
            get {
                return ResourceManager.GetString("copyExpandButtonText", resourceCulture);
            }
        }
        
        public static string copyFile {
            get {
                return ResourceManager.GetString("copyFile", resourceCulture);
            }
        }
        
        public static string copyFileDestExist {
            get {
                return ResourceManager.GetString("copyFileDestExist", resourceCulture);
            }
        }
        
        public static string copyFileSrcDoesntExist {
            get {
                return ResourceManager.GetString("copyFileSrcDoesntExist", resourceCulture);
            }
        }
        
        public static string copyNoNewFileName {
            get {
                return ResourceManager.GetString("copyNoNewFileName", resourceCulture);
            }
        }
        
        public static string copyOverridePermissionsTooltip {
            get {
                return ResourceManager.GetString("copyOverridePermissionsTooltip", resourceCulture);
            }
        }
        
        public static string copyPermissionsTooltip {
            get {
                return ResourceManager.GetString("copyPermissionsTooltip", resourceCulture);
            }
        }
        
        public static string copyShrinkButtonText {
            get {
                return ResourceManager.GetString("copyShrinkButtonText", resourceCulture);
            }
        }
        
        public static string copySuccess {
            get {
                return ResourceManager.GetString("copySuccess", resourceCulture);
            }
        }
        
        public static string couldNotCreateLocalWorkingFolder {
            get {
                return ResourceManager.GetString("couldNotCreateLocalWorkingFolder", resourceCulture);
            }
        }
        
        public static string couldNotLoadCardLayout {
            get {
                return ResourceManager.GetString("couldNotLoadCardLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Create_16 {
            get {
                object obj = ResourceManager.GetObject("Create_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string CreateAdminShortcut {
            get {
                return ResourceManager.GetString("CreateAdminShortcut", resourceCulture);
            }
        }
        
        public static string createFileIsCheckedOut {
            get {
                return ResourceManager.GetString("createFileIsCheckedOut", resourceCulture);
            }
        }
        
        public static string createFileJobServerDisabled {
            get {
                return ResourceManager.GetString("createFileJobServerDisabled", resourceCulture);
            }
        }
        
        public static string createFileRestrictionInfoText {
            get {
                return ResourceManager.GetString("createFileRestrictionInfoText", resourceCulture);
            }
        }
        
        public static string createFolderProjectsExitsError {
            get {
                return ResourceManager.GetString("createFolderProjectsExitsError", resourceCulture);
            }
        }
        
        public static string createFolderTile {
            get {
                return ResourceManager.GetString("createFolderTile", resourceCulture);
            }
        }
        
        public static string createFolderTitleFolder {
            get {
                return ResourceManager.GetString("createFolderTitleFolder", resourceCulture);
            }
        }
        
        public static string createLabelDialogTitle {
            get {
                return ResourceManager.GetString("createLabelDialogTitle", resourceCulture);
            }
        }
        
        public static string CreateShortcut {
            get {
                return ResourceManager.GetString("CreateShortcut", resourceCulture);
            }
        }
        
        public static string CreateUserShortcut {
            get {
                return ResourceManager.GetString("CreateUserShortcut", resourceCulture);
            }
        }
        
        public static string csvPreviewHandlerTitle {
            get {
                return ResourceManager.GetString("csvPreviewHandlerTitle", resourceCulture);
            }
        }
        
        public static string ctrlClickMessage {
            get {
                return ResourceManager.GetString("ctrlClickMessage", resourceCulture);
            }
        }
        
        public static string customEntityIsInaccessible {
            get {
                return ResourceManager.GetString("customEntityIsInaccessible", resourceCulture);
            }
        }
        
        public static string customEntityLocked {
            get {
                return ResourceManager.GetString("customEntityLocked", resourceCulture);
            }
        }
        
        public static string customEntityMasterControlSearchbarText {
            get {
                return ResourceManager.GetString("customEntityMasterControlSearchbarText", resourceCulture);
            }
        }
        
        public static string CustomEntityProperty_FormText {
            get {
                return ResourceManager.GetString("CustomEntityProperty_FormText", resourceCulture);
            }
        }
        
        public static string CustomEntityProperty_GeneralTabPage {
            get {
                return ResourceManager.GetString("CustomEntityProperty_GeneralTabPage", resourceCulture);
            }
        }
        
        public static string CustomEntityProperty_SecurityTabPage {
            get {
                return ResourceManager.GetString("CustomEntityProperty_SecurityTabPage", resourceCulture);
            }
        }
        
        public static string customEntityPropertyUpdateExceptionMessage {
            get {
                return ResourceManager.GetString("customEntityPropertyUpdateExceptionMessage", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionInfo {
            get {
                return ResourceManager.GetString("CutFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("CutFileRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionListing {
            get {
                return ResourceManager.GetString("CutFileRestrictionListing", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionReson {
            get {
                return ResourceManager.GetString("CutFileRestrictionReson", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionTitle {
            get {
                return ResourceManager.GetString("CutFileRestrictionTitle", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("CutFileRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string CutFileRestrictionWarning {
            get {
                return ResourceManager.GetString("CutFileRestrictionWarning", resourceCulture);
            }
        }
        
        public static string CutOverride {
            get {
                return ResourceManager.GetString("CutOverride", resourceCulture);
            }
        }
        
        public static string CutOverrideError {
            get {
                return ResourceManager.GetString("CutOverrideError", resourceCulture);
            }
        }
        
        public static string CutOverrideWarning {
            get {
                return ResourceManager.GetString("CutOverrideWarning", resourceCulture);
            }
        }
        
        public static string DarkSkinName {
            get {
                return ResourceManager.GetString("DarkSkinName", resourceCulture);
            }
        }
        
        public static string datacardDiscardChanges {
            get {
                return ResourceManager.GetString("datacardDiscardChanges", resourceCulture);
            }
        }
        
        public static string dataCardDlgTitle {
            get {
                return ResourceManager.GetString("dataCardDlgTitle", resourceCulture);
            }
        }
        
        public static string dataLossWarningTitle {
            get {
                return ResourceManager.GetString("dataLossWarningTitle", resourceCulture);
            }
        }
        
        public static string DataSourceConstraint_DisplayName {
            get {
                return ResourceManager.GetString("DataSourceConstraint_DisplayName", resourceCulture);
            }
        }
        
        public static string DCConfigPrompts {
            get {
                return ResourceManager.GetString("DCConfigPrompts", resourceCulture);
            }
        }
        
        public static string DCDefForFiles {
            get {
                return ResourceManager.GetString("DCDefForFiles", resourceCulture);
            }
        }
        
        public static string DCDefForInvFiles {
            get {
                return ResourceManager.GetString("DCDefForInvFiles", resourceCulture);
            }
        }
        
        public static string DCDlgAndSuppressSetting {
            get {
                return ResourceManager.GetString("DCDlgAndSuppressSetting", resourceCulture);
            }
        }
        
        public static string DCDocPreview {
            get {
                return ResourceManager.GetString("DCDocPreview", resourceCulture);
            }
        }
        
        public static string DCInvokeDblClick {
            get {
                return ResourceManager.GetString("DCInvokeDblClick", resourceCulture);
            }
        }
        
        public static string DCOpenFileBehSettings {
            get {
                return ResourceManager.GetString("DCOpenFileBehSettings", resourceCulture);
            }
        }
        
        public static string DCShowHiddenFiles {
            get {
                return ResourceManager.GetString("DCShowHiddenFiles", resourceCulture);
            }
        }
        
        public static string DCShowWrkngFldr {
            get {
                return ResourceManager.GetString("DCShowWrkngFldr", resourceCulture);
            }
        }
        
        public static string DCTheme {
            get {
                return ResourceManager.GetString("DCTheme", resourceCulture);
            }
        }
        
        public static string DCUnsavedChangesMessage {
            get {
                return ResourceManager.GetString("DCUnsavedChangesMessage", resourceCulture);
            }
        }
        
        public static string DCUnsavedChangesTitle {
            get {
                return ResourceManager.GetString("DCUnsavedChangesTitle", resourceCulture);
            }
        }
        
        public static string DCUseLargeStatIcons {
            get {
                return ResourceManager.GetString("DCUseLargeStatIcons", resourceCulture);
            }
        }
        
        public static string DCVaultOptionsFocusLocation {
            get {
                return ResourceManager.GetString("DCVaultOptionsFocusLocation", resourceCulture);
            }
        }
        
        public static string DCVaultOptionsForClient {
            get {
                return ResourceManager.GetString("DCVaultOptionsForClient", resourceCulture);
            }
        }
        
        public static string defaultMoveDesignVisualization {
            get {
                return ResourceManager.GetString("defaultMoveDesignVisualization", resourceCulture);
            }
        }
        
        public static string defaultMoveWithParent {
            get {
                return ResourceManager.GetString("defaultMoveWithParent", resourceCulture);
            }
        }
        
        public static string defaultValueFormatString {
            get {
                return ResourceManager.GetString("defaultValueFormatString", resourceCulture);
            }
        }
        
        public static string defaultValueHasMappingsText {
            get {
                return ResourceManager.GetString("defaultValueHasMappingsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Delete_16 {
            get {
                object obj = ResourceManager.GetObject("Delete_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string deleteConfirmMessageFile {
            get {
                return ResourceManager.GetString("deleteConfirmMessageFile", resourceCulture);
            }
        }
        
        public static string deleteConfirmMessageFiles {
            get {
                return ResourceManager.GetString("deleteConfirmMessageFiles", resourceCulture);
            }
        }
        
        public static string deleteConfirmMessageFolder {
            get {
                return ResourceManager.GetString("deleteConfirmMessageFolder", resourceCulture);
            }
        }
        
        public static string deleteConfirmTitle {
            get {
                return ResourceManager.GetString("deleteConfirmTitle", resourceCulture);
            }
        }
        
        public static string deleteConfirmTitleFile {
            get {
                return ResourceManager.GetString("deleteConfirmTitleFile", resourceCulture);
            }
        }
        
        public static string deleteConfirmTitleFiles {
            get {
                return ResourceManager.GetString("deleteConfirmTitleFiles", resourceCulture);
            }
        }
        
        public static string deleteConfirmTitleFolder {
            get {
                return ResourceManager.GetString("deleteConfirmTitleFolder", resourceCulture);
            }
        }
        
        public static string deleteCustomEntityMessage {
            get {
                return ResourceManager.GetString("deleteCustomEntityMessage", resourceCulture);
            }
        }
        
        public static string deleteCustomEntityRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("deleteCustomEntityRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string deleteCustomEntityRestrictionTitle {
            get {
                return ResourceManager.GetString("deleteCustomEntityRestrictionTitle", resourceCulture);
            }
        }
        
        public static string deleteCustomEntityRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("deleteCustomEntityRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string deleteCustomEntityRestrictLinkFromCustomEntity {
            get {
                return ResourceManager.GetString("deleteCustomEntityRestrictLinkFromCustomEntity", resourceCulture);
            }
        }
        
        public static string deleteCustomEntityRestrictLinkFromFolder {
            get {
                return ResourceManager.GetString("deleteCustomEntityRestrictLinkFromFolder", resourceCulture);
            }
        }
        
        public static string DeleteEntityMappingsPrompt {
            get {
                return ResourceManager.GetString("DeleteEntityMappingsPrompt", resourceCulture);
            }
        }
        
        public static string deleteExceptionTitle {
            get {
                return ResourceManager.GetString("deleteExceptionTitle", resourceCulture);
            }
        }
        
        public static string deleteFileContext {
            get {
                return ResourceManager.GetString("deleteFileContext", resourceCulture);
            }
        }
        
        public static string deleteFileHasFileLinkRestriction {
            get {
                return ResourceManager.GetString("deleteFileHasFileLinkRestriction", resourceCulture);
            }
        }
        
        public static string deleteFileLinkContext {
            get {
                return ResourceManager.GetString("deleteFileLinkContext", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictAttached {
            get {
                return ResourceManager.GetString("deleteFileRestrictAttached", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictCheckedout {
            get {
                return ResourceManager.GetString("deleteFileRestrictCheckedout", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictDependants {
            get {
                return ResourceManager.GetString("deleteFileRestrictDependants", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictionInfo {
            get {
                return ResourceManager.GetString("deleteFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("deleteFileRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictionListing {
            get {
                return ResourceManager.GetString("deleteFileRestrictionListing", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictionTitle {
            get {
                return ResourceManager.GetString("deleteFileRestrictionTitle", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("deleteFileRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictionWarning {
            get {
                return ResourceManager.GetString("deleteFileRestrictionWarning", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictLabeled {
            get {
                return ResourceManager.GetString("deleteFileRestrictLabeled", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictLinked {
            get {
                return ResourceManager.GetString("deleteFileRestrictLinked", resourceCulture);
            }
        }
        
        public static string deleteFileRestrictReleased {
            get {
                return ResourceManager.GetString("deleteFileRestrictReleased", resourceCulture);
            }
        }
        
        public static string deleteFilesContext {
            get {
                return ResourceManager.GetString("deleteFilesContext", resourceCulture);
            }
        }
        
        public static string deleteFilesFinalProgressLabel {
            get {
                return ResourceManager.GetString("deleteFilesFinalProgressLabel", resourceCulture);
            }
        }
        
        public static string deleteFilesProgressLabel {
            get {
                return ResourceManager.GetString("deleteFilesProgressLabel", resourceCulture);
            }
        }
        
        public static string deleteFilesProgressLabel3 {
            get {
                return ResourceManager.GetString("deleteFilesProgressLabel3", resourceCulture);
            }
        }
        
        public static string deleteFilesProgressTitle {
            get {
                return ResourceManager.GetString("deleteFilesProgressTitle", resourceCulture);
            }
        }
        
        public static string deleteFolderContext {
            get {
                return ResourceManager.GetString("deleteFolderContext", resourceCulture);
            }
        }
        
        public static string deleteFolderHasFileLinkRestriction {
            get {
                return ResourceManager.GetString("deleteFolderHasFileLinkRestriction", resourceCulture);
            }
        }
        
        public static string deleteFolderHasFolderLinkRestriction {
            get {
                return ResourceManager.GetString("deleteFolderHasFolderLinkRestriction", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictAttached {
            get {
                return ResourceManager.GetString("deleteFolderRestrictAttached", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictCheckedout {
            get {
                return ResourceManager.GetString("deleteFolderRestrictCheckedout", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictDependants {
            get {
                return ResourceManager.GetString("deleteFolderRestrictDependants", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictFileIsLabeled {
            get {
                return ResourceManager.GetString("deleteFolderRestrictFileIsLabeled", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictionInfo {
            get {
                return ResourceManager.GetString("deleteFolderRestrictionInfo", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictionListing {
            get {
                return ResourceManager.GetString("deleteFolderRestrictionListing", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictionTitle {
            get {
                return ResourceManager.GetString("deleteFolderRestrictionTitle", resourceCulture);
            }
        }
        
        public static string deleteFolderRestrictLinked {
            get {
                return ResourceManager.GetString("deleteFolderRestrictLinked", resourceCulture);
            }
        }
        
        public static string deleteMultipleCustomEntityMessage {
            get {
                return ResourceManager.GetString("deleteMultipleCustomEntityMessage", resourceCulture);
            }
        }
        
        public static string deleteOverride {
            get {
                return ResourceManager.GetString("deleteOverride", resourceCulture);
            }
        }
        
        public static string deleteOverrideError {
            get {
                return ResourceManager.GetString("deleteOverrideError", resourceCulture);
            }
        }
        
        public static string deleteOverrideWarning {
            get {
                return ResourceManager.GetString("deleteOverrideWarning", resourceCulture);
            }
        }
        
        public static string DeleteProviderMappingsPrompt {
            get {
                return ResourceManager.GetString("DeleteProviderMappingsPrompt", resourceCulture);
            }
        }
        
        public static string deleteRestrictionFileAttachedToChangeOrder {
            get {
                return ResourceManager.GetString("deleteRestrictionFileAttachedToChangeOrder", resourceCulture);
            }
        }
        
        public static string deleteRestrictionFileAttachedToForumMessage {
            get {
                return ResourceManager.GetString("deleteRestrictionFileAttachedToForumMessage", resourceCulture);
            }
        }
        
        public static string deleteRestrictionFileControlledByCO {
            get {
                return ResourceManager.GetString("deleteRestrictionFileControlledByCO", resourceCulture);
            }
        }
        
        public static string detailStatusCombined {
            get {
                return ResourceManager.GetString("detailStatusCombined", resourceCulture);
            }
        }
        
        public static string detailStatusEffectiveSecurity {
            get {
                return ResourceManager.GetString("detailStatusEffectiveSecurity", resourceCulture);
            }
        }
        
        public static string detailStatusOB {
            get {
                return ResourceManager.GetString("detailStatusOB", resourceCulture);
            }
        }
        
        public static string detailStatusOBS {
            get {
                return ResourceManager.GetString("detailStatusOBS", resourceCulture);
            }
        }
        
        public static string detailStatusOverride {
            get {
                return ResourceManager.GetString("detailStatusOverride", resourceCulture);
            }
        }
        
        public static string detailStatusOVS {
            get {
                return ResourceManager.GetString("detailStatusOVS", resourceCulture);
            }
        }
        
        public static string detailStatusSBS {
            get {
                return ResourceManager.GetString("detailStatusSBS", resourceCulture);
            }
        }
        
        public static string directoryErrorCaption {
            get {
                return ResourceManager.GetString("directoryErrorCaption", resourceCulture);
            }
        }
        
        public static string directoryErrorMessage {
            get {
                return ResourceManager.GetString("directoryErrorMessage", resourceCulture);
            }
        }
        
        public static string DisableDuplicateSearchMessage {
            get {
                return ResourceManager.GetString("DisableDuplicateSearchMessage", resourceCulture);
            }
        }
        
        public static string DisableDuplicateSearchTitle {
            get {
                return ResourceManager.GetString("DisableDuplicateSearchTitle", resourceCulture);
            }
        }
        
        public static string displayPercentage {
            get {
                return ResourceManager.GetString("displayPercentage", resourceCulture);
            }
        }
        
        public static string Download_File {
            get {
                return ResourceManager.GetString("Download_File", resourceCulture);
            }
        }
        
        public static string downloadDestinationLabel {
            get {
                return ResourceManager.GetString("downloadDestinationLabel", resourceCulture);
            }
        }
        
        public static string downloadInProgressPleaseWait {
            get {
                return ResourceManager.GetString("downloadInProgressPleaseWait", resourceCulture);
            }
        }
        
        public static string downloadProgressReporterPercentageOnlyTitle {
            get {
                return ResourceManager.GetString("downloadProgressReporterPercentageOnlyTitle", resourceCulture);
            }
        }
        
        public static string downloadProgressReporterTitle {
            get {
                return ResourceManager.GetString("downloadProgressReporterTitle", resourceCulture);
            }
        }
        
        public static string downloadSingleFile {
            get {
                return ResourceManager.GetString("downloadSingleFile", resourceCulture);
            }
        }
        
        public static string DoYouWantToContinue {
            get {
                return ResourceManager.GetString("DoYouWantToContinue", resourceCulture);
            }
        }
        
        public static string dupConfigCloakedRestriction {
            get {
                return ResourceManager.GetString("dupConfigCloakedRestriction", resourceCulture);
            }
        }
    }
}
