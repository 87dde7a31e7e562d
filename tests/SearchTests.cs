/*
 * Checks SearchTextParser with ":" separating property from keyword, a double quote as the quote
 * mark, and one lookup pair from display name Title to system name Title(Ucase). Parse returns a
 * state; on success it also fills Keyword, PropertySystemName and SearchString.
 */
using Connectivity.Explorer.Document.Services;
using Xunit;

namespace Connectivity.Explorer.Document.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// A new parser and lookup for each test, so no state from another test's Parse carries
        /// over.
        /// </summary>
        static SearchTextParser Parser()
        {
            var lookup = new PropertyNameLookup();
            lookup.AddDisplaySysNamePair("Title", "Title(Ucase)");
            return new SearchTextParser(":", "\"", lookup);
        }

        [Fact]
        public void UserEnteredPropertyResolvesSystemName()
        {
            var parser = Parser();
            Assert.Equal(SearchTextParser.SearchTextState.UserEnteredProperty, parser.Parse("Title:Bracket", null));
            Assert.Equal("Bracket", parser.Keyword);
            Assert.Equal("Title(Ucase)", parser.PropertySystemName);
            Assert.Equal("Title:Bracket", parser.SearchString);
        }

        [Fact]
        public void UnknownPropertyAndTrailingSeparatorAreRefused()
        {
            var parser = Parser();
            Assert.Equal(SearchTextParser.SearchTextState.InvalidPropertyName, parser.Parse("Author:Bob", null));
            // A known property with nothing after the separator gives EmptyKeyword rather than a
            // search.
            Assert.Equal(SearchTextParser.SearchTextState.EmptyKeyword, parser.Parse("Title:", null));
        }

        [Fact]
        public void AnyPropertyTextWithoutTheLabelInTheLookupIsRefusedEachTime()
        {
            var parser = Parser();
            // A bare word with no separator is refused as an unknown property here.
            Assert.Equal(SearchTextParser.SearchTextState.InvalidPropertyName, parser.Parse("Bracket", null));
            // The same call again must give the same refusal, so the first Parse leaves no state
            // that changes the second.
            Assert.Equal(SearchTextParser.SearchTextState.InvalidPropertyName, parser.Parse("Bracket", null));
        }
    }
}
