/*
 * Holds search inputs built from simple arguments: a single search condition, also kept as a
 * one-item list, and a list of property sort definitions. Each Build call replaces the previous
 * condition, and the sort definitions are either built from property definitions or set directly.
 */
using System.Collections.Generic;
using Connectivity.Explorer.Foundation;
using Connectivity.Request.Document.Currency;
using Connectivity.Request.Foundation.Currency;
using ConnectivityServices = Autodesk.Connectivity.WebServices;

namespace Connectivity.Explorer.Document.Services
{
    public class SearchConditionBuilder
    {
        public List<SearchCondition> SearchConditions { get; private set; }
        public SearchCondition SearchCondition { get; private set; }
        public List<PropertySortDefinition> PropertySortDefinitions { get; private set; }

        public SearchConditionBuilder()
        {
        }

        /// <summary>
        /// The comparer always uses the name "BasicSearch". Any condition from a previous call is
        /// removed, so the list holds exactly one condition afterwards.
        /// </summary>
        public void Build(string searchKey, string propertyName, bool promptForVal, SearchType searchCondType)
        {
            SearchComparer sc = new SearchComparer(searchCondType, "BasicSearch");
            SearchCondition = new SearchCondition(propertyName, sc, searchKey);
            SearchCondition.PromptForValue = promptForVal;
            if (SearchConditions == null)
            {
                SearchConditions = new List<SearchCondition>();
            }
            else
            {
                // The existing list object is cleared and reused, so a caller still holding the
                // old list sees its contents change.
                SearchConditions.Clear();
            }
            SearchConditions.Add(SearchCondition);
        }

        /// <summary>
        /// A new list is created on every call, with one definition per property, each built with
        /// the same true flag. An empty input gives an empty list.
        /// </summary>
        public void BuildPropertySortDefinitions(List<PropertyDefinition> searchableProperties)
        {
            this.PropertySortDefinitions = new List<PropertySortDefinition>();
            PropertySortDefinition propDef = null;
            foreach (PropertyDefinition pd in searchableProperties)
            {
                propDef = new PropertySortDefinition(pd, true);
                this.PropertySortDefinitions.Add(propDef);
            }
        }

        public void SetPropertySortDefinitions(List<PropertySortDefinition> propertySortDefinitions)
        {
            // The given list is stored as is, so later changes the caller makes to it show up
            // here.
            this.PropertySortDefinitions = propertySortDefinitions;
        }
    }
}
