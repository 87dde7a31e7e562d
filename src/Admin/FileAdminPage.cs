/*
 * Client-side file administration tab. It holds an options control and a working-folder control,
 * plus any extra controls whose types were registered through AddControlTypes. On Load the
 * working-folder control is moved directly below the options control, and the registered extra
 * controls are added. Initialize passes the rights type first to the options control and then to
 * the working-folder control. After that it reaches each extra control that implements
 * IAdminInitializer, and the first failure stops the chain with false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Common;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Framework;
using Autodesk.DataManagement.Client.Framework.Forms.Themes;
using System.Drawing;
using Connectivity.Application.VaultBase;

namespace Connectivity.Explorer.Document.Admin
{
    public class FileAdminPage : AdminTab, IAdminInitializer
    {
        /// <summary>
        /// Static, so registered types are shared by every instance of this page.
        /// </summary>
        private static List<Type> m_addtionalControlTypes = new List<Type>();

        private System.ComponentModel.IContainer components;
        private OptionsControl optionsControl1;
        private WorkingFolderControl workingFolderControl1;

        public FileAdminPage()
        {
            InitializeComponent();

            this.Load += new EventHandler(FileAdminPage_Load);
        }

        void FileAdminPage_Load(object sender, EventArgs e)
        {
            // Layout changes and extra controls are skipped in design mode.
            if (CommonApp.DesignMode)
            {
                return;
            }

            // Keeps the working-folder control's X position but sets its Y to the options
            // control's bottom edge, so with options at Y 10 and 100 tall it moves to Y 110.
            Point location = new Point(this.workingFolderControl1.Location.X, this.optionsControl1.Location.Y + this.optionsControl1.Height);
            this.workingFolderControl1.Location = location;

            // Extra control types are read at Load time, so types registered after this page has
            // loaded are not added to it.
            this.AddAdditionalControls(m_addtionalControlTypes);

            this.AutoScaleMode = AutoScaleMode.Font;
        }

        public bool Initialize(AdminToolRightsTypeEnum rightsEnum)
        {
            if (!this.optionsControl1.Initialize(rightsEnum))
            {
                return false;
            }

            if (!this.workingFolderControl1.Initialize(rightsEnum))
            {
                return false;
            }

            // Extra controls that do not implement IAdminInitializer are skipped rather than
            // treated as failures.
            foreach (UserControl userControl in m_addtionalControls)
            {
                var adminInitializer = userControl as IAdminInitializer;
                if (adminInitializer != null && !adminInitializer.Initialize(rightsEnum))
                {
                    return false;
                }
            }

            return true;
        }

        public override string Label
        {
            get { return Resource.filesAdminPageTabName; }
        }

        public override string HelpKeyword
        {
            get { return "ID_fileAdminPage.htm"; }
        }

        public override AdminToolRightsTypeEnum AdminTabType
        {
            get { return AdminToolRightsTypeEnum.Client; }
        }

        /// <summary>
        /// Adds each type at most once, so repeated registrations do not add duplicate controls.
        /// </summary>
        public static void AddControlTypes(List<Type> controlTypes)
        {
            foreach (Type type in controlTypes)
            {
                if (!m_addtionalControlTypes.Contains(type))
                {
                    m_addtionalControlTypes.Add(type);
                }
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileAdminPage));
            this.optionsControl1 = new Connectivity.Explorer.Document.Admin.OptionsControl();
            this.workingFolderControl1 = new Connectivity.Explorer.Document.Admin.WorkingFolderControl();
            this.SuspendLayout();
            // 
            // optionsControl1
            // 
            resources.ApplyResources(this.optionsControl1, "optionsControl1");
            this.optionsControl1.Name = "optionsControl1";
            // 
            // workingFolderControl1
            // 
            resources.ApplyResources(this.workingFolderControl1, "workingFolderControl1");
            this.workingFolderControl1.Name = "workingFolderControl1";
            // 
            // FileAdminPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.workingFolderControl1);
            this.Controls.Add(this.optionsControl1);
            this.Name = "FileAdminPage";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
