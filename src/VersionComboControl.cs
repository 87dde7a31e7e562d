/*
 * Fills a combo box with file versions newest first, optionally led by a "latest" entry, and
 * exposes SelectedIndex in the reverse, oldest-first order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connectivity.Request.Document;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// This control is used by the USE-ALL-LATEST function to override the standard Ordering.
    /// Standard Version Combo boxes are ordered descending.
    /// </summary>
    public class VersionComboControl : DevExpress.XtraEditors.ComboBoxEdit
    {
        /// <summary>
        /// Takes the last element as the latest, so fileversions is expected oldest first and
        /// non-empty when includeLatest is set; e.g. versions 1, 2, 3 with includeLatest give the
        /// items latest(3), 3, 2, 1.
        /// </summary>
        public void SetVersionList(IList<FileVersion> fileversions, string previousVersionTemplate, string latestVersionTemplate, bool includeLatest)
        {
            this.Properties.Items.Clear();

            int index;

            if (includeLatest)
            {
                var latestVersion = fileversions[fileversions.Count - 1];
                var versiontext = latestVersion.VersionNumber.ToString();
                var displayet = string.Format(latestVersionTemplate, versiontext);
                this.Properties.Items.Add(displayet);
            }
            index = fileversions.Count;
            while (index-- > 0)
            {
                var fileVersion = fileversions[index];
                string text = string.Format(previousVersionTemplate, fileVersion.VersionNumber);
                this.Properties.Items.Add(text);
            }
        }

        /// <summary>
        /// Counts from the bottom: with those four items, base 3 (version 1) maps to 0 and base 0
        /// (latest) maps to 3, so index i matches fileversions[i].
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (base.SelectedIndex == -1)
                {
                    return -1;
                }
                else
                {
                    return (this.Properties.Items.Count - 1 - base.SelectedIndex);
                }
            }

            set
            {
                // Items are sorted descending
                if (value < 0 || value >= this.Properties.Items.Count)
                {
                    // Any value out of range clears the selection instead of throwing.
                    base.SelectedIndex = -1;
                }
                else
                {
                    base.SelectedIndex = (this.Properties.Items.Count - 1 - value);
                }
            }
        }
    }
}
