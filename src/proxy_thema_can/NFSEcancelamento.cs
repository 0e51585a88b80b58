using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace proxy_thema_can
{
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	[WebServiceBinding(Name = "NFSEcancelamentoSoap11Binding", Namespace = "http://server.nfse.thema.inf.br")]
	[System.CodeDom.Compiler.GeneratedCode("SharpDevelop", "4.1.0.8000-736b5b66")]
	public class NFSEcancelamento : SoapHttpClientProtocol
	{
		public NFSEcancelamento()
		{
			this.Url = "http://nfsehml.lajeado.rs.gov.br/thema-nfse/services/NFSEcancelamento.NFSEcancelamentoHttpSoap11Endpoint/";
		}
		
		[SoapDocumentMethod("urn:cancelarNfse", RequestNamespace = "http://server.nfse.thema.inf.br", ResponseNamespace = "http://server.nfse.thema.inf.br", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement("return", IsNullable = true)]
		public string cancelarNfse([XmlElement(IsNullable = true)] string xml)
		{
			object[] resultados = this.Invoke("cancelarNfse", new object[] { xml });
			return (string)resultados[0];
		}
		
		public IAsyncResult BegincancelarNfse(string xml, AsyncCallback callback, object asyncState)
		{
			return this.BeginInvoke("cancelarNfse", new object[] { xml }, callback, asyncState);
		}
		
		public string EndcancelarNfse(IAsyncResult asyncResult)
		{
			object[] resultados = this.EndInvoke(asyncResult);
			return (string)resultados[0];
		}
	}
}
