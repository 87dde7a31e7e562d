/*
 * Registry of pack-and-go send-to plug-ins, exposing all of them as a list, a settable default,
 * and ways to add one or many.
 */
using System.Collections.Generic;

namespace Connectivity.Explorer.Document
{
    public interface IPackAndGoSendToService
    {
        List<IPackAndGoSendToPlugin> AllPlugin { get; }
        IPackAndGoSendToPlugin DefaultPlugin { get; set; }
        void AddPlugin(IPackAndGoSendToPlugin plugin);
        void AddPlugin(IPackAndGoSendToPlugin plugin, bool isDefaultPlugin);
        void AddPlugins(IEnumerable<IPackAndGoSendToPlugin> plugins);
    }
}
