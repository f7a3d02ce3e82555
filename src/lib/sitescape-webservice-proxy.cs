/*
 * Gives .NET code typed access to a SOAP web service over HTTP. TeamingServiceSoapService extends
 * SoapHttpClientProtocol and offers each remote operation three ways: as a blocking method, and as
 * a Begin/End pair for the asynchronous pattern. Every one of them packs its arguments into an
 * object array and hands it to the base class's Invoke or BeginInvoke under the operation's name.
 * The base class encodes the array as an RPC-style SOAP request, posts it to the Url set in the
 * constructor, decodes the reply, and casts its first element to the declared return type. Every
 * operation takes an access token as its first argument and sends it unchanged, so callers must
 * obtain one beforehand and pass it on each call. The classes after the proxy are the SOAP-encoded
 * shapes the serializer reads and writes, and their public field names become element names on the
 * wire.
 */
namespace TeamingWebServices {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members. The binding attribute ties
    /// the methods to the named binding in the service namespace. Each SoapInclude registers a type
    /// the XmlSerializer must know in advance, so it can write or read an instance of that type
    /// where the signature only names a more general one. A type missing from this list cannot be
    /// serialized in that position and makes the call throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TeamingService", Namespace="http://ws.remoting.team.sitescape.com")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(TeamBrief))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(TemplateBrief))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(FunctionMembership))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DefinableEntity))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DefinitionBrief))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Entry))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Field))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Workflow))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SubscriptionStyle))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Attachment))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PrincipalBrief))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(FolderEntryBrief))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Principal))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(BinderBrief))]
    public class TeamingServiceSoapService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Sets the endpoint that the base class posts every request to. Invoke reads Url at call
        /// time, so code that targets another server can assign Url after construction, as long as
        /// it does so before the first call. The Timeout, Credentials and Proxy properties
        /// inherited from the base class are left at their defaults here.
        /// </summary>
        public TeamingServiceSoapService() {
            this.Url = "http://teaming.example/ssr/ws/TeamingService";
        }
        
        /// <summary>
        /// An empty SOAP action means the SOAPAction header carries no operation name. RPC style
        /// means the request body is a wrapper element named after the method in the service
        /// namespace, with one child per argument in signature order. The reply wrapper is read
        /// from the same namespace, and the return attribute names the reply element that holds the
        /// long result.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("template_addBinderReturn")]
        public long template_addBinder(string accessToken, long parentBinderId, long binderConfigId, string title) {
            // Invoke locates this method's SOAP metadata through the string, so the string must
            // match the C# method name exactly. The array must list the arguments in parameter
            // order, because they are matched by position. The call blocks until the reply
            // arrives, up to the inherited Timeout (100 seconds by default), and throws a
            // SoapException when the service answers with a fault.
            object[] results = this.Invoke("template_addBinder", new object[] {
                        accessToken,
                        parentBinderId,
                        binderConfigId,
                        title});
            // results[0] is the decoded return value. Unboxing it to long requires the reply to
            // carry a number, because unboxing a null reference throws instead of yielding 0.
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Sends the same request without blocking and returns at once. The callback runs on
        /// completion, and asyncState is handed back through the IAsyncResult for the caller's own
        /// use. The operation name is the synchronous method's, so the attributes declared there
        /// apply here too.
        /// </summary>
        public System.IAsyncResult Begintemplate_addBinder(string accessToken, long parentBinderId, long binderConfigId, string title, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("template_addBinder", new object[] {
                        accessToken,
                        parentBinderId,
                        binderConfigId,
                        title}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult that Begintemplate_addBinder returned. It waits if the
        /// call has not finished, and a fault or transport error from the request is thrown here
        /// rather than from the Begin call.
        /// </summary>
        public long Endtemplate_addBinder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Sends only the access token and reads the reply as a TemplateCollection. That class
        /// declares no fields, so the caller gets an object whose presence can be tested, but none
        /// of the reply's child data is kept in it.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("template_getTemplatesReturn")]
        public TemplateCollection template_getTemplates(string accessToken) {
            object[] results = this.Invoke("template_getTemplates", new object[] {
                        accessToken});
            // This is a reference cast, so a nil reply element comes back as null rather than
            // raising an exception, and callers need a null check before use.
            return ((TemplateCollection)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous start for template_getTemplates. The one-element array must stay in
        /// step with the synchronous method's single parameter.
        /// </summary>
        public System.IAsyncResult Begintemplate_getTemplates(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("template_getTemplates", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        public TemplateCollection Endtemplate_getTemplates(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((TemplateCollection)(results[0]));
        }
        
        /// <summary>
        /// The query text and the two ints are sent as given, and the proxy does no paging of its
        /// own. For example, offset 20 and maxResults 10 go out as exactly those two numbers, and
        /// whatever windowing they imply is applied by the service. The result is one string that
        /// the caller must interpret itself.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("search_searchReturn")]
        public string search_search(string accessToken, string query, int offset, int maxResults) {
            object[] results = this.Invoke("search_search", new object[] {
                        accessToken,
                        query,
                        offset,
                        maxResults});
            // A nil reply element yields null, and an empty element yields an empty string.
            // Callers that parse the result should handle both.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult Beginsearch_search(string accessToken, string query, int offset, int maxResults, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("search_search", new object[] {
                        accessToken,
                        query,
                        offset,
                        maxResults}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes Beginsearch_search and returns the same string the blocking call would. Any
        /// fault from the request is thrown here.
        /// </summary>
        public string Endsearch_search(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// binderId, levels and page are passed through untouched; levels is an int and page a free
        /// string. The method name speaks of XML, but the proxy does no parsing and returns the raw
        /// string, so turning it into a tree is left to the caller.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("search_getWorkspaceTreeAsXMLReturn")]
        public string search_getWorkspaceTreeAsXML(string accessToken, long binderId, int levels, string page) {
            object[] results = this.Invoke("search_getWorkspaceTreeAsXML", new object[] {
                        accessToken,
                        binderId,
                        levels,
                        page});
            // The tree text arrives already unescaped by the XML reader. Characters that were
            // escaped inside the reply element appear here as plain characters.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult Beginsearch_getWorkspaceTreeAsXML(string accessToken, long binderId, int levels, string page, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("search_getWorkspaceTreeAsXML", new object[] {
                        accessToken,
                        binderId,
                        levels,
                        page}, callback, asyncState);
        }
        
        public string Endsearch_getWorkspaceTreeAsXML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// limitType is free text, and the proxy neither checks it against a set of values nor
        /// changes it. A value the service rejects surfaces only as a SoapException from Invoke.
        /// binderId is sent as a plain long, so 0 goes out when the caller passes 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("search_getHotContentReturn")]
        public string search_getHotContent(string accessToken, string limitType, long binderId) {
            object[] results = this.Invoke("search_getHotContent", new object[] {
                        accessToken,
                        limitType,
                        binderId});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult Beginsearch_getHotContent(string accessToken, string limitType, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("search_getHotContent", new object[] {
                        accessToken,
                        limitType,
                        binderId}, callback, asyncState);
        }
        
        public string Endsearch_getHotContent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Returns a TeamCollection holding the principal's name and id and a TeamBrief array. When
        /// the reply has no teams element, that field stays null. When the element is present but
        /// empty, the field is an empty array, so callers must handle both.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("search_getTeamsReturn")]
        public TeamCollection search_getTeams(string accessToken) {
            object[] results = this.Invoke("search_getTeams", new object[] {
                        accessToken});
            return ((TeamCollection)(results[0]));
        }
        
        public System.IAsyncResult Beginsearch_getTeams(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("search_getTeams", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes Beginsearch_getTeams. The returned TeamCollection is the same shape the
        /// blocking call produces.
        /// </summary>
        public TeamCollection Endsearch_getTeams(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((TeamCollection)(results[0]));
        }
        
        /// <summary>
        /// Here the definition id is a string, unlike the long ids used for binders and entries,
        /// and it is sent verbatim. The definition comes back as a single string that the proxy
        /// does not parse.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("definition_getDefinitionAsXMLReturn")]
        public string definition_getDefinitionAsXML(string accessToken, string definitionId) {
            object[] results = this.Invoke("definition_getDefinitionAsXML", new object[] {
                        accessToken,
                        definitionId});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult Begindefinition_getDefinitionAsXML(string accessToken, string definitionId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("definition_getDefinitionAsXML", new object[] {
                        accessToken,
                        definitionId}, callback, asyncState);
        }
        
        public string Enddefinition_getDefinitionAsXML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Reads the reply as a DefinitionCollection. That class declares no fields, so the
        /// returned object carries none of the reply's contents.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("definition_getDefinitionsReturn")]
        public DefinitionCollection definition_getDefinitions(string accessToken) {
            object[] results = this.Invoke("definition_getDefinitions", new object[] {
                        accessToken});
            return ((DefinitionCollection)(results[0]));
        }
        
        public System.IAsyncResult Begindefinition_getDefinitions(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("definition_getDefinitions", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        public DefinitionCollection Enddefinition_getDefinitions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DefinitionCollection)(results[0]));
        }
        
        /// <summary>
        /// A void operation, so it has no return attribute and the result array from Invoke is
        /// discarded. The call still blocks until the service answers and still throws on a fault,
        /// so returning normally is the only success signal. Only ids and two names are sent,
        /// fileUploadDataItemName and fileName; no file bytes pass through this method's
        /// parameters.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_uploadFile(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName) {
            this.Invoke("folder_uploadFile", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName});
        }
        
        /// <summary>
        /// The asynchronous start for folder_uploadFile. Its five data arguments must stay in the
        /// same order as the synchronous signature.
        /// </summary>
        public System.IAsyncResult Beginfolder_uploadFile(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_uploadFile", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName}, callback, asyncState);
        }
        
        /// <summary>
        /// Still required even though nothing is returned. It ends the call, releases its resources
        /// and rethrows any fault, which otherwise goes unseen.
        /// </summary>
        public void Endfolder_uploadFile(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// The bool includeAttachments is sent as a SOAP boolean along with both ids. The reply is
        /// read into a FolderEntry whose fields are filled only where the reply holds elements of
        /// the same names; other fields keep their defaults of 0 or null.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("folder_getEntryReturn")]
        public FolderEntry folder_getEntry(string accessToken, long binderId, long entryId, bool includeAttachments) {
            object[] results = this.Invoke("folder_getEntry", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        includeAttachments});
            // A nil entry in the reply gives null here, so a caller reading entry fields right
            // away would hit a NullReferenceException.
            return ((FolderEntry)(results[0]));
        }
        
        public System.IAsyncResult Beginfolder_getEntry(string accessToken, long binderId, long entryId, bool includeAttachments, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_getEntry", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        includeAttachments}, callback, asyncState);
        }
        
        public FolderEntry Endfolder_getEntry(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((FolderEntry)(results[0]));
        }
        
        /// <summary>
        /// Attaches a workflow by sending the binder id, the entry id and the definitionId string.
        /// Nothing is returned, so a caller that needs the new state must read the entry again, for
        /// example with folder_getEntry.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_addEntryWorkflow(string accessToken, long binderId, long entryId, string definitionId) {
            this.Invoke("folder_addEntryWorkflow", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        definitionId});
        }
        
        public System.IAsyncResult Beginfolder_addEntryWorkflow(string accessToken, long binderId, long entryId, string definitionId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_addEntryWorkflow", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        definitionId}, callback, asyncState);
        }
        
        public void Endfolder_addEntryWorkflow(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// stateId is a long and toState a free string, both sent as given. The proxy does not
        /// check that the state exists; a mismatch is reported only by a fault from the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_modifyWorkflowState(string accessToken, long binderId, long entryId, long stateId, string toState) {
            this.Invoke("folder_modifyWorkflowState", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        stateId,
                        toState});
        }
        
        public System.IAsyncResult Beginfolder_modifyWorkflowState(string accessToken, long binderId, long entryId, long stateId, string toState, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_modifyWorkflowState", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        stateId,
                        toState}, callback, asyncState);
        }
        
        public void Endfolder_modifyWorkflowState(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// The same call as folder_uploadFile plus stagedFileRelativePath, a string sent unchanged.
        /// The path is given relative to a location known to the service, not resolved on the
        /// client, so it must be meaningful on the server side.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_uploadFileStaged(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, string stagedFileRelativePath) {
            this.Invoke("folder_uploadFileStaged", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName,
                        stagedFileRelativePath});
        }
        
        /// <summary>
        /// The asynchronous start for folder_uploadFileStaged. Its six arguments are in the same
        /// positional order as the blocking method.
        /// </summary>
        public System.IAsyncResult Beginfolder_uploadFileStaged(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, string stagedFileRelativePath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_uploadFileStaged", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName,
                        stagedFileRelativePath}, callback, asyncState);
        }
        
        public void Endfolder_uploadFileStaged(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Takes just the binder id. Because the blocking form waits for the whole remote
        /// operation, long runs can exceed the inherited Timeout and throw a WebException, even
        /// when the service goes on to finish. The Begin/End pair avoids holding the caller's
        /// thread while it runs.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_synchronizeMirroredFolder(string accessToken, long binderId) {
            this.Invoke("folder_synchronizeMirroredFolder", new object[] {
                        accessToken,
                        binderId});
        }
        
        public System.IAsyncResult Beginfolder_synchronizeMirroredFolder(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_synchronizeMirroredFolder", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public void Endfolder_synchronizeMirroredFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Returns a FolderEntryCollection, whose entries array holds FolderEntryBrief items rather
        /// than full FolderEntry objects. Callers needing the description must fetch each entry
        /// with folder_getEntry.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("folder_getEntriesReturn")]
        public FolderEntryCollection folder_getEntries(string accessToken, long binderId) {
            object[] results = this.Invoke("folder_getEntries", new object[] {
                        accessToken,
                        binderId});
            return ((FolderEntryCollection)(results[0]));
        }
        
        public System.IAsyncResult Beginfolder_getEntries(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_getEntries", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public FolderEntryCollection Endfolder_getEntries(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((FolderEntryCollection)(results[0]));
        }
        
        /// <summary>
        /// The FolderEntry is written field by field with SOAP encoding. Value fields such as id
        /// and parentBinderId are always sent, as 0 when never set, while unset reference fields go
        /// out as nil. The attached file name is a separate string, and the long in
        /// folder_addEntryReturn is what the caller gets back.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("folder_addEntryReturn")]
        public long folder_addEntry(string accessToken, FolderEntry entry, string attachedFileName) {
            object[] results = this.Invoke("folder_addEntry", new object[] {
                        accessToken,
                        entry,
                        attachedFileName});
            // The long returned by the service. A caller that needs it later, for example for
            // folder_uploadFile or folder_deleteEntry, must keep it, because the FolderEntry
            // passed in is not updated with it.
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginfolder_addEntry(string accessToken, FolderEntry entry, string attachedFileName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_addEntry", new object[] {
                        accessToken,
                        entry,
                        attachedFileName}, callback, asyncState);
        }
        
        public long Endfolder_addEntry(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// The parent entry id travels as its own argument, outside the reply object, so a reply's
        /// parentBinderId field is sent as well but is a separate value. The method returns the
        /// long from folder_addReplyReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("folder_addReplyReturn")]
        public long folder_addReply(string accessToken, long parentEntryId, FolderEntry reply, string attachedFileName) {
            object[] results = this.Invoke("folder_addReply", new object[] {
                        accessToken,
                        parentEntryId,
                        reply,
                        attachedFileName});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginfolder_addReply(string accessToken, long parentEntryId, FolderEntry reply, string attachedFileName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_addReply", new object[] {
                        accessToken,
                        parentEntryId,
                        reply,
                        attachedFileName}, callback, asyncState);
        }
        
        public long Endfolder_addReply(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Sends the whole FolderEntry, with every field written as it stands: zero ids, unset
        /// timestamps and null references included. Nothing in the proxy marks which fields
        /// changed.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_modifyEntry(string accessToken, FolderEntry entry) {
            this.Invoke("folder_modifyEntry", new object[] {
                        accessToken,
                        entry});
        }
        
        public System.IAsyncResult Beginfolder_modifyEntry(string accessToken, FolderEntry entry, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_modifyEntry", new object[] {
                        accessToken,
                        entry}, callback, asyncState);
        }
        
        public void Endfolder_modifyEntry(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Identifies the entry only by the binder id and entry id pair; nothing is returned. A
        /// normal return means the service answered without a fault.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_deleteEntry(string accessToken, long binderId, long entryId) {
            this.Invoke("folder_deleteEntry", new object[] {
                        accessToken,
                        binderId,
                        entryId});
        }
        
        public System.IAsyncResult Beginfolder_deleteEntry(string accessToken, long binderId, long entryId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_deleteEntry", new object[] {
                        accessToken,
                        binderId,
                        entryId}, callback, asyncState);
        }
        
        public void Endfolder_deleteEntry(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Reads the reply as a Subscription. That class declares no fields, so whatever settings
        /// the service returns are not kept in the returned object.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("folder_getSubscriptionReturn")]
        public Subscription folder_getSubscription(string accessToken, long binderId, long entryId) {
            object[] results = this.Invoke("folder_getSubscription", new object[] {
                        accessToken,
                        binderId,
                        entryId});
            return ((Subscription)(results[0]));
        }
        
        public System.IAsyncResult Beginfolder_getSubscription(string accessToken, long binderId, long entryId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_getSubscription", new object[] {
                        accessToken,
                        binderId,
                        entryId}, callback, asyncState);
        }
        
        public Subscription Endfolder_getSubscription(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Subscription)(results[0]));
        }
        
        /// <summary>
        /// Sends the Subscription object for the binder and entry pair. Since Subscription declares
        /// no fields, it is written as an empty encoded element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void folder_setSubscription(string accessToken, long binderId, long entryId, Subscription subscription) {
            this.Invoke("folder_setSubscription", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        subscription});
        }
        
        public System.IAsyncResult Beginfolder_setSubscription(string accessToken, long binderId, long entryId, Subscription subscription, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folder_setSubscription", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        subscription}, callback, asyncState);
        }
        
        public void Endfolder_setSubscription(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Adds modifier and modificationDate to the upload arguments. The DateTime is written as
        /// an xsd:dateTime, and its Kind decides the zone part: a Utc value gets a Z, a Local value
        /// gets the machine's offset, and an Unspecified value gets none.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void migration_uploadFolderFile(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, string modifier, System.DateTime modificationDate) {
            this.Invoke("migration_uploadFolderFile", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName,
                        modifier,
                        modificationDate});
        }
        
        /// <summary>
        /// The asynchronous start for migration_uploadFolderFile, with the same seven data
        /// arguments in the same order.
        /// </summary>
        public System.IAsyncResult Beginmigration_uploadFolderFile(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, string modifier, System.DateTime modificationDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_uploadFolderFile", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName,
                        modifier,
                        modificationDate}, callback, asyncState);
        }
        
        public void Endmigration_uploadFolderFile(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends nine arguments by position, so swapping creator and modifier, or the two dates,
        /// would silently store the wrong values. inputDataAsXML is an ordinary string, and the
        /// serializer escapes its markup as text rather than embedding it as elements. The long
        /// result is returned from migration_addFolderEntryWithXMLReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("migration_addFolderEntryWithXMLReturn")]
        public long migration_addFolderEntryWithXML(string accessToken, long binderId, string definitionId, string inputDataAsXML, string creator, System.DateTime creationDate, string modifier, System.DateTime modificationDate, bool subscribe) {
            object[] results = this.Invoke("migration_addFolderEntryWithXML", new object[] {
                        accessToken,
                        binderId,
                        definitionId,
                        inputDataAsXML,
                        creator,
                        creationDate,
                        modifier,
                        modificationDate,
                        subscribe});
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// The asynchronous start for migration_addFolderEntryWithXML. Its nine data arguments must
        /// match the synchronous order exactly.
        /// </summary>
        public System.IAsyncResult Beginmigration_addFolderEntryWithXML(string accessToken, long binderId, string definitionId, string inputDataAsXML, string creator, System.DateTime creationDate, string modifier, System.DateTime modificationDate, bool subscribe, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addFolderEntryWithXML", new object[] {
                        accessToken,
                        binderId,
                        definitionId,
                        inputDataAsXML,
                        creator,
                        creationDate,
                        modifier,
                        modificationDate,
                        subscribe}, callback, asyncState);
        }
        
        public long Endmigration_addFolderEntryWithXML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Carries both binderId and parentId as separate longs ahead of the definition id and the
        /// XML text. It has no subscribe flag, unlike migration_addFolderEntryWithXML. It returns
        /// the long from migration_addReplyWithXMLReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("migration_addReplyWithXMLReturn")]
        public long migration_addReplyWithXML(string accessToken, long binderId, long parentId, string definitionId, string inputDataAsXML, string creator, System.DateTime creationDate, string modifier, System.DateTime modificationDate) {
            object[] results = this.Invoke("migration_addReplyWithXML", new object[] {
                        accessToken,
                        binderId,
                        parentId,
                        definitionId,
                        inputDataAsXML,
                        creator,
                        creationDate,
                        modifier,
                        modificationDate});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginmigration_addReplyWithXML(string accessToken, long binderId, long parentId, string definitionId, string inputDataAsXML, string creator, System.DateTime creationDate, string modifier, System.DateTime modificationDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addReplyWithXML", new object[] {
                        accessToken,
                        binderId,
                        parentId,
                        definitionId,
                        inputDataAsXML,
                        creator,
                        creationDate,
                        modifier,
                        modificationDate}, callback, asyncState);
        }
        
        public long Endmigration_addReplyWithXML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Combines the staged path from folder_uploadFileStaged with the modifier and date from
        /// migration_uploadFolderFile, giving eight arguments in this order.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void migration_uploadFolderFileStaged(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, string stagedFileRelativePath, string modifier, System.DateTime modificationDate) {
            this.Invoke("migration_uploadFolderFileStaged", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName,
                        stagedFileRelativePath,
                        modifier,
                        modificationDate});
        }
        
        public System.IAsyncResult Beginmigration_uploadFolderFileStaged(string accessToken, long binderId, long entryId, string fileUploadDataItemName, string fileName, string stagedFileRelativePath, string modifier, System.DateTime modificationDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_uploadFolderFileStaged", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        fileUploadDataItemName,
                        fileName,
                        stagedFileRelativePath,
                        modifier,
                        modificationDate}, callback, asyncState);
        }
        
        public void Endmigration_uploadFolderFileStaged(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Like folder_addEntryWorkflow but also sends a startState string, a modifier and a
        /// modification date. All of them are passed through as given.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void migration_addEntryWorkflow(string accessToken, long binderId, long entryId, string definitionId, string startState, string modifier, System.DateTime modificationDate) {
            this.Invoke("migration_addEntryWorkflow", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        definitionId,
                        startState,
                        modifier,
                        modificationDate});
        }
        
        public System.IAsyncResult Beginmigration_addEntryWorkflow(string accessToken, long binderId, long entryId, string definitionId, string startState, string modifier, System.DateTime modificationDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addEntryWorkflow", new object[] {
                        accessToken,
                        binderId,
                        entryId,
                        definitionId,
                        startState,
                        modifier,
                        modificationDate}, callback, asyncState);
        }
        
        public void Endmigration_addEntryWorkflow(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Takes a parent id, a definition id, the binder data as a string, and creator and
        /// modifier with their dates. It returns the long from migration_addBinderWithXMLReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("migration_addBinderWithXMLReturn")]
        public long migration_addBinderWithXML(string accessToken, long parentId, string definitionId, string inputDataAsXML, string creator, System.DateTime creationDate, string modifier, System.DateTime modificationDate) {
            object[] results = this.Invoke("migration_addBinderWithXML", new object[] {
                        accessToken,
                        parentId,
                        definitionId,
                        inputDataAsXML,
                        creator,
                        creationDate,
                        modifier,
                        modificationDate});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginmigration_addBinderWithXML(string accessToken, long parentId, string definitionId, string inputDataAsXML, string creator, System.DateTime creationDate, string modifier, System.DateTime modificationDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addBinderWithXML", new object[] {
                        accessToken,
                        parentId,
                        definitionId,
                        inputDataAsXML,
                        creator,
                        creationDate,
                        modifier,
                        modificationDate}, callback, asyncState);
        }
        
        public long Endmigration_addBinderWithXML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Sends a Binder object, which declares no id field, so the returned long is the value the
        /// caller must keep to address the binder afterwards.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("migration_addBinderReturn")]
        public long migration_addBinder(string accessToken, Binder binder) {
            object[] results = this.Invoke("migration_addBinder", new object[] {
                        accessToken,
                        binder});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginmigration_addBinder(string accessToken, Binder binder, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addBinder", new object[] {
                        accessToken,
                        binder}, callback, asyncState);
        }
        
        public long Endmigration_addBinder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// The FolderEntry is encoded as in folder_addEntry, with a subscribe bool in place of the
        /// attached file name.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("migration_addFolderEntryReturn")]
        public long migration_addFolderEntry(string accessToken, FolderEntry entry, bool subscribe) {
            object[] results = this.Invoke("migration_addFolderEntry", new object[] {
                        accessToken,
                        entry,
                        subscribe});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginmigration_addFolderEntry(string accessToken, FolderEntry entry, bool subscribe, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addFolderEntry", new object[] {
                        accessToken,
                        entry,
                        subscribe}, callback, asyncState);
        }
        
        public long Endmigration_addFolderEntry(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Sends the parent entry id and the reply object and returns a long. Unlike
        /// folder_addReply, no attached file name is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("migration_addReplyReturn")]
        public long migration_addReply(string accessToken, long parentEntryId, FolderEntry reply) {
            object[] results = this.Invoke("migration_addReply", new object[] {
                        accessToken,
                        parentEntryId,
                        reply});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginmigration_addReply(string accessToken, long parentEntryId, FolderEntry reply, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("migration_addReply", new object[] {
                        accessToken,
                        parentEntryId,
                        reply}, callback, asyncState);
        }
        
        public long Endmigration_addReply(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// The binder-level upload: like folder_uploadFile without the entry id, so only the binder
        /// id and two names are sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_uploadFile(string accessToken, long binderId, string fileUploadDataItemName, string fileName) {
            this.Invoke("binder_uploadFile", new object[] {
                        accessToken,
                        binderId,
                        fileUploadDataItemName,
                        fileName});
        }
        
        public System.IAsyncResult Beginbinder_uploadFile(string accessToken, long binderId, string fileUploadDataItemName, string fileName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_uploadFile", new object[] {
                        accessToken,
                        binderId,
                        fileUploadDataItemName,
                        fileName}, callback, asyncState);
        }
        
        public void Endbinder_uploadFile(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Returns a Binder built only from the reply elements matching its five fields. Binder
        /// declares no id, so the binderId passed in is the only id the caller has for it.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_getBinderReturn")]
        public Binder binder_getBinder(string accessToken, long binderId, bool includeAttachments) {
            object[] results = this.Invoke("binder_getBinder", new object[] {
                        accessToken,
                        binderId,
                        includeAttachments});
            return ((Binder)(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_getBinder(string accessToken, long binderId, bool includeAttachments, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_getBinder", new object[] {
                        accessToken,
                        binderId,
                        includeAttachments}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes Beginbinder_getBinder. A nil reply gives null, just as in the blocking call.
        /// </summary>
        public Binder Endbinder_getBinder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Binder)(results[0]));
        }
        
        /// <summary>
        /// The binder-level counterpart of folder_getSubscription. It likewise yields a fieldless
        /// Subscription.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_getSubscriptionReturn")]
        public Subscription binder_getSubscription(string accessToken, long binderId) {
            object[] results = this.Invoke("binder_getSubscription", new object[] {
                        accessToken,
                        binderId});
            return ((Subscription)(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_getSubscription(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_getSubscription", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public Subscription Endbinder_getSubscription(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Subscription)(results[0]));
        }
        
        /// <summary>
        /// Sends the binder id and a Subscription, which is written as an empty element because the
        /// class has no fields.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_setSubscription(string accessToken, long binderId, Subscription subscription) {
            this.Invoke("binder_setSubscription", new object[] {
                        accessToken,
                        binderId,
                        subscription});
        }
        
        public System.IAsyncResult Beginbinder_setSubscription(string accessToken, long binderId, Subscription subscription, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_setSubscription", new object[] {
                        accessToken,
                        binderId,
                        subscription}, callback, asyncState);
        }
        
        public void Endbinder_setSubscription(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Both string arrays are sent as SOAP-encoded arrays in the order given. The proxy does
        /// not check their lengths or whether their items relate to each other, so any pairing
        /// between them has to be right before the call.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_setDefinitions(string accessToken, long binderId, string[] definitionIds, string[] workflowAssociations) {
            this.Invoke("binder_setDefinitions", new object[] {
                        accessToken,
                        binderId,
                        definitionIds,
                        workflowAssociations});
        }
        
        public System.IAsyncResult Beginbinder_setDefinitions(string accessToken, long binderId, string[] definitionIds, string[] workflowAssociations, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_setDefinitions", new object[] {
                        accessToken,
                        binderId,
                        definitionIds,
                        workflowAssociations}, callback, asyncState);
        }
        
        public void Endbinder_setDefinitions(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends the member names as one SOAP string array. An empty array and a null array are
        /// encoded differently, so the service may treat them differently.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_setTeamMembers(string accessToken, long binderId, string[] memberNames) {
            this.Invoke("binder_setTeamMembers", new object[] {
                        accessToken,
                        binderId,
                        memberNames});
        }
        
        public System.IAsyncResult Beginbinder_setTeamMembers(string accessToken, long binderId, string[] memberNames, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_setTeamMembers", new object[] {
                        accessToken,
                        binderId,
                        memberNames}, callback, asyncState);
        }
        
        public void Endbinder_setTeamMembers(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends a single bool alongside the binder id. Nothing is returned, so the new setting is
        /// not echoed back.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_setFunctionMembershipInherited(string accessToken, long binderId, bool inherit) {
            this.Invoke("binder_setFunctionMembershipInherited", new object[] {
                        accessToken,
                        binderId,
                        inherit});
        }
        
        public System.IAsyncResult Beginbinder_setFunctionMembershipInherited(string accessToken, long binderId, bool inherit, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_setFunctionMembershipInherited", new object[] {
                        accessToken,
                        binderId,
                        inherit}, callback, asyncState);
        }
        
        public void Endbinder_setFunctionMembershipInherited(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Takes the binder id and the user id, both longs; passing 0 sends a literal 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_setOwner(string accessToken, long binderId, long userId) {
            this.Invoke("binder_setOwner", new object[] {
                        accessToken,
                        binderId,
                        userId});
        }
        
        public System.IAsyncResult Beginbinder_setOwner(string accessToken, long binderId, long userId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_setOwner", new object[] {
                        accessToken,
                        binderId,
                        userId}, callback, asyncState);
        }
        
        public void Endbinder_setOwner(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Takes only the binder id and returns nothing. The blocking form waits for the service to
        /// finish, so the inherited Timeout bounds it.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_indexBinder(string accessToken, long binderId) {
            this.Invoke("binder_indexBinder", new object[] {
                        accessToken,
                        binderId});
        }
        
        public System.IAsyncResult Beginbinder_indexBinder(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_indexBinder", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public void Endbinder_indexBinder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Returns a long array from binder_indexTreeReturn. The cast is a reference cast, so a nil
        /// reply gives null, and an empty array is a separate, valid result.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_indexTreeReturn")]
        public long[] binder_indexTree(string accessToken, long binderId) {
            object[] results = this.Invoke("binder_indexTree", new object[] {
                        accessToken,
                        binderId});
            return ((long[])(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_indexTree(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_indexTree", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public long[] Endbinder_indexTree(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long[])(results[0]));
        }
        
        /// <summary>
        /// Returns a TeamMemberCollection whose principals field is a PrincipalBrief array. That
        /// field is null when the reply omits it.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_getTeamMembersReturn")]
        public TeamMemberCollection binder_getTeamMembers(string accessToken, long binderId) {
            object[] results = this.Invoke("binder_getTeamMembers", new object[] {
                        accessToken,
                        binderId});
            return ((TeamMemberCollection)(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_getTeamMembers(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_getTeamMembers", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public TeamMemberCollection Endbinder_getTeamMembers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((TeamMemberCollection)(results[0]));
        }
        
        /// <summary>
        /// Shares its shape with migration_addBinder, one Binder and a long back, but calls a
        /// different remote operation, so which method is used decides the service behaviour.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_addBinderReturn")]
        public long binder_addBinder(string accessToken, Binder binder) {
            object[] results = this.Invoke("binder_addBinder", new object[] {
                        accessToken,
                        binder});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_addBinder(string accessToken, Binder binder, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_addBinder", new object[] {
                        accessToken,
                        binder}, callback, asyncState);
        }
        
        public long Endbinder_addBinder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// The deleteMirroredSource bool is sent as given, and the service's reply is returned as a
        /// string array. A nil reply gives null.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_deleteBinderReturn")]
        public string[] binder_deleteBinder(string accessToken, long binderId, bool deleteMirroredSource) {
            object[] results = this.Invoke("binder_deleteBinder", new object[] {
                        accessToken,
                        binderId,
                        deleteMirroredSource});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_deleteBinder(string accessToken, long binderId, bool deleteMirroredSource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_deleteBinder", new object[] {
                        accessToken,
                        binderId,
                        deleteMirroredSource}, callback, asyncState);
        }
        
        public string[] Endbinder_deleteBinder(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Sends an array of FunctionMembership, a type also registered by SoapInclude on the
        /// class. Since it declares no fields, each item is written as an empty element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void binder_setFunctionMembership(string accessToken, long binderId, FunctionMembership[] functionMemberships) {
            this.Invoke("binder_setFunctionMembership", new object[] {
                        accessToken,
                        binderId,
                        functionMemberships});
        }
        
        public System.IAsyncResult Beginbinder_setFunctionMembership(string accessToken, long binderId, FunctionMembership[] functionMemberships, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_setFunctionMembership", new object[] {
                        accessToken,
                        binderId,
                        functionMemberships}, callback, asyncState);
        }
        
        public void Endbinder_setFunctionMembership(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Returns a FolderCollection whose folders array holds FolderBrief items, each with two
        /// Timestamp objects. Missing parts stay null.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("binder_getFoldersReturn")]
        public FolderCollection binder_getFolders(string accessToken, long binderId) {
            object[] results = this.Invoke("binder_getFolders", new object[] {
                        accessToken,
                        binderId});
            return ((FolderCollection)(results[0]));
        }
        
        public System.IAsyncResult Beginbinder_getFolders(string accessToken, long binderId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("binder_getFolders", new object[] {
                        accessToken,
                        binderId}, callback, asyncState);
        }
        
        public FolderCollection Endbinder_getFolders(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((FolderCollection)(results[0]));
        }
        
        /// <summary>
        /// The calendar data is one string, passed through and escaped as text, together with
        /// folderId. The proxy sends nothing in calendar format itself.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void ical_uploadCalendarEntriesWithXML(string accessToken, long folderId, string iCalDataAsXML) {
            this.Invoke("ical_uploadCalendarEntriesWithXML", new object[] {
                        accessToken,
                        folderId,
                        iCalDataAsXML});
        }
        
        public System.IAsyncResult Beginical_uploadCalendarEntriesWithXML(string accessToken, long folderId, string iCalDataAsXML, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ical_uploadCalendarEntriesWithXML", new object[] {
                        accessToken,
                        folderId,
                        iCalDataAsXML}, callback, asyncState);
        }
        
        public void Endical_uploadCalendarEntriesWithXML(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends only a user id and returns nothing. Success is known only by the absence of a
        /// fault.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void ldap_syncUser(string accessToken, long userId) {
            this.Invoke("ldap_syncUser", new object[] {
                        accessToken,
                        userId});
        }
        
        public System.IAsyncResult Beginldap_syncUser(string accessToken, long userId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ldap_syncUser", new object[] {
                        accessToken,
                        userId}, callback, asyncState);
        }
        
        public void Endldap_syncUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Takes only the token. As with other long-running blocking calls, the inherited Timeout
        /// applies, and the Begin/End pair keeps the caller's thread free.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void ldap_syncAll(string accessToken) {
            this.Invoke("ldap_syncAll", new object[] {
                        accessToken});
        }
        
        public System.IAsyncResult Beginldap_syncAll(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ldap_syncAll", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        public void Endldap_syncAll(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Returns a count as a long, which is unboxed from results[0] and so must be present in
        /// the reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("license_getExternalUsersReturn")]
        public long license_getExternalUsers(string accessToken) {
            object[] results = this.Invoke("license_getExternalUsers", new object[] {
                        accessToken});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginlicense_getExternalUsers(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("license_getExternalUsers", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        public long Endlicense_getExternalUsers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Another count from a single-token request, read the same way as license_getExternalUsers
        /// from its own named return element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("license_getRegisteredUsersReturn")]
        public long license_getRegisteredUsers(string accessToken) {
            object[] results = this.Invoke("license_getRegisteredUsers", new object[] {
                        accessToken});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginlicense_getRegisteredUsers(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("license_getRegisteredUsers", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        public long Endlicense_getRegisteredUsers(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Takes only the token and returns nothing; the result of the operation is not visible
        /// through this proxy.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void license_updateLicense(string accessToken) {
            this.Invoke("license_updateLicense", new object[] {
                        accessToken});
        }
        
        public System.IAsyncResult Beginlicense_updateLicense(string accessToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("license_updateLicense", new object[] {
                        accessToken}, callback, asyncState);
        }
        
        public void Endlicense_updateLicense(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends both userId and username together with groupId. The proxy includes both every
        /// time, so when a caller knows only one of them the other must still be supplied, for
        /// example as 0 or null.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void profile_addUserToGroup(string accessToken, long userId, string username, long groupId) {
            this.Invoke("profile_addUserToGroup", new object[] {
                        accessToken,
                        userId,
                        username,
                        groupId});
        }
        
        public System.IAsyncResult Beginprofile_addUserToGroup(string accessToken, long userId, string username, long groupId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_addUserToGroup", new object[] {
                        accessToken,
                        userId,
                        username,
                        groupId}, callback, asyncState);
        }
        
        public void Endprofile_addUserToGroup(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// The principal is named by a binder id and a principal id. Nothing is returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void profile_deletePrincipal(string accessToken, long binderId, long principalId) {
            this.Invoke("profile_deletePrincipal", new object[] {
                        accessToken,
                        binderId,
                        principalId});
        }
        
        public System.IAsyncResult Beginprofile_deletePrincipal(string accessToken, long binderId, long principalId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_deletePrincipal", new object[] {
                        accessToken,
                        binderId,
                        principalId}, callback, asyncState);
        }
        
        public void Endprofile_deletePrincipal(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends a user id and returns the long from profile_addUserWorkspaceReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("profile_addUserWorkspaceReturn")]
        public long profile_addUserWorkspace(string accessToken, long userId) {
            object[] results = this.Invoke("profile_addUserWorkspace", new object[] {
                        accessToken,
                        userId});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginprofile_addUserWorkspace(string accessToken, long userId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_addUserWorkspace", new object[] {
                        accessToken,
                        userId}, callback, asyncState);
        }
        
        public long Endprofile_addUserWorkspace(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// firstRecord and maxRecords are ints sent unchanged. For example, 0 and 50 go out as
        /// those values, and the next page would be requested as 50 and 50 by the caller. The
        /// result is a PrincipalCollection of PrincipalBrief entries.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("profile_getPrincipalsReturn")]
        public PrincipalCollection profile_getPrincipals(string accessToken, int firstRecord, int maxRecords) {
            object[] results = this.Invoke("profile_getPrincipals", new object[] {
                        accessToken,
                        firstRecord,
                        maxRecords});
            return ((PrincipalCollection)(results[0]));
        }
        
        public System.IAsyncResult Beginprofile_getPrincipals(string accessToken, int firstRecord, int maxRecords, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_getPrincipals", new object[] {
                        accessToken,
                        firstRecord,
                        maxRecords}, callback, asyncState);
        }
        
        public PrincipalCollection Endprofile_getPrincipals(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PrincipalCollection)(results[0]));
        }
        
        /// <summary>
        /// Reads the reply into Group, which declares no fields. The returned object therefore
        /// keeps none of the group's data, only whether a non-nil element arrived.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("profile_getGroupReturn")]
        public Group profile_getGroup(string accessToken, long binderId, long groupId) {
            object[] results = this.Invoke("profile_getGroup", new object[] {
                        accessToken,
                        binderId,
                        groupId});
            return ((Group)(results[0]));
        }
        
        public System.IAsyncResult Beginprofile_getGroup(string accessToken, long binderId, long groupId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_getGroup", new object[] {
                        accessToken,
                        binderId,
                        groupId}, callback, asyncState);
        }
        
        public Group Endprofile_getGroup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Group)(results[0]));
        }
        
        /// <summary>
        /// Returns a User filled from reply elements named like its eight fields. Elements with
        /// other names are ignored, and unmatched fields keep 0 or null.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("profile_getUserReturn")]
        public User profile_getUser(string accessToken, long binderId, long userId) {
            object[] results = this.Invoke("profile_getUser", new object[] {
                        accessToken,
                        binderId,
                        userId});
            return ((User)(results[0]));
        }
        
        public System.IAsyncResult Beginprofile_getUser(string accessToken, long binderId, long userId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_getUser", new object[] {
                        accessToken,
                        binderId,
                        userId}, callback, asyncState);
        }
        
        public User Endprofile_getUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((User)(results[0]));
        }
        
        /// <summary>
        /// Sends a Group, which is written with no content because the class has no fields, and
        /// returns a long.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("profile_addGroupReturn")]
        public long profile_addGroup(string accessToken, Group group) {
            object[] results = this.Invoke("profile_addGroup", new object[] {
                        accessToken,
                        group});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginprofile_addGroup(string accessToken, Group group, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_addGroup", new object[] {
                        accessToken,
                        group}, callback, asyncState);
        }
        
        public long Endprofile_addGroup(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Writes all eight User fields. id and parentBinderId go out as 0 when unset, and null
        /// strings go out as nil. It returns a long.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("profile_addUserReturn")]
        public long profile_addUser(string accessToken, User user) {
            object[] results = this.Invoke("profile_addUser", new object[] {
                        accessToken,
                        user});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginprofile_addUser(string accessToken, User user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_addUser", new object[] {
                        accessToken,
                        user}, callback, asyncState);
        }
        
        public long Endprofile_addUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// Sends the Group as an empty encoded element, as in profile_addGroup, and returns
        /// nothing.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void profile_modifyGroup(string accessToken, Group group) {
            this.Invoke("profile_modifyGroup", new object[] {
                        accessToken,
                        group});
        }
        
        public System.IAsyncResult Beginprofile_modifyGroup(string accessToken, Group group, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_modifyGroup", new object[] {
                        accessToken,
                        group}, callback, asyncState);
        }
        
        public void Endprofile_modifyGroup(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Sends the whole User as it stands, so every field, including unset ones, reaches the
        /// service. Nothing is returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void profile_modifyUser(string accessToken, User user) {
            this.Invoke("profile_modifyUser", new object[] {
                        accessToken,
                        user});
        }
        
        public System.IAsyncResult Beginprofile_modifyUser(string accessToken, User user, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("profile_modifyUser", new object[] {
                        accessToken,
                        user}, callback, asyncState);
        }
        
        public void Endprofile_modifyUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// The three zone strings are sent verbatim, and the proxy does not validate the virtual
        /// host or the mail domain. It returns the long from zone_addZoneReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        [return: System.Xml.Serialization.SoapElementAttribute("zone_addZoneReturn")]
        public long zone_addZone(string accessToken, string zoneName, string virtualHost, string mailDomain) {
            object[] results = this.Invoke("zone_addZone", new object[] {
                        accessToken,
                        zoneName,
                        virtualHost,
                        mailDomain});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult Beginzone_addZone(string accessToken, string zoneName, string virtualHost, string mailDomain, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("zone_addZone", new object[] {
                        accessToken,
                        zoneName,
                        virtualHost,
                        mailDomain}, callback, asyncState);
        }
        
        public long Endzone_addZone(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        /// <summary>
        /// The same four arguments as zone_addZone, but nothing is returned. The zone is named by
        /// zoneName rather than by the long that zone_addZone returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void zone_modifyZone(string accessToken, string zoneName, string virtualHost, string mailDomain) {
            this.Invoke("zone_modifyZone", new object[] {
                        accessToken,
                        zoneName,
                        virtualHost,
                        mailDomain});
        }
        
        public System.IAsyncResult Beginzone_modifyZone(string accessToken, string zoneName, string virtualHost, string mailDomain, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("zone_modifyZone", new object[] {
                        accessToken,
                        zoneName,
                        virtualHost,
                        mailDomain}, callback, asyncState);
        }
        
        public void Endzone_modifyZone(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Identifies the zone only by its name string, so the name must match exactly as the
        /// service stores it.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://ws.remoting.team.sitescape.com", ResponseNamespace="http://ws.remoting.team.sitescape.com")]
        public void zone_deleteZone(string accessToken, string zoneName) {
            this.Invoke("zone_deleteZone", new object[] {
                        accessToken,
                        zoneName});
        }
        
        public System.IAsyncResult Beginzone_deleteZone(string accessToken, string zoneName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("zone_deleteZone", new object[] {
                        accessToken,
                        zoneName}, callback, asyncState);
        }
        
        public void Endzone_deleteZone(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
    
    // The model classes of the Teaming web service, SOAP-encoded
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Timestamp {
        /// <summary>
        /// A value type, so it is always written. An unset Timestamp sends DateTime.MinValue rather
        /// than omitting the date.
        /// </summary>
        public System.DateTime date;
        /// <summary>
        /// A free string that may be null when the reply has no matching element.
        /// </summary>
        public string principal;
    }
    
    /// <summary>
    /// Both fields are value types. A reply that omits them leaves 0 and 0, which reads the same as
    /// an item that has no ratings.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class AverageRating {
        public double averageRating;
        public long ratingCount;
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Description {
        /// <summary>
        /// The only field of Description. A null text goes out as nil when a Description is sent
        /// within an entry or binder.
        /// </summary>
        public string text;
    }
    
    /// <summary>
    /// One team item inside TeamCollection.teams. creation is a nested Timestamp and may be null
    /// when the reply omits it.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class TeamBrief {
        public long id;
        public string title;
        public string permaLink;
        public Timestamp creation;
    }
    
    /// <summary>
    /// principalName and principalId come back alongside the teams array. The array element name in
    /// the reply must be teams for it to be filled.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class TeamCollection {
        public string principalName;
        public long principalId;
        public TeamBrief[] teams;
    }
    
    /// <summary>
    /// Shared by two collections. PrincipalCollection holds these items in a field named entries
    /// and TeamMemberCollection in one named principals, so each reply's element name decides which
    /// field is filled.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class PrincipalBrief {
        public long id;
        public long binderId;
        public string name;
        public string emailAddress;
    }
    
    /// <summary>
    /// Returned by profile_getPrincipals. entries stays null when the reply has no such element.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class PrincipalCollection {
        public PrincipalBrief[] entries;
    }
    
    /// <summary>
    /// Returned by binder_getTeamMembers. It differs from PrincipalCollection only in its field
    /// name.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class TeamMemberCollection {
        public PrincipalBrief[] principals;
    }
    
    /// <summary>
    /// Used both ways, read by profile_getUser and written by profile_addUser and
    /// profile_modifyUser. A field name change would therefore affect both requests and replies.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class User {
        public long id;
        public long parentBinderId;
        public string name;
        public string firstName;
        public string middleName;
        public string lastName;
        public string phone;
        public string emailAddress;
    }
    
    /// <summary>
    /// The summary type in FolderCollection. It carries creation and modification Timestamps,
    /// either of which may be null.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class FolderBrief {
        public long id;
        public string title;
        public string permaLink;
        public Timestamp creation;
        public Timestamp modification;
    }
    
    /// <summary>
    /// Returned by binder_getFolders. folders is null or empty when the binder yields no folders.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class FolderCollection {
        public FolderBrief[] folders;
    }
    
    /// <summary>
    /// The summary type in FolderEntryCollection. It carries definitionId and binderId, which the
    /// full FolderEntry does not have, but no description.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class FolderEntryBrief {
        public long id;
        public long binderId;
        public string definitionId;
        public string title;
        public string href;
        public Timestamp creation;
        public Timestamp modification;
        public AverageRating averageRating;
    }
    
    /// <summary>
    /// Returned by folder_getEntries. The array field must be named entries to match the reply.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class FolderEntryCollection {
        public FolderEntryBrief[] entries;
    }
    
    /// <summary>
    /// Sent by folder_addEntry, folder_addReply, folder_modifyEntry and migration_addFolderEntry,
    /// and read by folder_getEntry. id and parentBinderId are value types, so they are always
    /// written.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class FolderEntry {
        public long id;
        public long parentBinderId;
        public string title;
        public string href;
        public Timestamp creation;
        public Timestamp modification;
        public AverageRating averageRating;
        public Description description;
    }
    
    /// <summary>
    /// Declares no id field. Calls that create a binder return its id separately, and
    /// binder_getBinder's reply cannot carry one in this object.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Binder {
        public long parentBinderId;
        public string title;
        public Timestamp creation;
        public Timestamp modification;
        public Description description;
    }
    
    // Types that only appear in signatures
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Subscription {
    }
    
    /// <summary>
    /// Declares no fields. A Group sent by profile_addGroup or profile_modifyGroup is written
    /// empty, and one read by profile_getGroup keeps no values from the reply.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Group {
    }
    
    /// <summary>
    /// Appears as an array parameter of binder_setFunctionMembership and is also registered by
    /// SoapInclude. Each item is written with no content.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class FunctionMembership {
    }
    
    /// <summary>
    /// The return type of template_getTemplates. With no fields, it keeps none of the templates the
    /// reply lists.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class TemplateCollection {
    }
    
    /// <summary>
    /// The return type of definition_getDefinitions. Like TemplateCollection, it holds no reply
    /// data.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class DefinitionCollection {
    }
    
    /// <summary>
    /// Registered with the proxy's serializer through SoapInclude. It declares no fields, so an
    /// instance read from a reply keeps none of its child elements.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Principal {
    }
    
    /// <summary>
    /// Known to the serializer through the SoapInclude list on the proxy class. It has no members
    /// to fill.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Workflow {
    }
    
    /// <summary>
    /// Listed in SoapInclude so the serializer can map the type, but it carries no fields of its
    /// own.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class TemplateBrief {
    }
    
    /// <summary>
    /// Registered through SoapInclude. Any data under an element of this type is read into an
    /// object with no fields.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class SubscriptionStyle {
    }
    
    /// <summary>
    /// Also listed among the SoapInclude types. Like its neighbours, it has no fields, so instances
    /// carry no values.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Field {
    }
    
    /// <summary>
    /// A SoapInclude-registered type with no fields. The serializer can name it but stores nothing
    /// from it.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Entry {
    }
    
    /// <summary>
    /// Included in the proxy's SoapInclude list. It has no fields to receive reply values.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class DefinitionBrief {
    }
    
    /// <summary>
    /// Registered through SoapInclude and fieldless, so reading or writing it moves no data.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class DefinableEntity {
    }
    
    /// <summary>
    /// In the SoapInclude list on the proxy. Its body is empty, so encoded instances carry nothing.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class BinderBrief {
    }
    
    /// <summary>
    /// The last SoapInclude-registered type. Like the others here, it declares no fields, so it
    /// holds no attachment data.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://model.ws.remoting.team.sitescape.com")]
    public class Attachment {
    }
}
