/*
 * Integer codes kept on persisted objects; sync code compares fields such as _UpdateStatus,
 * _Present and _Locked against these values.
 */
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

	public enum UpdateStatusType {
		None = 0,
		Created,
		Updated,
		Deleted
	}

	public enum FileLocalState {
		NotPresent = 0,
		Present
	}

	public enum Locked {
		None = 0,
		Locked,
		Unlocked,
		Relocked,
		RemoteUpdate
	}
}
