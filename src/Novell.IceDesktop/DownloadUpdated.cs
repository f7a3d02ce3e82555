/*
 * Declares the callback signature that reports a FileDownload together with its integer percent
 * complete.
 */
namespace Novell.IceDesktop
{
	public delegate void UpdateHandler (FileDownload download, int percentComplete);
}
