using System;
using System.Collections;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;

using Connectivity.Explorer.Document;
using Connectivity.Request.Document.Currency;

namespace Connectivity.Explorer.Document.Controls
{
	/// <summary>
	/// Hosts several views in one panel, with one visible at a time. Each view is switched in by
	/// the button given to AddView.
	/// </summary>
	public class ExplorerViewControl : System.Windows.Forms.UserControl, IExplorerViewModelProvider
	{
		private object m_selectedNode;
		ArrayList m_modelData = new ArrayList();
		private VaultActionBasePlugin m_currentView;

		protected System.Windows.Forms.Label m_viewStatusBar;
		private System.Windows.Forms.Panel m_viewPanel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public ExplorerViewControl()
		{
			InitializeComponent();
		}

		#region Private
		#region Component Designer generated code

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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplorerViewControl));
			this.m_viewStatusBar = new System.Windows.Forms.Label();
			this.m_viewPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_viewStatusBar
			// 
			resources.ApplyResources(this.m_viewStatusBar, "m_viewStatusBar");
			this.m_viewStatusBar.Name = "m_viewStatusBar";
			// 
			// m_viewPanel
			// 
			resources.ApplyResources(this.m_viewPanel, "m_viewPanel");
			this.m_viewPanel.BackColor = System.Drawing.SystemColors.Control;
			this.m_viewPanel.Name = "m_viewPanel";
			// 
			// ExplorerViewControl
			// 
			this.Controls.Add(this.m_viewPanel);
			this.Controls.Add(this.m_viewStatusBar);
			this.Name = "ExplorerViewControl";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}

		#endregion
		#endregion

		#region IExplorerViewModelProvider Members
		public ArrayList ModelData
		{
			get
			{
				// Returns the live list. Changing its contents does not call OnModelDataChanged;
				// only assigning a new list does.
				return m_modelData;
			}
			set
			{
				m_modelData = value;
				OnModelDataChanged();
			}
		}
		/// <summary>
		/// Just a place holder for the moment, this pointer is to signal a change in the view host control.
		/// </summary>
		protected virtual void OnModelDataChanged()
		{
		}

		public object SelectedObject
		{
			get
			{
				return m_selectedNode;
			}
			set
			{
				// Any value that is not a PluginOperationNode, null included, is stored as null.
				m_selectedNode = value as Connectivity.Explorer.Document.PluginOperationNode;
				
			}
		}

		#endregion
		#region Public
		/// <summary>
		/// The view starts hidden and is shown only when its button is clicked. The button's Tag is
		/// how the click handler finds the view. The CheckButton overload below follows the same
		/// steps.
		/// </summary>
		public void AddView(System.Windows.Forms.RadioButton viewBtn, VaultActionBasePlugin viewControl)
		{
			this.SuspendLayout();

			// Set the visibility properties of the window
			viewControl.Dock = DockStyle.Fill;
			viewControl.Visible = false;
			viewControl.ModelProvider = this;

			// Add the control to the panel collection
			this.m_viewPanel.Controls.Add(viewControl);
			// Add the buttons as the window tags.  When we select the buttons 
			// we can search it's collection for the view to set visible.
			viewBtn.Tag = viewControl;
			viewBtn.Click += new System.EventHandler(this.ViewButtonClick);

			this.ResumeLayout(false);
		}
		public void AddView(DevExpress.XtraEditors.CheckButton viewBtn, VaultActionBasePlugin viewControl)
		{
			this.SuspendLayout();

			// Set the visibility properties of the window
			viewControl.Dock = DockStyle.Fill;
			viewControl.Visible = false;
			viewControl.ModelProvider = this;

			// Add the control to the panel collection
			this.m_viewPanel.Controls.Add(viewControl);
			// Add the buttons as the window tags.  When we select the buttons 
			// we can search it's collection for the view to set visible.
			viewBtn.Tag = viewControl;
			viewBtn.Click += new System.EventHandler(this.ViewCheckButtonClick);

			this.ResumeLayout(false);
		}

		public void SetStatusText(string statusText)
		{
			// Invoke is synchronous, so a caller off the UI thread waits until the label is
			// updated. Without a main form, the label is set on the calling thread.
			Form mainForm = Common.CommonApp.Instance.MainForm;
			if (mainForm != null)
			{
				if (mainForm.InvokeRequired)
				{
					// If we are not on the ui thread we need to invoke our call on the main form.
					mainForm.Invoke(new SetStatusTextDelegate(SetStatusTextHelper), new object[] { statusText });
					return;
				}
			}
			SetStatusTextHelper(statusText);
		}

		private delegate void SetStatusTextDelegate(string statusText);

		private void SetStatusTextHelper(string statusText)
		{
			// Watch for cross-thread Illegal operations - we can hit this
			// call from the ui and from the Job Event thread.
			m_viewStatusBar.Text = statusText;
		}

		/// <summary>
		/// Call when the underly scope of data has been modified outside of
		/// the Document's operation.  I.e. someone externally saved a new
		/// version of a file but didn't use our version saving method, so
		/// we don't get the event.  An example would be autodesk product
		/// file save.
		/// </summary>
		public void ResetCurrentView()
		{
			// Nothing to refresh until a view has been selected.
			if(m_currentView == null)
				return;

			// Do a visible toggle on our current view so that it updates when the 
			// extender is re-entered.
			m_currentView.Visible = false;
			// Follows the same hide, deactivate, show, activate order as a button switch, so the
			// view reloads as if it had been reselected.
			m_currentView.DeactivateView();
			m_currentView.Visible = true;
			m_currentView.ActivateView();	
		}
		#endregion

		#region Protected
		protected void ViewButtonClick(object sender, System.EventArgs e)
		{
			System.Windows.Forms.RadioButton btn = sender as System.Windows.Forms.RadioButton;
			if(btn != null)
			{
				VaultActionBasePlugin win = btn.Tag as VaultActionBasePlugin;
				if(win != null)
				{
					// Can't set none.
					if(m_currentView != win)
					{
						// Clicking the current view's button does nothing. The old view is hidden
						// and deactivated before the new one is shown and activated, and no click
						// clears the current view.
						if(m_currentView != null)
						{
							m_currentView.Visible = false;
							m_currentView.DeactivateView();
						}
						win.Visible = true;
						m_currentView = win;
						m_currentView.ActivateView();
					}
				}
			}
		}
		/// <summary>
		/// Performs the same switch as ViewButtonClick, for views added with a CheckButton.
		/// </summary>
		protected void ViewCheckButtonClick(object sender, System.EventArgs e)
		{
			DevExpress.XtraEditors.CheckButton btn = sender as DevExpress.XtraEditors.CheckButton;
			if(btn != null)
			{
				VaultActionBasePlugin win = btn.Tag as VaultActionBasePlugin;
				if(win != null)
				{
					// Can't set none.
					if(m_currentView != win)
					{
						if(m_currentView != null)
						{
							m_currentView.Visible = false;
							m_currentView.DeactivateView();
						}
						win.Visible = true;
						m_currentView = win;
						m_currentView.ActivateView();
					}
				}
			}
		}
		#endregion
	}
}
