// WebDAV part of the server stand-in (see Server.cs): GET, PUT (creating
// missing folders), DELETE, MKCOL, LOCK and PROPFIND over the root folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace Dice.StandIn
{
	public partial class Server
	{
		void HandleDav(HttpListenerContext context, UserEntry user, string rel)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string full = FullPath(rel);

			switch (request.HttpMethod) {
			case "GET":
				if (!File.Exists(full)) {
					response.StatusCode = 404;
					return;
				}
				byte[] content = File.ReadAllBytes(full);
				response.ContentLength64 = content.Length;
				response.OutputStream.Write(content, 0, content.Length);
				break;
			// Creates missing parent folders, where RFC 4918 requires 409 Conflict. It also
			// ignores any lock on the file, where RFC 4918 has a locked resource refuse a PUT
			// without its token with 423.
			case "PUT":
				Directory.CreateDirectory(Path.GetDirectoryName(full));
				bool existed = File.Exists(full);
				if (existed && sharePoint) {
					KeepVersion(rel);
				}
				using (FileStream output = File.Create(full)) {
					request.InputStream.CopyTo(output);
				}
				response.StatusCode = existed ? 204 : 201;
				break;
			// Ignores locks as well; it drops only a lock held on this exact path.
			case "DELETE":
				if (File.Exists(full)) {
					File.Delete(full);
				}
				else if (Directory.Exists(full)) {
					Directory.Delete(full, true);
				}
				else {
					response.StatusCode = 404;
					return;
				}
				locks.Remove(rel);
				response.StatusCode = 204;
				break;
			case "MKCOL":
				if (Directory.Exists(full) || File.Exists(full)) {
					response.StatusCode = 405;
					return;
				}
				if (!Directory.Exists(Path.GetDirectoryName(full))) {
					response.StatusCode = 409;
					return;
				}
				Directory.CreateDirectory(full);
				response.StatusCode = 201;
				break;
			case "LOCK":
				// A missing file gives 404, whereas RFC 4918 locks an unmapped URL by creating an
				// empty resource. The reported timeout is always Infinite, whatever the request
				// asks.
				if (!File.Exists(full)) {
					response.StatusCode = 404;
					return;
				}
				if (locks.ContainsKey(rel)) {
					response.StatusCode = 423;
					return;
				}
				XmlDocument info = ReadXml(request);
				XmlNodeList owner = info.GetElementsByTagName("owner", "DAV:");
				string token = "opaquelocktoken:" + Guid.NewGuid();
				locks[rel] = token + "\n" + ((owner.Count > 0) ? owner[0].InnerText : user.Login);
				response.AddHeader("Lock-Token", "<" + token + ">");
				Write(response, 200, "text/xml; charset=utf-8",
					"<?xml version=\"1.0\" encoding=\"utf-8\"?><D:prop xmlns:D=\"DAV:\">" + LockDiscovery(rel) + "</D:prop>");
				break;
			case "PROPFIND":
				if (!File.Exists(full) && !Directory.Exists(full)) {
					response.StatusCode = 404;
					return;
				}
				string depth = request.Headers["Depth"] ?? "infinity";
				List<string> found = new List<string>();
				found.Add(rel);
				if (depth != "0" && Directory.Exists(full)) {
					AddMembers(rel, depth == "1", found);
				}
				StringBuilder body = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><D:multistatus xmlns:D=\"DAV:\" xmlns:Office=\"urn:schemas-microsoft-com:office:office\">");
				foreach (string member in found) {
					body.Append(PropResponse(member, user));
				}
				body.Append("</D:multistatus>");
				Write(response, 207, "text/xml; charset=utf-8", body.ToString());
				break;
			default:
				response.StatusCode = 405;
				break;
			}
		}

		void AddMembers(string rel, bool oneLevel, List<string> found)
		{
			foreach (string folder in Children(rel, true)) {
				found.Add(folder);
				if (!oneLevel) AddMembers(folder, false, found);
			}
			foreach (string file in Children(rel, false)) {
				found.Add(file);
			}
		}

		string LockDiscovery(string rel)
		{
			string held;
			if (!locks.TryGetValue(rel, out held)) {
				return "<D:lockdiscovery/>";
			}
			string[] parts = held.Split('\n');
			return "<D:lockdiscovery><D:activelock><D:locktype><D:write/></D:locktype><D:lockscope><D:exclusive/></D:lockscope>"
				+ "<D:owner>" + SecurityElement.Escape(parts[1]) + "</D:owner><D:timeout>Infinite</D:timeout>"
				+ "<D:locktoken><D:href>" + parts[0] + "</D:href></D:locktoken></D:activelock></D:lockdiscovery>";
		}

		string PropResponse(string rel, UserEntry user)
		{
			string full = FullPath(rel);
			bool folder = Directory.Exists(full);
			DateTime modified = folder ? Directory.GetLastWriteTimeUtc(full) : File.GetLastWriteTimeUtc(full);
			string name = (rel.Length == 0) ? DavPrefix.Trim('/') : Path.GetFileName(rel);
			string href = DavUrl(rel) + (folder && rel.Length > 0 ? "/" : string.Empty);

			StringBuilder props = new StringBuilder();
			props.AppendFormat("<D:displayname>{0}</D:displayname>", SecurityElement.Escape(name));
			props.AppendFormat("<D:creationdate>{0:yyyy-MM-dd'T'HH:mm:ss'Z'}</D:creationdate>", modified);
			props.AppendFormat("<D:getlastmodified>{0:r}</D:getlastmodified>", modified);
			props.AppendFormat("<D:getetag>\"{{{0}}},{1}\"</D:getetag>", GuidOf(rel).ToString().ToUpper(), modified.Ticks);
			props.Append(folder ? "<D:resourcetype><D:collection/></D:resourcetype>"
				: string.Format("<D:resourcetype/><D:getcontentlength>{0}</D:getcontentlength>", new FileInfo(full).Length));
			props.Append(LockDiscovery(rel));
			if (sharePoint) {
				props.AppendFormat("<Office:ModifiedBy>DICE\\{0}</Office:ModifiedBy>", SecurityElement.Escape(user.Login));
				props.AppendFormat("<D:Win32FileAttributes>{0}</D:Win32FileAttributes>", folder ? 16 : 32);
			}

			return "<D:response><D:href>" + SecurityElement.Escape(Uri.EscapeUriString(href)) + "</D:href><D:propstat><D:prop>"
				+ props + "</D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>";
		}
	}
}
