/*
 * Plug-in contract for a pack-and-go destination: it reports its name, paths and settings, is
 * configured with a package type and default name, and delivers.
 */
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document
{
    public interface IPackAndGoSendToPlugin
    {
        string DisplayName { get; }
        string LocalPath { get; }
        PackAndGoSettings VaultHierachySettings { get; }
        bool Configure(PackageEnum packageType, string defaultPackageName);
        string Destination { get; }
        bool OutputStructureAvailable { get; }
        bool Deliver();
    }
}
