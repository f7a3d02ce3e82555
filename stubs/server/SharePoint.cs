// SharePoint part of the server stand-in (see Server.cs): Authentication,
// UserGroup, Lists (one Events list of calendar items kept in memory) and
// Versions web services, document/literal, and the earlier contents of each
// file that a PUT replaced, served under /_vti_history/<n>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace Dice.StandIn
{
	public class CalendarList
	{
		public int LastID;
		public int ChangeNumber;
		public Dictionary<int, Dictionary<string, string>> Items = new Dictionary<int, Dictionary<string, string>>();
		public Dictionary<int, int> Changed = new Dictionary<int, int>();
		public Dictionary<int, int> Deleted = new Dictionary<int, int>();
	}

	public partial class Server
	{
		const string SoapNamespace = "http://schemas.microsoft.com/sharepoint/soap/";
		const string ItemNotFound = "0x81020016";
		const string RequiredFieldMissing = "0x81020014";

		Dictionary<string, CalendarList> calendars = new Dictionary<string, CalendarList>();

		void HandleSoap(HttpListenerContext context, UserEntry user, string path)
		{
			if (!sharePoint || !path.Contains("/_vti_bin/")) {
				context.Response.StatusCode = 404;
				return;
			}
			string site = Normalize(path.Substring(0, path.IndexOf("/_vti_bin/")));
			site = site.StartsWith(Normalize(SharePointDavPrefix)) ? Normalize(site.Substring(SharePointDavPrefix.Length - 1)) : string.Empty;
			XmlElement call = SoapCall(ReadXml(context.Request));
			string ns = SoapNamespace;
			string result;

			switch (call.LocalName) {
			// Always answers Windows, where a real SharePoint server reports its configured
			// authentication mode.
			case "Mode":
				result = "Windows";
				break;
			case "GetUserInfo":
				ns += "directory/";
				string login = Param(call, "userLoginName");
				login = login.Substring(login.IndexOf('\\') + 1);
				if (!users.ContainsKey(login)) {
					SoapFault(context.Response, "User cannot be found.");
					return;
				}
				result = "<GetUserInfo>" + UserXml(users[login]) + "</GetUserInfo>";
				break;
			// Lists every user of the users file whatever the site, where a real server gives only
			// that site's users.
			case "GetUserCollectionFromSite":
				ns += "directory/";
				StringBuilder all = new StringBuilder("<GetUserCollectionFromSite><Users>");
				foreach (UserEntry u in users.Values) all.Append(UserXml(u));
				result = all.Append("</Users></GetUserCollectionFromSite>").ToString();
				break;
			// Returns the same two lists for any site, with only ID, Title and ServerTemplate set;
			// a real server lists what the site holds, with many more attributes.
			case "GetListCollection":
				result = string.Format("<Lists><List ID=\"{{{0}}}\" Title=\"Calendar\" ServerTemplate=\"106\"/>"
					+ "<List ID=\"{{{1}}}\" Title=\"Shared Documents\" ServerTemplate=\"101\"/></Lists>",
					GuidOf(site + "/Calendar").ToString().ToUpper(), GuidOf(site + "/Shared Documents").ToString().ToUpper());
				break;
			case "UpdateListItems":
				result = UpdateListItems(Calendar(site, Param(call, "listName")), call);
				break;
			case "GetListItemChanges":
				result = GetListItemChanges(Calendar(site, Param(call, "listName")), Param(call, "since"));
				break;
			case "GetVersions":
				result = GetVersions(Normalize(site + "/" + Param(call, "fileName")), user);
				break;
			default:
				SoapFault(context.Response, call.LocalName + " is not served by this stand-in");
				return;
			}

			Write(context.Response, 200, "text/xml; charset=utf-8",
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ string.Format("<{0}Response xmlns=\"{1}\"><{0}Result>{2}</{0}Result></{0}Response>", call.LocalName, ns, result)
				+ "</soap:Body></soap:Envelope>");
		}

		static string UserXml(UserEntry u)
		{
			return string.Format("<User ID=\"{0}\" Sid=\"S-1-5-21-{0}\" Name=\"{1} {2}\" LoginName=\"DICE\\{3}\" Email=\"{4}\" Notes=\"\" IsSiteAdmin=\"False\" IsDomainGroup=\"False\"/>",
				u.Id, SecurityElement.Escape(u.FirstName), SecurityElement.Escape(u.LastName), SecurityElement.Escape(u.Login), SecurityElement.Escape(u.Email));
		}

		/// <summary>
		/// Any name gets its own list, made empty on first use. So one list asked for by title and
		/// by GUID becomes two, and an unknown name raises no fault as it would on a real server.
		/// </summary>
		CalendarList Calendar(string site, string listName)
		{
			string key = site + "/" + listName;
			if (!calendars.ContainsKey(key)) calendars[key] = new CalendarList();
			return calendars[key];
		}

		static string Row(int id, Dictionary<string, string> fields)
		{
			StringBuilder row = new StringBuilder("<z:row xmlns:z=\"#RowsetSchema\" ows_ID=\"" + id + "\"");
			if (fields != null) {
				foreach (KeyValuePair<string, string> field in fields) {
					if (field.Key != "ID") row.AppendFormat(" ows_{0}=\"{1}\"", field.Key, SecurityElement.Escape(field.Value));
				}
			}
			return row.Append("/>").ToString();
		}

		// New needs an EventDate; Update and Delete need an item that exists
		string UpdateListItems(CalendarList list, XmlElement call)
		{
			StringBuilder results = new StringBuilder("<Results xmlns=\"" + SoapNamespace + "\">");
			XmlElement batch = (XmlElement) call.GetElementsByTagName("Batch", "*")[0];
			foreach (XmlElement method in batch.GetElementsByTagName("Method", "*")) {
				Dictionary<string, string> fields = new Dictionary<string, string>();
				foreach (XmlElement field in method.GetElementsByTagName("Field", "*")) {
					if (field.InnerText.Length > 0) fields[field.GetAttribute("Name")] = field.InnerText;
				}
				string cmd = method.GetAttribute("Cmd");
				int id = 0;
				string error = null;
				if (cmd == "New") {
					if (!fields.ContainsKey("EventDate")) {
						error = RequiredFieldMissing;
					}
					else {
						id = ++list.LastID;
						list.Items[id] = fields;
					}
				}
				else if (!int.TryParse(fields.ContainsKey("ID") ? fields["ID"] : null, out id) || !list.Items.ContainsKey(id)) {
					error = ItemNotFound;
				}
				else if (cmd == "Delete") {
					list.Items.Remove(id);
					list.Changed.Remove(id);
					list.Deleted[id] = ++list.ChangeNumber;
				}
				else {
					foreach (KeyValuePair<string, string> field in fields) list.Items[id][field.Key] = field.Value;
				}
				results.AppendFormat("<Result ID=\"{0},{1}\"><ErrorCode>{2}</ErrorCode>", method.GetAttribute("ID"), cmd, error ?? "0x00000000");
				if (error == null && cmd != "Delete") {
					list.Changed[id] = ++list.ChangeNumber;
					results.Append(Row(id, list.Items[id]));
				}
				results.Append("</Result>");
				if (error != null && batch.GetAttribute("OnError") == "Return") break;
			}
			return results.Append("</Results>").ToString();
		}

		// the items changed and the ids deleted since the change token
		string GetListItemChanges(CalendarList list, string since)
		{
			// since is read as an integer change number, not the date-time a real
			// GetListItemChanges takes. Anything unparsable, a date included, counts as 0 and
			// returns every change.
			int token;
			if (!int.TryParse(since, out token)) token = 0;
			StringBuilder changed = new StringBuilder();
			StringBuilder deleted = new StringBuilder();
			int changes = 0, deletes = 0;
			foreach (KeyValuePair<int, int> change in list.Changed) {
				if (change.Value > token) {
					changed.Append(Row(change.Key, list.Items[change.Key]));
					changes++;
				}
			}
			foreach (KeyValuePair<int, int> change in list.Deleted) {
				if (change.Value > token) {
					deleted.Append(Row(change.Key, null));
					deletes++;
				}
			}
			return string.Format("<listitems TimeStamp=\"{0}\" xmlns:rs=\"urn:schemas-microsoft-com:rowset\" xmlns:z=\"#RowsetSchema\">"
				+ "<rs:data ItemCount=\"{1}\">{2}</rs:data><rs:data ItemCount=\"{3}\">{4}</rs:data></listitems>",
				list.ChangeNumber, changes, changed, deletes, deleted);
		}

		string VersionsFolder(string rel)
		{
			return Path.Combine(Path.Combine(root, ".versions"), rel.Replace('/', Path.DirectorySeparatorChar));
		}

		// keeps the content that a PUT is about to replace as the next version
		void KeepVersion(string rel)
		{
			string folder = VersionsFolder(rel);
			Directory.CreateDirectory(folder);
			string kept = Path.Combine(folder, (Directory.GetFiles(folder).Length + 1).ToString());
			File.Copy(FullPath(rel), kept);
			File.SetLastWriteTimeUtc(kept, File.GetLastWriteTimeUtc(FullPath(rel)));
		}

		string GetVersions(string rel, UserEntry user)
		{
			if (!File.Exists(FullPath(rel))) {
				throw new FileNotFoundException(rel);
			}
			string folder = VersionsFolder(rel);
			int count = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
			StringBuilder results = new StringBuilder("<results xmlns=\"" + SoapNamespace + "\"><list id=\"{" + GuidOf(rel).ToString().ToUpper() + "}\"/><versioning enabled=\"1\"/>");
			results.Append(VersionXml("@" + (count + 1) + ".0", DavUrl(rel), FullPath(rel), user));
			for (int n = count; n >= 1; n--) {
				results.Append(VersionXml(n + ".0", BaseUrl + "/_vti_history/" + n + "/" + Uri.EscapeUriString(rel), Path.Combine(folder, n.ToString()), user));
			}
			return results.Append("</results>").ToString();
		}

		/// <summary>
		/// createdBy always names the requesting user and comments stay empty, whoever made the
		/// version.
		/// </summary>
		static string VersionXml(string version, string url, string file, UserEntry user)
		{
			return string.Format("<result version=\"{0}\" url=\"{1}\" created=\"{2:yyyy-MM-dd'T'HH:mm:ss'Z'}\" createdBy=\"DICE\\{3}\" size=\"{4}\" comments=\"\"/>",
				version, SecurityElement.Escape(url), File.GetLastWriteTimeUtc(file), user.Login, new FileInfo(file).Length);
		}

		void HandleVersionGet(HttpListenerContext context, string path)
		{
			string[] parts = path.Split(new char[] { '/' }, 4);
			string kept = (parts.Length == 4) ? Path.Combine(VersionsFolder(Normalize(parts[3])), parts[2]) : null;
			if (kept == null || !File.Exists(kept)) {
				context.Response.StatusCode = 404;
				return;
			}
			byte[] content = File.ReadAllBytes(kept);
			context.Response.ContentLength64 = content.Length;
			context.Response.OutputStream.Write(content, 0, content.Length);
		}
	}
}
