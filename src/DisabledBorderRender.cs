using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public class DisabledBorderRender : ToolStripSystemRenderer
    {
        /// <summary>
        /// The empty override draws no border at all. Other painting is left to
        /// ToolStripSystemRenderer.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }

        /// <summary>
        /// A transparent strip shows its parent: the system renderer would clear it with the
        /// transparent colour, which Mono draws black.
        /// </summary>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.BackColor.A == 255)
                base.OnRenderToolStripBackground(e);
        }
    }
}
