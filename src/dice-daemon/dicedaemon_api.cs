using org.freedesktop.DBus;

namespace Novell.IceDesktop
{
	public delegate void AuthenticationNeededHandler (string host);
	public delegate void AuthenticatedHandler (string host, string username);
	public delegate void DisconnectedHandler ();
	public delegate void ShutdownEventHandler ();
	public delegate void FileDownloadCompleteHandler (string filePath);
}
