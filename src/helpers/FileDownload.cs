/*
 * Carries a remote and a local path and raises lifecycle events (start, local file creation,
 * percent updates, completion, abort) when its Signal methods are called. Each Signal method
 * checks its event for null first, so signalling with no subscribers does nothing. Handlers run
 * synchronously on the caller's thread, in the order they subscribed.
 */
namespace Novell.IceDesktop
{
	public delegate void LocalFileCreatedHandler(FileDownload download);
	public delegate void CompletedHandler(FileDownload download);
	public delegate void AbortedHandler(FileDownload download);

	// One transfer between the server and a local file; the providers
	// signal its progress
	public class FileDownload
	{
		public string RemotePath;
		public string LocalPath;

		public event StartedHandler Started;
		public event LocalFileCreatedHandler LocalFileCreated;
		public event UpdateHandler Updated;
		public event CompletedHandler Completed;
		public event AbortedHandler Aborted;

		public FileDownload(string remotePath, string localPath)
		{
			RemotePath = remotePath;
			LocalPath = localPath;
		}

		public void SignalStart()
		{
			if (Started != null) Started(this);
		}

		public void SignalLocalFileCreation()
		{
			if (LocalFileCreated != null) LocalFileCreated(this);
		}

		/// <summary>
		/// percentComplete is passed through unchecked; no range is enforced here.
		/// </summary>
		public void SignalUpdate(int percentComplete)
		{
			if (Updated != null) Updated(this, percentComplete);
		}

		public void SignalComplete()
		{
			if (Completed != null) Completed(this);
		}

		public void SignalAbort()
		{
			if (Aborted != null) Aborted(this);
		}
	}
}
