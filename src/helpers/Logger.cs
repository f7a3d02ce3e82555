/*
 * Routes all logging through the static Logger facade, whose five level methods each forward to a
 * single ILogger. The only implementation here, ConsoleLogger, writes a timestamped line to
 * standard error.
 */
using System;

namespace Novell.IceDesktop
{
	/// <summary>
	/// Logger interface
	/// </summary>
	public interface ILogger {
		void Log (LogLevel lvl, string message, params object[] args);
	}

	/// <summary>
	/// Writes each message to standard error
	/// </summary>
	public class ConsoleLogger : ILogger {
		public void Log (LogLevel lvl, string message, params object[] args)
		{
			// Formats only when arguments are given, so a message with literal braces and no args
			// is written as is; with args, a malformed format string throws FormatException.
			string text = (args == null || args.Length == 0) ? message : string.Format(message, args);
			Console.Error.WriteLine("{0:HH:mm:ss} [{1}] {2}", DateTime.Now, lvl, text);
		}
	}

	public static class Logger {
		static ILogger logger = new ConsoleLogger();

		public static void Debug (string format, params object[] args) { logger.Log(LogLevel.Debug, format, args); }
		public static void Info (string format, params object[] args) { logger.Log(LogLevel.Info, format, args); }
		public static void Warn (string format, params object[] args) { logger.Log(LogLevel.Warn, format, args); }
		public static void Error (string format, params object[] args) { logger.Log(LogLevel.Error, format, args); }
		public static void Fatal (string format, params object[] args) { logger.Log(LogLevel.Fatal, format, args); }
	}
}
