/*
 * Maps slash-separated paths such as /ws/docs/a.txt onto DBFolder and DBFile records in a db4o
 * object store, and turns those records into FileInfo, LockInfo and FileVersion results. The
 * path-based methods split the path and look up the workspace by its first section. They then walk
 * the remaining sections with QueryObjectByName, where each found object's ID becomes the parent
 * ID for the next section. Changes are written with Store and made durable with Commit on the
 * shared store instance; local deletes and updates store an event object in that same commit.
 * Deleted files stay in the store with status Deleted, and many file lookups skip them.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Db4objects.Db4o.Query;

namespace Novell.IceDesktop
{
	public class FolderManager
	{
		internal static int YearAdj = 1600;

		/// <summary>
		/// True when a DBFile that is not Deleted has exactly this _Name under parentid in
		/// workspace wsid. Only _Name is compared, so a file whose _RemoteFilename alone equals
		/// filename does not count.
		/// </summary>
		private static bool CheckIfFileExists(string wsid, string parentid, string filename)
		{
			bool retVal = false;

			Store store = Store.GetInstance();
			IQuery query = store.DB.Query();
			query.Constrain(typeof(DBFile));
			// All constraints are joined with And, and Not on the status constraint excludes only
			// the Deleted value, so Created and Updated records both match.
			query.Descend("_ParentID").Constrain(parentid).Equal().And(
				query.Descend("_WSID").Constrain(wsid).Equal()).And(
				query.Descend("_Name").Constrain(filename).Equal()).And(
				query.Descend("_UpdateStatus").Constrain((int)UpdateStatusType.Deleted).Not());

			Db4objects.Db4o.IObjectSet result = query.Execute();
			if ((result != null) && (result.Count > 0))
			{
				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Builds a file FileInfo from a stored record with a null Path, which callers fill in
		/// themselves; the Unix-second times, size and mime type come from the record.
		/// </summary>
		private static FileInfo DBFileToFileInfo(DBFile dbFile)
		{
			FileInfo fileInfo = new FileInfo(
				dbFile.ID,
				dbFile.Name,
				null,
				dbFile.LocalPath,
				FileInfoType.File);

			// A non-empty _RemoteFilename takes precedence as the display name, and the mime type
			// below is derived from that display name.
			if (!string.IsNullOrEmpty(dbFile.RemoteFilename))
			{
				fileInfo.DisplayName = dbFile.RemoteFilename;
			}

			fileInfo.CreationTime = Utility.SecondsSinceUnixEpoch(dbFile.CreationTime);
			fileInfo.LastModifiedTime = Utility.SecondsSinceUnixEpoch(dbFile.ModifiedTime);
			fileInfo.LastAccessTime = 0;
			fileInfo.AccessMask = 27;

			// The mime type comes from the text after the last dot: report.final.pdf splits into
			// three sections and gives pdf, while a name with no dot leaves MimeType unset.
			string[] sections = fileInfo.DisplayName.Split('.');
			if (sections.Length > 1)
			{
				fileInfo.MimeType = MimeType.GetMimeType(sections[sections.Length - 1]);
			}

			fileInfo.Size = dbFile.Size;
			fileInfo.Hidden = false;

			return fileInfo;
		}

		/// <summary>
		/// Uses the same match as CheckIfFileExists but returns the first matching record, or null
		/// when there is none.
		/// </summary>
		private static DBFile GetFileByName(string wsid, string parentid, string filename)
		{
			DBFile file = null;

			Store store = Store.GetInstance();
			IQuery query = store.DB.Query();
			query.Constrain(typeof(DBFile));
			query.Descend("_ParentID").Constrain(parentid).Equal().And(
				query.Descend("_WSID").Constrain(wsid).Equal()).And(
				query.Descend("_Name").Constrain(filename).Equal()).And(
				query.Descend("_UpdateStatus").Constrain((int)UpdateStatusType.Deleted).Not());

			Db4objects.Db4o.IObjectSet result = query.Execute();
			if ((result != null) && (result.Count > 0))
			{
				file = result[0] as DBFile;
			}

			return file;
		}

		/// <summary>
		/// Resolves one path section under parentid by trying, in order, a DBFolder by _Name, a
		/// non-deleted DBFile by _RemoteFilename, then a non-deleted DBFile by _Name. Each step
		/// accepts exactly one match, so two or more matches fall through to the next step. Null is
		/// returned when no step yields a single object. The folder step has no status filter.
		/// </summary>
		private static DBObject QueryObjectByName(
			string workspaceid,
			string parentid,
			string component)
		{
			/* Check if this is a folder */
			IQuery query = Store.GetInstance().DB.Query();
			query.Constrain(typeof(DBFolder));
			query.Descend("_ParentID").Constrain(parentid).Equal().And(
				query.Descend("_WSID").Constrain(workspaceid).Equal()).And(
				query.Descend("_Name").Constrain(component).Equal());

			Db4objects.Db4o.IObjectSet folders = query.Execute();
			if ((folders != null) && (folders.Count == 1))
			{
				return folders[0] as DBFolder;
			}

			/* Check if this is a file name */
			query = Store.GetInstance().DB.Query();
			query.Constrain(typeof(DBFile));
			query.Descend("_ParentID").Constrain(parentid).Equal().And(
				query.Descend("_WSID").Constrain(workspaceid).Equal()).And(
				query.Descend("_RemoteFilename").Constrain(component).Equal()).And(
				query.Descend("_UpdateStatus").Constrain((int)UpdateStatusType.Deleted).Not());

			Db4objects.Db4o.IObjectSet files = query.Execute();
			if ((files != null) && (files.Count == 1))
			{
				return files[0] as DBFile;
			}

			/* Check once more if this is a file name */
			query = Store.GetInstance().DB.Query();
			query.Constrain(typeof(DBFile));
			query.Descend("_ParentID").Constrain(parentid).Equal().And(
				query.Descend("_WSID").Constrain(workspaceid).Equal()).And(
				query.Descend("_Name").Constrain(component).Equal()).And(
				query.Descend("_UpdateStatus").Constrain((int)UpdateStatusType.Deleted).Not());

			files = query.Execute();
			if ((files != null) && (files.Count == 1))
			{
				return files[0] as DBFile;
			}

			return null;
		}

		/// <summary>
		/// Registers a new, empty file named fileName inside the folder at directoryPath and
		/// returns its FileInfo. The record is committed with status Created and size 0.
		/// </summary>
		public static FileInfo CreateLocalFile(string directoryPath,
			string fileName)
		{
			Logger.Debug("CreateLocalFile - called");
			Logger.Debug("\t    Path: {0}", directoryPath);
			Logger.Debug("\tFilename: {0}", fileName);

			if (string.IsNullOrEmpty(directoryPath))
			{
				throw new ArgumentNullException("directoryPath");
			}

			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName");
			}

			FileInfo createdFileInfo = new FileInfo();

			try
			{
				/* Get the ice path */
				Store store = Store.GetInstance();
				// Per-file directories live under the configuration path joined with
				// Utility.localFilesDirectory. Trailing separators are trimmed first so the join
				// gives exactly one separator, and the directory is created on first use.
				string iceStorePath = store.ConfigurationPath.TrimEnd(Path.DirectorySeparatorChar);
				string localFilePath = string.Format("{0}{1}{2}",
					iceStorePath, Path.DirectorySeparatorChar, Utility.localFilesDirectory);

				if (!Directory.Exists(localFilePath))
				{
					Directory.CreateDirectory(localFilePath);
				}

				/* Separate and validate the sections of the path */
				string[] sections = directoryPath.Trim('/').Split('/');
				if (sections.Length == 0)
				{
					throw new FolderNotFoundException(directoryPath);
				}

				// A single section such as /ws names a workspace root, and files may only be
				// created in a folder below it, such as /ws/docs.
				if (sections.Length == 1)
				{
					throw new ApplicationException("Access Denied");
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				Logger.Debug("Workspace Name: {0}", workspace.Name);

				DBObject component = null;
				// For /ws/docs/reports the loop resolves docs and then reports, leaving parentID
				// as the ID of reports. Any section that does not resolve throws
				// PathNotFoundException.
				for (int i = 1; i < sections.Length; i++)
				{
					component = QueryObjectByName(
						workspace.ID, parentID, sections[i]);
					if (component == null)
					{
						throw new PathNotFoundException(directoryPath);
					}
					parentID = component.ID;
				}

				/* Check if an object already exists with that name */
				if (CheckIfFileExists(workspace.ID, parentID, fileName))
				{
					throw new FileExistsException(fileName);
				}

				/* Create the local file */
				string localID = Guid.NewGuid().ToString();
				string newLocalFilePath = string.Format("{0}{1}{2}",
					localFilePath, Path.DirectorySeparatorChar, localID);
				System.IO.Directory.CreateDirectory(newLocalFilePath);

				/* Create the file object */
				DBFile file = new DBFile();
				file._Name = fileName;
				file._RemoteFilename = fileName;
				file._LocalID = localID;
				file._ID = file._LocalID;
				file._WSID = workspace.ID;
				file._ParentID = parentID;
				file._Size = 0;
				file._CreationTime = DateTime.Now;
				file._CreatorID = Utility.GetCurrentUserID();
				file._ModifiedTime = file._CreationTime;
				// Because the status is Created, the next UpdateLocalFile call marks the file
				// Updated and raises an event even if its size and time are unchanged.
				file._UpdateStatus = (int)UpdateStatusType.Created;

				/* Return the FileInfo */
				createdFileInfo = DBFileToFileInfo(file);
				createdFileInfo.Path = directoryPath;

				/* Store the file object */
				store.DB.Store(file);
				store.DB.Commit();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			return createdFileInfo;
		}

		/// <summary>
		/// Deletes the file at filePath: removes its local content and keeps the record with status
		/// Deleted. A DBFileLocalDeleteEvent is recorded, and the status change and the event are
		/// committed together.
		/// </summary>
		public static void DeleteLocalFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			string fileName = System.IO.Path.GetFileName(filePath);
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("ArgumentException: file name not found");
			}

			// For /ws/docs/a.txt, the name a.txt is found at index 9, which gives the directory
			// /ws/docs/. An index of 0 means there is no directory part, as in a.txt alone.
			int index = filePath.LastIndexOf(fileName);
			if (index <= 0)
			{
				throw new ArgumentException("ArgumentException: directory path not found");
			}

			string directoryPath = filePath.Substring(0, index);

			try
			{
				Store store = Store.GetInstance();

				string[] sections = directoryPath.Trim('/').Split('/');
				if (sections.Length == 0)
				{
					throw new PathNotFoundException(directoryPath);
				}

				if (sections.Length == 1)
				{
					throw new ApplicationException("Access Denied");
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				/* This is a file, we need to traverse the path to
				 * find the parent folder.
				 */
				DBObject component = null;
				for (int i = 1; i < sections.Length; i++)
				{
					component = QueryObjectByName(workspace.ID, parentID, sections[i]);
					if (component == null)
					{
						throw new PathNotFoundException(directoryPath);
					}
					parentID = component.ID;
				}

				/* Find the file object in the object store */
				DBFile file = GetFileByName(workspace.ID, parentID, fileName);
				if (file == null)
				{
					throw new FileNotFoundException(fileName);
				}

				/* Delete the file */
				System.IO.File.Delete(file.LocalPath);

				/* Update the status */
				file._UpdateStatus = (int)UpdateStatusType.Deleted;

				store.DB.Store(file);

				/* Fire the event */

				DBFileLocalDeleteEvent event_obj = new DBFileLocalDeleteEvent(
					EventReason.ContentRemoved,
					file,
					null);

				store.DB.Store(event_obj);
				store.DB.Commit();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}
		}

		/// <summary>
		/// Finds a DBFile by query-by-example with an exemplar whose _ID is fileid and returns the
		/// first match. Deleted records are not excluded here. No match throws
		/// FileNotFoundException.
		/// </summary>
		public static DBFile GetFileByID(string fileid)
		{
			if (string.IsNullOrEmpty(fileid))
			{
				throw new ArgumentNullException("fileid");
			}

			/* Create a file exemplar so we can retrieve the file based on its id */
			DBFile exemplar = new DBFile();
			exemplar._ID = fileid;
			DBFile file = null;

			try
			{
				Db4objects.Db4o.IObjectSet result = Store.GetInstance().DB.QueryByExample(exemplar);
				if ((result == null) || (result.Count == 0))
				{
					throw new FileNotFoundException(fileid);
				}

				file = result[0] as DBFile;
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				throw e;
			}

			return file;
		}

		/// <summary>
		/// Builds a FileInfo for a file ID whose Path is BuildPrefixedRelativePath, then the
		/// platform directory separator, then the file name. Unlike DBFileToFileInfo, it sets no
		/// size, mime type or display name.
		/// </summary>
		public static FileInfo GetFileInfoByID(string fileid)
		{
			if (string.IsNullOrEmpty(fileid))
			{
				throw new ArgumentNullException("fileid");
			}

			/* Create a file exemplar so we can retrieve the file based on its id */
			DBFile exemplar = new DBFile();
			exemplar._ID = fileid;
			FileInfo retvalue = new FileInfo();

			try
			{
				Db4objects.Db4o.IObjectSet result = Store.GetInstance().DB.QueryByExample(exemplar);
				if ((result == null) || (result.Count == 0))
				{
					throw new FileNotFoundException(fileid);
				}

				DBFile file = result[0] as DBFile;
				DBWorkspace workspace = WorkspaceManager.GetWorkspaceByID(file.WorkspaceID);

				retvalue = new FileInfo(
					file.ID,
					file.Name, 
					string.Format("{0}{1}{2}",
						Utility.BuildPrefixedRelativePath(workspace, file), 
						System.IO.Path.DirectorySeparatorChar,
						file.Name),
					file.LocalPath,
					FileInfoType.File);

				retvalue.AccessMask
					= (EffectiveRights.Read
					   | EffectiveRights.Write
					   | EffectiveRights.Setattr);

				retvalue.CreationTime = Utility.SecondsSinceUnixEpoch(file.CreationTime);
				retvalue.LastModifiedTime = Utility.SecondsSinceUnixEpoch(file.ModifiedTime);
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			return retvalue;
		}

		/// <summary>
		/// Resolves objectPath to a FileInfo for a workspace (one section), a folder or a file. For
		/// a file, it also brings the stored size and modified time in line with the local copy
		/// when they differ.
		/// </summary>
		public static FileInfo GetFileInfoByPath(string objectPath)
		{
			if (string.IsNullOrEmpty(objectPath))
			{
				throw new System.ArgumentNullException("objectPath");
			}

			FileInfo fileInfo = new FileInfo();
			DBObject component = null;

			try
			{
				string[] sections = objectPath.Trim('/').Split('/');
				if (sections.Length == 0)
				{
					throw new WorkspaceNotFoundException();
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				// A one-section path such as /ws describes the workspace itself, and its modified
				// time is reported as its creation time.
				if (sections.Length == 1)
				{
					fileInfo = new FileInfo(
						workspace.ID,
						workspace.Name,
						workspace.Name,
						null,
						FileInfoType.Workspace);

					fileInfo.AccessMask
							= (EffectiveRights.Read
							   | EffectiveRights.Write
							   | EffectiveRights.Setattr);

					fileInfo.CreationTime
						= Utility.SecondsSinceUnixEpoch(workspace.CreationTime);
					fileInfo.LastModifiedTime = fileInfo.CreationTime;
				}
				else
				{
					for (int i = 1; i < sections.Length; i++)
					{
						component = QueryObjectByName(
							workspace.ID, parentID, sections[i]);
						if (component == null)
						{
							throw new PathNotFoundException(objectPath);
						}

						parentID = component.ID;
					}

					// The last resolved component decides the kind of entry: a DBFile becomes a
					// file entry, and anything else is read as a DBFolder.
					if (component is DBFile)
					{
						DBFile file = component as DBFile;

						fileInfo = DBFileToFileInfo(file);

						/* Validate the file size and last modified time */
						DateTime lastModTime = System.IO.File.GetLastWriteTimeUtc(file.LocalPath);
						if (!lastModTime.Equals(file.ModifiedTime))
						{
							try
							{
								file._ModifiedTime = lastModTime;
								FileStream fs = System.IO.File.OpenRead(file.LocalPath);
								file._Size = (ulong)fs.Length;
								fs.Close();

								Store store = Store.GetInstance();
								store.DB.Store(file);
								store.DB.Commit();

								fileInfo.LastModifiedTime
									= Utility.SecondsSinceUnixEpoch(lastModTime);
								fileInfo.Size = file._Size;
							}
							catch {}
						}

						fileInfo.Path = objectPath;
					}
					else
					{
						fileInfo = new FileInfo(
							component.ID,
							component.Name,
							objectPath,
							string.Empty,
							FileInfoType.Folder);

						DBFolder folder = component as DBFolder;
						fileInfo.AccessMask
								= (EffectiveRights.Read
								   | EffectiveRights.Write
								   | EffectiveRights.Setattr);

						fileInfo.CreationTime
							= Utility.SecondsSinceUnixEpoch(folder.CreationTime);
						fileInfo.LastModifiedTime
							= Utility.SecondsSinceUnixEpoch(folder.ModifiedTime);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				/* An unknown workspace is a path that does not exist, below */
				if (!(e is WorkspaceNotFoundException))
				{
					throw e;
				}
			}

			/* Check if the path does not exist */
			if (fileInfo.ID == null)
			{
				throw new PathNotFoundException(objectPath);
			}

			return fileInfo;
		}

		/// <summary>
		/// Reports the lock state of a file path: None and Unlocked both read as not locked, and
		/// every other state reads as Locked with its owner and timeout. A path with fewer than two
		/// sections, an unresolved section, or a folder as its last component throws
		/// FileNotFoundException.
		/// </summary>
		public static LockInfo GetFileLockInformation(string filePath)
		{
			Logger.Debug("GetFileLockInformation - called");

			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			LockInfo lockInfo = new LockInfo();
			lockInfo.Owner = string.Empty;
			bool lockInfoFound = false;

			try
			{
				DBObject component = null;

				string[] sections = filePath.Trim('/').Split('/');
				if (sections.Length < 2)
				{
					throw new FileNotFoundException(filePath);
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				for (int i = 1; i < sections.Length; i++)
				{
					component = QueryObjectByName(
						workspace.ID, parentID, sections[i]);
					if (component == null)
					{
						throw new FileNotFoundException(filePath);
					}
					parentID = component.ID;
				}

				if (component is DBFile)
				{
					DBFile file = component as DBFile;
					Logger.Debug("Lock information for file: {0}", filePath);

					lockInfoFound = true;
					if ((file._Locked == (int)Locked.None) ||
						(file._Locked == (int)Locked.Unlocked))
					{
						lockInfo.Locked = (int)Locked.None;
						Logger.Debug("\tNot locked");
					}
					else
					{
						lockInfo.Locked = (int)Locked.Locked;
						if (!string.IsNullOrEmpty(file._LockOwner))
						{
							lockInfo.Owner = file._LockOwner;
						}
						// The lock timeout is returned as Unix seconds.
						lockInfo.LockTimeout = Utility.SecondsSinceUnixEpoch(file._LockTimeout);
						Logger.Debug("\tLocked");
						Logger.Debug("\tOwner: {0}", lockInfo.Owner);
						Logger.Debug("\tLock timeout: {0}", file._LockTimeout);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			if (!lockInfoFound)
			{
				throw new FileNotFoundException(filePath);
			}

			return lockInfo;
		}

		/// <summary>
		/// Uses the same query-by-example lookup as GetFileByID, but for DBFolder; no match throws
		/// FolderNotFoundException.
		/// </summary>
		public static DBFolder GetFolderByID(string folderid)
		{
			if (string.IsNullOrEmpty(folderid))
			{
				throw new System.ArgumentNullException("folderid");
			}

			/* Create a folder exemplar so we can retrieve the folder based on its id */
			DBFolder exemplar = new DBFolder();
			exemplar._ID = folderid;
			DBFolder retvalue = null;

			try
			{
				Db4objects.Db4o.IObjectSet result = Store.GetInstance().DB.QueryByExample(exemplar);
				if ((result == null) || (result.Count == 0))
				{
					throw new FolderNotFoundException(folderid);
				}

				retvalue = result[0] as DBFolder;
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				throw e;
			}

			return retvalue;
		}

		/// <summary>
		/// Locks the file at filePath: None becomes Locked and Unlocked becomes Relocked.
		/// RemoteUpdate throws FileLockedException, carrying the owner when one is known. A file
		/// already Locked or Relocked is left as it is, without error. A folder path throws
		/// FileNotFoundException.
		/// </summary>
		public static void LockFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			try
			{
				DBObject component = null;

				string[] sections = filePath.Trim('/').Split('/');
				if (sections.Length < 2)
				{
					throw new FileNotFoundException(filePath);
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				for (int i = 1; i < sections.Length; i++)
				{
					component = QueryObjectByName(
						workspace.ID, parentID, sections[i]);
					if (component == null)
					{
						throw new FileNotFoundException(filePath);
					}
					parentID = component.ID;
				}

				if (component is DBFile)
				{
					DBFile file = component as DBFile;
					if (file._Locked == (int)Locked.None)
					{
						file._Locked = (int)Locked.Locked;
						// A timeout of DateTime.MaxValue gives the lock no expiry time.
						file._LockTimeout = DateTime.MaxValue;

						try
						{
							// If the default session or its credentials cannot be read, the lock
							// is still stored, keeping whatever owner the record already held.
							Session session = SessionManager.GetDefaultSession();
							file._LockOwner = session.Credentials.UserName;
						}
						catch {}

						Store store = Store.GetInstance();
						store.DB.Store(file);
						store.DB.Commit();
					}
					else if (file._Locked == (int)Locked.RemoteUpdate)
					{
						if (!string.IsNullOrEmpty(file._LockOwner))
						{
							throw new FileLockedException(
								file._LockOwner);
						}
						else
						{
							throw new FileLockedException();
						}
					}
					else if (file._Locked == (int)Locked.Unlocked)
					{
						file._Locked = (int)Locked.Relocked;
						file._LockTimeout = DateTime.MaxValue;
						
						try
						{
							file._LockOwner 
								= SessionManager.GetDefaultSession().Credentials.UserName;
						}
						catch {}

						Store store = Store.GetInstance();
						store.DB.Store(file);
						store.DB.Commit();
					}
				}
				else
				{
					throw new FileNotFoundException(filePath);
				}
			}
			catch (Exception e)
			{
				// Failures here are logged at Debug level rather than Error, then rethrown.
				Logger.Debug(e.Message);
				Logger.Debug(e.StackTrace);
				throw e;
			}
		}

		/// <summary>
		/// Replaces a file's local content with that of a stored version, given the version's ID.
		/// The version must be present locally, and its _ParentID must be the ID of a DBFile in the
		/// same workspace.
		/// </summary>
		public static void RevertFileVersion(string fileVersionID)
		{
			Store store;

			DBFileVersion fileVersion = null;
			DBFile file = null;

			if (string.IsNullOrEmpty(fileVersionID))
			{
				throw new ArgumentNullException("fileVersionID");
			}

			try
			{
				store = Store.GetInstance();
				IQuery query = store.DB.Query();
				query.Constrain(typeof(DBFileVersion));
				query.Descend("_ID").Constrain(fileVersionID).Equal();

				Db4objects.Db4o.IObjectSet result = query.Execute();
				if ((result != null) && (result.Count > 0))
				{
					fileVersion = result[0] as DBFileVersion;

					if (fileVersion._Present == (int)FileLocalState.NotPresent)
					{
						throw new FileVersionNotAvailableException(fileVersionID);
					}

					IQuery fileVersionQuery = store.DB.Query();
					fileVersionQuery.Constrain(typeof(DBFile));
					fileVersionQuery.Descend("_WSID").Constrain(
						fileVersion.WorkspaceID).Equal().And(
							fileVersionQuery.Descend("_ID").Constrain(
								fileVersion._ParentID).Equal());

					result = fileVersionQuery.Execute();
					if ((result != null) && (result.Count > 0))
					{
						file = result[0] as DBFile;

						int actionsCompleted = 0;
						DateTime now = DateTime.Now;
						// The temporary name is the current path plus the current millisecond, for
						// example abc.437. It holds the current content while the version is
						// copied in.
						string currentFileTempPath = string.Format(
							"{0}.{1}", file.LocalPath, now.Millisecond);

						try
						{
							System.IO.File.Move(file.LocalPath, currentFileTempPath);
							actionsCompleted++;
							System.IO.File.Copy(fileVersion.LocalPath, file.LocalPath);
							actionsCompleted++;
							System.IO.File.Delete(currentFileTempPath);
							actionsCompleted++;

							// The size is taken from the version, and the modified time is set
							// from the local clock.
							file._Size = fileVersion._Size;
							file._ModifiedTime = DateTime.Now;

							store.DB.Store(file);
							store.DB.Commit();
						}
						finally
						{
							/* Check if we failed somewhere */
							if (actionsCompleted == 1)
							{
								try
								{
									System.IO.File.Delete(file.LocalPath);
								}
								catch {}

								System.IO.File.Move(currentFileTempPath, file.LocalPath);
							}
						}
					}
					else
					{
						throw new FileVersionNotFoundException(fileVersion._ParentID);
					}
				}
				else
				{
					throw new FileVersionNotFoundException(fileVersionID);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}
		}

		/// <summary>
		/// Reverses LockFile: Locked returns to None with the timeout, owner and token cleared, and
		/// Relocked returns to Unlocked with the owner and timeout kept. None throws
		/// FileNotLockedException, while Unlocked is left unchanged without error.
		/// </summary>
		public static void UnlockFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			DBObject component = null;

			try
			{
				string[] sections = filePath.Trim('/').Split('/');

				if (sections.Length < 2)
				{
					throw new FileNotFoundException(filePath);
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				for (int i = 1; i < sections.Length; i++)
				{
					component = QueryObjectByName(
						workspace.ID, parentID, sections[i]);
					if (component == null)
					{
						throw new FileNotFoundException(filePath);
					}
					parentID = component.ID;
				}

				if (component is DBFile)
				{
					DBFile file = component as DBFile;
					if (file._Locked == (int)Locked.None)
					{
						throw new FileNotLockedException(filePath);
					}
					else if (file._Locked == (int)Locked.Locked)
					{
						file._Locked = (int)Locked.None;
						file._LockTimeout = DateTime.MinValue;
						file._LockOwner = null;
						file._LockToken = null;

						Store store = Store.GetInstance();
						store.DB.Store(file);
						store.DB.Commit();
					}
					else if (file._Locked == (int)Locked.Relocked)
					{
						file._Locked = (int)Locked.Unlocked;

						Store store = Store.GetInstance();
						store.DB.Store(file);
						store.DB.Commit();
					}

					// This check comes after branches that never set RemoteUpdate, so it fires
					// only when the file was in that state on entry.
					if (file._Locked == (int)Locked.RemoteUpdate)
					{
						if (!string.IsNullOrEmpty(file._LockOwner))
						{
							throw new FileLockedException(
								file._LockOwner);
						}
						else
						{
							throw new FileLockedException();
						}
					}
				}
				else
				{
					throw new FileNotFoundException(filePath);
				}
			}
			catch (Exception e)
			{
				Logger.Debug(e.Message);
				Logger.Debug(e.StackTrace);
				throw e;
			}
		}

		/// <summary>
		/// Brings a file record in line with its local copy by reading the on-disk size and UTC
		/// last write time. If the record is still Created or either value differs, it is marked
		/// Updated and Present, and a DBFileUpdatedEvent is committed with it. An already Updated
		/// file that is unchanged produces no event.
		/// </summary>
		public static void UpdateLocalFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("ArgumentNullException: filePath");
			}

			string fileName = System.IO.Path.GetFileName(filePath);
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("ArgumentException: file name not found");
			}

			int index = filePath.LastIndexOf(fileName);
			if (index <= 0)
			{
				throw new ArgumentException("ArgumentException: directory path not found");
			}

			string directoryPath = filePath.Substring(0, index);
			try
			{
				Store store = Store.GetInstance();

				/* Separate and validate the sections of the path */
				
				string[] sections = directoryPath.Trim('/').Split('/');
				if (sections.Length == 0)
				{
					throw new PathNotFoundException(directoryPath);
				}

				if (sections.Length == 1)
				{
					throw new ApplicationException("Access Denied");
				}

				/*Get the current workspace so we can get it's ID */
				DBWorkspace workspace =
					WorkspaceManager.GetWorkspaceByName(sections[0]);
				/* Start with the root folder */
				string parentID = workspace.ID;

				DBObject component = null;
				for (int i = 1; i < sections.Length; i++)
				{
					component = QueryObjectByName(
						workspace.ID, parentID, sections[i]);
					if (component == null)
					{
						throw new PathNotFoundException(directoryPath);
					}
					parentID = component.ID;
				}
				
				/* Find the object in the object store */
				DBFile file = GetFileByName(workspace.ID, parentID, fileName);
				if (file == null)
				{
					throw new FileNotFoundException(fileName);
				}

				string fileLocalPath = file.LocalPath;
				ulong file_size = 0;
				FileStream in_file = null;

				// The stream is closed in finally so the file is released even if reading its
				// length throws.
				try
				{
					in_file = System.IO.File.OpenRead(fileLocalPath);
					file_size = (ulong)in_file.Length;
				}
				finally
				{
					if (in_file != null)
					{
						in_file.Close();
					}
				}

				/* Update the file object with the new data */
				DateTime mod_time = System.IO.File.GetLastWriteTimeUtc(fileLocalPath);
				if (file._UpdateStatus == (int)UpdateStatusType.Created
					|| (file.Size != file_size)
					|| (file.ModifiedTime != mod_time))
				{
					file._UpdateStatus = (int)UpdateStatusType.Updated;
					file._Size = file_size;
					file._ModifiedTime = mod_time;
					file._Present = (int)FileLocalState.Present; /* we actually have the file on disk */

					store.DB.Store(file);
					DBFileUpdatedEvent event_obj = new DBFileUpdatedEvent(
						EventReason.ContentChanged,
						file,
						null);
					store.DB.Store(event_obj);
					store.DB.Commit();
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}
		}

		// "/" lists the workspaces; a workspace or folder path lists the
		// folders and files directly inside it
		public static IList<FileInfo> EnumerateFileInfosByPath(string path)
		{
			if (string.IsNullOrEmpty(path) || path == "/")
			{
				return WorkspaceManager.EnumerateWorkspaces();
			}

			// The parent is resolved first, so an unknown path throws PathNotFoundException;
			// children are then matched on _ParentID alone.
			FileInfo parent = GetFileInfoByPath(path);
			List<FileInfo> list = new List<FileInfo>();
			Store store = Store.GetInstance();

			IQuery query = store.DB.Query();
			query.Constrain(typeof(DBFolder));
			query.Descend("_ParentID").Constrain(parent.ID).Equal();
			foreach (DBFolder folder in query.Execute())
			{
				// Each child folder is resolved again through GetFileInfoByPath, which walks the
				// whole path once per folder.
				list.Add(GetFileInfoByPath(path + "/" + folder.Name));
			}

			query = store.DB.Query();
			query.Constrain(typeof(DBFile));
			query.Descend("_ParentID").Constrain(parent.ID).Equal();
			foreach (DBFile file in query.Execute())
			{
				if (file._UpdateStatus != (int)UpdateStatusType.Deleted)
				{
					FileInfo fileInfo = DBFileToFileInfo(file);
					fileInfo.Path = path + "/" + file.Name;
					list.Add(fileInfo);
				}
			}

			return list;
		}

		/// <summary>
		/// Maps every DBFileVersion whose _ParentID equals fileID to a FileVersion. Null strings
		/// become empty, and Present is true only for FileLocalState.Present. Versions keep the
		/// order in which the query returns them.
		/// </summary>
		public static IList<FileVersion> GetFileVersions(string fileID)
		{
			IQuery query = Store.GetInstance().DB.Query();
			query.Constrain(typeof(DBFileVersion));
			query.Descend("_ParentID").Constrain(fileID).Equal();

			List<FileVersion> list = new List<FileVersion>();
			foreach (DBFileVersion dbVersion in query.Execute())
			{
				FileVersion version = new FileVersion();
				version.ID = dbVersion.ID;
				version.FileID = dbVersion.ParentID;
				version.VersionNumber = dbVersion.VersionNumber ?? string.Empty;
				version.Comment = dbVersion.Comment ?? string.Empty;
				version.ModifierID = dbVersion.ModifierID ?? string.Empty;
				version.ModifiedTime = Utility.SecondsSinceUnixEpoch(dbVersion.ModifiedTime);
				version.Size = dbVersion._Size;
				version.Present = (dbVersion._Present == (int)FileLocalState.Present);
				version.LocalPath = dbVersion.LocalPath;
				list.Add(version);
			}

			return list;
		}

		public static IList<FileVersion> GetFileVersionsByPath(string filePath)
		{
			// An unknown path throws PathNotFoundException from GetFileInfoByPath before any
			// version query runs.
			return GetFileVersions(GetFileInfoByPath(filePath).ID);
		}

		// the files of the workspace whose name holds the query, in any case
		public static IList<FileInfo> QueryFilesByWorkspaceID(string workspaceID, string query)
		{
			// The workspace is loaded only for building paths; every file of the workspace is
			// read, and the name test is applied in memory.
			DBWorkspace workspace = WorkspaceManager.GetWorkspaceByID(workspaceID);
			IQuery fileQuery = Store.GetInstance().DB.Query();
			fileQuery.Constrain(typeof(DBFile));
			fileQuery.Descend("_WSID").Constrain(workspaceID).Equal();

			List<FileInfo> list = new List<FileInfo>();
			foreach (DBFile file in fileQuery.Execute())
			{
				// An empty query matches every name, because IndexOf with an empty string returns
				// 0.
				if (file.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0
					&& file._UpdateStatus != (int)UpdateStatusType.Deleted)
				{
					FileInfo fileInfo = DBFileToFileInfo(file);
					fileInfo.Path = Utility.BuildPrefixedRelativePath(workspace, file) + "/" + file.Name;
					list.Add(fileInfo);
				}
			}

			return list;
		}
	}
}
