/*
 * Creates and looks up DBWorkspace records in the db4o store from Store.GetInstance.
 * CreateWorkspace relies on GetWorkspaceByID throwing WorkspaceNotFoundException to decide that a
 * workspace is new, then stores it and commits at once. A lookup by name returns the most recently
 * created match.
 */
using System;
using System.Collections.Generic;
using Db4objects.Db4o;
using Db4objects.Db4o.Query;
using Novell.IceDesktop;


namespace Novell.IceDesktop
{
	public class WorkspaceManager
	{
		static WorkspaceManager()
		{
		}

		public WorkspaceManager ()
		{
		}

		public static void CreateWorkspace(DBWorkspace workspace)
		{
		}

		public static void CreateWorkspace(string workspaceid, string name, string url)
		{
			if (string.IsNullOrEmpty (workspaceid)) {
				throw new ArgumentNullException ("workspaceid");
			}
			
			if (string.IsNullOrEmpty (name)) {
				throw new ArgumentNullException ("name");
			}

			bool workspaceNotFound = false;
			DBWorkspace workspace = null;
			try {
				// GetWorkspaceByID logs its not-found exception as an error before rethrowing it,
				// so the normal create path still writes error lines.
				workspace = GetWorkspaceByID(workspaceid);
			}
			catch(WorkspaceNotFoundException) {
				workspaceNotFound = true;
			}
			catch(Exception e) {
				Logger.Error("Unexpected exception in CreateWorkspace");
				Logger.Error(e.Message);
				throw e;
			}

			if (workspace != null) {
				throw new WorkspaceExistsException (workspaceid);
			}

			if (workspaceNotFound)
			{
				// The owner is the current user's id, and url becomes the workspace's permalink.
				workspace = new DBWorkspace (workspaceid, name, Utility.GetCurrentUserID ());
				workspace._PermaLink = url;

				Store store = Store.GetInstance ();
				store.DB.Store (workspace);
				store.DB.Commit ();
			}
		}

		public static DBWorkspace GetWorkspaceByID(string workspaceid)
		{
			if (string.IsNullOrEmpty(workspaceid))
				throw new ArgumentNullException ("workspace");

			// Query by example with only _ID set on the template; the first match is returned.
			var templateOfWorkspace = new DBWorkspace ();
			templateOfWorkspace._ID = workspaceid;
			DBWorkspace workspace = null;

			try 
			{
				var objectSet = Store.GetInstance().DB.QueryByExample(templateOfWorkspace);
				if (objectSet == null || objectSet.Count == 0)
					throw new WorkspaceNotFoundException(workspaceid);

				workspace = objectSet[0] as DBWorkspace;
			}
			catch(Exception e) {
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			return workspace;
		}


		public static DBWorkspace GetWorkspaceByName(string workspace)
		{
			if (string.IsNullOrEmpty (workspace)) {
				throw new ArgumentNullException("workspace");
			}

			DBWorkspace targetWorkspace = null;

			try {
				IQuery query = Store.GetInstance().DB.Query ();
				query.Constrain(typeof (DBWorkspace));
				query.Descend("_Name").Constrain(workspace).Equal();
				// Newest _CreationTime comes first, so when several workspaces share a name the
				// most recently created one is returned.
				query.Descend("_CreationTime").OrderDescending();
				var objectSet = query.Execute();
				if (objectSet != null && objectSet.Count > 0)
					targetWorkspace = (objectSet[0] as DBWorkspace);
			}
			catch(Exception e) {
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				throw e;
			}

			// Not-found is thrown outside the try, so unlike in GetWorkspaceByID it is not logged.
			if (targetWorkspace == null)
				throw new WorkspaceNotFoundException(workspace);

			return targetWorkspace;
		}

		// every stored workspace, as GetFileInfoByPath gives it
		public static IList<FileInfo> EnumerateWorkspaces()
		{
			List<FileInfo> workspaces = new List<FileInfo>();
			foreach (DBWorkspace workspace in Store.GetInstance().DB.Query<DBWorkspace>())
			{
				workspaces.Add(FolderManager.GetFileInfoByPath(workspace.Name));
			}
			return workspaces;
		}
	}
}
