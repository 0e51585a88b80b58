/*
 * Holds request objects for the NFS-e query operations and turns each into the XML string the
 * query service expects. limpaDados, run by the constructor, replaces every request and reply
 * field with a new empty object and clears the certificate. Each xmlEnvio method passes one
 * request object and its root name to xmlConsultaNfse. That method serializes the object under the
 * ABRASF namespace and rewraps it, and the result is returned as InnerXml, without a declaration.
 */
using proxy_thema_con;
using nfse_thema;

namespace plugin_thema
{
	public class ConsultaNfse
	{
		public ConsultaNfse ()
		{
			
			limpaDados();
			
		}
		
		/// <summary>
		/// A request set through its property is lost on the next limpaDados call.
		/// </summary>
		public void limpaDados()
		{
			_certificado = null;
			
			_obterNFSeEnvio = new ConsultarNfseEnvio();
			_obterNfseReposta = new CompNfse();
			
			_obterNFSeRpsEnvio = new ConsultarNfseRpsEnvio();
			_obterNfseRpsReposta = new CompNfse();
			
			_protEnvLoteEnvio = new ConsultarLoteRpsEnvio();
			_protEnvLoteReposta = new nfse_thema.ConsultarLoteRpsRespostaLoteRps();
			
			_xmlEnviosituacaoLote = new ConsultarSituacaoLoteRpsEnvio();
			_xmlProtEnvLote = new ConsultarSituacaoLoteRpsResposta();
		}
		
		private System.Security.Cryptography.X509Certificates.X509Certificate2 _certificado;
		private proxy_thema_con.NFSEconsulta _proxy;
		
		private nfse_thema.ConsultarNfseEnvio _obterNFSeEnvio;
		public nfse_thema.ConsultarNfseEnvio obterNFSeEnvio{ get { return this._obterNFSeEnvio; } set { this._obterNFSeEnvio = value;} }
		private nfse_thema.CompNfse _obterNfseReposta;
		
		private nfse_thema.ConsultarNfseRpsEnvio _obterNFSeRpsEnvio;
		public nfse_thema.ConsultarNfseRpsEnvio obterNFSeRpsEnvio{ get { return this._obterNFSeRpsEnvio; } set { this._obterNFSeRpsEnvio = value;} }
		private nfse_thema.CompNfse _obterNfseRpsReposta;
		
		private nfse_thema.ConsultarLoteRpsEnvio _protEnvLoteEnvio;
		public nfse_thema.ConsultarLoteRpsEnvio protEnvLoteEnvio{ get { return this._protEnvLoteEnvio; } set { this._protEnvLoteEnvio = value;} }
		
		private nfse_thema.ConsultarLoteRpsRespostaLoteRps _protEnvLoteReposta;
		
		private nfse_thema.SituacaoLoteRps _protEnvLoteReposta_SituacaoLoteRps;
		private nfse_thema.ConsultarSituacaoLoteRpsEnvio _xmlEnviosituacaoLote;
		public nfse_thema.ConsultarSituacaoLoteRpsEnvio xmlEnviosituacaoLote{ get { return this._xmlEnviosituacaoLote; } set { this._xmlEnviosituacaoLote = value;} }
		
		private nfse_thema.ConsultarSituacaoLoteRpsResposta _xmlProtEnvLote;
		
		/// <summary>
		/// Serializes the request object and puts what follows the declaration and the serializer's
		/// own root start tag behind a hand-written start tag named raiz, which must be the type's
		/// XmlRoot name. Reparsing makes a malformed result throw here, not at the service.
		/// </summary>
		private System.Xml.XmlDocument xmlConsultaNfse(object envio, string raiz)
		{
			// With ABRASF as the default namespace, child elements are written unprefixed and
			// inherit the xmlns declared on the new root.
			var serializer = new System.Xml.Serialization.XmlSerializer(envio.GetType(), "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd");
            var TX = new System.IO.StringWriter();
            serializer.Serialize(TX, envio);
            TX.Flush();
            
            // Take "<?xml version="1.0" encoding="utf-16"?><ConsultarNfseEnvio
            // xmlns:xsi=...><Prestador>...". The search for '>' starts after "?>" and stops at the
            // end of the root start tag. Everything from "<Prestador>" on, the serializer's end
            // tag included, follows the new start tag.
            var xmlTX = "<" + raiz + " xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + (TX.ToString()).Substring(TX.ToString().IndexOf('>', TX.ToString().IndexOf("?>") + 2) + 1);
            
         	var doc = new System.Xml.XmlDocument();
			doc.LoadXml(xmlTX);
			
			return doc;
		}
		
		/// <summary>
		/// The three NFS-e queries are built from _obterNFSeEnvio; the RPS, lot situation and lot
		/// queries from their own request objects.
		/// </summary>
		public string xmlEnvioPorIdentNfse()
		{
			var xml = xmlConsultaNfse(this._obterNFSeEnvio, "consultarNfseEnvio");
			// The document was loaded from text with no declaration, so InnerXml is just the root
			// element's markup.
			return xml.InnerXml;
		}
		
		public string xmlEnvioPorNumNfse()
		{
			var xml = xmlConsultaNfse(this._obterNFSeEnvio, "consultarNfseEnvio");
			return xml.InnerXml;
		}
		
		public string xmlEnvioPorRangeNfse()
		{
			var xml = xmlConsultaNfse(this._obterNFSeEnvio, "consultarNfseEnvio");
			return xml.InnerXml;
		}
		
		public string xmlEnvioPorNumRps()
		{
			var xml = xmlConsultaNfse(this._obterNFSeRpsEnvio, "ConsultarNfseRpsEnvio");
			return xml.InnerXml;
		}
		
		public string xmlEnvioSitNota()
		{
			var xml = xmlConsultaNfse(this._xmlEnviosituacaoLote, "ConsultarSituacaoLoteRpsEnvio");
			return xml.InnerXml;
		}
		
		public string xmlEnvioLoteNotas()
		{
			var xml = xmlConsultaNfse(this._protEnvLoteEnvio, "ConsultarLoteRpsEnvio");
			return xml.InnerXml;
		}
		
	}
}
