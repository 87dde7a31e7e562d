namespace Connectivity.Explorer.Document
{
}
