/*
 * Speaks WebDAV to one server with one set of credentials, using HttpWebRequest. Every verb goes
 * through Send, which resolves the path with ToUri, attaches the credentials with preemptive
 * authentication, writes an optional body and returns the status code. Send hands HTTP error
 * statuses back instead of throwing them. PropFindOnCollection sends a PROPFIND for a fixed set of
 * live properties plus optional dead ones, then turns the multistatus reply into DavResource
 * objects through ParseMultiStatus. LockFile, UploadFile and DeleteFile each send their single
 * request; UploadFile may first create the parent folders with MKCOL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Novell.IceDesktop
{
	// WebDAV client over HttpWebRequest; a path that is not an absolute URL
	// is taken against the server URL
	public class DavProtocol
	{
		/// <summary>
		/// Each name is requested in the DAV: namespace, and ParseMultiStatus maps each one to a
		/// DavResource field.
		/// </summary>
		static readonly string[] liveProperties = {
			"displayname", "creationdate", "getlastmodified", "getetag",
			"getcontentlength", "resourcetype", "lockdiscovery"
		};

		string serverUrl;
		NetworkCredential credentials;

		public DavProtocol(string server, string username, string password)
		{
			// The trailing slash is removed so ToUri can always add exactly one.
			serverUrl = server.TrimEnd('/');
			credentials = new NetworkCredential(username, password);
		}

		Uri ToUri(string path)
		{
			// The "http" prefix also matches https URLs, which are used as given.
			if (path.StartsWith(Uri.UriSchemeHttp)) {
				return new Uri(path);
			}
			// A relative path like "/Docs/a" or "Docs/a" becomes serverUrl plus "/Docs/a".
			return new Uri(serverUrl + "/" + path.TrimStart('/'));
		}

		HttpStatusCode Send(string method, string path, string contentType, byte[] body,
			Dictionary<string, string> headers, out HttpWebResponse response)
		{
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(ToUri(path));
			request.Method = method;
			request.Credentials = credentials;
			request.PreAuthenticate = true;
			if (headers != null) {
				foreach (KeyValuePair<string, string> header in headers) {
					request.Headers[header.Key] = header.Value;
				}
			}
			if (body != null) {
				request.ContentType = contentType;
				request.ContentLength = body.Length;
				using (Stream stream = request.GetRequestStream()) {
					stream.Write(body, 0, body.Length);
				}
			}

			try {
				response = (HttpWebResponse) request.GetResponse();
			}
			catch (WebException e) {
				// Error statuses such as 404 or 423 arrive as a WebException that carries a
				// response; that response is returned like a success.
				response = e.Response as HttpWebResponse;
				if (response == null) {
					// Failures without any HTTP response, such as a refused connection, still
					// propagate to the caller.
					throw;
				}
			}
			// The caller owns the response and must close it.
			return response.StatusCode;
		}

		HttpStatusCode Send(string method, string path)
		{
			HttpWebResponse response;
			HttpStatusCode status = Send(method, path, null, null, null, out response);
			response.Close();
			return status;
		}

		// depth -1 is infinity; requestDeadProperties asks for deadProps
		// ("<Prefix:name/>") beside the live properties
		public HttpStatusCode PropFindOnCollection(string url, int depth, bool requestDeadProperties,
			string[] deadProps, out DavResource[] resources)
		{
			resources = null;
			StringBuilder body = new StringBuilder();
			body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			body.Append("<D:propfind xmlns:D=\"DAV:\" xmlns=\"DAV:\" xmlns:Office=\"urn:schemas-microsoft-com:office:office\" xmlns:Repl=\"http://schemas.microsoft.com/repl/\"><D:prop>");
			foreach (string prop in liveProperties) {
				body.AppendFormat("<D:{0}/>", prop);
			}
			if (requestDeadProperties && deadProps != null) {
				foreach (string prop in deadProps) {
					// Dead properties are appended as raw markup, so they must be well-formed and
					// may use the D, Office and Repl prefixes declared above.
					body.Append(prop);
				}
			}
			body.Append("</D:prop></D:propfind>");

			Dictionary<string, string> headers = new Dictionary<string, string>();
			// Any negative depth is sent as "infinity"; 0 and 1 are sent as digits.
			headers["Depth"] = (depth < 0) ? "infinity" : depth.ToString();

			HttpWebResponse response;
			HttpStatusCode status = Send("PROPFIND", url, "text/xml; charset=utf-8",
				Encoding.UTF8.GetBytes(body.ToString()), headers, out response);
			try {
				// Any status other than 207 is returned as it is, and resources stays null.
				if (status != HttpStatusCode.MultiStatus) {
					return status;
				}
				XmlDocument doc = new XmlDocument();
				doc.Load(response.GetResponseStream());
				resources = ParseMultiStatus(doc);
				// A parsed 207 is reported as OK, which is the status callers test for.
				return HttpStatusCode.OK;
			}
			finally {
				// The response is closed on every path, including a parse failure.
				response.Close();
			}
		}

		DavResource[] ParseMultiStatus(XmlDocument doc)
		{
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("D", "DAV:");
			List<DavResource> list = new List<DavResource>();
			string authority = new Uri(serverUrl).GetLeftPart(UriPartial.Authority);

			foreach (XmlNode node in doc.SelectNodes("/D:multistatus/D:response", ns)) {
				DavResource resource = new DavResource();
				// The href is unescaped before use, so HRef and the fallback display name hold
				// plain characters.
				string href = Uri.UnescapeDataString(node.SelectSingleNode("D:href", ns).InnerText);
				resource.HRef = href.StartsWith(Uri.UriSchemeHttp) ? href
					: authority + "/" + href.TrimStart('/');

				// Only properties under a propstat whose status text contains " 200 ", as in
				// "HTTP/1.1 200 OK", are read; not-found properties are ignored.
				foreach (XmlNode prop in node.SelectNodes("D:propstat[contains(D:status, ' 200 ')]/D:prop/*", ns)) {
					string value = prop.InnerText;
					bool live = (prop.NamespaceURI == "DAV:");
					// A property outside the DAV: namespace always takes the default branch, even
					// if its local name matches a live one.
					switch (live ? prop.LocalName : string.Empty) {
					case "displayname":
						resource.DisplayName = value;
						break;
					case "creationdate":
						resource.CreationTime = DateTime.Parse(value);
						break;
					case "getlastmodified":
						resource.ModifiedTime = DateTime.Parse(value);
						break;
					case "getetag":
						resource.ETag = value;
						break;
					case "getcontentlength":
						resource.Size = ulong.Parse(value);
						break;
					case "resourcetype":
						resource.IsCollection = prop.SelectSingleNode("D:collection", ns) != null;
						break;
					case "lockdiscovery":
						XmlNode token = prop.SelectSingleNode("D:activelock/D:locktoken/D:href", ns);
						if (token != null) {
							resource.LockToken = token.InnerText;
							XmlNode owner = prop.SelectSingleNode("D:activelock/D:owner", ns);
							resource.LockOwner = (owner != null) ? owner.InnerText : null;
							XmlNode timeout = prop.SelectSingleNode("D:activelock/D:timeout", ns);
							resource.LockTimeout = ParseTimeout(timeout != null ? timeout.InnerText : null);
						}
						break;
					default:
						// Dead properties are stored by local name only, without their namespace.
						resource.DeadProperties.Add(new DavProperty(prop.LocalName, value));
						break;
					}
				}

				// Without a display name, the last path segment is used, so "/sites/a/Docs/" gives
				// "Docs".
				if (string.IsNullOrEmpty(resource.DisplayName)) {
					string[] parts = href.TrimEnd('/').Split('/');
					resource.DisplayName = parts[parts.Length - 1];
				}
				list.Add(resource);
			}

			return list.ToArray();
		}

		static DateTime ParseTimeout(string timeout)
		{
			int seconds;
			// A timeout of "Second-3600" gives local now plus 3600 seconds; "Infinite", a missing
			// value or any other form gives DateTime.MaxValue.
			if (timeout != null && timeout.StartsWith("Second-") && int.TryParse(timeout.Substring(7), out seconds)) {
				return DateTime.Now.AddSeconds(seconds);
			}
			return DateTime.MaxValue;
		}

		public HttpStatusCode LockFile(string url, string owner, ref string lockToken)
		{
			string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<D:lockinfo xmlns:D=\"DAV:\"><D:lockscope><D:exclusive/></D:lockscope>"
				+ "<D:locktype><D:write/></D:locktype><D:owner>"
				+ System.Security.SecurityElement.Escape(owner) + "</D:owner></D:lockinfo>";
			Dictionary<string, string> headers = new Dictionary<string, string>();
			// The lock is requested with no expiry; the server may still grant a finite one.
			headers["Timeout"] = "Infinite";

			HttpWebResponse response;
			HttpStatusCode status = Send("LOCK", url, "text/xml; charset=utf-8",
				Encoding.UTF8.GetBytes(body), headers, out response);
			// The Lock-Token header is read before the response is closed, whatever the status.
			string token = response.Headers["Lock-Token"];
			response.Close();

			if (status == HttpStatusCode.OK || status == HttpStatusCode.Created) {
				// The angle brackets are stripped, so "<opaquelocktoken:x>" becomes
				// "opaquelocktoken:x"; lockToken changes only on success, and a 201 is reported as
				// OK.
				lockToken = (token != null) ? token.Trim('<', '>') : null;
				return HttpStatusCode.OK;
			}
			return status;
		}

		public HttpStatusCode UploadFile(bool createFolders, string path, string localFile, string contentType)
		{
			if (createFolders) {
				Uri target = ToUri(path);
				// Every segment but the last names a folder, counted from the server root, so any
				// path part of the server URL is included too.
				string[] parts = target.AbsolutePath.Trim('/').Split('/');
				string folder = target.GetLeftPart(UriPartial.Authority);
				for (int i = 0; i < parts.Length - 1; i++) {
					folder += "/" + Uri.UnescapeDataString(parts[i]);
					// MKCOL is sent for each ancestor from the top down, as in "/Docs/" then
					// "/Docs/a/" for "Docs/a/b.odt". Its statuses are ignored, so folders that
					// already exist do not stop the upload.
					Send("MKCOL", folder + "/");
				}
			}

			HttpWebResponse response;
			// The whole local file is read into memory and sent as a single PUT body.
			HttpStatusCode status = Send("PUT", path, contentType, File.ReadAllBytes(localFile),
				null, out response);
			response.Close();
			return status;
		}

		public HttpStatusCode DeleteFile(string path)
		{
			return Send("DELETE", path);
		}
	}
}
