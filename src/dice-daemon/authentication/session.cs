/*
 * Tracks the signed-in connection. A Session pairs the provider that accepted the credentials with
 * the host URI and those credentials. SessionManager creates sessions by trying each provider in
 * turn and can keep one as the process-wide default. GetDefaultSession and CheckAuthentication
 * read that default, and a missing or lapsed sign-in makes them throw NotAuthenticatedException.
 */
using System;
using System.Net;

namespace Novell.IceDesktop
{
	// A signed-in connection to a server through one provider
	public class Session
	{
		public RemoteWorkspaceInterface Provider;
		public Uri HostUri;
		public NetworkCredential Credentials;

		public Session(RemoteWorkspaceInterface provider, Uri hostUri, NetworkCredential credentials)
		{
			Provider = provider;
			HostUri = hostUri;
			Credentials = credentials;
		}
	}

	public class SessionManager
	{
		static Session defaultSession = null;

		// tries each provider the daemon has and keeps the first that signs in
		public static Session CreateAndAuthenticateSession(bool makeDefault, string host,
			string username, string password)
		{
			// Providers are tried in this order, so the Teaming provider wins when both would
			// accept the host.
			RemoteWorkspaceInterface[] providers = {
				new TeamingV11WorkspaceProvider(),
				new SharePointWorkspaceProvider()
			};

			foreach (RemoteWorkspaceInterface provider in providers) {
				try {
					// Any exception from Authenticate counts as a refusal; it is logged at debug
					// level and the next provider is tried.
					provider.Authenticate(host, username, password);
				}
				catch (Exception e) {
					Logger.Debug("{0} did not sign in: {1}", provider.GetType().Name, e.Message);
					continue;
				}

				if (!host.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter) && !host.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter)) {
					host = "https://" + host;
				}
				Session session = new Session(provider, new Uri(host),
					new NetworkCredential(username, password));
				// Without makeDefault, the session is returned but not remembered, so
				// GetDefaultSession still returns the earlier default.
				if (makeDefault) {
					defaultSession = session;
				}
				Logger.Info("Signed in to {0} as {1} through {2}", host, username,
					provider.GetProviderInformation().Name);
				return session;
			}

			// Reached only when every provider refused.
			throw new AuthenticationFailedException(host, username);
		}

		public static Session GetDefaultSession()
		{
			if (defaultSession == null) {
				throw new NotAuthenticatedException();
			}
			return defaultSession;
		}

		// without a signed-in session, asks the D-Bus clients to sign in
		public static void CheckAuthentication()
		{
			// The static field is read once, so the null test and the authentication test see the
			// same session.
			Session session = defaultSession;
			if (session == null || !session.Provider.IsAuthenticated(session.HostUri.ToString())) {
				string host = Preferences.Get("/apps/dice/server") as string;
				if (MainClass.daemonApi != null) {
					// The clients are signalled with the configured server, or an empty string
					// when none is set; the call still throws afterwards so the caller stops.
					MainClass.daemonApi.SignalAuthenticationNeeded(host ?? string.Empty);
				}
				throw new NotAuthenticatedException();
			}
		}
	}
}
