namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Result returned by explorer extension handlers.
	/// </summary>
	public enum ExplorerExtensionHandlerResult : int
	{
		/// <summary>
		/// Zero is the default enum value, so an unset result makes the caller fall back to its own
		/// handling.
		/// </summary>
		UseDefaultHandler = 0,
		HandledSuccessfully = 1,
	}
}
