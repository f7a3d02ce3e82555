/*
 * Defines the exceptions for failed or missing sign-in, absent or already existing workspaces,
 * folders, entries, files, versions and users, held or missing locks, unknown hosts and a failed
 * getTeams call. Each one only formats a message from its arguments for the base Exception
 * constructor and adds no fields, so callers can tell them apart by type and message alone.
 */
using System;

namespace Novell.IceDesktop
{
	// Thrown by the daemon; over D-Bus each reaches the caller as an error
	// named after its type.
	public class AuthenticationFailedException : Exception
	{
		/// <summary>
		/// The server comes first among the parameters but last in the message: ("srv", "u1") gives
		/// "Authentication of u1 on srv failed".
		/// </summary>
		public AuthenticationFailedException(string server, string user)
			: base(string.Format("Authentication of {0} on {1} failed", user, server)) {}
	}

	public class NotAuthenticatedException : Exception
	{
		public NotAuthenticatedException() : base("Not authenticated") {}
	}

	public class NoWorkspacesException : Exception
	{
		public NoWorkspacesException() : base("No workspaces") {}
	}

	public class NoEntriesException : Exception
	{
		public NoEntriesException() : base("No entries") {}
		/// <summary>
		/// The message is built by plain concatenation, so a null path leaves it as "No entries in
		/// ". The same holds for the other one-argument messages.
		/// </summary>
		public NoEntriesException(string path) : base("No entries in " + path) {}
	}

	public class NoFileVersionsException : Exception
	{
		public NoFileVersionsException(string id) : base("No versions of " + id) {}
	}

	public class NoFileEntriesException : Exception
	{
		public NoFileEntriesException(string id) : base("No file entries in " + id) {}
	}

	public class NoUsersException : Exception
	{
		public NoUsersException() : base("No users") {}
	}

	public class UserNotFoundException : Exception
	{
		public UserNotFoundException() : base("User not found") {}
		public UserNotFoundException(string id) : base("User not found: " + id) {}
	}

	public class WorkspaceNotFoundException : Exception
	{
		public WorkspaceNotFoundException() : base("Workspace not found") {}
		public WorkspaceNotFoundException(string id) : base("Workspace not found: " + id) {}
	}

	public class WorkspaceExistsException : Exception
	{
		public WorkspaceExistsException(string id) : base("Workspace exists: " + id) {}
	}

	public class FolderNotFoundException : Exception
	{
		public FolderNotFoundException(string id) : base("Folder not found: " + id) {}
	}

	public class PathNotFoundException : Exception
	{
		public PathNotFoundException(string path) : base("Path not found: " + path) {}
	}

	public class FileExistsException : Exception
	{
		public FileExistsException(string name) : base("File exists: " + name) {}
	}

	public class FileLockedException : Exception
	{
		public FileLockedException() : base("File locked") {}
		public FileLockedException(string owner) : base("File locked by " + owner) {}
	}

	public class FileNotLockedException : Exception
	{
		public FileNotLockedException(string path) : base("File not locked: " + path) {}
	}

	public class FileVersionNotAvailableException : Exception
	{
		public FileVersionNotAvailableException(string id) : base("File version not available: " + id) {}
	}

	public class FileVersionNotFoundException : Exception
	{
		public FileVersionNotFoundException(string id) : base("File version not found: " + id) {}
	}

	public class UnknownHostException : Exception
	{
		public UnknownHostException(string url) : base("Unknown host: " + url) {}
	}

	public class WSGetTeamsException : Exception
	{
		/// <summary>
		/// The int code is appended in decimal, so 3 gives "getTeams failed: 3".
		/// </summary>
		public WSGetTeamsException(int code) : base("getTeams failed: " + code) {}
	}

	public class NoFoldersException : Exception
	{
		public NoFoldersException() : base("No folders") {}
	}

	public class FolderEntryNotFoundException : Exception
	{
		/// <summary>
		/// As with authentication, the order flips: binder "b" and entry "e" give "Folder entry e
		/// not found in b".
		/// </summary>
		public FolderEntryNotFoundException(string binder, string entry)
			: base(string.Format("Folder entry {0} not found in {1}", entry, binder)) {}
	}
}
