namespace Novell.IceDesktop {
	public class CalendarFolder : DBObject {

		// Default is false
		public bool AllowDeletion;

		// Default is false
		public bool EnableAttachments;

		// Timezone for the folder
		public Evolution.Icaltimezone zone;
		/// <summary>
		/// zone stays null until a timezone is assigned.
		/// </summary>
		public CalendarFolder() {

			zone = null;
		}
	}
}
