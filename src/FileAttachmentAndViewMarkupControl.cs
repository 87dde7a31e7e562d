using System.Collections.Generic;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The attachment list used by dialogs that let the user pick among a file's attachments and
    /// view markups: the attachment control, switched to viewing or editing, with a strip at the
    /// bottom right where the dialog puts its own buttons.
    /// </summary>
    public class FileAttachmentAndViewMarkupControl : FileAttachmentControl
    {
        private readonly FlowLayoutPanel m_bottomRightPanel;
        private bool m_markupEnabled = true;

        public FileAttachmentAndViewMarkupControl()
        {
            m_bottomRightPanel = new FlowLayoutPanel();
            m_bottomRightPanel.Dock = DockStyle.Bottom;
            m_bottomRightPanel.FlowDirection = FlowDirection.RightToLeft;
            m_bottomRightPanel.AutoSize = true;
            m_bottomRightPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(m_bottomRightPanel);
        }

        /// <summary>
        /// Ids of the file versions the shown attachments belong to; null when not set.
        /// </summary>
        public List<long> AssociatedFileIdList { get; set; }

        /// <summary>
        /// The number of the object (e.g. a change order) whose markups are shown; null when none.
        /// </summary>
        public string ObjectNumber { get; set; }

        /// <summary>
        /// Whether markup files may be viewed and attached.
        /// </summary>
        public bool MarkupEnabled
        {
            get { return m_markupEnabled; }
        }

        /// <summary>
        /// Attaching and detaching need edit mode; with neither the list only shows the files.
        /// </summary>
        public void EnableAddFilesAndPinning(bool enableAttach, bool enableDetach, bool enablePinning)
        {
            ControlMode mode = (enableAttach || enableDetach) ? ControlMode.EDIT_MODE : ControlMode.VIEW_MODE;
            SetParameters(mode, enablePinning, false, false);
            SetMode(mode);
            EnableDetach(enableDetach);
        }

        public void EnableMarkup(bool enable)
        {
            m_markupEnabled = enable;
        }

        /// <summary>
        /// Puts control at the bottom right, under the list.
        /// </summary>
        public void InsertBottomRightControl(Control control)
        {
            if (control == null)
                return;
            control.Dock = DockStyle.None;
            m_bottomRightPanel.Controls.Add(control);
        }
    }
}
