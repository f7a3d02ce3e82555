using System;

namespace Novell.IceDesktop
{
	public class Utility
	{
		// sub-directory of the configuration path that holds the local files
		public static readonly string localFilesDirectory = "files";

		static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long SecondsSinceUnixEpoch(DateTime time)
		{
			if (time == DateTime.MinValue) {
				return 0;
			}
			if (time == DateTime.MaxValue) {
				return long.MaxValue;
			}
			return (long) (time.ToUniversalTime() - unixEpoch).TotalSeconds;
		}

		// the id of the signed-in user, empty where nobody is signed in
		public static string GetCurrentUserID()
		{
			try {
				return UserManager.GetUserByName(
					SessionManager.GetDefaultSession().Credentials.UserName).ID;
			}
			catch {
				return string.Empty;
			}
		}

		// "/<workspace>/<folder>/...": the D-Bus path of the folder that holds the file
		public static string BuildPrefixedRelativePath(DBWorkspace workspace, DBFile file)
		{
			string path = string.Empty;
			string parentID = file.ParentID;

			while (!string.IsNullOrEmpty(parentID) && parentID != workspace.ID) {
				DBFolder folder = FolderManager.GetFolderByID(parentID);
				path = "/" + folder.Name + path;
				parentID = folder.ParentID;
			}

			return "/" + workspace.Name + path;
		}
	}
}
