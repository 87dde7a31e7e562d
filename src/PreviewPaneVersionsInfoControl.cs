/*
 * Shows version details for a document in a preview pane: a version count, a "local same as"
 * status line, and a show-all-versions check box. Callers push values through NumberOfVersions,
 * NumberOfRevisions and SetLocalSameAs, which write them straight into labels. The m_hasRevisions
 * flag, set by ShowRevisionInfo, decides which label SetLocalSameAs and NumberOfRevisions write
 * to. For that reason ShowRevisionInfo has to be called before those setters.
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
	/// Summary description for PreviewPaneVersionsInfoControl.
	/// </summary>
	public class PreviewPaneVersionsInfoControl : System.Windows.Forms.UserControl
	{
		private long m_numVersions;
		private long m_numRevision;
		/// <summary>
		/// When true, the m_labelLocalSameAsValue label holds the revision count, and the
		/// local-match text moves to m_secondeLocalSameAslabel.
		/// </summary>
		private bool m_hasRevisions;

		private System.Windows.Forms.Label m_labelNumVersions;
		private System.Windows.Forms.Label m_labelLocalSameAs;
		private System.Windows.Forms.Label m_labelLocalSameAsValue;
		private System.Windows.Forms.Label m_labelNumVersionsValue;
		private System.Windows.Forms.Label m_secondeLocalSameAslabel;
		private System.Windows.Forms.CheckBox m_showAllVersionsCheckBox;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public PreviewPaneVersionsInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Both events re-run the bold heading fonts, so they follow system font changes and
            // are applied once the control is first shown.
            SystemColorsChanged += new EventHandler( UpdateControlStyles );
            VisibleChanged += new EventHandler( UpdateControlStyles );
		}

        protected void UpdateControlStyles( object sender, EventArgs e )
        {
            // Work is skipped while the control is hidden. The VisibleChanged handler catches up
            // when it is shown again.
            if ( Visible )
            {
                Font iconTitleFont = Connectivity.Common.SystemFonts.IconTitleFont;
                if ( iconTitleFont != null )
                {
                    m_labelNumVersions.Font = FontUtils.CreateDerivativeFont( iconTitleFont, iconTitleFont.Style | FontStyle.Bold );
                    m_labelLocalSameAs.Font = FontUtils.CreateDerivativeFont( iconTitleFont, iconTitleFont.Style | FontStyle.Bold );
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
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PreviewPaneVersionsInfoControl ) );
			this.m_labelNumVersions = new System.Windows.Forms.Label();
			this.m_labelLocalSameAs = new System.Windows.Forms.Label();
			this.m_labelNumVersionsValue = new System.Windows.Forms.Label();
			this.m_labelLocalSameAsValue = new System.Windows.Forms.Label();
			this.m_secondeLocalSameAslabel = new System.Windows.Forms.Label();
			this.m_showAllVersionsCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_labelNumVersions
			// 
			resources.ApplyResources( this.m_labelNumVersions, "m_labelNumVersions" );
			this.m_labelNumVersions.Name = "m_labelNumVersions";
			// 
			// m_labelLocalSameAs
			// 
			resources.ApplyResources( this.m_labelLocalSameAs, "m_labelLocalSameAs" );
			this.m_labelLocalSameAs.Name = "m_labelLocalSameAs";
			// 
			// m_labelNumVersionsValue
			// 
			resources.ApplyResources( this.m_labelNumVersionsValue, "m_labelNumVersionsValue" );
			this.m_labelNumVersionsValue.Name = "m_labelNumVersionsValue";
			// 
			// m_labelLocalSameAsValue
			// 
			resources.ApplyResources( this.m_labelLocalSameAsValue, "m_labelLocalSameAsValue" );
			this.m_labelLocalSameAsValue.Name = "m_labelLocalSameAsValue";
			// 
			// m_secondeLocalSameAslabel
			// 
			resources.ApplyResources( this.m_secondeLocalSameAslabel, "m_secondeLocalSameAslabel" );
			this.m_secondeLocalSameAslabel.Name = "m_secondeLocalSameAslabel";
			// 
			// m_showAllVersionsCheckBox
			// 
			resources.ApplyResources( this.m_showAllVersionsCheckBox, "m_showAllVersionsCheckBox" );
			this.m_showAllVersionsCheckBox.Name = "m_showAllVersionsCheckBox";
			this.m_showAllVersionsCheckBox.UseVisualStyleBackColor = true;
			// 
			// PreviewPaneVersionsInfoControl
			// 
			this.Controls.Add( this.m_showAllVersionsCheckBox );
			this.Controls.Add( this.m_secondeLocalSameAslabel );
			this.Controls.Add( this.m_labelLocalSameAsValue );
			this.Controls.Add( this.m_labelNumVersionsValue );
			this.Controls.Add( this.m_labelLocalSameAs );
			this.Controls.Add( this.m_labelNumVersions );
			this.Name = "PreviewPaneVersionsInfoControl";
			resources.ApplyResources( this, "$this" );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion
		/// <summary>
		/// Returns the check box itself rather than a bool, so callers can read Checked or attach
		/// handlers directly.
		/// </summary>
		public System.Windows.Forms.CheckBox ShowAllVersions
		{
			get{ return m_showAllVersionsCheckBox; }
		}


		public long NumberOfVersions
		{
			get
			{
				return m_numVersions;
			}
			set
			{
				m_numVersions = value;
				m_labelNumVersionsValue.Text = value.ToString();
			}
		}

		/// <summary>
		/// Picks the text in order. No local file gives the no-match text. Otherwise a localSameAs
		/// below 1 gives the unknown text. Otherwise the version number is formatted, with the
		/// modified wording when localFileModified is true.
		/// </summary>
		public void SetLocalSameAs( bool localFileExists, long localSameAs, bool localFileModified)
		{
			String valueString;

			if(false == localFileExists)
			{
				valueString = Resource.previewPaneInfoControlNoMatch;
			}
			else
			{
				// For example, (true, 0, false) gives the unknown text, and (true, 3, true)
				// formats 3 into the modified template.
				if(localSameAs < 1)
				{
					valueString =  Resource.previewPaneInfoControlLocalSameAsUnknown;
				}
				else
				{
					if(localFileModified)
					{
						valueString = String.Format(Resource.previewPaneInfoControlLocalSameAsVersionModified, localSameAs);
					}
					else
					{
						valueString = String.Format(Resource.previewPaneInfoControlLocalSameAsVersion, localSameAs);
					}
				}
			}
			// In revision mode the result is wrapped in the LocalEquals template and placed on the
			// second label.
			if (m_hasRevisions)
			{
				m_secondeLocalSameAslabel.Text = String.Format( Resource.previewPaneInfoControlLocalEquals, valueString );
			}
			else 
			{
				m_labelLocalSameAsValue.Text = valueString;
			}
		}

		public long NumberOfRevisions
		{
			get
			{
				return m_numRevision;
			}
			set
			{
				m_numRevision = value;
				// The value is always stored, but it is displayed only in revision mode.
				if (m_hasRevisions)
				{
					m_labelLocalSameAsValue.Text = value.ToString();
				}
			}
		}
		public void Clear()
		{
			// Passing false here selects the no-match text, so a cleared pane shows that text
			// rather than a blank.
			this.SetLocalSameAs(false, 0, false);
			this.NumberOfVersions = 0;
			this.NumberOfRevisions = 0;
		}

		public void ShowRevisionInfo(bool hasRevision)
		{
			// Only the true case rewrites the heading. Passing false changes the flag but leaves
			// the heading text as it was.
			if (hasRevision)
			{
				m_labelLocalSameAs.Text = Resource.revisionNumbers; 
			}
			m_hasRevisions = hasRevision;
		}
	}
}
