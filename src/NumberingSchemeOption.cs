using System;
using Connectivity.Request.Foundation;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// Carries the choices from Apply to DoApply handlers. SelectedNumberingScheme may be null, and
    /// PrefixString and SuffixString are empty unless their option was ticked.
    /// </summary>
    public class NumberingSchemeOption
    {
        #region Fields

        /// <summary>
        /// Empty defaults give an empty string rather than null for an unticked prefix or suffix.
        /// </summary>
        private string m_prefixString = string.Empty;
        private string m_suffxString = string.Empty;
        private INumberingScheme m_selectedNumberingScheme;
        private bool m_isIncrement = false;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the Selected Numbering Scheme
        /// </summary>
        public INumberingScheme SelectedNumberingScheme
        {
            get { return m_selectedNumberingScheme; }
            set { m_selectedNumberingScheme = value; }
        }

        /// <summary>
        /// Gets or sets the Prefix String
        /// </summary>
        public string PrefixString
        {
            get { return m_prefixString; }
            set { m_prefixString = value; }
        }

        /// <summary>
        /// Gets or sets the Suffix String
        /// </summary>
        public string SuffixString
        {
            get
            {
                return m_suffxString;
            }
            set
            {
                m_suffxString = value;
            }
        }

        /// <summary>
        /// Gets or sets a value specifying whether to increment the value of the scheme or not 
        /// </summary>
        public bool IsIncrement
        {
            get { return m_isIncrement; }
            set { m_isIncrement = value; }
        }
        #endregion

    }
}
