/*
 * Connects the desktop's remote-workspace model to a SharePoint server. Authenticate stores the
 * server URL, credentials, a WebDAV client and a cookie container, and sets the flag that most
 * later methods check. File and folder methods send WebDAV PROPFIND requests and turn each
 * returned resource into a DBFile or DBFolder, taking its ID from the first comma-separated part
 * of the ETag. Calendar methods send batched list-item commands to the workspace's Lists.asmx
 * service and copy each hex error code back by position. Workspaces are looked up in
 * workspaceCache first and then in the full GetWorkspaces list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Services;
using System.Web;
using System.Xml;

using SharePoint;
using SharePointServices;

using DBus;

using Evolution;

using Novell.IceDesktop;

namespace Novell.IceDesktop
{
	public partial class SharePointWorkspaceProvider : RemoteWorkspaceInterface
	{
		/// <summary>
		/// Set to true only after the Authentication service's Mode call returns without throwing.
		/// The file, folder, workspace, user and lock methods check it before any remote call; the
		/// calendar methods do not.
		/// </summary>
		private bool authenticated;
		private string serverUrl;
		/// <summary>
		/// Built in Authenticate from the raw username and password. Carries every PROPFIND,
		/// delete, lock and upload request in this class.
		/// </summary>
		private DavProtocol davProtocol;
		private NetworkCredential credentials;
		/// <summary>
		/// Created once and shared by the Authentication, UserGroup and Lists proxies, so cookies
		/// set during Authenticate are sent with later SOAP calls.
		/// </summary>
		private CookieContainer cookieContainer;

		private string identityDomain;
		/// <summary>
		/// Created only after Authenticate succeeds, so GetUserByID depends on a successful
		/// Authenticate call.
		/// </summary>
		private UserGroup userws;

		private string[] excludedAccounts = {"S-1-0-0", "S-1-5-19", "S-1-5-11"};
		/// <summary>
		/// Compared case-insensitively with collection display names in GetFolders; a collection
		/// whose name matches is left out of the result.
		/// </summary>
		private string[] excludedFolders = {
			"images", 
			"_private", 
			"_catalogs", 
			"Forms", 
			"Lists",
			"Link",
			"m"
		};

		private string[] excludedFiles = {"default.aspx"};

		/// <summary>
		/// Element fragments sent with PROPFIND. FileResourceToDBFile reads the modified-by value
		/// from the results, and GetFolders reads the Win32 file attributes, matching each by
		/// property name.
		/// </summary>
		private string[] requestedDeadProperties = {
			"<Office:ModifiedBy/>",
			"<Repl:repl-uid/>",
			"<lockdiscovery/>",
			"<Win32FileAttributes/>"
		};

		/// <summary>
		/// Keyed by workspace ID and read under a lock in GetWorkspaceFromID. A missing key throws
		/// KeyNotFoundException, which the caller treats as a cache miss.
		/// </summary>
		private Dictionary<String, DBWorkspace> workspaceCache;

		/// <summary>
		/// Only local state is created here; nothing that talks to the server exists until
		/// Authenticate runs.
		/// </summary>
		public SharePointWorkspaceProvider()
		{
			cookieContainer = new CookieContainer();

			workspaceCache = new Dictionary<string, DBWorkspace>();
		}

		internal static readonly string photoDefinition = "402883c6115753d80111578720900010";

		/// <summary>
		/// These identifiers are passed to ProviderInformation by GetProviderInformation.
		/// </summary>
		private static readonly string ID = "5724dfd0-6418-11dd-ad8b-0800200c9a66";
        private static readonly string Name = "SharePoint v3.0 DICE Provider";
		
		/// <summary>
		/// Builds the path below the workspace root by walking up through FolderManager, adding
		/// parent names in front until the current folder's ParentID equals the workspace ID. Every
		/// folder on that chain must be known to FolderManager. Any exception is logged and thrown
		/// again.
		/// </summary>
		private string BuildRelativeFolderPath(DBWorkspace ws, string folderid)
		{
			string relpath = string.Empty;

			try
			{
				DBObject folder = FolderManager.GetFolderByID(folderid);
				relpath = string.Format("/{0}", folder.Name);

				// Example: folder "b" whose parent is "a", where "a" has the workspace as its
				// parent. The path starts as "/b", gains "/a" in front to give "/a/b", and the
				// loop then stops at "a".
				while(true)
				{
					// The comparison is case-sensitive, so the IDs must match exactly.
					if(string.Compare(folder.ParentID, ws.ID, false) == 0)
					{
						break;
					}
					DBObject parent = FolderManager.GetFolderByID(folder.ParentID);
					relpath = string.Format("/{0}{1}", parent.Name, relpath);
					folder = parent;
				}
			}
			catch(Exception e)
			{
				Logger.Debug("{0}", e);
				throw e;
			}

			return relpath;
		}

		/// <summary>
		/// Maps a WebDAV collection to a DBFolder. The creator is taken from the workspace, because
		/// nothing in the resource supplies it.
		/// </summary>
		private DBFolder CollectionResourceToDBFolder(DBWorkspace ws, string parentid, 
			DavResource resource)
		{
			DBFolder df = new DBFolder();

			df._WSID = ws.ID;
			df._ParentID = parentid;
			// Example: an ETag of "{AB-12},3" with its quotes becomes {AB-12},3 once the quotes
			// are trimmed, then {AB-12} after splitting on the comma, then AB-12 once the braces
			// are trimmed. The same derivation appears in FileResourceToDBFile and in the ID
			// searches, so the results must stay identical or lookups will stop matching.
			df._ID = resource.ETag.Trim(new char[]{'"'}).Split(new char[]{','})[0].Trim(new char[]{'{', '}'});
			df._Name = resource.DisplayName;
			df._PermaLink = resource.HRef;
			df._CreationTime = resource.CreationTime;
			df._ModifiedTime = resource.ModifiedTime;
			df._CreatorID = ws.CreatorID;

			return df;
		}

		/// <summary>
		/// Maps a WebDAV file resource to a DBFile, taking the ID, lock state, remote file name and
		/// modifier from the resource.
		/// </summary>
		private DBFile FileResourceToDBFile(DBWorkspace ws, string parentid, DavResource resource)
		{
			DBFile f = new DBFile();

			f._WSID = ws.ID;
			f._ParentID = parentid;
			f._ID = resource.ETag.Trim(new char[]{'"'}).Split(new char[]{','})[0].Trim(new char[]{'{', '}'});
			f._Name = resource.DisplayName;
			f._PermaLink = resource.HRef;
			f._CreationTime = resource.CreationTime;
			f._ModifiedTime = resource.ModifiedTime;
			f._Size = resource.Size;
			// Any non-empty lock token marks the file as locked and copies the owner and timeout;
			// otherwise only the Unlocked state is set.
			if(!string.IsNullOrEmpty(resource.LockToken))
			{
				f._Locked = (int) DBFile.LockState.Locked;
				f._LockToken = resource.LockToken;
				f._LockOwner = resource.LockOwner;
				f._LockTimeout = resource.LockTimeout;
			}
			else
			{
				f._Locked = (int) DBFile.LockState.Unlocked;
			}

			// The remote file name is the last path segment of the HRef. For example,
			// ".../Docs/a.txt" gives "a.txt"; an HRef that ends in "/" gives an empty name.
			string[] urlparts = resource.HRef.Split(new char[]{'/'});
			f._RemoteFilename = urlparts[urlparts.Length - 1];

			foreach(DavProperty prop in resource.DeadProperties)
			{
				if(string.Compare(prop.Name, "modifiedby", true) == 0)
				{
					try
					{
						f._CreatorID = UserManager.GetUserByName(prop.Value.Split(new char[]{'\\'})[1]).ID;
					}
					catch
					{
					}
					break;
				}
			}

			return f;
		}

		/// <summary>
		/// Tries the cache first. On a miss it scans the full GetWorkspaces list with a
		/// case-sensitive ID comparison and throws WorkspaceNotFoundException if no workspace
		/// matches. A workspace found by this scan is not put into the cache here.
		/// </summary>
		private DBWorkspace GetWorkspaceFromID(string workspaceid)
		{
			DBWorkspace ws = null;

			try
			{
				lock(workspaceCache)
				{
					ws = workspaceCache[workspaceid];
				}
			}
			catch{}
            
			if(ws == null)
			{
				Logger.Debug("Workspace: {0} was not found in the cache", workspaceid);
				
				List<DBWorkspace> wss = GetWorkspaces() as List<DBWorkspace>;
				foreach(DBWorkspace dbws in wss)
				{
					if(string.Compare(workspaceid, dbws.ID, false) == 0)
					{
						ws = dbws;
						break;
					}
				}
				if(ws == null)
				{
					throw new WorkspaceNotFoundException(workspaceid);
				}

			}
			return ws;
		}

		private SysTime DateTimeToSysTime(DateTime dt)
		{
			SysTime st = new SysTime();
			st.year = Convert.ToUInt16(dt.Year);
			st.day = Convert.ToUInt16(dt.Day);
			st.month = Convert.ToUInt16(dt.Month);
			st.hour = Convert.ToUInt16(dt.Hour);
			st.dayOfWeek = Convert.ToUInt16(dt.DayOfWeek);
			st.milliseconds = Convert.ToUInt16(dt.Millisecond);
			st.minute = Convert.ToUInt16(dt.Minute);
			st.second = Convert.ToUInt16(dt.Second);
			
			return st;
		}

		/// <summary>
		/// Converts a UserGroup user node into a DBUser. The Sid becomes the ID, the part of
		/// LoginName after the backslash becomes the username, and ParentID is fixed at "1".
		/// LoginName must contain a backslash, or the index throws out of this method.
		/// </summary>
		private DBUser XmlUserNodeToDBUser(XmlNode userNode)
		{
			DBUser dbu = new DBUser(userNode.Attributes["Sid"].Value);
			dbu._Username = userNode.Attributes["LoginName"].Value.Split(new char[]{'\\'})[1];
			dbu._ParentID = "1";
			try
			{
				// If the Email attribute is missing, the Value access throws and is swallowed, and
				// _Email stays unset.
				if(!string.IsNullOrEmpty(userNode.Attributes["Email"].Value))
				{
					dbu._Email = userNode.Attributes["Email"].Value;
				}
			}
			catch{}
			try
			{
				// The name fields are filled only when Name differs from LoginName. For "Ann Marie
				// Lee", Firstname is "Ann" and Lastname is "Marie Lee", with the remaining words
				// joined by single spaces.
				if(string.Compare(userNode.Attributes["Name"].Value, 
						userNode.Attributes["LoginName"].Value, false) != 0)
				{
					dbu._Fullname = userNode.Attributes["Name"].Value;

					string[] names = dbu._Fullname.Split(new char[]{' '});
					dbu._Firstname = names[0];
					dbu._Lastname = string.Empty;
					for(int i = 1; i < names.Length; i++)
					{
						dbu._Lastname += names[i];
						if(i+1 < names.Length)
						{
							dbu._Lastname += " ";
						}
					}
				}
			}
			catch{}
			return dbu;
		}

		#region RemoteWorkspaceInterface member function
		/// <summary>
		/// Validates the arguments, normalises the URL and stores credentials for later calls. It
		/// then calls the Authentication service as a probe; the UserGroup proxy and the
		/// authenticated flag are set only if that call succeeds.
		/// </summary>
		public void Authenticate(string serverurl, string username, string password)
		{

			Logger.Debug("SharepointProvider::Authenticate - called");
			Logger.Debug("   server url: {0}", serverurl);
			Logger.Debug("     username: {0}", username);

			if(string.IsNullOrEmpty(serverurl))
			{
				throw new ArgumentNullException("serverurl");
			}
			if(string.IsNullOrEmpty(username))
			{
				throw new ArgumentNullException("username");
			}
			if(password == null)
			{
				throw new ArgumentNullException("password");
			}

			if (!serverurl.StartsWith(Uri.UriSchemeHttp) && !serverurl.StartsWith(Uri.UriSchemeHttps))
				serverurl = string.Format("https://{0}", serverurl);

			serverUrl = serverurl;
			davProtocol = new DavProtocol(serverurl, username, password);
			credentials = new NetworkCredential(username, password);
			Authentication auth = new Authentication();
			
			// The trailing slash is trimmed so the service path is not joined with a double slash.
			// The same pattern builds the UserGroup and Lists URLs.
			auth.Url = serverUrl.TrimEnd(new char[] {'/'}) + "/_vti_bin/Authentication.asmx";
			auth.Credentials = credentials;
			auth.PreAuthenticate = true;
			auth.CookieContainer = cookieContainer;

			try
			{
				auth.Mode();
				authenticated = true;
										
				userws = new UserGroup();
				userws.Url = serverUrl.TrimEnd(new char[] {'/'}) + "/_vti_bin/UserGroup.asmx";
				userws.PreAuthenticate = true;
				userws.Credentials = credentials;
				userws.CookieContainer = cookieContainer;
			}
			catch(System.Web.Services.Protocols.SoapException e)
			{
				Logger.Debug("{0}", e);
				throw(e);
			}
			catch(HttpException e)
			{
				Logger.Debug("{0}", e);
				throw(e);
			}
			catch(WebException e)
			{
				// Three WebException statuses are translated: a protocol error becomes
				// AuthenticationFailedException, a timeout becomes TimeoutException, and a connect
				// failure becomes UnknownHostException. Any other status is thrown again
				// unchanged.
				Logger.Debug("{0}", e);
				if(e.Status == WebExceptionStatus.ProtocolError)
				{
					// should be a 401
					throw new AuthenticationFailedException(serverurl, username);
				}
				else if(e.Status == WebExceptionStatus.Timeout)
				{
					throw new TimeoutException(serverurl);
				}
				else if(e.Status == WebExceptionStatus.ConnectFailure)
				{
					throw new UnknownHostException(serverurl);
				}

				throw(e);
			}
			catch(Exception e)
			{
				Logger.Debug("{0}", e);
				throw(e);
			}

			Logger.Debug("SharepointProvider - successfully authenticated");
		}

		/// <summary>
		/// Sends one batch with an insert method per component, built with the component's index.
		/// Results are matched to comps by position. errorCodes must already hold at least as many
		/// slots as the service returns results, and any result slot beyond the number of results
		/// stays null.
		/// </summary>
		public Evolution.CalComponent[] CreateCalendarItems(string workspaceid, 
			string folderid, Evolution.CalComponent[] comps, ref uint[] errorCodes)
		{
			Lists listws = new Lists();
			listws.PreAuthenticate = true;
			listws.Credentials = credentials;
			listws.CookieContainer = cookieContainer;

			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			listws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Lists.asmx";
			Batch<ListItemMethod> batch = new Batch<ListItemMethod>();

			// Turn on error continuation to create as many events as possible

			batch.onError = OnError.Continue;

			int i;
			for(i = 0; i < comps.Length; i++)
			{

				ListItemMethod method = SpCalUtil.CreateMethodForNewComp(comps[i], i);
				
				batch.AddMethod(method);
			}
		

			XmlNode result = listws.UpdateListItems(folderid, batch.Serialize());

			Results<CalListItem> res = Results<CalListItem>.FromXml(result.OuterXml);

			Evolution.CalComponent[] complist = new CalComponent[comps.Length];

			int index = 0;
			foreach(Result<CalListItem> r in res.Result)
			{
				// The code is parsed as base 16, and Convert accepts a "0x" prefix, so
				// "0x00000000" gives 0. Only a NOERROR result writes the server's values back into
				// the component; a failed component is returned as it was sent.
				errorCodes[index] = Convert.ToUInt32(r.ErrorCode, 16);

				if(errorCodes[index] == (uint)MSSharePointErrorCodes.NOERROR)
				{
					SpCalUtil.UpdateCompFromResultItem(ref comps[index], r.ListItem);
				}

				complist[index] = comps[index];
				
				index++;
			}

			return complist;
		}

		/// <summary>
		/// Sends one Delete method per ID, each carrying an "ID" field, in a single batch that
		/// continues past errors. Error codes are written in result order into the caller's array,
		/// which must be large enough.
		/// </summary>
		public void DeleteCalendarItems(string workspaceid, 
			string folderid, string[] ids, ref uint[] errorCodes)
		{
			Lists listws = new Lists();
			listws.PreAuthenticate = true;
            listws.Credentials = credentials;
            listws.CookieContainer = cookieContainer;

			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			listws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Lists.asmx";
			Batch<ListItemMethod> batch = new Batch<ListItemMethod>();

			// Turn on error continuation to delete as many events as possible
			batch.onError = OnError.Continue;

			foreach (string id in ids)
			{
				ListItemMethod method = new ListItemMethod();
				method.Cmd = MethodCmd.Delete;
        
				Field idfield = new Field("ID", id);
				method.AddField(idfield);

				batch.AddMethod(method);
			}
		
			XmlNode result = listws.UpdateListItems(folderid, batch.Serialize());
			Results<CalListItem> res = Results<CalListItem>.FromXml(result.OuterXml);


			int index = 0;
			foreach(Result<CalListItem> r in res.Result)
			{
				errorCodes[index] = Convert.ToUInt32(r.ErrorCode, 16);
				index++;
			}
		}

		public void DeleteFile(DBFile fileObject, string remoteFilePath)	
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}
            
			if(fileObject == null)
			{
				throw new ArgumentNullException("fileObject");
			}
            
			if(string.IsNullOrEmpty(remoteFilePath))
			{
				throw new ArgumentNullException("remoteFilePath");
			}


			Logger.Debug("DeleteFile::relativeRemotePath: {0}", fileObject.PermaLink);
			
			davProtocol.DeleteFile(fileObject.PermaLink);
		}

		/// <summary>
		/// Downloads the file from its permalink to LocalPath. Start, local-file-creation and
		/// zero-progress signals are sent in that order before the transfer, and complete is sent
		/// after it. Any exception is logged and reported as an abort instead of being thrown, and
		/// the WebClient is always disposed.
		/// </summary>
		public void DownloadFile(DBFile fileObject, FileDownload fileDownload)	
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			WebClient downloadWS = new WebClient();

			//second parameter telling to escape -- may not be 100% right
			//this will always be false since it assumes character chars
			//are already escaped once
			Uri remoteUri = new Uri(fileObject.PermaLink, false);

			// The permalink is re-serialised as an escaped absolute URI before it is passed to
			// WebClient.
			String remoteFilePath =
				remoteUri.GetComponents(UriComponents.AbsoluteUri,
				                        UriFormat.UriEscaped);

			Logger.Debug("remote file path: {0}", remoteFilePath);
			Logger.Debug("local file path: {0}", fileDownload.LocalPath);
			

			downloadWS.Credentials = this.credentials;
			downloadWS.BaseAddress = this.serverUrl;
			

			try
			{
				fileDownload.SignalStart();
				// An existing local file is deleted first, so a failed download cannot leave the
				// old copy looking current.
				if(File.Exists(fileDownload.LocalPath))
					File.Delete(fileDownload.LocalPath);
				fileDownload.SignalLocalFileCreation();
				fileDownload.SignalUpdate(0);
				downloadWS.DownloadFile(remoteFilePath, fileDownload.LocalPath);
				fileDownload.SignalComplete();
			}
			catch(Exception ex)
			{
				//just report the error to DICE, don't rethrow!
				Logger.Error(ex.Message);
				Logger.Error(ex.StackTrace);
				fileDownload.SignalAbort();
			}
			finally
			{
				downloadWS.Dispose();
			}
		}

		/// <summary>
		/// Works like DownloadFile, but validates its arguments and marks the downloaded copy
		/// read-only, since it is a past version. The read-only attribute is set before completion
		/// is signalled.
		/// </summary>
		public void DownloadFileVersion(DBFileVersion fileVersionObject, FileDownload fileDownload)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

            
			if(fileVersionObject == null)
			{
				throw new ArgumentNullException("fileVersionObject");
			}
            
			if(fileDownload == null)
			{
				throw new ArgumentNullException("fileDownload");
			}

            
			Logger.Debug("SharePointWorkspaceProvider::DownloadFileVersion - called");
            

			WebClient downloadWS = new WebClient();

			//second parameter telling to escape -- may not be 100% right
			//this will always be false since it assumes character chars
			//are already escaped once
			Uri remoteUri = new Uri(fileVersionObject.PermaLink, false);
			String remoteFilePath =
				remoteUri.GetComponents(UriComponents.AbsoluteUri,
				                        UriFormat.UriEscaped);

			Logger.Debug("remote file path: {0}", remoteFilePath);
			Logger.Debug("local file path: {0}", fileDownload.LocalPath);
			

			downloadWS.Credentials = this.credentials;
			downloadWS.BaseAddress = this.serverUrl;
			

			try
			{
				fileDownload.SignalStart();
				if(File.Exists(fileDownload.LocalPath))
					File.Delete(fileDownload.LocalPath);
				fileDownload.SignalLocalFileCreation();
				fileDownload.SignalUpdate(0);

				downloadWS.DownloadFile(remoteFilePath, fileDownload.LocalPath);

				// Because this runs inside the try block, a failure to set the attribute also ends
				// in SignalAbort.
				File.SetAttributes(fileDownload.LocalPath, FileAttributes.ReadOnly);

				fileDownload.SignalComplete();
			}
			catch(Exception ex)
			{
				//just report the error to DICE, don't rethrow!
				Logger.Error(ex.Message);
				Logger.Error(ex.StackTrace);
				fileDownload.SignalAbort();
			}
			finally
			{
				downloadWS.Dispose();
			}
		}

		/// <summary>
		/// Asks the Lists service for changes since timestamp and replaces timestamp with the one
		/// the server returns, ready for the next call. RowData[0] holds changed items, which
		/// become components. When there is a second row set, it carries deleted item IDs.
		/// </summary>
		public IList<Evolution.CalComponent> GetCalendarItemChanges(string workspaceid, 
			string folderid, ref string timestamp, ref string[] ids)
		{
			Lists listws = new Lists();
			listws.PreAuthenticate = true;
			listws.Credentials = credentials;
			listws.CookieContainer = cookieContainer;

			DBWorkspace ws = GetWorkspaceFromID(workspaceid);
			listws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Lists.asmx";
			
			XmlDocument doc = new XmlDocument();
			XmlElement view = doc.CreateElement("ViewFields");

			// An empty timestamp is sent as null rather than as an empty string.
			if(string.IsNullOrEmpty(timestamp))
			{
				timestamp= null;
			}

			XmlNode result = listws.GetListItemChanges(folderid, view, timestamp, null);
			Console.WriteLine(result.OuterXml);
			ListItems<CalListItem> items = ListItems<CalListItem>.FromXml(result.OuterXml);
			List<Evolution.CalComponent> complist = new List<Evolution.CalComponent>();

			// get the timestamp returned in the SharePoint webservice request
			// so that the next refresh request it will continue from where we
			// left off
			timestamp = items.TimeStamp;
            
			if(items.RowData[0].ItemCount != 0)
			{
				foreach(CalListItem item in items.RowData[0].ListItems)
				{
					CalComponent comp = SpCalUtil.CalItemToComp(item);
					complist.Add(comp);
				}
			}
			// ids comes back null when the response has only one row set. When the second set is
			// present but empty, it becomes the single entry "-1", so callers can tell the two
			// cases apart.
			ids = null;

			//if the RowData array has two members then we have two types of entities, changed entities, and deleted entities so process the IDs (always string - it's Guid)
			if(items.RowData.GetLength(0) == 2)
			{
				if(items.RowData[1].ItemCount != 0)
				{
					ids = new string[items.RowData[1].ItemCount];
					for(int j = 0; j < items.RowData[1].ItemCount; j++)
					{
						ids[j] = Convert.ToString(items.RowData[1].ListItems[j].ID);
					}
				}
				else
				{
					ids = new string[1];
					ids[0] = Convert.ToString(-1);
				}
			}

			return complist;

		}

		// should get file by id, where parent id is probably unknown
		// this is used less often then GetFileByParentID so it's not optimized
		public DBFile GetFileByID(string workspaceid, string parentid, string fileid)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			if(string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}
            
			if(string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}
            
			if(string.IsNullOrEmpty(fileid))
			{
				throw new ArgumentNullException("fileid");
			}

			HttpStatusCode httpStatus;
			DBFile dbf = null;

			DavResource[] resources;
			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			// get the file using a cache if it exists
			DBFile cachedFile = null;
			// A lookup failure in FolderManager is treated the same as not finding the file.
			try
			{
				cachedFile = FolderManager.GetFileByID(fileid);
			}
			catch{}

			if(cachedFile == null)
			{
				// unless we get a cache hit everytime we need to get a file block looking
				// again for permalinks

				// propfind (Greedy) on the ws
				resources = null;
				// A depth of -1 asks for the whole tree under the workspace, without dead
				// properties. Index 0, the workspace itself, is skipped, and collections are
				// skipped too; the first file whose derived ID equals fileid supplies the
				// permalink.
				httpStatus = davProtocol.PropFindOnCollection(ws.PermaLink, -1, false, 
					null, out resources);

				if(httpStatus == HttpStatusCode.OK && resources != null)
				{
					// recursively find all the child folders until we
					// one with the id we want -- the brute force way
					for(int i = 1; i < resources.Length; i++)
					{
						if(resources[i].IsCollection)
						{
							continue;
						}
						string etag = resources[i].ETag.Trim(new char[]{'"'}).Split(new char[]{','})[0].Trim(new char[]{'{', '}'});
						if(string.Compare(fileid, etag, false) == 0)
						{
							cachedFile = new DBFile();
							cachedFile._ID = etag;
							cachedFile._PermaLink = resources[i].HRef;
							break;
						}
					}
				}
			}

			if(cachedFile != null)
			{
				// we have the permalink to the freaking file let's get some properites
				resources = null;
				// A second depth-0 request on the permalink fetches the file's own properties,
				// including dead properties. If this request fails, FileNotFoundException follows.
				httpStatus = davProtocol.PropFindOnCollection(cachedFile.PermaLink,
					0, true, requestedDeadProperties, out resources);

				if(httpStatus == HttpStatusCode.OK && resources != null)
				{
					dbf = FileResourceToDBFile(ws, parentid, resources[0]);
				}
			}

			if(dbf == null)
			{
				throw new FileNotFoundException(fileid);
			}
          
			return dbf;
		}

		/// <summary>
		/// Lists the files directly inside parentid using a depth-1 PROPFIND. When parentid equals
		/// the workspace ID (case-insensitive), the workspace root is listed; otherwise the URL
		/// comes from BuildRelativeFolderPath. A request that does not return OK yields an empty
		/// list.
		/// </summary>
		public IList<DBFile> GetFiles(string workspaceid, string parentid, int maxReturned)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			if(string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}
            
			if(string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}
            
			List<DBFile> dbfilelist = new List<DBFile>();
			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			String parentURL = null;

			// support for folders in the root of document library
			if(string.Compare(workspaceid, parentid, true) == 0)
			{
				// Top Level Workspace
				parentURL = ws.PermaLink;
			}
			else
			{
				parentURL = ws.PermaLink.TrimEnd(new char[]{'/'}) + 
					BuildRelativeFolderPath(ws, parentid);
			}

			Logger.Debug("PropFind on: {0}", parentURL);
			DavResource[] resources = null;
			HttpStatusCode httpStatus = davProtocol.PropFindOnCollection(parentURL, 
				1, true, requestedDeadProperties, out resources);

			// resource[0] is the collection itself so just ignore it
			// it also includes other collections which we need to filter
			if(httpStatus == HttpStatusCode.OK && resources != null && resources.Length > 1)
			{
				// Index 0 is skipped because it describes the requested collection itself.
				for(int i = 1; i < resources.Length; i++)
				{
					if(resources[i].IsCollection)
					{
						continue;
					}

					dbfilelist.Add(FileResourceToDBFile(ws, parentid, resources[i]));
				}
			}

			return dbfilelist;
		}

		// should get folder by id, where parent id is probably unknown
		// this is used less often then GetFoldersByParentID so it's not optimized
		public DBFolder GetFolderByID(string workspaceid, string parentid, string folderid)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			if(string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}
            
			if(string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}
            
			if(string.IsNullOrEmpty(folderid))
			{
				throw new ArgumentNullException("folderid");
			}

			DBFolder df = null;

			HttpStatusCode httpStatus;
			DavResource[] resources;
			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			// get the folder using a cache if it exists
			DBFolder cachedFolder = null;
			try
			{
				cachedFolder = FolderManager.GetFolderByID(folderid);
			}
			catch{}

			if(cachedFolder == null)
			{
				// unless we get a cache hit everytime we need to get a folder block looking
				// again for permalinks

				// propfind (Greedy) on the ws
				httpStatus = davProtocol.PropFindOnCollection(ws.PermaLink, -1, false, 
					requestedDeadProperties, out resources);

				if(httpStatus == HttpStatusCode.OK && resources != null &&
					resources.Length > 1)
				{
					// recursively find all the child folders until we
					// one with the id we want -- the brute force way
					for(int i = 1; i < resources.Length; i++)
					{
						if(!resources[i].IsCollection)
						{
							continue;
						}

						string etag = resources[i].ETag.Trim(new char[]{'"'}).Split(new char[]{','})[0].Trim(new char[]{'{', '}'});
						if(string.Compare(folderid, etag, false) == 0)
						{
							cachedFolder = new DBFolder();
							cachedFolder._ID = etag;
							cachedFolder._PermaLink = resources[i].HRef;
							break;
						}
					}
				}

			}

			if(cachedFolder != null)
			{
				// we have the permalink to the freaking folder let's get some properites
				resources = null;
				httpStatus = davProtocol.PropFindOnCollection(cachedFolder.PermaLink,
					0, true, requestedDeadProperties, out resources);

				if(httpStatus == HttpStatusCode.OK && resources != null)
				{
					df = CollectionResourceToDBFolder(ws, parentid, resources[0]);
				}
			}

			if(df == null)
			{
				throw new FolderNotFoundException(folderid);
			}

			return df;
		}

		/// <summary>
		/// Lists the child folders of folderid with a depth-1 PROPFIND, leaving out hidden
		/// collections and those named in excludedFolders. Authentication is checked only after the
		/// arguments.
		/// </summary>
		public IList<DBFolder> GetFolders(string workspaceid, string folderid, int maxReturned)
		{
			if(string.IsNullOrEmpty(workspaceid))
			{
				throw new ArgumentNullException("workspaceid");
			}
            
			if(string.IsNullOrEmpty(folderid))
			{
				throw new ArgumentNullException("folderid");
			}

			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}
            
			List<DBFolder> dbfolderlist = new List<DBFolder>();
			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			Logger.Debug("workspace url: {0}", ws.PermaLink);

			String parentPath = null;

			// support for folders in the root of document library
			if(string.Compare(workspaceid, folderid, true) == 0)
			{
				// Top Level Workspace
				parentPath = ws.PermaLink;
			}
			else
			{
				parentPath = ws.PermaLink.TrimEnd(new char[]{'/'})
					+ BuildRelativeFolderPath(ws, folderid);
			}

			//PROPFIND @depth 1
			DavResource[] resources = null;
			HttpStatusCode httpStatus = davProtocol.PropFindOnCollection(parentPath, 1, true, 
				requestedDeadProperties, out resources);

			// resource[0] is the collection itself so just ignore it
			// it also includes other collections which we need to filter
			if(httpStatus == HttpStatusCode.OK && resources != null)
			{
				for(int i = 1; i < resources.Length; i++)
				{
					if(!resources[i].IsCollection)
					{

						continue;
					}

					// check hidden property before adding
					bool hide = false;
					if(resources[i].DeadProperties.Count > 0)
					{
						foreach(DavProperty prop in resources[i].DeadProperties)
						{
							// The attribute value is parsed as a decimal integer. "2" sets
							// FileAttributes.Hidden, so that folder is skipped. A value that
							// cannot be parsed leaves the attributes at 0, and the folder is kept.
							if(string.Compare(prop.Name, "Win32FileAttributes", true) == 0)
							{
								FileAttributes attr = (FileAttributes) 0;
								try
								{
									attr = (FileAttributes) Int32.Parse(prop.Value);
								}
								catch{}

								if((attr & FileAttributes.Hidden) == FileAttributes.Hidden)
								{
									hide = true;
								}
								break;
							}
						}

						if(hide)
						{
							continue;
						}
					}
					

					// verify this folder is acceptable
					int x = 0;
					// x reaches excludedFolders.Length only when no name matched. Any smaller
					// value means the folder is excluded.
					for(; x < excludedFolders.Length; x++)
					{
						if(string.Compare(resources[i].DisplayName, excludedFolders[x], true) == 0)
						{
							break;
						}
					}
					if(x != excludedFolders.Length)
					{
						continue;
					}

					dbfolderlist.Add(CollectionResourceToDBFolder(ws, folderid, resources[i]));
				}
			}

			return dbfolderlist;
		}

		/// <summary>
		/// The reported capabilities are authenticate, download and upload.
		/// </summary>
		public ProviderInformation GetProviderInformation()
		{
			ProviderCapabilities caps = ProviderCapabilities.CanAuthenticate |
				ProviderCapabilities.CanDownloadFile |
				ProviderCapabilities.CanUploadFile;
			ProviderInformation pi = new ProviderInformation(ID, Name, caps);
			return pi;
		}

		public DBWorkspace GetWorkspaceByID(string id)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			if(string.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException("id");
			}
			return GetWorkspaceFromID(id);
		}

		/// <summary>
		/// Resolves userid to a username through the local UserManager and then asks the UserGroup
		/// service for that user; the first child of the reply is converted. The
		/// UserNotFoundException for an empty reply is caught by the same handler as other errors,
		/// logged and thrown again. parentid is only validated.
		/// </summary>
		public DBUser GetUserByID(string parentid, string userid)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}
			if(string.IsNullOrEmpty(parentid))
			{
				throw new ArgumentNullException("parentid");
			}
			if(string.IsNullOrEmpty(userid))
			{
				throw new ArgumentNullException("userid");
			}

			DBUser dbu= null;
			
			try
			{
				DBUser user = UserManager.GetUserByID(userid);

				XmlNode node = userws.GetUserInfo(user.Username);

				if(node != null && node.HasChildNodes)
				{
					dbu = XmlUserNodeToDBUser(node.FirstChild);
				}
				else
				{
					throw new UserNotFoundException(userid);
				}
			}
			catch(Exception e)
			{
				Logger.Error("{0}", e);
				throw e;
			}
			return dbu;
		}

		/// <summary>
		/// The argument is ignored; the result reflects only the last Authenticate call on this
		/// instance.
		/// </summary>
		public bool IsAuthenticated(string serverurl)
		{
			return authenticated;
		}

		public string LockFile(Session session, DBFile dbFile)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}
            
			if(dbFile == null)
			{
				throw new ArgumentNullException("dbFile");
			}

			string locktoken = null;
			HttpStatusCode httpStatus = davProtocol.LockFile(dbFile.PermaLink,
				session.Credentials.Domain + "\\" + session.Credentials.UserName,
				ref locktoken);

			Logger.Debug("Return status from lock: {0}", httpStatus);
			if(httpStatus == HttpStatusCode.OK)
			{
				return locktoken;
			}

			return null;
		}

		public void UnlockFile(Session session, DBFile dbFile, string lockToken)
		{
			if(dbFile == null)
			{
				throw new ArgumentNullException("dbFile");
			}
			if(string.IsNullOrEmpty(lockToken))
			{
				throw new ArgumentNullException("lockToken");
			}

			throw new NotImplementedException("UnlockFile not implemented");
		}

		/// <summary>
		/// Sends a single modify method in a batch and reads only the first result. On NOERROR,
		/// newComp is updated from the server's item and returned; otherwise null is returned and
		/// errorCode holds the parsed hex code.
		/// </summary>
		public Evolution.CalComponent ModifyCalendarItem(string workspaceid, string folderid, Evolution.CalComponent newComp, 
			Evolution.CalComponent oldComp, ref uint errorCode)
		{
			Lists listws = new Lists();
			listws.PreAuthenticate = true;
			listws.Credentials = credentials;
			listws.CookieContainer = cookieContainer;

			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			listws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Lists.asmx";
			Batch<ListItemMethod> batch = new Batch<ListItemMethod>();

			batch.onError = OnError.Continue;

			ListItemMethod method = SpCalUtil.CreateMethodForModifyComp(oldComp, newComp);
			batch.AddMethod(method);

			XmlNode result = listws.UpdateListItems(folderid, batch.Serialize());
			Results<CalListItem> res = Results<CalListItem>.FromXml(result.OuterXml);
			//SETTING TIMEZONE poses a problem when reading back the SP datetime field
			// According to the SDK there is no solution but to ignore it
			// See: http://msdn.microsoft.com/en-us/library/ms455454.aspx
			Result<CalListItem> r = res.Result[0];

			CalComponent comp = null;				

			// if errorcode is zero the modification was successful
			errorCode = Convert.ToUInt32(r.ErrorCode, 16);

			if(errorCode == (uint)MSSharePointErrorCodes.NOERROR)
			{
				SpCalUtil.UpdateCompFromResultItem(ref newComp, r.ListItem);
				comp = newComp;
			}
			return comp;
		}

		/// <summary>
		/// Works the same way as DeleteCalendarItems: one Delete method per ID, with codes written
		/// back by position into the caller's array.
		/// </summary>
		public void RemoveCalendarItems(string workspaceid,
			string folderid, string[] ids, ref uint[] errorCodes)
		{
			Lists listws = new Lists();
			listws.PreAuthenticate = true;
            listws.Credentials = credentials;
            listws.CookieContainer = cookieContainer;

			DBWorkspace ws = GetWorkspaceFromID(workspaceid);

			listws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Lists.asmx";
			Batch<ListItemMethod> batch = new Batch<ListItemMethod>();

			// Turn on error continuation to delete as many events as possible
			batch.onError = OnError.Continue;

			foreach (string id in ids)
			{
				ListItemMethod method = new ListItemMethod();
				method.Cmd = MethodCmd.Delete;
        
				Field idfield = new Field("ID", id);
				method.AddField(idfield);

				batch.AddMethod(method);
			}
		
			XmlNode result = listws.UpdateListItems(folderid, batch.Serialize());
			Results<CalListItem> res = Results<CalListItem>.FromXml(result.OuterXml);

			int index = 0;
			foreach(Result<CalListItem> r in res.Result)
			{
				errorCodes[index] = Convert.ToUInt32(r.ErrorCode, 16);
				index++;
			}
		}

		/// <summary>
		/// Uploads the local file under /SiteDirectory and fills in the permalink if the object has
		/// none. The remote name is RemoteFilename when set, otherwise Name. Failures signal abort
		/// on fileUpload before the exception leaves the method.
		/// </summary>
		public void UploadFile(DBFile fileObject, FileDownload fileUpload)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

            
			// Example: RemotePath "/team/docs/" and file "a.pdf" give the destination
			// "/SiteDirectory/team/docs/a.pdf".
			string filename = (!String.IsNullOrEmpty(fileObject.RemoteFilename)) ?
				fileObject.RemoteFilename : fileObject.Name;

			fileUpload.SignalStart();

			// does the remote destination directory exist
			string remoteDestinationFilepath = 
				String.Format("/SiteDirectory/{0}/{1}",
				fileUpload.RemotePath.Trim(new char[]{'/'}),
				filename);
			String contentType;
			// The content type comes from the last dot-separated part, so "report.v2.pdf" is
			// looked up as "pdf". A name with no dot falls back to text/plain.
			String[] parseExt = filename.Split('.');
			//assume text
			if(parseExt.Length > 1) {
				contentType = MimeType.GetMimeType(parseExt[parseExt.Length-1]);
			} else {
				contentType = "text/plain";
			}

			Logger.Debug("calling dav to upload file to: {0}", remoteDestinationFilepath);

			// create options that will create the destination directory if it doesn't already exist
			// we need this option for local files dragged and dropped that are outside of a workspace
			bool createDestinationFolders = true;

			HttpStatusCode status;
			try
			{
				status = davProtocol.UploadFile(createDestinationFolders, 
					remoteDestinationFilepath, fileObject.LocalPath, contentType);
			}
			catch
			{
				fileUpload.SignalAbort();
				throw;
			}
			
			// Only OK and Created count as success for the permalink update. A status of 300 or
			// above aborts and throws, while any other 2xx status still reaches SignalComplete
			// without setting the permalink.
			if(status == HttpStatusCode.OK || status == HttpStatusCode.Created)
			{
				if(String.IsNullOrEmpty(fileObject.PermaLink))
				{
					//need to fill in the permalink
					Logger.Debug("updating the permalink");
					fileObject._PermaLink = 
						string.Format("{0}{1}", this.serverUrl.TrimEnd(new char[] {'/'}), remoteDestinationFilepath);
				}
			}
			else if((int) status >= 300)
			{
				fileUpload.SignalAbort();
				throw new WebException(string.Format("Upload to {0} failed: {1}", remoteDestinationFilepath, status));
			}
			fileUpload.SignalComplete();
		}

		#endregion
	}

}
