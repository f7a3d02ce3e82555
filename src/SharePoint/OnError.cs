/*
 * Names the error-handling choices, and each XML name matches its member name.
 */
using System;
namespace SharePoint
{

[System.SerializableAttribute()]
public enum OnError {
	
	[System.Xml.Serialization.XmlEnumAttribute("Return")]
	Return,
	
	[System.Xml.Serialization.XmlEnumAttribute("Continue")]
	Continue,
}
}
