/*
 * Looks up cached users in the db4o store, by username through a query on the _Username field and
 * by id through query by example with a DBUser holding only that id. Both throw
 * UserNotFoundException when nothing matches and otherwise return the first match.
 */
using System;
using Db4objects.Db4o;
using Db4objects.Db4o.Query;

namespace Novell.IceDesktop
{
	// Users as the synchronization stored them
	public class UserManager
	{
		public static DBUser GetUserByName(string username)
		{
			IQuery query = Store.GetInstance().DB.Query();
			query.Constrain(typeof(DBUser));
			query.Descend("_Username").Constrain(username).Equal();
			IObjectSet result = query.Execute();
			if (result == null || result.Count == 0) {
				throw new UserNotFoundException(username);
			}
			return result[0] as DBUser;
		}

		public static DBUser GetUserByID(string userid)
		{
			IObjectSet result = Store.GetInstance().DB.QueryByExample(new DBUser(userid));
			if (result == null || result.Count == 0) {
				throw new UserNotFoundException(userid);
			}
			return result[0] as DBUser;
		}
	}
}
