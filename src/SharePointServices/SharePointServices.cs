/*
 * Declares typed SOAP clients for four SharePoint web services: Authentication, UserGroup, Lists
 * and Versions. Each is a SoapHttpClientProtocol subclass, so a caller sets Url, Credentials and
 * cookies before calling, as the provider does. Each method sends the document/literal wrapped
 * request named by its attribute through Invoke, passing its arguments in order. It returns the
 * first result, cast to the declared type. XML replies come back as XmlNode trees for the callers
 * to query by local name.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace SharePointServices
{
	// SOAP clients of the SharePoint 3.0 web services (document/literal)

	[WebServiceBinding(Name="AuthenticationSoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
	public class Authentication : SoapHttpClientProtocol {

		/// <summary>
		/// Reports whether the site uses Windows or forms authentication.
		/// </summary>
		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/Mode", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public AuthenticationMode Mode() {
			object[] results = this.Invoke("Mode", new object[0]);
			return ((AuthenticationMode)(results[0]));
		}
	}

	/// <summary>
	/// The UserGroup service lives in the directory namespace, unlike the other three services, so
	/// its binding and SOAP actions differ.
	/// </summary>
	[WebServiceBinding(Name="UserGroupSoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/directory/")]
	public class UserGroup : SoapHttpClientProtocol {

		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/directory/GetUserInfo", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/directory/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/directory/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public XmlNode GetUserInfo(string userLoginName) {
			// Returns the user's details for the login name; GetCurrentUser reads the first child.
			object[] results = this.Invoke("GetUserInfo", new object[] {userLoginName});
			return ((XmlNode)(results[0]));
		}

		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/directory/GetUserCollectionFromSite", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/directory/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/directory/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public XmlNode GetUserCollectionFromSite() {
			// Returns every user of the site; the provider selects the User elements.
			object[] results = this.Invoke("GetUserCollectionFromSite", new object[0]);
			return ((XmlNode)(results[0]));
		}
	}

	[WebServiceBinding(Name="ListsSoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
	public class Lists : SoapHttpClientProtocol {

		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/UpdateListItems", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public XmlNode UpdateListItems(string listName, XmlNode updates) {
			// The updates node is a serialized Batch; the reply holds one Result per method, in
			// order.
			object[] results = this.Invoke("UpdateListItems", new object[] {listName, updates});
			return ((XmlNode)(results[0]));
		}

		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetListItemChanges", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public XmlNode GetListItemChanges(string listName, XmlNode viewFields, string since, XmlNode contains) {
			// The since argument is the TimeStamp from an earlier reply, used to ask only for
			// later changes; the viewFields and contains arguments may narrow the reply.
			object[] results = this.Invoke("GetListItemChanges", new object[] {listName, viewFields, since, contains});
			return ((XmlNode)(results[0]));
		}

		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetListCollection", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public XmlNode GetListCollection() {
			// Lists every list of the site that the Url points at, with attributes such as
			// ServerTemplate, ID and Title.
			object[] results = this.Invoke("GetListCollection", new object[0]);
			return ((XmlNode)(results[0]));
		}
	}

	[WebServiceBinding(Name="VersionsSoap", Namespace="http://schemas.microsoft.com/sharepoint/soap/")]
	public class Versions : SoapHttpClientProtocol {

		[SoapDocumentMethod("http://schemas.microsoft.com/sharepoint/soap/GetVersions", RequestNamespace="http://schemas.microsoft.com/sharepoint/soap/", ResponseNamespace="http://schemas.microsoft.com/sharepoint/soap/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public XmlNode GetVersions(string fileName) {
			// Takes the file's path relative to the site; the reply lists one result element per
			// version.
			object[] results = this.Invoke("GetVersions", new object[] {fileName});
			return ((XmlNode)(results[0]));
		}
	}
}
