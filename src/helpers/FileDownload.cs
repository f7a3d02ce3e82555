namespace Novell.IceDesktop
{
	public delegate void LocalFileCreatedHandler(FileDownload download);
	public delegate void CompletedHandler(FileDownload download);
	public delegate void AbortedHandler(FileDownload download);
}
