/*
 * Provides the version slider with labels made from vault version numbers and turns a chosen label
 * back into a number. Its display name is read from resources once, in the constructor. That name
 * is also the provider's whole identity for Equals, GetHashCode and ToString, so a collection that
 * checks Contains before adding keeps one instance of it.
 */
namespace Connectivity.Explorer.Document
{
    using System;
    using System.Collections.Generic;

    public class VaultVersionSliderProvider : IVersionSliderProvider
    {
        /// <summary>
        /// Set only in the constructor; equality and hashing both depend on it, so it must not
        /// change once the provider sits in a list.
        /// </summary>
        private string m_name = string.Empty;
        /// <summary>
        /// Constructor
        /// </summary>
        public VaultVersionSliderProvider()
        {
            m_name = Resource.vaultVersionSliderExtensionName;
        }
        #region IVersionSliderProvider implementation
        /// <summary>
        /// Provider Display Name
        /// </summary>
        public string DisplayName
        {
            get { return m_name; }
        }
        /// <summary>
        /// Gets version number by version label
        /// </summary>
        /// <param name="selectedVersionLabel"></param>
        /// <returns></returns>
        public int GetVersionNumberByVersionLabel(string selectedVersionLabel)
        {
            // The label must be a decimal integer string, the same form LabelsForSlider produces;
            // "3" gives 3.
            int iReturn;
            try
            {
                iReturn = Convert.ToInt32(selectedVersionLabel);
            }
            catch
            {
                // Any conversion failure, such as "3a" or a number beyond Int32, is rethrown as an
                // ArgumentException carrying the label, and the original exception is dropped.
                throw new ArgumentException(selectedVersionLabel);
            }
            return iReturn;
        }
        /// <summary>
        /// Returns labels available for the Slider
        /// </summary>
        /// <param name="allFileVersions"></param>
        /// <returns></returns>
        public List<string> LabelsForSlider(List<FileVersionExplorerObject> allFileVersions)
        {
            List<string> labels = new List<string>();

            // One label per version, in the order of the input list, so label positions line up
            // with the versions passed in.
            foreach (FileVersionExplorerObject fileVersion in allFileVersions)
            {
                labels.Add(fileVersion.FileVersion.VersionNumber.ToString());
            }
            return labels;
        }
        /// <summary>
        /// Overridden Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The `as` test lets a derived provider compare equal when its name matches.
            VaultVersionSliderProvider compareProvider = obj as VaultVersionSliderProvider;
            if (compareProvider == null)
                return false;

            return string.Equals(this.m_name, compareProvider.m_name);
        }
        /// <summary>
        /// Overrides HashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Kept in step with Equals, since both use only m_name.
            return m_name.GetHashCode();
        }
        /// <summary>
        /// toString implementation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.m_name;
        }
        #endregion
        
    }
}
