/*
 * Names the list item commands, and each XML name matches its member name exactly.
 */
using System;

namespace SharePoint
{
[System.SerializableAttribute()]
public enum MethodCmd {
	
	[System.Xml.Serialization.XmlEnumAttribute("Delete")]
	Delete,
	
	[System.Xml.Serialization.XmlEnumAttribute("New")]
	New,
	
	[System.Xml.Serialization.XmlEnumAttribute("Update")]
	Update,
}
}
