/*
 * Builds a dialog in code with a prompt, a checked list with one row per node showing its
 * FullyQualifiedNewFile, and Yes, No and Cancel buttons whose DialogResult closes it. Captions
 * come from resource strings with built-in English fallbacks. TargetFiles reads the checks back by
 * position, so row i must always match m_nodes[i].
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Asked before a copy whose files carry iLogic rules: lists those files, all checked. Yes
    /// removes the rules from the checked copies (TargetFiles), No copies the rules along, Cancel
    /// stops the copy.
    /// </summary>
    public class RemoveILogicRuleForm : Form
    {
        private readonly List<PluginOperationNode> m_nodes;
        private readonly CheckedListBox m_filesList;

        public RemoveILogicRuleForm(IEnumerable<PluginOperationNode> nodesWithRules)
        {
            // A null argument gives an empty list, so the dialog shows no rows and TargetFiles is
            // empty.
            m_nodes = nodesWithRules != null ? nodesWithRules.ToList() : new List<PluginOperationNode>();

            Text = GetText("removeILogicRuleTitle", "iLogic Rules");
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 320);

            Label info = new Label();
            info.Text = GetText("removeILogicRuleInfo", "These files contain iLogic rules. Remove the rules from the checked copies?");
            info.Location = new Point(12, 12);
            info.Size = new Size(436, 34);

            m_filesList = new CheckedListBox();
            // A single click toggles a row's check instead of first selecting it.
            m_filesList.CheckOnClick = true;
            m_filesList.Location = new Point(12, 50);
            m_filesList.Size = new Size(436, 220);
            m_filesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Rows are added in m_nodes order and start checked, which is the pairing TargetFiles
            // relies on.
            foreach (PluginOperationNode node in m_nodes)
                m_filesList.Items.Add(node.FullyQualifiedNewFile, true);

            Button yes = new Button { Text = GetText("yesButton", "Yes"), DialogResult = DialogResult.Yes, Location = new Point(211, 284), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button no = new Button { Text = GetText("noButton", "No"), DialogResult = DialogResult.No, Location = new Point(292, 284), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button cancel = new Button { Text = Resource.cancelButton, DialogResult = DialogResult.Cancel, Location = new Point(373, 284), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            // Enter answers Yes and Escape answers Cancel.
            AcceptButton = yes;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { info, m_filesList, yes, no, cancel });
        }

        private static string GetText(string key, string fallback)
        {
            // A null or empty lookup result falls back to the built-in text.
            string text = Utilities.ResourceUtil.GetString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }

        /// <summary>
        /// The copies whose rules are removed: the checked rows.
        /// </summary>
        public List<PluginOperationNode> TargetFiles
        {
            get
            {
                List<PluginOperationNode> targets = new List<PluginOperationNode>();
                // Example: nodes A, B, C with B unchecked give A and C.
                for (int i = 0; i < m_nodes.Count; i++)
                {
                    if (m_filesList.GetItemChecked(i))
                        targets.Add(m_nodes[i]);
                }
                return targets;
            }
        }
    }
}
