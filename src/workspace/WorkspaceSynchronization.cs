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
		private DateTime lastSynchronization;
		private string localFilesPath;

		public WorkspaceSynchronization ()
		{
			lastSynchronization = DateTime.MinValue;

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
			bool somethingChanged = false;

			try {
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
								
			string localPath = cfile.LocalPath;
			StringBuilder localDir =
				new StringBuilder (localPath, 0,
				                   localPath.LastIndexOf (Path.DirectorySeparatorChar),
				                   localPath.Length);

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


					DBFileVersion dbFileVersionTemplate = new DBFileVersion ();
					dbFileVersionTemplate._WSID = version.WorkspaceID;
					dbFileVersionTemplate._ParentID = version.ParentID;
					dbFileVersionTemplate._VersionNumber = version.VersionNumber;
					dbFileVersionTemplate._PermaLink = version.PermaLink;

					var fileVersionList =
						store.DB.QueryByExample (dbFileVersionTemplate);

					if (fileVersionList == null || fileVersionList.Count == 0) {
						Logger.Debug ("Persisting new file version object");
						version._Present = 0;
						version._SyncID = syncEvent.ID;
						store.DB.Store (version);
					}
					else {
						Logger.Debug ("Updating an existing file version object");
						DBFileVersion dbFileVersion =
							fileVersionList[0] as DBFileVersion;
						dbFileVersion._PermaLink = version.PermaLink;
						dbFileVersion._SyncID = syncEvent.ID;
						store.DB.Store (dbFileVersion);
					}
				}
			} catch {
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

			if (somethingNew) {
				store.DB.Commit ();
			}
			Logger.Debug ("User synchronization finished");
		}

		public void Login()
		{
			Logger.Debug("WorkspaceSynchronization::Login - called");
			try {
				SessionManager.CheckAuthentication ();
			}
			catch {
			}
		}
	}
}
