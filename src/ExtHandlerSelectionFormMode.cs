namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Mode of the extension handler selection form.
	/// </summary>
	public enum ExtHandlerSelectionFormMode : int
	{
		/// <summary>
		/// Zero is the default, so an uninitialised mode value means View.
		/// </summary>
		View = 0,
		Edit = 1,
	}
}
