/*
 * Opens a location in the nautilus file manager: the constructor initializes GNOME VFS and keeps
 * the URL, and Show launches nautilus.
 */
using System;
using System.Diagnostics;

namespace Novell.IceDesktop
{
	public class GnomeDav
	{
		private string url;
		public GnomeDav(string Url)
		{
			Gnome.Vfs.Vfs.Initialize();
			url = Url;
		}

		public void Show()
		{
			Process proc = new Process ();
			proc.StartInfo.RedirectStandardOutput = false;
			proc.StartInfo.RedirectStandardError = true;
			proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.FileName = "nautilus";
			// Backslashes are doubled before quotes are escaped, so the URL reaches nautilus as a
			// single quoted argument.
			proc.StartInfo.Arguments = (url == null) ? null
				: "\"" + url.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			proc.StartInfo.CreateNoWindow = true;
			proc.Start();
			proc.BeginErrorReadLine();
		}
	}
}
