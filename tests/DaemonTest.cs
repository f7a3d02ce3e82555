using System;

using NUnit.Framework;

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
	}
}
