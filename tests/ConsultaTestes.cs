/*
 * Sends lot "41" of two RPS and checks every query against the shared in-memory server. The test
 * covers the query by NFS-e number, including its Begin/End form, and the lot situation query,
 * which must report lot 41 in situation 4. The query by RPS must lead to the same NFS-e, and a
 * number that was never issued must come back as a message list.
 */
using System.Xml;
using nfse_thema;
using plugin_thema;
using proxy_thema_con;
using Xunit;

namespace tests
{
	public class ConsultaTestes
	{
		[Fact]
		public void ConsultaNotaDoLotePeloNumero()
		{
			var envio = Ambiente.NovoLote("41", 2);
			envio.enviarDocumentoNfse(Ambiente.Cnpj, false);
			var protocolo = (string)Ambiente.Item(envio.RetornolrpsRetorno, ItemsChoiceType3.Protocolo);
			// The first Numero in the lot reply is the first NFS-e's number, since InfNfse lists
			// it before IdentificacaoRps.
			var numero = Ambiente.ConsultarLote(protocolo).GetElementsByTagName("Numero")[0].InnerText;
			
			var consulta = new ConsultaNfse();
			consulta.obterNFSeEnvio = new ConsultarNfseEnvio { Prestador = new IdentificacaoPrestador { Cnpj = Ambiente.Cnpj, InscricaoMunicipal = "12345" }, NumeroNfse = numero };
			Assert.Equal("Prestador", Ler(consulta.xmlEnvioPorNumNfse()).DocumentElement.FirstChild.Name);
			var proxy = new NFSEconsulta { Url = Ambiente.Endereco(typeof(NFSEconsulta), "consulta") };
			var resposta = Ler(proxy.consultarNfse(consulta.xmlEnvioPorNumNfse()));
			Assert.Equal(1, resposta.GetElementsByTagName("CompNfse").Count);
			Assert.Equal(numero, resposta.GetElementsByTagName("Numero")[0].InnerText);
			// The asynchronous Begin/End pair must return exactly the text of the synchronous
			// call.
			Assert.Equal(proxy.consultarNfse(consulta.xmlEnvioPorNumNfse()), proxy.EndconsultarNfse(proxy.BeginconsultarNfse(consulta.xmlEnvioPorNumNfse(), null, null)));
			
			// The RPS and lot situation queries go out from their own request objects.
			consulta.xmlEnviosituacaoLote = new ConsultarSituacaoLoteRpsEnvio { Prestador = consulta.obterNFSeEnvio.Prestador, Protocolo = protocolo };
			var situacao = Ler(proxy.consultarSituacaoLoteRps(consulta.xmlEnvioSitNota()));
			Assert.Equal("41", situacao.GetElementsByTagName("NumeroLote")[0].InnerText);
			Assert.Equal("4", situacao.GetElementsByTagName("Situacao")[0].InnerText);
			// NovoLote numbers its RPS as numeroLote + i, so "41" + "0" gives "410", the lot's
			// first RPS, which maps to the first NFS-e.
			consulta.obterNFSeRpsEnvio = new ConsultarNfseRpsEnvio { IdentificacaoRps = new IdentificacaoRps { Numero = "410", Serie = "A", Tipo = 1 }, Prestador = consulta.obterNFSeEnvio.Prestador };
			var porRps = Ler(proxy.consultarNfsePorRps(consulta.xmlEnvioPorNumRps()));
			Assert.Equal(numero, porRps.GetElementsByTagName("Numero")[0].InnerText);
			
			// No NFS-e has number 999999, so the reply holds a single ListaMensagemRetorno (E4)
			// instead of a ListaNfse.
			consulta.obterNFSeEnvio.NumeroNfse = "999999";
			Assert.Equal(1, Ler(proxy.consultarNfse(consulta.xmlEnvioPorNumNfse())).GetElementsByTagName("ListaMensagemRetorno").Count);
		}
		
		static XmlDocument Ler(string xml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc;
		}
	}
}
