// Stand-in for the servers that the DICE daemon talks to, which can't be had
// here: a Novell Teaming server (SOAP at /ssr/secure/ws/TeamingService, WebDAV
// under /ssfs/files/library/Workspaces/Team Workspaces/) or, with
// --sharepoint, a SharePoint 3.0 server (/_vti_bin/*.asmx, WebDAV under
// /SiteDirectory/). It serves the real files of a folder:
//   mono build/dice-server.exe --root DIR --port N --users FILE [--sharepoint]
// Teams (or sites) are the top folders of DIR, folders their sub-folders,
// entries the files. Users FILE has a line per user:
//   login:password:first name:last name:e-mail:phone
// It listens on 127.0.0.1 only and checks HTTP Basic authentication.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace Dice.StandIn
{
	public class UserEntry
	{
		public string Login, Password, FirstName, LastName, Email, Phone;

		public long Id {
			get { return Server.IdOf("user:" + Login); }
		}
	}

	public partial class Server
	{
		public const string TeamingDavPrefix = "/ssfs/files/library/Workspaces/Team Workspaces/";
		public const string SharePointDavPrefix = "/SiteDirectory/";

		internal string root;
		internal int port;
		internal bool sharePoint;
		internal Dictionary<string, UserEntry> users = new Dictionary<string, UserEntry>();
		internal Dictionary<string, string> locks = new Dictionary<string, string>();
		internal readonly object serverLock = new object();

		public static void Main(string[] args)
		{
			Server server = new Server();
			string usersFile = null;
			for (int i = 0; i < args.Length; i++) {
				switch (args[i]) {
				case "--root": server.root = Path.GetFullPath(args[++i]); break;
				case "--port": server.port = int.Parse(args[++i]); break;
				case "--users": usersFile = args[++i]; break;
				case "--sharepoint": server.sharePoint = true; break;
				}
			}
			if (server.root == null || server.port == 0 || usersFile == null) {
				Console.Error.WriteLine("usage: dice-server.exe --root DIR --port N --users FILE [--sharepoint]");
				Environment.Exit(2);
			}
			foreach (string line in File.ReadAllLines(usersFile)) {
				string[] f = line.Split(':');
				if (f.Length >= 6) {
					UserEntry u = new UserEntry();
					u.Login = f[0]; u.Password = f[1]; u.FirstName = f[2];
					u.LastName = f[3]; u.Email = f[4]; u.Phone = f[5];
					server.users[u.Login] = u;
				}
			}
			server.Run();
		}

		public void Run()
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			Console.WriteLine("Serving {0} as a {1} server on 127.0.0.1:{2}", root,
				sharePoint ? "SharePoint" : "Teaming", port);
			while (true) {
				HttpListenerContext context = listener.GetContext();
				Thread handler = new Thread(delegate() { Handle(context); });
				handler.IsBackground = true;
				handler.Start();
			}
		}

		// a number that stays the same across runs for the same key
		public static long IdOf(string key)
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
			return BitConverter.ToInt64(hash, 0) & 0xFFFFFFFFFFFFFL;
		}

		public static Guid GuidOf(string key)
		{
			return new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key)));
		}

		internal string BaseUrl {
			get { return "http://127.0.0.1:" + port; }
		}

		internal string DavPrefix {
			get { return sharePoint ? SharePointDavPrefix : TeamingDavPrefix; }
		}

		// "a/b/c": a path relative to the root, repeated slashes counted as one
		internal static string Normalize(string path)
		{
			List<string> parts = new List<string>();
			foreach (string part in path.Split('/')) {
				if (part.Length > 0 && part != ".") parts.Add(part);
			}
			return string.Join("/", parts.ToArray());
		}

		internal string FullPath(string rel)
		{
			return Path.Combine(root, rel.Replace('/', Path.DirectorySeparatorChar));
		}

		internal string DavUrl(string rel)
		{
			return BaseUrl + DavPrefix + rel;
		}

		// the visible entries of a folder (hidden ones hold versions)
		internal IEnumerable<string> Children(string rel, bool folders)
		{
			string full = FullPath(rel);
			List<string> names = new List<string>();
			if (Directory.Exists(full)) {
				foreach (string entry in folders ? Directory.GetDirectories(full) : Directory.GetFiles(full)) {
					string name = Path.GetFileName(entry);
					if (!name.StartsWith(".")) names.Add(name);
				}
			}
			names.Sort(StringComparer.Ordinal);
			foreach (string name in names) {
				yield return (rel.Length == 0) ? name : rel + "/" + name;
			}
		}

		// the relative path of the folder or file with this id, or null
		internal string FindById(long id, string rel, bool folders)
		{
			if (IdOf(rel) == id && (folders ? Directory.Exists(FullPath(rel)) : File.Exists(FullPath(rel)))) {
				return rel;
			}
			if (!folders) {
				foreach (string file in Children(rel, false)) {
					if (IdOf(file) == id) return file;
				}
			}
			foreach (string folder in Children(rel, true)) {
				string found = FindById(id, folder, folders);
				if (found != null) return found;
			}
			return null;
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try {
				// HTTP Basic: "login:password" in base 64
				string authorization = context.Request.Headers["Authorization"] ?? string.Empty;
				string[] credentials = authorization.StartsWith("Basic ") ? Encoding.UTF8.GetString(
					Convert.FromBase64String(authorization.Substring(6))).Split(new char[] { ':' }, 2) : new string[0];
				UserEntry user;
				if (credentials.Length != 2 || !users.TryGetValue(credentials[0], out user) || user.Password != credentials[1]) {
					context.Request.InputStream.CopyTo(Stream.Null);
					response.KeepAlive = false;
					response.StatusCode = 401;
					response.AddHeader("WWW-Authenticate", "Basic realm=\"dice\"");
					return;
				}

				string path = "/" + Normalize(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
				if (context.Request.HttpMethod != "PROPFIND" && path.EndsWith(".asmx")) {
					lock (serverLock) HandleSoap(context, user, path);
				}
				else if (!sharePoint && path == "/ssr/secure/ws/TeamingService") {
					lock (serverLock) HandleTeaming(context, user);
				}
				else if (sharePoint && path.StartsWith("/_vti_history/")) {
					lock (serverLock) HandleVersionGet(context, path);
				}
				else if ((path + "/").StartsWith(DavPrefix)) {
					lock (serverLock) HandleDav(context, user, Normalize(path.Substring(Math.Min(path.Length, DavPrefix.Length))));
				}
				else {
					response.StatusCode = 404;
				}
			}
			catch (Exception e) {
				Console.Error.WriteLine(e);
				response.StatusCode = 500;
			}
			finally {
				try { response.Close(); } catch {}
			}
		}

		internal static void Write(HttpListenerResponse response, int status, string contentType, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		internal static XmlDocument ReadXml(HttpListenerRequest request)
		{
			XmlDocument doc = new XmlDocument();
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
				string text = reader.ReadToEnd();
				// An empty body gives an empty document instead of an error. So a bodiless LOCK,
				// which RFC 4918 treats as a refresh, here gets 423 on a locked file and otherwise
				// a new lock owned by the login.
				if (text.Trim().Length > 0) doc.LoadXml(text);
			}
			return doc;
		}

		// the method element of a SOAP request, its parameters as children
		internal static XmlElement SoapCall(XmlDocument doc)
		{
			foreach (XmlNode body in doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")) {
				foreach (XmlNode child in body.ChildNodes) {
					if (child is XmlElement) return (XmlElement) child;
				}
			}
			throw new ArgumentException("no SOAP body");
		}

		internal static string Param(XmlElement call, string name)
		{
			foreach (XmlNode child in call.ChildNodes) {
				if (child.LocalName == name) return child.InnerText;
			}
			return null;
		}

		internal static void SoapFault(HttpListenerResponse response, string message)
		{
			Write(response, 500, "text/xml; charset=utf-8",
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault><faultcode>soap:Server</faultcode><faultstring>"
				+ System.Security.SecurityElement.Escape(message) + "</faultstring></soap:Fault></soap:Body></soap:Envelope>");
		}
	}
}
