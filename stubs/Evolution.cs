// Stand-in for evolution-sharp (Evolution), which no registry serves: a
// calendar component kept as the iCalendar text it is made from, with the
// VEVENT properties that the SharePoint calendar code reads and writes.
using System;
using System.Collections.Generic;
using System.Text;

namespace Evolution
{
	public class Icaltimezone
	{
	}

	public class CalComponent
	{
		List<string> lines;

		public CalComponent(string icalendarText)
		{
			// unfold continuation lines (RFC 5545, 3.1)
			lines = new List<string>();
			foreach (string raw in (icalendarText ?? string.Empty).Replace("\r\n", "\n").Split('\n')) {
				if ((raw.StartsWith(" ") || raw.StartsWith("\t")) && lines.Count > 0) {
					lines[lines.Count - 1] += raw.Substring(1);
				}
				else if (raw.Length > 0) {
					lines.Add(raw);
				}
			}
		}

		public string GetAsString()
		{
			StringBuilder text = new StringBuilder();
			foreach (string line in lines) {
				text.Append(line).Append("\r\n");
			}
			return text.ToString();
		}

		// index of the property's line inside the VEVENT, or -1
		int Find(string name)
		{
			bool inEvent = false;
			for (int i = 0; i < lines.Count; i++) {
				if (lines[i] == "BEGIN:VEVENT") inEvent = true;
				else if (lines[i] == "END:VEVENT") return -1;
				else if (inEvent && lines[i].Length > name.Length
					&& string.Compare(lines[i], 0, name, 0, name.Length, true) == 0
					&& (lines[i][name.Length] == ':' || lines[i][name.Length] == ';')) return i;
			}
			return -1;
		}

		// the value of a VEVENT property (UID, SUMMARY, DTSTART, ...), unescaped; null where absent
		public string GetProperty(string name)
		{
			int i = Find(name);
			if (i < 0) return null;
			string value = lines[i].Substring(lines[i].IndexOf(':') + 1);
			return value.Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",")
				.Replace("\\;", ";").Replace("\\\\", "\\");
		}

		public void SetProperty(string name, string value)
		{
			string line = name + ":" + (value ?? string.Empty).Replace("\\", "\\\\")
				.Replace(";", "\\;").Replace(",", "\\,").Replace("\n", "\\n");
			int i = Find(name);
			if (i >= 0) {
				lines[i] = line;
				return;
			}
			int end = lines.IndexOf("END:VEVENT");
			if (end < 0) {
				if (lines.Count == 0) lines.Add("BEGIN:VCALENDAR");
				int close = lines.IndexOf("END:VCALENDAR");
				if (close < 0) close = lines.Count;
				lines.Insert(close, "BEGIN:VEVENT");
				lines.Insert(close + 1, "END:VEVENT");
				if (!lines.Contains("END:VCALENDAR") && lines[0] == "BEGIN:VCALENDAR") lines.Add("END:VCALENDAR");
				end = close + 1;
			}
			lines.Insert(end, line);
		}
	}
}
