namespace Connectivity.Explorer.Document
{
    public partial class Resource
    {
        public static string statusBarCopy { get { return ResourceManager.GetString("statusBarCopy", resourceCulture); } }

        public static string statusBarExclude { get { return ResourceManager.GetString("statusBarExclude", resourceCulture); } }

        public static string statusBarIgnoreParentReplace { get { return ResourceManager.GetString("statusBarIgnoreParentReplace", resourceCulture); } }

        public static string statusbarPane1File { get { return ResourceManager.GetString("statusbarPane1File", resourceCulture); } }

        public static string statusbarPane1Files { get { return ResourceManager.GetString("statusbarPane1Files", resourceCulture); } }

        public static string statusBarReplace { get { return ResourceManager.GetString("statusBarReplace", resourceCulture); } }

        public static string statusBarReplaced { get { return ResourceManager.GetString("statusBarReplaced", resourceCulture); } }

        public static string statusBarReuse { get { return ResourceManager.GetString("statusBarReuse", resourceCulture); } }

        public static string statusBarReuseCOI { get { return ResourceManager.GetString("statusBarReuseCOI", resourceCulture); } }

        public static string statusBarReuseOriginal { get { return ResourceManager.GetString("statusBarReuseOriginal", resourceCulture); } }

        public static string subfolderDSConfigurationRestrictionInfo { get { return ResourceManager.GetString("subfolderDSConfigurationRestrictionInfo", resourceCulture); } }

        public static string subfolderDSConfigurationRestrictionListings { get { return ResourceManager.GetString("subfolderDSConfigurationRestrictionListings", resourceCulture); } }

        public static string subfolderDSConfigurationRestrictionTitle { get { return ResourceManager.GetString("subfolderDSConfigurationRestrictionTitle", resourceCulture); } }

        public static string subfolderUniqueFileNamConfigurationRestrictionListings { get { return ResourceManager.GetString("subfolderUniqueFileNamConfigurationRestrictionListings", resourceCulture); } }

        public static string subfolderUniqueFileNameConfigurationRestrictionInfo { get { return ResourceManager.GetString("subfolderUniqueFileNameConfigurationRestrictionInfo", resourceCulture); } }

        public static string suspensionPointString { get { return ResourceManager.GetString("suspensionPointString", resourceCulture); } }

        public static string syncPropertiesFileUpdate1 { get { return ResourceManager.GetString("syncPropertiesFileUpdate1", resourceCulture); } }

        public static string syncPropertiesProgressCaption { get { return ResourceManager.GetString("syncPropertiesProgressCaption", resourceCulture); } }

        public static string syncPropetiesResultsCaption { get { return ResourceManager.GetString("syncPropetiesResultsCaption", resourceCulture); } }

        public static string syncTitle { get { return ResourceManager.GetString("syncTitle", resourceCulture); } }

        public static string systemSource { get { return ResourceManager.GetString("systemSource", resourceCulture); } }

        public static string tabPageCreateErrorMessage { get { return ResourceManager.GetString("tabPageCreateErrorMessage", resourceCulture); } }

        public static string tabPageErrorLabel { get { return ResourceManager.GetString("tabPageErrorLabel", resourceCulture); } }

        public static string targetLocationFocus { get { return ResourceManager.GetString("targetLocationFocus", resourceCulture); } }

        public static string Test { get { return ResourceManager.GetString("Test", resourceCulture); } }

        public static string textBoxHintText { get { return ResourceManager.GetString("textBoxHintText", resourceCulture); } }

        public static string tipVersionLabel { get { return ResourceManager.GetString("tipVersionLabel", resourceCulture); } }

        public static string toGetKeyword { get { return ResourceManager.GetString("toGetKeyword", resourceCulture); } }

        public static string toolTipCannotChangeCOI { get { return ResourceManager.GetString("toolTipCannotChangeCOI", resourceCulture); } }

        public static string toolTipCurrentProject { get { return ResourceManager.GetString("toolTipCurrentProject", resourceCulture); } }

        public static string toolTipNoActions { get { return ResourceManager.GetString("toolTipNoActions", resourceCulture); } }

        public static string toolTipOtherActions1 { get { return ResourceManager.GetString("toolTipOtherActions1", resourceCulture); } }

        public static string toolTipOtherActions2 { get { return ResourceManager.GetString("toolTipOtherActions2", resourceCulture); } }

        public static string toolTipOtherActions3 { get { return ResourceManager.GetString("toolTipOtherActions3", resourceCulture); } }

        public static string toolTipOtherActions4 { get { return ResourceManager.GetString("toolTipOtherActions4", resourceCulture); } }

        public static string toolTipProjectReuse { get { return ResourceManager.GetString("toolTipProjectReuse", resourceCulture); } }

        public static string totalLabels { get { return ResourceManager.GetString("totalLabels", resourceCulture); } }

        public static string trackFileStatusOffWarning { get { return ResourceManager.GetString("trackFileStatusOffWarning", resourceCulture); } }

        public static string trackFileStatusOnWarning { get { return ResourceManager.GetString("trackFileStatusOnWarning", resourceCulture); } }

        public static string trackFileStatusOnWarningTitle { get { return ResourceManager.GetString("trackFileStatusOnWarningTitle", resourceCulture); } }

        public static string trackFileStatusWarningTitle { get { return ResourceManager.GetString("trackFileStatusWarningTitle", resourceCulture); } }

        public static global::System.Drawing.Bitmap Trash_settings_16 { get { object obj = ResourceManager.GetObject("Trash_settings_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap Trash_settings_32 { get { object obj = ResourceManager.GetObject("Trash_settings_32", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static string TrashBinColumn_DateDeleted { get { return ResourceManager.GetString("TrashBinColumn_DateDeleted", resourceCulture); } }

        public static string TrashBinColumn_DeletedBy { get { return ResourceManager.GetString("TrashBinColumn_DeletedBy", resourceCulture); } }

        public static string TrashBinDisabled_DeleteUnavailable_Message { get { return ResourceManager.GetString("TrashBinDisabled_DeleteUnavailable_Message", resourceCulture); } }

        public static string TrashBinDisabled_DeleteUnavailable_Title { get { return ResourceManager.GetString("TrashBinDisabled_DeleteUnavailable_Title", resourceCulture); } }

        public static string TrashBinDisabled_RestoreUnavailable_Message { get { return ResourceManager.GetString("TrashBinDisabled_RestoreUnavailable_Message", resourceCulture); } }

        public static string TrashBinDisabled_RestoreUnavailable_Title { get { return ResourceManager.GetString("TrashBinDisabled_RestoreUnavailable_Title", resourceCulture); } }

        public static string TrashBinDisableWarningDLG_Message { get { return ResourceManager.GetString("TrashBinDisableWarningDLG_Message", resourceCulture); } }

        public static string TrashBinDisableWarningDLG_Title { get { return ResourceManager.GetString("TrashBinDisableWarningDLG_Title", resourceCulture); } }

        public static string TrashBinEmptyConfirmMessage { get { return ResourceManager.GetString("TrashBinEmptyConfirmMessage", resourceCulture); } }

        public static string TrashBinEmptyConfirmTitle { get { return ResourceManager.GetString("TrashBinEmptyConfirmTitle", resourceCulture); } }

        public static string TrashBinEmptyProgressMessage { get { return ResourceManager.GetString("TrashBinEmptyProgressMessage", resourceCulture); } }

        public static string TrashBinEmptyProgressMessage2 { get { return ResourceManager.GetString("TrashBinEmptyProgressMessage2", resourceCulture); } }

        public static string TrashBinEmptyProgressMessage3 { get { return ResourceManager.GetString("TrashBinEmptyProgressMessage3", resourceCulture); } }

        public static string TrashBinEmptyProgressTitle { get { return ResourceManager.GetString("TrashBinEmptyProgressTitle", resourceCulture); } }

        public static string TrashBinEmptyText { get { return ResourceManager.GetString("TrashBinEmptyText", resourceCulture); } }

        public static string TrashBinPermanentlyDeleteHint { get { return ResourceManager.GetString("TrashBinPermanentlyDeleteHint", resourceCulture); } }

        public static string TrashBinPermanentlyDeleteText { get { return ResourceManager.GetString("TrashBinPermanentlyDeleteText", resourceCulture); } }

        public static string TrashBinRestoreFileText { get { return ResourceManager.GetString("TrashBinRestoreFileText", resourceCulture); } }

        public static string TrashBinRestoreFolderText { get { return ResourceManager.GetString("TrashBinRestoreFolderText", resourceCulture); } }

        public static string TrashBinRestoreFolderWithContentText { get { return ResourceManager.GetString("TrashBinRestoreFolderWithContentText", resourceCulture); } }

        public static string TrashBinRestoreGroupText { get { return ResourceManager.GetString("TrashBinRestoreGroupText", resourceCulture); } }

        public static string TrashBinViewAllText { get { return ResourceManager.GetString("TrashBinViewAllText", resourceCulture); } }

        public static string TrashBinViewCurrentFolderText { get { return ResourceManager.GetString("TrashBinViewCurrentFolderText", resourceCulture); } }

        public static string TrashBinViewGroupText { get { return ResourceManager.GetString("TrashBinViewGroupText", resourceCulture); } }

        public static string trashedConfirmDialogTitle { get { return ResourceManager.GetString("trashedConfirmDialogTitle", resourceCulture); } }

        public static string trashedConfirmMessageFile { get { return ResourceManager.GetString("trashedConfirmMessageFile", resourceCulture); } }

        public static string trashedConfirmMessageFiles { get { return ResourceManager.GetString("trashedConfirmMessageFiles", resourceCulture); } }

        public static string trashedConfirmMessageFolder { get { return ResourceManager.GetString("trashedConfirmMessageFolder", resourceCulture); } }

        public static string UDPEditor_PolicyChangeWarning_Message { get { return ResourceManager.GetString("UDPEditor_PolicyChangeWarning_Message", resourceCulture); } }

        public static string unableToCreateTempDirTitle { get { return ResourceManager.GetString("unableToCreateTempDirTitle", resourceCulture); } }

        public static string undocheckoutBarLabel { get { return ResourceManager.GetString("undocheckoutBarLabel", resourceCulture); } }

        public static string undocheckoutBarLabel3 { get { return ResourceManager.GetString("undocheckoutBarLabel3", resourceCulture); } }

        public static string undocheckoutBarTitle { get { return ResourceManager.GetString("undocheckoutBarTitle", resourceCulture); } }

        public static string undoCheckOutDialogTitle { get { return ResourceManager.GetString("undoCheckOutDialogTitle", resourceCulture); } }

        public static string undoCheckOutEntireFolderTitle { get { return ResourceManager.GetString("undoCheckOutEntireFolderTitle", resourceCulture); } }

        public static string undoCheckOutErrorDlgTitle { get { return ResourceManager.GetString("undoCheckOutErrorDlgTitle", resourceCulture); } }

        public static string undoCheckOutInitError { get { return ResourceManager.GetString("undoCheckOutInitError", resourceCulture); } }

        public static string undoCheckOutNoFileTitle { get { return ResourceManager.GetString("undoCheckOutNoFileTitle", resourceCulture); } }

        public static string undoCheckOutNoFileToUndo { get { return ResourceManager.GetString("undoCheckOutNoFileToUndo", resourceCulture); } }

        public static string undoCheckOutNoItemsSelectedError { get { return ResourceManager.GetString("undoCheckOutNoItemsSelectedError", resourceCulture); } }

        public static string undocheckoutProgressBarTotalSizeLabel { get { return ResourceManager.GetString("undocheckoutProgressBarTotalSizeLabel", resourceCulture); } }

        public static string undoCheckoutRestrictionInfo { get { return ResourceManager.GetString("undoCheckoutRestrictionInfo", resourceCulture); } }

        public static string undoCheckoutRestrictionInfoPlural { get { return ResourceManager.GetString("undoCheckoutRestrictionInfoPlural", resourceCulture); } }

        public static string undoCheckoutRestrictionListing { get { return ResourceManager.GetString("undoCheckoutRestrictionListing", resourceCulture); } }

        public static string undoCheckoutRestrictionTitle { get { return ResourceManager.GetString("undoCheckoutRestrictionTitle", resourceCulture); } }

        public static string undoCheckoutRestrictionTitlePlural { get { return ResourceManager.GetString("undoCheckoutRestrictionTitlePlural", resourceCulture); } }

        public static string undoCheckoutRestrictionWarning { get { return ResourceManager.GetString("undoCheckoutRestrictionWarning", resourceCulture); } }

        public static string undoIssueRestrictionInfo { get { return ResourceManager.GetString("undoIssueRestrictionInfo", resourceCulture); } }

        public static string undoIssueRestrictionInfoPlural { get { return ResourceManager.GetString("undoIssueRestrictionInfoPlural", resourceCulture); } }

        public static string undoIssueRestrictionListing { get { return ResourceManager.GetString("undoIssueRestrictionListing", resourceCulture); } }

        public static string undoIssueRestrictionTitle { get { return ResourceManager.GetString("undoIssueRestrictionTitle", resourceCulture); } }

        public static string undoIssueRestrictionTitlePlural { get { return ResourceManager.GetString("undoIssueRestrictionTitlePlural", resourceCulture); } }

        public static string undoIssueWasCheckedOutOnAnotherMachine { get { return ResourceManager.GetString("undoIssueWasCheckedOutOnAnotherMachine", resourceCulture); } }

        public static string unexpectedViewerError { get { return ResourceManager.GetString("unexpectedViewerError", resourceCulture); } }

        public static string UpdateFileReferenceDialogTitle { get { return ResourceManager.GetString("UpdateFileReferenceDialogTitle", resourceCulture); } }

        public static string UpdateFileReferenceSuccessMessage { get { return ResourceManager.GetString("UpdateFileReferenceSuccessMessage", resourceCulture); } }

        public static string updateReferencesParentCheckedOut { get { return ResourceManager.GetString("updateReferencesParentCheckedOut", resourceCulture); } }

        public static string UpdateReferenceUnknownError { get { return ResourceManager.GetString("UpdateReferenceUnknownError", resourceCulture); } }

        public static string updateViewAddGeneratedFailure { get { return ResourceManager.GetString("updateViewAddGeneratedFailure", resourceCulture); } }

        public static string updateViewAddPreviousFailure { get { return ResourceManager.GetString("updateViewAddPreviousFailure", resourceCulture); } }

        public static string updateViewAttachFileFailure { get { return ResourceManager.GetString("updateViewAttachFileFailure", resourceCulture); } }

        public static string updateViewBtnTooltip { get { return ResourceManager.GetString("updateViewBtnTooltip", resourceCulture); } }

        public static string UpdateViewComment { get { return ResourceManager.GetString("UpdateViewComment", resourceCulture); } }

        public static string updateViewError { get { return ResourceManager.GetString("updateViewError", resourceCulture); } }

        public static string UpdateViewErrorForDependency { get { return ResourceManager.GetString("UpdateViewErrorForDependency", resourceCulture); } }

        public static string UpdateViewErrorTitle { get { return ResourceManager.GetString("UpdateViewErrorTitle", resourceCulture); } }

        public static string updateViewFileExistsError { get { return ResourceManager.GetString("updateViewFileExistsError", resourceCulture); } }

        public static string updateViewFileNotUploadedFailure { get { return ResourceManager.GetString("updateViewFileNotUploadedFailure", resourceCulture); } }

        public static string UpdateViewProgressText { get { return ResourceManager.GetString("UpdateViewProgressText", resourceCulture); } }

        public static string UpdateViewProgressTitle { get { return ResourceManager.GetString("UpdateViewProgressTitle", resourceCulture); } }

        public static string UpdateViewRestrictionInfo { get { return ResourceManager.GetString("UpdateViewRestrictionInfo", resourceCulture); } }

        public static string UpdateViewRestrictionInfoPlural { get { return ResourceManager.GetString("UpdateViewRestrictionInfoPlural", resourceCulture); } }

        public static string UpdateViewRestrictionListing { get { return ResourceManager.GetString("UpdateViewRestrictionListing", resourceCulture); } }

        public static string UpdateViewRestrictionTitle { get { return ResourceManager.GetString("UpdateViewRestrictionTitle", resourceCulture); } }

        public static string UpdateViewRestrictionWarning { get { return ResourceManager.GetString("UpdateViewRestrictionWarning", resourceCulture); } }

        public static string UpdatingPublishOptionsFailed { get { return ResourceManager.GetString("UpdatingPublishOptionsFailed", resourceCulture); } }

        public static string uploadProgressBarLabel { get { return ResourceManager.GetString("uploadProgressBarLabel", resourceCulture); } }

        public static string uploadProgressBarLabel3 { get { return ResourceManager.GetString("uploadProgressBarLabel3", resourceCulture); } }

        public static string uploadProgressBarTitle { get { return ResourceManager.GetString("uploadProgressBarTitle", resourceCulture); } }

        public static string UserAndGroupControlEmptyGridMessage { get { return ResourceManager.GetString("UserAndGroupControlEmptyGridMessage", resourceCulture); } }

        public static string UserEffectiveControlEmptyGridMessage { get { return ResourceManager.GetString("UserEffectiveControlEmptyGridMessage", resourceCulture); } }

        public static global::System.Drawing.Bitmap UsesView_16 { get { object obj = ResourceManager.GetObject("UsesView_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static string ValidNoneMembers_Override { get { return ResourceManager.GetString("ValidNoneMembers_Override", resourceCulture); } }

        public static string ValidNoneMembers_Transition { get { return ResourceManager.GetString("ValidNoneMembers_Transition", resourceCulture); } }

        public static global::System.Drawing.Bitmap Vault_Setting { get { object obj = ResourceManager.GetObject("Vault_Setting", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutCurrent_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutCurrent_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutCurrent_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutCurrent_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutIndeterminate_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutIndeterminate_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutMissing_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutMissing_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutMissing_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutMissing_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutNew_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutNew_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutNew_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutNew_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutOld_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutOld_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusCheckedOutOld_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusCheckedOutOld_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedCurrent_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedCurrent_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedCurrent_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedCurrent_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedMissing_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedMissing_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedMissing_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedMissing_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedNew_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedNew_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedNew_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedNew_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedOld_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedOld_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusLockedOld_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusLockedOld_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutCurrent_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutCurrent_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutCurrent_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutCurrent_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutIndeterminate_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutIndeterminate_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutMissing_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutMissing_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutMissing_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutMissing_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutNew_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutNew_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutNew_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutNew_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutOld_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutOld_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusMyCheckOutOld_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusMyCheckOutOld_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutCurrent_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutCurrent_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutCurrent_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutCurrent_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutIndeterminate_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutIndeterminate_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutMissing_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutMissing_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutMissing_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutMissing_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutNew_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutNew_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutNew_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutNew_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutOld_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutOld_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap VaultStatusNotCheckedOutOld_Bigger_16 { get { object obj = ResourceManager.GetObject("VaultStatusNotCheckedOutOld_Bigger_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static string VaultClientDistributedConfigsPromptCommand { get { return ResourceManager.GetString("VaultClientDistributedConfigsPromptCommand", resourceCulture); } }

        public static string VaultClientDistributedConfigsPromptMsg { get { return ResourceManager.GetString("VaultClientDistributedConfigsPromptMsg", resourceCulture); } }

        public static string VaultClientDistributedConfigsPromptTitle { get { return ResourceManager.GetString("VaultClientDistributedConfigsPromptTitle", resourceCulture); } }

        public static string vaultContainerObjectTypeName { get { return ResourceManager.GetString("vaultContainerObjectTypeName", resourceCulture); } }

        public static string VaultExplorerGroupText { get { return ResourceManager.GetString("VaultExplorerGroupText", resourceCulture); } }

        public static string VaultExplorerShortcutPanelText { get { return ResourceManager.GetString("VaultExplorerShortcutPanelText", resourceCulture); } }

        public static string VaultExplorerTreePanelText { get { return ResourceManager.GetString("VaultExplorerTreePanelText", resourceCulture); } }

        public static string vaultHistoryFilterName { get { return ResourceManager.GetString("vaultHistoryFilterName", resourceCulture); } }

        public static string vaultVersionSliderExtensionName { get { return ResourceManager.GetString("vaultVersionSliderExtensionName", resourceCulture); } }

        public static string VersionColumnName { get { return ResourceManager.GetString("VersionColumnName", resourceCulture); } }

        public static string viewError { get { return ResourceManager.GetString("viewError", resourceCulture); } }

        public static string ViewingInformation { get { return ResourceManager.GetString("ViewingInformation", resourceCulture); } }

        public static string viewInWindowBtnText { get { return ResourceManager.GetString("viewInWindowBtnText", resourceCulture); } }

        public static string viewInWindowBtnTooltip { get { return ResourceManager.GetString("viewInWindowBtnTooltip", resourceCulture); } }

        public static string viewInWindowCommand { get { return ResourceManager.GetString("viewInWindowCommand", resourceCulture); } }

        public static string viewNewerChildren { get { return ResourceManager.GetString("viewNewerChildren", resourceCulture); } }

        public static string viewPreviousVersion { get { return ResourceManager.GetString("viewPreviousVersion", resourceCulture); } }

        public static global::System.Drawing.Bitmap ViewShowAsFlatList_16 { get { object obj = ResourceManager.GetObject("ViewShowAsFlatList_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static global::System.Drawing.Bitmap ViewShowFolderContentsOnly_16 { get { object obj = ResourceManager.GetObject("ViewShowFolderContentsOnly_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static string viewWindowTitle { get { return ResourceManager.GetString("viewWindowTitle", resourceCulture); } }

        public static string virtualColumnCaption { get { return ResourceManager.GetString("virtualColumnCaption", resourceCulture); } }

        public static global::System.Drawing.Bitmap VistaInfoIcon_16 { get { object obj = ResourceManager.GetObject("VistaInfoIcon_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static string VisualizationAdminPageTabName { get { return ResourceManager.GetString("VisualizationAdminPageTabName", resourceCulture); } }

        public static string visualizationFileIsCheckedout { get { return ResourceManager.GetString("visualizationFileIsCheckedout", resourceCulture); } }

        public static string visualizationFileIsInaccessible { get { return ResourceManager.GetString("visualizationFileIsInaccessible", resourceCulture); } }

        public static string warningBOMDataExist { get { return ResourceManager.GetString("warningBOMDataExist", resourceCulture); } }

        public static string warningBOMJobExist { get { return ResourceManager.GetString("warningBOMJobExist", resourceCulture); } }

        public static string warningCreateFileJobExist { get { return ResourceManager.GetString("warningCreateFileJobExist", resourceCulture); } }

        public static string warningDlgTitle { get { return ResourceManager.GetString("warningDlgTitle", resourceCulture); } }

        public static string warningExtractBOMNotSupported { get { return ResourceManager.GetString("warningExtractBOMNotSupported", resourceCulture); } }

        public static string warningPolicyChange { get { return ResourceManager.GetString("warningPolicyChange", resourceCulture); } }

        public static string warningPropertyNoncompliantContext { get { return ResourceManager.GetString("warningPropertyNoncompliantContext", resourceCulture); } }

        public static string WarningPropertyNoncompliantQuestion { get { return ResourceManager.GetString("WarningPropertyNoncompliantQuestion", resourceCulture); } }

        public static string warningPropertyNoncompliantText { get { return ResourceManager.GetString("warningPropertyNoncompliantText", resourceCulture); } }

        public static string warningPropertyNonsynchronousContext { get { return ResourceManager.GetString("warningPropertyNonsynchronousContext", resourceCulture); } }

        public static string warningPropertyNonsynchronousText { get { return ResourceManager.GetString("warningPropertyNonsynchronousText", resourceCulture); } }

        public static string warningPropertyNonsynchronousTitle { get { return ResourceManager.GetString("warningPropertyNonsynchronousTitle", resourceCulture); } }

        public static string warningVizFileChildrenAreNewer { get { return ResourceManager.GetString("warningVizFileChildrenAreNewer", resourceCulture); } }

        public static string warningVizFileNotCompliant { get { return ResourceManager.GetString("warningVizFileNotCompliant", resourceCulture); } }

        public static string warningVizFileNotCompliantAndChildrenAreNewer { get { return ResourceManager.GetString("warningVizFileNotCompliantAndChildrenAreNewer", resourceCulture); } }

        public static string warningVizFilePrevVersionNotCompliant { get { return ResourceManager.GetString("warningVizFilePrevVersionNotCompliant", resourceCulture); } }

        public static string whereUsedViewToolTip { get { return ResourceManager.GetString("whereUsedViewToolTip", resourceCulture); } }

        public static string word2003PreviewHandlerTitle { get { return ResourceManager.GetString("word2003PreviewHandlerTitle", resourceCulture); } }

        public static string word2007PreviewHandlerTitle { get { return ResourceManager.GetString("word2007PreviewHandlerTitle", resourceCulture); } }

        public static string workingColumnCaption { get { return ResourceManager.GetString("workingColumnCaption", resourceCulture); } }

        public static string WorkingFolderDialogMustSpecifyInventorProjectFile { get { return ResourceManager.GetString("WorkingFolderDialogMustSpecifyInventorProjectFile", resourceCulture); } }

        public static string WorkingFolderDialogProjectFileNotInVaultError { get { return ResourceManager.GetString("WorkingFolderDialogProjectFileNotInVaultError", resourceCulture); } }

        public static string WorkingFolderDialogSelectInventorProjectFileIPJFilter { get { return ResourceManager.GetString("WorkingFolderDialogSelectInventorProjectFileIPJFilter", resourceCulture); } }

        public static string WorkingFolderDialogSelectInventorProjectFileTitle { get { return ResourceManager.GetString("WorkingFolderDialogSelectInventorProjectFileTitle", resourceCulture); } }

        public static string workingFolderInvalidMessage { get { return ResourceManager.GetString("workingFolderInvalidMessage", resourceCulture); } }

        public static string workingFolderInvalidTitle { get { return ResourceManager.GetString("workingFolderInvalidTitle", resourceCulture); } }

        public static string workingFolderNotFound { get { return ResourceManager.GetString("workingFolderNotFound", resourceCulture); } }

        public static string workingFolderNotSet { get { return ResourceManager.GetString("workingFolderNotSet", resourceCulture); } }

        public static string workingFolderOptions { get { return ResourceManager.GetString("workingFolderOptions", resourceCulture); } }

        public static string workingFolderPathInvalidEnvVar { get { return ResourceManager.GetString("workingFolderPathInvalidEnvVar", resourceCulture); } }

        public static string workingFolderPathNotRooted { get { return ResourceManager.GetString("workingFolderPathNotRooted", resourceCulture); } }

        public static string workingFolderPreset { get { return ResourceManager.GetString("workingFolderPreset", resourceCulture); } }

        public static string WritesTo { get { return ResourceManager.GetString("WritesTo", resourceCulture); } }

        public static global::System.Drawing.Bitmap WriteToArrow_16 { get { object obj = ResourceManager.GetObject("WriteToArrow_16", resourceCulture); return ((global::System.Drawing.Bitmap)(obj)); } }

        public static string xpsPreviewHandlerTitle { get { return ResourceManager.GetString("xpsPreviewHandlerTitle", resourceCulture); } }

        public static string Yes { get { return ResourceManager.GetString("Yes", resourceCulture); } }

        public static string zipFilter { get { return ResourceManager.GetString("zipFilter", resourceCulture); } }

        public static string zipPreviewHandlerTitle { get { return ResourceManager.GetString("zipPreviewHandlerTitle", resourceCulture); } }

        public static string сreateFileRestrictionTitle { get { return ResourceManager.GetString("сreateFileRestrictionTitle", resourceCulture); } }
    }
}
