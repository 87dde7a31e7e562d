/*
 * An admin tab that hosts one ManageDistribOptionsControl, lays it out from the class's resources,
 * and passes the tool rights it is initialized with on to that control. Its own tab type is the
 * general admin tool.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;

using VDF = Autodesk.DataManagement.Client.Framework;

namespace Connectivity.Explorer.Document.Admin
{
    public class ClientConfigurationAdminPage : Connectivity.Explorer.Admin.AdminTab, Connectivity.Explorer.Admin.IAdminInitializer
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created in InitializeComponent, so it exists before Initialize can be called on a
        /// constructed page.
        /// </summary>
        private ManageDistribOptionsControl m_manageDistribOptionsControl;

        public ClientConfigurationAdminPage()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The result is exactly the hosted control's result: false if the control refuses the
        /// given rights, true otherwise.
        /// </summary>
        public bool Initialize(Connectivity.Explorer.Admin.AdminToolRightsTypeEnum rightsType)
        {
            if (false == m_manageDistribOptionsControl.Initialize(rightsType))
            {
                return false;
            }
            return true;
        }
        
        public override Connectivity.Explorer.Admin.AdminToolRightsTypeEnum AdminTabType
        {
            get
            {
                return Connectivity.Explorer.Admin.AdminToolRightsTypeEnum.AdminTool;
            }

        }

        public override string Label
        {
            get { return Document.Resource.AdminDialogClientConfigTabCaption; }
        }

        public override string HelpKeyword
        {
            get { return "ID_CLIENT_CONFIG_TAB.htm"; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientConfigurationAdminPage));
            this.m_manageDistribOptionsControl = new ManageDistribOptionsControl();
            this.SuspendLayout();
            // 
            // m_manageDistribOptionsControl
            // 
            resources.ApplyResources(this.m_manageDistribOptionsControl, "m_manageDistribOptionsControl");
            this.m_manageDistribOptionsControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_manageDistribOptionsControl.Name = "m_manageDistribOptionsControl";
            // 
            // ClientConfigurationAdminPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_manageDistribOptionsControl);
            this.Name = "ClientConfigurationAdminPage";
            this.ResumeLayout(false);
        }
    }
}
