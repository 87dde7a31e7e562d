using System;
using System.Collections.Generic;
using Connectivity.Request.Foundation.Currency;

namespace Connectivity.Explorer.Document
{
    /// <summary>
    /// The entries a user or group list gained and lost in one change; either list may be empty
    /// but not both.
    /// </summary>
    public class AceListChangedEventArgs : EventArgs
    {
        public AceListChangedEventArgs(List<Ace> addedList, List<Ace> removedList)
        {
            AddedList = addedList ?? new List<Ace>();
            RemovedList = removedList ?? new List<Ace>();
        }

        public List<Ace> AddedList { get; private set; }

        public List<Ace> RemovedList { get; private set; }
    }
}
