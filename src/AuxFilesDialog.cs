/*
 * A modal WinForms dialog that lists file versions for the user to choose from. The constructor
 * drops cloaked files and records whether any were dropped. It wraps each remaining file as
 * unpinned, turns that list into a dictionary, and passes the dictionary to a read-only property
 * provider and to the embedded list control. The OK and Cancel buttons set DialogResult and close
 * the form. Callers then read GetSelections for the chosen versions and FileCloaked to learn
 * whether any files were hidden.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using Connectivity.Services.Document;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework;
using Connectivity.Explorer.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Forms.Controls;
using SkinUtils = Autodesk.DataManagement.Client.Framework.Forms.SkinUtils;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Dialog that lists auxiliary files and lets the user select from them.
    /// </summary>
	public class AuxFilesDialog : XtraExplorerDialog
	{
		/// <summary>
		/// Embedded list control that displays the files and holds the selection that GetSelections
		/// reads back.
		/// </summary>
		private FileAttachmentAndViewMarkupControl m_auxFilesControl;
        private TableLayoutPanel m_tableLayoutPanelButtonRow;
        private const string SERVICE_NAME = "AuxFilesDialog";
        /// <summary>
        /// Set in the constructor when at least one input file is cloaked; it decides whether the
        /// message bar is shown and is what FileCloaked returns.
        /// </summary>
        private bool m_fileCloaked = false;
        private DevExpress.XtraEditors.SimpleButton m_btnOk;
        private DevExpress.XtraEditors.SimpleButton m_btnHelp;
        private DevExpress.XtraEditors.SimpleButton m_btnCancel;

        private System.ComponentModel.Container components = null;

        public AuxFilesDialog(List<FileVersion> files, bool supportPinning)
        {
            InitializeComponent();

            //initialize the message bar icon and message
            PopupMessageBarControl.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds16.LockWarning);
            PopupMessageBarControl.Message = Resource.permissionsCloakedObjectsShort;

            // NOTE:
            // we need to handle the mouse click event on the bar ourselves since that control does not do anything by default
            PopupMessageBarControl.Click += PopupMessageBarControl_Click;

            // Remove cloaked files from list
            List<FileVersionAndPin> arrayListFVPs = new List<FileVersionAndPin>(files.Count);
            // Cloaked files never reach the list; the flag only records that one was skipped.
            foreach (FileVersion fileVersion in files)
            {
                if (fileVersion.File.Cloaked)
                {
                    m_fileCloaked = true;
                    continue;
                }

                // Each kept file starts unpinned.
                FileVersionAndPin fileVersionAndPin = new FileVersionAndPin(fileVersion, false);
                arrayListFVPs.Add(fileVersionAndPin);
            }

            m_auxFilesControl.EnableExplorerObjectMenus = false;
            m_auxFilesControl.SetExecuteDefaultCmdOnDblClk(false);
            m_auxFilesControl.ServiceName = SERVICE_NAME;
            // The indexer on the next statement requires this dictionary to contain a "default"
            // key; otherwise Dictionary throws KeyNotFoundException.
            Dictionary<string, Dictionary<Connectivity.Services.Document.File, bool>> dictionaryFilePins = Connectivity.Common.Utilities.TransformArrayListFVPtoHashFVP(arrayListFVPs);

            PinnedFileVersionObjectTypePropertyProvider provider;

            provider = new PinnedFileVersionObjectTypePropertyProvider(dictionaryFilePins["default"],
                supportPinning);
            // Read-only, so the list only displays pin values and never edits them.
            provider.ReadOnly = true;

            m_auxFilesControl.PropertyProvider = provider;

            // The provider and the files are assigned before Populate, which loads the list from
            // them.
            m_auxFilesControl.SetFiles(dictionaryFilePins);
            m_auxFilesControl.Populate();           // Load list

            m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);

            m_auxFilesControl.EnableAddFilesAndPinning(false, false, false);
            m_auxFilesControl.EnableMarkup(false);

            // The button row is moved from the form into the control's bottom-right area, so the
            // buttons sit inside the list control's layout.
            this.Controls.Remove(m_tableLayoutPanelButtonRow);                          // Remove it from here
            m_auxFilesControl.InsertBottomRightControl(m_tableLayoutPanelButtonRow);    // and insert it there.

            // Shown only when filtering removed a file. For example, 3 files with 1 cloaked gives
            // 2 rows and a visible bar.
            if (m_fileCloaked == true)
                PopupMessageBarControl.Show();
            else
                PopupMessageBarControl.Hide();

            // The theme is applied last, so it also covers the button row after the move.
            SkinUtils.WinFormsTheme.Instance.ApplyThemeToForm(this);
        }
		
		protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Forms Designer generated code
		private void InitializeComponent()
		{
            var objResource = new System.ComponentModel.ComponentResourceManager(typeof(AuxFilesDialog));
            this.m_tableLayoutPanelButtonRow = new System.Windows.Forms.TableLayoutPanel();
            this.m_btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.m_btnHelp = new DevExpress.XtraEditors.SimpleButton();
            this.m_btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_auxFilesControl = new Connectivity.Explorer.Document.FileAttachmentAndViewMarkupControl();
            this.m_tableLayoutPanelButtonRow.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanelButtonRow
            // 
            objResource.ApplyResources(this.m_tableLayoutPanelButtonRow, "m_tableLayoutPanelButtonRow");
            this.m_tableLayoutPanelButtonRow.Controls.Add(this.m_btnOk, 0, 0);
            this.m_tableLayoutPanelButtonRow.Controls.Add(this.m_btnHelp, 2, 0);
            this.m_tableLayoutPanelButtonRow.Controls.Add(this.m_btnCancel, 1, 0);
            this.m_tableLayoutPanelButtonRow.Name = "m_tableLayoutPanelButtonRow";
            this.m_helpProviderDialog.SetShowHelp(this.m_tableLayoutPanelButtonRow, ((bool)(objResource.GetObject("m_tableLayoutPanelButtonRow.ShowHelp"))));
            // 
            // m_btnOk
            // 
            objResource.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.Name = "m_btnOk";
            this.m_helpProviderDialog.SetShowHelp(this.m_btnOk, ((bool)(objResource.GetObject("m_btnOk.ShowHelp"))));
            // 
            // m_btnHelp
            // 
            objResource.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_helpProviderDialog.SetHelpKeyword(this.m_btnHelp, objResource.GetString("m_btnHelp.HelpKeyword"));
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_helpProviderDialog.SetShowHelp(this.m_btnHelp, ((bool)(objResource.GetObject("m_btnHelp.ShowHelp"))));
            // 
            // m_btnCancel
            // 
            objResource.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_helpProviderDialog.SetShowHelp(this.m_btnCancel, ((bool)(objResource.GetObject("m_btnCancel.ShowHelp"))));
            // 
            // m_auxFilesControl
            // 
            objResource.ApplyResources(this.m_auxFilesControl, "m_auxFilesControl");
            this.m_auxFilesControl.AssociatedFileIdList = null;
            this.m_auxFilesControl.EnableCustomizedContextMenu = false;
            this.m_auxFilesControl.EnableExplorerObjectMenus = false;
            this.m_helpProviderDialog.SetHelpKeyword(this.m_auxFilesControl, objResource.GetString("m_auxFilesControl.HelpKeyword"));
            this.m_auxFilesControl.Name = "m_auxFilesControl";
            this.m_auxFilesControl.ObjectNumber = null;
            this.m_auxFilesControl.PropertyProvider = null;
            this.m_auxFilesControl.ServiceName = null;
            this.m_helpProviderDialog.SetShowHelp(this.m_auxFilesControl, ((bool)(objResource.GetObject("m_auxFilesControl.ShowHelp"))));
            // 
            // AuxFilesDialog
            // 
            objResource.ApplyResources(this, "$this");
            this.Controls.Add(this.m_tableLayoutPanelButtonRow);
            this.Controls.Add(this.m_auxFilesControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.HelpKeyword = "ID_psattachauxfilesref.htm";
            this.m_helpProviderDialog.SetHelpKeyword(this, objResource.GetString("$this.HelpKeyword"));
            this.m_helpProviderDialog.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(objResource.GetObject("$this.HelpNavigator"))));
            this.Name = "AuxFilesDialog";
            this.PersistLocation = true;
            this.m_helpProviderDialog.SetShowHelp(this, ((bool)(objResource.GetObject("$this.ShowHelp"))));
            this.m_tableLayoutPanelButtonRow.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
        
        /// <summary>
        /// Setting DialogResult before Close makes ShowDialog return OK to the caller.
        /// </summary>
        private void m_btnOk_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        
        private void m_btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Returns null when the selection is null or empty. Otherwise it returns an array sized to
        /// the selection count. Items that are neither FileVersion nor FileVersionExplorerObject
        /// are skipped and leave null slots at the end. For example, 3 selected items with 1 of
        /// another type give a length-3 array whose last element is null.
        /// </summary>
        public FileVersion[] GetSelections()
        {

            IList arraySelected = m_auxFilesControl.GetSelectedFiles();              // Get files.
            if (null != arraySelected && arraySelected.Count > 0)
            {
                FileVersion[] fileVersions = new FileVersion[arraySelected.Count];
                int i = 0;
                foreach(var file in arraySelected)
                {
                    if(file is FileVersion)
                    {
                        fileVersions[i++] = (FileVersion)file;
                    }
                    else if(file is FileVersionExplorerObject)
                    {
                        fileVersions[i++] = ((FileVersionExplorerObject)file).FileVersion;
                    }
                }

                return fileVersions;                                                 // Just the array.
            }
            return null;
        }

        /// <summary>
        /// True when any file passed to the constructor was cloaked and therefore left out of the
        /// list.
        /// </summary>
        public bool FileCloaked()
        {
            return m_fileCloaked;
        }

        private void m_btnHelp_Click(object sender, System.EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Clicking the bar shows the full cloaked-objects message, because the bar itself only
        /// shows the short text.
        /// </summary>
        void PopupMessageBarControl_Click(object sender, EventArgs e)
        {
            Library.ShowError(Resource.permissionsCloakedObjects, Resource.inadequatePermissionsTitle);
        }
	}
}
