namespace Novell.IceDesktop
{
	public enum LogLevel {
		Debug = 0,
		Info,
		Warn,
		Error,
		Fatal
	}

	public enum EventReason {
		ContentAdded = 1,
		ContentRemoved,
		ContentChanged,
		ContentProcessed
	}
}
