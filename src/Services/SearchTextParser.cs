using System;
using System.Linq;

namespace Connectivity.Explorer.Document.Services
{
    /// <summary>
    /// Splits search box text into a property and a keyword, for example "Title:Bracket" with ':'
    /// as separator gives property Title and keyword Bracket. The result is cached until the text
    /// or the selected property changes.
    /// </summary>
    public class SearchTextParser
    {
        #region State Variables
        private PropertyNameLookup _propDisplaySysNameLookup;
        private char[] _separatorChars;
        private string _searchTextAsItIsInd;
        private string[] _sTokens;
        private string _searchText;
        private SearchTextState _searchState;
        #endregion State Variables

        #region Class states
        public enum SearchTextState
        {
            SelectedProperty,
            UserEnteredProperty,
            AnyProperty,
            SearchTextAsItIs,
            InvalidPropertyName,
            EmptyKeyword
        }
        #endregion Class states

        #region Properties
        public string PropertyName { get; private set; }
        public string Keyword { get; private set; }
        public string PropertyDisplayName { get; private set; }
        public string PropertySystemName { get; private set; }
        public string SearchString { get; private set; }
        #endregion Properties
        
        #region Ctor
        public SearchTextParser(string separators, string exactPhraseIndicator, PropertyNameLookup displaySysNameLookup)
        {
            _searchTextAsItIsInd = exactPhraseIndicator;
            _propDisplaySysNameLookup = displaySysNameLookup;
            _separatorChars = separators.ToCharArray();
        }

        public SearchTextParser(char[] separators, string exactPhraseIndicator, PropertyNameLookup displaySysNameLookup)
        {
            _searchTextAsItIsInd = exactPhraseIndicator;
            _propDisplaySysNameLookup = displaySysNameLookup;
            _separatorChars = separators;
        }
        #endregion Ctor
       

        public SearchTextState Parse(string searchText, string selectedPropertyName)
        {
            try
            {
                // The cache compares against SearchString, which Parse builds as
                // "Display:Keyword", so text typed with spaces or other separators parses again
                // each time.
                if (IsTextParsed(searchText, selectedPropertyName))
                    return _searchState;

                Clear();

                // Note: The Tokenize simply splits the search text into tokens based on the
                // separators passed in the Ctor.
                _searchState = Tokenize(searchText, selectedPropertyName);

                // Invalid and empty states return before the lookup, leaving the fields as Clear
                // set them.
                switch (_searchState)
                {
                    case SearchTextState.AnyProperty:
                        PropertyName = null;
                        Keyword = _sTokens[0];
                        // The localized any-property label must itself be registered in the
                        // lookup, or this case ends as InvalidPropertyName.
                        PropertyDisplayName = Explorer.Document.Resource.AnyProperty;
                        SearchString = Keyword;
                        break;
                    case SearchTextState.SelectedProperty:
                    case SearchTextState.UserEnteredProperty:
                    case SearchTextState.SearchTextAsItIs:
                        PropertyName = _sTokens[0];
                        Keyword = _sTokens[1];
                        PropertyDisplayName = PropertyName;
                        SearchString = string.Format("{0}:{1}", PropertyDisplayName, Keyword);
                        break;
                    case SearchTextState.InvalidPropertyName:
                    case SearchTextState.EmptyKeyword:
                        return _searchState;
                }


                // A name that is not in the lookup returns InvalidPropertyName but leaves
                // PropertyName, Keyword and SearchString filled, and _searchState is set to
                // InvalidPropertyName. An identical later call is then served by the cache and
                // returns that state.
                string propSysName = null;
                if(!_propDisplaySysNameLookup.GetSysNameForDisplayName(PropertyDisplayName, out propSysName))
                {//Invalid property name
                    _searchState = SearchTextState.InvalidPropertyName;
                    return _searchState;
                }

                PropertySystemName = propSysName;
                
                return _searchState;
            }
            catch (Exception)
            {
                // Any failure, including a null lookup or a token index that is out of range, is
                // reported as an invalid property name.
                return SearchTextState.InvalidPropertyName;
            }
        }

        #region private methods
        private bool IsTextParsed(string searchText, string selectedPropertyName)
        {
            return string.Compare(searchText, SearchString, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                string.Compare(selectedPropertyName, PropertyName, StringComparison.CurrentCultureIgnoreCase) == 0;
        }

        private SearchTextState Tokenize(string searchText, string selectedPropertyName)
        {
            if (string.IsNullOrEmpty(searchText))
                return SearchTextState.EmptyKeyword;

            // Remove seperators from the begining and the end of the selected property name
            if (!string.IsNullOrEmpty(selectedPropertyName))
                selectedPropertyName = selectedPropertyName.Trim(_separatorChars);

            // Trim any whitespaces before and after the search Text
            searchText = searchText.Trim();

            // If the text to search as it is, then get rid of the search text as it is indicator and search for
            // all property values which match the exact phrase.
            if (searchText.IndexOfAny(_searchTextAsItIsInd.ToCharArray()) == 0 &&
                searchText.LastIndexOfAny(_searchTextAsItIsInd.ToCharArray()) == (searchText.Length - 1))
            {
                _searchText = searchText.Trim(_searchTextAsItIsInd.ToCharArray());
                _sTokens = string.IsNullOrEmpty(selectedPropertyName) ? new string[] { Explorer.Document.Resource.AnyProperty, _searchText } : new string[] { selectedPropertyName, _searchText };
                return SearchTextState.SearchTextAsItIs;
            }
            

            // Get all the tokens in the search text
            string[] sTokens = searchText.Split(_separatorChars, StringSplitOptions.RemoveEmptyEntries);

            // If the selected propterty name is null or empty it means the user has input some text in the
            // search text box.

            if (string.IsNullOrEmpty(selectedPropertyName) || string.IsNullOrEmpty(selectedPropertyName.Trim()) )
            {
                // This is for more than one token. e.g. Drawing:
                if (sTokens.Length > 1)
                {
                    _sTokens = sTokens;
                    return SearchTextState.UserEnteredProperty;
                }

                // This is for only one token. e.g. Drawing
                if (sTokens.Length == 1)
                {
                    // search text ends with seperatorChar, so it has no value after it
                    if (EmptyKeyword(searchText))
                        return SearchTextState.EmptyKeyword;
                    
                    // Search all properties for the search text
                    _sTokens = sTokens;
                    return SearchTextState.AnyProperty;
                }
            }
            else
            {
                // The property has been selected by the user from the search property combo box.
                //
                // 1. Search for any property that match the search text
                // 2. Search for the user selected property name and value that match the search text.

                // Searching for the selected property name and value
                string searchValue = string.Empty;

                // The search string has value after the seperatorChar. e.g. Sheet: Drawing
                if (sTokens.Length > 1)
                    searchValue = sTokens[1];

                // This is when the user selected the property from the search poperty combo
                // box and entered just one token. e.g. Sheet
                else if (sTokens.Length == 1)
                {
                    // search text ends with seperatorChar, so it has no value after it
                    if (EmptyKeyword(searchText))
                        return SearchTextState.EmptyKeyword;
                    
                    // The serach text does not ends with seperatorChar
                    searchValue = sTokens[0];
                }

                _sTokens = new string[] { selectedPropertyName, searchValue };
                return SearchTextState.SelectedProperty;
            }
            
            return SearchTextState.InvalidPropertyName;
        }

        /// <summary>
        /// True only for text such as "Title:": a known display name followed by a trailing
        /// separator, meaning the user has not typed a value yet.
        /// </summary>
        private bool EmptyKeyword(string searchText)
        {
            // The search text is equal to any property name select from the search property
            // combo box than the search text contains a property name. The user is still
            // typing the value for the property. The search text could be like this:
            // The search text could be "Title".
            // The search did started with empty seperator char. e.g. " Title" is not same as "Title"
            // The search did not end with the property name. e.g. " Title " is not same as "Title "
            // The combo box selection is Title.
            if (_propDisplaySysNameLookup.ContainsPropertyDisplayName(searchText.Trim(_separatorChars)) && 
                searchText.LastIndexOfAny(_separatorChars) == (searchText.Length - 1))
            {
                return true;
            }
            return false;
        }

        internal void Clear()
        {
            PropertyDisplayName = string.Empty;
            PropertySystemName = string.Empty;
            PropertyName = string.Empty;
            SearchString = string.Empty;
            _sTokens = null;
            _searchText = string.Empty;
            _searchState = SearchTextState.InvalidPropertyName;
        }
        #endregion private methods
    }
}
