/*
 * Tests the daemon's synchronization against a new test server that SetUp starts for each test and
 * TearDown stops; it holds readme.txt in DICE and report.txt in DICE/Docs. Each test starts the
 * daemon, signed in as alice or without credentials. It then changes files on the server or
 * through the daemon's local calls, runs a sync with RunDice("--sync-now"), and polls with WaitFor
 * until the local copies, the server files or the feed show the expected result. WaitForLocal is
 * the shared poll that returns a cached file's local path.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

using NUnit.Framework;

using Novell.IceDesktop;
using FileInfo = Novell.IceDesktop.FileInfo;

namespace Dice.Tests
{
	// Sync runs of the daemon signed in to the Teaming stand-in
	[TestFixture]
	public class SynchronizationTest : DaemonTestBase
	{
		StandInServer server;

		[SetUp]
		public void StartServer()
		{
			server = new StandInServer(Path.Combine(DataHome, "server"), false);
			server.Put("DICE/readme.txt", "hello");
			server.Put("DICE/Docs/report.txt", "report");
		}

		[TearDown]
		public void StopServer()
		{
			server.Dispose();
		}

		void StartSignedIn()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
		}

		// the local copy of a cached file once it holds the content
		string WaitForLocal(string path, string content)
		{
			string local = null;
			WaitFor(delegate {
				try {
					// GetFileByPath can throw until the daemon knows the file, so any exception
					// counts as "not yet" and the poll tries again.
					local = Daemon.GetFileByPath(path).LocalPath;
					return File.Exists(local) && File.ReadAllText(local) == content;
				}
				catch {
					return false;
				}
			}, path + " holding '" + content + "'");
			return local;
		}

		[Test]
		public void PullsTheTeamOnSignInAndServerChangesOnSyncNow()
		{
			string completed = null;
			StartSignedIn();
			// The handler keeps the last downloaded path; it only has to be non-null by the
			// assertion below.
			Daemon.FileDownloadCompleteEvent += delegate(string path) { completed = path; };

			WaitForLocal("/DICE/Docs/report.txt", "report");
			string readme = WaitForLocal("/DICE/readme.txt", "hello");
			Assert.AreEqual("DICE", Daemon.EnumerateWorkspaces()[0].Name);
			Assert.AreEqual(2, Daemon.EnumerateFiles("/DICE").Length);
			Assert.IsNotNull(completed, "FileDownloadCompleteEvent was not emitted");
			// The first sync, run on sign-in, must report both server files as added and pulled.
			WaitFor(delegate { return Feed().Contains("files added 2, deleted 0, pulled 2"); }, "the sync's counters");

			string changed = server.Put("DICE/readme.txt", "changed");
			// The server copy's write time is set a minute ahead so the sync sees it as newer than
			// the local copy.
			File.SetLastWriteTimeUtc(changed, DateTime.UtcNow.AddMinutes(1));
			server.Put("DICE/Docs/new.txt", "new");
			File.Delete(Path.Combine(server.Root, "DICE/Docs/report.txt"));
			RunDice("--sync-now");

			WaitForLocal("/DICE/Docs/new.txt", "new");
			WaitForLocal("/DICE/readme.txt", "changed");
			WaitFor(delegate { return Daemon.EnumerateFiles("/DICE/Docs").Length == 1; }, "report.txt to go");
			// The changed file is refreshed in place: its local path is the same as after the
			// first download.
			Assert.AreEqual(readme, Daemon.GetFileByPath("/DICE/readme.txt").LocalPath);
		}

		[Test]
		public void PushesLocalCreatesDeletesAndLocks()
		{
			StartSignedIn();
			WaitForLocal("/DICE/Docs/report.txt", "report");

			FileInfo created = Daemon.CreateLocalFile("/DICE/Docs/mine.txt");
			File.WriteAllText(created.LocalPath, "mine");
			Daemon.UpdateLocalFile("/DICE/Docs/mine.txt");
			Daemon.LockFile("/DICE/readme.txt");
			RunDice("--sync-now");

			string onServer = Path.Combine(server.Root, "DICE/Docs/mine.txt");
			WaitFor(delegate { return File.Exists(onServer); }, "mine.txt on the server");
			Assert.AreEqual("mine", File.ReadAllText(onServer));
			string token = null;
			WaitFor(delegate {
				// Bob tries to lock the same file over WebDAV. Status 423 (Locked) shows that the
				// daemon's lock for alice reached the server at this path under Team Workspaces.
				return new DavProtocol(server.Url, "bob", "pw").LockFile(
					server.Url + "/ssfs/files/library/Workspaces/Team Workspaces/DICE/readme.txt", "bob", ref token) == (HttpStatusCode) 423;
			}, "the server's lock on readme.txt");

			Daemon.DeleteLocalFile("/DICE/Docs/report.txt");
			RunDice("--sync-now");
			WaitFor(delegate { return !File.Exists(Path.Combine(server.Root, "DICE/Docs/report.txt")); }, "report.txt to go from the server");
			Assert.AreEqual("mine", File.ReadAllText(Daemon.GetFileByPath("/DICE/Docs/mine.txt").LocalPath));
		}

		[Test]
		public void KeepsLocalEditsOverServerChanges()
		{
			StartSignedIn();
			string local = WaitForLocal("/DICE/Docs/report.txt", "report");
			File.WriteAllText(local, "local edit");
			Daemon.UpdateLocalFile("/DICE/Docs/report.txt");
			// The server edit is made newer than the local edit, yet both copies must end up
			// holding the local edit.
			File.SetLastWriteTimeUtc(server.Put("DICE/Docs/report.txt", "server edit"), DateTime.UtcNow.AddMinutes(1));
			RunDice("--sync-now");

			// Splitting the feed on the Sync title gives 3 parts when it holds exactly two sync
			// entries: the sign-in sync and the one run by --sync-now.
			WaitFor(delegate { return Feed().Split(new string[] { "<title>Sync</title>" }, StringSplitOptions.None).Length == 3; }, "the second sync");
			Assert.AreEqual("local edit", File.ReadAllText(local));
			Assert.AreEqual("local edit", File.ReadAllText(Path.Combine(server.Root, "DICE/Docs/report.txt")));
		}

		[Test]
		public void DoesNothingWithoutASession()
		{
			server.Put("DICE/more.txt", "more");
			// With no credentials there is no session. A fixed sleep is used because the test
			// checks that nothing happens, which cannot be polled.
			StartDaemon();
			RunDice("--sync-now");
			Thread.Sleep(1000);
			StringAssert.DoesNotContain("<title>Sync</title>", Feed());
			StringAssert.Contains("NoWorkspacesException", Assert.Catch(delegate { Daemon.EnumerateWorkspaces(); }).Message);
		}
	}
}
