/*
 * Defines the "VaultClient" group of distributed configuration settings and applies incoming
 * settings locally. The static constructor builds and registers a once-per-session prompt. Each
 * instance's Init fills the group with explorer, prompt, preview, open-behavior and theme
 * settings, and builds a separate display group for dialog and suppression options. Several
 * defaults come from runtime state: registered prompts, installed previewers, open-extension
 * handlers, and link-capable entity classes fetched by a request on the current connection. On
 * apply, a differing server theme is set first, then the base class applies the items, and prompt
 * items cause a prompt reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Framework;

using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using static Autodesk.DataManagement.Client.Framework.Forms.Library; using Library = Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;
using Autodesk.DataManagement.Client.Framework.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Helpers;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Models;
using Connectivity.Request.Common;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Request.Document.Requests;
using Connectivity.Request.Foundation.Requests.Links;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Columns;

namespace Connectivity.Explorer.Document
{
    public class VaultClientDistributedConfigurationConnector : DistributedConfigurationConnectorBase
    {
        /// <summary>
        /// Static, so the prompt is built and registered once for the type no matter how many
        /// connectors are created.
        /// </summary>
        static PromptDefinition m_VaultClientClientConfigurationPrompt;

        public override PromptDefinition SyncPrompt
        {
            get
            {
                return m_VaultClientClientConfigurationPrompt;
            }
        }

        /// <summary>
        /// Constructor for default static fields
        /// </summary>
        static VaultClientDistributedConfigurationConnector()
        {
            m_VaultClientClientConfigurationPrompt = new PromptDefinition(
                        "VaultClientClientConfigurationPrompt",
                        Resource.VaultClientDistributedConfigsPromptMsg,
                        Resource.VaultClientDistributedConfigsPromptCommand,
                        PromptStyle.RoundedRectangularBluePrompt,
                        PromptAnswer.Ok,
                        Resource.VaultClientDistributedConfigsPromptTitle,
                        PromptAnswer.Cancel,
                        PromptInstruction.OnceForSession);

            // The static constructor runs before any instance constructor, so this registration
            // comes before Init enumerates the prompt definitions.
            PromptService.RegisterPrompt(m_VaultClientClientConfigurationPrompt, false);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public VaultClientDistributedConfigurationConnector()
        {
            Init();
        }

        /// <summary>
        /// Apply distributed configurations to local
        /// </summary>
        /// <param name="dcItems"> items need to apply.</param>
        protected override void ApplyDistributedConfigurationItemsToLocal(List<DistributedConfigurationItem> dcItems)
        {
            // The key joins category and name with a dot and matches the CurrentSkin item added in
            // Init. The theme changes only when the value parses as an int, differs from the
            // current theme, and is a defined Theme member. A value such as "abc", or an undefined
            // number, leaves the theme as it is.
            Theme currentTheme = WinFormsTheme.Instance.CurrentTheme;
            string key = "Explorer Options.CurrentSkin";
            int serverThemeValue;
            if (int.TryParse(m_group[key].Value, out serverThemeValue))
            {
                if ((int)currentTheme != serverThemeValue)
                {
                    if (Enum.IsDefined(typeof(Theme), serverThemeValue))
                    {
                        RequestWrapper.ClearPropertyCacheWrapper();
                        WinFormsTheme.Instance.SetUpMainFormTheme((XtraForm)ExplorerApp.Application.MainForm, (Theme)serverThemeValue);
                    }
                }
            }

            // Runs after the theme step, whether or not the theme changed.
            base.ApplyDistributedConfigurationItemsToLocal(dcItems);

            // if config prompt changed preference, reload to get new default values.
            if (dcItems.Any(x => x.Category.Equals("VDFPrompts")))
            {
                PromptService.ReloadConfigurations();
            }
        }

        #region: private method
        /// <summary>
        /// init vault client distributedconfigurationconnector
        /// </summary>
        private void Init()
        {
            m_groupId = "VaultClient";
            // The group and the display list are created here, before any of the Add calls below.
            m_group = new DistributedConfigurationGroup(m_groupId);
            m_GroupDisplayName = Resource.DCVaultOptionsForClient;
            m_displayDataList = new List<DistributedConfigurationDataToDisplayBase>();

            AddDistributedConfiguration("Explorer Options", "Use Large Icons", Resource.DCUseLargeStatIcons, true);
            AddDistributedConfiguration("Explorer Options", "Show Working Folder", Resource.DCShowWrkngFldr, false);
            AddDistributedConfiguration("File Settings", "Hidden File Visibility", Resource.DCShowHiddenFiles, 0);
            AddDistributedConfiguration("Explorer Options", "MoveOperation.FocusSourceLocation", Resource.DCVaultOptionsFocusLocation, false);
            // The double-click default depends on the edition: "viewInWindowCommand" when
            // IsVaultOffice is true, otherwise "openCommand".
            AddDistributedConfiguration("Explorer Options", "Double Click Command", Resource.DCInvokeDblClick, ExplorerApp.IsVaultOffice ? "viewInWindowCommand" : "openCommand");

            AddListOfDistributedConfigurations(GetPromptsDistributedConfigurationItemsList(), Resource.DCConfigPrompts);
            AddListOfDistributedConfigurations(GetPreviewDistributedConfigurationItemsList(), Resource.DCDocPreview);
            AddListOfDistributedConfigurations(GetOpenBehaviorsDistributedConfigurationItemsList(), Resource.DCOpenFileBehSettings);

            AddDistributedConfiguration("Explorer Options", "Inventor Viewer", Resource.DCDefForInvFiles, "Inventor Read-only Mode");
            AddDistributedConfiguration("Explorer Options", "File viewer provider", Resource.DCDefForFiles, 1);

            // The default is the initial theme as an integer, the same form that
            // ApplyDistributedConfigurationItemsToLocal parses back with int.TryParse.
            AddDistributedConfiguration("Explorer Options", "CurrentSkin", Resource.DCTheme, (int)WinFormsTheme.InitTheme);

            // Dialog and suppression settings are collected here rather than added individually,
            // then wrapped into one display group at the end.
            List<DistributedConfigurationItemDisplayData> nodes = new List<DistributedConfigurationItemDisplayData>();

            AddDistributedConfigurationListToDisplayList(nodes, GetUndoCheckOutDialogDistributedConfigurationItemsList());

            AddDistributedConfigurationListToDisplayList(nodes, GetCheckInDialogDistributedConfigurationItemsList());

            AddDistributedConfigurationToDisplayList(nodes, "Explorer Options", "Edit Item After Assign Item", string.Empty, false);
            AddDistributedConfigurationToDisplayList(nodes, "Explorer Options", "Edit Item After Update Item", string.Empty, false);
            AddDistributedConfigurationToDisplayList(nodes, "Explorer Options", "Associated Items Dialog Suppression", string.Empty, true);
            AddDistributedConfigurationToDisplayList(nodes, "Explorer Options", "Select New Item Category Suppression", string.Empty, false);

            // The collected nodes become a single display group under this group's id and display
            // name, appended after the entries already in m_displayDataList.
            DistributedConfigurationGroupDisplayData group = new DistributedConfigurationGroupDisplayData(m_groupId, m_GroupDisplayName, Resource.DCDlgAndSuppressSetting, nodes);
            m_displayDataList.Add(group);

        }
        /// <summary>
        /// Produces one item per open-extension handler. Each item is keyed by a property name
        /// derived from the handler's full type name and defaults to the key of that handler's
        /// default open behavior. Nothing is produced when the previewer manager has no
        /// installed-previewer list.
        /// </summary>
        private List<DistributedConfigurationItem> GetOpenBehaviorsDistributedConfigurationItemsList()
        {
            List<DistributedConfigurationItem> list = new List<DistributedConfigurationItem>();
            Connectivity.Explorer.Document.FileOpenBehavior fileOpenBehavior = new Connectivity.Explorer.Document.FileOpenBehavior();

            if (FilePreviewerManager.Instance.InstalledPreviewers != null)
            {
                foreach (IOpenExtensionHandler handler in fileOpenBehavior.OpenExtensionHandlers)
                {
                    string property = FileOpenBehaviorPreference.GetProperty(handler.GetType().FullName);
                    list.Add(GenerateDistributedConfigurationItem("Explorer Options", property, handler.GetDefaultFileOpenBehavior().Key));
                }
            }
            return list;
        }

        private List<DistributedConfigurationItem> GetUndoCheckOutDialogDistributedConfigurationItemsList()
        {
            List<DistributedConfigurationItem> list = new List<DistributedConfigurationItem>();
            // Three undo-checkout flags, all defaulting to false, are followed by the shared
            // include and link settings.
            DistributedConfigurationItem item = GenerateDistributedConfigurationItem("UndoCheckOut Options", "Suppress Undo Check Out", false);
            list.Add(item);
            item = GenerateDistributedConfigurationItem("UndoCheckOut Options", "Delete Working Copy", false);
            list.Add(item);
            item = GenerateDistributedConfigurationItem("UndoCheckOut Options", "Replace Working Copy", false);
            list.Add(item);
            AddCommonDialogSettingsDistributedConfigurationItems(list, "UndoCheckOut Options");
            return list;
        }

        private List<DistributedConfigurationItem> GetCheckInDialogDistributedConfigurationItemsList()
        {
            List<DistributedConfigurationItem> list = new List<DistributedConfigurationItem>();
            DistributedConfigurationItem item = GenerateDistributedConfigurationItem("Checkin Options", "Suppress CheckIn Dialog", false);
            list.Add(item);
            item = GenerateDistributedConfigurationItem("Checkin Options", "Delete Working Copy", false);
            list.Add(item);
            item = GenerateDistributedConfigurationItem("Checkin Options", "Keep Files Checked Out", false);
            list.Add(item);
            AddCommonDialogSettingsDistributedConfigurationItems(list, "Checkin Options");
            return list;
        }
        /// <summary>
        /// Shared by the undo-checkout and check-in lists, so both categories carry the same keys.
        /// Attachments and dependents default to true; every other include flag and RecurseParents
        /// default to false.
        /// </summary>
        private void AddCommonDialogSettingsDistributedConfigurationItems(List<DistributedConfigurationItem> items, string category)
        {
            DistributedConfigurationItem item = GenerateDistributedConfigurationItem(category, "IncludeAttachments", true);
            items.Add(item);
            item = GenerateDistributedConfigurationItem(category, "IncludeDependents", true);
            items.Add(item);
            item = GenerateDistributedConfigurationItem(category, "IncludeLibraryFiles", false);
            items.Add(item);
            item = GenerateDistributedConfigurationItem(category, "IncludeLinks", false);
            items.Add(item);
            item = GenerateDistributedConfigurationItem(category, "InculdeParents", false);
            items.Add(item);
            item = GenerateDistributedConfigurationItem(category, "IncludeRelatedDocs", false);
            items.Add(item);

            // The LinkTypes default is the comma-joined Ids of entity classes that support links.
            // For example, Ids A and B give "A,B". The request runs every time this method is
            // called, so once per category.
            GetDerivedEntityClassesThatSupportLinks request = new GetDerivedEntityClassesThatSupportLinks(ConnectionManager.Instance.Connection, false);
            RequestRuntimeManager.Instance.RequestExecutor.Execute(request);
            string linkTypes = string.Join(",", request.Result.Select(x => x.Id));
            item = GenerateDistributedConfigurationItem(category, "LinkTypes", linkTypes);
            items.Add(item);
            item = GenerateDistributedConfigurationItem(category, "RecurseParents", false);
            items.Add(item);
        }
        /// <summary>
        /// Produces one item per installed previewer, named by its PreferencesName, under "Display
        /// Previewer Options" with a false default. The list is empty when the manager has no
        /// installed-previewer list.
        /// </summary>
        private List<DistributedConfigurationItem> GetPreviewDistributedConfigurationItemsList()
        {
            List<DistributedConfigurationItem> list = new List<DistributedConfigurationItem>();

            if (FilePreviewerManager.Instance.InstalledPreviewers != null)
            {
                foreach (FilePreviewer previewer in FilePreviewerManager.Instance.InstalledPreviewers)
                {
                    list.Add(GenerateDistributedConfigurationItem("Display Previewer Options", previewer.PreferencesName, false));
                }
            }

            return list;
        }

        /// <summary>
        /// Produces two "VDFPrompts" items per registered prompt, defaulting to the string forms of
        /// its default answer and default instruction. For example, a prompt with id P yields
        /// "P_UserAnswer" and "P_PromptInstruction". The "VDFPrompts" category is what the apply
        /// step checks before reloading prompt configurations.
        /// </summary>
        private List<DistributedConfigurationItem> GetPromptsDistributedConfigurationItemsList()
        {
            List<DistributedConfigurationItem> list = new List<DistributedConfigurationItem>();
            foreach (var definition in PromptService.GetPromptDefinitions())
            {
                string promptKey = definition.PromptId + "_UserAnswer";
                string promptInstruction = definition.PromptId + "_PromptInstruction";
                list.Add(GenerateDistributedConfigurationItem("VDFPrompts", promptKey, definition.DefaultAnswer.ToString()));
                list.Add(GenerateDistributedConfigurationItem("VDFPrompts", promptInstruction, definition.DefaultInstruction.ToString()));
            }

            return list;
        }
        #endregion
    }
}
