/*
 * A settings panel that turns relationship option flags into check boxes and radio buttons, and
 * then turns the user's choices back into flags. Initialize saves a configuration built from its
 * argument and sets each control from its flag. The RelationshipConfiguration getter builds a new
 * configuration from the controls, together with the link classes. The link class combo is filled
 * lazily: a ShowLinksOption method stores a fill action and, when links are shown, runs it once.
 * Initialize must run before any ShowLinksOption call that shows links, because the stored action
 * reads the saved configuration.
 */
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Connectivity.Explorer.Document.ViewModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public partial class RelationshipSettingsControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Configuration saved by Initialize; its link classes seed the combo and are returned by
        /// the getter until the combo has been filled.
        /// </summary>
        private RelationshipConfiguration m_initialRelationshipConfiguration;

        /// <summary>
        /// Set once the fill action has run. It stops a second fill and switches the getter from
        /// the saved link classes to the combo's checked items.
        /// </summary>
        private bool m_bEntityClassComboInitialized = false;
        /// <summary>
        /// Whether the combo may be enabled while follow links is checked. It becomes false when
        /// the combo ends up with a single item, which is then forced to checked.
        /// </summary>
        private bool m_bEntityClassComboEnabledWhenChecked = true;
        /// <summary>
        /// Fill action chosen by the last ShowLinksOption call and run by
        /// InitializeEntityClassCombo.
        /// </summary>
        private Action<LinksEntityClassCombo> m_actionShowLinks;

        public RelationshipSettingsControl()
        {
            InitializeComponent();
        }

        public void Initialize(RelationshipConfiguration relationshipConfiguration)
        {
            // The saved configuration is what the stored fill actions read when the combo is
            // populated later.
            m_initialRelationshipConfiguration = new RelationshipConfiguration(relationshipConfiguration);

            m_includeDependentsCheckBox.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.IncludeDependents);
            m_includeAttachmentCheckBox.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.IncludeAttachments);
            m_includeLibraryFilesCheckBox.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.IncludeLibraryFiles);
            m_includeRelatDocCheckBox.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.IncludeRelatedDocs);

            // Setting the parent box can raise its CheckedChanged handler, which enables or
            // disables the two parent radios.
            m_includeParentCheckBox.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.IncludeParents);
            // Both radios share RadioGroupIndex 1 and are set as opposites from RecurseParents, so
            // exactly one of them starts checked.
            m_allParentsRadioButton.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.RecurseParents);
            m_direcParentRadioButton.Checked = !relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.RecurseParents);

            m_followLinksCheckBox.Checked = relationshipConfiguration.RelationshipOptions.Test(RelationshipOptions.IncludeLinks);
        }

        /// <summary>
        /// Hidden from the designer property grid. Each read builds a new object from the current
        /// control states.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public RelationshipConfiguration RelationshipConfiguration
        {
            get
            {
                RelationshipConfiguration relationshipConfiguration = new RelationshipConfiguration();

                // Starting from None means the clearing branches below leave a flag that is
                // already clear. For example, with attachments and parents checked and all parents
                // chosen, the result is IncludeAttachments | IncludeParents | RecurseParents.
                relationshipConfiguration.RelationshipOptions = RelationshipOptions.None;
                if (m_includeAttachmentCheckBox.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.IncludeAttachments;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.IncludeAttachments;
                }

                if (m_includeDependentsCheckBox.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.IncludeDependents;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.IncludeDependents;
                }

                if (m_includeLibraryFilesCheckBox.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.IncludeLibraryFiles;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.IncludeLibraryFiles;
                }

                if (m_includeParentCheckBox.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.IncludeParents;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.IncludeParents;
                }

                if (m_includeRelatDocCheckBox.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.IncludeRelatedDocs;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.IncludeRelatedDocs;
                }

                // RecurseParents follows the radio even when the parent box is unchecked.
                if (m_allParentsRadioButton.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.RecurseParents;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.RecurseParents;
                }

                if (m_followLinksCheckBox.Checked)
                {
                    relationshipConfiguration.RelationshipOptions |= RelationshipOptions.IncludeLinks;
                }
                else
                {
                    relationshipConfiguration.RelationshipOptions &= ~RelationshipOptions.IncludeLinks;
                }

                // Until the combo is filled, the initial link classes are returned. After that only
                // checked combo items are returned, so the link classes follow the user's current choice.
                if (!m_bEntityClassComboInitialized && m_initialRelationshipConfiguration != null)
                {
                    foreach (EntityClass initialEntityClass in m_initialRelationshipConfiguration.EntityClassesToRetrieveLinksFor)
                    {
                        relationshipConfiguration.EntityClassesToRetrieveLinksFor.Add(initialEntityClass);
                    }
                }
                // Once the combo has been filled, only the items the user checked are returned.
                foreach (CheckedListBoxItem entityClass in m_entityClassCombo.Properties.Items)
                {
                    if (entityClass.CheckState == CheckState.Checked)
                    {
                        relationshipConfiguration.EntityClassesToRetrieveLinksFor.Add(entityClass.Value as EntityClass);
                    }
                }

                return relationshipConfiguration;
            }
        }


        /// <summary>
        /// Each of these three methods chooses how the combo will be filled. The first two always
        /// show links. Because the fill runs only once, a later call only replaces the stored
        /// action and changes visibility.
        /// </summary>
        public void ShowLinksOption_ShowOnlyTheseEntityClasses(IEnumerable<string> eclassIds)
        {
            m_actionShowLinks = (LinksEntityClassCombo entityClassCombo) => entityClassCombo.Initialize_ShowOnlyTheseEntityClasses(m_initialRelationshipConfiguration.EntityClassesToRetrieveLinksFor, eclassIds);
            ShowLinksOption_(true);
        }
        public void ShowLinksOption_ShowAllExceptTheseEntityClasses(IEnumerable<string> eclassIds)
        {
            m_actionShowLinks = (LinksEntityClassCombo entityClassCombo) => entityClassCombo.Initialize_SetShowAllExceptTheseEntityClasses(m_initialRelationshipConfiguration.EntityClassesToRetrieveLinksFor, eclassIds);
            ShowLinksOption_(true);
        }
        public void ShowLinksOption(bool bShowLinks)
        {
            m_actionShowLinks = (LinksEntityClassCombo entityClassCombo) => entityClassCombo.Initialize(m_initialRelationshipConfiguration.EntityClassesToRetrieveLinksFor);
            ShowLinksOption_(bShowLinks);
        }

        /// <summary>
        /// Shows or hides the follow links box and the combo, and starts the one-time fill when
        /// they are shown. Hiding does not uncheck the box, so IncludeLinks in the getter still
        /// follows its checked state.
        /// </summary>
        public void ShowLinksOption_(bool bShowLinks)
        {
            m_followLinksCheckBox.Enabled = bShowLinks;
            m_followLinksCheckBox.Visible = bShowLinks;

            m_entityClassCombo.Visible = bShowLinks;

            if (!bShowLinks)
            {
                return;
            }
            InitializeEntityClassCombo();
        }

        private void InitializeEntityClassCombo()
        {
            // Guards against a second fill, which would replace the user's checked items with the
            // saved ones.
            if (m_bEntityClassComboInitialized)
            {
                return;
            }
            m_bEntityClassComboInitialized = true;

            m_actionShowLinks(m_entityClassCombo);

            // NOTE: We don't need to initialize/populate the combo unless we show links

            if (m_entityClassCombo.Properties.Items.Count == 1)
            {
                m_entityClassCombo.Properties.Items[0].CheckState = CheckState.Checked;
                m_bEntityClassComboEnabledWhenChecked = false;
                m_entityClassCombo.Enabled = m_bEntityClassComboEnabledWhenChecked;
            }
        }

        /// <summary>
        /// These enable methods change only Enabled, so a disabled option keeps its checked state
        /// and still sets its flag. The related docs and parents versions also clear the box when
        /// disabling.
        /// </summary>
        public void EnableIncludeDependentsOption(bool bEnable)
        {
            m_includeDependentsCheckBox.Enabled = bEnable;
        }
        public void EnableIncludeLibraryFilesOption(bool bEnable)
        {
            m_includeLibraryFilesCheckBox.Enabled = bEnable;
        }
        public void EnableIncludeRelatedDocsOption(bool bEnable)
        {
            m_includeRelatDocCheckBox.Enabled = bEnable;
            if (!bEnable)
            {
                m_includeRelatDocCheckBox.Checked = false;
            }
        }
        public void EnableIncludeAttachmentsOption(bool bEnable)
        {
            m_includeAttachmentCheckBox.Enabled = bEnable;
        }
        public void EnableIncludeParentsOption(bool bEnable)
        {
            m_includeParentCheckBox.Enabled = bEnable;
            if (!bEnable)
            {
                m_includeParentCheckBox.Checked = false;
            }
        }
        /// <summary>
        /// Hiding the parent group clears the parent box so that IncludeParents is not reported;
        /// showing the group again does not restore it.
        /// </summary>
        public void ShowIncludeParentsOptions(bool bShow)
        {
            m_parentGroupBox.Visible = bShow;
            if (!bShow)
            {
                m_includeParentCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// The parent radios are usable only while the parent box is checked.
        /// </summary>
        private void m_includeParentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool bEnabled = m_includeParentCheckBox.Checked;
            m_allParentsRadioButton.Enabled = bEnabled;
            m_direcParentRadioButton.Enabled = bEnabled;
        }

        /// <summary>
        /// Gives the combo a tooltip showing its whole edit value as text. Other controls and a
        /// null value get no tooltip.
        /// </summary>
        private void tooltipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl != m_entityClassCombo)
            {
                return;
            }

            if (m_entityClassCombo.EditValue == null)
            {
                return;
            }

            ToolTipControlInfo info = new ToolTipControlInfo(m_entityClassCombo, m_entityClassCombo.EditValue.ToString());
            e.Info = info;
        }

        /// <summary>
        /// The combo is enabled only while follow links is checked and it has not been locked to a
        /// single item.
        /// </summary>
        private void m_followLinksCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_followLinksCheckBox.Checked)
            {
                m_entityClassCombo.Enabled = m_bEntityClassComboEnabledWhenChecked;
            }
            else
            {
                m_entityClassCombo.Enabled = false;
            }
        }
    }
}
