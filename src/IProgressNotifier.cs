namespace Connectivity.Explorer.Document
{
	/// <summary>
	/// Interface to be implemented by all Progress Notifier classes in the framework.
	/// </summary>
	public interface IProgressNotifier
	{
		/// <summary>
		/// Sets or gets the number of files.
		/// </summary>
		int NumFiles { get; set; }

		/// <summary>
		/// True once the user has asked to cancel the operation.
		/// </summary>
		bool CancellationPending { get; }

		/// <summary>
		/// Sets the line that tells which file is being worked on.
		/// </summary>
		string Status { set; }

		/// <summary>
		/// Called to increment the progress bar.
		/// </summary>
		void IncrementProgress();
	}
}
