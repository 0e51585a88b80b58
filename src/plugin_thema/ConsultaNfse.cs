using proxy_thema_con;
using nfse_thema;

namespace plugin_thema
{
	/// <summary>
	/// Holds the request and reply objects for each query kind; limpaDados recreates them all and
	/// drops the certificate.
	/// </summary>
	public class ConsultaNfse
	{
		public ConsultaNfse ()
		{
			
			limpaDados();
			
		}
		
		public void limpaDados()
		{
			_certificado = null;;
			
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
		private nfse_thema.CompNfse _obterNfseRpsReposta;
		
		private nfse_thema.ConsultarLoteRpsEnvio _protEnvLoteEnvio;
		
		private nfse_thema.ConsultarLoteRpsRespostaLoteRps _protEnvLoteReposta;
		
		private nfse_thema.SituacaoLoteRps _protEnvLoteReposta_SituacaoLoteRps;
		private nfse_thema.ConsultarSituacaoLoteRpsEnvio _xmlEnviosituacaoLote;
		
		private nfse_thema.ConsultarSituacaoLoteRpsResposta _xmlProtEnvLote;
		
		/// <summary>
		/// Serializes only _obterNFSeEnvio and puts what follows the declaration and the serializer's
		/// own root start tag behind a hand-written consultarNfseEnvio start tag. Reparsing makes a
		/// malformed result throw here, not at the service.
		/// </summary>
		private System.Xml.XmlDocument xmlConsultaNfse()
		{
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarNfseEnvio), "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd");
            var TX = new System.IO.StringWriter();
            serializer.Serialize(TX, this._obterNFSeEnvio);
            TX.Flush();
            
            var xmlTX = "<consultarNfseEnvio xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + (TX.ToString()).Substring(TX.ToString().IndexOf('>', TX.ToString().IndexOf("?>") + 2) + 1);
            
         	var doc = new System.Xml.XmlDocument();
			doc.LoadXml(xmlTX);
			
			return doc;
		}
		
		/// <summary>
		/// Every xmlEnvio* method below returns this same document, built from _obterNFSeEnvio.
		/// </summary>
		public string xmlEnvioPorIdentNfse()
		{
			var xml = xmlConsultaNfse();
			return xml.InnerXml;
		}
		
		public string xmlEnvioPorNumNfse()
		{
			var xml = xmlConsultaNfse();
			return xml.InnerXml;
		}
		
		public string xmlEnvioPorRangeNfse()
		{
			var xml = xmlConsultaNfse();
			return xml.InnerXml;
		}
		
		public string xmlEnvioPorNumRps()
		{
			var xml = xmlConsultaNfse();
			return xml.InnerXml;
		}
		
		public string xmlEnvioSitNota()
		{
			var xml = xmlConsultaNfse();
			return xml.InnerXml;
		}
		
		public string xmlEnvioLoteNotas()
		{
			var xml = xmlConsultaNfse();
			return xml.InnerXml;
		}
		
	}
}
