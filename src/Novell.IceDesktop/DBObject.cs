/*
 * Defines the objects kept in the local cache (workspaces, folders, files, file versions and
 * users), each exposing internal fields through read-only properties. The InternalsVisibleTo
 * attribute lets the dice-tests assembly read and set those fields directly. DBFile and
 * DBFileVersion derive their on-disk LocalPath from the configuration path of the Store instance,
 * so reading either one calls Store.GetInstance().
 */
using System;
using System.Collections.Generic;
using System.IO;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("dice-tests")]

namespace Novell.IceDesktop
{
	// Base of every object kept in the local cache. The constructors leave
	// every field at its default, so that an object also serves as a
	// query-by-example template.
	public class DBObject
	{
		internal string _ID;
		internal string _WSID;
		internal string _ParentID;
		internal string _Name;
		internal DateTime _CreationTime;
		internal string _CreatorID;
		internal DateTime _ModifiedTime;
		internal string _PermaLink;
		internal string _Description;

		public string ID {
			get { return _ID; }
		}

		public string Name {
			get { return _Name; }
		}

		public string ParentID {
			get { return _ParentID; }
		}

		public string WorkspaceID {
			get { return _WSID; }
		}

		public DateTime CreationTime {
			get { return _CreationTime; }
		}

		public string CreatorID {
			get { return _CreatorID; }
		}

		public DateTime ModifiedTime {
			get { return _ModifiedTime; }
		}

		public string PermaLink {
			get { return _PermaLink; }
		}
	}

	public class DBWorkspace : DBObject
	{
		internal List<string> _Members;

		public DBWorkspace()
		{
		}

		/// <summary>
		/// Sets only the id. db4o query by example ignores fields left at their defaults, so as a
		/// template this matches on id alone.
		/// </summary>
		public DBWorkspace(string id)
		{
			_ID = id;
		}

		/// <summary>
		/// A new workspace is its own workspace, with _WSID equal to _ID. Creation and modification
		/// share one local DateTime.Now, and the member list starts empty rather than null.
		/// </summary>
		public DBWorkspace(string id, string name, string creatorID)
		{
			_ID = id;
			_WSID = id;
			_Name = name;
			_CreatorID = creatorID;
			_CreationTime = DateTime.Now;
			_ModifiedTime = _CreationTime;
			_Members = new List<string>();
		}
	}

	public class DBFolder : DBObject
	{
	}

	public class DBFile : DBObject
	{
		// the lock states as the providers see them, same values as Locked
		public enum LockState
		{
			None = 0,
			Locked,
			Unlocked,
			Relocked,
			RemoteUpdate
		}

		internal string _RemoteFilename;
		internal string _LocalID;
		internal ulong _Size;
		internal int _UpdateStatus;
		internal int _Present;
		internal int _Locked;
		internal string _LockOwner;
		internal string _LockToken;
		internal DateTime _LockTimeout;
		internal string _ModifierID;
		internal double _Rating;
		internal int _RatingCount;

		public string RemoteFilename {
			get { return _RemoteFilename; }
		}

		public ulong Size {
			get { return _Size; }
		}

		// <configuration path>/files/<local id>/<name>
		public string LocalPath {
			get {
				// A null local id or name becomes an empty segment, and Path.Combine returns its
				// first argument unchanged when the second is empty, so a null name yields the
				// folder <configuration path>/files/<local id>.
				return Path.Combine(Path.Combine(Path.Combine(
					Store.GetInstance().ConfigurationPath, Utility.localFilesDirectory),
					_LocalID ?? string.Empty), _Name ?? string.Empty);
			}
		}
	}

	public class DBFileVersion : DBObject
	{
		internal string _VersionNumber;
		internal int _Present;
		internal string _SyncID;
		internal ulong _Size;
		internal string _Comment;
		internal string _ModifierID;

		public string VersionNumber {
			get { return _VersionNumber; }
		}

		public string Comment {
			get { return _Comment; }
		}

		public string ModifierID {
			get { return _ModifierID; }
		}

		// <configuration path>/versions/<version id>
		public string LocalPath {
			get {
				// Keyed by the version's own id rather than any file name; a null id yields the
				// versions folder itself.
				return Path.Combine(Path.Combine(
					Store.GetInstance().ConfigurationPath, "versions"), _ID ?? string.Empty);
			}
		}
	}

	public class DBUser
	{
		internal string _ID;
		internal string _ParentID;
		internal string _Username;
		internal string _Firstname;
		internal string _Lastname;
		internal string _Fullname;
		internal string _Email;
		internal string _Phone;
		internal string _RemotePicturePermaLink;

		public DBUser()
		{
		}

		/// <summary>
		/// UserManager.GetUserByID uses a user made this way as its query-by-example template.
		/// </summary>
		public DBUser(string id)
		{
			_ID = id;
		}

		public string ID {
			get { return _ID; }
		}

		public string Username {
			get { return _Username; }
		}

		public string Fullname {
			get { return _Fullname; }
		}

		public string Email {
			get { return _Email; }
		}

		public string PrimaryPhone {
			get { return _Phone; }
		}
	}
}
