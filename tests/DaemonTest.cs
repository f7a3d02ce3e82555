/*
 * Runs dice.exe as a child process through DaemonTestBase and checks its lifecycle and a few
 * daemon-wide calls. The daemon must start and answer Ping over D-Bus, exit on --stop, refuse a
 * non-numeric --sync-interval and exit with an error while its database file is held open
 * elsewhere. Other tests restart the in-process BackgroundWorker and its events feed, open a
 * folder through GnomeDav.Show with a fake file manager on PATH, and read file-system information
 * for the cache. Each test gets a fresh data folder, and the base TearDown stops any daemon still
 * running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

using Db4objects.Db4o;
using NUnit.Framework;

using Novell.IceDesktop;

using FileSystemInfo = Novell.IceDesktop.FileSystemInfo;

namespace Dice.Tests
{
	[TestFixture]
	public class DaemonTest : DaemonTestBase
	{
		[Test]
		public void StartsAnswersPingAndStops()
		{
			StartDaemon();
			Assert.IsTrue(Daemon.Ping());

			RunDice("--stop");
			// RunDice already waited for the short-lived --stop command, so this separately waits
			// up to 10 s for the daemon process itself to exit.
			Assert.IsTrue(DaemonProcess.WaitForExit(10000), "the daemon did not exit");

			// Started here rather than through RunDice, because RunDice reads standard error
			// asynchronously into the log and ReadToEnd could then not see the message.
			ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(BuildDir, "dice.exe") + " --stop --sync-interval x");
			info.UseShellExecute = false;
			info.RedirectStandardError = true;
			StringAssert.Contains("--sync-interval takes a number of seconds", Process.Start(info).StandardError.ReadToEnd());
		}

		[Test]
		public void RunsTheWorkerAndItsFeedAgainAfterAStop()
		{
			// The worker is a singleton inside the test process, not the daemon; it runs twice so
			// that a Start after a Stop is also checked.
			BackgroundWorker worker = BackgroundWorker.GetInstance();
			for (int run = 0; run < 2; run++) {
				worker.Start(1);
				WaitFor(delegate { return worker.Running; }, "the worker to run");
				// After 1.5 s the next assertion would catch a worker that had quit by itself.
				Thread.Sleep(1500);
				Assert.IsTrue(worker.Running, "the worker stopped by itself");
				// While the worker runs, the events feed on port 8808 must answer with a body
				// starting with <channel>.
				StringAssert.StartsWith("<channel>", new WebClient().DownloadString("http://127.0.0.1:8808/"));
				worker.Stop();
				WaitFor(delegate { return !worker.Running; }, "the worker to stop");
			}
		}

		[Test]
		public void DoesNotRunOnADatabaseItCannotOpen()
		{
			// The test opens dice.yap first and holds it, so the daemon must give up within 20 s
			// with a non-zero exit code; finally closes the file even when an assertion fails.
			IObjectContainer held = Db4oFactory.OpenFile(Path.Combine(ConfigPath, "dice.yap"));
			try {
				DaemonProcess = RunDice();
				Assert.IsTrue(DaemonProcess.WaitForExit(20000), "the daemon ran on a locked database");
				Assert.AreNotEqual(0, DaemonProcess.ExitCode);
			}
			finally {
				held.Close();
			}
		}

		[Test]
		public void OpensAFolderInTheFileManagerAndReadsItsErrors()
		{
			// a file manager that writes more to its error stream than a pipe holds
			string bin = Path.Combine(DataHome, "bin");
			string done = Path.Combine(DataHome, "done");
			Directory.CreateDirectory(bin);
			// The script writes 200000 bytes of x to standard error and only then records its
			// first argument in the done file, so the done file appears only if Show drains that
			// stream.
			File.WriteAllText(Path.Combine(bin, "nautilus"),
				"#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' x >&2\necho \"$1\" > " + done + "\n");
			Process.Start("chmod", "+x " + Path.Combine(bin, "nautilus")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			// The fake nautilus is found first on PATH; PATH is restored in finally once Show has
			// started it.
			Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			try {
				new GnomeDav("dav://127.0.0.1/a b").Show();
			}
			finally {
				Environment.SetEnvironmentVariable("PATH", path);
			}
			// The URI with its space must reach the script as one argument, followed by the
			// newline that echo adds.
			WaitFor(delegate { return File.Exists(done) && File.ReadAllText(done) == "dav://127.0.0.1/a b\n"; }, "the file manager to finish");
		}

		[Test]
		public void GivesTheSpaceOfTheCachesFileSystemAndTheServersHost()
		{
			// The server URL is written to preferences before start, and its host part is expected
			// as the file-system label.
			File.WriteAllText(Path.Combine(ConfigPath, "preferences"), "/apps/dice/server=http://dice.example.com:8080/\n");
			StartDaemon();
			FileSystemInfo info = Daemon.GetFileSystemInformation("/");

			// Picks the mount point with the longest name that prefixes ConfigPath, the one
			// holding the cache: with drives / and /tmp and ConfigPath /tmp/x/dice, /tmp wins; the
			// added slash keeps /tmp from matching /tmpfoo.
			DriveInfo drive = DriveInfo.GetDrives().Where(d => (ConfigPath + "/").StartsWith(d.Name.TrimEnd('/') + "/"))
				.OrderBy(d => d.Name.Length).Last();
			Assert.AreEqual(drive.TotalSize, info.TotalSpace);
			// Free space may differ by up to 64 << 20 bytes (64 MiB), since other writes change it
			// between the two readings.
			Assert.AreEqual(drive.AvailableFreeSpace, info.AvailableSpace, 64 << 20);
			Assert.AreEqual("dice.example.com", info.Label);
		}
	}
}
