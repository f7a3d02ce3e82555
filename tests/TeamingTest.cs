/*
 * Tests TeamingV11WorkspaceProvider directly against one test server shared by the whole fixture.
 * The server holds DICE files and an Other folder that must not show up as a workspace. A new
 * provider is authenticated before each test. Report goes from the first workspace to its first
 * folder and that folder's first file to reach report.txt, which the listing and transfer tests
 * reuse. One test points a DavProtocol at a local HttpListener to check that a base path in the
 * server URL is not doubled. The remaining tests go through the daemon: stored users, sign-in at
 * start and on Authenticate, and the AuthenticationNeeded signal when credentials fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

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
			// The server lives for the whole fixture, under the folder named by DICE_TEST_WORK, so
			// files one test creates on it remain for the tests after it.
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
			// Both accounts in the users file are members of the team.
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
			// A limit of 1 caps the list at one user, even though two are stored.
			Assert.AreEqual(1, provider.GetUsers(1).Count);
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
			// Completed must have fired before DownloadFile returned, since the flag is checked
			// right after it.
			Assert.IsTrue(completed);
			Assert.AreEqual("report", File.ReadAllText(local));

			DBFile upload = new DBFile();
			upload._Name = upload._RemoteFilename = "new.txt";
			// A new GUID as _LocalID gives LocalPath a fresh location; its folder is created first
			// so the file can be written.
			upload._LocalID = Guid.NewGuid().ToString();
			Directory.CreateDirectory(Path.GetDirectoryName(upload.LocalPath));
			File.WriteAllText(upload.LocalPath, "uploaded");
			// Sub does not exist on the server yet. The file appearing on disk shows the upload
			// creates the missing folder.
			provider.UploadFile(upload, new FileDownload("/DICE/Docs/Sub", upload.LocalPath));
			Assert.AreEqual("uploaded", File.ReadAllText(Path.Combine(server.Root, "DICE/Docs/Sub/new.txt")));

			Session session = new Session(provider, new Uri(server.Url), new NetworkCredential("alice", "secret"));
			StringAssert.StartsWith("opaquelocktoken:", provider.LockFile(session, report));
			// A second lock on the same file returns null rather than throwing.
			Assert.IsNull(provider.LockFile(session, report), "a locked file can't be locked again");

			provider.DeleteFile(upload, "/DICE/Docs/Sub");
			Assert.IsFalse(File.Exists(Path.Combine(server.Root, "DICE/Docs/Sub/new.txt")));

			// A folder now stands at the file's server path, so the same upload must throw.
			Directory.CreateDirectory(Path.Combine(server.Root, "DICE/Docs/Sub/new.txt"));
			Assert.Catch(delegate { provider.UploadFile(upload, new FileDownload("/DICE/Docs/Sub", upload.LocalPath)); },
				"a folder of that name is on the server");
		}

		[Test]
		public void KeepsTheServersBasePathInWebDavPaths()
		{
			// Uses the same free-port probe as the test server, this time for a bare HttpListener.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string root = "http://127.0.0.1:" + ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(root + "/");
			listener.Start();
			List<string> requests = new List<string>();
			// answers each request with a one-file multistatus whose href is an absolute path
			new Thread(delegate() {
				try {
					while (true) {
						HttpListenerContext context = listener.GetContext();
						requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
						context.Request.InputStream.CopyTo(Stream.Null);
						byte[] body = Encoding.UTF8.GetBytes("<D:multistatus xmlns:D=\"DAV:\"><D:response><D:href>/base/docs/a.txt</D:href></D:response></D:multistatus>");
						// PROPFIND gets 207 Multi-Status; any other method, such as MKCOL or PUT,
						// gets 201 Created.
						context.Response.StatusCode = (context.Request.HttpMethod == "PROPFIND") ? 207 : 201;
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				}
				catch (Exception) {
					// the listener was closed
				}
			}) { IsBackground = true }.Start();

			try {
				DavProtocol dav = new DavProtocol(root + "/base", "alice", "secret");
				DavResource[] resources;
				dav.PropFindOnCollection("/docs/", 1, false, null, out resources);
				// The href /base/docs/a.txt is already absolute, so it must be joined to the host
				// alone: root + /base/docs/a.txt, not root + /base/base/docs/a.txt.
				Assert.AreEqual(root + "/base/docs/a.txt", resources[0].HRef);

				// "../b.txt" places the file beside the served root, so it only serves as a local
				// source for the upload.
				string local = server.Put("../b.txt", "b");
				dav.UploadFile(true, "/docs/new/b.txt", local, "text/plain");
				CollectionAssert.Contains(requests, "MKCOL /base/docs/new/");
				CollectionAssert.Contains(requests, "PUT /base/docs/new/b.txt");
				// No request may repeat the base path; if one does, the message lists every
				// request.
				Assert.IsFalse(requests.Exists(delegate(string r) { return r.Contains("/base/base"); }), string.Join(", ", requests.ToArray()));
			}
			finally {
				listener.Close();
			}
		}

		[Test]
		public void GivesTheSignedInUserAndTheTeamsMembers()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
			// The poll repeats until GetCurrentUser stops throwing, which happens once the users
			// are stored after sign-in.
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
			// An unknown user ID surfaces as UserNotFoundException in the error message.
			StringAssert.Contains("UserNotFoundException", Assert.Catch(delegate { Daemon.GetUser("999"); }).Message);
		}

		[Test]
		public void SignsInAtStartAndOnAuthenticate()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
			// The stored host URL gains a trailing slash.
			Assert.AreEqual(server.Url + "/", Daemon.GetDefaultAccountInfo().hostUrl);
			Assert.AreEqual("alice", Daemon.GetDefaultAccountInfo().username);

			// A wrong password must fail. The correct one then makes bob the default account, and
			// the server is written to the preferences file.
			StringAssert.Contains("AuthenticationFailedException",
				Assert.Catch(delegate { Daemon.Authenticate(server.Url, "bob", "wrong"); }).Message);
			Daemon.Authenticate(server.Url, "bob", "pw");
			Assert.AreEqual("bob", Daemon.GetDefaultAccountInfo().username);
			StringAssert.Contains("/apps/dice/server=" + server.Url, File.ReadAllText(Path.Combine(ConfigPath, "preferences")));
		}

		[Test]
		public void WithoutASessionAuthenticationIsAskedFor()
		{
			// The wrong password at start leaves the daemon without a session.
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "wrong");
			string asked = null;
			// The handler is attached after the daemon starts, so the emission asserted below must
			// come from the calls that follow.
			Daemon.AuthenticationNeeded += delegate(string host) { asked = host; };
			StringAssert.Contains("NotAuthenticatedException",
				Assert.Catch(delegate { Daemon.CheckAuthentication(server.Url); }).Message);
			StringAssert.Contains("NotAuthenticatedException",
				Assert.Catch(delegate { Daemon.GetDefaultAccountInfo(); }).Message);
			Assert.IsNotNull(asked, "AuthenticationNeeded was not emitted");
		}
	}
}
