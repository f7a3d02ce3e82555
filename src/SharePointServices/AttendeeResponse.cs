/*
 * Lists attendee replies, which are serialized by member name in the meetings XML namespace.
 */
using System;

namespace SharePointServices
{

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sharepoint/soap/meetings/")]
[System.SerializableAttribute()]
public enum AttendeeResponse {
	
	responseAccepted,
	
	responseTentative,
	
	responseDeclined,
}
}
