/*
 * Service holding a settable view tab provider that callers can read or replace.
 */
namespace Connectivity.Explorer.Document
{
    public interface IViewTabProviderService
    {
        IViewTabProvider Provider { get; set; }
    }
}
