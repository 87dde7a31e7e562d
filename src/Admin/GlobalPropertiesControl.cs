/*
 * A settings panel for global property options. It has buttons that open the property management,
 * data card layout and revision block dialogs, plus two check boxes bound to vault options.
 * Initialize reads both options and sets the boxes while m_ignoreCheckChanged is raised, so the
 * CheckedChanged handlers do not write the values straight back. After that, each user toggle
 * writes "1" or "0" to the vault at once. If the write fails, the handler shows the error and
 * flips the box back under the same flag. Load hides the buttons and boxes whose capability is not
 * supported.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using static Autodesk.DataManagement.Client.Framework.Forms.Library;
using Autodesk.DataManagement.Client.Framework.Forms.Currency;
using Autodesk.Connectivity.WebServices;

using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Admin;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.API;
using Connectivity.ClientShared.Doc.Presentation.API.Dialogs;


namespace Connectivity.Explorer.Document.Admin
{
   public class GlobalPropertiesControl : System.Windows.Forms.UserControl, IAdminInitializer
   {
      #region private variables
        private System.Windows.Forms.Label label4;
        private DevExpress.XtraEditors.SimpleButton m_filePropertiesButton;
        private System.Windows.Forms.PictureBox m_pictureBox;
        private Connectivity.Common.HeaderLabelControl m_headerLabelControl;
        private DevExpress.XtraEditors.SimpleButton m_dataCardAdminButton;
        private DevExpress.XtraEditors.SimpleButton m_revTableButton;
        private DevExpress.XtraEditors.CheckEdit m_dateOnlyCheckBox;
        private DevExpress.XtraEditors.CheckEdit m_boolAsNumberCheckBox;

        /// <summary>
        /// Set while the check boxes are changed in code, so their handlers don't write the vault options
        /// </summary>
        bool                                m_ignoreCheckChanged = false;


        /// <summary>
        /// The vault stores "1" for date-only mapping. Initialize treats any other stored value,
        /// including a missing one, as date-time and leaves the box unchecked.
        /// </summary>
        private const string    DATE_MAPPING_OPTION_NAME    = "Autodesk.EDM.UpdateProperties.DateMappingOption";
        private const string    DATETIME_VALUE              = "0";
        private const string    DATEONLY_VALUE              = "1";

        /// <summary>
        /// Checked writes "1" and unchecked writes "0". When reading, only an exact "1" checks the
        /// box.
        /// </summary>
        private const string    BOOLASNUMBER_MAPPING_OPTION_NAME = "Autodesk.EDM.UpdateProperties.WriteBoolPropertyAsNumber";
        private const string    BOOLASNUMBER_VALUE              = "1";
        private const string    BOOLASWORD_VALUE                = "0";

        private System.ComponentModel.Container components;

      #endregion
        #region event handlers

        /// <summary>
        /// Load is subscribed here rather than in InitializeComponent, so the capability checks run
        /// when the control is first loaded, not when it is built.
        /// </summary>
        public GlobalPropertiesControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Show brand appropriate images
            m_pictureBox.Image = DocImages.GetImage(DocImages.ImageIds32.PropertyTypeGeneral);

            Load +=new EventHandler(GlobalPropertiesControl_Load);
        }

        void GlobalPropertiesControl_Load(object sender, EventArgs e)
        {
            // Inside the designer the capability queries are skipped.
            if (CommonApp.DesignMode)
                return;

            // Each button is shown only when the running application reports the matching
            // capability.
            m_dataCardAdminButton.Visible = Connectivity.Explorer.Framework.ExplorerApp.Application.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.DataCard);
            m_revTableButton.Visible = Connectivity.Explorer.Framework.ExplorerApp.Application.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.UpdateRevisionBlock);

            // Both check boxes depend on the same capability.
            this.m_dateOnlyCheckBox.Visible = Connectivity.Explorer.Framework.ExplorerApp.Application.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.SyncProperties);
            this.m_boolAsNumberCheckBox.Visible = Connectivity.Explorer.Framework.ExplorerApp.Application.Capabilities.IsCapabilitySupported(Connectivity.Explorer.Foundation.Capabilities.SyncProperties);

            // Autosize should take care of reducing size per visibility.
            this.AutoSize = true;
        }

        /// <summary>
        /// The rights type is not consulted. The return value tells the host whether the option
        /// values could be loaded.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            try
            {
                // Setting Checked raises CheckedChanged. Without this flag, loading would write
                // each value it had just read back to the vault.
                m_ignoreCheckChanged = true;

                // Load the current date option and set the check box appropriately
                string currDateOption = Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods.KnowledgeVaultServiceMethods.GetVaultOption(ConnectionManager.Instance.Connection, DATE_MAPPING_OPTION_NAME);
                // For example, a stored "1" checks the box, while "0", an empty string or any
                // other text leaves it unchecked.
                m_dateOnlyCheckBox.Checked = (currDateOption == DATEONLY_VALUE) ? true : false;


                string currBoolAsNumberOption = Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods.KnowledgeVaultServiceMethods.GetVaultOption(ConnectionManager.Instance.Connection, BOOLASNUMBER_MAPPING_OPTION_NAME);
                // The same exact-match rule applies: only "1" checks the box.
                m_boolAsNumberCheckBox.Checked = (currBoolAsNumberOption == BOOLASNUMBER_VALUE) ? true : false;

                return true;
            }
            catch (Autodesk.Connectivity.WebServices.VaultServiceErrorException ex)
             {
                ShowError(ex, null);
                // A vault error with code 303 is shown and fails the initialization. Any other
                // vault error is shown, and the initialization still counts as successful.
                return (ex.ErrorCode != 303);
             }
             catch (Exception ex)
             {
                ShowError(ex, null);
                // Any failure that is not a vault service error is shown and fails initialization.
                return false;
             }
             finally
             {
                // The flag is cleared on every exit path, so later user clicks write to the vault
                // again.
                m_ignoreCheckChanged = false;
             }  
        }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing)
            {
                if (components != null) 
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalPropertiesControl));
         this.label4 = new System.Windows.Forms.Label();
         this.m_filePropertiesButton = new DevExpress.XtraEditors.SimpleButton();
         this.m_pictureBox = new System.Windows.Forms.PictureBox();
         this.m_dataCardAdminButton = new DevExpress.XtraEditors.SimpleButton();
         this.m_revTableButton = new DevExpress.XtraEditors.SimpleButton();
         this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
         this.m_dateOnlyCheckBox = new DevExpress.XtraEditors.CheckEdit();
         this.m_boolAsNumberCheckBox = new DevExpress.XtraEditors.CheckEdit();
         ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.m_dateOnlyCheckBox.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.m_boolAsNumberCheckBox.Properties)).BeginInit();
         this.SuspendLayout();
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         // 
         // m_filePropertiesButton
         // 
         resources.ApplyResources(this.m_filePropertiesButton, "m_filePropertiesButton");
         this.m_filePropertiesButton.Name = "m_filePropertiesButton";
         this.m_filePropertiesButton.Click += new System.EventHandler(this.m_filePropertiesButton_Click);
         // 
         // m_pictureBox
         // 
         resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
         this.m_pictureBox.Name = "m_pictureBox";
         this.m_pictureBox.TabStop = false;
         // 
         // m_dataCardAdminButton
         // 
         resources.ApplyResources(this.m_dataCardAdminButton, "m_dataCardAdminButton");
         this.m_dataCardAdminButton.Name = "m_dataCardAdminButton";
         this.m_dataCardAdminButton.Click += new System.EventHandler(this.m_dataCardAdminButton_Click);
         // 
         // m_revTableButton
         // 
         resources.ApplyResources(this.m_revTableButton, "m_revTableButton");
         this.m_revTableButton.Name = "m_revTableButton";
         this.m_revTableButton.Click += new System.EventHandler(this.m_revTableButton_Click);
         // 
         // m_headerLabelControl
         // 
         resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
         this.m_headerLabelControl.DrawLineOnly = false;
         this.m_headerLabelControl.Name = "m_headerLabelControl";
         this.m_headerLabelControl.TabStop = false;
         // 
         // m_dateOnlyCheckBox
         // 
         resources.ApplyResources(this.m_dateOnlyCheckBox, "m_dateOnlyCheckBox");
         this.m_dateOnlyCheckBox.Name = "m_dateOnlyCheckBox";
         this.m_dateOnlyCheckBox.Properties.Appearance.Options.UseTextOptions = true;
         this.m_dateOnlyCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
         this.m_dateOnlyCheckBox.Properties.AutoWidth = true;
         this.m_dateOnlyCheckBox.Properties.Caption = resources.GetString("m_dateOnlyCheckBox.Properties.Caption");
         this.m_dateOnlyCheckBox.CheckedChanged += new System.EventHandler(this.m_dateOnlyCheckBox_CheckedChanged);
         // 
         // m_boolAsNumberCheckBox
         // 
         resources.ApplyResources(this.m_boolAsNumberCheckBox, "m_boolAsNumberCheckBox");
         this.m_boolAsNumberCheckBox.Name = "m_boolAsNumberCheckBox";
         this.m_boolAsNumberCheckBox.Properties.Appearance.Options.UseTextOptions = true;
         this.m_boolAsNumberCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
         this.m_boolAsNumberCheckBox.Properties.AutoWidth = true;
         this.m_boolAsNumberCheckBox.Properties.Caption = resources.GetString("m_boolAsNumberCheckBox.Properties.Caption");
         this.m_boolAsNumberCheckBox.CheckedChanged += new System.EventHandler(this.m_boolAsNumberCheckBox_CheckedChanged);
         // 
         // GlobalPropertiesControl
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         this.Controls.Add(this.m_dateOnlyCheckBox);
         this.Controls.Add(this.m_boolAsNumberCheckBox);
         this.Controls.Add(this.m_revTableButton);
         this.Controls.Add(this.m_dataCardAdminButton);
         this.Controls.Add(this.m_headerLabelControl);
         this.Controls.Add(this.m_pictureBox);
         this.Controls.Add(this.m_filePropertiesButton);
         this.Controls.Add(this.label4);
         resources.ApplyResources(this, "$this");
         this.Name = "GlobalPropertiesControl";
         ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.m_dateOnlyCheckBox.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.m_boolAsNumberCheckBox.Properties)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion
        #region event handlers
        private void m_filePropertiesButton_Click(object sender, EventArgs e)
        {
            // The dialog is modal, its result is not used, and the using block disposes it after
            // it closes.
            using (Connectivity.Explorer.Foundation.Admin.PropertyManagementDialog form = new Connectivity.Explorer.Foundation.Admin.PropertyManagementDialog())
            {
                form.ShowDialog();
            }
        }

        // ********************************************************************************

        private void m_dataCardAdminButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Get the cards layout.  This will return the default message if none are configured
                CardsLayoutLibrary card = DataCardOptionsManager.Instance.GetCardsLayoutLibrary(ConnectionManager.Instance.Connection, false);
                
                // The first card in the library is the layout that gets edited.
                CardLayout cardLayout = card.Cards[0];

                // did we get the card layout?
                if (cardLayout.Tabs.Count == 0)
                {
                    // no card layout, try recreating it...
                    if (ShowMessage(Resource.couldNotLoadCardLayout, Resource.errorDataCardTitle, ButtonConfiguration.YesNo) == DialogResult.Yes)
                    {
                        // Answering Yes edits the manager's default layout instead; No leaves
                        // without opening the editor.
                        cardLayout = DataCardOptionsManager.Instance.DefaultCardLayout;
                    }
                    else
                    {
                        return;
                    }
                }

                // The dialog first receives every property available on the connection, then the
                // layout to edit.
                DataCardAdminDialog cardDialog = new DataCardAdminDialog();
                cardDialog.FillAllAvailableProperties(DataCardOptionsManager.Instance.GetDataCardProperties(ConnectionManager.Instance.Connection));
                cardDialog.CardLayout = cardLayout;

                DialogResult res = cardDialog.ShowDialog();

                // Edits are kept only on OK: the edited layout becomes the manager's CardsLayout
                // and is then saved for the connection. Any other result discards them.
                if (res == DialogResult.OK)
                {
                    // store the results
                    DataCardOptionsManager.Instance.CardsLayout = cardDialog.CardLayout;
                    DataCardOptionsManager.Instance.SaveCardsLayoutLibrary(ConnectionManager.Instance.Connection);
                }

                // done with the dialog
                cardDialog.Dispose();
            }
            catch (Exception ex)
            {
                ShowError(ex, null);
            }
        }
        #endregion

        private void m_revTableButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The shared manager is reset against the current connection before the dialog
                // gets it, and the dialog edits that same instance.
                Connectivity.ClientShared.Doc.API.RevisionBlock.OptionsManager admin = Connectivity.ClientShared.Doc.API.RevisionBlock.OptionsManager.Instance;
                admin.Reset(ConnectionManager.Instance.Connection);

                using (Connectivity.ClientShared.Doc.Presentation.API.Dialogs.ConfigRevisionBlockForm dialog = new Connectivity.ClientShared.Doc.Presentation.API.Dialogs.ConfigRevisionBlockForm(admin))
                {
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex, null);
            }
        }

        private void m_dateOnlyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Changes made by Initialize or by a revert below are not written.
            if (m_ignoreCheckChanged)
                return;

            try
            {
                // Checked writes "1" (date only) and unchecked writes "0" (date and time).
                string settingValue = (m_dateOnlyCheckBox.Checked) ? DATEONLY_VALUE : DATETIME_VALUE;
                Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods.KnowledgeVaultServiceMethods.SetVaultOption(ConnectionManager.Instance.Connection, DATE_MAPPING_OPTION_NAME, settingValue);
            }
            catch (Exception ex)
            {
                ShowError(ex, null);

                // The box is flipped back under the flag so that the revert does not try another
                // write and the box again matches the stored option.
                m_ignoreCheckChanged = true;
                m_dateOnlyCheckBox.Checked = !m_dateOnlyCheckBox.Checked;
                m_ignoreCheckChanged = false;
            }
        }

        private void m_boolAsNumberCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreCheckChanged)
                return;

            try
            {
                // Checked writes "1" and unchecked writes "0".
                string settingValue = (m_boolAsNumberCheckBox.Checked) ? BOOLASNUMBER_VALUE : BOOLASWORD_VALUE;
                Autodesk.DataManagement.Client.Framework.Vault.Internal.ConnectionServiceMethods.KnowledgeVaultServiceMethods.SetVaultOption(ConnectionManager.Instance.Connection, BOOLASNUMBER_MAPPING_OPTION_NAME, settingValue);

                // also set local cachce
                Connectivity.Request.Document.Internal.Utils.ContentSourcePropertyUtils.SetWriteBoolPropertyAsNumber(m_boolAsNumberCheckBox.Checked);
            }
            catch (Exception ex)
            {
                ShowError(ex, null);

                m_ignoreCheckChanged = true;
                // This reverts the box just as the date handler does, so the box and the vault
                // option match again.
                m_boolAsNumberCheckBox.Checked = !m_boolAsNumberCheckBox.Checked;
                m_ignoreCheckChanged = false;
            }
        }
        #endregion
    }
}
