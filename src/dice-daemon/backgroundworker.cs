/*
 * Runs the daemon's periodic synchronization on one background thread, reached through a lazily
 * created singleton. The thread prepares and watches the local files directory, starts the HTTP
 * service and logs in once. It then loops: synchronize, then wait on a manual-reset event until
 * the interval passes or Pulse sets it. Stop sets the shutdown flag and the event, after which the
 * thread tears down what it started and clears its own state.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.IO;
using Gnome.Vfs;

namespace Novell.IceDesktop
{
        public class BackgroundWorker
        {
		static BackgroundWorker instance = null;
		/// <summary>
		/// Guards both singleton creation in GetInstance and thread creation in Start.
		/// </summary>
		static readonly object locker = new object();

		bool running;
		bool shutdown;
		Thread backgroundThread;
		ManualResetEvent backgroundEvent;
		int currentWaitTime;
		int defaultWaitTime = 300000; // 5 minutes
		
		HttpService httpService;

		BackgroundWorker()
		{
			Logger.Debug("BackgroundWorker private constructor called");
			currentWaitTime = defaultWaitTime;
			shutdown = false;
			running = false;
			backgroundThread = null;
			backgroundEvent = new ManualResetEvent(false);
			httpService = new HttpService();
		}

		public bool Running{
			get { return running; }
		}

		private void OnFileDeleted (Object source, FileSystemEventArgs args)
		{
			Logger.Debug("File: {0} was deleted", args.FullPath);
		}

		private void OnFileChanged (Object source, FileSystemEventArgs args)
		{
			Logger.Debug("File: {0} was changed", args.FullPath);
		}

		private void OnFileRenamed (Object source, RenamedEventArgs args)
		{
			Logger.Debug("File: {0} was renamed to: {1}", args.OldFullPath,
						args.FullPath);
		}

		

		private void BackgroundWorkerThread()
		{
			running = true;

			Logger.Debug("BackgroundWorker - started");

			// Let the service finish starting up
			Thread.Sleep(32);

			Store store = Store.GetInstance();

			string configPath = store.ConfigurationPath.TrimEnd(Path.DirectorySeparatorChar);
			
			string sourcePath = String.Format("{0}{1}{2}", configPath, Path.DirectorySeparatorChar.ToString(), Utility.localFilesDirectory);

			if(!Directory.Exists(sourcePath)) {
				Directory.CreateDirectory(sourcePath);
			}
			
			// Create a new FileSystemWatcher and set its properties.
			FileSystemWatcher watcher = new FileSystemWatcher(sourcePath);
			watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite;

			// Add event handlers.
			watcher.Changed += new FileSystemEventHandler(OnFileChanged);
			watcher.Deleted += new FileSystemEventHandler(OnFileDeleted);
			watcher.Renamed += new RenamedEventHandler(OnFileRenamed);
			// Begin watching
			watcher.EnableRaisingEvents = true;

			httpService.Start();

			WorkspaceSynchronization wsSync = new WorkspaceSynchronization();

			// We want to login once, then sync continuously (until we login again)
			try {
				wsSync.Login();
			} catch (Exception ex) {
				Logger.Error("Failed to login");
				Logger.Error(ex.Message);
				// A failed login leaves wsSync null. The loop below then only waits and never
				// retries the login, until shutdown.
				wsSync = null;
			}

			do
			{
				try
				{
					if( wsSync != null ) {
						wsSync.Synchronize();
					}
				}
				catch(Exception ex)
				{
					Logger.Error(ex.Message);
					Logger.Error(ex.StackTrace);
				}

				// If we're not shutting down, wait for our time or our event to get woken
				if(!shutdown)
				{
					// Returns on timeout or when Pulse or Stop sets the event, and Reset rearms
					// it. A Pulse that lands while Synchronize runs keeps the event set, so the
					// next wait returns at once and another sync follows.
					backgroundEvent.WaitOne(currentWaitTime, true);
					backgroundEvent.Reset();
				}

			} while(!shutdown);
			
			Logger.Debug("BackgroundWorker shutting down");

			watcher.Dispose();
			httpService.Stop();

			// Clearing the thread reference lets a later Start create a fresh thread.
			backgroundThread = null;
			running = false;
		}

		public void Pulse()
		{
			try
			{
				backgroundEvent.Set();
			}
			catch(Exception e)
			{
			}
		}

		// If interval is specified, set the wait time, otherwise use the default
		public void Start(int interval)
		{
			// int.MaxValue means keep the current wait time; otherwise seconds become
			// milliseconds, e.g. 60 gives 60000. The new value applies to the next wait even if
			// the thread is already running.
			if(interval != int.MaxValue) {
				currentWaitTime = (interval * 1000); // convert from seconds to milliseconds
			}
			
			if(backgroundThread == null)
			{
				lock(locker)
				{
					if(backgroundThread == null)
					{
						shutdown = false;
						backgroundThread = new Thread(new ThreadStart(BackgroundWorkerThread));
						backgroundThread.IsBackground = true;
						backgroundThread.Start();
					}
				}
			}
		}

		public void Stop()
		{
			// Does not join the thread: the loop sees the flag only after the current Synchronize
			// returns, so the worker may still be running when Stop returns.
			shutdown = true;
			backgroundEvent.Set();
			Thread.Sleep(32);
		}

		public static BackgroundWorker GetInstance()
                {
			if(instance == null)
			{
				lock(locker)
				{
					if(instance == null)
					{
						instance = new BackgroundWorker();
					}
				}
			}

			return instance;
		}
	}
}
