using System;
using System.Xml;
using nfse_thema;
using plugin_thema;

namespace tests
{
	/// <summary>
	/// The test CNPJ of stubs/certificado.sh, the municipal service's stand-in started once on the
	/// address of App.config, and a lot filled the way a host fills it.
	/// </summary>
	static class Ambiente
	{
		public const string Cnpj = "11222333000181";
		public const string Ns = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
		
		static readonly Lazy<bool> servidor = new Lazy<bool>(() => {
			new ServidorNfse.Servidor().Iniciar("http://127.0.0.1:18081/");
			return true;
		});
		
		static public EnvioRps NovoLote(string numeroLote, int quantidadeRps)
		{
			var iniciado = servidor.Value;
			var envio = new EnvioRps();
			var lote = envio.lrps;
			lote.Id = "L" + numeroLote;
			lote.NumeroLote = numeroLote;
			lote.Cnpj = Cnpj;
			lote.InscricaoMunicipal = "12345";
			lote.QuantidadeRps = quantidadeRps;
			lote.IdLoteRps.Codigomunicipio = 4311403;
			lote.ListaRps = new Rps[quantidadeRps];
			for (int i = 0; i < quantidadeRps; i++) {
				lote.ListaRps[i] = new Rps { InfRps = new InfRps {
					Id = "R" + numeroLote + i,
					IdentificacaoRps = new IdentificacaoRps { Numero = numeroLote + i, Serie = "A", Tipo = 1 },
					DataEmissao = DateTime.Now, NaturezaOperacao = 1, OptanteSimplesNacional = 2, IncentivadorCultural = 2, Status = 1,
					Servico = new Servico { Valores = new Valores { ValorServicos = 100m, IssRetido = 2 }, ItemListaServico = "1.01", Discriminacao = "Servico " + i, CodigoMunicipio = 4311403 },
					Prestador = new IdentificacaoPrestador { Cnpj = Cnpj, InscricaoMunicipal = "12345" },
				} };
			}
			return envio;
		}
		
		static public object Item(EnviarLoteRpsResposta resposta, ItemsChoiceType3 nome)
		{
			return resposta.Items[Array.IndexOf(resposta.ItemsElementName, nome)];
		}
		
		/// <summary>
		/// The stand-in's reply to consultarLoteRps, with the request ConsultaNfse builds.
		/// </summary>
		static public XmlDocument ConsultarLote(string protocolo)
		{
			var proxy = new proxy_thema_con.NFSEconsulta { Url = Endereco(typeof(proxy_thema_con.NFSEconsulta), "consulta") };
			var consulta = new ConsultaNfse();
			consulta.protEnvLoteEnvio = new ConsultarLoteRpsEnvio { Prestador = new IdentificacaoPrestador { Cnpj = Cnpj, InscricaoMunicipal = "12345" }, Protocolo = protocolo };
			var xml = new XmlDocument();
			xml.LoadXml(proxy.consultarLoteRps(consulta.xmlEnvioLoteNotas()));
			return xml;
		}
		
		/// <summary>
		/// Checks the first signature in the text as the municipality does, with the framework's
		/// SignedXml.
		/// </summary>
		static public bool AssinaturaConfere(string xml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			var assinado = new System.Security.Cryptography.Xml.SignedXml(doc);
			assinado.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);
			return assinado.CheckSignature();
		}
		
		static public string Endereco(Type proxy, string servico)
		{
			return nfsecomum.NFSe.UrlService.getEnderecoWebService(4311403, false, proxy, servico);
		}
	}
}
