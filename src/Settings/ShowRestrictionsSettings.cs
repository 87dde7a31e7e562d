using System;

namespace Connectivity.Explorer.Document.Settings
{
    /// <summary>
    /// What the client library's restrictions dialog shows for this module's commands: its
    /// title, icon, description and the restrictions themselves. Library.ShowRestrictions takes
    /// it as it takes the library's own settings.
    /// </summary>
    public class ShowRestrictionsSettings : Autodesk.DataManagement.Client.Framework.Forms.Settings.ShowRestrictionsSettings
    {
        public ShowRestrictionsSettings(string title, IconType icon)
            : base(title, icon)
        {
        }
    }
}
