/*
 * A ProjectGridState variant for the paged files grid. Its Reset restores the base defaults and
 * then adds one server-side search filter.
 */
using System;
using Connectivity.Application.VaultBase;
using Connectivity.Common;
using Connectivity.Explorer.Foundation;
using Connectivity.Explorer.Framework;
using Connectivity.Common.Vault;

using Connectivity.Request.Foundation.Requests;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    internal class PagedViewGridState : ProjectGridState
    {
        /// <summary>
        /// Context key that MultiTypePropertyProvider maps to this state type.
        /// </summary>
        public const string SERVICE_NAME = "Files Grid(Paged)";


        public override void Reset()
        {
            // Base Reset runs first, so this filter is added on top of whatever defaults it sets
            // up.
            base.Reset();

            // add in a search filter to find all docs
            SearchCondition searchCond = new SearchCondition();
            // The condition has no property key, and it uses a Like match on "*".
            searchCond.PropertyKey = null;  
            searchCond.Type = SearchType.Like;
            searchCond.Value = "*";
            ServerFilters.Add(searchCond);

        }
    }
}
