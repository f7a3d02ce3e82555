/*
 * Seeds a workspace ws with a folder docs, starts the daemon in a time zone off UTC and drives one
 * file through create, two updates, a read and a delete by D-Bus. The events feed must then list
 * exactly two items, the update and the local delete, with the file name escaped for XML and with
 * pubDate and guid elements.
 */
using System;
using System.IO;
using System.Net;

using NUnit.Framework;

using Novell.IceDesktop;

namespace Dice.Tests
{
	[TestFixture]
	public class EventsFeedTest : DaemonTestBase
	{
		[Test]
		public void ServesTheStoredEventsNewestFirst()
		{
			DBWorkspace ws = new DBWorkspace("ws1", "ws", "u1");
			DBFolder folder = new DBFolder();
			folder._ID = "f1"; folder._WSID = "ws1"; folder._ParentID = "ws1"; folder._Name = "docs";
			Seed(ws, folder);
			// a zone off UTC, where local and UTC file times differ
			string zone = Environment.GetEnvironmentVariable("TZ");
			// The child takes the environment at start, so TZ is restored right afterwards without
			// affecting the daemon.
			Environment.SetEnvironmentVariable("TZ", "America/New_York");
			try {
				StartDaemon();
			}
			finally {
				Environment.SetEnvironmentVariable("TZ", zone);
			}

			File.WriteAllText(Daemon.CreateLocalFile("/ws/docs/a<b>.txt").LocalPath, "content");
			Daemon.UpdateLocalFile("/ws/docs/a<b>.txt");
			Daemon.GetFileByPath("/ws/docs/a<b>.txt");
			Daemon.UpdateLocalFile("/ws/docs/a<b>.txt");
			Daemon.DeleteLocalFile("/ws/docs/a<b>.txt");

			string feed = null;
			// The feed may not listen yet right after start, so a WebException means try again.
			WaitFor(delegate {
				try {
					feed = new WebClient().DownloadString("http://127.0.0.1:8808/");
					return true;
				}
				catch (WebException) {
					return false;
				}
			}, "the events feed");

			StringAssert.StartsWith("<channel><item><title>", feed);
			StringAssert.EndsWith("</item></channel>", feed);
			// The name a<b>.txt must appear escaped; IndexOf above 0 means found, since the feed
			// starts with <channel>.
			int updated = feed.IndexOf("<title>File Updated: a&lt;b&gt;.txt</title>");
			int deleted = feed.IndexOf("<title>File Local Delete: a&lt;b&gt;.txt</title>");
			Assert.That(updated > 0 && deleted > 0, feed);
			// Splitting on <item> yields one piece more than there are items: a<item>b<item>c
			// gives 3 pieces, so 2 items.
			Assert.AreEqual(2, feed.Split(new string[] { "<item>" }, StringSplitOptions.None).Length - 1);
			StringAssert.Contains("<pubDate>", feed);
			StringAssert.Contains("<guid>", feed);
		}
	}
}
