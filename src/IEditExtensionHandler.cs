namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all Edit extension handlers
	/// </summary>
	public interface IEditExtensionHandler
	{
		/// <summary>
		/// Called when an vault Edit function is called for a file, and an edit helper is applicable. 
		/// </summary>
		/// <param name="editCmdHelper">Edit command helper.</param>
		void OnExecute(EditCommandHelper editCmdHelper);

		/// <summary>
		/// Gets the name of the editor.
		/// </summary>
		string GetEditorName();
	}
}
