/*
 * Implements the site-level operations of the SharePoint provider. Each public method first
 * requires a signed-in provider, then asks SharePoint over WebDAV or a SOAP service and converts
 * the reply into the daemon's DB objects. GetWorkspaces lists site directory collections and gives
 * each one every site user from GetUsers as a member. It also caches each workspace by ID.
 * GetFileVersions and GetCalendarFolders resolve the workspace through GetWorkspaceFromID, then
 * build a per-site service client from that workspace's PermaLink, sharing the provider's
 * credentials and cookies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;

using SharePoint;
using SharePointServices;

namespace Novell.IceDesktop
{
	// The site-wide calls of the SharePoint provider: sites, users, versions
	// and calendars
	public partial class SharePointWorkspaceProvider
	{
		public IList<DBWorkspace> GetWorkspaces()
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			List<DBWorkspace> workspaces = new List<DBWorkspace>();
			DavResource[] resources = null;
			// With depth 1, the response holds the site directory and its immediate children.
			HttpStatusCode httpStatus = davProtocol.PropFindOnCollection(
				serverUrl.TrimEnd(new char[]{'/'}) + "/SiteDirectory/", 1, false, null, out resources);

			// resource[0] is the site directory itself
			if(httpStatus == HttpStatusCode.OK && resources != null)
			{
				// a site's members are the site's users
				IList<DBUser> siteUsers = GetUsers(Int32.MaxValue);
				// A non-OK status, or no parsed resources, leaves the list empty rather than
				// throwing.
				for(int i = 1; i < resources.Length; i++)
				{
					if(!resources[i].IsCollection)
					{
						continue;
					}

					// The ETag's GUID becomes the workspace ID: a tag like "{AB12},3" loses its
					// quotes, keeps the part before the comma and drops the braces, leaving AB12.
					string id = resources[i].ETag.Trim(new char[]{'"'}).Split(new char[]{','})[0].Trim(new char[]{'{', '}'});
					DBWorkspace ws = new DBWorkspace(id, resources[i].DisplayName, Utility.GetCurrentUserID());
					ws._ParentID = id;
					ws._PermaLink = resources[i].HRef;
					ws._CreationTime = resources[i].CreationTime;
					ws._ModifiedTime = resources[i].ModifiedTime;
					foreach (DBUser user in siteUsers)
					{
						// Every workspace gets the same member list: all non-excluded users of the
						// site.
						ws._Members.Add(user.ID);
					}

					lock(workspaceCache)
					{
						// A workspace with the same ID replaces the earlier cache entry, and the
						// lock guards against concurrent provider calls.
						workspaceCache[id] = ws;
					}
					workspaces.Add(ws);
				}
			}

			return workspaces;
		}

		public IList<DBUser> GetUsers(int maxReturned)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			List<DBUser> users = new List<DBUser>();
			XmlNode node = userws.GetUserCollectionFromSite();

			// The local-name test matches User elements in any namespace, at any depth of the
			// reply.
			foreach(XmlNode userNode in node.SelectNodes("//*[local-name()='User']"))
			{
				// Accounts whose Sid appears in excludedAccounts are skipped and do not count
				// toward maxReturned.
				if(Array.IndexOf(excludedAccounts, userNode.Attributes["Sid"].Value) >= 0)
				{
					continue;
				}

				users.Add(XmlUserNodeToDBUser(userNode));
				// The limit is checked only after an add, so a maxReturned of zero or less still
				// returns one user when any qualifies.
				if(users.Count >= maxReturned)
				{
					break;
				}
			}

			return users;
		}

		public DBUser GetCurrentUser()
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			XmlNode node = userws.GetUserInfo(credentials.UserName);
			if(node == null || !node.HasChildNodes)
			{
				throw new UserNotFoundException(credentials.UserName);
			}

			// Only the first child of the reply is converted.
			return XmlUserNodeToDBUser(node.FirstChild);
		}

		// the earlier versions of the file; the current one is marked with '@'
		public IList<DBFileVersion> GetFileVersions(DBFile dbFile)
		{
			if(!authenticated)
			{
				throw new NotAuthenticatedException();
			}

			if(dbFile == null)
			{
				throw new ArgumentNullException("dbFile");
			}

			DBWorkspace ws = GetWorkspaceFromID(dbFile.WorkspaceID);
			Versions versionws = new Versions();
			versionws.PreAuthenticate = true;
			versionws.Credentials = credentials;
			versionws.CookieContainer = cookieContainer;
			// The Versions service is addressed per site, so a new client is built for each call.
			versionws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Versions.asmx";

			string fileName = dbFile.PermaLink.Substring(ws._PermaLink.TrimEnd(new char[] {'/'}).Length).TrimStart(new char[] {'/'});
			XmlNode node = versionws.GetVersions(fileName);

			List<DBFileVersion> versions = new List<DBFileVersion>();
			foreach(XmlNode result in node.SelectNodes("//*[local-name()='result']"))
			{
				string number = result.Attributes["version"].Value;
				// Entries whose number starts with '@' are skipped, so only the earlier versions
				// are returned.
				if(number.StartsWith("@"))
				{
					continue;
				}

				DBFileVersion version = new DBFileVersion();
				// The version ID joins the file ID and the version number, such as "<fileID>:2.0",
				// so IDs stay unique across a file's versions.
				version._ID = dbFile.ID + ":" + number;
				version._WSID = dbFile.WorkspaceID;
				version._ParentID = dbFile.ID;
				version._Name = dbFile.Name;
				version._VersionNumber = number;
				version._PermaLink = result.Attributes["url"].Value;
				version._ModifiedTime = DateTime.Parse(result.Attributes["created"].Value);
				version._ModifierID = result.Attributes["createdBy"].Value;
				version._Comment = result.Attributes["comments"].Value;
				version._Size = ulong.Parse(result.Attributes["size"].Value);
				versions.Add(version);
			}

			return versions;
		}

		public IList<CalendarFolder> GetCalendarFolders(string workspaceid)
		{
			Lists listws = new Lists();
			listws.PreAuthenticate = true;
			listws.Credentials = credentials;
			listws.CookieContainer = cookieContainer;

			DBWorkspace ws = GetWorkspaceFromID(workspaceid);
			listws.Url = ws._PermaLink.TrimEnd(new char[] {'/'}) + "/_vti_bin/Lists.asmx";

			List<CalendarFolder> folders = new List<CalendarFolder>();
			foreach(XmlNode list in listws.GetListCollection().SelectNodes("//*[local-name()='List']"))
			{
				// Keeps only lists built from the events-list template, compared as the template
				// number in text form.
				if(list.Attributes["ServerTemplate"].Value != ((int) ListType.EventsList).ToString())
				{
					continue;
				}

				CalendarFolder folder = new CalendarFolder();
				folder._ID = list.Attributes["ID"].Value;
				folder._Name = list.Attributes["Title"].Value;
				folder._WSID = workspaceid;
				// Calendar folders sit directly under the workspace, so the workspace ID serves as
				// both owner and parent.
				folder._ParentID = workspaceid;
				folders.Add(folder);
			}

			return folders;
		}
	}
}
