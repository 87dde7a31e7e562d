/*
 * Lets an administrator choose where published attachment files go, either into a folder that
 * copies the source structure, into one flat folder, or nowhere. The constructor loads the Publish
 * option from a shared options manager, and the Load handler copies those values into three radio
 * items and a directory control while keeping a snapshot of them. On OK, UpdateData compares the
 * UI with that snapshot, writes changed values back into the option object by reflection and saves
 * through the manager only if every step succeeded. The PDF, STEP and DXF subclasses differ only
 * in the options manager they pass in and in their own resources.
 */
using Autodesk.DataManagement.Client.Framework.Forms;
using Connectivity.Application.VaultBase;
using Connectivity.ClientShared.Doc.API.BASE;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Admin
{
    /// <summary>
    /// Extension methods that gray out or re-enable the Close command of a form's window menu
    /// through user32 calls.
    /// </summary>
    static class FormExtension
    {
        /// <summary>
        /// Returns the handle of the window's system menu; passing false for bRevert gets the
        /// existing menu so it can be modified in place.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint itemId, uint uEnable);
        /// <summary>
        /// Reading form.Handle creates the window handle if it does not exist yet, so this can be
        /// called before the form is shown.
        /// </summary>
        public static void DisableCloseButton(this Form form)
        {
            IntPtr closeMenu = GetSystemMenu(form.Handle, false);
            uint SC_CLOSE = 0xF060;
            uint MF_GRAYED = 0x00000001;
            // Grays the SC_CLOSE command, which also disables the title-bar close button; it does
            // not block closing by other means such as setting DialogResult.
            EnableMenuItem(closeMenu, SC_CLOSE, MF_GRAYED);
        }
        /// <summary>
        /// Mirror of DisableCloseButton that sets the same command back to MF_ENABLED.
        /// </summary>
        public static void EnableCloseButton(this Form form)
        {
            IntPtr closeMenu = GetSystemMenu(form.Handle, false);
            uint SC_CLOSE = 0xF060;
            uint MF_ENABLED = 0x00000000;
            EnableMenuItem(closeMenu, SC_CLOSE, MF_ENABLED);
        }

    }
    /// <summary>
    /// Base form holding the whole load, compare and save flow; subclasses supply only the options
    /// manager and resources.
    /// </summary>
    public class BaseAttachmentsDialog : XtraExplorerDialog
    {
        //Parameters
        // publish type
        protected bool m_isDuplicateStructureChecked;
        /// <summary>
        /// The m_is* flags and m_publishFolderLocation are the values shown at load time;
        /// ValuesChanged compares the live controls against them to decide whether anything must be
        /// stored.
        /// </summary>
        protected bool m_isFlatListChecked;
        protected bool m_isDisablePublishFolderLocationChecked;
        protected string m_publishFolderLocation = string.Empty;
        /// <summary>
        /// The Publish-category option object that both Load and UpdateData read and write; it
        /// stays owned by m_publishOptionsMgr, which persists it on Save.
        /// </summary>
        protected BasePublishOption m_publishOption;
        protected BaseOptionsManager m_publishOptionsMgr;

        /// <summary>
        /// Designer container; it is disposed in Dispose only when it is non-null.
        /// </summary>
        private IContainer components;

        protected DevExpress.XtraEditors.SimpleButton m_buttonHelp;
        protected DevExpress.XtraEditors.SimpleButton m_buttonOK;
        protected DevExpress.XtraEditors.SimpleButton m_buttonCancel;

        //Publish
        protected DevExpress.XtraEditors.CheckEdit m_duplicateStructure;
        protected DevExpress.XtraEditors.CheckEdit m_flatList;
        protected DevExpress.XtraEditors.GroupControl m_publishGroupBox;
        /// <summary>
        /// Holds the folder path; it is enabled only while the "disable" radio item is unchecked.
        /// </summary>
        protected Admin.DirectoryControl m_publisherFolderLocationDirectoryControl;
        protected DevExpress.XtraEditors.CheckEdit m_disablePublishFolderLocation;

        /// <summary>
        /// Options are loaded before InitializeComponent, and error notification can only be
        /// switched off after InitializeComponent because the directory control is created there.
        /// </summary>
        public BaseAttachmentsDialog(BaseOptionsManager optionsManager)
        {
            //initialize the publish options
            InitOptions(optionsManager);
            
            //Initializes the UI controls
            InitializeComponent();

            //don't start off the directory control in an error state
            m_publisherFolderLocationDirectoryControl.EnableErrorNotification(false);

            // Set the skin using the application settings
            Autodesk.DataManagement.Client.Framework.Forms.SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }

        /// <summary>
        /// Initialize the publish option with classes' parameters
        /// </summary>
        /// <param name="optionsManager"></param>
        private void InitOptions(BaseOptionsManager optionsManager)
        {
            // The manager is reset against the current connection and then re-read, so the dialog
            // starts from the stored values rather than any earlier in-memory edits.
            m_publishOptionsMgr = optionsManager;
            m_publishOptionsMgr.Reset(ConnectionManager.Instance.Connection, false);
            m_publishOptionsMgr.RetrieveOptions();
            m_publishOption = m_publishOptionsMgr.PublishOptions.OptionByCategory(Connectivity.ClientShared.Doc.API.BASE.OptionCategory.Publish);
        }

        #region Event Handlers

        /// <summary>
        /// Directory control settings are applied before the design-mode return, so the designer
        /// sees them as well.
        /// </summary>
        private void BaseAttachmentsDialog_Load(object sender, EventArgs e)
        {
            m_publisherFolderLocationDirectoryControl.SupportsEnvironmentVariables = false;
            m_publisherFolderLocationDirectoryControl.SupportsUNC = true;
            m_publisherFolderLocationDirectoryControl.DirectoryMustExist = true;

            if (CommonApp.DesignMode)
            {
                return;
            }

            //Check the appropriate check boxes based on the option
            try
            {
                // Both lookups cast the option's NameValueMap; a missing key or a value of the
                // wrong type throws, which the catch turns into an error message and an Abort
                // result.
                string selectedDirectory = (string)((Dictionary<string, object>)m_publishOption.NameValueMap)["Publish_Folder_Location"];
                if (String.IsNullOrEmpty(selectedDirectory))
                {
                    m_publisherFolderLocationDirectoryControl.Directory = String.Empty;
                }
                else
                {
                    m_publisherFolderLocationDirectoryControl.Directory = selectedDirectory;
                }
                m_publishFolderLocation = m_publisherFolderLocationDirectoryControl.Directory;

                bool dupStructure = (bool)((Dictionary<string, object>)m_publishOption.NameValueMap)["Publish_Folder_Structure"];

                // Picks exactly one radio item: an empty location means "disable", otherwise the
                // stored structure flag chooses between duplicate and flat. For example, location
                // "D:\Pub" with Publish_Folder_Structure false selects the flat list.
                if (string.IsNullOrEmpty(m_publisherFolderLocationDirectoryControl.Directory))
                {
                    m_disablePublishFolderLocation.Checked = true;
                    m_isDisablePublishFolderLocationChecked = true;
                }
                else if (dupStructure)
                {
                    // Setting Checked here raises the CheckedChanged handlers wired in
                    // InitializeComponent, which switch the directory control's error notification
                    // back on.
                    m_duplicateStructure.Checked = true;
                    m_isDuplicateStructureChecked = true;
                }
                else
                {
                    m_flatList.Checked = true;
                    m_isFlatListChecked = true;
                }
            }
            catch (Exception ex)
            {
                this.DialogResult = DialogResult.Abort;
                Library.ShowError(ex);
            }
            //Set the preview in the state of the preview 
             UpdateLocationDirectoryStatus();

             // Subscribed only after the initial radio state is set, so that setup does not fire
             // this handler; the state is applied once explicitly just above.
             m_disablePublishFolderLocation.CheckedChanged += new EventHandler(m_disablePublishFolderLocationCheckBox_CheckedChanged);
        }

        private void m_disablePublishFolderLocationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
             UpdateLocationDirectoryStatus();
        }
        
        /// <summary>
        /// Visually enable/disable the preview based on checkbox.
        /// </summary>
        private void UpdateLocationDirectoryStatus()
        {
            if (m_disablePublishFolderLocation.Checked)
            {
                m_publisherFolderLocationDirectoryControl.Enabled = false;
            }
            else
            {
                m_publisherFolderLocationDirectoryControl.Enabled = true;
            }
        }
        /// <summary>
        /// The folder comparison ignores case, so "D:\Pub" and "d:\pub" count as unchanged; any
        /// difference in the three radio items counts as a change.
        /// </summary>
        private bool ValuesChanged()
        {
            if (string.Compare(m_publishFolderLocation, m_publisherFolderLocationDirectoryControl.Directory, true) != 0)
            {
                return true;
            }

            if (m_isDisablePublishFolderLocationChecked != m_disablePublishFolderLocation.Checked)
            {
                return true;
            }
            if (m_isDuplicateStructureChecked != m_duplicateStructure.Checked)
            {
                return true;
            }
            if (m_isFlatListChecked != m_flatList.Checked)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the Publish Option Object with the UI data and stores the
        /// options if there was a change made to the values
        /// </summary>
        /// <returns>false if unable to store the changes and true otherwise</returns>
        private bool UpdateData(bool messagesOn)
        {
            // With nothing changed the method reports success without touching the option or
            // saving.
            if (!ValuesChanged())
            {
                return true;
            }

            bool succeeded = false;
            try
            {
                //Define a filter which is looking for Name field which should be
                //equals Publish_Folder_Structure
                Func<BasePublishOption.Property, bool> filter = delegate(BasePublishOption.Property x)
                {
                    // Properties are matched by Name, but the value is written through each
                    // match's PropertyName in UpdatePublishOption.
                    return x.Name.Equals("Publish_Folder_Structure");
                };

                //This is the object that LINQ used to get the target data.
                IEnumerable<BasePublishOption.Property> queryResult = m_publishOption.Properties.Where(filter);

                //Find the first data
                BasePublishOption.Property myProperty = queryResult.FirstOrDefault();
                // A missing property ends the update with false; nothing is saved, although any
                // value already written to m_publishOption stays in memory.
                if (myProperty == null)
                {
                    return false;
                }

                //Update the dynamic type's object with new parameter
                UpdatePublishOption(m_publishOption, myProperty.PropertyName, m_duplicateStructure.Checked);

                //assign the appropriate value to the structure option and publish folder
                //location options and persist them
                if (m_disablePublishFolderLocation.Checked)
                {
                    Func<BasePublishOption.Property, bool> disableFolderLocationFilter = delegate(BasePublishOption.Property x)
                    {
                        return x.Name.Equals("Publish_Folder_Location");
                    };

                    IEnumerable<BasePublishOption.Property> disableFolderLocationQuery = m_publishOption.Properties.Where(disableFolderLocationFilter);

                    BasePublishOption.Property disableFolderLocationProp = disableFolderLocationQuery.FirstOrDefault();

                    if (disableFolderLocationProp == null)
                    {
                        return false;
                    }

                    // Disabling the publish location is stored as an empty string, which Load
                    // later reads back as the "disable" choice.
                    UpdatePublishOption(m_publishOption, disableFolderLocationProp.PropertyName, string.Empty);
                } 
                else 
                {
                    // The trimmed path is checked for form first; an empty or badly formed path
                    // falls to the error branch below.
                    string uncText = m_publisherFolderLocationDirectoryControl.Directory.Trim();
                    bool validUNC = DirectoryControl.IsWellFormedDirectoryURL(uncText,
                                                            /*allowEnvVar:*/true,
                                                            /*allowUNC:*/false,
                                                            /*allowRelativePath:*/false);

                    if (validUNC && !string.IsNullOrEmpty(uncText))
                    {
                        try
                        {
                            if (!Directory.Exists(uncText))
                            {
                                // For a path that does not exist yet the user is asked to confirm;
                                // only Yes continues and stores the path unchanged.
                                DialogResult result = Library.ShowMessage(Connectivity.Explorer.Document.Resource.publishFolderLocationDoesNotExist, Connectivity.Explorer.Document.Resource.adminErrorDlgTitle,
                                                           Autodesk.DataManagement.Client.Framework.Forms.Currency.ButtonConfiguration.YesNoCancel);
                                if (result == DialogResult.No || result == DialogResult.Cancel)
                                {
                                    return false;
                                }
                            }

                            Func<BasePublishOption.Property, bool> sharedServerNameFilter = delegate(BasePublishOption.Property x)
                            {
                                return x.Name.Equals("Publish_Folder_Location");
                            };

                            IEnumerable<BasePublishOption.Property> sharedServerNameQuery = m_publishOption.Properties.Where(sharedServerNameFilter);
                            BasePublishOption.Property sharedServerNameProp = sharedServerNameQuery.FirstOrDefault();

                            if (sharedServerNameProp == null)
                            {
                                return false;
                            }

                            UpdatePublishOption(m_publishOption, sharedServerNameProp.PropertyName, uncText);
                        }
                        catch (Exception)
                        {
                            // Any exception while checking or storing the path puts focus back on
                            // the folder box and fails without a message.
                            m_publisherFolderLocationDirectoryControl.Focus();
                            return false;
                        }
                    }                
                    else
                    {
                        // The message is suppressed when messagesOn is false, but the call still
                        // fails.
                        if (messagesOn)
                        {
                            Library.ShowError(Connectivity.Explorer.Document.Resource.sharedServerNameError, Connectivity.Explorer.Document.Resource.adminErrorDlgTitle);
                        }

                        return false;
                    }
                }
                succeeded = true;
            }
            finally
            {
                // Saves only when every value above was applied; the early false returns store nothing.
                if (succeeded)
                {
                    // An exception thrown before succeeded is set leaves the finally here without
                    // saving and still propagates to the caller.
                    m_publishOptionsMgr.Save();
                }
            }

            return true;
        }

        /// <summary>
        /// update publish option window way points
        /// </summary>
        private void SendADPWayPoint()
        {
            // Builds a two-entry record mirroring the stored options: the structure flag as "True"
            // or "False" and the trimmed folder, or an empty string when the location is disabled.
            Dictionary<String, String> waypointDictionary= new Dictionary<String, String>();

            waypointDictionary.Add("Publish_Folder_Structure", m_duplicateStructure.Checked.ToString());
            if (!m_disablePublishFolderLocation.Checked)
            {
                waypointDictionary.Add("Publish_Folder_Location", m_publisherFolderLocationDirectoryControl.Directory.Trim());
            }
            else
            {
                waypointDictionary.Add("Publish_Folder_Location", string.Empty);
            }

            CIPService service = CommonApp.Instance.Services.Get<CIPService>();
            // The waypoint key is made from "EDM" and this form's Name.
            service.RecordCustomWaypoint(CIPService.Dotify(new string[] { "EDM", Name }), waypointDictionary, "EDM.CommandState", false);
        }
        /// <summary>
        /// Check the input type and then update the desired publish type
        /// </summary>
        private void m_buttonOK_Click(object sender, EventArgs e)
        {
            // The dialog closes only when UpdateData succeeds; setting None keeps it open so the
            // user can correct the input.
            if (UpdateData(true))
            {
                SendADPWayPoint();
                //close the dialog
                DialogResult = DialogResult.OK;
                // Once the result is OK, the directory control's existence, environment-variable
                // and UNC options are all switched off.
                m_publisherFolderLocationDirectoryControl.DirectoryMustExist = false;
                m_publisherFolderLocationDirectoryControl.SupportsEnvironmentVariables = false;
                m_publisherFolderLocationDirectoryControl.SupportsUNC = false;
            }
            else
            {
                DialogResult = DialogResult.None;
            }
        }

        private void m_buttonHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Choosing a structure option turns on the folder box's error notification, which the
        /// constructor started in the off state.
        /// </summary>
        private void m_flatList_CheckedChanged(object sender, EventArgs e)
        {
            m_publisherFolderLocationDirectoryControl.EnableErrorNotification(true);
        }

        private void m_duplicateStructure_CheckedChanged(object sender, EventArgs e)
        {
            m_publisherFolderLocationDirectoryControl.EnableErrorNotification(true);
        }
        #endregion Event Handlers

        #region Private Functions
        /// <summary>
        /// update specified publish option with delta value
        /// </summary>
        /// <param name="pubOpt"></param>
        /// <param name="propName"></param>
        /// <param name="updatedValue"></param>
        private void UpdatePublishOption(BasePublishOption pubOpt, string propName, object updatedValue)
        {
            //update the publish option with the delta values dynamicly
            pubOpt.GetType().InvokeMember(propName,
                              System.Reflection.BindingFlags.Instance |
                              System.Reflection.BindingFlags.InvokeMethod |
                              System.Reflection.BindingFlags.NonPublic |
                              System.Reflection.BindingFlags.Public, null, pubOpt, new object[] { updatedValue });
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only on an explicit dispose; the base form
            // handles the rest.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer setup. The three radio items share RadioGroupIndex 1, so checking one unchecks
        /// the others, and Cancel skips validation so the dialog can close even while the folder
        /// box holds invalid text.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonHelp = new DevExpress.XtraEditors.SimpleButton();
            this.m_buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_publishGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.m_disablePublishFolderLocation = new DevExpress.XtraEditors.CheckEdit();
            this.m_publisherFolderLocationDirectoryControl = new Admin.DirectoryControl();
            this.m_duplicateStructure = new DevExpress.XtraEditors.CheckEdit();
            this.m_flatList = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_disablePublishFolderLocation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_duplicateStructure.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_flatList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_publishGroupBox)).BeginInit();
            this.m_publishGroupBox.SuspendLayout();
            this.SuspendLayout();

            //
            //m_buttonCancel
            //
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseAttachmentsDialog));
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.CausesValidation = false;
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Name = "m_buttonCancel";

            //
            //m_buttonHelp
            //
            resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
            this.m_buttonHelp.Name = "m_buttonHelp";
            this.m_buttonHelp.Click += new System.EventHandler(m_buttonHelp_Click);

            //
            //m_buttonOK
            //
            resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.Click += new System.EventHandler(m_buttonOK_Click);

            //
            //m_publishGroupBox
            //
            resources.ApplyResources(this.m_publishGroupBox, "m_publishGroupBox");
            this.m_publishGroupBox.Controls.Add(this.m_disablePublishFolderLocation);
            this.m_publishGroupBox.Controls.Add(this.m_publisherFolderLocationDirectoryControl);
            this.m_publishGroupBox.Controls.Add(this.m_duplicateStructure);
            this.m_publishGroupBox.Controls.Add(this.m_flatList);
            this.m_publishGroupBox.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            this.m_publishGroupBox.Name = "m_publishGroupBox";
            this.m_publishGroupBox.TabStop = false;

            //
            //m_disablePublishFolderLocation
            //
            resources.ApplyResources(this.m_disablePublishFolderLocation, "m_disablePublishFolderLocation");
            this.m_disablePublishFolderLocation.Properties.AutoWidth = true;
            this.m_disablePublishFolderLocation.Properties.Caption = resources.GetString("m_disablePublishFolderLocation.Properties.Caption");
            this.m_disablePublishFolderLocation.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioItem1;
            this.m_disablePublishFolderLocation.Properties.RadioGroupIndex = 1;
            this.m_disablePublishFolderLocation.Name = "m_disablePublishFolderLocation";
            //
            //m_publisherFolderLocationDirectoryControl
            //
            this.m_publisherFolderLocationDirectoryControl.Directory = "";
            this.m_publisherFolderLocationDirectoryControl.DirectoryMustExist = false;
            resources.ApplyResources(this.m_publisherFolderLocationDirectoryControl, "m_publisherFolderLocationDirectoryControl");
            this.m_publisherFolderLocationDirectoryControl.Name = "m_publisherFolderLocationDirectoryControl";
            this.m_publisherFolderLocationDirectoryControl.SupportsEnvironmentVariables = false;
            this.m_publisherFolderLocationDirectoryControl.SupportsUNC = true;

            //
            //m_duplicateStructure
            //
            resources.ApplyResources(this.m_duplicateStructure, "m_duplicateStructure");
            this.m_duplicateStructure.Name = "m_duplicateStructure";
            this.m_duplicateStructure.Properties.AutoWidth = true;
            this.m_duplicateStructure.Properties.Caption = resources.GetString("m_duplicateStructure.Properties.Caption");
            this.m_duplicateStructure.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioItem1;
            this.m_duplicateStructure.Properties.RadioGroupIndex = 1;
            this.m_duplicateStructure.CheckedChanged += new EventHandler(m_duplicateStructure_CheckedChanged);

            //
            //m_flatList
            //
            resources.ApplyResources(this.m_flatList, "m_flatList");
            this.m_flatList.Name = "m_flatList";
            this.m_flatList.Properties.AutoWidth = true;
            this.m_flatList.Properties.Caption = resources.GetString("m_flatList.Properties.Caption");
            this.m_flatList.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioItem1;
            this.m_flatList.Properties.RadioGroupIndex = 1;
            this.m_flatList.CheckedChanged += new EventHandler(m_flatList_CheckedChanged);

            //
            //BaseAttachmentsDialog
            //
            this.AcceptButton = this.m_buttonOK;
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_buttonCancel;
            this.Controls.Add(this.m_publishGroupBox);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonHelp);
            this.Controls.Add(this.m_buttonOK);
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "BaseAttachmentsDialog";
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_duplicateStructure, ((bool)(resources.GetObject("m_duplicateStructure.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_flatList, ((bool)(resources.GetObject("m_flatList.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_publisherFolderLocationDirectoryControl, ((bool)(resources.GetObject("m_publisherFolderLocationDirectoryControl.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_disablePublishFolderLocation, ((bool)(resources.GetObject("m_disablePublishFolderLocation.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_publishGroupBox, ((bool)(resources.GetObject("m_publishGroupBox.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_buttonOK, ((bool)(resources.GetObject("m_buttonOK.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_buttonCancel, ((bool)(resources.GetObject("m_buttonCancel.ShowHelp"))));
            this.m_helpProviderDialog.SetShowHelp(m_buttonHelp, ((bool)(resources.GetObject("m_buttonHelp.ShowHelp"))));

            this.Load += new EventHandler(BaseAttachmentsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_disablePublishFolderLocation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_duplicateStructure.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_flatList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_publishGroupBox)).EndInit();
            this.m_publishGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// this class provide GUI for adjust PDF option
    /// </summary>
    public class PdfAttachmentsDialog : BaseAttachmentsDialog
    {
        // Create a component and assign it to this object.
        public PdfAttachmentsDialog()
            : base(Connectivity.ClientShared.Doc.API.PDF.PdfOptionsManager.Instance)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region Designer Function

        /// <summary>
        /// Runs after the base constructor and applies resources looked up under this subclass's
        /// type to the form and the group box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PdfAttachmentsDialog));

            this.SuspendLayout();
            //
            // PdfSettingsForm
            //
            resources.ApplyResources(this, "$this");
            //
            // m_publishGroupBox
            //
            resources.ApplyResources(this.m_publishGroupBox, "m_publishGroupBox");
            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// this class provide GUI for adjust STEP option
    /// </summary>
    public class StepAttachmentsDialog : BaseAttachmentsDialog
    {
        // Create a component and assign it to this object.
        public StepAttachmentsDialog()
            : base(Connectivity.ClientShared.Doc.API.STEP.StepOptionsManager.Instance)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region Designer Function

        /// <summary>
        /// Same pattern as the PDF dialog, reading its resources under the STEP subclass type.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepAttachmentsDialog));
            this.SuspendLayout();
            //
            // StepSettingsForm
            //
            resources.ApplyResources(this, "$this");
            //
            // m_publishGroupBox
            //
            resources.ApplyResources(this.m_publishGroupBox, "m_publishGroupBox");
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// this class provide GUI for adjust Dxf option
    /// </summary>
    public class DxfAttachmentsDialog : BaseAttachmentsDialog
    {
        // Create a component and assign it to this object.
        public DxfAttachmentsDialog()
            : base(Connectivity.ClientShared.Doc.API.DXF.DxfOptionsManager.Instance)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region Designer Function

        /// <summary>
        /// Same pattern again, applying resources under the DXF subclass type after the base dialog
        /// has been built.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DxfAttachmentsDialog));

            this.SuspendLayout();
            //
            // DxfSettingsForm
            //
            resources.ApplyResources(this, "$this");
            //
            // m_publishGroupBox
            //
            resources.ApplyResources(this.m_publishGroupBox, "m_publishGroupBox");
            this.ResumeLayout(false);
        }
        #endregion
    }
}
