namespace Connectivity.Explorer.Document
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds the registered version-slider providers in the order they were added, without
    /// duplicates.
    /// </summary>
    public class VersionSliderProviderService : IVersionSliderProviderService
    {
        private List<IVersionSliderProvider> m_verSliderProvider;
        /// <summary>
        /// Constructor
        /// </summary>
        public VersionSliderProviderService()
        {
            m_verSliderProvider = new List<IVersionSliderProvider>();
        }
        /// <summary>
        /// Add Slider provider for in the provider list
        /// </summary>
        /// <param name="versionSliderProvider"></param>
        public void AddFilter(IVersionSliderProvider versionSliderProvider)
        {
            // Duplicates are detected with Equals, which for VaultVersionSliderProvider compares
            // display names, so a second instance is not added.
            if (!m_verSliderProvider.Contains(versionSliderProvider))
            {
                m_verSliderProvider.Add(versionSliderProvider);
            }
        }
        /// <summary>
        /// Get the IVersionSliderProviders available
        /// </summary>
        public List<IVersionSliderProvider> Filters
        {
            // The live list is returned, so callers can change it and bypass the duplicate check.
            get { return m_verSliderProvider;}
        }


    }
}
