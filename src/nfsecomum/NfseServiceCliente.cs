using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace nfsecomum.WebServices
{
	public enum LayoutTagServico
	{
		enviar,
		cancelar,
	}
	
	public class ServicoNfse
	{
		public HttpStatusCode LastStatusCode;
	}
	
	/// <summary>
	/// Posts a SOAP envelope to the proxy's address, keeps the HTTP status and, unless ApenasEnviar,
	/// the municipality's XML from the reply's "return" element.
	/// </summary>
	public class NfseServiceCliente
	{
		const string soapNs = "http://schemas.xmlsoap.org/soap/envelope/";
		
		private SoapHttpClientProtocol _proxy;
		private X509Certificate2 _certificado;
		
		public ServicoNfse Servico = new ServicoNfse();
		public string NomeMetodoEnvio;
		public bool ApenasEnviar;
		public string Resultado;
		public HttpStatusCode StatusServico { get { return this.Servico.LastStatusCode; } }
		
		static public NfseServiceCliente Create(LayoutTagServico layout, SoapHttpClientProtocol proxy, X509Certificate2 certificado)
		{
			var cliente = new NfseServiceCliente();
			cliente._proxy = proxy;
			cliente._certificado = certificado;
			cliente.NomeMetodoEnvio = layout == LayoutTagServico.enviar ? "recepcionarLoteRps" : "cancelarNfse";
			return cliente;
		}
		
		/// <summary>
		/// A document that is not a SOAP envelope yet goes as CDATA in the method element, and xml
		/// is left holding the envelope that was sent. Returns whether the status is 200.
		/// </summary>
		public bool Execute(ref XmlDocument xml)
		{
			if (xml.DocumentElement.NamespaceURI != soapNs) {
				var binding = (WebServiceBindingAttribute)System.Attribute.GetCustomAttribute(_proxy.GetType(), typeof(WebServiceBindingAttribute));
				var envelope = new XmlDocument();
				envelope.LoadXml("<soapenv:Envelope xmlns:soapenv=\"" + soapNs + "\"><soapenv:Header/><soapenv:Body/></soapenv:Envelope>");
				var metodo = envelope.CreateElement("ser", this.NomeMetodoEnvio, binding.Namespace);
				metodo.AppendChild(envelope.CreateCDataSection(xml.OuterXml));
				envelope.DocumentElement.LastChild.AppendChild(metodo);
				xml = envelope;
			}
			
			var pedido = (HttpWebRequest)WebRequest.Create(_proxy.Url);
			pedido.Method = "POST";
			pedido.ContentType = "text/xml; charset=utf-8";
			pedido.Headers.Add("SOAPAction", "\"urn:" + this.NomeMetodoEnvio + "\"");
			if (_certificado != null)
				pedido.ClientCertificates.Add(_certificado);
			var corpo = System.Text.Encoding.UTF8.GetBytes(xml.OuterXml);
			using (var fluxo = pedido.GetRequestStream())
				fluxo.Write(corpo, 0, corpo.Length);
			
			HttpWebResponse resposta;
			try {
				resposta = (HttpWebResponse)pedido.GetResponse();
			}
			catch (WebException erro) {
				// An HTTP error status still carries a reply; no reply at all is rethrown.
				resposta = erro.Response as HttpWebResponse;
				if (resposta == null)
					throw;
			}
			
			using (resposta) {
				this.Servico.LastStatusCode = resposta.StatusCode;
				if (!this.ApenasEnviar) {
					string texto;
					using (var leitor = new StreamReader(resposta.GetResponseStream()))
						texto = leitor.ReadToEnd();
					var doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(texto);
					var retorno = doc.GetElementsByTagName("return");
					this.Resultado = retorno.Count > 0 ? retorno[0].InnerText : texto;
				}
			}
			return this.Servico.LastStatusCode == HttpStatusCode.OK;
		}
	}
}
