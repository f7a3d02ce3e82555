/*
 * Event records that snapshot a DBFolder's creation time, ID, creator, workspace, parent and name,
 * plus the reason. The two subclasses mark remote create and remote delete, and each may carry a
 * message.
 */
using System;

namespace Novell.IceDesktop 
{
	public abstract class DBFolderEvent : DBEvent 
	{
		internal string _WSID;
		internal string _ParentID;
		internal string _Name;
		
		public DBFolderEvent()
		{
		}
		
		/// <summary>
		/// The event's _ID is a new GUID and _TargetID is the folder's ID. The timestamp is the
		/// folder's creation time.
		/// </summary>
		public DBFolderEvent(EventReason reason, DBFolder dbFolder) 
		{
			_CreationTime = dbFolder.CreationTime;
			_ID = Guid.NewGuid().ToString();
			_TargetID = dbFolder.ID;
			_CreatorUserID = dbFolder.CreatorID;
			
			_WSID = dbFolder.WorkspaceID;
			_ParentID = dbFolder.ParentID;
			_Name = dbFolder.Name;
			
			_Reason = reason;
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
	}
	
	public class DBFolderRemoteCreateEvent : DBFolderEvent
	{
		internal string _Message;
		
		public DBFolderRemoteCreateEvent() : base()
		{
		}
		
		public DBFolderRemoteCreateEvent(EventReason reason, DBFolder dbFolder, string message) : base(reason, dbFolder)
		{
			// The message is stored only when it is non-empty; otherwise _Message stays null.
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}			
		}
	}
	
	public class DBFolderRemoteDeleteEvent : DBFolderEvent
	{
		internal string _Message;
		
		public DBFolderRemoteDeleteEvent() : base()
		{
		}
		
		public DBFolderRemoteDeleteEvent(EventReason reason, DBFolder dbFolder, string message) : base(reason, dbFolder)
		{
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}			
		}
	}
}
