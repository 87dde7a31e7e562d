// Stand-in for the host explorer shell: the administration pages' base and the plug-in interface the host loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Admin
{
    public enum AdminToolRightsTypeEnum { Client, Server, Visualization, AdminTool, CollaborationTool }

    /// <summary>A page of the Administration dialog.</summary>
    public class AdminTab : UserControl
    {
        /// <summary>A page scrolls when its controls and extensions pass the dialog's height.</summary>
        public AdminTab() { AutoScroll = true; }

        public virtual string Label => GetType().Name;
        public virtual string HelpKeyword => null;
        public virtual AdminToolRightsTypeEnum AdminTabType => AdminToolRightsTypeEnum.Server;

        /// <summary>The extension controls added to the page.</summary>
        protected List<UserControl> m_addtionalControls = new List<UserControl>();
        public IList<UserControl> AdditionalControls => m_addtionalControls;

        /// <summary>Adds one control of each type below the page's controls (extensions to the page), at the pages' 10-px margin.</summary>
        protected void AddAdditionalControls(IEnumerable<Type> controlTypes)
        {
            int y = Controls.Count == 0 ? 10 : Controls.Cast<Control>().Max(c => c.Bottom);
            foreach (Type t in controlTypes ?? new Type[0])
            {
                if (!(Activator.CreateInstance(t) is Control c)) continue;
                c.Location = new System.Drawing.Point(10, y);
                y += c.Height;
                Controls.Add(c);
                if (c is UserControl uc) m_addtionalControls.Add(uc);
            }
        }
    }

    /// <summary>An administration page that sets itself up for the rights the user has.</summary>
    public interface IAdminInitializer
    {
        bool Initialize(AdminToolRightsTypeEnum rightsType);
    }

    public enum ComplianceEnum { Compliant, Error, NonCompliantFormat, NonCompliantWriteBack, NonCompliantWriteBackAndFormat, NotCalculated, Pending }
    public enum UpdateType { Apply, ApplyAll, Cancel }
}

namespace Connectivity.Application.VaultBase
{
    /// <summary>A plug-in of the vault explorer.</summary>
    public interface IVaultApplicationBasePlugin
    {
        void Initialize();
        void LoadComplete();
        void Uninitialize();
        ArrayList ExplorerObjectTypes { get; }
        ArrayList AdministrationTabs { get; }
    }
}
