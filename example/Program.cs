// Plays the host program's part: sends a lot of two RPS, queries one of its NFS-e and cancels it, at
// the addresses of App.config (stubs/ServidorNfse on this machine).
using System;
using System.Xml;
using nfse_thema;
using plugin_thema;
using proxy_thema_con;

namespace exemplo
{
	class Program
	{
		const string Cnpj = "11222333000181";
		
		static void Main()
		{
			// Per confiSite, the hand-set case signs with the certificate of identificacao; here
			// the lot is built from objects instead.
			nfform.confiSite.xmlmanualmente = false;
			nfform.confiSite.identificacao = Cnpj;
			var prestador = new IdentificacaoPrestador { Cnpj = Cnpj, InscricaoMunicipal = "12345" };
			
			var envio = new EnvioRps();
			envio.lrps = new LoteRps { Id = "L1", NumeroLote = "1", Cnpj = Cnpj, InscricaoMunicipal = "12345", QuantidadeRps = 2, ListaRps = new[] { Rps("1", prestador), Rps("2", prestador) } };
			// Codigomunicipio is XmlIgnore'd, so it never reaches the lot's XML.
			envio.lrps.IdLoteRps.Codigomunicipio = 4311403;
			var status = envio.enviarDocumentoNfse(Cnpj, false);
			var resposta = envio.RetornolrpsRetorno;
			// Items and ItemsElementName are parallel arrays. A reply carrying only
			// ListaMensagemRetorno has no Protocolo, so IndexOf gives -1 and the indexing throws.
			var protocolo = (string)resposta.Items[Array.IndexOf(resposta.ItemsElementName, ItemsChoiceType3.Protocolo)];
			Console.WriteLine("Envio do lote: " + status + ", NumeroLote " + resposta.Items[Array.IndexOf(resposta.ItemsElementName, ItemsChoiceType3.NumeroLote)] + ", Protocolo " + protocolo);
			
			// The lot's NFS-e numbers, then the first of them, by ConsultaNfse's queries.
			var proxy = new NFSEconsulta();
			// Reads the key "4311403.consulta" from the exe's appSettings, falling back to
			// NFSEconsulta's own default Url.
			proxy.Url = nfsecomum.NFSe.UrlService.getEnderecoWebService(4311403, false, typeof(NFSEconsulta), "consulta");
			var consulta = new ConsultaNfse();
			consulta.protEnvLoteEnvio = new ConsultarLoteRpsEnvio { Prestador = prestador, Protocolo = protocolo };
			var lote = new XmlDocument();
			lote.LoadXml(proxy.consultarLoteRps(consulta.xmlEnvioLoteNotas()));
			// In ServidorNfse's reply each InfNfse holds its Numero before IdentificacaoRps, so
			// the first Numero is the first NFS-e's number.
			var numero = lote.GetElementsByTagName("Numero")[0].InnerText;
			consulta.obterNFSeEnvio = new ConsultarNfseEnvio { Prestador = prestador, NumeroNfse = numero };
			Console.WriteLine("Consulta da NFS-e " + numero + ": " + proxy.consultarNfse(consulta.xmlEnvioPorNumNfse()));
			
			var cancelamento = new CancelamentoNfse();
			// For NFS-e 1 the Id is "C1"; the server cancels by IdentificacaoNfse's Numero and
			// refuses one already cancelled.
			cancelamento.TCCancelarNfseEnvio = new CancelarNfseEnvio { Pedido = new PedidoCancelamento { InfPedidoCancelamento = new InfPedidoCancelamento {
				Id = "C" + numero,
				IdentificacaoNfse = new IdentificacaoNfse { Numero = numero, Cnpj = Cnpj, InscricaoMunicipal = "12345", CodigoMunicipio = 4311403 },
				CodigoCancelamento = "1",
			} } };
			cancelamento.assinaXmlEnvio();
			status = cancelamento.enviarDocumentoNfse("", false);
			Console.WriteLine("Cancelamento: " + status + ", " + new string(cancelamento.pegarCharArrayXmlRetorno()).Trim());
		}
		
		/// <summary>
		/// Numero, Serie and Tipo identify the RPS, for example "2/A/1" in the server's
		/// consultarNfsePorRps match.
		/// </summary>
		static Rps Rps(string numero, IdentificacaoPrestador prestador)
		{
			return new Rps { InfRps = new InfRps {
				Id = "R" + numero,
				IdentificacaoRps = new IdentificacaoRps { Numero = numero, Serie = "A", Tipo = 1 },
				DataEmissao = DateTime.Now, NaturezaOperacao = 1, OptanteSimplesNacional = 2, IncentivadorCultural = 2, Status = 1,
				Servico = new Servico { Valores = new Valores { ValorServicos = 150m, IssRetido = 2 }, ItemListaServico = "1.01", Discriminacao = "Servico " + numero, CodigoMunicipio = 4311403 },
				Prestador = prestador,
			} };
		}
	}
}
