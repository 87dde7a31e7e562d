/*
 * Declares a filter that maps a sequence of entity instances to another sequence.
 */
using System.Collections.Generic;
using Connectivity.Request.Document.Currency;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document.ViewModel
{
    public interface IFileFilter
    {
        IEnumerable<EntityInstance> Filter(IEnumerable<EntityInstance> files);
    }
}
