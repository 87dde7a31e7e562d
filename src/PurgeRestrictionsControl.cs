/*
 * Shows the purge restrictions page. On Load it reads the Purge view model and fills a one-column
 * list of reasons, each carrying its restriction text. It then switches between an "everything
 * purgeable" layout and a restricted layout. Choosing a reason shows its restriction text in a
 * read-only box, and the checkbox writes IgnorePurgeRestrictions back to the view model. ViewModel
 * has to be assigned before Load fires; if it is null, the designer layout stays as it is.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Connectivity.Explorer.Document.ViewModel;
using Connectivity.Explorer.Framework;
using Connectivity.Common;


namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Control for managing purge restrictions
    /// </summary>
    public class PurgeRestrictionsControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The Purge Restrictions View Model
        /// </summary>
        public Purge ViewModel { get; set; }

        //
        // Required designer variable.
        //
        private Label m_restrictedVersionsLabel;
        private System.ComponentModel.Container components = null;
        private Label m_restrictedVersionsDescriptionLabel;
        private ListView m_reasonListView;
        private Label m_restrictedVersionsReasonsLabel;
        private CheckBox m_ignoreRestrictionsCheckBox;
        private TextBox m_restrictionsTextBox;
        private Label m_allPurgeableLabel;
        private ColumnHeader m_fileVersionColumnHeader;
        private PictureBox m_warningPictureBox;
        private Font m_boldFont;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public PurgeRestrictionsControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            Font iconFont = Connectivity.Common.SystemFonts.IconTitleFont;
            // A bold copy of the system icon title font, used for the heading label.
            m_boldFont = FontUtils.CreateDerivativeFont(iconFont, iconFont.Style | FontStyle.Bold);
            m_restrictedVersionsLabel.Font = m_boldFont;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurgeRestrictionsControl));
            this.m_restrictedVersionsLabel = new System.Windows.Forms.Label();
            this.m_restrictedVersionsDescriptionLabel = new System.Windows.Forms.Label();
            this.m_reasonListView = new System.Windows.Forms.ListView();
            this.m_fileVersionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.m_restrictedVersionsReasonsLabel = new System.Windows.Forms.Label();
            this.m_ignoreRestrictionsCheckBox = new System.Windows.Forms.CheckBox();
            this.m_restrictionsTextBox = new System.Windows.Forms.TextBox();
            this.m_allPurgeableLabel = new System.Windows.Forms.Label();
            this.m_warningPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_warningPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_restrictedVersionsLabel
            // 
            resources.ApplyResources(this.m_restrictedVersionsLabel, "m_restrictedVersionsLabel");
            this.m_restrictedVersionsLabel.Name = "m_restrictedVersionsLabel";
            // 
            // m_restrictedVersionsDescriptionLabel
            // 
            resources.ApplyResources(this.m_restrictedVersionsDescriptionLabel, "m_restrictedVersionsDescriptionLabel");
            this.m_restrictedVersionsDescriptionLabel.Name = "m_restrictedVersionsDescriptionLabel";
            // 
            // m_reasonListView
            // 
            resources.ApplyResources(this.m_reasonListView, "m_reasonListView");
            this.m_reasonListView.AutoArrange = false;
            this.m_reasonListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_fileVersionColumnHeader});
            this.m_reasonListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_reasonListView.MultiSelect = false;
            this.m_reasonListView.Name = "m_reasonListView";
            this.m_reasonListView.UseCompatibleStateImageBehavior = false;
            this.m_reasonListView.View = System.Windows.Forms.View.Details;
            this.m_reasonListView.SelectedIndexChanged += new System.EventHandler(this.m_reasonListView_SelectionChanged);
            this.m_reasonListView.Click += new System.EventHandler(this.m_reasonListView_SelectionChanged);
            // 
            // m_fileVersionColumnHeader
            // 
            resources.ApplyResources(this.m_fileVersionColumnHeader, "m_fileVersionColumnHeader");
            // 
            // m_restrictedVersionsReasonsLabel
            // 
            resources.ApplyResources(this.m_restrictedVersionsReasonsLabel, "m_restrictedVersionsReasonsLabel");
            this.m_restrictedVersionsReasonsLabel.Name = "m_restrictedVersionsReasonsLabel";
            // 
            // m_ignoreRestrictionsCheckBox
            // 
            resources.ApplyResources(this.m_ignoreRestrictionsCheckBox, "m_ignoreRestrictionsCheckBox");
            this.m_ignoreRestrictionsCheckBox.Name = "m_ignoreRestrictionsCheckBox";
            this.m_ignoreRestrictionsCheckBox.Click += new System.EventHandler(this.m_ignoreRestrictionsCheckBox_Click);
            // 
            // m_restrictionsTextBox
            // 
            resources.ApplyResources(this.m_restrictionsTextBox, "m_restrictionsTextBox");
            this.m_restrictionsTextBox.Name = "m_restrictionsTextBox";
            // 
            // m_allPurgeableLabel
            // 
            resources.ApplyResources(this.m_allPurgeableLabel, "m_allPurgeableLabel");
            this.m_allPurgeableLabel.Name = "m_allPurgeableLabel";
            // 
            // m_warningPictureBox
            // 
            resources.ApplyResources(this.m_warningPictureBox, "m_warningPictureBox");
            this.m_warningPictureBox.Name = "m_warningPictureBox";
            this.m_warningPictureBox.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_warningPictureBox);
            this.Controls.Add(this.m_restrictionsTextBox);
            this.Controls.Add(this.m_ignoreRestrictionsCheckBox);
            this.Controls.Add(this.m_restrictedVersionsReasonsLabel);
            this.Controls.Add(this.m_reasonListView);
            this.Controls.Add(this.m_restrictedVersionsDescriptionLabel);
            this.Controls.Add(this.m_restrictedVersionsLabel);
            this.Controls.Add(this.m_allPurgeableLabel);
            this.Name = "PurgeRestrictionsControl";
            this.Load += new System.EventHandler(this.PurgeRestrictionsControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_warningPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Rebuilds the reason list from ViewModel.SetReasonRestrictionPairs. Each key becomes an
        /// item's text and its value is stored in Tag for the selection handler to show. A null
        /// dictionary leaves the list empty, which Load treats as nothing restricted. Needs a
        /// non-null ViewModel.
        /// </summary>
        private void ResetReasonRestrictionPairs()
        {
            // Suspends redrawing while the list is cleared and refilled, and is paired with the
            // EndUpdate below.
            m_reasonListView.BeginUpdate();
            m_reasonListView.Items.Clear();
            Dictionary<string,string> reasonRestrictionPairs = ViewModel.SetReasonRestrictionPairs();

            if (reasonRestrictionPairs != null)
            {
                int itemWidth = 0;
                foreach (KeyValuePair<string, string> pair in reasonRestrictionPairs)
                {
                    string reason = pair.Key;
                    string restriction = pair.Value;
                    ListViewItem item = new ListViewItem(reason);
                    item.Tag = restriction;
                    m_reasonListView.Items.Add(item);
                    // Each reason is measured with the list's own font, and the Graphics is
                    // disposed after every measurement.
                    using (Graphics graphics = Graphics.FromHwnd(m_reasonListView.Handle))
                    {
                        int width = FrameworkUtils.MeasureDisplayStringWidth(graphics, reason, m_reasonListView.Font, 20);
                        if (width > itemWidth)
                            itemWidth = width;
                    }

                }
                // The single headerless column is sized to the widest reason; reasons measuring 80
                // and 140 pixels give a width of 140.
                m_fileVersionColumnHeader.Width = itemWidth;
            }
            m_reasonListView.EndUpdate();

        }

        /// <summary>
        /// Control.Load event handler
        /// </summary>
        private void PurgeRestrictionsControl_Load(object sender, EventArgs e)
        {
            // Set on every load, before the null check, so the restriction text can be read but
            // never edited.
            m_restrictionsTextBox.ReadOnly = true;

            if (ViewModel == null)
                return;

            // The checkbox shows the view model's current setting before the layout is chosen.
            m_ignoreRestrictionsCheckBox.Checked = ViewModel.IgnorePurgeRestrictions;
            ResetReasonRestrictionPairs();

            // Enable/disable the "ignore restrictions" checkbox based upon whether or not there are any
            // overridable restrictions.
            if (m_reasonListView.Items.Count == 0)
            {
                // Everything is purgeable
                m_reasonListView.Visible = false;
                // An empty reason list means every version can be purged, so only the
                // all-purgeable label stays visible.
                m_restrictionsTextBox.Visible = false;
                m_restrictedVersionsDescriptionLabel.Visible = false;
                m_restrictedVersionsReasonsLabel.Visible = false;
                m_allPurgeableLabel.Visible = true;
                m_ignoreRestrictionsCheckBox.Visible = false;
                m_warningPictureBox.Visible = false;
            }
            else
            {
                // purge has restrictions
                m_reasonListView.Visible = true;
                m_restrictionsTextBox.Visible = true;                  
                m_restrictedVersionsDescriptionLabel.Visible = true;                
                m_restrictedVersionsReasonsLabel.Visible = true;
                m_allPurgeableLabel.Visible = false;
                m_ignoreRestrictionsCheckBox.Visible = true;
                m_warningPictureBox.Visible = true;

                // See if the purge has overridable restrictions.  We have to eval each (file version, restriction)-pair
                // because the same file version might be in the list multiple times due to multiple restrictions.
                Dictionary<long, bool> fileVersionOverridableRestriction = new Dictionary<long, bool>();
                // A file version counts as overridable only if every restriction on it can be
                // overridden. If version 7 has restrictions with CanOverride true and then false,
                // it ends up false. If version 9 has a single true restriction, it stays true.
                foreach (Connectivity.Services.Document.Purge.Restriction restriction in ViewModel.PurgeRestrictions)
                {
                    if (!fileVersionOverridableRestriction.ContainsKey(restriction.FileVersionId))
                    {
                        fileVersionOverridableRestriction[restriction.FileVersionId] = restriction.CanOverride;
                    }
                    else if (!restriction.CanOverride)
                    {
                        fileVersionOverridableRestriction[restriction.FileVersionId] = false;
                    }
                }
                // The checkbox is enabled when at least one file version has only overridable
                // restrictions; if every version has a blocking restriction, it is disabled.
                m_ignoreRestrictionsCheckBox.Enabled = fileVersionOverridableRestriction.ContainsValue(true) ? true : false;
            }
        }

        /// <summary>
        /// Select event handler to display restrictions text box.
        /// </summary>
        private void m_reasonListView_SelectionChanged(object sender, EventArgs e)
        {
            // This handler serves both SelectedIndexChanged and Click, and it skips moments with
            // no selection. With MultiSelect off, the count is only 0 or 1.
            if (m_reasonListView.SelectedItems.Count != 1)
                return;

            string restriction = m_reasonListView.SelectedItems[0].Tag as string;
            m_restrictionsTextBox.Text = restriction;
            Graphics g = m_restrictionsTextBox.CreateGraphics();
            // Scroll bars appear only when the measured text is taller than the box; a 60-pixel
            // box holding text that measures 85 pixels gets both scroll bars.
            SizeF s = g.MeasureString(m_restrictionsTextBox.Text, m_restrictionsTextBox.Font);
            if (m_restrictionsTextBox.Height < s.Height)
            {
                m_restrictionsTextBox.ScrollBars = ScrollBars.Both;
            }
            else
            {
                m_restrictionsTextBox.ScrollBars = ScrollBars.None;
            }
        }

        private void m_ignoreRestrictionsCheckBox_Click(object sender, System.EventArgs e)
        {
            if (ViewModel == null)
                return;

            // Reads Checked inside Click, after the user's toggle has already changed it, so the
            // view model gets the new state.
            ViewModel.IgnorePurgeRestrictions = m_ignoreRestrictionsCheckBox.Checked;
        }

        #endregion
}
}
