/*
 * Wraps two native web-service client libraries, one for the main service and one for search,
 * behind a process-wide singleton. CreateInstance stores the server URL and credentials.
 * WSAuthenticate derives the two endpoint URLs and opens a native handle to each. Every WS* call
 * after that checks its handle and throws NotAuthenticatedException while the handle is zero. Most
 * calls parse the server's XML into an XmlDocument, and null or empty results and nonzero native
 * status codes become exceptions. WSDisconnect, also run by the finalizer, releases both handles
 * and zeroes them.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;

namespace Novell.IceDesktop
{
	internal class WSWrapper
	{
		/// <summary>
		/// The single instance; set once by CreateInstance and never cleared here, so a second
		/// CreateInstance in the same process throws.
		/// </summary>
		private static WSWrapper instance = null;
		/// <summary>
		/// Guards creation of instance; GetInstance reads it without taking this lock.
		/// </summary>
		private static Object locker;

		/// <summary>
		/// Appended to the server URL in WSAuthenticate unless the URL already contains it; the
		/// check ignores case.
		/// </summary>
		private static string webServicePath = "/ssf/ws/Facade";
		private static string searchWebServicePath = "/ssf/ws/SearchService";
		private string username;
		private string password;
		/// <summary>
		/// Native handles from icecore_initialize and icecore_search_initialize; IntPtr.Zero means
		/// not connected, which each WS* method checks before calling out.
		/// </summary>
		private IntPtr client;
		private IntPtr searchClient;

		private string serverUrl = "http://localhost:8080";

		static WSWrapper()
		{
			locker = new object();
		}

		/// <summary>
		/// Entry points of the main library icews; the icecore_search_* ones below come from
		/// icesearchws and take searchClient instead of client.
		/// </summary>
		[DllImport ("icews", EntryPoint = "icecore_cleanup")]
		private static extern int icecore_cleanup(IntPtr client);

		[DllImport ("icews", EntryPoint = "icecore_initialize")]
		private static
			extern
			IntPtr icecore_initialize (string serverUrl, string username, string password);

		[DllImport ("icews", EntryPoint = "icecore_getWorkspaceTreeAsXML")]
		private static extern string icecore_getWorkspaceTreeAsXML(IntPtr client, 
                                    long binderId);
        
		[DllImport ("icews", EntryPoint = "icecore_getTeamMembersAsXML")]
		private static extern string icecore_getTeamMembersAsXML(IntPtr client, 
		                                    long binderId);

		[DllImport ("icews", EntryPoint = "icecore_getFolderEntriesAsXML")]
		private static extern string icecore_getFolderEntriesAsXML(IntPtr client, 
                                    long binderId);

		[DllImport ("icews", EntryPoint = "icecore_getFolderEntryAsXML")]
		private static extern string icecore_getFolderEntryAsXML(IntPtr client, 
		                                    long binderId, long entryId, int attachments);
	
		[DllImport ("icews", EntryPoint = "icecore_uploadCalendarEntries")]
		private static extern int icecore_uploadCalendarEntries(IntPtr client, 
		                                    long folderId, string iCalAsXml);	


		[DllImport ("icews", EntryPoint = "icecore_addFolderEntry")]
		private static
			extern
			long icecore_addFolderEntry(IntPtr client, long binderID, string definitionID,
			                            string inputDoc, string attachedFilePath);
	
		[DllImport ("icews", EntryPoint = "icecore_modifyFolderEntry")]
		private static extern int icecore_modifyFolderEntry(IntPtr client, long binderID, long entryID, string inputDataAsXml);

		/// <summary>
		/// Writes the created folder's id into newBinderId; WSCreateFolder treats a return of 0 as
		/// success.
		/// </summary>
		[DllImport ("icews", EntryPoint = "icecore_addFolder")]
		private static extern int icecore_addFolder(IntPtr client, long parentBinderID,
		                                            long binderConfigID, string title,
		                                            ref IntPtr newBinderId);


		[DllImport ("icews", EntryPoint = "icecore_getDefinitionConfigAsXML")]
		private static extern string icecore_getDefinitionConfigAsXML(IntPtr client);

		[DllImport ("icews", EntryPoint = "icecore_getPrincipalAsXML")]
		private static extern int icecore_getPrincipalAsXML(IntPtr client, long binderId, long principalId, out string xmlResult);

        [DllImport ("icesearchws", EntryPoint = "icecore_search_cleanup")]
		private static extern int icecore_search_cleanup(IntPtr client);

		[DllImport ("icesearchws", EntryPoint = "icecore_search_initialize")]
		private static extern IntPtr icecore_search_initialize (string serverUrl, string username, string password);

		[DllImport ("icews", EntryPoint = "icecore_getTeamsAsXML")]
		private static extern int
			icecore_getTeamsAsXML (IntPtr client, out string result);

		[DllImport ("icesearchws", EntryPoint = "icecore_search_getHotContentAsXML")]
		private static extern int
			icecore_search_getHotContentAsXML (IntPtr client, string hotType, out string xmlResult);
		
		internal string ServerUrl {
			get { return serverUrl; }
		}
		
		internal string Username {
			get { return username; }
		}

		/// <summary>
		/// Private Simple Constructor
		/// </summary>
		/// <param name="serverUrl">
		/// A <see cref="System.String"/>
		/// </param>
		/// <param name="username">
		/// A <see cref="System.String"/>
		/// </param>
		/// <param name="password">
		/// A <see cref="System.String"/>
		/// </param>
		private WSWrapper (string serverUrl, string username, string password)
		{
			// A null or empty URL keeps the field's initial value.
			if (!string.IsNullOrEmpty (serverUrl)) {
				this.serverUrl = serverUrl;
			}
			this.username = username;
			this.password = password;

			// Only the server and username are logged; the password is not.
			Logger.Debug ("Credentials");
			Logger.Debug ("\tServer: {0}", this.serverUrl);
			Logger.Debug ("\tUsername: {0}", this.username);
		}

		/// <summary>
		/// Serializes xml with indentation through a UTF-8 XmlTextWriter into memory and reads it
		/// back as a string.
		/// </summary>
		internal static string PrettyPrintXml (XmlDocument xml)
		{
			string result;

			System.IO.MemoryStream mStream = new System.IO.MemoryStream ();
			System.Xml.XmlTextWriter writer =
				new System.Xml.XmlTextWriter (mStream, System.Text.Encoding.UTF8);
			writer.Formatting = System.Xml.Formatting.Indented;
			xml.WriteContentTo (writer);
			// The writer must be flushed before reading, or output still buffered in it would be
			// missing from the result.
			writer.Flush ();
			mStream.Flush ();

			//Rewind the stream and read it back
			mStream.Position = 0;
			// ReadToEnd starts at the rewound position; the writer leaves the stream at its end,
			// so without the rewind the result would be empty.
			result = new System.IO.StreamReader (mStream).ReadToEnd ();
			mStream.Close ();
			writer.Close ();
			
			return result;
		}

		/// <summary>
		/// Parses with XmlDocument.LoadXml; an empty or malformed string throws XmlException, which
		/// the WS* callers let propagate.
		/// </summary>
		private XmlDocument StringToDocument(string xml, string context)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml (xml);
			return document;
		}

		/// <summary>
		/// Releases the native handles if WSDisconnect was not called explicitly. WSDisconnect
		/// zeroes each handle, so after an explicit call this one finds nothing to release.
		/// </summary>
		~WSWrapper()
		{
			Logger.Debug ("WSWrapper dispose - called");
			WSDisconnect ();
		}

		/// <summary>
		/// Plain ordinal string equality against the password given at construction; a null
		/// password matches only null.
		/// </summary>
		internal bool WSIsPassword(string password) {
			if (password == this.password) {
				return true;
			}
			else
				return false;
		}

		/// <summary>
		///  Establish connection to backend
		/// </summary>
		internal void WSAuthenticate ()
		{
			// Derives the two endpoints from serverUrl. A bare server URL S gives S/ssf/ws/Facade
			// for the main service and S/ssf/ws/SearchService for search. An input of
			// S/ssf/ws/Facade is used as given for the main service, minus any trailing slash.
			// Search then uses the text before /ssf/ws/Facade plus the search path. A match at
			// index 0 counts as not found, because the test is less than 1.
			string hostUrl = serverUrl.TrimEnd('/');
			string hostSearchUrl = hostUrl;
			int servicePathIndex = serverUrl.ToLower ().LastIndexOf (webServicePath.ToLower ());
			if (servicePathIndex < 1) {
				hostUrl += webServicePath;
			} else {
				hostSearchUrl = serverUrl.Substring (0, servicePathIndex);
			}
			if (serverUrl.ToLower ().LastIndexOf (searchWebServicePath.ToLower ()) < 1) {
				hostSearchUrl += searchWebServicePath;
			}

			// A missing native library ends the whole process with exit code 1 rather than
			// throwing.
			try {
				client = icecore_initialize (hostUrl, username, password);
				searchClient = icecore_search_initialize (hostSearchUrl, username, password);
			} catch (DllNotFoundException e) {
				Logger.Debug ("\n** ERROR: icews DLL not found\n" +
				                      "** Use the 'icedaemon' wrapper, or set LD_LIBRARY_PATH" +
				                      e + "\n");
				Environment.Exit (1);
			}
			
			// Either handle being zero counts as a failed login even if the other succeeded; the
			// successful handle stays set until WSDisconnect.
			if (client == IntPtr.Zero || searchClient == IntPtr.Zero) {
				throw new ApplicationException ("Failed to authenticate to the icecore server");
			}
			
			// Once authenticated grab team information.
			WSGetTeams ();
		}

		/// <summary>
		/// Releases each handle that is set and zeroes it, so later WS* calls throw
		/// NotAuthenticatedException and a repeated call does nothing.
		/// </summary>
		internal void WSDisconnect ()
		{
			if (client != IntPtr.Zero) {
				icecore_cleanup (client);
				client = IntPtr.Zero;
			}
			if (searchClient != IntPtr.Zero) {
				icecore_search_cleanup (searchClient);
				searchClient = IntPtr.Zero;
			}
		}

		/// <summary>
		///  Create a folder
		/// </summary>
		/// <returns>
		/// New binderID for the folder.
		/// </returns>
		internal string WSCreateFolder (long binderID, FolderType type, string title)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			// Out value of icecore_addFolder, returned as its decimal string.
			IntPtr newBinderId = new IntPtr (0);
			long folderConfigID = 1;
			int ret;

			// Maps the folder type to a binder configuration id: Personal gives 1, Shared gives 2
			// and any other value gives 3. FolderType declares only the first two, so 3 is reached
			// only through a cast integer.
			switch (type) {
				case FolderType.Personal:
				folderConfigID = 1;
				break;
				case FolderType.Shared:
				folderConfigID = 2;
				break;
                default:
                folderConfigID = 3;
                break;
			}

			ret = icecore_addFolder (client, binderID, folderConfigID, title, ref newBinderId);
			// A nonzero native status returns null instead of throwing, unlike the query methods
			// below.
			if (ret != 0) {
				return null;
			}

			return newBinderId.ToString ();
		}

		/// <summary>
		///  Grab team information for the current user from the server.
		/// </summary>
		internal XmlDocument WSGetTeams ()
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
		
			string xmlTeams;
		
			// A nonzero status code is carried in WSGetTeamsException; on success xmlTeams is
			// parsed.
			int ret = icecore_getTeamsAsXML (client, out xmlTeams);
			if (ret != 0) {
				throw new WSGetTeamsException (ret);
			}

			XmlDocument document = StringToDocument(xmlTeams, "WSGetTeams");
			return document;
		}

		/// <summary>
		/// Get the entries for the specified binderID.
		/// </summary>
		/// <returns>
		/// Entries for the type of context being accessed.
		/// </returns>
		internal XmlDocument WSGetFolderEntries (long binderID)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			Logger.Debug ("Binder ID: {0}", binderID);
			string xmlFolder = icecore_getFolderEntriesAsXML (client, binderID);
			// A null or empty reply becomes NoFoldersException, which callers can tell apart from
			// a parse failure.
			if (string.IsNullOrEmpty(xmlFolder)) {
				throw new NoFoldersException ();
            }
        
			return StringToDocument (xmlFolder, "WSGetFolderEntries");
		}
		
		/// <summary>
		/// Both ids arrive as strings and go through long.Parse, so a null or non-numeric id throws
		/// before the native call. The native status is returned as is; elsewhere this class treats
		/// 0 as success.
		/// </summary>
		internal int WSModifyFolderEntry (string folderID, string entryID, string inputDataAsXml)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			int ret = icecore_modifyFolderEntry (client, long.Parse (folderID), 
				long.Parse (entryID), inputDataAsXml);
			
			return ret;
		}

		internal int WSUploadCalendarEntries (string folderID, string iCalAsXml)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			Logger.Debug ("called WSUploadCalendarEntries");
			Logger.Debug ("  Folder ID: {0}", folderID);
			Logger.Debug ("  XML-Calendar: {0}", iCalAsXml);
			
			// folderID follows the same parse rule; iCalAsXml is passed through unchanged.
			int ret = icecore_uploadCalendarEntries (client, long.Parse (folderID), iCalAsXml);
			return ret;
		}


		internal XmlDocument WSGetFolderEntry (string binderID, string entryID)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			Logger.Debug ("WSGetFolderEntry called");
			Logger.Debug ("  binder ID: {0}", binderID);
			Logger.Debug ("  entry ID: {0}", entryID);


			// The final argument 1 is passed as the native attachments flag.
			string xmlResult = icecore_getFolderEntryAsXML (client, 
					long.Parse (binderID), long.Parse (entryID), 1);

			// Null or empty means the entry was not found, and the exception carries both ids.
			if (string.IsNullOrEmpty(xmlResult)) {
				throw new FolderEntryNotFoundException (binderID, entryID);
			}

			return StringToDocument (xmlResult, "WSGetFolderEntry");
		}

		internal XmlDocument WSGetTeamMembers (long binderID)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			Logger.Debug ("Binder ID: {0}", binderID);

			string xmlResult = icecore_getTeamMembersAsXML (client, binderID);
			// Only null is checked; an empty string reaches LoadXml and throws XmlException
			// instead.
			if (xmlResult == null) {
				throw new ApplicationException ("icecore_getTeamMembersAsXML");
			}

			return StringToDocument (xmlResult, "WSGetTeamMembers");
		}

		/// <summary>
		///  Get the root folders for the the workspace id.
		/// </summary>
		internal XmlDocument WSGetWorkspaceTree (long binderID)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			string xmlResult = icecore_getWorkspaceTreeAsXML (client, binderID);
			if (xmlResult == null) {
				throw new ApplicationException (string.Format (
					"icecore_getWorkspaceTreeAsXML failed"));
			}
			
			XmlDocument document = StringToDocument (xmlResult, "WSGetWorkspaceTree");
			return document;
		}
		
		internal long WSAddFileToFolder (long folderID, string fileDocument, string path)
		{
			// Adds an entry with the File definition, using fileDocument as the entry XML and path
			// as the attached file; returns whatever icecore_addFolderEntry returns.
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			long entryId =
				icecore_addFolderEntry (client, folderID, BaseDefinition.File, fileDocument,
				                        path);

			return entryId;
		}

		internal long WSAddEntry (long folderID, string definition, string title,
		                          string content)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			// Builds the entry XML by hand. Definition, title and content go through
			// SecurityElement.Escape, so ampersands, angle brackets and quotes cannot break the
			// markup. Title is written twice, once as an attribute and once as the title element;
			// a title A&B appears as A&amp;B in both places.
			string entry =
				string.Format (
					"<entry binderId=\"{0}\" definitionId=\"{1}\"" +
					" title=\"{2}\" docNumber=\"1\" docLevel=\"1\">" +
					"<attribute name=\"title\" type=\"title\">" +
					"{3}</attribute><attribute name=\"description\" type=\"description\"" +
					" format=\"1\">" +
					"{4}</attribute></entry>", folderID,
					SecurityElement.Escape (definition), SecurityElement.Escape (title),
					SecurityElement.Escape (title), SecurityElement.Escape (content));
			long entryId =
				icecore_addFolderEntry (client, folderID, definition, entry, string.Empty);

			return entryId;
		}

		internal long WSAddBlogEntryToFolder (long folderID, string title, string content)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			// Same XML as WSAddEntry, but with the fixed Blog definition id inserted unescaped.
			string entry =
				string.Format (
					"<entry binderId=\"{0}\" definitionId=\"{1}\"" +
					" title=\"{2}\" docNumber=\"1\" docLevel=\"1\">" +
					"<attribute name=\"title\" type=\"title\">" +
					"{3}</attribute><attribute name=\"description\" type=\"description\"" +
					" format=\"1\">" +
					"{4}</attribute></entry>", folderID,
					BaseDefinition.Blog, SecurityElement.Escape (title),
					SecurityElement.Escape (title), SecurityElement.Escape (content));
			long blogId =
				icecore_addFolderEntry (client, folderID, BaseDefinition.Blog, entry,
				                        string.Empty);

			return blogId;
		}

		internal XmlDocument WSGetDefinitionConfiguration ()
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			string xmlResult = icecore_getDefinitionConfigAsXML (client);
			if (xmlResult == null) {
				throw new ApplicationException (string.Format (
					"icecore_getDefinitionConfigAsXML failed"));
			}
			
			return StringToDocument (xmlResult, "WSGetDefinitionConfiguration");
		}

		internal XmlDocument WSGetUserInformation (long binderID, long userID)
		{
			if (client == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			Logger.Debug ("WSGetUserInformation called");
			Logger.Debug ("  binderID: {0}\n  userID: {1}", binderID, userID);
			
			string xmlResult;
		
			// A failure code is raised as WSGetTeamsException, the same type WSGetTeams uses.
			int ret = icecore_getPrincipalAsXML (client, binderID, userID, out xmlResult);
			if (ret != 0) {
				throw new WSGetTeamsException (ret);
			}

			XmlDocument document = StringToDocument (xmlResult, "WSGetUserInformation");
			return document;
		}
		
		internal XmlDocument WSGetHotContent (string hotType)
		{
			// Hot content comes from the search service, so only searchClient is checked.
			if (searchClient == IntPtr.Zero) {
				throw new NotAuthenticatedException ();
			}
			
			Logger.Debug ("WSGetHotContent called");
			Logger.Debug ("  Type: {0}", hotType);
			
			string xmlResult;
		
			int ret = icecore_search_getHotContentAsXML (searchClient, hotType, out xmlResult);
			if (ret != 0) {
				throw new WSGetTeamsException (ret);
			}

			XmlDocument document = StringToDocument (xmlResult, "WSGetHotContent");
			return document;
		}

		internal static WSWrapper CreateInstance (string hostUrl, string user, string password)
		{
			// Creation is serialized on locker, so two racing callers cannot both create an
			// instance; the second one gets ApplicationException.
			lock (locker) {
				if (instance != null) {
					throw new ApplicationException (
						"WSWrapper instance already exists");
				}

				instance = new WSWrapper (hostUrl, user, password);
			}
			return instance;
		}
		
		internal static WSWrapper GetInstance ()
		{
			// Throws NotAuthenticatedException until CreateInstance has run; it does not check
			// whether WSAuthenticate succeeded.
			if (instance == null) {
				throw new NotAuthenticatedException ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Selects the configuration id in WSCreateFolder.
	/// </summary>
	internal enum FolderType
	{
		Personal,
		Shared
	}

	// definition ids of the Teaming entries that WSWrapper adds
	internal class BaseDefinition
	{
		internal static readonly string File = TeamingV11WorkspaceProvider.fileDefinition;
		internal static readonly string Blog = "402883b90cc53079010cc539bf260002";
	}
}
