/*
 * Defines the contract a remote workspace provider implements: authentication, browsing
 * workspaces, folders, files, versions and users, file transfer and locking, and calendar items.
 * It also defines the enums and the class that describe a provider. ProviderInformation pairs a
 * provider's ID and name with a Capabilities value built from ProviderCapabilities bits. The
 * download and upload methods take a FileDownload object from the caller. Several calendar methods
 * take ref arguments, so an implementation can write error codes, timestamps or ids back into the
 * caller's variables.
 */
namespace Novell.IceDesktop
{
/// <summary>
/// Each value is a distinct power of two, so several can be combined with bitwise OR into one
/// value.
/// </summary>
public enum ObjectUpdateFlags
{
	LocalCreate = 1,
	LocalUpdate = 2,
	LocalDelete = 4
}

/// <summary>
/// Members are not declared in numeric order, and tasks and calendaring use bits 20 and 21 (1048576
/// and 2097152). For example, basic file system plus file download gives 1 | 64 = 65.
/// </summary>
public enum ProviderCapabilities
{
	SupportsBasicFileSystem = 1,
	SupportsFileVersioning = 2,
	SupportsFolderCreation = 4,
	SupportsFolderDeletion = 8,
	SupportsFileLocks = 16,
	SupportsTasks = 1048576,
	SupportsCalendaring = 2097152,
	CanAuthenticate = 32,
	CanDownloadFile = 64,
	CanUploadFile = 128
}

public class ProviderInformation
{
	public string ID;
	public string Name;
	public ProviderCapabilities Capabilities;

	/// <summary>
	/// Stores the arguments exactly as given, with no null checks.
	/// </summary>
	public ProviderInformation(string id, string name, ProviderCapabilities caps)
	{
		ID = id;
		Name = name;
		Capabilities = caps;
	}
}

public interface RemoteWorkspaceInterface
{
	void Authenticate(string serverurl, string username, string password);

	Evolution.CalComponent[] CreateCalendarItems(string workspaceid, string folderid, Evolution.CalComponent[] comps, ref uint[] errorCodes);

	void DeleteCalendarItems(string workspaceid, string folderid, string[] ids, ref uint[] errorCodes);

	void DownloadFile(DBFile fileObject, FileDownload fileDownload);

	void DownloadFileVersion(DBFileVersion fileVersionObject, FileDownload fileDownload);

	void DeleteFile(DBFile fileObject, string remoteFilePath);

	DBUser GetCurrentUser();

	DBFile GetFileByID(string workspaceid, string parentid, string fileid);

	System.Collections.Generic.IList<DBFileVersion> GetFileVersions(DBFile dbFile);

	System.Collections.Generic.IList<CalendarFolder> GetCalendarFolders(string workspaceid);

	System.Collections.Generic.IList<Evolution.CalComponent> GetCalendarItemChanges(string workspaceid, string folderid, ref string timestamp, ref string[] ids);

	System.Collections.Generic.IList<DBFile> GetFiles(string workspaceid, string parentid, int maxReturned);

	DBFolder GetFolderByID(string workspaceid, string parentid, string folderid);

	System.Collections.Generic.IList<DBFolder> GetFolders(string workspaceid, string parentid, int maxReturned);

	ProviderInformation GetProviderInformation();

	DBUser GetUserByID(string parentid, string userid);

	System.Collections.Generic.IList<DBUser> GetUsers(int maxReturned);

	DBWorkspace GetWorkspaceByID(string id);

	System.Collections.Generic.IList<DBWorkspace> GetWorkspaces();

	/// <summary>
	/// Returns a string, and UnlockFile takes the same Session and DBFile together with a lock
	/// token string.
	/// </summary>
	string LockFile(Session session, DBFile file);

	void UnlockFile(Session session, DBFile file, string lockToken);

	bool IsAuthenticated(string serverurl);

	Evolution.CalComponent ModifyCalendarItem(string workspaceid, string folderid, Evolution.CalComponent newComp, Evolution.CalComponent oldComp, ref uint errorCode);

	void UploadFile(DBFile fileObject, FileDownload fileUpload);
}

}
