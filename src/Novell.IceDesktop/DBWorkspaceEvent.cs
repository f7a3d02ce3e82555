/*
 * Event records that snapshot a DBWorkspace's creation time, creator, ID and name, plus the
 * reason. The two subclasses mark remote create and remote delete, each with an optional message.
 */
using System;

namespace Novell.IceDesktop 
{
	public abstract class DBWorkspaceEvent : DBEvent 
	{
		internal string _WSID;
		internal string _Name;
		
		public DBWorkspaceEvent()
		{
		}
		
		public DBWorkspaceEvent(EventReason reason, DBWorkspace dbWorkspace) 
		{
			_CreationTime = dbWorkspace.CreationTime;
			_ID = Guid.NewGuid().ToString();
			_TargetID = dbWorkspace.ID;
			_CreatorUserID = dbWorkspace.CreatorID;
			
			// For a workspace, _WSID and _TargetID both hold the workspace's own ID. Code that
			// filters events by workspace therefore finds workspace events too.
			_WSID = dbWorkspace.ID;
			_Name = dbWorkspace.Name;
			
			_Reason = reason;
		}
		
		public string Name {
			get { return _Name; }
		}
			
		public string WorkspaceID {
			get { return _WSID; }
		}
	}
	
	public class DBWorkspaceRemoteCreateEvent : DBWorkspaceEvent
	{
		internal string _Message;
		
		public DBWorkspaceRemoteCreateEvent() : base()
		{
		}
		
		public DBWorkspaceRemoteCreateEvent(EventReason reason, DBWorkspace dbWorkspace, string message) : base(reason, dbWorkspace)
		{
			// A null or empty message leaves _Message null.
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}			
		}
	}
	
	public class DBWorkspaceRemoteDeleteEvent : DBWorkspaceEvent
	{
		internal string _Message;
		
		public DBWorkspaceRemoteDeleteEvent() : base()
		{
		}
		
		public DBWorkspaceRemoteDeleteEvent(EventReason reason, DBWorkspace dbWorkspace, string message) : base(reason, dbWorkspace)
		{
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}			
		}
	}
}
