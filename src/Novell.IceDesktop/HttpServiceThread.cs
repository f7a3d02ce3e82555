/*
 * Serves the event log to local HTTP clients as RSS. HttpServerThread listens on the loopback
 * address and, for every request, calls WriteChannel. WriteChannel queries the db4o store for all
 * DBEvent objects and streams the pre-encoded channel and item byte fragments. It fills each item
 * through WriteElement, using EventTitle, EventDescription and TargetPermaLink. Those helpers read
 * a concrete event's own fields by reflection through EventField, so they work across event kinds
 * without casting to each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

using Db4objects.Db4o.Query;

namespace Novell.IceDesktop
{
	// Serves the stored events, newest first, as an RSS channel
	public partial class HttpService
	{
		private void HttpServerThread()
		{
			try
			{
				HttpListener listener = new HttpListener();
				// Only the loopback address is registered, so the feed answers local clients only.
				listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
				listener.Start();
				// The field is set only after Start succeeds, so a failed listen leaves it
				// untouched and the thread returns at once.
				httpListener = listener;
			}
			catch (Exception e)
			{
				Logger.Error("Events feed could not listen on port {0}: {1}", port, e.Message);
				return;
			}

			while (running)
			{
				HttpListenerContext context;
				try
				{
					// GetContext blocks until a request arrives; any exception it throws,
					// including one from a stopped listener, ends the loop and the thread.
					context = httpListener.GetContext();
				}
				catch
				{
					break;
				}

				try
				{
					// Every request gets the same channel, whatever its path or method.
					context.Response.ContentType = "application/rss+xml; charset=utf-8";
					WriteChannel(context.Response.OutputStream);
				}
				catch (Exception e)
				{
					Logger.Error("Events feed: {0}", e.Message);
				}
				finally
				{
					// This runs even when WriteChannel throws partway, so the client gets a
					// truncated body rather than a hanging connection.
					context.Response.Close();
				}
			}
		}

		private void WriteChannel(Stream output)
		{
			IQuery query = store.DB.Query();
			query.Constrain(typeof(DBEvent));
			query.Descend("_CreationTime").OrderDescending();

			output.Write(channelXmlStart, 0, channelXmlStart.Length);
			foreach (DBEvent dbEvent in query.Execute())
			{
				output.Write(itemXmlStart, 0, itemXmlStart.Length);
				WriteElement(output, titleStartMessage, titleEndMessage, EventTitle(dbEvent));
				WriteElement(output, descriptionStartMessage, descriptionEndMessage, EventDescription(dbEvent));
				WriteElement(output, linkXmlStart, linkXmlEnd, TargetPermaLink(dbEvent));
				WriteElement(output, guidXmlStart, guidXmlEnd, dbEvent.ID);
				// The "r" pattern formats the value as-is and labels it GMT, which is why the
				// local time is converted to UTC first.
				WriteElement(output, pubXmlStart, pubXmlEnd, dbEvent._CreationTime.ToUniversalTime().ToString("r"));
				output.Write(itemXmlEnd, 0, itemXmlEnd.Length);
			}
			output.Write(channelXmlEnd, 0, channelXmlEnd.Length);
		}

		private static void WriteElement(Stream output, byte[] start, byte[] end, string text)
		{
			// A null value drops the whole element, tags included: an event without a target gets
			// no link element, and one without a message gets no description.
			if (text == null)
			{
				return;
			}
			// SecurityElement.Escape replaces the five XML special characters, so names and
			// messages cannot break the markup.
			byte[] bytes = Encoding.UTF8.GetBytes(SecurityElement.Escape(text));
			output.Write(start, 0, start.Length);
			output.Write(bytes, 0, bytes.Length);
			output.Write(end, 0, end.Length);
		}

		// the value of one of the event kind's own fields (_Message, _OldEmail, ...)
		private static string EventField(DBEvent dbEvent, string name)
		{
			// The lookup runs on the runtime type for non-public instance fields; a missing field,
			// or one that is not a string, yields null through the "as" cast.
			FieldInfo field = dbEvent.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			return (field != null) ? field.GetValue(dbEvent) as string : null;
		}

		// "File Local Delete: report.odt": the kind of event, then its target's name
		private string EventTitle(DBEvent dbEvent)
		{
			// Strips the "DB" prefix and the "Event" suffix, so DBFileLocalDeleteEvent becomes
			// FileLocalDelete; the next step inserts a space at each lower-to-upper boundary,
			// giving "File Local Delete".
			string kind = Regex.Replace(dbEvent.GetType().Name, "^DB|Event$", string.Empty);
			kind = Regex.Replace(kind, "(?<=[a-z])(?=[A-Z])", " ");

			string name = EventField(dbEvent, "_Filename") ?? EventField(dbEvent, "_Name");
			// User events carry no name field, so the name comes from the user manager by target
			// ID.
			if (name == null && dbEvent is DBUserEvent)
			{
				try
				{
					name = UserManager.GetUserByID(dbEvent._TargetID).Username;
				}
				catch
				{
					// Any failure of the lookup, including a null user, falls back to the raw
					// target ID.
					name = dbEvent._TargetID;
				}
			}

			return (name != null) ? kind + ": " + name : kind;
		}

		private string EventDescription(DBEvent dbEvent)
		{
			DBSyncEvent sync = dbEvent as DBSyncEvent;
			if (sync != null)
			{
				string counters = string.Format(
					"Workspaces added {0}, deleted {1}, changed {2}; users added {3}, changed {4}; " +
					"folders added {5}, deleted {6}, changed {7}; files added {8}, deleted {9}, " +
					"pulled {10}, pushed {11}, changed {12}; errors {13}",
					sync._WorkspacesAdded, sync._WorkspacesDeleted, sync._WorkspacesChanged,
					sync._UsersAdded, sync._UsersChanged, sync._FoldersAdded, sync._FoldersDeleted,
					sync._FoldersChanged, sync._FilesAdded, sync._FilesDeleted, sync._FilesPulled,
					sync._FilesPushed, sync._FilesChanged, sync._Errors);
				if (sync._Messages != null && sync._Messages.Count > 0)
				{
					// Each sync message is appended as its own sentence after the counters.
					counters += ". " + string.Join(". ", sync._Messages.ToArray());
				}
				return counters;
			}

			foreach (string kind in new string[] { "Username", "Email", "Phone" })
			{
				// Matches only DBUsernameChangeEvent, DBEmailChangeEvent and DBPhoneChangeEvent,
				// whose old and new values sit in _Old<kind> and _New<kind>.
				if (dbEvent.GetType().Name == "DB" + kind + "ChangeEvent")
				{
					string newValue = EventField(dbEvent, "_New" + kind);
					return string.Format("{0} changed from '{1}'", kind, EventField(dbEvent, "_Old" + kind))
						+ ((newValue != null) ? string.Format(" to '{0}'", newValue) : string.Empty);
				}
			}

			// Every other kind uses its _Message field, which may be null and then yields no
			// description.
			return EventField(dbEvent, "_Message");
		}

		private string TargetPermaLink(DBEvent dbEvent)
		{
			if (dbEvent._TargetID == null)
			{
				return null;
			}
			IQuery query = store.DB.Query();
			query.Constrain(typeof(DBObject));
			// Matches any stored DBObject subtype whose _ID equals the target ID.
			query.Descend("_ID").Constrain(dbEvent._TargetID).Equal();
			foreach (DBObject target in query.Execute())
			{
				// The first match with a non-empty PermaLink wins; with no match, the item gets no
				// link.
				if (!string.IsNullOrEmpty(target.PermaLink))
				{
					return target.PermaLink;
				}
			}
			return null;
		}
	}
}
