using System;
using System.Collections.Generic;
using System.IO;
using org.freedesktop.DBus;
using DBus;

using Gnome.Vfs;

namespace Novell.IceDesktop
{
	/// <summary>
	/// Public wrappers, because the events can only be raised from inside DaemonApiImpl.
	/// </summary>
	public class DaemonApi : DaemonApiImpl
	{
		public DaemonApi()
		{
		}

		public void SignalAuthenticationNeeded (string host)
		{
			InternalSignalAuthenicationNeeded(host);
		}

		public void SignalFileDownloadComplete (string filePath)
		{
			InternalSignalFileDownloadComplete(filePath);
		}
	}



	// The interface in IDaemon, becomes the internals of the actual DBus exported Daemon
	public class DaemonApiImpl : IDaemon
	{
		public DaemonApiImpl()
		{
		}
		
		/// <summary>
		/// Falls back to a fixed address when the preference is unset. The result must parse as a
		/// Uri for GetFileSystemInformation.
		/// </summary>
		string GetServerName()
		{
			string serverName = Preferences.Get("/apps/dice/server") as string;

			if(serverName == null)
			{
				serverName = "http://203.0.113.22:8080";
				Console.WriteLine("Using default server '" + serverName + "'");
			}

			return serverName;
		}

		bool PerformDisconnection()
		{
			// Any housekeeping required?
			return true;
		}

		/// <summary>
		/// Removes one trailing separator: "/a/b/" becomes "/a/b" and "/a//" becomes "/a/". Any
		/// one-character path becomes the separator itself, and null becomes empty.
		/// </summary>
		string NormalizePath(string originalPath)
		{
			if(originalPath == null) return string.Empty;
			if(originalPath.Length == 0) return string.Empty;
			if(originalPath.Length == 1) return Path.DirectorySeparatorChar.ToString();

			if(originalPath[originalPath.Length - 1] == Path.DirectorySeparatorChar)
				return originalPath.Substring(0, originalPath.Length-1);

			return originalPath;
		}

		///////////////////////////////////////////////////////////////

		// For External Entry points and/or lazy clients accessing these exported methods only
		public event AuthenticationNeededHandler AuthenticationNeeded;
		public event AuthenticatedHandler Authenticated;
		public event DisconnectedHandler Disconnected;
		public event ShutdownEventHandler ShutdownEvent;
		public event FileDownloadCompleteHandler FileDownloadCompleteEvent;
		
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		internal void InternalSignalAuthenicationNeeded (string host)
		{
			if (AuthenticationNeeded != null)
				AuthenticationNeeded (host);
		}

		internal void InternalSignalFileDownloadComplete (string filePath)
		{
			if (FileDownloadCompleteEvent != null)
				FileDownloadCompleteEvent (filePath);
		}

		///////////////////////////////////////////////////////////////
		
		public bool Ping()
		{
			return true;
		}

		/// <summary>
		/// On success the host is stored as the server preference and a sync is pulsed. A failed
		/// authentication is rethrown after pulsing. Any other error is turned into
		/// AuthenticationFailedException, so callers see one failure type.
		/// </summary>
		public void Authenticate (string serverUrl, string username, string password)
		{
			Logger.Debug("Authenticate () called");

			try 
			{
				Session session = SessionManager.CreateAndAuthenticateSession(true, serverUrl, username, password);

				Preferences.Set("/apps/dice/server", session.HostUri.ToString());

				if(Authenticated != null) {
					Authenticated(session.HostUri.ToString(), session.Credentials.UserName);
				}

				CacheRefresh();
			} 
			catch(AuthenticationFailedException afe)
			{
				CacheRefresh();
				Logger.Error(afe.Message);
				throw afe;
			}
			catch(Exception e) 
			{
				Logger.Error(e.Message);
				throw new AuthenticationFailedException(serverUrl, username);
			}
		}

		public void CacheRefresh()
		{
			BackgroundWorker.GetInstance().Pulse();
		}


		// This call will check the credentials
		public void CheckAuthentication (string hostUrl)
		{
			SessionManager.CheckAuthentication();
		}

		// Given a workspace and folder id, create calendar items
		public CalComponentStatus[] CreateCalendarItems (string workspaceid, string folderid, string[] objects)
		{
			// Every string is parsed before the remote call, so one bad item means nothing is
			// sent.
			Evolution.CalComponent[] components = new Evolution.CalComponent[objects.Length];

			for(int i=0; i<objects.Length; i++) {
				Evolution.CalComponent component = new Evolution.CalComponent(objects[i]);
				components[i] = component;
			}

			// Sized to one slot per item; the provider fills it by ref.
			uint[] opErrors = new uint[objects.Length];

			Session session = SessionManager.GetDefaultSession();
			
			RemoteWorkspaceInterface remoteWorkspace = session.Provider;

			Evolution.CalComponent[] newComponents = remoteWorkspace.
					CreateCalendarItems(workspaceid, folderid, components, ref opErrors);

			// Results keep the order and count of objects.
			CalComponentStatus[] results = new CalComponentStatus[objects.Length];

			for(int i=0; i<objects.Length; i++) {
				CalComponentStatus status = new CalComponentStatus();

				status.errorCode = opErrors[i];
				if(newComponents[i] != null) {
					status.compStr = newComponents[i].GetAsString();
				}
				else {
					// D-Bus cannot carry null strings.
					status.compStr = string.Empty;
				}
				results[i] = status;
			}

			return results;
		}

		// Delete calendar items by id from a workspace folder
		public uint[] DeleteCalendarItems(string workspaceid, string folderid, string[] ids)
		{
			Session session = SessionManager.GetDefaultSession();

			RemoteWorkspaceInterface remoteWorkspace = session.Provider;

			uint[] opErrors = new uint[ids.Length];

			remoteWorkspace.DeleteCalendarItems(workspaceid, folderid, ids, ref opErrors);

			return opErrors;
		}

		// Given a path of either NetworkPath (remote) or LocalPath (Mounted)
		// return information about the current state of the filesystem
		// Does not return the mountpoint (path)
		public FileSystemInfo GetFileSystemInformation (string directoryPath)
		{
			FileSystemInfo fsInfo = new FileSystemInfo();
			
			// total and avail are in bytes, of the file system that holds the local cache
			fsInfo.Attributes = FileSystemAttributes.Writeable;
			// Picks the drive with the longest name that prefixes the cache path. With drives "/"
			// and "/home", "/home/u/.dice/" resolves to "/home". Appending "/" keeps "/home" from
			// matching "/homex". If no drive matches, cacheDrive stays null and the next line
			// throws.
			string cachePath = Store.GetInstance().ConfigurationPath + "/";
			DriveInfo cacheDrive = null;
			foreach (DriveInfo drive in DriveInfo.GetDrives())
				if (cachePath.StartsWith(drive.Name.TrimEnd('/') + "/") && (cacheDrive == null || drive.Name.Length > cacheDrive.Name.Length))
					cacheDrive = drive;
			fsInfo.AvailableSpace = cacheDrive.AvailableFreeSpace;
			fsInfo.TotalSpace = cacheDrive.TotalSize;

			fsInfo.Label = new Uri(GetServerName()).Host;

			return fsInfo;
		}

		// Call this from the client application you want to exit
		public void Disconnect()
		{
			PerformDisconnection();
		}

		// Given a file path
		// return the FileInfo structure for the newly created local file
		public FileInfo CreateLocalFile (string filePath)
		{
			// Empty input also raises ArgumentNullException.
			if(string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("ArgumentNullException: fileFullPath");
			}

			string fileName = Path.GetFileName(filePath);

			if(string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException ("ArgumentException: file name not found");
			}

			// An index of 0 means there is no directory part, so "a.txt" is rejected.
			// "/w/docs/a.txt" splits into "/w/docs/" and "a.txt", and the folder keeps its
			// trailing separator.
			int index = filePath.LastIndexOf(fileName);

			if (index <= 0)
			{
				throw new ArgumentException ("ArgumentException: directory path not found");
			}

			string folderPath = filePath.Substring(0, index);

			FileInfo fileInfo = FolderManager.CreateLocalFile(folderPath, fileName);

			return fileInfo;
		}

		// Given a file path, the local file is deleted
		public void DeleteLocalFile(string filePath)
		{
			if(string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("ArgumentNullException: filePath");
			}

			FolderManager.DeleteLocalFile(filePath);
		}

		// Given a file path, the local file is updated
		public void UpdateLocalFile (string filePath)
		{
			if(string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("ArgumentNullException: filePath");
			}

			FolderManager.UpdateLocalFile(filePath);
		}

		// Returns a list of all the Workspaces that we know about
		public FileInfo[] EnumerateWorkspaces()
		{
			// A result that is not a List<FileInfo> comes back as null. Null and empty both throw,
			// so callers never receive an empty array.
			List<FileInfo> workspaces = WorkspaceManager.EnumerateWorkspaces() as List<FileInfo>;

			if (workspaces == null)
			{
				throw new NoWorkspacesException();
			}

			if (workspaces.Count == 0)
			{
				throw new NoWorkspacesException();
			}

			return workspaces.ToArray();
		}

		// Given a path
		// Return the list of files matching the criteria, if it is a
		// valid path
		public FileInfo[] EnumerateFiles (string directoryPath)
		{
			Logger.Debug("DBus Method: EnumerateFiles - called");

			List<FileInfo> list = FolderManager.EnumerateFileInfosByPath(NormalizePath(directoryPath)) as List<FileInfo>;

			if(list == null)
			{
				throw new NoEntriesException(directoryPath);
			}

			if(list.Count == 0)
			{
				throw new NoEntriesException(directoryPath);
			}

			return list.ToArray();
		}

		public AccountInfo GetDefaultAccountInfo() {
			Session session = SessionManager.GetDefaultSession();
			AccountInfo info = new AccountInfo();
			info.hostUrl = session.HostUri.ToString();
			info.username = session.Credentials.UserName;
			return info;
		}

		// Returns an arry of changed calendar records, if available
		public CalComponentChanges GetCalendarItemChanges(string sessionId, string workspaceid, string folderid, string timestamp) {

			Session session = SessionManager.GetDefaultSession();

			RemoteWorkspaceInterface remoteWorkspace = session.Provider;

			string[] ids = null;
			// timestamp is passed by ref so the provider can advance it, and ids is filled by the
			// provider.
			IList<Evolution.CalComponent> deltaIcs = remoteWorkspace.GetCalendarItemChanges(workspaceid, folderid, ref timestamp, ref ids);

			string[] comps = null;

			if(deltaIcs.Count == 0) {
				comps = new string[0];
			}
			else {
				comps = new string[deltaIcs.Count];
				for(int i=0; i<deltaIcs.Count; i++) {
					comps[i] = deltaIcs[i].GetAsString();
				}
			}

			// D-Bus cannot marshal a null array.
			if(ids == null) {
				ids = new string[0];
			}

			CalComponentChanges returnValues = new CalComponentChanges();
			returnValues.comps = comps;
			returnValues.ids = ids;
			returnValues.timestamp = timestamp;

			return returnValues;
		}
		
		public FileInfo GetFileByPath(string path)
		{
			return FolderManager.GetFileInfoByPath(NormalizePath(path));
		}
		
		// Given a GUID
		public FileInfo GetFileById(string fileID)
		{
			return FolderManager.GetFileInfoByID(fileID);
		}

		// Given a valid file path, return the lock state of the file
		public LockInfo GetFileLockInformation(string filePath)
		{
			return FolderManager.GetFileLockInformation(NormalizePath(filePath));
		}

		// Given a valid file id, return the array of FileVersions
		// of known historical versions
		public FileVersion[] GetFileVersions(string fileID)
		{
			List<FileVersion> list = FolderManager.GetFileVersions(fileID) as List<FileVersion>;

			if (list == null)
			{
				throw new NoFileVersionsException(fileID);
			}

			if(list.Count == 0)
			{
				throw new NoFileVersionsException(fileID);
			}

			return list.ToArray();
		}

		// Given a valid file path, return the array of FileVersions
		// of known historical versions by path
		public FileVersion[] GetFileVersionsByPath(string filePath)
		{
			List<FileVersion> list = FolderManager.GetFileVersionsByPath(filePath) as List<FileVersion>;

			if (list == null)
			{
				throw new NoFileVersionsException(filePath);
			}

			if(list.Count == 0)
			{
				throw new NoFileVersionsException(filePath);
			}

			return list.ToArray();
		}
		
		/// <summary>
		/// Null fields become empty strings for D-Bus marshalling.
		/// </summary>
		static User ToUser(DBUser dbUser)
		{
			User user = new User();
			user.ID = dbUser.ID ?? string.Empty;
			user.Username = dbUser.Username ?? string.Empty;
			user.Fullname = dbUser.Fullname ?? string.Empty;
			user.Email = dbUser.Email ?? string.Empty;
			user.Phone = dbUser.PrimaryPhone ?? string.Empty;
			return user;
		}

		// Returns the current user, if one logged in
		public User GetCurrentUser()
		{
			return ToUser(UserManager.GetUserByName(SessionManager.GetDefaultSession().Credentials.UserName));
		}

		// Given a User ID, return the user
		public User GetUser(string userID)
		{
			if(string.IsNullOrEmpty(userID))
			{
				throw new ArgumentNullException ("userID");
			}

			return ToUser(UserManager.GetUserByID(userID));
		}
		
		// Given a team, return a list of users for that team
		public User[] GetUsers(string teamID)
		{
			if(string.IsNullOrEmpty(teamID))
			{
				throw new ArgumentException();
			}

			List<User> list = new List<User>();
			// Members missing from the local store are skipped. The call fails only when none are
			// found.
			foreach (string memberID in WorkspaceManager.GetWorkspaceByID(teamID)._Members)
			{
				try {
					list.Add(ToUser(UserManager.GetUserByID(memberID)));
				}
				catch (UserNotFoundException) {
					// not stored by the sync yet
				}
			}

			if (list.Count == 0)
			{
				throw new NoUsersException();
			}

			return list.ToArray();
		}

		// Modify calendar entry
		public CalComponentStatus ModifyCalendarItem(string workspaceid, string folderid, string oldObject, string newObject) {
			Evolution.CalComponent oldComp = new Evolution.CalComponent(oldObject);
			Evolution.CalComponent newComp = new Evolution.CalComponent(newObject);

			Session session = SessionManager.GetDefaultSession();

			RemoteWorkspaceInterface remoteWorkspace = session.Provider;

			uint opErrors = 0;
			// The provider takes the new component before the old one, the reverse of this
			// method's parameter order.
			Evolution.CalComponent newComponent = remoteWorkspace.ModifyCalendarItem(workspaceid, folderid, newComp, oldComp, ref opErrors);

			CalComponentStatus status = new CalComponentStatus();

			status.errorCode = opErrors;
			if(newComponent != null) {
				status.compStr = newComponent.GetAsString();
			}
			else {
				status.compStr = string.Empty;
			}

			return status;
		}


		public void LockFile (string filePath)
		{
			// Normalized so a trailing separator does not change the lookup.
			FolderManager.LockFile(NormalizePath(filePath));
		}
		
		public FileInfo[] QueryFiles (string workspaceID, string query)
		{
			if(string.IsNullOrEmpty(workspaceID))
			{
				throw new ArgumentNullException("workspaceID");
			}

			if(string.IsNullOrEmpty(query))
			{
				throw new ArgumentNullException("query");
			}

			List<FileInfo> list = FolderManager.QueryFilesByWorkspaceID(workspaceID, query) as List<FileInfo>;

			if(list == null)
			{
				throw new NoEntriesException();
			}

			if(list.Count == 0)
			{
				throw new NoEntriesException();
			}

			return list.ToArray();
		}


		// Given a valid file version id, the file is reverted to the version
		public void RevertFileVersionToCurrent(string fileVersionID)
		{
			if(string.IsNullOrEmpty(fileVersionID))
			{
				throw new ArgumentNullException("fileVersionID");
			}
			
			FolderManager.RevertFileVersion(fileVersionID);
		}

		// Shutdown the daemon
		public void Shutdown()
		{
			// Workers are signalled before the store closes. The shutdown signal is emitted before
			// running is cleared, so it goes out while the main loop is still iterating.
			Logger.Debug("Shutdown () called");


			BackgroundWorker bgw = BackgroundWorker.GetInstance();
			if(bgw != null)
			{
				bgw.Stop();
			}

			DownloadWorker dwk = DownloadWorker.GetInstance();
			if(dwk != null)
			{
				dwk.Stop();
			}

			// Close the store
			Store.Close();

			if (ShutdownEvent != null)
			{
				Logger.Debug("Telling the world we're shutting down");
				ShutdownEvent();
			}

			System.Threading.Thread.Sleep(32);

			MainClass.running = false;
		}

		// Notify that syncing needs to happen as soon as possible
		public void SyncNow()
		{
			Logger.Debug("SyncNow () called");

			BackgroundWorker bgw = BackgroundWorker.GetInstance();
			if(bgw != null)
			{
				bgw.Pulse();
			}
		}
		
		// Method to sync a single file, pulses the background worker
		public void SyncFileByPath(string filePath)
		{
			Logger.Debug("SyncFileByPath () called");

			BackgroundWorker bgw = BackgroundWorker.GetInstance();
			if(bgw != null)
			{
				bgw.Pulse();
			}
		}


		public void UnlockFile (string filePath)
		{
			FolderManager.UnlockFile(NormalizePath(filePath));
		}
	}
}
