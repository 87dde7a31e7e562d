// Stand-in for the client request layer: change lists the requests report (Connectivity.Request.Common.Services).
using System;
using System.Collections.Generic;

namespace Connectivity.Request.Common.Services
{
    /// <summary>What a request changed: added, removed and updated objects.</summary>
    public class RequestCurrencyChangeList
    {
        public class AdditionContext
        {
            public AdditionContext(object obj, object parent) { Object = obj; Parent = parent; }
            public object Object { get; }
            public object Parent { get; }
        }

        public class RemovalContext
        {
            public RemovalContext(object obj, object parent) { Object = obj; Parent = parent; }
            public object Object { get; }
            public object Parent { get; }
        }

        public class UpdateContext
        {
            public UpdateContext(object obj, object oldObject) { Object = obj; OldObject = oldObject; }
            public object Object { get; }
            public object OldObject { get; }
        }

        public List<AdditionContext> Additions { get; } = new List<AdditionContext>();
        public List<RemovalContext> Removals { get; } = new List<RemovalContext>();
        public List<UpdateContext> Updates { get; } = new List<UpdateContext>();

        public void OnAddition(object obj, object parent) => Additions.Add(new AdditionContext(obj, parent));
        public void OnRemoval(object obj, object parent) => Removals.Add(new RemovalContext(obj, parent));
        public void OnUpdate(object obj, object oldObject) => Updates.Add(new UpdateContext(obj, oldObject));
        public bool IsEmpty => Additions.Count == 0 && Removals.Count == 0 && Updates.Count == 0;

        /// <summary>Passes the changes to the client through CommonRequestEventsManager (held while a change lock is open).</summary>
        public void Raise(object sender)
        {
            if (!IsEmpty) global::Connectivity.Common.CommonRequestEventsManager.RaiseRequestCurrencyChanges(sender, new RequestCurrencyChangeListEventArgs(this));
        }
    }

    public class RequestCurrencyChangeListEventArgs : EventArgs
    {
        public RequestCurrencyChangeListEventArgs(RequestCurrencyChangeList list) { RequestCurrencyChangeList = list; }
        public RequestCurrencyChangeList RequestCurrencyChangeList { get; }
    }
}
