namespace Connectivity.Explorer.Document {
    public partial class Resource {
        
        public static string progressReporterTotalSizeLabel {
            get {
                return ResourceManager.GetString("progressReporterTotalSizeLabel", resourceCulture);
            }
        }
        
        public static string projectExplorerGroupText {
            get {
                return ResourceManager.GetString("projectExplorerGroupText", resourceCulture);
            }
        }
        
        public static string Propagate_Appende {
            get {
                return ResourceManager.GetString("Propagate_Appende", resourceCulture);
            }
        }
        
        public static string Propagate_None {
            get {
                return ResourceManager.GetString("Propagate_None", resourceCulture);
            }
        }
        
        public static string Propagate_Replace {
            get {
                return ResourceManager.GetString("Propagate_Replace", resourceCulture);
            }
        }
        
        public static string PropagateDialog {
            get {
                return ResourceManager.GetString("PropagateDialog", resourceCulture);
            }
        }
        
        public static string PropagateDialog_Label {
            get {
                return ResourceManager.GetString("PropagateDialog_Label", resourceCulture);
            }
        }
        
        public static string PropDefValueValidation_ListOfValueError {
            get {
                return ResourceManager.GetString("PropDefValueValidation_ListOfValueError", resourceCulture);
            }
        }
        
        public static string PropDefValueValidation_MaximumConstraintError {
            get {
                return ResourceManager.GetString("PropDefValueValidation_MaximumConstraintError", resourceCulture);
            }
        }
        
        public static string PropDefValueValidation_MinimumConstraintError {
            get {
                return ResourceManager.GetString("PropDefValueValidation_MinimumConstraintError", resourceCulture);
            }
        }
        
        public static string PropDefValueValidation_NumberValueError {
            get {
                return ResourceManager.GetString("PropDefValueValidation_NumberValueError", resourceCulture);
            }
        }
        
        public static string PropDefValueValidation_TextLengthValueError {
            get {
                return ResourceManager.GetString("PropDefValueValidation_TextLengthValueError", resourceCulture);
            }
        }
        
        public static string PropertyComplianceError {
            get {
                return ResourceManager.GetString("PropertyComplianceError", resourceCulture);
            }
        }
        
        public static string PropertyComplianceNotCalculated {
            get {
                return ResourceManager.GetString("PropertyComplianceNotCalculated", resourceCulture);
            }
        }
        
        public static string PropertyCompliancePending {
            get {
                return ResourceManager.GetString("PropertyCompliancePending", resourceCulture);
            }
        }
        
        public static string PropertyDefinition_BooleanValue_No {
            get {
                return ResourceManager.GetString("PropertyDefinition_BooleanValue_No", resourceCulture);
            }
        }
        
        public static string PropertyDefinition_BooleanValue_Yes {
            get {
                return ResourceManager.GetString("PropertyDefinition_BooleanValue_Yes", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_AssociatedCategories {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_AssociatedCategories", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_AssociatedEntities {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_AssociatedEntities", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_BasicSearch {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_BasicSearch", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_CaseSensitivity {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_CaseSensitivity", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_DataType {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_DataType", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_DefaultValue {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_DefaultValue", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_DisplayName {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_DisplayName", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_IsActive {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_IsActive", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_MappingStatus {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_MappingStatus", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_Master {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_Master", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_MaximumValue {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_MaximumValue", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_MergeStatus {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_MergeStatus", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_MinimumValue {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_MinimumValue", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_PropertyName {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_PropertyName", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_PropertyType {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_PropertyType", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_State {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_State", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_State_FileOnly {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_State_FileOnly", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_SystemName {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_SystemName", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_Usage {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_Usage", resourceCulture);
            }
        }
        
        public static string PropertyDefinitionGrid_ColumnHeader_UsageCount {
            get {
                return ResourceManager.GetString("PropertyDefinitionGrid_ColumnHeader_UsageCount", resourceCulture);
            }
        }
        
        public static string propertyEditCantWriteNull {
            get {
                return ResourceManager.GetString("propertyEditCantWriteNull", resourceCulture);
            }
        }
        
        public static string propertyEditComment {
            get {
                return ResourceManager.GetString("propertyEditComment", resourceCulture);
            }
        }
        
        public static string propertyEditFailed {
            get {
                return ResourceManager.GetString("propertyEditFailed", resourceCulture);
            }
        }
        
        public static string propertyEditFileIsCheckedOut {
            get {
                return ResourceManager.GetString("propertyEditFileIsCheckedOut", resourceCulture);
            }
        }
        
        public static string propertyEditingComment {
            get {
                return ResourceManager.GetString("propertyEditingComment", resourceCulture);
            }
        }
        
        public static string PropertyEditingWizardFormText {
            get {
                return ResourceManager.GetString("PropertyEditingWizardFormText", resourceCulture);
            }
        }
        
        public static string propertyEditNoEditingAlert {
            get {
                return ResourceManager.GetString("propertyEditNoEditingAlert", resourceCulture);
            }
        }
        
        public static string propertyEditResultGridColumn1_FileName {
            get {
                return ResourceManager.GetString("propertyEditResultGridColumn1_FileName", resourceCulture);
            }
        }
        
        public static string propertyEditResultGridColumn2_Property {
            get {
                return ResourceManager.GetString("propertyEditResultGridColumn2_Property", resourceCulture);
            }
        }
        
        public static string propertyEditResultGridColumn3_Success {
            get {
                return ResourceManager.GetString("propertyEditResultGridColumn3_Success", resourceCulture);
            }
        }
        
        public static string propertyEditResultGridColumn4_Original {
            get {
                return ResourceManager.GetString("propertyEditResultGridColumn4_Original", resourceCulture);
            }
        }
        
        public static string propertyEditResultGridColumn5_New {
            get {
                return ResourceManager.GetString("propertyEditResultGridColumn5_New", resourceCulture);
            }
        }
        
        public static string propertyEditResultGridColumn6_Reason {
            get {
                return ResourceManager.GetString("propertyEditResultGridColumn6_Reason", resourceCulture);
            }
        }
        
        public static string propertyEditResultMenuGroup {
            get {
                return ResourceManager.GetString("propertyEditResultMenuGroup", resourceCulture);
            }
        }
        
        public static string propertyEditResultsCaption {
            get {
                return ResourceManager.GetString("propertyEditResultsCaption", resourceCulture);
            }
        }
        
        public static string PropertyFilter_All {
            get {
                return ResourceManager.GetString("PropertyFilter_All", resourceCulture);
            }
        }
        
        public static string PropertyFilter_File {
            get {
                return ResourceManager.GetString("PropertyFilter_File", resourceCulture);
            }
        }
        
        public static string PropertyFilter_System {
            get {
                return ResourceManager.GetString("PropertyFilter_System", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyFind_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyFind_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertyManagement_DefaultConstraintSuffix {
            get {
                return ResourceManager.GetString("PropertyManagement_DefaultConstraintSuffix", resourceCulture);
            }
        }
        
        public static string propertyMappingAllTreeNode {
            get {
                return ResourceManager.GetString("propertyMappingAllTreeNode", resourceCulture);
            }
        }
        
        public static string PropertyMappingControl_MappingTabHeader {
            get {
                return ResourceManager.GetString("PropertyMappingControl_MappingTabHeader", resourceCulture);
            }
        }
        
        public static string PropertyMappingControl_MergeTabHeader {
            get {
                return ResourceManager.GetString("PropertyMappingControl_MergeTabHeader", resourceCulture);
            }
        }
        
        public static string PropertyMappingDialog_MappedProperties {
            get {
                return ResourceManager.GetString("PropertyMappingDialog_MappedProperties", resourceCulture);
            }
        }
        
        public static string PropertyMappingDialog_MergedProperties {
            get {
                return ResourceManager.GetString("PropertyMappingDialog_MergedProperties", resourceCulture);
            }
        }
        
        public static string PropertyMappingDialog_PropertyName {
            get {
                return ResourceManager.GetString("PropertyMappingDialog_PropertyName", resourceCulture);
            }
        }
        
        public static string PropertyMappingDialogTitle_MapProperty {
            get {
                return ResourceManager.GetString("PropertyMappingDialogTitle_MapProperty", resourceCulture);
            }
        }
        
        public static string PropertyMappingDialogTitle_MergeProperties {
            get {
                return ResourceManager.GetString("PropertyMappingDialogTitle_MergeProperties", resourceCulture);
            }
        }
        
        public static string propertyMappingMissingEntityClass {
            get {
                return ResourceManager.GetString("propertyMappingMissingEntityClass", resourceCulture);
            }
        }
        
        public static string propertyMappingMissingProvider {
            get {
                return ResourceManager.GetString("propertyMappingMissingProvider", resourceCulture);
            }
        }
        
        public static string propertyMappingMissingSource {
            get {
                return ResourceManager.GetString("propertyMappingMissingSource", resourceCulture);
            }
        }
        
        public static string PropertyNonCompliantFormat {
            get {
                return ResourceManager.GetString("PropertyNonCompliantFormat", resourceCulture);
            }
        }
        
        public static string PropertyNonCompliantWriteBack {
            get {
                return ResourceManager.GetString("PropertyNonCompliantWriteBack", resourceCulture);
            }
        }
        
        public static string PropertyNonCompliantWriteBackAndFormat {
            get {
                return ResourceManager.GetString("PropertyNonCompliantWriteBackAndFormat", resourceCulture);
            }
        }
        
        public static string PropertyPanelTitle {
            get {
                return ResourceManager.GetString("PropertyPanelTitle", resourceCulture);
            }
        }
        
        public static string propertyPinnedName {
            get {
                return ResourceManager.GetString("propertyPinnedName", resourceCulture);
            }
        }
        
        public static string PropertyPolicyHasViolation_Error {
            get {
                return ResourceManager.GetString("PropertyPolicyHasViolation_Error", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyReplace_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyReplace_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertySecurity_EffectiveAccessText {
            get {
                return ResourceManager.GetString("PropertySecurity_EffectiveAccessText", resourceCulture);
            }
        }
        
        public static string PropertySecurity_ObjectBasedText {
            get {
                return ResourceManager.GetString("PropertySecurity_ObjectBasedText", resourceCulture);
            }
        }
        
        public static string PropertySecurity_PermissionColText {
            get {
                return ResourceManager.GetString("PropertySecurity_PermissionColText", resourceCulture);
            }
        }
        
        public static string PropertySecurity_RoleBasedText {
            get {
                return ResourceManager.GetString("PropertySecurity_RoleBasedText", resourceCulture);
            }
        }
        
        public static string PropertySecurity_RoleText {
            get {
                return ResourceManager.GetString("PropertySecurity_RoleText", resourceCulture);
            }
        }
        
        public static string PropertySecurity_StateBasedText {
            get {
                return ResourceManager.GetString("PropertySecurity_StateBasedText", resourceCulture);
            }
        }
        
        public static string PropertySecurity_UserNameColText {
            get {
                return ResourceManager.GetString("PropertySecurity_UserNameColText", resourceCulture);
            }
        }
        
        public static string PropertyTypeFile {
            get {
                return ResourceManager.GetString("PropertyTypeFile", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyTypeFile_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyTypeFile_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyTypeGeneral_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyTypeGeneral_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyTypeGeneral_32 {
            get {
                object obj = ResourceManager.GetObject("PropertyTypeGeneral_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertyTypeMerged {
            get {
                return ResourceManager.GetString("PropertyTypeMerged", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyTypeMerged_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyTypeMerged_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertyTypeSystem {
            get {
                return ResourceManager.GetString("PropertyTypeSystem", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyTypeSystem_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyTypeSystem_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertyTypeUserDefined {
            get {
                return ResourceManager.GetString("PropertyTypeUserDefined", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap PropertyTypeUserDefined_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyTypeUserDefined_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string propertyVaultPathName {
            get {
                return ResourceManager.GetString("propertyVaultPathName", resourceCulture);
            }
        }
        
        public static string propertyVisualizationFileOutOfDate {
            get {
                return ResourceManager.GetString("propertyVisualizationFileOutOfDate", resourceCulture);
            }
        }
        
        public static string propertyVisualizationNotSynchronized {
            get {
                return ResourceManager.GetString("propertyVisualizationNotSynchronized", resourceCulture);
            }
        }
        
        public static string propFileStatusCtrlClickMessage {
            get {
                return ResourceManager.GetString("propFileStatusCtrlClickMessage", resourceCulture);
            }
        }
        
        public static string propStateUsed {
            get {
                return ResourceManager.GetString("propStateUsed", resourceCulture);
            }
        }
        
        public static string propStateVoided {
            get {
                return ResourceManager.GetString("propStateVoided", resourceCulture);
            }
        }
        
        public static string ProviderFilesFilterLabel {
            get {
                return ResourceManager.GetString("ProviderFilesFilterLabel", resourceCulture);
            }
        }
        
        public static string publishFolderLocationDoesNotExist {
            get {
                return ResourceManager.GetString("publishFolderLocationDoesNotExist", resourceCulture);
            }
        }
        
        public static string PublishOptionResetQuestion {
            get {
                return ResourceManager.GetString("PublishOptionResetQuestion", resourceCulture);
            }
        }
        
        public static string PublishOptionsTitle {
            get {
                return ResourceManager.GetString("PublishOptionsTitle", resourceCulture);
            }
        }
        
        public static string PurgeAddChildrenText {
            get {
                return ResourceManager.GetString("PurgeAddChildrenText", resourceCulture);
            }
        }
        
        public static string purgeAddFilesTitle {
            get {
                return ResourceManager.GetString("purgeAddFilesTitle", resourceCulture);
            }
        }
        
        public static string PurgeAddParentsText {
            get {
                return ResourceManager.GetString("PurgeAddParentsText", resourceCulture);
            }
        }
        
        public static string purgeDependentFile {
            get {
                return ResourceManager.GetString("purgeDependentFile", resourceCulture);
            }
        }
        
        public static string PurgeDisabled {
            get {
                return ResourceManager.GetString("PurgeDisabled", resourceCulture);
            }
        }
        
        public static string PurgeFolderMessage {
            get {
                return ResourceManager.GetString("PurgeFolderMessage", resourceCulture);
            }
        }
        
        public static string PurgeFolderTitle {
            get {
                return ResourceManager.GetString("PurgeFolderTitle", resourceCulture);
            }
        }
        
        public static string purgeHelpKey {
            get {
                return ResourceManager.GetString("purgeHelpKey", resourceCulture);
            }
        }
        
        public static string purgeNothingToPurgeMsg {
            get {
                return ResourceManager.GetString("purgeNothingToPurgeMsg", resourceCulture);
            }
        }
        
        public static string purgeNothingToPurgeTitle {
            get {
                return ResourceManager.GetString("purgeNothingToPurgeTitle", resourceCulture);
            }
        }
        
        public static string purgeReasonNoVersionsCanBePurged {
            get {
                return ResourceManager.GetString("purgeReasonNoVersionsCanBePurged", resourceCulture);
            }
        }
        
        public static string purgeReasonUnknown {
            get {
                return ResourceManager.GetString("purgeReasonUnknown", resourceCulture);
            }
        }
        
        public static string purgeReasonVersionCannotBePurged {
            get {
                return ResourceManager.GetString("purgeReasonVersionCannotBePurged", resourceCulture);
            }
        }
        
        public static string purgeReportLineForFailure {
            get {
                return ResourceManager.GetString("purgeReportLineForFailure", resourceCulture);
            }
        }
        
        public static string purgeReportLineForSuccess {
            get {
                return ResourceManager.GetString("purgeReportLineForSuccess", resourceCulture);
            }
        }
        
        public static string purgeRestrictionFileLinkedItem {
            get {
                return ResourceManager.GetString("purgeRestrictionFileLinkedItem", resourceCulture);
            }
        }
        
        public static string purgeRestrictionInfo {
            get {
                return ResourceManager.GetString("purgeRestrictionInfo", resourceCulture);
            }
        }
        
        public static string purgeRestrictionInfoComplex {
            get {
                return ResourceManager.GetString("purgeRestrictionInfoComplex", resourceCulture);
            }
        }
        
        public static string purgeRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("purgeRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string purgeRestrictionLabels {
            get {
                return ResourceManager.GetString("purgeRestrictionLabels", resourceCulture);
            }
        }
        
        public static string purgeRestrictionListing {
            get {
                return ResourceManager.GetString("purgeRestrictionListing", resourceCulture);
            }
        }
        
        public static string purgeRestrictionQuestion {
            get {
                return ResourceManager.GetString("purgeRestrictionQuestion", resourceCulture);
            }
        }
        
        public static string purgeRestrictionTitle {
            get {
                return ResourceManager.GetString("purgeRestrictionTitle", resourceCulture);
            }
        }
        
        public static string purgeRestrictionWarning {
            get {
                return ResourceManager.GetString("purgeRestrictionWarning", resourceCulture);
            }
        }
        
        public static string purgeVersionsConcatenation {
            get {
                return ResourceManager.GetString("purgeVersionsConcatenation", resourceCulture);
            }
        }
        
        public static string purgeWizardFinishButtonLabel {
            get {
                return ResourceManager.GetString("purgeWizardFinishButtonLabel", resourceCulture);
            }
        }
        
        public static string purgeWizardSpecifyFiles {
            get {
                return ResourceManager.GetString("purgeWizardSpecifyFiles", resourceCulture);
            }
        }
        
        public static string purgeWizardSpecifyRestrictedFileVersions {
            get {
                return ResourceManager.GetString("purgeWizardSpecifyRestrictedFileVersions", resourceCulture);
            }
        }
        
        public static string purgeWizardSpecifyVersions {
            get {
                return ResourceManager.GetString("purgeWizardSpecifyVersions", resourceCulture);
            }
        }
        
        public static string purgeWizardSpecifyViewResults {
            get {
                return ResourceManager.GetString("purgeWizardSpecifyViewResults", resourceCulture);
            }
        }
        
        public static string purgeWizardTitle {
            get {
                return ResourceManager.GetString("purgeWizardTitle", resourceCulture);
            }
        }
        
        public static string QueueUpdateRestrictionInfo {
            get {
                return ResourceManager.GetString("QueueUpdateRestrictionInfo", resourceCulture);
            }
        }
        
        public static string QueueUpdateRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("QueueUpdateRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string QueueUpdateRestrictionListing {
            get {
                return ResourceManager.GetString("QueueUpdateRestrictionListing", resourceCulture);
            }
        }
        
        public static string QueueUpdateRestrictionTitle {
            get {
                return ResourceManager.GetString("QueueUpdateRestrictionTitle", resourceCulture);
            }
        }
        
        public static string QueueUpdateRestrictionWarning {
            get {
                return ResourceManager.GetString("QueueUpdateRestrictionWarning", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap ReadFromArrow_16 {
            get {
                object obj = ResourceManager.GetObject("ReadFromArrow_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReadsFrom {
            get {
                return ResourceManager.GetString("ReadsFrom", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap Refresh_button {
            get {
                object obj = ResourceManager.GetObject("Refresh_button", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RelationshipGridDisplayText_DuringGatherData {
            get {
                return ResourceManager.GetString("RelationshipGridDisplayText_DuringGatherData", resourceCulture);
            }
        }
        
        public static string RelationshipGridDisplayText_DuringPopulateView {
            get {
                return ResourceManager.GetString("RelationshipGridDisplayText_DuringPopulateView", resourceCulture);
            }
        }
        
        public static string relationshipSettingsTitle {
            get {
                return ResourceManager.GetString("relationshipSettingsTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap Released_16 {
            get {
                object obj = ResourceManager.GetObject("Released_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReleasedBiasedOption {
            get {
                return ResourceManager.GetString("ReleasedBiasedOption", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap Remove_16 {
            get {
                object obj = ResourceManager.GetObject("Remove_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string removeFileLink {
            get {
                return ResourceManager.GetString("removeFileLink", resourceCulture);
            }
        }
        
        ///<summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        ///</summary>
        public static System.Drawing.Bitmap RemoveFiles_16 {
            get {
                object obj = ResourceManager.GetObject("RemoveFiles_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string removePropertyGroupPrompt {
            get {
                return ResourceManager.GetString("removePropertyGroupPrompt", resourceCulture);
            }
        }
        
        public static string removePropertyGroupPromptTitle {
            get {
                return ResourceManager.GetString("removePropertyGroupPromptTitle", resourceCulture);
            }
        }
        
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        public static string renameAcquireFilesBarLabel {
            get {
                return ResourceManager.GetString("renameAcquireFilesBarLabel", resourceCulture);
            }
        }
        
        public static string renameAcquireFilesBarLabel3 {
            get {
                return ResourceManager.GetString("renameAcquireFilesBarLabel3", resourceCulture);
            }
        }
        
        public static string renameAcquireFilesBarTitle {
            get {
                return ResourceManager.GetString("renameAcquireFilesBarTitle", resourceCulture);
            }
        }
        
        public static string renameAcquireFilesBarTotalSizeLabel {
            get {
                return ResourceManager.GetString("renameAcquireFilesBarTotalSizeLabel", resourceCulture);
            }
        }
        
        public static string renameAlreadyExistInVault {
            get {
                return ResourceManager.GetString("renameAlreadyExistInVault", resourceCulture);
            }
        }
        
        public static string renameCannotChangeFileExtension {
            get {
                return ResourceManager.GetString("renameCannotChangeFileExtension", resourceCulture);
            }
        }
        
        public static string renameCheckoutStatusError {
            get {
                return ResourceManager.GetString("renameCheckoutStatusError", resourceCulture);
            }
        }
        
        public static string RenameColFullOldNameCaption {
            get {
                return ResourceManager.GetString("RenameColFullOldNameCaption", resourceCulture);
            }
        }
        
        public static string RenameColNewNameCaption {
            get {
                return ResourceManager.GetString("RenameColNewNameCaption", resourceCulture);
            }
        }
        
        public static string RenameColNumberingSchemeCaption {
            get {
                return ResourceManager.GetString("RenameColNumberingSchemeCaption", resourceCulture);
            }
        }
        
        public static string RenameColUpdatePartNumberCaption {
            get {
                return ResourceManager.GetString("RenameColUpdatePartNumberCaption", resourceCulture);
            }
        }
        
        public static string renameComment {
            get {
                return ResourceManager.GetString("renameComment", resourceCulture);
            }
        }
        
        public static string renameContainsIllegalCharacters {
            get {
                return ResourceManager.GetString("renameContainsIllegalCharacters", resourceCulture);
            }
        }
        
        public static string renameCustomEntityTitle {
            get {
                return ResourceManager.GetString("renameCustomEntityTitle", resourceCulture);
            }
        }
        
        public static string renameDefaultNamePrefix {
            get {
                return ResourceManager.GetString("renameDefaultNamePrefix", resourceCulture);
            }
        }
        
        public static string renameDuplicateFilenameRestrictionReasonPrefix {
            get {
                return ResourceManager.GetString("renameDuplicateFilenameRestrictionReasonPrefix", resourceCulture);
            }
        }
        
        public static string renameError {
            get {
                return ResourceManager.GetString("renameError", resourceCulture);
            }
        }
        
        public static string renameErrorGettingFiles {
            get {
                return ResourceManager.GetString("renameErrorGettingFiles", resourceCulture);
            }
        }
        
        public static string renameErrorNoExtensionHandler {
            get {
                return ResourceManager.GetString("renameErrorNoExtensionHandler", resourceCulture);
            }
        }
        
        public static string renameFileDoesNotExist {
            get {
                return ResourceManager.GetString("renameFileDoesNotExist", resourceCulture);
            }
        }
        
        public static string renameFileIsCheckedOut {
            get {
                return ResourceManager.GetString("renameFileIsCheckedOut", resourceCulture);
            }
        }
        
        public static string renameFilenameError {
            get {
                return ResourceManager.GetString("renameFilenameError", resourceCulture);
            }
        }
        
        public static string renameFileParentRestriction {
            get {
                return ResourceManager.GetString("renameFileParentRestriction", resourceCulture);
            }
        }
        
        public static string renameFileRestrictionInfo {
            get {
                return ResourceManager.GetString("renameFileRestrictionInfo", resourceCulture);
            }
        }
        
        public static string renameFileRestrictionInfoPlural {
            get {
                return ResourceManager.GetString("renameFileRestrictionInfoPlural", resourceCulture);
            }
        }
        
        public static string renameFileRestrictionListing {
            get {
                return ResourceManager.GetString("renameFileRestrictionListing", resourceCulture);
            }
        }
        
        public static string renameFileRestrictionTitle {
            get {
                return ResourceManager.GetString("renameFileRestrictionTitle", resourceCulture);
            }
        }
        
        public static string renameFileRestrictionTitlePlural {
            get {
                return ResourceManager.GetString("renameFileRestrictionTitlePlural", resourceCulture);
            }
        }
        
        public static string renameFileRestrictionWarning {
            get {
                return ResourceManager.GetString("renameFileRestrictionWarning", resourceCulture);
            }
        }
        
        public static string renameFileWarningInfo {
            get {
                return ResourceManager.GetString("renameFileWarningInfo", resourceCulture);
            }
        }
        
        public static string renameFileWarningInfoPlural {
            get {
                return ResourceManager.GetString("renameFileWarningInfoPlural", resourceCulture);
            }
        }
        
        public static string renameFileWarningListing {
            get {
                return ResourceManager.GetString("renameFileWarningListing", resourceCulture);
            }
        }
        
        public static string renameFileWarningQuestion {
            get {
                return ResourceManager.GetString("renameFileWarningQuestion", resourceCulture);
            }
        }
        
        public static string renameFileWarningTitle {
            get {
                return ResourceManager.GetString("renameFileWarningTitle", resourceCulture);
            }
        }
        
        public static string renameFinishButtonLabel {
            get {
                return ResourceManager.GetString("renameFinishButtonLabel", resourceCulture);
            }
        }
        
        public static string RenameFolder {
            get {
                return ResourceManager.GetString("RenameFolder", resourceCulture);
            }
        }
        
        public static string renameFolderAlreadyExistInVault {
            get {
                return ResourceManager.GetString("renameFolderAlreadyExistInVault", resourceCulture);
            }
        }
        
        public static string renameFolderComment {
            get {
                return ResourceManager.GetString("renameFolderComment", resourceCulture);
            }
        }
        
        public static string renameFolderContainsIllegalCharacters {
            get {
                return ResourceManager.GetString("renameFolderContainsIllegalCharacters", resourceCulture);
            }
        }
        
        public static string RenameFolderProgressText {
            get {
                return ResourceManager.GetString("RenameFolderProgressText", resourceCulture);
            }
        }
        
        public static string RenameFolderProgressTitle {
            get {
                return ResourceManager.GetString("RenameFolderProgressTitle", resourceCulture);
            }
        }
    }
}
