/*
 * Declares the ids of four prompts and registers each with PromptService when Initialize runs.
 * Each prompt's message and title come from the resource lookup in GetText, with an English
 * fallback when the lookup yields nothing. MultiSiteEnabled is a plain settable flag kept
 * alongside the prompt ids.
 */
using Autodesk.DataManagement.Client.Framework.Forms.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The module's prompts, registered with the client library's prompt service by id, so
    /// Library.GetAnswer(id, args, ...) asks them (and remembers "don't ask again" answers).
    /// </summary>
    public static class PromptIds
    {
        /// <summary>
        /// Each id is the key under which its prompt is registered, so the four values must stay
        /// distinct.
        /// </summary>
        public const string MoveToFolderPrompt = "Connectivity.Explorer.Document.MoveToFolderPrompt";
        public const string MoveIntoConfigFolderWarning = "Connectivity.Explorer.Document.MoveIntoConfigFolderWarning";
        public const string InventorNotInstalledPrompt = "Connectivity.Explorer.Document.InventorNotInstalledPrompt";
        public const string DuplicateSearchRemoveFolderPrompt = "Connectivity.Explorer.Document.DuplicateSearchRemoveFolderPrompt";

        /// <summary>
        /// Whether the vault signed in to replicates between sites; set at sign-in.
        /// </summary>
        public static bool MultiSiteEnabled { get; set; }

        /// <summary>
        /// Registers the prompts; a second call replaces nothing.
        /// </summary>
        public static void Initialize()
        {
            // {0} items, {1} the target folder.
            Register(MoveToFolderPrompt,
                GetText("moveToFolderPrompt", "Move {0} item(s) to '{1}'?"),
                PromptStyle.MessageBox, PromptAnswer.Ok, GetText("moveToFolderPromptTitle", "Move"), PromptAnswer.Ok, PromptInstruction.Always);

            // {0} the file name.
            Register(MoveIntoConfigFolderWarning,
                GetText("moveIntoConfigFolderWarning", "'{0}' is moved into a configuration folder. Move it anyway?"),
                PromptStyle.MessageBox, PromptAnswer.YES, GetText("moveIntoConfigFolderWarningTitle", "Move"), PromptAnswer.YES, PromptInstruction.Always);

            // This message has no placeholders, so any arguments passed with this id have nothing
            // to fill.
            Register(InventorNotInstalledPrompt,
                GetText("inventorNotInstalledPrompt", "The design application or its viewer is not installed on this computer."),
                PromptStyle.MessageBox, PromptAnswer.Ok, GetText("inventorNotInstalledPromptTitle", "Options"), PromptAnswer.Ok, PromptInstruction.Always);

            Register(DuplicateSearchRemoveFolderPrompt,
                GetText("duplicateSearchRemoveFolderPrompt", "Remove the selected folder from the duplicate search?"),
                PromptStyle.MessageBox, PromptAnswer.Ok, GetText("duplicateSearchRemoveFolderPromptTitle", "Duplicate Search"), PromptAnswer.Ok, PromptInstruction.Always);
        }

        /// <summary>
        /// Every prompt gets Resource.Ok as its button text; the other arguments go into
        /// PromptDefinition in the order shown.
        /// </summary>
        private static void Register(string id, string message, PromptStyle style, PromptAnswer acceptAnswer, string title,
            PromptAnswer defaultAnswer, PromptInstruction instruction)
        {
            PromptService.RegisterPrompt(new PromptDefinition(id, message, Resource.Ok, style, acceptAnswer, title, defaultAnswer, instruction), false);
        }

        private static string GetText(string key, string fallback)
        {
            // GetText falls back to the built-in English text when the lookup returns null or an
            // empty string. For example, if the key "moveToFolderPrompt" has no entry, the prompt
            // shows "Move {0} item(s) to '{1}'?".
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }
    }
}
