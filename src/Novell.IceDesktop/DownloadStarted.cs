/*
 * Declares the callback signature that receives a FileDownload when a download starts.
 */
namespace Novell.IceDesktop
{
	public delegate void StartedHandler(FileDownload download);
}
