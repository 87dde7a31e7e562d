// Stand-in for the WPF core assembly's CommandManager, whose requery the select-file dialog's search model asks for after saving a search.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        /// <summary>Raised when commands should check again whether they can run.</summary>
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
    }
}
