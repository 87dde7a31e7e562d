/*
 * Server-side integrations tab that holds no controls of its own, only the extra controls whose
 * types were registered through AddControlTypes. Initialize passes the rights type to each extra
 * control that implements IAdminInitializer and returns false at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Connectivity.Explorer.Admin;
using Connectivity.Explorer.Framework;
using Connectivity.Framework;

namespace Connectivity.Explorer.Document.Admin
{
    public class IntegrationsAdminPage : AdminTab, IAdminInitializer
    {
        /// <summary>
        /// Static, so registered types are shared by every instance of this page.
        /// </summary>
        private static List<Type> m_addtionalControlTypes = new List<Type>();

        private System.ComponentModel.IContainer components;

        public IntegrationsAdminPage()
        {
            InitializeComponent();

            // Extra controls are added in the constructor, so AddControlTypes must run before the
            // page is created for a type to appear.
            this.AddAdditionalControls(m_addtionalControlTypes);
        }
        
        public override string Label
        {
            get { return Resource.integrationsAdminPageTabName; }
        }

        public override string HelpKeyword
        {
            get { return "ID_ADMIN_INTEGRATIONTAB.htm"; }
        }

        public override AdminToolRightsTypeEnum AdminTabType
        {
            get { return AdminToolRightsTypeEnum.Server; }
        }

        /// <summary>
        /// Skips types that are already registered, so each type is added only once.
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

        /// <summary>
        /// With no extra controls, or none that implement IAdminInitializer, this returns true.
        /// </summary>
        public bool Initialize(AdminToolRightsTypeEnum rightsType)
        {
            foreach (UserControl userControl in m_addtionalControls)
            {
                var adminInitializer = userControl as IAdminInitializer;
                if (adminInitializer != null && !adminInitializer.Initialize(rightsType))
                {
                    return false;
                }
            }

            return true;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntegrationsAdminPage));
            this.SuspendLayout();
            // 
            // IntegrationsAdminPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IntegrationsAdminPage";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
