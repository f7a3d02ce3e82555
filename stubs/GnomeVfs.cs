// Stand-in for gnome-vfs-sharp (Gnome.Vfs), which no registry serves: only
// the call that the daemon makes. Nothing needs initializing here.
namespace Gnome.Vfs
{
	public static class Vfs
	{
		public static bool Initialize()
		{
			// Always true here without doing anything, unlike Gnome.Vfs, whose Initialize sets up
			// the library and can return false.
			return true;
		}
	}
}
