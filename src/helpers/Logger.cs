namespace Novell.IceDesktop
{
	/// <summary>
	/// Logger interface
	/// </summary>
	public interface ILogger {
		void Log (LogLevel lvl, string message, params object[] args);
	}
}
