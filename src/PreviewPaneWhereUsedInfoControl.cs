/*
 * Shows where-used counts for a document in a preview pane, the number of direct parents and total
 * parents, plus a check box for including parent versions. Each count property stores its value
 * and writes its decimal text into a value label. The check box state is reached through
 * IncludeParentVersions, and its change event through AddIncludeParentVersionsCheckChanged. As in
 * the sibling versions control, visibility and system colour changes reapply bold heading fonts.
 */
#region Using Directives
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Connectivity.Common;
#endregion

namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Summary description for PreviewPaneWhereUsedInfoControl.
	/// </summary>
	public class PreviewPaneWhereUsedInfoControl : System.Windows.Forms.UserControl
	{
        private int m_directParents;
        private int m_totalParents;
        private System.Windows.Forms.Label m_labelDirectParents;
        private System.Windows.Forms.Label m_labelTotalParents;
        private System.Windows.Forms.CheckBox m_checkBoxIncludeParentVersions;
        private System.Windows.Forms.Label m_labelDirectParentsValue;
        private System.Windows.Forms.Label m_labelTotalParentsValue;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PreviewPaneWhereUsedInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Both events lead to UpdateControlStyles, so the heading fonts track the system
            // icon-title font.
            this.SystemColorsChanged += new EventHandler( UpdateControlStyles );
            this.VisibleChanged += new EventHandler( UpdateControlStyles );
		}

        protected void UpdateControlStyles( object sender, EventArgs e )
        {
            // Hidden controls are skipped, and VisibleChanged reapplies the fonts when the control
            // reappears.
            if ( this.Visible )
            {
                Font iconTitleFont = Connectivity.Common.SystemFonts.IconTitleFont;
                // If no icon-title font is available, the fonts loaded from resources stay as they
                // are.
                if ( iconTitleFont != null )
                {                    
					m_labelDirectParents.Font = FontUtils.CreateDerivativeFont(iconTitleFont, iconTitleFont.Style | FontStyle.Bold);         
					m_labelTotalParents.Font = FontUtils.CreateDerivativeFont(iconTitleFont, iconTitleFont.Style | FontStyle.Bold);         
				}
            }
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreviewPaneWhereUsedInfoControl));
			this.m_labelDirectParents = new System.Windows.Forms.Label();
			this.m_labelTotalParents = new System.Windows.Forms.Label();
			this.m_labelDirectParentsValue = new System.Windows.Forms.Label();
			this.m_labelTotalParentsValue = new System.Windows.Forms.Label();
			this.m_checkBoxIncludeParentVersions = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_labelDirectParents
			// 
			this.m_labelDirectParents.AccessibleDescription = resources.GetString("m_labelDirectParents.AccessibleDescription");
			this.m_labelDirectParents.AccessibleName = resources.GetString("m_labelDirectParents.AccessibleName");
			this.m_labelDirectParents.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelDirectParents.Anchor")));
			this.m_labelDirectParents.AutoSize = ((bool)(resources.GetObject("m_labelDirectParents.AutoSize")));
			this.m_labelDirectParents.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelDirectParents.Dock")));
			this.m_labelDirectParents.Enabled = ((bool)(resources.GetObject("m_labelDirectParents.Enabled")));
			this.m_labelDirectParents.Font = ((System.Drawing.Font)(resources.GetObject("m_labelDirectParents.Font")));
			this.m_labelDirectParents.Image = ((System.Drawing.Image)(resources.GetObject("m_labelDirectParents.Image")));
			this.m_labelDirectParents.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectParents.ImageAlign")));
			this.m_labelDirectParents.ImageIndex = ((int)(resources.GetObject("m_labelDirectParents.ImageIndex")));
			this.m_labelDirectParents.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelDirectParents.ImeMode")));
			this.m_labelDirectParents.Location = ((System.Drawing.Point)(resources.GetObject("m_labelDirectParents.Location")));
			this.m_labelDirectParents.Name = "m_labelDirectParents";
			this.m_labelDirectParents.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelDirectParents.RightToLeft")));
			this.m_labelDirectParents.Size = ((System.Drawing.Size)(resources.GetObject("m_labelDirectParents.Size")));
			this.m_labelDirectParents.TabIndex = ((int)(resources.GetObject("m_labelDirectParents.TabIndex")));
			this.m_labelDirectParents.Text = resources.GetString("m_labelDirectParents.Text");
			this.m_labelDirectParents.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectParents.TextAlign")));
			this.m_labelDirectParents.Visible = ((bool)(resources.GetObject("m_labelDirectParents.Visible")));
			// 
			// m_labelTotalParents
			// 
			this.m_labelTotalParents.AccessibleDescription = resources.GetString("m_labelTotalParents.AccessibleDescription");
			this.m_labelTotalParents.AccessibleName = resources.GetString("m_labelTotalParents.AccessibleName");
			this.m_labelTotalParents.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelTotalParents.Anchor")));
			this.m_labelTotalParents.AutoSize = ((bool)(resources.GetObject("m_labelTotalParents.AutoSize")));
			this.m_labelTotalParents.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelTotalParents.Dock")));
			this.m_labelTotalParents.Enabled = ((bool)(resources.GetObject("m_labelTotalParents.Enabled")));
			this.m_labelTotalParents.Font = ((System.Drawing.Font)(resources.GetObject("m_labelTotalParents.Font")));
			this.m_labelTotalParents.Image = ((System.Drawing.Image)(resources.GetObject("m_labelTotalParents.Image")));
			this.m_labelTotalParents.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalParents.ImageAlign")));
			this.m_labelTotalParents.ImageIndex = ((int)(resources.GetObject("m_labelTotalParents.ImageIndex")));
			this.m_labelTotalParents.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelTotalParents.ImeMode")));
			this.m_labelTotalParents.Location = ((System.Drawing.Point)(resources.GetObject("m_labelTotalParents.Location")));
			this.m_labelTotalParents.Name = "m_labelTotalParents";
			this.m_labelTotalParents.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelTotalParents.RightToLeft")));
			this.m_labelTotalParents.Size = ((System.Drawing.Size)(resources.GetObject("m_labelTotalParents.Size")));
			this.m_labelTotalParents.TabIndex = ((int)(resources.GetObject("m_labelTotalParents.TabIndex")));
			this.m_labelTotalParents.Text = resources.GetString("m_labelTotalParents.Text");
			this.m_labelTotalParents.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalParents.TextAlign")));
			this.m_labelTotalParents.Visible = ((bool)(resources.GetObject("m_labelTotalParents.Visible")));
			// 
			// m_labelDirectParentsValue
			// 
			this.m_labelDirectParentsValue.AccessibleDescription = resources.GetString("m_labelDirectParentsValue.AccessibleDescription");
			this.m_labelDirectParentsValue.AccessibleName = resources.GetString("m_labelDirectParentsValue.AccessibleName");
			this.m_labelDirectParentsValue.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelDirectParentsValue.Anchor")));
			this.m_labelDirectParentsValue.AutoSize = ((bool)(resources.GetObject("m_labelDirectParentsValue.AutoSize")));
			this.m_labelDirectParentsValue.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelDirectParentsValue.Dock")));
			this.m_labelDirectParentsValue.Enabled = ((bool)(resources.GetObject("m_labelDirectParentsValue.Enabled")));
			this.m_labelDirectParentsValue.Font = ((System.Drawing.Font)(resources.GetObject("m_labelDirectParentsValue.Font")));
			this.m_labelDirectParentsValue.Image = ((System.Drawing.Image)(resources.GetObject("m_labelDirectParentsValue.Image")));
			this.m_labelDirectParentsValue.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectParentsValue.ImageAlign")));
			this.m_labelDirectParentsValue.ImageIndex = ((int)(resources.GetObject("m_labelDirectParentsValue.ImageIndex")));
			this.m_labelDirectParentsValue.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelDirectParentsValue.ImeMode")));
			this.m_labelDirectParentsValue.Location = ((System.Drawing.Point)(resources.GetObject("m_labelDirectParentsValue.Location")));
			this.m_labelDirectParentsValue.Name = "m_labelDirectParentsValue";
			this.m_labelDirectParentsValue.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelDirectParentsValue.RightToLeft")));
			this.m_labelDirectParentsValue.Size = ((System.Drawing.Size)(resources.GetObject("m_labelDirectParentsValue.Size")));
			this.m_labelDirectParentsValue.TabIndex = ((int)(resources.GetObject("m_labelDirectParentsValue.TabIndex")));
			this.m_labelDirectParentsValue.Text = resources.GetString("m_labelDirectParentsValue.Text");
			this.m_labelDirectParentsValue.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelDirectParentsValue.TextAlign")));
			this.m_labelDirectParentsValue.Visible = ((bool)(resources.GetObject("m_labelDirectParentsValue.Visible")));
			// 
			// m_labelTotalParentsValue
			// 
			this.m_labelTotalParentsValue.AccessibleDescription = resources.GetString("m_labelTotalParentsValue.AccessibleDescription");
			this.m_labelTotalParentsValue.AccessibleName = resources.GetString("m_labelTotalParentsValue.AccessibleName");
			this.m_labelTotalParentsValue.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_labelTotalParentsValue.Anchor")));
			this.m_labelTotalParentsValue.AutoSize = ((bool)(resources.GetObject("m_labelTotalParentsValue.AutoSize")));
			this.m_labelTotalParentsValue.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_labelTotalParentsValue.Dock")));
			this.m_labelTotalParentsValue.Enabled = ((bool)(resources.GetObject("m_labelTotalParentsValue.Enabled")));
			this.m_labelTotalParentsValue.Font = ((System.Drawing.Font)(resources.GetObject("m_labelTotalParentsValue.Font")));
			this.m_labelTotalParentsValue.Image = ((System.Drawing.Image)(resources.GetObject("m_labelTotalParentsValue.Image")));
			this.m_labelTotalParentsValue.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalParentsValue.ImageAlign")));
			this.m_labelTotalParentsValue.ImageIndex = ((int)(resources.GetObject("m_labelTotalParentsValue.ImageIndex")));
			this.m_labelTotalParentsValue.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_labelTotalParentsValue.ImeMode")));
			this.m_labelTotalParentsValue.Location = ((System.Drawing.Point)(resources.GetObject("m_labelTotalParentsValue.Location")));
			this.m_labelTotalParentsValue.Name = "m_labelTotalParentsValue";
			this.m_labelTotalParentsValue.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_labelTotalParentsValue.RightToLeft")));
			this.m_labelTotalParentsValue.Size = ((System.Drawing.Size)(resources.GetObject("m_labelTotalParentsValue.Size")));
			this.m_labelTotalParentsValue.TabIndex = ((int)(resources.GetObject("m_labelTotalParentsValue.TabIndex")));
			this.m_labelTotalParentsValue.Text = resources.GetString("m_labelTotalParentsValue.Text");
			this.m_labelTotalParentsValue.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_labelTotalParentsValue.TextAlign")));
			this.m_labelTotalParentsValue.Visible = ((bool)(resources.GetObject("m_labelTotalParentsValue.Visible")));
			// 
			// m_checkBoxIncludeParentVersions
			// 
			this.m_checkBoxIncludeParentVersions.AccessibleDescription = resources.GetString("m_checkBoxIncludeParentVersions.AccessibleDescription");
			this.m_checkBoxIncludeParentVersions.AccessibleName = resources.GetString("m_checkBoxIncludeParentVersions.AccessibleName");
			this.m_checkBoxIncludeParentVersions.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_checkBoxIncludeParentVersions.Anchor")));
			this.m_checkBoxIncludeParentVersions.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_checkBoxIncludeParentVersions.Appearance")));
			this.m_checkBoxIncludeParentVersions.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_checkBoxIncludeParentVersions.BackgroundImage")));
			this.m_checkBoxIncludeParentVersions.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_checkBoxIncludeParentVersions.CheckAlign")));
			this.m_checkBoxIncludeParentVersions.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_checkBoxIncludeParentVersions.Dock")));
			this.m_checkBoxIncludeParentVersions.Enabled = ((bool)(resources.GetObject("m_checkBoxIncludeParentVersions.Enabled")));
			this.m_checkBoxIncludeParentVersions.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_checkBoxIncludeParentVersions.FlatStyle")));
			this.m_checkBoxIncludeParentVersions.Font = ((System.Drawing.Font)(resources.GetObject("m_checkBoxIncludeParentVersions.Font")));
			this.m_checkBoxIncludeParentVersions.Image = ((System.Drawing.Image)(resources.GetObject("m_checkBoxIncludeParentVersions.Image")));
			this.m_checkBoxIncludeParentVersions.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_checkBoxIncludeParentVersions.ImageAlign")));
			this.m_checkBoxIncludeParentVersions.ImageIndex = ((int)(resources.GetObject("m_checkBoxIncludeParentVersions.ImageIndex")));
			this.m_checkBoxIncludeParentVersions.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_checkBoxIncludeParentVersions.ImeMode")));
			this.m_checkBoxIncludeParentVersions.Location = ((System.Drawing.Point)(resources.GetObject("m_checkBoxIncludeParentVersions.Location")));
			this.m_checkBoxIncludeParentVersions.Name = "m_checkBoxIncludeParentVersions";
			this.m_checkBoxIncludeParentVersions.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_checkBoxIncludeParentVersions.RightToLeft")));
			this.m_checkBoxIncludeParentVersions.Size = ((System.Drawing.Size)(resources.GetObject("m_checkBoxIncludeParentVersions.Size")));
			this.m_checkBoxIncludeParentVersions.TabIndex = ((int)(resources.GetObject("m_checkBoxIncludeParentVersions.TabIndex")));
			this.m_checkBoxIncludeParentVersions.Text = resources.GetString("m_checkBoxIncludeParentVersions.Text");
			this.m_checkBoxIncludeParentVersions.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_checkBoxIncludeParentVersions.TextAlign")));
			this.m_checkBoxIncludeParentVersions.Visible = ((bool)(resources.GetObject("m_checkBoxIncludeParentVersions.Visible")));
			// 
			// PreviewPaneWhereUsedInfoControl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_checkBoxIncludeParentVersions);
			this.Controls.Add(this.m_labelTotalParentsValue);
			this.Controls.Add(this.m_labelDirectParentsValue);
			this.Controls.Add(this.m_labelTotalParents);
			this.Controls.Add(this.m_labelDirectParents);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "PreviewPaneWhereUsedInfoControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);
		}
		#endregion


        #region Public properties
        
		/// <summary>
		/// The setter both stores the count and refreshes its label, so the shown text always
		/// matches the getter.
		/// </summary>
		public int DirectParents
        {
            get
            {
                return m_directParents;
            }
            set
            {
                m_directParents = value;
                m_labelDirectParentsValue.Text = m_directParents.ToString();
            }
        }

        public int TotalParents
        {
            get
            {
                return m_totalParents;
            }
            set
            {
                m_totalParents = value;
                m_labelTotalParentsValue.Text = m_totalParents.ToString();
            }
        }

		/// <summary>
		/// The value is not cached and reads the check box live. Setting a new value raises
		/// CheckedChanged on any handler added through AddIncludeParentVersionsCheckChanged.
		/// </summary>
		public bool IncludeParentVersions
		{
			get { return m_checkBoxIncludeParentVersions.Checked; }
			set { m_checkBoxIncludeParentVersions.Checked = value; }
		}

		/// <summary>
		/// Lets callers subscribe without the check box being exposed. Handlers are only added
		/// here, never removed.
		/// </summary>
		public void AddIncludeParentVersionsCheckChanged( EventHandler handler )
		{
			m_checkBoxIncludeParentVersions.CheckedChanged += handler;
		}

		/// <summary>
		/// Zeroes both counts and their labels. The include-parent-versions check box keeps its
		/// current state.
		/// </summary>
		public void Clear()
		{
            DirectParents = 0;
			TotalParents = 0;
		}

        #endregion
    }
}
