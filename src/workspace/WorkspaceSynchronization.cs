/*
 * Runs one two-way synchronization between the local db4o store and the server behind the default
 * session. Synchronize first pushes pending local file changes and keeps the ids it uploaded. It
 * then walks the remote workspaces and recurses through folders and their files. Along the way it
 * adds what is new, updates changed files and deletes what the server no longer has. Users and
 * file versions follow. Every step records counts and error messages on one DBSyncEvent, so a
 * failing step is recorded instead of stopping the run. File contents are fetched by queuing
 * FileDownload objects with DownloadWorker, whose completion handler marks the record present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Db4objects.Db4o;
using Db4objects.Db4o.Query;
using Novell.IceDesktop;

namespace Novell.IceDesktop
{
	public class WorkspaceSynchronization
	{
		private Store store;
		/// <summary>
		/// End time of the last run that reached its final commit; DateTime.MinValue before the
		/// first.
		/// </summary>
		private DateTime lastSynchronization;
		private string localFilesPath;

		public WorkspaceSynchronization ()
		{
			lastSynchronization = DateTime.MinValue;

			// The files path is ConfigurationPath without trailing separators, then one separator,
			// then Utility.localFilesDirectory; a configuration path cfg/ and a directory name D
			// give cfg/D.
			store = Store.GetInstance ();
			// Creating the directory where to store the files.
			this.localFilesPath =
				String.Format (
					"{0}{1}{2}", store.ConfigurationPath.TrimEnd (Path.DirectorySeparatorChar),
					 Path.DirectorySeparatorChar.ToString(), Utility.localFilesDirectory);
			if (!Directory.Exists (localFilesPath)) {
				Directory.CreateDirectory (localFilesPath);
			}
		}

		/// <summary>
		/// Compares a user that already exists on the database with a remote user.
		/// </summary>
		private bool CompareUsers (DBUser dbUser, DBUser remoteUser)
		{
			// Copies each compared remote value that differs into dbUser and returns true if any
			// did; the caller stores dbUser. For an optional field the check runs only when at
			// least one side is non-empty. An empty remote value clears the local one to null, an
			// empty local value takes the remote one, and two different values take the remote
			// one. For example, a local first name Ann with an empty remote one gives null and
			// true, while two empty names change nothing.
			bool somethingChanged = false;

			try {
				// Usernames compare ignoring case, so a change of case alone is not a change; a
				// real change stores a DBUsernameChangeEvent carrying the old username.
				if (string.Compare(dbUser._Username, remoteUser._Username, true) != 0)
				{
					// username has been changed
					DBUsernameChangeEvent changeEvent = new DBUsernameChangeEvent(
						EventReason.ContentChanged,
						remoteUser.ID,
						Guid.NewGuid().ToString(),
						DateTime.Now,
						dbUser.Username
					);

					store.DB.Store(changeEvent);

					dbUser._Username = remoteUser._Username;
					somethingChanged = true;
				}

				if (!string.IsNullOrEmpty (dbUser._Firstname) || !string.IsNullOrEmpty (remoteUser._Firstname)) {
					if (string.IsNullOrEmpty (remoteUser._Firstname)) {
						Logger.Debug ("setting firstname to null");
						dbUser._Firstname = null;
						somethingChanged = true;
					} else if (string.IsNullOrEmpty (dbUser._Firstname)) {
						Logger.Debug ("firstname changed to: {0}",
						              remoteUser._Firstname);
						dbUser._Firstname = remoteUser._Firstname;
						somethingChanged = true;
					} else if (!dbUser._Firstname.Equals (remoteUser._Firstname)) {
						Logger.Debug ("firstname changed to: {0}",
						              remoteUser._Firstname);
						dbUser._Firstname = remoteUser._Firstname;
						somethingChanged = true;
					}
				}

				if (!string.IsNullOrEmpty (dbUser._Lastname) ||
						!string.IsNullOrEmpty (remoteUser._Lastname)) {
					if (string.IsNullOrEmpty (remoteUser._Lastname)) {
						dbUser._Lastname = null;
						somethingChanged = true;
					} else if (string.IsNullOrEmpty (dbUser._Lastname)) {
						Logger.Debug ("lastname changed to: {0}",
						              remoteUser._Lastname);
						dbUser._Lastname = remoteUser._Lastname;
						somethingChanged = true;
					} else if (!dbUser._Lastname.Equals (remoteUser._Lastname)) {
						Logger.Debug ("lastname changed to: {0}",
						              remoteUser._Lastname);
						dbUser._Lastname = remoteUser._Lastname;
						somethingChanged = true;
					}
				}
				if (!string.IsNullOrEmpty (dbUser._Fullname) ||
				           !string.IsNullOrEmpty (remoteUser._Fullname)) {
					if (string.IsNullOrEmpty (remoteUser._Fullname)) {
						dbUser._Fullname = null;
						somethingChanged = true;
					} else if (string.IsNullOrEmpty (dbUser._Fullname)) {
						dbUser._Fullname = remoteUser._Fullname;
						somethingChanged = true;
					} else if (!dbUser._Fullname.Equals (remoteUser._Fullname)) {
							Logger.Debug ("full name changed to: {0}", remoteUser.Fullname);
							dbUser._Fullname = remoteUser._Fullname;
							somethingChanged = true;
					}
				}
				// Email and phone also store change events: ContentRemoved with the old value,
				// ContentAdded with the new one, or ContentChanged with both. Email compares
				// case-sensitively. Each path that stores an event also sets somethingChanged, so
				// SynchronizeUsers commits it.
				if (!string.IsNullOrEmpty (dbUser.Email) || !string.IsNullOrEmpty (remoteUser.Email)) {					
					if (string.IsNullOrEmpty (remoteUser.Email)) {
						
						DBEmailChangeEvent changeEvent = new DBEmailChangeEvent(
							EventReason.ContentRemoved,
							remoteUser.ID,
							Guid.NewGuid().ToString(),
							DateTime.Now,
							dbUser.Email,
							null
						);

						store.DB.Store(changeEvent);

						dbUser._Email = null;
						somethingChanged = true;
					} else if (string.IsNullOrEmpty (dbUser.Email)) {
						DBEmailChangeEvent changeEvent = new DBEmailChangeEvent(
							EventReason.ContentAdded,
							remoteUser.ID,
							Guid.NewGuid().ToString(),
							DateTime.Now,
							null,
							remoteUser.Email
						);

						store.DB.Store(changeEvent);

						dbUser._Email = remoteUser.Email;
						somethingChanged = true;
					} else if (string.Compare (dbUser.Email, remoteUser.Email,
					                           false) != 0) {
						Logger.Debug ("email changed to: {0}", remoteUser.Email);

						// Email changed
						DBEmailChangeEvent changeEvent = new DBEmailChangeEvent(
							EventReason.ContentChanged,
							remoteUser.ID,
							Guid.NewGuid().ToString(),
							DateTime.Now,
							dbUser.Email,
							remoteUser.Email
						);

						store.DB.Store(changeEvent);


						dbUser._Email = remoteUser.Email;
						somethingChanged = true;
					}
				}
				if (!string.IsNullOrEmpty (dbUser._Phone) || !string.IsNullOrEmpty (remoteUser._Phone)) {
					if (string.IsNullOrEmpty (remoteUser._Phone)) {
						
						DBPhoneChangeEvent changeEvent = new DBPhoneChangeEvent(
							EventReason.ContentRemoved,
							remoteUser.ID,
							Guid.NewGuid().ToString(),
							DateTime.Now,
							dbUser.PrimaryPhone,
							null
						);
						
						store.DB.Store(changeEvent);

						dbUser._Phone = null;
						somethingChanged = true;
					} else if (string.IsNullOrEmpty (dbUser._Phone)) {
						DBPhoneChangeEvent changeEvent = new DBPhoneChangeEvent(
							EventReason.ContentAdded,
							remoteUser.ID,
							Guid.NewGuid().ToString(),
							DateTime.Now,
							null,
							remoteUser.PrimaryPhone
						);
						
						store.DB.Store(changeEvent);

						dbUser._Phone = remoteUser._Phone;
						somethingChanged = true;
					} else if (string.Compare (dbUser._Phone, remoteUser._Phone,
					                           false) != 0) {
						DBPhoneChangeEvent changeEvent = new DBPhoneChangeEvent(
							EventReason.ContentChanged,
							remoteUser.ID,
							Guid.NewGuid().ToString(),
							DateTime.Now,
							dbUser.PrimaryPhone,
							remoteUser.PrimaryPhone
						);
						
						store.DB.Store(changeEvent);

						Logger.Debug ("Phone changed to: {0}", remoteUser.PrimaryPhone);

						dbUser._Phone = remoteUser._Phone;
						somethingChanged = true;
					}
				}
				if (!string.IsNullOrEmpty (dbUser._RemotePicturePermaLink) || !string.IsNullOrEmpty (remoteUser._RemotePicturePermaLink)) {
					if (string.IsNullOrEmpty (remoteUser._RemotePicturePermaLink)) {
						dbUser._RemotePicturePermaLink = null;
						somethingChanged = true;
					} else if (string.IsNullOrEmpty (dbUser._RemotePicturePermaLink)) {
						dbUser._RemotePicturePermaLink = remoteUser._RemotePicturePermaLink;
						somethingChanged = true;
					} else if (!dbUser._RemotePicturePermaLink.Equals (remoteUser._RemotePicturePermaLink)) {
						dbUser._RemotePicturePermaLink = remoteUser._RemotePicturePermaLink;
						somethingChanged = true;
					}
					
				}
			}
			catch(Exception e) {
				Logger.Debug("CompareUsers - Exception");
				Logger.Debug(e.Message);
				Logger.Debug(e.StackTrace);
				// Rethrows with the original stack trace after logging.
				throw;
			}

			return somethingChanged;
		}

		/// <summary>
		/// Compares a workspace that already exists on the database with a remote workspace
		/// to see if something changed.
		/// </summary>
		private bool CompareWorkspaces (DBWorkspace dbWorkspace, DBWorkspace remoteWorkspace)
		{
			bool somethingChanged = false;

			return somethingChanged;
		}

		private void DeleteLocalFile (DBFile cfile, DBSyncEvent syncEvent)
		{
			Logger.Debug ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
			Logger.Debug ("Deleting file: {0}", cfile.Name);
			Logger.Debug ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
								
			// localDir is LocalPath up to its last directory separator, so with / as separator
			// a/b/report.odt gives a/b. That whole directory is deleted recursively, together with
			// anything else in it. LocalPath must contain a separator: with none, LastIndexOf
			// gives -1 and the StringBuilder constructor throws before the try.
			string localPath = cfile.LocalPath;
			StringBuilder localDir =
				new StringBuilder (localPath, 0,
				                   localPath.LastIndexOf (Path.DirectorySeparatorChar),
				                   localPath.Length);

			// A failed directory deletion is recorded on the sync event, and the store record is
			// still removed below.
			try {
				Directory.Delete (localDir.ToString (), true);

			} catch (Exception e) {
				string message = string.Format
					("Failed deleting directory: {0} and its contents",
					 localDir.ToString ());

				syncEvent._Messages.Add (message);
				syncEvent._Errors += 1;

				Logger.Error (message);
				Logger.Error (e.Message);
				Logger.Error (e.StackTrace);
			}




			// No commit here; Synchronize commits at the end of the run.
			store.DB.Delete (cfile);

			DBFileRemoteDeleteEvent remDeleteEvent =
				new DBFileRemoteDeleteEvent (EventReason.ContentRemoved,
				                             cfile,
				                             string.Format ("File deleted locally at: {0}",
				                                            DateTime.Now.ToString ()));

			store.DB.Store (remDeleteEvent);

			syncEvent._FilesDeleted += 1;
		}

		private void DeleteLocalFolder (DBFolder cfolder, DBSyncEvent syncEvent)
		{
			Logger.Debug ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
			Logger.Debug ("Deleting folder: {0}", cfolder.Name);
			Logger.Debug ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");

			Store store = Store.GetInstance ();
			// Removes only the folder record; its subfolders and files must go first, as
			// DeleteLocalContents does before each call.
			store.DB.Delete (cfolder);

			DBFolderRemoteDeleteEvent remDeleteEvent =
				new DBFolderRemoteDeleteEvent (EventReason.ContentRemoved,
				                               cfolder,
				                               string.Format ("Folder deleted locally at: {0}",
				                                              DateTime.Now.ToString ()));
			store.DB.Store (remDeleteEvent);

			syncEvent._FoldersDeleted += 1;
		}

		private void DeleteLocalWorkspace (DBWorkspace workspace, DBSyncEvent syncEvent)
		{
			Logger.Debug ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
			Logger.Debug ("Deleting workspace: {0}", workspace.Name);
			Logger.Debug ("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");

			Store store = Store.GetInstance ();
			// Likewise removes only the workspace record; Synchronize calls DeleteLocalContents
			// first.
			store.DB.Delete (workspace);

			DBWorkspaceRemoteDeleteEvent remDeleteEvent =
				new DBWorkspaceRemoteDeleteEvent (EventReason.ContentRemoved,
				                                  workspace,
				                                  string.Format ("Workspace deleted locally at: {0}",
				                                                 DateTime.Now.ToString ()));
			store.DB.Store (remDeleteEvent);

			syncEvent._WorkspacesDeleted += 1;
		}

		private void SynchronizeFileVersion (Session session, DBSyncEvent syncEvent, DBFile parentFile)
		{
			try 
			{
				// The provider's result must be a List<DBFileVersion>. Any other IList makes the
				// as-cast null, and the resulting NullReferenceException is recorded below as a
				// sync error.
				List<DBFileVersion> theVersionFiles = session.Provider.GetFileVersions (parentFile) as List<DBFileVersion>;
				foreach (DBFileVersion version in theVersionFiles) {
					Logger.Debug ("\t   Version: {0}", version.VersionNumber);
					Logger.Debug ("\t       URL: {0}", version.PermaLink);
					Logger.Debug ("\tCreated at: {0}", version.ModifiedTime);
					Logger.Debug ("\tCreated by: {0}", version.ModifierID);
					if (!string.IsNullOrEmpty (version.Comment)) {
						Logger.Debug ("\t   Comment: {0}", version.Comment);
					}

					Logger.Debug ("");


					// An existing version is matched on workspace id, parent id and version number
					// together.
					DBFileVersion dbFileVersionTemplate = new DBFileVersion ();
					dbFileVersionTemplate._WSID = version.WorkspaceID;
					dbFileVersionTemplate._ParentID = version.ParentID;
					dbFileVersionTemplate._VersionNumber = version.VersionNumber;

					var fileVersionList =
						store.DB.QueryByExample (dbFileVersionTemplate);

					if (fileVersionList == null || fileVersionList.Count == 0) {
						Logger.Debug ("Persisting new file version object");
						// A new version starts as NotPresent, which makes Synchronize queue its
						// download if it has a permalink.
						version._Present = (int) FileLocalState.NotPresent;
						version._SyncID = syncEvent.ID;
						store.DB.Store (version);
					}
					else {
						Logger.Debug ("Updating an existing file version object");
						DBFileVersion dbFileVersion =
							fileVersionList[0] as DBFileVersion;
						// A known version has only its permalink and sync id refreshed; its
						// _Present state is kept, so a version already downloaded is not fetched
						// again.
						dbFileVersion._PermaLink = version.PermaLink;
						dbFileVersion._SyncID = syncEvent.ID;
						store.DB.Store (dbFileVersion);
					}
				}
			} catch (NoFileVersionsException) {
			} catch (Exception e) {
				// NoFileVersionsException, caught just above, means the file has no versions and
				// is not counted; any other failure is.
				SyncError (syncEvent, string.Format ("Failed getting the versions of {0}", parentFile.Name), e);
			}
		}

		/// <summary>
		/// Method that synchronizes the user database and checks for changes
		/// on any user.
		/// </summary>
		private void SynchronizeUsers (Session session, DBSyncEvent syncEvent)
		{
			Logger.Debug ("User synchronization starting");
			bool somethingNew = false;
			
			// Int32.MaxValue is passed as the limit. A known user, found by example on its id, is
			// stored only when CompareUsers changed it; an unknown one is stored as received.
			List<DBUser> rUsers = session.Provider.GetUsers (Int32.MaxValue) as List<DBUser>;
			if (rUsers.Count > 0) {
				foreach (DBUser rUser in rUsers) {
					IObjectSet objSet = store.DB.QueryByExample (
						new DBUser (rUser.ID));

					if (objSet.Count > 0) {
						DBUser dbUser = objSet [0] as DBUser;

						if (CompareUsers (dbUser, rUser)) {
							Logger.Debug (
								"Information changed for user: {0} - updating",
								dbUser.Username);

							store.DB.Store (dbUser);
							syncEvent._UsersChanged += 1;
							somethingNew = true;
						}
					} else {
						Logger.Debug ("persisting new user: {0}",
						              rUser.Username);

						store.DB.Store (rUser);
						syncEvent._UsersAdded += 1;
						somethingNew = true;
					}
				}
			}

			// One commit covers every user and change event stored in the loop; with no changes
			// nothing is committed.
			if (somethingNew) {
				store.DB.Commit ();
			}
			Logger.Debug ("User synchronization finished");
		}

		public void Login()
		{
			Logger.Debug("WorkspaceSynchronization::Login - called");
			// Any exception from the authentication check is swallowed, so Login itself does not
			// throw from it.
			try {
				SessionManager.CheckAuthentication ();
			}
			catch {
			}
		}

		/// <summary>
		/// One synchronization run with the default session's server: local
		/// changes pushed, then workspaces, folders, files, users and file
		/// versions pulled, all counted in one DBSyncEvent.
		/// </summary>
		public void Synchronize ()
		{
			Session session;
			try {
				// Without an authenticated session the run returns before creating a sync event,
				// so nothing is recorded.
				session = SessionManager.GetDefaultSession ();
			} catch (NotAuthenticatedException) {
				Logger.Debug ("Synchronize - no authenticated session, nothing to do");
				return;
			}

			Logger.Debug ("Synchronization starting");

			DBSyncEvent syncEvent = new DBSyncEvent ();
			syncEvent._ID = Guid.NewGuid ().ToString ();
			syncEvent._CreationTime = DateTime.Now;
			// _Messages must exist before any SyncError call, which appends to it.
			syncEvent._Messages = new List<string> ();

			// Pushing comes before pulling. The returned ids let SynchronizeFiles tell a file just
			// uploaded from one changed on the server, so an upload is not downloaded back.
			List<string> pushedIDs = PushLocalChanges (session, syncEvent);

			IList<DBWorkspace> remoteWorkspaces = null;
			try {
				remoteWorkspaces = session.Provider.GetWorkspaces ();
			} catch (Exception e) {
				SyncError (syncEvent, "Failed getting the workspaces", e);
			}

			// When the workspace list could not be fetched, the whole pull of workspaces, folders
			// and files is skipped, deletions included, so that failure removes nothing locally.
			if (remoteWorkspaces != null) {
				List<string> remoteIDs = new List<string> ();
				foreach (DBWorkspace rWorkspace in remoteWorkspaces) {
					remoteIDs.Add (rWorkspace.ID);
					IObjectSet known = store.DB.QueryByExample (new DBWorkspace (rWorkspace.ID));
					if (known.Count == 0) {
						store.DB.Store (rWorkspace);
						store.DB.Store (new DBWorkspaceRemoteCreateEvent (EventReason.ContentAdded, rWorkspace,
							string.Format ("Workspace created locally at: {0}", DateTime.Now)));
						syncEvent._WorkspacesAdded += 1;
					} else if (CompareWorkspaces (known [0] as DBWorkspace, rWorkspace)) {
						store.DB.Store (known [0]);
						syncEvent._WorkspacesChanged += 1;
					}

					// Recursion starts with the workspace id as the parent id, so top-level
					// folders and files are those whose parent id is the workspace id.
					SynchronizeFolder (session, syncEvent, rWorkspace.ID, rWorkspace.ID, pushedIDs);
				}

				// Workspaces stored locally but missing from the server list are deleted along
				// with all their contents, contents first.
				foreach (DBWorkspace workspace in store.DB.Query<DBWorkspace> ()) {
					if (!remoteIDs.Contains (workspace.ID)) {
						DeleteLocalContents (workspace.ID, workspace.ID, syncEvent);
						DeleteLocalWorkspace (workspace, syncEvent);
					}
				}
			}

			try {
				SynchronizeUsers (session, syncEvent);
			} catch (Exception e) {
				SyncError (syncEvent, "Failed synchronizing the users", e);
			}

			// Versions are checked for every stored file, including files added earlier in this
			// run.
			foreach (DBFile file in store.DB.Query<DBFile> ()) {
				SynchronizeFileVersion (session, syncEvent, file);
			}
			// Each version found with a blank template that is not present and has a permalink is
			// downloaded. Its permalink serves as the remote path, whereas files use the prefixed
			// relative path.
			foreach (DBFileVersion version in store.DB.QueryByExample (new DBFileVersion ())) {
				if (version._Present != (int) FileLocalState.Present && !string.IsNullOrEmpty (version.PermaLink)) {
					Download (version, new FileDownload (version.PermaLink, version.LocalPath));
				}
			}

			syncEvent._SyncEnded = DateTime.Now;
			store.DB.Store (syncEvent);
			// One commit covers everything pulled in this run and the sync event itself.
			store.DB.Commit ();
			lastSynchronization = syncEvent._SyncEnded;

			Logger.Debug ("Synchronization finished with {0} errors", syncEvent._Errors);
		}

		private void SyncError (DBSyncEvent syncEvent, string message, Exception e)
		{
			// Appends the exception's message, as in Failed getting the workspaces: timeout, and
			// counts one error.
			message = string.Format ("{0}: {1}", message, e.Message);
			syncEvent._Messages.Add (message);
			syncEvent._Errors += 1;
			Logger.Error (message);
		}

		private static bool IsPending (DBFile file)
		{
			// Pending means a local change not yet pushed. The pull leaves pending files alone, so
			// local edits are neither overwritten nor removed.
			return file._UpdateStatus == (int) UpdateStatusType.Created ||
				file._UpdateStatus == (int) UpdateStatusType.Updated ||
				file._UpdateStatus == (int) UpdateStatusType.Deleted;
		}

		// hands a download to the DownloadWorker; when it completes the
		// object is marked present
		private void Download (DBObject dbObject, FileDownload download)
		{
			// The handler is attached before the download is queued, so a completion signalled
			// during Add is not missed. dbObject must be a DBFile or a DBFileVersion; any other
			// type gives a null reference in the else branch.
			download.Completed += delegate (FileDownload done) {
				DBFile file = dbObject as DBFile;
				if (file != null) {
					// A file's write time is set to the server's modification time and its size is
					// read from disk before it is marked present; each completion commits on its
					// own.
					File.SetLastWriteTime (done.LocalPath, file.ModifiedTime);
					file._Size = (ulong) new System.IO.FileInfo (done.LocalPath).Length;
					file._Present = (int) FileLocalState.Present;
				} else {
					(dbObject as DBFileVersion)._Present = (int) FileLocalState.Present;
				}
				store.DB.Store (dbObject);
				store.DB.Commit ();
			};
			DownloadWorker.GetInstance ().Add (dbObject, download);
		}

		/// <summary>
		/// Uploads the files created or changed locally, removes on the server
		/// the ones deleted locally and takes the server's lock on the ones
		/// locked locally. Returns the ids of the files pushed.
		/// </summary>
		private List<string> PushLocalChanges (Session session, DBSyncEvent syncEvent)
		{
			List<string> pushedIDs = new List<string> ();

			foreach (DBFile file in store.DB.Query<DBFile> ()) {
				try {
					// A created or updated file is uploaded to its workspace-prefixed relative
					// path, reset to None and remembered as pushed. A deleted file is removed on
					// the server and then from the store.
					if (file._UpdateStatus == (int) UpdateStatusType.Created ||
					    file._UpdateStatus == (int) UpdateStatusType.Updated) {
						DBWorkspace workspace = WorkspaceManager.GetWorkspaceByID (file.WorkspaceID);
						session.Provider.UploadFile (file, new FileDownload (
							Utility.BuildPrefixedRelativePath (workspace, file), file.LocalPath));
						file._UpdateStatus = (int) UpdateStatusType.None;
						store.DB.Store (file);
						pushedIDs.Add (file.ID);
						syncEvent._FilesPushed += 1;
					} else if (file._UpdateStatus == (int) UpdateStatusType.Deleted) {
						DBWorkspace workspace = WorkspaceManager.GetWorkspaceByID (file.WorkspaceID);
						session.Provider.DeleteFile (file, Utility.BuildPrefixedRelativePath (workspace, file));
						store.DB.Delete (file);
						syncEvent._FilesPushed += 1;
					}

					// A server lock is taken once: only when the file is locally Locked or
					// Relocked, holds no token yet and has a permalink. The returned token is
					// stored on the file.
					if ((file._Locked == (int) Locked.Locked || file._Locked == (int) Locked.Relocked) &&
					    string.IsNullOrEmpty (file._LockToken) && !string.IsNullOrEmpty (file.PermaLink)) {
						file._LockToken = session.Provider.LockFile (session, file);
						store.DB.Store (file);
					}
				} catch (Exception e) {
					// A failure is recorded and the loop moves on. A file whose upload or delete
					// failed keeps its status, so the pull skips it and the next run tries again.
					SyncError (syncEvent, string.Format ("Failed pushing file {0}", file.Name), e);
				}
			}

			// One commit covers all pushed changes, before any remote data is pulled.
			store.DB.Commit ();
			return pushedIDs;
		}

		/// <summary>
		/// Pulls the folders and files directly inside parentid, then each
		/// folder's, recursively.
		/// </summary>
		private void SynchronizeFolder (Session session, DBSyncEvent syncEvent, string wsid, string parentid,
		                                List<string> pushedIDs)
		{
			IList<DBFolder> remoteFolders;
			try {
				// If the folder list cannot be fetched, this subtree is left as it is: no
				// additions, deletions or file sync below parentid.
				remoteFolders = session.Provider.GetFolders (wsid, parentid, Int32.MaxValue);
			} catch (Exception e) {
				SyncError (syncEvent, string.Format ("Failed getting the folders of {0}", parentid), e);
				return;
			}

			List<string> remoteIDs = new List<string> ();
			foreach (DBFolder rFolder in remoteFolders) {
				remoteIDs.Add (rFolder.ID);
				DBFolder template = new DBFolder ();
				template._ID = rFolder.ID;
				// A folder already stored is matched by id only and is not updated from the server
				// copy.
				if (store.DB.QueryByExample (template).Count == 0) {
					store.DB.Store (rFolder);
					store.DB.Store (new DBFolderRemoteCreateEvent (EventReason.ContentAdded, rFolder,
						string.Format ("Folder created locally at: {0}", DateTime.Now)));
					syncEvent._FoldersAdded += 1;
				}
			}

			// Local folders under this parent that the server no longer lists are deleted along
			// with their contents.
			foreach (DBFolder folder in LocalChildren<DBFolder> (wsid, parentid)) {
				if (!remoteIDs.Contains (folder.ID)) {
					DeleteLocalContents (wsid, folder.ID, syncEvent);
					DeleteLocalFolder (folder, syncEvent);
				}
			}

			// Files at this level are synchronized before descending, and then each remote folder
			// is walked the same way.
			SynchronizeFiles (session, syncEvent, wsid, parentid, pushedIDs);

			foreach (DBFolder rFolder in remoteFolders) {
				SynchronizeFolder (session, syncEvent, wsid, rFolder.ID, pushedIDs);
			}
		}

		private void SynchronizeFiles (Session session, DBSyncEvent syncEvent, string wsid, string parentid,
		                               List<string> pushedIDs)
		{
			IList<DBFile> remoteFiles;
			try {
				remoteFiles = session.Provider.GetFiles (wsid, parentid, Int32.MaxValue);
			} catch (NoFileEntriesException) {
				// No file entries counts as an empty list, so every non-pending local file under
				// this parent is deleted below; other failures return before any deletion.
				remoteFiles = new List<DBFile> ();
			} catch (Exception e) {
				SyncError (syncEvent, string.Format ("Failed getting the files of {0}", parentid), e);
				return;
			}

			// wsid must name a stored workspace; Synchronize stores each new remote workspace
			// before walking it.
			DBWorkspace workspace = WorkspaceManager.GetWorkspaceByID (wsid);
			List<DBFile> localFiles = LocalChildren<DBFile> (wsid, parentid);

			foreach (DBFile rFile in remoteFiles) {
				if (string.IsNullOrEmpty (rFile._RemoteFilename)) {
					rFile._RemoteFilename = rFile.Name;
				}

				// known by its id, or by its name when it was created here
				DBFile local = localFiles.Find (delegate (DBFile f) { return f.ID == rFile.ID; });
				if (local == null) {
					// A name match finds a file created locally whose record does not yet carry
					// the server id; that id is adopted below.
					local = localFiles.Find (delegate (DBFile f) { return f.Name == rFile.Name; });
				}

				if (local == null) {
					// A new file gets a fresh local id, is stored, is counted as added and pulled,
					// and is queued for download.
					rFile._LocalID = Guid.NewGuid ().ToString ();
					store.DB.Store (rFile);
					store.DB.Store (new DBFileRemoteCreateEvent (EventReason.ContentAdded, rFile,
						string.Format ("File created locally at: {0}", DateTime.Now)));
					syncEvent._FilesAdded += 1;
					syncEvent._FilesPulled += 1;
					Download (rFile, new FileDownload (Utility.BuildPrefixedRelativePath (workspace, rFile),
						rFile.LocalPath));
					continue;
				}

				// Removing each match leaves in localFiles only the files the server no longer
				// has.
				localFiles.Remove (local);
				if (IsPending (local)) {
					continue;
				}

				// a server that gives no size (Teaming) leaves the local file's
				bool changed = (local.ModifiedTime != rFile.ModifiedTime) ||
					(rFile.Size != 0 && local.Size != rFile.Size);
				// changed compares stored values before they are overwritten below. With equal
				// times, a local size of 2048 against a server size of 0 is no change, while 2048
				// against 4096 is. pushed marks a file uploaded earlier in this run.
				bool pushed = pushedIDs.Contains (local.ID);
				// Server id, remote name, permalink, time and modifier are copied even when
				// nothing changed; a zero server size keeps the local size.
				local._ID = rFile.ID;
				local._RemoteFilename = rFile._RemoteFilename;
				local._PermaLink = rFile.PermaLink;
				local._ModifiedTime = rFile.ModifiedTime;
				local._ModifierID = rFile._ModifierID;
				if (rFile.Size != 0) {
					local._Size = rFile.Size;
				}
				store.DB.Store (local);

				// A pushed file is never downloaded back, even when its time changed.
				if (pushed) {
					// the server holds what was just uploaded
					if (File.Exists (local.LocalPath)) {
						File.SetLastWriteTime (local.LocalPath, local.ModifiedTime);
					}
				} else if (changed) {
					syncEvent._FilesChanged += 1;
					syncEvent._FilesPulled += 1;
					Download (local, new FileDownload (Utility.BuildPrefixedRelativePath (workspace, local),
						local.LocalPath));
				}
			}

			// what is left is gone from the server
			foreach (DBFile file in localFiles) {
				// A leftover file is deleted from disk and store unless it holds a pending local
				// change.
				if (!IsPending (file)) {
					DeleteLocalFile (file, syncEvent);
				}
			}
		}

		/// <summary>
		/// Returns the stored objects of type T whose _WSID and _ParentID equal the given ids.
		/// Copying them into a list lets callers delete records or remove items while iterating.
		/// </summary>
		private List<T> LocalChildren<T> (string wsid, string parentid)
		{
			IQuery query = store.DB.Query ();
			query.Constrain (typeof (T));
			query.Descend ("_WSID").Constrain (wsid).Equal ().And (
				query.Descend ("_ParentID").Constrain (parentid).Equal ());
			List<T> children = new List<T> ();
			foreach (T child in query.Execute ()) {
				children.Add (child);
			}
			return children;
		}

		// deletes what the store holds inside a folder or workspace gone from the server
		private void DeleteLocalContents (string wsid, string parentid, DBSyncEvent syncEvent)
		{
			// Depth-first: each subfolder's contents go before the subfolder itself, then this
			// level's files. Unlike in SynchronizeFiles, pending files are deleted too.
			foreach (DBFolder folder in LocalChildren<DBFolder> (wsid, parentid)) {
				DeleteLocalContents (wsid, folder.ID, syncEvent);
				DeleteLocalFolder (folder, syncEvent);
			}
			foreach (DBFile file in LocalChildren<DBFile> (wsid, parentid)) {
				DeleteLocalFile (file, syncEvent);
			}
		}
	}
}
