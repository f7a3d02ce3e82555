/*
 * Defines the daemon's D-Bus contract: the signal delegate types, the IDaemon interface, and the
 * plain structs, enums and constants that travel across the bus. DaemonApiImpl implements IDaemon,
 * and Main registers it at /Novell/ICEDesktop/Daemon. Clients such as the --stop and --sync-now
 * paths obtain a proxy with bus.GetObject and call it as if it were local.
 */
using org.freedesktop.DBus;

namespace Novell.IceDesktop
{
	/// <summary>
	/// Signal signatures. DaemonApiImpl raises them only when a handler is attached.
	/// </summary>
	public delegate void AuthenticationNeededHandler (string host);
	public delegate void AuthenticatedHandler (string host, string username);
	public delegate void DisconnectedHandler ();
	public delegate void ShutdownEventHandler ();
	public delegate void FileDownloadCompleteHandler (string filePath);

	// The D-Bus interface exported at /Novell/ICEDesktop/Daemon
	[DBus.Interface("Novell.ICEDesktop.Daemon")]
	public interface IDaemon
	{
		event AuthenticationNeededHandler AuthenticationNeeded;
		event AuthenticatedHandler Authenticated;
		event DisconnectedHandler Disconnected;
		event ShutdownEventHandler ShutdownEvent;
		event FileDownloadCompleteHandler FileDownloadCompleteEvent;

		bool Ping();
		void Authenticate(string serverUrl, string username, string password);
		void CacheRefresh();
		void CheckAuthentication(string hostUrl);
		/// <summary>
		/// Returns one status per input string, in input order; compStr is empty when the server
		/// returned no component for that entry.
		/// </summary>
		CalComponentStatus[] CreateCalendarItems(string workspaceid, string folderid, string[] objects);
		uint[] DeleteCalendarItems(string workspaceid, string folderid, string[] ids);
		FileSystemInfo GetFileSystemInformation(string directoryPath);
		void Disconnect();
		FileInfo CreateLocalFile(string filePath);
		void DeleteLocalFile(string filePath);
		void UpdateLocalFile(string filePath);
		FileInfo[] EnumerateWorkspaces();
		FileInfo[] EnumerateFiles(string directoryPath);
		AccountInfo GetDefaultAccountInfo();
		/// <summary>
		/// The timestamp in the result is the one the provider updated by ref, ready to pass to the
		/// next call.
		/// </summary>
		CalComponentChanges GetCalendarItemChanges(string sessionId, string workspaceid, string folderid, string timestamp);
		FileInfo GetFileByPath(string path);
		FileInfo GetFileById(string fileID);
		LockInfo GetFileLockInformation(string filePath);
		FileVersion[] GetFileVersions(string fileID);
		FileVersion[] GetFileVersionsByPath(string filePath);
		User GetCurrentUser();
		User GetUser(string userID);
		User[] GetUsers(string teamID);
		CalComponentStatus ModifyCalendarItem(string workspaceid, string folderid, string oldObject, string newObject);
		void LockFile(string filePath);
		FileInfo[] QueryFiles(string workspaceID, string query);
		void RevertFileVersionToCurrent(string fileVersionID);
		void Shutdown();
		void SyncNow();
		/// <summary>
		/// The implementation only wakes the background worker, as SyncNow does.
		/// </summary>
		void SyncFileByPath(string filePath);
		void UnlockFile(string filePath);
	}

	public enum FileInfoType {
		File,
		Folder,
		Workspace
	}

	/// <summary>
	/// Distinct bit values, so rights combine with OR, e.g. Read | Write = 3 and all three together
	/// = 11.
	/// </summary>
	public class EffectiveRights {
		public const int Read = 1;
		public const int Write = 2;
		public const int Setattr = 8;
	}

	public enum FileSystemAttributes {
		Writeable = 1
	}

	// D-Bus marshals structs with public fields only; strings are never null
	public struct FileInfo {
		public string ID;
		public string Name;
		public string DisplayName;
		public string Path;
		public string LocalPath;
		public FileInfoType Type;
		public long CreationTime;
		public long LastModifiedTime;
		public long LastAccessTime;
		public int AccessMask;
		public string MimeType;
		public ulong Size;
		public bool Hidden;

		/// <summary>
		/// Null arguments are replaced with empty strings to keep the no-null rule. DisplayName
		/// copies Name after that replacement, and the remaining fields start at zero, empty or
		/// false for the caller to fill in.
		/// </summary>
		public FileInfo(string id, string name, string path, string localPath, FileInfoType type)
		{
			ID = id ?? string.Empty;
			Name = name ?? string.Empty;
			DisplayName = Name;
			Path = path ?? string.Empty;
			LocalPath = localPath ?? string.Empty;
			Type = type;
			CreationTime = 0;
			LastModifiedTime = 0;
			LastAccessTime = 0;
			AccessMask = 0;
			MimeType = string.Empty;
			Size = 0;
			Hidden = false;
		}
	}

	public struct LockInfo {
		public int Locked;
		public string Owner;
		public long LockTimeout;
	}

	public struct FileVersion {
		public string ID;
		public string FileID;
		public string VersionNumber;
		public string Comment;
		public string ModifierID;
		public long ModifiedTime;
		public ulong Size;
		public bool Present;
		public string LocalPath;
	}

	public struct User {
		public string ID;
		public string Username;
		public string Fullname;
		public string Email;
		public string Phone;
	}

	public struct AccountInfo {
		public string hostUrl;
		public string username;
	}

	public struct CalComponentStatus {
		public uint errorCode;
		public string compStr;
	}

	public struct CalComponentChanges {
		/// <summary>
		/// The implementation fills comps and ids with empty arrays rather than null when there is
		/// nothing to report.
		/// </summary>
		public string[] comps;
		public string[] ids;
		public string timestamp;
	}

	public struct FileSystemInfo {
		public FileSystemAttributes Attributes;
		/// <summary>
		/// In bytes, for the drive whose mount point is the longest prefix of the local cache path.
		/// Label is the host part of the configured server URL.
		/// </summary>
		public long AvailableSpace;
		public long TotalSpace;
		public string Label;
	}
}
