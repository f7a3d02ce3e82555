/*
 * Opens one db4o database file, dice.yap, in a "dice" folder under the user's local application
 * data, creating the folder when it is missing. It sets field indexes, starts an in-process server
 * and opens one client container, which is exposed through DB. Callers reach it only through
 * GetInstance, which builds the single instance lazily under a lock. Close only writes debug log
 * lines.
 */
using System;
using System.IO;
using Db4objects.Db4o;
using Db4objects.Db4o.Ext;
using Db4objects.Db4o.Config;
using Novell.IceDesktop;

namespace Novell.IceDesktop
{
	public class Store
	{
		/// <summary>
		/// These are static but assigned only in the private constructor, which GetInstance runs at
		/// most once on success.
		/// </summary>
		static IObjectServer server = null;
		static IObjectContainer db = null;
		string configpath;
		
		// locker
		static readonly object locker = new object();
		
		// instance
		static Store instance = null;
		
		// db filenames
		string dbdir = "dice";
		string dbname = "dice.yap";
		
		private Store()
		{
			// get the data sub-directory name
			configpath =
				string.Format("{0}{1}{2}",
					      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					      Path.DirectorySeparatorChar.ToString(),
					      dbdir);
			
			// create the configuration directory, if it does not
			// exist
			if (!Directory.Exists(configpath)) {
				// This must exist before OpenServer, which creates the database file inside it.
				System.IO.Directory.CreateDirectory(configpath);
			}
			
			// get the full database pathname
			string fname =
				string.Format("{0}{1}{2}",
					      configpath,
					      Path.DirectorySeparatorChar.ToString(),
					      dbname);	
			
			// open the database
			try {
				// set up the database indexing
				var cfg = Db4oFactory.Configure();
				
				// make creation, parentid, workspace, and id indexed to make
				// finding objects quick
				cfg.ObjectClass(typeof(DBObject)).ObjectField("_WSID").Indexed(true);
				cfg.ObjectClass(typeof(DBObject)).ObjectField("_ParentID").Indexed(true);
				cfg.ObjectClass(typeof(DBObject)).ObjectField("_ID").Indexed(true);
				cfg.ObjectClass(typeof(DBObject)).ObjectField("_Name").Indexed(true);
				cfg.ObjectClass(typeof(DBObject)).ObjectField("_CreationTime").Indexed(true);
				
				// Indexed fields let queries on these fields avoid scanning every stored object.
				cfg.ObjectClass(typeof(DBWorkspace)).ObjectField("_Members").Indexed(true);
				
				cfg.ObjectClass(typeof(DBUser)).ObjectField("_ID").Indexed(true);
				cfg.ObjectClass(typeof(DBUser)).ObjectField("_Fullname").Indexed(true);
				cfg.ObjectClass(typeof(DBUser)).ObjectField("_Email").Indexed(true);
				
				cfg.ObjectClass(typeof(DBEvent)).ObjectField("_ID").Indexed(true);
				cfg.ObjectClass(typeof(DBEvent)).ObjectField("_CreatorID").Indexed(true);
				cfg.ObjectClass(typeof(DBEvent)).ObjectField("_CreationTime").Indexed(true);
				
				cfg.ObjectClass(typeof(DBFile)).ObjectField("_ModifiedTime").Indexed(true);
				cfg.ObjectClass(typeof(DBFile)).ObjectField("_ModifierID").Indexed(true);
				cfg.ObjectClass(typeof(DBFile)).ObjectField("_RemoteFilename").Indexed(true);
				
				Logger.Info("Opening database: {0}", fname);
				
				// OpenServer uses the global configuration from Db4oFactory.Configure(), so the
				// index settings above must come first. Port 0 gives an embedded server that does
				// not listen on the network.
				server = Db4oFactory.OpenServer(fname, 0);
				
				Logger.Info("Opening client instance");
				
				db = server.OpenClient();
			}
			catch (Exception e) {
				// On failure, whichever of the client and server was opened is closed.
				Logger.Error("Exception occurred opening the database");
				Logger.Error("{0}", e);
				
				// could not open the database... close down
				if (db != null) {
					db.Close();
				}
				
				if (server != null) {
					server.Close();
				}
				// The rethrow means the constructor fails, so GetInstance leaves instance null and
				// a later call tries again.
				throw;
			}
		}
		
		
		public IObjectContainer DB {
			get { return db;}
		}
		
		public string ConfigurationPath {
			get { return configpath; }
		}
		
		
		// Singleton interface
		public static Store GetInstance()
		{
			// Double-checked locking. The outer test skips the lock once the instance exists, and
			// the inner test stops two threads that both passed the first check from each building
			// a Store.
			if (instance == null) {				
				lock (locker) {
					if (instance == null) {
						instance = new Store();
					}
				}
			}
			
			return instance;
		}
		
		internal static void Close()
		{
			Logger.Debug("Store::Close - called");
			
			Logger.Debug("Store::Close - exit");
		}
	}
}
