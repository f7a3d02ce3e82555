/*
 * Base for tests that run dice.exe under mono as a child process, each test with a new data folder
 * named by a GUID under DICE_TEST_WORK or the temp folder. SetUp creates the dice folder inside it
 * (ConfigPath), where a test may Seed the db4o file dice.yap before StartDaemon. StartDaemon
 * launches the daemon and polls the session bus until the daemon answers Ping, then exposes it as
 * Daemon. TearDown sends --stop and kills the daemon if it has not exited within 10 s. Standard
 * error of every run is appended to one shared daemon.log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using DBus;
using Db4objects.Db4o;
using NUnit.Framework;

using Novell.IceDesktop;

namespace Dice.Tests
{
	// Starts build/dice.exe on the test's bus with a data folder of its own
	public abstract class DaemonTestBase
	{
		/// <summary>
		/// The folder of the test assembly, where dice.exe is expected to sit.
		/// </summary>
		public static readonly string BuildDir = Path.GetDirectoryName(typeof(DaemonTestBase).Assembly.Location);
		protected string DataHome;
		protected Process DaemonProcess;
		protected IDaemon Daemon;

		[SetUp]
		public void CreateDataHome()
		{
			DataHome = Path.Combine(Environment.GetEnvironmentVariable("DICE_TEST_WORK") ?? Path.GetTempPath(),
				Guid.NewGuid().ToString());
			Directory.CreateDirectory(Path.Combine(DataHome, "dice"));
		}

		[TearDown]
		public void StopDaemon()
		{
			// DaemonProcess is null when the test never started a daemon, and HasExited is true
			// when it already stopped.
			if (DaemonProcess != null && !DaemonProcess.HasExited) {
				RunDice("--stop");
				if (!DaemonProcess.WaitForExit(10000)) {
					DaemonProcess.Kill();
				}
			}
			// Cleared so that the next test's TearDown does not act on this process.
			DaemonProcess = null;
		}

		protected string ConfigPath {
			get { return Path.Combine(DataHome, "dice"); }
		}

		// stores objects in the daemon's database; only while it is stopped
		protected void Seed(params object[] objects)
		{
			// All objects go in one transaction, committed before the file is closed.
			IObjectContainer db = Db4oFactory.OpenFile(Path.Combine(ConfigPath, "dice.yap"));
			try {
				foreach (object o in objects) {
					db.Store(o);
				}
				db.Commit();
			}
			finally {
				db.Close();
			}
		}

		protected Process RunDice(params string[] args)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono",
				"--debug " + Path.Combine(BuildDir, "dice.exe") + " " + string.Join(" ", args));
			info.UseShellExecute = false;
			info.RedirectStandardError = true;
			info.RedirectStandardOutput = false;
			// The daemon keeps its data under this folder, where ConfigPath and Seed find
			// dice.yap.
			info.EnvironmentVariables["XDG_DATA_HOME"] = DataHome;
			Process process = Process.Start(info);
			// Data is null once the stream closes, so only real lines are logged.
			process.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) {
				if (e.Data != null) Log.WriteLine(e.Data);
			};
			process.BeginErrorReadLine();
			// --stop and --sync-now are one-shot commands; waiting up to 20 s lets the caller see
			// their effect, while any other arguments return the daemon still running.
			if (args.Length > 0 && (args[0] == "--stop" || args[0] == "--sync-now")) {
				process.WaitForExit(20000);
			}
			return process;
		}

		/// <summary>
		/// Synchronized because ErrorDataReceived fires on other threads for several processes;
		/// AutoFlush keeps the log complete if the test run is cut short.
		/// </summary>
		protected static TextWriter Log = TextWriter.Synchronized(new StreamWriter(
			Path.Combine(Environment.GetEnvironmentVariable("DICE_TEST_WORK") ?? Path.GetTempPath(), "daemon.log"), true) { AutoFlush = true });

		// starts the daemon and waits until it answers Ping
		protected void StartDaemon(params string[] args)
		{
			DaemonProcess = RunDice(args);
			// Up to 200 tries 100 ms apart, about 20 s; Ping can still fail just after the bus
			// name appears, so its exception is swallowed and the loop retries.
			for (int i = 0; i < 200; i++) {
				if (Bus.Session.NameHasOwner("Novell.ICEDesktop.Daemon")) {
					Daemon = Bus.Session.GetObject<IDaemon>("Novell.ICEDesktop.Daemon",
						new ObjectPath("/Novell/ICEDesktop/Daemon"));
					try {
						Daemon.Ping();
						return;
					}
					catch {
					}
				}
				// A daemon that exited fails the test at once instead of after the whole wait.
				Assert.IsFalse(DaemonProcess.HasExited, "the daemon exited");
				Thread.Sleep(100);
			}
			Assert.Fail("the daemon did not start");
		}

		// the daemon's events feed
		protected static string Feed()
		{
			return new System.Net.WebClient().DownloadString("http://127.0.0.1:8808/");
		}

		protected static void WaitFor(Func<bool> condition, string what)
		{
			// Polls up to 300 times 100 ms apart, about 30 s, before failing with the given
			// description.
			for (int i = 0; i < 300; i++) {
				if (condition()) return;
				Thread.Sleep(100);
			}
			Assert.Fail("timed out waiting for " + what);
		}
	}
}
