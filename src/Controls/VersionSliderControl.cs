/*
 * Keeps a version drop-down and a track bar in step so the user can pick a file version, and
 * raises SelectedVersionChanged with the chosen number, or -1 for the tip (latest) entry. The
 * drop-down lists versions highest first, and the track bar runs from 1 up to the highest. With
 * DisplayTipVersion an extra tip entry sits at drop-down index 0 and at the track bar maximum. The
 * Versions setter rebuilds both controls, so DisplayTipVersion and VersionLabels must be set
 * before it. Guard flags and a pending-request counter keep each control's change handler from
 * re-entering the other.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document.Controls
{
	public class VersionSliderControl : UserControl
	{
        public event SelectedVersionChangedHandler SelectedVersionChanged;
        /// <summary>
        /// True while one control is syncing the other, while Versions rebuilds, or while
        /// DisableNotification is on; a change handler that finds it set only bumps
        /// m_queuedRequest.
        /// </summary>
        private bool m_selecting;

        private int m_numVersions = 1;
        /// <summary>
        /// When set, these labels replace the plain numbers in the drop-down; each must parse
        /// through ConvertToVersionNum.
        /// </summary>
        private string[] m_strVersionLabels;
        private bool m_useSpecialLatest;

        private string m_tipVersionLabel = string.Empty;

        public VersionSliderControl()
		{
			InitializeComponent();
			// Step sizes of 1 make each tick, arrow key and page step move exactly one version.
			m_trackBarVersion.TickFrequency = 1;
			m_trackBarVersion.LargeChange = 1;
			m_trackBarVersion.SmallChange = 1;
			// Starts with zero versions, leaving both controls disabled until a count is assigned.
			Versions = 0;

            m_tipVersionLabel = Resource.tipVersionLabel;

		}
	
		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
	
		#region Component Designer generated code

		private System.Windows.Forms.ComboBox m_comboBoxVersionNum;
		private System.Windows.Forms.TrackBar m_trackBarVersion;
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof(VersionSliderControl));
			this.m_comboBoxVersionNum = new System.Windows.Forms.ComboBox();
			this.m_trackBarVersion = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.m_trackBarVersion)).BeginInit();
			this.SuspendLayout();
			// 
			// m_comboBoxVersionNum
			// 
			this.m_comboBoxVersionNum.AccessibleDescription = ((string)(resources.GetObject ("m_comboBoxVersionNum.AccessibleDescription")));
			this.m_comboBoxVersionNum.AccessibleName = ((string)(resources.GetObject ("m_comboBoxVersionNum.AccessibleName")));
			this.m_comboBoxVersionNum.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject ("m_comboBoxVersionNum.Anchor")));
			this.m_comboBoxVersionNum.BackgroundImage = ((System.Drawing.Image)(resources.GetObject ("m_comboBoxVersionNum.BackgroundImage")));
			this.m_comboBoxVersionNum.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject ("m_comboBoxVersionNum.Dock")));
			this.m_comboBoxVersionNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_comboBoxVersionNum.Enabled = ((bool)(resources.GetObject ("m_comboBoxVersionNum.Enabled")));
			this.m_comboBoxVersionNum.Font = ((System.Drawing.Font)(resources.GetObject ("m_comboBoxVersionNum.Font")));
			this.m_comboBoxVersionNum.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject ("m_comboBoxVersionNum.ImeMode")));
			this.m_comboBoxVersionNum.IntegralHeight = ((bool)(resources.GetObject ("m_comboBoxVersionNum.IntegralHeight")));
			this.m_comboBoxVersionNum.ItemHeight = ((int)(resources.GetObject ("m_comboBoxVersionNum.ItemHeight")));
			this.m_comboBoxVersionNum.Location = ((System.Drawing.Point)(resources.GetObject ("m_comboBoxVersionNum.Location")));
			this.m_comboBoxVersionNum.MaxDropDownItems = ((int)(resources.GetObject ("m_comboBoxVersionNum.MaxDropDownItems")));
			this.m_comboBoxVersionNum.MaxLength = ((int)(resources.GetObject ("m_comboBoxVersionNum.MaxLength")));
			this.m_comboBoxVersionNum.Name = "m_comboBoxVersionNum";
			this.m_comboBoxVersionNum.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject ("m_comboBoxVersionNum.RightToLeft")));
			this.m_comboBoxVersionNum.Size = ((System.Drawing.Size)(resources.GetObject ("m_comboBoxVersionNum.Size")));
			this.m_comboBoxVersionNum.TabIndex = ((int)(resources.GetObject ("m_comboBoxVersionNum.TabIndex")));
			this.m_comboBoxVersionNum.Text = resources.GetString ("m_comboBoxVersionNum.Text");
			this.m_comboBoxVersionNum.Visible = ((bool)(resources.GetObject ("m_comboBoxVersionNum.Visible")));
			this.m_comboBoxVersionNum.SelectedValueChanged += new System.EventHandler(this.OnComboBoxVersionNumSelectedValueChanged);
			// 
			// m_trackBarVersion
			// 
			this.m_trackBarVersion.AccessibleDescription = ((string)(resources.GetObject ("m_trackBarVersion.AccessibleDescription")));
			this.m_trackBarVersion.AccessibleName = ((string)(resources.GetObject ("m_trackBarVersion.AccessibleName")));
			this.m_trackBarVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject ("m_trackBarVersion.Anchor")));
			this.m_trackBarVersion.BackgroundImage = ((System.Drawing.Image)(resources.GetObject ("m_trackBarVersion.BackgroundImage")));
			this.m_trackBarVersion.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject ("m_trackBarVersion.Dock")));
			this.m_trackBarVersion.Enabled = ((bool)(resources.GetObject ("m_trackBarVersion.Enabled")));
			this.m_trackBarVersion.Font = ((System.Drawing.Font)(resources.GetObject ("m_trackBarVersion.Font")));
			this.m_trackBarVersion.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject ("m_trackBarVersion.ImeMode")));
			this.m_trackBarVersion.Location = ((System.Drawing.Point)(resources.GetObject ("m_trackBarVersion.Location")));
			this.m_trackBarVersion.Name = "m_trackBarVersion";
			this.m_trackBarVersion.Orientation = ((System.Windows.Forms.Orientation)(resources.GetObject ("m_trackBarVersion.Orientation")));
			this.m_trackBarVersion.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject ("m_trackBarVersion.RightToLeft")));
			this.m_trackBarVersion.Size = ((System.Drawing.Size)(resources.GetObject ("m_trackBarVersion.Size")));
			this.m_trackBarVersion.TabIndex = ((int)(resources.GetObject ("m_trackBarVersion.TabIndex")));
			this.m_trackBarVersion.Text = resources.GetString ("m_trackBarVersion.Text");
			this.m_trackBarVersion.Visible = ((bool)(resources.GetObject ("m_trackBarVersion.Visible")));
			this.m_trackBarVersion.SizeChanged += new System.EventHandler(this.OnTrackBarVersionSizeChanged);
			this.m_trackBarVersion.ValueChanged += new System.EventHandler(this.OnTrackBarVersionValueChanged);
			// 
			// $this
			// 
			this.AccessibleDescription = ((string)(resources.GetObject ("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject ("$this.AccessibleName")));
			this.AutoScroll = ((bool)(resources.GetObject ("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject ("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject ("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject ("$this.BackgroundImage")));
			this.Controls.Add(this.m_trackBarVersion);
			this.Controls.Add(this.m_comboBoxVersionNum);
			this.Enabled = ((bool)(resources.GetObject ("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject ("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject ("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject ("$this.Location")));
			this.Name = "VersionSliderControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject ("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject ("$this.Size")));
			((System.ComponentModel.ISupportInitialize)(this.m_trackBarVersion)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// Centers the track bar horizontally; e.g. control width 200 and bar width 150 gives x =
		/// 25. A bar wider than the control is pinned to x = 0.
		/// </summary>
		private void OnTrackBarVersionSizeChanged(object sender, EventArgs e)
		{
			Point point = this.m_trackBarVersion.Location;
			Size size = this.Size;
			Size size2 = this.m_trackBarVersion.Size;
			if (size2.Width > size.Width)
			{
				this.m_trackBarVersion.Location 
					= new Point(0,point.Y);
			}
			else
			{
				this.m_trackBarVersion.Location 
					= new Point((size.Width-size2.Width)/2,point.Y);
			}
		}

		// from the combo box, the value is in reverse order
		// the combobox is max to min
		// the track bar is min to max
		private void OnComboBoxVersionNumSelectedValueChanged(object sender, EventArgs e)
		{
			// Ignores the selection change caused by the track bar handler setting SelectedIndex,
			// which would otherwise loop back.
			if (m_selectingTrackBar)
				return;

			if (m_selecting)
			{			
			 	m_queuedRequest ++;
			 	return;
			}
			// turn off the other's notification;
			m_selecting = true;
			m_selectingComboBox = true;

			try
			{
				// Requests queued while NotifySelectionChange runs raise the counter again and
				// cause another pass with the then-current selection.
				m_queuedRequest = 1;
				while (m_queuedRequest > 0)
				{
					int nItem = m_comboBoxVersionNum.SelectedIndex;
					if (m_useSpecialLatest)
					{
						// E.g. five versions with tip: index 0 (tip) gives bar value 6, index 1
						// ("5") gives 5, index 5 ("1") gives 1.
						if (nItem == 0)
						{
							m_trackBarVersion.Value = m_numVersions+1;
						}
						else
						{
							m_trackBarVersion.Value = (m_numVersions-nItem+1);
						}
					}
					else
					{
						// Without tip: index 0 ("5") gives 5, and index 4 ("1") gives 1.
						m_trackBarVersion.Value = (m_numVersions-nItem);
					}
					m_queuedRequest = 0;
					NotifySelectionChange();
				}
			}
			finally
			{
				m_selecting = false;
				m_selectingComboBox = false;
					
			}
			return;
			
		}

		private void OnTrackBarVersionValueChanged(object sender, EventArgs e)
		{
			if (m_selectingComboBox)
				return;

			if (m_selecting)
			{
				m_queuedRequest ++;
				return;
			}

			m_queuedRequest = 1;
			m_selecting = true;
			m_selectingTrackBar = true;

			try
			{
				while (m_queuedRequest > 0)
				{
					m_queuedRequest = 0;

					
					// Inverse mapping: with five versions and no tip, Count 5 minus Value 5 gives
					// index 0; with tip, Count 6 minus Value 1 gives index 5 ("1").
					m_comboBoxVersionNum.SelectedIndex = (m_comboBoxVersionNum.Items.Count-m_trackBarVersion.Value);

					NotifySelectionChange();

				}
			}
			finally
			{
                m_selecting = false;
				m_selectingTrackBar = false;
			}
			return;		
		}
			
		#region Public members

		private int m_queuedRequest;
		private bool m_selectingTrackBar;
		private bool m_selectingComboBox;
		/// <summary>
		/// With tip, a bar at its maximum reports -1; otherwise the selected item's text is parsed,
		/// so SelectedIndex must be valid when this runs.
		/// </summary>
		private void NotifySelectionChange()
		{
			if (SelectedVersionChanged != null)
			{
				if (m_useSpecialLatest)
				{
					if (m_trackBarVersion.Value == (m_numVersions+1))
					{
						SelectedVersionChanged(this, -1);
					}
					else
					{
						string strItem = (string)m_comboBoxVersionNum.Items[m_comboBoxVersionNum.SelectedIndex];
						int verNumber = ConvertToVersionNum(strItem);
						SelectedVersionChanged(this,verNumber);
					}
				}
				else
				{
					{
						string strItem = (string)m_comboBoxVersionNum.Items[m_comboBoxVersionNum.SelectedIndex];
						int verNumber = ConvertToVersionNum(strItem);
						SelectedVersionChanged(this, verNumber);
					}
				}
			}
		
		}

		/// <summary>
		/// Gets/Sets the number of versions, cannot be less than 0
		/// </summary>
		public int Versions
		{
			get {return m_numVersions;}
			set
			{
				// Negative counts clamp to 0; zero clears and disables both controls and returns
				// without changing the track bar range.
				m_numVersions = value;

				if (m_numVersions < 0)
					m_numVersions = 0;

				m_comboBoxVersionNum.Items.Clear();
				
				if (m_numVersions == 0)
				{
					m_comboBoxVersionNum.Enabled = false;
					m_trackBarVersion.Enabled = false;
					return;
				}
				
				m_comboBoxVersionNum.Enabled = true;
				m_trackBarVersion.Enabled = true;

				m_comboBoxVersionNum.Items.Clear();
				if (m_strVersionLabels != null)
				{
					for(int i=0; i < m_strVersionLabels.Length; i++)
					{
						string strVersionLabel = m_strVersionLabels[i];
						// Inserting each label at index 0 reverses the array, e.g. {"1","2","3"}
						// lists as "3","2","1", matching the highest-first order.
						m_comboBoxVersionNum.Items.Insert(0,strVersionLabel);
					}

                    if (m_useSpecialLatest) 
                    {
                        m_comboBoxVersionNum.Items.Insert(0,m_tipVersionLabel);
                    }
				}
				else
				{
                    if (m_useSpecialLatest)
                    {
                        m_comboBoxVersionNum.Items.Add(m_tipVersionLabel);
                    }

					for (int i=m_numVersions; i > 0; --i)
					{
						m_comboBoxVersionNum.Items.Add(i.ToString());
					}
				}
				m_trackBarVersion.Maximum = (m_numVersions+(m_useSpecialLatest?1:0));
				m_trackBarVersion.Minimum = 1;

				// Selecting the latest entry while m_selecting is set keeps both handlers from
				// syncing or raising the event during setup.
				m_selecting = true;
				m_comboBoxVersionNum.SelectedIndex = 0;
				m_trackBarVersion.Value = (m_numVersions+(m_useSpecialLatest?1:0));
				m_selecting = false;
			}
		}

		/// <summary>
		/// To turn off notifaction that the SelectedVersionChanged event should fired
		/// </summary>
		public bool DisableNotification
		{
			// Shares the sync guard, so while true, user changes in either control neither sync
			// the other nor raise the event.
			get{ return (m_selecting);}
			set{ m_selecting = value;}
		}

		/// <summary>
		/// Array of version label strings (must match the number of provided versions)
		/// </summary>
		public string[] VersionLabels
		{
			get {return m_strVersionLabels;}
			set {m_strVersionLabels = value;}
		}

        // return a nullable<int> current version value
        internal int? GetCurrentVersion() {
            // not valid if nothing is selected
            if (m_comboBoxVersionNum.SelectedItem == null) {
                return null;
            }

            return CurrentVersion;
        }

		/// <summary>
		/// Gets/Sets the current selected version
		/// If v == -1, display the latest version
		/// </summary>
		public int CurrentVersion
		{
            // code that gets the current value does the contextual math to 
            // decode the visual semantics and determine an actual file version.
			get 
			{ 
				// Returns -1 for no selection or the tip entry; otherwise parses the selected
				// text.
				if (m_comboBoxVersionNum.SelectedItem == null || m_comboBoxVersionNum.SelectedItem.ToString() == m_tipVersionLabel)
				{
					return -1;
				}
				return ConvertToVersionNum(m_comboBoxVersionNum.SelectedItem as string);
			}
			set
			{
				// With an empty list there is nothing to select, so the value is ignored.
				if (m_comboBoxVersionNum.Items.Count <= 0)
				{
					return; //no valid range
				}

				int foundIndex;

				// get maximum value from combo box contents (to handle display label variants)
				if ((value < 0) && !m_useSpecialLatest)
				{
					// must be less than maximum within the droplist, otherwise assume user wants latest
					foreach (string s in m_comboBoxVersionNum.Items)
					{
						int tempVal = ConvertToVersionNum(s);
						if (tempVal > value)
						{
							value = tempVal;	// will result in first match being "latest"
						}
					}
				}
			

				// foundIndex counts items until the match, e.g. five versions without tip and
				// value 3 stops at "3" with index 2.
				foundIndex = 0;
				if (value < 0)
				{
					m_comboBoxVersionNum.SelectedIndex = 0;
				}
				else
				{
					foreach (string s in m_comboBoxVersionNum.Items)
					{
						// get the integer value
						try
						{
							if (ConvertToVersionNum(s) == value)
							{
								m_comboBoxVersionNum.SelectedIndex = foundIndex;
								break;
							}
						}
						catch (Exception)  {} // string converstion exception, should skip
						// Items that fail to parse are skipped but still counted, so foundIndex
						// stays equal to the item position.
						foundIndex ++;
					}
					if (foundIndex == m_comboBoxVersionNum.Items.Count)
					{
						return; // version not listed, keep the current selection
					}
				}

				if (m_useSpecialLatest && (value == -1))
				{
					m_trackBarVersion.Value = m_trackBarVersion.Maximum;
				}
				else
				{
					// Continuing the example above, the bar becomes 5 - 2 + 0 = 3, the same value
					// the drop-down handler derived.
					m_trackBarVersion.Value = m_numVersions - foundIndex + (m_useSpecialLatest ? 1:0);
				}
			}
		}

		/// <summary>
		/// Tells the slider control whether to show a tip string from the language table
		/// in the combobox control and to use it to represent [latest]
		/// </summary>
		public bool DisplayTipVersion
		{
			get {return m_useSpecialLatest;}
			set {m_useSpecialLatest = value;}
		}
		#endregion

		/// <summary>
		/// Drops everything from the character before "[" onward, so "3 [x]" becomes "3" and parses
		/// to 3; text that is not a number makes int.Parse throw.
		/// </summary>
		int ConvertToVersionNum(string verNum)
		{
			//check if there is a string '['
			if(verNum.Contains("["))
			{
				//which means there is Checked Out by User 
				verNum = verNum.Substring(0, verNum.IndexOf("[") - 1);
			}
			int nVersion = int.Parse(verNum);
			return nVersion;
		}

	}

}
