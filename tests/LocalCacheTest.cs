/*
 * Checks the daemon's D-Bus calls on its local cache against a database seeded before each test.
 * SeedCache stores a workspace, two folders, two files and two versions of one file, and writes
 * the files' local copies under ConfigPath/files and one version's content under
 * ConfigPath/versions. Each test then starts the daemon and checks results or, through
 * AssertDBusError, the name of the D-Bus error a call raises.
 */
using System;
using System.IO;

using NUnit.Framework;

using Novell.IceDesktop;
using FileInfo = Novell.IceDesktop.FileInfo;

namespace Dice.Tests
{
	// The D-Bus calls on the local cache, with a workspace "ws", a folder
	// "docs" in it and a file "Report.txt" in that folder
	[TestFixture]
	public class LocalCacheTest : DaemonTestBase
	{
		[SetUp]
		public void SeedCache()
		{
			// Both folders have ws1 as parent; the files below are placed in f1 by NewFile.
			DBWorkspace ws = new DBWorkspace("ws1", "ws", "u1");
			DBFolder folder = new DBFolder();
			folder._ID = "f1"; folder._WSID = "ws1"; folder._ParentID = "ws1"; folder._Name = "docs";
			DBFolder empty = new DBFolder();
			empty._ID = "f2"; empty._WSID = "ws1"; empty._ParentID = "ws1"; empty._Name = "empty";
			// Report.txt is unlocked; remote.txt is marked as locked by a remote update with a
			// named owner, which the lock test relies on.
			DBFile file = NewFile("file1", "Report.txt", "current");
			DBFile remote = NewFile("file2", "remote.txt", "x");
			remote._Locked = (int) Locked.RemoteUpdate;
			remote._LockOwner = "bob";
			// Version v1 has content on disk and v2 has none, which the revert test relies on.
			Seed(ws, folder, empty, file, remote, NewVersion("v1", "1.0", "first", true), NewVersion("v2", "2.0", null, false));
		}

		DBFile NewFile(string id, string name, string content)
		{
			DBFile f = new DBFile();
			f._ID = id; f._WSID = "ws1"; f._ParentID = "f1"; f._Name = name; f._LocalID = "local-" + id;
			// The local copy goes to ConfigPath/files/local-<id>/<name>, e.g.
			// files/local-file1/Report.txt.
			string dir = Path.Combine(Path.Combine(ConfigPath, "files"), f._LocalID);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, name), content);
			return f;
		}

		DBFileVersion NewVersion(string id, string number, string content, bool present)
		{
			DBFileVersion v = new DBFileVersion();
			v._ID = id; v._WSID = "ws1"; v._ParentID = "file1"; v._VersionNumber = number;
			if (present) {
				v._Present = (int) FileLocalState.Present;
				// Only a present version gets a file, named by the version id under
				// ConfigPath/versions.
				Directory.CreateDirectory(Path.Combine(ConfigPath, "versions"));
				File.WriteAllText(Path.Combine(Path.Combine(ConfigPath, "versions"), id), content);
			}
			return v;
		}

		static void AssertDBusError(string name, TestDelegate call)
		{
			// The error reaches the client as an exception of any type whose message holds the
			// error name, so only a substring is matched.
			Exception e = Assert.Catch(call);
			StringAssert.Contains(name, e.Message);
		}

		[Test]
		public void EnumeratesWorkspacesFoldersAndFiles()
		{
			StartDaemon();
			FileInfo[] workspaces = Daemon.EnumerateWorkspaces();
			Assert.AreEqual(1, workspaces.Length);
			Assert.AreEqual("ws", workspaces[0].Name);
			Assert.AreEqual(FileInfoType.Workspace, workspaces[0].Type);
			// Enumerating the root lists the workspaces as well.
			Assert.AreEqual("ws", Daemon.EnumerateFiles("/")[0].Name);

			FileInfo[] folders = Daemon.EnumerateFiles("/ws");
			CollectionAssert.AreEquivalent(new string[] { "docs", "empty" },
				Array.ConvertAll(folders, delegate(FileInfo f) { return f.Name; }));
			// AreEquivalent ignores order, so folders[0] may be either folder; both must be of
			// type Folder.
			Assert.AreEqual(FileInfoType.Folder, folders[0].Type);

			// A trailing slash is accepted; the two files are Report.txt and remote.txt.
			FileInfo[] files = Daemon.EnumerateFiles("/ws/docs/");
			Assert.AreEqual(2, files.Length);
			FileInfo report = Array.Find(files, delegate(FileInfo f) { return f.Name == "Report.txt"; });
			Assert.AreEqual("/ws/docs/Report.txt", report.Path);
			Assert.AreEqual(FileInfoType.File, report.Type);
		}

		[Test]
		public void EnumeratingNothingOrAnUnknownPathFails()
		{
			StartDaemon();
			// An existing folder with nothing in it raises NoEntriesException rather than
			// returning an empty array.
			AssertDBusError("NoEntriesException", delegate { Daemon.EnumerateFiles("/ws/empty"); });
			AssertDBusError("PathNotFoundException", delegate { Daemon.EnumerateFiles("/ws/nowhere"); });
		}

		[Test]
		public void GetsFilesByIdAndPathWithTheirLocalCopy()
		{
			DBFolder inner = new DBFolder();
			// Adds a folder named docs inside docs, so /ws/docs/docs must resolve to f3, not to
			// its parent f1.
			inner._ID = "f3"; inner._WSID = "ws1"; inner._ParentID = "f1"; inner._Name = "docs";
			Seed(inner);
			StartDaemon();
			Assert.AreEqual("f3", Daemon.GetFileByPath("/ws/docs/docs").ID, "a folder named as its parent");
			FileInfo byId = Daemon.GetFileById("file1");
			Assert.AreEqual("current", File.ReadAllText(byId.LocalPath));
			Assert.AreEqual("/ws/docs/Report.txt", byId.Path);
			Assert.AreEqual(byId.LocalPath, Daemon.GetFileByPath("/ws/docs/Report.txt").LocalPath);
		}

		[Test]
		public void QueriesFilesByNameInAnyCase()
		{
			StartDaemon();
			FileInfo[] found = Daemon.QueryFiles("ws1", "rEPORT");
			Assert.AreEqual(1, found.Length);
			Assert.AreEqual("file1", found[0].ID);
			AssertDBusError("NoEntriesException", delegate { Daemon.QueryFiles("ws1", "missing"); });
		}

		[Test]
		public void CreatesUpdatesAndDeletesALocalFile()
		{
			StartDaemon();
			FileInfo created = Daemon.CreateLocalFile("/ws/docs/new.txt");
			// CreateLocalFile hands out a local path but no file exists there yet, so an update
			// before anything is written fails.
			AssertDBusError("FileNotFoundException", delegate { Daemon.UpdateLocalFile("/ws/docs/new.txt"); });
			File.WriteAllText(created.LocalPath, "twelve bytes");
			Daemon.UpdateLocalFile("/ws/docs/new.txt");
			FileInfo updated = Daemon.GetFileByPath("/ws/docs/new.txt");
			// The twelve ASCII characters written above give a size of 12.
			Assert.AreEqual(12, updated.Size);
			// LastModifiedTime is the local copy's UTC write time in seconds since the Unix epoch.
			Assert.AreEqual(Utility.SecondsSinceUnixEpoch(File.GetLastWriteTimeUtc(created.LocalPath)), updated.LastModifiedTime);
			AssertDBusError("FileExistsException", delegate { Daemon.CreateLocalFile("/ws/docs/new.txt"); });
			// A path ending in a slash has no file name, for create and delete alike.
			AssertDBusError("file name not found", delegate { Daemon.CreateLocalFile("/ws/docs/"); });
			AssertDBusError("file name not found", delegate { Daemon.DeleteLocalFile("/ws/docs/"); });

			Daemon.DeleteLocalFile("/ws/docs/new.txt");
			Assert.IsFalse(File.Exists(created.LocalPath));
			// After the delete only the two seeded files remain.
			Assert.AreEqual(2, Daemon.EnumerateFiles("/ws/docs").Length);
			FileInfo again = Daemon.CreateLocalFile("/ws/docs/new.txt");
			Assert.AreEqual(again.ID, Daemon.GetFileByPath("/ws/docs/new.txt").ID);
			// The MIME type follows from the .wav extension.
			Assert.AreEqual("audio/x-wav", Daemon.CreateLocalFile("/ws/docs/note.wav").MimeType);
		}

		[Test]
		public void LocksAndUnlocksThroughTheLockStates()
		{
			StartDaemon();
			Assert.AreEqual((int) Locked.None, Daemon.GetFileLockInformation("/ws/docs/Report.txt").Locked);
			Daemon.LockFile("/ws/docs/Report.txt");
			Assert.AreEqual((int) Locked.Locked, Daemon.GetFileLockInformation("/ws/docs/Report.txt").Locked);
			Daemon.UnlockFile("/ws/docs/Report.txt");
			Assert.AreEqual((int) Locked.None, Daemon.GetFileLockInformation("/ws/docs/Report.txt").Locked);
			AssertDBusError("FileNotLockedException", delegate { Daemon.UnlockFile("/ws/docs/Report.txt"); });

			// remote.txt was seeded as locked by a remote update, so locking is refused and the
			// seeded owner is reported.
			AssertDBusError("FileLockedException", delegate { Daemon.LockFile("/ws/docs/remote.txt"); });
			Assert.AreEqual("bob", Daemon.GetFileLockInformation("/ws/docs/remote.txt").Owner);
		}

		[Test]
		public void ListsFileVersions()
		{
			StartDaemon();
			FileVersion[] versions = Daemon.GetFileVersions("file1");
			CollectionAssert.AreEquivalent(new string[] { "1.0", "2.0" },
				Array.ConvertAll(versions, delegate(FileVersion v) { return v.VersionNumber; }));
			Assert.AreEqual(2, Daemon.GetFileVersionsByPath("/ws/docs/Report.txt").Length);
			// No versions were seeded for file2.
			AssertDBusError("NoFileVersionsException", delegate { Daemon.GetFileVersions("file2"); });
		}

		[Test]
		public void RevertsToAPresentVersionOnly()
		{
			StartDaemon();
			// v1 is present, so its content replaces current in the local copy of file1; v2 has no
			// content on disk and is refused.
			Daemon.RevertFileVersionToCurrent("v1");
			Assert.AreEqual("first", File.ReadAllText(Daemon.GetFileById("file1").LocalPath));
			AssertDBusError("FileVersionNotAvailableException", delegate { Daemon.RevertFileVersionToCurrent("v2"); });
		}
	}
}
