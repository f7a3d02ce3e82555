/*
 * Starts dice-server.exe under mono as a child process. It serves a new root folder and reads a
 * users file with two accounts. The port is found by briefly binding a loopback listener. The
 * constructor returns as soon as a TCP connection succeeds, trying every 100 ms up to 100 times,
 * and throws if none does. Put writes files into the served tree, and Dispose kills the process if
 * it is still running, then waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dice.Tests
{
	// Runs build/dice-server.exe on a free port over a folder of its own,
	// with the users alice (password "secret") and bob
	public class StandInServer : IDisposable
	{
		public readonly string Root;
		public readonly int Port;
		Process process;

		public StandInServer(string work, bool sharePoint)
		{
			Root = Path.Combine(work, "root");
			Directory.CreateDirectory(Root);
			string users = Path.Combine(work, "users");
			File.WriteAllText(users, "alice:secret:Alice:Smith:alice@example.com:555-1234\nbob:pw:Bob:Jones:bob@example.com:555-9876\n");

			// Port 0 makes the OS choose a free port. It is read back, then released so the server
			// can bind it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();

			ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("--debug {0} --root {1} --port {2} --users {3}{4}",
				Path.Combine(DaemonTestBase.BuildDir, "dice-server.exe"), Root, Port, users, sharePoint ? " --sharepoint" : ""));
			info.UseShellExecute = false;
			process = Process.Start(info);
			for (int i = 0; i < 100; i++) {
				try {
					using (TcpClient client = new TcpClient("127.0.0.1", Port)) {
						return;
					}
				}
				catch (SocketException) {
					Thread.Sleep(100);
				}
			}
			throw new Exception("the stand-in server did not start");
		}

		public string Url {
			get { return "http://127.0.0.1:" + Port; }
		}

		// writes a file under the served folder
		public string Put(string relativePath, string content)
		{
			string path = Path.Combine(Root, relativePath);
			// Missing parent folders are created, so nested paths such as DICE/Docs/report.txt can
			// be written in one call.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			return path;
		}

		public void Dispose()
		{
			if (!process.HasExited) {
				process.Kill();
			}
			process.WaitForExit();
		}
	}
}
