using System;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Manages prompts for the explorer application.
    /// </summary>
    public class ExplorerPromptManager
    {
        #region Data Members

        /// <summary>
        /// Created on the first read of PromptManager and kept for the rest of the process.
        /// </summary>
        private static PromptManager m_instance = null;
        #endregion

        #region Properties
        public static PromptManager PromptManager
        {
            get
            {
                // The signin handler is attached only here, once, when the instance is first
                // created, so it is never added twice.
                if (m_instance == null)
                {
                    // Hook into VaultExplorerAppBase to reset the prompts when starting a 
                    // new session.
                    VaultExplorerAppBase.Instance.AppSignin += 
						new EventHandler(OnSessionStart);

                    m_instance = new PromptManager("Explorer Prompts",
                        ExplorerApp.GlobalPreferences);
                    // Must come after the assignment above, because InitalizePrompts registers
                    // items through m_instance directly.
                    InitalizePrompts();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// The name of the move-file context, under which its prompts are listed; also the
        /// comment of the check-ins a move makes.
        /// </summary>
        public static string MoveFileContext
        {
            get { return Utilities.ResourceUtil.GetString("moveFileContext"); }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the VaultExplorerApp.AppSignin event, which is the start of a
        /// new session.  This method calls ResetSession on the Prompt Manager 
        /// which re-hooks the preference updates.
        /// </summary>
        /// <param name="sender">The object that invoked the event.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnSessionStart(object sender, EventArgs e)
        {
            // The instance already exists here, since this handler is attached only when it is
            // created.
            PromptManager.ResetSession();
        }
        #endregion

        #region Private Methods
        private static void InitalizePrompts()
        {

            // register prompt message for Check out context menu item
            PromptItem itemCheckoutConfirmReplaceNewer = new PromptItem(
                @"checkoutConfirmReplaceNewer",
                Utilities.ResourceUtil.GetString(
                "checkoutConfirmReplaceNewer"),
                Utilities.ResourceUtil.GetString(
                "checkOutContext"),
                Utilities.ResourceUtil.GetString(
                "confirmFileReplace"),
                EPromptStyle.YesNo,
                EPromptResponse.Yes,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.Normal);
            // Each item's first argument is its key, which is also the resource name of its
            // message text.
            m_instance.RegisterPromptItem(itemCheckoutConfirmReplaceNewer);

            // register prompt message for Get Local Copy... file version 
            //download confirmation
            PromptItem itemDownloadFileVersionCheckedOutFile = new PromptItem(
                @"downloadFileVersionCheckedOutFile",
                Utilities.ResourceUtil.GetString(
                "downloadFileVersionCheckedOutFile"),
                Utilities.ResourceUtil.GetString(
                "getLatestVersionContext"),
                Utilities.ResourceUtil.GetString(
                "downloadFileVersionConfirmFileReplace"),
                EPromptStyle.YesNo,
                EPromptResponse.Yes,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.Normal);
            m_instance.RegisterPromptItem(itemDownloadFileVersionCheckedOutFile);

            // register prompt message for Get Local Copy... get previous file version 
            //by context download confirmation
            PromptItem itemDownloadGetPreviousFileVersionCheckedOutFile
                = new PromptItem(
                @"downloadGetPreviousFileVersionCheckedOutFile",
                Utilities.ResourceUtil.GetString(
                "downloadGetPreviousFileVersionCheckedOutFile"),
                Utilities.ResourceUtil.GetString(
                "getPreviousVersionContext"),
                Utilities.ResourceUtil.GetString(
                "downloadFileVersionConfirmFileReplace"),
                EPromptStyle.YesNo,
                EPromptResponse.Yes,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.Normal);
            // Shares the "downloadFileVersionConfirmFileReplace" title with the previous item but
            // uses the previous-version context.
            m_instance.RegisterPromptItem(itemDownloadGetPreviousFileVersionCheckedOutFile);


            // register prompt message for Check out context menu item when 
            // previous version is being checked out
            PromptItem itemCheckoutConfirmReplaceOlder = new PromptItem(
                @"checkoutConfirmReplaceOlder",
                Utilities.ResourceUtil.GetString(
                "checkoutConfirmReplaceOlder"),
                Utilities.ResourceUtil.GetString(
                "checkOutContext"),
                Utilities.ResourceUtil.GetString(
                "confirmFileReplace"),
                EPromptStyle.YesNo,
                EPromptResponse.No,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.ReadOnly);
            // Unlike the prompt for replacing a newer file, this one passes No as its response and
            // ReadOnly as its instruction.
            m_instance.RegisterPromptItem(itemCheckoutConfirmReplaceOlder);

            // register prompt message for Get Latest context menu item
            PromptItem itemGetLatestConfirmReplaceNewer = new PromptItem(
                @"getLatestConfirmReplaceNewer",
                Utilities.ResourceUtil.GetString(
                "getLatestConfirmReplaceNewer"),
                Utilities.ResourceUtil.GetString(
                "getLatestVersionContext"),
                Utilities.ResourceUtil.GetString(
                "confirmFileReplace"),
                EPromptStyle.YesNo,
                EPromptResponse.No,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.Normal);
            m_instance.RegisterPromptItem(itemGetLatestConfirmReplaceNewer);

            // register prompt message for Get Previous Version context menu item
            PromptItem itemGetPreviousConfirmReplaceNewer = new PromptItem(
                @"getPreviousConfirmReplaceNewer",
                Utilities.ResourceUtil.GetString(
                "getPreviousConfirmReplaceNewer"),
                Utilities.ResourceUtil.GetString(
                "getPreviousVersionContext"),
                Utilities.ResourceUtil.GetString(
                "confirmFileReplace"),
                EPromptStyle.YesNo,
                EPromptResponse.No,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.Normal);
            m_instance.RegisterPromptItem(itemGetPreviousConfirmReplaceNewer);


            // config folder warning
            PromptItem configWarningItem = new PromptItem(
                @"moveIntoConfigFolderWarning",
                Utilities.ResourceUtil.GetString(
                "moveIntoConfigFolderWarning"),
                Utilities.ResourceUtil.GetString(
                "moveFileContext"),
                Utilities.ResourceUtil.GetString(
                "moveIntoConfigFolderWarningTitle"),
                EPromptStyle.YesNo,
                EPromptResponse.OK,
                EPromptResponse.None,
                EPromptResponse.None,
                EPromptInstruction.Normal);
            m_instance.RegisterPromptItem(configWarningItem);

            // register prompt message for Download File context menu item when ReadOnly == true
            PromptItem itemDownloadRemoteFileMessage = new PromptItem(
                @"downloadRemoteFileMessage",
                Utilities.ResourceUtil.GetString(
                "downloadRemoteFileMessage"),
                Utilities.ResourceUtil.GetString(
                "downloadFileContext"),
                Utilities.ResourceUtil.GetString(
                "downloadFileWarningTitle"),
                EPromptStyle.YesNoCancel,
                EPromptResponse.No,
                EPromptResponse.None,
                EPromptResponse.Cancel,
                EPromptInstruction.Normal);

            // restrictions for remembering the response for read only
            itemDownloadRemoteFileMessage.AddRestriction(new PromptRestriction(EPromptResponse.Cancel,
                EPromptInstruction.ReadOnly));
            // The second restriction pairs Cancel with ReadWrite as well, so Cancel is restricted
            // under both instructions.
            itemDownloadRemoteFileMessage.AddRestriction(new PromptRestriction(EPromptResponse.Cancel,
                EPromptInstruction.ReadWrite));

            // Registered only after both restrictions are added, so they are part of the item when
            // it is registered.
            m_instance.RegisterPromptItem(itemDownloadRemoteFileMessage);
        }
        #endregion
    }
}
