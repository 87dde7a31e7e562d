/*
 * Shows a custom entity's name, icon, type name and lifecycle state as read-only labels on a
 * properties tab page. The preview control creates it from a tab descriptor and calls
 * InitializeControl with a view model the first time the tab is active for an entity.
 * UpdateInformation and IsVisible always return true, so the tab has nothing to commit and is
 * always listed.
 */
using System.Windows.Forms;


namespace Connectivity.Explorer.Document
{
	public partial class CustomEntityGeneralTabControl : TabPageControl, ICustomEntityProperty
    {
		#region Variables

        private Connectivity.Explorer.Document.ViewModel.CustomEntityProperties m_viewModel;
	
		#endregion

		#region Constructor
        public CustomEntityGeneralTabControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            // The header label is emptied at construction so no text from the designer resources
            // is shown above the fields.
            headerLabelControl1.Text = string.Empty;
		}
		#endregion

		#region Methods

        public void InitializeControl(Connectivity.Explorer.Document.ViewModel.CustomEntityProperties viewModel)
        {
            m_viewModel = viewModel;
          
            m_nameLabel.Text = viewModel.Name;
            pictureBox1.Image = viewModel.Icon;
            // Both sides must be strictly smaller for the icon to stay at native size: a 16x16
            // icon in a 32x32 box is centered, while a 32x16 icon in the same box takes the Zoom
            // branch and is scaled to fit with its aspect ratio kept.
            if ((viewModel.Icon.Size.Height < pictureBox1.Height) &&
                (viewModel.Icon.Size.Width < pictureBox1.Width))
            {
                pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            }
            else
            {
                pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            }
            m_typeNameLabel.Text = viewModel.TypeName;
            m_lifecycleStateLabel.Text = viewModel.LifecycleStateDescription;

        }

        public bool UpdateInformation()
        {
            return true;
        }

        public bool IsVisible()
        {
            return true;
        }

        public override string Label
        {
            get { return Resource.CustomEntityProperty_GeneralTabPage; }
        }

        public override string HelpContext
        {
            get { return "ID_CUSTOMENTITYGENERALPROPERTIESTAB.HTM"; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

  

		#endregion
	}
}
