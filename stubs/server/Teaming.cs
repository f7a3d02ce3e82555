// Teaming SOAP part of the server stand-in (see Server.cs): the methods of
// TeamingService that the daemon calls, SOAP 1.1 RPC/encoded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml;

using TeamingWebServices;

namespace Dice.StandIn
{
	public partial class Server
	{
		const string FileDefinition = "402883c6115753d8011157829367000f";
		const long ProfileBinderId = 2;

		void HandleTeaming(HttpListenerContext context, UserEntry user)
		{
			XmlElement call = SoapCall(ReadXml(context.Request));
			object result;
			try {
				result = TeamingCall(call, user);
			}
			catch (Exception e) {
				SoapFault(context.Response, e.Message);
				return;
			}

			StringBuilder body = new StringBuilder();
			body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"");
			body.Append(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
			body.Append(" xmlns:soapenc=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:ns2=\"http://model.ws.remoting.team.sitescape.com\"><soapenv:Body>");
			body.AppendFormat("<ns1:{0}Response soapenv:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:ns1=\"http://ws.remoting.team.sitescape.com\">", call.LocalName);
			Encode(body, call.LocalName + "Return", result);
			body.AppendFormat("</ns1:{0}Response></soapenv:Body></soapenv:Envelope>", call.LocalName);
			Write(context.Response, 200, "text/xml; charset=utf-8", body.ToString());
		}

		// a value as a SOAP-encoded element
		static void Encode(StringBuilder body, string name, object value)
		{
			if (value == null) {
				body.AppendFormat("<{0} xsi:nil=\"true\"/>", name);
			}
			else if (value is string) {
				body.AppendFormat("<{0} xsi:type=\"xsd:string\">{1}</{0}>", name, SecurityElement.Escape((string) value));
			}
			else if (value is long || value is int || value is double) {
				body.AppendFormat("<{0} xsi:type=\"xsd:{1}\">{2}</{0}>", name,
					value is long ? "long" : value is int ? "int" : "double", Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (value is DateTime) {
				body.AppendFormat("<{0} xsi:type=\"xsd:dateTime\">{1:yyyy-MM-dd'T'HH:mm:ss'Z'}</{0}>", name, ((DateTime) value).ToUniversalTime());
			}
			else if (value is Array) {
				Array array = (Array) value;
				body.AppendFormat("<{0} xsi:type=\"soapenc:Array\" soapenc:arrayType=\"ns2:{1}[{2}]\">", name,
					value.GetType().GetElementType().Name, array.Length);
				foreach (object item in array) {
					Encode(body, "item", item);
				}
				body.AppendFormat("</{0}>", name);
			}
			else {
				body.AppendFormat("<{0} xsi:type=\"ns2:{1}\">", name, value.GetType().Name);
				foreach (FieldInfo field in value.GetType().GetFields()) {
					Encode(body, field.Name, field.GetValue(value));
				}
				body.AppendFormat("</{0}>", name);
			}
		}

		Timestamp Stamp(string rel, UserEntry user)
		{
			Timestamp stamp = new Timestamp();
			string full = FullPath(rel);
			stamp.date = Directory.Exists(full) ? Directory.GetLastWriteTimeUtc(full) : File.GetLastWriteTimeUtc(full);
			stamp.principal = user.Login;
			return stamp;
		}

		string BinderPath(XmlElement call, string name)
		{
			string rel = FindById(long.Parse(Param(call, name)), string.Empty, true);
			if (rel == null) {
				throw new ArgumentException("No binder with id " + Param(call, name));
			}
			return rel;
		}

		// every user: the team's members and the profile's principals alike
		PrincipalBrief[] Principals()
		{
			List<PrincipalBrief> principals = new List<PrincipalBrief>();
			foreach (UserEntry u in users.Values) principals.Add(Principal(u));
			return principals.ToArray();
		}

		PrincipalBrief Principal(UserEntry u)
		{
			PrincipalBrief p = new PrincipalBrief();
			p.id = u.Id;
			p.binderId = ProfileBinderId;
			p.name = u.Login;
			p.emailAddress = u.Email;
			return p;
		}

		FolderEntryBrief EntryBrief(string file, UserEntry user)
		{
			FolderEntryBrief e = new FolderEntryBrief();
			e.id = IdOf(file);
			e.binderId = IdOf(Path.GetDirectoryName(file).Replace(Path.DirectorySeparatorChar, '/'));
			e.definitionId = FileDefinition;
			e.title = Path.GetFileName(file);
			e.href = DavUrl(file);
			e.creation = Stamp(file, user);
			// Creation and modification are both the file's last write time here, unlike a real
			// Teaming server, which records them separately.
			e.modification = e.creation;
			e.averageRating = new AverageRating();
			return e;
		}

		object TeamingCall(XmlElement call, UserEntry user)
		{
			switch (call.LocalName) {
			case "search_getTeams":
				TeamCollection teams = new TeamCollection();
				teams.principalName = user.Login;
				teams.principalId = user.Id;
				List<TeamBrief> list = new List<TeamBrief>();
				foreach (string team in Children(string.Empty, true)) {
					TeamBrief t = new TeamBrief();
					t.id = IdOf(team);
					t.title = team;
					t.permaLink = DavUrl(team);
					t.creation = Stamp(team, user);
					list.Add(t);
				}
				teams.teams = list.ToArray();
				return teams;
			case "binder_getTeamMembers":
				BinderPath(call, "binderId");
				TeamMemberCollection members = new TeamMemberCollection();
				members.principals = Principals();
				return members;
			case "profile_getPrincipals":
				PrincipalCollection all = new PrincipalCollection();
				all.entries = Principals().Skip(int.Parse(Param(call, "firstRecord")))
					.Take(int.Parse(Param(call, "maxRecords"))).ToArray();
				return all;
			case "profile_getUser":
				foreach (UserEntry u in users.Values) {
					if (u.Id == long.Parse(Param(call, "userId"))) {
						User found = new User();
						found.id = u.Id;
						found.parentBinderId = ProfileBinderId;
						found.name = u.Login;
						found.firstName = u.FirstName;
						found.lastName = u.LastName;
						found.phone = u.Phone;
						found.emailAddress = u.Email;
						return found;
					}
				}
				throw new ArgumentException("No user with id " + Param(call, "userId"));
			case "binder_getFolders":
				FolderCollection folders = new FolderCollection();
				List<FolderBrief> briefs = new List<FolderBrief>();
				foreach (string folder in Children(BinderPath(call, "binderId"), true)) {
					FolderBrief f = new FolderBrief();
					f.id = IdOf(folder);
					f.title = Path.GetFileName(folder);
					f.permaLink = DavUrl(folder);
					f.creation = Stamp(folder, user);
					f.modification = f.creation;
					briefs.Add(f);
				}
				folders.folders = briefs.ToArray();
				return folders;
			case "binder_getBinder":
				string rel = BinderPath(call, "binderId");
				TeamingWebServices.Binder binder = new TeamingWebServices.Binder();
				binder.parentBinderId = rel.Contains("/") ? IdOf(rel.Substring(0, rel.LastIndexOf('/'))) : 0;
				binder.title = Path.GetFileName(rel);
				binder.creation = Stamp(rel, user);
				binder.modification = binder.creation;
				binder.description = new Description();
				binder.description.text = string.Empty;
				return binder;
			case "folder_getEntries":
				FolderEntryCollection collection = new FolderEntryCollection();
				List<FolderEntryBrief> files = new List<FolderEntryBrief>();
				foreach (string file in Children(BinderPath(call, "binderId"), false)) files.Add(EntryBrief(file, user));
				collection.entries = files.ToArray();
				return collection;
			case "folder_getEntry":
				string path = FindById(long.Parse(Param(call, "entryId")), string.Empty, false);
				if (path == null) {
					throw new ArgumentException("No entry with id " + Param(call, "entryId"));
				}
				FolderEntryBrief brief = EntryBrief(path, user);
				FolderEntry entry = new FolderEntry();
				entry.id = brief.id;
				entry.parentBinderId = brief.binderId;
				entry.title = brief.title;
				entry.href = brief.href;
				entry.creation = brief.creation;
				entry.modification = brief.modification;
				entry.averageRating = brief.averageRating;
				entry.description = new Description();
				entry.description.text = string.Empty;
				return entry;
			default:
				throw new NotSupportedException(call.LocalName + " is not served by this stand-in");
			}
		}
	}
}
