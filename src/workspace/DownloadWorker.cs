/*
 * Runs queued downloads one at a time on a single background thread started by the first
 * GetInstance call. Add enqueues a job and pulses the queue's monitor; the thread waits on that
 * monitor, creates the target's folder and calls the provider's version or file download according
 * to the object's type. Stop ends the thread at its next check, leaving any queued jobs undone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Novell.IceDesktop
{
	// Runs the downloads that the synchronization hands it, one at a time,
	// on its own thread, through the default session's provider
	public class DownloadWorker
	{
		static DownloadWorker instance = null;
		static readonly object locker = new object();

		Queue<KeyValuePair<DBObject, FileDownload>> queue;
		Thread workerThread;
		bool shutdown;

		DownloadWorker()
		{
			queue = new Queue<KeyValuePair<DBObject, FileDownload>>();
			workerThread = new Thread(new ThreadStart(DownloadWorkerThread));
			workerThread.IsBackground = true;
			workerThread.Start();
		}

		public static DownloadWorker GetInstance()
		{
			lock (locker) {
				if (instance == null) {
					instance = new DownloadWorker();
				}
			}
			return instance;
		}

		// dbObject is the DBFile or DBFileVersion to download to download.LocalPath
		public void Add(DBObject dbObject, FileDownload download)
		{
			// Attached before enqueuing, so the handler is in place however fast the worker
			// finishes; it signals only when the daemon API exists.
			download.Completed += delegate(FileDownload done) {
				if (MainClass.daemonApi != null) {
					MainClass.daemonApi.SignalFileDownloadComplete(done.LocalPath);
				}
			};
			lock (queue) {
				queue.Enqueue(new KeyValuePair<DBObject, FileDownload>(dbObject, download));
				Monitor.Pulse(queue);
			}
		}

		public void Stop()
		{
			lock (queue) {
				shutdown = true;
				Monitor.Pulse(queue);
			}
		}

		void DownloadWorkerThread()
		{
			while (true) {
				KeyValuePair<DBObject, FileDownload> job;
				lock (queue) {
					while (queue.Count == 0 && !shutdown) {
						Monitor.Wait(queue);
					}
					if (shutdown) {
						return;
					}
					job = queue.Dequeue();
				}

				try {
					Directory.CreateDirectory(Path.GetDirectoryName(job.Value.LocalPath));
					RemoteWorkspaceInterface provider = SessionManager.GetDefaultSession().Provider;
					if (job.Key is DBFileVersion) {
						provider.DownloadFileVersion(job.Key as DBFileVersion, job.Value);
					}
					else {
						provider.DownloadFile(job.Key as DBFile, job.Value);
					}
				}
				catch (Exception e) {
					Logger.Error("Download of {0} failed: {1}", job.Value.LocalPath, e.Message);
					job.Value.SignalAbort();
				}
			}
		}
	}
}
