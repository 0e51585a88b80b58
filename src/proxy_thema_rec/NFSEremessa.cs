using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace proxy_thema_rec
{
	[DesignerCategory("code")]
	[WebServiceBinding(Name = "NFSEremessaSoap11Binding", Namespace = "http://server.nfse.thema.inf.br")]
	[DebuggerStepThrough]
	[System.CodeDom.Compiler.GeneratedCode("SharpDevelop", "4.1.0.8000-736b5b66")]
	public class NFSEremessa : SoapHttpClientProtocol
	{
		public NFSEremessa()
		{
			this.Url = "http://nfse.lajeado.rs.gov.br/thema-nfse/services/NFSEremessa.NFSEremessaHttpSoap11Endpoint/";
		}
		
		[SoapDocumentMethod("urn:recepcionarLoteRps", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string recepcionarLoteRps([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("recepcionarLoteRps", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginrecepcionarLoteRps(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("recepcionarLoteRps", new object[] { xml }, callback, asyncState);
		}
		
		public string EndrecepcionarLoteRps(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
		
		[SoapDocumentMethod("urn:recepcionarLoteRpsDocumento", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string recepcionarLoteRpsDocumento([XmlElement(IsNullable = true)] string xml, long numeroDocumento, [XmlIgnore] bool numeroDocumentoSpecified)
		{
			object[] resultados = this.Invoke("recepcionarLoteRpsDocumento", new object[] { xml, numeroDocumento, numeroDocumentoSpecified });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginrecepcionarLoteRpsDocumento(string xml, long numeroDocumento, bool numeroDocumentoSpecified, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("recepcionarLoteRpsDocumento", new object[] { xml, numeroDocumento, numeroDocumentoSpecified }, callback, asyncState);
		}
		
		public string EndrecepcionarLoteRpsDocumento(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
		
		[SoapDocumentMethod("urn:recepcionarLoteRpsLimitado", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string recepcionarLoteRpsLimitado([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("recepcionarLoteRpsLimitado", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginrecepcionarLoteRpsLimitado(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("recepcionarLoteRpsLimitado", new object[] { xml }, callback, asyncState);
		}
		
		public string EndrecepcionarLoteRpsLimitado(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
	}
}
