/*
 * Holds a button that opens the duplicate-search settings dialog, but only after checking that the
 * server supports duplicate search. The support check and the dialog both run under a wait cursor.
 * If the server lacks support, an error with a help link is shown instead, and any exception
 * raised along the way is reported in an error box.
 */
using System;
using System.ComponentModel;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Framework.Vault;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Admin
{
    public class DuplicateSearchConfigrationControl : UserControl, IAdminInitializer
    {
        private IContainer components;
        private Connectivity.Common.HeaderLabelControl headerLabelControl2;
        private Label m_duplicateSearchOptionsLabel1;
        private DevExpress.XtraEditors.SimpleButton m_duplicateSearchOptionsButton1;
        private PictureBox pictureBox1;

        public DuplicateSearchConfigrationControl()
        {
            InitializeComponent();
            // The icon is set after InitializeComponent because pictureBox1 only exists once that
            // method has run.
            pictureBox1.Image = DocImages.GetImage(DocImages.ImageIds32.VaultSettings);
        }

        /// <summary>
        /// Returns true for every rights type; the control has no rights-dependent setup.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DuplicateSearchConfigrationControl));
            pictureBox1 = new PictureBox();
            m_duplicateSearchOptionsLabel1 = new Label();
            m_duplicateSearchOptionsButton1 = new DevExpress.XtraEditors.SimpleButton();
            headerLabelControl2 = new Connectivity.Common.HeaderLabelControl();
            ((ISupportInitialize)(pictureBox1)).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // m_duplicateSearchOptionsLabel1
            // 
            resources.ApplyResources(m_duplicateSearchOptionsLabel1, "m_duplicateSearchOptionsLabel1");
            m_duplicateSearchOptionsLabel1.Name = "m_duplicateSearchOptionsLabel1";
            // 
            // m_duplicateSearchOptionsButton1
            // 
            resources.ApplyResources(m_duplicateSearchOptionsButton1, "m_duplicateSearchOptionsButton1");
            m_duplicateSearchOptionsButton1.Name = "m_duplicateSearchOptionsButton1";
            m_duplicateSearchOptionsButton1.Click += m_duplicateSearchOptionsButton1_Click;
            // 
            // headerLabelControl2
            // 
            resources.ApplyResources(headerLabelControl2, "headerLabelControl2");
            headerLabelControl2.DrawLineOnly = false;
            headerLabelControl2.Name = "headerLabelControl2";
            headerLabelControl2.TabStop = false;
            // 
            // DuplicateSearchConfigrationControl
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(m_duplicateSearchOptionsButton1);
            Controls.Add(m_duplicateSearchOptionsLabel1);
            Controls.Add(headerLabelControl2);
            Controls.Add(pictureBox1);
            Name = "DuplicateSearchConfigrationControl";
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)(pictureBox1)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private void m_duplicateSearchOptionsButton1_Click(object sender, EventArgs e)
        {
            // The wait cursor is shown for the server check and the dialog and is restored when
            // the using block ends, even on return or exception.
            using (new Connectivity.Common.Utils.CurrentCursorChanger(Cursors.WaitCursor))
            {
                try
                {
                    bool doesServerSupportDS = DuplicateSearchSettings.DoseServerSupportDS();
                    if (!doesServerSupportDS)
                    {
                        // Shows an error that points to a help topic, then returns without opening
                        // the settings dialog.
                        Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(
                            Resource.serverNotSupportDuplicateSearch,
                            ExplorerApp.Application.Title,
                            Resource.learnDetailsHelpLink,
                            "ID_DUPLICATESEARCH_HOWTO");

                        return;
                    }
                    // The dialog is shown modally and disposed as soon as it closes.
                    using (DuplicateSearchSettingsDailog duplicateSearchSettingsDailog = new DuplicateSearchSettingsDailog())
                    {
                        duplicateSearchSettingsDailog.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the server check or from the dialog are reported here instead of
                    // being passed on to the caller.
                    Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(ex, null);
                }
            }
        }
    }
}
