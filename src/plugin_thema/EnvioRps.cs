/*
 * Serializes a LoteRps into an EnviarLoteRpsEnvio message, signs XML with a certificate found by
 * CNPJ, and sends the lot to the reception service inside a hand-built SOAP envelope. limpaDados,
 * run by the constructor, resets the lot, the asynchronous reply, the certificate, the module URL,
 * the key and the error flag; the synchronous reply is set only by ProcessarXml. ProcessarXml
 * reads the reply in up to three forms. If none fits, it moves ListaMensagemRetorno entries into
 * comum.listaRetornoMsg and sets temErroMunicipio.
 */
using System;
using proxy_thema_rec;
using nfse_thema;

namespace plugin_thema
{
	public class EnvioRps
	{
		public EnvioRps ()
		{
			limpaDados();
		}
		
		public void limpaDados()
		{
			_lrps = new nfse_thema.LoteRps();
			rpsRetorno = new nfse_thema.EnviarLoteRpsResposta();
			_certificado = null;
			_moduloUrl = "";
			_temErroMunicipio = false;
			
			chave_nfse = "";
		}
		
		private nfse_thema.LoteRps _lrps; 
		public nfse_thema.LoteRps lrps{ get { return this._lrps; } set { this._lrps = value;} }
		private nfse_thema.EnviarLoteRpsResposta rpsRetorno; 
		public nfse_thema.EnviarLoteRpsResposta RetornolrpsRetorno{ get { return this.rpsRetorno; } }
		private nfse_thema.EnviarLoteRpsSincronoResposta rpsRetornoSincrono;
		public nfse_thema.EnviarLoteRpsSincronoResposta RetornolrpsRetornoSincrono{ get { return this.rpsRetornoSincrono; } }
		
		private System.Security.Cryptography.X509Certificates.X509Certificate2 _certificado;
		private string _moduloUrl;
		
		public string chave_nfse;
		
		/// <summary>
		/// Set only by ProcessarXml, once every deserialization attempt has failed.
		/// </summary>
		bool _temErroMunicipio = false;
		public bool temErroMunicipio { get { return this._temErroMunicipio; }
		}
		
		public string xmlEnvioLoteNotas()
		{
			System.Xml.Serialization.XmlSerializer _LoteRpsSerializer = new System.Xml.Serialization.XmlSerializer(typeof(LoteRps), "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd");
			System.IO.StringWriter TX = new System.IO.StringWriter();
            _LoteRpsSerializer.Serialize(TX, this.lrps);
            TX.Flush();
            
            // Only the XML declaration is cut; the serialized LoteRps goes inside a hand-written
            // EnviarLoteRpsEnvio element.
            return "<EnviarLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" + (TX.ToString()).Substring(TX.ToString().IndexOf("?>") + 2) + "</EnviarLoteRpsEnvio>";
		}
		
		/// <summary>
		/// Returns the XML with the signature appended to its document element.
		/// </summary>
		public string assinaLoteRps(string xml, string cnpj = "")
		{
			// When nfform.confiSite.xmlmanualmente is set, the configured identificacao replaces
			// whatever cnpj was passed.
			if (nfform.confiSite.xmlmanualmente)
				cnpj = nfform.confiSite.identificacao;
			this._certificado = Seguranca.obterCertificado(cnpj);
			
			// The signature references the document element's Id attribute, so the root of xml
			// must carry one.
			var doc = CancelamentoNfse.nfseTextoParaXmlDoc(xml);
			Seguranca.xmlConfiguraChaveSeguranca(doc, this._certificado);
			return doc.OuterXml;
		}
		
		/// <summary>
		/// Signs doc in place, with no manual-configuration override of cnpj.
		/// </summary>
		public void assinaLoteRps(System.Xml.XmlDocument doc, string cnpj = "")
		{
			this._certificado = Seguranca.obterCertificado(cnpj);
			
			Seguranca.xmlConfiguraChaveSeguranca(doc, this._certificado);
		}
		
		public System.Net.HttpStatusCode enviarDocumentoNfse(string cnpjCertificado = "", bool apenaEnviar = true, string xml = "", string noUrl = "")
		{
			var proxy = new proxy_thema_rec.NFSEremessa();
			// The endpoint always comes from the lot's municipality code.
			proxy.Url = nfsecomum.NFSe.UrlService.getEnderecoWebService(this.lrps.IdLoteRps.Codigomunicipio, false, typeof(NFSEremessa), "envio");
			
			System.Security.Cryptography.X509Certificates.X509Certificate2 certificadoCliente;
            // An empty cnpjCertificado gives the client a null certificate.
            certificadoCliente = string.IsNullOrEmpty(cnpjCertificado) ? null : Seguranca.obterCertificado(cnpjCertificado);
            
            var cliente = nfsecomum.WebServices.NfseServiceCliente.Create(nfsecomum.WebServices.LayoutTagServico.enviar, proxy, certificadoCliente);
            
            cliente.ApenasEnviar = apenaEnviar;
			
			var xmlLinhas = new System.Text.StringBuilder();
            
            // The lot is placed in a CDATA section inside the element named by
            // cliente.NomeMetodoEnvio, so it travels as text, not as child elements of the SOAP
            // body.
            xmlLinhas.Append("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:ser=\"http://server.nfse.thema.inf.br\">");
            xmlLinhas.Append("<soapenv:Header/>");
            xmlLinhas.Append("<soapenv:Body>");
            xmlLinhas.Append("<ser:" + cliente.NomeMetodoEnvio + ">");
            xmlLinhas.Append("<![CDATA[" + this.xmlEnvioLoteNotas() + "]]>");
            xmlLinhas.Append("</ser:" + cliente.NomeMetodoEnvio + ">");
            xmlLinhas.Append("</soapenv:Body>");
            xmlLinhas.Append("</soapenv:Envelope>");
            
            string resposta = null;
            var xmlEnviar = new System.Xml.XmlDocument();
            // Loading the envelope makes malformed markup throw here, before anything is sent.
            xmlEnviar.LoadXml(xmlLinhas.ToString());
            // When apenaEnviar is true the reply is not parsed. The result is the service's last
            // HTTP status whether Execute succeeded or not.
            if (cliente.Execute(ref xmlEnviar)) {
						resposta = cliente.Resultado;
						if (!apenaEnviar)
							this.ProcessarXml(resposta);
            }
            
            return cliente.Servico.LastStatusCode;
		}
		
		public char[] pegarCharArrayXmlRetorno()
		{
			string xmlConvertido;
			
			System.Xml.Serialization.XmlSerializer _EnviarLoteRpsSerializer = new System.Xml.Serialization.XmlSerializer(typeof(EnviarLoteRpsResposta));
			System.IO.StringWriter TX = new System.IO.StringWriter();
			_EnviarLoteRpsSerializer.Serialize(TX, this.RetornolrpsRetorno );
            TX.Flush();

            // Drops the leading 39 characters, which is the length of the declaration the
            // serializer writes.
            xmlConvertido = (TX.ToString()).Substring(39);
            return xmlConvertido.ToCharArray();
		}
		
		public bool ProcessarXml(string xml)
		{
			# region nota
			// This parse is outside every try, so malformed text throws to the caller before any
			// fallback runs.
			var doc = CancelamentoNfse.nfseTextoParaXmlDoc(xml);
			
			// First form: the text itself is an EnviarLoteRpsResposta. Any failure is swallowed
			// and the next form is tried.
			try {
				var xmlConteudo = doc.OuterXml;
		        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_thema.EnviarLoteRpsResposta));
		        using (var reader = new System.IO.StringReader(xmlConteudo)) {
		            this.rpsRetorno = (EnviarLoteRpsResposta)serializer.Deserialize(reader);
		        }
		        return true;
		    }
		    catch (System.Exception) { }
			# endregion
			
			#region lote assincrono
			try {
				// Second form: the payload of the SOAP return element, unwrapped by
				// conteudoXmlRetorno.
				char[] conteudo = Seguranca.conteudoXmlRetorno(xml);
				var xmlConteudo = new System.String(conteudo);
	            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_thema.EnviarLoteRpsResposta));
	            using (var reader = new System.IO.StringReader(xmlConteudo)) {
	                this.rpsRetorno = (EnviarLoteRpsResposta)serializer.Deserialize(reader);
	            }
	            return true;
	        }
	        #endregion
	        #region lote sincrono
	        catch (System.Exception) {
	        try {
	        	// Third form: the same payload read as a synchronous reply, stored in
	        	// rpsRetornoSincrono rather than rpsRetorno.
	        	char[] conteudo = Seguranca.conteudoXmlRetorno(xml);
				var xmlConteudo = new System.String(conteudo);
	            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_thema.EnviarLoteRpsSincronoResposta));
	            using (var reader = new System.IO.StringReader(xmlConteudo)) {
	                this.rpsRetornoSincrono = (EnviarLoteRpsSincronoResposta)serializer.Deserialize(reader);
	            }
	            return true;
		    }
		    catch (System.Exception erro) {
		    #endregion
		    	
		    #region listaretornos 
		    
		    	try {
		    		char[] conteudo = Seguranca.conteudoXmlRetorno(xml);
					var xmlConteudo = new System.String(conteudo);
		    		// Set before scraping; limpaDados resets it.
		    		_temErroMunicipio = true;
		    		
		    		#region LISTA DE MENSAGENS RETORNO
		    		// inicio points just past the opening tag. In
		    		// "<a><ListaMensagemRetorno><MensagemRetorno>x</MensagemRetorno></ListaMensagemRetorno>"
		    		// inicio is 25 and final is 61, so the 36 characters between them are cut out.
		    		int inicio = xmlConteudo.IndexOf("<ListaMensagemRetorno>") + ("<ListaMensagemRetorno>").Length;
		            int final = xmlConteudo.IndexOf("</ListaMensagemRetorno>");
		            if (inicio != -1 && final != -1) {
		                // The shared list is cleared only when a closing ListaMensagemRetorno tag
		                // is present; otherwise earlier messages remain.
		                comum.listaRetornoMsg.Clear();
		                string listaMensagemRetorno = xmlConteudo.Substring(inicio, final - inicio);
		                inicio = listaMensagemRetorno.IndexOf("<MensagemRetorno>");
		                final = listaMensagemRetorno.IndexOf("</MensagemRetorno>");
		                while (inicio != -1 && final != -1) {
		                    // Each piece runs from its MensagemRetorno start tag up to, but not
		                    // including, the end tag, and gets a fixed origin label.
		                    string mensagemRetorno = listaMensagemRetorno.Substring(inicio, final - inicio);
		                    
		                    var mRetorno = new MensagemRetorno(mensagemRetorno, "Lista retorno envio lote rps");
		                    comum.listaRetornoMsg.Add(mRetorno);
		                    // Removing text through the end tag moves the search on to the next
		                    // message. The loop stops when either tag is missing.
		                    listaMensagemRetorno = listaMensagemRetorno.Remove(0, final + ("</MensagemRetorno>").Length);
		                    inicio = listaMensagemRetorno.IndexOf("<MensagemRetorno>");
		                    final = listaMensagemRetorno.IndexOf("</MensagemRetorno>");
		                }
		            }
		            #endregion
		    	}
		    	catch (Exception erro1) {
		    		// A scraping failure is reported with the message from the synchronous
		    		// attempt, not from erro1.
		    		throw new Exception("processarXml>( lote sincrono e assicrono ) " + erro.Message);
		    	}
		    	
		    #endregion
		    }
	        }
		    
		    // Reached after the messages are scraped, so false comes back even when some were
		    // found.
		    return false;
		}
		
		public void obterMensagemRetorno(string xml)
		{
		}
		
	}
}
