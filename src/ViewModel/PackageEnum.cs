/*
 * Lists package output formats; ZIP is an alias for Zip.
 */
namespace Connectivity.Explorer.Document.ViewModel
{
    public enum PackageEnum
    {
        Zip,
        ZIP = Zip,
        Unzipped,
        DWF,
        DWFx
    }
}
