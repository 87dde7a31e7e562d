/*
 * Declares three callbacks: returning a DialogResult, taking a selected index, and taking nothing.
 */
using System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    public delegate DialogResult SettingsButtonClickedDelegate();
    public delegate void ToGetValueChangedDelegate(int selectedIndex);
    public delegate void UpdateViewCallback();
}
