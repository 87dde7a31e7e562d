/*
 * Service holding a settable move provider that callers can read or replace.
 */
namespace Connectivity.Explorer.Document
{
    public interface IMoveProviderService
    {
        IMoveProvider Provider { get; set; }
    }
}
