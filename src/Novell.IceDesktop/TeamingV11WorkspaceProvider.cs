/*
 * Connects the desktop client to a remote collaboration server and presents its teams, folders,
 * files and users as DBWorkspace, DBFolder, DBFile and DBUser objects through
 * RemoteWorkspaceInterface. Metadata comes from the SOAP client tws. File transfers go over WebDAV
 * through DavProtocol, or through a plain WebClient for downloads. Authenticate must succeed
 * first: it points tws at the server and fills serverUrl, credentials and davProtocol, which later
 * calls rely on, and most public methods throw NotAuthenticatedException until then. Calendar and
 * version members return null, do nothing or throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Web;
using System.Xml;

using Evolution;

namespace Novell.IceDesktop
{
	public class TeamingV11WorkspaceProvider : RemoteWorkspaceInterface
	{
		/// <summary>
		/// GetFiles keeps only entries whose definitionId matches this value or fileDefinition
		/// exactly; entries with any other definition are skipped.
		/// </summary>
		internal static readonly string photoDefinition = "402883c6115753d80111578720900010";
		internal static readonly string fileDefinition = "402883c6115753d8011157829367000f";
		/// <summary>
		/// WebDAV path under which workspace folders are addressed. DeleteFile strips its trailing
		/// slash before appending a remote path, UploadFile appends a slash-trimmed path directly,
		/// and DownloadFile joins it with slashes on both sides.
		/// </summary>
		internal static readonly string teamingDavPrefix = "/ssfs/files/library/Workspaces/Team Workspaces/";

		/// <summary>
		/// Appended to the server URL in Authenticate to form the SOAP endpoint.
		/// </summary>
		private static readonly string teamingWebServicePath = "/ssr/secure/ws/TeamingService";
		/// <summary>
		/// Name and ID are the identity that GetProviderInformation reports.
		/// </summary>
		private static readonly string Name = "Novell Teaming v2 DICE Provider";
		private static readonly string ID = "fb7367a0-6418-11dd-ad8b-0800200c9a66";

		/// <summary>
		/// Created unconfigured in the constructor and given its URL and credentials by
		/// Authenticate; every SOAP call here passes string.Empty as its first argument.
		/// </summary>
		private TeamingWebServices.TeamingServiceSoapService tws;


		//###################
		//##Private Methods##
		//###################

		private DBFolder TeamingFolderEntryBriefToDBFolder(string workspaceid,
													TeamingWebServices.FolderEntryBrief cEntry)
		{
			// Copies a brief folder entry into a DBFolder tagged with workspaceid, taking the
			// parent from binderId.
			DBFolder dbFolder = new DBFolder();

			dbFolder._WSID			= workspaceid;
			dbFolder._ID			= cEntry.id.ToString();
			dbFolder._ParentID		= cEntry.binderId.ToString();
			dbFolder._Name			= cEntry.title;
			dbFolder._PermaLink		= cEntry.href;
			dbFolder._CreationTime	= cEntry.creation.date;
			dbFolder._CreatorID		= cEntry.creation.principal;
			dbFolder._ModifiedTime	= cEntry.modification.date;

			return(dbFolder);
		}

		/// <summary>
		/// Same mapping as the folder variant plus modifier and rating data; GetFiles uses it for
		/// each matching entry.
		/// </summary>
		private DBFile TeamingFolderEntryBriefToDBFile(string workspaceid, 
													TeamingWebServices.FolderEntryBrief cEntry)
		{
			DBFile dbFile = new DBFile();

			dbFile._WSID			= workspaceid;
			dbFile._ID				= cEntry.id.ToString();
			dbFile._ParentID		= cEntry.binderId.ToString();
			dbFile._Name			= cEntry.title;
			dbFile._PermaLink		= cEntry.href;
			dbFile._CreationTime	= cEntry.creation.date;
			dbFile._CreatorID		= cEntry.creation.principal;
			dbFile._ModifiedTime	= cEntry.modification.date;
			dbFile._ModifierID		= cEntry.modification.principal;
			dbFile._Rating			= cEntry.averageRating.averageRating;
			dbFile._RatingCount		= (int) cEntry.averageRating.ratingCount;

			return(dbFile);
		}

		/// <summary>
		/// The full FolderEntry takes its parent from parentBinderId instead of binderId and also
		/// supplies description text; GetFileByID uses this mapping.
		/// </summary>
		private DBFile TeamingFolderEntryToDBFile(string workspaceid,
												TeamingWebServices.FolderEntry cEntry)
		{
			DBFile dbFile = new DBFile();

			dbFile._WSID			= workspaceid;
			dbFile._ID				= cEntry.id.ToString();
			dbFile._ParentID		= cEntry.parentBinderId.ToString();
			dbFile._Name			= cEntry.title;
			dbFile._PermaLink		= cEntry.href;
			dbFile._CreationTime	= cEntry.creation.date;
			dbFile._CreatorID		= cEntry.creation.principal;
			dbFile._ModifiedTime	= cEntry.modification.date;
			dbFile._ModifierID		= cEntry.modification.principal;
			dbFile._Rating			= cEntry.averageRating.averageRating;
			dbFile._RatingCount		= (int) cEntry.averageRating.ratingCount;
			dbFile._Description		= cEntry.description.text;

			return(dbFile);
		}

		private DBFolder TeamingFolderEntryToDBFolder(string workspaceid,
													TeamingWebServices.FolderEntry cEntry)
		{
			DBFolder dbFolder = new DBFolder();

			dbFolder._WSID			= workspaceid;
			dbFolder._ID			= cEntry.id.ToString();
			dbFolder._ParentID		= cEntry.parentBinderId.ToString();
			dbFolder._Name			= cEntry.title;
			dbFolder._PermaLink		= cEntry.href;
			dbFolder._CreationTime	= cEntry.creation.date;
			dbFolder._CreatorID		= cEntry.creation.principal;
			dbFolder._ModifiedTime	= cEntry.modification.date;

			return(dbFolder);
		}

		/// <summary>
		/// Returns null unless the node has id, title and type attributes and type equals "folder"
		/// ignoring case. The node carries no times or creator, so both times are set to now and
		/// the creator to the current local user; WSID and ParentID stay unset.
		/// </summary>
		private DBFolder TeamingFolderXmlNodeToDBFolder(XmlNode folderNode)
		{
			DBFolder dbFolder = null;


			if ( folderNode.Attributes["id"] != null &&
				 folderNode.Attributes["title"] != null &&
				folderNode.Attributes["type"] != null &&
				string.Compare(folderNode.Attributes["type"].Value, "folder", true) == 0)
				{
					dbFolder					= new DBFolder();
					dbFolder._ID				= folderNode.Attributes["id"].Value;
					dbFolder._Name				= folderNode.Attributes["title"].Value;
					dbFolder._PermaLink			= folderNode.Attributes["permaLink"].Value;
					dbFolder._CreationTime		= DateTime.Now;
					dbFolder._CreatorID			= Utility.GetCurrentUserID();
					dbFolder._ModifiedTime		= DateTime.Now;
				}

			return(dbFolder);
		}

		/// <summary>
		/// Fills ids, email and username from the brief, then makes a second SOAP call for names
		/// and phone. Any failure of that call is swallowed, so the user is still returned with
		/// only the brief's fields.
		/// </summary>
		private DBUser TeamingPrincipalBriefToDBUser(TeamingWebServices.PrincipalBrief pb)
		{
			DBUser user = new DBUser();

			user._ID			= pb.id.ToString();
			user._ParentID		= pb.binderId.ToString();
			user._Email			= pb.emailAddress;
			user._Username		= pb.name;

			Logger.Debug("found team member: {0}", pb.name);
			try
			{
				TeamingWebServices.User profile = tws.profile_getUser( string.Empty,
																	pb.binderId,
																	pb.id);

				user._Firstname = profile.firstName;
				user._Lastname  = profile.lastName;
				user._Phone		= profile.phone;

				// Example: first "Ann", middle "B", last "Cole" gives "Ann B Cole"; with no middle
				// name it gives "Ann Cole".
				if (!string.IsNullOrEmpty(profile.middleName))
				{
					user._Fullname = string.Format("{0} {1} {2}", profile.firstName,
														profile.middleName, profile.lastName);
				}
				else
				{
					user._Fullname = string.Format("{0} {1}", profile.firstName,
														profile.lastName);

				}
			}
			catch
			{
			}

			return(user);
		}

		/// <summary>
		/// Builds the full name by the same rule as TeamingPrincipalBriefToDBUser, with the test
		/// inverted: the two-part form is used when the middle name is null or empty.
		/// </summary>
		private DBUser TeamingUserToDBUser(TeamingWebServices.User cUser)
		{
			DBUser dbUser = new DBUser();

			dbUser._ID				= cUser.id.ToString();
			dbUser._ParentID		= cUser.parentBinderId.ToString();
			dbUser._Username		= cUser.name;
			dbUser._Firstname		= cUser.firstName;
			dbUser._Lastname		= cUser.lastName;
			dbUser._Phone			= cUser.phone;
			dbUser._Email			= cUser.emailAddress;

			if (string.IsNullOrEmpty(cUser.middleName))
			{
				dbUser._Fullname = string.Format("{0} {1}", cUser.firstName,
													cUser.lastName);
			}
			else
			{
				dbUser._Fullname = string.Format("{0} {1} {2}", cUser.firstName,
													cUser.middleName, cUser.lastName);
			}

			return(dbUser);
		}

		//##################
		//##Public Methods##
		//##################
		public TeamingV11WorkspaceProvider()
		{
			// Only creates the client; nothing can be called until Authenticate sets its Url and
			// credentials.
			tws = new TeamingWebServices.TeamingServiceSoapService();
		}

		/// <summary>
		/// Becomes true only after the login probe in Authenticate succeeds; nothing here sets it
		/// back to false.
		/// </summary>
		private bool authenticated = false;
		private string serverUrl;
		private DavProtocol davProtocol;
		private NetworkCredential credentials;

		/// <summary>
		/// Rejects an empty server URL or username, but accepts an empty password and rejects only
		/// a null one.
		/// </summary>
		public void Authenticate(string serverurl, string username, string password)
		{
			if (string.IsNullOrEmpty(serverurl))
				throw new ArgumentNullException("serverurl");

			if (string.IsNullOrEmpty(username))
				throw new ArgumentNullException("username");

			if (password == null)
				throw new ArgumentNullException("password");

			if ( (!serverurl.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter)) &&
				(!serverurl.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter)) )
			{
				serverurl = string.Format("https://{0}", serverurl);
			}

			credentials = new NetworkCredential(username, password);

			tws.Credentials 		= credentials;
			tws.CookieContainer		= new CookieContainer();
			tws.Url 				= serverurl + teamingWebServicePath;
			// Lets the client send credentials with its requests.
			tws.PreAuthenticate		= true;

			try
			{
				// The result of this call is discarded; it serves as a login check. serverUrl,
				// authenticated and davProtocol change only if it succeeds. On failure the error
				// is logged and rethrown, but tws keeps the new URL and credentials.
				tws.search_getTeams(string.Empty);
				serverUrl = serverurl;
				authenticated = true;

				credentials = new NetworkCredential(username, password);
				davProtocol = new DavProtocol(serverurl, username, password);
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}
		}

		/// <summary>
		/// Calendar operations are stubs: they return null and leave errorCodes untouched.
		/// </summary>
		public CalComponent[] CreateCalendarItems(	string workspaceid,
													string folderid,
													CalComponent[] comps,
													ref uint[] errorCodes)
		{
			return(null);
		}

		public void DeleteCalendarItems(string workspaceid,
										string folderid,
										string[] ids,
										ref uint[] errorCodes)
		{
		}

		/// <summary>
		/// The argument check runs before the authentication check. The server file name is
		/// RemoteFilename, falling back to Name when that is empty. Example: remoteFilePath
		/// "/Team/Docs" and name "a.txt" give the prefix without its trailing slash, then
		/// "/Team/Docs/a.txt", so remoteFilePath is expected to begin with a slash.
		/// </summary>
		public void DeleteFile(DBFile fileObject, string remoteFilePath)
		{
			if (string.IsNullOrEmpty(remoteFilePath))
			{
				throw new ArgumentNullException("remoteFilePath");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			// The filename on the server is the remote/originating filename.
			// This is important because previous versions will share the same
			// name.

			string remoteFilename = ( ! string.IsNullOrEmpty(fileObject.RemoteFilename) ) ?
										fileObject.RemoteFilename :
										fileObject.Name;

			string relativeRemotePath = string.Format("{0}{1}/{2}",
				TeamingV11WorkspaceProvider.teamingDavPrefix.TrimEnd(new char[] {'/'}),
				remoteFilePath, remoteFilename);

			Logger.Debug("DeleteFile::relativeRemotePath: {0}", relativeRemotePath);
			davProtocol.DeleteFile(relativeRemotePath);
		}

		public void DownloadFile(DBFile fileObject, FileDownload fileDownload)
		{
			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			WebClient wc = new WebClient();

			// Builds an absolute URL from serverUrl, the DAV prefix, the download's RemotePath and
			// the file's RemoteFilename.
			string webDavURL = string.Format("{0}/{1}/{2}/{3}", serverUrl,
											TeamingV11WorkspaceProvider.teamingDavPrefix,
											fileDownload.RemotePath,
											fileObject.RemoteFilename);
			Uri uri = new Uri(webDavURL, false);

			// Escapes the URL, for example turning the space in "Team Workspaces" into %20, before
			// WebClient uses it.
			webDavURL = uri.GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped);

			Logger.Debug("remote file path: {0}", webDavURL);
			Logger.Debug("local file path: {0}", fileDownload.LocalPath);

			wc.Credentials =
				new NetworkCredential(credentials.UserName, credentials.Password);

			// Signals run in order: Start, removal of any existing local file, LocalFileCreation,
			// Update(0), the download, then Complete. Any exception is logged and turned into
			// SignalAbort without being rethrown, so callers learn of failure only through the
			// FileDownload signals.
			try
			{
				fileDownload.SignalStart();
				if (File.Exists(fileDownload.LocalPath))
					File.Delete(fileDownload.LocalPath);
				fileDownload.SignalLocalFileCreation();

				fileDownload.SignalUpdate(0);
				wc.DownloadFile(webDavURL, fileDownload.LocalPath);

				fileDownload.SignalComplete();
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				fileDownload.SignalAbort();
			}
			finally
			{
				wc.Dispose();
			}
		}

		/// <summary>
		/// Versions are not offered: this throws NotSupportedException, and GetFileVersions throws
		/// NoFileVersionsException after its null check.
		/// </summary>
		public void DownloadFileVersion(DBFileVersion fileVersionObject,
										FileDownload fileDownload)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Has no authentication check and relies on credentials set by Authenticate; only the
		/// username is filled.
		/// </summary>
		public DBUser GetCurrentUser()
		{
			DBUser u = new DBUser();

			u._Username = credentials.UserName;

			return(u);
		}

		public IList<CalendarFolder> GetCalendarFolders(string workspaceid)
		{
			return(null);
		}

		/// <summary>
		/// Sets both ref outputs to null and returns null.
		/// </summary>
		public IList<CalComponent> GetCalendarItemChanges(	string workspaceid,
															string folderid,
															ref string timestamp,
															ref string[] ids)
		{
			timestamp = null;
			ids = null;
			return(null);
		}

		/// <summary>
		/// Ids are parsed as long. Parse failures and service errors are logged and swallowed, so
		/// the caller gets null rather than an exception.
		/// </summary>
		public DBFile GetFileByID(string workspaceid, string parentid, string fileid)
		{
			if (string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}

			if (string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}

			if (string.IsNullOrEmpty(fileid))
			{
				throw new ArgumentNullException("fileid");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			DBFile dbFile = null;

			try
			{
				TeamingWebServices.FolderEntry tfe = tws.folder_getEntry(
													string.Empty,
													long.Parse(parentid),
													long.Parse(fileid), false);

				dbFile = TeamingFolderEntryToDBFile(workspaceid, tfe);

			}
			catch (Exception e)
			{
				Logger.Error("Failed getting a file by ID");
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
			}

			return(dbFile);
		}

		public IList<DBFileVersion> GetFileVersions(DBFile dbFile)
		{
			if (dbFile == null)
			{
				throw new ArgumentNullException("dbFile");
			}

			throw new NoFileVersionsException(dbFile.ID);
	    }

		/// <summary>
		/// Lists the entries of folder parentid and converts only those whose definition matches
		/// photoDefinition or fileDefinition, compared case-sensitively. A folder with entries but
		/// no matches returns an empty list, while a null or empty collection throws
		/// NoFileEntriesException; the surrounding catch logs it as a failure and rethrows it.
		/// </summary>
		public IList<DBFile> GetFiles(string workspaceid, string parentid,
									  int maxReturned)
		{
			if (string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}

			if (string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			List<DBFile> dbFiles; //output DBFiles
			DBFile dbFile; //single DBFile

			dbFiles		= new List<DBFile>();
			dbFile		= null;

			Logger.Debug("GetFiles - called");
			Logger.Debug("   Workspace: {0}", workspaceid);
			Logger.Debug("   ParentID: {0}", parentid);

			try
			{
				TeamingWebServices.FolderEntryCollection fec;

				fec = tws.folder_getEntries(string.Empty, long.Parse(parentid));

				// The null test comes first so that fec.entries is not read on a null collection.
				if ((fec == null) || (fec.entries.Length == 0))
				{
					throw new NoFileEntriesException(parentid);
				}

				foreach(TeamingWebServices.FolderEntryBrief t in fec.entries)
				{
					if ( (string.Compare(t.definitionId, photoDefinition, false) == 0) ||
						(string.Compare(t.definitionId, fileDefinition, false) == 0) )
					{
						dbFile = TeamingFolderEntryBriefToDBFile(workspaceid, t);
						dbFiles.Add(dbFile);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error("Failed getting files");
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			return(dbFiles);
		}

		/// <summary>
		/// Only folderid is sent to the service; workspaceid and parentid are validated but unused,
		/// and WSID and PermaLink stay unset. Errors are logged and swallowed. Because dbFolder is
		/// created before its fields are read, an error while copying them returns a partly filled
		/// folder instead of null.
		/// </summary>
		public DBFolder GetFolderByID(string workspaceid, string parentid,
									  string folderid)
		{
			if (string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}

			if (string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}

			if (string.IsNullOrEmpty(folderid))
			{
				throw new ArgumentNullException("folderid");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			DBFolder dbFolder = null;

			try
			{
				TeamingWebServices.Binder b = tws.binder_getBinder(string.Empty,
																long.Parse(folderid), true);

				dbFolder 				= new DBFolder();
				dbFolder._ID 			= folderid;
				dbFolder._ParentID 		= b.parentBinderId.ToString();
				dbFolder._Name 			= b.title;
				dbFolder._CreationTime 	= b.creation.date;
				dbFolder._CreatorID 	= b.creation.principal;
				dbFolder._ModifiedTime 	= b.modification.date;
				dbFolder._Description 	= b.description.text;
			}
			catch (Exception e)
			{
				Logger.Error("Failed getting a folder by ID");
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
			}

			return(dbFolder);
		}

		/// <summary>
		/// Logs the call before validating its arguments. Returns the child folders of folderid,
		/// each with ParentID set to the folderid passed in. Errors are swallowed, so a failure
		/// yields an empty or partial list rather than an exception.
		/// </summary>
		public IList<DBFolder> GetFolders(string workspaceid, string folderid,
										  int maxReturned)
		{

			Logger.Debug("GetFolders - called");
			Logger.Debug("  Workspace ID: {0}", workspaceid);
			Logger.Debug("  Folder ID: {0}", folderid);

			if (string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}

			if (string.IsNullOrEmpty(folderid))
			{
				throw new ArgumentNullException("folderid");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			List<DBFolder> folders;
			DBFolder folder;

			folders 	= new List<DBFolder>();
			folder 		= null;

			try
			{
				TeamingWebServices.FolderCollection fc = tws.binder_getFolders(string.Empty, long.Parse(folderid));

				foreach(TeamingWebServices.FolderBrief t in fc.folders)
				{
					folder = new DBFolder();
					folder._WSID 			= workspaceid;
					folder._ID 				= t.id.ToString();
					folder._ParentID 		= folderid;
					folder._Name 			= t.title;
					folder._PermaLink		= t.permaLink;
					folder._CreationTime	= t.creation.date;
					folder._CreatorID		= t.creation.principal;
					folder._ModifiedTime	= t.modification.date;

					folders.Add(folder);
				}
			}
			catch (Exception e)
			{
				Logger.Error("Failed getting folders");
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
			}

			return(folders);
		}

		/// <summary>
		/// Advertises only the basic file-system capability.
		/// </summary>
		public ProviderInformation GetProviderInformation()
		{
			ProviderCapabilities caps = ProviderCapabilities.SupportsBasicFileSystem;

			ProviderInformation pi = new ProviderInformation(ID, Name, caps);

			return(pi);
		}

		/// <summary>
		/// ParentID is set to the workspace's own id, as GetWorkspaces does for teams. As in
		/// GetFolderByID, errors are swallowed, and a failure after construction returns a partly
		/// filled workspace.
		/// </summary>
		public DBWorkspace GetWorkspaceByID(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException("id");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			DBWorkspace dbws = null;
			try
			{
				TeamingWebServices.Binder b = tws.binder_getBinder(string.Empty, long.Parse(id), true);
				dbws               = new DBWorkspace(id);
				dbws._ParentID     = id;
				dbws._Name         = b.title;
				dbws._CreationTime = b.creation.date;
				dbws._CreatorID    = b.creation.principal;
				dbws._Description  = b.description.text;
			}
			catch(Exception e)
			{
				Logger.Error("Failed getting a workspace by ID");
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
			}

			return(dbws);
		}

		/// <summary>
		/// Parse and service errors are logged and swallowed, returning null.
		/// </summary>
		public DBUser GetUserByID(string parentid, string userid)
		{
			if (string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}

			if (string.IsNullOrEmpty(userid))
			{
				throw new ArgumentNullException("userid");
			}

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			DBUser dbUser = null;
			try
			{
				TeamingWebServices.User ruser = tws.profile_getUser(string.Empty,
															long.Parse(parentid),
															long.Parse(userid));
				dbUser = TeamingUserToDBUser(ruser);
			}
			catch(Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
			}

			return(dbUser);
		}

		/// <summary>
		/// The authentication check runs before the range check. Each principal is converted
		/// through TeamingPrincipalBriefToDBUser, which makes its own profile call, so N principals
		/// cost N+1 SOAP calls.
		/// </summary>
		public IList<DBUser> GetUsers(int maxReturned)
		{
			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			if (maxReturned <= 0)
			{
				throw new System.ArgumentOutOfRangeException("maxReturned");
			}

			List<DBUser> users;
			DBUser user;

			users = new List<DBUser>();
			user = null;


			try
			{
				TeamingWebServices.PrincipalCollection plist =
					tws.profile_getPrincipals(string.Empty, 0, maxReturned);

				foreach(TeamingWebServices.PrincipalBrief pb in plist.entries)
				{
					user = TeamingPrincipalBriefToDBUser(pb);

					if (user != null)
					{
						users.Add(user);
					}
				}
			}
			catch(Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			return(users);
		}

		/// <summary>
		/// The list is created before the authentication check. Only teams titled "DICE", compared
		/// ignoring case, become workspaces; other teams are only logged. The owner passed to each
		/// DBWorkspace is the calling principal's id.
		/// </summary>
		public IList<DBWorkspace> GetWorkspaces()
		{
			List<DBWorkspace> workspaces = new List<DBWorkspace>();

			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			try
			{
				TeamingWebServices.TeamCollection tc = tws.search_getTeams(string.Empty);

				Logger.Debug("Principal Name: {0}", tc.principalName);

				foreach(TeamingWebServices.TeamBrief t in tc.teams)
				{
					Logger.Debug("Team: {0}  ID: {1}", t.title, t.id);

					if (string.Compare(t.title, "DICE", true) == 0)
					{
						DBWorkspace dw;

						dw = new DBWorkspace(t.id.ToString(), t.title,
											   tc.principalId.ToString());

						dw._ParentID		= dw.ID;
						dw._CreationTime	= t.creation.date;
						dw._CreatorID		= t.creation.principal;
						dw._PermaLink		= t.permaLink;

						// A failure fetching members of any matching team is logged, rethrown and
						// caught again by the outer handler, which rethrows it, so the whole call
						// fails.
						try
						{
							TeamingWebServices.TeamMemberCollection tmc =
							tws.binder_getTeamMembers(	string.Empty,
														long.Parse(dw.ID));

							foreach(TeamingWebServices.PrincipalBrief pb in tmc.principals)
							{
								dw._Members.Add(pb.id.ToString());
							}

						}
						catch(Exception e)
						{
							Logger.Error("Failed getting the members of team {0}", dw.Name);
							throw e;
						}

						workspaces.Add(dw);
					}
				}
			}
			catch(Exception e)
			{
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			return(workspaces);
		}

		/// <summary>
		/// serverurl is ignored; the answer is the single flag set by Authenticate.
		/// </summary>
		public bool IsAuthenticated(string serverurl)
		{
			return(authenticated);
		}

		/// <summary>
		/// Stub that returns null and leaves errorCode untouched.
		/// </summary>
		public CalComponent ModifyCalendarItem(	string workspaceid,
												string folderid,
												CalComponent newComp,
												CalComponent oldComp,
												ref uint errorCode)
		{
			return(null);
		}

		/// <summary>
		/// Locks the file at its PermaLink, with the session's username as the lock owner. The
		/// token is returned only for HTTP 200; any other status gives null.
		/// </summary>
		public string LockFile(Session session, DBFile dbFile)
		{
			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			if (dbFile == null)
			{
				throw new ArgumentNullException("dbFile");
			}

			string token = null;
			HttpStatusCode status = davProtocol.LockFile(dbFile.PermaLink,
															session.Credentials.UserName,
															ref token);

			Logger.Debug("Return status from lock: {0}", status);

			if (status == HttpStatusCode.OK)
			{
				return(token);
			}

			return(null);
		}

		/// <summary>
		/// After validating its arguments this always throws NotImplementedException; it has no
		/// authentication check.
		/// </summary>
		public void UnlockFile(Session session, DBFile dbFile, string lockToken)
		{
			if (dbFile == null)
			{
				throw new ArgumentNullException("dbFile");
			}

			if (string.IsNullOrEmpty(lockToken))
			{
				throw new ArgumentNullException("lockToken");
			}

			throw new NotImplementedException("UnlockFile not implemented");
		}

		/// <summary>
		/// SignalStart runs before the path is built. RemotePath is trimmed of slashes at both
		/// ends, so "/Team/Docs/" becomes "Team/Docs", and the path ends in "Team
		/// Workspaces/Team/Docs/" followed by RemoteFilename.
		/// </summary>
		public void UploadFile(DBFile fileObject, FileDownload fileUpload)
		{
			if (authenticated == false)
			{
				throw new NotAuthenticatedException();
			}

			fileUpload.SignalStart();

			string relativeRemotePath = string.Format("{0}{1}/{2}",
				TeamingV11WorkspaceProvider.teamingDavPrefix,
				fileUpload.RemotePath.Trim(new char[] {'/'}), fileObject.RemoteFilename);

			// need to get the correct content-type for this file

			string contentType;
			// The content type comes from the text after the last '.' in Name, not in
			// RemoteFilename. "archive.tar.gz" looks up "gz", and a name without a dot falls back
			// to "text/plain".
			string[] components = fileObject.Name.Split(new char[] {'.'} );

			if ((components != null) && (components.Length > 1))
			{
                Logger.Debug("components: {0}", components.Length);
				Logger.Debug("last comp: {0}",
							 components[components.Length - 1]);

				contentType = MimeType.GetMimeType( components[components.Length -1] );
			}
			else
			{
				contentType = "text/plain";
			}

			HttpStatusCode status;
			// Transport exceptions signal Abort and are rethrown with their original stack.
			try
			{
				status = davProtocol.UploadFile(true, relativeRemotePath, fileObject.LocalPath,
										contentType);
			}
			catch
			{
				fileUpload.SignalAbort();
				throw;
			}

			// Any status of 300 or above counts as failure: 201 Created completes, while 409
			// Conflict aborts and throws a WebException that names the path and status.
			if ((int) status >= 300)
			{
				fileUpload.SignalAbort();
				throw new WebException(string.Format("Upload to {0} failed: {1}", relativeRemotePath, status));
			}

			fileUpload.SignalComplete();
		}
	}
}
