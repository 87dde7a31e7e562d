/*
 * User control that holds a single NavigationItem, the folder navigator, which callers fetch
 * through GetNavigationItem. InitializeComponent creates the item with its captions from resources
 * and a fixed Guid. The constructor then gives it the folder icon and a navigation pane built for
 * the object type registered for DocFolder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for VaultNavigator.
	/// </summary>
	public class VaultNavigator : System.Windows.Forms.UserControl
	{
		private NavigationItem m_folderNavigator;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public VaultNavigator()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_folderNavigator.ImageIndex = FrameworkImages.GetImageIndex(FrameworkImages.ImageIds16.Folder);
			// Looked up from the application's type manager, so ExplorerApp.Application and its
			// registered types must be set up before this control is constructed.
			IExplorerObjectType folderObjectType = ExplorerApp.Application.ExplorerTypeManager[typeof(DocFolder)];
			m_folderNavigator.ExplorerControl = new ExplorerNavPane(folderObjectType);
		}

		public NavigationItem GetNavigationItem()
		{
			return m_folderNavigator;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VaultNavigator));
			this.m_folderNavigator = new Connectivity.Explorer.Framework.NavigationItem();
			// 
			// m_folderNavigator
			// 
			this.m_folderNavigator.Caption = resources.GetString("m_folderNavigator.Caption");
			this.m_folderNavigator.Guid = new System.Guid("5fd17c82-c489-4ba0-82f7-9648c418b222");
			this.m_folderNavigator.MenuCaption = resources.GetString("m_folderNavigator.MenuCaption");
			// 
			// VaultNavigator
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "VaultNavigator";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
		}
		#endregion
	}
}
