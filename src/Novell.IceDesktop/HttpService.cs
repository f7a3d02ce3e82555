/*
 * Holds the listener state of an HTTP service that runs HttpServerThread on its own thread,
 * started by Start and stopped by Stop. It also holds RSS channel and item tags, encoded once as
 * ASCII bytes. Start and Stop share the running flag, which Start sets and Stop clears.
 */
using System.Net;
using System.Text;
using System.Threading;

using Db4objects.Db4o.Query;

namespace Novell.IceDesktop
{
	public partial class HttpService
	{
		private HttpListener httpListener;
		private Thread listenerThread;
		private Store store;
		private int port = 8808;
		private bool running;

		/// <summary>
		/// These are the opening and closing RSS element tags, kept as ready-made ASCII byte
		/// arrays.
		/// </summary>
		private byte[] channelXmlStart = System.Text.Encoding.ASCII.GetBytes("<channel>");
		private byte[] channelXmlEnd = System.Text.Encoding.ASCII.GetBytes("</channel>");
		private byte[] itemXmlStart = System.Text.Encoding.ASCII.GetBytes("<item>");
		private byte[] itemXmlEnd = System.Text.Encoding.ASCII.GetBytes("</item>");
		private byte[] pubXmlStart = System.Text.Encoding.ASCII.GetBytes("<pubDate>");
		private byte[] pubXmlEnd = System.Text.Encoding.ASCII.GetBytes("</pubDate>");
		private byte[] titleStartMessage = System.Text.Encoding.ASCII.GetBytes("<title>");
		private byte[] titleEndMessage = System.Text.Encoding.ASCII.GetBytes("</title>");
		private byte[] descriptionStartMessage = System.Text.Encoding.ASCII.GetBytes("<description>");
		private byte[] descriptionEndMessage = System.Text.Encoding.ASCII.GetBytes("</description>");
		private byte[] linkXmlStart = System.Text.Encoding.ASCII.GetBytes("<link>");
		private byte[] linkXmlEnd = System.Text.Encoding.ASCII.GetBytes("</link>");
		private byte[] guidXmlStart = System.Text.Encoding.ASCII.GetBytes("<guid>");
		private byte[] guidXmlEnd = System.Text.Encoding.ASCII.GetBytes("</guid>");

		public HttpService()
		{
			running = false;
			listenerThread = new Thread(new ThreadStart(HttpServerThread));
			store = Store.GetInstance();
		}

		public void Start()
		{
			// Calling Start twice without a Stop in between would call Thread.Start on a thread
			// that is already started, which throws ThreadStateException.
			if (listenerThread != null)
			{
				running = true;
				listenerThread.Start();
			}
		}

		public void Stop()
		{
			running = false;
			if (httpListener != null)
			{
				httpListener.Stop();
			}
			// a thread runs once: the next Start runs a new one
			listenerThread = new Thread(new ThreadStart(HttpServerThread));
		}
	}
}
