using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using NUnit.Framework;

using Novell.IceDesktop;

namespace Dice.Tests
{
	// The Teaming provider against the stand-in server, and the sign-in rules
	// through the daemon
	[TestFixture]
	public class TeamingTest : DaemonTestBase
	{
		StandInServer server;
		TeamingV11WorkspaceProvider provider;

		[TestFixtureSetUp]
		public void StartServer()
		{
			server = new StandInServer(Path.Combine(Environment.GetEnvironmentVariable("DICE_TEST_WORK"), "teaming"), false);
			server.Put("DICE/readme.txt", "hello");
			server.Put("DICE/Docs/report.txt", "report");
			server.Put("Other/ignored.txt", "x");
		}

		[TestFixtureTearDown]
		public void StopServer()
		{
			server.Dispose();
		}

		[SetUp]
		public void SignIn()
		{
			provider = new TeamingV11WorkspaceProvider();
			provider.Authenticate(server.Url, "alice", "secret");
		}

		DBFile Report()
		{
			DBWorkspace ws = provider.GetWorkspaces()[0];
			DBFolder docs = provider.GetFolders(ws.ID, ws.ID, 10)[0];
			DBFile report = provider.GetFiles(ws.ID, docs.ID, 10)[0];
			report._RemoteFilename = report.Name;
			return report;
		}

		[Test]
		public void ListsTheDiceTeamItsFoldersFilesAndUsers()
		{
			IList<DBWorkspace> workspaces = provider.GetWorkspaces();
			Assert.AreEqual(1, workspaces.Count);
			Assert.AreEqual("DICE", workspaces[0].Name);
			Assert.AreEqual(2, workspaces[0]._Members.Count);

			string wsid = workspaces[0].ID;
			IList<DBFolder> folders = provider.GetFolders(wsid, wsid, 10);
			Assert.AreEqual("Docs", folders[0].Name);
			Assert.AreEqual("readme.txt", provider.GetFiles(wsid, wsid, 10)[0].Name);
			Assert.AreEqual(folders[0].ID, Report().ParentID);
			Assert.AreEqual("report.txt", provider.GetFileByID(wsid, folders[0].ID, Report().ID).Name);

			IList<DBUser> users = provider.GetUsers(10);
			DBUser alice = ((List<DBUser>) users).Find(delegate(DBUser u) { return u.Username == "alice"; });
			Assert.AreEqual("Alice Smith", alice.Fullname);
			Assert.AreEqual("555-1234", alice.PrimaryPhone);
		}

		[Test]
		public void DownloadsUploadsLocksAndDeletesFiles()
		{
			DBFile report = Report();
			string local = Path.Combine(DataHome, "report.txt");
			bool completed = false;
			FileDownload download = new FileDownload("/DICE/Docs", local);
			download.Completed += delegate { completed = true; };
			provider.DownloadFile(report, download);
			Assert.IsTrue(completed);
			Assert.AreEqual("report", File.ReadAllText(local));

			DBFile upload = new DBFile();
			upload._Name = upload._RemoteFilename = "new.txt";
			upload._LocalID = Guid.NewGuid().ToString();
			Directory.CreateDirectory(Path.GetDirectoryName(upload.LocalPath));
			File.WriteAllText(upload.LocalPath, "uploaded");
			provider.UploadFile(upload, new FileDownload("/DICE/Docs/Sub", upload.LocalPath));
			Assert.AreEqual("uploaded", File.ReadAllText(Path.Combine(server.Root, "DICE/Docs/Sub/new.txt")));

			Session session = new Session(provider, new Uri(server.Url), new NetworkCredential("alice", "secret"));
			StringAssert.StartsWith("opaquelocktoken:", provider.LockFile(session, report));
			Assert.IsNull(provider.LockFile(session, report), "a locked file can't be locked again");

			provider.DeleteFile(upload, "/DICE/Docs/Sub");
			Assert.IsFalse(File.Exists(Path.Combine(server.Root, "DICE/Docs/Sub/new.txt")));
		}

		[Test]
		public void GivesTheSignedInUserAndTheTeamsMembers()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
			User alice = new User();
			WaitFor(delegate {
				try {
					alice = Daemon.GetCurrentUser();
					return true;
				}
				catch {
					return false;
				}
			}, "the users to be stored");
			Assert.AreEqual("alice@example.com", alice.Email);
			Assert.AreEqual("555-1234", alice.Phone);

			User[] members = Daemon.GetUsers(Daemon.EnumerateWorkspaces()[0].ID);
			Assert.AreEqual(2, members.Length);
			User bob = Array.Find(members, delegate(User u) { return u.Username == "bob"; });
			Assert.AreEqual("Bob Jones", Daemon.GetUser(bob.ID).Fullname);
			StringAssert.Contains("UserNotFoundException", Assert.Catch(delegate { Daemon.GetUser("999"); }).Message);
		}

		[Test]
		public void SignsInAtStartAndOnAuthenticate()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
			Assert.AreEqual(server.Url + "/", Daemon.GetDefaultAccountInfo().hostUrl);
			Assert.AreEqual("alice", Daemon.GetDefaultAccountInfo().username);

			StringAssert.Contains("AuthenticationFailedException",
				Assert.Catch(delegate { Daemon.Authenticate(server.Url, "bob", "wrong"); }).Message);
			Daemon.Authenticate(server.Url, "bob", "pw");
			Assert.AreEqual("bob", Daemon.GetDefaultAccountInfo().username);
			StringAssert.Contains("/apps/dice/server=" + server.Url, File.ReadAllText(Path.Combine(ConfigPath, "preferences")));
		}

		[Test]
		public void WithoutASessionAuthenticationIsAskedFor()
		{
			StartDaemon();
			string asked = null;
			Daemon.AuthenticationNeeded += delegate(string host) { asked = host; };
			StringAssert.Contains("NotAuthenticatedException",
				Assert.Catch(delegate { Daemon.CheckAuthentication(server.Url); }).Message);
			StringAssert.Contains("NotAuthenticatedException",
				Assert.Catch(delegate { Daemon.GetDefaultAccountInfo(); }).Message);
			Assert.IsNotNull(asked, "AuthenticationNeeded was not emitted");
		}
	}
}
