/*
 * Runs the SharePoint provider against a StandInServer in SharePoint mode, shared by the fixture,
 * and signs in a new provider before each test. The fixture puts Team/Docs/a.txt and Team/top.txt
 * on the server and uploads a second content over a.txt, so that a.txt has one earlier version.
 * Some tests call the provider in the test process or map calendar items directly; others start
 * the daemon with --host, --username and --password and use its D-Bus calls, following its syncs
 * through the events feed. SyncUpdatesAVersionsLinkAndCountsTheVersionsItCannotGet uses a server
 * of its own so that it can edit the database and shut the server down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Db4objects.Db4o;
using NUnit.Framework;

using Evolution;
using Novell.IceDesktop;
using SharePoint;

namespace Dice.Tests
{
	// The SharePoint provider against the stand-in in SharePoint mode, the
	// calendar calls through the daemon, and the mapping of calendar items
	[TestFixture]
	public class SharePointTest : DaemonTestBase
	{
		/// <summary>
		/// The iCalendar text has a local UID, a description with an escaped comma that reads back
		/// as Plans, budget, and start and end times in UTC.
		/// </summary>
		const string Event = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:local-1\r\nSUMMARY:Team meeting\r\n"
			+ "DESCRIPTION:Plans\\, budget\r\nLOCATION:Room 1\r\nDTSTART:20261211T100000Z\r\nDTEND:20261211T110000Z\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

		StandInServer server;
		SharePointWorkspaceProvider provider;

		[TestFixtureSetUp]
		public void StartServer()
		{
			// DICE_TEST_WORK must be set here: Path.Combine throws on a null path.
			server = new StandInServer(Path.Combine(Environment.GetEnvironmentVariable("DICE_TEST_WORK"), "sharepoint"), true);
			server.Put("Team/Docs/a.txt", "v1");
			server.Put("Team/top.txt", "top");
			// Put with ../upload.txt writes v2 outside the site tree and returns its path as the
			// upload source; uploading it over a.txt leaves v1 as the earlier version and v2 as
			// current.
			new DavProtocol(server.Url, "alice", "secret").UploadFile(false, "/SiteDirectory/Team/Docs/a.txt",
				server.Put("../upload.txt", "v2"), "text/plain");
		}

		[TestFixtureTearDown]
		public void StopServer()
		{
			server.Dispose();
		}

		[SetUp]
		public void SignIn()
		{
			provider = new SharePointWorkspaceProvider();
			provider.Authenticate(server.Url, "alice", "secret");
		}

		[Test]
		public void UploadsAFileAndAbortsAnUploadThatFails()
		{
			DBFile upload = new DBFile();
			upload._Name = upload._RemoteFilename = "taken.txt";
			upload._LocalID = Guid.NewGuid().ToString();
			string outcome = null;
			// The transfer's Completed or Aborted event records how each upload attempt ended.
			FileDownload transfer = new FileDownload("/Team/Docs", upload.LocalPath);
			transfer.Completed += delegate { outcome = "completed"; };
			transfer.Aborted += delegate { outcome = "aborted"; };
			// The local file does not exist yet, so the upload must throw and raise Aborted.
			Assert.Catch(delegate { provider.UploadFile(upload, transfer); }, "no local file");
			Assert.AreEqual("aborted", outcome);

			outcome = null;
			Directory.CreateDirectory(Path.GetDirectoryName(upload.LocalPath));
			File.WriteAllText(upload.LocalPath, "mine");
			// A folder with the target name on the server makes the next attempt fail and abort.
			Directory.CreateDirectory(Path.Combine(server.Root, "Team/Docs/taken.txt"));
			Assert.Catch(delegate { provider.UploadFile(upload, transfer); }, "a folder of that name is on the server");
			Assert.AreEqual("aborted", outcome);

			Directory.Delete(Path.Combine(server.Root, "Team/Docs/taken.txt"));
			provider.UploadFile(upload, transfer);
			Assert.AreEqual("completed", outcome);
			// A successful upload sets the file's PermaLink to its URL under /SiteDirectory.
			Assert.AreEqual(server.Url + "/SiteDirectory/Team/Docs/taken.txt", upload.PermaLink);
		}

		[Test]
		public void ListsSitesUsersVersionsAndCalendars()
		{
			IList<DBWorkspace> sites = provider.GetWorkspaces();
			Assert.AreEqual(1, sites.Count);
			Assert.AreEqual("Team", sites[0].Name);
			StringAssert.EndsWith("/SiteDirectory/Team/", sites[0].PermaLink);

			IList<DBUser> users = provider.GetUsers(10);
			Assert.AreEqual(2, users.Count);
			// A site's member list has the same order as the user list.
			Assert.AreEqual(users[1].ID, sites[0]._Members[1], "a site's members are its users");
			Assert.AreEqual("alice", provider.GetCurrentUser().Username);
			Assert.AreEqual("Smith", provider.GetCurrentUser()._Lastname);

			// At the site root there is one folder, Docs, and one file, top.txt, since a.txt lies
			// inside Docs.
			DBFolder docs = provider.GetFolders(sites[0].ID, sites[0].ID, 10)[0];
			DBFile file = ((List<DBFile>) provider.GetFiles(sites[0].ID, sites[0].ID, 10))[0];
			// A folder id the provider does not know gives FolderNotFoundException.
			Assert.Throws<FolderNotFoundException>(delegate { provider.GetFiles(sites[0].ID, "not-cached", 10); });
			Assert.AreEqual("top.txt", file.Name);
			Assert.AreEqual("Docs", docs.Name);

			IList<CalendarFolder> calendars = provider.GetCalendarFolders(sites[0].ID);
			Assert.AreEqual(1, calendars.Count);
			Assert.AreEqual("Calendar", calendars[0].Name);
		}

		[Test]
		public void GivesTheEarlierVersionsOfAFile()
		{
			DBWorkspace site = provider.GetWorkspaces()[0];
			DBFile file = new DBFile();
			file._ID = "file-a"; file._WSID = site.ID; file._Name = "a.txt";
			// The provider finds the versions from the file's PermaLink, built from the site link
			// and the path inside the site.
			file._PermaLink = site.PermaLink + "Docs/a.txt";
			IList<DBFileVersion> versions = provider.GetFileVersions(file);
			Assert.AreEqual(1, versions.Count);
			Assert.AreEqual("1.0", versions[0].VersionNumber);
			Assert.AreEqual("file-a", versions[0].ParentID);
			// The earlier version's link serves its original content v1 to the same credentials.
			Assert.AreEqual("v1", new System.Net.WebClient { Credentials = new System.Net.NetworkCredential("alice", "secret") }
				.DownloadString(versions[0].PermaLink));
		}

		[Test]
		public void MapsAnEventToAListItemAndBack()
		{
			ListItemMethod method = SpCalUtil.CreateMethodForNewComp(new CalComponent(Event), 0);
			Batch<ListItemMethod> batch = new Batch<ListItemMethod>();
			batch.AddMethod(method);
			XmlNode xml = batch.Serialize();
			Assert.AreEqual("New", xml.SelectSingleNode("Method/@Cmd").Value);
			Assert.AreEqual("Team meeting", xml.SelectSingleNode("Method/Field[@Name='Title']").InnerText);
			Assert.AreEqual("Plans, budget", xml.SelectSingleNode("Method/Field[@Name='Description']").InnerText);
			// DTSTART 20261211T100000Z becomes EventDate 2026-12-11T10:00:00Z.
			Assert.AreEqual("2026-12-11T10:00:00Z", xml.SelectSingleNode("Method/Field[@Name='EventDate']").InnerText);

			// One row with id 7: ows_ID turns into UID, ows_Title into SUMMARY and the EndDate
			// 2026-12-11 12:30:00 into DTEND 20261211T123000Z, read as UTC.
			CalListItem item = ListItems<CalListItem>.FromXml("<listitems TimeStamp=\"5\" xmlns:rs=\"urn:schemas-microsoft-com:rowset\" xmlns:z=\"#RowsetSchema\">"
				+ "<rs:data ItemCount=\"1\"><z:row ows_ID=\"7\" ows_Title=\"Review\" ows_EventDate=\"2026-12-11 10:00:00\" ows_EndDate=\"2026-12-11 12:30:00\"/></rs:data></listitems>").RowData[0].ListItems[0];
			CalComponent comp = SpCalUtil.CalItemToComp(item);
			Assert.AreEqual("7", comp.GetProperty("UID"));
			Assert.AreEqual("Review", comp.GetProperty("SUMMARY"));
			Assert.AreEqual("20261211T123000Z", comp.GetProperty("DTEND"));
			// The row has no location, so GetProperty gives null.
			Assert.IsNull(comp.GetProperty("LOCATION"));
		}

		[Test]
		public void EditsTheCalendarThroughTheDaemon()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
			string site = provider.GetWorkspaces()[0].ID;
			string calendar = provider.GetCalendarFolders(site)[0].ID;

			// The second component has no DTSTART; each component gets its own status, so the
			// first is still created.
			CalComponentStatus[] created = Daemon.CreateCalendarItems(site, calendar,
				new string[] { Event, "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:No start\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n" });
			Assert.AreEqual(0, created[0].errorCode);
			string id = new CalComponent(created[0].compStr).GetProperty("UID");
			// The server gives the created item its own UID in place of local-1.
			Assert.AreNotEqual("local-1", id);
			Assert.AreEqual(0x81020014, created[1].errorCode, "an item without a start is refused");

			// An empty timestamp asks for all items; the timestamp returned is passed to the next
			// call to get only later changes.
			CalComponentChanges changes = Daemon.GetCalendarItemChanges("", site, calendar, "");
			Assert.AreEqual(1, changes.comps.Length);
			Assert.AreEqual("Room 1", new CalComponent(changes.comps[0]).GetProperty("LOCATION"));

			CalComponentStatus modified = Daemon.ModifyCalendarItem(site, calendar, created[0].compStr,
				created[0].compStr.Replace("Team meeting", "Moved"));
			Assert.AreEqual(0, modified.errorCode);
			changes = Daemon.GetCalendarItemChanges("", site, calendar, changes.timestamp);
			Assert.AreEqual("Moved", new CalComponent(changes.comps[0]).GetProperty("SUMMARY"));

			// The unknown id 999 gets its own non-zero code, and codes come back in the order of
			// the ids.
			uint[] deleted = Daemon.DeleteCalendarItems(site, calendar, new string[] { id, "999" });
			Assert.AreEqual(0, deleted[0]);
			Assert.AreEqual(0x81020016, deleted[1]);
			changes = Daemon.GetCalendarItemChanges("", site, calendar, changes.timestamp);
			// A deleted item is reported by its id in ids, not as a component.
			Assert.AreEqual(new string[] { id }, changes.ids);
		}

		static int Syncs()
		{
			try {
				// Counts the Sync items: splitting on the title gives one piece more than there
				// are matches; a feed not yet listening counts as 0.
				return Feed().Split(new string[] { "<title>Sync</title>" }, StringSplitOptions.None).Length - 1;
			}
			catch (System.Net.WebException) {
				return 0;
			}
		}

		[Test]
		public void SyncUpdatesAVersionsLinkAndCountsTheVersionsItCannotGet()
		{
			// A server of its own under DataHome, so that stopping it and changing its data leave
			// the shared server alone.
			using (StandInServer own = new StandInServer(Path.Combine(DataHome, "server"), true)) {
				own.Put("Team/a.txt", "v1");
				new DavProtocol(own.Url, "alice", "secret").UploadFile(false, "/SiteDirectory/Team/a.txt", own.Put("../upload.txt", "v2"), "text/plain");
				StartDaemon("--host", own.Url, "--username", "alice", "--password", "secret");
				WaitFor(delegate { return Syncs() == 1; }, "the first sync");
				// The daemon is stopped first because it holds dice.yap open while running.
				StopDaemon();

				// the server has since changed the version's link
				IObjectContainer db = Db4oFactory.OpenFile(Path.Combine(ConfigPath, "dice.yap"));
				foreach (DBFileVersion version in db.Query<DBFileVersion>()) {
					// Every stored version link is altered, so that the next sync finds links
					// differing from the server's.
					version._PermaLink += "?old";
					db.Store(version);
				}
				db.Close();
				StartDaemon("--host", own.Url, "--username", "alice", "--password", "secret");
				WaitFor(delegate { return Syncs() == 2; }, "the second sync");
				// After the second sync the file still has exactly one version.
				Assert.AreEqual(1, Daemon.GetFileVersionsByPath("/Team/a.txt").Length);

				// With the server gone, --sync-now starts a third sync that must report the
				// versions it failed to get.
				own.Dispose();
				RunDice("--sync-now");
				WaitFor(delegate { return Syncs() == 3; }, "the sync without the server");
				StringAssert.Contains("Failed getting the versions of a.txt", Feed());
			}
		}

		[Test]
		public void SyncPullsTheSiteAndRevertsAVersion()
		{
			StartDaemon("--host", server.Url, "--username", "alice", "--password", "secret");
			FileVersion[] versions = null;
			// Retries until the sync has stored the versions and the first is present; before that
			// the call throws.
			WaitFor(delegate {
				try {
					versions = Daemon.GetFileVersionsByPath("/Team/Docs/a.txt");
					return versions[0].Present;
				}
				catch {
					return false;
				}
			}, "the versions of a.txt");
			string local = Daemon.GetFileByPath("/Team/Docs/a.txt").LocalPath;
			WaitFor(delegate { return File.Exists(local) && File.ReadAllText(local) == "v2"; }, "a.txt");
			// /Team holds the folder Docs and the file top.txt.
			Assert.AreEqual(2, Daemon.EnumerateFiles("/Team").Length);

			// Reverting to the earlier version puts v1 back into the local copy.
			Daemon.RevertFileVersionToCurrent(versions[0].ID);
			Assert.AreEqual("v1", File.ReadAllText(local));
		}
	}
}
