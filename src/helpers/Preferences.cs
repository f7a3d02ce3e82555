/*
 * Keeps settings as key=value lines in a single file. Every Get rereads the whole file and every
 * Set rewrites it, both under one static lock, so nothing is cached between calls and Get returns
 * a string or null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Novell.IceDesktop
{
	// GConf-style keys ("/apps/dice/server"), kept as "key=value" lines in
	// the file "preferences" under the configuration path
	public class Preferences
	{
		static readonly object locker = new object();

		static string FileName {
			get { return Path.Combine(Store.GetInstance().ConfigurationPath, "preferences"); }
		}

		static Dictionary<string, string> Load()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (File.Exists(FileName)) {
				foreach (string line in File.ReadAllLines(FileName)) {
					int index = line.IndexOf('=');
					// Lines without '=' or with an empty key are skipped. A value may hold '=', so
					// "a=b=c" gives key "a" and value "b=c".
					if (index > 0) {
						values[line.Substring(0, index)] = line.Substring(index + 1);
					}
				}
			}
			return values;
		}

		public static object Get(string key)
		{
			lock (locker) {
				string value;
				return Load().TryGetValue(key, out value) ? value : null;
			}
		}

		public static void Set(string key, object value)
		{
			lock (locker) {
				Dictionary<string, string> values = Load();
				values[key] = Convert.ToString(value);
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, string> pair in values) {
					lines.Add(pair.Key + "=" + pair.Value);
				}
				File.WriteAllLines(FileName, lines.ToArray());
			}
		}
	}
}
