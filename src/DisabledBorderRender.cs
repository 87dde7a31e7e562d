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
    }
}
