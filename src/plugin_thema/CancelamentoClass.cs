/*
 * Builds, signs and sends an NFS-e cancellation request, then reads the service's reply back into
 * an object. Seguranca loads a certificate by CNPJ through nfsecomum, appends an enveloped
 * XML-DSig signature to a document, and strips the SOAP return wrapper from a reply.
 * CancelamentoNfse holds the request, the reply and a cached certificate. A caller fills
 * TCCancelarNfseEnvio and calls assinaXmlEnvio, so the Signature lands in Pedido. It then calls
 * enviarDocumentoNfse, which serializes through xmlEnvio and, unless only sending, deserializes
 * the reply into TCCancelarNfseRetorno. limpaDados resets all three fields.
 */
using System;

using proxy_thema_can;
using nfse_thema;

namespace plugin_thema
{
	
	public class Seguranca
	{
		public Seguranca ()
		{
		}
		
		/// <summary>
		/// The lookup is left to nfsecomum.Certificados; what comes back when no certificate
		/// matches the CNPJ depends on that class.
		/// </summary>
		static public System.Security.Cryptography.X509Certificates.X509Certificate2 obterCertificado(string cnpj)
        {
            nfsecomum.Certificados certificados = new nfsecomum.Certificados();
            
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificado = certificados.ObterCertificadoSEFAZCnpj(cnpj);
            
            return certificado;
        }
        
        /// <summary>
        /// Appends an enveloped XML-DSig signature as the last child of the document element, so
        /// xmldoc is changed in place. The document element must carry an "Id" attribute; without
        /// it GetNamedItem gives null and reading Value throws.
        /// </summary>
        static public void xmlConfiguraChaveSeguranca(
            System.Xml.XmlDocument xmldoc,
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificado)
        {
            // The prefix is added to the document's own NameTable.
            var nsmgr = new System.Xml.XmlNamespaceManager(xmldoc.NameTable);
            nsmgr.AddNamespace(xmldoc.NameTable.Add("def"), "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd");
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            
            // The reference is the Id value itself: Id="L1" gives the URI "#L1", which names that
            // element for any verifier.
            var idTag = xmldoc.DocumentElement.Attributes.GetNamedItem("Id").Value;
            // SignedXml is bound to xmldoc, so the "#Id" reference below is resolved against this
            // same document.
            var signedXml = new System.Security.Cryptography.Xml.SignedXml(xmldoc);
            // The certificate must carry its private key, because ComputeSignature needs a signing
            // key.
            signedXml.SigningKey = certificado.PrivateKey;
            signedXml.SignedInfo.CanonicalizationMethod = System.Security.Cryptography.Xml.SignedXml.XmlDsigCanonicalizationUrl;
            
            var reference = new System.Security.Cryptography.Xml.Reference("#" + idTag);
            // The enveloped transform leaves the Signature element out of the digest, so appending
            // it afterwards keeps the digest valid; C14N then runs on what remains.
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigC14NTransform(false));
            reference.DigestMethod = System.Security.Cryptography.Xml.SignedXml.XmlDsigSHA1Url;
            signedXml.AddReference(reference);
            
            var keyInfo = new System.Security.Cryptography.Xml.KeyInfo();
            // KeyInfo embeds the X509 certificate, so a verifier can check the signature without
            // getting the key elsewhere.
            keyInfo.AddClause(new System.Security.Cryptography.Xml.KeyInfoX509Data(certificado));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();
            
            var xmlDigitalSignature = signedXml.GetXml();
            // Callers such as assinaXmlEnvio read the signature back as DocumentElement.LastChild,
            // so it must stay the last child appended.
            xmldoc.DocumentElement.AppendChild(xmlDigitalSignature);
        }
        
        /// <summary>
        /// Loads a certificate for cnpj on every call; the certificate cached in CancelamentoNfse
        /// is not used here.
        /// </summary>
        static public void xmlConfiguraChaveSeguranca(System.Xml.XmlDocument xmldoc, string cnpj)
        {
            var certificado = obterCertificado(cnpj);
            
            xmlConfiguraChaveSeguranca(xmldoc, certificado);
        }
        
        /// <summary>
        /// The input must be well-formed XML or LoadXml throws. Without a return element the whole
        /// input comes back unchanged; otherwise only the first return element's text is used.
        /// </summary>
        static public char[] conteudoXmlRetorno(string xmlRetorno)
        {
            var doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlRetorno);

            var listaRetorno = doc.GetElementsByTagName("return");
            if (listaRetorno.Count == 0) {
                return xmlRetorno.ToCharArray();
            }
            
            // CDATA markers that survive as literal text are removed. Text before "<?xml" is
            // dropped only when the declaration is found past index 0; for "ab<?xml ..." the index
            // is 2 and two characters go.
            var conteudo = listaRetorno[0].InnerText.Replace("<![CDATA[", "").Replace("]]>", "");
            var indInicioXml = conteudo.IndexOf("<?xml");
            if (indInicioXml > 0)
                conteudo = conteudo.Remove(0, indInicioXml);
            return conteudo.ToCharArray();
        }
		
	}
	
	
	public class CancelamentoNfse
	{
		
		private nfse_thema.CancelarNfseEnvio _TCCancelarNfseEnvio;
		private nfse_thema.CancelarNfseRetorno _TCCancelarNfseRetorno;
		/// <summary>
		/// Filled by assinaXmlEnvio and replaced on every enviarDocumentoNfse; limpaDados sets it
		/// back to null.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Certificate2 _certificado;
		
		
		public CancelamentoNfse()
		{
			limpaDados();
		}
		
		public void limpaDados()
		{
			_TCCancelarNfseEnvio = new nfse_thema.CancelarNfseEnvio();
			_TCCancelarNfseRetorno = new nfse_thema.CancelarNfseRetorno();
			_certificado = null;
		}
		
		public nfse_thema.CancelarNfseEnvio TCCancelarNfseEnvio{
			set {
				_TCCancelarNfseEnvio = value;
			}
			get {
				return _TCCancelarNfseEnvio;
			}
		}
		
		public nfse_thema.CancelarNfseRetorno TCCancelarNfseRetorno{
			set {
				_TCCancelarNfseRetorno = value;
			}
			get {
				return _TCCancelarNfseRetorno;
			}
		}
		
		public bool processarXml(string xml)
		{
			// The parse is outside the try, so malformed text throws XmlException unwrapped.
			// Deserialization errors are rethrown as a new Exception carrying only the original
			// message, so a false result never comes back.
			var doc = nfseTextoParaXmlDoc(xml);
			try {
				var xmlConteudo = doc.OuterXml;
	            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_thema.CancelarNfseRetorno));
	            using (var reader = new System.IO.StringReader(xmlConteudo)) {
	                this.TCCancelarNfseRetorno = (CancelarNfseRetorno)serializer.Deserialize(reader);
	            }
	            
	            return true;
			}
			catch (System.Exception erro) {
				throw new System.Exception("erro na serialização: " + erro.Message);
			}
		}
		
		
		/// <summary>
		/// Shared parser for all three classes; with no resolver, no external DTD or entity is
		/// fetched, and malformed text throws.
		/// </summary>
		static public System.Xml.XmlDocument nfseTextoParaXmlDoc(string texto)
		{
			var doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(texto);
			
			return doc;
		}
		
		public string xmlEnvio()
		{
			// The ABRASF default namespace keeps child elements unprefixed, so they match the
			// xmlns written on the hand-made root below.
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_thema.CancelarNfseEnvio), "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd");
            System.IO.StringWriter TX = new System.IO.StringWriter();
            serializer.Serialize(TX, this.TCCancelarNfseEnvio);
            TX.Flush();
            
            // What follows the declaration and the serializer's own root start tag goes behind a
            // hand-written cancelarNfseEnvio start tag, and the serializer's end tag closes it.
            return "<cancelarNfseEnvio xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + (TX.ToString()).Substring(TX.ToString().IndexOf('>', TX.ToString().IndexOf("?>") + 2) + 1);
		}
		
		/// <summary>
		/// An empty cnpj falls back to the one in the request. The certificate is loaded once and
		/// reused until limpaDados clears it. The signature goes into the request's Pedido, so
		/// xmlEnvio and enviarDocumentoNfse carry it.
		/// </summary>
		public void assinaXmlEnvio(string cnpj = "")
		{
			if (string.IsNullOrEmpty(cnpj)) {
				cnpj = this.TCCancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Cnpj;
			}
			
			if (this._certificado == null)
				this._certificado = Seguranca.obterCertificado(cnpj);
			
			// The whole request is serialized and parsed, and the first InfPedidoCancelamento is
			// reparsed as its own document. That element becomes the DocumentElement whose Id the
			// signature references.
			var doc = nfseTextoParaXmlDoc(nfseTextoParaXmlDoc(this.xmlEnvio()).GetElementsByTagName("InfPedidoCancelamento")[0].OuterXml);
			// The copy declares xsi as the request's root does: C14N signs every namespace in scope.
			doc.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			Seguranca.xmlConfiguraChaveSeguranca(doc, this._certificado);
			// Only the appended Signature is kept; the signed copy of InfPedidoCancelamento is
			// discarded.
			this.TCCancelarNfseEnvio.Pedido.Signature = (System.Xml.XmlElement)doc.DocumentElement.LastChild;
		}
		
		/// <summary>
		/// The endpoint comes from the municipality code unless noUrl is given. On success the
		/// result is the client's StatusServico; otherwise it is the service's last HTTP status.
		/// </summary>
		public System.Net.HttpStatusCode enviarDocumentoNfse(string cnpjCertificado = "", bool apenaEnviar = true, string protocolo = "", string noUrl = "")
		{
			if (string.IsNullOrEmpty(cnpjCertificado)) {
				cnpjCertificado = this.TCCancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Cnpj;
			}
			
			proxy_thema_can.NFSEcancelamento proxy = new proxy_thema_can.NFSEcancelamento();
            proxy.Url = string.IsNullOrEmpty(noUrl) ? nfsecomum.NFSe.UrlService.getEnderecoWebService(this.TCCancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio, false, typeof(proxy_thema_can.NFSEcancelamento), "Cancelamento") : noUrl;
            
            if (cnpjCertificado != null)
                this._certificado = Seguranca.obterCertificado(cnpjCertificado);
            
            var cliente = nfsecomum.WebServices.NfseServiceCliente.Create(nfsecomum.WebServices.LayoutTagServico.cancelar, proxy, this._certificado);
			cliente.ApenasEnviar = apenaEnviar;
			string resultado = null;
			var xmlCancelar = new System.Xml.XmlDocument();
			// The message carries a signature only if assinaXmlEnvio ran before this call.
			xmlCancelar.LoadXml(this.xmlEnvio());
			if (cliente.Execute(ref xmlCancelar)) {
				var statusCancelamento = cliente.StatusServico;
				if (!apenaEnviar) {
					resultado = cliente.Resultado;
					
					var doc = nfseTextoParaXmlDoc(resultado);
					// The reply is parsed and its InnerXml passed on, which leaves out any XML
					// declaration before deserializing.
					this.processarXml(doc.InnerXml);
				}
				return statusCancelamento;
			}
			
			return cliente.Servico.LastStatusCode;
		}
		
		/// <summary>
		/// Null or empty input gives null; otherwise nfsecomum's XmlDsig helper selects the
		/// elements from nomeTag and pathXml.
		/// </summary>
		static public System.Xml.XmlNodeList pegarListaEnvio(char[] xmlEnviado, string nomeTag, string pathXml)
		{
			if (xmlEnviado == null || xmlEnviado.Length == 0)
				return null;
			
			var xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(new System.String(xmlEnviado));
			
			var xmlLista = nfsecomum.XML.Assinatura.XmlDsig.obterElementsSigned(xmlDoc, nomeTag, pathXml);
			
			return xmlLista;
		}
		
		public char[] pegarCharArrayXmlRetorno()
		{
			string xmlConvertido;
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_thema.CancelarNfseRetorno));
			System.IO.StringWriter TX = new System.IO.StringWriter();
			serializer.Serialize(TX, this.TCCancelarNfseRetorno);
            TX.Flush();

            // The XML declaration (39 characters) is dropped before the reply is returned.
            xmlConvertido = (TX.ToString()).Substring(39);
            return xmlConvertido.ToCharArray();
		}
		
		/// <summary>
		/// Unwraps the return payload, deserializes it into a new CancelamentoNfse and serializes
		/// it back without a declaration. An empty payload gives null, and deserialization errors
		/// come from processarXml.
		/// </summary>
		static public char[] pegarRespostaCancelamento(string resposta)
		{
			var xmlRetorno = Seguranca.conteudoXmlRetorno(resposta);
			if (xmlRetorno == null || xmlRetorno.Length == 0)
				return null;
			
			var cn = new CancelamentoNfse();
			cn.processarXml(new System.String(xmlRetorno));
			return cn.pegarCharArrayXmlRetorno();
		}
	}
}
