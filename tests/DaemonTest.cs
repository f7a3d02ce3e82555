using System;
using System.IO;
using System.Linq;

using NUnit.Framework;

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
			Assert.IsTrue(DaemonProcess.WaitForExit(10000), "the daemon did not exit");
		}

		[Test]
		public void GivesTheSpaceOfTheCachesFileSystemAndTheServersHost()
		{
			File.WriteAllText(Path.Combine(ConfigPath, "preferences"), "/apps/dice/server=http://dice.example.com:8080/\n");
			StartDaemon();
			FileSystemInfo info = Daemon.GetFileSystemInformation("/");

			DriveInfo drive = DriveInfo.GetDrives().Where(d => (ConfigPath + "/").StartsWith(d.Name.TrimEnd('/') + "/"))
				.OrderBy(d => d.Name.Length).Last();
			Assert.AreEqual(drive.TotalSize, info.TotalSpace);
			Assert.AreEqual(drive.AvailableFreeSpace, info.AvailableSpace, 64 << 20);
			Assert.AreEqual("dice.example.com", info.Label);
		}
	}
}
