/*
 * Records of changes made to a user account. DBEvent holds the fields every event shares, and
 * DBUserEvent's full constructor fills them with the changed user's id as the target. Each
 * subclass adds the earlier value of what changed, plus the new one for e-mail and phone. The
 * parameterless constructors leave every field at its default.
 */
using System;

namespace Novell.IceDesktop
{
	public class DBEvent
	{
		internal string _ID;
		internal string _TargetID;
		internal string _CreatorUserID;
		internal DateTime _CreationTime;
		internal EventReason _Reason;

		public DBEvent()
		{
		}

		public string ID {
			get { return _ID; }
		}
	}

	public abstract class DBUserEvent : DBEvent
	{
		public DBUserEvent()
		{
		}

		/// <summary>
		/// The user id goes into _TargetID and eventID into _ID, so swapping the two string
		/// arguments compiles but stores them the wrong way round.
		/// </summary>
		public DBUserEvent(EventReason reason, string userID, string eventID, DateTime time)
		{
			_Reason = reason;
			_TargetID = userID;
			_ID = eventID;
			_CreationTime = time;
		}
	}

	public class DBUsernameChangeEvent : DBUserEvent
	{
		internal string _OldUsername;

		public DBUsernameChangeEvent()
		{
		}

		public DBUsernameChangeEvent(EventReason reason, string userID, string eventID,
			DateTime time, string oldUsername) : base(reason, userID, eventID, time)
		{
			_OldUsername = oldUsername;
		}
	}

	public class DBEmailChangeEvent : DBUserEvent
	{
		internal string _OldEmail;
		internal string _NewEmail;

		public DBEmailChangeEvent()
		{
		}

		public DBEmailChangeEvent(EventReason reason, string userID, string eventID,
			DateTime time, string oldEmail, string newEmail) : base(reason, userID, eventID, time)
		{
			_OldEmail = oldEmail;
			_NewEmail = newEmail;
		}
	}

	public class DBPhoneChangeEvent : DBUserEvent
	{
		internal string _OldPhone;
		internal string _NewPhone;

		public DBPhoneChangeEvent()
		{
		}

		public DBPhoneChangeEvent(EventReason reason, string userID, string eventID,
			DateTime time, string oldPhone, string newPhone) : base(reason, userID, eventID, time)
		{
			_OldPhone = oldPhone;
			_NewPhone = newPhone;
		}
	}
}
