/*
 * A settings panel with a heading, a label, a picture and one button that opens a
 * DwfAttachmentsDialog. The constructor builds the controls from the resource file and then sets
 * the picture's image. Clicking the button shows the dialog modally under a wait cursor, and any
 * exception is reported through ShowError. Initialize and ValidData report success without
 * checking anything, so this panel never blocks the admin host.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using static Autodesk.DataManagement.Client.Framework.Forms.Library;

using Connectivity.Common;
using Connectivity.Common.Utils;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Admin;


namespace Connectivity.Explorer.Document.Admin
{
    public class DwfAttachmentsControl : System.Windows.Forms.UserControl, IAdminInitializer
    {
        #region private variables
        private System.Windows.Forms.Label label4;
        private DevExpress.XtraEditors.SimpleButton m_defineButton;
        private System.Windows.Forms.PictureBox m_pictureBox;
        private Connectivity.Common.HeaderLabelControl m_headerLabelControl;
        private System.ComponentModel.Container components;
      #endregion

        #region event handlers

        /// <summary>
        /// InitializeComponent must run first because it creates m_pictureBox; the image assigned
        /// after it replaces any image the resource file applied.
        /// </summary>
        public DwfAttachmentsControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Show brand appropriate images
            m_pictureBox.Image = FrameworkImages.GetImage(FrameworkImages.ImageIds32.GroupAndUsers);
        }

       // ********************************************************************************

        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            // The rights type is not consulted, so every caller gets a usable panel.
            return true;
        }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose (disposing true), not from
            // the finalizer path.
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DwfAttachmentsControl));
         this.m_defineButton = new DevExpress.XtraEditors.SimpleButton();
         this.label4 = new System.Windows.Forms.Label();
         this.m_pictureBox = new System.Windows.Forms.PictureBox();
         this.m_headerLabelControl = new Connectivity.Common.HeaderLabelControl();
         ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
         this.SuspendLayout();
         // 
         // m_defineButton
         // 
         resources.ApplyResources(this.m_defineButton, "m_defineButton");
         this.m_defineButton.Name = "m_defineButton";
         this.m_defineButton.Click += new EventHandler(this.m_defineButton_Click);
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         // 
         // m_pictureBox
         // 
         resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
         this.m_pictureBox.Name = "m_pictureBox";
         this.m_pictureBox.TabStop = false;

        // 
          // m_headerLabelControl
          // 
          resources.ApplyResources(this.m_headerLabelControl, "m_headerLabelControl");
          this.m_headerLabelControl.DrawLineOnly = false;
          this.m_headerLabelControl.Name = "m_headerLabelControl";
          this.m_headerLabelControl.TabStop = false;
          // 
          // DwfAttachmentsControl
          // 
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
          this.Controls.Add(this.m_headerLabelControl);
          this.Controls.Add(this.m_pictureBox);
          this.Controls.Add(this.m_defineButton);
          this.Controls.Add(this.label4);
          resources.ApplyResources(this, "$this");
          this.Name = "DwfAttachmentsControl";
          this.Load += new EventHandler(this.DwfAttachmentsControl_Load);
         ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
         this.ResumeLayout(false);

      }
      #endregion
        
      /// <summary>
      /// The handler returns early inside the designer, and in a running application it does no
      /// further work either.
      /// </summary>
      private void DwfAttachmentsControl_Load(object sender, EventArgs e)
      {
          if (CommonApp.DesignMode)
              return;
      }

      private void m_enableDWFAttachmentOptionsCheckBox_CheckedChanged(object sender, EventArgs e)
      {
      }

      private void m_enableDWFPublichFolderLocationCheckBox_CheckedChanged(object sender, EventArgs e)
      {
          // The work is passed to UpdateDWFLocationDirectoryStatus, which has an empty body.
          UpdateDWFLocationDirectoryStatus();
      }

      private void UpdateDWFLocationDirectoryStatus()
      {
      }

        public bool ValidData(bool messagesOn)
        {
            return true;

        }

        // **********************************************************
        private void m_defineButton_Click(object sender, EventArgs e)
        {
            // The wait cursor stays on for as long as the modal dialog is open, and the using
            // block restores it even when an exception escapes.
            using (new CurrentCursorChanger(Cursors.WaitCursor))
            {
                try
                {
                    // Let them define the settings
                    using (DwfAttachmentsDialog dlg = new DwfAttachmentsDialog())
                    {
                        dlg.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Errors from creating or showing the dialog are shown to the user instead of
                    // leaving the click handler.
                    ShowError(ex, null);
                }
            }
        }
        #endregion
    }
}
