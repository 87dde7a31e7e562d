/*
 * An admin tab for collaboration settings whose contents come from control types registered
 * through the static AddControlTypes. The constructor hands the registered types to
 * AddAdditionalControls. Initialize then passes the tool rights to every control in
 * m_addtionalControls that implements IAdminInitializer. Registration is shared across all
 * instances, so types must be registered before a page is constructed for that page to receive
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Connectivity.Explorer.Framework;

using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Connectivity.Application.VaultBase;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Forms.UX;
using Connectivity.Explorer.Document.Services;

namespace Connectivity.Explorer.Document.Admin
{
    public class CollaborationAdminPage : Connectivity.Explorer.Admin.AdminTab, Connectivity.Explorer.Admin.IAdminInitializer
    {
        /// <summary>
        /// Static, so every page instance sees the same registrations, and they last for the life
        /// of the process.
        /// </summary>
        private static List<Type> m_addtionalControlTypes = new List<Type>();
        private System.ComponentModel.IContainer components = null;

        public CollaborationAdminPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the page's own resources and layout are applied
            // before the extra controls are added.
            AddAdditionalControls(m_addtionalControlTypes);
        }

        /// <summary>
        /// Stops at the first control whose Initialize returns false, and the remaining controls
        /// are never initialized. Controls that don't implement IAdminInitializer are skipped, and
        /// with no controls the result is true.
        /// </summary>
        public bool Initialize(Connectivity.Explorer.Admin.AdminToolRightsTypeEnum rightsType)
        {
            foreach (UserControl uc in m_addtionalControls)
            {
                Connectivity.Explorer.Admin.IAdminInitializer adminInitializer = uc as Connectivity.Explorer.Admin.IAdminInitializer;
                if (null != adminInitializer)
                {
                    if (!adminInitializer.Initialize(rightsType))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override Connectivity.Explorer.Admin.AdminToolRightsTypeEnum AdminTabType
        {
            get
            {
                return Connectivity.Explorer.Admin.AdminToolRightsTypeEnum.CollaborationTool;
            }

        }

        public override string Label
        {
            get { return Document.Resource.collaborateAdminPageTabName; }
        }

        public override string HelpKeyword
        {
            get { return "ID_ADMIN_COLLABORATION_TAB.htm"; }
        }

        /// <summary>
        /// A type already present is not added again, so registering [A, B] and then [B, C] leaves
        /// [A, B, C] in first-seen order.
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollaborationAdminPage));
            this.SuspendLayout();
            // 
            // CollaborationAdminPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CollaborationAdminPage";
            this.ResumeLayout(false);
        }
    }
}
