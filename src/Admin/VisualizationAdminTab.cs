/*
 * Visualization page of the admin tool, holding three fixed option panels plus extra panels whose
 * types are registered through the static AddControlTypes. The constructor passes the registered
 * type list to the base AddAdditionalControls, so registration has to happen before a tab is
 * created. Initialize runs the fixed panels and then each extra panel that implements
 * IAdminInitializer, and returns false at the first one that fails. Extra panels receive
 * AdminTabType rather than the caller's rightsType. The type registry is static and shared by
 * every instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Connectivity.Explorer.Admin;

namespace Connectivity.Explorer.Document.Admin
{
	public class VisualizationAdminTab : AdminTab, IAdminInitializer
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DwfAttachmentsControl m_dwfAttachmentsControl;
        private VisualizationManagementControl visualizationManagementControl1;
		private VisualizationPublishOptionsControl m_visualizationPublishOptionsControl;

		public VisualizationAdminTab()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Reads the static registry at construction, so only types added before this point are
			// passed here.
			AddAdditionalControls(m_addtionalControlTypes);
		}

		#region Interface IAdminInitializer implementation
		/// <summary>
		/// This is valid for Explorer Document Administration dll.
		/// </summary>		
		public bool Initialize(AdminToolRightsTypeEnum rightsType)
		{
			// Order matters: the first panel that returns false stops the rest from initializing.
			if (!m_dwfAttachmentsControl.Initialize(rightsType))
				return false;

            if (!visualizationManagementControl1.Initialize(rightsType))
                return false;

			if (!m_visualizationPublishOptionsControl.Initialize(rightsType))
				return false;

			// Extra panels that do not implement IAdminInitializer are skipped. The others are
			// given AdminTabType, which is always Visualization here.
			foreach (UserControl userControl in AdditionalControls)
			{
				IAdminInitializer adminInit = userControl as IAdminInitializer;
				if (adminInit != null)
					if (!adminInit.Initialize(AdminTabType))
						return false;
			}

			return true;
		}
		#endregion

		#region Public Members

		/// <summary>
		/// This is valid for Explorer Document Administration dll.
		/// </summary>		
		public override string Label
		{
			get { return Resource.VisualizationAdminPageTabName; }
		}

		/// <summary>
		/// This is valid for Explorer Document Administration dll.
		/// </summary>		
		public override string HelpKeyword
		{
			get { return "ID_visualizationAdminPage.htm"; }
		}

		/// <summary>
		/// Returns appropriate Admin Tab type.
		/// </summary>
		public override AdminToolRightsTypeEnum AdminTabType
		{
			get { return AdminToolRightsTypeEnum.Visualization; }
		}

		/// <summary>
		/// Adds each type not already present, keeping first-seen order. Duplicates inside one call
		/// are also dropped: adding [A, B, A] to [B] gives [B, A].
		/// </summary>
		public static void AddControlTypes(List<Type> controlTypes)
		{
			foreach (Type t in controlTypes)
			{
				if (!m_addtionalControlTypes.Contains(t))
					m_addtionalControlTypes.Add(t);
			}
		}
		#endregion Public members

		#region Private Members
		/// <summary>
		/// Static, so the registry outlives any one tab and is shared by all of them.
		/// </summary>
		protected static List<Type> m_addtionalControlTypes = new List<Type>();

		#endregion Private Members

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualizationAdminTab));
            this.m_visualizationPublishOptionsControl = new Connectivity.Explorer.Document.Admin.VisualizationPublishOptionsControl();
            this.visualizationManagementControl1 = new Connectivity.Explorer.Document.Admin.VisualizationManagementControl();
            this.m_dwfAttachmentsControl = new Connectivity.Explorer.Document.Admin.DwfAttachmentsControl();
            this.SuspendLayout();
            // 
            // m_visualizationPublishOptionsControl
            // 
            resources.ApplyResources(this.m_visualizationPublishOptionsControl, "m_visualizationPublishOptionsControl");
            this.m_visualizationPublishOptionsControl.Name = "m_visualizationPublishOptionsControl";
            // 
            // visualizationManagementControl1
            // 
            resources.ApplyResources(this.visualizationManagementControl1, "visualizationManagementControl1");
            this.visualizationManagementControl1.Name = "visualizationManagementControl1";
            // 
            // m_dwfAttachmentsControl
            // 
            resources.ApplyResources(this.m_dwfAttachmentsControl, "m_dwfAttachmentsControl");
            this.m_dwfAttachmentsControl.Name = "m_dwfAttachmentsControl";
            // 
            // VisualizationAdminTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_visualizationPublishOptionsControl);
            this.Controls.Add(this.visualizationManagementControl1);
            this.Controls.Add(this.m_dwfAttachmentsControl);
            this.Name = "VisualizationAdminTab";
            this.ResumeLayout(false);

        }
		#endregion
	}
}
