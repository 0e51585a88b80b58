using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace proxy_thema_con
{
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	[WebServiceBinding(Name = "NFSEconsultaSoap11Binding", Namespace = "http://server.nfse.thema.inf.br")]
	[System.CodeDom.Compiler.GeneratedCode("SharpDevelop", "4.1.0.8000-736b5b66")]
	public class NFSEconsulta : SoapHttpClientProtocol
	{
		public NFSEconsulta()
		{
			this.Url = "http://nfse.lajeado.rs.gov.br/thema-nfse/services/NFSEconsulta.NFSEconsultaHttpSoap11Endpoint/";
		}
		
		[SoapDocumentMethod("urn:consultarLoteRps", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string consultarLoteRps([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("consultarLoteRps", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginconsultarLoteRps(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("consultarLoteRps", new object[] { xml }, callback, asyncState);
		}
		
		public string EndconsultarLoteRps(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
		
		[SoapDocumentMethod("urn:consultarNfsePorRps", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string consultarNfsePorRps([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("consultarNfsePorRps", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginconsultarNfsePorRps(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("consultarNfsePorRps", new object[] { xml }, callback, asyncState);
		}
		
		public string EndconsultarNfsePorRps(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
		
		[SoapDocumentMethod("urn:consultarSituacaoLoteRps", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string consultarSituacaoLoteRps([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("consultarSituacaoLoteRps", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginconsultarSituacaoLoteRps(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("consultarSituacaoLoteRps", new object[] { xml }, callback, asyncState);
		}
		
		public string EndconsultarSituacaoLoteRps(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
		
		[SoapDocumentMethod("urn:consultarNfse", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string consultarNfse([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("consultarNfse", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BeginconsultarNfse(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("consultarNfse", new object[] { xml }, callback, asyncState);
		}
		
		public string EndconsultarNfse(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
	}
}
