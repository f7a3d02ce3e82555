/*
 * Lists authentication modes, which are serialized by member name in the soap XML namespace.
 */
using System;

namespace SharePointServices
{

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
[System.SerializableAttribute()]
public enum AuthenticationMode {
	
	None,
	
	Windows,
	
	Passport,
	
	Forms,
}
}
