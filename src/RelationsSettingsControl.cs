/*
 * A settings panel that turns three check boxes into a dependency-relation choice.
 * Include-children and include-parents map to the Relations enum, and the direct-parents-only box
 * is the inverse of RecurseParents. That box can only be used while parents are included. Layout
 * and text come from the control's resources.
 */
namespace Connectivity.Explorer.Document
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Connectivity.Common;
    using Connectivity.Explorer.Framework;
    using Connectivity.Services.Document;
    using DevExpress.XtraTreeList;
    using System.Windows.Forms;
    public class RelationsSettingsControl : UserControl
    {
        public RelationsSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting this also fires the check box's CheckedChanged handler when the value changes,
        /// which updates whether the direct-parents option can be used.
        /// </summary>
        public bool ParentSelectionEnabled
        {
            get
            {
                return (m_includeParentsCheckBox.Checked);
            }

            set
            {
                m_includeParentsCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Children are always recursed, whatever the check boxes say.
        /// </summary>
        public bool RecurseChildren
        {
            get
            {
                // We always select children down to the leaves!
                return(true);
            }
        }

        /// <summary>
        /// Stored inverted: true means the direct-parents-only box is unchecked.
        /// </summary>
        public bool RecurseParents
        {
            get
            {
                return !(m_directParentsOnlyCheckBox.Checked);
            }
            set
            {
                m_directParentsOnlyCheckBox.Checked = !value;
            }
        }

        public FileVersion.DependencyRelationEnum Relations
        {
            get
            {
                // When neither box is checked, the result is this -1 value, which matches none of
                // the named members.
                FileVersion.DependencyRelationEnum fileRelations = (FileVersion.DependencyRelationEnum)(-1);
                bool children = m_includeChildrenCheckBox.Checked;
                bool parents = m_includeParentsCheckBox.Checked;

                if (children && parents)
                {
                    fileRelations = FileVersion.DependencyRelationEnum.Both;
                }
                else if (children)
                {
                    fileRelations = FileVersion.DependencyRelationEnum.Children;
                }
                else if (parents)
                {
                    fileRelations = FileVersion.DependencyRelationEnum.Parents;
                }

                return fileRelations;
            }
            // Both and Children check the children box, and Both and Parents check the parents
            // box. Any other value, including -1, clears both.
            set
            {
                FileVersion.DependencyRelationEnum fileRelation = value;

                m_includeChildrenCheckBox.Checked = (fileRelation == FileVersion.DependencyRelationEnum.Both ||
                                    fileRelation == FileVersion.DependencyRelationEnum.Children);

                m_includeParentsCheckBox.Checked = (fileRelation == FileVersion.DependencyRelationEnum.Both ||
                                    fileRelation == FileVersion.DependencyRelationEnum.Parents);
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released here, and only when disposing is true.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RelationsSettingsControl));
			this.m_relationshipsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_directParentsOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.m_includeParentsCheckBox = new System.Windows.Forms.CheckBox();
			this.m_includeChildrenCheckBox = new System.Windows.Forms.CheckBox();
			this.m_relationshipsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_relationshipsGroupBox
			// 
			this.m_relationshipsGroupBox.AccessibleDescription = resources.GetString("m_relationshipsGroupBox.AccessibleDescription");
			this.m_relationshipsGroupBox.AccessibleName = resources.GetString("m_relationshipsGroupBox.AccessibleName");
			this.m_relationshipsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_relationshipsGroupBox.Anchor")));
			this.m_relationshipsGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_relationshipsGroupBox.BackgroundImage")));
			this.m_relationshipsGroupBox.Controls.Add(this.m_directParentsOnlyCheckBox);
			this.m_relationshipsGroupBox.Controls.Add(this.m_includeParentsCheckBox);
			this.m_relationshipsGroupBox.Controls.Add(this.m_includeChildrenCheckBox);
			this.m_relationshipsGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_relationshipsGroupBox.Dock")));
			this.m_relationshipsGroupBox.Enabled = ((bool)(resources.GetObject("m_relationshipsGroupBox.Enabled")));
			this.m_relationshipsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_relationshipsGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("m_relationshipsGroupBox.Font")));
			this.m_relationshipsGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_relationshipsGroupBox.ImeMode")));
			this.m_relationshipsGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("m_relationshipsGroupBox.Location")));
			this.m_relationshipsGroupBox.Name = "m_relationshipsGroupBox";
			this.m_relationshipsGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_relationshipsGroupBox.RightToLeft")));
			this.m_relationshipsGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("m_relationshipsGroupBox.Size")));
			this.m_relationshipsGroupBox.TabIndex = ((int)(resources.GetObject("m_relationshipsGroupBox.TabIndex")));
			this.m_relationshipsGroupBox.TabStop = false;
			this.m_relationshipsGroupBox.Text = resources.GetString("m_relationshipsGroupBox.Text");
			this.m_relationshipsGroupBox.Visible = ((bool)(resources.GetObject("m_relationshipsGroupBox.Visible")));
			// 
			// m_directParentsOnlyCheckBox
			// 
			this.m_directParentsOnlyCheckBox.AccessibleDescription = resources.GetString("m_directParentsOnlyCheckBox.AccessibleDescription");
			this.m_directParentsOnlyCheckBox.AccessibleName = resources.GetString("m_directParentsOnlyCheckBox.AccessibleName");
			this.m_directParentsOnlyCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_directParentsOnlyCheckBox.Anchor")));
			this.m_directParentsOnlyCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_directParentsOnlyCheckBox.Appearance")));
			this.m_directParentsOnlyCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_directParentsOnlyCheckBox.BackgroundImage")));
			this.m_directParentsOnlyCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_directParentsOnlyCheckBox.CheckAlign")));
			this.m_directParentsOnlyCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_directParentsOnlyCheckBox.Dock")));
			this.m_directParentsOnlyCheckBox.Enabled = ((bool)(resources.GetObject("m_directParentsOnlyCheckBox.Enabled")));
			this.m_directParentsOnlyCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_directParentsOnlyCheckBox.FlatStyle")));
			this.m_directParentsOnlyCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("m_directParentsOnlyCheckBox.Font")));
			this.m_directParentsOnlyCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("m_directParentsOnlyCheckBox.Image")));
			this.m_directParentsOnlyCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_directParentsOnlyCheckBox.ImageAlign")));
			this.m_directParentsOnlyCheckBox.ImageIndex = ((int)(resources.GetObject("m_directParentsOnlyCheckBox.ImageIndex")));
			this.m_directParentsOnlyCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_directParentsOnlyCheckBox.ImeMode")));
			this.m_directParentsOnlyCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("m_directParentsOnlyCheckBox.Location")));
			this.m_directParentsOnlyCheckBox.Name = "m_directParentsOnlyCheckBox";
			this.m_directParentsOnlyCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_directParentsOnlyCheckBox.RightToLeft")));
			this.m_directParentsOnlyCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("m_directParentsOnlyCheckBox.Size")));
			this.m_directParentsOnlyCheckBox.TabIndex = ((int)(resources.GetObject("m_directParentsOnlyCheckBox.TabIndex")));
			this.m_directParentsOnlyCheckBox.Text = resources.GetString("m_directParentsOnlyCheckBox.Text");
			this.m_directParentsOnlyCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_directParentsOnlyCheckBox.TextAlign")));
			this.m_directParentsOnlyCheckBox.Visible = ((bool)(resources.GetObject("m_directParentsOnlyCheckBox.Visible")));
			// 
			// m_includeParentsCheckBox
			// 
			this.m_includeParentsCheckBox.AccessibleDescription = resources.GetString("m_includeParentsCheckBox.AccessibleDescription");
			this.m_includeParentsCheckBox.AccessibleName = resources.GetString("m_includeParentsCheckBox.AccessibleName");
			this.m_includeParentsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_includeParentsCheckBox.Anchor")));
			this.m_includeParentsCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_includeParentsCheckBox.Appearance")));
			this.m_includeParentsCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_includeParentsCheckBox.BackgroundImage")));
			this.m_includeParentsCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_includeParentsCheckBox.CheckAlign")));
			this.m_includeParentsCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_includeParentsCheckBox.Dock")));
			this.m_includeParentsCheckBox.Enabled = ((bool)(resources.GetObject("m_includeParentsCheckBox.Enabled")));
			this.m_includeParentsCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_includeParentsCheckBox.FlatStyle")));
			this.m_includeParentsCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("m_includeParentsCheckBox.Font")));
			this.m_includeParentsCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("m_includeParentsCheckBox.Image")));
			this.m_includeParentsCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_includeParentsCheckBox.ImageAlign")));
			this.m_includeParentsCheckBox.ImageIndex = ((int)(resources.GetObject("m_includeParentsCheckBox.ImageIndex")));
			this.m_includeParentsCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_includeParentsCheckBox.ImeMode")));
			this.m_includeParentsCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("m_includeParentsCheckBox.Location")));
			this.m_includeParentsCheckBox.Name = "m_includeParentsCheckBox";
			this.m_includeParentsCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_includeParentsCheckBox.RightToLeft")));
			this.m_includeParentsCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("m_includeParentsCheckBox.Size")));
			this.m_includeParentsCheckBox.TabIndex = ((int)(resources.GetObject("m_includeParentsCheckBox.TabIndex")));
			this.m_includeParentsCheckBox.Text = resources.GetString("m_includeParentsCheckBox.Text");
			this.m_includeParentsCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_includeParentsCheckBox.TextAlign")));
			this.m_includeParentsCheckBox.Visible = ((bool)(resources.GetObject("m_includeParentsCheckBox.Visible")));
			this.m_includeParentsCheckBox.CheckedChanged += new System.EventHandler(this.m_includeParentsCheckBox_CheckedChanged);
			// 
			// m_includeChildrenCheckBox
			// 
			this.m_includeChildrenCheckBox.AccessibleDescription = resources.GetString("m_includeChildrenCheckBox.AccessibleDescription");
			this.m_includeChildrenCheckBox.AccessibleName = resources.GetString("m_includeChildrenCheckBox.AccessibleName");
			this.m_includeChildrenCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_includeChildrenCheckBox.Anchor")));
			this.m_includeChildrenCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_includeChildrenCheckBox.Appearance")));
			this.m_includeChildrenCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_includeChildrenCheckBox.BackgroundImage")));
			this.m_includeChildrenCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_includeChildrenCheckBox.CheckAlign")));
			this.m_includeChildrenCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_includeChildrenCheckBox.Dock")));
			this.m_includeChildrenCheckBox.Enabled = ((bool)(resources.GetObject("m_includeChildrenCheckBox.Enabled")));
			this.m_includeChildrenCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_includeChildrenCheckBox.FlatStyle")));
			this.m_includeChildrenCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("m_includeChildrenCheckBox.Font")));
			this.m_includeChildrenCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("m_includeChildrenCheckBox.Image")));
			this.m_includeChildrenCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_includeChildrenCheckBox.ImageAlign")));
			this.m_includeChildrenCheckBox.ImageIndex = ((int)(resources.GetObject("m_includeChildrenCheckBox.ImageIndex")));
			this.m_includeChildrenCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_includeChildrenCheckBox.ImeMode")));
			this.m_includeChildrenCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("m_includeChildrenCheckBox.Location")));
			this.m_includeChildrenCheckBox.Name = "m_includeChildrenCheckBox";
			this.m_includeChildrenCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_includeChildrenCheckBox.RightToLeft")));
			this.m_includeChildrenCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("m_includeChildrenCheckBox.Size")));
			this.m_includeChildrenCheckBox.TabIndex = ((int)(resources.GetObject("m_includeChildrenCheckBox.TabIndex")));
			this.m_includeChildrenCheckBox.Text = resources.GetString("m_includeChildrenCheckBox.Text");
			this.m_includeChildrenCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_includeChildrenCheckBox.TextAlign")));
			this.m_includeChildrenCheckBox.Visible = ((bool)(resources.GetObject("m_includeChildrenCheckBox.Visible")));
			// 
			// RelationsSettingsControl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_relationshipsGroupBox);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "RelationsSettingsControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.m_relationshipsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
        

        /// <summary>
        /// The direct-parents-only option only matters when parents are included, so it is enabled
        /// only while that box is checked.
        /// </summary>
        private void m_includeParentsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_includeParentsCheckBox.Checked)
            {
                m_directParentsOnlyCheckBox.Enabled = true;
            }
            else
            {
                m_directParentsOnlyCheckBox.Enabled = false;
            }
        }

        #region variables

        private GroupBox m_relationshipsGroupBox;
        private CheckBox m_includeChildrenCheckBox;
        private CheckBox m_includeParentsCheckBox;
        private CheckBox m_directParentsOnlyCheckBox;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        #endregion

    }
}
