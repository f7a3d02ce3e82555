/*
 * Counters and a message log that summarise one sync run. The class is filled in field by field
 * through its internal members.
 */
using System;
using System.Collections.Generic;

namespace Novell.IceDesktop
{
	public class DBSyncEvent : DBEvent
	{
		/// <summary>
		/// When the sync finished, kept alongside the inherited creation time.
		/// </summary>
		internal DateTime _SyncEnded;
		// workspaces
		internal int _WorkspacesAdded;
		internal int _WorkspacesDeleted;
		internal int _WorkspacesChanged;		
		// users
		internal int _UsersAdded;
		internal int _UsersChanged;
		// folders
		internal int _FoldersAdded;
		internal int _FoldersDeleted;
		internal int _FoldersPushed;
		internal int _FoldersChanged;
		// files
		internal int _FilesAdded;
		internal int _FilesDeleted;
		internal int _FilesPulled;
		internal int _FilesPushed;
		internal int _FilesChanged;
		// total number errors
		internal int _Errors;
		// message log
		internal List<string> _Messages;
		
		public DBSyncEvent() : base()
		{
		}
	}
}
