/*
 * Delegate for a selected revision change, passing the sender and the new version string.
 */
namespace Connectivity.Explorer.Document
{
    public delegate void SelectedRevChangedHandler(object sender, string newVersion);
}
