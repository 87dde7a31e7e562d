using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Connectivity.Common;
using DevExpress.Utils;

namespace Connectivity.Explorer.Document.Controls
{
	/// <summary>
	/// Base user control for vault action plugins.
	/// </summary>
	public class VaultActionBasePlugin : System.Windows.Forms.UserControl
	{
		private IExplorerViewModelProvider m_modelProvider = null;
		private bool m_isLoaded = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public VaultActionBasePlugin()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
	
		#region Overridden Message Handlers

		/// <summary>
		/// In the designer nothing is populated. Once loaded, later ModelProvider assignments
		/// populate right away instead of waiting for load.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if(! this.DesignMode)
			{
				m_isLoaded = true;
				// if we've got a view model, this must be a late load,
				//	meaning we've already gotten the model
				//	so populate ourselves
				this.PopulateViewModel();
			}
			base.OnLoad(e);
		}

		#endregion

		#region Public Properties


		/// <summary>
		/// The Model object for this ExtensibleView
		/// </summary>
		public IExplorerViewModelProvider ModelProvider
		{
			get
			{
				return m_modelProvider;
			}
			set
			{
				// Unsubscribe before subscribing so repeated assignments never leave more than one
				// handler attached.
				ExplorerModelEventManager.EventManager.DataChangedEvent -= new ExplorerModelEventManager.ExplorerModelDataChanged(OnModelNodeChanged);
				m_modelProvider = value;
				if(m_isLoaded)
				{
					// if we've got a view model, this must be a late load,
					//	meaning we've already gotten the model
					//	so populate ourselves
					this.PopulateViewModel();
				}
				ExplorerModelEventManager.EventManager.DataChangedEvent += new ExplorerModelEventManager.ExplorerModelDataChanged(OnModelNodeChanged);
			}
		}

		#endregion

		#region Virtual Methods

		public virtual void ActivateView()
		{
		}

		public virtual void DeactivateView()
		{
		}

		protected virtual void PopulateViewModel()
		{
		}

        /// <summary>
        /// Called when model nodes change. Override to handle the change.
        /// </summary>
        /// <param name="nodes"></param>
		protected virtual void OnModelNodeChanged(ICollection nodes)
		{
		}

		#endregion

		#region Dispose

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The handler is detached and the manager released on both dispose paths, including
			// finalization.
			ExplorerModelEventManager.EventManager.DataChangedEvent -= new ExplorerModelEventManager.ExplorerModelDataChanged(OnModelNodeChanged);
			ExplorerModelEventManager.Release();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();

				}
			}
			base.Dispose( disposing );
		}

		#endregion

		/// <summary>
		/// Sets the ViewStyles to the correct font
		/// </summary>
		/// <param name="styles"></param>
		protected void SetStyleFont(ViewStyleHashtable styles)
		{
			// Styles keep their own font when no icon title font is available.
			Font f = Connectivity.Common.SystemFonts.IconTitleFont;
			if(f != null)
			{
				foreach (ViewStyle style in styles.Values)
				{
					style.Font = f;
				}
			}
		}

        #region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// VaultActionBasePlugin
			// 
			this.Name = "VaultActionBasePlugin";
			this.ResumeLayout(false);
		}

		#endregion
    }
}
