// Stand-in for the WPF core assembly's Visibility, which the search view models set when the select-file dialog opens.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}
