using System;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Base of the controls that fill a preview pane's tabs. The pane puts the control on a tab
    /// page titled with Label; HelpContext names the help topic of the tab.
    /// </summary>
    public class TabPageControl : UserControl
    {
        public TabPageControl()
        {
        }

        /// <summary>
        /// The tab's title.
        /// </summary>
        public virtual string Label
        {
            get { return Name; }
        }

        /// <summary>
        /// The help topic shown for the tab; empty when it has none.
        /// </summary>
        public virtual string HelpContext
        {
            get { return string.Empty; }
        }
    }
}
