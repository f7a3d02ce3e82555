/*
 * Event records that snapshot a DBFile when they are built. The base constructor copies the file's
 * creation time, ID, creator, workspace, parent and name, and records the reason. The five
 * concrete subclasses differ only in type, and each adds an optional message. The parameterless
 * constructors leave every field at its default.
 */
using System;

namespace Novell.IceDesktop 
{
	public abstract class DBFileEvent : DBEvent 
	{
		internal string _WSID;
		internal string _ParentID;
		internal string _Filename;
		
		public DBFileEvent()
		{
		}
		
		/// <summary>
		/// The event's own _ID is a fresh GUID, so two events about the same file stay distinct,
		/// while _TargetID points back to the file. _CreationTime comes from the file, not from the
		/// clock, so it is not the moment the event was raised.
		/// </summary>
		public DBFileEvent(EventReason reason, DBFile dbFile) 
		{
			_CreationTime = dbFile.CreationTime;
			_ID = Guid.NewGuid().ToString();
			_TargetID = dbFile.ID;
			_CreatorUserID = dbFile.CreatorID;
			
			_WSID = dbFile.WorkspaceID;
			_ParentID = dbFile.ParentID;
			_Filename = dbFile.Name;
			
			_Reason = reason;
		}
		
		public string Filename {
			get { return _Filename; }
		}
		
		public string ParentID {
			get { return _ParentID; }
		}
		
		public string WorkspaceID {
			get { return _WSID; }
		}
	}
	
	public class DBFileUpdatedEvent : DBFileEvent
	{
		internal string _Message;
		
		public DBFileUpdatedEvent() : base()
		{
		}
		
		public DBFileUpdatedEvent(EventReason reason, DBFile dbFile, string message) : base(reason, dbFile)
		{
			// A null or empty message leaves _Message null, so readers never see an empty string
			// here.
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}
		}
	}
		
	public class DBFileLocalDeleteEvent : DBFileEvent
	{
		internal string _Message;
		
		public DBFileLocalDeleteEvent() : base()
		{
		}
		
		public DBFileLocalDeleteEvent(EventReason reason, DBFile dbFile, string message) : base(reason, dbFile)
		{
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}
		}
	}
	
	public class DBFileRemoteDeleteEvent : DBFileEvent
	{
		internal string _Message;
		
		public DBFileRemoteDeleteEvent() : base()
		{
		}
		
		public DBFileRemoteDeleteEvent(EventReason reason, DBFile dbFile, string message) : base(reason, dbFile)
		{
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}
		}
	}
	
	public class DBFileLocalCreateEvent : DBFileEvent
	{
		internal string _Message;
		
		public DBFileLocalCreateEvent() : base()
		{
		}
		
		public DBFileLocalCreateEvent(EventReason reason, DBFile dbFile, string message) : base(reason, dbFile)
		{
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}
		}
	}
	
	public class DBFileRemoteCreateEvent : DBFileEvent
	{
		internal string _Message;
		
		public DBFileRemoteCreateEvent() : base()
		{
		}
		
		public DBFileRemoteCreateEvent(EventReason reason, DBFile dbFile, string message) : base(reason, dbFile)
		{
			if (!String.IsNullOrEmpty(message)) {
				_Message = message;
			}
		}
	}
}
