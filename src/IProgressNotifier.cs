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
		/// Called to increment the progress bar.
		/// </summary>
		void IncrementProgress();
	}
}
