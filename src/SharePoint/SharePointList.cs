/*
 * Models the XML that the Lists web service exchanges, and converts calendar events to and from
 * list items. Batch, ListItemMethod and Field build the Batch parameter of UpdateListItems.
 * ListItem subclasses read z:row attributes, and Results and ListItems parse the replies of
 * UpdateListItems and GetListItemChanges through ListItem.ReadRows. SpCalUtil turns Evolution
 * VEVENT components into batch methods, writing dates in SharePoint's ISO form. It turns returned
 * CalListItem rows back into components, with the list item ID as the event's UID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using Evolution;

namespace SharePoint
{
	public enum MSSharePointErrorCodes : uint {
		NOERROR = 0
	}

	public struct SysTime {
		public ushort year;
		public ushort month;
		public ushort dayOfWeek;
		public ushort day;
		public ushort hour;
		public ushort minute;
		public ushort second;
		public ushort milliseconds;
	}

	// <Field Name="...">value</Field> of a batch method
	public class Field {
		public string Name;
		public string Value;

		public Field(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}

	// <Method ID="..." Cmd="..."> of a batch
	public class ListItemMethod {
		public int ID;
		public MethodCmd Cmd;
		public List<Field> Fields = new List<Field>();

		public void AddField(Field field)
		{
			Fields.Add(field);
		}
	}

	// the <Batch> that Lists.UpdateListItems takes
	public class Batch<T> where T : ListItemMethod {
		/// <summary>
		/// Return makes the server go on with later methods after one fails, reporting each result
		/// separately.
		/// </summary>
		public OnError onError = OnError.Return;
		List<T> methods = new List<T>();

		public void AddMethod(T method)
		{
			methods.Add(method);
		}

		public XmlNode Serialize()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement batch = doc.CreateElement("Batch");
			batch.SetAttribute("OnError", onError.ToString());
			doc.AppendChild(batch);
			for (int i = 0; i < methods.Count; i++) {
				XmlElement method = doc.CreateElement("Method");
				// A method left at ID 0 is numbered by its position, so the third such method gets
				// ID 3; CreateMethodForNewComp sets index+1, which gives the same number.
				method.SetAttribute("ID", (methods[i].ID != 0 ? methods[i].ID : i + 1).ToString());
				method.SetAttribute("Cmd", methods[i].Cmd.ToString());
				foreach (Field field in methods[i].Fields) {
					XmlElement f = doc.CreateElement("Field");
					f.SetAttribute("Name", field.Name);
					// A null value, such as a missing date from IcalToSp, is sent as an empty
					// element.
					f.InnerText = field.Value ?? string.Empty;
					method.AppendChild(f);
				}
				batch.AppendChild(method);
			}
			// The returned element belongs to a fresh XmlDocument and is not inserted into any
			// other document.
			return batch;
		}
	}

	// a <z:row> of a list, its ows_ attributes
	public abstract class ListItem {
		public string ID;

		public virtual void ReadRow(XmlNode row)
		{
			ID = Attribute(row, "ows_ID");
		}

		protected static string Attribute(XmlNode row, string name)
		{
			XmlAttribute attr = row.Attributes[name];
			// Returns null for a missing attribute; SharePoint omits ows_ attributes of empty
			// columns.
			return (attr != null) ? attr.Value : null;
		}

		internal static List<T> ReadRows<T>(XmlNode parent) where T : ListItem, new()
		{
			List<T> items = new List<T>();
			foreach (XmlNode row in parent.ChildNodes) {
				// Only direct children named row, in any namespace, are read; each becomes a new T
				// filled through the virtual ReadRow.
				if (row.LocalName == "row") {
					T item = new T();
					item.ReadRow(row);
					items.Add(item);
				}
			}
			return items;
		}
	}

	// an item of an Events list
	public class CalListItem : ListItem {
		public string Title;
		public string Description;
		public string Location;
		public string EventDate;
		public string EndDate;

		public override void ReadRow(XmlNode row)
		{
			base.ReadRow(row);
			Title = Attribute(row, "ows_Title");
			Description = Attribute(row, "ows_Description");
			Location = Attribute(row, "ows_Location");
			EventDate = Attribute(row, "ows_EventDate");
			EndDate = Attribute(row, "ows_EndDate");
		}
	}

	// a <Result> of UpdateListItems
	public class Result<T> where T : ListItem, new() {
		public string ErrorCode;
		public T ListItem;
	}

	public class Results<T> where T : ListItem, new() {
		public List<Result<T>> Result = new List<Result<T>>();

		/// <summary>
		/// Each Result element becomes one entry, in document order, so entries line up with the
		/// batch methods.
		/// </summary>
		public static Results<T> FromXml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			Results<T> results = new Results<T>();
			foreach (XmlNode node in doc.GetElementsByTagName("Result", "*")) {
				Result<T> result = new Result<T>();
				foreach (XmlNode child in node.ChildNodes) {
					if (child.LocalName == "ErrorCode") {
						result.ErrorCode = child.InnerText;
					}
				}
				List<T> rows = ListItem.ReadRows<T>(node);
				// Only the first row of a Result is kept; a failed method usually has none, so its
				// ListItem is null.
				result.ListItem = (rows.Count > 0) ? rows[0] : null;
				results.Result.Add(result);
			}
			return results;
		}
	}

	// an <rs:data> of GetListItemChanges: the changed items, then the deleted ones
	public class RowData<T> where T : ListItem, new() {
		public int ItemCount;
		public T[] ListItems;
	}

	public class ListItems<T> where T : ListItem, new() {
		public string TimeStamp;
		public RowData<T>[] RowData;

		public static ListItems<T> FromXml(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			ListItems<T> items = new ListItems<T>();
			// GetAttribute returns an empty string when the root has no TimeStamp.
			items.TimeStamp = doc.DocumentElement.GetAttribute("TimeStamp");
			List<RowData<T>> data = new List<RowData<T>>();
			foreach (XmlNode node in doc.GetElementsByTagName("data", "*")) {
				RowData<T> rows = new RowData<T>();
				// Each data element becomes its own RowData, with ItemCount set to the number of
				// rows parsed, not taken from the reply.
				rows.ListItems = ListItem.ReadRows<T>(node).ToArray();
				rows.ItemCount = rows.ListItems.Length;
				data.Add(rows);
			}
			items.RowData = data.ToArray();
			return items;
		}
	}

	// Maps a VEVENT to an Events list item and back; the item's ID is the
	// event's UID
	public class SpCalUtil {
		static readonly string[] icalFormats = { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss", "yyyyMMdd" };

		static string IcalToSp(string value)
		{
			if (string.IsNullOrEmpty(value)) return null;
			// Accepts only the UTC form, the floating form and the date-only form; values without
			// Z or a time are taken as UTC, and any other shape throws FormatException.
			DateTime time = DateTime.ParseExact(value, icalFormats, CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
			// A date-only value becomes midnight UTC in the ISO form SharePoint expects.
			return time.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
		}

		static string SpToIcal(string value)
		{
			if (string.IsNullOrEmpty(value)) return null;
			// The ISO text from SharePoint is parsed and normalised to UTC, then written in the
			// basic iCalendar UTC form.
			DateTime time = DateTime.Parse(value, CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
			return time.ToString("yyyyMMdd'T'HHmmss'Z'");
		}

		static void AddEventFields(ListItemMethod method, CalComponent comp)
		{
			method.AddField(new Field("Title", comp.GetProperty("SUMMARY")));
			method.AddField(new Field("Description", comp.GetProperty("DESCRIPTION")));
			method.AddField(new Field("Location", comp.GetProperty("LOCATION")));
			method.AddField(new Field("EventDate", IcalToSp(comp.GetProperty("DTSTART"))));
			method.AddField(new Field("EndDate", IcalToSp(comp.GetProperty("DTEND"))));
		}

		public static ListItemMethod CreateMethodForNewComp(CalComponent comp, int index)
		{
			ListItemMethod method = new ListItemMethod();
			// Batch IDs start at 1, so the component at index 0 becomes method 1, which lets
			// results be matched back to components.
			method.ID = index + 1;
			method.Cmd = MethodCmd.New;
			// The literal ID "New" asks the server to create the item.
			method.AddField(new Field("ID", "New"));
			AddEventFields(method, comp);
			return method;
		}

		public static ListItemMethod CreateMethodForModifyComp(CalComponent oldComp, CalComponent newComp)
		{
			ListItemMethod method = new ListItemMethod();
			// No ID is set, so Serialize numbers this method by its position in the batch.
			method.Cmd = MethodCmd.Update;
			// The old component's UID is the list item ID, so it chooses which item the update
			// targets.
			method.AddField(new Field("ID", oldComp.GetProperty("UID")));
			AddEventFields(method, newComp);
			return method;
		}

		public static void UpdateCompFromResultItem(ref CalComponent comp, CalListItem item)
		{
			// A result without a row leaves the component unchanged.
			if (item == null) return;
			// After a New method, the server-assigned item ID becomes the event's UID, which later
			// updates depend on.
			comp.SetProperty("UID", item.ID);
		}

		public static CalComponent CalItemToComp(CalListItem item)
		{
			// Starts from an empty VEVENT inside a VCALENDAR and fills it property by property.
			CalComponent comp = new CalComponent("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			comp.SetProperty("UID", item.ID);
			// SUMMARY is set even when the title is null, while the other properties are added
			// only when present.
			comp.SetProperty("SUMMARY", item.Title);
			if (item.Description != null) comp.SetProperty("DESCRIPTION", item.Description);
			if (item.Location != null) comp.SetProperty("LOCATION", item.Location);
			if (item.EventDate != null) comp.SetProperty("DTSTART", SpToIcal(item.EventDate));
			if (item.EndDate != null) comp.SetProperty("DTEND", SpToIcal(item.EndDate));
			return comp;
		}
	}
}
