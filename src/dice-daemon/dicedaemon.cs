/*
 * Entry point for both the daemon and its command-line client. After parsing the arguments, it
 * asks the session D-Bus for the daemon's well-known name. The primary owner becomes the daemon:
 * it registers DaemonApi, may log in, starts the background worker and pumps bus messages until
 * running is cleared. The --stop and --sync-now forms instead call Shutdown or SyncNow on the
 * process that already owns the name, then exit.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using DBus;
using org.freedesktop.DBus;

namespace Novell.IceDesktop
{
	//************************************
	// Command line options handling
	//************************************
	class CmdLineOptions
	{
		public string Host; //optional
		public string Username; //optional
		public string Password; //optional
		public int SyncInterval;
		public bool Stop;
		public bool SyncNow;

		public CmdLineOptions()
		{
			// int.MaxValue marks an interval that was not given; BackgroundWorker.Start treats it
			// as keep the default.
			SyncInterval = int.MaxValue;
			Stop = false;
			SyncNow = false;
		}
	}


	//***********************
	// The Daemon
	//***********************
	public class MainClass
	{
		public static DaemonApi daemonApi;

		internal CmdLineOptions options;

		[DllImport ("libc")] // Linux
		private static extern int prctl (int option, byte [] arg2,
						ulong arg3, ulong arg4, ulong arg5);

		public MainClass(string[] args)
		{
			// Parse command line to construct an options object
			options = new CmdLineOptions();
			ParseCommandLine(options, args);
		}

		/// <summary>
		/// Read by the bus loop in Main; DaemonApiImpl.Shutdown sets it false to end the process.
		/// </summary>
		public static bool running = true;

		private void ParseCommandLine(CmdLineOptions options, string [] args)
		{
			for(int i = 0; i < args.Length; i++) {
				// Leading dashes are stripped and matching ignores case, so "-host", "--HOST" and
				// "host" are the same option; unknown words are skipped. Value options consume the
				// next argument, e.g. "--user bob" sets Username to bob, and are ignored when no
				// argument follows.
				string str = args[i].TrimStart( new char[] { '-' } );

				if(String.Compare(str, "host", true) == 0 ||
					String.Compare(str, "hostname", true) == 0) {
					if(i+1 < args.Length) {
						options.Host = args[++i];
					}
				}
				else if(String.Compare(str, "username", true) == 0 ||
					String.Compare(str, "user", true) == 0) {
					if(i+1 < args.Length) {
						options.Username = args[++i];
					}
				}
				else if(String.Compare(str, "password", true) == 0) {
					if(i+1 < args.Length) {
						options.Password = args[++i];
					}
				}
				else if(String.Compare(str, "stop", true) == 0) {
					 options.Stop = true;
				}
				else if(String.Compare(str, "sync-interval", true) == 0) {
					try {
						// A missing or non-numeric value throws and is logged, leaving
						// SyncInterval at int.MaxValue. Because i has already advanced, a bad
						// value is not read as an option.
						options.SyncInterval = int.Parse(args[++i]);
					}
					catch {
						Logger.Error("--sync-interval takes a number of seconds; the default interval is kept");
					}
				}
				else if(String.Compare(str, "sync-now", true) == 0) {
					options.SyncNow = true;
				}
			}




		}

		public static void Main (string[] args)
		{
			BackgroundWorker bgWorker = null;

			MainClass.SetProcessName("dice");
			
			MainClass mainClass = new MainClass(args);

			BusG.Init();
			Bus bus = Bus.Session;
			string daemonServiceName = "Novell.ICEDesktop.Daemon";
			ObjectPath daemonObjectPath = new ObjectPath ("/Novell/ICEDesktop/Daemon");

			// Stop is checked before SyncNow, so with both flags only Stop runs. Getting primary
			// ownership here means no daemon is running, so nothing is forwarded.
			if(mainClass.options.Stop) {
				Console.WriteLine("Shutting down the DICE daemon");
				if(bus.RequestName(daemonServiceName) != RequestNameReply.PrimaryOwner) {
					IDaemon daemon = bus.GetObject<IDaemon>(daemonServiceName, daemonObjectPath);

					if(daemon != null) {
						daemon.Shutdown();
					}
				}

				return;
			}

			if(mainClass.options.SyncNow) {
				Console.WriteLine("Pulsing the DICE daemon to sync");
				if(bus.RequestName(daemonServiceName) != RequestNameReply.PrimaryOwner) {
					IDaemon daemon = bus.GetObject<IDaemon>(daemonServiceName, daemonObjectPath);

					if(daemon != null) {
						daemon.SyncNow();
					}
				}

				return;
			}

			if(bus.RequestName(daemonServiceName) == RequestNameReply.PrimaryOwner) {
				Logger.Info("DICE daemon starting up");
				
				daemonApi = new DaemonApi();
				bus.Register(daemonObjectPath, daemonApi);

				// Host and username must be non-empty but the password only non-null, so an empty
				// password is tried. A login failure is only logged and the daemon still starts.
				if( (!String.IsNullOrEmpty(mainClass.options.Host)) &&
				(!String.IsNullOrEmpty(mainClass.options.Username)) &&
				(mainClass.options.Password != null)) {
					
					try {
						SessionManager.CreateAndAuthenticateSession(true,
									mainClass.options.Host,
									mainClass.options.Username,
									mainClass.options.Password);
					}
					catch(Exception e) {
						Logger.Error(e.Message);
					}
				}

				bgWorker = BackgroundWorker.GetInstance();
				if(bgWorker != null) {
					bgWorker.Start(mainClass.options.SyncInterval);
				}

				while (running)
					bus.Iterate ();
			}
			else
			{
				Console.WriteLine("The DICE daemon is already running");
			}
		}

		/// <summary>
		/// Passes the name to libc prctl as NUL-terminated ASCII bytes. Any exception, such as a
		/// missing libc on other platforms, is swallowed so startup continues.
		/// </summary>
		public static void SetProcessName(string name)
		{
			try
			{
				// OSX has a problem with this call
				prctl(15, System.Text.Encoding.ASCII.GetBytes(name + "\0"), 0, 0, 0);
			}
			catch
			{
			}
		}
	}
}
