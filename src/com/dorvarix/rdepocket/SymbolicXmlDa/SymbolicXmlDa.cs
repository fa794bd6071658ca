/*
 * SOAP client for a symbol data-access web service with three operations. Read returns Items for a
 * list of symbol names, Write sends Items to the service, and Browse returns the service's
 * Descriptions list. Each operation has a blocking form and a Begin/End pair for asynchronous
 * calls, all passing the operation name to SoapHttpClientProtocol's Invoke, BeginInvoke or
 * EndInvoke. Items and Descriptions are the XML-serialized payload types in the service's
 * namespace.
 */
namespace com.dorvarix.rdepocket.SymbolicXmlDa
{
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;
	
	
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="SymbolicXmlDaSoap", Namespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/")]
	public class SymbolicXmlDa : System.Web.Services.Protocols.SoapHttpClientProtocol {
		/// <summary>
		/// Sets a fixed default endpoint; callers can assign Url afterwards to reach another
		/// device.
		/// </summary>
		public SymbolicXmlDa() {
			this.Url = "http://203.0.113.10/ws/SymbolicXmlDa";
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.zallanex-electric.com/ws/SymbolicXmlDa/Read", RequestNamespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/", ResponseNamespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public Items[] Read([System.Xml.Serialization.XmlArrayItemAttribute("Name", IsNullable=false)] string[] Symbol) {
			object[] results = this.Invoke("Read", new object[] {
						Symbol});
			return ((Items[])(results[0]));
		}

		/// <summary>
		/// Pass the IAsyncResult to EndRead to get the same Items[] the blocking Read returns;
		/// errors from the call surface there.
		/// </summary>
		public System.IAsyncResult BeginRead(string[] Symbol, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("Read", new object[] {
						Symbol}, callback, asyncState);
		}
		
		public Items[] EndRead(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((Items[])(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.zallanex-electric.com/ws/SymbolicXmlDa/Write", RequestNamespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/", ResponseNamespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void Write([System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)] Items[] ItemList) {
			this.Invoke("Write", new object[] {
						ItemList});
		}
		
		public System.IAsyncResult BeginWrite(Items[] ItemList, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("Write", new object[] {
						ItemList}, callback, asyncState);
		}
		
		public void EndWrite(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.zallanex-electric.com/ws/SymbolicXmlDa/Browse", RequestNamespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/", ResponseNamespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
		public Descriptions[] Browse() {
			object[] results = this.Invoke("Browse", new object[0]);
			return ((Descriptions[])(results[0]));
		}
		
		public System.IAsyncResult BeginBrowse(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("Browse", new object[0], callback, asyncState);
		}
		
		public Descriptions[] EndBrowse(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((Descriptions[])(results[0]));
		}
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/")]
	public class Items {
		
		public string Name;
		
		public string SymbolType;
		
		public int IntValue;
	}
	
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zallanex-electric.com/ws/SymbolicXmlDa/")]
	public class Descriptions {
		
		public string Name;
		
		public string Address;
		
		public string SymbolType;
	}
}
